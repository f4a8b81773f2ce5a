using System;
using System.IO;
using DealOrNoDeal.Player;
using GameServer;

/// <summary>
/// One player's run as the README starts it: the server stand-in on a free loopback port, the game
/// pointed at it, and a PlayerPrefs file of the run's own.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly Server Server;
    public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "dond-test-" + Guid.NewGuid().ToString("N") + ".json");
    public Host Host { get; private set; }

    public GameRun(int tournamentSeconds = 86400, int plays = 3)
    {
        Server = new Server(tournamentSeconds, plays);
        Server.Start(0);
        Environment.SetEnvironmentVariable("DOND_SERVER_URL", Server.BaseUrl);
    }

    /// <summary>Starts the game (again), with the same PlayerPrefs file.</summary>
    public Host Start(int seed = 1)
    {
        Host = new Host(PrefsFile, seed);
        return Host;
    }

    public string Screen() { return Host.Screen(); }

    public void Dispose()
    {
        Server.Stop();
        File.Delete(PrefsFile);
    }
}
