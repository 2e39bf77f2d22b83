/*
 * Encryption algorithm choice, None, BlowFish or AES; Max ends the range.
 */
namespace NorneFen
{
	namespace Util
	{
		public enum EncryptionType
		{
			None = 0,
			BlowFish,
			AES,
			Max
		}
	}
}
