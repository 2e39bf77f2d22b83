// Stand-in for the Unity engine (UnityEngine): assets and built-in components. They keep their
// state and draw, play or simulate nothing.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string mText;
		public TextAsset(string text) { mText = text; }
		public string text { get { return mText; } }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, object> mProperties = new System.Collections.Generic.Dictionary<string, object>();
		public int renderQueue = 3000;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset;
		public void SetColor(string name, Color value) { mProperties[name] = value; }
		public Color GetColor(string name) { object v; return mProperties.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetTexture(string name, Texture value) { mProperties[name] = value; }
		public Texture GetTexture(string name) { object v; return mProperties.TryGetValue(name, out v) ? v as Texture : null; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Renderer : Component
	{
		Material mMaterial;
		/// <summary>
		/// In this stub the first read makes a new Material with no properties, unlike Unity, which
		/// returns this renderer's own copy of its shared material.
		/// </summary>
		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}
}
