/*
 * Dialog kinds shown by the game, from loading and purchases to results and ranking;
 * CommonDialogType holds only Quit before Max.
 */
using UnityEngine;
using NorneFen.Util;

namespace PopStarArcade
{
	public enum CommonDialogType
	{
		Quit = 0,
		Max
	}

	public enum DialogType
	{
		Common = 0,
		ActionList,
		Loading,
		Quit,
		Waiting,
		PurchaseItem,
		UseItem,
		SelectPainter,
		StageResult,
		GameResult,
		Option,
		Ranking,
		Max
	}
}
