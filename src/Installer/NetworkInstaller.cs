/*
 * Chooses the REST server settings from an inspector field and registers the JSON converter, the
 * REST client and the game's services as single instances. NonLazy services are built as soon as
 * the container starts, which in turn builds whatever their constructors need. The PlayerInfo and
 * AnalyticsService bindings are created on first injection.
 */
using DCCommons.Networking.Rest;
using DCCommons.Networking.Rest.Config;
using DCCommons.Networking.Rest.Converter;
using DealOrNoDeal.Networking.Rest.Config;
using DealOrNoDeal.Networking.Rest.Converter;
using DealOrNoDeal.Networking.Rest.Service;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal.Installer
{
    public class NetworkInstaller : MonoInstaller<NetworkInstaller>
    {
        [SerializeField]
        private ConnectionState connectionState;

        public override void InstallBindings()
        {
            // Local selects LocalConfig. Any other ConnectionState value falls through to
            // DevConfig.
            if (connectionState == ConnectionState.Local)
            {
                Container.Bind<DCRestConfig>().To<LocalConfig>().AsSingle();
            }
            else
            {
                Container.Bind<DCRestConfig>().To<DevConfig>().AsSingle();
            }

            Container.Bind<DCRestObjectConverter>().To<DondNewtonsoftJsonConverter>().AsSingle();
            Container.Bind<DCRestClient>().AsSingle();
            
            // NonLazy forces construction at startup. IAPService's constructor therefore pulls in
            // PlayerInfo, GameManager and AsyncProcessor, so those bindings must be resolvable at
            // that point.
            Container.Bind<UserService>().AsSingle().NonLazy();
            Container.Bind<TournamentService>().AsSingle().NonLazy();
            Container.Bind<IAPService>().AsSingle().NonLazy();
            Container.Bind<PlayerInfo>().AsSingle();
            Container.Bind<AnalyticsService>().AsSingle();
        }
    }
}
