// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout). The engine
// stand-in never calls OnGUI, so these hold their settings and draw nothing; no button is ever pressed.
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold }

	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;
		public bool stretchWidth;
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
	}

	public static class GUILayout
	{
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}
