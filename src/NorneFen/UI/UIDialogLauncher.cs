using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// UI dialog launcher.
	/// </summary>
	public class UIDialogLauncher : MonoBehaviour
	{

		public UIDialogBase	dialog;

		bool	mLaunched = false;
		bool	mStarted = false;

		public bool	destroyAfterLaunch = true;

		#region MonoBehaviour event methods
		/// <summary>
		/// The first launch happens in Start; OnEnable skips it until Start has run, then
		/// relaunches after each disable and re-enable.
		/// </summary>
		void Start()
		{
			// Set before the launch, whose return to the cache disables this and clears mLaunched.
			mLaunched = true;
			mStarted = true;

			Launch();
		}

		void OnEnable()
		{
			if (mLaunched || !mStarted)
				return;

			mLaunched = true;
			Launch();
		}

		void OnDisable()
		{
			mLaunched = false;
		}
		#endregion

		private void Launch()
		{
			if (gameObject.activeInHierarchy && dialog)
			{	// Open dialog
				var	obj = Util.Generic.OpenDialog<UIDialogBase>(dialog);
				// The opened dialog takes this launcher's layer so the same camera draws it.
				NGUITools.SetLayer(obj.gameObject, gameObject.layer);
			}

			// Returned to the object cache rather than destroyed, so it can be reused and launch
			// again when enabled.
			if (destroyAfterLaunch)
				ManagerBase<ObjectCacheManager>.instance.Return(gameObject);
		}
	}
}
