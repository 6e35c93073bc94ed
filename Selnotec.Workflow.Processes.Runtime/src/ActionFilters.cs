using System;
using System.Collections.Generic;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Encapsulates the information of the filters used to retrieve a request and the actions on it
    /// </summary>
    public class ActionFilters
    {
        /// <summary>
        /// Flag that specifies if the viewer is passed as argument user but not member of the adaptive card request
        /// </summary>
        public bool IsArgUserSameAsViewer { get; set; }

        /// <summary>
        /// Flag that specifies if a viewer is a participant of the adaptive card request
        /// </summary>
        public bool HasViewerAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if a viewer is a participant of the adaptive card request
        /// </summary>
        public bool ViewerAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if a user is a participant of the adaptive card request
        /// </summary>
        public bool HasUserAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if a user is a participant of the adaptive card request
        /// </summary>
        public bool UserAsMember { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by as is specified
        /// </summary>
        public bool HasAs { get; set; }

        /// <summary>
        /// Role the request is listed under; the request manager handles "REQUESTER" and
        /// "SUPERVISOR" and treats any other value as a participant listing.
        /// </summary>
        public string As { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by request ID is specified
        /// </summary>
        public bool HasRequestId { get; set; }

        /// <summary>
        /// Identifier of the request; only read when HasRequestId is set.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by request number is specified
        /// </summary>
        public bool HasRequestNumber { get; set; }

        /// <summary>
        /// Number of the request; only read when HasRequestNumber is set.
        /// </summary>
        public int RequestNumber { get; set; }

        /// <summary>
        /// Number of the action on the request, used together with RequestNumber.
        /// </summary>
        public int ActionNumber { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by self service is specified
        /// </summary>
        public bool HasIsSelfService { get; set; }

        public bool IsSelfService { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by is assigned is specified
        /// </summary>
        public bool HasIsAssigned { get; set; }

        public bool IsAssigned { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by name of the process of the request is specified
        /// </summary>
        public bool HasProcessName { get; set; }

        public string ProcessName { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by version of the process of the request is specified
        /// </summary>
        public bool HasProcessVersion { get; set; }

        public int ProcessVersion { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by status of the request is specified
        /// </summary>
        public bool HasStatus { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by sub status of the request is specified
        /// </summary>
        public bool HasSubStatuses { get; set; }

        /// <summary>
        /// Sub status codes to match; only read when HasSubStatuses is set.
        /// </summary>
        public string[] SubStatuses { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by is test is specified
        /// </summary>
        public bool HasIsTest { get; set; }

        public bool IsTest { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by is due date exceeded is specified
        /// </summary>
        public bool HasIsDueDateExceeded { get; set; }

        public bool IsDueDateExceeded { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by ID of the assignee of the action is specified
        /// </summary>
        public bool HasAssigneeId { get; set; }

        public int AssigneeId { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by ID of the participant of the action is specified
        /// </summary>
        public bool HasParticipantId { get; set; }

        public int ParticipantId { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by creation date of the request is specified
        /// </summary>
        public bool HasCreatedSince { get; set; }

        /// <summary>
        /// Lower bound for the creation date; only read when HasCreatedSince is set.
        /// </summary>
        public DateTime CreatedSince { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by last assignment date of the action is specified
        /// </summary>
        public bool HasAssignedSince { get; set; }

        /// <summary>
        /// Lower bound for the last assignment date; only read when HasAssignedSince is set.
        /// </summary>
        public DateTime AssignedSince { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by name of the activity of the action is specified
        /// </summary>
        public bool HasActivityName { get; set; }

        public string ActivityName { get; set; }

        /// <summary>
        /// Flag that specifies if the filter by the visibility in the history of the request is specified
        /// </summary>
        public bool HasIsVisibleInHistory { get; set; }

        public bool IsVisibleInHistory { get; set; }

        /// <summary>
        /// Built criteria collection, typed dynamic so any criteria collection with an Add method
        /// can be assigned.
        /// </summary>
        public dynamic FilterCriterias { get; set; }

        /// <summary>
        /// SQL fragment that limits results to requests the viewer can access; empty when no
        /// restriction applies.
        /// </summary>
        public string SqlQueryForUserAccess { get; set; }

        /// <summary>
        /// SQL fragment that limits a supervisor with limited access rights to their own process
        /// instances.
        /// </summary>
        public string SqlQueryProcessInstancesForSupervisor { get; set; }

        /// <summary>
        /// Process IDs that restrict a participant listing for supervisors with limited access
        /// rights.
        /// </summary>
        public List<int> ProcessList { get; set; }
    }
}
