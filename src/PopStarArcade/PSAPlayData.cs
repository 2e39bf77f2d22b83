using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

using NorneFen;
using MiniJSON;

namespace PopStarArcade
{
	/// <summary>
	/// The stage in progress, saved while it is played so it can be resumed: the stage logic's
	/// "Play" data (the stage), the scores, the stage mission, the weather, every cell and the pops
	/// that can be undone. LoadData(false) restores all but the board, LoadData(true) the board as
	/// well; the cells are restored before the pops, which find their cells on the board.
	/// </summary>
	public class PSAPlayData : MonoBehaviour
	{
		public const string		KEY_PlayData		= "PSAPlayData";

		/// <summary>
		/// While the stage is played the data is saved on this device only; on leaving it is saved
		/// to every storage. While cells pop or fall, or the stage is being scored, the board is no
		/// stage to stand in: the last save, made on a settled board, stays.
		/// </summary>
		public void SaveData(bool localOnly)
		{
			PSALogic gameLogic = PSALogic.instance;
			if (gameLogic.isPopping || gameLogic.gameGrid.isBusy || gameLogic.status >= NorneFen.GGame.GameLogicStatus.Scoring)
				return;
			MissionData stageMission = MissionManager.instance.stageMission;
			stageMission.Validate();

			Dictionary<string, string> play = new Dictionary<string, string>();
			DataSerializer.SerializeToDict(StageLogic.instance, play, "Play", false);

			Dictionary<string, object> mission = new Dictionary<string, object>();
			mission.Add("missionType",		stageMission.missionType.ToString());
			mission.Add("cellSubType",		stageMission.cellSubType);
			mission.Add("targetValue",		(int)stageMission.missionLevels[0].targetValue);
			mission.Add("accomCount",		stageMission.missionLevels[0].accomCount);

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Play",				DataSerializer.DictToString(play));
			// Points still flying to the score count as scored.
			dictionary.Add("finalScore",		gameLogic.gameFactors.finalScore);
			dictionary.Add("startScore",		gameLogic.gameFactors.startScore);
			dictionary.Add("mission",			mission);
			dictionary.Add("weatherScore",		GameFXManager.instance.weatherScore);
			dictionary.Add("stageWeather",		gameLogic.stageWeather.ToString());
			dictionary.Add("weatherDuration",	gameLogic.weatherDuration);
			dictionary.Add("maxPopCount",		gameLogic.maxPopCount);
			dictionary.Add("maxPopStarType",	gameLogic.maxPopStarType);
			dictionary.Add("cells",				MakeCellString());
			dictionary.Add("actions",			GameAction.ToJson(gameLogic.gameActions));

			if (localOnly)
			{
				DataStorageManager.instance.SaveString(KEY_PlayData, Json.Serialize(dictionary), DataAccessLevel.Private, DataStorageFlags.Local);
			}
			else
			{
				DataStorageManager.instance.SaveString(KEY_PlayData, Json.Serialize(dictionary));
			}
		}

		public void LoadData(bool withCells)
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_PlayData);

			if (!result.valid || string.IsNullOrEmpty(result.parsed))
			{
				return;
			}

			Dictionary<string, object> dictionary = Json.Deserialize(result.parsed) as Dictionary<string, object>;
			PSALogic gameLogic = PSALogic.instance;

			DataSerializer.SerializeFromString(StageLogic.instance, dictionary["Play"] as string, "Play", false);

			int finalScore = 0;
			Util.ParseInt(dictionary, "finalScore", ref finalScore);
			gameLogic.gameFactors.SetScore(finalScore);
			Util.ParseInt(dictionary, "startScore", ref gameLogic.gameFactors.startScore);

