/*
 * Produces the editable version of an HTML process form for the browser form designer, for
 * administrators and members of the process's manager group. The source HTML is taken from the
 * first of three places that yields content. These are a named default template file, then the
 * form file stored for the process data on disk or as a database blob, then Helper's default form
 * template. Commented-out server-side script blocks are stripped, and the HTML is parsed with
 * HtmlAgilityPack. The head then gets jQuery, jQuery UI, the ACE editor, jqWidgets grid modules,
 * an inline undo/redo command manager and the designer's own scripts and stylesheet. Each is added
 * only when no direct child of head carries the same wfgclass or wfgname marker. The resulting
 * document is written to the response and nothing is saved.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessFormPages
	{
		/// <summary>
		/// Each source step runs only while formContent is still null, so the first source that
		/// produces text wins. An existing but empty file yields an empty string, which is not null
		/// and stops the fallback.
		/// </summary>
		public static void GetFormEditable(PageController pageController)
		{
            string formContent = null;
            // get parameters
            int id_process = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // ID_RELDATA of -1, the default, means the id is looked up from DATA_NAME and the
            // process id further down.
            int id_reldata = pageController.GetInt32HttpParameter("ID_RELDATA", -1);
            // DATA_NAME falls back to "FORM_HTML", so a request with neither ID_RELDATA nor
            // DATA_NAME loads the data entry of that name.
            string dataName = pageController.GetHttpParameter("DATA_NAME", "FORM_HTML");
            // TEMPLATE_NAME defaults to empty, which skips the template step entirely.
            string formTemplateName = pageController.GetHttpParameter("TEMPLATE_NAME", string.Empty);

            ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName,
                                                         pageController.DatabaseConnectionString);
            WorkflowDataManager workflowDataManager = new WorkflowDataManager(pageController.Settings, null);

            // The rights check runs before any file or database read; ID_PROCESS of -1 is passed
            // to the membership check as is.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(id_process))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
                                                 pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            //GetDefault/WizardForm
            if (!string.IsNullOrEmpty(formTemplateName))
            {
                // The template name is appended unchanged to the language-specific template path
                // plus "/Default/"; a file that does not exist just leaves formContent null.
                string templateDir = Helper.GetFormsTemplatePathWithUserLanguage(pageController) + "/Default/" + formTemplateName;
                if (File.Exists(templateDir))
                {
                    // Templates and stored forms are all read as UTF-8.
                    formContent = File.ReadAllText(templateDir, Encoding.UTF8);
                }
            }
            //Get Process Form
            if (formContent == null)
            {
                if (id_reldata == -1)
                {
                    //get the id reldata from data name & id process
                    id_reldata = processDataManager.GetRelDataId(dataName, id_process);
                }

                // The default data set of the resolved data entry decides where the form file
                // lives: on disk or inside the database.
                int id_data_set = processDataManager.GetDataSetDefaultId(id_reldata, id_process);
                if (!processDataManager.IsDataSetFileStoreInDatabase(id_data_set))
                {
                    // A null path or a path whose file is absent leaves formContent null, and the
                    // default template is used later.
                    var filepath = workflowDataManager.GetWorkflowDataFilePath(id_data_set, true);
                    if (filepath != null && File.Exists(filepath))
                    {
                        formContent = File.ReadAllText(filepath, Encoding.UTF8);
                    }
                }
                else
                {
                    if (processDataManager.IsDataSetFileInDatabaseExists(id_data_set))
                    {
                        // Only the VALUE_FILE_CONTENT column is requested. A DBNull value leaves
                        // formContent null, otherwise the bytes are decoded as UTF-8.
                        DataRow row = workflowDataManager.GetWorkflowDataValue(id_data_set, new[] { "VALUE_FILE_CONTENT" });
                        if (row["VALUE_FILE_CONTENT"] != DBNull.Value)
                        {
                            formContent = new UTF8Encoding().GetString((byte[]) row["VALUE_FILE_CONTENT"]);
                        }
                    }
                }
            }
            //GetDefault/FormToAddWizardForm
            if (formContent == null)
            {
                // Last fallback when neither a template nor a stored form produced content.
                formContent = Helper.GetDefaultHtmlFormTemplateContent(pageController);
            }
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();

            // remove script that using csharp language in editable form, because this script will cause error.
            string scriptRemovePattern = @"(<!--)([\s]*)<script runat=""server"">([\s\S]*?)</script>([\s]*)(-->)";

            // The pattern matches "<!--", optional whitespace, <script runat="server">, the
            // shortest body up to the first </script>, optional whitespace and "-->". The whole
            // commented block, including the comment markers, is removed. A runat="server" script
            // that is not wrapped in an HTML comment, or is spelled differently, does not match
            // and stays.
            formContent = Regex.Replace(formContent, scriptRemovePattern, string.Empty);
            // The text is loaded after the replacement, so removed blocks never become nodes in
            // the document.
            htmlDoc.LoadHtml(formContent);

            // //head finds a head element anywhere. When there is none, no asset is added and the
            // HTML is written back as parsed.
            HtmlAgilityPack.HtmlNode headDoc = htmlDoc.DocumentNode.SelectSingleNode("//head");
            if (headDoc != null)
            {
                // jquery
                HtmlAgilityPack.HtmlNode jqueryNode = headDoc.SelectSingleNode(@"script[@wfgclass=""jquery-api""]");
                // A new jQuery node goes before the first head child marked wfgclass
                // "user-defined", else after the first direct style child, else at the end of
                // head. Every later node is chained after jQuery or after a node placed after it,
                // so this position anchors the whole injected block.
                if (jqueryNode == null)
                {
                    jqueryNode = htmlDoc.CreateElement("script");
                    jqueryNode.SetAttributeValue("type", "text/javascript");
                    jqueryNode.SetAttributeValue("src", pageController.JsCommonFolderPath + @"jquery-3.5.1.min.js");
                    jqueryNode.SetAttributeValue("wfgclass", "jquery-api");

                    var userdefined = headDoc.SelectSingleNode(@"*[@wfgclass=""user-defined""]");
                    if (userdefined != null)
                    {
                        headDoc.InsertBefore(jqueryNode, userdefined);
                    }
                    else
                    {
                        userdefined = headDoc.SelectSingleNode(@"style");
                        if (userdefined != null)
                        {
                            headDoc.InsertAfter(jqueryNode, userdefined);
                        }
                        else
                        {
                            headDoc.AppendChild(jqueryNode);
                        }
                    }
                }
                else
                {
                    // An existing jQuery node has its src rewritten to the current bundled file.
                    // Only jQuery, the jQuery UI stylesheet and the jQuery UI script are refreshed
                    // this way; all other existing nodes keep the URL stored in the form.
                    jqueryNode.SetAttributeValue("src", pageController.JsCommonFolderPath + @"jquery-3.5.1.min.js");
                }

                // ACE Editor
                HtmlAgilityPack.HtmlNode aceScript = headDoc.SelectSingleNode(@"script[@wfgclass=""aceScript""]");
                // The ?v= query built from pageController.Version changes the URL whenever that
                // value changes, so browsers fetch the new file.
                if (aceScript == null)
                {
                    aceScript = htmlDoc.CreateElement("script");
                    aceScript.SetAttributeValue("type", "text/javascript");
                    aceScript.SetAttributeValue("src", pageController.JsCommonFolderPath + @"ace/ace.js?v=" + pageController.Version);
                    aceScript.SetAttributeValue("wfgclass", "aceScript");
                    headDoc.InsertAfter(aceScript, jqueryNode);
                }

                HtmlAgilityPack.HtmlNode cSharpScript = headDoc.SelectSingleNode(@"script[@wfgclass=""cSharpScript""]");
                if (cSharpScript == null)
                {
                    cSharpScript = htmlDoc.CreateElement("script");
                    cSharpScript.SetAttributeValue("type", "text/javascript");
                    cSharpScript.SetAttributeValue("src", pageController.JsCommonFolderPath + @"ace/mode-csharpForm.js?v=" + pageController.Version);
                    cSharpScript.SetAttributeValue("wfgclass", "cSharpScript");
                    // The C# mode script follows ACE because it is placed after the ACE node.
                    headDoc.InsertAfter(cSharpScript, aceScript);
                }

                HtmlAgilityPack.HtmlNode langToolsScript = headDoc.SelectSingleNode(@"script[@wfgclass=""langToolsScript""]");
                if (langToolsScript == null)
                {
                    langToolsScript = htmlDoc.CreateElement("script");
                    langToolsScript.SetAttributeValue("type", "text/javascript");
                    langToolsScript.SetAttributeValue("src", pageController.JsCommonFolderPath + @"ace/ext-language_tools.js?v=" + pageController.Version);
                    langToolsScript.SetAttributeValue("wfgclass", "langToolsScript");
                    // The language tools script is also inserted right after ACE. When both are
                    // new they end in the order ACE, language tools, C# mode.
                    headDoc.InsertAfter(langToolsScript, aceScript);
                }

                // jqwidgets jquery ui css
                HtmlAgilityPack.HtmlNode jqwidgetCss = headDoc.SelectSingleNode(@"link[@wfgclass=""jquery-ui-css""]");
                // The jQuery UI stylesheet is inserted directly after jQuery, which pushes ACE
                // further down. In a head that had none of these nodes, the final order is jQuery,
                // jQuery UI CSS, jqx base CSS, jqxcore through jqxcheckbox, jqx theme CSS, jQuery
                // UI script, the inline global script, designer CSS, appearance, formdesigner,
                // editable, dialog, then ACE, language tools and C# mode.
                if (jqwidgetCss == null)
                {
                    jqwidgetCss = htmlDoc.CreateElement("link");
                    jqwidgetCss.SetAttributeValue("rel", "stylesheet");
                    jqwidgetCss.SetAttributeValue("href", pageController.CssCommonFolderPath + @"smoothness/1.12.1/jquery-ui.min.css");
                    jqwidgetCss.SetAttributeValue("wfgclass", "jquery-ui-css");
                    headDoc.InsertAfter(jqwidgetCss, jqueryNode);
                }
                else
                {
                    // Refreshing the href keeps an already saved form pointing at the current
                    // jQuery UI stylesheet.
                    jqwidgetCss.SetAttributeValue("href", pageController.CssCommonFolderPath + @"smoothness/1.12.1/jquery-ui.min.css");
                }

                HtmlAgilityPack.HtmlNode jqwidgetJs = headDoc.SelectSingleNode(@"script[@wfgclass=""jquery-ui-api""]");
                if (jqwidgetJs == null)
                {
                    jqwidgetJs = htmlDoc.CreateElement("script");
                    jqwidgetJs.SetAttributeValue("type", "text/javascript");
                    jqwidgetJs.SetAttributeValue("src", pageController.JsCommonFolderPath + @"jquery-ui-1.12.1.min.js");
                    jqwidgetJs.SetAttributeValue("wfgclass", "jquery-ui-api");
                    // The jQuery UI script is anchored on the stylesheet, so later insertions
                    // after the stylesheet land between the two.
                    headDoc.InsertAfter(jqwidgetJs, jqwidgetCss);
                }
                else
                {
                    jqwidgetJs.SetAttributeValue("src", pageController.JsCommonFolderPath + @"jquery-ui-1.12.1.min.js");
                }

                // form designer jqx grid css
                HtmlAgilityPack.HtmlNode formDesignerJqxGridCss = headDoc.SelectSingleNode(@"link[@wfgname=""form-designer-jqxGridCss""]");
                // All jqWidgets nodes share wfgclass "form-designer-jqxgrid", so each is found by
                // its own wfgname instead; a lookup by class would match the first of them.
                if (formDesignerJqxGridCss == null)
                {
                    formDesignerJqxGridCss = htmlDoc.CreateElement("link");
                    formDesignerJqxGridCss.SetAttributeValue("rel", "stylesheet");
                    formDesignerJqxGridCss.SetAttributeValue("href", pageController.JsCommonFolderPath + @"jqwidgets/styles/jqx.base.css?v=" + pageController.Version);
                    formDesignerJqxGridCss.SetAttributeValue("wfgname", "form-designer-jqxGridCss");
                    formDesignerJqxGridCss.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerJqxGridCss, jqwidgetCss);
                }

                HtmlAgilityPack.HtmlNode formDesignerJqxGridCssTheme = headDoc.SelectSingleNode(@"link[@wfgname=""form-designer-jqxGridCssTheme""]");
                if (formDesignerJqxGridCssTheme == null)
                {
                    formDesignerJqxGridCssTheme = htmlDoc.CreateElement("link");
                    formDesignerJqxGridCssTheme.SetAttributeValue("rel", "stylesheet");
                    formDesignerJqxGridCssTheme.SetAttributeValue("href", pageController.JsCommonFolderPath + @"jqwidgets/styles/jqx.ui-smoothness.css?v=" + pageController.Version);
                    formDesignerJqxGridCssTheme.SetAttributeValue("wfgname", "form-designer-jqxGridCssTheme");
                    formDesignerJqxGridCssTheme.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    // The theme stylesheet follows the base jqx stylesheet. The scripts inserted
                    // next also go after the base stylesheet, which moves the theme below all of
                    // them.
                    headDoc.InsertAfter(formDesignerJqxGridCssTheme, formDesignerJqxGridCss);
                }

                HtmlAgilityPack.HtmlNode formDesignerJqxCore = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxcore""]");
                if (formDesignerJqxCore == null)
                {
                    formDesignerJqxCore = htmlDoc.CreateElement("script");
                    formDesignerJqxCore.SetAttributeValue("type", "text/javascript");
                    formDesignerJqxCore.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxcore.js?v=" + pageController.Version);
                    formDesignerJqxCore.SetAttributeValue("wfgname", "form-designer-jqxcore");
                    formDesignerJqxCore.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    // jqxcore is placed right after the base jqx stylesheet. Each following
                    // jqWidgets module is placed after the previous one: data, buttons, scrollbar,
                    // menu, listbox, dropdownlist, grid, selection, columnsresize, filter, sort,
                    // checkbox.
                    headDoc.InsertAfter(formDesignerJqxCore, formDesignerJqxGridCss);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxData = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxdata""]");
                if (formDesignerjqxData == null)
                {
                    formDesignerjqxData = htmlDoc.CreateElement("script");
                    formDesignerjqxData.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxData.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxdata.js?v=" + pageController.Version);
                    formDesignerjqxData.SetAttributeValue("wfgname", "form-designer-jqxdata");
                    formDesignerjqxData.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxData, formDesignerJqxCore);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxButton = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxbuttons""]");
                if (formDesignerjqxButton == null)
                {
                    formDesignerjqxButton = htmlDoc.CreateElement("script");
                    formDesignerjqxButton.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxButton.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxbuttons.js?v=" + pageController.Version);
                    formDesignerjqxButton.SetAttributeValue("wfgname", "form-designer-jqxbuttons");
                    formDesignerjqxButton.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    // When a module already exists, the next new module is placed after the
                    // existing node, so the chain still holds for partially marked forms.
                    headDoc.InsertAfter(formDesignerjqxButton, formDesignerjqxData);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxScrollBar = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxscrollbar""]");
                if (formDesignerjqxScrollBar == null)
                {
                    formDesignerjqxScrollBar = htmlDoc.CreateElement("script");
                    formDesignerjqxScrollBar.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxScrollBar.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxscrollbar.js?v=" + pageController.Version);
                    formDesignerjqxScrollBar.SetAttributeValue("wfgname", "form-designer-jqxscrollbar");
                    formDesignerjqxScrollBar.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxScrollBar, formDesignerjqxButton);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxMenu = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxmenu""]");
                if (formDesignerjqxMenu == null)
                {
                    formDesignerjqxMenu = htmlDoc.CreateElement("script");
                    formDesignerjqxMenu.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxMenu.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxmenu.js?v=" + pageController.Version);
                    formDesignerjqxMenu.SetAttributeValue("wfgname", "form-designer-jqxmenu");
                    formDesignerjqxMenu.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxMenu, formDesignerjqxScrollBar);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxListbox = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxlistbox""]");
                if (formDesignerjqxListbox == null)
                {
                    formDesignerjqxListbox = htmlDoc.CreateElement("script");
                    formDesignerjqxListbox.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxListbox.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxlistbox.js?v=" + pageController.Version);
                    formDesignerjqxListbox.SetAttributeValue("wfgname", "form-designer-jqxlistbox");
                    formDesignerjqxListbox.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxListbox, formDesignerjqxMenu);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxDropDownlist = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxdropdownlist""]");
                if (formDesignerjqxDropDownlist == null)
                {
                    formDesignerjqxDropDownlist = htmlDoc.CreateElement("script");
                    formDesignerjqxDropDownlist.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxDropDownlist.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxdropdownlist.js?v=" + pageController.Version);
                    formDesignerjqxDropDownlist.SetAttributeValue("wfgname", "form-designer-jqxdropdownlist");
                    formDesignerjqxDropDownlist.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxDropDownlist, formDesignerjqxListbox);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxgrid = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxgrid""]");
                if (formDesignerjqxgrid == null)
                {
                    formDesignerjqxgrid = htmlDoc.CreateElement("script");
                    formDesignerjqxgrid.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxgrid.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxgrid.js?v=" + pageController.Version);
                    formDesignerjqxgrid.SetAttributeValue("wfgname", "form-designer-jqxgrid");
                    formDesignerjqxgrid.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxgrid, formDesignerjqxDropDownlist);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxgridSelection = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxgrid-selection""]");
                if (formDesignerjqxgridSelection == null)
                {
                    formDesignerjqxgridSelection = htmlDoc.CreateElement("script");
                    formDesignerjqxgridSelection.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxgridSelection.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxgrid.selection.js?v=" + pageController.Version);
                    formDesignerjqxgridSelection.SetAttributeValue("wfgname", "form-designer-jqxgrid-selection");
                    formDesignerjqxgridSelection.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxgridSelection, formDesignerjqxgrid);
                }

                HtmlAgilityPack.HtmlNode formjqxgridColumnsResize = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxgrid-columnsresize""]");
                if (formjqxgridColumnsResize == null)
                {
                    formjqxgridColumnsResize = htmlDoc.CreateElement("script");
                    formjqxgridColumnsResize.SetAttributeValue("type", "text/javascript");
                    formjqxgridColumnsResize.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxgrid.columnsresize.js?v=" + pageController.Version);
                    formjqxgridColumnsResize.SetAttributeValue("wfgname", "form-designer-jqxgrid-columnsresize");
                    formjqxgridColumnsResize.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formjqxgridColumnsResize, formDesignerjqxgridSelection);
                }

                HtmlAgilityPack.HtmlNode formjqxgridFilter = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxgrid-filter""]");
                if (formjqxgridFilter == null)
                {
                    formjqxgridFilter = htmlDoc.CreateElement("script");
                    formjqxgridFilter.SetAttributeValue("type", "text/javascript");
                    formjqxgridFilter.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxgrid.filter.js?v=" + pageController.Version);
                    formjqxgridFilter.SetAttributeValue("wfgname", "form-designer-jqxgrid-filter");
                    formjqxgridFilter.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formjqxgridFilter, formjqxgridColumnsResize);
                }

                HtmlAgilityPack.HtmlNode formDesignerjqxgridSort = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxgrid-sort""]");
                if (formDesignerjqxgridSort == null)
                {
                    formDesignerjqxgridSort = htmlDoc.CreateElement("script");
                    formDesignerjqxgridSort.SetAttributeValue("type", "text/javascript");
                    formDesignerjqxgridSort.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxgrid.sort.js?v=" + pageController.Version);
                    formDesignerjqxgridSort.SetAttributeValue("wfgname", "form-designer-jqxgrid-sort");
                    formDesignerjqxgridSort.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formDesignerjqxgridSort, formjqxgridFilter);
                }

                HtmlAgilityPack.HtmlNode formjqxCheckbox = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-jqxcheckbox""]");
                if (formjqxCheckbox == null)
                {
                    formjqxCheckbox = htmlDoc.CreateElement("script");
                    formjqxCheckbox.SetAttributeValue("type", "text/javascript");
                    formjqxCheckbox.SetAttributeValue("src", pageController.JsCommonFolderPath + @"/jqwidgets/jqxcheckbox.js?v=" + pageController.Version);
                    formjqxCheckbox.SetAttributeValue("wfgname", "form-designer-jqxcheckbox");
                    formjqxCheckbox.SetAttributeValue("wfgclass", "form-designer-jqxgrid");
                    headDoc.InsertAfter(formjqxCheckbox, formDesignerjqxgridSort);
                }

                HtmlAgilityPack.HtmlNode formDesignerGlobal = headDoc.SelectSingleNode(@"script[@wfgclass=""form-designer-global""]");
                // The inline script is generated only when no script marked "form-designer-global"
                // exists. A form that already has it keeps its stored copy, including the undo
                // limit written at that time.
                if (formDesignerGlobal == null)
                {
                    formDesignerGlobal = htmlDoc.CreateElement("script");
                    formDesignerGlobal.SetAttributeValue("type", "text/javascript");
                    formDesignerGlobal.SetAttributeValue("wfgclass", "form-designer-global");

                    StringBuilder globalVar = new StringBuilder();
                    // These are page-level variables declared once for the designer;
                    // commandsReceiver stays null until the document-ready handler at the end of
                    // the script assigns it.
                    globalVar.Append(@"var $selectedObject=null; var $selectedSection=null; var isFieldSelected=false; var isIDEnabled=false; var isToolTipEnabled=false; var isFormatEnabled=false; var isLayoutEnabled=false; var isBehaviourEnabled=false; var isDataMappingEnabled=false; var selectedActivityName=null; var isFormModified=false; var commandsReceiver = null; ");
                    // A Command pairs an execute function with an undo function; both receive the
                    // receiver's current value, which is always 0 as written.
                    globalVar.Append(@"var Command = function (execute, undo) {");
                    globalVar.Append(@"    this.execute = execute; ");
                    globalVar.Append(@"    this.undo = undo;");
                    globalVar.Append(@"}; ");
                    globalVar.Append(@"var SetUndoButtonActive = function (isActive) {");
                    globalVar.Append(@"    if(isActive) { ");
                    // The undo and redo buttons live in the parent document, so the form runs
                    // inside a frame. The ItemButtonInactive class is removed to enable a button
                    // and added to disable it.
                    globalVar.Append(@"        $(parent.document.getElementById('BTN_UNDO_COMMAND')).removeClass('ItemButtonInactive');");
                    globalVar.Append(@"    } else {");
                    globalVar.Append(@"        $(parent.document.getElementById('BTN_UNDO_COMMAND')).addClass('ItemButtonInactive');");
                    globalVar.Append(@"    }");
                    globalVar.Append(@"}; ");
                    globalVar.Append(@"var SetRedoButtonActive = function (isActive) {");
                    globalVar.Append(@"    if(isActive) { ");
                    globalVar.Append(@"        $(parent.document.getElementById('BTN_REDO_COMMAND')).removeClass('ItemButtonInactive');");
                    globalVar.Append(@"    } else {");
                    globalVar.Append(@"        $(parent.document.getElementById('BTN_REDO_COMMAND')).addClass('ItemButtonInactive');");
                    globalVar.Append(@"    }");
                    globalVar.Append(@"}; ");
                    // CommandsReceiver returns an object over two arrays: commands, the executed
                    // history capped at maxCommandsCount, and undoedCommands, the redo list.
                    // commandsLength and undoedCommandsLength are kept as counters beside them.
                    globalVar.Append(@"var CommandsReceiver = function (maximumCommands) {");
                    globalVar.Append(@"    var current = 0; ");
                    globalVar.Append(@"    var commands = []; ");
                    // The cap comes from the AdministrationFormDesignUndoLimit app setting,
                    // inserted verbatim into the JavaScript text, with 30 when the setting is
                    // absent or empty. The constructor is called with no argument below, so this
                    // value is the one used.
                    globalVar.Append(@"    var maxCommandsCount = maximumCommands ? maximumCommands : " + (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["AdministrationFormDesignUndoLimit"]) ? ConfigurationManager.AppSettings["AdministrationFormDesignUndoLimit"] : "30") + "; ");
                    globalVar.Append(@"    var undoedCommands = []; ");
                    globalVar.Append(@"    var commandsLength = 0; ");
                    globalVar.Append(@"    var undoedCommandsLength = 0; ");
                    globalVar.Append(@"    return {");
                    globalVar.Append(@"        execute: function (command) {");
                    // A command whose execute returns exactly false goes onto undoedCommands and
                    // the history is untouched. Any other result records it in the history and
                    // clears the redo list.
                    globalVar.Append(@"               if(command.execute(current) === false) {");
                    globalVar.Append(@"                   undoedCommands.push(command);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"               else {");
                    // The cap is checked before pushing. With a limit of 30 and 30 stored
                    // commands, shift drops the oldest and push brings the count back to 30.
                    globalVar.Append(@"                   if(commandsLength ==  maxCommandsCount) {");
                    globalVar.Append(@"                       commands.shift();");
                    globalVar.Append(@"                   }");
                    globalVar.Append(@"                   commandsLength = commands.push(command); ");
                    globalVar.Append(@"                   undoedCommands = []; ");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"        },");
                    // addToUndoList records a command without calling execute, clears the redo
                    // list and enables undo while disabling redo.
                    globalVar.Append(@"        addToUndoList: function (command) {");
                    globalVar.Append(@"            if(commandsLength ==  maxCommandsCount) {");
                    globalVar.Append(@"               commands.shift();");
                    globalVar.Append(@"            }");
                    globalVar.Append(@"            commandsLength = commands.push(command); ");
                    globalVar.Append(@"            undoedCommands = []; ");
                    globalVar.Append(@"            SetUndoButtonActive(true);");
                    globalVar.Append(@"            SetRedoButtonActive(false);");
                    globalVar.Append(@"        },");
                    globalVar.Append(@"        undo: function () {");
                    globalVar.Append(@"            if(commands.length > 0) { ");
                    globalVar.Append(@"               var command = commands.pop(); ");
                    // If undo returns exactly false the command is pushed back and the counters
                    // stay. Otherwise it moves to the redo list and setFormModification(true) is
                    // called.
                    globalVar.Append(@"               if(command.undo(current) === false) {");
                    globalVar.Append(@"                   commands.push(command);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"               else {");
                    globalVar.Append(@"                   commandsLength--; ");
                    globalVar.Append(@"                   undoedCommandsLength = undoedCommands.push(command); ");
                    globalVar.Append(@"                   setFormModification(true);");
                    globalVar.Append(@"               }");
                    // After each undo, both buttons are set from the current sizes: redo is active
                    // while undoedCommands has entries and undo while commandsLength is above
                    // zero.
                    globalVar.Append(@"               if(undoedCommands.length > 0) { ");
                    globalVar.Append(@"                   SetRedoButtonActive(true);");
                    globalVar.Append(@"               } else {");
                    globalVar.Append(@"                   SetRedoButtonActive(false);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"               if(commandsLength > 0) { ");
                    globalVar.Append(@"                   SetUndoButtonActive(true);");
                    globalVar.Append(@"               } else {");
                    globalVar.Append(@"                   SetUndoButtonActive(false);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"            }");
                    globalVar.Append(@"        }, ");
                    // redo mirrors undo: it takes the last undone command, runs execute, and moves
                    // it back to the history unless execute returns exactly false.
                    globalVar.Append(@"        redo: function () {");
                    globalVar.Append(@"            if(undoedCommands.length > 0) { ");
                    globalVar.Append(@"               var command = undoedCommands.pop(); ");
                    globalVar.Append(@"               if(command.execute(current) === false) {");
                    globalVar.Append(@"                   undoedCommands.push(command);");
                    globalVar.Append(@"               } else {");
                    globalVar.Append(@"                   undoedCommandsLength--; ");
                    // Redo pushes without checking the cap, so the history is trimmed only by
                    // execute and addToUndoList.
                    globalVar.Append(@"                   commandsLength = commands.push(command);");
                    globalVar.Append(@"                   setFormModification(true);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"               if(undoedCommands.length > 0) { ");
                    globalVar.Append(@"                   SetRedoButtonActive(true);");
                    globalVar.Append(@"               } else {");
                    globalVar.Append(@"                   SetRedoButtonActive(false);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"               if(commandsLength > 0) { ");
                    globalVar.Append(@"                   SetUndoButtonActive(true);");
                    globalVar.Append(@"               } else {");
                    globalVar.Append(@"                   SetUndoButtonActive(false);");
                    globalVar.Append(@"               }");
                    globalVar.Append(@"            } ");
                    globalVar.Append(@"        }, ");
                    globalVar.Append(@"        getUndoCount: function () {");
                    globalVar.Append(@"            return commandsLength;");
                    globalVar.Append(@"        }, ");
                    globalVar.Append(@"        getRedoCount: function () {");
                    globalVar.Append(@"            return undoedCommandsLength;");
                    globalVar.Append(@"        }, ");
                    globalVar.Append(@"        getExecutedCommands: function () {");
                    globalVar.Append(@"            return commands;");
                    globalVar.Append(@"        }, ");
                    globalVar.Append(@"        getUndoedCommands: function () {");
                    globalVar.Append(@"            return undoedCommands;");
                    globalVar.Append(@"        } ");
                    globalVar.Append(@"    }");
                    globalVar.Append(@"};");
                    globalVar.Append(@"$(document).ready(function(){");
                    // The receiver is created on document ready with no argument, so
                    // maxCommandsCount takes the configured or default limit.
                    globalVar.Append(@"  commandsReceiver = new CommandsReceiver();");
                    globalVar.Append(@"});");
                    formDesignerGlobal.InnerHtml = globalVar.ToString();
                    // The global script is placed after the jQuery UI script, so jQuery is loaded
                    // when its $(document).ready call runs.
                    headDoc.InsertAfter(formDesignerGlobal, jqwidgetJs);
                }

                HtmlAgilityPack.HtmlNode htmlFormDesignerCss = headDoc.SelectSingleNode(@"link[@wfgclass=""form-designer-css""]");
                if (htmlFormDesignerCss == null)
                {
                    htmlFormDesignerCss = htmlDoc.CreateElement("link");
                    htmlFormDesignerCss.SetAttributeValue("rel", "stylesheet");
                    // The designer stylesheet comes from CssFolderPath, not the common CSS folder
                    // used for the libraries.
                    htmlFormDesignerCss.SetAttributeValue("href", pageController.CssFolderPath + @"formdesigner.css?v=" + pageController.Version);
                    htmlFormDesignerCss.SetAttributeValue("wfgclass", "form-designer-css");
                    headDoc.InsertAfter(htmlFormDesignerCss, formDesignerGlobal);
                }

                HtmlAgilityPack.HtmlNode htmlFormDesignerAppearance = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-appearance""]");
                if (htmlFormDesignerAppearance == null)
                {
                    htmlFormDesignerAppearance = htmlDoc.CreateElement("script");
                    htmlFormDesignerAppearance.SetAttributeValue("type", "text/javascript");
                    // Designer modules are loaded from JsFolderPath, and appearance precedes the
                    // main formdesigner script.
                    htmlFormDesignerAppearance.SetAttributeValue("src", pageController.JsFolderPath + @"formdesigner.appearance.js?v=" + pageController.Version);
                    htmlFormDesignerAppearance.SetAttributeValue("wfgname", "form-designer-appearance");
                    htmlFormDesignerAppearance.SetAttributeValue("wfgclass", "form-designer-api-module");
                    headDoc.InsertAfter(htmlFormDesignerAppearance, htmlFormDesignerCss);
                }

                HtmlAgilityPack.HtmlNode htmlFormDesigner = headDoc.SelectSingleNode(@"script[@wfgclass=""form-designer-api""]");
                if (htmlFormDesigner == null)
                {
                    htmlFormDesigner = htmlDoc.CreateElement("script");
                    htmlFormDesigner.SetAttributeValue("type", "text/javascript");
                    htmlFormDesigner.SetAttributeValue("src", pageController.JsFolderPath + @"formdesigner.js?v=" + pageController.Version);
                    htmlFormDesigner.SetAttributeValue("wfgclass", "form-designer-api");
                    headDoc.InsertAfter(htmlFormDesigner, htmlFormDesignerAppearance);
                }

                HtmlAgilityPack.HtmlNode htmlFormDesignerEditable = headDoc.SelectSingleNode(@"script[@wfgname=""form-designer-editable""]");
                if (htmlFormDesignerEditable == null)
                {
                    htmlFormDesignerEditable = htmlDoc.CreateElement("script");
                    htmlFormDesignerEditable.SetAttributeValue("type", "text/javascript");
                    htmlFormDesignerEditable.SetAttributeValue("src", pageController.JsFolderPath + @"formdesigner.editable.js?v=" + pageController.Version);
                    htmlFormDesignerEditable.SetAttributeValue("wfgname", "form-designer-editable");
                    htmlFormDesignerEditable.SetAttributeValue("wfgclass", "form-designer-api-module");
                    // The editable module is placed after the main formdesigner script.
                    headDoc.InsertAfter(htmlFormDesignerEditable, htmlFormDesigner);
                }
                HtmlAgilityPack.HtmlNode htmlProcessDialog = headDoc.SelectSingleNode(@"script[@wfgname=""process-dialog""]");
                if (htmlProcessDialog == null)
                {
                    htmlProcessDialog = htmlDoc.CreateElement("script");
                    htmlProcessDialog.SetAttributeValue("type", "text/javascript");
                    // dialog.js comes from the common script folder and is placed last in the
                    // designer chain, after the editable module.
                    htmlProcessDialog.SetAttributeValue("src", pageController.JsCommonFolderPath + @"dialog.js?v=" + pageController.Version);
                    htmlProcessDialog.SetAttributeValue("wfgname", "process-dialog");
                    htmlProcessDialog.SetAttributeValue("wfgclass", "process-dialog-class");
                    headDoc.InsertAfter(htmlProcessDialog, htmlFormDesignerEditable);
                }
            }
            // The whole document, including the added head nodes, is written to the response; the
            // stored form itself is not changed.
            pageController.Write(htmlDoc.DocumentNode.WriteContentTo());
		}
	}
}
