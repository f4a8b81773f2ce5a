using System;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// What the flows use of the message popup.
    /// </summary>
    public interface IErrorPopupPresentable
    {
        event Action OnButtonClicked;

        void SetData(string message, bool soundFxState, string buttonText);
    }
}
