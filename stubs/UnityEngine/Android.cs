// Stand-in for the Unity engine (UnityEngine): the Android bridge (AndroidJavaObject,
// AndroidJavaClass) to a host activity that prints and records each call; the host's messages to
// the game (AndroidHost: UnitySendMessage to an object by name, delivered at the next frame); and
// the namespace UnityEngine.SocialPlatforms, which the code names in a using and which needs one
// type to exist.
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
		/// not pay: PurchaseCallBack("0") to the AlvaraHelper object, at the next frame. No call ever reports a payment.</summary>
		public void Call(string methodName, params object[] args)
		{
			if (!mActivity)
				throw new InvalidOperationException("AndroidJavaObject " + mClassName + " has no method " + methodName);
			HostCalls.Record(calls, "Android", methodName, args);
			if (methodName == "handlePurchase")
				AndroidHost.Send("AlvaraHelper", "PurchaseCallBack", "0");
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

	/// <summary>
	/// The Android host's side: its messages to the game (UnitySendMessage), each addressed to an
	/// object by name and delivered at the start of the next frame, as the player delivers them.
	/// </summary>
	public static class AndroidHost
	{
		static readonly List<string[]> sQueue = new List<string[]>();

		/// <summary>What the host sends when the game starts: the sales channel and the offer-wall
		/// status ("1-wall,wall,..." on, "0" off).</summary>
		public static void Launch(string channel, string offerWallStatus)
		{
			Send("AlvaraHelper", "TD_StareWithChannel", channel);
			Send("AlvaraOffterWallManager", "getOffterWallStatus", offerWallStatus);
		}

		/// <summary>The objects the host and its SDKs address.</summary>
		static readonly string[] sHostObjects = { "AlvaraHelper", "AlvaraOffterWallManager", "LimeiManagerUnity", "DMOfferWallManagerUnity", "DianRuManagerUnity", "YouMiManagerUnity" };

		/// <summary>A message as the host or one of its SDKs sends it, to one of their own objects. The host
		/// reports a purchase only as its own answer to handlePurchase, and that answer is never paid.</summary>
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			if (methodName == "PurchaseCallBack")
				Debug.Log("Android: the host reports a purchase only as its answer to handlePurchase");
			else if (Array.IndexOf(sHostObjects, objectName) < 0)
				Debug.Log("Android: the host sends no message to " + objectName);
			else
				Send(objectName, methodName, message);
		}

		internal static void Send(string objectName, string methodName, string message)
		{
			sQueue.Add(new[] { objectName, methodName, message });
		}

		internal static void Reset() { sQueue.Clear(); }

		internal static void Deliver()
		{
			string[][] messages = sQueue.ToArray();
			sQueue.Clear();
			foreach (string[] m in messages)
			{
				Debug.Log("Android -> " + m[0] + "." + m[1] + "(" + m[2] + ")");
				GameObject go = GameObject.Find(m[0]);
				if (go == null)
					Debug.Log("SendMessage: object " + m[0] + " not found!");
				else
					go.SendMessage(m[1], m[2]);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Only here so the namespace exists; nothing uses it.</summary>
	public interface ISocialPlatform
	{
	}
}
