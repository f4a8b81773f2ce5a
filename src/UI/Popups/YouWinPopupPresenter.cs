/*
 * Drives the "you win" popup. SetData stores the won entries and tournament details, fills the
 * view and downloads the prize image. The boost button shows an ad through AdsManager. On success
 * it multiplies the entries, reports the extra through OnBoostComplete, updates its own count and
 * tells the view to animate. On failure the view only runs the plain transfer. Claim, boost and
 * share clicks also go to analytics or ShareManager.
 */
using System;
using System.Collections;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;
using UnityEngine;

namespace DealOrNoDeal.UI.Popups
{
    public class YouWinPopupPresenter : Presenter<YouWinPopup>, IYouWinPopupPresentable
    {
        private AsyncProcessor asyncProcessor;
        private AdsManager adsManager;
        private ShareManager shareManager;
        private AnalyticsService analyticsService;
        private int winEntries;
        /// <summary>
        /// The multiplier is 1, so a boost adds as many entries as were won. For example, 50
        /// becomes 100.
        /// </summary>
        private int boost = 1;

        public event Action OnContinueSelected;
        public event Action<int> OnBoostComplete;

        public YouWinPopupPresenter(YouWinPopup view, AsyncProcessor asyncProcessor, AdsManager adsManager, ShareManager shareManager, AnalyticsService analyticsService) : base(view)
        {
            this.asyncProcessor = asyncProcessor;
            this.adsManager = adsManager;
            this.shareManager = shareManager;
            this.analyticsService = analyticsService;
        }

        public void OnClickContinueButton()
        {
            // Listeners are raised before the hide starts.
            OnContinueSelected?.Invoke();
            View.Hide();
        }

        public void OnClickClaimButton()
        {
            analyticsService.WinClaim();
        }

        public void OnClickBoostButton()
        {
            adsManager.ShowAd().OnSuccess(() =>
            {
                int boostEntries = winEntries * boost;

                // Subscribers get only the extra entries, before winEntries is raised.
                OnBoostComplete?.Invoke(boostEntries);
                winEntries += boostEntries;
                
                View.BoostState(true, boostEntries);
                analyticsService.WinClaimBoosted();
            }).OnFail((error) =>
            {
                View.BoostState(complete: false);
            });
        }

        public void OnClickFbShareButton()
        {
            shareManager.ShareOnFb();
        }

        public void OnClickTwitterShareButton()
        {
            shareManager.ShareOnTwitter();
        }

        public void SetData(int winEntries, TournamentItem tournamentItem)
        {
            this.winEntries = winEntries;
            // The end date is the device's local time plus the seconds left, formatted
            // month/day/year.
            var endDate = DateTime.Now.AddSeconds(tournamentItem.tournament.leftTime);
            View.SetTournamentInfo(winEntries, tournamentItem.tournament.prize.name, tournamentItem.entry, endDate.ToString("MM/dd/yy"));
            asyncProcessor.StartCoroutine(DownloadImage(tournamentItem.tournament.prize.imageUrl));
        }

        public void SetSoundFxState(bool state)
        {
            View.SoundFxState = state;
        }

        private IEnumerator DownloadImage(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                // The texture goes to the view whether or not the request succeeded.
                View.SetTournamentImage(www.texture);
                www.Dispose();
            }
        }
    }
}
