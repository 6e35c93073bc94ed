namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The role in which actions are listed: the names the action filters use (AsAssignee,
    /// AsAssignor, AsSupervisor, InSelfService, InSelfServiceAsAssignee, ByRequest, All) and those
    /// of the service facade (ASSIGNEE, ASSIGNOR, SUPERVISOR, SELFSERVICE, SELFSERVICE_ASSIGNEE,
    /// BYREQUEST, MIXEDINDIVIDUAL), the same roles.
    /// </summary>
    public enum ActionType
    {
        AsAssignee,
        AsAssignor,
        AsSupervisor,
        InSelfService,
        InSelfServiceAsAssignee,
        ByRequest,
        All,
        ASSIGNEE = AsAssignee,
        ASSIGNOR = AsAssignor,
        SUPERVISOR = AsSupervisor,
        SELFSERVICE = InSelfService,
        SELFSERVICE_ASSIGNEE = InSelfServiceAsAssignee,
        BYREQUEST = ByRequest,
        MIXEDINDIVIDUAL = All
    }
}
