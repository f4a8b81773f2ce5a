/*
 * Relays the profile popup's button taps to outside listeners through four events and then hides
 * the view; the OK button only hides it. SetData passes straight through to the view.
 */
using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Popups
{
    public class ProfileSettingsPopupPresenter : Presenter<ProfileSettingPopup>, IProfileSettingsPopupPresentable
    {
        public ProfileSettingsPopupPresenter(ProfileSettingPopup view) : base(view) { }

        public event Action OnMyEnteredTournamentsSelected;
        public event Action OnChangePasswordSelected;
        public event Action OnLogOutSelected;
        public event Action OnMyAddressSelected;

        public void OnClickMyEnteredTournamentsButton()
        {
            // Subscribers run before the hide starts; with no subscribers, only the hide happens.
            OnMyEnteredTournamentsSelected?.Invoke();
            View.Hide();
        }

        public void OnClickMyAddressButton()
        {
            OnMyAddressSelected?.Invoke();
            View.Hide();
        }

        public void OnClickChangePassword()
        {
            OnChangePasswordSelected?.Invoke();
            View.Hide();
        }

        public void OnClickLogOutButton()
        {
            OnLogOutSelected?.Invoke();
            View.Hide();
        }

        public void OnClickOkButton() { View.Hide(); }

        public void SetData(bool isFbLogin, bool soundFxState) { View.SetData(isFbLogin, soundFxState); }
    }
}
