/*
 * Helper for the reports pages: it writes debug traces to fixed files under C:\temp, writes HTML
 * and inline JavaScript through a PageController, reshapes DataSet tables, turns the posted
 * relevant-data filter form into SQL fragments, and formats values for display. The page-building
 * methods write straight to the controller's output, so the order of calls is the order of the
 * markup. BuildDataRelevantSection and BuildRelevantDataSetFromForm work as a pair: the first
 * renders rows whose repeated field names post back as comma-joined lists, and the second splits
 * those lists by position and can feed its table back to the first. The only shared state is the
 * static list of names already traced by DEBUGONCE. GetWorkflowProperties collects controller
 * settings together with GetCurrentBaseUrl and GetMacrosLabelCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Globalization;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Reports;

namespace Selnotec.Workflow.Web.UI.Reports
{
    /// <summary>
    /// Stateless apart from flowPassed; every member is static, and most methods take the
    /// PageController they read request data from or write markup to.
    /// </summary>
    internal class Helper
    {
        /// <summary>
        /// Names already written by DEBUGONCE, compared with ArrayList.Contains, so matching is
        /// case-sensitive string equality. It stays null until DEBUGONCE or DEBUG() first runs, and
        /// because it is static it lives as long as the process and is shared by every request.
        /// </summary>
        private static ArrayList flowPassed;

        #region debug routines

        /// <summary>
        /// Efface les traces du Flux
        /// </summary>
        public static void DEBUG()
        {
            // Replacing the list makes DEBUGONCE write every name again after a reset.
            flowPassed = new ArrayList();
            // The second argument false truncates the file, so the reset header becomes its only
            // line.
            StreamWriter oSW = new StreamWriter(@"C:\temp\Debugfile_reports.txt", false, Encoding.UTF8);
            oSW.WriteLine("DebugFile reseted on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
            oSW.Flush();
            oSW.Close();
        }

        /// <summary>
        /// Flux de print pour le debug. N'écrit que 1 fois le callStackFunction
        /// </summary>
        /// <param name="flowName"></param>
        public static void DEBUGONCE(string flowName)
        {
            // DEBUGONCE can run before DEBUG() has ever been called, so the list is created on
            // first use.
            if (flowPassed == null)
            {
                flowPassed = new ArrayList();
            }

            // A name is written only the first time it is seen; later calls with the same string
            // do nothing until DEBUG() clears the list. A null flowName is stored once and sent to
            // DEBUG(null), which truncates the file instead of appending to it.
            if (!flowPassed.Contains(flowName))
            {
                flowPassed.Add(flowName);
                DEBUG(flowName);
            }
        }

        /// <summary>
        /// Ecrit une ligne dans les traces du Flux (les efface si null)
        /// </summary>
        /// <param name="strToWrite"></param>
        public static void DEBUG(string strToWrite)
        {
            StreamWriter oSW;
            // Null is the reset signal: the file is reopened in overwrite mode and gets only the
            // header line.
            if (strToWrite == null)
            {
                oSW = new StreamWriter(@"C:\temp\Debugfile_reports.txt", false, Encoding.UTF8);
                oSW.WriteLine("DebugFile reseted on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                // Any non-null string, including an empty one, is appended after a timestamp.
                oSW = new StreamWriter(@"C:\temp\Debugfile_reports.txt", true, Encoding.UTF8);
                oSW.WriteLine(DateTime.Now.ToString("d/M/yyyy hh:mm:ss.fff") + ": " + strToWrite);
            }
            // Each call opens, writes and closes the file, so no handle stays open between calls
            // and the file is complete after each write.
            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        /// <summary>
        /// Ecrit les clés et valeurs d'une hashtable dans les traces du Flux
        /// </summary>
        /// <param name="hashtable"></param>
        public static void DEBUG(Hashtable hashtable)
        {
            // Each key is written as its own DEBUG line; a null value makes
            // hashtable[o].ToString() throw before that entry is written.
            foreach (object o in hashtable.Keys)
            {
                DEBUG("Key:" + o.ToString() + " Value:" + hashtable[o].ToString());
            }
        }

        /// <summary>
        /// Genere un fichier de debug comprenant le pattern et les groups d'une regex
        /// </summary>
        /// <param name="oRegExp"></param>
        /// <param name="expression">l'expression à traiter</param>
        public static void DEBUG(Regex oRegExp, string expression)
        {
            // Appends, so the regex dump follows whatever the string overloads have already
            // written to the same file.
            StreamWriter oSW = new StreamWriter(@"C:\temp\Debugfile_reports.txt", true, Encoding.UTF8);
            oSW.WriteLine("");
            oSW.WriteLine("Pattern : " + oRegExp.ToString());
            // Reading Count runs the regex over the whole expression before any match is printed.
            MatchCollection matches = oRegExp.Matches(expression);
            oSW.WriteLine("Match count : " + matches.Count.ToString());
            int indexMatch = 0;

            foreach (Match m in matches)
            {
                // The post-increment gives 0-based indices, so the first match prints as Match[0].
                oSW.WriteLine("  Match[" + indexMatch++.ToString() + "] Value : " + m.Value);
                oSW.WriteLine("  Group count : " + m.Groups.Count.ToString());

                int indexGroup = 0;
                // Groups always includes group 0, the whole match. For example, pattern (a)(b) on
                // "ab" writes Group count 3, with Group[0] "ab", Group[1] "a" and Group[2] "b".
                foreach (Group g in m.Groups)
                {
                    oSW.WriteLine("    Group[" + indexGroup++.ToString() + "] value : " + g.Value);
                }
            }

            oSW.WriteLine("");
            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        /// <summary>
        /// Genere un fichier de debug comprenant la valeur et les groups d'un Match
        /// </summary>
        /// <param name="match"></param>
        public static void DEBUG(Match match)
        {
            // Same layout as the regex overload but for one match, and without the pattern or the
            // match index.
            StreamWriter oSW = new StreamWriter(@"C:\temp\Debugfile_reports.txt", true, Encoding.UTF8);
            oSW.WriteLine("");
            oSW.WriteLine("  Match Value : " + match.Value);
            oSW.WriteLine("  Group count : " + match.Groups.Count.ToString());

            int indexGroup = 0;
            // The index restarts at 0 for each call, and group 0 is the full match value.
            foreach (Group g in match.Groups)
            {
                oSW.WriteLine("    Group[" + indexGroup++.ToString() + "] value : " + g.Value);
            }

            oSW.WriteLine("");
            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        /// <summary>
        /// Genere un fichier HTML de debug comprenant les tables d'un dataset
        /// </summary>
        /// <param name="dataSet"></param>
        public static void DEBUG(DataSet dataSet)
        {
            // Overwrite mode: each call starts a new HTML document in DebugDataSet.htm.
            DEBUG(dataSet, false);
        }

        /// <summary>
        /// Genere un fichier HTML de debug comprenant les tables d'un dataset (append possible)
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="append"></param>
        public static void DEBUG(DataSet dataSet, bool append)
        {
            // Goes to a separate HTML file from the text trace; all three HTML overloads share
            // that file.
            StreamWriter oSW = new StreamWriter(@"C:\temp\DebugDataSet.htm", append, Encoding.UTF8);

            // Only the first, non-append write emits the html and body opening tags, and no
            // closing tags are ever written, so later appended sections follow on inside the same
            // body.
            if (append)
                oSW.WriteLine("<br><br>DebugDataSet append on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");
            else
                oSW.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/HTML; charset=utf-8\" /></head><body>DebugDataSet created on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");

            foreach (DataTable dataTable in dataSet.Tables)
            {
                // One bordered table per DataTable: a header row of column names, then one row per
                // DataRow.
                oSW.WriteLine("<br>Table:" + dataTable.TableName + " RecordCount:" + dataTable.Rows.Count.ToString() + " <br><table border=1><tr>");
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    oSW.WriteLine("<td>" + dataColumn.ColumnName + "</td>");
                }
                oSW.WriteLine("</tr>");

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    oSW.WriteLine("<tr>");
                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        // Values go through ToString and are written unchanged, so DBNull gives an
                        // empty cell.
                        oSW.WriteLine("<td>" + dataRow[i].ToString() + "</td>");
                    }
                    oSW.WriteLine("</tr>");
                }

                oSW.WriteLine("</table>");
            }

            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        /// <summary>
        /// Genere un fichier HTML de debug comprenant une datatable (append possible)
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="append"></param>
        public static void DEBUG(DataTable dataTable, bool append)
        {
            // Same layout as the DataSet overload, for a single table, with its own heading text.
            StreamWriter oSW = new StreamWriter(@"C:\temp\DebugDataSet.htm", append, Encoding.UTF8);

            if (append)
                oSW.WriteLine("<br><br>DebugDataTable append on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");
            else
                oSW.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/HTML; charset=utf-8\" /></head><body>DebugDataTable created on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");

            oSW.WriteLine("<br>Table:" + dataTable.TableName + " RecordCount:" + dataTable.Rows.Count.ToString() + " <br><table border=1><tr>");
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                oSW.WriteLine("<td>" + dataColumn.ColumnName + "</td>");
            }
            oSW.WriteLine("</tr>");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                oSW.WriteLine("<tr>");
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    oSW.WriteLine("<td>" + dataRow[i].ToString() + "</td>");
                }
                oSW.WriteLine("</tr>");
            }

            oSW.WriteLine("</table>");


            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        /// <summary>
        /// Genere un fichier HTML de debug comprenant un dataRow (append possible)
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="append"></param>
        public static void DEBUG(DataRow dataRow, bool append)
        {
            // Writes the schema of the row's parent table as the header, then one data row; no
            // record count is printed.
            StreamWriter oSW = new StreamWriter(@"C:\temp\DebugDataSet.htm", append, Encoding.UTF8);

            if (append)
                oSW.WriteLine("<br><br>DebugDataRow append on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");
            else
                oSW.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/HTML; charset=utf-8\" /></head><body>DebugDataRow created on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture) + "<br>");


            oSW.WriteLine("<br>Table:" + dataRow.Table.TableName + "<br><table border=1><tr>");
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                oSW.WriteLine("<td>" + dataColumn.ColumnName + "</td>");
            }
            oSW.WriteLine("</tr>");

            oSW.WriteLine("<tr>");
            // Loops over the parent table's columns, so the row must still belong to a table; a
            // detached row has no Table to read.
            for (int i = 0; i < dataRow.Table.Columns.Count; i++)
            {
                oSW.WriteLine("<td>" + dataRow[i].ToString() + "</td>");
            }
            oSW.WriteLine("</tr>");

            oSW.WriteLine("</table>");


            oSW.Flush();
            oSW.Close();
            oSW = null;
        }

        #endregion debug routines

        /// <summary>
        /// Opens the report page body and writes the title bar with a two-choice switch between the
        /// activity and data reports. The report name is compared with Equals, so only the exact
        /// strings ACTIVITY and DATA mark a choice as checked; any other value leaves both
        /// unchecked and both clickable, and a null name throws.
        /// </summary>
        public static void BuildHeader(PageController pageController, string selectedReportName)
        {
            string title = null;

            // The title comes from the label resources, not from a parameter.
            title = pageController.GetLabel("StatisticsHeaderTitle");

            pageController.Write("<body class=\"ReportPage\">");
            pageController.Write("<table class=\"SearchFormTitleHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellIcon\">", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellTitle\">", false);
            pageController.Write("<span class=\"Title\">" + title + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellOption\">", false);
            // The checked radio gets no onclick. The other one sets QUERY on FORM_FILTER and
            // submits it: the activity choice posts STATISTICS, not ACTIVITY, and the data choice
            // posts DATA. clearFilterForm() runs before the submit.
            string content =
                "<div id=\"statsRadio\" class=\"switchRadio\">" +

                "<input id=\"activityRadio\" class=\"RadioButton\" " +
                (selectedReportName.Equals("ACTIVITY") ? " checked=\"checked\"" : "onclick=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='STATISTICS';clearFilterForm();document.getElementById('FORM_FILTER').submit();}\"") +
                " type=\"radio\" >" +
                "<label for=\"activityRadio\">" + pageController.GetLabel("StatisticsTitleTabActivity") + "</label>" +

                "<input id=\"dataRadio\" class=\"RadioButton\" " +
                (selectedReportName.Equals("DATA") ? " checked=\"checked\"" : "onclick=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='DATA';clearFilterForm();document.getElementById('FORM_FILTER').submit();}\"") +
                " type=\"radio\" >" +
                "<label for=\"dataRadio\">" + pageController.GetLabel("StatisticsTitleTabData") + "</label>" +

                "</div>";
            pageController.Write(content);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }

        /// <summary>
        /// Writes the body tag, a title and subtitle table, and a link bar. It has the same opening
        /// body tag as BuildHeader, so a page calls one or the other. The export links and the
        /// hidden iframe they target are written only for the DATA report.
        /// </summary>
        public static void BuildListHeader(PageController pageController, string selectedReportName, string title, string subTitle, bool isShareViewEnabled)
        {
            pageController.Write("<body class=\"ReportPage\">");

            pageController.Write("<table class=\"ReportTitleHeader\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Title and subtitle are inserted as given; the caller supplies ready-made HTML text.
            pageController.Write("<td class=\"CellTitle\"><span class=\"Title\"> " + title + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSubTitle\"><span class=\"SubTitle\">" + subTitle + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"ReportLinks\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
            // The report name sits inside a JavaScript string literal that is itself inside an
            // href attribute. It is therefore JavaScript-encoded first and attribute-encoded
            // second, and reversing that order would not match how the browser decodes it.
            pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_SEARCH').QUERY.value='" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(selectedReportName)) + "';document.getElementById('FORM_SEARCH').submit();}\" class=\"Link\">" + pageController.GetLabel("StatisticsRefineSearch") + "</a>", false);
            // The href does nothing on its own; the link can only be reached through its id
            // saveGridLink.
            pageController.Write("<a class=\"Link\" href=\"javascript:{void(0);}\" id=\"saveGridLink\">" + pageController.GetLabel("StatisticsSaveViewLink") + "</a>", false);
            // Export links apply only to DATA, and both kinds post FORM_EXPORT into the hidden
            // EXPORT_CSV_FRAME written at the end of this method.
            if (selectedReportName.Equals("DATA"))
            {
                // Exact, case-sensitive match: any other ReportsExportFormat, null included, gives
                // the text export, which sets EXPORT_TEXT instead of EXPORT_CSV.
                if (pageController.ReportsExportFormat == "CSV")
                {
                    pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_EXPORT').target='EXPORT_CSV_FRAME';document.getElementById('FORM_EXPORT').EXPORT_CSV.value='Y'; document.getElementById('FORM_EXPORT').submit();}\">" + pageController.GetLabel("DataMenuCSVExport") + "</a>", false);
                }
                else
                {
                    pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_EXPORT').target='EXPORT_CSV_FRAME';document.getElementById('FORM_EXPORT').EXPORT_TEXT.value='Y'; document.getElementById('FORM_EXPORT').submit();}\">" + pageController.GetLabel("DataMenuTextExport") + "</a>", false);
                }
            }
            // The print link first focuses the parent window's WFGEN_MAIN frame, so the frame
            // printed is WFGEN_MAIN rather than the window holding the link.
            pageController.Write("<a class=\"Link\" href=\"javascript:{window.parent.WFGEN_MAIN.focus();window.print();}\">" + pageController.GetLabel("ReportsMenuPrint") + "</a>", false);
            pageController.Write("</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // Written under the same DATA test as the export links, so those links always have
            // their target frame.
            if (selectedReportName.Equals("DATA"))
            pageController.Write("<iframe id=\"EXPORT_CSV_FRAME\" name=\"EXPORT_CSV_FRAME\" frameborder=\"0\" style=\"display:none\" src=\"about:blank\"></iframe>");
        }

        /// <summary>
        /// Créé une fonction JavaScript de synchronisation
        /// </summary>
        /// <param name="functionName">Nom de la fonction à créer</param>
        /// <param name="formName">Nom du formulaire à créer</param>
        /// <param name="FrameNameToRefresh">Cible du formulaire</param>
        /// <param name="customForm">
        /// Eléments supplémentaires du formulaire (optionnel)
        /// -->clé: nom de l'élément
        /// -->valeur : valeur de l'élément
        /// </param>
        /// <param name="customJSCode">Code JavaScript supplémentaire (optionnel)</param>
        /// <param name="customFormToRemove">
        /// Faire la liste d'éléments de la page qui ne seront pas repris dans le formulaire (optionnel)
        /// -->clé: nom de l'élément
        /// -->valeur : rien
        /// </param>
        /// <param name="requiredForm">
        /// Faire une liste d'éléments de la page requis dans le formulaire (optionnel)
        /// -->clé: nom de l'élément
        /// -->valeur : null : le controller sera chercher dans la page courante 
        ///             sinon on prendra la valeur transmise (la clé doit être optionel)
        /// </param>
        public static void CreateJsRefreshFunction(PageController pageController, string functionName, string formName, string FrameNameToRefresh, Hashtable customForm, string customJSCode, Hashtable customFormToRemove, Hashtable requiredForm)
        {
            // Writes a hidden POST form, plus a script function that submits it into
            // FrameNameToRefresh. The form action is ScriptPath plus the current query string, if
            // there is one. Its fields come in three passes: posted fields not listed in
            // customFormToRemove, then requiredForm entries for names not already replayed, then
            // every customForm entry. The function body is customJSCode followed by the submit.
            Hashtable originalForm = null;
            IDictionaryEnumerator modifiedForm = null;

            originalForm = new Hashtable();

            // BUILD FORM with parameter from last form 
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"" + formName + "\" action=\"" + pageController.ScriptPath + ((pageController.Request.ServerVariables.Get("QUERY_STRING") != string.Empty) ? "?" + HttpUtility.HtmlAttributeEncode(pageController.Request.ServerVariables.Get("QUERY_STRING")) : string.Empty) + "\" target=\"" + FrameNameToRefresh + "\">", false);

            // Prends toutes les valeurs du formulaire posté
            foreach (string paramName in pageController.Request.Form.Keys)
            {
                // Every posted field is kept unless it is named in customFormToRemove; only the
                // keys of that table matter, never its values.
                bool canBeAdded = true;

                if (customFormToRemove != null)
                {
                    canBeAdded = !customFormToRemove.ContainsKey(paramName);
                }

                if (canBeAdded)
                {
                    // The replayed value is the posted one as it stands, so the refreshed frame
                    // sees the same filter state as the current request.
                    pageController.RegisterHiddenField(paramName, pageController.Request.Form.Get(paramName));
                    // Records the names replayed, so the requiredForm pass below can tell which
                    // names are still missing.
                    originalForm.Add(paramName, pageController.Request.Form.Get(paramName));
                }
            }


            // requiredForm only fills gaps: a name that was posted keeps its posted value, and a
            // name removed through customFormToRemove is added back with the requiredForm value.
            if (requiredForm != null)
            {
                modifiedForm = requiredForm.GetEnumerator();
                while (modifiedForm.MoveNext())
                {
                    if (!originalForm.ContainsKey(modifiedForm.Key))
                    {
                        // The value is registered exactly as stored in the table.
                        pageController.RegisterHiddenField(modifiedForm.Key, modifiedForm.Value);
                    }
                }
            }


            // customForm entries are registered with no check against the fields already added. A
            // name that was also posted then appears twice in the form, and the browser posts both
            // values.
            if (customForm != null)
            {
                modifiedForm = customForm.GetEnumerator();
                while (modifiedForm.MoveNext())
                {
                    pageController.RegisterHiddenField(modifiedForm.Key, modifiedForm.Value);
                }
            }

            // The form is closed before the script, so the element the function looks up by id
            // already exists.
            pageController.Write("</form>");



            pageController.Write("<script>");
            // A name that already contains a parenthesis is used as the full signature. For
            // example, refresh(id) gives "function refresh(id) {", while refresh gives "function
            // refresh() {".
            pageController.Write("function " + functionName + (functionName.Contains("(") ? string.Empty : "()") + " {");
            // Runs before the submit, so this code can change the hidden fields just before they
            // are posted.
            pageController.Write(customJSCode);
            pageController.Write("\tdocument.getElementById('" + formName + "').submit();");
            pageController.Write("}");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Créé une url avec les paramètres envoyés
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string CreateQueryString(PageController pageController, string query)
        {
            // Builds ScriptPath?QUERY=query, then appends the non-empty form fields, then the
            // non-empty query-string fields. Both passes skip QUERY whatever its case. Nothing is
            // deduplicated: with Form A="x y" and QueryString A="z", B="", the result ends
            // "&A=x+y&A=z", with the form value first.
            StringBuilder urlBuilder = new StringBuilder();

            urlBuilder.Append(pageController.ScriptPath);

            // Primary key
            urlBuilder.Append("?QUERY=");
            // The query value and the keys are appended as given; only the values go through
            // UrlEncode.
            urlBuilder.Append(query);

            // Request.Form overrides Request.QueryString
            foreach (string key in pageController.Request.Form.AllKeys)
            {
                if (!key.Equals("QUERY", StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(pageController.Request.Form.Get(key)))
                {
                    urlBuilder.Append("&");
                    urlBuilder.Append(key);
                    urlBuilder.Append("=");
                    // Server.UrlEncode writes a space as '+', as in the example above.
                    urlBuilder.Append(pageController.Server.UrlEncode(pageController.Request.Form.Get(key)));
                }
            }

            // Request.QueryString does not override Request.Form
            foreach (string key in pageController.Request.QueryString.AllKeys)
            {
                if (!key.Equals("QUERY", StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(pageController.Request.QueryString.Get(key)))
                {
                    urlBuilder.Append("&");
                    urlBuilder.Append(key);
                    urlBuilder.Append("=");
                    // The query-string pass runs second, so a name present in both collections is
                    // listed twice, with the form value first.
                    urlBuilder.Append(pageController.Server.UrlEncode(pageController.Request.QueryString.Get(key)));
                }
            }

            return urlBuilder.ToString();
        }

        /// <summary>
        /// Serialiser un dataSet en XML
        /// </summary>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public static string SerializeDataSet(DataSet dataSet)
        {
            // Serialises the whole DataSet, schema included, to a string; BuildChartHtml stores
            // that string in a hidden field.
            TextWriter sw = null;
            StringBuilder data = new StringBuilder();

            // The StringWriter writes into data, so the XML is read from the builder afterwards
            // and not from the writer.
            sw = new StringWriter(data);

            // WriteSchema puts the XSD inline, so whoever reads the string back can rebuild the
            // column types and not only the values.
            dataSet.WriteXml(sw, System.Data.XmlWriteMode.WriteSchema);

            return data.ToString();
        }

        /// <summary>
        /// Print chart HTML
        /// </summary>
        /// <param name="pageController"></param>
        /// <param name="dataSet"></param>
        public static void BuildChartHtml(PageController pageController, string prefixName, DataSet dataSet)
        {
            // Temporary Loading panel (display waiting message)
            pageController.Write("<div id=\"" + prefixName + "LoadingMessage\" class=\"DivLoadingMessage\">");
            // Writes a loading panel, three hidden fields and a hidden iframe, all named from
            // prefixName; the prefix must be different for each chart on a page or ids clash. For
            // example, Chart1 gives Chart1LoadingMessage, Chart1Data, Chart1IsLoaded,
            // Chart1LastView and Chart1IFrame. The iframe calls onLoadFrame('Chart1') when it
            // loads.
            pageController.Write("<table class=\"LoadingMessage\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // The loader image path is the controller's images folder plus a fixed file name.
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");

            // The serialised DataSet travels with the page, so the chart data is posted from this
            // field rather than reloaded.
            pageController.RegisterHiddenField(prefixName + "Data", Helper.SerializeDataSet(dataSet));
            // IsLoaded and LastView start empty.
            pageController.RegisterHiddenField(prefixName + "IsLoaded", "");
            pageController.RegisterHiddenField(prefixName + "LastView", "");

            // Result
            pageController.Write("<iframe frameborder=\"0\" name=\"" + prefixName + "IFrame\" id=\"" + prefixName + "IFrame\" src=\"about:blank\" marginheight=\"0\" marginwidth=\"0\" scrolling=\"no\" height=\"330px\" width=\"100%\" style=\"display:none;margin-top:3px;border:solid 1px #D5D5D5;\" onload=\"onLoadFrame('" + prefixName + "');\"></iframe>", false);
        }

        /// <summary>
        /// Print chart HiddenForm
        /// </summary>
        /// <param name="pageController"></param>
        public static void BuildChartHiddenForm(PageController pageController)
        {
            // A single shared form posting to ReportsChartServiceUrl; every field is registered
            // empty.
            pageController.Write("<form name=\"HiddenChartForm\" id=\"HiddenChartForm\" action=\"" + pageController.ReportsChartServiceUrl + "\" method=\"post\">");
            pageController.RegisterHiddenField("CHART_TITLE", "");
            pageController.RegisterHiddenField("DATA", "");
            pageController.RegisterHiddenField("DATA_COLUMN_INDEX", "");
            pageController.RegisterHiddenField("TEMPLATE_PATH", "");
            pageController.RegisterHiddenField("TEMPLATE_PARENT1_PATH", "");
            pageController.RegisterHiddenField("TEMPLATE_PARENT2_PATH", "");
            pageController.Write("</form>");
        }

        /// <summary>
        /// Applique une limite maximum de lignes (avec duplications) à la table souhaitée
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="tableName"></param>
        /// <param name="limit"></param>
        public static void ApplyDataTableRowsLimit(DataSet dataSet, string tableName, int limit)
        {
            // Keeps only the first limit rows of a table as its DefaultView shows them, so any
            // RowFilter and Sort already on that view decide which rows survive. The table is
            // rebuilt and replaced in the DataSet.
            DataTable sourceTable = null;
            DataTable targetTable = null;

            // A limit of zero or less returns at once and leaves the table as it is.
            if (limit < 1)
                return;

            // The table must exist; a missing name makes Tables[tableName] null and the
            // DefaultView access throws.
            sourceTable = dataSet.Tables[tableName].DefaultView.ToTable();

            // Clone copies columns and constraints but no rows. The name is set again explicitly
            // because the replacement must carry the exact name callers look up.
            targetTable = sourceTable.Clone();
            targetTable.TableName = tableName;

            // Protect limit value
            if (limit > sourceTable.Rows.Count)
                limit = sourceTable.Rows.Count;

            // After clamping, limit is at most the row count. For example, 250 rows with limit 100
            // keep view rows 0 to 99; with limit 500, all 250 rows are copied into the new table.
            for (int i = 0; i < limit; i++)
            {
                // Copying ItemArray creates new rows owned by targetTable; rows cannot be moved
                // from one table to another.
                targetTable.Rows.Add(sourceTable.Rows[i].ItemArray);
            }

            // Le DataSet n'autorise pas les tables portant le même nom
            dataSet.Tables.Remove(tableName);

            // The replacement is added last, so its index in Tables changes. Code that looks up
            // tables by position sees a new order, and the new table starts with an empty
            // DefaultView filter and sort.
            dataSet.Tables.Add(targetTable);
        }

        /// <summary>
        /// Sorts a table physically by applying a Sort to its DefaultView, copying the rows in view
        /// order into a new table, and swapping it in. Defaults: the first table, the first column
        /// and ASC.
        /// </summary>
        public static void SortDataTable(DataSet dataSet, string tableName, string sortBy, string order)
        {
            DataTable sourceTable = null;
            DataTable targetTable = null;

            // Because the swapped-in table goes to the end of Tables, a second call with an empty
            // name can pick a different first table when the DataSet holds several.
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = dataSet.Tables[0].TableName;
            }

            if (string.IsNullOrEmpty(order))
            {
                order = "ASC";
            }

            // Check if empty column
            if (string.IsNullOrEmpty(sortBy))
            {
                // The brackets allow a first column name that contains spaces or other characters
                // the sort syntax would otherwise reject.
                sortBy = "[" + dataSet.Tables[tableName].Columns[0].ColumnName + "]";
            }

            // Check if there is a coma
            if (sortBy.Contains(","))
            {
                // The direction is applied to every column in the list. For example, "A,B" with
                // DESC becomes "A DESC, B DESC": the split gives A and B, joining them with "
                // DESC, " gives "A DESC, B", and the final direction is then appended.
                dataSet.Tables[tableName].DefaultView.Sort = string.Join(" " + order + ", ", sortBy.Split(new char[] { ',' })) + " " + order;
            }
            else
            {
                // For a single column the result is, for example, "[Name] ASC".
                dataSet.Tables[tableName].DefaultView.Sort = sortBy + " " + order;
            }

            // ToTable materialises the rows in the view's sorted order, and that order is what the
            // rebuilt table keeps.
            sourceTable = dataSet.Tables[tableName].DefaultView.ToTable();

            targetTable = sourceTable.Clone();
            targetTable.TableName = tableName;

            // Rows are copied again into a table named tableName, as in ApplyDataTableRowsLimit.
            foreach (DataRow row in sourceTable.Rows)
            {
                targetTable.Rows.Add(row.ItemArray);
            }

            // Le DataSet n'autorise pas les tables portant le même nom
            dataSet.Tables.Remove(tableName);

            // Moves the table to the last index, as in ApplyDataTableRowsLimit.
            dataSet.Tables.Add(targetTable);
        }

        /// <summary>
        /// Build DataRelevant data section for filter panel area
        /// Read data from a dataSource or from targetForm field on the same Web form
        /// </summary>
        /// <param name="pageController"></param>
        /// <param name="dataSource"></param>
        public static void BuildDataRelevantSection(PageController pageController, DataSet dataSource)
        {
            // Renders the relevant-data filter table: one editable row per condition, a hidden
            // template row with DUMMY_ names for adding conditions, and script globals for the row
            // counters. The conditions come from the posted form when NEWPROCESS is FALSE and that
            // form yields ParamsSourceRelevantData. Otherwise they are the dataSource rows whose
            // DISP_SEARCH is Y, each starting with AND.
            string dataType = "";
            string dataName = "";
            string dataDescription = "";
            string selectedValue = "";

            string sqlOperator = "";
            string defaultValue = "";
            string operatorType = null;
            string textValue = null;
            string op1 = "";
            string op2 = "";
            string row = "";
            int rowIndex = 0;

            KeyedList dataTypeSQLItems = null;
            KeyedList operatorTextItems = null;
            KeyedList operatorNumericItems = null;
            KeyedList dataNames = null;

            DataTable loadTable = null;
            DataSet loadDataSet = null;


            // GetHttpParameter defaults to TRUE, so a missing parameter counts as a new process
            // and no posted conditions are read.
            if (pageController.GetHttpParameter("NEWPROCESS", "TRUE") == "FALSE")
            {
                // May return null, for example when NAMEDATA is empty or REFRESH_DATA is Y; the
                // check on ParamsSourceRelevantData below then falls back to dataSource.
                loadDataSet = BuildRelevantDataSetFromForm(pageController);
            }

            // set Operator Text
            operatorTextItems = new KeyedList();
            // These keys are SQL templates. BuildRelevantDataSetFromForm accepts only the same
            // strings, trailing spaces included, so a change here must be made there too. The
            // empty first entry gives a blank choice.
            operatorTextItems.Add("", "");
            operatorTextItems.Add("='{0}'", pageController.GetLabel("FilterFormValueEqual"));
            operatorTextItems.Add("<>'{0}'", pageController.GetLabel("FilterFormValueDifferent"));
            operatorTextItems.Add("like '{0}' ", pageController.GetLabel("FilterFormValueContain"));
            operatorTextItems.Add("not like '{0}' ", pageController.GetLabel("FilterFormValueNotContains"));
            operatorTextItems.Add("is not null", pageController.GetLabel("FilterFormValueNotEmpty"));
            operatorTextItems.Add("is null", pageController.GetLabel("FilterFormValueEmpty"));

            // set Operator Numeric
            operatorNumericItems = new KeyedList();
            // Numeric templates carry no quotes (={0} rather than ='{0}'), so the posted operator
            // alone tells numeric comparisons apart from text ones.
            operatorNumericItems.Add("", "");
            // The captions here are the bare symbols; only the null tests use labels.
            operatorNumericItems.Add("={0}", "=");  // differ from SQL Comparaison
            operatorNumericItems.Add(">{0}", ">");
            operatorNumericItems.Add("<{0}", "<");
            operatorNumericItems.Add(">={0}", ">=");
            operatorNumericItems.Add("<={0}", "<=");
            operatorNumericItems.Add("<>{0}", "<>");
            operatorNumericItems.Add("is not null", pageController.GetLabel("FilterFormValueNotEmpty"));
            operatorNumericItems.Add("is null", pageController.GetLabel("FilterFormValueEmpty"));

            // set SQLOperator Comparaison SQL
            dataTypeSQLItems = new KeyedList();
            // BuildRelevantDataSetFromForm builds SQL only for the values AND and OR, so these
            // keys must stay as they are.
            dataTypeSQLItems.Add("AND", pageController.GetLabel("FilterFormValueAnd"));
            dataTypeSQLItems.Add("OR", pageController.GetLabel("FilterFormValueOr"));

            // Maps "TYPE;NAME" keys to descriptions; it fills each row's name select and, later,
            // the template row's list.
            dataNames = new KeyedList();

            // cas des relevant data variables de session venant du Gadget
            pageController.Write("<table class=\"RelevantData\" cellspacing=\"0\" cellpadding=\"0\">");
            // With no dataSource, no condition rows are written, dataNames stays empty and only
            // the template row appears.
            if (dataSource != null)
            {
                foreach (DataRow r in dataSource.Tables[0].Rows)
                {
                    dataName = DataAccess.GetStringFieldValue(r, "NAME", "");
                    dataType = DataAccess.GetStringFieldValue(r, "ID_DATATYPE", "");
                    dataDescription = DataAccess.GetStringFieldValue(r, "DESCRIPTION", "");

                    // Composite key, for example "NUMERIC;Amount". BuildRelevantDataSetFromForm
                    // splits it on ';', taking element 0 as the type and element 1 as the name.
                    row = dataType + ";" + dataName;

                    // When the same key appears twice, the first row's description is kept.
                    if (!dataNames.Contains(row))
                    {
                        dataNames.Add(row, dataDescription);
                    }
                }



                // Posted conditions take priority, so a returned form shows what the user entered
                // rather than the defaults.
                if (loadDataSet != null && loadDataSet.Tables.Contains("ParamsSourceRelevantData"))
                {
                    loadTable = loadDataSet.Tables["ParamsSourceRelevantData"];
                }
                else
                {
                    // The RowFilter is set on the shared DefaultView of dataSource.Tables[0] and
                    // stays in place after this method returns.
                    dataSource.Tables[0].DefaultView.RowFilter = "DISP_SEARCH = 'Y'";
                    loadTable = dataSource.Tables[0].DefaultView.ToTable();
                }


                // operatorType, textValue, op1 and op2 are not reset for each row. They change
                // only when COMPARISON_OPERATOR exists: DATETIME rows update op1 and op2, other
                // rows update textValue. Without that column all of them keep their earlier
                // values.
                foreach (DataRow r in loadTable.Rows)
                {
                    dataName = DataAccess.GetStringFieldValue(r, "NAME", "");
                    dataType = DataAccess.GetStringFieldValue(r, "ID_DATATYPE", "");

                    selectedValue = dataType + ";" + dataName;

                    if (loadTable.Columns.Contains("COMPARISON_OPERATOR"))
                    {
                        operatorType = DataAccess.GetStringFieldValue(r, "COMPARISON_OPERATOR", "");

                        // Stored dates are redisplayed as short date strings when
                        // DateTime.TryParse accepts them under the current culture; text that does
                        // not parse is shown as it is.
                        if (dataType == "DATETIME")
                        {
                            op1 = DataAccess.GetStringFieldValue(r, "VALUE1", "");
                            DateTime dt;
                            if (DateTime.TryParse(op1, out dt))
                            {
                                op1 = dt.ToShortDateString();
                            }
                            op2 = DataAccess.GetStringFieldValue(r, "VALUE2", "");
                            if (DateTime.TryParse(op2, out dt))
                            {
                                op2 = dt.ToShortDateString();
                            }
                        }
                        else
                        {
                            textValue = DataAccess.GetStringFieldValue(r, "VALUE1", "");
                        }
                    }

                    // Only posted conditions carry their own AND or OR; default rows are written
                    // with AND selected.
                    if (loadTable.TableName.Equals("ParamsSourceRelevantData", StringComparison.OrdinalIgnoreCase))
                    {
                        sqlOperator = DataAccess.GetStringFieldValue(r, "SQL_FILTER_CONDITION", "");
                    }
                    else
                    {
                        sqlOperator = "AND";
                    }

                    // Row ids follow loop order (RelevantData_0, RelevantData_1 and so on), and
                    // rowIndex changes only at the end of the loop, so ids match row positions.
                    pageController.Write("<tr class=\"Row\" id=\"RelevantData_" + rowIndex.ToString() + "\">");
                    pageController.Write("<td class=\"CellValue\">", false);
                    // Every row uses the same names CHECKDATA, TYPESQL and NAMEDATA, so one post
                    // carries one value per row under each name. BuildRelevantDataSetFromForm
                    // splits each of these on ',' and pairs the pieces by position.
                    pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"CHECKDATA\" name=\"CHECKDATA\" CHECKED onclick=\"onCheckboxChange(this);delCount++;\"/>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">", false);
                    pageController.Write("<select class=\"Select\" id=\"TYPESQL\" name=\"TYPESQL\" >", false);
                    pageController.BuildSelectOptions(dataTypeSQLItems, sqlOperator);
                    pageController.Write("</select>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">", false);
                    pageController.Write("<select class=\"Select\" id=\"NAMEDATA\" name=\"NAMEDATA\" onClick=\"onClickDataName(this);\" onChange=\"onChangeDataName(this);\">", false);
                    // The select holds only the row's current choice: the value is HtmlEncoded
                    // through HttpUtility and the text through Server.HtmlEncode. The key must be
                    // present in dataNames for the description lookup.
                    pageController.Write("<option selected value=\"" + HttpUtility.HtmlEncode(selectedValue) + "\">" + pageController.Server.HtmlEncode(dataNames[selectedValue].ToString()) + "</option>");
                    pageController.Write("</select>", false);
                    pageController.Write("</td>");

                    // Date rows get per-row inputs VALUEDATA1_n and VALUEDATA2_n. They also get
                    // empty hidden VALUEDATA1, VALUEDATA2 and TYPECOMPARE fields, so they post
                    // under the same shared names as the other rows.
                    if (dataType == "DATETIME")
                    {
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionFilterFrom") + "</span>", false);
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);

                        // Both date inputs are named with rowIndex, so each date row posts its own
                        // pair in addition to the shared names.
                        pageController.Write("<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"VALUEDATA1_" + rowIndex.ToString() + "\" name=\"VALUEDATA1_" + rowIndex.ToString() + "\" value=\"" + HttpUtility.HtmlEncode(op1) + "\" onChange=\"\" onBlur=\"\">", false);

                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("FilterFormCaptionFilterTo") + "</span>", false);
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"VALUEDATA2_" + rowIndex.ToString() + "\" name=\"VALUEDATA2_" + rowIndex.ToString() + "\" value=\"" + HttpUtility.HtmlEncode(op2) + "\">", false);

                        pageController.Write("<input type=\"text\" style=\"display:none\" id=\"VALUEDATA1\" name=\"VALUEDATA1\" value=\"\" />");
                        pageController.Write("<input type=\"text\" style=\"display:none\" id=\"VALUEDATA2\" name=\"VALUEDATA2\" value=\"\" />");
                        pageController.Write("<input type=\"text\" style=\"display:none\" id=\"TYPECOMPARE\" name=\"TYPECOMPARE\" value=\"\" />");

                        pageController.Write("</td>");
                    }
                    else
                    {
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionOperator") + "</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<select class=\"Select\" name=\"TYPECOMPARE\" id=\"TYPECOMPARE\" style=\"Width:87px\">", false);
                        // Every type other than NUMERIC, an empty type included, gets the text
                        // operators; DATETIME rows never reach this branch.
                        if (dataType == "NUMERIC")
                        {
                            pageController.BuildSelectOptions(operatorNumericItems, operatorType);
                        }
                        else
                        {
                            pageController.BuildSelectOptions(operatorTextItems, operatorType);
                        }
                        pageController.Write("</select>", false);
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionValue") + " </span>", false);
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellValue\">", false);
                        // Only the numeric input is named VALUEDATA1.
                        if (dataType == "NUMERIC")
                        {
                            pageController.Write("<input class=\"InputText number\" name=\"VALUEDATA1\" id=\"VALUEDATA1\" style=\"Width:87px\" type=\"text\" maxlength=\"34\" value=\"" + HttpUtility.HtmlEncode(textValue) + "\" />", false);
                        }
                        else
                        {
                            // This input has no name or id, so the browser does not post it.
                            pageController.Write("<input class=\"InputText text\" style=\"Width:87px\" type=\"text\" maxlength=\"34\" value=\"" + HttpUtility.HtmlEncode(textValue) + "\" />", false);
                        }


                        // An empty VALUEDATA2 is written for every non-date row as well.
                        pageController.Write("<input class=\"InputText\" name=\"VALUEDATA2\" id=\"VALUEDATA2\" style=\"display:none\" type=\"text\" maxlength=\"34\" value=\"\" />", false);
                        pageController.Write("</span>", false);
                        pageController.Write("</td>");
                    }
                    pageController.Write("</tr>");

                    // Counts the rendered rows; it is also the suffix of the VALUEDATA1_n and
                    // VALUEDATA2_n names.
                    rowIndex++;
                }
            }

            //on insère le ligne cachée pour le clonage jsp
            pageController.Write("<tr class=\"Row\" id=\"Clone\">");
            // The template row's fields are all prefixed DUMMY_, and its checkbox and AND/OR
            // select are disabled, so they are not posted. Changing its name select calls
            // insertNewNode(this) and increments nbRelevantData.
            pageController.Write("<td class=\"CellValue\" id=\"TD_CHECKDATA\">", false);
            pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"DUMMY_CHECKDATA\" name=\"DUMMY_CHECKDATA\" CHECKED onclick=\"onCheckboxChange(this);delCount++;\"/ disabled>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" id=\"TD_TYPESQL\">", false);
            // The template always starts at AND, the same default as the condition rows built from
            // dataSource.
            pageController.Write("<select class=\"Select\" id=\"DUMMY_TYPESQL\" name=\"DUMMY_TYPESQL\" disabled>", false);
            pageController.BuildSelectOptions(dataTypeSQLItems, "AND");
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" id=\"TD_NAMEDATA\">", false);
            pageController.Write("<select class=\"Select\" id=\"DUMMY_NAMEDATA\" name=\"DUMMY_NAMEDATA\" onchange=\"insertNewNode(this);nbRelevantData++;\" >", false);

            // SET Empty values pour indiquer qu'il faut selecter une valeur
            if (dataNames.Count == 0)
            {
                // The placeholder key "--;--" keeps the TYPE;NAME shape with "--" on both sides.
                // It is added after the loop, so the condition rows above never show it.
                dataNames.Add("--;--", pageController.GetLabel("FilterFormValueSelect"));
            }
            else
            {
                // With real entries present, a placeholder with empty text goes first and is the
                // selected option, so no data name is chosen until the user picks one.
                dataNames.Insert(0, "--;--", "");
            }

            pageController.BuildSelectOptions(dataNames, "--;--");
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            //Datefrom
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATEFROM_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionFilterFrom") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATEFROM_VALUE\">", false);
            // These hidden DUMMY_ fields sit in cells that start hidden; the operator and value
            // cells below follow the same pattern.
            pageController.RegisterHiddenField("DUMMY_VALUEDATA1");
            pageController.Write("</td>");

            //Dateto
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATETO_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionFilterTo") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATETO_VALUE\">", false);
            pageController.RegisterHiddenField("DUMMY_VALUEDATA2");
            pageController.Write("</td>");

            // Operator
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_OPERATOR_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionOperator") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" id=\"TD_OPERATOR_VALUE\" style=\"display:none\">", false);
            // Both operator lists are written into the template, each with a blank first choice.
            pageController.Write("<select class=\"Select\" name=\"DUMMY_TYPECOMPARE_TEXT\" id=\"DUMMY_TYPECOMPARE_TEXT\" style=\"Width:87px\">", false);
            pageController.BuildSelectOptions(operatorTextItems, "");
            pageController.Write("</select>", false);
            pageController.Write("<select class=\"Select\" name=\"DUMMY_TYPECOMPARE_NUMERIC\" id=\"DUMMY_TYPECOMPARE_NUMERIC\" style=\"Width:87px\">", false);
            pageController.BuildSelectOptions(operatorNumericItems, "");
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            // Value
            pageController.Write("<td class=\"CellValue\" style=\"display:none\" id=\"TD_DATAVALUE_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionValue") + " </span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" style=\"display:none\" id=\"TD_DATAVALUE_VALUE\">", false);

            // defaultValue is written without encoding.
            pageController.Write("<input class=\"InputText\" style=\"Width:87px\" type=\"text\" id=\"DUMMY_VALUEDATA1\" name=\"DUMMY_VALUEDATA1\" maxlength=\"34\" value=\"" + defaultValue + "\" >", false);
            pageController.Write("<input class=\"InputText\" style=\"display:none\" type=\"text\" id=\"DUMMY_VALUEDATA2\" name=\"DUMMY_VALUEDATA2\" maxlength=\"34\" value=\"\" >", false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");

            // End
            pageController.Write("</tr>");
            pageController.Write("</table>");

            //Ajout des scripts pour gerer le traitement
            if (loadTable == null)
            {
                // With no loadTable the counter starts at 1, even when no condition row was
                // written.
                pageController.Write("<script>nbRelevantData = 1;</script>");
                pageController.Write("<script>delRow = '';</script>");
                pageController.Write("<script>delCount = 0;</script>");
            }
            else
            {
                // Starts the counter at the number of rows written: for example, 3 posted
                // conditions give nbRelevantData = 3, and an empty table gives 0. delRow and
                // delCount are reset in both branches.
                pageController.Write("<script>nbRelevantData = " + loadTable.Rows.Count.ToString() + ";</script>");
                pageController.Write("<script>delRow = '';</script>");
                pageController.Write("<script>delCount = 0;</script>");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sourceDataTable"></param>
        /// <param name="columnName"></param>
        /// <param name="rowFilter"></param>
        /// <returns></returns>
        public static StringCollection SelectUniqueValue(DataTable sourceDataTable, string columnName, string rowFilter)
        {
            // Returns the distinct string forms of a column over the rows that pass rowFilter, in
            // order of first appearance. DBNull becomes an empty string, and matching is
            // case-sensitive.
            string currentValue = "";
            StringCollection targetValue = null;

            targetValue = new StringCollection();

            // A missing column gives an empty collection, not null.
            if (!sourceDataTable.Columns.Contains(columnName))
            {
                return targetValue;
            }

            // The filter is set on the table's shared DefaultView and stays there after return; a
            // null or empty filter shows every row.
            sourceDataTable.DefaultView.RowFilter = rowFilter;

            foreach (DataRow row in sourceDataTable.DefaultView.ToTable().Rows)
            {
                // ToString is used for every type, so 1 and "1" count as the same value.
                currentValue = row[columnName].ToString();

                if (!targetValue.Contains(currentValue))
                {
                    targetValue.Add(currentValue);
                }
            }

            return targetValue;
        }

        /// <summary>
        /// Join all column row elements
        /// </summary>
        /// <param name="dataTableSource"></param>
        /// <param name="fieldSource"></param>
        /// <returns></returns>
        public static string Join(DataTable dataTableSource, string fieldSource)
        {
            // Joins one column over the rows of the DefaultView, in view order, with no separator
            // escaping and no deduplication. For example, rows a, b and c give "a,b,c".
            StringBuilder targetValue = new StringBuilder();

            // It is faster to create new dataTable for > 2 columns
            foreach (DataRow row in dataTableSource.DefaultView.ToTable().Rows)
            {
                // Append(object) writes DBNull as nothing, so a null value leaves an empty slot
                // between commas.
                targetValue.Append(row[fieldSource]);
                targetValue.Append(",");
            }

            // Remove last comma 
            if (targetValue.Length > 0)
            {
                // Runs only when at least one row was appended, so an empty view returns "".
                targetValue.Remove(targetValue.Length - 1, 1);
            }

            return targetValue.ToString();
        }

        /// <summary>
        /// Join a dataTable's fieldSource in collection
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="fieldSource"></param>
        /// <returns></returns>
        public static StringCollection DataRowValuesToStringCollection(DataTable dataSource, string fieldSource)
        {
            // Works like SelectUniqueValue without setting a filter: it uses whatever RowFilter
            // and Sort the DefaultView already has. A missing column throws.
            string currentValue = "";
            StringCollection csvValue = null;
            DataTable dataTable = null;

            // ToTable gives a snapshot, so later changes to the view do not affect the loop.
            dataTable = dataSource.DefaultView.ToTable();

            csvValue = new StringCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                currentValue = row[fieldSource].ToString();

                // Keeps only the first occurrence of each string, comparing case-sensitively.
                if (!csvValue.Contains(currentValue))
                {
                    csvValue.Add(currentValue);
                }
            }

            return csvValue;
        }

        /// <summary>
        /// Merge a hashtable to a dataTable
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="keyFieldTargetName"></param>
        /// <param name="valueFieldTargetName"></param>
        public static void MergeCollectionToDataTable(Hashtable source, DataTable target, string keyFieldTargetName, string valueFieldTargetName)
        {
            // Adds one row to target for each Hashtable entry, converting the key and value to the
            // types of the chosen columns. Hashtable enumeration order is not defined, so the
            // order of the new rows is not either.
            DataRow newRow = null;

            foreach (DictionaryEntry entry in source)
            {
                newRow = target.NewRow();

                // Convert.ChangeType turns, for example, the key "5" into 5 for an Int32 column. A
                // value that cannot convert throws, and the rows already added stay in the table.
                newRow[keyFieldTargetName] = Convert.ChangeType(entry.Key, target.Columns[keyFieldTargetName].DataType);
                newRow[valueFieldTargetName] = Convert.ChangeType(entry.Value, target.Columns[valueFieldTargetName].DataType);

                // Columns other than the two filled here get their default values; the row is
                // added only after both conversions succeed.
                target.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Construit un DataSet , à partir des données de la section DataRelevants du formulaire de filtre
        /// </summary>
        /// <param name="pageController"></param>
        /// <returns></returns>
        public static DataSet BuildRelevantDataSetFromForm(PageController pageController)
        {
            // Defaults to parameterised SQL.
            return BuildRelevantDataSetFromForm(pageController, true);
        }

        /// <summary>
        /// Construit un DataSet , à partir des données de la section DataRelevants du formulaire de filtre
        /// </summary>
        /// <param name="pageController"></param>
        /// <param name="useSqlParameters">True pour utiliser des Parameters, False pour du texte SQL</param>
        /// <returns></returns>
        public static DataSet BuildRelevantDataSetFromForm(PageController pageController, bool useSqlParameters)
        {
            // Reads the posted filter lists and returns a DataSet with three tables.
            // ParamsSourceRelevantData has one row per condition that was not deleted. Info has
            // one row holding the raw posted strings. Conditions pairs each AND/OR with the SQL
            // fragment built for conditions that pass the operator check. It returns null when
            // NAMEDATA is empty or REFRESH_DATA is Y.
            DataTable dataTableParam = null;
            DataTable dataTableInfo = null;
            DataTable dataTableFilter = null;
            DataRow dataRow = null;
            StringBuilder filter = null;
            Hashtable parameters = null;

            DateTime valueDateFrom = DateTime.MinValue;
            DateTime valueDateTo = DateTime.MinValue;

            bool refreshData = false;
            String postTypeSql = null;
            String postNameData = null;
            String postTypeCompare = null;
            String postValueData1 = null;
            String postValueData2 = null;
            String postdataType = null;
            String delRow = null;

            String[] arrayName = null;
            String[] arraySql = null;
            String[] arrayValue1 = null;
            String[] arrayValue2 = null;
            String[] arrayOperator = null;
            String[] arrayDeletedValue = null;

            // Conditions holds finished WHERE fragments, each beginning with " AND ", with the AND
            // or OR choice stored next to it in SQL_FILTER_CONDITION.
            dataTableFilter = new DataTable("Conditions");
            dataTableFilter.Columns.Add("SQL_FILTER_CONDITION", typeof(string));
            dataTableFilter.Columns.Add("SQL", typeof(string));

            // Collects parameter values under unique names; they are attached to Conditions only
            // in parameterised mode.
            parameters = new Hashtable();

            //Get all HttpParameters :
            refreshData = (pageController.GetHttpParameter("REFRESH_DATA", "N") == "Y");
            // Each of these is a comma-joined list with one entry per rendered row, in row order.
            postTypeSql = pageController.GetHttpParameter("TYPESQL", string.Empty);
            postNameData = pageController.GetHttpParameter("NAMEDATA", string.Empty);
            postTypeCompare = pageController.GetHttpParameter("TYPECOMPARE", string.Empty);
            postValueData1 = pageController.GetHttpParameter("VALUEDATA1", string.Empty);
            postValueData2 = pageController.GetHttpParameter("VALUEDATA2", string.Empty);
            delRow = pageController.GetHttpParameter("DELROW", string.Empty);

            // Transfert sur la totalité des données
            if (string.IsNullOrEmpty(postNameData) | refreshData)
                return null;

            // The five arrays are parallel and read by index i. For example, NAMEDATA
            // "TEXT;City,NUMERIC;Amount", TYPESQL "AND,OR" and TYPECOMPARE "='{0}',>{0}" give two
            // conditions. None of the operator templates contains a comma, so splitting keeps them
            // whole.
            arrayName = postNameData.Split(new char[] { ',' });
            arraySql = postTypeSql.Split(new char[] { ',' });
            arrayValue1 = postValueData1.Split(new char[] { ',' });
            arrayValue2 = postValueData2.Split(new char[] { ',' });
            arrayOperator = postTypeCompare.Split(new char[] { ',' });

            // Decode URL
            for (int i = 0; i < arrayValue1.Length; i++)
            {
                // Values are URL-decoded after the split, so a comma inside a value stays in one
                // element only if it arrived percent-encoded.
                arrayValue1[i] = HttpUtility.UrlDecode(arrayValue1[i]);
            }
            for (int i = 0; i < arrayValue2.Length; i++)
            {
                arrayValue2[i] = HttpUtility.UrlDecode(arrayValue2[i]);
            }

            // These are the column names BuildDataRelevantSection reads back. The table name must
            // stay ParamsSourceRelevantData because that method looks it up by name.
            dataTableParam = new DataTable("ParamsSourceRelevantData");
            dataTableParam.Columns.Add("NAME", typeof(string));
            dataTableParam.Columns.Add("ID_DATATYPE", typeof(string));
            dataTableParam.Columns.Add("COMPARISON_OPERATOR", typeof(string));
            dataTableParam.Columns.Add("VALUE1", typeof(object));
            dataTableParam.Columns.Add("VALUE2", typeof(object));
            dataTableParam.Columns.Add("SQL_FILTER_CONDITION", typeof(object));

            // Concatenation des champs de filtres en string pour SQL
            for (int i = 0; i < arrayName.Length; i++)
            {
                // DELROW lists positions in the posted arrays. For example, "0,2" drops the first
                // and third conditions, and each element must parse as an integer or
                // Convert.ToInt32 throws.
                bool isDeleted = false;

                if (!string.IsNullOrEmpty(delRow))
                {
                    arrayDeletedValue = delRow.Split(new char[] { ',' });
                    for (int j = 0; j < arrayDeletedValue.Length; j++)
                    {
                        if (i == Convert.ToInt32(arrayDeletedValue[j]))
                        {
                            isDeleted = true;
                            break;
                        }
                    }
                }

                if (!isDeleted)
                {
                    // A new builder for each surviving condition; it stays empty when the
                    // condition produces no SQL.
                    filter = new StringBuilder();
                    dataRow = dataTableParam.NewRow();

                    // Data columns
                    dataRow["NAME"] = arrayName[i].Split(new char[] { ';' })[1];
                    // Element 0 of TYPE;NAME is the type; the line above takes element 1, so a
                    // NAMEDATA entry without ';' throws there.
                    postdataType = arrayName[i].Split(new char[] { ';' })[0];
                    dataRow["ID_DATATYPE"] = postdataType;
                    // The operator and TYPESQL arrays are indexed with no length check, so they
                    // must have at least as many entries as NAMEDATA. The value arrays fall back
                    // to empty when they are shorter.
                    dataRow["COMPARISON_OPERATOR"] = arrayOperator[i];
                    postTypeSql = arraySql[i];
                    dataRow["SQL_FILTER_CONDITION"] = postTypeSql;
                    postValueData1 = (arrayValue1.Length > i ? arrayValue1[i] : string.Empty);
                    dataRow["VALUE1"] = postValueData1;
                    postValueData2 = (arrayValue2.Length > i ? arrayValue2[i] : string.Empty);
                    dataRow["VALUE2"] = postValueData2;

                    // Filter columns
                    if (postTypeSql.Equals("AND", StringComparison.OrdinalIgnoreCase) || postTypeSql.Equals("OR", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only these three types produce SQL. Conditions with another type, or
                        // with a TYPESQL other than AND or OR, are still stored in the parameter
                        // table.
                        if (postdataType.Equals("TEXT", StringComparison.OrdinalIgnoreCase) || postdataType.Equals("NUMERIC", StringComparison.OrdinalIgnoreCase) || postdataType.Equals("DATETIME", StringComparison.OrdinalIgnoreCase))
                        {
                            // Upper-casing changes the text appended to the SQL, such as "LIKE
                            // '{0}' " or "IS NULL". The checks below ignore case and the '{0}'
                            // placeholder has no letters, so matching is unaffected.
                            postTypeCompare = dataRow["COMPARISON_OPERATOR"].ToString().ToUpper();

                            // Add conditions if valid sql operator (safe concatenation)
                            if (postTypeCompare.Equals("is not null", StringComparison.OrdinalIgnoreCase)
                              || postTypeCompare.Equals("is null", StringComparison.OrdinalIgnoreCase)
                              || ((postTypeCompare.Equals("='{0}'", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("<>'{0}'", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("like '{0}' ", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("not like '{0}' ", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("={0}", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals(">{0}", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("<{0}", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals(">={0}", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("<={0}", StringComparison.OrdinalIgnoreCase)
                                || postTypeCompare.Equals("<>{0}", StringComparison.OrdinalIgnoreCase))
                                && (!string.IsNullOrEmpty(postValueData1))
                              || string.IsNullOrEmpty(postTypeCompare)
                                && !string.IsNullOrEmpty(postValueData1)
                                && !string.IsNullOrEmpty(postValueData2)))
                            {
                                // Accepted are the null tests whatever the values; one of the ten
                                // templates when VALUE1 is not empty; or an empty operator when
                                // both values are present, the date-range case. Each fragment
                                // starts with " AND ", opens a parenthesis around the name test
                                // and the value test, and is closed at the end of this block.
                                filter.Append(" AND ");

                                if (useSqlParameters)
                                {
                                    // Parameter names end with i, the position in the posted
                                    // arrays, so they are unique within one call and deleted
                                    // positions leave gaps.
                                    parameters.Add("@PARAM_NAME" + i.ToString(), dataRow["NAME"]);
                                    filter.Append(" (WFRELDATA.NAME = @PARAM_NAME" + i.ToString() + " AND ");
                                }
                                else
                                {
                                    // PATCH for Team-help 424, replace "'" with "''" so for MSAccess and SQLServer double escape can protect the wfeng.db 
                                    filter.Append(" (WFRELDATA.NAME = '" + dataRow["NAME"].ToString().Replace("'", "''") + "' AND ");
                                    // END OF PATCH
                                }

                                // Build filter
                                switch (dataRow["ID_DATATYPE"].ToString())
                                {
                                    // Text comparisons upper-case both the column and the value,
                                    // so they ignore case. The null tests use the raw VALUE_TEXT.
                                    // A "<>" test is wrapped as "(UPPER(VALUE_TEXT) ... OR
                                    // VALUE_TEXT IS NULL)" so empty values also count as
                                    // different.
                                    case "TEXT":
                                        // PATCH for Team-help 427, make "LIKE" case insensitive for MSAccess and SQLServer
                                        if (postTypeCompare.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
                                        {
                                            filter.Append("(UPPER(VALUE_TEXT) ");
                                        }
                                        else
                                        {
                                            // IS NULL check must be use search for empty values
                                            if (postTypeCompare.StartsWith("is", StringComparison.OrdinalIgnoreCase))
                                                filter.Append("VALUE_TEXT ");
                                            else
                                                filter.Append("UPPER(VALUE_TEXT) ");
                                        }
                                        // Example with i = 0, City, ='{0}' and Paris: the fragment
                                        // ends "UPPER(VALUE_TEXT) =@PARAM_VALUE0) ", with
                                        // @PARAM_NAME0 = City and @PARAM_VALUE0 = PARIS.
                                        if (useSqlParameters)
                                        {
                                            filter.Append(postTypeCompare.Replace("'{0}'", "@PARAM_VALUE" + i.ToString()));
                                            // LIKE values are wrapped in % and '*' becomes %, so
                                            // "ab*c" is sent as "%AB%C%". The null tests contain
                                            // no placeholder and add no value parameter.
                                            if (postTypeCompare.IndexOf("like", StringComparison.OrdinalIgnoreCase) >= 0)
                                                parameters.Add("@PARAM_VALUE" + i.ToString(), "%" + postValueData1.Replace("*", "%").ToUpper() + "%");
                                            else
                                                parameters.Add("@PARAM_VALUE" + i.ToString(), postValueData1.ToUpper());
                                        }
                                        else
                                        {
                                            // Quotes are doubled before upper-casing, so O'Brien
                                            // with LIKE becomes '%O''BRIEN%'. The null-test
                                            // templates pass through unchanged because Replace
                                            // finds nothing.
                                            if (postTypeCompare.IndexOf("like", StringComparison.OrdinalIgnoreCase) >= 0)
                                            {
                                                // PATCH for Team-help 424, replace "'" with "''" so for MSAccess and SQLServer double escape can protect the wfeng.db 
                                                filter.Append(postTypeCompare.Replace("'{0}'", "'%" + postValueData1.Replace("'", "''").Replace("*", "%").ToUpper() + "%'"));
                                            }
                                            else
                                            {
                                                // PATCH for Team-help 424, replace "'" with "''" so for MSAccess and SQLServer double escape can protect the wfeng.db
                                                filter.Append(postTypeCompare.Replace("'{0}'", "'" + postValueData1.Replace("'", "''").ToUpper() + "'"));
                                            }
                                        }
                                        // PATCH for Team-help 427, make "LIKE" case insensitive for MSAccess and SQLServer
                                        if (postTypeCompare.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Closes the parenthesis opened for "<>" at the start
                                            // of this case.
                                            filter.Append(" OR VALUE_TEXT IS NULL) ");
                                        }
                                        break;

                                    // Same wrapping rule as text: "<>" also matches null values.
                                    // The column is compared as it is, with no upper-casing.
                                    case "NUMERIC":
                                        // PATCH for Team-help 427, make "<>" case insensitive for MSAccess and SQLServer
                                        if (postTypeCompare.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
                                        {
                                            filter.Append("(VALUE_NUMERIC ");
                                        }
                                        else
                                        {
                                            filter.Append("VALUE_NUMERIC ");
                                        }
                                        if (useSqlParameters)
                                        {
                                            // The value is added as the posted string, not as a
                                            // number.
                                            filter.Append(postTypeCompare.Replace("{0}", "@PARAM_VALUE" + i.ToString()));
                                            parameters.Add("@PARAM_VALUE" + i.ToString(), postValueData1);
                                        }
                                        else
                                        {
                                            double numericValue;
                                            // Text mode inlines only a number that parses with the
                                            // invariant culture, written back in "R" format. For
                                            // example, "12.50" becomes 12.5, and "abc" becomes the
                                            // literal NULL, giving "VALUE_NUMERIC >NULL".
                                            if (double.TryParse(postValueData1, NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue))
                                                filter.Append(postTypeCompare.Replace("{0}", numericValue.ToString("R", CultureInfo.InvariantCulture)));
                                            else
                                                filter.Append(postTypeCompare.Replace("{0}", "NULL"));
                                        }
                                        // PATCH for Team-help 427, make "<>" case insensitive for MSAccess and SQLServer
                                        if (postTypeCompare.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
                                        {
                                            filter.Append(" OR VALUE_NUMERIC IS NULL) ");
                                        }
                                        break;

                                    // The date case ignores the operator and always builds a
                                    // half-open range.
                                    case "DATETIME":
                                        valueDateFrom = pageController.GetUtcFromLocal(postValueData1);
                                        // One day is added and the test uses '<', so the To date
                                        // counts as a whole day: From and To on the same date
                                        // cover that entire day.
                                        valueDateTo = pageController.GetUtcFromLocal(postValueData2).AddDays(1);

                                        if (useSqlParameters)
                                        {
                                            filter.Append("(VALUE_DATETIME >= @PARAM_FROM_" + i.ToString() + " AND VALUE_DATETIME < @PARAM_TO_" + i.ToString() + ")");
                                            parameters.Add("@PARAM_FROM_" + i.ToString(), valueDateFrom);
                                            parameters.Add("@PARAM_TO_" + i.ToString(), valueDateTo);
                                        }
                                        else
                                        {
                                            // In text mode both bounds are formatted for
                                            // DatabaseProviderName by the Reports-level Helper, a
                                            // different class from this one.
                                            filter.Append("(VALUE_DATETIME >= " + Selnotec.Workflow.Reports.Helper.SQLDateFormat(pageController.DatabaseProviderName, valueDateFrom) + " AND VALUE_DATETIME < " + Selnotec.Workflow.Reports.Helper.SQLDateFormat(pageController.DatabaseProviderName, valueDateTo) + ")");
                                        }
                                        break;
                                }

                                // Closes the parenthesis opened with the NAME test.
                                filter.Append(") ");
                            }
                        }
                    }

                    // Conditions gets a row only for conditions that produced SQL, each paired
                    // with its own AND or OR choice.
                    if (!string.IsNullOrEmpty(filter.ToString()))
                    {
                        dataTableFilter.Rows.Add(new object[] { dataRow["SQL_FILTER_CONDITION"].ToString(), filter.ToString() });
                    }

                    // Added even when no SQL was built, so the form can still redisplay a
                    // half-filled condition.
                    dataTableParam.Rows.Add(dataRow);
                }
            }

            // Table order is ParamsSourceRelevantData first, then Info and Conditions, added
            // below.
            DataSet dataSet = new DataSet() { Tables = { dataTableParam } };

            // Keep default for LoadFilterDataSet 
            dataTableInfo = new DataTable("Info");
            dataTableInfo.Columns.Add("TYPESQL", typeof(string));
            dataTableInfo.Columns.Add("NAMEDATA", typeof(string));
            dataTableInfo.Columns.Add("TYPECOMPARE", typeof(string));
            dataTableInfo.Columns.Add("VALUEDATA1", typeof(string));
            dataTableInfo.Columns.Add("VALUEDATA2", typeof(string));

            dataRow = dataTableInfo.NewRow();
            // Info keeps the undecoded posted strings, deleted positions included, unlike the
            // parameter table.
            dataRow["TYPESQL"] = pageController.GetHttpParameter("TYPESQL", string.Empty);
            dataRow["NAMEDATA"] = pageController.GetHttpParameter("NAMEDATA", string.Empty);
            dataRow["TYPECOMPARE"] = pageController.GetHttpParameter("TYPECOMPARE", string.Empty);
            dataRow["VALUEDATA1"] = pageController.GetHttpParameter("VALUEDATA1", string.Empty);
            dataRow["VALUEDATA2"] = pageController.GetHttpParameter("VALUEDATA2", string.Empty);

            dataTableInfo.Rows.Add(dataRow);

            if (useSqlParameters)
            {
                // The caller reads the parameter values from Conditions.ExtendedProperties under
                // SqlParameters; in text mode that key is never added.
                dataTableFilter.ExtendedProperties.Add("SqlParameters", parameters);
            }

            dataSet.Tables.Add(dataTableInfo);
            dataSet.Tables.Add(dataTableFilter);

            return dataSet;
        }

        /// <summary>
        /// Return FormControlString of the ThisWeek Interval
        /// </summary>
        /// <returns></returns>
        public static string GetThisWeekInterval(PageController pageController)
        {
            // Returns "d,-X;Y", where X and Y are day counts multiplied by 864000000000. The
            // multiplication is done in long because the literal is beyond int range, so it cannot
            // overflow.
            string arrayDatedaily = null;
            DateTime dtw = DateTime.MinValue;

            // The local short date is formatted as text and parsed back with Convert.ToDateTime
            // under the current culture, which drops the time part; the controller's short date
            // pattern must therefore parse under the current culture.
            dtw = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));

            // DayOfWeek 0 is Sunday; the constant 0 converts to the enum implicitly.
            if (dtw.DayOfWeek == 0) // en cas de dimanche
            {
                // Sunday uses factors 6 and 1, giving "d,-5184000000000;864000000000".
                arrayDatedaily = "d,-" + Convert.ToString(Convert.ToInt32(DayOfWeek.Saturday) * 864000000000) + ";" + Convert.ToString(Convert.ToInt32(DayOfWeek.Monday) * 864000000000);
            }
            else
            {
                // The factors are day-1 and 8-day. For example, Wednesday (3) gives
                // "d,-1728000000000;4320000000000", and Monday gives "d,-0;6048000000000".
                arrayDatedaily = "d,-" + Convert.ToString(Convert.ToInt32((int)dtw.DayOfWeek - 1) * 864000000000) + ";" + Convert.ToString(Convert.ToInt32(8 - (int)dtw.DayOfWeek) * 864000000000);
            }
            return arrayDatedaily;
        }

        /// <summary>
        /// Add a suffix on real data Unique Value for keeping 
        /// Unique Value in datasource for dispImpSouDTButton2 and dispImpSouDTButton4 
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="tableName"></param>
        /// <param name="mainColumn"></param>
        /// <param name="takeSuffixFromColumn"></param>
        public static void AddSuffixForDuplicateValueInColumn(DataSet dataSet, string tableName, int mainColumn, int takeSuffixFromColumn)
        {
            // Makes repeated values in one column distinct by appending a newline and the value of
            // another column to every row that shares a value. For example, rows (A,1), (A,2) and
            // (B,3) become "A\n1", "A\n2" and B.
            List<string> uniques = new List<string>();
            // The view's RowFilter is left set to the last value tested after this method returns.
            DataView dataView = dataSet.Tables[tableName].DefaultView;

            // Only cell values change while the loop runs, never the row set, so enumerating Rows
            // here does not fail. Later rows already carry their new values, which are then tested
            // with a count of one and left alone.
            foreach (DataRow dataRow in dataSet.Tables[tableName].Rows)
            {
                // The list holds values already handled, so each distinct value is tested only
                // once.
                if (!uniques.Contains((dataRow[mainColumn]).ToString()))
                {
                    uniques.Add((dataRow[mainColumn]).ToString());
                    // Quotes are doubled so the value stays one string literal in the filter
                    // expression; the column name is inserted without brackets.
                    dataView.RowFilter = dataSet.Tables[tableName].Columns[mainColumn].ColumnName + "=" + "'" + (dataRow[mainColumn]).ToString().Replace("'", "''") + "'";
                    // The view count only decides whether suffixes are needed; Select with the
                    // same expression then returns the rows to change.
                    if (dataView.Count > 1)
                    {
                        foreach (DataRow dataRowsToModify in dataSet.Tables[tableName].Select(dataSet.Tables[tableName].Columns[mainColumn].ColumnName + "=" + "'" + (dataRow[mainColumn]).ToString().Replace("'", "''") + "'"))
                        {
                            dataRowsToModify[mainColumn] = (dataRowsToModify[mainColumn]) + "\n" + (dataRowsToModify[takeSuffixFromColumn]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// return un nombre sans decimal en format number et string
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string StripNumberDecimal(PageController pageController, double number)
        {
            // Formats with "N" using the controller's NumberFormat and then removes the fraction
            // when it is exactly "00". For example, with '.' as the separator, 1234 gives "1,234"
            // while 1234.5 stays "1,234.50".
            string strippedValue = null;

            // The number of decimal digits comes from the controller's NumberFormat.
            strippedValue = number.ToString("N", pageController.NumberFormat);

            // Yes, it is using the NumberDecimalSeparator from CurrentCulture (in our case fr-ca!)
            if (strippedValue.Substring(strippedValue.LastIndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + 1).Equals("00"))
            {
                // The cut happens at the last current-culture separator, so the controller's
                // format and the current culture must use the same decimal separator for the test
                // to work.
                return strippedValue.Substring(0, strippedValue.LastIndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }

            return strippedValue;
        }

        /// <summary>
        /// Print current base URL (without / or page)
        /// </summary>
        /// <param name="pageController"></param>
        /// <returns></returns>
        public static string GetCurrentBaseUrl(PageController pageController)
        {
            int port = 0;
            bool isSsl = false;

            // SERVER_PORT must parse as an integer; Convert.ToInt32 throws otherwise.
            port = Convert.ToInt32(pageController.Request.ServerVariables["SERVER_PORT"]);
            // ToUpper makes the test ignore case, so on and ON both mean TLS.
            isSsl = (pageController.Request.ServerVariables["HTTPS"].ToUpper() == "ON");

            // The port is left out only when it is the scheme's default: 80 for http, 443 for
            // https.
            return (isSsl ? "https://" : "http://") + pageController.Request.ServerVariables["SERVER_NAME"] + (((!isSsl) && (port == 80)) || ((isSsl) && (port == 443)) ? string.Empty : ":" + port.ToString());
        }

        /// <summary>
        /// Maps each macro key to the label fetched under that same key; GetWorkflowProperties
        /// passes the result on as MacroLabelCollection.
        /// </summary>
        public static Hashtable GetMacrosLabelCollection(PageController pageController)
        {
            Hashtable labelCollection = null;

            // A new table on every call, with each key written once, so Add never meets a
            // duplicate.
            labelCollection = new Hashtable();
            labelCollection.Add("MacroDate", pageController.GetLabel("MacroDate"));
            labelCollection.Add("MacroDateTime", pageController.GetLabel("MacroDateTime"));
            labelCollection.Add("MacroTime", pageController.GetLabel("MacroTime"));
            labelCollection.Add("MacroYear", pageController.GetLabel("MacroYear"));
            labelCollection.Add("MacroMonth", pageController.GetLabel("MacroMonth"));
            labelCollection.Add("MacroDay", pageController.GetLabel("MacroDay"));

            labelCollection.Add("MacroLanguage", pageController.GetLabel("MacroLanguage"));
            labelCollection.Add("MacroNull", pageController.GetLabel("MacroNull"));
            labelCollection.Add("MacroIdentifier", pageController.GetLabel("MacroIdentifier"));
            labelCollection.Add("MacroName", pageController.GetLabel("MacroName"));
            labelCollection.Add("MacroDescription", pageController.GetLabel("MacroDescription"));
            labelCollection.Add("MacroRelativeIdentifier", pageController.GetLabel("MacroRelativeIdentifier"));
            labelCollection.Add("MacroMonthRelativeIdentifier", pageController.GetLabel("MacroMonthRelativeIdentifier"));
            labelCollection.Add("MacroYearRelativeIdentifier", pageController.GetLabel("MacroYearRelativeIdentifier"));
            labelCollection.Add("MacroCreationDate", pageController.GetLabel("MacroCreationDate"));
            labelCollection.Add("MacroDeadline", pageController.GetLabel("MacroDeadline"));

            labelCollection.Add("MacroParticipantName", pageController.GetLabel("MacroParticipantName"));
            labelCollection.Add("MacroLastname", pageController.GetLabel("MacroLastname"));
            labelCollection.Add("MacroFirstname", pageController.GetLabel("MacroFirstname"));
            labelCollection.Add("MacroUsername", pageController.GetLabel("MacroUsername"));
            labelCollection.Add("MacroEmail", pageController.GetLabel("MacroEmail"));
            labelCollection.Add("MacroPhone", pageController.GetLabel("MacroPhone"));
            labelCollection.Add("MacroMobile", pageController.GetLabel("MacroMobile"));
            labelCollection.Add("MacroPager", pageController.GetLabel("MacroPager"));
            labelCollection.Add("MacroFax", pageController.GetLabel("MacroFax"));
            labelCollection.Add("MacroOffice", pageController.GetLabel("MacroOffice"));
            labelCollection.Add("MacroDepartment", pageController.GetLabel("MacroDepartment"));
            labelCollection.Add("MacroCompany", pageController.GetLabel("MacroCompany"));
            labelCollection.Add("MacroFunction", pageController.GetLabel("MacroFunction"));
            labelCollection.Add("MacroManager", pageController.GetLabel("MacroManager"));
            labelCollection.Add("MacroInitials", pageController.GetLabel("MacroInitials"));
            labelCollection.Add("MacroTitle", pageController.GetLabel("MacroTitle"));

            labelCollection.Add("MacroEmployeeNumber", pageController.GetLabel("MacroEmployeeNumber"));
            labelCollection.Add("MacroEmployeeType", pageController.GetLabel("MacroEmployeeType"));
            labelCollection.Add("MacroPostalAddress", pageController.GetLabel("MacroPostalAddress"));
            labelCollection.Add("MacroZipCode", pageController.GetLabel("MacroZipCode"));
            labelCollection.Add("MacroStateArea", pageController.GetLabel("MacroStateArea"));
            labelCollection.Add("MacroCountry", pageController.GetLabel("MacroCountry"));
            labelCollection.Add("MacroSystemIdentifier", pageController.GetLabel("MacroSystemIdentifier"));
            labelCollection.Add("MacroExtendedAttribute1", pageController.GetLabel("MacroExtendedAttribute1"));
            labelCollection.Add("MacroExtendedAttribute2", pageController.GetLabel("MacroExtendedAttribute2"));
            labelCollection.Add("MacroExtendedAttribute3", pageController.GetLabel("MacroExtendedAttribute3"));
            labelCollection.Add("MacroExtendedAttribute4", pageController.GetLabel("MacroExtendedAttribute4"));
            labelCollection.Add("MacroExtendedAttribute5", pageController.GetLabel("MacroExtendedAttribute5"));

            labelCollection.Add("MacroSystem", pageController.GetLabel("MacroSystem"));
            labelCollection.Add("MacroProcess", pageController.GetLabel("MacroProcess"));
            labelCollection.Add("MacroRequest", pageController.GetLabel("MacroRequest"));
            labelCollection.Add("MacroAction", pageController.GetLabel("MacroAction"));
            labelCollection.Add("MacroCurrentAction", pageController.GetLabel("MacroCurrentAction"));
            labelCollection.Add("MacroRequester", pageController.GetLabel("MacroRequester"));
            labelCollection.Add("MacroInitiator", pageController.GetLabel("MacroInitiator"));
            labelCollection.Add("MacroCurrentUser", pageController.GetLabel("MacroCurrentUser"));
            labelCollection.Add("MacroAssignedUser", pageController.GetLabel("MacroAssignedUser"));

            return labelCollection;
        }

        /// <summary>
        /// Renders one text value for a report cell. With ReportsTextDetection on, a value that is
        /// entirely a URL becomes a link, a value that is entirely a mail address becomes a mailto
        /// link, and anything else becomes encoded text. The visible text is shortened with
        /// Ellipses to truncate.
        /// </summary>
        public static string DisplayProcessDataText(PageController pageController, string value, int truncate)
        {
            // Anchored at both ends: a scheme of letters, "://" and no whitespace after it, so
            // text with anything before the scheme is not a link.
            string regexUrlPattern = @"(^[a-zA-Z]+://[\S]*$)";
            // Also anchored, and it requires a final part of 2 to 4 letters after the last dot.
            string regexMailPattern = @"(^[a-zA-Z0-9._%+-]+@(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,4}$)";

            string targetHtml = null;

            if (pageController.ReportsTextDetection)
            {
                // Regex.IsMatch throws on a null value, so callers pass a string.
                if (Regex.IsMatch(value, regexUrlPattern))
                {
                    // The full value goes into href, attribute-encoded, while only the shortened
                    // text is shown.
                    targetHtml = "<a class=\"LinkDownload\" href=\"" + HttpUtility.HtmlAttributeEncode(value) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate)) + "</a>";
                }
                else if (Regex.IsMatch(value, regexMailPattern))
                {
                    // The replacement puts the whole address into mailto through $1 and the
                    // shortened value in as link text.
                    targetHtml = Regex.Replace(value, regexMailPattern, "<a class=\"LinkDownload\" href=\"mailto:$1\">" + StringsHelper.Ellipses(value, truncate) + "</a>");
                }
                else
                {
                    targetHtml = pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate));
                }
            }
            else
            {
                // With detection off, every value is encoded plain text.
                targetHtml = pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate));
            }

            return targetHtml;
        }

        /// <summary>
        /// Formats a number through a composite format string, optionally under a named culture,
        /// and HTML-encodes the result. Any formatting error falls back to the value's default
        /// ToString.
        /// </summary>
        public static string DisplayProcessDataNumeric(PageController pageController, double value, string formatString, int precision, string formatCulture)
        {
            string targetHtml = null;

            try
            {
                if (!string.IsNullOrEmpty(formatString))
                {
                    // The precision is inserted before every '}'. For example, "{0:N}" with 2
                    // becomes "{0:N2}", giving 1,234.50 for 1234.5 under en-US. A format that
                    // already has digits, such as "{0:N1}", becomes "{0:N12}".
                    if (precision > 0)
                    {
                        formatString = formatString.Replace("}", (precision).ToString() + "}");
                    }

                    if (!string.IsNullOrEmpty(formatCulture))
                    {
                        // An unknown culture name throws inside CreateSpecificCulture and ends in
                        // the catch below.
                        targetHtml = pageController.Server.HtmlEncode(string.Format(CultureInfo.CreateSpecificCulture(formatCulture), formatString, value));
                    }
                    else
                    {
                        targetHtml = pageController.Server.HtmlEncode(string.Format(formatString, value));
                    }
                }
                else
                {
                    // With no format string, precision and culture are ignored and the current
                    // culture's default format is used.
                    targetHtml = pageController.Server.HtmlEncode(value.ToString());
                }
            }
            catch (Exception)
            {
                // Also reached on a malformed format string; the current culture's default
                // ToString is used.
                targetHtml = pageController.Server.HtmlEncode(value.ToString());
            }

            return targetHtml;
        }

        /// <summary>
        /// Converts a stored date to a display time zone and formats it, "{0:d}" by default,
        /// HTML-encoded. DateTime.MinValue means no value and returns a non-breaking space.
        /// </summary>
        public static string DisplayProcessDataDateTime(PageController pageController, DateTime value, string formatString, string formatCulture, int formatTimeZone)
        {
            // The entity is returned as it is, not encoded, so an empty value still gives a
            // non-empty cell.
            string targetHtml = "&nbsp;";

            if (value != DateTime.MinValue)
            {
                // A positive id selects a zone through TimeZoneInformation; zero or a negative id
                // uses the current user's time zone.
                if (formatTimeZone > 0)
                {
                    value = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(formatTimeZone), value);
                }
                else
                {
                    value = pageController.CurrentUserTimeZone.ToLocalTime(value);
                }

                try
                {
                    if (!string.IsNullOrEmpty(formatCulture))
                    {
                        // An empty format string falls back to the short date pattern of the given
                        // culture.
                        targetHtml = pageController.Server.HtmlEncode(string.Format(CultureInfo.CreateSpecificCulture(formatCulture), string.IsNullOrEmpty(formatString) ? "{0:d}" : formatString, value));
                    }
                    else
                    {
                        targetHtml = pageController.Server.HtmlEncode(string.Format(string.IsNullOrEmpty(formatString) ? "{0:d}" : formatString, value));
                    }
                }
                catch (Exception)
                {
                    // After a format or culture error, the already converted value is shown as a
                    // short date under the current culture.
                    targetHtml = pageController.Server.HtmlEncode(value.ToString("d"));
                }
            }

            return targetHtml;
        }

        /// <summary>
        /// Builds a new WorkflowsProperties on each call from the controller's settings and the
        /// current request. ApplicationUrl comes from the request through GetCurrentBaseUrl, while
        /// PortalUrl is the configured ApplicationUrl followed by /show.aspx. A live request is
        /// needed because Server.MapPath and the server variables are read here.
        /// </summary>
        public static WorkflowsProperties GetWorkflowProperties(PageController pageController, bool isWfgScheduledTasks)
        {
            // MacroLabelCollection is a new table every time, and App_GlobalResources is resolved
            // through ResolveUrl and MapPath to a physical path.
            return new WorkflowsProperties()
            {
                DatabaseConnectionString = pageController.DatabaseConnectionString,
                DatabaseProviderName = pageController.DatabaseProviderName,
                EngineServiceImpersonificationUsername = pageController.EngineServiceImpersonificationUsername,

                ApplicationGlobalResourcesPath = pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")),
                ApplicationHostUrl = pageController.ApplicationHostUrl,
                ApplicationServerResponseDownloadFiles = pageController.ApplicationServerResponseDownloadFiles,
                ApplicationSmtpServer = pageController.ApplicationSmtpServer,
                ApplicationUrl = GetCurrentBaseUrl(pageController),
                ApplicationWebServiceProxiesPath = pageController.ApplicationWebServicesProxiesPath,

                EngineCountryDaysOff = pageController.EngineCountryDaysOff,
                EngineDataSetPath = pageController.EngineDataSetPath,
                EngineMaxActivityInstancePerProcessInstance = pageController.EngineMaxActivityInstancePerProcessInstance,
                EngineSpecialDaysOff = pageController.EngineSpecialDaysOff,
                EngineTraceMode = pageController.EngineTraceMode,
                EngineWeekDaysOff = pageController.EngineWeekDaysOff,
                EngineWorkHourEnd = pageController.EngineWorkHourEnd,
                EngineWorkHourStart = pageController.EngineWorkHourStart,
                EngineWorkHourTimeZone = pageController.EngineWorkHourTimeZone,
                EngineSelfServiceDataAssignExceptionEnabled = pageController.EngineSelfServiceDataAssignExceptionEnabled,

                EngineNotificationAllowSelfNotify = pageController.EngineNotificationAllowSelfNotify,
                EngineNotificationDefaultLanguage = pageController.EngineNotificationDefaultLanguage,
                EngineNotificationDefaultSender = pageController.EngineNotificationDefaultSender,
                EngineNotificationDefaultReplyTo = pageController.EngineNotificationDefaultReplyTo,
                EngineNotificationEmailTemplatePath = pageController.EngineNotificationTemplatePath,
                EngineNotificationEnabled = pageController.EngineNotificationEnabled,
                EngineNotificationMaxNotifiedUser = pageController.EngineNotificationMaxNotifiedUser,
                EngineNotificationMaxFileAttSize = pageController.EngineNotificationMaxFileAttSize,

                EngineServiceInactiveDelegationLifespan = pageController.EngineServiceInactiveDelegationLifespan,
                EngineServiceInactiveRequestLifespan = pageController.EngineServiceInactiveRequestLifespan,
                EngineServiceSystemActivitiesTimeOut = pageController.EngineServiceSystemActivitiesTimeOut,
                IsWfgScheduledTasks = isWfgScheduledTasks,

                MacroLabelCollection = GetMacrosLabelCollection(pageController),
                PortalUrl = pageController.ApplicationUrl + "/show.aspx",
                PortalUniqueLanguage = pageController.PortalUniqueLanguage
            };
        }
    }
}
