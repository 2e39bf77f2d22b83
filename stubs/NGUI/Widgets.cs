// Stand-in for the NGUI library: widgets (UIRect, UIWidget, UILabel, UISprite, UITexture). They keep
// their state, which Instantiate copies, and draw nothing. A widget's rectangle is width x height
// centred on its transform.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[SerializeField] Transform mAnchor;
	[SerializeField] Vector3 mAnchorOffset;

	/// <summary>Anchors the rectangle to a target (null: no anchor); it keeps its present offset to it.</summary>
	public void SetAnchor(Transform t)
	{
		mAnchor = t;
		ResetAnchors();
	}

	/// <summary>Takes the present placement as the anchored one.</summary>
	public void ResetAnchors()
	{
		if (mAnchor != null)
			mAnchorOffset = transform.position - mAnchor.position;
	}

	/// <summary>Moved under another parent: the anchor offset is taken afresh.</summary>
	public void ParentHasChanged() { ResetAnchors(); }

	/// <summary>An anchored rectangle follows its target.</summary>
	protected virtual void LateUpdate()
	{
		if (mAnchor != null)
			transform.position = mAnchor.position + mAnchorOffset;
	}
}

public class UIWidget : UIRect
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>Whole-pixel position and unit scale.</summary>
	public void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	[SerializeField] int mFontSize = 16;
	[SerializeField] UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? string.Empty; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
}

/// <summary>A sprite of the atlas; the stand-in has no atlas art, so sprites have no borders.</summary>
public class UISpriteData
{
	public int borderLeft;
	public int borderRight;
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced }

	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? string.Empty; } }
	public Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// <summary>The atlas entry of the current sprite; null when no sprite is set.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return string.IsNullOrEmpty(mSpriteName) ? null : new UISpriteData();
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
		set { mTexture = value; }
	}

	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}

/// <summary>A bitmap font; the stand-in draws no glyphs, so it is a name only.</summary>
public class UIFont : MonoBehaviour
{
}
