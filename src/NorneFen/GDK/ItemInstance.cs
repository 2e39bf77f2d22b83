/*
 * A live item registered with the item manager under its guid from Awake until it is destroyed in
 * play mode. Its template is looked up from a stored guid on first access and then cached, and its
 * count never goes below zero.
 */
using UnityEngine;
using System;

namespace NorneFen.GDK
{
	public class ItemInstance : DataContainer
	{
		private string mItemGuid = Guid.NewGuid().ToString();
		/// <summary>
		/// Removes the entry under the old guid before changing it and adds it back under the new
		/// one, since the manager keys its entries by guid.
		/// </summary>
		public string itemGuid { get { return mItemGuid; } set { var itemManager = (ManagerBase<ItemManager>.instance as IItemManager); if(itemManager != null) itemManager.RemoveItemInstance(this); mItemGuid = value; if(itemManager != null) itemManager.AddItemInstance(this); } }

		[DataSerializable()]
		private string mTemplateGuid = string.Empty;

		private int mItemCount = 0;
		[DataObservable()]
		[DataSerializable()]
		public virtual int itemCount 	{ get { return Mathf.Max(0, mItemCount); } set { if(mItemCount == Mathf.Max(0, value)) return; mItemCount = Mathf.Max(0, value); UpdateData("itemCount", mItemCount); OnChangeItemCount(); } }

		[DataObservable()]
		public virtual string itemName	{ get { return template == null ? null : template.name; } }

		private ItemTemplate mTemplate;
		[DataObservable()]
		public ItemTemplate template			{ get { if(mTemplate == null && mTemplateGuid != string.Empty) mTemplate = ManagerBase<ItemManager>.instance.GetTemplateByGuid(mTemplateGuid) as ItemTemplate; return mTemplate; } set { mTemplate = value; mTemplateGuid = mTemplate == null ? string.Empty : mTemplate.guid; } }

		public ValueContainerBase optionContainer;

		[DataObservable()]
		public virtual bool isUsable				{ get { return true; } }

		protected virtual void Awake()
		{
			var itemManager	= (ManagerBase<ItemManager>.instance as IItemManager);

			if(itemManager != null)
				itemManager.AddItemInstance(this);
		}

		protected virtual void OnDestroy()
		{
			var itemManager	= (ManagerBase<ItemManager>.instance as IItemManager);

			if(Application.isPlaying && itemManager != null)
				itemManager.RemoveItemInstance(this);
		}

		protected virtual void OnChangeItemCount()
		{}

		public virtual void OnUseItem()
		{}
	}
}
