using System;
using System.Collections;
using System.Data;
using System.Text;

using Selnotec.Workflow.Engine.WorkflowEngine;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Manages process definitions and associated rules.
    /// </summary>
    public class WorkflowDefinitionsManager
    {
        #region Declarations

        /// <summary>
        /// Shared with callers when passed in, so these queries run in the caller's transaction if
        /// one is open.
        /// </summary>
        internal DataAccess myDataAccess;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the Selnotec.Workflow.Engine.WorkflowDefinitionsManager class.
        /// </summary>
        /// <param name="providerName">The .NET Framework data provider to create</param>
        /// <param name="connectionString">The default database connection string for this instance</param>
        public WorkflowDefinitionsManager(string providerName, string connectionString)
        {
            this.myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowDefinitionsManager class.
        /// </summary>
        /// <param name="dataAccess">The reference to the existing open DataAccess instance represnting a connection to the database</param>
        public WorkflowDefinitionsManager(DataAccess dataAccess)
        {
            // Kept by reference; no transaction is opened or committed anywhere in this class.
            this.myDataAccess = dataAccess;
        }

        #endregion

        /// <summary>
        /// Determines whether a process has one transition.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <returns><c>True</c> if the process has one transition; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionTransitionExists(int processId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionTransitionExists;

            psParameters.Add("@IN_process_id", processId);

            // A null or missing scalar counts as 0, which means false.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) != 0;
        }

        /// <summary>
        /// Determines whether a process has a start activity.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <returns><c>True</c> if the process has a start; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionStartExists(int processId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionStartExists;

            psParameters.Add("@IN_process_id", processId);

            // Any positive count means true; a missing result counts as 0.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;

        }

        /// <summary>
        /// Determines whether a process has an end activity.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <returns><c>True</c> if the process has an end; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionEndExists(int processId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionEndExists;

            psParameters.Add("@IN_process_id", processId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;

        }

        /// <summary>
        /// Counts the number of requesters in a process.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <returns>A count of all the requesters in the process.</returns>
        public int CountProcessDefinitionRequester(int processId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.CountProcessRequester;

            psParameters.Add("@IN_process_id", processId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0);
        }

        /// <summary>
        /// Determines if a persistent variable has no default value.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="relDataId">Persistent variable identifier.</param>
        /// <returns><c>True</c> if the persistent variable has been found by its identifier 
        /// and, its value is string.empty, then true; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionPersistentDataNoDefaultValueExists(int processId, int relDataId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionPersistentDataNoDefaultValueExists;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_rel_data_id", relDataId);

            // True when the query returns a positive count for this variable.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;
        }

        /// <summary>
        /// Return true if one of transitions from activity exists
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns><c>True</c> if a transition from the activity exists; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionNextActionExists(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();
            // This DataSet is never used.
            DataSet myDataSet = new DataSet();

            sqlQuery = SQLQueries.IsProcessDefinitionNextActionExists;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);
            

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;
        }
        
        /// <summary>
        /// Determines whether the "otherwise" condition of a process activity is unique.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns> <c>True</c> if there is at most one otherwise condition for the specified action; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionActionOtherwiseConditionUnique(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionActionOtherwiseConditionUnique;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            // True when the count is 0 or 1; only two or more otherwise conditions make it false.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) <= 1;
        }

        /// <summary>
        /// Determines whether a process activity has the same automatic action assign push.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns>
        /// <c>True</c> if the activity push mode equals manual and there is should be one 
        /// or more automatic assignment; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProcessDefinitionActionAssignPushAutoInitiatorAllowed(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionActionAssignPushAutoInitiatorAllowed;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            // True only when the query count is exactly 0.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) == 0;
        }

        /// <summary>
        /// Determines whether a process activity has the same manual action assign push by initiator.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns>
        /// <c>True</c> if the activity push mode equals automatic and there is not 
        /// one or more manual assignment; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProcessDefinitionActionAssignPushManualByInitiatorAllowed(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionActionAssignPushManualByInitiatorAllowed;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            // True when the count is 0 or less, so a missing result also gives true.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) <= 0;
        }

        /// <summary>
        /// Determines whether a process activity has an exception.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns><c>True</c> if the process has one or more exception for the specified action; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionActionExceptionExists(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionActionExceptionExists;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) != 0;
        }

        /// <summary>
        /// Determines whether a process activity has an automatic exception.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns><c>True</c> if the process has one or more automated exception for the specified action; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionAutomaticActionExceptionExists(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionAutomaticActionExceptionExists;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) != 0;
        }

        /// <summary>
        /// Determines whether a process activity has an exception.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns><c>True</c> if the process has one or more exception for the specified action; otherwise, <c>false</c>.</returns>
        public bool IsProcessDefinitionSubProcessActionExceptionExists(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            // Runs the same query as IsProcessDefinitionAutomaticActionExceptionExists. The two
            // differ only in testing "> 0" instead of "!= 0", which gives a different answer only
            // for a negative count.
            sqlQuery = SQLQueries.IsProcessDefinitionAutomaticActionExceptionExists;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;
        }

        /// <summary>
        /// Determines whether an activity has a delay but the delay exception has no lead time.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns><c>True</c> if the activity has a delay and the delay exceptions has no lead time; otherwise, <c>false</c></returns>
        public bool IsProcessDefinitionDelayExceptionWithNoLeadTime(int processId, int activityId)
        {
            string sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.IsProcessDefinitionDelayExceptionWithNoLeadTime;

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0;
        }

        /// <summary>
        /// Gets process rule errors.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="userLanguageCode">The user's language code.</param>
        /// <returns>A DataSet containing the results</returns>
        public DataSet GetProcessDefinitionRulesResult(int processId, string userLanguageCode)
        {
            string sqlQuery = null;
            string languageCodeFilter = null;
            Hashtable psParameters = null;
            DataSet myDataSet = null;

            psParameters = new Hashtable();

            // Only the default language code, compared case-insensitively through ToUpper, selects
            // the default labels; any other code uses the supplementary language. A null code
            // throws here.
            languageCodeFilter = (userLanguageCode.ToUpper() == WorkflowSchema.Common.WorkflowDefaultLanguageCode) ? WorkflowSchema.Common.WorkflowDefaultLanguageCode : WorkflowSchema.Common.WorkflowSupplementaryLanguageCode;

            // get process name
            sqlQuery = SQLQueries.GetProcessName;
            // This one parameter table is reused by every query below, so each of them must take
            // only @IN_process_id.
            psParameters.Add("@IN_process_id", processId);
            myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "ProcessName");

            // get process rule errors for: number of start/end transition, last persistent data without default value, no requester
            sqlQuery = SQLQueries.GetProcessRuleErrors;
            // Each call adds a named table to the same DataSet; callers look the results up by
            // these table names.
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ProcessRuleErrors");

            // get all activities for a process
            sqlQuery = SQLQueries.GetProcessActivities;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ProcessActivities");
            
            // get all activities name for a process
            sqlQuery = SQLQueries.GetProcessActivitiesName;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ProcessActivitiesName");
            
            // get process activity rule errors for: no next action, no local exception, no global exception, no push assignment, no email template, and more...
            sqlQuery = SQLQueries.GetProcessActivityRuleErrors;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ProcessActivitiesRuleErrors");
           
           // get record in WG_EXCEPTION_DETAIL
            sqlQuery = SQLQueries.GetExceptionDetail;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ExceptionDetail");

            sqlQuery = SQLQueries.GetProcessPersistentDataRuleErrors;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ProcessPersistentDataRuleErrors");
            
            #region ErrorDescription

            // get ErrorName in the user language
            sqlQuery = SQLQueries.GetErrorsLabel + @" cu_label." + languageCodeFilter.Replace(WorkflowSchema.Common.WorkflowDotSeparator, string.Empty);
            sqlQuery += SQLQueries.GetErrorsLabelJoin;
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, DataAccess.TableNameCommonErrors);

            sqlQuery = SQLQueries.DisplayPersistentVariableStringSizeErrorDescriptionGroupConcat;
            // The three string-size tables are added only when this count is positive; otherwise
            // they are absent from the DataSet, not empty.
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters), 0) > 0)
            {
                sqlQuery = SQLQueries.GetPersistentVariableStringSizeErrors;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "PersistentVariableStringSizeErrors");

                sqlQuery = SQLQueries.GetPersistentVariableStringSizeErrorDescriptions;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "PersistentVariableStringSizeErrorDescriptions");

                sqlQuery = SQLQueries.GetPersistentVariableStringSizeParameters;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "PersistentVariableStringSizeParameters");
            }

            #endregion

            // The caller owns the returned DataSet and is responsible for disposing it.
            return myDataSet;
        }

        /// <summary>
        /// Gets the activity rules results.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <param name="applicationId">Application identifier.</param>
        /// <returns>A DataSet containing the results</returns>
        public DataSet GetProcessDefinitionActionsRulesResult(int processId, int activityId, int applicationId)
        {
            int subProcessId = 0;

            string sqlQuery = null;
            string languageCodeFilter = null;
            Hashtable psParameters = null;
            DataSet myDataSet = null;

            psParameters = new Hashtable();

            // Activity labels always use the supplementary language column; no user language is
            // considered here.
            languageCodeFilter = "cu_label." + WorkflowSchema.Common.WorkflowSupplementaryLanguageCode.Replace(WorkflowSchema.Common.WorkflowDotSeparator, string.Empty);

            sqlQuery = SQLQueries.GetProcessActivityName;
            sqlQuery = sqlQuery + SQLQueries.GetLabel;
            sqlQuery = sqlQuery + languageCodeFilter;
            sqlQuery = sqlQuery + SQLQueries.GetProcessActivityNameJoin;
            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);
            myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, "ProcessActivityName");

            sqlQuery = SQLQueries.GetActivityRuleErrors;
            // A new parameter table is made for each query, so every query receives exactly the
            // parameters it names.
            psParameters = new Hashtable();
            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ActivityRuleErrors");

            sqlQuery = SQLQueries.GetActivityEmailAndUserInformation;
            psParameters = new Hashtable();
            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);
            psParameters.Add("@IN_application_id", applicationId);
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "ActivityEmailAndUserInformation");

            // get delegation and prohibited action count
            sqlQuery = SQLQueries.GetProcessActivityDelegationAndProhibitionUserErrors;
            psParameters = new Hashtable();
            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);
            this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "DelegationAndProhibitionUserErrors");

            // GetSubProcessIdentifier returns -1 when nothing is found, so the sub-process tables
            // are added only when a positive id comes back.
            subProcessId = this.GetSubProcessIdentifier(processId, activityId);
            if (subProcessId > 0)
            {
                psParameters = new Hashtable();
                psParameters.Add("@IN_process_id", processId);
                psParameters.Add("@IN_subprocess_id", subProcessId);
                psParameters.Add("@IN_activity_id", activityId);

                // get subprocess properties errors
                sqlQuery = SQLQueries.GetProcessActivitySubProcessPropertiesErrors;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "SubProcessPropertiesErrors");

                // get subprocess persistent data errors
                sqlQuery = SQLQueries.GetProcessActivitySubProcessPersistentDataErrors;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "SubProcessPersistentDataErrors");

                // get subprocess action errors
                sqlQuery = SQLQueries.GetProcessActivitySubProcessActionErrors;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "SubProcessActionErrors");

                // get subprocess action automatic action errors
                sqlQuery = SQLQueries.GetProcessActivitySubProcessAutomaticActionErrors;
                this.myDataAccess.FillTableFromQuery(sqlQuery, psParameters, myDataSet, "SubProcessAutomaticActionErrors");
            }

            return myDataSet;
        }

        /// <summary>
        /// Return subprocessId or negatif value
        /// </summary>
        /// <param name="parentProcessId">parent process identifier</param>
        /// <param name="parentActivityId">parent activty identifier</param>
        /// <returns>sub-process identifier or negatif value</returns>
        public int GetSubProcessIdentifier(int parentProcessId, int parentActivityId)
        {
            // -1 when there is no sub-process row, or when the row's process id is null.
            int workflowProcessId = -1;
            DataSet myDataSet = null;

            myDataSet = this.GetSubProcess(parentProcessId, parentActivityId);
            if (myDataSet.Tables["SubProcess"].Rows.Count > 0)
            {
                workflowProcessId = DataAccess.GetInt32FieldValue(myDataSet.Tables["SubProcess"].Rows[0],
                        WorkflowSchema.WorkflowTable.ProcessTable.ColumnNames.ProcessId, -1);
                
                
            }
            // The DataSet from GetSubProcess is disposed here; the caller gets only the id.
            myDataSet.Dispose();

            return workflowProcessId;
        }

        /// <summary>
        /// Gets a subprocess.
        /// </summary>
        /// <param name="parentProcessId">parent process identifier</param>
        /// <param name="parentActivityId">parent activty identifier</param>
        /// <returns>A DataSet containing subprocessId, parentProcessId and parentActivityId</returns>
        public DataSet GetSubProcess(int parentProcessId, int parentActivityId)
        {

            string sqlQuery = null;
            Hashtable psParameters = null;
            DataSet myDataSet = null;

            psParameters = new Hashtable();

            sqlQuery = SQLQueries.GetProcessActivitySubProcessIdentifier;

            psParameters.Add("@IN_process_id", parentProcessId);
            psParameters.Add("@IN_activity_id", parentActivityId);

            // A scalar of -1, or a missing value, means the first query has nothing, and the two
            // definition queries are tried in turn instead.
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(sqlQuery, psParameters, -1), -1) != -1)
            {

                sqlQuery = SQLQueries.GetProcessActivitySubProcess;

                // Execute query
                myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, @"SubProcess");
            }
            else
            {
                sqlQuery = SQLQueries.GetProcessActivitySubProcessDefinition;

                // Execute query
                myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, @"SubProcess");

                // The lite definition query runs only when the definition query returns no rows.
                // The first DataSet is replaced without being disposed.
                if (myDataSet.Tables["SubProcess"].Rows.Count == 0)
                {
                    sqlQuery = SQLQueries.GetProcessActivitySubProcessLiteDefinition;

                    // Execute query
                    myDataSet = this.myDataAccess.ExecuteQuery(sqlQuery, psParameters, @"SubProcess");

                }
            }

            // Always holds a "SubProcess" table, since every path runs a query with that name.
            return myDataSet;
        }

        /// <summary>
        /// Counts the number of Level 2 parents for a specific activity.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        /// <param name="activityId">Activity identifier.</param>
        /// <returns>A count of the number of the activity's level 2 parents.</returns>
        public int CountLevelTwoParents(int processId, int activityId)
        {
            // Returns the number of rows from a self-join on the transition table. Duplicate
            // activity ids are counted each time, because no DISTINCT is used.
            StringBuilder sqlQuery = null;
            Hashtable psParameters = null;

            psParameters = new Hashtable();
           
            sqlQuery = new StringBuilder();
            sqlQuery.Append("SELECT ");
            sqlQuery.Append("t2.WG_ACTIVITY_DEFINITION_ID FROM WG_TRANSITION_DEFINITION t1 WITH(NOLOCK), WG_TRANSITION_DEFINITION t2 WITH(NOLOCK)");
            sqlQuery.Append(" WHERE t2.WG_PROCESS_ID = t1.WG_PROCESS_ID");
            sqlQuery.Append(" AND t2.wg_transition_from = t1.WG_ACTIVITY_DEFINITION_ID");
            // Self-transitions are excluded so that an activity looping to itself is not counted
            // as its own parent.
            sqlQuery.Append(" AND t1.wg_activity_definition_id <> t2.WG_ACTIVITY_DEFINITION_ID");
            // Transition type values come from schema constants written into the SQL text; only
            // the process and activity ids go through parameters.
            sqlQuery.Append(" AND ((t2.WG_TRANSITION_TYPE IN ( '" + WorkflowSchema.Common.WorkflowTransitionType.Normal + "', '" + WorkflowSchema.Common.WorkflowTransitionType.Expression + "')");
            sqlQuery.Append(" AND t2.WG_PROCESS_ID = @IN_process_id AND t2.WG_TRANSITION_FROM = @IN_activity_id )");
            sqlQuery.Append(" OR (t2.WG_TRANSITION_TYPE = '" + WorkflowSchema.Common.WorkflowTransitionType.Gateway + "'");
            sqlQuery.Append(" AND t2.wg_gateway_type = '" + WorkflowSchema.Common.WorkflowGatewayType.Exclusive + "'");
            // An exclusive gateway row counts only when exactly one transition from
            // @IN_activity_id in @IN_process_id reaches the same activity.
            sqlQuery.Append(" AND (SELECT count(*)");
            sqlQuery.Append(" FROM WG_TRANSITION_DEFINITION t2_ex WITH(NOLOCK)");
            sqlQuery.Append(" WHERE t2_ex.WG_PROCESS_ID = t2.WG_PROCESS_ID");
            sqlQuery.Append(" AND t2_ex.WG_ACTIVITY_DEFINITION_ID = t2.WG_ACTIVITY_DEFINITION_ID");
            // Normal and Expression transitions are filtered by the same process and activity
            // as this subquery.
            sqlQuery.Append(" AND t2_ex.WG_PROCESS_ID = @IN_process_id");
            sqlQuery.Append(" AND t2_ex.WG_TRANSITION_FROM = @IN_activity_id");
            sqlQuery.Append(" ) = 1");
            sqlQuery.Append(" )");
            sqlQuery.Append(" )");

            psParameters.Add("@IN_process_id", processId);
            psParameters.Add("@IN_activity_id", activityId);

            // The DataSet is not disposed; only its row count is returned.
            return this.myDataAccess.ExecuteQuery(sqlQuery.ToString(), psParameters, "LevelTwoParents").Tables[0].Rows.Count;

        }
    }
}
