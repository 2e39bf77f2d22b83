// Stand-in for the NGUI library: the UITweener family. A tween moves its value from `from` to `to`
// over `duration` simulated seconds, in Update, and switches itself off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mFactor;

	public void PlayForward() { enabled = true; }

	/// <summary>Back to the start.</summary>
	public void ResetToBeginning()
	{
		mFactor = 0f;
		Sample(mFactor);
	}

	void Update()
	{
		mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		bool done = false;
		if (mFactor >= 1f - 1e-4f)
		{
			mFactor = 1f;
			done = true;
		}
		Sample(mFactor);
		if (done)
			enabled = false;
	}

	protected abstract void Sample(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		return tween;
	}

	protected void Run()
	{
		ResetToBeginning();
		enabled = true;
		if (duration <= 0f)
		{
			Sample(1f);
			enabled = false;
		}
	}
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color mValue = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : mValue; }
		set
		{
			mValue = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				w.color = value;
		}
	}

	protected override void Sample(float factor) { value = Color.Lerp(from, to, factor); }

	/// <summary>Tweens the object's colour from what it is now to `color` (at once when duration is 0).</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		tween.Run();
		return tween;
	}
}

/// <summary>Tweens the transform's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

/// <summary>Tweens the transform's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}
