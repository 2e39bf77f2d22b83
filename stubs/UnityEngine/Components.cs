// Stand-in for the Unity engine (UnityEngine): cameras, particle systems and audio sources. They
// keep their state over simulated time and draw or play nothing.
namespace UnityEngine
{
	/// <summary>An orthographic camera: points map linearly between world, viewport and screen.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;

		/// <summary>
		/// In this stub the default is the whole screen's width over its height, whatever rect is;
		/// Unity uses the camera's own pixel rectangle, so a camera with rect (0, 0, 0.5, 1) on a
		/// 1000 by 500 screen has aspect 1 there but 2 here.
		/// </summary>
		public float aspect { get { return mAspect > 0f ? mAspect : (float)Screen.width / Screen.height; } set { mAspect = value; } }
		float mAspect;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (go.GetComponent<Camera>() is Camera c && c.enabled)
						return c;
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			// In this stub the point is scaled to the whole screen and rect is ignored, unlike
			// Unity, which maps it into the camera's pixel rectangle.
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	/// <summary>Plays for its duration (for ever when looping); its particles live startLifetime longer.</summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop;
		public float duration = 1f;
		public float startLifetime = 1f;
		public float startSize = 1f;
		public float startSpeed = 1f;
		public float gravityModifier;
		bool mPlaying;
		float mStart = float.NegativeInfinity, mStop = float.NegativeInfinity;

		public bool isPlaying { get { return mPlaying && (loop || Time.time < mStart + duration); } }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.mPlaying = true;
				ps.mStart = Time.time;
			}
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.mPlaying)
				{
					ps.mStop = ps.loop ? Time.time : Mathf.Min(Time.time, ps.mStart + ps.duration);
					ps.mPlaying = false;
				}
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				ps.mStop = float.NegativeInfinity;
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				float end = ps.mPlaying ? (ps.loop ? float.PositiveInfinity : ps.mStart + ps.duration) : ps.mStop;
				if (Time.time < end + ps.startLifetime)
					return true;
			}
			return false;
		}
	}

	/// <summary>Plays its clip for the clip's length (for ever when looping); nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		float mStart = float.NegativeInfinity;
		bool mPlaying;

		public bool isPlaying { get { return mPlaying && (loop || (clip != null && Time.time < mStart + clip.length)); } }
		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { mPlaying = true; mStart = Time.time + delay; }
		public void Stop() { mPlaying = false; }
	}
}
