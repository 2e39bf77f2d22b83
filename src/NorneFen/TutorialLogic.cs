using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace NorneFen
{
	namespace GGame
	{
		/// <summary>
		/// Runs the scripted tutorial of a level while the game logic plays it. When the game enters
		/// Playing, the coroutine named "ProcessTutorial_Level_" + level is started if the subclass
		/// has one and the level's tutorial has not been finished before; a finished tutorial is
		/// remembered in PlayerPrefs and not shown again. The script shows texts and cells to touch
		/// and waits for the player: waitForTouch ends on any touch, mWaitingInput on a press of one
		/// of the cells shown (or of any cell while mWaitForAllInputs is set; while it is not, a
		/// press on another cell is refused). A disabled tutorial does not start.
		/// </summary>
		public class TutorialLogic : MonoBehaviour
		{
			public const string KEY_TutorialPrefix = "Tutorial_";

			public GameLogic gameLogic;

			/// <summary>
			/// The text box; its label shows the localized tutorial text.
			/// </summary>
			public GameObject objectText;
			public UILabel labelText;

			/// <summary>
			/// Marker copied onto each cell to touch.
			/// </summary>
			public GameObject touchTemplate;

			[System.NonSerialized]
			public bool waitForTouch;

			protected bool mWaitForAllInputs = true;
			protected TutorialInputType mWaitingInput = TutorialInputType.None;

			List<UIGridItemData> mTouchCells = new List<UIGridItemData>();
			List<GameObject> mTouchMarkers = new List<GameObject>();
			Coroutine mTutorial;

			protected virtual void Start()
			{
				HideAll();

				gameLogic.onChangeStatus.Add(OnChangeGameStatus);
				gameLogic.gameGrid.onProcessedInput.Add(OnProcessedInput);
				gameLogic.gameGrid.acceptInput = itemData => mWaitingInput == TutorialInputType.None || mWaitForAllInputs || mTouchCells.Contains(itemData);
			}

			protected virtual void OnDestroy()
			{
				if (gameLogic) {
					gameLogic.onChangeStatus.Remove(OnChangeGameStatus);
					if (gameLogic.gameGrid)
						gameLogic.gameGrid.onProcessedInput.Remove(OnProcessedInput);
				}
			}

			/// <summary>
			/// A touch anywhere on the tutorial (its collider) ends a wait for a touch.
			/// </summary>
			protected virtual void OnClick()
			{
				waitForTouch = false;
			}

			protected virtual void OnChangeGameStatus(GameLogicStatus prevStatus, GameLogicStatus nextStatus)
			{
				if (nextStatus == GameLogicStatus.Playing) {
					string level = gameLogic.level;
					string name = "ProcessTutorial_Level_" + level;
					if (mTutorial == null && enabled && !IsLevelTutorialSkip(level) && GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
						mTutorial = StartCoroutine(ProcessTutorial(level, StartCoroutine(name)));
				} else if (mTutorial != null && prevStatus == GameLogicStatus.Playing) {
					// The stage ended before the script did.
					StopAllCoroutines();
					mTutorial = null;
					HideAll();
				}
			}

			IEnumerator ProcessTutorial(string level, Coroutine tutorial)
			{
				yield return tutorial;

				HideAll();
				mTutorial = null;
				PlayerPrefs.SetInt(KEY_TutorialPrefix + level, 1);
			}

			public bool IsLevelTutorialSkip(string level)
			{
				return PlayerPrefs.GetInt(KEY_TutorialPrefix + level, 0) != 0;
			}

			void OnProcessedInput(bool pop, UIGridItemData itemData)
			{
				waitForTouch = false;

				if (mWaitingInput != TutorialInputType.None && (mWaitForAllInputs || mTouchCells.Contains(itemData)))
					mWaitingInput = TutorialInputType.None;
			}

			public void ShowText(string key)
			{
				if (objectText)
					objectText.SetActive(true);
				if (labelText)
					labelText.text = LocalizationManager.instance.Get(key);
			}

			/// <summary>
			/// Shows a cell to touch; without extra the cells shown before are forgotten first.
			/// </summary>
			public void ShowTouchCell(int row, int column, bool extra)
			{
				if (!extra)
					HideTouchCells();

				UIGridItemData itemData = gameLogic.gameGrid.GetItemData(row, column);
				mTouchCells.Add(itemData);

				if (touchTemplate && itemData != null && itemData.gridItem) {
					GameObject marker = (GameObject)Instantiate(touchTemplate);
					marker.name = touchTemplate.name + "(" + row + "," + column + ")";
					marker.transform.parent = touchTemplate.transform.parent;
					marker.transform.position = itemData.gridItem.transform.position;
					marker.SetActive(true);
					mTouchMarkers.Add(marker);
				}
			}

			public void HideAll()
			{
				if (objectText)
					objectText.SetActive(false);
				HideTouchCells();
			}

			void HideTouchCells()
			{
				foreach (GameObject marker in mTouchMarkers)
					Destroy(marker);
				mTouchMarkers.Clear();
				mTouchCells.Clear();
			}
		}
	}
}
