using UnityEngine;

namespace NorneFen
{
	public interface ISerializableContainer
	{
		/// <summary>
		/// Method name is spelled as it stands; implementations must keep that spelling.
		/// </summary>
		void PrepareSerialze(string tag);
		/// <summary>
		/// Returns true when the implementation handled this configuration entry.
		/// </summary>
		bool ParseCustomConfiguration(string configName, string configValue, string tag);
	}
}
