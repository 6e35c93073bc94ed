/*
 * Extension methods that pass each call unchanged to the matching static reader on DataAccess, so
 * a DataRow, DataRowView or raw value is read with instance-call syntax. All defaulting and
 * conversion happens in DataAccess, not here.
 */
using System;
using System.Data;

namespace Selnotec.My.Data
{
    /// <summary>
    /// The field readers of <see cref="DataAccess"/>, called on the row or value itself.
    /// </summary>
    public static class DataAccessExtensions
    {
        /// <summary>
        /// The overloads with and without defaultValue differ only in which DataAccess overload
        /// they reach. What a missing or null field yields without a default is decided there.
        /// </summary>
        public static string GetStringFieldValue(this DataRow row, string column, string defaultValue) => DataAccess.GetStringFieldValue(row, column, defaultValue);

        public static string GetStringFieldValue(this DataRow row, string column) => DataAccess.GetStringFieldValue(row, column);

        public static string GetStringFieldValue(this DataRowView row, string column, string defaultValue) => DataAccess.GetStringFieldValue(row, column, defaultValue);

        public static string GetStringFieldValue(this DataRowView row, string column) => DataAccess.GetStringFieldValue(row, column);

        public static int GetInt32FieldValue(this DataRow row, string column, int defaultValue) => DataAccess.GetInt32FieldValue(row, column, defaultValue);

        public static int GetInt32FieldValue(this DataRow row, string column) => DataAccess.GetInt32FieldValue(row, column);

        public static int GetInt32FieldValue(this DataRowView row, string column, int defaultValue) => DataAccess.GetInt32FieldValue(row, column, defaultValue);

        public static int GetInt32FieldValue(this DataRowView row, string column) => DataAccess.GetInt32FieldValue(row, column);

        /// <summary>
        /// Because this extends object, it is offered on every expression of any type wherever this
        /// namespace is imported. Calls on a DataRow with an int argument resolve to the row
        /// overloads above.
        /// </summary>
        public static int GetInt32FieldValue(this object value, int defaultValue) => DataAccess.GetInt32FieldValue(value, defaultValue);

        public static DateTime GetDateTimeFieldValue(this DataRow row, string column, DateTime defaultValue) => DataAccess.GetDateTimeFieldValue(row, column, defaultValue);

        public static DateTime? GetNullableDateTimeFieldValue(this DataRow row, string column) => DataAccess.GetNullableDateTimeFieldValue(row, column);
    }
}
