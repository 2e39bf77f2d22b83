using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The boot screen: a boot animation, the device check and the login status.</summary>
		static void Intro(Options options)
		{
			GameObject ui = Build.UIRoot("UI Root");
			UISpriteAnimation boot = Build.Add<UISpriteAnimation>(ui, "Boot");
			boot.gameObject.AddComponent<UISprite>().spriteName = "Boot_00";
			boot.frames = new[] { "Boot_00", "Boot_01", "Boot_02", "Boot_03", "Boot_04", "Boot_05" };
			boot.framesPerSecond = 6;
			boot.loop = false;

			LoginStarter starter = Build.Add<LoginStarter>(ui, "Login");
			starter.labelStatus = Build.Label(ui, "Status", string.Empty);
			starter.snsType = options.sns;
			starter.clientType = options.client;
			// The buttons it is made for: log in again, log in standalone, connect to the server.
			Build.LocalizedLabel(Build.Button(ui, "Login", starter, "Login").gameObject, "Label", "Login");
			Build.LocalizedLabel(Build.Button(ui, "StandAlone", starter, "StandAlone").gameObject, "Label", "StandAlone");
			Build.LocalizedLabel(Build.Button(ui, "Connect", starter, "Play").gameObject, "Label", "Connect");

			IntroLogic intro = Build.Add<IntroLogic>(ui, "Intro");
			intro.bootingAnimation = boot;
			intro.labelCheck = Build.Label(ui, "Check", string.Empty);
			intro.loginStarter = starter;
			IntroControls(ui);
		}
	}
}
