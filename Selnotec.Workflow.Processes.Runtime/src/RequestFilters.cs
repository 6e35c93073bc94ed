using System;
using System.Collections.Generic;

using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Filter settings for request lookups. The criteria, SQL fragments and process list are filled
    /// by RequestsManager.UpdateRequestFilters, not by the caller.
    /// </summary>
    public class RequestFilters
    {
        /// <summary>
        /// Flag that specifies if the viewer is passed as argument user but not member of the adaptive card request
        /// </summary>
        public bool IsArgUserSameAsViewer { get; set; }

        /// <summary>
        /// Flag that specifies if a user is a participant of the adaptive card request
        /// </summary>
        public bool UserAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if a viewer is a participant of the adaptive card request
        /// </summary>
        public bool ViewerAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by as is specified
        /// </summary>
        public bool HasAs { get; set; }

        /// <summary>
        /// Role for the listing. "REQUESTER" and "SUPERVISOR" have dedicated paths; any other
        /// value, including null, uses the participant path.
        /// </summary>
        public string As { get; set; }

        /// <summary>
        /// Number of the request read by GetRequest and checked for viewer access.
        /// </summary>
        public int RequestNumber { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by status of the request is specified
        /// </summary>
        public bool HasStatus { get; set; }

        /// <summary>
        /// State to match; it is lower-cased before comparison.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by sub status of the request is specified
        /// </summary>
        public bool HasSubStatuses { get; set; }

        /// <summary>
        /// Sub states to match; null entries are treated as empty strings.
        /// </summary>
        public string[] SubStatuses { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by is test of the request is specified
        /// </summary>
        public bool HasIsTest { get; set; }

        public bool IsTest { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by is due date exceeded is specified
        /// </summary>
        public bool HasIsDueDateExceeded { get; set; }

        public bool IsDueDateExceeded { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by name of the process is specified
        /// </summary>
        public bool HasProcessName { get; set; }

        /// <summary>
        /// Process name to match. When it is empty, no process ID list is looked up for limited
        /// supervisors.
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by version of the process of the request is specified
        /// </summary>
        public bool HasProcessVersion { get; set; }

        /// <summary>
        /// Applied only when HasProcessName is also set.
        /// </summary>
        public int ProcessVersion { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by ID of the requester of the request is specified
        /// </summary>
        public bool HasRequesterId { get; set; }

        public int RequesterId { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by ID of the participant of the request is specified
        /// </summary>
        public bool HasParticipantId { get; set; }

        /// <summary>
        /// Used only in the error message when the participant has no requester process.
        /// </summary>
        public string ParticipantGlobalId { get; set; }

        /// <summary>
        /// Participant whose requester processes restrict the results; only read when
        /// HasParticipantId is set.
        /// </summary>
        public int ParticipantId { get; set; }

        public bool HasCreatedSince { get; set; }

        /// <summary>
        /// Requests must be opened strictly after this date; only read when HasCreatedSince is set.
        /// </summary>
        public DateTime CreatedSince { get; set; }

        public FilterCriteriaCollection FilterCriterias { get; set; }

        public string SqlQueryForUserAccess { get; set; }

        public string SqlQueryProcessInstancesForSupervisor { get; set; }

        public List<int> ProcessList { get; set; }
    }
}
