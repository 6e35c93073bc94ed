/*
 * Declares a serializable exception whose only data is the caller's message, passed to the base
 * Exception.
 */
namespace Selnotec.Directories.Web.UI.Administration
{
    using System;

    [Serializable]
    public class DirectoryAdministrationException : Exception
    {
        public DirectoryAdministrationException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
