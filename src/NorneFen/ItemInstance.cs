using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// What the player holds of one item template: its count. A plain object whose data can be
	/// watched through DataManager, as TimerData's can.
	/// </summary>
	public class ItemInstance : IDataContainer
	{
		private DataManager.DataClass mDataClass;
		private ItemTemplate mTemplate;
		private int mItemCount;

		public ItemInstance(ItemTemplate template)
		{
			mTemplate = template;
		}

		public ItemTemplate template { get { return mTemplate; } }

		/// <summary>
		/// Never below zero; a change is published as "itemCount".
		/// </summary>
		[DataObservable]
		public virtual int itemCount {
			get { return mItemCount; }
			set {
				mItemCount = Mathf.Max(0, value);
				UpdateData("itemCount", mItemCount);
			}
		}

		[DataObservable]
		public virtual bool isUsable { get { return true; } }

		#region IDataContainer implementation
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance)
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				return mDataClass;
			}
		}
		public string[] dataNames {
			get { return dataClass.dataNames; }
		}
		public void UpdateData()
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this);
		}
		public void UpdateData(string dataName)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}
		public void UpdateData(string dataName, object dataValue)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}
		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
		#endregion
	}
}
