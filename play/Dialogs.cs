/*
 * Builds the dialog prefabs in code and registers them with the UI manager. Register collects
 * prefabs by DialogType in a dictionary, which RegisterGame also fills. It then adds one
 * UIDialogData for every enum value except Max, with null where no prefab was built. Dialog makes
 * a plain dialog with a panel, a UICamera and a close button; Common adds a title, text and a
 * button template to it. RootDialog makes a self-contained root with its own camera, used for the
 * loading and waiting screens.
 */
using System.Collections.Generic;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The dialog prefabs that UIManager opens: each is a dialog object with its own UICamera (the
	/// code turns dialogs' input on and off through it), a close button and its parts.
	/// </summary>
	public static partial class Dialogs
	{
		/// <summary>
		/// RegisterGame must run before the loop below, because the loop reads the dictionary once.
		/// RegisterOfferWalls takes no dictionary and adds nothing to it.
		/// </summary>
		public static void Register(PopStarArcade.UIManager ui)
		{
			var prefabs = new Dictionary<DialogType, UIDialogBase>();
			prefabs[DialogType.Common] = Common<UIDlgCommon>("Dialog Common");
			prefabs[DialogType.ActionList] = Common<UIDlgActionList>("Dialog Actions");
			prefabs[DialogType.Loading] = Loading();
			prefabs[DialogType.Waiting] = Waiting();
			prefabs[DialogType.Option] = Option();
			prefabs[DialogType.Ranking] = Ranking();
			RegisterGame(prefabs);
			RegisterOfferWalls();
			// Enum.GetValues returns the values sorted by value, so dialogPrefabs gets one entry
			// per type in that order, named by the enum name. A type nobody built, such as one
			// left to other code, is registered with a null prefab.
			foreach (DialogType type in System.Enum.GetValues(typeof(DialogType)))
				if (type != DialogType.Max)
					ui.dialogPrefabs.Add(UIDialogData.New(type.ToString(), prefabs.ContainsKey(type) ? prefabs[type] : null));
			// Waiting() builds a UIDlgWaiting, so this cast holds. The key was set a few lines
			// above, so the lookup finds it.
			ui.waitingDialog = (UIDlgWaiting)prefabs[DialogType.Waiting];
			ui.loadingSceneDialog = prefabs[DialogType.Loading];
			ui.buttonSprites.Add(new UIButtonSprite { name = "Blue", spriteName = "Button_Blue" });
			ui.buttonSprites.Add(new UIButtonSprite { name = "Yellow", spriteName = "Button_Yellow" });
		}

		/// <summary>A dialog object of type T with a close button.</summary>
		static T Dialog<T>(string name) where T : UIDialogBase
		{
			// The dialog object is created with no parent.
			GameObject go = new GameObject(name);
			go.AddComponent<UIPanel>();
			go.AddComponent<UICamera>();
			T dialog = go.AddComponent<T>();
			dialog.buttonClose = DialogButton(go, "Close", "X");
			// The close button is pointed back at its own dialog and flagged to close it.
			dialog.buttonClose.dialog = dialog;
			dialog.buttonClose.closeDialog = true;
			return dialog;
		}

		static UIDialogButton DialogButton(GameObject parent, string name, string text)
		{
			// Build.Button gets no click target here. What the button does is left to the
			// UIDialogButton fields that callers set, such as closeDialog in Dialog.
			UIDialogButton button = Build.Button(parent, name, null, null).gameObject.AddComponent<UIDialogButton>();
			button.label = Build.Label(button.gameObject, "Label", text);
			button.spriteBack = Build.Add<UISprite>(button.gameObject, "Background");
			// Every dialog button starts at 200 by 80, the close button included.
			button.size = new Vector2(200f, 80f);
			return button;
		}

		/// <summary>
		/// Used for the common, action-list, use-item and purchase dialogs. The button is a
		/// template, so its label starts empty.
		/// </summary>
		static T Common<T>(string name) where T : UIDlgCommon
		{
			T dialog = Dialog<T>(name);
			dialog.labelTitle = Build.Label(dialog.gameObject, "Title", string.Empty);
			dialog.labelText = Build.Label(dialog.gameObject, "Text", string.Empty);
			dialog.buttonTemplate = DialogButton(dialog.gameObject, "Button", string.Empty);
			dialog.buttonTemplate.sprite = Build.Add<UISprite>(dialog.buttonTemplate.gameObject, "Icon");
			return dialog;
		}

		/// <summary>A root dialog (its own UI root), so it can stay across a scene load.</summary>
		static T RootDialog<T>(string name, string text) where T : UIDialogBase
		{
			// Unlike Dialog, this object gets a UIRoot and a Camera, no UIPanel and no close
			// button.
			GameObject go = new GameObject(name);
			go.AddComponent<UIRoot>();
			go.AddComponent<Camera>();
			go.AddComponent<UICamera>();
			T dialog = go.AddComponent<T>();
			dialog.rootDialog = true;
			// Escape does not close it, and rootDialog marks it as its own root.
			dialog.closeOnEscape = false;
			Build.Label(go, "Text", text);
			return dialog;
		}

		static UIDialogBase Waiting()
		{
			return RootDialog<UIDlgWaiting>("Dialog Waiting", "...");
		}

		static UIDialogBase Loading()
		{
			return RootDialog<UIDialogBase>("Dialog Loading", "Loading");
		}

		static UIDialogBase Option()
		{
			UIDlgOption dialog = Dialog<UIDlgOption>("Dialog Option");
			GameObject go = dialog.gameObject;
			dialog.toggleBGM = Build.Toggle(go, "BGM", 0, dialog, "OnBGM");
			dialog.toggleFXSound = Build.Toggle(go, "FX", 0, dialog, "OnFXSound");
			dialog.toggleQHigh = Build.Toggle(go, "High", 1, dialog, "OnQualityHigh");
			dialog.toggleQMiddle = Build.Toggle(go, "Middle", 1, dialog, "OnQualityMiddle");
			dialog.toggleQLow = Build.Toggle(go, "Low", 1, dialog, "OnQualityLow");
			dialog.objectInGame = Build.Child(go, "In Game");
			Build.Button(dialog.objectInGame, "Resume", dialog, "OnResume");
			Build.Button(dialog.objectInGame, "Give Up", dialog, "OnGiveup");
			Build.Button(dialog.objectInGame, "Main Menu", dialog, "OnMainMenu");
			return dialog;
		}
	}
}
