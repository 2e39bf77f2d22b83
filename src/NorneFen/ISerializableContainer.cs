using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Lets a component prepare before being saved and handle keys the reflection walk does not
	/// match.
	/// </summary>
	public interface ISerializableContainer
	{
		void PrepareSerialze(string tag);
		bool ParseCustomConfiguration(string key, string value, string tag);
	}
}
