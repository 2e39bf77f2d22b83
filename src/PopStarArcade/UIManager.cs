/*
 * Registers UIDlgQuit as the common Quit dialog and opens common and error dialogs through the
 * Common dialog type; the error dialog differs only by its title key.
 */
using UnityEngine;
using NorneFen.UI;
using NorneFen.UI.Controls;

namespace PopStarArcade {
	public class UIManager : UIManagerBase<DialogType> {
		
		public UIManager() {
			mCommonDialogs.Add(CommonDialogType.Quit.ToString(), typeof(UIDlgQuit));
		}
		
		new public static UIManager instance { get { return UIManagerBase<DialogType>.instance as UIManager; } }
		
		public override UIDlgCommon OpenCommonDialog() {
			return OpenDialog<UIDlgCommon>(DialogType.Common);
		}
		
		public override UIDlgCommon OpenErrorDialog() {
			UIDlgCommon dialog = OpenDialog<UIDlgCommon>(DialogType.Common);
			dialog.title = "ErrorDialog_Title";
			
			return dialog;
		}
	}
}
