/*
 * Holds the data for missions and their levels, and a MissionManager that checks them. At Awake
 * every achievement is validated and sorted into per-trigger lists. Game code then calls EndPop,
 * EndStage, StartGame and the other trigger methods, and each runs CheckMission over one list,
 * collects the missions that advanced into the caller's list, and saves only when something
 * advanced. CheckMission walks a mission's levels, asks IsMissionSatisfied, and advances count and
 * accomCount while stamping the date, game, stage and action so that one event is not counted
 * twice. A separate per-stage mission is rolled by MakeStageMission and met through
 * CheckStageMissionPopCount or CheckStageMissionClear; meeting it adds score and throws
 * Mission_Accomplished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Network;

namespace PopStarArcade {
	/// <summary>
	/// Inputs for rolling the stage mission's pop target and for the score it pays, read by
	/// MissionData.score and AccomplishStageMission.
	/// </summary>
	[Serializable]
	public class StageMissionConfig {
		public int minPopCount = 5;
		public int maxPopCount = 10;
		public int popScoreFactor = 100;
		public int clearScore = 1000;
	}

	/// <summary>
	/// For Item rewards, rewardGuid selects the item template and rewardValue, truncated to int, is
	/// the item count paid for each unclaimed success.
	/// </summary>
	[Serializable]
	public class MissionReward {
		public MissionRewardType rewardType;
		[Item]
		public string rewardGuid;
		public float rewardValue = 0;
	}

	[Serializable]
	public class MissionLevelType {
		public string levelName;
		public string onSpriteName;
		public string offSpriteName;
		public GameFX receivableFX = new GameFX();
	}

	/// <summary>
	/// One tier of a mission, holding its target, how often it was met (accomCount) and paid out
	/// (rewardedCount), and stamps of its last success; mission must be linked by
	/// MissionData.Validate before IsMissionSatisfied runs.
	/// </summary>
	[Serializable]
	public class MissionLevel : IDataContainer {
		[NonSerialized]
		public MissionData mission = null;

		private DataManager.DataClass mDataClass;
		/// <summary>
		/// Fetched from DataManager on first read and cached; while no DataManager exists it stays
		/// null and is fetched again on the next read, and dataNames then throws a
		/// NullReferenceException.
		/// </summary>
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance) {
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				}
				return mDataClass;
			}
		}

		public string[] dataNames { get { return dataClass.dataNames; } }

		/// <summary>
		/// Each UpdateData overload forwards to DataManager with this level as the source, and does
		/// nothing when no DataManager exists.
		/// </summary>
		public void UpdateData() {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this);
			}
		}

		public void UpdateData(string dataName) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
			}
		}

		public void UpdateData(string dataName, object dataValue) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
			}
		}

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) {
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
			}
		}

		public string levelName = string.Empty;
		
		private MissionLevelType mLevelType = null;
		/// <summary>
		/// Resolved by name through MissionManager.instance and cached; a null result is looked up
		/// again on the next read.
		/// </summary>
		public MissionLevelType levelType {
			get {
				if (mLevelType == null) {
					mLevelType = MissionManager.instance.GetLevelType(levelName);
				}
				return mLevelType;
			}
		}

		private int mAccomCount = 0;
		[DataObservable]
		public int accomCount { 
			get { return mAccomCount; }
			set {
				// Writing the same value is ignored, so justAccomplished is raised only on a real
				// change, including a reset to 0.
				if(mAccomCount == value) {
					return;
				}
				mAccomCount = value;
				justAccomplished = true;
				UpdateData("accomCount", value);
			}
		}
		
		/// <summary>
		/// Hits toward targetCount that have not yet produced an accomCount increment; CheckMission
		/// carries the remainder here.
		/// </summary>
		[NonSerialized]
		public int count = 0;
		public int targetCount = 1;

		public bool accomplished { get { return accomCount > 0; } }
		/// <summary>
		/// A looping level can be met again after its first success; others only while accomCount
		/// is 0.
		/// </summary>
		public bool accomplishable { get { return accomCount == 0 || loop; } }
		public bool loop = false;

		/// <summary>
		/// Threshold whose meaning depends on missionType (pops, score or weather score); most
		/// checks compare against it truncated to int.
		/// </summary>
		public float targetValue = 0;

		/// <summary>
		/// Run length that the Cont* mission types need, counting the current stage plus logged
		/// earlier ones, or play dates.
		/// </summary>
		public int targetContCount = 1;

		public bool hideValue = false;

		/// <summary>
		/// Stamps of the last success, written by CheckMission and read by its same-day, same-game,
		/// same-stage and same-action guards.
		/// </summary>
		[NonSerialized]
		public DateTime accomDate = new DateTime();
		[NonSerialized]
		public int accomGame;
		[NonSerialized]
		public int accomStage;
		[NonSerialized]
		public int accomAction;

		[NonSerialized]
		[DataObservable]
		public bool justAccomplished = false;

		public MissionReward reward = new MissionReward();
		[NonSerialized]
		public int rewardedCount = 0;
		/// <summary>
		/// A level holds unclaimed rewards while it has been met more times than it has paid out.
		/// </summary>
		public bool receivable { get { return accomCount > rewardedCount; } }

		/// <summary>
		/// Tests this level against live game state for the mission's type. value is the pop count
		/// passed by EndPop and is 0 from every other trigger. A type without a case returns false.
		/// </summary>
		public bool IsMissionSatisfied(PSAGameData gameData, float value) {
			switch(mission.missionType) {
				case MissionType.ClearTypedCell:
					// Met once no cell of the mission's cellSubType is left on the grid.
					return PSALogic.instance.gameGrid.GetLeftCell(mission.cellSubType) == 0;
				case MissionType.AllClears:
					// Any nonzero current run of all-clears meets it, whatever targetValue is.
					return gameData.stats.contAllClears != 0;
				case MissionType.GameScore:
					// The target is truncated, so a targetValue of 1500.7 is compared as 1500.
					return PSALogic.instance.gameFactors.finalScore >= (int)targetValue;
				case MissionType.StageScore:
					return PSALogic.instance.gameFactors.stageScore >= (int)targetValue;
				case MissionType.WeatherScore:
					return GameFXManager.instance.weatherScore >= (int)targetValue;
				case MissionType.PopCount:
					return value >= targetValue;
				case MissionType.MissionClear:
					// Reads the manager's current stage mission rather than this mission, so it is
					// met once that stage mission's first level has been accomplished.
					return ManagerBase<MissionManager>.instance.stageMission.missionLevels[0].accomplished;
				case MissionType.ContAllClears:
					return gameData.stats.contAllClears >= targetContCount;
				case MissionType.ContStageScore:
					// Needs targetContCount logged stages, each at or above targetValue; e.g.
					// count 3, target 500 checks the last three stage scores.
					if(gameData.stageLogs.stageLogs.Count < targetContCount) {
						return false;
					}
					for(int i = 1 ; i <= targetContCount ; ++i) {
						// stageLogs is oldest first, so Count - i with i counting up from 1 walks
						// back from the newest entry.
						if(gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].score < (int)targetValue) {
							return false;
						}
					}
					return true;
				case MissionType.ContPopCount:
					if(value < (int)targetValue) {
						return false;
					}
					// The current stage is checked by value, so only targetContCount - 1 earlier
					// stages are read from the logs; e.g. count 3 reads the last two.
					if(gameData.stageLogs.stageLogs.Count < targetContCount - 1) {
						return false;
					}
					for(int i = 1 ; i <= targetContCount - 1 ; ++i) {
						if(gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].maxPops < (int)targetValue) {
							return false;
						}
					}
					return true;
				case MissionType.ContWeatherScore:
					if(GameFXManager.instance.weatherScore < (int)targetValue) {
						return false;
					}
					// The live weatherScore stands for the current stage, as with ContPopCount;
					// with targetContCount 1 no logs are read.
					if(gameData.stageLogs.stageLogs.Count < targetContCount - 1) {
						return false;
					}
					for(int i = 1 ; i <= targetContCount-1 ; ++i) {
						// Unlike the live check above, logged weather scores are compared with
						// targetValue without the int cast.
						if(gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].weatherScore < targetValue) {
							return false;
						}
					}
					return true;
				case MissionType.ContMissionClear:
					if(ManagerBase<MissionManager>.instance.stageMission.missionLevels[0].accomplished == false) {
						return false;
					}
					if(gameData.stageLogs.stageLogs.Count < targetContCount - 1) {
						return false;
					}
					for(int i = 1 ; i <= targetContCount-1 ; ++i) {
						// A logged missionScore of 0 marks a stage whose stage mission was not
						// cleared, as written by PSAStageLogs.EndStage, and breaks the run.
						if(gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].missionScore == 0) {
							return false;
						}
					}
					return true;
				case MissionType.AllClearPopCount:
					if(gameData.stats.contAllClears == 0) {
						return false;
					}
					// Uses PSALogic.lastPopCount rather than the value argument, so it can be met
					// from any trigger list.
					return PSALogic.instance.lastPopCount >= (int)targetValue;
				case MissionType.ExactTargetScore:
					// Met only when the final score lands exactly on the game's targetScore, not
					// above it.
					return PSALogic.instance.gameFactors.finalScore == PSALogic.instance.gameFactors.targetScore;
				case MissionType.ExactScore:
					return PSALogic.instance.gameFactors.finalScore == (int)targetValue;
				case MissionType.PlayGame:
					// Play missions never count with the Dummy client or while the clock reads
					// system time.
					return ManagerBase<NetworkManager>.instance.clientType != "Dummy" && Clock.isSystemTime == false;
				case MissionType.ContPlayGame:
					// contPlayDates must be at least targetContCount; for example, a target of 5
					// needs five or more counted play dates.
					return ManagerBase<NetworkManager>.instance.clientType != "Dummy" && Clock.isSystemTime == false && !(gameData.stats.contPlayDates < targetContCount);
			}
			return false;
		}
	}

	/// <summary>
	/// A mission whose levels CheckMission tries from first to last; Validate must run before any
	/// check so each level is linked back and the guard flags are set.
	/// </summary>
	[Serializable]
	public class MissionData {
		public string missionName = string.Empty;
		public string missionDesc = string.Empty;
		public MissionScope missionScope;
		public MissionType missionType = MissionType.PopCount;
		public List<MissionLevel> missionLevels = new List<MissionLevel>();
		public string valueFormat;

		/// <summary>
		/// Guard flags that Validate picks from missionType; CheckMission uses them to skip a level
		/// already met in the same day, stage, game or action.
		/// </summary>
		[NonSerialized]
		public bool checkDate = false;
		[NonSerialized]
		public bool checkStage = false;
		[NonSerialized]
		public bool checkGame = false;
		[NonSerialized]
		public bool checkAction = false;
		[NonSerialized]
		public bool checkMission = false;

		/// <summary>
		/// Star type used by ClearTypedCell and by the stage PopCount mission; MakeStageMission
		/// rolls it starting from 1.
		/// </summary>
		public int cellSubType = 0;

		/// <summary>
		/// Number of levels with unclaimed rewards; UpdateReceivableCount sums this over all
		/// achievements.
		/// </summary>
		public int receivableCount {
			get {
				int receivableCount = 0;
				foreach(MissionLevel missionLevel in missionLevels) {
					if(missionLevel.receivable) {
						++receivableCount;
					}
				}
				return receivableCount;
			}
		}

		public int score {
			get {
				// Only stage-scope missions give a score: PopCount pays targetValue times
				// popScoreFactor (7 pops × 100 = 700), ClearTypedCell pays clearScore.
				if(missionScope != MissionScope.Stage || missionLevels.Count == 0) {
					return 0;
				}
				if(missionType == MissionType.PopCount) {
					return (int)missionLevels[0].targetValue * ManagerBase<MissionManager>.instance.stageMissionConfig.popScoreFactor;
				}
				else if(missionType == MissionType.ClearTypedCell) {
					return ManagerBase<MissionManager>.instance.stageMissionConfig.clearScore;
				}
				return 0;
			}
		}

		public void Validate() {
			// Guarantees at least one level so code indexing missionLevels[0] does not fail, and
			// links every level back to this mission.
			if(missionLevels.Count == 0) {
				missionLevels.Add(new MissionLevel());
			}
			foreach(MissionLevel missionLevel in missionLevels) {
				missionLevel.mission = this;
			}

			// checkMission is not reset here, so once set it stays set on later calls.
			checkDate = false;
			checkGame = false;
			checkStage = false;
			checkAction = false;
			switch(missionType) {
			case MissionType.PlayGame:
			case MissionType.ContPlayGame:
				checkDate = true;
				break;
			// GameScore sits in both the pop and stage lists, but checkGame lets each of its
			// levels count at most once per game.
			case MissionType.GameScore:
			case MissionType.ExactScore:
				checkGame = true;
				break;
			// StageScore is likewise checked after pops and at stage end, but checkStage limits
			// each of its levels to one success per stage.
			case MissionType.StageScore:
			case MissionType.WeatherScore:
			case MissionType.ContStageScore:
			case MissionType.ContWeatherScore:
			case MissionType.ContAllClears:
			case MissionType.AllClearPopCount:
			case MissionType.ExactTargetScore:
			case MissionType.ClearTypedCell:
			case MissionType.AllClears:
				checkStage = true;
				break;
			case MissionType.MissionClear:
			case MissionType.ContMissionClear:
				checkMission = true;
				break;
			// Pop missions are guarded by stage and action count together, so a level can count
			// once per action within a stage.
			case MissionType.PopCount:
			case MissionType.ContPopCount:
				checkAction = true;
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Returns the first level with a matching name, or null when there is none.
		/// </summary>
		public MissionLevel GetLevel(string levelName) {
			foreach(MissionLevel missionLevel in missionLevels) {
				if(missionLevel.levelName == levelName) {
					return missionLevel;
				}
			}
			return null;
		}
	}

	public class MissionManager : ManagerBase<MissionManager> {
		/// <summary>
		/// Total of receivable levels across achievements, recomputed after each success or payout
		/// and pushed to observers; the stage mission is not included.
		/// </summary>
		[DataObservable]
		public int receivableCount = 0;

		public StageMissionConfig stageMissionConfig = new StageMissionConfig();
		
		/// <summary>
		/// The per-stage mission, kept apart from achievements; Awake sets its scope to Stage so
		/// that MissionData.score pays for it.
		/// </summary>
		[NonSerialized]
		public MissionData stageMission = new MissionData();
		public MissionLevelType[] levelTypes = new MissionLevelType[0];

		public bool stageMissionCleared { get { return stageMission.missionLevels.Count > 0 && stageMission.missionLevels[0].accomplished; } }
		
		public MissionData[] achievements = new MissionData[0];

		/// <summary>
		/// Achievements sorted by the moment they are checked: after each pop, at stage end, at
		/// game end, at weather start or stop, at stage-mission end, and at game start.
		/// </summary>
		private List<MissionData> mPopMissions = new List<MissionData>();
		private List<MissionData> mStageMissions = new List<MissionData>();
		private List<MissionData> mGameMissions = new List<MissionData>();
		private List<MissionData> mWeatherMissions = new List<MissionData>();
		private List<MissionData> mMissionMissions = new List<MissionData>();
		private List<MissionData> mPlayMissions = new List<MissionData>();

		public float missionFxDelay = 1f;

		/// <summary>
		/// Validate runs on each achievement before it is sorted, so level links and guard flags
		/// are ready before the first check.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			stageMission.missionScope = MissionScope.Stage;

			foreach(MissionData achievement in achievements) {
				achievement.Validate();

				switch(achievement.missionType) {
					case MissionType.PopCount:
					case MissionType.ContPopCount:
					case MissionType.ClearTypedCell:
						mPopMissions.Add(achievement);
						break;
					case MissionType.ContStageScore:
					case MissionType.ContAllClears:
					case MissionType.AllClearPopCount:
					case MissionType.ExactTargetScore:
					case MissionType.AllClears:
						mStageMissions.Add(achievement);
						break;
					case MissionType.ExactScore:
						mGameMissions.Add(achievement);
						break;
					case MissionType.WeatherScore:
					case MissionType.ContWeatherScore:
						mWeatherMissions.Add(achievement);
						break;
					case MissionType.MissionClear:
					case MissionType.ContMissionClear:
						mMissionMissions.Add(achievement);
						break;
					case MissionType.PlayGame:
					case MissionType.ContPlayGame:
						mPlayMissions.Add(achievement);
						break;
					// Score missions are checked both after each pop and at stage end.
					case MissionType.GameScore:
					case MissionType.StageScore:
						mPopMissions.Add(achievement);
						mStageMissions.Add(achievement);
						break;
					// A type without a case is logged and left out of every list, so it is never
					// checked.
					default:
						Debug.LogException(new NotImplementedException(
							string.Format("MissionManager.Awake() exception : not implemented '{0}' !!!", achievement.missionType.ToString())));
						break;
				}
			}
			
		}

		/// <summary>
		/// Linear search; the first level type with that name wins, and null is returned when none
		/// matches.
		/// </summary>
		public MissionLevelType GetLevelType(string levelName) {
			foreach(MissionLevelType levelType in levelTypes) {
				if(levelType.levelName == levelName) {
					return levelType;
				}
			}
			return null;
		}

		public void MakeStageMission() {
			stageMission.Validate();

			stageMission.missionType = MissionType.PopCount;
			// Range's upper bound is exclusive for ints, hence the + 1; cell types run
			// 1..maxStarTypes and pop targets minPopCount..maxPopCount inclusive.
			stageMission.cellSubType = UnityEngine.Random.Range(1, PSALogic.instance.maxStarTypes + 1);
			stageMission.missionLevels[0].targetValue = UnityEngine.Random.Range(stageMissionConfig.minPopCount, stageMissionConfig.maxPopCount + 1);
			// Setting 0 flips justAccomplished if the previous stage mission was met.
			stageMission.missionLevels[0].accomCount = 0;
		}

		/// <summary>
		/// Throws Mission_Accomplished with false when the stage mission is already met, whereas
		/// AccomplishStageMission throws it with true on a fresh success.
		/// </summary>
		public void SetupStageMission() {
			stageMission.Validate();

			if(stageMission.missionLevels[0].accomplished) {
				ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Mission_Accomplished, false);
				return;
			}
		}

		/// <summary>
		/// First achievement with that name, or null.
		/// </summary>
		public MissionData GetAchievement(string missionName) {
			foreach(MissionData achievement in achievements) {
				if(achievement.missionName == missionName) {
					return achievement;
				}
			}
			return null;
		}

		/// <summary>
		/// Each trigger checks one list, appends the missions that advanced to the caller's
		/// accomplished list, and saves only if at least one advanced; only EndPop passes a nonzero
		/// value. StartWeather and StopWeather check the same list.
		/// </summary>
		public bool StartWeather(List<MissionData> accomplished) {
			if(!CheckMissions(mWeatherMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool StopWeather(List<MissionData> accomplished) {
			if(!CheckMissions(mWeatherMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool EndPop(List<MissionData> accomplished, int popCount) {
			if(!CheckMissions(mPopMissions, PSADataManager.instance.gameData, popCount, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool EndStageMission(List<MissionData> accomplished) {
			if(!CheckMissions(mMissionMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool EndStage(List<MissionData> accomplished) {
			if(!CheckMissions(mStageMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool StartGame(List<MissionData> accomplished) {
			if(!CheckMissions(mPlayMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		public bool EndGame(List<MissionData> accomplished) {
			if(!CheckMissions(mGameMissions, PSADataManager.instance.gameData, 0f, accomplished)) {
				return false;
			}
			SaveAchievements();
			return true;
		}

		/// <summary>
		/// Pays any unclaimed successes of one level, then recomputes the receivable total and
		/// saves, so the reward cannot be claimed twice for the same accomCount.
		/// </summary>
		public void RewardAchievement(MissionLevel achievementLevel) {
			switch(achievementLevel.reward.rewardType) {
				case MissionRewardType.Item:
					if(!string.IsNullOrEmpty(achievementLevel.reward.rewardGuid)) {
						ItemTemplate item = ItemManager.instance.GetTemplateByGuid(achievementLevel.reward.rewardGuid) as ItemTemplate;
						// Pays for every unclaimed success at once: 3 successes with 1 already
						// paid and rewardValue 50 adds 100.
						int addCount = (achievementLevel.accomCount - achievementLevel.rewardedCount) * (int)achievementLevel.reward.rewardValue;
						ItemManager.instance.AddItem(item, addCount);
						
						// Logs the amount granted together with the item's new total, which is
						// read after AddItem.
						NetworkManager.instance.UploadLogCount(item.itemName, "Achievement", achievementLevel.mission.missionName + "." + achievementLevel.levelName, 
								addCount, ItemManager.instance.GetItem(item.guid).itemCount);
						
						AlvaraHelper.TD_RewardCoins(achievementLevel.mission.missionName, achievementLevel.reward.rewardValue);
					}
					break;
				case MissionRewardType.Value:
					break;
				default:
					break;
			}

			// Marked paid even for reward types that grant nothing, so they stop showing as
			// receivable.
			achievementLevel.rewardedCount = achievementLevel.accomCount;
			UpdateReceivableCount();
			SaveAchievements();
		}

		/// <summary>
		/// Rebuilt from zero on each call rather than adjusted, so it reflects every level's
		/// current accomCount and rewardedCount.
		/// </summary>
		public void UpdateReceivableCount() {
			receivableCount = 0;
			foreach(MissionData achievement in achievements) {
				receivableCount += achievement.receivableCount;
			}
			UpdateData("receivableCount", receivableCount);
		}

		public void SaveAchievements () {
			PSADataManager.instance.gameData.SaveAchievements();
		}

		/// <summary>
		/// Checks every mission even after one succeeds, so one event can advance several; the list
		/// order sets the order in accomplished.
		/// </summary>
		private bool CheckMissions(List<MissionData> missions, PSAGameData gameData, float value, List<MissionData> accomplished) {
			bool accomplishedMission = false;
			foreach(MissionData missionData in missions) {
				if(CheckMission(missionData, gameData, value)) {
					accomplishedMission = true;
					accomplished.Add(missionData);
				}
			}
			return accomplishedMission;
		}

		/// <summary>
		/// The game, stage and action numbers are read once, so every level met in this pass gets
		/// the same stamps.
		/// </summary>
		private bool CheckMission(MissionData mission, PSAGameData gameData, float value) {
			int gameSeq = PSADataManager.instance.gameData.gameSeq;
			int stageSeq = PSADataManager.instance.gameData.stageSeq;
			int actionCount = PSALogic.instance.gameActions.Count;

			MissionLevel accomLevel = null;
			// Levels are tried in order and the loop stops at the first one not satisfied, so
			// higher levels are reached only after lower ones pass in the same check.
			foreach(MissionLevel missionLevel in mission.missionLevels) {
				if(missionLevel.accomplishable == false) {
					continue;
				}
				// Each guard skips a level already met in the same day, stage, game or action, so
				// one event cannot count twice; date missions are also skipped while the clock
				// reads system time.
				if(mission.checkDate && (Clock.isSystemTime || missionLevel.accomDate.Date == Clock.Now.Date)) {
					continue;
				}
				if(mission.checkStage && missionLevel.accomStage == stageSeq) {
					continue;
				}
				if(mission.checkGame && missionLevel.accomGame == gameSeq) {
					continue;
				}
				if(mission.checkAction && missionLevel.accomStage == stageSeq && missionLevel.accomAction == actionCount) {
					continue;
				}

				if(missionLevel.IsMissionSatisfied(gameData, value)) {
					++missionLevel.count;
					// count carries the excess over targetCount; e.g. targetCount 3 needs three
					// hits for one accomCount, leaving 0.
					if(missionLevel.count >= missionLevel.targetCount) {
						missionLevel.count -= missionLevel.targetCount;
						++missionLevel.accomCount;
					}

					// Any satisfied level marks the mission as advanced, even when count has not
					// yet reached targetCount, so the mission is still reported and saved.
					accomLevel = missionLevel;
					missionLevel.accomDate = Clock.Now;
					missionLevel.accomGame = gameSeq;
					missionLevel.accomStage = stageSeq;
					missionLevel.accomAction = actionCount;
				}
				else {
					break;
				}
			}

			if(accomLevel == null) {
				return false;
			}
			UpdateReceivableCount();
			return true;
		}

		/// <summary>
		/// Met by one pop of at least targetValue stars of the rolled type; for example, a target
		/// of 7 of type 3 needs a single pop of 7 or more type-3 stars. Refused once level 0 is no
		/// longer accomplishable.
		/// </summary>
		public bool CheckStageMissionPopCount(int cellSubType, int popCount) {
			if(stageMission.missionLevels.Count == 0 || stageMission.missionLevels[0].accomplishable == false) {
				return false;
			}

			if(stageMission.missionType == MissionType.PopCount && stageMission.cellSubType == cellSubType &&
				popCount >= (int)stageMission.missionLevels[0].targetValue) {
				AccomplishStageMission(stageMission);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Met when no star of the rolled type remains on the grid; refused under the same
		/// accomplishable rule as the pop check.
		/// </summary>
		public bool CheckStageMissionClear() {
			if(stageMission.missionLevels.Count == 0 || stageMission.missionLevels[0].accomplishable == false) {
				return false;
			}

			PSAGrid gameGrid = PSALogic.instance.gameGrid;
			if(stageMission.missionType == MissionType.ClearTypedCell && gameGrid.GetLeftCell(stageMission.cellSubType) == 0) {
				AccomplishStageMission(stageMission);
				return true;
			}
			
			return false;
		}

		public void AccomplishStageMission(MissionData mission) {
			Debug.Log(string.Format("MissionManager.AccomplishStageMission() info : mission ({0})", mission.missionType.ToString()));

			PSAFactors gameFactors = PSALogic.instance.gameFactors;
			mission.Validate();
			// Validate first so level 0 exists; the score then added matches MissionData.score for
			// the same mission.
			mission.missionLevels[0].accomCount++;
			if(mission.missionType == MissionType.ClearTypedCell) {
				gameFactors.AddScore(stageMissionConfig.clearScore, PSAScoreType.Mission, true);
			}
			else if(mission.missionType == MissionType.PopCount) {
				gameFactors.AddScore((int)(mission.missionLevels[0].targetValue * stageMissionConfig.popScoreFactor), PSAScoreType.Mission, true);
			}
			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Mission_Accomplished, true);
		}
	}

	/// <summary>
	/// Holds the game, play and save data that other classes read through instance; all three start
	/// null until assigned.
	/// </summary>
	public class PSADataManager : ManagerBase<PSADataManager> {
		public PSAGameData gameData = null;
		public PSAPlayData playData = null;
		public PSASaveData saveData = null;
	}
}
