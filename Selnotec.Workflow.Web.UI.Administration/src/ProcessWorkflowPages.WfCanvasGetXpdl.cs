using System;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;
using Selnotec;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.Security;
using Selnotec.Web.Services;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Web.UI.Administration {
    public partial class ProcessWorkflowPages {
        /// <summary>
        /// Prepare to send the XPDL of the process workflow and its activities/transitions content for the GraphvizPanel.
        /// </summary>
        /// <param name="pageController">The pageController calling this method (need to implement HttpContext).</param>
        public static void WfCanvas_GetXpdlFromDB(PageController pageController) {
            bool isUpdated = false;

            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

            if(!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId)) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            //fetch the XPDL from the database
            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflow = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            string xpdlString = processWorkflow.GetXpdl(processId);
            if(string.IsNullOrEmpty(xpdlString)) {
                return;
            }
            XmlDocument xpdlDoc = new XmlDocument();
            xpdlDoc.LoadXml(xpdlString);

            //create a namespace manager
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xpdlDoc.NameTable);
            nsmgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            //remove the File extended attribute if any (from old WF imports)
            XmlNodeList xmlNodeList = xpdlDoc.SelectNodes("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:DataFields/xp:DataField/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']", nsmgr);
            foreach(XmlNode node in xmlNodeList.Cast<XmlNode>().ToList()) {
                XmlNode parentNode = node.ParentNode;
                parentNode.RemoveChild(node);
                if((parentNode.ChildNodes.Count == 0) && (parentNode.Attributes.Count == 0)) {
                    parentNode.ParentNode.RemoveChild(parentNode);
                    isUpdated = true;
                }
            }

            //if the process was updated, save it
            if(isUpdated) {
                processXpdlManager.UpdateXpdlForConformance(xpdlDoc);
                processWorkflow.SetXpdl(processId, xpdlDoc.OuterXml);
            }

            //remove ' from the label because it will cause a Javascript error
            string xml = xpdlDoc.OuterXml;
            xml = xml.Replace('\'', ' ');

            pageController.Write(xml);
        }

        /// <summary>
        /// Returns the XPDL of the process workflow and its activities/transitions content for the GraphvizPanel.
        /// </summary>
        /// <param name="pageController">The pageController calling this method (need to implement HttpContext).</param>
        public static void WfCanvas_LoadXpdl(PageController pageController) {
            DateTime processDateUpdate = DateTime.MinValue;

            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

            if(!pageController.CurrentUserIdentity.IsAdministrator) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            //fetch the XPDL from the database
            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflow = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            try {
                //get the DATE_UPDATE of the selected process
                DataSet dsProcess = processWorkflow.GetProcess(processId, new string[] { "DATE_UPDATE" }, false);
                if(dsProcess.Tables["WFPROCESS"].Rows.Count > 0) {
                    processDateUpdate = DataAccess.GetDateTimeFieldValue(dsProcess.Tables["WFPROCESS"].Rows[0], "DATE_UPDATE", DateTime.MinValue);
                }

                dsProcess.Dispose();
            } catch(Exception ex) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }

            string xml = processXpdlManager.ExportProcessToXpdl(processId, pageController.CurrentUserIdentity.LanguageCode, processDateUpdate.ToString("g", new System.Globalization.CultureInfo("en-US")), pageController.EngineXpdlSchemaUrl, false, false, pageController.Settings);

            pageController.Write(xml);
        }
    }
}
