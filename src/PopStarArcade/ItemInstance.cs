/*
 * Defines the shop and game items: store sale entries, template subclasses for coins, hearts,
 * in-game tools and other items, and an instance type whose count may be backed by coins. When a
 * template counts by coin, an instance's count is derived from the coin item's count divided by
 * the coin cost, and setting it rewrites the coin count. Otherwise the base count is used and
 * items are saved. Heart templates run a regeneration timer that adds hearts per elapsed interval
 * up to the maximum. SingleItem gives typed access to the first template of an item type through
 * ItemManager.
 */
using System;
using NorneFen;
using UnityEngine;
using System.Collections;
using NorneFen.Network;

namespace PopStarArcade {

/// <summary>
/// One store product for a template. The store title, price and description are not serialized;
/// they are filled in through the IProduct setters.
/// </summary>
[Serializable]
public class ItemSaleData : NorneFen.Billing.IProduct {
	public ItemTemplate itemTemplate;
	
	public string storeId;
	[NonSerialized]
	public string storeTitle;
	[NonSerialized]
	public string storePrice;
	[NonSerialized]
	public string storeDesc;
	
	public int count;
	public float price;
	public string comment = string.Empty;

#region IProduct implementation
	public string productId { get { return storeId; } }
	public string productTitle { get { return storeTitle; } set { storeTitle = value; } }
	public string productPrice { get { return storePrice; } set { storePrice = value; } }
	public string productDesc { get { return storeDesc; } set { storeDesc = value; } }
	public bool isConsumable { get { return false; } }
	/// <summary>
	/// Always reports not purchased; assigned values are discarded.
	/// </summary>
	public bool isPurchased { get { return false; } set {} }
#endregion
}

public class ItemTemplate : NorneFen.ItemTemplate {
	public int initCount;
	[DataObservable]
	public int maxCount;
	public bool purchaseByCoin = true;
	public bool countByCoin = true;
	[DataObservable]
	public int coins = 1;
	
	public ItemSaleData[] saleData = new ItemSaleData[0];
	
	[DataObservable]
	[HideInInspector]
	public string shopIconName = string.Empty;
	
	[DataObservable]
	[HideInInspector]
	public string shopSmallIconName = string.Empty;
	
	/// <summary>
	/// Requires the global coin flag, this template's flag and a positive coin cost. The positive
	/// cost also keeps the division in ItemInstance.itemCount from dividing by zero.
	/// </summary>
	public bool useCoin { get { return ItemManager.instance.useCoin && countByCoin && coins > 0; } }

	/// <summary>
	/// Back-links every sale entry to this template, so a product reached through the store can
	/// find its item.
	/// </summary>
	protected virtual void Awake() {
		foreach (var data in saleData) {
			data.itemTemplate = this;
		}
	}

	public virtual void OnCountChanged(ItemInstance itemInstance) {}
}

public class CoinItem : ItemTemplate {
	public override void OnCountChanged(ItemInstance itemInstance) {
		base.OnCountChanged(itemInstance);
		// A change in coins changes every coin-derived count, so all item counts are refreshed.
		ItemManager.instance.UpdateItemCounts();
	}
}

public class GameItem : ItemTemplate {
	/// <summary>
	/// Indexed by (int)itemFunction; a nonzero entry means that function needs a target cell. There
	/// must be an entry for every function value used.
	/// </summary>
	public static int[] needCells = new int[] {
		0,
		0,
		0,
		1,
		0,
		0,
		1,
	};
	
	public bool hidden;
	public GameItemFunction itemFunction;
	public PSACellCursor cursor;
	public GameFX2 useFX = new GameFX2();
	public GameFX2 loopFX = new GameFX2();
	public GameFX cellFX = new GameFX();

	public bool needCell { get { return ! needCells[(int) itemFunction].Equals(0); } }
}

public class HeartItem : ItemTemplate {
	public int regenerationMinutes = 10;
	
	[NonSerialized]
	[DataObservable]
	public string remainTime;
	
	public TimerData regenerationTimer = new TimerData();

	protected override void Awake() {
		base.Awake();
		// Notifies once per second, which drives the remainTime countdown text.
		regenerationTimer.notifyMSecGap = 1000;
		regenerationTimer.onNotify.Add(OnTimer);
	}
	
