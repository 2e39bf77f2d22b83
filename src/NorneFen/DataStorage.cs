/*
 * Base for a storage backend that reports its flags and saves and loads strings by key.
 */
using UnityEngine;

namespace NorneFen
{
	public abstract class DataStorage : MonoBehaviour
	{
		public abstract DataStorageFlags storageFlags { get; }
		public abstract void SaveString(string key, string value, DataAccessLevel accessLevel);
		public abstract string LoadString(string key);
	}
}
