using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the home flow uses of the profile options popup.
    /// </summary>
    public interface IProfileSettingsPopupPresentable
    {
        event Action OnMyEnteredTournamentsSelected;
        event Action OnChangePasswordSelected;
        event Action OnLogOutSelected;
        event Action OnMyAddressSelected;

        void SetData(bool isFbLogin, bool soundFxState);
    }
}
