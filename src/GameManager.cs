/*
 * Runs one Deal or No Deal game in Unity as a state machine. Awake lays out 26 briefcases once,
 * and StartGame shuffles the cash amounts into them and resets the per-game state. Update then
 * polls input only in the states that accept it. Each entry routine sets a TelevisionHost
 * placeholder state while host and camera animations play, and a completion callback restores the
 * input state. A game runs from the first pick through rounds of case opening and banker offers,
 * and ends either on a Deal or on the keep-or-swap choice after round 9. Results leave through
 * events, and GameFinished records the reward and hides the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DealOrNoDeal.UI;
using DealOrNoDeal.UI.Views;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal
{
    /// <summary>
    /// Case numbers are 1-based throughout (CaseIndex, initialChosenBriefcaseIndex), while the
    /// cases list is 0-based, so lookups use caseIndex - 1; millionBriefcaseIndex is the one
    /// 0-based index kept in a field.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Raised when an opened case holds 1,000,000. The game then waits in Idle, with the round
        /// count unchanged, until ThrowBackMillionBriefcase or NotThrowBackMillionBriefcase is
        /// called.
        /// </summary>
        public event Action OnMillionBriefcaseOpened;
        /// <summary>
        /// Carries playerReward, which is 0 on a loss, after the host's closing line finishes.
        /// </summary>
        public event Action<int> OnGameEnded;
        /// <summary>
        /// Raised only on No Deal, with the round number before it is incremented.
        /// </summary>
        public event Action<int> OnRoundFinished;
        public bool isSubscriptionEnabled;

        [Inject] private PlayerInfo playerInfo;
        [Inject] private UIManager uiManager;

        [SerializeField] private GameState currentGameState;
        [SerializeField] private TelevisionHostController televisionHostController;

        /// <summary>
        /// Must match cash.Length and the number of cases Awake builds (6 + 7 + 6 + 7 = 26);
        /// mixMillion draws random indices below it.
        /// </summary>
        private int caseCount = 26;
        /// <summary>
        /// Ascending amounts, one per case. The order is kept because shuffling works on a copy.
        /// </summary>
        private int[] cash =
        {
            1, 5, 10, 15, 25, 50, 75, 100, 200, 300, 400, 500, 750, 1000,
            5000, 10000, 25000, 50000, 75000, 100000, 200000, 300000, 400000, 500000, 750000, 1000000
        };

        /// <summary>
        /// Returns the array itself rather than a copy, and the empty private setter ignores any
        /// assignment.
        /// </summary>
        public int[] Cash { get { return cash; } private set { } }

        [SerializeField] private List<Briefcase> cases = new List<Briefcase>();
        [SerializeField] private Briefcase briefcasePrefab;
        [SerializeField] private Transform briefcasesParent;
        /// <summary>
        /// A separate display object for the player's case: it copies CaseIndex and Cash from the
        /// picked grid case, which is then hidden but stays unopened in cases.
        /// </summary>
        [SerializeField] private Briefcase initialChosenBriefcase;
        /// <summary>
        /// Display object for the one remaining grid case at the final keep-or-swap step; it is
        /// filled the same way as initialChosenBriefcase.
        /// </summary>
        [SerializeField] private Briefcase lastBriefcase;

        /// <summary>
        /// Set to 1 on the first pick and incremented after each No Deal; reaching 10 switches to
        /// keep-or-swap.
        /// </summary>
        [SerializeField] private int round;
        /// <summary>
        /// Counts down as cases open; reaching 0 triggers the banker offer.
        /// </summary>
        [SerializeField] private int countOfCasesToOpen;

        [SerializeField] private CameraManager cameraManager;
        [SerializeField] private Transform gameEnvironmentModel;

        [SerializeField] private Transform dealButton;
        [SerializeField] private Transform dealButtonUpperBox;

        [SerializeField] private SoundManager soundManager;
        [SerializeField] private Transform confetti;

        [SerializeField] private EnvironmentAnimations environmentAnimations;

        /// <summary>
        /// The swipe start, updated on every move so rotation is applied in small increments;
        /// isTouchBegan blocks the mouse-style button press while a touch is in progress.
        /// </summary>
        private Vector2 startTouchPosition;
        private bool isTouchBegan;
        private IGameViewPresentable gameViewPresentable;

        private Banker banker = new Banker();

        private Vector3 firstCasePosition = new Vector3(-2.4f, 0.58f, 5.7f);
        private Vector3 briefcaseDeltaPosition = new Vector3(0.96f, 0.54f, 1.4f);
        /// <summary>
        /// 1-based number of the player's case, or -1 before the first pick.
        /// </summary>
        [SerializeField] private int initialChosenBriefcaseIndex = -1;

        /// <summary>
        /// The button's unpressed local height, the lid's resting angle in degrees, and the lid
        /// rotation in degrees for a swipe one full screen height long.
        /// </summary>
        private float dealButtonUnpressedYPosition = 0.945f;
        private float dealButtonUpperBoxOpenAngle = -2f;
        private float upperBoxRotationAngleDelta = 150f;

        private bool isFakeGame;
        /// <summary>
        /// Cleared when a case above 500000 is opened; bankerOfferState reads it for the host's
        /// reaction and then sets it back to true for the next round.
        /// </summary>
        private bool isGoodRound = true;
        /// <summary>
        /// Opening a case worth this much or more plays the disappointment animation.
        /// </summary>
        private int goodCashLimit = 100000;

        private void Awake()
        {
            Application.targetFrameRate = 60;
            currentGameState = GameState.Introduction;
            // Briefcases are built once per component lifetime; StartGame reuses them for every
            // game.
            instantiateBriefcases();
        }

        private void Update()
        {
            gameController();
        }

        /// <summary>
        /// Must run before any input is processed, because every state routine calls
        /// gameViewPresentable.
        /// </summary>
        public void StartGame(bool fakeGame, IGameViewPresentable gameViewPresentable)
        {
            this.gameViewPresentable = gameViewPresentable;
            televisionHostController.GameViewPresentable = gameViewPresentable;
            playerReward = 0;

            gameEnvironmentModel.gameObject.SetActive(true);
            gameObject.SetActive(true);

            initialChosenBriefcaseIndex = -1;
            initialChosenBriefcase.SetDefaults();
            initialChosenBriefcase.gameObject.SetActive(false);

            lastBriefcase.SetDefaults();
            lastBriefcase.gameObject.SetActive(false);

            // Shuffles cash and resets every case before state entry starts any animation that
            // shows them.
            initializeCashInBriefcases();

            environmentAnimations.PrepareForGame();
            // changeGameState runs the entry routine synchronously, so host and camera animations
            // start here.
            changeGameState(playerInfo.IsTutorialEnabled ? GameState.Introduction : GameState.InitialChoice);

            soundManager.PlayTitleAndWinSound();

            // Restores cases[i].CaseIndex == i + 1, which every caseIndex - 1 lookup relies on.
            setCaseIndexes();

            isFakeGame = fakeGame;
            // One counteroffer is allowed per game; only StartGame makes it available again.
            isCounterofferAvailable = true;
            millionBriefcaseIndex = -1;
        }

        /// <summary>
        /// Stores the requested state and runs its entry routine, which usually replaces it at once
        /// with TelevisionHost. The logged state can therefore differ from currentGameState
        /// afterwards. GameResult and EndGame have no entry routine.
        /// </summary>
        private void changeGameState(GameState newState)
        {
            switch (newState)
            {
                case GameState.Introduction:
                    currentGameState = GameState.Introduction;
                    introductionState();
                    break;

                case GameState.InitialChoice:
                    currentGameState = GameState.InitialChoice;
                    initialBriefcaseChoiceState();
                    break;

                case GameState.OpenCases:
                    currentGameState = GameState.OpenCases;
                    openBriefcasesState();
                    break;

                case GameState.BankerOffer:
                    currentGameState = GameState.BankerOffer;
                    bankerOfferState();
                    break;

                case GameState.KeepOrSwapBriefcases:
                    currentGameState = GameState.KeepOrSwapBriefcases;
                    keepOrSwapBriefcasesState();
                    break;

                case GameState.GameResult:
                    currentGameState = GameState.GameResult;
                    break;

                case GameState.EndGame:
                    currentGameState = GameState.EndGame;
                    break;
            }

            Debug.Log("Game State Changed " + newState);
        }

        /// <summary>
        /// Per-frame dispatch. Introduction, TelevisionHost, Idle, GameResult and EndGame do
        /// nothing, so clicks and swipes are ignored while animations run.
        /// </summary>
        private void gameController()
        {
            switch (currentGameState)
            {
                case GameState.Introduction:
                    break;

                case GameState.InitialChoice:
                    initialChoiceController();
                    break;

                case GameState.OpenCases:
                    briefcaseOpeningController();
                    break;

                case GameState.BankerOffer:
                    bankerOfferController();
                    break;

                case GameState.KeepOrSwapBriefcases:
                    keepOrSwapBriefcasesController();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Two separate callbacks: finishing the host intro moves on to InitialChoice, and
        /// finishing the camera sweep makes the host interruptible. Neither waits for the other.
        /// </summary>
        private void introductionState()
        {
            currentGameState = GameState.TelevisionHost;

            televisionHostController.IsHostInteruptble = false;
            televisionHostController.IntroductionState(playerInfo.UserName).OnSuccess(() =>
            {
                changeGameState(GameState.InitialChoice);
            });

            cameraManager.PlayGameHallAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
            });
        }

        private void initialBriefcaseChoiceState()
        {
            round = 1;
            // Input stays blocked until the stage focus animation succeeds; the host line does not
            // gate it.
            currentGameState = GameState.TelevisionHost;

            televisionHostController.IsHostInteruptble = false;
            televisionHostController.InitialChoiceState();

            cameraManager.PlayFocusOnStageAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
                currentGameState = GameState.InitialChoice;
            });

            environmentAnimations.AnimateModels();
            environmentAnimations.StartStairAnimation();
        }

        /// <summary>
        /// Any case on the Case layer can be picked here; nothing is opened, the pick only becomes
        /// the player's case.
        /// </summary>
        private void initialChoiceController()
        {
            int caseIndex = getChosenCaseIndex();

            if (caseIndex != -1)
            {
                soundManager.PlayBriefcaseChosenSound();

                initialChosenBriefcaseIndex = caseIndex;

                initialChosenBriefcase.CaseIndex = caseIndex;
                initialChosenBriefcase.Cash = cases[caseIndex - 1].Cash;
                initialChosenBriefcase.gameObject.SetActive(true);

                // The grid case is hidden but left unopened in cases, so later loops skip it by
                // comparing its number with initialChosenBriefcaseIndex.
                cases[caseIndex - 1].gameObject.SetActive(false);

                gameViewPresentable.SetInitialCaseIndex(caseIndex);

                // Blocks a second pick on the next frame until the host finishes and OpenCases is
                // entered.
                currentGameState = GameState.TelevisionHost;

                televisionHostController.IsHostInteruptble = false;
                televisionHostController.InitialBriefcaseChosen().OnSuccess(() =>
                {
                    changeGameState(GameState.OpenCases);
                });

                cameraManager.PlayFocusOnInitialBriefaceAnimation().OnSuccess(() =>
                {
                    televisionHostController.IsHostInteruptble = true;
                });

                // Runs after the Cash copy above, so fakeInitialChoiceState also sets the display
                // case directly.
                if (isFakeGame) fakeInitialChoiceState();
            }
        }

        /// <summary>
        /// After a No Deal (round &gt; 1) the camera plays the No Deal shot; otherwise it returns
        /// to the stage. Opening input resumes in either case only when that camera animation
        /// succeeds.
        /// </summary>
        private void openBriefcasesState()
        {
            setCountOfCasesToOpen();

            televisionHostController.IsHostInteruptble = false;
            currentGameState = GameState.TelevisionHost;

            televisionHostController.OpenCasesState(round).OnSuccess(() =>
            {
                soundManager.PlayBriefcaseChoiceBackgroundSound();
                gameViewPresentable.SetPlayerInfoUiState(true);
            });

            if (round > 1)
            {
                cameraManager.PlayNoDealAnimation().OnSuccess(() =>
                {
                    televisionHostController.IsHostInteruptble = true;
                    currentGameState = GameState.OpenCases;
                });
            }
            else
            {
                cameraManager.PlayBackToStageAnimation().OnSuccess(() =>
                {
                    televisionHostController.IsHostInteruptble = true;
                    currentGameState = GameState.OpenCases;
                });
            }
        }

        private void setCountOfCasesToOpen()
        {
            // Round 1 opens 6 cases, round 5 opens 2, round 6 opens 1, and rounds 7–9 are clamped
            // to 1. That is 6+5+4+3+2+1+1+1+1 = 24 of 26 cases, leaving the player's case and one
            // other for round 10.
            countOfCasesToOpen = 6 - round + 1;

            if (countOfCasesToOpen < 1)
                countOfCasesToOpen = 1;

            gameViewPresentable.SetCountOfCasesToOpen(countOfCasesToOpen);
        }

        /// <summary>
        /// Goes to Idle straight away so a second click during the camera focus cannot open another
        /// case. The player's own case and opened cases are not opened again.
        /// </summary>
        private void briefcaseOpeningController()
        {
            int caseIndex = getChosenCaseIndex();

            // A click on the hidden grid case of the player is rejected by comparing its number,
            // not by IsCaseOpened.
            if (caseIndex != -1 && caseIndex != initialChosenBriefcaseIndex && !cases[caseIndex - 1].IsCaseOpened)
            {
                soundManager.PlayBriefcaseChosenSound();
                gameViewPresentable.SetCashUiState(true);
                currentGameState = GameState.Idle;

                environmentAnimations.SetBriefcaseChoosingState();

                cameraManager.FocusOnBriefcase(cases[caseIndex - 1].transform.position).OnComplete((complete) =>
                {
                    openBriefcase(caseIndex);
                });
            }
        }

        private void openBriefcase(int caseIndex)
        {
            soundManager.PlayStartOpenBriefcaseSound();

            // Read before opening because the callbacks below need it. A value above 500000
            // (750000 or 1000000) marks the round as bad.
            int caseValue = cases[caseIndex - 1].Cash;
            if (caseValue > 500000) isGoodRound = false;

            // OnBriefcaseOpened fires when the amount is revealed (sounds, UI, reaction);
            // OnComplete fires after the animation ends and decides how play continues.
            cases[caseIndex - 1].OpenBriefCaseWithModel(1f).OnBriefcaseOpened(() =>
            {
                soundManager.PlayBriefcaseOpenedSound(caseValue);
                televisionHostController.PlayBriefcaseOpenedSound(caseValue);

                gameViewPresentable.BriefcaseOpened(caseIndex, caseValue);

                if (caseValue >= goodCashLimit)
                    environmentAnimations.Disappointment();
            }).OnComplete((complete) =>
            {
                if (caseValue == 1000000)
                {
                    // Stored 0-based for ThrowBackMillionBriefcase. briefcaseOpened is not called
                    // here, so the state stays Idle and the count is not decremented until a
                    // listener decides.
                    millionBriefcaseIndex = caseIndex-1;
                    if (OnMillionBriefcaseOpened != null) OnMillionBriefcaseOpened();
                }
                else
                {
                    briefcaseOpened();
                }
            });
        }

        /// <summary>
        /// Counts one opening and returns the camera to the stage, then goes to the offer when the
        /// count hits 0 or back to OpenCases otherwise.
        /// </summary>
        private void briefcaseOpened()
        {
            countOfCasesToOpen--;
            gameViewPresentable.SetCountOfCasesToOpen(countOfCasesToOpen);
            gameViewPresentable.SetCashUiState(false);

            cameraManager.FocusOnStage().OnSuccess(() =>
            {
                if (countOfCasesToOpen == 0)
                {
                    changeGameState(GameState.BankerOffer);
                }
                else
                {
                    currentGameState = GameState.OpenCases;
                    soundManager.PlayBriefcaseChoiceBackgroundSound();
                }

                environmentAnimations.StartStairAnimation();
            });
        }

        /// <summary>
        /// 0-based index of the opened 1,000,000 case, or -1 when none has been opened this game.
        /// </summary>
        private int millionBriefcaseIndex = -1;
        /// <summary>
        /// Requires millionBriefcaseIndex to be set by openBriefcase. The increment cancels the
        /// decrement in briefcaseOpened, so the thrown-back opening does not count toward the
        /// round.
        /// </summary>
        public void ThrowBackMillionBriefcase()
        {
            cases[millionBriefcaseIndex].CloseMillionBriefcase().OnSuccess(() => {
                mixMillion();
                countOfCasesToOpen++;
                briefcaseOpened();
            });
        }

        /// <summary>
        /// Rejection sampling: draws uniformly from 0..25 until it finds a case that is not the
        /// million case, not the player's case (converted to 0-based) and not opened, then swaps
        /// the two amounts. The million therefore moves to another closed grid case and never to
        /// the player's.
        /// </summary>
        private void mixMillion()
        {
            while (true)
            {
                int chosenIndex = UnityEngine.Random.Range(0, caseCount);
                if (chosenIndex != millionBriefcaseIndex
                    && chosenIndex != initialChosenBriefcaseIndex - 1
                    && !cases[chosenIndex].IsCaseOpened)
                {
                    Debug.Log("Change million case " + (millionBriefcaseIndex + 1) + " " + (chosenIndex + 1));
                    int tmpCash = cases[millionBriefcaseIndex].Cash;
                    cases[millionBriefcaseIndex].Cash = cases[chosenIndex].Cash;
                    cases[chosenIndex].Cash = tmpCash;
                    break;
                }
            }
        }

        /// <summary>
        /// Counts the million opening like any other.
        /// </summary>
        public void NotThrowBackMillionBriefcase()
        {
            briefcaseOpened();
        }

        private int bankerOffer;
        private int playerReward;

        private void bankerOfferState()
        {
            // The offer is computed from the whole cases list.
            bankerOffer = banker.GetOffer(cases);

            isCounterofferMode = false;

            // Lowers the button back to its unpressed height and sets the lid to its resting
            // angle, undoing the press or swipe animation of the previous offer.
            Vector3 pos = dealButton.localPosition;
            pos.y = dealButtonUnpressedYPosition;
            dealButton.localPosition = pos;

            pos = Vector3.zero;
            pos.x = dealButtonUpperBoxOpenAngle;
            dealButtonUpperBox.localEulerAngles = pos;

            gameViewPresentable.SetPlayerInfoUiState(false);

            televisionHostController.IsHostInteruptble = false;
            currentGameState = GameState.TelevisionHost;

            soundManager.PlayPhoneRingSound();

            // Captured now because isGoodRound is set back to true below, before the callback that
            // plays the offer sound runs.
            bool isBadRound = !isGoodRound;

            televisionHostController.BankerOfferState(isGoodRound).OnSuccess(() =>
            {
                cameraManager.PlayFocusOnButtonAnimation().OnSuccess(() =>
                {
                    gameViewPresentable.SetBankerOfferState(true, bankerOffer, playerInfo.IsTutorialEnabled,
                        isCounterofferAvailable);

                    televisionHostController.PlayBankerOfferSound(round, isBadRound);
                    soundManager.PlayBankerOfferBackgroundSound();
                    // The offer becomes interactive only after the host line and the camera focus
                    // on the button have both finished.
                    currentGameState = GameState.BankerOffer;
                });
            });

            isGoodRound = true;

            cameraManager.PlayBackToTableAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
            });
        }

        /// <summary>
        /// Counteroffer mode turns off both the button press and the swipe until the next offer.
        /// </summary>
        private void bankerOfferController()
        {
            if (!isCounterofferMode)
            {
                // GetMouseButton is true while the button is held, but DealOrNoDeal switches to
                // Idle, so this fires once. A touch still tracked from earlier frames suppresses
                // it so a swipe is not read as a press.
                if (Input.GetMouseButton(0) && isTouchBegan == false)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out RaycastHit hit))
                    {
                        Transform hitTransform = hit.transform;
                        if (hitTransform.gameObject.layer == LayerMask.NameToLayer("DealButton"))
                        {
                            DealOrNoDeal(true);
                        }
                    }
                }

                swipeInputController();
            }
        }

        private bool isCounterofferMode;
        public void SetCounterofferMode()
        {
            isCounterofferMode = true;
        }

        private bool isCounterofferAvailable;
        /// <summary>
        /// Spends the game's only counteroffer. If the banker accepts, the counteroffer replaces
        /// bankerOffer, so a deal pays that amount. A rejection is passed on as No Deal and starts
        /// the next round.
        /// </summary>
        public void SubmitCounteroffer(int counteroffer)
        {
            isCounterofferAvailable = false;
            currentGameState = GameState.Idle;
            bool isCounterofferAccepted = banker.Counteroffer(counteroffer);
            if (isCounterofferAccepted)
                bankerOffer = counteroffer;

            televisionHostController.IsHostInteruptble = true;
            televisionHostController.CounterofferState(isCounterofferAccepted).OnSuccess(() =>
            {
                DealOrNoDeal(isCounterofferAccepted);
            });
        }

        /// <summary>
        /// Only the first touch is read. Stationary and Canceled touches change nothing, and a
        /// canceled touch leaves isTouchBegan set.
        /// </summary>
        private void swipeInputController()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        isTouchBegan = true;
                        startTouchPosition = touch.position;
                        break;
                    case TouchPhase.Moved:
                        touchesMoved(touch.position);
                        break;
                    case TouchPhase.Ended:
                        isTouchBegan = false;
                        touchesEnded();
                        break;
                    case TouchPhase.Stationary:
                        break;
                    case TouchPhase.Canceled:
                        break;
                    default:
                        break;
                }
            }
        }

        private void touchesMoved(Vector3 pos)
        {
            float x = dealButtonUpperBox.localEulerAngles.x;
            // localEulerAngles returns 0..360, so 358 becomes -2 to allow comparison with negative
            // limits.
            x = x > 180f ? x - 360f : x;

            if (x > -90f && x < 0f)
            {
                // A fraction of screen height. Example: a height of 1000 and a drag of 200 px
                // downward give -0.2, or -30°, moving the lid from -2 to -32. Each short tween
                // lets the next move read an angle already near its target.
                float delta = (pos.y - startTouchPosition.y) / Screen.height;

                float rotation = x + (delta * upperBoxRotationAngleDelta);

                rotation = Mathf.Clamp(rotation, -88f, dealButtonUpperBoxOpenAngle);
                dealButtonUpperBox.DOLocalRotate(new Vector3(rotation, 0, 0), 0.04f);

                startTouchPosition = pos;
            }
        }

        private void touchesEnded()
        {
            float x = dealButtonUpperBox.localEulerAngles.x;
            x = x > 180f ? x - 360f : x;

            // How far the lid is from rest. Example: x = -60 gives 58, which is above 50, so No
            // Deal; x = -40 gives 38, so the lid springs back over 0.3 s.
            float finalAngle = dealButtonUpperBoxOpenAngle - x;

            if (finalAngle > 50f)
                DealOrNoDeal(false);
            else
                dealButtonUpperBox.DOLocalRotate(new Vector3(dealButtonUpperBoxOpenAngle, 0, 0), 0.3f);
        }

        /// <summary>
        /// Public so UI buttons can call it as well as the button press and swipe. Idle blocks
        /// further input until the button animation completes.
        /// </summary>
        public void DealOrNoDeal(bool deal)
        {
            gameViewPresentable.SetBankerOfferState(false, 0);

            soundManager.PlayDealOrNoDealBackgroundSound(deal);
            televisionHostController.PlayDealOrNoDealSound(deal);

            currentGameState = GameState.Idle;

            playDealOrNoDealAnimation(deal).OnComplete(() =>
            {
                if (deal)
                {
                    gameViewPresentable.SetDealUiState(true, bankerOffer);

                    televisionHostController.IsHostInteruptble = false;
                    currentGameState = GameState.TelevisionHost;

                    // Runs before the host reveal, so the reveal and endGameWithDeal see the
                    // changed amount.
                    if (isFakeGame) fakeDealState();

                    televisionHostController.DealState().OnSuccess(() =>
                    {
                        soundManager.PlayStartOpenBriefcaseSound(0f);

                        initialChosenBriefcase.OpenBriefcase(2f).OnBriefcaseOpened(() =>
                        {
                            StartCoroutine(endGameWithDeal());
                        });
                    });

                    cameraManager.PlayDealAnimation().OnSuccess(() =>
                    {
                        televisionHostController.IsHostInteruptble = true;
                    });
                }
                else
                {
                    if (OnRoundFinished != null) OnRoundFinished(round);
                    round++;
                    // A No Deal in round 9 makes round 10, which leads to keep-or-swap instead of
                    // more openings.
                    if (round < 10)
                        changeGameState(GameState.OpenCases);
                    else
                        changeGameState(GameState.KeepOrSwapBriefcases);
                }
            });
        }

        private Tweener playDealOrNoDealAnimation(bool isDeal)
        {
            if (isDeal)
                return dealButton.DOMoveY(0.925f, 1f);
            else
            {
                Vector3 pos = dealButtonUpperBox.localEulerAngles;
                // Turns the lid a further 90° from rest to -92°, keeping its y and z angles.
                pos.x = dealButtonUpperBoxOpenAngle - 90f;
                currentGameState = GameState.Idle;
                return dealButtonUpperBox.DOLocalRotate(pos, 1f);
            }
        }

        private IEnumerator endGameWithDeal()
        {
            playerReward = 0;

            // The deal wins only when the offer exceeds the case's amount. Example: offer 30000
            // against 10000 pays 30000, while against 50000 it pays 0.
            bool isPlayerWin = bankerOffer > initialChosenBriefcase.Cash;

            if (isPlayerWin) playerReward = bankerOffer;

            soundManager.PlayLastCasesOpenedSound(isPlayerWin);

            televisionHostController.IsHostInteruptble = false;
            currentGameState = GameState.TelevisionHost;

            // Holds the revealed amount on screen for 3 s before the result.
            yield return new WaitForSeconds(3f);

            setConfettiState(isPlayerWin);

            soundManager.PlayGameFinishedSound(isPlayerWin);

            gameViewPresentable.SetDealUiState(false, 0);
            gameViewPresentable.PlayerReward(isPlayerWin, playerReward);

            televisionHostController.DealResult(isPlayerWin, playerReward).OnSuccess(() =>
            {
                if (OnGameEnded != null) OnGameEnded(playerReward);
            });

            cameraManager.PlayGameHallAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
            });

            environmentAnimations.GameEnded(isPlayerWin);
        }

        /// <summary>
        /// Takes the first unopened grid case other than the player's, moves its number and amount
        /// to lastBriefcase, and hides the grid copy so only the two display cases remain.
        /// </summary>
        private void keepOrSwapBriefcasesState()
        {
            for (int i = 0; i < cases.Count; i++)
            {
                if (!cases[i].IsCaseOpened && cases[i].CaseIndex != initialChosenBriefcaseIndex)
                {
                    lastBriefcase.CaseIndex = cases[i].CaseIndex;
                    lastBriefcase.Cash = cases[i].Cash;

                    cases[i].gameObject.SetActive(false);
                    break;
                }
            }

            lastBriefcase.gameObject.SetActive(true);

            televisionHostController.IsHostInteruptble = false;
            currentGameState = GameState.TelevisionHost;

            televisionHostController.FinalDecisionState().OnSuccess(() =>
            {
                soundManager.PlayStopKeepOrSwapBriefcaseSound(true);
                gameViewPresentable.SetKeepOrSwapUiState(true);
                currentGameState = GameState.KeepOrSwapBriefcases;
            });

            cameraManager.PlayKeepOrSwapAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
            });
        }

        /// <summary>
        /// Clicking the player's case keeps it and clicking the other one swaps; hits on any other
        /// case number are ignored.
        /// </summary>
        private void keepOrSwapBriefcasesController()
        {
            int caseIndex = getChosenCaseIndex();
            if (caseIndex != -1)
            {
                if (caseIndex == initialChosenBriefcaseIndex)
                {
                    KeepOrSwapBriefcases(true);
                }
                else if (caseIndex == lastBriefcase.CaseIndex)
                {
                    KeepOrSwapBriefcases(false);
                }
            }
        }

        /// <summary>
        /// A swap exchanges both numbers and amounts between the two display cases, so afterwards
        /// initialChosenBriefcase always holds the player's final case. Both cases open together,
        /// and only lastBriefcase's reveal starts the end sequence.
        /// </summary>
        public void KeepOrSwapBriefcases(bool keep)
        {
            soundManager.PlayBriefcaseChosenSound();

            if (!keep)
            {
                int tmpCaseIndex = initialChosenBriefcaseIndex;
                initialChosenBriefcaseIndex = lastBriefcase.CaseIndex;
                initialChosenBriefcase.CaseIndex = initialChosenBriefcaseIndex;
                lastBriefcase.CaseIndex = tmpCaseIndex;

                int tmpCash = initialChosenBriefcase.Cash;
                initialChosenBriefcase.Cash = lastBriefcase.Cash;
                lastBriefcase.Cash = tmpCash;
            }

            if (isFakeGame) fakeKeepOrSwapState();

            gameViewPresentable.SetKeepOrSwapUiState(false);
            soundManager.PlayStopKeepOrSwapBriefcaseSound(false);

            televisionHostController.IsHostInteruptble = true;
            currentGameState = GameState.TelevisionHost;

            televisionHostController.KeepOrSwapCases(keep).OnSuccess(() =>
            {
                soundManager.PlayStartOpenBriefcaseSound(0f);

                initialChosenBriefcase.OpenBriefcase(2f);
                lastBriefcase.OpenBriefcase(2f).OnBriefcaseOpened(() =>
                {
                    StartCoroutine(endGameLastRound(keep));
                });
            });
        }

        private IEnumerator endGameLastRound(bool keep)
        {
            playerReward = 0;

            // The cash table values are distinct, so exactly one of the two cases wins. Example:
            // 400000 against 5000 pays 400000, while 5 against 750000 pays 0 and the UI shows
            // 750000.
            bool isPlayerWin = initialChosenBriefcase.Cash > lastBriefcase.Cash;

            if (isPlayerWin) playerReward = initialChosenBriefcase.Cash;

            soundManager.PlayLastCasesOpenedSound(isPlayerWin);

            televisionHostController.IsHostInteruptble = false;
            currentGameState = GameState.TelevisionHost;

            gameViewPresentable.SetCashUiState(false);

            yield return new WaitForSeconds(3f);

            setConfettiState(isPlayerWin);

            soundManager.PlayGameFinishedSound(isPlayerWin);

            gameViewPresentable.PlayerReward(isPlayerWin, isPlayerWin ? playerReward : lastBriefcase.Cash);

            televisionHostController.GameEnded(keep, isPlayerWin).OnSuccess(() =>
            {
                if (OnGameEnded != null) OnGameEnded(playerReward);
            });

            cameraManager.PlayGameHallAnimation().OnSuccess(() =>
            {
                televisionHostController.IsHostInteruptble = true;
            });

            environmentAnimations.GameEnded(isPlayerWin);
        }

        /// <summary>
        /// Called from outside after the result, typically after OnGameEnded. It passes the reward
        /// from the last game to PlayerInfo and hides the scene until the next StartGame.
        /// </summary>
        public void GameFinished()
        {
            gameEnvironmentModel.gameObject.SetActive(false);
            gameObject.SetActive(false);

            soundManager.StopAllSounds();

            playerInfo.GameFinished(playerReward);

            setConfettiState(false);
        }

        /// <summary>
        /// Four rows of 6, 7, 6 and 7 cases, numbered 1..26 row by row. Even rows start 0.7 further
        /// left and space cases 0.96 + 0.08 = 1.04 apart, so row 2 starts at x = -3.1. Each row
        /// also rises by 0.54 and moves back by 1.4.
        /// </summary>
        private void instantiateBriefcases()
        {
            Vector3 pos = firstCasePosition;

            int maxCasesCount = 7;

            int id = 1;

            for (int row = 1; row <= 4; row++)
            {
                float deltaPos;

                if (row % 2 == 0)
                {
                    maxCasesCount++;
                    pos.x -= 0.7f;
                    deltaPos = 0.08f;
                }
                else
                {
                    maxCasesCount--;
                    deltaPos = 0f;
                }

                for (int col = 1; col <= maxCasesCount; col++)
                {
                    Briefcase briefcase = Instantiate(briefcasePrefab, pos, Quaternion.identity, briefcasesParent);
                    briefcase.transform.name = "Case " + id;
                    briefcase.CaseIndex = id;
                    cases.Add(briefcase);

                    pos.x += briefcaseDeltaPosition.x + deltaPos;
                    id++;
                }

                pos.x = firstCasePosition.x;
                pos.y += briefcaseDeltaPosition.y;
                pos.z += briefcaseDeltaPosition.z;
            }
        }

        private void setCaseIndexes()
        {
            for (int i = 0; i < cases.Count; i++)
            {
                cases[i].CaseIndex = i + 1;
            }
        }

        /// <summary>
        /// Shuffles a copy so the cash table keeps its order. Random.Range with integers excludes
        /// its upper bound, so r is at most i and any case can keep its amount. Each swap also
        /// resets both cases touched; the last step, i = 0, resets index 0.
        /// </summary>
        private void initializeCashInBriefcases()
        {
            // The loop indexes cases by cash position, so cases must hold at least cash.Length
            // entries; Awake adds 26.
            int[] shuffledCash = new int[cash.Length];
            cash.CopyTo(shuffledCash, 0);

            for (int i = shuffledCash.Length - 1; i >= 0; i--)
            {
                int r = UnityEngine.Random.Range(0, i + 1);
                int tmpCash = shuffledCash[i];
                shuffledCash[i] = shuffledCash[r];
                shuffledCash[r] = tmpCash;

                cases[i].SetDefaults();
                cases[r].SetDefaults();

                cases[i].Cash = shuffledCash[i];
                cases[r].Cash = shuffledCash[r];
            }

            for (int i = 0; i < cases.Count; i++)
            {
                if (cases[i].Cash == 1000000)
                {
                    Debug.Log("Million briefcase index: " + (i + 1));
                }
            }
        }

        /// <summary>
        /// Reacts only in the frame the button goes down, so holding it cannot pick repeatedly. It
        /// returns -1 when there is no press, no hit, or the nearest hit is not on the Case layer.
        /// </summary>
        private int getChosenCaseIndex()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Case"))
                    {
                        return hit.transform.GetComponent<Briefcase>().CaseIndex;
                    }
                }
            }

            return -1;
        }

        private void setConfettiState(bool state)
        {
            // Calls SetActive only when the state actually changes.
            if (confetti.gameObject.activeSelf != state)
                confetti.gameObject.SetActive(state);
        }

        /// <summary>
        /// Moves the million into the player's pick. Example: picking case 7 holding 300 with the
        /// million in case 12 gives case 12 the 300, and case 7 and the display case 1000000. If
        /// the pick already holds it, the swap leaves it unchanged.
        /// </summary>
        private void fakeInitialChoiceState()
        {
            foreach (Briefcase @case in cases)
            {
                if (@case.Cash == 1000000)
                {
                    @case.Cash = cases[initialChosenBriefcaseIndex - 1].Cash;
                    cases[initialChosenBriefcaseIndex - 1].Cash = 1000000;
                    initialChosenBriefcase.Cash = 1000000;
                }
            }
        }

        /// <summary>
        /// Every unopened case below the offer, including the player's hidden grid case, swaps with
        /// the display case. The display case therefore ends with a value below the offer whenever
        /// one exists. Example: offer 20000, own 50000, unopened 100, 75000, 500 → own ends at 500,
        /// a win.
        /// </summary>
        private void fakeDealState()
        {
            foreach (Briefcase @case in cases)
            {
                if (!@case.IsCaseOpened)
                {
                    if (@case.Cash < bankerOffer)
                    {
                        int tmp = initialChosenBriefcase.Cash;
                        initialChosenBriefcase.Cash = @case.Cash;
                        @case.Cash = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after any swap, so the final held case ends with the larger amount and
        /// endGameLastRound reports a win.
        /// </summary>
        private void fakeKeepOrSwapState()
        {
            if (initialChosenBriefcase.Cash < lastBriefcase.Cash)
            {
                int tmp = initialChosenBriefcase.Cash;
                initialChosenBriefcase.Cash = lastBriefcase.Cash;
                lastBriefcase.Cash = tmp;
            }
        }
    }
}
