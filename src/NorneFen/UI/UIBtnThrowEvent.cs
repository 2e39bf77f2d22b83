using UnityEngine;
using System;

namespace NorneFen.UI
{
	/// <summary>
	/// Button that throws its event through the event manager when clicked. Unity cannot add a
	/// generic component, so each event enum gets a plain subclass.
	/// </summary>
	public class UIBtnThrowEvent<T> : MonoBehaviour where T : struct, IComparable, IConvertible, IFormattable
	{
		public T eventType;

		void OnClick()
		{
			ManagerBase<EventManagerBase<T>>.instance.ThrowEvent(eventType, null);
		}
	}
}
