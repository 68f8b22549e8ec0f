// Stand-in for the Google Play billing service, with the names of the Xamarin.InAppBilling
// component. The store answers unpaid: it owns nothing and prices nothing, and every purchase
// flow ends with Result.Canceled. Only a test's own call to Store may own or price a product.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Price { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public delegate void OnConnectedDelegate();

	public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);

	/// <summary>For tests only: what the store owns and the prices it gives.</summary>
	public static class Store
	{
		internal static readonly HashSet<string> Owned = new HashSet<string>();
		internal static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
		public static void Own(string productId) { Owned.Add(productId); }
		public static void SetPrice(string productId, string price) { Prices[productId] = price; }
		public static void Reset() { Owned.Clear(); Prices.Clear(); }
	}

	public class InAppBillingServiceConnection
	{
		readonly Activity _activity;

		public InAppBillingServiceConnection(Activity activity, string publicKey) { _activity = activity; }

		public event OnConnectedDelegate OnConnected;
		public InAppBillingHandler BillingHandler { get; private set; }

		/// <summary>Connects from the UI queue, as the service binding does.</summary>
		public void Connect()
		{
			ActivityThread.Post(() =>
			{
				BillingHandler = new InAppBillingHandler(_activity);
				OnConnected?.Invoke();
			});
		}

		public void Disconnect() { }
	}

	public class InAppBillingHandler
	{
		const int PurchaseRequestCode = 1001;
		readonly Activity _activity;

		internal InAppBillingHandler(Activity activity) { _activity = activity; }

		public event OnProductPurchasedDelegate OnProductPurchased;

		public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
		{
			IList<Product> products = skuList.Where(Store.Prices.ContainsKey).Select(id => new Product { ProductId = id, Price = Store.Prices[id] }).ToList();
			return Task.FromResult(products);
		}

		public IList<Purchase> GetPurchases(string itemType)
		{
			return Store.Owned.Select(id => new Purchase { ProductId = id }).ToList();
		}

		/// <summary>Starts the store's purchase flow; its result comes back to the activity.</summary>
		public void BuyProduct(string sku, string itemType, string payload)
		{
			ActivityThread.Print("billing: purchase of " + sku + " canceled");
			ActivityThread.Post(() => _activity.DispatchActivityResult(PurchaseRequestCode, Result.Canceled, null));
		}

		public bool HandleActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
		{
			if (requestCode != PurchaseRequestCode)
				return false;
			if (resultCode == Result.Ok)
				OnProductPurchased?.Invoke(0, null, null, null);
			return true;
		}
	}
}
