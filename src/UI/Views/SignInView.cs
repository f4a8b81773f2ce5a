using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for signing in with e-mail and password, with forgot-password and back.
    /// </summary>
    public class SignInView : View<SignInViewPresenter>
    {
        [SerializeField] private InputField emailInputField;
        [SerializeField] private InputField passwordInputField;
        [SerializeField] private Button signInButton;
        [SerializeField] private Button forgotPasswordButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Text errorText;

        private void Start()
        {
            signInButton.onClick.AddListener(onClickSignInButton);
            forgotPasswordButton.onClick.AddListener(presenter.OnClickForgotPasswordButton);
            backButton.onClick.AddListener(presenter.OnClickBackButton);
            ShowError(string.Empty);
        }

        private void onClickSignInButton()
        {
            ShowError(string.Empty);
            presenter.OnClickSignInButton(emailInputField.text, passwordInputField.text);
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
        /// Locks the inputs while the sign-in request is pending.
        /// </summary>
        public void SetLoadingState(bool state)
        {
            emailInputField.interactable = !state;
            passwordInputField.interactable = !state;
            signInButton.interactable = !state;
            forgotPasswordButton.interactable = !state;
            backButton.interactable = !state;
        }
    }
}
