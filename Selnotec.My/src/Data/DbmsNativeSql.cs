using System;
using System.Globalization;

namespace Selnotec.My.Data
{
    /// <summary>
    /// The SQL text that differs from one database management system to another.
    /// </summary>
    public class DbmsNativeSql
    {
        private readonly Dbms dbms;

        public DbmsNativeSql(Dbms dbms)
        {
            this.dbms = dbms;
        }

        #region Properties
        /// <summary>
        /// The string concatenation operator.
        /// </summary>
        public string Concatenate
        {
            get
            {
                switch (this.dbms)
                {
                    case Dbms.Oracle:
                        return "||";
                    case Dbms.MsAccess:
                        return "&";
                    default:
                        return "+";
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Quotes a name that is also a reserved word (ID, DEFAULT...), e.g. [ID].
        /// </summary>
        public string EncloseReservedKeyword(string keyword)
        {
            return this.dbms == Dbms.Oracle ? "\"" + keyword + "\"" : "[" + keyword + "]";
        }

        /// <summary>
        /// A date and time literal; the value is written as given, with no time zone conversion.
        /// </summary>
        public string FormatDateTime(DateTime value)
        {
            switch (this.dbms)
            {
                case Dbms.Oracle:
                    return "TO_DATE('" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS')";
                case Dbms.MsAccess:
                    return "#" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                default:
                    return "'" + value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
        }

        /// <summary>
        /// A date and time literal for the database of the given provider.
        /// </summary>
        public static string FormatDateTime(string providerName, DateTime value)
        {
            return new DbmsNativeSql(DataAccess.GetDbms(providerName)).FormatDateTime(value);
        }
        #endregion
    }
}
