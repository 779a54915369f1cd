/*
 * Reads and writes the exe's appSettings, with values DES-encrypted through DesUtil under one
 * fixed key. Any setting written here must therefore be read back through GetSettingString.
 */
using System.Configuration;

namespace py.Utils
{
    internal class UserInfo
    {
        public static string GetSettingString(string settingName)
        {
            try
            {
                string result = ConfigurationManager.AppSettings[settingName];
                // Missing or empty settings and decryption exceptions all come back as ""; a value
                // that fails to decrypt comes back as DesUtil's "error".
                if (result == null)
                {
                    return "";
                }
                if ("" == result)
                {
                    return "";
                }
                return DesUtil.Decrypt(result, "CHANGEME");
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public static void UpdateSettingString(string settingName, string valueName)
        {
            //打开上次的配置文件
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The existing key is removed first, so the saved entry holds only the new value.
            if (ConfigurationManager.AppSettings[settingName] != null)
            {
                config.AppSettings.Settings.Remove(settingName);
            }

            string encryptedValue = DesUtil.Encrypt(valueName, "CHANGEME");
            config.AppSettings.Settings.Add(settingName, encryptedValue);
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshing makes the next ConfigurationManager.AppSettings read, and so
            // GetSettingString, see the saved value instead of the cached one.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
