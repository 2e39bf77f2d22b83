/*
 * Calls each handler in the inherited handlers collection in turn, passing the same argument to
 * every one.
 */
using System;

namespace NorneFen
{
	public class EventDelegates1<T> : EventDelegatesBase<Action<T>>
	{
		public void Invoke(T arg)
		{
			foreach (Action<T> handler in handlers)
				handler(arg);
		}
	}
}
