// Stand-in for Unity IAP's codeless store listener and store extensions (UnityEngine.Purchasing); a plain store that
// answers unpaid: products have no receipt and a purchase fails. Only a test's own call to TestMarkPaid makes a
// product paid.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store. It initializes on the frame after it is first used; every product id asked for is in its
    /// catalog.
    /// </summary>
    public class CodelessIAPStoreListener
    {
        public static bool initializationComplete;

        public static CodelessIAPStoreListener Instance { get; }

        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public IExtensionProvider ExtensionProvider { get; }

        static CodelessIAPStoreListener()
        {
            Instance = new CodelessIAPStoreListener();
            Engine.Await(Task.CompletedTask, () =>
            {
                initializationComplete = true;
                Debug.Log("IAP store initialized");
            });
        }

        private CodelessIAPStoreListener()
        {
            ExtensionProvider = new Extensions(products);
        }

        public Product GetProduct(string productId)
        {
            if (!products.TryGetValue(productId, out Product product))
            {
                product = new Product(productId);
                products.Add(productId, product);
            }
            return product;
        }

        /// <summary>
        /// Buys a product; the answer comes on the next frame. Only a paid product (see TestMarkPaid) completes; any
        /// other is declined.
        /// </summary>
        public void InitiatePurchase(string productId, Action<Product> onPurchaseComplete,
            Action<Product, PurchaseFailureReason> onPurchaseFailed)
        {
            Product product = GetProduct(productId);
            Debug.Log("IAP purchase of " + productId + " asked");
            Engine.Await(Task.CompletedTask, () =>
            {
                if (!initializationComplete)
                {
                    failPurchase(product, PurchaseFailureReason.PurchasingUnavailable, onPurchaseFailed);
                }
                else if (!product.hasReceipt)
                {
                    failPurchase(product, PurchaseFailureReason.PaymentDeclined, onPurchaseFailed);
                }
                else
                {
                    Debug.Log("IAP purchase of " + productId + " completed");
                    onPurchaseComplete?.Invoke(product);
                }
            });
        }

        private static void failPurchase(Product product, PurchaseFailureReason reason,
            Action<Product, PurchaseFailureReason> onPurchaseFailed)
        {
            Debug.Log("IAP purchase of " + product.definition.id + " failed: " + reason);
            onPurchaseFailed?.Invoke(product, reason);
        }

        /// <summary>
        /// TEST-ONLY: a test's own call that makes the product paid until the given expiry: it gets a receipt, and
        /// its purchase completes. Game code must never call this.
        /// </summary>
        public static void TestMarkPaid(string productId, DateTime expires)
        {
            Product product = Instance.GetProduct(productId);
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Store", "StandInStore" },
                { "TransactionID", Guid.NewGuid().ToString("N") },
                { "ProductId", productId },
                { "ExpireDate", expires.ToUniversalTime() }
            });
            Debug.Log("IAP test marked " + productId + " paid until " + expires.ToUniversalTime().ToString("u"));
        }

        /// <summary>TEST-ONLY: takes back a test's TestMarkPaid, so the product is unpaid again.</summary>
        public static void TestMarkUnpaid(string productId)
        {
            Instance.GetProduct(productId).receipt = null;
        }

        private class Extensions : IExtensionProvider, IGooglePlayStoreExtensions
        {
            private readonly Dictionary<string, Product> products;

            public Extensions(Dictionary<string, Product> products)
            {
                this.products = products;
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public Dictionary<string, string> GetProductJSONDictionary()
            {
                var dictionary = new Dictionary<string, string>();
                foreach (Product product in products.Values)
                {
                    dictionary[product.definition.storeSpecificId] = JsonConvert.SerializeObject(
                        new Dictionary<string, string> { { "productId", product.definition.storeSpecificId } });
                }
                return dictionary;
            }
        }
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        Dictionary<string, string> GetProductJSONDictionary();
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        PaymentDeclined
    }
}
