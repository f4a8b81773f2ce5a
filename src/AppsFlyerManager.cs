/*
 * Initializes the AppsFlyer SDK at Start and exposes methods that send fixed in-app events for a
 * purchase, an ad view and a completed registration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DealOrNoDeal
{
    public class AppsFlyerManager : MonoBehaviour
    {
        private const string appsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
        private const string appleAppId = "YOUR_APPLE_APP_ID";
        private const string androidPackageName = "com.example.dond";

        private void Start()
        {
            initializeAppsFlyer();
        }

        private void initializeAppsFlyer()
        {
            AppsFlyer.setAppsFlyerKey(appsFlyerKey);
            AppsFlyer.setAppID(androidPackageName);
            // The second argument names the object that receives the SDK's callbacks.
            AppsFlyer.init(appsFlyerKey, "AppsFlyerTrackerCallbacks");
        }

        public void SubscriptionPurchased()
        {
            // Currency, revenue and quantity are constants, so every call reports one 2.99 USD
            // purchase regardless of what was bought.
            AppsFlyer.trackRichEvent(
                AFInAppEvents.PURCHASE, new Dictionary<string, string>() {
                    { AFInAppEvents.CURRENCY, "USD" },
                    { AFInAppEvents.REVENUE, "2.99" },
                    { AFInAppEvents.QUANTITY, "1" }
                }
            );
        }

        public void AdWatchedSuccessfully()
        {
            // This custom event is sent with an empty parameter set.
            AppsFlyer.trackRichEvent("ad_watch", new Dictionary<string, string>() {});
        }

        public void RegistrationComplete(bool isFbRegistration)
        {
            // The method string is Facebook when isFbRegistration is true and email otherwise.
            AppsFlyer.trackRichEvent(
                AFInAppEvents.COMPLETE_REGISTRATION, new Dictionary<string, string>() {
                    { AFInAppEvents.REGSITRATION_METHOD, isFbRegistration ? "Facebook" : "email" }
                }
            );
        }
    }
}
