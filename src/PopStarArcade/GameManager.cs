using UnityEngine;
using NorneFen;

namespace PopStarArcade
{
	/// <summary>
	/// Carries the menu's play choice into the play scene: resume the stage in progress, load the
	/// saved game, or ask the player which of them to play.
	/// </summary>
	public class GameManager : ManagerBase<GameManager>
	{
		public bool resumeGame;
		public bool loadGame;
		public bool chooseGame;
	}
}
