/*
 * Turns workflow search results into advanced grid headers and rows, and emits the HTML and script
 * fragments for the grid page. PopulateHeaders adds the column headers, writes each process data
 * column's row index into listData and registers per-culture formats in cultureDict, which
 * CreateCultureListWithDefaultCulture seeds. PopulateData then adds one item per search row, with
 * properties in the same column order, so both calls need the same mode flags. The Build methods
 * return markup strings. Save stores a view's request parameters as XML after
 * CheckForSecurityBeforeSave, and ExportGrid returns posted content as a download.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Runtime;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Every method is static and works only on its arguments, the page controller and application
    /// settings, so no state is kept between calls.
    /// </summary>
    public static class AdvancedViewHelper
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Adds one grid item per row of the List table in searchResult and fills its properties in
        /// a fixed column order. That order is: request number, process name unless isMonoProcess,
        /// the description for requests shown with code names, participant and action columns by
        /// mode, creation date, optional time limit, close date for closed lists, then process data
        /// values. Metadata holds ids, the test flag, quick approval keys and formatted numbers.
        /// The order must match the headers PopulateHeaders adds for the same flags, or values land
        /// under the wrong column.
        /// </summary>
        public static GridData PopulateData(GridData gridData, PageController pageController, ManageInstancesManager myManageInstancesManager,
                                            DataSet searchResult, DataSet processData, DataSet requestData, Dictionary<string, int> listData,
                                            DataSet qmaResult, bool resultsAreActions, bool isMonoProcess, bool hasCommonProcessData, bool isOpen,
                                            bool isAssigned, bool isAccepted, bool isDisplayTimeLimit, bool isSupervisor, bool hideActionPrefix)
        {
            // Quick approval data is looked up only when a qmaResult set is supplied; a null
            // qmaResult turns the whole quick approval block off for every row.
            bool showQma = (qmaResult != null);
            // This method only sets SupervisorMode to true and never clears it, so a grid already
            // in supervisor mode stays in it.
            if (isSupervisor)
                gridData.SupervisorMode = true;

            foreach (DataRow row in searchResult.Tables["List"].Rows)
            {
                // Every later AddPropertyToLastItem and AddMetadataToLastItem call targets this
                // new item, so the calls for one row must all happen before the next row's item is
                // created.
                gridData.AddNewItem();

                // Quick approval applies only to rows whose DATE_CLOSE is null, so closed
                // instances never get quick approval metadata.
                if (showQma && row.GetNullableDateTimeFieldValue("DATE_CLOSE") == null)
                {
                    int processId = row.GetInt32FieldValue("ID_PROCESS");
                    int activityId = row.GetInt32FieldValue("ID_ACTIVITY");
                    // Items are shared by process and activity: process 12 with activity 3 gives
                    // the key 12-3, so every open row of that activity points to one cached
                    // QmaItem.
                    string qmaKey = processId + "-" + activityId;

                    QmaItem qmaItem;
                    // On a cache hit, the QmaItem built for an earlier row with the same key is
                    // reused. This row is only tagged with the key, a normal state and, when the
                    // item's CFn is set, a qmaComment entry whose value is null.
                    if (gridData.QmaData.TryGetValue(qmaKey, out qmaItem))
                    {
                        gridData.AddMetadataToLastItem("qmaIndex", qmaKey);
                        gridData.AddMetadataToLastItem("qmaState", "normal");

                        if (qmaItem.CFn != null)
                            gridData.AddMetadataToLastItem("qmaComment", null);
                    }
                    else
                    {
                        // On a cache miss, DataTable.Select filters the Quick Approval table by
                        // the two ids, for example ID_PROCESS = 12 AND ID_ACTIVITY = 3. An empty
                        // result leaves the row without any quick approval metadata.
                        var qmaRows = qmaResult.Tables["Quick Approval"].Select(string.Format("ID_PROCESS = {0} AND ID_ACTIVITY = {1}", processId, activityId));
                        if (qmaRows.Length > 0)
                        {
                            qmaItem = new QmaItem(qmaRows);

                            // QmaMaxActions tracks the largest A.Count over all cached items;
                            // items with 2 and 4 entries leave it at 4, and it is never lowered
                            // here.
                            if (qmaItem.A.Count > gridData.QmaMaxActions)
                                gridData.QmaMaxActions = qmaItem.A.Count;

                            // Adding to QmaData only on a miss keeps each key unique;
                            // Dictionary.Add would throw if the same key were added twice.
                            gridData.QmaData.Add(qmaKey, qmaItem);
                            gridData.AddMetadataToLastItem("qmaIndex", qmaKey);
                            gridData.AddMetadataToLastItem("qmaState", "normal");

                            if (qmaItem.CFn != null)
                                gridData.AddMetadataToLastItem("qmaComment", null);

                            // After the item is built, the matched rows are removed from the
                            // caller's Quick Approval table, so this call changes the qmaResult
                            // DataSet. Later Select calls scan fewer rows, and keys already cached
                            // are served from QmaData instead.
                            foreach (DataRow qmaRow in qmaRows)
                                qmaResult.Tables["Quick Approval"].Rows.Remove(qmaRow);
                        }
                    }
                }

                // The process instance id is both the first column and the key later used to find
                // this row's process data values in the DATA view.
                int procInstId = row.GetInt32FieldValue("ID_PROCESS_INST");
                // With PortalDisplayCodeNames the code name PNAME is shown; otherwise action rows
                // use PROCESS_DESCRIPTION and request rows use DESCRIPTION.
                string procName = pageController.PortalDisplayCodeNames ? row.GetStringFieldValue("PNAME")
                                : row.GetStringFieldValue(resultsAreActions ? "PROCESS_DESCRIPTION" : "DESCRIPTION");
                // Action rows carry the application and activity instance ids as text metadata
                // rather than as visible columns.
                if (resultsAreActions)
                {
                    gridData.AddMetadataToLastItem("appid", row.GetInt32FieldValue("ID_APPLICATION").ToString());
                    gridData.AddMetadataToLastItem("aid", row.GetInt32FieldValue("ID_ACTIVITY_INST").ToString());
                }

                // For action rows DESCRIPTION feeds the action label below; for request rows with
                // code names it becomes the extra description column.
                var reqLabel = row.GetStringFieldValue("DESCRIPTION");

                // Missing dates fall back to DateTime.MinValue, which the checks below treat as
                // having no date.
                DateTime created = row.GetDateTimeFieldValue("DATE_OPEN", DateTime.MinValue);
                DateTime closed = row.GetDateTimeFieldValue("DATE_CLOSE", DateTime.MinValue);
                DateTime limit = row.GetDateTimeFieldValue("DATE_LIMIT", DateTime.MinValue);

                // Only the exact value Y marks a test instance; any other value, including an
                // empty one, adds no istest metadata.
                if (row.GetStringFieldValue("TEST") == "Y")
                    gridData.AddMetadataToLastItem("istest", "y");

                gridData.AddPropertyToLastItem(procInstId);
                // In mono-process mode there is no process column. The name goes to MonoProcess
                // instead, and each row overwrites it, so the last row's name remains.
                if (!isMonoProcess)
                    gridData.AddPropertyToLastItem(procName);
                else
                    gridData.MonoProcess = procName;

                // processLabel stays empty for request rows, which have no action column.
                string processLabel = "";

                if (resultsAreActions)
                {
                    // The label has four forms, chosen by two flags. Code names with the prefix:
                    // the raw AI_NAME. Code names without the prefix: the text after the first
                    // hyphen, so 12-Approve gives Approve. A name with no hyphen stays whole,
                    // because IndexOf returns -1 and Substring(0) keeps everything. No code names,
                    // with the prefix: activity instance 45 and DESCRIPTION Approve give
                    // 45-Approve. Otherwise just DESCRIPTION.
                    if (pageController.PortalDisplayCodeNames && !hideActionPrefix)
                        processLabel = row.GetStringFieldValue("AI_NAME", string.Empty);
                    else if (pageController.PortalDisplayCodeNames && hideActionPrefix)
                        processLabel = row.GetStringFieldValue("AI_NAME", string.Empty).Substring(row.GetStringFieldValue("AI_NAME", string.Empty).IndexOf("-", StringComparison.Ordinal) + 1);
                    else if (!hideActionPrefix)
                        processLabel = row.GetInt32FieldValue("ID_ACTIVITY_INST") + "-" + reqLabel;
                    else
                        processLabel = reqLabel;
                }

                // The extra description column is emitted only for request lists shown with code
                // names in multi-process mode, the same conditions under which PopulateHeaders
                // adds the description header.
                if (!resultsAreActions && pageController.PortalDisplayCodeNames && !isMonoProcess)
                    gridData.AddPropertyToLastItem(reqLabel);
                // participant and userId keep their defaults, empty text and -1, when no
                // participant applies; the uid check below relies on the -1.
                string participant = "";
                int userId = -1;

                // The non-short-circuit | on two bools gives the same result as ||. A participant
                // is resolved for supervisors and for action lists. An ID_USER other than -1 gives
                // the user's first and last name joined by a space. Otherwise, for assigned or
                // accepted lists, the manager is asked for the name by process and activity with
                // SYSTEM as the third argument. In every other case it stays empty.
                if (isSupervisor | resultsAreActions)
                {
                    if (row.GetInt32FieldValue("ID_USER") != -1)
                    {
                        participant = row.GetStringFieldValue("FIRSTNAME", string.Empty) + " " + row.GetStringFieldValue("LASTNAME", string.Empty);
                        userId = row.GetInt32FieldValue("ID_USER");
                    }
                    else if (isAssigned | isAccepted)
                        participant = myManageInstancesManager.GetParticipantName(row.GetInt32FieldValue("ID_PROCESS"), row.GetInt32FieldValue("ID_ACTIVITY"), "SYSTEM");
                }

                // Column order by mode: supervisor requests show the participant under the
                // requester header; supervisor actions show action then participant; other action
                // lists show participant then action; other request lists show neither.
                // PopulateHeaders adds the headers in exactly this order.
                if (isSupervisor)
                {
                    if (!resultsAreActions)
                        gridData.AddPropertyToLastItem(participant);
                    else
                    {
                        gridData.AddPropertyToLastItem(processLabel);
                        gridData.AddPropertyToLastItem(participant);
                    }
                }
                else if (resultsAreActions)
                {
                    gridData.AddPropertyToLastItem(participant);
                    gridData.AddPropertyToLastItem(processLabel);
                }

                // uid metadata is added only when a real user id was read from ID_USER.
                if (userId > -1)
                    gridData.AddMetadataToLastItem("uid", userId.ToString());

                // Dates are converted to the current user's time zone and written in the
                // round-trip o format, so the text does not depend on the server culture. The
                // creation date is added even when it is MinValue.
                gridData.AddPropertyToLastItem(pageController.CurrentUserTimeZone.ToLocalTime(created).ToString("o"));

                if (isDisplayTimeLimit)
                {
                    // The time limit is written only when both the limit and the creation date
                    // exist; otherwise an empty property keeps the later values under the right
                    // columns.
                    if (limit != DateTime.MinValue && created != DateTime.MinValue)
                        gridData.AddPropertyToLastItem(pageController.CurrentUserTimeZone.ToLocalTime(limit).ToString("o"));
                    else
                        gridData.AddEmptyPropertyToLastItem();
                }

                // Closed lists get a close date column, left empty for instances without a
                // DATE_CLOSE value.
                if (!isOpen)
                {
                    if (closed == DateTime.MinValue)
                        gridData.AddEmptyPropertyToLastItem();
                    else
                        gridData.AddPropertyToLastItem(pageController.CurrentUserTimeZone.ToLocalTime(closed).ToString("o"));
                }

                // Process data columns are added only in the two modes in which PopulateHeaders
                // adds their headers.
                if (isMonoProcess || hasCommonProcessData)
                {
                    // When requestData is null or its DATA table has no rows, no process data
                    // properties are added for any row.
                    if (requestData != null && requestData.Tables["DATA"].Rows.Count > 0)
                    {
                        // requestView holds one row per process data definition from WFRELDATA,
                        // looked up by name; requestDataView holds the values, one row per process
                        // instance. DataView.Find searches the view's Sort key, so both default
                        // views need their Sort set to those keys before this call. Find returns
                        // -1 when nothing matches.
                        var requestView = processData.Tables["WFRELDATA"].DefaultView;

                        var requestDataView = requestData.Tables["DATA"].DefaultView;

                        // When this instance has no row in DATA, Find returns -1 and the item
                        // receives no process data properties.
                        int requestDataIndex = requestDataView.Find(procInstId);

                        if (requestDataIndex != -1 && listData != null)
                        {
                            // The keys are walked from a copied list in the dictionary's
                            // enumeration order, the same walk PopulateHeaders uses for the
                            // headers. Names missing from WFRELDATA are skipped in both places, so
                            // the remaining columns stay aligned.
                            foreach (var relDataName in new List<string>(listData.Keys))
                            {
                                int relDataIndex = requestView.Find(relDataName);
                                if (relDataIndex != -1)
                                {
                                    // The format string, culture, precision and time zone come
                                    // from the definition row. The time zone is used only for
                                    // DATETIME values, and the other three only for NUMERIC ones.
                                    string displayFormat = requestView[relDataIndex].GetStringFieldValue("FORMAT_STRING");
                                    string displayCulture = requestView[relDataIndex].GetStringFieldValue("FORMAT_CULTURE");
                                    int displayPrecision = requestView[relDataIndex].GetInt32FieldValue("FORMAT_PRECISION");
                                    int displayTimeZone = requestView[relDataIndex].GetInt32FieldValue("FORMAT_TIMEZONE");
                                    string type = requestView[relDataIndex].GetStringFieldValue("ID_DATATYPE", string.Empty);
                                    // A null or empty value produces an empty property before any
                                    // type check, so the column count per item stays fixed.
                                    if (string.IsNullOrEmpty(requestDataView[requestDataIndex].GetStringFieldValue(relDataName)))
                                        gridData.AddEmptyPropertyToLastItem();
                                    else if (type.Equals("NUMERIC"))
                                    {
                                        double number;
                                        // double.TryParse uses the current thread culture. On
                                        // success the property holds the invariant form, for
                                        // example 1234.5, so the client always gets a dot as
                                        // decimal separator. The display text from
                                        // Helper.DisplayProcessDataNumeric, HTML-decoded, is
                                        // stored as metadata under the data name. A value that
                                        // does not parse yields a single space rather than an
                                        // empty property.
                                        if (double.TryParse(requestDataView[requestDataIndex].GetStringFieldValue(relDataName, string.Empty), out number))
                                        {
                                            gridData.AddPropertyToLastItem(number.ToString(CultureInfo.InvariantCulture));
                                            gridData.AddMetadataToLastItem(relDataName, HttpUtility.HtmlDecode(Helper.DisplayProcessDataNumeric(pageController, number, displayFormat, displayPrecision, displayCulture)));
                                        }
                                        else
                                            gridData.AddPropertyToLastItem(" ");
                                    }
                                    else if (type.Equals("TEXT"))
                                    {
                                        // TEXT values are passed through unchanged.
                                        var text = requestDataView[requestDataIndex].GetStringFieldValue(relDataName, string.Empty);
                                        gridData.AddPropertyToLastItem(text);
                                    }
                                    else if (type.Equals("DATETIME"))
                                    {
                                        DateTime date;
                                        // A date that parses is converted to the time zone named
                                        // by FORMAT_TIMEZONE when that value is above 0, and to
                                        // the current user's zone when it is 0 or negative. An
                                        // unparsable date gives an empty property.
                                        if (DateTime.TryParse(requestDataView[requestDataIndex].GetStringFieldValue(relDataName, string.Empty), out date))
                                            gridData.AddPropertyToLastItem(displayTimeZone > 0 ? TimeZoneInformation.GetTimeZone(displayTimeZone).ToLocalTime(date).ToString("o")
                                                : pageController.CurrentUserTimeZone.ToLocalTime(date).ToString("o"));
                                        else
                                            gridData.AddEmptyPropertyToLastItem();
                                    }
                                    else
                                        gridData.AddPropertyToLastItem(requestDataView[requestDataIndex].GetStringFieldValue(relDataName, string.Empty));
                                }
                            }
                        }
                    }
                }
            }
            // Returns the same gridData that was passed in, now holding every row.
            return gridData;
        }

        /// <summary>
        /// Adds the grid column headers in the order in which PopulateData fills item properties;
        /// isRequest plays the role of !resultsAreActions there. For process data columns it also
        /// writes each definition's row index into listData and adds a CustomCulture for each new
        /// culture into cultureDict, changing both dictionaries in place. processData, listData and
        /// cultureDict are read only when isMonoProcess or hasCommonProcessData is set.
        /// </summary>
        public static GridData PopulateHeaders(GridData gridData, PageController pageController, DataSet processData, Dictionary<string,
                CustomCulture> cultureDict, Dictionary<string, int> listData, bool isRequest, bool isMonoProcess, bool hasCommonProcessData, bool isSupervisor, bool isDisplayTimeLimit, bool isOpen)
        {
            bool IsAction = !isRequest;
            // Date columns use the page's short date and short time patterns joined by a space,
            // which gives M/d/yyyy h:mm tt for en-US.
            string shortTimeFormat = pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern;

            //standard headers
            gridData.AddHeader(CreateIntColumnDictionary("requestNumber", pageController.GetLabel("PortalPagesListColHeaderRequestNo")));
            // The request number header is mapped to the ID_PROCESS_INST column, and a meta header
            // ties isTest to TEST, matching the istest metadata PopulateData adds.
            gridData.SetMapInfoOnLastHeader("ID_PROCESS_INST");
            gridData.AddMetaHeader("isTest", "TEST");
            if (!isMonoProcess)
            {
                gridData.AddHeader(CreateTextColumnDictionary("process", pageController.GetLabel("PortalPagesListColHeaderProcess")));

                if (isRequest && pageController.PortalDisplayCodeNames)
                {
                    gridData.AddHeader(CreateTextColumnDictionary("description", pageController.GetLabel("PortalPagesListColHeaderDescription")));
                }

            }

            // The requester and participant headers share the calling card tooltip. All three
            // headers are built up front and only added in the combinations below.
            var requesterCol = CreateTextColumnDictionary("requester", pageController.GetLabel("PortalPagesListColHeaderRequester"), pageController.GetLabel("AssignmentListPagesShowListShowCallingCard"));
            var participantCol = CreateTextColumnDictionary("participant", pageController.GetLabel("PortalPagesListColHeaderParticipant"), pageController.GetLabel("AssignmentListPagesShowListShowCallingCard"));
            var actionCol = CreateTextColumnDictionary("action", pageController.GetLabel("PortalPagesListColHeaderAction"));

            // This follows the same branching as the participant and action properties in
            // PopulateData; changing one without the other shifts every later column.
            if (isSupervisor)
            {
                if (isRequest)
                    gridData.AddHeader(requesterCol);
                else
                {
                    gridData.AddHeader(actionCol);
                    gridData.AddHeader(participantCol);
                }
            }
            else if (IsAction)
            {
                gridData.AddHeader(requesterCol);
                gridData.AddHeader(actionCol);
            }

            // The created, time limit and closed headers follow the same conditions as the date
            // properties in PopulateData.
            gridData.AddHeader(CreateDateColumnDictionary("created", shortTimeFormat, pageController.GetLabel("PortalPagesListColHeaderCreationDate")));

            if (isDisplayTimeLimit)
            {
                gridData.AddHeader(CreateDateColumnDictionary("timeLimit", shortTimeFormat, pageController.GetLabel("PortalPagesListColHeaderTimeLimit")));
            }

            if (!isOpen)
            {
                gridData.AddHeader(CreateDateColumnDictionary("closed", shortTimeFormat, pageController.GetLabel("PortalPagesListColHeaderClose_f")));
            }

            // Without process data columns the method stops here, and neither listData nor
            // cultureDict is touched.
            if (!isMonoProcess && !hasCommonProcessData)
            {
                return gridData;
            }

            // Find on this view searches its Sort key, which must be the definition name for the
            // lookups below; -1 means the name is not defined, and no header is added for it.
            var processDataView = processData.Tables["WFRELDATA"].DefaultView;

            // The keys are copied first because listData[relDataName] is assigned inside the loop,
            // and on the .NET Framework changing a Dictionary while enumerating its Keys makes the
            // enumerator throw.
            foreach (var relDataName in new List<string>(listData.Keys))
            {
                var relDataIndex = processDataView.Find(relDataName);
                if (relDataIndex != -1)
                {
                    // listData maps each name to its row index in the process data view; entries
                    // for undefined names keep their previous value.
                    listData[relDataName] = relDataIndex;
                    string actualName = processDataView[relDataIndex].GetStringFieldValue("NAME");
                    string description = processDataView[relDataIndex].GetStringFieldValue("DESCRIPTION", string.Empty);
                    // The data type is lowercased and renamed to the grid's type names: datetime
                    // becomes date and numeric becomes number. Any other type keeps its lowercased
                    // name.
                    string type = processDataView[relDataIndex].GetStringFieldValue("ID_DATATYPE").ToLower();

                    switch (type)
                    {
                        case "datetime":
                            type = "date";
                            break;
                        case "numeric":
                            type = "number";
                            break;
                    }

                    // A missing DISP_SIZE falls back to the portal's default process data column
                    // size; the width is stored as text.
                    int displaySize = processDataView[relDataIndex].GetInt32FieldValue("DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);

                    // The definition's DESCRIPTION becomes the column title, while NAME is the
                    // column key.
                    var headerDictionary = CreateColumnDictionary(actualName, type, description);
                    headerDictionary.Width = displaySize.ToString();
                    string format = processDataView[relDataIndex].GetStringFieldValue("FORMAT_STRING", "");
                    // An empty FORMAT_CULTURE falls back to the current thread culture's name.
                    // Either way the name is lowercased, so fr-CA becomes fr-ca, the same form as
                    // the keys CreateCultureListWithDefaultCulture uses.
                    var culture = (string.IsNullOrEmpty(processDataView[relDataIndex].GetStringFieldValue("FORMAT_CULTURE", "")) ? Thread.CurrentThread.CurrentCulture.Name : processDataView[relDataIndex].GetStringFieldValue("FORMAT_CULTURE", "")).ToLower();

                    switch (type)
                    {
                        case "date":
                            // A single standard specifier written as a composite placeholder is
                            // expanded to the culture's first pattern for that specifier. {0:d}
                            // has length 5 and format[3] is d, which for en-US yields M/d/yyyy.
                            // Any other format string, including an empty one, is passed through
                            // unchanged.
                            if (format.StartsWith("{0:") && format.EndsWith("}") && format.Length == 5)
                                format = CultureInfo.CreateSpecificCulture(culture).DateTimeFormat.GetAllDateTimePatterns(format[3])[0];
                            headerDictionary.Format = format;
                            headerDictionary.Culture = culture;
                            break;
                        case "number":
                        case "numeric":
                            // Number columns get a culture but no format.
                            headerDictionary.Culture = culture;
                            break;
                    }

                    // Only headers that got a culture, the date and number columns, reach this
                    // block, and a culture already in cultureDict is not built again, so each
                    // culture name is added once. When cultureDict comes from
                    // CreateCultureListWithDefaultCulture, the current culture is already present
                    // under its lowercased name.
                    if (!string.IsNullOrEmpty(headerDictionary.Culture) && !string.IsNullOrEmpty(culture) && !cultureDict.ContainsKey(headerDictionary.Culture))
                    {
                        // CultureInfo.CreateSpecificCulture throws CultureNotFoundException for a
                        // name it does not know, which stops the header build.
                        var cultureInfo = CultureInfo.CreateSpecificCulture(culture);
                        var customCulture = new CustomCulture
                        {
                            Decimalseparator = cultureInfo.NumberFormat.NumberDecimalSeparator,
                            Thousandsseparator = cultureInfo.NumberFormat.NumberGroupSeparator
                        };
                        // Unlike the default culture entry, these entries carry currency and
                        // percent values but none of the translated grid labels.
                        customCulture.SetCurrencyValues(cultureInfo.NumberFormat.CurrencySymbol, cultureInfo.NumberFormat.CurrencyPositivePattern);
                        customCulture.Percentsymbol = cultureInfo.NumberFormat.PercentSymbol;
                        // The g pattern is the culture's first short date plus short time pattern.
                        customCulture.SimpleDateFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('g')[0];
                        customCulture.FillDayNames(cultureInfo.DateTimeFormat.DayNames);
                        customCulture.FillAbbreviatedDayNames(cultureInfo.DateTimeFormat.AbbreviatedDayNames);
                        customCulture.FillSortherDayNames(cultureInfo.DateTimeFormat.ShortestDayNames);
                        customCulture.FillMonthNames(cultureInfo.DateTimeFormat.MonthNames);
                        customCulture.FillAbbreviatedMonthNames(cultureInfo.DateTimeFormat.AbbreviatedMonthNames);
                        // The entry is keyed by the lowercased name stored on the header, so a
                        // header's Culture value equals its key here.
                        cultureDict.Add(headerDictionary.Culture, customCulture);
                    }

                    gridData.AddHeader(headerDictionary);
                }
            }
            // Returns the same gridData that was passed in.
            return gridData;
        }

        /// <summary>
        /// Returns link and script tags for the jQWidgets base and theme styles, the advanced grid
        /// styles and the save window script; the jQWidgets stylesheets come from the common script
        /// folder. Each URL ends in ?v= plus version, so a new version value changes every URL and
        /// browsers fetch the files again instead of using cached copies. Paths are concatenated as
        /// given, so each folder path must end with a slash. jqxcore loads before the button and
        /// window widgets, which build on it.
        /// </summary>
        public static string BuildJqueryHeader(string jsFolderPath, string jsCommonFolderPath, string cssFolderPath, string cssCommonFolderPath, string version)
        {
            //css
            string str = "<link rel=\"stylesheet\" href=\"" + jsCommonFolderPath + "jqwidgets/styles/jqx.base.css?v=" + version + "\" type=\"text/css\" />";
            str += "<link rel=\"stylesheet\" href=\"" + jsCommonFolderPath + "jqwidgets/styles/jqx.ui-smoothness.css?v=" + version + "\" type=\"text/css\" />";
            str += "<link rel=\"stylesheet\" href=\"" + cssFolderPath + "advancedgrid.css?v=" + version + "\" type=\"text/css\" />";
            str += "<link rel=\"stylesheet\" href=\"" + cssFolderPath + "advancedgrid_graph.css?v=" + version + "\" type=\"text/css\" />";
            str += "<link rel=\"stylesheet\" href=\"" + cssFolderPath + "fixedDialog.css?v=" + version + "\" type=\"text/css\" />";
            
            //js
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxcore.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxbuttons.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxwindow.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.savewindow.js?v=" + version + "\"></script>";
            return str;
        }

        /// <summary>
        /// Returns script tags for the jQWidgets grid, data and chart modules and the advanced grid
        /// scripts. jqxcore is not included here, so BuildJqueryHeader's output must come earlier
        /// on the page. Browsers run these tags in document order: the grid extension modules
        /// follow jqxgrid.js, and the advancedgrid files, which use the widgets, come last. The
        /// same ?v= version suffix is added to every URL.
        /// </summary>
        public static string BuildAdvancedViewHeader(string jsFolderPath, string jsCommonFolderPath, string cssFolderPath, string version)
        {
            string str = "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxscrollbar.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxlistbox.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxmenu.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.sort.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.filter.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.selection.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.columnsresize.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.columnsreorder.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.grouping.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.aggregates.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.edit.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxdata.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxdata.export.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.export.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.storage.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxgrid.pager.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxexport.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxlistbox.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxcheckbox.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxscrollbar.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxdropdownlist.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/globalization/globalize.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxtooltip.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxchart.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxchart.api.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxchart.annotations.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jqwidgets/jqxchart.core.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsCommonFolderPath + "jszip.min.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.cellrenderer.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.editcolumns.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.footerwindow.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.creategraph.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.customgraph.js?v=" + version + "\"></script>";
            return str;
        }

        /// <summary>
        /// Returns the scripts for the columns window, its formula input and format selection, grid
        /// export, and the Ace editor with its language tools, with the Ace files declared as
        /// UTF-8.
        /// </summary>
        public static string BuildAdvancedViewHeaderNonEmbed(string jsFolderPath, string jsCommonFolderPath, string cssFolderPath, string version)
        {
            string str = "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.columnswindow.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.columnswindow.formulainput.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.columnswindow.selectformat.js?v=" + version + "\"></script>";
            str += "<script type=\"text/javascript\" src=\"" + jsFolderPath + "advancedgrid.export.js?v=" + version + "\"></script>";
            str += "<script src=\"" + jsCommonFolderPath + "ace/ace.js?v=" + version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>";
            str += "<script src=\"" + jsCommonFolderPath + "ace/ext-language_tools.js?v=" + version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>";
            return str;
        }

        /// <summary>
        /// Emits three global functions that post the FORM_FILTER form. loadStandardGridMode
        /// switches to the standard grid with viewQuery. refineSearch posts formQuery and
        /// refreshSearch posts viewQuery, both with the grid state serialized from getGridState,
        /// which must exist on the page. Each query passes through
        /// StringsHelper.FormatUnicodeStringToHexa before it is placed between single quotes. The
        /// form must have ADVANCED_GRID_MODE, QUERY and GRID_STATE fields.
        /// </summary>
        public static string BuildJsFunctionsForAdvancedView(string viewQuery, string formQuery)
        {
            // In loadStandardGridMode the statements after submit() still run in the same script
            // turn, checking the advanced radio again and setting ADVANCED_GRID_MODE back to Y.
            return "<script type=\"text/javascript\">" +
                            "function loadStandardGridMode() {" +
                                "document.getElementById('FORM_FILTER').ADVANCED_GRID_MODE.value = \"N\"; " +
                                "document.getElementById('FORM_FILTER').QUERY.value='" + StringsHelper.FormatUnicodeStringToHexa(viewQuery) + "';" +
                                "document.getElementById('FORM_FILTER').submit();" +
                                "$('#standardGridModeRadio').prop('checked', false).button('refresh');" +
                                "$('#advancedGridModeRadio').prop('checked', true).button('refresh');" +
                                "document.getElementById('FORM_FILTER').ADVANCED_GRID_MODE.value = \"Y\"; " +
                            "}" +
                            "function refineSearch() {" +
                                "document.getElementById('FORM_FILTER').QUERY.value='" + StringsHelper.FormatUnicodeStringToHexa(formQuery) + "';" +
                                "document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());" +
                                "document.getElementById('FORM_FILTER').submit();" +
                            "}" +
                            "function refreshSearch() {" +
                                "document.getElementById('FORM_FILTER').QUERY.value='" + StringsHelper.FormatUnicodeStringToHexa(viewQuery) + "';" +
                                "document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());" +
                                "document.getElementById('FORM_FILTER').submit();" +
                            "}" +
                        "</script>";
        }

        /// <summary>
        /// The standard-mode counterpart: loadAdvancedGridMode posts viewQuery with
        /// ADVANCED_GRID_MODE set to Y, and refineSearch posts formQuery. No GRID_STATE field is
        /// set in either function.
        /// </summary>
        public static string BuildJsFunctionsForStandardView(string viewQuery, string formQuery)
        {
            return "<script type=\"text/javascript\">" +
                            "function loadAdvancedGridMode() {" +
                               "document.getElementById('FORM_FILTER').ADVANCED_GRID_MODE.value = \"Y\"; " +
                               "document.getElementById('FORM_FILTER').QUERY.value='" + StringsHelper.FormatUnicodeStringToHexa(viewQuery) + "';" +
                               "document.getElementById('FORM_FILTER').submit();" +
                            "}" +
                            "function refineSearch() {" +
                                "document.getElementById('FORM_FILTER').QUERY.value='" + StringsHelper.FormatUnicodeStringToHexa(formQuery) + "';" +
                                "document.getElementById('FORM_FILTER').submit();" +
                            "}" +
                        "</script>";
        }

        /// <summary>
        /// Returns a script that, once the DOM is ready, turns the switchGridModeRadio div from
        /// BuildViewChoiceCheckboxes into a jQuery UI control group of icon-less button radios and
        /// then shows it. jQuery UI must already be loaded, since controlgroup and checkboxradio
        /// come from it.
        /// </summary>
        public static string InitViewChoiceCheckboxes()
        {
            string str = "<script type=\"text/javascript\">";
            str += "$(function() {" +
                    "$(\"#switchGridModeRadio\").controlgroup();" +
                    "$(\".switchModeRadio\").checkboxradio({ " +
                        "icon: false" +
                    "});" +
                        "$(\"#switchGridModeRadio\").show();" +
                    "});";
            str += "</script>";
            return str;
        }

        /// <summary>
        /// Returns the two-radio mode switch. The radio for the current mode is pre-checked and has
        /// no handler; the other one calls loadStandardGridMode or loadAdvancedGridMode. The page
        /// must therefore also include BuildJsFunctionsForAdvancedView when
        /// isAdvancedGridModeEnable is true, and BuildJsFunctionsForStandardView otherwise.
        /// </summary>
        public static string BuildViewChoiceCheckboxes(PageController pageController, bool isAdvancedGridModeEnable)
        {
            string str = "";

            str += "<div id=\"switchGridModeRadio\" class=\"switchRadio\" style=\"position: absolute;top: 10px;right: 13px;\">" +
                        "<input type=\"radio\" id=\"standardGridModeRadio\" name=\"switchGridModeRadio\" " +
                               "class=\"switchModeRadio\" " + (!isAdvancedGridModeEnable ? "checked=\"checked\"" : "onclick=\"loadStandardGridMode();\"") + " />" +
                               "<label for=\"standardGridModeRadio\" class=\"ui-state-default ui-corner-left\"><span class=\"ui-button-text\">" + pageController.GetLabel("ReportingShowStandardView") + "</span></label>" +
                        "<input type=\"radio\" id=\"advancedGridModeRadio\" name=\"switchGridModeRadio\" " +
                               "class=\"switchModeRadio\" " + (isAdvancedGridModeEnable ? "checked=\"checked\"" : "onclick=\"loadAdvancedGridMode();\"") + " />" +
                               "<label for=\"advancedGridModeRadio\" class=\"ui-state-default ui-corner-right\"><span class=\"ui-button-text\">" + pageController.GetLabel("ReportingShowAdvancedView") + "</span></label>" +
                    "</div>";
            return str;
        }

        /// <summary>
        /// Builds the menu links in a fixed order: refresh, the optional edit columns and export
        /// links, save view, then the chart links. Links whose href is # carry only an id, so their
        /// behavior has to be attached by page script using those ids.
        /// </summary>
        public static string BuildMenuLinks(PageController pageController, bool isAdvancedGridModeEnable, bool showEditAndExportLinks, bool showChartLinks)
        {
            // Paging is read from the ADVANCED_GRID_PAGING request parameter, where only Y counts;
            // a missing parameter means no paging.
            bool isAdvancedGridPaging = pageController.GetHttpParameter("ADVANCED_GRID_PAGING", string.Empty) == "Y";
            string str = "";
            // Advanced mode refreshes through the client advancedGrid object, while standard mode
            // resubmits FORM_FILTER.
            if (isAdvancedGridModeEnable)
            {
                str += "<a class=\"Link\" id=\"refreshLink\" href=\"javascript:advancedGrid.refresh();\" >" + pageController.GetLabel("ReportingRefresh") + "</a>";

                if (showEditAndExportLinks)
                {
                    // Edit columns also requires PortalReportEnableCustomColumns on the page
                    // controller.
                    if (pageController.PortalReportEnableCustomColumns)
                    {
                        str += "<a class=\"Link\" id=\"editColumnsLink\" href=\"#\" >" + pageController.GetLabel("ReportingEditColumns") + "</a>";
                    }

                    // With paging on, export is shown as a disabled span with a title label
                    // instead of a link.
                    if (isAdvancedGridPaging)
                    {
                        str += "<span class=\"LinkDisabled\" title=\"" + pageController.GetLabel("ReportingExportGridDisabledTitle") + "\">" + pageController.GetLabel("ReportingExportGrid") + "</span>";
                    }
                    else
                    {
                        str += "<a class=\"Link\" id=\"exportGridLink\" href=\"#\" >" + pageController.GetLabel("ReportingExportGrid") + "</a>";
                    }
                }
            }
            else
            {
                str += "<a class=\"Link\" id=\"refreshLink\" href=\"#\" onclick=\"document.getElementById('FORM_FILTER').submit();\" >" + pageController.GetLabel("ReportingRefresh") + "</a>";
            }

            // No save link is offered in delegation mode.
            if (!pageController.IsDelegationMode)
                str += "<a class=\"Link\" id=\"saveGridLink\" href=\"#\" >" + pageController.GetLabel("GeneralSaveViewLink") + "</a>";

            // Chart links appear only in advanced mode and when showChartLinks is set; otherwise
            // the string ends after the save link.
            if (!showChartLinks || !isAdvancedGridModeEnable)
                return str;

            // With paging on, charts get a disabled span in the same way as export.
            if (isAdvancedGridPaging)
            {
                str += "<span class=\"LinkDisabled\" title=\"" + pageController.GetLabel("ReportingChartMenuLinkDisabledTitle") + "\">" + pageController.GetLabel("ReportingChartMenuLink") + "</span>";
            }
            else
            {
                // The view grid and edit chart links start hidden, so only the create chart link
                // is visible at first.
                str += "<a class=\"Link\" id=\"createGraphLink\" href=\"#\">" + pageController.GetLabel("ReportingChartMenuLink") + "</a>";
                str += "<a class=\"Link\" id=\"viewGridLink\" href=\"#\" style=\"display:none;\">" + pageController.GetLabel("ReportingChartViewGrid") + "</a>";
                str += "<a class=\"Link\" id=\"editGraphLink\" href=\"#\" style=\"display:none;\">" + pageController.GetLabel("ReportingChartEditChart") + "</a>";
            }

            return str;
        }

        /// <summary>
        /// Throws when custom columns are not allowed and the grid state text contains any of
        /// valueColumnFunctions, rendererColumnFunctions or userDefinedCols. The test is a plain
        /// substring search on the raw state, so an occurrence of those names anywhere in it
        /// counts. gridState is read only when custom columns are disallowed, so a null state
        /// passes when they are allowed.
        /// </summary>
        public static void IsCustomColumnsAllowedOrThrowException(string gridState, bool isCustomColumnsAllowed)
        {
            if (!isCustomColumnsAllowed
                && (gridState.Contains("valueColumnFunctions") || gridState.Contains("rendererColumnFunctions") || gridState.Contains("userDefinedCols")))
            {
                throw new Exception("Custom columns not allowed. Change parameter to allow it.");
            }
        }

        /// <summary>
        /// Returns true for every page controller and process id, so in CheckForSecurityBeforeSave
        /// a shared view always passes this test.
        /// </summary>
        public static bool IsAllowToShareView(PageController pageController, int processId)
        {
            return true;
        }

        /// <summary>
        /// Handles the save view post. It checks the CSRF token, rebuilds the view's request
        /// parameters, serializes them to XML, resolves the process id and checks rights. It then
        /// saves a new view or replaces an existing one, and writes the view id as the response
        /// before ending it. Exceptions from the rights check propagate, so in that case nothing is
        /// saved or written.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // On a missing or invalid token, an error message is written and the method returns
            // before any parameter is read or the response is ended.
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // ORIGINAL_QUERY and VIEW_DESCRIPTION are passed to SaveView as posted; the name is
            // checked for illegal characters inside CheckForSecurityBeforeSave.
            var originalQuery = pageController.GetHttpParameter("ORIGINAL_QUERY");
            var viewName = pageController.GetHttpParameter("VIEW_DESCRIPTION");
            // REPLACED_VIEW defaults to -1. Values above 0 select an existing view to overwrite,
            // and anything else creates a new one.
            int replacedView = pageController.GetInt32HttpParameter("REPLACED_VIEW", -1);
            // PORTAL and SHARED are true only for the exact value Y.
            bool portal = pageController.GetHttpParameter("PORTAL") == "Y";
            bool shared = pageController.GetHttpParameter("SHARED") == "Y";
            string participantString = pageController.GetHttpParameter("PARTICIPANTS", "");
            // Participant ids arrive comma separated, and entries that are not integers are
            // skipped: 3,abc,7 gives 3 and 7, and an empty parameter gives an empty list.
            string[] participants = participantString.Split(new char[] { ',' });
            var shareParticipants = new List<int>();
            foreach (string participant in participants)
            {
                int value;
                if (int.TryParse(participant, out value))
                    shareParticipants.Add(value);
            }


            // REQUEST_PARAMS is base64 text decoded with Encoding.Default, the system ANSI code
            // page on the .NET Framework. Invalid base64 makes Convert.FromBase64String throw
            // FormatException.
            string request = Encoding.Default.GetString(Convert.FromBase64String(pageController.GetHttpParameter("REQUEST_PARAMS", "")));

            var oldReq = new KeyedList();
            // The text is split on & and each pair on =. Pairs without = are skipped, and only the
            // part between the first and second = is kept, so A=b=c stores b. Values are
            // URL-decoded before they are added.
            foreach (string param in request.Split(new char[] { '&' }))
            {
                string[] paramValue = param.Split(new char[] { '=' });
                if (paramValue.Length < 2)
                    continue;
                oldReq.Add(paramValue[0], pageController.Server.UrlDecode(paramValue[1]));
            }

            // GRID_STATE and CLIENT_PARAMS are removed and added again with the newly posted
            // values, since the decoded request may already hold older ones.
            var grid_state = pageController.GetHttpParameter("GRID_STATE", "");
            if (oldReq.Contains("GRID_STATE"))
            {
                oldReq.Remove("GRID_STATE");
            }
            oldReq.Add("GRID_STATE", pageController.Server.UrlDecode(grid_state));
            // WFGEN_VERSION is added only when missing, built from the page controller's major,
            // minor and build numbers joined with dots, so an existing value is kept.
            if (!oldReq.Contains("WFGEN_VERSION"))
            {
                oldReq.Add("WFGEN_VERSION", pageController.VersionMajor.ToString() + "." + pageController.VersionMinor.ToString() + "." + pageController.VersionBuild.ToString());
            }
            if (oldReq.Contains("CLIENT_PARAMS"))
            {
                oldReq.Remove("CLIENT_PARAMS");
            }
            oldReq.Add("CLIENT_PARAMS", pageController.GetHttpParameter("CLIENT_PARAMS", string.Empty));
            // EMBED_MODE, POPUP_MODE and IS_VIEW_SAVED are dropped so they are not stored with the
            // view.
            if (oldReq.Contains("EMBED_MODE"))
            {
                oldReq.Remove("EMBED_MODE");
            }
            if (oldReq.Contains("POPUP_MODE"))
            {
                oldReq.Remove("POPUP_MODE");
            }
            if (oldReq.Contains("IS_VIEW_SAVED"))
            {
                oldReq.Remove("IS_VIEW_SAVED");
            }

            // XmlSerializer is built for the runtime type of oldReq, KeyedList, and its output is
            // the request text stored with the view.
            var srlzr = new StringWriter();
            var xmls = new XmlSerializer(oldReq.GetType());
            xmls.Serialize(srlzr, oldReq);

            // The views manager here and the instances manager below connect with the page
            // controller's provider name and connection string.
            var avMgr = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // procId stays -1 when no process filter is present. int.TryParse sets procId to 0
            // when FILTER_PROCESSID is not a number, and that 0 also skips the lookup by name
            // below.
            int procId = -1;
            if (oldReq.Contains("FILTER_PROCESSID"))
            {
                int.TryParse(oldReq["FILTER_PROCESSID"].ToString(), out procId);
            }

            if (procId == -1 && oldReq.Contains("FILTER_PROCESS"))
            {
                // Administrators and process folder managers get the advanced lookup flag, and the
                // name is resolved with the scope All.
                bool isAdvanced = pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessFolderManager;
                var procMgr = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                procId = procMgr.GetProcessIdByProcessName(oldReq["FILTER_PROCESS"].ToString(), "All", isAdvanced);
            }

            //verification que l'utilisateur a le droit de sauver cette vue
            if (CheckForSecurityBeforeSave(pageController, viewName, pageController.CurrentUserIdentity.UserId, shared, procId, grid_state))
            {
                // Overwriting passes the current user id twice, as owner and as the last argument.
                // Creating a view returns its new id, which replaces the non-positive value, so
                // the response carries the id of the saved view.
                if (replacedView > 0)
                {
                    avMgr.SaveView(pageController.CurrentUserIdentity.UserId, replacedView, viewName, originalQuery, srlzr.ToString(), procId, portal, shared, shareParticipants, pageController.CurrentUserIdentity.UserId);
                }
                else
                {
                    replacedView = avMgr.SaveView(pageController.CurrentUserIdentity.UserId, viewName, originalQuery, srlzr.ToString(), procId, portal, shared, shareParticipants);
                }
            }

            // Response.End stops the request right after the id is written; on the .NET Framework
            // it does so by raising ThreadAbortException.
            pageController.Write(replacedView);
            pageController.Response.End();
        }

        /// <summary>
        /// The short form, used without a process or a grid state: processId -1 and a null
        /// gridState skip the custom columns check.
        /// </summary>
        public static bool CheckForSecurityBeforeSave(PageController pageController, string viewName, int viewUserId, bool viewIsShare)
        {
            return CheckForSecurityBeforeSave(pageController, viewName, viewUserId, viewIsShare, -1, null);
        }

        /// <summary>
        /// Either returns true or throws. The name goes through
        /// AdvancedViewManager.CheckForIllegalCharsAgainstXss, the view owner must be the acting
        /// user, a shared view must pass IsAllowToShareView, and a non-empty grid state may use
        /// custom columns only where they are allowed. Callers that use the result as a condition
        /// therefore run the guarded code whenever no exception occurred.
        /// </summary>
        public static bool CheckForSecurityBeforeSave(PageController pageController, string viewName, int viewUserId, bool viewIsShare, int processId, string gridState)
        {
            AdvancedViewManager.CheckForIllegalCharsAgainstXss(viewName);
            // In delegation mode the owner compared is the delegated user, and otherwise the
            // current user; any other viewUserId throws.
            int originalUserId = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;

            if (viewUserId != originalUserId)
                throw new Exception("Current user is not allow to modify this view.");

            if (viewIsShare && !IsAllowToShareView(pageController, processId))
                throw new Exception("User is not allow to share this view.");

            // Custom columns are allowed only when PortalReportEnableCustomColumns is Y and either
            // PortalReportAllowUserToCreateCustomColumns is Y or the user is an administrator,
            // process folder manager or process supervisor. A missing setting reads as null and
            // does not count as Y, so with the first setting absent no user may save custom
            // columns.
            var portalReportEnableCustomColumns = (ConfigurationManager.AppSettings["PortalReportEnableCustomColumns"] == "Y");
            var portalReportAllowUserToCreateCustomColumns = (ConfigurationManager.AppSettings["PortalReportAllowUserToCreateCustomColumns"] == "Y");
            var isAdvancedToken = (pageController.CurrentUserIdentity.IsAdministrator ||
                                   pageController.CurrentUserIdentity.IsProcessFolderManager ||
                                   pageController.CurrentUserIdentity.IsProcessSupervisor);
            var isAdvancedUser = portalReportAllowUserToCreateCustomColumns || isAdvancedToken;

            var isCustomColumnsAllowed = portalReportEnableCustomColumns && isAdvancedUser;

            if (!string.IsNullOrEmpty(gridState))
                IsCustomColumnsAllowedOrThrowException(gridState, isCustomColumnsAllowed);

            return true;
        }

        /// <summary>
        /// Sends posted content back as a file download, taking format, filename and content from
        /// the request. If any of the three is missing or empty, the method returns before the
        /// response is cleared. Any format outside the keys below makes the dictionary lookup throw
        /// KeyNotFoundException after the response has been cleared.
        /// </summary>
        public static void ExportGrid(PageController pageController)
        {
            // Maps each export format to a content type; csv, tsv, json and array are all sent as
            // text/plain.
            var contentTypes = new Dictionary<string, string>()
            {
                { "xls", "application/vnd.ms-excel" },
                { "xml", "application/xml" },
                { "html", "text/html" },
                { "csv", "text/plain" },
                { "tsv", "text/plain" },
                { "json", "text/plain" },
                { "array", "text/plain" }
            };

            string format = pageController.GetHttpParameter("format", null);
            string filename = pageController.GetHttpParameter("filename", null);
            string content = pageController.GetHttpParameter("content", null);

            if (string.IsNullOrEmpty(format) || string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(content))
                return;

            // The file name is the given name plus the format as its extension: report and csv
            // give report.csv.
            string fileName = filename + "." + format;
            pageController.Response.Clear();
            pageController.Response.ContentType = contentTypes[format];
            // AddHeader appends rather than replaces, so Cache-Control is sent twice with
            // different values, and Content-Type is set both through the property and as a header.
            pageController.Response.AddHeader("Pragma", "public");
            pageController.Response.AddHeader("Expires", "0");
            pageController.Response.AddHeader("Cache-Control", "must-revalidate, post-check=0, pre-check=0");
            pageController.Response.AddHeader("Cache-Control", "private");
            pageController.Response.AddHeader("Content-Type", contentTypes[format]);
            // QuoteHeaderValue escapes the name so a quote inside it cannot end the quoted
            // filename parameter.
            pageController.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + QuoteHeaderValue(fileName) + "\"");
            // The content is written back exactly as received.
            pageController.Write(content);
        }

        /// <summary>
        /// Prepares text for a quoted header parameter. Control characters, including CR and LF,
        /// are dropped, and double quotes and backslashes get a backslash in front, so a"b\c
        /// becomes a\"b\\c.
        /// </summary>
        private static string QuoteHeaderValue(string value)
        {
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsControl(c))
                    continue;
                if (c == '"' || c == '\\')
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }

        #region CREATE COLUMNS METHODS

        /// <summary>
        /// Column factory overloads: text columns use the type string, int columns int and date
        /// columns date. This two-argument text form passes a null tooltip.
        /// </summary>
        public static GridData.Header CreateTextColumnDictionary(string name, string title)
        {
            return CreateTextColumnDictionary(name, title, null);
        }

        public static GridData.Header CreateTextColumnDictionary(string name, string title, string tooltip)
        {
            return CreateColumnDictionary(name, "string", title, tooltip);
        }

        public static GridData.Header CreateIntColumnDictionary(string name, string title)
        {
            return CreateColumnDictionary(name, "int", title);
        }

        /// <summary>
        /// Date columns also carry the display format, such as the short date and time pattern
        /// built in PopulateHeaders.
        /// </summary>
        public static GridData.Header CreateDateColumnDictionary(string name, string format, string title)
        {
            var dico = CreateColumnDictionary(name, "date", title);
            dico.Format = format;
            return dico;
        }

        public static GridData.Header CreateColumnDictionary(string name, string type, string title)
        {
            return new GridData.Header(name, type, title);
        }

        public static GridData.Header CreateColumnDictionary(string name, string type, string title, string tooltip)
        {
            var dico = new GridData.Header(name, type, title);
            // The tooltip is set only when non-empty, so a header without one keeps whatever
            // default GridData.Header has.
            if (!string.IsNullOrEmpty(tooltip))
                dico.Tooltip = tooltip;

            return dico;
        }

        #endregion CREATE COLUMNS METHODS

        /// <summary>
        /// Builds the culture dictionary that PopulateHeaders extends. It holds one CustomCulture
        /// from CultureInfo.CurrentCulture with separators, day and month names, the translated
        /// grid, filter, chart and format labels from GetLabel, filter operator lists, and sample
        /// date formats. The same instance is stored under default and under the lowercased current
        /// culture name, so a change through one key shows under the other, and PopulateHeaders
        /// does not build a second entry for this culture.
        /// </summary>
        public static Dictionary<string, CustomCulture> CreateCultureListWithDefaultCulture(PageController pageController)
        {
            Dictionary<string, CustomCulture> _cultureDict = new Dictionary<string, CustomCulture>();
            // CultureInfo.CurrentCulture is the request thread's culture, so separators, names and
            // patterns follow whatever culture is set for this request.
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;


            var defaultCulture = new CustomCulture
            {
                Decimalseparator = cultureInfo.NumberFormat.NumberDecimalSeparator,
                Thousandsseparator = cultureInfo.NumberFormat.NumberGroupSeparator
            };
            defaultCulture.FillDayNames(cultureInfo.DateTimeFormat.DayNames);
            defaultCulture.FillAbbreviatedDayNames(cultureInfo.DateTimeFormat.AbbreviatedDayNames);
            defaultCulture.FillSortherDayNames(cultureInfo.DateTimeFormat.ShortestDayNames);
            defaultCulture.FillMonthNames(cultureInfo.DateTimeFormat.MonthNames);
            defaultCulture.FillAbbreviatedMonthNames(cultureInfo.DateTimeFormat.AbbreviatedMonthNames);
            // Each label property is filled from GetLabel by key, so a new label on this object
            // needs both a CustomCulture property and a line here.
            defaultCulture.Groupsheaderstring = pageController.GetLabel("ReportingGroupsheaderstring");
            defaultCulture.Sortascendingstring = pageController.GetLabel("ReportingSortascendingstring");
            defaultCulture.Sortdescendingstring = pageController.GetLabel("ReportingSortdescendingstring");
            defaultCulture.Sortremovestring = pageController.GetLabel("ReportingSortremovestring");
            defaultCulture.Groupbystring = pageController.GetLabel("ReportingGroupbystring");
            defaultCulture.Groupremovestring = pageController.GetLabel("ReportingGroupremovestring");
            defaultCulture.Filterclearstring = pageController.GetLabel("ReportingFilterclearstring");
            defaultCulture.Filterstring = pageController.GetLabel("ReportingFilterstring");
            defaultCulture.Filtershowrowstring = pageController.GetLabel("ReportingFiltershowrowstring");
            defaultCulture.Filterorconditionstring = pageController.GetLabel("ReportingFilterorconditionstring");
            defaultCulture.Filterandconditionstring = pageController.GetLabel("ReportingFilterandconditionstring");
            defaultCulture.Filterselectallstring = pageController.GetLabel("ReportingFilterselectallstring");
            defaultCulture.Filterchoosestring = pageController.GetLabel("ReportingFilterchoosestring");
            defaultCulture.Validationstring = pageController.GetLabel("ReportingValidationstring");
            defaultCulture.Emptydatastring = pageController.GetLabel("ReportingEmptydatastring");
            defaultCulture.Filterselectstring = pageController.GetLabel("ReportingFilterselectstring");
            defaultCulture.Loadtext = pageController.GetLabel("ReportingLoadtext");
            defaultCulture.Clearstring = pageController.GetLabel("ReportingClearstring");
            defaultCulture.Todaystring = pageController.GetLabel("ReportingTodaystring");
            defaultCulture.PinColumn = pageController.GetLabel("ReportingPinColumn");
            defaultCulture.UnpinColumn = pageController.GetLabel("ReportingUnpinColumn");
            defaultCulture.ShowAdvancedView = pageController.GetLabel("ReportingShowAdvancedView");
            defaultCulture.ShowStandardView = pageController.GetLabel("ReportingShowStandardView");
            defaultCulture.EditColumns = pageController.GetLabel("ReportingEditColumns");
            defaultCulture.HideColumn = pageController.GetLabel("ReportingHideColumn");
            defaultCulture.Year = pageController.GetLabel("ReportingYear");
            defaultCulture.Month = pageController.GetLabel("ReportingMonth");
            defaultCulture.GroupEmpty = pageController.GetLabel("ReportingGroupEmpty");
            defaultCulture.ThisFieldIsRequired = pageController.GetLabel("ReportingThisFieldIsRequired");
            defaultCulture.AddNewColumn = pageController.GetLabel("ReportingColumnWindowAddNewColumn");
            defaultCulture.NewColumn = pageController.GetLabel("ReportingColumnWindowNewColumn");
            defaultCulture.Title = pageController.GetLabel("ReportingColumnWindowTitle");
            defaultCulture.Identifier = pageController.GetLabel("ReportingColumnWindowIdentifier");
            defaultCulture.Compute = pageController.GetLabel("ReportingColumnWindowCompute");
            defaultCulture.ComputeTooltip = pageController.GetLabel("ReportingColumnWindowComputeTooltip");
            defaultCulture.ComputeExampleFunction = pageController.GetLabel("ReportingColumnWindowComputeExampleFunction");
            defaultCulture.Display = pageController.GetLabel("ReportingColumnWindowDisplay");
            defaultCulture.DisplayEnable = pageController.GetLabel("ReportingColumnWindowDisplayEnable");
            defaultCulture.DisplayDisable = pageController.GetLabel("ReportingColumnWindowDisplayDisable");
            defaultCulture.DisplayTooltip = pageController.GetLabel("ReportingColumnWindowDisplayTooltip");
            defaultCulture.DisplayExampleFunction = pageController.GetLabel("ReportingColumnWindowDisplayExampleFunction");
            defaultCulture.Save = pageController.GetLabel("ReportingColumnWindowSave");
            defaultCulture.SaveClose = pageController.GetLabel("ReportingColumnWindowSaveClose");
            defaultCulture.Cancel = pageController.GetLabel("ReportingColumnWindowCancel");
            defaultCulture.Delete = pageController.GetLabel("ReportingColumnWindowDelete");
            defaultCulture.ConfirmColumnDeletion = pageController.GetLabel("ReportingColumnWindowConfirmColumnDeletion");
            defaultCulture.ConfirmCancel = pageController.GetLabel("ReportingColumnConfirmCancel");
            defaultCulture.ConfirmQuit = pageController.GetLabel("ReportingConfirmQuit");
            defaultCulture.ConfirmRemoveGroups = pageController.GetLabel("ReportingRemoveGroupingBeforeSave");
            defaultCulture.NoReturnFunctionError = pageController.GetLabel("ReportingColumnWindowNoFunctionError");
            defaultCulture.BrowserReturnedThisError = pageController.GetLabel("ReportingColumnBrowserError");
            defaultCulture.IllegalFormatConversion = pageController.GetLabel("ReportingColumnFormatError");
            defaultCulture.ViewNameCantBeEmpty = pageController.GetLabel("ReportingViewNameCantBeEmpty");
            defaultCulture.CantFindColumnName = pageController.GetLabel("ReportingCantFindColumnName");
            defaultCulture.FormulaContainsErrors = pageController.GetLabel("ReportingFormulaContainsErrors");
            defaultCulture.ExportData = pageController.GetLabel("ReportingExportDownload");
            defaultCulture.Report = pageController.GetLabel("ReportingExportReport");
            defaultCulture.Format = pageController.GetLabel("ReportingExportingFormat");
            defaultCulture.WaitForExporting = pageController.GetLabel("ReportingExportPleaseWait");
            defaultCulture.CopyData = pageController.GetLabel("ReportingExportCopyData");
            defaultCulture.CopyText = pageController.GetLabel("ReportingExportCopyText");
            defaultCulture.Download = pageController.GetLabel("PortalPagesGetClientRequestDataSetDownload");
            defaultCulture.RequestNo = pageController.GetLabel("QuickViewRequestNo");
            defaultCulture.Average = pageController.GetLabel("ReportingFooterWindowAverage");
            defaultCulture.Count = pageController.GetLabel("ReportingFooterWindowCount");
            defaultCulture.DecimalTranslation = pageController.GetLabel("ReportingFooterWindowDecimal");
            defaultCulture.DeviationPopulation = pageController.GetLabel("ReportingFooterWindowDeviationPopulation");
            defaultCulture.DeviationSample = pageController.GetLabel("ReportingFooterWindowDeviationSample");
            defaultCulture.First = pageController.GetLabel("ReportingFooterWindowFirst");
            defaultCulture.Function = pageController.GetLabel("ReportingFooterWindowFunction");
            defaultCulture.Maximum = pageController.GetLabel("ReportingFooterWindowMaximum");
            defaultCulture.Minimum = pageController.GetLabel("ReportingFooterWindowMinimum");
            defaultCulture.None = pageController.GetLabel("ReportingFooterWindowNone");
            defaultCulture.Prefix = pageController.GetLabel("ReportingFooterWindowPrefix");
            defaultCulture.Product = pageController.GetLabel("ReportingFooterWindowProduct");
            defaultCulture.Second = pageController.GetLabel("ReportingFooterWindowSecond");
            defaultCulture.Suffix = pageController.GetLabel("ReportingFooterWindowSuffix");
            defaultCulture.GroupRenderer = pageController.GetLabel("ReportingFooterWindowGouping");
            defaultCulture.Sum = pageController.GetLabel("ReportingFooterWindowSum");
            defaultCulture.VariancePopulation = pageController.GetLabel("ReportingFooterWindowVariancePopulation");
            defaultCulture.VarianceSample = pageController.GetLabel("ReportingFooterWindowVarianceSample");
            defaultCulture.EditFooter = pageController.GetLabel("ReportingFooterEdit");
            defaultCulture.Ok = pageController.GetLabel("ReportingFooterWindowOk");
            defaultCulture.FooterLoading = pageController.GetLabel("ReportingFooterLoading");
            defaultCulture.SaveLoading = pageController.GetLabel("ReportingSaveLoading");
            defaultCulture.SaveDone = pageController.GetLabel("ReportingSaveDone");
            defaultCulture.SaveError = pageController.GetLabel("ReportingSaveError");
            defaultCulture.CreateNewView = pageController.GetLabel("ReportingSaveCreateNewView");
            defaultCulture.ViewName = pageController.GetLabel("ReportingSaveViewName");
            defaultCulture.SaveActualView = pageController.GetLabel("ReportingSaveSaveActualView");
            defaultCulture.ReplaceExistingView = pageController.GetLabel("ReportingSaveReplaceExistingView");
            defaultCulture.ViewLabel = pageController.GetLabel("ReportingSaveView");
            defaultCulture.SelectAView = pageController.GetLabel("ReportingSaveSelectAView");
            defaultCulture.ShowLinkOnPortal = pageController.GetLabel("ViewsFormPagesShowFormPortalText");
            defaultCulture.ShareThisViewWithParticipants = pageController.GetLabel("ReportingSaveShareThisView");
            defaultCulture.NameContainsIllegalChars = pageController.GetLabel("ReportingNameContainsIllegalChars");
            defaultCulture.InvalidRange = pageController.GetLabel("ReportingGroupInvalidRange");
            defaultCulture.ColumnIdContainsIllegalChars = pageController.GetLabel("ReportingColumnWindowIdContainsIllegalChars");
            defaultCulture.ColumnIdMustBeUnique = pageController.GetLabel("ReportingColumnWindowIdMustBeUnique");
            defaultCulture.EnterARange = pageController.GetLabel("ReportingGroupEnterARange");
            defaultCulture.LoadStateErrorColumnsDoesntMatch = pageController.GetLabel("ReportingLoadStateErrorColumnsDoesntMatch");
            // The g pattern is the culture's first short date plus short time pattern, the same
            // value PopulateHeaders stores for other cultures.
            defaultCulture.SimpleDateFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('g')[0];
            // Operators are appended in a fixed order for each list, and the lists are positional,
            // so reordering lines changes which label sits at which index. The Equal, NotEqual,
            // Null and NotNull labels are each shared by several lists.
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEmpty"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotEmpty"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorContains"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorContainsMatchCase"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorDoesNotContain"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorDoesNotContainMatchCase"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorStartsWith"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorStartsWithMatchCase"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEndsWith"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEndsWithMatchCase"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEqual"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEqualMatchCase"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNull"));
            defaultCulture.Filterstringcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotNull"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEqual"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotEqual"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorLessThan"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorLessThanOrEqual"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorGreaterThan"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorGreaterThanOrEqual"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNull"));
            defaultCulture.Filternumericcomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotNull"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEqual"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotEqual"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorLessThan"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorLessThanOrEqual"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorGreaterThan"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorGreaterThanOrEqual"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNull"));
            defaultCulture.Filterdatecomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotNull"));
            defaultCulture.Filterbooleancomparisonoperators.Add(pageController.GetLabel("ReportingOperatorEqual"));
            defaultCulture.Filterbooleancomparisonoperators.Add(pageController.GetLabel("ReportingOperatorNotEqual"));
            // Each sample format is the culture's first pattern for a standard specifier, paired
            // with an example rendered from DateTime.Now in server local time; for en-US, d gives
            // M/d/yyyy and t gives h:mm tt. The examples are computed on every call, so they
            // change over time.
            defaultCulture.ShortDateFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('d')[0];
            defaultCulture.ShortDateExample = DateTime.Now.ToString(defaultCulture.ShortDateFormat);
            defaultCulture.LongDateFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('D')[0];
            defaultCulture.LongDateExample = DateTime.Now.ToString(defaultCulture.LongDateFormat);
            defaultCulture.LongDateTimeFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('f')[0];
            defaultCulture.LongDateTimeExample = DateTime.Now.ToString(defaultCulture.LongDateTimeFormat);
            defaultCulture.ShortDateTimeFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('g')[0];
            defaultCulture.ShortDateTimeExample = DateTime.Now.ToString(defaultCulture.ShortDateTimeFormat);
            defaultCulture.ShortTimeFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('t')[0];
            defaultCulture.ShortTimeExample = DateTime.Now.ToString(defaultCulture.ShortTimeFormat);
            defaultCulture.LongTimeFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('T')[0];
            defaultCulture.LongTimeExample = DateTime.Now.ToString(defaultCulture.LongTimeFormat);
            defaultCulture.MonthDayFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('m')[0];
            defaultCulture.MonthDayExample = DateTime.Now.ToString(defaultCulture.MonthDayFormat);
            defaultCulture.YearMonthFormat = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('y')[0];
            defaultCulture.YearMonthExample = DateTime.Now.ToString(defaultCulture.YearMonthFormat);
            defaultCulture.FormatSelected = pageController.GetLabel("ReportingFormatMenuFormat");
            defaultCulture.DefaultFormat = pageController.GetLabel("ReportingFormatMenuDefault");
            defaultCulture.TextTitle = pageController.GetLabel("ReportingFormatMenuTextTitle");
            defaultCulture.TextFormat = pageController.GetLabel("ReportingFormatMenuTextFormat");
            defaultCulture.TextBold = pageController.GetLabel("ReportingFormatMenuTextBold");
            defaultCulture.TextItalic = pageController.GetLabel("ReportingFormatMenuTextItalic");
            defaultCulture.TextUnderline = pageController.GetLabel("ReportingFormatMenuTextUnderline");
            defaultCulture.NumbersFormatTitle = pageController.GetLabel("ReportingFormatMenuNumbersTitle");
            defaultCulture.Numbers1000D0 = pageController.GetLabel("ReportingFormatMenuNumbersD0Format");
            defaultCulture.Numbers1000D2 = pageController.GetLabel("ReportingFormatMenuNumbersD2Format");
            defaultCulture.NumbersCustom = pageController.GetLabel("ReportingFormatMenuNumbersCustomFormat");
            defaultCulture.NumbersNbDecimalsPlaceholder = pageController.GetLabel("ReportingFormatMenuNbDecimals");
            defaultCulture.CurrenciesFormatTitle = pageController.GetLabel("ReportingFormatMenuCurrenciesTitle");
            defaultCulture.CurrenciesDollarsUs = pageController.GetLabel("ReportingFormatMenuCurrencyDollarsUS");
            defaultCulture.CurrenciesDollarsCad = pageController.GetLabel("ReportingFormatMenuCurrencyDollarsCad");
            defaultCulture.CurrenciesEuros = pageController.GetLabel("ReportingFormatMenuCurrencyEuros");
            defaultCulture.CurrenciesPounds = pageController.GetLabel("ReportingFormatMenuCurrencyPounds");
            defaultCulture.CurrenciesCustom = pageController.GetLabel("ReportingFormatMenuCurrencyCustom");
            defaultCulture.CurrenciesOthers = pageController.GetLabel("ReportingFormatMenuCurrencyOthers");
            defaultCulture.DateFormatTitle = pageController.GetLabel("ReportingFormatMenuDateTitle");
            defaultCulture.DateOthers = pageController.GetLabel("ReportingFormatMenuDateOthers");
            defaultCulture.DateCustom = pageController.GetLabel("ReportingFormatMenuDateCustom");
            defaultCulture.DateFormatPlaceholder = pageController.GetLabel("ReportingFormatMenuDatePlaceholder");
            defaultCulture.OthersFormat = pageController.GetLabel("ReportingFormatMenuOthersTitle");
            defaultCulture.CustomFormat = pageController.GetLabel("ReportingFormatMenuCustom");
            defaultCulture.CustomFormatPrefix = pageController.GetLabel("ReportingFormatMenuCustomPrefix");
            defaultCulture.CustomFormatSuffix = pageController.GetLabel("ReportingFormatMenuCustomSuffix");
            defaultCulture.Formula = pageController.GetLabel("ReportingFormula");
            defaultCulture.Javascript = pageController.GetLabel("ReportingJavascriptTranslate");
            defaultCulture.DisplayThousandSeparators = pageController.GetLabel("ReportingFormatDisplayThousandSeparators");
            defaultCulture.Position = pageController.GetLabel("ReportingFormatPosition");
            defaultCulture.Before = pageController.GetLabel("ReportingFormatBefore");
            defaultCulture.After = pageController.GetLabel("ReportingFormatAfter");
            defaultCulture.CurrencySymbol = pageController.GetLabel("ReportingFormatCurrencySymbol");
            defaultCulture.ExpertMode = pageController.GetLabel("ReportingExpertMode");
            defaultCulture.EasyMode = pageController.GetLabel("ReportingEasyMode");
            defaultCulture.ExampleDateFormat = pageController.GetLabel("ReportingFormatExampleDate");
            defaultCulture.FieldContainsIllegalChars = pageController.GetLabel("ReportingFieldContainsIllegalChars");
            defaultCulture.InvalidNumber = pageController.GetLabel("ReportingInvalidNumber");
            defaultCulture.PourcentFormatTitle = pageController.GetLabel("ReportingFormatPourcentTitle");
            defaultCulture.PourcentD0 = pageController.GetLabel("ReportingFormatPourcentD0");
            defaultCulture.PourcentD1 = pageController.GetLabel("ReportingFormatPourcentD1");
            defaultCulture.PourcentD2 = pageController.GetLabel("ReportingFormatPourcentD2");
            defaultCulture.WebServiceQuickCompletionSoapError = pageController.GetLabel("WebServiceQuickCompletionSoapError");
            defaultCulture.ActionLaunch = pageController.GetLabel("ActionsListPagesShowListLaunchAction");
            defaultCulture.ActionInfo = pageController.GetLabel("ActionsListPagesShowListActionInfo");
            defaultCulture.QuickCompletionSubmitButton = pageController.GetLabel("QuickCompletionSubmitButton");
            defaultCulture.QuickCompletionResetButton = pageController.GetLabel("QuickCompletionResetButton");
            defaultCulture.QuickCompletionHoverButton = pageController.GetLabel("QuickCompletionHoverButton" );
            defaultCulture.QuickCompletionHoverButtonAltText = pageController.GetLabel("QuickCompletionHoverButtonAltText");
            defaultCulture.QuickCompletionHoverButtonCompleted = pageController.GetLabel("QuickCompletionHoverButtonCompleted");
            defaultCulture.QuickCompletionMultiSelectCheckbox = pageController.GetLabel("QuickCompletionMultiSelectCheckbox");
            defaultCulture.ChartsMenuLink = pageController.GetLabel("ReportingChartMenuLink");
            defaultCulture.ChartsColumn = pageController.GetLabel("ReportingChartColumn");
            defaultCulture.ChartsLine = pageController.GetLabel("ReportingChartLine");
            defaultCulture.ChartsPie = pageController.GetLabel("ReportingChartPie");
            defaultCulture.ChartsBar = pageController.GetLabel("ReportingChartBar");
            defaultCulture.ChartsType = pageController.GetLabel("ReportingChartType");
            defaultCulture.ChartsValue = pageController.GetLabel("ReportingChartValue");
            defaultCulture.ChartsCount = pageController.GetLabel("ReportingChartCount");
            defaultCulture.ChartsShowValues = pageController.GetLabel("ReportingChartShowValuesOnChart");
            defaultCulture.ChartsTitle = pageController.GetLabel("ReportingChartTitle");
            defaultCulture.ChartsSubtitle = pageController.GetLabel("ReportingChartSubtitle");
            defaultCulture.ChartsLabelXAxis = pageController.GetLabel("ReportingChartLabelXAxis");
            defaultCulture.ChartsLabelYAxis = pageController.GetLabel("ReportingChartLabelYAxis");
            defaultCulture.ChartsIntervalValue = pageController.GetLabel("ReportingChartIntervalValue");
            defaultCulture.ChartsMinValue = pageController.GetLabel("ReportingChartMinimumValue");
            defaultCulture.ChartsMaxValue = pageController.GetLabel("ReportingChartMaximumValue");
            defaultCulture.ChartsRotateX = pageController.GetLabel("ReportingChartRotationAngleXAxis");
            defaultCulture.ChartsRotateY = pageController.GetLabel("ReportingChartRotationAngleYAxis");
            defaultCulture.ChartsStartColor = pageController.GetLabel("ReportingChartStartColor");
            defaultCulture.ChartsShowPercent = pageController.GetLabel("ReportingChartShowPercentage");
            defaultCulture.ChartsNumDecimals = pageController.GetLabel("ReportingChartNumberOfDecimals");
            defaultCulture.ChartsClose = pageController.GetLabel("ReportingChartClose");
            defaultCulture.ChartsApply = pageController.GetLabel("ReportingChartApply");
            defaultCulture.ChartsShowLegend = pageController.GetLabel("ReportingChartShowLegend");
            defaultCulture.ChartsLoadingChart = pageController.GetLabel("ReportingChartLoadingChart");
            defaultCulture.ChartsStartColorBlue = pageController.GetLabel("ReportingChartStartColorBlue");
            defaultCulture.ChartsStartColorOrange = pageController.GetLabel("ReportingChartStartColorOrange");
            defaultCulture.ChartsStartColorGreen = pageController.GetLabel("ReportingChartStartColorGreen");
            defaultCulture.ChartsStartColorPurple = pageController.GetLabel("ReportingChartStartColorPurple");
            defaultCulture.ChartsStartColorRed = pageController.GetLabel("ReportingChartStartColorRed");
            defaultCulture.ChartsCustomSwitch = pageController.GetLabel("ReportingChartCustomChart");
            defaultCulture.ChartsStandardSwitch = pageController.GetLabel("ReportingChartStandardChart");
            defaultCulture.ChartsUnavailable = pageController.GetLabel("ReportingChartUnavailableMsg");
            defaultCulture.ChartsDrilldownCounterAction1 = pageController.GetLabel("PortalPagesListActionsFoundSimple_1");
            defaultCulture.ChartsDrilldownCounterActionN = pageController.GetLabel("PortalPagesListActionsFoundSimple_N");
            defaultCulture.ChartsDrilldownCounterRequest1 = pageController.GetLabel("PortalPagesListRequestsFoundSimple_1");
            defaultCulture.ChartsDrilldownCounterRequestN = pageController.GetLabel("PortalPagesListRequestsFoundSimple_N");
            defaultCulture.ChartsCustomIntroText = pageController.GetLabel("ReportingChartsCustomJavascriptIntro");
            defaultCulture.ChartsCustomJavascriptCodeHeaderText = pageController.GetLabel("ReportingChartsCustomJavascriptCodeHeader");
            defaultCulture.ChartsDataListLabel = pageController.GetLabel("ReportingChartsDataListLabel");
            defaultCulture.RefineSearchDialogTitle = pageController.GetLabel("PortalPagesListHeaderRefineSearch");
            // The images folder path and script path are carried on the same object as the labels.
            defaultCulture.ImagesFolderPath = pageController.ImagesFolderPath;
            defaultCulture.ScriptPath = pageController.ScriptPath;
            // Both keys refer to the same CustomCulture object.
            _cultureDict.Add("default", defaultCulture);
            _cultureDict.Add(cultureInfo.Name.ToLower(), defaultCulture);
            return _cultureDict;
        }
        #endregion
    }
}
