/*
 * Defines a serializable exception type whose only constructor hands a caller-supplied message to
 * the base Exception.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    using System;

    [Serializable]
    public class DirectoryAdministrationException : Exception
    {
        /// <param name="errorMessage">The specific error message.</param>
        public DirectoryAdministrationException ( string errorMessage ) : base ( errorMessage ) { }
    }
}
