/*
 * Sets up the main menu's buttons from the use flags. Rank and mailbox stay hidden and SNS visible
 * until network info loads, at which point SNS is hidden, the flagged buttons appear and a mail
 * count refresh starts. Two mail indicators, receivable and refreshing, are switched between by
 * the refresh request, its success and error callbacks, and observer updates of the mail manager's
 * unreceivedCount. The coin button opens a purchase dialog wired to the item manager.
 */
using UnityEngine;
using NorneFen.UI;
using NorneFen.Network;
using NorneFen.Mail;
using System.Collections.Generic;

namespace PopStarArcade {
public class MainMenu : MonoBehaviour, NorneFen.IDataObserver {
	public bool useSNS;
	public bool useRank;
	public bool useMailbox;

	public UIAlignment alignmentButtons;
	public GameObject objectSNS;
	public GameObject objectAchievement;
	public GameObject objectStats;
	public GameObject objectRank;
	public GameObject objectMailbox;
	public GameObject objectOption;
	public GameObject objectAbout;
	public GameObject objectMoreGames;
	public GameObject objectMailReceivable;
	public GameObject objectRefreshingMail;
	
	public bool useAchievement = true;
	public bool useStats = true;
	public bool useOption = true;
	public bool useAbout = true;
	public bool useMoreGames = true;
	
	/// <summary>
	/// Rank and mailbox start hidden whatever their flags say; only OnLoadedNetwork shows them. The
	/// alignment is refreshed after visibility changes so the layout fits the visible buttons.
	/// </summary>
	void Awake() {
		if (objectSNS) objectSNS.SetActive(useSNS);
		if (objectAchievement) objectAchievement.SetActive(useAchievement);
		if (objectStats) objectStats.SetActive(useStats);
		if (objectRank) objectRank.SetActive(false);
		if (objectMailbox) objectMailbox.SetActive(false);
		if (objectOption) objectOption.SetActive(useOption);
		if (objectAbout) objectAbout.SetActive(useAbout);
		if (objectMoreGames) objectMoreGames.SetActive(useMoreGames);
		if (alignmentButtons) alignmentButtons.RefreshAlignment();
		NorneFen.ManagerBase<MailManager>.instance.onRefreshMailCount.Add(OnRefreshMailCount);
		NorneFen.ManagerBase<MailManager>.instance.onRefreshMailCountError.Add(OnRefreshMailCountError);
		NorneFen.ManagerBase<MailManager>.instance.RegisterObserver("unreceivedCount", this);
		NorneFen.ManagerBase<NetworkManager>.instance.onLoadedInfo.Add(OnLoadedNetwork);
		// Covers network info already being loaded when the menu wakes, so the buttons still
		// appear.
		if (NorneFen.ManagerBase<NetworkManager>.instance.status == ClientStatus.LoadedInfo) {
			OnLoadedNetwork();
		}
	}

	void Start() {
		if (objectMailReceivable) objectMailReceivable.SetActive(NorneFen.ManagerBase<MailManager>.instance.mailDatas.Count != 0);
		if (objectRefreshingMail) objectRefreshingMail.SetActive(false);
		// When login is done, the loaded-network setup runs again here, including another mail
		// refresh.
		if (isLoggedIn) OnLoadedNetwork();
		AlvaraHelper.OnGameStart();
	}

	void OnDestroy() {
		if (NorneFen.ManagerBase<MailManager>.instance) {
			NorneFen.ManagerBase<MailManager>.instance.onRefreshMailCount.Remove(OnRefreshMailCount);
			NorneFen.ManagerBase<MailManager>.instance.onRefreshMailCountError.Remove(OnRefreshMailCountError);
		}
		if (NorneFen.ManagerBase<NorneFen.DataManager>.instance) {
			// Removes this menu's observer registration, including the unreceivedCount one made in
			// Awake.
			NorneFen.ManagerBase<NorneFen.DataManager>.instance.UnregisterObserver(this);
		}
		if (NorneFen.ManagerBase<NetworkManager>.instance) {
			NorneFen.ManagerBase<NetworkManager>.instance.onLoadedInfo.Remove(OnLoadedNetwork);
		}
	}

	public bool isLoggedIn { get { return NorneFen.ManagerLogic<NorneFen.LoginManager, NorneFen.LoginStatus>.instance.status == NorneFen.LoginStatus.Done; } }

#region IDataObserver implementation
	public void OnUpdateData(NorneFen.IDataContainer container, string dataName, object dataValue, System.Type dataType) {
		// The arguments are ignored; the indicator reflects the mail manager's current mail list.
		if (objectMailReceivable) objectMailReceivable.SetActive(NorneFen.ManagerBase<MailManager>.instance.mailDatas.Count > 0);
		if (objectRefreshingMail) objectRefreshingMail.SetActive(false);
	}
#endregion

#region Mail
	public void RefreshMailCount() {
		// The indicators switch to refreshing only when the mail manager reports that a refresh
		// started.
		if (! NorneFen.ManagerBase<MailManager>.instance.RefreshMailCount()) return;
		if (objectMailReceivable) objectMailReceivable.SetActive(false);
		if (objectRefreshingMail) objectRefreshingMail.SetActive(true);
	}
	
	void OnRefreshMailCount(int mailCount) {
		if (objectMailReceivable) objectMailReceivable.SetActive(mailCount != 0);
		if (objectRefreshingMail) objectRefreshingMail.SetActive(false);
	}
	
	/// <summary>
	/// On error, falls back to the locally held mail list.
	/// </summary>
	void OnRefreshMailCountError(ErrorCode errorCode, string error) {
		if (objectMailReceivable) objectMailReceivable.SetActive(NorneFen.ManagerBase<MailManager>.instance.mailDatas.Count > 0);
		if (objectRefreshingMail) objectRefreshingMail.SetActive(false);
	}
#endregion

	public void OnBuyCoin() {
		if (! ItemManager.instance.coinItem.itemTemplate) return;
		var dialog = UIManager.instance.OpenDialog(DialogType.PurchaseItem) as UIDlgPurchaseItem;
		// Adds a Cancel button when the dialog has no close button, so it can still be dismissed.
		if (! dialog.showCloseButton) {
			dialog.AddLabelButton("Cancel", "Blue", true, null);
		}
		dialog.onPurchaseItem += ItemManager.instance.OnBuyItem;
		dialog.itemTemplate = ItemManager.instance.coinItem.itemTemplate;
	}

	void OnLoadedNetwork() {
		// Once network info is loaded, the SNS button is hidden and rank and mailbox follow their
		// flags.
		if (objectSNS) objectSNS.SetActive(false);
		if (objectRank) objectRank.SetActive(useRank);
		if (objectMailbox) objectMailbox.SetActive(useMailbox);
		if (alignmentButtons) alignmentButtons.RefreshAlignment();
		RefreshMailCount();
	}
}
}
