/*
 * Options dialog for sound and graphics quality that, when opened in a game, also pauses play and
 * offers give-up and main-menu actions. Start copies the current settings into the toggles and
 * shows the in-game section only when a game logic instance exists. Update keeps the grid paused
 * while the dialog is open, and OnDestroy unpauses it. The toggle handlers write each change back
 * to the sound or performance manager.
 */
using System;
using NorneFen;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.UI;

namespace PopStarArcade
{
		public class UIDlgOption : UIDialogBase
		{
				public UIToggle toggleBGM;
				public UIToggle toggleFXSound;
				public UIToggle toggleQHigh;
				public UIToggle toggleQMiddle;
				public UIToggle toggleQLow;
		
				public UnityEngine.GameObject objectInGame;
		
				protected override void Start ()
				{
						toggleBGM.value = ManagerBase<SoundManager>.instance.IsSoundOn (SoundType.BGM);
						toggleFXSound.value = ManagerBase<SoundManager>.instance.IsSoundOn (SoundType.FX);
				
						// Quality levels are 0 for high, 1 for middle and 2 for low. Any other
						// value leaves all three toggles as they were.
						if (ManagerBase<PerfManager>.instance.optionLevel == 0) {
								toggleQHigh.value = true;
						} else if (ManagerBase<PerfManager>.instance.optionLevel == 1) {
								toggleQMiddle.value = true;
						} else if (ManagerBase<PerfManager>.instance.optionLevel == 2) {
								toggleQLow.value = true;
						}
				
						if (PSALogic.instance) {
								if (objectInGame) {
										objectInGame.SetActive (true);
								}
								if (PSALogic.instance.status == GameLogicStatus.Playing) {
										PSALogic.instance.gameGrid.PauseGame (true);
								}
						} else if (objectInGame) {
								objectInGame.SetActive (false);
						}
				}
		
				protected override void OnDestroy ()
				{
						base.OnDestroy ();
			
						if (PSALogic.instance) {
								PSALogic.instance.gameGrid.PauseGame (false);
						}
				}
		
				protected virtual void Update ()
				{
						// Re-pauses the grid each frame if anything resumed it while this dialog
						// is still open.
						if (PSALogic.instance && PSALogic.instance.status == GameLogicStatus.Playing && !PSALogic.instance.gameGrid.paused) {
								PSALogic.instance.gameGrid.PauseGame (true);
						}
				}
		
				public void OnBGM ()
				{
						ManagerBase<SoundManager>.instance.ToggleSound (SoundType.BGM, toggleBGM.value);
				}
		
				public void OnFXSound ()
				{
						// The effects toggle also controls ambience and UI sounds.
						ManagerBase<SoundManager>.instance.ToggleSound (SoundType.FX, toggleFXSound.value);
						ManagerBase<SoundManager>.instance.ToggleSound (SoundType.Ambience, toggleFXSound.value);
						ManagerBase<SoundManager>.instance.ToggleSound (SoundType.UI, toggleFXSound.value);
				}
		
				public void OnQualityHigh ()
				{
						// Each quality handler acts only when its own toggle is on, so a call for
						// a toggle being switched off changes nothing.
						if (toggleQHigh.value) {
								ManagerBase<PerfManager>.instance.optionLevel = 0;
						}
				}
		
				public void OnQualityMiddle ()
				{
						if (toggleQMiddle.value) {
								ManagerBase<PerfManager>.instance.optionLevel = 1;
						}
				}
		
				public void OnQualityLow ()
				{
						if (toggleQLow.value) {
								ManagerBase<PerfManager>.instance.optionLevel = 2;
						}
				}
				
				public void OnGiveup ()
				{
						UIDlgCommon alert = UIManager.instance.OpenDialog<UIDlgCommon> (DialogType.Common);
						alert.showTitle = false;
						alert.text = "GiveupDialog_Content";
						// Choosing No closes the alert without a callback. Choosing Yes runs
						// OnGiveupConfirm.
						alert.AddLabelButton ("No", "Blue", true, null);
						alert.AddLabelButton ("Yes", "Yellow", true, OnGiveupConfirm);
				}
		
				private void OnGiveupConfirm (UIDialogBase dlg, System.Object arg)
				{
			
						// Reports the stage as failed with a give-up reason, then clears the play
						// data, closes both dialogs, ends the stage and enters the result state.
						AlvaraHelper.TD_MissionEnd ("关卡_" + StageLogic.instance.stage, false, "放弃关卡");
			
						PSADataManager.instance.playData.ClearData ();
						dlg.CloseDialog ();
						CloseDialog ();
						ManagerBase<PSADataManager>.instance.gameData.EndStage ();
						StageLogic.instance.EnterStatus (StageLogicStatus.GameResult);
				}
		
				public void OnMainMenu ()
				{
						AlvaraHelper.TD_MissionEnd ("关卡_" + StageLogic.instance.stage, false, "返回主菜单");
						// Unlike giving up, this saves the current play data before the main scene
						// loads.
						ManagerBase<PSADataManager>.instance.playData.SaveData (false);
						ManagerBase<NorneFen.Navigation>.instance.LoadSceneAsync (StageLogic.instance.sceneMain, 0.5f);
				}
		
				public void OnResume ()
				{
						CloseDialog ();
				}
		}
}
