/*
 * Network-backed storage whose loads come only from a local string cache. Saves update the cache
 * and are passed to the subclass's SendString, while values the subclass receives go through
 * OnResponse into the cache and on to the DataStorageManager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen {
	public abstract class DataStorageNetwork : DataStorage {
		public override DataStorageFlags storageFlags { get { return DataStorageFlags.Network; } }
		
		protected Dictionary<string, string> mCache = new Dictionary<string, string>();
		
		#region Override Methods
		
		public override void SaveString(string key, string value, DataAccessLevel accessLevel) {
			CacheData(key, value);
			SendString(key, value, accessLevel);
		}
		
		public override string LoadString(string key) {
			string value;

			// Keys not yet saved or answered through OnResponse load as an empty string rather
			// than null.
			if (!mCache.TryGetValue(key, out value)) {
				return string.Empty;
			}

			return value;
		}
		
		#endregion

		public abstract void SendString(string key, string value, DataAccessLevel accessLevel);
		public abstract void RequestString(string key);
		
		protected void CacheData(string key, string value) {
			if (!mCache.ContainsKey(key)) {
				mCache.Add(key, value);
			} else {
				mCache[key] = value;
			}
		}
		
		#region Callback Methods
		
		protected void OnResponse(string key, string value) {
			CacheData(key, value);
			ManagerBase<DataStorageManager>.instance.OnResponse(this, key, value);
		}
		
		#endregion
	}
}
