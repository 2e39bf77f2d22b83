using UnityEngine;

namespace PopStarArcade
{
	/// <summary>
	/// The item cursor: a mover spawned on the board by PSAGrid.SpawnMover that marks the cell an
	/// item will be used on.
	/// </summary>
	public class PSACellCursor : NorneFen.UIGridItem {
		public void MoveToItem(int row, int column) {
			itemData.row = row;
			itemData.column = column;
			MoveToPosition(mGrid.GetOriginPosition(row, column), true, 0f);
		}
	}
}
