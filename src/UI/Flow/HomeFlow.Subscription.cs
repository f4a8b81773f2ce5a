using DCCommons.Utils;

namespace DealOrNoDeal.UI.Flow
{
    public partial class HomeFlow
    {
        /// <summary>
        /// Reports a store expiry date later than the server's to the server; otherwise succeeds
        /// at once.
        /// </summary>
        private AsyncTask checkSubscription()
        {
            var storeExpireDate = iapService.GetSubscriptionExpireDate();
            if (storeExpireDate > playerInfo.ExpireDate)
            {
                return userService.PlayerSubscribed(storeExpireDate);
            }

            var result = new AsyncTask();
            result.Success();
            return result;
        }
    }
}
