/*
 * Tutorial input kinds and the four drag directions, each with None.
 */
using UnityEngine;

namespace NorneFen
{
	namespace GGame
	{
		public enum TutorialInputType
		{
			None = 0,
			Press,
			Click,
			Drag,
			Max
		}

		public enum TutorialDragDirection
		{
			None = 0,
			Up,
			Left,
			Down,
			Right
		}
	}
}
