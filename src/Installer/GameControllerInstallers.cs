/*
 * Registers scene components assigned in the inspector with the Zenject container, so other
 * classes receive them by injection. Each serialized component is bound as the one instance for
 * its type.
 */
using DCCommons.Utils;
using DealOrNoDeal.UI.Popups;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal.Installer
{
    public class GameControllerInstallers : MonoInstaller<GameControllerInstallers>
    {
        [SerializeField]
        private GameManager gameManager = null;

        [SerializeField]
        private TelevisionHostController televisionHostController = null;

        [SerializeField]
        private AsyncProcessor asyncProcessor = null;

        [SerializeField]
        private SoundManager soundManager = null;

        [SerializeField]
        private AdsManager adsManager = null;

        [SerializeField]
        private AppsFlyerManager appsFlyerManager = null;

        [SerializeField]
        private ShareManager shareManager = null;

        public override void InstallBindings()
        {
            // BindInstance hands out the existing scene object itself rather than building a new
            // one, and AsSingle keeps a single binding per type.
            Container.BindInstance(gameManager).AsSingle();
            Container.BindInstance(televisionHostController).AsSingle();
            Container.BindInstance(asyncProcessor).AsSingle();
            Container.BindInstance(soundManager).AsSingle();
            Container.BindInstance(adsManager).AsSingle();
            Container.BindInstance(appsFlyerManager).AsSingle();
            // LocalNotifications is not a scene object: Zenject builds it through its
            // parameterless constructor on first request and reuses that one instance.
            Container.Bind<LocalNotifications>().AsSingle();
            Container.BindInstance(shareManager).AsSingle();
        }
    }
}
