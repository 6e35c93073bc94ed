/*
 * Renders two administration dialogs for a process definition and applies their saves: one assigns
 * categories to the process, the other moves it into another folder. Each handler reads its inputs
 * from HTTP parameters, checks the caller's rights, performs the save when the posted flag asks
 * for it, and then writes the dialog's HTML form through the page controller. Each form registers
 * the handler's parameters as hidden fields, so a post returns them together with the save flag.
 * The category handler relies on GetProcessFolderId to find which folder a non-administrator must
 * manage.
 */
using System;
using System.Data;

using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDefinitionPages
    {
        /// <summary>
        /// Handles the category dialog: when SAVE_REQUEST is Y it replaces the process's stored
        /// category links with the posted ITEM list, then renders a two-list picker with all
        /// fetched categories on the left and the process's current categories on the right.
        /// </summary>
        public static void ProcessCategorySelect(PageController pageController)
        {
            //Get parameters
            string query = pageController.GetHttpParameter("QUERY");
            // -1 is the default when ID_PROCESS or ID_FOLDER is absent; the folder id matters only
            // when GetProcessFolderId cannot load the process row.
            int processDefinitionId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            // An empty NAME is replaced by a single space before it is echoed back as a hidden
            // field; a non-empty NAME is read twice.
            string processDefinitionName = (pageController.GetHttpParameter("NAME") == String.Empty) ? " " : pageController.GetHttpParameter("NAME");

            bool save = (pageController.GetHttpParameter("SAVE_REQUEST") == "Y") ? true : false;

            ProcessDefinitionsManager manager = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            //Verifying permission to apply changes (Admin or Process folder manager)
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Non-administrators are checked against the folder the stored process belongs to
                // rather than the posted ID_FOLDER, unless the process cannot be loaded, in which
                // case the posted folder is used.
                int processFolderId = GetProcessFolderId(manager, processDefinitionId, folderId);
                // Both conditions must hold: the user needs the process folder manager role in
                // general and must also be a manager of this specific folder.
                if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processFolderId))
                {
                    // Accès non autorisé
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    // Returning here skips both the save and the form, so an unauthorized request
                    // changes nothing and only sees the error.
                    return;
                }
            }

            //Process the save request is there is
            if (save)
            {
                // Get all process item presently stored in databse
                DataSet ds = manager.GetProcessCategories(processDefinitionId);

                // Delete those items first
                foreach (DataRow r in ds.Tables["WFPROCESS_CATEGORY"].Rows)
                {
                    // Rows are only marked deleted here; the removal reaches the database when
                    // UpdateCategory receives the same DataSet together with the rows added below,
                    // so a save replaces the whole set of links.
                    r.Delete();
                }

                // The right-hand list is named ITEM, so the selection arrives as a comma-separated
                // list. For example ITEM=3,7,x adds rows for 3 and 7 and skips x; an empty ITEM
                // splits into one empty string, adds nothing, and so clears every category of the
                // process.
                foreach (string itemId in pageController.GetHttpParameter("ITEM", String.Empty).Split(Convert.ToChar(",")))
                {
                    if (ConvertHelper.IsInt32(itemId))
                    {
                        DataRow processNewEntityRelationRow = ds.Tables["WFPROCESS_CATEGORY"].NewRow();
                        processNewEntityRelationRow["ID_PROCESS"] = processDefinitionId;
                        processNewEntityRelationRow["ID_CATEGORY"] = itemId;
                        ds.Tables["WFPROCESS_CATEGORY"].Rows.Add(processNewEntityRelationRow);
                    }
                }

                manager.UpdateCategory(ds);
            }


            pageController.Write("<div class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\" >", false);

            // These hidden fields carry the dialog's context back on post; because SAVE_REQUEST is
            // written as Y, any post of this form is handled as a save.
            pageController.RegisterHiddenField("QUERY", query);
            pageController.RegisterHiddenField("SAVE_REQUEST", "Y");
            pageController.RegisterHiddenField("ID_PROCESS", processDefinitionId);
            pageController.RegisterHiddenField("ID_FOLDER", folderId);
            pageController.RegisterHiddenField("NAME", processDefinitionName);

            // Page content.
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\" >");
            pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");

            // Column titles
            pageController.Write("<tr class=\"Row Title\">");
            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
            pageController.Write("<span class=\"Label\">", false);
            pageController.Write(pageController.GetLabel("ProcessCategoriesSelectMainPanelBodyFormAvailable"), false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
            pageController.Write("<span class=\"Label\">", false);
            pageController.Write(pageController.GetLabel("ProcessCategoriesSelectMainPanelBodyFormSelected"), false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Real content
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom WithTwoSelectBox DynamicHeight\">", false);
            // LIST_ITEM holds the available categories; its name differs from ITEM, so only the
            // right-hand list feeds the save.
            pageController.Write("<select class=\"Select DynamicHeight\" multiple=\"multiple\" style=\"width:245px;\" size=\"12\" name=\"LIST_ITEM\"  ondblclick=\"addItem();\">", false);

            // The available list is not compared with the selected list here, so a category
            // already assigned can appear on both sides.
            pageController.BuildSelectOptions(
                manager.GetCategories(null).Tables["WFCATEGORY"],
                "ID_CATEGORY",
                "NAME",
                null
                );

            pageController.Write("</select>", false);
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellButtonTransfer CellLabelPaddingBottom\">", false);
            pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
            pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addItem();\" value=\"&gt;&gt;\" />&nbsp;", false);
            pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"LEFT\" onclick=\"removeItem();\" value=\"&lt;&lt;\" />", false);
            pageController.Write("</div>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom WithTwoSelectBox DynamicHeight\">", false);
            pageController.Write("<select class=\"Select DynamicHeight\" multiple=\"multiple\" style=\"width:245px;\" size=\"12\" name=\"ITEM\" ondblclick=\"removeItem();\">", false);

            // The selected list is read after any save above, so it shows the links just stored.
            pageController.BuildSelectOptions(
                manager.GetProcessCategories(processDefinitionId).Tables["WFPROCESS_CATEGORY"],
                "ID_CATEGORY",
                "NAME",
                null
                );

            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Only administrators can create a category
            if (pageController.CurrentUserIdentity.IsAdministrator)
            {
                // The create link is rendered only for administrators; folder managers can assign
                // existing categories but get no link.
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" >");
                pageController.Write("<a class=\"Link\" id=\"ProcessCategoryCreate\" href=\"#\">" + pageController.GetLabel("ProcessCategorySelectMainPanelAdd") + "</a>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // Both footer buttons are plain type=button inputs, so neither submits the form on its
            // own.
            pageController.Write("<input class=\"Button\" type=\"button\" name=\"ADD\" value=\"" + pageController.GetLabel("ApplicationFormFooterSaveButton") + "\"></input>", false);
            pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("ProcessCategorySelectFooterButtonSave") + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</div>");
        }

        /// <summary>
        /// Returns the stored folder of a process. If no WFPROCESS row is loaded it returns
        /// defaultFolderId; if the row exists but ID_FOLDER is null it returns -1. For example,
        /// process 12 stored in folder 4 yields 4 whatever folder was posted, while an unknown
        /// process with posted folder 9 yields 9.
        /// </summary>
        private static int GetProcessFolderId(ProcessDefinitionsManager manager, int processDefinitionId, int defaultFolderId)
        {
            DataTable processTable = manager.GetProcess(processDefinitionId, null, null, null).Tables["WFPROCESS"];
            if (processTable == null || processTable.Rows.Count == 0)
            {
                return defaultFolderId;
            }
            object value = processTable.Rows[0]["ID_FOLDER"];
            return (value == null || value == DBNull.Value) ? -1 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Handles the move dialog for administrators only: a post with SAVE=Y and a chosen folder
        /// moves the process there and writes a refresh script; otherwise it renders a
        /// single-choice folder list.
        /// </summary>
        public static void ProcessFolderSelect(PageController pageController)
        {
            // Get parameters.
            string query = pageController.GetHttpParameter("QUERY");
            int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            int processDefinitionId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

            string processDefinitionName = pageController.GetHttpParameter("NAME");

            // Unlike the category dialog, this handler reads its save flag from SAVE.
            bool save = (pageController.GetHttpParameter("SAVE") == "Y") ? true : false;

            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Accès non autorisé
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            ProcessDefinitionsManager manager = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            filters.Add(new FilterCriteria("ID_FOLDER", folderId, ComparisonOperators.Combined));

            // A folder id of -1 means no folder was chosen, since the select named ID_FOLDER posts
            // nothing without a selection; the dialog is then rendered again instead of saving.
            if (save && folderId != -1)
            {
                //Veifiy if an process exist with the same name in the folder choosed

                if (manager.ProcessExistInFolder(folderId, processDefinitionId))
                {
                    //Write an error msg (The same name of process exist in this folder)!
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("FolderSelectErrorTitleMove"),
                        pageController.GetLabel("FolderSelectErrorDescriptionMove"));
                    return;
                }


                //Selectionner
                DataSet processSet = manager.GetProcess(processDefinitionId, null, null, null);
                // Requires the process to exist: the first WFPROCESS row receives the new folder
                // and UpdateProcess writes it back.
                processSet.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"] = folderId;
                manager.UpdateProcess(processSet);

                pageController.Write("<script type=\"text/javascript\">");
                // The script stores the target folder in ID_FOLDER of the FORM_REFRESH form before
                // calling refreshPage, so the refresh runs with the new folder id.
                pageController.Write("document.getElementById('FORM_REFRESH').ID_FOLDER.value=" + folderId.ToString() + ";");
                pageController.Write("wfgProcessDefinition.refreshPage();");
                pageController.Write("</script>");
                // Returning here means no dialog markup is written after a successful move.
                return;
            }

            // Modal.
            pageController.Write("<div class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_MOVE_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);

            // Page content.
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\" >");
            pageController.Write("<table  style=\"height:100%;\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.RegisterHiddenField("QUERY", query);
            pageController.RegisterHiddenField("SAVE", "Y");
            // ID_FOLDER is not registered as a hidden field; the folder select below posts it, so
            // the chosen folder becomes folderId on the next request.
            pageController.RegisterHiddenField("ID_PROCESS", processDefinitionId);
            pageController.RegisterHiddenField("NAME", processDefinitionName);

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel WithSelectBox DynamicHeight\">", false);
            pageController.Write("<select class=\"Select DynamicHeight\" size=\"6\" name=\"ID_FOLDER\">", false);
            pageController.BuildSelectOptions(
                manager.GetProcessFolders(null, filters).Tables["WFFOLDER"],
                "ID_FOLDER",
                "NAME",
                null
                );
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");

            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // This button is a submit input, so clicking it posts SAVE=Y together with the
            // selected folder.
            pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("FolderSelectFooterButtonSelect") + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</div>");
        }

    }
}
