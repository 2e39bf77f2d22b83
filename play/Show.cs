using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The renderer stand-in: prints the active scene as text: each visible object that shows
	/// something (labels' texts, buttons, toggles, bars), under the root object it belongs to.
	/// </summary>
	public static class Show
	{
		public static string Scene()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Application.loadedLevelName);
			foreach (GameObject root in Roots())
				Describe(root, sb);
			return sb.ToString().TrimEnd();
		}

		/// <summary>Active root objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots()
		{
			return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
		}

		static void Describe(GameObject root, StringBuilder sb)
		{
			List<string> lines = new List<string>();
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
				lines.AddRange(Lines(t.gameObject));
			if (lines.Count == 0)
				return;
			sb.AppendLine(root.name);
			foreach (string line in lines)
				sb.AppendLine("  " + line);
		}

		static IEnumerable<string> Lines(GameObject go)
		{
			UIButton button = go.GetComponent<UIButton>();
			if (button)
				yield return "button " + go.name + (button.isEnabled ? string.Empty : " (disabled)");
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle)
				yield return "toggle " + go.name + ": " + (toggle.value ? "on" : "off");
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if (bar)
				yield return "bar " + go.name + ": " + bar.value.ToString("0.##");
			UILabel label = go.GetComponent<UILabel>();
			if (label && label.text.Length > 0)
				yield return "label " + go.name + ": " + label.text.Replace("\n", " / ");
		}
	}
}
