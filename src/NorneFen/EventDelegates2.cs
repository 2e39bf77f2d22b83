/*
 * Calls each two-argument handler in turn; an exception thrown by one handler stops the handlers
 * after it.
 */
using System;

namespace NorneFen
{
	public class EventDelegates2<T1, T2> : EventDelegatesBase<Action<T1, T2>>
	{
		public void Invoke(T1 arg1, T2 arg2)
		{
			foreach (Action<T1, T2> handler in handlers)
				handler(arg1, arg2);
		}
	}
}
