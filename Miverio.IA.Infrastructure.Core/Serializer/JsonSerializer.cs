using Newtonsoft.Json;

namespace Miverio.IA.Infrastructure.Core.Serializer
{
    /// <summary>
    /// JSON text of an object and back, through Newtonsoft.Json.
    /// </summary>
    public static class JsonSerializer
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
