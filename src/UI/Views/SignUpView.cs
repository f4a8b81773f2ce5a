/*
 * First sign-up step view. Start wires the buttons and hides the error line. A sign-up click
 * clears the error and hands the e-mail and password fields to the presenter. The presenter may
 * refill the fields or show a failure message from the flow.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for the first sign-up step: e-mail and password, with sign-in and back.
    /// </summary>
    public class SignUpView : View<SignUpViewPresenter>
    {
        [SerializeField] private InputField emailInputField;
        [SerializeField] private InputField passwordInputField;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button signInButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Text errorText;

        private void Start()
        {
            signUpButton.onClick.AddListener(onClickSignUpButton);
            signInButton.onClick.AddListener(presenter.OnClickSignInButton);
            backButton.onClick.AddListener(presenter.OnClickBackButton);
            // Hidden at start, so no placeholder text shows before the first failure.
            ShowError(string.Empty);
        }

        private void onClickSignUpButton()
        {
            ShowError(string.Empty);
            // Fields are passed exactly as typed; no check happens in this view.
            presenter.OnClickSignUpButton(emailInputField.text, passwordInputField.text);
        }

        public void SetInputFieldValues(string email, string password)
        {
            // Overwrites both fields, so passing empty strings clears them.
            emailInputField.text = email;
            passwordInputField.text = password;
        }

        /// <summary>
        /// An empty message hides the error line.
        /// </summary>
        public void ShowError(string message)
        {
            errorText.text = message;
            errorText.gameObject.SetActive(!string.IsNullOrEmpty(message));
        }
    }
}
