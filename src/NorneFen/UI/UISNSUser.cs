/*
 * Shows one SNS user's name and picture from a user dictionary. The dictionary comes either from
 * an assigned SNSUser or, when self is set, from SNSManager's own userInfo.
 */
using UnityEngine;
using System.Collections;
using NorneFen.SNS;

namespace NorneFen.UI
{
	public class UISNSUser : DataContainer
	{
		public UITexture	texture;
		public UILabel		label;

		SNSUser		mFriend;
		bool		mSelf;

		public System.Collections.IDictionary	userDict;

		[DataObservable]
		public SNSUser	friend {
			get { return mFriend; }
			set {
				mFriend = value;
				userDict = (mFriend == null) ? null : mFriend.userInfo;
				RefreshUserInfo();
			}
		}
		
		/// <summary>
		/// Unlike the friend setter, this one does not call RefreshUserInfo, so the display changes
		/// only at the next refresh.
		/// </summary>
		public bool	self		{ get { return mSelf; } set {
				mSelf = value;

				if (mSelf)
					userDict = ManagerBase<NorneFen.SNS.SNSManager>.instance.userInfo;
				else
					userDict = (mFriend == null) ? null : mFriend.userInfo;
			}
		}

		#region MonoBehaviour event methods
		protected virtual void Awake()
		{}
		#endregion
		#region User-Defined event methods
		protected virtual void OnRefreshUserInfo()	{}
		#endregion

		public void RefreshUserInfo()
		{
			// Without a user dictionary the object is hidden; without an SNS API the method only
			// logs and leaves the object as it is.
			if (userDict == null)
			{
				gameObject.SetActive(false);
				return;
			}

			if (ManagerBase<SNSManager>.instance.api == null)
			{
				Debug.LogWarning("UISNSUser.RefreshUserInfo() warning : no SNS API !!!");
				return;
			}
			
			gameObject.SetActive(true);
			
			if (label)
				label.text = ManagerBase<SNSManager>.instance.api.GetName(userDict);

			if (texture)
				StartCoroutine(UIDisplayData.LoadPicture(ManagerBase<SNSManager>.instance.GetPictureURL(userDict), texture));
		}
	}
}
