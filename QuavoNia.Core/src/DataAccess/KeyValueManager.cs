/*
 * Holds the settings for one key/value table: connection string, table and column names, cache
 * prefix, and a delegate that builds the select statement from them.
 */
using System;

namespace QuavoNia.Core.DataAccess
{
    public struct KeyValueManager
    {
        public Func<KeyValueManager, string, DataAccessParameters> SelectStatementProvider;
        
        public string CachePrefix               { get; set; }
        public string DatabaseConnectionString  { get; set; }
        public string FieldNameKey              { get; set; }
        public string FieldNameValue            { get; set; }
        public string TableName                 { get; set; }
    }
}
