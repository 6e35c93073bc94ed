/*
 * Renders the administration page where the stored HTML source of one process form is edited in an
 * Ace code editor. The server side checks that the user is an administrator or a process manager
 * of the requested process, loads the stored FORM_HTML content, and reads one meta tag from it to
 * decide which view buttons the toolbar shows. It then writes the client script, a toolbar whose
 * style and snippet lists are filled from template folders on disk, and the editor itself. In the
 * browser, the editor text is compared with the hidden HTML_FORM_CONTENT field to track unsaved
 * changes. Saving posts the text back to the same script path with QUERY=PROCESS_FORM_SAVE, and a
 * successful save replaces that hidden baseline.
 */
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessFormPages
    {
        public static void ShowSource(PageController pageController)
        {
            // The token is read before anything is written, but it is only placed in the page as a
            // hidden field after ShowHeader succeeds further down.
            string strToken = pageController.GetDalviVioCsrfToken(true);
            // A request without ID_PROCESS yields -1, and that value is still used for both the
            // permission check and the data file lookup.
            int iProcessDefinitionID = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

            // Authorization comes before any header output, so a refused user gets only the
            // security error and none of the editor page.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(iProcessDefinitionID))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // A new manager and data access object are built on each call, using the provider name
            // and connection string from the page controller.
            Selnotec.Workflow.Processes.Design.ProcessDefinitionsManager processDefinitionsManager = new Selnotec.Workflow.Processes.Design.ProcessDefinitionsManager(new Selnotec.My.Data.DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString));

            // This stays false when the form has no content or no matching meta tag; only an
            // explicit meta value can turn it on.
            bool bShowServerSideCode = false;
            // When the content is null or empty, parsing is skipped, but the same value is still
            // written into the editor and the hidden baseline field later.
            string strContent = processDefinitionsManager.GetProcessDataFile(iProcessDefinitionID, "FORM_HTML", pageController.Settings);
            if (!string.IsNullOrEmpty(strContent))
            {
                HtmlAgilityPack.HtmlDocument docHtml = new HtmlAgilityPack.HtmlDocument();
                docHtml.LoadHtml(strContent);
                // The XPath takes the first meta element whose name matches exactly. For example,
                // content="Y" sets the flag, while "y" or "N" leave it false because the
                // comparison is case-sensitive.
                HtmlAgilityPack.HtmlNode nodeFormOptions = docHtml.DocumentNode.SelectSingleNode("//meta[@name='formOptionsEnableServerSideCodeEdit']");
                if (nodeFormOptions != null)
                {
                    bShowServerSideCode = nodeFormOptions.Attributes["content"].Value == "Y";
                }
            }

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, false, false, "HTML 5", false, true, true, "");

            // Each script URL carries the controller Version as a query string, so a change of
            // Version gives the browser a new URL to fetch.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-language_tools.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");

            pageController.Write("<script type=\"text/javascript\">");
            // These page-wide flags are shared by setFormModification, checkUnsavedData and
            // autoSave; isCancelAutoSave records the choice made in the autoSave dialog.
            pageController.Write("var isFormModified = false;");
            pageController.Write("var isCancelAutoSave = false;");
            pageController.Write("var sourceEditorOffset = 0;");
            pageController.Write("var sourceEditorPreOffset = 0;");

            pageController.Write("function resizeFormEditor() {");
            // Height is the window height minus the element's top offset minus MarginBottom. With
            // a window height of 900, a top offset of 120 and a MarginBottom of 20, the editor
            // gets 760.
            pageController.Write(@"  $(""#SOURCE_EDITOR"").height($(window).height() - $(""#SOURCE_EDITOR"").offset().top - " + MarginBottom + ");");
            pageController.Write(@"  $(""#SOURCE_EDITOR_PRE"").height($(window).height() - $(""#SOURCE_EDITOR_PRE"").offset().top - " + MarginBottom + ");");
            pageController.Write("}");

            // Everything up to the closing "});" below runs once the DOM is ready, by which time
            // the inline script further down has already created editorSource.
            pageController.Write("$(document).ready(function() {");
            pageController.Write("  sourceEditorOffset = $(\"#SOURCE_EDITOR\").offset().top");
            pageController.Write("  sourceEditorPreOffset = $(\"#SOURCE_EDITOR_PRE\").offset().top");
            pageController.Write("  resizeFormEditor();");

            // Clear -> confirmation + default template
            pageController.Write("  $(\"#BTN_CLEAR\").click(function() {");
            // On confirmation the default template is fetched by GET from the same script path. If
            // the request fails, the editor is emptied instead. Either way setValue fires the
            // editor change handler, which recomputes the modified flag against the hidden
            // baseline.
            pageController.Write("      $.confirm(");
            // Labels go through FormatUnicodeStringToHexa before they are placed between double
            // quotes in the generated JavaScript; later dialog and unload texts follow the same
            // pattern.
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignNewFormConfirmation")) + "\" , ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
            pageController.Write("          function(){ ");
            // The template request and saveForm both use ScriptPath as their URL, and the server
            // tells them apart by the QUERY value.
            pageController.Write("              var myUrl = '" + pageController.ScriptPath + "';");
            pageController.Write("              $.get(myUrl, { QUERY: 'PROCESS_FORM_GET_DEFAULT_TEMPLATE'}, function(data) {");
            pageController.Write("                  editorSource.getSession().setValue(data);");
            pageController.Write("              })");
            pageController.Write("              .fail(function() {");
            pageController.Write("                  editorSource.getSession().setValue('');");
            pageController.Write("              });");
            pageController.Write("\t\t    }, ");
            // The cancel callback does nothing, so the editor content stays as it is.
            pageController.Write("          function(){ } ");
            pageController.Write("      );");
            pageController.Write("  });");

            // Toolbar -> Tooltip
            pageController.Write("  $('.FormEditorToolBar tr td').tooltip({ position: { my: 'left top', at: 'left bottom+8' },");
            // Tooltips open after a 600 ms delay. The click handler closes the tooltip as soon as
            // a toolbar cell is pressed.
            pageController.Write("      show: { delay: 600, duration: 100 },");
            pageController.Write("      hide: { duration: 100 },");
            pageController.Write("      tooltipClass: 'multiline-tooltip'");
            pageController.Write("  }).click(function (){ ");
            pageController.Write("      $(this).tooltip('close'); ");
            pageController.Write("  }); ");

            // On modification ...
            pageController.Write("editorSource.getSession().on('change', function(){ setFormModification($(\"#HTML_FORM_CONTENT\").val() != editorSource.getSession().getValue()); });");

            // Toolbar -> Design / ASP.NET / JS
            pageController.Write("  $(\"#BTN_DESIGN,#BTN_ASPNET,#BTN_JS\").hover( ");
            // The hover styling targets the three view-switch cells. When bShowServerSideCode is
            // true, BTN_ASPNET and BTN_JS are not rendered, and the selector then matches only
            // BTN_DESIGN.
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

            // Alert when leaving page before saving modified form ...
            pageController.Write("function checkUnsavedData(e) {");
            // Acts only when there are unsaved edits. It sets returnValue on the global event if
            // one exists, otherwise on the argument. It then detaches itself and re-attaches 100
            // ms later, so a second beforeunload inside that window does not prompt again.
            pageController.Write("  if (isFormModified) {");
            pageController.Write("      if (typeof event != 'undefined')");
            pageController.Write("      {");
            pageController.Write("          event.returnValue = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("      }");
            pageController.Write("      else");
            pageController.Write("      {");
            pageController.Write("          e.returnValue = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("      }");
            pageController.Write("      window.onbeforeunload = null;");
            pageController.Write("      window.setTimeout(function () { window.onbeforeunload = checkUnsavedData; }, 100);");
            pageController.Write("      return \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptUnsavedForm")) + "\";");
            pageController.Write("  }");
            pageController.Write("}");
            // The handler is attached at script load, so it is active before the ready block runs.
            pageController.Write("window.onbeforeunload = checkUnsavedData;");

            // The loader div sits inside the editor container and is shown only while a save
            // request is pending.
            pageController.Write("function showAjaxLoader() {");
            pageController.Write("  $(\"#AjaxLoader\").show();");
            pageController.Write("}");
            pageController.Write("function hideAjaxLoader() {");
            pageController.Write("  $(\"#AjaxLoader\").fadeOut();");
            pageController.Write("}");
            pageController.Write("function saveForm() {");
            // The text is captured once at call time; that same string is copied into
            // HTML_FORM_CONTENT if the save succeeds.
            pageController.Write("  var formContent = editorSource.getSession().getValue();");
            pageController.Write("  $(\"#AjaxErrorImage\").hide();");
            pageController.Write("  showAjaxLoader();");
            pageController.Write("  var myUrl = '" + pageController.ScriptPath + "';");
            // The process ID is formatted in on the server and the content is URI-encoded. For ID
            // 42 the body starts
            // "QUERY=PROCESS_FORM_SAVE&ID_PROCESS=42&REFERER=SOURCE&HTML_SOURCE_CONTENT=".
            pageController.Write(string.Format("  var myData = 'QUERY=PROCESS_FORM_SAVE&ID_PROCESS={0}&REFERER=SOURCE&HTML_SOURCE_CONTENT='+encodeURIComponent(formContent);", iProcessDefinitionID));
            pageController.Write("  $.ajax({");
            pageController.Write("    url: myUrl,");
            pageController.Write("    data: myData,");
            pageController.Write("    type: 'POST',");
            // The request is synchronous, so saveForm returns only after the success or error
            // handler has run. autoSave relies on this when it submits FORM_TEST right after
            // calling saveForm.
            pageController.Write("    async: false,");
            pageController.Write("    success: function(data, status, xmlhttp){");
            // A string reply whose parsed JSON has an error value other than the empty string is
            // shown as the error icon's tooltip. Other replies, such as an empty body, count as a
            // successful save.
            pageController.Write("               if(data && typeof data === 'string' && $.parseJSON(data) != null && $.parseJSON(data).error != \"\") {");
            pageController.Write("                  hideAjaxLoader();");
            pageController.Write("                  $(\"#AjaxErrorImage\").attr(\"title\", $.parseJSON(data).error)");
            pageController.Write("                  $(\"#AjaxErrorImage\").fadeIn();");
            pageController.Write("               } else {");
            // Clearing the flag and replacing the hidden baseline makes later change events
            // measure edits against the text just saved, not the text the page was loaded with.
            pageController.Write("                  setFormModification(false);");
            pageController.Write("                  $(\"#HTML_FORM_CONTENT\").val(formContent);");
            pageController.Write("                  hideAjaxLoader();");
            pageController.Write("               }");
            pageController.Write("             },");
            pageController.Write("    error: function(xmlhttp, status, e){");
            pageController.Write("             hideAjaxLoader();");
            // The tooltip is the save-error label, followed by two newlines and the trimmed text
            // of the response body (read as HTML) when that text is not empty.
            pageController.Write("             $(\"#AjaxErrorImage\").attr(\"title\", \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignSaveFormError")) + "\" + ($.trim($(xmlhttp.responseText).text()) != '' ? '\\n\\n' + $.trim($(xmlhttp.responseText).text()) : ''));");
            pageController.Write("             $(\"#AjaxErrorImage\").fadeIn();");
            pageController.Write("           }");
            pageController.Write("  });");
            pageController.Write("}");

            // With unsaved edits, a three-button dialog offers save then submit, submit without
            // saving, or doing nothing. Without edits, FORM_TEST is submitted at once.
            pageController.Write("function autoSave() {");
            pageController.Write("  if (isFormModified) {");
            pageController.Write("    confirmWith3Buttons(");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessFormDesignJavascriptSaveConfirmation")) + "\" , ");
            pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" , ");
            pageController.Write("        function(){ ");
            pageController.Write("            isCancelAutoSave = false;");
            pageController.Write("            saveForm();");
            // Because saveForm is synchronous, this submit happens only after the save request has
            // finished.
            pageController.Write("            document.getElementById('FORM_TEST').submit();");
            pageController.Write("        }, ");
            pageController.Write("        function(){ ");
            pageController.Write("            isCancelAutoSave = true;");
            pageController.Write("            document.getElementById('FORM_TEST').submit();");
            pageController.Write("        }, ");
            pageController.Write("        function(){ } ");
            pageController.Write("    );");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById('FORM_TEST').submit();");
            pageController.Write("  }");
            pageController.Write("}");

            // The flag and the ChangeIndicator are updated only when the state actually changes,
            // so repeated calls with the same value do nothing.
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

            // Styles
            pageController.Write("function insertStyle() {");
            // The form is marked modified before inserting. The value inserted at the cursor is
            // the selected option's value, which is the full text of a CSS file.
            pageController.Write("  setFormModification(true);");
            pageController.Write("  var valor=$(\"#STYLES\").val();");
            pageController.Write("  editorSource.insert(valor);");
            pageController.Write("}");

            // Template
            pageController.Write("function insertTemplate() {");
            // Works like insertStyle but reads the TEMPLATE list. It is triggered by the add
            // button rather than by a change of selection, so the same snippet can be inserted
            // repeatedly.
            pageController.Write("  setFormModification(true);");
            pageController.Write("  var valor=$(\"#TEMPLATE\").val();");
            pageController.Write("  editorSource.insert(valor);");
            pageController.Write("}");

            // FormEditor resizing
            pageController.Write("$(window).resize(function() {");
            // Keeps both editor elements sized to the window using the same formula as the initial
            // sizing.
            pageController.Write("  resizeFormEditor();");
            pageController.Write("});");

            pageController.Write("</script>");

            try
            {
                // If ShowHeader throws, an error message is written and the method returns. The
                // scripts above are already in the response, but the toolbar and editor are not.
                // An AdministrationException shows only its message, while any other exception is
                // passed along as well.
                ShowHeader(pageController);
                // The CSRF token becomes a hidden field only on this success path.
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", strToken);
            }

            catch (AdministrationException exAdministration)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exAdministration.Message);
                return;
            }
            catch (System.Exception exSystem)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exSystem.Message, exSystem);
                return;
            }

            // Only the exact value "Y" turns this on. It adds the full-screen classes to the
            // toolbar and editor and selects the shrink icon and tooltip for the expand cell.
            bool bFullFullScreen = (pageController.GetHttpParameter("FULL_FULL_SCREEN") == "Y");

            // Toolbar
            pageController.Write("<table class=\"FormEditorToolBar " + (bFullFullScreen ? " fullFullScreenFormDesignerToolbar" : string.Empty) + "\" id=\"FormEditorToolBar\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Tooltip labels are HTML-encoded because they are written inside title attributes.
            pageController.Write("<td class=\"Item ItemIconMiddle\" id=\"BTN_CLEAR\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarNewFormButtonTooltip")) + "\">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-new-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Item ItemIconMiddle\" id=\"BTN_SAVE\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarSaveFormButtonTooltip")) + "\" onclick=\"javascript:{saveForm();}\">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-save-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Item ItemIconRight\" id=\"BTN_COMMENT\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarCommentUncommentButtonTooltip")) + "\"  onclick=\"javascript:{editorSource.toggleCommentLines();} \">", false);
            pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "formeditor-comment-a.svg\" width=\"20\" height=\"20\" border=\"0\" />", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Item ItemSelectIconLeft\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarStylesButton")) + "</td>");
            pageController.Write("<td class=\"Item ItemSelectIconRight\">");
            pageController.Write("<select id=\"STYLES\" name=\"STYLES\" class=\"Select\" onchange=\"javascript:{insertStyle();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarStylesButtonTooltip")) + "\">", false);
            // This outer optgroup acts as the placeholder entry, and every template folder's group
            // is written inside it until it is closed after the loop.
            pageController.Write("<optgroup value=\"\" label=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarStylesOptionEmpty")) + "\">", false);

            // Maps each template folder name to its path. It is filled while the styles list is
            // built and reused below for the sections and fields lists.
            Selnotec.My.Collections.KeyedList listForms = new Selnotec.My.Collections.KeyedList();
            // For each subfolder with at least one .css file in its css folder, an empty optgroup
            // is written as a spacer, followed by a group labelled with the folder name. A folder
            // named "Default" uses a localized label instead.
            foreach (string strFormPath in System.IO.Directory.GetDirectories(Helper.GetFormsTemplatePathWithUserLanguage(pageController)))
            {
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(strFormPath);

                listForms.Add(dirInfo.Name, strFormPath);

                if (System.IO.Directory.Exists(strFormPath + "/css/"))
                {
                    string[] myFiles = System.IO.Directory.GetFiles(strFormPath + "/css/", "*.css");

                    if (myFiles.Length > 0)
                    {
                        pageController.Write("<optgroup />");
                        pageController.Write("<optgroup value=\"\" class=\"MainOption\"  label=\"" + pageController.Server.HtmlEncode(dirInfo.Name == "Default" ? pageController.GetLabel("ProcessFormDesignToolbarStylesMainOptionDefault") : dirInfo.Name) + "\">", false);

                        foreach (string strFile in myFiles)
                        {
                            System.IO.FileInfo myFileInfo = new System.IO.FileInfo(strFile);

                            // The option value holds the whole CSS file, HTML-encoded, so the
                            // browser's .val() returns the raw text to insertStyle. The shown name
                            // drops ".css", so "blue.css" appears as "blue".
                            pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(System.IO.File.ReadAllText(strFile, System.Text.Encoding.UTF8)) + "\">" + pageController.Server.HtmlEncode(myFileInfo.Name.Replace(".css", string.Empty)) + "</option>", false);
                        }

                        pageController.Write("</optgroup>");
                    }
                }
            }
            // Closes the placeholder optgroup opened before the folder loop.
            pageController.Write("</optgroup>");
            pageController.Write("</select>", false);
            pageController.Write("</td>");

            pageController.Write("<td class=\"Item ItemSelectIconLeft\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarToolsButton")) + "</td>");
            pageController.Write("<td class=\"Item ItemSelectIconMiddle\">");
            // This list has no onchange handler; its selection is only inserted when
            // BTN_ADD_TEMPLATE is clicked.
            pageController.Write("<select id=\"TEMPLATE\" name=\"TEMPLATE\" class=\"Select\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarToolsButtonTooltip")) + "\">", false);
            // Options with an empty value act as blanks and headings; choosing one and pressing
            // add inserts nothing but still marks the form as modified.
            pageController.Write("<option value=\"\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarToolsOptionEmpty")) + "</option>", false);

            pageController.Write("<option value=\"\"></option><option value=\"\" class=\"MainOption\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarToolsMainOptionForms")) + "</option>", false);

            // The default form template comes from Helper, and its display name is the label with
            // ".txt" removed.
            pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(Helper.GetDefaultHtmlFormTemplateContent(pageController)) + "\">" + pageController.GetLabel("ProcessFormDesignDefaultTemplateName").Replace(".txt", string.Empty) + "</option>", false);

            // For each template folder, its sections are listed first and then its fields, each
            // under its own heading only when that subfolder has .txt files.
            foreach (string strFormKey in listForms.Keys)
            {
                if (System.IO.Directory.Exists(string.Format("{0}/sections/", listForms[strFormKey])))
                {
                    string[] myFiles = System.IO.Directory.GetFiles(string.Format("{0}/sections/", listForms[strFormKey]), "*.txt");

                    if (myFiles.Length > 0)
                    {
                        // Default and Custom folders take heading labels whose keys are built by
                        // concatenation, for example
                        // "ProcessFormDesignToolbarToolsMainOptionCustomSections". Any other
                        // folder uses the generic label with the folder name as its argument.
                        // Custom headings and entries get extra CSS classes.
                        pageController.Write("<option value=\"\"></option><option value=\"\" class=\"MainOption" + (strFormKey == "Custom" ? " MainOptionCustomSection" : string.Empty) + "\">" + pageController.Server.HtmlEncode(strFormKey == "Default" || strFormKey == "Custom" ? pageController.GetLabel("ProcessFormDesignToolbarToolsMainOption" + strFormKey + "Sections") : pageController.GetLabel("ProcessFormDesignToolbarToolsMainOptionOtherSections", strFormKey)) + "</option>", false);

                        foreach (string strFile in myFiles)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFile);

                            pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(System.IO.File.ReadAllText(strFile, System.Text.Encoding.UTF8)) + "\"" + (strFormKey == "Custom" ? " class=\"CustomSection\"" : string.Empty) + ">" + pageController.Server.HtmlEncode(fileInfo.Name.Replace(".txt", string.Empty)) + "</option>", false);
                        }
                    }
                }

                if (System.IO.Directory.Exists(string.Format("{0}/fields/", listForms[strFormKey])))
                {
                    string[] myFiles = System.IO.Directory.GetFiles(string.Format("{0}/fields/", listForms[strFormKey]), "*.txt");

                    if (myFiles.Length > 0)
                    {
                        pageController.Write("<option value=\"\"></option><option value=\"\" class=\"MainOption" + (strFormKey == "Custom" ? " MainOptionCustomField" : string.Empty) + "\">" + pageController.Server.HtmlEncode(strFormKey == "Default" || strFormKey == "Custom" ? pageController.GetLabel("ProcessFormDesignToolbarToolsMainOption" + strFormKey + "Fields") : pageController.GetLabel("ProcessFormDesignToolbarToolsMainOptionOtherFields", strFormKey)) + "</option>", false);

                        foreach (string strFile in myFiles)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFile);

                            // A field file whose full name, including ".txt", matches the
                            // ProcessFormDesignToolbarToolsOptionSelected label regardless of case
                            // is written as selected, so it is preselected when the page loads.
                            // Otherwise the two branches produce the same markup.
                            pageController.Write(fileInfo.Name.Equals(pageController.GetLabel("ProcessFormDesignToolbarToolsOptionSelected"), System.StringComparison.InvariantCultureIgnoreCase) ? "<option selected value=\"" + pageController.Server.HtmlEncode(System.IO.File.ReadAllText(strFile, System.Text.Encoding.UTF8)) + "\"" + (strFormKey == "Custom" ? " class=\"CustomField\"" : string.Empty) + ">" + pageController.Server.HtmlEncode(fileInfo.Name.Replace(".txt", string.Empty)) + "</option>" : "<option value=\"" + pageController.Server.HtmlEncode(System.IO.File.ReadAllText(strFile, System.Text.Encoding.UTF8)) + "\"" + (strFormKey == "Custom" ? " class=\"CustomField\"" : string.Empty) + ">" + pageController.Server.HtmlEncode(fileInfo.Name.Replace(".txt", string.Empty)) + "</option>", false);
                        }
                    }
                }
            }

            pageController.Write("</select>", false);
            pageController.Write("</td>");

            // Insert it!
            pageController.Write("<td id=\"BTN_ADD_TEMPLATE\" class=\"Item ItemIconMiddle\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarAddButtonTooltip")) + "\" href=\"#\" onclick=\"javascript:{insertTemplate();}\">", false);
            // The plus icon is nudged down by 1px to line up with the other toolbar icons.
            pageController.Write("<img style=\"position:relative;top:1px;\" class=\"Image\" src=\"" + pageController.ImagesFolderPath + "plus-s.svg\" width=\"14\" height=\"14\" border=\"0\" />", false);
            pageController.Write("</td>");

            // Switching views sets the QUERY field of FORM_REDIRECT and submits that form. When
            // the other view buttons are hidden, this cell loses its right border because it
            // stands alone.
            pageController.Write("<td id=\"BTN_DESIGN\" class=\"Item ItemButtonLeft\"" + (bShowServerSideCode ? " style=\"border-right-width: 0px;\"" : string.Empty) + " onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipDesign")) + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewDesign")) + "</td>");

            // The ASP.NET and JavaScript view buttons are written only when the meta flag was not
            // "Y".
            if (!bShowServerSideCode)
            {
                pageController.Write("<td id=\"BTN_ASPNET\" class=\"Item ItemButtonMiddle\" onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_ASPNET';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipAspNet")) + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewAspNet")) + "</td>");
                pageController.Write("<td id=\"BTN_JS\" class=\"Item ItemButtonRight\" onClick=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_JS';document.getElementById('FORM_REDIRECT').submit();}\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignToolbarTooltipJavaScript")) + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessFormDesignViewJavaScript")) + "</td>");
            }

            pageController.Write("<td class=\"EmptyItem\">");
            // saveForm hides this icon before each attempt and fades it in on failure; clicking
            // the icon dismisses it.
            pageController.Write("<img id=\"AjaxErrorImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" onclick=\"$('#AjaxErrorImage').fadeOut();\">");
            pageController.Write("</td>");

            // Expand
            pageController.Write("<td style=\"padding-left: 10px;\" class=\"Item ItemIconRight\" align=\"right\" fullFullscreen=\"" + (bFullFullScreen ? "on" : "off") + "\" title=\"" + (bFullFullScreen ? pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipDefaultCanvas")) : pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipMaximizeCanvas"))) + "\"  onclick=\"javascript:{toggleFormDesignerFullFullScreen($(this));}\" ><a id=\"expand-fullscreen-link\" href=\"#\" ><img width=\"17\" height=\"17\" id=\"expand-fullscreen-img\" src=\"" + pageController.ImagesFolderPath + (bFullFullScreen ? "shrink.svg" : "expand.svg") + "\" /></a></td>");

            pageController.Write("</tr>");
            pageController.Write("</table>");

            // SourceCode
            pageController.Write("<div class=\"FormEditorBodySource " + (bFullFullScreen ? " fullFullScreenFormDesigner" : string.Empty) + "\" id=\"SOURCE_EDITOR\" name=\"SOURCE_EDITOR\" wrap=\"off\" style=\"position:relative;\">");
            // The loader is placed inside the relatively positioned editor container so it can
            // cover the editor area.
            pageController.Write("<div id=\"AjaxLoader\" class=\"AjaxLoader\" style=\"display:none;\"><div class=\"AjaxLoaderCenterDiv\"><img id=\"AjaxUpdateImage\" class=\"AjaxImage\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\"/></div></div>");
            // The stored source is HTML-encoded here, so Ace, which reads the element's text,
            // starts with the raw markup. An empty form gives an empty editor.
            pageController.Write("<pre id=\"SOURCE_EDITOR_PRE\" style=\"margin:0px 0px 0px 0px; width:100%; height:100%;\" >" + pageController.Server.HtmlEncode(strContent) + "</pre>");
            pageController.Write("</div>");
            // This must come after the pre element exists. It creates the global editorSource used
            // by the earlier functions, all of which run only later. It also sets HTML mode, turns
            // off the background worker, and enables autocompletion and snippets.
            pageController.Write("<script type=\"text/javascript\"> var langTools = ace.require(\"ace/ext/language_tools\"); var editorSource = ace.edit(\"SOURCE_EDITOR_PRE\");  editorSource.getSession().setMode(\"ace/mode/html\");  editorSource.getSession().setUseWorker(false);   editorSource.setOptions({enableBasicAutocompletion: true, enableSnippets : true}); langTools.removeLocalKeywords(); </script> ");
            // Sets the editor height right away, before the ready handler runs, using the same
            // formula as resizeFormEditor.
            pageController.Write(string.Format(@"<script type=""text/javascript""> $(""#SOURCE_EDITOR_PRE"").height($(window).height() - $(""#SOURCE_EDITOR_PRE"").offset().top - {0});</script> ", MarginBottom));
            // Binds Ctrl-S, and Command-S on Mac, to saveForm inside the editor.
            pageController.Write("<script type=\"text/javascript\">  editorSource.commands.addCommand({       name: 'saveSourceEditor',        bindKey: { win: 'Ctrl-S', mac: 'Command-S'},       exec: function() {            saveForm();      }}); </script>");
            // Only when the user agent contains "chrome" are 4px of right padding added to both
            // editor elements.
            pageController.Write("<script type=\"text/javascript\"> var is_chrome = navigator.userAgent.toLowerCase().indexOf('chrome') > -1;  if(is_chrome){document.getElementById(\"SOURCE_EDITOR\").style.padding=\"0px 4px 0px 0px\"; document.getElementById(\"SOURCE_EDITOR_PRE\").style.padding=\"0px 4px 0px 0px\";} </script>");

            // Holds the loaded source as the baseline that the change handler compares against;
            // saveForm replaces it after each successful save.
            pageController.RegisterHiddenField("HTML_FORM_CONTENT", strContent);

            // Modal Dialog
            pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\" ></div>");
            pageController.Write("<script type=\"text/javascript\">");
            // Creates the dialog closed and keeps it in the global $WFD_REPORT.
            pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
            pageController.Write("</script>");

            // The page is closed here by hand after all body output has been written.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
