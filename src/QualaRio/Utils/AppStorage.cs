/*
 * A persistent key-value store kept as one JSON object in a file under the local application data
 * folder. The file is loaded once, when the instance is built. Get reads from memory, while Put
 * updates memory and then rewrites the whole file, both under one lock. The two classes in the
 * other namespaces only inherit it, so Instance reached through either returns the same base
 * singleton.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLVODEX_MEET.Utils
{
    /// <summary>
    /// 本地键值存储（保存在用户目录的 json 文件中，重启后仍在）
    /// </summary>
    public class AppStorage
    {
        private static readonly Lazy<AppStorage> _instance = new(() => new AppStorage());
        public static AppStorage Instance => _instance.Value;

        private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FentaLia", "AppStorage.json");
        private readonly object _lock = new();
        /// <summary>
        /// The in-memory copy is authoritative. Later edits to the file by anything else are not
        /// seen, and the next Put overwrites them.
        /// </summary>
        private readonly JObject _data;

        /// <summary>
        /// This constructor is public, so a directly created instance reads the file again and has
        /// its own lock. Only Instance shares state.
        /// </summary>
        public AppStorage()
        {
            // A malformed file makes Parse throw here, which shows up on the first Instance
            // access.
            _data = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }

        public T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                var token = _data[key];
                // A missing key or a stored JSON null returns defaultValue. Otherwise ToObject
                // converts the token, and it throws if the stored value cannot become T.
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>()!;
            }
        }

        public void Put<T>(string key, T value)
        {
            lock (_lock)
            {
                // Null is stored as JSON null, which Get treats the same as a missing key.
                _data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                File.WriteAllText(FilePath, _data.ToString(Formatting.None));
            }
        }
    }
}

namespace YMW_MEET.Utils
{
    /// <summary>
    /// 即 SOLVODEX_MEET.Utils.AppStorage
    /// </summary>
    public class AppStorage : SOLVODEX_MEET.Utils.AppStorage { }
}

namespace PRISAVIO.Utils
{
    /// <summary>
    /// 即 SOLVODEX_MEET.Utils.AppStorage
    /// </summary>
    public class AppStorage : SOLVODEX_MEET.Utils.AppStorage { }
}
