// Stand-in for the game's server: the console start of GameServer.Server.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Runs the server until the process is killed. Options: --port (8093), --tournament-seconds (86400), --plays (3).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8093;
            int tournamentSeconds = 86400;
            int plays = 3;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                int number;
                if (value == null || !int.TryParse(value, out number))
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--tournament-seconds N] [--plays N]");
                    return 2;
                }
                switch (args[i++])
                {
                    case "--port": port = number; break;
                    case "--tournament-seconds": tournamentSeconds = number; break;
                    case "--plays": plays = number; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i - 1]);
                        return 2;
                }
            }
            Server server = new Server(tournamentSeconds, plays);
            server.Start(port);
            Console.WriteLine("GameServer listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
