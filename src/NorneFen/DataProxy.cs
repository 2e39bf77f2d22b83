using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Stands in for another object in a DataSerializer's component list: its own serializable
	/// members are filled from the target before they are written, and handed to the target after
	/// they are read.
	/// </summary>
	public abstract class DataProxy : MonoBehaviour
	{
		public abstract void SerializeToProxy();
		public abstract void SerializeFromProxy();
	}
}
