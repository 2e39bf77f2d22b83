using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;

namespace PopStarArcade
{
	/// <summary>
	/// The play scene's effects and the game events behind them. A popped weather cell brings rain
	/// or snow for a while: every weatherInterval a star on the board is hit, a weather token flies
	/// off it and a "+weatherPoint" label rises, whose points join the stage's weather score. The
	/// stage mission and the end bonus get score pop-ups that apply their points. After each pop
	/// the stage mission and the achievements are checked, and accomplished achievements are shown
	/// one by one. Reaching the target shows the stage clear once per stage; an all clear has its
	/// own show.
	/// </summary>
	public class GameFXManager : MonoBehaviour
	{
		public static GameFXManager instance
		{
			get { return mInstance; }
		}

		public UIPanel fxPanelCell;

		public PSAWeather rainToken;
		public PSAWeather snowToken;
		public UIWeatherScore weatherScoreTemplate;
		public float weatherInterval = 0.5f;
		public int weatherPoint = 10;

		/// <summary>
		/// Pop-up for the stage mission's and the end bonus's points.
		/// </summary>
		public GameCellScore scoreTemplate;

		public GameObject objectStageClear;
		public float stageClearDuration = 1.5f;

		public GameObject objectAllClear;
		public float allClearDuration = 2.0f;

		public UIAchievementAlert achievementAlert;

		/// <summary>
		/// Weather points of the current stage.
		/// </summary>
		[System.NonSerialized]
		public int weatherScore;

		public WeatherEffect weather
		{
			get { return mWeather; }
		}

		static GameFXManager mInstance;

		WeatherEffect mWeather = WeatherEffect.None;
		float mWeatherEnd;
		int mWeatherScores;
		Coroutine mWeatherProcess;
		bool mStageCleared;
		List<MissionData> mAchievements = new List<MissionData>();
		bool mShowingAchievements;

		void Awake()
		{
			mInstance = this;
		}

		void Start()
		{
			EventManagerBase<EventType> eventManager = ManagerBase<EventManagerBase<EventType>>.instance;
			eventManager.RegisterHandler(EventType.Stage_Intro, OnGameEvent);
			eventManager.RegisterHandler(EventType.Game_PopCells, OnGameEvent);
			eventManager.RegisterHandler(EventType.Mission_Accomplished, OnGameEvent);
			eventManager.RegisterHandler(EventType.Bonus_Score, OnGameEvent);
		}

		void OnDestroy()
		{
			mInstance = null;

			EventManagerBase<EventType> eventManager = ManagerBase<EventManagerBase<EventType>>.instance;
			if (eventManager)
			{
				eventManager.UnregisterHandler(EventType.Stage_Intro, OnGameEvent);
				eventManager.UnregisterHandler(EventType.Game_PopCells, OnGameEvent);
				eventManager.UnregisterHandler(EventType.Mission_Accomplished, OnGameEvent);
				eventManager.UnregisterHandler(EventType.Bonus_Score, OnGameEvent);
			}
		}

		void OnGameEvent(EventType eventType, object arg)
		{
			switch (eventType)
			{
			case EventType.Stage_Intro:
				// A new stage starts without weather, weather points or stage clear.
				if (mWeatherProcess != null)
				{
					StopCoroutine(mWeatherProcess);
					mWeatherProcess = null;
				}
				mWeather = WeatherEffect.None;
				weatherScore = 0;
				mStageCleared = false;
				break;
			case EventType.Game_PopCells:
				CheckPopMissions(arg as PSACellInfo);
				break;
			case EventType.Mission_Accomplished:
				// false only tells that a resumed stage's mission was met before.
				if ((bool)arg)
				{
					SpawnScore(PSALogic.instance.missionItem, MissionManager.instance.stageMission.score, PSAScoreType.Mission);
				}
				break;
			case EventType.Bonus_Score:
				SpawnScore(PSALogic.instance.labelBonus, (int)arg, PSAScoreType.ClearBonus);
				StartCoroutine(ProcessHideBonus());
				break;
			}
		}

		/// <summary>
		/// The stage mission is checked first, so its points count for the pop achievements.
		/// </summary>
		void CheckPopMissions(PSACellInfo lastCell)
		{
			MissionManager missionManager = MissionManager.instance;
			int popCount = PSALogic.instance.lastPopCount;
			List<MissionData> achievements = new List<MissionData>();

			if (missionManager.CheckStageMissionPopCount(lastCell.starType, popCount) || missionManager.CheckStageMissionClear())
			{
				missionManager.EndStageMission(achievements);
			}
			missionManager.EndPop(achievements, popCount);

			AddAchievement(achievements);
		}

		/// <summary>
		/// Points predicted already are applied once their pop-up has flown to the score.
		/// </summary>
		void SpawnScore(Component from, int score, PSAScoreType scoreType)
		{
			GameCellScore popup = ManagerBase<ObjectCacheManager>.instance.Instantiate<GameCellScore>(scoreTemplate);
			popup.scoreType = scoreType;
			popup.transform.position = from.transform.position;
			popup.gameObject.SetActive(true);
			popup.score = score;
		}

		/// <summary>
		/// The bonus panel hides itself once it has been shown for the logic's bonusDisplay.
		/// </summary>
		IEnumerator ProcessHideBonus()
		{
			PSALogic gameLogic = PSALogic.instance;

			yield return new WaitForSeconds(gameLogic.bonusDisplay);

			gameLogic.objectBonus.SetActive(false);
		}

