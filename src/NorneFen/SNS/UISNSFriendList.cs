/*
 * Fills a grid with the current SNS friends once the SNS info is loaded. Start builds the list at
 * once when the API is missing or already has its info; otherwise it waits on SNSManager's
 * onLoadedInfo, and OnDestroy drops that subscription. The list is filtered by the three flags,
 * sorted, and laid out as a single column or a single row.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen.UI;

namespace NorneFen.SNS
{
	/// <summary>
	/// UI SNS friend list.
	/// </summary>
	public class UISNSFriendList : UIGrid
	{
		public enum ListType
		{
			RowExpandable,
			ColumnExpandable,
			Max
		}

		public ListType	listType = ListType.RowExpandable;
		public bool		includeSelfUser = false;
		public bool		appFriend = true;
		public bool		noAppFriend = true;
		public bool		sortDescend = false;
		public string	sortDataName;

		public List<SNSUser>	friendList;

		protected override void Start()
		{
			base.Start();

			if (!ManagerBase<SNSManager>.instance.api || ManagerBase<SNSManager>.instance.api.status == Status.LoadedInfo)
				OnLoadedSNS();
			else
				ManagerBase<SNSManager>.instance.onLoadedInfo.Add(OnLoadedSNS);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (ManagerBase<SNSManager>.instance)
				ManagerBase<SNSManager>.instance.onLoadedInfo.Remove(OnLoadedSNS);
		}

		#region User-Defined events
		protected virtual void OnSortedList()	{}
		#endregion

		protected virtual void OnLoadedSNS()
		{
			friendList = ManagerBase<SNSManager>.instance.CloneFriendsList(includeSelfUser, appFriend, noAppFriend);
			friendList.Sort(CompareFriend);

			OnSortedList();

			if (listType == ListType.RowExpandable)
			{
				rows = friendList.Count;
				columns = 1;
			}
			else
			{
				columns = friendList.Count;
				rows = 1;
			}

			InitList();
		}

		/// <summary>
		/// App friends come before the others. Within each group friends are ordered by the number
		/// stored under sortDataName, ascending unless sortDescend is set. Example: values 5 and 2
		/// in ascending order put 2 first.
		/// </summary>
		private int CompareFriend(SNSUser friend1, SNSUser friend2)
		{
			double	value1 = friend1[sortDataName].number;
			double	value2 = friend2[sortDataName].number;

			if (friend1.appFriend && !friend2.appFriend)	return -1;
			if (friend2.appFriend && !friend1.appFriend)	return 1;

			return sortDescend ? value2.CompareTo(value1) : value1.CompareTo(value2);
		}
	}
}
