/*
 * Registers each screen's view and presenter types under a string key, and exposes typed methods
 * that show a screen. Each Show method returns the screen's presenter as its presentable
 * interface, so callers can wire events and data. The registrations are made in the constructor,
 * so every Show method can be used once construction is done. The loading overlay is forwarded to
 * the BriefcaseLoading passed in.
 */
using DCCommons.UI;
using DCCommons.UI.MVP;
using DealOrNoDeal.UI.Views;
using UnityEngine;

using CaltaBex.Utils;

namespace DealOrNoDeal.UI
{
    public class UIManager : BaseUIManager
    {
        /// <summary>
        /// These keys pair each view with its presenter in registerViews.
        /// </summary>
        public const string REGISTER = "register";
        public const string SIGNUP = "signUp";
        public const string SIGNIN = "signIn";
        public const string FORGOT = "forgot";
        public const string USERNAME = "userName";
	
        public const string HOME = "home";
        public const string GAME = "game";
	
        /// <summary>
        /// Unlike the other keys, this one is lower camel case. Its value matches its name.
        /// </summary>
        public const string  winnersList = "winnersList";

        private BriefcaseLoading loading;
        
        public UIManager(Transform viewContainer, BriefcaseLoading loading, PresenterFactory presenterFactory) : base(viewContainer, presenterFactory)
        {
            this.loading = loading;
            registerViews();
        }
	
        /// <summary>
        /// Each Show method asks the base manager for one concrete presenter type and hands it back
        /// behind that screen's interface.
        /// </summary>
        public IRegisterViewPresentable ShowRegisterView()
        {
            return showView<RegisterViewPresenter>();
        }

        public ISignInPresentable ShowSignInView()
        {
            return showView<SignInViewPresenter>();
        }

        public ISignUpViewPresentable ShowSignUpView()
        {
            return showView<SignUpViewPresenter>();
        }
        
        public IUserNameViewPresentable ShowUserNameView()
        {
            return showView<UserNameViewPresenter>();
        }
        
        public IHomeViewPresentable ShowHomeView()
        {
            return showView<HomeViewPresenter>();
        }

        public IGameViewPresentable ShowGameView()
        {
            return showView<GameViewPresenter>();
        }

        public IForgotPasswordViewPresentable ShowForgotPasswordView()
        {
            return showView<ForgotPasswordViewPresenter>();
        }

        public IWinnersViewPresentable ShowWinnersView()
        {
            return showView<WinnersViewPresenter>();
        }

        /// <summary>
        /// Turns the briefcase loading overlay on or off.
        /// </summary>
        public void SetLoadingState(bool enabled)
        {
            loading.SetLoadingState(enabled);
        }

        private void registerViews()
        {
            registerView<RegisterView, RegisterViewPresenter>(REGISTER);
            registerView<SignUpView, SignUpViewPresenter>(SIGNUP);
            registerView<SignInView, SignInViewPresenter>(SIGNIN);
            registerView<UserNameView, UserNameViewPresenter>(USERNAME);
		
            registerView<HomeView, HomeViewPresenter>(HOME);
            registerView<GameView, GameViewPresenter>(GAME);
            registerView<ForgotPasswordView, ForgotPasswordViewPresenter>(FORGOT);
		
            // Every Show method above depends on its pair being registered here.
            registerView<WinnersView, WinnersViewPresenter>(winnersList);
        }
    }
}
