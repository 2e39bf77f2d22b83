/*
 * Level info dialog with no behaviour beyond UIDialogBase.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgLevelInfo : UIDialogBase
	{
	}
}
