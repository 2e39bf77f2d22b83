using UnityEngine;
using System.Collections;

namespace NorneFen.UI
{
	[AddComponentMenu("NorneFen/UI/Base Dialog")]
	/// <summary>
	/// UI dialog base.
	/// </summary>
	public class UIDialogBase : DataContainer
	{

		public iTweenDebut	hideDebut;

		/// <summary>
		/// true = this dialog is root.
		/// </summary>
		public bool			rootDialog = false;

		/// <summary>
		/// close button.
		/// </summary>
		public UIDialogButton	buttonClose;

		/// <summary>
		/// Gets or sets the opened time.
		/// </summary>
		/// <value>The open time.</value>
		[System.NonSerialized]
		public float			openedTime;

		bool					mIsClickedClose = false;
		bool					mCloseCalled = false;

		/// <summary>
		/// Gets a value indicating whether this <see cref="UIDialogBase"/> is clicked close.
		/// </summary>
		/// <value><c>true</c> if is clicked close; otherwise, <c>false</c>.</value>
		public bool				isClickedClose { get { return mIsClickedClose; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="UIDialogBase"/> close called.
		/// </summary>
		/// <value><c>true</c> if close called; otherwise, <c>false</c>.</value>
		public bool				closeCalled { get { return mCloseCalled; } }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="UIDialogBase"/> show close button.
		/// </summary>
		/// <value><c>true</c> if show close button; otherwise, <c>false</c>.</value>
		public bool				showCloseButton {
			get { return buttonClose && buttonClose.gameObject.activeSelf; }
			set {
				if (buttonClose)
					buttonClose.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// true = close when escape pressed.
		/// </summary>
		public bool				closeOnEscape = true;

		/// <summary>
		/// sub camera array.
		/// </summary>
		public Camera[]			subCameras = new Camera[0];

		/// <summary>
		/// On close dialog.
		/// </summary>
		public EventDelegates1<UIDialogBase>	onCloseDialog = new EventDelegates1<UIDialogBase>();

		protected Transform	mTransform;

		#region MonoBehaviour event mathods
		protected virtual void Awake()
		{
			mTransform = base.transform;
		}

		protected virtual void Start()
		{}

		/// <summary>
		/// Destruction without CloseDialog still reports the close, so the dialog manager is told
		/// exactly once.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (!mCloseCalled)
				Util.Generic.OnClosedDialog(this);

			// onCloseDialog fires on every destruction, whether or not CloseDialog was called.
			if (onCloseDialog != null)
				onCloseDialog.Invoke(this);
		}
		#endregion

		#region Event Handler
		public virtual void OnClickButton(UIDialogButton button)
		{
			if (button == buttonClose)
				mIsClickedClose = true;
		}
		#endregion

		public void CloseDialog()
		{
			CloseDialog(null);
		}

		public void CloseDialog(IEnumerator process)
		{
			// A dialog already closing is left to its first close, so the close happens once.
			if (mCloseCalled)
				return;

			// Reported before the hide animation, so the dialog counts as closed while it still
			// fades out.
			Util.Generic.OnClosedDialog(this);

			mCloseCalled = true;
			if (hideDebut == null)
				Destroy(gameObject);
			else
				StartCoroutine(ProcessHide(process));
		}

		IEnumerator ProcessHide(IEnumerator process)
		{
			hideDebut.Hide();
			yield return new WaitForSeconds(hideDebut.hideDuration);

			// The optional process runs after the hide tween and before destruction, one step per
			// yield.
			if (process != null)
				while (process.MoveNext())
					yield return process.Current;

			Destroy(gameObject);
		}
	}
}
