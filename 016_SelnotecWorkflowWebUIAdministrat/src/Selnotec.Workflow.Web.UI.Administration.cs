using System.Data.SqlClient;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using HtmlAgilityPack;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessReportPages
    {
        /// <summary>
        /// Static, so one value is shared by every page instance and request.
        /// </summary>
        private static string linkId;
        private static string tableId;
    }
}
