/*
 * A ranking dialog holding a Rank and an observable invitation flag, whose setter reports each new
 * value through UpdateData under the key "invitation".
 */
using NorneFen;
using NorneFen.Control;
using NorneFen.Model;
using NorneFen.UI;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgRanking : UIDialogBase
	{
		public Rank rank;

		private bool mInvitation;

		[DataObservable]
		public bool invitation
		{
			get
			{
				return mInvitation;
			}
			set
			{
				mInvitation = value;
				UpdateData("invitation", value);
			}
		}
	}
}
