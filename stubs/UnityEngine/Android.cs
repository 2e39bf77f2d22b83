// Stand-in for the Unity engine (UnityEngine): the Android bridge (AndroidJavaObject,
// AndroidJavaClass) to a host activity that prints and records each call; and the namespace
// UnityEngine.SocialPlatforms, which the code names in a using and which needs one type to exist.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		/// <summary>Every call on the host activity, as printed: "Android: handlePurchase(id)".</summary>
		public static readonly List<string> calls = new List<string>();

		internal const string ActivityClass = "com.unity3d.player.UnityPlayer";

		readonly string mClassName;
		readonly bool mActivity;

		internal AndroidJavaObject(string className, bool activity)
		{
			mClassName = className;
			mActivity = activity;
		}

		/// <summary>A call on the host activity. handlePurchase answers as the host does when the player does
		/// not pay: PurchaseCallBack("0") to the AlvaraHelper object. No call ever reports a payment.</summary>
		public void Call(string methodName, params object[] args)
		{
			if (!mActivity)
				throw new InvalidOperationException("AndroidJavaObject " + mClassName + " has no method " + methodName);
			HostCalls.Record(calls, "Android", methodName, args);
			if (methodName == "handlePurchase")
			{
				GameObject helper = GameObject.Find("AlvaraHelper");
				if (helper != null)
					helper.SendMessage("PurchaseCallBack", "0", SendMessageOptions.DontRequireReceiver);
				else
					Debug.Log("Android: no AlvaraHelper object to answer handlePurchase");
			}
		}

		/// <summary>UnityPlayer.currentActivity is the host activity; there are no other fields.</summary>
		public T GetStatic<T>(string fieldName)
		{
			if (mClassName == ActivityClass && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("android.app.Activity", true);
			throw new InvalidOperationException("java.lang.NoSuchFieldError: " + mClassName + "." + fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Only here so the namespace exists; nothing uses it.</summary>
	public interface ISocialPlatform
	{
	}
}
