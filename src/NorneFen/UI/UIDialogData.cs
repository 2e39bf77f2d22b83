using System;

namespace NorneFen.UI
{
	/// <summary>
	/// One entry of UIManager.dialogPrefabs: the dialog type's name and its prefab.
	/// </summary>
	[Serializable]
	public class UIDialogData
	{
		public string dialogType;
		public UIDialogBase dialog;

		public static UIDialogData New(string dialogType, UIDialogBase dialog)
		{
			UIDialogData dd = new UIDialogData();
			dd.dialogType = dialogType;
			dd.dialog = dialog;
			return dd;
		}
	}
}
