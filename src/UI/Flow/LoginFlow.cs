/*
 * Walks a player through the account screens: register choice, sign-in, sign-up with email and
 * password, username entry, and forgot-password. Each show method displays a screen and wires its
 * events to the next screen. Back navigation is routed by the screen sign-in was opened from.
 * SetData must run before Start to pick the entry screen. Email, password and newsletter choice
 * are kept in fields until the username step, where a guest account is converted or a new account
 * is created. The flow ends with finish() on success, or raises OnBackSelected to leave.
 */
using System;
using DCCommons.UI.Flow;
using DealOrNoDeal.Networking.Rest.Service;
using DealOrNoDeal.UI.Popups;
using DealOrNoDeal.UI.Views;
using CaltaBex.Utils;
using UnityEngine;
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
	public class LoginFlow : BaseFlow
	{
		/// <summary>
		/// Records which screen opened sign-in, so back from sign-in or forgot-password returns
		/// there.
		/// </summary>
		private enum LoginScreen
		{
			Register,
			SignIn,
			SignUp
		}
		
		public class Factory : PlaceholderFactory<LoginFlow>
		{
		}
        
		public event Action OnBackSelected;
		
		private bool isGuestUser;
		private bool showSignInView;
		
		private string emailAddress;
		private string password;
		
		private bool newsletterState;
		
		private UIManager uiManager;
		private PopupManager popupManager;
		private FlowFactory flowFactory;
		private UserService userService;
		private SoundManager soundManager;
		private PlayerInfo playerInfo;
		private AnalyticsService analyticsService;

		private string privacyPolicyURL = "https://legal.example/privacy.html";

		private string termsURL = "https://legal.example/terms.html";
		
		public LoginFlow(UIManager uiManager, PopupManager popupManager, FlowFactory flowFactory, UserService userService,
			SoundManager soundManager, PlayerInfo playerInfo, AnalyticsService analyticsService)
		{
			this.uiManager = uiManager;
			this.popupManager = popupManager;
			this.flowFactory = flowFactory;
			this.userService = userService;
			this.soundManager = soundManager;
			this.playerInfo = playerInfo;
			this.analyticsService = analyticsService;
		}

		public override void Start()
		{
			if (showSignInView)
			{
				showSignIn(LoginScreen.SignIn);
			}
			else
			{
				showRegister();
			}
		}
		
		/// <summary>
		/// Must be called before Start. Without it, both flags stay false and Start opens the
		/// register screen.
		/// </summary>
		public void SetData(bool isGuestUser, bool showSignInView)
		{
			this.isGuestUser = isGuestUser;
			this.showSignInView = showSignInView;
		}

		private void showRegister()
		{
			var registerView = uiManager.ShowRegisterView();

			// Clearing these means a later sign-up screen reached from register starts blank.
			emailAddress = string.Empty;
			password = string.Empty;
			
			registerView.SetData(isGuestUser);
			registerView.OnSignedInWithFB += delegate
			{
				analyticsService.RegistrationComplete(true);
				finish();
			};
			registerView.OnSignInSelected += delegate { showSignIn(LoginScreen.Register); };
			// The newsletter choice is only stored here; it is sent at the username step.
			registerView.OnSignUpSelected += delegate(bool newsletter)
			{
				showSignUp();
				newsletterState = newsletter;
			};
			registerView.OnTermsOfUseSelected += delegate { showUniWebViewPopup("Terms of Use", termsURL); };
			registerView.OnPrivacyPolicySelected += delegate { showUniWebViewPopup("Privacy Policy", privacyPolicyURL); };
			registerView.OnBackSelected += delegate
			{
				OnBackSelected?.Invoke();
			};
		}

		private void showUniWebViewPopup(string title, string url)
		{
			var popup = popupManager.ShowUniWebViewPopup();
			popup.SetData(title, url);
		}

		private void showSignIn(LoginScreen previousScreen)
		{
			var signIn = uiManager.ShowSignInView();

			signIn.OnForgotSelected += delegate { showForgotPassword (previousScreen); };
			signIn.OnBackSelected += delegate
			{
				// Back returns to register or sign-up, depending on where sign-in came from. When
				// sign-in was the entry screen, back leaves the flow.
				switch (previousScreen)
				{
					case LoginScreen.Register:
						showRegister();
						break;
					case LoginScreen.SignUp:
						showSignUp();
						break;
					case LoginScreen.SignIn:
						OnBackSelected?.Invoke();
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(previousScreen), previousScreen, null);
				}
			};
			signIn.OnSignInSuccess += finish;
		}

		private void showForgotPassword(LoginScreen previousScreen)
		{
			var forgotPasswordView = uiManager.ShowForgotPasswordView();
			
			// previousScreen is passed through, so back from sign-in still leads to the right
			// screen after a password reset.
			forgotPasswordView.OnBackSelected += delegate { showSignIn (previousScreen); };
			forgotPasswordView.OnResetSuccess += delegate
			{
				showSignIn(previousScreen);
				var errorWindow = popupManager.ShowErrorPopup();
				errorWindow.SetData("Password sent to your email", soundManager.SoundFxState,"OK");
			};
		}

		private void showSignUp()
		{
			var signUp = uiManager.ShowSignUpView();

			// Fields are prefilled only when both values were entered before, such as when
			// returning from the username screen.
			if (emailAddress != string.Empty && password != string.Empty)
			{
				signUp.SetInputFieldValues(emailAddress, password);
			}

			signUp.OnBackSelected += showRegister;
			signUp.OnSignUpSelected += delegate(string email, string pass)
			{
				checkEmail(signUp, email, pass);
			};
			signUp.OnSignInSelected += delegate { showSignIn(LoginScreen.SignUp);};
		}
		
		private void showUserName()
		{
			var userNameViewPresentable = uiManager.ShowUserNameView();

			userNameViewPresentable.OnBackSelected += delegate { showSignUp(); };
			userNameViewPresentable.OnLetsGoSelected += delegate(string userName) {onSignUpHandler(userNameViewPresentable, userName);};
		}

		private void checkEmail(ISignUpViewPresentable signUpViewPresentable, string email, string pass)
		{
			emailAddress = email;
			password = pass;
			// Email and password are stored before validation, so a later sign-up screen shows
			// them even when the check fails.
			userService.CheckEmailValidation(emailAddress).OnSuccess(delegate { showUserName(); }).OnFail(delegate(Exception error) { signUpViewPresentable.OnSignUpFail(error.Message); });
		}

		private void onSignUpHandler(IUserNameViewPresentable userNameViewPresentable, string userName)
		{
			// Branches on playerInfo.IsGuestUser, not on the isGuestUser value passed to SetData.
			if (playerInfo.IsGuestUser)
			{
				userService.TransferGuestToUser(emailAddress, password, userName, newsletterState).OnSuccess(delegate
				{
					analyticsService.RegistrationComplete(false);
					finish();
				}).OnFail((error => userNameViewPresentable.ShowError(error.Message)));
			}
			else
			{
				userService.SignUp(emailAddress, password, userName, newsletterState).OnSuccess(delegate { finish(); }).OnFail(exception => userNameViewPresentable.ShowError(exception.Message));
			}
		}
	}
}
