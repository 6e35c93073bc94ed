namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    /// <summary>
    /// Remote approval log levels, compared with the configured RemoteApprovalLogTraceLevel
    /// (see Helper.WriteLog: ERROR - 1, WARNING - 2, INFO - 3, DEBUG - 4; 0 always writes).
    /// </summary>
    public static class TraceLevel
    {
        public const int Off = 0;
        public const int Warning = 2;
        public const int Information = 3;
    }
}
