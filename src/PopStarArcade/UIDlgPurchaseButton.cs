/*
 * Purchase dialog button whose count, price and comment properties write through to optional
 * labels.
 */
using System;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgPurchaseButton : UIDialogButton
	{
		public UISprite spriteItem;
		public UILabel labelCount;

		private int mCount;

		public int count
		{
			get
			{
				return mCount;
			}
			// mCount is kept even without a label. Price and comment have no backing field, so
			// without their label the getter returns an empty string and any set value is dropped.
			set
			{
				mCount = value;
				if (labelCount)
				{
					labelCount.text = value.ToString();
				}
			}
		}

		public UILabel labelPrice;

		public string price
		{
			get
			{
				return labelPrice ? labelPrice.text : String.Empty;
			}
			set
			{
				if (labelPrice)
					labelPrice.text = value;
			}
		}

		public UILabel labelComment;

		public string comment
		{
			get
			{
				return labelComment ? labelComment.text : String.Empty;
			}
			set
			{
				if (labelComment)
					labelComment.text = value;
			}
		}
	}
}
