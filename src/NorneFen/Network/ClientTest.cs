/*
 * Fakes a network backend with no connection: login succeeds at once, and most requests only
 * return the next id from one pre-incremented counter, so ids start at 1. The friends request
 * fails half the time. Otherwise it creates empty friend entries in the NetworkManager and reports
 * that loading is done. Uploads report progress for about a second, then succeed four times in
 * five, and responses are delivered a frame later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen.Network
{
	public class ClientTest : ClientApi
	{
		/// <summary>
		/// Shared id counter; every call pre-increments it, so 0 is never handed out.
		/// </summary>
		int mPacketId = 0;

		public ClientTest ()
		{
		}

		public override string clientType {
			get { return "Test"; }
		}

		public override void Login ()
		{
			OnLoggedIn (++mPacketId, ErrorCode.OK, string.Empty);
		}

		public override void Logout ()
		{
		}

		protected override void OnEnterLoadingInfo ()
		{
			// Both results are discarded; mFriendIds is read as a comma-separated list by
			// RequestFriendsData.
			RequestUserData (string.Empty); 
			RequestFriendsData (mFriendIds, string.Empty);
		}

		public override int RequestUserData (string key)
		{
			return ++mPacketId;
		}
		
		public override int RequestGlobalData (string userId, string key)
		{
			return ++mPacketId;
		}
		
		public override int RequestFriendData (string friendId, string key)
		{
			return ++mPacketId;
		}

		public override int RequestFriendsData (string friendIds, string key)
		{
			// エラーテストコード
			if (UnityEngine.Random.Range (0.0f, 1f) < 0.5f) {
				// The failure path reports the error with the same id it returns.
				++mPacketId;
				OnError (mPacketId, ErrorCode.CUSTOM, "TestClientError");
				return mPacketId;
			}

			// Splitting "" yields one empty id, so an entry keyed "" is created.
			string[] ids = friendIds.Split (',');
			foreach (string id in ids) {
				ManagerBase<NetworkManager>.instance.GetFriendData (id, true);
			}
			// mPacketId + 1 is the id returned below; with the counter at 4, both are 5.
			OnLoadedInfo(mPacketId + 1, ErrorCode.OK, string.Empty);
			return ++mPacketId;
		}

		public override int RequestEvaluationData (string key, int evalType)
		{	
			return ++mPacketId;
		}

		public override int RequestEvaluationData (int evalType, EvaluationOrder order, int startIndex, int count)
		{	
			return ++mPacketId;
		}

		public override int UploadUserData (string key, string value, DataAccessLevel accessLevel)
		{
			return ++mPacketId;
		}

		public override int DeleteUserData (string key)
		{
			return ++mPacketId;
		}

		public override int UploadFile (byte[] bytes, string fileName, string url, string mimeType, Action<float> onProgress, Action<bool, string, string> onResult)
		{
			// Unity runs the coroutine up to its first yield at once, so without a progress
			// callback onResult fires before the id is returned.
			StartCoroutine(ProcessUploadFile(bytes, fileName, url, mimeType, onProgress, onResult));
			return ++mPacketId;
		}

		IEnumerator ProcessUploadFile (byte[] bytes, string fileName, string url, string mimeType, Action<float> onProgress, Action<bool, string, string> onResult)
		{
			if (onProgress != null) {
				float elapsed = 0f;
				// Progress accumulates frame time, about 0, 0.017, 0.033 at 60 fps, for roughly a
				// second; 1 itself may never be reported.
				while (elapsed <= 1f) {
					onProgress (elapsed);
					yield return null;
					elapsed += Time.deltaTime;
				}
			}
			if (onResult != null) {
				if (UnityEngine.Random.Range (0.0f, 1f) < 0.8f) {
					onResult (true, string.Empty, string.Empty);
				} else {
					onResult (false, string.Empty, "Error Test");
				}
			}
		}

		public override int DeleteUploadedFile (string url)
		{
			return ++mPacketId;
		}

		public override int UploadEvaluationData (string key, string userId, int evalType)
		{
			return ++mPacketId;
		}

		public override int EvaluateData (string key, int evalType, float evalValue)
		{
			return ++mPacketId;
		}

		public override int RequestMailCount ()
		{
			return ++mPacketId;
		}

		public override int RequestMailDatas ()
		{
			return ++mPacketId;
		}

		public override int UploadMailData (string key, int status)
		{
			return ++mPacketId;
		}

		public override int SendMailData (string key, string receiverId, string contentType, string value)
		{
			return ++mPacketId;
		}

		public override int DeleteMailData (string key)
		{
			return ++mPacketId;
		}

		public override int UploadLogCount (string countType, string actionType, string actionData, int count, int totalCount)
		{	
			return ++mPacketId;
		}

		protected override void SetResponse (int packetId, INetworkResponse response)
		{
			// Callbacks thus run on a later frame, not inside the call that set the response.
			StartCoroutine (ProcessResponse (packetId, response));
		}

		IEnumerator ProcessResponse (int packetId, INetworkResponse response)
		{
			yield return null;
			
			response.InvokeDelegates ();
		}
	};
}
