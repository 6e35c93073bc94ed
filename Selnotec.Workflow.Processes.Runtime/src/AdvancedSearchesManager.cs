/*
 * Narrows the inherited request and action searches to one user's own items before the search
 * form's criteria apply. Request searches merge the view conditions and form criteria into one
 * collection and pass it on. Action searches first take the user, directory and participant
 * entries out of the view conditions and turn them into a SQL condition with its own parameters.
 * That condition is joined to any caller-supplied data condition. The quick approval list reuses
 * this action filter as a correlated sub-query over activity parameters.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The portal's advanced search of the user's own requests and actions: the supervision
    /// lists (table List) limited by the user's conditions (viewConditions) and the search form's
    /// criteria (filters).
    /// </summary>
    /// <remarks>
    /// In viewConditions the actions' ID_USER_ASSIGNEE and ID_DIRECTORY name the user, whose
    /// actions are those assigned to the user and the open team actions of the user's
    /// participants; ID_PARTICIPANT is a sub-query that limits the participants.
    /// </remarks>
    public class AdvancedSearchesManager : ManageInstancesManager
    {
        #region Constructors

        /// <summary>
        /// Each constructor only passes its arguments to the base manager, which holds the data
        /// access used by every query here.
        /// </summary>
        public AdvancedSearchesManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public AdvancedSearchesManager(DataAccess dataAccess) : base(dataAccess) { }

        public AdvancedSearchesManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Requests

        public int GetRequestListCount(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters)
        {
            return GetRequestListCount(viewConditions, filters, relevantDataCondition, parameters, null);
        }

        public int GetRequestListCount(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy)
        {
            // The view conditions come first in the merged collection, followed by the form
            // criteria; the remaining base arguments are passed as false or null.
            return GetRequestListCount(Merge(viewConditions, filters), relevantDataCondition, parameters, null, false, false, null);
        }

        public DataSet GetRequestList(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order, int pageNumber, int pageSize)
        {
            return GetRequestList(viewConditions, filters, relevantDataCondition, parameters, sortBy, order, pageNumber, pageSize, null);
        }

        /// <summary>
        /// One page of the requests (every row for page -1), sorted on a process data value when
        /// sortByDataType is given.
        /// </summary>
        public DataSet GetRequestList(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order,
            int pageNumber, int pageSize, string sortByDataType)
        {
            // Unlike the count, this overload passes sortBy, order, the page and sortByDataType
            // through to the base list.
            return GetRequestList(Merge(viewConditions, filters), relevantDataCondition, parameters, null, sortBy, order, pageNumber, pageSize, false, sortByDataType, false, null, false, null);
        }

        public string GetSQLQueryForRequestIdOfRequests(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, out Hashtable subQueryParameters)
        {
            // The request-id sub-query text is returned, and the parameters it uses come back
            // through subQueryParameters.
            return GetSQLQueryForRequestIdOfRequests(Merge(viewConditions, filters), relevantDataCondition, parameters, null, false, false, null, out subQueryParameters);
        }

        #endregion

        #region Actions

        public int GetActionListCount(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, bool displayAssignedTeamAction)
        {
            return GetActionListCount(viewConditions, filters, relevantDataCondition, parameters, null, displayAssignedTeamAction);
        }

        public int GetActionListCount(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, bool displayAssignedTeamAction)
        {
            // Works on a copy so the @AS_ entries and filter values added here stay out of the
            // caller's table; a null table becomes an empty one.
            parameters = new Hashtable(parameters ?? new Hashtable());
            // UserActions hands back the view conditions it did not consume, and only those are
            // merged with the form criteria.
            string userActions = UserActions(viewConditions, displayAssignedTeamAction, parameters, out FilterCriteriaCollection conditions);
            // The user's action condition always leads, and relevantDataCondition is appended with
            // AND only when it is non-empty.
            return GetActionListCount(Merge(conditions, filters), And(userActions, relevantDataCondition), parameters, sortBy, false, null, null, null, false, null);
        }

        public DataSet GetActionList(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order,
            int pageNumber, int pageSize, bool displayAssignedTeamAction)
        {
            return GetActionList(viewConditions, filters, relevantDataCondition, parameters, sortBy, order, pageNumber, pageSize, null, displayAssignedTeamAction);
        }

        public DataSet GetActionList(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order,
            int pageNumber, int pageSize, string sortByDataType, bool displayAssignedTeamAction)
        {
            // Same preparation as the count, so the list and its count filter the same rows.
            parameters = new Hashtable(parameters ?? new Hashtable());
            string userActions = UserActions(viewConditions, displayAssignedTeamAction, parameters, out FilterCriteriaCollection conditions);
            return GetActionList(Merge(conditions, filters), And(userActions, relevantDataCondition), parameters, sortBy, order, pageNumber, pageSize, false, null, null, null, sortByDataType, false, null);
        }

        public string GetSQLQueryForRequestIdOfActions(FilterCriteriaCollection viewConditions, FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters,
            out Hashtable subQueryParameters, bool displayAssignedTeamAction)
        {
            // Same preparation again, so the returned request ids match the action list.
            parameters = new Hashtable(parameters ?? new Hashtable());
            string userActions = UserActions(viewConditions, displayAssignedTeamAction, parameters, out FilterCriteriaCollection conditions);
            return GetSQLQueryForRequestIdOfActions(Merge(conditions, filters), And(userActions, relevantDataCondition), parameters, null, null, null, false, null, out subQueryParameters);
        }

        /// <summary>
        /// The condition of the user's actions named in viewConditions; the other conditions
        /// are handed back.
        /// </summary>
        private static string UserActions(FilterCriteriaCollection viewConditions, bool displayAssignedTeamAction, Hashtable parameters, out FilterCriteriaCollection conditions)
        {
            // Builds a condition that keeps two kinds of action: those assigned to the user, and
            // team actions the user can take.
            conditions = new FilterCriteriaCollection();
            string participants = null;
            // Both parameters are set before the loop, so the condition always has values to bind
            // even without matching criteria.
            parameters["@AS_ID_USER"] = -1;
            parameters["@AS_ID_DIRECTORY"] = -1;
            // A null collection counts as empty. If a name appears twice, the later criterion
            // overwrites the earlier value.
            foreach (FilterCriteria criteria in viewConditions ?? new FilterCriteriaCollection())
            {
                if (criteria.Name == "ID_USER_ASSIGNEE")
                    parameters["@AS_ID_USER"] = criteria.Value;
                else if (criteria.Name == "ID_DIRECTORY")
                    parameters["@AS_ID_DIRECTORY"] = criteria.Value;
                else if (criteria.Name == "ID_PARTICIPANT")
                    participants = Convert.ToString(criteria.Value);
                else
                    conditions.Add(criteria);
            }
            // Example: with displayAssignedTeamAction false, an open PULL action with no assignee
            // is kept when its participant is mapped to the user, the user's directory or one of
            // the user's groups. An action assigned to the user is kept in any state.
            return "(AI.ID_USER_ASSIGNEE=@AS_ID_USER OR (A.ID_ASSIGN_TYPE='PULL' AND AI.ID_STATE='open'" + (displayAssignedTeamAction ? string.Empty : " AND AI.ID_USER_ASSIGNEE IS NULL") +
                   " AND EXISTS (SELECT M.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO M WHERE M.ID_PARTICIPANT=A.ID_PARTICIPANT AND (M.ID_USER=@AS_ID_USER OR M.ID_DIRECTORY=@AS_ID_DIRECTORY" +
                   " OR M.ID_GROUP IN (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@AS_ID_USER)))))" +
                   (string.IsNullOrEmpty(participants) ? string.Empty : " AND A.ID_PARTICIPANT IN (" + participants + ")");
        }

        /// <summary>
        /// The participants whose actions the user may search, as a sub-query: in delegation mode
        /// those of the delegator (all of them for a full delegation, else the delegated ones),
        /// otherwise the user's.
        /// </summary>
        public string GetUserParticipantsSqlQuery(bool isDelegationMode, WorkflowUserIdentity user, WorkflowDelegatedUserIdentity delegatedUser)
        {
            // In delegation mode with a delegated identity, memberships are read for that
            // identity; otherwise they are read for the user.
            WorkflowUserIdentity member = isDelegationMode && delegatedUser != null ? delegatedUser : user;
            // The ids are written into the SQL as numbers, so the sub-query needs no parameters.
            string memberships = "SELECT M.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO M WHERE (M.ID_USER=" + member.UserId + " OR M.ID_DIRECTORY=" + member.DirectoryId +
                                 " OR M.ID_GROUP IN (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=" + member.UserId + "))";
            // Outside delegation mode, or for a full delegation, every participant the member is
            // mapped to is returned.
            if (!isDelegationMode || delegatedUser == null || delegatedUser.IsFullyDelegated)
                return memberships;
            // A partial delegation keeps only participants that have a WFDELEGATE row for this
            // pair of ids.
            return memberships + " AND M.ID_PARTICIPANT IN (SELECT D.ID_PARTICIPANT FROM WFDELEGATE D WHERE D.ID_USER=" + delegatedUser.UserId + " AND D.ID_USER_DELEGATE=" + delegatedUser.DelegatedUserId + ")";
        }

        /// <summary>
        /// The quick approval parameters (table Quick Approval: ID_PROCESS, ID_ACTIVITY, PARAM,
        /// VALUE_TEXT) of the activities of the user's open actions within the criteria.
        /// </summary>
        public DataSet GetQuickApprovalList(int userId, int directoryId, FilterCriteriaCollection filters, bool byProcess, bool byTest)
        {
            // These two view conditions are consumed by UserActions, so the search keeps only this
            // user's actions.
            FilterCriteriaCollection user = new FilterCriteriaCollection
            {
                new FilterCriteria("ID_USER_ASSIGNEE", userId, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal),
                new FilterCriteria("ID_DIRECTORY", directoryId, "ID_DIRECTORY", ComparisonOperators.Equal)
            };
            Hashtable parameters;
            // Passing false keeps team actions only while they have no assignee.
            string requests = GetSQLQueryForRequestIdOfActions(user, filters, null, null, out parameters, false);
            // Keeps the text from the first " FROM " onward, which turns the request-id query into
            // an action sub-query tied to each parameter row's activity. If the text has no " FROM
            // ", Substring throws.
            string actions = "SELECT AI.ID_ACTIVITY_INST " + requests.Substring(requests.IndexOf(" FROM ", StringComparison.Ordinal)) +
                             " AND AI.ID_STATE='open' AND AI.ID_PROCESS=AP.ID_PROCESS AND AI.ID_ACTIVITY=AP.ID_ACTIVITY";
            // In these LIKE patterns, _ matches any one character and [1-9] matches one digit, so
            // Q1_KEYWORDS_3 matches but Q1_KEYWORDS_10 does not.
            return dataAccess.ExecuteQuery("SELECT AP.ID_PROCESS, AP.ID_ACTIVITY, AP.PARAM, AP.VALUE_TEXT FROM WFACTIVITY_PARAM AP" +
                " WHERE (AP.PARAM LIKE 'Q1_KEYWORDS_[1-9]' OR AP.PARAM LIKE 'Q1_RESULT_[1-9]' OR AP.PARAM='Q1_RETURN_FIELDNAME' OR AP.PARAM='COMMENT_FIELDNAME')" +
                " AND EXISTS (" + actions + ")" +
                " ORDER BY AP.ID_PROCESS, AP.ID_ACTIVITY, AP.PARAM", parameters, "Quick Approval");
        }

        #endregion

        #region Helpers

        private static FilterCriteriaCollection Merge(FilterCriteriaCollection first, FilterCriteriaCollection second)
        {
            // Criteria are copied in order, first collection then second. Null collections are
            // skipped and duplicates are kept.
            FilterCriteriaCollection all = new FilterCriteriaCollection();
            foreach (FilterCriteriaCollection criterias in new[] { first, second })
                if (criterias != null)
                    foreach (FilterCriteria criteria in criterias)
                        all.Add(criteria);
            return all;
        }

        private static string And(string condition, string otherCondition)
        {
            // Example: And("X", null) gives "X", and And("X", "Y") gives "X AND Y". The first
            // condition is never checked for empty.
            return string.IsNullOrEmpty(otherCondition) ? condition : condition + " AND " + otherCondition;
        }

        #endregion
    }
}
