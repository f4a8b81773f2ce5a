// Stand-in for the maker's MVP view base (DCCommons.UI.MVP); a plain replacement so the game's scripts run.
using DCCommons.Utils;
using UnityEngine;

namespace DCCommons.UI.MVP
{
    /// <summary>What the presenter and the UI manager need of any view.</summary>
    internal interface IView
    {
        void SetPresenter(object presenter);

        void Show();

        void Hide();
    }

    /// <summary>
    /// A view behaviour driven by its presenter. Show activates the object and runs the show
    /// transition; Hide runs the hide transition, then destroys the object (every show of a view
    /// or popup makes a new instance).
    /// </summary>
    public class View<TPresenter> : MonoBehaviour, IView
    {
        protected TPresenter presenter;

        private int visibility;

        void IView.SetPresenter(object presenter)
        {
            this.presenter = (TPresenter)presenter;
        }

        public void Show()
        {
            visibility++;
            gameObject.SetActive(true);
            transitionShow(new AsyncTask());
        }

        public void Hide()
        {
            int hiding = ++visibility;
            AsyncTask transition = new AsyncTask();
            transition.OnSuccess(() =>
            {
                if (hiding != visibility || this == null)
                {
                    return;
                }
                Destroy(gameObject);
            });
            transitionHide(transition);
        }

        protected virtual void transitionShow(AsyncTask transition)
        {
            transition.Success();
        }

        protected virtual void transitionHide(AsyncTask transition)
        {
            transition.Success();
        }
    }
}
