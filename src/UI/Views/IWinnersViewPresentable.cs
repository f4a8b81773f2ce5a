using System;

namespace DealOrNoDeal.UI.Views
{
    /// <summary>
    /// What the home and guest flows see of the winners list.
    /// </summary>
    public interface IWinnersViewPresentable
    {
        event Action OnBackSelected;

        void SetData(bool soundFx, bool music, bool isMyTournaments);
    }
}
