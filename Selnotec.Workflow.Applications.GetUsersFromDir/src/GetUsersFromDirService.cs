using System;
using System.Web;
using DalviVio.My.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
  /// <summary>
  /// DalviVio service application class that wraps the service queries methods.
  /// </summary>
  public class GetUsersFromDirService
  {
    #region " Private methods "

    /// <summary>
    /// Disposes an application context if necessary.
    /// </summary>
    /// <param name="applicationContext">The application context.</param>
    private void Dispose(ContextParameters applicationContext)
    {
      // Same as the two-argument form with no error.
      this.Dispose(applicationContext, null);
    }

    /// <summary>
    /// Disposes an application context if necessary.
    /// </summary>
    /// <param name="applicationContext">The application context.</param>
    /// <param name="error">The error.</param>
    private void Dispose(ContextParameters applicationContext, Exception error)
    {
      // A null context is allowed and skipped, so this can run in cleanup paths before a context
      // exists.
      if (applicationContext != null)
      {
        applicationContext.Dispose();
      }
    }

    #endregion

  }
}
