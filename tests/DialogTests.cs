/*
 * Tests for the dialog framework: opening dialogs by type or by name, stacking them, and closing
 * them with back or the Close button. They also cover the waiting overlay, texture loading by URL
 * against a local Server, sound switches per sound type and localised labels. A run.Do click
 * returns an empty string when it succeeds and a message when it cannot act, and the tests check
 * both.
 */
using System.Collections;
using GameServer;
using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using NorneFen.Util;
using Play;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The framework's dialogs, waiting overlay, sound settings and localised text (issue 3).</summary>
	public class DialogTests
	{
		[Fact]
		public void DialogsOpenByTypeOrNameStackAndCloseByBackOrCloseButton()
		{
			using (var run = new Run()) {
				PopStarArcade.UIManager ui = PopStarArcade.UIManager.instance;
				UIDialogBase option = ui.OpenDialog(DialogType.Option);
				UIDlgCommon quit = ui.OpenCommonDialog("Quit");
				Assert.Same(quit, Generic.topDialog);
				Assert.NotNull(quit.GetComponent<UIDlgQuit>());

				// back closes the top dialog only.
				run.Do("wait 0.1", "back");
				// A destroyed dialog tests false through the Unity Object bool conversion, so this
				// asserts it was destroyed.
				Assert.False(quit);
				Assert.Same(option, Generic.topDialog);

				Assert.Equal(string.Empty, run.Do("click Close"));
				Assert.False(option);
				Assert.Null(Generic.topDialog);
			}
		}

		[Fact]
		public void ADialogClosedAgainWhileItHidesClosesOnce()
		{
			using (var run = new Run()) {
				UIDialogBase option = PopStarArcade.UIManager.instance.OpenDialog(DialogType.Option);
				// Adding a hide animation makes the close take time. The second CloseDialog, 0.1 s
				// after the first, therefore arrives while the dialog is still hiding.
				option.hideDebut = option.gameObject.AddComponent<iTweenDebut>();
				run.Do("wait 0.5");
				int closes = 0;
				// closes goes up only when the coroutine is first advanced. A count of 1 shows
				// that the second close never ran its coroutine.
				IEnumerator Closing()
				{
					closes++;
					yield return new WaitForSeconds(0.5f);
				}
				option.CloseDialog(Closing());
				EngineHost.Run(0.1f);
				option.CloseDialog(Closing());
				run.Do("wait 1");
				Assert.False(option);
				Assert.Equal(1, closes);
			}
		}

		[Fact]
		public void WaitingStopsInputUntilTheLastIdEnds()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				PopStarArcade.UIManager ui = PopStarArcade.UIManager.instance;
				// Two wait ids are open, and the overlay stays until both have ended. That is why
				// it is still the top dialog after only "a" ends.
				ui.StartWaiting("a");
				ui.StartWaiting("b");
				Assert.Contains("Dialog Waiting", run.Do("show"));
				Assert.Equal("Options does not take input now", run.Do("click Options"));

				ui.EndWaiting("a");
				run.Do("wait 0.1");
				Assert.IsType<UIDlgWaiting>(Generic.topDialog);
				ui.EndWaiting("b");
				run.Do("wait 0.1");
				Assert.Null(Generic.topDialog);

				Assert.Equal(string.Empty, run.Do("click Options"));
				Assert.IsType<UIDlgOption>(Generic.topDialog);
			}
		}

		[Fact]
		public void APictureByUrlLoadsAfterItsDialogClosedMidwayOrItsServerWasDown()
		{
			using (var run = new Run())
			using (Server server = new Server(0)) {
				PopStarArcade.UIManager ui = PopStarArcade.UIManager.instance;
				ui.loadingTexture = new Texture2D(8, 8);
				int loaded = 0;

				// the dialog showing the picture closes in the frame its download starts.
				UIDialogBase option = ui.OpenDialog(DialogType.Option);
				UITexture picture = Build.Add<UITexture>(option.gameObject, "Picture");
				IEnumerator CloseWhileLoading()
				{
					// Yielding null puts the download and the close into a later frame, after the
					// coroutine has started.
					yield return null;
					ui.LoadTexture(server.url + "ann.png", picture, t => loaded++);
					option.CloseDialog();
				}
				ui.StartCoroutine(CloseWhileLoading());
				run.Do("wait 0.1");
				Assert.False(option);
				// The callback still ran once, even though the dialog holding the picture was
				// destroyed.
				Assert.Equal(1, loaded);

				// a download that fails shows nothing, and the next request fetches the picture.
				Server down = new Server(0);
				string url = down.url + "bob.png";
				down.Dispose();
				UITexture face = Build.Add<UITexture>(null, "Face");
				ui.LoadTexture(url, face, t => loaded++);
				run.Do("wait 0.1");
				Assert.Null(face.mainTexture);
				// A failed download leaves the texture unset and does not call the callback, so
				// loaded stays at 1.
				Assert.Equal(1, loaded);
				using (new Server(down.port)) {
					// This request passes a null callback, so loaded reaches 2 only through the
					// first dialog's request.
					ui.LoadTexture(url, face, null);
					run.Do("wait 0.1");
				}
				// The WWW stub names every texture after its URL, which is how the test sees which
				// request filled the face.
				Assert.Equal(url, face.mainTexture.name);
				Assert.Equal(2, loaded);
			}
		}

		[Fact]
		public void ASoundTypeTurnedOffPlaysNothing()
		{
			using (var run = new Run()) {
				SoundManager sound = SoundManager.instance;
				sound.ToggleSound(SoundType.FX, false);
				sound.PlaySound(new AudioClip { length = 2f }, SoundType.FX);
				// With FX switched off, the FX clip leaves every source idle, while the UI clip of
				// the same length plays.
				Assert.DoesNotContain(sound.GetComponents<AudioSource>(), s => s.isPlaying);
				sound.PlaySound(new AudioClip { length = 2f }, SoundType.UI);
				Assert.Contains(sound.GetComponents<AudioSource>(), s => s.isPlaying);
			}
		}

		[Fact]
		public void LocalisedTextComesFromTheTableAndAMissingKeyShowsItself()
		{
			using (var run = new Run()) {
				UILocalizedLabel title = Build.LocalizedLabel(null, "Title", "Dialog_Quit_Title");
				UILocalizedLabel missing = Build.LocalizedLabel(null, "Missing", "No_Such_Key");
				run.Do("wait 0.1");
				Assert.Equal("Quit", title.GetComponent<UILabel>().text);
				Assert.Equal("No_Such_Key", missing.GetComponent<UILabel>().text);
				// The table returns the text unformatted, with its {0} placeholder still in place.
				Assert.Equal("Login failed: {0}", LocalizationManager.instance.Get("ErrorDialog_Login_Content"));
			}
		}
	}
}
