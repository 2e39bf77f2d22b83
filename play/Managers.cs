using NorneFen;
using NorneFen.Network;
using NorneFen.SNS;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The "Managers" prefab that ManagerLauncher loads: the launcher with every manager under
	/// it, holding the values their inspector fields would.
	/// </summary>
	public static class Managers
	{
		public static void Register()
		{
			GameObject prefab = EngineHost.BuildAsset(Build);
			EngineHost.RegisterResource(ManagerLauncher.managerResourceName, prefab);
		}

		static GameObject Build()
		{
			GameObject root = new GameObject(ManagerLauncher.managerResourceName);
			root.AddComponent<ManagerLauncher>();

			Add<AppManager>(root).appName = "PopStarArcade";
			Add<DataManager>(root);
			DataStorageManager storage = Add<DataStorageManager>(root);
			storage.dataStorages = new DataStorage[] { Add<DataStoragePlayerPrefs>(storage.gameObject) };
			Add<PerfManager>(root);
			Add<TimerManager>(root);
			NetworkManager network = Add<NetworkManager>(root);
			network.apis = new ClientApi[] { Add<ClientDummy>(network.gameObject), Add<ClientTest>(network.gameObject), Add<ClientNVP>(network.gameObject) };
			SNSManager sns = Add<SNSManager>(root);
			sns.apis = new SNSApi[] { Add<SNSDummy>(sns.gameObject), Add<SNSTest>(sns.gameObject), Add<FacebookManager>(sns.gameObject) };
			Add<ObjectCacheManager>(root);
			return root;
		}

		/// <summary>A new child object of parent holding a T.</summary>
		public static T Add<T>(GameObject parent) where T : Component
		{
			return Add<T>(parent, typeof(T).Name);
		}

		public static T Add<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}
	}
}
