using System;
using System.Globalization;

namespace DealOrNoDeal.Player
{
    /// <summary>
    /// Starts the game as Unity would and plays it by commands read from standard input, one a line.
    /// Options: --prefs FILE (the PlayerPrefs file), --seed N (Random).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = "player.prefs.json";
            int? seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefs") prefs = args[i + 1];
                else if (args[i] == "--seed") seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else
                {
                    Console.Error.WriteLine("usage: Player [--prefs FILE] [--seed N]");
                    return 2;
                }
            }
            Host host = new Host(prefs, seed);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Execute(line));
            }
            return 0;
        }
    }
}
