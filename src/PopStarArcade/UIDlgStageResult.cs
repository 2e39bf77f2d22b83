/*
 * An end-of-stage result dialog that counts up its figures in stages: best pop, remaining cells
 * with the all-clear bonus, weather, mission, then total. ProcessResult, started from Start,
 * resets every label and waits initDelay. It then runs ProcessScoring coroutines in pairs, pausing
 * scoringTime + scoringDelay between stages. Skip during the animation stops all coroutines and
 * writes the final values directly, and a later Skip closes the dialog. mProcessingResult is the
 * shared flag that tells the two paths apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgStageResult : UIDialogBase
	{
		public UILocalizedLabel labelButton;

		public UISprite spriteSkip;

		public UISprite spriteNextStage;

		public UICellType bestCellType;

		public UILabel bestCount;

		public UILabel bestScore;

		public UILabel restCount;

		public UILabel restScore;

		public GameObject restPerfect;

		public UICellType weatherCellType;

		public UILabel weatherTime;

		public UILabel weatherScore;

		public UICellType missionCellType;

		public UILabel labelMissionCount;

		public UILabel labelMissionScore;

		public GameObject missionSuccess;

		public GameObject missionFailure;

		public UILabel totalScore;

		public float initDelay = 1f;

		public float scoringTime = 1f;

		public float scoringDelay = 0.5f;

		public Vector3 punchAmount = new Vector3(0.5f, 0.5f, 0f);

		public float punchDuration = 0.2f;

		public AudioClip audioOpen;

		public AudioClip audioStamp;

		public float audioStampDelay = 0.15f;

		/// <summary>
		/// This is true while the count-up runs, and Skip uses it to decide between finishing at
		/// once and closing.
		/// </summary>
		private bool mProcessingResult;

		[NonSerialized]
		public bool closing;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(ProcessResult());
		}

		private IEnumerator ProcessResult()
		{
			mProcessingResult = true;
			if (spriteSkip)
			{
				spriteSkip.gameObject.SetActive(true);
			}
			if (spriteNextStage)
			{
				spriteNextStage.gameObject.SetActive(false);
			}
			if (audioOpen)
			{
				SoundManager.instance.PlaySound(audioOpen, SoundType.FX);
			}
			if (labelButton)
			{
				labelButton.key = "Skip";
			}
			// Stamps stay hidden until their stage is reached.
			restPerfect.SetActive(false);
			missionSuccess.SetActive(false);
			missionFailure.SetActive(false);
			bestCellType.cellType = GameCellType.Star;
			bestCellType.starType = PSALogic.instance.maxPopStarType;
			bestCount.text = "0";
			bestScore.text = "0";
			restCount.text = "0";
			// The rest score starts at the all-clear bonus and counts toward
			// CalculateBonus(restCellCount).
			restScore.text = PSALogic.instance.allClearBonus.ToString("N0");
			weatherCellType.cellType = GameCellType.Weather;
			weatherCellType.weather = PSALogic.instance.stageWeather;
			weatherTime.text = "0";
			weatherScore.text = "0";
			MissionData mission = MissionManager.instance.stageMission;
			// The mission is validated before its first level's target and accomplished flag are
			// read; only the first level is used.
			mission.Validate();
			missionCellType.cellType = GameCellType.Star;
			missionCellType.starType = mission.cellSubType;
			labelMissionCount.text = mission.missionLevels[0].targetValue.ToString("N0");
			labelMissionScore.text = "0";
			totalScore.text = "0";
			yield return new WaitForSeconds(initDelay);
			// The count and score animate side by side over the same time. The wait lets both
			// finish and then pauses, so with the defaults the whole sequence lasts about 1 + 5 ×
			// 1.5 = 8.5 s.
			StartCoroutine(ProcessScoring(bestCount, 0, PSALogic.instance.maxPopCount, scoringTime, false));
			StartCoroutine(ProcessScoring(bestScore, 0, PSALogic.CalculateScore(PSALogic.instance.maxPopCount), scoringTime, true));
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			// The perfect stamp appears only when no cells remain.
			if (PSALogic.instance.restCellCount == 0)
			{
				if (audioStamp)
				{
					SoundManager.instance.PlaySound(audioStamp, SoundType.FX, 1f, 1f, false, audioStampDelay);
				}
				restPerfect.SetActive(true);
			}
			StartCoroutine(ProcessScoring(restCount, 0, PSALogic.instance.restCellCount, scoringTime, false));
			StartCoroutine(ProcessScoring(restScore, PSALogic.instance.allClearBonus, PSALogic.instance.CalculateBonus(PSALogic.instance.restCellCount), scoringTime, true));
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			StartCoroutine(ProcessScoring(weatherTime, 0, Mathf.RoundToInt(PSALogic.instance.weatherDuration), scoringTime, false));
			StartCoroutine(ProcessScoring(weatherScore, 0, GameFXManager.instance.weatherScore, scoringTime, true));
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			if (audioStamp)
			{
				SoundManager.instance.PlaySound(audioStamp, SoundType.FX, 1f, 1f, false, audioStampDelay);
			}
			if (mission.missionLevels[0].accomplished)
			{
				missionSuccess.SetActive(true);
			}
			else
			{
				missionFailure.SetActive(true);
			}
			// An unaccomplished mission counts from 0 to 0.
			StartCoroutine(ProcessScoring(labelMissionScore, 0, mission.missionLevels[0].accomplished ? mission.score : 0, scoringTime, true));
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			StartCoroutine(ProcessScoring(totalScore, 0, PSALogic.instance.gameFactors.stageScore, scoringTime, true));
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			if (labelButton)
			{
				labelButton.key = "NextStage";
			}
			if (spriteSkip)
			{
				spriteSkip.gameObject.SetActive(false);
			}
			if (spriteNextStage)
			{
				spriteNextStage.gameObject.SetActive(true);
			}
			// Clearing the flag here makes the next Skip close the dialog.
			mProcessingResult = false;
		}

		private IEnumerator ProcessScoring(UILabel label, int start, int end, float time, bool punch)
		{
			float elapsed = 0f;
			while (elapsed < time)
			{
				// The value is interpolated by elapsed time and rounded, so 0 to 1000 over 1 s
				// shows 250 at 0.25 s.
				label.text = Mathf.RoundToInt(Mathf.Lerp(start, end, elapsed / time)).ToString("N0");
				yield return null;
				elapsed += Time.deltaTime;
			}
			// The exact end value is written here because the loop exits before reaching it, and
			// because a time of 0 or less skips the loop entirely.
			label.text = end.ToString("N0");
			if (punch)
			{
				iTween.PunchScale(label.gameObject, punchAmount, punchDuration);
			}
		}

		protected override void OnDestroy()
		{
			// closing is set before the base teardown runs.
			closing = true;
			base.OnDestroy();
		}

		public void Save()
		{
			if (StageLogic.instance)
			{
				StageLogic.instance.OpenSaveDialog();
			}
		}

		public void Retry()
		{
			if (StageLogic.instance)
			{
				StageLogic.instance.OpenRetryDialog(false);
			}
		}

		public void Skip()
		{
			if (!mProcessingResult)
			{
				CloseDialog();
				return;
			}
			mProcessingResult = false;
			// This stops the main sequence and every running count-up, so no coroutine overwrites
			// the final values written below.
			StopAllCoroutines();
			bestCellType.cellType = GameCellType.Star;
			bestCellType.starType = PSALogic.instance.maxPopStarType;
			bestCount.text = PSALogic.instance.maxPopCount.ToString("N0");
			bestScore.text = PSALogic.CalculateScore(PSALogic.instance.maxPopCount).ToString("N0");
			if (PSALogic.instance.restCellCount == 0)
			{
				// iTweenDebut is switched off before activation here, whereas the animated path
				// activates the stamp with it left enabled.
				restPerfect.GetComponent<iTweenDebut>().enabled = false;
				restPerfect.SetActive(true);
			}
			restCount.text = PSALogic.instance.restCellCount.ToString("N0");
			restScore.text = PSALogic.instance.CalculateBonus(PSALogic.instance.restCellCount).ToString("N0");
			weatherCellType.cellType = GameCellType.Weather;
			weatherCellType.weather = PSALogic.instance.stageWeather;
			weatherTime.text = Mathf.RoundToInt(PSALogic.instance.weatherDuration).ToString("N0");
			weatherScore.text = GameFXManager.instance.weatherScore.ToString("N0");
			MissionData stageMission = MissionManager.instance.stageMission;
			stageMission.Validate();
			missionCellType.cellType = GameCellType.Star;
			missionCellType.starType = stageMission.cellSubType;
			labelMissionCount.text = stageMission.missionLevels[0].targetValue.ToString("N0");
			// The same rule as the animated path applies: without accomplishment the mission score
			// is 0.
			labelMissionScore.text = (stageMission.missionLevels[0].accomplished ? stageMission.score.ToString("N0") : 0.ToString("N0"));
			if (stageMission.missionLevels[0].accomplished)
			{
				missionSuccess.GetComponent<iTweenDebut>().enabled = false;
				missionSuccess.SetActive(true);
			}
			else
			{
				missionFailure.GetComponent<iTweenDebut>().enabled = false;
				missionFailure.SetActive(true);
			}
			totalScore.text = PSALogic.instance.gameFactors.stageScore.ToString("N0");
			if (labelButton)
			{
				labelButton.key = "NextStage";
			}
			if (spriteSkip)
			{
				spriteSkip.gameObject.SetActive(false);
			}
			if (spriteNextStage)
			{
				spriteNextStage.gameObject.SetActive(true);
			}
		}
	}
}
