/*
 * Holds one social-network user: id, name, picture URL and friend flags, a keyed store of
 * DataStorageValue entries, and per-content-type mail records. It meets IDataContainer by
 * forwarding every call to the DataManager singleton and skips the call when no instance exists.
 * Each observable setter stores its field, then pushes the new value under the property's own
 * name. Assigning userInfo fills id, name and pictureURL through SNSManager, so each of those
 * three setters publishes in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace NorneFen.SNS
{
	/// <summary>
	/// SNS user.
	///   - User must have unique id.
	/// </summary>
	public class SNSUser : IDataContainer
	{
		/// <summary>
		/// Looked up and cached on the first read once a DataManager exists; while there is none it
		/// stays null and later reads try again.
		/// </summary>
		private DataManager.DataClass mDataClass;

		/// <summary>
		/// Backing fields for the observable properties below; assign through the properties so
		/// observers are told of the change.
		/// </summary>
		bool	mSelfUser;
		bool	mFriend;
		bool	mAppFriend;
		string	mId;
		string	mName;
		string	mPictureURL;

		/// <summary>
		/// Raw user dictionary from the SNS layer, kept as given and read only through SNSManager.
		/// </summary>
		IDictionary					mUserInfo;
		// User Data
		Dictionary<string, DataStorageValue>	mDataDict = new Dictionary<string, DataStorageValue>();

		// Mail Info
		Dictionary<string, Dictionary<string, object>>	mMailInfos = new Dictionary<string, Dictionary<string, object>>();

		#region IDataContainer impliment
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance)
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				return mDataClass;
			}
		}
		public string[] dataNames {
			get { return dataClass.dataNames; }
		}
		public void UpdateData()
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this);
		}

		public void UpdateData(string dataName)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}

		public void UpdateData(string dataName, object dataValue)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}

		public void RegisterObserver(string dataName, IDataObserver dataObserver)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
		}

		public void UnregisterObserver(string dataName, IDataObserver dataObserver)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
		}
		#endregion

		[DataObservable]
		public bool		selfUser	{ get { return mSelfUser; } set { mSelfUser = value;	UpdateData("selfUser", value); } }
		[DataObservable]
		public bool		friend		{ get { return mFriend; }	set { mFriend = value;		UpdateData("friend", value); } }
		[DataObservable]
		public bool		appFriend	{ get { return mAppFriend; } set { mAppFriend = value;	UpdateData("appFriend", value); } }
		[DataObservable]
		public string	id			{ get { return mId; }		set { mId = value;			UpdateData("id", value); } }
		[DataObservable]
		public string	name		{ get { return mName; }		set { mName = value;		UpdateData("name", value); } }
		[DataObservable]
		public string	pictureURL	{ get { return mPictureURL; } set { mPictureURL = value; UpdateData("pictureURL", value); } }

		/// <summary>
		/// User Infomation from SNS Manager.
		/// </summary>
		public IDictionary	userInfo {
			get { return mUserInfo; }
			// A non-null dictionary is read through SNSManager, which must exist at this point;
			// null resets the three fields to empty strings. Either way each assignment goes
			// through the property setters and notifies observers.
			set {
				mUserInfo = value;
				if (mUserInfo != null)
				{
					// Setup data
					id			= ManagerBase<SNSManager>.instance.GetId(mUserInfo);
					name		= ManagerBase<SNSManager>.instance.GetName(mUserInfo);
					pictureURL	= ManagerBase<SNSManager>.instance.GetPictureURL(mUserInfo);
				}
				else
				{	// Initialize
					id			= string.Empty;
					name		= string.Empty;
					pictureURL	= string.Empty;
				}
			}
		}

		/// <summary>
		/// Store BC Dto
		/// </summary>
		[DataObservable]
		public Dictionary<string, DataStorageValue>	dataDict { get { return mDataDict; } }

		/// <summary>
		/// Get Value by key field.
		/// </summary>
		/// <value>The <see cref="NorneFen.SNS.SNSUser"/> with the specified key.</value>
		public virtual DataStorageValue this[string key] {
			// A missing key returns default(DataStorageValue) instead of throwing.
			get {
				DataStorageValue	value;
				if (!mDataDict.TryGetValue(key, out value))
					return default(DataStorageValue);
				return value;
			}
			set {
				// Adds a new key or overwrites an existing one, storing the value as given.
				if (mDataDict.ContainsKey(key))
					mDataDict[key] = value;
				else
					mDataDict.Add(key, value);
			}
		}

		/// <summary>
		/// Store Mail Info.
		/// </summary>
		public Dictionary<string, Dictionary<string, object>>	mailInfos {
			get { return mMailInfos; }
		}

		/// <summary>
		/// Raises the loaded versus data event.
		/// </summary>
		public virtual void OnLoadedData() {}

		/// <summary>
		/// Replaces the whole record for contentType with the caller's own dictionary, so later
		/// edits the caller makes to it show up here.
		/// </summary>
		public void SetMailInfo(string contentType, Dictionary<string, object> mailInfo)
		{
			if (mailInfos.ContainsKey(contentType))
				mailInfos[contentType] = mailInfo;
			else
				mailInfos.Add(contentType, mailInfo);
		}

		public void SetMailInfo(string contentType, string key, object value)
		{
			Dictionary<string, object>	mailInfo;
			// A record for a new contentType is created on demand; then the single key is added or
			// overwritten.
			if (!mailInfos.TryGetValue(contentType, out mailInfo))
			{
				mailInfo = new Dictionary<string, object>();
				mailInfos.Add(contentType, mailInfo);
			}

			if (mailInfo.ContainsKey(key))
				mailInfo[key] = value;
			else
				mailInfo.Add(key, value);
		}

		public void SetMailSentTime(string contentType, System.DateTime value)
		{
			// The time is stored as the text from DateTime.ToString(), which follows the current
			// culture; GetMailSentTime reads it back from the same SendDate key.
			SetMailInfo(contentType, "SendDate", value.ToString());
		}

		public System.DateTime GetMailSentTime(string contentType)
		{
			Dictionary<string, object>	mailInfo;
			// No record for contentType gives DateTime.MinValue.
			if (!mailInfos.TryGetValue(contentType, out mailInfo))
				return System.DateTime.MinValue;

			// dt starts at MinValue and is passed by reference to the parser along with the record
			// and key.
			System.DateTime	dt = System.DateTime.MinValue;
			MiniJSON.Util.ParseDateTime(mailInfo, "SendDate", ref dt);
			return dt;
		}

		public Dictionary<string, object> GetMailInfo(string contentType)
		{
			Dictionary<string, object>	mailInfo;
			// Returns the stored dictionary itself, or null when contentType has no record;
			// changes made to the returned dictionary alter the stored record.
			if (!mailInfos.TryGetValue(contentType, out mailInfo))
				return null;

			return mailInfo;
		}
	}
}
