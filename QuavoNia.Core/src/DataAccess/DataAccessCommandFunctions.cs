/*
 * Creates SqlCommands from DataAccessParameters, bound to the connection held by a
 * DatabaseConnection and to its Transaction, so commands run inside that transaction when one is
 * set.
 */
using System.Data;
using System.Data.SqlClient;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessCommandFunctions
    {
        public static SqlCommand NewSqlCommand(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, int commandTimeout = 0)
        {
            SqlCommand sqlCommand = new SqlCommand(dataAccessParameters.Sql, databaseConnection.Connection, databaseConnection.Transaction);
            // Zero or a negative timeout keeps SqlCommand's default of 30 seconds. Because 0 is
            // never forwarded, it does not mean an unlimited wait here.
            if (commandTimeout > 0)
                sqlCommand.CommandTimeout = commandTimeout;
            return sqlCommand;
        }

        public static SqlCommand NewStoredProcedureSqlCommand(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, int commandTimeout = 0)
        {
            SqlCommand sqlCommand = databaseConnection.NewSqlCommand(dataAccessParameters, commandTimeout);
            // Setting this type makes the Sql text be read as a procedure name rather than as a
            // statement.
            sqlCommand.CommandType = CommandType.StoredProcedure;
            return sqlCommand;
        }

        public static SqlCommand AddParameters(this SqlCommand sqlCommand, DataAccessParameters dataAccessParameters)
        {
            sqlCommand.Parameters.AddRange(dataAccessParameters.Parameters.ToArray());
            return sqlCommand;
        }
    }
}
