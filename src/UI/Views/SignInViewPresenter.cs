using System;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the sign-in screen. It signs in through the user service and reports only
    /// success; a failure is shown on the view.
    /// </summary>
    public class SignInViewPresenter : Presenter<SignInView>, ISignInPresentable
    {
        private UserService userService;

        public SignInViewPresenter(SignInView view, UserService userService) : base(view)
        {
            this.userService = userService;
        }

        public event Action OnSignInSuccess;
        public event Action OnForgotSelected;
        public event Action OnBackSelected;

        public void OnClickSignInButton(string email, string password)
        {
            View.SetLoadingState(true);
            userService.SignIn(email, password).OnSuccess(delegate
            {
                View.SetLoadingState(false);
                OnSignInSuccess?.Invoke();
            }).OnFail(delegate(Exception error)
            {
                View.SetLoadingState(false);
                View.ShowError(error.Message);
            });
        }

        public void OnClickForgotPasswordButton() { OnForgotSelected?.Invoke(); }

        public void OnClickBackButton() { OnBackSelected?.Invoke(); }
    }
}
