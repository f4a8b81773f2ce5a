using System;
using System.Collections.Generic;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// Presenter for the prize list: it builds one card per downloaded tournament and raises the
    /// chosen tournament's id.
    /// </summary>
    public class PrizesPopupPresenter : Presenter<PrizesPopup>
    {
        private TournamentService tournamentService;

        public PrizesPopupPresenter(PrizesPopup view, TournamentService tournamentService) : base(view)
        {
            this.tournamentService = tournamentService;
        }

        public event Action<int> OnPrizeSelected;
        public event Action OnWinnersListSelected;

        /// <summary>
        /// The prize cards are clickable only when buttonsEnabled is set.
        /// </summary>
        public void SetData(bool buttonsEnabled)
        {
            foreach (KeyValuePair<int, TournamentItem> item in tournamentService.Tournaments)
            {
                Tournament tournament = item.Value.tournament;
                View.AddPrizeItem(item.Key, tournament.prize.name, item.Value.entry, tournament.leftTime,
                    tournament.prize.imageUrl, buttonsEnabled);
            }
        }

        public void OnClickPrize(int id)
        {
            OnPrizeSelected?.Invoke(id);
        }

        public void OnClickWinnersButton()
        {
            View.Hide();
            OnWinnersListSelected?.Invoke();
        }

        public void ClosePopup()
        {
            View.Hide();
        }
    }
}
