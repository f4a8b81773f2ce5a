/*
 * Links the subscription popup to the loading overlay in UIManager and to outside listeners. A
 * subscribe tap turns the overlay on; the purchase result then hides the view, turns the overlay
 * off and raises either OnSubscriptionComplete or OnSubscriptionFail with the failure reason.
 * Cancel only hides the view, and terms and privacy taps raise events without hiding it.
 */
using System;
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DealOrNoDeal.UI.Popups
{
    public class SubscriptionPopupPresenter : Presenter<SubscriptionPopup>, ISubscriptionPopupPresentable
    {
        private UIManager uiManager;

        public SubscriptionPopupPresenter(SubscriptionPopup view, UIManager uiManager) : base(view)
        {
            this.uiManager = uiManager;
        }

        public event Action OnSubscriptionComplete;
        public event Action<string> OnSubscriptionFail;
        public event Action OnTermsSelected;
        public event Action OnPrivacyPolicySelected;

        public void OnClickSubscribeButton()
        {
            // Only switches the overlay on; the purchase itself is started by the view's second
            // subscribe listener.
            uiManager.SetLoadingState(true);
        }

        public void OnClickCancelButton()
        {
            View.Hide();
        }

        public void OnClickRestoreButton()
        {
        }

        public void OnClickTermsButton()
        {
            OnTermsSelected?.Invoke();
        }

        public void OnClickPrivacyPolicyButton()
        {
            OnPrivacyPolicySelected?.Invoke();
        }

        public void SetData(string subscriptionId, bool state)
        {
            // Both values go into the view's write-only properties, and the id is used at the next
            // subscribe tap.
            View.SubscriptionID = subscriptionId;
            View.SoundFxState = state;
        }
        
        public void SubscriptionComplete()
        {
            // The hide and the overlay switch-off come before the event, so listeners see the
            // popup already closing.
            View.Hide();
            uiManager.SetLoadingState(false);
            OnSubscriptionComplete?.Invoke();
        }

        public void SubscriptionFailed(string errorMessage)
        {
            View.Hide();
            uiManager.SetLoadingState(false);
            OnSubscriptionFail?.Invoke(errorMessage);
        }
    }
}
