/*
 * Wraps Json.NET so failures come back as fallback values rather than exceptions. Null members are
 * left out of output and skipped on input.
 */
using Newtonsoft.Json;

namespace PayrollApp.Core
{
    public static class JsonSerializer<T>
    {

        public static string Serialize(T obj)
        {
            try
            {
                // Any serialization error gives an empty string rather than an exception.
                return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }
        public static T DeSerialize(string DataStr)
        {
            try
            {
                // Malformed JSON or a type mismatch gives default(T), which is null for reference
                // types.
                return JsonConvert.DeserializeObject<T>(DataStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (System.Exception)
            {
                return default(T);
            }
        }
    }
}
