using System;
using System.Collections.Generic;

namespace NorneFen
{
	namespace Billing
	{
		/// <summary>
		/// Store front: keeps the products by id, hands purchases on to the store and, when the
		/// store reports a product paid, tells onProductPurchased, which grants it. In this game
		/// the store is the Android host's carrier billing (AlvaraHelper), whose paid callback
		/// calls OnProductPurchased.
		/// </summary>
		public class BillingManager : ManagerBase<BillingManager>
		{
			public EventDelegates1<IProduct> onProductPurchased = new EventDelegates1<IProduct>();

			private Dictionary<string, IProduct> mProducts = new Dictionary<string, IProduct>();
			private Dictionary<string, Action<IProduct>> mPurchaseCallbacks = new Dictionary<string, Action<IProduct>>();

			public void AddProduct(IProduct product)
			{
				mProducts[product.productId] = product;
			}

			/// <summary>
			/// Asks the store for the product; onPurchased, which may be null, is called with
			/// onProductPurchased once the store reports it paid.
			/// </summary>
			public void PurchaseProduct(string productId, Action<IProduct> onPurchased)
			{
				if (onPurchased != null)
					mPurchaseCallbacks[productId] = onPurchased;
				AlvaraHelper.buyProduct(productId);
			}

			/// <summary>
			/// The store's report that the product is paid.
			/// </summary>
			public void OnProductPurchased(string productId)
			{
				IProduct product = mProducts[productId];

				// Only a product that is not used up stays purchased.
				if (!product.isConsumable)
					product.isPurchased = true;
				onProductPurchased.Invoke(product);

				Action<IProduct> onPurchased;
				if (mPurchaseCallbacks.TryGetValue(productId, out onPurchased))
				{
					mPurchaseCallbacks.Remove(productId);
					onPurchased(product);
				}
			}
		}
	}
}
