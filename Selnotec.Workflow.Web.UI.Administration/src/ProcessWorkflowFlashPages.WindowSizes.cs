/*
 * Holds three width and height pairs as static fields of the partial ProcessWorkflowFlashPages
 * class, so every instance shares the same values, and any code may change them at runtime because
 * none is const or readonly.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Selnotec.Workflow;
using Selnotec.Workflow.Administration;
using Selnotec.Workflow.Designtime;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Util;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowFlashPages
    {
        /// <summary>
        /// The winCond pair, beside the winActivity and winData pairs below.
        /// </summary>
        static int winCondWidth = 740;
        static int winCondHeight = 486;

        static int winActivityWidth = 775;
        static int winActivityHeight = 610;

        static int winDataWidth = 680;
        static int winDataHeight = 490;
    }
}
