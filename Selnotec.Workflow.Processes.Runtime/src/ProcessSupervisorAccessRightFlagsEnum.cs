using System;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The rights of a process supervisor, bit flags as stored in
    /// WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS (3 = reassign and cancel).
    /// </summary>
    [Flags]
    public enum ProcessSupervisorAccessRightFlagsEnum
    {
        None = 0,
        ReassignAction = 1,
        CancelRequest = 2
    }
}
