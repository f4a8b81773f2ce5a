using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using DealOrNoDeal.Player;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>
/// Steps of the account tests: the guest home, taps, a sign-up through the UI, the scene's services, and direct calls
/// to the server stand-in's HTTP API.
/// </summary>
public static class AccountSteps
{
    private static readonly HttpClient http = new HttpClient();

    /// <summary>The first start registers a guest (and opens the tutorial game); the second opens the guest home.</summary>
    public static Host GuestHome(GameRun run)
    {
        run.Start().Wait(1);
        Host host = run.Start();
        host.Wait(1);
        return host;
    }

    public static void Tap(Host host, params string[] names)
    {
        foreach (string name in names)
        {
            Assert.True(host.Tap(name), name);
        }
    }

    public static void SignUp(Host host, string email, string password)
    {
        host.Type("emailInputField", email);
        host.Type("passwordInputField", password);
        Tap(host, "signUpButton");
    }

    /// <summary>From the guest home: register popup, RegisterView, SignUpView, then the user name.</summary>
    public static void Register(Host host, string email, string password, string userName)
    {
        Tap(host, "prizeButton", "registerButton");
        host.Wait(1);
        Tap(host, "signUpButton");
        SignUp(host, email, password);
        host.Type("userNameInputField", userName);
        Tap(host, "letsGoButton");
        host.Wait(1);
    }

    /// <summary>The newest shown view (a view still hiding comes before it on the screen).</summary>
    public static string TopView(Host host)
    {
        return Regex.Matches(host.Screen(), @"== (\w+View)\(Clone\) ==").Last().Groups[1].Value;
    }

    public static T Resolve<T>()
    {
        return Object.FindObjectsOfType<SceneContext>()[0].Container.Resolve<T>();
    }

    /// <summary>A call to the server's API, as the player of the token (the saved one when none is given).</summary>
    public static JObject Api(GameRun run, string method, string path, object body = null, string token = null)
    {
        HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), run.Server.BaseUrl + path);
        request.Headers.Add("X-AUTH-TOKEN", token ?? PlayerPrefs.GetString("authToken"));
        if (body != null)
        {
            request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        }
        return JObject.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
    }
}
