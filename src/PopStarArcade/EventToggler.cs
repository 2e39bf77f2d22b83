using UnityEngine;
using NorneFen;

namespace PopStarArcade
{
	/// <summary>
	/// Event type toggler.
	/// </summary>
	[AddComponentMenu("PopStarArcade/Event Toggler")]
	public class EventToggler : EventToggler<EventType>
	{
	}
}
