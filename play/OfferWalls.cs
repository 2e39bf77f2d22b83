using NorneFen.UI;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The free-coin dialog: one button per wall of the host's list (the first four) and the
	/// offer-wall balance, whose click moves it into the game's coins.
	/// </summary>
	public static partial class Dialogs
	{
		public static UIDialogBase freeCoins { get; private set; }

		static void RegisterOfferWalls()
		{
			UIDialogBase dialog = Dialog<UIDialogBase>("Dialog Free Coins");
			GameObject go = dialog.gameObject;
			for (int i = 0; i < 4; i++)
				Build.Button(go, "Wall " + (i + 1), null, null).gameObject.AddComponent<ControlOfferWall>().index = i;
			GameObject balance = Build.Button(go, "Wall Coins", null, null).gameObject;
			balance.AddComponent<GetCoin>().offerwallCoinNum = Build.Label(balance, "Balance", string.Empty);
			freeCoins = dialog;
		}
	}

	public static partial class Scenes
	{
		/// <summary>The menu's free-coin button, shown when the host turns the offer walls on.</summary>
		static void FreeCoins(GameObject ui)
		{
			Build.Add<AlvaraFreeCoin>(ui, "Free Coin").freeButton = Launcher(ui, "Free Coins", Dialogs.freeCoins);
		}
	}
}
