using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The follow-up form of one action: the action with its activity, request and process, its
    /// data, and the people around it.
    /// </summary>
    public class ActionFollowUpManager : RuntimeListManager
    {
        #region Constructors

        public ActionFollowUpManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ActionFollowUpManager(DataAccess dataAccess) : base(dataAccess) { }

        public ActionFollowUpManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Action

        /// <summary>
        /// The actions of the criteria (on AI, A, PI, WFPROCESS; a field named alone is the
        /// action's), table WFACTIVITY_INST.
        /// </summary>
        public DataSet GetActivityInstanceInfos(FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable();
            return dataAccess.ExecuteQuery("SELECT " + ActionsListManager.Columns + ", A.ID_EXEC_TYPE, A.ID_ACTIVITY_ASSIGN_AS, A.ID_RELDATA_ASSIGN, A.HELP, A.HELP_LINK, A.HELP_MAIL," +
                " AI.ID_USER_ASSIGNEE_REAL, AI.ID_USER_REQUESTER AS AI_ID_USER_REQUESTER, AI.ID_EXCEPTION_TYPE, AI.ID_SUBPROCESS_INST, PI.ID_STATE AS PI_ID_STATE, PI.ID_USER_REQUESTER_REAL, WFPROCESS.ID_FOLDER " +
                ActionsListManager.From + Where(filters, parameters, "AI", "AI.DATE_LIMIT") + " ORDER BY AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "WFACTIVITY_INST");
        }

        /// <summary>
        /// The participant of the action of the criteria on PAI (table WFPARTICIPANT: ID_PARTICIPANT,
        /// PARTICIPANT_NAME, PARTICIPANT_DESCRIPTION).
        /// </summary>
        public DataSet GetParticipantInformation(FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable();
            return dataAccess.ExecuteQuery("SELECT A.ID_PARTICIPANT, PA.NAME AS PARTICIPANT_NAME, PA.DESCRIPTION AS PARTICIPANT_DESCRIPTION FROM WFACTIVITY_INST PAI" +
                " INNER JOIN WFACTIVITY A ON PAI.ID_PROCESS=A.ID_PROCESS AND PAI.ID_ACTIVITY=A.ID_ACTIVITY LEFT JOIN WFPARTICIPANT PA ON PA.ID_PARTICIPANT=A.ID_PARTICIPANT" +
                " WHERE 1=1 " + Where(filters, parameters, "PAI", "PAI.DATE_LIMIT"), parameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// True when a cancel exception leaves the action of the criteria (on PAI and PT, its
        /// transitions) that its assignee (byAssignee) or a supervisor (bySupervisor) may raise:
        /// one without condition, or with the matching one.
        /// </summary>
        public bool GetActionCancellationRights(FilterCriteriaCollection filters, bool byAssignee, bool bySupervisor)
        {
            Hashtable parameters = new Hashtable();
            string allowed = "PT.CONDITION IS NULL OR PT.CONDITION=''" +
                             (byAssignee ? " OR PT.CONDITION='<WF_EXCEPTION_CANCEL_USER>'" : string.Empty) +
                             (bySupervisor ? " OR PT.CONDITION='<WF_EXCEPTION_CANCEL_SUPERVISOR>'" : string.Empty);
            return Count("FROM WFACTIVITY_INST PAI, WFPROCESS_TRANSITION PT WHERE PT.ID_PROCESS=PAI.ID_PROCESS AND PT.ID_ACTIVITY_FROM=PAI.ID_ACTIVITY AND PT.ID_EXCEPTION_TYPE='CANCEL'" +
                " AND (" + allowed + ") " + Where(filters, parameters, "PAI", "PAI.DATE_LIMIT"), parameters) > 0;
        }

        public DataSet GetExistingActionInformation(FilterCriteriaCollection filters)
        {
            return GetActivityInstanceInfos(filters);
        }

        /// <summary>
        /// The actions of the criteria on PAI (the action) and A (its activity).
        /// </summary>
        public DataSet GetActionInformation(FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable();
            return dataAccess.ExecuteQuery("SELECT PAI.*, A.ID_ACTIVITY_TYPE, A.ID_ASSIGN_TYPE, A.ID_PARTICIPANT, A.ID_APPLICATION FROM WFACTIVITY_INST PAI, WFACTIVITY A" +
                " WHERE PAI.ID_PROCESS=A.ID_PROCESS AND PAI.ID_ACTIVITY=A.ID_ACTIVITY " + Where(filters, parameters, "PAI", "PAI.DATE_LIMIT") + " ORDER BY PAI.ID_ACTIVITY_INST", parameters, "WFACTIVITY_INST");
        }

        /// <summary>
        /// The data the action works on (read or written), with the request's values, table
        /// WFRELDATA; criteria on R (WFRELDATA) and PR (WFPROCESS_RELDATA). sortColumns and the
        /// page are optional (null, 0).
        /// </summary>
        public DataSet GetAssociatedData(int processInstanceId, int activityInstanceId, FilterCriteriaCollection filters, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } };
            return RequestsFollowUpManager.AssociatedData(dataAccess,
                " AND R.ID_RELDATA IN (SELECT AIR.ID_RELDATA FROM WFACTIVITY_INST_RELDATA AIR WHERE AIR.ID_PROCESS_INST=@ID_PROCESS_INST AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST) " +
                Where(filters, parameters, "R", null), sortColumns, parameters, pageNumber, pageSize);
        }

        /// <summary>
        /// The data an action received and returned (criteria on PIR, the action's data rows),
        /// with their values, table WFRELDATA; hidden data only for an administrator.
        /// </summary>
        public DataSet GetRelDataInformation(FilterCriteriaCollection filters, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT PIR.ID_PROCESS_INST, PIR.ID_ACTIVITY_INST, PIR.DIRECTION, PIR.ID_DATASET, R.ID_RELDATA, R.NAME, R.DESCRIPTION, R.ID_DATATYPE, PR.VISIBLE, PR.DISP_ORDER," +
                         " DV.VALUE_TEXT, DV.VALUE_NUMERIC, DV.VALUE_DATETIME, DV.VALUE_FILE_NAME, DV.VALUE_FILE_SIZE" +
                         " FROM WFACTIVITY_INST_RELDATA PIR INNER JOIN WFRELDATA R ON R.ID_RELDATA=PIR.ID_RELDATA" +
                         " INNER JOIN WFACTIVITY_INST AI ON AI.ID_PROCESS_INST=PIR.ID_PROCESS_INST AND AI.ID_ACTIVITY_INST=PIR.ID_ACTIVITY_INST" +
                         " INNER JOIN WFPROCESS_RELDATA PR ON PR.ID_PROCESS=AI.ID_PROCESS AND PR.ID_RELDATA=PIR.ID_RELDATA" +
                         " LEFT JOIN WFDATASET_VALUE DV ON DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1 WHERE 1=1 " +
                         Where(filters, parameters, "PIR", null) + (isAdministrator ? string.Empty : " AND PR.VISIBLE='Y' ");
            return dataAccess.ExecuteQuery(sql + " ORDER BY PIR.DIRECTION, PR.DISP_ORDER, R.NAME", parameters, "WFRELDATA");
        }

        /// <summary>
        /// The sub-request (with its process) that an action started.
        /// </summary>
        public DataSet GetSubProcessInformation(int subProcessInstanceId)
        {
            return dataAccess.ExecuteQuery("SELECT PI.*, WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION, WFPROCESS.VERSION FROM WFPROCESS_INST PI, WFPROCESS" +
                " WHERE PI.ID_PROCESS=WFPROCESS.ID_PROCESS AND PI.ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable { { "@ID_PROCESS_INST", subProcessInstanceId } }, "WFPROCESS_INST");
        }

        #endregion

        #region Rules

        /// <summary>
        /// True when the user may take the action from the team: it is taken by a member of its
        /// participant, the user is one, and it is still free (or taken ones are shown).
        /// </summary>
        public bool IsActivityInstanceParticipant(int userId, int processInstanceId, int activityInstanceId, bool displayAssignedTeamAction)
        {
            string sql = "SELECT COUNT(*) FROM WFACTIVITY_INST AI, WFACTIVITY A, USERS U WHERE AI.ID_PROCESS=A.ID_PROCESS AND AI.ID_ACTIVITY=A.ID_ACTIVITY AND U.ID_USER=@ID_USER" +
                         " AND AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND A.ID_ASSIGN_TYPE='PULL'" +
                         (displayAssignedTeamAction ? string.Empty : " AND (AI.ID_USER_ASSIGNEE IS NULL OR AI.ID_USER_ASSIGNEE=@ID_USER)") +
                         " AND ((A.ID_RELDATA_ASSIGN IS NULL AND EXISTS (SELECT M.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO M WHERE M.ID_PARTICIPANT=A.ID_PARTICIPANT" +
                         " AND (M.ID_USER=@ID_USER OR M.ID_DIRECTORY=U.ID_DIRECTORY OR M.ID_GROUP IN (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@ID_USER))))" +
                         " OR (A.ID_RELDATA_ASSIGN IS NOT NULL AND EXISTS (SELECT PAIM.ID_USER FROM WFACTIVITY_INST_MAPTO PAIM WHERE PAIM.ID_PROCESS_INST=AI.ID_PROCESS_INST" +
                         " AND PAIM.ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST AND PAIM.ID_USER=@ID_USER)))";
            return Count(sql.Substring("SELECT COUNT(*) ".Length), new Hashtable { { "@ID_USER", userId }, { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } }) > 0;
        }

        public bool IsNotifyRequesterOnClosure(int processInstanceId)
        {
            return "Y".Equals(DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar("SELECT P.NOTIFY_COMPLETE FROM WFPROCESS P, WFPROCESS_INST PI WHERE P.ID_PROCESS=PI.ID_PROCESS AND PI.ID_PROCESS_INST=@ID_PROCESS_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }), "N"));
        }

        public bool IsRequestCancellable(int processInstanceId, int requesterId, int userId)
        {
            return RequestsFollowUpManager.IsRequestCancellable(dataAccess, processInstanceId, requesterId, userId);
        }

        public int GetProcessFolderIdentifier(int processId)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_FOLDER FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }), -1);
        }

        public DataSet GetUserInfosFromId(int userId)
        {
            return RequestsFollowUpManager.UserInfos(dataAccess, userId);
        }

        #endregion
    }
}
