using UnityEngine;
using System;

namespace NorneFen
{
	/// <summary>
	/// The project's list grid: rows × columns slots, each with a UIGridItemData made by
	/// NewGridItemData and an item made from itemTemplate beside the template. Slot (0, 0) sits where
	/// the template sits, columns go right and rows go down by itemSize. The items' parent is the
	/// scrolled content: MoveToPosition and MoveToItem bring a slot to where the first slot shows.
	/// </summary>
	public class UIGrid : DataContainer
	{
		public int rows = 1;
		public int columns = 1;

		public UIGridItem itemTemplate;

		public Vector2 itemSize = new Vector2(100f, 100f);

		/// <summary>
		/// How fast MoveToItem glides when not immediate: the share of the way covered per second.
		/// </summary>
		public float scrollStrength = 10f;

		[NonSerialized]
		public UIGridItemData[,] dataArray = new UIGridItemData[0, 0];

		/// <summary>
		/// Invoked with (isPop, data) for each input a game grid accepts.
		/// </summary>
		public EventDelegates2<bool, UIGridItemData> onProcessedInput = new EventDelegates2<bool, UIGridItemData>();

		/// <summary>
		/// When set, asked before a game grid takes a press on a slot: false refuses the press.
		/// </summary>
		public Func<UIGridItemData, bool> acceptInput;

		/// <summary>
		/// While set, the items ignore clicks.
		/// </summary>
		public bool ignoreInput {
			get { return mIgnoreInput; }
			set { mIgnoreInput = value; }
		}

		private bool mIgnoreInput;
		private Transform mItemParent;
		private Vector3 mParentOrigin;
		private Vector3 mBoundsMin;
		private Vector3 mBoundsMax;
		private Vector3 mScrollPosition;
		private Vector3 mScrollTarget;
		private bool mScrolling;

		protected virtual UIGridItemData NewGridItemData()
		{
			return new UIGridItemData();
		}

		protected virtual void Start()
		{
			if (itemTemplate)
			{
				mItemParent = itemTemplate.transform.parent;
				if (mItemParent)
					mParentOrigin = mItemParent.localPosition;
			}
		}

