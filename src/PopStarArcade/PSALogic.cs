/*
 * Runs one stage of a same-colour star-popping puzzle on top of the base game logic's status
 * sequence: intro, init, playing, scoring, checkout, then success or failure. A touch reaches
 * OnPressCell, which either cycles the colour of a weather or letter cell, selects the connected
 * same-type group found by the GetNeighborCells flood fill, or, if the cell is already selected,
 * starts ProcessPopCells. Each pop records an undoable GameActionPop, drops the cells above into
 * the gaps, pushes emptied columns to the right, scores the cells one by one and may start a
 * weather effect. Popping and undo coroutines only raise flags such as mCheckGameEnd and
 * mNeedSave. ProcessPlaying polls these flags each frame to run CheckGameEnd, save the play data
 * and move on to scoring once the board is idle.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace PopStarArcade
{
	// ゲームのロジックとか進行とか

	public class PSALogic : NorneFen.GGame.GameLogic {
		public PSAFactors	gameFactors;
		public PSASerializer gameSerializer;

		/// <summary>
		/// PlayRandomBGM picks from these clips. An empty array leaves the current music untouched,
		/// and OnEnterFailure then also skips stopping it.
		/// </summary>
		public AudioClip[]		bgmClips = new AudioClip[0];
		public float bgmVolume = 0.5f;

		/// <summary>
		/// Passed as the upper bound to SetRandomCellTypes when a stage starts. OnPressCell also
		/// uses it to skip starTypeOrder entries above it.
		/// </summary>
		[NorneFen.DataSerializable()]
		public int maxStarTypes = 5;

		/// <summary>
		/// Passed to gameGrid.SetWeatherCell, but only for a new stage with no cellInfoValues
		/// layout.
		/// </summary>
		[NorneFen.DataSerializable()]
		public int weatherCell = 1;

		[NorneFen.DataSerializable()]
		public float letterCellRate = 0.01f;

		/// <summary>
		/// Star type of the group that set maxPopCount; both are updated together in
		/// ProcessPopCells.
		/// </summary>
		[NonSerialized]
		public int	maxPopStarType;

		/// <summary>
		/// Reset to 0 in OnEnterIntro; raised whenever a pop's selection list is larger.
		/// </summary>
		[NonSerialized]
		public int	maxPopCount;

		/// <summary>
		/// Size of the selection list of the latest pop, so a single-cell pop gives 1.
		/// </summary>
		[NonSerialized]
		public int	lastPopCount;

		/// <summary>
		/// Number of Normal cells of type Star, recounted in OnEnterInit and CheckGameEnd; zero
		/// there means an all clear.
		/// </summary>
		[NonSerialized]
		public int	restCellCount;

		/// <summary>
		/// Letter cells are matched against this string by mGameData.OpenLetter. Index i pairs with
		/// spriteLettersOpened[i], and UpdateLetters walks only the shorter of the two.
		/// </summary>
		public string letters = "POPSTAR";

		public UISprite[] spriteLettersOpened = new UISprite[0];

		public UIMissionItem	missionItem;

		public UIDlgLevelInfo	levelInfoDialog;

		public UILabel	labelSelection;

		public GameCellScore	popScoreFX;

		public float levelInfoDelay = 0.6f;

		public float levelInfoCloseDelay = 0.25f;

		public float selectionDelay = 2.0f;

		public GameObject objectScore;
		public GameObject[] objectMission = new GameObject[0];

		public GameObject	objectBonus;

		public UILabel		labelBonus;

		/// <summary>
		/// Cycle order used when a weather or letter cell is tapped. Entries above maxStarTypes are
		/// skipped, so at least one entry must be at or below it for the loop in OnPressCell to
		/// stop.
		/// </summary>
		public int[] starTypeOrder = new int[] { 4, 5, 2, 1, 3 };

		/// <summary>
		/// Used with bonusPenalty when the stage ends without an all clear. The bonus is max(0,
		/// maxBonus - rest * bonusPenalty): with 2000 and 200, three cells left give 1400, and ten
		/// or more give 0.
		/// </summary>
		public int maxBonus = 2000;

		public int allClearBonus = 2500;

		public int bonusPenalty = 200;

		public float bonusDelay = 0.3f;

		public float bonusDisplay = 1.5f;

		/// <summary>
		/// Pop size is mapped linearly onto weatherTimeRange. With both ranges at (2, 30), popping
		/// 16 cells gives t = (16 - 2) / 28 = 0.5, so 16 seconds. Mathf.Lerp clamps t, so 1 cell
		/// gives 2 seconds and 40 cells give 30.
		/// </summary>
		public Vector2 weatherCellRange = new Vector2(2f, 30f);

		public Vector2 weatherTimeRange = new Vector2(2f, 30f);

		public float endFlashDuration = 1.2f;
		public float endFlashLoopTime = 0.1f;

		/// <summary>
		/// A pop of cellCount cells makes cellCount - letterPopStart rolls, each succeeding with
		/// letterRate probability. With 5 and 0.25, an 8-cell pop rolls three times, and each
		/// success becomes one letter cell.
		/// </summary>
		public int letterPopStart = 5;
		public float letterRate = 0.25f;

		/// <summary>
		/// The first 16 cells of a pop wait a flat 0.1 s between them. After that the wait is
		/// clamp(cellDestroyDelay + cellDestroyDelayDelta * (popped - 16), range): 17 popped gives
		/// 0.13 s, and 20 popped gives 0.22, clamped to 0.20.
		/// </summary>
		public float cellDestroyDelay = 0.1f;
		public float cellDestroyDelayDelta = 0.03f;
		public Vector2 cellDestroyDelayRange = new Vector2(0.12f, 0.20f);
		public float weatherAffectTime = 0.05f;

		public PSACellIntroSettings cellIntroSetting = new PSACellIntroSettings();

		public HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> weatherCells = new HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();
		/// <summary>
		/// Scratch set that CheckGameEnd clears and refills for each group it floods.
		/// </summary>
		public HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> hintCells = new HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();

		/// <summary>
		/// Undo stack. AddGameAction appends and ProcessUndoActions removes from the end; an
		/// action's index + 1 is the actionSeq handed to AddGameActionLetter.
		/// </summary>
		protected List<GameAction> mGameActions = new List<GameAction>();

		public AudioClip	audioSelect;
		public AudioClip	audioNoSelect;
		public AudioClip	audioUndo;
		public AudioClip	audioStage;
		public AudioClip	audioScore;
		public AudioClip	audioMission;
		public AudioClip	audioCellIntro;

		public AudioClip[]	audioGameOver = new AudioClip[0];

		/// <summary>
		/// OnPressCell runs these handlers in order; the first one that sets open to false cancels
		/// the press.
		/// </summary>
		public List<OnPreOpenCell> onPreOpenCell = new List<OnPreOpenCell>();

		/// <summary>
		/// When non-empty on a new stage, this is parsed as the board layout instead of a random
		/// one. OnEnterInit empties it afterwards, so it applies to one stage only.
		/// </summary>
		[Multiline()]
		public string cellInfoValues;

		public bool debug = false;

		protected float	mActionTime;

		/// <summary>
		/// -1 means no clip is chosen. OnEnterFailure resets it so the next PlayRandomBGM may
		/// choose any clip.
		/// </summary>
		private int mCurrentBgm = -1;

		public static PSALogic instance {
			get { return mInstance; }
		}

		public PSAGrid gameGrid {
			get { return base.gameGrid as PSAGrid; }
		}

		public List<GameAction> gameActions {
			get { return mGameActions; }
		}

		public bool checkGameEnd {
			get { return mCheckGameEnd; }
			set { mCheckGameEnd = value; }
		}

		public int poppingId {
			get { return mPoppingId; }
		}

		/// <summary>
		/// ProcessPopCells changes mPopping directly. Only assignments through this setter run
		/// CheckShiftLeft, and only when the count reaches 0 while no grid cells are dirty.
		/// </summary>
		public int popping {
			get { return mPopping; }
			set {
				mPopping = value;
				if (mPopping == 0 && this.gameGrid.dirtyCells == 0) {
					// 마지막으로 팝업이 머무르는 시점
					this.gameGrid.CheckShiftLeft();
				}
			}
		}

		public bool isPopping {
			get {
				return mPopping != 0;
			}
		}

		[NonSerialized]
		public WeatherEffect	stageWeather;

		[NonSerialized]
		public float weatherDuration;

		public bool canUndo {
			get {
				return mGameActions.Count > 0;
			}
		}

		public bool undoing {
			get { return mUndoing; }
		}

		/// <summary>
		/// For a group the score is n² * 5, so three cells give 45, and a lone cell gives 0. With
		/// onlyOneCell it returns the share of the n-th cell, (n² - (n-1)²) * 5 = (2n - 1) * 5, so
		/// cells 1, 2 and 3 give 5, 15 and 25, which add up to the same 45.
		/// </summary>
		public static int CalculateScore(int popCellCount, bool onlyOneCell = false) {
			if (popCellCount == 1 && !onlyOneCell) {
				return 0;
			} else if (!onlyOneCell) {
				return (int)(Mathf.Pow(popCellCount, 2) * 5);
			}

			return ((int)(Mathf.Pow(popCellCount, 2)) - (int)(Mathf.Pow(popCellCount - 1, 2))) * 5;
		}

		/// <summary>
		/// Same formula as the per-cell count-down in ProcessScoring, with allClearBonus when no
		/// star is left.
		/// </summary>
		public int CalculateBonus(int restCellCount) {
			if (restCellCount == 0) {
				return allClearBonus;
			}

			return Mathf.Max(0, maxBonus - restCellCount * bonusPenalty);
		}

		#region implmentation : GameLogicBase

		/// <summary>
		/// Publishes the static instance and caches the three data objects from PSADataManager,
		/// which the rest of this class uses without null checks.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			mInstance = this;

			mGameData = NorneFen.ManagerBase<PSADataManager>.instance.gameData;
			mPlayData = NorneFen.ManagerBase<PSADataManager>.instance.playData;
			mSaveData = NorneFen.ManagerBase<PSADataManager>.instance.saveData;

			ShowStageMission(false);
		}

		/// <summary>
		/// OnScoreGoal is registered here and removed in OnDestroy. The cell template must be a
		/// PSACell, because its landing clip is read without a check. Cell movement is simulated
		/// once for the grid's item height, before any pop needs it.
		/// </summary>
		protected override void Start() {
			base.Start();

			if (gameFactors) {
				gameFactors.onScoreGoaled.Add(OnScoreGoal);
			}

			var cell = gameGrid.itemTemplate as PSACell;
			NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.SetMinInterval(cell.audioLanding, 0.05f);

			if (labelSelection) {
				labelSelection.gameObject.SetActive(false);
			}

			foreach (var letter in spriteLettersOpened) {
				letter.gameObject.SetActive(false);
			}

			// 유닛 크기와 각 셀의 이동 속도에 대해 시뮬레이션 계산을 한 번 해놓는다
			GameActionPop.SimulateCellMovement(new PSACellInfo.Settings(), gameGrid.itemSize.y);

			if (objectBonus) {
				objectBonus.SetActive(false);
			}

			UpdateLetters();
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			mInstance = null;

			if (gameFactors) {
				gameFactors.onScoreGoaled.Remove(OnScoreGoal);
			}
		}

		/// <summary>
		/// Saves progress only when the game quits in the middle of play.
		/// </summary>
		protected virtual void OnApplicationQuit() {
			if (this.status == NorneFen.GGame.GameLogicStatus.Playing) {
				mPlayData.SaveData(false);
			}
		}

		/// <summary>
		/// Runs before each stage intro. The undo stack and pop record are reset, and star types
		/// are chosen before any layout is built. A resumed game loads play data here with false
		/// and again in OnEnterInit with true. The base intro is entered last, after the mission
		/// panel is set.
		/// </summary>
		protected override void OnEnterIntro() {
			PlayRandomBGM();

			ClearGameAction();

			gameFactors.StartStage();

			maxPopCount = 0;

			stageWeather = WeatherEffect.None;
			weatherDuration = 0f;

			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Intro, null);

			// 스타 셀 타입 설정
			// 셀 배치에 앞서서 미리 설정해 둔다
			gameGrid.cellManager.SetRandomCellTypes(GameCellType.Star, 1, maxStarTypes);

			ShowStageMission(false);

			if (NorneFen.ManagerBase<GameManager>.instance.resumeGame) {
				NorneFen.ManagerBase<PSADataManager>.instance.playData.LoadData(false);

				NorneFen.ManagerBase<MissionManager>.instance.SetupStageMission();
			} else {
				NorneFen.ManagerBase<MissionManager>.instance.MakeStageMission();
			}

			missionItem.mission = NorneFen.ManagerBase<MissionManager>.instance.stageMission;
			ShowStageMission(true);

			base.OnEnterIntro();
		}

		/// <summary>
		/// Plays the level dialog: stage sound, a wait, score punch, a wait, then one punch and
		/// wait per mission object, then the close delay. With levelInfoDelay 0.6, two missions and
		/// 0.25, this takes 0.6 * 4 + 0.25 = 2.65 seconds before the base intro runs.
		/// </summary>
		protected override IEnumerator ProcessIntro() {
			if (levelInfoDialog) {
				var dialog = NorneFen.Util.Generic.Instantiate<UIDlgLevelInfo>(levelInfoDialog);
				dialog.gameObject.SetActive(true);

				if (audioStage) {
					NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioStage, NorneFen.FX.SoundType.FX);
				}

				yield return new WaitForSeconds(levelInfoDelay);

				if (audioScore) {
					NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioScore, NorneFen.FX.SoundType.FX);
				}

				iTween.PunchScale(objectScore, new Vector3(0.3f, 0.3f, 0), 0.75f);
				var colorScore = objectScore.GetComponent<TweenColor>();
				if (colorScore) {
					colorScore.enabled = true;
				}

				yield return new WaitForSeconds(levelInfoDelay);

				if (colorScore) {
					colorScore.value = Color.white;
					colorScore.enabled = false;
				}

				foreach (var go in objectMission) {
					if (audioMission) {
						NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioMission, NorneFen.FX.SoundType.FX);
					}

					iTween.PunchScale(go, new Vector3(0.3f, 0.3f, 0), 0.75f);
					var colorMission = go.GetComponent<TweenColor>();
					if (colorMission) {
						colorMission.enabled = true;
					}

					yield return new WaitForSeconds(levelInfoDelay);

					if (colorMission) {
						colorMission.value = Color.white;
						colorMission.enabled = false;
					}
				}

				yield return new WaitForSeconds(levelInfoCloseDelay);

				dialog.CloseDialog();
			}

			if (NorneFen.ManagerBase<GameManager>.instance.resumeGame) {
				// 재개일 때는 진행 상황을 정리하기 위해서 score 체크를 좀 해준다
				gameFactors.CheckScore();

				GameFXManager.instance.PostCellChanged();
			}

			// Steps through the base enumerator by hand so the base intro runs inside this same
			// coroutine, after the dialog.
			var baseEnum = base.ProcessIntro();
			while (baseEnum.MoveNext()) {
				yield return baseEnum.Current;
			}
		}

		public void StartGame() {
			
		}

		/// <summary>
		/// A resumed game restores the board. Otherwise the stage comes from cellInfoValues or from
		/// a random layout with weather and letter cells. restCellCount is taken only after the
		/// board exists. resumeGame is cleared so later stages are always generated fresh.
		/// </summary>
		protected override void OnEnterInit() {
			base.OnEnterInit();

			mPoppingId = 0;

			if (NorneFen.ManagerBase<GameManager>.instance.resumeGame) {
				mPlayData.LoadData(true);
			} else {
				// 스테이지 데이터 생성
				mGameData.NewStage();

				if (!string.IsNullOrEmpty(cellInfoValues)) {
					mPlayData.ParseCellString(cellInfoValues);
				} else {
					gameGrid.RefreshPositions(false);

					stageWeather = gameGrid.SetWeatherCell(weatherCell);
					gameGrid.SetLetterCell(letterCellRate);
				}
			}

			restCellCount = gameGrid.CellCount(GameCellStatus.Normal, GameCellType.Star);

			NorneFen.ManagerBase<GameManager>.instance.resumeGame = false;
			cellInfoValues = string.Empty;

			if (audioCellIntro) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioCellIntro, NorneFen.FX.SoundType.FX);
			}

			gameGrid.PlayCellIntro();

			ShowStageMission(true);
		}

		/// <summary>
		/// After the base init, waits one extra frame and then until no cell is dirty, so the first
		/// save records the settled board.
		/// </summary>
		protected override IEnumerator ProcessInit() {
			var baseIter = base.ProcessInit();
			while (baseIter.MoveNext()) {
				yield return baseIter.Current;
			}

			// 칸이 움직이는데 화면 갱신이 안되는 문제가 있다
			// 한번 처리를 해준다
			yield return null;

			while (gameGrid.dirtyCells != 0) {
				yield return null;
			}

			mPlayData.SaveData(true);
		}

		/// <summary>
		/// mCheckGameEnd starts true, so a board with no legal move, such as a resumed one, ends at
		/// once. Item input blocking is reset to 0 here.
		/// </summary>
		protected override void OnEnterPlaying() {
			base.OnEnterPlaying();

			mCheckGameEnd = true;
			mGameEnded = false;
			mWaitingForWeather = false;

			ItemManager.instance.ignoreCountItemInput = 0;
		}

		/// <summary>
		/// Polls every frame instead of reacting to events. Nothing happens while the grid is busy
		/// or a pop is updating the display, so the end check and the save only ever see a settled
		/// board.
		/// </summary>
		protected override IEnumerator ProcessPlaying() {
			while (true) {
				if (this.gameGrid.isBusy || mProcessingDisplay) {
					yield return null;
					continue;
				}

				// 종료조건 체크 :
				// 1. 팝업으로 모두 없어진 경우
				// 2. Score에 도달한 경우
				// 둘 다 체크해야 함
				if (mGameEnded || mCheckGameEnd) {
					mCheckGameEnd = false;

					// mGameEnded stays true once set, so later frames skip CheckGameEnd and only
					// wait for the conditions below.
					if (mGameEnded || CheckGameEnd()) {
						mGameEnded = true;

						// The end flash and the item-input block are applied once per stage;
						// ProcessScoring clears mFlashingCells.
						if (!mFlashingCells) {
							mFlashingCells = true;

							ItemManager.instance.ignoreCountItemInput++;

							FlashCells(new Color(1, 1, 1, 0), endFlashLoopTime, 0f);
						}

						// Scoring starts only when nothing is holding waitGameEnd and no weather
						// is active. The board is saved first, and any pause of the grid is waited
						// out.
						if (waitGameEnd == 0 && GameFXManager.instance.weather == WeatherEffect.None) {
							mPlayData.SaveData(true);

							while (this.gameGrid && this.gameGrid.paused) {
								yield return null;
							}

							EnterStatus(NorneFen.GGame.GameLogicStatus.Scoring);
							break;
						} else if (!mWaitingForWeather && GameFXManager.instance.weather != WeatherEffect.None) {
							mWaitingForWeather = true;
							GameFXManager.instance.StopWeather();

							yield return null;

							continue;
						}
					}
				}

				// 팝업에 대한 조건에 체크를 하고나서 저장을 함
				if (mNeedSave) {
					// Raised by ProcessPopCells; saving happens after the end check of the same
					// frame.
					mNeedSave = false;
					mPlayData.SaveData(true);

					yield return null;

					continue;
				}

				yield return null;
			}
		}

		/// <summary>
		/// In an all clear the remaining Normal star cells can only be letter or weather cells.
		/// They turn into Bonus, letters are opened, and the fixed allClearBonus is paid. Otherwise
		/// each remaining cell lowers the bonus by bonusPenalty while its count-down is shown.
		/// </summary>
		protected override IEnumerator ProcessScoring() {
			int bonus = maxBonus;

			int cellCount = 0;

			if (mAllClear) {
				yield return new WaitForSeconds(endFlashDuration);

				mFlashingCells = false;

				for (int row = 0; row < gameGrid.rows; row++) {
					for (int col = 0; col < gameGrid.columns; col++) {
						var cellInfo = GetCellInfo(row, col);
						if (cellInfo == null || cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar) {
							continue;
						}

						if (cellInfo.cellType == GameCellType.Letter) {
							// Letter 셀은 열어줌
							OpenLetter(cellInfo);
						}

						cellInfo.cellStatus = GameCellStatus.Bonus;

						yield return new WaitForSeconds(bonusDelay);
					}
				}

				var allClear = GameFXManager.instance.ProcessAllClear();
				while (allClear.MoveNext()) {
					yield return allClear.Current;
				}

				bonus = allClearBonus;

				if (labelBonus) {
					labelBonus.text = bonus.ToString("N0");
				}
				if (objectBonus) {
					objectBonus.SetActive(true);
				}

				yield return new WaitForSeconds(0.5f);

				if (labelBonus) {
					// With a label the bonus is added once and announced through Bonus_Score;
					// without one, AddScore is called twice, with true and then false.
					gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
					NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Bonus_Score, bonus);
				} else {
					gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
					gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, false);
				}
			} else {
				if (objectBonus) {
					objectBonus.SetActive(true);
				}

				if (labelBonus) {
					labelBonus.text = bonus.ToString("N0");
				}

				FlashCells(new Color(1, 1, 1, 0), endFlashLoopTime, endFlashDuration);

				yield return new WaitForSeconds(endFlashDuration);

				mFlashingCells = false;
				// The step delay shrinks by 0.02 per cell down to 0.08, so 0.3 becomes 0.28, 0.26
				// and so on, reaching the floor by the eleventh cell. The label punch lasts 0.05 s
				// less than the step.
				float tempBonusDelay = bonusDelay;

				for (int row = 0; row < gameGrid.rows; row++) {
					for (int col = 0; col < gameGrid.columns; col++) {
						var cellInfo = GetCellInfo(row, col);
						if (cellInfo == null || cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar) {
							continue;
						}

						cellInfo.cellStatus = GameCellStatus.Bonus;

						cellCount++;

						bonus = Mathf.Max(0, maxBonus - cellCount * bonusPenalty);

						tempBonusDelay -= 0.02f;
						tempBonusDelay = Math.Max(0.08f, tempBonusDelay);

						if (labelBonus) {
							labelBonus.text = bonus.ToString("N0");
							iTween.PunchScale(labelBonus.gameObject, new Vector3(0.5f, 0.5f, 0), tempBonusDelay - 0.05f);
						}

						// Once the bonus reaches 0, the remaining cells are turned without
						// waiting.
						if (bonus != 0) {
							yield return new WaitForSeconds(tempBonusDelay);
						}
					}
				}

				if (bonus > 0) {
					yield return new WaitForSeconds(0.5f);

					if (labelBonus) {
						gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
						NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Bonus_Score, bonus);
					} else {
						gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
						gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, false);
					}
				} else if (objectBonus) {
					objectBonus.SetActive(false);
				}
			}

			// Waits until every floating GameCellScore is gone and objectBonus is inactive before
			// the stage-clear effect.
			while (GameCellScore.instanceCount != 0 || (objectBonus && objectBonus.activeSelf)) {
				yield return null;
			}

			var stageClear = GameFXManager.instance.ProcessClearStage(true);
			while (stageClear.MoveNext()) {
				yield return stageClear.Current;
			}

			// finalScore is a prediction; a mismatch is only logged and does not change the
			// result.
			if (gameFactors.score != gameFactors.finalScore) {
				Debug.LogError("PSALogic.ProcessScoring() error : scores not matched (real : " + gameFactors.score + " / predicted : " + gameFactors.finalScore);
			}

			while (this.gameGrid && this.gameGrid.paused) {
				yield return null;
			}
		}

		/// <summary>
		/// Closes the stage data and passes any achievements from MissionManager.EndStage to the
		/// effects manager. Success or failure is then decided by score against targetScore.
		/// </summary>
		protected override IEnumerator ProcessCheckout() {
			// 스테이지 데이터 종료
			mGameData.EndStage();

			var achievements = new List<MissionData>();

			if (NorneFen.ManagerBase<MissionManager>.instance.EndStage(achievements)) {
				GameFXManager.instance.AddAchievement(achievements);
			}

			while (this.gameGrid && this.gameGrid.paused) {
				yield return null;
			}

			if (gameFactors.score >= gameFactors.targetScore) {
				EnterStatus(NorneFen.GGame.GameLogicStatus.Success);
			} else {
				EnterStatus(NorneFen.GGame.GameLogicStatus.Failure);
			}

			yield break;
		}

		protected override void OnEnterSuccess() {
			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Success, null);

			base.OnEnterSuccess();
		}

		protected override IEnumerator ProcessSuccess() {
			var baseProcess = base.ProcessSuccess();
			while (baseProcess.MoveNext()) {
				yield return baseProcess.Current;
			}

			EndProcessing();
		}

		/// <summary>
		/// Stops the music by switching to a null clip and plays every game-over clip at once. The
		/// play data is cleared last, so a failed stage cannot be resumed.
		/// </summary>
		protected override void OnEnterFailure() {
			if (bgmClips.Length > 0) {
				mCurrentBgm = -1;
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.ChangeSound(null, NorneFen.FX.SoundType.BGM, 1f, 1f, 1f);
			}

			foreach (var clip in audioGameOver) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(clip, NorneFen.FX.SoundType.FX);
			}

			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Failure, null);

			base.OnEnterFailure();

			EndProcessing();

			mPlayData.ClearData();
		}

		#endregion


		/// <summary>
		/// With more than one clip it redraws until the choice differs from the current one. With a
		/// single clip that is already playing, it returns without restarting it.
		/// </summary>
		public void PlayRandomBGM() {
			if (bgmClips.Length == 0) {
				return;
			}

			int newBgm = UnityEngine.Random.Range(0, bgmClips.Length);
			while (newBgm == mCurrentBgm && bgmClips.Length > 1) {
				newBgm = UnityEngine.Random.Range(0, bgmClips.Length);
			}

			if (mCurrentBgm == newBgm) {
				return;
			}

			mCurrentBgm = newBgm;

			var clip = bgmClips[newBgm];
			NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.ChangeSound(clip, NorneFen.FX.SoundType.BGM, 1f, bgmVolume, 1f);
		}

		public PSACellInfo GetCellInfo(int row, int column) {
			return gameGrid.GetCellInfo(row, column);
		}

		public void ClearSelection() {
			if (gameGrid.selectedCells.Count == 0) {
				return;
			}

			gameGrid.ClearSelection();

			UpdateSelection();
		}

		/// <summary>
		/// Returns the new stack size, which is the 1-based actionSeq of this action. The undo item
		/// is refreshed only when the stack goes from empty to one.
		/// </summary>
		public int AddGameAction(List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> selectedCellList) {
			var action = new GameActionPop();
			foreach (var cell in selectedCellList) {
				action.AddCellInfo(cell as PSACellInfo);
			}
			action.CompleteAction();
			mGameActions.Add(action);

			if (mGameActions.Count == 1 && ItemManager.instance.undoItem != null) {
				ItemManager.instance.undoItem.UpdateUsable();
			}

			return mGameActions.Count;
		}

		/// <summary>
		/// Ignored when actionSeq is past the end of the stack, for example after that action was
		/// undone.
		/// </summary>
		public void AddGameActionLetter(PSACellInfo cellInfo, int actionSeq) {
			if (mGameActions.Count < actionSeq) {
				return;
			}

			var action = mGameActions[actionSeq - 1] as GameActionPop;
			if (action == null) {
				return;
			}

			action.AddLetterCell(cellInfo);
		}

		public void ClearGameAction() {
			mActionTime = 0;
			mGameActions.Clear();

			if (ItemManager.instance.undoItem != null) {
				ItemManager.instance.undoItem.UpdateUsable();
			}
		}

		/// <summary>
		/// StartCoroutine runs ProcessUndoActions up to its first yield, and that coroutine removes
		/// the action before yielding, so the count checked below is already reduced.
		/// </summary>
		public bool UndoGameActions() {
			if (mUndoing || mGameActions.Count == 0) {
				return false;
			}

			StartCoroutine(ProcessUndoActions());

			if (mGameActions.Count == 0 && ItemManager.instance.undoItem != null) {
				ItemManager.instance.undoItem.UpdateUsable();
			}

			return true;
		}

		/// <summary>
		/// Item input is blocked for the whole undo animation, and the board is saved once it
		/// finishes.
		/// </summary>
		IEnumerator ProcessUndoActions() {
			if (mGameActions.Count == 0) {
				yield break;
			}

			mUndoing = true;
			ItemManager.instance.ignoreCountItemInput++;

			var lastAction = mGameActions[mGameActions.Count - 1];
			mGameActions.RemoveAt(mGameActions.Count - 1);

			var action = lastAction.ProcessUndo(audioUndo);
			while (action.MoveNext()) {
				yield return action.Current;
			}

			ItemManager.instance.ignoreCountItemInput--;

			mUndoing = false;

			mPlayData.SaveData(true);
		}

		/// <summary>
		/// When every checked letter shows as open, ResetLetter clears them and calls this again to
		/// hide all sprites.
		/// </summary>
		public void UpdateLetters() {
			bool allOpens = true;

			for (int i = 0; i < letters.Length && i < spriteLettersOpened.Length; i++) {
				var opened = mGameData.IsLetterOpened(i);

				if (!opened) {
					allOpens = false;
				}

				spriteLettersOpened[i].gameObject.SetActive(opened);
			}

			if (allOpens) {
				ResetLetter();
			}
		}

		/// <summary>
		/// 게임이 끝났는지 체크
		/// </summary>
		/// <returns>게임이 끝났으면 true를 반환</returns>
		public bool CheckGameEnd() {
			// Time.time stamps every cell of a group flooded in this call, so each group is filled
			// only once. Non-playable cells have their hint text and neighbour count cleared. A
			// group larger than one cell, or any weather or letter cell, means play can go on,
			// since tapping a weather or letter cell changes its colour. No Normal Star cell left
			// forces the end and sets mAllClear.
			var canEnd = true;

			float checkTime = Time.time;
			int checkCount = 0;

			for (int col = 0; col < gameGrid.columns; col++) {
				for (int row = 0; row < gameGrid.rows; row++) {
					var cellInfo = GetCellInfo(row, col);
					if (cellInfo == null) {
						continue;
					}

					if (cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar) {
						cellInfo.text = string.Empty;

						cellInfo.neighborCount = 0;

						continue;
					}

					if (cellInfo.cellType == GameCellType.Star) {
						checkCount++;
					}

					if (cellInfo.checkTime == checkTime) {
						continue;
					}

					if (cellInfo.cellType == GameCellType.Letter || cellInfo.cellType == GameCellType.Weather) {
						canEnd = false;
					}

					hintCells.Clear();
					GetNeighborCells(cellInfo, false, 0, hintCells);

					// The set includes the start cell, so a lone cell gives 1; it is empty only
					// when GetNeighborCells rejected the cell outright.
					if (hintCells.Count == 0) {
						cellInfo.checkTime = checkTime;
						cellInfo.neighborCount = 0;
						cellInfo.CompleteCheck(hintCells, checkTime);
					} else {
						foreach (var cell in hintCells) {
							var pCell = cell as PSACellInfo;

							pCell.checkTime = checkTime;
							pCell.neighborCount = hintCells.Count;

							pCell.CompleteCheck(hintCells, checkTime);
						}
					}

					// 팝업 가능한 스타 셀이 1개 이상 있을 때
					if (hintCells.Count > 1) {
						canEnd = false;
					}
				}
			}

			restCellCount = gameGrid.CellCount(GameCellStatus.Normal, GameCellType.Star);

			// checkCount counts only cells reached by the scan, so a difference means the grid's
			// own count disagrees with its cells; it is logged but play continues.
			if (checkCount != restCellCount) {
				Debug.LogException(new Exception("PSALogic.CheckGameEnd() exception : normal star count is inconsistent !!!"));
			}

			if (restCellCount == 0) {
				mAllClear = true;
				canEnd = true;
			} else {
				mAllClear = false;
			}

			return canEnd;
		}

		/// <summary>
		/// Flashes every star cell that has a view, whatever its status, and returns how many were
		/// flashed.
		/// </summary>
		public int FlashCells(Color color, float loopTime, float duration) {
			int count = 0;
			for (int row = 0; row < gameGrid.rows; row++) {
				for (int col = 0; col < gameGrid.columns; col++) {
					var cellInfo = GetCellInfo(row, col);
					if (cellInfo == null || !cellInfo.cell || !cellInfo.isStar) {
						continue;
					}

					count++;

					cellInfo.cell.Flash(color, loopTime, duration);
				}
			}

			return count;
		}

		/// <summary>
		/// pos is -1 when the letter is not in letters. Otherwise the cell's letter flies to slot
		/// pos and is cleared from the cell, so it cannot play twice.
		/// </summary>
		public void OpenLetter(PSACellInfo cellInfo) {
			int pos = mGameData.OpenLetter(letters, cellInfo.letter);
			if (pos == -1) {
				// 위치를 못 찾으면 처리할 필요가 없음
				return;
			}

			// 셀의 커버 레터 열고 연출
			if (cellInfo.cell && cellInfo.cell.letter) {
				cellInfo.cell.letter.PlayOpen(spriteLettersOpened[pos].transform);
				cellInfo.cell.letter = null;
			} else {
				// 없으면 그냥 덮어씀
				spriteLettersOpened[pos].gameObject.SetActive(true);
			}
		}

		public void ResetLetter() {
			mGameData.ClearLetter();
			UpdateLetters();
		}

		public void ShowStageMission(bool show) {
			this.missionItem.gameObject.SetActive((show && this.missionItem.mission != null));
		}

		private void OnScoreGoal() {
		}

		/// <summary>
		/// Fills selectedCells from the touched cell; a lone cell is dropped. The count label goes
		/// on the group's topmost cell, the rightmost one on a tie, since row 0 is the top row.
		/// </summary>
		IEnumerator ProcessSelectCell(PSACellInfo cellInfo) {
			gameGrid.ClearSelection();

			GetNeighborCells(cellInfo, false, 0, gameGrid.selectedCells);

			if (gameGrid.selectedCells.Count == 1) {
				gameGrid.selectedCells.Clear();
			}

			var linkCells = new HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>(gameGrid.selectedCells);
			foreach (PSACellInfo selected in linkCells) {
				GetNeighborCells(selected, true, gameGrid.selectedCells.Count, gameGrid.selectedCells);
			}

			PSACellInfo mark = cellInfo;

			foreach (PSACellInfo marked in gameGrid.selectedCells) {
				if (marked.row < mark.row) {
					mark = marked;
				} else if (marked.row == mark.row && marked.column > mark.column) {
					mark = marked;
				}

				marked.isSelected = true;
			}

			if (gameGrid.selectedCells.Count >= 2) {
				mark.text = gameGrid.selectedCells.Count.ToString();

				UpdateSelection();
			} else if (audioNoSelect) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioNoSelect, NorneFen.FX.SoundType.FX);
			}

			yield break;
		}

		/// <summary>
		/// Because the coroutine is started by name, stopping it by name restarts the label so only
		/// one fade runs at a time.
		/// </summary>
		void UpdateSelection() {
			if (gameGrid.selectedCells.Count >= 2 && audioSelect) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioSelect);
			}

			StopCoroutine("ProcessSelection");
			StartCoroutine("ProcessSelection");
		}

		/// <summary>
		/// Shows the selected count and the score CalculateScore gives for it, holds for
		/// selectionDelay, then fades the alpha linearly over the debut's hideDuration.
		/// </summary>
		IEnumerator ProcessSelection() {
			if (!labelSelection) {
				yield break;
			}

			if (gameGrid.selectedCells.Count == 0) {
				labelSelection.gameObject.SetActive(false);

				yield break;
			}

			var debut = labelSelection.GetComponent<NorneFen.UI.iTweenDebut>();

			if (!labelSelection.gameObject.activeSelf) {
				labelSelection.gameObject.SetActive(true);
			} else {
				debut.Show();
			}

			labelSelection.alpha = 1f;
			labelSelection.text = string.Format(NorneFen.LocalizationManager.instance.Get("Cell_Selection"), gameGrid.selectedCells.Count, CalculateScore(gameGrid.selectedCells.Count, false).ToString("N0"));

			yield return new WaitForSeconds(selectionDelay);

			float elapsed = 0.0f;

			while (elapsed < debut.hideDuration) {
				labelSelection.alpha = 1f - elapsed / debut.hideDuration;

				yield return null;

				elapsed += Time.deltaTime;
			}

			labelSelection.alpha = 0;
		}

		/// <summary>
		/// mPopping counts pops in progress and is decremented before the weather step. The grid
		/// data is rearranged at once by PositionCells, while the cells themselves disappear one by
		/// one over later frames.
		/// </summary>
		public IEnumerator ProcessPopCells(PSACellInfo cellInfo, bool ignoreSelection) {
			mPopping++;

			gameGrid.ProcessedInput(true, cellInfo);

			int cellCount = 0;

			List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> selectedCellList;

			// Pops only the given cell, ignoring any selection.
			if (ignoreSelection) {
				selectedCellList = new List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();
				selectedCellList.Add(cellInfo);
				gameGrid.ClearSelection();
			} else {
				// 정렬
				// GetNeighborCells는 HashSet에 속한 순임
				// 선행 정렬을 하지 않으면 순서에 대한 보장이 전혀 없음
				// lastPop 체크를 잘못하게 됨
				gameGrid.SortSelection();

				selectedCellList = new List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>(gameGrid.selectedCellList);
				gameGrid.ClearSelection();
			}

			lastPopCount = selectedCellList.Count;

			if (maxPopCount < lastPopCount) {
				maxPopCount = lastPopCount;
				maxPopStarType = cellInfo.starType;
			}

			// Registered before any cell changes, so a later letter spawn can be attached to this
			// action through actionSeq.
			int actionSeq = AddGameAction(selectedCellList);

			mPoppingId++;

			PSACellInfo lastCell = null;
			foreach (PSACellInfo neighbor in selectedCellList) {
				lastCell = neighbor;

				neighbor.lastPop = false;
				neighbor.isPopping = true;
				neighbor.popId = mPoppingId;
			}
			// Only the last cell of the sorted list is flagged lastPop; the sort above is what
			// makes this deterministic.
			lastCell.lastPop = true;

			PositionCells(selectedCellList);

			WeatherEffect weather = WeatherEffect.None;

			foreach (PSACellInfo neighbor in selectedCellList) {
				if (cellCount != 0) {
					float delay;

					if (cellCount <= 16) {
						delay = 0.1f;
					} else {
						delay = Mathf.Clamp(cellDestroyDelay + cellDestroyDelayDelta * (cellCount - 16), cellDestroyDelayRange.x, cellDestroyDelayRange.y);
					}

					yield return new WaitForSeconds(delay);
				}

				// Cells already in Pop status are skipped and do not count, so the score follows
				// only newly popped cells.
				if (neighbor.cellStatus != GameCellStatus.Pop) {
					cellCount++;
					neighbor.popNumber = cellCount;

					if (selectedCellList.Count == 1) {
						neighbor.cellScore = 0;
					} else {
						neighbor.cellScore = CalculateScore(cellCount, true);
					}

					if (neighbor.cellType == GameCellType.Letter) {
						// Letter 셀은 열어줌
						OpenLetter(neighbor);
					}

					neighbor.cellStatus = GameCellStatus.Pop;

					if (neighbor.cellScore != 0) {
						var score = NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Instantiate<GameCellScore>(popScoreFX);
						try {
							score.popCell = neighbor.cell;
							score.transform.position = neighbor.cell.transform.position;
							score.gameObject.SetActive(true);
							score.score = neighbor.cellScore;
						} catch (Exception e) {
							Debug.LogException(e);
						}
					}
				}

				// If several weather cells pop together, the one latest in the list decides the
				// weather.
				if (neighbor.cellType == GameCellType.Weather) {
					weather = neighbor.weather;
				}
			}

			foreach (PSACellInfo neighbor in selectedCellList) {
				neighbor.isPopping = false;
			}

			if (cellCount >= letterPopStart) {
				int letterCount = 0;
				for (int i = letterPopStart; i < cellCount; i++) {
					if (UnityEngine.Random.Range(0.0f, 1.0f) <= letterRate) {
						letterCount++;
					}
				}

				gameGrid.MakeLetterCell(letterCount, lastCell.cell.transform, actionSeq);
			}

			// A single popped cell scores nothing; after a short wait it is marked dirty, which
			// makes the flood fill and OnPressCell ignore it.
			if (cellCount > 1) {
				gameFactors.AddScore(CalculateScore(cellCount, false), PSAScoreType.Pop, true);
			} else {
				yield return new WaitForSeconds(0.1f);

				cellInfo.dirty = true;
			}

			mPopping--;

			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Game_PopCells, lastCell);

			// 날씨 갱신
			mProcessingDisplay = true;
			if (weather != WeatherEffect.None) {
				weatherDuration = Mathf.Lerp(weatherTimeRange.x, weatherTimeRange.y, (cellCount - weatherCellRange.x) / (weatherCellRange.y - weatherCellRange.x));
				GameFXManager.instance.PlayWeather(weather, weatherDuration, false);
			}

			mNeedSave = true;
			mCheckGameEnd = true;
			mProcessingDisplay = false;
		}

		/// <summary>
		/// Two passes. From the bottom row up, every non-popping cell stacked above a popping cell
		/// is moved down to its drop cell. Then columns are reordered by their bottom cell, and
		/// every cell up each column's upCell chain is rewritten into dataArray at its new column.
		/// </summary>
		void PositionCells(List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> poppingCells) {
			// 연결 줄이기
			// 아래로 떨어지게 아래서 위 순으로 연결을 줄인다
			// 그리고 가장 왼쪽 컬럼으로 떨어지게 한다

			// 내림차순 정렬, 아래에서 위로 정렬
			var sortedCells = new List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>(poppingCells);
			sortedCells.Sort(CompareRowCells);

			// 연결을 삭제하는 것은 내림차순 정렬 순으로 삭제
			// 낙하를 해도 아래에서 위 순으로 낙하를 하기 때문에
			// 연결을 순서대로 처리 해나가도 문제가 없음
			foreach (var cell in sortedCells) {
				var cellInfo = cell as PSACellInfo;

				var upCell = cellInfo.upCell;
				PSACellInfo nextUpCell = null;
				// nextUpCell is read before MoveTo runs, because MoveTo may relink upCell.
				while (upCell != null && !upCell.isEmpty) {
					nextUpCell = upCell.upCell;
					if (!upCell.isPopping) {
						upCell.waitingPopId = cellInfo.popId;
						upCell.MoveTo(PSACellInfo.Direction.Down, upCell.GetDropCell(PSACellInfo.Direction.Down, true));
					}

					upCell = nextUpCell;
				}
			}

			List<PSACellInfo> lastCells = new List<PSACellInfo>();
			bool needSwitch = false;
			for (int i = 0; i < gameGrid.columns; i++) {
				lastCells.Add(GetCellInfo(gameGrid.rows - 1, i));
			}

			// Columns whose bottom cell is empty or popping sort to the right. With three columns
			// where column 1 has emptied, the order becomes 0, 2, 1, and the former column 2 moves
			// to index 1.
			lastCells.Sort(CompareColumnCells);

			for (int i = 0; i < gameGrid.columns; i++) {
				var cellInfo = lastCells[i];

				if (cellInfo.column == i) {
					continue;
				}

				needSwitch = true;

				while (cellInfo != null) {
					cellInfo.column = i;
					gameGrid.dataArray[cellInfo.row, i] = cellInfo;

					cellInfo = cellInfo.upCell;
				}
			}

			if (needSwitch) {
				gameGrid.RefreshPositions(false);
			}
		}

		/// <summary>
		/// Free columns go last, and the tie-break on column keeps the remaining columns in their
		/// old order even though List.Sort is unstable.
		/// </summary>
		private int CompareColumnCells(PSACellInfo c1, PSACellInfo c2) {
			var b1 = c1.isEmpty || c1.isPopping;
			var b2 = c2.isEmpty || c2.isPopping;

			if (b1 == b2) {
				return c1.column - c2.column;
			}

			if (b1) {
				return 1;
			}

			return -1;
		}

		/// <summary>
		/// Higher row numbers come first, so the bottom row is first; within a row, cells run left
		/// to right.
		/// </summary>
		private int CompareRowCells(NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> cell1, NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> cell2) {
			if (cell1.row == cell2.row) {
				return cell1.column - cell2.column;
			}

			return cell2.row - cell1.row;
		}

		public void SetDebug(bool debug) {
			this.debug = debug;

			for (int row = 0; row < gameGrid.rows; row++) {
				for (int col = 0; col < gameGrid.columns; col++) {
					var cell = GetCellInfo(row, col);
					if (cell != null) {
						cell.debug = debug;
					}
				}
			}
		}

		/// <summary>
		/// Recursive four-way flood fill over Normal cells of the same starType. cellInfos doubles
		/// as the visited set, because CheckCell adds a match before recursing into it. A start
		/// cell that is not a star, is dirty or has starType 0 or less leaves the set untouched.
		/// With follower true nothing is expanded.
		/// </summary>
		public void GetNeighborCells(PSACellInfo cellInfo, bool follower, int count, HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> cellInfos) {
			if (!cellInfo.isStar || cellInfo.dirty || cellInfo.starType <= 0) {
				return;
			}

			var neighbors = new HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>();

			cellInfos.Add(cellInfo);

			if (cellInfo.row != 0) {
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row - 1, cellInfo.column), follower, count, cellInfos, neighbors);
			}

			if (cellInfo.column != 0) {
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row, cellInfo.column - 1), follower, count, cellInfos, neighbors);
			}

			if (cellInfo.row != gameGrid.rows - 1) {
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row + 1, cellInfo.column), follower, count, cellInfos, neighbors);
			}

			if (cellInfo.column != gameGrid.columns - 1) {
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row, cellInfo.column + 1), follower, count, cellInfos, neighbors);
			}

			if (!follower) {
				foreach (PSACellInfo neighbor in neighbors) {
					GetNeighborCells(neighbor, follower, count, cellInfos);
				}
			}
		}

		/// <summary>
		/// Rejects null or dirty cells, cells in or right of gameGrid.leftingColumn while that is
		/// not -1, and any cell that is not Normal.
		/// </summary>
		void CheckCell(int mateType, PSACellInfo cellInfo, bool follower, int count, HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> cellInfos, HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> neighbors) {
			if (cellInfo == null || cellInfo.dirty || (gameGrid.leftingColumn != -1 && cellInfo.column >= gameGrid.leftingColumn)) {
				return;
			}

			if (cellInfo.cellStatus != GameCellStatus.Normal) {
				return;
			}

			bool isMatchCell = false;

			if (!follower) {
				if (cellInfo.isStar && cellInfo.starType > 0 && cellInfo.starType == mateType && !cellInfos.Contains(cellInfo)) {
					isMatchCell = true;
				}
			}

			if (isMatchCell) {
				// 이미 처리된 셀은 제외해서 무한재귀를 방지
				cellInfos.Add(cellInfo);
				neighbors.Add(cellInfo);
			}
		}

		public void OnOpenOption() {
			UIManager.instance.OpenDialog(DialogType.Option);
		}

		/// <summary>
		/// 셀을 터치했을 때 호출, 선택 혹은 팝업 동작을 수행
		/// </summary>
		/// <param name="cellInfo">터치된 셀 데이터</param>
		public virtual void OnPressCell(PSACellInfo cellInfo) {
			if (cellInfo.mover) {
				// 움직이는 무빙 셀
				return;
			}

			if (status != NorneFen.GGame.GameLogicStatus.Playing || cellInfo.dirty) {
				return;
			}

			if (cellInfo.isPopping || (cellInfo.cell && cellInfo.cell.isMoving)) {
				return;
			}

			if (onPreOpenCell != null) {
				// 개방할 수 있는지를 판정
				bool open = true;
				// 추가한 순서를 그대로 따름
				foreach (var preOpen in onPreOpenCell) {
					if (preOpen == null) {
						continue;
					}

					preOpen(cellInfo, ref open);

					// 한 번이라도 닫아주면 이후는 처리하지 않음
					if (!open) {
						return;
					}
				}
			}

			gameGrid.ProcessedInput(false, cellInfo);

			// Weather and letter cells change to the next allowed type in starTypeOrder instead of
			// being selected. With {4, 5, 2, 1, 3} and maxStarTypes 3, type 2 becomes 1, while
			// type 3 wraps past 4 and 5 to 2. A type not in the list starts from the first entry.
			if (cellInfo.cellType == GameCellType.Weather || cellInfo.cellType == GameCellType.Letter) {
				ClearSelection();

				var idx = -1;
				var count = this.starTypeOrder.Length;
				for (int i = 0; i < count; i++) {
					if (this.starTypeOrder[i] == cellInfo.starType) {
						idx = i;
						break;
					}
				}

				int type;
				while (true) {
					idx = ((idx + 1) % count);
					type = this.starTypeOrder[idx];

					if (type <= maxStarTypes) {
						break;
					}
				}

				cellInfo.starType = type;
				mCheckGameEnd = true;

				return;
			}

			if (cellInfo.isSelected) {
				StartCoroutine(ProcessPopCells(cellInfo, false));
			} else {
				StartCoroutine(ProcessSelectCell(cellInfo));
			}
		}

		private PSAGameData mGameData;
		private PSAPlayData mPlayData;
		private PSASaveData mSaveData;

		/// <summary>
		/// Set by each pop and consumed by ProcessPlaying after its end check.
		/// </summary>
		private bool mNeedSave;

		/// <summary>
		/// Stays true until OnEnterPlaying clears it, so the end sequence is not re-evaluated.
		/// </summary>
		private bool mGameEnded;
		private bool mWaitingForWeather;
		private bool mCheckGameEnd;
		/// <summary>
		/// Prevents ProcessPlaying from restarting the end flash and from blocking item input
		/// twice.
		/// </summary>
		private bool mFlashingCells;

		public delegate void OnPreOpenCell(PSACellInfo cellInfo, ref bool open);

		/// <summary>
		/// While non-zero, ProcessPlaying holds back the move to Scoring even after the end is
		/// detected.
		/// </summary>
		public int waitGameEnd;

		/// <summary>
		/// Written by CheckGameEnd and read by ProcessScoring to choose between its two bonus
		/// paths.
		/// </summary>
		private bool mAllClear;
		/// <summary>
		/// Incremented once per pop and reset in OnEnterInit; every cell of one pop carries this
		/// value as its popId.
		/// </summary>
		private int mPoppingId;
		private int mPopping;
		private bool mUndoing;
		private bool mProcessingDisplay;

		public static PSALogic mInstance;
	}
}
