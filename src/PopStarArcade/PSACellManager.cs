using UnityEngine;

using System;

namespace PopStarArcade
{
	/// <summary>
	/// What a new board cell is made of: the cell type and the range its sub type (the star colour)
	/// is drawn from, both ends included.
	/// </summary>
	[Serializable]
	public class PSACellManager {
		public GameCellType randomCellType = GameCellType.Star;
		public int minSubType = 1;
		public int maxSubType = 5;

		public void SetRandomCellTypes(GameCellType cellType, int min, int max) {
			randomCellType = cellType;
			minSubType = min;
			maxSubType = max;
		}

		public void SetRandomCell(PSACellInfo cellInfo) {
			cellInfo.cellType = randomCellType;
			cellInfo.starType = UnityEngine.Random.Range(minSubType, maxSubType + 1);
		}
	}
}
