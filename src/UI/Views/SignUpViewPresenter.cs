using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the sign-up screen. It passes the entered e-mail and password on and shows
    /// the flow's failure message.
    /// </summary>
    public class SignUpViewPresenter : Presenter<SignUpView>, ISignUpViewPresentable
    {
        public SignUpViewPresenter(SignUpView view) : base(view) { }

        public event Action<string, string> OnSignUpSelected;
        public event Action OnSignInSelected;
        public event Action OnBackSelected;

        public void SetInputFieldValues(string email, string password)
        {
            View.SetInputFieldValues(email, password);
        }

        public void OnSignUpFail(string message)
        {
            View.ShowError(message);
        }

        public void OnClickSignUpButton(string email, string password) { OnSignUpSelected?.Invoke(email, password); }

        public void OnClickSignInButton() { OnSignInSelected?.Invoke(); }

        public void OnClickBackButton() { OnBackSelected?.Invoke(); }
    }
}
