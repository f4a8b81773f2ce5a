/*
 * Shows a titled popup that embeds a native UniWebView below its header. SetData must run before
 * Start, because Start builds the web view from the stored url. Both the on-screen back button and
 * the Android back key go to the presenter, which hides the popup. OnDestroy removes the web view
 * it created.
 */
using DCCommons.UI.MVP;
using UnityEngine;
using UnityEngine.UI;

namespace DealOrNoDeal.UI.Popups
{
    public class UniWebViewPopup : View<UniWebViewPopupPresenter>
    {
        private const int androidBackKeyCode = 4;

        [SerializeField] private RectTransform popup;
        [SerializeField] private Button backButton;
        [SerializeField] private Text title;

        private GameObject webViewGameObject;
        private UniWebView uniWebView;
        private string url;

        private void Start()
        {
            backButton.onClick.AddListener(onClickBackButton);
            createWebView(url);
        }

        private void OnDestroy()
        {
            closeWebView();
        }

        private void onClickBackButton()
        {
            presenter.OnClickBackButton();
        }

        public void SetData(string text, string url)
        {
            title.text = text;
            this.url = url;
        }

        private void createWebView(string url)
        {
            // The web view lives on its own GameObject, not under the popup, so closeWebView has
            // to destroy it explicitly.
            webViewGameObject = new GameObject("UniWebView");
            uniWebView = webViewGameObject.AddComponent<UniWebView>();

            // Leaves the top 12% of the screen for the header. On a 1920-pixel-high screen the
            // view starts at y 230.4 and is 1689.6 high.
            uniWebView.Frame = new Rect(0, Screen.height * 0.12f, Screen.width, Screen.height * 0.88f);
            uniWebView.OnKeyCodeReceived += (view, keyCode) =>
            {
                // Key code 4 is the Android back key. It takes the same path as the on-screen back
                // button.
                if (keyCode == androidBackKeyCode)
                {
                    onClickBackButton();
                }
            };

            uniWebView.Load(url);
            uniWebView.Show();
        }

        private void closeWebView()
        {
            Destroy(uniWebView);
            Destroy(webViewGameObject);
        }
    }
}
