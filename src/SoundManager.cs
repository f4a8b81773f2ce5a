/*
 * Plays the game's music and effect clips through three AudioSources, choosing a clip for each
 * game event and starting it only when the matching setting is on. Two on/off settings, music and
 * sound effects, are kept in PlayerPrefs; Awake loads them, and a setting with no stored value
 * defaults to on and is written back. Every play method except PlayPlayNowSound checks MusicState.
 * The background source is shared by most events, so each call replaces whatever clip it held and
 * sets its own loop flag.
 */
using UnityEngine;

namespace DealOrNoDeal
{
	/// <summary>
	/// Sound manager for deal or no deal game.
	/// </summary>
    public class SoundManager : MonoBehaviour
    {
		#region FIELDS

        /// <summary>
        /// The title/win source also carries the lose tune and the crowd reactions; the additional
        /// source plays the chosen-briefcase clip and the play-now effect.
        /// </summary>
        [SerializeField] private AudioSource titleAndWinAudioSource;
		[SerializeField] private AudioSource backgroundAudioSource;
		[SerializeField] private AudioSource additionalAudioSource;
		
		[SerializeField] private AudioClip titleAndWinAudioClip;
		[SerializeField] private AudioClip loseAudioClip;
		[SerializeField] private AudioClip selectBriefcaseAudioClip;
		[SerializeField] private AudioClip chosenBriefcaseAudioClip;
		[SerializeField] private AudioClip startOpenBriefcaseAudioClip;
		[SerializeField] private AudioClip briefcaseOpenedGoodAudioClip;
		[SerializeField] private AudioClip briefcaseOpenedBadAudioClip;
		[SerializeField] private AudioClip crowdApplauseAudioClip;
		[SerializeField] private AudioClip crowdApplauseTepidAudioClip;
		[SerializeField] private AudioClip crowdDisappointedAudioClip;
		[SerializeField] private AudioClip phoneRingAudioClip;
		[SerializeField] private AudioClip bankerOfferBackgroundAudioClip;
		[SerializeField] private AudioClip dealChoiceAudioClip;
		[SerializeField] private AudioClip noDealChoiceAudioClip;
        [SerializeField] private AudioClip playNowAudioClip;

        /// <summary>
        /// PlayerPrefs keys for the two settings, stored as int 1 for on and 0 for off.
        /// </summary>
        private string musicKey = "music";
        private string soundKey = "sound";

        /// <summary>
        /// Backing fields; loadSettings writes these directly so that reading a stored value does
        /// not write it back again.
        /// </summary>
        private bool musicState;
        private bool soundFxState;

        public bool MusicState
        {
            get { return this.musicState; }
            set
            {
                this.musicState = value;
                // Each assignment through the property also stores the new value under musicKey.
                PlayerPrefs.SetInt(musicKey, this.musicState ? 1 : 0);
            }
        }

        public bool SoundFxState
        {
            get { return this.soundFxState; }
            set
            {
                this.soundFxState = value;
                PlayerPrefs.SetInt(soundKey, soundFxState ? 1 : 0);
            }
        }

        #endregion

        #region MONOBEHAVIOUR

		private void Awake()
		{
            // Loaded in Awake so the flags hold the stored values before any play method is called
            // on this object.
            this.loadSettings();
        }

		#endregion
		
		#region PUBLIC METHODS

        /// <summary>
        /// Play title and win sounds.
        /// </summary>
        public void PlayTitleAndWinSound()
		{
			if (this.MusicState)
			{
                titleAndWinAudioSource.clip = titleAndWinAudioClip;
                titleAndWinAudioSource.Play();
			}
        }

        /// <summary>
        /// Play briefcase choice sounds.
        /// </summary>
        public void PlayBriefcaseChoiceBackgroundSound()
		{
			if (this.MusicState)
			{
				backgroundAudioSource.clip = selectBriefcaseAudioClip;
				// Looping keeps the selection music going until another call swaps the clip or
				// stops the source.
				this.setBackgroundSoundsLoopState(true);
                backgroundAudioSource.Play();
			}
        }

        /// <summary>
        /// Play chosen briefcase sounds.
        /// </summary>
        public void PlayBriefcaseChosenSound()
		{
			if (this.MusicState)
			{
                additionalAudioSource.clip = chosenBriefcaseAudioClip;
                additionalAudioSource.Play();
			}
        }

        /// <summary>
        /// Play start briefcase opening sounds.
        /// </summary>
        public void PlayStartOpenBriefcaseSound(float delay = 0f)
		{
			if (this.MusicState)
			{
				backgroundAudioSource.clip = startOpenBriefcaseAudioClip;
				this.setBackgroundSoundsLoopState(false);
                // A delay of 0 seconds, the default, starts the clip at once.
                backgroundAudioSource.PlayDelayed(delay);
			}
        }

