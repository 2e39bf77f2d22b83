/*
 * Billing states from initializing through the purchase outcome; Max equals the count of states
 * before it.
 */
namespace NorneFen
{
	namespace Billing
	{
		public enum Status
		{
			None = 0,
			Initializing,
			InitializationFailed,
			Waiting,
			Purchasing,
			Purchased,
			PurchaseFailed,
			Max
		}
	}
}
