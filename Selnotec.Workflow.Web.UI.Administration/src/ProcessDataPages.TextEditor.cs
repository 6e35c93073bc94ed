/*
 * Renders a dialog page that hosts an Ace code editor for one process data value, which is either
 * a file (a type, a name and content) or free text. HTTP parameters choose the mode and the
 * records to load. When an existing file is edited, its content comes either from database bytes
 * or from a file on disk, and it is HTML-encoded into the editor's pre element. The page then
 * emits localized labels, an autocomplete macro list built from related data and from macro
 * definition categories, and footer buttons. A read-only process changes the title, disables the
 * inputs, locks the editor and removes both save buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Selnotec.Security;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDataPages
    {
        /// <summary>
        /// Writes the whole HTML document in one pass through pageController.Write, so the order of
        /// the Write calls is the order of the markup: head scripts, body, the editor table, macro
        /// scripts, then the footer.
        /// </summary>
        public static void TextEditor(PageController pageController)
        {
            // Empty defaults are kept when no existing file is loaded (text mode, or creating a
            // file), so the editor starts empty and the file name input is blank.
            string fileName = string.Empty;
            string fileContent = string.Empty;
            // Becomes true only when the related data row says STOREINDB is "Y"; it chooses
            // between reading bytes from the database and reading a file from disk.
            bool storeInDB = false;

            ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflowActionsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            WorkflowDataManager workflowDataManager = new WorkflowDataManager(pageController.Settings, null);

            // A missing or unparsable parameter yields -1; every lookup below receives these ids
            // unchecked.
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int idRelData = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            int idWKFData = pageController.GetInt32HttpParameter("ID_DATASET_DEFAULT", -1);
            // Only the exact value "Y" turns a flag on; a missing parameter or any other value
            // leaves it false.
            bool editFile = pageController.GetHttpParameter("EDIT_FILE", "N") == "Y";
            // typeFile selects file mode (file type selector, name input, content loaded below);
            // otherwise the page edits a text value taken from the parent window.
            bool typeFile = pageController.GetHttpParameter("TYPE_FILE", "N") == "Y";

            // The read-only flag drives four outputs: the dialog title, the disabled file inputs,
            // editor.setReadOnly, and the absence of the save buttons.
            bool isReadOnly = processDataManager.IsProcessReadOnly(idProcess);

            // The returned dictionary is keyed by macro category; the loops below index it with
            // fixed keys such as "SYSTEM" and "USER", so each key must be present or a
            // KeyNotFoundException is thrown.
            Dictionary<string, DataSet> macroDefinitions = new MacroDefinitionsManager(pageController.Settings).GetMacroDataSet(pageController.CurrentUserIdentity.Language, null);

            // The header must be written before any script tag, because every later Write appends
            // to the same response.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, true, true, "HTML 5", false, true, true, "process.data.edit");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>");

            // Content is loaded only when editing an existing file; creating a file needs none,
            // and text mode receives its value from the parent page's VALUE_TEXT field later.
            if ((typeFile) && (editFile))
            {
                // Reads only the STOREINDB column of the related data record; with no row,
                // storeInDB keeps its default of false.
                DataSet processDataSettings = processDataManager.GetProcessData(idRelData, new string[] { "STOREINDB" });

                if (processDataSettings.Tables[0].Rows.Count > 0)
                    storeInDB = DataAccess.GetStringFieldValue(processDataSettings.Tables[0].Rows[0], "STOREINDB", "N") == "Y";

                // The settings DataSet is released as soon as the flag has been read.
                processDataSettings.Dispose();

                // A single row supplies both the stored file name and, when stored in the
                // database, the raw content bytes.
                DataRow filePath = workflowDataManager.GetWorkflowDataValue(idWKFData, new string[] { "VALUE_FILE_NAME", "VALUE_FILE_CONTENT" });
                fileName = DataAccess.GetStringFieldValue(filePath, "VALUE_FILE_NAME", null);

                // The bytes are decoded as UTF-8 and HTML-encoded because they are written inside
                // a pre element; for example "<b>" becomes "&lt;b&gt;" and is shown literally
                // rather than parsed as markup.
                if (storeInDB)
                    fileContent = pageController.Server.HtmlEncode(System.Text.Encoding.UTF8.GetString((byte[])filePath["VALUE_FILE_CONTENT"]));
                else
                {
                    // For disk storage the workflow data record resolves to a path; when no file
                    // exists there, fileContent stays empty instead of a read error being raised.
                    string path = workflowDataManager.GetWorkflowDataFilePath(idWKFData, true);
                    if (System.IO.File.Exists(path))
                        fileContent = pageController.Server.HtmlEncode(System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8));
                }
            }

            // Ace and its language tools and modelist extensions must load before the inline
            // script below, which calls ace.require for the modelist.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-language_tools.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-modelist.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");

            pageController.Write("<script type=\"text/javascript\">");

            // Installs an empty close handler on the parent window's dialog before the page
            // configures the dialog further.
            pageController.Write("window.parent.$WFD_DATA_LVL2.dialog({ close : function(){ }});");
            pageController.Write("localStrings = new Array();");
            // Each label passes through StringsHelper.FormatUnicodeStringToHexa before it is
            // placed between double quotes in the script, so characters in the label are not
            // written raw into the JavaScript string literal.
            pageController.Write("localStrings[\"ProcessDataTextEditorFileNameLengthExceeds\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataTextEditorFileNameLengthExceeds")) + "\";");
            pageController.Write("localStrings[\"ProcessDataTextEditorInvalidCharactersInFileName\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataTextEditorInvalidCharactersInFileName")) + "\";");
            pageController.Write("localStrings[\"ProcessWorkflowDesignTitleDialogError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\";");
            pageController.Write("localStrings[\"ProcessDataEditorAutoCompleteMetaData\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteMetaData")) + "\";");
            pageController.Write("localStrings[\"ProcessDataEditorAutoCompleteValueData\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteValueData")) + "\";");
            pageController.Write("localStrings[\"ProcessDataEditorAutoCompleteDescriptionData\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteDescriptionData")) + "\";");
            pageController.Write("localStrings[\"ProcessDataEditorAutoCompleteAttachmentData\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteAttachmentData")) + "\";");
            // Page-level globals shared by the client functions: editor is assigned by
            // createAceEditor, and modelist maps file names to Ace modes.
            pageController.Write("var editor = null; var modelist = ace.require(\"ace/ext/modelist\"); var mode = null;");

            // These three globals are filled by the macro script further down; tabMacroData holds
            // autocomplete entries, while dataList and macroList collect codes as pipe-terminated
            // strings.
            pageController.Write("var tabMacroData = [];");
            pageController.Write("var dataList = \"\";");
            pageController.Write("var macroList = \"\";");

            string title;
            // Title choice, for example: file mode, not read-only, and editFile false gives the
            // CreateFile label; a read-only process always gets a View label, whatever editFile
            // says.
            if (typeFile)
                title = isReadOnly ? pageController.GetLabel("ProcessDataTextEditorTitleViewFile") : pageController.GetLabel(editFile ? "ProcessDataTextEditorTitleEditFile" : "ProcessDataTextEditorTitleCreateFile");
            else
                title = isReadOnly ? pageController.GetLabel("ProcessDataTextEditorTitleViewText") : pageController.GetLabel("ProcessDataTextEditorTitleEditText");

            // The title goes into a single-quoted JavaScript string, so it is JavaScript-encoded
            // to keep an apostrophe in a label from ending that string early.
            pageController.Write("if(window.parent.$WFD_DATA_LVL2 != null) { window.parent.$WFD_DATA_LVL2.dialog('option', 'title', '" + System.Web.HttpUtility.JavaScriptStringEncode(title) + "'); }");

            // Resizing the parent dialog re-runs resizeFormEditor, so the editor keeps filling the
            // dialog.
            pageController.Write("window.parent.$WFD_DATA_LVL2.dialog({ ");
            pageController.Write("  resize: function(event,ui){ resizeFormEditor(); }");
            pageController.Write("});");

            // Once the DOM is ready, the editor is sized and onchangeEventSelectMode is run once
            // to apply the currently selected mode.
            pageController.Write("$(document).ready(function() {");
            pageController.Write("  resizeFormEditor();");
            pageController.Write("  onchangeEventSelectMode();");
            pageController.Write("});");
            pageController.Write("</script>");

            pageController.Write("</head>");

            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" >");

            pageController.Write("<div class=\"DivContentBodyWrapper\" style=\"top:-1px;\">");
            pageController.Write("<div class=\"DivContentBody\"> ");

            // The empty key is the "no highlighting" option, and BuildSelectOptions below
            // preselects it by passing "" as the selected value; JS and VBS are the only other
            // choices, and they are used only in text mode.
            Dictionary<string, string> syntaxLabels = new Dictionary<string, string>() {{ "", pageController.GetLabel("ProcessDataTextEditorLabelSyntaxNone") },
                                                                                        { "JS", pageController.GetLabel("ProcessDataTextEditorLabelSyntaxJavaScript") },
                                                                                        { "VBS", pageController.GetLabel("ProcessDataTextEditorLabelSyntaxVBScript") }
                                                                                       };

            pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"100%\"> ");
            // File mode renders a type selector and a name input; text mode renders only the
            // syntax highlighting select with id TEXT_LANG.
            if (typeFile)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" style=\"width:60px;\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDataTextEditorLabelFileType") + " </span></td>");
                // The extension is passed without its dot, so "report.txt" gives "txt";
                // JavaScriptStringEncode keeps a quote in it from breaking the single-quoted
                // argument, and the second argument is "disabled" or empty.
                pageController.Write("<td class=\"CellValue\"  style=\"width:175px;\" ><script> createSelectAllTypesEditor('" + System.Web.HttpUtility.JavaScriptStringEncode(System.IO.Path.GetExtension(fileName).Replace(".", "")) + "', '" + (isReadOnly ? "disabled" : "") + "'); </script></td>");
                pageController.Write("<td  class=\"CellLabel\" style=\"width:60px; padding-left:50px; \"><span class=\"Label\"> " + pageController.GetLabel("ProcessDataTextEditorLabelFileName") + " </span></td>");
                pageController.Write("<td class=\"CellValue\" style=\"width:175px; \">", false);
                // The input shows the name without its extension ("report.txt" gives "report"),
                // HTML-encoded because it sits inside a double-quoted attribute; the extension is
                // chosen separately through the type selector.
                pageController.Write("<input " + (isReadOnly ? "disabled" : "") + " class=\"InputText\" type=\"text\" style=\"width:175px; \" name=\"FILENAME_EDITOR\" value=\"" + pageController.Server.HtmlEncode(System.IO.Path.GetFileNameWithoutExtension(fileName)) + "\" /></td>");
                pageController.Write("<td style=\"width:100%;\"></td>");
                pageController.Write("</tr>");
            }
            else
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\" style=\"width:60px;\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDataTextEditorLabelSyntaxHighlighting") + " </span></td>");
                pageController.Write("<td class=\"CellValue\"  style=\"width:175px;\" >");
                pageController.Write("<select id=\"TEXT_LANG\">");
                pageController.BuildSelectOptions(syntaxLabels, "");
                pageController.Write("</select>");
                pageController.Write("</td>");
                pageController.Write("<td style=\"width:100%;\"></td>");
                pageController.Write("</tr>");
            }

            pageController.Write("<tr class=\"Row\">");
            // colspan 5 matches the five cells of the file-mode row, so the editor spans the full
            // table width.
            pageController.Write("<td class=\"CellValue\" colspan=\"5\" style=\"padding-left:0px; " + (typeFile ? "padding-top:10px;" : "") + " \">");
            pageController.Write("  <div style=\"position:relative; border:1px solid #B3B3B3;\" id=\"DATA_EDITOR\" name=\"DATA_EDITOR\" wrap=\"off\">");
            // fileContent was HTML-encoded when it was loaded, so it is concatenated here without
            // further encoding; the fixed 328px height is the starting size before
            // resizeFormEditor adjusts it.
            pageController.Write("      <pre id=\"DATA_EDITOR_PRE\" style=\" margin:0px 0px 0px 0px; width:100%;height:328px;\" >" + fileContent + "</pre>");
            pageController.Write("  </div>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<script type=\"text/javascript\">");

            // Each related data record of the process registers its macros on the client through
            // addMacrosForDataTypeFile, with both the name and the datatype id JavaScript-encoded
            // for the single-quoted arguments.
            DataSet relDataManager = processWorkflowActionsManager.GetProcessRelData(idProcess);
            for (int i = 0; i < relDataManager.Tables["WFRELDATA"].Rows.Count; i++)
            {
                DataRow row = relDataManager.Tables["WFRELDATA"].Rows[i];
                string relDataName = row["NAME"].ToString();

                pageController.Write("  addMacrosForDataTypeFile('" + System.Web.HttpUtility.JavaScriptStringEncode(relDataName) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(row["ID_DATATYPE"].ToString()) + "');");
            }

            // The two activity link macros are pushed first, so they lead the autocomplete list;
            // unlike the definitions below, they are added to dataList, not macroList.
            pageController.Write("  tabMacroData.push({caption:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteLaunchActionLinkData")) + "' , name:'<WF_LINK_ACTIVITY_INST_LAUNCH>', value:'<WF_LINK_ACTIVITY_INST_LAUNCH>', meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
            pageController.Write("  tabMacroData.push({caption:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataEditorAutoCompleteViewActionLinkData")) + "' , name:'<WF_LINK_ACTIVITY_INST_FORM>', value:'<WF_LINK_ACTIVITY_INST_FORM>', meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
            pageController.Write("  dataList += \"<WF_LINK_ACTIVITY_INST_LAUNCH>|<WF_LINK_ACTIVITY_INST_FORM>|\"");

            // Every category loop builds its entries the same way: CODE "DATE" becomes the macro
            // "<DATE>", the caption is the category label, a dot and the row's LABEL, and the code
            // is appended to macroList followed by a pipe.
            foreach (DataRow row in macroDefinitions["SYSTEM"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroSystem") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Process-level macros are added after the system ones; the loop order decides the
            // order of the entries in tabMacroData.
            foreach (DataRow row in macroDefinitions["PROCESS"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroProcess") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Request macros use the same CODE and LABEL construction, captioned with the
            // MacroRequest label.
            foreach (DataRow row in macroDefinitions["REQUEST"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroRequest") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Macros from the "ACTIVITY" category are captioned with the MacroAction label.
            foreach (DataRow row in macroDefinitions["ACTIVITY"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroAction") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Macros from the "ACTIVITY_INST" category are captioned with the MacroCurrentAction
            // label, which keeps them apart from the "ACTIVITY" entries above in the list.
            foreach (DataRow row in macroDefinitions["ACTIVITY_INST"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroCurrentAction") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }
                
            // Current-user macros; the missing indentation in these two Write calls changes only
            // the whitespace of the emitted script.
            foreach (DataRow row in macroDefinitions["USER"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroCurrentUser") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("macroList += \"" + macroCode + "|\"");
            }
                
            // Macros for the assigned user come from the "ASSIGNEE" category.
            foreach (DataRow row in macroDefinitions["ASSIGNEE"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroAssignedUser") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }
            // Requester and initiator macros follow in that order, each with its own caption
            // prefix.
            foreach (DataRow row in macroDefinitions["REQUESTER"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroRequester") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            foreach (DataRow row in macroDefinitions["INITIATOR"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroInitiator") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Macros from the "PARENT" category are captioned with the MacroParent label.
            foreach (DataRow row in macroDefinitions["PARENT"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroParent") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            // Application setting macros are added last; after this loop, tabMacroData and
            // macroList are complete for the editor's autocomplete.
            foreach (DataRow row in macroDefinitions["APP_SETTING"].Tables[0].Rows)
            {
                string macroCode = "<" + DataAccess.GetStringFieldValue(row, "CODE", string.Empty) + ">";
                string macroName = pageController.GetLabel("MacroAppSettings") + "." + DataAccess.GetStringFieldValue(row, "LABEL", string.Empty);
                pageController.Write("  tabMacroData.push({caption:\"" + macroName + "\",name:\"" + macroCode + "\" , value: \"" + macroCode + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");

                pageController.Write("  macroList += \"" + macroCode + "|\"");
            }

            pageController.Write("</script>");

            pageController.Write("<script type=\"text/javascript\">");
            // createAceEditor receives the file name, which is empty in text mode or when creating
            // a file; the calls that follow use the editor global that it sets.
            pageController.Write("  createAceEditor('" + System.Web.HttpUtility.JavaScriptStringEncode(fileName) + "');");
            // Text mode copies the initial value from the VALUE_TEXT field of the parent form
            // document, rather than using the empty pre content.
            if (!typeFile)
            {
                pageController.Write("  editor.getSession().setValue(parent.$WFD_SHOW_FORM_DOC.document.getElementById('VALUE_TEXT').value);");
                // The pre element's title attribute shows the text length, set once here and kept
                // current by the change handler below.
                pageController.Write("  document.getElementById(\"DATA_EDITOR_PRE\").title=editor.getSession().getValue().length;");
                pageController.Write("  editor.getSession().on('change', function() {");
                pageController.Write("      document.getElementById(\"DATA_EDITOR_PRE\").title=editor.getSession().getValue().length;");
                pageController.Write("  });");
            }
            // setReadOnly must come after createAceEditor, because it acts on the editor instance
            // created there.
            if (isReadOnly)
            {
                pageController.Write("  editor.setReadOnly(true);");
            }
            // The closing tags match the wrapper divs and the table opened before the editor row;
            // the editor scripts sit inside the table after its rows.
            pageController.Write("</script>");
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // The Close button is always shown and only closes the parent dialog; it does not save
            // anything.
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataFormButtonClose") + "\" onclick=\"window.parent.$WFD_DATA_LVL2.dialog('close');\" />", false);

            // Both save buttons exist only when the process is editable; saveTextEditor gets true
            // in file mode and false in text mode.
            if (!isReadOnly)
            {
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataFormButtonSave") + "\" onclick=\"saveTextEditor(" + (typeFile ? "true" : "false") + ");\" />", false);
                // Save and Close calls saveTextEditor and then closes the dialog within the same
                // click handler.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessDataFormButtonSaveClose") + "\" onclick=\"saveTextEditor(" + (typeFile ? "true" : "false") + "); window.parent.$WFD_DATA_LVL2.dialog('close'); \" />", false);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The body and document are closed last; nothing is written to the response after
            // these two calls.
            pageController.Write("</body>");
            pageController.Write("</html>");

        }
    }
}
