using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Xamarin.InAppBilling;

namespace com.brilavan.utils
{
	/// <summary>
	/// Connects to the store and keeps what it says of the app's products. The action given to the
	/// constructor runs once purchases and prices are known, and again after a purchase.
	/// </summary>
	public class InAppHelper
	{
		const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		// Shared by all helpers, so a purchase made in one screen is seen by the others.
		static readonly HashSet<string> _purchased = new HashSet<string>();

		readonly Action _connectionFinished;
		readonly InAppBillingServiceConnection _serviceConnection;
		IList<Product> _products = new List<Product>();

		public InAppHelper(Action connectionFinished, Activity activity)
		{
			_connectionFinished = connectionFinished;
			_serviceConnection = new InAppBillingServiceConnection(activity, PublicKey);
			_serviceConnection.OnConnected += async () =>
			{
				_serviceConnection.BillingHandler.OnProductPurchased += (response, purchase, purchaseData, purchaseSignature) =>
				{
					_purchased.Add(purchase.ProductId);
					_connectionFinished();
				};
				_products = await _serviceConnection.BillingHandler.QueryInventoryAsync(
					new List<string> { com.brilavan.nuclearplants.SettingsActivity.InAppPurchaseAdFreeProductId }, ItemType.Product);
				foreach (var purchase in _serviceConnection.BillingHandler.GetPurchases(ItemType.Product))
				{
					_purchased.Add(purchase.ProductId);
				}
				_connectionFinished();
			};
			_serviceConnection.Connect();
		}

		public bool IsItemPurchased(string productId)
		{
			return _purchased.Contains(productId);
		}

		/// <summary>
		/// The store's price for the product, or empty when it gives none.
		/// </summary>
		public string GetProductPrice(string productId)
		{
			var product = _products.FirstOrDefault(p => p.ProductId == productId);
			return product == null ? string.Empty : product.Price;
		}

		public void BuyProduct(string productId)
		{
			_serviceConnection.BillingHandler.BuyProduct(productId, ItemType.Product, string.Empty);
		}

		public void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			_serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
		}

		public void Disconnect()
		{
			_serviceConnection.Disconnect();
		}
	}
}
