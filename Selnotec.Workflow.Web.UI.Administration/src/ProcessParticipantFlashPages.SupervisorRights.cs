/*
 * Declares a private enumeration of supervisor rights, nested in the flash pages partial class,
 * with each member on its own bit.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    using System.Web;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Security;
    using Selnotec.Directories;
    using Selnotec.Workflow.Directories;
    using Selnotec.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using Selnotec.Web.Services;
    using Selnotec.Workflow.Web.Services;
    using Newtonsoft.Json;

    public partial class ProcessParticipantFlashPages
    {
        #region Enums

        /// <summary>
        /// Values 1, 2 and 4 set different bits, so a combined value such as 3 stands for
        /// ReassignAction plus CancelRequest with no overlap.
        /// </summary>
        private enum SupervisorRights
        {
            ReassignAction = 1,
            CancelRequest = 2,
            ViewStatistic = 4
        }

        #endregion
    }
}
