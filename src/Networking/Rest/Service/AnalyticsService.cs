/*
 * Reports gameplay and purchase events to Unity Analytics and, for some events, to
 * AppsFlyerManager. GameStarted stores the prize name so that the matching GameEnded event can
 * carry it, which means the two must come in that order. Subscription purchases go to both
 * destinations. Ad views and registrations go only to AppsFlyer, and the other events only to
 * Unity Analytics.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace DealOrNoDeal.Networking.Rest.Service
{
    public class AnalyticsService
    {
        private const string gameStart = "game_start";
        private const string prizeNameKey = "prize";

        private const string gameEndWon = "game_end_won";
        private const string gameEndLost = "game_end_lost";

        private const string noAdsHit = "no_ads";

        private const string subscriptionPurchased = "subscription_purchased";

        private const string playOutOfGamesHit = "hit_play_out_of_games";

        private const string winClaim = "Win_Claim";
        private const string winClaimBoosted = "Win_Claim_Boosted";

        /// <summary>
        /// Set only by GameStarted. GameEnded reads it, so it is null before any start and keeps
        /// the previous prize if a new start was not reported.
        /// </summary>
        private string prizeName;
        private AppsFlyerManager appsFlyerManager;

        public AnalyticsService(AppsFlyerManager appsFlyerManager)
        {
            this.appsFlyerManager = appsFlyerManager;
        }

        public void GameStarted(string prizeName)
        {
            this.prizeName = prizeName;
            Analytics.CustomEvent(gameStart, new Dictionary<string, object>
            {
                {prizeNameKey, prizeName}
            });
        }

        public void GameEnded(bool gameResult)
        {
            // true sends game_end_won and false sends game_end_lost, each tagged with the stored
            // prize.
            Analytics.CustomEvent(gameResult ? gameEndWon : gameEndLost, new Dictionary<string, object>
            {
                {prizeNameKey, prizeName}
            });
        }

        public void NoAdsHit()
        {
            Analytics.CustomEvent(noAdsHit);
        }

        public void SubscriptionPurchased()
        {
            Analytics.CustomEvent(subscriptionPurchased);
            appsFlyerManager.SubscriptionPurchased();
        }

        public void OutOfGamesHit()
        {
            Analytics.CustomEvent(playOutOfGamesHit);
        }

        public void AdWatchedSuccessfully()
        {
            appsFlyerManager.AdWatchedSuccessfully();
        }

        public void RegistrationComplete(bool isFbRegistration)
        {
            appsFlyerManager.RegistrationComplete(isFbRegistration);
        }

        public void WinClaim()
        {
            Analytics.CustomEvent(winClaim);
        }

        public void WinClaimBoosted()
        {
            Analytics.CustomEvent(winClaimBoosted);
        }
    }
}
