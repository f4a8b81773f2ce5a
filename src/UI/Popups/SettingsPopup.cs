/*
 * Presents music and sound toggles, link buttons and an OK button, and forwards each action to
 * SettingsPopupPresenter. The two sliders act as on/off switches that hold only 0 or 1: Start sets
 * them from the injected SoundManager, and each ToggleClick flips its slider and reports the new
 * state as a bool. Sounds check SoundManager.SoundFxState at every call, so this view needs no
 * SetData. The toggle listeners added in Start are removed in OnDestroy.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DealOrNoDeal.UI.Popups
{
    public class SettingsPopup : View<SettingsPopupPresenter>
    {
        [SerializeField] private Transform popup;
        
        [SerializeField] private Button ixviRenButton;
        [SerializeField] private Button doubleButton;
        
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Slider soundSlider;

        [SerializeField] private Button gameRulesButton;
        [SerializeField] private Button privacyPolicyButton;
        [SerializeField] private Button termsButton;

        [SerializeField] private Button okButton;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip tapAudioClip;
        [SerializeField] private AudioClip popupAppearAudioClip;

        [SerializeField] private ToggleClick musicToggleClick;
        [SerializeField] private ToggleClick soundFxToggleClick;

        /// <summary>
        /// Filled by Zenject injection; Start reads it, so injection must be finished before Start
        /// runs.
        /// </summary>
        [Inject] private SoundManager soundManager;

        private void Start()
        {
            ixviRenButton.onClick.AddListener(onClickiWinButton);
            doubleButton.onClick.AddListener(onClickDoubleButton);

            gameRulesButton.onClick.AddListener(onClickGameRulesButton);
            privacyPolicyButton.onClick.AddListener(onClickPrivacyPolicyButton);
            termsButton.onClick.AddListener(onClickTermsButton);

            okButton.onClick.AddListener(onClickOkButton);

            // A state of true maps to 1 and false maps to 0.
            musicSlider.value = soundManager.MusicState ? 1 : 0;
            soundSlider.value = soundManager.SoundFxState ? 1 : 0;

            musicToggleClick.AddListener(onMusicToggleClicked);
            soundFxToggleClick.AddListener(onSoundFxToggleClicked);
        }

        void OnDestroy()
        {
            // Pairs with the two toggle AddListener calls in Start.
            musicToggleClick.RemoveListener(onMusicToggleClicked);
            soundFxToggleClick.RemoveListener(onSoundFxToggleClicked);
        }


        protected override void transitionShow(AsyncTask transition)
        {
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
            playSound(popupAppearAudioClip);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            // Moves the panel up to local Y 2300 and completes the hide transition when the tween
            // ends.
            popup.DOLocalMoveY(2300, 0.3f).OnComplete(transition.Success);
        }

        void onClickiWinButton()
        {
            // Handlers in this view call the presenter first and play the tap sound after.
            presenter.OnClickiWinButton();
            playSound(tapAudioClip);
        }

        void onClickDoubleButton()
        {
            presenter.OnClickDoubleButton();
            playSound(tapAudioClip);
        }

        void onMusicToggleClicked()
        {
            // Flips 0 to 1 and any other value to 0; for example, a slider at 1 becomes 0 and the
            // presenter receives false.
            musicSlider.value = musicSlider.value == 0 ? 1 : 0;
            presenter.OnMusicSliderValueChanged(musicSlider.value == 1);
            
            playSound(tapAudioClip);
        }

        void onSoundFxToggleClicked()
        {
            soundSlider.value = soundSlider.value == 0 ? 1 : 0;
            // This is the same flip as for music; the tap sound that follows checks
            // SoundManager.SoundFxState as it stands at that moment.
            presenter.OnSoundFXSliderValueChanged(soundSlider.value == 1);

            playSound(tapAudioClip);
        }

        void onClickGameRulesButton()
        {
            presenter.OnClickGameRulesButton();
            playSound(tapAudioClip);
        }

        void onClickPrivacyPolicyButton()
        {
            presenter.OnClickPrivacyPolicyButton();
            playSound(tapAudioClip);
        }

        void onClickTermsButton()
        {
            presenter.OnClickTermsButton();
            playSound(tapAudioClip);
        }

        void onClickOkButton()
        {
            presenter.OnClickOkButton();
            playSound(tapAudioClip);
        }

        void playSound(AudioClip audioClip)
        {
            // Reads the live SoundManager flag rather than a stored copy.
            if (soundManager.SoundFxState)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
