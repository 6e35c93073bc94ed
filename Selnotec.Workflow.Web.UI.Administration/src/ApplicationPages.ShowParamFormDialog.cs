/*
 * Builds and handles an administrator dialog for adding, editing or deleting one parameter of an
 * application. The NUM_PARAM and DEL_REQUEST request values pick the mode. When SAVE_REQUEST is
 * posted, the method first checks the name against the application's existing parameters, then
 * writes through ApplicationsManager. After a delete or a Save and Close it refreshes and closes
 * the parent dialog; after a plain Save it re-posts itself so the saved parameter reloads in edit
 * mode. Otherwise it reloads the stored parameter and renders the form with its client scripts. An
 * application with both a WSDL URL and a web method locks most fields, leaving only the
 * description editable.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Services.Protocols;
using Selnotec.Directories;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ApplicationPages
    {
        /// <summary>
        /// Show the dialog page of edition of a parameter of an application
        /// </summary>
        /// <param name="pageController">The instance of PageController</param>
        public static void ShowParamFormDialog(PageController pageController)
        {
            // defaultData is set only when an existing parameter is reloaded from the database, so
            // for a new parameter it stays null and the DEFAULT checkbox renders unchecked.
            // dataSet is shared by the save branch and the reload branch, and each disposes its
            // own copy.
            string defaultData = null;
            System.Data.DataSet dataSet = null;

            // Build Control dictionary with a list of control characters to verify for validity
            KeyedList controlDictionary = new KeyedList() { { ".", "." }, { "/", "/" }, { "@", "@" }, { "[", "[" }, { "]", "]" }, { "=", "=" }, { " ", " " } };

            // Retrieve query string parameters
            int nbUtilization = pageController.GetInt32HttpParameter("NB_UTILIZATION", 0);
            // A missing ID_APPLICATION becomes -1, and a missing NUM_PARAM becomes -1, which is
            // the value that means "new parameter" in the mode flags below.
            int applicationId = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
            int paramNumber = pageController.GetInt32HttpParameter("NUM_PARAM", -1);
            string paramName = pageController.GetHttpParameter("PARAM_NAME");
            // A missing or empty name becomes string.Empty rather than null. Any other name goes
            // through Helper.EncodeName with the control characters above and the ANSI restriction
            // setting before it is used in the database checks or written back into the form.
            paramName = string.IsNullOrEmpty(paramName) ? string.Empty : Helper.EncodeName(paramName, true, controlDictionary, pageController.AdministrationRestrictNamesToAnsi);
            string paramDescription = pageController.GetHttpParameter("PARAM_DESCRIPTION");
            string @default = pageController.GetHttpParameter("DEFAULT");
            string paramDataType = pageController.GetHttpParameter("PARAM_DATATYPE");
            string paramDirection = pageController.GetHttpParameter("PARAM_DIRECTION");
            string required = pageController.GetHttpParameter("REQUIRED");
            // Defaults to "N". The removeParam script is what sets it to "Y".
            string deleteRequest = pageController.GetHttpParameter("DEL_REQUEST", "N");
            // Only the presence of SAVE_REQUEST counts, not its value. The edit form always posts
            // it, so any submit of that form is handled as a save, while the first open of the
            // dialog (and the self re-post after a save) omits it and only displays.
            bool saveRequest = pageController.GetHttpParameter("SAVE_REQUEST") != null;
            // CLOSE is "Y" only when the Save and Close button has filled the hidden field. A
            // plain Save posts it empty.
            bool close = pageController.GetHttpParameter("CLOSE") == "Y";

            // Check the authorization
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // The administrator check runs before any database access, so an unauthorized
                // caller gets only this error page.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Create object for data transmission
            Selnotec.Workflow.Processes.Design.ApplicationsManager applicationsManager = new Selnotec.Workflow.Processes.Design.ApplicationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Check Parameters
            bool paramExist = paramNumber != -1;
            // The flags are not mutually exclusive. For example, NUM_PARAM -1 gives paramExist
            // false and forAdd true, while 5 gives paramExist true and forUpdate true (unless
            // deleting). A value of 0 gives paramExist true but neither forAdd nor forUpdate, and
            // -5 gives both paramExist and forAdd.
            bool forAdd = paramNumber < 0;
            bool forDel = deleteRequest == "Y";
            bool forUpdate = paramNumber > 0 && !forDel;


            // Build Header
            // Get parameters of the application
            DataSet applicationParam = applicationsManager.GetApplication(applicationId, new string[] { "NAME", "WSDL_URL", "WEBMETHOD" }, pageController.CurrentUserIdentity.LanguageCode.ToUpper(), false);
            // applicationId must name an existing application, because row 0 is read without a
            // check. isWsAuto is true only when both WSDL_URL and WEBMETHOD are non-empty. In that
            // case, saving writes only the description, and the name, type, direction and required
            // inputs render disabled.
            bool isWsAuto = ((!string.IsNullOrEmpty(applicationParam.Tables[0].Rows[0]["WSDL_URL"].ToString()))
                              && (!string.IsNullOrEmpty(applicationParam.Tables[0].Rows[0]["WEBMETHOD"].ToString())));
            // The name is upper-cased with the invariant culture before the comparison. The only
            // effect of the flag is an extra false argument passed to the client-side name
            // validation call.
            bool isEformsDotAspx = DataAccess.GetStringFieldValue(applicationParam.Tables[0].Rows[0], "NAME", string.Empty).ToUpperInvariant() == "EFORMASPX";

            // Release Memory
            applicationParam.Dispose();

            // The add or edit title follows forAdd. The same choice is repeated for the parent
            // dialog title and for the page banner.
            pageController.BuildHtmlHeader(forAdd ? pageController.GetLabel("ApplicationParameterFormWinTitleAdd") : pageController.GetLabel("ApplicationParameterFormWinTitleEdit"), true, false, false, "HTML 5", true, true, true, string.Empty);
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<script type=\"text/javascript\">");
            // The dialog lives in the parent window as $WFD_APPLICATION_LVL3, so this page sets
            // that dialog's title from inside the child frame.
            pageController.Write("window.parent.$WFD_APPLICATION_LVL3.dialog('option', 'title', \"" + (forAdd ? pageController.GetLabel("ApplicationParameterFormWinTitleAdd") : pageController.GetLabel("ApplicationParameterFormWinTitleEdit")) + "\");");
            // Checking before the submit of the form
            pageController.Write("function verifParameter()");
            pageController.Write("{\t");
            pageController.Write("    // Checking of the name");
            // verifParameter passes NAME, and then DESCRIPTION, to checkFormFieldInformation
            // together with alert labels and the dialog title. The first false result makes it
            // return false, which cancels the submit when it is called from onsubmit or from Save
            // and Close.
            pageController.Write("    if(!checkFormFieldInformation(document.getElementById('PARAMETER_FORM_SAVE').NAME,\"" + pageController.GetLabel("ApplicationFormAlertNullName") + "\",\"" + pageController.GetLabel("ApplicationFormAlertSpaceName") + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError") + "\"))");
            pageController.Write("    {");
            pageController.Write("        return false;");
            pageController.Write("    }");
            pageController.Write("    // Checking of the description");
            pageController.Write("    if(!checkFormFieldInformation(document.getElementById('PARAMETER_FORM_SAVE').DESCRIPTION,\"" + pageController.GetLabel("ApplicationFormAlertNullDesc") + "\",\"" + pageController.GetLabel("ApplicationFormAlertSpaceDesc") + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError") + "\"))");
            pageController.Write("    {");
            pageController.Write("        return false;");
            pageController.Write("    }");
            pageController.Write("    return true;");
            pageController.Write("}");
            // Functions for the javascript
            pageController.Write("function checkParamDefaultData(oField){");
            // checkParamDefaultData is bound to the REQUIRED checkbox. Ticking it disables and
            // unticks DEFAULT, and since a disabled checkbox is not posted, the server then stores
            // DEFAULT as "N".
            pageController.Write("\tif (oField.checked){");
            pageController.Write("\t\tdocument.getElementById('PARAMETER_FORM_SAVE').DEFAULT.disabled=true;");
            pageController.Write("\t\tdocument.getElementById('PARAMETER_FORM_SAVE').DEFAULT.checked=false;");
            pageController.Write("\t} else{");
            pageController.Write("\t\tdocument.getElementById('PARAMETER_FORM_SAVE').DEFAULT.disabled=false;");
            pageController.Write("\t}");
            pageController.Write("}");
            
            // On confirmation, removeParam sets DEL_REQUEST to Y and calls form.submit(). That
            // call does not fire onsubmit, so the PARAM_* hidden fields keep the values written at
            // render time, and the server's existence check uses the stored name in PARAM_NAME
            // rather than whatever is typed in NAME.
            pageController.Write("function removeParam() {");
            pageController.Write("  $.confirm( ");
            // Both labels pass through StringsHelper.FormatUnicodeStringToHexa before being placed
            // inside the JavaScript string literals given to $.confirm.
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ApplicationFormAlertDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ ");
            pageController.Write("           document.getElementById('PARAMETER_FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("           document.getElementById('PARAMETER_FORM_SAVE').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ } ");
            pageController.Write("\t);");
            pageController.Write("}");
            pageController.Write("</script>");

            if (saveRequest)
            {
                // Get info on whether the parameter being created already exists in the application.
                bool redundantParameter;
                try
                {
                    // Existence is tested by name for every mode, including update. If the lookup
                    // throws, the error message uses the parameter name as both its title and its
                    // description.
                    redundantParameter = applicationsManager.ParameterExists(applicationId, paramName);
                }
                catch (Exception e)
                {
                    pageController.WriteErrorMessage(paramName, paramName, e);
                    return;
                }

                // Verify that we aren't creating a parameter that already exists.
                if (forAdd && redundantParameter == true)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorParameterDuplicated"));
                    return;
                }

                // Verify that we aren't deleting a parameter that does not exist.
                if (forDel && redundantParameter == false)
                {
                    // Deletion is rejected when no parameter with the posted name exists. The
                    // later removal itself uses the number, not the name.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
                }

                // Verify if the new parameter name is unique
                if (forUpdate)
                {
                    bool isParameterUnique;
                    try
                    {
                        // The number is passed along with the name to IsParameterUnique. A false
                        // result stops the save with the not-unique message, and nothing is
                        // written.
                        isParameterUnique = applicationsManager.IsParameterUnique(applicationId, paramName, paramNumber);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        return;
                    }

                    // If parameter name is not unique
                    if (!isParameterUnique)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordParameterName")));
                        return;
                    }
                }

                if (forDel)
                {
                    // Remove the parameter
                    try
                    {
                        // Removal is by application and number only. After it, forDel skips the
                        // reload below and the dialog is closed by the forDel branch further down.
                        applicationsManager.RemoveParameterCore(applicationId, paramNumber);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        DataRow dataRow;

                        // Create a new parameter for the "applicationId"
                        if (forAdd)
                        {
                            // On add, GetEmptyParameter supplies a dataset holding the
                            // APPLICATION_PARAMETERS table. The new row stays detached while it is
                            // filled and is only added to the table after all columns are set.
                            dataSet = applicationsManager.GetEmptyParameter();
                            dataRow = dataSet.Tables["APPLICATION_PARAMETERS"].NewRow();
                        }
                        else
                        {
                            // The row is loaded by application and number, and Rows[0] must exist.
                            // With NUM_PARAM 0 this path runs, but because forUpdate is false no
                            // column is assigned, and UpdateParameterCore still receives the
                            // unchanged row.
                            dataSet = applicationsManager.GetParameter(applicationId, paramNumber, new string[] { "ID_APPLICATION", "NUM_PARAM", "DESCRIPTION", "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" });
                            dataRow = dataSet.Tables["APPLICATION_PARAMETERS"].Rows[0];
                        }

                        // Define an identifier for the parameter (incremental)
                        if (forAdd)
                        {
                            // The new number comes from GetNewParameterNumber before the row joins
                            // the table, and it is read back into paramNumber further down.
                            dataRow["NUM_PARAM"] = applicationsManager.GetNewParameterNumber(applicationId);
                        }

                        if (forAdd || forUpdate)
                        {
                            // For web-service applications only DESCRIPTION is written. On an
                            // update the other columns keep their loaded values; on an add they
                            // stay unassigned apart from NUM_PARAM.
                            if (!isWsAuto)
                            {
                                dataRow["ID_APPLICATION"] = applicationId;
                                dataRow["NAME"] = paramName;
                                dataRow["DESCRIPTION"] = paramDescription;
                                dataRow["ID_DATATYPE"] = paramDataType;
                                dataRow["DIRECTION"] = paramDirection;
                                // Any value other than "Y", including a missing checkbox, is
                                // stored as "N". An unchecked or disabled checkbox is not posted
                                // at all. Once the parameter is in use, REQUIRED is kept as loaded.
                                dataRow["DEFAULT"] = @default == "Y" ? "Y" : "N";
                                if (forAdd || nbUtilization <= 0)
                                {
                                    dataRow["REQUIRED"] = required == "Y" ? "Y" : "N";
                                }
                            }
                            else
                            {
                                dataRow["DESCRIPTION"] = paramDescription;
                            }
                        }

                        // If new record, new datarow
                        if (forAdd)
                        {
                            dataSet.Tables["APPLICATION_PARAMETERS"].Rows.Add(dataRow);
                        }

                        // paramNumber is refreshed from the row so that the redirect form below
                        // reopens the parameter just created. It becomes -1 if the column has no
                        // value.
                        paramNumber = DataAccess.GetInt32FieldValue(dataRow, "NUM_PARAM", -1);

                        // Validate the operation, contact the server
                        applicationsManager.UpdateParameterCore(dataSet);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        // dataSet can still be null here, because the exception may be thrown
                        // before either retrieval assigns it.
                        dataSet?.Dispose();
                        return;
                    }

                    // Release memory
                    dataSet.Dispose();
                }

                //Closing the dialog
                if (forDel || close)
                {
                    // Refresh the page and Close the dialog
                    pageController.Write("<script>");
                    // After a delete or a Save and Close, the parent list refreshes and the dialog
                    // closes. The return ends the response without rendering the form.
                    pageController.Write("  window.parent.$WFD_SHOW_LIST_APPLICATION_PARAMS_DOC.refreshPage();");
                    // Close the dialog form
                    pageController.Write("  window.parent.$WFD_APPLICATION_LVL3.dialog('close') ;");
                    pageController.Write("</script>");
                    return;
                }

                // Refresh the page and Display the page to modify the saved parameter
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"PARAM_FORM_REDIR\" action=\"" + pageController.ScriptPath + "\" >", false);
                // After a plain Save, this hidden form re-posts to the same script without
                // SAVE_REQUEST, so the dialog reloads the saved parameter in edit mode under its
                // possibly new number. Execution continues past this block, so the edit form below
                // is still written, but the script submits the redirect immediately.
                pageController.RegisterHiddenField("QUERY", "APPLICATION_PARAMETERS_FORM");
                pageController.RegisterHiddenField("ID_APPLICATION", applicationId);
                pageController.RegisterHiddenField("NUM_PARAM", paramNumber);
                pageController.RegisterHiddenField("NB_UTILIZATION", nbUtilization);
                pageController.Write("</form>");
                pageController.Write("<script>");
                pageController.Write("  window.parent.$WFD_SHOW_LIST_APPLICATION_PARAMS_DOC.refreshPage();");
                pageController.Write("  document.getElementById('PARAM_FORM_REDIR').submit();");
                pageController.Write("</script>");
            }

            // The onload handler focuses NAME, which depends on the form keeping the id
            // PARAMETER_FORM_SAVE.
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"document.getElementById('PARAMETER_FORM_SAVE').NAME.focus();\">");
            // Title
            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + (forAdd ? pageController.GetLabel("ApplicationParameterFormWinTitleAdd") : pageController.GetLabel("ApplicationParameterFormWinTitleEdit")) + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");


            // Retrieve the parameter dataset (when the parameter exist and doesn't yet be deleted)
            if (paramExist && !forDel)
            {
                try
                {
                    // The stored values replace the values just posted, so the form always shows
                    // what the database holds. This is also the only place defaultData gets a
                    // value.
                    dataSet = applicationsManager.GetParameter(applicationId, paramNumber, new string[] { "NUM_PARAM", "NAME", "DESCRIPTION", "ID_DATATYPE", "DIRECTION", "REQUIRED", "DEFAULT" });
                }
                catch (Exception e)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }

                // Retrieve a row from the dataset of the parameter
                DataRow dataRow = dataSet.Tables[0].Rows[0];
                paramName = DataAccess.GetStringFieldValue(dataRow, "NAME");
                paramDescription = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION");
                paramDataType = DataAccess.GetStringFieldValue(dataRow, "ID_DATATYPE");
                paramDirection = DataAccess.GetStringFieldValue(dataRow, "DIRECTION");
                required = DataAccess.GetStringFieldValue(dataRow, "REQUIRED");
                defaultData = DataAccess.GetStringFieldValue(dataRow, "DEFAULT");

                //Release memory
                dataSet.Dispose();
            }
            else
            {
                // For an add, or after a delete, paramNumber is reset to -1 so that the next
                // submit of this form is treated as an add.
                paramNumber = -1;
            }

            // Display the main form for the parameter edition
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"PARAMETER_FORM_SAVE\" action=" + pageController.ScriptPath + " onsubmit=\"javascript:document.getElementById('PARAMETER_FORM_SAVE').PARAM_NAME.value=document.getElementById('PARAMETER_FORM_SAVE').NAME.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DESCRIPTION.value=document.getElementById('PARAMETER_FORM_SAVE').DESCRIPTION.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DATATYPE.value=document.getElementById('PARAMETER_FORM_SAVE').ID_DATATYPE.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DIRECTION.value=document.getElementById('PARAMETER_FORM_SAVE').DIRECTION.value;return verifParameter();\">", false);
            // The onsubmit handler copies NAME, DESCRIPTION, ID_DATATYPE and DIRECTION into the
            // PARAM_* hidden fields and then returns verifParameter(). The server reads only the
            // PARAM_* names, and the script copies the values even from inputs that are disabled
            // and therefore not posted themselves.
            pageController.RegisterHiddenField("QUERY", "APPLICATION_PARAMETERS_FORM");
            pageController.RegisterHiddenField("ID_APPLICATION", applicationId);
            pageController.RegisterHiddenField("NUM_PARAM", paramNumber);
            pageController.RegisterHiddenField("DEL_REQUEST", "");
            // Because SAVE_REQUEST is always posted as "Y", every submit of this form goes through
            // the save branch.
            pageController.RegisterHiddenField("SAVE_REQUEST", "Y");
            pageController.RegisterHiddenField("CLOSE", "");
            pageController.RegisterHiddenField("NB_UTILIZATION", nbUtilization);
            pageController.RegisterHiddenField("PARAM_NAME", paramName);
            // PARAM_DESCRIPTION starts empty here and is filled only by the onsubmit or Save and
            // Close scripts. A submit through removeParam therefore posts it empty.
            pageController.RegisterHiddenField("PARAM_DESCRIPTION", "");
            pageController.RegisterHiddenField("PARAM_DATATYPE", paramDataType);
            pageController.RegisterHiddenField("PARAM_DIRECTION", paramDirection);


            // Specify forbidden statements
            bool allowedRemoveButton = false;
            bool forbiddenButton = false;
            bool disabledText = false;
            if (paramExist)
            {
                // Both rights are looked up by name for an existing parameter. Removal
                // additionally requires a non web-service application, and a new parameter always
                // gets the save buttons and editable fields.
                allowedRemoveButton = !isWsAuto && applicationsManager.CanRemoveParameter(applicationId, paramName);
                forbiddenButton = !applicationsManager.CanUpdateParameter(applicationId, paramName);
                // disabledText and forbiddenButton come from the same call with the same sense.
                // While updates are allowed, the text fields and the save buttons are enabled.
                disabledText = !applicationsManager.CanUpdateParameter(applicationId, paramName);
            }
            else
            {
                allowedRemoveButton = false;
                forbiddenButton = false;
                disabledText = false;
            }

            // Build the screen
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
            pageController.Write("<div class=\"DivContentBody\">");
            pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");

            // Application Parameter Name
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormName") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><input class=\"InputText\" type=\"text\" name=\"NAME\" id=\"APPLICATION_PARAMETER_NAME\" onkeyup=\"validateNameWithXmlRules(this.id, '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowNameDoesntFollowXmlRules")) + "'" + (isEformsDotAspx ? ", false" : string.Empty) + ")\" MAXLENGTH=\"64\" value=\"" + pageController.Server.HtmlEncode(paramName) + "\"", false);
            // NAME is disabled either when the update right is denied or when the application is a
            // web-service one. DESCRIPTION below depends only on the update right, which matches
            // the save branch writing only the description for web-service applications.
            if ((paramExist && disabledText) || isWsAuto)
            {
                pageController.Write("disabled", false);
            }
            pageController.Write("/></td>");
            pageController.Write("</tr>");

            // Application Parameter Description
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormDescription") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><input class=\"InputText\" type=\"text\" name=\"DESCRIPTION\" MAXLENGTH=\"255\" value=\"" + pageController.Server.HtmlEncode(paramDescription) + "\"", false);
            if (paramExist && disabledText)
            {
                pageController.Write("disabled", false);
            }
            pageController.Write("/></td>");
            pageController.Write("</tr>");

            // Application Parameter Datatype
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormType") + "</span></td>");
            // The type select is disabled when updates are denied or the application is a
            // web-service one. The selected value still reaches the server through PARAM_DATATYPE.
            pageController.Write("<td class=\"CellValue\"><select class=\"Select\" name=\"ID_DATATYPE\" " + (disabledText || isWsAuto ? "disabled" : "") + ">", false);

            // Retrieve a dataset of all datatypes
            DataSet dataSetDataTypes = null;
            try
            {
                // Data types are fetched in the current user's language code, upper-cased. If that
                // call fails, the method stops after the error message, leaving the select
                // unclosed.
                dataSetDataTypes = applicationsManager.GetDataTypes(pageController.CurrentUserIdentity.LanguageCode.ToUpper());
            }
            catch (Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);

                //Release memory
                dataSetDataTypes?.Dispose();
                return;
            }

            // The stored or posted paramDataType is passed as the value to preselect among the
            // ID_DATATYPE options.
            pageController.BuildSelectOptions(dataSetDataTypes.Tables[0], "ID_DATATYPE", "DESCRIPTION", paramDataType);

            //Release memory
            dataSetDataTypes.Dispose();

            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            // Application Parameter Direction
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormDirection") + "</span></td>");
            // IN, OUT and INOUT are the values stored in DIRECTION. Each option's text combines a
            // value label with an explanatory label in parentheses.
            var directionList = new KeyedList() { { "IN", pageController.GetLabel("ApplicationParameterFormDirValIn") + " (" + pageController.GetLabel("ApplicationParameterFormDirectionIn") + ")" }, { "OUT", pageController.GetLabel("ApplicationParameterFormDirValOut") + " (" + pageController.GetLabel("ApplicationParameterFormDirectionOut") + ")" }, { "INOUT", pageController.GetLabel("ApplicationParameterFormDirValInOut") + " (" + pageController.GetLabel("ApplicationParameterFormDirectionInOut") + ")" } };
            pageController.Write("<td class=\"CellValue\"><select class=\"Select\" name=\"DIRECTION\"" + (disabledText || isWsAuto ? "disabled" : "") + ">", false);
            pageController.BuildSelectOptions(directionList, paramDirection);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            // Application Parameter Required
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormRequired") + "</span></td>");
            // When nbUtilization is above 0, REQUIRED is shown as plain text and no checkbox is
            // posted. The save branch keeps the stored REQUIRED in that case, because it assigns
            // REQUIRED only for an add or when nbUtilization is 0 or less.
            if (nbUtilization > 0)
            {
                // For editing
                pageController.Write("<td class=\"CellValue\" ><span class=\"Label\">" + (required == "Y" ? pageController.GetLabel("ApplicationParameterFormRequiredY") : pageController.GetLabel("ApplicationParameterFormRequiredN")) + "</span></td>");
            }
            else
            {
                // For adding
                pageController.Write("<td class=\"CellValue\" ><input class=\"CheckBox\" type=\"CheckBox\" name=\"REQUIRED\" value=\"Y\"" + (required == "Y" ? "checked=\"checked\"" : "") + "\" onclick=\"checkParamDefaultData(this)\" " + (isWsAuto ? "disabled" : "") + "/></td>");
            }
            pageController.Write("</tr>");

            // Application Parameter Default
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ApplicationParameterFormDefault") + "</span></td>");
            // DEFAULT renders disabled whenever the required value at render time is "Y", which
            // mirrors what checkParamDefaultData does on the client.
            pageController.Write("<td class=\"CellValue\"><input class=\"CheckBox\" type=\"CheckBox\" name=\"DEFAULT\" value=\"Y\"" + (defaultData == "Y" ? "checked=\"checked\"" : "") + "\" " + (required == "Y" ? "disabled" : "") + "/></td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            // Footer
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // The Delete button appears only for an existing parameter, and it is disabled unless
            // allowedRemoveButton is true.
            if (paramExist)
            {
                if (allowedRemoveButton)
                {
                    // Button Delete
                    pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ApplicationParameterFormPageDelete") + "\" onclick=\"removeParam();\" />", false);
                }
                else
                {
                    // Button Delete disabled
                    pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ApplicationParameterFormPageDelete") + "\" disabled/>", false);
                }
            }


            // Close shuts the parent dialog directly, without posting the form, so unsaved changes
            // are discarded.
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ApplicationParameterListPageClose") + "\"onclick=\" window.parent.$WFD_APPLICATION_LVL3.dialog('close'); \"></input>", false);
            // Button Save
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ApplicationParameterFormPageSave") + "\" " + (forbiddenButton ? "disabled" : "") + "/>", false);
            // Button Save and Close
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ApplicationParameterFormPageSaveClose") + "\" onclick=\"if(verifParameter()!=false){document.getElementById('PARAMETER_FORM_SAVE').PARAM_NAME.value=document.getElementById('PARAMETER_FORM_SAVE').NAME.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DESCRIPTION.value=document.getElementById('PARAMETER_FORM_SAVE').DESCRIPTION.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DATATYPE.value=document.getElementById('PARAMETER_FORM_SAVE').ID_DATATYPE.value;document.getElementById('PARAMETER_FORM_SAVE').PARAM_DIRECTION.value=document.getElementById('PARAMETER_FORM_SAVE').DIRECTION.value;document.getElementById('PARAMETER_FORM_SAVE').CLOSE.value='Y';document.getElementById('PARAMETER_FORM_SAVE').submit()};\" " + (forbiddenButton ? "disabled" : "") + "/>", false);

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
