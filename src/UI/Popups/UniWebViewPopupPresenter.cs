/*
 * Passes the title and url through to the web view popup, and hides it when back is pressed.
 */
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Popups
{
    public class UniWebViewPopupPresenter : Presenter<UniWebViewPopup>, IUniWebViewPopupPresentable
    {
        public UniWebViewPopupPresenter(UniWebViewPopup view) : base(view)
        {
        }

        public void OnClickBackButton()
        {
            View.Hide();
        }

        public void SetData(string title, string url)
        {
            View.SetData(title, url);
        }
    }
}
