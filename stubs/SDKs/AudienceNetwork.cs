// Stand-in for the Audience Network SDK's InterstitialAd (AudienceNetwork); a plain replacement that prints what it
// is asked.
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd
    {
        private readonly string placementId;

        public InterstitialAd(string placementId)
        {
            this.placementId = placementId;
            Debug.Log("AudienceNetwork interstitial created: " + placementId);
        }

        public void Register(GameObject gameObject)
        {
            Debug.Log("AudienceNetwork interstitial " + placementId + " registered on " + gameObject.name);
        }
    }
}
