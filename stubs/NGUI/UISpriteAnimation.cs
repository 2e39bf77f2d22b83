// Stand-in for the NGUI library: UISpriteAnimation, which plays a sequence of sprite names on the
// UISprite of its object at framesPerSecond. Enabling it starts the sequence from its first frame.
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	/// <summary>The sprite names in order (NGUI lists the atlas sprites under a prefix; the stand-in has no atlas).</summary>
	public string[] frames = new string[0];
	public int framesPerSecond = 30;
	public bool loop = true;

	int mIndex;
	float mDelta;
	bool mActive;

	/// <summary>True from enabling until the last frame has shown (never, when looping).</summary>
	public bool isPlaying { get { return mActive && isActiveAndEnabled; } }

	void OnEnable()
	{
		mIndex = 0;
		mDelta = 0f;
		mActive = frames.Length > 0;
		Show();
	}

	void Update()
	{
		if (!mActive || framesPerSecond <= 0)
			return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mActive && mDelta >= rate - 1e-5f)
		{
			mDelta -= rate;
			if (++mIndex < frames.Length)
				continue;
			if (loop)
				mIndex = 0;
			else
			{
				mIndex = frames.Length - 1;
				mActive = false;
			}
		}
		Show();
	}

	void Show()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && frames.Length > 0)
			sprite.spriteName = frames[mIndex];
	}
}
