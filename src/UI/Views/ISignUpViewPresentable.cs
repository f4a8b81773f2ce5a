using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the login flow sees of the sign-up screen; the flow checks the e-mail itself.
    /// </summary>
    public interface ISignUpViewPresentable
    {
        event Action<string, string> OnSignUpSelected;
        event Action OnSignInSelected;
        event Action OnBackSelected;

        void SetInputFieldValues(string email, string password);
        void OnSignUpFail(string message);
    }
}
