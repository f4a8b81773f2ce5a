/*
 * Register screen view. Start wires each button: the Facebook and sign-up clicks go through local
 * handlers that add the newsletter toggle's value, and the rest go straight to the presenter. The
 * presenter calls SetData to set up the screen, ShowError with a failure message, and
 * SetLoadingState around the Facebook request.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for the register screen: Facebook sign-in, e-mail sign-up with a newsletter choice,
    /// sign-in, the legal pages and, for guests, back.
    /// </summary>
    public class RegisterView : View<RegisterViewPresenter>
    {
        [SerializeField] private Button facebookButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button signInButton;
        [SerializeField] private Button termsOfUseButton;
        [SerializeField] private Button privacyPolicyButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Toggle newsletterToggle;
        [SerializeField] private Text errorText;

        private void Start()
        {
            facebookButton.onClick.AddListener(onClickFacebookButton);
            signUpButton.onClick.AddListener(onClickSignUpButton);
            signInButton.onClick.AddListener(presenter.OnClickSignInButton);
            termsOfUseButton.onClick.AddListener(presenter.OnClickTermsOfUseButton);
            privacyPolicyButton.onClick.AddListener(presenter.OnClickPrivacyPolicyButton);
            backButton.onClick.AddListener(presenter.OnClickBackButton);
        }

        public void SetData(bool isGuestUser)
        {
            // The back button shows only for guests.
            backButton.gameObject.SetActive(isGuestUser);
            // Clears any error left from an earlier showing.
            ShowError(string.Empty);
        }

        private void onClickFacebookButton()
        {
            // Only the Facebook path clears the error here; the sign-up click passes straight on.
            ShowError(string.Empty);
            presenter.OnClickFacebookButton(newsletterToggle.isOn);
        }

        private void onClickSignUpButton()
        {
            presenter.OnClickSignUpButton(newsletterToggle.isOn);
        }

        /// <summary>
        /// An empty message hides the error line.
        /// </summary>
        public void ShowError(string message)
        {
            errorText.text = message;
            errorText.gameObject.SetActive(!string.IsNullOrEmpty(message));
        }

        /// <summary>
        /// Locks the buttons while the Facebook sign-in is pending.
        /// </summary>
        public void SetLoadingState(bool state)
        {
            // The terms and privacy buttons and the newsletter toggle stay usable while loading.
            facebookButton.interactable = !state;
            signUpButton.interactable = !state;
            signInButton.interactable = !state;
            backButton.interactable = !state;
        }
    }
}
