// Stand-in for the billing store and its two client libraries, Plugin.InAppBilling and SaneInAppBillingHandler
// (with Xamarin.InAppBilling's types). One store behind both: a catalogue (store-catalogue.csv), no purchases;
// buying answers unpaid. Only a test's own call to BillingStore.GrantForTest makes a product owned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Device;

namespace Android.Device
{
    public static class BillingStore
    {
        public const int ResultUserCancelled = 1, ResultItemAlreadyOwned = 7;

        internal static readonly Dictionary<string, (string Price, string Currency)> Catalogue = Load();
        static readonly HashSet<string> granted = new();

        static Dictionary<string, (string, string)> Load()
        {
            using var reader = new StreamReader(typeof(BillingStore).Assembly.GetManifestResourceStream("store-catalogue.csv"));
            return reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(',')).ToDictionary(f => f[0], f => (f[1], f[2]));
        }

        /// <summary>For tests only: the current device's account owns the product until the next boot.</summary>
        public static void GrantForTest(string productId) => granted.Add(productId);

        internal static void Reset() => granted.Clear();
        internal static IEnumerable<string> Owned => granted.ToList();
        internal static bool Owns(string productId) => granted.Contains(productId);
    }
}

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseError { UserCancelled }

    public class InAppBillingPurchaseException(PurchaseError error) : Exception(error.ToString())
    {
        public PurchaseError PurchaseError { get; } = error;
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class CrossInAppBilling
    {
        public static CrossInAppBilling Current { get; } = new CrossInAppBilling();
        /// <summary>
        /// Always answers connected in this stub, unlike the plugin, which returns false when the
        /// billing service cannot be reached.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Where(BillingStore.Catalogue.ContainsKey).Select(id => new InAppBillingProduct
            {
                ProductId = id, LocalizedPrice = BillingStore.Catalogue[id].Price, CurrencyCode = BillingStore.Catalogue[id].Currency
            }).ToList());
    }
}

namespace Xamarin.InAppBilling
{
    public static class ItemType
    {
        public const string Product = "inapp";
    }

    public class Product
    {
        public string ProductId { get; set; }
    }

    public class Purchase
    {
        public string ProductId { get; set; }
    }
}

namespace SaneInAppBillingHandler
{
    using Xamarin.InAppBilling;

    public class InAppBillingException : Exception { }

    public class SaneInAppBillingHandler
    {
        public SaneInAppBillingHandler(Activity activity, string publicKey) { }

        public Task Connect() => Task.CompletedTask;
        public void Disconnect() { }
        public void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }

        public Task<IList<Purchase>> GetPurchases(string itemType) =>
            Task.FromResult<IList<Purchase>>(BillingStore.Owned.Select(id => new Purchase { ProductId = id }).ToList());

        public Task<IList<Product>> QueryInventory(IList<string> skus, string itemType) =>
            Task.FromResult<IList<Product>>(skus.Where(BillingStore.Catalogue.ContainsKey).Select(id => new Product { ProductId = id }).ToList());

        /// <summary>Unpaid: the purchase is never completed (user cancelled), or "already owned" for a granted product.</summary>
        public Task<int> BuyProduct(Product product) =>
            Task.FromResult(BillingStore.Owns(product.ProductId) ? BillingStore.ResultItemAlreadyOwned : BillingStore.ResultUserCancelled);
    }
}
