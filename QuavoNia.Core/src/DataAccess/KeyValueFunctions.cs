/*
 * Reads and writes named settings stored in a key/value table, and a static provider delegate can
 * replace each operation. Without a provider, single-key reads and existence checks go through the
 * cache with sliding expiry, while prefix searches always query the table. Writes upsert the row
 * and then drop both cached entries so the next reads reload. Each database call gets its own
 * connection and transaction from DataAccessConnectionFunctions.
 */
using System;
using System.Data;
using System.Linq;
using QuavoNia.Core.Tools;

namespace QuavoNia.Core.DataAccess
{
    public static class KeyValueFunctions
    {
        /// <summary>
        /// Interpolated into the SQL text each time a statement is built, so a change affects later
        /// calls; only key names and values are sent as parameters.
        /// </summary>
        public static string KeyValuesTableName = "KeyValues";

        /// <summary>
        /// When set, each provider fully replaces the matching database path, including its
        /// caching.
        /// </summary>
        public static Func<string, bool>     GetKeyNameExistsProvider;
        public static Func<string, string[]> GetKeyNamesStartsWithProvider;
        public static Func<string, object>   GetKeyValueProvider;

        public static Action<string, object> SetKeyValueProvider;

        /// <summary>
        /// Every typed getter goes through GetKeyValue, so providers and caching apply to them in
        /// the same way.
        /// </summary>
        public static string     GetKeyValueAsString(this string keyName)  => GetKeyValue(keyName).AsString();
        public static int        GetKeyValueAsInt(this string keyName)     => GetKeyValue(keyName).AsInt();
        public static long       GetKeyValueAsLong(this string keyName)    => GetKeyValue(keyName).AsLong();
        public static double     GetKeyValueAsDouble(this string keyName)  => GetKeyValue(keyName).AsDouble();
        public static DateTime   GetKeyValueAsDateTime(this string keyName)=> GetKeyValue(keyName).AsDateTime();
        public static TimeSpan   GetKeyValueAsTimeSpan(this string keyName)=> GetKeyValue(keyName).AsTimeSpan();
        public static bool       GetKeyValueAsBool(this string keyName)    => GetKeyValue(keyName).AsBool();
        
        public static bool GetKeyNameExists(this string keyName)
        {
            if (GetKeyNameExistsProvider != null) return GetKeyNameExistsProvider(keyName);

            string sql = $"if exists(select 1 from {KeyValuesTableName} where KeyName = @keyName) select 1 else select 0;";
            // Cached under the key name plus "-exists", apart from the value entry kept under the
            // bare name. The query returns 1 or 0, so true means a row exists.
            return (keyName + "-exists").GetFromCacheOr<bool>(() => DataAccessConnectionFunctions.GetConnectionString().WrapInTransaction(
                connection => connection.ExecScalar<int>(sql.NewDataAccessParameters().AddSqlParameter("@keyName", keyName)) == 1),
                cacheExpiryPolicy: CacheExpiryPolicy.Sliding);
        }
        
        public static string[] GetKeyNamesStartsWith(this string startWithKeyName)
        {
            if (GetKeyNamesStartsWithProvider != null) return GetKeyNamesStartsWithProvider(startWithKeyName);

            // The prefix is a LIKE pattern, so % and _ inside it act as wildcards; for example
            // "App." matches "App.Title" and "App.Theme". A null prefix becomes empty and matches
            // every key. Results are not cached.
            string sql = $"select KeyName from {KeyValuesTableName} where KeyName like @startWithKeyName + '%'";
            return DataAccessConnectionFunctions.GetConnectionString().WrapInTransaction(
                connection =>
                {
                    DataTable data = connection.FetchData(sql.NewDataAccessParameters().AddSqlParameter("@startWithKeyName", startWithKeyName ?? string.Empty));
                    return data.Rows.Cast<DataRow>().Select(row => row["KeyName"].ToString()).ToArray();
                });
        }
        
        public static object GetKeyValue(this string keyName) => GetKeyValueProvider != null ? GetKeyValueProvider(keyName) : DefaultGetKeyValue(keyName);
        private static object DefaultGetKeyValue(string keyName)
        {
            string sql = $"select KeyValue from {KeyValuesTableName} where KeyName = @keyName";
            // Cached under the bare key name with sliding expiry, so a value read once is served
            // from the cache until it expires or SetKeyValue removes it.
            return keyName.GetFromCacheOr<object>(() => DataAccessConnectionFunctions.GetConnectionString().WrapInTransaction(
                connection => connection.ExecScalar<object>(sql.NewDataAccessParameters().AddSqlParameter("@keyName", keyName))),
                cacheExpiryPolicy: CacheExpiryPolicy.Sliding);
        }
        
        public static void SetKeyValue(this string keyName, object keyValue)
        {
            // A provider write returns before the cache entries are removed.
            if (SetKeyValueProvider != null)
            {
                SetKeyValueProvider(keyName, keyValue);
                return;
            }

            // The update runs first, and @@ROWCOUNT 0 means no row had that key, so the same batch
            // inserts it within the one transaction.
            string sql = $@"
update {KeyValuesTableName}
 set KeyValue = @keyValue
 where KeyName = @keyName;
if @@ROWCOUNT = 0
  insert into {KeyValuesTableName} (KeyName, KeyValue) values (@keyName, @keyValue);
";
            // A null keyValue is sent as DBNull.Value, which stores SQL NULL.
            DataAccessConnectionFunctions.GetConnectionString().WrapInTransaction(
                connection => connection.ExecScalar<object>(
                    sql.NewDataAccessParameters().AddSqlParameter("@keyName", keyName).AddSqlParameter("@keyValue", keyValue ?? DBNull.Value)));
            // Removes the value and "-exists" entries after the write, so the next reads go to the
            // table.
            keyName.RemoveFromCache();
            (keyName + "-exists").RemoveFromCache();
        }
    }
}
