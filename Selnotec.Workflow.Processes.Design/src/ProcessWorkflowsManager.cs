/*
 * Reads and edits the design tables of a workflow process: its activities (WFACTIVITY), their
 * parameters, notifications and transitions. It also keeps the process row's XPDL text and its
 * DATE_UPDATE and ID_USER_UPDATE stamp in step with those edits. Every statement goes through one
 * DataAccess held in a readonly field, so all methods share its connection and transaction state.
 * Write methods begin and commit a transaction only when none is active, so they nest: most call
 * UpdateProcessDate inside their own transaction. Deletes load target rows through the matching
 * Get method, mark the first one deleted and send it through a DELETE adapter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System.Xml;
using System.Globalization;
using System.Data.Common;

 

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// This class is responsible for managing the workflows of the current process.
    /// </summary>
    public class ProcessWorkflowsManager
    {

        #region Private Fields

        /// <summary>
        /// Set once by a constructor. It is either built here from a provider name and connection
        /// string, or passed in so the caller's transaction is shared. Every write method asks it
        /// whether a transaction is already active to decide whether to open and close one itself.
        /// </summary>
        private readonly DataAccess myDataAccess;

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Deletes a process workflow from the database.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules -> ID_PROCESS, ID_ACTIVITY</param>
        /// <param name="settings">Workflow engine settings to use.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void DeleteProcessWorkflow(FilterCriteriaCollection filterCriterias, Settings settings, WorkflowUserIdentity currentUserIdentity)
        {
            // Removes one activity row, stamps the process, and then deletes the workflow data
            // sets that instances of that activity referenced. The data set identifiers are read
            // before anything is deleted. The data sets themselves are removed only after the
            // activity delete has been committed (when this method owns the transaction) and the
            // adapter and DataSet have been disposed.
            DataSet processWorkflowDataSet;
            string commandTextBuilder;
            DbDataAdapter processWorkflowDataAdapter;
            
            processWorkflowDataSet = null;
            processWorkflowDataAdapter = null;

            // True only when no transaction is open on the shared DataAccess. In that case this
            // method begins, commits and rolls back its own transaction. When false, a caller owns
            // the transaction: failures are rethrown without a rollback and the caller decides the
            // outcome. The same pattern repeats in every write method below.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            // we need to get all the dataset that will need to be deleted after the workflows have been
            // deleted
            Hashtable commandParameters2 = new Hashtable();
            string commandText2 = "SELECT DISTINCT ID_DATASET FROM WFACTIVITY_INST_RELDATA, WFACTIVITY_INST WHERE WFACTIVITY_INST_RELDATA.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST "
                + "  AND WFACTIVITY_INST_RELDATA.ID_ACTIVITY_INST=WFACTIVITY_INST.ID_ACTIVITY_INST";
            // The criteria are pointed at WFACTIVITY_INST columns for the join query. The same
            // collection is reused for the activity lookup further down, so its SqlFields are set
            // back to the plain column names before GetProcessWorkflow builds its WHERE clause.
            // Both entries are read through the indexer, so the caller's collection must hold
            // ID_PROCESS and ID_ACTIVITY.
            filterCriterias["ID_PROCESS"].SqlField = "WFACTIVITY_INST.ID_PROCESS";
            filterCriterias["ID_ACTIVITY"].SqlField = "WFACTIVITY_INST.ID_ACTIVITY";
            // Appended with AND because the statement already has a WHERE clause. For example,
            // ID_PROCESS 5 and ID_ACTIVITY 3 limit the distinct data set identifiers to those of
            // instances of activity 3 in process 5.
            commandText2 += myDataAccess.BuildFilterCriterias(commandParameters2, filterCriterias, "AND");

            // Runs before BeginTransaction below, so when this method owns the transaction this
            // read happens ahead of it.
            DataSet dataSetInstanceData = myDataAccess.ExecuteQuery(commandText2, commandParameters2, "WFACTIVITY_INST_RELDATA");
            
            // Use this variable to determine whether or not we own the transaction
            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            // To proceed the deletion with integrety constraints security
            try
            {
                //Loading Datasets
                commandTextBuilder = "DELETE FROM WFACTIVITY "
                    + "WHERE ID_PROCESS=@ID_PROCESS "
                    + "  AND ID_ACTIVITY=@ID_ACTIVITY";
                // The adapter carries only a DELETE statement keyed on @ID_PROCESS and
                // @ID_ACTIVITY. ExecuteUpdates uses it to send the row marked deleted below.
                processWorkflowDataAdapter = myDataAccess.CreateDeleteAdapter(commandTextBuilder);

                filterCriterias["ID_PROCESS"].SqlField = "ID_PROCESS";
                filterCriterias["ID_ACTIVITY"].SqlField = "ID_ACTIVITY";

                // Loads every WFACTIVITY column for the filtered activity, without transitions.
                // GetProcessWorkflow itself also repoints an ID_ACTIVITY criterion to
                // WFACTIVITY.ID_ACTIVITY.
                processWorkflowDataSet = GetProcessWorkflow(0, 0, null, null, filterCriterias, false);

                if (processWorkflowDataSet.Tables["WFACTIVITY"].Rows.Count > 0)
                {
                    // Only the first matching row is marked deleted. When nothing matched,
                    // ExecuteUpdates still runs with no deleted row to send, and the process date
                    // is still stamped.
                    processWorkflowDataSet.Tables["WFACTIVITY"].Rows[0].Delete();
                }

                myDataAccess.ExecuteUpdates(processWorkflowDataAdapter, processWorkflowDataSet, "WFACTIVITY");

                // A transaction is always open at this point, either owned here or the caller's.
                // UpdateProcessDate therefore joins it rather than opening its own, and its stamp
                // rolls back together with the delete. An ID_PROCESS value that GetInt32FieldValue
                // cannot read falls back to -1.
                UpdateProcessDate(DataAccess.GetInt32FieldValue(filterCriterias["ID_PROCESS"].Value, -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                // A bare rethrow keeps the original exception and stack trace. The finally block
                // still disposes the adapter and the DataSet.
                throw;
            }
            finally
            {
                processWorkflowDataAdapter?.Dispose();
                processWorkflowDataSet?.Dispose();
            }

            // Runs after the try/finally, so when this method owned the transaction, the data set
            // deletions happen after that transaction was committed. When a caller owns the
            // transaction, it is still open here.
            if (dataSetInstanceData != null)
            {
                if (dataSetInstanceData.Tables["WFACTIVITY_INST_RELDATA"].Rows.Count > 0)
                {
                    // Built over the same DataAccess instance, so it works on the connection used
                    // above.
                    WorkflowDataManager workflowDataManager = new WorkflowDataManager(settings, myDataAccess);

                    foreach (DataRow dataRow in dataSetInstanceData.Tables["WFACTIVITY_INST_RELDATA"].Rows)
                    {
                        try
                        {
                            // Each identifier comes from a DISTINCT query, so each data set is
                            // requested once. A row whose ID_DATASET cannot be read is passed as
                            // -1.
                            workflowDataManager.DeleteWorkflowData(DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET", -1));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            
        }        

        /// <summary>
        /// Deletes the required activity parameters from the database.
        /// </summary>
        /// <param name="activityId">Identifier of the process activity.</param>
        /// <param name="processId">Identifier of the process.</param>
        /// <param name="applicationId">Identifier of the application.</param>
        /// <param name="currentUserIdentity">Identity of the user who owns the current session.</param>
        public void DeleteRequiredActivityParameters(int activityId, int processId, int applicationId, WorkflowUserIdentity currentUserIdentity)
        {
            // For one activity, removes every parameter row whose name is a REQUIRED='Y' parameter
            // of the given application, and keeps the optional ones. For example, if the
            // application declares a required FORM and an optional NOTE, only the activity's FORM
            // row is deleted.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;
            string commandText;
            Hashtable commandParameters = new Hashtable();

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                commandText =
                    "DELETE FROM WFACTIVITY_PARAM WHERE ID_PROCESS = @ID_PROCESS"
                    + "   AND ID_ACTIVITY = @ID_ACTIVITY"
                    + "   AND PARAM IN (SELECT NAME "
                    + " FROM WFAPPLICATION_PARAM "
                    + " WHERE ID_APPLICATION=@ID_APPLICATION "
                    + " AND REQUIRED='Y')";

                commandParameters.Add("@ID_PROCESS", processId);
                commandParameters.Add("@ID_ACTIVITY", activityId);
                commandParameters.Add("@ID_APPLICATION", applicationId);

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);
                // Stamps the process inside the same transaction. If the stamp fails and this
                // method owns the transaction, the parameter delete is rolled back as well.
                UpdateProcessDate(processId, currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }            
        }

        /// <summary>
        /// Deletes a process workflow parameter from the database.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void DeleteActivityParameter(FilterCriteriaCollection filterCriterias, WorkflowUserIdentity currentUserIdentity)
        {
            // Deletes one parameter row chosen through GetActivityParameters, which applies the
            // criteria with its own handling of REQUIRED and ID_APPLICATION entries. Unlike
            // DeleteProcessWorkflow and DeleteActivityNotification, ExecuteUpdates and the date
            // stamp run only when a row was found. An empty match therefore leaves WFPROCESS
            // untouched.
            DataSet dataSet;
            string commandTextBuilder;
            DbDataAdapter dataAdapter;

            dataAdapter = null;
            dataSet = null;
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                commandTextBuilder = "DELETE FROM WFACTIVITY_PARAM "
                    + "WHERE ID_PROCESS = @ID_PROCESS"
                    + "   AND ID_ACTIVITY = @ID_ACTIVITY"
                    + "   AND PARAM = @PARAM";
                dataAdapter = myDataAccess.CreateDeleteAdapter(commandTextBuilder);

                // Null columns and null sort load every WFACTIVITY_PARAM column.
                // GetActivityParameters names its table WFACTIVITY_PARAM, and that name is what
                // the row check and ExecuteUpdates below use.
                dataSet = GetActivityParameters(null, null, filterCriterias);
                if (dataSet.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
                {
                    dataSet.Tables["WFACTIVITY_PARAM"].Rows[0].Delete();
                    
                    myDataAccess.ExecuteUpdates(dataAdapter, dataSet, "WFACTIVITY_PARAM");
                    // The ID_PROCESS criterion is read back here for the stamp, so it must be in
                    // the collection whenever a row is deleted.
                    UpdateProcessDate(DataAccess.GetInt32FieldValue(filterCriterias["ID_PROCESS"].Value, -1), currentUserIdentity);
                }

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
                dataSet?.Dispose();
            }
        }

        /// <summary>
        /// Deletes all  activity parameters with the specific name for the desired process.
        /// </summary>
        /// <param name="processId">Identifier of the process in which to delete activity parameters.</param>
        /// <param name="applicationId">Identifier of the application containing the process.</param>
        /// <param name="paramName">Name of the parameter to delete.</param>
        public void DeleteActivityParameter(int processId, int applicationId, string paramName)
        {
            // Deletes the named parameters, in one statement, from every activity of the process
            // that uses the given application. Unlike the filter-based overload, this one does not
            // stamp the process date.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;
            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_APPLICATION", applicationId}
                };

                int paramNumber = 0;
                List<string> paramPlaceHolders = new List<string>();
                // Each comma-separated name gets its own numbered parameter. For example, "A,B"
                // adds @PARAM_1 = "A" and @PARAM_2 = "B" and builds the placeholder text
                // "@PARAM_1,@PARAM_2". Names are not trimmed, so "A, B" sends " B" with its
                // leading space. An empty string still produces one parameter holding an empty
                // name.
                foreach (string param in paramName.Split(new[] { ',' }))
                {
                    paramPlaceHolders.Add("@PARAM_" + ++paramNumber);
                    commandParameters.Add("@PARAM_" + paramNumber, param);
                }

                // The correlated subquery limits the delete to this process's activities whose
                // ID_APPLICATION matches. The placeholder text becomes the value of an In
                // criterion on WFACTIVITY_PARAM.PARAM, and the matching values are already in
                // commandParameters.
                string commandText = "DELETE FROM WFACTIVITY_PARAM"
                  + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                  + "   AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT WFACTIVITY.ID_ACTIVITY FROM WFACTIVITY WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND WFACTIVITY.ID_APPLICATION=@ID_APPLICATION) "
                  + myDataAccess.BuildFilterCriteria(commandParameters, new FilterCriteria
                    (
                      "PARAM",
                      String.Join(",", paramPlaceHolders.ToArray()),
                      "WFACTIVITY_PARAM.PARAM",
                      ComparisonOperators.In
                    ), "AND");

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        public void DeleteFieldQuickApprovalDecisionParameters(int processId, int applicationId, string fieldIdsSeparatedByComa)
        {
            bool ownTransaction = !myDataAccess.IsActiveTransaction;
            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_APPLICATION", applicationId}
                };

                int fieldNumber = 0;
                List<string> fieldPlaceHolders = new List<string>();
                foreach (string fieldId in fieldIdsSeparatedByComa.Split(new[] { ',' }))
                {
                    fieldPlaceHolders.Add("@VALUE_TEXT_" + ++fieldNumber);
                    commandParameters.Add("@VALUE_TEXT_" + fieldNumber, fieldId);
                }

                // The In filter is appended before the closing parenthesis, so it restricts
                // AP2.VALUE_TEXT inside the subquery, not the outer rows. Where the database
                // supports bracket classes in LIKE, [1-9] admits one digit from 1 to 9:
                // Q1_KEYWORDS_9 is deleted but Q1_KEYWORDS_10 is not. The underscores in these
                // patterns are LIKE single-character wildcards.
                string commandText = "DELETE FROM WFACTIVITY_PARAM"
                  + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                  + "   AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT DISTINCT AP2.ID_ACTIVITY FROM WFACTIVITY_PARAM AP2 INNER JOIN WFACTIVITY WFA ON AP2.ID_ACTIVITY = WFA.ID_ACTIVITY AND WFA.ID_APPLICATION=@ID_APPLICATION WHERE AP2.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND AP2.PARAM='Q1_RETURN_FIELDNAME' "
                  + myDataAccess.BuildFilterCriteria(commandParameters, new FilterCriteria
                    (
                      "VALUE_TEXT",
                      String.Join(",", fieldPlaceHolders.ToArray()),
                      "AP2.VALUE_TEXT",
                      ComparisonOperators.In
                    ), "AND")
                  +  ") AND ("
                  + "  WFACTIVITY_PARAM.PARAM LIKE 'Q1_KEYWORDS_[1-9]' " 
                  + "  OR WFACTIVITY_PARAM.PARAM LIKE 'Q1_RESULT_[1-9]' " 
                  + "  OR WFACTIVITY_PARAM.PARAM='Q1_RETURN_FIELDNAME' " 
                  + "  OR WFACTIVITY_PARAM.PARAM='COMMENT_FIELDNAME' " 
                  + ")";

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>
        /// Uses the same activity selection as DeleteFieldQuickApprovalDecisionParameters, but
        /// keyed on the COMMENT_FIELDNAME value. It deletes only the COMMENT_FIELDNAME row of each
        /// matched activity, so Q1_ rows stay.
        /// </summary>
        public void DeleteFieldQuickApprovalCommentParameters(int processId, int applicationId, string fieldIdsSeparatedByComa)
        {
            bool ownTransaction = !myDataAccess.IsActiveTransaction;
            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_APPLICATION", applicationId}
                };

                int fieldNumber = 0;
                List<string> fieldPlaceHolders = new List<string>();
                foreach (string fieldId in fieldIdsSeparatedByComa.Split(new[] { ',' }))
                {
                    fieldPlaceHolders.Add("@VALUE_TEXT_" + ++fieldNumber);
                    commandParameters.Add("@VALUE_TEXT_" + fieldNumber, fieldId);
                }

                // COMMENT_FIELDNAME appears twice. The inner test picks activities whose comment
                // field is one of the listed ids, and the outer test limits the delete to that
                // single parameter of those activities.
                string commandText = "DELETE FROM WFACTIVITY_PARAM"
                  + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                  + "   AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT DISTINCT AP2.ID_ACTIVITY FROM WFACTIVITY_PARAM AP2 INNER JOIN WFACTIVITY WFA ON AP2.ID_ACTIVITY = WFA.ID_ACTIVITY AND WFA.ID_APPLICATION=@ID_APPLICATION WHERE AP2.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND AP2.PARAM='COMMENT_FIELDNAME' "
                  + myDataAccess.BuildFilterCriteria(commandParameters, new FilterCriteria
                    (
                      "VALUE_TEXT",
                      String.Join(",", fieldPlaceHolders.ToArray()),
                      "AP2.VALUE_TEXT",
                      ComparisonOperators.In
                    ), "AND")
                  +  ") AND WFACTIVITY_PARAM.PARAM='COMMENT_FIELDNAME'";

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>
        /// Deletes an activity notification.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void DeleteActivityNotification(FilterCriteriaCollection filterCriterias, WorkflowUserIdentity currentUserIdentity)
        {
            // Deletes the first notification row matched by GetActivityNotifications, through a
            // DELETE keyed on ID_PROCESS, ID_ACTIVITY and NUM_NOTIFY. ExecuteUpdates and the date
            // stamp run even when nothing matched.
            DataSet dataSet;
            string commandTextBuilder;
            DbDataAdapter dataAdapter;

            dataAdapter = null;
            dataSet = null;
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                commandTextBuilder = "DELETE FROM WFACTIVITY_NOTIFY "
                + "WHERE ID_PROCESS = @ID_PROCESS AND ID_ACTIVITY = @ID_ACTIVITY AND NUM_NOTIFY = @NUM_NOTIFY";
                dataAdapter = myDataAccess.CreateDeleteAdapter(commandTextBuilder);

                // GetActivityNotifications joins WFNOTIFY_TYPE and may repoint an ID_NOTIFY_TYPE
                // criterion to that table. The only table it returns is named WFACTIVITY_NOTIFY,
                // so Tables[0] here and that name in ExecuteUpdates refer to the same table.
                dataSet = GetActivityNotifications(null, null, filterCriterias);
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    dataSet.Tables[0].Rows[0].Delete();
                }

                myDataAccess.ExecuteUpdates(dataAdapter, dataSet, "WFACTIVITY_NOTIFY");
                UpdateProcessDate(DataAccess.GetInt32FieldValue(filterCriterias["ID_PROCESS"].Value, -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
                dataSet?.Dispose();
            }
        }

        /// <summary>
        /// Deletes a process transition from the database.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void DeleteProcessTransition(FilterCriteriaCollection filterCriterias, WorkflowUserIdentity currentUserIdentity)
        {
            // Deletes the first transition row matched by GetProcessTransitions, through a DELETE
            // keyed on ID_PROCESS and ID_TRANSITION. The date stamp runs only when a row was
            // found. IsProcessTransitionDeletionAllowed is not consulted here.
            DataSet dataSet;
            string commandTextBuilder;
            DbDataAdapter dataAdapter;

            dataAdapter = null;
            dataSet = null;
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                // Loading DataSet

                commandTextBuilder = "DELETE FROM WFPROCESS_TRANSITION "
                    + "WHERE ID_PROCESS = @ID_PROCESS"
                    + "   AND ID_TRANSITION = @ID_TRANSITION";
                dataAdapter = myDataAccess.CreateDeleteAdapter(commandTextBuilder);

                dataSet = GetProcessTransitions(null, null, filterCriterias);

                if (dataSet.Tables["WFPROCESS_TRANSITION"].Rows.Count > 0)
                {
                    dataSet.Tables["WFPROCESS_TRANSITION"].Rows[0].Delete();
                    
                    myDataAccess.ExecuteUpdates(dataAdapter, dataSet, "WFPROCESS_TRANSITION");
                    UpdateProcessDate(DataAccess.GetInt32FieldValue(filterCriterias["ID_PROCESS"].Value, -1), currentUserIdentity);
                }

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
                dataSet?.Dispose();
            }
        }

        /// <summary>
        /// Inserts an activity parameter in the database.
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        /// <param name="activityId">Identifier of the activity.</param>
        /// <param name="applicationId">Identifier of the applicaiton.</param>
        /// <param name="dataName">Data name.</param>
        public void InsertActivityParam(int processId, int activityId, int applicationId, string dataName)
        {
            // Adds one optional application parameter to an activity. The first insert maps it to
            // process relevant data of the same name and data type, only for OUT or INOUT
            // parameters. The second insert adds it as TEXT only if the activity still has no row
            // of that name. A name that found a matching relevant datum therefore ends up as
            // RELDATA, and any other optional name as TEXT. No transaction is opened and the
            // process date is not stamped.
            string commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA) "
                                 + "SELECT @ID_PROCESS, @ID_ACTIVITY ,AP.NAME,AP.DIRECTION,'RELDATA',R.ID_RELDATA "
                                 + "FROM WFAPPLICATION_PARAM AP,WFRELDATA R, WFPROCESS_RELDATA PR "
                                 + "WHERE R.ID_RELDATA=PR.ID_RELDATA AND AP.NAME=R.NAME AND AP.ID_APPLICATION=@ID_APPLICATION AND AP.REQUIRED='N' "
                                 + "AND AP.DIRECTION IN ('OUT','INOUT') "
                                 + "AND AP.NAME=@NAME AND R.ID_DATATYPE=AP.ID_DATATYPE "

                                 + " AND PR.ID_PROCESS=@ID_PROCESS ";

            // Both statements are run with this one table, and each uses all four values.
            Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_ACTIVITY", activityId},
                    {"@ID_APPLICATION", applicationId},
                    {"@NAME", dataName}
                };

            myDataAccess.ExecuteNonQuery(commandText, commandParameters);

            commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO) "
                + "SELECT @ID_PROCESS,@ID_ACTIVITY,NAME,DIRECTION,'TEXT' FROM WFAPPLICATION_PARAM "
                + " WHERE ID_APPLICATION=@ID_APPLICATION AND REQUIRED='N' AND NAME=@NAME "
                + " AND NAME NOT IN ( "
                + "	SELECT PARAM "
                + "	FROM WFACTIVITY_PARAM "
                + "	WHERE ID_PROCESS=@ID_PROCESS "
                + "	AND ID_ACTIVITY=@ID_ACTIVITY )";

            myDataAccess.ExecuteNonQuery(commandText, commandParameters);
        }

        /// <summary>
        /// Moves a process workflow up or down.
        /// </summary>
        /// <param name="identifier">Identifier of the process workflow.</param>
        /// <param name="moveAction">Move action.</param>
        /// <param name="sortColumns">Currently applied sorting rules.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <param name="dataSetProcessWorkflow"></param>
        public void MoveProcessWorkflowDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, DataSet dataSetProcessWorkflow)
        {
            // ReOrderColumn first renumbers DISP_ORDER over the rows in dataSetProcessWorkflow.
            // MoveRow then moves the activity given by identifier in the direction of moveAction,
            // among the rows selected by filterCriterias and ordered by sortColumns. The process
            // date is not stamped.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                /* Reordering Process Workflows */
                string primaryKeyColumnName = "ID_ACTIVITY";
                string tableName = "WFACTIVITY";
                // ReOrderColumn identifies rows by ID_ACTIVITY alone, while MoveRow below
                // identifies them by ID_ACTIVITY together with ID_PROCESS.
                myDataAccess.ReOrderColumn("DISP_ORDER", new[] { primaryKeyColumnName }, tableName, dataSetProcessWorkflow);

                myDataAccess.MoveRow(identifier, moveAction, "DISP_ORDER", new[] { primaryKeyColumnName, "ID_PROCESS" }, tableName, filterCriterias, sortColumns, false);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    this.myDataAccess.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Renames a specified activity parameter.
        /// </summary>
        /// <param name="processId">Identifier of the process to rename the parameter.</param>
        /// <param name="applicationId">Identifier of the application containing the parameter.</param>
        /// <param name="oldParamName">Old name of the parameter.</param>
        /// <param name="newParamName">New name of the parameter.</param>
        public void RenameActivityParameter(int processId, int applicationId, string oldParamName, string newParamName)
        {
            // Renames the parameter in every activity of the process that uses the application, in
            // one UPDATE. The process date is not stamped.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_APPLICATION", applicationId},
                    {"@OLD_PARAM", oldParamName},
                    {"@NEW_PARAM", newParamName}
                };

                // The correlated subquery limits the update to this process's activities whose
                // ID_APPLICATION matches. Activities of other applications keep a parameter of the
                // same name unchanged.
                string commandText = "UPDATE WFACTIVITY_PARAM SET WFACTIVITY_PARAM.PARAM=@NEW_PARAM"
                                     + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                                     + "   AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT WFACTIVITY.ID_ACTIVITY FROM WFACTIVITY WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND WFACTIVITY.ID_APPLICATION=@ID_APPLICATION)"
                                     + "   AND WFACTIVITY_PARAM.PARAM=@OLD_PARAM";

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }            
        }

        /// <summary>
        /// Refreshes the XPDL of a process, changing the assigned participant.
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        /// <param name="userLanguageCode">Language code of the current user.</param>
        /// <param name="engineXpdlSchemaUrl">URL of the XPDL schema.</param>
        /// <param name="settings">Workflow engine settings to use.</param>
        public void RefreshXpdlParticipants(int processId, string userLanguageCode, string engineXpdlSchemaUrl, Settings settings)
        {
            // When the process already has XPDL text, only its Participants element is replaced
            // with a freshly exported one, and the rest of the stored document is kept. When it
            // has none, a full export is stored. DATE_UPDATE is passed to the export as text. If
            // there is no process row, it stays DateTime.MinValue and the XPDL stays null, which
            // takes the full-export path.
            string xpdl = null;
            string newXpdlRaw;
            DateTime dateProcessUpdated = DateTime.MinValue;
            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(myDataAccess);
            // Only DATE_UPDATE and XPDL_WF are requested. GetProcess builds an ID_PROCESS filter
            // and runs it through GetProcesses, which names the table WFPROCESS.
            DataSet process = GetProcess(processId, new string[] { DesignEnums.WorkflowProcessColumns.DATE_UPDATE.ToString(), DesignEnums.WorkflowProcessColumns.XPDL_WF.ToString() }, false);
            if (process.Tables["WFPROCESS"].Rows.Count > 0)
            {
                dateProcessUpdated = DataAccess.GetDateTimeFieldValue(process.Tables["WFPROCESS"].Rows[0], DesignEnums.WorkflowProcessColumns.DATE_UPDATE.ToString(), DateTime.MinValue);
                xpdl = DataAccess.GetStringFieldValue(process.Tables["WFPROCESS"].Rows[0], DesignEnums.WorkflowProcessColumns.XPDL_WF.ToString());
            }
            process.Dispose();

            if (!string.IsNullOrEmpty(xpdl))
            {
                /* only the Participants were modified: just overwrite the new Participants into the XPDL*/
                newXpdlRaw = processXpdlManager.ExportProcessParticipantToXpdl(processId, userLanguageCode, dateProcessUpdated.ToString("g", new CultureInfo("en-US")), engineXpdlSchemaUrl, false);
                XmlDocument xpdlDoc = new XmlDocument();
                XmlDocument xpdlNewDoc = new XmlDocument();
                // The manager is built on xpdlDoc's name table and maps the prefix xp to the XPDL
                // 1.0 namespace. Both XPath lookups below need it because the elements live in
                // that namespace, and it is used for xpdlNewDoc as well.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xpdlDoc.NameTable);
                nsmgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
                xpdlDoc.LoadXml(xpdl);
                xpdlNewDoc.LoadXml(newXpdlRaw);

                // extract Participants elements
                XmlNode oldParticipants = xpdlDoc.SelectSingleNode(@"//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants", nsmgr);
                XmlNode newParticipants = xpdlNewDoc.SelectSingleNode(@"//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants", nsmgr);

                // If either document lacks a Participants element under
                // WorkflowProcesses/WorkflowProcess, nothing is written and the stored XPDL stays
                // as it was.
                if (oldParticipants == null || newParticipants == null)
                    return;

                // set XPDL with new Participants
                oldParticipants.InnerXml = newParticipants.InnerXml;
                // SetXpdl opens its own transaction only when none is active.
                SetXpdl(processId, xpdlDoc.OuterXml);
            }
            else
            {
                /* no XPDL in database */
                newXpdlRaw = processXpdlManager.ExportProcessToXpdl(processId, userLanguageCode, dateProcessUpdated.ToString("g", new CultureInfo("en-US")), engineXpdlSchemaUrl, false, false, settings);
                SetXpdl(processId, newXpdlRaw);
            }
        }

        /// <summary>
        /// Refreshes the XPDL of a process.
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        /// <param name="userLanguageCode">Language code of the current user.</param>
        /// <param name="engineXpdlSchemaUrl">URL of the XPDL schema.</param>
        /// <param name="settings">Workflow engine settings to use.</param>
        public void RefreshXpdl(int processId, string userLanguageCode, string engineXpdlSchemaUrl, Settings settings)
        {
            // Rebuilds the whole XPDL from the design tables and stores it, whatever was stored
            // before. Unlike RefreshXpdlParticipants, the ProcessXpdlManager here is created from
            // the provider name and connection string, not from the shared DataAccess instance.
            DateTime dateProcessUpdated = DateTime.MinValue;

            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(myDataAccess.ProviderName, myDataAccess.ConnectionString);
            DataSet process = GetProcess(processId, new string[] { DesignEnums.WorkflowProcessColumns.DATE_UPDATE.ToString() }, false);
            if (process.Tables["WFPROCESS"].Rows.Count > 0)
            {
                dateProcessUpdated = DataAccess.GetDateTimeFieldValue(process.Tables["WFPROCESS"].Rows[0], DesignEnums.WorkflowProcessColumns.DATE_UPDATE.ToString(), DateTime.MinValue);
            }
            process.Dispose();
            SetXpdl(processId, processXpdlManager.ExportProcessToXpdl(processId, userLanguageCode, dateProcessUpdated.ToString("g", new CultureInfo("en-US")), engineXpdlSchemaUrl, false, false, settings));
        }

        /// <summary>
        /// Reorders the process workflows of a process.
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        public void ReOrderProcessWorkflow(int processId)
        {
            // Loads the process's activities sorted by DISP_ORDER ascending, so the renumbering
            // follows their current order. ReOrderColumn then rewrites DISP_ORDER, keyed by
            // ID_ACTIVITY. No transaction is opened here, and the process date is not stamped.
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria(DesignEnums.WorkflowActivityColumns.ID_PROCESS.ToString(), processId));
            KeyedList sortColumns = new KeyedList();
            sortColumns.Add(DesignEnums.WorkflowActivityColumns.DISP_ORDER.ToString(), "ASC");

            // NAME and DESCRIPTION are loaded alongside ID_ACTIVITY and DISP_ORDER, the two
            // columns ReOrderColumn is given.
            DataSet processWorkflows = GetProcessWorkflow(0, 0, new[] 
            {
                DesignEnums.WorkflowActivityColumns.ID_ACTIVITY.ToString(), DesignEnums.WorkflowActivityColumns.NAME.ToString(), DesignEnums.WorkflowActivityColumns.DESCRIPTION.ToString(), 
                DesignEnums.WorkflowActivityColumns.DISP_ORDER.ToString()}, sortColumns, filterCriterias, false);
            myDataAccess.ReOrderColumn(DesignEnums.WorkflowActivityColumns.DISP_ORDER.ToString(), new[] { DesignEnums.WorkflowActivityColumns.ID_ACTIVITY.ToString() }, "WFACTIVITY", processWorkflows);
            processWorkflows.Dispose();
        }

        /// <summary>
        /// Sets XML content to the XPDL field.
        /// </summary>
        /// <param name="processId">Identifier of the process to update with XPDL content.</param>
        /// <param name="xpdl">XPDL raw content to be stored.</param>
        public void SetXpdl(int processId, string xpdl)
        {
            // Writes one column of one WFPROCESS row. The row is loaded after the transaction
            // starts, its XPDL_WF is set, and it is sent back through an adapter built on a SELECT
            // of ID_PROCESS and XPDL_WF. A missing process is not an error: an owned transaction
            // is rolled back and the method returns without writing. The process date is not
            // stamped.
            bool ownTransaction = !myDataAccess.IsActiveTransaction;
            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            // The DataSet carries the same two columns the adapter's SELECT names, so the modified
            // row matches the adapter's shape.
            DataSet dataset = GetProcess(processId, new string[] { DesignEnums.WorkflowProcessColumns.ID_PROCESS.ToString(), DesignEnums.WorkflowProcessColumns.XPDL_WF.ToString() }, false);
            if (dataset.Tables["WFPROCESS"].Rows.Count == 0)
            {
                // rollback transaction before returning
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                return;
            }

            try
            {
                // Update Dataset
                dataset.Tables["WFPROCESS"].Rows[0]["XPDL_WF"] = xpdl;

                // Adapter
                string commandText = "SELECT ID_PROCESS, XPDL_WF  FROM WFPROCESS  WHERE ID_PROCESS=@ID_PROCESS";
                DbDataAdapter dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataset, "WFPROCESS");
                dataset.Dispose();
                dataAdapter.Dispose();
            }
            catch
            {
                // rollback transaction before escalating the exception
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }

            // commit transaction if no exception was thrown
            if (ownTransaction)
            {
                myDataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Updates the condition of a transition in the database.
        /// </summary>
        /// <param name="dataSetProcessCondition">DataSet containing the transition condition modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateProcessCondition(System.Data.DataSet dataSetProcessCondition, WorkflowUserIdentity currentUserIdentity)
        {
            // Saves edited transition rows through an adapter whose SELECT is keyed on ID_PROCESS
            // and ID_TRANSITION. It then stamps the process read from ID_PROCESS in the first row
            // of the first table. An empty first table makes Rows[0] throw, and an owned
            // transaction rolls back.
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }
            
            try
            {
                string commandText = "SELECT ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, CONDITION, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE, CONDITION_LANG FROM WFPROCESS_TRANSITION "
                + "WHERE ID_PROCESS=@ID_PROCESS"
                + "   AND ID_TRANSITION=@ID_TRANSITION";

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataSetProcessCondition, "WFPROCESS_TRANSITION");
                UpdateProcessDate(DataAccess.GetInt32FieldValue(dataSetProcessCondition.Tables[0].Rows[0], "ID_PROCESS", -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates a process workflow.
        /// </summary>
        /// <param name="dataSetProcessWorkflow">DataSet containing the modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateProcessWorkflow(System.Data.DataSet dataSetProcessWorkflow, WorkflowUserIdentity currentUserIdentity)
        {
            // A source of -1 means "not a copy", so the three-argument overload checks whether the
            // activity already exists in order to choose between a first insert and an update.
            UpdateProcessWorkflow(dataSetProcessWorkflow, -1, currentUserIdentity);
        }

        /// <summary>
        /// Updates a process workflow.
        /// </summary>
        /// <param name="dataSetProcessWorkflow">DataSet containing the modifications.</param>
        /// <param name="activityIdSource">ID_ACTIVITY of the process workflow to copy.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateProcessWorkflow(System.Data.DataSet dataSetProcessWorkflow, int activityIdSource, WorkflowUserIdentity currentUserIdentity)
        {
            // Saves one activity row and then brings its WFACTIVITY_PARAM rows, and on a copy its
            // WFACTIVITY_NOTIFY rows, into line. One of four paths is chosen from flags computed
            // before the save. Process, activity, application and activity type are all read from
            // the first row of the first table.
            DataSet subWorkflow;
            string commandText;
            // firstInsert: no WFACTIVITY row exists yet for this process and activity. copy:
            // activityIdSource is 0 or more. subFlowModification: a SUBFLOW activity now names a
            // different SUBPROCESS than the stored or source row. modifiedSubFlow: same SUBPROCESS
            // but a different SUBPROCESS_VERSION. The two subflow flags are exclusive.
            var firstInsert = false;
            var copy = false;
            var subFlowModification = false;
            var modifiedSubFlow = false;

            DbDataAdapter dataAdapter = null;
            Hashtable queryParams = new Hashtable();
            
            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                int processId = DataAccess.GetInt32FieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "ID_PROCESS", -1);
                int activityId = DataAccess.GetInt32FieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                int applicationId = DataAccess.GetInt32FieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "ID_APPLICATION", -1);
                string activityType = DataAccess.GetStringFieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "ID_ACTIVITY_TYPE", string.Empty);

                //Verify the ID_ACTIVITY existence
                if (activityIdSource > -1)
                {
                    copy = true;
                }
                else
                {
                    FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
                    filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId));
                    filterCriterias.Add(new FilterCriteria("ID_ACTIVITY", activityId));
                    firstInsert = (CountProcessWorkflow(filterCriterias) == 0);
                }

                // The subprocess comparison applies only to SUBFLOW activities, and only when
                // there is a stored row to compare with: the source activity on a copy, or the
                // existing row on an update. On a first insert, nothing is compared.
                if (activityType == DesignEnums.WorkflowActivityTypes.SUBFLOW.ToString())
                {
                    //Check needed to know if we move from States to Processes or viceversa.
                    if ((copy) || (!firstInsert))
                    {
                        string subProcess = DataAccess.GetStringFieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "SUBPROCESS", string.Empty);
                        int subProcessVersion = DataAccess.GetInt32FieldValue(dataSetProcessWorkflow.Tables[0].Rows[0], "SUBPROCESS_VERSION", -1);

                        commandText = "SELECT SUBPROCESS, SUBPROCESS_VERSION FROM WFACTIVITY "
                            + "WHERE ID_PROCESS=@ID_PROCESS "
                            + "  AND ID_ACTIVITY=@ID_ACTIVITY";

                        queryParams.Add("@ID_PROCESS", processId);
                        // On a copy, the stored values come from the source activity. For example,
                        // with stored SUBPROCESS "A" version 2: incoming "A" version 3 sets
                        // modifiedSubFlow, incoming "B" sets subFlowModification, and "A" version
                        // 2 sets neither. If the stored row is missing, neither flag is set.
                        queryParams.Add("@ID_ACTIVITY", (copy ? activityIdSource : activityId));
                        subWorkflow = myDataAccess.ExecuteQuery(commandText, queryParams, "WFACTIVITY");

                        if (subWorkflow.Tables["WFACTIVITY"].Rows.Count > 0)
                        {
                            string subProcessFrom = DataAccess.GetStringFieldValue(subWorkflow.Tables["WFACTIVITY"].Rows[0], "SUBPROCESS", string.Empty);
                            int subProcessVersionFrom = DataAccess.GetInt32FieldValue(subWorkflow.Tables["WFACTIVITY"].Rows[0], "SUBPROCESS_VERSION", -1);

                            if (subProcess != subProcessFrom)
                            {
                                subFlowModification = true;
                            }
                            else if (subProcessVersion != subProcessVersionFrom) // even if they are the same process, we have to recreate params when version change
                            {
                                modifiedSubFlow = true;
                            }
                        }
                        subWorkflow.Dispose();
                    }

                }
                
                // queryParams held the lookup above, whose @ID_ACTIVITY may be the source activity
                // on a copy. Clearing it makes @ID_ACTIVITY the target activity for the save and
                // for every statement below.
                queryParams.Clear();
                queryParams.Add("@ID_PROCESS",processId);
                queryParams.Add("@ID_ACTIVITY",activityId);
                queryParams.Add("@ID_APPLICATION",applicationId);

                //Loading Dataset
                commandText = "SELECT ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK FROM WFACTIVITY "
                                  + "WHERE ID_ACTIVITY=@ID_ACTIVITY "
                                  + "  AND ID_PROCESS=@ID_PROCESS ";

                // Unlike the other update methods, the adapter here is given the parameter table.
                // ExecuteUpdates then applies the DataSet's pending row changes to WFACTIVITY,
                // before any parameter statement runs.
                dataAdapter = myDataAccess.CreateAdapter(commandText, queryParams, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataSetProcessWorkflow, "WFACTIVITY");

                if (firstInsert)
                {
                    // First insert: the activity gets a RELDATA-mapped row for every application
                    // parameter that has a relevant datum of the same name and data type in the
                    // process. The three names excluded here are exactly the ones the EFORMASPX
                    // branch below inserts itself as TEXT.
                    commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA) "
                                  + "SELECT @ID_PROCESS,@ID_ACTIVITY,WFAPPLICATION_PARAM.NAME,WFAPPLICATION_PARAM.DIRECTION,'RELDATA',WFRELDATA.ID_RELDATA FROM WFAPPLICATION_PARAM,WFRELDATA, WFPROCESS_RELDATA "
                                  + "WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA "
                                  + "  AND WFAPPLICATION_PARAM.NAME=WFRELDATA.NAME"
                                  + "  AND WFAPPLICATION_PARAM.ID_APPLICATION=@ID_APPLICATION"
                                  + "  AND WFAPPLICATION_PARAM.NAME NOT IN('FORM_URL', 'CURRENT_ACTION', 'CURRENT_REQUEST') " //eforms hard coded parameters to not be inserted
                                  + "  AND WFAPPLICATION_PARAM.ID_DATATYPE = WFRELDATA.ID_DATATYPE " // in case we try to map a relucial data with different ID_DATATYPE 
                                  + "  AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";

                    myDataAccess.ExecuteNonQuery(commandText, queryParams);

                    //Check if the application is a System workflow and we need to insert the default mapped values
                    DataSet application = GetApplication(applicationId);
                    // Only an application whose NAME is exactly EFORMASPX gets the three fixed IN
                    // parameters, with VALUE_TEXT holding the placeholder tokens shown. A missing
                    // application row skips them.
                    if (application.Tables["WFAPPLICATION"].Rows.Count > 0 && DataAccess.GetStringFieldValue(application.Tables["WFAPPLICATION"].Rows[0], "NAME", string.Empty).Equals("EFORMASPX"))
                    {
                        //Defautl Mapped Params.
                        commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,VALUE_TEXT) "
                                      + "VALUES (@ID_PROCESS,@ID_ACTIVITY,'FORM_URL','IN','TEXT','<WF_PROCESS_FORM_URL>')";

                        myDataAccess.ExecuteNonQuery(commandText, queryParams);

                        commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,VALUE_TEXT) "
                         + "VALUES (@ID_PROCESS,@ID_ACTIVITY,'CURRENT_ACTION','IN','TEXT','<WF_ACTIVITY_NAME>')";

                        myDataAccess.ExecuteNonQuery(commandText, queryParams);

                        commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,VALUE_TEXT) "
                         + "VALUES (@ID_PROCESS,@ID_ACTIVITY,'CURRENT_REQUEST','IN','TEXT','<WF_PROCESS_INST_ID>')";

                        myDataAccess.ExecuteNonQuery(commandText, queryParams);
                    }
                    application.Dispose();
                    
                    // Runs last, so parameters flagged DEFAULT='Y' and REQUIRED='N' are added as
                    // TEXT only when no row of that name was inserted above. DEFAULT goes through
                    // EncloseReservedKeyword because it is a reserved SQL word.
                    commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO) "
                                  + "SELECT @ID_PROCESS,@ID_ACTIVITY,NAME,DIRECTION,'TEXT' FROM WFAPPLICATION_PARAM "
                                  + "WHERE ID_APPLICATION=@ID_APPLICATION AND " + myDataAccess.DbmsNativeSql.EncloseReservedKeyword("DEFAULT") + "='Y' AND REQUIRED='N' "
                                  + "AND NAME NOT IN ( "
                                  + "	SELECT PARAM "
                                  + "	FROM WFACTIVITY_PARAM "
                                  + "	WHERE ID_PROCESS= @ID_PROCESS "
                                  + "	AND ID_ACTIVITY=@ID_ACTIVITY )";

                    myDataAccess.ExecuteNonQuery(commandText, queryParams);
                    
                }
                else if (copy)
                {
                    // Copy: the source activity's notifications are duplicated under the target
                    // activity with the same NUM_NOTIFY values.
                    queryParams.Add("@ID_ACTIVITY_SOURCE", activityIdSource);
                    
                    commandText = "INSERT INTO WFACTIVITY_NOTIFY(ID_PROCESS,ID_ACTIVITY,NUM_NOTIFY,MAPTO,ID_PARTICIPANT,ID_PROCESS_NOTIFY,ID_ACTIVITY_NOTIFY,EMAILS_ADDR,ID_NOTIFY_TYPE,CONDITION,CONDITION_LANG,ID_RELDATA,ID_RELDATA_TEMPLATE) "
                                   + "SELECT ID_PROCESS,@ID_ACTIVITY,NUM_NOTIFY,MAPTO,ID_PARTICIPANT,ID_PROCESS_NOTIFY,ID_ACTIVITY_NOTIFY,EMAILS_ADDR,ID_NOTIFY_TYPE,CONDITION,CONDITION_LANG,ID_RELDATA,ID_RELDATA_TEMPLATE FROM WFACTIVITY_NOTIFY "
                                   + "WHERE WFACTIVITY_NOTIFY.ID_PROCESS= @ID_PROCESS "
                                   + "  AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY_SOURCE";

                    myDataAccess.ExecuteNonQuery(commandText, queryParams);

                    // With a changed subprocess version, only the source parameters whose names
                    // are relevant data of the subprocess with a non-null DIRECTION are copied.
                    // With a different subprocess, no parameters are copied at all. Otherwise
                    // every source parameter is copied unchanged.
                    if (modifiedSubFlow)
                    {
                        commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG) "
                            + "SELECT ID_PROCESS,@ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG "
                            + "FROM WFACTIVITY_PARAM "
                            + "WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS "
                            + "  AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY_SOURCE "
                            + "  AND WFACTIVITY_PARAM.PARAM IN (" 
                            + "    SELECT WFRELDATA.NAME FROM WFRELDATA, WFPROCESS_RELDATA"
                            + "    WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA "
                            + "      AND WFPROCESS_RELDATA.DIRECTION IS NOT NULL "
                            + "      AND WFPROCESS_RELDATA.ID_PROCESS=@ID_SUBPROCESS "
                            + "  )";
                        ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(myDataAccess);
                        // The subprocess identifier is looked up for the target processId and
                        // activityId. This runs after the WFACTIVITY row has been saved above.
                        queryParams.Add("@ID_SUBPROCESS", processDefinitionsManager.GetSubProcessActivityProcessIdentifier(processId, activityId));
                        
                        myDataAccess.ExecuteNonQuery(commandText, queryParams);
                    }
                    else if (!subFlowModification) 
                    { 
                        commandText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG) "
                                  + "SELECT ID_PROCESS,@ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG FROM WFACTIVITY_PARAM "
                                  + "WHERE WFACTIVITY_PARAM.ID_PROCESS= @ID_PROCESS "
                                  + "  AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY_SOURCE";

                        myDataAccess.ExecuteNonQuery(commandText, queryParams);
                    }
                }
                else if (modifiedSubFlow)
                {
                    // Update with only the subprocess version changed: rows of this activity whose
                    // name is not a relevant datum of the subprocess with a non-null DIRECTION are
                    // removed. Matching rows keep their mappings.
                    commandText = "DELETE FROM WFACTIVITY_PARAM"
                       + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                       + "   AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY"
                       + "   AND WFACTIVITY_PARAM.PARAM NOT IN (" 
                       + "    SELECT WFRELDATA.NAME FROM WFRELDATA, WFPROCESS_RELDATA"
                       + "    WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA "
                       + "      AND WFPROCESS_RELDATA.DIRECTION IS NOT NULL "
                       + "      AND WFPROCESS_RELDATA.ID_PROCESS=@ID_SUBPROCESS "
                       + "  )";

                    ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(myDataAccess);
                    queryParams.Add("@ID_SUBPROCESS", processDefinitionsManager.GetSubProcessActivityProcessIdentifier(processId, activityId));
                    myDataAccess.ExecuteNonQuery(commandText, queryParams);
                }
                else if (subFlowModification)
                {
                    // Update to a different subprocess: every parameter row of the activity is
                    // removed, and none is recreated here.
                    commandText = "DELETE FROM WFACTIVITY_PARAM"
                        + " WHERE ID_PROCESS=@ID_PROCESS"
                        + "   AND ID_ACTIVITY=@ID_ACTIVITY";

                    myDataAccess.ExecuteNonQuery(commandText, queryParams);
                }

                // Reached on every path, including a plain update that sets none of the flags. The
                // stamp joins the transaction that is already open.
                UpdateProcessDate(processId, currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates an activity.
        /// </summary>
        /// <param name="dsActivity">DataSet containing the modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateActivity(System.Data.DataSet dsActivity, WorkflowUserIdentity currentUserIdentity)
        {
            // Performs the same WFACTIVITY save as UpdateProcessWorkflow, but with no parameter or
            // notification maintenance. The adapter is built without a parameter table, and the
            // process to stamp is read from the first row.
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string commandText = "SELECT ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK FROM WFACTIVITY "
                + "WHERE ID_ACTIVITY=@ID_ACTIVITY"
                + "  AND ID_PROCESS=@ID_PROCESS";

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dsActivity, "WFACTIVITY");
                UpdateProcessDate(DataAccess.GetInt32FieldValue(dsActivity.Tables[0].Rows[0], "ID_PROCESS", -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates the process date of the specified process.
        /// The DATE_UPDATE value will be updated to the UTC Now value and ID_USER_UPDATE to the identifier of the user identified by the currentUserIdentity parameter.
        /// </summary>
        /// <param name="processId">Identifier of process to update.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateProcessDate(int processId, WorkflowUserIdentity currentUserIdentity)
        {
            // Loads the full WFPROCESS row, sets DATE_UPDATE to the current UTC time and
            // ID_USER_UPDATE to the user's id, and writes the row back through an adapter built on
            // the same SELECT text. Other write methods call it while their transaction is open,
            // so ownTransaction is false there and the stamp becomes part of their work.
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string commandText = "SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
                Hashtable commandParameters = new Hashtable { {"@ID_PROCESS", processId}};
                DataSet dataset = myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS");

                // A missing row, such as processId -1 from a failed field read, is not an error.
                // An owned transaction is rolled back and the method returns. A caller's
                // transaction is left open, so the caller's other changes still commit.
                if (dataset.Tables[0].Rows.Count == 0)
                {
                    if (ownTransaction)
                    {
                        myDataAccess.RollbackTransaction();
                    }
                    return;
                }

                dataset.Tables["WFPROCESS"].Rows[0][DesignEnums.WorkflowProcessColumns.DATE_UPDATE.ToString()] = DateTime.UtcNow;
                // UserId is read here, so currentUserIdentity must not be null. A null identity
                // throws inside the try block, which rolls back an owned transaction.
                dataset.Tables["WFPROCESS"].Rows[0][DesignEnums.WorkflowProcessColumns.ID_USER_UPDATE.ToString()] = currentUserIdentity.UserId;

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);
                myDataAccess.ExecuteUpdates(dataAdapter, dataset, "WFPROCESS");

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates an activity parameter in the database.
        /// </summary>
        /// <param name="dataSetActivityParameter">DataSet containing the modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateActivityParameter(DataSet dataSetActivityParameter, WorkflowUserIdentity currentUserIdentity)
        {
            // The process to stamp is taken from ID_PROCESS in the first row of the first table,
            // falling back to -1.
            this.UpdateActivityParameter(DataAccess.GetInt32FieldValue(dataSetActivityParameter.Tables[0].Rows[0], "ID_PROCESS", -1), dataSetActivityParameter, currentUserIdentity);
        }

        /// <summary>
        /// Saves activity parameter rows through an adapter keyed on ID_PROCESS, ID_ACTIVITY and
        /// PARAM. It then stamps processId, which the caller supplies rather than having it read
        /// from the rows.
        /// </summary>
        public void UpdateActivityParameter(int processId, DataSet dataSetActivityParameter, WorkflowUserIdentity currentUserIdentity)
        {
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string commandText = "SELECT ID_PROCESS, ID_ACTIVITY, PARAM, DIRECTION, MAPTO, ID_RELDATA, VALUE_TEXT, ID_RELDATA_DEFAULT, PARAM_LANG FROM WFACTIVITY_PARAM "
                    + "WHERE ID_PROCESS=@ID_PROCESS"
                    + "   AND ID_ACTIVITY=@ID_ACTIVITY"
                    + "   AND PARAM=@PARAM";

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataSetActivityParameter, "WFACTIVITY_PARAM");
                UpdateProcessDate(processId, currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates an activity notification in the database.
        /// </summary>
        /// <param name="dataSetActivityNotification">DataSet containing the modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateActivityNotification(DataSet dataSetActivityNotification, WorkflowUserIdentity currentUserIdentity)
        {
            // Saves notification rows through an adapter keyed on ID_PROCESS, ID_ACTIVITY and
            // NUM_NOTIFY, then stamps the process from the first row.
            // GetNewActivityNotificationsIdentifier computes the next NUM_NOTIFY for an activity.
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string commandText = "SELECT ID_PROCESS, ID_ACTIVITY, NUM_NOTIFY, MAPTO, ID_NOTIFY_TYPE, ID_PARTICIPANT, ID_PROCESS_NOTIFY, ID_ACTIVITY_NOTIFY, EMAILS_ADDR, CONDITION, ID_RELDATA, ID_RELDATA_TEMPLATE, CONDITION_LANG FROM WFACTIVITY_NOTIFY "
                    + "WHERE ID_PROCESS=@ID_PROCESS"
                    + "   AND ID_ACTIVITY=@ID_ACTIVITY"
                    + "   AND NUM_NOTIFY=@NUM_NOTIFY";

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataSetActivityNotification, "WFACTIVITY_NOTIFY");
                UpdateProcessDate(DataAccess.GetInt32FieldValue(dataSetActivityNotification.Tables[0].Rows[0], "ID_PROCESS", -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates a process transition in the database.
        /// </summary>
        /// <param name="dataSetProcessTransition">DataSet containing the modifications.</param>
        /// <param name="currentUserIdentity">User identity everything was done as.</param>
        public void UpdateProcessTransition(DataSet dataSetProcessTransition, WorkflowUserIdentity currentUserIdentity)
        {
            // Unlike UpdateProcessCondition, the adapter's SELECT here is keyed on ID_PROCESS
            // together with ID_ACTIVITY_FROM and ID_ACTIVITY_TO, not on ID_TRANSITION.
            DbDataAdapter dataAdapter = null;

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string commandText = "SELECT ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, CONDITION, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE, CONDITION_LANG FROM WFPROCESS_TRANSITION "
                    + "WHERE ID_ACTIVITY_FROM=@ID_ACTIVITY_FROM"
                    + "   AND ID_ACTIVITY_TO=@ID_ACTIVITY_TO"
                    + "   AND ID_PROCESS=@ID_PROCESS";

                dataAdapter = myDataAccess.CreateAdapter(commandText, true);

                myDataAccess.ExecuteUpdates(dataAdapter, dataSetProcessTransition, "WFPROCESS_TRANSITION");
                UpdateProcessDate(DataAccess.GetInt32FieldValue(dataSetProcessTransition.Tables[0].Rows[0], "ID_PROCESS", -1), currentUserIdentity);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
            finally
            {
                dataAdapter?.Dispose();
            }
        }

        /// <summary>
        /// Updates an activity parameter in the database from the Manage Application Parameter View
        /// </summary>
        /// <param name="processId">Identifier of the process to apply parameter mapping.</param>
        /// <param name="applicationId">Identifier of the application containing the process.</param>
        /// <param name="columnName">Name of the column to update.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        public void UpdateProcessParameter(int processId, int applicationId, string columnName, string value, FilterCriteriaCollection filterCriterias)
        {
            // columnName is matched case-insensitively against the nine WFACTIVITY_PARAM columns,
            // and the array's own spelling is what gets concatenated into the UPDATE. For example,
            // "value_text" becomes VALUE_TEXT. Any other name throws ArgumentException before a
            // transaction starts. The value itself always travels as @NEW_VALUE.
            string[] parameterColumns = { "ID_PROCESS", "ID_ACTIVITY", "PARAM", "DIRECTION", "MAPTO", "ID_RELDATA", "VALUE_TEXT", "ID_RELDATA_DEFAULT", "PARAM_LANG" };
            string column = Array.Find(parameterColumns, name => string.Equals(name, columnName, StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                throw new ArgumentException("Unknown activity parameter column.", nameof(columnName));
            }

            bool ownTransaction = !myDataAccess.IsActiveTransaction;

            if (ownTransaction)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                Hashtable commandParameters = new Hashtable
                {
                    {"@ID_PROCESS", processId},
                    {"@ID_APPLICATION", applicationId},
                    {"@NEW_VALUE", value}
                };

                // Applies to every activity of the process that uses the application, narrowed
                // further by the caller's criteria, which are appended with AND. The process date
                // is not stamped.
                string commandText = "UPDATE WFACTIVITY_PARAM SET WFACTIVITY_PARAM." + column + "=@NEW_VALUE"
                                     + " WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS"
                                     + "   AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT WFACTIVITY.ID_ACTIVITY FROM WFACTIVITY WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND WFACTIVITY.ID_APPLICATION=@ID_APPLICATION) "
                                     + myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

                myDataAccess.ExecuteNonQuery(commandText, commandParameters);

                if (ownTransaction)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the ProcessWorkflowsManager class.
        /// </summary>
        /// <param name="providerName">The .NET provider name.</param>
        /// <param name="connectionString">The database connection to use.</param>
        public ProcessWorkflowsManager(string providerName, string connectionString)
        {
            // The DataAccess is created here, so its transaction state belongs to this manager
            // alone.
            this.myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the ProcessWorkflowsManager class.
        /// </summary>
        /// <param name="myDataAccess">The data access object to use.</param>
        public ProcessWorkflowsManager(DataAccess myDataAccess)
        {
            // Shares the caller's DataAccess. A transaction already open on it is joined by every
            // write method here rather than started anew.
            this.myDataAccess = myDataAccess;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a database transaction.
        /// </summary>
        public void BeginTransaction()
        {
            // Starts a transaction only when none is open. A second call while one is active does
            // nothing, so calls do not nest.
            if (!this.myDataAccess.IsActiveTransaction)
            {
                this.myDataAccess.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits a database transaction.
        /// </summary>
        public void CommitTransaction()
        {
            // Commits only when a transaction is open; otherwise the call does nothing.
            if (this.myDataAccess.IsActiveTransaction)
            {
                this.myDataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Count process instances that match the filter criteria.
        /// </summary>
        /// <param name="filterCriterias">The filter criteria.</param>
        /// <returns>The total number of process instances that match the filter criteria.</returns>
        public int CountInstanceNumber(FilterCriteriaCollection filterCriterias)
        {
            // Counts WFACTIVITY_INST rows, which are activity instances, matching the criteria.
            // The criteria start with WHERE because the statement has none, and the fallback
            // result is 0.
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT COUNT(ID_ACTIVITY_INST) FROM WFACTIVITY_INST";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0);
        }

        /// <summary>
        /// Counts the process workflows that match the filter criteria.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Number of process workflows that match the filter criteria.</returns>
        public int CountProcessWorkflow(FilterCriteriaCollection filterCriterias)
        {
            // Counts WFACTIVITY rows matching the criteria, with 0 as the fallback.
            // UpdateProcessWorkflow treats a zero count for a process and activity pair as a first
            // insert. ProcessWorkflowExists and IsProcessWorkflowDeletionAllowed are built on this
            // count.
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT COUNT(ID_ACTIVITY) FROM WFACTIVITY";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0);
        }

        /// <summary>
        /// Counts the process transitions that match the filter criteria.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Number of process transitions that match the filter criteria.</returns>
        public int CountProcessTransitions(FilterCriteriaCollection filterCriterias)
        {
            Hashtable commandParameters = new Hashtable();
            // Same scheme as CountProcessWorkflow, over WFPROCESS_TRANSITION.
            string commandText = "SELECT COUNT(ID_TRANSITION) FROM WFPROCESS_TRANSITION";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0);
        }

        /// <summary>
        /// Retrieve all processes.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve the data from (starts at 1).</param> 
        /// <param name="pageSize">The number of rows per page.</param>
        /// <param name="selectedColumns">The array of columns to be included in the resultset.</param>
        /// <param name="sortColumns">The column names used for sorting and the associated sort order.</param>
        /// <param name="filterCriterias">The filter criteria.</param>
        /// <returns>All the processes.</returns>
        private DataSet GetProcesses(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            // Builds a SELECT over WFPROCESS with every column when selectedColumns is null, or
            // with the listed ones through BuildSelectStatement. pageNumber and pageSize are
            // passed to ExecuteQuery; GetProcess passes 0 for both.
            string selectText;
            Hashtable commandParameters = new Hashtable();
            Hashtable selectParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "WFPROCESS.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    // Column names are used as Hashtable keys, so a repeated name throws
                    // ArgumentException, and enumeration order is not guaranteed to follow the
                    // caller's order.
                    selectParameters.Add(selectedColumn, null);
                }

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFPROCESS";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            if (sortColumns != null)
            {
                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS", pageNumber, pageSize);
        }

        /// <summary>
        /// Gets the process data select.
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        /// <param name="processWorkflowId">Identifier of the process workflow.</param>
        /// <param name="datatypeId">Identifier of the datatype.</param>
        /// <param name="currentParamName">Parameter that is currently selected.</param>
        /// <returns>DataSet containing the retrieved data.</returns>
        public DataSet GetProcessDataSelect(int processId, int processWorkflowId, string datatypeId, string currentParamName)
        {
            // Lists the relevant data of one data type in the process that the activity does not
            // already use in a non-IN RELDATA mapping. It also includes the datum currently mapped
            // to currentParamName. PARAM names the activity's non-IN parameter that points at each
            // datum, or is null when none does.
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT ID_RELDATA FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND MAPTO='RELDATA' AND DIRECTION<>'IN'";
            // The statement assigned just above is never run on its own; it is embedded here as
            // the NOT IN subquery.
            commandText = "SELECT T1.ID_RELDATA, NAME, "
                + "(SELECT PARAM FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND ID_RELDATA=T1.ID_RELDATA AND DIRECTION<>'IN') AS PARAM FROM WFRELDATA,WFPROCESS_RELDATA T1 WHERE WFRELDATA.ID_RELDATA=T1.ID_RELDATA AND T1.ID_PROCESS=@ID_PROCESS AND WFRELDATA.ID_DATATYPE=@ID_DATATYPE "
                + "AND (T1.ID_RELDATA NOT IN (" + commandText + ") OR T1.ID_RELDATA=(SELECT ID_RELDATA FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND PARAM=@PARAM)) "
                + "ORDER BY NAME";

            commandParameters.Add("@ID_PROCESS", processId);
            commandParameters.Add("@ID_ACTIVITY", processWorkflowId);
            commandParameters.Add("@ID_DATATYPE", datatypeId);
            commandParameters.Add("@PARAM", currentParamName);


            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFRELDATA");
        }

        /// <summary>
        /// Retrieves the processes from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process to retrieve.</param>
        /// <param name="selectedColumns">The array of columns to be included in the resultset.</param>
        /// <returns>A DataSet containing the retrieved processes (Process and DataTypes data).</returns>
        public DataSet GetProcess(int processId, string[] selectedColumns, bool includeRelations)
        {
            // A single-process lookup through GetProcesses with no sort and paging arguments 0 and
            // 0. The returned table is named WFPROCESS.
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId));
            return GetProcesses(0, 0, selectedColumns, null, filterCriterias);
        }

        /// <summary>
        /// Retrieves the process folders from the database.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved folders.</returns>
        public DataSet GetProcessFolders(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            string selectText;
            Hashtable commandParameters = new Hashtable();
            Hashtable selectParameters = new Hashtable();

            // Same column handling as GetProcesses, including the Hashtable rule on repeated
            // names.
            if (selectedColumns == null)
            {
                selectText = "WFFOLDER.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    selectParameters.Add(selectedColumn, null);
                }

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFFOLDER";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFFOLDER");
        }

        /// <summary>
        /// Retrieves the process workflows from the database.
        /// </summary>
        /// <param name="pageNumber">Page number to retrieve the data from (starts at 1).</param>
        /// <param name="pageSize">Number of rows per page.</param>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="sortColumns">Column names used for sorting and the associated sort order.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <param name="includeTransitions">Indicates whether or not to include the transitions.</param>
        /// <returns>A DataSet containing the retrieved process workflows.</returns>
        public DataSet GetProcessWorkflow(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, bool includeTransitions)
        {
            // Builds the activity query and translates a few requested names. "*" and ID_ACTIVITY
            // are qualified with WFACTIVITY. ID_PARTICIPANT_TYPE, ID_PARTICIPANT_ROLE and
            // GLOBAL_SCOPE become correlated subqueries through the activity's participant in the
            // same process. Any other name passes through unchanged.
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            if (selectedColumns == null)
            {
                selectText = "WFACTIVITY.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectParameters.Add("WFACTIVITY.*", null);
                            break;
                        case "ID_ACTIVITY":
                            selectParameters.Add("WFACTIVITY.ID_ACTIVITY", null);
                            break;
                        case "ID_PARTICIPANT_TYPE":
                            selectParameters.Add("ID_PARTICIPANT_TYPE",
                                        "(SELECT ID_PARTICIPANT_TYPE FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFACTIVITY.ID_PROCESS)");
                            break;
                        case "ID_PARTICIPANT_ROLE":
                            selectParameters.Add("ID_PARTICIPANT_ROLE",
                                        "(SELECT ID_PARTICIPANT_ROLE FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFACTIVITY.ID_PROCESS)");
                            break;
                        case "GLOBAL_SCOPE":
                            selectParameters.Add("GLOBAL_SCOPE",
                                        "(SELECT GLOBAL_SCOPE FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFACTIVITY.ID_PROCESS)");
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFACTIVITY";

            // The caller's criterion is changed in place and keeps the qualified field after the
            // call. A caller that reuses the collection for another table has to set SqlField
            // again, as DeleteProcessWorkflow does.
            if (filterCriterias.Contains("ID_ACTIVITY"))
            {
                filterCriterias["ID_ACTIVITY"].SqlField = "WFACTIVITY.ID_ACTIVITY";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            if (sortColumns != null)
            {
                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }

            DataSet dataSet = this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY", pageNumber, pageSize);

            // Transitions are added only when requested and when the filter builder produced a
            // parameter named @FILTER_ID_PROCESS, which the second query reuses. Without an
            // ID_PROCESS criterion, the DataSet holds only WFACTIVITY.
            if (includeTransitions == false || commandParameters.Contains("@FILTER_ID_PROCESS") == false)
            {
                return dataSet;
            }

            // The first half labels both ends of each transition by activity name. The UNION half
            // covers transitions with no target activity and labels the target N'END'.
            // FillTableFromQuery adds the result to the same DataSet as a WFPROCESS_TRANSITION
            // table.
            commandText = "SELECT ID_ACTIVITY_FROM, ID_ACTIVITY_TO, WFACTIVITY_FROM.NAME NAME_FROM, "
                        + "WFACTIVITY_TO.NAME NAME_TO "
                        + "FROM WFPROCESS_TRANSITION, WFACTIVITY WFACTIVITY_FROM, WFACTIVITY WFACTIVITY_TO "
                        + "WHERE WFPROCESS_TRANSITION.ID_PROCESS = @FILTER_ID_PROCESS "
                        + "AND WFPROCESS_TRANSITION.ID_ACTIVITY_FROM = WFACTIVITY_FROM.ID_ACTIVITY "
                        + "AND WFPROCESS_TRANSITION.ID_PROCESS = WFACTIVITY_FROM.ID_PROCESS "
                        + "AND WFPROCESS_TRANSITION.ID_PROCESS = WFACTIVITY_TO.ID_PROCESS "
                        + "AND WFPROCESS_TRANSITION.ID_ACTIVITY_TO = WFACTIVITY_TO.ID_ACTIVITY "
                        + "UNION SELECT ID_ACTIVITY_FROM, ID_ACTIVITY_TO, WFACTIVITY_FROM.NAME NAME_FROM, N'END' NAME_TO FROM WFPROCESS_TRANSITION, WFACTIVITY WFACTIVITY_FROM WHERE WFPROCESS_TRANSITION.ID_PROCESS = @FILTER_ID_PROCESS "
                        + "AND WFPROCESS_TRANSITION.ID_ACTIVITY_FROM = WFACTIVITY_FROM.ID_ACTIVITY "
                        + "AND WFPROCESS_TRANSITION.ID_PROCESS = WFACTIVITY_FROM.ID_PROCESS "
                        + "AND WFPROCESS_TRANSITION.ID_ACTIVITY_TO IS NULL";

            this.myDataAccess.FillTableFromQuery(commandText, commandParameters, dataSet, "WFPROCESS_TRANSITION");
            return dataSet;
        }

        /// <summary>
        /// Retrieves the process transitions from the database.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="sortColumns">Column names used for sorting and the associated sort order.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved process transitions.</returns>
        public DataSet GetProcessTransitions(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            // Uses the same column translation scheme as GetProcessWorkflow. ACTIVITY_NAME_TO
            // becomes a subquery that reads the target activity's name within the target process,
            // ID_PROCESS_TO.
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            if (selectedColumns == null)
            {
                selectText = "WFPROCESS_TRANSITION.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectParameters.Add("WFPROCESS_TRANSITION.*", null);
                            break;
                        case "ID_TRANSITION":
                            selectParameters.Add("WFPROCESS_TRANSITION.ID_TRANSITION", null);
                            break;
                        case "ACTIVITY_NAME_TO":
                            selectParameters.Add("ACTIVITY_NAME_TO", "( SELECT NAME FROM WFACTIVITY WHERE WFACTIVITY.ID_ACTIVITY = WFPROCESS_TRANSITION.ID_ACTIVITY_TO AND ID_PROCESS = WFPROCESS_TRANSITION.ID_PROCESS_TO )");
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFPROCESS_TRANSITION";

            if (filterCriterias.Contains("ID_ACTIVITY"))
            {
                filterCriterias["ID_ACTIVITY"].SqlField = "WFPROCESS_TRANSITION.ID_TRANSITION";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            if (sortColumns != null)
            {
                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_TRANSITION");
        }

        #region Begin Blocking 
        /// <summary>
        /// Gets the available Starting point of a synchronization strip of actions
        /// </summary>
        /// <param name="processId">Identifier of the current process</param>
        /// <param name="routeActivityId">Identifier of the current parallel route activity</param>
        /// <param name="selectedBeginBlockActivityId">Identifier of the selected begin block activity</param>
        /// <returns>All the available activities that belongs to the current process and do not have an active block end</returns>
        public DataSet GetAvailableBeginBlockActivities(int processId, int routeActivityId, int? selectedBeginBlockActivityId = null)
        {
            // Offers the process's activities, other than the route activity itself, that no
            // activity yet uses as ID_ACTIVITY_BLOCK. A given selectedBeginBlockActivityId stays
            // offered even though it is already in use. For example, with activities 1 to 4 and
            // activity 4 having ID_ACTIVITY_BLOCK 2: route 4 with no selection offers 1 and 3;
            // with selection 2 it offers 1, 2 and 3.
            string commandText = @"SELECT ID_ACTIVITY, NAME FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS "
                                   +"  AND ID_ACTIVITY<>@ID_ACTIVITY "
                                   +"  AND ID_ACTIVITY NOT IN (SELECT ID_ACTIVITY_BLOCK FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_BLOCK IS NOT NULL"
                                                               + (selectedBeginBlockActivityId.HasValue ? " AND ID_ACTIVITY_BLOCK<>@ID_ACTIVITY_BLOCK" : string.Empty) + ") ORDER BY NAME ASC";
            // @ID_ACTIVITY_BLOCK is always added, even as null, but the SQL refers to it only when
            // a value was given.
            return this.myDataAccess.ExecuteQuery(commandText, new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", routeActivityId }, { "@ID_ACTIVITY_BLOCK", selectedBeginBlockActivityId } }, "WFACTIVITY");
        }
        #endregion Begin Blocking 

        #region ACTIVITY NOTIFICATIONS
        /// <summary>
        /// Notifications are inner-joined to WFNOTIFY_TYPE, so a row whose type is missing from
        /// that table is not returned. Criteria are appended with AND because the join already
        /// opened the WHERE clause. Without a sort, rows follow the notification type's DISP_ORDER.
        /// </summary>
        public DataSet GetActivityNotifications(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            if (selectedColumns == null)
            {
                selectText = "WFACTIVITY_NOTIFY.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectParameters.Add("WFACTIVITY_NOTIFY.*", null);
                            break;
                        case "ID_NOTIFY_TYPE":
                            selectParameters.Add("WFNOTIFY_TYPE.ID_NOTIFY_TYPE", null);
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFACTIVITY_NOTIFY, WFNOTIFY_TYPE WHERE WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE=WFNOTIFY_TYPE.ID_NOTIFY_TYPE";

            if (filterCriterias.Contains("ID_NOTIFY_TYPE"))
            {
                filterCriterias["ID_NOTIFY_TYPE"].SqlField = "WFNOTIFY_TYPE.ID_NOTIFY_TYPE";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            if (sortColumns != null)
            {
                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }
            else
            {
                commandText += " ORDER BY WFNOTIFY_TYPE.DISP_ORDER";
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_NOTIFY");
        }
        #endregion ACTIVITY NOTIFICATIONS

        #region ACTIVITY NOTIFICATION TYPES
        /// <summary>
        /// Same select handling as GetActivityNotifications, over WFNOTIFY_TYPE alone. The criteria
        /// open the WHERE clause here, and the default order is again DISP_ORDER.
        /// </summary>
        public DataSet GetActivityNotificationTypes(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            if (selectedColumns == null)
            {
                selectText = "WFNOTIFY_TYPE.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    if (selectedColumn == "*")
                    {
                        selectParameters.Add("WFNOTIFY_TYPE.*", null);
                    }
                    else
                    {
                        selectParameters.Add(selectedColumn, null);
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFNOTIFY_TYPE";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            if (sortColumns != null)
            {
                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }
            else
            {
                commandText += " ORDER BY WFNOTIFY_TYPE.DISP_ORDER";
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFNOTIFY_TYPE");
        }
        #endregion ACTIVITY NOTIFICATION TYPES      


        #region ACTIVITY PARAMETER
        /// <summary>
        /// Retrieves the process workflows from the database.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="sortColumns">Column names used for sorting and the associated sort order.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved process workflows.</returns>
        public DataSet GetActivityParameters(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            // Requesting NUM_PARAM switches the query to WFAPPLICATION_PARAM, with the criteria
            // applied as given; IsActivityParameterDeletionAllowed uses this to read an
            // application parameter's REQUIRED flag. Otherwise WFACTIVITY_PARAM is queried and
            // criteria are applied one by one with special cases. DEFAULT is enclosed as a
            // reserved word, and RELDATA_NAME becomes a subquery for the mapped datum's name.
            string selectText;
            bool numParam = false;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                KeyedList selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "DEFAULT":
                            selectParameters.Add(this.myDataAccess.DbmsNativeSql.EncloseReservedKeyword(selectedColumn), null);
                            break;
                        case "ID_ACTIVITY":
                            selectParameters.Add("WFACTIVITY_PARAM.ID_ACTIVITY", null);
                            break;
                        case "NUM_PARAM":
                            numParam = true;
                            selectParameters.Add(selectedColumn, null);
                            break;
                        case "RELDATA_NAME":
                            selectParameters.Add("RELDATA_NAME",
                                "(SELECT NAME FROM WFRELDATA WHERE ID_RELDATA = WFACTIVITY_PARAM.ID_RELDATA)");
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            StringBuilder commandText = new StringBuilder();
            if (numParam == true)
            {
                commandText.Append("SELECT " + selectText + " FROM WFAPPLICATION_PARAM");
                commandText.Append(this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE"));
            }
            else
            {
                commandText.Append("SELECT " + selectText + " FROM WFACTIVITY_PARAM");
                // operand starts as WHERE and becomes AND after the first condition actually
                // written, so skipped ID_APPLICATION entries never leave a dangling keyword.
                string operand = " WHERE";
                for (int i = 0; i < filterCriterias.Count; i++)
                {
                    FilterCriteria filterCriteria = filterCriterias[i];
                    // A REQUIRED criterion becomes a PARAM IN test, or NOT IN for the value "N",
                    // against the application's REQUIRED='Y' parameters. The application is read
                    // from the ID_APPLICATION criterion, which must then be present. For example,
                    // REQUIRED "N" with ID_APPLICATION 7 appends " WHERE PARAM NOT IN ( SELECT
                    // NAME ... ID_APPLICATION=@REQUIRED_ID_APPLICATION AND REQUIRED='Y')" with 7
                    // bound.
                    if (filterCriteria.Name == "REQUIRED")
                    {
                        commandParameters["@REQUIRED_ID_APPLICATION"] = filterCriterias["ID_APPLICATION"].Value;
                        commandText.Append(operand + " PARAM" + ((filterCriteria.Value.ToString() == "N") ? " NOT" : "") + " IN ( SELECT NAME FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION=@REQUIRED_ID_APPLICATION AND REQUIRED='Y')");
                        operand = " AND";
                    }
                    else if (filterCriteria.Name != "ID_APPLICATION")
                    {
                        commandText.Append(this.myDataAccess.BuildFilterCriteria(commandParameters, filterCriteria, operand));
                        operand = " AND";
                    }
                }
            }
            if (sortColumns != null)
            {
                commandText.Append(this.myDataAccess.BuildOrderByStatement(sortColumns));
            }
            return this.myDataAccess.ExecuteQuery(commandText.ToString(), commandParameters, "WFACTIVITY_PARAM");
        }
        #endregion ACTIVITY PARAMETER

        #region ACTIVITY ASSIGN TYPES
        public DataSet GetActivityAssignTypes()
        {
            // Returns the assignment types in their display order.
            string commandText = "SELECT ID_ASSIGN_TYPE, DISP_ORDER FROM WFACTIVITY_ASSIGN_TYPE ORDER BY DISP_ORDER";
            return this.myDataAccess.ExecuteQuery(commandText, "WFACTIVITY_ASSIGN_TYPE");
        }
        #endregion ACTIVITY ASSIGN TYPES      

        /// <summary>
        /// Gets the applications.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved applications.</returns>
        public DataSet GetApplications(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // ID_APPLICATION is qualified with its table name. Rows are ordered by DISP_ORDER,
            // then NAME.
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                var selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    if (selectedColumn == "ID_APPLICATION")
                    {
                        selectParameters.Add("WFAPPLICATION.ID_APPLICATION", null);
                    }
                    else
                    {
                        selectParameters.Add(selectedColumn, null);
                    }
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }


            string commandText = "SELECT " + selectText + " FROM WFAPPLICATION";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");
            commandText += " ORDER BY DISP_ORDER, NAME";

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFAPPLICATION");
        }

        /// <summary>
        /// Gets the specified application.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>An application with specified identifier.</returns>
        public DataSet GetApplication(int applicationId)
        {
            // Returns only NAME and ID_APP_TYPE. UpdateProcessWorkflow compares NAME with
            // EFORMASPX on a first insert.
            Hashtable commandparams = new Hashtable();
            String commandText = "SELECT NAME, ID_APP_TYPE FROM WFAPPLICATION WHERE ID_APPLICATION=@ID_APPLICATION";

            commandparams.Add("@ID_APPLICATION", applicationId);
            return this.myDataAccess.ExecuteQuery(commandText, commandparams, "WFAPPLICATION");
        }

        /// <summary>
        /// Retrieve all Activity types.
        /// </summary>
        /// <returns>Dataset containing all the Activity types.</returns>
        public DataSet GetActivityTypes()
        {
            string commandText = "SELECT ID_ACTIVITY_TYPE FROM WFACTIVITY_TYPE ORDER BY DISP_ORDER";
            return this.myDataAccess.ExecuteQuery(commandText, "WFACTIVITY_TYPE");
        }

        /// <summary>
        /// Gets the specified activity type.
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <param name="activityId">Identifier of the activity.</param>
        /// <returns>An activity with specified identifier.</returns>
        public string GetActivityType(int processId, int activityId)
        {
            // Reads Rows[0] directly, so a process and activity pair with no row throws
            // IndexOutOfRangeException. GetProcessActivityType performs the same lookup through
            // ExecuteScalar.
            string commandText = "SELECT ID_ACTIVITY_TYPE FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY").Tables[0].Rows[0], "ID_ACTIVITY_TYPE");
        }

        /// <summary>
        /// Finds the one participant shared by every activity that has a transition into the
        /// filtered activity. It returns -1 when there is no incoming transition, when any source
        /// has no readable participant, or when the sources disagree. For example, sources with
        /// participants 4, 4 and 4 give 4, while 4 and 6 give -1.
        /// </summary>
        public int GetParticipantIncoming(FilterCriteriaCollection filterCriterias)
        {
            Hashtable commandParameters = new Hashtable();
            String commandText = "SELECT ID_PARTICIPANT FROM WFACTIVITY,WFPROCESS_TRANSITION WHERE WFACTIVITY.ID_PROCESS=WFPROCESS_TRANSITION.ID_PROCESS AND WFACTIVITY.ID_ACTIVITY=WFPROCESS_TRANSITION.ID_ACTIVITY_FROM";

            if (filterCriterias.Contains("ID_ACTIVITY"))
            {
                // The criteria are pointed at the joined columns only for this query and set back
                // to plain column names right after it, so the caller's collection can be reused
                // elsewhere.
                filterCriterias["ID_ACTIVITY"].SqlField = "WFPROCESS_TRANSITION.ID_ACTIVITY_TO";
            }
            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "WFACTIVITY.ID_PROCESS";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");
            DataSet dataset = this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_TYPE");


            //Only relevant in excep case, when filters are executed again number in filterCriterias!
            if (filterCriterias.Contains("ID_ACTIVITY"))
            {
                filterCriterias["ID_ACTIVITY"].SqlField = "ID_ACTIVITY";
            }
            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "ID_PROCESS";
            }

            if (dataset.Tables["WFACTIVITY_TYPE"].Rows.Count == 0)
            {
                return -1;
            }

            //It garantees that one Activity has maximum an incoming Participant! 17042009
            int previewParticipant = DataAccess.GetInt32FieldValue(dataset.Tables["WFACTIVITY_TYPE"].Rows[0], "ID_PARTICIPANT", -1);
            // The first row is also compared with itself, so a single source with a readable
            // participant returns that participant.
            foreach (DataRow row in dataset.Tables["WFACTIVITY_TYPE"].Rows)
            {
                int currentParticipant = DataAccess.GetInt32FieldValue(row, "ID_PARTICIPANT", -1);
                if (previewParticipant != -1 && currentParticipant != -1)
                {
                    if (previewParticipant == currentParticipant)
                    {
                        continue;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }

            return previewParticipant;
        }

        /// <summary>
        /// Gets the participants associated to process.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Participants of the specified process.</returns>
        public DataSet GetProcessParticipants(int processId)
        {
            // PROCESS_PARTICIPANT is the link table's participant id. Rows are ordered by
            // DESCRIPTION, which is not among the returned columns.
            string commandText = "SELECT NAME,ID_PARTICIPANT_TYPE,WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS PROCESS_PARTICIPANT,WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE "
                                + "FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT "
                                + "  AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS ORDER BY DESCRIPTION";

            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };
            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// Retrieves the process data (little dataset) from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="dataTypes">A string array of ID_DATATYPE values to filter the resultset. If null, no filter is applied.</param>
        /// <returns>A DataSet containing the retrieved process data.</returns>
        public DataSet GetProcessData(int processId, string[] dataTypes)
        {
            // The data type filter depends on the array: null or empty adds nothing, one entry
            // uses equality, and more entries use an IN list of numbered parameters. For example,
            // {"TEXT","NUMERIC"} appends " AND WFRELDATA.ID_DATATYPE IN
            // (@DATATYPE_1,@DATATYPE_2)". Rows are sorted by NAME.
            Hashtable commandParameters = new Hashtable();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append("SELECT WFPROCESS_RELDATA.ID_RELDATA,NAME, ID_DATATYPE, WFRELDATA.ID_RELDATA FROM WFPROCESS_RELDATA,WFRELDATA WHERE WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS");

            if (dataTypes != null)
            {
                switch (dataTypes.Length)
                {
                    case 1:
                        commandParameters.Add("@ID_DATATYPE", dataTypes[0]);
                        commandTextBuilder.Append(" AND WFRELDATA.ID_DATATYPE = @ID_DATATYPE ");
                        break;
                    case 0:
                        break;
                    default:
                        commandTextBuilder.Append(" AND WFRELDATA.ID_DATATYPE IN (");
                        int dataTypeNumber = 0;
                        foreach (string dataType in dataTypes)
                        {
                            commandParameters.Add("@DATATYPE_" + ++dataTypeNumber, dataType);
                            commandTextBuilder.Append("@DATATYPE_" + dataTypeNumber + ",");
                        }

                        // Removes the comma after the last placeholder before the list is closed.
                        commandTextBuilder.Remove(commandTextBuilder.Length - 1, 1);
                        commandTextBuilder.Append(")");
                        break;
                }
            }

            commandTextBuilder.Append(" ORDER BY NAME");
            commandParameters.Add("@ID_PROCESS", processId);

            return this.myDataAccess.ExecuteQuery(commandTextBuilder.ToString(), commandParameters, "WFRELDATA");
        }

        /// <summary>
        /// Retrieves the duration unit from the database.
        /// </summary>
        /// <returns>A DataSet containing the retrieved duration unit.</returns>
        public DataSet GetDurationUnits()
        {
            // DESCRIPTION_EN is returned under the name DESCRIPTION whatever the user's language.
            string commandText = "SELECT ID_DURATION_UNIT,DESCRIPTION_EN as DESCRIPTION FROM WFDURATION_UNIT ORDER BY DISP_ORDER";
            return this.myDataAccess.ExecuteQuery(commandText, "WFDURATION_UNIT");
        }

        /// <summary>
        /// Get the participant name of the specified participant identifier.
        /// </summary>
        /// <param name="participantId">The participant identifier.</param>
        /// <returns>The participant name of the specified participant identifier.</returns>
        public string GetParticipantName(int participantId)
        {
            string commandText = "SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT = @ID_PARTICIPANT";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PARTICIPANT", participantId }
            };

            // When no participant matches, the fallback null is returned rather than an exception
            // being thrown.
            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), null);
        }

        /// <summary>
        /// Get the activity name of the specified process identifier and activity identifier.
        /// </summary>
        /// <param name="processId">The processidentifier.</param>
        /// <param name="activityId">The process workflow identifier.</param>
        /// <returns>The activity name of the specified processidentifier and activity identifier.</returns>
        public string GetActivityName(int processId, int activityId)
        {
            string commandText = "SELECT NAME FROM WFACTIVITY WHERE ID_PROCESS = @ID_PROCESS"
                                + "   AND ID_ACTIVITY = @ID_ACTIVITY";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId }
            };

            // The fallback null is returned when the process has no activity with that id.
            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), null);
        }

        /// <summary>
        /// Gets the activity identifier from activity name and process identifier.
        /// </summary>
        /// <param name="processId">The processidentifier.</param>
        /// <param name="activityName">Name of the activity.</param>
        /// <returns>Activity identifier from activity name and process identifier.</returns>
        public int GetActivityId(int processId, string activityName)
        {
            string commandText = "SELECT ID_ACTIVITY FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS"
                                + "   AND NAME=@NAME";
            Hashtable commandParams = new Hashtable { { "@ID_PROCESS", processId }, { "@NAME", activityName } };

            // Returns -1 when the process has no activity of that name.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParams), -1);
        }

        /// <summary>
        /// Finds the application identifier of the specified name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns>The identifier of the application specified by name. It the application is not found, -1 is returned.</returns>
        public int GetApplicationId(string applicationName)
        {
            string commandText = "SELECT ID_APPLICATION FROM WFAPPLICATION WHERE NAME=@NAME";
            Hashtable commandParams = new Hashtable { { "@NAME", applicationName } };

            // Returns -1 when no application has that name.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParams), -1);
        }

        /// <summary>
        /// Gets the application identifier by processId and ActivityId.
        /// </summary>
        /// <param name="processId">The processidentifier.</param>
        /// <param name="activityId">The process workflow identifier.</param>
        /// <returns>>Application identifier by processId and ActivityId.</returns>
        public int GetApplicationId(int processId, int activityId)
        {
            string commandText = "SELECT ID_APPLICATION FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS"
                                + "   AND ID_ACTIVITY=@ID_ACTIVITY";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId }
            };

            // Returns -1 when the activity does not exist.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), -1);
        }

        /// <summary>
        /// Finds the name of a relevant datum of the specified identifier.
        /// </summary>
        /// <param name="reldataId">Identifier of the relevant datum.</param>
        /// <returns>Specified relevant datum.</returns>
        public string GetReldataName(int reldataId)
        {
            string commandText = "SELECT NAME FROM WFRELDATA WHERE ID_RELDATA = @ID_RELDATA";
            Hashtable commandParameters = new Hashtable { { "@ID_RELDATA", reldataId } };

            // Returns null when no relevant datum has that id.
            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), null);
        }

        public DataSet GetReldata(int relDataId, int defaultRelDataId)
        {
            string commandText = "SELECT ID_DATATYPE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
            //includes data default id
            Hashtable commandParameters = new Hashtable { { "@ID_RELDATA", relDataId } };

            // -1 means there is no default datum. Otherwise both rows are read with OR, so the
            // result holds up to two ID_DATATYPE rows, with no ORDER BY.
            if (defaultRelDataId == -1)
            {
                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFRELDATA");
            }
            else
            {
                commandText += " OR ID_RELDATA=@ID_RELDATA_DEFAULT";
                commandParameters.Add("@ID_RELDATA_DEFAULT", defaultRelDataId);
                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFRELDATA");
            }
        }

        /// <summary>
        /// Gets the empty process workflow.
        /// </summary>
        /// <returns>Get empty process workflows.</returns>
        public DataSet GetEmptyProcessWorkflow()
        {
            // Filters on ID_PROCESS -1 and ID_ACTIVITY -1 to obtain the WFACTIVITY columns with no
            // matching process, giving callers a shaped table to which a new activity row can be
            // added.
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", -1));
            filterCriterias.Add(new FilterCriteria("ID_ACTIVITY", -1));
            return GetProcessWorkflow(0, 0, null, null, filterCriterias, false);
        }

        /// <summary>
        /// Gets (auto-generate) the new process workflow identifier.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Returns a generated a new process workflow identifier.</returns>
        public int GetNewProcessWorkflowIdentifier(int processId)
        {
            // The next id is the current maximum plus one, so 7 gives 8. When MAX yields nothing
            // readable, the fallback 0 gives 1.
            string commandText = "SELECT MAX(ID_ACTIVITY) FROM WFACTIVITY WHERE ID_PROCESS = @ID_PROCESS";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) + 1;
        }

        /// <summary>
        /// Gets (auto-generate) the new process workflow transition identifier.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Returns a generated a new process workflow transition identifier.</returns>
        public int GetNewProcessTransitionIdentifier(int processId)
        {
            // Same maximum-plus-one rule for ID_TRANSITION within the process.
            string commandText = "SELECT MAX(ID_TRANSITION) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS = @ID_PROCESS";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) + 1;
        }

        /// <summary>
        /// Gets (auto-generate) the new activity new notifications identifier.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="processWorkflowId">The process workflow identifier.</param>
        /// <returns>Returns a generated a new process workflow new notifications identifier.</returns>
        public int GetNewActivityNotificationsIdentifier(int processId, int processWorkflowId)
        {
            // Same rule for NUM_NOTIFY, counted per process and activity, so a first notification
            // gets 1.
            string commandText = "SELECT MAX(NUM_NOTIFY) FROM WFACTIVITY_NOTIFY WHERE ID_PROCESS = @ID_PROCESS AND ID_ACTIVITY = @ID_ACTIVITY";
            Hashtable commandParameters = new Hashtable
            {
                {"@ID_PROCESS", processId},
                {"@ID_ACTIVITY", processWorkflowId}
            };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) + 1;
        }

        /// <summary>
        /// Gets (auto-generate) the new process workflow display order.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Returns a generated a new process workflow display order.</returns>
        public int GetNewProcessWorkflowDispOrder(int processId)
        {
            // Same rule for DISP_ORDER, which puts a new activity after the current last one.
            string commandText = "SELECT MAX(DISP_ORDER) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) + 1;
        }

        /// <summary>
        /// Gets the activity application.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved applications.</returns>
        public DataSet GetActivityApplication(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // Joins each activity to its application. NAME and ID_APPLICATION are qualified
            // because WFACTIVITY has columns of those names too. NB_OPTIONAL_PARAM counts the
            // application's REQUIRED='N' parameters.
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                var selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "NAME":
                            selectParameters.Add("WFAPPLICATION.NAME", null);
                            break;
                        case "ID_APPLICATION":
                            selectParameters.Add("WFAPPLICATION.ID_APPLICATION", null);
                            break;
                        case "NB_OPTIONAL_PARAM":
                            selectParameters.Add(selectedColumn, "(SELECT COUNT(NAME) FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION=WFAPPLICATION.ID_APPLICATION "
                                                                   + "  AND REQUIRED='N')");
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                } 

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }


            string commandText = "SELECT " + selectText + " FROM WFAPPLICATION,WFACTIVITY WHERE WFAPPLICATION.ID_APPLICATION=WFACTIVITY.ID_APPLICATION";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_WFAPPLICATION");
        }

        /// <summary>
        /// Gets the activity information by state.
        /// </summary>
        /// <param name="processInstanceId">Identifier of the process instance.</param>
        /// <returns>Information about the activity of a given state, and a given process instance.</returns>
        public DataSet GetActivityInformationByState(int processInstanceId, string activityState)
        {
            // activityState adds one condition. "closed" keeps instances whose DATE_LIMIT is
            // before DATE_CLOSE. "running" keeps those whose DATE_LIMIT is before the current UTC
            // time. "completed" keeps those whose ID_SUBSTATE is not not_running.not_started. Any
            // other value adds no condition. Rows are ordered by activity instance id.
            Hashtable commandParams = new Hashtable();
            String commandText = "SELECT WFACTIVITY.NAME, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY_INST.ID_STATE, WFACTIVITY.ID_ACTIVITY_TYPE, WFACTIVITY.ID_ASSIGN_TYPE, WFACTIVITY_INST.ID_USER_ASSIGNEE, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_START, WFACTIVITY_INST.DATE_LIMIT, WFACTIVITY_INST.DATE_CLOSE "
                                     + "FROM WFACTIVITY, WFACTIVITY_INST "
                                     + "WHERE ID_PROCESS_INST=@ID_PROCESS_INST "
                                     + "AND WFACTIVITY_INST.ID_ACTIVITY=WFACTIVITY.ID_ACTIVITY "
                                     + "AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS ";

            switch (activityState)
            {
                case "closed":
                    commandText += "AND WFACTIVITY_INST.DATE_LIMIT < DATE_CLOSE ";
                    break;
                case "running":
                    commandText += "AND WFACTIVITY_INST.DATE_LIMIT < @DATE_LIMIT ";
                    commandParams.Add("@DATE_LIMIT", DateTime.UtcNow);
                    break;
                case "completed":
                    commandText += "AND WFACTIVITY_INST.ID_SUBSTATE<>'not_running.not_started' ";
                    break;
            }

            commandText += "ORDER BY WFACTIVITY_INST.ID_ACTIVITY_INST";
            commandParams.Add("@ID_PROCESS_INST", processInstanceId);

            return this.myDataAccess.ExecuteQuery(commandText, commandParams, "WFACTIVITY_INST");
        }

        /// <summary>
        /// Gets the action for the 3 last instance Number.
        /// </summary>
        /// <param name="processInstanceId">Identifier of the process instance.</param>
        /// <returns>DataSet with the information of the 3 last instances Number </returns>
        public DataSet GetActionsByLastNumberInstance(int processInstanceId, int lastNumberInstance = 3)
        {
            // ROW_NUMBER numbers each activity's instances from the newest, the highest
            // ID_ACTIVITY_INST, downwards, and only numbers up to lastNumberInstance are kept. For
            // example, an activity with instances 10, 14, 19 and 22 and the default of 3 keeps 14,
            // 19 and 22. The database must support WITH and window functions.
            String commandText = "WITH ACTIONS AS (" 
                                  + "  SELECT WFACTIVITY.NAME, ID_ACTIVITY_INST, ID_STATE, ID_ACTIVITY_TYPE, ID_ASSIGN_TYPE, ID_USER_ASSIGNEE, DATE_OPEN, DATE_START, DATE_LIMIT, DATE_CLOSE,"
                                  + "    ROW_NUMBER() OVER (PARTITION BY WFACTIVITY_INST.ID_ACTIVITY ORDER BY WFACTIVITY_INST.ID_ACTIVITY_INST DESC) AS LAST_NB_INST "
                                  + "  FROM WFACTIVITY, WFACTIVITY_INST "
                                  + "  WHERE ID_PROCESS_INST=@ID_PROCESS_INST "
                                  + "    AND WFACTIVITY_INST.ID_ACTIVITY=WFACTIVITY.ID_ACTIVITY "
                                  + "    AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS "
                                  + ") SELECT NAME, ID_ACTIVITY_INST, ID_STATE, ID_ACTIVITY_TYPE, ID_ASSIGN_TYPE, ID_USER_ASSIGNEE, DATE_OPEN, DATE_START, DATE_LIMIT, DATE_CLOSE FROM ACTIONS "
                                  + "WHERE LAST_NB_INST <= @LAST_NB_INST "
                                  + "ORDER BY ID_ACTIVITY_INST"; 

            return this.myDataAccess.ExecuteQuery(commandText, new Hashtable() { { "@ID_PROCESS_INST", processInstanceId }, { "@LAST_NB_INST", lastNumberInstance } }, "WFACTIVITY_INST");
        }

        /// <summary>
        /// Gets sub-process relevant data.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved sub-process relevant data.</returns>
        public DataSet GetSubProcessRelevantData(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // Joins WFRELDATA (WR) to WFPROCESS_RELDATA (WPR) and qualifies the shared select and
            // filter names. The criteria's SqlFields are changed in place and stay changed for the
            // caller.
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                var selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "NAME":
                            selectParameters.Add("WR.NAME", null);
                            break;
                        case "ID_DATATYPE":
                            selectParameters.Add("WR.ID_DATATYPE", null);
                            break;
                        case "DIRECTION":
                            selectParameters.Add("WPR.DIRECTION", null);
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }
                }

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }


            string commandText = "SELECT " + selectText + " FROM WFRELDATA WR,WFPROCESS_RELDATA WPR WHERE WR.ID_RELDATA=WPR.ID_RELDATA";

            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "WPR.ID_PROCESS";
            }
            if (filterCriterias.Contains("DIRECTION"))
            {
                filterCriterias["DIRECTION"].SqlField = "WPR.DIRECTION";
            }
            if (filterCriterias.Contains("NAME"))
            {
                filterCriterias["NAME"].SqlField = "WR.NAME";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");

        }

        /// <summary>
        /// Gets the process activity application param.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="activityId">The process workflow identifier.</param>
        /// <param name="encodedParam">The encoded param.</param>
        /// <returns>The process activity parameter for the specified process, process workflow and parameter name.</returns>
        public DataSet GetProcessActivityApplicationParam(int processId, int activityId, string encodedParam)
        {

            // Returns the definition of the named parameter in the application used by the
            // activity. There is no row when the activity or the name does not match.
            string commandText = "SELECT WFAPPLICATION_PARAM.NAME,"
                                + "WFAPPLICATION_PARAM.DIRECTION,"
                                + "WFAPPLICATION_PARAM.ID_DATATYPE,"
                                + "WFACTIVITY.ID_ACTIVITY ";

            commandText += "FROM WFACTIVITY,WFAPPLICATION_PARAM WHERE WFACTIVITY.ID_APPLICATION=WFAPPLICATION_PARAM.ID_APPLICATION "
                         + "  AND WFACTIVITY.ID_PROCESS=@ID_PROCESS "
                         + "  AND WFACTIVITY.ID_ACTIVITY=@ID_ACTIVITY "
                         + "  AND WFAPPLICATION_PARAM.NAME=@NAME";

            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId }, { "@NAME", encodedParam } };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFAPPLICATION_PARAM");
        }

        /// <summary>
        /// Retrieves the application parameter(s) from the database.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved application parameter.</returns>
        public DataSet GetApplicationParam(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // Passes requested names through unchanged. The criteria open the WHERE clause.
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                KeyedList selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    selectParameters.Add(selectedColumn, null);
                }

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFAPPLICATION_PARAM";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFAPPLICATION_PARAM");
        }

        /// <summary>
        /// Retrieves the process activity parameter(s) from the database.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved process activity parameter.</returns>
        public DataSet GetProcessActivityParam(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // Same pass-through scheme as GetApplicationParam, over WFACTIVITY_PARAM.
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (selectedColumns == null)
            {
                selectText = "*";
            }
            else
            {
                KeyedList selectParameters = new KeyedList();
                foreach (string selectedColumn in selectedColumns)
                {
                    selectParameters.Add(selectedColumn, null);
                }

                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFACTIVITY_PARAM";
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "WHERE");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }

        /// <summary>
        /// Retrieves the process activity parameter(s) from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <param name="listParamNotIn">Names of the parameters to exclude.</param>
        /// <param name="listParamIn">Names of the parameters to include.</param>
        /// <returns>A DataSet containing the retrieved process activity parameter.</returns>
        public DataSet GetProcessActivityParam(int processId, int activityId, List<string> listParamNotIn, List<string> listParamIn)
        {
            // Both lists share paramNumber, so their placeholders never collide: NotIn {X,Y} and
            // In {Z} give @p1, @p2 and @p3. Neither list may be null because Count is read. An
            // empty list adds no condition.
            int paramNumber = 0;
            Hashtable commandParameters = new Hashtable();

            string commandText = "SELECT "
                    + "  WFACTIVITY_PARAM.PARAM, "
                    + "  WFACTIVITY_PARAM.PARAM_LANG, "
                    + "  WFACTIVITY_PARAM.DIRECTION, "
                    + "  WFACTIVITY_PARAM.MAPTO, "
                    + "  WFACTIVITY_PARAM.VALUE_TEXT, "
                    + "  WFACTIVITY_PARAM.ID_RELDATA, "
                    + "  RD1.ID_DATATYPE AS RELDATA_DATATYPE, "
                    + "  RD1.NAME AS RELDATA_NAME, "
                    + "  RD1.DESCRIPTION AS RELDATA_DESCRIPTION, "
                    + "  WFACTIVITY_PARAM.ID_RELDATA_DEFAULT, "
                    + "  RD2.ID_DATATYPE AS RELDATA_DEFAULT_DATATYPE, "
                    + "  RD2.NAME AS RELDATA_DEFAULT_NAME, "
                    + "  RD2.DESCRIPTION AS RELDATA_DEFAULT_DESCRIPTION "
                    + "FROM "
                    + "  WFACTIVITY_PARAM LEFT OUTER JOIN WFRELDATA RD1 ON WFACTIVITY_PARAM.ID_RELDATA = RD1.ID_RELDATA "
                    + "  LEFT OUTER JOIN WFRELDATA RD2 ON WFACTIVITY_PARAM.ID_RELDATA_DEFAULT = RD2.ID_RELDATA "
                    + "WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS "
                    + "AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY ";

            commandParameters.Add("@ID_PROCESS", processId);
            commandParameters.Add("@ID_ACTIVITY", activityId);

            if (listParamNotIn.Count > 0)
            {
                List<string> paramPlaceHolders = new List<string>();
                foreach (string param in listParamNotIn)
                {
                    paramPlaceHolders.Add("@p" + ++paramNumber);
                    commandParameters.Add("@p" + paramNumber, param);
                }
                
                // PARAM1 and PARAM2 are separate criterion names for two filters on the same PARAM
                // column.
                commandText += this.myDataAccess.BuildFilterCriteria(commandParameters, new FilterCriteria("PARAM1", string.Join(",", paramPlaceHolders.ToArray()), "PARAM", ComparisonOperators.NotIn), "AND");
            }

            if (listParamIn.Count > 0)
            {
                List<string> paramPlaceHolders = new List<string>();
                foreach (string param in listParamIn)
                {
                    paramPlaceHolders.Add("@p" + ++paramNumber);
                    commandParameters.Add("@p" + paramNumber, param);
                }

                commandText += this.myDataAccess.BuildFilterCriteria(commandParameters, new FilterCriteria("PARAM2", string.Join(",", paramPlaceHolders.ToArray()), "PARAM", ComparisonOperators.In), "AND");
                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
            
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }

        /// <summary>
        /// Retrieves the process activity parameter(s) from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <param name="encodedParam">The encoded parameter.</param>
        /// <returns>DataSet containing the retrieved process activity parameter.</returns>
        public DataSet GetProcessActivityParam(int processId, int activityId, string encodedParam)
        {
            // A null or empty encodedParam is sent as an empty string. ID_RELDATA_DATATYPE is the
            // data type of the mapped relevant datum, and null when the row maps none.
            string commandText = "SELECT AP.ID_PROCESS"
                + ", AP.ID_ACTIVITY"
                + ", AP.PARAM"
                + ", AP.PARAM_LANG"
                + ", AP.MAPTO"
                + ", AP.DIRECTION"
                + ", AP.ID_RELDATA"
                + ", AP.VALUE_TEXT"
                + ", AP.ID_RELDATA_DEFAULT"
                + ",(SELECT ID_DATATYPE FROM WFRELDATA WHERE ID_RELDATA=AP.ID_RELDATA) AS ID_RELDATA_DATATYPE "
                + "FROM WFACTIVITY_PARAM AP "
                + "WHERE AP.ID_PROCESS=@ID_PROCESS"
                + "   AND AP.ID_ACTIVITY=@ID_ACTIVITY"
                + "   AND AP.PARAM=@ENC_PARAM";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId },
                { "@ENC_PARAM", string.IsNullOrEmpty(encodedParam) ? "" : encodedParam}
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }

        /// <summary>
        /// Retrieves the process activity parameter(s) names from the database.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="activityId">The process workflow identifier.</param>
        /// <param name="subProcessId">The sub process identifier</param>
        /// <param name="required"></param>
        /// <param name="isSubFlow"></param>
        /// <returns></returns>
        public DataSet GetProcessActivityParam(int processId, int activityId, int subProcessId, bool required, bool isSubFlow)
        {
            // required chooses IN or NOT IN, and isSubFlow chooses the reference list: relevant
            // data of subProcessId with a non-null DIRECTION, or the REQUIRED='Y' parameters of
            // the activity's application. For example, required false with isSubFlow true lists
            // the activity's parameters that the subprocess does not expose with a direction.
            // @ID_SUBPROCESS is bound even when it is unused.
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT AP.PARAM"
                + " FROM WFACTIVITY_PARAM AP"
                + " WHERE AP.ID_PROCESS=@ID_PROCESS"
                + "   AND AP.ID_ACTIVITY=@ID_ACTIVITY"
                + "   AND AP.PARAM " + (required ? "" : "NOT") + " IN (";
            if (isSubFlow)
            {
                commandText += "SELECT WR.NAME FROM WFRELDATA WR,WFPROCESS_RELDATA WPR WHERE WR.ID_RELDATA=WPR.ID_RELDATA"
                             + "   AND WPR.ID_PROCESS=@ID_SUBPROCESS"
                             + "   AND WPR.DIRECTION IS NOT NULL"
                             + "   AND WR.NAME=AP.PARAM";
            }
            else
            {
                commandText += "SELECT WFAPPLICATION_PARAM.NAME FROM WFACTIVITY,WFAPPLICATION_PARAM WHERE WFACTIVITY.ID_APPLICATION=WFAPPLICATION_PARAM.ID_APPLICATION"
                             + "   AND WFACTIVITY.ID_PROCESS=@ID_PROCESS"
                             + "   AND WFACTIVITY.ID_ACTIVITY=@ID_ACTIVITY"
                             + "   AND WFAPPLICATION_PARAM.NAME=AP.PARAM"
                             + "   AND WFAPPLICATION_PARAM.REQUIRED='Y'";
            }
            commandText += ") ORDER BY PARAM";

            commandParameters.Add("@ID_PROCESS", processId);
            commandParameters.Add("@ID_SUBPROCESS", subProcessId);
            commandParameters.Add("@ID_ACTIVITY", activityId);

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }
        /// <summary>
        /// Lists the activity's parameters whose name is not a relevant datum of the subprocess
        /// with a non-null DIRECTION, together with the name of any datum they map to. These are
        /// the same rows UpdateProcessWorkflow deletes when only the subprocess version changes.
        /// </summary>
        public DataSet GetProcessActivityInvalidSubProcessParameters(int processId, int activityId, int subProcessId)
        {

            string commandText = " SELECT AP.*, R1.NAME AS RELDATA_NAME"
                                + " FROM WFACTIVITY_PARAM AP LEFT OUTER JOIN WFRELDATA R1 ON R1.ID_RELDATA=AP.ID_RELDATA"
                                + " WHERE AP.ID_PROCESS=@ID_PROCESS"
                                + "   AND AP.ID_ACTIVITY=@ID_ACTIVITY" 
                                + "   AND AP.PARAM NOT IN ("
                            + "     SELECT NAME"
                            + "     FROM WFRELDATA R2, WFPROCESS_RELDATA PR"
                            + "     WHERE R2.ID_RELDATA=PR.ID_RELDATA"
                            + "       AND PR.ID_PROCESS=@SUBPROCESS_ID"
                            + "       AND PR.DIRECTION IS NOT NULL"
                            + "   ) ORDER BY AP.PARAM";

            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId }, { "@SUBPROCESS_ID", subProcessId } };
            
            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
            
        }

        /// <summary>
        /// Retrieves the process data (relevant data) from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="relDataDataTypeId">The data type that the retrieved process data must match.</param>
        /// <returns>DataSet containing the retrieved process data.</returns>
        public DataSet GetProcessData(int processId, string relDataDataTypeId)
        {
            // TEXT widens the filter to TEXT, NUMERIC and DATETIME relevant data. Any other
            // non-empty type filters by equality, and null or empty lists everything. @ID_DATATYPE
            // is bound in every case. ORDER BY 1 sorts by the first select column, NAME.
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT WFRELDATA.NAME"
                + ", T1.ID_RELDATA AS PROCESS_ID_RELDATA"
                + ", WFRELDATA.ID_DATATYPE"
                + ", WFRELDATA.DESCRIPTION"
                + " FROM WFPROCESS_RELDATA T1,WFRELDATA"
                + " WHERE T1.ID_RELDATA=WFRELDATA.ID_RELDATA"
                + "   AND T1.ID_PROCESS=@ID_PROCESS";

            if (!string.IsNullOrEmpty(relDataDataTypeId))
            {
                if (relDataDataTypeId == "TEXT")
                {
                    commandText += " AND (WFRELDATA.ID_DATATYPE='TEXT' OR WFRELDATA.ID_DATATYPE='NUMERIC' OR WFRELDATA.ID_DATATYPE='DATETIME')";
                }
                else
                {
                    commandText += " AND WFRELDATA.ID_DATATYPE=@ID_DATATYPE";
                }
            }

            commandText += " ORDER BY 1";

            commandParameters.Add("@ID_PROCESS", processId);
            commandParameters.Add("@ID_DATATYPE", relDataDataTypeId);

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");
        }

        /// <summary>
        /// Retrieves the process data (relevant data) from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <param name="param">The name of the parameter.</param>
        /// <param name="dataType">The type of data that the retrieved process data must match.</param>
        /// <param name="relDataDataTypeId">The ID_DATATYPE</param>
        /// <param name="required"></param>        
        /// <returns>DataSet containing the retrieved process data.</returns>
        public DataSet GetProcessData(int processId, int activityId, string param, string dataType, string relDataDataTypeId, bool required)
        {
            // Both branches list the relevant data the activity can still map, plus the one
            // currently held by param. The required branch excludes data used by any RELDATA
            // mapping, filters on dataType and also returns the mapping parameter's name. The
            // optional branch excludes only non-IN RELDATA mappings and filters on
            // relDataDataTypeId only when one is given. A null param is bound as an empty string.
            string commandText;
            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId }, 
                { "@PARAM", param ?? string.Empty }
            };

            if (required)
            {
                string subCommandText = "SELECT ID_RELDATA FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS"
                                        + "   AND ID_ACTIVITY=@ID_ACTIVITY"
                                        + "   AND MAPTO='RELDATA'";

                commandParameters.Add("@ID_DATATYPE", dataType);

                commandText = "SELECT T1.ID_RELDATA AS PROCESS_ID_RELDATA"
                                + ", NAME, ID_DATATYPE"
                           + ",(SELECT PARAM FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND ID_RELDATA=T1.ID_RELDATA AND DIRECTION<>'IN') AS PARAM"
                            + " FROM WFRELDATA,WFPROCESS_RELDATA T1 WHERE WFRELDATA.ID_RELDATA=T1.ID_RELDATA"
                            + "   AND T1.ID_PROCESS=@ID_PROCESS"
                            + "   AND WFRELDATA.ID_DATATYPE= @ID_DATATYPE"
                            + "   AND (T1.ID_RELDATA NOT IN (" + subCommandText + ")"
                            + "   OR T1.ID_RELDATA=(SELECT ID_RELDATA FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND PARAM=@PARAM )) ORDER BY NAME";
            }
            else
            {
                commandText = "SELECT WFRELDATA.NAME, WFRELDATA.ID_DATATYPE, T1.ID_RELDATA AS PROCESS_ID_RELDATA"
                            + " FROM WFPROCESS_RELDATA T1,WFRELDATA WHERE T1.ID_RELDATA=WFRELDATA.ID_RELDATA"
                            + "   AND T1.ID_PROCESS=@ID_PROCESS"
                            + "   AND (T1.ID_RELDATA NOT IN ("
                            + "	   SELECT ID_RELDATA"
                            + "	   FROM WFACTIVITY_PARAM"
                            + "	   WHERE ID_PROCESS=@ID_PROCESS"
                            + "	     AND ID_ACTIVITY=@ID_ACTIVITY"
                            + "	     AND MAPTO='RELDATA'"
                            + "	     AND DIRECTION<>'IN')"
                            + "   OR (SELECT PARAM FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY AND ID_RELDATA=T1.ID_RELDATA AND DIRECTION<>'IN')= @PARAM)";

                if (!string.IsNullOrEmpty(relDataDataTypeId))
                {
                    commandParameters.Add("@ID_DATATYPE", relDataDataTypeId);
                    commandText += " AND WFRELDATA.ID_DATATYPE= @ID_DATATYPE";
                }

                commandText += " ORDER BY 1";
            }

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");
        }

        /// <summary>
        /// Retrieves the process activity parameters starting with Q1 from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <returns>DataSet containing the retrieved process activity parameter.</returns>
        public DataSet GetProcessActivityQuickApprovalParams(int processId, int activityId)
        {
            // Uses the same LIKE patterns as the quick-approval deletions, but leaves out
            // COMMENT_FIELDNAME, so only Q1_ rows of this one activity come back.
            string commandText = "SELECT AP.ID_PROCESS"
                + ", AP.ID_ACTIVITY"
                + ", AP.PARAM"
                + ", AP.DIRECTION"
                + ", AP.MAPTO"
                + ", AP.ID_RELDATA"
                + ", AP.VALUE_TEXT"
                + ", AP.ID_RELDATA_DEFAULT"
                + ", AP.PARAM_LANG "
                + "FROM WFACTIVITY_PARAM AP "
                + "WHERE AP.ID_PROCESS=@ID_PROCESS"
                + "   AND AP.ID_ACTIVITY=@ID_ACTIVITY"
                + "   AND (AP.PARAM LIKE 'Q1_KEYWORDS_[1-9]' "
                + "      OR AP.PARAM LIKE 'Q1_RESULT_[1-9]' "
                + "      OR AP.PARAM='Q1_RETURN_FIELDNAME' " // DecisionResultCommentParam
                + "       )";


            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }

        /// <summary>
        /// Retrieves all the process parameters Q1_% from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="applicationId">The identifier of the application.</param>
        /// <param name="q1ReturnFieldName">The name of the return field.</param>
        /// <returns>DataSet containing the retrieved process activity parameter.</returns>
        public DataSet GetProcessQuickApprovalParams(int processId, int applicationId, string q1ReturnFieldName)
        {
            // Returns the quick-approval rows of every activity of the process that uses the
            // application and whose Q1_RETURN_FIELDNAME equals the given value. This is the
            // single-value counterpart of the selection in
            // DeleteFieldQuickApprovalDecisionParameters, without COMMENT_FIELDNAME rows.
            string commandText = "select * "
                + "FROM WFACTIVITY_PARAM "
                + "WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS "
                + "AND WFACTIVITY_PARAM.ID_ACTIVITY IN (SELECT DISTINCT AP2.ID_ACTIVITY FROM WFACTIVITY_PARAM AP2 INNER JOIN WFACTIVITY WFA ON AP2.ID_ACTIVITY = WFA.ID_ACTIVITY WHERE AP2.ID_PROCESS=WFACTIVITY_PARAM.ID_PROCESS AND WFA.ID_APPLICATION=@ID_APPLICATION AND AP2.PARAM='Q1_RETURN_FIELDNAME' AND AP2.VALUE_TEXT=@Q1_RETURN_FIELDNAME)"
                + " AND ( "
                + "WFACTIVITY_PARAM.PARAM LIKE 'Q1_KEYWORDS_[1-9]' "
                + "OR WFACTIVITY_PARAM.PARAM LIKE 'Q1_RESULT_[1-9]' "
                + "OR WFACTIVITY_PARAM.PARAM='Q1_RETURN_FIELDNAME')";
            
            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@Q1_RETURN_FIELDNAME", q1ReturnFieldName },
                { "@ID_APPLICATION", applicationId }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }


        /// <summary>
        /// Retrieves the process params from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <returns>DataSet containing the retrieved process params rows.</returns>
        public DataSet GetProcessParams(int processId, FilterCriteriaCollection filterCriterias)
        {
            // The process filter is fixed. The caller's criteria are appended with AND because the
            // WHERE clause is already open.
            string commandText = "SELECT WFACTIVITY_PARAM.ID_PROCESS, WFACTIVITY_PARAM.ID_ACTIVITY, WFACTIVITY_PARAM.PARAM, WFACTIVITY_PARAM.DIRECTION, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.ID_RELDATA, WFACTIVITY_PARAM.VALUE_TEXT, WFACTIVITY_PARAM.ID_RELDATA_DEFAULT "
                + "FROM WFACTIVITY_PARAM "
                + "WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS ";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId }
            };

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_PARAM");
        }

        /// <summary>
        /// Checks if the specified process has no other param encoded like specified one.
        /// </summary>
        public bool IsProcessActivityParameterUnique(int processId, int activityId, string encodedParam)
        {
            bool result;

            // Uses LIKE, so % and _ in encodedParam act as wildcards. The method returns true only
            // when no row matches.
            string commandText = "SELECT COUNT(PARAM) FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS"
                                + "   AND ID_ACTIVITY=@ID_ACTIVITY"
                                + "   AND PARAM LIKE @ENCODED_PARAM";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId },
                { "@ENCODED_PARAM", encodedParam }
            };

            result = (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) == 0);

            return result;
        }

        /// <summary>
        /// Gets the process activity assign type.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="transitionId">The transition identifier.</param>
        /// <returns>Retrive the process activity assign type.</returns>
        public DataSet GetProcessActivityAssignType(int processId, int transitionId)
        {
            // Returns the assignment type of the transition's source activity, ID_ACTIVITY_FROM.
            string commandText = "SELECT WFACTIVITY.ID_ASSIGN_TYPE FROM WFACTIVITY,WFPROCESS_TRANSITION WHERE WFACTIVITY.ID_PROCESS=WFPROCESS_TRANSITION.ID_PROCESS"
                                + "   AND WFACTIVITY.ID_ACTIVITY=WFPROCESS_TRANSITION.ID_ACTIVITY_FROM"
                                + "   AND WFPROCESS_TRANSITION.ID_PROCESS=@ID_PROCESS"
                                + "   AND WFPROCESS_TRANSITION.ID_TRANSITION=@ID_TRANSITION";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_TRANSITION", transitionId }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY");
        }

        /// <summary>
        /// Gets the process relevant data names.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Array of process relevant data names.</returns>
        public DataSet GetProcessRelDataNames(FilterCriteriaCollection filterCriterias)
        {
            string selectText;
            Hashtable commandParameters = new Hashtable();

            if (filterCriterias.Contains("ID_DATATYPE") && filterCriterias["ID_DATATYPE"].ComparisonOperator == ComparisonOperators.NotEqual)
            {
                // A NotEqual data type criterion returns names wrapped in angle brackets under
                // VAR_NAME, built with + concatenation in SQL; for example, AMOUNT becomes
                // <AMOUNT>. Otherwise the plain NAME column is returned. ID_PROCESS and
                // ID_DATATYPE criteria are qualified in place.
                selectText = "'<'+WFRELDATA.NAME+'>' AS VAR_NAME";
            }
            else
            {
                selectText = "WFRELDATA.NAME";
            }

            string commandText = "SELECT " + selectText + " FROM WFRELDATA,WFPROCESS_RELDATA WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA";

            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_RELDATA.ID_PROCESS";
            }
            if (filterCriterias.Contains("ID_DATATYPE"))
            {
                filterCriterias["ID_DATATYPE"].SqlField = "WFRELDATA.ID_DATATYPE";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");
        }

        /// <summary>
        /// Gets the process relevant data.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <returns>DataSet containing the retrieved relevant data.</returns>
        public DataSet GetProcessRelData(int processId)
        {
            // Selects the relevant data linked to the process through WFPROCESS_RELDATA, sorted by
            // name.
            string commandText = "SELECT ID_RELDATA, NAME, ID_DATATYPE FROM WFRELDATA WHERE ID_RELDATA IN (SELECT ID_RELDATA FROM WFPROCESS_RELDATA WHERE ID_PROCESS=@ID_PROCESS) "
                                + "ORDER BY NAME";

            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFRELDATA");
        }

        /// <summary>
        /// Retrieves the identifier of the specific process' participant instance.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="participantName">Name of the participant for which to retrieve the identifier.</param>
        /// <returns>The identifier of the specific process' participant instance.</returns>
        public int GetProcessParticipantIdentifier(int processId, string participantName)
        {
            string commandText = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT "
                                + "FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT "
                                + "WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT "
                                + "  AND WFPARTICIPANT.NAME=@NAME "
                                + "  AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@NAME", participantName }
            };

            // Returns -1 when the process has no participant of that name.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), -1);
        }

        /// <summary>
        /// Retrieves the XPDL code from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process to update with XPDL content.</param>
        /// <returns>The XPDL code.</returns>
        public string GetXpdl(int processId)
        {
            string xpdlCode = null;

            // Returns null when the process row is missing; otherwise it returns the stored
            // XPDL_WF, with null as the field fallback.
            DataSet dataset = this.GetProcess(processId, new string[] { DesignEnums.WorkflowProcessColumns.XPDL_WF.ToString() }, false);
            if (dataset.Tables[DesignEnums.WorkflowTableNames.WFPROCESS.ToString()].Rows.Count > 0)
            {
                xpdlCode = DataAccess.GetStringFieldValue(dataset.Tables[DesignEnums.WorkflowTableNames.WFPROCESS.ToString()].Rows[0], DesignEnums.WorkflowProcessColumns.XPDL_WF.ToString(), null);
            }
            dataset.Dispose();

            return xpdlCode;
        }

        /// <summary>
        /// Retrieves the identifier of the folder containing a specified process.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <returns>The identifier of the folder containing the specified process.</returns>
        public int GetProcessFolderIdentifier(int processId)
        {
            string commandText = "SELECT ID_FOLDER FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId } };
            // Returns -1 when the process does not exist.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), -1);
        }

        /// <summary>
        /// Retrieves the application parameters from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <returns>A DataSet containing the retrieved application parameters.</returns>
        public DataSet GetApplicationParam(int processId, int activityId)
        {
            // Returns the optional (REQUIRED='N') parameters of the application used by the
            // activity, sorted by name.
            string commandText = "SELECT AP.ID_APPLICATION"
                + ", AP.NAME"
                + ", AP.DESCRIPTION"
                + ", AP.ID_DATATYPE"
                + ", AP.DIRECTION"
                + " FROM WFAPPLICATION_PARAM AP,WFACTIVITY A"
                + " WHERE AP.ID_APPLICATION=A.ID_APPLICATION"
                + "   AND A.ID_PROCESS=@ID_PROCESS"
                + "   AND A.ID_ACTIVITY=@ID_ACTIVITY"
                + "   AND AP.REQUIRED='N' ORDER BY AP.NAME";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@ID_ACTIVITY", activityId }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFAPPLICATION_PARAM");
        }

        /// <summary>
        /// Gets the process relevant data files.
        /// </summary>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>A DataSet containing the retrieved process relevant data files.</returns>
        public DataSet GetProcessRelDataFiles(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            // Selects default data sets whose file name ends in .XML, or in .HTML when the
            // relevant datum is FORM_HTML. Names are compared in upper case, so case is ignored.
            // ID_PROCESS and ID_RELDATA criteria are qualified with WPR in place.
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            if (selectedColumns == null)
            {
                selectText = "WPR.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    selectParameters.Add(selectedColumn, null);
                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = " SELECT " + selectText + " FROM WFPROCESS_RELDATA WPR, WFDATASET_VALUE WDV, WFRELDATA WR"
                 + " WHERE WPR.ID_DATASET_DEFAULT=WDV.ID_DATASET"
                 + " AND WPR.ID_RELDATA=WR.ID_RELDATA"
                 + " AND (UPPER(WDV.VALUE_FILE_NAME) LIKE '%.XML' OR (UPPER(WDV.VALUE_FILE_NAME) LIKE '%.HTML' AND WR.NAME='FORM_HTML')) ";

            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "WPR.ID_PROCESS";
            }
            if (filterCriterias.Contains("ID_RELDATA"))
            {
                filterCriterias["ID_RELDATA"].SqlField = "WPR.ID_RELDATA";
            }

            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND");

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");
        }

        /// <summary>
        /// Gets the process reldata.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="dataName">Name of the data.</param>
        /// <returns>Process identifier and data name of the specified process reldata.</returns>
        public DataSet GetProcessReldata(int processId, string dataName)
        {
            // Returns the id of the process's relevant datum with that name, or no row when there
            // is none.
            string commandText = " SELECT WFRELDATA.ID_RELDATA "
                                   + " FROM WFRELDATA, WFPROCESS_RELDATA "
                                   + " WHERE WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS"
                                   + " AND WFPROCESS_RELDATA.ID_RELDATA = WFRELDATA.ID_RELDATA "
                                   + " AND WFRELDATA.NAME = @NAME";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId },
                { "@NAME", dataName }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFRELDATA");
        }

        /// <summary>
        /// Retrieves the condition of a transition from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="transitionId">The identifier of the transition.</param>
        /// <param name="scriptLanguage">The script language.</param>
        /// <returns>The condition of a transition from the database.</returns>
        public string GetProcessTransitionCondition(int processId, int transitionId, out string scriptLanguage)
        {
            // A missing CONDITION becomes an empty string and a missing CONDITION_LANG becomes
            // VBS. A missing transition throws InvalidOperationException from
            // GetProcessTransition.
            DataRow dataRow = this.GetProcessTransition(processId, transitionId, new string[] { "CONDITION", "CONDITION_LANG" });
            string condition = DataAccess.GetStringFieldValue(dataRow, "CONDITION", string.Empty);
            scriptLanguage = DataAccess.GetStringFieldValue(dataRow, "CONDITION_LANG", "VBS");
            return condition;
        }

        /// <summary>
        /// Retrieves the process transition from the database.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="transitionId">The identifier of the transition.</param>
        /// <param name="selectedColumns">Array of columns to be included in the resultset.</param>
        /// <returns>A DataRow containing the retrieved process transition.</returns>
        private DataRow GetProcessTransition(int processId, int transitionId, string[] selectedColumns)
        {
            // Returns the first matching row, which stays attached to its DataSet's table. No
            // match throws InvalidOperationException.
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId));
            filterCriterias.Add(new FilterCriteria("ID_TRANSITION", transitionId));
            DataSet dataSet = this.GetProcessTransitions(selectedColumns, null, filterCriterias);

            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                throw new InvalidOperationException("The transition does not exist.");
            }

            return dataSet.Tables[0].Rows[0];
        }

        /// <summary>
        /// Gets the sub processes.
        /// </summary>
        /// <returns>Retrieves the sub processes.</returns>
        public DataSet GetSubProcesses()
        {
            // DISTINCT returns one row per name, however many SUBFLOW='Y' processes share it.
            string commandText = "SELECT DISTINCT NAME FROM WFPROCESS WHERE SUBFLOW='Y' ORDER BY NAME";
            return this.myDataAccess.ExecuteQuery(commandText, "WFPROCESS");
        }

        /// <summary>
        /// Gets the process data (from WFPROCESS_RELDATA).
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve the data from (starts at 1).</param>
        /// <param name="pageSize">The number of rows per page.</param>
        /// <param name="selectedColumns">The array of columns to be included in the resultset.</param>
        /// <param name="sortColumns">The column names used for sorting and the associated sort order.</param>
        /// <param name="filterCriterias">The filter criteria.</param>
        /// <param name="userLanguageCode">The language of the user retrieving the data.</param>
        /// <returns>The processes data.</returns>
        public DataSet GetProcessData(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, string userLanguageCode)
        {
            string selectText;
            Hashtable commandParameters = new Hashtable();
            KeyedList selectParameters = new KeyedList();

            // Only FR and EN pick a description column here: "fr" reads DESCRIPTION_FR, while any
            // other code, such as "de", reads DESCRIPTION_EN. A null userLanguageCode throws on
            // ToUpper.
            string key = (userLanguageCode.ToUpper() != "FR" && userLanguageCode.ToUpper() != "EN") ? "EN" : userLanguageCode.ToUpper();

            if (selectedColumns == null)
            {
                selectText = "WFPROCESS_RELDATA.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectParameters.Add("WFPROCESS_RELDATA.*", null);
                            break;
                        case "ID_PROCESS":
                            selectParameters.Add("WFPROCESS_RELDATA.ID_PROCESS", null);
                            break;
                        case "ID_RELDATA":
                            selectParameters.Add("WFRELDATA.ID_RELDATA", null);
                            break;
                        case "ID_DATATYPE":
                            selectParameters.Add("WFDATATYPE.ID_DATATYPE", null);
                            break;
                        case "DISP_ORDER":
                            selectParameters.Add("WFPROCESS_RELDATA.DISP_ORDER", null);
                            break;
                        case "DATATYPE_DESCRIPTION":
                            selectParameters.Add("DATATYPE_DESCRIPTION", "WFDATATYPE.DESCRIPTION_" + key);
                            break;
                        default:
                            selectParameters.Add(selectedColumn, null);
                            break;
                    }

                }
                selectText = this.myDataAccess.BuildSelectStatement(selectParameters);
            }

            string commandText = "SELECT " + selectText + " FROM WFRELDATA,WFPROCESS_RELDATA,WFDATATYPE WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA AND WFRELDATA.ID_DATATYPE = WFDATATYPE.ID_DATATYPE";

            if (filterCriterias.Contains("ID_PROCESS"))
            {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_RELDATA.ID_PROCESS";
            }

            // ID_PROCESS is qualified with WFPROCESS_RELDATA in place, and the criteria are
            // appended with "AND " because the join already opened the WHERE clause.
            commandText += this.myDataAccess.BuildFilterCriterias(commandParameters, filterCriterias, "AND ");

            if (sortColumns != null)
            {
                // An unqualified DISP_ORDER sort key is replaced by WFPROCESS_RELDATA.DISP_ORDER
                // with the same direction. The caller's KeyedList is modified.
                if (sortColumns.IndexOf(DesignEnums.WorkflowProcessRelDataColumn.DISP_ORDER.ToString()) > -1)
                {
                    sortColumns.Replace(sortColumns.IndexOf(DesignEnums.WorkflowProcessRelDataColumn.DISP_ORDER.ToString()), "WFPROCESS_RELDATA.DISP_ORDER", sortColumns[sortColumns.IndexOf(DesignEnums.WorkflowProcessRelDataColumn.DISP_ORDER.ToString())]);
                }

                commandText += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // -1 in either paging argument returns all rows without paging.
            if ((pageNumber == -1) || (pageSize == -1))
                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA");
            else
                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_RELDATA", pageNumber, pageSize);
        }

        /// <summary>
        /// Retrieves the process data.
        /// </summary>
        /// <param name="processInstId">The identifier of the process instance.</param>
        /// <returns>The process data.</returns>
        public DataSet GetProcess(int processInstId)
        {
            // The value bound to @ID_PROCESS is a process instance id, matched on
            // PI.ID_PROCESS_INST. The result is the definition that the instance runs.
            string commandText = "SELECT P.ID_PROCESS,P.NAME,P.DESCRIPTION "
                               + "FROM WFPROCESS P,WFPROCESS_INST PI WHERE P.ID_PROCESS=PI.ID_PROCESS"
                               + "   AND PI.ID_PROCESS_INST=@ID_PROCESS";

            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processInstId } };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_INST");
        }

        /// <summary>
        /// Retrieves the process activity type.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <param name="activityId">The identifier of the process workflow.</param>
        /// <returns>The process data.</returns>
        public string GetProcessActivityType(int processId, int activityId)
        {
            string commandText = "SELECT ID_ACTIVITY_TYPE FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };

            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters)); 
        }

        /// <summary>
        /// Retrieves the process instance.
        /// </summary>
        /// <param name="processInstId">The identifier of the process instance.</param>
        /// <returns>The process instance</returns>
        public DataSet GetProcessInstance(int processInstId)
        {
            // Here too @ID_PROCESS carries a process instance id.
            string commandText = "SELECT PI.ID_PROCESS_INST,PI.NAME,PI.DATE_OPEN,PI.DATE_LIMIT FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS_INST=@ID_PROCESS";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS", processInstId } };
            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_INST");
        }

        /// <summary>
        /// Retrieve counters related to the specified process in order to display them 
        /// when a process designer uses the simulation environment
        /// </summary>
        /// <param name="processInstId">The idnetifier of the process instance</param>
        /// <returns>The datset containing counters meta data</returns>
        public DataSet GetProcessCounter(int processInstId)
        {
            // Selects counters whose ID_COUNTER equals the process name or starts with the name
            // followed by a dot. For example, name Orders matches Orders and Orders.Daily but not
            // OrdersArchive. The + operator concatenates strings in this SQL.
            string commandText = " SELECT WFPROCESS.NAME, WFCOUNTER.* FROM WFCOUNTER, WFPROCESS_INST, WFPROCESS WHERE WFPROCESS_INST.ID_PROCESS_INST = @ID_PROCESS "
                               + "   AND WFPROCESS_INST.ID_PROCESS = WFPROCESS.ID_PROCESS   "
                               + "   AND (WFCOUNTER.ID_COUNTER = WFPROCESS.NAME "
                               + "   OR WFCOUNTER.ID_COUNTER LIKE (WFPROCESS.NAME + '.%'))";

            Hashtable commandParameters = new Hashtable
            {
                {"@ID_PROCESS", processInstId }
            };

            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_COUNTER");
        }

        /// <summary>
        /// Retrieves the process instance's state.
        /// </summary>
        /// <param name="processInstId">The identifier of the process instance.</param>
        /// <returns>The process instance's state.</returns>
        public DataSet GetProcessInstanceState(int processInstId)
        {
            string commandText = " SELECT ID_STATE FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
            Hashtable commandParameters = new Hashtable { { "@ID_PROCESS_INST", processInstId } };
            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFPROCESS_INST");
        }

        /// <summary>
        /// Retrieves the activity.
        /// </summary>
        /// <param name="processInstId">The identifier of the process.</param>
        /// <param name="activityInstId">The identifier of the process workflow.</param>
        /// <returns>The activity.</returns>
        public DataSet GetProcessActivity(int processInstId, int activityInstId)
        {
            // Both ids are instance ids, matched against WFACTIVITY_INST. PARTICIPANT_NAME comes
            // from a subquery on the activity's participant.
            string commandText = "SELECT A.ID_ACTIVITY,A.NAME AS A_NAME, A.DESCRIPTION,(SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT=A.ID_PARTICIPANT) AS PARTICIPANT_NAME "
                + "FROM WFACTIVITY A,WFACTIVITY_INST AI WHERE A.ID_PROCESS=AI.ID_PROCESS"
                + "   AND A.ID_ACTIVITY=AI.ID_ACTIVITY"
                + "   AND AI.ID_PROCESS_INST=@ID_PROCESS"
                + "   AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processInstId },
                { "@ID_ACTIVITY", activityInstId }
            };
            return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "WFACTIVITY_INST");
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="withNoData">Determines if the query must be done with no row.</param>
        /// <returns>User information.</returns>
        public DataSet GetUser(int userId, bool withNoData)
        {
            string commandText;

            // withNoData queries ID_USER IS NULL, which returns the same columns with no row for
            // any user that has an id. MANAGER is the manager's USERNAME, read through a subquery.
            if (!withNoData)
            {
                commandText = "SELECT U1.FIRSTNAME, U1.LASTNAME, U1.USERNAME, U1.DATE_CREATION, U1.DATE_UPDATE,(SELECT USERNAME FROM USERS WHERE ID_USER=U1.ID_USER_MANAGER) AS MANAGER FROM USERS U1 WHERE U1.ID_USER=@ID_USER";
                Hashtable commandParameters = new Hashtable { { "@ID_USER", userId } };

                return this.myDataAccess.ExecuteQuery(commandText, commandParameters, "USERS");
            }
            else
            {
                commandText = "SELECT U1.FIRSTNAME, U1.LASTNAME, U1.USERNAME, U1.DATE_CREATION, U1.DATE_UPDATE,(SELECT USERNAME FROM USERS WHERE ID_USER=U1.ID_USER_MANAGER) AS MANAGER FROM USERS U1 WHERE ID_USER IS NULL";
                return this.myDataAccess.ExecuteQuery(commandText, "USERS");
            }



        }


        /// <summary>
        /// Determines whether the process is a subflow.
        /// </summary>
        /// <param name="processId">The identifier of the process.</param>
        /// <returns><c>true</c> if the process is a subflow; otherwise, <c>false</c>.</returns>
        public bool IsSubflow(int processId)
        {
            // True when the process exists and is flagged SUBFLOW='Y'.
            string commandText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS"
                                + " WHERE ID_PROCESS=@ID_PROCESS AND SUBFLOW='Y'";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId }
            };

            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) > 0);
        }

        /// <summary>
        /// Determines whether the Process workflow could be deleted depending on the assign activity and process existence.
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Yes | No</returns>
        /// <remarks>Executes a query against WFACTIVITY table in the database.</remarks>
        public bool IsProcessWorkflowDeletionAllowed(FilterCriteriaCollection filterCriterias)
        {
            // Repoints the caller's ID_PROCESS and ID_ACTIVITY criteria to ID_PROCESS_ASSIGN_AS
            // and ID_ACTIVITY_ASSIGN_AS, so the count finds activities whose assignment points at
            // this one; any such activity blocks deletion. The SqlField changes stay on the
            // caller's collection, and DeleteProcessWorkflow sets them again before use.
            filterCriterias["ID_PROCESS"].SqlField = "ID_PROCESS_ASSIGN_AS";
            filterCriterias["ID_ACTIVITY"].SqlField = "ID_ACTIVITY_ASSIGN_AS";
            return (CountProcessWorkflow(filterCriterias) == 0);
        }
        /// <summary>
        /// Determines whether the Process transition could be deleted 
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Yes | No</returns>
        public bool IsProcessTransitionDeletionAllowed(FilterCriteriaCollection filterCriterias)
        {
            //transition is never related to other constraints (like activitie's assignments), then could be removed without verification.
            return true;
        }

        /// <summary>
        /// Determines whether the Process activity notification could be deleted 
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Yes | No</returns>
        public bool IsActivityNotificationDeletionAllowed(FilterCriteriaCollection filterCriterias)
        {
            //to delete the activity notification, no verification needed!
            return true;
        }

        /// <summary>
        /// Determines whether the Process activity parameter could be deleted 
        /// </summary>
        /// <param name="filterCriterias">FilterCriterias object represents the filtering rules.</param>
        /// <returns>Yes | No</returns>
        public bool IsActivityParameterDeletionAllowed(FilterCriteriaCollection filterCriterias)
        {
            //If activity parameter has a REQUIRED property, then it can't be deleted!
            int applicationId = 0;

            //get process applicationId
            if (filterCriterias.Contains("ID_APPLICATION"))
            {
                // The application comes from an ID_APPLICATION criterion, or else from the
                // activity row; if no activity row is found, it stays 0.
                applicationId = DataAccess.GetInt32FieldValue(filterCriterias["ID_APPLICATION"].Value, -1);
            }
            else
            {
                FilterCriteriaCollection activityFilterCriterias = new FilterCriteriaCollection();
                activityFilterCriterias.Add(new FilterCriteria(DesignEnums.WorkflowProcessParameter.ID_PROCESS.ToString(), filterCriterias["ID_PROCESS"].Value));
                activityFilterCriterias.Add(new FilterCriteria(DesignEnums.WorkflowProcessParameter.ID_ACTIVITY.ToString(), filterCriterias["ID_ACTIVITY"].Value));
                DataSet process = GetProcessWorkflow(0, 0, new[] { DesignEnums.WorkflowProcessParameter.ID_APPLICATION.ToString() }, null, activityFilterCriterias, false);
                if (process.Tables[0].Rows.Count > 0)
                    applicationId = DataAccess.GetInt32FieldValue(process.Tables[0].Rows[0], DesignEnums.WorkflowProcessParameter.ID_APPLICATION.ToString(), -1);
            }

            //get each application parameter
            FilterCriteriaCollection filterCriterias2 = new FilterCriteriaCollection();
            // The parameter is named by a PARAM criterion, or else by NAME. Because NUM_PARAM is
            // requested, GetActivityParameters reads WFAPPLICATION_PARAM. Deletion is refused only
            // when that application parameter exists with REQUIRED 'Y'; a parameter the
            // application does not declare may be deleted.
            filterCriterias2.Add(new FilterCriteria(DesignEnums.WorkflowProcessParameter.ID_APPLICATION.ToString(), applicationId));
            filterCriterias2.Add(filterCriterias.Contains("PARAM") ? new FilterCriteria(DesignEnums.WorkflowApplicationParameter.NAME.ToString(), filterCriterias["PARAM"].Value) : new FilterCriteria(DesignEnums.WorkflowApplicationParameter.NAME.ToString(), filterCriterias["NAME"].Value));
            var process2 = GetActivityParameters(new[] { DesignEnums.WorkflowProcessParameter.NUM_PARAM.ToString(), DesignEnums.WorkflowApplicationParameter.REQUIRED.ToString() }, null, filterCriterias2);

            //in case it exist!
            if (process2.Tables[0].Rows.Count > 0)
            {
                return !(DataAccess.GetStringFieldValue(process2.Tables[0].Rows[0], DesignEnums.WorkflowApplicationParameter.REQUIRED.ToString()) == "Y");
            }
            return true;
        }

        /// <summary>
        /// Determines whether the Process is in a read-only state:
        /// This method was added in order to check if the process can be modified by Designers (UI level check).
        /// </summary>
        /// <param name="processId">Identifier of the process.</param>
        /// <returns>True | False</returns>
        public bool IsProcessReadOnly(int processId)
        {
            // True for processes whose status is ARCHIVE or ACTIVE. False for any other status or
            // for a missing process.
            string commandText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS"
                                + "   AND ID_PROCESS_STATUS IN ('ARCHIVE','ACTIVE')";

            Hashtable commandParameters = new Hashtable
            {
                { "@ID_PROCESS", processId }
            };

            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(commandText, commandParameters), 0) > 0);
        }

        /// <summary>
        /// Determines whether the param name exists for the specified the process.
        /// </summary>
        /// <param name="paramName">The parameter name of the process.</param>
        /// <param name="activityId">The process workflow identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <returns></returns>
        public bool ParamAlreadyExists(string paramName, int activityId, int processId)
        {
            Hashtable commandParameters = new Hashtable();
            string commandText = "SELECT COUNT(PARAM) FROM WFACTIVITY_PARAM WHERE PARAM=@PARAM_NAME AND ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            commandParameters.Add("@PARAM_NAME", paramName);
            commandParameters.Add("@ID_PROCESS", processId);
            commandParameters.Add("@ID_ACTIVITY", activityId);
            // Returns true when the activity already has at least one parameter with exactly this
            // name.
            int result = Convert.ToInt32(this.myDataAccess.ExecuteScalar(commandText, commandParameters));
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the process workflow already exists in the specified process.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <param name="activityName">Name of the process workflow.</param>
        /// <param name="processWorkflowId">The process workflow identifier.</param>
        /// <returns></returns>
        public bool ProcessWorkflowExists(int processId, string activityName, int processWorkflowId)
        {
            // True when another activity of the process, with a different id, already has this
            // name. For example, renaming activity 3 to a name held by activity 5 returns true,
            // while keeping activity 3's own name returns false.
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId));
            filterCriterias.Add(new FilterCriteria("NAME", activityName));
            filterCriterias.Add(new FilterCriteria("ID_ACTIVITY", processWorkflowId, ComparisonOperators.NotEqual));
            return (CountProcessWorkflow(filterCriterias) > 0);
        }


        /// <summary>
        /// Rolls back a transaction from a pending state.
        /// </summary>
        public void RollBackTransaction()
        {
            // Rolls back only when a transaction is open; otherwise the call does nothing.
            if (this.myDataAccess.IsActiveTransaction)
            {
                this.myDataAccess.RollbackTransaction();
            }
        }
        #endregion
    }
}
