using UnityEngine;
using NorneFen.Network;

namespace NorneFen
{
	public class DataStorageNVPServer : DataStorageNetwork
	{
		#region unity event functions

		protected virtual void OnEnable()
		{
			try {
				NetworkManager.instance.onLoadedInfoPre.Add (OnLoadedInfo);
			}
			catch (System.Exception) {
				#if UNITY_EDITOR
				Debug.LogWarning ("DataStorageNVPServer.OnEnable() warning : NetworkManager not Found !!!");
				#endif
			}
		}

		protected virtual void OnDisable()
		{
			if (NetworkManager.instance)
				NetworkManager.instance.onLoadedInfoPre.Remove (OnLoadedInfo);
		}

		#endregion // unity event functions

		void OnLoadedInfo()
		{
			foreach (var de in NetworkManager.instance.userData)
				OnResponse (de.Key, de.Value);
		}

		public override void SendString(string key, string value, DataAccessLevel accessLevel)
		{
			NetworkManager.instance.UploadUserData (key, value, accessLevel);
		}

		public override void RequestString(string key)
		{
			NetworkManager.instance.RequestUserData (key);
		}
	}
}
