/*
 * Gives the flows one place to open each popup: every public Show method passes a presenter type
 * and its view type to the generic show, which builds the presenter and places and shows its view.
 * The new presenter is returned so the caller can fill it with data and subscribe to its events
 * after it is already visible. Several Show methods return only an interface the presenter
 * implements, which limits callers to those events and setters. The container and factory are set
 * once in the constructor and shared by every popup.
 */
using DCCommons.UI.MVP;
using DealOrNoDeal.UI.Popups;
using UnityEngine;

namespace DealOrNoDeal.UI
{
    /// <summary>
    /// Opens popups over whatever is on screen: each Show makes a new popup from its prefab,
    /// parents it last under the popup container, so it draws on top, and shows it. A popup
    /// destroys itself when hidden.
    /// </summary>
    public class PopupManager
    {
        /// <summary>
        /// Set once by the constructor and never replaced, so every popup opened here shares this
        /// one parent.
        /// </summary>
        private Transform popupContainer;
        /// <summary>
        /// Builds each presenter; show reads the View of the presenter it returns.
        /// </summary>
        private PresenterFactory presenterFactory;

        public PopupManager(Transform popupContainer, PresenterFactory presenterFactory)
        {
            this.popupContainer = popupContainer;
            this.presenterFactory = presenterFactory;
        }

        public PrizesPopupPresenter ShowPrizesPopup()
        {
            return show<PrizesPopupPresenter, PrizesPopup>();
        }

        public YouWinPopupPresenter ShowYouWinPopup()
        {
            return show<YouWinPopupPresenter, YouWinPopup>();
        }

        /// <summary>
        /// Returns only the interface, so callers reach just the winner info setters and the
        /// winners event.
        /// </summary>
        public ITournamentWinnerPopupPresentable ShowTournamentWinnerPopup()
        {
            return show<TournamentWinnerPopupPresenter, TournamentWinnerPopup>();
        }

        public MyWonTournamentPopupPresenter ShowMyWonTournamentPopup()
        {
            return show<MyWonTournamentPopupPresenter, MyWonTournamentPopup>();
        }

        public AddressPopupPresenter ShowAddressPopup()
        {
            return show<AddressPopupPresenter, AddressPopup>();
        }

        public IErrorPopupPresentable ShowErrorPopup()
        {
            return show<ErrorPopupPresenter, ErrorPopup>();
        }

        public SettingsPopupPresenter ShowSettingsPopup()
        {
            return show<SettingsPopupPresenter, SettingsPopup>();
        }

        public IUniWebViewPopupPresentable ShowUniWebViewPopup()
        {
            return show<UniWebViewPopupPresenter, UniWebViewPopup>();
        }

        public IProfileSettingsPopupPresentable ShowProfileSettingsPopup()
        {
            return show<ProfileSettingsPopupPresenter, ProfileSettingPopup>();
        }

        public ChangePasswordPopupPresenter ShowChangePasswordPopup()
        {
            return show<ChangePasswordPopupPresenter, ChangePasswordPopup>();
        }

        public ISubscriptionPopupPresentable ShowSubscriptionPopup()
        {
            return show<SubscriptionPopupPresenter, SubscriptionPopup>();
        }

        public IRegisterPopupPresentable ShowRegisterPopup()
        {
            return show<RegisterPopupPresenter, RegisterPopup>();
        }

        public IThrowBackPopupPresentable ShowThrowBackPopup()
        {
            return show<ThrowBackPopupPresenter, ThrowBackPopup>();
        }

        /// <summary>
        /// The two constraints tie the pair together: TPresenter must present TView and TView must
        /// be bound to TPresenter, so a mismatched pair will not compile.
        /// </summary>
        private TPresenter show<TPresenter, TView>()
            where TPresenter : Presenter<TView>
            where TView : View<TPresenter>
        {
            TPresenter popup = presenterFactory.Create<TPresenter>();
            // Passing false keeps the view's local position, scale and anchors instead of
            // recomputing them to hold its world position, so it lays out inside the container as
            // designed.
            popup.View.transform.SetParent(popupContainer, false);
            // Shown before returning, so callers set data and subscribe on a popup that is already
            // visible.
            popup.View.Show();
            return popup;
        }
    }
}
