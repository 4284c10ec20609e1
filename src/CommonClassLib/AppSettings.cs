/*
 * Reads and writes keys in the executable's appSettings section. SetValue adds the key if it is
 * absent and otherwise overwrites it, saves only the modified parts of the file, then refreshes
 * the section so the next GetValue call returns the new value.
 */
using System.Configuration;
using System.Reflection;

namespace CommonClassLib
{
    /// <summary>
    /// 读写程序配置文件 appSettings 中的设置
    /// </summary>
    public static class AppSettings
    {
        public static string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 写入配置文件并刷新，之后 GetValue 读到新值
        /// </summary>
        public static void SetValue(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            // Reading the key back after the refresh detects a runtime that still serves the
            // cached value; only then is its cached configuration discarded by reflection.
            if (ConfigurationManager.AppSettings[key] != value)
            {
                // Mono 的 RefreshSection 不重新读配置文件：丢掉它缓存的配置，下次读取时重新装载
                object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(system, null);
            }
        }
    }
}
