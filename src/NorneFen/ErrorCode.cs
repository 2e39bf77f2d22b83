/*
 * Network error codes grouped by hundreds: connection, response, missing record, then failures; OK
 * is zero.
 */
namespace NorneFen
{
	namespace Network
	{
		public enum ErrorCode //int
		{
			OK = 0,
			CONNECTION = 100,
			TIMEOUT = 101,
			NORESPONSE = 110,
			PARSING = 111,
			NORECORD = 200,
			FAILED = 900,
			CUSTOM = 910,
			UNKNOWN = 911,
			Max = 1000
		}
	}
}
