// Stand-in for the NGUI library: the UITweener family. A tween moves its value from `from` to `to`
// over `duration` simulated seconds (after `delay`), in Update, and switches itself off at the end
// unless it loops.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;

	float mFactor;
	int mDirection = 1;
	bool mStarted, mStepped;
	float mStartTime;
	int mBegunFrame = -1;

	/// <summary>How far along the tween is, 0 (from) to 1 (to).</summary>
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); Sample(mFactor); } }

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction; the delay counts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = mStepped = false;
		mFactor = mDirection > 0 ? 0f : 1f;
		Sample(mFactor);
	}

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime - 1e-4f)
			return;
		mStepped = true;
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool done = false;
		if (style == Style.Loop)
			mFactor = Mathf.Repeat(mFactor, 1f);
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 2f - mFactor;
				mDirection = -1;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = 1;
			}
		}
		else if (mDirection > 0 ? mFactor >= 1f - 1e-4f : mFactor <= 1e-4f)
		{
			mFactor = mDirection > 0 ? 1f : 0f;
			done = true;
		}
		Sample(mFactor);
		if (done)
			enabled = false;
	}

	/// <summary>A tween begun and switched off in the same frame, before its first step, ends at once.</summary>
	void OnDisable()
	{
		if (mBegunFrame == Time.frameCount && !mStepped)
			Sample(mDirection > 0 ? 1f : 0f);
	}

	protected abstract void Sample(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.mDirection = 1;
		tween.duration = duration;
		return tween;
	}

	protected void Run()
	{
		ResetToBeginning();
		mBegunFrame = Time.frameCount;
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

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void Sample(float factor) { value = Vector3.Lerp(from, to, factor); }
}

/// <summary>Tweens the transform's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void Sample(float factor) { value = Vector3.Lerp(from, to, factor); }
}
