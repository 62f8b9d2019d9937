/*
 * Initialises every plugin with one shared context, logging a plugin's exception instead of
 * rethrowing it so later plugins still get initialised.
 */
using QuavoNia.Core.Logging;
using ReportService.Api.ReportPlugin;

namespace ReportService.ReportPlugin
{
    public static class ServicePluginRegistrationFunctions
    {
        public static void RegisterPlugins(IReportServicePlugin[] plugins)
        {
            // An empty array returns before any context is built.
            if (plugins.Length == 0) return;
            var context = ServicePluginContext.New();
            foreach (var plugin in plugins)
            {
                try
                {
                    plugin.Initialise(context);
                }
                catch (System.Exception exception)
                {
                    LoggingFunctions.LogException(exception);
                }
            }
        }

    }
}
