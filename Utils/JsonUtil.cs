using Newtonsoft.Json;

namespace Utils
{
    public static class JsonUtil
    {
        public static string ToJsonString(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Reads with default Json.NET settings, the same ones ToJsonString writes with.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
