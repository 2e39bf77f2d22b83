// Stand-in for the NGUI library: EventDelegate, a method of a behaviour named in the inspector and
// called by name when the event fires.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Calls the method (no arguments) while its target lives; an exception is logged.</summary>
	public void Execute()
	{
		if (mTarget != null && !string.IsNullOrEmpty(mMethodName))
			Messages.Invoke(mTarget, mMethodName, null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null)
				d.Execute();
	}
}
