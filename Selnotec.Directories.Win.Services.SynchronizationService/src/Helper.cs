using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Data;
using System.IO;
using System.Text;
using System.Globalization;

namespace Selnotec.Directories.Win.Services.SynchronizationService
{
    public static class Helper
    {
        /// <summary>
        /// Gets the exception details as an XML format.
        /// </summary>
        /// <param name="callerId">The explicit id of the item where the exception occurred.</param>
        /// <param name="e">Catched exception.</param>
        /// <returns></returns>
        public static string GetXmlErrorDescription(string callerId, Exception e)
        {
            string innerEx = null;
            innerEx = string.Empty;
            if (e.InnerException != null)
            {
                // Recursion builds one nested <exception> element per inner exception, and each
                // level's callerId gains the ".InnerException" suffix, so the innermost of three
                // levels is tagged "id.InnerException.InnerException".
                innerEx = GetXmlErrorDescription(callerId + ".InnerException", e.InnerException);
            }
            // Only the stack trace is wrapped in CDATA; source and message are XML-escaped.
            // The type shown is that of the base exception, not of e itself.
            return string.Format("<exception callerId=\"{5}\">" +
                "<source>{0}</source>" + "<message>{1}</message>" + "<type>{2}</type>" + "<stackTrace>" + "<![CDATA[{3}]]>" + "</stackTrace>" + "<innerException>{4}</innerException>" + "</exception>",
                System.Security.SecurityElement.Escape(e.Source), System.Security.SecurityElement.Escape(e.Message), e.GetBaseException().GetType().ToString(), e.StackTrace, innerEx, callerId);
        }

        /// <summary>
        /// Returns the directory where are located all stock application ressources like
        /// log files, temporary files, ...
        /// </summary>
        /// <param name="webConfigPath">The web config absolute path file.</param>
        /// <param name="applicationDataPath">A string value representing the application datapath (if any).</param>
        /// <returns>Directory main application datapath.</returns>
        public static string GetApplicationDataPath(string webConfigPath, string applicationDataPath)
        {
            // The path is lower-cased before the replace, so "Web.Config" still matches, but the
            // returned directory is lower-case. For example, "E:/Site/Web.config" becomes
            // "e:\site\App_Data".
            return string.IsNullOrEmpty(applicationDataPath) ? webConfigPath.ToLower().Replace("web.config", "").Replace("/", "\\") + "App_Data" : applicationDataPath;
        }

        /// <summary>
        /// These are the flow names already written by DEBUGONCE. The list is shared by all callers
        /// and is unsynchronized.
        /// </summary>
        static ArrayList flowPassed;

