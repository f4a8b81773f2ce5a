/*
 * Shows one message with a button label chosen by the caller. SetData sets the text, the label and
 * the sound flag together; a tap plays the sound if the flag is on, then hands control to the
 * presenter.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// View for a message with one button (OK or Reload), used for errors and notices.
    /// </summary>
    public class ErrorPopup : View<ErrorPopupPresenter>
    {
        [SerializeField] private Text messageText;
        [SerializeField] private Button okButton;
        [SerializeField] private Text okButtonText;
        [SerializeField] private AudioSource audioSource;

        private bool soundFxState;

        private void Start()
        {
            okButton.onClick.AddListener(onClickOkButton);
        }

        /// <summary>
        /// The sound flag is set per message, so the tap sound plays only when SetData was called
        /// with it on.
        /// </summary>
        public void SetData(string message, bool soundFxState, string buttonText)
        {
            messageText.text = message;
            okButtonText.text = buttonText;
            this.soundFxState = soundFxState;
        }

        private void onClickOkButton()
        {
            if (soundFxState)
            {
                audioSource.Play();
            }
            presenter.OnClickOkButton();
        }
    }
}
