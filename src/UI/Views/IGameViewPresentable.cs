/*
 * Contract through which the game flow drives the game screen and hears the player's choices;
 * GameViewPresenter implements it. Choices arrive as events: a bool for deal or keep, and an int
 * for a submitted counteroffer.
 */
using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the game flow, the game manager and the television host see of the game screen.
    /// </summary>
    public interface IGameViewPresentable
    {
        event Action<bool> OnDealOrNoDealSelected;
        event Action<bool> OnKeepOrSwapSelected;
        event Action OnCounterofferSelected;
        event Action<int> OnCounterofferSubmitSelected;

        void SetData(string userName, int[] cash);
        void SetInitialCaseIndex(int caseIndex);
        void SetPlayerInfoUiState(bool state);
        void SetCountOfCasesToOpen(int count);
        void SetCashUiState(bool state);
        void BriefcaseOpened(int caseIndex, int caseValue);
        void ThrowBackMillion();
        /// <summary>
        /// Both flags default to false, so a plain call shows the offer with neither tutorial nor
        /// counteroffer options.
        /// </summary>
        void SetBankerOfferState(bool state, int offer, bool isTutorial = false, bool isCounterofferAvailable = false);
        void SetDealUiState(bool state, int offer);
        void PlayerReward(bool isWin, int reward);
        void SetKeepOrSwapUiState(bool state);
        void SetTelevisionHostState(bool state, string text);
    }
}
