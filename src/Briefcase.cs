/*
 * Drives one briefcase: its number and cash labels, its opening and closing animations, and a
 * completion task for each opening. OpenBriefcase only tweens the lid and completes when the lid
 * reaches the open angle. OpenBriefCaseWithModel runs a chain of coroutines, opening then opened,
 * and enables the component so Update can watch for double taps. It completes after the case is
 * shown and, if requested, hidden. Both paths and the speed-up share isCaseOpened and
 * briefcaseOpeningProcess, and SetDefaults resets them before reuse.
 */
using DCCommons.Utils;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

namespace DealOrNoDeal
{
    public class Briefcase : MonoBehaviour
    {
        private enum ModelState
        {
            Idle,
            Opening,
            Opened
        }

        [SerializeField]
        private int caseIndex = default;
        [SerializeField]
        private TextMeshPro briefcaseNumber = null;
        [SerializeField]
        private TextMeshPro cashText = null;
        [SerializeField]
        private Transform briefcaseFrontPart = null;
        [SerializeField]
        private Transform model2DBody = null;
        [SerializeField]
        private Transform model2DOpening = null;
        [SerializeField]
        private Transform model2DHand = null;
        [SerializeField]
        private SpriteRenderer faceSpriteRenderer = null;
        [SerializeField]
        private Sprite happyFace = null;
        [SerializeField]
        private Sprite sadFace = null;
        [SerializeField]
        private int cash = default;

        private bool isCaseOpened;
        private int tapCount;
        /// <summary>
        /// At -1 the first tap comes at least a second later, outside the 0.5 s double-tap window.
        /// </summary>
        private float lastTapTime = -1;
        private BriefCaseAsyncTask briefcaseOpeningProcess;
        private Coroutine openingCoroutine;
        private float hidingTime;

        private Vector3 briefcaseOpenedRotation = new Vector3(86, 0, 0);
        private Vector3 model2DHandRotation = new Vector3(0, 0, 40);

        /// <summary>
        /// Cash below this value shows happyFace, and this value or more shows sadFace: 50,000 is
        /// happy and 100,000 is sad.
        /// </summary>
        private int happyFaceCashLimit = 100000;

        private bool isBriefcaseWithModel = false;

        public int Cash
        {
            get => cash;
            set
            {
                cash = value;
                // N0 adds the culture's group separators and no decimals, giving for example
                // $1,000,000 under en-US.
                cashText.text = "$" + cash.ToString("N0");
            }
        }

        public int CaseIndex
        {
            get => caseIndex;
            set
            {
                caseIndex = value;
                briefcaseNumber.text = caseIndex.ToString();
            }
        }

        public bool IsCaseOpened
        {
            get => isCaseOpened;
            private set {}
        }

        private void Awake()
        {
            // A case counts as a model case when model2DBody is assigned; the other model
            // references are then used without null checks.
            isBriefcaseWithModel = model2DBody != null;
        }

        private void Update()
        {
            // Unity calls Update only while the component is enabled. OpenBriefCaseWithModel turns
            // it on, and SetDefaults, CloseMillionBriefcase and setOpenedState turn it off.
            if (isDoubleTaped())
            {
                speedUp();
            }
        }

        #region Tools

        public void SetDefaults()
        {
            isCaseOpened = false;
            Cash = -1;
            gameObject.SetActive(true);
            enabled = false;

            setState(ModelState.Idle);
        }

        #endregion

        #region Briefcase Closing

        public AsyncTask CloseMillionBriefcase()
        {
            AsyncTask result = new AsyncTask();

            gameObject.SetActive(true);

            isCaseOpened = false;
            enabled = false;
            faceSpriteRenderer.sprite = happyFace;

            // The lid rotates back to zero over 1 s. After 2 s the idle state is set and the task
            // succeeds.
            StartCoroutine(animateMillionBriefcaseClosing(result));

            return result;
        }

        private IEnumerator animateMillionBriefcaseClosing(AsyncTask task)
        {
            briefcaseFrontPart.DOLocalRotate(Vector3.zero, 1, RotateMode.Fast);

            yield return new WaitForSeconds(2);

            setState(ModelState.Idle);

            task.Success();
        }

        #endregion

        #region Briefcase Opening

        public BriefCaseAsyncTask OpenBriefCaseWithModel(float hidingTime)
        {
            this.hidingTime = hidingTime;
            enabled = true;

            briefcaseOpeningProcess = new BriefCaseAsyncTask();

            setState(ModelState.Opening);

            return briefcaseOpeningProcess;
        }

