using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Entrance and exit of a UI object. Enabling it shows the object: it waits showTime at zero
	/// scale, then grows to its own scale over showDuration. Hide shrinks it from its present
	/// scale to zero over hideDuration and then deactivates the object, except on a dialog being
	/// closed, which destroys itself after the hide. A disabled one leaves the object as it is.
	/// </summary>
	public class iTweenDebut : MonoBehaviour
	{
		public float showTime = 0f;
		public float showDuration = 0.3f;
		public float hideDuration = 0.3f;

		private Vector3 mScale;
		private Vector3 mHideScale;
		private float mStartTime;
		private bool mShowing;
		private bool mHiding;

		public bool showing { get { return mShowing; } }
		public bool hiding { get { return mHiding; } }

		void Awake()
		{
			mScale = transform.localScale;
		}

		void OnEnable()
		{
			Show();
		}

		public void Show()
		{
			mStartTime = Time.time;
			mShowing = true;
			mHiding = false;
			transform.localScale = Vector3.zero;
		}

		public void Hide()
		{
			mStartTime = Time.time;
			mHideScale = transform.localScale;
			mShowing = false;
			mHiding = true;
		}

		void Update()
		{
			if (mShowing)
			{
				float t = Progress(mStartTime + showTime, showDuration);
				transform.localScale = mScale * t;
				if (t >= 1f)
					mShowing = false;
			}
			else if (mHiding)
			{
				float t = Progress(mStartTime, hideDuration);
				transform.localScale = mHideScale * (1f - t);
				if (t >= 1f)
				{
					mHiding = false;
					UIDialogBase dialog = GetComponent<UIDialogBase>();
					if (!(dialog && dialog.closeCalled))
					{
						// Put back at its own scale, so it shows whole when activated with this
						// component disabled.
						transform.localScale = mScale;
						gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// 0 until start, then up to 1 over duration (at once for no duration).
		/// </summary>
		float Progress(float start, float duration)
		{
			if (Time.time < start)
				return 0f;
			return duration > 0f ? Mathf.Clamp01((Time.time - start) / duration) : 1f;
		}
	}
}
