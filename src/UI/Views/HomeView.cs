/*
 * Drives the home screen. Start wires each button to its presenter handler, and the presenter
 * fills the texts through the public setters. A countdown to the next free play runs in Update
 * from the seconds SetCountdown receives. When it runs out, the view zeroes itself and calls the
 * presenter, which may start it again. Showing the view asks the presenter to set the music, and
 * hiding it stops the music.
 */
using System;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// View for the home screen: player name, available plays, countdown to the next free play,
    /// total won and top prize, the menu buttons and the home music.
    /// </summary>
    public class HomeView : View<HomeViewPresenter>
    {
        [SerializeField] private Text userNameText;
        [SerializeField] private Text availablePlaysText;
        [SerializeField] private Text nextPlayText;
        [SerializeField] private Text totalWonText;
        [SerializeField] private Text topPrizeText;

        [SerializeField] private Button playButton;
        [SerializeField] private Button prizeButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button profileSettingsButton;
        [SerializeField] private Button noAdsButton;
        [SerializeField] private Button winnersListButton;

        [SerializeField] private AudioSource musicAudioSource;
        [SerializeField] private AudioSource tapAudioSource;
        [SerializeField] private AudioClip musicAudioClip;
        [SerializeField] private AudioClip tapAudioClip;

        /// <summary>
        /// Seconds left to the next free play, lowered every frame while isCountingDown is set.
        /// </summary>
        private float countdownSeconds;
        /// <summary>
        /// Gate for Update; only SetCountdown changes it, setting it true just for a positive time.
        /// </summary>
        private bool isCountingDown;

        private void Start()
        {
            playButton.onClick.AddListener(presenter.OnClickPlayButton);
            prizeButton.onClick.AddListener(presenter.OnClickPrizeButton);
            settingsButton.onClick.AddListener(presenter.OnClickSettingsButton);
            profileSettingsButton.onClick.AddListener(presenter.OnClickProfileSettingsButton);
            noAdsButton.onClick.AddListener(presenter.OnClickNoAdsButton);
            winnersListButton.onClick.AddListener(presenter.OnClickWinnersListButton);
        }

        /// <summary>
        /// Counts down in game time; reaching zero hands over to the presenter once.
        /// </summary>
        private void Update()
        {
            if (!isCountingDown)
            {
                return;
            }

            // Time.deltaTime follows Time.timeScale, so a time scale of zero freezes the
            // countdown.
            countdownSeconds -= Time.deltaTime;
            if (countdownSeconds > 0)
            {
                updateCountdownText();
            }
            else
            {
                // SetCountdown(0) clears isCountingDown and hides the text before the presenter is
                // called. Later frames therefore return early while the presenter's refresh is
                // pending, and OnCountdownFinished runs once per countdown.
                SetCountdown(0);
                presenter.OnCountdownFinished();
            }
        }

        protected override void transitionShow(AsyncTask transition)
        {
            // The presenter sets the music from the sound settings before the transition reports
            // success.
            presenter.OnShown();
            transition.Success();
        }

        protected override void transitionHide(AsyncTask transition)
        {
            // Music stops on every hide, whatever the sound settings say.
            SetMusicState(false);
            transition.Success();
        }

        public void SetPlayerData(string userName, int availablePlays, bool showNoAds)
        {
            userNameText.text = userName;
            SetAvailablePlays(availablePlays);
            noAdsButton.gameObject.SetActive(showNoAds);
        }

        public void SetAvailablePlays(int availablePlays)
        {
            availablePlaysText.text = availablePlays.ToString();
        }

        /// <summary>
        /// Guests see neither the top prize nor a total; a missing prize hides its line.
        /// </summary>
        public void SetPrizeAndTotal(bool state, string prizeName, double totalWon)
        {
            totalWonText.gameObject.SetActive(state);
            // N0 rounds to whole numbers with the current culture's group separator, e.g. 12345.6
            // gives "$12,346" under an English culture. The text is set even when the line is
            // hidden.
            totalWonText.text = "$" + totalWon.ToString("N0");
            // A null prize name hides the top-prize line even when state is true.
            topPrizeText.gameObject.SetActive(state && prizeName != null);
            topPrizeText.text = prizeName;
        }

        /// <summary>
        /// A time not ahead of now hides the countdown.
        /// </summary>
        public void SetCountdown(double seconds)
        {
            // Zero or negative seconds, e.g. a next-play time already past, stops Update and hides
            // the text.
            isCountingDown = seconds > 0;
            countdownSeconds = (float)seconds;
            nextPlayText.gameObject.SetActive(isCountingDown);
            updateCountdownText();
        }

        public void SetPlayButtonState(bool state)
        {
            playButton.interactable = state;
        }

        public void SetMusicState(bool state)
        {
            // A call while the music is already playing changes nothing, so the track is not
            // restarted.
            if (state && !musicAudioSource.isPlaying)
            {
                musicAudioSource.clip = musicAudioClip;
                musicAudioSource.loop = true;
                musicAudioSource.Play();
            }
            else if (!state)
            {
                musicAudioSource.Stop();
            }
        }

        public void PlayTapSound()
        {
            tapAudioSource.clip = tapAudioClip;
            tapAudioSource.Play();
        }

        /// <summary>
        /// Hours are not wrapped at a day, e.g. 26 hours shows "Next free play in 26:00:00".
        /// </summary>
        private void updateCountdownText()
        {
            // Rounds up and clamps at zero: 0.2 seconds left shows 00:00:01, and a negative
            // remainder shows 00:00:00.
            TimeSpan left = TimeSpan.FromSeconds(Math.Ceiling(Math.Max(countdownSeconds, 0)));
            nextPlayText.text = string.Format("Next free play in {0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours,
                left.Minutes, left.Seconds);
        }
    }
}
