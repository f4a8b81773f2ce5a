using System.Collections.Generic;
using DCCommons.Networking.Rest.Config;

namespace DealOrNoDeal.Networking.Rest.Config
{
    /// <summary>
    /// Server settings used when ConnectionState is Local; the base URL comes from the
    /// DOND_SERVER_URL environment variable, with the local-network address as fallback.
    /// </summary>
    public class LocalConfig : DCRestConfig
    {
        private const string BASE_URL = "http://192.168.0.132:8093/api/";

        public string BaseUrl
        {
            get { return System.Environment.GetEnvironmentVariable("DOND_SERVER_URL") ?? BASE_URL; }
        }

        public Dictionary<string, object> GlobalQueryParams
        {
            // Returns null, so no extra query parameters are added globally.
            get { return null; }
        }
    }
}
