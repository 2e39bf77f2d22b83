using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace PopStarArcade
{
	/// <summary>
	/// The board: rows × columns slots, row 0 at the top, each always holding a PSACellInfo (an
	/// empty slot holds a Void cell) with a PSACell view. The cells are made anew, from cellManager,
	/// each time the game logic enters Init. The grid starts the fall of each dirty cell once its
	/// pop is over, and shifts the views of moved columns sideways when everything has settled.
	/// </summary>
	public class PSAGrid : NorneFen.UIGrid {
		public enum ShuffleType {
			Replace
		}

		public PSACellManager cellManager = new PSACellManager();

		/// <summary>
		/// Seconds a column takes to slide to its new place.
		/// </summary>
		public float shiftDuration = 0.2f;

		/// <summary>
		/// How fast shuffled cells go to their new slots: the share of the way covered per second.
		/// </summary>
		public float shuffleStrength = 10f;

		[NonSerialized]
		public HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> selectedCells = new HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();

		/// <summary>
		/// The selection in pop order, made by SortSelection.
		/// </summary>
		[NonSerialized]
		public List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> selectedCellList = new List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();

		private int mLeftingColumn = -1;
		private bool mPaused;

		/// <summary>
		/// The first column whose views are sliding left, or -1.
		/// </summary>
		public int leftingColumn {
			get { return mLeftingColumn; }
		}

		public bool paused {
			get { return mPaused; }
		}

		public int dirtyCells {
			get {
				int count = 0;
				foreach (PSACellInfo cellInfo in dataArray) {
					if (cellInfo.dirty) {
						count++;
					}
				}

				return count;
			}
		}

		/// <summary>
		/// True while a cell pops, has a move pending or moves, or columns shift.
		/// </summary>
		public bool isBusy {
			get {
				if (mLeftingColumn != -1) {
					return true;
				}

				foreach (PSACellInfo cellInfo in dataArray) {
					if (cellInfo.dirty || cellInfo.cellStatus == GameCellStatus.Pop || (cellInfo.cell && cellInfo.cell.isMoving)) {
						return true;
					}
				}

				return false;
			}
		}

		protected override NorneFen.UIGridItemData NewGridItemData() {
			PSACellInfo cellInfo = new PSACellInfo(this);
			cellManager.SetRandomCell(cellInfo);

			return cellInfo;
		}

		protected override void Start() {
			base.Start();

			PSALogic.instance.onChangeStatus.Add(OnChangeGameStatus);
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			if (PSALogic.instance) {
				PSALogic.instance.onChangeStatus.Remove(OnChangeGameStatus);
			}
		}

		/// <summary>
		/// Starts the fall of each dirty cell whose pop is over and that is not moving already.
		/// </summary>
		protected override void Update() {
			base.Update();

			if (mPaused) {
				return;
			}

			var poppingIds = new HashSet<int>();
			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.isPopping || cellInfo.cellStatus == GameCellStatus.Pop) {
					poppingIds.Add(cellInfo.popId);
				}
			}

			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.dirty && cellInfo.cell && !cellInfo.cell.isMoving && cellInfo.cellStatus != GameCellStatus.Pop && !poppingIds.Contains(cellInfo.waitingPopId)) {
					cellInfo.cell.Fall(0f);
				}
			}
		}

		void OnChangeGameStatus(NorneFen.GGame.GameLogicStatus prevStatus, NorneFen.GGame.GameLogicStatus nextStatus) {
			if (nextStatus == NorneFen.GGame.GameLogicStatus.Init) {
				InitList();
			}
		}

		/// <summary>
		/// Makes a new board of cells from cellManager.
		/// </summary>
		public override void InitList() {
			ClearList();

			base.InitList();

			RefreshPositions(false);
		}

		public override void ClearList() {
			ClearSelection();

			mLeftingColumn = -1;

			base.ClearList();
		}

		public PSACellInfo GetCellInfo(int row, int column) {
			return GetItemData(row, column) as PSACellInfo;
		}

		/// <summary>
		/// Swaps two slots as the base does, and links their columns again.
		/// </summary>
		public override void ReplaceItems(NorneFen.UIGridItemData data1, NorneFen.UIGridItemData data2, bool moveItem1, bool moveItem2, bool immediate, float strength) {
			base.ReplaceItems(data1, data2, moveItem1, moveItem2, immediate, strength);

			LinkColumn(data1.column);
			if (data2.column != data1.column) {
				LinkColumn(data2.column);
			}
		}

		/// <summary>
		/// Sets each cell's slot and upCell from dataArray; immediate also puts every view in its
		/// slot at once.
		/// </summary>
		public void RefreshPositions(bool immediate) {
			for (int column = 0; column < columns; column++) {
				LinkColumn(column);

				if (!immediate) {
					continue;
				}

				for (int row = 0; row < rows; row++) {
					var cellInfo = GetCellInfo(row, column);
					if (cellInfo.cell) {
						cellInfo.cell.SetPosition(GetOriginPosition(row, column));
					}
				}
			}
		}

		/// <summary>
		/// Moves the column chain that starts at bottomCell (through upCell) to newColumn, and slides
		/// its views there. Returns the seconds the slide takes.
		/// </summary>
		public float MoveToColumns(PSACellInfo bottomCell, int newColumn) {
			for (PSACellInfo cellInfo = bottomCell; cellInfo != null; cellInfo = cellInfo.upCell) {
				cellInfo.column = newColumn;
				cellInfo.index = cellInfo.row * columns + newColumn;
				dataArray[cellInfo.row, newColumn] = cellInfo;

				if (cellInfo.cell) {
					cellInfo.cell.Slide(GetOriginPosition(cellInfo.row, newColumn).x, shiftDuration);
				}
			}

			return shiftDuration;
		}

		/// <summary>
		/// Slides the views of the columns that moved left in the data into place. Cells from
		/// leftingColumn on stay out of groups until it is done.
		/// </summary>
		public void CheckShiftLeft() {
			if (mLeftingColumn != -1) {
				return;
			}

			int leftingColumn = -1;
			foreach (PSACellInfo cellInfo in dataArray) {
				if (IsShifted(cellInfo) && (leftingColumn == -1 || cellInfo.column < leftingColumn)) {
					leftingColumn = cellInfo.column;
				}
			}

			if (leftingColumn == -1) {
				return;
			}

			mLeftingColumn = leftingColumn;

			foreach (PSACellInfo cellInfo in dataArray) {
				if (IsShifted(cellInfo)) {
					cellInfo.cell.Slide(GetOriginPosition(cellInfo.row, cellInfo.column).x, shiftDuration);
				}
			}

			StartCoroutine(ProcessShiftLeft());
		}

		IEnumerator ProcessShiftLeft() {
			yield return new WaitForSeconds(shiftDuration);

			mLeftingColumn = -1;

			OnCellSettled();
		}

		private bool IsShifted(PSACellInfo cellInfo) {
			return !cellInfo.isEmpty && cellInfo.cell && Mathf.Abs(cellInfo.cell.transform.localPosition.x - GetOriginPosition(cellInfo.row, cellInfo.column).x) > 0.5f;
		}

		/// <summary>
		/// Called by a cell that has come to rest: once nothing pops or waits to fall, the columns
		/// shift.
		/// </summary>
		public void OnCellSettled() {
			if (dirtyCells == 0 && PSALogic.instance.popping == 0) {
				CheckShiftLeft();
			}
		}

		/// <summary>
		/// Orders the selection for popping: by row from the top, then by column. Undo walks the pop
		/// backwards and needs the lower cells of each column first.
		/// </summary>
		public void SortSelection() {
			selectedCellList.Clear();
			selectedCellList.AddRange(selectedCells);
			selectedCellList.Sort(CompareSelection);
		}

		private int CompareSelection(NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> cell1, NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> cell2) {
			if (cell1.row != cell2.row) {
				return cell1.row - cell2.row;
			}

			return cell1.column - cell2.column;
		}

		public void ClearSelection() {
			foreach (PSACellInfo cellInfo in selectedCells) {
				cellInfo.isSelected = false;
				cellInfo.text = string.Empty;
			}

			selectedCells.Clear();
			selectedCellList.Clear();
		}

		/// <summary>
		/// A press the game logic took: isPop when it pops, else a selection or recolouring. It goes
		/// on to onProcessedInput.
		/// </summary>
		public void ProcessedInput(bool isPop, PSACellInfo cellInfo) {
			onProcessedInput.Invoke(isPop, cellInfo);
		}

		/// <summary>
		/// While paused no cell starts to fall and presses on cells are ignored.
		/// </summary>
		public void PauseGame(bool pause) {
			mPaused = pause;
		}

		public int CellCount(GameCellStatus cellStatus, GameCellType cellType) {
			int count = 0;
			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.cellStatus == cellStatus && cellInfo.cellType == cellType) {
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// The cells of one colour still on the board.
		/// </summary>
		public int GetLeftCell(int starType) {
			int count = 0;
			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.cellStatus == GameCellStatus.Normal && cellInfo.isStar && cellInfo.starType == starType) {
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Turns count random stars into uncoloured weather cells of one random weather, which it
		/// returns (None for no cell).
		/// </summary>
		public WeatherEffect SetWeatherCell(int count) {
			if (count <= 0) {
				return WeatherEffect.None;
			}

			var weather = (WeatherEffect)UnityEngine.Random.Range((int)WeatherEffect.Rain, (int)WeatherEffect.Max);

			List<PSACellInfo> stars = GetStars();
			for (int i = 0; i < count && stars.Count > 0; i++) {
				int pick = UnityEngine.Random.Range(0, stars.Count);
				var cellInfo = stars[pick];
				stars.RemoveAt(pick);

				cellInfo.starType = 0;
				cellInfo.weather = weather;
				cellInfo.cellType = GameCellType.Weather;
			}

			return weather;
		}

		/// <summary>
		/// Turns each star, at the chance rate, into an uncoloured cell of a random letter.
		/// </summary>
		public void SetLetterCell(float rate) {
			foreach (PSACellInfo cellInfo in GetStars()) {
				if (UnityEngine.Random.Range(0f, 1f) < rate) {
					cellInfo.starType = 0;
					cellInfo.SetLetter(UnityEngine.Random.Range(0, PSALogic.instance.letters.Length));
				}
			}
		}

		/// <summary>
		/// Turns count random stars into uncoloured letter cells whose letters fly in from from. Each
		/// is recorded in game action actionSeq first, so undo gets its colour back.
		/// </summary>
		public void MakeLetterCell(int count, Transform from, int actionSeq) {
			List<PSACellInfo> stars = GetStars();
			for (int i = 0; i < count && stars.Count > 0; i++) {
				int pick = UnityEngine.Random.Range(0, stars.Count);
				var cellInfo = stars[pick];
				stars.RemoveAt(pick);

				PSALogic.instance.AddGameActionLetter(cellInfo, actionSeq);

				cellInfo.starType = 0;
				cellInfo.SetLetter(UnityEngine.Random.Range(0, PSALogic.instance.letters.Length));

				if (cellInfo.cell && cellInfo.cell.letter) {
					cellInfo.cell.letter.PlayAppear(from);
				}
			}
		}

		/// <summary>
		/// Drops every cell in from above, as PSALogic.cellIntroSetting says; the cells are dirty
		/// until they land.
		/// </summary>
		public void PlayCellIntro() {
			PSACellIntroSettings settings = PSALogic.instance.cellIntroSetting;

			for (int row = 0; row < rows; row++) {
				for (int column = 0; column < columns; column++) {
					var cellInfo = GetCellInfo(row, column);
					Vector3 origin = GetOriginPosition(row, column);

					if (cellInfo.isEmpty) {
						cellInfo.cell.SetPosition(origin);
						continue;
					}

					cellInfo.dirty = true;
					cellInfo.cell.PlayIntro(origin + new Vector3(0f, settings.height, 0f), (rows - 1 - row) * settings.rowDelay + column * settings.columnDelay);
				}
			}
		}

		/// <summary>
		/// Replace: the coloured cells trade slots at random, count times over, drawn from seed, and
		/// go to their new slots.
		/// </summary>
		public void ShuffleCells(ShuffleType type, int seed, int count, AudioClip clip) {
			List<PSACellInfo> cells = new List<PSACellInfo>();
			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.isStar && cellInfo.cellStatus == GameCellStatus.Normal && !cellInfo.dirty) {
					cells.Add(cellInfo);
				}
			}

			var random = new System.Random(seed);
			for (int pass = 0; pass < count; pass++) {
				for (int i = cells.Count - 1; i > 0; i--) {
					int j = random.Next(i + 1);
					if (j == i) {
						continue;
					}

					ReplaceItems(cells[i], cells[j], true, true, false, shuffleStrength);

					var cellInfo = cells[i];
					cells[i] = cells[j];
					cells[j] = cellInfo;
				}
			}

			if (clip) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(clip, NorneFen.FX.SoundType.FX);
			}
		}

		/// <summary>
		/// Puts a copy of template on the board at a slot, as a mover: its data is not in dataArray.
		/// </summary>
		public NorneFen.UIGridItem SpawnMover(NorneFen.UIGridItem template, int row, int column) {
			var mover = NorneFen.Util.Generic.Instantiate(template, itemTemplate.transform.parent);
			mover.transform.localPosition = GetOriginPosition(row, column);

			var cellInfo = new PSACellInfo(this);
			cellInfo.mover = true;
			cellInfo.index = -1;
			cellInfo.row = row;
			cellInfo.column = column;
			mover.SetItemData(this, cellInfo);

			mover.gameObject.SetActive(true);
			mover.StartItem();

			return mover;
		}

		public void RemoveMover(PSACellCursor mover) {
			Destroy(mover.gameObject);
		}

		private void LinkColumn(int column) {
			for (int row = 0; row < rows; row++) {
				var cellInfo = GetCellInfo(row, column);
				cellInfo.row = row;
				cellInfo.column = column;
				cellInfo.index = row * columns + column;
				cellInfo.upCell = GetCellInfo(row - 1, column);
			}
		}

		private List<PSACellInfo> GetStars() {
			var stars = new List<PSACellInfo>();
			foreach (PSACellInfo cellInfo in dataArray) {
				if (cellInfo.cellType == GameCellType.Star && cellInfo.cellStatus == GameCellStatus.Normal && !cellInfo.isPopping) {
					stars.Add(cellInfo);
				}
			}

			return stars;
		}
	}
}
