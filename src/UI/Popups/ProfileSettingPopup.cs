/*
 * Slides a profile settings panel in and out and turns its button taps into calls on
 * ProfileSettingsPopupPresenter, which raises the matching event and hides the panel. Start wires
 * four buttons; the change-password button is wired later, by SetData, and only when isFbLogin is
 * false. SetData also stores the sound flag that gates every click and appear sound, so it has to
 * run before the popup is shown if those sounds are to be heard.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.UI.Popups;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    public class ProfileSettingPopup : View<ProfileSettingsPopupPresenter>
    {
        [SerializeField] private RectTransform popup;
        [SerializeField] private Button myEnteredTournamentsButton;
        [SerializeField] private Button myAddressButton;
        [SerializeField] private Button changePasswordButton;
        [SerializeField] private Button logOutButton;
        [SerializeField] private Button okButton;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip tapAudioClip;
        [SerializeField] private AudioClip popupAppearAudioClip;

        /// <summary>
        /// False until SetData runs, so every sound stays silent until then.
        /// </summary>
        private bool soundFxState;

        private void Start()
        {
            logOutButton.onClick.AddListener(onClickLogOutButton);
            myEnteredTournamentsButton.onClick.AddListener(onClickMyEnteredTournamentsButton);
            okButton.onClick.AddListener(onClickOkButton);
            myAddressButton.onClick.AddListener(onClickMyAddressButton);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            // Tweens the panel to local Y 0 over 0.3 s with the overshooting OutBack ease;
            // transition.Success runs when the tween ends, which completes the show transition.
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
            playSound(popupAppearAudioClip);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            // Sends the panel up to local Y 3000 and completes the hide transition when the tween
            // arrives.
            popup.DOLocalMoveY(3000, 0.3f).OnComplete(transition.Success);
        }

        void onClickMyEnteredTournamentsButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickMyEnteredTournamentsButton();
        }

        /// <summary>
        /// Unlike the other handlers, this one plays no tap sound.
        /// </summary>
        void onClickMyAddressButton() { presenter.OnClickMyAddressButton(); }

        void onClickChangePasswordButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickChangePassword();
        }

        void onClickLogOutButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickLogOutButton();
        }

        void onClickOkButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickOkButton();
        }

        void playSound(AudioClip audioClip)
        {
            // One AudioSource serves every clip, so assigning a new clip and calling Play cuts off
            // a clip that is still playing.
            if (soundFxState)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }

        public void SetData(bool isFbLogin, bool soundFxState)
        {
            // The button is shown and wired only when isFbLogin is false; when it is true, this
            // method leaves the button as the scene set it.
            if (!isFbLogin)
            {
                changePasswordButton.gameObject.SetActive(true);
                changePasswordButton.onClick.AddListener(onClickChangePasswordButton);
            }

            this.soundFxState = soundFxState;
        }
    }
}
