// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, AccessToken, ILoginResult); a plain replacement
// whose log-in succeeds at once with a freshly generated access token.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// Init calls onInitComplete at once and ignores onHideUnity; the Facebook SDK calls
        /// onHideUnity when its own UI covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("FB initialized");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = new AccessToken("EAA" + Guid.NewGuid().ToString("N"));
            AccessToken.CurrentAccessToken = token;
            Debug.Log("FB logged in with [" + string.Join(", ", permissions) + "]");
            callback?.Invoke(new LoginResult(token));
        }

        private class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; }

            public LoginResult(AccessToken accessToken)
            {
                AccessToken = accessToken;
            }
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }

        public AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }
}
