using System;
using System.Linq;
using NorneFen;
using Play;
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
				Board.SkipTutorial();
				// The stage is still opening: the item is refused.
				Assert.Equal(string.Empty, run.Do("wait 8", "click Play", "wait 1", "click " + hammer));
				Assert.DoesNotContain("button Confirm", run.Do("show"));

				string show = run.Do("wait 8", "show");
				Assert.Contains("button Item(0,0) \"Undo\"\n  label Count: 6\n  button Item(0,1) \"Shuffle\"\n  label Count: 7\n  button Item(0,2) \"Hammer\"\n  label Count: 3\n  button Item(0,3) \"Paint\"\n  label Count: 5", show);
				string board = Board.Of(show);

				show = run.Do("click " + hammer, "show");
				Assert.Contains("button Confirm\n  button Cancel", show);
				Assert.DoesNotContain("Hammer", show);
				Assert.Contains("cursor  2 2", show);
				// A tap moves the cursor instead of selecting.
				show = run.Do("tap 0 0", "show");
				Assert.Contains("cursor  0 0", show);
				Assert.Equal(board, Board.Of(show));

				show = run.Do("click Cancel", "show");
				Assert.Contains("button Item(0,2) \"Hammer\"\n  label Count: 3", show);
				Assert.DoesNotContain("button Confirm", show);
				Assert.DoesNotContain("cursor", show);
				Assert.Equal(board, Board.Of(show));
			}
		}

		[Fact]
		public void UndoShuffleHammerAndPaintChangeTheBoard()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				string board = Board.Of(run.Do("show"));

				// Undo brings back the popped group, its score and the emptied top of the columns.
				Assert.DoesNotContain("label Score: 0", run.Do("tap 0 0", "tap 0 0", "show"));
				string show = run.Do("click Item(0,0)", "click Confirm", "wait 1", "show");
				Assert.Equal(board, Board.Of(show));
				Assert.Contains("label Score: 0", show);
				Assert.Contains("button Item(0,0) \"Undo\"\n  label Count: 5", show);

				show = run.Do("click Item(0,1)", "click Confirm", "wait 1", "show");
				Assert.NotEqual(board, Board.Of(show));
				Assert.Equal(board.OrderBy(c => c), Board.Of(show).OrderBy(c => c));
				board = Board.Of(show);

				// The hammer pops the one star under the cursor, for no score.
				show = run.Do("click " + hammer, "tap 0 4", "click Confirm", "wait 1", "show");
				Assert.Equal('.', Cell(show, 0, 4));
				Assert.Equal(board.Count(c => c == '.') + 1, Board.Of(show).Count(c => c == '.'));
				Assert.Contains("label Score: 0", show);

				// Paint: it can be used on a star; cancelling the colour keeps the item; a colour recolours the cell.
				Assert.True(PopStarArcade.ItemManager.instance.GetItem("Paint").IsUsable(Board.Cell(5, 0)));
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
		public void AnItemBarWithoutItsShowTweenUsesAndCancelsItems()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				// A bar as the play scene's, without the tween that shows and hides it.
				GameObject go = Run.Off("Spare Items");
				go.transform.parent = Play.Game.Find("Items").transform.parent;
				UIItemInventory inventory = go.AddComponent<UIItemInventory>();
				UIInventoryItem slot = Build.Button(Build.Child(go, "Spare Slots"), "Item", null, null).gameObject.AddComponent<UIInventoryItem>();
				slot.gameObject.SetActive(false);
				inventory.itemTemplate = slot;
				Build.Button(go, "Spare Confirm", inventory, "ConfirmUseItem");
				Build.Button(go, "Spare Cancel", inventory, "CancelUseItem");
				go.SetActive(true);
				string board = Board.Of(run.Do("show"));

				run.Do("click Spare Slots/Item(0,1)", "click Spare Cancel");
				Assert.Null(inventory.pendingUseItem);
				run.Do("click Spare Slots/Item(0,1)", "click Spare Confirm", "wait 1");
				Assert.Equal(6, PopStarArcade.ItemManager.instance.GetItem("Shuffle").itemCount);
				Assert.NotEqual(board, Board.Of(run.Do("show")));
			}
		}

		[Fact]
		public void CoinPricedItemsCountInCoinsAndTooFewCoinsOpenTheShop()
		{
			using (var run = new Run()) {
				Board.SkipTutorial();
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
		public void ItemsAndHeartsComeBackOnTheNextStartAlsoWhileClosedAndWithNoneLeftAHeartIsBoughtForCoins()
		{
			var run = new Run();
			Board.StartGame(run);
			run.Do("click " + hammer, "click Confirm", "wait 1");
			DateTime heartTime = PopStarArcade.ItemManager.instance.heart.regenerationTimer.startTime;
			run = run.Restart();
			Assert.Contains("label Heart Count: 4\n  label Heart Time: 09:5", run.Do("wait 8", "show"));
			Assert.Contains("label Coins: 22", run.Do("show"));
			Assert.Equal(heartTime.ToString(), PopStarArcade.ItemManager.instance.heart.regenerationTimer.startTime.ToString());

			// None left: the heart dialog offers to buy one for coins, and the buy starts the game.
			PopStarArcade.ItemManager.instance.heartItem.itemCount = 0;
			string show = run.Do("click Play", "show");
			Assert.Contains("dialog Dialog Use Item\n  button Close \"X\"\n  label Text: You have no hearts left.", show);
			Assert.Contains("scene MainMenu", run.Do("click No", "show"));
			Assert.Contains("scene GamePlay", run.Do("click Play", "click Yes", "wait 3", "show"));
			Assert.Equal(0, PopStarArcade.ItemManager.instance.heartItem.itemCount);
			Assert.Equal(17, PopStarArcade.ItemManager.instance.coinItem.itemCount);
			Assert.Contains("TalkingData: OnEvent(使用物品, {购买爱心=确认})", TalkingDataGA.calls);
			Assert.Contains("TalkingData: OnUse(购买爱心, 1)", TalkingDataGA.calls);

			// 25 minutes closed: two hearts came back, the third is due in five.
			using (run = RestartWith(run, "{\"Heart\":0,\"heartTime\":\"" + DateTime.Now.AddMinutes(-25).ToString() + "\"}")) {
				Assert.Contains("label Heart Count: 2\n  label Heart Time: 04:5", run.Do("wait 8", "show"));
			}
		}

		[Fact]
		public void RetryUsesItsItemOrOffersToBuyIt()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				Board.PlayStage(run, true);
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

		/// <summary>Starts the program again on the same data, the items saved as given while it was closed.</summary>
		static Run RestartWith(Run run, string items)
		{
			DataStorageManager.instance.SaveString(PSAGameData.KEY_Item, items);
			return run.Restart();
		}

		static char Cell(string show, int row, int column)
		{
			return Board.Of(show).Split('\n')[row + 1][8 + 3 * column];
		}
	}
}
