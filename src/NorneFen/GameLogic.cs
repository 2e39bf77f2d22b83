using UnityEngine;
using System.Collections;
using NorneFen.Logic;

namespace NorneFen
{
	namespace GGame
	{
		/// <summary>
		/// Base of the logic that plays one stage on a grid: Intro, Init, Ready, Playing, Scoring,
		/// Checkout, then Success or Failure. Ready goes on to Playing by itself; Playing lasts until
		/// the game enters Scoring, and Checkout decides between Success and Failure. It runs as the
		/// sub-logic of a stage logic's status and stops when that logic leaves the status early.
		/// </summary>
		public class GameLogic : LogicStatusBase<GameLogicStatus>
		{
			public UIGrid gameGrid;

			/// <summary>
			/// The level being played, as the stage logic names it.
			/// </summary>
			[System.NonSerialized]
			public string level;

			/// <summary>
			/// True once the stage has entered Success, false after Failure or a new Intro.
			/// </summary>
			public bool gameSuccess
			{
				get { return mGameSuccess; }
			}

			bool mGameSuccess;
			LogicStatusBase mWatchedLogic;

			public override void OnEnterLogic()
			{
				mWatchedLogic = mParentLogic;
				if (mWatchedLogic)
					mWatchedLogic.onChangeStatusBase.Add(OnChangeParentStatus);

				base.OnEnterLogic();
			}

			protected override void OnEndLogic()
			{
				if (mWatchedLogic)
					mWatchedLogic.onChangeStatusBase.Remove(OnChangeParentStatus);
				mWatchedLogic = null;

				base.OnEndLogic();
			}

			/// <summary>
			/// The parent left the status this logic runs in before it ended (a give-up): stop here.
			/// </summary>
			void OnChangeParentStatus(LogicStatusBase parent)
			{
				mParentLogic = null;
				OnEndLogic();
				StopAllCoroutines();
			}

			protected virtual void OnEnterIntro()
			{
				mGameSuccess = false;
			}

			protected virtual IEnumerator ProcessIntro()
			{
				yield break;
			}

			protected virtual void OnEnterInit()
			{
			}

			protected virtual IEnumerator ProcessInit()
			{
				yield break;
			}

			protected virtual void OnEnterPlaying()
			{
			}

			/// <summary>
			/// Playing lasts until something enters Scoring.
			/// </summary>
			protected virtual IEnumerator ProcessPlaying()
			{
				while (true)
					yield return null;
			}

			protected virtual IEnumerator ProcessScoring()
			{
				yield break;
			}

			protected virtual IEnumerator ProcessCheckout()
			{
				yield break;
			}

			protected virtual void OnEnterSuccess()
			{
				mGameSuccess = true;
			}

			protected virtual IEnumerator ProcessSuccess()
			{
				yield break;
			}

			protected virtual void OnEnterFailure()
			{
				mGameSuccess = false;
			}
		}
	}
}