	protected virtual void Start() {
		// Registered here and unregistered in OnDestroy, which also detaches the notify handler.
		ManagerBase<NorneFen.TimerManager>.instance.RegisterTimer(regenerationTimer);
		CheckPlay();
	}
	
	protected virtual void OnDestroy() {
		if (ManagerBase<NorneFen.TimerManager>.instance) {
			ManagerBase<NorneFen.TimerManager>.instance.UnregisterTimer(regenerationTimer);
		}
		if (regenerationTimer != null) {
			regenerationTimer.onNotify.Remove(OnTimer);
		}
	}

	public override void OnCountChanged(ItemInstance itemInstance) {
		base.OnCountChanged(itemInstance);
		// Regeneration restarts while below the maximum; at it, the countdown clears and stops.
		if (itemInstance.itemCount <= maxCount) CheckPlay();
	}

	public void CheckPlay() {
		// Uses the same clock, UTC or local, that the timer was configured with.
		CheckPlay(regenerationTimer.useUtc ? Clock.UtcNow : Clock.Now, false);
	}

	/// <summary>
	/// At or above the maximum, it clears the countdown and stops the timer. Below it, the timer
	/// starts only when forced or idle, so a running countdown is not reset.
	/// </summary>
	public void CheckPlay(System.DateTime startTime, bool force) {
		if (ItemManager.instance.heartItem.itemCount >= maxCount) {
			remainTime = string.Empty;
			UpdateData("remainTime", remainTime);
			regenerationTimer.Stop();
		} else
		if (force || ! regenerationTimer.isActive) {
			Play(startTime);
		}
	}
	
	protected void Play() {
		Play(regenerationTimer.useUtc ? Clock.UtcNow : Clock.Now);
	}
	
	/// <summary>
	/// Credits the hearts earned since startTime. For example, with 10-minute intervals, 25 minutes
	/// elapsed and 2 of 5 hearts, step is 2. Since 2 + 2 &lt; 5, the timer restarts 5 minutes into
	/// its interval and the count becomes 4. The int cast applies to TotalMinutes before the
	/// integer division.
	/// </summary>
	protected void Play(System.DateTime startTime) {
		var itemCount = ItemManager.instance.heartItem.itemCount;
		if (itemCount >= maxCount) return;
		var diffTime = (regenerationTimer.useUtc ? Clock.UtcNow : Clock.Now) - startTime;
		int step = (int) diffTime.TotalMinutes / regenerationMinutes;
		if (step == 0) {
			// Less than one interval has passed, so a single countdown runs from startTime, moving
			// the count to one more.
			regenerationTimer.Start(startTime, TimeSpan.FromMinutes(regenerationMinutes), itemCount, itemCount + 1);
		} else
		if (itemCount + step >= maxCount) {
			// Enough intervals have passed to reach the maximum, so all steps are added and no
			// countdown starts here.
			ItemManager.instance.heartItem.itemCount += step;
		} else {
			var intervalTime = TimeSpan.FromMinutes(regenerationMinutes);
			// Leaves only the part of the current interval already used, e.g. 25 minutes becomes
			// 5: the current interval began 5 minutes ago, so the next heart is due in 5.
			for (int i = 0; i < step; i ++) {
				diffTime -= intervalTime;
			}
			regenerationTimer.Start((regenerationTimer.useUtc ? Clock.UtcNow : Clock.Now) - diffTime, intervalTime, itemCount, itemCount + 1);
			ItemManager.instance.heartItem.itemCount += step;
		}
	}

	/// <summary>
	/// Formats the remaining time as minutes and seconds, for example 4 min 7 s as "04:07", and
	/// shows nothing once it is negative. One heart is added only when the timer has finished: it
	/// must be no longer active and not just started.
	/// </summary>
	void OnTimer(TimerData timer) {
		var remainSpan = timer.remainTime;
		if (remainSpan.TotalMilliseconds < 0) {
			remainSpan = TimeSpan.Zero;
			remainTime = string.Empty;
		} else {
			remainTime = remainSpan.Minutes.ToString("D2") + ":" + remainSpan.Seconds.ToString("D2");
		}
		UpdateData("remainTime", remainTime);
		if (timer.justStarted || timer.isActive) return;
		ItemManager.instance.heartItem.itemCount ++;
	}
}

public class ResurrectItem : ItemTemplate {
}

public class RetryItem : ItemTemplate {
}

public class SaveItem : ItemTemplate {
	public int maxStage = 5;
}

/// <summary>
/// An item instance whose template decides whether its count lives in this instance or in the coin
/// balance.
/// </summary>
public class ItemInstance : NorneFen.ItemInstance {
	public ItemInstance(NorneFen.ItemTemplate it) : base(it) {
	}

