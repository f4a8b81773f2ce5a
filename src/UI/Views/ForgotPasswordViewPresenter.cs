using System;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the forgot-password screen: asks the server to send a new password to the
    /// given e-mail.
    /// </summary>
    public class ForgotPasswordViewPresenter : Presenter<ForgotPasswordView>, IForgotPasswordViewPresentable
    {
        private UserService userService;

        public ForgotPasswordViewPresenter(ForgotPasswordView view, UserService userService) : base(view)
        {
            this.userService = userService;
        }

        public event Action OnBackSelected;
        public event Action OnResetSuccess;

        public void OnClickBackButton()
        {
            OnBackSelected?.Invoke();
        }

        /// <summary>
        /// Loading is ended before the error is shown, because ending it clears the error.
        /// </summary>
        public void OnClickSendButton(string email)
        {
            View.SetLoadingState(true);
            userService.ResetPassword(email).OnSuccess(delegate
            {
                View.SetLoadingState(false);
                OnResetSuccess?.Invoke();
            }).OnFail(delegate(Exception error)
            {
                View.SetLoadingState(false);
                View.SetErrorState(true, error.Message);
            });
        }
    }
}
