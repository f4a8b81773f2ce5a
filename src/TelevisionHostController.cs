using DCCommons.Utils;
using DealOrNoDeal.UI.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal
{
	/// <summary>
	/// Television host controller.
	/// </summary>
	public class TelevisionHostController : MonoBehaviour
	{
		#region FIELDS

        /// <summary>
        /// Injected by Zenject; IntroductionState and DealResult read it for the tutorial flag and
        /// guest status.
        /// </summary>
        [Inject] private PlayerInfo playerInfo;

		// The constant texts that will be added in textHostQueue in sequential order.
		private string firstTutorialHostText = "Hidden inside each of 26\ncases is money ranging from\n$1 to $1,000,000!";
		/// <summary>
		/// These strings serve both as displayed text and as keys into hostSounds, so changing the
		/// wording here changes which clip is found.
		/// </summary>
		private string secondTutorialHostText = "Pick one case to keep. If your\ncase has more cash than the\nlast remaining case, you win\nentries into the sweepstakes!";
		private string thirdTutorialHostText = "You can also accept an offer from\nthe banker. If the accepted deal is\nhigher than what's in your case, you\nwin entries into the sweepstakes!";
		/// <summary>
		/// The player name goes between part 1 and part 2, so the full greeting is never an exact
		/// key; playHostSound finds its clip through Contains on part 1.
		/// </summary>
		private string introductionHostTextPart1 = "Welcome to the game ";
		private string introductionHostTextPart2 = ",\nAre you ready to play? It's\nDeal or No Deal!";
		private string initialChoiceHostText = "First, pick a briefcase to\nkeep for yourself!";
		private string briefcaseChosenHostText = "This case is yours to keep,\nunless you decide to accept\nthe banker's offer.";
		private string roundOneHostText = "Round one, choose cases\ncontaining low amounts to\nget a nice offer from the\nbanker!";
		private string playedGreatHostText = "You played great that round,\nlet's hear what the banker\nhas to say...";
		private string playedBadHostText = "I bet you're glad that round\nis over. Here comes the\nbanker's offer...";
		private string nextRoundHostText = "Time for the next round.\nChoose a case!";
		private string dealHostText = "You took the deal! Let's find\nout if you made the right\ndecision...";
		private string dealFailHostText = "The Banker got the better of\nyou. Try again to win some\nentries into the sweepstakes.";
		private string finalDecisionHostText = "Final decision, which case\nhas the higher dollar\namount?";
		private string keepCaseHostText = "Okay, you're hanging on to\nyour original case. Let's see\nwhat you got...";
		private string swapCaseHostText = "You've decided to switch\ncases! Did you make the\nright choice?";
		private string keptWinHostText = "You kept your original case\nand made a great deal!\nWay to stick to your guns!";
		private string keptFailHostText = "Oh, darn! Looks like you should've swapped cases.\nBetter luck next time!";
		private string swapWinHostText = "You swapped cases and\nmade a great deal! Enjoy\nthose winnings!";
		private string swapFailHostText = "Oh no! Your original case\nhad the higher dollar amount!\nBetter luck next time!";
		private string beatBankerHostText1 = "Congratulations.\nYou beat the banker and won\nthe game. ";
		private string beatBankerHostText2 = " entries will be entered into the sweepstakes!";
		private string beatBankerHostText3 = " entries would have been entered into a sweepstakes if you registered for a FREE account.";
		private string counterofferAccepted = "The banker accepted your counteroffer!";
		private string counterofferDeclined = "The banker declined your counteroffer.";

        // Television host queue of instructions.
        private Queue<string> televisionHostQueue = new Queue<string>();

		/// <summary>
		/// The state of the host, which offers game instruction.
		/// </summary>
		AsyncTask hostState;

		/// <summary>
		/// Set/Get the availability of interruptions.
		/// </summary>
		public bool IsHostInteruptble
		{
			set { isHostInteruptble = value; }
			get { return isHostInteruptble; }
		}

		/// <summary>
		/// When true, each left mouse button press or tap skips straight to the next queued line.
		/// </summary>
		[SerializeField] private bool isHostInteruptble;

		/// <summary>
		/// The game view presentable. 
		/// </summary>
		private IGameViewPresentable gameViewPresentable;

		/// <summary>
		/// Sets the game view presentable.
		/// </summary>
		/// <value>The game view presentable.</value>
		public IGameViewPresentable GameViewPresentable { set { this.gameViewPresentable = value; } }
		
		/* Cash value related to Good/Bad, for the purpose of beating host with nicer text */
		private int goodCashLimit = 100000;

		/// <summary>
		/// Times in seconds before the host hides on their own, used where the shown text has no
		/// clip length to go by.
		/// </summary>
		private float bankersOfferDelay = 5f;
		private float gameEndedDelay = 5f;
		private float counterofferDelay = 3f;

		[SerializeField] private SoundManager soundManager;

		private Coroutine autoHideCoroutine;
		private Coroutine callSuccessCoroutine;

        [SerializeField] private AudioSource audioSource;

		[SerializeField] private AudioClip firstTutorialAudioClip;
		[SerializeField] private AudioClip secondTutorialAudioClip;
		[SerializeField] private AudioClip thirdTutorialAudioClip;
		[SerializeField] private AudioClip introductionAudioClip;
		[SerializeField] private AudioClip initialChoiceAudioClip;
		[SerializeField] private AudioClip briefcaseChosenAudioClip;
		[SerializeField] private AudioClip roundOneAudioClip;
		[SerializeField] private AudioClip nextRoundAudioClip;
		[SerializeField] private AudioClip dealAudioClip;
		[SerializeField] private AudioClip dealFailAudioClip;
		[SerializeField] private AudioClip finalDecisionAudioClip;
		[SerializeField] private AudioClip keepCaseAudioClip;
		[SerializeField] private AudioClip swapCaseAudioClip;
		[SerializeField] private AudioClip keptWinAudioClip;
		[SerializeField] private AudioClip keptFailAudioClip;
		[SerializeField] private AudioClip swapWinAudioClip;
		[SerializeField] private AudioClip swapFailAudioClip;
		[SerializeField] private AudioClip beatBankerAudioClip;
		[SerializeField] private AudioClip eliminatedMillionAudioClip;
		[SerializeField] private AudioClip encouragement1AudioClip;
		[SerializeField] private AudioClip encouragement2AudioClip;
		[SerializeField] private AudioClip encouragement3AudioClip;
		[SerializeField] private AudioClip sympathy1AudioClip;
		[SerializeField] private AudioClip sympathy2AudioClip;
		[SerializeField] private AudioClip sympathy3AudioClip;
		[SerializeField] private AudioClip dealOrNoDealPromptAudioClip;
		[SerializeField] private AudioClip dealAcceptedAudioClip;
		[SerializeField] private AudioClip dealDeclined1AudioClip;
		[SerializeField] private AudioClip dealDeclined2AudioClip;
		[SerializeField] private AudioClip dealDeclined3AudioClip;
		[SerializeField] private AudioClip bankersOfferIsLowAudioClip;
		[SerializeField] private AudioClip bankersOfferIsHighAudioClip;
		[SerializeField] private AudioClip counterofferAcceptedAudioClip;
		[SerializeField] private AudioClip counterofferDeclinedAudioClip;

		/// <summary>
		/// Maps host text to its voice line. Lines with no entry, such as the kept/swap results and
		/// the played great/bad lines, show text with no voice.
		/// </summary>
		private Dictionary<string, AudioClip> hostSounds = new Dictionary<string, AudioClip>();
		
		#endregion
		
		#region METHODS

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so no two host texts added here may be equal.
		/// </summary>
		private void Awake()
		{
			hostSounds.Add(firstTutorialHostText, firstTutorialAudioClip);
			hostSounds.Add(secondTutorialHostText, secondTutorialAudioClip);
			hostSounds.Add(thirdTutorialHostText, thirdTutorialAudioClip);

			// Only part 1 is stored; the personalised greeting finds this clip through the
			// Contains check in playHostSound.
			hostSounds.Add(introductionHostTextPart1, introductionAudioClip);

			hostSounds.Add(initialChoiceHostText, initialChoiceAudioClip);
			hostSounds.Add(briefcaseChosenHostText, briefcaseChosenAudioClip);
			hostSounds.Add(roundOneHostText, roundOneAudioClip);
			hostSounds.Add(nextRoundHostText, nextRoundAudioClip);
			hostSounds.Add(dealHostText, dealAudioClip);
			hostSounds.Add(dealFailHostText, dealFailAudioClip);
			hostSounds.Add(finalDecisionHostText, finalDecisionAudioClip);
			hostSounds.Add(keepCaseHostText, keepCaseAudioClip);
			hostSounds.Add(swapCaseHostText, swapCaseAudioClip);
			// Win text adds the reward and a suffix after part 1, so it also finds its clip
			// through Contains rather than an exact key.
			hostSounds.Add(beatBankerHostText1, beatBankerAudioClip);
			hostSounds.Add(counterofferAccepted, counterofferAcceptedAudioClip);
			hostSounds.Add(counterofferDeclined, counterofferDeclinedAudioClip);
		}
		
		private void Update()
		{
			inputController();
		}

		/// <summary>
		/// Handling input actions.
		/// </summary>
		private void inputController()
		{
			if (isHostInteruptble && Input.GetMouseButtonDown(0))
			{
				televisionHostController();
			}
		}

		/// <summary>
		/// Television host controller, which offers the game instructions.
		/// </summary>
		private void televisionHostController()
		{
			// A tap cancels the pending timed advance so that one line is not skipped twice, by
			// the tap and then by the timer.
			if (callSuccessCoroutine != null)
			{
				StopCoroutine(callSuccessCoroutine);
				callSuccessCoroutine = null;
			}

			if (televisionHostQueue.Count > 0)
			{
				// showHost returns the line's clip length, music on or off, and -1 when a line has no
				// clip, so the wait becomes 0 seconds and the next line shows on the next frame. With
				// a 4 s clip the wait is 5 s.
				float timeToWait = showHost(true, televisionHostQueue.Dequeue()) + 1f;

				AsyncTask temp = new AsyncTask();
				temp.OnSuccess(televisionHostController);
				callSuccessCoroutine = StartCoroutine(callSuccessAfterSeconds(timeToWait, temp));
			}
			else
			{
				// An empty queue ends the sequence: hideHost hides the host and completes
				// hostState.
				hideHost();
			}
		}

		/// <summary>
		/// Shows the television host.
		/// </summary>
		/// <param name="state">Whether host is shown or not.</param>
		/// <param name="text">Text.</param>
		private float showHost(bool state, string text = "")
		{
            float length = -1f;

			if (this.gameViewPresentable != null)
				this.gameViewPresentable.SetTelevisionHostState(state, text);

			length = playHostSound(text);

			return length;
		}

		private float playHostSound(string hostText)
		{
			AudioClip audioClip = null;
			float clipLength = -1f;

			// An exact match is tried first; after that only the greeting and banker-win prefixes
			// are matched by Contains.
			if (hostSounds.ContainsKey(hostText))
			{
				audioClip = hostSounds[hostText];
			}
			else if (hostText.Contains(introductionHostTextPart1))
			{
				audioClip = hostSounds[introductionHostTextPart1];
			}
			else if (hostText.Contains(beatBankerHostText1))
			{
				audioClip = hostSounds[beatBankerHostText1];
			}
			
			if (audioClip != null)
			{
				// With music off the line is not played, but its length still times the text.
				if (!this.soundManager.MusicState)
				{
					clipLength = audioClip.length;
				}
				// If a line is already playing, the new one waits 1 s instead of cutting it off,
				// and that second is added to the returned length.
				else if (audioSource.isPlaying)
				{
					StartCoroutine(this.playSoundAfterSeconds(1f, audioClip));
					clipLength = audioClip.length + 1f;
				}
				else
				{
					audioSource.clip = audioClip;
					clipLength = audioClip.length;
					audioSource.Play();
				}
			}

			return clipLength;
		}

		private IEnumerator showHostWithDelay(float delay, bool state, string text = "")
		{
			yield return new WaitForSeconds(delay);
			showHost(state, text);
		}

		/// <summary>
		/// State, which introduces player and offers game instructions.
		/// </summary>
		/// <returns>The state.</returns>
		/// <param name="playerName">Player name.</param>
		public AsyncTask IntroductionState(string playerName)
		{
			// Enabling the component turns Update back on so taps can advance the host; hideHost
			// disables it again.
			base.enabled = true;
			hostState = new AsyncTask();

			televisionHostQueue.Enqueue(introductionHostTextPart1 + playerName + introductionHostTextPart2);

            if (this.playerInfo.IsTutorialEnabled)
            {
                televisionHostQueue.Enqueue(firstTutorialHostText);
                televisionHostQueue.Enqueue(secondTutorialHostText);
                televisionHostQueue.Enqueue(thirdTutorialHostText);
            }

			// Shows the first queued line at once; the rest follow by timer or by tap.
			televisionHostController();
			
			return hostState;
		}

		/// <summary>
		/// State, which informs the player about his first choice.
		/// </summary>
		/// <returns>The choice state.</returns>
		public AsyncTask InitialChoiceState()
		{
			base.enabled = true;
			hostState = new AsyncTask();

			// No auto-hide is started here, so the host stays up until something else hides it.
			showHost(true, initialChoiceHostText);

			return hostState;
		}

		/// <summary>
		/// State, which informs the player that his first choice is locked.
		/// </summary>
		public AsyncTask InitialBriefcaseChosen()
		{
			base.enabled = true;
			hostState = new AsyncTask();

			// Hides after the voice line's length, whether or not music is on.
			float delay = showHost(true, briefcaseChosenHostText);

			autoHideCoroutine = StartCoroutine(this.hideHostFromSeconds(delay));
			
			return hostState;
		}

		/// <summary>
		/// State, where user selects each of the 25 cases for each round.
		/// </summary>
		/// <returns>The cases state.</returns>
		public AsyncTask OpenCasesState(int round)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			showHost(true, (round > 1) ? nextRoundHostText : roundOneHostText);

			return hostState;
		}

		/// <summary>
		/// State, which makes banker to offer user a value.
		/// </summary>
		/// <returns>The offer state.</returns>
		public AsyncTask BankerOfferState(bool isGoodRound)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			// The text shows 0.3 s later, while the hide timer starts now, so the line stays up
			// for about 4.7 s.
			StartCoroutine(showHostWithDelay(0.3f, true, (isGoodRound == true) ? playedGreatHostText : playedBadHostText));
			// Only the newest auto-hide coroutine is tracked; an older one that is still pending
			// finds a newer state and leaves it alone.
			autoHideCoroutine = StartCoroutine(hideHostFromSeconds(bankersOfferDelay));

			return hostState;
		}
		
		/// <summary>
		/// State, which offers results of the counteroffer.
		/// </summary>
		public AsyncTask CounterofferState(bool isCounterofferAccepted)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			showHost(true, (isCounterofferAccepted) ? counterofferAccepted : counterofferDeclined);
			autoHideCoroutine = StartCoroutine(this.hideHostFromSeconds(counterofferDelay));

			return hostState;
		}

		/// <summary>
		/// State, which gives offer to the player to deal, or start playing to get better offer.
		/// </summary>
		/// <returns>The state.</returns>
		public AsyncTask DealState()
		{
			base.enabled = true;
			hostState = new AsyncTask();

			float delay = showHost(true, dealHostText);

			autoHideCoroutine = StartCoroutine(hideHostFromSeconds(delay + 1f));

			return hostState;
		}

		/// <summary>
		/// State, which offers results of the deal.
		/// </summary>
		public AsyncTask DealResult(bool isWin, int reward)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			// A reward of 25000 is shown as "25,000" with N0 under the current culture. Guests get
			// the wording for what they would have won.
			string text = (isWin == true) ? beatBankerHostText1 + reward.ToString("N0") + ((playerInfo.IsGuestUser) ? beatBankerHostText3 : beatBankerHostText2) : dealFailHostText;
			float delay = showHost(true, text);

			// Four extra seconds are added so the longer win text can be read after the voice
			// ends.
			autoHideCoroutine = StartCoroutine(this.hideHostFromSeconds(delay + 4f));

			return hostState;
		}

		/// <summary>
		/// State, which informs player final choice.
		/// </summary>
		/// <returns>The decision state.</returns>
		public AsyncTask FinalDecisionState()
		{
			base.enabled = true;
			hostState = new AsyncTask();

			float delay = showHost(true, finalDecisionHostText);

			autoHideCoroutine = StartCoroutine(hideHostFromSeconds(delay + 1f));

			return hostState;
		}

		/// <summary>
		/// State, which tells user what he chose to do with protected briefcase.
		/// </summary>
		/// <returns>The or swap result.</returns>
		/// <param name="keep">If set to <c>true</c> the original case is kept.</param>
		public AsyncTask KeepOrSwapCases(bool keep)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			float delay = showHost(true, (keep) ? keepCaseHostText : swapCaseHostText);

			autoHideCoroutine = StartCoroutine(hideHostFromSeconds(delay + 1f));

			return hostState;
		}

		/// <summary>
		/// State, which offers user game result depending on the deal and final choice.
		/// </summary>
		/// <returns>The results state.</returns>
		public AsyncTask GameEnded(bool keep, bool win)
		{
			base.enabled = true;
			hostState = new AsyncTask();

			if (keep)
			{
				showHost(true, (win) ? keptWinHostText : keptFailHostText);
			}
			else
			{
				showHost(true, (win) ? swapWinHostText : swapFailHostText);
			}

			// Result texts have no clips, so a fixed delay is used in place of a clip length.
			autoHideCoroutine = StartCoroutine(this.hideHostFromSeconds(gameEndedDelay));

			return hostState;
		}

		/// <summary>
		/// Plays the briefcase opened sound.
		/// </summary>
		/// <param name="cash">Cash amount relating to host comments per specific case opened.</param>
		public void PlayBriefcaseOpenedSound(int cash)
		{
			// Random.Range with int bounds leaves out the maximum, so this picks 1 to 3; 4 is
			// reserved for the million case being opened.
			int randomValue = (cash == 1000000) ? 4 : UnityEngine.Random.Range(1, 4);
			// Cash below the limit counts as good because the player's remaining chances improve,
			// so the host encourages; otherwise the host sympathises.
			bool goodCash = (cash < goodCashLimit) ? true : false;
			
			switch (randomValue)
			{
				case 1: audioSource.clip = (goodCash) ? encouragement1AudioClip : sympathy1AudioClip;
					break;
				case 2: audioSource.clip = (goodCash) ? encouragement2AudioClip : sympathy2AudioClip;
					break;
				case 3: audioSource.clip = (goodCash) ? encouragement3AudioClip : sympathy3AudioClip;
					break;
				case 4: audioSource.clip = eliminatedMillionAudioClip;
					break;
			}

			// The clip is set even when music is off, so it replaces whatever line was on this
			// source.
			if (this.soundManager.MusicState)
			{
				audioSource.Play();
			}
        }

		/// <summary>
		/// Plays the banker offer sound.
		/// </summary>
		public void PlayBankerOfferSound(int round, bool isBadRound)
		{
			// A bad round takes priority over round 1 when choosing the banker clip.
			if (isBadRound)
			{
				this.audioSource.clip = bankersOfferIsLowAudioClip;
			}
			else if (round == 1)
			{
				this.audioSource.clip = dealOrNoDealPromptAudioClip;
			}
			else
			{
				this.audioSource.clip = bankersOfferIsHighAudioClip;
			}

			if (this.soundManager.MusicState)
			{
				// The 1 s delay lets the banker lead-in sound start first.
				audioSource.PlayDelayed(1f);
			}
		}

		/// <summary>
		/// Plays the deal or no deal sound.
		/// </summary>
		/// <param name="isDeal">If set to <c>true</c> is deal.</param>
		public void PlayDealOrNoDealSound(bool isDeal)
		{
			// Int Random.Range gives 1 to 3 for a declined deal; 4 always means accepted.
			int randomValue = (isDeal) ? 4 : UnityEngine.Random.Range(1, 4);
			switch (randomValue)
			{
				case 1: audioSource.clip = dealDeclined1AudioClip;
					break;
				case 2: audioSource.clip = dealDeclined2AudioClip;
					break;
				case 3: audioSource.clip = dealDeclined3AudioClip;
					break;
				case 4: audioSource.clip = dealAcceptedAudioClip;
					break;
			}

			if (this.soundManager.MusicState)
			{
				audioSource.Play();
			}
		}

		/// <summary>
		/// Plays without checking MusicState; playHostSound only schedules this once that check has
		/// passed.
		/// </summary>
		private IEnumerator playSoundAfterSeconds(float delay, AudioClip audioClip)
		{
			yield return new WaitForSeconds(delay);
			this.audioSource.clip = audioClip;
			this.audioSource.Play();
		}

        /// <summary>
        /// Calls to AsyncTask delegate after delay.
        /// </summary>
        private IEnumerator callSuccessAfterSeconds(float seconds, AsyncTask task)
        {
            yield return new WaitForSeconds(seconds);
            // Fires the task after the wait; televisionHostController uses it to advance the
            // queue.
            task?.Success();
        }

		private IEnumerator hideHostFromSeconds(float seconds)
		{
			AsyncTask state = hostState;
			yield return new WaitForSeconds(seconds);

			if (state == hostState) hideHost();
		}

		/// <summary>
		/// Clears any pending auto-hide so it cannot fire again on a later state, then completes
		/// the current hostState.
		/// </summary>
		private void hideHost()
		{
			if (this.autoHideCoroutine != null)
			{
				StopCoroutine(this.autoHideCoroutine);
				autoHideCoroutine = null;
			}

			showHost(false, string.Empty);
			base.enabled = false;
			this.hostState.Success();
		}

		#endregion
	}
}