	[DataObservable]
	public ItemTemplate itemTemplate { get { return template as ItemTemplate; } }
	
	public GameItem gameItem { get { return template as GameItem; } }
	public RetryItem retryItem { get { return template as RetryItem; } }
	public SaveItem saveItem { get { return template as SaveItem; } }
	public CoinItem coinItem { get { return template as CoinItem; } }
	public HeartItem heartItem { get { return template as HeartItem; } }

	public override int itemCount { 
		get {
			// For example, 150 coins at 50 coins each gives 3; partial amounts are floored.
			if (itemTemplate.useCoin) return Mathf.FloorToInt(ItemManager.instance.coinItem.itemCount / (float) itemTemplate.coins);
			return base.itemCount;
		}
		set {
			// A maxCount of zero or less means no cap.
			if (itemTemplate.maxCount > 0) value = Mathf.Min(value, itemTemplate.maxCount);
			// Compares against the derived count, so an unchanged value triggers no callback and
			// no save.
			if (itemCount == value) return;
			if (itemTemplate.useCoin) {
				var coins = ItemManager.instance.coinItem.itemCount;
				// Keeps the coins that do not add up to a whole item. For example, 130 coins at 50
				// each leave 30; setting the count to 1 makes 50 + 30 = 80 coins.
				var extra = coins % itemTemplate.coins;
				ItemManager.instance.coinItem.itemCount = itemTemplate.coins * value + extra;
			} else {
				base.itemCount = value;
			}
			itemTemplate.OnCountChanged(this);
			// Coin-based counts were written to the coin item above, so only directly stored
			// counts are saved here.
			if (! itemTemplate.useCoin && ManagerBase<PSADataManager>.instance) {
				ManagerBase<PSADataManager>.instance.gameData.SaveItems();
			}
		}
	}

	/// <summary>
	/// Only game items are usable, and only while the game is Playing. Undo also needs the logic to
	/// allow an undo.
	/// </summary>
	public override bool isUsable {
		get {
			var item = gameItem;
			if (! item) return false;
			if (! PSALogic.instance) return false;
			if (PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing) return false;
			switch (item.itemFunction) {
			case GameItemFunction.Undo:
				return PSALogic.instance.canUndo;
			}
			return true;
		}
	}

#region HammerItem
	/// <summary>
	/// Needs at least one item and general usability. Functions that need no cell are usable
	/// without a target.
	/// </summary>
	public virtual bool IsUsable(PSACellInfo cellInfo) {
		if (itemCount <= 0) return false;
		if (! isUsable) return false;
		if (gameItem != null) {
			if (! gameItem.needCell) return true;
			switch (gameItem.itemFunction) {
			case GameItemFunction.Hammer:
			case GameItemFunction.Paint:
				// The hammer and the paint work only on star cells; any other function that needs a
				// cell is not usable.
				return cellInfo.isStar;
			}
		}
		return false;
	}

	public void UpdateUsable() {
		// isUsable is computed, so observers are notified explicitly when its inputs change.
		UpdateData("isUsable");
	}
	
	public virtual void UseItem(PSACellInfo cellInfo) {
		if (gameItem != null) {
			// The coroutine is hosted on the game logic object rather than on this plain instance.
			PSALogic.instance.StartCoroutine(ProcessUseItem(cellInfo));
		}
	}
#endregion

