using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The controls and effects the scenes hold besides their logic: the intro's title that shows
	/// when the login moves on, the menu's click sounds, music button and flying hearts, and the
	/// play scene's score bar, goal mark, cell glow and bonus pop-up.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The title shows when the login starts (the intro's camera move).</summary>
		static void IntroControls(GameObject ui)
		{
			EventToggler title = Build.Label(ui, "Title", "PopStar Arcade").gameObject.AddComponent<EventToggler>();
			title.defaultShow = false;
			title.showEvents = new[] { PopStarArcade.EventType.Intro_CameraMove };
		}

		/// <summary>
		/// Every button clicks; the music button switches the BGM; a heart flies from the hearts
		/// to each button that spends one.
		/// </summary>
		static void MenuControls(GameObject ui)
		{
			GameObject music = Build.Button(ui, "Music", null, null).gameObject;
			UISoundConfig config = music.AddComponent<UISoundConfig>();
			config.soundType = SoundType.BGM;
			config.onObjects = new[] { Build.Label(music, "On", "Music On").gameObject };
			config.offObjects = new[] { Build.Label(music, "Off", "Music Off").gameObject };
			ClickSounds(ui);

			GameObject hearts = Build.Child(ui, "Hearts");
			hearts.transform.localPosition = new Vector3(-250f, 550f, 0f);
			foreach (UIBtnPlayGame play in ui.GetComponentsInChildren<UIBtnPlayGame>())
				if (!play.resumeGame)
					play.flyTo = FlyingHeart(hearts, play.transform);
		}

		static void ClickSounds(GameObject ui)
		{
			AudioClip click = Build.Clip("Click");
			foreach (UIButton button in ui.GetComponentsInChildren<UIButton>())
				button.gameObject.AddComponent<UIPlaySound>().audioClip = click;
		}

		/// <summary>A hidden heart icon that shrinks as it flies to the target and punches it.</summary>
		static UIFlyTo FlyingHeart(GameObject parent, Transform target)
		{
			UISprite heart = Build.Add<UISprite>(parent, "Heart to " + target.name);
			heart.spriteName = "Icon_Heart";
			TweenScale shrink = heart.gameObject.AddComponent<TweenScale>();
			shrink.to = new Vector3(0.5f, 0.5f, 1f);
			shrink.enabled = false;
			UIFlyTo fly = heart.gameObject.AddComponent<UIFlyTo>();
			fly.sprite = heart;
			fly.target = target;
			fly.duration = 0.6f;
			fly.audioStart = new[] { Build.Clip("Heart Fly") };
			fly.audioEnd = new[] { Build.Clip("Heart Land") };
			fly.punchTarget = true;
			heart.gameObject.SetActive(false);
			return fly;
		}

		/// <summary>
		/// The HUD's score bar and goal mark, the options button's click, a glow on each cell whose
		/// texture follows its colour, and a pop-up that a launcher spawns each time the bonus shows.
		/// </summary>
		static void PlayControls(GameObject hud, PSALogic game, PSAFactors factors, PSACell cell)
		{
			Display(Build.Add<UIProgressBar>(hud, "Progress"), factors, "scoreRate");
			Display(Build.Add<UIToggle>(hud, "Goal"), factors, "scoreGoaled");
			ClickSounds(hud);

			GameObject glow = Build.Child(cell.gameObject, "Glow");
			glow.AddComponent<Renderer>();
			UICellMaterialTexture texture = glow.AddComponent<UICellMaterialTexture>();
			texture.materialTextureName = "_MainTex";
			texture.starTextures = new Texture[] { Texture("Glow_Blue"), Texture("Glow_Green"), Texture("Glow_Purple"), Texture("Glow_Red"), Texture("Glow_Yellow") };

			game.objectBonus.SetActive(false);
			UILabel popup = Build.Label(hud, "Bonus Popup", "Bonus!");
			popup.gameObject.AddComponent<UIPopupEffect>().label = popup;
			popup.gameObject.SetActive(false);
			Launcher launcher = Build.Add<Launcher>(game.objectBonus, "Bonus Launcher");
			launcher.objectToLaunch = popup.gameObject;
			launcher.destroyAfterLaunch = false;
		}

		static void Display(Component target, DataContainer container, string dataName)
		{
			UIDisplayData display = target.gameObject.AddComponent<UIDisplayData>();
			display.dataContainer = container;
			display.dataName = dataName;
		}

		/// <summary>A blank placeholder for a texture the art would supply.</summary>
		static Texture Texture(string name)
		{
			return new Texture2D(64, 64) { name = name };
		}
	}
}
