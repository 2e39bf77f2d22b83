// Stand-in for the Unity engine (UnityEngine): time, input, random numbers, logging, the
// application, the screen, Resources and PlayerPrefs. Time is simulated; PlayerPrefs persist to a
// JSON file; Resources.Load returns what the host registered, else a text asset from the
// Resources folder of the build output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sNext = new HashSet<KeyCode>();

		internal static void Reset()
		{
			sDown.Clear();
			sNext.Clear();
		}

		/// <summary>The host presses a key: GetKeyDown answers true during the next frame.</summary>
		public static void PressKey(KeyCode key) { sNext.Add(key); }

		internal static void EndFrame()
		{
			sDown.Clear();
			sDown.UnionWith(sNext);
			sNext.Clear();
		}

		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
		/// <summary>
		/// Always false in this stub, whereas Unity reports whether the mouse button is held.
		/// </summary>
		public static bool GetMouseButton(int button) { return false; }
	}

	public static class Random
	{
		static System.Random sRandom = new System.Random(0);

		public static int seed
		{
			set { sRandom = new System.Random(value); }
		}

		/// <summary>min inclusive, max exclusive (max itself when min equals max).</summary>
		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }

		/// <summary>Both ends inclusive.</summary>
		public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		/// <summary>
		/// Fixed to false here, whereas Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message)
		{
			EngineHost.errors.Add(Convert.ToString(message));
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			EngineHost.errors.Add(exception.ToString());
			Console.WriteLine("Exception: " + exception);
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get; private set; }
		public static string loadedLevelName { get; internal set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		internal static void Reset(string dataFolder)
		{
			persistentDataPath = dataFolder;
			loadedLevelName = string.Empty;
			Directory.CreateDirectory(dataFolder);
		}

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoad(name, true); }

		/// <summary>Ends the run after the current frame.</summary>
		public static void Quit() { EngineHost.quitRequested = true; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 720 by 1280 here, where Unity reports the real screen.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class Resources
	{
		/// <summary>Where text assets are read from: the Resources folder beside the program.</summary>
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			Object o = EngineHost.LoadResource(path);
			if (o)
				return o;
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(dir))
				return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null)
				return null;
			var asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			EngineHost.RegisterResource(path, asset);
			return asset;
		}

		/// <summary>Every object, assets and inactive ones included, as an array of the type asked for.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return (Object[])EngineHost.ToArray(EngineHost.FindObjects(type, true), type);
		}
	}

	public static class PlayerPrefs
	{
		static string sPath;
		static Dictionary<string, JsonElement> sValues = new Dictionary<string, JsonElement>();

		internal static void Open(string path)
		{
			sPath = path;
			sValues = File.Exists(path)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
				: new Dictionary<string, JsonElement>();
		}

		/// <summary>
		/// Every Set writes the file at once in this stub, whereas Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value)
		{
			sValues[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void Save()
		{
			if (sPath != null)
				File.WriteAllText(sPath, JsonSerializer.Serialize(sValues, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static bool HasKey(string key) { return sValues.ContainsKey(key); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return sValues.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int i;
			return sValues.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? i : defaultValue;
		}
	}
}