		/// <summary>
		/// Starts the weather for duration seconds, or until StopWeather with loop. A weather
		/// already running is replaced.
		/// </summary>
		public void PlayWeather(WeatherEffect weather, float duration, bool loop)
		{
			if (mWeatherProcess != null)
			{
				StopCoroutine(mWeatherProcess);
			}

			mWeather = weather;
			mWeatherEnd = loop ? float.MaxValue : Time.time + duration;

			List<MissionData> achievements = new List<MissionData>();
			MissionManager.instance.StartWeather(achievements);
			AddAchievement(achievements);

			mWeatherProcess = StartCoroutine(ProcessWeather());
		}

		/// <summary>
		/// Ends the weather; weather becomes None once the points in flight have landed.
		/// </summary>
		public void StopWeather()
		{
			mWeatherEnd = Time.time;
		}

		IEnumerator ProcessWeather()
		{
			while (Time.time < mWeatherEnd)
			{
				HitWeather();

				float next = Time.time + weatherInterval;
				while (Time.time < next && Time.time < mWeatherEnd)
				{
					yield return null;
				}
			}

			while (mWeatherScores > 0 || UIWeatherScore.playingInstances > 0)
			{
				yield return null;
			}

			mWeather = WeatherEffect.None;
			mWeatherProcess = null;

			List<MissionData> achievements = new List<MissionData>();
			MissionManager.instance.StopWeather(achievements);
			AddAchievement(achievements);
		}

		/// <summary>
		/// The weather hits a random normal star: a token flies off it and its points rise.
		/// </summary>
		void HitWeather()
		{
			PSALogic gameLogic = PSALogic.instance;
			List<PSACellInfo> cells = new List<PSACellInfo>();

			for (int row = 0; row < gameLogic.gameGrid.rows; row++)
			{
				for (int col = 0; col < gameLogic.gameGrid.columns; col++)
				{
					PSACellInfo cellInfo = gameLogic.GetCellInfo(row, col);
					if (cellInfo != null && cellInfo.isStar && cellInfo.cellStatus == GameCellStatus.Normal && cellInfo.cell)
					{
						cells.Add(cellInfo);
					}
				}
			}

			if (cells.Count == 0)
			{
				return;
			}

			Vector3 position = cells[Random.Range(0, cells.Count)].cell.transform.position;

			PSAWeather token = mWeather == WeatherEffect.Snow ? snowToken : rainToken;
			PSAWeather drop = ManagerBase<ObjectCacheManager>.instance.Instantiate<PSAWeather>(token);
			drop.transform.position = position;
			drop.gameObject.SetActive(true);
			drop.Play();

			gameLogic.gameFactors.AddScore(weatherPoint, PSAScoreType.Weather, true);

			// The label adds its points to weatherScore when it lands.
			UIWeatherScore label = ManagerBase<ObjectCacheManager>.instance.Instantiate<UIWeatherScore>(weatherScoreTemplate);
			label.Play(position, weatherPoint);
			StartCoroutine(ProcessWeatherScore(weatherPoint, label.moveDuration));
		}

		IEnumerator ProcessWeatherScore(int score, float delay)
		{
			mWeatherScores++;

			yield return new WaitForSeconds(delay);

			PSALogic.instance.gameFactors.AddScore(score, PSAScoreType.Weather);
			mWeatherScores--;
		}

		public IEnumerator ProcessAllClear()
		{
			objectAllClear.SetActive(true);

			yield return new WaitForSeconds(allClearDuration);

			objectAllClear.SetActive(false);
		}

		/// <summary>
		/// Shows the stage clear once the score has reached the target, at most once per stage.
		/// During play (stageEnd false) the end of the game waits for the show.
		/// </summary>
		public IEnumerator ProcessClearStage(bool stageEnd)
		{
			PSALogic gameLogic = PSALogic.instance;
			if (mStageCleared || !gameLogic || !gameLogic.gameFactors.scoreGoaled)
			{
				yield break;
			}

			mStageCleared = true;
			if (!stageEnd)
			{
				gameLogic.waitGameEnd++;
			}

			objectStageClear.SetActive(true);

			yield return new WaitForSeconds(stageClearDuration);

			objectStageClear.SetActive(false);
			if (!stageEnd)
			{
				gameLogic.waitGameEnd--;
			}
		}

		/// <summary>
		/// Queues an alert for each achievement reported; the alerts show one after another, for
		/// those with a level just accomplished.
		/// </summary>
		public void AddAchievement(List<MissionData> achievements)
		{
			mAchievements.AddRange(achievements);

			if (!mShowingAchievements && mAchievements.Count > 0)
			{
				StartCoroutine(ProcessAchievements());
			}
		}

		IEnumerator ProcessAchievements()
		{
			mShowingAchievements = true;

			while (mAchievements.Count > 0)
			{
				MissionData achievement = mAchievements[0];
				mAchievements.RemoveAt(0);

				// A mission counted up short of its next level has no level to announce.
				if (achievement.missionLevels.Exists(level => level.justAccomplished))
				{
					UIAchievementAlert alert = NorneFen.Util.Generic.Instantiate<UIAchievementAlert>(achievementAlert, achievementAlert.transform.parent);
					alert.gameObject.SetActive(true);
					alert.achievement = achievement;

					yield return new WaitForSeconds(alert.duration + alert.hideDuration);

					Destroy(alert.gameObject);
				}
			}

			mShowingAchievements = false;
		}

		/// <summary>
		/// Cells were changed outside a pop (an item, a resume): a stage mission to clear cells of
		/// a colour may be met now.
		/// </summary>
		public void PostCellChanged()
		{
			List<MissionData> achievements = new List<MissionData>();

			if (MissionManager.instance.CheckStageMissionClear())
			{
				MissionManager.instance.EndStageMission(achievements);
			}

			AddAchievement(achievements);
		}
	}
}
