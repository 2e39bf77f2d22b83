/*
 * Abstract network client driven by the LogicStatusBase state machine: None, LoggingIn, LoggedIn,
 * LoadingInfo, LoadedInfo, then Normal, with LoginFailed and LoadInfoFailed as failure states.
 * Subclasses implement each request so that it returns a packet id. The overloads that take an
 * INetworkResponse send the request and store the response under that id, and OnError later looks
 * the id up to run the response's error delegates. Entering LoggingIn calls Login, and subclasses
 * report outcomes through OnLoggedIn, OnLoadedInfo or OnError. User id, game name and friend ids
 * are read from the NetworkManager instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Logic;

namespace NorneFen.Network
{
	public abstract class ClientApi : LogicStatusBase<ClientStatus>
	{
		// Attributes ----------------------------------------------
		protected ErrorCode mErrorCode;
		/// <summary>
		/// Hold the most recent error; only OnError sets them and nothing here clears them.
		/// </summary>
		protected string mError;

		// Dictionaries -------------------------------------------
		protected Dictionary<int, INetworkResponse> mResponseDict = new Dictionary<int, INetworkResponse>();

		// Properties ----------------------------------------------
		protected string mUserId
		{
			get
			{
				// Read on every access, so these always reflect NetworkManager's current values.
				return ManagerBase<NetworkManager>.instance.userId;
			}
		}
		protected string mGameName
		{
			get
			{
				return ManagerBase<NetworkManager>.instance.gameName;
			}
		}
		protected string mFriendIds
		{
			get
			{
				return ManagerBase<NetworkManager>.instance.friendIds;
			}
		}

		// Read Only Properties ------------------------------------
		public ErrorCode errorCode
		{
			get
			{
				return mErrorCode;
			}
		}

		public string error
		{
			get
			{
				return mError;
			}
		}

		public abstract string clientType { get; }

		// Functions -----------------------------------------------
		public abstract void Login();
		public abstract void Logout();

		public abstract int RequestUserData(string key);
		/// <summary>
		/// Each response overload follows this shape: it sends through the abstract call, then
		/// registers the response under the returned id. A null response sends without registering,
		/// so an error on that id only logs and updates status.
		/// </summary>
		public virtual void RequestUserData(string key, INetworkResponse response)
		{
			int result = RequestUserData(key);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int RequestGlobalData(string userId, string key);
		public virtual void RequestGlobalData(string userId, string key, INetworkResponse response)
		{
			int result = RequestGlobalData(userId, key);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int RequestFriendData(string friendId, string key);
		public virtual void RequestFriendData(string friendId, string key, INetworkResponse response)
		{
			int result = RequestFriendData(friendId, key);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int RequestFriendsData(string friendIds, string key);
		public virtual void RequestFriendsData(string friendIds, string keys, INetworkResponse response)
		{
			int result = RequestFriendsData(friendIds, keys);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		/// <summary>
		/// Reports through its own progress and result callbacks instead of a registered response.
		/// </summary>
		public abstract int UploadFile(byte[] bytes, string fileName, string url, string mimeType, System.Action<float> onProgress, System.Action<bool, string, string> onResult);

		public abstract int DeleteUploadedFile(string url);




		public abstract int RequestEvaluationData(string key, int evalType);
		public virtual void RequestEvaluationData(string key, int evalType, INetworkResponse response)
		{
			int result = RequestEvaluationData(key, evalType);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int RequestEvaluationData(int evalType, EvaluationOrder order, int startIndex, int count);
		public virtual void RequestEvaluationData(int evalType, EvaluationOrder order, int startIndex, int count, INetworkResponse response)
		{
			int result = RequestEvaluationData(evalType, order, startIndex, count);

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int UploadUserData(string key, string value, DataAccessLevel accessLevel);
		public abstract int DeleteUserData(string key);

		public abstract int UploadEvaluationData(string key, string userId, int evalType);
		public abstract int EvaluateData(string key, int evalType, float evalValue);





		public abstract int RequestMailCount();
		public virtual void RequestMailCount(INetworkResponse response)
		{
			int result = RequestMailCount();

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int RequestMailDatas();
		public virtual void RequestMailDatas(INetworkResponse response)
		{
			int result = RequestMailDatas();

			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		/// <summary>
		/// These mail overloads call the abstract methods declared further down.
		/// </summary>
		public virtual void UploadMailData(string key, int status, INetworkResponse response)
		{
			int result = UploadMailData(key, status);
			
			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public virtual void SendMailData(string key, string receiverId, string contentType, string value, INetworkResponse response)
		{
			int result = SendMailData(key, receiverId, contentType, value);
			
			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public virtual void DeleteMailData(string key, INetworkResponse response)
		{
			int result = DeleteMailData(key);
			
			if (response != null)
			{
				SetResponse(result, response);
			}
		}

		public abstract int UploadMailData(string key, int status);
		public abstract int SendMailData(string key, string receiverId, string contentType, string value);
		public abstract int DeleteMailData(string key);






		public abstract int UploadLogCount(string countType, string actionType, string actionData, int count, int totalCount);







		/// <summary>
		/// OK moves the client to LoggedIn; any other code goes through OnError, which turns
		/// LoggingIn into LoginFailed.
		/// </summary>
		protected void OnLoggedIn(int packetId, ErrorCode errorCode, string error)
		{
			if (errorCode == ErrorCode.OK)
			{
				EnterStatus(ClientStatus.LoggedIn);
			}
			else
			{
				OnError(packetId, errorCode, error);
			}
		}

		protected void OnLoadedInfo(int packetId, ErrorCode errorCode, string error)
		{
			if (errorCode == ErrorCode.OK)
			{
				EnterStatus(ClientStatus.LoadedInfo);
			}
			else
			{
				OnError(packetId, errorCode, error);
			}
		}

		/// <summary>
		/// Overwrites any response already stored for the id. Virtual so a subclass can deliver
		/// responses its own way.
		/// </summary>
		protected virtual void SetResponse(int packetId, INetworkResponse response)
		{
			if (mResponseDict.ContainsKey(packetId))
			{
				mResponseDict[packetId] = response;
			}
			else
			{
				mResponseDict.Add(packetId, response);
			}
		}

		protected void OnError(int packetId, ErrorCode errorCode, string error)
		{
			// Logs every error, whether or not a response was registered for the id.
			Debug.LogError("ClientApi.OnError() Code : " + errorCode + " / Message : " + error);

			mErrorCode = errorCode;
			mError = error;

			INetworkResponse expectedResponse;

			// The response stays in the dictionary after its error delegates run.
			if (mResponseDict.TryGetValue(packetId, out expectedResponse))
			{
				expectedResponse.InvokeErrorDelegates(errorCode, error);
			}

			// Only these two in-progress states switch to a failure status; errors at other times
			// just record the code and message.
			if (status == ClientStatus.LoggingIn)
			{
				EnterStatus(ClientStatus.LoginFailed);
			}
			else if (status == ClientStatus.LoadingInfo)
			{
				EnterStatus(ClientStatus.LoadInfoFailed);
			}
		}

		#region LogicStatus virtual implements
		
		/// <summary>
		/// For example, None gives LoggingIn, LoggedIn gives LoadingInfo and LoadedInfo gives
		/// Normal. Every other status maps to itself, so LoggingIn and LoadingInfo wait for a
		/// callback, while Normal and the failure states have no forward step.
		/// </summary>
		public override ClientStatus GetNextStatus(ClientStatus status)
		{
			switch (status)
			{
				case ClientStatus.None:
					return ClientStatus.LoggingIn;
				case ClientStatus.LoggedIn:
					return ClientStatus.LoadingInfo;
				case ClientStatus.LoadedInfo:
					return ClientStatus.Normal;
				default:
					return status;
			}
		}

		protected virtual void OnEnterLoggingIn()
		{
			// The result must come back through OnLoggedIn or OnError for the status to move on.
			Login();
		}

		protected virtual IEnumerator ProcessLoggingIn()
		{
			yield break;
		}

		protected virtual void OnLeaveLoggingIn()
		{

		}

		protected virtual void OnEnterLoggedIn()
		{

		}

		protected virtual IEnumerator ProcessLoggedIn()
		{
			yield break;
		}

		protected virtual void OnLeaveLoggedIn()
		{
			
		}

		protected virtual void OnEnterLoginFailed()
		{
			
		}
		
		protected virtual IEnumerator ProcessLoginFailed()
		{
			yield break;
		}

		protected virtual void OnLeaveLoginFailed()
		{
			
		}

		/// <summary>
		/// Each client must start loading here and finish through OnLoadedInfo or OnError.
		/// </summary>
		protected abstract void OnEnterLoadingInfo();
		
		protected virtual IEnumerator ProcessLoadingInfo()
		{
			yield break;
		}

		protected virtual void OnLeaveLoadingInfo()
		{
			
		}

		protected virtual void OnEnterLoadedInfo()
		{
			// Lets NetworkManager react once loading has succeeded.
			ManagerBase<NetworkManager>.instance.OnLoadedInfo();
		}
		
		protected virtual IEnumerator ProcessLoadedInfo()
		{
			yield break;
		}

		protected virtual void OnLeaveLoadedInfo()
		{
			
		}

		protected virtual void OnEnterLoadInfoFailed()
		{
			
		}
		
		protected virtual IEnumerator ProcessLoadInfoFailed()
		{
			yield break;
		}

		protected virtual void OnLeaveLoadInfoFailed()
		{
			
		}

		#endregion
	}
}
