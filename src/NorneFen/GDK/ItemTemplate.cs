/*
 * Creates item instances from a template's prefab through the object cache manager; with no prefab
 * it logs an exception and returns null.
 */
using UnityEngine;
using System;

namespace NorneFen.GDK
{
	public abstract class ItemTemplate : NorneFen.ItemTemplate 
	{
		public ItemInstance itemPrefab;

		public abstract ValueRangeBase valueRange	{ get; }

		protected ItemTemplate()
		{}

		public ItemInstance CreateInstance()
		{
			if(!itemPrefab)
			{
				Debug.LogException(new System.Exception("ItemTemplate.CreateInstance() exception : no Item Prefab '" + itemName + "' !!!"));
				return null;
			}
			
			return ManagerBase<ObjectCacheManager>.instance.Instantiate(itemPrefab);
		}
	}
}
