using UnityEngine;

namespace NorneFen.Util
{
	/// <summary>
	/// Helpers shared by the framework.
	/// </summary>
	public static class Generic
	{
		public static T Instantiate<T>(this T original) where T : Object
		{
			return (T)Object.Instantiate(original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T clone = Instantiate(original);
			Transform t = clone is GameObject ? (clone as GameObject).transform : (clone as Component).transform;
			t.parent = parent;
			return clone;
		}

		public static bool CheckURL(string url)
		{
			System.Uri uri;
			return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https");
		}

		public static void GetGameScreenResolution(out int width, out int height)
		{
			width = Screen.width;
			height = Screen.height;
		}
	}
}
