using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Implements the library of activity actions
    /// </summary>
    public partial class WorkflowsManager
    {
        #region NEEDED INPUT

        /// <summary>
        /// Check if an action has status open and state not_running.not_started
        /// </summary>
        /// <param name="processInstanceId">the processInstanceId</param>
        /// <param name="activityInstanceId">the activityInstanceId</param>
        /// <returns>true if and only if an action has status open and state not_running.not_started</returns>
        private bool IsActionOpenAndNotStarted(int processInstanceId, int activityInstanceId)
        {
            TraceMethod trc = GetTrace("IsActionOpenAndNotStarted", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
            });
            trc.TraceEnter();

            string testOpenNotStartedActionSQL = "SELECT COUNT(*) FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND ID_STATE='open' AND ID_SUBSTATE='not_running.not_started'";

            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId },
                { "@ID_ACTIVITY_INST", activityInstanceId }
            };

            // BeginTransaction reports whether a new transaction was opened; only then is it
            // committed below, so that an outer caller's transaction is left for the caller to
            // finish.
            bool isNewTransaction = myDataAccess.BeginTransaction();
            trc.TraceBeginTransaction(isNewTransaction);

            // Each time an operation uses one of the services provided by the engine, we update the
            // DATALOCK_START_REQ field of the WFPROCESS_INST table to set it to DateTime.UtcNow. This
            // has as consequence that the process cannot be aborted by the DataProtectionService.
            AcquireRequestLock(processInstanceId, activityInstanceId, isNewTransaction);

            // Exactly one matching row is required; a count of 0, or a count above 1, yields
            // false.
            bool voidOpenNotStartedAction = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(testOpenNotStartedActionSQL, parameters, 0), 0) == 1;

            // COMMIT the current transaction only if it has been started by this method
            if (isNewTransaction)
            {
                trc.TraceCommitTransaction();
                myDataAccess.CommitTransaction();
            }

            trc.TraceReturnValue(voidOpenNotStartedAction);
            return voidOpenNotStartedAction;
        }

        /// <summary>
        /// Checks if action dataset exist
        /// </summary>
        /// <param name="processInstanceId">the processInstanceId</param>
        /// <param name="activityInstanceId">the activityInstanceId</param>
        /// <returns>the action dataset exist</returns>
        private bool ActionDatasetExists(int processInstanceId, int activityInstanceId)
        {
            TraceMethod trc = GetTrace("ActionDatasetExists", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
            });
            trc.TraceEnter();

            string sql = "SELECT COUNT(ID_DATASET) FROM WFACTIVITY_INST_RELDATA WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId },
                { "@ID_ACTIVITY_INST", activityInstanceId }
            };

            // This runs outside any transaction it opens itself and takes no request lock, unlike
            // IsActionOpenAndNotStarted.
            bool isNotEmptyDataSet = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;
            trc.TraceReturnValue(isNotEmptyDataSet);
            return isNotEmptyDataSet;
        }

        #endregion NEEDED INPUT

        #region ACTIONS

        /// <summary>
        /// Gets the action data.
        /// </summary>
        /// <param name="processInstanceId">The process request identifier.</param>
        /// <param name="activityInstanceId">The activity identifier.</param>
        /// <param name="dataName">Name of the data. </param>
        /// <returns>The DataRow.</returns>
        /// <exception cref="InvalidOperationException">If there is no data row.</exception>
        public DataRow GetActionData(int processInstanceId, int activityInstanceId, string dataName)
        {
            TraceMethod trc = GetTrace("GetActionData", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("dataName", dataName)
            });
            trc.TraceEnter();

            string sql = "SELECT WFRELDATA.ID_PROCESS, WFACTIVITY_INST_RELDATA.ID_RELDATA, WFACTIVITY_INST_RELDATA.ID_DATASET FROM WFACTIVITY_INST_RELDATA, WFRELDATA WHERE WFRELDATA.ID_RELDATA = WFACTIVITY_INST_RELDATA.ID_RELDATA" +
                "    AND WFACTIVITY_INST_RELDATA.ID_PROCESS_INST = @ID_PROCESS_INST" + // the process instance
                "    AND WFACTIVITY_INST_RELDATA.ID_ACTIVITY_INST = @ID_ACTIVITY_INST" + // the activity instance
                "    AND WFRELDATA.NAME = @DATA_NAME;";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId },
                { "@ID_ACTIVITY_INST", activityInstanceId },
                { "@DATA_NAME", dataName }
            };

            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFACTIVITY_INST_RELDATA");

            // An empty result throws instead of returning null, so callers never have to test the
            // row for null. The data set is disposed first because it is not returned.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The action data does not exist.");
                trc.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }

            // When several rows match only the first is returned; the order of the rows is not
            // fixed by the query.
            DataRow dataRow = dataSet.Tables[0].Rows[0];
            trc.TraceReturnValue(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Gets the relationship action data using parameter name.
        /// </summary>
        /// <param name="processInstanceId">The process request identifier.</param>
        /// <param name="activityInstanceId">The activity instance identifier.</param>
        /// <param name="activityParameterName">Name of the activity parameter.</param>
        /// <returns>The DataRow object containing action data.</returns>
        /// <exception cref="InvalidOperationException">If the action data is not found.</exception>
        public DataRow GetActionDataWithParameterName(int processInstanceId, int activityInstanceId, string activityParameterName)
        {
            TraceMethod trc = GetTrace("GetActionDataWithParameterName", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("activityParameterName", activityParameterName)
            });
            trc.TraceEnter();

            // The LEFT JOIN keeps the parameter row even when the action has no bound data, so
            // ID_DATASET can be DBNull while the row is still returned and no exception is raised.
            string sql = "SELECT AP.ID_PROCESS, AP.ID_RELDATA, AIR.ID_DATASET FROM WFACTIVITY_INST AI INNER JOIN WFACTIVITY_PARAM AP ON AP.ID_ACTIVITY = AI.ID_ACTIVITY " +
                "\tAND AP.ID_PROCESS = AI.ID_PROCESS LEFT JOIN WFACTIVITY_INST_RELDATA AIR ON AP.ID_RELDATA = AIR.ID_RELDATA " +
                "\tAND AIR.ID_ACTIVITY_INST = AI.ID_ACTIVITY_INST " +
                "\tAND AIR.ID_PROCESS_INST = AI.ID_PROCESS_INST WHERE AP.PARAM = @PARAM_NAME AND AI.ID_ACTIVITY_INST = @ID_ACTIVITY_INST AND AI.ID_PROCESS_INST = @ID_PROCESS_INST";

            Hashtable parameters = new Hashtable
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY_INST", activityInstanceId },
                    { "@PARAM_NAME", activityParameterName }
                };
            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFACTIVITY_INST_RELDATA");
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The action data does not exist.");
                trc.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }

            DataRow dataRow = dataSet.Tables[0].Rows[0];
            trc.TraceReturnValue(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Gets a data set for the action file input data.
        /// This data set does not contain the file content.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="activityId">The activity id.</param>
        /// <returns>A data set containing a record for each 'IN' or 'INOUT' association with the activity and type 'FILE' data if any; null otherwise.</returns>
        public DataSet GetActionFileDataParameters(int processInstanceId, int activityInstanceId, int processId, int activityId)
        {
            TraceMethod trc = GetTrace("GetActionFileDataParameters", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("processId", processId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            trc.TraceEnter();

            // Each parameter is joined twice: AIR1/DV1 for its own data and AIR2/DV2 for its
            // default data. A row passes the FILE filter if either side is a file. R2 is joined on
            // ID_RELDATA and not on ID_RELDATA_DEFAULT, so both type tests look at the same data.
            string sql = "SELECT AP.PARAM PARAM, AP.ID_PROCESS, AIR1.ID_RELDATA, DV1.ID_DATASET, DV1.NUM_VALUE, AIR2.ID_RELDATA ID_RELDATA_DEFAULT, DV2.ID_DATASET ID_DATASET_DEFAULT, DV2.NUM_VALUE NUM_VALUE_DEFAULT " +
                " FROM WFACTIVITY_PARAM AP " +
                " LEFT JOIN WFACTIVITY_INST_RELDATA AIR1 on (AP.ID_RELDATA=AIR1.ID_RELDATA and AIR1.ID_PROCESS_INST=@ID_PROCESS_INST and AIR1.ID_ACTIVITY_INST=@ID_ACTIVITY_INST) " +
                " LEFT JOIN WFRELDATA R1 on (AP.ID_RELDATA=R1.ID_RELDATA) " +
                " LEFT JOIN WFDATASET_VALUE DV1 on (AIR1.ID_DATASET=DV1.ID_DATASET) " +
                " LEFT JOIN WFACTIVITY_INST_RELDATA AIR2 on (AP.ID_RELDATA_DEFAULT=AIR2.ID_RELDATA and AIR2.ID_PROCESS_INST=@ID_PROCESS_INST and AIR2.ID_ACTIVITY_INST=@ID_ACTIVITY_INST) " +
                " LEFT JOIN WFRELDATA R2 on (AP.ID_RELDATA=R2.ID_RELDATA) " +
                " LEFT JOIN WFDATASET_VALUE DV2 on (AIR2.ID_DATASET=DV2.ID_DATASET) " +
                " WHERE AP.ID_PROCESS=@ID_PROCESS " +
                " AND AP.ID_ACTIVITY=@ID_ACTIVITY " +
                " AND AP.MAPTO='RELDATA' " +
                " AND (AP.DIRECTION='IN' or AP.DIRECTION='INOUT') " +
                " AND (R1.ID_DATATYPE='FILE' or R2.ID_DATATYPE='FILE')";

            Hashtable parameters = new Hashtable
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY_INST", activityInstanceId },
                    { "@ID_PROCESS", processId },
                    { "@ID_ACTIVITY", activityId }
                };
            // An empty data set is returned when nothing matches; the query never yields null.
            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFACTIVITY_INST_RELDATA");
            trc.TraceReturnValue(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Gets a data set for the action file input data.
        /// This data set does not contain the file content.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="activityInstanceId">The activity instance id (optional).</param>
        /// <param name="isDatabaseStorage">Is the data stored in the database.</param>
        /// <returns>A data set containing a record for each 'IN' or 'INOUT' association with a typed 'FILE' data if any; null otherwise.</returns>
        private DataSet GetActionFileDataset(int processInstanceId, int? activityInstanceId = null, bool isDatabaseStorage = false)
        {
            TraceMethod trc = GetTrace("GetActionFileDataset", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("isDatabaseStorage", isDatabaseStorage)
            });
            trc.TraceEnter();

            // NUM_VALUE=1 keeps only the first value of each dataset, so a multi-value file
            // dataset yields one row.
            string sql = "SELECT DV.ID_DATASET,DV.NUM_VALUE,D.RUNTIME,D.DATE_CREATION,DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME FROM WFACTIVITY_INST_RELDATA AIR,WFDATASET_VALUE DV,WFDATASET D WHERE DV.ID_DATASET=D.ID_DATASET AND AIR.ID_DATASET=D.ID_DATASET AND AIR.ID_PROCESS_INST=@ID_PROCESS_INST AND D.ID_DATATYPE='FILE' AND D.RUNTIME='Y' AND DV.NUM_VALUE=1";
            // Only one storage kind is returned per call, so callers that need both
            // database-stored and other files must call twice.
            sql += !isDatabaseStorage ? " AND D.STOREINDB='N'" : " AND D.STOREINDB='Y'"; // Implicitly IN and INOUT are carried by the instances

            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };

            // With no activity instance, the files of every action of the request are returned,
            // and the same dataset can show up once per action that references it.
            if (activityInstanceId != null)
            {
                sql += " AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId.Value);
            }

            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFDATASET_VALUE");
            trc.TraceReturnValue(dataSet);
            return dataSet;
        }

        public DataSet GetActionAssignableUsers(int processInstanceId, int activityInstanceId, WorkflowUserIdentity assignByUserIdentity, bool isSuperUserMode, string filterByName, int maxMapToUsers, String[] selectedColumns = null)
        {
            TraceMethod trc = GetTrace("GetActionAssignableUsers", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("assignByUserIdentity", assignByUserIdentity),
                new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode),
                new KeyValuePair<string, object>("filterByName", filterByName),
                new KeyValuePair<string, object>("maxMapToUsers", maxMapToUsers)
            });
            trc.TraceEnter();

            bool testIsSuperUserMode;
            DataSet dataSet;

            // GetAction is called for the fields below; the reads whose results are discarded have
            // no effect on the outcome.
            DataRow activityRow = GetAction(processInstanceId, activityInstanceId);
            int reldataAssignId = DataAccess.GetInt32FieldValue(activityRow, "ID_RELDATA_ASSIGN", -1);                // reldata assign id
            string assignType = DataAccess.GetStringFieldValue(activityRow, "ID_ASSIGN_TYPE", string.Empty);        // assign type: can be PULL/PUSH
            int participantId = DataAccess.GetInt32FieldValue(activityRow, "ID_PARTICIPANT", -1);                    // participant id
            DataAccess.GetInt32FieldValue(activityRow, "ID_PROCESS", -1);
            DataAccess.GetStringFieldValue(activityRow, "ID_ACTIVITY_TYPE", string.Empty);           // activity type : can be STANDARD, TIMER, EXCTRIGGER
            DataAccess.GetInt32FieldValue(activityRow, "ID_ACTIVITY_ASSIGN_AS", -1);
            DataAccess.GetInt32FieldValue(activityRow, "ID_USER_ASSIGNEE", -1);
            DataAccess.GetInt32FieldValue(activityRow, "ID_USER_REQUESTER", -1);
            DataAccess.GetInt32FieldValue(activityRow, "ID_PROCESS_ASSIGN", -1);
            DataAccess.GetStringFieldValue(activityRow, "ID_STATE", string.Empty);                        // activity state
            DataAccess.GetInt32FieldValue(activityRow, "ID_USER_ASSIGNEE", -1); // current assignee user id

            // Checks for other requirements: restricted access in the definition of the action, account with
            // enough privilege rights, etc. ( Nb: see assignAction(...) method comments for more details ).
            if (!assignByUserIdentity.CanAssignAction(processInstanceId, activityInstanceId, isSuperUserMode))
            {
                trc.TraceReturnValue(null);
                return null;
            }

            // The super user flag passed in only asks for that mode. It is honoured only if the
            // identity is an administrator, a manager of the request's process, or a supervisor of
            // the request; otherwise normal assignment rules apply.
            if (isSuperUserMode)
            {
                testIsSuperUserMode = assignByUserIdentity.IsAdministrator
                    || assignByUserIdentity.IsMemberOfProcessManager(GetRequestProcessId(processInstanceId))
                    || assignByUserIdentity.IsRequestSupervisor(processInstanceId);
            }
            else
            {
                testIsSuperUserMode = isSuperUserMode;
            }

            if (testIsSuperUserMode)
            {
                /////////////////////////////////////////////////
                // Case of Administrator, Process Manager      //
                // or Request Supervisor : all MapTo users can //
                // be selected even the disabled users.        //
                /////////////////////////////////////////////////

                // In this case this is the GENERIC ROLE (the participant is the participant which represents the generic role), every user is eligible.
                dataSet = ParticipantMembersManager.GetParticipantUsers(participantId, false, filterByName, maxMapToUsers, out bool isDataSetTruncated, selectedColumns); // we mark the global generic role like a paticipant
                // Rather than return a partial list, the call throws when more than maxMapToUsers
                // users match, so the caller has to narrow the search with filterByName.
                if (isDataSetTruncated)
                {
                    InvalidOperationException invalidOperationException = new InvalidOperationException("More than " + maxMapToUsers.ToString() + "  users found. Please filter the users by name");
                    trc.TraceThrow(invalidOperationException);
                    throw invalidOperationException;
                }
            }
            else
            {
                // The comparison is case-sensitive, so any assignType value other than exactly
                // "PULL" follows the push branch.
                if (assignType == "PULL")
                {
                    //////////////////////////////
                    // Case 2 : assignType=PULL //
                    //////////////////////////////

                    // As we're in pull mode we return the current authenticated
                    // user : he's the only one who can select himself.
                    dataSet = GetUsers(assignByUserIdentity.UserId);
                }
                else
                {
                    if (reldataAssignId != -1)
                    {
                        //////////////////////////////////////////
                        // Case 2 : assignType=PUSH/NOTIFY/ALL  //
                        // reldataAssignId != -1                //
                        // MapTo : USER / GROUP_ALL / GROUP_ANY //
                        //////////////////////////////////////////

                        // As reldataAssignId != -1 then the participant
                        // is not the GENERIC ROLE, we search for the mapTo attribute name
                        // of the participant, and then we return all the MapTo users.
                        dataSet = ParticipantMembersManager.GetParticipantUsersFromRequestData(participantId, processInstanceId, reldataAssignId, false);
                    }
                    else
                    {
                        // As we're not in pull mode and as reldataAssignId == -1,
                        // we return the users of the participant.
                        dataSet = ParticipantMembersManager.GetParticipantUsers(participantId, false, filterByName, maxMapToUsers, out bool isDataSetTruncated, selectedColumns);
                        if (isDataSetTruncated)
                        {
                            InvalidOperationException invalidOperationException = new InvalidOperationException("More than " + maxMapToUsers.ToString() + "  users found. Please filter the users by name");
                            trc.TraceThrow(invalidOperationException);
                            throw invalidOperationException;
                        }
                    }
                }
            }

            trc.TraceReturnValue(dataSet);
            return dataSet;
        }

        #endregion ACTIONS

        #region REQUESTS

        /// <summary>
        /// Gets the last assigned user of a given activity.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="activityId">The activity id.</param>
        /// <returns>The id of the last assigned user.</returns>
        public int GetRequestActivityLastActionAssignee(int processInstanceId, int activityId)
        {
            TraceMethod trc = GetTrace("GetRequestActivityLastActionAssignee", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityId", activityId)
            });
            trc.TraceEnter();

            // The inner MAX picks the latest action of that activity that had an assignee; an
            // activity that never had an assignee yields -1.
            string sql = "SELECT ID_USER_ASSIGNEE FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=" +
                "(SELECT MAX(ID_ACTIVITY_INST) FROM WFACTIVITY_INST " +
                " WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY=@ID_ACTIVITY AND ID_USER_ASSIGNEE IS NOT NULL" +
                ")";
            Hashtable parameters = new Hashtable
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY", activityId }
                };
            // -1 means no assignee was found, both when no row exists and when the value is
            // DBNull.
            int userId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters, -1), -1);
            trc.TraceReturnValue(userId);
            return userId;
        }

        /// <summary>
        /// Gets the ghost requests.
        /// </summary>
        /// <returns>A dataset of all ghosts requests with ID request.</returns>
        private DataSet GetGhostRequests()
        {
            TraceMethod trc = GetTrace("GetGhostRequests", null);
            trc.TraceEnter();

            // Only a transaction opened here is committed here; when the caller already holds one,
            // its isolation level applies and the caller keeps ownership of the commit.
            bool txIsNew = !myDataAccess.IsActiveTransaction;

            if (txIsNew)
            {
                // begin a new ADO.NET transaction and go !
                myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }

            // this query fetches all opened requests started by the requester and implying only one activity in the IC mode.
            string sql = "SELECT PI.ID_PROCESS_INST FROM WFPROCESS_INST PI,WFACTIVITY_INST AI WHERE PI.ID_PROCESS_INST=AI.ID_PROCESS_INST " +
                "  AND DATEDIFF(n,PI.DATE_OPEN,@ACTIVITY_TIME_LIMIT) >= @INACTIVE_REQUEST_LIFESPAN " +
                "  AND PI.ID_STATE='open' " +
                "  AND PI.ID_PARENTPROCESS_INST IS NULL " +    // main request
                "  AND (SELECT COUNT(PAI.ID_ACTIVITY_INST) FROM WFACTIVITY_INST PAI WHERE PAI.ID_PROCESS_INST=PI.ID_PROCESS_INST)=1 " + // NOT IN SYNCHRO : ONLY ONE ACTIVITY FOR THIS REQUEST
                "  AND AI.ID_STATE='open' " +
                "  AND AI.ID_SUBPROCESS_INST IS NULL " +
                "  AND AI.ID_USER_ASSIGNEE=PI.ID_USER_REQUESTER";   // the assignee is the requester.

            // The time limit is taken from UtcNow, so DATE_OPEN is compared as a UTC value.
            Hashtable parameters = new Hashtable
            {
                { "@ACTIVITY_TIME_LIMIT", DateTime.UtcNow }
            };
            // Any unit other than "m" or "h" is read as days, so a lifespan of 2 with an unknown
            // unit becomes 2 * 24 * 60 = 2880 minutes; "h" with 3 becomes 180 minutes.
            switch (Settings.EngineServiceInactiveRequestLifespanUnit)
            {
                case "m":
                    parameters.Add("@INACTIVE_REQUEST_LIFESPAN", Settings.EngineServiceInactiveRequestLifespan);
                    break;

                case "h":
                    parameters.Add("@INACTIVE_REQUEST_LIFESPAN", (Settings.EngineServiceInactiveRequestLifespan * 60));
                    break;

                default:
                    parameters.Add("@INACTIVE_REQUEST_LIFESPAN", (Settings.EngineServiceInactiveRequestLifespan * 24 * 60));
                    break;
            }

            DataSet ghostRequestsDataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFPROCESS_INST");

            if (txIsNew)
            {
                // commit transaction only if it has been created before this method execution
                myDataAccess.CommitTransaction();
            }

            trc.TraceReturnValue(ghostRequestsDataSet);
            return ghostRequestsDataSet;
        }

        /// <summary>
        /// Gets the request.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <returns>A request with ID request.</returns>
        /// <exception cref="InvalidOperationException">When the request not exists.</exception>
        public DataRow GetRequest(int processInstanceId)
        {
            TraceMethod trc = GetTrace("GetRequest", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId)
            });
            trc.TraceEnter();

            string sql = "SELECT ID_PROCESS_INST, NAME, DATE_OPEN, DATE_LIMIT, ID_STATE, ID_SUBSTATE, ID_USER_REQUESTER, ID_PROCESS, TEST, ID_PARENTPROCESS_INST, ID_EXEC_TYPE FROM WFPROCESS_INST " +
                " WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };
            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "WFPROCESS_INST");

            // Callers depend on the exception for a missing request; the method never returns
            // null.
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                dataSet.Dispose();
                InvalidOperationException invalidOperationException = new InvalidOperationException("The request does not exist.");
                trc.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }

            DataRow dataRow = dataSet.Tables[0].Rows[0];
            trc.TraceReturnValue(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Gets the identifier of the associated process.
        /// </summary>
        /// <param name="processInstanceId">The identifier of the process instance.</param>
        /// <returns>The identifier of the associated process.</returns>
        /// <exception cref="InvalidOperationException">When the process id not exists.</exception>
        public int GetRequestProcessId(int processInstanceId)
        {
            TraceMethod trc = GetTrace("GetRequestProcessId", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId)
            });
            trc.TraceEnter();

            string sql = "SELECT ID_PROCESS FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };
            // ExecuteScalar falls back to -1 when nothing is found, and -1 is then read as a
            // missing request, so a stored ID_PROCESS of -1 could not be told apart from one.
            int processId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters, -1), -1);
            if (processId == -1)
            {
                InvalidOperationException invalidOperationException = new InvalidOperationException("The request does not exist.");
                trc.TraceThrow(invalidOperationException);
                throw invalidOperationException;
            }

            trc.TraceReturnValue(processId);
            return processId;
        }

        /// <summary>
        /// Gets the Workflow request state.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <returns>The Workflow request state: open | closed | intrerupted | unexecutable; null if the request is not found.</returns>
        public string GetRequestState(int processInstanceId)
        {
            TraceMethod trc = GetTrace("GetRequestState", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId)
            });
            trc.TraceEnter();

            string sql = "SELECT ID_STATE FROM WFPROCESS_INST WHERE WFPROCESS_INST.ID_PROCESS_INST=@ID_PROCESS_INST";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };

            // Null is returned for a missing request rather than throwing, unlike GetRequest and
            // GetRequestProcessId.
            string processState = DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar(sql, parameters, null), null);
            trc.TraceReturnValue(processState);
            return processState;
        }

        /// <summary>
        /// Checks if the Request should be closed.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <param name="activityInstanceId">The activity instance identifier.</param>
        /// <param name="exceptionTypeId">The exception type identifier.</param>
        /// <returns><b>true</b> if the Request is to be closed; <b>false</b> otherwise.</returns>
        private bool IsRequestToClose(int processInstanceId, int activityInstanceId, string exceptionTypeId)
        {
            TraceMethod trc = GetTrace("IsRequestToClose", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("exceptionTypeId", exceptionTypeId)
            });
            trc.TraceEnter();

            // Any non-null exception type closes the request at once, without checking the actions
            // and without refreshing the request lock.
            if (exceptionTypeId != null)
            {
                trc.TraceInformation(string.Format("Cancel the request #{0}-{1} due to the exception type {2}", processInstanceId, activityInstanceId, exceptionTypeId));
                trc.TraceReturnValue(true);
                return true;
            }

            string testNoMoreOpenedActionSQL = "SELECT COUNT(*) FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@processInstanceId AND ID_STATE='open'";
            Hashtable testNoMoreOpenedActionParams = new Hashtable
                {
                    { "@processInstanceId", processInstanceId }
                };

            // The lock refresh and the count run in the same transaction, so the count is taken
            // under the request lock that was just renewed.
            bool isNewTransaction = myDataAccess.BeginTransaction();
            trc.TraceBeginTransaction(isNewTransaction);

            // Each time that we assign, complete or resume an action, we update the DATALOCK_START_REQ field
            // of the WFPROCESS_INST table to set it to DateTime.UtcNow. This has as consequence that the
            // process cannot be aborted by the DataProtectionService.
            AcquireRequestLock(processInstanceId, activityInstanceId, isNewTransaction);

            // A request with no open action left yields true. That includes a request id that has
            // no action rows at all.
            bool voidRequest = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(testNoMoreOpenedActionSQL, testNoMoreOpenedActionParams), 0) == 0;

            // COMMIT the current transaction
            if (isNewTransaction)
            {
                trc.TraceCommitTransaction();
                myDataAccess.CommitTransaction();
            }

            if (voidRequest)
            {
                trc.TraceInformation(string.Format("Request #{0}-{1} has no more open actions", processInstanceId, activityInstanceId));
                trc.TraceReturnValue(true);
                return true;
            }

            trc.TraceReturnValue(false);
            return false;
        }

        /// <summary>
        /// Test if a request exists or not.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <returns>True if exists; false otherwise.</returns>
        private bool RequestExists(int processInstanceId)
        {
            TraceMethod trc = GetTrace("RequestExists", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId)
            });
            trc.TraceEnter();

            string sql = "SELECT COUNT(ID_PROCESS_INST) FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
            Hashtable parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId }
            };

            // A count greater than zero means the request exists; the id is the key, so at most
            // one row is expected.
            bool voidRequest = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), 0) > 0;
            trc.TraceReturnValue(voidRequest);
            return voidRequest;
        }

        #endregion REQUESTS

        #region METHODS

        /// <summary>
        /// Gets the users locking the action data.
        /// </summary>
        /// <param name="processInstanceId">The request instance id.</param>
        /// <param name="activityInstanceId">The action identifier.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>An array list of locked data.</returns>
        private ArrayList GetActionDataLocks(int processInstanceId, int activityInstanceId, int userId)
        {
            TraceMethod trc = GetTrace("GetActionDataLocks", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
            });
            trc.TraceEnter();

            ArrayList lockedDataList = new ArrayList();

            // Only locks held by other users are returned: rows locked by @ID_USER, or with no
            // locking user, are left out.
            string sql = "SELECT PIR.ID_RELDATA, PIR.DATALOCK, PIR.DATE_LOCK, PIR.ID_USER_LOCK_BY, REL.DESCRIPTION FROM WFPROCESS_INST_RELDATA PIR, WFRELDATA REL " +
                                  "WHERE PIR.ID_PROCESS_INST = @ID_PROCESS_INST AND " +
                                  "PIR.ID_RELDATA = REL.ID_RELDATA AND " +
                                  "PIR.DATALOCK = 'Y' AND PIR.ID_USER_LOCK_BY IS NOT NULL AND PIR.ID_USER_LOCK_BY <> @ID_USER AND " +

                                  // We only check for no-IN data associated with the action
                                  // When selected assignee has not read access on data, the data can be locked but we cant check it:
                                  // WORKAROUND: read access is mandatory for any action (read, write, file)
                                  "PIR.ID_RELDATA IN ( SELECT AIR.ID_RELDATA FROM " +
                                  " WFACTIVITY_INST AI, WFACTIVITY_INST_RELDATA AIR WHERE " +
                                  "AI.ID_PROCESS_INST = PIR.ID_PROCESS_INST AND AI.ID_ACTIVITY_INST = @ID_ACTIVITY_INST AND " +
                                  "AI.ID_PROCESS_INST = AIR.ID_PROCESS_INST AND AI.ID_ACTIVITY_INST = AIR.ID_ACTIVITY_INST AND AI.ID_STATE='open' AND" +
                                  " AIR.DIRECTION <>'IN'" +
                                  " )";
            Hashtable parameters = new Hashtable(3)
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY_INST", activityInstanceId },
                    { "@ID_USER", userId }
                };

            DataSet dataSet = myDataAccess.ExecuteQuery(sql, parameters, "RELDATA");

            // The timeout is in minutes, compared against TotalMinutes below; with a timeout of 0
            // or less no lock is ever reported.
            int timeout = Settings.EngineDataProtectionLockTimeout;

            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                // Test if the data is locked but the lock is not timeout
                if ((DateTime.UtcNow - DataAccess.GetDateTimeFieldValue(dataRow, "DATE_LOCK", System.DateTime.MinValue)).TotalMinutes < timeout)
                {
                    // Each entry holds, in this order, the description, the locking user id and
                    // the lock date; GetActionDataLocksException reads them back by these
                    // positions, so the order must stay the same.
                    ArrayList itemData = new ArrayList
                    {
                        DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION", string.Empty),
                        DataAccess.GetInt32FieldValue(dataRow, "ID_USER_LOCK_BY", -1),
                        DataAccess.GetDateTimeFieldValue(dataRow, "DATE_LOCK", System.DateTime.MinValue)
                    };
                    trc.TraceInformation(string.Format("Action data {0} is locked by user {1} on {2}", itemData[0], itemData[1], itemData[2]));
                    lockedDataList.Add(itemData);
                }
            }

            trc.TraceReturnValue(lockedDataList);
            return lockedDataList;
        }

        /// <summary>
        /// Gets the exception that could occur due to data locking.
        /// </summary>
        /// <param name="lockedDataList">The data which are locked.</param>
        /// <param name="connectedUser">The user connected to the system.</param>
        /// <returns>The exception.</returns>
        private Exception GetActionDataLocksException(ArrayList lockedDataList, WorkflowUserIdentity connectedUser)
        {
            TraceMethod trc = GetTrace("GetActionDataLocksException", new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>("lockedDataList", lockedDataList),
                new KeyValuePair<string, object>("connectedUser", connectedUser)
            });
            trc.TraceEnter();

            // The date in the message is formatted with the connected user's language so it reads
            // in that user's own format.
            CultureInfo nullCulture = CultureInfo.CreateSpecificCulture(GetUserLanguage(connectedUser));
            Selnotec.My.Globalization.TimeZoneInformation userTimeZone = Selnotec.My.Globalization.TimeZoneInformation.GetTimeZone(connectedUser.TimeZoneId);
            // An unknown or unset time zone id falls back to the default zone so that formatting
            // never runs with a null zone.
            if (userTimeZone == null)
            {
                userTimeZone = Selnotec.My.Globalization.TimeZoneInformation.GetDefaultTimeZone();
            }
            StringBuilder sb = new StringBuilder();

            // Every item must be an ArrayList in the order built by GetActionDataLocks, otherwise
            // the cast or the indexing fails. With an empty list the message holds only the
            // closing sentence.
            foreach (ArrayList item in lockedDataList)
            {
                // The lock date is converted with ToLocalTime of the user's time zone, which
                // assumes DATE_LOCK holds UTC, matching the UtcNow comparison in
                // GetActionDataLocks.
                sb.Append("The data '" + Convert.ToString(item[0]) + "' has been locked by user id " + Convert.ToString(item[1]) + " on " + userTimeZone.ToLocalTime(Convert.ToDateTime(item[2])).ToString(nullCulture) + ". ");
            }
            // The exception is returned, not thrown, so the caller decides whether and when to
            // raise it.
            sb.Append("Action complete is cancelled: Some required data has been locked, please try again later.");
            InvalidOperationException invalidOperationException = new InvalidOperationException(sb.ToString());
            trc.TraceReturnValue(invalidOperationException);
            return invalidOperationException;
        }

        #endregion METHODS
    }
}
