/*
 * Supplies SQL Server connection strings, either read from application configuration or assembled
 * from parts.
 */
using System.Data.SqlClient;
using System.Diagnostics;
using QuavoNia.Core.AppSettings;
using QuavoNia.Core.FlowControl;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.DataAccess
{
    public static class ConnectionStringFunctions
    {
        public static string GetConnectionString()
        {
            // With a debugger attached, a "ConnectionStringDev" entry wins when present; otherwise
            // "ConnectionString" is used. If neither exists, the empty string is what reaches the
            // blank check below.
            var str = Debugger.IsAttached && AppSettingsFunctions.ConnectionStringExists("ConnectionStringDev") ? AppSettingsFunctions.GetConnectionString("ConnectionStringDev") : (AppSettingsFunctions.ConnectionStringExists("ConnectionString") ? AppSettingsFunctions.GetConnectionString("ConnectionString") : "");
            IfThenElseFunctions.IfTrueThrow(StringFunctions.IsNullOrWhiteSpace(str), "ConnectionString not defined. Please add ConnectionString to app.Config.");
            return str;
        }

        public static string BuildSqlConnectionString(string databaseName, string serverName, string userName, string password, bool multipleActiveResultSets = true)
        {
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                InitialCatalog = databaseName,
                DataSource = serverName,
                UserID = userName,
                Password = password,
                MultipleActiveResultSets = multipleActiveResultSets,
                IntegratedSecurity = StringFunctions.IsNullOrWhiteSpace(userName)
            };
            return connectionStringBuilder.ConnectionString;
        }
    }
}
