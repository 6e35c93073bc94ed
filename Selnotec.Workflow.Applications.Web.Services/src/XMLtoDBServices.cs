using System;
using System.Collections;
using System.Xml;
using DalviVio.My.Data;
using Selnotec.My.Collections;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Globalization;
using System.Web;
using System.Web.Services;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase
{
    [WebService(Namespace = "http://services.example/")]
    public class XmlToDatabaseService: System.Web.Services.WebService
    {
        public XmlToDatabaseService()
        {
        }

        #region Error handling helpers

        /// <summary>
        /// Disposes the context without writing to the log.
        /// </summary>
        private void Error(ContextParameters ctxt) {
            this.Error(ctxt, null);
        }

        /// <summary>
        /// Write log and if a ctxt is specified, it will be dispose
        /// </summary>
        /// <param name="ctxt"></param>
        /// <param name="e"></param>
        private void Error(ContextParameters ctxt, Exception e) {
            // Only written when trace mode is on, because WriteLog does nothing otherwise.
            if (e != null) {
                ServiceController.WriteLog(e.Message + "\r\n" + e.StackTrace);
            }
            // The context is disposed here, so once an Error call has run, callers must not use
            // ctxt again.
            if (ctxt != null) {
                ctxt.Dispose();
            }
        }
        #endregion

        #region Transaction handling helpers

        /// <summary>
        /// Commit transactions
        /// </summary>
        private void CommitTransactions(KeyedList params_serviceManagers) {
            // Each manager commits on its own, so if one commit throws, the managers already
            // committed stay committed and the rest are left open.
            foreach (ServiceManager datamanager in params_serviceManagers.Values) {
                datamanager.Commit();
            }
        }

        /// <summary>
        /// Rollback transactions
        /// </summary>
        private void RollBackTransactions(KeyedList params_serviceManagers) {
            // Managers without an active transaction are skipped inside RollBack, so calling this
            // after a partial commit is allowed.
            foreach (ServiceManager datamanager in params_serviceManagers.Values) {
                datamanager.RollBack();
            }
        }
        #endregion

        #region Format helpers

        /// <summary>
        /// Parse a numeric string
        /// </summary>
        /// <param name="string2parse">String to convert</param>
        /// <param name="formatProvider">Format provider</param>
        /// <param name="ctxt">
        /// ContextParameters to dispose if error raised
        /// </param>
        /// <returns>Numeric value as string</returns>
        private string ParseStringNumeric(
            string string2parse, IFormatProvider formatProvider, ContextParameters ctxt
        ) {
            double num;
            double ret;
            try {
                // With no provider, a comma is taken as the decimal mark: "3,5" becomes 3.5 and is
                // returned as "3.5". Parsing uses the invariant culture, so the dot is always the
                // decimal mark.
                if (formatProvider == null) {
                    num = Double.Parse(string2parse.Replace(',', '.'), CultureInfo.InvariantCulture);
                    ret = num;
                    // The invariant culture makes the result always use "." as the decimal mark,
                    // whatever the server culture.
                    return ret.ToString(CultureInfo.InvariantCulture);
                } else {
                    num = Double.Parse(string2parse, formatProvider);
                    ret = num;
                    return ret.ToString(CultureInfo.InvariantCulture);
                }
            } catch (Exception e) {
                // The context is disposed before the exception is thrown, so callers must not use
                // it afterwards.
                this.Error(ctxt, e);
                throw new Exception(String.Format(ResourceStrings.NumericParseError, string2parse));
            }
        }

        /// <summary>
        /// Parse a datetime string and format it to ISO 8601 (yyyyMMddHHmmss) 
        /// </summary>
        /// <param name="string2parse">String to convert</param>
        /// <param name="formatProvider">Format provider</param>
        /// <param name="ctxt">
        /// ContextParameters to dispose if error raised
        /// </param>
        /// <returns>Datetime value as string in ISO 8601</returns>
        private string ParseStringDatetimeISO(
            string string2parse, IFormatProvider formatProvider, ContextParameters ctxt
        ) {
            DateTime val;
            try {
                // Try to parse the string
                val = DateTime.Parse(
                    string2parse, formatProvider, DateTimeStyles.NoCurrentDateDefault
                );
            } catch (Exception e) {
                this.Error(ctxt, e);
                throw new Exception(String.Format(ResourceStrings.DateParseError, string2parse));
            }
            // Format date to ISO 8601
            return val.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Replace unauthorized values
        /// </summary>
        /// <param name="strFrom">String to convert</param>
        /// <param name="replaceBy"> Value to be replaced</param>
        private string ReplaceUnauthorizedValues(string strFrom, string replaceBy) {
            // The quoted forms are replaced first; if the bare value went first, the quotes and
            // colon around it would be left behind.
            strFrom = strFrom.Replace(":" + replaceBy + "'", "0");
            strFrom = strFrom.Replace("'" + replaceBy + "'", "0");
            strFrom = strFrom.Replace(replaceBy, "0");
            return strFrom;
        }

        /// <summary>
        /// This methode allows to find nodes in the document wich match the declared path
        /// </summary>
        private ArrayList GetXmlNodes(XmlDataDocument xmlDocument, string xpaths) {
            Array xpathtable;
            ArrayList matchingXmlNodes;
            XmlNodeList newXmlNodes;
            // Split the substituted xpath wich contains coma separated xpath
            xpathtable = xpaths.Split(',');
            matchingXmlNodes = new ArrayList();
            // For each substituted xpath
            foreach (string xpath in xpathtable) {
                try {
                    // search for nodes wich match the xpath
                    // (exception raised if xpath unauthorized included in substituted xpaths)
                    newXmlNodes = xmlDocument.SelectNodes(xpath.Trim());
                } catch (Exception) {
                    // don' t change the value of matchingXmlNodes 
                    newXmlNodes = null;
                }
                // if nodes were found, add them to the result
                if (newXmlNodes != null) {
                    foreach (XmlNode mXmlNode in newXmlNodes) {
                        // Matches are appended in expression order, and a node matched by two
                        // expressions appears twice.
                        matchingXmlNodes.Add(mXmlNode);
                    }
                }
            }
            return matchingXmlNodes;
        }

        /// <summary>
        ///	Replace fields wich are between simple { } in 'startString' by the context values.
        ///	Those fields are called pseudo process variable.
        /// </summary>
        /// <param name="startString">
        /// Contains full content. Fields to be replaced by datacontext
        /// values are between simple { }
        /// </param>
        /// <param name="ctxt">Process context</param>
        /// <returns>Return string with fields replaced by datacontext fields</returns>
        private string ReplaceFieldsWithDataContextfields(
            string startString, ContextParameters ctxt
        ) {
            string fieldName = "";
            string fieldPattern = "";
            string defaultPattern = "";

            // Analyse the start string and ectract "{" and "}".
            defaultPattern = @"(?:\{(?:((?:(([^}])))*))})";
            foreach (
                Match fieldMatchVar in
                Regex.Matches(startString, defaultPattern, RegexOptions.IgnoreCase)
            ) {
                fieldName = Convert.ToString(fieldMatchVar.Groups[1]).Trim();
                fieldPattern = Convert.ToString(fieldMatchVar.Groups[0]);
                if (ctxt.Contains(fieldName)) {
                    if (ctxt[fieldName].Type == typeof(string)) {
                        // Single quotes are doubled so the value can sit inside a SQL string
                        // literal.
                        startString = startString.Replace(
                            fieldPattern,
                            Convert.ToString(ctxt[fieldName].Value).Replace("'", "''")
                        );
                    } else if (ctxt[fieldName].Type == typeof(double)) {
                        // The double is written with the invariant culture, so the decimal mark is
                        // always a dot.
                        startString = startString.Replace(
                            fieldPattern,((double) ctxt[fieldName].Value).ToString(CultureInfo.InvariantCulture)
                        );
                    } else if (ctxt[fieldName].Type == typeof(DateTime)) {
                        startString = startString.Replace(
                            fieldPattern,((DateTime) ctxt[fieldName].Value).ToString("yyyyMMddHHmmss")
                        );
                    } else {
                        // Any other type becomes "0", with the same quote handling as
                        // ReplaceUnauthorizedValues.
                        startString = startString.Replace(":" + fieldPattern + "'", "0");
                        startString = startString.Replace("'" + fieldPattern + "'", "0");
                        startString = startString.Replace(fieldPattern, "0");
                    }
                } else {
                    // Any placeholder missing from the context aborts the whole substitution.
                    throw new Exception(
                        String.Format(ResourceStrings.MissingPlaceholderError , fieldName)
                    );
                }
            }
            return startString;
        }

        #endregion
    }

    /// <summary>
    ///  Wraps the database access used to insert parameters into a database
    /// </summary>
    public class ServiceManager
    {
        internal Selnotec.My.Data.DataAccess DataAccess = null;

        /// <summary>
        /// Construct a service manager object
        /// </summary>
        /// <param name="providerName">DB Provider</param>
        /// <param name="connectionString">DB connection string</param>
        public ServiceManager(string providerName, string connectionString)
        {
            // Data access object
            this.DataAccess = new Selnotec.My.Data.DataAccess(providerName, connectionString);
            // Opening and closing a connection right away makes a bad provider or connection
            // string fail in the constructor instead of at first use.
            DbConnection connection = this.DataAccess.CreateConnection();
            connection.Open();
            connection.Close();
        }

        /// <summary>
        /// Commit action if a transaction has been started
        /// </summary>
        public void Commit()
        {
            // With no active transaction the call does nothing, so calling it more than once is
            // harmless.
            if (this.DataAccess.IsActiveTransaction)
            {
                this.DataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Execute the specified Sql Query
        /// </summary>
        /// <param name="sqlQuery">Sql query to execute</param>
        public void ExecuteSqlQuery(string sqlQuery)
        {
            // Runs the SQL text exactly as given; placeholder values reach it only through
            // ReplaceFieldsWithDataContextfields.
            this.DataAccess.ExecuteNonQueryDirect(sqlQuery);
        }

        /// <summary>
        /// Execute the specified Sql Proc
        /// </summary>
        /// <param name="sqlQuery">Sql query to execute</param>
        public void ExecuteSqlProc(string sqlQuery)
        {
            this.DataAccess.ExecuteStoredProcedureDirect(sqlQuery);
        }

        /// <summary>
        /// Rollback action if a transaction has been started
        /// </summary>
        public void RollBack()
        {
            if (this.DataAccess.IsActiveTransaction)
            {
                this.DataAccess.RollbackTransaction();
            }
        }

        /// <summary>
        /// Start a transaction
        /// </summary>
        public void StartTransaction()
        {
            // Commit and RollBack act only after this call has started a transaction.
            this.DataAccess.BeginTransaction();
        }
    }
}
