/*
 * Reads subscription state from Unity IAP's codeless store listener. Init returns a task that a
 * coroutine on the shared AsyncProcessor completes once the listener reports initialization.
 * GetSubscriptionExpireDate builds subscription info from the product receipt and Google Play
 * product JSON, returning the expiry or a 1990 placeholder when the player is not subscribed.
 * IsAlreadySubscribed works differently: it compares the expiry cached on PlayerInfo with the
 * current UTC time, but only when GameManager enables subscriptions.
 */
using DCCommons.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DealOrNoDeal.Networking.Rest.Service
{
    public class IAPService
    {
        private PlayerInfo playerInfo;
        private GameManager gameManager;
        private AsyncProcessor asyncProcessor;
        /// <summary>
        /// Store product id that is looked up in the codeless listener's catalog and returned by
        /// GetSubscriptionID.
        /// </summary>
        private string subscriptionId = "dond_noads_sub"; 

        public IAPService(
            PlayerInfo playerInfo,
            GameManager gameManager,
            AsyncProcessor asyncProcessor)
        {
            this.playerInfo = playerInfo;
            this.gameManager = gameManager;
            this.asyncProcessor = asyncProcessor;
        }

        public AsyncTask Init()
        {
            var task = new AsyncTask();
            // The coroutine checks the flag once per frame. There is no failure or timeout path,
            // so the task completes only once the flag turns true.
            asyncProcessor.StartCoroutine(waitForIAPStoreInit(task));
            return task;
        }

        private IEnumerator waitForIAPStoreInit(AsyncTask task)
        {
            while (CodelessIAPStoreListener.initializationComplete == false)
            {
                yield return null;
            }
            task.Success();
        }

        private SubscriptionInfo getSubscriptionInfo()
        {
            // With no such product, or no receipt for it, the method skips the store query and
            // returns null.
            Product item = global::UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.GetProduct(GetSubscriptionID());
            if (item != null && item.hasReceipt)
            {
                try
                {
                    var extension = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IGooglePlayStoreExtensions>();
                    Dictionary<string, string> dictionary = extension.GetProductJSONDictionary();
                    // The product JSON for this product's store-specific id, or null when the
                    // dictionary is missing or lacks that id.
                    string intro_json = ((dictionary == null || !dictionary.ContainsKey(item.definition.storeSpecificId)) ? null : dictionary[item.definition.storeSpecificId]);
                    SubscriptionManager subscriptionManager = new SubscriptionManager(item, intro_json);
                    return subscriptionManager.getSubscriptionInfo();
                }
                catch (StoreSubscriptionInfoNotSupportedException)
                {
                    return null;
                }
            }
            return null;
        }

        public DateTime GetSubscriptionExpireDate()
        {
            var subscriptionInfo = getSubscriptionInfo();
            if (subscriptionInfo != null && subscriptionInfo.isSubscribed() == global::UnityEngine.Purchasing.Result.True)
            {
                Debug.Log("+++ store Date: " + subscriptionInfo.getExpireDate());
                return subscriptionInfo.getExpireDate();
            }
            else
            {
                Debug.Log("+++++++ Player is not subscribed");
                // Past date marking "not subscribed". The DateTime's Kind is Unspecified, so
                // ToUniversalTime treats it as local time. At UTC+2 it becomes 1989-12-31 22:00,
                // and .Date yields 1989-12-31.
                return new DateTime(1990, 1, 1).ToUniversalTime().Date;
            }
        }

        public bool IsAlreadySubscribed()
        {
            // With subscriptions disabled the method returns true, so every player counts as
            // subscribed.
            if (gameManager.isSubscriptionEnabled)
            {
                // An expiry thirty minutes ahead gives 1800 seconds, which returns true. An expiry
                // one second or less away, or already past, returns false.
                return (playerInfo.ExpireDate - DateTime.UtcNow).TotalSeconds > 1;
            }
            return true;
        }

        public string GetSubscriptionID()
        {
            return subscriptionId;
        }
    }
}
