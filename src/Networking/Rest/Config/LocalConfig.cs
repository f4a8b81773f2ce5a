using System.Collections.Generic;
using DCCommons.Networking.Rest.Config;

namespace DealOrNoDeal.Networking.Rest.Config
{
    /// <summary>
    /// Server settings used when ConnectionState is Local; the address only resolves on the local
    /// network.
    /// </summary>
    public class LocalConfig : DCRestConfig
    {
        private const string BASE_URL = "http://192.168.0.132:8093/api/";

        public string BaseUrl
        {
            get { return BASE_URL; }
        }

        public Dictionary<string, object> GlobalQueryParams
        {
            // Returns null, so no extra query parameters are added globally.
            get { return null; }
        }
    }
}
