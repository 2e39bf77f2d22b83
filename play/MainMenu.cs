/*
 * Builds the main menu scene in code. Three play buttons differ only in their resume and load
 * flags. The MainMenu component is given its buttons, and its dialog buttons are launchers.
 * Launcher pairs each button with an inactive UIDialogLauncher child that a click switches on. The
 * achievements, statistics and mailbox dialogs are built from Dialogs methods, while Options and
 * Rank take prefabs already registered with UIManager.
 */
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
			// Play sets neither flag, Resume sets resumeGame and Load sets loadGame. None of them
			// resumes automatically.
			PlayButton(buttons, "Play", false, false);
			PlayButton(buttons, "Resume", true, false);
			PlayButton(buttons, "Load", false, true);

			MainMenu menu = Build.Add<MainMenu>(ui, "Menu");
			// The alignment goes on the Buttons object that holds every menu button.
			menu.alignmentButtons = buttons.AddComponent<UIAlignment>();
			menu.objectSNS = Build.Button(buttons, "SNS", null, null).gameObject;
			menu.objectAchievement = Launcher(buttons, "Achievements", EngineHost.BuildAsset(Dialogs.Achievements));
			menu.objectStats = Launcher(buttons, "Statistics", EngineHost.BuildAsset(Dialogs.Statistics));
			menu.objectOption = Launcher(buttons, "Options", PopStarArcade.UIManager.instance.GetDialog(DialogType.Option));
			menu.objectAbout = Build.Button(buttons, "About", null, null).gameObject;
			menu.objectMoreGames = Build.Button(buttons, "More Games", null, null).gameObject;
			menu.objectMoreGames.AddComponent<UIMoreGamesScript>();
			menu.useRank = true;
			menu.useMailbox = true;
			menu.objectRank = Launcher(buttons, "Rank", PopStarArcade.UIManager.instance.GetDialog(DialogType.Ranking));
			menu.objectMailbox = Launcher(buttons, "Mailbox", EngineHost.BuildAsset(Dialogs.Mailbox));
			// The mail badge and the refreshing marker both hang under the mailbox button.
			menu.objectMailReceivable = MailBadge(menu.objectMailbox);
			menu.objectRefreshingMail = Build.Child(menu.objectMailbox, "Refreshing Mail");
			Build.Button(ui, "Buy Coins", menu, "OnBuyCoin");
			FreeCoins(ui);
			Hearts(ui);
			ItemCount(ui, "Coins", PopStarArcade.ItemManager.instance.coinItem.itemInstance);
			MenuControls(ui);
		}

		static void PlayButton(GameObject parent, string name, bool resume, bool load)
		{
			UIBtnPlayGame play = Build.Button(parent, name, null, null).gameObject.AddComponent<UIBtnPlayGame>();
			play.resumeGame = resume;
			play.loadGame = load;
			play.autoResume = false;
			// The button name doubles as the label's localisation key.
			play.labelText = Build.LocalizedLabel(play.gameObject, "Label", name);
		}

		/// <summary>
		/// A button that opens a dialog as its prefab does: the click activates a dialog launcher
		/// that opens the dialog and goes back to the object cache.
		/// </summary>
		static GameObject Launcher(GameObject parent, string name, UIDialogBase dialog)
		{
			// The launcher is a child of the button and starts inactive. UIButtonActivate has the
			// button switch it on when clicked.
			UIButton button = Build.Button(parent, name, null, null);
			UIDialogLauncher launcher = Build.Add<UIDialogLauncher>(button.gameObject, name + " Launcher");
			launcher.dialog = dialog;
			launcher.gameObject.SetActive(false);
			button.gameObject.AddComponent<UIButtonActivate>().target = launcher.gameObject;
			return button.gameObject;
		}
	}
}
