/*
 * Caches the data a game reads from a network backend and routes requests to the one selected
 * backend among the ClientApi components in apis. Each cached entry (user, global, friend,
 * evaluation, mail) holds one-shot success and error callbacks. Most Request methods create the
 * entry if needed, register callbacks without duplicates, then forward to the backend if one is
 * selected; the Set and On methods for those entries fill in values and fire the callbacks. Global
 * data is keyed by user and key, friend data by friend then key, and evaluations by type then key.
 * When loading finishes, OnLoadedInfo copies the cached values into the SNSManager users and
 * raises the loaded events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.SNS;
using NorneFen.Mail;

namespace NorneFen.Network
{
	public class NetworkManager : ManagerBase<NetworkManager>
	{
		/// <summary>
		/// Base for every cached entry: callbacks wait here and fire once, on success or on error;
		/// both lists are cleared before they fire.
		/// </summary>
		public class ResponseData<T> : INetworkResponse where T : class 
		{
			/// <summary>
			/// Each callback receives the entry itself cast to T, so a subclass must name itself as
			/// T or the argument is null.
			/// </summary>
			public List<Action<T>> delegates = new List<Action<T>>();
			public List<Action<ErrorCode, string, T>> errorDelegates = new List<Action<ErrorCode, string, T>>();

			public ResponseData()
			{
			}

			public void ClearDelegates()
			{
				delegates.Clear();
				errorDelegates.Clear();
			}

			// データを受信したことを通知
			public void InvokeDelegates()
			{
				// Clearing makes every callback one-shot; a caller that wants the next update must
				// register again, which it may do from its callback, as the lists are cleared first.
				List<Action<T>> invoking = new List<Action<T>>(delegates);
				ClearDelegates();
				for (int i = 0; i < invoking.Count; ++i) {
					if (invoking[i] == null) {
						// A null entry is skipped; the copy is dropped after the loop.
						continue;
					}
					
					// The callback sees the entry with its current field values, so reading fields
					// there gives the latest result.
					invoking[i](this as T);
				}
			}

			/// <summary>
			/// Called on failure; success callbacks waiting on the same entry are discarded without
			/// running, so a caller must register again after an error.
			/// </summary>
			public void InvokeErrorDelegates(ErrorCode errorCode, string error)
			{
				List<Action<ErrorCode, string, T>> invoking = new List<Action<ErrorCode, string, T>>(errorDelegates);
				ClearDelegates();
				for (int i = 0; i < invoking.Count; ++i) {
					if (invoking[i] == null) {
						continue;
					}
					
					invoking[i](errorCode, error, this as T);
				}
			}
		};
		
		/// <summary>
		/// One entry per cached key; userId records whose data it is, the SNS user for own data and
		/// the friend for friend data.
		/// </summary>
		public class NetworkData : ResponseData<NetworkData>
		{
			public string key;
			public string userId;
			/// <summary>
			/// Raw string; OnLoadedInfo parses it into a DataStorageValue when copying to SNS
			/// users.
			/// </summary>
			public string value;

			public NetworkData()
			{
			}
		}

		public class MailData : ResponseData<MailData>
		{
			public string key;
			public string contentType;
			public int status; // 1 ... title mail 2 ... state mail
			public string receiverId;
			public string senderId;
			public string value;

			public MailData()
			{
			}
		}

		// 評価データ
		public class EvaluationData : ResponseData<EvaluationData> 
		{
			public string key;
			public string userId;
			public int evalType;
			public int evalCount;
			public float averageEval;
			public float selfEval;
			/// <summary>
			/// Defaults to creation time, so an entry never filled by SetEvaluationData still has a
			/// time to sort by.
			/// </summary>
			public DateTime uploadTime = Clock.UtcNow;
			
			public EvaluationData()
			{
			}
		};
		
		// 評価データのリクエスト
		public class EvaluationsDelegate : ResponseData<EvaluationsDelegate> 
		{
			/// <summary>
			/// One entry per evaluation type, shared by all list requests of that type; its
			/// callbacks only signal that GetEvaluationDatas can be read.
			/// </summary>
			public int evalType;
			
			public EvaluationsDelegate()
			{
			}
		};

		public class MailDelegate : ResponseData<MailDelegate>
		{
			/// <summary>
			/// Carries no data; OnMailData fires it, and the mails themselves are read from
			/// mailData.
			/// </summary>
			public MailDelegate()
			{
			}
		}

		public class MailCountDelegate : ResponseData<MailCountDelegate>
		{
			/// <summary>
			/// Set by OnMailCount just before the callbacks run.
			/// </summary>
			public int mailCount;

			public MailCountDelegate()
			{
			}
		}

		/// <summary>
		/// Raised by the clientType setter after the backend switch, even when no backend matched.
		/// </summary>
		public EventDelegates0 onChangedClientType = new EventDelegates0();
		/// <summary>
		/// Both are raised at the end of OnLoadedInfo, onLoadedInfoPre first, so its listeners run
		/// before those of onLoadedInfo.
		/// </summary>
		public EventDelegates0 onLoadedInfoPre = new EventDelegates0();
		public EventDelegates0 onLoadedInfo = new EventDelegates0();
		
		/// <summary>
		/// Backends to choose from; RefreshClientApis fills it from child components.
		/// </summary>
		public ClientApi[] apis = new ClientApi[0];
		/// <summary>
		/// Index into apis; -1 or any out-of-range value means no backend, and api then returns
		/// null.
		/// </summary>
		protected int mSelectedApi = -1;

		protected string mUserId;
		protected string mUserName;
		protected string mGameName;
		protected string mFriendIds;
		
		protected Dictionary<string, NetworkData> mUserData = new Dictionary<string, NetworkData>();
		/// <summary>
		/// Keyed by "userId,key"; user "u1" with key "score" gives "u1,score".
		/// </summary>
		protected Dictionary<string, NetworkData> mGlobalData = new Dictionary<string, NetworkData>();
		/// <summary>
		/// Friend id, then key.
		/// </summary>
		protected Dictionary<string, Dictionary<string, NetworkData>> mFriendData = new Dictionary<string, Dictionary<string, NetworkData>>();
		/// <summary>
		/// Friend id, then content type, then the mail info fields.
		/// </summary>
		protected Dictionary<string, Dictionary<string, Dictionary<string, object>>> mFriendMailInfo = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();

		/// <summary>
		/// Evaluation type, then key.
		/// </summary>
		protected Dictionary<int, Dictionary<string, EvaluationData>> mEvaluationData = new Dictionary<int, Dictionary<string, EvaluationData>>();
		/// <summary>
		/// List-request callbacks per evaluation type; fired by OnEvaluationData.
		/// </summary>
		protected Dictionary<int, EvaluationsDelegate> mEvaluationDelegates = new Dictionary<int, EvaluationsDelegate>();

		protected Dictionary<string, MailData> mMailData = new Dictionary<string, MailData>();
		/// <summary>
		/// Single shared notifiers, so callbacks from every mail list or count request wait on the
		/// same lists.
		/// </summary>
		protected MailDelegate mMailDelegates = new MailDelegate();
		protected MailCountDelegate mMailCountDelegates = new MailCountDelegate();


		// メール送信情報を保存するキー
		public string keyMailInfos = "mailSendInfos";

		// 現在の評価方法
		EvaluationOrder mEvaluationOrder;

		// API使用時の切り替え
		public string clientType {
			get { 
				// The truth test on a Unity object is false both for null and for destroyed
				// components.
				return api ? api.clientType : string.Empty; 
			}
			set {
				// Only a backend whose isActive is true and whose status is not None is logged out
				// and reset.
				if (api && api.isActive && api.status != ClientStatus.None) {
					api.Logout();
					api.EnterStatus (ClientStatus.None);
				}

				mSelectedApi = -1;
				for (int i = 0; i < apis.Length; ++i) {
					// Only the matching backend stays active; if no client type matches, every
					// backend is switched off and none is selected.
					if (apis[i].clientType == value) {
						mSelectedApi = i;
						apis[i].gameObject.SetActive (true);
					} else {
						apis[i].gameObject.SetActive (false);
					}
				}

				if (onChangedClientType != null) {
					onChangedClientType.Invoke ();
				}
			}
		}

		// 選択中ののAPI
		public ClientApi api {
			get {
				// The bounds check covers both the unset -1 and an index left stale after apis
				// changed.
				if (mSelectedApi < 0 || mSelectedApi >= apis.Length) {
					return null;
				}
				return apis [mSelectedApi];
			}
		}

		public string userId {
			get { return mUserId; }
		}

		public string userName {
			get { return mUserName; }
		}

		public virtual string gameName {
			get { return mGameName; }
		}

		public virtual string friendIds {
			get { return mFriendIds; }
		}

		public Dictionary<string, string> userData {
			get {
				// A fresh copy on each read, holding only the string values; changing it does not
				// touch the cache.
				Dictionary<string, string> ret = new Dictionary<string, string>();
				foreach (KeyValuePair<string, NetworkData> kvp in mUserData) {
					ret.Add (kvp.Key, kvp.Value.value);
				}
				return ret;
			}
		}

		public Dictionary<string, MailData> mailData {
			// The live cache itself, not a copy, unlike userData.
			get { return mMailData; }
		}


		protected override void Awake()
		{
			base.Awake();

			// Only the selected backend's object stays active; while none is selected, each
			// non-null one is switched off.
			for (int i = 0; i < apis.Length; ++i) {
				if (apis [i]) {
					apis [i].gameObject.SetActive (mSelectedApi == i);
				}
			}
		}

		public void RefreshClientApis()
		{
			// mSelectedApi is kept as it is, so after a refresh it names whatever backend now sits
			// at that index.
			apis = GetComponentsInChildren<ClientApi>();
		}

		// UserData
		public NetworkData GetUserData(string key, bool add)
		{
			NetworkData data;
			// With add false a miss returns null and caches nothing; with add true a new empty
			// entry is created and returned.
			if (!mUserData.TryGetValue (key, out data)) {
				if (!add) {
					return null;
				}
				data = new NetworkData();
				data.key = key;
				// Own entries take the SNS user id, not the one passed to Initialize.
				data.userId = ManagerBase<SNSManager>.instance.userId;
				mUserData.Add(key, data);
			}
			return data;
		}
		
		// UserDataの更新
		public void SetUserData(string key, string value)
		{
			NetworkData data = GetUserData (key, true);
			data.value = value;
			
			// Callbacks fire even when the value is unchanged.
			data.InvokeDelegates ();
		}
		
		// GlobalData
		public NetworkData GetGlobalData(string userId, string key, bool add)
		{
			NetworkData data;
			// Looked up by user and key, so each user's value of a key has its own entry.
			if (!mGlobalData.TryGetValue (userId + "," + key, out data)) {
				if (!add) {
					return null;
				}
				data = new NetworkData();
				data.key = key;
				data.userId = userId;
				mGlobalData.Add(userId + "," + key, data);
			}
			
			return data;
		}
		
		// GlobalDataの更新
		public void SetGlobalData(string userId, string key, string value)
		{
			NetworkData data = GetGlobalData (userId, key, true);
			data.value = value;
			
			data.InvokeDelegates ();
		}

		// FriendData

		// Friendのデータの取得
		public Dictionary<string, NetworkData> GetFriendData(string friendId, bool add)
		{
			Dictionary<string, NetworkData> friendData;
			if (!mFriendData.TryGetValue (friendId, out friendData)) {
				if (!add) {
					return null;
				}
				friendData = new Dictionary<string, NetworkData>();
				mFriendData.Add (friendId, friendData);
			}
			return friendData;
		}

		public NetworkData GetFriendData(string friendId, string key, bool add)
		{
			// The outer friend miss is handled like the inner key miss, so with add false either
			// one returns null.
			Dictionary<string, NetworkData> friendData = GetFriendData (friendId, add);
			if (friendData == null) {
				return null;
			}

			NetworkData data;
			if (!friendData.TryGetValue (key, out data)) {
				if (!add) {
					return null;
				}
				data = new NetworkData();
				data.key = key;
				data.userId = friendId;
				friendData.Add (key, data);
			}
			return data;
		}
		
		// FriendDataの更新
		public void SetFriendData(string friendId, string key, string value)
		{
			Dictionary<string, NetworkData> friendData = GetFriendData(friendId, true);

			NetworkData data;
			// Creates a missing entry as GetFriendData does with add true, then always overwrites
			// the value and fires.
			if (!friendData.TryGetValue (key, out data)) {
				data = new NetworkData();
				data.key = key;
				data.userId = friendId;
				friendData.Add(key, data);
			}

			data.value = value;

			data.InvokeDelegates ();
		}
		
		// Friendのメールの情報の取得
		public Dictionary<string, Dictionary<string, object>> GetFriendMailInfos(string friendId, bool add)
		{
			Dictionary<string, Dictionary<string, object>> friendMailInfos;
			if (!mFriendMailInfo.TryGetValue (friendId, out friendMailInfos)) {
				if (!add) {
					return null;
				}
				friendMailInfos = new Dictionary<string, Dictionary<string, object>>();
				mFriendMailInfo.Add (friendId, friendMailInfos);
			}
			return friendMailInfos;
		}

		// Friendのメールの情報の更新
		public void SetFriendMailInfo(string friendId, string contentType, Dictionary<string, object> mailInfo)
		{
			Dictionary<string, Dictionary<string, object>> friendMailInfos = GetFriendMailInfos (friendId, true);
			// A later info for the same content type replaces the earlier one.
			if (friendMailInfos.ContainsKey (contentType)) {
				friendMailInfos [contentType] = mailInfo;
			} else {
				friendMailInfos.Add (contentType, mailInfo);
			}
		}

		// 評価データ

		// 評価データの取得
		public List<EvaluationData> GetEvaluationDatas(int evalType, EvaluationOrder order)
		{
			List<EvaluationData> ret = new List<EvaluationData> ();
			Dictionary<string, EvaluationData> dictionary;
			if (mEvaluationData.TryGetValue (evalType, out dictionary)) {
				foreach (EvaluationData data in dictionary.Values) {
					ret.Add (data);
				}
			}

			// Stored before sorting, as CompareEvaluation reads it.
			mEvaluationOrder = order;
			ret.Sort (this.CompareEvaluation);

			return ret;
		}

		int CompareEvaluation (EvaluationData evalData1, EvaluationData evalData2)
		{
			// Time sorts oldest first, Descent puts the higher average first, and any other order
			// sorts ascending by average.
			if (mEvaluationOrder == EvaluationOrder.Time) {
				return evalData1.uploadTime.CompareTo (evalData2.uploadTime);
			} else if (mEvaluationOrder == EvaluationOrder.Descent) {
				// The difference is scaled by 10000 and truncated: averages 3.5 and 3.2 give about
				// -3000, so 3.5 comes first; differences under 0.0001 truncate to 0 and count as
				// equal.
				return (int)((evalData2.averageEval - evalData1.averageEval) * 10000);
			} else {
				return (int)((evalData1.averageEval - evalData2.averageEval) * 10000);
			}
		}

		// 評価データデータの取得
		public EvaluationData GetEvaluationData (string key, int evalType, bool add)
		{
			Dictionary<string, EvaluationData> dictionary;
			// With add false, a miss on either the type or the key returns null.
			if (!mEvaluationData.TryGetValue (evalType, out dictionary)) {
				if (!add) {
					return null;
				}
				dictionary = new Dictionary<string, EvaluationData>();
				mEvaluationData.Add(evalType, dictionary);
			}

			EvaluationData data;
			if (!dictionary.TryGetValue (key, out data)) {
				if (!add) {
					return null;
				}
				data = new EvaluationData();
				data.key = key;
				data.evalType = evalType;
				dictionary.Add(key, data);
			}
			return data;
		}

		// 評価データの更新
		public void SetEvaluationData (string key, string userId, int evalType, float averageEval, float selfEval, int evalCount, DateTime uploadTime)
		{
			// Every field is overwritten, including uploadTime, which decides the Time order.
			EvaluationData data = GetEvaluationData (key, evalType, true);
			data.userId = userId;
			data.averageEval = averageEval;
			data.selfEval = selfEval;
			data.evalCount = evalCount;
			data.uploadTime = uploadTime;

			data.InvokeDelegates ();
		}

		// 評価データをリクエストした結果を更新
		public void OnEvaluationData (int evalType)
		{
			EvaluationsDelegate evalDelegate;
			// No callbacks wait here until a list request for this type has been made, so the call
			// is then ignored.
			if (!mEvaluationDelegates.TryGetValue (evalType, out evalDelegate)) {
				return;
			}

			evalDelegate.InvokeDelegates ();
		}

		public MailData GetMailData(string key, bool add)
		{
			MailData data;
			if (!mMailData.TryGetValue (key, out data)) {
				if (!add) {
					return null;
				}
				data = new MailData();
				data.key = key;
				mMailData.Add(key, data);
			}

			return data;
		}

		public void SetMailData(string key, int status, string receiverId, string senderId, string contentType, string contentValue)
		{
			MailData data = GetMailData (key, true);
			// status is always written; the other fields change only when given a non-empty value,
			// so an empty value keeps the cached one.
			data.status = status;
			if (!string.IsNullOrEmpty(contentType)) {
				data.contentType = contentType;
			}
			if (!string.IsNullOrEmpty (receiverId)) {
				data.receiverId = receiverId;
			}
			if (!string.IsNullOrEmpty(senderId)) {
				data.senderId = senderId;
			}
			if (!string.IsNullOrEmpty(contentValue)) {
				data.value = contentValue;
			}
		    
			data.InvokeDelegates ();
		}

		public void OnMailCount(int count)
		{
			// Set first, so callbacks read the new count from the object they receive.
			mMailCountDelegates.mailCount = count;
			mMailCountDelegates.InvokeDelegates ();
		}

		public void OnMailData()
		{
			mMailDelegates.InvokeDelegates ();
		}

		public void UploadLogCount(string countType, string actionType, string actionData, int count, int totalCount)
		{
			if (api) {
				api.UploadLogCount (countType, actionType, actionData, count, totalCount);
			}
		}
		
		// 情報の読み込み完了を通知
		public void OnLoadedInfo()
		{
			// ユーザーデータの送信
			SNSUser user = ManagerBase<SNSManager>.instance.selfFriend;
			// A value that fails to parse is skipped, and the user's value for that key is not
			// set.
			foreach (KeyValuePair<string, NetworkData> kvp in mUserData) {
				DataStorageValue v = default(DataStorageValue);
				if (DataStorageManager.TryParseValue(kvp.Value.value, ref v)) {
					user[kvp.Key] = v;
				}
			}

			// フレンドデータの送信
			foreach (KeyValuePair<string, Dictionary<string, NetworkData>> kvpf in mFriendData) {
				// Friends unknown to SNSManager are logged and skipped; their cached data stays
				// here.
				SNSUser fUser = ManagerBase<SNSManager>.instance.GetFriend(kvpf.Key);
				if (fUser == null) {
					Debug.LogError("NetworkManager.OnLoadedInfo() error : no friend in SNSManager '" + kvpf.Key + "' !!!");
					continue;
				}
				foreach (KeyValuePair<string, NetworkData> kvp in kvpf.Value) {
					DataStorageValue v = default(DataStorageValue);
					if (DataStorageManager.TryParseValue(kvp.Value.value, ref v)) {
						fUser[kvp.Key] = v;
					}
				}
			}

			// フレンドのメールデータの送信
			foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, object>>> kvfmi in mFriendMailInfo) {
				SNSUser cUser = ManagerBase<SNSManager>.instance.GetFriend (kvfmi.Key);
				if (cUser == null) {
					Debug.LogError("NetworkManager.OnLoadedInfo() error : no friend in SNSManager '" + kvfmi.Key + "' !!!");
					continue;
				}

				// This is the same dictionary as kvfmi.Value, fetched again by key.
				Dictionary<string, Dictionary<string, object>> friendMailInfos = GetFriendMailInfos (kvfmi.Key, false);
				foreach (KeyValuePair<string, Dictionary<string, object>> kvptype in friendMailInfos) {
					cUser.SetMailInfo (kvptype.Key, kvptype.Value);
				}
			}

			// 変更通知
			foreach (SNSUser u in ManagerBase<SNSManager>.instance.CloneFriendsList(true, true, true)) {
				u.OnLoadedData();
			}

			if (onLoadedInfoPre != null) {
				onLoadedInfoPre.Invoke ();
			}
			if (onLoadedInfo != null) {
				onLoadedInfo.Invoke ();
			}
		}
		
		// 通信状態
		public ClientStatus status {
			// With no backend, status reads None and error reads empty.
			get { return api ? api.status : ClientStatus.None; }
		}
		
		// エラー
		public string error {
			get { return api ? api.error : string.Empty; }
		}
		
		// 初期化
		public void Initialize (string userId, string userName, string gameName, ref string friendIds)
		{
			mUserId = userId;
			mUserName = userName;
			mGameName = gameName;
			mFriendIds = friendIds;

			// A backend must be selected first, as api is used here without the null test the
			// other methods make; an inactive backend is started, and an active one is reset to
			// None.
			if (!api.isActive) {
				api.EnterLogic ();
			} else if (api.status != ClientStatus.None) {
				api.EnterStatus (ClientStatus.None);
			}
		}
		
		// ログアウト
		public void Logout ()
		{
			// Needs a selected backend, as Initialize does.
			api.Logout ();
		}

		// ユーザーデータの要求
		public void RequestUserData (string key)
		{
			RequestUserData (key, null, null);
		}
		
		// ユーザーデータの要求
		public void RequestUserData (string key, Action<NetworkData> successCB, Action<ErrorCode, string, NetworkData> failureCB)
		{
			// An empty key registers no callbacks but is still forwarded to the backend.
			if (!string.IsNullOrEmpty (key)) {
				NetworkData data = GetUserData (key, true);
				if (successCB != null) {
					// Remove then Add keeps a callback in the list once; registering it again
					// moves it to the end.
					data.delegates.Remove(successCB);
					data.delegates.Add (successCB);
				}
				if (failureCB != null) {
					data.errorDelegates.Remove(failureCB);
					data.errorDelegates.Add (failureCB);
				}
			}
			
			if (api) {
				api.RequestUserData (key);
			}
		}
		
		// グローバルデータの要求
		public void RequestGlobalData (string userId, string key)
		{
			RequestGlobalData (userId, key, null, null);
		}

		// グローバルデータの要求
		public void RequestGlobalData (string userId, string key, Action<NetworkData> successCB, Action<ErrorCode, string, NetworkData> failureCB)
		{
			// Unlike user and friend requests, an empty key still creates an entry and registers
			// callbacks.
			NetworkData data = GetGlobalData (userId, key, true);
			if (successCB != null) {
				data.delegates.Remove(successCB);
				data.delegates.Add (successCB);
			}
			if (failureCB != null) {
				data.errorDelegates.Remove(failureCB);
				data.errorDelegates.Add (failureCB);
			}

			if (api) {
				api.RequestGlobalData (userId, key);
			}
		}

		// 友達ユーザーデータの要求
		public void RequestFriendData (string friendId, string key)
		{
			RequestFriendData (friendId, key, null, null);
		}
		
		// 友達ユーザーデータの要求
		public void RequestFriendData (string friendId, string key, Action<NetworkData> successCB, Action<ErrorCode, string, NetworkData> failureCB)
		{
			if (!string.IsNullOrEmpty (key)) {
				NetworkData data = GetFriendData (friendId, key, true);
				if (successCB != null) {
					data.delegates.Remove(successCB);
					data.delegates.Add (successCB);
				}
				if (failureCB != null) {
					data.errorDelegates.Remove(failureCB);
					data.errorDelegates.Add (failureCB);
				}
			}
			if (api) {
				api.RequestFriendData (friendId, key);
			}
		}

		// フレンドIDからフレンドのデータを要求する
		public void RequestFriendsData(string friendIds, string key)
		{
			if (api) {
				api.RequestFriendData (friendIds, key);
			}
		}
		
		// 評価データの相互チェック
		public void RequestEvaluationData (string key, int evalType, Action<EvaluationData> successCB, Action<ErrorCode, string, EvaluationData> failureCB)
		{
			EvaluationData data = GetEvaluationData (key, evalType, true);
			if (successCB != null) {
				data.delegates.Remove(successCB);
				data.delegates.Add (successCB);
			}
			if (failureCB != null) {
				data.errorDelegates.Remove(failureCB);
				data.errorDelegates.Add (failureCB);
			}
			if (api) {
				api.RequestEvaluationData (key, evalType);
			}
		}
		
		// 評価データの相互チェック
		public void RequestEvaluationData (int evalType, EvaluationOrder order, int startIndex, int count, Action<EvaluationsDelegate> successCB, Action<ErrorCode, string, EvaluationsDelegate> failureCB)
		{
			EvaluationsDelegate data;
			// Requests for different pages or orders of the same type share this one entry and its
			// callbacks.
			if (!mEvaluationDelegates.TryGetValue (evalType, out data)) {
				data = new EvaluationsDelegate(); 
				data.evalType = evalType;
				mEvaluationDelegates.Add(evalType, data);
			}

			if (successCB != null) {
				data.delegates.Remove(successCB);
				data.delegates.Add (successCB);
			}
			if (failureCB != null) {
				data.errorDelegates.Remove(failureCB);
				data.errorDelegates.Add (failureCB);
			}
			if (api) {
				// order, startIndex and count go only to the backend; GetEvaluationDatas is given
				// its own order.
				api.RequestEvaluationData (evalType, order, startIndex, count);
			}
		}
		
		// ユーザーデータのアップロード
		public void UploadUserData (string key, string value, DataAccessLevel accessLevel)
		{
			// The cache is updated and its callbacks fire before the upload, without waiting on
			// the backend's result.
			SetUserData (key, value);
			if (api) {
				api.UploadUserData (key, value, accessLevel);
			}
		}
		
		// ファイルのアップロード
		public void UploadFile (byte[] bytes, string url, Action<float> onProgress, Action<bool, string, string> onResult)
		{
			// No file name or MIME type is given.
			UploadFile (bytes, null, url, null, onProgress, onResult);
		}
		
		// ファイルのアップロード
		public void UploadFile (byte[] bytes, string fileName, string url, string mimeType, Action<float> onProgress, Action<bool, string, string> onResult)
		{
			if (api) {
				// Without a backend, neither onProgress nor onResult is ever called.
				api.UploadFile (bytes, fileName, url, mimeType, onProgress, onResult);
			}
		}
		
		// ファイルの削除
		public void DeleteUploadedFile (string url)
		{
			if (api) {
				api.DeleteUploadedFile (url);
			}
		}
		
		// 評価データのアップロード
		public void UploadEvaluationData (string key, string userId, int evalType)
		{
			if (api) {
				api.UploadEvaluationData (key, userId, evalType);
			}
		}
		
		// 評価
		public void EvaluateData (string key, int evalType, float evalValue)
		{
			if (api) {				
				api.EvaluateData (key, evalType, evalValue);
			}
		}

		// メールの数をリクエスト
		public void RequestMailCount(Action<MailCountDelegate> successCB, Action<ErrorCode, string, MailCountDelegate> failureCB)
		{
			if (successCB != null) {
				mMailCountDelegates.delegates.Remove(successCB);
				mMailCountDelegates.delegates.Add (successCB);
			}
			if (failureCB != null) {
				mMailCountDelegates.errorDelegates.Remove(failureCB);
				mMailCountDelegates.errorDelegates.Add (failureCB);
			}

			if (api) {
				api.RequestMailCount (mMailCountDelegates);
			} else {
				// With no backend the failure is reported at once, and the callbacks are cleared.
				mMailCountDelegates.InvokeErrorDelegates (ErrorCode.CONNECTION, "not connected");
			}
		}
	
		// メールデータのリクエスト
		public void RequestMailDatas(Action<MailDelegate> successCB, Action<ErrorCode, string, MailDelegate> failureCB)
		{
			if (successCB != null) {
				mMailDelegates.delegates.Remove(successCB);
				mMailDelegates.delegates.Add (successCB);
			}
			if (failureCB != null) {
				mMailDelegates.errorDelegates.Remove(failureCB);
				mMailDelegates.errorDelegates.Add (failureCB);
			}

			if (api) {
				api.RequestMailDatas (mMailDelegates);
			} else {
				// Same immediate failure as for the mail count when no backend is selected.
				mMailDelegates.InvokeErrorDelegates (ErrorCode.CONNECTION, "not connected");
			}
		}

		// メールデータの削除
		public void DeleteMailData(string key)
		{
			// The local copy is removed first; any callbacks on it are dropped, and later
			// OnUploadMailOK or OnSendMailOK calls for this key are ignored.
			mMailData.Remove (key);
			if (api) {
				api.DeleteMailData (key, null);
			}
		}

		// 自分が受け取ったメール情報を status[1 ... title only mail 2 ... state mail]」に変えすアップロードする
		public void UploadMailData (string key, int status, Action<MailData> successCB = null, Action<ErrorCode, string, MailData> failureCB = null)
		{
			// The cached status is not changed here; OnUploadMailOK sets it on confirmation.
			MailData data = GetMailData (key, true);
			if (successCB != null) {
				data.delegates.Remove(successCB);
				data.delegates.Add (successCB);
			}
			if (failureCB != null) {
				data.errorDelegates.Remove(failureCB);
				data.errorDelegates.Add (failureCB);
			}

			if (api) {
				api.UploadMailData (key, status);
			}
		}

		public void OnUploadMailOK(string key, int status)
		{
			// Confirmations for keys that are not cached, such as deleted mails, are ignored.
			MailData data = GetMailData (key, false);
			if (data == null) {
				return;
			}

			data.status = status;
			data.InvokeDelegates ();
		}

		// メールを送信する
		public void SendMailData (string key, string receiverId, MailContentBase content, Action<MailData> successCB, Action<ErrorCode, string, MailData> failureCB)
		{
			// The entry is filled before sending and marked Sended, with the sender taken from the
			// id given to Initialize; content must not be null.
			MailData data = GetMailData (key, true);
			data.receiverId = receiverId;
			data.contentType = content.contentType;
			data.status = (int)MailStatus.Sended;
			data.senderId = userId;
			data.value = content.contentValue;
            
			if (successCB != null) {
				data.delegates.Remove(successCB);
				data.delegates.Add (successCB);
			}
			if (failureCB != null) {
				data.errorDelegates.Remove(failureCB);
				data.errorDelegates.Add (failureCB);
			}

			if (api) {
				api.SendMailData (key, receiverId, content.contentType, content.contentValue, data);
			}
		}

		public void OnSendMailOK(string key)
		{
			MailData data = GetMailData (key, false);
			if (data == null) {
				return;
			}

			// The fields were set at send time, so only the callbacks run.
			data.InvokeDelegates ();
		}
    }
}
