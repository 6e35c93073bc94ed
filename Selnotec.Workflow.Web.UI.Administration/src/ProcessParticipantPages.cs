using System.Web;
using System.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    // Define a class that handles the processes participants pages.
    public partial class ProcessParticipantPages
    {
        // Private variables.
        private static string processStatusId = null;
    }
}
