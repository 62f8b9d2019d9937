using System.Collections.Generic;
using QuavoNia.Core.FileSystem;

namespace QuavoNia.Core.AppConfiguration
{
    /// <summary>
    /// Load configuration from a hash file
    /// </summary>
    public static class ConfigurationFunctions
    {
        /// <summary>
        /// Load a key=value hash from a file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static ConfigurationDictionary LoadConfiguration(this string fileName) => fileName
            .LoadKeyValueFile()
            .LoadConfiguration();

        /// <summary>
        /// Create a new configuration object from a given dictionary.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public static ConfigurationDictionary LoadConfiguration(this Dictionary<string, string> dictionary) => new ConfigurationDictionary(dictionary);
    }
}
