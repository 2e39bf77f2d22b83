/*
 * Links a storage key to a policy that chooses between two stored values, and optionally to a
 * named component member found by reflection. DataStorageManager calls ApplyPolicy while it merges
 * the answers from several storages.
 */
using UnityEngine;
using System.Reflection;

namespace NorneFen
{
	[System.Serializable]
	public class DataStorageEntry
	{
		public string key;
		public MonoBehaviour dataContainer;
		public string dataName;

		public delegate DataStorageValue policyDelegate (DataStorageValue oldValue, DataStorageValue newValue);

		public DataStoragePolicy policy = DataStoragePolicy.LastSaved;
		public PropertyInfo propertyInfo;
		public FieldInfo fieldInfo;
		public policyDelegate policyCallback;

		/// <summary>
		/// Looks up both a property and a field by dataName; either may stay null.
		/// </summary>
		public void Setup()
		{
			if (dataContainer != null && !string.IsNullOrEmpty(dataName))
			{
				propertyInfo = dataContainer.GetType().GetProperty(dataName);
				fieldInfo = dataContainer.GetType().GetField(dataName);
			}
		}

		/// <summary>
		/// An invalid side always loses, and a callback, when set, replaces the enum policy. On a
		/// tie the old value is kept; for example, LastSaved with equal times keeps the old value.
		/// </summary>
		public DataStorageValue ApplyPolicy (DataStorageValue oldValue, DataStorageValue newValue)
		{
			if (!oldValue.valid)
				return newValue;
			if (!newValue.valid)
				return oldValue;
			if (policyCallback != null)
				return policyCallback(oldValue, newValue);
			switch (policy)
			{
			case DataStoragePolicy.LastSaved:
				if (oldValue.time < newValue.time)
					return newValue;
				break;
			case DataStoragePolicy.MaxValue:
				if (oldValue.number < newValue.number)
					return newValue;
				break;
			case DataStoragePolicy.MinValue:
				if (oldValue.number > newValue.number)
					return newValue;
				break;
			}
			return oldValue;
		}

		public void ApplyValue(DataStorageValue value)
		{
		}
	}
}
