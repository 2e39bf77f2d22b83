using UnityEngine;
using System.Collections.Generic;
using NorneFen.UI;

namespace NorneFen.Util
{
	/// <summary>
	/// Helpers shared by the framework, and the stack of open dialogs.
	/// </summary>
	public static class Generic
	{
		/// <summary>
		/// Open dialogs, the most recent last. Destroyed entries are dropped when met.
		/// </summary>
		private static List<UIDialogBase> mDialogs = new List<UIDialogBase>();

		/// <summary>
		/// A copy of the original beside it: under the same parent, placed as it is.
		/// </summary>
		public static T Instantiate<T>(this T original) where T : Object
		{
			Transform from = TransformOf(original);
			return Instantiate(original, from == null ? null : from.parent);
		}

		/// <summary>
		/// A copy of the original under parent, placed there as the original is under its own.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T clone = (T)Object.Instantiate(original);
			Transform from = TransformOf(original), t = TransformOf(clone);
			if (t != null && parent != null)
			{
				t.parent = parent;
				t.localPosition = from.localPosition;
				t.localRotation = from.localRotation;
				t.localScale = from.localScale;
			}
			return clone;
		}

		static Transform TransformOf(Object o)
		{
			return o is GameObject ? (o as GameObject).transform : o is Component ? (o as Component).transform : null;
		}

		public static bool CheckURL(string url)
		{
			System.Uri uri;
			return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https");
		}

		public static void GetGameScreenResolution(out int width, out int height)
		{
			width = Screen.width;
			height = Screen.height;
		}

		/// <summary>
		/// The most recently opened dialog that is still open, or null when none is.
		/// </summary>
		public static UIDialogBase topDialog
		{
			get
			{
				for (int i = mDialogs.Count - 1; i >= 0; i--)
				{
					if (mDialogs[i])
						return mDialogs[i];
					mDialogs.RemoveAt(i);
				}
				return null;
			}
		}

		/// <summary>
		/// Opens a copy of the prefab on top of the others: under the UI root on the dialog layer,
		/// unless it is a root dialog or there is no root, named as the prefab.
		/// </summary>
		public static T OpenDialog<T>(T dialogPrefab) where T : UIDialogBase
		{
			T dialog = Instantiate(dialogPrefab);
			dialog.name = dialogPrefab.name;

			UIManager uiManager = ManagerBase<UIManager>.instance;
			UIRoot root = uiManager ? uiManager.uiRoot : null;
			if (!dialog.rootDialog && root)
			{
				Transform t = dialog.transform;
				t.parent = root.transform;
				t.localPosition = dialogPrefab.transform.localPosition;
				t.localRotation = dialogPrefab.transform.localRotation;
				t.localScale = dialogPrefab.transform.localScale;
				NGUITools.SetLayer(dialog.gameObject, uiManager.dialogLayer);
			}

			dialog.openedTime = Time.time;
			mDialogs.Add(dialog);
			return dialog;
		}

		/// <summary>
		/// Takes the dialog off the stack; a repeated call, or one for a dialog never opened here,
		/// changes nothing. Input goes back to the dialog now on top, or to every camera when none
		/// is left.
		/// </summary>
		public static void OnClosedDialog(UIDialogBase dialog)
		{
			if (!mDialogs.Remove(dialog))
				return;

			UIDialogBase top = topDialog;
			if (!top)
			{
				EnableCameras(true);
				return;
			}
			UICamera uiCam = top.GetComponent<UICamera>();
			if (uiCam)
				uiCam.enabled = true;
			foreach (Camera cam in top.subCameras)
			{
				UICamera camUICam = cam.GetComponent<UICamera>();
				if (camUICam)
					camUICam.enabled = true;
			}
		}

		public static void CloseAllDialogs()
		{
			foreach (UIDialogBase dialog in mDialogs.ToArray())
			{
				if (dialog)
					dialog.CloseDialog();
			}
		}

		/// <summary>
		/// Turns input through every UI camera on or off; the cameras still draw.
		/// </summary>
		public static void EnableCameras(bool enable)
		{
			foreach (UICamera uiCam in Object.FindObjectsOfType<UICamera>())
				uiCam.enabled = enable;
		}

		public static void EnableButton(GameObject button, bool enable)
		{
			button.GetComponent<UIButton>().isEnabled = enable;
		}

		/// <summary>
		/// Draws a renderer that is no widget in the panel's order: its render queue is the
		/// panel's first one plus offset.
		/// </summary>
		public static void SetUIMaterial(Renderer renderer, UIPanel panel, int offset)
		{
			renderer.material.renderQueue = panel.startingRenderQueue + offset;
		}

		/// <summary>
		/// SetUIMaterial for every renderer on the object and below it.
		/// </summary>
		public static void SetUIMaterial(GameObject go, UIPanel panel, int offset)
		{
			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
				SetUIMaterial(renderer, panel, offset);
		}
	}
}
