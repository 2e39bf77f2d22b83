/*
 * Runs the per-stage flow as a status machine, with PSALogic registered as the sub-logic of
 * PlayGame. Init picks a new, resumed or loaded game, either from GameManager flags or from a
 * dialog. Each of those paths reaches Ready, where the stage is loaded and its start score
 * recorded. After StageResult, success goes to NextStage, which raises the stage number and
 * returns to Ready. Failure goes to WaitRetry, where a retry item restores the start score and
 * re-enters Ready without reloading the stage. ProcessGameResult ends the run and loads the main
 * scene.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.Logic;
using NorneFen.UI;

namespace PopStarArcade
{
	public class StageLogic : LogicStatusBase<StageLogicStatus>
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so instance is null before this object wakes and
		/// after it is destroyed.
		/// </summary>
		public static StageLogic mInstance;

		public static StageLogic instance
		{ 
			get{
				return mInstance;
			}
		}

		public string sceneMain = "MainMenu";

		[DataObservable]
		[DataSerializable("Play")]
		public int stage
		{
			get{
				return mStage;
			}

			// Unlike PSAFactors.targetScore there is no equality check, so every assignment
			// notifies observers.
			set{
				mStage = value;
				UpdateData("stage", stage);
			}
		}

		[System.NonSerialized]
		int mStage = 1;


		public PSALogic gameLogic;
		public iTweenDebut[] debutUIs = new iTweenDebut[0];
		public float debutDelay = 1.0f;
		public float readyDelay = 0.5f;

		public bool enableDebut;
		/// <summary>
		/// Set by OnUseRetryItem so the next OnEnterReady keeps the current stage instead of
		/// reloading it; OnEnterReady clears it again.
		/// </summary>
		bool mRetry;
		/// <summary>
		/// Score at the start of the current stage, captured in OnEnterReady and restored by a
		/// retry.
		/// </summary>
		int mStartScore;
		/// <summary>
		/// Records whether the last retry dialog offered the resurrect item, so the use and cancel
		/// handlers report the matching event.
		/// </summary>
		bool isGameResult = false;

		protected override void Awake()
		{
			base.Awake();

			mInstance = this;

			// Debut UIs start hidden so ProcessReady can reveal them after debutDelay; with
			// enableDebut off they keep their scene state.
			if(enableDebut) {
				foreach(iTweenDebut debut in debutUIs) {
					debut.gameObject.SetActive(false);
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			mInstance = null;
		}

		protected override void Start()
		{
			base.Start();

			if(gameLogic)
				RegisterSubLogic(StageLogicStatus.PlayGame, gameLogic);

			EnterLogic();
		}

		public override StageLogicStatus GetNextStatus(StageLogicStatus status)
		{
			/* 下一轮 */
			if(status == StageLogicStatus.StageResult) {
				// gameSuccess is read when StageResult ends, so PSALogic must have set it by then.
				return gameLogic.gameSuccess ? StageLogicStatus.NextStage : StageLogicStatus.WaitRetry;
			} 
			/* 下一关 */
			else if(status == StageLogicStatus.NextStage) {
				return StageLogicStatus.Ready;
			}
			/* 等待结束操作 */
			else if(status == StageLogicStatus.WaitInput) {
				// WaitInput returns itself, so the machine stays there until something calls
				// EnterStatus.
				return StageLogicStatus.WaitInput;
			} 
			else return base.GetNextStatus(status);
		}

		protected virtual IEnumerator ProcessInit()
		{
			// start game data
			PSADataManager.instance.gameData.StartGame();

			// start mission
			System.Collections.Generic.List<MissionData> achievements = new System.Collections.Generic.List<MissionData>();
			// Achievements unlocked by starting the game are collected into the list and shown
			// only when StartGame returns true.
			if(MissionManager.instance.StartGame(achievements)) {
				// show achievement
				GameFXManager.instance.AddAchievement(achievements);
			}

			// 选择进游戏
			if(!GameManager.instance.chooseGame) {
				// Without the choose flag, the GameManager flags pick the path directly, and
				// loadGame takes precedence over resumeGame.
				if(GameManager.instance.loadGame)
					EnterStatus(StageLogicStatus.LoadGame);

				else if(GameManager.instance.resumeGame)
					EnterStatus(StageLogicStatus.ResumeGame);

				else EnterStatus(StageLogicStatus.NewGame);

			}

			// 询问进游戏选项
			else {
				// Play data backs Resume and save data backs Load; each action is added only when
				// its data exists, and New Game is always offered.
				bool hasPlayData = PSADataManager.instance.playData.HasSavedData();
				bool hasSaveData = PSADataManager.instance.saveData.HasSavedData();
				// 没有存档
				if(!hasPlayData && !hasSaveData) {
					// With nothing saved, a resume request cannot be honoured, so the flag is
					// cleared before starting fresh.
					GameManager.instance.resumeGame = false;
					EnterStatus(StageLogicStatus.NewGame);
				}
				// 继续还是开始新游戏
				else {
					// The loop below never ends on its own; Init moves on when an action callback
					// calls EnterStatus.
					UIDlgActionList dialog = UIManager.instance.OpenDialog<UIDlgActionList>(DialogType.ActionList);
					// Hiding the close button leaves the actions as the only way out of the
					// dialog.
					dialog.showCloseButton = false;
					dialog.title = LocalizationManager.instance.Get("PlayDialog_Title");
					dialog.AddAction(string.Empty, "Action_NewGame", true, OnNewGame);
					if(hasPlayData)
						dialog.AddAction(string.Empty, "Action_ResumeGame", true, OnResumeGame);
					if(hasSaveData)
						dialog.AddAction(string.Empty, "Action_LoadGame", true, OnLoadGame);

					while(true) yield return null; 
				}
			} 
		}

		void OnNewGame(UIDialogBase dialog, object arg) 
		{
			EnterStatus(StageLogicStatus.NewGame);
		}
		void OnResumeGame(UIDialogBase dialog, object arg) 
		{
			EnterStatus(StageLogicStatus.ResumeGame);
		}
		void OnLoadGame(UIDialogBase dialog, object arg) 
		{
			EnterStatus(StageLogicStatus.LoadGame);
		}

		protected virtual void OnEnterReady()
		{
			// debut
			AlvaraHelper.TD_MissionBegin("关卡_" + stage);

			NorneFen.Util.Generic.CloseAllDialogs();

			PSAFactors factors = gameLogic.gameFactors;

			// A retry keeps the stage as played; every other entry loads the data for the current
			// stage number.
			if(!mRetry) gameLogic.gameSerializer.LoadStage(stage);

			mRetry = false;
			// Recorded after any load so a retry can return to this score.
			mStartScore = factors.score;
			// PSATutorialLogic reads this level string when it decides whether to skip its
			// tutorial.
			gameLogic.level = stage.ToString();
		}

		protected virtual IEnumerator ProcessReady()
		{
			// The debut reveal waits debutDelay first, so with the defaults Ready lasts 1.0 + 0.5
			// = 1.5 seconds; without debut it lasts only readyDelay.
			if(enableDebut && debutUIs.Length > 0) {
				yield return new WaitForSeconds(debutDelay);
				foreach(iTweenDebut debut in debutUIs) {
					debut.gameObject.SetActive(true);
				}
			}

			yield return new WaitForSeconds(readyDelay);
		}

		protected virtual void OnEnterNextStage()
		{
			gameLogic.gameGrid.ClearList();
			// NextStage leads to Ready, so the following OnEnterReady loads the raised number, for
			// example 3 after stage 2.
			++ stage;
		}

		protected virtual IEnumerator ProcessStageResult()
		{
			// A failed stage skips the result dialog; GetNextStatus then routes to WaitRetry.
			if(!gameLogic.gameSuccess) 
				yield break;

			// debut
			AlvaraHelper.TD_MissionEnd("关卡_" + stage, true, "分数不足");

			// dialog
			UIManager.instance.OpenDialog<UIDlgStageResult>(DialogType.StageResult);

			// Waits until no dialog is on top, so the next status begins only after the player
			// closes the result dialog.
			while(NorneFen.Util.Generic.topDialog)
				yield return null;
		}

		protected virtual IEnumerator ProcessWaitRetry()
		{
			PSADataManager.instance.gameData.EndGame(true);		

			// dialog
			UIManager.instance.OpenDialog<UIDlgGameResult>(DialogType.GameResult);

			while(NorneFen.Util.Generic.topDialog)
				yield return null;
		}

		/// <summary>
		/// resurrect selects which item the dialog offers, and it is kept in isGameResult for the
		/// handlers.
		/// </summary>
		public UIDialogBase OpenRetryDialog(bool resurrect)
		{
			Debug.Log("StageLogic.OpenRetryDialog()");
			isGameResult = resurrect;

			UIDlgUseItem dialog = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
			dialog.itemInstance2 = resurrect ? ItemManager.instance.resurrectItem.itemInstance : ItemManager.instance.retryItem.itemInstance;
			dialog.text = "RetryDialog_Content";
			dialog.onCancelItem.Add(OnCancelRetryItem);
			dialog.onUseItem = OnUseRetryItem;

			return dialog;
		}

		void OnCancelRetryItem(UIDlgUseItem dialog)
		{
			if (isGameResult)
				AlvaraHelper.TD_Event("使用物品", "复活", false);
			else
				AlvaraHelper.TD_Event("使用物品", "重玩本关", false);
		}

		bool OnUseRetryItem(UIDlgUseItem dialog)
		{
			if (isGameResult) {
				AlvaraHelper.TD_Event("使用物品", "复活", true);
				AlvaraHelper.TD_OnUse("复活", 15);
			}
			else {
				AlvaraHelper.TD_Event("使用物品", "重玩本关", true);
				AlvaraHelper.TD_OnUse("重玩本关", 6);
			}

			// Both score and the predicted finalScore go back to the stage's start score, dropping
			// the points of the failed attempt.
			gameLogic.gameFactors.SetScore(mStartScore);
			// Makes the Ready entry skip LoadStage, so the same stage number is replayed.
			mRetry = true;
			EnterStatus(StageLogicStatus.Ready);
			
			return true;
		}

		// 存档
		public UIDialogBase OpenSaveDialog()
		{
			UIDlgUseItem dialog = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
			dialog.itemInstance2 = ItemManager.instance.saveItem.itemInstance;
			dialog.text = "SaveDialog_Content";
			dialog.onCancelItem.Add(OnCancelSaveItem);
			dialog.onUseItem = OnUseSaveItem;	
			
			return dialog;
		}
		
		void OnCancelSaveItem(UIDlgUseItem dialog)
		{
			GameObject go = GameObject.FindGameObjectWithTag("levelNum");
			string levelNum = go.GetComponent<UILabel>().text;

			AlvaraHelper.TD_Event("使用物品", "关卡存档:" + levelNum, false);

		}

		bool OnUseSaveItem(UIDlgUseItem dialog)
		{
			GameObject go = GameObject.FindGameObjectWithTag("levelNum");
			string levelNum = go.GetComponent<UILabel>().text;
			AlvaraHelper.TD_Event("使用物品", "关卡存档" + levelNum, true);
			AlvaraHelper.TD_OnUse("关卡存档", 4);
			
			// Writes the save data that OnEnterLoadGame later restores.
			PSADataManager.instance.saveData.SaveData();
			
			return true;
		}

		protected virtual void OnEnterNewGame()
		{
			// Both flags are cleared so a new game is not treated as resumed or loaded;
			// PSATutorialLogic reads resumeGame on Init.
			GameManager.instance.resumeGame = false;
			GameManager.instance.loadGame = false;
			PSADataManager.instance.gameData.NewGame();
			EnterStatus(StageLogicStatus.Ready);
		}
		
		protected virtual void OnEnterResumeGame()
		{
			// A resume with no play data falls back to a new game.
			if(!PSADataManager.instance.playData.HasSavedData()) {
				EnterStatus(StageLogicStatus.NewGame);
				return;
			}
			
			PSADataManager.instance.playData.LoadData(false);
			// resumeGame stays true through the stage, which makes PSATutorialLogic disable itself
			// on Init.
			GameManager.instance.resumeGame = true;
			GameManager.instance.loadGame = false;
			EnterStatus(StageLogicStatus.Ready);
		}
		
		protected virtual void OnEnterLoadGame()
		{
			// A load with no save data falls back to a new game.
			if(!PSADataManager.instance.saveData.HasSavedData()) {
				EnterStatus(StageLogicStatus.NewGame);
				return;
			}
			
			PSADataManager.instance.saveData.LoadData();
			GameManager.instance.resumeGame = false;
			GameManager.instance.loadGame = true;
			// A loaded game goes through NextStage, which raises whatever stage number the load
			// left before reaching Ready.
			EnterStatus(StageLogicStatus.NextStage);
		}

		protected virtual IEnumerator ProcessGameResult()
		{
			AlvaraHelper.TD_MissionEnd("关卡_" + stage, false, "分数不足");

			PSADataManager.instance.gameData.EndGame(false);		

			// mission
			System.Collections.Generic.List<MissionData> achievements = new System.Collections.Generic.List<MissionData>();
			if(MissionManager.instance.EndGame(achievements)) {
				// show achievement
				GameFXManager.instance.AddAchievement(achievements);
			}

			// A one-second pause after ending the game data and missions, before the main scene
			// loads.
			yield return new WaitForSeconds(1.0f);
			Navigation.instance.LoadSceneAsync(sceneMain);
		}
	}
}
