// Stand-in for the maker's PresenterFactory (DCCommons.UI.MVP); a plain replacement so the game's scripts run.
using Zenject;

namespace DCCommons.UI.MVP
{
    /// <summary>
    /// Makes presenters through the container; each presenter bound with BindViewController or
    /// BindViewPresenter comes with a new view cloned from its prefab.
    /// </summary>
    public class PresenterFactory
    {
        private readonly DiContainer container;

        public PresenterFactory(DiContainer container)
        {
            this.container = container;
        }

        public TPresenter Create<TPresenter>()
        {
            return container.Resolve<TPresenter>();
        }
    }
}
