/*
 * Reads the process ID from the HTTP request and passes it to UpdateProcessDate along with the
 * current user's identity, framing the response in an HTML element.
 */
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessWorkflowPages
  {
    public static void WfCanvas_UpdateProcess(PageController pageController)
    {
      // The fallback -1 goes to UpdateProcessDate unchecked.
      int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
      ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(
        pageController.DatabaseProviderName,
        pageController.DatabaseConnectionString);
      pageController.Write("<HTML>");
      // The response holds no content, only the HTML tags.
      processWorkflowsManager.UpdateProcessDate(processId, pageController.CurrentUserIdentity);
      pageController.Write("</HTML>");
    }
  }
}
