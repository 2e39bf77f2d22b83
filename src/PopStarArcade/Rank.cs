/*
 * Friend ranking list that animates the local user's move from the stored rank to the new one.
 * After sorting, OnSortedList finds the new rank, copies the sorted list and temporarily moves the
 * self entry back to its old position. OnLoadedSNS then stores the new rank and starts
 * ProcessChangeRank, which swaps grid items one step at a time and finally restores the sorted
 * copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.GGame;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;

namespace PopStarArcade
{
	public class Rank : UISNSFriendList
	{
		public List<SNSUser> originFriendList;
		public int prevRank;
		public int newRank;
		public AnimationCurve moveDelayCurve = new AnimationCurve();

		protected override void OnSortedList()
		{
			// The stored rank is clamped to 1..Count. If no entry is the self user, newRank stays
			// equal to prevRank and nothing animates.
			prevRank = Mathf.Clamp(ManagerBase<PSADataManager>.instance.gameData.scoreRank, 1, friendList.Count);
			newRank = prevRank;
			for (int i = 0; i < friendList.Count; ++i)
			{
				if (friendList[i].selfUser)
				{
					newRank = i + 1;
					break;
				}
			}

			if (prevRank == newRank)
				return;

			originFriendList = new List<SNSUser>(friendList);

			// Example: with prevRank 5 and newRank 2, swaps at indices 1-2, 2-3 and 3-4 carry the
			// self entry from index 1 to index 4, the old rank's slot.
			if (prevRank > newRank)
			{
				for (int i = newRank - 1; i < prevRank - 1; ++i)
				{
					SNSUser tmp = friendList[i];
					friendList[i] = friendList[i + 1];				
					friendList[i + 1] = tmp;
				}
			}
			else
			{
				for (int i = newRank - 1; i > prevRank - 1; --i)
				{
					SNSUser tmp = friendList[i];
					friendList[i] = friendList[i - 1];				
					friendList[i - 1] = tmp;
				}
			}
		}

		UISNSFriendListItem selfItem;
		protected override void OnLoadedSNS()
		{
			base.OnLoadedSNS();

			if (prevRank == newRank)
				return;

			// Row prevRank - 1 holds the self entry in the rearranged list.
			selfItem = GetItem(prevRank - 1, 0) as UISNSFriendListItem;
			if (selfItem == null)
			{
				selfItem = AddItem(prevRank - 1, 0, true) as UISNSFriendListItem;
			}
			else
			{
				selfItem.invulnerable = true;
			}

			ManagerBase<PSADataManager>.instance.gameData.scoreRank = newRank;
			StartCoroutine(ProcessChangeRank());
		}

		protected override void Update()
		{
			base.Update();

			// While the animation runs, the view follows the moving self item every frame.
			if (ignoreInput && selfItem != null)
				MoveToPosition(selfItem.transform.localPosition);
		}

		private IEnumerator ProcessChangeRank()
		{
			MoveToItem(prevRank - 1, 0, true);

			ignoreInput = true;
			// rankDiff is a float so the curve argument is a fraction. For example, prevRank 2 and
			// newRank 5 wait at curve(1/3), curve(2/3) and curve(1).
			float rankDiff = Mathf.Abs(prevRank - newRank);
			yield return null;

			if (prevRank < newRank)
			{
				for (int i = prevRank - 1; i < newRank - 1; ++i)
				{
					UIGridItemData item1 = GetItemData(i, 0);
					UIGridItemData item2 = GetItemData(i + 1, 0);
					// Stops early if either row has no data or no grid item.
					if (item1 == null || item2 == null || item1.gridItem == null || item2.gridItem == null)
						break;

					ReplaceItems(item1, item2, false, 10);
					item1.gridItem.UpdateData();
					item2.gridItem.UpdateData();
					yield return new WaitForSeconds(moveDelayCurve.Evaluate(1.0f - (newRank - 2 - i) / rankDiff));
				}
			}
			else
			{
				for (int i = prevRank - 1; i > newRank - 1; --i)
				{
					UIGridItemData item1 = GetItemData(i, 0);
					UIGridItemData item2 = GetItemData(i - 1, 0);
					if (item1 == null || item2 == null || item1.gridItem == null || item2.gridItem == null)
						break;

					ReplaceItems(item1, item2, false, 10);
					item1.gridItem.UpdateData();
					item2.gridItem.UpdateData();
					yield return new WaitForSeconds(moveDelayCurve.Evaluate(1.0f - (i - newRank) / rankDiff));
				}
			}

			ignoreInput = false;
			// friendList goes back to the sorted copy taken in OnSortedList.
			friendList = originFriendList;
		}
	}
}
