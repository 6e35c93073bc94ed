/*
 * Builds an HTML frameset for one process's workflow canvas, using the process ID read from the
 * request. A visible frame loads the workflow flash query for that process. Two zero-height frames
 * load an empty page and the XPDL save query for the same ID.
 */
using Selnotec;
using Selnotec.Workflow;
using Selnotec.Workflow.Web.UI;
using Selnotec.Web.UI;
using Selnotec.Web.Services;

using System;
using System.Web;
using System.Web.SessionState;
using System.Net.Mail;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowFlashPages 
    { 
        public static void WfCanvas_ShowFlashFrame(PageController pageController)
        {
			int nIDProcess = 0;
			// A missing ID_PROCESS yields -1, which still goes into both query URLs unchanged.
			nIDProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);    
			// Next(1000, 10000) gives 1000 to 9999, sent as D so the canvas URL varies per call,
			// e.g. D=4821.
			long nRndFrFl = (new Random()).Next(1000, 10000);
       	 	// Rows 100%,0%,0% give all the height to the first frame, hiding MAIN and SAVE_LAYOUT.
       	 	pageController.Write("<FRAMESET ROWS=\"100%,0%,0%\" FRAMEBORDER=\"NO\" BORDER=\"0\" FRAMESPACING=\"0\">");
			pageController.Write("    <FRAME NORESIZE SRC=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FLASH&ID_PROCESS=" + nIDProcess.ToString() + "&D=" + nRndFrFl.ToString() + "\" SCROLLING=\"NO\" MARGINHEIGHT=\"0\" MARGINWIDTH=\"0\" NAME=\"WFCANVASFLASH\">");
			pageController.Write("	  <FRAME NORESIZE SRC=\"" + pageController.ApplicationFlashPath + "empty.htm\" SCROLLING=\"NO\"  NAME=\"MAIN\" >");
			pageController.Write("	  <FRAME NORESIZE SRC=\"" + pageController.ScriptPath + "?QUERY=XPDL_SET_INTO_DB&ID_PROCESS=" + nIDProcess.ToString() + "\" SCROLLING=\"NO\"  NAME=\"SAVE_LAYOUT\">");
			pageController.Write("</FRAMESET>");        
        }
    }
}
