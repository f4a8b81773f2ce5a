/*
 * Turns settings popup actions into events for outside listeners: two events carry the new music
 * or sound on/off state, and three signal a chosen info page. Two buttons open external web pages
 * directly, and OK hides the view; no action other than OK hides it.
 */
using System;
using DCCommons.UI.MVP;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace DealOrNoDeal.UI.Popups
{
    public class SettingsPopupPresenter : Presenter<SettingsPopup>, ISettingsPopupPresentable
    {
        public SettingsPopupPresenter(SettingsPopup view) : base(view) { }

        public event Action<bool> OnMusicStateChanged;
        public event Action<bool> OnSoundFxStateChanged;
        public event Action OnGameRulesSelected;
        public event Action OnPrivacyPolicySelected;
        public event Action OnTermsSelected;

        /// <summary>
        /// Application.OpenURL passes the address to the platform, so it opens outside the app.
        /// </summary>
        public void OnClickiWinButton() { Application.OpenURL("http://www.publisher.example"); }

        public void OnClickDoubleButton() { Application.OpenURL("http://www.studio.example/"); }

        public void OnClickGameRulesButton() { OnGameRulesSelected?.Invoke(); }
        public void OnClickPrivacyPolicyButton() { OnPrivacyPolicySelected?.Invoke(); }

        public void OnClickTermsButton() { OnTermsSelected?.Invoke(); }

        /// <summary>
        /// state is true when the slider now reads 1.
        /// </summary>
        public void OnMusicSliderValueChanged(bool state) { OnMusicStateChanged?.Invoke(state); }

        public void OnSoundFXSliderValueChanged(bool state) { OnSoundFxStateChanged?.Invoke(state); }

        public void OnClickOkButton() { View.Hide(); }
    }
}
