using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// One slot of a UIItemStorage: the item instance at its row and column. A click on it goes to
	/// the storage's OnClickItem.
	/// </summary>
	public class UIStorageItem : UIGridItem
	{
		private ItemInstance mItemInstance;

		public ItemInstance itemInstance {
			get { return mItemInstance; }
		}

		protected override void InitItem()
		{
			base.InitItem();

			mItemInstance = (mGrid as UIItemStorage).GetItemInstance(row, column);
		}

		void OnClick()
		{
			if (mGrid.ignoreInput)
				return;

			(mGrid as UIItemStorage).OnClickItem(this);
		}
	}
}
