/*
 * Drives the whole game through Run, whose Do method takes script commands such as wait, click,
 * back, quit and show and returns the text the screen shows. The tests then check that text
 * together with the managers' singletons. Each test opens its own Run in a using block so it is
 * disposed at the end. The options test hands its first Run to Restart to see what a second start
 * keeps.
 */
using System.Text;
using NorneFen;
using NorneFen.FX;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;
using NorneFen.Util;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>From the start through the intro and login to the main menu; quit; options (issue 5).</summary>
	public class MenuTests
	{
		[Fact]
		public void TheStartBootsTheManagersOnceShowsTheBootCheckLogsInAndLoadsTheMenuOnce()
		{
			using (var run = new Run()) {
				DataStorageManager storage = DataStorageManager.instance;
				Assert.True(storage && ManagerLauncher.instance && DataManager.instance);
				StringBuilder intro = new StringBuilder();
				// The loop waits 0.1 seconds per step and records the screen each time, for at
				// most 100 steps. It stops as soon as the loaded level is no longer Intro, so the
				// collected text holds every boot check line the intro showed.
				for (int i = 0; i < 100 && Application.loadedLevelName == "Intro"; i++)
					intro.AppendLine(run.Do("wait 0.1", "show"));
				string shown = intro.ToString();
				Assert.Contains("label Check: Stand-in device", shown);
				Assert.Contains("RAM 1,", shown);
				Assert.Contains("RAM 2,048K OK", shown);
				Assert.Contains("CPU2 OK", shown);
				Assert.Contains("APK OK", shown);

				Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
				Assert.Equal(Status.LoadedInfo, SNSManager.instance.status);
				Assert.Equal(ClientStatus.Normal, NetworkManager.instance.status);

				// The menu object is looked up before the two-second wait and the screen is read
				// after it.
				PopStarArcade.MainMenu menu = Object.FindObjectOfType<PopStarArcade.MainMenu>();
				shown = run.Do("wait 2", "show");
				Assert.True(menu);
				// Split on the newline keeps only the first line of show, which names the scene.
				Assert.Equal("scene MainMenu", shown.Split('\n')[0]);
				Assert.Contains("button Play \"Play\"", shown);
				Assert.Contains("button Options", shown);
				Assert.Contains("button Buy Coins", shown);
				// EngineHost.errors must stay empty through boot, login and the menu load.
				Assert.Empty(EngineHost.errors);

				// The managers outlived the scene loads.
				Assert.Same(storage, DataStorageManager.instance);
				// Only one launcher exists after two scene loads, so no second copy was kept.
				Assert.Single(Object.FindObjectsOfType<ManagerLauncher>());
				// quit stops the game loop, which Play.Game.running reports.
				run.Do("quit");
				Assert.False(Play.Game.running);
				// OnApplicationQuit ran: the launcher no longer hands out an instance.
				Assert.Null(ManagerLauncher.instance);
			}
		}

		[Fact]
		public void BackOnTheMenuAsksToQuitCancelStaysOkEndsTheProgram()
		{
			using (var run = new Run()) {
				// After eight seconds the menu is up, and back opens the quit dialog instead of
				// leaving.
				string shown = run.Do("wait 8", "back", "show");
				Assert.NotNull(Object.FindObjectOfType<UIDlgQuit>());
				Assert.Contains("label Text: Do you want to quit the game?", shown);
				// Opening the dialog alone must not make the Android exit call.
				Assert.DoesNotContain("Android: onGameExit()", AndroidJavaObject.calls);
				run.Do("click Cancel");
				Assert.Null(Generic.topDialog);

				// A second back opens the dialog again after the cancel, and OK stops the game and
				// ends the TalkingData session.
				run.Do("back", "click OK");
				Assert.False(Play.Game.running);
				Assert.Contains("TalkingData: OnEnd()", TalkingDataGA.calls);
			}
		}

		[Fact]
		public void OptionsTurnSoundsOffAndOnAndSetTheQualityKeptForTheNextStart()
		{
			// This Run is not in a using block because Restart replaces it, and the run Restart
			// returns is the one disposed below.
			var run = new Run();
			// BGM and FX are toggles, so one click each turns them off. Low, Middle and High set
			// option levels 2, 1 and 0, as the asserts show.
			run.Do("wait 8", "click Options", "click BGM", "click FX", "click Low");
			Assert.False(SoundManager.instance.IsSoundOn(SoundType.BGM));
			Assert.False(SoundManager.instance.IsSoundOn(SoundType.UI));
			Assert.Equal(2, PerfManager.instance.optionLevel);
			// The options button opens the dialog again after it was closed.
			Assert.Contains("toggle BGM: off", run.Do("click Close", "click Options", "show"));
			// The second start keeps the saved data, so the dialog must show the states chosen
			// before.
			using (run = run.Restart()) {
				string shown = run.Do("wait 8", "click Options", "show");
				Assert.Contains("toggle BGM: off", shown);
				Assert.Contains("toggle FX: off", shown);
				Assert.Contains("toggle Low: on", shown);

				run.Do("click BGM", "click FX", "click Middle");
				Assert.True(SoundManager.instance.IsSoundOn(SoundType.BGM));
				Assert.True(SoundManager.instance.IsSoundOn(SoundType.FX));
				Assert.Equal(1, PerfManager.instance.optionLevel);
				run.Do("click High");
				// Level 0 is stored under the Performance key as JSON, which is what a next start
				// reads back.
				Assert.Equal("{\"optionLevel\":0}", PlayerPrefs.GetString("Performance"));
			}
		}

		[Fact]
		public void AFailedLoginShowsTheLocalisedErrorAndEndsTheWaiting()
		{
			// Run gets no options, seed 1 and the Test SNS, and with these the login fails.
			using (var run = new Run(null, 1, "Test")) {
				string shown = run.Do("wait 1", "show");
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
				Assert.Contains("label Title: Error", shown);
				Assert.Contains("label Text: Login failed: TestSNSError", shown);
				Assert.DoesNotContain("Dialog Waiting", shown);

				// Close shows nothing of its own, so Do returns an empty string.
				Assert.Equal(string.Empty, run.Do("click Close"));
				Assert.Null(Generic.topDialog);

				// The intro's buttons: a new attempt (it fails again with this seed), then standalone.
				Assert.Contains("button Login \"Log In\"", run.Do("show"));
				Assert.Contains("label Text: Login failed: TestSNSError", run.Do("click Login", "show"));
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
				// StandAlone logs in without the SNS: the status becomes Done with the Dummy SNS
				// type, and the menu loads with no dialog.
				shown = run.Do("click Close", "click StandAlone", "wait 8", "show");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
				Assert.Equal("Dummy", NorneFen.SNS.SNSManager.instance.snsType);
				Assert.DoesNotContain("dialog", shown);
			}
		}
	}
}