        public BriefCaseAsyncTask OpenBriefcase(float openingTime)
        {
            briefcaseOpeningProcess = new BriefCaseAsyncTask();

            if (briefcaseFrontPart != null)
            {
                Vector3 targetRotation = new Vector3(30, 0, 0);
                // After a 0.7 s delay the lid turns to 30° and then to the open angle, each step
                // taking openingTime/2. Only then are isCaseOpened, the opened listeners and the
                // task's success set, in that order. Without a front part, the returned task is
                // never completed here.
                briefcaseFrontPart.DOLocalRotate(targetRotation, openingTime / 2, RotateMode.Fast)
                .SetDelay(0.7f).OnComplete(() =>
                {
                    briefcaseFrontPart.DOLocalRotate(briefcaseOpenedRotation, openingTime / 2, RotateMode.Fast)
                    .OnComplete(() =>
                    {
                        isCaseOpened = true;
                        briefcaseOpeningProcess.Opened();
                        briefcaseOpeningProcess.Success();
                    });
                });
            }

            return briefcaseOpeningProcess;
        }

        #endregion

        #region Speeding up Opening

        private bool isDoubleTaped()
        {
            bool isDoubleTap = false;

            // Any primary-button press anywhere counts, not only one on this case.
            if (Input.GetMouseButtonDown(0))
            {
                // A press within 0.5 s of the last one, after exactly one counted tap, is a double
                // tap, and -1 lets the increment below return tapCount to 0. Taps at 0 s and 0.3 s
                // give a count of 1, then a double tap and 0. Taps at 0 s and 0.8 s leave the
                // count at 1 with the time moved to 0.8.
                if (Time.time - lastTapTime < 0.5f && tapCount == 1)
                {
                    isDoubleTap = true;
                    tapCount = -1;
                }

                if (tapCount < 1)
                {
                    tapCount++;
                }

                lastTapTime = Time.time;
            }

            return isDoubleTap;
        }

        private void speedUp()
        {
            // Before the case opens, the opening coroutine is stopped and the opened state runs
            // without its 1 s wait. A lid tween that has already started keeps running, and its
            // callback sees isCaseOpened and does not open the case a second time.
            if (!isCaseOpened)
            {
                StopCoroutine(openingCoroutine);
                StartCoroutine(setOpenedState(true));
            }
            else
            {
                // Once the case is open, a double tap completes the task and hides the case at
                // once. Deactivating the GameObject also stops the pending setOpenedState
                // coroutine, so that coroutine does not complete the task again.
                briefcaseOpeningProcess.Success();
                gameObject.SetActive(false);
            }
        }

        #endregion

        #region Model State

        private void setState(ModelState state)
        {
            switch (state)
            {
                case ModelState.Idle:
                    setIdleState();
                    break;
                case ModelState.Opening:
                    openingCoroutine = StartCoroutine(setOpeningState());
                    break;
                case ModelState.Opened:
                    StartCoroutine(setOpenedState());
                    break;
            }
        }

        private void setIdleState()
        {
            if (isBriefcaseWithModel)
            {
                model2DBody.gameObject.SetActive(true);
                faceSpriteRenderer.gameObject.SetActive(false);
                model2DOpening.gameObject.SetActive(false);
            }
            
            briefcaseFrontPart.localEulerAngles = Vector3.zero;
        }

        private IEnumerator setOpeningState()
        {
            if (isBriefcaseWithModel)
            {
                model2DBody.gameObject.SetActive(false);
                faceSpriteRenderer.gameObject.SetActive(false);
                model2DOpening.gameObject.SetActive(true);
                model2DHand.transform.localEulerAngles = Vector3.zero;
            }
            
            yield return new WaitForSeconds(2f);

            if (isBriefcaseWithModel)
            {
                model2DHand.transform.DOLocalRotate(model2DHandRotation, 0.8f, RotateMode.Fast); 
            }
            briefcaseFrontPart.DOLocalRotate(briefcaseOpenedRotation, 0.5f, RotateMode.Fast)
                        .OnComplete(() =>
                        {
                            // Skipped when a speed-up has already run the opened state.
                            if (!isCaseOpened)
                            {
                                setState(ModelState.Opened);
                            }
                        });
        }

        private IEnumerator setOpenedState(bool speedUp = false)
        {
            // The case is marked opened and listeners are told before any wait, so from here on a
            // double tap takes the hide branch of speedUp.
            isCaseOpened = true;
            briefcaseOpeningProcess.Opened();

            if (!speedUp)
            {
                yield return new WaitForSeconds(1f);
            }
            if (isBriefcaseWithModel)
            {
                model2DBody.gameObject.SetActive(true);
                faceSpriteRenderer.gameObject.SetActive(true);
                model2DOpening.gameObject.SetActive(false);
                faceSpriteRenderer.sprite = cash < happyFaceCashLimit ? happyFace : sadFace;
            }
            
            // Snaps the lid open, because after a speed-up during the first 2 s the lid tween
            // never started.
            briefcaseFrontPart.localEulerAngles = briefcaseOpenedRotation;

            yield return new WaitForSeconds(0.5f);

            // Hide only for a finite hidingTime; the task succeeds after hiding. Double taps are no
            // longer watched, so a case kept visible stays visible.
            if (hidingTime != float.MaxValue)
            {
                yield return new WaitForSeconds(hidingTime);

                gameObject.SetActive(false);  
            }

            // Ends double-tap watching for this opening before the task succeeds.
            enabled = false;
            briefcaseOpeningProcess.Success();
        }

        #endregion
    }
}
