/*
 * Carries the request, action, related-data and type or name selections into ActionsDataManager,
 * which writes the super-user flags, process number and built criteria back onto the same
 * instance.
 */
using System;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    public class ActionDataFilters
    {
        public bool IsArgUserSameAsViewer { get; set; }
        public bool HasActionId { get; set; }
        public string ActionId { get; set; }
        public int RequestNumber { get; set; }
        public int ActionNumber { get; set; }
        public int RelDataNumber { get; set; }
        public bool IsProcessSuperUser { get; set; }
        public int ProcessNumber { get; set; }
        public bool IsSuperUserMode { get; set; }
        public bool HasType { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Null or empty adds no name criterion.
        /// </summary>
        public string[] Names { get; set; }
        public FilterCriteriaCollection FilterCriterias { get; set; }
    }
}
