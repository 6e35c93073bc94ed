/*
 * Builds the macro table that fills notification templates and sends action-assignment
 * notifications by email and push. GetTemplateMacroValues loads the associated data definitions of
 * a process instance or of one action, together with their first stored values. It formats each
 * value by type for the recipient's culture and time zone and filters it by access rights,
 * visibility and emptiness. It returns a Hashtable of per-data macros, a RelevantData DataSet,
 * action macros and extra caller macros. SendActionAssignmentNotification checks the action's
 * state and flags, builds a base table of names and links, then adjusts, builds and sends mail and
 * push for each user to notify. Both methods throw ArgumentNullException when connectedUser is not
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Mail;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow.Engine
{
    public partial class NotificationsManager
    {
        /// <summary>
        /// Returns macro name to value pairs: "PROCESS_INST_RELDATA_DESCRIPTION.&lt;NAME&gt;" and
        /// "PROCESS_INST_RELDATA_VALUE.&lt;NAME&gt;" for each data definition,
        /// "PROCESS_INST_RELDATA" holding the RelevantData DataSet, then action macros when
        /// activityInstanceId &gt; 0, then preFilledList entries. dataList must not be null, since
        /// its Count is read; an empty list means no filtering by data name.
        /// </summary>
        public Hashtable GetTemplateMacroValues(int processInstanceId, int activityInstanceId, string downloadACopyLabel,
            Hashtable preFilledList, WorkflowUserIdentity recipient, bool isActivityInstanceData, bool isXmlContent,
            bool isSuperUserMode, bool isDateTimeUtcFormat, List<string> dataList)
        {
            // Every argument is recorded so the trace shows exactly which data and formatting mode
            // produced the macros.
            TraceMethod trace = GetTrace("GetTemplateMacroValues", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("downloadACopyLabel", downloadACopyLabel),
                new KeyValuePair<string, object>("preFilledList", preFilledList),
                new KeyValuePair<string, object>("recipient", recipient),
                new KeyValuePair<string, object>("isActivityInstanceData", isActivityInstanceData),
                new KeyValuePair<string, object>("isXmlContent", isXmlContent),
                new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode),
                new KeyValuePair<string, object>("isDateTimeUtcFormat", isDateTimeUtcFormat),
                new KeyValuePair<string, object>("dataList", dataList)
            });
            trace.TraceEnter();

            string query;
            string displayValue;
            CultureInfo recipientCulture;
            DataSet dataDataSet;
            Hashtable templateParametersList;
            Hashtable parameters;
            int recipientTimeZone;
            TimeZoneInformation recipientTimeZoneInfo;

            // Validate that a connected user has been defined for this class
            if (connectedUser == null)
            {
                // The exception is traced before it is thrown so the failure shows in the method's
                // trace log.
                var ane = new ArgumentNullException("connectedUser");
                trace.TraceThrow(ane);
                throw ane;
            }

            templateParametersList = new Hashtable();
            parameters = new Hashtable();
            // Culture resolution order: the recipient's language, else the portal's single
            // language when one is configured, else the engine's default notification language.
            // With recipient null and PortalUniqueLanguage empty, the default language is used.
            if (recipient != null) recipientCulture = new CultureInfo(GetUserLanguage(recipient));
            else if (!string.IsNullOrEmpty(settings.PortalUniqueLanguage)) recipientCulture = new CultureInfo(settings.PortalUniqueLanguage);
            else recipientCulture = new CultureInfo(settings.EngineNotificationDefaultLanguage);

            // The recipient's time zone id wins; without a recipient the engine work-hour zone is
            // used. An id of zero or less leaves recipientTimeZoneInfo null, and that null is
            // handed to the action macros.
            recipientTimeZone = recipient?.TimeZoneId ?? settings.EngineWorkHourTimeZone;
            recipientTimeZoneInfo = recipientTimeZone > 0 ? TimeZoneInformation.GetTimeZone(recipientTimeZone) : null;

            // Rows of this table make up the dynamic list of associated data. Every column is a
            // string, including file size, which is written as invariant-culture text further
            // down.
            dataDataSet = new DataSet();
            dataDataSet.Tables.Add("RelevantData");
            dataDataSet.Tables["RelevantData"].Columns.Add("DESCRIPTION", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("TEXT_VALUE", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_NAME", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_DESCRIPTION", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_TYPE", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_FILE_NAME", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_FILE_CONTENTTYPE", typeof(string));
            dataDataSet.Tables["RelevantData"].Columns.Add("DATA_FILE_SIZE", typeof(string));

            // Holds the data definitions, one row per data item. They come either from the request
            // (process instance) or from the current action, depending on isActivityInstanceData.
            DataSet processDataRelationshipsDataSet;
            // Associated data to the request
            if (!isActivityInstanceData)
            {
                // Request-level definitions, limited to the names in dataList when it has entries.
                processDataRelationshipsDataSet = GetRequestDataset(processInstanceId, dataList);
                if (dataList.Count > 0)
                {
                    // Only the first value of each dataset (NUM_VALUE = 1) is read. The extra join
                    // on WFRELDATA is needed here only so the NAME filter can be applied.
                    query = "SELECT DV.ID_DATASET, " +
                         "VALUE_TEXT,VALUE_NUMERIC,VALUE_DATETIME,NUM_VALUE,VALUE_FILE_SIZE,VALUE_FILE_NAME,VALUE_FILE_CONTENTTYPE " +
                         "FROM WFDATASET_VALUE DV,WFPROCESS_INST_RELDATA PIR, WFRELDATA R " +
                         "WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST AND DV.ID_DATASET = PIR.ID_DATASET AND DV.NUM_VALUE = 1 AND R.ID_RELDATA = PIR.ID_RELDATA";

                    // One placeholder per name is appended and the trailing comma removed. With
                    // two names the clause ends "AND R.NAME IN (@DATA_NAME0,@DATA_NAME1)". The
                    // loop at 100 must use the same index so the parameter names match.
                    query += "  AND R.NAME IN (";
                    for (int i = 0; i < dataList.Count; i++) query += "@DATA_NAME" + i + ",";
                    query = query.Remove(query.Length - 1);
                    query += ")";
                }
                else
                {
                    query = "SELECT DV.ID_DATASET, " +
                         "VALUE_TEXT,VALUE_NUMERIC,VALUE_DATETIME,NUM_VALUE,VALUE_FILE_SIZE,VALUE_FILE_NAME,VALUE_FILE_CONTENTTYPE " +
                         "FROM WFDATASET_VALUE DV,WFPROCESS_INST_RELDATA PIR " +
                         "WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST AND DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1";
                }

                // Parameters are rebuilt from empty so that only the placeholders of the chosen
                // query are bound.
                parameters.Clear();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                for (int i = 0; i < dataList.Count; i++) parameters.Add("@DATA_NAME" + i, dataList[i]);
            }
            // Associated data to the Action
            else
            {
                // Action-level definitions. The queries below also filter on the activity
                // instance, so values of other actions of the same process instance are not read.
                processDataRelationshipsDataSet = GetActionDataset(processInstanceId, activityInstanceId, dataList);
                if (dataList.Count > 0)
                {
                    query = "SELECT DV.ID_DATASET," +
                         "VALUE_TEXT,VALUE_NUMERIC,VALUE_DATETIME,NUM_VALUE,VALUE_FILE_SIZE,VALUE_FILE_NAME,VALUE_FILE_CONTENTTYPE " +
                         "FROM WFDATASET_VALUE DV,WFACTIVITY_INST_RELDATA AIR, WFRELDATA R " +
                         "WHERE AIR.ID_PROCESS_INST=@ID_PROCESS_INST AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND DV.ID_DATASET=AIR.ID_DATASET AND DV.NUM_VALUE=1 AND R.ID_RELDATA=AIR.ID_RELDATA";
                    // Same placeholder construction as the request branch:
                    // "@DATA_NAME0,...,@DATA_NAMEn", with the last comma removed.
                    query += "  AND R.NAME IN (";
                    for (int i = 0; i < dataList.Count; i++) query += "@DATA_NAME" + i + ",";
                    query = query.Remove(query.Length - 1);
                    query += ")";
                }
                else
                {
                    query = "SELECT DV.ID_DATASET," +
                          "VALUE_TEXT,VALUE_NUMERIC,VALUE_DATETIME,NUM_VALUE,VALUE_FILE_SIZE,VALUE_FILE_NAME,VALUE_FILE_CONTENTTYPE " +
                          "FROM WFDATASET_VALUE DV,WFACTIVITY_INST_RELDATA AIR " +
                          "WHERE AIR.ID_PROCESS_INST=@ID_PROCESS_INST AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND " +
                          "DV.ID_DATASET=AIR.ID_DATASET AND DV.NUM_VALUE=1";
                }

                // The action query needs both ids bound, plus one name parameter per dataList
                // entry.
                parameters.Clear();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                for (int i = 0; i < dataList.Count; i++) parameters.Add("@DATA_NAME" + i, dataList[i]);
            }

            // Sorting the view on ID_DATASET is what lets FindRows below look values up by dataset
            // id. FindRows searches on the view's sort key, so this order of steps is required.
            DataView sortedDataDataSet = myDataAccess.ExecuteQuery(query, parameters, "WFDATASET_VALUE").Tables["WFDATASET_VALUE"].DefaultView;
            sortedDataDataSet.Sort = "ID_DATASET";

            // Display associated data even if empty
            bool displayEmptyAssociatedData = settings.ApplicationShowAssociatedDataWithEmptyValue;

            // The scripting engine is created only for a real action. Its only use is under the
            // same activityInstanceId > 0 test further down, so the null case is never
            // dereferenced.
            ActionScriptingEngine actionScripting = (activityInstanceId > 0) ? new ActionScriptingEngine(settings, myDataAccess, connectedUser, processInstanceId, activityInstanceId, false) : null;

            // Each definition always adds two keys to templateParametersList with Hashtable.Add,
            // so two definitions sharing a NAME would make Add throw ArgumentException.
            foreach (DataRow associatedData in processDataRelationshipsDataSet.Tables["DATA"].Rows)
            {
                // Reset once per definition, not once per value row. The value macro therefore
                // gets the display value of the last matching row, or an empty string when no
                // value row exists.
                displayValue = string.Empty;

                bool canViewAssociatedData;
                bool displayAssociatedData;

                // Super-user mode skips both the access check and the VISIBLE flag.
                if (isSuperUserMode)
                {
                    canViewAssociatedData = true;
                    displayAssociatedData = true;
                }
                else
                {
                    // Verify if the user is authorized to access the PI associated data
                    canViewAssociatedData = (recipient == null || recipient.HasProcessDataAccess(DataAccess.GetInt32FieldValue(associatedData, "ID_PROCESS", -1), DataAccess.GetInt32FieldValue(associatedData, "ID_RELDATA", -1)));
                    displayAssociatedData = associatedData["VISIBLE"].Equals("Y") & canViewAssociatedData;
                }

                // A missing ID_DATASET is looked up as -1, which normally matches no value rows,
                // so the definition contributes only its two macros.
                foreach (DataRowView dataValue in sortedDataDataSet.FindRows(DataAccess.GetInt32FieldValue(associatedData, "ID_DATASET", -1)))
                {
                    // Format settings come from the definition. FORMAT_CULTURE falls back to the
                    // recipient culture both when the column is absent and, via the check below,
                    // when it is empty.
                    var formatString = DataAccess.GetStringFieldValue(associatedData, "FORMAT_STRING", string.Empty);
                    var formatCulture = DataAccess.GetStringFieldValue(associatedData, "FORMAT_CULTURE", recipientCulture.Name);
                    var formatPrecision = DataAccess.GetInt32FieldValue(associatedData, "FORMAT_PRECISION", 0);
                    // A time zone of 0 or less means none is set. It is replaced with the
                    // recipient's zone, but only for local DATETIME formatting.
                    var formatTimeZone = DataAccess.GetInt32FieldValue(associatedData, "FORMAT_TIMEZONE", 0);

                    if (string.IsNullOrEmpty(formatCulture))
                    {
                        formatCulture = recipientCulture.Name;
                    }

                    // Types other than the four handled leave displayValue unchanged, and they are
                    // not removed by the empty-value check either.
                    string valueType = DataAccess.GetStringFieldValue(associatedData, "ID_DATATYPE", string.Empty);
                    switch (valueType)
                    {
                        // TEXT
                        case "TEXT":
                            // Text is passed through GetProcessDataDisplayValue along with the
                            // engine's text-detection setting.
                            displayValue = GetProcessDataDisplayValue(DataAccess.GetStringFieldValue(dataValue, "VALUE_TEXT", string.Empty), settings.EngineNotificationTextDetection);
                            break;
                        // NUMERIC
                        case "NUMERIC":
                            // A null numeric gives an empty string. The -1 default is never
                            // formatted because the null case is handled first.
                            displayValue = (DataAccess.GetFieldValue(dataValue, "VALUE_NUMERIC") == null) ? string.Empty : GetProcessDataDisplayValue(DataAccess.GetDoubleFieldValue(dataValue, "VALUE_NUMERIC", -1), formatString, formatPrecision, formatCulture);
                            break;
                        // DATETIME
                        case "DATETIME":
                            // DateTime.MinValue serves as the marker for a missing date, which is
                            // shown as an empty string.
                            if (DataAccess.GetDateTimeFieldValue(dataValue, "VALUE_DATETIME", DateTime.MinValue) != DateTime.MinValue)
                            {
                                if (isDateTimeUtcFormat==false)
                                {
                                    if (formatTimeZone <= 0)
                                    {
                                        formatTimeZone = recipientTimeZone;
                                    }
                                    // Formatted in the definition's time zone, or in the
                                    // recipient's when the definition sets none.
                                    displayValue = GetProcessDataDisplayValue(DataAccess.GetDateTimeFieldValue(dataValue, "VALUE_DATETIME", DateTime.MinValue), formatString, formatCulture, formatTimeZone);
                                                                                    
                                }
                                else
                                {
                                    var dateTime = DataAccess.GetDateTimeFieldValue(dataValue, "VALUE_DATETIME", DateTime.MinValue);
                                    // The "u" pattern yields "yyyy-MM-dd HH:mm:ssZ" without
                                    // converting the value, and the space is swapped for "T",
                                    // giving "yyyy-MM-ddTHH:mm:ssZ".
                                    displayValue = dateTime.ToString("u").Replace(" ", "T");
                                }
                            }
                            else
                            {
                                displayValue = string.Empty;
                            }                                
                            break;
                        // FILE
                        case "FILE":
                            // Build download URL
                            string downloadURL = settings.PortalUrl + "?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=" + DataAccess.GetInt32FieldValue(associatedData, "ID_PROCESS", -1) +
                                                 "&ID_RELDATA=" + DataAccess.GetInt32FieldValue(associatedData, "ID_RELDATA", -1) +
                                                 "&ID_DATASET=" + DataAccess.GetInt32FieldValue(dataValue, "ID_DATASET", -1) +
                                                 "&NUM_VALUE=" + DataAccess.GetInt32FieldValue(dataValue, "NUM_VALUE", -1) +
                                                 "&NO_CHARSET=Y&NO_REDIRECTION=Y";

                            // Add current user in delegation mode to the download file request
                            if (recipient != null && recipient.IsDelegationMode)
                            {
                                // Downloads made in delegation mode carry the recipient's user id
                                // as the delegator.
                                downloadURL += "&ID_USER_DELEGATOR=" + recipient.UserId;
                            }

                            // Only a positive size produces a link. XML content receives the bare
                            // URL, and other content receives an anchor whose text is
                            // downloadACopyLabel.
                            if (DataAccess.GetDoubleFieldValue(dataValue, "VALUE_FILE_SIZE", 0) > 0)
                            {
                                displayValue = isXmlContent ? downloadURL : "<a href=\"" + downloadURL + "\">" + downloadACopyLabel + "</a>";
                            }
                            else
                            {
                                displayValue = string.Empty;
                            }
                            break;
                    }

                    // Verify if displaying associated data is disabled when value is emty
                    if (!displayEmptyAssociatedData)
                    {
                        // This checks the stored column, not displayValue. A FILE whose size is 0
                        // but not null is still listed, with an empty value. Clearing
                        // displayAssociatedData here also hides every later value row of the same
                        // definition, because the flag is not reset inside the loop.
                        switch (valueType)
                        {
                            case "TEXT":
                                if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dataValue, "VALUE_TEXT", string.Empty))) displayAssociatedData = false;
                                break;
                            case "NUMERIC":
                                if (DataAccess.GetFieldValue(dataValue, "VALUE_NUMERIC") == null) displayAssociatedData = false;
                                break;
                            case "DATETIME":
                                if (DataAccess.GetFieldValue(dataValue, "VALUE_DATETIME") == null) displayAssociatedData = false;
                                break;
                            case "FILE":
                                if (DataAccess.GetFieldValue(dataValue, "VALUE_FILE_SIZE") == null) displayAssociatedData = false;
                                break;
                        }
                    }

                    // If user not authorized to see the data, don't add it to the relevant data list
                    if (displayAssociatedData)
                    {
                        // One row is added per displayed value row, so a definition can add more
                        // than one row to the dynamic list.
                        DataRow dataRow = dataDataSet.Tables["RelevantData"].NewRow();
                        // In XML content the DESCRIPTION column carries the data NAME, and
                        // otherwise the human description. Both stay available in DATA_NAME and
                        // DATA_DESCRIPTION.
                        dataRow["DESCRIPTION"] = isXmlContent ? DataAccess.GetStringFieldValue(associatedData, "NAME", string.Empty) : DataAccess.GetStringFieldValue(associatedData, "DESCRIPTION", string.Empty);
                        dataRow["TEXT_VALUE"] = displayValue;
                        dataRow["DATA_NAME"] = DataAccess.GetStringFieldValue(associatedData, "NAME", string.Empty);
                        dataRow["DATA_DESCRIPTION"] = DataAccess.GetStringFieldValue(associatedData, "DESCRIPTION", string.Empty);
                        dataRow["DATA_TYPE"] = DataAccess.GetStringFieldValue(associatedData, "ID_DATATYPE", string.Empty);
                        // File columns are filled only for FILE data and stay DBNull for other
                        // types.
                        if (DataAccess.GetStringFieldValue(associatedData, "ID_DATATYPE", string.Empty) == "FILE")
                        {
                            dataRow["DATA_FILE_NAME"] = DataAccess.GetStringFieldValue(dataValue, "VALUE_FILE_NAME", string.Empty);
                            dataRow["DATA_FILE_CONTENTTYPE"] = DataAccess.GetStringFieldValue(dataValue, "VALUE_FILE_CONTENTTYPE", string.Empty);
                            // The size is written with the invariant culture, so 2048 becomes
                            // "2048" whatever the recipient culture.
                            dataRow["DATA_FILE_SIZE"] = DataAccess.GetDoubleFieldValue(dataValue, "VALUE_FILE_SIZE", 0).ToString(CultureInfo.InvariantCulture);
                        }

                        dataDataSet.Tables["RelevantData"].Rows.Add(dataRow);
                    }
                }

                // Template parameter for the process data
                templateParametersList.Add("PROCESS_INST_RELDATA_DESCRIPTION." + DataAccess.GetStringFieldValue(associatedData, "NAME", string.Empty), DataAccess.GetStringFieldValue(associatedData, "DESCRIPTION", string.Empty));
                // The description macro is always added, but the value is blanked when the
                // recipient cannot view the data, even if VISIBLE is "N".
                templateParametersList.Add("PROCESS_INST_RELDATA_VALUE." + DataAccess.GetStringFieldValue(associatedData, "NAME", string.Empty), canViewAssociatedData ? displayValue : string.Empty);
            }

            // Dynamic list of associated data
            templateParametersList.Add("PROCESS_INST_RELDATA", dataDataSet);

            // Add macros for the current action
            if (activityInstanceId > 0)
            {
                // Get macros for activity in progress
                Dictionary<string, string> macrosData = actionScripting.GetMacroDisplayValues(recipientCulture, recipientTimeZoneInfo);

                // Add collection of activity macros to nested properties
                foreach (string macroName in macrosData.Keys)
                {
                    // Formatted field name
                    string fieldName = macroName.Replace("WF_", string.Empty);

                    // Verify that macro doesn't already exists
                    if (!templateParametersList.ContainsKey(fieldName))
                    {
                        // Replace drops every "WF_" in the name, not only a prefix, so "WF_X"
                        // becomes "X". Keys already present win, so a data macro is never
                        // overwritten by an action macro.
                        templateParametersList.Add(fieldName, macrosData[macroName]);
                    }
                    else
                    {
                        // A clash is logged as an error, and processing goes on with the existing
                        // value kept.
                        trace.TraceError("Macro " + fieldName + " already exists");
                    }
                }
            }

            // Additional custom template macros 
            if (preFilledList == null || preFilledList.Count == 0)
            {
                // With no extra macros the table is complete at this point.
                trace.TraceReturnValue(templateParametersList);
                return templateParametersList;
            }

            foreach (string newparm in preFilledList.Keys)
            {
                // Extra keys get the same "WF_" removal as action macros, so both sources use the
                // same names.
                var fieldName = newparm.Replace("WF_", string.Empty);
                // Extras never override data or action macros. Unlike action macros, a clash here
                // is skipped without being traced.
                if (!templateParametersList.Contains(fieldName)) templateParametersList.Add(fieldName, preFilledList[newparm]);
            }

            trace.TraceReturnValue(templateParametersList);
            return templateParametersList;
        }

        /// <summary>
        /// Joins first and last name with one space. The user must not be null.
        /// </summary>
        private static string GetUserFullName(WorkflowUserIdentity user)
        {
            return user.Firstname + " " + user.Lastname;
        }

        /// <summary>
        /// Sends the "to do" notification for an open action to everyone GetUsersToNotify returns.
        /// When isOverdueNotification is set, it sends only if the action is past its limit date,
        /// and the self-notification checks are skipped.
        /// </summary>
        internal void SendActionAssignmentNotification(int processInstanceId, int activityInstanceId, bool isOverdueNotification = false)
        {
            TraceMethod trace = GetTrace("SendActionAssignmentNotification",
                new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("isOverdueNotification", isOverdueNotification),
                });
            trace.TraceEnter();

            // Validate that a connected user has been defined for this class
            if (connectedUser == null)
            {
                var ane = new ArgumentNullException("connectedUser");
                trace.TraceThrow(ane);
                throw ane;
            }

            // The global notification switch stops the method before any database read.
            if (!settings.EngineNotificationEnabled)
            {
                trace.TraceReturn("Notifications are disabled");
                return;
            }

            // Missing columns fall back to -1, an empty string or DateTime.MinValue, and the
            // checks below rely on those defaults.
            DataRow ActionData = GetActionWithNotificationInfo(processInstanceId, activityInstanceId);
            int assigneeId = DataAccess.GetInt32FieldValue(ActionData, "ID_USER_ASSIGNEE", -1);
            string description = DataAccess.GetStringFieldValue(ActionData, "DESCRIPTION", string.Empty);
            string activityName = DataAccess.GetStringFieldValue(ActionData, "NAME", string.Empty);
            int applicationId = DataAccess.GetInt32FieldValue(ActionData, "ID_APPLICATION", -1);
            string assignType = DataAccess.GetStringFieldValue(ActionData, "ID_ASSIGN_TYPE", string.Empty);
            DateTime dateLimit = DataAccess.GetDateTimeFieldValue(ActionData, "DATE_LIMIT", DateTime.MinValue);
            bool notifyTodo = DataAccess.GetStringFieldValue(ActionData, "NOTIFY_TODO", string.Empty) == "Y";
            int stakeHolderId = DataAccess.GetInt32FieldValue(ActionData, "ID_PARTICIPANT", -1);
            int processId = DataAccess.GetInt32FieldValue(ActionData, "ID_PROCESS", -1);
            string processDescription = DataAccess.GetStringFieldValue(ActionData, "PROCESS_DESCRIPTION", string.Empty);
            string processName = DataAccess.GetStringFieldValue(ActionData, "PROCESS_NAME", string.Empty);
            string actionState = DataAccess.GetStringFieldValue(ActionData, "ID_STATE", string.Empty);
            int requesterId = DataAccess.GetInt32FieldValue(ActionData, "ID_USER_ASSIGNED_BY", -1);
            int processInstanceUserId = DataAccess.GetInt32FieldValue(ActionData, "ID_USER_REQUESTER", -1);
            string messageThreadIndex = DataAccess.GetStringFieldValue(ActionData, "MSG_THREAD_INDEX", string.Empty);

            // The comparison is case-sensitive, so only the exact state "open" gets a
            // notification.
            if (!actionState.Equals("open"))
            {
                trace.TraceReturn("The action is closed");
                return;
            }
            if (!notifyTodo)
            {
                trace.TraceReturn("Action to do notification is disabled");
                return;
            }
            // A limit of DateTime.MinValue means no limit, so such an action is never overdue. The
            // limit is compared with UtcNow, so it is treated as a UTC time.
            bool isActionOverdue = dateLimit != DateTime.MinValue && DateTime.UtcNow > dateLimit;
            if (isOverdueNotification && !isActionOverdue)
            {
                trace.TraceReturn("The action is not overdue");
                return;
            }

            // The application host URL is preferred as the link base, with the portal URL as the
            // fallback.
            string processURL = !string.IsNullOrEmpty(settings.ApplicationHostUrl) ? settings.ApplicationHostUrl : settings.PortalUrl;
            string actionLaunchURL = processURL;

            // This is the process form link. The bookmark table derives the action form link from
            // it by replacing PROCESS_INSTANCE_FORM with ACTIVITY_INSTANCE_FORM and appending
            // ID_ACTIVITY_INST.
            processURL += string.Format("?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST={0}", processInstanceId);
            actionLaunchURL += string.Format("?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST={0}&ID_ACTIVITY_INST={1}", processInstanceId, activityInstanceId);
            // Actions backed by an application start that application. Otherwise the link runs the
            // action: a PULL action with assigneeId 42 gets
            // "DOACTION=ASSIGN-START&ID_USER_ASSIGNEE=42", other types get "DOACTION=START", and
            // both then redirect to the action form.
            actionLaunchURL += (applicationId > 0)
                ? "&REQUEST_QUERY=APPLICATION_START"
                : "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=" + ((assignType.Equals("PULL") ? $"ASSIGN-START&ID_USER_ASSIGNEE={assigneeId}" : "START")) + "&QUERY_REDIR=ACTIVITY_INSTANCE_FORM";

            // Fill template parameters
            Hashtable removeBookmark = new Hashtable
            {
                {"PROCESS_INST_ID", processInstanceId},
                {"PROCESS_INST_NAME", processName},
                {"PROCESS_INST_DESC", processDescription},
                {"PROCESS_INST_DISPNAME", settings.PortalDisplayCodeNames ? processName : processDescription},
                {"ACTIVITY_INST_NAME", activityName},
                {"ACTIVITY_INST_DESC", description},
                {"ACTIVITY_INST_DISPNAME", settings.PortalDisplayCodeNames ? activityName : description},
                {"LINK_PROCESS_INST_FORM", processURL},
                {"LINK_ACTIVITY_INST_FORM", $"{processURL.Replace("PROCESS_INSTANCE_FORM", "ACTIVITY_INSTANCE_FORM")}&ID_ACTIVITY_INST={activityInstanceId}"},
                {"LINK_ACTIVITY_INST_LAUNCH", actionLaunchURL}
            };

            // Counters used only for the summary in the final trace.
            int sentEmails = 0;
            int sentPushes = 0;

            // isDelegated below is true for every recipient other than the assignee. Their links
            // and messages then name the assignee as the delegator.
            foreach (int recipientUserId in GetUsersToNotify(assigneeId, processId, stakeHolderId, settings.EngineNotificationNotifyDelegator))
            {
                // Check if the notification has to be also sent to to the delegator
                bool isDelegated = assigneeId != recipientUserId;

                // Create the recipient identity
                WorkflowUserIdentity recipient = new WorkflowUserIdentity(recipientUserId, myDataAccess);

                // Check whether the recipient is potentially eligible to email notification: has a mail address?
                bool canReceiveEmail = !string.IsNullOrEmpty(recipient.Email) && !string.IsNullOrEmpty(recipient.Email.Trim());

                // Check whether the recipient is potentially eligible to push notification: has push activated?
                bool canReceivePush = recipient.PushTokensList.Count > 0;

                // There is no reason to continue if the recipient has no email and no push activated
                if (!canReceiveEmail && !canReceivePush)
                {
                    // A recipient with neither channel is skipped. An email made only of spaces
                    // counts as no email.
                    trace.TraceInformation($"The recipient ({recipient.Username}) has no email address, nor push notification token");
                    continue;
                }

                // Only regular assignment notices are suppressed. A recipient is skipped when the
                // recipient is not the assigner (or self-notification is allowed), the type does
                // not contain PUSH_MANUAL (or is SAME_AS), the assignee is the process requester,
                // and the type is not PULL. When the recipient is the assigner and self-notify is
                // off, the outer test fails and nothing is skipped here.
                if (!isOverdueNotification)
                {
                    // Check whether the assigner is not the recipient or self notification is allowed
                    if (requesterId != recipientUserId || settings.EngineNotificationAllowSelfNotify)
                    {
                        // Check whether the assignment is manual
                        if (assignType.IndexOf("PUSH_MANUAL", StringComparison.Ordinal) == -1 || assignType == "SAME_AS")
                        {
                            // Check whether the assignee is the process requester and the assignment type is not PULL
                            if (assigneeId == processInstanceUserId && assignType != "PULL")
                            {
                                trace.TraceInformation("The assignment method is automatic and the action initiator and the assignee are the same person");
                                continue;
                            }
                        }
                    }
                }

                // Get recipient culture initial value language
                string recipientCultureInitialLanguage = GetUserLanguage(recipient);

                // Each recipient works on a clone of the master table, so delegation suffixes
                // added for one recipient do not reach the next.
                if (canReceiveEmail)
                {
                    // Clone the master bookmarks object
                    Hashtable bookmarks = (Hashtable)removeBookmark.Clone();

                    // Add delegation mode to URLs
                    if (isDelegated)
                    {
                        // In delegation mode, assignee clicks in the real recipient action links
                        bookmarks["LINK_ACTIVITY_INST_FORM"] = bookmarks["LINK_ACTIVITY_INST_FORM"]?.ToString() + $"&ID_USER_DELEGATOR={assigneeId}";
                        // All three links get the same ID_USER_DELEGATOR suffix, so clicks act on
                        // the assignee's behalf.
                        bookmarks["LINK_ACTIVITY_INST_LAUNCH"] = bookmarks["LINK_ACTIVITY_INST_LAUNCH"]?.ToString() + $"&ID_USER_DELEGATOR={assigneeId}";
                        bookmarks["LINK_PROCESS_INST_FORM"] = bookmarks["LINK_PROCESS_INST_FORM"]?.ToString() + $"&ID_USER_DELEGATOR={assigneeId}";
                    }

                    // Set notification subject
                    string notificationSubject = string.Empty;
                    // Overdue mail gets a localized alert label and a space in front of the usual
                    // subject.
                    if (isOverdueNotification)
                    {
                        notificationSubject = GetLabel(recipientCultureInitialLanguage, "NotifyDelayAlert") + " " ;
                    }

                    // Add action notification release of the process to the subject
                    if (settings.PortalDisplayCodeNames)
                    {
                        // Code-names mode uses raw names in full. The other branch truncates
                        // descriptions with NotificationSubjectEllipse and adds the process and
                        // action instance ids.
                        notificationSubject += $"{processName} - {GetLabel(recipientCultureInitialLanguage, "NotifyNewActionToDo")} {activityName}";
                    }
                    else
                    {
                        notificationSubject += $"{StringsHelper.Ellipses(processDescription, NotificationSubjectEllipse)} #{processInstanceId} - {GetLabel(recipientCultureInitialLanguage, "NotifyNewActionToDo")} {activityInstanceId}-{StringsHelper.Ellipses(description, NotificationSubjectEllipse)}";
                    }

                    // Create the delegation identity based on the delegator and delegatee (the requestor and the recipient)
                    var delegationUser = isDelegated ? new WorkflowDelegatedUserIdentity(assigneeId, recipientUserId, myDataAccess) : null;

                    // Build the message
                    MailMessage message = BuildNotificationMessage(processInstanceId, activityInstanceId, "NOTIFY_ASSIGN_TEMPLATE", null, null, recipient, delegationUser, bookmarks, notificationSubject);

                    // Send mail notification
                    SendMailNotification(message, recipient, isDelegated ? assigneeId : (int?)null, messageThreadIndex, isOverdueNotification ? NotificationType.Overdue.ToString() : NotificationType.Assign.ToString());

                    // Counted once SendMailNotification returns, before the message is disposed.
                    sentEmails++;

                    // Attachments are disposed before the message, which releases any data
                    // BuildNotificationMessage attached.
                    DisposeMailMessageAttachments(message.Attachments);
                    message.Dispose();

                    trace.TraceInformation("Email notification sent to " + recipient.Email.Trim());
                }
                // Push is independent of email, so a recipient with both channels receives both.
                if (canReceivePush)
                {
                    // Push notification title
                    string title;
                    // The push title follows the same code-name choice as the mail subject, but
                    // descriptions are not truncated.
                    if (settings.PortalDisplayCodeNames)
                    {
                        title = $"{processName} - {activityName}";
                    }
                    else
                    {
                        title = $"{processDescription} #{processInstanceId} - {activityInstanceId}-{description}";
                    }

                    // Push notification target URL
                    int? processInstanceDelegatorUserId = isDelegated ? assigneeId : (int?)null;

                    // The deep link carries the assignee as delegator when delegated, matching the
                    // links in the email.
                    string actionDeepLink = GetPushNotificationUrl(processInstanceId, activityInstanceId, processInstanceDelegatorUserId);

                    // Send push notification to the recipient
                    PushNotification(recipient, GetLabel(recipientCultureInitialLanguage, "NotifyActionAssignmentPushNotificationTitle"), title, actionDeepLink, processInstanceDelegatorUserId);

                    // Counted once PushNotification returns.
                    sentPushes++;

                    trace.TraceInformation($"Push notification sent to {recipient.Username}");
                }
            }
            // The summary reports both counts, for example "2 email notification(s) and 1 push
            // notification(s) sent".
            trace.TraceReturn($"{sentEmails} email notification(s) and {sentPushes} push notification(s) sent");
        }
    }
}
