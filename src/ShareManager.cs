/*
 * Unity component that opens the native share sheet with a fixed link text for Facebook or Twitter
 * and logs how each share ended. It subscribes to NativeShare's static completion event in Start
 * and unsubscribes in OnDestroy, so the handler is attached only while the object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using DCCommons;

namespace DealOrNoDeal
{
    public class ShareManager : MonoBehaviour
    {
		private string fbUrl = "https://go.onelink.me/example/placeholder";
		private string twitterUrl = "https://go.onelink.me/example/placeholder";

        private void Start()
        {
            NativeShare.OnShareCompleted += onShareCompleted;
        }

        private void OnDestroy()
        {
            // Without this, the static event would keep referencing a destroyed component and keep
            // calling its handler.
            NativeShare.OnShareCompleted -= onShareCompleted;
        }

        public void ShareOnFb()
        {
            NativeShare.ShareText(fbUrl, string.Empty);
        }

        public void ShareOnTwitter()
        {
            NativeShare.ShareText(twitterUrl, string.Empty);
        }

        /// <summary>
        /// Only logs the outcome; no other state changes on success, cancel, failure or an unknown
        /// result.
        /// </summary>
        private void onShareCompleted(NativeShare.SharingResult result)
        {

            switch (result)
            {
                case (NativeShare.SharingResult.Success):
                    {
                        Debug.Log("NativeShare.SharingResult.Success");
                        break;
                    }
                case (NativeShare.SharingResult.Cancel):
                    {
                        Debug.Log("NativeShare.SharingResult.Cancel");
                        break;
                    }
                case (NativeShare.SharingResult.Fail):
                    {
                        Debug.Log("NativeShare.SharingResult.Fail");
                        break;
                    }
                case (NativeShare.SharingResult.Unknown):
                    {
                        Debug.Log("NativeShare.SharingResult.Unknown");
                        break;
                    }
            }
        }
    }
}
