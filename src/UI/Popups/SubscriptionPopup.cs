/*
 * Shows a subscription offer and starts an in-app purchase through Unity IAP's
 * CodelessIAPStoreListener. A subscribe tap runs two listeners: the first plays the tap sound and
 * has the presenter show the loading state, and the second starts the purchase for subscriptionID.
 * The store answers through OnPurchaseCompleted or OnPurchaseFailed, which pass the outcome to the
 * presenter so it can hide the popup and clear the loading state. SubscriptionID and SoundFxState
 * are write-only and are set through the presenter's SetData.
 */
using DCCommons.UI.MVP;
using DCCommons.Utils;
using DealOrNoDeal.UI.Popups;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace DealOrNoDeal.UI.Popups
{
    public class SubscriptionPopup : View<SubscriptionPopupPresenter>
    {
        [SerializeField] private Transform popup;
        [SerializeField] private Transform appleDetails;

        [SerializeField] private Button termsButton;
        [SerializeField] private Button privacyPolicyButton;
        [SerializeField] private Button subscribeButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button restoreButton;

        [SerializeField] private AudioClip tapAudioClip;
        [SerializeField] private AudioSource audioSource;

        private bool soundFxState;
        /// <summary>
        /// Read when subscribe is tapped, not when Start wires the button, so it may be set any
        /// time before the tap.
        /// </summary>
        private string subscriptionID;

        public bool SoundFxState
        {
            set => soundFxState = value;
        }

        public string SubscriptionID
        {
            set => subscriptionID = value;
        }

        void Start()
        {
            termsButton.onClick.AddListener(onClickTermsButton);
            privacyPolicyButton.onClick.AddListener(onClickPrivacyPolicyButton);

            // The Apple details and the restore button start hidden, and nothing in this class
            // shows them again.
            appleDetails.gameObject.SetActive(false);
            restoreButton.gameObject.SetActive(false);
            subscribeButton.onClick.AddListener(onClickSubscribeButton);
            // Registered after onClickSubscribeButton; UnityEvent calls runtime listeners in the
            // order they were added, so the loading state is on before the purchase starts.
            subscribeButton.onClick.AddListener(() => CodelessIAPStoreListener.Instance.InitiatePurchase(subscriptionID, OnPurchaseCompleted, OnPurchaseFailed));
            cancelButton.onClick.AddListener(onClickCancelButton);
            restoreButton.onClick.AddListener(onClickRestoreButton);
        }

        protected override void transitionShow(AsyncTask transition)
        {
            popup.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).OnComplete(transition.Success);
        }

        protected override void transitionHide(AsyncTask transition)
        {
            popup.DOLocalMoveY(2500, 0.3f).OnComplete(transition.Success);
        }

        void onClickSubscribeButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickSubscribeButton();
        }

        void onClickCancelButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickCancelButton();
        }

        void onClickRestoreButton()
        {
            playSound(tapAudioClip);
            presenter.OnClickRestoreButton();
        }

        void onClickTermsButton()
        {
            presenter.OnClickTermsButton();
        }

        void onClickPrivacyPolicyButton()
        {
            presenter.OnClickPrivacyPolicyButton();
        }

        public void OnPurchaseCompleted(Product product)
        {
            // Only a non-null product counts as success.
            if (product != null)
            {
                presenter.SubscriptionComplete();
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // product may be null, so its id is logged only when the product exists.
            Debug.Log("Reason: " + reason + " id: " + (product == null
                                                          ? null
                                                          : product.definition.id) + "   +++++++++++++++++");
            // The reason enum is passed on as its name string.
            presenter.SubscriptionFailed(reason.ToString());
        }

        void playSound(AudioClip audioClip)
        {
            if (soundFxState)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
