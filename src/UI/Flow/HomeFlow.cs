/*
 * Runs the home screen for a signed-in player. It shows the home view and loads available plays,
 * tournaments and delivery info in parallel. Once loading succeeds, it initializes in-app
 * purchases and checks the subscription before filling the view. Handlers on the view and on each
 * popup lead the player to prize selection, subscription purchase, settings, the winners list, the
 * address form or logout. Picking a prize goes through an optional ad and a play request, then
 * finish() ends the flow; logging out raises OnLogOut instead. Most handlers share the current
 * view reference, which is set to null whenever its events are removed, so several calls through
 * it use the null-conditional operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DCCommons.UI.Flow;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Response;
using DealOrNoDeal.Networking.Rest.Service;
using DealOrNoDeal.UI.Popups;
using DealOrNoDeal.UI.Views;
using CaltaBex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
    public partial class HomeFlow : BaseFlow
    {
        /// <summary>
        /// Zenject placeholder factory; the container supplies the constructor dependencies when
        /// the flow is created.
        /// </summary>
        public class Factory : PlaceholderFactory<HomeFlow>
        {
        }

        private UIManager uiManager;
        private PopupManager popupManager;
        private TournamentService tournamentService;
        private UserService userService;
        private IAPService iapService;
        private PlayerInfo playerInfo;

        /// <summary>
        /// The home view currently driven by this flow; each showHome call replaces it, and it is
        /// null after its events are removed.
        /// </summary>
        private IHomeViewPresentable homeViewPresentable;
        /// <summary>
        /// Won tournaments still to present; showMyWonTournaments walks through them with
        /// tournamentIndex as the cursor, one popup per entry.
        /// </summary>
        private List<TournamentInfo> wonTournaments;
        private int tournamentIndex;

        private SoundManager soundManager;
        private AdsManager adsManager;

        private AnalyticsService analyticsService;

        private LocalNotifications localNotifications;
        /// <summary>
        /// Raised after the player's data has been deleted and sound reset; unlike finish(), it
        /// leaves the decision about what comes next to the subscriber.
        /// </summary>
        public event Action OnLogOut;

        public HomeFlow(UIManager uiManager, PopupManager popupManager, TournamentService tournamentService,
            UserService userService, PlayerInfo playerInfo, SoundManager soundManager, AdsManager adsManager, 
            IAPService iapService, AnalyticsService analyticsService, LocalNotifications localNotifications)
        {
            this.uiManager = uiManager;
            this.popupManager = popupManager;
            this.tournamentService = tournamentService;
            this.userService = userService;
            this.playerInfo = playerInfo;
            this.soundManager = soundManager;
            this.adsManager = adsManager;
            this.iapService = iapService;
            this.analyticsService = analyticsService;
            this.localNotifications = localNotifications;
        }

        public override void Start()
        {
            showHome();
        }

        protected override void finish()
        {
            // Removing the view handlers here means later taps on the old home view no longer
            // reach this flow.
            base.finish();
            unsubscribeFromHomeViewPresentableEvents();
        }

        private AsyncTask loadData()
        {
            // The three requests start together, and showHome waits on the task that AsyncTask.All
            // builds from them.
            var userTask = userService.UpdateAvailablePlays();
            var tournamentTask = tournamentService.DownloadTournaments();
            var deliveryTask = userService.GetPlayerDeliveryInfo();

            // The finished-tournament check runs only after the plays refresh succeeds, and it is
            // not part of the combined task.
            userTask.OnSuccess(checkFinishedTournaments);

            tournamentTask.OnSuccess(delegate
            {
                // If the stored tournament id is not among the downloaded ones, it falls back to
                // the first entry the collection enumerates. For example, a stored id 7 against
                // downloaded ids {3, 5} becomes the first of those keys. An empty download leaves
                // the id as it was.
                if (tournamentService.Tournaments.Count > 0 &&
                    !tournamentService.Tournaments.ContainsKey(playerInfo.TournamentId))
                {
                    playerInfo.TournamentId = tournamentService.Tournaments.First().Key;
                }
            });


            return AsyncTask.All(new []{tournamentTask, userTask, deliveryTask });
        }
        /// <summary>
        /// Events are subscribed right away, before loading ends, so the view can raise them while
        /// the loading state is still showing. A home view shown before (back from the winners
        /// list) loses its handlers first.
        /// </summary>
        private void showHome()
        {
            unsubscribeFromHomeViewPresentableEvents();
            // The loading overlay goes up only after the new view exists, so the view is present
            // beneath it while data loads.
            homeViewPresentable = uiManager.ShowHomeView();
            uiManager.SetLoadingState(true);

            // IAP init and the subscription check run only after loading succeeds, because SetData
            // needs the subscription state. If the check fails, home shows the server's state and
            // the error.
            loadData().OnSuccess(delegate
            {
                iapService.Init().OnSuccess(delegate
                {
                    checkSubscription().OnSuccess(delegate
                    {
                        uiManager.SetLoadingState(false);
                        homeViewPresentable.SetData(iapService.IsAlreadySubscribed());
                    }).OnFail(delegate(Exception error)
                    {
                        uiManager.SetLoadingState(false);
                        homeViewPresentable.SetData(iapService.IsAlreadySubscribed());
                        showErrorPopup(error);
                    });
                });
            }).OnFail(delegate(Exception error)
            {
                uiManager.SetLoadingState(false);
                // Without loaded plays and tournaments, the play button is disabled rather than
                // left to start a game on stale data.
                homeViewPresentable.SetPlayButtonState(false);
                showErrorPopup(error);
            });

            homeViewPresentable.OnPlaySelected += onPlaySelected;
            homeViewPresentable.OnPrizeButtonSelected += showPrizePopup;
            homeViewPresentable.OnSettingsSelected += showSettingsPopup;
            homeViewPresentable.OnProfileSettingsSelected += showProfileSettingsPopup;
            homeViewPresentable.OnNoAdsSelected += onNoAdsSelected;
            homeViewPresentable.OnWinnersListSelected += showWinnersListView;
            homeViewPresentable.OnErrorOccurred += showErrorPopup;

            // Runs on every home visit, independently of whether loading succeeds.
            checkForRateUsPopup();
        }

        private void checkForRateUsPopup()
        {
            // Fires only at exactly two wins. Raising the count to 3 stops it from firing again on
            // later home visits unless something sets the count back to 2.
            if (playerInfo.WinCount == 2)
            {
                playerInfo.WinCount = 3;
                NativePopup.ShowRateUs();
            }
        }

        /// <summary>
        /// The winners view is shared with showMyTournamentHistory; only the last SetData flag
        /// differs (false here, true there). Back rebuilds home through showHome, which reloads all
        /// data.
        /// </summary>
        private void showWinnersListView()
        {
            var winnersView = uiManager.ShowWinnersView();

            winnersView.SetData(soundManager.SoundFxState, soundManager.MusicState, false);
            winnersView.OnBackSelected += showHome;
        }

        private void showMyTournamentHistory()
        {
            var myEnteredTournamentsView = uiManager.ShowWinnersView();

            myEnteredTournamentsView.SetData(soundManager.SoundFxState, soundManager.MusicState, true);
            myEnteredTournamentsView.OnBackSelected += showHome;
        }

        /// <summary>
        /// Can open from the home prize button or from onPlaySelected. A player may pick a prize
        /// here even without plays.
        /// </summary>
        private void showPrizePopup()
        {
            var prizePopup = popupManager.ShowPrizesPopup();
            
            // The flag is false only for a subscribed player with zero plays. For example, 0 plays
            // with a subscription gives false, while 0 plays without a subscription gives true.
            prizePopup.SetData(playerInfo.AvailablePlays > 0 || !iapService.IsAlreadySubscribed());
            
            prizePopup.OnWinnersListSelected += showWinnersListView;
            prizePopup.OnPrizeSelected += delegate(int prizeId)
            {
                // Without plays and without a subscription, a purchase must succeed before the
                // game starts. A failed purchase shows an error and leaves the prize popup open.
                if (playerInfo.AvailablePlays < 1 && !iapService.IsAlreadySubscribed())
                {
                    showSubscriptionPopup().OnSuccess(delegate
                    {
                        prizePopup.ClosePopup();
                        prepareToStartGame(prizeId);
                    }).OnFail(delegate(Exception error)
                    {
                        showErrorPopup(error);
                    });
                    
                }
                else
                {
                    prizePopup.ClosePopup();
                    prepareToStartGame(prizeId);
                }

            };
        }

        private void onPlaySelected()
        {
            // With no plays left, the subscription popup opens. A successful purchase there only
            // refreshes the home view and does not start a game.
            if (playerInfo.AvailablePlays > 0)
            {
                showPrizePopup();
            }
            else
            {
                analyticsService.OutOfGamesHit();
                showSubscriptionPopup().OnFail(delegate(Exception error)
                {
                    showErrorPopup(error);
                });
            }
        }

        private void onNoAdsSelected()
        {
            analyticsService.NoAdsHit();
            showSubscriptionPopup().OnFail(delegate(Exception error)
            {
                showErrorPopup(error);
            });
        }

        /// <summary>
        /// The loading overlay and the muted music stay on until startGame either finishes the flow
        /// or reports an error.
        /// </summary>
        private void prepareToStartGame(int prizeId)
        {
            uiManager.SetLoadingState(true);

            homeViewPresentable?.SetMusicState(false);

            // Only players without a subscription see an ad before the game starts.
            if (!iapService.IsAlreadySubscribed())
            {
                adsManager.ShowAd().OnComplete(delegate
                {
                    startGame(prizeId);
                });
            }
            else
            {
                startGame(prizeId);
            }
        }

        private void startGame(int prizeId)
        {
            // PlayForTournament takes no argument, so the chosen prize id is stored on playerInfo
            // before the call.
            playerInfo.TournamentId = prizeId;

            tournamentService.PlayForTournament().OnSuccess(delegate
            {
                // The loading overlay is cleared and the flow finishes only after the notification
                // check. A failed play request keeps the player on home with an error popup.
                checkForLocalNotification().OnSuccess(delegate
                {
                    uiManager.SetLoadingState(false);
                    finish();
                });
            }).OnFail(delegate(Exception error)
            {
                uiManager.SetLoadingState(false);
                showErrorPopup(error);
            });
            
            // The analytics event is sent right away, without waiting for the play request to
            // finish, using the prize name looked up by prizeId.
            analyticsService.GameStarted(tournamentService.Tournaments[prizeId].tournament.prize.name);
        }

        /// <summary>
        /// The returned task always succeeds, so startGame always goes on to finish. When a
        /// non-subscriber has exactly one play, plays are refreshed. If that leaves zero plays and
        /// a known next-play time, a notification is scheduled for three hours past that time. For
        /// example, with the next play at 14:00 and the current time 12:00, the delay is 5 h, or
        /// 18000 seconds. In every other case, any pending notification is cancelled.
        /// </summary>
        private AsyncTask checkForLocalNotification()
        {
            AsyncTask result = new AsyncTask();
            
            if (playerInfo.AvailablePlays == 1 && !iapService.IsAlreadySubscribed())
            {
                userService.UpdateAvailablePlays().OnSuccess(delegate
                {
                    if (playerInfo.AvailablePlays == 0 && playerInfo.NextAvailablePlayDateTime > DateTime.MinValue)
                    {
                        double withAdditionalTime = (playerInfo.NextAvailablePlayDateTime.AddHours(3) - DateTime.Now)
                            .TotalSeconds;
                        
                        localNotifications.SendPlaysReadyNotification(withAdditionalTime);
                    }

                    result.Success();
                }).OnFail(delegate(Exception error)
                {
                    // A failed refresh still succeeds, so a notification problem never blocks the
                    // game.
                    result.Success();
                });
            }
            else
            {
                localNotifications.CancelPlaysReadyNotification();
                result.Success();
            }

            return result;
        }

        private void showSettingsPopup()
        {
            var popup = popupManager.ShowSettingsPopup();

            // Music changes reach both the sound manager and the home view, while sound-effect
            // changes reach only the sound manager.
            popup.OnMusicStateChanged += delegate(bool state)
            {   
                soundManager.MusicState = state;
                homeViewPresentable?.SetMusicState(state);
            };
            popup.OnSoundFxStateChanged += delegate(bool state)
            {   
                soundManager.SoundFxState = state;
            };

            popup.OnGameRulesSelected += delegate { showUniWebViewPopup("Game Rules", Constants.GameRulesURL); };
            popup.OnPrivacyPolicySelected += delegate { showUniWebViewPopup("Privacy Policy", Constants.PrivacyPolicyURL); };
            popup.OnTermsSelected += delegate { showUniWebViewPopup("Terms", Constants.TermsURL); };
        }

        private void showUniWebViewPopup(string title, string url)
        {
            var popup = popupManager.ShowUniWebViewPopup();
            popup.SetData(title, url);
        }

        /// <summary>
        /// Finished entries whose value is null are treated as tournaments this player won, and
        /// those are shown one by one. If there are none, a single popup shows the winner of the
        /// tournament with the highest entry.
        /// </summary>
        private void checkFinishedTournaments()
        {
            tournamentService.GetFinishedTournaments().OnSuccess(delegate
            {
                if (tournamentService.FinishedTournaments.Count > 0)
                {
                    if (tournamentService.FinishedTournaments.ContainsValue(null))
                    {
                        wonTournaments = getMyWonTournaments();
                        tournamentIndex = 0;

                        showMyWonTournaments();
                    }
                    else
                    {
                        showTournamentWinnerPopup();
                    }
                }
            });
        }

        /// <summary>
        /// Each WOW tap calls this method again. It shows the next won tournament, marks it seen,
        /// and advances the cursor. For example, with two wins it shows popup 0, then popup 1, then
        /// reaches index 2, which equals Count. At that point, music is restored if enabled, and
        /// the address form opens if no delivery info exists.
        /// </summary>
        private void showMyWonTournaments()
        {
            if (tournamentIndex < wonTournaments.Count)
            {
                // Home music is muted while the won-tournament popups are up.
                homeViewPresentable.SetMusicState(false);

                var wonPopup = showMyWonTournamentPopup(wonTournaments[tournamentIndex]);
                wonPopup.SetMusicState(soundManager.MusicState, soundManager.SoundFxState);
                wonPopup.OnWOWSelected += showMyWonTournaments;

                tournamentService.TournamentSeen(wonTournaments[tournamentIndex].tournament.id);
                tournamentIndex++;
            }
            else
            {
                if (soundManager.MusicState)
                {
                    homeViewPresentable.SetMusicState(true);
                }
                if (!playerInfo.IsDeliveryInfoAvailable())
                {
                    showAddressPopup();
                }
            }
        }
        /// <summary>
        /// The form is prefilled from the stored delivery info. On submit, it writes each field
        /// into playerInfo.deliveryInfo, and SubmitPlayerDeliveryInfo takes no arguments, so it
        /// sends what is stored there.
        /// </summary>
        private void showAddressPopup()
        {
            var addressPopup = popupManager.ShowAddressPopup();

            addressPopup.SetSoundFxState(soundManager.SoundFxState);
            addressPopup.SetDeliveryInfo(playerInfo.deliveryInfo);
            addressPopup.OnSubmitSelected += delegate(string country, string address, string city, string state,
                string zipCode, string firstname, string lastName)
            {
                playerInfo.deliveryInfo.country = country;
                playerInfo.deliveryInfo.shippingAddress = address;
                playerInfo.deliveryInfo.city = city;

                // The state value goes to usStates when the country string equals the name of
                // Countries.US, and to caProvinces otherwise. The other field is set to null, so
                // only one region field is ever filled.
                if (country.Equals(AddressPopupPresenter.Countries.US.ToString()))
                {
                    playerInfo.deliveryInfo.usStates = state;
                    playerInfo.deliveryInfo.caProvinces = null;
                }
                else
                {
                    playerInfo.deliveryInfo.caProvinces = state;
                    playerInfo.deliveryInfo.usStates = null;
                }

                playerInfo.deliveryInfo.zip = zipCode;
                playerInfo.deliveryInfo.firstName = firstname;
                playerInfo.deliveryInfo.lastName = lastName;

                userService.SubmitPlayerDeliveryInfo();
            };

            addressPopup.OnErrorOccurred += delegate(string error) { showErrorPopup(new Exception(error)); };
        }

        private void showProfileSettingsPopup()
        {
            var popup = popupManager.ShowProfileSettingsPopup();

            // The first flag is true when FbId is not -1.
            popup.SetData(playerInfo.FbId != -1, soundManager.SoundFxState);

            popup.OnMyAddressSelected += showAddressPopup;
            popup.OnChangePasswordSelected += showChangePasswordPopup;
            popup.OnMyEnteredTournamentsSelected += showMyTournamentHistory;

            // Clears the stored player data, resets both sound settings to on, and removes the
            // view handlers before raising OnLogOut.
            popup.OnLogOutSelected += delegate
            {
                playerInfo.DeleateAllPlayerInfo();

                soundManager.SoundFxState = true;
                soundManager.MusicState = true;

                unsubscribeFromHomeViewPresentableEvents();
                
                OnLogOut?.Invoke();
            };
        }

        private void showChangePasswordPopup()
        {
            var popup = popupManager.ShowChangePasswordPopup();

            popup.SetSoundFxState(soundManager.SoundFxState);

            popup.OnErrorOccurred += delegate(string error) { showErrorPopup(new Exception(error)); };
            // The password-changed message also appears in the error popup, as a plain message
            // with an OK button.
            popup.OnPasswordChanged += delegate(string error) { showErrorPopup(new Exception(error)); };
        }

        /// <summary>
        /// Only the popup's fail and complete handlers settle the returned task. On completion, the
        /// purchase and its expiry date go to the server first. The task succeeds only once the
        /// server accepts them, and the home view then refreshes its subscription state.
        /// </summary>
        private AsyncTask showSubscriptionPopup()
        {
            AsyncTask result = new AsyncTask();
            
            var popup = popupManager.ShowSubscriptionPopup();

            popup.SetData(iapService.GetSubscriptionID(), soundManager.SoundFxState);

            popup.OnTermsSelected += delegate { showUniWebViewPopup("Terms", Constants.AppleTermsURL); };
            popup.OnPrivacyPolicySelected += delegate { showUniWebViewPopup("Privacy Policy", Constants.ApplePrivacyPolicyURL); };
            popup.OnSubscriptionFail += delegate(string errorMessage)
            {
                result.Fail(new Exception(errorMessage));
            };

            popup.OnSubscriptionComplete += delegate
            {
                Debug.Log("Home Flow Subscription completed");
                analyticsService.SubscriptionPurchased();
                uiManager.SetLoadingState(true);

                var dateTime = iapService.GetSubscriptionExpireDate();

                userService.PlayerSubscribed(dateTime).OnSuccess(delegate
                {
                    result.Success();
                    // The view may already be gone (after logout or finish) by the time the server
                    // replies.
                    homeViewPresentable?.SetData(iapService.IsAlreadySubscribed());
                    uiManager.SetLoadingState(false);
                }).OnFail(delegate(Exception error)
                {
                    result.Fail(error);
                    uiManager.SetLoadingState(false);
                });
            };
            return result;
        }

        private void showErrorPopup(Exception exception)
        {
            var popup = popupManager.ShowErrorPopup();

            var count = exception.Data.Count;
            // Equals(0) compares against a boxed int, so only a Status stored as int 0 gets the
            // Reload button, which reloads the active scene. Any other error gets OK.
            if (count > 0 && exception.Data.Contains("Status") && exception.Data["Status"].Equals(0))
            {
                popup.OnButtonClicked += delegate { SceneManager.LoadScene(SceneManager.GetActiveScene().name); };
                popup.SetData(exception.Message, soundManager.SoundFxState, "Reload");
            }
            else
            {
                popup.SetData(exception.Message, soundManager.SoundFxState, "OK");
            }
        }

        private MyWonTournamentPopupPresenter showMyWonTournamentPopup(TournamentInfo wonTournament)
        {
            var popup = popupManager.ShowMyWonTournamentPopup();

            // The last flag is true when the player has no delivery info yet.
            popup.SetTournamentInfo(wonTournament.tournament.prize.name, wonTournament.tournament.prize.imageUrl,
                !playerInfo.IsDeliveryInfoAvailable());

            return popup;
        }
        
        /// <summary>
        /// Collects the keys of null-valued entries in the order FinishedTournaments enumerates
        /// them.
        /// </summary>
        private List<TournamentInfo> getMyWonTournaments()
        {
            List<TournamentInfo> result = new List<TournamentInfo>();
            foreach (KeyValuePair<TournamentInfo, PlayerInfoResponse> finishedTournament in tournamentService
                .FinishedTournaments)
            {
                if (finishedTournament.Value == null)
                {
                    result.Add(finishedTournament.Key);
                }
            }

            return result;
        }

        private void showTournamentWinnerPopup()
        {
            var popup = popupManager.ShowTournamentWinnerPopup();
            popup.SetSoundFxState(soundManager.SoundFxState);
            popup.OnWinnersSelected += showWinnersListView;
            var finishedTournament = getTournamentWithHighEntry();
            popup.SetInfo(finishedTournament.Value.username, finishedTournament.Value.fbID,
                finishedTournament.Key.tournament.prize.name, finishedTournament.Key.tournament.prize.imageUrl);
            tournamentService.TournamentSeen(finishedTournament.Key.tournament.id);
        }

        private KeyValuePair<TournamentInfo, PlayerInfoResponse> getTournamentWithHighEntry()
        {
            var playedTournaments = tournamentService.FinishedTournaments;
            
            // The sentinel entry of -1 lets any tournament with entry 0 or more replace it. With
            // entries 4, 9 and 2, the result is the tournament with 9; on ties, the first one
            // found is kept.
            TournamentInfo highEntryTournament = new TournamentInfo{entry = -1};
            foreach (TournamentInfo tournament in playedTournaments.Keys)
            {
                if (tournament.entry > highEntryTournament.entry)
                {
                    highEntryTournament = tournament;
                }
            }

            PlayerInfoResponse playerInfoResponse = tournamentService.FinishedTournaments[highEntryTournament];
            // A non-empty FirstName overwrites username on the stored response object itself, so
            // the popup shows the first name.
            if (!String.IsNullOrEmpty(playerInfoResponse.FirstName))
            {
                playerInfoResponse.username = playerInfoResponse.FirstName;
            }
            return new KeyValuePair<TournamentInfo, PlayerInfoResponse>(highEntryTournament, playerInfoResponse);
        }

        private void unsubscribeFromHomeViewPresentableEvents()
        {
            // The null check makes a second call do nothing, because the reference is cleared
            // after its handlers are removed.
            if (homeViewPresentable != null)
            {
                homeViewPresentable.OnPlaySelected -= onPlaySelected;
                homeViewPresentable.OnPrizeButtonSelected -= showPrizePopup;
                homeViewPresentable.OnSettingsSelected -= showSettingsPopup;
                homeViewPresentable.OnProfileSettingsSelected -= showProfileSettingsPopup;
                homeViewPresentable.OnNoAdsSelected -= onNoAdsSelected;
                homeViewPresentable.OnWinnersListSelected -= showWinnersListView;
                homeViewPresentable.OnErrorOccurred -= showErrorPopup;
                homeViewPresentable = null;
            }
        }
    }
}
