/*
 * Keeps a lookup from guid to every registered item instance, reached through the shared
 * ItemManager instance cast to this type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace NorneFen.GDK
{
	public abstract class ItemManagerBase<T> : NorneFen.ItemManagerBase<T>, IItemManager where T : struct, IComparable, IFormattable, IConvertible
	{
		public static ItemManagerBase<T> instance { get { return (ManagerBase<ItemManager>.instance as ItemManagerBase<T>); } }

		private Dictionary<string, ItemInstance> mItemInstances = new Dictionary<string, ItemInstance>();

		public void AddItemInstance(ItemInstance itemInstance)
		{
			// Dictionary.Add throws if another instance already uses the same guid.
			mItemInstances.Add(itemInstance.itemGuid, itemInstance);
		}

		public void RemoveItemInstance(ItemInstance itemInstance)
		{
			mItemInstances.Remove(itemInstance.itemGuid);
		}

		/// <summary>
		/// Returns null for a guid that isn't registered.
		/// </summary>
		public ItemInstance FindItemInstance(string guid)
		{
			ItemInstance itemInstance;

			if(mItemInstances.TryGetValue(guid, out itemInstance) == true)
				return itemInstance;

			return null;
		}
	}
}
