/*
 * Reads DataRow cells and boxed column values as typed .NET values. Null and DBNull map to a fixed
 * default for each type instead of failing. Row overloads fetch the cell through ColumnValue, and
 * every typed reader except the object AsBool goes through ValueOrDefault, which checks IsDbNull
 * before running the conversion. Conversion failures on non-null values still throw, except where
 * AsInt is the converter.
 */
using System;
using System.Data;

namespace QuavoNia.Core.DataAccess
{
    public static class ColumnValueFunctions
    {
        /// <summary>
        /// Indexing a DataRow by an unknown column name throws ArgumentException, so callers can
        /// test with this before calling ColumnValue.
        /// </summary>
        public static bool RowContainsColumn(this DataRow dataRow, string columnName)
        {
            return dataRow.Table.Columns.Contains(columnName);
        }

        public static object ColumnValue(this DataRow dataRow, string columnName)
        {
            return dataRow[columnName];
        }

        public static long AsLong(this object columnValue)
        {
            return columnValue.ValueOrDefault(Convert.ToInt64, 0L);
        }

        public static long AsLong(this DataRow dataRow, string columnName)
        {
            return dataRow.ColumnValue(columnName).ValueOrDefault(Convert.ToInt64, 0L);
        }

        /// <summary>
        /// Any conversion exception is swallowed here, so "abc" or an out-of-range number gives 0
        /// rather than throwing, unlike AsLong and AsDouble.
        /// </summary>
        public static int AsInt(this object columnValue)
        {
            try
            {
                return columnValue.ValueOrDefault(Convert.ToInt32, 0);
            }
            catch
            {
                return 0;
            }
        }

        public static int AsInt(this DataRow dataRow, string columnName)
        {
            // AsInt itself is passed as the converter, so the row overload inherits the same
            // catch-all and returns 0 on bad data.
            return dataRow.ColumnValue(columnName).ValueOrDefault(AsInt, 0);
        }

        public static double AsDouble(this object columnValue)
        {
            return columnValue.ValueOrDefault(Convert.ToDouble, 0.0);
        }

        public static double AsDouble(this DataRow dataRow, string columnName)
        {
            return dataRow.ColumnValue(columnName).ValueOrDefault(Convert.ToDouble, 0.0);
        }

        public static DateTime AsDateTime(this object columnValue)
        {
            return columnValue.ValueOrDefault(Convert.ToDateTime, DateTime.MinValue);
        }

        /// <summary>
        /// Goes through DateTime and keeps only the clock part, so a null cell gives MinValue's
        /// time of day, which is zero.
        /// </summary>
        public static TimeSpan AsTimeSpan(this object columnValue)
        {
            return columnValue.ValueOrDefault(Convert.ToDateTime, DateTime.MinValue).TimeOfDay;
        }

        public static DateTime AsDateTime(this DataRow dataRow, string columnName)
        {
            return dataRow.ColumnValue(columnName).ValueOrDefault(Convert.ToDateTime, DateTime.MinValue);
        }

        public static string AsString(this object columnValue)
        {
            return columnValue.ValueOrDefault(Convert.ToString, string.Empty);
        }

        public static string AsString(this DataRow dataRow, string columnName)
        {
            return dataRow.ColumnValue(columnName).ValueOrDefault(Convert.ToString, string.Empty);
        }

        public static object AsObject(this DataRow dataRow, string columnName)
        {
            return dataRow.ColumnValue(columnName);
        }

        public static bool AsBool(this object columnValue)
        {
            if (columnValue == null)
                return false;
            if (columnValue is bool)
                return Convert.ToBoolean(columnValue);

            // Any non-bool is rendered as text and lowercased before matching, so "Y" and "ON"
            // count as true and an integer 1 becomes "1" and counts as true. Anything else,
            // including "no" and "0", is false.
            switch (columnValue.AsString().ToLower())
            {
                case "yes":
                    return true;
                case "y":
                    return true;
                case "on":
                    return true;
                case "true":
                    return true;
                case "1":
                    return true;
                default:
                    return false;
            }
        }

        public static bool AsBool(this DataRow dataRow, string columnName)
        {
            // Unlike the object overload, this uses Convert.ToBoolean, so word forms such as "yes"
            // raise FormatException instead of reading as true.
            return dataRow.ColumnValue(columnName).ValueOrDefault(Convert.ToBoolean, false);
        }

        private static T ValueOrDefault<T>(this object columnValue, Func<object, T> convertFunc, T defaultValue)
        {
            // A null or DBNull value short-circuits to the default, and the converter runs only on
            // real values.
            return !columnValue.IsNotDbNull() ? defaultValue : convertFunc(columnValue);
        }

        public static bool ColumnNotDbNull(this DataRow dataRow, string columnName)
        {
            return dataRow[columnName].IsNotDbNull();
        }

        public static bool IsNotDbNull(this object columnValue)
        {
            return !columnValue.IsDbNull();
        }

        public static bool IsDbNull(this object columnValue)
        {
            // Treats both a C# null and DBNull.Value as missing, so a SQL NULL and an absent value
            // are handled alike.
            return columnValue == null || Convert.IsDBNull(columnValue);
        }
    }
}
