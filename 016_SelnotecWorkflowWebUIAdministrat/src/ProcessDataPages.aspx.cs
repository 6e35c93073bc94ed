using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Workflow;
using Selnotec.Workflow.Presentation.Security.Directory;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Common;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Process;
using Selnotec.Workflow.Presentation.Button;
using Selnotec.Workflow.Presentation.ProcessEngine;
using Selnotec.Workflow.Presentation.Process;
using Selnotec.Workflow.Presentation.Common;
using Selnotec.Workflow.Presentation.Common.GraphicalDesigner.Process;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using SPMWS = Selnotec.Workflow.Presentation.WSHandler.ProcessMonitor;
using SAYNWS = Selnotec.Workflow.Presentation.WSHandler.StartAndYourNextSteps;
using ESM = Selnotec.Workflow.Presentation.Common.GraphicalDesigner.Process;
using SWWS = Selnotec.Workflow.Presentation.WSHandler.SupportWidget;
using System.Web.Services.Protocols;
using System.Web.Services;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Directories.Configuration;
using Selnotec.Workflow.Directories.Factories;
using Selnotec.Workflow.MessageBox;
using Selnotec.Workflow.Presentation.Common.Config;
using Selnotec.Workflow.Presentation.Common.Exceptions;
using Selnotec.Workflow.Presentation.Common.Logger.PresentationServerErrorLogger;
using Selnotec.Workflow.Presentation.Common.TreeView;
using Selnotec.Workflow.Presentation.ExternalStyle;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Handler;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Models;
using Selnotec.Workflow.Presentation.Process.GraphicalDesigner.Toolbox;
using Selnotec.Workflow.Presentation.Process.Interface;
using Selnotec.Workflow.Presentation.Security;
using Selnotec.Workflow.Presentation.Security.Groups;
using Selnotec.Workflow.Presentation.Security.SAYNResource;
using Selnotec.Workflow.Presentation.Security.Supervision;
using Selnotec.Workflow.Presentation.Util.Exceptions;
using Selnotec.Workflow.Processes.Design.DataProviders;
using Selnotec.Workflow.Processes.Design.DataProviders.Interface;
using Selnotec.Workflow.Processes.Design.Services;
using Selnotec.Workflow.Processes.Design.Services.Interface;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Runtime.Exceptions;
using Selnotec.Workflow.Processes.Runtime.Services;
using Selnotec.Workflow.Processes.Runtime.Services.Mapping;
using Selnotec.Workflow.Processes.Runtime.States;
using Selnotec.Workflow.Processes.Runtime.States.Condition;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Security.Configuration;
using Selnotec.Web.Security;
using Selnotec.Workflow.Security.Exceptions;
using Selnotec.Workflow.Security.MyApp;
using Selnotec.Workflow.Security.Services;
using Selnotec.WorkflowAPI.User;
using HtmlAgilityPack;
using MessageBoxResult = Selnotec.Workflow.MessageBox.MessageBoxResult;
using Selnotec.Workflow.Web.UI.Administration.Model;
using Selnotec.Web.Security.Principal;
using Selnotec.Web.Security.Config;
using Selnotec.Workflow.Processes.Design.BusinessRules.Triggers;
using Selnotec.Workflow.Processes.Runtime.Services.Scheduling;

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
