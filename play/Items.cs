using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// The item bar of the play scene: one slot per game item with its name and count, and
		/// the confirm and cancel buttons that show while an item waits to be used.
		/// </summary>
		static void ItemBar(GameObject parent)
		{
			GameObject go = Build.Child(parent, "Items");
			go.AddComponent<iTweenDebut>();
			UIItemInventory inventory = go.AddComponent<UIItemInventory>();
			inventory.itemSize = new Vector2(100f, 100f);
			UIInventoryItem slot = Build.Button(Build.Child(go, "Slots"), "Item", null, null).gameObject.AddComponent<UIInventoryItem>();
			Bind(Build.Label(slot.gameObject, "Name", string.Empty), slot, "itemName");
			slot.labelCount = Bind(Build.Label(slot.gameObject, "Count", string.Empty), slot, "itemCount");
			slot.gameObject.SetActive(false);
			inventory.itemTemplate = slot;

			GameObject use = Build.Child(parent, "Item Use");
			use.AddComponent<iTweenDebut>();
			Build.Button(use, "Confirm", inventory, "ConfirmUseItem");
			Build.Button(use, "Cancel", inventory, "CancelUseItem");
			inventory.useItemObjects = new[] { use };
			ItemCount(parent, "Coins", PopStarArcade.ItemManager.instance.coinItem.itemInstance);
		}

		/// <summary>The menu's hearts: the count, and the time until the next one comes back.</summary>
		static void Hearts(GameObject parent)
		{
			GameObject go = Build.Child(parent, "Hearts");
			ItemCount(go, "Heart Count", PopStarArcade.ItemManager.instance.heartItem.itemInstance);
			Bind(Build.Label(go, "Heart Time", string.Empty), PopStarArcade.ItemManager.instance.heart, "remainTime");
		}

		/// <summary>
		/// A label showing the count of an item instance. An instance is no component an inspector
		/// field can name, so the label is bound here.
		/// </summary>
		static void ItemCount(GameObject parent, string name, PopStarArcade.ItemInstance item)
		{
			UIDisplayData display = Build.Label(parent, name, string.Empty).gameObject.AddComponent<UIDisplayData>();
			display.labelData = display.GetComponent<UILabel>();
			ManagerBase<DataManager>.instance.RegisterObserver(item, "itemCount", display);
		}
	}

	public static partial class Dialogs
	{
		/// <summary>The paint item's colour choice: one button per colour, and cancel.</summary>
		static UIDialogBase SelectPainter()
		{
			UIDlgSelectPainter dialog = Dialog<UIDlgSelectPainter>("Dialog Select Painter");
			// The paint item waits for a choice and closes the dialog itself.
			dialog.closeOnEscape = false;
			dialog.buttonClose.closeDialog = false;
			dialog.buttonClose.GetComponent<UIButton>().onClick.Add(new EventDelegate(dialog, "OnCanceled"));
			string[] colours = { "Blue", "Green", "Purple", "Red", "Yellow" };
			for (int i = 0; i < colours.Length; i++)
				Build.Button(dialog.gameObject, colours[i], dialog, "OnStar" + (i + 1));
			return dialog;
		}
	}
}
