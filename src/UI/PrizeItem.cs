/*
 * Shows one prize card, with its name, entry count, image and a countdown to its drawing.
 * SetPrizeInfo fills it and starts the image download. Start begins a once-a-second tick that
 * lowers drawingIn and formats it. When it reaches zero, the card reads "Ended", its button is
 * disabled and it is dimmed. A click passes the card's id to the handler given in SetPrizeInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI
{
    public class PrizeItem : MonoBehaviour
    {
        [SerializeField] private Text prizeNameText;
        [SerializeField] private RawImage prizeImage;
        [SerializeField] private Text prizeEntriesText;
        [SerializeField] private Text prizeDrawingInText;
        [SerializeField] private Button prizeButton;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Transform loadingAnimation;

        private int id;
        private int drawingIn;
        private string drawingInFormat;

        private OnClickHandler onClickHandler;

        private void Start()
        {
            prizeButton.onClick.AddListener(onClicked);
            // The first tick runs with no delay. If drawingIn is still zero or less at a tick, the
            // countdown is cancelled, and a later SetPrizeInfo does not restart it.
            InvokeRepeating("updateDrawingIn", 0, 1);
        }

        public void SetPrizeInfo(int id, string name, string entries, int drawingIn, string imageUrl, bool buttonState, OnClickHandler onClickHandler)
        {
            prizeNameText.text = name;
            prizeEntriesText.text = entries;
            prizeButton.interactable = buttonState;
            StartCoroutine(DownloadImage(imageUrl));

            this.id = id;
            // This is a count of whole seconds, lowered by one on each tick.
            this.drawingIn = drawingIn;
            this.onClickHandler = onClickHandler;
        }

        private void onClicked()
        {
            onClickHandler?.Invoke(id);
        }

        public delegate void OnClickHandler(int id);

        private void updateDrawingIn()
        {
            if (drawingIn > 0)
            {
                // The count is reduced before the format is chosen. From 86400 seconds (a day)
                // only days are shown. For example, 90061 seconds shows "1 days".
                --drawingIn;
                if (drawingIn >= 86400)
                {
                    drawingInFormat = "{00:%d} days";
                }
                else if (drawingIn >= 3600)
                {
                    // From one hour up to a day, hours, minutes and seconds are shown without
                    // zero-padding. For example, 3725 becomes 3724 after the decrement and shows
                    // "1h 2m 4s".
                    drawingInFormat = @"{0:%h}h {00:%m}m {00:%s}s";
                }
                else if (drawingIn >= 60)
                {
                    drawingInFormat = @"{00:%m}m {00:%s}s";
                }
                else
                {
                    drawingInFormat = "{00:%s}s";
                }

                prizeDrawingInText.text = String.Format(drawingInFormat, TimeSpan.FromSeconds(drawingIn));
            }
            else
            {
                // A count of 1 shows "0s" first. The next tick lands here and stops the repeating
                // call.
                CancelInvoke("updateDrawingIn");
                prizeDrawingInText.text = "Ended";
                prizeButton.interactable = false;
                canvasGroup.alpha = 0.65f;
            }
        }

        private IEnumerator DownloadImage(string url)
        {
            using (var www = new WWW(url))
            {
                // The image stays transparent behind the loading animation until the texture
                // arrives.
                loadingAnimation.gameObject.SetActive(true);
                var color = prizeImage.color;
                color.a = 0;
                prizeImage.color = color;
                yield return www;
                prizeImage.texture = www.texture;
                www.Dispose();
                color.a = 1;
                prizeImage.color = color;
                loadingAnimation.gameObject.SetActive(false);
            }
        }
    }
}
