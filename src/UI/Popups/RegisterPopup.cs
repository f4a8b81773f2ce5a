/*
 * Shows a prompt to register, sign in or put it off, with a prize name and image that
 * RegisterPopupPresenter supplies later. Start wires the three buttons, and each one plays the tap
 * sound and then forwards to the presenter. SetData picks one of two messages and stores the sound
 * flag. SetPrizeName and SetPrizeImage fill the prize area once the data exists, and the image
 * setter also hides the loading indicator.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.UI.Popups;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    public class RegisterPopup : View<RegisterPopupPresenter>
    {
        [SerializeField] private Transform popup;
        [SerializeField] private Text congratulationsText;
        [SerializeField] private Text prizeName;
        [SerializeField] private RawImage prizeImage;
        [SerializeField] private Transform imageLoading;
        [SerializeField] private Button registerButton;
        [SerializeField] private Button maybeLaterButton;
        [SerializeField] private Button signInButton;
        [SerializeField] private AudioSource audioSource;
        /// <summary>
        /// Set only by SetData; while it is false, tap sounds are skipped.
        /// </summary>
        private bool soundFxState;

        private string youBeatBankerText =
            $"You beat the Banker. If You Had a FREE Account\nYou Could Have Won This Prize!";
        private string registeredMembersText =
            $"Registered members can turn their game show winnings into entries for REAL PRIZES.";

        private void Start()
        {
            registerButton.onClick.AddListener(onClickRegisterButton);
            maybeLaterButton.onClick.AddListener(onClickMaybeLaterButton);
            signInButton.onClick.AddListener(onClickSignInButton);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            // Moves the panel up to local Y 2500 and completes the hide transition at the end of
            // the 0.3 s tween.
            popup.DOLocalMoveY(2500, 0.3f).OnComplete(transition.Success);
        }

        void onClickRegisterButton()
        {
            playTapSound();
            presenter.OnClickRegisterButton();
        }

        void onClickMaybeLaterButton()
        {
            playTapSound();
            presenter.OnClickMaybeLaterButton();
        }

        void onClickSignInButton()
        {
            playTapSound();
            presenter.OnClickSignInButton();
        }

        public void SetPrizeName(string prizeName)
        {
            this.prizeName.text = prizeName;
        }

        public void SetData(bool soundFxState, bool isBeatBanker)
        {
            this.soundFxState = soundFxState;
            // isBeatBanker true selects the banker message; false selects the general registration
            // pitch.
            congratulationsText.text = isBeatBanker ? youBeatBankerText : registeredMembersText;
        }

        public void SetPrizeImage(Texture2D image)
        {
            prizeImage.texture = image;
            // Color is a struct, so the copy is changed and written back, which makes the image
            // fully opaque.
            var color = prizeImage.color;
            color.a = 1;
            prizeImage.color = color;
            // The loading indicator goes away only once a texture has been set here.
            imageLoading.gameObject.SetActive(false);
        }

        void playTapSound()
        {
            // Plays whatever clip the AudioSource was given in the scene.
            if (soundFxState)
            {
                audioSource.Play();
            }
        }
    }
}
