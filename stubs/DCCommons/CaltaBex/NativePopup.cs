// Stand-in for the maker's NativePopup (CaltaBex.Utils); a plain replacement so the game's scripts run.
using UnityEngine;

namespace CaltaBex.Utils
{
    /// <summary>The device's rate-this-app dialog: prints the request and counts it.</summary>
    public static class NativePopup
    {
        public static int RateUsShownCount { get; private set; }

        public static void ShowRateUs()
        {
            RateUsShownCount++;
            Debug.Log("NativePopup: rate-us dialog shown");
        }
    }
}
