using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the login flow sees of the forgot-password screen.
    /// </summary>
    public interface IForgotPasswordViewPresentable
    {
        event Action OnBackSelected;
        event Action OnResetSuccess;
    }
}
