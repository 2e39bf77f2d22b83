/*
 * Scrolls the texture offset of a renderer's material across a set range on each axis. Awake works
 * out how long one pass takes, OnEnable calls Play to put the offset at the start edge, and Update
 * moves it every frame, either from the global clock or by speed times frame time. When the offset
 * reaches a range edge it stops if loop is off, or waits loopDelay and then starts again.
 */
using UnityEngine;

namespace NorneFen.FX
{
	public class UvAnimation : MonoBehaviour
	{
		public float scrollSpeedX = 1.0f;
		public float scrollSpeedY = 0.0f;
		public Vector2 scrollRangeX = new Vector2(0.0f, 1.0f);
		public Vector2 scrollRangeY = new Vector2(0.0f, 1.0f);

		public bool useGlobalTime = true;

		public bool loop = true;
		public float loopDelay = 0.0f;
		public bool autoDestruct;

		protected Renderer mRenderer;
		protected Material mMaterial;
		protected float mDelayLeftTime;
		protected float mDurationX;
		protected float mDurationY;
		protected float mDuration;
		
		private bool mActivated;
		public bool activated { get { return mActivated; } }

		protected virtual void Awake()
		{
			mRenderer = renderer;
			mMaterial = mRenderer ? mRenderer.material : null;
			
			if (mMaterial == null || mMaterial.mainTexture == null)
			{
				mActivated	= false;
				return;
			}

			// One pass takes the range length over the speed, e.g. range 0 to 1 at speed 0.5 gives
			// 2 seconds; a zero speed gives 0.
			mDurationX	= scrollSpeedX == 0.0f ? 0.0f : Mathf.Abs((scrollRangeX.x - scrollRangeX.y) / scrollSpeedX);
			mDurationY	= scrollSpeedY == 0.0f ? 0.0f : Mathf.Abs((scrollRangeY.x - scrollRangeY.y) / scrollSpeedY);
			
			// The cycle is the slower axis plus the delay, e.g. 2 and 0 with loopDelay 1 gives 3.
			mDuration = Mathf.Max(mDurationX, mDurationY) + loopDelay;
		}

		protected virtual void OnEnable()
		{
			Play();
		}

		public void Play()
		{
			if (mMaterial == null || mMaterial.mainTexture == null)
			{
				mActivated	= false;
				return;
			}

			mActivated = true;

			// A positive or zero speed starts at the range's first value, a negative one at its
			// second.
			mMaterial.mainTextureOffset = new Vector2(scrollSpeedX >= 0.0f ? scrollRangeX.x : scrollRangeX.y, scrollSpeedY >= 0.0f ? scrollRangeY.x : scrollRangeY.y);
		}

		private void Update()
		{
			if (!mActivated)
				return;

			float elapsedTime = Time.deltaTime;

			Vector2 uvOffset = mMaterial.mainTextureOffset;

			// While a loop delay runs the offset stays put; once the delay runs out the offset
			// jumps back to the start edge.
			if (mDelayLeftTime > 0.0f)
			{
				mDelayLeftTime -= elapsedTime;
				if (mDelayLeftTime > 0.0f)
					return;

				uvOffset.x = scrollSpeedX >= 0.0f ? scrollRangeX.x : scrollRangeX.y;
				uvOffset.y = scrollSpeedY >= 0.0f ? scrollRangeY.x : scrollRangeY.y;
			}
			
			
			if (useGlobalTime && loop)
			{
				// Phase within the cycle, e.g. cycle 3 and Time.time 7.5 give 1.5, which is 0.75
				// of a 2-second X pass; during the delay part the ratio clamps to 1 and the offset
				// holds at the end.
				float currentTime	= Time.time % mDuration;
				
				if (scrollSpeedX > 0.0f)
					uvOffset.x	= Mathf.Lerp(scrollRangeX.x, scrollRangeX.y, Mathf.Clamp01(currentTime / mDurationX));
				else if (scrollSpeedX < 0.0f)
					uvOffset.x	= Mathf.Lerp(scrollRangeX.x, scrollRangeX.y, 1.0f - Mathf.Clamp01(currentTime / mDurationX));
				
				if (scrollSpeedY > 0.0f)
					uvOffset.y	= Mathf.Lerp(scrollRangeY.x, scrollRangeY.y, Mathf.Clamp01(currentTime / mDurationY));
				else if (scrollSpeedY < 0.0f)
					uvOffset.y	= Mathf.Lerp(scrollRangeY.x, scrollRangeY.y, 1.0f - Mathf.Clamp01(currentTime / mDurationY));
			}
			else
			{
				uvOffset.x	+= scrollSpeedX * Time.deltaTime;
				uvOffset.y	+= scrollSpeedY * Time.deltaTime;
			}

			bool loopEnded	= false;

			if (uvOffset.x < scrollRangeX.x)
			{
				uvOffset.x	= scrollRangeX.x;
				loopEnded	= true;
			}
			else if (uvOffset.x > scrollRangeX.y)
			{
				uvOffset.x	= scrollRangeX.y;
				loopEnded	= true;
			}

			if (uvOffset.y < scrollRangeY.x)
			{
				uvOffset.y	= scrollRangeY.x;
				loopEnded	= true;
			}
			else if (uvOffset.y > scrollRangeY.y)
			{
				uvOffset.y	= scrollRangeY.y;
				loopEnded	= true;
			}

			if (loopEnded)
			{
				if (!loop)
					mActivated = false;
				else
					// Kept above zero, so even with no delay the next frame starts the range again.
					mDelayLeftTime = Mathf.Max(loopDelay, float.Epsilon);
			}

			mMaterial.mainTextureOffset = uvOffset;
		}
	}
}
