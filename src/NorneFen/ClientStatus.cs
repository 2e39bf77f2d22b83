/*
 * Client phases, login then info loading, each in progress, done or failed before Normal;
 * INetworkResponse invokes success or error delegates.
 */
namespace NorneFen
{
	namespace Network
	{
		public enum ClientStatus
		{
			None = 0,
		
			LoggingIn, // login in progress
			LoggedIn,
			LoginFailed,
			
			LoadingInfo, // loading info in progress
			LoadedInfo,
			LoadInfoFailed,
			
			Normal,
		
			Max
		}

		public interface INetworkResponse
		{
			void InvokeDelegates();
			void InvokeErrorDelegates(ErrorCode errorCode, string error);
		}

	}
}
