/*
 * Drives the game through its Android host glue and checks what it asks of the host and of the
 * analytics library, as logged in AndroidJavaObject.calls and TalkingDataGA.calls. Each test plays
 * run.Do commands, where host lines stand for messages the host sends to named objects. Options
 * pick the data directory, channel and offer-wall setting. Coins are read through the coins
 * property, and offer-wall points through the appsave.v1 file in the data directory.
 */
using System;
using System.IO;
using NorneFen.FX;
using Play;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The Android host's glue: carrier billing, analytics, the sound prompt, exit, more games, offer walls.</summary>
	public class HostTests
	{
		/// <summary>
		/// The coin item's count, read fresh on each access.
		/// </summary>
		static int coins { get { return ItemManager.instance.coinItem.itemCount; } }

		[Fact]
		public void ACarrierPurchaseWaitsForTheHostAndOnlyAPaidCallbackGrants()
		{
			using (var run = new Run()) {
				// In play the shop stays open while the host takes the payment; it opens as the use-item dialog opens it.
				run.Do("wait 8", "click Play", "wait 8");
				UIDlgPurchaseItem shop = PopStarArcade.UIManager.instance.OpenDialog<UIDlgPurchaseItem>(DialogType.PurchaseItem);
				shop.itemInstance = ItemManager.instance.coinItem.itemInstance;
				run.Do("wait 1");
				// The dialog's UICamera is off while the host takes the payment, so the shop takes
				// no input until an answer comes.
				UICamera input = shop.GetComponent<UICamera>();
				int before = coins;
				Assert.True(UICamera.Click(Game.Find("Purchase(Clone)")));
				Assert.False(input.enabled);
				Assert.Contains("Android: handlePurchase(com.popstar2.psaitem.coin.1)", AndroidJavaObject.calls);
				// The charge request is matched by its start and its fixed ending only.
				Assert.Contains(TalkingDataGA.calls, c => c.StartsWith("TalkingData: OnChargeRequest(") && c.EndsWith(", 2元计费点, 2, CNY, 30, 内购)"));

				// The host answers unpaid.
				run.Do("wait 1");
				// With no paid answer, input comes back, a cancel event is sent and the coin count
				// is unchanged.
				Assert.True(input.enabled);
				Assert.Contains("TalkingData: OnEvent(购买金币, {2元计费点=取消})", TalkingDataGA.calls);
				Assert.Equal(before, coins);
				// The host addresses only its own objects.
				run.Do("host BillingManager OnProductPurchased com.popstar2.psaitem.coin.6", "host ItemManager OnProductPurchased com.popstar2.psaitem.coin.6");
				// Neither message grants coins.
				Assert.Equal(before, coins);

				// Only this paid callback grants: 30 coins for the coin.1 product. They are saved
				// in the PSAItem entry as JSON nested inside a string, hence the escaped quotes.
				AlvaraHelper.Instance.PurchaseCallBack("com.popstar2.psaitem.coin.1");
				Assert.Equal(before + 30, coins);
				Assert.Contains("\\\"Coin\\\":" + coins, PlayerPrefs.GetString("PopStarArcade/PSAItem"));
				Assert.Contains(TalkingDataGA.calls, c => c.StartsWith("TalkingData: OnChargeSuccess("));
				Assert.Contains("TalkingData: OnEvent(购买金币, {2元计费点=确认})", TalkingDataGA.calls);
			}
		}

		[Fact]
		public void TheGamesAnalyticsReachTalkingDataAndAFailingCallIsOnlyLogged()
		{
			// The channel option reaches the analytics start call.
			using (var run = new Run(new Options { data = Run.NewData(), channel = "c7" })) {
				run.Do("wait 8");
				Assert.Contains("TalkingData: OnStart(YOUR_TALKINGDATA_APP_ID, c7)", TalkingDataGA.calls);
				Assert.Contains("TalkingData: SetAccountType(talkingdata-stand-in-device, ANONYMOUS)", TalkingDataGA.calls);

				run.Do("click Play", "wait 8");
				Assert.Contains("TalkingData: OnBegin(关卡_1)", TalkingDataGA.calls);
				run.Do("click Options", "click Main Menu", "wait 8");
				Assert.Contains("TalkingData: OnFailed(关卡_1, 返回主菜单)", TalkingDataGA.calls);

				// From here every analytics call throws. Console is redirected to catch the log
				// and restored in finally, so later output is not lost.
				TalkingDataGA.failure = new InvalidOperationException("TalkingData is down");
				TextWriter stdout = Console.Out;
				StringWriter log = new StringWriter();
				Console.SetOut(log);
				try {
					run.Do("click Play", "wait 8");
				} finally {
					Console.SetOut(stdout);
				}
				// The game still reaches GamePlay, so the failure was only written to the log.
				Assert.Equal("GamePlay", Application.loadedLevelName);
				Assert.Contains("TalkingData is down", log.ToString());
			}
		}

		[Fact]
		public void TheCarrierSoundPromptIsAskedOnceAndTheAnswerSwitchesEverySound()
		{
			SoundType[] types = { SoundType.BGM, SoundType.FX, SoundType.Ambience, SoundType.UI };
			// Created outside using and continued by Restart below.
			var run = new Run();
			run.Do("wait 8");
			Assert.Single(AndroidJavaObject.calls, "Android: onGameStart()");
			// false turns all four sound types off, and true turns them back on.
			run.Do("host AlvaraHelper SetMusicEnable false");
			Assert.All(types, t => Assert.False(SoundManager.instance.IsSoundOn(t)));
			run.Do("host AlvaraHelper SetMusicEnable true");
			Assert.All(types, t => Assert.True(SoundManager.instance.IsSoundOn(t)));
			// The restarted game reaches the main menu without asking the host again.
			using (run = run.Restart()) {
				run.Do("wait 8");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.DoesNotContain("Android: onGameStart()", AndroidJavaObject.calls);
			}
		}

		[Fact]
		public void BackOnTheMenuExitsThroughTheHostForZy001()
		{
			using (var run = new Run(new Options { data = Run.NewData(), channel = "zy001" })) {
				// On this channel, back on the menu opens no dialog and asks the host to exit; the
				// game stops only once the host answers finishGameExit.
				Assert.DoesNotContain("dialog", run.Do("wait 8", "back", "show"));
				Assert.Contains("Android: onGameExit()", AndroidJavaObject.calls);
				run.Do("host AlvaraHelper handleFunction finishGameExit");
				Assert.False(Game.running);
				Assert.Contains("TalkingData: OnEnd()", TalkingDataGA.calls);
			}
		}

		[Fact]
		public void MoreGamesAsksTheHost()
		{
			using (var run = new Run()) {
				run.Do("wait 8", "click More Games");
				Assert.Contains("Android: onMoreGame()", AndroidJavaObject.calls);
			}
		}

		[Fact]
		public void OfferWallCoinsAreKeptOnDiskShownAndMovedIntoTheGamesCoins()
		{
			string data = Run.NewData();
			// Offer-wall points are kept in this file across runs.
			string save = Path.Combine(data, "appsave.v1");
			using (var run = new Run(new Options { data = data })) {
				run.Do("wait 8");
				// Without the offerWall option there is no Free Coins button.
				Assert.Null(Game.Find("Free Coins"));
				// Points reported by the two walls add up: 50 plus 40 gives 90 in the file.
				run.Do("host LimeiManagerUnity ImmobViewQueryScore 50,0", "host LimeiManagerUnity ImmobViewReduceScore 1,0",
					"host DianRuManagerUnity didReceiveGetScoreResult 40", "host DianRuManagerUnity didReceiveSpendScoreResult true");
				Assert.Equal("90", File.ReadAllText(save));
				Assert.Contains("TalkingData: OnReward(50, Limei offer wall)", TalkingDataGA.calls);
			}
			// The second run reuses the data directory, so the 90 saved earlier shows on the Wall
			// Coins button.
			using (var run = new Run(new Options { data = data, offerWall = "1-duomeng,limei" })) {
				Assert.Contains("button Wall Coins \"90\"", run.Do("wait 8", "click Free Coins", "show"));
				run.Do("click Wall 2");
				Assert.Contains("Immob: RequestImmobView(AdWall)", ImmobManager.calls);
				run.Do("host LimeiManagerUnity ImmobViewQueryScore 10,0", "host LimeiManagerUnity ImmobViewReduceScore 1,0");
				// The 10 new points reach the button as 100 after the wait.
				Assert.Contains("button Wall Coins \"100\"", run.Do("wait 30", "show"));
				int before = coins;
				// Claiming moves all 100 into the coins and sets the file to 0.
				run.Do("click Wall Coins");
				Assert.Equal(before + 100, coins);
				Assert.Equal("0", File.ReadAllText(save));
			}
		}

		[Fact]
		public void DomobCreditsThePointsItSpentNotItsLifetimeTotal()
		{
			string data = Run.NewData();
			using (var run = new Run(new Options { data = data })) {
				// 120 points earned in all, 20 of them spent before: 100 are spent and credited now.
				run.Do("wait 8", "host DMOfferWallManagerUnity offerWallDidFinishCheckPointWithTotalPoint 120,20",
					"host DMOfferWallManagerUnity offerWallDidFinishConsumePointWithStatusCode 1,120,120");
				Assert.Equal("100", File.ReadAllText(Path.Combine(data, "appsave.v1")));
			}
		}
	}
}
