/*
 * Runs one game session from start to finish. Start shows the game view, wires its buttons to the
 * game manager, then starts the game and subscribes to the manager's million-briefcase, game-ended
 * and round-finished events. When the game ends, the path splits on guest versus registered
 * player. A registered player's result is submitted and a win may bring up a popup; a guest may be
 * asked to register, depending on a stored play counter. Each exit path calls finish, which tells
 * the manager the game is over and drops those three subscriptions, then raises one of this flow's
 * events so its owner can move on.
 */
using System;
using DCCommons.UI.Flow;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;
using DealOrNoDeal.UI.Popups;
using DealOrNoDeal.UI.Views;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
    public class GameFlow : BaseFlow
    {
        /// <summary>
        /// PlayerPrefs key holding the guest play count as text; checkGuestUserPlayCount reads it,
        /// adds one and writes it back.
        /// </summary>
        private const string guestUserPlayKey = "playCount";
        public class Factory : PlaceholderFactory<GameFlow> { }

        public event Action OnRegisterSelected;
        public event Action OnGameEnded;
        public event Action OnSignInSelected;

        private GameManager gameManager;
        private TournamentService tournamentService;
        private UIManager uiManager;
        private PopupManager popupManager;
        private PlayerInfo playerInfo;
        private SoundManager soundManager;
        private AnalyticsService analyticsService;
        private LocalNotifications localNotifications;
        private AdsManager adsManager;
        private IAPService iapService;
        private IGameViewPresentable gameViewPresentable;
        /// <summary>
        /// Set on the first million-briefcase event of a game, so the throw-back offer appears at
        /// most once per game; startGame resets it to false.
        /// </summary>
        private bool isMillionBriefcaseOpened;
        /// <summary>
        /// Round number at which onRoundFinished shows an ad, but only for players with the
        /// tutorial off and no subscription.
        /// </summary>
        private int mandatoryAdRound = 4;

        public GameFlow(
            UIManager uiManager,
            PopupManager popupManager,
            GameManager gameManager,
            TournamentService tournamentService,
            PlayerInfo playerInfo,
            SoundManager soundManager,
            AnalyticsService analyticsService,
            LocalNotifications localNotifications,
            AdsManager adsManager,
            IAPService iapService)
        {
            this.uiManager = uiManager;
            this.popupManager = popupManager;
            this.gameManager = gameManager;
            this.tournamentService = tournamentService;
            this.playerInfo = playerInfo;
            this.soundManager = soundManager;
            this.analyticsService = analyticsService;
            this.localNotifications = localNotifications;
            this.adsManager = adsManager;
            this.iapService = iapService;
        }

        /// <summary>
        /// showGameView must run first, because startGame passes the view it stores to the game
        /// manager.
        /// </summary>
        public override void Start()
        {
            showGameView();
            startGame();
        }

        protected override void finish()
        {
            // Removes the handlers that startGame added, so later game manager events no longer
            // reach this flow, and clears the view reference.
            base.finish();
            gameManager.GameFinished();
            gameManager.OnMillionBriefcaseOpened -= onMillionBriefcaseOpened;
            gameManager.OnGameEnded -= onGameEnded;
            gameManager.OnRoundFinished -= onRoundFinished;
            gameViewPresentable = null;
        }

        private void startGame()
        {
            isMillionBriefcaseOpened = false;
            // The tutorial flag and the view are handed to the manager before the three handlers
            // below are attached.
            gameManager.StartGame(playerInfo.IsTutorialEnabled, gameViewPresentable);

            gameManager.OnMillionBriefcaseOpened += onMillionBriefcaseOpened;
            gameManager.OnGameEnded += onGameEnded;
            gameManager.OnRoundFinished += onRoundFinished;
        }

        private void showGameView()
        {
            // Each view event forwards the player's choice to the game manager unchanged; this
            // flow adds no logic of its own.
            gameViewPresentable = uiManager.ShowGameView();
            gameViewPresentable.SetData(playerInfo.UserName, gameManager.Cash);
            gameViewPresentable.OnDealOrNoDealSelected += (bool dealOrNoDeal) => 
            {
                gameManager.DealOrNoDeal(dealOrNoDeal);
            };
            gameViewPresentable.OnKeepOrSwapSelected += (bool keepOrSwap) => 
            {
                gameManager.KeepOrSwapBriefcases(keepOrSwap);
            };
            gameViewPresentable.OnCounterofferSelected += () => 
            {
                gameManager.SetCounterofferMode();
            };
            gameViewPresentable.OnCounterofferSubmitSelected += (int counteroffer) => 
            {
                gameManager.SubmitCounteroffer(counteroffer);
            };
        }

        private void showYouWinPopup(int playerReward)
        {
            YouWinPopupPresenter youWinPopup = popupManager.ShowYouWinPopup();
            youWinPopup.SetSoundFxState(soundManager.SoundFxState);
            // The tournament is looked up by the player's TournamentId; checkForPrizeNotification
            // uses the same lookup.
            youWinPopup.SetData(playerReward, tournamentService.Tournaments[playerInfo.TournamentId]);
            youWinPopup.OnContinueSelected += () =>
            {
                finish();
                OnGameEnded?.Invoke();
            };
            // A completed boost submits the boost amount as a further result.
            youWinPopup.OnBoostComplete += (int boostAmount) => 
            {
                tournamentService.SubmitResult(boostAmount);
            };
        }

        private void checkForPrizeNotification()
        {
            TournamentItem tournament = tournamentService.Tournaments[playerInfo.TournamentId];
            // A prize notification is scheduled only for tournaments whose entry is empty or "0".
            if (String.IsNullOrEmpty(tournament.entry) || tournament.entry == "0")
            {
                localNotifications.SendPrizeNotification(tournament.tournament.prize.name, tournament.tournament.leftTime);
            }
        }

        private void onGameEnded(int playerReward)
        {
            // Analytics receives only a win flag: any reward above zero counts as a win.
            analyticsService.GameEnded(playerReward > 0);
            if (playerInfo.IsGuestUser)
            {
                gameEndedGuestUser(playerReward);
            }
            else 
            {
                gameEndedRegisteredUser(playerReward);
            }
        }

        private void gameEndedRegisteredUser(int playerReward)
        {
            // Results are submitted for every registered game, a zero reward included, before any
            // popup opens.
            tournamentService.SubmitResult(playerReward);
            if (playerReward > 0)
            {
                checkForPrizeNotification();
                showYouWinPopup(playerReward);
            }
            else 
            {
                finish();
                OnGameEnded?.Invoke();
            }
        }

        private void gameEndedGuestUser(int playerReward)
        {
            // Because of the short-circuit, the play counter advances only on winning guest games;
            // a losing game ends the flow without touching it.
            if (playerReward > 0 && checkGuestUserPlayCount())
            {
                // isBeatBanker is true whenever the tutorial is off.
                showRegisterPopup(!playerInfo.IsTutorialEnabled);
            }
            else 
            {
                finish();
                OnGameEnded?.Invoke();
            }
        }

        /// <summary>
        /// Returns true on the first counted play, when the key is created as "1", and on counts 2
        /// to 5. After that it returns true only when count + 1 is a multiple of 6. For example,
        /// count 6 gives 7 % 6 = 1, so false, while count 11 gives 12 % 6 = 0, so true; prompts
        /// then fall on counts 11, 17, 23 and so on.
        /// </summary>
        private bool checkGuestUserPlayCount()
        {
            if (PlayerPrefs.HasKey(guestUserPlayKey))
            {
                string playCount = PlayerPrefs.GetString(guestUserPlayKey);
                // The stored text must parse as an integer; a whole-number double written back by
                // ToString parses again on the next call.
                double playCountInt = Int64.Parse(playCount) + 1;
                PlayerPrefs.SetString(guestUserPlayKey, playCountInt.ToString());
                if (playCountInt <= 5)
                {
                    return true;
                }
                return (playCountInt + 1) % 6 == 0;
            }
            PlayerPrefs.SetString(guestUserPlayKey, "1");
            return true;
        }

        private void showRegisterPopup(bool isBeatBanker = false)
        {
            IRegisterPopupPresentable registerPopup = popupManager.ShowRegisterPopup();
            registerPopup.SetData(soundManager.SoundFxState, isBeatBanker);
            registerPopup.OnRegisterSelected += () =>
            {
                finish();
                OnRegisterSelected?.Invoke();
            };
            registerPopup.OnMaybeLaterSelected += () =>
            {
                finish();
                OnGameEnded?.Invoke();
            };
            registerPopup.OnSignInSelected += () =>
            {
                finish();
                OnSignInSelected?.Invoke();
            };
        }

        private void onMillionBriefcaseOpened()
        {
            // A second million-briefcase event in the same game skips the popup and declines the
            // throw-back at once.
            if (!isMillionBriefcaseOpened)
            {
                isMillionBriefcaseOpened = true;
                showThrowBackPopup();
            }
            else
            {
                gameManager.NotThrowBackMillionBriefcase();
            }
        }

        private void showThrowBackPopup()
        {
            IThrowBackPopupPresentable throwBackPopup = popupManager.ShowThrowBackPopup();
            throwBackPopup.SetSoundFxState(soundManager.SoundFxState);
            throwBackPopup.NoThanksSelected += () => 
            {
                gameManager.NotThrowBackMillionBriefcase();
            };
            throwBackPopup.WatchVideoSelected += () =>
            {
                // If the ad plays, the view animates the throw-back before the manager applies it.
                // If the ad fails, the outcome is the same as choosing no thanks.
                adsManager.ShowAd()
                .OnSuccess(() => 
                {
                    gameViewPresentable.ThrowBackMillion();
                    gameManager.ThrowBackMillionBriefcase();
                })
                .OnFail((Exception error) => 
                {
                    gameManager.NotThrowBackMillionBriefcase();
                });
            };
        }

        private void onRoundFinished(int round)
        {
            // Apart from the million throw-back, this is the only ad shown during play; its result
            // is not awaited.
            if (round == mandatoryAdRound && !playerInfo.IsTutorialEnabled && !iapService.IsAlreadySubscribed())
            {
                adsManager.ShowAd();
            } 
        }
    }
}
