using System;

namespace NorneFen.GDK
{
	/// <summary>
	/// Range of the option values an item template gives its new instances; each kind of item
	/// defines its own.
	/// </summary>
	[Serializable]
	public abstract class ValueRangeBase
	{
	}
}
