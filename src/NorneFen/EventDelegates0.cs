/*
 * Calls each parameterless handler in the inherited handlers collection, one after another.
 */
using System;

namespace NorneFen
{
	public class EventDelegates0 : EventDelegatesBase<Action>
	{
		public void Invoke()
		{
			foreach (Action handler in handlers)
				handler();
		}
	}
}
