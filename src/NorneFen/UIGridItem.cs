using UnityEngine;
using System;
using System.Collections;

namespace NorneFen
{
	/// <summary>
	/// One item of a UIGrid, made from the grid's itemTemplate for a slot. The grid hands it the
	/// slot's data, then calls InitItem and UpdateItem. It stays with its data when the grid swaps
	/// slots and moves to the new slot when asked.
	/// </summary>
	public class UIGridItem : DataContainer
	{
		/// <summary>
		/// Kept alive while it moves, even out of view. This grid never drops an item before
		/// ClearList, so it is only a record.
		/// </summary>
		[NonSerialized]
		public bool invulnerable;

		[NonSerialized]
		public UIGridItemData itemData;

		protected UIGrid mGrid;

		/// <summary>
		/// True while a move started by StartMove runs.
		/// </summary>
		protected bool mMoving;

		private Coroutine mMove;

		public int row {
			get { return itemData.row; }
		}

		public int column {
			get { return itemData.column; }
		}

		internal void SetItemData(UIGrid grid, UIGridItemData data)
		{
			mGrid = grid;
			itemData = data;
			data.gridItem = this;
		}

		internal void StartItem()
		{
			InitItem();
			UpdateItem();
		}

		protected virtual void InitItem()
		{
		}

		protected virtual void UpdateItem()
		{
		}

		/// <summary>
		/// Goes to a position of its parent, at once or closing strength of the way per second.
		/// </summary>
		public void MoveToPosition(Vector3 position, bool immediate, float strength)
		{
			if (immediate || strength <= 0f)
			{
				StopMove();
				transform.localPosition = position;
				return;
			}

			StartMove(ProcessSpring(position, strength));
		}

		/// <summary>
		/// Runs a move, stopping the one before. The move ends with EndMove.
		/// </summary>
		protected void StartMove(IEnumerator routine)
		{
			StopMove();
			mMoving = true;
			Coroutine move = StartCoroutine(routine);
			if (mMoving)
				mMove = move;
		}

		protected void StopMove()
		{
			if (mMove != null)
				StopCoroutine(mMove);
			EndMove();
		}

		protected void EndMove()
		{
			mMove = null;
			mMoving = false;
		}

		private IEnumerator ProcessSpring(Vector3 position, float strength)
		{
			while (true)
			{
				yield return null;

				Vector3 next = Vector3.Lerp(transform.localPosition, position, strength * Time.deltaTime);
				if ((next - position).sqrMagnitude < 0.25f)
					break;

				transform.localPosition = next;
			}

			transform.localPosition = position;
			EndMove();
		}
	}
}
