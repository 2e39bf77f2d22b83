/*
 * Singleton manager that moves between levels by looking up the loaded level in forward and
 * backward tables, and keeps a history of visited level names. GoBack (also run by Escape when no
 * dialog is on top) and GoForward act on the first matching entry. They load a level or open a
 * dialog, and going back can also open a common dialog. Asynchronous loads run through a coroutine
 * that shows loading UI first, and OnLevelWasLoaded cuts the history back to the new level and
 * appends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Util;

namespace NorneFen {
	public class Navigation : ManagerBase<Navigation> {
		public enum ActionType {
			None,
			LoadLevel,
			LoadLevelAsync,
			Dialog,
			CommonDialog,
		};
		
		[System.Serializable]
		public class Scene {
			public string levelName;
			public ActionType actionType;
			
			public string levelToLoad;
			public NorneFen.UI.UIDialogBase dialog;
			public string commonDialogType = string.Empty;
		}
		
		[Description("Regex can not be used")]
		public string desc;
		public Scene[] forwardScenes;
		public Scene[] backwardScenes;
		public NorneFen.UI.UIDialogBase loadingDialog;
		
		protected List<string> mLevelHistory = new List<string>();
		
		protected override void Awake() {
			base.Awake();
			
			// History starts with the level active when the manager wakes.
			mLevelHistory.Add(Application.loadedLevelName);
		}
		
		void Update() {
			if (Input.GetKeyDown(KeyCode.Escape) && !Generic.topDialog) {
				GoBack();
			}
		}
		
		public bool GoBackHistory() {
			// Current level is last level in the level history
			if (mLevelHistory.Count <= 1) {
				return false;
			}
			
			// Loads the entry before the current one, e.g. [Menu, Map, Game] loads Map, and
			// OnLevelWasLoaded then trims history to [Menu, Map].
			LoadSceneAsync(mLevelHistory[mLevelHistory.Count - 2]);
			
			return true;
		}
		
		public bool GoBack() {
			foreach (Scene scene in backwardScenes) {
				if (Application.loadedLevelName == scene.levelName) {
					if (scene.actionType == ActionType.LoadLevel) {
						RemoveHistory(Application.loadedLevelName);
						Application.LoadLevel(scene.levelToLoad);
					} else if (scene.actionType == ActionType.LoadLevelAsync) {
						RemoveHistory(Application.loadedLevelName);
						LoadSceneAsync(scene.levelToLoad);
					} else if (scene.actionType == ActionType.Dialog) {
						Generic.OpenDialog<NorneFen.UI.UIDialogBase>(scene.dialog);
					} else if (scene.actionType == ActionType.CommonDialog) {
						if (scene.commonDialogType == "Quit") {
							// For Quit the helper runs first; the common dialog opens only if it
							// returns false.
							if (!AlvaraHelper.OnGameExit()) {
								ManagerBase<NorneFen.UI.UIManager>.instance.OpenCommonDialog(scene.commonDialogType);
							}
						} else {
							ManagerBase<NorneFen.UI.UIManager>.instance.OpenCommonDialog(scene.commonDialogType);
						}
					}
					// A matching entry returns true even with ActionType None.
					return true;
				}
			}
			
			return false;
		}
		
		public bool GoForward() {
			foreach (Scene scene in forwardScenes) {
				if (Application.loadedLevelName == scene.levelName) {
					if (scene.actionType == ActionType.LoadLevel) {
						// Forward moves leave history to OnLevelWasLoaded and ignore CommonDialog
						// entries.
						Application.LoadLevel(scene.levelToLoad);
					} else if (scene.actionType == ActionType.LoadLevelAsync) {
						LoadSceneAsync(scene.levelToLoad);
					} else if (scene.actionType == ActionType.Dialog) {
						Generic.OpenDialog<NorneFen.UI.UIDialogBase>(scene.dialog);
					}
					
					return true;
				}
			}
			
			return false;
		}
		
		public void LoadSceneAsync(string scene) {
			LoadSceneAsync(scene, 0.0F);
		}
		
		public void LoadSceneAsync(string scene, float delay) {
			StartCoroutine(ProcessLoadSceneAsync(scene, delay));
		}
		
		IEnumerator ProcessLoadSceneAsync(string scene, float delay) {
			yield return new WaitForSeconds(delay);
			
			if (loadingDialog) {
				Generic.OpenDialog<NorneFen.UI.UIDialogBase>(loadingDialog);
			} else {
				ManagerBase<NorneFen.UI.UIManager>.instance.StartLoadingScene();
			}
			
			// Waiting a frame lets the loading UI appear before the load call.
			yield return null;
			
			Application.LoadLevelAsync(scene);
		}
		
		public void ClearHistory(bool includeCurrent) {
			mLevelHistory.Clear();
			
			if (!includeCurrent) {
				mLevelHistory.Add(Application.loadedLevelName);
			}
		}
		
		public void RemoveHistory(string levelName) {
			for (int i = 0; i < mLevelHistory.Count; i++) {
				if (mLevelHistory[i] == levelName) {
					// Drops the first occurrence and everything after it, e.g. [A, B, C] with B
					// leaves [A]; an absent name changes nothing.
					mLevelHistory.RemoveRange(i, mLevelHistory.Count - i);
					break;
				}
			}
		}
		
		protected virtual void OnLevelWasLoaded() {
			RemoveHistory(Application.loadedLevelName);
			mLevelHistory.Add(Application.loadedLevelName);
		}
	}
}
