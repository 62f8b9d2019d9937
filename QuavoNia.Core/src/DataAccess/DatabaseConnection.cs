/*
 * Holds a connection string with its SqlConnection, SqlTransaction and isolation level as one
 * mutable value type.
 */
using System.Data;
using System.Data.SqlClient;

namespace QuavoNia.Core.DataAccess
{
    public struct DatabaseConnection
    {
        public string ConnectionString;

        public SqlConnection Connection;

        public SqlTransaction Transaction;

        public IsolationLevel IsolationLevel;
    }
}
