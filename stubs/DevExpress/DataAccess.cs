// Stand-in for DevExpress (DataAccess): connection parameters, SQL connections and data source, wizard contracts.
using System.Collections.Generic;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Wizard.Model;

namespace DevExpress.DataAccess.ConnectionParameters
{
    public abstract class DataConnectionParametersBase
    {
    }

    public enum MsSqlAuthorizationType
    {
        Windows,
        SqlServer
    }

    public abstract class SqlServerConnectionParametersBase : DataConnectionParametersBase
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public MsSqlAuthorizationType AuthorizationType { get; set; }
    }

    public class MsSqlConnectionParameters : SqlServerConnectionParametersBase
    {
        public MsSqlConnectionParameters(string serverName, string databaseName, string userName, string password,
                                         MsSqlAuthorizationType authorizationType)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
            AuthorizationType = authorizationType;
        }
    }
}

namespace DevExpress.DataAccess.Native
{
    public interface INamedItem
    {
        string Name { get; set; }
    }
}

namespace DevExpress.DataAccess.Wizard.Model
{
    public interface IDataConnection
    {
        string Name { get; }
    }
}

namespace DevExpress.DataAccess.Wizard.Services
{
    /// <summary>Where the connection wizard lists and saves named connections.</summary>
    public interface IConnectionStorageService
    {
        bool CanSaveConnection { get; }
        IEnumerable<DevExpress.DataAccess.Sql.SqlDataConnection> GetConnections();
        bool Contains(string connectionName);
        void SaveConnection(string connectionName, IDataConnection connection, bool saveCredentials);
    }
}

namespace DevExpress.DataAccess.Sql
{
    /// <summary>A named connection to a SQL database.</summary>
    public class SqlDataConnection : IDataConnection
    {
        public SqlDataConnection(string name, DataConnectionParametersBase connectionParameters)
        {
            Name = name;
            ConnectionParameters = connectionParameters;
        }

        public string Name { get; set; }
        public DataConnectionParametersBase ConnectionParameters { get; }

        /// <summary>"MSSqlServer" for SQL Server parameters; null for parameters this stand-in does not know.</summary>
        public string ProviderKey => ConnectionParameters is MsSqlConnectionParameters ? "MSSqlServer" : null;
    }

    /// <summary>A report's SQL data source: the connection name and the parameters it connects with.</summary>
    public class SqlDataSource
    {
        public string ConnectionName { get; set; }
        public DataConnectionParametersBase ConnectionParameters { get; set; }
    }
}
