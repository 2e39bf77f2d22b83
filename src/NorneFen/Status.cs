/*
 * SNS states from initialization through login, logout or failure, then info loading.
 */
namespace NorneFen
{
	namespace SNS
	{
		public enum Status
		{
			None = 0,
			Initializing,
			Initialized,
			LoggingIn,
			LoggedIn,
			LogOut,
			LoginFailed,
			LoadingInfo,
			LoadedInfo,
			Max
		}
	}
}
