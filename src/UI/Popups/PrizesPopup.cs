/*
 * Builds the prize list one card at a time as the presenter calls AddPrizeItem, each card cloned
 * from the prefab under the container and given onPrizeClicked as its callback. Taps on a card,
 * the winners button or the close button play the tap sound and are forwarded to the presenter,
 * which decides whether the popup hides.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// View listing the running tournaments' prizes, one PrizeItem card each, with winners and
    /// close buttons.
    /// </summary>
    public class PrizesPopup : View<PrizesPopupPresenter>
    {
        [SerializeField] private PrizeItem prizeItemPrefab;
        [SerializeField] private Transform prizeItemsContainer;
        [SerializeField] private Button winnersButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// Injected by Zenject; the caller passes no sound flag, so taps read the live one.
        /// </summary>
        [Inject] private SoundManager soundManager;

        private void Start()
        {
            winnersButton.onClick.AddListener(onClickWinnersButton);
            closeButton.onClick.AddListener(onClickCloseButton);
        }

        public void AddPrizeItem(int id, string prizeName, string entry, int leftTime, string imageUrl,
            bool buttonEnabled)
        {
            // Cards are appended in call order, so the list follows the order in which the
            // presenter adds them.
            PrizeItem prizeItem = Instantiate(prizeItemPrefab, prizeItemsContainer);
            prizeItem.SetPrizeInfo(id, prizeName, entry, leftTime, imageUrl, buttonEnabled, onPrizeClicked);
        }

        /// <summary>
        /// Receives the tournament id the card was given in SetPrizeInfo and passes it on
        /// unchanged.
        /// </summary>
        private void onPrizeClicked(int id)
        {
            playTapSound();
            presenter.OnClickPrize(id);
        }

        private void onClickWinnersButton()
        {
            playTapSound();
            presenter.OnClickWinnersButton();
        }

        private void onClickCloseButton()
        {
            playTapSound();
            presenter.ClosePopup();
        }

        private void playTapSound()
        {
            if (soundManager.SoundFxState)
            {
                audioSource.Play();
            }
        }
    }
}
