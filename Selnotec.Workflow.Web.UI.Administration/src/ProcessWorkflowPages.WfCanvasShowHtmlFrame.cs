/*
 * Writes a frameset whose first row, at 100% height, loads the graphical workflow view for the
 * requested process. The two 0% rows hold an empty frame named MAIN and a frame that requests the
 * XPDL_SET_INTO_DB query. Both queries take the same ID_PROCESS value, which is -1 when the
 * parameter is absent.
 */
using System;
using Selnotec.My;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web;
using System.Web;
using System.Data.SqlClient;
using System.Web.Services;


namespace Selnotec.Workflow.Web.UI.Administration
{
    #region Process Workflow Content

    public partial class ProcessWorkflowPages
    {
        public static void WfCanvas_ShowHtml5Frame(PageController pageController)
        {
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string formDesigner = (pageController.GetHttpParameter("FORM_DESIGNER", "N"));
            Random rnd = new Random();
            // Gives a value from 1000 to 9999 that is sent as D, so the graphical frame's URL
            // varies between loads.
            long randomNumber = rnd.Next(1000, 10000);
            pageController.Write("<FRAMESET ROWS=\"100%,0%,0%\" FRAMEBORDER=\"NO\" BORDER=\"0\" FRAMESPACING=\"0\">");
            // FORM_DESIGNER is URL-encoded because it comes straight from the request, while
            // idProcess is an integer and needs no encoding.
            pageController.Write("    <FRAME NORESIZE SRC=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_GRAPHICAL&ID_PROCESS=" + idProcess.ToString() + "&FORM_DESIGNER=" + HttpUtility.UrlEncode(formDesigner) + "&D=" + randomNumber.ToString() + "\" SCROLLING=\"NO\" MARGINHEIGHT=\"0\" MARGINWIDTH=\"0\" NAME=\"WFCANVASFLASH\">");
            pageController.Write("\t  <FRAME NAME=\"MAIN\" >");
            // This row has 0% height, so the request runs as soon as the frameset loads, with the
            // frame out of view.
            pageController.Write("\t  <FRAME NORESIZE SRC=\"" + pageController.ScriptPath + "?QUERY=XPDL_SET_INTO_DB&ID_PROCESS=" + idProcess.ToString() + "\" SCROLLING=\"NO\"  NAME=\"SAVE_LAYOUT\">");
            
            pageController.Write("</FRAMESET>");
        }

    }


    #endregion
}
