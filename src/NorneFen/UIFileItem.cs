using UnityEngine;
using System.IO;
using NorneFen.UI;

namespace NorneFen
{
	/// <summary>
	/// One entry of a UIFileList, found by its slot index: the folders first (the parent folder,
	/// when there is one, shown as ".."), then the files. Slots past the entries stay blank. A click
	/// opens a folder or selects a file.
	/// </summary>
	public class UIFileItem : UIGridItem
	{
		public UILabel labelName;
		public GameObject objectSelected;

		private bool mIsSelected;
		private DirectoryInfo mDirectoryInfo;
		private FileInfo mFileInfo;

		public bool isSelected {
			get { return mIsSelected; }
			set {
				mIsSelected = value;
				if (objectSelected)
					objectSelected.SetActive(value);
			}
		}

		public FileInfo fileInfo {
			get { return mFileInfo; }
		}

		public DirectoryInfo directoryInfo {
			get { return mDirectoryInfo; }
		}

		protected override void InitItem()
		{
			base.InitItem();

			UIFileList list = mGrid as UIFileList;
			int index = itemData.index;
			if (index < list.directoryList.Count)
				mDirectoryInfo = list.directoryList[index];
			else if (index - list.directoryList.Count < list.fileList.Count)
				mFileInfo = list.fileList[index - list.directoryList.Count];

			if (labelName)
			{
				if (mDirectoryInfo != null)
					labelName.text = (index == 0 && list.currentDirectory.Parent != null) ? ".." : mDirectoryInfo.Name + "/";
				else
					labelName.text = mFileInfo != null ? mFileInfo.Name : string.Empty;
			}

			isSelected = false;
		}

		void OnClick()
		{
			if (mGrid.ignoreInput)
				return;

			UIFileList list = mGrid as UIFileList;
			if (mDirectoryInfo != null)
				list.OnClickDirectory(this);
			else if (mFileInfo != null)
				list.OnClickFile(this);
		}
	}
}
