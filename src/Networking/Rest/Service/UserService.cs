using DCCommons.Networking.Rest;
using System;
using UnityEngine;
using System.Collections.Generic;
using DCCommons.Utils;
using Facebook.Unity;
using DealOrNoDeal.Networking.Rest.Requests;
using DealOrNoDeal.Networking.Rest.Response;

namespace DealOrNoDeal.Networking.Rest.Service
{
    public class UserService
    {
        private DCRestClient restClient;
        private PlayerInfo playerInfo;
        private AsyncTask fbLoginResult;
        private bool newsletter;

        private UserService(DCRestClient restClient, PlayerInfo playerInfo)
        {
            this.restClient = restClient;
            this.playerInfo = playerInfo;
            restClient.AddGlobalHeader("Content-Type", "application/json");


            if (PlayerPrefs.HasKey("authToken"))
            {
                restClient.AddGlobalHeader("X-AUTH-TOKEN", xAuthToken);      
            }


            initializeFB();
        }

        private string xAuthToken
        {
            set
            {
                PlayerPrefs.SetString("authToken", value);
                restClient.AddGlobalHeader("X-AUTH-TOKEN", value);
            }

            get
            {
                return PlayerPrefs.GetString("authToken");
            }
        }

        private void initializeFB()
        {
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(initCallback, onHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        private void initCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        private void onHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        

        public AsyncTask CheckEmailValidation(string email)
        {
            AsyncTask result = new AsyncTask();

            restClient
                .Get<string,RestError>("player/auth/check/email?email=" + Uri.EscapeDataString(email))
                .OnSuccess((response) =>
                {
                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message;
                    if(error.Status == 404)
                    {
                        message = "Email Already Exists";
                    }
                    else if(error.Status == 0)
                    {
                        message = "Network Connection Error";
                    }
                    else
                    {
                        message = error.ExceptionMessage;
                    }

                    result.Fail(new Exception(message));
                })
                .Send();

            return result;
        }

        public AsyncTask SignUpAsGuest()
        {
            AsyncTask result = new AsyncTask();

            restClient.
                Post<PlayerInfoResponse, RestError>("player/auth/register-guest")
                .OnSuccess((response) =>
                {
                    xAuthToken = response.Headers["x-auth-token"][0];

                    playerInfo.PlayerId = response.Body.id;
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                    playerInfo.IsGuestUser = true;

                    result.Success();
                })
                .OnFail((error) =>
                {
                    Exception e = new Exception(error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage);
                    e.Data.Add("Status", error.Status);

                    result.Fail(e);

                })
                .Send();

            return result;
        }

        public AsyncTask TransferGuestToUser(string email, string pass, string userName, bool newsletter)
        {
            AsyncTask result = new AsyncTask();

            AuthCategory authCategory = AuthCategory.NONE;

#if UNITY_IOS
                    authCategory = AuthCategory.IOS;
#else
            authCategory = AuthCategory.UNITY_ANDROID;
#endif

            SignUpRequest request = new SignUpRequest(email, pass, userName, newsletter, authCategory);

            restClient
                .Put<PlayerInfoResponse, RestError>("player/auth/transform-guest", request)
                .OnSuccess((response) =>
                {
                    xAuthToken = response.Headers["x-auth-token"][0];

                    playerInfo.PlayerId = response.Body.id;
                    playerInfo.UserName = response.Body.username;
                    playerInfo.FbId = -1;
                    playerInfo.TotalWinAmount = response.Body.totalWinAmount;
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                    playerInfo.IsGuestUser = false;
                    playerInfo.DisableTutorial();

                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message;
                    if (error.Status == 404)
                    {
                        message = "Username Already Exists";
                    }
                    else if (error.Status == 400)
                    {
                        message = "Invalid Email";
                    }
                    else if (error.Status == 0)
                    {
                        message = "Network Connection Error";
                    }
                    else
                    {
                        message = error.ExceptionMessage;
                    }

                    result.Fail(new Exception(message));
                })
                .Send();

            return result;
        }

        public AsyncTask SignUp(string email, string pass, string userName, bool newsletter)
        {
            AsyncTask result = new AsyncTask();

            AuthCategory authCategory = AuthCategory.NONE;

#if UNITY_IOS
            authCategory = AuthCategory.IOS;
#else
            authCategory = AuthCategory.UNITY_ANDROID;
#endif

            SignUpRequest request = new SignUpRequest(email, pass, userName, newsletter, authCategory);

            restClient
                .Post<PlayerInfoResponse, RestError>("player/auth/register", request)
                .OnSuccess((response) =>
                {
                    xAuthToken = response.Headers["x-auth-token"][0];

                    playerInfo.PlayerId = response.Body.id;
                    playerInfo.UserName = response.Body.username;
                    playerInfo.FbId = -1;
                    playerInfo.TotalWinAmount = response.Body.totalWinAmount;
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                    playerInfo.IsGuestUser = false;

                    playerInfo.DisableTutorial();

                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message;
                    if (error.Status == 404)
                    {
                        message = "Username Already Exists";
                    }
                    else if (error.Status == 400)
                    {
                        message = "Invalid Email";
                    }
                    else if (error.Status == 0)
                    {
                        message = "Network Connection Error";
                    }
                    else
                    {
                        message = error.ExceptionMessage;
                    }

                    result.Fail(new Exception(message));
                })
                .Send();

            return result;
        }

        public AsyncTask SignIn(string email, string pass)
        {
            AsyncTask result = new AsyncTask();

            SignInRequest request = new SignInRequest(email, pass);

            restClient.Post<PlayerInfoResponse, RestError>("player/login", request)
                .OnSuccess((response) =>
                {
                    xAuthToken = response.Headers["x-auth-token"][0];

                    playerInfo.PlayerId = response.Body.id;
                    playerInfo.FirstName = response.Body.FirstName;
                    playerInfo.LastName = response.Body.LastName;
                    playerInfo.UserName = response.Body.username;
                    playerInfo.Email = response.Body.Email;
                    playerInfo.FbId = -1;
                    playerInfo.TotalWinAmount = response.Body.totalWinAmount;
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                    playerInfo.IsGuestUser = false;
                    playerInfo.DisableTutorial();

                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message;
                    if (error.Status == 401)
                    {
                        message = "Invalid Login or Password";
                    }
                    else if (error.Status == 0)
                    {
                        message = "Network Connection Error";
                    }
                    else
                    {
                        message = error.ExceptionMessage;
                    }

                    result.Fail(new Exception(message));
                })
                .Send();

            return result;
        }

        public AsyncTask SignInWithFB(bool newsletter)
        {
            fbLoginResult = new AsyncTask();
            List<string> permissions = new List<string>() { "public_profile", "email" };
            this.newsletter = newsletter;
            FB.LogInWithReadPermissions(permissions, fbAuthCallback);

            return fbLoginResult;
        }

        private void fbAuthCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                AccessToken acToken = AccessToken.CurrentAccessToken;

                AuthCategory authCategory = AuthCategory.NONE;

#if UNITY_IOS
                authCategory = AuthCategory.IOS;
#else
                authCategory = AuthCategory.UNITY_ANDROID;
#endif

                FBSignUpRequest request = new FBSignUpRequest(authCategory, newsletter);



                restClient.Post<PlayerInfoResponse>("player/auth/facebook/login", request)
                    .AddHeader("token", acToken.TokenString)
                    .OnSuccess((response) =>
                    {

                        xAuthToken = response.Headers["x-auth-token"][0];
                        playerInfo.PlayerId = response.Body.id;
                        playerInfo.FirstName = response.Body.FirstName;
                        playerInfo.LastName = response.Body.LastName;
                        playerInfo.UserName = response.Body.FirstName;
                        playerInfo.Email = response.Body.Email;
                        playerInfo.FbId = response.Body.fbID;
                        playerInfo.TotalWinAmount = response.Body.totalWinAmount;
                        playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                        playerInfo.IsGuestUser = false;
                        playerInfo.DisableTutorial();

                        fbLoginResult.Success();
                    })
                    .OnFail((error) =>
                    {
                        Debug.Log("FB login fail");
                        fbLoginResult.Fail(new Exception(error.ExceptionMessage));
                    })
                    .Send();
            }
            else
            {
                Debug.Log("User cancelled login");
                fbLoginResult.Fail(new Exception("User cancelled login"));
            }
        }
     

