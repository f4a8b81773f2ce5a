using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using DealOrNoDeal.Player;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using static AccountSteps;

/// <summary>Steps of the home tests: a registered player's home by sign-in, other players, entries on the server.</summary>
public static class HomeSteps
{
    private static readonly HttpClient http = new HttpClient();

    /// <summary>A guest's home, then a sign-in as a player registered on the server.</summary>
    public static Host Home(GameRun run, string email = "ann@example.com", string name = "Ann")
    {
        Host host = GuestHome(run);
        Api(run, "POST", "player/auth/register", new { email, password = "pw", username = name });
        Tap(host, "prizeButton", "signInButton");
        host.Type("emailInputField", email);
        host.Type("passwordInputField", "pw");
        Tap(host, "signInButton");
        host.Wait(1);
        return host;
    }

    /// <summary>Registers another player on the server and returns its token.</summary>
    public static string OtherPlayer(GameRun run, string email, string name)
    {
        return Send(run, "POST", "player/auth/register", new { email, password = "pw", username = name }).Headers
            .GetValues("X-AUTH-TOKEN").First();
    }

    /// <summary>A call to the server's API (as AccountSteps.Api) for a reply that is no object.</summary>
    public static HttpResponseMessage Send(GameRun run, string method, string path, object body = null, string token = null)
    {
        HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), run.Server.BaseUrl + path);
        request.Headers.Add("X-AUTH-TOKEN", token ?? PlayerPrefs.GetString("authToken"));
        if (body != null)
        {
            request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        }
        return http.Send(request);
    }

    /// <summary>The running tournaments' ids by slot; when they end within two seconds, the next ones.</summary>
    public static int[] Rounds(GameRun run)
    {
        while (true)
        {
            JToken[] items = Api(run, "GET", "player/tournaments/started")["items"].ToArray();
            int left = items.Min(i => (int)i["tournament"]["leftTime"]);
            if (left >= 2)
            {
                return items.Select(i => (int)i["tournament"]["id"]).ToArray();
            }
            Thread.Sleep(left * 1000 + 300);
        }
    }

    /// <summary>Adds entries to a running tournament, as a game's result does.</summary>
    public static void Enter(GameRun run, string token, int tournamentId, int entry)
    {
        Send(run, "PUT", "player/tournaments/submit/result", new { tournamentId, entry }, token).EnsureSuccessStatusCode();
    }

    /// <summary>Waits, in real time, until the running tournaments have ended.</summary>
    public static void EndRounds(GameRun run)
    {
        JToken[] items = Api(run, "GET", "player/tournaments/started")["items"].ToArray();
        Thread.Sleep(items.Max(i => (int)i["tournament"]["leftTime"]) * 1000 + 300);
    }

    /// <summary>A start with the store paid past the server's date but still initializing; once home has loaded the
    /// server stops, then the store is ready, so the subscription check reaches no server.</summary>
    public static Host PaidStoreCheckWithoutServer(GameRun run)
    {
        CodelessIAPStoreListener.TestMarkPaid("dond_noads_sub", System.DateTime.UtcNow.AddDays(60));
        CodelessIAPStoreListener.initializationComplete = false;
        try
        {
            Host host = run.Start();
            host.Wait(1);
            run.Server.Stop();
            CodelessIAPStoreListener.initializationComplete = true;
            host.Wait(1);
            return host;
        }
        finally
        {
            CodelessIAPStoreListener.initializationComplete = true;
            CodelessIAPStoreListener.TestMarkUnpaid("dond_noads_sub");
        }
    }

    public static bool MusicPlaying(Host host)
    {
        return host.Find("musicAudioSource").GetComponent<AudioSource>().isPlaying;
    }
}
