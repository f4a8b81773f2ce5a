/*
 * Plays the camera's named Animator states and tweened moves, and each one returns an AsyncTask. A
 * Play method stores a new task in cameraAnimResult and starts its state, and the matching private
 * finish method completes that task. Nothing in this class calls the finish methods, so each task
 * succeeds only when its finish method is invoked. The field holds one task, so callers should
 * wait for each animation before starting the next, or the earlier task is dropped. FocusOnStage
 * and FocusOnBriefcase do not use that field.
 */
using DCCommons.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace DealOrNoDeal
{
    public class CameraManager : MonoBehaviour
    {
        [SerializeField]
        private Animator cameraAnimator = null;

        private AsyncTask cameraAnimResult;

        public AsyncTask PlayGameHallAnimation()
        {
            cameraAnimResult = new AsyncTask();
            // The Animator is switched on here and in PlayBackToTableAnimation; the other Play
            // methods assume it is already on.
            setAnimationState(true);
            cameraAnimator.Play("01GameHall");

            return cameraAnimResult;
        }

        private void onGameHallAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        public AsyncTask PlayFocusOnStageAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("02FocusOnStage");

            return cameraAnimResult;
        }

        private void focusOnStageAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        public AsyncTask PlayFocusOnInitialBriefaceAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("03FocusOnInitialBriefcase");

            return cameraAnimResult;
        }

        private void focusOnInitialBriefaceAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        public AsyncTask PlayBackToStageAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("04BackToStage");

            return cameraAnimResult;
        }

        private void backToStageAnimationFinished()
        {
            // BackToStage, NoDeal and Deal switch the Animator off when they finish. It stays off
            // until GameHall or BackToTable turns it on again.
            setAnimationState(false);
            cameraAnimResult.Success();
        }

        public AsyncTask PlayBackToTableAnimation()
        {
            cameraAnimResult = new AsyncTask();
            setAnimationState(true);
            cameraAnimator.Play("05BackToTable");

            return cameraAnimResult;
        }

        private void backToTableAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        public AsyncTask PlayFocusOnButtonAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("06FocusOnButton");

            return cameraAnimResult;
        }

        private void focusOnButtonAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        public AsyncTask PlayNoDealAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("07NoDealAnimation");

            return cameraAnimResult;
        }

        private void noDealAnimationFinished()
        {
            setAnimationState(false);
            cameraAnimResult.Success();
        }

        public AsyncTask PlayDealAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("08DealAnimation");

            return cameraAnimResult;
        }

        private void dealAnimationFinished()
        {
            setAnimationState(false);
            cameraAnimResult.Success();
        }

        public AsyncTask PlayKeepOrSwapAnimation()
        {
            cameraAnimResult = new AsyncTask();
            cameraAnimator.Play("09KeepOrSwapAnimation");

            return cameraAnimResult;
        }
        private void keepOrSwapAnimationFinished()
        {
            cameraAnimResult.Success();
        }

        private void setAnimationState(bool state)
        {
            // Assigns only on a change, so repeated calls with the same value do nothing.
            if (cameraAnimator.enabled != state)
            {
                cameraAnimator.enabled = state;
            }
        }

        public AsyncTask FocusOnStage()
        {
            AsyncTask result = new AsyncTask();

            // The task follows the move tween, and the rotation has the same 0.25 s duration, so
            // both end together.
            transform.DOMove(new Vector3(0f, 3f, -4.1f), 0.25f, false).OnComplete(result.Success);
            transform.DORotate(new Vector3(7.5f, 0, 0), 0.25f, RotateMode.Fast);

            return result;
        }

        public AsyncTask FocusOnBriefcase(Vector3 pos)
        {
            AsyncTask result = new AsyncTask();

            // Offset from the case to the camera. A case at (1, 0, 2) puts the camera at (0.886,
            // 1.3, 0.004).
            Vector3 briefcaseOffset = new Vector3(-0.114f, 1.3f, -1.996f);
            pos.x += briefcaseOffset.x;
            pos.y += briefcaseOffset.y;
            pos.z += briefcaseOffset.z;

            // The move and the rotation share a 0.6 s duration and InOutQuad easing, so the camera
            // levels out as it arrives. The task follows the move.
            transform.DOMove(pos, 0.6f, false).SetEase(Ease.InOutQuad).OnComplete(result.Success);
            transform.DORotate(Vector3.zero, 0.6f, RotateMode.Fast).SetEase(Ease.InOutQuad);

            return result;
        }
    }
}