        public AsyncTask UpdateAvailablePlays()
        {
            AsyncTask result = new AsyncTask();
            restClient
                .Get<PlayerInfoResponse, RestError>("players/me")
                .OnSuccess((response) =>
                {
                    playerInfo.AvailablePlays = response.Body.AvailablePlays;
                    playerInfo.PlayerId = response.Body.id;
                    playerInfo.FirstName = response.Body.FirstName;
                    playerInfo.LastName = response.Body.LastName;
                    playerInfo.UserName = playerInfo.FirstName != null ? playerInfo.FirstName : response.Body.username;
                    playerInfo.Email = response.Body.Email;
                    playerInfo.NextAvailablePlayDateTime = response.Body.AvailablePlaysNextUpdateTime.ToLocalTime();
                    playerInfo.TotalWinAmount = response.Body.totalWinAmount;
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;

                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message;
                    if (error.Status == 0)
                    {
                        message = "Network Connection Error";
                    }
                    else if (error.Status == 500)
                    {
                        message = "Not Registered User";
                    }
                    else
                    {
                        message = error.ExceptionMessage;
                    }

                    Exception e = new Exception(message);
                    e.Data.Add("Status", error.Status);

                    result.Fail(e);
                })
                .Send();

            return result;
        }


        public AsyncTask GetPlayerDeliveryInfo()
        {
            AsyncTask result = new AsyncTask();

            restClient.
                Get<PlayerDeliveryInfo, RestError>("player/profile/deliver/info")
                .OnSuccess((response) =>
                {
                    playerInfo.deliveryInfo.id = response.Body.id;
                    playerInfo.deliveryInfo.country = response.Body.country;
                    playerInfo.deliveryInfo.shippingAddress = response.Body.shippingAddress;
                    playerInfo.deliveryInfo.city = response.Body.city;
                    playerInfo.deliveryInfo.usStates = response.Body.usStates;
                    playerInfo.deliveryInfo.caProvinces = response.Body.caProvinces;
                    playerInfo.deliveryInfo.state = response.Body.state;
                    playerInfo.deliveryInfo.zip = response.Body.zip;
                    playerInfo.deliveryInfo.firstName = response.Body.firstName;
                    playerInfo.deliveryInfo.lastName = response.Body.lastName;
                    result.Success();
                })
                .OnFail((error) =>
                {
                    string message = error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage;

                    Exception e = new Exception(message);
                    e.Data.Add("Status", error.Status);

                    result.Fail(e);

                })
                .Send();

            return result;
        }

