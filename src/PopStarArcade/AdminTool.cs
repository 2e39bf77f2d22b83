/*
 * Debug actions on the shared grid and stage singletons. One turns each selected star cell into a
 * random letter, one flips every normal weather cell between rain and snow and redraws it, and one
 * sets the stage number directly.
 */
using System.Collections.Generic;
using dU = UnityEngine.Debug;
using UnityEngine;
using NorneFen;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.UI;

namespace PopStarArcade
{
	/// <summary>
	/// 어드민 툴.
	/// </summary>
	public class AdminTool : MonoBehaviour
	{
		public void SelectedToLetter()
		{
			// The loop runs over a copy of the selection, so changes made to
			// gameGrid.selectedCells during the loop cannot disturb it.
			List<GameCellInfoBase<GameCellStatus, GameCellType>> selectedCells = new List<GameCellInfoBase<GameCellStatus, GameCellType>>(PSALogic.instance.gameGrid.selectedCells);
			foreach (PSACellInfo cellInfo in selectedCells)
			{
				if (cellInfo.cellType != GameCellType.Star)
				{
					continue;
				}
				cellInfo.SetLetter(Random.Range(0, PSALogic.instance.letters.Length));
			}
		}

		public void ChangeWeather()
		{
			PSACellInfo cellInfo;
			foreach (UIGridItemData cellInfoData in PSALogic.instance.gameGrid.dataArray)
			{
				cellInfo = cellInfoData as PSACellInfo;
				// Only normal weather cells are flipped. Snow, or any other weather that is not
				// rain, becomes rain.
				if (cellInfo.cellStatus == GameCellStatus.Normal && cellInfo.cellType == GameCellType.Weather)
				{
					if (cellInfo.weather == WeatherEffect.Rain)
					{
                        cellInfo.weather = WeatherEffect.Snow;
					}
					else
					{
                        cellInfo.weather = WeatherEffect.Rain;
					}
					cellInfo.cell.UpdateWeather();
				}
			}
		}

		public void ChangeStage(int stage)
		{
			StageLogic.instance.stage = stage;
		}
	}
}
