using DCCommons.Utils;

namespace DealOrNoDeal.UI.Flow
{
    public partial class GuestFlow
    {
        /// <summary>The same subscription check as the home flow's.</summary>
        private AsyncTask checkSubscription()
        {
            return HomeFlow.CheckSubscription(iapService, playerInfo, userService);
        }
    }
}
