using System;
using System.Linq;
using NorneFen;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Items, coins, hearts and the shop as a player meets them: the item bar in a stage, the use
	/// and purchase dialogs, the menu's hearts and coins, and what a restart keeps.
	/// </summary>
	public class ItemTests
	{
		const string hammer = "Item(0,2)";

		[Fact]
		public void TheItemBarChoosesAnItemAimsItAndBacksOut()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				// The stage is still opening: the item is refused.
				Assert.Equal(string.Empty, run.Do("wait 8", "click Play", "wait 1", "click " + hammer));
				Assert.DoesNotContain("button Confirm", run.Do("show"));

				string show = run.Do("wait 8", "show");
				Assert.Contains("button Item(0,0) \"Undo\"\n  label Count: 6\n  button Item(0,1) \"Shuffle\"\n  label Count: 7\n  button Item(0,2) \"Hammer\"\n  label Count: 3\n  button Item(0,3) \"Paint\"\n  label Count: 5", show);
				string board = Board(show);

				show = run.Do("click " + hammer, "show");
				Assert.Contains("button Confirm\n  button Cancel", show);
				Assert.DoesNotContain("Hammer", show);
				Assert.Contains("cursor  2 2", show);
				// A tap moves the cursor instead of selecting.
				show = run.Do("tap 0 0", "show");
				Assert.Contains("cursor  0 0", show);
				Assert.Equal(board, Board(show));

				show = run.Do("click Cancel", "show");
				Assert.Contains("button Item(0,2) \"Hammer\"\n  label Count: 3", show);
				Assert.DoesNotContain("button Confirm", show);
				Assert.DoesNotContain("cursor", show);
				Assert.Equal(board, Board(show));
			}
		}

		[Fact]
		public void UndoShuffleHammerAndPaintChangeTheBoard()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				string board = Board(run.Do("wait 8", "click Play", "wait 8", "show"));

				// Undo brings back the popped group, its score and the emptied top of the columns.
				Assert.DoesNotContain("label Score: 0", run.Do("tap 0 0", "tap 0 0", "show"));
				string show = run.Do("click Item(0,0)", "click Confirm", "wait 1", "show");
				Assert.Equal(board, Board(show));
				Assert.Contains("label Score: 0", show);
				Assert.Contains("button Item(0,0) \"Undo\"\n  label Count: 5", show);

				show = run.Do("click Item(0,1)", "click Confirm", "wait 1", "show");
				Assert.NotEqual(board, Board(show));
				Assert.Equal(board.OrderBy(c => c), Board(show).OrderBy(c => c));
				board = Board(show);

				// The hammer pops the one star under the cursor, for no score.
				show = run.Do("click " + hammer, "tap 0 4", "click Confirm", "wait 1", "show");
				Assert.Equal('.', Cell(show, 0, 4));
				Assert.Equal(board.Count(c => c == '.') + 1, Board(show).Count(c => c == '.'));
				Assert.Contains("label Score: 0", show);

				// Paint: cancelling the colour keeps the item; a colour recolours the cell.
				show = run.Do("click Item(0,3)", "tap 5 0", "click Confirm", "show");
				Assert.Contains("dialog Dialog Select Painter", show);
				show = run.Do("click Close", "show");
				Assert.DoesNotContain("Select Painter", show);
				Assert.Contains("button Item(0,3) \"Paint\"\n  label Count: 2", show);
				char before = Cell(show, 5, 0);
				show = run.Do("click Item(0,3)", "tap 5 0", "click Confirm", "click " + (before == 'Y' ? "Red" : "Yellow"), "show");
				Assert.Equal(before == 'Y' ? 'R' : 'Y', Cell(show, 5, 0));
				Assert.Contains("button Item(0,3) \"Paint\"\n  label Count: 1", show);
			}
		}

		[Fact]
		public void CoinPricedItemsCountInCoinsAndTooFewCoinsOpenTheShop()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				Assert.Contains("label Coins: 30", run.Do("wait 8", "show"));
				run.Do("click Play", "wait 8");
				for (int i = 0; i < 3; i++)
					run.Do("click " + hammer, "click Confirm", "wait 1");
				string show = run.Do("show");
				Assert.Contains("label Coins: 6", show);
				Assert.Contains("button Item(0,0) \"Undo\"\n  label Count: 1\n  button Item(0,1) \"Shuffle\"\n  label Count: 1\n  button Item(0,2) \"Hammer\"\n  label Count: 0\n  button Item(0,3) \"Paint\"\n  label Count: 1", show);

				// Hammer costs 8: the coin shop opens.
				show = run.Do("click " + hammer, "show");
				Assert.Contains("dialog Dialog Purchase\n  button Close \"X\"", show);
				Assert.Contains("button Purchase(Clone) \"30\"", show);
				Assert.Contains("label Price: ￥  2", show);
			}
		}

		[Fact]
		public void TheShopAsksTheHostAndOnlyAPaidCallbackGrantsCoins()
		{
			var run = new Run();
			Tests.Board.SkipTutorial();
			run.Do("wait 8");
			using (run = RestartWith(run, "{\"Coin\":0}")) {
				run.Do("wait 8", "click Play", "wait 8", "click " + hammer, "click Purchase(Clone)");
				Assert.Contains("Android: handlePurchase(com.popstar2.psaitem.coin.1)", AndroidJavaObject.calls);
				// Unpaid: nothing granted, and the shop takes input again.
				Assert.Contains("label Coins: 0", run.Do("show"));
				Assert.Equal(string.Empty, run.Do("click Purchase(Clone)"));

				AlvaraHelper.Instance.PurchaseCallBack("com.popstar2.psaitem.coin.2");
				Assert.Contains("label Coins: 66", run.Do("show"));
				Assert.Contains("\\\"Coin\\\":66", PlayerPrefs.GetString("PopStarArcade/PSAItem"));
			}
		}

		[Fact]
		public void PlayTakesAHeartAndHeartsComeBackAlsoWhileClosed()
		{
			var run = new Run();
			Tests.Board.SkipTutorial();
			Assert.Contains("label Heart Count: 5", run.Do("wait 8", "show"));
			run.Do("click Play", "wait 3");
			Assert.Equal(4, PopStarArcade.ItemManager.instance.heartItem.itemCount);

			// None left: the heart dialog offers to buy one for coins, and the buy starts the game.
			run = RestartWith(run, "{\"Heart\":0,\"heartTime\":\"" + DateTime.Now.ToString() + "\"}");
			string show = run.Do("wait 8", "click Play", "show");
			Assert.Contains("label Heart Count: 0\n  label Heart Time: 09:5", show);
			Assert.Contains("dialog Dialog Use Item\n  button Close \"X\"\n  label Text: You have no hearts left.", show);
			Assert.Contains("scene MainMenu", run.Do("click No", "show"));
			Assert.Contains("scene GamePlay", run.Do("click Play", "click Yes", "wait 3", "show"));
			Assert.Equal(0, PopStarArcade.ItemManager.instance.heartItem.itemCount);
			Assert.Equal(25, PopStarArcade.ItemManager.instance.coinItem.itemCount);

			// 25 minutes closed: two hearts came back, the third is due in five.
			using (run = RestartWith(run, "{\"Heart\":0,\"heartTime\":\"" + DateTime.Now.AddMinutes(-25).ToString() + "\"}")) {
				Assert.Contains("label Heart Count: 2\n  label Heart Time: 04:5", run.Do("wait 8", "show"));
			}
		}

		[Fact]
		public void RetryUsesItsItemOrOffersToBuyIt()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				run.Do("wait 8", "click Play", "wait 8");
				PlayOut(run);
				// A retry costs the 6 coins the code reports for it.
				string show = run.Do("wait 10", "click Retry", "show");
				Assert.Contains("dialog Dialog Use Item\n  button Close \"X\"\n  label Text: Use an item to play the stage again?", show);
				show = run.Do("click Yes", "wait 8", "show");
				Assert.Contains("label Stage: 1\n  label Target: 1,000\n  label Score: 0", show);
				Assert.Contains("label Coins: 24", show);
				Assert.DoesNotContain("dialog", show);
				Assert.Equal(NorneFen.GGame.GameLogicStatus.Playing, PSALogic.instance.status);
			}
		}

		[Fact]
		public void ItemCountsAndTheHeartTimeComeBackOnTheNextStart()
		{
			var run = new Run();
			Tests.Board.SkipTutorial();
			run.Do("wait 8", "click Play", "wait 8", "click " + hammer, "click Confirm", "wait 1");
			DateTime heartTime = PopStarArcade.ItemManager.instance.heart.regenerationTimer.startTime;
			using (run = run.Restart()) {
				Assert.Contains("label Heart Count: 4\n  label Heart Time: 09:5", run.Do("wait 8", "show"));
				Assert.Contains("label Coins: 22", run.Do("show"));
				Assert.Equal(heartTime.ToString(), PopStarArcade.ItemManager.instance.heart.regenerationTimer.startTime.ToString());
			}
		}

		/// <summary>Starts the program again on the same data, the items saved as given while it was closed.</summary>
		static Run RestartWith(Run run, string items)
		{
			DataStorageManager.instance.SaveString(PSAGameData.KEY_Item, items);
			return run.Restart();
		}

		/// <summary>
		/// Plays the stage out as the board shows it: pops the first group, else taps a weather or
		/// letter cell to turn its colour, until the stage ends.
		/// </summary>
		static void PlayOut(Run run)
		{
			PSAGrid grid = UnityEngine.Object.FindObjectOfType<PSAGrid>();
			for (int turn = 0; turn < 200 && PSALogic.instance.status == NorneFen.GGame.GameLogicStatus.Playing; turn++) {
				PSACellInfo group = null, wild = null;
				foreach (PSACellInfo cell in grid.dataArray) {
					if (cell.isEmpty || !cell.isStar)
						continue;
					if (group == null && cell.neighborCount > 1)
						group = cell;
					if (wild == null && cell.cellType != GameCellType.Star)
						wild = cell;
				}
				PSACellInfo target = group ?? wild;
				if (target == null)
					break;
				string tap = "tap " + target.row + " " + target.column;
				run.Do(group != null ? new[] { tap, tap } : new[] { tap });
			}
		}

		/// <summary>The board's rows as show prints them.</summary>
		static string Board(string show)
		{
			int start = show.IndexOf("board");
			int end = show.IndexOf("cursor", start);
			return show.Substring(start, (end < 0 ? show.Length : end) - start).TrimEnd();
		}

		static char Cell(string show, int row, int column)
		{
			return Board(show).Split('\n')[row + 1][8 + 3 * column];
		}
	}
}
