using NorneFen;
using NorneFen.Mail;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The online screens: the friends' ranking with its heart and invitation buttons, and the
	/// mailbox with its rows of mail.
	/// </summary>
	public static partial class Dialogs
	{
		/// <summary>The ranking: a row a friend, the best week score first, the player's own row marked "Me".</summary>
		static UIDialogBase Ranking()
		{
			UIDlgRanking dialog = Dialog<UIDlgRanking>("Dialog Ranking");
			Rank rank = Build.Add<Rank>(dialog.gameObject, "Rank");
			rank.sortDataName = "maxScore";
			rank.sortDescend = true;
			rank.includeSelfUser = true;
			// Each step of the player's row waits less than the one before.
			rank.moveDelayCurve = AnimationCurve.Linear(0f, 0.3f, 1f, 0.1f);
			RankItem row = Build.Add<RankItem>(Build.Child(rank.gameObject, "Rows"), "Friend");
			row.labelTime = Build.Label(row.gameObject, "Time", string.Empty);
			row.objectSelf = Build.Label(row.gameObject, "Me", "Me").gameObject;
			row.objectAppFriend = Build.Child(row.gameObject, "App Friend");
			row.objectNoAppFriend = Build.Child(row.gameObject, "Other Friend");
			row.buttons = new[] { Build.Button(row.objectAppFriend, "Send Heart", row, "OnSendHeart"), Build.Button(row.objectNoAppFriend, "Invite", row, "OnInvite") };
			row.gameObject.SetActive(false);
			rank.itemTemplate = row;
			dialog.rank = rank;
			return dialog;
		}

		/// <summary>The mailbox: a row a mail with its Receive button, and Receive All.</summary>
		public static UIDlgMailbox Mailbox()
		{
			UIDlgMailbox dialog = Dialog<UIDlgMailbox>("Dialog Mailbox");
			UIMailList list = Build.Add<UIMailList>(dialog.gameObject, "Mails");
			list.refreshErrorKey = "ErrorDialog_RefreshMail_Content";
			UIMailListItem row = Build.Add<UIMailListItem>(Build.Child(list.gameObject, "Rows"), "Mail");
			Build.Button(row.gameObject, "Receive", row, "ReceiveContent");
			row.gameObject.SetActive(false);
			list.itemTemplate = row;
			Build.Button(dialog.gameObject, "Receive All", list, "ReceiveContentAll");
			dialog.mailList = list;
			return dialog;
		}
	}

	public static partial class Scenes
	{
		/// <summary>The mailbox button's badge: the count of unreceived mails.</summary>
		static GameObject MailBadge(GameObject mailbox)
		{
			Build.Label(mailbox, "Label", "Mailbox");
			UIDisplayData count = Build.Label(mailbox, "Mail Badge", string.Empty).gameObject.AddComponent<UIDisplayData>();
			count.dataContainer = MailManager.instance;
			count.dataName = "unreceivedCount";
			return count.gameObject;
		}
	}
}
