namespace NorneFen
{
	namespace GGame
	{
		/// <summary>
		/// The data of one cell of a game board, kept in a UIGrid slot: its status, its type and a
		/// sub type within the type. A subclass hears of each change through OnChangeCell.
		/// </summary>
		public class GameCellInfoBase<TStatus, TType> : UIGridItemData
		{
			private TStatus mCellStatus;
			private TType mCellType;
			private int mSubType;

			public TStatus cellStatus {
				get { return mCellStatus; }
				set {
					mCellStatus = value;
					OnChangeCell();
				}
			}

			public TType cellType {
				get { return mCellType; }
				set {
					mCellType = value;
					OnChangeCell();
				}
			}

			public int subType {
				get { return mSubType; }
				set {
					mSubType = value;
					OnChangeCell();
				}
			}

			protected virtual void OnChangeCell()
			{
			}
		}
	}
}
