/*
 * Loads a stored run configuration by id, deserializes its settings into a RunReportDescriptor,
 * and runs it at once on the calling thread instead of through the report queue.
 */
using System;
using System.Linq;
using QuavoNia.Core.Logging;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.ReportTools.RunReport;
using ReportService.Utilities.DataAccess;

namespace ReportService.ReportTools.RunReport
{
    public static class RunReportFunctions
    {
        #region Public Methods
        
        public static void RunReportConfiguration(int configurationId)
        {
            var reportDescriptor = GetRunReportConfiguration(configurationId);
            // Runs synchronously; a failure is logged and published by ExecuteRunReportDescriptor
            // rather than thrown here.
            ExecuteReportFunctions.ExecuteRunReportDescriptor(reportDescriptor);
        }

        /// <summary>
        /// Throws when no configuration has the given id, instead of returning null.
        /// </summary>
        public static RunReportDescriptor GetRunReportConfiguration(int configurationId)
        {
            return LocalDataAccess.DataAccess.LocalDbContextFunctions.WrapInLocalDbContext(context =>
            {
                var configuration = context.RunReportConfigurations.FirstOrDefault(a => a.Id == configurationId);
                if (configuration == null)
                    throw new Exception(
                        $"Could not find report configuration for configuration Id {configurationId}");

                return configuration.Settings.Deserialize();
            });
        }
        
        #endregion Public Methods
    }
}
