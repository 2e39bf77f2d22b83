/*
 * Stores strings locally in Unity PlayerPrefs, prefixing every key with the app name and a slash
 * so apps keep separate keys; the access level is ignored.
 */
using UnityEngine;

namespace NorneFen {
	public class DataStoragePlayerPrefs : DataStorage {
		public override DataStorageFlags storageFlags { get { return DataStorageFlags.Local; } }
		
		public override void SaveString(string key, string value, DataAccessLevel accessLevel) {
			key = ManagerBase<AppManager>.instance.appName + "/" + key;
			PlayerPrefs.SetString(key, value);
		}
		
		public override string LoadString(string key) {
			key = ManagerBase<AppManager>.instance.appName + "/" + key;
			return PlayerPrefs.GetString(key);
		}
	}
}
