/*
 * Appends a select of SCOPE_IDENTITY() so the batch also returns the identity created by its
 * insert.
 */
namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessSqlUtilityFunctions
    {
        public static string AddScopeIdentityReturn(this string sql) =>
            sql + ";select SCOPE_IDENTITY();";

    }
}
