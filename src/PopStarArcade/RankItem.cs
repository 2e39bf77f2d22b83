/*
 * Friend row in the ranking list with a cooldown on its action: app friends can be sent a heart
 * item, and other friends an invitation. InitItem works out when the action is next allowed from
 * the last mail-sent time plus a delay. Update counts down on a label until then, and
 * RefreshButton sets which objects and buttons are active. A successful send records the time and
 * restarts the cooldown; the self row never shows buttons or a timer.
 */
using UnityEngine;
using System;
using NorneFen;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;

namespace PopStarArcade
{
	public class RankItem : UISNSFriendListItem
	{
		public UILabel labelTime;
		public GameObject objectSelf;
		public GameObject objectAppFriend;
		public GameObject objectNoAppFriend;

		public UIButton[] buttons = new UIButton[0];
	
		/// <summary>
		/// Cooldowns in minutes: 240 is four hours for items, and 1440 is 24 hours for invitations.
		/// </summary>
		public int itemSendDelayMins = 240;
		public int invitationDelayMins = 1440;

		protected int leftSeconds;
		/// <summary>
		/// UTC time after which the action is allowed. leftSeconds caches the whole seconds
		/// remaining and gates OnInvite and OnSendHeart.
		/// </summary>
		protected DateTime mSendableTime = DateTime.MinValue;

		protected override void InitItem()
		{
			base.InitItem();

			if (friend.appFriend)
			{
				mSendableTime = friend.GetMailSentTime("Item") + new TimeSpan(0, itemSendDelayMins, 0);
			}
			else
			{
				mSendableTime = friend.GetMailSentTime("Invitation") + new TimeSpan(0, invitationDelayMins, 0);
			}

			// A negative remainder clamps to 0. For example, an item sent five hours ago with a
			// 240-minute delay leaves 0, so the buttons are enabled.
			leftSeconds = Mathf.Max(0, (int)(mSendableTime - Clock.UtcNow).TotalSeconds);
			if (leftSeconds > 0)
			{
				var time = friend.GetMailSentTime("Item");
			}

			RefreshButton();
		}

		protected virtual void Update()
		{
			// Once the cooldown has ended and its timer is hidden, the per-frame check stops; in its
			// last second leftSeconds is already 0.
			if (leftSeconds <= 0 && !labelTime.gameObject.activeSelf)
				return;

			DateTime currentTime = Clock.UtcNow;
			// Once the time has passed, leftSeconds is zeroed so RefreshButton hides the timer and
			// enables the buttons.
			if (currentTime >= mSendableTime)
			{
				leftSeconds = 0;
				RefreshButton();
			}
			else
			{
				PrintTimeLeft(mSendableTime - currentTime);
			}
		}

		private void PrintTimeLeft(TimeSpan timeLeft)
		{
			var leftSeconds = (int)timeLeft.TotalSeconds;
			if (leftSeconds != this.leftSeconds)
			{
				// Formats the remainder as HH:MM:SS, so 3 h 5 min 9 s shows 03:05:09.
				// TimeSpan.Hours excludes whole days.
				labelTime.text = timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
			}

			this.leftSeconds = leftSeconds;
		}

		private void RefreshButton()
		{
			objectSelf.SetActive(friend.selfUser);
			if (friend.selfUser)
			{
				labelTime.gameObject.SetActive(false);
				objectAppFriend.SetActive(false);
				objectNoAppFriend.SetActive(false);
				foreach (var button in buttons)
				{
					button.isEnabled = false;
				}
			}
			else if (friend.appFriend)
			{
				objectNoAppFriend.SetActive(false);
				objectAppFriend.SetActive(true);
			}
			else
			{
				objectAppFriend.SetActive(false);
				objectNoAppFriend.SetActive(true);
			}

			bool coolingDown = leftSeconds > 0;

			labelTime.gameObject.SetActive(coolingDown && !friend.selfUser);
			foreach (var button in buttons)
			{
				button.isEnabled = !coolingDown && !friend.selfUser;
			}

			// leftSeconds is reset so PrintTimeLeft sees a changed value and rewrites the label.
			// PrintTimeLeft then stores the current remaining seconds again.
			leftSeconds = 0;
			PrintTimeLeft(mSendableTime - Clock.UtcNow);
		}

		public void OnInvite()
		{
			if (leftSeconds > 0)
				return;

			UIManager.instance.StartWaiting("Invite");
			ManagerBase<SNSManager>.instance.SendInvitation(friendId, OnInviteResult);
		}

		private void OnInviteResult(string receiveId, bool result, string error)
		{
			UIManager.instance.EndWaiting("Invite");

			if (result)
			{
				// A successful invite adds one heart to the player's own item count and records
				// the invitation time for this friend.
				ItemManager.instance.heartItem.itemCount++;
				friend.SetMailSentTime("Invitation", Clock.UtcNow);
				ManagerBase<PSADataManager>.instance.gameData.SaveInvitations();

				mSendableTime = Clock.UtcNow + new TimeSpan(0, invitationDelayMins, 0);
				// Setting leftSeconds directly blocks the action at once, before Update recomputes
				// it.
				leftSeconds = invitationDelayMins * 60;
				RefreshButton();
			}
			else
			{
				UIDlgCommon alert = UIManager.instance.OpenErrorDialog();
				alert.text = string.Format(LocalizationManager.instance.Get("ErrorDialog_Invite_Content"), error);
			}
		}

		public void OnSendHeart()
		{
			if (leftSeconds > 0)
				return;

			UIManager.instance.StartWaiting("SendHeart");

			// Each mail gets a new GUID as its ID and carries the heart item template as content.
			ManagerBase<NetworkManager>.instance.SendMailData(Guid.NewGuid().ToString(), friendId,
				new MailContentItem(ItemManager.instance.heartItem.itemTemplate), OnSendMailSuccess, OnSendMailFailure);
		}

		private void OnSendMailSuccess(NetworkManager.MailData mailData)
		{
			UIManager.instance.EndWaiting("SendHeart");

			friend.SetMailSentTime("Item", Clock.UtcNow);
			mSendableTime = Clock.UtcNow + new TimeSpan(0, itemSendDelayMins, 0);
			leftSeconds = itemSendDelayMins * 60;
			RefreshButton();
		}

		private void OnSendMailFailure(ErrorCode errorCode, string error, NetworkManager.MailData mailData)
		{
			UIManager.instance.EndWaiting("SendHeart");
			UIDlgCommon alert = UIManager.instance.OpenErrorDialog();
			alert.text = string.Format(LocalizationManager.instance.Get("ErrorDialog_SendHeart_Content"), error);
		}
	}
}
