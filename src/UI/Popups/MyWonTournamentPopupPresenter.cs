using System;
using System.Collections;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using UnityEngine;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// Presenter for a won tournament; the prize image downloads on the shared AsyncProcessor.
    /// </summary>
    public class MyWonTournamentPopupPresenter : Presenter<MyWonTournamentPopup>
    {
        private AsyncProcessor asyncProcessor;

        public MyWonTournamentPopupPresenter(MyWonTournamentPopup view, AsyncProcessor asyncProcessor) : base(view)
        {
            this.asyncProcessor = asyncProcessor;
        }

        public event Action OnWOWSelected;

        public void SetTournamentInfo(string prizeName, string imageUrl, bool askForAddress)
        {
            View.SetTournamentInfo(prizeName, askForAddress);
            asyncProcessor.StartCoroutine(downloadImage(imageUrl));
        }

        public void SetMusicState(bool music, bool soundFx)
        {
            View.SetMusicState(music, soundFx);
        }

        /// <summary>
        /// Hides first, so the next won tournament's popup opens on top of nothing stale.
        /// </summary>
        public void OnClickWowButton()
        {
            View.Hide();
            OnWOWSelected?.Invoke();
        }

        private IEnumerator downloadImage(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                View.SetPrizeImage(www.texture);
            }
        }
    }
}
