/*
 * Serializes any object to a JSON string with Newtonsoft.Json default settings.
 */
using Newtonsoft.Json;

namespace WpfAppTest.Common
{
    public static class JsonUtils
    {
        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
