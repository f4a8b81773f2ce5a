using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the flows use of the subscription offer.
    /// </summary>
    public interface ISubscriptionPopupPresentable
    {
        event Action OnSubscriptionComplete;
        event Action<string> OnSubscriptionFail;
        event Action OnTermsSelected;
        event Action OnPrivacyPolicySelected;

        void SetData(string subscriptionId, bool state);
    }
}
