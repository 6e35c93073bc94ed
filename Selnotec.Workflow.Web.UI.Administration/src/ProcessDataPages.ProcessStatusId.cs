using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web.Services.Protocols;
using System.Web.Services;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using HtmlAgilityPack;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDataPages
    {
        /// <summary>
        /// Status of the process the header was written for. Each thread keeps its own value, so
        /// a request running at the same time cannot overwrite it mid-render.
        /// </summary>
        [System.ThreadStatic]
        private static string processStatusId;

    }

}
