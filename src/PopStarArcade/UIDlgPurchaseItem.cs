/*
 * A purchase dialog that shows an item's shop icon and one button per sale entry of its
 * ItemTemplate, stacked downward under the hidden template button. Each button carries its sale
 * count as the click argument. OnClickPurchase matches that count back to a sale entry and starts
 * the purchase of its productId through AlvaraHelper. Outside the GamePlay scene the dialog then
 * closes.
 */
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;
using NorneFen.Model;
using NorneFen.Network;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgPurchaseItem : UIDlgItem
	{
		public Action<UIDialogBase, object, ItemSaleData> onPurchaseItem;

		public UIDlgPurchaseButton purchaseButton;

		public float purchaseButtonGap = 10f;

		public UISprite spriteItem;

		/// <summary>
		/// OnClickPurchase finds entries by count, so when two entries share a count the first one
		/// is bought.
		/// </summary>
		protected ItemSaleData[] saleData;

		protected List<UIDlgPurchaseButton> mPurchaseButtons = new List<UIDlgPurchaseButton>();

		protected override void Start()
		{
			base.Start();
			purchaseButton.gameObject.SetActive(false);
		}

		protected override void RefreshItem()
		{
			base.RefreshItem();
			if (!itemTemplate)
			{
				return;
			}
			// The template must be an ItemTemplate, because its icon names and sale entries are
			// read through that cast.
			spriteItem.spriteName = (itemTemplate as ItemTemplate).shopIconName;
			saleData = (itemTemplate as ItemTemplate).saleData;
			for (int i = 0; i < saleData.Length; i++)
			{
				AddPurchaseButton((itemTemplate as ItemTemplate).shopSmallIconName, saleData[i].count, saleData[i].price, saleData[i].comment);
			}
		}

		public UIDlgPurchaseButton AddPurchaseButton(string spriteName, int count, float price, string comment)
		{
			UIDlgPurchaseButton button = NorneFen.Util.Generic.Instantiate(purchaseButton);
			button.spriteItem.spriteName = spriteName;
			button.spriteItem.MakePixelPerfect();
			button.count = count;
			// Prices below 10 get extra spaces after the sign, so 6 shows as "￥  6" and 12 shows
			// as "￥12".
			button.price = ((!(price < 10f)) ? ("￥" + price) : ("￥  " + price));
			button.comment = comment;
			// The count doubles as the click argument that identifies the sale entry.
			button.clickArg = count;
			button.onClick.Add(OnClickPurchase);
			mPurchaseButtons.Add(button);
			// Buttons are realigned after each add, so the layout is correct at every point while
			// the list is being built.
			AlignPurchaseButtons();
			return button;
		}

		private void OnClickPurchase(UIDialogBase dlg, object arg)
		{
			int saleCount = (int)arg;
			for (int i = 0; i < saleData.Length; i++)
			{
				if (saleData[i].count == saleCount)
				{
					AlvaraHelper.buyProduct(saleData[i].productId);
					// In the GamePlay scene the dialog stays open after a purchase starts.
					if (Application.loadedLevelName != "GamePlay")
					{
						CloseDialog();
					}
					break;
				}
			}
		}

		public virtual void AlignPurchaseButtons()
		{
			// The vertical step is the template's height plus the gap. A height of 80 with a gap
			// of 10 puts the buttons at y0, y0 - 90 and y0 - 180.
			Vector2 buttonSize = NGUIMath.CalculateRelativeWidgetBounds(purchaseButton.transform).size;
			Vector3 localPosition = purchaseButton.transform.localPosition;
			for (int i = 0; i < mPurchaseButtons.Count; i++)
			{
				mPurchaseButtons[i].transform.localPosition = localPosition;
				localPosition.y -= buttonSize.y + purchaseButtonGap;
			}
		}
	}
}
