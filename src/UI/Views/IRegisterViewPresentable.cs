using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the login flow sees of the register screen.
    /// </summary>
    public interface IRegisterViewPresentable
    {
        event Action OnSignedInWithFB;
        event Action OnSignInSelected;
        event Action<bool> OnSignUpSelected;
        event Action OnTermsOfUseSelected;
        event Action OnPrivacyPolicySelected;
        event Action OnBackSelected;

        void SetData(bool isGuestUser);
    }
}
