/*
 * Holds a stage's scoring state and publishes each change through UpdateData for observers. It
 * keeps the confirmed score with its rate toward targetScore, and separately a predicted
 * finalScore with per-type totals. Reaching the target raises scoreGoaled and onScoreGoaled once,
 * until targetScore changes. StartStage sets the baseline that stageScore measures from.
 */
using UnityEngine;
using System;
using NorneFen;

namespace PopStarArcade
{
	public class PSAFactors : DataContainer
	{
		[DataObservable]
		public int targetScore
		{
			get{
				return mTargetScore;
			}

			set{
				if(mTargetScore == value) return;
				mTargetScore = value;
				// A new target re-arms the goal flag without re-checking it, so the flag stays
				// false until the next confirmed AddScore.
				mScoreGoaled = false;
				UpdateData("targetScore", value);
				UpdateData("scoreGoaled", scoreGoaled);
				UpdateData("scoreRate", scoreRate);
			}
		}
		
		[DataObservable]
		public int score
		{
			get{
				return mScore;
			}
		}
		
		[DataObservable]
		public float scoreRate
		{
			get{
				// Capped at 1, and 1 for a zero target; for example, score 150 with target 600
				// gives 0.25.
				return targetScore== 0 ? 1.0f : Mathf.Min((float)score / targetScore, 1.0f);
			}
		}

		[DataObservable]
		public int finalScore
		{
			get{
				return mPredictedScore;
			}
		}

		[DataObservable]
		public bool scoreGoaled
		{
			get{
				return mScoreGoaled;
			}
		}

		public int stageScore
		{
			get{
				// For example, a stage started at 1200 with a finalScore of 2000 gives 800.
				return finalScore - startScore;
			}
		}
		
		[System.NonSerialized]
		public int startScore;
		
		public EventDelegates0 onScoreGoaled = new EventDelegates0();
		
		int mTargetScore;
		int mScore;
		int mPredictedScore;
		bool mScoreGoaled;

		[System.NonSerialized]
		public int[] typedScores = new int[(int)PSAScoreType.Max];

		public void AddScore(int score, PSAScoreType scoreType)
		{
			AddScore(score, scoreType, false);
		}

		public void AddScore(int score, PSAScoreType scoreType, bool predicted)
		{
			// Predicted points go only to finalScore and the type totals, and never trigger the
			// goal check.
			if(predicted) {
				typedScores[(int)scoreType] += score;
				mPredictedScore += score;
				UpdateData("finalScore", finalScore);
			}

			else {
				mScore += score;
				UpdateData("score", mScore);
				UpdateData("scoreRate", scoreRate);
				CheckScore();
			}
		}

		public void SetScore(int score)
		{
			mPredictedScore = score;
			UpdateData("finalScore", finalScore);
			mScore = score;
			UpdateData("score", mScore);
			UpdateData("scoreRate", scoreRate);
		}

		public void CheckScore() 
		{
			// The flag makes this fire once; a score that climbs further past the target does not
			// raise the event again.
			if(!mScoreGoaled && mScore >= targetScore) {
				mScoreGoaled = true;
				UpdateData("scoreGoaled", scoreGoaled);
				if(onScoreGoaled != null)
					onScoreGoaled.Invoke();
			}
		}

		public void StartStage()
		{
			startScore = score;
			mPredictedScore = score;

			ClearTypedScores();
		}

		public void ClearTypedScores()
		{
			typedScores = new int[(int)PSAScoreType.Max];
		}
	}
}
