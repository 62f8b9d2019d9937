/*
 * Resolves a report SQL connection string for a connection id through a provider function that
 * other code assigns.
 */
using System;

namespace ReportService.Utilities.DataAccess
{
    public static class LocalDbAccessFunctions
    {
        public static Func<int, string> GetReportSqlDataConnectionConnectionStringProvider;

        public static string GetReportSqlDataConnectionConnectionString(int databaseConnectionId)
        {
            // With no provider assigned, returns an empty string instead of throwing.
            return GetReportSqlDataConnectionConnectionStringProvider != null
                ? GetReportSqlDataConnectionConnectionStringProvider(databaseConnectionId)
                : "";
        }
    }
}
