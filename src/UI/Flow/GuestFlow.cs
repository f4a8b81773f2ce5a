/*
 * Runs the home screen for a guest player. Start signs up a guest account when no "authToken" key
 * is stored; otherwise it shows home directly. After a successful sign-up the flow either shows
 * home, when SetData marked a log-out, or finishes at once. Showing home attaches handlers to a
 * new home view, then loads plays, IAP and subscription state into it and may prompt for a rating.
 * Play finishes the flow, while register and sign-in drop the home handlers and raise this flow's
 * events. homeViewPresentable is the shared state: its handlers are removed and the field nulled
 * before a new view replaces it and when the flow finishes.
 */
using System;
using DCCommons.UI.Flow;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;
using DealOrNoDeal.UI.Popups;
using DealOrNoDeal.UI.Views;
using CaltaBex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
    public partial class GuestFlow : BaseFlow
    {
        /// <summary>
        /// Shown on the home view in place of a user name.
        /// </summary>
        private const string guestName = "Register to win!";
        public class Factory : PlaceholderFactory<GuestFlow> { }

        public event Action OnRegisterSelected;
        public event Action OnSignInSelected;

        private UIManager uiManager;
        private PopupManager popupManager;
        private SoundManager soundManager;
        private AdsManager adsManager;
        private PlayerInfo playerInfo;
        private AnalyticsService analyticsService;
        private UserService userService;
        private IAPService iapService;
        private IHomeViewPresentable homeViewPresentable;
        /// <summary>
        /// Read only when guest sign-up succeeds. When true, the flow stays on the home screen;
        /// when false, the flow finishes straight away.
        /// </summary>
        private bool playerLogOut;

        public GuestFlow(
            UIManager uiManager,
            PopupManager popupManager,
            SoundManager soundManager,
            AdsManager adsManager,
            PlayerInfo playerInfo,
            AnalyticsService analyticsService,
            UserService userService,
            IAPService iapService
        )
        {
            this.uiManager = uiManager;
            this.popupManager = popupManager;
            this.soundManager = soundManager;
            this.adsManager = adsManager;
            this.playerInfo = playerInfo;
            this.analyticsService = analyticsService;
            this.userService = userService;
            this.iapService = iapService;
        }

        public override void Start()
        {
            // Only the presence of the key is checked; its value is not read here.
            if (!PlayerPrefs.HasKey("authToken"))
            {
                registerGuestUser();
            }
            else 
            {
                showHome();
            }
        }

        protected override void finish()
        {
            base.finish();
            // Ending the flow detaches every home-view handler, so home buttons no longer call
            // into this flow.
            unsubscribeFromHomeViewPresentableEvents();
        }

        public void SetData(bool playerLogOut)
        {
            this.playerLogOut = playerLogOut;
        }

        private void registerGuestUser()
        {
            uiManager.SetLoadingState(true);
            userService.SignUpAsGuest()
            .OnSuccess(() =>
            {
                uiManager.SetLoadingState(false);
                if (playerLogOut)
                {
                    showHome();
                }
                else 
                {
                    finish();
                }
            })
            .OnFail((Exception error) => 
            {
                // On sign-up failure the home screen is still shown, and the error popup opens
                // over it.
                uiManager.SetLoadingState(false);
                showHome();
                showErrorPopup(error);
            });
        }

        private void showHome()
        {
            // Handlers are removed in unsubscribeFromHomeViewPresentableEvents; returning from the
            // winners list calls showHome again, so the earlier home view's handlers go first.
            unsubscribeFromHomeViewPresentableEvents();
            homeViewPresentable = uiManager.ShowHomeView();
            homeViewPresentable.OnPlaySelected += prepareToStartGame;
            homeViewPresentable.OnPrizeButtonSelected += showRegisterPopup;
            homeViewPresentable.OnSettingsSelected += showSettingsPopup;
            homeViewPresentable.OnProfileSettingsSelected += showRegisterPopup;
            homeViewPresentable.OnNoAdsSelected += onNoAdsSelected;
            homeViewPresentable.OnWinnersListSelected += showWinnersList;
            // Data loading and the rate-us check run after the handlers are attached, so the new
            // view is already live while data loads.
            loadUserData();
            checkForRateUsPopup();
        }

        private void loadUserData()
        {
            uiManager.SetLoadingState(true);
            userService.UpdateAvailablePlays()
            .OnSuccess(() =>
            {
                // Subscription state is read only after plays update, IAP init and the
                // subscription check have all succeeded. If the check fails, home shows the
                // server's state and the error.
                iapService.Init()
                .OnSuccess(() => 
                {
                    checkSubscription()
                    .OnSuccess(() =>
                    {
                        homeViewPresentable.SetGuestData(guestName, iapService.IsAlreadySubscribed());
                        uiManager.SetLoadingState(false);
                    })
                    .OnFail((Exception error) =>
                    {
                        homeViewPresentable.SetGuestData(guestName, iapService.IsAlreadySubscribed());
                        uiManager.SetLoadingState(false);
                        showErrorPopup(error);
                    });
                });
            })
            .OnFail((Exception error) => 
            {
                // If the plays update fails, IAP is not initialised and the view is told the guest
                // is not subscribed.
                homeViewPresentable.SetGuestData(guestName, false);
                uiManager.SetLoadingState(false);
                showErrorPopup(error);
            });
        }

        private void checkForRateUsPopup()
        {
            // WinCount is moved from 2 to 3 before the prompt, so later home visits skip it.
            if (playerInfo.WinCount == 2)
            {
                playerInfo.WinCount = 3;
                NativePopup.ShowRateUs();
            }
        }

        private void showRegisterPopup()
        {
            IRegisterPopupPresentable registerPopup = popupManager.ShowRegisterPopup();
            registerPopup.SetData(soundManager.SoundFxState, false);
            registerPopup.OnRegisterSelected += () =>
            {
                // Neither choice calls finish; the flow only detaches from the home view and
                // leaves the next step to whoever handles the event.
                unsubscribeFromHomeViewPresentableEvents();
                OnRegisterSelected?.Invoke();
            };
            registerPopup.OnSignInSelected += () =>
            {
                unsubscribeFromHomeViewPresentableEvents();
                OnSignInSelected?.Invoke();
            };
        }

        private void onNoAdsSelected()
        {
            analyticsService.NoAdsHit();
            // Only failures need handling here; on success the subscription popup's own handler
            // refreshes the home view.
            showSubscriptionPopup().OnFail(showErrorPopup);
        }

        private void showSettingsPopup()
        {
            SettingsPopupPresenter settingsPopup = popupManager.ShowSettingsPopup();
            settingsPopup.OnMusicStateChanged += (bool state) =>
            {
                soundManager.MusicState = state;
                // The null-conditional skips the view update once the home view has been detached.
                homeViewPresentable?.SetMusicState(state);
            };
            settingsPopup.OnSoundFxStateChanged += (bool state) => 
            {
                soundManager.SoundFxState = state;
            };
            settingsPopup.OnGameRulesSelected += () => 
            {
                showUniWebViewPopup("Game Rules", Constants.GameRulesURL);
            };
            settingsPopup.OnPrivacyPolicySelected += () => 
            {
                showUniWebViewPopup("Privacy Policy", Constants.PrivacyPolicyURL);
            };
            settingsPopup.OnTermsSelected += () => 
            {
                showUniWebViewPopup("Terms", Constants.TermsURL);
            };
        }

        private void showWinnersList()
        {
            IWinnersViewPresentable winnersView = uiManager.ShowWinnersView();
            winnersView.SetData(soundManager.SoundFxState, soundManager.MusicState, false);
            winnersView.OnBackSelected += showHome;
        }

        private void showUniWebViewPopup(string title, string url)
        {
            IUniWebViewPopupPresentable uniWebViewPopup = popupManager.ShowUniWebViewPopup();
            uniWebViewPopup.SetData(title, url);
        }

        private AsyncTask showSubscriptionPopup()
        {
            // The returned task fails on a purchase error, or settles once the server has been
            // told about the purchase.
            AsyncTask result = new AsyncTask();
            ISubscriptionPopupPresentable subscriptionPopup = popupManager.ShowSubscriptionPopup();
            subscriptionPopup.SetData(iapService.GetSubscriptionID(), soundManager.SoundFxState);
            subscriptionPopup.OnTermsSelected += () => 
            {
                showUniWebViewPopup("Terms", Constants.AppleTermsURL);
            };
            subscriptionPopup.OnPrivacyPolicySelected += () => 
            {
                showUniWebViewPopup("Privacy Policy", Constants.ApplePrivacyPolicyURL);
            };
            subscriptionPopup.OnSubscriptionFail += (string errorMessage) => 
            {
                result.Fail(new Exception(errorMessage));
            };
            subscriptionPopup.OnSubscriptionComplete += () => 
            {
                Debug.Log("Guest Flow Subscription completed");
                analyticsService.SubscriptionPurchased();
                uiManager.SetLoadingState(true);
                // The expiry date reported by the IAP service is what gets sent to the user
                // service.
                DateTime subExpDate = iapService.GetSubscriptionExpireDate();
                userService.PlayerSubscribed(subExpDate)
                .OnSuccess(() =>
                {
                    // The task succeeds before the home view is refreshed; if the server call
                    // fails, the view keeps its old subscription state.
                    result.Success();
                    homeViewPresentable?.SetGuestData(guestName, iapService.IsAlreadySubscribed());
                    uiManager.SetLoadingState(false);
                })
                .OnFail((Exception error) => 
                {
                    result.Fail(error);
                    uiManager.SetLoadingState(false);
                });
            };
            return result;
        }

        private void showErrorPopup(Exception exception)
        {
            IErrorPopupPresentable errorPopup = popupManager.ShowErrorPopup();
            // An exception whose Data has "Status" equal to 0 gets a "Reload" button that reloads
            // the active scene. Every other error gets a plain "OK" button.
            if (exception.Data.Count > 0 && exception.Data.Contains("Status") && exception.Data["Status"].Equals(0))
            {
                errorPopup.OnButtonClicked += () => 
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                };
                errorPopup.SetData(exception.Message, soundManager.SoundFxState, "Reload");
            }
            else 
            {
                errorPopup.SetData(exception.Message, soundManager.SoundFxState, "OK");
            }
        }

        private void prepareToStartGame()
        {
            uiManager.SetLoadingState(true);
            // Home music is turned off before the game starts.
            homeViewPresentable?.SetMusicState(false);
            if (!iapService.IsAlreadySubscribed())
            {
                // Non-subscribers watch an ad first. OnComplete runs whether the ad succeeds or
                // fails and ignores the error, so the game starts either way.
                adsManager.ShowAd()
                .OnComplete((Exception error) =>
                {
                    analyticsService.GameStarted(string.Empty);
                    uiManager.SetLoadingState(false);
                    finish();
                });
            }
            else 
            {
                analyticsService.GameStarted(string.Empty);
                uiManager.SetLoadingState(false);
                finish();
            }
        }

        private void unsubscribeFromHomeViewPresentableEvents()
        {
            // The null check turns repeat calls, from finish and from register or sign-in, into
            // no-ops.
            if (homeViewPresentable != null)
            {
                homeViewPresentable.OnPlaySelected -= prepareToStartGame;
                homeViewPresentable.OnPrizeButtonSelected -= showRegisterPopup;
                homeViewPresentable.OnSettingsSelected -= showSettingsPopup;
                homeViewPresentable.OnProfileSettingsSelected -= showRegisterPopup;
                homeViewPresentable.OnNoAdsSelected -= onNoAdsSelected;
                homeViewPresentable.OnWinnersListSelected -= showWinnersList;
                // Clearing the field also makes the null-conditional view calls elsewhere skip
                // once the view has been detached.
                homeViewPresentable = null;
            }
        }
    }
}
