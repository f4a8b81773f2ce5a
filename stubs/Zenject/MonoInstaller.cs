// Stand-in for Zenject's MonoInstaller (Zenject); a plain replacement so the game's scripts run.
using UnityEngine;

namespace Zenject
{
    /// <summary>A scene behaviour that adds bindings to the scene's container.</summary>
    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject]
        private DiContainer container = null;

        protected DiContainer Container
        {
            get { return container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }
}
