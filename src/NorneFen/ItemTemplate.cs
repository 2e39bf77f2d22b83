using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Definition of an item kind, a component under the item manager. It is a store product whose
	/// id is storeId; the title, price and description come from the store.
	/// </summary>
	public class ItemTemplate : DataContainer, Billing.IProduct
	{
		/// <summary>
		/// Stable id of the item: the save key of its count.
		/// </summary>
		public string guid = string.Empty;
		public string itemName = string.Empty;
		public string storeId = string.Empty;

		#region IProduct implementation
		public string productId { get { return storeId; } }
		public string productTitle { get; set; }
		public string productPrice { get; set; }
		public string productDesc { get; set; }
		/// <summary>
		/// Items are counted and used up.
		/// </summary>
		public bool isConsumable { get { return true; } }
		public bool isPurchased { get; set; }
		#endregion
	}
}
