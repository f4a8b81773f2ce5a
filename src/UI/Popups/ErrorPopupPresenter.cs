using System;
using DCCommons.UI.MVP;

namespace DealOrNoDeal.UI.Popups
{
    /// <summary>
    /// Presenter for the message popup: its one button hides it and raises OnButtonClicked.
    /// </summary>
    public class ErrorPopupPresenter : Presenter<ErrorPopup>, IErrorPopupPresentable
    {
        public ErrorPopupPresenter(ErrorPopup view) : base(view) { }

        public event Action OnButtonClicked;

        public void SetData(string message, bool soundFxState, string buttonText)
        {
            View.SetData(message, soundFxState, buttonText);
        }

        public void OnClickOkButton()
        {
            View.Hide();
            OnButtonClicked?.Invoke();
        }
    }
}
