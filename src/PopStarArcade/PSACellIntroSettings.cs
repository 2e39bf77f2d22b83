using System;

namespace PopStarArcade
{
	/// <summary>
	/// How the board comes in: each cell starts height above its slot and falls after a delay that
	/// grows by rowDelay per row up from the bottom and by columnDelay per column to the right.
	/// </summary>
	[Serializable]
	public class PSACellIntroSettings {
		public float height = 500f;
		public float rowDelay = 0.03f;
		public float columnDelay = 0.03f;
	}
}
