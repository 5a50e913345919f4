/*
 * Converts objects to JSON with camelCase property names and reads JSON back into typed objects;
 * deserialization passes no settings of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MagnuM.Services.Json
{
    public class JsonService : IJsonService
    {
        private static readonly JsonSerializerSettings SERIALIZE_SETTINGS = new JsonSerializerSettings {ContractResolver = new CamelCasePropertyNamesContractResolver()};

        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, SERIALIZE_SETTINGS);
        }

        public T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
