/*
 * Displays the non-hidden game items as a one-row storage list and runs the select, buy, aim and
 * use cycle for them. Clicking a usable item makes it pendingUseItem. If none are owned,
 * ProcessPurchase first loops on the purchase dialog. PlayPendingFX then lowers the music, plays
 * the item's effect and may spawn a grid cursor at a cell chosen by a heuristic. While an item is
 * pending, OnPreOpenCell turns grid taps into cursor moves. ConfirmUseItem or CancelUseItem ends
 * the cycle by clearing pendingUseItem, whose setter restores the volume and toggles the panels.
 * Start subscribes to inventory and game-logic events, and OnDestroy removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.Util;

namespace PopStarArcade {
	public class UIItemInventory : UIItemStorage {
		/// <summary>
		/// Extra objects shown while an item is pending; the first one also becomes the parent of
		/// the item's second particle system.
		/// </summary>
		public GameObject[] useItemObjects = new GameObject[0];
		/// <summary>
		/// BGM volume factor applied while an item is pending; 0.3 by default.
		/// </summary>
		public float volumeScale = 0.3f;
		
		private bool mIsPlaying = false;
		
		protected ItemInstance mPendingUseItem = null;
		protected PSACellCursor mCursor = null;
		private iTweenDebut mDebutThis = null;
		
		[DataObservable]
		public ItemInstance pendingUseItem {
			get {return mPendingUseItem;}
			set {
				mPendingUseItem = value;
				// A non-null item notifies data observers. Null calls ScaleVolume without the
				// factor that PlayPendingFX applied.
				if (mPendingUseItem != null) {
					UpdateData();
				} else {
					ManagerBase<SoundManager>.instance.ScaleVolume(SoundType.BGM);
				}

				// Panel toggling runs only when useItemObjects is not empty; with none configured,
				// this panel keeps its current state.
				if (useItemObjects.Length > 0) {
					foreach (GameObject item in useItemObjects) {
						iTweenDebut debut = item.GetComponent<iTweenDebut>();
						// Objects with a tween are activated, enabled, and hidden through the
						// tween only when the item is cleared. Objects without a tween are simply
						// shown while an item is pending.
						if (debut) {
							
							if (!item.activeSelf)
								item.SetActive(true);
							debut.enabled = true;
							if (mPendingUseItem == null) {
								debut.Hide();
							}
						} else {
							item.SetActive(mPendingUseItem != null);
						}
					}
					// This panel does the reverse: it is hidden while an item is pending and shown
					// again afterwards, through its own tween if it has one.
					if (mDebutThis) {
						if (!this.gameObject.activeSelf)
							this.gameObject.SetActive(true);
						mDebutThis.enabled = true;
						if (mPendingUseItem != null) {
							mDebutThis.Hide();
						}
					} else {
						this.gameObject.SetActive(mPendingUseItem == null);
					}
				}
			}
		}
		
		protected override void Start () 
		{
			base.Start();
			
			RefreshItems();
			
			// Use objects start hidden until an item becomes pending.
			foreach (GameObject item in useItemObjects) {
				item.SetActive(false);
			}
			
			mDebutThis = this.GetComponent<iTweenDebut>();
			
			// Each registration here has a matching removal in OnDestroy, which null-checks
			// managers that may already be destroyed.
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.InventoryUpdate, OnUpdateInventory);

			PSALogic.instance.onPreOpenCell.Add(OnPreOpenCell);
			PSALogic.instance.onChangeStatus.Add(OnChangeLogicStatus);
		}
		
		protected override void OnDestroy () 
		{
			base.OnDestroy();
			
			if (ManagerBase<EventManagerBase<EventType>>.instance) {
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.InventoryUpdate, OnUpdateInventory);
			}
			
			if (PSALogic.instance) {
				PSALogic.instance.onPreOpenCell.Remove(OnPreOpenCell);
				PSALogic.instance.onChangeStatus.Remove(OnChangeLogicStatus);
			}
		}

		public void UpdateCursor() {
			// Acts only while a cursor exists and the primary mouse button is held.
			if (mCursor && Input.GetMouseButton(0)) {
				int row, col;
				UIGridItemData cellData;

				// Converts the last UI hit point into the grid's local space so GetItemData can
				// find the cell under it. Empty cells are ignored and the cursor stays where it
				// was.
				Vector3 v = PSALogic.instance.gameGrid.itemTemplate.transform.parent.InverseTransformPoint(UICamera.lastHit.point);
				bool foundCell = PSALogic.instance.gameGrid.GetItemData(v, out row, out col, out cellData);
				if (foundCell && !(cellData as PSACellInfo).isEmpty) {
					mCursor.MoveToItem(row, col);
				}
			}
		}

		private void OnUpdateInventory(EventType eventType, System.Object arg) {
			if (eventType == EventType.InventoryUpdate) {
				RefreshItems();
			}
		}

		public void ConfirmUseItem() {
			// Ignored while nothing is pending or while this panel's show or hide tween is
			// running, so a tap during a transition is dropped.
			if (pendingUseItem == null || (mDebutThis && (mDebutThis.hiding || mDebutThis.showing))) return;

			Debug.Log("ConfirmUseItem() : " + pendingUseItem.template.itemName);
			
			// Each item type logs a confirm event and a fixed price; other item functions log
			// nothing.
			switch (pendingUseItem.gameItem.itemFunction) {
			case GameItemFunction.Undo:
				AlvaraHelper.TD_Event("使用物品","本杰明之钟",true);
				AlvaraHelper.TD_OnUse("本杰明之钟",5);
				break;
			case GameItemFunction.Shuffle:
				AlvaraHelper.TD_Event("使用物品","赌徒之手",true);
				AlvaraHelper.TD_OnUse("赌徒之手",4);
				break;
			case GameItemFunction.Hammer:
				AlvaraHelper.TD_Event("使用物品","雷神之锤",true);
				AlvaraHelper.TD_OnUse("雷神之锤",8);
				break;
			}
			
			pendingUseItem.gameItem.useFX.Stop();
			pendingUseItem.gameItem.loopFX.Stop();

			if (pendingUseItem.gameItem.loopFX.particleSystem2) {
				pendingUseItem.gameItem.loopFX.particleSystem2.Clear();
			}
			
			// Uses the item on the cursor's cell, or with no cell if no cursor was spawned. This
			// must run before pendingUseItem is cleared, because clearing drops the reference and
			// triggers the setter's volume and panel changes.
			pendingUseItem.UseItem(mCursor ? PSALogic.instance.GetCellInfo(mCursor.row, mCursor.column) : null);

			pendingUseItem = null;
			
			// The cursor is removed from the grid and forgotten, so the next item spawns a new
			// one.
			if (mCursor) {
				PSALogic.instance.gameGrid.RemoveMover(mCursor);
				mCursor = null;
			}
		}
		
		public void CancelUseItem() {
			if (pendingUseItem == null || (mDebutThis && (mDebutThis.hiding || mDebutThis.showing))) return;
			
			Debug.Log("CancelUseItem() : " + pendingUseItem.template.itemName);
			
			// Same teardown as ConfirmUseItem, but it logs a cancel event and never calls UseItem.
			switch (pendingUseItem.gameItem.itemFunction) {
			case GameItemFunction.Undo:
				AlvaraHelper.TD_Event("使用物品","本杰明之钟",false);
				break;
			case GameItemFunction.Shuffle:
				AlvaraHelper.TD_Event("使用物品","赌徒之手",false);
				break;
			case GameItemFunction.Hammer:
				AlvaraHelper.TD_Event("使用物品","雷神之锤",false);
				break;
			}

			pendingUseItem.gameItem.useFX.Stop();
			pendingUseItem.gameItem.loopFX.Stop();
			
			if (pendingUseItem.gameItem.loopFX.particleSystem2) {
				pendingUseItem.gameItem.loopFX.particleSystem2.Clear();
			}

			pendingUseItem = null;
			
			if (mCursor) {
				PSALogic.instance.gameGrid.RemoveMover(mCursor);
				mCursor = null;
			}
		}

		private void OnChangeLogicStatus(
			NorneFen.GGame.GameLogicStatus prevStatus,
			NorneFen.GGame.GameLogicStatus nextStatus
			) {
			// A change of game state can change whether each item is usable, so every item is
			// checked again.
			foreach (ItemInstance item in mItemInstances) {
				item.UpdateUsable();
			}
		}

		private void OnPreOpenCell(PSACellInfo cellInfo, ref bool open) {
			if (pendingUseItem == null) return;

			// While an item is pending, the tapped cell is not opened; the tap moves the cursor
			// there instead, which is how the player aims the item.
			open = false;
			if (mCursor) {
				mCursor.MoveToItem(cellInfo.row, cellInfo.column);
			}
		}

		private void RefreshItems() {
			NorneFen.ItemTemplate[] items = ItemManager.instance.GetItemTemplates(ItemType.Game);
			List<GameItem> gameItems = new List<GameItem>();

			foreach (GameItem item in items) {
				if (item && !item.hidden) {
					gameItems.Add(item);
				}
			}

			// For example, four game templates with one hidden give a 1 by 3 grid. Owned items
			// come from ItemManager; the others get a new instance.
			rows = 1;
			columns = gameItems.Count;
			mItemInstances = new ItemInstance[rows, columns];
			for (int i = 0; i < gameItems.Count; i++) {
				mItemInstances[0,i] = ItemManager.instance.GetItem(gameItems[i]);
				if (mItemInstances[0,i] == null) {
					mItemInstances[0,i] = new ItemInstance(gameItems[i]);
				}
			}

			// The UI list is rebuilt because mItemInstances has just been replaced.
			ClearList();
			InitList();
		}
		
		public override void OnClickItem(UIStorageItem item) {
			// Clicks are dropped while item input is ignored, the game is not in Playing status,
			// stars are popping, the grid is busy, or another item is pending.
			if (ItemManager.instance.ignoreItemInput ||
			    PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing ||
			    PSALogic.instance.isPopping || PSALogic.instance.gameGrid.isBusy ||
			    pendingUseItem != null
			    ) return;
			if (mDebutThis && (mDebutThis.hiding || mDebutThis.showing)) return;
			
			Debug.Log("OnClickItem() : " + item.itemInstance.template.itemName);
			// Kept so PlayPendingFX can attach particles to the clicked slot when there are no
			// useItemObjects.
			mClickedItem = item;
			
			ItemInstance thisItem = item.itemInstance as ItemInstance;
			if (!thisItem.isUsable) return;

			// Set before the count check because ProcessPurchase reads the pending item. Setting
			// it also fires the setter, which can deactivate this panel.
			pendingUseItem = thisItem;
			if (thisItem.itemCount <= 0) {
				// The coroutine runs on ItemManager because the setter may have just deactivated
				// this object, and a coroutine started on an inactive object would not run.
				ItemManager.instance.StartCoroutine(ProcessPurchase());
			}
			else {
				pendingUseItem = thisItem;
				PlayPendingFX();
			}
		}
		
		private bool mCancelPurchase = false;
		private UIStorageItem mClickedItem;

		private IEnumerator ProcessPurchase() {
			// Loops until the count is positive, reopening the dialog whenever it closes without
			// the purchase having arrived.
			while (pendingUseItem.itemCount <= 0) {
				UIDlgPurchaseItem dlgItem = UIManager.instance.OpenDialog(DialogType.PurchaseItem) as UIDlgPurchaseItem;
				if (dlgItem.buttonClose) {
					dlgItem.buttonClose.onClick.Add(OnCancelPurchase);
				}
				if (!dlgItem.showCloseButton) {
					dlgItem.AddLabelButton("Cancel", "Blue", true, OnCancelPurchase);
				}
				dlgItem.onPurchaseItem += ItemManager.instance.OnBuyItem;
				// Items bought with coins show the coin item in the dialog instead of the item
				// itself.
				dlgItem.itemTemplate = pendingUseItem.itemTemplate.purchaseByCoin ? ItemManager.instance.coinItem.itemTemplate : pendingUseItem.template;

				// Reset each round; OnCancelPurchase sets it through the close or Cancel button.
				mCancelPurchase = false;
				// Waits one frame at a time until no dialog is on top.
				while (Generic.topDialog) {
					yield return null;
				}

				// Cancelling clears the pending item, which runs the setter's restore logic, and
				// ends the cycle without playing effects.
				if (mCancelPurchase) {
					pendingUseItem = null;
					yield break;
				}
			} 

			PlayPendingFX();
		}
		
		private void OnCancelPurchase(UIDialogBase dlg, System.Object arg) {
			mCancelPurchase = true;
		}
		
		private void PlayPendingFX() {
			if (pendingUseItem == null) {
				return;
			}

			// Lowers the music; the setter's ScaleVolume call on clearing is the counterpart.
			ManagerBase<SoundManager>.instance.ScaleVolume(SoundType.BGM, volumeScale);
			
			pendingUseItem.gameItem.useFX.parent = GameFXManager.instance.fxPanelCell.transform;
			pendingUseItem.gameItem.useFX.fxPanel = GameFXManager.instance.fxPanelCell;
			// The second particle system is attached to the first use object if there is one,
			// otherwise to the clicked slot.
			pendingUseItem.gameItem.useFX.psParent2 = 
				useItemObjects.Length > 0 ? useItemObjects[0].transform : mClickedItem.transform;
			
			pendingUseItem.gameItem.useFX.psPanel2 = GameFXManager.instance.fxPanelCell;
			
			pendingUseItem.gameItem.loopFX.parent = GameFXManager.instance.fxPanelCell.transform;
			pendingUseItem.gameItem.loopFX.fxPanel = GameFXManager.instance.fxPanelCell;
			pendingUseItem.gameItem.loopFX.psParent2 = 
				useItemObjects.Length > 0 ? useItemObjects[0].transform : mClickedItem.transform;

			pendingUseItem.gameItem.loopFX.psPanel2 = GameFXManager.instance.fxPanelCell;

			// Only the looping effect is played here; useFX is only configured.
			pendingUseItem.gameItem.loopFX.Play(GameFXManager.instance);
					
			// A cursor is spawned only for items that target a cell and have a cursor template.
			if (pendingUseItem.gameItem.needCell && pendingUseItem.gameItem.cursor) {
				SpawnCursor(pendingUseItem.gameItem.cursor);
			}
		}

		private void GetCursorCell(ref int row, ref int col) {
			PSAGrid gameGrid = PSALogic.instance.gameGrid;
			PSACellInfo bestCell = null;
			// Picks the normal star cell nearest to the given row and column by Manhattan
			// distance; ties keep the first cell found in row-major order. From (3,3), a star at
			// (2,3) at distance 1 beats one at (5,5) at distance 4.
			int bestDist = int.MaxValue;
			for (int i = 0; i < gameGrid.rows; ++i) {
				for (int j = 0; j < gameGrid.columns; ++j) {
					PSACellInfo cell = gameGrid.GetCellInfo(i, j);
					if (cell == null || cell.cellStatus != GameCellStatus.Normal ||
					    !cell.isStar) continue;

					int dist = Mathf.Abs(row - cell.row) + Mathf.Abs(col - cell.column);
					if (bestCell == null || bestDist > dist) {
						bestCell = cell;
						bestDist = dist;
					}
				}
			}
			row = bestCell.row;
			col = bestCell.column;
		}

		private bool checkCellType(PSACellInfo cell){
			return cell != null && cell.cellStatus == GameCellStatus.Normal && cell.isStar;
		}

		private void GetCurrentBestCell(ref int row, ref int col) {
			PSAGrid gameGrid = PSALogic.instance.gameGrid;
			PSACellInfo bestCell = null;
			// Scores candidate cells and writes out the position of the best one. If nothing
			// qualifies, row and col keep the caller's values.
			int cell_count = -1;
			// Starts at row 1 because each candidate needs a star in the row above.
			for (int i = 1; i < gameGrid.rows; ++i) {
				for (int j = 0; j < gameGrid.columns; ++j) {
					PSACellInfo cell = gameGrid.GetCellInfo(i, j);
					if (cell == null || cell.cellStatus != GameCellStatus.Normal ||
					    !cell.isStar) continue;
					
					if(cell.neighborCount > 1)continue;//不需要处理大于2个的cell

					if(cell.cellType != GameCellType.Star)continue;//除了普通星星，其他都不能作为个数
					
					// The score counts how many of the left, right and bottom neighbours are
					// normal stars that match the upper star's type or are Weather or Letter
					// cells. With the upper star red, left red, right blue and bottom Weather, the
					// score is 2.
					int currentcount = 0;
					PSACellInfo upper = gameGrid.GetCellInfo(cell.row - 1, cell.column);
					if(!checkCellType(upper))continue;// 在上面的星星不存在，跳过
					int typea = upper.starType;
					
					// A candidate is skipped when the star above it has the same type as the
					// candidate.
					if(typea == cell.starType)continue;
					PSACellInfo left = gameGrid.GetCellInfo(cell.row, cell.column -1);
					if(checkCellType(left)){
						if(left.starType == typea || left.cellType == GameCellType.Weather || left.cellType == GameCellType.Letter){
							currentcount ++;
						}
					}
					//计算right
					PSACellInfo right = gameGrid.GetCellInfo(cell.row, cell.column + 1);
					if(checkCellType(right)){
						if(right.starType == typea || right.cellType == GameCellType.Weather || right.cellType == GameCellType.Letter){
							currentcount ++;
						}
					}
					//计算bottom
					PSACellInfo bottom = gameGrid.GetCellInfo(cell.row + 1, cell.column);
					if(checkCellType(bottom)){
						if(bottom.starType == typea || bottom.cellType == GameCellType.Weather || bottom.cellType == GameCellType.Letter){
							currentcount ++;
						}
					}					
					// The comparison is strictly greater, so the first cell scanned wins a tie.
					if(bestCell == null || currentcount > cell_count){
						bestCell = cell;
						cell_count = currentcount;
					}
				}
			}
			if(bestCell != null){
				row = bestCell.row;
				col = bestCell.column;
			}
		}
		
		private void SpawnCursor(UIGridItem cursorTemplate) {
			PSAGrid gameGrid = PSALogic.instance.gameGrid;
			// Position used when GetCurrentBestCell finds no candidate.
			int row = 9;
			int col = 0;
			GetCurrentBestCell(ref row, ref col);

			mCursor = gameGrid.SpawnMover(cursorTemplate, row, col) as PSACellCursor;

			// Gives the cursor the material of the cell effects panel.
			Generic.SetUIMaterial(mCursor.gameObject, GameFXManager.instance.fxPanelCell, 0);
		}
	}
}
