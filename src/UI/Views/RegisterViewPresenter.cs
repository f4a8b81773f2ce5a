/*
 * Runs the Facebook sign-in itself and forwards the other register buttons as events. The
 * newsletter choice from the view goes with both the Facebook request and the sign-up event.
 */
using System;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the register screen: Facebook sign-in runs here, every other button raises
    /// its event.
    /// </summary>
    public class RegisterViewPresenter : Presenter<RegisterView>, IRegisterViewPresentable
    {
        private UserService userService;

        public RegisterViewPresenter(RegisterView view, UserService userService) : base(view)
        {
            this.userService = userService;
        }

        public event Action OnSignedInWithFB;
        public event Action OnSignInSelected;
        public event Action<bool> OnSignUpSelected;
        public event Action OnTermsOfUseSelected;
        public event Action OnPrivacyPolicySelected;
        public event Action OnBackSelected;

        /// <summary>
        /// Only a guest may go back, to the game they came from.
        /// </summary>
        public void SetData(bool isGuestUser)
        {
            View.SetData(isGuestUser);
        }

        public void OnClickFacebookButton(bool newsletter)
        {
            // Locks the view before the request, and both callbacks unlock it, so either outcome
            // leaves the view usable.
            View.SetLoadingState(true);
            userService.SignInWithFB(newsletter).OnSuccess(delegate
            {
                View.SetLoadingState(false);
                // Unlocks before raising the event, so a listener acting on success already finds
                // the buttons enabled.
                OnSignedInWithFB?.Invoke();
            }).OnFail(delegate(Exception error)
            {
                View.SetLoadingState(false);
                // The exception's message is shown as is, and no event is raised, so the flow
                // hears only of success.
                View.ShowError(error.Message);
            });
        }

        public void OnClickSignInButton() { OnSignInSelected?.Invoke(); }

        public void OnClickSignUpButton(bool newsletter) { OnSignUpSelected?.Invoke(newsletter); }

        public void OnClickTermsOfUseButton() { OnTermsOfUseSelected?.Invoke(); }

        public void OnClickPrivacyPolicyButton() { OnPrivacyPolicySelected?.Invoke(); }

        public void OnClickBackButton() { OnBackSelected?.Invoke(); }
    }
}
