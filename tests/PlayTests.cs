/*
 * Drives the game through a Run, which takes text commands such as tap, click, wait and show, and
 * checks how the first stage plays. Starting costs a heart. A tap selects a group and a second tap
 * pops it, stars fall and emptied columns close to the left, and a stage ends or is left through
 * dialogs. Each test builds its own Run in a using block, starts the game through Board and then
 * reads state from the game's singletons. Row 9 is the bottom of the 10 by 10 board, as the
 * falling check shows.
 */
using System.Linq;
using NorneFen;
using NorneFen.GGame;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayTests
	{
		[Fact]
		public void PlayTakesAHeartAndOpensTheFirstStage()
		{
			using (var run = new Run()) {
				// Read before StartGame, so the loss of exactly one heart can be checked both in
				// memory and in the stored "PSAItem" string.
				int hearts = PopStarArcade.ItemManager.instance.heartItem.itemCount;
				Board.StartGame(run);
				Assert.Equal("GamePlay", Application.loadedLevelName);
				Assert.Equal(hearts - 1, PopStarArcade.ItemManager.instance.heartItem.itemCount);
				Assert.Contains("\"Heart\":" + (hearts - 1), DataStorageManager.instance.LoadString("PSAItem").parsed);
				Assert.Equal(1, StageLogic.instance.stage);
				// show renders the screen as text, and the target is written with a thousands
				// separator.
				Assert.Contains("Target: 1,000", run.Do("show"));
			}
		}

		[Fact]
		public void ATapSelectsAGroupAndASecondTapPopsItAndTheStarsAboveFall()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// Takes the largest group of two or more that has a star below the top row, so
				// that something can lie above the popped cells and fall.
				var group = Board.Groups().Where(g => g.Count > 1 && g.Any(p => p.row > 0)).OrderByDescending(g => g.Count).First();
				var (row, column) = Board.Star(group);
				// Holds the number of filled cells in each of the 10 columns before the pop.
				var above = Enumerable.Range(0, 10).Select(c => Enumerable.Range(0, 10).Count(r => !Board.Cell(r, c).isEmpty)).ToArray();

				string shown = run.Do("tap " + row + " " + column, "show");
				Assert.All(group, p => Assert.True(Board.Cell(p.row, p.column).isSelected));
				// A selection is worth five times the square of its size, so 4 stars show "4 stars
				// selected: 80 points".
				Assert.Contains(group.Count + " stars selected: " + (5 * group.Count * group.Count).ToString("N0") + " points", shown);

				// The second tap on the same cell pops the selection, and wait 3 lets the fall
				// finish before the board is read.
				run.Do("tap " + row + " " + column, "wait 3");
				Assert.Equal(5 * group.Count * group.Count, PSALogic.instance.gameFactors.score);
				for (int c = 0; c < 10; c++) {
					// For example, a full column that loses 3 stars keeps 7, and these must fill
					// rows 3 to 9.
					int left = above[c] - group.Count(p => p.column == c);
					// What is left of a column lies at its bottom, with no hole.
					Assert.Equal(Enumerable.Range(10 - left, left), Enumerable.Range(0, 10).Where(r => !Board.Cell(r, c).isEmpty));
				}
			}
		}

		[Fact]
		public void ALoneStarIsNotSelectedAndTheBackgroundClearsTheSelection()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// Only a Star cell is taken, because a single-cell group can also be another cell
				// type.
				var lone = Board.Groups().First(g => g.Count == 1 && Board.Cell(g[0].row, g[0].column).cellType == GameCellType.Star)[0];
				run.Do("tap " + lone.row + " " + lone.column);
				Assert.False(Board.Cell(lone.row, lone.column).isSelected);
				Assert.Empty(Board.grid.selectedCells);

				var (row, column) = Board.Star(Board.Groups().First(g => g.Count > 1));
				run.Do("tap " + row + " " + column);
				Assert.NotEmpty(Board.grid.selectedCells);
				// Clicking the Board background clears the selection and scores nothing.
				run.Do("click Board");
				Assert.Empty(Board.grid.selectedCells);
				Assert.Equal(0, PSALogic.instance.gameFactors.score);
			}
		}

		[Fact]
		public void AnEmptiedColumnClosesToTheLeft()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// Pops until some bottom-row cell is empty, at most 100 times, and every pop must
				// score.
				for (int i = 0; i < 100 && Enumerable.Range(0, 10).All(c => !Board.Cell(9, c).isEmpty); i++)
					Assert.True(Board.Pop(run, true) > 0);
				run.Do("wait 2");
				int filled = Enumerable.Range(0, 10).Count(c => !Board.Cell(9, c).isEmpty);
				Assert.InRange(filled, 1, 9);
				// The filled bottom cells must be the leftmost ones, columns 0 to filled-1.
				Assert.All(Enumerable.Range(0, filled), c => Assert.False(Board.Cell(9, c).isEmpty));
			}
		}

		[Fact]
		public void AStageBelowItsTargetEndsTheGameAndGoesBackToTheMenu()
		{
			// With this seed, popping the smallest groups first ends the first stage below its target.
			using (var run = new Run(null, 6)) {
				Board.StartGame(run);
				Board.PlayStage(run, false);
				Assert.False(PSALogic.instance.gameSuccess);
				int score = PSALogic.instance.gameFactors.finalScore;
				string shown = run.Do("show");
				Assert.Contains("dialog Dialog Game Over", shown);
				Assert.Contains("Target: " + PSALogic.instance.gameFactors.targetScore.ToString("N0"), shown);
				Assert.Contains("Score: " + score.ToString("N0"), shown);

				// Close returns to the menu, stores the final score as maxScore in "PSAStats" and
				// clears the saved play data.
				run.Do("click Close", "wait 5");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.Contains("\"maxScore\":" + score, DataStorageManager.instance.LoadString("PSAStats").parsed);
				Assert.False(PSADataManager.instance.playData.HasSavedData());
			}
		}

		[Fact]
		public void TheInGameOptionsPauseTheBoardGiveUpAndLeave()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				run.Do("click Options");
				Assert.True(Board.grid.paused);
				run.Do("click Main Menu", "wait 3");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				// Leaving through Main Menu keeps the saved data, while giving up below clears it.
				Assert.True(PSADataManager.instance.playData.HasSavedData());

				Board.StartGame(run);
				run.Do("click Options", "click Give Up");
				Assert.Contains("Give up this stage?", run.Do("show"));
				run.Do("click Yes", "wait 5");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.False(PSADataManager.instance.playData.HasSavedData());
			}
		}
	}
}
