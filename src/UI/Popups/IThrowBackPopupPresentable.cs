using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the game flow uses of the classic episode offer.
    /// </summary>
    public interface IThrowBackPopupPresentable
    {
        event Action NoThanksSelected;
        event Action WatchVideoSelected;

        void SetSoundFxState(bool state);
    }
}
