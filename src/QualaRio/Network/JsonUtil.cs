/*
 * Shared Json.NET settings under which null values are skipped, both when writing JSON and when
 * reading it into objects.
 */
using Newtonsoft.Json;

namespace QualaRio.Network
{
    /// <summary>
    /// 本地保存用的 json 设置
    /// </summary>
    public static class JsonUtil
    {
        public static readonly JsonSerializerSettings Settings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
        };
    }
}
