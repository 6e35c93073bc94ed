/*
 * Writes diagnostic lines and DataSet dumps to files, renders report page fragments and hidden
 * fields through a PageController, reshapes DataSet tables, formats values, and turns posted
 * filter lists into a DataSet of filter rows, raw parameters and where fragments.
 * RenderReportParameters reads back the ea(1173) table that BuildParameterDataSet builds, so both
 * rely on the same table and column names and the same type-and-name field key. The only shared
 * state is the static LoggedMessages list, which StartLog resets and LogMessage consults. Some
 * DataSet helpers replace a table with a rebuilt copy, or leave a RowFilter on a DefaultView that
 * later view-based helpers then see.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

using Selnotec.Web.UI;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Reports;

namespace Selnotec.Workflow.Web.UI.Reports
{
    /// <summary>
    /// Every member is static except the empty public constructor, so instances carry no data.
    /// LoggedMessages, being static, is one list for the whole application domain rather than one
    /// per request or per page.
    /// </summary>
    internal class ReportLogger
    {
        /// <summary>
        /// Holds the distinct messages that LogMessage has already written. It is null until
        /// StartLog or the first LogMessage call creates it. StartLog swaps in an empty list, which
        /// lets earlier messages be written again into the restarted file.
        /// </summary>
        internal static ArrayList LoggedMessages;
        public ReportLogger ()
    	{
    	}

        /// <summary>
        /// Runs once per application domain, before the first static member is used or the first
        /// instance is made, and makes four calls in a fixed order. Nothing else in this class
        /// calls them.
        /// </summary>
        static ReportLogger()
        {
            ModuleInitializers.SettingsLoader.ee();
            ModuleInitializers.ConfigLoader.ed();
            ModuleInitializers.ProviderLoader.ec();
            ModuleInitializers.ResourceLoader.eb();
        }

        ///<summary>
        /// creates the report log.
        ///</summary>
        ///<returns>Nothing</returns>
        public static void StartLog()
        {
            // The list is reset before the file is rewritten, so messages logged before this call
            // pass LogMessage's duplicate check again and reach the new file.
            LoggedMessages = new ArrayList();
            // Passing false for append truncates or creates the file, so earlier lines are
            // discarded. The single line written is the ResourceStrings.ea(1053) prefix followed
            // by the local time in the current culture's format.
            StreamWriter writer = new StreamWriter(ResourceStrings.ea(1052), false, Encoding.UTF8);
            writer.WriteLine((ResourceStrings.ea(1053) + DateTime.Now.ToString(CultureInfo.CurrentCulture)));
            writer.Flush();
            writer.Close();
        }

        ///<summary>
        /// adds a new message to the report log and writes it.
        ///</summary>
        ///<param name="message">message to add to the log.</param>
        ///<returns>Nothing</returns>
        public static void LogMessage(string message)
        {
            // Creating the list on demand lets LogMessage work without a prior StartLog. In that
            // case the file is only appended to and keeps whatever it already held.
            if (LoggedMessages == null)
            {
                LoggedMessages = new ArrayList();
            }

            // ArrayList.Contains compares with Equals, so a given message text is written at most
            // once while the list lives, and repeats are dropped silently. A null message passes
            // the first time and reaches AppendLogLine, which treats null as a request to restart
            // the file.
            if (!LoggedMessages.Contains(message))
            {
                LoggedMessages.Add(message);
                AppendLogLine(message);
            }
        }

        ///<summary>
        /// writes a message to the report log.
        ///</summary>
        ///<param name="message">message to add to the log.</param>
        ///<returns>Nothing</returns>
        public static void AppendLogLine(string message)
        {
            StreamWriter writer = null;

            // A null message reproduces StartLog's file write (truncate, then the header line) but
            // leaves LoggedMessages as it is. Texts already in the list therefore stay suppressed
            // in the new file.
            if ((message == null))
            {
                writer = new StreamWriter(ResourceStrings.ea(1052), false, Encoding.UTF8);
                writer.WriteLine((ResourceStrings.ea(1053) + DateTime.Now.ToString(CultureInfo.CurrentCulture)));
            }
            else
            {
                // Other messages are appended as one line: the local time formatted with the
                // ResourceStrings.ea(1054) pattern, then ResourceStrings.ea(681), then the text.
                // Opening and closing the file per call puts each line in the file before the call
                // returns.
                writer = new StreamWriter(ResourceStrings.ea(1052), true, Encoding.UTF8);
                writer.WriteLine((DateTime.Now.ToString(ResourceStrings.ea(1054)) + (ResourceStrings.ea(681) + message)));
            }
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// writes an hashtable to the report log.
        ///</summary>
        ///<param name="hashtable">hashtable to write</param>
        ///<returns>Nothing</returns>
        public static void LogHashtable(Hashtable hashtable)
        {
            // Each entry goes through its own AppendLogLine call, so every line gets its own
            // timestamp and file open. Lines follow the Hashtable's enumeration order, which does
            // not reflect insertion order. Key and value are rendered with ToString, so a null
            // value makes the call throw after the earlier entries are already written.
            foreach (object key in hashtable.Keys)
            {
                AppendLogLine((ResourceStrings.ea(1055) + (key.ToString() + (ResourceStrings.ea(1056) + hashtable[key].ToString()))));
            }
        }

        ///<summary>
        /// writes regular expression info to the report log.
        ///</summary>
        ///<param name="regex">regex to write</param>
        ///<param name="input">text to match</param>
        ///<returns>Nothing</returns>
        public static void LogRegexMatches(Regex regex, string input)
        {
            // Writes through its own appending StreamWriter instead of AppendLogLine, so these
            // lines carry no timestamp. The empty lines written before and after set the block
            // apart from neighbouring entries.
            StreamWriter writer = new StreamWriter(ResourceStrings.ea(1052), true, Encoding.UTF8);
            writer.WriteLine("");
            writer.WriteLine((ResourceStrings.ea(1057) + regex.ToString()));
            // MatchCollection evaluates lazily, so reading Count runs the regex over the whole
            // input before the loop starts.
            MatchCollection matches = regex.Matches(input);
            writer.WriteLine((ResourceStrings.ea(1058) + matches.Count));
            int matchIndex = 0;
            foreach (Match match in matches)
            {
                // matchIndex++ yields the value before incrementing, so matches are numbered from
                // 0, and groups are numbered the same way. For the pattern (\d)(\d) on the input
                // 12 34 there are two matches, and each reports three groups because group 0 is
                // the whole match.
                writer.WriteLine((ResourceStrings.ea(1059) + (matchIndex++.ToString() + (ResourceStrings.ea(1060) + match.Value))));
                writer.WriteLine((ResourceStrings.ea(1061) + match.Groups.Count));
                int groupIndex = 0;
                foreach (Group group in match.Groups)
                {
                    writer.WriteLine((ResourceStrings.ea(1062) + (groupIndex++.ToString() + (ResourceStrings.ea(1063) + group.Value))));
                }
            }
            writer.WriteLine("");
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// writes regex Match info to the report log.
        ///</summary>
        ///<param name="match">Match to write</param>
        ///<returns>Nothing</returns>
        public static void LogMatch(Match match)
        {
            // Produces the same per-match layout as LogRegexMatches, with the
            // ResourceStrings.ea(1064) prefix on the value line and no match number. Group 0, the
            // whole match, is listed first.
            StreamWriter writer = new StreamWriter(ResourceStrings.ea(1052), true, Encoding.UTF8);
            writer.WriteLine("");
            writer.WriteLine((ResourceStrings.ea(1064) + match.Value));
            writer.WriteLine((ResourceStrings.ea(1061) + match.Groups.Count));
            int groupIndex = 0;
            foreach (System.Text.RegularExpressions.Group group in match.Groups)
            {
                writer.WriteLine((ResourceStrings.ea(1062) + (groupIndex++.ToString() + (ResourceStrings.ea(1063) + group.Value))));
            }
            writer.WriteLine("");
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// writes a dataset to the report log.
        ///</summary>
        ///<param name="dataSet">dataset to write to the log.</param>
        ///<returns>Nothing</returns>
        public static void LogDataSet(DataSet dataSet)
        {
            // Passes false for append, so this overload restarts the data log file rather than
            // adding to it.
            LogDataSet(dataSet, false);
        }

        ///<summary>
        /// writes a dataset to the report log.
        ///</summary>
        ///<param name="dataSet">dataset to write to the log.</param>
        ///<param name="append">true to append to the log.</param>
        ///<returns>Nothing</returns>
        public static void LogDataSet(DataSet dataSet, bool append)
        {
            // The data dumps go to the file at ResourceStrings.ea(1065), apart from the message
            // log at ea(1052). The append flag decides both whether the file is truncated and
            // which of the two header prefixes is written.
            StreamWriter writer = new StreamWriter((ResourceStrings.ea(1065)), append, Encoding.UTF8);
            if (append)
            {
                writer.WriteLine((ResourceStrings.ea(1066) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            else
            {
                writer.WriteLine((ResourceStrings.ea(1068) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            // Each table is written as a header with its name and row count, one line per column
            // name, a closing line, then one block per row with one line per cell, and a final
            // ResourceStrings.ea(285) line. A table with two columns and three rows takes 1 + 2 +
            // 1 + 3 × 4 + 1 = 17 lines.
            foreach (DataTable table in dataSet.Tables)
            {
                writer.WriteLine((ResourceStrings.ea(1069) + (table.TableName + (ResourceStrings.ea(1070) + (table.Rows.Count + ResourceStrings.ea(1071))))));
                foreach (DataColumn column in table.Columns)
                {
                    writer.WriteLine((ResourceStrings.ea(1072) + (column.ColumnName + ResourceStrings.ea(238))));
                }
                writer.WriteLine(ResourceStrings.ea(239));
                foreach (DataRow row in table.Rows)
                {
                    writer.WriteLine(ResourceStrings.ea(1073));
                    for (int columnIndex = 0; (columnIndex < table.Columns.Count); columnIndex++)
                    {
                        // Cells are written by column position, in the same order as the
                        // column-name lines above. DBNull.ToString returns an empty string, so a
                        // null cell appears as the prefix and suffix with nothing between them.
                        writer.WriteLine((ResourceStrings.ea(1072) + (row[columnIndex].ToString() + ResourceStrings.ea(238))));
                    }
                    writer.WriteLine(ResourceStrings.ea(239));
                }
                writer.WriteLine(ResourceStrings.ea(285));
            }
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// writes a table to the report log.
        ///</summary>
        ///<param name="dataTable">datatable to write to the log.</param>
        ///<param name="append">true to append to the log.</param>
        ///<returns>Nothing</returns>
        public static void LogDataTable(DataTable dataTable, bool append)
        {
            // Writes the same layout that LogDataSet uses for one table, to the same file, with
            // its own pair of header prefixes for the append and truncate cases.
            StreamWriter writer = new StreamWriter((ResourceStrings.ea(1065)), append, Encoding.UTF8);
            if (append)
            {
                writer.WriteLine((ResourceStrings.ea(1074) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            else
            {
                writer.WriteLine((ResourceStrings.ea(1075) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            writer.WriteLine((ResourceStrings.ea(1069) + (dataTable.TableName + (ResourceStrings.ea(1070) + (dataTable.Rows.Count + ResourceStrings.ea(1071))))));
            foreach (DataColumn column in dataTable.Columns)
            {
                writer.WriteLine((ResourceStrings.ea(1072) + (column.ColumnName + ResourceStrings.ea(238))));
            }
            writer.WriteLine(ResourceStrings.ea(239));
            foreach (DataRow row in dataTable.Rows)
            {
                writer.WriteLine(ResourceStrings.ea(1073));
                for (int columnIndex = 0; (columnIndex < dataTable.Columns.Count); columnIndex++)
                {
                    writer.WriteLine((ResourceStrings.ea(1072) + (row[columnIndex].ToString() + ResourceStrings.ea(238))));
                }
                writer.WriteLine(ResourceStrings.ea(239));
            }
            writer.WriteLine(ResourceStrings.ea(285));
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// writes a row to the report log.
        ///</summary>
        ///<param name="row">datarow to write to the log.</param>
        ///<param name="append">true to append to the log.</param>
        ///<returns>Nothing</returns>
        public static void LogDataRow(DataRow row, bool append)
        {
            // Writes a single row in the table layout used above. Its header uses
            // ResourceStrings.ea(1078) in place of the row count, and the column names come from
            // row.Table.
            StreamWriter writer = new StreamWriter((ResourceStrings.ea(1065)), append, Encoding.UTF8);
            if (append)
            {
                writer.WriteLine((ResourceStrings.ea(1076) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            else
            {
                writer.WriteLine((ResourceStrings.ea(1077) + (DateTime.Now.ToString(CultureInfo.CurrentCulture) + ResourceStrings.ea(1067))));
            }
            writer.WriteLine((ResourceStrings.ea(1069) + (row.Table.TableName + ResourceStrings.ea(1078))));
            foreach (DataColumn column in row.Table.Columns)
            {
                writer.WriteLine((ResourceStrings.ea(1072) + (column.ColumnName + ResourceStrings.ea(238))));
            }
            writer.WriteLine(ResourceStrings.ea(239));
            writer.WriteLine(ResourceStrings.ea(1073));
            for (int columnIndex = 0; (columnIndex < row.Table.Columns.Count); columnIndex++)
            {
                writer.WriteLine((ResourceStrings.ea(1072) + (row[columnIndex].ToString() + ResourceStrings.ea(238))));
            }
            writer.WriteLine(ResourceStrings.ea(239));
            writer.WriteLine(ResourceStrings.ea(285));
            writer.Flush();
            writer.Close();
            writer = null;
        }

        ///<summary>
        /// renders the parameters controller in criteria exceeded page
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="reportMode">reports mode Preview or Download</param>
        ///<returns>nothing</returns>
        public static void RenderExportOptions(PageController viewer, string reportMode)
        {
            string label = null;

            // The label is fetched once, before any output, and is placed between the ea(1083) and
            // ea(230) fragments below.
            label = viewer.GetLabel(ResourceStrings.ea(901));

            viewer.Write(ResourceStrings.ea(1079));
            viewer.Write(ResourceStrings.ea(1080));
            viewer.Write(ResourceStrings.ea(140));
            viewer.Write(ResourceStrings.ea(1081), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1082), false);
            viewer.Write((ResourceStrings.ea(1083) + (label + ResourceStrings.ea(230))), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1084), false);
            // Each of the two options takes ResourceStrings.ea(1087) when reportMode equals its
            // mode string (ea(137) for the first, ea(845) for the second) and its own alternative
            // otherwise. reportMode is compared with string.Equals, so the match is
            // case-sensitive, and a null reportMode throws here after part of the markup has
            // already been written.
            string options = (ResourceStrings.ea(1085) + ((reportMode.Equals(ResourceStrings.ea(137)) ? ResourceStrings.ea(1087) : ResourceStrings.ea(1086)) + (ResourceStrings.ea(1088) + (viewer.GetLabel(ResourceStrings.ea(1089)) + (ResourceStrings.ea(1090) + ((reportMode.Equals(ResourceStrings.ea(845)) ? ResourceStrings.ea(1087) : ResourceStrings.ea(1091)) + (ResourceStrings.ea(1092) + (viewer.GetLabel(ResourceStrings.ea(1093)) + ResourceStrings.ea(1094)))))))));
            viewer.Write(options);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(239));
            viewer.Write(ResourceStrings.ea(285));
        }

        public static void RenderExportForm(PageController viewer, string reportMode, string title, string description)
        {
            // Writes two blocks: one showing the title and the description, and one holding the
            // option entries. reportMode is inserted into the first entry and also decides which
            // extra entries appear.
            viewer.Write(ResourceStrings.ea(1079));
            viewer.Write(ResourceStrings.ea(1095));
            viewer.Write(ResourceStrings.ea(140));
            viewer.Write((ResourceStrings.ea(1096) + (title + ResourceStrings.ea(153))));
            viewer.Write(ResourceStrings.ea(239));
            viewer.Write(ResourceStrings.ea(140));
            viewer.Write((ResourceStrings.ea(1097) + (description + ResourceStrings.ea(153))));
            viewer.Write(ResourceStrings.ea(239));
            viewer.Write(ResourceStrings.ea(285));

            viewer.Write(ResourceStrings.ea(1098));
            viewer.Write(ResourceStrings.ea(140));
            viewer.Write(ResourceStrings.ea(439), false);
            viewer.Write((ResourceStrings.ea(1099) + (reportMode + (ResourceStrings.ea(1100) + (viewer.GetLabel(ResourceStrings.ea(1101)) + ResourceStrings.ea(1102))))), false);
            viewer.Write((ResourceStrings.ea(1103) + (viewer.GetLabel(ResourceStrings.ea(1104)) + ResourceStrings.ea(1102))), false);
            // A third entry is written only when reportMode equals ResourceStrings.ea(845), and
            // viewer.ReportsExportFormat chooses which one. It is ea(1105) with label ea(1106)
            // when the format equals ea(988), and ea(1107) with label ea(1108) otherwise.
            if (reportMode.Equals(ResourceStrings.ea(845)))
            {
                if (viewer.ReportsExportFormat == ResourceStrings.ea(988))
                {
                    viewer.Write((ResourceStrings.ea(1105) + (viewer.GetLabel(ResourceStrings.ea(1106)) + ResourceStrings.ea(1102))), false);
                }
                else
                {
                    viewer.Write((ResourceStrings.ea(1107) + (viewer.GetLabel(ResourceStrings.ea(1108)) + ResourceStrings.ea(1102))), false);
                }
            }
            // This last entry is written for every mode, after the optional one.
            viewer.Write((ResourceStrings.ea(1109) + (viewer.GetLabel(ResourceStrings.ea(1110)) + ResourceStrings.ea(1102))), false);
            viewer.Write(ResourceStrings.ea(153));
            viewer.Write(ResourceStrings.ea(239));
            viewer.Write(ResourceStrings.ea(285));

            // The same mode test is repeated after the closing fragments, so ea(1111) is written
            // outside the option block.
            if (reportMode.Equals(ResourceStrings.ea(845)))
            {
                viewer.Write(ResourceStrings.ea(1111));
            }
        }

        public static void RenderPostForm(PageController viewer, string actionUrl, string formName, string target, Hashtable extraFields, string script, Hashtable excludedFields, Hashtable defaultFields)
        {
            Hashtable registeredFields = null;
            IDictionaryEnumerator enumerator = null;

            // Records which posted keys were turned into hidden fields, so that defaultFields can
            // skip them below.
            registeredFields = new Hashtable();

            // Opens the form with formName, then viewer.ScriptPath, then target. Between the
            // script path and target go the prefix ea(1115) and the HTML-encoded server variable
            // ea(1114), whenever that variable is not the empty string. If Get returns null
            // instead of an empty string, the comparison is still true and the prefix is written
            // with nothing after it.
            viewer.Write((ResourceStrings.ea(1112) + formName + ResourceStrings.ea(1113) + viewer.ScriptPath + ((viewer.Request.ServerVariables.Get(ResourceStrings.ea(1114)) != string.Empty) ? (ResourceStrings.ea(1115) + viewer.Server.HtmlEncode(viewer.Request.ServerVariables.Get(ResourceStrings.ea(1114)))) : string.Empty) + ResourceStrings.ea(1116) + target + ResourceStrings.ea(170)), false);
            bool include;
            // Every posted field not named in excludedFields is replayed as a hidden field.
            // Request.Form.Get joins repeated values for one key with commas, so a multi-valued
            // field comes back as a single comma-separated value. excludedFields is a Hashtable,
            // so its key lookup is case-sensitive, while the request's form keys are not.
            foreach (string key in viewer.Request.Form.Keys)
            {
                include = true;
                if (excludedFields != null)
                {
                    include = !(excludedFields.ContainsKey(key));
                }
                if (include)
                {
                    viewer.RegisterHiddenField(key, viewer.Request.Form.Get(key));
                    registeredFields.Add(key, viewer.Request.Form.Get(key));
                }
            }
            // Defaults fill in only the keys the posted form did not supply, so a posted value
            // wins. With defaults {page: 1} and a posted page=3, only page=3 is registered.
            if (defaultFields != null)
            {
                enumerator = defaultFields.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (!registeredFields.ContainsKey(enumerator.Key))
                    {
                        viewer.RegisterHiddenField(enumerator.Key, enumerator.Value);
                    }
                }
            }
            // Extra fields are registered after both the posted and the default fields, without
            // checking either set of keys.
            if (extraFields != null)
            {
                enumerator = extraFields.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    viewer.RegisterHiddenField(enumerator.Key, enumerator.Value);
                }
            }

            viewer.Write(ResourceStrings.ea(290));
            viewer.Write(ResourceStrings.ea(343));
            // The action URL gets ResourceStrings.ea(1119) appended unless it already contains
            // ea(1118). The caller's script is then written unchanged, between this fragment and
            // the one that names the form again.
            viewer.Write(ResourceStrings.ea(1117) + actionUrl + ((actionUrl.Contains(ResourceStrings.ea(1118)) ? string.Empty : ResourceStrings.ea(1119))) + ResourceStrings.ea(1120));
            viewer.Write(script);
            viewer.Write(ResourceStrings.ea(1121) + formName + ResourceStrings.ea(1122));
            viewer.Write(ResourceStrings.ea(61));
            viewer.Write(ResourceStrings.ea(133));
        }

        ///<summary>
        /// builds an URL carrying the Http request parameters of the current form and query string.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="newActionUrl">new form's URL</param>
        ///<returns>formated list of parameters</returns>
        public static string BuildReportUrl(PageController viewer, string newActionUrl)
        {
            // The URL is ScriptPath, ea(1123) and newActionUrl, followed by one key/value pair per
            // non-empty posted form value and then per non-empty query-string value. Keys are
            // appended as they are and values go through Server.UrlEncode. A form field a with
            // value x y and a query field c with value 1 therefore add a, x+y, then c, 1, each
            // pair joined with ea(1124) and ea(1125).
            System.Text.StringBuilder builder = new StringBuilder();

            builder.Append(viewer.ScriptPath);
            builder.Append(ResourceStrings.ea(1123));
            builder.Append(newActionUrl);

            foreach (string key in viewer.Request.Form.AllKeys)
            {
                // The key equal to ResourceStrings.ea(144), compared ignoring case, is left out,
                // as are empty values. A key present in both the form and the query string is
                // appended twice, once from each. The & operator evaluates both sides, so Get runs
                // even for the excluded key, but the outcome matches &&.
                if (!(key.Equals(ResourceStrings.ea(144), StringComparison.OrdinalIgnoreCase)) & !string.IsNullOrEmpty(viewer.Request.Form.Get(key)))
                {
                    builder.Append(ResourceStrings.ea(1124));
                    builder.Append(key);
                    builder.Append(ResourceStrings.ea(1125));
                    builder.Append(viewer.Server.UrlEncode(viewer.Request.Form.Get(key)));
                }
            }

            foreach (string key in viewer.Request.QueryString.AllKeys)
            {
                // Applies the same rule as the form loop, after it, so form values come before
                // query values in the URL.
                if (!(key.Equals(ResourceStrings.ea(144), StringComparison.OrdinalIgnoreCase)) & !string.IsNullOrEmpty(viewer.Request.QueryString.Get(key)))
                {
                    builder.Append(ResourceStrings.ea(1124));
                    builder.Append(key);
                    builder.Append(ResourceStrings.ea(1125));
                    builder.Append(viewer.Server.UrlEncode(viewer.Request.QueryString.Get(key)));
                }
            }

            return builder.ToString();
        }

        public static string SerializeDataSetXml(DataSet dataSet)
        {
            TextWriter writer = null;

            StringBuilder builder = new StringBuilder();
            writer = new StringWriter(builder);
            // WriteSchema puts the column definitions ahead of the data, so the XML can be read
            // back into a DataSet with its column types. The StringWriter writes into builder, so
            // the builder's text is the finished document once WriteXml returns.
            dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);

            return builder.ToString();
        }

        public static void RenderDataSetHiddenField(PageController viewer, string fieldName, DataSet dataSet)
        {
            // Writes the visible part around fieldName and an image under viewer.ImagesFolderPath.
            // It then registers three hidden fields derived from fieldName: ea(1130) carries the
            // DataSet XML with schema, while ea(1131) and ea(1132) start empty. The last fragment
            // refers to fieldName three times, so a single fieldName ties the fragments and the
            // fields together.
            viewer.Write((ResourceStrings.ea(479) + (fieldName + ResourceStrings.ea(1126))));
            viewer.Write(ResourceStrings.ea(1127));
            viewer.Write(ResourceStrings.ea(140));
            viewer.Write(ResourceStrings.ea(141), false);
            viewer.Write((ResourceStrings.ea(1128) + (viewer.ImagesFolderPath + ResourceStrings.ea(1129))), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(239));
            viewer.Write(ResourceStrings.ea(285));

            viewer.Write(ResourceStrings.ea(507));
            viewer.RegisterHiddenField((fieldName + ResourceStrings.ea(1130)), SerializeDataSetXml(dataSet));
            viewer.RegisterHiddenField((fieldName + ResourceStrings.ea(1131)), "");
            viewer.RegisterHiddenField((fieldName + ResourceStrings.ea(1132)), "");
            viewer.Write((ResourceStrings.ea(1133) + (fieldName + (ResourceStrings.ea(1134) + (fieldName + (ResourceStrings.ea(1135) + (fieldName + ResourceStrings.ea(1136))))))), false);
        }

        ///<summary>
        /// renders the form posted to the reports chart service
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<returns>nothing</returns>
        public static void RenderChartServiceScripts(PageController viewer)
        {
            // Writes the fragment holding viewer.ReportsChartServiceUrl, registers six hidden
            // fields with empty values, and closes with ea(290). One of the fields is named
            // ResourceStrings.ea(845), the same string RenderExportForm compares reportMode with.
            viewer.Write((ResourceStrings.ea(1137) + viewer.ReportsChartServiceUrl + ResourceStrings.ea(395)));
            viewer.RegisterHiddenField(ResourceStrings.ea(1138), "");
            viewer.RegisterHiddenField(ResourceStrings.ea(845), "");
            viewer.RegisterHiddenField(ResourceStrings.ea(1139), "");
            viewer.RegisterHiddenField(ResourceStrings.ea(1140), "");
            viewer.RegisterHiddenField(ResourceStrings.ea(1141), "");
            viewer.RegisterHiddenField(ResourceStrings.ea(1142), "");
            viewer.Write(ResourceStrings.ea(290));
        }

        ///<summary>
        ///Trim excess rows from the specified dataTable from the specified dataSet.
        ///</summary>
        ///<param name="dataSet">The specified DataSet.</param>
        ///<param name="tableName">A string corresponding to the name of the specified DataTable.</param>
        ///<param name="maxRecords">An integer corresponding to the maximum allowed records.</param>
        public static void KeepTopRows(DataSet dataSet, string tableName, int maxRecords)
        {
            DataTable sourceTable = null;
            DataTable resultTable = null;

            // A limit below 1 leaves the DataSet untouched, so 0 and negative values mean no
            // trimming.
            if (maxRecords < 1)
            {
                return;
            }
            // Copying through DefaultView applies the view's current RowFilter and Sort first, so
            // the rows kept are the first ones in view order, not in storage order.
            sourceTable = dataSet.Tables[tableName].DefaultView.ToTable();
            // Clone copies the columns and constraints without rows. The name is set again so the
            // replacement can be found under tableName.
            resultTable = sourceTable.Clone();
            resultTable.TableName = tableName;
            // The limit is capped at the row count. With 5 rows and maxRecords 10, all 5 rows are
            // copied and the table is still rebuilt.
            if (maxRecords > sourceTable.Rows.Count)
            {
                maxRecords = sourceTable.Rows.Count;
            }
            for (int rowIndex = 0; (rowIndex < maxRecords); rowIndex++)
            {
                resultTable.Rows.Add(sourceTable.Rows[rowIndex].ItemArray);
            }
            // The old DataTable object is removed and the copy is added at the end of Tables.
            // References held to the old object no longer reach the DataSet's table, and the
            // table's index can change.
            dataSet.Tables.Remove(tableName);
            dataSet.Tables.Add(resultTable);
        }

        public static void SortTable(DataSet dataSet, string tableName, string sortColumns, string sortDirection)
        {
            DataTable resultTable = null;

            // An empty name picks the first table. This method and KeepTopRows both re-add their
            // table at the end, which can change which table is first.
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = dataSet.Tables[0].TableName;
            }
            // An empty direction defaults to ResourceStrings.ea(401). An empty column list
            // defaults to the first column's name wrapped in ea(1143) and ea(1144).
            if (string.IsNullOrEmpty(sortDirection))
            {
                sortDirection = ResourceStrings.ea(401);
            }
            if (string.IsNullOrEmpty(sortColumns))
            {
                sortColumns = (ResourceStrings.ea(1143) + (dataSet.Tables[tableName].Columns[0].ColumnName + ResourceStrings.ea(1144)));
            }
            // When the columns text contains ea(36), it is split on commas and the direction is
            // placed after each column. For columns A,B and direction D the sort string is A,
            // ea(391), D, ea(789), B, ea(391), D. Otherwise the whole text gets the direction
            // once, at the end.
            if (sortColumns.Contains(ResourceStrings.ea(36)))
            {
                dataSet.Tables[tableName].DefaultView.Sort = (String.Join((ResourceStrings.ea(391) + (sortDirection + ResourceStrings.ea(789))), sortColumns.Split(',')) + (ResourceStrings.ea(391) + sortDirection));
            }
            else
            {
                dataSet.Tables[tableName].DefaultView.Sort = (sortColumns + (ResourceStrings.ea(391) + sortDirection));
            }
            // ToTable materialises the sorted view, and copying its rows into a clone stores them
            // physically in sorted order. The replacement table starts with a fresh DefaultView
            // that has no Sort set.
            DataTable sortedTable = dataSet.Tables[tableName].DefaultView.ToTable();
            resultTable = sortedTable.Clone();
            resultTable.TableName = tableName;
            foreach (DataRow row in sortedTable.Rows)
            {
                resultTable.Rows.Add(row.ItemArray);
            }
            // As in KeepTopRows, the table object is replaced and moved to the end of Tables.
            dataSet.Tables.Remove(tableName);
            dataSet.Tables.Add(resultTable);
        }

        ///<summary>
        /// renders filtering options.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="dataSet">DataSet holding the report filtering fields</param>
        ///<returns>nothing</returns>
        public static void RenderReportParameters(PageController viewer, DataSet dataSet)
        {
            string fieldType = "";
            string dbFieldName = "";
            string fieldName = "";
            string fieldKey = "";
            string filterType = "";
            string newValue = "";
            string operatorValue = null;
            string value = null;
            string fromDate = "";
            string toDate = "";
            string optionKey = "";
            int filterIndex = 0;
            KeyedList filterTypes = null;
            KeyedList operators = null;
            KeyedList timeZonedOperators = null;
            KeyedList fields = null;

            DataTable filters = null;
            DataSet requestParameters = null;

            // Posted filters are rebuilt only when the request parameter ea(146), defaulting to
            // ea(147), equals ea(320). Otherwise requestParameters stays null and the filters come
            // from dataSet below.
            if (viewer.GetHttpParameter(ResourceStrings.ea(146), ResourceStrings.ea(147)) == ResourceStrings.ea(320))
            {
                requestParameters = BuildReportParameterDataSet(viewer);
            }

            // The non-empty keys of this list and of timeZonedOperators together are exactly the
            // operator values that BuildParameterDataSet accepts before building a where fragment.
            // The first entry has an empty key and an empty text.
            operators = new KeyedList();
            operators.Add("" , "");
            operators.Add(ResourceStrings.ea(1145), viewer.GetLabel(ResourceStrings.ea(1146)));
            operators.Add(ResourceStrings.ea(1147), viewer.GetLabel(ResourceStrings.ea(1148)));
            operators.Add(ResourceStrings.ea(1149), viewer.GetLabel(ResourceStrings.ea(1150)));
            operators.Add(ResourceStrings.ea(1151), viewer.GetLabel(ResourceStrings.ea(1152)));
            operators.Add(ResourceStrings.ea(1153), viewer.GetLabel(ResourceStrings.ea(1154)));
            operators.Add(ResourceStrings.ea(1155), viewer.GetLabel(ResourceStrings.ea(1156)));

            // Used for fields of type ea(1196). Six of its entries show fixed strings instead of
            // labels, and its last two share their keys and labels with operators.
            timeZonedOperators = new KeyedList();
            timeZonedOperators.Add("", "");
            timeZonedOperators.Add(ResourceStrings.ea(1157), ResourceStrings.ea(1125));
            timeZonedOperators.Add(ResourceStrings.ea(1158), ResourceStrings.ea(257));
            timeZonedOperators.Add(ResourceStrings.ea(1159), ResourceStrings.ea(1160));
            timeZonedOperators.Add(ResourceStrings.ea(1161), ResourceStrings.ea(1162));
            timeZonedOperators.Add(ResourceStrings.ea(1163), ResourceStrings.ea(1164));
            timeZonedOperators.Add(ResourceStrings.ea(1165), ResourceStrings.ea(1166));
            timeZonedOperators.Add(ResourceStrings.ea(1153), viewer.GetLabel(ResourceStrings.ea(1154)));
            timeZonedOperators.Add(ResourceStrings.ea(1155), viewer.GetLabel(ResourceStrings.ea(1156)));

            // These two keys are the filter types for which BuildParameterDataSet builds where
            // fragments. Rows read from dataSet default to ea(1167).
            filterTypes = new KeyedList();
            filterTypes.Add(ResourceStrings.ea(1167), viewer.GetLabel(ResourceStrings.ea(1168)));
            filterTypes.Add(ResourceStrings.ea(1169), viewer.GetLabel(ResourceStrings.ea(1170)));

            // Maps the key fieldType + ea(749) + dbFieldName to the display name. The same key is
            // written into each row's field option, and BuildParameterDataSet splits the posted
            // field value on ';' into type and name.
            fields = new KeyedList();

            viewer.Write(ResourceStrings.ea(1171));
            if (dataSet != null)
            {
                // Rows with the same type and name collapse into one entry, and the first display
                // name wins.
                foreach (DataRow fieldRow in dataSet.Tables[0].Rows)
                {
                    dbFieldName = DataAccess.GetStringFieldValue(fieldRow, ResourceStrings.ea(249), "");
                    fieldType = DataAccess.GetStringFieldValue(fieldRow, ResourceStrings.ea(1172), "");
                    fieldName = DataAccess.GetStringFieldValue(fieldRow, ResourceStrings.ea(248), "");
                    optionKey = (fieldType + (ResourceStrings.ea(749) + dbFieldName));

                    if (!fields.Contains(optionKey))
                    {
                        fields.Add(optionKey, fieldName);
                    }
                }

                // Posted filters, held in the table that BuildParameterDataSet names ea(1173),
                // take precedence over the dataSet's rows.
                if (requestParameters != null && requestParameters.Tables.Contains(ResourceStrings.ea(1173)))
                {
                    filters = requestParameters.Tables[ResourceStrings.ea(1173)];
                }
                else
                {
                    // The RowFilter stays set on dataSet.Tables[0].DefaultView after this method
                    // returns, so later readers of that view see only the filtered rows.
                    dataSet.Tables[0].DefaultView.RowFilter = ResourceStrings.ea(1174);
                    filters = dataSet.Tables[0].DefaultView.ToTable();
                }

                foreach (DataRow filterRow in filters.Rows)
                {
                    dbFieldName = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(249), "");
                    fieldType = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1172), "");
                    fieldKey = (fieldType + (ResourceStrings.ea(749) + dbFieldName));

                    // The operator and values are read only when the source has the operator
                    // column. Otherwise these variables keep what an earlier row or their
                    // initialisers gave them.
                    if (filters.Columns.Contains(ResourceStrings.ea(1175)))
                    {
                        operatorValue = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1175), "");
                        // Date fields hold two values. Each is shown as a short date in the
                        // current culture when DateTime.TryParse accepts it, and as the raw text
                        // otherwise.
                        if ((fieldType == ResourceStrings.ea(1176)))
                        {
                            fromDate = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1177), "");
                            DateTime parsedDate;
                            if (DateTime.TryParse(fromDate, out parsedDate))
                            {
                                fromDate = parsedDate.ToShortDateString();
                            }
                            toDate = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1178), "");
                            if (DateTime.TryParse(toDate, out parsedDate))
                            {
                                toDate = parsedDate.ToShortDateString();
                            }
                        }
                        else
                        {
                            value = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1177), "");
                        }

                    }
                    // Only the posted table carries a filter type, so rows taken from dataSet are
                    // shown as type ea(1167).
                    if (filters.TableName.Equals(ResourceStrings.ea(1173), StringComparison.OrdinalIgnoreCase))
                    {
                        filterType = DataAccess.GetStringFieldValue(filterRow, ResourceStrings.ea(1179), "");
                    }
                    else
                    {
                        filterType = ResourceStrings.ea(1167);
                    }

                    // filterIndex counts the rendered rows from 0 and is built into the date
                    // inputs' markup, so the first filter's inputs carry 0 and the second's carry
                    // 1.
                    viewer.Write((ResourceStrings.ea(1180) + (filterIndex + ResourceStrings.ea(170))));
                    viewer.Write(ResourceStrings.ea(154), false);
                    viewer.Write(ResourceStrings.ea(1181), false);
                    viewer.Write(ResourceStrings.ea(238));
                    viewer.Write(ResourceStrings.ea(154), false);
                    viewer.Write(ResourceStrings.ea(1182), false);
                    viewer.BuildSelectOptions(filterTypes, filterType);
                    viewer.Write(ResourceStrings.ea(227), false);
                    viewer.Write(ResourceStrings.ea(238));
                    viewer.Write(ResourceStrings.ea(154), false);
                    viewer.Write(ResourceStrings.ea(1183), false);
                    // The row's field option carries its key and the HTML-encoded display name
                    // that fields holds for that key.
                    viewer.Write((ResourceStrings.ea(1184) + (fieldKey + (ResourceStrings.ea(170) + (viewer.Server.HtmlEncode(fields[fieldKey].ToString()) + ResourceStrings.ea(161))))));
                    viewer.Write(ResourceStrings.ea(227), false);
                    viewer.Write(ResourceStrings.ea(238));
                    // Date rows get from and to inputs built from filterIndex and the encoded
                    // dates, plus three extra fragments. Other rows get an operator select and one
                    // value input, whose markup differs for ea(1196) fields.
                    if ((fieldType == ResourceStrings.ea(1176)))
                    {
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(229)) + ResourceStrings.ea(230))), false);
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(1185) + (filterIndex + (ResourceStrings.ea(1186) + (filterIndex + (ResourceStrings.ea(1187) + (viewer.Server.HtmlEncode(fromDate) + ResourceStrings.ea(1188))))))), false);
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(151) + (viewer.GetLabel(ResourceStrings.ea(235)) + ResourceStrings.ea(230))), false);
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(1189) + (filterIndex + (ResourceStrings.ea(1190) + (filterIndex + (ResourceStrings.ea(1187) + (viewer.Server.HtmlEncode(toDate) + ResourceStrings.ea(170))))))), false);
                        viewer.Write(ResourceStrings.ea(1191));
                        viewer.Write(ResourceStrings.ea(1192));
                        viewer.Write(ResourceStrings.ea(1193));
                        viewer.Write(ResourceStrings.ea(238));
                    }
                    else
                    {
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(1194)) + ResourceStrings.ea(230))));
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write(ResourceStrings.ea(1195), false);
                        // Fields of type ea(1196) use the time-zoned operator list and all others
                        // use the plain one; operatorValue preselects the entry.
                        if ((fieldType == ResourceStrings.ea(1196)))
                        {
                            viewer.BuildSelectOptions(timeZonedOperators, operatorValue);
                        }
                        else
                        {
                            viewer.BuildSelectOptions(operators, operatorValue);
                        }
                        viewer.Write(ResourceStrings.ea(227), false);
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(1197)) + ResourceStrings.ea(1198))), false);
                        viewer.Write(ResourceStrings.ea(238));
                        viewer.Write(ResourceStrings.ea(154), false);
                        if ((fieldType == ResourceStrings.ea(1196)))
                        {
                            viewer.Write((ResourceStrings.ea(1199) + viewer.Server.HtmlEncode(value) + ResourceStrings.ea(289)), false);
                        }
                        else
                        {
                            viewer.Write((ResourceStrings.ea(1200) + (viewer.Server.HtmlEncode(value) + ResourceStrings.ea(289))), false);
                        }
                        viewer.Write(ResourceStrings.ea(1201), false);
                        viewer.Write(ResourceStrings.ea(230), false);
                        viewer.Write(ResourceStrings.ea(238));
                    }
                    viewer.Write(ResourceStrings.ea(239));

                    filterIndex = filterIndex + 1;
                }
            }

            // controls to add new filters
            // filter type id
            viewer.Write(ResourceStrings.ea(1202));
            viewer.Write(ResourceStrings.ea(1203), false);
            viewer.Write((ResourceStrings.ea(1204)), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1205), false);
            viewer.Write(ResourceStrings.ea(1206), false);
            // The new-filter row preselects ea(1167), the same default type given to rows taken
            // from dataSet.
            viewer.BuildSelectOptions(filterTypes, ResourceStrings.ea(1167));
            viewer.Write(ResourceStrings.ea(227), false);
            viewer.Write(ResourceStrings.ea(238));
            // field id's
            viewer.Write(ResourceStrings.ea(1207), false);
            viewer.Write(ResourceStrings.ea(1208), false);

            // Both branches use the key ea(1209), which is preselected below. With no fields it is
            // the only option, labelled by ea(870); otherwise it is an empty first option ahead of
            // the real fields.
            if ((fields.Count == 0))
            {
                // if there isn't any possible filtering it is not possible to add any filter
                fields.Add(ResourceStrings.ea(1209), viewer.GetLabel(ResourceStrings.ea(870)));
            }
            else
            {
                // add empty as a first element to the list
                fields.Insert(0, ResourceStrings.ea(1209), "");
            }
            
            viewer.BuildSelectOptions(fields, ResourceStrings.ea(1209));
            viewer.Write(ResourceStrings.ea(227), false);
            viewer.Write(ResourceStrings.ea(238));
            // operator
            viewer.Write(ResourceStrings.ea(1210), false);
            viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(229)) + ResourceStrings.ea(230))));
            viewer.Write(ResourceStrings.ea(238));
            // value1
            viewer.Write(ResourceStrings.ea(1211), false);
            // Registered with just a name, unlike the other RegisterHiddenField calls here, which
            // pass a value.
            viewer.RegisterHiddenField(ResourceStrings.ea(1212));
            viewer.Write(ResourceStrings.ea(238));
            // value2
            viewer.Write(ResourceStrings.ea(1213), false);
            viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(235)) + ResourceStrings.ea(230))));
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1214), false);
            viewer.RegisterHiddenField(ResourceStrings.ea(1215));
            viewer.Write(ResourceStrings.ea(238));
            // button
            viewer.Write(ResourceStrings.ea(1216), false);
            viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(1194)) + ResourceStrings.ea(230))));
            viewer.Write(ResourceStrings.ea(238));

            viewer.Write(ResourceStrings.ea(1217), false);
            viewer.Write(ResourceStrings.ea(1218), false);
            // Both operator lists are written for the new-filter row, each with nothing
            // preselected.
            viewer.BuildSelectOptions(operators, "");
            viewer.Write(ResourceStrings.ea(227), false);
            viewer.Write(ResourceStrings.ea(1219), false);
            viewer.BuildSelectOptions(timeZonedOperators, "");
            viewer.Write(ResourceStrings.ea(227), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1220), false);
            viewer.Write((ResourceStrings.ea(240) + (viewer.GetLabel(ResourceStrings.ea(1197)) + ResourceStrings.ea(1198))), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(1221), false);
            viewer.Write((ResourceStrings.ea(1222) + (newValue + ResourceStrings.ea(1032))), false);
            viewer.Write(ResourceStrings.ea(1223), false);
            viewer.Write(ResourceStrings.ea(230), false);
            viewer.Write(ResourceStrings.ea(238));
            viewer.Write(ResourceStrings.ea(239));


            viewer.Write(ResourceStrings.ea(285));

            // filters is null only when dataSet is null. In that case the closing fragments start
            // with ea(1224) instead of the row count.
            if (filters == null)
            {
                viewer.Write(ResourceStrings.ea(1224));
                viewer.Write(ResourceStrings.ea(1225));
                viewer.Write(ResourceStrings.ea(1226));
                return;
            }

            // Otherwise the number of filter rows rendered above, which equals the final
            // filterIndex, goes between ea(1227) and ea(1228).
            viewer.Write((ResourceStrings.ea(1227) + (filters.Rows.Count + ResourceStrings.ea(1228))));
            viewer.Write(ResourceStrings.ea(1225));
            viewer.Write(ResourceStrings.ea(1226));
        }

        ///<summary>
        ///Returns a collection of distinct values for the specified column of the specified DataTable.
        ///</summary>
        ///<param name="table">The specified DataTable</param>
        ///<param name="columnName">A string corresponding to the name of the column from which to collect the values.</param>
        ///<param name="rowFilter">The row filter applied to the table's default view.</param>
        ///<returns>A StringCollection corresponding to a collection of distinct values for the specified column.</returns>
        public static StringCollection CollectDistinctValues(DataTable table, string columnName, string rowFilter)
        {
            string value = "";
            StringCollection values = null;

            values = new StringCollection();

            // A missing column returns an empty collection before the view's RowFilter is touched.
            if (!table.Columns.Contains(columnName))
            {
                return values;
            }
            // The RowFilter is left on table.DefaultView, so later readers through that view, such
            // as GetDistinctColumnValues or JoinColumnValues, see only the matching rows.
            table.DefaultView.RowFilter = rowFilter;

            foreach (DataRow row in table.DefaultView.ToTable().Rows)
            {
                // Values are compared as strings and kept in first-seen order. DBNull becomes an
                // empty string and merges with empty values. StringCollection.Contains is
                // case-sensitive, so a and A both stay.
                value = row[columnName].ToString();
                if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }

            return values;
        }

        ///<summary>
        ///Generates a field names list for a given output table.
        ///</summary>
        ///<param name="dataTable">The specified DataTable</param>
        ///<param name="columnName">The column whose values are joined.</param>
        ///<returns>string corresponding to a column delimited by comma.</returns>
        public static string JoinColumnValues(DataTable dataTable, string columnName)
        {
            StringBuilder builder = new StringBuilder();

            // Reads through DefaultView, so the view's current RowFilter and Sort decide which
            // rows appear and in what order.
            foreach (DataRow row in dataTable.DefaultView.ToTable().Rows)
            {
                builder.Append(row[columnName]);
                builder.Append(ResourceStrings.ea(36));
            }

            // Rows a, b, c yield a, ea(36), b, ea(36), c, ea(36) before the trim. Removing one
            // character drops the final separator when ea(36) is a single character. An empty view
            // leaves the builder empty, so an empty string is returned.
            if (builder.Length > 0)
            {
                // last comma
                builder.Remove((builder.Length - 1), 1);
            }

            return builder.ToString();
        }

        public static StringCollection GetDistinctColumnValues(DataTable table, string columnName)
        {
            string value = "";
            StringCollection values = null;

            // Works like CollectDistinctValues but without the column check or a new RowFilter.
            // The view's current filter applies, and a missing column makes row[columnName] throw.
            DataTable viewTable = table.DefaultView.ToTable();

            values = new StringCollection();

            foreach (DataRow row in viewTable.Rows)
            {
                value = row[columnName].ToString();
                
                if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }

            return values;
        }

        ///<summary>
        /// maps a Hashtable to a DataTable.
        ///</summary>
        ///<param name="hashtable">Hashtable to map; keys are from database, values are reporting service properties.</param>
        ///<param name="dataTable">DataTable to fill in.</param>
        ///<param name="keyColumn">database column name.</param>
        ///<param name="valueColumn">property column name.</param>
        ///<returns>nothing</returns>
        public static void FillTableFromHashtable(Hashtable hashtable, DataTable dataTable, string keyColumn, string valueColumn)
        {
            DataRow row = null;

            // Each entry becomes a new row whose key and value are converted with
            // Convert.ChangeType to the two columns' types; other columns take their defaults. A
            // failed conversion throws and leaves the rows for entries already processed in the
            // table.
            foreach (DictionaryEntry de in hashtable)
            {
                row = dataTable.NewRow();
                row[keyColumn] = Convert.ChangeType(de.Key, (dataTable.Columns[keyColumn].DataType));
                row[valueColumn] = Convert.ChangeType(de.Value, (dataTable.Columns[valueColumn].DataType));
                dataTable.Rows.Add(row);
            }
        }
        
        ///<summary>
        /// Initializes all report filtering collection.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<returns>The filtering DataSet</returns>
        public static DataSet BuildReportParameterDataSet(PageController viewer)
        {
            // Runs in parameter mode, where values go into queryParameters instead of into the
            // where text.
            return BuildParameterDataSet(viewer, true);
        }

        /// <summary>
        /// Builds the filter fields, the request parameters and the filtering expressions from the posted filter parameters.
        /// </summary>
        /// <param name="viewer">The handle to the viewer page instance</param>
        /// <param name="useParameters">true to collect query parameters instead of writing the values into the expressions.</param>
        /// <returns>
        /// The filtering DataSet, or null when there is no filter.
        /// </returns>
        public static DataSet BuildParameterDataSet(PageController viewer, bool useParameters)
        {
            System.Data.DataTable filtersTable = null;
            System.Data.DataTable parametersTable = null;
            System.Data.DataTable queriesTable = null;
            System.Data.DataRow row = null;
            System.Text.StringBuilder where = null;
            System.Collections.Hashtable queryParameters = null;
            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            bool skipFilters = false;
            string filterType = null;
            string fields = null;
            string value1 = null;
            string value2 = null;
            string filterOperator = null;
            string fieldType = null;
            string removed = null;
            string[] typeList = null;
            string[] fieldList = null;
            string[] value1List = null;
            string[] value2List = null;
            string[] operatorList = null;
            string[] removedList = null;

            // Gets one row per accepted filter, pairing its filter type with its where fragment.
            queriesTable = new System.Data.DataTable(ResourceStrings.ea(334));
            queriesTable.Columns.Add(ResourceStrings.ea(1179), typeof(string));
            queriesTable.Columns.Add(ResourceStrings.ea(1229), typeof(string));
            
            queryParameters = new System.Collections.Hashtable();

            // Filtering is skipped when ea(148), defaulting to ea(278), equals ea(275).
            skipFilters = viewer.GetHttpParameter(ResourceStrings.ea(148), ResourceStrings.ea(278)) == ResourceStrings.ea(275);
            filterType = viewer.GetHttpParameter(ResourceStrings.ea(397), String.Empty);
            fields = viewer.GetHttpParameter(ResourceStrings.ea(398), String.Empty);
            filterOperator = viewer.GetHttpParameter(ResourceStrings.ea(396), String.Empty);
            value1 = viewer.GetHttpParameter(ResourceStrings.ea(399), String.Empty);
            value2 = viewer.GetHttpParameter(ResourceStrings.ea(400), String.Empty);
            removed = viewer.GetHttpParameter(ResourceStrings.ea(35), String.Empty);

            // No posted fields, or the skip flag, returns null, and RenderReportParameters then
            // falls back to the dataSet rows. The | operator evaluates both sides, with the same
            // result as ||.
            if (string.IsNullOrEmpty(fields) | skipFilters) {
                return null;
            }

            // get diff filter parameters
            fieldList = fields.Split(',');
            // All five lists are parallel by position, so entry i of each one describes filter i.
            // For fields T;A,T;B and operators X, the second filter gets an empty operator.
            typeList = filterType.Split(',');
            value1List = value1.Split(',');
            value2List = value2.Split(',');
            operatorList = filterOperator.Split(',');

            //URL decode the values
            for (int i = 0; i < value1List.Length; i++)
                value1List[i] = System.Web.HttpUtility.UrlDecode(value1List[i]);

            // Values are split before they are URL-decoded, so a comma encoded inside a value does
            // not shift the positions of later values.
            for (int i = 0; i < value2List.Length; i++)
                value2List[i] = System.Web.HttpUtility.UrlDecode(value2List[i]);

            // Named ea(1173), the table RenderReportParameters looks for when it redisplays posted
            // filters. The value and type columns are typed object.
            filtersTable = new System.Data.DataTable(ResourceStrings.ea(1173));
            filtersTable.Columns.Add(ResourceStrings.ea(249), typeof(string));
            filtersTable.Columns.Add(ResourceStrings.ea(1172), typeof(string));
            filtersTable.Columns.Add(ResourceStrings.ea(1175), typeof(string));
            filtersTable.Columns.Add(ResourceStrings.ea(1177), typeof(object));
            filtersTable.Columns.Add(ResourceStrings.ea(1178), typeof(object));
            filtersTable.Columns.Add(ResourceStrings.ea(1179), typeof(object));

            // fill each row of the filter fields DataTable with the filter parameters
            // sent with the request
            for (int i = 0; i < fieldList.Length; i++)
            {
                bool isRemoved = false;

                // check the param not to be removed
                if (!string.IsNullOrEmpty(removed))
                {
                    // removed lists indexes into the parallel lists, and Convert.ToInt32 throws on
                    // non-numeric text. Removed filters get no filter row and no query, but i
                    // keeps counting, so parameter names stay tied to original positions. With
                    // three fields and removed 1, rows come from positions 0 and 2 and the names
                    // end in 0 and 2.
                    removedList = removed.Split(',');
                    for (int j = 0; j < removedList.Length; j++)
                    {
                        if (i == Convert.ToInt32(removedList[j]))
                        {
                            isRemoved = true;
                            break;
                        }
                    }
                }

                if (!isRemoved)
                {
                    //construct the where clause
                    where = new System.Text.StringBuilder();

                    row = filtersTable.NewRow();
                    // The field entry is split on ';' into type [0] and name [1]. An entry without
                    // ';' throws IndexOutOfRangeException.
                    row[ResourceStrings.ea(249)] = fieldList[i].Split(new char[] { ';' })[1];
                    fieldType = fieldList[i].Split(new char[] { ';' })[0];

                    row[ResourceStrings.ea(1172)] = fieldType;
                    // Types and operators are indexed without a length check, so those lists need
                    // at least as many entries as fields. The two value lists fall back to empty
                    // when they are shorter.
                    row[ResourceStrings.ea(1175)] = operatorList[i];

                    filterType = typeList[i];

                    row[ResourceStrings.ea(1179)] = filterType;
                    value1 = value1List.Length > i ? value1List[i] : string.Empty;

                    row[ResourceStrings.ea(1177)] = value1;
                    value2 = value2List.Length > i ? value2List[i] : string.Empty;

                    row[ResourceStrings.ea(1178)] = value2;

                    // Where fragments are built only for the two filter types that
                    // RenderReportParameters offers and the three field types ea(992), ea(1196)
                    // and ea(1176). Other rows are kept with an empty where.
                    if (filterType.Equals(ResourceStrings.ea(1167), StringComparison.OrdinalIgnoreCase) || filterType.Equals(ResourceStrings.ea(1169), StringComparison.OrdinalIgnoreCase))
                    {
                        if (fieldType.Equals(ResourceStrings.ea(992), StringComparison.OrdinalIgnoreCase) || fieldType.Equals(ResourceStrings.ea(1196), StringComparison.OrdinalIgnoreCase) || fieldType.Equals(ResourceStrings.ea(1176), StringComparison.OrdinalIgnoreCase))
                        {
                            // Upper-casing does not change the Equals, StartsWith and IndexOf
                            // tests, which ignore case. It does affect the Replace calls below,
                            // which are ordinal and case-sensitive.
                            filterOperator = row[ResourceStrings.ea(1175)].ToString().ToUpper();

                            // By operator precedence this reads as follows. ea(1153) or ea(1155)
                            // qualify whatever the values; the other listed operators need value1;
                            // an empty operator needs both value1 and value2, which is the date
                            // case. An unlisted operator, or a listed one with an empty value1,
                            // adds nothing.
                            if (filterOperator.Equals(ResourceStrings.ea(1153), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1155), StringComparison.OrdinalIgnoreCase) || ((filterOperator.Equals(ResourceStrings.ea(1145), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1147), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1149), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1151), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1157), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1158), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1159), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1161), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1163), StringComparison.OrdinalIgnoreCase) || filterOperator.Equals(ResourceStrings.ea(1165), StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(filterOperator) && !string.IsNullOrEmpty(value1) && !string.IsNullOrEmpty(value2)))
                            {
                                where.Append(ResourceStrings.ea(1230));

                                // In parameter mode the field name itself becomes parameter
                                // ea(1231)+i, and the fragment refers to it by ea(1232)+i.
                                // Otherwise the name is written in directly, with each ea(260)
                                // replaced by ea(337).
                                if (useParameters)
                                {
                                    //collect parameters for dynamic execution of SQL.
                                    queryParameters.Add((ResourceStrings.ea(1231) + i), row[ResourceStrings.ea(249)]);
                                    where.Append((ResourceStrings.ea(1232) + i + ResourceStrings.ea(1230)));
                                }
                                else
                                {
                                    where.Append(ResourceStrings.ea(1233) + row[ResourceStrings.ea(249)].ToString().Replace(ResourceStrings.ea(260), ResourceStrings.ea(337)) + ResourceStrings.ea(1234));
                                }

                                string rowFieldType = row[ResourceStrings.ea(1172)].ToString();

                                // For text fields the prefix depends on whether the operator
                                // starts with ea(1166) or ea(1236), and the ea(1166) case gets the
                                // matching ea(1246) suffix after the comparison.
                                if (rowFieldType == ResourceStrings.ea(992))
                                {
                                    if (filterOperator.StartsWith(ResourceStrings.ea(1166), StringComparison.OrdinalIgnoreCase))
                                    {
                                        where.Append(ResourceStrings.ea(1235));
                                    }
                                    else if (filterOperator.StartsWith(ResourceStrings.ea(1236), StringComparison.OrdinalIgnoreCase))
                                    {
                                        where.Append(ResourceStrings.ea(1237));
                                    }
                                    else
                                    {
                                        where.Append(ResourceStrings.ea(1238));
                                    }

                                    // The placeholder ea(1239) in the operator is replaced by
                                    // parameter ea(1240)+i, and value1 is stored upper-cased. When
                                    // the operator contains ea(1241), the value is also wrapped in
                                    // ea(1242) on both sides, with each ea(1243) replaced by
                                    // ea(1242), so the value ab becomes ea(1242), AB, ea(1242).
                                    if (useParameters)
                                    {
                                        //replace the user field name with the query parameter name in the filtering expression
                                        where.Append(filterOperator.Replace(ResourceStrings.ea(1239), (ResourceStrings.ea(1240) + i)));

                                        //collect parameters for dynamic execution of SQL
                                        if ((filterOperator.IndexOf(ResourceStrings.ea(1241), StringComparison.OrdinalIgnoreCase) >= 0))
                                        {
                                            queryParameters.Add((ResourceStrings.ea(1240) + i), (ResourceStrings.ea(1242) + value1.Replace(ResourceStrings.ea(1243), ResourceStrings.ea(1242)).ToUpper() + ResourceStrings.ea(1242)));
                                        }
                                        else
                                        {
                                            queryParameters.Add((ResourceStrings.ea(1240) + i), value1.ToUpper());
                                        }
                                    }
                                    else if ((filterOperator.IndexOf(ResourceStrings.ea(1241), StringComparison.OrdinalIgnoreCase) >= 0))
                                    {
                                        where.Append(filterOperator.Replace(ResourceStrings.ea(1239), ResourceStrings.ea(1244) + value1.Replace(ResourceStrings.ea(260), ResourceStrings.ea(337)).Replace(ResourceStrings.ea(1243), ResourceStrings.ea(1242)).ToUpper() + ResourceStrings.ea(1245)));
                                    }
                                    else
                                    {
                                        where.Append(filterOperator.Replace(ResourceStrings.ea(1239), ResourceStrings.ea(260) + value1.Replace(ResourceStrings.ea(260), ResourceStrings.ea(337)).ToUpper() + ResourceStrings.ea(260)));
                                    }

                                    // Without parameters, the value is written into the operator
                                    // text instead: upper-cased, with each ea(260) replaced by
                                    // ea(337), and enclosed in ea(1244)/ea(1245) or in ea(260).
                                    // This suffix then closes the ea(1166) prefix chosen above.
                                    if (filterOperator.StartsWith(ResourceStrings.ea(1166), StringComparison.OrdinalIgnoreCase))
                                    {
                                        where.Append(ResourceStrings.ea(1246));
                                    }
                                }
                                else if (rowFieldType == ResourceStrings.ea(1196))
                                {
                                    // For ea(1196) fields, value1 replaces the placeholder
                                    // ea(1249) and is not upper-cased. The ea(1166) prefix and
                                    // suffix pair works as it does for text fields.
                                    if (filterOperator.StartsWith(ResourceStrings.ea(1166), StringComparison.OrdinalIgnoreCase))
                                    {
                                        where.Append(ResourceStrings.ea(1247));
                                    }
                                    else
                                    {
                                        where.Append(ResourceStrings.ea(1248));
                                    }

                                    if (useParameters)
                                    {
                                        where.Append(filterOperator.Replace(ResourceStrings.ea(1249), (ResourceStrings.ea(1240) + i)));
                                        queryParameters.Add((ResourceStrings.ea(1240) + i), value1);
                                    }
                                    else
                                    {
                                        where.Append(filterOperator.Replace(ResourceStrings.ea(1249), value1.Replace(ResourceStrings.ea(260), ResourceStrings.ea(337))));
                                    }

                                    if (filterOperator.StartsWith(ResourceStrings.ea(1166), StringComparison.OrdinalIgnoreCase))
                                    {
                                        where.Append(ResourceStrings.ea(1250));
                                    }
                                }
                                else if (rowFieldType == ResourceStrings.ea(1176))
                                {
                                    //all dates in the database are UTC
                                    fromDate = viewer.GetUtcFromLocal(value1);
                                    toDate = viewer.GetUtcFromLocal(value2).AddDays(1);
                                    
                                    // Parameter mode stores the two DateTime values as ea(1254)+i
                                    // and ea(1255)+i. Literal mode formats them with
                                    // Helper.SQLDateFormat for viewer.DatabaseProviderName.
                                    if (useParameters)
                                    {
                                        where.Append(ResourceStrings.ea(1251) + i + ResourceStrings.ea(1252) + i + ResourceStrings.ea(1253));
                                        //collect parameters for dynamic execution of SQL
                                        queryParameters.Add((ResourceStrings.ea(1254) + i), fromDate);
                                        queryParameters.Add((ResourceStrings.ea(1255) + i), toDate);
                                    }
                                    else
                                    {
                                        where.Append(ResourceStrings.ea(1256) + Helper.SQLDateFormat(viewer.DatabaseProviderName, fromDate) + ResourceStrings.ea(1257) + Helper.SQLDateFormat(viewer.DatabaseProviderName, toDate) + ResourceStrings.ea(1253));
                                    }
                                }

                                where.Append(ResourceStrings.ea(1258));
                            }
                        }
                    }

                    // A filter that built no fragment adds no query row.
                    if (!string.IsNullOrEmpty(where.ToString()))
                    {
                        queriesTable.Rows.Add(new object[] {row[ResourceStrings.ea(1179)].ToString(), where.ToString()});
                    }

                    // The filter row is added whether or not a fragment was built, so incomplete
                    // filters are still redisplayed by RenderReportParameters.
                    filtersTable.Rows.Add(row);
                }
            }

            // Tables are added in the order filters, parameters, queries.
            System.Data.DataSet result = new System.Data.DataSet();
            result.Tables.Add(filtersTable);

            // create the table that holds the request parameters
            parametersTable = new System.Data.DataTable(ResourceStrings.ea(1259));
            // The parameters table holds a single row with the five posted lists as raw text,
            // before any splitting, decoding or removal.
            parametersTable.Columns.Add(ResourceStrings.ea(397), typeof(string));
            parametersTable.Columns.Add(ResourceStrings.ea(398), typeof(string));
            parametersTable.Columns.Add(ResourceStrings.ea(396), typeof(string));
            parametersTable.Columns.Add(ResourceStrings.ea(399), typeof(string));
            parametersTable.Columns.Add(ResourceStrings.ea(400), typeof(string));

            row = parametersTable.NewRow();
            row[ResourceStrings.ea(397)] = viewer.GetHttpParameter(ResourceStrings.ea(397), String.Empty);
            row[ResourceStrings.ea(398)] = viewer.GetHttpParameter(ResourceStrings.ea(398), String.Empty);
            row[ResourceStrings.ea(396)] = viewer.GetHttpParameter(ResourceStrings.ea(396), String.Empty);
            row[ResourceStrings.ea(399)] = viewer.GetHttpParameter(ResourceStrings.ea(399), String.Empty);
            row[ResourceStrings.ea(400)] = viewer.GetHttpParameter(ResourceStrings.ea(400), String.Empty);
        
            parametersTable.Rows.Add(row);

            if (useParameters)
            {
                // queryParameters is attached to queriesTable as the extended property ea(335)
                // only in parameter mode. In literal mode it stays empty and is not attached.
                queriesTable.ExtendedProperties.Add(ResourceStrings.ea(335), queryParameters);
            }

            result.Tables.Add(parametersTable);
            result.Tables.Add(queriesTable);

            return result;
        }

        ///<summary>
        ///Gets the tick offsets from the current local date to the start and the end of the current week.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<returns>string holding the two offsets.</returns>
        public static string GetCurrentWeekRange(PageController viewer)
        {
            string range = null;
            DateTime today = DateTime.MinValue;

            // The current UTC time is turned into a local short-date string and parsed back with
            // Convert.ToDateTime, which uses the current culture. That culture must therefore be
            // able to read viewer.DateTimeFormat's short date pattern.
            today = Convert.ToDateTime(viewer.FormatUtcToLocal(DateTime.UtcNow, viewer.DateTimeFormat.ShortDatePattern));
            // The pair is the distance back to Monday and the distance ahead to the next Monday,
            // as day counts multiplied by 864000000000. Sunday (0) uses 6 and 1, Monday uses 0 and
            // 7, and Wednesday (3) uses 2 and 5. The two products follow ea(1260), joined by
            // ea(749).
            if (((int)today.DayOfWeek == 0))
            {
                range = (ResourceStrings.ea(1260) + (Convert.ToString((Convert.ToInt32(DayOfWeek.Saturday) * 864000000000L)) + (ResourceStrings.ea(749) + Convert.ToString((Convert.ToInt32(DayOfWeek.Monday) * 864000000000L)))));
            }
            else
            {
                range = (ResourceStrings.ea(1260) + (Convert.ToString((Convert.ToInt32((int)today.DayOfWeek - 1) * 864000000000L)) + (ResourceStrings.ea(749) + Convert.ToString((Convert.ToInt32(8 - (int)today.DayOfWeek) * 864000000000L)))));
            }

            return range;
        }

        ///<summary>
        ///For each value of the specified column that occurs in more than one row, appends the
        ///value of the checking column to it in every such row.
        ///</summary>
        ///<param name="dataSet">The specified DataSet.</param>
        ///<param name="tableName">A string corresponding to the name of the specified DataTable.</param>
        ///<param name="colIndex">The index of the column whose duplicate data is extended.</param>
        ///<param name="checkingColIndex">The index of the column whose data is appended.</param>
        public static void ConcatenateGroupedColumn(DataSet dataSet, string tableName, int colIndex, int checkingColIndex)
        {
            // Holds the column values, as strings, whose groups were already processed, so each
            // group is handled once.
            System.Collections.Generic.List<string> checkedValues = new System.Collections.Generic.List<string>();

            System.Data.DataView view = dataSet.Tables[tableName].DefaultView;

            foreach (System.Data.DataRow row in dataSet.Tables[tableName].Rows)
            {
                if (!checkedValues.Contains(row[colIndex].ToString()))
                {
                    // For a new value, the view's RowFilter is set to an equality test on that
                    // column, with each ea(260) in the value replaced by ea(337). The filter stays
                    // on the table's DefaultView after the method returns.
                    checkedValues.Add(row[colIndex].ToString());

                    // update dataView.RowFilter so that only those dataRows that contains the row filtering
                    // data are returned
                    view.RowFilter = (dataSet.Tables[tableName].Columns[colIndex].ColumnName + (ResourceStrings.ea(1261) + (row[colIndex].ToString().Replace(ResourceStrings.ea(260), ResourceStrings.ea(337)) + ResourceStrings.ea(260))));

                    // we found duplicate data
                    if (view.Count > 1)
                    {
                        // Select finds the same rows as the view and appends ea(979) plus the
                        // checking column to each one. With column values X, X, Y and checking
                        // values c1, c2, c3, the rows become X+ea(979)+c1, X+ea(979)+c2 and Y. The
                        // outer loop then meets the changed second row under a new value that, in
                        // this example, matches only itself, so that row is left as it is.
                        foreach (System.Data.DataRow duplicateRow in dataSet.Tables[tableName].Select((dataSet.Tables[tableName].Columns[colIndex].ColumnName + (ResourceStrings.ea(1261) + (row[colIndex].ToString().Replace(ResourceStrings.ea(260), ResourceStrings.ea(337)) + ResourceStrings.ea(260))))))
                        {
                            duplicateRow[colIndex] = (duplicateRow[colIndex] + (ResourceStrings.ea(979) + duplicateRow[checkingColIndex]));
                        }
                    }
                }
            }
        }

        ///<summary>
        ///Renders a string corresponding to the specified double value without decimals.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="value">The specified double value.</param>
        ///<returns>A string corresponding to the passed double value without decimals.</returns>
        public static string FormatNumber(PageController viewer, double value)
        {
            string text = null;

            // Formats with ea(278) and viewer.NumberFormat, then drops the part after the last
            // current-culture decimal separator when that part equals ea(1262). When no separator
            // is found, LastIndexOf gives -1 and the whole text is compared.
            text = value.ToString(ResourceStrings.ea(278), viewer.NumberFormat);
            if ((text.Substring((text.LastIndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + 1)).Equals(ResourceStrings.ea(1262))))
            {
                return text.Substring(0, text.LastIndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            else
            {
                return text;
            }
        }

        ///<summary>
        ///Retrieves the base URL of the server that received the request.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<returns>A string corresponding to the scheme, host and port of the request.</returns>
        public static string GetBaseUrl(PageController viewer)
        {
            // get origin server port
            int port = 0;
            // is HTTPS?
            bool isHttps = false;

            // Convert.ToInt32 returns 0 for a null server variable, so a missing port value still
            // lets the URL be built, with 0 appended.
            port = Convert.ToInt32(viewer.Request.ServerVariables[ResourceStrings.ea(1263)]);
            isHttps = viewer.Request.ServerVariables[ResourceStrings.ea(1264)].ToUpper() == ResourceStrings.ea(1265);

            // The port is left out only for 80 without HTTPS and for 443 with it. HTTPS on 8443
            // gets ea(1269) and 8443, and plain HTTP on 443 keeps its port.
            return ((isHttps ? ResourceStrings.ea(1267) : ResourceStrings.ea(1266)) + (viewer.Request.ServerVariables[ResourceStrings.ea(1268)] + ((((!isHttps && port == 80) || (isHttps && port == 443)) ? string.Empty : (ResourceStrings.ea(1269) + port)))));
        }

        public static Hashtable GetMacroLabels(PageController viewer)
        {
            // A new Hashtable is built on each call, mapping each of the 53 keys ea(1270) through
            // ea(1322) to viewer.GetLabel of that same key. BuildWorkflowsProperties passes it on
            // as MacroLabelCollection.
            return new Hashtable()
            {
            { ResourceStrings.ea(1270), viewer.GetLabel(ResourceStrings.ea(1270))}, { ResourceStrings.ea(1271), viewer.GetLabel(ResourceStrings.ea(1271))}, { ResourceStrings.ea(1272), viewer.GetLabel(ResourceStrings.ea(1272))}, { ResourceStrings.ea(1273), viewer.GetLabel(ResourceStrings.ea(1273))}, { ResourceStrings.ea(1274), viewer.GetLabel(ResourceStrings.ea(1274))}, { ResourceStrings.ea(1275), viewer.GetLabel(ResourceStrings.ea(1275))}, { ResourceStrings.ea(1276), viewer.GetLabel(ResourceStrings.ea(1276))}, { ResourceStrings.ea(1277), viewer.GetLabel(ResourceStrings.ea(1277))}, { ResourceStrings.ea(1278), viewer.GetLabel(ResourceStrings.ea(1278))}, { ResourceStrings.ea(1279), viewer.GetLabel(ResourceStrings.ea(1279))}, { ResourceStrings.ea(1280), viewer.GetLabel(ResourceStrings.ea(1280))}, { ResourceStrings.ea(1281), viewer.GetLabel(ResourceStrings.ea(1281))}, { ResourceStrings.ea(1282), viewer.GetLabel(ResourceStrings.ea(1282))}, { ResourceStrings.ea(1283), viewer.GetLabel(ResourceStrings.ea(1283))}, { ResourceStrings.ea(1284), viewer.GetLabel(ResourceStrings.ea(1284))}, { ResourceStrings.ea(1285), viewer.GetLabel(ResourceStrings.ea(1285))}, { ResourceStrings.ea(1286), viewer.GetLabel(ResourceStrings.ea(1286))}, { ResourceStrings.ea(1287), viewer.GetLabel(ResourceStrings.ea(1287))}, { ResourceStrings.ea(1288), viewer.GetLabel(ResourceStrings.ea(1288))}, { ResourceStrings.ea(1289), viewer.GetLabel(ResourceStrings.ea(1289))}, { ResourceStrings.ea(1290), viewer.GetLabel(ResourceStrings.ea(1290))}, { ResourceStrings.ea(1291), viewer.GetLabel(ResourceStrings.ea(1291))}, { ResourceStrings.ea(1292), viewer.GetLabel(ResourceStrings.ea(1292))}, { ResourceStrings.ea(1293), viewer.GetLabel(ResourceStrings.ea(1293))}, { ResourceStrings.ea(1294), viewer.GetLabel(ResourceStrings.ea(1294))}, { ResourceStrings.ea(1295), viewer.GetLabel(ResourceStrings.ea(1295))}, { ResourceStrings.ea(1296), viewer.GetLabel(ResourceStrings.ea(1296))}, { ResourceStrings.ea(1297), viewer.GetLabel(ResourceStrings.ea(1297))}, { ResourceStrings.ea(1298), viewer.GetLabel(ResourceStrings.ea(1298))}, { ResourceStrings.ea(1299), viewer.GetLabel(ResourceStrings.ea(1299))}, { ResourceStrings.ea(1300), viewer.GetLabel(ResourceStrings.ea(1300))}, { ResourceStrings.ea(1301), viewer.GetLabel(ResourceStrings.ea(1301))}, { ResourceStrings.ea(1302), viewer.GetLabel(ResourceStrings.ea(1302))}, { ResourceStrings.ea(1303), viewer.GetLabel(ResourceStrings.ea(1303))}, { ResourceStrings.ea(1304), viewer.GetLabel(ResourceStrings.ea(1304))}, { ResourceStrings.ea(1305), viewer.GetLabel(ResourceStrings.ea(1305))}, { ResourceStrings.ea(1306), viewer.GetLabel(ResourceStrings.ea(1306))}, { ResourceStrings.ea(1307), viewer.GetLabel(ResourceStrings.ea(1307))}, { ResourceStrings.ea(1308), viewer.GetLabel(ResourceStrings.ea(1308))}, { ResourceStrings.ea(1309), viewer.GetLabel(ResourceStrings.ea(1309))}, { ResourceStrings.ea(1310), viewer.GetLabel(ResourceStrings.ea(1310))}, { ResourceStrings.ea(1311), viewer.GetLabel(ResourceStrings.ea(1311))}, { ResourceStrings.ea(1312), viewer.GetLabel(ResourceStrings.ea(1312))}, { ResourceStrings.ea(1313), viewer.GetLabel(ResourceStrings.ea(1313))}, { ResourceStrings.ea(1314), viewer.GetLabel(ResourceStrings.ea(1314))}, { ResourceStrings.ea(1315), viewer.GetLabel(ResourceStrings.ea(1315))}, { ResourceStrings.ea(1316), viewer.GetLabel(ResourceStrings.ea(1316))}, { ResourceStrings.ea(1317), viewer.GetLabel(ResourceStrings.ea(1317))}, { ResourceStrings.ea(1318), viewer.GetLabel(ResourceStrings.ea(1318))}, { ResourceStrings.ea(1319), viewer.GetLabel(ResourceStrings.ea(1319))}, { ResourceStrings.ea(1320), viewer.GetLabel(ResourceStrings.ea(1320))}, { ResourceStrings.ea(1321), viewer.GetLabel(ResourceStrings.ea(1321))}, { ResourceStrings.ea(1322), viewer.GetLabel(ResourceStrings.ea(1322))}
            };
        }

        ///<summary>
        ///Formats a string to be displayed in HTML reports.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="value">The string to be formatted.</param>
        ///<param name="length">Max string length.</param>
        ///<returns>A formatted string ready to be displayed in HTML reports.</returns>
        public static string EncodeEllipsizedText(PageController viewer, string value, int length)
        {
            string firstPattern = ResourceStrings.ea(1323);
            string secondPattern = ResourceStrings.ea(1324);
            string result = null;
            // With text detection on, the raw value is tested against the first pattern and then
            // the second, and only the first one that matches is applied, to the HTML-encoded
            // text. Every match is replaced by the same wrapped, ellipsized and encoded copy of
            // the whole value. Doubling $ keeps Regex.Replace from reading the value as
            // substitutions such as $1.
            if (viewer.ReportsTextDetection)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(value, firstPattern))
                {
                    result = System.Text.RegularExpressions.Regex.Replace(viewer.Server.HtmlEncode(value), firstPattern, (ResourceStrings.ea(1325) + (viewer.Server.HtmlEncode(StringsHelper.Ellipses(value, length)).Replace("$", "$$") + ResourceStrings.ea(1102))));
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(value, secondPattern))
                {
                    result = System.Text.RegularExpressions.Regex.Replace(viewer.Server.HtmlEncode(value), secondPattern, (ResourceStrings.ea(1326) + (viewer.Server.HtmlEncode(StringsHelper.Ellipses(value, length)).Replace("$", "$$") + ResourceStrings.ea(1102))));
                }
                else
                {
                    // When no pattern matched, the text is ellipsized to length and encoded, as it
                    // is when detection is off.
                    result = viewer.Server.HtmlEncode(StringsHelper.Ellipses(value, length));
                }
            }
            else
            {
                result = viewer.Server.HtmlEncode(StringsHelper.Ellipses(value, length));
            }

            return result;
        }

        ///<summary>
        ///Formats a double number to be displayed in HTML reports.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="value">The double number to be formatted.</param>
        ///<param name="format">A string corresponding to the specified format for the double number.</param>
        ///<param name="decimals">The number of decimals after separator.</param>
        ///<param name="cultureName">The culture used to format the number.</param>
        ///<returns>A string with the double number formatted.</returns>
        public static string FormatValue(PageController viewer, double value, string format, int decimals, string cultureName)
        {
            string result = null;

            try
            {
                // format is a composite format passed to string.Format, so it must reference {0}
                // for the value to appear, and a named culture is built with
                // CreateSpecificCulture. An empty format falls back to value.ToString() in the
                // current culture, and any exception from culture creation or formatting lands on
                // that same fallback.
                if (!string.IsNullOrEmpty(format))
                {
                    if (decimals > 0)
                    {
                        // decimals is inserted before each occurrence of ea(61), so with decimals
                        // 2 each ea(61) becomes 2 followed by ea(61). A value of 0 or less leaves
                        // the format unchanged.
                        format = format.Replace(ResourceStrings.ea(61), (decimals.ToString() + ResourceStrings.ea(61)));
                    }

                    // user format switch
                    if (!string.IsNullOrEmpty(cultureName))
                        result = viewer.Server.HtmlEncode(string.Format(System.Globalization.CultureInfo.CreateSpecificCulture(cultureName), format, value));
                    else
                        result = viewer.Server.HtmlEncode(string.Format(format, value));
                }
                else
                    result = viewer.Server.HtmlEncode(value.ToString());
            }
            catch
            {
                result = viewer.Server.HtmlEncode(value.ToString());
            }

            return result;
        }

        ///<summary>
        ///Formats a DateTime in HTML reports date-time controls.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="value">The DateTime to be formatted.</param>
        ///<param name="format">A string corresponding to the specified format for the DateTime.</param>
        ///<param name="cultureName">The culture used to format the DateTime.</param>
        ///<param name="timeZoneId">The time zone id; the current user's time zone is used when not positive.</param>
        ///<returns>A formatted DateTime ready to be displayed in HTML reports date-time controls.</returns>
        public static string FormatDateTimeValue(PageController viewer, DateTime value, string format, string cultureName, int timeZoneId)
        {
            string result = ResourceStrings.ea(388);

            // DateTime.MinValue stands for no date and returns ea(388) unchanged.
            if (value != DateTime.MinValue)
            {
                // A positive timeZoneId converts with that zone, while 0 or a negative id uses the
                // current user's zone. The conversion runs before the try block, so its exceptions
                // are not caught here.
                if (timeZoneId > 0)
                {
                    value = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(timeZoneId), value);
                }
                else
                {
                    // user one
                    value = viewer.CurrentUserTimeZone.ToLocalTime(value);
                }

                try
                {
                    // An empty format uses ea(1327). Composite formatting and culture handling
                    // work as in FormatValue, and a failure falls back to value.ToString(ea(232))
                    // in the current culture.
                    if (!string.IsNullOrEmpty(cultureName))
                        result = viewer.Server.HtmlEncode(string.Format(System.Globalization.CultureInfo.CreateSpecificCulture(cultureName), (string.IsNullOrEmpty(format) ? ResourceStrings.ea(1327) : format), value));
                    else
                        result = viewer.Server.HtmlEncode(string.Format((string.IsNullOrEmpty(format) ? ResourceStrings.ea(1327) : format), value));
                }
                catch
                {
                    result = viewer.Server.HtmlEncode(value.ToString(ResourceStrings.ea(232)));
                }
            }

            return result;
        }
        
        ///<summary>
        ///Retrieves the reporting UI object required properties values to run the reporting engine object.
        ///</summary>
        ///<param name="viewer">The handle to the viewer page instance</param>
        ///<param name="isScheduledTasks">true when running under a scheduled tasks context.</param>
        ///<returns>An object corresponding to a set of workflow properties.</returns>
        public static Selnotec.Workflow.Engine.WorkflowsProperties BuildWorkflowsProperties(PageController viewer, bool isScheduledTasks)
        {
            // Most properties copy a viewer property of the same or a similar name. The exceptions
            // are the resources path, the scheduled-task flag taken from the argument, the macro
            // labels, and PortalUrl, which is ApplicationUrl followed by ea(1329).
            Selnotec.Workflow.Engine.WorkflowsProperties properties = new Selnotec.Workflow.Engine.WorkflowsProperties();

            properties.DatabaseConnectionString = viewer.DatabaseConnectionString;
            properties.DatabaseProviderName = viewer.DatabaseProviderName;

            properties.EngineServiceImpersonificationUsername = viewer.EngineServiceImpersonificationUsername;

            // The ea(1328) path is resolved against the application with ResolveUrl and then
            // mapped to a physical path with Server.MapPath.
            properties.ApplicationGlobalResourcesPath = viewer.Server.MapPath(viewer.ResolveUrl(ResourceStrings.ea(1328)));
            properties.ApplicationHostUrl = viewer.ApplicationHostUrl;
            properties.ApplicationServerResponseDownloadFiles = viewer.ApplicationServerResponseDownloadFiles;

            // application email settings
            properties.ApplicationSmtpServer = viewer.ApplicationSmtpServer;
            properties.ApplicationSmtpServerTimeout = viewer.ApplicationSmtpServerTimeout;
            properties.ApplicationSmtpPort = viewer.ApplicationSmtpPort;
            properties.ApplicationSmtpUsername = viewer.ApplicationSmtpUsername;
            properties.ApplicationSmtpPassword = viewer.ApplicationSmtpPassword;
            properties.ApplicationSmtpEnableSsl = viewer.ApplicationSmtpEnableSsl;

            properties.ApplicationUrl = viewer.ApplicationUrl;
            properties.ApplicationWebServiceProxiesPath = viewer.ApplicationWebServicesProxiesPath;
            properties.ApplicationSecurityPasswordManagementMode = viewer.ApplicationSecurityPasswordManagementMode;
            properties.ApplicationSecurityPasswordSymmetricEncryptionMode = viewer.ApplicationSecurityPasswordSymmetricEncryptionMode;
            properties.ApplicationSecurityPasswordSymmetricEncryptionKey = viewer.ApplicationSecurityPasswordSymmetricEncryptionKey;
            properties.EngineCountryDaysOff = viewer.EngineCountryDaysOff;
            properties.EngineDataSetPath = viewer.EngineDataSetPath;
            properties.EngineMaxActivityInstancePerProcessInstance = viewer.EngineMaxActivityInstancePerProcessInstance;
            properties.EngineSpecialDaysOff = viewer.EngineSpecialDaysOff;
            properties.EngineTraceMode = viewer.EngineTraceMode;
            properties.EngineWeekDaysOff = viewer.EngineWeekDaysOff;
            properties.EngineWorkHourEnd = viewer.EngineWorkHourEnd;
            properties.EngineWorkHourStart = viewer.EngineWorkHourStart;
            properties.EngineWorkHourTimeZone = viewer.EngineWorkHourTimeZone;
            properties.EngineSelfServiceDataAssignExceptionEnabled = viewer.EngineSelfServiceDataAssignExceptionEnabled;
            properties.EngineNotificationAllowSelfNotify = viewer.EngineNotificationAllowSelfNotify;
            properties.EngineNotificationDefaultLanguage = viewer.EngineNotificationDefaultLanguage;
            properties.EngineNotificationDefaultSender = viewer.EngineNotificationDefaultSender;
            properties.EngineNotificationDefaultReplyTo = viewer.EngineNotificationDefaultReplyTo;
            properties.EngineNotificationEmailTemplatePath = viewer.EngineNotificationTemplatePath;
            properties.EngineNotificationEnabled = viewer.EngineNotificationEnabled;
            properties.EngineNotificationMaxNotifiedUser = viewer.EngineNotificationMaxNotifiedUser;
            properties.EngineNotificationMaxFileAttSize = viewer.EngineNotificationMaxFileAttSize;
            properties.EngineServiceInactiveDelegationLifespan = viewer.EngineServiceInactiveDelegationLifespan;
            properties.EngineServiceInactiveRequestLifespan = viewer.EngineServiceInactiveRequestLifespan;
            properties.EngineServiceSystemActivitiesTimeOut = viewer.EngineServiceSystemActivitiesTimeOut;

            properties.IsWfgScheduledTasks = isScheduledTasks;
            // A new label table is built for each call rather than shared between property
            // objects.
            properties.MacroLabelCollection = GetMacroLabels(viewer);
            properties.PortalUrl = (viewer.ApplicationUrl + ResourceStrings.ea(1329));
            properties.PortalUniqueLanguage = viewer.PortalUniqueLanguage;

            return properties;
        }
    }
}
