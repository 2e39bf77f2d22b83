/*
 * Checks that a stage survives being left and resumed, and checks the stage's special content:
 * weather cells, letter cells, the stage mission, the clear bonus and the first-stage tutorial.
 * Restart ends one Run and starts another over the same stored data, so what one session saves is
 * read by the next. A test that calls Restart holds its first Run outside a using block and
 * disposes the later ones. Fixed seeds passed to Run give boards with known content. Board helpers
 * find groups, pop them and render the grid as text, which is compared across sessions.
 */
using System.Collections.Generic;
using System.Linq;
using NorneFen;
using Play;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Resume and load, weather, letters, the stage mission and the first-stage tutorial (issue 7).</summary>
	public class StageTests
	{
		/// <summary>
		/// A property, so each read goes to whatever PSALogic instance is current at that moment.
		/// </summary>
		static PSAFactors factors { get { return PSALogic.instance.gameFactors; } }

		[Fact]
		public void AStageLeftByQuittingIsResumedWithItsBoardScoreAndUndoAndAGivenUpOneIsNot()
		{
			var run = new Run();
			Board.StartGame(run);
			// Board.Of keeps only the board part of the show text, so boards from two sessions can
			// be compared.
			string start = Board.Of(run.Do("show"));
			Board.Pop(run, true);
			string popped = Board.Of(run.Do("wait 3", "show"));
			int score = factors.score;

			using (run = run.Restart()) {
				string menu = run.Do("wait 8", "show");
				Assert.Contains("button Resume \"Resume\"", menu);
				// Resume must be present and enabled.
				Assert.DoesNotContain("\"Resume\" (disabled)", menu);
				string shown = run.Do("click Resume", "wait 8", "show");
				Assert.Equal(popped, Board.Of(shown));
				Assert.Contains("label Score: " + score.ToString("N0"), shown);

				// The pop came back with the board: undoing it gives the first board.
				Assert.True(PSALogic.instance.UndoGameActions());
				Assert.Equal(start, Board.Of(run.Do("wait 3", "show")));
				Assert.Equal(0, factors.score);

				run.Do("click Options", "click Give Up", "click Yes", "wait 5");
				// After giving up there is nothing to resume, so the button is shown disabled.
				Assert.Contains("button Resume \"Resume\" (disabled)", run.Do("show"));
			}
		}

		[Fact]
		public void LeavingDuringAPopOrTheBonusCountKeepsTheLastSaveOnASettledBoard()
		{
			// With this seed the stage ends with 7 stars left, a bonus of 600.
			var run = new Run(null, 7);
			Board.StartGame(run);
			string before = Board.Of(run.Do("show"));
			Board.Pop(run, true);
			// The restart happens while the pop is still running, so the resumed board must be the
			// one from before it.
			Assert.True(PSALogic.instance.isPopping || Board.grid.isBusy);
			int left, score;
			using (run = run.Restart()) {
				Assert.Equal(before, Board.Of(run.Do("wait 8", "click Resume", "wait 8", "show")));
				Assert.Equal(0, factors.score);

				// After PopAll, left is the total size of all remaining groups, that is, the stars
				// still on the board.
				Board.PopAll(run, true);
				left = Board.Groups().Sum(g => g.Count);
				score = factors.finalScore;
				run.Do("click Options");
				// While the bonus count runs, some cells carry Bonus status, and leaving at this
				// point must not lose the bonus.
				Assert.Contains(Board.grid.dataArray.Cast<PSACellInfo>(), c => c.cellStatus == GameCellStatus.Bonus);
				run.Do("click Main Menu", "wait 5");
			}
			using (run = run.Restart()) {
				run.Do("wait 8", "click Resume", "wait 8");
				// Waits up to 30 one-second steps for status to reach Success or a later value,
				// which relies on the order of the enum.
				for (int i = 0; i < 30 && PSALogic.instance.status < NorneFen.GGame.GameLogicStatus.Success; i++)
					run.Do("wait 1");
				// The bonus is added once after resuming: with 7 stars left, 600 is added to the
				// saved final score.
				Assert.Equal(score + PSALogic.instance.CalculateBonus(left), factors.score);
			}
		}

		[Fact]
		public void TheSaveItemOnAStageResultKeepsTheGameAndLoadContinuesAfterItWhenConfirmed()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				Board.PlayStage(run, true);
				int score = factors.score;
				// The save item is bought with the 4 coins the code reports for it.
				PopStarArcade.ItemManager.instance.coinItem.itemCount = 30;
				Assert.Contains("Use an item to save the game?", run.Do("click Save", "show"));
				run.Do("click Yes");
				// 30 coins before and 26 after confirms the cost of 4.
				Assert.Equal(26, PopStarArcade.ItemManager.instance.coinItem.itemCount);

				// The next stage is played a little and left: it could be resumed.
				run.Do("click Next", "click Next", "wait 8");
				Board.Pop(run, true);
				run.Do("wait 3", "click Options", "click Main Menu", "wait 3");
				Assert.DoesNotContain("\"Load\" (disabled)", run.Do("show"));

				// Load warns that the game in progress will be replaced. OK then brings back stage
				// 2 with the saved score.
				Assert.Contains("Loading the saved game replaces the game in progress", run.Do("click Load", "show"));
				run.Do("click OK", "wait 8");
				Assert.Equal("GamePlay", Application.loadedLevelName);
				Assert.Equal(2, StageLogic.instance.stage);
				Assert.Equal(score, factors.score);
				// A loaded game starts with no undo history.
				Assert.Empty(PSALogic.instance.gameActions);
			}
		}

		[Fact]
		public void AWeatherCellIsRecolouredByATapAndPoppingItBringsWeatherPointsShownOnTheResult()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// With the default seed, cell (5,5) of the first board is a Weather cell.
				PSACellInfo weather = Board.Cell(5, 5);
				Assert.Equal(GameCellType.Weather, weather.cellType);
				var colours = new List<int>();
				for (int i = 0; i < 5; i++) {
					run.Do("tap 5 5");
					colours.Add(weather.starType);
				}
				// Each tap moves the colour on in a fixed order. The cell stays Weather, and
				// recolouring scores nothing.
				Assert.Equal(new[] { 4, 5, 2, 1, 3 }, colours);
				Assert.Equal(GameCellType.Weather, weather.cellType);
				Assert.Equal(0, factors.finalScore);

				// Now purple as its right neighbour: the pair pops and the weather lasts 2 s.
				string shown = run.Do("tap 5 6", "tap 5 6", "show");
				Assert.NotEqual(WeatherEffect.None, GameFXManager.instance.weather);
				Assert.Contains("label Weather Points: +10", shown);
				run.Do("wait 3");
				Assert.Equal(WeatherEffect.None, GameFXManager.instance.weather);
				int points = GameFXManager.instance.weatherScore;
				Assert.True(points > 0);
				Assert.Equal(points, factors.typedScores[(int)PSAScoreType.Weather]);
				// The pair scores 5 * 2 * 2 = 20, and the weather points come on top of that.
				Assert.Equal(20 + points, factors.score);

				Board.PlayStage(run, true);
				// Playing on leaves weatherScore unchanged, so it is the stage total shown on the
				// result.
				Assert.Equal(points, GameFXManager.instance.weatherScore);
				shown = run.Do("click Next", "show");
				Assert.Contains("label Weather Seconds: 2", shown);
				Assert.Contains("label Weather Score: " + points, shown);
			}
		}

		[Fact]
		public void PoppingALetterLightsItsSlotForLaterGamesUntilAllSevenAreLit()
		{
			// With this seed the first board holds a letter cell.
			var run = new Run(null, 2);
			Board.StartGame(run);
			// Scans cells in row-major order, where index i gives row i / 10 and column i % 10;
			// for example, 37 is row 3, column 7.
			var (row, column) = Enumerable.Range(0, 100).Select(i => (i / 10, i % 10)).First(p => Board.Cell(p.Item1, p.Item2).cellType == GameCellType.Letter);
			PSACellInfo letter = Board.Cell(row, column);
			char c = letter.letter;
			int slot = PSALogic.instance.letters.IndexOf(c);
			var neighbours = new[] { (row - 1, column), (row + 1, column), (row, column - 1), (row, column + 1) }.Where(p => p.Item1 >= 0 && p.Item1 < 10 && p.Item2 >= 0 && p.Item2 < 10).ToList();
			var mate = neighbours.First(p => Board.Cell(p.Item1, p.Item2).cellType == GameCellType.Star);
			// Each tap recolours the letter cell until it matches the chosen star neighbour, so
			// that the two form a group.
			while (letter.starType != Board.Cell(mate.Item1, mate.Item2).starType)
				run.Do("tap " + row + " " + column);
			// The label joins the letter and its slot, so a letter X in slot 3 gives "label Letter
			// X3: X".
			string lit = "label Letter " + c + slot + ": " + c;
			Assert.DoesNotContain(lit, run.Do("show"));
			Assert.Contains(lit, run.Do("tap " + mate.Item1 + " " + mate.Item2, "tap " + mate.Item1 + " " + mate.Item2, "wait 3", "show"));
			// The stored string has a 0 for each earlier slot and a 1 for this one, so slot 2
			// gives "001".
			Assert.Equal(new string('0', slot) + "1", DataStorageManager.instance.LoadString("PSALetter").parsed);

			using (run = run.Restart()) {
				Assert.Contains(lit, run.Do("wait 8", "click Play", "wait 8", "show"));
				for (int i = 0; i < 7; i++)
					PSADataManager.instance.gameData.OpenLetter(i);
				run.Do("click Options", "click Main Menu", "wait 3", "click Play", "wait 8");
				Assert.DoesNotContain("label Letter", run.Do("show"));
			}
		}

		[Fact]
		public void AStagesMissionScoresWhenEnoughOfItsColourPopsAndTheStageEndsWithItsBonusAndAResultGoingOnToTheNextStage()
		{
			// With this seed the mission is 5 green stars and the first board has 7 together.
			using (var run = new Run(null, 12)) {
				Board.StartGame(run);
				string shown = run.Do("show");
				Assert.Contains("sprite Mission Colour: Icon_Block_Green", shown);
				Assert.Contains("label Target Pops: 5", shown);
				Assert.Contains("label Mission Score: 500", shown);

				// starType 2 is the green that matches the mission sprite checked above.
				var greens = Board.Groups().First(g => g.Count >= 5 && Board.Cell(g[0].row, g[0].column).starType == 2);
				var (row, column) = Board.Star(greens);
				run.Do("tap " + row + " " + column, "tap " + row + " " + column, "wait 3");
				Assert.True(MissionManager.instance.stageMissionCleared);
				Assert.Equal(500, factors.typedScores[(int)PSAScoreType.Mission]);
				// For example, 7 greens score 5 * 7 * 7 = 245, plus 500 for the mission, giving
				// 745.
				Assert.Contains("label Score: " + (5 * greens.Count * greens.Count + 500).ToString("N0"), run.Do("show"));

				Board.PlayStage(run, true);
				int rest = PSALogic.instance.restCellCount;
				// The clear bonus is 2500 for an empty board, otherwise 2000 less 200 per star
				// left, never below 0. So 3 stars left give 1400, and 10 or more give 0.
				int bonus = rest == 0 ? 2500 : System.Math.Max(0, 2000 - 200 * rest);
				Assert.True(PSALogic.instance.gameSuccess);
				Assert.Equal(bonus, factors.typedScores[(int)PSAScoreType.ClearBonus]);

				shown = run.Do("click Next", "show");
				Assert.Contains("label Mission Score: 500", shown);
				Assert.Contains("label Mission Done", shown);
				Assert.Contains("Stars Left: " + rest, shown);
				Assert.Contains("Bonus: " + bonus.ToString("N0"), shown);
				int score = factors.score;
				Assert.Contains("Stage Total: " + score.ToString("N0"), shown);
				Assert.Contains("button Next \"Next Stage\"", shown);

				// The next stage has a target of 3000, carries the score over, resets the mission
				// flag and starts with more than 90 stars.
				run.Do("click Next", "wait 8");
				Assert.Equal(2, StageLogic.instance.stage);
				Assert.Equal(3000, factors.targetScore);
				Assert.Equal(score, factors.score);
				Assert.Equal(NorneFen.GGame.GameLogicStatus.Playing, PSALogic.instance.status);
				Assert.True(Board.Groups().Sum(g => g.Count) > 90);
				Assert.False(MissionManager.instance.stageMissionCleared);
			}
		}

		[Fact]
		public void ANewGamesFirstStageIsTheTutorialOnceAndWaitsForThePressesItShows()
		{
			var run = new Run();
			string shown = run.Do("wait 8", "click Play", "wait 8", "show");
			Assert.Contains("label Tip Text: Welcome to Pop Star!", shown);
			// A fixed row of the tutorial board, matched in the shown text, identifies the
			// tutorial stage.
			Assert.Contains("   3    G  Y  R  G  B  B  ?w Y  P  P", shown);

			// A press on a cell it does not mark is refused while it waits for one it marks.
			string board = Board.Of(run.Do("click Tutorial", "click Tutorial", "show"));
			// Cell (0,2) is not marked, so two taps on it leave the board and score unchanged.
			shown = run.Do("tap 0 2", "tap 0 2", "show");
			Assert.Equal(board, Board.Of(shown));
			Assert.Equal(0, factors.score);
			Assert.Contains("label Touch(4,4): tap here", shown);
			Assert.Contains("label Tip Text: " + LocalizationManager.instance.Get("Tutorial_1_3"), shown);

			// Left during the tutorial: the resumed stage plays on without it.
			run.Do("tap 4 4", "tap 4 4", "wait 3");
			board = Board.Of(run.Do("show"));
			using (run = run.Restart()) {
				shown = run.Do("wait 8", "click Resume", "wait 8", "show");
				Assert.Equal(board, Board.Of(shown));
				Assert.DoesNotContain("Tip Text", shown);
				Board.Pop(run, true);
				Assert.NotEqual(board, Board.Of(run.Do("wait 3", "show")));
				run.Do("click Options", "click Give Up", "click Yes", "wait 5");
			}
			run = run.Restart();
			shown = run.Do("wait 8", "click Play", "wait 8", "show");
			// The tutorial was not finished, so a new game starts on the tutorial board again.
			Assert.Contains("   3    G  Y  R  G  B  B  ?w Y  P  P", shown);
			run.Do("click Tutorial", "click Tutorial");
			var texts = new HashSet<string>();
			// Runs at most 40 steps, until the Tutorial_1 preference is set to 1, recording each
			// tip shown.
			for (int i = 0; i < 40 && PlayerPrefs.GetInt("Tutorial_1") == 0; i++) {
				texts.Add(Object.FindObjectOfType<PSATutorialLogic>().labelText.text);
				GameObject touch = Show.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith("Touch("));
				// A player takes a moment to read each step.
				run.Do("wait 2", touch ? "tap " + touch.name.Substring(6, 3).Replace(',', ' ') : "click Tutorial");
			}
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_1"));
			// Steps 12 and 14 walk through a letter cell that the big pop of step 10 made.
			foreach (int step in new[] { 4, 6, 7, 8, 9, 10, 11, 12, 14, 15, 16 })
				Assert.Contains(LocalizationManager.instance.Get("Tutorial_1_" + step), texts);

			using (run = run.Restart()) {
				shown = run.Do("wait 8", "click Play", "wait 8", "show");
				// A finished tutorial is not shown again, and its board is not used.
				Assert.DoesNotContain("Tip Text", shown);
				Assert.DoesNotContain("   3    G  Y  R  G  B  B  ?w Y  P  P", shown);
			}
		}

		[Fact]
		public void APlayerWhoGoesOnAtOnceIsStillWalkedThroughTheLetterCell()
		{
			using (var run = new Run()) {
				run.Do("wait 8", "click Play", "wait 8", "click Tutorial", "click Tutorial");
				var texts = new HashSet<string>();
				for (int i = 0; i < 40 && PlayerPrefs.GetInt("Tutorial_1") == 0; i++) {
					texts.Add(Object.FindObjectOfType<PSATutorialLogic>().labelText.text);
					GameObject touch = Show.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith("Touch("));
					// No wait between steps here, and the tutorial must still reach the letter
					// steps 12 and 14.
					run.Do(touch ? "tap " + touch.name.Substring(6, 3).Replace(',', ' ') : "click Tutorial");
				}
				Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_1"));
				Assert.Contains(LocalizationManager.instance.Get("Tutorial_1_12"), texts);
				Assert.Contains(LocalizationManager.instance.Get("Tutorial_1_14"), texts);
			}
		}
	}
}
