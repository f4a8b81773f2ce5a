/*
 * Forwards the user name step's clicks to the flow as events and shows the error the flow reports.
 * The entered name is passed on without any check here.
 */
using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the user name step of sign-up.
    /// </summary>
    public class UserNameViewPresenter : Presenter<UserNameView>, IUserNameViewPresentable
    {
        public UserNameViewPresenter(UserNameView view) : base(view) { }

        public event Action<string> OnLetsGoSelected;
        public event Action OnBackSelected;

        public void ShowError(string message)
        {
            View.ShowError(message);
        }

        public void OnClickLetsGoButton(string userName) { OnLetsGoSelected?.Invoke(userName); }

        public void OnClickBackButton() { OnBackSelected?.Invoke(); }
    }
}
