/*
 * Store product: id and consumable flag are read-only; title, price, description and purchased
 * state are settable.
 */
namespace NorneFen
{
	namespace Billing
	{
		public interface IProduct
		{
			string productId { get; }
			string productTitle { get; set; }
			string productPrice { get; set; }
			string productDesc { get; set; }
			bool isConsumable { get; }
			bool isPurchased { get; set; }
		}
	}
}
