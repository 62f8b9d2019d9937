/*
 * Builds an instance of T from a DataRow by copying each column value into a public member whose
 * name matches the column. A writable public property is tried first and a public field only when
 * no property matches. Columns holding DBNull and columns with no matching member are skipped, so
 * those members keep the values left by the constructor.
 */
using System.Data;
using System.Linq;
using static QuavoNia.Core.FlowControl.IfThenElseFunctions;
using static QuavoNia.Core.Lists.EnumeratorFunctions;
using static QuavoNia.Core.Strings.StringFunctions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuavoNia.Core.DataAccess
{
    public static class DataAccessReflectionMapFunctions
    {

        /// <summary>
        /// T needs a public parameterless constructor (or must be a struct) for
        /// Activator.CreateInstance to succeed.
        /// </summary>
        public static T MapRowTo<T>(this DataRow row)
        {
            // Boxed once, so members of a struct T are set on the copy that is returned.
            object target = Activator.CreateInstance(typeof(T));

            var properties = target
                .GetType()
                .GetProperties();
            var fields = target
                .GetType()
                .GetFields();

            row.Table.Columns.Iter((DataColumn column) =>
            {
                // A NULL column leaves the member untouched rather than trying to assign DBNull to
                // it.
                if (row[column.ColumnName].IsDbNull())
                    return;

                // When a property and a field share a name, only the property is set.
                if (!(TrySetPropertyValue(column, row, properties, target)))
                {
                    TrySetFieldValue(column, row, fields, target);
                }
            });

            return (T)target;
        }


        private static bool TrySetPropertyValue<T>(this DataColumn column, DataRow row, IEnumerable<PropertyInfo> properties, T t)
        {
            // Names are compared after ToLowerNullOrEmpty on both sides, so column "UserId"
            // matches property "userid"; the first writable match wins.
            var match = properties
                .FirstOrDefault(p => p.CanWrite && p.Name.ToLowerNullOrEmpty() == column.ColumnName.ToLowerNullOrEmpty());
            if (match == null)
                return false;

            // The raw column value is assigned without conversion, so SetValue throws
            // ArgumentException when its type does not fit, e.g. an int column into a string
            // property.
            match.SetValue(t, row[column.ColumnName]);
            return true;
        }

        private static bool TrySetFieldValue<T>(this DataColumn column, DataRow row, IEnumerable<FieldInfo> fields, T t)
        {
            // Same lowered-name match as for properties.
            var match = fields
                .FirstOrDefault(p => p.Name.ToLowerNullOrEmpty() == column.ColumnName.ToLowerNullOrEmpty());
            if (match == null)
                return false;

            match.SetValue(t, row[column.ColumnName]);
            return true;
        }
    }
}
