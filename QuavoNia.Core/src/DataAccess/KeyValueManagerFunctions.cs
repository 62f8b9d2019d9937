/*
 * Stores and reads named values in a two-column database table described by a KeyValueManager.
 * Reads look in the memory cache first through GetFromCacheOr and only query the database on a
 * miss. Each query runs inside WrapInTransaction on the manager's connection string. Table and
 * column names are spliced into the SQL text, while key names and values go in as SQL parameters.
 * SetKeyValue writes with an update-or-insert batch and then removes both cache entries for that
 * key, the value entry and the "-exists" entry.
 */
using static QuavoNia.Core.DataAccess.DataAccessConnectionFunctions;
using static QuavoNia.Core.DataAccess.DataAccessExecFunctions;
using static QuavoNia.Core.DataAccess.DataAccessFetchFunctions;
using static QuavoNia.Core.DataAccess.DataAccessParameterFunctions;
using static QuavoNia.Core.Strings.StringFunctions;
using static QuavoNia.Core.Tools.MemoryCacheFunctions;
using System.Linq;
using System.Data;
using System;
using QuavoNia.Core.Tools;

namespace QuavoNia.Core.DataAccess
{
    public static class KeyValueManagerFunctions
    {
        /// <summary>
        /// Column names default to KeyName and KeyValue, and SelectStatementProvider is left unset,
        /// so reads use the built-in select.
        /// </summary>
        public static KeyValueManager New(string cachePrefix, string databaseConnectionString, string tableName) =>
            new KeyValueManager
            {
                CachePrefix = cachePrefix,
                DatabaseConnectionString = databaseConnectionString,
                FieldNameKey = "KeyName",
                FieldNameValue = "KeyValue",
                TableName = tableName
            };




        /// <summary>
        /// The result is cached under the prefixed key name plus "-exists"; SetKeyValue clears it.
        /// </summary>
        public static bool GetKeyNameExists(this KeyValueManager keyValueManager, string keyName)
        {
            // The batch yields the int literal 1 or 0, which fits ExecScalar<int> exactly; a
            // single result of 1 means the key is present.
            var sql = "if exists(select 1 "
               + $"  from {keyValueManager.TableName} "
               + $"  where {keyValueManager.FieldNameKey} = @keyName) "
               + "select 1 else select 0;";
            
            return (BuildCacheKeyName(keyValueManager, keyName) + "-exists").GetFromCacheOr<bool>(
                () => keyValueManager.DatabaseConnectionString.WrapInTransaction(connection => connection.ExecScalar<int>(DataAccessParameterFunctions.NewDataAccessParameters(sql).AddSqlParameter("@keyName", keyName)) == 1));
        }

        public static string[] GetKeyNamesStartsWith(this KeyValueManager keyValueManager, string startWithKeyName)
        {
            // The prefix is a LIKE pattern, so any % or _ inside it also acts as a wildcard, and a
            // null prefix becomes empty and matches every key; this lookup is not cached.
            var sql = "select " + keyValueManager.FieldNameKey
                        + " from " + keyValueManager.TableName
                        + " where " + keyValueManager.FieldNameKey + " like @startWithKeyName + '%'";
            return keyValueManager.DatabaseConnectionString
                .WrapInTransaction(connection => connection.FetchData(DataAccessParameterFunctions.NewDataAccessParameters(sql).AddSqlParameter("@startWithKeyName", startWithKeyName.EmptyIfNull())).AsEnumerable().Select(a => a.Field<string>(keyValueManager.FieldNameKey)).ToArray());
        }

        /// <summary>
        /// Each typed getter converts the cached or fetched object, so all of them share the same
        /// cache entry per key.
        /// </summary>
        public static bool GetKeyValueAsBool(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsBool();
        public static int GetKeyValueAsInt(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsInt();
        public static long GetKeyValueAsLong(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsLong();
        public static DateTime GetKeyValueAsDateTime(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsDateTime();
        public static double GetKeyValueAsDouble(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsDouble();
        public static string GetKeyValueAsString(this KeyValueManager keyValueManager, string keyName) => keyValueManager.GetKeyValue(keyName).AsString();


        /// <summary>
        /// Reads go through DefaultGetKeyValue.
        /// </summary>
        public static object GetKeyValue(this KeyValueManager keyValueManager, string keyName) =>
            keyValueManager.DefaultGetKeyValue(keyName);

        private static object DefaultGetKeyValue(this KeyValueManager keyValueManager, string keyName)
        {
            var sql = "select "
                    + keyValueManager.FieldNameValue
                    + " from " + keyValueManager.TableName
                    + " where " + keyValueManager.FieldNameKey + " = @keyName";

            return BuildCacheKeyName(keyValueManager, keyName).GetFromCacheOr<object>(
                () => keyValueManager.DatabaseConnectionString
                    .WrapInTransaction(connection =>
                    {
                        // A provider, when set, replaces the built-in select for this key; its
                        // result must still contain a column named FieldNameValue, because that
                        // column is what gets read.
                        var dataAccessParameters = keyValueManager.SelectStatementProvider?.Invoke(keyValueManager, keyName)
                            ?? DataAccessParameterFunctions.NewDataAccessParameters(sql).AddSqlParameter("@keyName", keyName);

                        // Only the first row counts. Both a missing key and a NULL value yield
                        // null, since Field<object> turns DBNull into null.
                        return connection.FetchData(dataAccessParameters).AsEnumerable().FirstOrDefault()?.Field<object>(keyValueManager.FieldNameValue);
                    }));
        }

        /// <summary>
        /// For example prefix "cfg" and key "Timeout" give "cfg-Timeout", while a null or empty
        /// prefix gives just "Timeout".
        /// </summary>
        private static string BuildCacheKeyName(KeyValueManager keyValueManager, string keyName) =>
            keyValueManager.CachePrefix + (keyValueManager.CachePrefix.EmptyIfNull().Length > 0 ? "-" : "") + keyName;

        public static void SetKeyValue(this KeyValueManager keyValueManager, string keyName, object keyValue)
        {
            // Update-then-insert keyed on @@ROWCOUNT writes both columns by the manager's field
            // names.
            var sql = $@"
update {keyValueManager.TableName}
 set {keyValueManager.FieldNameValue} = @keyValue
 where {keyValueManager.FieldNameKey} = @keyName;
if @@ROWCOUNT = 0
  insert into {keyValueManager.TableName} ({keyValueManager.FieldNameKey}, {keyValueManager.FieldNameValue}) values (@keyName, @keyValue);
";
            // A null keyValue is sent as DBNull so the column is written as NULL; the scalar
            // result of the batch is ignored.
            keyValueManager.DatabaseConnectionString
                .WrapInTransaction(connection => connection.ExecScalar<object>(DataAccessParameterFunctions.NewDataAccessParameters(sql).AddSqlParameter("@keyName", keyName).AddSqlParameter("@keyValue", keyValue ?? DBNull.Value)));

            // The cache entries are dropped after the write, so a read racing the write does not
            // re-cache the old value.
            BuildCacheKeyName(keyValueManager, keyName).RemoveFromCache();
            (BuildCacheKeyName(keyValueManager, keyName) + "-exists").RemoveFromCache();
        }
    }
}
