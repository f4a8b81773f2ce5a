// Stand-in for Zenject's SceneContext (Zenject); a plain replacement so the game's scripts run.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Awakes before every other behaviour: builds the scene's container, runs the installers the
    /// scene lists, builds the NonLazy bindings, then injects every behaviour in the scene, so all
    /// injection is done before any Start.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            Container = new DiContainer();
            foreach (MonoInstaller installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveRoots();
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>(true))
            {
                if (!(behaviour is MonoInstaller))
                {
                    Container.Inject(behaviour);
                }
            }
        }
    }
}
