/*
 * Lets a component prepare before serialization and parse keys that reflection does not match.
 */
using UnityEngine;

namespace NorneFen
{
	public interface ISerializableContainer
	{
		void PrepareSerialize(string tag);
		bool ParseCustomConfiguration(string key, string value, string tag);
	}
}