	/// <summary>
	/// Clears the selection, plays the use and cell effects, then applies the function. The count
	/// drops only when the effect took place: Undo only on success, and Paint only inside its
	/// helper when a star is chosen. Any change is logged to the network before the game-end check
	/// is flagged.
	/// </summary>
	protected virtual IEnumerator ProcessUseItem(PSACellInfo cellInfo) {
		if (gameItem == null) yield break;
		PSALogic.instance.gameGrid.ClearSelection();
		if (gameItem.needCell) gameItem.useFX.Play(cellInfo.cell);
		if (cellInfo != null) {
			gameItem.cellFX.parent = cellInfo.cell.transform;
			gameItem.cellFX.fxPanel = GameFXManager.instance.fxPanelCell;
			gameItem.cellFX.Play(cellInfo.cell);
		}
		// Kept so the log can report how many items the use consumed.
		var oldCount = itemCount;
		switch (gameItem.itemFunction) {
		case GameItemFunction.Undo:
			if (PSALogic.instance.UndoGameActions()) {
				itemCount --;
			}
			break;
		case GameItemFunction.Shuffle:
			PSALogic.instance.gameGrid.ShuffleCells(PSAGrid.ShuffleType.Replace, UnityEngine.Random.Range(1, 100), 1, gameItem.useFX.audioClip);
			itemCount --;
			break;
		case GameItemFunction.Hammer:
			var hammer = PSALogic.instance.ProcessPopCells(cellInfo, true);
			while (hammer.MoveNext()) yield return hammer.Current;
			itemCount --;
			break;
		case GameItemFunction.Paint:
			var painter = ProcessPaintItem(cellInfo);
			while (painter.MoveNext()) yield return painter.Current;
			break;
		}
		if (itemCount != oldCount) {
			// For coin-based items, the remaining amount reported is the coin balance.
			NorneFen.ManagerBase<NetworkManager>.instance.UploadLogCount(itemTemplate.itemName,
				"UseItem", string.Empty, oldCount - itemCount,
				itemTemplate.useCoin ? ItemManager.instance.coinItem.itemCount : itemCount);
		}
		PSALogic.instance.checkGameEnd = true;
		GameFXManager.instance.PostCellChanged();
	}

	/// <summary>
	/// Waits for the painter dialog to finish. A starType of 0 means nothing was chosen, so the
	/// cell and the count stay as they were.
	/// </summary>
	IEnumerator ProcessPaintItem(PSACellInfo cellInfo) {
		var dialog = UIManager.instance.OpenDialog<UIDlgSelectPainter>(DialogType.SelectPainter);
		while (! dialog.done) {
			yield return null;
		}
		if (dialog.starType != 0) {
			cellInfo.cellType = GameCellType.Star;
			cellInfo.subType = dialog.starType;
			PSALogic.instance.checkGameEnd = true;
			itemCount --;
		}
		dialog.CloseDialog();
	}
}

[Serializable]
public class ItemDictionary : SerializableDictionary<string, ItemInstance> { }

/// <summary>
/// Typed handle for the first template of one item type. Its guid is resolved lazily through
/// ItemManager and cached.
/// </summary>
public class SingleItem<T> : IDataContainer where T : ItemTemplate {
	DataManager.DataClass mDataClass;
	public readonly ItemType itemType;
	string mItemGuid;
	
	public SingleItem(ItemType itemType) {
		this.itemType = itemType;
	}

#region IDataContainer implementation
	public DataManager.DataClass dataClass {
		get {
			// Resolved and cached only once the DataManager exists; before that, the value stays
			// null.
			if (mDataClass == null && ManagerBase<DataManager>.instance) {
				mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
			}
			return mDataClass;
		}
	}
	public string[] dataNames { get { return dataClass.dataNames; } }

	public void UpdateData() { if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this); }
	public void UpdateData(string dataName) { if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName); }
	public void UpdateData(string dataName, object dataValue) { if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue); }
	public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) {
		if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
	}

	public void RegisterObserver(string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
	}
	public void UnregisterObserver(string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
	}
#endregion

	public string itemGuid {
		get {
			// The guid is cached only when one is found; with no templates, it stays null and the
			// lookup is retried on the next access.
			if (! string.IsNullOrEmpty(mItemGuid)) return mItemGuid;
			var templates = ItemManager.instance.GetItemTemplates(itemType);
			if (templates != null && templates.Length > 0) {
				ItemManager.instance.CheckItemInstance(templates[0]);
				mItemGuid = templates[0].guid;
			}
			return mItemGuid;
		}
	}

	public T itemTemplate { get { return ItemManager.instance.GetTemplateByGuid(itemGuid) as T; } }
	
	public ItemInstance itemInstance { get { return ItemManager.instance.GetItem(itemGuid); } }

	public int itemCount {
		get {
			return ItemManager.instance.CountItem(itemGuid);
		}
		set {
			// Writes only when the template resolves to T; the as cast yields null for a template
			// of another type.
			if (itemTemplate) {
				ItemManager.instance.itemDictionary[itemGuid].itemCount = value;
			}
		}
	}
}
}
