using System.Collections.Generic;
using System.Linq;
using NorneFen.GGame;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Reads the board a player sees and plays it with taps: groups are same-coloured neighbours,
	/// popped by tapping one of their plain stars twice.
	/// </summary>
	public static class Board
	{
		public static PSAGrid grid { get { return Object.FindObjectOfType<PSAGrid>(); } }

		public static PSACellInfo Cell(int row, int column) { return grid.GetCellInfo(row, column); }

		/// <summary>Every group of the board, as lists of (row, column).</summary>
		public static List<List<(int row, int column)>> Groups()
		{
			var groups = new List<List<(int, int)>>();
			var seen = new HashSet<(int, int)>();
			for (int r = 0; r < 10; r++)
				for (int c = 0; c < 10; c++)
				{
					PSACellInfo cell = Cell(r, c);
					if (seen.Contains((r, c)) || cell.isEmpty || cell.starType == 0)
						continue;
					var group = new List<(int, int)>();
					var open = new Stack<(int, int)>(new[] { (r, c) });
					while (open.Count > 0)
					{
						var (a, b) = open.Pop();
						PSACellInfo x = Cell(a, b);
						if (x == null || seen.Contains((a, b)) || x.isEmpty || x.starType != cell.starType)
							continue;
						seen.Add((a, b));
						group.Add((a, b));
						open.Push((a + 1, b)); open.Push((a - 1, b)); open.Push((a, b + 1)); open.Push((a, b - 1));
					}
					groups.Add(group);
				}
			return groups;
		}

		/// <summary>A plain star of the group, the cell a tap selects it through.</summary>
		public static (int row, int column) Star(List<(int row, int column)> group)
		{
			return group.First(p => Cell(p.row, p.column).cellType == GameCellType.Star);
		}

		static bool Poppable(List<(int row, int column)> group)
		{
			return group.Count > 1 && group.Any(p => Cell(p.row, p.column).cellType == GameCellType.Star);
		}

		/// <summary>
		/// Pops a group (the first largest, or the first smallest) and returns its size; with none left,
		/// recolours a weather or letter cell and returns 1, or returns 0 when there is none either.
		/// </summary>
		public static int Pop(Run run, bool largest)
		{
			var groups = Groups().Where(Poppable).OrderBy(g => largest ? -g.Count : g.Count).ToList();
			if (groups.Count == 0)
				return Recolour(run) ? 1 : 0;
			var (row, column) = Star(groups[0]);
			run.Do("tap " + row + " " + column, "tap " + row + " " + column);
			return groups[0].Count;
		}

		static int sTurn;

		/// <summary>Taps the weather and letter cells in turn, which recolours them; false when there is none.</summary>
		static bool Recolour(Run run)
		{
			var special = new List<(int row, int column)>();
			for (int r = 0; r < 10; r++)
				for (int c = 0; c < 10; c++)
					if (!Cell(r, c).isEmpty && (Cell(r, c).cellType == GameCellType.Weather || Cell(r, c).cellType == GameCellType.Letter))
						special.Add((r, c));
			if (special.Count == 0)
				return false;
			var (row, column) = special[sTurn++ % special.Count];
			run.Do("tap " + row + " " + column);
			return true;
		}

		/// <summary>Pops the largest or the smallest group each time until the stage is no longer played.</summary>
		public static void PopAll(Run run, bool largest)
		{
			for (int i = 0; i < 200 && PSALogic.instance.status == GameLogicStatus.Playing; i++)
				if (Pop(run, largest) == 0)
					run.Do("wait 1");
		}

		/// <summary>Plays the stage to its end, popping the largest or the smallest group each time.</summary>
		public static void PlayStage(Run run, bool largest)
		{
			PopAll(run, largest);
			for (int i = 0; i < 30 && PSALogic.instance.status != GameLogicStatus.Success && PSALogic.instance.status != GameLogicStatus.Failure; i++)
				run.Do("wait 1");
			run.Do("wait 2");
		}

		/// <summary>The board's rows as show prints them.</summary>
		public static string Of(string shown)
		{
			int start = shown.IndexOf("board");
			int end = shown.IndexOf("cursor", start);
			return shown.Substring(start, (end < 0 ? shown.Length : end) - start).TrimEnd();
		}

		/// <summary>
		/// From a new start, plays from the menu into the first stage, as a player who has done the
		/// first stage's tutorial.
		/// </summary>
		public static void StartGame(Run run)
		{
			SkipTutorial();
			sTurn = 0;
			run.Do("wait 8", "click Play", "wait 8");
		}

		/// <summary>The first stage's tutorial is done, as for a player who has played it.</summary>
		public static void SkipTutorial()
		{
			PlayerPrefs.SetInt(TutorialLogic.KEY_TutorialPrefix + "1", 1);
		}

		public static UIDialogBase top { get { return NorneFen.Util.Generic.topDialog; } }
	}
}
