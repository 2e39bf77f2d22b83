using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The main menu: play buttons, the menu's buttons and the mail badge.</summary>
		static void MainMenu()
		{
			GameObject ui = Build.UIRoot("UI Root");
			GameObject buttons = Build.Child(ui, "Buttons");
			PlayButton(buttons, "Play", false, false);
			PlayButton(buttons, "Resume", true, false);
			PlayButton(buttons, "Load", false, true);

			MainMenu menu = Build.Add<MainMenu>(ui, "Menu");
			menu.alignmentButtons = buttons.AddComponent<UIAlignment>();
			menu.objectSNS = Build.Button(buttons, "SNS", null, null).gameObject;
			menu.objectAchievement = Build.Button(buttons, "Achievements", null, null).gameObject;
			menu.objectStats = Build.Button(buttons, "Statistics", null, null).gameObject;
			menu.objectOption = Launcher(buttons, "Options", PopStarArcade.UIManager.instance.GetDialog(DialogType.Option));
			menu.objectAbout = Build.Button(buttons, "About", null, null).gameObject;
			menu.objectMoreGames = Build.Button(buttons, "More Games", null, null).gameObject;
			menu.objectMoreGames.AddComponent<UIMoreGamesScript>();
			menu.objectRank = Build.Button(buttons, "Rank", null, null).gameObject;
			menu.objectMailbox = Build.Button(buttons, "Mailbox", null, null).gameObject;
			menu.objectMailReceivable = Build.Child(menu.objectMailbox, "Mail Badge");
			menu.objectRefreshingMail = Build.Child(menu.objectMailbox, "Refreshing Mail");
			Build.Button(ui, "Buy Coins", menu, "OnBuyCoin");
			MenuControls(ui);
		}

		static void PlayButton(GameObject parent, string name, bool resume, bool load)
		{
			UIBtnPlayGame play = Build.Button(parent, name, null, null).gameObject.AddComponent<UIBtnPlayGame>();
			play.resumeGame = resume;
			play.loadGame = load;
			play.autoResume = false;
			play.labelText = Build.LocalizedLabel(play.gameObject, "Label", name);
		}

		/// <summary>
		/// A button that opens a dialog as its prefab does: the click activates a dialog launcher
		/// that opens the dialog and goes back to the object cache.
		/// </summary>
		static GameObject Launcher(GameObject parent, string name, UIDialogBase dialog)
		{
			UIButton button = Build.Button(parent, name, null, null);
			UIDialogLauncher launcher = Build.Add<UIDialogLauncher>(button.gameObject, name + " Launcher");
			launcher.dialog = dialog;
			launcher.gameObject.SetActive(false);
			button.gameObject.AddComponent<UIButtonActivate>().target = launcher.gameObject;
			return button.gameObject;
		}
	}
}
