// Stand-in for the Limei "Immob" ad SDK: calls are printed and recorded in ImmobManager.calls; no ad
// is ever loaded, so no ad is ready and no callback comes.
using System.Collections.Generic;
using UnityEngine;

public static class ImmobManager
{
	public static readonly List<string> calls = new List<string>();

	static void Record(string method, params object[] args) { HostCalls.Record(calls, "Immob", method, args); }

	public static void InitializeImmob(string adUnitId, string gameObjectName, object options, string viewName)
	{
		Record("InitializeImmob", adUnitId, gameObjectName, options, viewName);
	}

	public static void RequestImmobView(string viewName) { Record("RequestImmobView", viewName); }
	public static void ImmobAddAdViewOntoParentView(string viewName, float x, float y) { Record("ImmobAddAdViewOntoParentView", viewName, x, y); }
	public static void DisplayImmobView(string viewName) { Record("DisplayImmobView", viewName); }

	public static string ImmobGetUDID(string viewName)
	{
		Record("ImmobGetUDID", viewName);
		return "immob-stand-in-udid";
	}

	/// <summary>1 when an ad is loaded and ready; none ever is.</summary>
	public static int ImmobGetIsAdReady(string viewName)
	{
		Record("ImmobGetIsAdReady", viewName);
		return 0;
	}
}
