/*
 * Keeps one EventDelegates2 list for each event value, creating it when the first handler
 * registers for that value and never removing it. ThrowEvent passes the event value and the
 * argument to every handler in that value's list. Unregistering or throwing a value that has no
 * list does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Event bus: handlers registered for an event type are called with its argument when it is
	/// thrown.
	/// </summary>
	public class EventManagerBase<T> : ManagerBase<EventManagerBase<T>>
		where T : struct, IComparable, IConvertible, IFormattable
	{
		/// <summary>
		/// Keyed by event value; a list that has been emptied by UnregisterHandler stays in the
		/// dictionary.
		/// </summary>
		protected Dictionary<T, EventDelegates2<T, object>> mHandlers = new Dictionary<T, EventDelegates2<T, object>>();

		public void RegisterHandler(T eventType, Action<T, object> handler)
		{
			EventDelegates2<T, object> handlers;
			if (!mHandlers.TryGetValue(eventType, out handlers))
				mHandlers.Add(eventType, handlers = new EventDelegates2<T, object>());
			handlers.Add(handler);
		}

		public void UnregisterHandler(T eventType, Action<T, object> handler)
		{
			EventDelegates2<T, object> handlers;
			if (mHandlers.TryGetValue(eventType, out handlers))
				handlers.Remove(handler);
		}

		public void ThrowEvent(T eventType, object arg)
		{
			EventDelegates2<T, object> handlers;
			if (mHandlers.TryGetValue(eventType, out handlers))
				handlers.Invoke(eventType, arg);
		}
	}
}