        /// <summary>
        /// Reset Debug file
        /// </summary>
        public static void DEBUG()
        {
            // Resetting the file also clears the remembered flows, so each DEBUGONCE name can be
            // written once more after a reset.
            flowPassed = new ArrayList();
            // Passing false as the append flag truncates the file. The C:\temp directory must
            // already exist, or the constructor throws.
            StreamWriter objSW = new StreamWriter(@"C:\temp\Debugfile_DirSyncService.txt", false, System.Text.Encoding.UTF8);
            objSW.WriteLine("DebugFile reseted on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
            objSW.Flush();
            objSW.Close();
        }

        /// <summary>
        /// Writes flowName to the debug file only the first time that name is seen since the last
        /// reset. Later calls with the same name do nothing.
        /// </summary>
        public static void DEBUGONCE(string flowName)
        {
            // The list is created lazily, so DEBUGONCE also works when DEBUG() was never called.
            if (flowPassed == null)
            {
                flowPassed = new ArrayList();
            }

            if (!flowPassed.Contains(flowName))
            {
                flowPassed.Add(flowName);                
                DEBUG(flowName);
            }
        }

        /// <summary>
        /// Debug a string
        /// </summary>
        /// <param name="strToWrite"></param>
        public static void DEBUG(string strToWrite)
        {
            StreamWriter sw;

            // Passing null has the same effect as the reset overload, except that the list of seen
            // flows is kept.
            if (strToWrite == null)
            {
                sw = new StreamWriter(@"C:\temp\Debugfile_DirSyncService.txt", false, System.Text.Encoding.UTF8);
                sw.WriteLine("DebugFile reseted on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));

            }
            else
            {
                sw = new StreamWriter(@"C:\temp\Debugfile_DirSyncService.txt", true, System.Text.Encoding.UTF8);
                sw.WriteLine(strToWrite);
            }
            
            sw.Flush();
            sw.Close();
            sw = null; 
        }

        /// <summary>
        /// Debug an hashtable
        /// </summary>
        /// <param name="hashtable"></param>
        public static void DEBUG(Hashtable hashtable)
        {
            foreach (object key in hashtable.Keys)
            {
                // A null value in the table throws NullReferenceException. Each pair opens and
                // closes the file separately.
                DEBUG("Key:" + key.ToString() + " Value:" + hashtable[key].ToString());
            }
        }

        /// <summary>
        /// Debug an Regex
        /// </summary>
        /// <param name="oRegExp"></param>
        public static void DEBUG(Regex oRegExp, string expression)
        {
            StreamWriter sw = new StreamWriter(@"C:\temp\Debugfile_DirSyncService.txt", true, System.Text.Encoding.UTF8);
            sw.WriteLine("");
            sw.WriteLine("Pattern : " + oRegExp.ToString());
            MatchCollection matches = oRegExp.Matches(expression);
            sw.WriteLine("Match count : " + matches.Count);
            int matchCount = 0;
            foreach (Match match in matches)
            {
                sw.WriteLine("  Match[" + matchCount++.ToString() + "] Value : " + match.Value);
                sw.WriteLine("  Group count : " + match.Groups.Count);
                int groupCount = 0;
                // Group[0] is always the whole match, so the group count is one more than the
                // number of capture groups in the pattern.
                foreach (Group group in match.Groups)
                {
                    sw.WriteLine("    Group[" + groupCount++.ToString() + "] value : " + group.Value);
                }
            }
            sw.WriteLine("");
            sw.Flush();
            sw.Close();
            sw = null; 
        }

        /// <summary>
        /// Debug a Match
        /// </summary>
        /// <param name="match"></param>
        public static void DEBUG(Match match)
        {
            StreamWriter sw = new StreamWriter(@"C:\temp\Debugfile_DirSyncService.txt", true, System.Text.Encoding.UTF8);
            sw.WriteLine("");
            sw.WriteLine("  Match Value : " + match.Value);
            sw.WriteLine("  Group count : " + match.Groups.Count);
            int groupCount = 0;
            foreach (Group group in match.Groups)
            {
                sw.WriteLine("    Group[" + groupCount++.ToString() + "] value : " + group.Value);
            }
            sw.WriteLine("");
            sw.Flush();
            sw.Close();
            sw = null; 
        }

        /// <summary>
        /// Debug a dataSet into a HTML File
        /// </summary>
        /// <param name="dataSet"></param>
        public static void DEBUG(DataSet dataSet)
        {
            DEBUG(dataSet, false);
        }

        /// <summary>
        /// Debug a dataSet into a HTML File
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="append">true to append data to the file; false to overwrite the file. If the specified file does not exist, this parameter has no effect, and the constructor creates a new file.</param>
        public static void DEBUG(DataSet dataSet, bool append)
        {

            // This writes to a separate .htm file. In append mode no <html> header is written, and
            // no mode ever closes the body or html tags.
            StreamWriter sw = new StreamWriter(@"C:\temp\DebugDataSet_DirSyncService.htm", append, System.Text.Encoding.UTF8);
            if (append)
                sw.WriteLine("<br><br>DebugDataSet append on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");
            else
                sw.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/HTML; charset=utf-8\" /></head><body>DebugDataSet created on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");

            foreach (DataTable dataTable in dataSet.Tables)
            {
                sw.WriteLine("<br>Table:" + dataTable.TableName + " RecordCount:" + dataTable.Rows.Count.ToString() + " <br><table border=1><tr>");
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    sw.WriteLine("<td>" + dataColumn.ColumnName + "</td>");
                }
                sw.WriteLine("</tr>");
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    sw.WriteLine("<tr>");
                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        // Cell values are written without HTML encoding. A DBNull value prints as
                        // an empty cell.
                        sw.WriteLine("<td>" + dataRow[i].ToString() + "</td>");
                    }
                    sw.WriteLine("</tr>");
                }
                sw.WriteLine("</table>");
            }
            sw.Flush();
            sw.Close();
            sw = null;
        }
    }
}
