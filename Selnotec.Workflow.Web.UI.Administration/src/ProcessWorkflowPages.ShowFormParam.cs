/*
 * Renders and handles the parameter editor shown inside the workflow designer's activity dialog. A
 * single request first applies any pending change (deleting a parameter or mapping one to process
 * data), then writes the page. The page has client-side script, three hidden-field forms and up to
 * three parameter tables. Those tables are required parameters, additional parameters for
 * non-subflow activities, and invalid sub-process parameters for subflow activities. Whether the
 * process is read-only decides which links, selects and delete icons are emitted. Every postback
 * from the page returns here through the forms' QUERY fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using System.Web;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;

using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessWorkflowPages
	{
		#region Form Parameters

		/// <summary>
		/// Runs in this order: read request flags, check access, resolve the activity kind and
		/// application, apply a delete or add/update, and only then render. The tables therefore
		/// already show the change made by this same request. Any data access failure writes an
		/// error message and returns, leaving the page partly written.
		/// </summary>
		public static void ShowFormParam(PageController pageController)
		{
			int idProcess;
			int idApplication = 0;
			int idReldata = 0;
			string param;
			string direction = null;
			string paramValue;
			// Holds the parameter name for both operations. On a delete it comes from PARAM_DEL,
			// and on an add it comes from PARAM. It ends up in the PARAM filter built before the
			// write.
			string paramDelete = null;
			string html;
			bool isSubProcessActivity = false;
			int idProcessSubProcess;
			bool addNewRequestParam = false;
			bool deleteRequest;
			ProcessWorkflowsManager pwManager;
			bool actionsAreDisabled;

			bool isAlternateRow = false;
			string strValueText = null;
			string strMacroName;

			KeyedList sortOptions = null;
			FilterCriteriaCollection filterCriteria = null;

			DataSet dsActivityParams;
			DataSet dsParams = null;

			DataRow paramRow;

			// Both identifiers default to -1 when absent. In that case the later lookups simply
			// match no rows.
			idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			pageController.GetHttpParameter("ID_ACTIVITY_TYPE", null);
			int idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			pageController.GetHttpParameter("ID_EXEC_TYPE", null);
			// Only the literal "Y" counts. The deleteItem script sets it on FORM_SAVE together
			// with PARAM_DEL.
			deleteRequest = pageController.GetHttpParameter("DELETE_REQUEST", "N") == "Y";
			string view = pageController.GetHttpParameter("VIEW", string.Empty);

			// delete parameter: PARAM_DEL
			if (deleteRequest)
			{
				// A delete skips the add branch entirely, so a request carrying both flags is
				// treated as a delete.
				paramDelete = pageController.GetHttpParameter("PARAM_DEL", null);
			}
			else
			{	// add parameter: PARAM
				// Set by the saveReldata script through FORM_PARAM. It carries PARAM, DIRECTION
				// and ID_RELDATA from a mapping select.
				addNewRequestParam = pageController.GetHttpParameter("ADDNEW_REQUEST_PARAM", "N") == "Y";
				if (addNewRequestParam)
				{
					paramDelete = pageController.GetHttpParameter("PARAM", null);
					direction = pageController.GetHttpParameter("DIRECTION", null);
					idReldata = pageController.GetInt32HttpParameter("ID_RELDATA", -1);

					// The add only proceeds when all three values are present. An empty PARAM, an
					// empty DIRECTION or an ID_RELDATA of -1 cancels it.
					if (string.IsNullOrEmpty(paramDelete))
						addNewRequestParam = false;

					if (direction == null || direction.Length == 0)
						addNewRequestParam = false;

					if (idReldata == -1)
						addNewRequestParam = false;

					// A cancelled add becomes a delete of the parameter named by PARAM. For
					// example, choosing the select's empty first option posts an empty ID_RELDATA;
					// if that reads as -1, the stored mapping for that parameter is removed.
					if (!addNewRequestParam)
					{
						deleteRequest = true;
					}
				}
			}

			// One manager serves every read and write in this request, using the page's database
			// provider and connection string.
			pwManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// security check
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				// Administrators pass directly. Anyone else must be a process folder manager and
				// also belong to the manager group of the folder that owns this process. Otherwise
				// an unauthorized-access message is written and nothing is changed or rendered.
				if (!pageController.CurrentUserIdentity.IsProcessFolderManager ||
					 !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(pwManager.GetProcessFolderIdentifier(idProcess))
				   )
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
						pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));

					return;
				}
			}

			// When true, edit links are rendered without href, no add or delete icons appear, and
			// required parameters show their stored value instead of a mapping select.
			actionsAreDisabled = pwManager.IsProcessReadOnly(idProcess);

			// A SUBFLOW activity takes its parameters from the called sub-process's data rather
			// than from an application's parameter definitions.
			if (pwManager.GetActivityType(idProcess, idActivity).Equals("SUBFLOW"))
			{
				isSubProcessActivity = true;
			}

			// controls and returns errors
			if (isSubProcessActivity)
			{
				// A result of -1 means the sub-process behind the activity could not be resolved.
				// The page stops with an error, because every subflow query below needs that
				// identifier.
				idProcessSubProcess = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetSubProcessActivityProcessIdentifier(idProcess, idActivity);
				if (idProcessSubProcess == -1)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"),
						pageController.GetLabel("ProcessWorkflowSubProcessNotFound"));
					return;
				}
			}
			else
			{
				idProcessSubProcess = -1;
			}

			// Loaded once per request in the user's language. Below it is only tested for null
			// before attempting macro lookups.
			Dictionary<string, DataSet> userLabels = new MacroDefinitionsManager(pageController.Settings).GetMacroDataSet(pageController.CurrentUserIdentity.Language);

			filterCriteria = new FilterCriteriaCollection();
			filterCriteria.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equal));
			filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", idActivity, ComparisonOperators.Equal));

			try
			{
				// Reads the activity's ID_APPLICATION. idApplication stays 0 when the activity row
				// is missing, and becomes -1 when the field is empty.
				dsActivityParams = pwManager.GetProcessWorkflow(0, 0, new string[] { "ID_APPLICATION" }, null, filterCriteria, false);

				if (dsActivityParams.Tables["WFACTIVITY"].Rows.Count > 0)
				{
					// Only the first matching activity row is used. The filter on process and
					// activity identifiers targets a single activity.
					idApplication = DataAccess.GetInt32FieldValue(dsActivityParams.Tables["WFACTIVITY"].Rows[0], "ID_APPLICATION", -1);
				}

				dsActivityParams.Dispose();

				pwManager.GetActivityName(idProcess, idActivity);
			}
			catch (Exception be)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
					pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);

				return;
			}

			// Both the delete and the add/update address one parameter row through process,
			// activity and PARAM. The PARAM value is null or empty when neither request supplied
			// it.
			if (deleteRequest || addNewRequestParam)
			{
				filterCriteria = new FilterCriteriaCollection();
				filterCriteria.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", idActivity, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("PARAM", paramDelete, ComparisonOperators.Equal));
			}

			// remove the passed parameter
			if (deleteRequest)
			{
				// Runs before any rendering, so the removed parameter no longer appears in the
				// lists below.
				pwManager.DeleteActivityParameter(filterCriteria, pageController.CurrentUserIdentity);
			}

			// update/add the passed parameter
			if (addNewRequestParam)
			{
				try
				{
					// Reads the existing row for this parameter, if any, so a second mapping of
					// the same name updates it instead of inserting a duplicate.
					dsParams = pwManager.GetActivityParameters(null, null, filterCriteria);
				}
				catch (Exception be)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
						pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);
					dsParams?.Dispose();

					return;
				}

				// The first existing row is updated in place. Otherwise a new row is keyed with
				// process, activity and parameter name.
				if (dsParams.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
				{
					paramRow = dsParams.Tables["WFACTIVITY_PARAM"].Rows[0];
				}
				else
				{
					paramRow = dsParams.Tables["WFACTIVITY_PARAM"].NewRow();
					paramRow["ID_PROCESS"] = idProcess;
					paramRow["ID_ACTIVITY"] = idActivity;
					paramRow["PARAM"] = paramDelete;
				}

				// Whether updated or new, the row is always mapped to process data. MAPTO is set
				// to RELDATA with the chosen ID_RELDATA and direction.
				paramRow["DIRECTION"] = direction;
				paramRow["MAPTO"] = "RELDATA";
				paramRow["ID_RELDATA"] = idReldata;

				// The count is still zero only when NewRow was used, because NewRow does not
				// attach the row. This adds the new row exactly once.
				if (dsParams.Tables["WFACTIVITY_PARAM"].Rows.Count == 0)
					dsParams.Tables["WFACTIVITY_PARAM"].Rows.Add(paramRow);

				// Persists the inserted or modified row from dsParams on behalf of the current
				// user.
				pwManager.UpdateActivityParameter(dsParams, pageController.CurrentUserIdentity);
			}

			// Starts the HTML document. Everything written after this point is page output.
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle"), false, false, true, "HTML 5", false, true, true, "");

			pageController.Write(
				"<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>"
				);

			pageController.Write("<script type=\"text/javascript\">");

			// Registers this window with the parent designer so other frames can reach it. win_wfd
			// becomes the designer object, or stays null when there is no parent.
			pageController.Write("  window.parent.$WFD_PARAMETER_DOC = window;");
			pageController.Write("  var win_wfd = null;");

			pageController.Write("  if(window.parent != undefined){ win_wfd =  window.parent.$WFD; }");

			// Replaces the parent dialog's handlers. On close, if the parent marked data as
			// changed and the list frame exists, that frame's FORM_REFRESH is submitted; the
			// dialog content is then emptied.
			pageController.Write("  window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
			pageController.Write("  window.parent.$WFD_ACTIVITY.dialog({ close : function(){ ");
			pageController.Write("                                          if(window.parent.$WFD_DATA_CHANGED && window.parent.$WFD_SHOW_LIST_DOC != null) { ");
			pageController.Write("                                              window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit(); ");
			pageController.Write("                                          }");
			pageController.Write("                                          $(this).empty();");
			pageController.Write("                                      } });");

			pageController.Write("function verif() {");
			pageController.Write("    return true;");
			pageController.Write("}");

			// render javascript updateWfCanvasFlash ()
			pageController.Write("function updateWfCanvasFlash () {");
			// Restores the designer canvas cursor and re-enables operations. It is the counterpart
			// of the block written at the end of the script.
			pageController.Write("  if (win_wfd != null) {");
			pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
			pageController.Write("      win_wfd.wfCanvasFlashCursorVisible();");
			pageController.Write("      win_wfd.userCanDoOperation('true');");
			pageController.Write("    }");
			pageController.Write("  }");
			pageController.Write("}");

			// Javascript : deleteItem
			pageController.Write("function deleteItem(indexd) {");
			// Puts the parameter name in PARAM_DEL and sets DELETE_REQUEST to Y. The request then
			// reaches the delete branch at the top of this method.
			pageController.Write("\tdocument.getElementById('FORM_SAVE').PARAM_DEL.value=indexd;");
			pageController.Write("  document.getElementById('FORM_SAVE').DELETE_REQUEST.value='Y';");
			pageController.Write("  document.getElementById('FORM_SAVE').submit();");
			pageController.Write("}");

			// Javascript : addItem
			pageController.Write("function addItem() {");
			// Sets ADDNEW_REQUEST on FORM_SAVE. The top of this method reads ADDNEW_REQUEST_PARAM
			// and DELETE_REQUEST, not this field.
			pageController.Write("    document.getElementById('FORM_SAVE').ADDNEW_REQUEST.value='Y';");
			pageController.Write("    document.getElementById('FORM_SAVE').submit();");
			pageController.Write("}");

			// Javascript : refreshPage
			pageController.Write("function refreshPage() {");
			// Resubmits FORM_PARAM with its hidden fields. This reloads the page through the same
			// query.
			pageController.Write("    document.getElementById('FORM_PARAM').submit();");
			pageController.Write("}");

			// Javascript : saveReldata 
			pageController.Write("function saveReldata(idReldata,strParam,idReldataType,idAppli,numParam) {");
			// Fills FORM_PARAM so the next request takes the add/update branch. The selected
			// option's ID_RELDATA, the parameter name and its direction are sent.
			pageController.Write("\tdocument.getElementById('FORM_PARAM').ADDNEW_REQUEST_PARAM.value='Y';");
			pageController.Write("\tdocument.getElementById('FORM_PARAM').ID_RELDATA.value=idReldata;");
			pageController.Write("\tdocument.getElementById('FORM_PARAM').PARAM.value=strParam;");
			pageController.Write("\tdocument.getElementById('FORM_PARAM').DIRECTION.value=idReldataType;");
			// Subflow selects call saveReldata with three arguments, so the application and
			// parameter number fields are only filled for application activities.
			if (!isSubProcessActivity)
			{
				pageController.Write("\tdocument.getElementById('FORM_PARAM').ID_APPLICATION.value=idAppli;");
				pageController.Write("\tdocument.getElementById('FORM_PARAM').NUM_PARAM.value=numParam;");
			}
			pageController.Write("\tdocument.getElementById('FORM_PARAM').submit();");
			pageController.Write("}");

			// script addData
			pageController.Write("function addData(strParam,blnRequired,sDatatype) {");
			// Opens the WinData dialog, sized by WinDataWidth and WinDataHeight, and then posts
			// FORM_DATA into it. REQUIRED and DATATYPE are sent only for required parameters and
			// are empty otherwise.
			pageController.Write("\topenDialog(null, 'WinData'," + WinDataWidth + "," + WinDataHeight + ", window.parent.$WFD_PARAMETER_EDIT);");
			pageController.Write("\tdocument.getElementById('FORM_DATA').REQUIRED.value=blnRequired?'Y':'';");
			pageController.Write("\tdocument.getElementById('FORM_DATA').PARAM.value=strParam;");
			pageController.Write("\tdocument.getElementById('FORM_DATA').DATATYPE.value=blnRequired?sDatatype:'';");
			pageController.Write("\tdocument.getElementById('FORM_DATA').submit();");
			pageController.Write("}");

			// Runs while the page loads. It disables designer operations and hides the canvas
			// cursor until updateWfCanvasFlash or the Close button restores them.
			pageController.Write("if (win_wfd != null) {");
			pageController.Write("  if (typeof(win_wfd.wfCanvasFlashCursorInVisible) != 'undefined') {");
			pageController.Write("    win_wfd.userCanDoOperation('false');");
			pageController.Write("    win_wfd.wfCanvasFlashCursorInVisible();");
			pageController.Write("  }");
			pageController.Write("}");

			pageController.Write("</script>");

			// Writes the shared header for the PARAM tab of the activity editor.
			ShowFormHeader(pageController, "PARAM");

			// Targets the WinData window opened by addData. The edit query there receives process,
			// activity, parameter name, required flag and data type.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_DATA\" action=\"" + pageController.ScriptPath + "\" target=\"WinData\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM_EDIT");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			pageController.RegisterHiddenField("PARAM", string.Empty);
			pageController.RegisterHiddenField("REQUIRED", string.Empty);
			pageController.RegisterHiddenField("DATATYPE", string.Empty);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.Write("</form>");

			// Posts back to this page for mapping changes. Its field names match what the top of
			// this method reads for an add request.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_PARAM\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
			pageController.RegisterHiddenField("PARAM", string.Empty);
			pageController.RegisterHiddenField("DIRECTION", string.Empty);
			pageController.RegisterHiddenField("ID_APPLICATION", string.Empty);
			pageController.RegisterHiddenField("NUM_PARAM", string.Empty);
			pageController.RegisterHiddenField("ADDNEW_REQUEST_PARAM", string.Empty);
			// Echoes request values so the icon size, opener and view survive every postback from
			// this page.
			pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", string.Empty));
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));

			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));
			pageController.Write("</form>");

			// Left open on purpose. It wraps the parameter tables and the footer buttons and is
			// only closed after the footer.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_PARAM");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			pageController.RegisterHiddenField("PARAM", string.Empty);
			pageController.RegisterHiddenField("DIRECTION", string.Empty);
			pageController.RegisterHiddenField("MAPTO", string.Empty);
			pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
			pageController.RegisterHiddenField("VALUE_TEXT", string.Empty);
			pageController.RegisterHiddenField("PARAM_DEL", string.Empty);
			pageController.RegisterHiddenField("DELETE_REQUEST", string.Empty);
			pageController.RegisterHiddenField("ADDNEW_REQUEST", string.Empty);
			pageController.RegisterHiddenField("CLOSE", string.Empty);
			pageController.RegisterHiddenField("ID_EXEC_TYPE", string.Empty);
			pageController.RegisterHiddenField("ID_APPLICATION", string.Empty);
			pageController.RegisterHiddenField("ADDNEW_REQUEST_PARAM", string.Empty);
			pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", string.Empty));
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));

			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));

			// Both wrapper divs are closed after the second table.
			pageController.Write("<div class=\"DivContentBodyWrapper\">");
			pageController.Write("<div class=\"DivContentBody EditActionBody\">");
			pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\">");

			// required parameters
			sortOptions = new KeyedList();
			// Required parameters are listed alphabetically by NAME.
			sortOptions.Add("NAME", "ASC");

			try
			{
				// For a subflow, the required list is built from the sub-process's data
				// definitions. The filter keeps the wording of the existing comment below.
				if (isSubProcessActivity)
				{
					filterCriteria = new FilterCriteriaCollection();
					filterCriteria.Add(new FilterCriteria("ID_PROCESS", idProcessSubProcess, ComparisonOperators.Equal));
					// all the data
					filterCriteria.Add(new FilterCriteria("DIRECTION", ComparisonOperators.LT));

					// NAME, DIRECTION and ID_DATATYPE are read in both branches. The application
					// branch also reads NUM_PARAM for the saveReldata call.
					dsActivityParams = pwManager.GetProcessData(0, 0,
						new string[] { "NAME",
							"DIRECTION",
							"ID_DATATYPE"},
						sortOptions, filterCriteria, pageController.CurrentUserIdentity.LanguageCode);
				}
				else
				{
					// For an application activity, required parameters are the application's
					// definitions flagged REQUIRED Y.
					filterCriteria = new FilterCriteriaCollection();
					filterCriteria.Add(new FilterCriteria("ID_APPLICATION", idApplication, ComparisonOperators.Equal));
					filterCriteria.Add(new FilterCriteria("REQUIRED", "Y", ComparisonOperators.Equal));

					dsActivityParams = pwManager.GetActivityParameters(
						new string[] { "NAME",
							"DIRECTION",
							"NUM_PARAM",
							"ID_DATATYPE" },
							sortOptions, filterCriteria);
				}

				// With no rows, not even the section title or header row is written.
				if (dsActivityParams.Tables[0].Rows.Count != 0)
				{
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td colspan=\"3\" class=\"CellHeaderText\" nowrap>");
					pageController.Write("<span class=\"Title\">" + pageController.GetLabel("ProcessWorkflowFormRequiredParameters") + "</span>");
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
					pageController.Write("</tr>");

					pageController.Write("<tr class=\"Row\">");
					pageController.ShowListCellHeaderNoBackground("PARAMETER",
						pageController.GetLabel("ProcessWorkflowFormParamParameter"), null);
					pageController.ShowListCellHeaderNoBackground("DIRECTION",
						pageController.GetLabel("ProcessWorkflowFormParamDirection"), null, "CellHeader");
					pageController.ShowListCellHeaderNoBackground("VALUE",
						pageController.GetLabel("ProcessWorkflowFormParamValue"), null);
					pageController.ShowListCellHeaderNoBackground("VALUE", string.Empty, null, "CellHeader");

					pageController.Write("</tr>");

					// Each required parameter produces one row. The value cell is either its
					// stored value or a mapping control.
					foreach (DataRow drActivityParam in dsActivityParams.Tables[0].Rows)
					{
						param = DataAccess.GetStringFieldValue(drActivityParam, "NAME", string.Empty);
						direction = DataAccess.GetStringFieldValue(drActivityParam, "DIRECTION", string.Empty);

						var dataType = DataAccess.GetStringFieldValue(drActivityParam, "ID_DATATYPE", string.Empty);

						// Input parameters, and every parameter of a read-only process, show their
						// stored value. Other directions on an editable process get a select of
						// process data.
						if (actionsAreDisabled || direction == "IN")
						{
							filterCriteria = new FilterCriteriaCollection();
							filterCriteria.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equal));
							filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", idActivity, ComparisonOperators.Equal));
							filterCriteria.Add(new FilterCriteria("PARAM", param, ComparisonOperators.Equal));

							try
							{
								// Looks up the stored value of this parameter for this activity.
								// Only the first matching row is read.
								dsParams = pwManager.GetActivityParameters(new string[] { "MAPTO", "ID_RELDATA", "VALUE_TEXT", "RELDATA_NAME" }, null, filterCriteria);
							}
							catch (Exception be)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
									pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);

								return;
							}

							// With no stored row, an edit link labelled as to-be-defined is shown.
							// When the process is read-only, a disabled link without href is shown
							// instead.
							if (dsParams.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
							{
								// TEXT values can name a macro. Any other mapping shows the
								// related data name with the LabelReldata class, cut to 255
								// characters.
								if (DataAccess.GetStringFieldValue(dsParams.Tables["WFACTIVITY_PARAM"].Rows[0], "MAPTO") == "TEXT")
								{
									bool isMacro = false;
									paramValue = DataAccess.GetStringFieldValue(dsParams.Tables["WFACTIVITY_PARAM"].Rows[0], "VALUE_TEXT", string.Empty);
									// An empty text value is displayed as the literal placeholder
									// <NULL>. It is HTML-encoded like any other text.
									if (string.IsNullOrEmpty(paramValue))
										paramValue = "<NULL>";
									else
									{
										// When the text names a macro for the user's language,
										// TryGetMacro returns true and supplies the macro's
										// display text in strValueText.
										if (param != null && userLabels != null)
											isMacro = new MacroDefinitionsManager(pageController.Settings).TryGetMacro(paramValue, pageController.CurrentUserIdentity.Language, out strMacroName, out strValueText);
										paramValue = StringsHelper.Ellipses(isMacro ? strValueText : paramValue, 255);
									}
									if (isMacro)
									{
										// A macro's display text is shown with LabelMacro styling.
										// Plain text is shown with LabelText styling. Both are
										// HTML-encoded.
										paramValue = "<span class=\"LabelMacro\">" + HttpUtility.HtmlEncode(strValueText) + "</span>";
									}
									else
									{
										paramValue = "<span class=\"LabelText\">" + HttpUtility.HtmlEncode(paramValue) + "</span>";
									}
								}
								else
								{
									paramValue = "<span class=\"LabelReldata\">" + HttpUtility.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dsParams.Tables["WFACTIVITY_PARAM"].Rows[0], "RELDATA_NAME"), 255)) + "</span>";
								}
							}
							else
							{
								// This link is built with ToJsAttributeArgument for both
								// arguments.
								paramValue = "<a class=\"" + (actionsAreDisabled ? "DisabledLink" : "Link\" href=\"javascript:addData('" + ToJsAttributeArgument(param) + "',true,'" + ToJsAttributeArgument(dataType) + "')") + "\" title=\"" + pageController.GetLabel("ProcessWorkflowFormEditParameter") + "\">" + pageController.GetLabel("ProcessWorkflowFormToDefine") + "</a>";
							}

							// The dataset is disposed per row because each row issues its own
							// query.
							dsParams.Dispose();
						}
						else
						{   // in case of Mapping
							// The onChange call for a subflow passes only value, name and
							// direction. For an application, it also passes the application and
							// the parameter's NUM_PARAM, which is -1 when absent.
							if (isSubProcessActivity)
							{
								html = "<select class=\"Select\" onChange=\"saveReldata(this.options[this.selectedIndex].value,'" + ToJsAttributeArgument(param) + "','" + ToJsAttributeArgument(direction) + "');\">";
							}
							else
							{
								html = "<select class=\"Select\" onChange=\"saveReldata(this.options[this.selectedIndex].value,'" + ToJsAttributeArgument(param) + "','" + ToJsAttributeArgument(direction) + "','" + idApplication + "','" + DataAccess.GetInt32FieldValue(drActivityParam, "NUM_PARAM", -1) + "');\">";
							}
							// The first option has an empty value. Selecting it posts an
							// incomplete add, which the top of this method turns into a delete.
							html += "<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>";
							try
							{
								// Fetches the process data candidates for this parameter's data
								// type.
								dsParams = pwManager.GetProcessDataSelect(idProcess, idActivity, dataType, param);
							}
							catch (Exception be)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
									pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);

								return;
							}

							foreach (DataRow drParam in dsParams.Tables[0].Rows)
							{
								// An option is preselected when its PARAM equals the current
								// parameter name, which reflects the existing mapping.
								html += "<option value=\"" + DataAccess.GetInt32FieldValue(drParam, "ID_RELDATA", -1) + "\"" + (DataAccess.GetStringFieldValue(drParam, "PARAM") == param ? " selected" : string.Empty) + ">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(drParam, "NAME")) + "</option>";
							}
							dsParams.Dispose();
							html += "</select>";

							paramValue = html;
						}

						// Row striping continues across all tables, because isAlternateRow is
						// never reset between sections.
						pageController.Write("<tr height=\"20px\" class=\"" + (!isAlternateRow ? "Row" : "AltRow") + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
						pageController.Write("<td class=\"CellText ParameterName TextEllipsis\">");
						// On an editable process the name links to addData with the required flag
						// and data type. Its tooltip shows up to 100 characters of the name, and
						// the link text up to 255.
						pageController.Write("<a class=\"" + (actionsAreDisabled ? "DisabledLink" : "Link\" href=\"javascript:{addData('" + ToJsAttributeArgument(param) + "',true,'" + ToJsAttributeArgument(dataType) + "');}\" title=\"" + pageController.GetLabel("TooltipEdit")) + HttpUtility.HtmlAttributeEncode(StringsHelper.Ellipses(param, 100)) + "\">" + HttpUtility.HtmlEncode(StringsHelper.Ellipses(param, 255)) + "</a>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"Cell ParameterDirection\">");
						pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(direction) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"CellText ParameterValue TextEllipsis\">" + paramValue + "</td>");
						pageController.Write("<td class=\"Cell ParameterButton\">&nbsp;</td>");
						pageController.Write("</tr>");

						// Flipped after every written row, so consecutive rows alternate Row and
						// AltRow.
						isAlternateRow = !isAlternateRow;
					}
				}
			}
			catch (Exception be)
			{
				// Catches failures from the required-parameter query or from rendering it. The
				// page stops after the error message.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
					pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);

				return;
			}

			pageController.Write("</table>");

			// additional parameters
			pageController.Write("<table class=\"ListBody\" style=\"margin-top:25px;margin-bottom:25px\" cellspacing=\"0\" cellpadding=\"0\">");
			// Additional, non-required parameters exist only for application activities. Subflow
			// activities skip this section and show invalid parameters instead.
			if (!isSubProcessActivity)
			{
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td colspan=\"3\" class=\"CellHeaderText\" nowrap>");
				pageController.Write("<span class=\"Title\">" + pageController.GetLabel("ProcessWorkflowFormAdditionalParameters") + "</span>");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.ShowListCellHeaderNoBackground("PARAMETER",
					pageController.GetLabel("ProcessWorkflowFormParamParameter"), null);
				pageController.ShowListCellHeaderNoBackground("DIRECTION",
					pageController.GetLabel("ProcessWorkflowFormParamDirection"), null, "CellHeader");
				pageController.ShowListCellHeaderNoBackground("VALUE",
					pageController.GetLabel("ProcessWorkflowFormParamValue"), null);
				pageController.Write("<td class=\"CellHeader\" style=\"background-color: #fff;\">");

				// The add icon calls addData with an empty name and not-required. This opens the
				// edit dialog for a new parameter.
				if (!actionsAreDisabled)
				{
					pageController.Write("  <a title=\"" + pageController.GetLabel("ProcessWorkflowListHeaderAddParameter") + "\" class=\"CellEmpty\"><img style=\"cursor:pointer;\" width=\"12\" height=\"12\" class=\"Icon AddIcon\" align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "plus-s.svg\" border=\"0\" onClick=\"javascript:{addData('',false)}\" ></a>");
				}

				pageController.Write("</td>");

				pageController.Write("</tr>");

				// Additional parameters are listed alphabetically by PARAM.
				sortOptions = new KeyedList();
				sortOptions.Add("PARAM", "ASC");

				// Restricts to this activity's stored parameters that belong to its application
				// and are flagged REQUIRED N.
				filterCriteria = new FilterCriteriaCollection();
				filterCriteria.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", idActivity, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("ID_APPLICATION", idApplication, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("REQUIRED", "N", ComparisonOperators.Equal));

				try
				{
					// The filter includes ID_APPLICATION, so idApplication must have been resolved
					// above. With 0 or -1, this list matches no application's parameters.
					dsParams = pwManager.GetActivityParameters(new string[] { "PARAM",
						"DIRECTION",
						"MAPTO",
						"VALUE_TEXT",
						"ID_RELDATA",
						"RELDATA_NAME" }, sortOptions, filterCriteria);
				}
				catch (Exception be)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
						pageController.GetLabel("ErrorDescriptionUnexpectedError"), be);
					dsParams?.Dispose();

					return;
				}

				// Built once and reused for every row. Only its NAME value is replaced before each
				// deletion check.
				filterCriteria = new FilterCriteriaCollection();
				filterCriteria.Add(new FilterCriteria("ID_APPLICATION", idApplication, ComparisonOperators.Equal));
				filterCriteria.Add(new FilterCriteria("NAME", string.Empty, ComparisonOperators.Equal));

				// Each row shows name, direction and value, plus a delete icon when deletion is
				// allowed. The cssClass suffix selects the Label or Link style variant.
				foreach (DataRow drActivityAddParam in dsParams.Tables["WFACTIVITY_PARAM"].Rows)
				{
					param = DataAccess.GetStringFieldValue(drActivityAddParam, "PARAM", string.Empty);
					direction = DataAccess.GetStringFieldValue(drActivityAddParam, "DIRECTION", string.Empty);
					string cssClass = "Text";
					// TEXT values follow the same placeholder and macro rules as the required
					// table. Here a macro only changes the style to Macro, since its display text
					// has already replaced the value.
					if (DataAccess.GetStringFieldValue(drActivityAddParam, "MAPTO", string.Empty) == "TEXT")
					{
						bool isMacro = false;
						paramValue = DataAccess.GetStringFieldValue(drActivityAddParam, "VALUE_TEXT", null);
						if (string.IsNullOrEmpty(paramValue))
							paramValue = "<NULL>";
						else
						{
							if (param != null && userLabels != null)
								isMacro = new MacroDefinitionsManager(pageController.Settings).TryGetMacro(paramValue, pageController.CurrentUserIdentity.Language, out strMacroName, out strValueText);
							paramValue = StringsHelper.Ellipses(isMacro ? strValueText : paramValue, 255);
						}
						if (isMacro)
							cssClass = "Macro";
					}
					else
					{
						// A non-text mapping shows the related data name with RelData styling. If
						// that name is empty, the raw VALUE_TEXT is shown with Text styling.
						paramValue = DataAccess.GetStringFieldValue(drActivityAddParam, "RELDATA_NAME", string.Empty);
						if (!string.IsNullOrEmpty(paramValue))
						{
							paramValue = StringsHelper.Ellipses(paramValue, 255);
							cssClass = "RelData";
						}
						else
							paramValue = StringsHelper.Ellipses(DataAccess.GetStringFieldValue(drActivityAddParam, "VALUE_TEXT", string.Empty), 255);
					}

					pageController.Write("<tr height=\"20\" class=\"" + (!isAlternateRow ? "Row" : "AltRow") + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
					pageController.Write("<td class=\"CellText ParameterName TextEllipsis\">");
					pageController.Write("<a class=\"" + (actionsAreDisabled ? "DisabledLink" : "Link\" href=\"javascript:{addData('" + ToJsAttributeArgument(param) + "',false)}\" title=\"" + pageController.GetLabel("TooltipEdit")) + HttpUtility.HtmlAttributeEncode(StringsHelper.Ellipses(param, 100)) + "\">" + HttpUtility.HtmlEncode(StringsHelper.Ellipses(param, 255)) + "</a>");
					pageController.Write("</td>");
					pageController.Write("<td class=\"Cell ParameterDirection\">");
					pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(direction) + "</span>");
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellText ParameterValue TextEllipsis\">");

					// On a read-only process the value is plain text. Otherwise it is a link that
					// reopens the edit dialog for this parameter.
					if (actionsAreDisabled)
					{
						pageController.Write("<span class=\"Label" + cssClass + "\">" + HttpUtility.HtmlEncode(paramValue) + "</span>");
					}
					else
					{
						// The value is HTML-encoded here, so the <NULL> placeholder shows
						// literally.
						pageController.Write("<a href=\"javascript:{addData('" + ToJsAttributeArgument(param) + "',false)}\" title=\"" + pageController.GetLabel("TooltipEdit") + HttpUtility.HtmlAttributeEncode(StringsHelper.Ellipses(param, 100)) + "\" class=\"Link" + cssClass + "\">" + HttpUtility.HtmlEncode(paramValue) + "</a>");
					}

					pageController.Write("</td>");
					pageController.Write("<td class=\"Cell ParameterButton\">");
					if (!actionsAreDisabled)
					{
						// Relies on the NAME criterion added when the collection was built, which
						// is then overwritten with this row's name.
						filterCriteria["NAME"].Value = param;

						// A delete icon is emitted only when the manager allows deleting this
						// parameter name for the application.
						if (pwManager.IsActivityParameterDeletionAllowed(filterCriteria))
						{
							pageController.Write("<a class=\"CellEmpty\" title=\"" + pageController.GetLabel("ProcessWorkflowFormToolTipDelete") + "\" href=\"javascript:deleteItem('" + ToJsAttributeArgument(param) + "')\"><img class=\"Icon DeleteIcon\" title='" + pageController.GetLabel("DeleteIcon") + HttpUtility.HtmlAttributeEncode(StringsHelper.Ellipses(param, 100)) + "' align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" border=\"0\"></a>");
						}
					}

					pageController.Write("</td>");
					pageController.Write("</tr>");

					isAlternateRow = !isAlternateRow;
				}
			}

			// For a subflow, lists stored parameters of this activity that the sub-process reports
			// as invalid.
			if (isSubProcessActivity)
			{
				// Needs the resolved sub-process identifier, which the early check guarantees is
				// not -1 on this path.
				dsParams = pwManager.GetProcessActivityInvalidSubProcessParameters(idProcess, idActivity, idProcessSubProcess);

				// The section is omitted entirely when nothing is invalid.
				if (dsParams.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
				{
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td colspan=\"3\" class=\"CellHeaderText\" nowrap>");
					pageController.Write("<span class=\"Title\">" + pageController.GetLabel("ProcessWorkflowFormInvalidParameters") + "</span>");
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
					pageController.Write("</tr>");

					pageController.Write("<tr class=\"Row\">");
					pageController.ShowListCellHeaderNoBackground("PARAMETER",
						pageController.GetLabel("ProcessWorkflowFormParamParameter"), null);
					pageController.ShowListCellHeaderNoBackground("DIRECTION",
						pageController.GetLabel("ProcessWorkflowFormParamDirection"), null, "CellHeader");
					pageController.ShowListCellHeaderNoBackground("VALUE",
						pageController.GetLabel("ProcessWorkflowFormParamValue"), null);
					pageController.Write("<td class=\"CellHeader\" style=\"background-color: #fff;\">&nbsp;</td>");
					pageController.Write("</tr>");

					// Invalid rows are read-only warnings. The only action offered is deletion on
					// an editable process.
					foreach (DataRow drActivityParam in dsParams.Tables["WFACTIVITY_PARAM"].Rows)
					{
						pageController.Write("<tr height=\"20\" class=\"" + (!isAlternateRow ? "Row" : "AltRow") + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
						pageController.Write("<td class=\"CellText ParameterName TextEllipsis\">");
						pageController.Write("<span class=\"WarningLabel\">" + HttpUtility.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(drActivityParam, "PARAM"), 255)) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"Cell ParameterDirection\">");
						pageController.Write("<span class=\"WarningLabel\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(drActivityParam, "DIRECTION")) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"CellText ParameterValue TextEllipsis\">");
						// Shows VALUE_TEXT for text mappings and RELDATA_NAME otherwise, cut to
						// 255 characters.
						pageController.Write("<span class=\"WarningLabel\">" + HttpUtility.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(drActivityParam, DataAccess.GetStringFieldValue(drActivityParam, "MAPTO") == "TEXT" ? "VALUE_TEXT" : "RELDATA_NAME"), 255)) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"Cell ParameterButton\">");

						// The delete link passes the stored PARAM to deleteItem, which posts
						// FORM_SAVE with DELETE_REQUEST Y.
						if (!actionsAreDisabled)
						{
							pageController.Write("<a class=\"CellEmpty\" title=\"" + pageController.GetLabel("ProcessWorkflowFormToolTipDelete") + "\" href=\"javascript:deleteItem('" + ToJsAttributeArgument(DataAccess.GetStringFieldValue(drActivityParam, "PARAM")) + "')\"><img class=\"Icon DeleteIcon\" title='" + pageController.GetLabel("DeleteIcon") + HttpUtility.HtmlAttributeEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(drActivityParam, "PARAM"), 100)) + "' align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" border=\"0\"></a>");
						}

						pageController.Write("</td>");
						pageController.Write("</tr>");

						isAlternateRow = !isAlternateRow;
					}
				}

				// Disposed whether or not any invalid rows were found.
				dsParams.Dispose();
			}

			// Closes the second parameter table and both content wrapper divs opened before the
			// required section.
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");

			// The footer sits inside FORM_SAVE, which is still open at this point.
			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// Close restores the designer canvas cursor when the function exists, then closes the
			// parent dialog. Closing runs the handler installed in the script above.
			pageController.Write("<input class=\"Button\" name=\"FERMER\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonClose") + "\" onclick=\"javascript:{  if ( win_wfd != null) { if (win_wfd.wfCanvasFlashCursorVisible != null) { win_wfd.wfCanvasFlashCursorVisible();} } }  window.parent.$WFD_ACTIVITY.dialog('close'); \"></input>", false);
			// Both save buttons are rendered disabled. They call addItem, which submits FORM_SAVE;
			// the second one also sets CLOSE to Y first.
			pageController.Write("<input class=\"Button\" disabled name=\"ADD\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSave") + "\" onClick=\"addItem();\"></input>", false);
			pageController.Write("<input class=\"Button\" disabled name=\"EXIT\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSaveClose") + "\" onclick=\"javascript:{document.getElementById('FORM_SAVE').CLOSE.value='Y';addItem();}\"></input>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// Closes FORM_SAVE, which has wrapped the tables and footer since before the parameter
			// lists.
			pageController.Write("</form>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Prepares a value for a single-quoted JavaScript string inside an HTML attribute. A null
		/// value becomes an empty string. For example, O'Neil is JavaScript-encoded to O\'Neil, and
		/// HtmlAttributeEncode then turns the quote into &amp;#39;. The browser decodes the
		/// attribute back to O\'Neil, and the script sees O'Neil.
		/// </summary>
		private static string ToJsAttributeArgument(string value)
		{
			return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value ?? string.Empty).Replace("%", "\\u0025"));
		}

		#endregion
	}
}
