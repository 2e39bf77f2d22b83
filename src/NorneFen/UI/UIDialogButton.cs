/*
 * A button inside a dialog. On click it tells the dialog first, then raises onClick with the
 * dialog and clickArg, and last closes the dialog when closeDialog is set.
 */
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// UI dialog button.
	/// </summary>
	public class UIDialogButton : MonoBehaviour
	{
	
		public UIDialogBase	dialog;

		/// <summary>
		/// The label.
		/// </summary>
		public UILabel	label;
		
		public UISprite	sprite;
		public UISprite	spriteBack;

		public bool		closeDialog;

		public object	clickArg;

		public Vector2	size;

		public EventDelegates2<UIDialogBase, object>	onClick = new EventDelegates2<UIDialogBase, object>();

		protected UIButton	mButton;
	
		private void Awake ()
		{
			mButton = GetComponent<UIButton>();
		}

		/// <summary>
		/// The UIButton's enabled state follows this component's, so disabling the component also
		/// disables the UIButton, and OnClick ignores clicks while disabled.
		/// </summary>
		void OnEnable ()
		{
			mButton.isEnabled = true;
		}

		void OnDisable ()
		{
			mButton.isEnabled = false;
		}


		private void OnClick ()
		{
			if (!enabled)
				return;

			if (dialog)
				dialog.OnClickButton(this);
			if (onClick != null)
				onClick.Invoke(dialog, clickArg);

			if (closeDialog)
				dialog.CloseDialog();
		}
	}
}
