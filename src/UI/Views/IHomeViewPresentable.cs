using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the home and guest flows see of the home screen.
    /// </summary>
    public interface IHomeViewPresentable
    {
        event Action OnPlaySelected;
        event Action OnPrizeButtonSelected;
        event Action OnSettingsSelected;
        event Action OnProfileSettingsSelected;
        event Action OnNoAdsSelected;
        event Action OnWinnersListSelected;
        event Action<Exception> OnErrorOccurred;

        void SetData(bool isSubscribed);
        void SetGuestData(string name, bool isSubscribed);
        void SetPlayButtonState(bool state);
        void SetMusicState(bool state);
    }
}