		protected virtual void Update()
		{
			if (!mScrolling)
				return;

			Vector3 position = Vector3.Lerp(mScrollPosition, mScrollTarget, scrollStrength * Time.deltaTime);
			if ((position - mScrollTarget).sqrMagnitude < 0.25f)
			{
				position = mScrollTarget;
				mScrolling = false;
			}
			SetScrollPosition(position);
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Makes the data of every slot, then an item for each.
		/// </summary>
		public virtual void InitList()
		{
			dataArray = new UIGridItemData[rows, columns];
			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					UIGridItemData data = NewGridItemData();
					data.index = row * columns + column;
					data.row = row;
					data.column = column;
					dataArray[row, column] = data;
				}
			}

			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					AddItem(row, column, false);
				}
			}

			UpdateBounds(false);
		}

		/// <summary>
		/// Destroys every item and drops the data.
		/// </summary>
		public virtual void ClearList()
		{
			foreach (UIGridItemData data in dataArray)
			{
				if (data != null && data.gridItem)
					Destroy(data.gridItem.gameObject);
			}

			dataArray = new UIGridItemData[0, 0];
		}

		/// <summary>
		/// Fits the scroll range to the slots; with resetPosition the first slot is brought back into
		/// place.
		/// </summary>
		public void UpdateBounds(bool resetPosition)
		{
			Vector3 first = GetOriginPosition(0, 0);
			Vector3 last = GetOriginPosition(Mathf.Max(0, rows - 1), Mathf.Max(0, columns - 1));
			mBoundsMin = Vector3.Min(first, last);
			mBoundsMax = Vector3.Max(first, last);

			if (resetPosition)
				MoveToPosition(first);
		}

		/// <summary>
		/// The rest position of a slot, in the space of the items' parent.
		/// </summary>
		public Vector3 GetOriginPosition(int row, int column)
		{
			return itemTemplate.transform.localPosition + new Vector3(column * itemSize.x, -row * itemSize.y, 0f);
		}

		/// <summary>
		/// The data of a slot, or null out of range.
		/// </summary>
		public UIGridItemData GetItemData(int row, int column)
		{
			if (row < 0 || column < 0 || row >= dataArray.GetLength(0) || column >= dataArray.GetLength(1))
				return null;

			return dataArray[row, column];
		}

		/// <summary>
		/// The slot nearest a position in the space of the items' parent; false when it is off the grid.
		/// </summary>
		public bool GetItemData(Vector3 localPosition, out int row, out int column, out UIGridItemData data)
		{
			Vector3 first = GetOriginPosition(0, 0);
			column = Mathf.RoundToInt((localPosition.x - first.x) / itemSize.x);
			row = Mathf.RoundToInt((first.y - localPosition.y) / itemSize.y);
			data = GetItemData(row, column);

			return data != null;
		}

		public UIGridItem GetItem(int row, int column)
		{
			UIGridItemData data = GetItemData(row, column);

			return data != null ? data.gridItem : null;
		}

		/// <summary>
		/// The item of a slot, made from itemTemplate if it has none yet. A forced item is
		/// invulnerable.
		/// </summary>
		public UIGridItem AddItem(int row, int column, bool force)
		{
			UIGridItemData data = GetItemData(row, column);
			if (data == null)
				return null;

			if (!data.gridItem)
			{
				// The template is only a pattern; the copies are made inactive, get their data, then
				// wake up.
				itemTemplate.gameObject.SetActive(false);

				UIGridItem item = Util.Generic.Instantiate(itemTemplate, itemTemplate.transform.parent);
				item.name = itemTemplate.name + "(" + row + "," + column + ")";
				item.transform.localPosition = GetOriginPosition(row, column);
				item.transform.localRotation = itemTemplate.transform.localRotation;
				item.transform.localScale = itemTemplate.transform.localScale;
				item.SetItemData(this, data);
				item.gameObject.SetActive(true);
				item.StartItem();
			}

			if (force)
				data.gridItem.invulnerable = true;

			return data.gridItem;
		}

		public void ReplaceItems(UIGridItemData data1, UIGridItemData data2, bool immediate, float strength)
		{
			ReplaceItems(data1, data2, true, true, immediate, strength);
		}

		/// <summary>
		/// Swaps the slots of two data. Each item stays with its data; moveItem1/moveItem2 send it to
		/// its new slot, at once or closing strength of the way per second.
		/// </summary>
		public virtual void ReplaceItems(UIGridItemData data1, UIGridItemData data2, bool moveItem1, bool moveItem2, bool immediate, float strength)
		{
			int index = data1.index;
			int row = data1.row;
			int column = data1.column;

			data1.index = data2.index;
			data1.row = data2.row;
			data1.column = data2.column;

			data2.index = index;
			data2.row = row;
			data2.column = column;

			dataArray[data1.row, data1.column] = data1;
			dataArray[data2.row, data2.column] = data2;

			if (moveItem1 && data1.gridItem)
				data1.gridItem.MoveToPosition(GetOriginPosition(data1.row, data1.column), immediate, strength);

			if (moveItem2 && data2.gridItem)
				data2.gridItem.MoveToPosition(GetOriginPosition(data2.row, data2.column), immediate, strength);
		}

		/// <summary>
		/// Scrolls so that the slot shows where the first slot does, at once or gliding.
		/// </summary>
		public void MoveToItem(int row, int column, bool immediate)
		{
			if (immediate)
			{
				MoveToPosition(GetOriginPosition(row, column));
				return;
			}

			mScrollTarget = GetOriginPosition(row, column);
			mScrolling = true;
		}

		/// <summary>
		/// Scrolls so that a position of the items' parent shows where the first slot does, kept
		/// within the slots.
		/// </summary>
		public void MoveToPosition(Vector3 position)
		{
			mScrolling = false;
			SetScrollPosition(position);
		}

		private void SetScrollPosition(Vector3 position)
		{
			mScrollPosition = Vector3.Max(mBoundsMin, Vector3.Min(mBoundsMax, position));

			if (mItemParent)
				mItemParent.localPosition = mParentOrigin + GetOriginPosition(0, 0) - mScrollPosition;
		}
	}
}
