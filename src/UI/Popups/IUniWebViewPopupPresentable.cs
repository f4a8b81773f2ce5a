namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the flows use of the web page popup.
    /// </summary>
    public interface IUniWebViewPopupPresentable
    {
        void SetData(string title, string url);
    }
}
