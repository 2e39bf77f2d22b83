using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// A grid of item slots: each slot shows the item instance at its row and column of
	/// mItemInstances. A click on a slot comes to OnClickItem.
	/// </summary>
	public class UIItemStorage : UIGrid
	{
		protected ItemInstance[,] mItemInstances = new ItemInstance[0, 0];

		/// <summary>
		/// The instance at a slot, or null when there is none.
		/// </summary>
		public ItemInstance GetItemInstance(int row, int column)
		{
			if (row < 0 || column < 0 || row >= mItemInstances.GetLength(0) || column >= mItemInstances.GetLength(1))
				return null;

			return mItemInstances[row, column];
		}

		public virtual void OnClickItem(UIStorageItem item)
		{
		}
	}
}
