// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps the objects, runs the
// lifecycle messages as Unity does (Awake, OnEnable, Start, Update, coroutines, LateUpdate,
// OnDisable, OnDestroy at the end of the frame), loads scenes through the builders that the host
// registers, and holds the assets that Resources.Load returns. Time is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the objects, assets and scenes in static state, so Reset must come before anything
	/// else in a run. A frame advances the clock and delivers the Android host's messages. It then
	/// runs Start, Update, coroutines, LateUpdate and the end-of-frame coroutines, and only after
	/// those carries out queued destroys and any due scene load. While Suspend is held, as it is
	/// during a scene builder, Refresh only queues components. Resume sends their Awake and
	/// OnEnable once the count falls back to zero. Destroy acts at once when the player is not
	/// running.
	/// </summary>
	public static class EngineHost
	{
		internal static int buildingAssets;
		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Object> sToDestroy = new List<Object>();
		static readonly List<Component> sPending = new List<Component>();
		static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly List<string> sSceneOrder = new List<string>();
		static int sSuspend;
		static string sPendingLevel;
		static int sLoadFrame;
		static AsyncOperation sPendingOperation;

		/// <summary>Seconds each frame adds to the simulated clock.</summary>
		public const float frameTime = 1f / 30f;
		/// <summary>Errors and exceptions logged since the last Reset.</summary>
		public static readonly List<string> errors = new List<string>();
		public static bool quitRequested { get; internal set; }
		public static bool running { get; private set; }

		/// <summary>Clears every object, asset, scene and setting: a new run of the player.</summary>
		public static void Reset(int seed, string dataFolder)
		{
			foreach (GameObject go in sObjects.ToArray())
				go.destroyed = true;
			foreach (Component c in sObjects.SelectMany(g => g.components))
				c.destroyed = true;
			sObjects.Clear();
			sToDestroy.Clear();
			sPending.Clear();
			sResources.Clear();
			sScenes.Clear();
			sSceneOrder.Clear();
			sSuspend = buildingAssets = 0;
			sPendingLevel = null;
			sPendingOperation = null;
			errors.Clear();
			quitRequested = false;
			running = true;
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			AndroidHost.Reset();
			Random.seed = seed;
			Application.Reset(dataFolder);
			PlayerPrefs.Open(System.IO.Path.Combine(dataFolder, "PlayerPrefs.json"));
		}

		/// <summary>Builds objects as assets (prefabs): they run no lifecycle and are not in a scene.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			buildingAssets++;
			try { return build(); }
			finally { buildingAssets--; }
		}

		public static void RegisterResource(string path, Object asset) { sResources[path] = asset; }

		internal static Object LoadResource(string path)
		{
			Object o;
			return sResources.TryGetValue(path, out o) ? o : null;
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!sScenes.ContainsKey(name))
				sSceneOrder.Add(name);
			sScenes[name] = build;
		}

		internal static int SceneIndex(string name) { return sSceneOrder.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < sSceneOrder.Count ? sSceneOrder[index] : null; }

		/// <summary>Loads a scene now, as the player does with the first scene of the build.</summary>
		public static void LoadScene(string name)
		{
			sPendingLevel = name;
			ProcessLevelLoad();
		}

		internal static AsyncOperation RequestLoad(string name, bool async)
		{
			sPendingLevel = name;
			// A load happens at the end of the frame; an asynchronous one a frame later.
			sLoadFrame = Time.frameCount + (async ? 1 : 0);
			sPendingOperation = async ? new AsyncOperation() : null;
			return sPendingOperation;
		}

		#region objects

		internal static void Register(GameObject go) { sObjects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return sObjects.Where(g => !g.isAsset && !g.destroyed).ToArray();
		}

		/// <summary>The object and all below it, depth first.</summary>
		internal static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject g in Hierarchy(child.gameObject))
					yield return g;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeAll)
		{
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.destroyed || !(includeAll || go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static Array ToArray(IEnumerable<Object> objects, Type type)
		{
			Object[] list = objects.ToArray();
			Array array = Array.CreateInstance(type, list.Length);
			Array.Copy(list, array, list.Length);
			return array;
		}

		#endregion

		#region lifecycle

		internal static void Suspend() { sSuspend++; }

		internal static void Resume()
		{
			if (--sSuspend > 0)
				return;
			while (sPending.Count > 0)
			{
				Component[] pending = sPending.ToArray();
				sPending.Clear();
				foreach (Component c in pending)
					Refresh(c);
			}
		}

		/// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object.</summary>
		internal static void Refresh(Component c)
		{
			if (sSuspend > 0)
			{
				if (!sPending.Contains(c))
					sPending.Add(c);
				return;
			}
			GameObject go = c.owner;
			if (c.destroyed || go == null || go.destroyed)
				return;
			if (!go.activeInHierarchy)
			{
				if (c.enabledCalled)
				{
					c.enabledCalled = false;
					Messages.Call(c, "OnDisable");
				}
				if (c is MonoBehaviour mb)
					Coroutines.Stop(mb, r => true);
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake");
				if (c is ParticleSystem ps && ps.playOnAwake)
					ps.Play(false);
				if (c.destroyed || !go.activeInHierarchy)
					return;
			}
			bool enable = !(c is Behaviour b) || b.enabled;
			if (enable != c.enabledCalled)
			{
				c.enabledCalled = enable;
				Messages.Call(c, enable ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>Runs a change of activity or parent and sends the messages it causes.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			change();
			if (go.isAsset)
				return;
			foreach (GameObject g in Hierarchy(go).ToArray())
				foreach (Component c in g.components.ToArray())
					Refresh(c);
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (!obj)
				return;
			if (!immediate && running)
			{
				if (!sToDestroy.Contains(obj))
					sToDestroy.Add(obj);
				return;
			}
			if (obj is GameObject go)
			{
				GameObject[] all = Hierarchy(go).ToArray();
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						Disable(c);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						Kill(c);
				go.transform.Detach();
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					sObjects.Remove(g);
				}
			}
			else if (obj is Component comp && !(comp is Transform))
			{
				Disable(comp);
				Kill(comp);
				comp.owner.components.Remove(comp);
			}
			else if (!(obj is Component))
				obj.destroyed = true;
		}

		static void Disable(Component c)
		{
			if (c.enabledCalled && !c.destroyed)
			{
				c.enabledCalled = false;
				Messages.Call(c, "OnDisable");
			}
		}

		static void Kill(Component c)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour mb)
				Coroutines.Stop(mb, r => true);
			if (c.awoken)
				Messages.Call(c, "OnDestroy");
			c.destroyed = true;
		}

		#endregion

		#region frames

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			if (!running)
				return;
			// Each frame adds the fixed frameTime, where Unity's deltaTime follows the real length
			// of the frame.
			Time.Advance(frameTime);
			AndroidHost.Deliver();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.enabledCalled && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					if (Messages.Call(mb, "Start") is System.Collections.IEnumerator routine)
						Coroutines.Start(mb, routine, null);
				}
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.enabledCalled && mb.started && !mb.destroyed)
					Messages.Call(mb, "Update");
			Coroutines.Tick(false);
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.enabledCalled && mb.started && !mb.destroyed)
					Messages.Call(mb, "LateUpdate");
			Coroutines.Tick(true);
			while (sToDestroy.Count > 0)
			{
				Object obj = sToDestroy[0];
				sToDestroy.RemoveAt(0);
				Destroy(obj, true);
			}
			if (sPendingLevel != null && Time.frameCount >= sLoadFrame)
				ProcessLevelLoad();
			Input.EndFrame();
			if (quitRequested)
				Quit();
		}

		/// <summary>Runs frames for a span of simulated seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / frameTime);
			for (int i = 0; i < frames && running; i++)
				Frame();
		}

		static void ProcessLevelLoad()
		{
			if (sPendingLevel == null)
				return;
			string level = sPendingLevel;
			AsyncOperation op = sPendingOperation;
			sPendingLevel = null;
			sPendingOperation = null;
			Action build;
			if (!sScenes.TryGetValue(level, out build))
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed)
					Destroy(go, true);
			Application.loadedLevelName = level;
			Suspend();
			try { build(); }
			finally { Resume(); }
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.enabledCalled)
					Messages.Call(mb, "OnLevelWasLoaded", SceneIndex(level));
			if (op != null)
				op.isDone = true;
		}

		/// <summary>Ends the run: OnApplicationQuit, then every object is destroyed.</summary>
		public static void Quit()
		{
			if (!running)
				return;
			foreach (MonoBehaviour mb in Behaviours())
				Messages.Call(mb, "OnApplicationQuit");
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null)
					Destroy(go, true);
			running = false;
			PlayerPrefs.Save();
		}

		#endregion
	}
}
