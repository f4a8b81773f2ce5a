/*
 * Sits between the game flow and the game screen. Each setter forwards straight to the view, and
 * each click the view reports becomes one of four events the flow subscribes to. The presenter
 * keeps no game state of its own apart from the million constant, so the flow decides the order of
 * the view calls. A counteroffer goes view-first: the entry panel opens before the event is
 * raised, and a submitted value is raised only after it parses as a plain whole number.
 */
using System;
using System.Globalization;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the game screen: passes the game's state to the view and raises the
    /// player's choices.
    /// </summary>
    public class GameViewPresenter : Presenter<GameView>, IGameViewPresentable
    {
        /// <summary>
        /// Passed to the view with false in ThrowBackMillion, so this amount's cash entry is marked
        /// unopened again.
        /// </summary>
        private const int millionCash = 1000000;

        public GameViewPresenter(GameView view) : base(view) { }

        public event Action<bool> OnDealOrNoDealSelected;
        public event Action<bool> OnKeepOrSwapSelected;
        public event Action OnCounterofferSelected;
        public event Action<int> OnCounterofferSubmitSelected;

        public void SetData(string userName, int[] cash) { View.SetData(userName, cash); }

        public void SetInitialCaseIndex(int caseIndex) { View.SetInitialCaseIndex(caseIndex); }

        public void SetPlayerInfoUiState(bool state) { View.SetPlayerInfoUiState(state); }

        public void SetCountOfCasesToOpen(int count) { View.SetCountOfCasesToOpen(count); }

        public void SetCashUiState(bool state) { View.SetCashUiState(state); }

        /// <summary>
        /// caseIndex is not passed on; the view is told only the opened case's value.
        /// </summary>
        public void BriefcaseOpened(int caseIndex, int caseValue) { View.SetCashOpened(caseValue, true); }

        public void ThrowBackMillion() { View.SetCashOpened(millionCash, false); }

        public void SetBankerOfferState(bool state, int offer, bool isTutorial = false, bool isCounterofferAvailable = false)
        {
            View.SetBankerOfferState(state, offer, isTutorial, isCounterofferAvailable);
        }

        public void SetDealUiState(bool state, int offer) { View.SetDealUiState(state, offer); }

        public void PlayerReward(bool isWin, int reward) { View.PlayerReward(isWin, reward); }

        public void SetKeepOrSwapUiState(bool state) { View.SetKeepOrSwapUiState(state); }

        public void SetTelevisionHostState(bool state, string text) { View.SetTelevisionHostState(state, text); }

        public void OnClickDealOrNoDealButton(bool deal) { OnDealOrNoDealSelected?.Invoke(deal); }

        public void OnClickKeepOrSwapButton(bool keep) { OnKeepOrSwapSelected?.Invoke(keep); }

        public void OnClickCounterofferButton()
        {
            // The counteroffer panel opens on the view before any listener hears of the click.
            View.SetCounterofferState(true);
            OnCounterofferSelected?.Invoke();
        }

        /// <summary>
        /// Only digits count, e.g. "25000"; "25,000", "-5" or "" are not submitted.
        /// </summary>
        public void OnClickSubmitCounterofferButton(string counteroffer)
        {
            // NumberStyles.None rejects signs, group separators, spaces and decimals, and a number
            // above int.MaxValue also fails to parse. In those cases nothing is hidden and no
            // event is raised.
            if (int.TryParse(counteroffer, NumberStyles.None, CultureInfo.InvariantCulture, out int value))
            {
                // Closes the banker offer before raising the value, so listeners already find the
                // offer panel hidden.
                View.SetBankerOfferState(false, 0, false, false);
                OnCounterofferSubmitSelected?.Invoke(value);
            }
        }
    }
}
