/*
 * Runs an engine smoke test inside a portal page, writing HTML headings through the PageController
 * as it goes. Test calls the five section methods one after another. Each section writes its
 * heading and then builds an engine manager from state the controller holds: the database provider
 * name and connection string, or the WorkflowProperties.
 */
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public class EngineTests
    {
        #region Public Methods

        /// <summary>
        /// Sections run in a fixed order, and their headings appear on the page in that order.
        /// CleanUpManager runs third, before ActivityOverdueManager and WorkflowsManager, which
        /// differs from the order the methods are declared in.
        /// </summary>
        public static void Test(PageController pageController)
        {
            pageController.Write("<h1><b>Engine tests</b></h1>");
            TestWorkflowDataSetsManager(pageController);
            TestWorkflowDefinitionsManager(pageController);
            TestCleanUpManager(pageController);
            TestActivityOverdueManager(pageController);
            TestWorkflowsManager(pageController);
        }

        public static void TestWorkflowDataSetsManager(PageController pageController)
        {
            pageController.Write("<p><b>WorkflowDataSetsManager tests</b></p>");
            // The provider name and connection string come from the page controller. The
            // definitions, overdue and clean-up managers are built from the same pair.
            WorkflowDataSetsManager workflowDataSetsManager = new WorkflowDataSetsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        }

        public static void TestWorkflowDefinitionsManager(PageController pageController)
        {
            pageController.Write("<p><b>WorkflowDefinitionsManager tests</b></p>");
            WorkflowDefinitionsManager workflowDefinitionsManager = new WorkflowDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        }

        public static void TestActivityOverdueManager(PageController pageController)
        {
            pageController.Write("<p><b>ActivityOverdueManager tests</b></p>");
            ActivityOverdueManager activityOverdueManager = new ActivityOverdueManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        }

        public static void TestWorkflowsManager(PageController pageController)
        {
            pageController.Write("<p><b>WorkflowsManager tests</b></p>");
            // This manager is built from the controller's WorkflowProperties, not from the
            // connection details.
            WorkflowsManager workflowsManager = new WorkflowsManager(pageController.WorkflowProperties);
            // The identity takes the same provider and connection pair as the database-backed
            // managers.
            WorkflowUserIdentity workflowUserIdentity = new WorkflowUserIdentity(2, pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            Helper.GetMacrosLabelCollection(pageController);
        }

        public static void TestCleanUpManager(PageController pageController)
        {
            pageController.Write("<p><b>CleanUpManager tests</b></p>");
            // Alongside CleanUpManager, this builds the same WorkflowsManager and
            // WorkflowUserIdentity as TestWorkflowsManager, without the
            // Helper.GetMacrosLabelCollection call.
            CleanUpManager cleanUpManager = new CleanUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            WorkflowsManager workflowsManager = new WorkflowsManager(pageController.WorkflowProperties);
            WorkflowUserIdentity workflowUserIdentity = new WorkflowUserIdentity(2, pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        }
        #endregion Public Methods
    }
}
