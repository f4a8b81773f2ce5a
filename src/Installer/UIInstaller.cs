/*
 * Wires the UI layer. It registers the managers that place views and popups under scene
 * transforms, and binds every screen and popup type to its presenter and prefab path. It also
 * provides factories for the flow objects. UIManager, PopupManager, PresenterFactory and
 * FlowFactory are created eagerly at container start. Views, presenters and flows are resolved
 * through those bindings when requested.
 */
using DCCommons.UI.MVP;
using DCCommons.UI.Utils;
using DealOrNoDeal.UI;
using DealOrNoDeal.UI.Flow;
using DealOrNoDeal.UI.Popups;
using DealOrNoDeal.UI.Views;
using CaltaBex.Utils;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal.Installer
{
    public class UIInstaller : MonoInstaller<UIInstaller>
    {
        [SerializeField]
        private Transform viewContainer;

        [SerializeField]
        private Transform popupContainer;

        [SerializeField]
        private BriefcaseLoading loading;

        public override void InstallBindings()
        {
            Container.Bind<PresenterFactory>().AsSingle().NonLazy();
            // WithArguments passes the serialized scene references to UIManager's constructor,
            // where Zenject matches them by type. Both inspector fields must be assigned before
            // this installer runs. PopupManager receives the popup container the same way.
            Container.Bind<UIManager>().AsSingle().WithArguments(viewContainer, loading).NonLazy();
            Container.Bind<PopupManager>().AsSingle().WithArguments(popupContainer).NonLazy();

            // Each call ties a view type to its presenter type and a prefab path. The path is a
            // plain string that nothing checks at compile time, so moving or renaming a prefab
            // means updating it here.
            Container.BindViewController<RegisterView, RegisterViewPresenter>(
                PathAtResources: "Prefabs/Views/RegisterView");
            Container.BindViewController<SignUpView, SignUpViewPresenter>(
                PathAtResources: "Prefabs/Views/SignUpView");
            Container.BindViewController<UserNameView, UserNameViewPresenter>(
                PathAtResources: "Prefabs/Views/UserNameView");
            Container.BindViewController<SignInView, SignInViewPresenter>(
                PathAtResources: "Prefabs/Views/SignInView");
            Container.BindViewController<HomeView, HomeViewPresenter>(
                PathAtResources: "Prefabs/Views/HomeView");
            Container.BindViewController<GameView, GameViewPresenter>(
                PathAtResources: "Prefabs/Views/GameView");

            // These two screens are bound with BindViewPresenter rather than BindViewController.
            // Keep each pair on the extension method it uses now, since the two calls register
            // different things.
            Container.BindViewPresenter<ForgotPasswordView, ForgotPasswordViewPresenter>(
                PathAtResources: "Prefabs/Views/ForgotPasswordView");
            // The prefab name differs from the type name: WinnersView loads from WinnersListView.
            Container.BindViewPresenter<WinnersView, WinnersViewPresenter>(
                PathAtResources: "Prefabs/Views/WinnersListView");

            Container.BindViewController<PrizesPopup, PrizesPopupPresenter>(
                PathAtResources: "Prefabs/Popups/PrizesPopup");
            Container.BindViewController<YouWinPopup, YouWinPopupPresenter>(
                PathAtResources: "Prefabs/Popups/YouWinPopup");
            Container.BindViewController<TournamentWinnerPopup, TournamentWinnerPopupPresenter>(
                PathAtResources: "Prefabs/Popups/TournamentWinnerPopup");
            Container.BindViewController<MyWonTournamentPopup, MyWonTournamentPopupPresenter>(
                PathAtResources: "Prefabs/Popups/MyWonTournamentPopup");
            Container.BindViewController<AddressPopup, AddressPopupPresenter>(
                PathAtResources: "Prefabs/Popups/AddressPopup");
            Container.BindViewController<ErrorPopup, ErrorPopupPresenter>(
                PathAtResources: "Prefabs/Popups/ErrorPopup");
            Container.BindViewController<SettingsPopup, SettingsPopupPresenter>(
                PathAtResources: "Prefabs/Popups/SettingsPopup");
            Container.BindViewController<UniWebViewPopup, UniWebViewPopupPresenter>(
                PathAtResources: "Prefabs/Popups/UniWebViewPopup");
            Container.BindViewController<ProfileSettingPopup, ProfileSettingsPopupPresenter>(
                PathAtResources: "Prefabs/Popups/ProfileSettingsPopup");
            Container.BindViewController<ChangePasswordPopup, ChangePasswordPopupPresenter>(
                PathAtResources: "Prefabs/Popups/ChangePasswordPopup");
            Container.BindViewController<SubscriptionPopup, SubscriptionPopupPresenter>(
                PathAtResources: "Prefabs/Popups/SubscriptionPopup");
            Container.BindViewController<RegisterPopup, RegisterPopupPresenter>(
                PathAtResources: "Prefabs/Popups/RegisterPopup");
            Container.BindViewController<ThrowBackPopup, ThrowBackPopupPresenter>(
                PathAtResources: "Prefabs/Popups/ThrowBackPopup");

            // Each BindFactory registers a placeholder factory whose Create builds a new flow
            // instance with its dependencies injected. Unlike the single instances above, every
            // call yields a fresh flow.
            Container.Bind<FlowFactory>().AsSingle().NonLazy();
            Container.BindFactory<MainFlow, MainFlow.Factory>();
            Container.BindFactory<HomeFlow, HomeFlow.Factory>();
            Container.BindFactory<LoginFlow, LoginFlow.Factory>();
            Container.BindFactory<GameFlow, GameFlow.Factory>();
            Container.BindFactory<GuestFlow, GuestFlow.Factory>();
        }
    }
}
