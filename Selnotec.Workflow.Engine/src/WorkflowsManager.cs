/*
 * Handles the lifecycle of workflow requests (process instances): creating them from a process
 * definition, building their data context, and cancelling or closing them. Context building starts
 * in the public GetRequestContext, which checks that the request exists and reduces the caller's
 * parameter rows to a list of names. The private overload then runs one parameterized query, and
 * each result row passes through SetRequestContextParameterValue, which also writes file content
 * stored in the database to disk; DeleteRequestContextTemporaryFiles later removes those copies.
 * CancelRequest checks rights and delegates to CloseRequest, which updates the instance row inside
 * a transaction and runs HandleOnRequestClosed only after that block. Every method traces through
 * GetTrace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;

using Selnotec.My.Data;
using Selnotec.My.Diagnostics;

using Selnotec.Security;

using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Gestion des flows
    /// </summary>
    public partial class WorkflowsManager
    {
        /// <summary>
        /// Database gateway used for every query, update and transaction in this class.
        /// </summary>
        private readonly DataAccess myDataAccess;
        private ProcessesManager processesManager;
        private WorkflowDataManager workflowDataManager;
        private ParticipantMembersManager participantMembersManager;

        private static int pausedSynchroActionsCounter;
        private static int scheduledSystemActionsCounter;
        private static int timeoutSystemActionsCounter;

        /// <summary>
        /// Deletes the disk copies of FILE-typed runtime data whose content is stored in the
        /// database. A missing or empty path is logged as an error rather than thrown, and a failed
        /// delete is caught and traced, so one bad file never stops the remaining ones.
        /// </summary>
        private void DeleteRequestContextTemporaryFiles(int processInstanceId)
        {
            TraceMethod trace = GetTrace("DeleteRequestContextTemporaryFiles", new List<KeyValuePair<string, object>>
                { new KeyValuePair<string, object>("processInstanceId", processInstanceId) } );
            trace.TraceEnter();

            Hashtable parameters = new Hashtable();
            // Only the first value of each dataset (NUM_VALUE=1) is read, and only for FILE data
            // flagged both RUNTIME='Y' and STOREINDB='Y'. These are the datasets whose content
            // SetRequestContextParameterValue writes to disk.
            string query = "SELECT DV.ID_DATASET,DV.NUM_VALUE,D.RUNTIME,D.DATE_CREATION," +
                            "DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME " +
                            "FROM WFPROCESS_INST_RELDATA PIR,WFDATASET D,WFDATASET_VALUE DV " +
                            "WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST AND PIR.ID_DATASET=D.ID_DATASET " +
                            "AND PIR.ID_DATASET=DV.ID_DATASET AND D.ID_DATASET=DV.ID_DATASET " +
                            "AND DV.NUM_VALUE=1 AND D.ID_DATATYPE='FILE' AND D.RUNTIME='Y' AND D.STOREINDB='Y'";
            parameters.Add("@ID_PROCESS_INST", processInstanceId);

            DataSet fileDatasets = myDataAccess.ExecuteQuery(query, parameters, "WFDATASET");
            IEnumerator enumerator = fileDatasets.Tables["WFDATASET"].Rows.GetEnumerator();

            while (enumerator.MoveNext()) 
            {
                // The path is resolved from the whole result row, which is why the query aliases
                // VALUE_FILE_NAME and selects RUNTIME and DATE_CREATION.
                string filePath = WorkflowDataManager.GetWorkflowDataFilePath((DataRow) enumerator.Current,false);
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                    trace.TraceError("File " + filePath + " does not exist");
                else
                {
                    try
                    {
                        trace.TraceInformation("Delete file " + filePath);
                        File.Delete(filePath);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceCatch(exception);
                    }
                }
            }

            // Released only after the loop, because the enumerator walks rows of this DataSet.
            fileDatasets.Dispose();

            trace.TraceReturn();
        }

        #region GetRequestContext

        /// <summary>
        /// Throws InvalidOperationException when the request does not exist. The context parameters
        /// only select which data to return: just their "name" column is used. A null argument, or
        /// an empty parameter table, returns every data item of the request.
        /// </summary>
        public DataSet GetRequestContext(int processInstanceId, DataSet contextParameters = null)
        {
            TraceMethod trace = GetTrace("GetRequestContext", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("contextParameters", contextParameters)
                });
            trace.TraceEnter();

            if (!RequestExists(processInstanceId))
            {
                var exn = new InvalidOperationException("The request does not exist.");
                trace.TraceThrow(exn);
                throw exn;
            }

            List<string> dataNames = new List<string>();

            if (contextParameters != null) 
            {
                // Iterates through the table's DefaultView, so any row filter set on that view
                // also limits which names are requested.
                foreach (DataRowView parameter in contextParameters.Tables["parameter"].DefaultView)
                {
                    dataNames.Add(parameter["name"].ToString());
                }
            }

            DataSet requestContext = GetRequestContext(processInstanceId, dataNames);

            trace.TraceReturnValue(requestContext);
            return requestContext;
        }

        /// <summary>
        /// Builds a context DataSet holding one "parameter" row per request data item, optionally
        /// restricted to the given names. dataNames must not be null; an empty list means no name
        /// filter.
        /// </summary>
        private DataSet GetRequestContext(int processInstanceId, List<string> dataNames)
        {
            TraceMethod trace = GetTrace("GetRequestContext", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("dataNames", dataNames)
                });
            trace.TraceEnter();

            var parameters = new Hashtable() { { "@PROCESS_INST_ID", processInstanceId } };
            var dataNameParameters = new List<string>();
            // Each name becomes its own SQL parameter, and only the generated parameter names are
            // concatenated into the text. For example, ["Amount","Invoice"] yields @DATA_NAME0 and
            // @DATA_NAME1, giving the clause IN (@DATA_NAME0,@DATA_NAME1).
            for (int i = 0; i < dataNames.Count; i++)
            {
                string parameterName = "@DATA_NAME" + i;
                parameters.Add(parameterName, dataNames[i]);
                dataNameParameters.Add(parameterName);
            }
            // Null when there are no names, so the IN clause below is left out and every data item
            // is returned.
            string dataNamesSubquery = dataNameParameters.Count > 0 ? string.Join(",", dataNameParameters.ToArray()) : null;

            // R.ID_PROCESS=PI.ID_PROCESS keeps only data defined for the instance's own process,
            // and DSV.NUM_VALUE=1 keeps one value row per dataset. DSV.* supplies the VALUE_*
            // columns and ID_DATASET read by SetRequestContextParameterValue. DIRECTION is not
            // selected, so these parameters default to INOUT.
            string query = "SELECT R.NAME,R.ID_DATATYPE,DSV.*, DS.STOREINDB " +
                                "FROM WFRELDATA R,WFPROCESS_INST PI,WFPROCESS_INST_RELDATA PIR,WFDATASET DS,WFDATASET_VALUE DSV, WFPROCESS_RELDATA PR " +
                                "WHERE PIR.ID_PROCESS_INST=@PROCESS_INST_ID " +
                                "AND PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
                                "AND PIR.ID_RELDATA=R.ID_RELDATA " +
                                "AND PIR.ID_DATASET=DS.ID_DATASET " +
                                "AND R.ID_RELDATA=PR.ID_RELDATA " +
                                "AND R.ID_PROCESS=PI.ID_PROCESS " +
                                "AND DS.ID_DATASET=DSV.ID_DATASET " +
                                "AND DSV.NUM_VALUE=1";
            if (!string.IsNullOrEmpty(dataNamesSubquery))
            {
                query += " AND R.NAME IN (" + dataNamesSubquery + ")";
            }

            // Parameters come out in the process's display order, with the name breaking ties.
            query += " ORDER BY PR.DISP_ORDER,R.NAME";

            var dataSet = myDataAccess.ExecuteQuery(query, parameters, "WFRELDATA");

            // Starts from an empty context whose "parameter" table receives one row per query
            // result row.
            DataSet context = DalviVio.My.Data.ContextHelper.GetEmptyContext();

            foreach (DataRow requestDataValue in dataSet.Tables["WFRELDATA"].Rows) 
            {
                DataRow newParameter = context.Tables["parameter"].NewRow();
                SetRequestContextParameterValue(newParameter, requestDataValue);

                context.Tables["parameter"].Rows.Add(newParameter);
            }

            dataSet.Dispose();

            trace.TraceReturnValue(context);
            return context;
        }

        /// <summary>
        /// Copies one database value row into a context parameter row. The typed columns are chosen
        /// by ID_DATATYPE: TEXT, NUMERIC, DATETIME or FILE. Any other type throws
        /// InvalidOperationException, which aborts the whole context build for the calling method.
        /// </summary>
        private void SetRequestContextParameterValue(DataRow parameter, DataRow requestDataValue)
        {
            TraceMethod trace = GetTrace("SetRequestContextParameterValue", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("parameter", parameter),
                new KeyValuePair<string, object>("requestDataValue", requestDataValue)
            });
            trace.TraceEnter();

            parameter["name"] = DataAccess.GetStringFieldValue(requestDataValue, "NAME");
            // The direction is read only when the source query selected it, as
            // GetSubRequestOutputContext does; otherwise it defaults to "INOUT".
            parameter["direction"] = requestDataValue.Table.Columns.Contains("DIRECTION") ? DataAccess.GetStringFieldValue(requestDataValue, "DIRECTION") : "INOUT";
            string dataType = DataAccess.GetStringFieldValue(requestDataValue, "ID_DATATYPE");
            parameter["dataType"] = dataType;

            switch (dataType)
            {
                case "TEXT":
                    parameter["textValue"] = DataAccess.GetStringFieldValue(requestDataValue, "VALUE_TEXT");
                    break;
                case "NUMERIC":
                    // A null from GetFieldValue is stored as DBNull, so an unset number stays
                    // empty instead of becoming zero.
                    parameter["numericValue"] = DataAccess.GetFieldValue(requestDataValue, "VALUE_NUMERIC") != null ? DataAccess.GetFieldValue(requestDataValue, "VALUE_NUMERIC") : (object)DBNull.Value;
                    break;
                case "DATETIME":
                    // The DateTime.MinValue fallback is only a formal default, since this branch
                    // runs only when the field is non-null.
                    parameter["dateTimeValue"] = DataAccess.GetFieldValue(requestDataValue, "VALUE_DATETIME") != null ? DataAccess.GetDateTimeFieldValue(requestDataValue, "VALUE_DATETIME", DateTime.MinValue) : (object)DBNull.Value;
                    break;
                case "FILE":
                    // A FILE value without a file name leaves every file column, including
                    // filePath, unset.
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(requestDataValue, "VALUE_FILE_NAME")))
                    {
                        parameter["fileName"] = DataAccess.GetStringFieldValue(requestDataValue, "VALUE_FILE_NAME");
                        parameter["fileDescription"] = DataAccess.GetStringFieldValue(requestDataValue, "VALUE_FILE_DESCRIPTION");
                        parameter["fileContentType"] = DataAccess.GetStringFieldValue(requestDataValue, "VALUE_FILE_CONTENTTYPE");
                        parameter["fileSize"] = DataAccess.GetFieldValue(requestDataValue, "VALUE_FILE_SIZE") != null ? DataAccess.GetDoubleFieldValue(requestDataValue, "VALUE_FILE_SIZE", 0) : (object)DBNull.Value;
                        parameter["fileDateLastModified"] = DataAccess.GetFieldValue(requestDataValue, "VALUE_FILE_DATELASTMODIFIED") != null ? DataAccess.GetDateTimeFieldValue(requestDataValue, "VALUE_FILE_DATELASTMODIFIED", DateTime.MinValue) : (object)DBNull.Value;
                        parameter["fileOriginalPath"] = DataAccess.GetStringFieldValue(requestDataValue, "VALUE_FILE_ORIGINALPATH");

                        // save the file on disk
                        var dataSetId = DataAccess.GetInt32FieldValue(requestDataValue, "ID_DATASET", -1);
                        // The path comes from the dataset id; -1 is used when the row has no
                        // ID_DATASET value.
                        var filePath = this.WorkflowDataManager.GetWorkflowDataFilePath(dataSetId, true);
                        parameter["filePath"] = filePath;
                        // Bytes are written only when STOREINDB is "Y" (treated as "N" when
                        // absent) and the content is not DBNull. Otherwise filePath is still set,
                        // but nothing is written here. An existing file at the path is
                        // overwritten.
                        if (DataAccess.GetStringFieldValue(requestDataValue,"STOREINDB", "N") == "Y" && requestDataValue["VALUE_FILE_CONTENT"] != DBNull.Value)
                            File.WriteAllBytes(filePath, (byte[]) requestDataValue["VALUE_FILE_CONTENT"]);
                    }
                    break;
                default:
                    var exn = new InvalidOperationException("Invalid Workflow data type.");
                    trace.TraceThrow(exn);
                    throw exn;
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Builds a context with only the OUT and INOUT data of the instance's process, each row
        /// carrying its real DIRECTION. The LEFT OUTER JOIN keeps datasets that have no value row.
        /// With no NUM_VALUE filter, a dataset with several value rows produces several parameter
        /// rows.
        /// </summary>
        private DataSet GetSubRequestOutputContext(int processInstanceId)
        {
            TraceMethod trace = GetTrace("GetSubRequestOutputContext", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId) } );
            trace.TraceEnter();

            var query = "SELECT R.NAME, R.ID_DATATYPE, PR.DIRECTION, D.STOREINDB, DSV.* " +
                        "FROM WFPROCESS_INST PI, WFPROCESS_RELDATA PR, WFRELDATA R, WFPROCESS_INST_RELDATA WIR, WFDATASET D " +
                            "LEFT OUTER JOIN WFDATASET_VALUE DSV ON D.ID_DATASET = DSV.ID_DATASET " +
                        "WHERE PI.ID_PROCESS_INST=@ID_PROCESS_INST AND PR.ID_PROCESS=PI.ID_PROCESS " +
                        "AND (PR.DIRECTION = 'OUT' OR PR.DIRECTION = 'INOUT') " +
                        "AND R.ID_RELDATA=PR.ID_RELDATA AND WIR.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
                        "AND WIR.ID_RELDATA=PR.ID_RELDATA AND WIR.ID_DATASET=D.ID_DATASET";

            var parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } } ;
            var ds = myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST");
            var context = DalviVio.My.Data.ContextHelper.GetEmptyContext();

            foreach (DataRow requestDataValue in ds.Tables[0].Rows)
            {
                var newParameter = context.Tables["parameter"].NewRow();
                SetRequestContextParameterValue(newParameter, requestDataValue);
                context.Tables[0].Rows.Add(newParameter);
            }

            ds.Dispose();

            trace.TraceReturnValue(context);
            return context;
        }

        #endregion

        /// <summary>
        /// connectedUser is required even for system calls. The permission check is skipped when
        /// isSystem is true. The default exceptionTypeId "CANCEL" is non-empty, so CloseRequest
        /// marks the request aborted; passing null or empty would close it as completed instead.
        /// </summary>
        public void CancelRequest(int processInstanceId, WorkflowUserIdentity connectedUser, bool isSuperUserMode = false, 
                            bool isNotifyAbort = true, bool isSystem = false, string exceptionTypeId = "CANCEL", 
                            WorkflowException workflowException = null)
        {
            TraceMethod bag = GetTrace("CancelRequest", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode),
                    new KeyValuePair<string, object>("isNotifyAbort", isNotifyAbort),
                    new KeyValuePair<string, object>("isSystem", isSystem),
                    new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId),
                    new KeyValuePair<string, object>("workflowException", workflowException)
                } );
            bag.TraceEnter();

            if (connectedUser == null) 
            {
                var exn = new ArgumentNullException("connectedUser");
                bag.TraceThrow(exn);
                throw exn;
            }

            // isSuperUserMode only affects this permission check; CloseRequest derives its own
            // flag from exceptionTypeId.
            if (!isSystem && !connectedUser.CanCancelRequest(processInstanceId, isSuperUserMode))
            {
                Exception exn = new Exception("Security: the process instance cannot be cancelled.");
                bag.TraceThrow(exn);
                throw exn;
            }

            CloseRequest(processInstanceId, connectedUser, isSystem, exceptionTypeId, workflowException, isNotifyAbort);

            bag.TraceReturn();
        }

        /// <summary>
        /// Sets the instance to closed in one transaction, then raises the closing handling. Throws
        /// InvalidOperationException when the request does not exist or is already closed.
        /// </summary>
        private void CloseRequest(int processInstanceId, WorkflowUserIdentity connectedUser, bool isSystem=false, string exceptionTypeId=null, WorkflowException workflowException=null, bool isNotifyAbort=true)
        {
            TraceMethod bag = GetTrace("CloseRequest", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("isSystem", isSystem),
                    new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId),
                    new KeyValuePair<string, object>("workflowException", workflowException),
                    new KeyValuePair<string, object>("isNotifyAbort", isNotifyAbort)
                } );
            bag.TraceEnter();

            if (connectedUser == null)
            {
                var exn = new ArgumentNullException("connectedUser");
                bag.TraceThrow(exn);
                throw exn;
            }

            // A non-empty exception type means an abort. For example, "CANCEL" gives substate
            // aborted, while null gives substate completed.
            bool isSuperUserMode = !string.IsNullOrEmpty(exceptionTypeId);

            // The returned flag controls both commit and rollback below; neither is called when it
            // is false.
            var transactionInProgress = myDataAccess.BeginTransaction();
            bag.TraceBeginTransaction(transactionInProgress);

            DataRow processInstance;

            try
            {
                string query = "SELECT * FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
                var parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };

                var ds = myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST");
                // The exception thrown here reaches the catch block, so any transaction started
                // above is rolled back.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds.Dispose();

                    var exn = new InvalidOperationException(string.Format("The request '{0}' does not exist.", processInstanceId));
                    bag.TraceThrow(exn);
                    throw exn;
                }

                processInstance = ds.Tables[0].Rows[0];

                // Exact, case-sensitive comparison: only the state "closed" blocks a second close.
                if (DataAccess.GetStringFieldValue(processInstance, "ID_STATE").Equals("closed"))
                {
                    ds.Dispose();

                    var exn = new InvalidOperationException(string.Format("The request '{0}' is already closed.", processInstanceId));
                    bag.TraceThrow(exn);
                    throw exn;
                }
                
                // Close and state-update dates are both set in UTC.
                processInstance["DATE_CLOSE"] = DateTime.UtcNow;
                processInstance["ID_STATE"] = "closed";
                processInstance["ID_SUBSTATE"] = isSuperUserMode ? "aborted" : "completed";
                processInstance["DATE_STATE_UPDATE"] = DateTime.UtcNow;

                if (isSuperUserMode) 
                {
                    processInstance["ID_SUBSTATE"] = "aborted";
                    processInstance["ID_EXCEPTION_TYPE"] = exceptionTypeId;

                    if (!isSystem) 
                    {
                        // The aborting user is recorded only for non-system aborts; system aborts
                        // keep just the exception type.
                        processInstance["ID_USER_ABORTED"] = connectedUser.UserId;
                    }
                }

                // Writes the modified row back through an adapter built from the same SELECT, so
                // the update targets WFPROCESS_INST.
                myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(query,true), ds, "WFPROCESS_INST");
                ds.Dispose();

                // Runs inside the same transaction, so if it fails, the state change rolls back
                // too.
                BindRequestReadOnlyDataset(processInstanceId);

                if (transactionInProgress)
                {
                    bag.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exn)
            {
                bag.TraceCatch(exn);

                if (transactionInProgress)
                {
                    bag.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                bag.TraceThrow(exn);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }

            // Runs after the try block, so a failure here does not undo the close. processInstance
            // still holds the updated values even though its DataSet has been disposed.
            HandleOnRequestClosed(processInstance, connectedUser, isSystem, exceptionTypeId, workflowException, isNotifyAbort);

            bag.TraceReturn();
        }

        /// <summary>
        /// Looks up the process definition by id and delegates to the row-based overload, passing a
        /// null DataRow as the last argument.
        /// </summary>
        public int CreateRequest(int processId, WorkflowUserIdentity requester, WorkflowUserIdentity connectedUser, DataSet context = null)
        {
            TraceMethod bag = GetTrace("CreateRequest", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processId", processId),
                    new KeyValuePair<string, object>("requester", requester),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("context", context)
                });
            bag.TraceEnter();

            var instanceId = CreateRequest(ProcessesManager.GetProcess(processId), requester, connectedUser, context, (DataRow)null);

            bag.TraceReturnValue(instanceId);
            return instanceId;
        }

        /// <summary>
        /// A processVersion above zero selects that exact version. Zero or a negative value selects
        /// the latest version, with isTest passed to the lookup. For example, ("Leave", 0, false,
        /// …) uses the latest version of "Leave".
        /// </summary>
        public int CreateRequest(string processName, int processVersion, bool isTest, 
            WorkflowUserIdentity requester, WorkflowUserIdentity connectedUser, DataSet context)
        {
            TraceMethod bag = GetTrace("CreateRequest", new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processName", processName),
                    new KeyValuePair<string, object>("processVersion", processVersion),
                    new KeyValuePair<string, object>("isTest", isTest),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("requester", requester),
                    new KeyValuePair<string, object>("context", context)
                });
            bag.TraceEnter();

            // Checked before any lookup, so a null or empty name never reaches ProcessesManager.
            if (string.IsNullOrEmpty(processName)) {
                var exn = new ArgumentException("A process name is required.");
                bag.TraceThrow(exn);
                throw exn;
            }

            var processDataRow = processVersion > 0 ? ProcessesManager.GetProcess(processName, processVersion) : ProcessesManager.GetLatestProcessVersion(processName, isTest);
            var instanceId = CreateRequest(processDataRow, requester, connectedUser, context, (DataRow)null);

            bag.TraceReturnValue(instanceId);
            return instanceId;
        }

        /// <summary>
        /// Each TraceMethod is bound to MyTraceSource and carries this manager's instance id and
        /// creation time along with the method name and its traced arguments.
        /// </summary>
        TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, this.classInstanceId, this.classInstanceCreatedAt);
        }
    }
}
