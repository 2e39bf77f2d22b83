/*
 * Fills the optional statistics labels from the stored play stats in PSADataManager's game data.
 * Counts and scores are shown with group separators and no decimals, and ratios as percentages.
 * The coroutine does all its work in its first step and then ends.
 */
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgStatistics : UIDialogBase
	{
		public UILocalizedLabel labelButton;

		public UILabel playedGame;

		public UILabel playedStage;

		public UILabel maxScore;

		public UILabel maxStageScore;

		public UILabel maxPops;

		public UILabel maxWeatherScore;

		public UILabel allClears;

		public UILabel maxAllClears;

		public UILabel averageScore;

		public UILabel averageStageScore;

		public UILabel averageRests;

		public UILabel averageAllClears;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(ProcessResult());
		}

		private IEnumerator ProcessResult()
		{
			// The game data is read once, and every label below is drawn from its stats.
			PSAGameData gameData = PSADataManager.instance.gameData;
			if (playedStage)
			{
				playedStage.text = gameData.stats.playedStages.ToString("N0");
			}
			if (playedGame)
			{
				playedGame.text = gameData.stats.playedGames.ToString("N0");
			}
			if (maxScore)
			{
				maxScore.text = gameData.stats.maxScore.ToString("N0");
			}
			if (maxStageScore)
			{
				maxStageScore.text = gameData.stats.maxStageScore.ToString("N0");
			}
			if (maxPops)
			{
				maxPops.text = gameData.stats.maxPops.ToString("N0");
			}
			if (maxWeatherScore)
			{
				maxWeatherScore.text = gameData.stats.maxWeatherScore.ToString("N0");
			}
			if (allClears)
			{
				// Ratio of all-clears to played stages shown as a percentage with one decimal,
				// e.g. 3 of 12 gives 25.0 %. With zero played stages it shows 0.0 %.
				allClears.text = ((float)gameData.stats.allClears / Mathf.Max(1, gameData.stats.playedStages)).ToString("P1");
			}
			if (maxAllClears)
			{
				maxAllClears.text = gameData.stats.maxAllClears.ToString("N0");
			}
			if (averageScore)
			{
				// "N0" rounds averages to whole numbers, so 1234.6 shows as 1,235 in a culture
				// that uses comma grouping.
				averageScore.text = gameData.stats.averageScore.ToString("N0");
			}
			if (averageStageScore)
			{
				averageStageScore.text = gameData.stats.averageStageScore.ToString("N0");
			}
			if (averageRests)
			{
				averageRests.text = gameData.stats.averageRests.ToString("N0");
			}
			if (averageAllClears)
			{
				// averageAllClears is formatted with "P1", which multiplies by 100, so 0.125 shows
				// as 12.5 %.
				averageAllClears.text = gameData.stats.averageAllClears.ToString("P1");
			}
			yield break;
		}
	}
}
