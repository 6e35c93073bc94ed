/*
 * Holds three private string constants for the partial ApplicationPages class.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ApplicationPages
    {
        private const string WebServiceProxyName = "WebService";
        /// <summary>
        /// The value is the JSON media type.
        /// </summary>
        private const string ApplicationDefaultEncoding = "application/json";
        private const string ApplicationDefaultType = "ASSEMBLY";
    }
}