        /// <summary>
        /// Play briefcase opened sounds.
        /// </summary>
        public void PlayBriefcaseOpenedSound(int cash)
		{
            // Example: cash 5,000 gives applause and the good sting, 50,000 gives tepid applause
            // and still the good sting, and 100,000 or more gives the disappointed crowd and the
            // bad sting. The clips are assigned even when music is off; only playback is skipped.
            if (cash < 10000)
                titleAndWinAudioSource.clip = crowdApplauseAudioClip;
            else if (cash < 100000)
                titleAndWinAudioSource.clip = crowdApplauseTepidAudioClip;
            else
                titleAndWinAudioSource.clip = crowdDisappointedAudioClip;

			backgroundAudioSource.clip = (cash < 100000) ? briefcaseOpenedGoodAudioClip : briefcaseOpenedBadAudioClip;
			// Loop is cleared so the one-shot sting does not repeat after a looping clip was set
			// by an earlier call.
			this.setBackgroundSoundsLoopState(false);
			
			if (this.MusicState)
			{
				titleAndWinAudioSource.Play();
				backgroundAudioSource.Play();
			}
        }
		
        /// <summary>
        /// Play phone ring sounds.
        /// </summary>
        public void PlayPhoneRingSound()
		{
			if (this.MusicState)
			{
				backgroundAudioSource.clip = phoneRingAudioClip;
				this.setBackgroundSoundsLoopState(false);
                backgroundAudioSource.Play();
			}
        }

        /// <summary>
        /// Play banker offer sounds.
        /// </summary>
        public void PlayBankerOfferBackgroundSound()
		{
			if (this.MusicState)
			{
				backgroundAudioSource.clip = bankerOfferBackgroundAudioClip;
				this.setBackgroundSoundsLoopState(true);
                backgroundAudioSource.Play();
			}
        }

        /// <summary>
        /// Play deal or no deal sounds.
        /// </summary>
        public void PlayDealOrNoDealBackgroundSound(bool isDeal)
		{
			if (this.MusicState)
			{
				backgroundAudioSource.clip = (isDeal) ? dealChoiceAudioClip : noDealChoiceAudioClip;
				this.setBackgroundSoundsLoopState(false);
                backgroundAudioSource.Play();
			}
        }

        /// <summary>
        /// Play stop or keep/swap briefcase sounds.
        /// </summary>
        public void PlayStopKeepOrSwapBriefcaseSound(bool playStop)
		{
			if (this.MusicState)
			{
				// True restarts the looping banker-offer music; false clears the loop flag and
				// silences the background source.
				if (playStop)
				{
					this.PlayBankerOfferBackgroundSound();
				}
				else
				{
					this.setBackgroundSoundsLoopState(false);
					backgroundAudioSource.Stop();
				}
			}
        }

        /// <summary>
        /// Play last briefcases opened sounds.
        /// </summary>
        public void PlayLastCasesOpenedSound(bool isPlayerWin)
		{
			if (this.MusicState)
			{
				titleAndWinAudioSource.clip = (isPlayerWin) ? crowdApplauseAudioClip : crowdDisappointedAudioClip;
				backgroundAudioSource.clip = (isPlayerWin) ? briefcaseOpenedGoodAudioClip : briefcaseOpenedBadAudioClip;
                titleAndWinAudioSource.Play();
                backgroundAudioSource.Play();
			}
        }
		
        /// <summary>
        /// Play game finished sounds.
        /// </summary>
        public void PlayGameFinishedSound(bool isPlayerWin)
		{
			if (this.MusicState)
			{
                titleAndWinAudioSource.clip = (isPlayerWin) ? titleAndWinAudioClip : loseAudioClip;
                titleAndWinAudioSource.Play();
			}
        }

        /// <summary>
        /// Play play now sounds.
        /// </summary>
        public void PlayPlayNowSound()
        {
            // The only method gated on the sound-effects setting rather than on music.
            if (this.SoundFxState)
            {
                additionalAudioSource.clip = playNowAudioClip;
                additionalAudioSource.Play();
            }
        }

        /// <summary>
        /// Stop all sounds.
        /// </summary>
        public void StopAllSounds()
		{
            // Only the title/win and background sources are stopped; a clip on the additional
            // source plays on.
            titleAndWinAudioSource.Stop();
            backgroundAudioSource.Stop();
        }

		#endregion
		
		#region PRIVATE METHODS

		private void setBackgroundSoundsLoopState(bool state)
		{
			// The loop flag is written only when it differs from the current value.
			if (backgroundAudioSource.loop != state)
			{
				backgroundAudioSource.loop = state;
			}
        }
        
        private void loadSettings()
        {
            // Any stored value other than 1 reads as off; a missing key goes through the property,
            // so the default of on is also stored.
            if (PlayerPrefs.HasKey(this.musicKey))
            {
                this.musicState = PlayerPrefs.GetInt(this.musicKey) == 1;
            }
            else
            {
                this.MusicState = true;
            }
            
            if (PlayerPrefs.HasKey(this.soundKey))
            {
                this.soundFxState = PlayerPrefs.GetInt(this.soundKey) == 1;
            }
            else
            {
                this.SoundFxState = true;
            }
        }
        #endregion
    }
}
