// Stand-in for the NGUI library: UIPanel, which groups widgets and clips them, and UIRoot, the top of
// a user interface. They keep their settings and draw nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] Vector4 mClipRegion;
	[SerializeField] Vector2 mClipOffset;

	/// <summary>The render queue of the panel's first draw call (NGUI starts panels at 3000).</summary>
	public int startingRenderQueue = 3000;

	/// <summary>Clip rectangle as centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion { get { return mClipRegion; } set { mClipRegion = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
}

public class UIRoot : MonoBehaviour
{
}
