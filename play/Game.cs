using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// One run of the program: registers the prefabs and scenes, loads the first scene, and turns
	/// the player's commands into input and frames.
	/// </summary>
	public static class Game
	{
		public const string firstScene = "Intro";
		static Dictionary<FieldInfo, object> sStatics;

		public static Options options { get; private set; }
		public static bool running { get { return EngineHost.running; } }

		public static void Start(Options o)
		{
			options = o;
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			ResetStatics();
			EngineHost.Reset(o.seed, o.data);
			TalkingDataGA.calls.Clear();
			TalkingDataGA.failure = null;
			AndroidJavaObject.calls.Clear();
			ImmobManager.calls.Clear();
			Managers.Register(o);
			Scenes.Register(o);
			EngineHost.LoadScene(firstScene);
			EngineHost.Frame();
			// The host sends its start messages once the player is up: they arrive at the next frame.
			AndroidHost.Launch(o.channel, o.offerWall);
		}

		/// <summary>
		/// Runs one typed command; after it frames run for one simulated second. Returns what the
		/// command prints.
		/// </summary>
		public static string Command(string line)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string output = string.Empty;
			float seconds = 1f;
			switch (words[0]) {
			case "quit":
				Stop();
				return "bye";
			case "wait":
				if (words.Length < 2 || !float.TryParse(words[1], out seconds))
					return "wait takes a number of seconds";
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				break;
			case "show":
				output = Show.Scene();
				seconds = 0f;
				break;
			case "tap":
				int row, column;
				if (words.Length < 3 || !int.TryParse(words[1], out row) || !int.TryParse(words[2], out column))
					return "tap takes a row and a column";
				output = Tap(row, column);
				break;
			case "host":
				if (words.Length < 3)
					return "host takes an object's name, a method and its argument";
				AndroidHost.UnitySendMessage(words[1], words[2], string.Join(" ", words, 3, words.Length - 3));
				break;
			case "click":
				if (words.Length < 2)
					return "click takes an object's name or path";
				output = Click(string.Join(" ", words, 1, words.Length - 1));
				break;
			default:
				return "unknown command: " + words[0];
			}
			EngineHost.Run(seconds);
			return output;
		}

		/// <summary>
		/// A tap on a visible object, found by its name or the end of its path; the first found
		/// with a collider wins, else the first found. Input goes through UICamera as a touch would.
		/// </summary>
		static string Click(string name)
		{
			GameObject target = Find(name);
			if (target == null)
				return "nothing visible is called " + name;
			// An open dialog covers the screen: only what is in the top one takes a touch.
			NorneFen.UI.UIDialogBase top = NorneFen.Util.Generic.topDialog;
			if ((top && !target.transform.IsChildOf(top.transform)) || !UICamera.Click(target))
				return name + " does not take input now";
			return string.Empty;
		}

		/// <summary>A touch on the board's cell at row and column, row 0 at the top.</summary>
		static string Tap(int row, int column)
		{
			PopStarArcade.PSAGrid grid = UnityEngine.Object.FindObjectOfType<PopStarArcade.PSAGrid>();
			PopStarArcade.PSACellInfo cell = grid ? grid.GetCellInfo(row, column) : null;
			if (cell == null || !cell.cell)
				return "no cell at " + row + " " + column;
			if (NorneFen.Util.Generic.topDialog || !UICamera.Click(cell.cell.gameObject))
				return "the board does not take input now";
			return string.Empty;
		}

		/// <summary>The object of that name or path end, looked for in the top dialog first.</summary>
		public static GameObject Find(string name)
		{
			NorneFen.UI.UIDialogBase top = NorneFen.Util.Generic.topDialog;
			GameObject found = null;
			foreach (GameObject root in top ? new[] { top.gameObject }.Concat(Show.Roots()) : Show.Roots())
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
					if (t.name == name || Path(t).EndsWith("/" + name) || Path(t) == name) {
						// What takes touches wins over a namesake that does not (the Save item's template).
						if (t.GetComponent<Collider>())
							return t.gameObject;
						if (found == null)
							found = t.gameObject;
					}
			if (found != null)
				return found;
			// Else a button by the text it shows, as rows copied from one template are told apart.
			foreach (GameObject root in Show.Roots())
				foreach (UIButton button in root.GetComponentsInChildren<UIButton>()) {
					UILabel label = button.GetComponentInChildren<UILabel>();
					if (label && label.text == name)
						return button.gameObject;
				}
			return null;
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		/// <summary>Ends the run as the player does: OnApplicationQuit, then everything is destroyed.</summary>
		public static void Stop()
		{
			EngineHost.Quit();
		}

		/// <summary>
		/// A new run in the same process starts with the static fields of the game's classes as a
		/// new process would have them.
		/// </summary>
		static void ResetStatics()
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (sStatics == null) {
				sStatics = new Dictionary<FieldInfo, object>();
				foreach (Type t in typeof(NorneFen.Manager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
					foreach (FieldInfo f in t.GetFields(flags).Where(f => !f.IsLiteral && !f.IsInitOnly))
						sStatics[f] = Copy(f.GetValue(null));
			}
			foreach (KeyValuePair<FieldInfo, object> pair in sStatics)
				pair.Key.SetValue(null, Copy(pair.Value));
		}

		/// <summary>A collection is copied, so what a run adds to it is not there in the next.</summary>
		static object Copy(object value)
		{
			return value is System.Collections.ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType(), value) : value;
		}
	}
}
