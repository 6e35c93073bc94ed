/*
 * Closing and creating workflow actions (activity-instance rows) in the database. CloseAction
 * locks the request, marks one action closed as completed or aborted, records error details or the
 * assignee, saves the row, removes per-action file data for non-route actions, and then runs the
 * on-closed handler on a freshly read copy of the action. CreateActions reads how the activity is
 * assigned and creates one action, or one action per participant user, returning the new ids. Both
 * methods share myDataAccess and its transaction: a true result from BeginTransaction means this
 * call started it, and that flag gates the rollback on failure and, in CreateActions, the commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using ExCode = Selnotec.Workflow.Engine.WorkflowException.ExceptionCode;

namespace Selnotec.Workflow.Engine
{
    public partial class WorkflowsManager
    {
        /// <summary>
        /// Requires non-null action and connectedUser, and throws ArgumentNullException otherwise;
        /// a non-empty exceptionTypeId turns the close into an abort, and isSystem stops the
        /// connected user from being written as aborting user or assignee.
        /// </summary>
        private void CloseAction(DataRow action, WorkflowUserIdentity connectedUser,
                                      bool isSystem = false, string exceptionTypeId = null,
                                      WorkflowException workflowException = null)
        {
            TraceMethod m = GetTrace("CloseAction", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("action", action),
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("isSystem", isSystem),
                new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId),
                new KeyValuePair<string, object>("workflowException", workflowException)
            });
            m.TraceEnter();
            if (action == null)
            {
                ArgumentNullException e = new ArgumentNullException("action");
                m.TraceThrow(e);
                throw e;
            }
            if (connectedUser == null)
            {
                ArgumentNullException e = new ArgumentNullException("connectedUser");
                m.TraceThrow(e);
                throw e;
            }
            Int32 processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            Int32 actInstID = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
            String stateId = DataAccess.GetStringFieldValue(action, "ID_STATE", String.Empty);
            // A second close of the same action is rejected here, before any transaction is opened
            // or lock taken; a missing ID_STATE reads as empty and passes.
            if (stateId == "closed")
            {
                WorkflowException e = new WorkflowException(ExCode.ErrorActivityAlreadyClosed,
                    m.MethodName, "Action " + processInstanceId + "-" + actInstID + " has already been completed.");
                m.TraceThrow(e);
                throw e;
            }
            m.TraceInformation($"Close of action #{processInstanceId}-{actInstID}");
            // Begin a transaction
            Boolean myTransaction = myDataAccess.BeginTransaction();
            // myTransaction is true only when this call began the transaction, and only then does
            // the catch below roll it back.
            m.TraceBeginTransaction(myTransaction);

            // Acquire a lock on the current request.
            AcquireRequestLock(processInstanceId, actInstID, myTransaction);

            // The row is read again rather than edited in the passed action, because the adapter
            // built from this same query writes it back later; if no row matches, Rows[0] throws
            // before anything is changed.
            String query = "SELECT * FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
                            "   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", actInstID } };
            DataSet myDataSet = myDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");
            DataRow myDataRow = myDataSet.Tables[0].Rows[0];
            // Null and empty both count as a normal completion.
            var isException = !String.IsNullOrEmpty(exceptionTypeId);

            // get the current activity type to know if it a route or not.
            DateTime now = DateTime.UtcNow;
            myDataRow["ID_STATE"] = "closed";
            myDataRow["ID_SUBSTATE"] = isException ? "aborted" : "completed";
            myDataRow["DATE_CLOSE"] = now;
            myDataRow["DATE_STATE_UPDATE"] = now;
            myDataRow["DATE_UPDATE"] = now;

            // Type and execution mode come from the passed action row, not from the row just
            // queried.
            var activityType = DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE", String.Empty);
            var executionMode = DataAccess.GetStringFieldValue(action, "ID_EXEC_TYPE", String.Empty);
            // The comparison is case-sensitive, and a missing type reads as empty. Traced through
            // the rule below, a ROUTE always gets DATE_START = now, a task closed normally with
            // DATE_START already set keeps it, and a task aborted with no DATE_START keeps DBNull.
            var isRoute = activityType.Equals("ROUTE");
            
            // we should update the DATE_START field for routes or for synchronous subflows or for tasks
            // that don't have a date_start value yet or in case of exception.
            if (isRoute ||
                (activityType == "SUBFLOW" && executionMode == "ASYNCHR") ||
                (myDataRow["DATE_START"] == DBNull.Value
                    && !isException))
                myDataRow["DATE_START"] = now;

            if (isException)
            {
                myDataRow["ID_EXCEPTION_TYPE"] = exceptionTypeId;
                // Only a CANCEL made by a user records who aborted; system cancels and other
                // exception types leave ID_USER_ABORTED as it was.
                if (exceptionTypeId.Equals("CANCEL") && !isSystem)
                {
                    myDataRow["ID_USER_ABORTED"] = ((UserIdentity)connectedUser).UserId;
                }

                if (workflowException != null)
                {
                    // The values are cut to 20, 3000 and 70 characters. The message and source are
                    // HTML-encoded first, so the limit counts encoded characters: "a<b" becomes
                    // "a&lt;b", which is 6 characters.
                    myDataRow["APP_ERROR_CODE"] =
                        StringsHelper.Ellipses(Convert.ToString(workflowException.Number), 20);
                    myDataRow["APP_ERROR_MSG"] =
                        StringsHelper.Ellipses(HttpUtility.HtmlEncode(workflowException.Message), 3000);
                    myDataRow["APP_ERROR_SOURCE"] =
                        StringsHelper.Ellipses(HttpUtility.HtmlEncode(workflowException.WorkflowSource), 70);
                    // The code column holds Number as text cut to 20 characters, while this column
                    // holds Number.GetHashCode().
                    myDataRow["APP_ERROR_NUMBER"] = workflowException.Number.GetHashCode();
                }
            }
            else
            {
                // On a normal user close an existing assignee is kept and only an empty one is
                // filled, while ID_USER_ASSIGNEE_REAL is always set to DelegatedUserId; system
                // closes change neither.
                if (!isSystem)
                {
                    if (myDataRow["ID_USER_ASSIGNEE"] == DBNull.Value)
                    {
                        myDataRow["ID_USER_ASSIGNEE"] = ((UserIdentity)connectedUser).UserId;
                    }

                    myDataRow["ID_USER_ASSIGNEE_REAL"] = connectedUser.DelegatedUserId;
                }
            }
            try
            {
                myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(query, true), myDataSet, "WFACTIVITY_INST");

                // Route actions skip deleting the action file dataset; for others it runs inside
                // the same try, so a failure there also rolls back.
                if (!isRoute)
                    DeleteActionFileDataset(processInstanceId, actInstID, true);
            }
            catch (Exception e)
            {
                m.TraceCatch(e);
                // A rollback happens only when this call owns the transaction; throw; rethrows the
                // original exception with its stack.
                if (myTransaction)
                {
                    m.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                m.TraceThrow(e);
                throw;
            }
            finally
            {
                // The dataset is disposed on both the success and the failure path.
                myDataSet.Dispose();
            }
            // Handle the onActionClosed after the db update.
            HandleOnActionClosed(GetAction(processInstanceId, actInstID), connectedUser, isSystem, workflowException);
            m.TraceReturn();
        }
        /// <summary>
        /// Returns the ids of the actions created: one for ordinary assignment, or one per
        /// participant user when ID_ASSIGN_TYPE is PUSH_AUTO_HUMAN, falling back to a single action
        /// when no user is found. directLoopCount reaches CreateAction only on the
        /// non-multi-instance path; the other paths pass 0.
        /// </summary>
        private List<int> CreateActions(WorkflowUserIdentity connectedUser, int processInstanceId, int processId, int activityId,
                                                    WorkflowUserIdentity requester, int directLoopCount = 0,
                                                    int? blockId = null, int? parentBlockId = null)
        {
            TraceMethod m = GetTrace("CreateActions", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("connectedUser", connectedUser),
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId),
                new KeyValuePair<string, object>("requester", requester),
                new KeyValuePair<string, object>("directLoopCount", directLoopCount),
                new KeyValuePair<string, object>("blockId", blockId),
                new KeyValuePair<string, object>("parentBlockId", parentBlockId)
            });
            m.TraceEnter();
            List<Int32> actionIds = new List<int>();
            List<Int32> participantUserIdList = new List<Int32>();
            Boolean myTransaction = myDataAccess.BeginTransaction();
            m.TraceBeginTransaction(myTransaction);
            // Acquire a lock on the current request.
            try
            {
                // The lock is taken inside the try, so a failure to lock still rolls back an owned
                // transaction.
                AcquireRequestLock(processInstanceId, myTransaction);
                String myQuery = "SELECT ID_ASSIGN_TYPE,ID_PROCESS_ASSIGN,ID_RELDATA_ASSIGN,ID_PARTICIPANT FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
                Hashtable myParams = new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } };
                DataSet ds = myDataAccess.ExecuteQuery(myQuery, myParams, "WFACTIVITY");
                // Rows[0] requires the activity definition to exist for this process and activity.
                DataRow dr = ds.Tables["WFACTIVITY"].Rows[0];
                String assignType = DataAccess.GetStringFieldValue(dr, "ID_ASSIGN_TYPE");
                // -1 stands for an absent value, and the branches below test for it.
                Int32 participantId = DataAccess.GetInt32FieldValue(dr, "ID_PARTICIPANT", -1);
                Int32 processAssignId = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_ASSIGN", -1);
                Int32 reldataAssignId = DataAccess.GetInt32FieldValue(dr, "ID_RELDATA_ASSIGN", -1);
                ds.Dispose();

                // Exact, case-sensitive match; any other assignment type gives a single action.
                Boolean isMultiInstances = (assignType == "PUSH_AUTO_HUMAN");
                m.TraceInformation($"assignType: {assignType}, " +
                                    $"participantId: {participantId}, " +
                                    $"processAssignId: {processAssignId}, " +
                                    $"reldataAssignId: {reldataAssignId}, " +
                                    $"isMultiInstances: {isMultiInstances}");
                Int32 actionId;
                if (!isMultiInstances)
                {
                    // -1 is passed in the slot that the per-participant path fills with a user id.
                    actionId = CreateAction(processInstanceId, processId, activityId, requester, connectedUser, -1, directLoopCount, blockId, parentBlockId);
                    actionIds.Add(actionId);
                }
                else
                {
                    // Get the list of the participants
                    if (processAssignId == -1)
                    {
                        // With no process assignment, users come from the participant's members.
                        participantUserIdList = ParticipantMembersManager.GetParticipantUserIdList(participantId);
                    }
                    else if (reldataAssignId != -1) // Case reldata
                    {
                        // When a process assignment is set but no reldata assignment, neither
                        // branch runs: for example processAssignId 5 with reldataAssignId -1
                        // leaves the list empty, which leads to the single fallback action below.
                        participantUserIdList = GetUserIdListFromRequestData(processInstanceId, reldataAssignId, participantId, true);
                    }
                    // In case the participants list is empty the request remains assigned
                    if (participantUserIdList.Count == 0)
                    {
                        m.TraceInformation("CreateActivityInstances : No user found.");
                        // The fallback passes 0, not the received directLoopCount.
                        actionId = CreateAction(processInstanceId, processId, activityId, requester, connectedUser, -1, 0, blockId, parentBlockId);
                        actionIds.Add(actionId);
                    }
                    // Process the list of the participants: create one action per participant.
                    else
                    {
                        foreach (Int32 actualUserId in participantUserIdList)
                        {
                            // The list is not de-duplicated, so a user id listed twice gets two
                            // actions.
                            actionId = CreateAction(processInstanceId, processId, activityId, requester, connectedUser, actualUserId, 0, blockId, parentBlockId);
                            actionIds.Add(actionId);
                        }
                    }

                }
                // When the transaction was started by a caller, it is neither committed nor rolled
                // back here.
                if (myTransaction)
                {
                    m.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception e)
            {
                m.TraceCatch(e);
                if (myTransaction)
                {
                    m.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                m.TraceThrow(e);
                throw;
            }
            // Reached only on success; on failure nothing is returned and any partly built id list
            // is discarded.
            m.TraceReturnValue(actionIds);
            return actionIds;
        }
    }
}
