/*
 * Renders and handles three administration pages for process definitions: a form that creates a
 * process category, an endpoint that returns a process as XPDL XML, and a form that deletes
 * process instances matching filters. Each method reads its request parameters through the
 * PageController and checks the current identity's rights before touching data. It then writes
 * either an error message or HTML or XML back through the same controller. Both forms post back to
 * the controller's script path with a hidden SAVE=Y field, so the first request shows the form and
 * the postback performs the action. Data access goes through ProcessDefinitionsManager,
 * ProcessXpdlManager and WorkflowsManager, built from the controller's database provider and
 * connection string or from its settings.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Globalization;

using Selnotec.Security;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Provides methods to generate process definitions management pages.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	/// <seealso cref="PageController" />
	public partial class ProcessDefinitionPages
	{
		/// <include file="DocumentationWorkflowUI.xml" path="Library/Method[@name='ProcessCategoryForm(PageController)']/*" />
		public static void ProcessCategoryForm(PageController pageController)
		{
			// QUERY is not used here except to be echoed back as a hidden field, so its value
			// survives the postback.
			string queryString = pageController.GetHttpParameter("QUERY");

			// NAME falls back to an empty string rather than null; an empty name skips the
			// duplicate check below and is stored as an empty string.
			string categoryName = pageController.GetHttpParameter("NAME", string.Empty);
			string description = pageController.GetHttpParameter("DESCRIPTION");

			// Only the exact value "Y" counts as a save request; an absent or different value just
			// renders the empty form.
			bool save = pageController.GetHttpParameter("SAVE") == "Y";

			// The administrator check runs before the save branch, so a postback from a
			// non-administrator never reaches the database.
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			if (save == true)
			{
				ProcessDefinitionsManager processDefinitionManager = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                // The lookup uses the same Helper.EncodeName call as the value stored below, so
                // encoded names are compared with encoded names.
                if (!string.IsNullOrEmpty(categoryName) && processDefinitionManager.CategoryExists(Helper.EncodeName(categoryName, true, null, pageController.AdministrationRestrictNamesToAnsi)))
                {
                    // The description label is built with a nested label passed as its argument,
                    // and the method returns without saving or rendering the form.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"),
                                                     pageController.GetLabel(
                                                         "ErrorDescriptionNameStillUsed",
                                                         pageController.GetLabel("ErrorNameValueStillUsed")));
                    return;
                }

				// GetEmptyCategory supplies a DataSet with the WFCATEGORY table layout. One new
				// row, with an identifier allocated by GetNewCategoryIdentifier, is added and
				// handed to UpdateCategory to persist.
				DataSet category = processDefinitionManager.GetEmptyCategory();
				DataRow row = category.Tables["WFCATEGORY"].NewRow();
				row["ID_CATEGORY"] = processDefinitionManager.GetNewCategoryIdentifier();
                row["NAME"] = string.IsNullOrEmpty(categoryName) ? string.Empty : Helper.EncodeName(categoryName, true, null, pageController.AdministrationRestrictNamesToAnsi);
				row["DESCRIPTION"] = description;
				category.Tables["WFCATEGORY"].Rows.Add(row);
				processDefinitionManager.UpdateCategory(category);
			}

			// The form is rendered after a successful save as well. Its inputs carry no value
			// attributes, so it always comes back empty.
			pageController.Write("<div class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");

			// The form posts to the controller's own script path, so every submit returns to this
			// method.
			pageController.Write("<form style=\"margin: 0px;\" method=\"POST\" id=\"FORM_CATEGORY_CREATE_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", queryString);
			// Because SAVE=Y is a hidden field, every submit of this form is treated as a save
			// request.
			pageController.RegisterHiddenField("SAVE", "Y");

			pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
			pageController.Write("<div class=\"DivContentBody\">");

			pageController.Write("<table class=\"ContentBodyNoBorder\"  cellpadding=\"0\" cellspacing=\"0\">");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessCategoryFormFieldName") + "</span></td>");
			// MAXLENGTH limits only what the browser lets the user type; the server-side code
			// above does not check length.
			pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\"><input class=\"InputText\" type=\"text\" name=\"NAME\" MAXLENGTH=\"30\"></td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessCategoryFormFieldDescription") + "</span></td>");
			pageController.Write("<td class=\"CellLabel\"><input class=\"InputText\" type=\"text\" name=\"DESCRIPTION\" MAXLENGTH=\"255\"></td>");
			pageController.Write("</tr>");

			pageController.Write("</table>");

			pageController.Write("</div>");
			pageController.Write("</div>");

			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">",false);
			// Both submit buttons post the same fields with SAVE=Y; they differ only in their name
			// and label.
			pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD_CREATE_CATEGORY\" value=\"" + pageController.GetLabel("ProcessCategoryFormFooterButtonSave") + "\"></input>",false);
			pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD_CREATE_CATEGORY_CLOSE\" value=\"" + pageController.GetLabel("ProcessCategoryFormFooterButtonSaveAndClose") + "\"></input>",false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</form>");
			pageController.Write("</div>");
		}

		/// <include file="DocumentationWorkflowUI.xml" path="Library/Method[@name='ExportXpdl(PageController)']/*" />
		public static void ExportXpdl(PageController pageController)
		{
			// ID_PROCESS falls back to -1 when the parameter is absent.
			int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			bool includeFiles = pageController.GetHttpParameter("INCLUDE_FILE") == "Y";
			bool downloadFile = pageController.GetHttpParameter("DOWNLOAD_FILE") == "Y";

			ProcessDefinitionsManager processDefinitionManager = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            string processName;
            int version;
            DateTime processModificationDate;

            // The lookup and the rights check share one try block. Rows[0] on an empty table
            // throws, so an unknown process id is reported as an unexpected error rather than a
            // security error.
            try
            {
                DataSet process = processDefinitionManager.GetProcess(new string[] { "NAME", "VERSION", "DATE_UPDATE", "ID_FOLDER" }, processId, pageController.CurrentUserIdentity.LanguageCode.ToUpper());
                DataRow row = process.Tables["WFPROCESS"].Rows[0];
                
                processName = DataAccess.GetStringFieldValue(row, "NAME");
                version = DataAccess.GetInt32FieldValue(row, "VERSION", 0);
                // A null DATE_UPDATE becomes DateTime.MinValue, and that value is still formatted
                // and passed to the export below.
                processModificationDate = DataAccess.GetDateTimeFieldValue(row, "DATE_UPDATE", System.DateTime.MinValue);
                int folderId = DataAccess.GetInt32FieldValue(row, "ID_FOLDER", -1);
                
                // The DataSet is disposed once the four values have been copied into locals.
                process.Dispose();
                
                // A non-administrator needs both the process folder manager role and membership in
                // the managers of the folder that owns this process; the folder comes from the
                // database, not from the request.
                if (!pageController.CurrentUserIdentity.IsAdministrator)
                {
                    if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(folderId))
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                return;
            }

			try
			{
				// The modification date is formatted with the "g" pattern under a fixed en-US
				// culture, so the text passed to the export does not depend on the server's
				// culture.
				string processXpdl = processXpdlManager.ExportProcessToXpdl(
						processId,
						pageController.CurrentUserIdentity.LanguageCode.ToUpper(),
						processModificationDate.ToString("g", new CultureInfo("en-US")),
						pageController.EngineXpdlSchemaUrl,
						false,
						includeFiles,
                        pageController.Settings);

				if (downloadFile)
				{
					// The download name is the process name, "v" and the version; for example
					// process "Order" at version 3 gives "Orderv3.xml".
					string secureFileName = processName + "v" + version.ToString();
					// A content-disposition of attachment asks the browser to save the file;
					// without DOWNLOAD_FILE=Y the XML is returned without that header.
					pageController.Response.AddHeader("content-disposition", "attachment; filename=\"" + secureFileName + ".xml\"");
				}

				pageController.Response.ContentType = "text/xml";
				pageController.Response.Write(processXpdl);
			}
			catch (Exception exception)
			{
				// The exception message is used as both title and description of the error.
				pageController.WriteErrorMessage(exception.Message, exception.Message, exception);
			}
		}

		/// <include file="DocumentationWorkflowUI.xml" path="Library/Method[@name='DeleteProcessTestForm(PageController)']/*" />
		public static void DeleteProcessTestForm(PageController pageController)
		{
			string queryString = pageController.GetHttpParameter("QUERY");
			int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			// ID_FOLDER is only echoed back in a hidden field; the rights check uses the folder
			// read from the process record.
			int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);

			bool save = pageController.GetHttpParameter("SAVE") == "Y";

			ProcessDefinitionsManager processDefinitionManager = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// For non-administrators the process's folder is read from the database. If no row is
			// found, processFolderId stays -1 and access is refused.
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				int processFolderId = -1;
				DataSet process = processDefinitionManager.GetProcess(new string[] { "ID_FOLDER" }, processId, pageController.CurrentUserIdentity.LanguageCode.ToUpper());
				if (process.Tables["WFPROCESS"].Rows.Count > 0)
				{
					processFolderId = DataAccess.GetInt32FieldValue(process.Tables["WFPROCESS"].Rows[0], "ID_FOLDER", -1);
				}
				process.Dispose();

				if (!pageController.CurrentUserIdentity.IsProcessFolderManager || processFolderId == -1 || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processFolderId))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}
			}

			// The save branch deletes and writes no HTML; only the non-save branch renders the
			// filter form.
			if (save == true)
			{
				WorkflowsManager workflowsManager = new WorkflowsManager(pageController.Settings, null);

				// Absent dates fall back to DateTime.MinValue converted to UTC, and that same
				// value is used for comparison below.
				DateTime filterDateBegin = pageController.GetUtcHttpParameter("FILTER_DATE_BEGIN", DateTime.MinValue.ToUniversalTime());
				DateTime filterDateEnd = pageController.GetUtcHttpParameter("FILTER_DATE_END", DateTime.MinValue.ToUniversalTime());
				// A real end date is moved forward one day, so instances started during the chosen
				// end day fall inside the range. The MinValue default is left unchanged.
				if (filterDateEnd != DateTime.MinValue.ToUniversalTime())
				{
					filterDateEnd = filterDateEnd.AddDays(1);
				}

				string filterStatus = pageController.GetHttpParameter("FILTER_STATUS", string.Empty);
				// Non-administrators are forced to TEST unless the engine allows managers to
				// delete real instances, whatever FILTER_STATUS was posted. This matches the
				// options the form offers them.
				if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.EngineAllowManagerToDeleteRealProcessInstances)
				{
					filterStatus = "TEST";
				}

				// VERSION, FILTER_ID and FILTER_STATE are passed as raw request strings, empty
				// when absent.
				DataSet datasetProcess = processDefinitionManager.GetProcessInstanceToDelete(
					processId,
					pageController.GetHttpParameter("VERSION", string.Empty),
					pageController.GetHttpParameter("FILTER_ID", string.Empty),
					filterStatus,
					pageController.GetHttpParameter("FILTER_STATE", string.Empty),
					filterDateBegin,
					filterDateEnd);

				foreach (DataRow row in datasetProcess.Tables["WFPROCESS_INST"].Rows)
				{
					int processInstanceId = DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST");
					// A null parent column reads as -1, so rows without a parent count as
					// top-level.
					int parentProcessInstanceId = DataAccess.GetInt32FieldValue(row, "ID_PARENTPROCESS_INST", -1);

					//Delete only top-level process instances (i.e. whose parent is -1)
					if (parentProcessInstanceId == -1)
					{
						// Each deletion goes through WorkflowsManager with the current identity;
						// child instances are never deleted directly by this loop.
						workflowsManager.DeleteRequest(processInstanceId, pageController.CurrentUserIdentity);
					}
				}
			}
			else
			{
				// Without SAVE=Y the method renders the filter form whose postback drives the
				// deletion above.
				pageController.Write("<div class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");

				pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
				pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE_DELETE_TEST\" name=\"FORM_SAVE_DELETE_TEST\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", queryString);
				// Process and folder ids travel back as hidden fields so the postback addresses
				// the same process.
				pageController.RegisterHiddenField("ID_PROCESS", processId);
				pageController.RegisterHiddenField("ID_FOLDER", folderId);
				pageController.RegisterHiddenField("SAVE", "Y");

				pageController.Write("<div class=\"DivContentBody\">");

				pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"100%\">");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanelStatusTitle") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" colspan=\"2\">");
				pageController.Write("<select name=\"FILTER_STATUS\" class=\"Select\" style=\"width:273px\">");

				// The empty "all" option and the REAL option appear only under the same condition
				// that, on save, allows a status other than TEST.
				if (pageController.CurrentUserIdentity.IsAdministrator || pageController.EngineAllowManagerToDeleteRealProcessInstances)
				{
					pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessTestMainPanelStatusFieldAll") + "</o>");
				}

				pageController.Write("<option value=\"TEST\">" + pageController.GetLabel("ProcessTestMainPanelStatusFieldTest") + "</o>");

				if (pageController.CurrentUserIdentity.IsAdministrator || pageController.EngineAllowManagerToDeleteRealProcessInstances)
				{
					pageController.Write("<option value=\"REAL\">" + pageController.GetLabel("ProcessTestMainPanelStatusFieldReal") + "</o>");
				}

				pageController.Write("</select>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanerStateTitle") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" colspan=\"2\">");
				pageController.Write("<select name=\"FILTER_STATE\" class=\"Select\" style=\"width:273px\">");
				// An empty state value is sent as an empty FILTER_STATE.
				pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessTestMainPanelStateFieldAll") + "</o>");
				pageController.Write("<option value=\"open\">" + pageController.GetLabel("ProcessTestMainPanelStateFieldOpen") + "</option>");
				pageController.Write("<option value=\"closed\">" + pageController.GetLabel("ProcessTestMainPanelStateFieldClosed") + "</option>");
				pageController.Write("<option value=\"closed.completed\">" + pageController.GetLabel("ProcessTestMainPanelStateFieldClosedComplete") + "</option>");
				pageController.Write("<option value=\"closed.aborted\">" + pageController.GetLabel("ProcessTestMainPanelStateFieldClosedCancelled") + "</option>");
				pageController.Write("</select>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
				
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanelLauchingTitle") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" colspan=\"2\" valign=\"center\">");
				pageController.Write("<input class=\"InputText inputDate\" type=\"text\" maxlength=\"13\" style=\"width:80px;\" name=\"FILTER_DATE_BEGIN\" value=\"", true);
				// The posted date is written back HTML-attribute-encoded, so quotes in it cannot
				// end the value attribute.
				pageController.Write(System.Web.HttpUtility.HtmlAttributeEncode(pageController.GetHttpParameter("FILTER_DATE_BEGIN") ?? string.Empty), true);
				pageController.Write("\" onChange=\"$(this).valid();\">");
				pageController.Write("&nbsp;&nbsp;<span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanelLauchingFieldTo") + "</span>&nbsp;");
				pageController.Write("<input class=\"InputText inputDate\" type=\"text\" maxlength=\"13\" style=\"width:80px;\" name=\"FILTER_DATE_END\" value=\"", true);
				pageController.Write(System.Web.HttpUtility.HtmlAttributeEncode(pageController.GetHttpParameter("FILTER_DATE_END") ?? string.Empty), true);
				pageController.Write("\" onChange=\"$(this).valid();\">");
				pageController.Write("</td>");
				pageController.Write("</tr>");
				
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanelRequestNoTitle") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" colspan=\"2\"><input type=\"text\" class=\"InputText\" name=\"FILTER_ID\" style=\"width:273px\" MAXLENGTH=\"255\"></td>");
				pageController.Write("</tr>");
				
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\" valign=\"top\"><span class=\"Label\">" + pageController.GetLabel("ProcessTestMainPanelVersionTitle") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" colspan=\"2\">");
				// CURRENT is preselected, so VERSION is posted as CURRENT unless ALL is chosen.
				pageController.Write("<label class=\"Label\"><input class=\"RadioButton\" type=\"radio\" name=\"VERSION\" value=\"CURRENT\" checked>");
				pageController.Write(pageController.GetLabel("ProcessTestMainPanelVersionFieldCurrent") + "</label><br>");
				pageController.Write("<label class=\"Label\"><input class=\"RadioButton\" type=\"radio\" name=\"VERSION\" value=\"ALL\">");
				pageController.Write(pageController.GetLabel("ProcessTestMainPanelVersionFieldAll") + "</label>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
				
				pageController.Write("</table>");

				pageController.Write("</div>");
				pageController.Write("</div>");

				pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
				// This is a plain button, not a submit button, so clicking it runs the client-side
				// deleteProcessTestConfirm handler instead of posting the form directly.
				pageController.Write("<input class=\"Button\" type=\"button\" name=\"REMOVE\" value=\"" + pageController.GetLabel("ProcessTestFooterButtonDelete") + "\" onclick=\"javascript:wfgProcessDefinition.deleteProcessTestConfirm();\"></input>",false);
				pageController.Write("</td></tr>");
				pageController.Write("</table>");

				pageController.Write("</form>");
				pageController.Write("</div>");
			}
		}
	}
}
