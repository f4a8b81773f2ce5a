/*
 * Shows IronSource ads and reports each outcome through an AsyncTask. Start picks the platform's
 * app key, then initIronSource sets SDK options and sets up the ad unit that adType selects.
 * ShowAd stores a new task in adsResult, and SDK close events complete it later, so only the
 * latest call's task is ever completed. A rewarded video succeeds only if the reward event came
 * before the close. An interstitial always succeeds.
 */
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;
using System;
using UnityEngine;
using Zenject;
using static IronSourceEvents;

namespace DealOrNoDeal
{
    public class AdsManager : MonoBehaviour
    {
        [Inject]
        private AnalyticsService analyticsService = null;

        private enum AdType
        {
            REWARDED,
            INTERSTITIAL
        }

        private string iosAppKey = "YOUR_IRONSOURCE_IOS_APP_KEY";
        private string androidAppKey = "YOUR_IRONSOURCE_ANDROID_APP_KEY";

        private string iosPlacementID = "YOUR_FB_IOS_PLACEMENT_ID";
        private string androidPlacementID = "YOUR_FB_ANDROID_PLACEMENT_ID";

        private string appKey;

        /// <summary>
        /// Null until the first ShowAd call, which is why the close handlers use ?.
        /// </summary>
        private AsyncTask adsResult;

        /// <summary>
        /// Selects both the ad unit set up in initIronSource and the path ShowAd takes. It defaults
        /// to REWARDED, the enum's first member.
        /// </summary>
        private AdType adType;
        private bool isRewarded;

        private AudienceNetwork.InterstitialAd fbInterstitialAd;

        private void Start()
        {
            // Any platform other than Android, including the editor, gets the iOS key.
            appKey = Application.platform == RuntimePlatform.Android ? androidAppKey : iosAppKey;

            initIronSource();
        }

        private void initIronSource()
        {
            string placementID = androidPlacementID;

            fbInterstitialAd = new AudienceNetwork.InterstitialAd(placementID);
            fbInterstitialAd.Register(gameObject);

            IronSourceConfig.Instance.setClientSideCallbacks(true);

            IronSource.Agent.setAdaptersDebug(true);
            IronSource.Agent.validateIntegration();
            
            if (adType == AdType.REWARDED)
            {
                configureRewardVideo();
            }
            else
            {
                configInterstitialAd();
                IronSource.Agent.loadInterstitial();
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }

        public AsyncTask ShowAd()
        {
            return adType == AdType.REWARDED ? showRewardedAd() : showInterstitialAd();
        }

        #region Rewarded Ads

        private void configureRewardVideo()
        {
            IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO);

            IronSourceEvents.onRewardedVideoAdRewardedEvent += onRewardedVideoAdRewardedEventHandler;
            IronSourceEvents.onRewardedVideoAdClosedEvent += rewardedAdClosedEventHandler;
        }

        private AsyncTask showRewardedAd()
        {
            adsResult = new AsyncTask();

            // When no video is available, the task succeeds at once, so a caller waiting on it is
            // not blocked.
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                // Reset before showing so that a reward from an earlier video cannot count for
                // this one.
                isRewarded = false;
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                adsResult.Success();
            }

            return adsResult;
        }

        private void onRewardedVideoAdRewardedEventHandler(IronSourcePlacement placement)
        {
            isRewarded = true;
            analyticsService.AdWatchedSuccessfully();
        }

        private void rewardedAdClosedEventHandler()
        {
            // Closing before the reward event fails the task with an Exception that carries no
            // message.
            if (isRewarded)
            {
                adsResult?.Success();
            }
            else
            {
                adsResult?.Fail(new Exception());
            }
        }

        #endregion

        #region Interstitial Ads

        private void configInterstitialAd()
        {
            IronSource.Agent.init(appKey, IronSourceAdUnits.INTERSTITIAL);
            IronSource.Agent.loadInterstitial();

            IronSourceEvents.onInterstitialAdClosedEvent += interstitialAdClosedEventHandler;
        }

        private AsyncTask showInterstitialAd()
        {
            adsResult = new AsyncTask();

            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
            }
            else
            {
                // An unready interstitial does not block the caller: the task succeeds immediately
                // and a load is requested for the next call.
                adsResult.Success();
                IronSource.Agent.loadInterstitial();
            }

            return adsResult;
        }

        private void interstitialAdClosedEventHandler()
        {
            adsResult?.Success();
            // Reloads after each close so the next ShowAd can find an interstitial ready.
            IronSource.Agent.loadInterstitial();
        }

        #endregion
    }
}
