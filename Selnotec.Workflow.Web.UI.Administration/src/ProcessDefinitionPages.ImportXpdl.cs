/*
 * Renders and handles the administration dialog for importing a workflow process from an uploaded
 * XPDL file. ImportXpdl first reads the request options and checks the caller's rights. On a post
 * that flags an upload and carries a file, it parses the XML and hands it to
 * ProcessXpdlManager.ImportProcessFromXpdl, which returns a Hashtable holding either an "Error"
 * text or the new process id and version. A parse failure, an import failure or a returned error
 * writes an error block and returns. Otherwise, and on a first visit, the same method writes the
 * upload form, whose hidden fields post the folder, process, version and merge options back to it.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Configuration;

using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;


namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDefinitionPages
    {
        #region Import
        /// <summary>
        /// Import a process from a XPDL file
        /// </summary>
        /// <param name="pageController">The page controller. Contains all services necessary to develop HTML pages.</param>
        public static void ImportXpdl(PageController pageController)
        {
            // We get the parameters     
            bool global = false;
            // Both flags default to false and are only read from the request when the caller is
            // allowed to set them, so a posted value from anyone else is ignored.
            bool missingUsers = false;

            // True only when the AdministrationRestrictManagerToModifyGlobalParticipant setting is
            // exactly "Y" and the caller is not an administrator; with the setting absent or any
            // other value, every caller counts as allowed here.
            bool isNotAdministrator = System.Configuration.ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y" &&
                                    pageController.CurrentUserIdentity.IsAdministrator == false;

            // Each boolean option is true only for the exact text "Y". An unchecked checkbox posts
            // nothing, so its option reads as false.
            string queryParameter   = pageController.GetHttpParameter("QUERY");
            bool   upload           = pageController.GetHttpParameter("UPLOAD") == "Y";
            bool   merge            = pageController.GetHttpParameter("MERGE") == "Y";
            bool   withVersionNumber= pageController.GetHttpParameter("PROCESS_VERSION_NUMBER") == "Y";
            bool   toBeAddedToParticipant = pageController.GetHttpParameter("ADD_SELF_TO_PARTICIPANT") == "Y";

            // A value of -1 means the parameter was absent or unusable. For example, ID_PROCESS of
            // -1 means no existing process is targeted, and the process-folder check below is
            // skipped.
            int idFolderParameter         = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            int idProcessParameter        = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int versionParameter          = pageController.GetInt32HttpParameter("VERSION", -1);
                
            // This is null on the first GET of the dialog and when the posted form carries no
            // XPDL_FILE part, so the import branch below is skipped.
            System.Web.HttpPostedFile _XPDL_FILE = pageController.Request.Files["XPDL_FILE"];

            if (pageController.CurrentUserIdentity.IsAdministrator)
            {
                // GLOBAL_PARTICIPANT is honoured for administrators only, even though the form
                // always posts the checkbox name.
                global = pageController.GetHttpParameter("GLOBAL_PARTICIPANT") == "Y";
            }
            if (!isNotAdministrator)
            {
                // MISSING_USERS is honoured unless the restriction setting is on and the caller is
                // not an administrator, matching the disabled state of that checkbox in the form.
                missingUsers = pageController.GetHttpParameter("MISSING_USERS") == "Y";
            }

            // We do not grant access to users who are not managers nor members
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // The users who are not managers cannot import a process in the global folder also,
                // nor replace a process of a folder they do not manage
                if (!pageController.CurrentUserIdentity.IsProcessFolderManager ||
                   !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(idFolderParameter) ||
                   (idProcessParameter != -1 && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(idProcessParameter))))
                {
                    // Reached when a non-administrator is not a process folder manager, or does
                    // not manage the target folder, or targets an existing process whose folder,
                    // looked up in the database, they do not manage. Nothing is imported or
                    // rendered after this message.
                    pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleSecurity"),
                            pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }

            // DataSource instance
            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // If the user has selected a file to import we do the process import
            if (upload && _XPDL_FILE != null)
            {
                // The document is filled from the uploaded stream and then passed whole to the
                // import call.
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the uploaded file.
                xDoc.XmlResolver = null;
                Hashtable htReturn;
          
                // Any failure while reading or parsing the upload, such as malformed XML, writes
                // the generic importing error and returns before the page header is built.
                try
                {
                    // we get the uploaded XPDL file
                    StreamReader sr = new StreamReader(_XPDL_FILE.InputStream);

                    // we load the file to a XMLDocument
                    xDoc.Load(sr);
                }
                catch
                {
                    // The error blocks carry inline styles, because they are written without the
                    // page header and its stylesheets.
                    pageController.Write("<div class=\"PageErrorTitle\" style=\"font-family: Arial, 'Helvetica Neue'; font-size:18px; margin:10px; letter-spacing:-0.03em; word-wrap:break-word;\">" + pageController.GetLabel("ErrorTitleImporting") + "</div>");
                    pageController.Write("<div class=\"PageErrorMsg\" style=\" font-family: Arial, 'Helvetica Neue';font-size:12px;border:1px #DEDEDE solid; padding:10px; margin:10px; word-wrap:break-word;\">" + pageController.GetLabel("ErrorDescriptionImporting") + "</div>");
                    return;
                }
                // The inner catch handles exceptions raised while building the arguments or during
                // the import itself. The outer handler covers exceptions thrown while that inner
                // catch writes its output.
                try
                {
                    // we import the document
                    try
                    { 
                        // Settings travel both in this extra parameter table and as a direct
                        // argument to the import call.
                        Hashtable parameters = new Hashtable();
                        parameters["Settings"] = pageController.Settings;

                        // The caller's choices are passed through together with identity,
                        // settings, labels, column size, name restriction, file storage method and
                        // the physical WebForms folder. The result is read below for the keys
                        // "Error", "ID_PROCESS" and "VERSION".
                        htReturn = processXpdlManager.ImportProcessFromXpdl(idFolderParameter,
                                                                            idProcessParameter,
                                                                            versionParameter,
                                                                            merge,
                                                                            xDoc,
                                                                            global,
                                                                            missingUsers,
                                                                            withVersionNumber,
                                                                            toBeAddedToParticipant,
                                                                            pageController.CurrentUserIdentity,
                                                                            pageController.Settings,
                                                                            Helper.GetImportXpdlLabels(pageController),
                                                                            pageController.PortalDefaultProcessDataColumnSize,
                                                                            pageController.AdministrationRestrictNamesToAnsi,
                                                                            pageController.ApplicationDefaultProcessDataFileStorageMethod,
                                                                            pageController.Server.MapPath("~/WfApps/WebForms"),
                                                                            parameters);
                    }
                    catch (Exception eProcessImport)
                    {
                        // The exception's Source is shown as the title and its Message as the
                        // body, and the method stops without rendering the form.
                        pageController.Write("<div class=\"PageErrorTitle\" style=\"font-family: Arial, 'Helvetica Neue'; font-size:18px; margin:10px; letter-spacing:-0.03em; word-wrap:break-word;\">" + eProcessImport.Source + "</div>");
                        pageController.Write("<div class=\"PageErrorMsg\" style=\" font-family: Arial, 'Helvetica Neue';font-size:12px;border:1px #DEDEDE solid; margin:10px; padding:10px; word-wrap:break-word;\">" + eProcessImport.Message + "</div>");
                        return;
                    }
                }
                catch (Exception eXpdlManager)
                {
                    // if an error occurred while importing the document
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleImporting"),
                         eXpdlManager.Message);
                    // Unlike the blocks above, this path uses WriteErrorMessage with a localized
                    // title.
                    return;
                }

                // If an error was sent back
                if (htReturn.Contains("Error"))
                {
                    // The returned error text is split at its first period: the part before it
                    // becomes the title and the rest becomes the message. For example, "Import
                    // failed. Folder missing" gives the title "Import failed" and the message "
                    // Folder missing".
                    pageController.Write("<div class=\"PageErrorTitle\" style=\"font-family: Arial, 'Helvetica Neue'; font-size:18px; margin:10px; letter-spacing:-0.03em; word-wrap:break-word;\">" + htReturn["Error"].ToString().Substring(0, htReturn["Error"].ToString().IndexOf(".", StringComparison.Ordinal))+ "</div>");
                    pageController.Write("<div class=\"PageErrorMsg\" style=\" font-family: Arial, 'Helvetica Neue';font-size:12px;border:1px #DEDEDE solid; margin:10px; padding:10px; word-wrap:break-word;\">" + htReturn["Error"].ToString().Substring(htReturn["Error"].ToString().IndexOf(".", StringComparison.Ordinal)+1) + "</div>");                   
                    // Returning here keeps the form from being rendered under the error.
                    return;
                }

                // If everything goes all right
                pageController.Write("<script>");
                // On success, this tells the hosting window to navigate to the imported process
                // and version. Because of the null-conditional, a missing key leaves an empty
                // argument in the script. Execution then continues, and the form is written after
                // this script.
                pageController.Write("window.parent.redir(" + htReturn["ID_PROCESS"]?.ToString() + "," + htReturn["VERSION"]?.ToString() + ");");
                pageController.Write("</script>");
            }
            
            // Header of start-up

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessImportHeaderTitle"), false, false, true, "HTML 5", false, true, true, "");

            // JS
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            // CSS
            pageController.Write("<style>");
            // A transparent background lets the dialog blend into the iframe host, as the
            // dialog-iframe-body class on the body also suggests.
            pageController.Write("html { background-color:transparent!important; }");
            pageController.Write("</style>");

            pageController.Write("<script type=\"text/javascript\">");
            // verifImportFile runs before submit. It passes the file input and four localized
            // messages to checkImportFileInformation. A false result cancels the post; otherwise
            // it shows the loading indicator and lets the submit go on.
            pageController.Write("function verifImportFile() {");

            // We check that everything is entered (name, file)
            pageController.Write("  if(!checkImportFileInformation(document.getElementById('FORM_IMPORT_XPDL').XPDL_FILE,\"" + pageController.GetLabel("ProcessImportAlertNullName") + "\",\"" + pageController.GetLabel("ProcessImportAlertValidName") + "\",\"" + pageController.GetLabel("ProcessImportAlertValidPath") + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError") + "\"))");
            pageController.Write("  {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            // Showing the indicator here gives feedback while the upload and import run on the
            // server.
            pageController.Write("  document.getElementById('processImportLoading').style.display = 'inline-block';");
            pageController.Write("  return true;");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter dialog-iframe-body\">");
            // The submit handler switches the form encoding to multipart/form-data before
            // validating, which is needed for the file to reach Request.Files. The form posts back
            // to the same script.
            pageController.Write("<form method=\"POST\" id=\"FORM_IMPORT_XPDL\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"getElementById('FORM_IMPORT_XPDL').encoding='multipart/form-data'; return verifImportFile();\">", false);

            // Content
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
            // This wrapper and the one written before it are closed by the two div closings after
            // the content table.
            pageController.Write("<div class=\"DivContentBody\">");
            pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");

            // Form main parameters

            pageController.RegisterHiddenField("QUERY", queryParameter);
            // These hidden fields carry the folder, process, version and merge values back on the
            // post, so the import uses the same target the dialog was opened with. UPLOAD is
            // always "Y", so the next post takes the import branch whenever a file is attached.
            pageController.RegisterHiddenField("ID_FOLDER", idFolderParameter);
            pageController.RegisterHiddenField("ID_PROCESS", idProcessParameter);
            pageController.RegisterHiddenField("VERSION", versionParameter);
            pageController.RegisterHiddenField("MERGE", merge ? "Y" : "N");
            pageController.RegisterHiddenField("UPLOAD", "Y");
            // ENCTYPE repeats the multipart encoding as a posted value; the encoding itself is set
            // on the form by the submit handler.
            pageController.RegisterHiddenField("ENCTYPE", "multipart/form-data");

            pageController.Write("<tr class=\"Row\">");

            // File
            pageController.Write("<td class=\"CellLabel" + (pageController.CurrentUserIdentity.IsAdministrator ? " CellLabelPaddingBottom" : "")+ "\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldFile") + "</span>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellValue" + (pageController.CurrentUserIdentity.IsAdministrator ? " CellLabelPaddingBottom" : "") + "\" colspan=\"2\">");
            // The input name must match the "XPDL_FILE" key read from Request.Files at the top of
            // the method.
            pageController.Write("<input type=\"file\" class=\"InputFile\" size=\"50\" name=\"XPDL_FILE\">");

            pageController.Write("</td>");

            pageController.Write("</tr>");

            // Checkboxes (global, missing users, version, add self)
            if (pageController.CurrentUserIdentity.IsAdministrator)
            {
                // All four options are enabled for administrators, and the server reads all of
                // them from the post.
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" width=\"90\">");
                // empty cell
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellValue\" colspan=\"2\">");

                pageController.Write("<table>");

                pageController.Write("<tr>");
                // The checkbox values are "Y" to match the equality tests that read them at the
                // top of the method.
                pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" name=\"GLOBAL_PARTICIPANT\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldGlobal") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                    pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" name=\"MISSING_USERS\" value=\"Y\"></td>");
                    pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldDirectory") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" name=\"PROCESS_VERSION_NUMBER\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldVersion") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                // Adding the importing user to the participant starts checked, so the option is on
                // unless the user clears it.
                pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" checked name=\"ADD_SELF_TO_PARTICIPANT\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelAddSelf") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("</table>");

                pageController.Write("</td></tr>");
            }
            else
            {
                // Participant
                pageController.Write("<tr class=\"Row\">");
                // For non-administrators the row gets a Participant label, and the global option
                // is shown disabled; a disabled input is not posted, and the server ignores it
                // anyway.
                pageController.Write("<td class=\"CellLabel\" width=\"90\">");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldParticipant") + "</span>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellValue\" colspan=\"2\">");

                pageController.Write("<table>");

                pageController.Write("<tr>");
                pageController.Write("<td><input type=\"checkbox\" disabled class=\"CheckBox\" name=\"GLOBAL_PARTICIPANT\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldGlobal") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                // The missing-users box is disabled only when the restriction setting applies,
                // mirroring the isNotAdministrator check that decides whether MISSING_USERS is
                // read.
                pageController.Write("<td><input type=\"checkbox\" " + (isNotAdministrator == true ? " disabled " : "") + "class=\"CheckBox\" name=\"MISSING_USERS\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldDirectory") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                // The version and add-self options stay enabled for non-administrators, and their
                // posted values are always read.
                pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" name=\"PROCESS_VERSION_NUMBER\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelFieldVersion") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("<tr>");
                pageController.Write("<td><input type=\"checkbox\" class=\"CheckBox\" checked name=\"ADD_SELF_TO_PARTICIPANT\" value=\"Y\"></td>");
                pageController.Write("<td><span class=\"Label\">" + pageController.GetLabel("ProcessImportMainPanelAddSelf") + "</span></td>");
                pageController.Write("</tr>");

                pageController.Write("</table>");

                pageController.Write("</td></tr>");
            }

            // This closes the content table, and the two div closings after it close the body
            // wrappers.
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            // Footer
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");

            pageController.Write("<div style=\"float:right;\">");
            // verifImportFile reveals this indicator by id when validation passes.
            pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" id=\"processImportLoading\"/>");
            // The submit button's name, IMPORT, is not read by the handler; the hidden UPLOAD
            // field and the attached file decide whether an import runs.
            pageController.Write("<input class=\"Button\" type=\"submit\" name=\"IMPORT\" value=\"" + pageController.GetLabel("ProcessImportFooterButtonImport") + "\"></input>", false);
            pageController.Write("</div>");

            pageController.Write("</td></tr>");
            pageController.Write("</table>");
            // This div closing comes after the footer table.
            pageController.Write("</div>");

            // End
            pageController.Write("</form>");
            // The body and html closings end the document opened by BuildHtmlHeader.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
        #endregion
    }
}
