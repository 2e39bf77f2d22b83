using System.Linq;
using System.Text;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The renderer stand-in: prints the active scene as text.
	/// </summary>
	public static class Show
	{
		public static string Scene()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Application.loadedLevelName);
			foreach (GameObject go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.transform.parent == null))
				sb.AppendLine("  " + go.name);
			return sb.ToString().TrimEnd();
		}
	}
}
