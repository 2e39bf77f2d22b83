/*
 * Keeps one ManagerLauncher object that survives scene loads and holds manager components as its
 * children. The instance getter looks the launcher up lazily and returns null once the application
 * has begun quitting. In edit mode it picks any loaded launcher, assets included, or else uses the
 * component on the "Managers" resource prefab without making a copy. In play mode it finds a scene
 * launcher or instantiates that prefab. GetManager returns an existing T found anywhere in the
 * scene, or creates a new one under the launcher when asked to.
 */
using UnityEngine;
using NorneFen.Util;

namespace NorneFen
{
	public class ManagerLauncher : MonoBehaviour
	{
		public const string managerResourceName = "Managers";

		static ManagerLauncher mInstance;
		/// <summary>
		/// Set on quit and never reset here, so from then on instance returns null rather than
		/// building a new launcher during shutdown.
		/// </summary>
		static bool mQuitting = false;

		public static ManagerLauncher instance
		{
			get
			{
				if (mQuitting)
				{
					return null;
				}

				// Unity's overloaded bool check also treats a destroyed launcher as missing, so it
				// is looked up again.
				if (!mInstance)
				{
					if (!Application.isPlaying)
					{
						// FindObjectsOfTypeAll also returns assets, so in edit mode the result can
						// be the prefab itself.
						ManagerLauncher[] launchers = Resources.FindObjectsOfTypeAll(typeof(ManagerLauncher)) as ManagerLauncher[];

						if (launchers != null && launchers.Length > 0)
						{
							mInstance = launchers[0];
						}
						else
						{
							mInstance = (Resources.Load(managerResourceName) as GameObject).GetComponent<ManagerLauncher>();
						}

						if (!mInstance)
						{
							Debug.LogException(new System.Exception("Can't find resource 'Managers' in resources folder !!!"));
						}

						return mInstance;
					}

					mInstance = FindObjectOfType(typeof(ManagerLauncher)) as ManagerLauncher;

					if (!mInstance)
					{
						ManagerLauncher prefab = (Resources.Load(managerResourceName) as GameObject).GetComponent<ManagerLauncher>();
						
						if (!prefab)
						{
							Debug.LogException(new System.Exception("Can't find resource 'Managers' in resources folder !!!"));
						}
					
						mInstance = prefab.Instantiate();
					}
				}

				return mInstance;
			}
		}

		public static void CheckLoaded()
		{
			if (!instance)
			{
				Debug.LogWarning("ManagerLauncher.CheckLoad() warning : no instance !!!");
			}
		}

		void Awake()
		{
			DontDestroyOnLoad(this);
		}
		
		void OnApplicationQuit()
		{
			mQuitting = true;
		}

		public T GetManager<T>(bool addManager)
			where T : MonoBehaviour
		{
			// Searches the whole scene, not just the launcher's children, so a T placed elsewhere
			// is returned and no new one is made.
			T manager = FindObjectOfType(typeof(T)) as T;

			if (!manager && addManager)
			{
				manager = new GameObject().AddComponent<T>();
				// Parenting under the launcher lets the new manager share its survival across
				// scene loads.
				manager.transform.parent = transform;
			}

			return manager;
		}
	}
}
