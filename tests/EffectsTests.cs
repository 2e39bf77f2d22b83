/*
 * Builds effect components the way a scene would hold them and checks what they do over simulated
 * time. Each test opens a Run and makes its objects inactive, with Run.Off or SetActive(false). It
 * then sets the component's fields and activates the object, so the wake-up code sees the finished
 * setup. Time moves with run.Do("wait …") or EngineHost.Run. The Material helper gives each effect
 * a renderer material, and the asserts read back render queues, texture offsets, colors,
 * transforms and clip regions.
 */
using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using NorneFen.Util;
using Play;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Effects no scene of the game holds, each built as a scene would hold it: its objects made
	/// inactive, its fields set, then woken.
	/// </summary>
	public class EffectsTests
	{
		/// <summary>
		/// Adds a Renderer and returns its material, which the effect under test changes and the
		/// asserts read; every test calls it before activation.
		/// </summary>
		static Material Material(GameObject go)
		{
			return go.AddComponent<Renderer>().material;
		}

		[Fact]
		public void ALauncherSpawnsItsPopupOnEachActivationAndThePopupFadesBackToTheCache()
		{
			using (var run = new Run()) {
				GameObject ui = new GameObject("UI");
				UILabel text = Build.Label(ui, "Popup", "Great!");
				// The popup's label is set and its object made inactive before the launcher
				// exists, so the launcher starts from a hidden popup.
				UIPopupEffect popup = text.gameObject.AddComponent<UIPopupEffect>();
				popup.label = text;
				text.gameObject.SetActive(false);
				GameObject button = Build.Button(ui, "Cheer", null, null).gameObject;
				GameObject holder = Build.Child(ui, "Launcher");
				holder.SetActive(false);
				// The holder is already inactive, so the Launcher wakes only when the button's
				// UIButtonActivate turns it on.
				Launcher launcher = holder.AddComponent<Launcher>();
				launcher.objectToLaunch = text.gameObject;
				button.AddComponent<UIButtonActivate>().target = launcher.gameObject;

				// Two rounds show that each activation launches the popup again, not only the
				// first one.
				for (int i = 0; i < 2; i++) {
					UICamera.Click(button);
					// The launcher is off again right after the click, so the next click can
					// activate it anew.
					Assert.False(launcher.gameObject.activeSelf);
					UIPopupEffect copy = Game.Find("UI/Popup").GetComponent<UIPopupEffect>();
					// Half a second in, the label is part-way through its fade; after another 0.6
					// s (1.1 s in all) the copy is inactive with alpha 0.
					EngineHost.Run(0.5f);
					Assert.InRange(copy.label.alpha, 0.1f, 0.9f);
					EngineHost.Run(0.6f);
					Assert.False(copy.gameObject.activeSelf);
					Assert.Equal(0f, copy.label.alpha);
				}

				// with no fonts set, a new text keeps the label's font.
				popup.SetText("Super!", 1);
				Assert.Equal("Super!", text.text);
			}
		}

		[Fact]
		public void ParticlesScaleToTheScreenAndDrawAboveTheirPanel()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Sparks");
				ParticleSystem sparks = go.AddComponent<ParticleSystem>();
				Material material = Material(go);
				UIParticleSystem fx = go.AddComponent<UIParticleSystem>();
				// With baseHeight 640 the test expects each original value halved: size 2, speed 4
				// and gravity 1 become 1, 2 and 0.5.
				fx.baseHeight = 640;
				fx.fxPanel = Build.Add<UIPanel>(null, "Panel");
				fx.offset = 5;
				fx.originalValues.Add(new UIParticleSystem.OriginalValues { particleSystem = sparks, size = 2f, speed = 4f, gravity = 1f });
				go.SetActive(true);
				Assert.Equal(new[] { 1f, 2f, 0.5f }, new[] { sparks.startSize, sparks.startSpeed, sparks.gravityModifier });
				// The panel's untouched starting queue plus the offset 5 gives 3005; after
				// SetFXPanel, the new panel's 4000 plus the new offset 1 gives 4001, and the old
				// offset no longer counts.
				Assert.Equal(3005, material.renderQueue);
				UIPanel top = Build.Add<UIPanel>(null, "Top");
				top.startingRenderQueue = 4000;
				fx.SetFXPanel(top, 1);
				// The queue follows the new panel only after a frame has passed.
				run.Do("wait 1");
				Assert.Equal(4001, material.renderQueue);
			}
		}

		[Fact]
		public void UvAnimationScrollsTheTextureStopsAtTheEndWithoutLoopAndStartsAgainWithIt()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Water");
				Material material = Material(go);
				material.mainTexture = new Texture2D(8, 8);
				UvAnimation uv = go.AddComponent<UvAnimation>();
				uv.scrollSpeedX = 0.5f;
				// The offsets below count from activation at 0.5 per second: 1 s gives 0.5, and 3
				// s would give 1.5, which without loop stops at 1 and clears activated.
				uv.useGlobalTime = false;
				uv.loop = false;
				go.SetActive(true);
				run.Do("wait 1");
				Assert.Equal(0.5f, material.mainTextureOffset.x, 2);
				run.Do("wait 2");
				Assert.Equal(1f, material.mainTextureOffset.x);
				Assert.False(uv.activated);

				// looping with no delay, the end of the range starts it again.
				uv.loop = true;
				// Play starts it again; 3 s at 0.5 per second is 1.5, which wraps past the end of
				// the 0..1 range to 0.5.
				uv.Play();
				run.Do("wait 3");
				Assert.Equal(0.5f, material.mainTextureOffset.x, 1);
			}
		}

		[Fact]
		public void MaterialColorFadesAlongItsCurveThenStops()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Glow");
				Material material = Material(go);
				MaterialColor fade = go.AddComponent<MaterialColor>();
				fade.materialColorName = "_TintColor";
				// The curve runs from 0 to 1 over one second. The test expects white at the start,
				// a red channel near 0.5 at half a second, and black once the curve has ended,
				// with the component then disabled.
				fade.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
				go.SetActive(true);
				Assert.Equal(Color.white, material.GetColor("_TintColor"));
				run.Do("wait 0.5");
				Assert.Equal(0.5f, material.GetColor("_TintColor").r, 1);
				run.Do("wait 1");
				Assert.Equal(Color.black, material.GetColor("_TintColor"));
				Assert.False(fade.enabled);
			}
		}

		[Fact]
		public void AbsoluteRotatorKeepsItsWorldRotationWhileItsParentTurns()
		{
			using (var run = new Run()) {
				GameObject parent = Run.Off("Wheel");
				GameObject needle = Build.Child(parent, "Needle");
				needle.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
				needle.AddComponent<AbsoluteRotator>();
				parent.SetActive(true);
				// One frame runs before the parent turns and another after it, so the rotator acts
				// on both states.
				run.Do("wait 0.1");
				parent.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
				run.Do("wait 0.1");
				// Unity's Quaternion == compares with a tolerance, so small float error still
				// passes; the message shows the Euler angles on failure.
				Assert.True(needle.transform.rotation == Quaternion.Euler(0f, 0f, 90f), needle.transform.eulerAngles.ToString());
			}
		}

		[Fact]
		public void RotatingTurnsOnceAroundPerDuration()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Spinner");
				go.AddComponent<UIRotating>().rotationDuration = 2f;
				go.SetActive(true);
				// A quarter of the 2 s duration is 90 degrees; the expected z of 270 is that turn
				// taken in the negative direction, -90 wrapped into 0..360.
				EngineHost.Run(0.5f);
				Assert.Equal(270f, go.transform.localEulerAngles.z, 0);
			}
		}

		[Fact]
		public void ScaleToSpriteTakesTheSpriteSize()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Shadow");
				UIScaleToSprite scale = go.AddComponent<UIScaleToSprite>();
				scale.sprite = Build.Add<UISprite>(go, "Sprite");
				scale.sprite.width = 40;
				scale.sprite.height = 20;
				// With useXZ the sprite's width and height land on x and z: 40 × 0.5 = 20 and 20 ×
				// 2 = 40, while y stays 1.
				scale.baseScale = new Vector2(0.5f, 2f);
				scale.useXZ = true;
				go.SetActive(true);
				Assert.Equal(new Vector3(20f, 1f, 40f), go.transform.localScale);
			}
		}

		[Fact]
		public void PixelPerfectRoundsItsWidgets()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Icon");
				go.transform.localPosition = new Vector3(1.4f, 2.6f, 0f);
				go.transform.localScale = new Vector3(3f, 3f, 1f);
				go.AddComponent<UISprite>();
				go.AddComponent<UIPixelPerfect>();
				go.SetActive(true);
				// The position rounds to whole units, 1.4 to 1 and 2.6 to 3, and the scale of 3 is
				// reset to one.
				Assert.Equal(new Vector3(1f, 3f, 0f), go.transform.localPosition);
				Assert.Equal(Vector3.one, go.transform.localScale);
			}
		}

		[Fact]
		public void PanelViewportClipsBetweenItsMarkersAndFollowsThem()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("List");
				UIPanel panel = go.AddComponent<UIPanel>();
				UIPanelViewport viewport = go.AddComponent<UIPanelViewport>();
				viewport.topLeft = Build.Child(null, "Top Left").transform;
				viewport.topLeft.localPosition = new Vector3(-100f, 50f, 0f);
				viewport.bottomRight = Build.Child(null, "Bottom Right").transform;
				viewport.bottomRight.localPosition = new Vector3(100f, -50f, 0f);
				go.SetActive(true);
				// Markers at (-100, 50) and (100, -50) give a center of (0, 0) and a size of 200
				// by 100. Moving the right marker to x 200 moves the center x to 50 and the width
				// to 300.
				Assert.Equal(new Vector4(0f, 0f, 200f, 100f), panel.baseClipRegion);
				viewport.bottomRight.localPosition = new Vector3(200f, -50f, 0f);
				// The clip region follows the moved marker only after a frame.
				run.Do("wait 0.1");
				Assert.Equal(new Vector4(50f, 0f, 300f, 100f), panel.baseClipRegion);
			}
		}

		[Fact]
		public void ProjectorPutsItsMarkerOverTheObjectClampedToTheScreenEdge()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Projector");
				UIProjector projector = go.AddComponent<UIProjector>();
				projector.mainCamera = Build.Add<Camera>(null, "World Camera");
				projector.projectionCamera = Build.Add<Camera>(null, "UI Camera");
				// The UI camera sits at x 10, so the expected marker positions below are measured
				// from there.
				projector.projectionCamera.transform.position = new Vector3(10f, 0f, 0f);
				projector.mainObject = Build.Child(null, "Ship").transform;
				projector.mainObject.position = new Vector3(0.5f, 0f, 0f);
				UISprite marker = Build.Add<UISprite>(null, "Marker");
				projector.projectObject = marker.transform;
				projector.widgets = new UIWidget[] { marker };
				projector.showInScreen = true;
				projector.screenOffset = new Vector2(0.1f, 0.1f);
				go.SetActive(true);
				run.Do("wait 0.1");
				// 0.4 is half the view less the 0.1 offset, as a share of a view 2 × aspect wide.
				// So the marker sits at the right edge, pulled in by the offset, and its color
				// switches to colorOutScreen.
				Assert.Equal(10f + 0.4f * 2f * projector.projectionCamera.aspect, marker.transform.position.x, 3);
				Assert.Equal(projector.colorOutScreen, marker.color);

				// behind the camera the mirrored point is clamped to the opposite edges.
				projector.mainObject.position = new Vector3(0.5f, 0f, -5f);
				run.Do("wait 0.1");
				// A point behind the camera flips to the opposite edges: left of center by the
				// same 0.4 × 2 × aspect, and 0.4 × 2 below it.
				Assert.Equal(10f - 0.4f * 2f * projector.projectionCamera.aspect, marker.transform.position.x, 3);
				Assert.Equal(-0.4f * 2f, marker.transform.position.y, 3);
			}
		}

		[Fact]
		public void MaterialRendererDrawsInItsPanelsOrder()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Mesh");
				Material material = Material(go);
				UIMaterialRenderer ui = go.AddComponent<UIMaterialRenderer>();
				ui.panel = Build.Add<UIPanel>(null, "Panel");
				ui.panel.startingRenderQueue = 3100;
				ui.offset = 2;
				go.SetActive(true);
				run.Do("wait 0.1");
				// The panel's 3100 plus the offset 2.
				Assert.Equal(3102, material.renderQueue);
			}
		}
	}
}
