using Selnotec.Security.AntiXss;
using Selnotec.Workflow.Processes.Design.Comments;
using Selnotec.Workflow.Processes.Design.CommonObjects;
using Selnotec.Workflow.Processes.Design.INSTANCES;
using Selnotec.Workflow.Processes.Design.Observers;
using Selnotec.Workflow.Processes.Design.Statuses;
using Selnotec.Workflow.Processes.Design.Tasks;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Runtime.InstancesFolders;
using Selnotec.Workflow.Processes.Runtime.Observers;
using Selnotec.Workflow.Processes.Runtime.Task;
using Selnotec.Workflow.Security.Design;
using Selnotec.Workflow.Security.Runtime;
using Selnotec.Workflow.Security.Runtime.Groups;
using Selnotec.Workflow.Security.Runtime.Users;
using Selnotec.Workflow.Utilities;
using Selnotec.Workflow.Utilities.Tools;
using Selnotec.Workflow.Web.UI.Portal.Helpers;
using Selnotec.Workflow.Web.Utilities;
using Selnotec.Workflow.Web.Utilities.Helpers;
using Selnotec.Workflow.Web.Utilities.JSONAPIs;
using Selnotec.Workflow.Web.Utilities.JSONAPIs.Attachments;
using Selnotec.Workflow.Web.Utilities.JSONAPIs.cases;
using Selnotec.Workflow.Web.Utilities.JSONAPIs.CaseTables;
using Selnotec.Workflow.Web.Utilities.JSONAPIs.Proxies;
using Selnotec.Workflow.Web.Utilities.JSONAPIs.Token;
using Selnotec.Workflow.Web.Utilities.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using DalviVio.My;
using Task = Selnotec.Workflow.Processes.Design.Tasks.Task;


namespace Selnotec.Workflow.Web.UI.Portal
{
    internal partial class ManageInstancePages
    {
        

        #region Constructor

        /// <summary>
        /// The constructor takes no arguments and sets no state, so an instance is ready as soon as
        /// it is created. Any setup this class needs must come from the other parts of this partial
        /// class or from callers, since nothing here initializes fields or reads the request.
        /// </summary>
        public ManageInstancePages()
        {
        }

        #endregion        

    }
}
