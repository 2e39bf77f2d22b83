/*
 * Sets up the attached common dialog as a quit confirmation using localization keys. Cancel only
 * closes it, while OK also calls AlvaraHelper.finishGameExit.
 */
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	[RequireComponent(typeof(UIDlgCommon))]
	public class UIDlgQuit : MonoBehaviour
	{
		private UIDlgCommon mDialog;

		protected virtual void Start()
		{
			mDialog = GetComponent<UIDlgCommon>();
			mDialog.showTitle = true;
			mDialog.title = "Dialog_Quit_Title";
			mDialog.text = "Dialog_Quit_Content";
			mDialog.AddLabelButton("Cancel", true, null);
			mDialog.AddLabelButton("OK", true, OnQuitGame);
		}

		public void OnQuitGame(UIDialogBase dlg, object arg)
		{
			AlvaraHelper.finishGameExit();
		}
	}
}
