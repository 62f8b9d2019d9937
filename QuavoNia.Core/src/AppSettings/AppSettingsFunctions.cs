using System;
using System.Configuration;
using System.Linq;
using QuavoNia.Core.FlowControl;

namespace QuavoNia.Core.AppSettings
{
    /// <summary>
    /// Functions to access application settings in the AppSettings section and Connection Strings section of the configuration file
    /// </summary>
    public static class AppSettingsFunctions
    {
        /// <summary>
        /// Get the value for a given app setting
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string AppSetting(this string keyName) => ConfigurationManager.AppSettings[keyName];

        /// <summary>
        /// Gets the value of a given app setting and splits it on commas and semicolons, dropping empty entries
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string[] AppSettings(this string keyName) => (ConfigurationManager.AppSettings[keyName] ?? "")
            .Split(new [] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Get the value for a given app setting, repalcing the value with an integer if it exists
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static int AppSettingAsInt(this string keyName)
        {
            // A missing or unparsable setting yields 0, so a stored zero and a bad value cannot be
            // told apart.
            return int.TryParse(ConfigurationManager.AppSettings[keyName], out var intValue) ? intValue : 0;
        }

        /// <summary>
        /// Get the values for a given app setting, replacing each value with an integer
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static int[] AppSettingAsInts(this string keyName)
        {
            // Each entry that fails to parse becomes 0 instead of being dropped, so "5,x,7" gives
            // 5, 0, 7.
            return AppSettings(keyName).Select(a => int.TryParse(a, out var intValue) ? intValue : 0).ToArray();
        }

        /// <summary>
        /// Get the value for a given app setting, repalcing the value with a double if it exists
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static double AppSettingAsDouble(this string keyName)
        {
            // Parsing uses the current culture, so a decimal separator in the setting must match
            // the machine's culture.
            return double.TryParse(ConfigurationManager.AppSettings[keyName], out var doubleValue) ? doubleValue : 0.0d;
        }

        /// <summary>
        /// Get the value for a given app setting, repalcing the value with a bool if it exists
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static bool AppSettingAsBool(this string keyName)
        {
            // Only the text "true" in any letter case gives true; a missing, empty or other value
            // gives false.
            return bool.TryParse(ConfigurationManager.AppSettings[keyName], out var boolValue) && boolValue;
        }

        /// <summary>
        /// Determine if a given connection string exists within the Connection Strings section of the configuration file
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <returns></returns>
        public static bool ConnectionStringExists(this string connectionStringName) =>
            ConfigurationManager.ConnectionStrings[connectionStringName] != null;

        /// <summary>
        /// Get the connection string specified by name in the Connection Strings section of the configuration file
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <returns></returns>
        public static string GetConnectionString(this string connectionStringName) =>
            connectionStringName.ConnectionStringExists()
                ? connectionStringName.GetConnectionStringFromAppSettings()
                : throw new Exception($"Could not find connection string '{connectionStringName}' in App.config.");

        /// <summary>
        /// Get the default connection string
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultConnectionString() =>
            "ConnectionString".GetConnectionString();

        /// <summary>
        /// Get the connection string specified in the App.config.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringFromAppSettings(this string connectionStringName) =>
            ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString;
    }
}
