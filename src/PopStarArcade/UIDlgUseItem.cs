/*
 * A confirmation dialog for using an item. On Yes, a held item is used at once. Otherwise, if the
 * item is sold for coins and enough coins are held, one is bought with coins and then used.
 * Failing both, a purchase dialog opens for the item or the coin item. The count drops only when
 * onUseItem returns true. No and the close button invoke onCancelItem.
 */
using System.Runtime.CompilerServices;
using NorneFen;
using NorneFen.Network;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgUseItem : UIDlgItem
	{
		public delegate bool UseItemDelegate(UIDlgUseItem dialog);

		public UseItemDelegate onUseItem;

		public EventDelegates1<UIDlgUseItem> onCancelItem = new EventDelegates1<UIDlgUseItem>();

		[DataObservable]
		public ItemTemplate itemTemplate2
		{
			get
			{
				return itemTemplate as ItemTemplate;
			}
			set
			{
				itemTemplate = value;
				RefreshItem();
			}
		}

		[DataObservable]
		public ItemInstance itemInstance2
		{
			get
			{
				return itemInstance as ItemInstance;
			}
			set
			{
				itemInstance = value;
				RefreshItem();
			}
		}

		protected override void Start()
		{
			base.Start();
			if (showCloseButton)
			{
				// The close button is treated the same as No.
				buttonClose.onClick.Add(OnUseNo);
			}
			AddLabelButton("No", "Blue", true, OnUseNo);
			AddLabelButton("Yes", "Yellow", false, OnUseYes);
		}

		private void OnUseNo(UIDialogBase dlg, object arg)
		{
			Debug.Log("UIDlgUseItem.OnUseNo()");
			if (onCancelItem != null)
			{
				onCancelItem.Invoke(this);
			}
		}

		private void OnUseYes(UIDialogBase dlg, object arg)
		{
			Debug.Log("UIDlgUseItem.OnUseYes()");
			if (itemInstance2.itemCount > 0)
			{
				// The dialog closes before onUseItem runs.
				CloseDialog();
				if (onUseItem != null && onUseItem(this))
				{
					itemInstance2.itemCount -= 1;
					NetworkManager.instance.UploadLogCount(itemTemplate2.itemName, "UseItem", "FromDialog", 1, itemInstance2.itemCount);
				}
			}
			else if (itemTemplate2.purchaseByCoin && ItemManager.instance.coinItem.itemCount >= itemTemplate2.coins)
			{
				CloseDialog();
				// With 0 items, 50 coins and a price of 20, coins drop to 30 and the item count
				// rises to 1, then back to 0 after a successful use. After a failed use the bought
				// item stays.
				ItemManager.instance.coinItem.itemCount -= itemTemplate2.coins;
				itemInstance2.itemCount++;
				if (onUseItem != null && onUseItem(this))
				{
					itemInstance2.itemCount -= 1;
					NetworkManager.instance.UploadLogCount(itemTemplate2.itemName, "UseItem", "FromDialog", 1, itemInstance2.itemCount);
				}
			}
			else
			{
				UIDlgPurchaseItem purchaseDialog = UIManager.instance.OpenDialog<UIDlgPurchaseItem>(DialogType.PurchaseItem);
				// When the item is sold for coins, coins are what is offered for purchase, rather
				// than the item itself.
				purchaseDialog.itemInstance = ((!itemInstance2.itemTemplate.purchaseByCoin) ? itemInstance2 : ItemManager.instance.coinItem.itemInstance);
				if (purchaseDialog.showCloseButton)
				{
					purchaseDialog.buttonClose.onClick.Add(OnCancelBuy);
				}
				else
				{
					purchaseDialog.AddLabelButton("Cancel", true, OnCancelBuy);
				}
				purchaseDialog.onPurchaseItem += OnBuyItem;
			}
		}

		private void OnCancelBuy(UIDialogBase dlg, object arg)
		{
			Debug.Log("UIDlgUseItem.OnCancelBuy()");
		}

		private void OnBuyItem(UIDialogBase dlg, object arg, ItemSaleData saleData)
		{
			Debug.Log("UIDlgUseItem.OnBuyItem()");
			// dlg is the purchase dialog, so it is that dialog which closes here before the
			// purchase is forwarded to ItemManager.
			dlg.CloseDialog();
			ItemManager.instance.OnBuyItem(dlg, arg, saleData);
		}
	}
}
