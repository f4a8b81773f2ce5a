using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the login flow sees of the user name step; the flow creates the account itself.
    /// </summary>
    public interface IUserNameViewPresentable
    {
        event Action<string> OnLetsGoSelected;
        event Action OnBackSelected;

        void ShowError(string message);
    }
}
