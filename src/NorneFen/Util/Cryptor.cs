namespace NorneFen.Util
{
	/// <summary>
	/// Encrypts stored values. Only EncryptionType.None, which leaves the text as it is, is
	/// written anywhere.
	/// </summary>
	public static class Cryptor
	{
		public static string Encrypt(EncryptionType type, string plain, string key)
		{
			return plain;
		}

		public static string Decrypt(EncryptionType type, string data, string key)
		{
			return data;
		}
	}
}
