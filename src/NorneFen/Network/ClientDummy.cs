/*
 * Client with no network traffic: every request just increments a shared packet counter and
 * returns the new value. Login succeeds at once. Loading info requests user and friend data, and
 * the friends request reports the load as finished, so the state machine moves on. Responses
 * registered through the base overloads are delivered a frame later by a coroutine, always through
 * their success delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Logic;

namespace NorneFen.Network
{
	public class ClientDummy : ClientApi
	{
		// Attributes ----------------------------------------------
		int mPacketId;

		// Read Only Properties ------------------------------------
		
		public override string clientType
		{
			get
			{
				return "Dummy";
			}
		}

		// Functions -----------------------------------------------
		public override void Login()
		{
			// Pre-increment gives login its own id; the counter starts at 0, so the first id is 1.
			OnLoggedIn(++mPacketId, ErrorCode.OK, string.Empty);
		}
		
		public override void Logout()
		{
			
		}

		protected override void OnEnterLoadingInfo()
		{
			// Order matters: the friends request is the one that calls OnLoadedInfo, so it runs
			// last while the status is still LoadingInfo.
			RequestUserData(string.Empty);
			RequestFriendsData(mFriendIds, string.Empty);
		}

		#region No client network implements

		public override int RequestUserData(string key)
		{
			return ++mPacketId;
		}

		public override int RequestGlobalData(string userId, string key)
		{
			return ++mPacketId;
		}

		public override int RequestFriendData(string friendId, string key)
		{
			return ++mPacketId;
		}

		public override int RequestFriendsData(string friendIds, string key)
		{
			// The id passed on is the same one returned below, e.g. counter 4 reports and returns
			// 5. Only the load at login reports the info as loaded.
			if (status == ClientStatus.LoadingInfo) {
				OnLoadedInfo(mPacketId + 1, ErrorCode.OK, string.Empty);
			}

			return ++mPacketId;
		}

		public override int RequestEvaluationData(string key, int evalType)
		{
			return ++mPacketId;
		}

		public override int RequestEvaluationData(int evalType, EvaluationOrder order, int startIndex, int count)
		{
			return ++mPacketId;
		}

		public override int UploadUserData(string key, string value, DataAccessLevel accessLevel)
		{
			return ++mPacketId;
		}

		public override int DeleteUserData(string key)
		{
			return ++mPacketId;
		}

		public override int UploadFile(byte[] bytes, string fileName, string url, string mimeType, System.Action<float> onProgress, System.Action<bool, string, string> onResult)
		{
			// Logs an error but still hands out an id; onProgress and onResult are never called.
			Debug.LogError("ClientDummy.UploadFile() error : dummy client can't upload file !!!");

			return ++mPacketId;
		}

		public override int DeleteUploadedFile(string url)
		{
			return ++mPacketId;
		}

		public override int UploadEvaluationData(string key, string userId, int evalType)
		{
			return ++mPacketId;
		}

		public override int EvaluateData(string key, int evalType, float evalValue)
		{
			return ++mPacketId;
		}

		public override int RequestMailCount()
		{
			return ++mPacketId;
		}

		public override int RequestMailDatas()
		{
			return ++mPacketId;
		}

		public override int UploadMailData(string key, int status)
		{
			return ++mPacketId;
		}

		public override int SendMailData(string key, string receiverId, string contentType, string value)
		{
			return ++mPacketId;
		}

		public override int DeleteMailData(string key)
		{
			return ++mPacketId;
		}

		public override int UploadLogCount(string countType, string actionType, string actionData, int count, int totalCount)
		{
			return ++mPacketId;
		}



		/// <summary>
		/// Replaces the base dictionary storage, so nothing is kept for OnError to find.
		/// </summary>
		protected override void SetResponse(int packetId, INetworkResponse response)
		{
			StartCoroutine(ProcessResponse(packetId, response));
		}

		IEnumerator ProcessResponse(int packetId, INetworkResponse response)
		{
			// Waiting one frame lets the caller finish before the delegates fire. The base
			// overloads only register non-null responses, so response is never null here.
			yield return null;
			response.InvokeDelegates();
		}
	
		#endregion
	}
}
