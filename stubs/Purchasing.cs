// Stand-in for in-app billing (UnityEngine.Purchasing), not rebuilt. Products carry the localized
// price that the host put in the store's listing. Every purchase is refused as unpaid unless a
// test's own call has set pays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(StoreController controller);
        void ProcessPurchase(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class Product
    {
        public string id;
        public string localizedPriceString;
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance() => new ConfigurationBuilder();

        public void AddProduct(string id, ProductType type) => products.Add(new Product { id = id });
    }

    public static class UnityPurchasing
    {
        /// <summary>The store's prices by product id.</summary>
        public static Dictionary<string, string> listing = new Dictionary<string, string>();
        internal static bool pays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            builder.products.ForEach(p => p.localizedPriceString = listing[p.id]);
            listener.OnInitialized(new StoreController { listener = listener, products = builder.products });
        }
    }

    public class StoreController
    {
        internal IStoreListener listener;
        internal List<Product> products;

        public Product WithID(string id) => products.Find(p => p.id == id);

        public void InitiatePurchase(string productId)
        {
            if (UnityPurchasing.pays)
                listener.ProcessPurchase(WithID(productId));
            else
                listener.OnPurchaseFailed(WithID(productId), PurchaseFailureReason.PaymentDeclined);
        }
    }
}
