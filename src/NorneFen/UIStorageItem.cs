using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// One slot of a UIItemStorage: the item instance at its row and column. A click on it goes to
	/// the storage's OnClickItem. The slot publishes its item's name and count, and passes on each
	/// change of the count, so the slot's widgets can show them.
	/// </summary>
	public class UIStorageItem : UIGridItem, IDataObserver
	{
		private ItemInstance mItemInstance;

		public ItemInstance itemInstance {
			get { return mItemInstance; }
		}

		[DataObservable]
		public string itemName {
			get { return mItemInstance != null ? mItemInstance.template.itemName : string.Empty; }
		}

		[DataObservable]
		public int itemCount {
			get { return mItemInstance != null ? mItemInstance.itemCount : 0; }
		}

		protected override void InitItem()
		{
			base.InitItem();

			mItemInstance = (mGrid as UIItemStorage).GetItemInstance(row, column);
			if (mItemInstance != null && ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.RegisterObserver(mItemInstance, "itemCount", this);
		}

		void OnDestroy()
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UnregisterObserver(this);
		}

		void OnClick()
		{
			if (mGrid.ignoreInput)
				return;

			(mGrid as UIItemStorage).OnClickItem(this);
		}

		public void OnUpdateData(IDataContainer container, string dataName, object dataValue, System.Type dataType)
		{
			UpdateData(dataName, dataValue);
		}
	}
}
