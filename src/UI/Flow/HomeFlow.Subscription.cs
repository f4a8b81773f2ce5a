using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Service;

namespace DealOrNoDeal.UI.Flow
{
    public partial class HomeFlow
    {
        private AsyncTask checkSubscription()
        {
            return CheckSubscription(iapService, playerInfo, userService);
        }

        /// <summary>
        /// Reports a store expiry date later than the server's to the server; otherwise succeeds
        /// at once. The guest flow runs the same check.
        /// </summary>
        internal static AsyncTask CheckSubscription(IAPService iapService, PlayerInfo playerInfo, UserService userService)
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
