namespace Selnotec.My.Diagnostics
{
    /// <summary>
    /// Internal to tracing; each member maps to one trace event id and severity in TraceMethod.
    /// </summary>
    internal enum TraceMethodEventType
    {
        /// <summary>
        /// Signals the database transaction initialization.
        /// </summary>
        BeginTrans,

        /// <summary>
        /// Describes the exception thrown within the method.
        /// </summary>
        Catch,

        /// <summary>
        /// Signals the committing of changes to the database.
        /// </summary>
        CommitTrans,

        /// <summary>
        /// Signals the method entry.
        /// </summary>
        Enter,

        /// <summary>
        /// Signals an operation error.
        /// </summary>
        Error,

        /// <summary>
        /// Signals the tracing of general information.
        /// </summary>
        Info,

        /// <summary>
        /// Signals the method exit.
        /// </summary>
        Return,

        /// <summary>
        /// Signals the rollback of uncommited changes to the database.
        /// </summary>
        RollbackTrans,

        /// <summary>
        /// Describes the exception thrown, usually with a different type to the original one.
        /// </summary>
        Throw
    }
}
