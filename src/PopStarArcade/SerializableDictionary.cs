using System;
using System.Collections.Generic;

namespace PopStarArcade
{
	/// <summary>
	/// A dictionary that may stand as a serialized field of a component.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
