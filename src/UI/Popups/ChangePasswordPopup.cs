/*
 * Passes the two typed passwords to the presenter when change is tapped and asks it to close when
 * close is tapped. While a request is pending the presenter locks the inputs through
 * SetLoadingState and unlocks them on failure. Taps sound only once the effects flag has been
 * turned on through SoundFxState.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// View for changing the password: old and new password fields, change and close buttons.
    /// </summary>
    public class ChangePasswordPopup : View<ChangePasswordPopupPresenter>
    {
        [SerializeField] private InputField oldPasswordInputField;
        [SerializeField] private InputField newPasswordInputField;
        [SerializeField] private Button changeButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private AudioSource audioSource;

        private bool soundFxState;

        public bool SoundFxState
        {
            set => soundFxState = value;
        }

        private void Start()
        {
            changeButton.onClick.AddListener(onClickChangeButton);
            closeButton.onClick.AddListener(onClickCloseButton);
        }

        /// <summary>
        /// Locks the inputs while the change request is pending.
        /// </summary>
        public void SetLoadingState(bool state)
        {
            // The close button is left out, so the player can still leave while the request is
            // pending.
            oldPasswordInputField.interactable = !state;
            newPasswordInputField.interactable = !state;
            changeButton.interactable = !state;
        }

        private void onClickChangeButton()
        {
            playTapSound();
            // The texts go as typed, with no check here, so empty fields still reach the
            // presenter.
            presenter.OnClickChangeButton(oldPasswordInputField.text, newPasswordInputField.text);
        }

        private void onClickCloseButton()
        {
            playTapSound();
            presenter.OnClickCloseButton();
        }

        private void playTapSound()
        {
            if (soundFxState)
            {
                audioSource.Play();
            }
        }
    }
}
