// Stand-in for the maker's MVP presenter base (DCCommons.UI.MVP); a plain replacement so the game's scripts run.
using UnityEngine;

namespace DCCommons.UI.MVP
{
    internal interface IPresenter
    {
        Component ViewComponent { get; }
    }

    /// <summary>A plain class owning one view; it becomes the view's presenter when built.</summary>
    public class Presenter<TView> : IPresenter where TView : Component
    {
        public Presenter(TView view)
        {
            View = view;
            IView binding = view as IView;
            if (binding != null)
            {
                binding.SetPresenter(this);
            }
        }

        public TView View { get; private set; }

        Component IPresenter.ViewComponent
        {
            get { return View; }
        }
    }
}
