/*
 * Turns the two popup choices into the NoThanksSelected and WatchVideoSelected events, raising
 * each one before hiding the view, and passes the sound setting to the view.
 */
using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Popups
{
    public class ThrowBackPopupPresenter : Presenter<ThrowBackPopup>, IThrowBackPopupPresentable
    {
        public ThrowBackPopupPresenter(ThrowBackPopup view) : base(view) { }

        public event Action NoThanksSelected;
        public event Action WatchVideoSelected;

        public void SetSoundFxState(bool state)
        {
            View.SoundFxState = state;
        }

        public void onClickNoThanksButton()
        {
            NoThanksSelected?.Invoke();
            View.Hide();
        }

        public void onClickWatchNowButton()
        {
            WatchVideoSelected?.Invoke();
            View.Hide();
        }

    }
}
