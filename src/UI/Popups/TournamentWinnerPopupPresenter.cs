/*
 * Fills the tournament winner popup and answers its two buttons. SetInfo writes the prize and
 * winner names, then starts downloads on the shared AsyncProcessor for the winner's Facebook
 * profile picture and the prize image. Each finished download hands its texture to the matching
 * view setter. Both buttons hide the view, and the winners button also raises OnWinnersSelected so
 * a listener can open the winners list.
 */
using System;
using System.Collections;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using Facebook.Unity;
using UnityEngine;

namespace DealOrNoDeal.UI.Popups
{
    public class TournamentWinnerPopupPresenter : Presenter<TournamentWinnerPopup>, ITournamentWinnerPopupPresentable
    {
        private AsyncProcessor asyncProcessor;

        public event Action OnWinnersSelected;

        public TournamentWinnerPopupPresenter(TournamentWinnerPopup view, AsyncProcessor asyncProcessor) : base(view)
        {
            this.asyncProcessor = asyncProcessor;
        }

        public void OnClickPlayButton()
        {
            View.Hide();
        }

        public void OnClickWinnersButton()
        {
            View.Hide();
            // The view is hidden before subscribers run, so a listener that opens another screen
            // finds this popup already closing.
            OnWinnersSelected?.Invoke();
        }

        public void SetInfo(string winnerName, long fbId, string prizeName, string imgUrl)
        {
            const string fbPictureUrl = "http://graph.facebook.com/{0}/picture?type=square&height=320";

            View.SetNames(prizeName, winnerName);

            // A zero fbId means there is no Facebook account, so no request is made and the view
            // gets null at once.
            if (fbId != 0)
            {
                // Builds the Facebook Graph picture address for this fbId, asking for a square
                // image 320 pixels high.
                var pictureUrl = string.Format(fbPictureUrl, fbId);
                asyncProcessor.StartCoroutine(DownloadImage(pictureUrl, View.SetWinnerPicture));
            }
            else
            {
                View.SetWinnerPicture(null);
            }

            // The prize image downloads whatever the fbId, and in parallel with the winner
            // picture, so the two may arrive in either order.
            asyncProcessor.StartCoroutine(DownloadImage(imgUrl, View.SetPrizePicture));
        }

        public void SetSoundFxState(bool state)
        {
            View.SoundFxState = state;
        }

        private IEnumerator DownloadImage(string url, Action<Texture2D> result)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                // A failed request passes null, so the winner picture falls back to the default
                // avatar.
                result?.Invoke(string.IsNullOrEmpty(www.error) ? www.texture : null);
                www.Dispose();
            }
        }
    }
}
