/*
 * Supplies the development server base URL to the REST client, with no global query parameters,
 * when the network installer is not set to Local.
 */
using System.Collections.Generic;
using DCCommons.Networking.Rest.Config;

namespace DealOrNoDeal.Networking.Rest.Config
{
    public class DevConfig : DCRestConfig
    {
        private const string BASE_URL = "https://dond-prizes-app-dev.example/api/";

        public string BaseUrl
        {
            get { return BASE_URL; }
        }

        public Dictionary<string, object> GlobalQueryParams
        {
            get { return null; }
        }
    }
}
