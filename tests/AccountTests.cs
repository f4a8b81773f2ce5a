/*
 * Each test plays the game inside a GameRun in a using block, so the run is disposed when the test
 * ends. It drives the screens by tapping and typing named controls, then checks the outcome in
 * three places: the text from host.Screen(), the server's record read through Api calls such as
 * "players/me", and what the game recorded, such as PlayerPrefs and AppsFlyer events. Several
 * tests first create an account straight through the register endpoint, so the screens meet a
 * taken email, a taken user name or a known password.
 */
using System;
using System.Linq;
using DealOrNoDeal;
using DealOrNoDeal.Networking.Rest.Service;
using DealOrNoDeal.Player;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static AccountSteps;

/// <summary>The account jobs: register, sign in (email, Facebook), forgot password, legal pages, log out, sign-up.</summary>
public class AccountTests
{
    [Fact]
    public void GuestRegistersWithEmailAndUserNameKeepingAccountAndNewsletter()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            // This account is made through the API so that its email and user name already exist
            // when the screens try them.
            Api(run, "POST", "player/auth/register", new { email = "taken@example.com", password = "pw", username = "Taken" });
            // The guest's id is read before registering, and the later equality check shows that
            // registering turns this guest into the named player rather than creating a second
            // one.
            int guestId = (int)Api(run, "GET", "players/me")["id"];
            Tap(host, "prizeButton", "registerButton");
            host.Wait(1);
            // The newsletter toggle is pressed before sign-up, and the server's newsletter flag is
            // checked at the end, so the choice must travel through the whole registration.
            Tap(host, "newsletterToggle", "signUpButton");

            // A taken email is refused at the email step, before the user name screen is reached.
            SignUp(host, "taken@example.com", "pw");
            Assert.Contains("errorText: Email Already Exists", host.Screen());
            SignUp(host, "ann@example.com", "pw");
            // The lower-case name is expected to clash with the account registered as "Taken", so
            // the user name check must ignore case.
            host.Type("userNameInputField", "taken");
            Tap(host, "letsGoButton");
            // A taken name keeps the player on UserNameView with the error shown instead of moving
            // on.
            Assert.Equal("UserNameView", TopView(host));
            Assert.Contains("errorText: Username Already Exists", host.Screen());
            host.Type("userNameInputField", "Ann");
            Tap(host, "letsGoButton");
            host.Wait(1);

