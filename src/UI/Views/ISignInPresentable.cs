using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the login flow sees of the sign-in screen.
    /// </summary>
    public interface ISignInPresentable
    {
        event Action OnSignInSuccess;
        event Action OnForgotSelected;
        event Action OnBackSelected;
    }
}
