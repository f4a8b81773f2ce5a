/*
 * Offers a choice to watch a video or decline, sliding a panel in and out and passing each tap to
 * ThrowBackPopupPresenter, which raises an event and hides the popup. The click sound plays after
 * the presenter call, and only when SoundFxState is true; the presenter sets that flag through
 * SetSoundFxState.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    public class ThrowBackPopup : View<ThrowBackPopupPresenter>
    {
        [SerializeField] private RectTransform popup;
        [SerializeField] private Button noThanksButton;
        [SerializeField] private Button watchNowButton;

        [SerializeField] private AudioSource audioSource;
        /// <summary>
        /// Defaults to false, so taps are silent until SetSoundFxState sets it.
        /// </summary>
        private bool soundFxState;

        public bool SoundFxState
        {
            get => soundFxState;
            set => soundFxState = value;
        }

        void Start()
        {
            noThanksButton.onClick.AddListener(onClickNoThanksButton);
            watchNowButton.onClick.AddListener(onClickWatchNowButton);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            popup.DOLocalMoveY(2500, 0.3f).OnComplete(transition.Success);
        }

        void onClickNoThanksButton()
        {
            // The presenter is called before the click sound plays.
            presenter.onClickNoThanksButton();
            playButtonClickSound();
        }

        void onClickWatchNowButton()
        {
            presenter.onClickWatchNowButton();
            playButtonClickSound();
        }

        void playButtonClickSound()
        {
            if (soundFxState)
            {
                audioSource.Play();
            }
        }
    }
}
