// Stand-in for the iTween library: each call adds an iTween component that moves, scales or punches
// its object's transform over simulated time (keys "position", "scale", "time", "islocal",
// "easetype") and destroys itself when done. A newer tween of the same kind on an object replaces
// the older one, unless both were asked with the same arguments: then the older one goes on.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutQuart, easeOutExpo, easeInOutExpo, easeOutCirc, linear, easeOutBounce, easeInBack
	}

	enum Kind { None, Move, Scale, Punch }

	Kind mKind;
	string mType = string.Empty;
	Hashtable mArgs;
	bool mLocal, mFrom, mBegun, mStopped;
	Vector3 mStart, mEnd, mAmount;
	float mTime = 1f, mElapsed;
	EaseType mEase = EaseType.easeOutExpo;

	#region calls

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		if (args.Length % 2 != 0)
			Debug.LogError("iTween.Hash: an odd number of arguments");
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Move, "moveto", args);
		if (t == null)
			return;
		t.mEnd = Get(args, "position", target.transform.position);
		t.mLocal = Get(args, "islocal", false);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		iTween t = Launch(target, Kind.Scale, "scaleto", Hash("scale", scale, "time", time));
		if (t != null)
			t.mEnd = scale;
	}

	/// <summary>Jumps to the given scale now and tweens back to the present one.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Scale, "scalefrom", args);
		if (t == null)
			return;
		t.mEnd = target.transform.localScale;
		t.mStart = Get(args, "scale", t.mEnd);
		t.mFrom = true;
		target.transform.localScale = t.mStart;
	}

	/// <summary>Shakes the local scale by up to amount and settles back where it was.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		iTween t = Launch(target, Kind.Punch, "punchscale", Hash("amount", amount, "time", time));
		if (t != null)
			t.mAmount = amount;
	}

	public static void Stop(GameObject target) { Stop(target, string.Empty); }

	/// <summary>Stops the object's tweens whose kind starts with type ("move", "scale", "punch").</summary>
	public static void Stop(GameObject target, string type)
	{
		if (target == null)
			return;
		foreach (iTween t in target.GetComponents<iTween>())
			if (!t.mStopped && t.mType.StartsWith(type ?? string.Empty, StringComparison.OrdinalIgnoreCase))
				t.Halt();
	}

	/// <summary>The new tween, or null when a running one of that kind was asked the same.</summary>
	static iTween Launch(GameObject target, Kind kind, string type, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.mKind == kind && !old.mStopped)
			{
				if (old.mType == type && Same(old.mArgs, args))
					return null;
				old.Halt();
			}
		iTween t = target.AddComponent<iTween>();
		t.mKind = kind;
		t.mType = type;
		t.mArgs = args;
		t.mTime = Mathf.Max(0f, Get(args, "time", 1f));
		object ease = Find(args, "easetype");
		EaseType e;
		if (ease is EaseType et)
			t.mEase = et;
		else if (ease != null && Enum.TryParse(ease.ToString(), true, out e))
			t.mEase = e;
		return t;
	}

	static bool Same(Hashtable a, Hashtable b)
	{
		if (a == null || a.Count != b.Count)
			return false;
		foreach (DictionaryEntry entry in a)
			if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key]))
				return false;
		return true;
	}

	static object Find(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args)
			if (string.Equals(entry.Key as string, key, StringComparison.OrdinalIgnoreCase))
				return entry.Value;
		return null;
	}

	static T Get<T>(Hashtable args, string key, T fallback)
	{
		object v = Find(args, key);
		if (v is T value)
			return value;
		if (v != null && typeof(T) == typeof(float))
			return (T)(object)Convert.ToSingle(v);
		return fallback;
	}

	#endregion

	#region running

	void Halt()
	{
		mStopped = true;
		Destroy(this);
	}

	Vector3 current
	{
		get { return mKind == Kind.Move ? (mLocal ? transform.localPosition : transform.position) : transform.localScale; }
		set
		{
			if (mKind != Kind.Move)
				transform.localScale = value;
			else if (mLocal)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	void Update()
	{
		if (mStopped)
			return;
		if (mKind == Kind.None)
		{
			// A copy made by Instantiate carries no tween.
			Halt();
			return;
		}
		mElapsed += Time.deltaTime;
		if (!mBegun)
		{
			mBegun = true;
			if (!mFrom)
				mStart = current;
		}
		float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		if (t > 1f - 1e-4f)
			t = 1f;
		if (mKind == Kind.Punch)
			current = mStart + mAmount * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
		else
			current = mStart + (mEnd - mStart) * Ease(mEase, t);
		if (t >= 1f)
			Halt();
	}

	#endregion

	#region easing

	static float BounceOut(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d)
			return n * t * t;
		if (t < 2f / d)
			return n * (t -= 1.5f / d) * t + 0.75f;
		if (t < 2.5f / d)
			return n * (t -= 2.25f / d) * t + 0.9375f;
		return n * (t -= 2.625f / d) * t + 0.984375f;
	}

	static float Back(float t)
	{
		const float c1 = 1.70158f, c3 = c1 + 1f;
		return c3 * t * t * t - c1 * t * t;
	}

	/// <summary>Progress (0 at the start, 1 at the end) of an ease at time t in 0..1.</summary>
	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				return t <= 0f || t >= 1f ? t : (t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeOutBounce: return BounceOut(t);
			case EaseType.easeInBack: return Back(t);
			default:
				// easeOutQuart.
				return 1f - Mathf.Pow(1f - t, 4f);
		}
	}

	#endregion
}