			MissionData stageMission = MissionManager.instance.stageMission;
			stageMission.Validate();
			Dictionary<string, object> mission = dictionary["mission"] as Dictionary<string, object>;
			int targetValue = 0, accomCount = 0;
			Util.ParseEnum(mission,	"missionType",	ref stageMission.missionType);
			Util.ParseInt(mission,	"cellSubType",	ref stageMission.cellSubType);
			Util.ParseInt(mission,	"targetValue",	ref targetValue);
			Util.ParseInt(mission,	"accomCount",	ref accomCount);
			stageMission.missionLevels[0].targetValue = targetValue;
			stageMission.missionLevels[0].accomCount = accomCount;

			Util.ParseInt(dictionary,	"weatherScore",		ref GameFXManager.instance.weatherScore);
			Util.ParseEnum(dictionary,	"stageWeather",		ref gameLogic.stageWeather);
			gameLogic.weatherDuration = Convert.ToSingle(dictionary["weatherDuration"]);
			Util.ParseInt(dictionary,	"maxPopCount",		ref gameLogic.maxPopCount);
			Util.ParseInt(dictionary,	"maxPopStarType",	ref gameLogic.maxPopStarType);

			if (withCells)
			{
				ParseCellString(dictionary["cells"] as string);

				List<object> actions = null;
				if (Util.ParseList(dictionary, "actions", ref actions))
				{
					GameAction.FromJson(actions, gameLogic.gameActions);
				}
			}
		}

		public void ClearData()
		{
			DataStorageManager.instance.SaveString(KEY_PlayData, string.Empty);
		}

		public bool HasSavedData()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_PlayData);

			return result.valid && !string.IsNullOrEmpty(result.parsed);
		}

		/// <summary>
		/// Fills the board from a cell string: cells row by row from the top row, each
		/// "status:-1/type:starType" with "/weather" for a weather cell or "/letter index" for a
		/// letter cell, separated by '|'. Example: "0:-1/5:2 | 0:-1/6:0/2 |" is a green star, then
		/// an uncoloured snow cell. The -1 is not used. A weather cell sets the stage's weather.
		/// </summary>
		public void ParseCellString(string cellString)
		{
			PSALogic gameLogic = PSALogic.instance;
			int columns = gameLogic.gameGrid.columns;
			int index = 0;

			gameLogic.gameGrid.RefreshPositions(false);

			foreach (string entry in cellString.Split('|'))
			{
				string value = entry.Trim();
				if (value == string.Empty)
				{
					continue;
				}

				string[] parts = value.Split('/');
				string[] status = parts[0].Split(':');
				string[] type = parts[1].Split(':');

				PSACellInfo cellInfo = gameLogic.GetCellInfo(index / columns, index % columns);
				++index;

				cellInfo.cellStatus = (GameCellStatus)int.Parse(status[0]);
				cellInfo.cellType = (GameCellType)int.Parse(type[0]);
				if (parts.Length > 2)
				{
					if (cellInfo.cellType == GameCellType.Weather)
					{
						cellInfo.weather = (WeatherEffect)int.Parse(parts[2]);
						gameLogic.stageWeather = cellInfo.weather;
					}
					else if (cellInfo.cellType == GameCellType.Letter)
					{
						cellInfo.SetLetter(int.Parse(parts[2]));
					}
				}
				cellInfo.starType = int.Parse(type[1]);
			}
		}

		string MakeCellString()
		{
			PSALogic gameLogic = PSALogic.instance;
			StringBuilder cells = new StringBuilder();

			for (int row = 0; row < gameLogic.gameGrid.rows; row++)
			{
				for (int col = 0; col < gameLogic.gameGrid.columns; col++)
				{
					PSACellInfo cellInfo = gameLogic.GetCellInfo(row, col);
					cells.Append((int)cellInfo.cellStatus).Append(":-1/").Append((int)cellInfo.cellType).Append(':').Append(cellInfo.starType);

					if (cellInfo.cellType == GameCellType.Weather)
					{
						cells.Append('/').Append((int)cellInfo.weather);
					}
					else if (cellInfo.cellType == GameCellType.Letter)
					{
						cells.Append('/').Append(gameLogic.letters.IndexOf(cellInfo.letter));
					}

					cells.Append(" | ");
				}
			}

			return cells.ToString();
		}
	}
}
