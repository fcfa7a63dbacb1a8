/*
 * Reads and writes appSettings in a fixed config file in the application's base directory,
 * reopening the file on every call so each read sees the last save.
 */
using System.IO;
using System.Configuration;

namespace WpfAppTest.Common
{
    /// <summary>
    /// 读写程序配置文件（FentaLia.dll.config 的 appSettings）
    /// </summary>
    public static class SettingTagUtils
    {
        private static Configuration OpenConfig()
        {
            var map = new ExeConfigurationFileMap
            {
                ExeConfigFilename = Path.Combine(AppContext.BaseDirectory, "FentaLia.dll.config")
            };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static string GetKeyValue(string key)
        {
            // A missing key yields an empty string, never null.
            return OpenConfig().AppSettings.Settings[key]?.Value ?? "";
        }

        public static void UpdateAppConfig(string key, string value)
        {
            Configuration config = OpenConfig();
            // Adding and updating are separate steps because indexing a missing key returns null.
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            // Modified mode writes only the changed entries back to the file.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
