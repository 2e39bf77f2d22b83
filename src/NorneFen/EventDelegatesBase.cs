using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// An ordered list of handlers. A handler is added once; handlers may add or remove handlers
	/// while the list is being invoked, and one removed before its turn is not called.
	/// </summary>
	public class EventDelegatesBase<TDelegate> where TDelegate : Delegate
	{
		protected List<TDelegate> mHandlers = new List<TDelegate>();

		public void Add(TDelegate handler)
		{
			if (handler != null && !mHandlers.Contains(handler))
				mHandlers.Add(handler);
		}

		public void Remove(TDelegate handler)
		{
			mHandlers.Remove(handler);
		}

		public void CopyFrom(EventDelegatesBase<TDelegate> other)
		{
			foreach (TDelegate handler in other.mHandlers)
				Add(handler);
		}

		protected IEnumerable<TDelegate> handlers
		{
			get {
				foreach (TDelegate handler in mHandlers.ToArray())
					if (mHandlers.Contains(handler))
						yield return handler;
			}
		}
	}
}
