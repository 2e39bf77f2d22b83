/*
 * Adds the game's dialog prefabs to the same dictionary that Dialogs.Register fills, keyed by
 * DialogType. Each prefab starts from Dialog or Common, then adds labels, sprites and buttons into
 * the fields of its component. Buttons call methods on the dialog component by string name.
 * CellType builds a cell-type sprite and Stamp builds a label that enters with a tween.
 */
using System.Collections.Generic;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The dialog prefabs of the game: the stage result, the game over, the item use and the item
	/// purchase dialogs.
	/// </summary>
	public static partial class Dialogs
	{
		/// <summary>
		/// The indexer overwrites any prefab already stored under the same type, so the last
		/// assignment wins.
		/// </summary>
		static void RegisterGame(Dictionary<DialogType, UIDialogBase> prefabs)
		{
			prefabs[DialogType.StageResult] = StageResult();
			prefabs[DialogType.GameResult] = GameResult();
			prefabs[DialogType.UseItem] = Common<UIDlgUseItem>("Dialog Use Item");
			prefabs[DialogType.PurchaseItem] = PurchaseItem();
			prefabs[DialogType.SelectPainter] = SelectPainter();
		}

		static UIDialogBase StageResult()
		{
			UIDlgStageResult dialog = Dialog<UIDlgStageResult>("Dialog Stage Result");
			GameObject go = dialog.gameObject;
			// Dialog always adds a close button, and the stage result must not have one. It is
			// destroyed at once, not at the end of the frame, and the field is cleared so no
			// reference to the destroyed object remains.
			Object.DestroyImmediate(dialog.buttonClose.gameObject);
			dialog.buttonClose = null;
			// Cell types come in three groups: best pop, weather and mission. Each group has its
			// own labels.
			dialog.bestCellType = CellType(go, "Best Colour");
			dialog.bestCount = Build.Label(go, "Best Pop", string.Empty);
			dialog.bestScore = Build.Label(go, "Best Pop Score", string.Empty);
			dialog.restCount = Build.Label(go, "Stars Left", string.Empty);
			dialog.restScore = Build.Label(go, "Bonus", string.Empty);
			dialog.restPerfect = Stamp(go, "All Clear");
			dialog.weatherCellType = CellType(go, "Weather");
			dialog.weatherTime = Build.Label(go, "Weather Seconds", string.Empty);
			dialog.weatherScore = Build.Label(go, "Weather Score", string.Empty);
			dialog.missionCellType = CellType(go, "Mission Colour");
			dialog.labelMissionCount = Build.Label(go, "Mission Pops", string.Empty);
			dialog.labelMissionScore = Build.Label(go, "Mission Score", string.Empty);
			dialog.missionSuccess = Stamp(go, "Mission Done");
			dialog.missionFailure = Stamp(go, "Mission Missed");
			dialog.totalScore = Build.Label(go, "Stage Total", string.Empty);
			// Next calls Skip. Its label starts as the "Skip" key, and it holds both a skip icon
			// and a next-stage icon.
			UIButton next = Build.Button(go, "Next", dialog, "Skip");
			dialog.labelButton = Build.LocalizedLabel(next.gameObject, "Label", "Skip");
			dialog.spriteSkip = Build.Add<UISprite>(next.gameObject, "Skip Icon");
			dialog.spriteNextStage = Build.Add<UISprite>(next.gameObject, "Next Icon");
			// Save and Retry call the dialog's methods of those names.
			Build.Button(go, "Save", dialog, "Save");
			Build.Button(go, "Retry", dialog, "Retry");
			return dialog;
		}

		static UIDialogBase GameResult()
		{
			UIDlgGameResult dialog = Dialog<UIDlgGameResult>("Dialog Game Over");
			GameObject go = dialog.gameObject;
			dialog.targetScore = Build.Label(go, "Target", string.Empty);
			dialog.gameScore = Build.Label(go, "Score", string.Empty);
			dialog.highScore = Build.Label(go, "Best Score", string.Empty);
			// The game-over dialog keeps its close button and adds Retry beside it.
			Build.Button(go, "Retry", dialog, "Retry");
			return dialog;
		}

		static UIDialogBase PurchaseItem()
		{
			UIDlgPurchaseItem dialog = Common<UIDlgPurchaseItem>("Dialog Purchase");
			GameObject go = dialog.gameObject;
			// Closing the shop tells the item bar to count its items again.
			dialog.buttonClose.gameObject.AddComponent<UIBtnThrowGameEvent>().eventType = PopStarArcade.EventType.InventoryUpdate;
			dialog.spriteItem = Build.Add<UISprite>(go, "Item");
			GameObject button = Build.Child(go, "Purchase");
			// The purchase button is built by hand rather than through Build.Button. The box
			// collider takes clicks, and UIDlgPurchaseButton is pointed back at the dialog.
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIButton>();
			UIDlgPurchaseButton purchase = button.AddComponent<UIDlgPurchaseButton>();
			purchase.dialog = dialog;
			purchase.spriteItem = Build.Add<UISprite>(button, "Icon");
			purchase.labelCount = Build.Label(button, "Count", string.Empty);
			purchase.labelPrice = Build.Label(button, "Price", string.Empty);
			purchase.labelComment = Build.Label(button, "Comment", string.Empty);
			// The dialog holds a single purchase button; its count, price and comment labels start
			// empty.
			dialog.purchaseButton = purchase;
			return dialog;
		}

		static UICellType CellType(GameObject parent, string name)
		{
			// The UISprite sits on the same object as the UICellType.
			UICellType cellType = Build.Add<UICellType>(parent, name);
			cellType.gameObject.AddComponent<UISprite>();
			return cellType;
		}

		/// <summary>A stamp that shows with its entry tween.</summary>
		static GameObject Stamp(GameObject parent, string name)
		{
			// The stamp's text is its own name, such as "All Clear" or "Mission Done".
			GameObject stamp = Build.Label(parent, name, name).gameObject;
			stamp.AddComponent<iTweenDebut>();
			return stamp;
		}
	}
}
