using System;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// A custom exception class for handling exceptions that originate in the site administration application.
    /// </summary>
    [Serializable]
    public class AdministrationException : Exception
    {
        /// <summary>
        /// Only the message is stored; there is no inner-exception overload, so wrapped causes are
        /// not kept.
        /// </summary>
        public AdministrationException(string errorMessage) : base (errorMessage) {}
    }
}
