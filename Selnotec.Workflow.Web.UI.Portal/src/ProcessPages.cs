/*
 * Renders two pages that launch a workflow request. ProcessStart reads HTTP parameters and loads
 * the process definition by id or name. It checks that the effective user may launch it, creates
 * the request, and writes a self-submitting hidden form that posts back to the same script to open
 * either the first activity to do or the process instance form. ProcessStartRemote serves external
 * callers: it accepts only subflow processes whose access level is PUBLIC or API, and it builds
 * the instance context from posted XML or from HTTP values and uploaded files. It verifies that
 * every input parameter is present, creates the request, then answers with plain text or posts the
 * ids to BACKURL_SUBMIT. Remote failures go through RemoteError, which either writes an error page
 * or posts title and description to BACKURL_ERROR through PostErrorData.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.UI;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static page handlers with no shared state; each call builds its own managers from
    /// the controller's database provider name and connection string.
    /// </summary>
    public class ProcessPages
    {

        #region Pages : ProcessStart.aspx

        /// <summary>
        /// Handles the interactive launch. After writing the page head, each failed lookup or
        /// permission check writes an error message and returns at once, so no request is created.
        /// </summary>
        public static void ProcessStart(PageController pageController)
        {
            int iProcessInstanceId;
            // The -1 defaults are carried unchanged into the hidden redirect fields, so the next
            // page sees the same filter and delegator values it would have read here.
            int iFilterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int idUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            // A process may be requested by ID_PROCESS, by PROCESS name, or both; GetProcess
            // receives both and decides which one matches.
            int iIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string idProcessName = pageController.GetHttpParameter("PROCESS", String.Empty);
            string sTest = pageController.GetHttpParameter("TEST", String.Empty);
            // Only the exact value "Y" turns auto launch on; a missing parameter or any other
            // value, including lowercase "y", leaves it off.
            bool bAutoLaunchActivity = pageController.GetHttpParameter("AUTO_LAUNCH_ACTIVITY", "N").Equals("Y");

            // These five back-navigation values are only forwarded in the branch that opens an
            // activity; the process-instance-form redirects do not carry them.
            string sBackUrlSubmit = pageController.GetHttpParameter("BACKURL_SUBMIT", String.Empty);
            string sBackUrlCancel = pageController.GetHttpParameter("BACKURL_CANCEL", String.Empty);
            string sFormBgcolor = pageController.GetHttpParameter("FORM_BGCOLOR", String.Empty);
            string sBackTargetSubmit = pageController.GetHttpParameter("BACKTARGET_SUBMIT", String.Empty);
            string sBackTargetCancel = pageController.GetHttpParameter("BACKTARGET_CANCEL", String.Empty);
            ProcessManager processManager = new ProcessManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            WorkflowsManager workflowManager = new WorkflowsManager(pageController.Settings, null);
            // In delegation mode the effective user is the delegated one, and this id drives both
            // the requester identity and the next-actions lookup below.
            int id_user = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;
            // PAGE SHELL
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false);
            pageController.Write("<body>");

            // The fourth argument is true only when TEST is exactly "Y" or "N"; an empty or other
            // TEST value passes false.
            DataSet dsProcess = processManager.GetProcess(iIdProcess, idProcessName, sTest, sTest == "Y" || sTest == "N");
            // When no row comes back, the message names the process by PROCESS if it was given,
            // otherwise by the numeric id; for example ID_PROCESS=42 with no PROCESS yields a
            // message built with 42.
            if (dsProcess.Tables["WFPROCESS"].Rows.Count == 0)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ProcessPagesErrorTitleIncorrectRequest"), string.IsNullOrEmpty(idProcessName) ? pageController.GetLabel("ProcessPagesErrorMessageTheRequestCannotBeFound", iIdProcess) : pageController.GetLabel("ProcessPagesErrorMessageTheRequestCannotBeFound", idProcessName));
                return;
            }
            // Replaces the requested id with the stored one, so a lookup by name alone still gives
            // the real id used by the permission checks and CreateRequest; a missing value becomes
            // -1.
            iIdProcess = DataAccess.GetInt32FieldValue(dsProcess.Tables["WFPROCESS"].Rows[0], "ID_PROCESS", -1);
            // Test launches need administrator or process-manager rights, and this check uses the
            // signed-in user even in delegation mode.
            if (sTest.Equals("Y") && !pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ProcessPagesErrorTitleSecurity"), pageController.GetLabel("ProcessPagesErrorMessageYouAreNotAuthorizedToLaunchThisRequest"));
                return;
            }
            // The requester check, unlike the test check above, uses the delegated identity when
            // delegation mode is on.
            if (pageController.IsDelegationMode ? !pageController.DelegatedUserIdentity.IsMemberOfProcessRequester(iIdProcess) : !pageController.CurrentUserIdentity.IsMemberOfProcessRequester(iIdProcess))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ProcessPagesErrorTitleSecurity"), pageController.GetLabel("ProcessPagesErrorMessageYouAreNotAuthorizedToLaunchThisRequest"));
                return;
            }
            WorkflowUserIdentity workflowUserIdentity = new WorkflowUserIdentity(id_user, pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // The request is created for the effective user's workflow identity, with the
            // delegated or signed-in identity as the second identity and no initial context data.
            try
            {
                // Create the process instance
                iProcessInstanceId = workflowManager.CreateRequest(iIdProcess, workflowUserIdentity, (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity), null);
            }
            catch (WorkflowException exc)
            {
                // An invalid process definition is shown with a localized label; any other
                // workflow error shows the exception's own message.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), ((int)exc.Number == (int)WorkflowException.ExceptionCode.ErrorProcessDefinitionNotValid ? pageController.GetLabel("ProcessPagesErrorMessageProcessCreateInstanceInvalidProcessDefinition") : exc.Message));
                return;
            }
            catch (Exception exc)
            {
                // Any other failure shows the label followed by the stack trace, and the exception
                // itself is also handed to the error writer.
                pageController.WriteErrorMessage(pageController.GetLabel("ProcessPagesErrorTitleError"), pageController.GetLabel("ProcessPagesErrorMessageProcesscreateinstance") + exc.StackTrace, exc);
                return;
            }

            // Update QuickView ids
            if (pageController.PortalQuickViewEnabled)
            {
                // Pushes the new instance id into the parent frame's QV_ID_PROCESS_INST field; the
                // null test keeps the script silent when the page is not inside a frame that has
                // that field.
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("  if (parent.document.getElementById('QV_ID_PROCESS_INST') != null) {");
                pageController.Write("    parent.document.getElementById('QV_ID_PROCESS_INST').value=" + iProcessInstanceId + ";");
                pageController.Write("  }");
                pageController.Write("</script>");
            }

            // MANAGE PAGES YOU FAST AND AUTO
            if (pageController.PortalProcessStartAction.Equals("PRE") || pageController.PortalProcessStartAction.Equals("AUTO") || bAutoLaunchActivity)
            {
                // Try to find the next actions to do
                RequestsFollowUpManager requestsFollowUpManager = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                // Returns the activities the effective user can act on in the new instance. Keys
                // feed ID_ACTIVITY_INST and the first value decides whether an automatic start is
                // possible.
                KeyedList activities = requestsFollowUpManager.GetRequestNextActionsToDo(id_user, iProcessInstanceId);
                //
                // START or RESUME if any activity found
                //
                if (activities.Count > 0)
                {
                    // The first entry's value is converted to an int; anything that cannot be
                    // converted becomes -1, which rules out an automatic start.
                    int iActivityInstanceId = DataAccess.GetInt32FieldValue(activities[0].ToString(), -1);
                    // Example: start action "PRE" with AUTO_LAUNCH_ACTIVITY absent gives false and
                    // opens the activity form. Start action "AUTO" with a convertible value gives
                    // true and starts the application directly.
                    bool bAutoStart = (pageController.PortalProcessStartAction.Equals("AUTO") || bAutoLaunchActivity) && (iActivityInstanceId != -1);

                    // The form posts back to the same script, and the QUERY hidden field below
                    // selects which page that next request renders.
                    pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
                    pageController.RegisterHiddenField("ID_PROCESS_INST", iProcessInstanceId);
                    // Uses the key of the first entry, not its value, as the activity instance id
                    // posted to the next page.
                    pageController.RegisterHiddenField("ID_ACTIVITY_INST", DataAccess.GetInt32FieldValue(activities.Keys[0].ToString(), -1));
                    pageController.RegisterHiddenField("FILTER_PROCESSID", iFilterProcessId);
                    pageController.RegisterHiddenField("ID_USER_DELEGATOR", idUserDelegator);
                    pageController.RegisterHiddenField("AUTO_REDIRECTED", "Y"); // Tag for back/cancel button
                    pageController.RegisterHiddenField("BACKURL_SUBMIT", sBackUrlSubmit);
                    pageController.RegisterHiddenField("BACKURL_CANCEL", sBackUrlCancel);
                    pageController.RegisterHiddenField("FORM_BGCOLOR", sFormBgcolor);
                    pageController.RegisterHiddenField("BACKTARGET_SUBMIT", sBackTargetSubmit);
                    pageController.RegisterHiddenField("BACKTARGET_CANCEL", sBackTargetCancel);
                    // An automatic start asks the next request to launch the activity's
                    // application at once (QUERY APPLICATION_START with DOACTION STARTAPP);
                    // otherwise it only shows the activity instance form.
                    if (bAutoStart)
                    {
                        pageController.RegisterHiddenField("QUERY", "APPLICATION_START");
                        pageController.RegisterHiddenField("DOACTION", "STARTAPP");
                    }
                    else
                    {
                        pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
                    }
                    pageController.Write("</form>");
                    pageController.Write("<script type=\"text/javascript\">");
                    // Specific script for bAutoLaunchActivity 
                    if (!bAutoStart && bAutoLaunchActivity)
                    {
                        // Without an automatic start, auto-launch mode sends the activity form
                        // into the WFGEN_MAIN frame instead of this frame.
                        pageController.Write("document.getElementById('FORM_REDIR').target='WFGEN_MAIN';");
                    }
                    if (bAutoLaunchActivity)
                    {
                        // This URL reopens the process instance form through the CONTEXT query and
                        // serves as the fallback for the back link when BACKURL_CANCEL cannot be
                        // used as given.
                        string redirectToProcessStartPageUrl =
                               String.Format("{0}?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&ID_PROCESS_INST={1}&FILTER_PROCESSID={2}&ID_USER_DELEGATOR={3}", pageController.ScriptPath, iProcessInstanceId, iFilterProcessId, idUserDelegator);
                        // Specific script for bAutoLaunchActivity
                        pageController.Write("if (parent.WFGEN_TOP != undefined) {");
                        // Replaces the content of the WFGEN_TOP frame, when it exists, with a
                        // minimal document holding only a back link.
                        pageController.Write("  parent.WFGEN_TOP.document.open();");
                        pageController.Write("  parent.WFGEN_TOP.document.write('<html>');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('<head>');");
                        // ReplaceJs prepares the stylesheet path for the single-quoted script
                        // string; the version is appended as a query string on default.css.
                        pageController.Write("  parent.WFGEN_TOP.document.write('<link rel=\"stylesheet\" href=\"" + Helper.ReplaceJs(pageController.CssFolderPath + "default.css?v=" + pageController.Version) + "\">');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('</head>');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('<body style=\"margin-top:16px; \">');");
                        // With BACKURL_CANCEL set, the link goes to its sanitized form, with the
                        // instance-form URL as fallback; when it is empty the link steps back in
                        // browser history.
                        pageController.Write("  parent.WFGEN_TOP.document.write('<a href=\"" + (!string.IsNullOrEmpty(sBackUrlCancel)?Helper.GetSanitizedUrl(sBackUrlCancel, redirectToProcessStartPageUrl):"javascript:history.back();") + "\" target=\"_parent\">');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('" + pageController.GetLabel("ProcessPagesLinkBack") + "');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('</a>');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('</body>');");
                        pageController.Write("  parent.WFGEN_TOP.document.write('</html>');");
                        pageController.Write("  parent.WFGEN_TOP.document.close();");
                        pageController.Write("}");
                    }
                    // The submit is written last, so in auto-launch mode the top frame is
                    // rewritten before the browser leaves this page.
                    pageController.Write("document.getElementById('FORM_REDIR').submit();");
                    pageController.Write("</script>");
                }
                //
                // PROCESS INSTANCE FORM if none activity found
                //
                else
                {
                    // With no activity to do for this user, the redirect opens the process
                    // instance form and passes the configured start action as START.
                    pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
                    pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
                    pageController.RegisterHiddenField("ID_PROCESS_INST", iProcessInstanceId);
                    pageController.RegisterHiddenField("FILTER_PROCESSID", iFilterProcessId);
                    pageController.RegisterHiddenField("ID_USER_DELEGATOR", idUserDelegator);
                    pageController.RegisterHiddenField("START", pageController.PortalProcessStartAction);
                    pageController.Write("</form>");
                    pageController.Write("<script>document.getElementById('FORM_REDIR').submit();</script>");
                }

            }
            //
            // PROCESS INSTANCE FORM if none process manage pages
            //
            else
            {
                // Reached when the start action is neither "PRE" nor "AUTO" and auto launch is
                // off; it writes the same redirect to the process instance form.
                pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
                pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
                pageController.RegisterHiddenField("ID_PROCESS_INST", iProcessInstanceId);
                pageController.RegisterHiddenField("FILTER_PROCESSID", iFilterProcessId);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", idUserDelegator);
                pageController.RegisterHiddenField("START", pageController.PortalProcessStartAction);
                pageController.Write("</form>");
                pageController.Write("<script>document.getElementById('FORM_REDIR').submit();</script>");
            }
            // PAGE SHELL
            pageController.Write("</body>");
            pageController.Write("</html>");
            // The dataset is only disposed on this normal path; the early returns above leave it
            // to the garbage collector.
            dsProcess.Dispose();
        }

        #endregion

        #region Page : ProcessStartRemote.aspx

        /// <summary>
        /// Handles a launch from an external application. Every failure goes through RemoteError,
        /// so the caller gets either an error page or a post to BACKURL_ERROR, and nothing is
        /// created after the first failure.
        /// </summary>
        public static void ProcessStartRemote(PageController pageController)
        {
            // These two ids are set only once the request exists, and are posted to
            // BACKURL_SUBMIT.
            int idUser = 0;
            int idUserRequester = 0;

            string idProcessName = pageController.GetHttpParameter("PROCESS", String.Empty);
            string sTest = pageController.GetHttpParameter("TEST", String.Empty);
            string sContext = pageController.GetHttpParameter("CONTEXT", String.Empty);
            string sRequesterUsername = pageController.GetHttpParameter("REQUESTER_USERNAME", String.Empty);

            // Always the signed-in user; delegation mode plays no part in remote launches.
            int id_user = pageController.CurrentUserIdentity.UserId;
            // One DataAccess instance is shared by the three managers built from it.
            DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessManager processManager = new ProcessManager(dataAccess);
            WorkflowsManager workflowManager = new WorkflowsManager(pageController.Settings, dataAccess);
            ProcessesManager processesManager = new ProcessesManager(pageController.Settings, dataAccess);

            // A user id of 0 is treated as a caller who is not known in the database.
            if (id_user == 0)
            {
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleInvalidUser"), pageController.GetLabel("ProcessPagesErrorMessageUserNotFoundInDB"));
                return;
            }

            WorkflowUserIdentity workflowUserIdentity;
            // Without REQUESTER_USERNAME the request is launched for the caller. With it, the
            // request is launched for that user, and any exception while loading that identity is
            // reported as an unknown user.
            if (string.IsNullOrEmpty(sRequesterUsername))
            {
                workflowUserIdentity = new WorkflowUserIdentity(id_user, pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }
            else
            {
                try
                {
                    workflowUserIdentity = new WorkflowUserIdentity(sRequesterUsername, pageController.DatabaseProviderName, pageController.DatabaseConnectionString, pageController.ApplicationSecurityRemoveDomainPrefix);
                }
                catch
                {
                    RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleInvalidUser"), pageController.GetLabel("ProcessPagesErrorMessageUserNotFoundInDB"));
                    return;
                }
            }

            // Remote launches accept only a process name; an empty PROCESS stops before any
            // lookup.
            if (string.IsNullOrEmpty(idProcessName))
            {
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), pageController.GetLabel("ProcessPagesErrorMessageParameterNameMissing"));
                return;
            }

            // Passing -1 as the id and true as the last flag makes the lookup rely on the name and
            // TEST value alone.
            DataSet internalDataSet = processManager.GetProcess(-1, idProcessName, sTest, true);
            if (internalDataSet.Tables["WFPROCESS"].Rows.Count == 0)
            {
                // Unlike ProcessStart, the name is inserted with string.Format on the raw label.
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), string.Format(pageController.GetLabel("ProcessPagesErrorMessageTheRequestCannotBeFound"), idProcessName));
                return;
            }

            bool isSubflow = DataAccess.GetStringFieldValue(internalDataSet.Tables["WFPROCESS"].Rows[0], "SUBFLOW") == "Y";
            bool isPublicOrApi = DataAccess.GetStringFieldValue(internalDataSet.Tables["WFPROCESS"].Rows[0], "ACCESSLEVEL") == "PUBLIC" || DataAccess.GetStringFieldValue(internalDataSet.Tables["WFPROCESS"].Rows[0], "ACCESSLEVEL") == "API";
            // Both conditions must hold: SUBFLOW "Y" with ACCESSLEVEL "PUBLIC" or "API" passes,
            // while SUBFLOW "N" is rejected whatever the access level.
            if (!isSubflow || !isPublicOrApi)
            {
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), pageController.GetLabel("ProcessPagesErrorMessageThisProcessCannotBeLaunchedByAnExternalApplication"));
                return;
            }

            int idProcess = DataAccess.GetInt32FieldValue(internalDataSet.Tables["WFPROCESS"].Rows[0], "ID_PROCESS", -1);
            // The test-mode check uses the signed-in caller, while the requester check below uses
            // the identity the request is launched for, which differs when REQUESTER_USERNAME is
            // given.
            if (sTest.Equals("Y") && !pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess))
            {
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleSecurity"), pageController.GetLabel("ProcessPagesErrorMessageYouAreNotAuthorizedToLaunchThisRequest"));
                return;
            }

            if (!workflowUserIdentity.IsMemberOfProcessRequester(idProcess))
            {
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleSecurity"), pageController.GetLabel("ProcessPagesErrorMessageYouAreNotAuthorizedToLaunchThisRequest"));
                return;
            }

            DataSet instanceData;
            // A CONTEXT parameter supplies the whole context as XML and the per-parameter HTTP
            // values are not read. A parse failure reports the base exception text, a separator
            // label and the exception message.
            if (!string.IsNullOrEmpty(sContext))
            {
                try
                {
                    instanceData = ContextHelper.GetContextFromXml(sContext);
                }
                catch (Exception ex)
                {
                    string errorDescription = ex.GetBaseException()?.ToString() + pageController.GetLabel("ProcessPagesErrorMessageSeparator") + ex.Message;
                    RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleContextInvalidXml"), errorDescription);
                    return;
                }
            }
            else
            {
                // Without CONTEXT, the code starts from an empty context and adds one row per
                // input parameter of the process, taking each value from the HTTP parameter of the
                // same name.
                instanceData = ContextHelper.GetEmptyContext();

                IEnumerator enumerator = (processesManager.GetProcessInputParameters(idProcess)).Tables["WFRELDATA"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataRow newRow = instanceData.Tables["parameter"].NewRow();
                    DataRowView rowView = (DataRowView)enumerator.Current;

                    string name = DataAccess.GetStringFieldValue(rowView, "NAME", string.Empty);
                    string stringValue = pageController.GetHttpParameter(name);
                    // A missing or empty HTTP value is normalised to an empty string before the
                    // type switch.
                    if (string.IsNullOrEmpty(stringValue))
                    {
                        stringValue = string.Empty;
                    }

                    string _type = DataAccess.GetStringFieldValue(rowView, "ID_DATATYPE", string.Empty);

                    // Only TEXT, NUMERIC, DATETIME and FILE produce a row; a parameter of any
                    // other type gets none, so the completeness check below rejects the launch.
                    switch (_type)
                    {
                        case "TEXT":
                            newRow["name"] = name;
                            newRow["dataType"] = _type;
                            newRow["direction"] = "IN";
                            newRow["textValue"] = stringValue;
                            instanceData.Tables["parameter"].Rows.Add(newRow);
                            break;
                        case "NUMERIC":
                            // The raw string is stored in numericValue; any exception raised while
                            // filling the row is reported through RemoteError and stops the
                            // launch.
                            try
                            {
                                newRow["name"] = name;
                                newRow["dataType"] = _type;
                                newRow["direction"] = "IN";
                                newRow["numericValue"] = stringValue;
                            }
                            catch (Exception ex)
                            {
                                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), ex.ToString());
                                return;
                            }
                            instanceData.Tables["parameter"].Rows.Add(newRow);
                            break;
                        case "DATETIME":
                            if (!string.IsNullOrEmpty(stringValue))
                            {
                                try
                                {
                                    newRow["name"] = name;
                                    newRow["dataType"] = _type;
                                    newRow["direction"] = "IN";
                                    // DateTime.Parse uses the current culture, so the same text
                                    // can be read differently under different cultures;
                                    // unparseable text is reported and stops the launch.
                                    newRow["dateTimeValue"] = DateTime.Parse(stringValue);
                                }
                                catch (Exception ex)
                                {
                                    RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), ex.ToString());
                                    return;
                                }
                                instanceData.Tables["parameter"].Rows.Add(newRow);
                            }
                            else
                            {
                                instanceData.Tables["parameter"].Rows.Add(newRow);
                            }
                            break;
                        case "FILE":
                            // A FILE value is taken from the uploaded file posted under the
                            // parameter's name rather than from a form value.
                            if (pageController.Request.Files[name] != null)
                            {
                                // Removes the last backslash segment of MapPath("") and appends
                                // the configured temporary path; for example "D:\app\portal"
                                // becomes "D:\app" followed by RemoteLaunchTemporaryFilePath.
                                string basePath = pageController.MapPath("").Substring(0, pageController.MapPath("").Length - pageController.MapPath("").Substring(pageController.MapPath("").LastIndexOf("\\", StringComparison.Ordinal)).Length) + pageController.RemoteLaunchTemporaryFilePath;
                                // A fresh GUID folder per file keeps uploads that share a file
                                // name from overwriting each other.
                                string relPath = Guid.NewGuid().ToString();
                                // Builds a date-based folder under the base path; the file is then
                                // saved in the GUID folder inside it.
                                string absPath = Helper.BuildPathFromCurrentDate(basePath, null, true, true);

                                System.IO.Directory.CreateDirectory(absPath + "\\" + relPath);
                                // Only the part after the last '\' or '/' of the client file name
                                // is kept, so "C:\docs\a.pdf" is saved as "a.pdf".
                                pageController.Request.Files[name].SaveAs(absPath + "\\" + relPath + "\\" +
                                                                          pageController.Request.Files[name].FileName.Substring(pageController.Request.Files[name].FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1));
                                newRow["name"] = name;
                                newRow["dataType"] = _type;
                                newRow["direction"] = "IN";
                                newRow["fileName"] = pageController.Request.Files[name].FileName.Substring(pageController.Request.Files[name].FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                                newRow["fileSize"] = pageController.Request.Files[name].ContentLength;
                                newRow["fileContentType"] = pageController.Request.Files[name].ContentType;
                                // The full client-supplied name is kept separately, while filePath
                                // points to the saved copy on the server.
                                newRow["fileOriginalPath"] = pageController.Request.Files[name].FileName;
                                newRow["filePath"] = absPath + "\\" + relPath + "\\" +
                                                     pageController.Request.Files[name].FileName.Substring(pageController.Request.Files[name].FileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                            }
                            else
                            {
                                // With no upload, the row still carries name, type and direction,
                                // so the parameter counts as present in the check below.
                                newRow["name"] = name;
                                newRow["dataType"] = _type;
                                newRow["direction"] = "IN";
                                // If the parameter is excluded from the form it is simply missing
                            }

                            instanceData.Tables["parameter"].Rows.Add(newRow);
                            break;
                        default:
                            break;
                    }

                }
            }

            // Check that all needed parameters are defined in context
            IEnumerator iterator = processesManager.GetProcessInputParameters(idProcess).Tables["WFRELDATA"].DefaultView.GetEnumerator();
            // Reloads the input parameter list and requires at least one context row per parameter
            // name, whether the context came from XML or from HTTP values.
            while (iterator.MoveNext())
            {
                DataRowView rowView = (DataRowView)iterator.Current;
                // The filter quotes the parameter name in single quotes to match the name column
                // of the context rows.
                instanceData.Tables["parameter"].DefaultView.RowFilter = "name='" + DataAccess.GetStringFieldValue(rowView, "NAME", string.Empty) + "'";
                if (instanceData.Tables["parameter"].DefaultView.Count == 0)
                {
                    RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleError"), pageController.GetLabel("ProcessPagesErrorMessagePart1ContextParameter") + DataAccess.GetStringFieldValue(rowView, "NAME", string.Empty) + pageController.GetLabel("ProcessPagesErrorMessagePart2IsMissing"));
                    return;
                }
                // The filter is cleared after each match so the context passed to CreateRequest
                // exposes every row again.
                instanceData.Tables["parameter"].DefaultView.RowFilter = string.Empty;
            }

            // Create the process instance
            int iProcessInstanceId;
            try
            {
                // Unlike ProcessStart, the same identity is passed in both identity positions, and
                // the assembled context becomes the instance data.
                iProcessInstanceId = workflowManager.CreateRequest(idProcess, workflowUserIdentity, workflowUserIdentity, instanceData);
            }
            catch (WorkflowException exc)
            {
                // Workflow errors keep their own message and pass the exception on; other errors
                // combine base exception text and message under a creation error title.
                RemoteError(pageController, pageController.GetLabel("ErrorTitleWorkflowError"), exc.Message, exc);
                return;
            }
            catch (Exception exc)
            {
                string errorDescription = exc.GetBaseException()?.ToString() + pageController.GetLabel("ProcessPagesErrorMessageSeparator") + exc.Message;
                RemoteError(pageController, pageController.GetLabel("ProcessPagesErrorTitleProcesscreateinstance"), errorDescription);
                return;
            }

            // idUser is the signed-in caller and idUserRequester is the user the request was
            // launched for; they are equal when REQUESTER_USERNAME was not given.
            idUser = id_user;
            idUserRequester = workflowUserIdentity.UserId;

            // Without BACKURL_SUBMIT the response is the plain text "ID=" plus the instance id,
            // for example "ID=1234", which a calling program can read directly.
            if (string.IsNullOrEmpty(pageController.GetHttpParameter("BACKURL_SUBMIT")))
            {
                pageController.Write("ID=" + iProcessInstanceId, true);
            }
            else
            {
                // The action URL and process name are HTML-encoded before going into the markup;
                // the numeric ids are written as they are.
                pageController.Write("<form id=\"BACKURL_SUBMIT_FORM\" action=\""+ pageController.Server.HtmlEncode(pageController.GetHttpParameter("BACKURL_SUBMIT")) +"\" method=\"post\" >");
                pageController.Write("  <input type=\"hidden\" name=\"WFGEN_ID_PROCESS\" value=\"" + idProcess + "\" />");
                pageController.Write("  <input type=\"hidden\" name=\"WFGEN_ID_PROCESS_INST\" value=\"" + iProcessInstanceId + "\" />");
                pageController.Write("  <input type=\"hidden\" name=\"WFGEN_PROCESS_NAME\" value=\"" + pageController.Server.HtmlEncode(idProcessName) + "\" />");
                pageController.Write("  <input type=\"hidden\" name=\"WFGEN_ID_USER\" value=\"" + idUser + "\" />");
                pageController.Write("  <input type=\"hidden\" name=\"WFGEN_ID_USER_REQUESTER\" value=\"" + idUserRequester + "\" />");
                pageController.Write("</form>");
                // The form submits itself at once, so the browser posts the new ids to
                // BACKURL_SUBMIT.
                pageController.Write("<script>document.getElementById(\"BACKURL_SUBMIT_FORM\").submit();</script>");
            }
        }

        #region Tools

        /// <summary>
        /// Redirect to the remote error page
        /// </summary>
        /// <param name="pageController">AbstractPageController</param>
        /// <param name="errorTitle">string</param>
        /// <param name="errorDescription">string</param>
        private static void RemoteError(PageController pageController, string errorTitle, string errorDescription)
        {
            // The choice depends only on whether the request carries BACKURL_ERROR: without it the
            // error is rendered here, with it the browser is sent there.
            if (string.IsNullOrEmpty(pageController.GetHttpParameter("BACKURL_ERROR")))
            {
                pageController.WriteErrorMessage(errorTitle, errorDescription);      // If no BACKURL_ERROR is defined we have to display the user friendly error page
            }
            else
            {
                string errorUrl = pageController.GetHttpParameter("BACKURL_ERROR");

                PostErrorData(pageController, errorTitle, errorDescription, errorUrl);      // Else we have to redirect on the specified remote error page
            }
        }

        /// <summary>
        /// Redirect to the remote error page with exception added message/stacktrace
        /// </summary>
        /// <param name="pageController">AbstractPageController</param>
        /// <param name="errorTitle">string</param>
        /// <param name="errorDescription">string</param>
        /// <param name="exception">System.Exception</param>
        private static void RemoteError(PageController pageController, string errorTitle, string errorDescription, Exception exception)
        {
            // The exception reaches only the local error page; when BACKURL_ERROR is set it is
            // dropped and only title and description are posted.
            if (string.IsNullOrEmpty(pageController.GetHttpParameter("BACKURL_ERROR")))
            {
                // If no BACKURL_ERROR is defined we have to display the user friendly error page
                pageController.WriteErrorMessage(errorTitle, errorDescription, exception);
            }
            else
            {
                // Else we have to redirect on the specified remote error page
                string errorUrl = pageController.GetHttpParameter("BACKURL_ERROR");
                PostErrorData(pageController, errorTitle, errorDescription, errorUrl);
            }
        }

        /// <summary>
        /// Post error data
        /// </summary>
        /// <param name="pageController">AbstractPageController</param>
        /// <param name="errorTitle">string</param>
        /// <param name="errorDescription">string</param>
        /// <param name="errorPage">string</param>
        private static void PostErrorData(PageController pageController, string errorTitle, string errorDescription, string errorPage)
        {
            // The error page URL is HTML-encoded for the action attribute, and title and
            // description travel as hidden fields, WFGEN_ERROR_TITLE and WFGEN_ERROR_DESCRIPTION.
            pageController.Write("<form name=\"POST_ERROR_DATA\" id=\"POST_ERROR_DATA\" action=\"" + pageController.Server.HtmlEncode(errorPage) + "\" method=\"POST\" >");
            pageController.RegisterHiddenField("WFGEN_ERROR_TITLE", errorTitle);
            pageController.RegisterHiddenField("WFGEN_ERROR_DESCRIPTION", errorDescription);
            pageController.Write("</form>");
            // The immediate submit sends the browser to the error page, so nothing the caller
            // writes afterwards stays visible.
            pageController.Write("<script>document.getElementById('POST_ERROR_DATA').submit();</script>");
        }
        #endregion

        #endregion

    }
}
