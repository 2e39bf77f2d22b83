using System;

namespace NorneFen
{
	/// <summary>
	/// Marks a field or property whose changes a DataContainer publishes to its observers; the
	/// marked members make up DataManager.DataClass.dataNames.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public class DataObservable : Attribute
	{
	}
}
