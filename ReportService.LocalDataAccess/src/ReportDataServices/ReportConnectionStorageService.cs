/*
 * Implements the DevExpress IConnectionStorageService over the local database, so connections are
 * saved to and listed from ReportSqlDataConnectionDescriptors. Each public method runs inside
 * WrapInExceptionHandler and opens its own short-lived LocalDbContext through
 * WrapInLocalDbContext. Saving flattens the SQL Server connection parameters into a descriptor
 * row, passing the user name and password through EncryptString. Listing reverses this in
 * BuildConnectionParameters and wraps each result as a ReportSqlDataConnection.
 */
namespace ReportService.LocalDataAccess.ReportDataServices
{
  #region Using Directives
  using ReportService.LocalDataAccess.DataAccess;
  using ReportService.LocalDataAccess.Models;

  using DevExpress.DataAccess.ConnectionParameters;
  using DevExpress.DataAccess.Sql;
  using DevExpress.DataAccess.Wizard.Model;
  using DevExpress.DataAccess.Wizard.Services;

  using QuavoNia.Core.Strings;
  using QuavoNia.Core.Tools;

  using System;
  using System.Collections.Generic;
  using System.Data.Entity.Migrations;
  using System.Linq;

  using static ReportService.Tools.Extensions.ReportExceptionHandlerFunctions;
  using static ReportService.LocalDataAccess.DataAccess.LocalDbContextFunctions;
  #endregion

  public class ReportConnectionStorageService : IConnectionStorageService
  {
    #region Public Properties
    #region CanSaveConnection
    /// <summary>
    /// Always true, so callers are told that saving through SaveConnection is supported.
    /// </summary>
    public bool CanSaveConnection => true;
    #endregion
    #endregion
    #region Public Methods
    #region GetConnections
    public IEnumerable<SqlDataConnection> GetConnections()
    {
      // AsEnumerable moves the mapping into memory, since it cannot be translated to SQL, and
      // ToArray reads every row before WrapInLocalDbContext disposes the context. A row whose
      // DatabaseType is not supported throws during that mapping.
      return WrapInExceptionHandler(() => 
        WrapInLocalDbContext(context => context.ReportSqlDataConnectionDescriptors
                                               .OrderBy(a => a.ConnectionName)
                                               .AsEnumerable()
                                               .Select(MapToReportSqlDataConnection)
                                               .ToArray()));
    }
    #endregion
    #region Contains
    /// <summary>
    /// Runs as a single database query that checks for any descriptor with this exact name.
    /// </summary>
    public bool Contains(string connectionName) => WrapInExceptionHandler(() =>
      WrapInLocalDbContext(context => context.ReportSqlDataConnectionDescriptors
                                             .Any(a => a.ConnectionName.Equals(connectionName))));
    #endregion
    #region SaveConnection
    public void SaveConnection(string connectionName, IDataConnection connection, bool saveCredentials)
    {
      // Both casts run before the exception wrapper, so a connection that is not a
      // SqlDataConnection with SQL Server parameters throws InvalidCastException straight to the
      // caller.
      var sqlConnection = (SqlDataConnection)connection;
      var sqlConnectionParameters = (SqlServerConnectionParametersBase)sqlConnection.ConnectionParameters;

      WrapInExceptionHandler(() =>
      {
        WrapInLocalDbContext(context =>
        {
          // A row found by name keeps its Id, so AddOrUpdate updates it. A new descriptor has Id 0
          // and is inserted instead.
          var descriptorFromDatabase = context.GetConnectionDescriptorOrNew(connectionName);

          descriptorFromDatabase.ConnectionName = connectionName;
          descriptorFromDatabase.DatabaseName = sqlConnectionParameters.DatabaseName;
          descriptorFromDatabase.DatabaseType = sqlConnection.ProviderKey;
          // Null credentials stay null, which keeps an empty user name meaning Windows
          // authentication on load. Without saveCredentials the password is not stored; the user
          // name stays, as it decides the authentication type on load.
          descriptorFromDatabase.Password = saveCredentials ? sqlConnectionParameters.Password?.EncryptString() : null;
          descriptorFromDatabase.ServerName = sqlConnectionParameters.ServerName;
          descriptorFromDatabase.UserName = sqlConnectionParameters.UserName?.EncryptString();

          // AddOrUpdate matches on the Id key, then SaveChanges writes the row in this same
          // context.
          context.ReportSqlDataConnectionDescriptors.AddOrUpdate(descriptorFromDatabase);
          context.SaveChanges();
        });
      });
    }
    #endregion
    #endregion
    #region Private Methods
    #region BuildConnectionParameters
    /// <summary>
    /// Only "MSSqlServer" is handled; any other DatabaseType, including null, throws. The
    /// authorization type comes from the stored, still-encrypted UserName: null or whitespace gives
    /// Windows, anything else gives SqlServer. For example, a row saved with user "sa" is rebuilt
    /// with SqlServer authentication and the decrypted name and password.
    /// </summary>
    private static MsSqlConnectionParameters BuildConnectionParameters(ReportSqlDataConnectionDescriptor descriptor)
    {
      string serverName;
      string databaseName;
      string userName;
      switch (descriptor.DatabaseType)
      {
        case "MSSqlServer":
          serverName = descriptor.ServerName;
          databaseName = descriptor.DatabaseName;
          userName = descriptor.UserName?.DecryptString();
        break;
        default:
          throw new Exception(descriptor.DatabaseType + " not supported.");
      }

      var password = descriptor.Password?.DecryptString();

      return new MsSqlConnectionParameters(serverName,
                                           databaseName,
                                           userName,
                                           password,
                                           descriptor.UserName.IsNullOrWhiteSpace() ? MsSqlAuthorizationType.Windows : MsSqlAuthorizationType.SqlServer);
    }
    #endregion
    #region MapToReportSqlDataConnection
    /// <summary>
    /// Uses the stored ConnectionName as the name of the returned connection.
    /// </summary>
    private static ReportSqlDataConnection MapToReportSqlDataConnection(ReportSqlDataConnectionDescriptor reportSqlDataConnectionDescriptor)
    {
      return new ReportSqlDataConnection(reportSqlDataConnectionDescriptor.ConnectionName, BuildConnectionParameters(reportSqlDataConnectionDescriptor));
    }
    #endregion
    #endregion
  }
}
