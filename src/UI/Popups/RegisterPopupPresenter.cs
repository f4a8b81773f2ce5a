/*
 * Drives the registration popup: taps become events followed by a hide, and SetData both
 * configures the view and starts a tournament download. Only when that download succeeds does
 * setPrizeInfo read the prize of the highest-retail-value tournament, set its name, and start a
 * coroutine that fetches the image and hands its texture to the view. If the download never
 * succeeds, the prize area keeps its loading state.
 */
using System;
using System.Collections;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;
using UnityEngine;

namespace DealOrNoDeal.UI.Popups
{
    public class RegisterPopupPresenter : Presenter<RegisterPopup>, IRegisterPopupPresentable
    {
        /// <summary>
        /// Supplies the tournament list from which the prize shown is taken.
        /// </summary>
        private TournamentService tournamentService;
        /// <summary>
        /// Host that runs the image download coroutine.
        /// </summary>
        private AsyncProcessor asyncProcessor;

        public RegisterPopupPresenter(RegisterPopup view, TournamentService tournamentService,
            AsyncProcessor asyncProcessor) :
            base(view)
        {
            this.tournamentService = tournamentService;
            this.asyncProcessor = asyncProcessor;
        }

        public event Action OnRegisterSelected;
        public event Action OnMaybeLaterSelected;
        public event Action OnSignInSelected;

        public void OnClickRegisterButton()
        {
            // Subscribers are notified before the popup starts hiding.
            OnRegisterSelected?.Invoke();
            View.Hide();
        }

        public void OnClickMaybeLaterButton()
        {
            OnMaybeLaterSelected?.Invoke();
            View.Hide();
        }

        public void OnClickSignInButton()
        {
            OnSignInSelected?.Invoke();
            View.Hide();
        }

        /// <summary>
        /// Shows the prize from the tournament returned by GetTournamentWithHighRetailValue, if any.
        /// The name appears at once, and the image loads in a coroutine on asyncProcessor.
        /// </summary>
        private void setPrizeInfo()
        {
            Prize prize = tournamentService.GetTournamentWithHighRetailValue()?.tournament.prize;
            // With no tournament or prize, the view is left untouched, including its loading
            // indicator.
            if (prize == null)
            {
                return;
            }
            View.SetPrizeName(prize.name);
            asyncProcessor.StartCoroutine(downloadImage(prize.imageUrl));
        }

        private IEnumerator downloadImage(string url) 
        {
            using (WWW www = new WWW(url)) 
            {                    
                // Suspends the coroutine until the request finishes, whether it succeeded or not.
                yield return www;
                View.SetPrizeImage(www.texture);
                www.Dispose(); 
            }
        }

        public void SetData(bool soundFxState, bool isBeatBanker)
        {
            View.SetData(soundFxState, isBeatBanker);
            // The view is configured first, so the message and sound flag are in place while the
            // download is pending.
            tournamentService.DownloadTournaments().OnSuccess(setPrizeInfo);
        }
    }
}
