/*
 * Converts objects to and from JSON with Newtonsoft.Json for the REST client. Member names are
 * written in camelCase, enums as their names, and dates in ISO 8601 form.
 */
using System.Text;
using DCCommons.Networking.Rest.Converter;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace DealOrNoDeal.Networking.Rest.Converter
{
    public class DondNewtonsoftJsonConverter : DCRestObjectConverter
    {
        private readonly JsonSerializerSettings settings;

        public DondNewtonsoftJsonConverter()
        {
            // The camelCase resolver turns SubscriptionExpireDate into subscriptionExpireDate.
            // When reading, Newtonsoft matches names ignoring case, so mixed-case fields still
            // bind.
            settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            // Enums go out as names, for example AuthCategory.NONE becomes "NONE" rather than its
            // number.
            settings.Converters.Add(new StringEnumConverter());
            settings.Converters.Add(new IsoDateTimeConverter());
        }

        public T ToObject<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, settings);
        }

        public string ToString(object obj) 
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, settings);
        }

        public byte[] ToRawData(object obj)
        {
            var jsonString = ToString(obj);
            // The compact JSON text is encoded as UTF-8 bytes for the request body.
            var rawData = Encoding.UTF8.GetBytes(jsonString);
            return rawData;
        }
    }
}
