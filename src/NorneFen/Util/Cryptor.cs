using UnityEngine;

namespace NorneFen.Util
{
	/// <summary>
	/// Encrypts stored values. Only EncryptionType.None, which leaves the text as it is, is
	/// written anywhere; other types are not supported and leave the text as it is too.
	/// </summary>
	public static class Cryptor
	{
		public static string Encrypt(EncryptionType type, string plain, string key)
		{
			if (type != EncryptionType.None)
				Debug.LogWarning("Cryptor.Encrypt() warning : " + type + " is not supported !!!");
			return plain;
		}

		public static string Decrypt(EncryptionType type, string data, string key)
		{
			if (type != EncryptionType.None)
				Debug.LogWarning("Cryptor.Decrypt() warning : " + type + " is not supported !!!");
			return data;
		}
	}
}
