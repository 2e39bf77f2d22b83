/*
 * Coordinates several DataStorage backends. Saving wraps each value in a JSON envelope holding the
 * time in seconds since baseTime, the access level, the encryption type and the data, and writes
 * it to every storage whose flags share a bit with the requested flags. Loading parses each
 * storage's envelope, merges them with the entry's policy, and when syncStorages is set rewrites
 * the winning envelope to the storages that disagreed. Network reads are kept in mRequests, merged
 * in OnResponse as each storage answers, and dropped by Update after networkTimeout seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen.Util;
using MiniJSON;

namespace NorneFen
{
	public class DataStorageManager : ManagerBase<DataStorageManager>
	{
		#region properties

		/// <summary>
		/// Measured in realtime seconds from the moment the request was made.
		/// </summary>
		[HideInInspector]
		public float networkTimeout = 10.0f;
		public bool syncStorages = true;
		public DataStorage[] dataStorages = new DataStorage[0];
		public List<DataStorageEntry> dataEntryList = new List<DataStorageEntry> ();
		/// <summary>
		/// Index of dataEntryList by key, rebuilt by CheckDictionary whenever the two counts
		/// differ.
		/// </summary>
		protected Dictionary<string, DataStorageEntry> mDataEntryDict = new Dictionary<string, DataStorageEntry> ();
		protected List<DataStorageRequest> mRequests = new List<DataStorageRequest> ();

		#endregion // properties

		#region static

		static public readonly DateTime baseTime = new DateTime (2013, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		/// <summary>
		/// Whole seconds, truncated, since baseTime in UTC. This value is written as "Time" and is
		/// also passed to the Cryptor, so decrypting needs the same time.
		/// </summary>
		static public long storageTime { get { return (long)(Clock.UtcNow - baseTime).TotalSeconds; } }

		/// <summary>
		/// Null or empty text replaces storageValue with a new value that this method does not mark
		/// valid, and still returns true. Non-object JSON returns false. A missing "Time" gives 0,
		/// and a missing "Encypt" means None; these keys must match those written by SaveString.
		/// number becomes 0 when parsed is not numeric.
		/// </summary>
		static public bool TryParseValue(string value, ref DataStorageValue storageValue)
		{
			if (string.IsNullOrEmpty (value))
			{
				storageValue = new DataStorageValue ();
				return true;
			}

			storageValue.rawData = value;
			try {
				EncryptionType encryptType = EncryptionType.None;
				Dictionary<string,object> dict = Json.Deserialize (value) as Dictionary<string, object>;
				if (dict == null)
					return false;
				object o;
				if (dict.TryGetValue ("Time", out o))
					storageValue.time = (long)Convert.ChangeType(o, typeof(long));
				else
					storageValue.time = 0;
				if (dict.TryGetValue ("Access", out o))
					storageValue.accessLevel = (DataAccessLevel)(int)Convert.ChangeType(o, typeof(int));
				if (dict.TryGetValue ("Encypt", out o))
					encryptType = (EncryptionType)(int)Convert.ChangeType(o, typeof(int));
				if (dict.TryGetValue ("Data", out o))
				{
					storageValue.parsed = Cryptor.Decrypt(encryptType, o.ToString(), storageValue.time.ToString());
				}
			} catch (Exception e) {
				Debug.LogWarning (string.Format ("DataStorageManager.TryParseValue() warning : exception '{0}' !!!", e.ToString ()));
				return false;
			}

			storageValue.valid = true;
			double.TryParse(storageValue.parsed, out storageValue.number);
			return true;
		}

		#endregion // statics
	
		/// <summary>
		/// A request that times out is dropped even if some of its storages already answered. The
		/// i-- after RemoveAt keeps the shifted next element from being skipped.
		/// </summary>
		void Update()
		{
			float now = Time.realtimeSinceStartup;
			for (int i = 0; i < mRequests.Count; ++i)
			{
				DataStorageRequest request = mRequests[i];
				if (request.requestTime + networkTimeout <= now)
				{
					// timeout
					if (request.timeoutCallback != null)
						request.timeoutCallback(request.entry.key);
					mRequests.RemoveAt (i--);
				}
			}
		}

		#region internal

		/// <summary>
		/// Runs Setup on each entry while rebuilding. The rebuild happens only when the counts
		/// differ.
		/// </summary>
		protected void CheckDictionary()
		{
			if (mDataEntryDict.Count == dataEntryList.Count)
				return;
			mDataEntryDict.Clear ();
			foreach (DataStorageEntry entry in dataEntryList)
			{
				entry.Setup ();
				mDataEntryDict.Add (entry.key, entry);
			}
		}
		
		/// <summary>
		/// An added entry goes into both collections, so the counts stay equal and no rebuild
		/// follows. It keeps the default LastSaved policy.
		/// </summary>
		public DataStorageEntry GetKey(string key, bool add)
		{
			CheckDictionary ();
			DataStorageEntry entry;
			if (mDataEntryDict.TryGetValue (key, out entry))
				return entry;
			if (!add)
				return null;
			entry = new DataStorageEntry ();
			entry.key = key;
			dataEntryList.Add (entry);
			mDataEntryDict.Add (key, entry);
			return entry;
		}

		#endregion // internal

		#region local load/save

		public void SaveString(string key, string value)
		{
			SaveString (key, value, DataAccessLevel.Private, new DataStorageFlags[]{DataStorageFlags.Local, DataStorageFlags.Network});
		}

		/// <summary>
		/// Every storage gets the envelope at most once, because the break stops at its first
		/// matching flag. Null storages are skipped.
		/// </summary>
		public void SaveString(string key, string value, DataAccessLevel accessLevel, params DataStorageFlags[] flags)
		{
			Dictionary<string,object> dict = new Dictionary<string,object> ();
			EncryptionType encryptType = EncryptionType.None;
			long time = storageTime;
			dict.Add ("Time", time);
			dict.Add ("Access", (int)accessLevel);
			dict.Add ("Encypt", (int)encryptType);
			dict.Add ("Data", Cryptor.Encrypt(encryptType, value, time.ToString()));
			string dbValue = Json.Serialize (dict);
			foreach (var s in dataStorages)
			{
				if (s == null)
					continue;
				foreach (var flag in flags)
				{
					if ((flag & s.storageFlags) != 0)
					{
						s.SaveString (key, dbValue, accessLevel);
						break; // for s.storageFlags
					}
				}
			}
		}

		public void SaveDict(IDictionary<string, string> dict)
		{
			foreach (var de in dict)
				SaveString (de.Key, de.Value);
		}

		/// <summary>
		/// Asks every storage for the key. Answers that cannot be parsed are logged and left out of
		/// both the merge and the sync. For example, under LastSaved a local answer with time 100
		/// and a network answer with time 200 give the network value, and the local storage is then
		/// rewritten with it.
		/// </summary>
		public DataStorageValue LoadString(string key)
		{
			DataStorageEntry entry = GetKey (key, true);
			DataStorageValue ret = new DataStorageValue();
			var responses = new Dictionary<DataStorage, DataStorageValue> ();
			foreach (var s in dataStorages)
			{
				if (s == null)
					continue;
				DataStorageValue respValue = new DataStorageValue();
				string respStr = s.LoadString (key);
				if (!TryParseValue(respStr, ref respValue))
				{
					Debug.LogError (string.Format ("DataStorageManager.LoadString() error : can't parse key '{0}' / value '{1}' !!!", key, respStr));
					continue;
				}
				responses.Add (s, respValue);
				ret = entry.ApplyPolicy (ret, respValue);
			}

			if (!ret.valid)
				return ret;

			if (syncStorages)
			{
				foreach (var de in responses)
				{
					if (de.Value.valid && de.Value.parsed == ret.parsed)
						continue;
					// The winning raw envelope is written unchanged, keeping its original time,
					// with the access level that storage reported.
					de.Key.SaveString (key, ret.rawData, de.Value.accessLevel);
				}
			}

			return ret;
		}

		/// <summary>
		/// Walks a copy of the keys, as assigning while enumerating throws on Mono's Dictionary.
		/// </summary>
		public void LoadDict(IDictionary<string, string> dict)
		{
			foreach (var key in new List<string> (dict.Keys))
				dict[key] = LoadString (key).parsed;
		}

		#endregion // local load/save

		#region network load/save

		/// <summary>
		/// storageCount counts the network storages asked; if none exist, the request waits for the
		/// timeout. The request is added before the storages are asked, so OnResponse can find it
		/// even if an answer arrives during this loop.
		/// </summary>
		public void RequestString(string key, Action<string, DataStorageValue> responseCallback, Action<string> timeoutCallback)
		{
			DataStorageRequest request = new DataStorageRequest ();
			request.entry = GetKey (key, true);
			request.requestTime = Time.realtimeSinceStartup;
			request.responseCallback = responseCallback;
			request.timeoutCallback = timeoutCallback;
			mRequests.Add (request);
			// Only network storages are asked; a local one in the array is skipped.
			foreach (var storage in dataStorages)
			{
				DataStorageNetwork s = storage as DataStorageNetwork;
				if (s == null)
					continue;
				request.storageCount++;
				s.RequestString (key);
			}
		}

		/// <summary>
		/// Only the first pending request for the key is updated. An answer that cannot be parsed
		/// is not counted, so that request waits for the others or for the timeout. The callback
		/// fires only when the merged value changes, and it receives this storage's value.
		/// </summary>
		public void OnResponse(DataStorageNetwork storage, string key, string value)
		{
			for (int i = 0; i < mRequests.Count; ++i)
			{
				var request = mRequests[i];
				if (request.entry.key == key)
				{
					DataStorageValue storageValue = new DataStorageValue();
					if (!TryParseValue(value, ref storageValue))
					{
						Debug.LogError (string.Format ("DataStorageManager.OnResponse() error : can't parse key '{0}' / value '{1}' !!!", key, value));
						break;
					}

					// An identical value changes nothing but still counts as this storage's answer.
					if (request.storageValue.parsed == storageValue.parsed)
					{
						if (--request.storageCount == 0)
							mRequests.RemoveAt(i);
						break;
					}

					string oldValue = request.storageValue.parsed;
					request.storageValue = request.entry.ApplyPolicy(request.storageValue, storageValue);
					if (request.storageValue.parsed != oldValue)
					{
						request.entry.ApplyValue(storageValue);
						if (request.responseCallback != null)
							request.responseCallback(key, storageValue);
					}
					if (--request.storageCount == 0)
						mRequests.RemoveAt(i);
					break;
				}
			}
		}

		#endregion // network load/save
	}
}
