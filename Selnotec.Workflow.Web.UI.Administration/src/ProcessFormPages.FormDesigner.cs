/*
 * Serves the process form designer: two editor pages, one for the form markup and one for its
 * server script, plus JSON answers to the designer's scripts. ShowDesign and ShowAspNet each check
 * that the user is an administrator or a process manager. Each then writes a page whose saveForm
 * script posts the edited content back as PROCESS_FORM_SAVE with the CSRF token that is registered
 * after the header, and WriteToolbar adds the shared save button and view switches. CleanForm
 * strips designer-only head elements and editing attributes from form HTML. Every designer call
 * goes through WriteDesignerAnswer, which repeats the permission check, runs a small query against
 * a fresh workflow manager and serializes the result or an error as JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using HtmlAgilityPack;
using Newtonsoft.Json;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// The form designer: the design and ASP.NET views of the process form, and the calls its
    /// scripts make about the form's actions, parameters, macros and data.
    /// </summary>
    public partial class ProcessFormPages
    {
        #region constants and state

        /// <summary>
        /// Pixels left free under the editors.
        /// </summary>
        private const int MarginBottom = 40;

        /// <summary>
        /// Site folder of the generated form applications and the page each one starts with.
        /// </summary>
        public const string WebformsHomePath = "~/WfApps/WebForms";
        public const string WebformsDefaultFilename = "Default.aspx";

        /// <summary>
        /// Status of the process the header was written for; ShowHeader sets it. Each thread keeps
        /// its own value, so a request running at the same time cannot overwrite it mid-render.
        /// </summary>
        [ThreadStatic]
        private static string processStatusId;

        /// <summary>
        /// Head elements GetFormEditable adds for the designer only; they are taken out again
        /// before the form is saved.
        /// </summary>
        private static readonly string[] DesignTimeClasses = { "aceScript", "cSharpScript", "langToolsScript", "form-designer-jqxgrid", "form-designer-global", "form-designer-api", "form-designer-css" };

        #endregion

        #region views

        /// <summary>
        /// Design view: the form (PROCESS_FORM_CONTENT) edited in place in a frame, saved as the
        /// design content of the form.
        /// </summary>
        public static void ShowDesign(PageController pageController)
        {
            // The token is fetched before anything is written and is registered as the hidden
            // field WFGEN_CSRF_TOKEN after the header. saveForm reads it from there by id.
            string csrfToken = pageController.GetDalviVioCsrfToken(true);
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // Only administrators or managers of the process get the page. Anyone else gets an
            // error message, and nothing else is written.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, false, false, "HTML 5", false, true, true, string.Empty);
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            // isFormModified tracks unsaved edits. setFormModification keeps the save button's
            // disabled look in step with it.
            pageController.Write("var isFormModified = false;");
            pageController.Write("function setFormModification(modified) { isFormModified = modified; $('#BTN_SAVE').toggleClass('ItemDisabled', !modified); }");
            pageController.Write("function SetUndoButtonActive(active) { $('#BTN_UNDO').toggleClass('ItemDisabled', !active); }");
            pageController.Write("function SetRedoButtonActive(active) { $('#BTN_REDO').toggleClass('ItemDisabled', !active); }");
            // The frame loads from the same script path, so the parent page is allowed to reach
            // into the frame's document.
            pageController.Write("function formDocument() { return document.getElementById('FORM_DESIGN_FRAME').contentWindow.document; }");
            pageController.Write("function formLoaded() {");
            // This runs on each frame load. It makes the body editable, marks the form modified on
            // any input and resizes the frame.
            pageController.Write("  var d = formDocument(); d.body.contentEditable = 'true';");
            pageController.Write("  $(d.body).on('input', function () { setFormModification(true); });");
            pageController.Write("  resizeFormEditor();");
            pageController.Write("}");
            // Undo and redo use the browser's editing commands on the frame document, not on this
            // page.
            pageController.Write("function formCommand(name) { formDocument().execCommand(name, false, null); }");
            pageController.Write("function saveForm() {");
            // contenteditable is removed before the markup is read, so the saved HTML does not
            // carry it, and is then set again so editing continues. The saved content is the inner
            // HTML of the html element, not a full document.
            pageController.Write("  var d = formDocument(); d.body.removeAttribute('contenteditable');");
            pageController.Write("  var content = d.documentElement.innerHTML; d.body.contentEditable = 'true';");
            // The synchronous request keeps saveForm from returning before the answer arrives. A
            // string answer beginning with "{" that has an error property shows the error icon
            // with that message; any other success clears the modified flag.
            pageController.Write("  $.ajax({ url: '" + pageController.ScriptPath + "', type: 'POST', async: false,");
            pageController.Write("    data: { QUERY: 'PROCESS_FORM_SAVE', ID_PROCESS: " + processId + ", REFERER: 'DESIGN', HTML_DESIGN_CONTENT: content, WFGEN_CSRF_TOKEN: $('#WFGEN_CSRF_TOKEN').val() },");
            pageController.Write("    success: function (data) {");
            pageController.Write("      if (data && typeof data === 'string' && data.charAt(0) == '{' && $.parseJSON(data).error) { $('#AjaxErrorImage').attr('title', $.parseJSON(data).error).fadeIn(); }");
            pageController.Write("      else setFormModification(false);");
            pageController.Write("    },");
            pageController.Write("    error: function (xmlhttp) { $('#AjaxErrorImage').attr('title', xmlhttp.statusText).fadeIn(); }");
            pageController.Write("  });");
            pageController.Write("}");
            pageController.Write("function resizeFormEditor() {");
            // Frame height is the window height minus the frame's top offset minus MarginBottom.
            // For example, 900 - 120 - 40 = 740 pixels.
            pageController.Write(string.Format("  $('#FORM_DESIGN_FRAME').height($(window).height() - $('#FORM_DESIGN_FRAME').offset().top - {0});", MarginBottom));
            pageController.Write("}");
            pageController.Write("$(window).resize(function () { resizeFormEditor(); });");
            pageController.Write("</script>");

            try
            {
                // The header can fail with an AdministrationException, whose message alone is
                // shown, or with any other exception, which is passed on with its message. Either
                // way the page stops there.
                ShowHeader(pageController);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            }
            catch (AdministrationException exAdministration)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exAdministration.Message);
                return;
            }
            catch (Exception exSystem)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exSystem.Message, exSystem);
                return;
            }

            WriteToolbar(pageController, "DESIGN");
            // The &amp; keeps the query string valid inside the HTML attribute. formLoaded runs
            // after the frame content arrives.
            pageController.Write("<iframe id=\"FORM_DESIGN_FRAME\" class=\"FormEditorBody\" style=\"width:100%;border:0px;\" onload=\"formLoaded();\" src=\""
                + pageController.ScriptPath + "?QUERY=PROCESS_FORM_CONTENT&amp;ID_PROCESS=" + processId + "\"></iframe>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// ASP.NET view: the server script of the form (&lt;script runat="server"&gt;) in the code
        /// editor, saved as the ASP.NET content of the form.
        /// </summary>
        public static void ShowAspNet(PageController pageController)
        {
            string csrfToken = pageController.GetDalviVioCsrfToken(true);
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString));
            // Reads the stored form HTML of the process. Only its server-side script block is
            // edited on this page.
            string html = processDefinitionsManager.GetProcessDataFile(processId, "FORM_HTML", pageController.Settings);
            // HTML comments inside the runat="server" script are encoded before that block's
            // content is extracted. When no HTML is stored or no server code is found, the editor
            // starts with the default comments instead.
            string serverCode = String.IsNullOrEmpty(html) ? null : ProcessFormManager.GetScriptRunatServerContent(ProcessFormManager.EncodeHtmlCommentsInScriptRunatServer(html));
            if (String.IsNullOrEmpty(serverCode))
            {
                serverCode = ProcessFormManager.GetDefaultScriptRunatServerComments();
            }

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, false, false, "HTML 5", false, true, true, string.Empty);
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("var isFormModified = false;");
            pageController.Write("function setFormModification(modified) { isFormModified = modified; $('#BTN_SAVE').toggleClass('ItemDisabled', !modified); }");
            pageController.Write("function saveForm() {");
            pageController.Write("  $.ajax({ url: '" + pageController.ScriptPath + "', type: 'POST', async: false,");
            pageController.Write("    data: { QUERY: 'PROCESS_FORM_SAVE', ID_PROCESS: " + processId + ", REFERER: 'ASPNET', HTML_ASPNET_CONTENT: editorAspNet.getSession().getValue(), WFGEN_CSRF_TOKEN: $('#WFGEN_CSRF_TOKEN').val() },");
            pageController.Write("    success: function (data) {");
            pageController.Write("      if (data && typeof data === 'string' && data.charAt(0) == '{' && $.parseJSON(data).error) { $('#AjaxErrorImage').attr('title', $.parseJSON(data).error).fadeIn(); }");
            pageController.Write("      else setFormModification(false);");
            pageController.Write("    },");
            pageController.Write("    error: function (xmlhttp) { $('#AjaxErrorImage').attr('title', xmlhttp.statusText).fadeIn(); }");
            pageController.Write("  });");
            pageController.Write("}");
            pageController.Write("</script>");

            try
            {
                ShowHeader(pageController);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            }
            catch (AdministrationException exAdministration)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exAdministration.Message);
                return;
            }
            catch (Exception exSystem)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exSystem.Message, exSystem);
                return;
            }

            WriteToolbar(pageController, "ASPNET");
            pageController.Write("<div class=\"FormEditorBodySource\" id=\"ASPNET_EDITOR\" style=\"position:relative;\">");
            // The code is HTML-encoded so characters such as "<" and "&" show literally in the pre
            // element that the code editor turns into an editor.
            pageController.Write("<pre id=\"ASPNET_EDITOR_PRE\" style=\"margin:0px; width:100%; height:100%;\">" + pageController.Server.HtmlEncode(serverCode) + "</pre>");
            pageController.Write("</div>");
            // Ace is set to C# mode. Its background worker is turned off, and every change marks
            // the form modified.
            pageController.Write("<script type=\"text/javascript\">var editorAspNet = ace.edit(\"ASPNET_EDITOR_PRE\"); editorAspNet.getSession().setMode(\"ace/mode/csharp\"); editorAspNet.getSession().setUseWorker(false);");
            pageController.Write("editorAspNet.getSession().on('change', function () { setFormModification(true); });");
            // The editor uses the same height formula as the design frame, but it is applied once
            // and not on window resize.
            pageController.Write(string.Format("$('#ASPNET_EDITOR_PRE').height($(window).height() - $('#ASPNET_EDITOR_PRE').offset().top - {0});</script>", MarginBottom));
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Save, undo and redo, and the buttons to the other views of the form.
        /// </summary>
        private static void WriteToolbar(PageController pageController, string view)
        {
            // Save starts disabled and is enabled by setFormModification(true) after the first
            // edit.
            pageController.Write("<table class=\"FormEditorToolBar\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
            pageController.Write("<td id=\"BTN_SAVE\" class=\"Item ItemDisabled\" onclick=\"saveForm();\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarSaveFormButtonTooltip")) + "\">"
                + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarSaveButtonTooltip")) + "</td>");
            // Undo and redo exist only in the design view, because they drive editing commands on
            // the design frame.
            if (view == "DESIGN")
            {
                pageController.Write("<td id=\"BTN_UNDO\" class=\"Item\" onclick=\"formCommand('undo');\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarUndoButtonTooltip")) + "</td>");
                pageController.Write("<td id=\"BTN_REDO\" class=\"Item\" onclick=\"formCommand('redo');\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarRedoButtonTooltip")) + "</td>");
            }
            // Each entry holds the button id suffix, the query of that view's page and its label
            // key. The current view is marked ItemSelected, and clicks post FORM_REDIRECT with the
            // chosen query.
            string[][] views = {
                new[] { "DESIGN", "PROCESS_FORM_DESIGN", "ProcessFormDesignViewDesign" },
                new[] { "SOURCE", "PROCESS_FORM_SOURCE", "ProcessFormDesignViewSource" },
                new[] { "ASPNET", "PROCESS_FORM_ASPNET", "ProcessFormDesignViewAspNet" },
                new[] { "JS", "PROCESS_FORM_JS", "ProcessFormDesignViewJavaScript" } };
            foreach (string[] v in views)
            {
                pageController.Write("<td id=\"BTN_" + v[0] + "\" class=\"Item" + (v[0] == view ? " ItemSelected" : string.Empty) + "\" onclick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='" + v[1] + "';document.getElementById('FORM_REDIRECT').submit();}\">"
                    + pageController.Server.HtmlEncode(pageController.GetLabel(v[2])) + "</td>");
            }
            // The error icon stays hidden until a failed save shows it, and clicking it hides it
            // again.
            pageController.Write("<td class=\"EmptyItem\"><img id=\"AjaxErrorImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" onclick=\"$('#AjaxErrorImage').fadeOut();\"></td>");
            pageController.Write("</tr></table>");
        }

        /// <summary>
        /// Takes the designer's own head elements and editing attributes out of the form HTML.
        /// designContent: the inner HTML of the form's html element, else a whole document.
        /// </summary>
        private static string CleanForm(PageController pageController, string html, bool designContent)
        {
            // Null or empty input is returned unchanged, without parsing.
            if (String.IsNullOrEmpty(html))
            {
                return html;
            }
            HtmlDocument document = new HtmlDocument();
            // Comments inside server scripts are encoded before parsing and decoded again in the
            // serialized result.
            document.LoadHtml(ProcessFormManager.EncodeHtmlCommentsInScriptRunatServer(html));
            // Every element with a wfgclass attribute is selected, but only those whose value is
            // one of DesignTimeClasses are removed. The matches are copied to a list before any
            // removal.
            HtmlNodeCollection designTimeNodes = document.DocumentNode.SelectNodes("//*[@wfgclass]");
            // SelectNodes returns null, not an empty collection, when nothing matches.
            if (designTimeNodes != null)
            {
                foreach (HtmlNode node in designTimeNodes.Where(n => DesignTimeClasses.Contains(n.GetAttributeValue("wfgclass", string.Empty))).ToList())
                {
                    node.Remove();
                }
            }
            if (designContent)
            {
                // Editing attributes are stripped only from design content. A whole document keeps
                // any contenteditable it has.
                HtmlNodeCollection editableNodes = document.DocumentNode.SelectNodes("//*[@contenteditable]");
                if (editableNodes != null)
                {
                    foreach (HtmlNode node in editableNodes)
                    {
                        node.Attributes.Remove("contenteditable");
                    }
                }
            }
            return ProcessFormManager.DecodeHtmlCommentsInScriptRunatServer(document.DocumentNode.OuterHtml);
        }

        #endregion

        #region designer calls

        /// <summary>
        /// Writes the id of the action ACTIVITY_NAME of the process, -1 when there is none.
        /// </summary>
        public static void GetActivityId(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                // A missing ACTIVITY_NAME is passed as an empty string.
                return manager.GetActivityId(processId, pageController.GetHttpParameter("ACTIVITY_NAME", string.Empty));
            });
        }

        /// <summary>
        /// Writes the parameters of the action ID_ACTIVITY as JSON rows.
        /// </summary>
        public static void GetActivityParam(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                // The rows come back as a DataTable, which Json.NET writes as an array of objects
                // keyed by column name.
                return manager.GetProcessActivityParam(processId, pageController.GetInt32HttpParameter("ID_ACTIVITY", -1), (List<string>)null, (List<string>)null).Tables[0];
            });
        }

        /// <summary>
        /// Writes true when PARAM_NAME is a quick approval parameter of the action ID_ACTIVITY.
        /// </summary>
        public static void IsQuickApprovalParam(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                string paramName = pageController.GetHttpParameter("PARAM_NAME", string.Empty);
                DataSet quickApprovalParams = manager.GetProcessActivityQuickApprovalParams(processId, pageController.GetInt32HttpParameter("ID_ACTIVITY", -1));
                // The name match ignores case, so PARAM_NAME "approval" matches a quick approval
                // parameter named "APPROVAL".
                return quickApprovalParams.Tables[0].Rows.Cast<DataRow>().Any(r => String.Equals(DataAccess.GetStringFieldValue(r, "NAME", string.Empty), paramName, StringComparison.OrdinalIgnoreCase));
            });
        }

        /// <summary>
        /// Writes the name of the application of the action ID_ACTIVITY.
        /// </summary>
        public static void GetActivityApplicationName(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                int applicationId = manager.GetApplicationId(processId, pageController.GetInt32HttpParameter("ID_ACTIVITY", -1));
                DataSet application = manager.GetApplication(applicationId);
                // With no application row the answer is an empty string, not an error.
                return application.Tables[0].Rows.Count > 0 ? DataAccess.GetStringFieldValue(application.Tables[0].Rows[0], "NAME", string.Empty) : string.Empty;
            });
        }

        /// <summary>
        /// Adds the parameter DATA_NAME, bound to the data of that name, to the form action
        /// ID_ACTIVITY unless the action has it already.
        /// </summary>
        public static void UpdateActivityParam(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                int activityId = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
                string dataName = pageController.GetHttpParameter("DATA_NAME", string.Empty);
                // Nothing is inserted when DATA_NAME is empty or the action already has a
                // parameter of that name. Both cases answer false, and a real insert answers true.
                if (String.IsNullOrEmpty(dataName) || manager.ParamAlreadyExists(dataName, activityId, processId))
                {
                    return false;
                }
                // The new parameter is attached to the action's application, looked up from the
                // same process and action.
                manager.InsertActivityParam(processId, activityId, manager.GetApplicationId(processId, activityId), dataName);
                return true;
            });
        }

        /// <summary>
        /// Writes the macros the form can use as default values, by group (SYSTEM, PROCESS, REQUEST…): CODE, LABEL, DATATYPE.
        /// </summary>
        public static void GetMacroCollection(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                // Labels follow the current user's language.
                return new MacroDefinitionsManager(pageController.Settings).GetMacroDataSet(pageController.CurrentUserIdentity.Language, null);
            });
        }

        /// <summary>
        /// Writes the data of the process (name, data type, description).
        /// </summary>
        public static void GetDataCollection(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                return manager.GetProcessRelData(processId).Tables[0];
            });
        }

        /// <summary>
        /// Writes the data of the process the form can write (not read-only).
        /// </summary>
        public static void GetDataOutCollection(PageController pageController)
        {
            WriteDesignerAnswer(pageController, delegate (ProcessWorkflowsManager manager, int processId)
            {
                DataTable data = manager.GetProcessRelData(processId).Tables[0];
                // Without a READ_ONLY column every row is returned.
                if (data.Columns.Contains("READ_ONLY"))
                {
                    // Select returns an array, so deleting rows inside the loop is allowed. Delete
                    // only marks the rows, and AcceptChanges then removes them so they are not
                    // serialized.
                    foreach (DataRow row in data.Select("READ_ONLY = 'Y'"))
                    {
                        row.Delete();
                    }
                    data.AcceptChanges();
                }
                return data;
            });
        }

        /// <summary>
        /// Checks the user manages the process ID_PROCESS, runs the call and writes its answer as
        /// JSON, or {"error": …}.
        /// </summary>
        private static void WriteDesignerAnswer(PageController pageController, Func<ProcessWorkflowsManager, int, object> call)
        {
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            object answer;
            // Runs the same permission check as the editor pages, so the designer calls cannot be
            // used without the page.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId))
            {
                // Unauthorized requests get {"error": ...} with the localized message, and the
                // call is not run.
                answer = new Dictionary<string, string> { { "error", pageController.GetLabel("ErrorDescriptionUnauthorizedAccess") } };
            }
            else
            {
                try
                {
                    // Each call gets a new manager on the page's connection settings.
                    answer = call(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString), processId);
                }
                catch (Exception e)
                {
                    // Any exception from the call becomes {"error": message} instead of
                    // propagating out of the request.
                    answer = new Dictionary<string, string> { { "error", e.Message } };
                }
            }
            // The answer is JSON in every branch. A bool is written as true or false, an int as a
            // number, a string quoted and a DataSet as an object keyed by table name.
            pageController.Response.ContentType = "application/json";
            pageController.Write(JsonConvert.SerializeObject(answer));
        }

        #endregion
    }
}
