using UnityEngine;

using System;
using System.Collections.Generic;

namespace PopStarArcade
{
	/// <summary>
	/// The data of one board cell. Each object lives as long as the board and moves between slots
	/// (row 0 is the top). upCell is the cell above in the same column, a link the grid keeps so a
	/// column can be walked while its slots are rewritten. A popped cell becomes an empty Void cell
	/// with status Normal; it keeps its starType, so undo can make it a star again. Every change
	/// that shows is handed to the cell's view.
	/// </summary>
	public class PSACellInfo : NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> {
		public enum Direction {
			Up,
			Down,
			Left,
			Right
		}

		/// <summary>
		/// How a cell falls: starting speed and acceleration in units per second (downwards), and the
		/// share of the speed kept when it bounces off a landing faster than 100.
		/// </summary>
		[Serializable]
		public class Settings {
			public float initialVelocity = 0f;
			public float moveAcceleration = 3000f;
			public float bounceFactor = 0.2f;
		}

		public bool isPopping;
		public int popId;
		public bool lastPop;
		public int popNumber;
		public int cellScore;

		/// <summary>
		/// A dirty cell has a move pending; it falls once pop waitingPopId is over.
		/// </summary>
		public bool dirty;
		public int waitingPopId;

		public int neighborCount;
		public float checkTime;

		/// <summary>
		/// The row undo is moving the cell to; -1 when undo is not moving it.
		/// </summary>
		public int undoRow = -1;

		/// <summary>
		/// Set on the data of an item that moves over the board, such as the item cursor.
		/// </summary>
		public bool mover;

		private PSAGrid mGrid;
		private PSACellInfo mUpCell;
		private WeatherEffect mWeather;
		private char mLetter;
		private bool mIsSelected;
		private string mText = string.Empty;

		public PSACellInfo(PSAGrid grid) {
			mGrid = grid;
		}

		public PSACell cell {
			get { return gridItem as PSACell; }
		}

		public PSACellInfo upCell {
			get { return mUpCell; }
			set { mUpCell = value; }
		}

		public int starType {
			get { return subType; }
			set { subType = value; }
		}

		/// <summary>
		/// Stars, weather and letter cells carry a colour and group by it.
		/// </summary>
		public bool isStar {
			get { return cellType == GameCellType.Star || cellType == GameCellType.Weather || cellType == GameCellType.Letter; }
		}

		public bool isEmpty {
			get { return cellType == GameCellType.None || cellType == GameCellType.Void || cellType == GameCellType.Empty; }
		}

		public WeatherEffect weather {
			get { return mWeather; }
			set {
				mWeather = value;
				OnChangeCell();
			}
		}

		public char letter {
			get { return mLetter; }
		}

		public bool isSelected {
			get { return mIsSelected; }
			set {
				mIsSelected = value;
				OnChangeCell();
			}
		}

		public string text {
			get { return mText; }
			set {
				mText = value;
				OnChangeCell();
			}
		}

		public bool debug {
			get { return cell && cell.debug; }
			set {
				if (cell) {
					cell.debug = value;
				}
			}
		}

		/// <summary>
		/// Puts the view at a position of the board this frame.
		/// </summary>
		public Vector3 currentPosition {
			set {
				if (cell) {
					cell.transform.localPosition = value;
				}
			}
		}

		/// <summary>
		/// Stops any move of the view and puts it at a position of the board.
		/// </summary>
		public Vector3 forcePosition {
			set {
				if (cell) {
					cell.SetPosition(value);
				}
			}
		}

		/// <summary>
		/// Makes this a letter cell showing letters[index] of the game.
		/// </summary>
		public void SetLetter(int index) {
			mLetter = PSALogic.instance.letters[index];
			cellType = GameCellType.Letter;
		}

		/// <summary>
		/// The farthest slot reached going in direction through empty cells, and through popping
		/// cells too when throughPopping is set; null when the next slot is not such a hole.
		/// </summary>
		public PSACellInfo GetDropCell(Direction direction, bool throughPopping) {
			PSACellInfo drop = null;
			PSACellInfo next = GetNextCell(this, direction);
			while (next != null && (next.isEmpty || (throughPopping && next.isPopping))) {
				drop = next;
				next = GetNextCell(next, direction);
			}

			return drop;
		}

		/// <summary>
		/// Swaps slots with target, which this cell then has to reach: it becomes dirty and moves
		/// once pop waitingPopId is over.
		/// </summary>
		public void MoveTo(Direction direction, PSACellInfo target) {
			if (target == null) {
				return;
			}

			mGrid.ReplaceItems(this, target, false, false, false, 0);
			dirty = true;
		}

		/// <summary>
		/// Records the end check that found this cell in group.
		/// </summary>
		public void CompleteCheck(HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> group, float checkTime) {
			this.checkTime = checkTime;
			neighborCount = group.Count;
		}

		protected override void OnChangeCell() {
			if (cell) {
				cell.UpdateCell();
			}
		}

		private PSACellInfo GetNextCell(PSACellInfo cellInfo, Direction direction) {
			switch (direction) {
			case Direction.Up:
				return mGrid.GetCellInfo(cellInfo.row - 1, cellInfo.column);
			case Direction.Down:
				return mGrid.GetCellInfo(cellInfo.row + 1, cellInfo.column);
			case Direction.Left:
				return mGrid.GetCellInfo(cellInfo.row, cellInfo.column - 1);
			default:
				return mGrid.GetCellInfo(cellInfo.row, cellInfo.column + 1);
			}
		}
	}
}
