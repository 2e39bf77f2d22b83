/*
 * Forwards data-binding calls from a component to the DataManager instance. Every call checks
 * first that one exists and does nothing otherwise. The DataClass describing the component's type
 * is looked up once and cached.
 */
using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// A component whose [DataObservable] members can be watched through DataManager. Every call
	/// is forwarded to DataManager and does nothing while there is none.
	/// </summary>
	public class DataContainer : MonoBehaviour, IDataContainer
	{
		private DataManager.DataClass mDataClass;

		/// <summary>
		/// The lookup is cached only once it succeeds. While there is no DataManager, this returns
		/// null and tries again on the next read.
		/// </summary>
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance)
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				return mDataClass;
			}
		}

		/// <summary>
		/// Goes through dataClass, so the first read needs a DataManager to exist.
		/// </summary>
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

		/// <summary>
		/// Counts the member from fromValue to toValue after the delay, over duration seconds,
		/// through DataManager's animations.
		/// </summary>
		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}

		/// <summary>
		/// DataManager sends the observer the current value as soon as it registers.
		/// </summary>
		public void RegisterObserver(string dataName, IDataObserver observer)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, observer);
		}
	}
}
