// Stand-in for Unity IAP's subscription receipt reading (UnityEngine.Purchasing: SubscriptionManager,
// SubscriptionInfo, Result, StoreSubscriptionInfoNotSupportedException); reads the expiry from the product's receipt.
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum Result
    {
        True,
        False,
        Unsupported
    }

    public class StoreSubscriptionInfoNotSupportedException : Exception
    {
        public StoreSubscriptionInfoNotSupportedException(string message) : base(message)
        {
        }
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        /// <summary>
        /// The intro price JSON is taken as the real one takes it; no stand-in receipt has intro pricing.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        /// <summary>
        /// Throws StoreSubscriptionInfoNotSupportedException when the receipt carries no subscription expiry.
        /// </summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            JToken expireDate = product.hasReceipt ? JObject.Parse(product.receipt)["ExpireDate"] : null;
            if (expireDate == null)
            {
                throw new StoreSubscriptionInfoNotSupportedException("No subscription info in the receipt of " + product.definition.id);
            }
            return new SubscriptionInfo(expireDate.Value<DateTime>().ToUniversalTime());
        }
    }

    public class SubscriptionInfo
    {
        private readonly DateTime expireDate;

        internal SubscriptionInfo(DateTime expireDate)
        {
            this.expireDate = expireDate;
        }

        public DateTime getExpireDate()
        {
            return expireDate;
        }

        public Result isSubscribed()
        {
            return expireDate > DateTime.UtcNow ? Result.True : Result.False;
        }
    }
}
