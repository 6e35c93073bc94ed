/*
 * Builds and writes a complete HTML page that lets an administrator or process manager edit a
 * process form's user JavaScript in an Ace editor. The method reads the process's stored form
 * HTML, takes the JavaScript from a marked script tag in its head, and HTML-encodes it into the
 * editor's pre element. It also writes page-level script that saves the code by a synchronous AJAX
 * POST. That script tracks unsaved changes against a hidden copy of the last saved text and warns
 * before the page is left. The head scripts are written before the body markup, and they reference
 * the editor and elements created later, so the order of the writes matters.
 */
using HtmlAgilityPack;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using System;
using System.Configuration;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Process form pages work
    /// </summary>
    public partial class ProcessFormPages
    {
        /// <summary>
        /// Method to initialize the javascript process form editor.
        /// </summary>
        /// <param name="pageController">the page controller</param>
        public static void ShowJavaScript(PageController pageController)
        {
            // Get the CSFR token for Angular POST call
            string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken(true);

            // Get and verify the ID parameter in the URL.
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

            // Check user permissions for this process
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess))
            {
                // Users who are neither administrators nor members of the process managers for
                // this process get an error page. Nothing else is written for them.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Get the process definitions manager
            ProcessDefinitionsManager pManager = new ProcessDefinitionsManager(new Selnotec.My.Data.DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString));

            // Initialize the process form javascript editor
            string htmlJsContent = null;

            // Get the Html content for this process
            string fullHtmlContent = pManager.GetProcessDataFile(idProcess, "FORM_HTML", pageController.Settings);

            // Check if we got apparently some valid HTML content 
            if (!string.IsNullOrEmpty(fullHtmlContent))
            {
                // Parse the HTML content
                HtmlDocument doc = new HtmlDocument();
                // Everything below depends on this parsed tree. When the stored HTML is null or
                // empty, htmlJsContent stays null and the editor starts with empty text.
                doc.LoadHtml(fullHtmlContent);

                // Do not allow Javascript editing if specified so by the developper.
                HtmlNode enableServerSideCodeEditNode = doc.DocumentNode.SelectSingleNode("//meta[@name='formOptionsEnableServerSideCodeEdit']");
                // When the meta tag exists with content "Y", the method returns before writing
                // anything at all, not even the header. Any other content value, or a missing tag,
                // lets the page render.
                if (enableServerSideCodeEditNode != null && enableServerSideCodeEditNode.Attributes["content"].Value == "Y")
                    return;

                // Get the head tag of this document
                HtmlNode headNode = doc.DocumentNode.SelectSingleNode("//head");

                // Get the user javascript container
                if (headNode != null)
                {
                    // The XPath matches only direct children of head that carry both a wfgclass of
                    // user-defined and a jseditor attribute. SelectSingleNode keeps the first such
                    // script.
                    HtmlNode jsEditorNode = headNode.SelectSingleNode("script[@wfgclass='user-defined'][@jseditor]");
                    // A head without a matching script tag starts the editor with the default
                    // comment text. A matching tag supplies its raw inner HTML, which is the user
                    // code as stored.
                    htmlJsContent = jsEditorNode == null ? ProcessFormManager.GetDefaultJavaScriptComments() : jsEditorNode.InnerHtml;
                }
            }

            // Write the HTML header
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, false, false, "HTML 5", false, true, true, string.Empty);
            // Each include carries the page version as a query string, so a new version changes
            // the URL and the browser fetches fresh files instead of cached ones.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-language_tools.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            // isFormModified drives the change indicator, the leave-page warning and autoSave.
            // isCancelAutoSave is set only by autoSave and its dialog callbacks.
            pageController.Write("var isFormModified = false;");
            pageController.Write("var isCancelAutoSave = false;");
            pageController.Write("var jsEditorOffset = 0;");
            pageController.Write("var jsEditorPreOffset = 0;");
            pageController.Write("function resizeFormEditor() {");
            // The editor height is the window height minus the element's current top offset minus
            // MarginBottom. For example, with an 800 px window, a top of 120 and a MarginBottom of
            // 20, the height becomes 660 px.
            pageController.Write(string.Format("  $(\"#JS_EDITOR\").height($(window).height() - $(\"#JS_EDITOR\").offset().top - {0});", MarginBottom));
            pageController.Write(string.Format("  $(\"#JS_EDITOR_PRE\").height($(window).height() - $(\"#JS_EDITOR_PRE\").offset().top - {0});", MarginBottom));
            pageController.Write("}");
            pageController.Write("$(document).ready(function() {");
            // The offsets are stored once when the page is ready. resizeFormEditor reads
            // offset().top again on every call instead of using them.
            pageController.Write("  jsEditorOffset = $(\"#JS_EDITOR\").offset().top");
            pageController.Write("  jsEditorPreOffset = $(\"#JS_EDITOR_PRE\").offset().top");
            pageController.Write("  resizeFormEditor();");
            pageController.Write("  $(\"#BTN_CLEAR\").click(function() {");
            pageController.Write("      $.confirm(");
            // Each label passes through FormatUnicodeStringToHexa before it is placed inside a
            // double-quoted JavaScript literal. The same treatment is used for every label the
            // script shows.
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignNewFormConfirmation")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
            pageController.Write("          function(){ ");
            // Clearing the editor fires the session change handler registered below, so the page
            // becomes modified unless the saved copy was already empty.
            pageController.Write("              if(typeof editor != 'undefined') { editor.getSession().setValue(''); }");
            pageController.Write("		    }, ");
            pageController.Write("          function(){ } ");
            pageController.Write("      );");
            pageController.Write("  });");
            pageController.Write("  $('.FormEditorToolBar tr td').tooltip({ position: { my: 'left top', at: 'left bottom+8' },");
            pageController.Write("      show: { delay: 600, duration: 100 },");
            pageController.Write("      hide: { duration: 100 },");
            pageController.Write("      tooltipClass: 'multiline-tooltip'");
            // Closing the tooltip on click keeps it from staying open over the dialog or redirect
            // that the button starts.
            pageController.Write("  }).click(function (){ ");
            pageController.Write("      $(this).tooltip('close'); ");
            pageController.Write("  }); ");
            // This handler runs inside the ready callback, after the later inline script has
            // created editor. It marks the form modified only while the editor text differs from
            // the hidden HTML_JS_CONTENT copy, so undoing back to the saved text clears the
            // indicator.
            pageController.Write("editor.getSession().on('change', function(){ setFormModification($(\"#HTML_JS_CONTENT\").val() != editor.getSession().getValue()); });");
            // Only the three view-switch cells get this hover treatment. The icon cells are styled
            // by the tooltip setup above.
            pageController.Write("  $(\"#BTN_DESIGN,#BTN_ASPNET,#BTN_SOURCE\").hover(");
            pageController.Write("      function() {");
            pageController.Write("        $(this).css(\"cursor\", \"pointer\");");
            pageController.Write("        $(this).addClass(\"ItemButtonHover\");");
            pageController.Write("      },");
            pageController.Write("      function() {");
            pageController.Write("        $(this).css(\"cursor\", \"auto\");");
            pageController.Write("        $(this).removeClass(\"ItemButtonHover\");");
            pageController.Write("      }");
            pageController.Write("  );");
            pageController.Write("});");
            pageController.Write("function showAjaxLoader() {");
            pageController.Write("  $(\"#AjaxLoader\").show();");
            pageController.Write("}");
            pageController.Write("function hideAjaxLoader() {");
            pageController.Write("  $(\"#AjaxLoader\").fadeOut();");
            pageController.Write("}");
            // This is the beforeunload handler. When there are unsaved changes it sets the warning
            // text on the global event if one exists, and otherwise on the passed event, and it
            // returns the same text.
            pageController.Write("function checkUnsavedData(e) {");
            pageController.Write("  if (isFormModified) {");
            pageController.Write("      if (typeof event != 'undefined')");
            pageController.Write("      {");
            pageController.Write("          event.returnValue = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("      }");
            pageController.Write("      else");
            pageController.Write("      {");
            pageController.Write("          e.returnValue = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("      }");
            // The handler is detached and put back after 100 ms. A second unload attempt within
            // that window is not intercepted.
            pageController.Write("      window.onbeforeunload = null;");
            pageController.Write("      window.setTimeout(function () { window.onbeforeunload = checkUnsavedData; }, 100);");
            pageController.Write("      return \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("window.onbeforeunload = checkUnsavedData;");
            pageController.Write("function saveForm() {");
            pageController.Write("  showAjaxLoader();");
            pageController.Write("  var jsContent = editor.getSession().getValue();");
            pageController.Write("  var myUrl = '" + pageController.ScriptPath + "';");
            // The process ID is written into the script as a number. REFERER=JS and the
            // URI-encoded editor text are sent with it, so any characters in the code survive the
            // form encoding.
            pageController.Write(string.Format("  var myData = 'QUERY=PROCESS_FORM_SAVE&ID_PROCESS={0}&REFERER=JS&HTML_JS_CONTENT='+encodeURIComponent(jsContent);", idProcess));
            pageController.Write("  $.ajax({");
            pageController.Write("    url: myUrl,");
            pageController.Write("    data: myData,");
            pageController.Write("    type: 'POST',");
            // async false makes the POST block, so autoSave's save-then-submit branch finishes
            // saving before the test form is submitted.
            pageController.Write("    async: false,");
            pageController.Write("    success: function(data, status, xmlhttp){");
            // A string response whose parsed error field is not an empty string is shown as a
            // failure, with the error as the icon's tooltip. Otherwise the saved text becomes the
            // new baseline in the hidden field.
            pageController.Write("              if(data && typeof data === 'string' && $.parseJSON(data) != null && $.parseJSON(data).error != \"\") {");
            pageController.Write("                  hideAjaxLoader();");
            pageController.Write("                  $(\"#AjaxErrorImage\").attr(\"title\", $.parseJSON(data).error)");
            pageController.Write("                  $(\"#AjaxErrorImage\").fadeIn();");
            pageController.Write("               } else {");
            pageController.Write("                  setFormModification(false);");
            pageController.Write("                  $(\"#HTML_JS_CONTENT\").val(jsContent);");
            pageController.Write("                  hideAjaxLoader();");
            pageController.Write("               }");
            pageController.Write("             },");
            pageController.Write("    error: function(xmlhttp, status, e){");
            pageController.Write("             hideAjaxLoader();");
            // The tooltip is the save-error label, followed by two newlines and the response text
            // when that text is not blank after trimming.
            pageController.Write("             $(\"#AjaxErrorImage\").attr(\"title\", \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignSaveFormError")) + "\" + ($.trim($(xmlhttp.responseText).text()) != '' ? '\\n\\n' + $.trim($(xmlhttp.responseText).text()) : ''));");
            pageController.Write("             $(\"#AjaxErrorImage\").fadeIn();");
            pageController.Write("           }");
            pageController.Write("  });");
            pageController.Write("}");
            // The indicator is shown or hidden only when the state actually flips, so repeated
            // calls with the same value do nothing.
            pageController.Write("function setFormModification(bModified) {");
            pageController.Write("  if (bModified) {");
            pageController.Write("      if (!isFormModified) {");
            pageController.Write("          isFormModified = true;");
            pageController.Write("          $(\"#ChangeIndicator\").show();");
            pageController.Write("      }");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      if (isFormModified) {");
            pageController.Write("          isFormModified = false;");
            pageController.Write("          $(\"#ChangeIndicator\").hide();");
            pageController.Write("      }");
            pageController.Write("  }");
            pageController.Write("}");
            // With no unsaved changes the test form is submitted directly. Otherwise a
            // three-button dialog offers to save and submit, to submit without saving, or to do
            // nothing.
            pageController.Write("function autoSave() {");
            pageController.Write("  if (isFormModified) {");
            pageController.Write("    confirmWith3Buttons(");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptSaveConfirmation")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" , ");
            pageController.Write("        function(){ ");
            pageController.Write("            isCancelAutoSave = false;");
            pageController.Write("            saveForm();");
            pageController.Write("            document.getElementById('FORM_TEST').submit();");
            pageController.Write("        }, ");
            pageController.Write("        function(){ ");
            pageController.Write("            isCancelAutoSave = true;");
            pageController.Write("            document.getElementById('FORM_TEST').submit();");
            pageController.Write("        }, ");
            pageController.Write("        function(){ } ");
            pageController.Write("    );");
            // These run right after the dialog is opened, before any button is chosen. The save
            // callback later resets the flag to false.
            pageController.Write("    isCancelAutoSave = true;");
            pageController.Write("    return false;");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById('FORM_TEST').submit();");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("$(window).resize(function() {");
            pageController.Write("  resizeFormEditor();");
            pageController.Write("});");
            pageController.Write("</script>");

            // A failure in ShowHeader or in the token registration writes an error message and
            // stops the method, so the toolbar and editor are never written.
            try
            {
                // Show the header of the page
                ShowHeader(pageController);

                // Register the Angular CSFR token
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
            }
            catch (AdministrationException ex)
            {
                // AdministrationException shows only its message. Any other exception is also
                // passed to WriteErrorMessage as the third argument.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message);
                return;
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message, ex);
                return;
            }

            // Only the exact value "Y" turns full-screen mode on. It picks the extra CSS classes
            // on the toolbar and editor and the shrink or expand icon and tooltip further down.
            bool formDesignFullFullScreen = pageController.GetHttpParameter("FULL_FULL_SCREEN") == "Y";

            // Show form body
            pageController.Write("<table class=\"FormEditorToolBar " + (formDesignFullFullScreen ? " fullFullScreenFormDesignerToolbar" : string.Empty) + "\" id=\"FormEditorToolBar\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Tooltip texts are HTML-encoded because they sit inside double-quoted attributes.
            pageController.Write("<td class=\"Item ItemIconMiddle\" id=\"BTN_CLEAR\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarNewButtonTooltip")) + "\">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-new-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            // This is the same saveForm that Ctrl-S or Command-S calls in the editor.
            pageController.Write("<td class=\"Item ItemIconMiddle\" id=\"BTN_SAVE\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarSaveButtonTooltip")) + "\" onclick=\"javascript:{saveForm();}\">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-save-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Item ItemButtonMiddle ItemIconMiddle\" id=\"BTN_COMMENT\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarCommentUncommentButtonTooltip")) + "\"  onclick=\"javascript:{editor.toggleCommentLines();} \">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-comment-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            // The view buttons set the QUERY field of the FORM_REDIRECT form to the target page
            // and then submit it.
            pageController.Write("<td id=\"BTN_DESIGN\" class=\"Item ItemButtonMiddle\" onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipDesign")) + "\">", false);
            pageController.Write(pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewDesign")) + "</td>");

            // A missing setting reads as null, which is not "Y", so the source view stays hidden.
            // The ASP.NET button then takes the ItemButtonRight class as the last button.
            bool enableHtmlSource = ConfigurationManager.AppSettings["AdministrationFormEnableHtmlSource"] == "Y";
            pageController.Write("<td id=\"BTN_ASPNET\" class=\"Item " + (enableHtmlSource ? "ItemButtonMiddle" : "ItemButtonRight") + "\" onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_ASPNET';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipAspNet")) + "\">", false);
            pageController.Write(pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewAspNet")) + "</td>");

            // The source button exists only when the setting is "Y". In that case it is the
            // right-hand end of the group.
            if (enableHtmlSource)
            {
                pageController.Write("<td id=\"BTN_SOURCE\" class=\"Item ItemButtonRight\" onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_SOURCE';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipSource")) + "\">", false);
                pageController.Write(pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewSource")) + "</td>");
            }

            pageController.Write("<td class=\"EmptyItem\" >");
            // The error icon stays hidden until a failed save fades it in, and clicking it fades
            // it out again.
            pageController.Write("<img id=\"AjaxErrorImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" onclick=\"$('#AjaxErrorImage').fadeOut();\">");
            pageController.Write("</td>");

            // The fullFullscreen attribute records the current mode ("on" or "off") for
            // toggleFormDesignerFullFullScreen, which receives this cell as a jQuery object.
            pageController.Write("<td style=\"padding-left: 10px;\" class=\"Item ItemIconRight\" align=\"right\" fullFullscreen=\"" + (formDesignFullFullScreen ? "on" : "off") + "\" title=\"" + (formDesignFullFullScreen ? pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipDefaultCanvas")) : pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipMaximizeCanvas"))) + "\" onclick=\"javascript:{toggleFormDesignerFullFullScreen($(this));}\" ><a id=\"expand-fullscreen-link\" href=\"#\" ><img width=\"17\" height=\"17\" id=\"expand-fullscreen-img\" src=\"" + pageController.ImagesFolderPath + (formDesignFullFullScreen ? "shrink.svg" : "expand.svg") + "\" /></a></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<div class=\"FormEditorBodyJs " + (formDesignFullFullScreen ? " fullFullScreenFormDesigner" : string.Empty) + "\" style=\"position:relative;\" id=\"JS_EDITOR\" name=\"JS_EDITOR\" wrap=\"off\">");
            // The loader is placed inside the editor div, which is relatively positioned, so
            // showAjaxLoader overlays the editor area while a save is running.
            pageController.Write("<div id=\"AjaxLoader\" class=\"AjaxLoader\" style=\"display:none;\"><div class=\"AjaxLoaderCenterDiv\"><img id=\"AjaxUpdateImage\" class=\"AjaxImage\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\"/></div></div>");
            // The code is HTML-encoded so that markup or closing tags in it appear as text in the
            // pre. Ace then reads that text. The fixed 900 px height is replaced by
            // resizeFormEditor once the page is ready.
            pageController.Write("<pre id=\"JS_EDITOR_PRE\" style=\" margin:0px 0px 0px 0px; width:100%;height:900px;\">" + pageController.Server.HtmlEncode(htmlJsContent) + "</pre>");
            pageController.Write("</div>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var langTools = ace.require(\"ace/ext/language_tools\");");
            // This creates the global editor that the toolbar handlers, saveForm and the
            // ready-time change handler all use. It has to run before the ready callback fires.
            pageController.Write("  var editor = ace.edit(\"JS_EDITOR_PRE\");");
            pageController.Write("  editor.getSession().setMode(\"ace/mode/javascript\");");
            pageController.Write("  editor.setTheme(\"ace/theme/visualstudio\");");
            pageController.Write("  editor.setOptions({enableBasicAutocompletion: true, enableSnippets : true});");            
            // The key binding calls saveForm from inside Ace, for both Windows and Mac key names.
            pageController.Write("  editor.commands.addCommand({       name: 'saveEditor',        bindKey: { win: 'Ctrl-S', mac: 'Command-S'},       exec: function() {          saveForm();      }  });");
            pageController.Write("  var is_chrome = navigator.userAgent.toLowerCase().indexOf('safari') > -1;");
            pageController.Write("  var is_safari = navigator.userAgent.toLowerCase().indexOf('chrome') > -1;");
            // The padding is added when the user agent contains either token. Both variables are
            // checked together, so their names do not change the outcome.
            pageController.Write("  if (is_chrome || is_safari) {");
            pageController.Write("    document.getElementById(\"JS_EDITOR\").style.padding=\"0px 4px 0px 0px\";");
            pageController.Write("    document.getElementById(\"JS_EDITOR_PRE\").style.padding=\"0px 4px 0px 0px\";");
            pageController.Write("  }");
            pageController.Write("  var tabCompletions = [];");
            pageController.Write("  tabCompletions.push({name:\"@designtime\", value: \"//@designtime\", meta: \"keyword\" });");
            pageController.Write("  var completer = {");
            pageController.Write("    getCompletions: function(editor, session, pos, prefix, callback) {");
            // The completer ignores the prefix and position and always hands back the whole list.
            // That list currently holds only the @designtime keyword, which inserts //@designtime.
            pageController.Write("      var completions = tabCompletions.sort();");
            pageController.Write("      callback(null, completions);");
            pageController.Write("    }");
            pageController.Write("  };");
            pageController.Write("  langTools.addCompleter(completer);");
            pageController.Write("</script>");
            // The hidden field holds the text as it was loaded. The change handler compares
            // against it, and a successful save overwrites it.
            pageController.RegisterHiddenField("HTML_JS_CONTENT", htmlJsContent);
            pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\"></div>");
            pageController.Write("<script type=\"text/javascript\">");
            // This creates the global $WFD_REPORT dialog without opening it, so other script can
            // open it on demand.
            pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
            // The page is closed here. No output follows these tags.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
