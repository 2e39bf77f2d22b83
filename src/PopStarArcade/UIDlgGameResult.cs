/*
 * Result dialog that fills its target, final and best score labels from the game logic and saved
 * stats when it starts, and offers a retry.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgGameResult : UIDialogBase
	{
		public UILabel targetScore;
		public UILabel gameScore;
		public UILabel highScore;

		protected override void Start()
		{
			base.Start();

			StartCoroutine(ProcessResult());
		}

		private IEnumerator ProcessResult()
		{
			// Each label is optional, and a missing one is skipped. "N0" adds group separators
			// with no decimals, such as 12345 as 12,345.
			if (targetScore)
			{
				targetScore.text = PSALogic.instance.gameFactors.targetScore.ToString("N0");
			}

			if (gameScore)
			{
				gameScore.text = PSALogic.instance.gameFactors.finalScore.ToString("N0");
			}

			if (highScore)
				highScore.text = ManagerBase<PSADataManager>.instance.gameData.stats.maxScore.ToString("N0");

			yield break;
		}

		public void Retry()
		{
			StageLogic.instance.OpenRetryDialog(true);
		}
	}
}
