using System.Reflection;

namespace QuavoNia.Core.AssemblyTools
{
    /// <summary>
    /// Obtain the assembly version number in various forms
    /// </summary>
    public static class AssemblyVersionFunctions
    {
        /// <summary>
        /// Get Major.Minor version number portion of this assembly
        /// </summary>
        /// <returns></returns>
        public static string MajorMinor()
        {
            // The entry assembly is the process executable, not this library, and is null when
            // called from unmanaged code, which makes these functions throw.
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}";
        }

        /// <summary>
        /// Get Major.Minor.Patch version portion of this assembly
        /// </summary>
        /// <returns></returns>
        public static string MajorMinorPatch()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }

        /// <summary>
        /// Get full Major.Minor.Build.Release version of this assembly
        /// </summary>
        /// <returns></returns>
        public static string Full()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version}";
        }
    }

}
