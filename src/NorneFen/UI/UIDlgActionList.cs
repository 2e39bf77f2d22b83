using System;

namespace NorneFen.UI
{
	/// <summary>
	/// Common dialog offering a column of actions, one button each.
	/// </summary>
	public class UIDlgActionList : UIDlgCommon
	{
		/// <summary>
		/// Adds a button for the action; its icon sprite shows icon unless that is empty.
		/// </summary>
		public UIDialogButton AddAction(string icon, string labelKey, bool closeDialog, Action<UIDialogBase, object> onClick)
		{
			UIDialogButton button = AddLabelButton(labelKey, closeDialog, onClick);
			if (button.sprite && !string.IsNullOrEmpty(icon))
				button.sprite.spriteName = icon;
			return button;
		}

		/// <summary>
		/// Stacks the buttons downward from the template, one button height (size.y) apart.
		/// </summary>
		protected override void RepositionButtons()
		{
			UnityEngine.Vector3 position = buttonTemplate.transform.localPosition;
			foreach (UIDialogButton button in mButtons)
			{
				button.transform.localPosition = position;
				position.y -= buttonTemplate.size.y;
			}
		}
	}
}
