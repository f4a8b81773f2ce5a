using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for choosing a user name, the last step of sign-up.
    /// </summary>
    public class UserNameView : View<UserNameViewPresenter>
    {
        [SerializeField] private InputField userNameInputField;
        [SerializeField] private Button letsGoButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Text errorText;

        private void Start()
        {
            letsGoButton.onClick.AddListener(onClickLetsGoButton);
            backButton.onClick.AddListener(presenter.OnClickBackButton);
            ShowError(string.Empty);
        }

        private void onClickLetsGoButton()
        {
            ShowError(string.Empty);
            presenter.OnClickLetsGoButton(userNameInputField.text);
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
