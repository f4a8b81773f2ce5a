using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the home flow uses of the tournament winner announcement.
    /// </summary>
    public interface ITournamentWinnerPopupPresentable
    {
        event Action OnWinnersSelected;

        void SetInfo(string winnerName, long fbId, string prizeName, string imgUrl);
        void SetSoundFxState(bool state);
    }
}
