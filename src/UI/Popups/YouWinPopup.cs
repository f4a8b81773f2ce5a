/*
 * Runs the "you win" popup that moves a player's won entries into a tournament prize pool.
 * SetTournamentInfo fills the texts, and SetTournamentImage reveals the prize picture. The popup
 * opens on the boost panel. Claiming or a boost result switches to the after-claim panel and runs
 * animatePrizeEntries, which counts winEntries down into prizeEntries. A successful boost first
 * counts the total up, then runs that same transfer. winEntries and prizeEntries are the state
 * these animations share and change.
 */
using System;
using System.Collections;
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DealOrNoDeal.UI.Popups
{
    public class YouWinPopup : View<YouWinPopupPresenter>
    {
        [SerializeField] private RectTransform popup;
        [SerializeField] private Text totalEntriesText;
        [SerializeField] private Text prizeNameText;
        [SerializeField] private RawImage prizeImage;
        [SerializeField] private Text prizeEntriesText;
        [SerializeField] private Text prizeFinishText;
        [SerializeField] private Button claimButton;
        [SerializeField] private Button boostButton;
        [SerializeField] private Button fbShareButton;
        [SerializeField] private Button twitterShareButton;
        [SerializeField] private Button continueButton;
        [SerializeField] private Transform loading;
        [SerializeField] private Transform beforeClaimHolder;
        [SerializeField] private Transform afterClaimHolder;
        [SerializeField] private TextMeshProUGUI x2TextMesh;
        [SerializeField] private RectTransform x2RectTransform;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip tapAudioClip;
        [SerializeField] private AudioClip popupAppearAudioClip;
        [SerializeField] private AudioClip entriesAudioClip;

        /// <summary>
        /// These are changed frame by frame by the coroutines, so after an animation they no longer
        /// hold the values first set.
        /// </summary>
        private int winEntries;
        private int prizeEntries;

        private bool soundFxState;

        public bool SoundFxState
        {
            set { soundFxState = value; }
        }

        /// <summary>
        /// The appear sound plays only if SoundFxState was set to true before Start runs.
        /// </summary>
        private void Start()
        {
            continueButton.onClick.AddListener(onClickContinueButton);
            claimButton.onClick.AddListener(onClickClaimButton);
            boostButton.onClick.AddListener(onClickBoostButton);
            fbShareButton.onClick.AddListener(onClickFbShareButton);
            twitterShareButton.onClick.AddListener(onClickTwitterShareButton);

            // The prize image stays invisible, with the loading indicator shown, until
            // SetTournamentImage arrives.
            var imageColor = prizeImage.color;
            imageColor.a = 0;
            prizeImage.color = imageColor;
            loading.gameObject.SetActive(true);

            playSound(popupAppearAudioClip);
            switchBoostDialog(true);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            // Slides the popup to anchor y 0 over 0.3 s with an overshoot. The transition task
            // completes when the tween ends.
            popup.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            popup.DOAnchorPosY(2500, 0.3f).OnComplete(transition.Success);
        }

        public void SetTournamentInfo(int winEntries, string prizeName, string prizeEntries, string endDate)
        {
            this.winEntries = winEntries;
            prizeNameText.text = prizeName;

            // A null or "0" count shows "None Yet!". Any other text must be a whole number, since
            // int.Parse throws otherwise. For example, "12345" shows as 12,345 with the current
            // culture's separators.
            if (prizeEntries == null || prizeEntries.Equals("0"))
            {
                prizeEntries = "None Yet!";
                this.prizeEntries = 0;
            }
            else
            {
                this.prizeEntries = int.Parse(prizeEntries);
                prizeEntries = this.prizeEntries.ToString("N0");
            }

            totalEntriesText.text = winEntries.ToString("N0");
            prizeEntriesText.text = prizeEntries + " Entries";
            prizeFinishText.text = "Winner Picked " + endDate + " at Midnight PST";
        }

        public void SetTournamentImage(Texture2D image)
        {
            prizeImage.texture = image;
            var imageColor = prizeImage.color;
            imageColor.a = 1;
            prizeImage.color = imageColor;
            loading.gameObject.SetActive(false);
        }

        public void BoostState(bool complete, int boostAmount = 0)
        {
            if(complete)
            {
                // The animation receives the old total as its start value. The field is raised
                // right after, so the transfer started on success moves the boosted total.
                animateBoost(winEntries, boostAmount, 2f, 0.1f).OnSuccess(() =>
                {
                    StartCoroutine(animatePrizeEntries());
                });
                this.winEntries += boostAmount;
            }
            else 
            {
               StartCoroutine(animatePrizeEntries());
            }

            switchBoostDialog(false);
        }

        private void onClickContinueButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickContinueButton();
        }

        private void onClickBoostButton()
        {
            presenter.OnClickBoostButton();
        }

        private void onClickClaimButton()
        {
            // Claiming skips the boost: it starts the transfer at once and switches to the
            // after-claim panel.
            presenter.OnClickClaimButton();

            playSound(tapAudioClip);
            StartCoroutine(animatePrizeEntries());
            switchBoostDialog(false);
        }

        private void onClickFbShareButton()
        {
            presenter.OnClickFbShareButton();
        }

        private void onClickTwitterShareButton()
        {
            presenter.OnClickTwitterShareButton();
        }

        private void switchBoostDialog(bool showBoostDialog)
        {
            beforeClaimHolder.gameObject.SetActive(showBoostDialog);
            afterClaimHolder.gameObject.SetActive(!showBoostDialog);
        }

        private AsyncTask animateBoost(int currentEntries, int boostEntries, float animationDuration, float scaleAnimationDuration)
        {
            // The returned task completes from the counting coroutine, not from the x2 tweens.
            // Those run alongside it: the label moves over 1 s and is then hidden, while a
            // separate 3 s fade continues on it.
            var asyncTask = new AsyncTask();
            StartCoroutine(boostEntriesAnimation(currentEntries, boostEntries, animationDuration, scaleAnimationDuration, asyncTask));

            x2TextMesh.gameObject.SetActive(true);
            x2RectTransform.DOAnchorPosY(0, 1).OnComplete(() => {
                x2TextMesh.gameObject.SetActive(false);
            });
            x2TextMesh.DOFade(0, 3);

            return asyncTask;
        }

        private IEnumerator boostEntriesAnimation(int currentEntries, int boostEntries, float animationDuration, float scaleAnimationDuration, AsyncTask onComplete)
        {
            int targetEntries = currentEntries + boostEntries;

            // The per-frame step comes from the current frame time. With 100 entries, 2 s and 0.02
            // s frames, that is 100 frames of 1 each. Truncation can give 0 for small boosts.
            int delta = (int)(boostEntries / (animationDuration / Time.deltaTime));
            float endDelay = animationDuration;

            while (animationDuration > 0) {
                currentEntries = Mathf.Clamp(currentEntries + delta, 0, targetEntries);
                totalEntriesText.text = currentEntries.ToString("N0");

                animationDuration -= Time.deltaTime;
                yield return null;
            }

            // Setting the target here corrects any shortfall left by truncation or by uneven frame
            // times.
            totalEntriesText.text = targetEntries.ToString("N0");
            totalEntriesText.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), scaleAnimationDuration, 0, 1);
            // Waits again for the full animation length before reporting success, so the prize
            // transfer starts after a pause.
            yield return new WaitForSeconds(endDelay);

            onComplete?.Success();
        }

        private IEnumerator animatePrizeEntries()
        {
            float animationDuration = 3;

            // The final pool total is fixed before the loop, and the last frame shows exactly this
            // value. For example, 300 won entries at 0.02 s frames move 2 per frame over 150
            // frames.
            int finalEntries = prizeEntries + winEntries;

            int delta = (int)(winEntries / (animationDuration * (1f / Time.deltaTime)));
            while (animationDuration >= 0) {
                animationDuration -= Time.deltaTime;
                // The clamp keeps the won count from going below zero. prizeEntries still grows by
                // delta on every frame.
                winEntries = Mathf.Clamp(winEntries - delta, 0, winEntries);
                prizeEntries = prizeEntries + delta;
                totalEntriesText.text = winEntries.ToString("N0");
                prizeEntriesText.text = prizeEntries.ToString("N0") + " Entries";
                yield return null;
            }

            playSound(entriesAudioClip);

            winEntries = 0;
            totalEntriesText.text = winEntries.ToString("N0");
            prizeEntriesText.text = finalEntries.ToString("N0") + " Entries";
        }

        private void playSound(AudioClip audioClip)
        {
            // A single AudioSource is reused, so a new clip cuts off the one that is playing.
            if (soundFxState)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
