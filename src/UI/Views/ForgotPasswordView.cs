/*
 * The password reset screen. It sends the typed email to the presenter and shows an error panel
 * that slides into and out of view. Typing after an error hides the panel. SetLoadingState locks
 * all inputs while a request runs and clears any error. Hiding the screen scales it to zero over
 * 0.5 s.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Views
{
    public class ForgotPasswordView : View<ForgotPasswordViewPresenter>
    {
        [SerializeField] private Button backButton;
        [SerializeField] private InputField emailInputField;
        [SerializeField] private Button sendButton;
        [SerializeField] private Transform errorTransform;
        [SerializeField] private Text errorText;

        private bool isErrorShown;

        private void Start()
        {
            backButton.onClick.AddListener(onClickBackButton);
            sendButton.onClick.AddListener(onClickSendButton);
            emailInputField.onValueChanged.AddListener(onEmailValueChanged);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            transform.DOScale(Vector3.zero, 0.5f).OnComplete(()=>
            {
                transition.Success();
            });
        }

        private void onClickBackButton()
        {
            presenter.OnClickBackButton();
        }

        private void onClickSendButton()
        {
            presenter.OnClickSendButton(emailInputField.text);
        }

        public void SetErrorState(bool state, string message = "")
        {
            isErrorShown = state;
            errorText.text = message;
            // Stopping running tweens first keeps a show and a hide from fighting when the state
            // flips quickly.
            errorTransform.DOKill();
            if (state)
            {
                errorTransform.gameObject.SetActive(true);
                // The panel is activated before it slides down to local y -200. Hiding slides it
                // back to 40 and only then deactivates it.
                errorTransform.DOLocalMoveY(-200, 0.3f);
            }
            else
            {
                errorTransform.DOLocalMoveY(40, 0.3f).OnComplete(() =>
                {
                    errorTransform.gameObject.SetActive(false);
                });
            }
        }

        private void onEmailValueChanged(string input)
        {
            // The flag means the hide tween starts once, not on every keystroke.
            if (isErrorShown)
            {
                SetErrorState(false, string.Empty);
            }
        }

        public void SetLoadingState(bool state)
        {
            backButton.interactable = !state;
            emailInputField.interactable = !state;
            sendButton.interactable = !state;

            // The error is cleared whenever loading is switched on or off.
            SetErrorState(false, string.Empty);
        }

    }
}
