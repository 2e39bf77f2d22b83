/*
 * A dialog that records which of five star types the player picked, or 0 on cancel. Each handler
 * sets starType before done, so a caller polling done reads a settled value, and nothing shown
 * here clears done again.
 */
using NorneFen;
using NorneFen.FX;
using NorneFen.Model;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgSelectPainter : UIDialogBase
	{
		private bool mDone;

		private int mStarType;

		public bool done
		{
			get
			{
				return mDone;
			}
		}

		public int starType
		{
			get
			{
				return mStarType;
			}
		}

		protected override void Start()
		{
			base.Start();
		}

		public void OnCanceled()
		{
			mStarType = 0;
			mDone = true;
		}

		public void OnStar1()
		{
			mStarType = 1;
			mDone = true;
		}

		public void OnStar2()
		{
			mStarType = 2;
			mDone = true;
		}

		public void OnStar3()
		{
			mStarType = 3;
			mDone = true;
		}

		public void OnStar4()
		{
			mStarType = 4;
			mDone = true;
		}

		public void OnStar5()
		{
			mStarType = 5;
			mDone = true;
		}
	}
}
