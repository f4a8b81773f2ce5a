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
            var random = new System.Random();
            var token = new AccessToken(
                "EAA" + Guid.NewGuid().ToString("N"),
                random.NextInt64(100000000000000, 1000000000000000).ToString(),
                DateTime.UtcNow.AddDays(60),
                new List<string>(permissions));
            AccessToken.CurrentAccessToken = token;
            Debug.Log("FB logged in as user " + token.UserId + " with [" + string.Join(", ", token.Permissions) + "]");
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
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }
}
