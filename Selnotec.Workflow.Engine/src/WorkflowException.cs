/*
 * Defines an exception that carries a numeric workflow code and a source label alongside its
 * message, optionally wrapping a lower-level exception.
 */
using System;

namespace Selnotec.Workflow.Engine
{
  /// <summary>
  /// General workflow exception class, exposes the exception number and the source of the error..
  /// </summary>
  [Serializable]
  public class WorkflowException : Exception
  {
    #region Subtypes

    /// <summary>
    /// Every member has an explicit value, so stored numbers stay fixed if members are reordered or
    /// inserted.
    /// </summary>
    public enum ExceptionCode
    {
      // General: no code, an error raised by a caller, a caller's own error (015, 008)
      NA = 0,
      Error = 1,
      Custom = 2,
      // Engine
      ErrorProcessDefinitionNotValid = 201,
      ErrorActionInstanceOverflow = 202,
      ErrorsTransitionConditionEvaluation = 203,
      ErrorNotificationConditionEvaluation = 204,
      ErrorWebprocCall = 205,
      ErrorWebprocClose = 206,
      ErrorDatabaseUnavailable = 207,
      ErrorSubprocessMissingParameter = 208,
      ErrorSubprocessUnavailable = 209,
      ErrorSubprocessUserNotRequester = 210,
      ErrorFileNotFound = 211,
      ErrorAclFileSave = 212,
      ErrorAclFileCopy = 213,
      ErrorAclFileDelete = 214,
      ErrorAclFolderDelete = 215,
      ErrorAclFolderCreate = 216,
      ErrorWebServiceCall = 217,
      ErrorWebServiceClose = 218,
      ErrorSendingNotification = 219,
      ErrorAutoActivityTimeout = 220,
      ErrorActivityAlreadyClosed = 230,
      ErrorStringDataWouldBeTruncated = 231
    }

    #endregion Subtypes
    #region Properties

    /// <summary>
    /// Read-only after construction; both constructors assign it from their first argument.
    /// </summary>
    public ExceptionCode Number { get; }
    /// <summary>
    /// Kept apart from the base Exception.Source property, which .NET fills from the throwing
    /// assembly when unset.
    /// </summary>
    public string WorkflowSource { get; }

    #endregion Properties
    #region Constructors

    /// <summary>
    /// The description becomes the base Exception message, and no inner exception is recorded.
    /// </summary>
    public WorkflowException(ExceptionCode number, string source, string descriptionEn)
          : base(descriptionEn)
    {
      Number = number;
      WorkflowSource = source;
    }

    /// <summary>
    /// When rethrowing a caught error, this keeps the original reachable through InnerException.
    /// </summary>
    public WorkflowException(ExceptionCode number, string source, string descriptionEn, Exception exception)
          : base(descriptionEn, exception)
    {
      Number = number;
      WorkflowSource = source;
    }
    #endregion
  }
}
