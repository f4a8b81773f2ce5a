/*
 * Hands out new flow objects by forwarding to one Zenject factory per flow type. The five
 * factories arrive through the constructor, and each Create method calls the matching factory's
 * Create and returns its result unchanged, so how a flow is built is set by that factory's
 * container binding.
 */
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
    /// <summary>
    /// Flow factory, which responsible for making instances of flows
    /// </summary>
    public class FlowFactory
    {
        #region FIELDS

        private MainFlow.Factory     mainFlowFactory;
        private HomeFlow.Factory     homeFlowFactory;
        private LoginFlow.Factory    loginFlowFactory;
        private GameFlow.Factory     gameFlowFactory;
        private GuestFlow.Factory    guestFlowFactory;

        #endregion

        #region CONTSRUCTORS

        /// <summary>
        /// Zenject resolves these five parameters from its container when it builds FlowFactory; a
        /// missing binding makes resolution fail.
        /// </summary>
        public FlowFactory(
            MainFlow.Factory    mainFlowFactory,
            HomeFlow.Factory    homeFlowFactory,
            LoginFlow.Factory   loginFlowFactory,
            GameFlow.Factory    gameFlowFactory,
            GuestFlow.Factory   guestFlowFactory
        )
        {
            this.mainFlowFactory        = mainFlowFactory;
            this.homeFlowFactory        = homeFlowFactory;
            this.loginFlowFactory       = loginFlowFactory;
            this.gameFlowFactory        = gameFlowFactory;
            this.guestFlowFactory       = guestFlowFactory;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Each Create method returns exactly what the matching factory produces.
        /// </summary>
        public MainFlow CreateMainFlow()
        {
            return this.mainFlowFactory.Create();
        }

        public HomeFlow CreateHomeFlow()
        {
            return this.homeFlowFactory.Create();
        }

        public LoginFlow CreateLoginFlow()
        {
            return this.loginFlowFactory.Create();
        }

        public GameFlow CreateGameFlow()
        {
            return this.gameFlowFactory.Create();
        }

        public GuestFlow CreateGuestFlow()
        {
            return this.guestFlowFactory.Create();
        }

        #endregion
    }
}
