/*
 * Carries a subscription expiry date. Through the JSON converter it is written as
 * subscriptionExpireDate in ISO 8601 form.
 */
using System;

namespace DealOrNoDeal.Networking.Rest.Requests
{
    public class PlayerSubscribedRequest
    {
        public DateTime SubscriptionExpireDate;

        public PlayerSubscribedRequest(DateTime subscriptionExpireDate)
        {
            SubscriptionExpireDate = subscriptionExpireDate;
        }
    }
}
