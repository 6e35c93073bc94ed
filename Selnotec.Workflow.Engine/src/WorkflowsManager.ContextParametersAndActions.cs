/*
 * Filters an action's context parameters before they are saved, copies values into parameter rows
 * from workflow data rows or from plain objects, finds action instances, lists the action
 * instances the engine must process on a schedule, and computes an action's date limit. Values are
 * copied by the parameter's dataType column: TEXT, NUMERIC, DATETIME and, for workflow data only,
 * FILE. Lookups by id, activity name or thread index all go through GetActions, which joins the
 * activity definition to its instance and appends parameterized filters. The scheduled queries
 * open a ReadUncommitted transaction only when none is active, and commit only the one they
 * opened. Each method starts a TraceMethod with its arguments and records its result or the
 * exceptions it raises itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.DateTimes;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Engine {
    public partial class WorkflowsManager {
        /// <summary>
        /// This method gets the filtered context parameters to update in database.
        /// </summary>
        /// <param name="filteredContext">The filtered action context parameters.</param>
        /// <param name="completionContext">The action completion context.</param>
        private LinkedList<string> GetContextParametersToUpdate(ContextParameters filteredContext, ContextParameters completionContext)
        {
        TraceMethod method = GetTrace("GetContextParametersToUpdate", new List<KeyValuePair<string, object>>
        {
          new KeyValuePair<string, object>(nameof(filteredContext), filteredContext),
          new KeyValuePair<string, object>(nameof(completionContext), completionContext)
        });
        method.TraceEnter();
        // The returned names come only from the completion context, so the filtering below never
        // changes what the caller is told to update.
        LinkedList<string> result;
        result = new LinkedList<string>();
        // These names are collected first because an Out parameter is kept in filteredContext only
        // when its name appears here.
        foreach (ContextParameter contextParameter in completionContext)
        {
        result.AddLast(contextParameter.Name);
        }
        try
        {
        // The loop walks a new collection rebuilt from filteredContext's XML, so the Remove calls
        // below act on filteredContext rather than on the collection being enumerated.
        foreach (ContextParameter parameter in new ContextParameters(filteredContext.GetXml()))
        {
              // A parameter is dropped when it is an Out parameter the completion context did not
              // supply, or when its name matches one of the form, question or setting patterns.
              // For example, "Q2_RESULT_OK" and "APPROVER_FIELDNAME" are removed, while an Out
              // "AMOUNT" that is also in the completion context is kept.
              if ((parameter.Direction == ContextParameter.Directions.Out && !result.Contains(parameter.Name)) ||
                  parameter.Name.Equals("FORM_DATA") ||
                  parameter.Name.StartsWith("FORM_FIELDS_") ||
                  parameter.Name.Equals("FORM_URL") ||
                  parameter.Name.Equals("FORM_ARCHIVE") ||
                  (parameter.Name.StartsWith("Q") && parameter.Name.Contains("_RESULT_")) ||
                  (parameter.Name.StartsWith("Q") && parameter.Name.Contains("_KEYWORDS_")) ||
                  parameter.Name.Contains("KEYWORDS_BRACKETS") ||
                  parameter.Name.Contains("QUICKAPPROVALMODE") ||
                  parameter.Name.Contains("COMMENT_REQUIRED_RESULTS") ||
                  parameter.Name.EndsWith("_FIELDNAME"))
              {
                  filteredContext.Remove(parameter.Name);
              }
            }
            // Update runs once, after every removal, and any exception from the loop or from
            // Update is reported as the InvalidOperationException below.
            filteredContext.Update();
        }
        catch (Exception ex)
        {
            method.TraceCatch(ex);
            // The original exception is only traced and is not attached as the inner exception, so
            // callers see only this message.
            InvalidOperationException ex2 = new InvalidOperationException("Unable to filter action context parameters.");
            method.TraceThrow(ex2);
            throw ex2;
        }
        method.TraceReturnValue(result);
        return result;
        }

        /// <summary>
        /// Copies the value of a workflow data row (ID_DATATYPE plus VALUE_* columns) into the
        /// typed column of a parameter row, choosing that column by the parameter's own dataType.
        /// actionScriptingEngine is used only when a TEXT value comes from TEXT data.
        /// </summary>
        private void SetContextParameterValue(DataRow parameter, DataRow mapToData, ActionScriptingEngine actionScriptingEngine)
        {
        TraceMethod method = GetTrace("SetContextParameterValue", new List<KeyValuePair<string, object>>
        {
          new KeyValuePair<string, object>(nameof(parameter), parameter),
          new KeyValuePair<string, object>(nameof(mapToData), mapToData)
        });
        method.TraceEnter();
        // This is a direct cast, so a parameter row whose dataType is DBNull throws an
        // InvalidCastException here instead of reaching the default case.
        string dataType = (string)parameter["dataType"];
        string mapToDataType = DataAccess.GetStringFieldValue(mapToData, "ID_DATATYPE");
        switch (dataType)
        {
        case "TEXT":
        {
            // When both sides are TEXT, the text is copied with its macros replaced.
            if (mapToDataType.Equals(dataType))
            {
                string textValue = DataAccess.GetStringFieldValue(mapToData, "VALUE_TEXT");
                // Null or empty text is stored as an empty string and skips macro replacement.
                if (string.IsNullOrEmpty(textValue))
                {
                    parameter["textValue"] = textValue ?? string.Empty;
                }
                else
                {
                    parameter["textValue"] = actionScriptingEngine.ReplaceMacros(textValue);
                }
            }
            else
            {
                // The source column name is built from the data type, so NUMERIC data is read from
                // VALUE_NUMERIC and DATETIME data from VALUE_DATETIME.
                object fieldValue = DataAccess.GetFieldValue(mapToData, "VALUE_" + mapToDataType);
                if (fieldValue == null)
                {
                    parameter["textValue"] = string.Empty;
                }
                else
                {
                    string valueText = Convert.ToString(fieldValue);
                    // Only NUMERIC and DATETIME sources are converted to text. Any other non-null
                    // source type, such as FILE, leaves textValue as it was.
                    switch (mapToDataType)
                    {
                    case "NUMERIC":
                        // Convert.ToString uses the current culture, so a decimal comma is turned
                        // into a dot. For example, "3,5" is stored as "3.5".
                        parameter["textValue"] = valueText.Replace(",", ".");
                        break;
                    case "DATETIME":
                        // The current-culture string is parsed back and written as year-month-day,
                        // a literal T, then hours, minutes and seconds, with no fraction or zone.
                        parameter["textValue"] = DateTime.Parse(valueText).ToString("yyyy-MM-ddTHH:mm:ss");
                        break;
                    }
                }
            }
            break;
        }
        case "NUMERIC":
            // A missing numeric value is stored as DBNull, which clears the column instead of
            // leaving an older value in it.
            parameter["numericValue"] = DataAccess.GetFieldValue(mapToData, "VALUE_NUMERIC") ?? DBNull.Value;
            break;
        case "DATETIME":
            // The null check comes first, so the DateTime.MinValue default of
            // GetDateTimeFieldValue is never written as a real date.
            parameter["dateTimeValue"] = ((DataAccess.GetFieldValue(mapToData, "VALUE_DATETIME") == null) ? DBNull.Value : ((object)DataAccess.GetDateTimeFieldValue(mapToData, "VALUE_DATETIME", DateTime.MinValue)));
            break;
        case "FILE":
        {
            // Without a file name nothing is copied, and every file column of the parameter keeps
            // its previous value.
            if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(mapToData, "VALUE_FILE_NAME")))
            {
                break;
            }
            parameter["fileName"] = DataAccess.GetStringFieldValue(mapToData, "VALUE_FILE_NAME");
            parameter["fileDescription"] = DataAccess.GetStringFieldValue(mapToData, "VALUE_FILE_DESCRIPTION");
            parameter["fileContentType"] = DataAccess.GetStringFieldValue(mapToData, "VALUE_FILE_CONTENTTYPE");
            // The size is stored as a double, or as DBNull when the source has none.
            parameter["fileSize"] = ((DataAccess.GetFieldValue(mapToData, "VALUE_FILE_SIZE") == null) ? DBNull.Value : ((object)DataAccess.GetDoubleFieldValue(mapToData, "VALUE_FILE_SIZE")));
            parameter["fileDateLastModified"] = ((DataAccess.GetFieldValue(mapToData, "VALUE_FILE_DATELASTMODIFIED") == null) ? DBNull.Value : ((object)DataAccess.GetDateTimeFieldValue(mapToData, "VALUE_FILE_DATELASTMODIFIED", DateTime.MinValue)));
            parameter["fileOriginalPath"] = DataAccess.GetStringFieldValue(mapToData, "VALUE_FILE_ORIGINALPATH");
            // The file path is resolved from the dataset id without creating its folder.
            parameter["filePath"] = WorkflowDataManager.GetWorkflowDataFilePath(DataAccess.GetInt32FieldValue(mapToData, "ID_DATASET"), createDirectory: false);
            break;
        }
        // Any other parameter type, meaning anything but TEXT, NUMERIC, DATETIME or FILE, stops
        // the copy with an exception.
        default:
        {
            InvalidOperationException ex = new InvalidOperationException("Invalid workflow data type.");
            method.TraceThrow(ex);
            throw ex;
        }
        }
        method.TraceReturn();
        }

        /// <summary>
        /// Writes a plain object into the parameter's typed column. A value that cannot be
        /// converted leaves the column unchanged, and the FILE type or an unknown type is ignored
        /// without an error.
        /// </summary>
        private void SetContextParameterValue(DataRow parameter, object value)
        {
        TraceMethod method = GetTrace("SetContextParameterValue", new List<KeyValuePair<string, object>>
        {
        new KeyValuePair<string, object>(nameof(parameter), parameter),
        new KeyValuePair<string, object>(nameof(value), value)
        });
        method.TraceEnter();
        switch ((string)parameter["dataType"])
        {
        case "DATETIME":
              // A DateTime is stored as it is, with no conversion through a string.
              if (value is DateTime)
              {
                  parameter["dateTimeValue"] = value;
                  break;
              }
              // Other values are turned into an invariant-culture string, and DateTime.TryParse
              // then reads that string with the current culture. Text that cannot be parsed, such
              // as "soon", leaves dateTimeValue untouched.
              if (DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out var dateTimeValue))
              {
                  parameter["dateTimeValue"] = dateTimeValue;
              }
              break;
        case "NUMERIC":
              // Parsing uses the invariant culture and allows exponents and thousands separators.
              // For example, "1,234.5" gives 1234.5 and the integer 12 gives 12.0, while a null
              // value becomes an empty string and fails to parse, leaving the column unchanged.
              if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var numericValue))
              {
                  parameter["numericValue"] = numericValue;
              }
            break;
        case "TEXT":
              // A DateTime in a text parameter uses the same format that the workflow-data
              // overload writes for DATETIME sources.
              if (value is DateTime)
              {
                  DateTime dateTime = (DateTime)value;
                  parameter["textValue"] = dateTime.ToString("yyyy-MM-ddTHH:mm:ss");
              }
              else
            {
                // The DataRow may reject the value when the column cannot hold it; in that case
                // the failure is traced and the text is set to empty.
                try
                {
                    parameter["textValue"] = value;
                }
                catch (Exception ex)
                {
                    method.TraceCatch(ex);
                    parameter["textValue"] = string.Empty;
                }
            }
            break;
        }
        method.TraceReturn();
        }

        /// <summary>Gets the action with identifiers.</summary>
        public DataRow GetAction(int processInstanceId, int activityInstanceId)
        {
            TraceMethod method = GetTrace("GetAction", new List<KeyValuePair<string, object>>
            {
              new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
              new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId)
            });
                  method.TraceEnter();
                  // The third FilterCriteria argument names the column through the PAI alias that
                  // GetActions gives to WFACTIVITY_INST.
                  FilterCriteriaCollection filters = new FilterCriteriaCollection();
                  filters.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST"));
                  filters.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "PAI.ID_ACTIVITY_INST"));
                  DataSet actions = GetActions(filters);
                  // The DataSet is disposed only on this failure path. On success the returned row
                  // still belongs to the undisposed DataSet.
                  if (actions.Tables[0].Rows.Count == 0)
                  {
                      actions.Dispose();
                      InvalidOperationException ex = new InvalidOperationException("The action does not exist.");
                      method.TraceThrow(ex);
                      throw ex;
                  }
                  DataRow dataRow = actions.Tables[0].Rows[0];
                  method.TraceReturnValue(dataRow);
                  return dataRow;
        }

        /// <summary>Gets the action with parameters.</summary>
        public DataRow GetAction(int processInstanceId, string activityName, string activityInstanceState = null)
        {
            TraceMethod method = GetTrace("GetAction", new List<KeyValuePair<string, object>>
            {
              new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
              new KeyValuePair<string, object>(nameof(activityName), activityName),
              new KeyValuePair<string, object>(nameof(activityInstanceState), activityInstanceState)
            });
                  method.TraceEnter();
                  FilterCriteriaCollection filters = new FilterCriteriaCollection();
                  filters.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST"));
                  filters.Add(new FilterCriteria("ACTIVITY_NAME", activityName, "PA.NAME"));
                  // A null state adds no filter, so instances in any state are matched.
                  if (activityInstanceState != null)
                  {
                    filters.Add(new FilterCriteria("ID_STATE", activityInstanceState, "PAI.ID_STATE"));
                  }
                  DataSet actions = GetActions(filters);
                  if (actions.Tables[0].Rows.Count == 0)
                  {
                      actions.Dispose();
                      InvalidOperationException ex = new InvalidOperationException("The action does not exist.");
                      method.TraceThrow(ex);
                      throw ex;
                  }
                  // Several matches, for example the same activity instantiated more than once,
                  // are rejected rather than guessed between.
                  if (actions.Tables[0].Rows.Count > 1)
                  {
                      InvalidOperationException ex2 = new InvalidOperationException("There are more than one action sharing the same activity name. Use the action identifier or number instead.");
                      actions.Dispose();
                      method.TraceThrow(ex2);
                      throw ex2;
                  }
                  DataRow dataRow = actions.Tables[0].Rows[0];
                  method.TraceReturnValue(dataRow);
                  return dataRow;
        }

        /// <summary>Gets the action with synchronization thread index.</summary>
        private DataRow GetAction(string threadIndex)
        {
            TraceMethod method = GetTrace("GetAction", new List<KeyValuePair<string, object>>
            {
              new KeyValuePair<string, object>(nameof(threadIndex), threadIndex)
            });
                  method.TraceEnter();
                  FilterCriteriaCollection filters = new FilterCriteriaCollection();
                  filters.Add(new FilterCriteria("MSG_THREAD_INDEX", threadIndex, "PAI.MSG_THREAD_INDEX"));
                  DataSet actions = GetActions(filters);
                  if (actions.Tables[0].Rows.Count == 0)
                  {
                      actions.Dispose();
                      InvalidOperationException ex = new InvalidOperationException("The action does not exist.");
                      method.TraceThrow(ex);
                      throw ex;
                  }
                  DataRow dataRow = actions.Tables[0].Rows[0];
                  method.TraceReturnValue(dataRow);
                  return dataRow;
        }

        /// <summary>
        /// Builds the shared action query: definition columns from WFACTIVITY (alias PA) joined to
        /// every instance column of WFACTIVITY_INST (alias PAI) on process and activity ids. The
        /// result table is named WFACTIVITY_INST, and callers read it as Tables[0].
        /// </summary>
        private DataSet GetActions(FilterCriteriaCollection filterCriteria)
        {
            TraceMethod method = GetTrace("GetActions", new List<KeyValuePair<string, object>>
            {
              new KeyValuePair<string, object>(nameof(filterCriteria), filterCriteria)
            });
                  method.TraceEnter();
                  Hashtable parameters = new Hashtable();
                  string mySelectQuery = 
                      "SELECT PA.ID_PROCESS_ASSIGN, PA.ID_RELDATA_ASSIGN, PA.ID_PARTICIPANT, PA.ID_ACTIVITY_TYPE, " +
                      "PA.ID_APPLICATION, PA.ID_ASSIGN_TYPE, PA.ID_ACTIVITY_ASSIGN_AS, PA.ID_EXEC_TYPE, " +
                      "PA.SKIP_FIRST_DELAY, PA.DIRECT_LOOP_HISTORY, PA.SPLIT, PA.ID_ACTIVITY_BLOCK, PAI.* " +
                      "FROM WFACTIVITY PA, WFACTIVITY_INST PAI WHERE " +
                      "PA.ID_PROCESS=PAI.ID_PROCESS AND PA.ID_ACTIVITY=PAI.ID_ACTIVITY";
                  // BuildFilterCriterias appends the conditions joined with AND and fills the same
                  // parameters table that is then passed to ExecuteQuery.
                  mySelectQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "AND");
                  DataSet dataSet = myDataAccess.ExecuteQuery(mySelectQuery, parameters, "WFACTIVITY_INST");
                  method.TraceReturnValue(dataSet);
                  return dataSet;
        }

        /// <summary>
        /// Lists open instances past their date limit that are not routes and not automatic system
        /// actions, and that have no reassign delay date yet. The overdue duration, its unit and
        /// the work-hour flag come along with each row.
        /// </summary>
        private DataSet GetActionsWithOverdueAssignment()
        {
                TraceMethod method = GetTrace("GetActionsWithOverdueAssignment", null);
                method.TraceEnter();
                // A transaction is started, and later committed, only when no transaction is
                // active, so an enclosing transaction is left to whoever opened it.
                bool startTransaction = !myDataAccess.IsActiveTransaction;
                if (startTransaction)
                {
                    myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
                string mySelectQuery = "SELECT WAI.*,WA.OVERDUE_DURATION,WA.OVERDUE_DURATION_UNIT,WA.DURATION_WORKHOUR " +
                    " FROM WFACTIVITY WA,WFACTIVITY_INST WAI " +
                    " WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                    " AND WA.ID_PROCESS=WAI.ID_PROCESS " +
                    " AND WA.ID_ACTIVITY_TYPE<>'ROUTE' " +
                    " AND WA.ID_ASSIGN_TYPE<>'PUSH_AUTO_SYSTEM' " +
                    " AND WAI.ID_STATE='open' " +
                    " AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT " +
                    " AND WAI.DATE_LIMIT IS NOT NULL " +
                    " AND WAI.DATE_REASSIGN_DELAY IS NULL";
                Hashtable hashtable = new Hashtable();
                // DATE_LIMIT is compared with the current UTC time.
                hashtable["@ACTIVITY_DATE_LIMIT"] = DateTime.UtcNow;
                DataSet dataSet = myDataAccess.ExecuteQuery(mySelectQuery, hashtable, "WFACTIVITY_INST");
                if (startTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
                method.TraceReturnValue(dataSet);
                return dataSet;
        }

        /// <summary>
        /// Uses the same overdue filter as GetActionsWithOverdueAssignment, without the reassign
        /// check, and keeps only activities that have at least one outgoing transition of type
        /// DEFAULTEXCEPTION, or of type EXCEPTION with a TIMEOUT exception type. Only the two
        /// instance ids are returned.
        /// </summary>
        private DataSet GetOverdueActionsWithException()
        {
                TraceMethod method = GetTrace("GetOverdueActionsWithException", null);
                method.TraceEnter();
                bool startTransaction = !myDataAccess.IsActiveTransaction;
                if (startTransaction)
                {
                    myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
                string mySelectQuery = "SELECT WAI.ID_PROCESS_INST,WAI.ID_ACTIVITY_INST " +
                    " FROM WFACTIVITY WA,WFACTIVITY_INST WAI " +
                    " WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                    " AND WA.ID_PROCESS=WAI.ID_PROCESS " +
                    " AND WA.ID_ACTIVITY_TYPE<>'ROUTE' " +
                    " AND WA.ID_ASSIGN_TYPE<>'PUSH_AUTO_SYSTEM' " +
                    " AND WAI.ID_STATE='open' " +
                    " AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT " +
                    " AND WAI.DATE_LIMIT IS NOT NULL " +
                    " AND ( " +
                    " SELECT COUNT(ID_TRANSITION) " +
                    "  FROM WFPROCESS_TRANSITION " +
                    "  WHERE ID_PROCESS=WA.ID_PROCESS " +
                    "    AND ID_ACTIVITY_FROM=WA.ID_ACTIVITY " +
                    "    AND (ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (ID_CONDITION_TYPE='EXCEPTION' AND ID_EXCEPTION_TYPE='TIMEOUT'))" +
                    ")>0";
                Hashtable hashtable = new Hashtable();
                hashtable["@ACTIVITY_DATE_LIMIT"] = DateTime.UtcNow;
                DataSet dataSet = myDataAccess.ExecuteQuery(mySelectQuery, hashtable, "WFOVERDUEACT");
                if (startTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
                method.TraceReturnValue(dataSet);
                return dataSet;
        }

        /// <summary>
        /// Lists automatic system application instances that are still open, not started and past
        /// their date limit, with the earliest limit first.
        /// </summary>
        private DataSet GetScheduledSystemActionsToRun()
        {
                TraceMethod method = GetTrace("GetScheduledSystemActionsToRun", null);
                method.TraceEnter();
                bool startTransaction = !myDataAccess.IsActiveTransaction;
                if (startTransaction)
                {
                    myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
                string mySelectQuery = "SELECT WAI.ID_PROCESS_INST,WAI.ID_ACTIVITY_INST " +
                    " FROM WFACTIVITY WA,WFACTIVITY_INST WAI " +
                    " WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                    " AND WA.ID_PROCESS=WAI.ID_PROCESS " +
                    " AND WA.ID_ACTIVITY_TYPE='APPLICATION' " +
                    " AND WA.ID_ASSIGN_TYPE='PUSH_AUTO_SYSTEM' " +
                    " AND WAI.ID_STATE='open' " +
                    " AND WAI.ID_SUBSTATE='not_running.not_started' " +
                    " AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT " +
                    " AND WAI.DATE_LIMIT IS NOT NULL " +
                    "ORDER BY WAI.DATE_LIMIT";
                Hashtable hashtable = new Hashtable();
                hashtable["@ACTIVITY_DATE_LIMIT"] = DateTime.UtcNow;
                DataSet dataSet = myDataAccess.ExecuteQuery(mySelectQuery, hashtable, "WFSCHEDULEDSYSACT");
                if (startTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
                method.TraceReturnValue(dataSet);
                return dataSet;
        }

        /// <summary>
        /// Lists running automatic system applications of the listed application types that started
        /// before now minus the configured timeout, and whose activity has a default or ERROR
        /// exception transition. With a timeout of 300, only instances started more than five
        /// minutes ago qualify.
        /// </summary>
        private DataSet GetSystemActionsInTimeoutWithException(List<int> requestsToExclude = null)
        {
                TraceMethod method = GetTrace("GetSystemActionsInTimeoutWithException", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(nameof(requestsToExclude), requestsToExclude)
                });
                method.TraceEnter();
                bool transaction = !myDataAccess.IsActiveTransaction;
                if (transaction)
                {
                    myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }

                // The exclusion list is written into the SQL as comma-joined integers. For
                // example, [4, 9] adds "NOT IN (4,9)", and a null or empty list adds nothing.
                string dbSelect = "SELECT WAI.ID_PROCESS_INST,WAI.ID_ACTIVITY_INST " +
                    " FROM WFACTIVITY WA, WFACTIVITY_INST WAI, WFAPPLICATION APP " +
                    " WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                    " AND WA.ID_PROCESS=WAI.ID_PROCESS " +
                    " AND WA.ID_APPLICATION=APP.ID_APPLICATION " +
                    " AND WA.ID_ACTIVITY_TYPE='APPLICATION' " +
                    " AND WA.ID_ASSIGN_TYPE='PUSH_AUTO_SYSTEM' " +
                    " AND APP.ID_APP_TYPE IN ('WEBPROC','WEBSERVICE','WCFSERVICE','ASSEMBLY') " +
                    " AND WAI.ID_STATE='open' " +
                    " AND WAI.ID_SUBSTATE='running' " +
                    " AND WAI.DATE_START IS NOT NULL " +
                    " AND WAI.DATE_START < @DATE_TIMEOUT" +
                    (requestsToExclude != null && requestsToExclude.Count > 0 ? " AND WAI.ID_PROCESS_INST NOT IN (" + string.Join(",", requestsToExclude) + ")" : string.Empty) +
                    " AND ( " +
                    " SELECT COUNT(ID_TRANSITION) " +
                    "  FROM WFPROCESS_TRANSITION " +
                    "  WHERE ID_PROCESS=WA.ID_PROCESS " +
                    "    AND ID_ACTIVITY_FROM=WA.ID_ACTIVITY " +
                    "    AND (ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (ID_CONDITION_TYPE='EXCEPTION' AND ID_EXCEPTION_TYPE='ERROR'))) > 0" +
                    " ORDER BY WAI.DATE_START";
                Hashtable parameters = new Hashtable();
                // The timeout setting is negated so that the cutoff lies that many seconds before
                // the current UTC time.
                parameters.Add("@DATE_TIMEOUT", DateTime.UtcNow.AddSeconds(Settings.EngineServiceSystemActivitiesTimeOut * -1));
                DataSet dataSet = myDataAccess.ExecuteQuery(dbSelect, parameters, "WFTIMEOUTSYSACT");
                if (transaction)
                {
                    myDataAccess.CommitTransaction();
                }
                method.TraceReturnValue(dataSet);
                return dataSet;
        }

        /// <summary>
        /// Lists open ROUTE activity instances past their date limit, oldest limit first, with the
        /// requesting user, and skips the excluded process instances in the same way as
        /// GetSystemActionsInTimeoutWithException.
        /// </summary>
        private DataSet GetOverdueSynchronizationActions(List<int> requestsToExclude = null)
        {
                TraceMethod method = GetTrace("GetOverdueSynchronizationActions", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(nameof(requestsToExclude), requestsToExclude)
                });
                method.TraceEnter();
                bool transactionActive = !myDataAccess.IsActiveTransaction;
                if (transactionActive)
                {
                    myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }

                string dbSelect = "SELECT WAI.ID_PROCESS_INST,WAI.ID_ACTIVITY_INST, WAI.ID_USER_REQUESTER " +
                    " FROM WFACTIVITY WA,WFACTIVITY_INST WAI " +
                    " WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                    " AND WA.ID_PROCESS=WAI.ID_PROCESS " +
                    " AND WA.ID_ACTIVITY_TYPE='ROUTE' " +
                    " AND WAI.ID_STATE='open' " +
                    " AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT " +
                    " AND WAI.DATE_LIMIT IS NOT NULL" +
                    (requestsToExclude != null && requestsToExclude.Count > 0 ? " AND WAI.ID_PROCESS_INST NOT IN (" + string.Join(",", requestsToExclude) + ")" : string.Empty) +
                    " ORDER BY WAI.DATE_LIMIT";
                Hashtable parameters = new Hashtable();
                parameters.Add("@ACTIVITY_DATE_LIMIT", DateTime.UtcNow);
                DataSet dataSet = myDataAccess.ExecuteQuery(dbSelect, parameters, "WFOVERDUEACT");
                if (transactionActive)
                {
                    myDataAccess.CommitTransaction();
                }
                method.TraceReturnValue(dataSet);
                return dataSet;
        }

        /// <summary>
        /// Computes a new date limit starting from the current UTC time. A fixed LIMIT on the
        /// activity wins over a limit taken from relevant data, and null means no limit.
        /// </summary>
        private DateTime? GetActionDateLimit(int processInstanceId, int activityInstanceId)
        {
              TraceMethod method = GetTrace("GetActionDateLimit", new List<KeyValuePair<string, object>>
              {
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId)
              });
              method.TraceEnter();
              string mySelectQuery = "SELECT WFACTIVITY.ID_DURATION_UNIT, WFACTIVITY.LIMIT, " +
                  "WFACTIVITY.ID_RELDATA_LIMIT, WFACTIVITY.DURATION_WORKHOUR " +
                  " FROM WFACTIVITY, WFACTIVITY_INST " +
                  " WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                  "   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
                  "   AND WFACTIVITY_INST.ID_PROCESS_INST=@ID_PROCESS_INST " +
                  "   AND WFACTIVITY_INST.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
              Hashtable hashtable = new Hashtable();
              hashtable["@ID_PROCESS_INST"] = processInstanceId;
              hashtable["@ID_ACTIVITY_INST"] = activityInstanceId;
              DataSet dataSet = myDataAccess.ExecuteQuery(mySelectQuery, hashtable, "WFACTIVITY");
              // Rows[0] assumes the instance exists. If it does not, this throws an
              // IndexOutOfRangeException.
              DataRow dataRow = dataSet.Tables["WFACTIVITY"].Rows[0];
              string durationUnit = DataAccess.GetStringFieldValue(dataRow, "ID_DURATION_UNIT", string.Empty);
              // -1 marks a missing LIMIT or ID_RELDATA_LIMIT, and the branches below test for that
              // value.
              int limit = DataAccess.GetInt32FieldValue(dataRow, "LIMIT", -1);
              int limitDataId = DataAccess.GetInt32FieldValue(dataRow, "ID_RELDATA_LIMIT", -1);
              bool workHours = DataAccess.GetStringFieldValue(dataRow, "DURATION_WORKHOUR", string.Empty) == "Y";
              DateTime? result;
              if (limit != -1)
              {
                  // LIMIT units of durationUnit are added either on the plain calendar or, when
                  // DURATION_WORKHOUR is "Y", across the configured working hours, time zone and
                  // days off.
                  result = (workHours ? DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone, durationUnit, limit, DateTime.UtcNow, Settings.EngineWorkHourStart, Settings.EngineWorkHourEnd, Settings.ApplicationGlobalResourcesPath, Settings.EngineSpecialDaysOff.Split(','), Settings.EngineCountryDaysOff, Settings.EngineWeekDaysOff.Split(',')) : DateTimesHelper.DateAdd(durationUnit, limit, DateTime.UtcNow));
              }
              else if (limitDataId != -1)
              {
                  // Reads the first value (NUM_VALUE=1) of the relevant data item that this
                  // process instance binds to ID_RELDATA_LIMIT.
                  mySelectQuery = "SELECT WFD.ID_DATATYPE,WFV.VALUE_NUMERIC,WFV.VALUE_DATETIME " +
                      "FROM WFPROCESS_INST_RELDATA WFR, WFDATASET WFD, WFDATASET_VALUE WFV " +
                      "WHERE WFR.ID_PROCESS_INST=@ID_PROCESS_INST AND WFR.ID_RELDATA=@ID_RELDATA " +
                      "AND WFR.ID_DATASET=WFD.ID_DATASET AND WFD.ID_DATASET=WFV.ID_DATASET AND WFV.NUM_VALUE=1";
                  // The parameter table is cleared and reused, so only the two parameters of this
                  // query are sent.
                  hashtable.Clear();
                  hashtable["@ID_PROCESS_INST"] = processInstanceId;
                  hashtable["@ID_RELDATA"] = limitDataId;
                  dataSet = myDataAccess.ExecuteQuery(mySelectQuery, hashtable, "LIMIT");
                  if (dataSet.Tables["LIMIT"].Rows.Count > 0)
                  {
                      DataRow limitRow = dataSet.Tables["LIMIT"].Rows[0];
                      switch (DataAccess.GetStringFieldValue(limitRow, "ID_DATATYPE"))
                      {
                      // A DATETIME value is used directly as the limit, and a null value gives no
                      // limit.
                      case "DATETIME":
                          if (DataAccess.GetNullableDateTimeFieldValue(limitRow, "VALUE_DATETIME").HasValue)
                          {
                              result = DataAccess.GetDateTimeFieldValue(limitRow, "VALUE_DATETIME", DateTime.MinValue);
                          }
                          else
                          {
                              result = null;
                          }
                          break;
                      case "NUMERIC":
                          // A numeric value is a duration and needs both a value and a duration
                          // unit. Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5
                          // becomes 4.
                          if (!DataAccess.GetNullableDoubleFieldValue(limitRow, "VALUE_NUMERIC").HasValue || string.IsNullOrEmpty(durationUnit))
                          {
                              result = null;
                          }
                          else
                          {
                              result = (workHours ? ((DateTime?)DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone, durationUnit, Convert.ToInt32(DataAccess.GetDoubleFieldValue(limitRow, "VALUE_NUMERIC", -1.0)), DateTime.UtcNow, Settings.EngineWorkHourStart, Settings.EngineWorkHourEnd, Settings.ApplicationGlobalResourcesPath, Settings.EngineSpecialDaysOff.Split(','), Settings.EngineCountryDaysOff, Settings.EngineWeekDaysOff.Split(','))) : ((DateTime?)DateTimesHelper.DateAdd(durationUnit, Convert.ToInt32(DataAccess.GetDoubleFieldValue(limitRow, "VALUE_NUMERIC", -1.0)), DateTime.UtcNow)));
                          }
                          break;
                      // Relevant data of any other type gives no limit.
                      default:
                          result = null;
                          break;
                      }
                  }
                  else
                  {
                      result = null;
                  }
              }
              else
              {
                  // With neither a fixed limit nor limit data configured, the action has no date
                  // limit.
                  result = null;
              }
              method.TraceReturnValue(result);
              return result;
        }

    }
}
