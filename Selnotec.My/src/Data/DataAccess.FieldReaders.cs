/*
 * Reads typed values out of a DataRow, DataRowView, DataSet or plain object, and maps null,
 * DBNull, a missing column or a failed conversion to a default. The row-based readers find the
 * cell through GetValue, which yields null for a null row or an absent column. They then pass the
 * raw value to the object reader of the same type, so each reader's result rests on IsNull and one
 * conversion. Integers are converted through double and their fraction is cut off. The last two
 * helpers report changed columns of a row and add the N prefix to SQL Server string literals.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Selnotec.My.Data
{
    public partial class DataAccess
    {
        #region Field readers
        // Each reader gives its default for null, DBNull, a missing column and a value it cannot
        // convert: null for text, -1 for integers, DateTime.MinValue for dates, 0 for doubles.

        /// <summary>
        /// The row's value of the column; null when the row is null or lacks the column.
        /// </summary>
        private static object GetValue(DataRow row, string column)
        {
            // The column is checked first because the DataRow indexer throws for an unknown column
            // name; this way a missing column reads as null, just as DBNull does.
            return row != null && row.Table.Columns.Contains(column) ? row[column] : null;
        }

        /// <summary>
        /// The column check goes through the view's underlying table, since a DataRowView has no
        /// Table of its own.
        /// </summary>
        private static object GetValue(DataRowView row, string column)
        {
            return row != null && row.DataView.Table.Columns.Contains(column) ? row[column] : null;
        }

        /// <summary>
        /// The value of the column in the first row of the DataSet's first table.
        /// </summary>
        private static object GetValue(DataSet rows, string column)
        {
            // Only the first row of the first table is read, so an empty DataSet or an empty first
            // table gives null and the caller then gets its default.
            return rows.Tables.Count > 0 && rows.Tables[0].Rows.Count > 0 ? GetValue(rows.Tables[0].Rows[0], column) : null;
        }

        private static bool IsNull(object value)
        {
            // DBNull is how ADO.NET stores SQL NULL in a cell, so both are treated alike and
            // callers need only one null test.
            return value == null || value is DBNull;
        }

        public static object GetFieldValue(object value)
        {
            return IsNull(value) ? null : value;
        }

        public static object GetFieldValue(object value, object defaultValue)
        {
            // The ?? applies the default only when the value was null or DBNull; a real value such
            // as 0 or an empty string is returned as it is.
            return GetFieldValue(value) ?? defaultValue;
        }

        public static object GetFieldValue(DataRow row, string column, object defaultValue)
        {
            return GetFieldValue(GetValue(row, column)) ?? defaultValue;
        }

        public static object GetFieldValue(DataRow row, string column)
        {
            return GetFieldValue(GetValue(row, column));
        }

        public static object GetFieldValue(DataRowView row, string column, object defaultValue)
        {
            return GetFieldValue(GetValue(row, column)) ?? defaultValue;
        }

        public static object GetFieldValue(DataRowView row, string column)
        {
            return GetFieldValue(GetValue(row, column));
        }

        public static string GetStringFieldValue(object value, string defaultValue)
        {
            // Convert.ToString formats numbers and dates with the current thread culture, so the
            // decimal 1.5 reads as "1,5" under a culture with a decimal comma.
            return IsNull(value) ? defaultValue : Convert.ToString(value);
        }

        public static string GetStringFieldValue(object value)
        {
            return GetStringFieldValue(value, null);
        }

        public static string GetStringFieldValue(DataRow row, string column, string defaultValue)
        {
            return GetStringFieldValue(GetValue(row, column), defaultValue);
        }

        public static string GetStringFieldValue(DataRow row, string column)
        {
            return GetStringFieldValue(GetValue(row, column), null);
        }

        public static string GetStringFieldValue(DataSet rows, string column, string defaultValue)
        {
            return GetStringFieldValue(GetValue(rows, column), defaultValue);
        }

        public static string GetStringFieldValue(DataRowView row, string column, string defaultValue)
        {
            return GetStringFieldValue(GetValue(row, column), defaultValue);
        }

        public static string GetStringFieldValue(DataRowView row, string column)
        {
            return GetStringFieldValue(GetValue(row, column), null);
        }

        /// <summary>
        /// The value as an integer, its fraction cut off (129600.7 gives 129600).
        /// </summary>
        public static int GetInt32FieldValue(object value, int defaultValue)
        {
            // The cast from double? to int? keeps null and cuts toward zero, so 42.9 gives 42,
            // -2.9 gives -2, and the string "42" gives 42.
            return (int?)GetNullableDoubleFieldValue(value) ?? defaultValue;
        }

        public static int GetInt32FieldValue(object value)
        {
            // A scalar with no row reads as 0: callers test "!= 0" for "found"
            // (WorkflowDirectoryDeletionRules, ParticipantsManager).
            return GetInt32FieldValue(value, 0);
        }

        public static int GetInt32FieldValue(DataRow row, string column, int defaultValue)
        {
            return GetInt32FieldValue(GetValue(row, column), defaultValue);
        }

        public static int GetInt32FieldValue(DataRow row, string column)
        {
            return GetInt32FieldValue(GetValue(row, column), -1);
        }

        public static int GetInt32FieldValue(DataSet rows, string column, int defaultValue)
        {
            return GetInt32FieldValue(GetValue(rows, column), defaultValue);
        }

        public static int GetInt32FieldValue(DataRowView row, string column, int defaultValue)
        {
            return GetInt32FieldValue(GetValue(row, column), defaultValue);
        }

        public static int GetInt32FieldValue(DataRowView row, string column)
        {
            return GetInt32FieldValue(GetValue(row, column), -1);
        }

        public static int? GetNullableInt32FieldValue(DataRow row, string column)
        {
            // Null stays null here instead of becoming -1, so a caller can tell an empty cell from
            // a stored -1.
            return (int?)GetNullableDoubleFieldValue(GetValue(row, column));
        }

        public static int? GetNullableInt32FieldValue(DataRowView row, string column)
        {
            return (int?)GetNullableDoubleFieldValue(GetValue(row, column));
        }

        private static double? GetNullableDoubleFieldValue(object value)
        {
            try
            {
                // With the invariant culture, the text "1.5" reads as 1.5 whatever the thread
                // culture is, and the boolean true reads as 1.
                return IsNull(value) ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // Text that is not a number, a type with no double conversion such as a Guid, or a
                // value out of double range reads as null, and callers turn that into their
                // default; any other exception still propagates.
                return null;
            }
        }

        public static double? GetNullableDoubleFieldValue(DataRow row, string column)
        {
            return GetNullableDoubleFieldValue(GetValue(row, column));
        }

        public static double GetDoubleFieldValue(object value, double defaultValue)
        {
            return GetNullableDoubleFieldValue(value) ?? defaultValue;
        }

        public static double GetDoubleFieldValue(DataRow row, string column, double defaultValue)
        {
            return GetDoubleFieldValue(GetValue(row, column), defaultValue);
        }

        public static double GetDoubleFieldValue(DataRow row, string column)
        {
            return GetDoubleFieldValue(GetValue(row, column), 0);
        }

        public static double GetDoubleFieldValue(DataRowView row, string column, double defaultValue)
        {
            return GetDoubleFieldValue(GetValue(row, column), defaultValue);
        }

        private static DateTime? GetNullableDateTimeFieldValue(object value)
        {
            try
            {
                // Unlike the numeric path, text is parsed here with the current thread culture, so
                // the same string can read differently from one culture to another.
                return IsNull(value) ? (DateTime?)null : Convert.ToDateTime(value);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException)
            {
                // A value with no date conversion, such as an integer, throws InvalidCastException
                // and ends up as the caller's default; an OverflowException is not caught here and
                // propagates.
                return null;
            }
        }

        public static DateTime? GetNullableDateTimeFieldValue(DataRow row, string column)
        {
            return GetNullableDateTimeFieldValue(GetValue(row, column));
        }

        public static DateTime GetDateTimeFieldValue(object value, DateTime defaultValue)
        {
            return GetNullableDateTimeFieldValue(value) ?? defaultValue;
        }

        public static DateTime GetDateTimeFieldValue(DataRow row, string column, DateTime defaultValue)
        {
            return GetDateTimeFieldValue(GetValue(row, column), defaultValue);
        }

        public static DateTime GetDateTimeFieldValue(DataRow row, string column)
        {
            return GetDateTimeFieldValue(GetValue(row, column), DateTime.MinValue);
        }

        public static DateTime GetDateTimeFieldValue(DataRowView row, string column, DateTime defaultValue)
        {
            return GetDateTimeFieldValue(GetValue(row, column), defaultValue);
        }

        public static DateTime GetDateTimeFieldValue(DataRowView row, string column)
        {
            return GetDateTimeFieldValue(GetValue(row, column), DateTime.MinValue);
        }
        #endregion

        #region Rows and SQL text
        /// <summary>
        /// Whether the current value of one of the columns differs from its original value.
        /// </summary>
        public static bool HasDataRowChanges(DataRow row, ArrayList columns)
        {
            // The method returns at the first changed column, and an empty list gives false.
            foreach (string column in columns)
            {
                // A row added since the last AcceptChanges has no Original version, so it counts
                // as unchanged here, and a column the table lacks is skipped. Equals compares the
                // boxed values, so DBNull equals DBNull and two boxed 5s are equal.
                if (row.Table.Columns.Contains(column) && row.HasVersion(DataRowVersion.Original) && !Equals(row[column, DataRowVersion.Original], row[column, DataRowVersion.Current]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the SQL's string literals as national (N'...') for SQL Server; other dialects get
        /// the SQL unchanged.
        /// </summary>
        public static string EscapeNationalLiterals(string sql, Dbms dbms)
        {
            // The lookbehind skips a quote that follows a word character or another quote, so an
            // N'...' literal that already has its prefix is not prefixed again, and the inside of
            // a doubled quote is never taken as a new literal. The body takes any non-quote
            // character or a doubled quote, and $0 puts the whole match back after the N, so
            // SELECT 'it''s' becomes SELECT N'it''s'.
            return dbms == Dbms.SqlServer ? Regex.Replace(sql, @"(?<![\w'])'(?:[^']|'')*'", "N$0") : sql;
        }
        #endregion
    }
}
