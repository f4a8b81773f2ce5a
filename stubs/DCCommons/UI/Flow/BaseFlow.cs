// Stand-in for the maker's BaseFlow (DCCommons.UI.Flow); a plain replacement so the game's scripts run.
using System;

namespace DCCommons.UI.Flow
{
    /// <summary>A step of the app's navigation: Start begins it, finish raises OnFinished.</summary>
    public abstract class BaseFlow
    {
        public event Action OnFinished;

        public abstract void Start();

        protected virtual void finish()
        {
            OnFinished?.Invoke();
        }
    }
}
