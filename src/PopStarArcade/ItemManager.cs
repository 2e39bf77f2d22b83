/*
 * Keeps a count per item in itemDictionary, keyed by template guid, and creates an entry the first
 * time any add, set, remove, get or count call reaches a template. Awake registers every sale
 * entry that has a product id with the billing manager and subscribes OnItemBought, and OnDestroy
 * unsubscribes it. Completed purchases come back through OnItemBought into AddItem. The OnBuyItem
 * handlers start a purchase; in a debug build they call the purchase callback directly instead of
 * going through the store.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Billing;
using NorneFen.Network;
using NorneFen.UI;
using NorneFen.UI.Controls;

namespace PopStarArcade {
	public class ItemManager : ItemManagerBase<ItemType> {
		
		public int testItemCount = 0;
		
		[HideInInspector]
		[DataSerializable("User")]
		public ItemDictionary itemDictionary = new ItemDictionary();

		public SingleItem<RetryItem> retryItem = new SingleItem<RetryItem>(ItemType.Retry);
		public SingleItem<ResurrectItem> resurrectItem = new SingleItem<ResurrectItem>(ItemType.Resurrect);
		public SingleItem<SaveItem> saveItem = new SingleItem<SaveItem>(ItemType.Save);
		public SingleItem<CoinItem> coinItem = new SingleItem<CoinItem>(ItemType.Coin);
		public SingleItem<HeartItem> heartItem = new SingleItem<HeartItem>(ItemType.Heart);
		
		[NonSerialized]
		public int ignoreCountItemInput = 0;
		/// <summary>
		/// Input counts as ignored while the counter is above zero, so several holders can stack by
		/// raising it.
		/// </summary>
		public bool ignoreItemInput { get { return ignoreCountItemInput > 0; } }

		/// <summary>
		/// Holds the first created instance whose game item has the Undo function; later Undo
		/// instances do not replace it.
		/// </summary>
		private ItemInstance mUndoItem = null;
		public ItemInstance undoItem { get { return mUndoItem; } }

		public bool useCoin = true;

		public ItemManager() {
			SetTemplateList(ItemType.Game, typeof(GameItem));
			SetTemplateList(ItemType.Retry, typeof(RetryItem)); 
			SetTemplateList(ItemType.Save, typeof(SaveItem));
			SetTemplateList(ItemType.Coin, typeof(CoinItem));
			SetTemplateList(ItemType.Heart, typeof(HeartItem));
			SetTemplateList(ItemType.Resurrect, typeof(ResurrectItem));
		}

		new public static ItemManager instance { get { return ItemManagerBase<ItemType>.instance as ItemManager; } }

		[DataObservable]
		public HeartItem heart { get { return heartItem.itemTemplate; } }

		#region store
		
		protected override void Awake() {
			base.Awake();

			// Products are added and the purchase callback subscribed only when a billing manager
			// exists at Awake.
			if (BillingManager.instance) {
				NorneFen.ItemTemplate[] itemTemplates;
				itemTemplates = GetAllItemTemplates();

				foreach (ItemTemplate itemTemplate in itemTemplates) {
					foreach (ItemSaleData saleData in itemTemplate.saleData) {
						// Sale entries without a product id are skipped, so they are never
						// registered for billing.
						if (string.IsNullOrEmpty(saleData.productId)) {
							continue;
						}
						BillingManager.instance.AddProduct(saleData);
					}
				}
				BillingManager.instance.onProductPurchased.Add(OnItemBought);
			}
		}

		protected virtual void OnDestroy() {
			if (BillingManager.instance) {
				BillingManager.instance.onProductPurchased.Remove(OnItemBought);
			}
		}
		#endregion
		
		#region item
		public void CheckItemInstance(NorneFen.ItemTemplate template) {
			if (itemDictionary.ContainsKey(template.guid)) {
				// 이미 있는 아이템이면 리턴
				return;
			}
			ItemInstance itemInstance = new ItemInstance(template);
			// 게임 아이템인 경우
		    if (itemInstance.gameItem && itemInstance.gameItem.itemFunction == GameItemFunction.Undo && mUndoItem == null) {
		        mUndoItem = itemInstance;
		    }
			// 리스트에 넣음
			itemDictionary.Add(template.guid, itemInstance);

			// 개수
			if (Debug.isDebugBuild && testItemCount > 0) {
				// In a debug build a positive testItemCount overrides the starting count of every
				// newly created item; for example, 5 gives five of each item whatever its
				// initCount.
				itemInstance.itemCount = testItemCount;
			}
			else if (itemInstance.itemTemplate.initCount > 0) {
				// Otherwise a positive initCount seeds the count, and a zero initCount leaves the
				// instance's default count.
				itemInstance.itemCount = itemInstance.itemTemplate.initCount;
			}
		}

		public void AddItem(string guid, int count) {
			AddItem(GetTemplateByGuid(guid), count);
		}

		public override bool AddItem(NorneFen.ItemTemplate template, int count) {
			// Creating the entry first keeps the dictionary indexer below from throwing. The count
			// is added as given, and the method returns true on every path.
			CheckItemInstance(template);
		    ItemInstance item = itemDictionary[template.guid];
			item.itemCount += count;
			return true;
		}

		public void SetItemCount(string guid, int count) {
			SetItemCount(GetTemplateByGuid(guid), count);
		}

		public void SetItemCount(NorneFen.ItemTemplate template, int count) {
			CheckItemInstance(template);
		    ItemInstance item = itemDictionary[template.guid];
			item.itemCount = count;
		}

		public void RemoveItem(string guid, int count) {
			RemoveItem(GetTemplateByGuid(guid), count);
		}

		public void RemoveItem(NorneFen.ItemTemplate template, int count) {
			CheckItemInstance(template);
			// Clamped at zero, so removing 5 from a count of 3 leaves 0.
			itemDictionary[template.guid].itemCount = Mathf.Max(0, itemDictionary[template.guid].itemCount - count);
		}

		public ItemInstance GetItem(string guid) {
			return GetItem(GetTemplateByGuid(guid));
		}

		public ItemInstance GetItem(NorneFen.ItemTemplate template) {
			// Because the entry is created first, reading an item also adds it to the dictionary.
			CheckItemInstance(template);
			ItemInstance item;
			if (!itemDictionary.TryGetValue(template.guid, out item)) {
				return null;
			}
			return item;
		}

		public int CountItem(string guid) {
			return CountItem(GetTemplateByGuid(guid));
		}

		public int CountItem(NorneFen.ItemTemplate template) {
			// Goes through GetItem, so counting an item never touched before returns its starting
			// count.
			return GetItem(template).itemCount;
		}

		public void UpdateItemCounts() {
			foreach (KeyValuePair<string, ItemInstance> item in itemDictionary) {
				// Re-publishes each instance's current count under the key itemCount.
				item.Value.UpdateData("itemCount", item.Value.itemCount);
			}
		}

		#endregion 

		#region buy
		private void OnItemBought(IProduct product) {
			// A plain template product grants one item; a sale entry grants its own count and
			// resolves to its template.
			int count = 1;
			
			ItemTemplate itemTemplate = product as ItemTemplate;
			ItemSaleData saleData = product as ItemSaleData;
			if (saleData != null) {
				count = saleData.count;
				itemTemplate = saleData.itemTemplate;
			}
			// Products that are neither type leave itemTemplate null and are logged and dropped.
			if (!itemTemplate) {
				Debug.LogError("ItemManager.OnItemBought() error : product '" + product.ToString() + "' is not ItemTemplate or ItemSaleData !!!");
				return;
			}
			
			AddItem(itemTemplate, count);
			// Logs the purchased quantity together with the resulting total, which is read back
			// after AddItem.
			NetworkManager.instance.UploadLogCount(itemTemplate.itemName, "PurchaseItem", "Billing", count, ItemManager.instance.GetItem(itemTemplate.guid).itemCount);
		}

		public void OnBuyItem(UIDialogBase dlg, object arg) {
			// Assumes the dialog is a UIDlgItem.
			NorneFen.ItemTemplate itemTemplate = (dlg as UIDlgItem).itemTemplate;

			// Debug builds call the purchase callback directly with the store id and skip the
			// store. Release builds purchase only when a billing manager exists.
			if (Debug.isDebugBuild) {
				BillingManager.instance.OnProductPurchased(itemTemplate.storeId);
			}
			else if (BillingManager.instance) {
				BillingManager.instance.PurchaseProduct(itemTemplate.storeId, null);
			}
		}

		public void OnBuyItem(UIDialogBase dlg, object arg, ItemSaleData saleData) {
			if (Debug.isDebugBuild) {
				// Same flow as the handler above, but the store id comes from the given sale entry
				// instead of the dialog's template.
				BillingManager.instance.OnProductPurchased(saleData.storeId);
			}
			else if (BillingManager.instance) {
				BillingManager.instance.PurchaseProduct(saleData.storeId, null);
			}
		}
		#endregion		
	}
}
