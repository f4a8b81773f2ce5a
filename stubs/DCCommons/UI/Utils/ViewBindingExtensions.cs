// Stand-in for the maker's view-binding helpers on Zenject's container (DCCommons.UI.Utils); a plain replacement so the game's scripts run.
using UnityEngine;
using Zenject;

namespace DCCommons.UI.Utils
{
    /// <summary>
    /// Binds a presenter so each resolve clones the view prefab at the given Resources path,
    /// injects the clone, and builds a new presenter with that view (other constructor parameters
    /// come from the container).
    /// </summary>
    public static class ViewBindingExtensions
    {
        public static ScopeBinder BindViewController<TView, TPresenter>(this DiContainer container, string PathAtResources)
            where TView : Component
        {
            return container.BindProvider(typeof(TPresenter), () =>
            {
                TView prefab = Resources.Load<TView>(PathAtResources);
                if (prefab == null)
                {
                    throw new ZenjectException("No prefab with " + typeof(TView).Name + " at Resources/" + PathAtResources);
                }
                TView view = container.InstantiatePrefabForComponent<TView>(prefab);
                return container.Instantiate<TPresenter>(new object[] { view });
            });
        }

        public static ScopeBinder BindViewPresenter<TView, TPresenter>(this DiContainer container, string PathAtResources)
            where TView : Component
        {
            return container.BindViewController<TView, TPresenter>(PathAtResources);
        }
    }
}
