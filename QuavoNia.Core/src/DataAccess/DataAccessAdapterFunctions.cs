/*
 * Turns a prepared SqlCommand into a data adapter and loads its results into a new DataTable in
 * one chain.
 */
using System.Data;
using System.Data.SqlClient;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessAdapterFunctions
    {
        public static SqlDataAdapter NewSqlDataAdapter(this SqlCommand command)
        {
            return new SqlDataAdapter
            {
                SelectCommand = command
            };
        }

        public static DataTable FillDataTable(this SqlDataAdapter sqlDataAdapter)
        {
            return new DataTable().Fill(sqlDataAdapter);
        }

        private static DataTable Fill(this DataTable dataTable, SqlDataAdapter sqlDataAdapter)
        {
            // The adapter opens the command's connection for the fill and closes it again if it
            // was closed, and leaves an already open connection open.
            sqlDataAdapter.Fill(dataTable);
            return dataTable;
        }
    }
}
