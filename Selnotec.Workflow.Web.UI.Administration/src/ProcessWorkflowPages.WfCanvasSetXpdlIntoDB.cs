/*
 * Stores a process definition sent as the raw request body for the process given by ID_PROCESS.
 * The body is read as UTF-8 text and must parse as XML; the text is then passed unchanged to
 * ProcessWorkflowsManager.SetXpdl. A request with no form fields returns before the body is read,
 * and text that fails to parse throws an exception before anything is stored.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Selnotec.Workflow;
using Selnotec.Web.UI;

using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Security;

using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowPages
    {
        public static void WfCanvas_SetXpdlIntoDB(PageController pageController)
        {
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS");
            
            if (pageController.Request.Form.Count == 0)
            {
                return;
            }
            
            string xpdl = UTF8Encoding.UTF8.GetString(pageController.Request.BinaryRead(pageController.Request.TotalBytes));
            
           
            var parser = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the body is
            // parsed.
            parser.XmlResolver = null;
            try
            {
                parser.LoadXml(xpdl);
            }
            catch (Exception ex)
            {
                throw new Exception($"XPDL_SET_INTO_DB: The XPDL of the DalviVio process ID {idProcess} is invalid! The XPDL was not saved to the database.\n    Source: {ex.Source}\n    Message: {ex.Message}", ex.InnerException);
            }

            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            if (!string.IsNullOrEmpty(xpdl))
            {
                processWorkflowsManager.SetXpdl(idProcess, xpdl);
            }
        }
    }
}
