/*
 * Runs the lifecycle of workflow requests (process instances): creating them, deleting them alone
 * or as ghost requests, reacting when one closes, stamping a lock date, and rebinding read-only
 * data. CreateRequest checks its arguments, the requester's rights, the definition when in TEST
 * status and any external context, and inserts the instance row, the parent link and the relative
 * counters in one transaction. Dataset creation, context merge and creation actions run after that
 * block. Deletion goes through the private DeleteRequest, which removes synchronous sub-requests
 * first and recurses through DeleteSubRequests. All database work shares myDataAccess and reads
 * configuration from Settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;
using Selnotec.My.DateTimes;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    public partial class WorkflowsManager
    {
        #region Requests management

        /// <summary>
        /// Create new request
        /// </summary>
        /// <param name="process">Process datarow.</param>
        /// <param name="requester">Requester user identity (must match connectedUser if connectedUser is not in sudo mode).</param>
        /// <param name="connectedUser">Connected user identity (must be sudo mode enabled if requester does not match).</param>
        /// <param name="context">Optional runtime context.</param>
        /// <param name="action">Optional parent action</param>
        /// <returns>Puts the request instance identifier.</returns>
        private int CreateRequest(DataRow process,
                                  WorkflowUserIdentity requester,
                                  WorkflowUserIdentity connectedUser,
                                  DataSet context = null,
                                  DataRow action = null)
        {
            // The trace records every argument on entry, and each exit path below reports itself
            // through it before it throws or returns.
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("CreateRequest", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("process", process), new KeyValuePair<string, object>("requester", requester), new KeyValuePair<string, object>("connectedUser", connectedUser), new KeyValuePair<string, object>("context", context), new KeyValuePair<string, object>("action", action) });
            trace.TraceEnter();
            // Null checks run in the order process, connectedUser, requester, so only the first
            // missing argument is reported.
            if (process == null)
            {
                ArgumentNullException argumentNullExceptionProcess = new ArgumentNullException("process");
                trace.TraceThrow(argumentNullExceptionProcess);
                throw argumentNullExceptionProcess;
            }
            if (connectedUser == null)
            {
                ArgumentNullException argumentNullExceptionConnectedUser = new ArgumentNullException("connectedUser");
                trace.TraceThrow(argumentNullExceptionConnectedUser);
                throw argumentNullExceptionConnectedUser;
            }
            if (requester == null)
            {
                ArgumentNullException argumentNullExceptionRequester = new ArgumentNullException("requester");
                trace.TraceThrow(argumentNullExceptionRequester);
                throw argumentNullExceptionRequester;
            }
            // A non-null parent action means the request is launched as a sub-process. The parent
            // instance id, activity id and execution type read from it are stored on the new row
            // and used to link the parent activity back to the child.
            bool subprocess = action != null;
            int? parentProcessInstanceId = null;
            int? parentActivityInstanceId = null;
            string execType = null;
            if (subprocess)
            {
                parentProcessInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
                parentActivityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
                execType = DataAccess.GetStringFieldValue(action, "ID_EXEC_TYPE");
            }
            bool? doesContextExists = context != null;
            // A caller-supplied context and a parent action cannot both be given, because for a
            // sub-process the context is read from the parent action after the row is inserted.
            if (doesContextExists == true && subprocess == true)
            {
                ArgumentException argumentException = new ArgumentException("A request cannot be launch with a context and from a parent request action.");
                trace.TraceThrow(argumentException);
                throw argumentException;
            }
            string processStatus = DataAccess.GetStringFieldValue(process, "ID_PROCESS_STATUS");
            int processId = DataAccess.GetInt32FieldValue(process, "ID_PROCESS");
            // Authorization is checked against the requester, not the connected user.
            if (!requester.CanCreateRequest(process))
            {
                InvalidOperationException invalidOperationExceptionRequester = new InvalidOperationException("You are not authorized to launch the process.");
                trace.TraceThrow(invalidOperationExceptionRequester);
                throw invalidOperationExceptionRequester;
            }
            // Check process definition before starting it when on test state
            bool isProcessTestState = processStatus == "TEST";
            // The && short-circuits, so the definition validator is built and run only for a TEST
            // process. A process in any other status is not re-validated here.
            if (isProcessTestState && !new ProcessDefinitionValidator(Settings, myDataAccess, processId).IsDefinitionValid())
            {
                WorkflowException workflowExceptionProcessDefinitionValidator = new WorkflowException(WorkflowException.ExceptionCode.ErrorProcessDefinitionNotValid, "MethodName", "The process definition is not valid.");
                trace.TraceThrow(workflowExceptionProcessDefinitionValidator);
                throw workflowExceptionProcessDefinitionValidator;
            }
            // A context-based launch passes for a TEST process whatever these flags hold.
            // Otherwise SUBFLOW must be "Y" and ACCESSLEVEL must be "PUBLIC" or "API". For
            // example, a non-TEST process with SUBFLOW "Y" and ACCESSLEVEL "PRIVATE" fails the
            // check at the next line.
            bool isProcessSubflow = DataAccess.GetStringFieldValue(process, "SUBFLOW") == "Y";
            bool isProcessApiAccessible = DataAccess.GetStringFieldValue(process, "ACCESSLEVEL") == "PUBLIC" || DataAccess.GetStringFieldValue(process, "ACCESSLEVEL") == "API";
            if (doesContextExists == true && !isProcessTestState && (!isProcessSubflow || !isProcessApiAccessible))
            {
                InvalidOperationException invalidOperationExceptionContext = new InvalidOperationException("The process cannot be launched by an external application because the sub-process mode with public or api access is disabled.");
                trace.TraceThrow(invalidOperationExceptionContext);
                throw invalidOperationExceptionContext;
            }

            // Ajout du contrôle des paramètres de workflow.
            if (doesContextExists == true)
            {
                // These are the input parameters declared by the process definition. Each one must
                // be present in the supplied context by name, with an identical data type string.
                DataSet processParameters = ProcessesManager.GetProcessInputParameters(processId);
                // When the process declares parameters but the context's "parameter" table has no
                // rows, the launch fails at once with a WorkflowException instead of reporting
                // each missing name.
                if (processParameters.Tables[0].Rows.Count > 0 && context.Tables["parameter"].Rows.Count == 0)
                {
                    WorkflowException workflowExceptionParametersMismatch = new WorkflowException(WorkflowException.ExceptionCode.ErrorSubprocessMissingParameter, trace.MethodName, "An error occurred while starting a sub-process instance: There are no parameters defined in the parent activity instance Workflow context.");
                    trace.TraceThrow(workflowExceptionParametersMismatch);
                    throw workflowExceptionParametersMismatch;
                }

                // Sorting the view on "name" is required before DataView.Find, which searches on
                // the sort key and returns -1 when no row matches.
                DataView parameters = context.Tables[0].DefaultView;
                parameters.Sort = "name";

                // The loop runs over the declared parameters, so context entries the process does
                // not declare are ignored rather than rejected.
                foreach (DataRow parameter in processParameters.Tables[0].Rows)
                {
                    string parameterName = DataAccess.GetStringFieldValue(parameter, "NAME");
                    int index = parameters.Find(parameterName);

                    if (index == -1)
                    {
                        InvalidOperationException invalidOperationExceptionParametersMismatch = new InvalidOperationException("Missing workflow context parameter '" + parameterName + "'.");
                        trace.TraceThrow(invalidOperationExceptionParametersMismatch);
                        throw invalidOperationExceptionParametersMismatch;
                    }

                    string currentDataType = DataAccess.GetStringFieldValue(parameters[index], "dataType");
                    string expectedDataType = DataAccess.GetStringFieldValue(parameter, "ID_DATATYPE");

                    // Types are compared as exact strings. For example, a declared "NUMERIC"
                    // parameter supplied with dataType "TEXT" fails with the numeric message.
                    if (currentDataType != expectedDataType)
                    {
                        InvalidOperationException invalidOperationExceptionDataType;

                        // The message is chosen by the expected type. A declared type outside the
                        // four known ones is reported as an invalid workflow data type.
                        switch (expectedDataType)
                        {
                            case "TEXT": invalidOperationExceptionDataType = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a string value."); break;
                            case "NUMERIC": invalidOperationExceptionDataType = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a numeric value."); break;
                            case "DATETIME": invalidOperationExceptionDataType = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a datetime value."); break;
                            case "FILE": invalidOperationExceptionDataType = new InvalidOperationException("Workflow context parameter '" + parameterName + "' must have a file value."); break;
                            default: invalidOperationExceptionDataType = new InvalidOperationException("Invalid workflow data type '" + expectedDataType + "'."); break;
                        }

                        trace.TraceThrow(invalidOperationExceptionDataType);
                        throw invalidOperationExceptionDataType;
                    }
                }

                // The parameter definitions are disposed only when every declared parameter has
                // passed.
                processParameters.Dispose();
            }

            // The returned flag decides whether this method commits or rolls back below. When it
            // is false, neither happens here.
            bool isTransactional = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(isTransactional);

            int processInstanceId;
            try
            {
                // The new instance id comes from the counter keyed by table and column,
                // incremented by 1. The same id is the row key and the name suffix: process
                // "Leave" with id 42 gets the name "Leave #42".
                processInstanceId = IncrementCounter("WFPROCESS_INST.ID_PROCESS_INST", 1);
                string processName = DataAccess.GetStringFieldValue(process, "NAME");
                string processDescription = DataAccess.GetStringFieldValue(process, "DESCRIPTION");
                int? durationValue = DataAccess.GetNullableInt32FieldValue(process, "LIMIT");
                string durationUnit = DataAccess.GetStringFieldValue(process, "ID_DURATION_UNIT");
                // A "Y" here means the limit is counted in working time. The date is then computed
                // by AddWorkerDay with the configured time zone, work hours and days off instead
                // of plain calendar arithmetic.
                bool durationIsDL = DataAccess.GetStringFieldValue(process, "DURATION_WORKHOUR").Equals("Y");
                // The new row starts in state "open", substate "running". The four dates come from
                // separate UtcNow calls. ID_USER_REQUESTER_REAL stores the connected user's
                // DelegatedUserId, so the row keeps both the requester and the identity that
                // actually launched it.
                Hashtable parameters = new Hashtable()
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_PROCESS", processId },
                    { "@DESCRIPTION", processDescription },
                    { "@NAME", processName + " #" + processInstanceId },
                    { "@DATE_OPEN", DateTime.UtcNow },
                    { "@DATE_UPDATE", DateTime.UtcNow },
                    { "@DATE_START", DateTime.UtcNow },
                    { "@DATE_STATE_UPDATE", DateTime.UtcNow },
                    { "@ID_USER_REQUESTER", requester.UserId },
                    { "@ID_STATE", "open" },
                    { "@ID_SUBSTATE", "running" },
                    { "@TEST", isProcessTestState ? "Y" : "N" },
                    { "@ID_USER_REQUESTER_REAL", connectedUser.DelegatedUserId }
                };

                // With no LIMIT value, DATE_LIMIT is stored as NULL and the request has no
                // deadline.
                if (durationValue.HasValue)
                {
                    if (durationIsDL)
                    {
                        // The special days off and week days off settings are comma-separated
                        // lists, split here into arrays for the working-time calculation.
                        parameters.Add("@DATE_LIMIT", DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone, durationUnit, durationValue.Value, DateTime.UtcNow, Settings.EngineWorkHourStart,
                                                                                   Settings.EngineWorkHourEnd, Settings.ApplicationGlobalResourcesPath, Settings.EngineSpecialDaysOff.Split(new char[] { ',' }),
                                                                                   Settings.EngineCountryDaysOff, Settings.EngineWeekDaysOff.Split(new char[] { ',' })));
                    }
                    else
                    {
                        parameters.Add("@DATE_LIMIT", DateTimesHelper.DateAdd(durationUnit, durationValue.Value, DateTime.UtcNow));
                    }
                }
                else
                {
                    parameters.Add("@DATE_LIMIT", DBNull.Value);
                }

                // Every placeholder named in the INSERT below must exist in the table. For a
                // top-level request the parent columns are therefore bound to DBNull rather than
                // left out.
                if (subprocess)
                {
                    parameters.Add("@ID_PARENTPROCESS_INST", parentProcessInstanceId.Value);
                    parameters.Add("@ID_PARENTACTIVITY_INST", parentActivityInstanceId.Value);
                    parameters.Add("@ID_EXEC_TYPE", execType);
                }
                else
                {
                    parameters.Add("@ID_PARENTPROCESS_INST", DBNull.Value);
                    parameters.Add("@ID_PARENTACTIVITY_INST", DBNull.Value);
                    parameters.Add("@ID_EXEC_TYPE", DBNull.Value);
                }

                string sql = "INSERT INTO WFPROCESS_INST ( ID_PROCESS_INST, ID_PROCESS, DESCRIPTION, NAME, DATE_OPEN, DATE_UPDATE, DATE_STATE_UPDATE, DATE_START" +
                             ", ID_USER_REQUESTER, ID_STATE, ID_SUBSTATE, TEST, DATE_LIMIT, ID_PARENTPROCESS_INST, ID_PARENTACTIVITY_INST, ID_EXEC_TYPE, ID_USER_REQUESTER_REAL)" +
                             " VALUES (@ID_PROCESS_INST, @ID_PROCESS, @DESCRIPTION, @NAME, @DATE_OPEN, @DATE_UPDATE, @DATE_STATE_UPDATE, @DATE_START" +
                             ", @ID_USER_REQUESTER, @ID_STATE, @ID_SUBSTATE, @TEST, @DATE_LIMIT, @ID_PARENTPROCESS_INST, @ID_PARENTACTIVITY_INST, @ID_EXEC_TYPE, @ID_USER_REQUESTER_REAL)";

                myDataAccess.ExecuteNonQuery(sql, parameters);

                // For a sub-process, the parent activity instance is pointed at the new child
                // instance through ID_SUBPROCESS_INST. DeleteSubRequests later relies on this
                // link.
                if (subprocess)
                {
                    parameters.Clear();
                    parameters.Add("@ID_PROCESS_INST", parentProcessInstanceId);
                    parameters.Add("@ID_ACTIVITY_INST", parentActivityInstanceId);
                    parameters.Add("@ID_SUBPROCESS_INST", processInstanceId);

                    sql = "UPDATE WFACTIVITY_INST SET ID_SUBPROCESS_INST=@ID_SUBPROCESS_INST" +
                          " WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
                          "   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";

                    myDataAccess.ExecuteNonQuery(sql, parameters);
                }

                int processRelativeCounterValue;
                int monthRelativeCounterValue;
                int yearRelativeCounterValue;
                // Three relative counters are taken for this process name: overall, per month and
                // per year. A failure throws inside the try, so the catch below rolls back when
                // this method owns the transaction.
                if (!TryIncrementProcessRelativeCounters(processName,
                                                         out processRelativeCounterValue,
                                                         out monthRelativeCounterValue,
                                                         out yearRelativeCounterValue))
                {
                    InvalidOperationException invalidOperationExceptionAfterTransaction = new InvalidOperationException("The process relative counters creation failed.");
                    trace.TraceThrow(invalidOperationExceptionAfterTransaction);
                    throw invalidOperationExceptionAfterTransaction;
                }

                // The hashtable is reused, and it is cleared so that keys from the previous
                // statement are not sent as extra parameters.
                parameters.Clear();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_PROCESS_INST_REL", processRelativeCounterValue);
                parameters.Add("@ID_PROCESS_INST_REL_MONTH", monthRelativeCounterValue);
                parameters.Add("@ID_PROCESS_INST_REL_YEAR", yearRelativeCounterValue);

                sql = "UPDATE WFPROCESS_INST" +
                      " SET ID_PROCESS_INST_REL=@ID_PROCESS_INST_REL" +
                      ", ID_PROCESS_INST_REL_MONTH=@ID_PROCESS_INST_REL_MONTH" +
                      ", ID_PROCESS_INST_REL_YEAR=@ID_PROCESS_INST_REL_YEAR" +
                      " WHERE ID_PROCESS_INST=@ID_PROCESS_INST";

                myDataAccess.ExecuteNonQuery(sql, parameters);

                if (isTransactional)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exceptionCreateRequest)
            {
                // Any failure after BeginTransaction lands here. The rollback happens only when
                // this method opened the transaction, and the bare throw keeps the original stack
                // trace.
                trace.TraceCatch(exceptionCreateRequest);

                if (isTransactional)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                trace.TraceThrow(exceptionCreateRequest);
                throw;
            }

            // The request dataset is created after the transaction block, using the instance id
            // assigned above.
            CreateRequestDataset(processInstanceId);

            if (subprocess)
            {
                // For a sub-process, the parent action's dataset is created and its context
                // replaces the context argument, which was null because of the check at the top.
                CreateActionDataset(parentProcessInstanceId.Value, parentActivityInstanceId.Value);
                context = GetActionContext(parentProcessInstanceId.Value, parentActivityInstanceId.Value, connectedUser);
            }

            // Update dataset (if the request dataset is specified or when launched from a subprocess activity)
            if (doesContextExists == true || subprocess)
            {
                try
                {
                    // Only a WorkflowException is wrapped into an InvalidOperationException with a
                    // "CreateRequest:" prefix. Other exception types propagate unchanged.
                    UpdateRequestDataset(processInstanceId, context);
                }
                catch (WorkflowException workflowException)
                {
                    trace.TraceCatch(workflowException);
                    InvalidOperationException invalidOperationException = new InvalidOperationException("An error has occurred during the process workflow: CreateRequest: " + workflowException.Message);
                    trace.TraceThrow(invalidOperationException);
                    throw invalidOperationException;
                }
            }

            // The creation actions run last, once the row, the counters and the dataset are all in
            // place.
            HandleOnRequestCreated(processInstanceId, connectedUser, requester);


            trace.TraceReturnValue(processInstanceId);
            return processInstanceId;
        }

        /// <summary>
        /// Delete the requests that have been inactive for more than its lifespan set in the application settings.
        /// </summary>
        /// <param name="connectedUser">Connected user identity.</param>
        public void DeleteGhostRequests(WorkflowUserIdentity connectedUser)
        {
            // The trace records the caller identity on entry, and every exit path below reports
            // itself through it.
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("DeleteGhostRequests", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("connectedUser", connectedUser) });
            trace.TraceEnter();

            if (connectedUser == null)
            {
                ArgumentNullException argumentNullExceptionConnectedUser = new ArgumentNullException("connectedUser");
                trace.TraceThrow(argumentNullExceptionConnectedUser);
                throw argumentNullExceptionConnectedUser;
            }
            // The permission check comes before the lifespan setting, so an unauthorized caller
            // gets an exception even when ghost deletion is disabled.
            if (!connectedUser.CanDeleteGhostRequest())
            {
                UnauthorizedAccessException unauthorizedAccessException = new UnauthorizedAccessException("Ghost requests deletion not authorized.");
                trace.TraceThrow(unauthorizedAccessException);
                throw unauthorizedAccessException;
            }

            // A lifespan of zero or less turns ghost deletion off, and the method returns without
            // querying.
            if (Settings.EngineServiceInactiveRequestLifespan <= 0)
            {
                trace.TraceReturn("Ghost requests deletion is disabled");
                return;
            }

            DataSet requests;
            try
            {
                // The rows come from GetGhostRequests. The catch only traces the failure and
                // rethrows it unchanged.
                requests = GetGhostRequests();
            }
            catch (Exception exceptionGetRequests)
            {
                trace.TraceCatch(exceptionGetRequests);
                trace.TraceThrow(exceptionGetRequests);
                throw;
            }

            int count = requests.Tables[0].Rows.Count;

            if (count == 0)
            {
                requests.Dispose();
                trace.TraceReturn("No ghost requests to delete");
            }
            else
            {
                // Each ghost goes through the private DeleteRequest, each with its own transaction
                // handling. The per-request permission check of the public overload is not
                // repeated, and an exception from one deletion stops the loop for the rows after
                // it.
                foreach (DataRow request in requests.Tables[0].Rows)
                {
                    DeleteRequest(DataAccess.GetInt32FieldValue(request, "ID_PROCESS_INST"));
                }

                requests.Dispose();
                // The reported count is the number of rows fetched, for example "3 ghost requests
                // deleted".
                trace.TraceReturn(string.Format("{0} ghost requests deleted", count));
            }
        }
        /// <summary>
        /// Delete the specified request.
        /// </summary>
        /// <param name="processInstanceId">Process instance identifier.</param>
        /// <param name="connectedUser">Connected user identity.</param>
        public void DeleteRequest(int processInstanceId, WorkflowUserIdentity connectedUser)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("DeleteRequest", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("connectedUser", connectedUser) });
            trace.TraceEnter();

            if (connectedUser == null)
            {
                ArgumentNullException argumentNullExceptionConnectedUser = new ArgumentNullException("connectedUser");
                trace.TraceThrow(argumentNullExceptionConnectedUser);
                throw argumentNullExceptionConnectedUser;
            }
            // Whether a manager may delete instances outside test mode comes from the
            // EngineAllowManagerToDeleteRealProcessInstances setting, passed to the identity's
            // check.
            if (!connectedUser.CanDeleteRequest(processInstanceId, Settings.EngineAllowManagerToDeleteRealProcessInstances))
            {
                UnauthorizedAccessException unauthorizedAccessException = new UnauthorizedAccessException("Request deletion not authorized.");
                trace.TraceThrow(unauthorizedAccessException);
                throw unauthorizedAccessException;
            }

            // Once permission is granted, the work goes to the private overload.
            DeleteRequest(processInstanceId);
            trace.TraceReturn();
        }
        /// <summary>
        /// Delete the specified request.
        /// </summary>
        /// <param name="processInstanceId">Process instance identifier.</param>
        private void DeleteRequest(int processInstanceId)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("DeleteRequest", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId) });
            trace.TraceEnter();
            // Deletion runs children before parent: synchronous sub-requests, then the action
            // dataset, then the request dataset, and finally the instance row. Each nested
            // sub-request opens its own BeginTransaction through this same method.
            bool isTransactional = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(isTransactional);
            try
            {
                DeleteSubRequests(processInstanceId);
                DeleteActionDataset(processInstanceId);
                DeleteRequestDataset(processInstanceId);

                const string sql = "DELETE FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";

                Hashtable parameters = new Hashtable()
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@RUNTIME", "Y" }
                };

                // The instance row is deleted last, after everything that refers to it.
                myDataAccess.ExecuteNonQuery(sql, parameters);
                if (isTransactional)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                // The rollback happens only when this call opened the transaction, then the error
                // is rethrown with its stack intact.
                if (isTransactional)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }

                trace.TraceThrow(exception);
                throw;
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Delete the specified sub-requests.
        /// </summary>
        /// <param name="parentProcessInstanceId">Parent process instance identifier.</param>
        private void DeleteSubRequests(int parentProcessInstanceId)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("DeleteSubRequests", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("parentProcessInstanceId", parentProcessInstanceId) });
            trace.TraceEnter();

            // Only child instances whose activity definition has ID_EXEC_TYPE 'SYNCHR' are
            // selected, through the join on activity and process. Asynchronous children reached
            // through ID_SUBPROCESS_INST are not deleted here.
            const string sql = "SELECT AI.ID_SUBPROCESS_INST FROM WFACTIVITY_INST AI, WFACTIVITY A WHERE AI.ID_ACTIVITY=A.ID_ACTIVITY AND AI.ID_PROCESS=A.ID_PROCESS AND AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_SUBPROCESS_INST IS NOT NULL AND A.ID_EXEC_TYPE = 'SYNCHR'";

            Hashtable parameters = new Hashtable()
            {
                { "@ID_PROCESS_INST", parentProcessInstanceId }
            };

            DataSet subAction = myDataAccess.ExecuteQuery(sql, parameters, "WFACTIVITY_INST");

            foreach (DataRow row in subAction.Tables[0].Rows)
            {
                // Each child goes back through DeleteRequest, which calls this method again, so a
                // tree of synchronous sub-requests is removed depth-first.
                DeleteRequest(DataAccess.GetInt32FieldValue(row, "ID_SUBPROCESS_INST"));
            }
            subAction.Dispose();

            trace.TraceReturn();
        }

        /// <summary>
        /// Reacts to a request being closed. A non-empty exceptionTypeId marks an abnormal close
        /// that closes open activities and cancels a synchronous parent action. A normal close
        /// completes the parent action with the child's output. Notifications are sent according to
        /// the process settings and isNotifyAbort.
        /// </summary>
        private void HandleOnRequestClosed(DataRow request, WorkflowUserIdentity connectedUser, bool isSystem = false, string exceptionTypeId = null, WorkflowException workflowException = null, bool isNotifyAbort = true)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("HandleOnRequestClosed", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("request", request), new KeyValuePair<string, object>("connectedUser", connectedUser), new KeyValuePair<string, object>("isSystem", isSystem), new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId), new KeyValuePair<string, object>("workflowException", workflowException), new KeyValuePair<string, object>("isNotifyAbort", isNotifyAbort) });
            trace.TraceEnter();

            // An empty or null exceptionTypeId means a normal completion.
            bool isException = !string.IsNullOrEmpty(exceptionTypeId);

            int processInstanceId = DataAccess.GetInt32FieldValue(request, "ID_PROCESS_INST");
            int processId = DataAccess.GetInt32FieldValue(request, "ID_PROCESS");

            int? parentProcessInstanceId = DataAccess.GetNullableInt32FieldValue(request, "ID_PARENTPROCESS_INST");
            int? parentActivityInstanceId = DataAccess.GetNullableInt32FieldValue(request, "ID_PARENTACTIVITY_INST");
            string execType = DataAccess.GetStringFieldValue(request, "ID_EXEC_TYPE");
            // The request counts as a synchronous sub-process only when both parent ids are set
            // and the stored execution type is "SYNCHR". Asynchronous children never touch their
            // parent action here.
            bool isClosingSynchronousSubprocessInstance = parentProcessInstanceId.HasValue && parentActivityInstanceId.HasValue && execType == "SYNCHR";

            // The process definition supplies both the completion-notification flag and the
            // archive setting.
            DataRow process = ProcessesManager.GetProcess(processId);
            bool isNotifyCompletion = DataAccess.GetStringFieldValue(process, "NOTIFY_COMPLETE") == "Y";

            if (DataAccess.GetStringFieldValue(process, "ARCHIVE_ACTIVITY_RESULT") == "N")  // Clear activity result context dataset when ArchiveActivityResult setting is false
            {
                DeleteActionDataset(processInstanceId);
            }

            // On an abnormal close, every activity instance still in state 'open' is closed with
            // the same exception type and isSystem flag as the request.
            if (isException)
            {
                // Close opened child activity instances
                string sql = "SELECT ID_PROCESS_INST,ID_ACTIVITY_INST FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@processInstanceId AND ID_STATE='open'";
                Hashtable parameters = new Hashtable()
                {
                    { "@processInstanceId", processInstanceId }
                };

                DataSet actions = myDataAccess.ExecuteQuery(sql, parameters, "WFACTIVITY_INST");

                foreach (DataRow actionRow in actions.Tables[0].Rows)
                {
                    int activityInstanceId = DataAccess.GetInt32FieldValue(actionRow, "ID_ACTIVITY_INST");
                    DataRow action = GetAction(processInstanceId, activityInstanceId);
                    CloseAction(action, connectedUser, isSystem, exceptionTypeId, null);
                }

                actions.Dispose();
            }

            // For a synchronous child, a normal close completes the parent action with the child's
            // output context. An abnormal close cancels the parent action, but only if it is still
            // open. Otherwise the situation is only logged.
            if (isClosingSynchronousSubprocessInstance)
            {
                if (!isException)
                {
                    // Complete parent action with subprocess output context
                    CompleteAction(GetAction(parentProcessInstanceId.Value, parentActivityInstanceId.Value), connectedUser, GetSubRequestOutputContext(processInstanceId), false);
                }
                else
                {
                    // Cancel parent action
                    if (DataAccess.GetStringFieldValue(GetAction(parentProcessInstanceId.Value, parentActivityInstanceId.Value), "ID_STATE").Equals("open"))
                    {
                        trace.TraceError(string.Format("Cancel the parent action {0}-{1}", parentProcessInstanceId.Value.ToString(), parentActivityInstanceId.Value.ToString()));
                        // The cancellation always uses isSystem true and exception type "CANCEL",
                        // whatever the caller passed.
                        CloseAction(GetAction(parentProcessInstanceId.Value, parentActivityInstanceId.Value), connectedUser, true, "CANCEL", null);
                    }
                    else
                    {
                        trace.TraceError(string.Format("The parent action {0}-{1} cannot be cancelled because it is not opened", parentProcessInstanceId.Value.ToString(), parentActivityInstanceId.Value.ToString()));
                    }
                }
            }

            // A completion notice is sent only when the process has NOTIFY_COMPLETE "Y". A
            // cancellation notice depends only on the isNotifyAbort argument, not on a process
            // setting.
            if (!isException)
            {
                if (isNotifyCompletion)
                {
                    NotificationsManager notificationsManager = new NotificationsManager(Settings, connectedUser, myDataAccess);
                    notificationsManager.SendRequestNotification(processInstanceId, NotificationsManager.RequestNotificationType.Completed);
                }
            }
            else
            {
                if (isNotifyAbort)
                {
                    NotificationsManager notificationsManager = new NotificationsManager(Settings, connectedUser, myDataAccess);
                    notificationsManager.SendRequestNotification(processInstanceId, NotificationsManager.RequestNotificationType.Cancelled);
                }
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Checks both identities and then hands off to CreateActionsOnRequestCreated, which
        /// receives the connected user and the requester separately.
        /// </summary>
        private void HandleOnRequestCreated(int processInstanceId, WorkflowUserIdentity connectedUser, WorkflowUserIdentity requester)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("HandleOnRequestCreated", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("connectedUser", connectedUser), new KeyValuePair<string, object>("requester", requester) });
            trace.TraceEnter();

            if (connectedUser == null)
            {
                ArgumentNullException argumentNullExceptionConnectedUser = new ArgumentNullException("connectedUser");
                trace.TraceThrow(argumentNullExceptionConnectedUser);
                throw argumentNullExceptionConnectedUser;
            }
            if (requester == null)
            {
                ArgumentNullException argumentNullExceptionRequester = new ArgumentNullException("requester");
                trace.TraceThrow(argumentNullExceptionRequester);
                throw argumentNullExceptionRequester;
            }

            // Creation actions are built once both identities are known to be non-null.
            CreateActionsOnRequestCreated(processInstanceId, connectedUser, requester);

            trace.TraceReturn();
        }

        /// <summary>
        /// This overload forwards with a null activity instance id. That id only changes the trace
        /// text in the other overload.
        /// </summary>
        private void AcquireRequestLock(int processInstanceId, bool isAcquireLock = true)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("AcquireRequestLock", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("isAcquireLock", isAcquireLock) });
            trace.TraceEnter();

            AcquireRequestLock(processInstanceId, null, isAcquireLock);
            trace.TraceReturn();
        }

        /// <summary>
        /// The lock is a DATE_LOCK write of the current UTC time on the process instance row. The
        /// activity instance id appears only in the trace messages, as "#12-5" for instance 12 and
        /// activity 5.
        /// </summary>
        private void AcquireRequestLock(int processInstanceId, int? activityInstanceId = null, bool isAcquireLock = true)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("AcquireRequestLock", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), new KeyValuePair<string, object>("isAcquireLock", isAcquireLock) });
            trace.TraceEnter();

            // When isAcquireLock is false, nothing is written, and the skip is traced.
            if (!isAcquireLock)
            {
                trace.TraceReturn($"Skip acquire request lock for #{processInstanceId}" + (activityInstanceId.HasValue ? $"-{activityInstanceId}" : ""));
                return;
            }

            myDataAccess.ExecuteNonQuery("UPDATE WFPROCESS_INST SET DATE_LOCK=@DATE_LOCK WHERE ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable()
            {
                { "@ID_PROCESS_INST" , processInstanceId },
                { "@DATE_LOCK" , DateTime.UtcNow }
            });

            trace.TraceReturn($"Acquired request lock by #{processInstanceId}" + (activityInstanceId.HasValue ? $"-{activityInstanceId}" : ""));
        }

        /// <summary>
        /// Points each read-only related data entry of the instance that holds a runtime dataset at
        /// the process's default dataset, then deletes the runtime datasets that were replaced.
        /// </summary>
        private void BindRequestReadOnlyDataset(int processInstanceId)
        {
            Selnotec.My.Diagnostics.TraceMethod trace = GetTrace("BindRequestReadOnlyDataset", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("processInstanceId", processInstanceId) });
            trace.TraceEnter();

            // Relink readonly action data with process dataset default
            // Delete unused data
            string sql = "SELECT PIR.ID_DATASET,PIR.ID_RELDATA,PR.ID_DATASET_DEFAULT" +
                         " FROM WFPROCESS_INST PI,WFPROCESS_INST_RELDATA PIR,WFPROCESS_RELDATA PR,WFDATASET D" +
                         " WHERE PI.ID_PROCESS_INST=PIR.ID_PROCESS_INST" +
                         "   AND PI.ID_PROCESS=PR.ID_PROCESS" +
                         "   AND PIR.ID_RELDATA=PR.ID_RELDATA" +
                         "   AND PIR.ID_DATASET=D.ID_DATASET" +
                         "   AND PI.ID_PROCESS_INST=@ID_PROCESS_INST" +
                         "   AND PR.READ_ONLY='Y'" +
                         "   AND D.RUNTIME='Y'";

            // The same hashtable is reused for each UPDATE in the loop after being cleared.
            Hashtable parameters = new Hashtable()
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };

            DataSet dataset = myDataAccess.ExecuteQuery(sql, parameters, "WFPROCESS_INST_RELDATA");
            // Collects the replaced runtime dataset ids so that they are deleted only after every
            // link has been moved.
            Hashtable delete = new Hashtable();

            foreach (DataRow row in dataset.Tables[0].Rows)
            {
                int reldataId = DataAccess.GetInt32FieldValue(row, "ID_RELDATA");
                int datasetId = DataAccess.GetInt32FieldValue(row, "ID_DATASET");
                int datasetIdDefault = DataAccess.GetInt32FieldValue(row, "ID_DATASET_DEFAULT");

                trace.TraceInformation(string.Format("Relink readonly action data {0} with dataset id {1} to {2}", reldataId, datasetId, datasetIdDefault));

                // The runtime dataset id is recorded before its link is moved, because the UPDATE
                // below overwrites ID_DATASET with the default id.
                delete.Add(datasetId, datasetId);

                sql = "UPDATE WFPROCESS_INST_RELDATA SET ID_DATASET=@ID_DATASET" +
                      " WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
                      "   AND ID_RELDATA=@ID_RELDATA";

                parameters.Clear();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_RELDATA", reldataId);
                parameters.Add("@ID_DATASET", datasetIdDefault);

                // Each related data entry is relinked by instance and related data id, so it
                // points at the default dataset before any runtime dataset is removed.
                myDataAccess.ExecuteNonQuery(sql, parameters);
            }

            // The deletion runs after the relink loop, so no related data row of this instance
            // still refers to a dataset being deleted.
            foreach (int datasetId in delete.Keys)
            {
                trace.TraceInformation(string.Format("Delete unused workflow data {0}", datasetId));
                WorkflowDataManager.DeleteWorkflowData(datasetId);
            }

            trace.TraceReturn();
        }
        #endregion
    }
}
