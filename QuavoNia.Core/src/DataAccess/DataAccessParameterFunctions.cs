/*
 * Builds the SQL text and parameter list handed to the query helpers. A string becomes a
 * DataAccessParameters, and chained AddSqlParameter calls append SqlParameter objects to its list.
 * Because the struct holds a reference to its List, every copy passed along the chain shares the
 * same parameters.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessParameterFunctions
    {
        public static DataAccessParameters NewDataAccessParameters(this string sql) =>
            new DataAccessParameters(sql);
        
        /// <summary>
        /// dataAccessParameters arrives as a copy of the struct, but its Parameters list is shared,
        /// so the caller's value sees the Add too.
        /// </summary>
        public static DataAccessParameters AddSqlParameter(this DataAccessParameters dataAccessParameters, DbParameter parameter)
        {
            dataAccessParameters.Parameters.Add(parameter);
            return dataAccessParameters;
        }
        
        public static DataAccessParameters AddSqlParameter(this DataAccessParameters dataAccessParameters, string parameterName, object parameterValue)
        {
            dataAccessParameters.AddSqlParameter(parameterName.NewSqlParameter(parameterValue));
            return dataAccessParameters;
        }

        public static DbParameter NewSqlParameter(this string parameterName, object parameterValue) =>
            new SqlParameter(parameterName, parameterValue);
    }

    /// <summary>
    /// default(DataAccessParameters) has a null Parameters list, so AddSqlParameter throws on it;
    /// instances need one of the constructors.
    /// </summary>
    public struct DataAccessParameters
    {
        public string Sql;
        public readonly List<DbParameter> Parameters;

        public DataAccessParameters(string sql)
        {
            Sql             = sql;
            Parameters      = new List<DbParameter>();
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes on either side are
        /// shared.
        /// </summary>
        public DataAccessParameters(string sql, List<DbParameter> parameters)
        {
            Sql        = sql;
            Parameters = parameters;
        }
    }
}
