/*
 * Extension methods that turn DataAccessParameters into a SqlCommand on a DatabaseConnection and
 * run it straight away: as a non-query, as a scalar, as an insert that returns its new identity,
 * or as a stored procedure. Each call builds a new command through DataAccessCommandFunctions and
 * attaches the parameters before executing. ExecNonQuery returns the same connection, so further
 * calls can be chained on it.
 */
using System.Data.SqlClient;
using static QuavoNia.Core.DataAccess.DataAccessCommandFunctions;

namespace QuavoNia.Core.DataAccess
{
public static class DataAccessExecFunctions
    {

        /// <summary>
        /// Passes commandTimeout on to NewSqlCommand; the ExecScalar overloads call this without
        /// one and so use the default of 0.
        /// </summary>
        private static SqlCommand CompileSqlCommand(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, int commandTimeout = 0) =>
            DataAccessCommandFunctions.NewSqlCommand(databaseConnection, dataAccessParameters, commandTimeout: commandTimeout).AddParameters(dataAccessParameters);

        private static SqlCommand CompileStoredProcedureSqlCommand(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters) =>
            DataAccessCommandFunctions.NewStoredProcedureSqlCommand(databaseConnection, dataAccessParameters).AddParameters(dataAccessParameters);

        public static DatabaseConnection ExecNonQuery(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, int commandTimeout = 0)
        {
            databaseConnection.CompileSqlCommand(dataAccessParameters, commandTimeout).ExecuteNonQuery();
            return databaseConnection;
        }

        public static T ExecScalar<T>(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters)
        {
            var result = databaseConnection
                .CompileSqlCommand(dataAccessParameters)
                .ExecuteScalar();
            // A scalar that is not DB null is unboxed straight to T, which needs the exact type:
            // an int column read as ExecScalar<long> throws InvalidCastException.
            return result.IsNotDbNull()
                ? (T)result
                : default(T);
        }

        public static object ExecScalar(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters)
        {
            return databaseConnection
                .CompileSqlCommand(dataAccessParameters)
                .ExecuteScalar();
        }

        /// <summary>
        /// Changes the Sql of the caller's parameters object in place, so that object carries the
        /// appended identity select afterwards.
        /// </summary>
        public static int ExecScalarWithIdentityReturn(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters)
        {
            dataAccessParameters.Sql = dataAccessParameters
                .Sql
                .AddScopeIdentityReturn();

            // SCOPE_IDENTITY() is numeric, so it arrives as decimal and is then narrowed to int,
            // e.g. 42m becomes 42; a NULL identity gives default(decimal), so 0.
            return (int)databaseConnection
                .ExecScalar<decimal>(dataAccessParameters);
        }

        public static void ExecStoredProcedure(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters) =>
            databaseConnection
                .CompileStoredProcedureSqlCommand(dataAccessParameters)
                .ExecuteNonQuery();
    }
}
