/*
 * Turns a stored database connection record into DevExpress MsSqlConnectionParameters or into a
 * SQL Server connection string. The stored user name and password are decrypted first, and a blank
 * user name selects Windows integrated authentication instead of a SQL Server login. The lookups
 * come in pairs: one takes a caller's LocalDbContext and the other opens its own through
 * WrapInLocalDbContext. RegisterProviders installs the connection-string builder on
 * LocalDbAccessFunctions.
 */
using System.Data.SqlClient;
using System.Linq;
using DevExpress.DataAccess.ConnectionParameters;
using QuavoNia.Core.Strings;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.Utilities.DataAccess;

namespace ReportService.ReportTools.RunReport
{
    public static class ReportSqlDataConnectionDescriptorFunctions
    {
        #region Public Methods
      
        /// <summary>
        /// Opens its own local database context for the lookup.
        /// </summary>
        public static DataConnectionParametersBase GetDataConnectionParameters(int databaseConnectionId)
        {
            return LocalDbContextFunctions.WrapInLocalDbContext(dbContext => GetDataConnectionParameters(databaseConnectionId, dbContext));
        }
        
        /// <summary>
        /// Uses the caller's context; returns null when no record has this id, which
        /// SetReportDataSourceParameters treats as "keep the report's own connection".
        /// </summary>
        public static DataConnectionParametersBase GetDataConnectionParameters(int databaseConnectionId, LocalDbContext dbContext)
        {
            var result = LoadReportSqlDataConnectionDescriptor(databaseConnectionId, dbContext);

            return result == null 
                ? null 
                : NewDataConnectionParameters(result);
        }

        #endregion Public Methods
        
        #region Private Methods
        
        private static DataConnectionParametersBase NewDataConnectionParameters(ReportSqlDataConnectionDescriptor connectionDescriptor)
        {
            if (connectionDescriptor == null) return null;

            // The user name is decrypted once and used both as the login and to choose the
            // authorization type. Example: an empty decrypted name gives Windows authentication,
            // while any other name gives a SQL Server login.
            var decryptedUserName = QuavoNia.Core.Tools.PasswordEncryptor.DecryptString(connectionDescriptor.UserName);
            return new MsSqlConnectionParameters(
                connectionDescriptor.ServerName,
                connectionDescriptor.DatabaseName,
                decryptedUserName,
                QuavoNia.Core.Tools.PasswordEncryptor.DecryptString(connectionDescriptor.Password),
                decryptedUserName.IsNullOrWhiteSpace()
                    ? MsSqlAuthorizationType.Windows
                    : MsSqlAuthorizationType.SqlServer);
        }
        
        private static ReportSqlDataConnectionDescriptor LoadReportSqlDataConnectionDescriptor(int databaseConnectionId, LocalDbContext dbContext)
        {
            // Returns null when no record matches the id.
            return dbContext.ReportSqlDataConnectionDescriptors.FirstOrDefault(a => a.Id == databaseConnectionId);
        }

        private static ReportSqlDataConnectionDescriptor LoadReportSqlDataConnectionDescriptor(int databaseConnectionId)
        {
            return LocalDbContextFunctions.WrapInLocalDbContext(dbContext => LoadReportSqlDataConnectionDescriptor(databaseConnectionId, dbContext));
        }

        /// <summary>
        /// Applies the same rule as NewDataConnectionParameters: with a blank decrypted user name
        /// integrated security is set and no credentials are added; otherwise both the user id and
        /// the decrypted password are set.
        /// </summary>
        private static string GetReportSqlDataConnectionConnectionString(int databaseConnectionId)
        {
            var result = LoadReportSqlDataConnectionDescriptor(databaseConnectionId);
           
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = result.ServerName,
                InitialCatalog = result.DatabaseName
            };
            
            var decryptedUserName = QuavoNia.Core.Tools.PasswordEncryptor.DecryptString(result.UserName);
            builder.IntegratedSecurity = decryptedUserName.IsNullOrWhiteSpace();
            if (!builder.IntegratedSecurity)
            {
                builder.UserID = decryptedUserName;
                builder.Password = QuavoNia.Core.Tools.PasswordEncryptor.DecryptString(result.Password);
            }

            return builder.ConnectionString;
        }
        
        #endregion Private Methods
        
        #region Public Methods
       
        /// <summary>
        /// Overwrites any earlier provider, so the last registration wins.
        /// </summary>
        public static void RegisterProviders()
        {
            LocalDbAccessFunctions.GetReportSqlDataConnectionConnectionStringProvider = GetReportSqlDataConnectionConnectionString;
        }
        
        #endregion Public Methods
    }
}
