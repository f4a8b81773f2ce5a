// Stand-in for the maker's REST client settings (DCCommons.Networking.Rest.Config); a plain replacement so the game's scripts run.
using System.Collections.Generic;

namespace DCCommons.Networking.Rest.Config
{
    /// <summary>Where the REST client sends requests; GlobalQueryParams (may be null) go on every URL.</summary>
    public interface DCRestConfig
    {
        string BaseUrl { get; }

        Dictionary<string, object> GlobalQueryParams { get; }
    }
}
