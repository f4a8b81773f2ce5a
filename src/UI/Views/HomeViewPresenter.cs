/*
 * Connects the home screen to the player's data and the services. SetData or SetGuestData fills
 * the view and starts the countdown from the player's next-play time. When the view reports that
 * the countdown ended, the user service refreshes the plays and the countdown starts again from
 * the new time; a failure is raised as OnErrorOccurred. Each button plays a sound and raises its
 * own event, and each showing sets the music from the sound settings.
 */
using System;
using DCCommons.UI.MVP;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// Presenter for the home screen. It fills the view from the player's data, refreshes the
    /// plays when the countdown to the next free play ends, and raises an event per button.
    /// </summary>
    public class HomeViewPresenter : Presenter<HomeView>, IHomeViewPresentable
    {
        private UserService userService;
        private TournamentService tournamentService;
        /// <summary>
        /// Source of the name, plays, total won and next-play time; read again after
        /// UpdateAvailablePlays succeeds.
        /// </summary>
        private PlayerInfo playerInfo;
        private SoundManager soundManager;

        public HomeViewPresenter(HomeView view, UserService userService, TournamentService tournamentService,
            PlayerInfo playerInfo, SoundManager soundManager) : base(view)
        {
            this.userService = userService;
            this.tournamentService = tournamentService;
            this.playerInfo = playerInfo;
            this.soundManager = soundManager;
        }

        public event Action OnPlaySelected;
        public event Action OnPrizeButtonSelected;
        public event Action OnSettingsSelected;
        public event Action OnProfileSettingsSelected;
        public event Action OnNoAdsSelected;
        public event Action OnWinnersListSelected;
        public event Action<Exception> OnErrorOccurred;

        /// <summary>
        /// Needs the tournaments downloaded, for the top prize.
        /// </summary>
        public void SetData(bool isSubscribed)
        {
            // Null when the service returns no tournament; the ?. below then yields a null prize
            // name, which hides the top-prize line.
            TournamentItem topTournament = tournamentService.GetTournamentWithHighEntry();
            // The no-ads button shows only for players who are not subscribed.
            View.SetPlayerData(playerInfo.UserName, playerInfo.AvailablePlays, !isSubscribed);
            View.SetPrizeAndTotal(true, topTournament?.tournament.prize.name, playerInfo.TotalWinAmount);
            View.SetPlayButtonState(true);
            startCountdown();
        }

        public void SetGuestData(string name, bool isSubscribed)
        {
            // The guest's name comes from the caller, while the plays still come from playerInfo.
            View.SetPlayerData(name, playerInfo.AvailablePlays, !isSubscribed);
            // false hides both the total and the top prize.
            View.SetPrizeAndTotal(false, null, 0);
            View.SetPlayButtonState(true);
            startCountdown();
        }

        public void SetPlayButtonState(bool state)
        {
            View.SetPlayButtonState(state);
        }

        public void SetMusicState(bool state)
        {
            View.SetMusicState(state);
        }

        /// <summary>
        /// Each showing starts the home music when music is on.
        /// </summary>
        public void OnShown()
        {
            View.SetMusicState(soundManager.MusicState);
        }

        /// <summary>
        /// A new countdown starts only if the refreshed next-play time is still ahead.
        /// </summary>
        public void OnCountdownFinished()
        {
            userService.UpdateAvailablePlays().OnSuccess(delegate
            {
                View.SetAvailablePlays(playerInfo.AvailablePlays);
                // Restarts from the refreshed NextAvailablePlayDateTime. If that time is not ahead
                // of now, SetCountdown hides the countdown and no further refresh follows.
                startCountdown();
            }).OnFail(delegate(Exception error)
            {
                // On failure the countdown stays stopped; nothing here tries again.
                OnErrorOccurred?.Invoke(error);
            });
        }

        public void OnClickPlayButton()
        {
            // The play button sounds through the sound manager rather than through the tap-sound
            // check below.
            soundManager.PlayPlayNowSound();
            OnPlaySelected?.Invoke();
        }

        public void OnClickPrizeButton() { playTapSound(); OnPrizeButtonSelected?.Invoke(); }

        public void OnClickSettingsButton() { playTapSound(); OnSettingsSelected?.Invoke(); }

        public void OnClickProfileSettingsButton() { playTapSound(); OnProfileSettingsSelected?.Invoke(); }

        public void OnClickNoAdsButton() { playTapSound(); OnNoAdsSelected?.Invoke(); }

        public void OnClickWinnersListButton() { playTapSound(); OnWinnersListSelected?.Invoke(); }

        private void startCountdown()
        {
            // Local time on both sides, e.g. next play at 14:30 and now 14:00 gives 1800 seconds.
            // A passed time gives a negative value, which the view treats as no countdown.
            View.SetCountdown((playerInfo.NextAvailablePlayDateTime - DateTime.Now).TotalSeconds);
        }

        private void playTapSound()
        {
            if (soundManager.SoundFxState)
            {
                View.PlayTapSound();
            }
        }
    }
}
