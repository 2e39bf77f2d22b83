using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.Util;

namespace NorneFen.UI
{
	/// <summary>
	/// General-purpose dialog: a title, a text and a row of labelled buttons. The title, the text
	/// and the button labels are localisation keys; a text that is no key shows as it is.
	/// </summary>
	public class UIDlgCommon : UIDialogBase
	{
		public UILabel labelTitle;
		public UILabel labelText;

		/// <summary>
		/// Hidden template that AddLabelButton copies beside itself.
		/// </summary>
		public UIDialogButton buttonTemplate;

		protected List<UIDialogButton> mButtons = new List<UIDialogButton>();

		private string mTitle = string.Empty;
		private string mText = string.Empty;

		public string title {
			get { return mTitle; }
			set {
				mTitle = value;
				if (labelTitle)
					labelTitle.text = LocalizationManager.instance.Get(value);
			}
		}

		public string text {
			get { return mText; }
			set {
				mText = value;
				if (labelText)
					labelText.text = LocalizationManager.instance.Get(value);
			}
		}

		public bool showTitle {
			get { return labelTitle && labelTitle.gameObject.activeSelf; }
			set {
				if (labelTitle)
					labelTitle.gameObject.SetActive(value);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (buttonTemplate)
				buttonTemplate.gameObject.SetActive(false);
		}

		public UIDialogButton AddLabelButton(string labelKey, bool closeDialog, Action<UIDialogBase, object> onClick)
		{
			return AddLabelButton(labelKey, null, closeDialog, onClick);
		}

		/// <summary>
		/// Adds an active copy of the button template named after its label key. The style names
		/// the background sprite through UIManager.GetSpriteName; the handler may be null.
		/// </summary>
		public UIDialogButton AddLabelButton(string labelKey, string style, bool closeDialog, Action<UIDialogBase, object> onClick)
		{
			UIDialogButton button = Generic.Instantiate(buttonTemplate, buttonTemplate.transform.parent);
			button.name = labelKey;
			button.transform.localRotation = buttonTemplate.transform.localRotation;
			button.transform.localScale = buttonTemplate.transform.localScale;
			button.gameObject.SetActive(true);

			button.dialog = this;
			button.closeDialog = closeDialog;
			if (button.label)
				button.label.text = LocalizationManager.instance.Get(labelKey);
			if (button.spriteBack && !string.IsNullOrEmpty(style))
				button.spriteBack.spriteName = ManagerBase<UIManager>.instance.GetSpriteName(style);
			if (onClick != null)
				button.onClick.Add(onClick);

			mButtons.Add(button);
			RepositionButtons();
			return button;
		}

		/// <summary>
		/// Lays the buttons out in a row centred on the template, one button width (size.x) apart.
		/// </summary>
		protected virtual void RepositionButtons()
		{
			Vector3 center = buttonTemplate.transform.localPosition;
			for (int i = 0; i < mButtons.Count; i++)
			{
				float offset = (i - (mButtons.Count - 1) * 0.5f) * buttonTemplate.size.x;
				mButtons[i].transform.localPosition = new Vector3(center.x + offset, center.y, center.z);
			}
		}
	}
}
