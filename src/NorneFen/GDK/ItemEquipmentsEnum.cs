/*
 * Builds the slot tables for an equipment set from the enum T and adds typed equip and unequip.
 * The tables are static, so every equipment set with the same T shares one copy, filled by
 * InitType. EquipItem asks the subclass's IsEquippable, swaps out any item already in the slot and
 * reparents both items; UnequipItem empties a slot and returns what was in it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	public abstract class ItemEquipmentsEnum<T> : ItemEquipmentsBase where T : struct, IComparable, IFormattable, IConvertible
	{
		private static Dictionary<T, int> mEnumValueIndexes = new Dictionary<T, int>();
		private static Dictionary<string, int> mEnumNameIndexes = new Dictionary<string, int>();

		private static Array mEnumValues;
		private static string[] mEnumNames;
		protected static HashSet<Type> mAffectorTypes = new HashSet<Type>();

		public override bool typeInitialized				{ get { return mEnumValues != null && mEnumNames != null; } }

		public override Array enumValues				{ get { return mEnumValues; } }
		public override string[] enumNames				{ get { return mEnumNames; } }
		public override Dictionary<string, int> enumNameIndexes	{ get { return mEnumNameIndexes; } }
		public Dictionary<T, int> enumValueIndexes				{ get { return mEnumValueIndexes; } }

		public override void InitType()
		{
			if(typeof(T).IsEnum == false)
			{ 
				Debug.LogException(new System.Exception("ItemEquipmentsEnum.Init() exception : '" + typeof(T).ToString() + "' is not Enum !!!"));
			}

			mEnumValues	= Enum.GetValues(typeof(T));
			mEnumNames	= Enum.GetNames(typeof(T));
			
			// Clearing first lets InitType run again without Add hitting existing keys; an enum
			// with two names for one value would still make Add throw on the repeated value.
			mEnumValueIndexes .Clear();
			mEnumNameIndexes.Clear();
			
			for(int i = 0;i < mEnumValues.Length;i++)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}

		public abstract bool IsEquippable(T equipSlot, ItemTemplate itemTemplate);

		public bool EquipItem(T equipSlot, ItemInstance itemInstance, out ItemInstance unequippedItem)
		{
			unequippedItem = null;

			if(IsEquippable(equipSlot, itemInstance.template) == false)
				return false;

			// The indexer throws if InitType hasn't filled the table yet.
			int slotIndex = enumValueIndexes[equipSlot];

			unequippedItem = itemInstances[slotIndex];
			
			if(unequippedItem)
			{
				// The slot is cleared before the hook runs, so the hook sees the item already out
				// of its slot.
				itemInstances[slotIndex] = null;
				OnUnequipped(unequippedItem);
				
				unequippedItem.transform.parent = null;
			}

			itemInstances[slotIndex] = itemInstance;
			OnEquipped(itemInstance);

			itemInstance.transform.parent = transform;

			return true;
		}

		public ItemInstance UnequipItem(T equipSlot)
		{
			int slotIndex = enumValueIndexes[equipSlot];

			ItemInstance itemInstance = itemInstances[slotIndex];
			
			if(itemInstance)
			{
				itemInstances[slotIndex] = null;
				OnUnequipped(itemInstance);

				itemInstance.transform.parent = null;
			}

			return itemInstance;
		}
	}
}
