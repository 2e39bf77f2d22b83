/*
 * Tests that drive the menu and stage controls as a player does, through run.Do commands, UICamera
 * clicks and EngineHost.Run time steps. They then check the state that results: event handlers,
 * sound settings, transforms and the text of the show output. Played checks sound by looking at
 * which clips the SoundManager's AudioSources hold.
 */
using System.Linq;
using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The controls and effects the scenes hold, driven as the player drives them.
	/// </summary>
	public class ControlsTests
	{
		/// <summary>
		/// Looks at the clip assigned to each AudioSource on the SoundManager's object and compares
		/// names. A source with no clip is skipped by the s.clip test.
		/// </summary>
		static bool Played(string clip)
		{
			return SoundManager.instance.GetComponents<AudioSource>().Any(s => s.clip && s.clip.name == clip);
		}

		[Fact]
		public void TheTitleShowsOnTheLoginEventAndClosingTheShopThrowsTheInventoryUpdate()
		{
			using (var run = new Run()) {
				Assert.Contains("label Title: PopStar Arcade", run.Do("show"));
				int updates = 0;
				run.Do("wait 8", "click Buy Coins");
				// The handler is registered only after the shop has opened, so the single update
				// counted comes from closing it.
				ManagerBase<EventManagerBase<PopStarArcade.EventType>>.instance.RegisterHandler(PopStarArcade.EventType.InventoryUpdate, (e, arg) => updates++);
				run.Do("click Close");
				Assert.Equal(1, updates);
				Assert.DoesNotContain("dialog Dialog Purchase", run.Do("show"));
			}
		}

		[Fact]
		public void MenuButtonsClickAndTheMusicButtonSwitchesTheBgm()
		{
			using (var run = new Run()) {
				Assert.Contains("button Music \"Music On\"", run.Do("wait 8", "show"));
				run.Do("click Music");
				Assert.True(Played("Click"));
				Assert.False(SoundManager.instance.IsSoundOn(SoundType.BGM));
				Assert.Contains("button Music \"Music Off\"", run.Do("show"));
			}
		}

		[Fact]
		public void PlayFliesAHeartToThePlayButtonAndPunchesIt()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				Transform play = Play.Game.Find("Play").transform;
				// The click is made directly, and exactly 0.3 s are run, so the heart is caught
				// mid-flight, with its x strictly between -249 and -1.
				UICamera.Click(play.gameObject);
				EngineHost.Run(0.3f);
				Transform heart = Play.Game.Find("Heart to Play").transform;
				Assert.InRange(heart.position.x, -249f, -1f);
				Assert.True(Played("Heart Fly"));
				// By 0.7 s the heart has landed: it is hidden and back at its local origin, and
				// the Play button's scale has been changed by the punch.
				EngineHost.Run(0.4f);
				Assert.False(heart.gameObject.activeSelf);
				Assert.Equal(Vector3.zero, heart.localPosition);
				Assert.True(Played("Heart Land"));
				Assert.NotEqual(Vector3.one, play.localScale);
				run.Do("wait 2");
				Assert.Equal("GamePlay", Application.loadedLevelName);
			}
		}

		[Fact]
		public void TheStageShowsItsBarCellGlowsBonusPopupAndColourSprites()
		{
			using (var run = new Run()) {
				Board.StartGame(run);
				Assert.Contains("bar Progress: 0", run.Do("show"));
				PSACellInfo first = Object.FindObjectOfType<PSAGrid>().GetCellInfo(0, 0);
				// The cell at row 0, column 0 shows a red star here, so its glow renderer uses the
				// Glow_Red texture.
				Assert.Equal("Glow_Red", first.cell.GetComponentInChildren<Renderer>().material.mainTexture.name);
				Board.PlayStage(run, true);
				string shown = run.Do("show");
				Assert.Contains("bar Progress: 1", shown);
				Assert.Contains("toggle Goal: on", shown);
				Assert.Contains("cell Best Colour: Icon_Block_", shown);
				Assert.Contains("cell Weather: Block_Icon_Rain", shown);
				// Single requires exactly one popup effect under the bonus object, counting
				// inactive ones. Before any bonus it is hidden and its label is fully transparent.
				UIPopupEffect popup = PSALogic.instance.objectBonus.GetComponentsInChildren<UIPopupEffect>(true).Single();
				Assert.False(popup.gameObject.activeSelf);
				Assert.Equal(0f, popup.label.alpha);
				Assert.Empty(EngineHost.errors);
			}
		}
	}
}
