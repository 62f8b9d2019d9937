/*
 * Discovers report plug-ins through configuration keys prefixed "plug-in-library-on-". Each key's
 * value is treated as an assembly path; the assembly is loaded, and its exported types
 * implementing the requested interface are instantiated through their parameterless constructors.
 * Results from all libraries are merged into one array. A library that fails to load, or whose
 * types fail to construct, is logged and adds nothing, while the other libraries still load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReportService.Api.ReportPlugin;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Logging;

namespace ReportService.Tools.ReportPlugin
{

    public static class PluginLoaderFunctions
    {
        public static IReportDesignerPlugin[] LoadDesignerPlugins() => LoadPlugins<IReportDesignerPlugin>();
        public static IReportServicePlugin[] LoadServicePlugins() => LoadPlugins<IReportServicePlugin>();

        private static T[] LoadPlugins<T>() =>
            GetPluginLibraryNames()
                .SelectMany(LoadFromAssembly<T>)
                .Where(a => a != null)
                .ToArray();

        private static IEnumerable<string> GetPluginLibraryNames() =>
            KeyValueFunctions.GetKeyNamesStartsWith("plug-in-library-on-")
                .Select(a => KeyValueFunctions.GetKeyValueAsString(a));

        private static IEnumerable<T> LoadFromAssembly<T>(string libraryFileName)
        {
            try
            {
                return
                    LoadAssembly(libraryFileName)?
                        .GetExportedTypes()
                        .Where(t => t.FindInterfaces((type, criteria) => type == typeof(T), null).Any())
                        .Select(t => (T)Activator.CreateInstance(t))
                        .ToArray() ??
                   new T[0];
            }
            catch (Exception ex)
            {
                // A single constructor throwing aborts ToArray, so every plug-in from that library
                // is discarded, not only the failing type.
                ex.LogException();
                return new T[0];
            }
        }


        private static Assembly LoadAssembly(string libraryFileName) => Assembly.LoadFrom(libraryFileName);
    }

}
