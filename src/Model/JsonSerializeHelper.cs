/*
 * Thin wrappers over Newtonsoft.Json's JsonConvert that turn objects into JSON text and back,
 * using its default settings.
 */
using Newtonsoft.Json;

namespace Brimerel.Agent.Service.Model.Util
{
    public static class JsonSerializeHelper
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
