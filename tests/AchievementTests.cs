using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using DataStorageManager = NorneFen.DataStorageManager;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AchievementTests
	{
		[Fact]
		public void AchievementsReachedInPlayAreSavedOnceAndAnnounced()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				run.Do("wait 8", "click Play", "wait 8");
				Assert.Equal(6, Pop(run));
				Assert.Contains("label Achievement: Big Pop", run.Do("show"));
				Assert.Equal("Medal_1", Play.Game.Find("Achievement Alert(Clone)").GetComponent<UIAchievementAlert>().spriteLevel.spriteName);
				Assert.Equal(1L, Saved("PopCount", 1, "accomCount"));

				// A second big pop does not count the level again.
				Assert.Equal(5, Pop(run));
				Assert.Equal(1L, Saved("PopCount", 1, "accomCount"));
				// Days played never count with the Dummy client.
				Assert.Equal(0L, Saved("PlayGame", 1, "accomCount"));
			}
		}

		[Fact]
		public void AMissionCountedShortOfItsNextLevelShowsNoAlertAndLaterLevelsAreStillAnnounced()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				run.Do("wait 8", "click Play", "wait 8");
				// "Mission Done" met once, its flag cleared as the achievement screen clears it on closing.
				List<MissionLevel> levels = MissionManager.instance.achievements.First(m => m.missionName == "Achievement_MissionClear").missionLevels;
				MissionLevel done = levels[0];
				done.accomCount = 1;
				done.justAccomplished = false;
				// The pop that reaches "Big Pop" also clears the stage mission: a progress step of "Mission Done".
				MissionData mission = MissionManager.instance.stageMission;
				mission.missionType = MissionType.PopCount;
				mission.missionLevels[0].targetValue = 2;
				var biggest = Tests.Board.Groups().OrderBy(g => -g.Count).First();
				mission.cellSubType = Tests.Board.Cell(biggest[0].row, biggest[0].column).starType;
				Assert.Equal(6, Pop(run));
				Assert.Equal(1, levels[1].count);
				Assert.Contains("label Achievement: Big Pop", run.Do("show"));
				Assert.Equal("Medal_1", Play.Game.Find("Achievement Alert(Clone)").GetComponent<UIAchievementAlert>().spriteLevel.spriteName);
				Assert.DoesNotContain("Achievement Alert(Clone)", run.Do("wait 3", "show"));
			}
		}

		[Fact]
		public void TheAchievementScreenListsLevelsAndStatesAndOpensARowOnAClick()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				ReachBigPopThenMenu(run);
				string list = run.Do("click Achievements", "show");
				Assert.Contains("button Achievement(Clone) \"Big Pop\"", list);
				Assert.Contains("button Achievement(Clone) \"Perfect Number\"", list);
				Assert.DoesNotContain("Regular", list);
				Assert.Single(Lines(list), "label Rewards To Receive: 1");

				string open = run.Do("click Big Pop", "show");
				Assert.Equal(new[] { "label Level Name: Bronze", "label Goal: 5", "label Accomplished: Accomplished", "label New: New!", "label Receivable: Reward waiting", "label Coins: 5", "button Receive \"Receive\"" },
					Lines(open).Where(l => !l.StartsWith("sprite ")).SkipWhile(l => !l.Contains("Bronze")).Take(7));
				Assert.Equal(2, Lines(open).Count(l => l == "label Not Accomplished: Not yet"));

				Assert.DoesNotContain("Level Name", run.Do("click Big Pop", "show"));
			}
		}

		[Fact]
		public void AReceivedRewardAddsItsCoinsOnceAndIsSaved()
		{
			var run = new Run();
			Tests.Board.SkipTutorial();
			ReachBigPopThenMenu(run);
			int coins = ItemManager.instance.coinItem.itemCount;
			run.Do("click Achievements", "click Big Pop", "click Receive", "wait 3");
			Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);
			Assert.Contains("label Received: Received", run.Do("show"));
			Assert.Contains("TalkingData: OnReward(5, Big Pop)", TalkingDataGA.calls);
			Assert.Equal("nothing visible is called Receive", run.Do("click Receive"));
			Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);

			using (run = run.Restart()) {
				Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);
				Assert.Equal(1L, Saved("PopCount", 1, "rewardedCount"));
			}
		}

		[Fact]
		public void StatisticsShowWhatTheGameKeptAfterPlay()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				string none = run.Do("wait 8", "click Statistics", "show");
				Assert.Contains("label Played Stages: 0", none);
				Assert.Contains("label All Clears: NaN", none);

				run.Do("back", "click Play", "wait 8");
				Pop(run);
				run.Do("click Options", "click Give Up", "click Yes", "wait 5");
				string after = run.Do("click Statistics", "show");
				foreach (string line in new[] { "Played Games: 1", "Played Stages: 1", "Best Score: 180", "Best Pop: 6", "All Clears: 0.0 %", "Average Score: 180", "Average Stars Left: 92" })
					Assert.Contains("label " + line, after);
			}
		}

		[Fact]
		public void AFinishedGameIsLoggedAndItsStagesCountInARow()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				run.Do("wait 8", "click Play", "wait 8");
				for (int i = 0; i < 300 && Application.loadedLevelName == "GamePlay"; i++) {
					string shown = run.Do("show");
					if (shown.Contains("dialog Dialog Stage Result"))
						run.Do("click Next", "wait 1", "click Next", "wait 6");
					else if (shown.Contains("dialog Dialog Game Over"))
						run.Do("click Close", "wait 6");
					else if (Pop(run) < 2)
						TurnLetterOrWeatherCell(run);
				}
				Assert.Equal("MainMenu", Application.loadedLevelName);

				Assert.Equal("PSAGameLog_1/", Load("PSAGameLogs"));
				var log = (Dictionary<string, object>)Json.Deserialize(Load("PSAGameLog_1"));
				PSAGameData gameData = PSADataManager.instance.gameData;
				Assert.Equal((long)gameData.stats.playedStages, log["stages"]);
				Assert.Equal((long)gameData.stats.maxScore, log["score"]);
				Assert.Equal(gameData.stats.playedStages, gameData.stageLogs.stageLogs.Count);
				Assert.True(gameData.stats.playedStages > 2);
				// Two stages of 1,000 points in a row.
				Assert.Equal(1L, Saved("ContStageScore", 1, "accomCount"));
			}
		}

		static void ReachBigPopThenMenu(Run run)
		{
			run.Do("wait 8", "click Play", "wait 8");
			Pop(run);
			run.Do("click Options", "click Main Menu", "wait 5");
		}

		static string Load(string key)
		{
			return DataStorageManager.instance.LoadString(key).parsed;
		}

		static long Saved(string mission, int level, string field)
		{
			var missions = (Dictionary<string, object>)Json.Deserialize(Load("PSAAchievements"));
			var levels = (Dictionary<string, object>)missions["Achievement_" + mission];
			return (long)((Dictionary<string, object>)levels["Achievement_Level_" + level])[field];
		}

		static string[] Lines(string shown)
		{
			return shown.Split('\n').Select(l => l.Trim()).ToArray();
		}

		static IEnumerable<PSACellInfo> Cells()
		{
			PSAGrid grid = UnityEngine.Object.FindObjectOfType<PSAGrid>();
			for (int row = 0; row < grid.rows; row++)
				for (int column = 0; column < grid.columns; column++)
					yield return grid.GetCellInfo(row, column);
		}

		/// <summary>
		/// Pops the biggest group of one colour on the board, as a player picks it off show, and
		/// returns its size (nothing is popped below two).
		/// </summary>
		static int Pop(Run run)
		{
			var seen = new HashSet<PSACellInfo>();
			List<PSACellInfo> best = new List<PSACellInfo>();
			foreach (PSACellInfo start in Cells().Where(c => !c.isEmpty && c.starType > 0)) {
				if (!seen.Add(start))
					continue;
				var group = new List<PSACellInfo> { start };
				for (int i = 0; i < group.Count; i++)
					foreach (PSACellInfo next in Cells().Where(c => !c.isEmpty && c.starType == start.starType && Math.Abs(c.row - group[i].row) + Math.Abs(c.column - group[i].column) == 1))
						if (seen.Add(next))
							group.Add(next);
				if (group.Count > best.Count)
					best = group;
			}
			if (best.Count < 2)
				return best.Count;
			// A tap on a letter or weather cell turns its colour, so the group is tapped on a star.
			PSACellInfo star = best.First(c => c.cellType == GameCellType.Star);
			run.Do("tap " + star.row + " " + star.column, "tap " + star.row + " " + star.column);
			return best.Count;
		}

		/// <summary>The stage cannot end while a letter or weather cell is left: turn its colour.</summary>
		static void TurnLetterOrWeatherCell(Run run)
		{
			PSACellInfo cell = Cells().FirstOrDefault(c => !c.isEmpty && (c.cellType == GameCellType.Weather || c.cellType == GameCellType.Letter));
			run.Do(cell != null ? "tap " + cell.row + " " + cell.column : "wait 1");
		}
	}
}
