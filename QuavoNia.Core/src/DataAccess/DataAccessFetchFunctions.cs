/*
 * Runs a query into a DataTable and optionally maps each row to T, either with a caller-supplied
 * function or by matching column names through reflection. The mapping variants call FetchData, so
 * the whole result is filled into a table before any row is mapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static QuavoNia.Core.DataAccess.DataAccessAdapterFunctions;
using static QuavoNia.Core.DataAccess.DataAccessCommandFunctions;
using static QuavoNia.Core.FlowControl.IfThenElseFunctions;
using static QuavoNia.Core.Lists.EnumeratorFunctions;
using static QuavoNia.Core.Strings.StringFunctions;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessFetchFunctions
    {
        /// <summary>
        /// The command with its parameters is handed to a data adapter, which fills and returns a
        /// new DataTable.
        /// </summary>
        public static DataTable FetchData(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, int commandTimeout = 0) => 
            DataAccessCommandFunctions.NewSqlCommand(databaseConnection, dataAccessParameters, commandTimeout: commandTimeout)
            .AddParameters(dataAccessParameters)
            .NewSqlDataAdapter()
            .FillDataTable();

        /// <summary>
        /// Fetch rows based on the select statement prepared in the data access parameters and map each row to T by column name
        /// </summary>
        public static List<T> FetchDataAndAutoMap<T>(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters) => 
            FetchDataAndMap<T>(databaseConnection, dataAccessParameters, row => row.MapRowTo<T>());

        /// <summary>
        /// Calls FetchData with its default command timeout; the result list keeps the row order of
        /// the table.
        /// </summary>
        public static List<T> FetchDataAndMap<T>(this DatabaseConnection databaseConnection, DataAccessParameters dataAccessParameters, Func<DataRow, T> fnMap) =>
            databaseConnection.FetchData(dataAccessParameters)
                .AsEnumerable()
                .Select(row => fnMap(row))
                .ToList();
    }
}
