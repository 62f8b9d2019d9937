using System;
using System.Collections.Generic;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.AppConfiguration
{
    /// <summary>
    /// A class to create a dictionary of string to string that has functions to utilize configuration parameters between several different types.
    /// </summary>
    public class ConfigurationDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Create an empty ConfigurationDictionary
        /// </summary>
        public ConfigurationDictionary() { }

        /// <summary>
        /// Create from a dictionary object
        /// </summary>
        /// <param name="dictionary"></param>
        public ConfigurationDictionary(IDictionary<string, string> dictionary) : base(dictionary) { }

        /// <summary>
        /// Get the value associated with a key (setting), or a default value if it doesn't exist.
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetValue(string settingName, string defaultValue = "") => HasSetting(settingName) ? this[settingName] : defaultValue;

        /// <summary>
        /// Get the value associated a key (setting) as a bool
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public bool GetValueAsBool(string settingName, bool defaultValue = false) =>
            HasSetting(settingName) ? this[settingName].StringAsBool() : defaultValue;

        /// <summary>
        /// Get the value associated a key (setting) as a date, or DateTime.MinValue if it doesn't exist
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public DateTime GetValueAsDateTime(string settingName) =>
            HasSetting(settingName) ? this[settingName].StringAsDateTime() : DateTime.MinValue;

        /// <summary>
        /// Get the value associated with a key (setting) as a double, or a default value (0.0d by default) if it doesn't exist.
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public double GetValueAsDouble(string settingName, double defaultValue = 0.0d) =>
            HasSetting(settingName) ? this[settingName].StringAsDouble() : defaultValue;

        /// <summary>
        /// Get the value associated with a key (setting) as an int, or a default value (0 by default) if it doesn't exist.
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public int GetValueAsInt(string settingName, int defaultValue = 0) =>
            HasSetting(settingName) ? this[settingName].StringAsInt() : defaultValue;
        
        /// <summary>
        /// Determine if a setting exists
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public bool HasSetting(string settingName) => ContainsKey(settingName);
    }
}
