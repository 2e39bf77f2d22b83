namespace NorneFen
{
	/// <summary>
	/// The data of one slot of a UIGrid: where it sits (index in row-major order, row, column) and
	/// the item that shows it, if one is made.
	/// </summary>
	public class UIGridItemData
	{
		public int index;
		public int row;
		public int column;

		public UIGridItem gridItem;
	}
}
