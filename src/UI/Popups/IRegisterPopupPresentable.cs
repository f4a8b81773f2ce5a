using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the guest and game flows use of the register invitation.
    /// </summary>
    public interface IRegisterPopupPresentable
    {
        event Action OnRegisterSelected;
        event Action OnMaybeLaterSelected;
        event Action OnSignInSelected;

        void SetData(bool soundFxState, bool isBeatBanker);
    }
}
