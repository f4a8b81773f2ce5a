// Stand-in for the maker's REST error base (DCCommons.Networking.Rest); a plain replacement so the game's scripts run.
namespace DCCommons.Networking.Rest
{
    /// <summary>
    /// A failed request: subclasses receive the server's error body; ExceptionMessage holds the
    /// body's "message", else the HTTP status, else why the server could not be reached.
    /// </summary>
    public class DCRestError
    {
        public string ExceptionMessage { get; set; }
    }
}
