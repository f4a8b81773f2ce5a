// Stand-in for the maker's BaseUIManager (DCCommons.UI); a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;
using DCCommons.UI.MVP;
using UnityEngine;

namespace DCCommons.UI
{
    /// <summary>
    /// Shows the registered main views one at a time under the view container. Each show makes a
    /// new presenter and view (so handlers a flow added to an earlier instance never fire again)
    /// and hides the view shown before, which is destroyed after its hide transition.
    /// </summary>
    public class BaseUIManager
    {
        private readonly Transform viewContainer;
        private readonly PresenterFactory presenterFactory;
        private readonly Dictionary<Type, string> keys = new Dictionary<Type, string>();
        private IView current;

        public BaseUIManager(Transform viewContainer, PresenterFactory presenterFactory)
        {
            this.viewContainer = viewContainer;
            this.presenterFactory = presenterFactory;
        }

        protected void registerView<TView, TPresenter>(string key)
        {
            keys[typeof(TPresenter)] = key;
        }

        protected TPresenter showView<TPresenter>()
        {
            if (!keys.ContainsKey(typeof(TPresenter)))
            {
                throw new InvalidOperationException("No view registered for " + typeof(TPresenter).Name);
            }
            TPresenter presenter = presenterFactory.Create<TPresenter>();
            Component view = ((IPresenter)presenter).ViewComponent;
            view.transform.SetParent(viewContainer, false);
            if (current != null && (Component)current != null)
            {
                current.Hide();
            }
            current = (IView)view;
            current.Show();
            return presenter;
        }
    }
}
