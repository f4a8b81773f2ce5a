using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the game flow uses of the win popup.
    /// </summary>
    public interface IYouWinPopupPresentable
    {
        event Action OnContinueSelected;
        event Action<int> OnBoostComplete;

        void SetData(int winEntries, TournamentItem tournamentItem);
        void SetSoundFxState(bool state);
    }
}
