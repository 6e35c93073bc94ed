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
        /// Being static, this one value belongs to the class rather than to a page instance, so it
        /// outlives each request. It is shared by every request and every user served by the same
        /// application domain. Whichever request assigns it last decides what the others then read.
        /// It is null until some part of this partial class assigns it. It goes back to null
        /// whenever the application domain restarts, and it is not shared between separate worker
        /// processes or servers.
        /// </summary>
        private static string processStatusId;

    }

}
