/*
 * Drives the game screen's panels for the presenter: SetData resets everything for a new game, and
 * each state method shows or hides one part by switching the panel and each of its elements
 * through setActive. Button taps go straight to the presenter, which owns the game rules. The one
 * kept state is the board's cell map keyed by amount, which SetData rebuilds and SetCashOpened
 * reads. The banker offer and the counteroffer share the same buttons, so call order matters:
 * showing or hiding the offer always closes the counteroffer entry.
 */
using System.Collections.Generic;
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for the game screen: player info, the money board, the banker's offer with deal, no
    /// deal and counteroffer, the deal and reward results, keep or swap, and the host's lines.
    /// </summary>
    public class GameView : View<GameViewPresenter>
    {
        [SerializeField] private Transform playerInfoPanel;
        [SerializeField] private Text userNameText;
        [SerializeField] private Text initialCaseText;
        [SerializeField] private Text casesToOpenText;

        [SerializeField] private Transform cashPanel;
        [SerializeField] private Transform leftCashColumn;
        [SerializeField] private Transform rightCashColumn;
        [SerializeField] private Text cashCellPrefab;

        [SerializeField] private Transform bankerOfferPanel;
        [SerializeField] private Text bankerOfferText;
        [SerializeField] private Transform bankerTutorialHint;
        [SerializeField] private Button dealButton;
        [SerializeField] private Button noDealButton;
        [SerializeField] private Button counterofferButton;

        [SerializeField] private Transform counterofferPanel;
        [SerializeField] private InputField counterofferInputField;
        [SerializeField] private Button submitCounterofferButton;

        [SerializeField] private Transform dealPanel;
        [SerializeField] private Text dealOfferText;

        [SerializeField] private Transform rewardPanel;
        [SerializeField] private Text rewardTitleText;
        [SerializeField] private Text rewardText;

        [SerializeField] private Transform keepOrSwapPanel;
        [SerializeField] private Button keepButton;
        [SerializeField] private Button swapButton;

        [SerializeField] private Transform hostPanel;
        [SerializeField] private Text hostText;

        /// <summary>
        /// Board cells by amount; every amount on the board is different.
        /// </summary>
        private Dictionary<int, Text> cashCells = new Dictionary<int, Text>();

        private void Start()
        {
            // Hides the template itself so only its clones show on the board; each clone is
            // activated in SetData.
            cashCellPrefab.gameObject.SetActive(false);

            // Deal and no deal share one presenter method, told apart by the flag: true means
            // deal; keep and swap work the same way.
            dealButton.onClick.AddListener(() => presenter.OnClickDealOrNoDealButton(true));
            noDealButton.onClick.AddListener(() => presenter.OnClickDealOrNoDealButton(false));
            keepButton.onClick.AddListener(() => presenter.OnClickKeepOrSwapButton(true));
            swapButton.onClick.AddListener(() => presenter.OnClickKeepOrSwapButton(false));
            counterofferButton.onClick.AddListener(presenter.OnClickCounterofferButton);
            // Reads the entry's text at the moment of the tap, unparsed; turning it into an amount
            // is left to the presenter.
            submitCounterofferButton.onClick.AddListener(
                () => presenter.OnClickSubmitCounterofferButton(counterofferInputField.text));
        }

        /// <summary>
        /// Starts a new game: the board gets one cell per amount, the lower half in the left
        /// column, and every panel is hidden.
        /// </summary>
        public void SetData(string userName, int[] cash)
        {
            userNameText.text = userName;
            initialCaseText.text = string.Empty;
            casesToOpenText.text = string.Empty;

            // Removes the previous game's cells before the new board is built, so replaying does
            // not stack cells.
            foreach (Text cell in cashCells.Values)
            {
                Destroy(cell.gameObject);
            }
            cashCells.Clear();
            for (int i = 0; i < cash.Length; i++)
            {
                // Example: with 26 amounts, cash.Length / 2 is 13, so indexes 0 to 12 go left and
                // 13 to 25 right; with 5 amounts the right column gets the extra cell, 2 left and
                // 3 right.
                Text cell = Instantiate(cashCellPrefab, i < cash.Length / 2 ? leftCashColumn : rightCashColumn);
                cell.gameObject.SetActive(true);
                cell.text = formatCash(cash[i]);
                // Add throws on a repeated amount, so the array must hold each amount once.
                cashCells.Add(cash[i], cell);
            }

            SetPlayerInfoUiState(false);
            SetCashUiState(false);
            // A zero offer and false flags only clear the offer; this call also closes the
            // counteroffer entry.
            SetBankerOfferState(false, 0, false, false);
            SetDealUiState(false, 0);
            SetKeepOrSwapUiState(false);
            SetTelevisionHostState(false, string.Empty);
            setActive(false, rewardPanel, rewardTitleText, rewardText);
        }

        public void SetInitialCaseIndex(int caseIndex)
        {
            initialCaseText.text = caseIndex.ToString();
        }

        public void SetPlayerInfoUiState(bool state)
        {
            setActive(state, playerInfoPanel, userNameText, initialCaseText, casesToOpenText);
        }

        public void SetCountOfCasesToOpen(int count)
        {
            casesToOpenText.text = count.ToString();
        }

        public void SetCashUiState(bool state)
        {
            setActive(state, cashPanel, leftCashColumn, rightCashColumn);
        }

        /// <summary>
        /// An opened amount stays on the board, dimmed.
        /// </summary>
        public void SetCashOpened(int cash, bool opened)
        {
            if (cashCells.TryGetValue(cash, out Text cell))
            {
                Color color = cell.color;
                // Only the alpha changes, keeping the cell's own color: 0.25 when opened, 1 to
                // restore it. An amount not on the board is ignored.
                color.a = opened ? 0.25f : 1f;
                cell.color = color;
            }
        }

        /// <summary>
        /// Hiding the offer also closes the counteroffer entry.
        /// </summary>
        public void SetBankerOfferState(bool state, int offer, bool isTutorial, bool isCounterofferAvailable)
        {
            bankerOfferText.text = formatCash(offer);
            setActive(state, bankerOfferPanel, bankerOfferText, dealButton, noDealButton);
            // The hint shows only with the offer in a tutorial round; with state false it is
            // hidden whatever isTutorial is.
            setActive(state && isTutorial, bankerTutorialHint);
            setActive(state && isCounterofferAvailable, counterofferButton);
            // Always closes and empties the entry, so a half-typed counteroffer does not carry
            // into the next offer.
            SetCounterofferState(false);
        }

        /// <summary>
        /// The counteroffer entry replaces the deal, no deal and counteroffer buttons.
        /// </summary>
        public void SetCounterofferState(bool state)
        {
            // Cleared on every call, both when opening and when closing.
            counterofferInputField.text = string.Empty;
            setActive(state, counterofferPanel, counterofferInputField, submitCounterofferButton);
            if (state)
            {
                // Closing the entry does not bring these back; only SetBankerOfferState does.
                setActive(false, dealButton, noDealButton, counterofferButton, bankerTutorialHint);
            }
        }

        public void SetDealUiState(bool state, int offer)
        {
            dealOfferText.text = formatCash(offer);
            setActive(state, dealPanel, dealOfferText);
        }

        public void PlayerReward(bool isWin, int reward)
        {
            rewardTitleText.text = isWin ? "You Win!" : "Better luck next time!";
            rewardText.text = formatCash(reward);
            // This method only ever shows the reward; SetData hides it again for the next game.
            setActive(true, rewardPanel, rewardTitleText, rewardText);
        }

        public void SetKeepOrSwapUiState(bool state)
        {
            setActive(state, keepOrSwapPanel, keepButton, swapButton);
        }

        public void SetTelevisionHostState(bool state, string text)
        {
            hostText.text = text;
            setActive(state, hostPanel, hostText);
        }

        private static string formatCash(int cash)
        {
            // N0 adds group separators and no decimals, following the current culture: 1000000
            // becomes $1,000,000 under an English culture.
            return "$" + cash.ToString("N0");
        }

        /// <summary>
        /// Each element is switched itself too, not only its panel, so it holds in any layout.
        /// </summary>
        private static void setActive(bool state, params Component[] components)
        {
            foreach (Component component in components)
            {
                component.gameObject.SetActive(state);
            }
        }
    }
}
