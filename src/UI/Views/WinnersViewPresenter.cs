using System;
using System.Collections.Generic;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Response;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the list of finished tournaments, either all recent ones or the player's
    /// own, loaded a page at a time, with the total won over recent tournaments.
    /// </summary>
    public class WinnersViewPresenter : Presenter<WinnersView>, IWinnersViewPresentable
    {
        private const int pageSize = 10;

        private TournamentService tournamentService;
        private bool isMyTournaments;
        private int page;

        public WinnersViewPresenter(WinnersView view, TournamentService tournamentService) : base(view)
        {
            this.tournamentService = tournamentService;
        }

        public event Action OnBackSelected;

        public void SetData(bool soundFx, bool music, bool isMyTournaments)
        {
            this.isMyTournaments = isMyTournaments;
            page = 0;
            View.SetData(soundFx, music, isMyTournaments);

            tournamentService.GetTournamentTotalAmount()
                .OnSuccess(delegate(long amount) { View.SetTotalAmount(amount); })
                .OnFail(delegate(Exception error) { View.ShowError(error.Message); });
            loadPage();
        }

        public void OnClickMoreButton()
        {
            page++;
            loadPage();
        }

        public void OnClickBackButton()
        {
            OnBackSelected?.Invoke();
        }

        /// <summary>
        /// A page shorter than the page size is the last one, so the more button goes away.
        /// </summary>
        private void loadPage()
        {
            View.SetMoreButtonState(false);
            AsyncTask<List<WinnerListItemInfo>> request = isMyTournaments
                ? tournamentService.GetMyTournamentList(page, pageSize)
                : tournamentService.GetTournamentWinnerList(page, pageSize);

            request.OnSuccess(delegate(List<WinnerListItemInfo> items)
            {
                foreach (WinnerListItemInfo item in items)
                {
                    View.AddRow(item.tournament?.prize?.name, getPlayerName(item.player), item.entry, item.winner);
                }
                View.SetMoreButtonState(items.Count == pageSize);
            }).OnFail(delegate(Exception error)
            {
                page--;
                View.ShowError(error.Message);
                View.SetMoreButtonState(true);
            });
        }

        /// <summary>
        /// A first name, when there is one, is shown instead of the user name.
        /// </summary>
        private static string getPlayerName(PlayerInfoResponse player)
        {
            if (player == null)
            {
                return string.Empty;
            }
            return string.IsNullOrEmpty(player.FirstName) ? player.username : player.FirstName;
        }
    }
}
