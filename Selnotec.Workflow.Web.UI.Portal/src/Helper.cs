/*
 * Static helpers for the portal pages. They fall into four groups. Some write HTML and inline
 * script through PageController.Write: report headers, chart placeholders, the relevant-data
 * filter form, the help window and date progress bars. Some reshape ADO.NET DataSets by sorting,
 * limiting, de-duplicating, and pivoting request data into one row per process instance.
 * BuildRelevantDataSet turns the filter form's repeated posted fields into SQL condition fragments
 * and a table that BuildDataRelevantSection reads back to redraw the form. The Download methods
 * resolve a stored file, run the same permission cascade, and stream the bytes from disk or from a
 * database BLOB after SetResponseWithFileInfo has written the headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Microsoft.Security.Application;
using DalviVio.My;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static members and two constants, so nothing persists between calls; every
    /// request-specific value (parameters, response, labels, identities) arrives through the
    /// PageController argument.
    /// </summary>
    internal class Helper
    {
        /// <summary>
        /// Chunk size for both file streaming loops; for example, a 200,000-byte file goes out as
        /// writes of 80,400, 80,400 and 39,200 bytes.
        /// </summary>
        private const int BufferSize = 80400;        // size in bytes of a temporary buffer used to read/transfer binary data ; 80kb should do the trick here
        /// <summary>
        /// Format for the timestamp at the start of each WriteLog line; the quoted 'T' and 'Z' are
        /// written literally, and HH gives a 24-hour clock, so the value must already be UTC for
        /// the trailing Z to be true.
        /// </summary>
        private const string Iso8601Pattern= "yyyy-MM-dd'T'HH:mm:ss'Z'";

        /// <summary>
        /// Writes the opening body tag and the statistics title bar. The body tag is left open, so
        /// the caller must write the rest of the page and close it. selectedReportName must not be
        /// null because Equals is called on it.
        /// </summary>
        public static void BuildHeader(PageController pageController, string selectedReportName)
        {
            // The title text comes from the label table only; selectedReportName affects just the
            // radio switch below.
            string reportName = pageController.GetLabel("StatisticsHeaderTitle");

            pageController.Write("<body class=\"ReportPage\">");
            pageController.Write("<table class=\"SearchFormTitleHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellIcon\">", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellTitle\">", false);
            pageController.Write("<span class=\"Title\">" + reportName + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellOption\">", false);

            //Switch radio buttons
            string switchType = "<div id=\"statsRadio\" class=\"switchRadio hiddenDivSwitchRadio\">" +
                                    "<input id=\"activityRadio\" class=\"RadioButton\" " + (selectedReportName.Equals("ACTIVITY") ? " checked=\"checked\"" : "onclick=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='STATISTICS';clearFilterForm();document.getElementById('FORM_FILTER').submit();}\"") + " type=\"radio\" >" +
                                    "<label for=\"activityRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("StatisticsTitleTabActivity") + "</span></label>" +
                                    "<input id=\"dataRadio\" class=\"RadioButton\" " + (selectedReportName.Equals("DATA") ? " checked=\"checked\"" : "onclick=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='DATA';clearFilterForm();document.getElementById('FORM_FILTER').submit();}\"") + " type=\"radio\" >" +
                                    "<label for=\"dataRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("StatisticsTitleTabData") + "</span></label>" +
                                "</div>";
            // The radio for the current report is checked and has no onclick, so clicking it again
            // does nothing. The other radio sets FORM_FILTER's QUERY field (STATISTICS for
            // activity, DATA for data), calls clearFilterForm and submits. Any value other than
            // ACTIVITY or DATA leaves both radios unchecked and both clickable.
            pageController.Write(switchType);

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }

        /// <summary>
        /// Writes the report title and subtitle, then a row of action links. For DATA reports it
        /// also writes an export link and the hidden iframe that receives the export. Like
        /// BuildHeader, it opens a body tag that it does not close.
        /// </summary>
        public static void BuildListHeader(PageController pageController, string selectedReportName, string title, string subTitle)
        {
            pageController.Write("<body class=\"ReportPage\">");
            pageController.Write("<table class=\"ReportTitleHeader\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // title and subTitle are inserted as given, so callers pass text that is already fit
            // for HTML.
            pageController.Write("<td class=\"CellTitle\"><span class=\"Title\"> " + title + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSubTitle\"><span class=\"SubTitle\">" + subTitle + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"ReportLinks\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
            // The refine link writes selectedReportName into FORM_SEARCH's QUERY field before
            // submitting, so the search page reopens on the same report.
            pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_SEARCH').QUERY.value='" + selectedReportName + "';document.getElementById('FORM_SEARCH').submit();}\" class=\"Link\">" + pageController.GetLabel("StatisticsRefineSearch") + "</a>", false);
            // The save-view link does nothing by itself (void href); it is identified by the id
            // saveGridLink.
            pageController.Write("<a class=\"Link\" href=\"javascript:{void(0);}\" id=\"saveGridLink\">" + pageController.GetLabel("StatisticsSaveViewLink") + "</a>", false);
            if (selectedReportName.Equals("DATA"))
            {
                // ReportsExportFormat "CSV" raises the EXPORT_CSV flag; any other value raises
                // EXPORT_TEXT. Both submit FORM_EXPORT into EXPORT_CSV_FRAME so the export
                // response does not replace the visible page.
                if (pageController.ReportsExportFormat == "CSV")
                    pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_EXPORT').target='EXPORT_CSV_FRAME';document.getElementById('FORM_EXPORT').EXPORT_CSV.value='Y'; document.getElementById('FORM_EXPORT').submit();}\">" + pageController.GetLabel("DataMenuCSVExport") + "</a>", false);
                else
                    pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_EXPORT').target='EXPORT_CSV_FRAME';document.getElementById('FORM_EXPORT').EXPORT_TEXT.value='Y'; document.getElementById('FORM_EXPORT').submit();}\">" + pageController.GetLabel("DataMenuTextExport") + "</a>", false);
            }
            // Print focuses the parent's WFGEN_MAIN frame before calling print, so this page is
            // expected to run inside a frame set that has a frame with that name.
            pageController.Write("<a class=\"Link\" href=\"javascript:{window.parent.WFGEN_MAIN.focus();window.print();}\">" + pageController.GetLabel("ReportsMenuPrint") + "</a>", false);
            pageController.Write("</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The hidden frame is written only for DATA, the only case where the export links that
            // target it exist.
            if (selectedReportName.Equals("DATA"))
                pageController.Write("<iframe id=\"EXPORT_CSV_FRAME\" name=\"EXPORT_CSV_FRAME\" frameborder=\"0\" style=\"display:none\" src=\"about:blank\"></iframe>");
        }

        /// <summary>
        /// Writes the DataSet as XML with its schema inline, so column types and table names can be
        /// rebuilt from the string. BuildChartHtml uses it to place chart data in a hidden field.
        /// </summary>
        public static string SerializeDataSet(DataSet dataSet)
        {
            StringBuilder str = new StringBuilder();
            TextWriter writer = new StringWriter(str);
            // WriteSchema puts the XSD before the rows; without it every value would read back as
            // a string.
            dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
            return str.ToString();
        }

        /// <summary>
        /// Writes one chart placeholder: a loading image, three hidden fields and a hidden iframe.
        /// All names start with prefixName, so several charts can share one page as long as each
        /// has a distinct prefix. The iframe's onload calls onLoadFrame with the same prefix.
        /// </summary>
        public static void BuildChartHtml(PageController pageController, string prefixName, DataSet dataSet)
        {
			pageController.Write("<div id=\"" + prefixName + "LoadingMessage\" class=\"DivLoadingMessage\">");
			pageController.Write("<table class=\"LoadingMessage\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// ImagesFolderPath is concatenated directly, so it must end with a path separator.
			pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\">", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</div>");

			// Register the data sent to the hidden chart.
			pageController.RegisterHiddenField(prefixName + "Data", SerializeDataSet(dataSet));

            // Register as empty these two hidden fields 
			pageController.RegisterHiddenField(prefixName + "IsLoaded", "");
			// IsLoaded and LastView are registered empty and never filled here; only the Data
			// field carries content from the server.
			pageController.RegisterHiddenField(prefixName + "LastView", "");

			// Generate the iFrame.
			pageController.Write("<iframe frameborder=\"0\" name=\"" + prefixName + "IFrame\" id=\"" + prefixName + "IFrame\" src=\"about:blank\" marginheight=\"0\" marginwidth=\"0\" scrolling=\"no\" height=\"330px\" width=\"100%\" style=\"display:none;margin-top:3px;border:solid 1px #D5D5D5;\" onload=\"onLoadFrame('" + prefixName + "');\"></iframe>", false);
        }

        public static void BuildChartHiddenForm(PageController pageController)
        {
			// Writes the single shared form that posts chart requests to ReportsChartServiceUrl.
			// Its six hidden fields are registered between the opening and closing tags written
			// here, all with empty values.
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
        /// Apply a limit to the number of rows of a specified table within a specified dataset.
        /// </summary>
        public static void ApplyDataTableRowsLimit(DataSet dataSet, string tableName, int limit)
        {
            // Zero or a negative limit means no limit: the table is returned untouched, and its
            // DefaultView order and filter are not applied.
            if (limit < 1)
                return;

			// ToTable materialises the DefaultView, so the rows kept are the first ones in the
			// view's current sort and filter order. After SortDataTable the physical order is
			// already sorted.
			DataTable tempTable = dataSet.Tables[tableName].DefaultView.ToTable();
			// Clone copies the schema without rows; the name is set explicitly so the replacement
			// can be found under the same key.
			DataTable result = tempTable.Clone();
            result.TableName = tableName;
			// Clamps the limit to the available rows; for example, a limit of 50 on 12 rows copies
			// all 12.
			if (limit > tempTable.Rows.Count)
				limit = tempTable.Rows.Count;
			for (int i = 0; i < limit; i++)
				result.Rows.Add(tempTable.Rows[i].ItemArray);
            // The new table is added after removing the old one, so it moves to the end of the
            // Tables collection. Code that reaches a table by index rather than by name may then
            // get a different one.
            dataSet.Tables.Remove(tableName);
            dataSet.Tables.Add(result);
        }

        /// <summary>
        /// Sort the specified datatable's column in a dataset.
        /// </summary>
        /// <param name="dataSet">The DataSet object that should contain the specified DataTable.</param>
        /// <param name="tableName">The name of the DataTable to sort ; if NULL take the first from a dataset table collection.</param>
        /// <param name="sortBy">The name of the column to sort ; if NULL take the first from the specified DataTable.</param>
        /// <param name="order">The ORDER BY clause (ASC or DESC) ; if NULL take ASC order by default.</param>
        public static void SortDataTable(DataSet dataSet, string tableName, string sortBy, string order)
        {
            // An empty or null name falls back to the first table of the set; the set must contain
            // at least one table.
            if (String.IsNullOrEmpty(tableName))
                tableName = dataSet.Tables[0].TableName;

            if (String.IsNullOrEmpty(order))
                order = "ASC";

			// The default key is the first column, wrapped in brackets so that a column name with
			// spaces still parses as a Sort expression.
			if (String.IsNullOrEmpty(sortBy))
				sortBy = "[" + dataSet.Tables[tableName].Columns[0].ColumnName + "]";

			// One direction is applied to every listed column: sortBy "A,B" with DESC becomes "A
			// DESC, B DESC". sortBy must therefore hold bare column names without their own ASC or
			// DESC.
			if (sortBy.Contains(","))
				dataSet.Tables[tableName].DefaultView.Sort = String.Join(" " + order + ", ", sortBy.Split(',')) + " " + order;
			else
				dataSet.Tables[tableName].DefaultView.Sort = sortBy + " " + order;
            
            // The sorted view is copied into a schema clone, which then replaces the original. The
            // rows are now physically sorted, so later code that enumerates Rows or calls ToTable
            // sees that order without any Sort set. As in ApplyDataTableRowsLimit, the table moves
            // to the end of the collection.
            DataTable tempTable = dataSet.Tables[tableName].DefaultView.ToTable();
            DataTable result = tempTable.Clone();
			result.TableName = tableName;
			foreach (DataRow row in tempTable.Rows)
				result.Rows.Add(row.ItemArray);

            dataSet.Tables.Remove(tableName);
            dataSet.Tables.Add(result);
        }

        /// <summary>
        /// Select a sorted list of unique value of column of a DataTable
        /// </summary>
        /// <param name="sourceDataTable">A DataTable object</param>
        /// <param name="columnName">The name of the column to read</param>
        /// <param name="rowFilter">Computes a filter executed on entire dataset</param>
        /// <returns>A sorted list of unique values</returns>
        public static StringCollection SelectUniqueValue(DataTable sourceDataTable, string columnName, string rowFilter)
        {
            // Returns an empty collection when the column is missing, rather than throwing.
            StringCollection liste = new StringCollection();

            if (!sourceDataTable.Columns.Contains(columnName))
                return liste;
            
            // The filter is set on the source table's DefaultView and is still in place after
            // return. Later calls that read that view, such as Join or
            // DataRowValuesToStringCollection, see the filtered rows.
            sourceDataTable.DefaultView.RowFilter = rowFilter;
            foreach (DataRow sourceDataRow in sourceDataTable.DefaultView.ToTable().Rows)
            {
                // Values are compared as strings, so every DBNull collapses to one empty-string
                // entry. The order is first occurrence in view order; nothing here sorts the
                // values. Contains is a linear search, so the cost grows with the square of the
                // row count.
                string str = sourceDataRow[columnName].ToString();
                if (!liste.Contains(str))
                    liste.Add(str);
            }

            return liste;
        }

		/// <summary>
		/// Concatenates all values from a particular DataRow field in a DataTable, separator is char ',' 
		/// </summary>
		/// <param name="dataTableSource">Source DataTable</param>
		/// <param name="fieldSource">Field from the source dataRow to concatenate </param>
		public static string Join(DataTable dataTableSource, string fieldSource)
		{
			// Reads through DefaultView, so any filter or sort left there applies. For example,
			// rows A, B and C give "A,B,C", and an empty table gives "". Values that contain
			// commas are not escaped, and a DBNull adds an empty segment.
			StringBuilder sb = new StringBuilder();

			DataView dataView = dataTableSource.DefaultView;
			DataTable dataTable = dataView.ToTable();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				sb.Append(dataRow[fieldSource]);
				sb.Append(",");
			}
			// Removes the single trailing comma left by the loop; the length check keeps an empty
			// result from throwing.
			if (sb.Length > 0)
				sb.Remove(sb.Length - 1, 1);

			return sb.ToString();
		}

		/// <summary>
		/// Converts DataRow values of a DataTable in an unique array of strings
		/// </summary>
		/// <param name="dataSource">Source DataTable</param>
		/// <param name="fieldSource">DataRow of the specified DataTable</param>
		/// <returns>StringCollection</returns>
		public static StringCollection DataRowValuesToStringCollection(DataTable dataSource, string fieldSource)
		{
			// Same distinct-string logic as SelectUniqueValue, but it neither checks that the
			// column exists nor sets a filter. A missing fieldSource throws, and the view's
			// current filter applies.
			DataView dataView = dataSource.DefaultView;
			DataTable dataTable = dataView.ToTable();

			StringCollection result = new StringCollection();

			foreach (DataRow dataRow in dataTable.Rows)
			{
				String strToAdd = dataRow[fieldSource].ToString();

				if (!result.Contains(strToAdd))
					result.Add(strToAdd);
			}

			return result;
		}

		/// <summary>
		/// Append a suffix is duplicate
		/// </summary>
		/// <param name="dataSet">Global DataSet which contains a specified DataTable</param>
		/// <param name="tableName">DataTable name to apply this function</param>
		/// <param name="mainColumn">DataColumn index to apply this function</param>
		/// <param name="takeSuffixFromColumn">Suffix</param>
		public static void AddSuffixForDuplicateValueInColumn(DataSet dataSet, string tableName, int mainColumn, int takeSuffixFromColumn)
		{
			// existingNode records each main-column value already handled, so each group of equal
			// values is processed only once.
			List<string> existingNode = new List<string>();

			// The DefaultView is used only as a counter; the RowFilter set below stays on it after
			// the method returns.
			DataView dView = dataSet.Tables[tableName].DefaultView;
			foreach (DataRow dRow in dataSet.Tables[tableName].Rows)
			{

				// Example: rows (X,a), (X,b) and (Y,c) with suffix column 1 become "X\na", "X\nb"
				// and Y. When the loop later reaches the second X row, its value is already
				// "X\nb", which matches only itself, so it is left alone.
				if (!existingNode.Contains(dRow[mainColumn].ToString()))
				{
					existingNode.Add(dRow[mainColumn].ToString());

					// Single quotes in the value are doubled to keep the filter literal valid; the
					// column name is inserted without brackets.
					dView.RowFilter = dataSet.Tables[tableName].Columns[mainColumn].ColumnName + "='" + dRow[mainColumn].ToString().Replace("'", "''") + "'";
					if (dView.Count > 1)
					{
						DataRow[] dataRows;
						// Select runs the same expression again to get the DataRow objects; the
						// view was used only for the count test.
						dataRows = dataSet.Tables[tableName].Select(dataSet.Tables[tableName].Columns[mainColumn].ColumnName + "='" + dRow[mainColumn].ToString().Replace("'", "''") + "'");

						foreach (DataRow dataRow in dataRows)
						{
							// Rows are edited in place during the outer foreach; only cell values
							// change, not the Rows collection, so the enumeration continues.
							dataRow[mainColumn] = dataRow[mainColumn] + "\n" + dataRow[takeSuffixFromColumn];
						}
					}
				}
			}
		}

		/// <summary>
		/// StripNumberDecimal
		/// </summary>
		/// <param name="pageController">pageController</param>
		/// <param name="number">number</param>
		/// <returns>string formated</returns>
		public static string StripNumberDecimal(PageController pageController, double number)
		{
			// Formats with "N" and drops the decimals only when they are exactly "00". For
			// example, 1234.00 becomes "1,234.00" and then "1,234", while 1234.5 stays "1,234.50"
			// under a culture that uses a period as separator.
			const string ZeroDecimalSepareList = "00";

			// The digits and separators come from pageController.NumberFormat, but the separator
			// searched for below comes from the thread's CurrentCulture. When the two differ, the
			// search can miss.
			string str = number.ToString("N", pageController.NumberFormat);

			// If the separator is not found, LastIndexOf gives -1 and the whole string is compared
			// with "00", so the number is returned unchanged. LastIndexOf is used because the
			// thousands separator may appear earlier.
			return str.Substring(str.LastIndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) + 1).Equals(ZeroDecimalSepareList)
					? str.Substring(0, str.LastIndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal))
					: str;
		}

		/// <summary>
		/// DisplayProcessDataText
		/// </summary>
		/// <param name="pageController">pageController</param>
		/// <param name="value">text displayed</param>
		/// <param name="truncate">number of characters</param>
		/// <returns>String</returns>
		public static string DisplayProcessDataText(PageController pageController, string value, int truncate)
		{
			string url   = @"(^[a-zA-Z]+:\/\/[\S]*$)";
			// The top-level domain must be 2 to 4 letters, so addresses with longer endings are
			// shown as plain text.
			string email = @"(^[a-zA-Z0-9._%+-]+@(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,4}$)";
			string dataValue;

		  	// With detection on, Regex.IsMatch throws ArgumentNullException for a null value, so
		  	// value must not be null.
		  	if (pageController.ReportsTextDetection)
			{
				if (Regex.IsMatch(value, url) && IsLinkableUrl(value))
					dataValue = "<a class=\"LinkDownload\" target=\"_blank\" href=\"" + pageController.Server.HtmlEncode(value) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate)) + "</a>";
				else if (Regex.IsMatch(value, email))
					dataValue = "<a class=\"LinkDownload\" href=\"mailto:" + pageController.Server.HtmlEncode(value) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate)) + "</a>";
				else
					dataValue = pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate));
			}
			else
				dataValue = pageController.Server.HtmlEncode(StringsHelper.Ellipses(value, truncate));

		  	return dataValue;
		}

        /// <summary>
        /// Build the relevant data section
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="dataSource">dataSource</param>
		public static void BuildDataRelevantSection(PageController pageController, DataSet dataSource)
        {
            // Writes the relevant-data filter table. It has one pre-filled row per data to show,
            // taken either from the last post (BuildRelevantDataSet) or from the model's
            // DISP_SEARCH='Y' rows. Then comes the "Clone" template row, then script resetting
            // nbRelevantData, delRow and delCount for the client code that adds and removes rows.
            string          defaultStringValue  = String.Empty;
			int             relevantDataCount   = 0;
			DataTable       filteredSourceData  = null;
			DataSet         obtainedRelevantDataSet = null;

			// NEWPROCESS defaults to TRUE; only an explicit FALSE rebuilds the previously posted
			// filters. Otherwise the defaults from the model are shown.
			if (pageController.GetHttpParameter("NEWPROCESS", "TRUE") == "FALSE")
				obtainedRelevantDataSet = BuildRelevantDataSet(pageController);

            // The keys are the SQL fragments posted back as TYPECOMPARE, and BuildRelevantDataSet
            // accepts only these exact strings (case-insensitively, trailing spaces included).
            // Changing a key here requires the same change in that check. {0} marks where the
            // value goes.
            KeyedList typeOperatorText = new KeyedList()
                {
                    { String.Empty, String.Empty },
                    { "='{0}'", pageController.GetLabel("PortalPagesFormFilterDataOperatorEqual") },
                    { "<>'{0}'", pageController.GetLabel("PortalPagesFormFilterDataOperatorDifferent") },
                    { "like '{0}' ", pageController.GetLabel("PortalPagesFormFilterDataOperatorContains") },
                    { "not like '{0}' ", pageController.GetLabel("PortalPagesFormFilterDataOperatorNotContains") },
                    { "is not null", pageController.GetLabel("PortalPagesFormFilterDataOperatorNotNull") },
                    { "is null", pageController.GetLabel("PortalPagesFormFilterDataOperatorNull")}
                };

            // Numeric operators have no quotes around {0}, and their display text is the operator
            // symbol itself.
            KeyedList typeOperatorNumeric = new KeyedList()
                {
                    { String.Empty, String.Empty },
                    { "={0}", "=" },
                    { ">{0}", ">" },
                    { "<{0}", "<" },
                    { ">={0}", ">=" },
                    { "<={0}", "<=" },
                    { "<>{0}", "<>" },
                    { "is not null", pageController.GetLabel("PortalPagesFormFilterDataOperatorNotNull") },
                    { "is null", pageController.GetLabel("PortalPagesFormFilterDataOperatorNull") }                    
                };

            // AND or OR becomes the TYPESQL value of each row and ends up in the
            // SQL_FILTER_CONDITION column of the Conditions table.
            KeyedList conditionsList = new KeyedList()
                {
                    { "AND", pageController.GetLabel("PortalPagesFormFilterDataAnd") },
                    { "OR", pageController.GetLabel("PortalPagesFormFilterDataOr") },
                };
        
            // Keyed "TYPE;NAME", for example "NUMERIC;AMOUNT". BuildRelevantDataSet splits this on
            // ';' with the type first, so a data name containing ';' or ',' would not round-trip.
            KeyedList dataNamesList = new KeyedList();

            pageController.Write("<table class=\"SearchForm\" cellspacing=\"0\" cellpadding=\"0\">");

            // With no model, no pre-filled rows are written, filteredSourceData stays null and the
            // counter script starts at 1.
            if (dataSource != null)
            {
                string dataName, dataType;
                // The first pass collects every data of the model, whether or not it is
                // searchable, as the choices for the name selects. For duplicate keys the first
                // description wins.
                foreach (DataRow row in dataSource.Tables[0].Rows)
                {
					dataName = DataAccess.GetStringFieldValue(row, "NAME", String.Empty);
					dataType = DataAccess.GetStringFieldValue(row, "ID_DATATYPE", String.Empty);
					string dataDesc = DataAccess.GetStringFieldValue(row, "DESCRIPTION", String.Empty);

                    string concatKey = (dataType + ";" + dataName);
                    if (!dataNamesList.Contains(concatKey))
                    {
                        dataNamesList.Add(concatKey, dataDesc);
                    }
                }

                // Posted filters take priority over the defaults. The default path leaves
                // DISP_SEARCH='Y' as the RowFilter on the caller's table view.
                if (obtainedRelevantDataSet != null && obtainedRelevantDataSet.Tables.Contains("ParamsSourceRelevantData"))
                    filteredSourceData = obtainedRelevantDataSet.Tables["ParamsSourceRelevantData"];
                else
                {
                    dataSource.Tables[0].DefaultView.RowFilter = "DISP_SEARCH='Y'";
                    filteredSourceData = dataSource.Tables[0].DefaultView.ToTable();
                }
                // Rows whose key is not in the model are skipped here, but nbRelevantData at the
                // end is set from filteredSourceData.Rows.Count, which still includes them.
                foreach (DataRow row in filteredSourceData.Rows)
                {
					dataName = DataAccess.GetStringFieldValue(row, "NAME", String.Empty);
					dataType = DataAccess.GetStringFieldValue(row, "ID_DATATYPE", String.Empty);

                    string concatKey = (dataType + ";" + dataName);

                    if (dataNamesList.Contains(concatKey))
                    {
						string valueDateComparison1 = String.Empty, 
                               valueDateComparison2 = String.Empty;

						string valueNumComparison = String.Empty;

						string valueComparisonOperator = String.Empty;

                        // Only the posted table has COMPARISON_OPERATOR, so rows from the model
                        // start with an empty operator and empty values.
                        if (filteredSourceData.Columns.Contains("COMPARISON_OPERATOR"))
                        {
                            valueComparisonOperator = DataAccess.GetStringFieldValue(row, "COMPARISON_OPERATOR", String.Empty);

                            if (dataType == "DATETIME")
                            {
                                valueDateComparison1 = DataAccess.GetStringFieldValue(row, "VALUE1", String.Empty);
                                DateTime dateTemp;
                                // A parseable date is shown as the current culture's short date;
                                // text that does not parse is shown exactly as typed.
                                if (DateTime.TryParse(valueDateComparison1, out dateTemp))
                                    valueDateComparison1 = dateTemp.ToShortDateString();

                                valueDateComparison2 = DataAccess.GetStringFieldValue(row, "VALUE2", String.Empty);
                                if (DateTime.TryParse(valueDateComparison2, out dateTemp))
                                    valueDateComparison2 = dateTemp.ToShortDateString();
                            }
                            else
                            {
								// For non-date types VALUE1 serves both text and numeric rows;
								// VALUE2 is not shown for them.
								valueNumComparison = DataAccess.GetStringFieldValue(row, "VALUE1", String.Empty);
                            }
                        }

						// Rows rebuilt from a post keep their chosen AND or OR; rows from the
						// model default to AND.
						string conditionFilter = filteredSourceData.TableName.Equals("ParamsSourceRelevantData", StringComparison.OrdinalIgnoreCase)
							? DataAccess.GetStringFieldValue(row, "SQL_FILTER_CONDITION", String.Empty)
							: "AND";

                        //begin display line
                        pageController.Write("<tr class=\"Row\" id=\"RelevantData_" + (relevantDataCount).ToString() + "\">");

                        //display check box element
                        pageController.Write("<td class=\"CellValue\">", false);
                        // Every row uses the same name for its checkbox and selects. Form
                        // collections join repeated names with commas, which is why
                        // BuildRelevantDataSet splits each field on ',' and pairs the pieces by
                        // position.
                        pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"CHECKDATA\" name=\"CHECKDATA\" CHECKED onclick=\"onCheckboxChange(this);delCount++;\"/>", false);
                        pageController.Write("</td>");

                        //display operator (AND | OR) element 
                        pageController.Write("<td class=\"CellValue\">", false);
                        // The AND/OR select is pre-selected with this row's condition through
                        // BuildSelectOptions.
                        pageController.Write("<select class=\"Select\" id=\"TYPESQL\" name=\"TYPESQL\" >", false);
                        pageController.BuildSelectOptions(conditionsList, conditionFilter);
                        pageController.Write("</select>", false);
                        pageController.Write("</td>");

                        //display data name filter element
                        pageController.Write("<td class=\"CellValue\">", false);
                        pageController.Write("<select class=\"Select\" id=\"NAMEDATA\" name=\"NAMEDATA\" onClick=\"onClickDataName(this);\" onChange=\"onChangeDataName(this);\">", false);
                        // The name select holds a single option, fixed to this row's data. The key
                        // goes raw into value, while the description is HTML-encoded.
                        pageController.Write("<option selected value=\"" + concatKey + "\">" + pageController.Server.HtmlEncode(dataNamesList[concatKey].ToString()) + "</option>");
                        pageController.Write("</select>", false);
                        pageController.Write("</td>");

                        // Date rows use per-row inputs VALUEDATA1_n and VALUEDATA2_n, with n the
                        // running row counter, for the visible From and To values. The hidden
                        // VALUEDATA1, VALUEDATA2 and TYPECOMPARE fields written afterwards are
                        // left empty.
                        if (dataType == "DATETIME")
                        {
                            //FROM
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataDateFrom") + "</span>", false);
                            pageController.Write("</td>");

                            //FROM
                            pageController.Write("<td class=\"CellValue\">", false);
                            // maxlength 13 limits the date text; the inputDate class is the hook
                            // for client-side date behaviour.
                            pageController.Write("<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:90px;\" id=\"VALUEDATA1_" + (relevantDataCount).ToString() + "\" name=\"VALUEDATA1_" + (relevantDataCount).ToString() + "\" value=\"" + pageController.Server.HtmlEncode(valueDateComparison1) + "\" onChange=\"\" onBlur=\"\">", false);
                            pageController.Write("</td>");

                            //TO
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("PortalPagesFormFilterDataDateTo") + "</span>", false);
                            pageController.Write("</td>");

                            //TO
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:90px;\" id=\"VALUEDATA2_" + (relevantDataCount).ToString() + "\" name=\"VALUEDATA2_" + (relevantDataCount).ToString() + "\" value=\"" + pageController.Server.HtmlEncode(valueDateComparison2) + "\" onChange=\"\" onBlur=\"\">", false);

                            pageController.Write("<input type=\"text\" style=\"display:none\" id=\"VALUEDATA1\" name=\"VALUEDATA1\" value=\"\" />");
                            pageController.Write("<input type=\"text\" style=\"display:none\" id=\"VALUEDATA2\" name=\"VALUEDATA2\" value=\"\" />");
                            pageController.Write("<input type=\"text\" style=\"display:none\" id=\"TYPECOMPARE\" name=\"TYPECOMPARE\" value=\"\" />");
                            pageController.Write("</td>");
                        }
                        else
                        {
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataOperator") + "</span>");
                            pageController.Write("</td>");

                            //display comparison operator element
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<select class=\"Select\" name=\"TYPECOMPARE\" id=\"TYPECOMPARE\" style=\"width:90px\">", false);
                            // Numeric data gets the numeric operator list, and every other type
                            // gets the text list. The stored operator is pre-selected, so it must
                            // match one of the keys exactly.
                            pageController.BuildSelectOptions(dataType == "NUMERIC" ? typeOperatorNumeric : typeOperatorText, valueComparisonOperator);
                            pageController.Write("</select>", false);
                            pageController.Write("</td>");
							
                            //display data value input text or num
                            pageController.Write("<td class=\"CellValue\">", false);
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataValue") + " </span>", false);
                            pageController.Write("</td>");

                            //For the clone input
                            pageController.Write("<td class=\"CellValue\">", false);
                            // Only the numeric input carries name and id VALUEDATA1; the text-type
                            // input written in the else branch has neither.
                            if (dataType == "NUMERIC")
                            {
								pageController.Write("<input class=\"InputText number\" name=\"VALUEDATA1\" id=\"VALUEDATA1\" style=\"width:90px\" type=\"text\" maxlength=\"34\" value=\"" + pageController.Server.HtmlEncode(valueNumComparison) + "\" />", false);
						    }
                            else
                            {
						        pageController.Write("<input class=\"InputText text\" style=\"width:90px\" type=\"text\" maxlength=\"34\" value=\"" + pageController.Server.HtmlEncode(valueNumComparison) + "\" />", false);
							}

                            // A hidden, empty VALUEDATA2 follows the value input of every non-date
                            // row.
                            pageController.Write("<input class=\"InputText\" name=\"VALUEDATA2\" id=\"VALUEDATA2\" style=\"display:none\" type=\"text\" maxlength=\"34\" value=\"\" />", false);
							pageController.Write("</span>", false);
                            pageController.Write("</td>");
                        }

                        pageController.Write("</tr>");

                        relevantDataCount++;
                    }
                }
            }

            // ---------------------------------
            // Start adding empty relevant data.
            // ---------------------------------
            // The tr id "Clone" will be clone on the Javascript function insertNewNode.

            //clone : Hidden | Show checkbox to all the time.
            pageController.Write("<tr class=\"Row\" id=\"Clone\">");

            // Display check button element
            pageController.Write("<td class=\"CellValue\" id=\"TD_CHECKDATA\">", false);
            // The template row uses DUMMY_ names and disabled controls. Disabled controls are not
            // submitted, so the template never adds to the posted lists; the insertNewNode script
            // copies this row with id Clone.
            pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"DUMMY_CHECKDATA\" name=\"DUMMY_CHECKDATA\" CHECKED onclick=\"onCheckboxChange(this);delCount++;\"/ disabled>", false);
            pageController.Write("</td>");

            // Display operator (AND | OR) element
            pageController.Write("<td class=\"CellValue\" id=\"TD_TYPESQL\">", false);
            // The template's condition select is pre-set to AND.
            pageController.Write("<select class=\"Select\" id=\"DUMMY_TYPESQL\" name=\"DUMMY_TYPESQL\" disabled>", false);
            pageController.BuildSelectOptions(conditionsList, "AND");
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            // Display data name filter element
            pageController.Write("<td class=\"CellValue\" id=\"TD_NAMEDATA\">", false);

            // If there are no model, add a blank object to prevent errors in js function.
            if (dataNamesList.Count == 0)
                dataNamesList.Add("--;--", pageController.GetLabel("FilterFormValueSelect"));
            else
                dataNamesList.Insert(0, "--;--", String.Empty);

            // Before this select is written, the name list gets a "--;--" entry. With an empty
            // model it is the only entry, labelled with the select prompt; otherwise it is
            // inserted first with a blank label, so the template starts with no data chosen.
            // Choosing a data calls insertNewNode and increments nbRelevantData.
            pageController.Write("<select class=\"Select\" id=\"DUMMY_NAMEDATA\" name=\"DUMMY_NAMEDATA\" onchange=\"insertNewNode(this);nbRelevantData++;\" >", false);
            pageController.BuildSelectOptions(dataNamesList, "--;--");
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            // Display DATE FROM label

            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATEFROM_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataDateFrom") + "</span>");
            pageController.Write("</td>");

            // Display DATE FROM value
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATEFROM_VALUE\">", false);
            // Hidden fields DUMMY_VALUEDATA1 and DUMMY_VALUEDATA2 are registered inside the date
            // cells of the template.
            pageController.RegisterHiddenField("DUMMY_VALUEDATA1");
            pageController.Write("</td>");

            // Display DATE TO label
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATETO_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataDateTo") + "</span>");
            pageController.Write("</td>");

            // Display DATE TO value
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_DATETO_VALUE\">", false);
            pageController.RegisterHiddenField("DUMMY_VALUEDATA2");
            pageController.Write("</td>");

            // Display COMPARISON OPERATOR label
            pageController.Write("<td class=\"CellValue\" style=\"display:none;\" id=\"TD_OPERATOR_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataOperator") + "</span>");
            pageController.Write("</td>");

            // Display COMPARISON OPERATOR value
            pageController.Write("<td class=\"CellValue\" id=\"TD_OPERATOR_VALUE\" style=\"display:none\">", false);

            // Display comparison operator element
            pageController.Write("<select class=\"Select\" name=\"DUMMY_TYPECOMPARE_TEXT\" id=\"DUMMY_TYPECOMPARE_TEXT\" style=\"width:90px\">", false);
            // Both operator lists are written into the same cell with nothing pre-selected, so the
            // client can show whichever one matches the chosen data type.
            pageController.BuildSelectOptions(typeOperatorText, String.Empty);
            pageController.Write("</select>", false);
            pageController.Write("<select class=\"Select\" name=\"DUMMY_TYPECOMPARE_NUMERIC\" id=\"DUMMY_TYPECOMPARE_NUMERIC\" style=\"width:90px\">", false);
            pageController.BuildSelectOptions(typeOperatorNumeric, String.Empty);
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            // Display FILTER VALUE label
            pageController.Write("<td class=\"CellValue\" style=\"display:none\" id=\"TD_DATAVALUE_CAPTION\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDataValue") + " </span>", false);
            pageController.Write("</td>");

            // Display FILTER VALUE element
            pageController.Write("<td class=\"CellValue\" style=\"display:none\" id=\"TD_DATAVALUE_VALUE\">", false);
            pageController.Write("<input class=\"InputText\" style=\"width:90px\" type=\"text\" id=\"DUMMY_VALUEDATA1\" name=\"DUMMY_VALUEDATA1\" maxlength=\"" + "34" + "\" value=\"" + defaultStringValue + "\" >", false);
            pageController.Write("<input class=\"InputText\" style=\"display:none\" type=\"text\" id=\"DUMMY_VALUEDATA2\" name=\"DUMMY_VALUEDATA2\" maxlength=\"" + "34" + "\" value=\"\" >", false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            //end clone row
            pageController.Write("</tr>");
            // -------------------------------
            // End adding empty relevant data.
            // -------------------------------

            pageController.Write("</table>");
  
            // Resets the client counters after each render: nbRelevantData starts at 1 without a
            // source, or at the source table's row count otherwise.
            if (filteredSourceData == null)
            {
                pageController.Write("<script>nbRelevantData = 1;</script>");
                pageController.Write("<script>delRow = '';</script>");
                pageController.Write("<script>delCount = 0;</script>");
            }
            else
            {
                pageController.Write("<script>nbRelevantData = " + filteredSourceData.Rows.Count.ToString() + ";</script>");
                pageController.Write("<script>delRow = '';</script>");
                pageController.Write("<script>delCount = 0;</script>");
            }
        }

        /// <summary>
        /// Shortcut that always builds parameterised conditions.
        /// </summary>
        public static DataSet BuildRelevantDataSet(PageController pageController)
        {
            return Helper.BuildRelevantDataSet(pageController, true);
        }

		/// <summary>
		/// Builds the dataset from relevant data entities from a particular request 
		/// </summary>
		/// <param name="useSqlParameters">True, the relevant data conditions used parameters</param>
		/// <param name="pageController">An instance of PageController </param>
		/// <returns><see cref="System.Data.DataSet"/>  Dataset object that contains conditions table without parameters and a params table</returns>
		public static DataSet BuildRelevantDataSet(PageController pageController, bool useSqlParameters)
        {
            // Reads the filter form's posted lists (TYPESQL, NAMEDATA, TYPECOMPARE, VALUEDATA1,
            // VALUEDATA2, DELROW) and pairs their entries by position. Each row not listed in
            // DELROW becomes one ParamsSourceRelevantData row for redrawing the form. Each valid
            // row also becomes one Conditions row holding its AND/OR and an SQL fragment on
            // WFRELDATA.
            DataRow     row;            
			DataTable   paramsTable     = new DataTable("Conditions");

            // The Conditions table's two columns hold the row's AND/OR and the SQL fragment built
            // for that row.
            paramsTable.Columns.Add("SQL_FILTER_CONDITION", typeof(string));

            paramsTable.Columns.Add("SQL",                  typeof(string));

            // Maps parameter names to values. It is attached to the Conditions table only when
            // useSqlParameters is true.
            Hashtable prmValues       = new Hashtable();                        
            
            //use for work flow search
            bool refreshFilterData  = pageController.GetHttpParameter("REFRESH_DATA", "N") == "Y";
            // Repeated fields arrive as one comma-joined string per name, for example "AND,OR".
            string conditions       = pageController.GetHttpParameter("TYPESQL", string.Empty);            
            string dataNames        = pageController.GetHttpParameter("NAMEDATA", string.Empty);
            string operators        = pageController.GetHttpParameter("TYPECOMPARE", string.Empty);
            string valueDataText    = pageController.GetHttpParameter("VALUEDATA1", string.Empty);
            string valueDataNumber  = pageController.GetHttpParameter("VALUEDATA2", string.Empty);
            string indexToDelete    = pageController.GetHttpParameter("DELROW", string.Empty);
           
            // No posted names, or a REFRESH_DATA=Y request, returns null, and callers then fall
            // back to the model defaults.
            if ((String.IsNullOrEmpty(dataNames) | refreshFilterData))
                return null;
			

            //Create the article spliter           
            string[] dataNameSplit                      = dataNames.Split(',');
            // Splitting happens before URL-decoding, so a comma inside a value survives only if
            // the client URL-encoded it. Each value is decoded after the split.
            string[] filterDataSQLConditionSpliter      = conditions.Split(',');
            string[] filterValueTextSplit               = valueDataText.Split(',');
            string[] filterValueNumSplit                = valueDataNumber.Split(',');
            string[] filterOperatoraSplit               = operators.Split(',');           
            
            // Only the two value lists are decoded; names, conditions and operators are used as
            // split.
            for (int i = 0; i < filterValueTextSplit.Length; i++)
                filterValueTextSplit[i] = HttpUtility.UrlDecode(filterValueTextSplit[i]);
            
            for (int i = 0; i < filterValueNumSplit.Length; i++)
                filterValueNumSplit[i] = HttpUtility.UrlDecode(filterValueNumSplit[i]);

            //Rebuild work flow filter header
            DataTable paramsSource = new DataTable("ParamsSourceRelevantData");

            // These columns are the ones BuildDataRelevantSection reads when it redraws posted
            // rows.
            paramsSource.Columns.Add("NAME",                    typeof(string));
            paramsSource.Columns.Add("ID_DATATYPE",             typeof(string));
            paramsSource.Columns.Add("COMPARISON_OPERATOR",     typeof(string));
            paramsSource.Columns.Add("VALUE1",                  typeof(object));
            paramsSource.Columns.Add("VALUE2",                  typeof(object));
            paramsSource.Columns.Add("SQL_FILTER_CONDITION",    typeof(object));

            // Index i ties together the i-th entry of every list, so all lists must be in the same
            // row order.
            for (int i = 0; i < dataNameSplit.Length; i++)
            {
                // Example: DELROW "1,3" with four posted names drops rows 1 and 3 and keeps rows 0
                // and 2.
                bool fromIndexToDel = false;

                //Build data of DataSet
                if (!String.IsNullOrEmpty(indexToDelete))
                {
                    //test indix to line
                    string[] splitIndexToDelete = indexToDelete.Split(',');

                    for (int j = 0; j < splitIndexToDelete.Length; j++)
                    {
                        // Each DELROW entry is parsed with Int32.Parse, which throws on a
                        // non-numeric entry.
                        if (i == Int32.Parse(splitIndexToDelete[j].ToString()))
                        {
                            fromIndexToDel = true;
                            break;
                        }
                    }
                }

                //Build params tables
                if (!fromIndexToDel)
                {
					// The builder is per row, so each Conditions row holds only its own fragment.
					StringBuilder conditionBuilder = new StringBuilder();
					
                    string prmName, prmType, prmSQLOperator;

                    row = paramsSource.NewRow();
                    // "NUMERIC;AMOUNT" gives NAME AMOUNT and type NUMERIC; an entry without ';'
                    // throws IndexOutOfRangeException.
                    row["NAME"]         = dataNameSplit[i].Split(';')[1];

                    prmType             = dataNameSplit[i].Split(';')[0];
                    row["ID_DATATYPE"]  = prmType;

                    // The operator and condition lists are indexed without a length check, so they
                    // must have at least as many entries as NAMEDATA. The two value lists are
                    // checked and default to "".
                    row["COMPARISON_OPERATOR"] = filterOperatoraSplit[i];

                    // The conditions variable, which held the whole posted list, is reused for
                    // this row's single AND or OR.
                    conditions = filterDataSQLConditionSpliter[i];  //AND | OR
                    row["SQL_FILTER_CONDITION"] = conditions;
                    
                    string prmValueText = (filterValueTextSplit.Length > i) ? filterValueTextSplit[i] : string.Empty;
                    row["VALUE1"]       = prmValueText;

                    string prmValueNumeric      = (filterValueNumSplit.Length > i) ? filterValueNumSplit[i] : string.Empty;
                    row["VALUE2"]               = prmValueNumeric;

					// Build sql statement conditions.
					if ((conditions.Equals("AND", StringComparison.OrdinalIgnoreCase))  
                        || (conditions.Equals("OR", StringComparison.OrdinalIgnoreCase)))
					{
                        // SQL is built only for AND or OR rows of type TEXT, NUMERIC or DATETIME.
                        // Other rows still go into paramsSource so the form shows them again.
                        if ((prmType.Equals("TEXT", StringComparison.OrdinalIgnoreCase))
                            || (prmType.Equals("NUMERIC", StringComparison.OrdinalIgnoreCase))
                            || (prmType.Equals("DATETIME", StringComparison.OrdinalIgnoreCase)))
						{
                            // The operator is upper-cased and then matched case-insensitively
                            // against the exact operator keys; anything else produces no SQL.
                            // Operators with {0} need a non-empty VALUE1, the null tests need no
                            // value, and an empty operator needs both values, which is the date
                            // range case. Upper-casing leaves the {0} placeholders intact.
                            prmSQLOperator = row["COMPARISON_OPERATOR"].ToString().ToUpper();
                            if ((prmSQLOperator.Equals("is not null", StringComparison.OrdinalIgnoreCase))
                                || (prmSQLOperator.Equals("is null", StringComparison.OrdinalIgnoreCase))
                                || (((prmSQLOperator.Equals("='{0}'", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("<>'{0}'", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("like '{0}' ", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("not like '{0}' ", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("={0}", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals(">{0}", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("<{0}", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals(">={0}", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("<={0}", StringComparison.OrdinalIgnoreCase))
                                        || (prmSQLOperator.Equals("<>{0}", StringComparison.OrdinalIgnoreCase)))
                                    && (!String.IsNullOrEmpty(prmValueText)))
                                || ((String.IsNullOrEmpty(prmSQLOperator)) && (!String.IsNullOrEmpty(prmValueText))
                                && (!String.IsNullOrEmpty(prmValueNumeric))))
							{

								// Every fragment begins with " AND " whatever the row's condition;
								// the AND/OR is kept in its own column for the caller to use when
								// it joins the fragments.
								conditionBuilder.Append(" AND ");
								
                                if (useSqlParameters)
                                {
									// Parameter names carry the row index, for example
									// @PARAM_NAME2, so rows never share a parameter name.
									prmName = "@PARAM_NAME" + i;
									prmValues.Add(prmName, row["NAME"]);
									conditionBuilder.Append(" (WFRELDATA.NAME = " + prmName + " AND ");
								}
								else
									conditionBuilder.Append(" (WFRELDATA.NAME = '" + row["NAME"].ToString().Replace("'", "''") + "' AND ");

                                // The type names are matched case-sensitively here, while the
                                // check above ignores case.
                                switch (row["ID_DATATYPE"].ToString())
								{
                                    case "TEXT":
                                        // The "<>" operator opens a parenthesis that is closed
                                        // with "OR VALUE_TEXT IS NULL", so rows with no text also
                                        // count as different. The null tests use the raw column,
                                        // and all other tests compare upper-cased text on both
                                        // sides, which makes them case-insensitive.
                                        if (prmSQLOperator.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
											conditionBuilder.Append("(UPPER(VALUE_TEXT) ");
										else if (prmSQLOperator.StartsWith("is", StringComparison.OrdinalIgnoreCase))
											conditionBuilder.Append("VALUE_TEXT ");
										else
											conditionBuilder.Append("UPPER(VALUE_TEXT) ");

                                        if (useSqlParameters)
                                        {
                                            string prmValueName = "@PARAM_VALUE" + i;
                                            // The quoted placeholder is replaced as a whole, so
                                            // "='{0}'" becomes "=@PARAM_VALUE0". For the null
                                            // tests there is no placeholder and the fragment is
                                            // unchanged, although a parameter value is still
                                            // registered.
                                            conditionBuilder.Append(prmSQLOperator.Replace("'{0}'", prmValueName));
                                            if (prmSQLOperator.IndexOf("like", StringComparison.OrdinalIgnoreCase) >= 0)
                                            {
                                                // LIKE values are wrapped in % and each * becomes %,
                                                // so "ab*c" is bound as "%AB%C%".
                                                prmValues.Add(prmValueName, "%" + prmValueText.Replace("*", "%").ToUpper() + "%");
                                            }
                                            else
                                            {
                                                prmValues.Add(prmValueName, prmValueText.ToUpper());
                                            }
                                        }
                                        else
                                        {
                                            // Inline mode doubles single quotes and applies the
                                            // same wildcard and upper-case rules as the parameter
                                            // mode.
                                            conditionBuilder.Append((prmSQLOperator.IndexOf("like", StringComparison.OrdinalIgnoreCase) >= 0)
                                                                    ? prmSQLOperator.Replace("'{0}'", "'%" + prmValueText.Replace("'", "''").Replace("*", "%").ToUpper() + "%'")
                                                                    : prmSQLOperator.Replace("'{0}'", "'" + prmValueText.Replace("'", "''").ToUpper() + "'"));
                                        }
 										if (prmSQLOperator.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
											conditionBuilder.Append(" OR VALUE_TEXT IS NULL) ");

										break;

                                    case "NUMERIC":
										// As with text, "<>" opens a parenthesis so that rows with
										// a null number are also included.
										conditionBuilder.Append(prmSQLOperator.StartsWith("<>", StringComparison.OrdinalIgnoreCase) ? "(VALUE_NUMERIC " : "VALUE_NUMERIC ");

                                        if (useSqlParameters)
                                        {
											string prmNumericName = "@PARAM_VALUE" + i;
											conditionBuilder.Append(prmSQLOperator.Replace("{0}", prmNumericName));
											// In parameter mode the numeric value is bound as the
											// raw posted string; conversion is left to the
											// database provider.
											prmValues.Add(prmNumericName, prmValueText);
                                        }
                                        else
                                        {
                                            double numericValue;
                                            // Inline mode parses with the invariant culture, so
                                            // "12.5" is accepted. A value that does not parse
                                            // becomes the literal NULL, for example "=NULL".
                                            conditionBuilder.Append(prmSQLOperator.Replace("{0}", Double.TryParse(prmValueText, NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue)
                                                                                                    ? numericValue.ToString(CultureInfo.InvariantCulture)
                                                                                                    : "NULL"));
                                        }

										if (prmSQLOperator.StartsWith("<>", StringComparison.OrdinalIgnoreCase))
											conditionBuilder.Append(" OR VALUE_NUMERIC IS NULL) ");

										break;

                                    case "DATETIME":
											// Date rows ignore the operator. From and To are local
											// texts converted to UTC, and one day is added to To.
											// The range is half-open, so a To date includes that
											// whole local day.
											DateTime dateTimeFrom = pageController.GetUtcFromLocal(prmValueText);
											DateTime dateTimeTo = pageController.GetUtcFromLocal(prmValueNumeric).AddDays(1);

											// The range always uses both bounds; there is no
											// open-ended range.
											if (useSqlParameters)
											{
												conditionBuilder.Append("(VALUE_DATETIME >= @PARAM_FROM_" + i + 
                                                                        " AND VALUE_DATETIME < @PARAM_TO_" + i + ")");
												prmValues.Add("@PARAM_FROM_" + i, dateTimeFrom);
												prmValues.Add("@PARAM_TO_" + i, dateTimeTo);
                                            }
											else
												conditionBuilder.Append("(VALUE_DATETIME >= " + DbmsNativeSql.FormatDateTime(pageController.DatabaseProviderName, dateTimeFrom) +
                                                                        " AND VALUE_DATETIME < " + DbmsNativeSql.FormatDateTime(pageController.DatabaseProviderName, dateTimeTo) + ")");

										break;
								}

								// Closes the "(WFRELDATA.NAME = ..." group opened for this row.
								conditionBuilder.Append(") ");
							}
                        }
                    }

					// Rows that produced no SQL add nothing to Conditions, so its row count can be
					// smaller than paramsSource's.
					if (!String.IsNullOrEmpty(conditionBuilder.ToString()))
						paramsTable.Rows.Add(new object[] {row["SQL_FILTER_CONDITION"].ToString(), conditionBuilder.ToString()});

					// Every non-deleted row is kept for redisplay, valid or not.
					paramsSource.Rows.Add(row);
                }
            }

            // The table order is ParamsSourceRelevantData, Info, then Conditions; callers reach
            // them by name.
            DataSet dataSet = new DataSet {Tables = { paramsSource }};
            DataTable infos = new DataTable("Info");

            // Info keeps the raw posted strings, not decoded and including deleted rows, so the
            // original post can be replayed.
            infos.Columns.Add("TYPESQL", typeof(string));
            infos.Columns.Add("NAMEDATA", typeof(string));
            infos.Columns.Add("TYPECOMPARE", typeof(string));
            infos.Columns.Add("VALUEDATA1", typeof(string));
            infos.Columns.Add("VALUEDATA2", typeof(string));

            row = infos.NewRow();
            row["TYPESQL"] = pageController.GetHttpParameter("TYPESQL", string.Empty);
            row["NAMEDATA"] = pageController.GetHttpParameter("NAMEDATA", string.Empty);
            row["TYPECOMPARE"] = pageController.GetHttpParameter("TYPECOMPARE", string.Empty);
            row["VALUEDATA1"] = pageController.GetHttpParameter("VALUEDATA1", string.Empty);
            row["VALUEDATA2"] = pageController.GetHttpParameter("VALUEDATA2", string.Empty);
            infos.Rows.Add(row);


			if (useSqlParameters)
			{
				// Callers read the parameters from Conditions.ExtendedProperties["SqlParameters"];
				// in inline mode the key is absent.
				paramsTable.ExtendedProperties.Add("SqlParameters", prmValues);
			}
			
            dataSet.Tables.Add(infos);
            dataSet.Tables.Add(paramsTable);

            return dataSet;
        }

	    /// <summary>
	    /// Builds table rows of HTML for the relevant data in the WFRELDATA table and returns them
	    /// in a Hashtable under "buffer", with the number of data the user may see under "count".
	    /// Rows follow that table's DefaultView order.
	    /// </summary>
	    public static Hashtable GenerateProcessDataList(PageController pageController, DataSet relDataDataSet, bool isSuperUserMode, int processId, bool isProcessInstanceData, bool isOnClick)
	    {
		    bool hasProcessDataAccess = false;

			string link = null;
			string readHeaderHtml = String.Empty;
			int relevantDataCount = 0;
			string parity = string.Empty;

			// The WFRELDATA table must exist; with no rows, the result is count 0 and an empty
			// buffer.
			if (relDataDataSet.Tables["WFRELDATA"].Rows.Count > 0)
            {
                IEnumerator relDataDataViewEnum = relDataDataSet.Tables["WFRELDATA"].DefaultView.GetEnumerator();
                // When this setting is off, data with an empty value of a known type is not
                // rendered; unknown types always render.
                bool showAssociatedDataWithEmptyValue = pageController.ApplicationShowAssociatedDataWithEmptyValue;
                while (relDataDataViewEnum.MoveNext())
                {
                    DataRowView record = (DataRowView) relDataDataViewEnum.Current;
                    // Superuser mode skips the per-data access check; otherwise the delegated
                    // identity is checked in delegation mode and the current user otherwise.
                    if (!isSuperUserMode)
                    {
                        hasProcessDataAccess = 
                            pageController.IsDelegationMode 
                            ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1)) 
                            : pageController.CurrentUserIdentity.HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1));
                    }

                    if (isSuperUserMode || hasProcessDataAccess)
                    {
                        // Parity alternates between "Alternate" and "" for each visible data,
                        // starting with "Alternate". It is appended to class names, so the first
                        // row uses CellValueAlternate.
                        parity = parity.Equals("Alternate") ? string.Empty : "Alternate";
                        // The count and parity advance before the empty-value check, so data
                        // hidden as empty still counts and still shifts the alternation.
                        relevantDataCount++;
                        var dataDesc = DataAccess.GetStringFieldValue(record, "DESCRIPTION", String.Empty).Trim();
                        var formatString = DataAccess.GetStringFieldValue(record, "FORMAT_STRING", String.Empty).Trim();
                        var formatCulture = DataAccess.GetStringFieldValue(record, "FORMAT_CULTURE", String.Empty).Trim();
                        // Precision 0 and time zone 0 mean "none": DisplayProcessDataNumeric then
                        // applies no precision, and DisplayProcessDataDateTime uses the user's
                        // zone.
                        var formatPrecision = DataAccess.GetInt32FieldValue(record, "FORMAT_PRECISION", 0);
                        var formatTimezone = DataAccess.GetInt32FieldValue(record, "FORMAT_TIMEZONE", 0);
                        string dataValueTxt = DataAccess.GetStringFieldValue(record, "VALUE_TEXT", String.Empty);
                        string datatype = DataAccess.GetStringFieldValue(record, "ID_DATATYPE", String.Empty);

                        bool enableRender = true;
                        if (!showAssociatedDataWithEmptyValue)
                        {
                            switch (datatype)
                            {
                                case "TEXT":
                                    if (String.IsNullOrEmpty(dataValueTxt))
                                        enableRender = false;
                                    break;
                                case "NUMERIC":
                                    if (DataAccess.GetFieldValue(record, "VALUE_NUMERIC") == null)
                                        enableRender = false;
                                    break;
                                case "DATETIME":
                                    if (DataAccess.GetFieldValue(record, "VALUE_DATETIME") == null)
                                        enableRender = false;
                                    break;
                                case "FILE":
                                    if (DataAccess.GetFieldValue(record, "VALUE_FILE_SIZE") == null)
                                        enableRender = false;
                                    break;
                            }
                        }
                        if (enableRender)
                        {
                            string dataDescTxt = pageController.Server.HtmlEncode(dataDesc);
                            switch (datatype)
                            {
                                case "TEXT":
                                    readHeaderHtml += "<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">";
                                    readHeaderHtml += "<td class=\"CellDescription" + parity + "\"><span class=\"Label TruncateJS Multi\">" + dataDescTxt + "</span></td>";
                                    readHeaderHtml += "<td class=\"CellValue" + parity + "\">";
                                    // The title holds the full encoded value. The visible part
                                    // goes through DisplayProcessDataText without truncation, and
                                    // shortening is left to the TruncateJS class.
                                    readHeaderHtml += "<span class=\"Label TruncateJS Multi NoTitle\" title=\"" + pageController.Server.HtmlEncode(dataValueTxt) + "\">" + Helper.DisplayProcessDataText(pageController,dataValueTxt) + "</span>";
                                    break;
                                case "NUMERIC":
                                    readHeaderHtml += "<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">";
                                    readHeaderHtml += "<td class=\"CellDescription" + parity + "\"><span class=\"Label TruncateJS Multi\">" + dataDescTxt + "</span></td>";
                                    readHeaderHtml += "<td class=\"CellValue" + parity + "\"><span class=\"Label\">";
                                    
                                    // A null number shows a non-breaking space instead of 0.
                                    if (DataAccess.GetFieldValue(record, "VALUE_NUMERIC") != null)
                                        readHeaderHtml += DisplayProcessDataNumeric(pageController, DataAccess.GetDoubleFieldValue(record, "VALUE_NUMERIC", 0), formatString, formatPrecision, formatCulture);
                                    else
                                        readHeaderHtml += "&nbsp;";
                                    readHeaderHtml += "</span>";
                                    break;
                                case "DATETIME":
                                    readHeaderHtml += "<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">";
                                    readHeaderHtml += "<td class=\"CellDescription" + parity + "\"><span class=\"Label TruncateJS Multi\">" + dataDescTxt + "</span></td>";
                                    // The cell title shows the formatted date followed by the name
                                    // of the zone used: the data's own zone when FORMAT_TIMEZONE
                                    // is above 0, otherwise the user's.
                                    readHeaderHtml += "<td class=\"CellValue" + parity + "\"" + " title=\"" + DisplayProcessDataDateTime(pageController, DataAccess.GetDateTimeFieldValue(record, "VALUE_DATETIME", DateTime.MinValue), formatString, formatCulture, formatTimezone) + (formatTimezone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimezone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">";
                                    readHeaderHtml += "<span class=\"Label\">";
                                    readHeaderHtml += DisplayProcessDataDateTime(pageController, DataAccess.GetDateTimeFieldValue(record, "VALUE_DATETIME", DateTime.MinValue), formatString, formatCulture, formatTimezone);
                                    readHeaderHtml += "</span>";
                                    break;
                                case "FILE":
                                    string fileName = DataAccess.GetStringFieldValue(record, "VALUE_FILE_NAME", String.Empty);
                                    // GetFileIcon gives "" only for an empty file name; otherwise
                                    // it returns an icon path under ImagesFolderPath.
                                    string filenameIcon = GetFileIcon(fileName);

                                    readHeaderHtml += "<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">";
                                    readHeaderHtml += "<td class=\"CellDescription" + parity + "\"><span class=\"Label TruncateJS Multi\">" + dataDescTxt + "</span></td>";
                                    readHeaderHtml += "<td class=\"CellValue" + parity + "\">";

                                    if (DataAccess.GetFieldValue(record, "VALUE_FILE_SIZE") != null)
                                    {
                                        // The link script is built only when server downloads are
                                        // enabled; otherwise link stays null and the anchor's
                                        // script block is empty.
                                        if (pageController.ApplicationServerResponseDownloadFiles)
                                        {
                                            // Instance data calls downloadSecuredFile with the
                                            // process id first; other data calls downloadFile
                                            // without it. Both pass 'N' and the
                                            // WFGEN_SECURED_DOWNLOAD_FRAME target.
                                            if (isProcessInstanceData)
                                                link = "downloadSecuredFile(" +
                                                       processId + "," +
                                                       DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1) + "," +
                                                       DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1) + "," +
                                                       DataAccess.GetInt32FieldValue(record, "NUM_VALUE", -1) + "," +
                                                       "'N'" + "," +
                                                       "'" + "WFGEN_SECURED_DOWNLOAD_FRAME" + "'" + ");";
                                            else
                                                link = "downloadFile(" +
                                                       DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1) + "," +
                                                       DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1) + "," +
                                                       DataAccess.GetInt32FieldValue(record, "NUM_VALUE", -1) + ", " +
                                                       "'N'" + ", " +
                                                       "'" + "WFGEN_SECURED_DOWNLOAD_FRAME" + "'" + ");";
                                            // For instance data the call goes through
                                            // window.opener, so this HTML runs in a window opened
                                            // by a page that defines these functions.
                                            link = (isProcessInstanceData ? "window.opener." : "") + link;
                                        }

                                        if (isProcessInstanceData)
                                        {
                                            // isOnClick puts the script in onclick with a void
                                            // href; otherwise the script is the href itself.
                                            readHeaderHtml += "<a class=\"LinkDownload\"" + (isOnClick ? " onclick=\"javascript:{" + link + "}\" href=\"javascript:void(0);\">" : " href=\"javascript:{" + link + "}\">");

                                            if (!String.IsNullOrEmpty(filenameIcon))
                                                readHeaderHtml += "<img class=\"Icon\" title=\"" + pageController.Server.HtmlEncode(fileName) + "\" src=\"" + pageController.ImagesFolderPath + filenameIcon + "\">";

                                            // The download label is HTML-encoded here but written
                                            // raw in the branch for non-instance data.
                                            readHeaderHtml += pageController.Server.HtmlEncode(pageController.GetLabel("ActivityInstanceFormSubRequestDownloadACopy")) + "</a>";
                                        }
                                        else
                                        {
                                            readHeaderHtml += "<a class=\"LinkDownload\"" + (isOnClick ? " onclick=\"javascript:{" + link + "}\" href=\"javascript:void(0);\">" : " href=\"javascript:{" + link + "}\">");

                                            if (!String.IsNullOrEmpty(filenameIcon))
                                                readHeaderHtml += "<img class=\"Icon\" title=\"" + pageController.Server.HtmlEncode(fileName) + "\" src=\"" + pageController.ImagesFolderPath + filenameIcon + "\">";

                                            readHeaderHtml += pageController.GetLabel("ActivityInstanceFormSubRequestDownloadACopy");
                                            readHeaderHtml += "</a>";
                                        }
                                    }
                                    else
                                    {
                                        readHeaderHtml += "<span class=\"Label\">&nbsp;</span>";
                                    }
                                    break;
                            }
                        }
                        readHeaderHtml += "</td></tr>";
                    }
                }
			}
            // The caller gets the row count separately from the HTML so it can, for example, hide
            // an empty section.
            return new Hashtable() { { "count", relevantDataCount }, { "buffer", readHeaderHtml } };
	    }

	    /// <summary>
        /// Merge process data (values from a process instance) and process instance information (subject, initiator, state, dates, etc.) in a single dataset.
        /// </summary>
		/// <param name="pageController">pageController</param>
        /// <param name="processInstanceData">A dataset such as the ones returned by the SearchWorkflow() method (as its 2nd argument).</param>
        /// <param name="processData">A dataset such as the ones returned by the GetWorkflowProcessData() method (as its 1st argument).</param>
        /// <param name="processInstances">A dataset such as the ones returned by the GetClientRequests() method.</param>
        /// <param name="isAi">A boolean value indicating whether processInstances param is about ActivityInstance or not (for older calls)</param>
        /// <param name="sectionNamePrefix">A prefix used to adjust the 'rel' tag for Quick View links.</param>
        /// <returns>A dataset such as the ones returned by the GetWorkflowHistory() method.</returns>
		public static DataSet GetClientRequestsData(PageController pageController, DataSet processInstanceData, DataSet processData, DataSet processInstances, bool isAi, string sectionNamePrefix)
		{
			// Shortcut that renders file values as HTML links instead of returning bare URLs.
			return GetClientRequestsData(pageController, processInstanceData, processData, processInstances, isAi, sectionNamePrefix, false);
		}

		/// <summary>
		/// Merge process data (values from a process instance) and process instance information (subject, initiator, state, dates, etc.) in a single dataset.
		/// </summary>
		/// <param name="returnOnlyFileUrl">True to return only the encoded download URL of file data</param>
		/// <param name="pageController">pageController</param>
		/// <param name="processInstanceData">A dataset such as the ones returned by the SearchWorkflow() method (as its 2nd argument).</param>
		/// <param name="processData">A dataset such as the ones returned by the GetWorkflowProcessData() method (as its 1st argument).</param>
		/// <param name="processInstances">A dataset such as the ones returned by the GetClientRequests() method.</param>
		/// <param name="isAi">A boolean value indicating whether processInstances param is about ActivityInstance or not (for older calls)</param>
		/// <param name="sectionNamePrefix">A prefix used to adjust the 'rel' tag for Quick View links.</param>
		/// <returns>A dataset such as the ones returned by the GetWorkflowHistory() method.</returns>
		public static DataSet GetClientRequestsData(PageController pageController, DataSet processInstanceData, DataSet processData, DataSet processInstances, bool isAi, string sectionNamePrefix, bool returnOnlyFileUrl)
        {
            // Pivots request data into one row per request in processInstances. The row has a
            // PROCESS_INST column plus one column per distinct data name in processData. Each cell
            // holds plain text, a number, a date, an encoded URL or an HTML link, depending on the
            // data type and flags.
            string dataFile = null;
            Hashtable dataName = new Hashtable();
            DataSet result = new DataSet();

            // This manager is used only to build file paths when server-side downloads are off.
            var mgrProcDat = new WorkflowDataManager(pageController.Settings, null);

            result.Tables.Add("DATA");
            result.Tables["DATA"].Columns.Add("PROCESS_INST");

            // dataName acts as a set of column names; a name that repeats in processData adds its
            // column only once.
            foreach (DataRow dataRow in processData.Tables[0].Rows)
            {
                if (!dataName.ContainsKey(DataAccess.GetStringFieldValue(dataRow, "NAME")))
                {
                    result.Tables["DATA"].Columns.Add(DataAccess.GetStringFieldValue(dataRow, "NAME"));
                    dataName.Add(DataAccess.GetStringFieldValue(dataRow, "NAME"), DataAccess.GetStringFieldValue(dataRow, "NAME"));
                }
            }
            DataView processInstanceDataView = processInstanceData.Tables[0].DefaultView;
            // FindRows needs the view sorted on the key it searches, so sorting by ID_PROCESS_INST
            // lets FindRows(id) return every data row of one instance. The sort stays on the
            // caller's table view.
            processInstanceDataView.Sort = "ID_PROCESS_INST ASC";

            // When isAi is true, the requests table carries the instance id in AI_ID_PROCESS_INST.
            string columnName = isAi ? "AI_ID_PROCESS_INST" : "ID_PROCESS_INST";
            foreach (DataRow requestRow in processInstances.Tables[0].Rows)
            {
                // A request without an id gives -1, which matches nothing, so its row holds only
                // PROCESS_INST = -1.
                IEnumerator dataToAdd = processInstanceDataView.FindRows(DataAccess.GetInt32FieldValue(requestRow, columnName, -1)).GetEnumerator();

                DataRow row = result.Tables[0].NewRow();
                row["PROCESS_INST"] = DataAccess.GetInt32FieldValue(requestRow, columnName, -1);
                while (dataToAdd.MoveNext())
                {
                    DataRowView record = (DataRowView)dataToAdd.Current;
                    string fieldName = DataAccess.GetStringFieldValue(record, "DATA_NAME");

                    // Data names not listed in processData have no column and are skipped.
                    if (dataName.ContainsKey(fieldName))
                    {
                        var dataType = DataAccess.GetStringFieldValue(record, "DATA_TYPE");
                        switch (dataType)
                        {
                            case "TEXT":
                                // Empty text becomes "&nbsp;" so an HTML cell is not empty; cells
                                // therefore mix raw text with markup.
                                if (DataAccess.GetStringFieldValue(record, "DATA_VALUE_TEXT") != String.Empty)
                                    row[fieldName] = DataAccess.GetStringFieldValue(record, "DATA_VALUE_TEXT");
                                else
                                    row[fieldName] = "&nbsp;";
                                break;

                            case "NUMERIC":
                                // A null number becomes 0 through the default argument, so it
                                // cannot be told apart from a real 0.
                                row[fieldName] = DataAccess.GetDoubleFieldValue(record, "DATA_VALUE_NUMERIC", 0);
                                break;

                            case "DATETIME":
                                // DateTime.MinValue stands for "no date" and is stored as DBNull.
                                if (DataAccess.GetDateTimeFieldValue(record, "DATA_VALUE_DATETIME", DateTime.MinValue) != DateTime.MinValue)
                                    row[fieldName] = DataAccess.GetDateTimeFieldValue(record, "DATA_VALUE_DATETIME", DateTime.MinValue);
                                else
                                    row[fieldName] = DBNull.Value;
                                break;

                            case "FILE":
                            {
                                string link;
                                string bufferUrl;
                                if (pageController.ApplicationServerResponseDownloadFiles)
                                {
                                    if (DataAccess.GetStringFieldValue(record, "DATA_VALUE_FILENAME", String.Empty) != String.Empty)
                                    {
                                        dataFile = DataAccess.GetStringFieldValue(record, "DATA_VALUE_FILENAME");

                                        // URL-only mode stores an absolute DATASET_FILE_DOWNLOAD
                                        // URL with ids, file name and field name, then URL-encodes
                                        // it as a whole so it can be embedded in another value. In
                                        // delegation mode the delegator's id is appended.
                                        if (returnOnlyFileUrl)
                                        {
                                            int processId = DataAccess.GetInt32FieldValue(record, "ID_PROCESS", -1);
                                            int reldataId = DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1);
                                            int datasetId = DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1);
                                            int dataNumValue = DataAccess.GetInt32FieldValue(record, "DATA_NUM_VALUE", -1);
                                            int requestId = DataAccess.GetInt32FieldValue(record, "ID_PROCESS_INST", -1);
                                            string strUserId = pageController.IsDelegationMode ? $"&ID_USER_DELEGATOR={((UserIdentity)pageController.DelegatedUserIdentity).UserId}" : "";
                                            string rawUrl = $"{pageController.PortalUrl}?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS={processId}&ID_RELDATA={reldataId}&ID_DATASET={datasetId}&NUM_VALUE={dataNumValue}&NO_CHARSET=Y&NO_REDIRECTION=Y&FILENAME={dataFile}&ID_PROCESS_INST={requestId}&FIELDNAME={fieldName}{strUserId}";
                                            row[fieldName] = HttpUtility.UrlEncode(rawUrl);
                                        }
                                        else
                                        {
                                            // The icon becomes an img tag; with no file name there
                                            // is no icon and a blank label is used instead.
                                            var filenameIcon = GetFileIcon(dataFile);

                                            if (filenameIcon != string.Empty)
                                                bufferUrl = "<img class=\"Icon\" title=\"" + pageController.Server.HtmlEncode(dataFile) + "\" border=\"0\" src='" + pageController.ImagesFolderPath + filenameIcon + "'>";
                                            else
                                                bufferUrl = "<span class=\"Label\">&nbsp;</span>";

                                            // Quick view applies only when a section prefix is
                                            // given and the feature is on. The cell then gets a
                                            // preview link, whose rel value groups files of the
                                            // same section and field, and a separate download
                                            // link.
                                            if (!String.IsNullOrEmpty(sectionNamePrefix) && pageController.PortalQuickViewEnabled)
                                            {
                                                // Quick view is used for the configured quick-view
                                                // data name, or for file names longer than 4
                                                // characters whose extension occurs in the comma
                                                // list. The test is a substring check against that
                                                // list.
                                                if (pageController.PortalQuickViewDataName == fieldName || (!String.IsNullOrEmpty(dataFile) && dataFile.Length > 4 && "html,htm,xml,xsl,txt,pdf,jpeg,jpg,jpe,png,pne,gif,bmp".Contains(dataFile.Substring(dataFile.LastIndexOf(Convert.ToChar("."))+1).ToLower())))
                                                {
                                                    link = "<a" + 
                                                            " href=\"" + pageController.ScriptPath + "?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=" + DataAccess.GetInt32FieldValue(record, "ID_PROCESS", -1) + "&ID_RELDATA=" + DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1) + "&ID_DATASET=" + DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1) + "&NUM_VALUE=" + DataAccess.GetInt32FieldValue(record, "DATA_NUM_VALUE", -1) + "&NO_CHARSET=Y&NO_REDIRECTION=Y" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : string.Empty) + "\"" +
                                                            " rel=\"" + sectionNamePrefix + fieldName + "\"" +
                                                            " rev=\"" + DataAccess.GetInt32FieldValue(record, "ID_PROCESS", -1) + "_" + DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1) + "_" + DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1) + "\"" +
                                                            " class=\"Link\" title=\"" +  pageController.GetLabel("QuickViewRequestNo") + DataAccess.GetInt32FieldValue(record, "ID_PROCESS_INST", -1) + " - " + fieldName + "\"" +
                                                            ">" +
                                                                bufferUrl +
                                                            "</a>";

                                                    link +="<a" +
                                                            " href=\"javascript:downloadFile(" + DataAccess.GetInt32FieldValue(record, "ID_PROCESS", -1) +","+ DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1)+ ","+ DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1)+ ","+ DataAccess.GetInt32FieldValue(record, "DATA_NUM_VALUE", -1)+ ",'N','WFGEN_SECURED_DOWNLOAD_FRAME');\"" +
                                                            " class=\"Link\"" +
                                                            ">" +
                                                                pageController.GetLabel("PortalPagesGetClientRequestDataSetDownload") +
                                                            "</a>";

                                                    row[fieldName] = link;
                                                    // This break leaves the switch on the data type, so
                                                    // the plain download link below is not written over
                                                    // the quick-view cell.
                                                    break;
                                                }
                                            }

                                            // The default cell is a single link that contains the
                                            // icon and the download label and calls downloadFile.
                                            link = "javascript:downloadFile(" + DataAccess.GetInt32FieldValue(record, "ID_PROCESS", -1) + "," + DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1) + "," + DataAccess.GetInt32FieldValue(record, "ID_DATASET", -1) + "," + DataAccess.GetInt32FieldValue(record, "DATA_NUM_VALUE", -1) + ",'N','WFGEN_SECURED_DOWNLOAD_FRAME');";
                                            row[fieldName] = "<a href=\"" + link + "\" class=\"Link\">" + bufferUrl + pageController.GetLabel("PortalPagesGetClientRequestDataSetDownload") + "</a>";
                                        }
                                    }
                                    else
                                        row[fieldName] = "&nbsp;";
                                }
                                else
                                {
                                    if (DataAccess.GetStringFieldValue(record, "DATA_VALUE_FILENAME") != String.Empty)
                                    {
                                        bufferUrl = GetFileIcon(DataAccess.GetStringFieldValue(record, "DATA_VALUE_FILENAME"));
                                        if (bufferUrl != string.Empty)
                                            bufferUrl = "<img class=\"Icon\" title=\"" + pageController.Server.HtmlEncode(dataFile) + "\" border=\"0\" src=\"" + pageController.ImagesFolderPath + bufferUrl + "\" >";
                                        else
                                            bufferUrl = "<span class=\"Label\">&nbsp;</span>";
                                        // Without server downloads, the link comes from the file
                                        // path built for the result row; the href value is written
                                        // without quotes and with a target attribute appended.
                                        link = mgrProcDat.GetWorkflowDataFilePath(row,true) + " target=\"_blank\"";
                                        row[fieldName] = "<a href=" + link + " class=\"Link\">" + bufferUrl + pageController.GetLabel("PortalPagesGetClientRequestDataSetDownload") + "</a>";
                                    }
                                    else
                                        row[fieldName] = "&nbsp;";
                                }
                                break;
                            }
                        }
                    }
                }
                // The row is added even when no data matched, so every request appears once.
                result.Tables[0].Rows.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Add a node to an XML document.
        /// </summary>
        public static void XmlAppendNode(XmlDocument xmlDom, XmlNode parentNode, string name, string text, KeyedList attributes)
        {
			// Builds the node with XmlCreateNode and appends it as the last child of parentNode.
			XmlNode node = Helper.XmlCreateNode(xmlDom, name, text, attributes);
            parentNode.AppendChild(node);
        }

        /// <summary>
        /// Create a node in an XML document.
        /// </summary>
        public static XmlNode XmlCreateNode(XmlDocument xmlDom, string name, string text, KeyedList attributes)
		{
			// Creates an element in the empty namespace; null text becomes an empty string.
			XmlNode node = xmlDom.CreateNode(XmlNodeType.Element, name, string.Empty);
			node.InnerText = string.IsNullOrEmpty(text) ? string.Empty : text;
            if (attributes == null)
                return node;

            // Attributes are added in the KeyedList's key order; each value is turned into a
            // string with ToString, so a null value throws.
            IEnumerator enumerator = attributes.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string attributeName = (string)enumerator.Current;
                Helper.XmlCreateAttribute(xmlDom, node, attributeName, attributes[attributeName].ToString());
            }
			return node;
		}
        
        /// <summary>
        /// Create an attribute on a node of an XML document.
        /// </summary>
		public static void XmlCreateAttribute(XmlDocument xmlDom, XmlNode xmlNode, string name, string value)
		{
			// Creates a namespace-less attribute. SetNamedItem replaces any attribute with the
			// same name. With a null xmlNode the attribute is created and then dropped.
			XmlNode node = xmlDom.CreateNode(XmlNodeType.Attribute, name, string.Empty);
			node.InnerText = string.IsNullOrEmpty(value) ? string.Empty : value;

			if (xmlNode != null)
				xmlNode.Attributes.SetNamedItem(node);
		}

		/// <summary>
		/// AddXmlElement
		/// </summary>
		/// <param name="documentXml">Source XML doc to be add</param>
		/// <param name="parentNode">Parent XmlNode</param>
		/// <param name="elementName">New element to be added into this Document</param>
		/// <param name="elementText">Value of this element</param>
		/// <param name="attributeList">list of attribute to be added</param>
		/// <returns>XmlNode</returns>
		public static XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementText, KeyedList attributeList)
        {
            // Same as the prefixed overload with no prefix and no namespace; returns the appended
            // node so callers can nest children under it.
            XmlNode node = Helper.CreateXmlElement(documentXml, null, elementName, null, elementText, attributeList);
            parentNode.AppendChild(node);

            return node;
        }

		/// <summary>
		/// AddXmlElement
		/// </summary>
		/// <param name="documentXml">Source document to be added</param>
		/// <param name="parentNode">Parent XmlNode</param>
		/// <param name="prefix">Prefix of the element to add</param>
		/// <param name="elementName">Node name</param>
		/// <param name="elementNameSpace">Namespace URI</param>
		/// <param name="elementText">Value of this element</param>
		/// <param name="attributeList">list of attributes added</param>
		/// <returns>new Xml Node added</returns>
		public static XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string prefix, string elementName, string elementNameSpace, string elementText, KeyedList attributeList)
		{
			XmlNode node = Helper.CreateXmlElement(documentXml, prefix, elementName, elementNameSpace, elementText, attributeList);
			parentNode.AppendChild(node);

			return node;
		}

		/// <summary>
		/// CreateXmlElement
		/// </summary>
		/// <param name="documentXml">Source Document</param>
		/// <param name="prefix">Prefix of the element to add</param>
		/// <param name="nodeName">Node name</param>
		/// <param name="nodeNameSpace">Namespace URI</param>
		/// <param name="nodeText">Value of this element</param>
		/// <param name="attributeList">list of attributes added</param>
		/// <returns>XmlElement</returns>
		private static XmlElement CreateXmlElement(XmlDocument documentXml, string prefix, string nodeName, string nodeNameSpace, string nodeText, KeyedList attributeList)
        {            
            // Without a prefix, the two-argument CreateElement is used and the namespace may be
            // null; with a prefix, the element is qualified as prefix:name in nodeNameSpace.
            XmlElement newElement = string.IsNullOrEmpty(prefix) ? documentXml.CreateElement(nodeName, nodeNameSpace) : documentXml.CreateElement(prefix, nodeName, nodeNameSpace);
            newElement.InnerText = nodeText ?? "";

            if (attributeList == null)            
                return newElement;            
            // A null or empty attribute list returns the element with text only.
            if (attributeList.Count <= 0)            
                return newElement;            

            foreach (var item in attributeList.Keys)
            {
                // Convert.ToString turns a null value into an empty string instead of throwing.
                string attributeValue = Convert.ToString(attributeList[item]);
                newElement = CreateXmlAttribute(documentXml, newElement, Convert.ToString(item), attributeValue);
            }

            return newElement;
        }

        /// <summary>
        /// CreateXmlAttribute
        /// </summary>
        /// <param name="documentXml">Source Document</param>
        /// <param name="newElement">New element to be added into this Document</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <param name="attributeValue">Attribute Value</param>
        /// <returns>XmlElement</returns>
        private static XmlElement CreateXmlAttribute(XmlDocument documentXml, XmlElement newElement, string attributeName, string attributeValue)
        {
            // Creates the attribute without a namespace; a null value becomes empty text.
            XmlAttribute xmlAttribute = documentXml.CreateAttribute(attributeName);
            xmlAttribute.InnerText = attributeValue ?? string.Empty;
            newElement.Attributes.Append(xmlAttribute);

            return newElement;
        }

        /// <summary>
        /// Get the inner text of an attribute of an xml node
        /// </summary>
        public static string GetXmlAttributeInnerText(string attributeName, XmlNode xmlNode)
        {
            // Returns "" for a null node, a node without attributes, or a missing attribute.
            // XmlNode.Attributes is null for non-element nodes, so xmlNode must be an element.
            string result = "";

            if (xmlNode == null)
                return result;
            if (xmlNode.Attributes.Count == 0)
                return result;
            if (xmlNode.Attributes[attributeName] != null)
				result = xmlNode.Attributes[attributeName].InnerText;

            return result;
        }

        /// <summary>
        /// Serve a file to the browser.
        /// </summary>
        public static void Download(PageController pageController)
        {
			// Serves a file chosen by ID_DATASET. It finds the file record, works out which
			// process, relevant data and request it belongs to, runs the access cascade, then
			// streams from disk or database. If the record cannot be read, it redirects to the
			// archive site when one is configured.
			string dataFile, filetype;

			int processId = 0;
			int requestId = 0;
			int activityId = 0;
			bool storeInDB;
			// Only the first entry of a comma-separated ID_DATASET is used.
			int datasetId = Convert.ToInt32(pageController.GetHttpParameter("ID_DATASET").Split(',').GetValue(0));
			bool asAttachment = pageController.GetHttpParameter("ATTACHMENT", "N") == "Y";
            
			// In delegation mode access is checked for the delegator, not for the person logged
			// in.
			WorkflowUserIdentity loggedUser = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
			WorkflowDataManager mgrProcDat = new WorkflowDataManager(pageController.Settings, null);

			try
            {
                DataRow dataSet = mgrProcDat.GetWorkflowDataFileValue(datasetId, true);

                storeInDB   = DataAccess.GetStringFieldValue(dataSet, "STOREINDB", "N") == "Y";
                dataFile    = DataAccess.GetStringFieldValue(dataSet, "VALUE_FILE_NAME");
                filetype    = DataAccess.GetStringFieldValue(dataSet, "VALUE_FILE_CONTENTTYPE");

                // The owner is looked for in order: process-level data, whose request id stays 0,
                // then process-instance data, then activity-instance data. If none is complete,
                // all ids stay 0 and only identity-wide rights can grant access.
                if (dataSet["P_ID_PROCESS"] != DBNull.Value && dataSet["P_ID_RELDATA"] != DBNull.Value)
                {
                    processId = DataAccess.GetInt32FieldValue(dataSet, "P_ID_PROCESS", 0);
                    activityId = DataAccess.GetInt32FieldValue(dataSet, "P_ID_RELDATA", 0);
                }
                else if (dataSet["PI_ID_PROCESS"] != DBNull.Value && dataSet["PI_ID_RELDATA"] != DBNull.Value && dataSet["PI_ID_PROCESS_INST"] != DBNull.Value)
                {
                    processId = DataAccess.GetInt32FieldValue(dataSet, "PI_ID_PROCESS", 0);
                    activityId = DataAccess.GetInt32FieldValue(dataSet, "PI_ID_RELDATA", 0);
                    requestId = DataAccess.GetInt32FieldValue(dataSet, "PI_ID_PROCESS_INST", 0);
                }
                else if (dataSet["AI_ID_PROCESS"] != DBNull.Value && dataSet["AI_ID_RELDATA"] != DBNull.Value && dataSet["AI_ID_PROCESS_INST"] != DBNull.Value)
                {
                    processId = DataAccess.GetInt32FieldValue(dataSet, "AI_ID_PROCESS", 0);
                    activityId = DataAccess.GetInt32FieldValue(dataSet, "AI_ID_RELDATA", 0);
                    requestId = DataAccess.GetInt32FieldValue(dataSet, "AI_ID_PROCESS_INST", 0);
                }
            }
            catch
            {
                // Any failure to read the record is treated as "not in this database". With an
                // archive site configured, the request is re-posted there; otherwise a not-found
                // message is written.
                if (!String.IsNullOrEmpty(pageController.ApplicationArchiveSiteUrl))
                {
                    KeyedList harray = new KeyedList();

                    pageController.Write("<html>");
                    pageController.Write("<body>");

                    // The archive form posts to show.aspx under the configured archive address.
                    pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ApplicationArchiveSiteUrl + "/show.aspx\">");
                        // get all parameters from request
                    if (pageController.Request.QueryString.Count > 0)
                    {
                        // Query string values are copied first, then form values; harray skips
                        // repeated keys, so a key present in both keeps its query string value.
                        for (int i = 0 ; i < pageController.Request.QueryString.Count ; i++)
                        {
                            if (!harray.Contains(pageController.Request.QueryString.GetKey(i)))
                            {
								harray.Add(pageController.Request.QueryString.GetKey(i), pageController.Request.QueryString.Get(i));
								pageController.RegisterHiddenField(pageController.Request.QueryString.GetKey(i), pageController.Request.QueryString.Get(i));
                            }
                        }
                    }

                    if (pageController.Request.Form.Count > 0)
                    {
                        for (int i = 0 ; i < pageController.Request.Form.Count ; i++)
                        {
                            if (!harray.Contains(pageController.Request.Form.GetKey(i)))
                            {
								harray.Add(pageController.Request.Form.GetKey(i), pageController.Request.Form.Get(i));
								pageController.RegisterHiddenField(pageController.Request.Form.GetKey(i), pageController.Request.Form.Get(i));
                            }
                        }
                    }

                    pageController.Write("</form>");
                    pageController.Write("<script type=\"text/javascript\">");

					// With confirmation on, a dialog asks before submitting; cancelling closes the
					// dialog through window.parent.$WFD_SHOW_FORM_HELPER_DOC.
					if (pageController.ApplicationEnableArchiveSiteRedirectConfirmation)
					{
						pageController.Write("      $.confirm(");
						// Labels pass through FormatUnicodeStringToHexa before they are placed
						// inside JavaScript string literals.
						pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalArchiveSiteRedirectFileConfirmMessage")) + "\", ");
						pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleMessage")) + "\", ");
						pageController.Write("          function(){  ");
						pageController.Write("              document.getElementById('FORM_REDIR').submit();");
						pageController.Write("          },");
						pageController.Write("          function(){ window.parent.$WFD_SHOW_FORM_HELPER_DOC.dialog('close');} ");
						pageController.Write("      ); ");
					}
					else
						pageController.Write("    document.getElementById('FORM_REDIR').submit();");

					pageController.Write("</script>");
                    pageController.Write("</body>");
                    pageController.Write("</html>");
                }
                else
                    pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"));
                return;
            }

			// Access is granted to an administrator, a process manager, someone who supervises
			// both the process and this request, a request viewer of the process, or someone who
			// acted in the request and has access to this data. Only when all of these fail is the
			// error written. For example, a process supervisor who does not supervise this request
			// falls through to the viewer check.
			if ((!loggedUser.IsAdministrator) &&
                (!loggedUser.IsMemberOfProcessManager(processId)))
            {
                if ((!loggedUser.IsMemberOfProcessSupervisor(processId)) ||
                    (!loggedUser.IsRequestSupervisor(requestId)))
                {
                    if (!loggedUser.IsMemberOfProcessRequestViewer(processId))
                    {
                        if ((!loggedUser.HasActedInRequest(requestId)) ||
                            (!loggedUser.HasProcessDataAccess(processId, activityId)))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                            return;
                        }
                    }
                }
            }

            try
            {
                // STOREINDB "Y" streams the BLOB, and anything else reads from the file system. A
                // missing file gives the not-found message; every other error gives the generic
                // one.
                if (!storeInDB)
                    SendFileFromFileSystem(pageController, datasetId, dataFile, filetype, asAttachment);
                else
                    SendFileFromDatabase(pageController, datasetId, dataFile, filetype, asAttachment);
            }
            catch (FileNotFoundException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"), ex);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }
        }

        /// <summary>
        /// Serve a file to the browser read from database storage (dataset table)
        /// </summary>
        public static void DownloadDataFile(PageController pageController)
        {
            // Serves the file held in one named data of a request. The data name defaults to the
            // quick-view data name, or to FORM_ARCHIVE when none is set. There is no archive-site
            // fallback here: both lookups write a not-found message on failure.
            int requestId       = pageController.GetInt32HttpParameter("ID_PROCESS_INST",   0);
            string dataName     = pageController.GetHttpParameter("DATA_NAME",              !String.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : "FORM_ARCHIVE");
			bool asAttachment   = pageController.GetHttpParameter("ATTACHMENT",             "N") == "Y";

            WorkflowUserIdentity loggedUser = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
            DataAccess data = new DataAccess(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);
            WorkflowsManager mgrProc = new WorkflowsManager(pageController.Settings, data);
            DataRow procData;
			
            try
            {
            	// The first lookup gives the process, relevant data and dataset ids; the second
            	// gives the storage details of the file.
            	procData = mgrProc.GetRequestData(requestId, dataName);
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"));
                return;
            }

			int processId       = DataAccess.GetInt32FieldValue(procData,"ID_PROCESS",0);
			int activityId      = DataAccess.GetInt32FieldValue(procData,"ID_RELDATA",0);
			int datasetId       = DataAccess.GetInt32FieldValue(procData,"ID_DATASET",0);
			WorkflowDataManager mgrProcDat = new WorkflowDataManager(pageController.Settings, null);

			try
			{
				procData = mgrProcDat.GetWorkflowDataFileValue(datasetId, false);
			}
			catch
			{
				pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"));
				return;
			}

			bool storeInDB      = DataAccess.GetStringFieldValue(procData, "STOREINDB", "N") == "Y";
			string dataFile     = DataAccess.GetStringFieldValue(procData, "VALUE_FILE_NAME");
			string filetype     = DataAccess.GetStringFieldValue(procData, "VALUE_FILE_CONTENTTYPE");

			// Same access cascade as in Download, checked against the ids found for this request.
			if ((! loggedUser.IsAdministrator) && 
				(!loggedUser.IsMemberOfProcessManager(processId)))
			{
				if ((!loggedUser.IsMemberOfProcessSupervisor(processId)) || 
					(!loggedUser.IsRequestSupervisor(requestId)))
				{
					if (!loggedUser.IsMemberOfProcessRequestViewer(processId))
					{
						if ((!loggedUser.HasActedInRequest(requestId)) || 
							(!loggedUser.HasProcessDataAccess(processId, activityId)))
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));	
							return;
						}
					}
				}
			}
			
			try
			{
				if (!storeInDB)
					SendFileFromFileSystem(pageController, datasetId, dataFile, filetype, asAttachment);
				else
					SendFileFromDatabase(pageController, datasetId, dataFile, filetype, asAttachment);										
			}
			catch (FileNotFoundException ex)
			{
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"), ex);
			}
			catch (Exception ex)
            {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
			}
		}

        /// <summary>
        /// Serve a file to the browser read from database storage (dataset table)
        /// </summary>
        public static void DownloadFile(PageController pageController)
        {
            // Serves a file given as a data name or a parameter name, for a request and optionally
            // an activity instance. At least one of the two names is required.
            int requestId       = pageController.GetInt32HttpParameter("ID_PROCESS_INST",   0);
            int activityId      = pageController.GetInt32HttpParameter("ID_ACTIVITY_INST",  0);
            string dataName     = pageController.GetHttpParameter("DATA_NAME",              null);
            string paramName    = pageController.GetHttpParameter("PARAM_NAME",             null);
            bool asAttachment   = pageController.GetHttpParameter("ATTACHMENT",             "N") == "Y";

            if (String.IsNullOrEmpty(dataName) && string.IsNullOrEmpty(paramName))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorMissingDatanameOrParamName"));
                return;
            }

            WorkflowUserIdentity loggedUser = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
            DataAccess data = new DataAccess(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);
            WorkflowsManager mgrProc = new WorkflowsManager(pageController.Settings, data);
            DataRow procData = null;
            int processId, datasetId;

            // With an activity instance, the action data is looked up by name, or by parameter
            // name when no data name is given. A failed lookup leaves procData null instead of
            // stopping here.
            if (activityId > 0)
            {
                bool hasAccess;
                try
                {
					procData = !String.IsNullOrEmpty(dataName) ? mgrProc.GetActionData(requestId, activityId, dataName) : mgrProc.GetActionDataWithParameterName(requestId, activityId, paramName);
                    hasAccess = true;
                }
                catch
                {
                    hasAccess = false;
                }

                // If the action data has no dataset value and the request is closed, the
                // request-level data is used instead, found by the same name or by the action's
                // relevant-data id.
                if (hasAccess && procData["ID_DATASET"] == DBNull.Value && mgrProc.GetRequestState(requestId) == "closed")
                    procData = !String.IsNullOrEmpty(dataName) ? mgrProc.GetRequestData(requestId, dataName) : mgrProc.GetRequestData(requestId, DataAccess.GetInt32FieldValue(procData, "ID_RELDATA", 0));
			}
			else if (!String.IsNullOrEmpty(dataName))
			{
				// Without an activity instance only a data name can be resolved; a lookup failure
				// writes a not-found message.
				try
				{
					procData = mgrProc.GetRequestData(requestId, dataName);
				}
				catch
				{
					pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"));
					return;
				}
			}

            try
            {
                processId       = DataAccess.GetInt32FieldValue(procData, "ID_PROCESS",     0);
                // activityId is replaced by the relevant-data id, which is what
                // HasProcessDataAccess expects below.
                activityId      = DataAccess.GetInt32FieldValue(procData, "ID_RELDATA",     0);
                datasetId       = DataAccess.GetInt32FieldValue(procData, "ID_DATASET",     0);

				WorkflowDataManager mgrProcDat = new WorkflowDataManager(pageController.Settings, null);
				// A failure while reading the ids or the file record ends with the not-found
				// message.
				procData        = mgrProcDat.GetWorkflowDataFileValue(datasetId, false);
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"));
                return;
            }

            bool storeInDB      = DataAccess.GetStringFieldValue(procData, "STOREINDB", "N") == "Y";
            string dataFile     = DataAccess.GetStringFieldValue(procData, "VALUE_FILE_NAME");
            string filetype     = DataAccess.GetStringFieldValue(procData, "VALUE_FILE_CONTENTTYPE");

            // Same access cascade as in Download, checked against the ids resolved above.
            if ((!loggedUser.IsAdministrator) && (!loggedUser.IsMemberOfProcessManager(processId)))
            {
                if ((!loggedUser.IsMemberOfProcessSupervisor(processId)) || (!loggedUser.IsRequestSupervisor(requestId)))
                {
                    if (!loggedUser.IsMemberOfProcessRequestViewer(processId))
                    {
                        if ((!loggedUser.HasActedInRequest(requestId)) || (!loggedUser.HasProcessDataAccess(processId, activityId)))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));	
                            return;
                        }
                    }
                }
            }
			
            try
            {
                if (!storeInDB)
                    SendFileFromFileSystem(pageController, datasetId, dataFile, filetype, asAttachment);
                else
                    SendFileFromDatabase(pageController, datasetId, dataFile, filetype, asAttachment);										
            }
            catch (FileNotFoundException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("HelperDownloadCreateFileStreamErrorTitleError"), pageController.GetLabel("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound"), ex);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }
        }

        /// <summary>
        /// Public Function GetFileContentType
        /// </summary>
        /// <param name="fileExtension">File extension (sample txt)</param>
        /// <param name="defaultContentType">Default type if not exist</param>
        /// <returns>File content type</returns>
		public static string GetFileContentType(string fileExtension, string defaultContentType)
		{			
			// Maps a file extension, given without the dot and matched case-insensitively, to a
			// MIME type; unknown extensions return defaultContentType. fileExtension must not be
			// null. SetResponseWithFileInfo calls this only when the stored type is the generic
			// application/octet-stream.
			switch (fileExtension.ToLower())
			{
				case "evy"			: return "application/envoy";
				case "fif"			: return "application/fractals";
				case "spl"			: return "application/futuresplash";
				case "hta"			: return "application/hta";
				case "acx"			: return "application/internet-property-stream";
				case "hqx"			: return "application/mac-binhex40";
				case "doc"			: return "application/msword";
				case "dot"			: return "application/msword";
				case "*"			: return "application/octet-stream";
				case "bin"			: return "application/octet-stream";
				case "class"		: return "application/octet-stream";
				case "dms"			: return "application/octet-stream";
				case "exe"			: return "application/octet-stream";
				case "lha"			: return "application/octet-stream";
				case "lzh"			: return "application/octet-stream";
				case "oda"			: return "application/oda";
				case "axs"			: return "application/olescript";
				case "pdf"			: return "application/pdf";
				case "fdf"			: return "application/vnd.fdf";
				case "prf"			: return "application/pics-rules";
				case "p10"			: return "application/pkcs10";
				case "crl"			: return "application/pkix-crl";
				case "ai"			: return "application/postscript";
				case "eps"			: return "application/postscript";
				case "ps"			: return "application/postscript";
				case "rtf"			: return "application/rtf";
				case "setpay"		: return "application/set-payment-initiation";
				case "setreg"		: return "application/set-registration-initiation";
				case "xla"			: return "application/vnd.ms-excel";
				case "xlc"			: return "application/vnd.ms-excel";
				case "xlm"			: return "application/vnd.ms-excel";
				case "xls"			: return "application/vnd.ms-excel";
				case "xlt"			: return "application/vnd.ms-excel";
				case "xlw"			: return "application/vnd.ms-excel";
				case "msg"			: return "application/vnd.ms-outlook";
				case "sst"			: return "application/vnd.ms-pkicertstore";
				case "cat"			: return "application/vnd.ms-pkiseccat";
				case "stl"			: return "application/vnd.ms-pkistl";
				case "pot"			: return "application/vnd.ms-powerpoint";
				case "pps"			: return "application/vnd.ms-powerpoint";
				case "ppt"			: return "application/vnd.ms-powerpoint";
				case "mpp"			: return "application/vnd.ms-project";
				case "wcm"			: return "application/vnd.ms-works";
				case "wdb"			: return "application/vnd.ms-works";
				case "wks"			: return "application/vnd.ms-works";
				case "wps"			: return "application/vnd.ms-works";
				case "hlp"			: return "application/winhlp";
				case "bcpio"		: return "application/x-bcpio";
				case "cdf"			: return "application/x-cdf";
				case "z"			: return "application/x-compress";
				case "tgz"			: return "application/x-compressed";
				case "cpio"			: return "application/x-cpio";
				case "csh"			: return "application/x-csh";
				case "dcr"			: return "application/x-director";
				case "dir"			: return "application/x-director";
				case "dxr"			: return "application/x-director";
				case "dvi"			: return "application/x-dvi";
				case "gtar"			: return "application/x-gtar";
				case "gz"			: return "application/x-gzip";
				case "hdf"			: return "application/x-hdf";
				case "ins"			: return "application/x-internet-signup";
				case "isp"			: return "application/x-internet-signup";
				case "iii"			: return "application/x-iphone";
				case "js"			: return "application/x-javascript";
				case "latex"		: return "application/x-latex";
				case "mdb"			: return "application/x-msaccess";
				case "crd"			: return "application/x-mscardfile";
				case "clp"			: return "application/x-msclip";
                case "dll": return "application/x-msdownload";
				case "m13"			: return "application/x-msmediaview";
				case "m14"			: return "application/x-msmediaview";
				case "mvb"			: return "application/x-msmediaview";
				case "wmf"			: return "application/x-msmetafile";
				case "mny"			: return "application/x-msmoney";
				case "pub"			: return "application/x-mspublisher";
				case "scd"			: return "application/x-msschedule";
				case "trm"			: return "application/x-msterminal";
				case "wri"			: return "application/x-mswrite";
				case "nc"			: return "application/x-netcdf";
				case "pma"			: return "application/x-perfmon";
				case "pmc"			: return "application/x-perfmon";
				case "pml"			: return "application/x-perfmon";
				case "pmr"			: return "application/x-perfmon";
				case "pmw"			: return "application/x-perfmon";
				case "p12"			: return "application/x-pkcs12";
				case "pfx"			: return "application/x-pkcs12";
				case "p7b"			: return "application/x-pkcs7-certificates";
				case "spc"			: return "application/x-pkcs7-certificates";
				case "p7r"			: return "application/x-pkcs7-certreqresp";
				case "p7c"			: return "application/x-pkcs7-mime";
				case "p7m"			: return "application/x-pkcs7-mime";
				case "p7s"			: return "application/x-pkcs7-signature";
				case "sh"			: return "application/x-sh";
				case "shar"			: return "application/x-shar";
				case "swf"			: return "application/x-shockwave-flash";
				case "sit"			: return "application/x-stuffit";
				case "sv4cpio"		: return "application/x-sv4cpio";
				case "sv4crc"		: return "application/x-sv4crc";
				case "tar"			: return "application/x-tar";
				case "tcl"			: return "application/x-tcl";
				case "tex"			: return "application/x-tex";
				case "texi"			: return "application/x-texinfo";
				case "texinfo"		: return "application/x-texinfo";
				case "roff"			: return "application/x-troff";
				case "t"			: return "application/x-troff";
				case "tr"			: return "application/x-troff";
				case "man"			: return "application/x-troff-man";
				case "me"			: return "application/x-troff-me";
				case "ms"			: return "application/x-troff-ms";
				case "ustar"		: return "application/x-ustar";
				case "src"			: return "application/x-wais-source";
				case "cer"			: return "application/x-x509-ca-cert";
				case "crt"			: return "application/x-x509-ca-cert";
				case "der"			: return "application/x-x509-ca-cert";
				case "pko"			: return "application/ynd.ms-pkipko";
				// zip is deliberately mapped to the generic binary type, as are the executable and
				// archive extensions above.
				case "zip"			: return "application/octet-stream";
				case "au"			: return "audio/basic";
				case "snd"			: return "audio/basic";
				case "mid"			: return "audio/mid";
				case "rmi"			: return "audio/mid";
				case "mp3"			: return "audio/mpeg";
				case "aif"			: return "audio/x-aiff";
				case "aifc"			: return "audio/x-aiff";
				case "aiff"			: return "audio/x-aiff";
				case "m3u"			: return "audio/x-mpegurl";
				case "ra"			: return "audio/x-pn-realaudio";
				case "ram"			: return "audio/x-pn-realaudio";
				case "wav"			: return "audio/x-wav";
				case "bmp"			: return "image/bmp";
				case "cod"			: return "image/cis-cod";
				case "gif"			: return "image/gif";
				case "ief"			: return "image/ief";
				case "jpe"			: return "image/jpeg";
				case "jpeg"			: return "image/jpeg";
				case "jpg"			: return "image/jpeg";
				case "jfif"			: return "image/pipeg";
				case "svg"			: return "image/svg+xml";
				case "tif"			: return "image/tiff";
				case "tiff"			: return "image/tiff";
				case "ras"			: return "image/x-cmu-raster";
				case "cmx"			: return "image/x-cmx";
				case "ico"			: return "image/x-icon";
				case "pnm"			: return "image/x-portable-anymap";
				case "pbm"			: return "image/x-portable-bitmap";
				case "pgm"			: return "image/x-portable-graymap";
				case "ppm"			: return "image/x-portable-pixmap";
				case "rgb"			: return "image/x-rgb";
				case "xbm"			: return "image/x-xbitmap";
				case "xpm"			: return "image/x-xpixmap";
				case "xwd"			: return "image/x-xwindowdump";
				case "mht"			: return "message/rfc822";
				case "mhtml"		: return "message/rfc822";
				case "nws"			: return "message/rfc822";
				case "css"			: return "text/css";
				case "323"			: return "text/h323";
				case "htm"			: return "text/html";
				case "html"			: return "text/html";
				case "stm"			: return "text/html";
				case "uls"			: return "text/iuls";
				case "bas"			: return "text/plain";
				case "c"			: return "text/plain";
				case "h"			: return "text/plain";
				case "txt"			: return "text/plain";
				case "rtx"			: return "text/richtext";
				case "sct"			: return "text/scriptlet";
				case "tsv"			: return "text/tab-separated-values";
				case "htt"			: return "text/webviewhtml";
				case "htc"			: return "text/x-component";
				case "etx"			: return "text/x-setext";
				case "vcf"			: return "text/x-vcard";
				case "mp2"			: return "video/mpeg";
				case "mpa"			: return "video/mpeg";
				case "mpe"			: return "video/mpeg";
				case "mpeg"			: return "video/mpeg";
				case "mpg"			: return "video/mpeg";
				case "mpv2"			: return "video/mpeg";
				case "mov"			: return "video/quicktime";
				case "qt"			: return "video/quicktime";
				case "lsf"			: return "video/x-la-asf";
				case "lsx"			: return "video/x-la-asf";
				case "asf"			: return "video/x-ms-asf";
				case "asr"			: return "video/x-ms-asf";
				case "asx"			: return "video/x-ms-asf";
				case "avi"			: return "video/x-msvideo";
				case "movie"		: return "video/x-sgi-movie";
				case "flr"			: return "x-world/x-vrml";
				case "vrml"			: return "x-world/x-vrml";
				case "wrl"			: return "x-world/x-vrml";
				case "wrz"			: return "x-world/x-vrml";
				case "xaf"			: return "x-world/x-vrml";
				case "xof"			: return "x-world/x-vrml";
				// Office 2007 extensions
                case "accdb": return "application/msaccess";
                // The Office Open XML and Access formats from this line down use their registered
                // vendor MIME types.
                case "accde": return "application/msaccess";
                case "accdt": return "application/msaccess";
                case "docm": return "application/vnd.ms-word.document.macroEnabled.12";
                case "docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case "dotm": return "application/vnd.ms-word.template.macroEnabled.12";
                case "dotx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
                case "potm": return "application/vnd.ms-powerpoint.template.macroEnabled.12";
                case "potx": return "application/vnd.openxmlformats-officedocument.presentationml.template";
                case "ppam": return "application/vnd.ms-powerpoint.addin.macroEnabled.12";
                case "ppsm": return "application/vnd.ms-powerpoint.slideshow.macroEnabled.12";
                case "ppsx": return "application/vnd.openxmlformats-officedocument.presentationml.slideshow";
                case "pptm": return "application/vnd.ms-powerpoint.presentation.macroEnabled.12";
                case "pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case "xlam": return "application/vnd.ms-excel.addin.macroEnabled.12";
                case "xlsb": return "application/vnd.ms-excel.sheet.binary.macroEnabled.12";
                case "xlsm": return "application/vnd.ms-excel.sheet.macroEnabled.12";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case "xltm": return "application/vnd.ms-excel.template.macroEnabled.12";
                case "xltx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.template";
				// Default
				default				: return defaultContentType;
			}
		}

        /// <summary>
        /// Public Function GetFileIcon
        /// </summary>
        /// <param name="fileName">Source file</param>
        /// <returns>String</returns>
        public static string GetFileIcon(string fileName)
        {
            // Extensions that have an icon image under filext/; any other extension gets the
            // generic download icon.
            string[] knownExtensions = { "7z", "apk", "asp", "aspx", "bat", "bmp", "css", "csv", "dll", "doc", "docx", "exe", "gif", "gzip", "htm", "html", "jar", "jpg", "js", "log", "mdb", "mp4", "pdf", "pkg", "png", "ppt", "pptx", "psd", "rar", "rss", "rtf", "sdf", "sql", "srt", "svg", "swf", "sys", "tar", "tiff", "tmp", "txt", "xls", "xlsx", "xml", "zip" };

            // Only an empty or null name returns "", which callers treat as "no icon".
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            var icon = "download.svg";

            // A name without a dot, or ending with a dot, gets the generic icon.
            if (fileName.LastIndexOf(Convert.ToChar(".")) == -1)
                return icon;

            var extension = fileName.Substring(fileName.LastIndexOf(Convert.ToChar(".")) + 1);

            if (string.IsNullOrEmpty(extension))
                return icon;

            extension = extension.ToLower();

            // For example, "Report.PDF" gives "filext/pdf.png", while "data.tar.gz" gives
            // download.svg because only "gz" is tested and it is not listed.
            if (Array.IndexOf(knownExtensions, extension) >= 0)
                icon = "filext/" + extension + ".png";

            return icon;
        }

        /// <summary>
        /// Set the response header in functionof a file information
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="fileName">file name displayed in the HTML</param>
        /// <param name="fileContentType">file content type hiden, user have to download it</param>
        /// <param name="isAttachment">User have to download or no </param>
        private static void SetResponseWithFileInfo(PageController pageController, string fileName, string fileContentType, bool isAttachment)
        {
            // Only the generic binary type is refined from the file name. For example, "a.pdf"
            // stored as application/octet-stream is sent as application/pdf, and an unknown
            // extension keeps the generic type.
            if (fileContentType == "application/octet-stream" && fileName != null && fileName.LastIndexOf(".", StringComparison.Ordinal) != -1)
            {
                fileContentType = GetFileContentType(fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1), fileContentType);
            }
            // Expires 0 asks the browser not to reuse a cached copy.
            pageController.Response.Expires = 0;
            // With buffering off, bytes go out as they are written. The headers therefore have to
            // be set here, before the first BinaryWrite in the streaming loops.
            pageController.Response.BufferOutput = false; // don't buffer the file
            pageController.Response.ContentType = fileContentType; // set mime content type so that the browser understand what it recieves
            // Without ATTACHMENT the header holds only the file name and the browser may display
            // the file inline. The name is URL-encoded with + turned into %20, so "my report.pdf"
            // is sent as "my%20report.pdf".
            pageController.Response.AddHeader("Content-Disposition", (isAttachment ? "attachment; " : "") + "filename=\"" + pageController.Server.UrlEncode(fileName).Replace("+", "%20") + "\""); // suggested filename to save content
            pageController.Response.AddHeader("Accept-Ranges", "bytes");
        }

        /// <summary>
        /// Serve the file from the file system to the browser
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="datasetId">CA Id</param>
        /// <param name="fileName">file name displayed in the HTML</param>
        /// <param name="fileContentType">file content type hiden, user have to download it</param>
        /// <param name="isAttachment">User have to download or no </param>
        private static void SendFileFromFileSystem(PageController pageController, int datasetId, string fileName, string fileContentType, bool isAttachment)
        {
            // Resolves the physical path of the dataset's file and streams it in BufferSize
            // chunks.
            var mgrProcDat = new WorkflowDataManager(pageController.Settings, null);
            FileInfo file = new FileInfo(mgrProcDat.GetWorkflowDataFilePath(datasetId, true));

            // The existence check comes before any header is set, so the caller can still write a
            // normal error page when it throws.
            if (!file.Exists)
                throw new FileNotFoundException("File not found.");

            SetResponseWithFileInfo(pageController, fileName, fileContentType, isAttachment);
            using (FileStream fileStream = file.OpenRead())
            {
                byte[] buffer = new byte[BufferSize];
                int bytesRead;
                do
                {
                    // Read returns 0 only at the end of the file; each pass writes exactly the
                    // bytes read.
                    bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                    if (bytesRead > 0)
                    {
                        // BinaryWrite sends the whole array, so a short last chunk is copied into
                        // an array of exactly that size. Writing the full buffer would append
                        // leftover bytes from the previous pass.
                        if (bytesRead < buffer.Length)
                        {
                            // This is done to avoid writing null values at the end of the byte stream in the response
                            byte[] temp = new byte[bytesRead];
                            Array.Copy(buffer, temp, bytesRead);
                            pageController.Response.BinaryWrite(temp);
                        }
                        else
                        {
                            pageController.Response.BinaryWrite(buffer);
                        }
                    }
                } while (bytesRead > 0);
            }
        }

        /// <summary>
        /// Serve the file from database to the client browser
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="datasetId">CA Id</param>
        /// <param name="fileName">file name displayed in the HTML</param>
        /// <param name="fileContentType">file content type hiden, user have to download it</param>
        /// <param name="isAttachment">User have to download or no </param>
        private static void SendFileFromDatabase(PageController pageController, int datasetId, string fileName, string fileContentType, bool isAttachment)
        {
            // Get the BLOB from database
            string sql = "SELECT VALUE_FILE_CONTENT FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=1";
            // Only the first value row (NUM_VALUE 1) of the dataset is read.
            Hashtable sqlParams = new Hashtable() { { "@ID_DATASET", datasetId } }; // ID_DATASET_VALUE
            DataAccess dal = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The connection is opened with the command and must be closed through
            // CloseCommandConnection on every path.
            DbCommand procCmd = dal.GetCommandWithConnection(sql, sqlParams);
            // SequentialAccess lets GetBytes read the BLOB in order at rising offsets without
            // loading it whole. The offsets must only increase, which the loop below respects.
            DbDataReader dr = procCmd.ExecuteReader(CommandBehavior.SequentialAccess);

            // Check if BLOB was not found.
            if (!dr.Read())
            {
                // When no row is found, the reader, connection and command are released before
                // FileNotFoundException is thrown, and before any header has been sent.
                dr.Close();
                dal.CloseCommandConnection(procCmd);
                procCmd.Dispose();
                throw new FileNotFoundException("File not found.");
            }

            SetResponseWithFileInfo(pageController, fileName, fileContentType, isAttachment);

            // Stream the byte array to the ASP.NET Response output
            byte[] buffer = new byte[BufferSize];
            long startIndex = 0;
            long readBytes;
            do
            {
                // GetBytes returns the number of bytes copied from startIndex; 0 means the end of
                // the BLOB.
                readBytes = dr.GetBytes(0, startIndex, buffer, 0, buffer.Length);
                if (readBytes > 0)
                {
                    // As in the file-system loop, a short chunk is trimmed so that stale bytes are
                    // not sent.
                    if (readBytes < buffer.Length)
                    {
                        // This is done to avoid writing null values at the end of the byte stream in the response
                        byte[] temp = new byte[readBytes];
                        Array.Copy(buffer, temp, readBytes);
                        pageController.Response.BinaryWrite(temp);
                    }
                    else
                    {
                        pageController.Response.BinaryWrite(buffer);
                    }
                    // Advancing by the count actually read keeps the next call contiguous with the
                    // last.
                    startIndex += readBytes;
                }
            } while (readBytes > 0);

            // Clean the reader and database query stuff.
            dr.Close();
            dal.CloseCommandConnection(procCmd);
            procCmd.Dispose();
        }

        /// <summary>
        /// Create the list of allowed process in the working user mode
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <returns></returns>
        public static string GetRestrictedProcessList(PageController pageController)
        {
            // Returns a comma list of process ids the acting user manages or supervises.
            // Administrators get "", meaning no restriction. A user with neither list gets "-1",
            // which is not a valid process id, so the list matches no process.
            string processListManager = null;
            string processListSupervisor = null;
            WorkflowUserIdentity loggedUser = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;

            if (loggedUser.IsAdministrator)
            {
                return "";
            }
            if (loggedUser.IsProcessFolderManager)
            {
                // Manager ids come from the keys of ProcessesAsManager.
                processListManager = StringsHelper.Join(",", loggedUser.ProcessesAsManager.Keys);
            }
            if (loggedUser.IsProcessSupervisor)
            {
                processListSupervisor = StringsHelper.Join(",", loggedUser.ProcessesAsSupervisor.Keys);
            }
            if (string.IsNullOrEmpty(processListManager))
            {
                return !string.IsNullOrEmpty(processListSupervisor) ? processListSupervisor : "-1";
            }

            // The manager ids come first, then the supervisor ids. For example, managers {3,5} and
            // supervisors {5,8} give "3,5,5,8"; duplicates are not removed.
            return processListManager + (!string.IsNullOrEmpty(processListSupervisor) ? "," + processListSupervisor : string.Empty);
        }

		/// <summary>
		/// CreateJsRefreshFunction
		/// </summary>
		public static void CreateJsRefreshFunction(PageController pageController, string functionName, string formName, string frameNameToRefresh, Hashtable customForm, string customJsCode, Hashtable customFormToRemove, Hashtable requiredForm)
		{
			// Writes a POST form, aimed at frameNameToRefresh, that replays the current request's
			// fields, then a script function that runs customJsCode and submits that form. Calling
			// the function reloads the frame with the same parameters plus or minus the custom
			// ones.
			IDictionaryEnumerator customFormEnum;
			bool addParameter;
			// Tracks the keys already written, so the query string and requiredForm do not add a
			// field that is already present.
			Hashtable requestFormList = new Hashtable();

            pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"" + formName + "\" action=\"" + pageController.ScriptPath + "\" target=\"" + frameNameToRefresh + "\">", false);
			// Form fields are copied first under their raw keys, except those listed in
			// customFormToRemove.
			foreach (string key in pageController.Request.Form.Keys)
			{
				addParameter = true;
				if (customFormToRemove!=null)
					addParameter = !customFormToRemove.ContainsKey(key);
				if (addParameter)
				{
					pageController.RegisterHiddenField(key, pageController.Request.Form.Get(key));
					requestFormList.Add(key, pageController.Request.Form.Get(key));					
				}
			}

			foreach (string key in pageController.Request.QueryString.Keys)
			{
				// Query-string keys are HTML-encoded before being used as field names and for the
				// duplicate and removal checks.
				string htmlKey = Microsoft.Security.Application.Encoder.HtmlEncode(key);
				if (!requestFormList.ContainsKey(htmlKey))
				{
					addParameter = true;
					if (customFormToRemove != null)
						addParameter = !customFormToRemove.ContainsKey(htmlKey);
					if (addParameter)
					{
						pageController.RegisterHiddenField(htmlKey, pageController.Request.QueryString.Get(key));
						requestFormList.Add(htmlKey, pageController.Request.QueryString.Get(key));
					}
				}
			}

			// Add mandatory form variable
			if (requiredForm != null)
			{
				// requiredForm entries are added only when the request did not already supply that
				// key.
				customFormEnum = requiredForm.GetEnumerator();
				while(customFormEnum.MoveNext())
				{
					if (!requestFormList.ContainsKey(customFormEnum.Key))
						pageController.RegisterHiddenField(customFormEnum.Key, customFormEnum.Value);
				}
			}

			if (customForm != null)
			{
				// customForm entries are always added, even when a field with the same name was
				// already copied.
				customFormEnum = customForm.GetEnumerator();
				while(customFormEnum.MoveNext())
				{
					pageController.RegisterHiddenField(customFormEnum.Key, customFormEnum.Value);
				}
			}
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
			// A name that already contains "(" is used as written; otherwise "()" is appended. For
			// example, "refresh" becomes "function refresh() {".
			pageController.Write("function " + functionName + (functionName.Contains("(")?string.Empty:"()") + " {");
            pageController.Write(customJsCode);
            pageController.Write("\tdocument.getElementById('"+ formName + "').submit();");
            pageController.Write("}");
            pageController.Write("</script>");
		}

        #region Helper Portal 

        /// <summary>
        /// Write winHelp link in a portal request, call back window html
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="processId">Process Id.</param>
        /// <param name="activityId">Activity Id.</param>
        /// <param name="delegatorUserId">Delegator user Id.</param>
        /// <param name="filterProcessId">Filter process Id.</param>
		public static void WinHelp(PageController pageController, int processId, int activityId, int delegatorUserId, int filterProcessId)
		{
			// Shortcut with superuser mode off.
			WinHelp(pageController, processId, activityId, delegatorUserId, filterProcessId, false);
		}
		/// <summary>
		/// WinHelp
		/// </summary>
		/// <param name="pageController">pageController</param>
		/// <param name="processId">Process Id.</param>
		/// <param name="activityId">Activity Id.</param>
		/// <param name="delegatorUserId">Delegator user Id.</param>
		/// <param name="filterProcessId">Filter process Id.</param>
		/// <param name="isSuperUserMode">A boolean value indicating whether is Super user mode.</param>
        public static void WinHelp(PageController pageController, int processId, int activityId, int delegatorUserId, int filterProcessId, bool isSuperUserMode)
         {
            // The link calls showHelpDialog with the process and activity ids, 'Y' or 'N' for
            // superuser mode, the filter process id and the delegator id, in that order.
            string onClickEvent ="showHelpDialog(" + processId.ToString() + "," + activityId.ToString() + ",'" + (isSuperUserMode? "Y":"N") + "'," + filterProcessId.ToString() + "," + delegatorUserId.ToString() + ");";
            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLinkShowHelp") + "\" href=\"javascript:{void(0);}\" onclick=\"" + onClickEvent + "\"><img id=\"HelpLinkImage\" class=\"Icon HelpLinkImage\" src=\"" + pageController.ImagesFolderPath + "question_s.svg\" border=\"0\"></a>", false);
        }

        /// <summary>
        /// Generates the content of the help window that contains the process description, the process graph view and the activity graph view.
        /// </summary>
        /// <param name="pageController">pageController</param>
        public static void ShowWinHelp(PageController pageController)
        {
			// Writes the help window: a help tab with text, link and e-mail, and, when allowed, a
			// graph tab with an iframe showing the process diagram. With INLINE=Y it writes only
			// the content, without head, body or html wrappers, so it can be placed inside an
			// existing page.
			bool hasGraphView;
			bool instanceInfo   		= false;

			int filterProcessId 		= pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int delegatorUserId 		= pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            int processId       		= pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int activityId      		= pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            bool isSuperUserMode	    = pageController.GetHttpParameter("SUPERUSER", "N") == "Y";
			bool isInline 				= pageController.GetHttpParameter("INLINE", "N") == "Y";

            // This is the runtime Helper class with the same short name, not the portal Helper
            // above; it supplies the process and activity information.
            Selnotec.Workflow.Processes.Runtime.Helper mgrProcAdmin = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);

			// The graph tab is always shown in superuser mode when the user is a non-delegated
			// administrator or a manager of the process. Otherwise it depends on the acting
			// identity's graphical-view access to the process.
			if (!isSuperUserMode || ((pageController.IsDelegationMode || !pageController.CurrentUserIdentity.IsAdministrator) && !(pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsMemberOfProcessManager(processId) : pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId))))
				hasGraphView							= (pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessGraphicalViewAccess(processId) : pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(processId));
			else
				hasGraphView = true;

            // A help link is rendered only if it matches this http or https pattern somewhere in
            // the string.
            Regex linkPsyche			= new Regex(@"(http|https):\/\/(\w+:{0,1}\w*@)?(\S+)(:[0-9]+)?(\/|\/([\w#!:.?+=&%@!\-\/]))?");

            // Search process Information.
			DataSet dataSet;

			// With an activity id, the activity's information is loaded; otherwise the process
			// information, and instanceInfo records that no second lookup is needed.
			if (activityId != -1)
			{
				dataSet = mgrProcAdmin.GetActivityInformation(processId, activityId);
			}
			else
			{
				dataSet = mgrProcAdmin.GetProcessInformation(processId);
				instanceInfo = true;
			}

			// Input html header.
			if (!isInline)
			{
				// The page header shows the activity name, or the process name with " v" and its
				// version, which defaults to 1.
				if (activityId != -1)
					pageController.BuildHtmlHeader(DataAccess.GetStringFieldValue(dataSet.Tables["INSTANCE_INFO"].Rows[0], "NAME"), false, false, false, "", false, true, true, "");
				else
					pageController.BuildHtmlHeader(DataAccess.GetStringFieldValue(dataSet.Tables["INSTANCE_INFO"].Rows[0], "NAME") + " v" + DataAccess.GetInt32FieldValue(dataSet.Tables["INSTANCE_INFO"].Rows[0], "VERSION", 1), false, false, false, "", false, true, true, "");
			}

			// The help fields come from the first row of the first table, so the lookup must
			// return at least one row.
			string helpText = DataAccess.GetStringFieldValue(dataSet.Tables[0].Rows[0], "HELP", "");
			string helpLink = DataAccess.GetStringFieldValue(dataSet.Tables[0].Rows[0], "HELP_LINK", "");
			string helpMail = DataAccess.GetStringFieldValue(dataSet.Tables[0].Rows[0], "HELP_MAIL", "");

			// The dialog title always comes from the process information.
			if (!instanceInfo)
			{
				// Activity information is replaced by process information, so the dialog title
				// always shows the process description and version.
				dataSet.Dispose();
				dataSet = mgrProcAdmin.GetProcessInformation(processId);
			}

				// Input JS and CSS library.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			// Input JS code SHOWHELPTAB and reload window with title.
			pageController.Write("<script type=\"text/javascript\">");

			// Sets the title of the #helpDialogWindow dialog, an element the hosting page is
			// expected to provide.
			pageController.Write("$(\"#helpDialogWindow\").dialog({");
			pageController.Write("  title: '" + StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(dataSet.Tables["INSTANCE_INFO"].Rows[0], "DESCRIPTION")) + " v" + DataAccess.GetInt32FieldValue(dataSet.Tables["INSTANCE_INFO"].Rows[0], "VERSION", 1) + "'");
			pageController.Write("});");

			pageController.Write("function showHelpTab()");
			pageController.Write("{");
			pageController.Write("  document.getElementById('DivHelp').style.display = 'block';");
			pageController.Write("  document.getElementById('helpLinkEmail').style.display = 'block';");
			pageController.Write("  document.getElementById('ACTIVITY_ZOOM').style.display = 'none';");
			pageController.Write("  document.getElementById('TabHelp').className = 'selected';");
			// showHelpTab hides the graph elements only when they were written, so it does not
			// reference missing ids.
			if (hasGraphView)
			{
				pageController.Write("  document.getElementById('DivGraph').style.display = 'none';");
				pageController.Write("  document.getElementById('TabGraph').className = '';");
			}
			pageController.Write("}");

			// The graph tab functions and the zoom helpers exist only when the graph iframe is
			// present; the zoom buttons call into HELP_FRAME.
			if (hasGraphView)
			{
				pageController.Write("function showGraphTab()");
				pageController.Write("{");
				pageController.Write("  document.getElementById('DivHelp').style.display = 'none';");
				pageController.Write("  document.getElementById('DivGraph').style.display = 'block';");
				pageController.Write("  document.getElementById('helpLinkEmail').style.display = 'none';");
				pageController.Write("  document.getElementById('ACTIVITY_ZOOM').style.display = 'block';");
				pageController.Write("  document.getElementById('TabHelp').className = '';");
				pageController.Write("  document.getElementById('TabGraph').className = 'selected';");
				pageController.Write("}");

				pageController.Write("function requestZoomMore(){");
                    pageController.Write("\tif(typeof(window.frames.HELP_FRAME.wfCanvasZoomMore())!='undefined'){");
				pageController.Write("\t\twindow.frames.HELP_FRAME.wfCanvasZoomMore();");
				pageController.Write("\t}");
				pageController.Write("}");

				pageController.Write("function requestZoomLess(){");
					pageController.Write("\tif(typeof(window.frames.HELP_FRAME.wfCanvasZoomLess)!='undefined'){");
						pageController.Write("\t\twindow.frames.HELP_FRAME.wfCanvasZoomLess();");
					pageController.Write("\t}");
				pageController.Write("}");
			}
			else
			{
				// Without a graph, the help tab is opened on page load because there is nothing
				// else to show.
				pageController.Write("$(document).ready(function() {");
					pageController.Write("  showHelpTab();");
				pageController.Write("});");
			}
			pageController.Write("</script>\t");

			if (!isInline)
			{
				pageController.Write("</head>");
				pageController.Write("<body class=\"WinHelp\">");
			}

			pageController.Write("<table class=\"MainTable\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"Cell\">");
						pageController.Write("<table class=\"Tabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
							pageController.Write("<tr class=\"Row\">");
								pageController.Write("<td class=\"CellTab\">", false);
									pageController.Write("<ul class=\"Tab\" id='Tab'>", false);
									// The help tab is clickable only if there is help text, a help
									// link or a help e-mail; otherwise it is shown as a disabled
									// span.
									if (!String.IsNullOrEmpty(helpText) ||
										!String.IsNullOrEmpty(helpLink) ||
										!String.IsNullOrEmpty(helpMail))
										pageController.Write("<li id=\"TabHelp\"><a onclick=\"showHelpTab();\" title=\"" + pageController.GetLabel("HelperWinHelpHelp") + "\" >" + pageController.GetLabel("HelperWinHelpHelp") + "</a></li>", false);
									else
										pageController.Write("<li id=\"TabHelp\"><span class=\"disabled\">" + pageController.GetLabel("HelperWinHelpHelp") + "</span></li>", false);

									// When present, the graph tab starts selected, matching the
									// visible DivGraph.
									if (hasGraphView)
										pageController.Write("<li class=\"selected\"  id=\"TabGraph\"><a onclick=\"showGraphTab();\" title=\"" + pageController.GetLabel("HelperWinHelpGraphical") + "\" >" + pageController.GetLabel("HelperWinHelpGraphical") + "</a></li>", false);
									pageController.Write("</ul></td>");
								pageController.Write("<td class=\"CellLinks\">", false);
									pageController.Write("<span class=\"Label\" id=\"ACTIVITY_ZOOM\" style=\"display:block\"><a id=\"wfd-resizeGraph-more-help\" class=\"wfd-zoom-btn\" href=\"javascript:void(0)\" onclick=\"javascript:requestZoomMore();\" ><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-in.svg \" alt=\"Resize +\"/></a><a id=\"wfd-resizeGraph-less-help\" class=\"wfd-zoom-btn\" href=\"javascript:void(0)\" onclick=\"javascript:requestZoomLess();\" ><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-out.svg\" alt=\"Resize -\"/></a></span></td>");
							pageController.Write("</tr>");
						pageController.Write("</table>");
					pageController.Write("</td>");
				pageController.Write("</tr>");
			
				pageController.Write("<tr class=\"RowContent\">");
					pageController.Write("<td class=\"Cell\">");
						// Input iframe Graph.
						if (hasGraphView)
						{
							pageController.Write("<div class=\"DivGraph\" id=\"DivGraph\" style=\"display:block; \">");
							pageController.Write("<iframe class=\"WinHelpIframe\" SCROLLING=\"no\" frameborder=\"0\" id=\"HELP_FRAME\" name=\"HELP_FRAME\" ", false);
                                // The iframe loads the PROCESS_WORKFLOW_GRAPHICAL query with the
                                // filter, delegator and process ids and PROCESS_HELP=Y.
                                pageController.Write("src=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_GRAPHICAL", false);
								pageController.Write("&FILTER_PROCESSID=" + filterProcessId.ToString(), false);
								pageController.Write("&ID_USER_DELEGATOR=" + delegatorUserId.ToString(), false);
								pageController.Write("&ID_PROCESS=" + processId.ToString(), false);
								pageController.Write("&PROCESS_HELP=Y", false);
							pageController.Write("\"></iframe>", false);
                            pageController.Write("</div>");

						}

						// Input DIV Help text.
						pageController.Write("<div class=\"DivHelp\" id=\"DivHelp\" style=\"overflow-y:scroll; display:none;\">", false);
						pageController.Write("<span class=\"Label\">" + helpText + "</span>");
						pageController.Write("</div>");
						pageController.Write("</div>");
					//end td
					pageController.Write("</td>");
				pageController.Write("</tr>");
				// Input link text.
				pageController.Write("<tr class=\"Row\" id=\"helpLinkEmail\" style=\"display: none;\" >");
				pageController.Write("<td class=\"Cell\">");
					pageController.Write("<table class=\"Bottom\" cellspacing=\"0\" cellpadding=\"0\">");
						pageController.Write("<tr class=\"Row\">");
							pageController.Write("<td class=\"CellLinks\">");
								// An empty or non-matching link writes a blank label, which keeps
								// the layout of the bottom row.
								if (!String.IsNullOrEmpty(helpLink) && linkPsyche.IsMatch(helpLink))
								{
									pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HelperWinHelpLink"), false);
									pageController.Write("<a class=\"Link\" href=\"" + helpLink + "\" target=\"_blank\">", false);
									pageController.Write(pageController.GetLabel("HelperWinHelpClickLink"), false);
									pageController.Write("</a></span>", false);
									if (!String.IsNullOrEmpty(helpMail))
										pageController.Write("<span class=\"Label\"></span>");
								}
								else
									pageController.Write("<span class=\"Label\">&nbsp;</span>");

								if (!String.IsNullOrEmpty(helpMail))
								{
									pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HelperWinHelpEmail"), false);
									pageController.Write("<a class=\"Link\" href=\"mailto:" + helpMail + "\">" + helpMail + "</a></span>");
								}
								else
									pageController.Write("<span class=\"Label\">&nbsp;</span>");
							pageController.Write("</td>");
						pageController.Write("</tr>");
					pageController.Write("</table>");
				//end td
				pageController.Write("</td>");
				// end row
				pageController.Write("</tr>");
			// end Table.
			pageController.Write("</table>");
			
			// End data.
			dataSet.Dispose();

			// POST CONTAINER
			pageController.Write("<div id=\"WFD_HELPER_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

			if (!isInline)
			{
				pageController.Write("</body>");
				pageController.Write("</html>");
			}

			// Defines the image path, the popup button labels and three closed jQuery dialogs for
			// the scripts loaded by dialog.js.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
			pageController.Write("  $WFD_HELPER_LVL2 = $(\"#WFD_HELPER_LVL2\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_SHOW_FORM_HELPER_DOC = window;");
			pageController.Write("</script>");
		}

        /// <summary>
        /// Returns a text where special characters are escaped to JavaScript.
        /// </summary>
        /// <param name="text">The text to escape to JavaScript</param>
        /// <returns>The text with special characters escaped to JavaScript. If the original text is Null, returns an empty string.</returns>
		public static string ReplaceJs(string text)
		{
			// Null or empty input returns "".
			if (string.IsNullOrEmpty(text))
                text = string.Empty;
            else
            {
                // Backslashes are escaped first, so the escapes added afterwards are not doubled.
                // For example, He said "it's" becomes He said \"it\'s\".
                text = text.Replace("\\", "\\\\");
                text = text.Replace("\"", "\\\"");
                text = text.Replace("'", "\\'");
                // Only a CR LF pair becomes \n; a lone CR or LF is left as is.
                text = text.Replace("\r\n", "\\n");
            }
            return text;
        }

        #endregion

		#region Date Display Utilities

        /// <summary>
        /// Returns a redirect target or defaultUrl. An absolute http or https URL passes when
        /// MatchesAllowedUrl finds it in the allowed list; a path starting with "/" always passes,
        /// as does an exact list entry. A passing URL is returned in its original case,
        /// JavaScript-encoded without surrounding quotes.
        /// </summary>
        public static string GetSanitizedUrl(string url, string defaultUrl)
		{
			// An empty or null url returns defaultUrl unchanged and unencoded.
			if (String.IsNullOrEmpty(url))
				return defaultUrl;

			// Get the allowed redirection URLs.
            List<string> allowedHttpUrls = new List<string>();

            // The allowed addresses come from the PortalRedirectAllowedHttpUrls setting.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalRedirectAllowedHttpUrls"]))
            {
                // Entries may be separated by commas or semicolons.
                var urls = ConfigurationManager.AppSettings["PortalRedirectAllowedHttpUrls"].Split(new [] { ',', ';' });
                foreach (var u in urls)
                {
                    // Entries are trimmed and lower-cased to match the lower-cased url; duplicates
                    // are dropped. A trailing separator adds an empty entry, which
                    // MatchesAllowedUrl skips.
                    string normalizedUrl = u.Trim().ToLowerInvariant();
                    if (!allowedHttpUrls.Contains(normalizedUrl)) allowedHttpUrls.Add(normalizedUrl);
                }
            }

            // The portal's own absolute address stays allowed: the service facade sends back URLs built on it.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationUrl"]))
                allowedHttpUrls.Add(ConfigurationManager.AppSettings["ApplicationUrl"].Trim().ToLowerInvariant());

			// The lower-cased copy is used only for the comparisons; the returned value keeps the
			// caller's casing.
			string fcomp = url.ToLowerInvariant();

            // The allowed-list test runs only for http and https addresses; anything else must be
            // root-relative or equal to an entry.
            if (!((fcomp.StartsWith("http://") || fcomp.StartsWith("https://")) && MatchesAllowedUrl(fcomp, allowedHttpUrls)) &&
                !fcomp.StartsWith("/") &&
                !allowedHttpUrls.Contains(fcomp))
				return defaultUrl;

			// Sanitize and encode the redirection URL in order to block XSS attempts.
			return Microsoft.Security.Application.Encoder.JavaScriptEncode(url, false);
		}

		/// <summary>
		/// A URL matches an entry when it is equal to it, or starts with it at a path boundary. For
		/// an entry ending in ".../app", the URL ".../app/page" or ".../app?x" matches but
		/// ".../application" does not. An entry ending in "/" matches any longer URL that starts
		/// with it.
		/// </summary>
		private static bool MatchesAllowedUrl(string url, List<string> allowedUrls)
		{
			foreach (string allowed in allowedUrls)
			{
				// Empty entries would match every URL through StartsWith, so they are skipped.
				if (allowed.Length == 0)
					continue;
				if (url == allowed)
					return true;
				// Indexing url at allowed.Length is within range because the equal case has
				// already returned, so url is longer here.
				if (url.StartsWith(allowed) && (allowed.EndsWith("/") || "/?#".IndexOf(url[allowed.Length]) >= 0))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Given three dates that are presumed to be expressed in the same timezone as the one used by the currently logged on user, 
		/// this method displays the last one and draws a colored progress bar which indicates the position of the second one in 
		/// relation to the first and the third one. Normally, start and end dates would be the presumed lower and upper ranges in
		/// which the time information is set to a progress date. The progress date would be the one used to draw a progress bar, 
		/// possibly useful to inform users of the 'progress' of a DalviVio process instance or activity instance.
		/// </summary>
		public static void DisplayElapsedTime(PageController pageController, DateTime dateBegin, DateTime dateMark, DateTime dateEnd)
        {
            // Writes dateEnd with a status title. When not yet due it also writes a progress bar
            // whose width is the share of the begin-to-end span that has passed at dateMark.
            int widthOfProgressBar;

            string colorOfProgressBar = null;
            // expiringTime is how far dateMark is past dateEnd; remainingTime is how far it is
            // before it.
            TimeSpan elapsedTime                = dateMark - dateBegin;
            TimeSpan generalElapsedTime         = dateEnd - dateBegin;
            TimeSpan expiringTime               = dateMark - dateEnd;
            TimeSpan remainingTime              = generalElapsedTime - elapsedTime;

            // A zero-length span is shown as a full bar instead of dividing by zero.
            if (generalElapsedTime.TotalSeconds == 0)
            {
                widthOfProgressBar = 100;
            }
            else
            {
                // Truncated to an int and not clamped. For example, begin at hour 0, end at hour
                // 10 and mark at hour 4 give 40; a mark before begin gives a negative width.
                widthOfProgressBar = (int) (100*(elapsedTime.TotalSeconds/generalElapsedTime.TotalSeconds));
            }

            pageController.Write ("<table cellpadding=\"0\" cellspacing=\"0\" style=\"padding:0px;margin:0px;\"><tr><td>", false);
            // Past due: no bar, and the title shows how long ago the deadline passed.
            if (dateEnd < dateMark)
            {
                // Under one day, the title shows HH:MM:SS; from one day on, it shows the whole
                // number of days.
                if (expiringTime.TotalSeconds < 24*60*60)
                {
                    // Each part is padded to two digits, so 5 h 3 min 9 s reads "05:03:09".
                    pageController.Write ("<span title=\"" + (expiringTime.Hours.ToString ().Length == 1 ? "0" + expiringTime.Hours.ToString () : expiringTime.Hours.ToString ()) + ":" + (expiringTime.Minutes.ToString().Length == 1 ? "0" + expiringTime.Minutes.ToString() : expiringTime.Minutes.ToString()) + ":" + (expiringTime.Seconds.ToString().Length == 1 ? "0" + expiringTime.Seconds.ToString() : expiringTime.Seconds.ToString()) + " " + pageController.GetLabel("PortalPagesTitlePastDue") + "\" class=\"DelayedDate\" color=\"\">", false);

                    // dateEnd goes through FormatUtcToLocal, so it is treated as UTC and shown in
                    // the user's zone.
                    pageController.Write (pageController.FormatUtcToLocal (dateEnd, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                    pageController.Write ("</span><br />", false);
                }
                else
                {
                    pageController.Write ("<span title=\"" + expiringTime.Days.ToString () + " " + pageController.GetLabel ("PortalPagesDisplayDateLimitDayPastDue") + "\" class=\"DelayedDate\" color=\"" + colorOfProgressBar + "\">", false);
                    pageController.Write (pageController.FormatUtcToLocal (dateEnd, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                    pageController.Write ("</span><br />", false);
                }
            }
            else
            {
                // In time: green title and bar, and the title gives the whole days remaining.
                colorOfProgressBar = "#008000";
                pageController.Write ("<span title=\"" + pageController.GetLabel ("PortalPagesDisplayDateLimitRemaining") + " " + remainingTime.Days.ToString () + " " + pageController.GetLabel ("PortalPagesDisplayDateLimitDay") + "\" class=\"ProgressDate\" color=\"" + colorOfProgressBar + "\">", false);
                pageController.Write (pageController.FormatUtcToLocal (dateEnd, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                pageController.Write ("</span><br />", false);
                pageController.Write ("<table cellpadding=\"0\" cellspacing=\"0\" style=\"border-style:solid;border-width:1px;border-color:" + colorOfProgressBar + ";\" width=\"100%\">", false);
                pageController.Write ("  <tr><td>", false);
                pageController.Write ("    <table width=\"" + widthOfProgressBar.ToString () + "%\" cellspacing=\"0\" cellpadding=\"1\">", false);
                pageController.Write ("      <tr height=\"2\"><td bgcolor=\"" + colorOfProgressBar + "\" align=\"right\"></td></tr>", false);
                pageController.Write ("    </table>", false);
                pageController.Write ("  </td></tr>", false);
                pageController.Write ("</table>", false);
            }
            pageController.Write ("</td></tr></table>", false);
        }

        /// <summary>
		/// This method displays the limit date of a DalviVio process instance along with a colored progress bar, indicating
		/// the percentage of time remaining before this instance reaches this limit date.
        /// </summary>
        public static void DisplayDateLimit(PageController pageController, DateTime limitDate, DateTime launchDate, bool isHomePage)
        {
            // Writes limitDate with a status title. When the date is still ahead it also writes a
            // bar whose width grows as the remaining days shrink. Both differences are measured
            // against the current UTC time, so limitDate and launchDate are expected in UTC.
            double widthOfProgressBar;

            TimeSpan subtraction                        = limitDate - DateTime.UtcNow;
            // Convert.ToInt32 rounds to the nearest whole day, with halves going to the even
            // number, so 2.6 days counts as 3.
            int remainingDelayInDays                    = Convert.ToInt32 (subtraction.TotalDays);
            subtraction                                 = limitDate - launchDate;
            // The span is counted inclusively, hence the +1. A 9-day span gives 10.
            int totalDelayInDays                        = Convert.ToInt32 (subtraction.TotalDays) + 1;

            // A total of 0 occurs only when the limit falls about a day before launch; the bar is
            // then shown full.
            if (totalDelayInDays.Equals(0))
            {
                widthOfProgressBar                      = 100;
            }
            else
            {
                // 100 / totalDelayInDays is integer division. For example, total 10 with 4 days
                // left gives 100 - 10*4 = 60. Total 30 with 10 left gives 100 - 3*10 = 70. Spans
                // longer than 100 days make the step 0, so the bar is always full.
                widthOfProgressBar                      = Math.Round (Convert.ToDouble (100 - ( (100 / totalDelayInDays) * remainingDelayInDays )), 0);
            }

            pageController.Write ("<table cellpadding=\"0\" cellspacing=\"0\" style=\"padding:0px;margin:0px;\"><tr><td>", false);
            if (limitDate.CompareTo (DateTime.UtcNow) < 0)
            {
                // Past due: the negated remaining count is shown as days late, and no bar is
                // drawn.
                pageController.Write("<span title=\"" + (-remainingDelayInDays).ToString() + " " + pageController.GetLabel("PortalPagesDisplayDateLimitDayPastDue") + "\" class=\"DelayedDate\">", false);
                pageController.Write(pageController.FormatUtcToLocal(limitDate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                pageController.Write("</span>", false);
            }
            else
            {
                pageController.Write ("<span title=\"" + pageController.GetLabel("PortalPagesDisplayDateLimitRemaining") + " " + remainingDelayInDays.ToString() + " " + pageController.GetLabel("PortalPagesDisplayDateLimitDay") + "\" class=\"ProgressDate\">", false);
                pageController.Write (pageController.FormatUtcToLocal (limitDate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                pageController.Write ("</span>", false);
                pageController.Write ("<br>", false);
                pageController.Write ("<table cellpadding=\"0\" cellspacing=\"0\" style=\"border-style:solid;border-width:1px;border-color:#008000;\" width=\"100%\">", false);
                pageController.Write ("<tr><td>", false);
                pageController.Write("<table width=\"" + widthOfProgressBar.ToString() + "%\" cellspacing=\"0\" cellpadding=\"1\">", false);
                pageController.Write ("<tr height=\"2\"><td bgcolor=\"#008000\" align=\"right\"></td></tr>", false);
                pageController.Write ("</table>", false);
                pageController.Write ("</td></tr>", false);
                pageController.Write ("</table>", false);
            }
            pageController.Write ("</td></tr></table>", false);
        }

        /// <summary>
		/// This method writes a title attribute indicating the number of days remaining before, or past, the limit date
		/// of a DalviVio activity instance.
        /// </summary>
        public static void DisplayActivityDateLimit(PageController pageController, DateTime limitDate, DateTime launchDate)
        {
            // DateTime.MinValue in either date means "not set" and writes nothing.
            if (limitDate.Equals(DateTime.MinValue) || launchDate.Equals(DateTime.MinValue))
                return;

            TimeSpan subtraction                        = limitDate - DateTime.UtcNow;
            // Rounded to the nearest whole day, as in DisplayDateLimit.
            int remainingDelayInDays                    = Convert.ToInt32 (subtraction.TotalDays);

            if (limitDate < DateTime.UtcNow)
            {
                // Writes only a title attribute, so the call must happen while an element's
                // opening tag is still being written.
                pageController.Write ("title=\"");
                pageController.Write ((-remainingDelayInDays).ToString () + " " + pageController.GetLabel ("HelperDisplayActivityDateLimitDaysPastDue"));
                pageController.Write ("\"");
            }
            else
            {
                pageController.Write ("title=\"" + pageController.GetLabel("HelperDisplayActivityDateLimitRemaining") + " " + remainingDelayInDays.ToString() + " " + pageController.GetLabel("HelperDisplayActivityDateLimitDays") + "\"");
            }
        }

		/// <summary>
		/// No truncation: the full value is shown.
		/// </summary>
		public static string DisplayProcessDataText(PageController pageController, string value)
		{
			// Passes a null int? so the truncating step is skipped.
			return DisplayProcessDataText(pageController, value, default(int?));
		}

		/// <summary>
		/// DisplayProcessDataText
		/// </summary>
		/// <param name="value">datavalue</param>
		/// <param name="truncate">number of characters to display</param>
		/// <param name="pageController">pageController</param>
		/// <returns>string</returns>
		public static string DisplayProcessDataText(PageController pageController, string value, int? truncate)
        {
            // Same patterns as the report overload, but detection here is driven by
            // PortalTextDetection, and truncation is optional.
            const string regexUrl           = @"(^[a-zA-Z]+:\/\/[\S]*$)";
            const string regexEmailAddress  = @"(^[a-zA-Z0-9._%+-]+@(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,4}$)";

            string convertedValue;

			// Only the displayed text is truncated; the regex tests and the href use the full
			// value.
			string processedValue = truncate.HasValue ? StringsHelper.Ellipses(value, truncate.Value) : value;

			if (pageController.PortalTextDetection)
			{
				// A URL is linked only if it also passes IsLinkableUrl; otherwise it goes on to
				// the e-mail test and then plain encoded text.
				if (Regex.IsMatch(value, regexUrl) && IsLinkableUrl(value))
					convertedValue = "<a class=\"LinkDownload\" target=\"_blank\" href =\"" + pageController.Server.HtmlEncode(value) + "\">" + pageController.Server.HtmlEncode(processedValue) + "</a>";
				else if (Regex.IsMatch(value, regexEmailAddress))
					convertedValue = "<a class=\"LinkDownload\" href=\"mailto:" + pageController.Server.HtmlEncode(value) + "\">" + pageController.Server.HtmlEncode(processedValue) + "</a>";
				else
					convertedValue = pageController.Server.HtmlEncode(processedValue);
			}
			else
				convertedValue = pageController.Server.HtmlEncode(processedValue);

			return convertedValue;
        }

		/// <summary>
		/// True only for an absolute URI whose scheme is not javascript, vbscript or data; http,
		/// https, ftp and mailto pass.
		/// </summary>
		private static bool IsLinkableUrl(string value)
		{
			Uri uri;
			return Uri.TryCreate(value, UriKind.Absolute, out uri)
				&& !uri.Scheme.Equals("javascript", StringComparison.OrdinalIgnoreCase)
				&& !uri.Scheme.Equals("vbscript", StringComparison.OrdinalIgnoreCase)
				&& !uri.Scheme.Equals("data", StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Format tha display of a numeric value of a specific data
        /// </summary>
        /// <param name="pageController">PageController</param>
        /// <param name="value">value of the data to format</param>
        /// <param name="formatString">Format string (C# format & variables)</param>
        /// <param name="precision">Precision to apply</param>
        /// <param name="formatCulture">Culture to apply</param>
        /// <returns></returns>
		public static string DisplayProcessDataNumeric(PageController pageController, double value, string formatString, int precision, string formatCulture)
		{
			// Formats a number with the data's .NET composite format, precision and culture. Any
			// formatting or culture error falls back to the invariant ToString, and the result is
			// always HTML-encoded.
			try 
			{
				if (!String.IsNullOrEmpty(formatString))
				{
					// The precision is inserted before every "}". For example, "{0:N}" with
					// precision 2 becomes "{0:N2}". A format that already has digits, such as
					// "{0:N1}", becomes "{0:N12}".
					if (precision > 0)
						formatString = formatString.Replace("}", precision.ToString() + "}");

					// The named culture decides separators and symbols; without one, the thread's
					// current culture is used.
					return pageController.Server.HtmlEncode(!String.IsNullOrEmpty(formatCulture) ? string.Format(CultureInfo.CreateSpecificCulture(formatCulture), formatString, value) : string.Format(formatString, value));
				}
				else
					return pageController.Server.HtmlEncode(value.ToString(CultureInfo.InvariantCulture));

			}
			catch
			{
				// For example, 1234.5 falls back to "1234.5".
				return pageController.Server.HtmlEncode(value.ToString(CultureInfo.InvariantCulture));
			}
		}
		/// <summary>
		/// DisplayProcessDataDateTime
		/// </summary>
		/// <param name="pageController">pageController</param>
		/// <param name="value"> Value provides by the WHF</param>
		/// <param name="formatString">format Display (datetime)</param>
		/// <param name="formatCulture">Culture to apply</param>
		/// <param name="formatTimeZone">TimeZone to apply for one data</param>
		/// <returns>string formated</returns>
        public static string DisplayProcessDataDateTime(PageController pageController, DateTime value, string formatString, string formatCulture, int formatTimeZone)
        {
			// Converts a stored UTC value to the data's own zone (id above 0) or the user's zone,
			// then formats it with the data's format and culture. The default format is "{0:d}",
			// the short date.
			const string EmptyHtmlValue = "&nbsp;";
			string htmlValue = EmptyHtmlValue;

			// DateTime.MinValue means no value and shows a non-breaking space.
			if (value == DateTime.MinValue)
				return htmlValue;

			// Correct the illogical UTC time inherent to .NET binary serialization mechanisms
			value = formatTimeZone > 0 ? TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(formatTimeZone), value) : pageController.CurrentUserTimeZone.ToLocalTime(value);
			
			// On a bad format string or unknown culture, the converted value is shown as a short
			// date in the current culture.
			try
            {
				// Display real timestamp without TimeZoneInformation
                htmlValue = pageController.Server.HtmlEncode(!String.IsNullOrEmpty(formatCulture)
									? string.Format(CultureInfo.CreateSpecificCulture(formatCulture), String.IsNullOrEmpty(formatString) ? "{0:d}" : formatString, value)
									: string.Format(String.IsNullOrEmpty(formatString) ? "{0:d}" : formatString, value));
            }
            catch
            {
                htmlValue = pageController.Server.HtmlEncode(value.ToString("d"));
            }

			return htmlValue;
        }

        /// <summary>
        /// Check if a text is in a specific list
        /// </summary>
        /// <param name="text">Text to check</param>
        /// <param name="listItems">List of item</param>
        /// <param name="separator">separator between list items</param>
        /// <returns>True if the text is in the list, other else false</returns>
		public static bool IsInStringArray(string text, string listItems, string separator)
        {
            // Checks containment, not equality: true when text contains any list item. For
            // example, "abc" with "x;b" and ";" is true. An empty item, as in "a;;b", always
            // matches. Each character of separator acts as a separator.
            foreach (var t in listItems.Split(separator.ToCharArray()))
            {
                if (text.Contains(t))
                    return true;
            }

            return false;
        }

		#endregion

	    /// <summary>
        /// Create Link that opens the Calling Card window, providing the passed-in user as the user to get the Calling Card information
        /// </summary>
        /// <param name="pageController">pageController.</param>
        /// <param name="userId">Id of the User.</param>
        /// <param name="firstName">First Name of the User.</param>
        /// <param name="lastName">Last Name of the User.</param>
        /// <param name="isFollowUp">Boolean to indicate if the link is to display in the Follow Up List the "View Calling Card" label</param>
        /// <param name="isCallingCardEnabled">Boolean to indicate if the Calling Card option is available</param>
        public static void CallingCard(PageController pageController, int userId, string firstName, string lastName, bool isFollowUp, bool isCallingCardEnabled)
        {
            // The displayed name comes from the FullNamePattern label filled with first and last
            // name, and is HTML-encoded. When enabled, the link opens the calling card dialog for
            // userId; follow-up lists use the LinkCallingCard class and other lists
            // CallingCardLink.
            if (isCallingCardEnabled)
            {
                // Link is active
                if (isFollowUp)
                {
                    pageController.Write("<a href=\"javascript:openDialogCallingCard(" + userId.ToString() + ");\" class=\"LinkCallingCard\" title=\"" + pageController.GetLabel("AssignmentListPagesShowListShowCallingCard") + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { firstName, lastName })) + "</a>", false);
                }
                else
                {
                    pageController.Write("<a href=\"javascript:openDialogCallingCard(" + userId.ToString() + ");\" class=\"CallingCardLink\" title=\"" + pageController.GetLabel("AssignmentListPagesShowListShowCallingCard") + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { firstName, lastName })) + "</a>", false);
                }
            }
            else
            {
                // Link is desactive
                pageController.Write("<span class=\"DisabledCallingCard\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { firstName, lastName })) + "</span>", false);
            }
        }

        /// <summary>
        /// StateID and SubID to Friendly Status.
        /// </summary>
        /// <param name="pageController">pageController</param>
        /// <param name="stateId">State Id.</param>
        /// <param name="substateId">Substate Id.</param>
        /// <returns>A workflow request state.</returns>
        public static string GetStateInfos(PageController pageController, string stateId, string substateId)
        {
            // State and substate are joined with a dot, so "open" and "running" give
            // "open.running". Only four combinations have labels.
            switch (stateId + "." + substateId)
            {
                case "open.not_running.not_started":
                    return pageController.GetLabel("HelperGetStateInfosNotStarted");

                case "open.running":
                    return pageController.GetLabel("HelperGetStateInfosOpen");

                case "closed.completed":
                    return pageController.GetLabel("HelperGetStateInfosClosedCompleted");

                case "closed.aborted":
                    return pageController.GetLabel("HelperGetStateInfosClosedCancelled");

                default:
                    // Unknown combinations are returned as their raw joined ids instead of a
                    // label.
                    return stateId + "." + substateId;
            }
        }

		///<summary>
        /// In a week view, compute the start and the end date of the current week ; otherwise the same as a day view.
        ///</summary>
		///<param name="pageController">pageController</param>
        /// <returns>A formated string date interval.</returns>
        public static string GetThisWeekInterval(PageController pageController)
		{
			// Ticks in one day: 24 × 3600 × 10,000,000.
			const long OneDayInDotNetTicks = 864000000000;
			string formattedInterval;

			// The local date is formatted with the short date pattern and parsed back, so the
			// current culture must be able to parse that pattern. Only the date part survives.
			DateTime currentDate = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));

			// The result is "d,-X;Y" with tick counts: X reaches back to Monday and Y forward to
			// the next Monday. On a Wednesday (3) that is 2 days back and 5 forward. On a Sunday
			// (0) it is 6 days back and 1 forward.
			if (currentDate.DayOfWeek == 0)
				formattedInterval = "d," + "-" + Convert.ToString((Convert.ToInt32(DayOfWeek.Saturday) * OneDayInDotNetTicks)) + ";" + Convert.ToString(Convert.ToInt32(DayOfWeek.Monday) * OneDayInDotNetTicks);
			else
				formattedInterval = "d," + "-" + Convert.ToString(Convert.ToInt32((int)currentDate.DayOfWeek - 1) * OneDayInDotNetTicks) + ";" + Convert.ToString(Convert.ToInt32(8 - (int)currentDate.DayOfWeek) * OneDayInDotNetTicks);
            return formattedInterval;
        }

        /// <summary>
        /// Insert a current date subfolder hierarchy (year/month/day) within given path.
        /// The resulting path (String) IS NOT validated;
        /// i.e. it could be used for directory creation and/or existence checking.
        /// Trailing Windows-like separator "\" IS NOT added to resulting path;
        /// a new subfolder should be concatenated to a resulting path as follows:
        /// result + "somepathsep" + ... (e.g. result + "\attached\file_abc.txt")
        /// Sample result:  "d:\appli\process\2009\11\28"
        /// </summary>
        /// <param name="rootPath">Root folder to extend</param>
        /// <param name="additionalSubFolders">Additional sub-folders to concatenate</param>
        /// <param name="returnRelativePath">Not used</param>
        /// <param name="createPath">True to force creation of the new path</param>
        /// <returns>Path with a subfolder structure for current date</returns>
        public static string BuildPathFromCurrentDate(string rootPath, string[] additionalSubFolders, bool returnRelativePath, bool createPath)
        {
			// Uses the UTC date, so near midnight the folder can differ from the local date.
			DateTime dt = DateTime.UtcNow;
			string result = rootPath;
			// A root starting with "/" is treated as a Unix-style path; anything else uses
			// backslashes. No trailing separator is added.
			string dirSep = rootPath.StartsWith("/") ? "/" : "\\";
			result += dirSep + dt.Year.ToString();
			// Month and day are padded to two digits, so month 7 gives "07".
			result += dirSep + (dt.Month < 10 ? "0" : "") + dt.Month.ToString();
			result += dirSep + (dt.Day < 10 ? "0" : "") + dt.Day.ToString();
			if (additionalSubFolders != null)
				for (int i = 0; i < additionalSubFolders.Length; i++)
					result += dirSep + additionalSubFolders[i];
			// Directory.CreateDirectory creates every missing level and does nothing when the path
			// already exists.
			if (createPath) Directory.CreateDirectory(result);
            return result;
        }

        /// <summary>
        /// This method check the activity of an process instance that are late and cancel it 
        /// </summary>
        /// <param name="pageController">page controller</param>
		public static void CheckSystemActivitiesTimeout(PageController pageController)
        {
            // Asks the workflow manager to cancel system actions that have timed out, acting as
            // the delegated or current identity. On success it writes DONE; on failure it writes
            // an error page instead.
            WorkflowsManager mgrProc = new WorkflowsManager(pageController.Settings, null);
	        List<string> ret;
	        try
	        {
		        // An UnauthorizedAccessException gives the security message; any other exception
		        // gives the generic one, and the exception detail is not shown.
		        ret = mgrProc.CancelSystemActionsInTimeout(pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity);
	        }
	        catch (UnauthorizedAccessException)
	        {
		        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
		        return;
	        }
	        catch
	        {
		        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
		        return;
	        }

			// With DEBUG=Y, each entry returned by the manager is written on its own line before
			// DONE.
			if (pageController.GetHttpParameter("DEBUG", "N") == "Y")
			{
				foreach (string entry in ret)
				{
					pageController.Write(entry + "<br>");
				}
			}
			pageController.Write("<br><strong>DONE</strong>");
        }

        public static XmlDocument GetCustomMenuDocument(PageController pageController)
        {
        // Loads the portal custom menu XML for the current UI culture, falling back to the neutral
        // file. Returns null when neither exists.
        XmlDocument documentXml = new XmlDocument();
        // For example, UI culture fr-CA looks for portal.fr-CA.xml under the application data
        // path, in the CustomMenus folder.
        string customMenuPath = pageController.ApplicationDataPath + "\\CustomMenus\\portal." + Thread.CurrentThread.CurrentUICulture.Name + ".xml";

            if (!File.Exists(customMenuPath))
            {
                customMenuPath = pageController.ApplicationDataPath + "\\CustomMenus\\portal.xml";
                if (!File.Exists(customMenuPath))
                {
                    return null;
                }
            }
            
            try
            {
				// Any load error, including malformed XML, is rethrown as a plain Exception with a
				// localized message; the original error is not kept.
				documentXml.Load(customMenuPath);
            }
            catch
            {
				throw new Exception(pageController.GetLabel("TocCustomMenuIncorrectXMLFormat"));
            }

            return documentXml;
        }

        /// <summary>
		/// Given a situation, this method determines at freight the language of the currently logged on user.
        /// </summary>
		/// <param name="pageController">pageController</param>
		/// <param name="useDelegatedUserLanguage">Preset choice</param>
        /// <returns>User's language</returns>
        public static string GetUserLanguage(PageController pageController, bool useDelegatedUserLanguage)
        {
			// A configured single portal language overrides any user setting.
			if (!String.IsNullOrEmpty(pageController.PortalUniqueLanguage))
				return pageController.PortalUniqueLanguage;

			// The delegator's language is used only when the caller asks for it and delegation
			// mode is on; otherwise the logged-on user's language is used.
			return useDelegatedUserLanguage && pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.Language : pageController.CurrentUserIdentity.Language;
        }

        public static void WriteLog(string folderPath, string message)
        {
            // Appends one line to a daily log file. It retries up to 10 times with no pause, for
            // example while another writer holds the file. If every attempt fails, the message is
            // dropped silently.
            int attempts = 0;
            int maxAttempts = 10;
            while (attempts++ < maxAttempts)
            {
                try
                {
                    // The file name is the current UTC date in yyyy-MM-dd form followed by ".log",
                    // inside folderPath.
                    var fileInfo = new FileInfo(string.Format("{0}\\{1:yyyy-MM-dd}.log", folderPath, DateTime.UtcNow));
                    fileInfo.Directory.Create();
                    // Each line is the UTC timestamp, a semicolon, then the message, in UTF-8.
                    File.AppendAllText(fileInfo.FullName, DateTime.UtcNow.ToString(Iso8601Pattern) + ";" + message + Environment.NewLine, Encoding.UTF8);
                    break;
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Collects distinct ids from one column in first-seen order. Missing or null values become
        /// defaultId, which appears at most once in the list.
        /// </summary>
        public static List<int> GetProcessInstIdListFromTable(DataTable table, string fieldName = "ID_PROCESS_INST", int defaultId = -1)
        {
            List<int> result = new List<int>();

            foreach (DataRow row in table.Rows)
            {
                // Contains is a linear search, so the cost grows with the square of the row count.
                if (!result.Contains(DataAccess.GetInt32FieldValue(row, fieldName, defaultId)))
                {
                    result.Add(DataAccess.GetInt32FieldValue(row, fieldName, defaultId));
                }
            }
            return result;
        }
    }
}
