namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Table, column and value names of the workflow definition tables, spelled as in the
    /// database: a member's ToString() is the name used in SQL and DataSet tables.
    /// </summary>
    public static class DesignEnums
    {
        public enum WorkflowTableNames
        {
            WFPROCESS
        }

        public enum WorkflowProcessColumns
        {
            ID_PROCESS,
            DATE_UPDATE,
            ID_USER_UPDATE,
            XPDL_WF
        }

        public enum WorkflowActivityColumns
        {
            ID_PROCESS,
            ID_ACTIVITY,
            NAME,
            DESCRIPTION,
            DISP_ORDER
        }

        /// <summary>
        /// Values of WFACTIVITY.ID_ACTIVITY_TYPE.
        /// </summary>
        public enum WorkflowActivityTypes
        {
            SUBFLOW
        }

        public enum WorkflowProcessParameter
        {
            ID_PROCESS,
            ID_ACTIVITY,
            ID_APPLICATION,
            NUM_PARAM
        }

        public enum WorkflowApplicationParameter
        {
            NAME,
            REQUIRED
        }

        public enum WorkflowProcessRelDataColumn
        {
            DISP_ORDER
        }
    }
}