            Assert.Contains("userNameText: Ann", host.Screen());
            Assert.Contains("totalWonText: $0", host.Screen());
            JObject me = Api(run, "GET", "players/me");
            Assert.Equal(guestId, (int)me["id"]);
            Assert.True((bool)me["newsletter"]);
            // The newest tracked event must name email as the registration method.
            Assert.Equal("email", AppsFlyer.TrackedEvents.Last().Values["af_registration_method"]);
        }
    }

    [Fact]
    public void SignInWithEmailOpensThatPlayersHome()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            Api(run, "POST", "player/auth/register", new { email = "ann@example.com", password = "secret", username = "Ann" });
            Tap(host, "prizeButton", "signInButton");
            host.Type("emailInputField", "ann@example.com");

            // A wrong password must show the login error and leave the player on the sign-in
            // screen; the correct password is then typed into the same field.
            host.Type("passwordInputField", "wrong");
            Tap(host, "signInButton");
            Assert.Contains("errorText: Invalid Login or Password", host.Screen());
            host.Type("passwordInputField", "secret");
            Tap(host, "signInButton");
            host.Wait(1);

            Assert.Contains("userNameText: Ann", host.Screen());
            // After signing in, the PlayerInfo resolved from the game must no longer be flagged as
            // a guest.
            Assert.False(Resolve<PlayerInfo>().IsGuestUser);
        }
    }

    [Fact]
    public void SignInWithFacebookOpensTheHomeAndReportsTheRegistration()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            // The event count is taken before sign-in, so the later check demands exactly one new
            // event.
            int events = AppsFlyer.TrackedEvents.Count;
            Tap(host, "prizeButton", "registerButton");
            host.Wait(1);
            Tap(host, "facebookButton");
            host.Wait(1);

            JObject me = Api(run, "GET", "players/me");
            // A positive fbID on the server shows the account is linked, and the name on the home
            // screen must be the server's firstName.
            Assert.True((long)me["fbID"] > 0);
            Assert.Contains("userNameText: " + me["firstName"], host.Screen());
            Assert.Equal("HomeView", TopView(host));
            Assert.Equal(events + 1, AppsFlyer.TrackedEvents.Count);
            Assert.Equal("Facebook", AppsFlyer.TrackedEvents.Last().Values["af_registration_method"]);
        }
    }

    [Fact]
    public void ForgotPasswordReturnsToSignInWithThePopupOrShowsTheServersMessage()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            // The registered address contains a plus sign, so the reset request must find it as
            // typed.
            Api(run, "POST", "player/auth/register", new { email = "ann+news@example.com", password = "secret", username = "Ann" });
            Tap(host, "prizeButton", "signInButton", "forgotPasswordButton");

            // An unknown email keeps ForgotPasswordView open and shows the server's message naming
            // that email, together with the errorTransform element.
            host.Type("emailInputField", "nobody@example.com");
            Tap(host, "sendButton");
            host.Wait(1);
            Assert.Equal("ForgotPasswordView", TopView(host));
            Assert.Contains("errorText: No player with email nobody@example.com", host.Screen());
            Assert.NotNull(host.Find("errorTransform"));
            host.Type("emailInputField", "ann+news@example.com");
            Tap(host, "sendButton");
            host.Wait(1);

            // A successful reset goes back to SignInView and shows a confirmation message there.
            Assert.Equal("SignInView", TopView(host));
            Assert.Contains("messageText: Password sent to your email", host.Screen());
        }
    }

    [Fact]
    public void TermsAndPrivacyOpenTheWebViewPopupAndBackClosesIt()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            Tap(host, "prizeButton", "registerButton");
            host.Wait(1);
            // Each entry holds the button to press, the expected popup title and the page name
            // expected in the URL, so both legal pages go through the same open-and-back steps.
            foreach (string[] page in new[] { new[] { "termsOfUseButton", "Terms of Use", "terms" }, new[] { "privacyPolicyButton", "Privacy Policy", "privacy" } })
            {
                Tap(host, page[0]);
                Assert.Contains("title: " + page[1], host.Screen());
                Assert.Contains("url: https://legal.example/" + page[2] + ".html", host.Screen());
                Tap(host, "backButton");
                host.Wait(1);
                // After back, no web view may remain on screen and the register screen must be on
                // top again.
                Assert.DoesNotContain("UniWebView", host.Screen());
                Assert.Equal("RegisterView", TopView(host));
            }
        }
    }

    [Fact]
    public void LogOutClearsPrefsResetsSoundAndOpensANewGuestsHome()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            Register(host, "ann@example.com", "pw", "Ann");
            // Music and sound are switched off first, and the saved music value of 0 confirms the
            // toggles were stored before logging out.
            Tap(host, "settingsButton", "musicToggleClick", "soundFxToggleClick", "okButton");
            Assert.Equal(0, PlayerPrefs.GetInt("music"));
            // The old token is kept so the test can show that logging out issues a different one.
            string token = PlayerPrefs.GetString("authToken");
            Tap(host, "profileSettingsButton", "logOutButton");
            // Three seconds give the log-out time to finish and the new guest's home time to
            // appear.
            host.Wait(3);

            Assert.Contains("userNameText: Register to win!", host.Screen());
            // Both sound settings must be back to 1, and the new token must belong to a new guest
            // account.
            Assert.Equal(1, PlayerPrefs.GetInt("sound"));
            Assert.Equal(1, PlayerPrefs.GetInt("music"));
            Assert.False(PlayerPrefs.HasKey("fbId"));
            Assert.False(PlayerPrefs.HasKey("logOut"));
            Assert.NotEqual(token, PlayerPrefs.GetString("authToken"));
            Assert.StartsWith("Guest", (string)Api(run, "GET", "players/me")["username"]);
        }
    }

    [Fact]
    public void UserServiceSignUpRegistersAPlayerOrNamesTheFault()
    {
        using (var run = new GameRun())
        {
            // No home screen is needed here, because the test calls UserService directly.
            run.Start().Wait(1);
            UserService users = Resolve<UserService>();
            PlayerInfo info = Resolve<PlayerInfo>();
            // Calls SignUp and waits half a second for a callback, then returns "ok" on success or
            // the error message on failure; it returns null if neither callback ran in that time.
            Func<string, string, string> signUp = (email, userName) =>
            {
                string outcome = null;
                users.SignUp(email, "pw", userName, true).OnSuccess(() => outcome = "ok").OnFail(e => outcome = e.Message);
                run.Host.Wait(0.5f);
                return outcome;
            };

            // A successful sign-up must update PlayerInfo straight away, and the server's player
            // must have the same id and email.
            Assert.Equal("ok", signUp("dee@example.com", "Dee"));
            Assert.False(info.IsGuestUser);
            Assert.Equal("Dee", info.UserName);
            JObject me = Api(run, "GET", "players/me");
            Assert.Equal(info.PlayerId, (int)me["id"]);
            Assert.Equal("dee@example.com", (string)me["email"]);

            // Reusing the name "Dee" must fail with the server's message, and an address without
            // an at sign must be rejected as invalid.
            Assert.Equal("Username Already Exists", signUp("eve@example.com", "Dee"));
            Assert.Equal("Invalid Email", signUp("not-an-email", "Eve"));
        }
    }

    [Fact]
    public void BackFromEachLoginScreenGoesWhereLoginFlowSays()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            Tap(host, "prizeButton", "registerButton");
            host.Wait(1);
            Tap(host, "signUpButton");
            SignUp(host, "bob@example.com", "pw");
            Assert.Equal("UserNameView", TopView(host));
            Tap(host, "backButton");
            // Going back from UserNameView returns to the sign-up form with the typed email still
            // filled in.
            Assert.Contains("emailInputField (input): bob@example.com", host.Screen());
            Tap(host, "signInButton", "backButton");
            Assert.Equal("SignUpView", TopView(host));
            Tap(host, "backButton", "signUpButton");
            // Leaving the sign-up form back to the register screen and opening it again clears the
            // email field.
            Assert.Contains("emailInputField (input): \n", host.Screen());
            // Back from ForgotPasswordView returns to SignInView, and back from there returns to
            // RegisterView.
            Tap(host, "backButton", "signInButton", "forgotPasswordButton", "backButton");
            Assert.Equal("SignInView", TopView(host));
            Tap(host, "backButton");
            Assert.Equal("RegisterView", TopView(host));
            Tap(host, "backButton");
            host.Wait(1);
            Assert.Equal("HomeView", TopView(host));

            // Sign-in opened from the home screen goes back straight to HomeView, and the player
            // is still a guest.
            Tap(host, "prizeButton", "signInButton", "backButton");
            host.Wait(1);
            Assert.Equal("HomeView", TopView(host));
            Assert.Contains("userNameText: Register to win!", host.Screen());
        }
    }
}
