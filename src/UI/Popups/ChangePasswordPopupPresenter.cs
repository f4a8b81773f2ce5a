/*
 * Locks the view, sends the old and new password through UserService, and turns the result into
 * one of two events carrying a message for the caller to show: a fixed notice on success, the
 * error's own message on failure.
 */
using System;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// Sends the password change; success hides the popup, failure leaves it open for a retry.
    /// </summary>
    public class ChangePasswordPopupPresenter : Presenter<ChangePasswordPopup>
    {
        private const string passwordChangedMessage = "Your password has been changed";

        private UserService userService;

        public ChangePasswordPopupPresenter(ChangePasswordPopup view, UserService userService) : base(view)
        {
            this.userService = userService;
        }

        public event Action<string> OnPasswordChanged;
        public event Action<string> OnErrorOccurred;

        public void SetSoundFxState(bool state)
        {
            View.SoundFxState = state;
        }

        public void OnClickChangeButton(string oldPassword, string newPassword)
        {
            // Locking first stops a second tap from sending another request while this one is
            // pending.
            View.SetLoadingState(true);
            userService.ChangePassword(oldPassword, newPassword).OnSuccess(delegate
            {
                // The inputs are not unlocked on success because the popup is hidden.
                View.Hide();
                OnPasswordChanged?.Invoke(passwordChangedMessage);
            }).OnFail(delegate(Exception error)
            {
                // Unlocks the inputs so the player can correct them and tap change again.
                View.SetLoadingState(false);
                OnErrorOccurred?.Invoke(error.Message);
            });
        }

        public void OnClickCloseButton()
        {
            View.Hide();
        }
    }
}
