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
    }
}
