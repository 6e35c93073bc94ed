/*
 * Renders the administration dialog that lists an application's parameters and applies the
 * single-parameter changes posted back to it. Each request first checks that the user is an
 * administrator. It then loads the application to learn its usage count and whether it is a web
 * service, meaning both a WSDL URL and a web method are set. Any required/default update or
 * deletion is applied before the list is read, so the rendered rows already show the change. The
 * emitted JavaScript fills hidden fields of the APPLICATION_PARAMETERS_SAVE form and posts it back
 * to the same script, which turns a checkbox click or a confirmed deletion into the next request.
 */
using System;
using System.Data;

using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Collections;

using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration {
	public partial class ApplicationPages {
		public static void ShowParamListDialog(PageController pageController) {
			bool altRow = false;
			System.Data.DataSet parameters = null;
			// ID_APPLICATION falls back to 1 and NUM_PARAM to -1 when absent; -1 is also the value
			// the add link passes to mean a new parameter.
			int idApplication = pageController.GetInt32HttpParameter("ID_APPLICATION", 1);
			int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			// Both flags only test that the field arrived (non-null), not its value, so any posted
			// UPDATE_PARAM or DEL_REQUEST switches on the matching branch below.
			bool updateParam = ((pageController.GetHttpParameter("UPDATE_PARAM")) != null ? true : false);
			bool delRequest = ((pageController.GetHttpParameter("DEL_REQUEST")) != null ? true : false);
			string requiredValue = pageController.GetHttpParameter("REQUIRED");
			string defaultValue = pageController.GetHttpParameter("DEFAULT");
			int numParam = pageController.GetInt32HttpParameter("NUM_PARAM", -1);
			string parameterName = pageController.GetHttpParameter("NAME");

			// ERROR	
			if (((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator == false) {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			ApplicationsManager applicationManager = new ApplicationsManager((pageController.DatabaseProviderName), (pageController.DatabaseConnectionString));
			System.Data.DataSet app;

			// Get the application Name
			try {
				app = applicationManager.GetApplication(idApplication, new string[] { "NAME", "NB_UTILIZATION", "WSDL_URL", "WEBMETHOD" }, ((UserIdentity)pageController.CurrentUserIdentity).LanguageCode.ToUpper(), false);
			} catch (Exception ex) {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}
			// A web-service application needs both WSDL_URL and WEBMETHOD to be non-empty; this
			// flag later hides the add and delete links and locks the checkboxes of parameters not
			// prefixed "WFG_WS_".
			bool isWebService = !string.IsNullOrEmpty(app.Tables[0].Rows[0]["WSDL_URL"].ToString()) && !string.IsNullOrEmpty(app.Tables[0].Rows[0]["WEBMETHOD"].ToString());
			DataRow appRow = app.Tables[0].Rows[0];
			// The usage count is read before the DataSet is disposed; a missing value counts as 0,
			// which leaves the required checkboxes editable.
			int nbUtilization = DataAccess.GetInt32FieldValue(appRow, "NB_UTILIZATION", 0);

			app.Dispose();

			// Page header
			pageController.BuildHtmlHeader(pageController.GetLabel("ApplicationParameterListPageTitle"), true, false, false, "HTML 5", true, true, true, "");
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
			// JavaScript functions

			pageController.Write("<script>");
			// Retitles the parent's second-level dialog that hosts this page and hooks its close
			// event, so closing it refreshes the parent application document and empties the
			// dialog's content.
			pageController.Write("  window.parent.$WFD_APPLICATION_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("ApplicationParameterListPageTitle") + "\");");
			pageController.Write("  window.parent.$WFD_APPLICATION_LVL2.dialog({ close : function(){ ");
			pageController.Write("                                          window.parent.$WFD_SHOW_FORM_APPLICATION_DOC.refreshPage(); ");
			pageController.Write("                                          $(this).empty();");
			pageController.Write("                                      } });");

			// Checking Required sets REQUIRED=Y and forces DEFAULT=N; unchecking sets REQUIRED=N
			// and restores the row's current default passed in as strParamDefault, then posts the
			// save form.
			pageController.Write("function updateParamRequiredData(intNumParam, oField, strParamDefault, strParamName){");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').UPDATE_PARAM.value='Y';");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').NUM_PARAM.value=intNumParam;");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').NAME.value=strParamName;");
			pageController.Write("	if(oField.checked){");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').REQUIRED.value='Y';");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').DEFAULT.value='N';");
			pageController.Write("	}else{");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').REQUIRED.value='N';");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').DEFAULT.value=strParamDefault;");
			pageController.Write("	}");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').submit();");
			pageController.Write("}");

			// Only DEFAULT is set here, so the server takes the default branch as long as REQUIRED
			// is not received.
			pageController.Write("function updateParamDefaultData(intNumParam, oField, strParamName){");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').UPDATE_PARAM.value='Y';");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').NUM_PARAM.value=intNumParam;");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').NAME.value=strParamName;");
			pageController.Write("	if(oField.checked){");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').DEFAULT.value='Y';");
			pageController.Write("	}else{");
			pageController.Write("		document.getElementById('APPLICATION_PARAMETERS_SAVE').DEFAULT.value='N';");
			pageController.Write("    }");
			pageController.Write("	document.getElementById('APPLICATION_PARAMETERS_SAVE').submit();");
			pageController.Write("}");

			//Refresh the page when the Form is closed
			pageController.Write("function refreshPage() {");
			pageController.Write("document.getElementById('FORM_REFRESH').submit();");
			pageController.Write("}");

			pageController.Write("function paramFormDisplay(intNUM_PARAM) ");
			pageController.Write("{");
			// A negative number means a new parameter and opens a 475-wide dialog; an existing
			// parameter gets 505, both 307 high, inside the parent's third-level dialog. The form
			// is then posted into that dialog's named window.
			pageController.Write("        if(intNUM_PARAM < 0) {");
			pageController.Write("          openDialog(null , \'ApplicationParamFormWin\',475,307 , window.parent.$WFD_APPLICATION_LVL3);");
			pageController.Write("        } else {");
			pageController.Write("          openDialog(null , 'ApplicationParamFormWin',505,307 , window.parent.$WFD_APPLICATION_LVL3);");
			pageController.Write("        }");
			pageController.Write("        document.getElementById('APPLICATION_PARAMETERS_FORM').QUERY.value='APPLICATION_PARAMETERS_FORM';");
			pageController.Write("        document.getElementById('APPLICATION_PARAMETERS_FORM').NUM_PARAM.value=intNUM_PARAM;");
			pageController.Write("        document.getElementById('APPLICATION_PARAMETERS_FORM').submit();");
			pageController.Write("}");

			// Shows a confirmation with hex-formatted labels; only the confirm callback fills
			// NAME, NUM_PARAM and DEL_REQUEST and posts the form, and cancel does nothing.
			pageController.Write("function RemoveParam(oTheForm, intNumParam, strParamName, message) {");
			pageController.Write("  $.confirm( ");
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
			pageController.Write("      function(){ ");
			pageController.Write("\t\t    oTheForm.NAME.value=strParamName;");
			pageController.Write("\t\t    oTheForm.NUM_PARAM.value=intNumParam;");
			pageController.Write("\t    \toTheForm.DEL_REQUEST.value='Y';");
			pageController.Write("\t\t    oTheForm.submit();");
			pageController.Write("      },");
			pageController.Write("      function(){ } ");
			pageController.Write("\t);");
			pageController.Write("}");

			pageController.Write("</script>");

			// The update runs before the list query so the new flags appear in this same response.
			if (updateParam) {
				bool isParamUnique, paramExist;
				// Test Unique and Already Exist
				try {
					// Both checks run before any data is touched, so a failing check leaves the
					// stored parameter unchanged and ends the page with an error.
					isParamUnique = applicationManager.IsParameterUnique(idApplication, parameterName, numParam);
					paramExist = applicationManager.ParameterExists(idApplication, parameterName);
				}
				catch (Exception ex) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}
				if (!isParamUnique) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordParameterName")));
					return;
				}
				// The update continues only when ParameterExists returns true for this name.
				if (!paramExist) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorParameterDuplicated"));
					return;
				}
				try {
					// Loads the single stored row for this parameter number, changes only REQUIRED
					// and DEFAULT, and writes the whole DataSet back.
					parameters = applicationManager.GetParameter(idApplication, numParam, new string[] { "ID_APPLICATION", "NUM_PARAM", "DESCRIPTION", "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" });
					DataRow appParameters = parameters.Tables["APPLICATION_PARAMETERS"].Rows[0];

					// A received REQUIRED value wins and always clears DEFAULT, so a required
					// parameter is never also flagged default; otherwise an empty DEFAULT is
					// stored as "N".
					if (requiredValue != null) {
						appParameters["REQUIRED"] = requiredValue;
						appParameters["DEFAULT"] = "N";
					}
					else {
						appParameters["DEFAULT"] = (defaultValue == string.Empty ? "N" : defaultValue);
					}
					// Update parameters into Database
					applicationManager.UpdateParameterCore(parameters);
				}
				catch (Exception ex) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					// The null-conditional is needed because GetParameter itself may have thrown
					// before parameters was assigned.
					parameters?.Dispose();
					return;
				}
				parameters.Dispose();
			}

			// Deletion is handled independently of the update, so a request carrying both flags
			// performs both, the update first.
			if (delRequest) {
				try {
					applicationManager.RemoveParameterCore(idApplication, numParam);
				}
				catch (Exception ex) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}
			}

			//Body Content	
			pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" style=\"padding:0;\">");
			//Create the first form to display the Application Parameter form
			pageController.Write("<form style=\"margin:0px;\" id=\"APPLICATION_PARAMETERS_FORM\" method=\"post\" target=\"ApplicationParamFormWin\" action=\"" + pageController.ScriptPath + "\">", false);
			// This form's QUERY and NUM_PARAM are overwritten by paramFormDisplay before each
			// submit; it targets the named window of the parameter form dialog.
			pageController.RegisterHiddenField("QUERY", string.Empty);
			pageController.RegisterHiddenField("ID_APPLICATION", idApplication);
			pageController.RegisterHiddenField("NUM_PARAM", numParam);
			pageController.RegisterHiddenField("NB_UTILIZATION", nbUtilization);
			pageController.Write("</form>");

			//Create the second form to save and update the Application Parameter values
			pageController.Write("<form style=\"margin:0px;\" id=\"APPLICATION_PARAMETERS_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\">", false);
			// Every field except QUERY and ID_APPLICATION starts empty and is filled by the
			// JavaScript handlers right before posting back to the list query.
			pageController.RegisterHiddenField("QUERY", "APPLICATION_PARAMETERS_LIST");
			pageController.RegisterHiddenField("ID_APPLICATION", idApplication);
			pageController.RegisterHiddenField("NUM_PARAM", string.Empty);
			pageController.RegisterHiddenField("NAME", string.Empty);
			pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
			pageController.RegisterHiddenField("UPDATE_PARAM", string.Empty);
			pageController.RegisterHiddenField("DEFAULT", string.Empty);
			pageController.RegisterHiddenField("REQUIRED", string.Empty);
			pageController.Write("</form>");

			//Create the Form to refresh the Application Parameter List
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_REFRESH\" method=\"post\" target=\"ApplicationParamListWin\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "APPLICATION_PARAMETERS_LIST");
			pageController.RegisterHiddenField("ID_APPLICATION", idApplication);
			pageController.Write("</form>");

			//Open the body of the Application Parameter List
			pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\" style=\"padding:0 !important;\">");
			pageController.Write("<div class=\"DivContentBody\" tyle=\"margin-left: 32px !important;margin-right: 32px; !important\"> ");
			pageController.Write("<table class=\"ListBody\" style=\"margin-bottom:25px; margin-top:25px\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"RowHeader\">");
			pageController.ShowListCellHeader("NAME", pageController.GetLabel("ApplicationParameterListPageCellHeaderName"), "54%", null, null, "Text");
			pageController.ShowListCellHeader("DATA_TYPE", pageController.GetLabel("ApplicationParameterListPageCellHeaderType"), "10%", null, null, "CellHeader");
			pageController.ShowListCellHeader("DIRECTION", pageController.GetLabel("ApplicationParameterListPageCellHeaderDirection"), "10%", null, null, "CellHeader");
			pageController.ShowListCellHeader("REQUIRED", pageController.GetLabel("ApplicationParameterListPageCellHeaderRequired"), "11%", null, null, "CheckBox");
			pageController.ShowListCellHeader("DEFAULT", pageController.GetLabel("ApplicationParameterListPageCellHeaderDefault"), "11%", null, null, "CheckBox");
			pageController.Write("<td class=\"CellHeader\" width=\"16px\">&nbsp;</td>");
			pageController.Write("</tr>");

			//Create the Add Parameter line
			if (!isWebService) {
				// The row id uses the request's NUM_PARAM, e.g. "line-1" when none was posted.
				pageController.Write("<tr id=\"line" + numParam.ToString() + "\" class=\"Row\">");
				pageController.Write("<td class=\"CellText\">");
				pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("TooltipAddParameterLink")) + "\" href=\"javascript:paramFormDisplay(-1);\">" + pageController.GetLabel("ApplicationListBodyAddParametersField") + "</a>");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellText\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">&nbsp;</td>");
				pageController.Write("</tr>");
			}
			//Create the rest of the parameter lines (if any)
			KeyedList orderByFields = new Selnotec.My.Collections.KeyedList
			{
				{ "REQUIRED", "DESC" },
				{ "NAME", "ASC" }
			};

			try {
				parameters = applicationManager.GetParameters(idApplication, new string[] { "NUM_PARAM", "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" }, orderByFields, (FilterCriteriaCollection)null);
			}
			catch (Exception ex) {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex); return;
			}

			// The loop reuses numParam, parameterName, requiredValue and defaultValue for each
			// row; they no longer hold the request values from here on.
			foreach (DataRowView row in parameters.Tables[0].DefaultView) {
				numParam = DataAccess.GetInt32FieldValue(row, "NUM_PARAM", -1);
				parameterName = DataAccess.GetStringFieldValue(row, "NAME");
				string parameterType = DataAccess.GetStringFieldValue(row, "ID_DATATYPE");
				string parameterDirection = DataAccess.GetStringFieldValue(row, "DIRECTION");
				requiredValue = DataAccess.GetStringFieldValue(row, "REQUIRED");
				defaultValue = DataAccess.GetStringFieldValue(row, "DEFAULT");
				// The flag flips before use, so the first row is "AltRow", the second "Row", and
				// so on.
				altRow = (altRow == false);
				pageController.Write("<tr class=\"" + ((altRow == false) ? "Row" : "AltRow") + "\" id=\"line" + numParam.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
				pageController.Write("<td class=\"CellText\">", false);
				pageController.Write("<a class=\"Link\" Title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(parameterName) + "\" href=\"javascript:paramFormDisplay(" + numParam.ToString() + ");\">" + pageController.Server.HtmlEncode(parameterName) + "</a>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"Cell\">", false);
				// The type code becomes part of a label key, e.g. type "TEXT" looks up
				// "ApplicationParameterListTypeTEXT".
				pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationParameterListType" + parameterType) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"Cell\">", false);
				pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(parameterDirection) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellCheckBox\">", false);

				// Disable required field if the parameter is used
				if (nbUtilization > 0 || (isWebService && !parameterName.StartsWith("WFG_WS_"))) {
					pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" " + ((requiredValue == "Y") ? "checked=\"checked\"" : string.Empty) + " value =\"Y\" disabled></input>", false);
				}
				else {
					// The row's current default is handed to the handler so unchecking Required
					// can restore it.
					pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" " + ((requiredValue == "Y") ? "checked=\"checked\"" : string.Empty) + " value=\"Y\" onclick=\"updateParamRequiredData(" + numParam.ToString() + ",this,'" + EncodeParamListJsArgument(defaultValue) + "','" + EncodeParamListJsArgument(parameterName) + "');\"></input>", false);
				}
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellCheckBox\">", false);
				// The Default box is locked while the parameter is required, matching the server
				// rule that a required value resets DEFAULT to "N".
				pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" " + ((defaultValue == "Y") ? "checked=\"checked\"" : string.Empty) + ((requiredValue == "Y") || (isWebService && !parameterName.StartsWith("WFG_WS_")) ? "disabled" : string.Empty) + " value=\"Y\" onclick=\"updateParamDefaultData(" + numParam.ToString() + ",this,'" + EncodeParamListJsArgument(parameterName) + "');\"></input>", false);
				pageController.Write("</td>");

				//Delete parameter link			
				pageController.Write("<td class=\"Cell\">", false);
				// A delete link is shown only outside web-service applications and when
				// CanRemoveParameter allows it for this name; otherwise the cell stays empty.
				if (isWebService == false && applicationManager.CanRemoveParameter(idApplication, parameterName)) {
					pageController.Write("<a class=\"Link\" Title=\"" + pageController.GetLabel("ApplicationParameterListToolTipDelete") + "\" href=\"javascript:RemoveParam(document.getElementById(\'APPLICATION_PARAMETERS_SAVE\'), \'" + numParam.ToString() + "\', \'" + EncodeParamListJsArgument(parameterName) + "\', \'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertDeletion")) + "\')\">");
					pageController.Write("<img class=\"Icon DeleteIcon\" title=\"" + pageController.GetLabel("DeleteIcon") + pageController.Server.HtmlEncode(parameterName) + "\" align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" border=\"0\"></a>", false);
				}
				pageController.Write("</td>");

				pageController.Write("</tr>");
			}
			parameters.Dispose();
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");

			//close button
			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// Refreshes the parent document and closes the dialog; closing also runs the close
			// handler registered at the top of the page.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ApplicationParameterListPageClose") + "\"onclick=\" window.parent.$WFD_SHOW_FORM_APPLICATION_DOC.refreshPage(); window.parent.$WFD_APPLICATION_LVL2.dialog('close'); \"></input>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</body>");
			pageController.Write("</html>");

			pageController.Write("<script>");
			// Clears the parent's change flag and stores this window in the parent so the parent
			// can reach this list document.
			pageController.Write("  window.parent.$WFD_PARAMS_CHANGED = false;");
			pageController.Write("  window.parent.$WFD_SHOW_LIST_APPLICATION_PARAMS_DOC = window;");
			pageController.Write("</script>");
		}

		private static string EncodeParamListJsArgument(string value) {
			return System.Web.HttpUtility.JavaScriptStringEncode(value).Replace("%", "\\u0025");
		}
	}
}
