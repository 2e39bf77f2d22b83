/*
 * Records one pop move so that it can be saved as JSON and undone with animation. AddCellInfo and
 * AddLetterCell record each popped cell with its position and each letter cell with its star type.
 * CompleteAction reads those records, so it must follow them; it finds the columns left without
 * stars. ParseJson rebuilds the same records from saved data by looking cells up in the live
 * PSALogic grid. ProcessUndo restores emptied columns and turns letter cells back into stars. It
 * then lifts the stars above each popped cell using a reversed fall curve, revives the popped
 * cells and subtracts the pop score. SimulateCellMovement must run before any undo, because it
 * fills the static curve table that GetSimulationData reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen.GGame;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.Util;
using MiniJSON;

namespace PopStarArcade
{
	public class GameActionPop : GameAction
	{
		/// <summary>
		/// Popped cells in recording order. Each keeps the row and column it had when recorded, or
		/// the saved ones after ParseJson.
		/// </summary>
		private List<Cell> cells = new List<Cell>();
		/// <summary>
		/// The same cells as a set, so CompleteAction can test membership without scanning the
		/// list.
		/// </summary>
		private HashSet<PSACellInfo> cellInfos = new HashSet<PSACellInfo>();
		/// <summary>
		/// Columns in which every normal star was popped, found by CompleteAction or loaded from
		/// JSON. ProcessUndo sorts this list in place.
		/// </summary>
		private List<int> leftedColumns = new List<int>();
		/// <summary>
		/// Cells that became letters, each paired with the star type to restore on undo.
		/// </summary>
		private List<LetterCell> letterCells = new List<LetterCell>();
		
		public override GameActionType actionType { get { return GameActionType.Pop; } }

		public int popCount { get { return this.cells.Count; } }

		/// <summary>
		/// row and column are where each cell sits when this runs, and they are what ParseJson uses
		/// to find the cell again. lastRow and lastColumn are the recorded position that the undo
		/// animation uses.
		/// </summary>
		public override void MakeJson(Dictionary<string, object> actionDict)
		{
			List<object> cellDicts = new List<object>();
			List<object> letterCellDicts = new List<object>();

			foreach (Cell cell in this.cells)
			{
				Dictionary<string, object> cellDict = new Dictionary<string, object>();
				cellDict.Add("row", cell.row);
				cellDict.Add("column", cell.column);
				cellDict.Add("lastRow", cell.lastRow);
				cellDict.Add("lastColumn", cell.lastColumn);
				cellDicts.Add(cellDict);
			}

			foreach (LetterCell letterCell in letterCells)
			{
				Dictionary<string, object> letterCellDict = new Dictionary<string, object>();
				letterCellDict.Add("row", letterCell.row);
				letterCellDict.Add("column", letterCell.column);
				letterCellDict.Add("starType", letterCell.starType);
				letterCellDicts.Add(letterCellDict);
			}

			actionDict.Add("cells", cellDicts);
			actionDict.Add("letterCells", letterCellDicts);
			// The list itself is stored, not a copy, so later in-place changes such as the sort in
			// ProcessUndo show through the dictionary.
			actionDict.Add("leftedColumns", this.leftedColumns);
		}

		/// <summary>
		/// cells and leftedColumns are required, and any malformed field fails the whole parse with
		/// false. letterCells is optional, and letter entries whose position has no cell in the
		/// grid are dropped. Records are appended to whatever this instance already holds.
		/// </summary>
		public override bool ParseJson(Dictionary<string, object> actionDict)
		{
			List<object> cellDicts = null;
			List<object> leftedColumns = null;
			List<object> letterCellDicts = null;

			if (!Util.ParseList(actionDict, "cells", ref cellDicts))
			{
				Debug.LogError("GameActions.ParseString() error : cant parse 'cells' string !!!");
				return false;
			}

			if (!Util.ParseList(actionDict, "leftedColumns", ref leftedColumns))
			{
				Debug.LogError("GameActions.ParseString() error : cant parse 'leftedColumns' string !!!");
				return false;
			}

			if (Util.ParseList(actionDict, "letterCells", ref letterCellDicts))
			{
				foreach (Dictionary<string, object> letterCellDict in letterCellDicts)
				{
					int row = 0, column = 0, starType = 0;
					if (!Util.ParseInt(letterCellDict, "row", ref row))
					{
						Debug.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
						return false;
					}
					if (!Util.ParseInt(letterCellDict, "column", ref column))
					{
						Debug.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
						return false;
					}
					if (!Util.ParseInt(letterCellDict, "starType", ref starType))
					{
						Debug.LogError("GameActions.ParseString() error : cant parse 'starType' string !!!");
						return false;
					}
					PSACellInfo letterCellInfo = PSALogic.instance.GetCellInfo(row, column);
					if (letterCellInfo != null)
					{
						this.letterCells.Add(new LetterCell(letterCellInfo, starType));
					}
				}
			}

			foreach (Dictionary<string, object> cellDict in cellDicts)
			{
				Cell cell = new Cell();

				int row = 0, column = 0;
				if (!Util.ParseInt(cellDict, "row", ref row))
				{
					Debug.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
					return false;
				}
				if (!Util.ParseInt(cellDict, "column", ref column))
				{
					Debug.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
					return false;
				}
				// The cellInfo setter copies the cell's current position into lastRow and
				// lastColumn, so the saved values must be parsed after it to overwrite them.
				cell.cellInfo = PSALogic.instance.GetCellInfo(row, column);

				if (!Util.ParseInt(cellDict, "lastRow", ref cell.lastRow))
				{
					Debug.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
					return false;
				}
				if (!Util.ParseInt(cellDict, "lastColumn", ref cell.lastColumn))
				{
					Debug.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
					return false;
				}

				this.cells.Add(cell);
				this.cellInfos.Add(cell.cellInfo);
			}

			foreach (object columnObject in leftedColumns)
			{
				// Convert.ChangeType accepts whichever numeric type the JSON reader produced for
				// each element.
				int column = (int)Convert.ChangeType(columnObject, typeof(int));
				this.leftedColumns.Add(column);
			}

			return true;
		}

		/// <summary>
		/// Through the Cell setter, the cell's row and column at this moment become its recorded
		/// position.
		/// </summary>
		public void AddCellInfo(PSACellInfo cellInfo)
		{
			Cell newCell = new Cell();
			newCell.cellInfo = cellInfo;
			this.cells.Add(newCell);
			this.cellInfos.Add(cellInfo);
			if (cellInfo.cell.debug)
			{
				Debug.Log("Debug Cell : (" + cellInfo.row + "," + cellInfo.column + ") / (" + newCell.lastRow + "," + newCell.lastColumn + ")");
			}
		}

		/// <summary>
		/// Stores the star type the cell has now, which ProcessUndo writes back when the letter
		/// becomes a star again.
		/// </summary>
		public void AddLetterCell(PSACellInfo cellInfo)
		{
			this.letterCells.Add(new LetterCell(cellInfo, cellInfo.starType));
		}

		/// <summary>
		/// Each column touched by the pop is checked once. A column counts as emptied when none of
		/// its normal star cells lies outside the popped set. Example: if a column's only stars are
		/// at rows 7, 8 and 9 and all three were popped, the column is added, but one unpopped star
		/// at row 6 keeps it out. Because it reads the live grid, the result depends on cell
		/// statuses at call time.
		/// </summary>
		public void CompleteAction()
		{
			HashSet<int> processedColumns = new HashSet<int>();
			PSALogic logic = PSALogic.instance;
			for (int cellIndex = 0; cellIndex < this.cells.Count; cellIndex++)
			{
				Cell cell = this.cells[cellIndex];

				if (processedColumns.Contains(cell.cellInfo.column))
				{
					continue;
				}
				processedColumns.Add(cell.cellInfo.column);

				bool isEmptyColumn = true;
				for (int row = 0; row < logic.gameGrid.rows; row++)
				{
					PSACellInfo cellInfo = logic.GetCellInfo(row, cell.cellInfo.column);
					if (cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar)
					{
						continue;
					}
					if (!this.cellInfos.Contains(cellInfo))
					{
						isEmptyColumn = false;
						break;
					}
				}
				if (isEmptyColumn)
				{
					this.leftedColumns.Add(cell.cellInfo.column);
				}
			}
		}

		public override IEnumerator ProcessUndo(AudioClip audioClip)
		{
			PSALogic gameLogic = PSALogic.instance;

			List<PSACellInfo> processedCellInfo = new List<PSACellInfo>();
			List<Vector3> cellPositions = new List<Vector3>();
			List<int> cellRows = new List<int>();

			// Process to move columns
			if (this.leftedColumns.Count != 0)
			{
				if (audioClip)
				{
					SoundManager.instance.PlaySound(audioClip, SoundType.FX);
				}

				// The shift below needs ascending order. Each lefted column at or before a
				// column's running position pushes that column one further right, and the pushes
				// only add up correctly in sorted order.
				this.leftedColumns.Sort();
				
				List<PSACellInfo> columnCells = new List<PSACellInfo>();
				int emptyColumn = -1;

				float duration = 0.0f;
				// pick and move cells to lefted columns
				for (int column = 0; column < gameLogic.gameGrid.columns; column++)
				{
					// Each column is represented by its bottom-row cell. The first column whose
					// bottom cell is empty or popping starts the block that supplies the columns
					// moved back into the lefted positions.
					PSACellInfo cellInfo = gameLogic.GetCellInfo(gameLogic.gameGrid.rows - 1, column);
					columnCells.Add(cellInfo);
					if (emptyColumn == -1)
					{
						if (cellInfo.isEmpty || cellInfo.cellStatus == GameCellStatus.Pop)
						{
							emptyColumn = column;
						}
					}
				}
				for (int column = 0; column < this.leftedColumns.Count; column++)
				{
					gameLogic.gameGrid.MoveToColumns(columnCells[emptyColumn + column], this.leftedColumns[column]);
				}

				// move exists cells 
				for (int column = 0; column < emptyColumn; column++)
				{
					// Example: with five columns, leftedColumns [1, 3] and emptyColumn 3, column 0
					// stays put. Column 1 passes 1 and becomes 2. Column 2 passes 1 and then 3,
					// becoming 4, while columns 3 and 4 were already sent to 1 and 3 above.
					int newColumn = column;
					for (int index = 0; index < this.leftedColumns.Count; index++)
					{
						if (newColumn >= leftedColumns[index])
						{
							newColumn++;
						}
					}
					if (newColumn != column)
					{
						duration = Mathf.Max(duration, gameLogic.gameGrid.MoveToColumns(columnCells[column], newColumn));
					}
				}

				// Only the moves of the existing columns count toward this wait.
				if (duration > 0.0f)
				{
					yield return new WaitForSeconds(duration);
				}
			}

			// processing letter cells
			foreach (LetterCell letterCell in this.letterCells)
			{
				PSACellInfo cellInfo = letterCell.cellInfo;
				if (cellInfo != null)
				{
					// A stored cell that is no longer a letter is reported and left unchanged.
					if (cellInfo.cellType != GameCellType.Letter)
					{
						Debug.LogError("GameActionPop.ProcessUndo() error : stored letter cell(" + cellInfo.row + "," + cellInfo.column + ") is not letter (" + cellInfo.cellType + ") !!!");
					}
					else
					{
						cellInfo.cellType = GameCellType.Star;
						cellInfo.starType = letterCell.starType;
					}
				}
			} // foreach (LetterCell letterCell in this.letterCells)

			// We have the list of cells processing move and turn into Star
			if (audioClip)
			{
				SoundManager.instance.PlaySound(audioClip, SoundType.FX);
			}

			// Cells are undone from the last recorded to the first. For each one, every normal
			// star from row 1 to the recorded row in the recorded column swaps with the cell one
			// row above it, rising by one row.
			for (int index = this.cells.Count - 1; index >= 0; index--)
			{
				Cell cell = this.cells[index];

				// Pop된 셀 위로 있는 Star 셀들을 한칸씩 내려주는 애니메이션
				for (int row = 1; row <= cell.lastRow; row++)
				{
					PSACellInfo cellInfo = gameLogic.GetCellInfo(row, cell.lastColumn);
					if (cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar)
					{
						continue;
					}
					// undoRow marks a star that is already tracked, and lifting it again only
					// lowers that value. A star seen for the first time has its starting row and
					// grid origin recorded for the animation.
					if (cellInfo.undoRow != -1)
					{
						cellInfo.undoRow--;
					}
					else
					{
						cellInfo.undoRow = cellInfo.row - 1;
					
						processedCellInfo.Add(cellInfo);
						cellRows.Add(cellInfo.row);
						cellPositions.Add(gameLogic.gameGrid.GetOriginPosition(cellInfo.row, cellInfo.column));
					}
					gameLogic.gameGrid.ReplaceItems(cellInfo, gameLogic.GetCellInfo(cellInfo.row - 1, cellInfo.column), false, false, false, 10);
				}
			}

			// Each frame, every tracked star is offset from its starting position by the curve for
			// the number of rows it rose, so it plays a fall backwards. The loop ends once every
			// curve has reached its last sample, and it always waits at least one frame, even when
			// nothing moved.
			float moveTime = 0.0f;
			bool allStop = false;
			while (!allStop)
			{
				allStop = true;
				yield return null;
				moveTime += Time.deltaTime;
				for (int index = 0; index < processedCellInfo.Count; index++)
				{
					PSACellInfo cellInfo = processedCellInfo[index];
					Vector3 position = cellPositions[index];
					// A star that ended below its starting row has no curve and is held at its
					// starting position.
					if (cellRows[index] < cellInfo.row)
					{
						cellInfo.currentPosition = position;
						continue;
					}
					bool stop;
					cellInfo.currentPosition = position - new Vector3(0.0f, GetSimulationData(cellRows[index] - cellInfo.row, moveTime, out stop), 0.0f);
					allStop = allStop && stop;
				}
			}
			// Clearing undoRow lets the next undo start tracking from scratch.
			foreach (PSACellInfo cellInfo in processedCellInfo)
			{
				cellInfo.undoRow = -1;

			}

			for (int index = this.cells.Count - 1; index >= 0; index--)
			{
				Cell cell = this.cells[index];

				// Void 셀을 다시 별셀로 바꿔주는 애니메이션
				cell.cellInfo.cellType = GameCellType.Star;
				cell.cellInfo.forcePosition = gameLogic.gameGrid.GetOriginPosition(cell.cellInfo.row, cell.cellInfo.column);
				cell.cellInfo.cell.cellSprite.ParentHasChanged();
			}

			// The pop score recomputed for this many cells is subtracted twice, once with each
			// value of the final flag.
			gameLogic.gameFactors.AddScore(-PSALogic.CalculateScore(this.cells.Count, false), PSAScoreType.Pop, true);
			gameLogic.gameFactors.AddScore(-PSALogic.CalculateScore(this.cells.Count, false), PSAScoreType.Pop, false);
			gameLogic.gameGrid.RefreshPositions(true);
		}

		/// <summary>
		/// Fills the curve table for falls of 1 to 9 cells, and entry 0 stays null. Each curve
		/// integrates motion in 0.01-second ticks, starting at initialVelocity and accelerating by
		/// moveAcceleration, toward count × cellDistance. When the target is reached faster than
		/// 100 units per second, the fall bounces back scaled by bounceFactor. The curve ends when
		/// the target is reached slower than that, or when the velocity turns positive again within
		/// one tick of a bounce.
		/// </summary>
		public static void SimulateCellMovement(PSACellInfo.Settings settings, float cellDistance)
		{
            PerfTimer.Start("GameActionPop");
			mSimulationData = new List<float>[10];
			for (int count = 1; count < 10; count++)
			{
				float velocity = settings.initialVelocity, currentOffset = 0.0f;
				float targetOffset = cellDistance * count;
				bool bouncing = false, complete = false;

				List<float> dataList = new List<float>();
				dataList.Add(0.0f);

				while (!complete)
				{
					float movedOffset = velocity * mSimulationTick + 0.5f * settings.moveAcceleration * mSimulationTick * mSimulationTick;
					velocity += settings.moveAcceleration * mSimulationTick;
					if (bouncing && velocity > 0)
					{
						break;
					}
					bouncing = false;

					currentOffset += movedOffset;
					if (targetOffset <= currentOffset)
					{
						if (velocity <= 100.0f)
						{
							break;
						}
						currentOffset = targetOffset;
						velocity = -velocity * settings.bounceFactor;
						bouncing = true;
					}
					dataList.Add(currentOffset);
				}
				// Samples are stored reversed and shifted by the target. A curve therefore runs
				// from 0 (at rest on the target) to minus the distance (the start), which plays
				// the fall backwards.
				dataList.Add(targetOffset);
				mSimulationData[count] = new List<float>();
				for (int index = dataList.Count - 1; index >= 0; index--)
				{
					mSimulationData[count].Add(dataList[index] - targetOffset);
				}
			}
            PerfTimer.AddItem("SimulationMovement", "GameActionPop");
            PerfTimer.Stop("GameActionPop");
		}

		/// <summary>
		/// Converts elapsed time into a fractional sample index and interpolates. At 0.034 s the
		/// index is 3.4, which gives 40% of the way from sample 3 to sample 4. Once the index
		/// reaches the last sample, it returns that sample and sets stop. index is the number of
		/// rows moved, from 1 to 9.
		/// </summary>
		public static float GetSimulationData(int index, float time, out bool stop)
		{
			time /= mSimulationTick;
			int timeInt = Mathf.FloorToInt(time);
			if (timeInt + 1 >= mSimulationData[index].Count)
			{
				stop = true;
				return mSimulationData[index][mSimulationData[index].Count - 1];
			}
			stop = false;
			return Mathf.Lerp(mSimulationData[index][timeInt], mSimulationData[index][timeInt + 1], time - timeInt);
		}

		private class Cell
		{
			private PSACellInfo mCellInfo;

			public int lastRow;
			public int lastColumn;

			/// <summary>
			/// Setting cellInfo also resets lastRow and lastColumn to the cell's current position,
			/// while row and column always read the live position.
			/// </summary>
			public PSACellInfo cellInfo
			{ 
				get { return this.mCellInfo; } 
				set
				{ 
					this.mCellInfo = value;
					this.lastRow = this.mCellInfo.row;
					this.lastColumn = this.mCellInfo.column;
				}
			}

			public int row { get { return this.mCellInfo.row; } }

			public int column { get { return this.mCellInfo.column; } }
		}

		private class LetterCell
		{
			public PSACellInfo cellInfo;
			public int starType;

			public LetterCell() { }

			public LetterCell(PSACellInfo cellInfo, int starType)
			{
				this.cellInfo = cellInfo;
				this.starType = starType;
			}

			public int row { get { return this.cellInfo.row; } }
			public int column { get { return this.cellInfo.column; } }
		}

		/// <summary>
		/// Curves indexed by the number of rows moved, filled by SimulateCellMovement.
		/// </summary>
		private static List<float>[] mSimulationData;
		private static float mSimulationTick = 0.01f;
	}
}
