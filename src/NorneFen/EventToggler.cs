/*
 * Registers one handler for every show and hide event on the shared EventManagerBase<T> when
 * initialized, and removes them when destroyed. Every thrown event calls Toggle with true if the
 * event value appears in showEvents and with false otherwise, so a value listed in both arrays
 * shows the target.
 */
using UnityEngine;
using System;

namespace NorneFen
{
	/// <summary>
	/// Shows its target when one of showEvents is thrown and hides it on one of hideEvents.
	/// </summary>
	public class EventToggler<T> : Toggler
		where T : struct, IComparable, IConvertible, IFormattable
	{
		public T[] showEvents = new T[0];
		public T[] hideEvents = new T[0];

		protected override void OnInitialize()
		{
			base.OnInitialize();
			foreach (T eventType in showEvents)
				ManagerBase<EventManagerBase<T>>.instance.RegisterHandler(eventType, OnEvent);
			foreach (T eventType in hideEvents)
				ManagerBase<EventManagerBase<T>>.instance.RegisterHandler(eventType, OnEvent);
		}

		protected virtual void OnDestroy()
		{
			// Unity's bool test on the instance is false when the manager is null or already
			// destroyed, so unregistering is skipped in either case.
			if (!ManagerBase<EventManagerBase<T>>.instance)
				return;
			foreach (T eventType in showEvents)
				ManagerBase<EventManagerBase<T>>.instance.UnregisterHandler(eventType, OnEvent);
			foreach (T eventType in hideEvents)
				ManagerBase<EventManagerBase<T>>.instance.UnregisterHandler(eventType, OnEvent);
		}

		void OnEvent(T eventType, object arg)
		{
			Toggle(Array.IndexOf(showEvents, eventType) >= 0);
		}
	}
}
