using System;

namespace PopStarArcade
{
	/// <summary>
	/// One finished stage's record, read by the missions that count stages in a row.
	/// </summary>
	[Serializable]
	public class PSAStageLog
	{
		public int			score;
		public int			maxPops;
		public int			weatherScore;
		public int			missionScore;
	}
}
