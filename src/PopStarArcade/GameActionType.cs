/*
 * Game actions, popping or shuffling; Max ends the range.
 */
using UnityEngine;

namespace PopStarArcade
{
	public enum GameActionType
	{
		Pop = 0,
		Shuffle,
		Max
	}
}
