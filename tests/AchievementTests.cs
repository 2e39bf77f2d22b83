/*
 * Tests for achievements and statistics. Each test starts a game through Run and Board, pops
 * groups of stars and checks two things: the text that run.Do("show") reports, and what the game
 * saved. Saved reads the "PSAAchievements" string from DataStorageManager, parses it with MiniJSON
 * and walks it as nested dictionaries, from Achievement_<mission> to Achievement_Level_<n> to the
 * field asked for. MiniJSON gives whole numbers as long, which is why the expected values are
 * written 1L and the casts are to long. Each test uses its own Run, disposed at the end.
 */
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
				Board.StartGame(run);
				Assert.Equal(6, Board.Pop(run, true));
				Assert.Contains("label Achievement: Big Pop", run.Do("show"));
				Assert.Equal("Medal_1", Play.Game.Find("Achievement Alert(Clone)").GetComponent<UIAchievementAlert>().spriteLevel.spriteName);
				// The level is counted as accomplished on the first big pop; the check after the
				// second pop shows the saved count stays at 1.
				Assert.Equal(1L, Saved("PopCount", 1, "accomCount"));

				// A second big pop does not count the level again.
				Assert.Equal(5, Board.Pop(run, true));
				Assert.Equal(1L, Saved("PopCount", 1, "accomCount"));
				// Days played never count with the Dummy client.
				Assert.Equal(0L, Saved("PlayGame", 1, "accomCount"));
			}
		}

		[Fact]
		public void AMissionCountedShortOfItsNextLevelShowsNoAlertAndLaterLevelsAreStillAnnounced()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// "Mission Done" met once, its flag cleared as the achievement screen clears it on closing.
				List<MissionLevel> levels = MissionManager.instance.achievements.First(m => m.missionName == "Achievement_MissionClear").missionLevels;
				MissionLevel done = levels[0];
				done.accomCount = 1;
				done.justAccomplished = false;
				// The pop that reaches "Big Pop" also clears the stage mission: a progress step of "Mission Done".
				MissionData mission = MissionManager.instance.stageMission;
				mission.missionType = MissionType.PopCount;
				mission.missionLevels[0].targetValue = 2;
				// Ordering by negative size puts the largest group first. The mission's star type
				// is then set to that group's colour, so the pop of 6 also passes the PopCount
				// target of 2.
				var biggest = Board.Groups().OrderBy(g => -g.Count).First();
				mission.cellSubType = Board.Cell(biggest[0].row, biggest[0].column).starType;
				Assert.Equal(6, Board.Pop(run, true));
				// The second level of "Mission Done" gets one progress step from the cleared stage
				// mission, which is short of its goal.
				Assert.Equal(1, levels[1].count);
				Assert.Contains("label Achievement: Big Pop", run.Do("show"));
				Assert.Equal("Medal_1", Play.Game.Find("Achievement Alert(Clone)").GetComponent<UIAchievementAlert>().spriteLevel.spriteName);
				// Three seconds later the Big Pop alert is gone, and no alert replaced it for the
				// partial "Mission Done" step.
				Assert.DoesNotContain("Achievement Alert(Clone)", run.Do("wait 3", "show"));
			}
		}

		[Fact]
		public void TheAchievementScreenListsLevelsAndStatesAndOpensARowOnAClick()
		{
			using (var run = new Run()) {
				ReachBigPopThenMenu(run);
				string list = run.Do("click Achievements", "show");
				Assert.Contains("button Achievement(Clone) \"Big Pop\"", list);
				Assert.Contains("button Achievement(Clone) \"Perfect Number\"", list);
				Assert.DoesNotContain("Regular", list);
				// Exactly one trimmed line must equal this text.
				Assert.Single(Lines(list), "label Rewards To Receive: 1");

				string open = run.Do("click Big Pop", "show");
				// Sprite lines are dropped, and the rest is read from the first line that contains
				// "Bronze". The seven detail lines of the opened row must appear in exactly this
				// order.
				Assert.Equal(new[] { "label Level Name: Bronze", "label Goal: 5", "label Accomplished: Accomplished", "label New: New!", "label Receivable: Reward waiting", "label Coins: 5", "button Receive \"Receive\"" },
					Lines(open).Where(l => !l.StartsWith("sprite ")).SkipWhile(l => !l.Contains("Bronze")).Take(7));
				// The two levels after Bronze are not accomplished yet.
				Assert.Equal(2, Lines(open).Count(l => l == "label Not Accomplished: Not yet"));

				// Clicking the open row again closes it, so its details disappear.
				Assert.DoesNotContain("Level Name", run.Do("click Big Pop", "show"));
			}
		}

		[Fact]
		public void AReceivedRewardAddsItsCoinsOnceAndIsSaved()
		{
			// This Run is not in a using block because Restart returns the Run that the using
			// below disposes.
			var run = new Run();
			ReachBigPopThenMenu(run);
			int coins = ItemManager.instance.coinItem.itemCount;
			run.Do("click Achievements", "click Big Pop", "click Receive", "wait 3");
			Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);
			Assert.Contains("label Received: Received", run.Do("show"));
			Assert.Contains("TalkingData: OnReward(5, Big Pop)", TalkingDataGA.calls);
			// Once the reward has been received the Receive button is gone, so a second claim
			// cannot add coins.
			Assert.Equal("nothing visible is called Receive", run.Do("click Receive"));
			Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);

			// Restart shows that the coins and the rewardedCount were written to storage, not just
			// held in memory.
			using (run = run.Restart()) {
				Assert.Equal(coins + 5, ItemManager.instance.coinItem.itemCount);
				Assert.Equal(1L, Saved("PopCount", 1, "rewardedCount"));
			}
		}

		[Fact]
		public void StatisticsShowWhatTheGameKeptAfterPlay()
		{
			using (var run = new Run()) {
				Board.SkipTutorial();
				string none = run.Do("wait 8", "click Statistics", "show");
				Assert.Contains("label Played Stages: 0", none);
				Assert.Contains("label All Clears: 0.0 %", none);

				run.Do("back", "click Play", "wait 8");
				Board.Pop(run, true);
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
				Board.StartGame(run);
				// Plays until the scene leaves GamePlay. Each pass answers a stage result dialog
				// or a game over dialog, or else pops a group and waits a second when Pop returns
				// 0. The cap of 300 passes ends the loop even if the scene never changes.
				for (int i = 0; i < 300 && Application.loadedLevelName == "GamePlay"; i++) {
					string shown = run.Do("show");
					if (shown.Contains("dialog Dialog Stage Result"))
						run.Do("click Next", "wait 1", "click Next", "wait 6");
					else if (shown.Contains("dialog Dialog Game Over"))
						run.Do("click Close", "wait 6");
					else if (Board.Pop(run, true) == 0)
						run.Do("wait 1");
				}
				Assert.Equal("MainMenu", Application.loadedLevelName);

				// The log index is the list of log keys, each followed by a slash. One finished
				// game gives the single key PSAGameLog_1.
				Assert.Equal("PSAGameLog_1/", Load("PSAGameLogs"));
				var log = (Dictionary<string, object>)Json.Deserialize(Load("PSAGameLog_1"));
				PSAGameData gameData = PSADataManager.instance.gameData;
				// The logged stage count and score must equal the statistics kept in memory, and
				// there must be one stage log per stage played.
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
			Board.StartGame(run);
			Board.Pop(run, true);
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

		/// <summary>
		/// Splits the show output into lines and trims their indentation, so the lines can be
		/// compared exactly.
		/// </summary>
		static string[] Lines(string shown)
		{
			return shown.Split('\n').Select(l => l.Trim()).ToArray();
		}
	}
}
