/*
 * Grid cell bound to one friend. At init it casts its grid to UISNSFriendList and takes the friend
 * at its item index. On each item update it republishes all of that friend's data to observers.
 */
using UnityEngine;
using NorneFen.UI;

namespace NorneFen.SNS
{
	/// <summary>
	/// UI SNS friend list item.
	/// </summary>
	public class UISNSFriendListItem : UIGridItem
	{
		public SNSUser	friend;

		protected UISNSFriendList	mList;

		public string friendId {
			get { return friend.id; }
		}

		public string friendName {
			get { return friend.name; }
		}

		public string friendPictureURL {
			get { return friend.pictureURL; }
		}

		protected override void InitItem()
		{
			base.InitItem();

			mList = mGrid as UISNSFriendList;
			friend = mList.friendList[itemData.index];
		}

		protected override void UpdateItem()
		{
			base.UpdateItem();

			friend.UpdateData();
		}
	}
}
