/*
 * Renders a dialog for picking a participant to attach to a process, and attaches the chosen one
 * when the page is posted back with SAVE=Y. Every request reads its parameters, passes an access
 * check, then writes the page head, client script and two hidden forms that post to the
 * participant form page in the "WinParticipant" target. On a first visit it lists global-scope
 * participants inside FORM_SAVE, which reposts the current QUERY with SAVE=Y. On that post it
 * reads the participant, rejects a name the process already has, adds it, informs the canvas or
 * refreshes the process XPDL participants, and opens the participant's edit form.
 */
using System;
using System.Data;
using System.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Directories;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Security;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>Web pages related to the process participant management</summary>
    public partial class ProcessParticipantPages
    {
        public static void ShowSelect(PageController pageController)
        {
            // These values stay null when the participant lookup on the save path returns no row;
            // they are filled only from that row.
            string strName = null;
            string strDescription = null;
            string strType = null;
            string strIdPtype = null;
            string strGlobalScope = null;

            // Both managers are built and used only on the save path, so they stay null on a plain
            // listing request.
            ParticipantsManager cDesignParticipants = null;
            ProcessWorkflowsManager cDesignProcesses = null;

            // The token is written into every hidden form below, so each post from this dialog
            // carries it.
            string csrfToken = pageController.GetDalviVioCsrfToken();
            // -1 stands for an absent ID; on a first visit no participant is chosen yet.
            int intParticipantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
            string strSortedBy = pageController.GetHttpParameter("SORTBY", "NAME");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            int intIdFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            int intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int intVersion = pageController.GetInt32HttpParameter("VERSION", -1);
            // Only the exact value "Y", set by the hidden field of FORM_SAVE, switches to the save
            // path.
            bool blnSave = (pageController.GetHttpParameter("SAVE") == "Y");
            string strDesignView = pageController.GetHttpParameter("VIEW", string.Empty);

            // This flag decides whether a save is reported to the client canvas by script or
            // handled by a server-side XPDL refresh. It is echoed into each form so that it
            // survives the round trips.
            bool blnWindowOpenerCanvasFlash = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH");

            // Administrators pass directly. Anyone else must be a process folder manager and a
            // member of the managers of the folder that holds the ID_PROCESS given in the request.
            // A process that is not found gives the folder -1, which no one manages.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                if (!(pageController.CurrentUserIdentity.IsProcessFolderManager && pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(intIdProcess))))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }

            // This manager serves both paths: the requester count, the name check and the add on
            // save, and the participant list on display.
            ProcessParticipantsManager processParticipant = new ProcessParticipantsManager(pageController.DatabaseProviderName,
                                                                            pageController.DatabaseConnectionString);

            if (blnSave)
            {
                cDesignParticipants = new ParticipantsManager(pageController.DatabaseProviderName,
                                                              pageController.DatabaseConnectionString);
                cDesignProcesses = new ProcessWorkflowsManager(pageController.DatabaseProviderName,
                                                               pageController.DatabaseConnectionString);
            }

            // Filter and sort criteria start empty and are filled only on the listing path, just
            // before the list query.
            Selnotec.My.Data.FilterCriteriaCollection cFilterCriteria = new Selnotec.My.Data.FilterCriteriaCollection();
            Selnotec.My.Collections.KeyedList sortCriteria = new Selnotec.My.Collections.KeyedList();

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessParticipantPageTitleNew"), false, false, true, "HTML 5", false, true, true, "");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("var win_wfd = null; ");
            pageController.Write("if(window.parent != null) { win_wfd = window.parent.$WFD;} ");
            // When the page is hosted in the parent's participant dialog, that dialog's title is
            // set to the page title.
            pageController.Write("if(window.parent.$WFD_PARTICIPANT != null) { window.parent.$WFD_PARTICIPANT.dialog('option', 'title', \"" + pageController.GetLabel("ProcessParticipantPageTitleNew") + "\"); } ");
            pageController.Write("var strUserCanDoOperation;");
            // The flag starts as 'true'; add() and edit() set it to 'false' as they navigate away.
            // The onbeforeunload handler hands it to the canvas, so the canvas is told it may not
            // operate while the participant form is open.
            pageController.Write("strUserCanDoOperation = 'true';");
            pageController.Write("function verif() {");
            // verif() is FORM_SAVE's onsubmit handler and stops submission when no participant is
            // selected. Labels pass through FormatUnicodeStringToHexa before they are embedded in
            // the script string literals.
            pageController.Write("  if (!checkSelectFieldInformation(document.getElementById('FORM_SAVE').ID_PARTICIPANT, \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantSelected")) + "\",\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\")) {");
            pageController.Write("    return false;");
            pageController.Write("  }");
            pageController.Write("}");
            // add() sets GLOBAL_SCOPE to 'Y' or 'N', submits FORM_PARTICIPANT_ADD, then widens the
            // parent dialog to 640 by 605 for the participant form.
            pageController.Write("function add(bAsGlobal) {");
            pageController.Write("  document.getElementById('FORM_PARTICIPANT_ADD').GLOBAL_SCOPE.value=bAsGlobal;");
            pageController.Write("  document.getElementById('FORM_PARTICIPANT_ADD').submit();");
            pageController.Write("  strUserCanDoOperation = 'false';");
            pageController.Write("  var width = 640;");
            pageController.Write("  var height = 605;");
            pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog('option', 'width', width);");
            pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog('option', 'height', height);");
            pageController.Write("}");
            // edit() puts the given ID into FORM_PARTICIPANT_EDIT and submits it with the same
            // dialog resize. Script written on a successful save also calls it.
            pageController.Write("function edit(intParticipantId) {");
            pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').ID_PARTICIPANT.value=intParticipantId;");
            pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').submit();");
            pageController.Write("  strUserCanDoOperation = 'false';");
            pageController.Write("  var width = 640;");
            pageController.Write("  var height = 605;");
            pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog('option', 'width', width);");
            pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog('option', 'height', height);");
            pageController.Write("}");
            // The canvas is called only when the parent exposes $WFD and that object defines
            // wfCanvasFlashCursorVisible; otherwise the call does nothing.
            pageController.Write("function updateWfCanvasFlash (strUserCanDoOperation) {");
            pageController.Write("  if (win_wfd != null) {");
            pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
            pageController.Write("      win_wfd.userCanDoOperation(strUserCanDoOperation);");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("function init() {");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init()\" onbeforeunload=\"updateWfCanvasFlash(strUserCanDoOperation);\">");

            // Posts to the participant form page with the current folder, process, version, view
            // and opener context, so the new participant is created for this process.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PARTICIPANT_ADD\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"WinParticipant\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_FORM");
            pageController.RegisterHiddenField("ID_FOLDER", intIdFolder);
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            pageController.RegisterHiddenField("VERSION", intVersion);
            pageController.RegisterHiddenField("VIEW", strDesignView);
            // Left empty here and filled by add() with 'Y' or 'N' just before submission.
            pageController.RegisterHiddenField("GLOBAL_SCOPE", string.Empty);
            pageController.RegisterHiddenField("WINDOW_OPENER", (blnWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty));
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            pageController.Write("</form>");

            // Same target and context as the add form, but it carries a participant ID so that the
            // existing participant is opened.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PARTICIPANT_EDIT\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"WinParticipant\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_FORM");
            pageController.RegisterHiddenField("ID_FOLDER", intIdFolder);
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            pageController.RegisterHiddenField("VERSION", intVersion);
            pageController.RegisterHiddenField("VIEW", strDesignView);
            pageController.RegisterHiddenField("WINDOW_OPENER", (blnWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty));
            // Filled by edit() just before submission.
            pageController.RegisterHiddenField("ID_PARTICIPANT", string.Empty);
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            pageController.Write("</form>");

            // Save path: intParticipantId comes from the ID_PARTICIPANT select posted by
            // FORM_SAVE.
            if (blnSave)
            {
                // Only the first row of the first table is read; with no row, the strings stay
                // null.
                DataSet widtParticipant = cDesignParticipants.GetParticipant(intParticipantId);
                if (widtParticipant.Tables[0].Rows.Count > 0)
                {
                    //get the participant informations
                    strName = widtParticipant.Tables[0].Rows[0]["NAME"].ToString();
                    strDescription = widtParticipant.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    // The type is derived, not read: if the process has no REQUESTER yet it
                    // becomes REQUESTER, otherwise ACTOR. For example, the first participant
                    // attached to a process with zero requesters is REQUESTER and the next is
                    // ACTOR. The value is only sent to the canvas and is not passed to
                    // AddParticipantToProcess.
                    strType = (processParticipant.CountParticipantRoleFromProcess(-1, intIdProcess, "REQUESTER") == 0) ? "REQUESTER" : "ACTOR";
                    strIdPtype = widtParticipant.Tables[0].Rows[0]["ID_PARTICIPANT_TYPE"].ToString();
                    strGlobalScope = widtParticipant.Tables[0].Rows[0]["GLOBAL_SCOPE"].ToString();
                }
                // The values needed later are copied into strings, so the DataSet can be released
                // before the duplicate check and the add.
                widtParticipant.Dispose();
                // Names are unique within a process. A participant whose name the process already
                // has is not added, and the branch below shows an error instead.
                if (!processParticipant.ProcessParticipantNameExistsInProcess(strName, intIdProcess))
                {
                    // The add is recorded with the current user's identity.
                    processParticipant.AddParticipantToProcess(intParticipantId, intIdProcess, pageController.CurrentUserIdentity);

                    pageController.Write("<script type=\"text/javascript\">");
                    // With the canvas as opener, the hex-encoded values go to addNewParticipant,
                    // if the parent defines it, so the canvas can show the participant. Without
                    // the canvas, the server rebuilds the process's XPDL participant list in the
                    // user's language.
                    if (blnWindowOpenerCanvasFlash)
                    {
                        pageController.Write("if (win_wfd != null) {");
                        pageController.Write("  if (typeof(win_wfd.addNewParticipant) != 'undefined') {");
                        pageController.Write("    win_wfd.addNewParticipant('" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strName) + "', '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strDescription) + "', '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strType) + "', '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strIdPtype) + "', '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strGlobalScope) + "');");
                        pageController.Write("  }");
                        pageController.Write("}");
                    }
                    else
                    {
                        cDesignProcesses.RefreshXpdlParticipants(intIdProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);
                    }
                    // Runs in both cases: it submits FORM_PARTICIPANT_EDIT for the participant
                    // just added, so its form opens at once in the participant window.
                    pageController.Write("  edit(" + intParticipantId + ");");

                    pageController.Write("</script>");

                }
                else
                {
                    // Shown instead of any script, so nothing is added and no edit form opens.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                }
            }
            else
            {
                // Listing path: submission goes through verif() and returns to this page.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_SAVE\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return verif();\">", false);
                // QUERY is copied from the current request so that the post is dispatched back to
                // this same page, now with SAVE=Y.
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
                pageController.RegisterHiddenField("SAVE", "Y");
                pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
                pageController.RegisterHiddenField("ID_FOLDER", intIdFolder);
                pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
                pageController.RegisterHiddenField("VERSION", intVersion);
                pageController.RegisterHiddenField("VIEW", strDesignView);
                pageController.RegisterHiddenField("WINDOW_OPENER", (blnWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty));
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
                pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");

                // Only participants flagged GLOBAL_SCOPE = "Y" are listed, sorted by name in
                // ascending order.
                cFilterCriteria.Add(new Selnotec.My.Data.FilterCriteria("GLOBAL_SCOPE", "Y", Selnotec.My.Data.ComparisonOperators.Equal));
                sortCriteria.Add("NAME", "ASC");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" style=\"padding-top:0px; vertical-align: top\">", false);
                pageController.Write("<span class=\"MainValue\">" + pageController.GetLabel("ProcessParticipantSelectFormGlobalField") + "</span>", false);
                pageController.Write("</td>");

                pageController.Write("<td class=\"CellValue\">", false);
                // form.submit() does not fire onsubmit, so verif() is skipped on double-click; the
                // selectedIndex check here takes its place.
                pageController.Write("<select class=\"Select\" style=\"width:300px; height:120px \" size=\"6\" name=\"ID_PARTICIPANT\" ondblclick=\"javascript:if (ID_PARTICIPANT.selectedIndex > -1){document.getElementById('FORM_SAVE').submit();}\">", false);
                // Each option takes its value from ID_PARTICIPANT and its text from NAME in the
                // WFPARTICIPANT table of the result.
                pageController.BuildSelectOptions(processParticipant.GetProcessParticipants(intIdProcess, cFilterCriteria, sortCriteria).Tables["WFPARTICIPANT"], "ID_PARTICIPANT", "NAME", null);
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" style=\"padding-top:15px;vertical-align: top;\">", false);
                pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("ProcessParticipantSelectFormNewParticipant") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellValue\" style=\"padding-top:15px;\">", false);

                // ONLY ADMIN CAN ADD A PARTICIPANT AS GLOBAL
                if (pageController.CurrentUserIdentity.IsAdministrator)
                {
                    pageController.Write("<div style=\"margin-bottom:3px\"><a class=\"Link\" href=\"javascript:add('Y')\">" + pageController.GetLabel("ProcessParticipantFormNewParticipantGlobal") + "</a></div>", false);
                }
                // Any user who passed the access check can create a participant scoped to this
                // process.
                pageController.Write("<div><a class=\"Link\" href=\"javascript:add('N')\">" + pageController.GetLabel("ProcessParticipantFormNewParticipantProcess") + "</a></div>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");

                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</div>");

                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // Close shuts the parent's participant dialog when one exists and submits nothing.
                pageController.Write("<input type=\"button\" class=\"Button\" name=\"CLOSE\" value=\"" + pageController.GetLabel("ProcessParticipantSelectButtonClose") + "\" onclick=\"javascript:{ if(window.parent.$WFD_PARTICIPANT != null) {  window.parent.$WFD_PARTICIPANT.dialog('close'); } }\">", false);
                // This submit button fires verif() through the form's onsubmit, unlike the
                // double-click path.
                pageController.Write("<input type=\"submit\" class=\"Button\" name=\"ADD\" value=\"" + pageController.GetLabel("ProcessParticipantSelectButtonSave") + "\">", false);
                pageController.Write("</td>");

                pageController.Write("</tr>");
                pageController.Write("</form>");
                pageController.Write("</table>");
            }
            // Both the save path and the listing path end the document here.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
