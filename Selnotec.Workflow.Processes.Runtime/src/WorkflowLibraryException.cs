using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The engine's exception numbers that the portal tells apart.
    /// </summary>
    public enum WorkflowLibraryException
    {
        EMAIL_NOT_SENT = (int)WorkflowException.ExceptionCode.ErrorSendingNotification
    }
}
