/*
 * Holds one equipped item per slot, with slots laid out in the order of enumValues and named by
 * enumNames. Equipping links an item's option container to this one's optionContainer as an
 * affector, and unequipping unlinks it. ToJSON and FromJSON store the slots as a map from slot
 * name to item guid, which is resolved back to live items through the item manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	public abstract class ItemEquipmentsBase : DataContainer
	{
		public ValueContainerBase optionContainer;
		
		[HideInInspector()]
		public ItemInstance[] itemInstances = new ItemInstance[0];

		public abstract bool typeInitialized				{ get;}
		public abstract Array enumValues				{ get;}
		public abstract string[] enumNames				{ get;}
		public abstract Dictionary<string, int> enumNameIndexes	{ get;}

		public abstract void InitType();

		protected ItemEquipmentsBase()
		{}

		protected virtual void _Init()
		{}

		protected virtual void OnEquipped(ItemInstance itemInstance)
		{
			if(itemInstance.optionContainer && optionContainer)
				itemInstance.optionContainer.AffectsTo(optionContainer);
		}

		protected virtual void OnUnequipped(ItemInstance itemInstance)
		{
			if(itemInstance.optionContainer && optionContainer)
				itemInstance.optionContainer.UnAffectsTo(optionContainer);
		}

		protected virtual void Awake()
		{
			CheckInit();
		}
		
		protected virtual void Update()
		{
			if (!Application.isPlaying)
			{
				CheckInit();
			}
		}

		public void Init()
		{
			// Replaces every slot with null, without calling OnUnequipped for whatever was there.
			itemInstances	= new ItemInstance[enumValues.Length];

			_Init();
		}

		public void CheckInit()
		{
			if(!typeInitialized)
				InitType();

			// An empty array marks the slots as not yet built; InitType has to run first because
			// Init reads enumValues.
			if(itemInstances.Length == 0)
				Init();
		}

		public Dictionary<string, object> ToJSON()
		{
			Dictionary<string, object> dict	= new Dictionary<string, object>();

			for(int i = 0;i < itemInstances.Length;i++)
			{
				if(itemInstances[i] == null)
					continue;

				dict.Add(enumNames[i], itemInstances[i].itemGuid);
			}

			return dict;
		}
		
		public bool FromJSON(Dictionary<string, object> dict)
		{
			IItemManager itemManager	= (ManagerBase<ItemManager>.instance as IItemManager);
			bool fromJsonSuccess		= true;

			// Takes off the items worn now, then clears all slots, so slots missing from dict stay
			// empty.
			foreach(ItemInstance itemInstance in itemInstances)
			{
				if(itemInstance)
					OnUnequipped(itemInstance);
			}
			Init();
			
			foreach(var pair  in dict)
			{
				int valueIndex;
				
				// An unknown slot name makes the result false, but the other entries are still
				// loaded.
				if(enumNameIndexes.TryGetValue(pair.Key, out valueIndex) == false)
				{
					fromJsonSuccess = false;
					continue;
				}
				
				if(itemManager != null)
					itemInstances[valueIndex]	= itemManager.FindItemInstance(pair.Value.ToString());

				// A guid the manager doesn't know leaves the slot empty and doesn't count as a
				// failure.
				if(itemInstances[valueIndex])
					OnEquipped(itemInstances[valueIndex]);
			}

			return fromJsonSuccess;
		}
	}
}