        public AsyncTask SubmitPlayerDeliveryInfo()
        {
            return playerInfo.deliveryInfo.id.HasValue ? updateDeliveryInfo() : submitDeliveryInfo();
        }



        private AsyncTask submitDeliveryInfo()
        {
            AsyncTask result = new AsyncTask();

            restClient
                .Post<PlayerDeliveryInfo>("player/profile/deliver/info", playerInfo.deliveryInfo)
                .OnSuccess((response) =>
                {
                    result.Success();
                })
                .OnFail((error) =>
                {
                    result.Fail(new Exception(error.ExceptionMessage));
                })
                .Send();

            return result;
        }



        private AsyncTask updateDeliveryInfo()
        {
            AsyncTask result = new AsyncTask();

            restClient
                .Put<PlayerDeliveryInfo>("player/profile/deliver/info", playerInfo.deliveryInfo)
                .OnSuccess((response) =>
                {
                    result.Success();
                })
                .OnFail((error) =>
                {
                    result.Fail(new Exception(error.ExceptionMessage));
                })
                .Send();

            return result;
        }

        public AsyncTask ChangePassword(string oldPass, string newPass)
        {
            AsyncTask result = new AsyncTask();

            restClient
                .Put<PlayerInfo>("player/profile/password/change", new ChangePasswordRequest(oldPass, newPass))
                .OnSuccess((response) =>
                {
                    result.Success();
                })
                .OnFail((error) =>
                {
                    result.Fail(new Exception(error.ExceptionMessage));
                })
                .Send();

            return result;
        }

        public AsyncTask ResetPassword(string email)
        {
            AsyncTask result = new AsyncTask();

            restClient
                .Get<string>("player/auth/password/reset?email=" + Uri.EscapeDataString(email))
                .OnSuccess((response) =>
                {
                    result.Success();
                })
                .OnFail((error) =>
                {
                    result.Fail(new Exception(error.ExceptionMessage));
                })
                .Send();

            return result;
        }

        public AsyncTask PlayerSubscribed(DateTime expiryDate)
        {
            AsyncTask result = new AsyncTask();

            Debug.Log("EXPIRY DATE " + expiryDate + " +++++++++++++++++");

            PlayerSubscribedRequest singUpRequest = new PlayerSubscribedRequest(expiryDate);
            restClient
                .Put<PlayerInfoResponse, RestError>("players/subscription/date" ,singUpRequest)
                .OnSuccess((response) =>
                {
                    playerInfo.ExpireDate = response.Body.SubscriptionExpireDate;
                    playerInfo.AvailablePlays = response.Body.AvailablePlays;
                    playerInfo.NextAvailablePlayDateTime = response.Body.AvailablePlaysNextUpdateTime.ToLocalTime();

                    result.Success();
                })
                .OnFail((error) =>
                {
                    Exception e =  new Exception(error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage);
                    e.Data.Add("Status", error.Status);

                    result.Fail(e);
                })
                .Send();

            return result;
        }

    }
}
