using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the flows use of the settings popup: its toggle and page events.
    /// </summary>
    public interface ISettingsPopupPresentable
    {
        event Action<bool> OnMusicStateChanged;
        event Action<bool> OnSoundFxStateChanged;
        event Action OnGameRulesSelected;
        event Action OnPrivacyPolicySelected;
        event Action OnTermsSelected;
    }
}
