/*
 * Turns a process form kept as HTML into an ASP.NET Web Forms page, its C# code-behind and its
 * local resource files, and also reads field metadata from the same HTML. A constructor loads the
 * form source into Html, from a file or from a database column, and builds the output Directory
 * from the process name and version. CreateApplication calls HtmlToAspx, which parses the HTML
 * with HtmlAgilityPack. HtmlToAspx then runs a fixed series of document-wide passes that rename
 * elements to server controls, collect resource strings and append C# fragments to a CodeBehind
 * value. SetGlobalListDataSource and SetSqlDataSource record which list filters on which control
 * in a shared sorted list, and CreateApplication later turns that list into rebind code, so
 * conversion must run before the code-behind is written. UpdateProcessDate and GetFieldsDataSet
 * work on the same process id and form source but do not depend on the conversion.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using HtmlAgilityPack;
using System.IO;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

#endregion

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Each instance is bound to one ProcessId. listsDatabindChildParentReferences is filled while
    /// HtmlToAspx runs and read when CreateApplication writes List_OnDataBound. Nothing clears it,
    /// so a second conversion on the same instance starts with the entries from the first.
    /// </summary>
    public class ProcessFormManager
    {
        #region Structures

        /// <summary>
        /// Collects C# fragments during conversion. CreateApplication writes Constructor, PageLoad,
        /// PagePreRender, PagePreRenderComplete and Custom into the matching parts of the generated
        /// code-behind. IsAjaxEnabled is set when the form enables AJAX.
        /// </summary>
        public struct CodeBehind
        {
            public string PageInit;
            public string PageLoad;
            public string PageDataBind;
            public string PagePreRender;
            public string PagePreRenderComplete;
            public string Custom;
            public string Constructor;
            public bool IsAjaxEnabled;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Used by GetDirectory, UpdateProcessDate and the data managers. The first constructor
        /// receives it from the caller and shares it; the second builds its own from a provider
        /// name and connection string.
        /// </summary>
        private readonly DataAccess myDataAccess;
        /// <summary>
        /// Maps a data-bound list's id to the id of the control its filter reads. Being sorted, it
        /// emits the rebind code in a stable order.
        /// </summary>
        readonly SortedList<string, string> listsDatabindChildParentReferences;

        #endregion

        #region Methods
        #region New Candidate Methods

        /// <summary>
        /// Adds a RegularExpressionValidator control in the parent container
        /// </summary>
        /// <param name="htmlNode"></param>
        private static void AddRegularExpressionValidator(HtmlDocument doc, HtmlNode htmlNode)
        {
            // Creates a regular-expression validator for the field and appends it as the last
            // child of the field's parent. The field must have an id, because it becomes both
            // ControlToValidate and part of the validator id ("rev" + id).
            HtmlNode regularExpressionValidatorCtrl = doc.CreateElement("asp:RegularExpressionValidator");
            regularExpressionValidatorCtrl.SetAttributeValue("Id", "rev" + htmlNode.Id);
            regularExpressionValidatorCtrl.SetAttributeValue("runat", "server");
            regularExpressionValidatorCtrl.SetAttributeValue("ControlToValidate", htmlNode.Id);
            if (htmlNode.Attributes.Contains("validationexpression"))
            {
                // The expression is written into a double-quoted attribute, so its quotes become
                // &quot;.
                regularExpressionValidatorCtrl.SetAttributeValue("ValidationExpression", !string.IsNullOrEmpty(htmlNode.Attributes["validationexpression"].Value) ? htmlNode.Attributes["validationexpression"].Value.Replace("\"", "&quot;") : string.Empty);
                // Validator attributes are removed from the field so they are not written onto the
                // server control.
                htmlNode.Attributes["validationexpression"].Remove();
            }
            if (htmlNode.Attributes.Contains("regularexpressionerrormessage"))
            {
                regularExpressionValidatorCtrl.SetAttributeValue("ErrorMessage", !string.IsNullOrEmpty(htmlNode.Attributes["regularexpressionerrormessage"].Value) ? htmlNode.Attributes["regularexpressionerrormessage"].Value.Replace("\"", "&quot;") : string.Empty);
                htmlNode.Attributes["regularexpressionerrormessage"].Remove();
            }
            // Display None with group WFGENPage means the message only shows in the validation
            // summary that the generated Page_PreRender adds with the same group.
            regularExpressionValidatorCtrl.SetAttributeValue("Display", "None");
            regularExpressionValidatorCtrl.SetAttributeValue("ValidationGroup", "WFGENPage");
            regularExpressionValidatorCtrl.SetAttributeValue("SetFocusOnError", "true");
            // The validator becomes the last child of the field's parent, after the field and
            // anything that already follows it, so further validators for the same field are
            // appended after this one.
            htmlNode.ParentNode.AppendChild(regularExpressionValidatorCtrl);
        }

        /// <summary>
        /// Adds a RangeValidator control in the parent container
        /// </summary>
        /// <param name="htmlNode"></param>
        private static void AddRangeValidator(HtmlDocument doc, HtmlNode htmlNode)
        {
            HtmlNode rangeValidatorCtrl = doc.CreateElement("asp:RangeValidator");
            // The id is "rv" plus the field id. The other helpers use different prefixes, so one
            // field can carry one validator of each kind without id clashes.
            rangeValidatorCtrl.SetAttributeValue("Id", "rv" + htmlNode.Id);
            rangeValidatorCtrl.SetAttributeValue("runat", "server");
            rangeValidatorCtrl.SetAttributeValue("ControlToValidate", htmlNode.Id);
            // fielddatatype Numeric maps to Double; Integer and Currency map to themselves. Any
            // other value, DateTime or Text included, maps to Date. No fielddatatype gives String.
            if (htmlNode.Attributes.Contains("fielddatatype"))
            {
                if (htmlNode.Attributes["fielddatatype"].Value.Equals("Numeric", StringComparison.InvariantCultureIgnoreCase))
                {
                    rangeValidatorCtrl.SetAttributeValue("Type", "Double");
                }
                else if (htmlNode.Attributes["fielddatatype"].Value.Equals("Integer", StringComparison.InvariantCultureIgnoreCase))
                {
                    rangeValidatorCtrl.SetAttributeValue("Type", "Integer");
                }
                else if (htmlNode.Attributes["fielddatatype"].Value.Equals("Currency", StringComparison.InvariantCultureIgnoreCase))
                {
                    rangeValidatorCtrl.SetAttributeValue("Type", "Currency");
                }
                else
                {
                    rangeValidatorCtrl.SetAttributeValue("Type", "Date");
                }
            }
            else
            {
                rangeValidatorCtrl.SetAttributeValue("Type", "String");
            }
            if (htmlNode.Attributes.Contains("minimumvalue"))
            {
                // Minimum and maximum are copied as they are, so they must parse under the chosen
                // Type.
                rangeValidatorCtrl.SetAttributeValue("MinimumValue", htmlNode.Attributes["minimumvalue"].Value);
                htmlNode.Attributes["minimumvalue"].Remove();
            }
            // When only one bound is given, the other bound is left unset on the validator.
            if (htmlNode.Attributes.Contains("maximumvalue"))
            {
                rangeValidatorCtrl.SetAttributeValue("MaximumValue", htmlNode.Attributes["maximumvalue"].Value);
                htmlNode.Attributes["maximumvalue"].Remove();
            }
            if (htmlNode.Attributes.Contains("rangeerrormessage"))
            {
                rangeValidatorCtrl.SetAttributeValue("ErrorMessage", !string.IsNullOrEmpty(htmlNode.Attributes["rangeerrormessage"].Value) ? htmlNode.Attributes["rangeerrormessage"].Value.Replace("\"", "&quot;") : string.Empty);
                htmlNode.Attributes["rangeerrormessage"].Remove();
            }
            // Range messages, like the other validator messages, appear only in the WFGENPage
            // validation summary.
            rangeValidatorCtrl.SetAttributeValue("Display", "None");
            rangeValidatorCtrl.SetAttributeValue("ValidationGroup", "WFGENPage");
            rangeValidatorCtrl.SetAttributeValue("SetFocusOnError", "true");
            htmlNode.ParentNode.AppendChild(rangeValidatorCtrl);
        }

        /// <summary>
        /// Adds a CompareValidator control in the parent container
        /// </summary>
        /// <param name="htmlNode"></param>
        private static void AddCompareValidator(HtmlDocument doc, HtmlNode htmlNode)
        {
            // Built like the range validator, with the same fielddatatype-to-Type mapping. A
            // compare on a DateTime field therefore compares as Date.
            HtmlNode compareValidatorCtrl = doc.CreateElement("asp:CompareValidator");
            compareValidatorCtrl.SetAttributeValue("Id", "compv" + htmlNode.Id);
            compareValidatorCtrl.SetAttributeValue("runat", "server");
            compareValidatorCtrl.SetAttributeValue("ControlToValidate", htmlNode.Id);
            if (htmlNode.Attributes.Contains("fielddatatype"))
            {
                if (htmlNode.Attributes["fielddatatype"].Value.Equals("Numeric", StringComparison.InvariantCultureIgnoreCase))
                {
                    compareValidatorCtrl.SetAttributeValue("Type", "Double");
                }
                else if (htmlNode.Attributes["fielddatatype"].Value.Equals("Integer", StringComparison.InvariantCultureIgnoreCase))
                {
                    compareValidatorCtrl.SetAttributeValue("Type", "Integer");
                }
                else if (htmlNode.Attributes["fielddatatype"].Value.Equals("Currency", StringComparison.InvariantCultureIgnoreCase))
                {
                    compareValidatorCtrl.SetAttributeValue("Type", "Currency");
                }
                else
                {
                    compareValidatorCtrl.SetAttributeValue("Type", "Date");
                }
            }
            else
            {
                compareValidatorCtrl.SetAttributeValue("Type", "String");
            }
            // ControlToCompare must name another server control id in the page.
            if (htmlNode.Attributes.Contains("controltocompare"))
            {
                compareValidatorCtrl.SetAttributeValue("ControlToCompare", htmlNode.Attributes["controltocompare"].Value);
                htmlNode.Attributes["controltocompare"].Remove();
            }
            if (htmlNode.Attributes.Contains("valuetocompare"))
            {
                // The value to compare is decoded before use. Operator is copied as written, so it
                // must be a valid comparison operator name.
                compareValidatorCtrl.SetAttributeValue("ValueToCompare", HttpUtility.HtmlDecode(htmlNode.Attributes["valuetocompare"].Value));
                htmlNode.Attributes["valuetocompare"].Remove();
            }
            if (htmlNode.Attributes.Contains("operator"))
            {
                compareValidatorCtrl.SetAttributeValue("Operator", htmlNode.Attributes["operator"].Value);
                htmlNode.Attributes["operator"].Remove();
            }
            if (htmlNode.Attributes.Contains("compareerrormessage"))
            {
                compareValidatorCtrl.SetAttributeValue("ErrorMessage", !string.IsNullOrEmpty(htmlNode.Attributes["compareerrormessage"].Value) ? htmlNode.Attributes["compareerrormessage"].Value.Replace("\"", "&quot;") : string.Empty);
                htmlNode.Attributes["compareerrormessage"].Remove();
            }
            // Same display, group and focus settings as the other generated validators.
            compareValidatorCtrl.SetAttributeValue("Display", "None");
            compareValidatorCtrl.SetAttributeValue("ValidationGroup", "WFGENPage");
            compareValidatorCtrl.SetAttributeValue("SetFocusOnError", "true");
            htmlNode.ParentNode.AppendChild(compareValidatorCtrl);
        }

        /// <summary>
        /// Gets parent <table> HTML Node
        /// </summary>
        /// <param name="htmlNode"></param>
        private static HtmlNode GetTable(HtmlNode htmlNode)
        {
            // Walks up to the nearest table ancestor, or to the node itself if it is a table. With
            // no table above it, the topmost node is returned.
            while (!htmlNode.Name.Equals("table") && htmlNode.ParentNode != null)
            {
                htmlNode = htmlNode.ParentNode;
            }
            return htmlNode;
        }

        /// <summary>
        /// Converts the shape Html code to its aspx equivalent
        /// </summary>
        /// <param name="html">HTML source code</param>
        /// <param name="codeBehind">String to store aspx code behind</param>
        /// <param name="resources">Strings to store resources</param>
        /// <param name="isMultiLang">Bool to determine if multi language</param>
        /// <returns>An aspx HTML code</returns>
        public HtmlDocument HtmlToAspx(string html, ref CodeBehind codeBehind, ref Dictionary<string, KeyedList> resources, bool isMultiLang)
        {
            // This fixed id is given to the form's submit input in the input pass and registered
            // for full postbacks at the end when AJAX is on.
            string submitButtonId = "submitButton";
            // Set only by the formOptionsEnableAjax meta. It is read by the form wrapping, the
            // grid pass, the multi-file upload branch and the final registration step.
            Boolean isAjaxEnabled = false;
            // Collects controls that must do full postbacks when AJAX is on.
            ArrayList calendarRefs = new ArrayList();
            if (isMultiLang)
            {
                // SetHmtlNodeMultiLangAttributeValue requires this "Default" entry.
                resources.Add("Default", new KeyedList());
            }

            HtmlDocument htmlDoc = new HtmlDocument();
            // Tags and attributes are written with the casing set here (asp:Label, CssClass).
            // Node.Name comparisons still see lower case.
            htmlDoc.OptionOutputOriginalCase = true;
            // An exception in any pass is caught below and replaces the whole document with an
            // error page, so the passes after the failing one do not run.
            try
            {
                // Register directives would not survive HTML parsing, so they are pulled out,
                // deduplicated and reinserted before <html> afterwards. A directive containing '%'
                // or '>' inside it does not match this pattern.
                Regex r = new Regex(@"<%@ Register(.[^%>]+)%>");
                MatchCollection matches = r.Matches(html);
                List<string> registerDirectiveStatements = new List<string>();
                // The matches were collected before any removal. The first iteration's Replace
                // already strips every directive from html, so later iterations only record
                // duplicates.
                foreach (Match match in matches)
                {
                    // Identical directives are kept once, so a registration repeated in the source
                    // appears once in the page.
                    if (!registerDirectiveStatements.Contains(match.Value))
                    {
                        registerDirectiveStatements.Add(match.Value);
                    }
                    html = r.Replace(html, "");
                }
                // ElementsFlags is a static dictionary, so this setting applies to every document
                // parsed in the process from now on. With CanOverlap alone, a form element holds
                // its fields as children. The UpdatePanel wrapping and the runat attribute on
                // //form depend on that.
                HtmlNode.ElementsFlags["form"] = HtmlElementFlag.CanOverlap;
                // The server script sits inside an HTML comment in the source. Any "-->" inside
                // the script would end that comment early while parsing, so it is masked before
                // LoadHtml and restored at the script step below.
                htmlDoc.LoadHtml(EncodeHtmlCommentsInScriptRunatServer(html));

                foreach (string registerDirectiveStatement in registerDirectiveStatements)
                {
                    // Each directive is inserted just before the html element, in first-seen
                    // order, and followed by a line break.
                    htmlDoc.DocumentNode.InsertBefore(htmlDoc.CreateTextNode(registerDirectiveStatement + Environment.NewLine), htmlDoc.DocumentNode.SelectSingleNode("//html"));
                }

                //
                // <script>
                //
                HtmlNode htmlNode = htmlDoc.DocumentNode.SelectSingleNode("/comment()[contains(.,'<script runat=\"server\"')]");
                // Only a comment directly under the document root is treated as the server script
                // block.
                if (htmlNode != null)
                {
                    // Only masks inside this comment's own text are restored here.
                    htmlNode.InnerHtml = DecodeHtmlCommentsInScriptRunatServer(htmlNode.InnerHtml);
                    // The greedy match takes everything from the first "<!--" to the last "-->" of
                    // the comment text.
                    string script = Regex.Match(htmlNode.InnerText, "<!--((.|\\n)*)-->", RegexOptions.Multiline).Groups[1].Value;

                    // The comment is left holding only the script, so the server script block is
                    // written out uncommented.
                    htmlNode.InnerHtml = script;
                }

                //
                // <head>
                //
                htmlNode = htmlDoc.DocumentNode.SelectSingleNode("//head");
                if (htmlNode != null)
                {
                    // With runat and a fixed id, the head becomes a server control named Head.
                    htmlNode.SetAttributeValue("runat", "server");
                    htmlNode.SetAttributeValue("id", "Head");

                    // References
                    HtmlNode metaNode = htmlNode.SelectSingleNode("//meta[@name='formWebReferencesIncludeJQuery']");
                    // The jQuery references are added only when the form asks for them with "Y".
                    // The meta tags used here are removed once applied.
                    if (metaNode != null && metaNode.Attributes["content"].Value == "Y")
                    {
                        HtmlNode jQueryScriptNode = null;
                        // CSS
                        HtmlNode styleNodebefore = htmlNode.SelectSingleNode("//style");
                        metaNode = htmlNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryUiCssPath']");
                        if (metaNode != null)
                        {
                            HtmlNode cssReferenceNode = htmlDoc.CreateElement("link");
                            cssReferenceNode.SetAttributeValue("rel", "stylesheet");
                            cssReferenceNode.SetAttributeValue("href", metaNode.Attributes["content"].Value);
                            if (styleNodebefore != null)
                            {
                                // The jQuery UI stylesheet goes after the first style element, or
                                // first in head if there is none.
                                htmlNode.InsertAfter(cssReferenceNode, styleNodebefore);
                            }
                            else
                            {
                                htmlNode.PrependChild(cssReferenceNode);
                            }
                            // Removing the meta keeps it out of the output. The form meta pass
                            // below removes any remaining form* metas anyway.
                            metaNode.Remove();
                        }

                        // JS
                        HtmlNode scriptNodeBefore = htmlNode.SelectSingleNode("//script");
                        metaNode = htmlNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryApiPath']");
                        if (metaNode != null)
                        {
                            jQueryScriptNode = htmlDoc.CreateElement("script");
                            jQueryScriptNode.SetAttributeValue("type", "text/javascript");
                            jQueryScriptNode.SetAttributeValue("src", metaNode.Attributes["content"].Value);
                            
                            if (scriptNodeBefore != null)
                            {
                                // jQuery is inserted before the first script, so scripts in the
                                // page load after it.
                                htmlNode.InsertBefore(jQueryScriptNode, scriptNodeBefore);
                            }
                            else
                            {
                                htmlNode.PrependChild(jQueryScriptNode);
                            }
                            metaNode.Remove();
                        }

                        metaNode = htmlNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryUiApiPath']");
                        if (metaNode != null)
                        {
                            HtmlNode jQueryUIScriptNode = htmlDoc.CreateElement("script");
                            jQueryUIScriptNode.SetAttributeValue("type", "text/javascript");
                            jQueryUIScriptNode.SetAttributeValue("src", metaNode.Attributes["content"].Value);
                            // The UI script is inserted only next to the jQuery script added
                            // above. Its meta is removed either way.
                            if (jQueryScriptNode != null)
                            {
                                htmlNode.InsertAfter(jQueryUIScriptNode, jQueryScriptNode);
                            }
                            metaNode.Remove();
                        }
                    }

                    // 1.5 backward compatibility where script "type" is "text/plain" instead of "text/javascript"
                    HtmlNodeCollection scriptNodes = htmlNode.SelectNodes("//script[@wfgclass='user-defined']");
                    if (scriptNodes != null)
                    {
                        foreach (HtmlNode script in scriptNodes)
                        {
                            if (script.Attributes["type"] != null)
                            {
                                if (script.Attributes["type"].Value == "text/plain")
                                {
                                    script.SetAttributeValue("type", "text/javascript");
                                }
                            }
                        }
                    }
                }

                //
                // <style> (stylesheet)
                //
                htmlNode = htmlDoc.DocumentNode.SelectSingleNode("//style");
                // Only the first style element becomes a server control, with id StyleSheet.
                if (htmlNode != null)
                {
                    htmlNode.SetAttributeValue("runat", "server");
                    htmlNode.SetAttributeValue("id", "StyleSheet");
                }

                //
                // Form metas
                //
                HtmlNodeCollection metaNodes = htmlDoc.DocumentNode.SelectNodes("//meta[starts-with(@name,'form')] | //meta[@name='languages'] | //meta[@name='lastTranslatedLanguage']");
                // The meta pass must run before the form and input passes, because it sets
                // isAjaxEnabled, which they read.
                if (metaNodes != null)
                {
                    foreach (HtmlNode node in metaNodes)
                    {
                        // formXmlSignature with content Y adds a constructor line that enables XML
                        // signing. Any other value adds nothing, and the meta is still removed.
                        if (node.Attributes["name"].Value.Equals("formXmlSignature"))
                        {
                            if (node.Attributes["content"].Value.Equals("Y"))
                            {
                                codeBehind.Constructor += Environment.NewLine + "        this.IsXmlSigningEnabled = true;" + Environment.NewLine;
                            }
                        }
                        else if (node.Attributes["name"].Value.Equals("formOptionsEnableAjax"))
                        {
                            if (node.Attributes["content"].Value.Equals("Y"))
                            {
                                isAjaxEnabled = node.Attributes["content"].Value.Equals("Y");
                                codeBehind.IsAjaxEnabled = isAjaxEnabled;

                                // With AJAX on, the generated constructor also turns off
                                // client-side optimization.
                                codeBehind.Constructor += Environment.NewLine + "        this.UseClientSideOptimization = false;" + Environment.NewLine;
                            }
                        }

                        // Every matched meta is removed, including languages and
                        // lastTranslatedLanguage, whose content this method does not read.
                        node.Remove();
                    }
                }

                //
                // Remove wfgclass attribute
                //
                HtmlNodeCollection htmlNodes = htmlDoc.DocumentNode.SelectNodes("//@wfgclass");
                // The user-defined script fix-up above reads wfgclass, so that attribute may only
                // be stripped after it.
                if (htmlNodes != null)
                {
                    foreach (HtmlNode _htmlNode in htmlNodes)
                    {
                        _htmlNode.Attributes["wfgclass"].Remove();
                    }
                }

                //
                // <form>
                //
                htmlNodes = htmlDoc.DocumentNode.SelectNodes("//form");
                if (htmlNodes != null)
                {
                    foreach (HtmlNode _htmlNode in htmlNodes)
                    {
                        // Every form becomes a server form, whether AJAX is on or not.
                        _htmlNode.SetAttributeValue("runat", "server");

                        // Is AJAX enabled ?
                        if (isAjaxEnabled)
                        {
                            // The whole form content goes into one UpdatePanel. Setting InnerHtml
                            // re-parses it, so every later pass re-queries the document rather
                            // than reusing earlier node references.
                            _htmlNode.InnerHtml = "<asp:ScriptManager id=\"ScriptManager1\" runat=\"server\"></asp:ScriptManager>"
                                                + Environment.NewLine
                                                + "<asp:UpdatePanel id=\"UpdatePanel1\" runat=\"server\"><ContentTemplate>"
                                                + Environment.NewLine
                                                + _htmlNode.InnerHtml
                                                + Environment.NewLine
                                                + "</ContentTemplate></asp:UpdatePanel>"
                                                + Environment.NewLine;
                        }
                    }
                }

                //
                // contenteditable="false"
                //
                htmlNodes = htmlDoc.DocumentNode.SelectNodes("//@contenteditable");
                // contenteditable is removed from every element that has it, whatever its value.
                if (htmlNodes != null)
                {
                    foreach (HtmlNode node in htmlNodes)
                    {
                        node.Attributes["contenteditable"].Remove();
                    }
                }

                //
                // Captions (client-side)
                //
                HtmlNodeCollection captionNodes = htmlDoc.DocumentNode.SelectNodes("//span[@class='HeaderTitleLabel'] | //span[@class='FooterTitleLabel'] | //span[@class='SectionHeaderTitle'] | //span[@class='FieldValueInput'] | //span[@class='FieldValueInput FieldValueInputReadonly']  | //span[@class='FieldValueInputGridviewBodyInput'] | //label[@for] | //label[@class='FieldValueInputGridviewHeaderLabel'] | //label[@class='FieldValueInputGridviewFooterLabel']");
                // Captions are normalised here because their inner HTML later becomes a
                // double-quoted Text attribute or resource value. So &nbsp; becomes a space and
                // quotes become &quot;.
                if (captionNodes != null)
                {
                    foreach (HtmlNode node in captionNodes)
                    {
                        if (!string.IsNullOrEmpty(node.InnerHtml))
                        {
                            if (node.InnerHtml.Contains("&nbsp;"))
                            {
                                node.InnerHtml = node.InnerHtml.Replace("&nbsp;", " ");
                            }
                            if (node.InnerHtml.Contains("\""))
                            {
                                node.InnerHtml = node.InnerHtml.Replace("\"", "&quot;");
                            }
                        }

                        // Only captions with an id get resource handling here. Labels with a for
                        // but no id get theirs in the label pass, once they receive a
                        // "<control>_LABEL" id.
                        if (node.Attributes.Contains("id"))
                        {
                            if (isMultiLang)
                            {
                                //
                                // Text
                                //
                                string contentAttrValue = !string.IsNullOrEmpty(node.InnerHtml) ? node.InnerHtml : (node.Attributes["text"] != null ? node.Attributes["text"].Value : string.Empty);
                                // Grid body input captions use their id itself as the resource
                                // key. All other captions use "<id>_Text".
                                if (node.Attributes["class"].Value.Contains("FieldValueInputGridviewBodyInput"))
                                {
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Attributes["id"].Value, contentAttrValue, "text", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "text", true);
                                }
                                else
                                {
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Attributes["id"].Value + "_Text", contentAttrValue, "text", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "text", true);
                                }

                                //
                                // Tooltip
                                //
                                if (node.Attributes.Contains("title"))
                                {
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Attributes["id"].Value + "_Tooltip", node.Attributes["title"].Value, "title", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                                }
                            }
                            else
                            {
                                // ToolTip
                                if (node.Attributes.Contains("Title"))
                                {
                                    node.SetAttributeValue("ToolTip", node.Attributes["Title"].Value);
                                    node.Attributes["Title"].Remove();
                                }
                            }
                        }
                    }
                }

                //
                // FieldValueInputGridview (like <span>)
                //
                HtmlNodeCollection nodes = htmlDoc.DocumentNode.SelectNodes("//table[@class='FieldValueInputGridview']");
                // Header labels without an id get "<tableId>_HeaderLabel_<n>" so the label and
                // resource passes have a key. Footer labels get "<tableId>_FooterLabel_<n>" the
                // same way. n counts every label, including ones that already had ids, so with
                // three header labels on GRID, ids are GRID_HeaderLabel_0 to GRID_HeaderLabel_2.
                if (nodes != null)
                {
                    int tableCount = 0;
                    foreach (HtmlNode node in nodes)
                    {
                        // Header
                        HtmlNodeCollection labelGvNodes = node.SelectNodes("//th[@class='FieldValueInputGridviewHeaderCell']/label");
                        if (labelGvNodes != null)
                        {
                            foreach (HtmlNode labelGvNode in labelGvNodes)
                            {
                                if (string.IsNullOrEmpty(labelGvNode.Id))
                                {
                                    string labelGvId = node.Id + "_HeaderLabel_" + tableCount.ToString();
                                    labelGvNode.SetAttributeValue("Id", labelGvId);
                                }
                                tableCount++;
                            }
                        }

                        // Footer
                        tableCount = 0;
                        labelGvNodes = node.SelectNodes("//td[@class='FieldValueInputGridviewFooterCell']/label");
                        if (labelGvNodes != null)
                        {
                            foreach (HtmlNode labelGvNode in labelGvNodes)
                            {
                                // A footer label whose text starts with "=" holds a formula and is
                                // left without an id.
                                if (string.IsNullOrEmpty(labelGvNode.Id) && !labelGvNode.InnerText.StartsWith("="))
                                {
                                    string labelGvId = node.Id + "_FooterLabel_" + tableCount.ToString();
                                    labelGvNode.SetAttributeValue("Id", labelGvId);
                                }

                                tableCount++;
                            }
                        }
                        // Both counters restart at zero for the next grid.
                        tableCount = 0;
                    }
                }

                // Labels (like <span>)
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//label");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // Every label becomes a Label server control, with or without for and id.
                        node.Name = "asp:Label";
                        node.SetAttributeValue("runat", "server");
                        // Text is set from the inner HTML before that is cleared at the end of
                        // this loop. The multi-language branch still reads InnerHtml here.
                        node.SetAttributeValue("Text", node.InnerHtml);

                        // Attributes
                        if (node.Attributes.Contains("For"))
                        {
                            node.SetAttributeValue("AssociatedControlID", node.Attributes["For"].Value);
                            node.Attributes["For"].Remove();

                            if (string.IsNullOrEmpty(node.Id))
                            {
                                // The "<control>_LABEL" id is what the generated SetReadOnlyField
                                // looks up to disable a field's caption. Labels that have both for
                                // and id were already handled in the caption pass.
                                string labelId = node.Attributes["AssociatedControlID"].Value + "_LABEL";
                                node.SetAttributeValue("Id", labelId);

                                if (isMultiLang)
                                {
                                    //
                                    // Text
                                    //
                                    string contentAttrValue = !string.IsNullOrEmpty(node.InnerHtml) ? node.InnerHtml : (node.Attributes["text"] != null ? node.Attributes["text"].Value : string.Empty);
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Id + "_Text", contentAttrValue, "text", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "text", true);
                                    //
                                    // Tooltip
                                    //
                                    if (node.Attributes.Contains("title"))
                                    {
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Id + "_Tooltip", node.Attributes["title"].Value, "title", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                                    }
                                }
                                else
                                {

                                    // ToolTip
                                    if (node.Attributes.Contains("title"))
                                    {
                                        node.SetAttributeValue("ToolTip", node.Attributes["title"].Value);
                                        node.Attributes["title"].Remove();
                                    }
                                }
                            }
                        }
                        else if (node.Attributes.Contains("id"))
                        {
                            if (isMultiLang)
                            {
                                //
                                // Text
                                //
                                string contentAttrValue = !string.IsNullOrEmpty(node.InnerHtml) ? node.InnerHtml : (node.Attributes["text"] != null ? node.Attributes["text"].Value : string.Empty);
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Id + "_Text", contentAttrValue, "text", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "text", true);
                                //
                                // Tooltip
                                //
                                if (node.Attributes.Contains("title"))
                                {
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Id + "_Tooltip", node.Attributes["title"].Value, "title", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                                }
                            }
                            else
                            {

                                // ToolTip
                                if (node.Attributes.Contains("title"))
                                {
                                    node.SetAttributeValue("ToolTip", node.Attributes["title"].Value);
                                    node.Attributes["title"].Remove();
                                }
                            }
                        }

                        // Clearing the inner HTML leaves the Text attribute as the only source of
                        // the caption, so it is not rendered twice.
                        node.InnerHtml = "";

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }
                    }
                }

                //
                // Calendar detection
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//div[@class='Field FieldFloatLeft'] | //div[@class='Field']");
                // After a run of "Field FieldFloatLeft" divs, the next plain "Field" div gets an
                // empty sibling div with clear:left, which stops the float. The spacer has no id,
                // so the <div> pass below leaves it a plain div.
                if (nodes != null)
                {
                    bool isCalendarDisplayUnder = false;
                    foreach (HtmlNode node in nodes)
                    {
                        if (node.Attributes["class"].Value == "Field FieldFloatLeft")
                        {
                            isCalendarDisplayUnder = true;
                        }
                        else if (isCalendarDisplayUnder == true)
                        {
                            // CloneNode(false) copies the element without its children. Removing
                            // all attributes then leaves a bare div that only carries the clear
                            // style.
                            HtmlNode tmpNode = node.CloneNode(false);
                            tmpNode.Attributes.RemoveAll();
                            tmpNode.SetAttributeValue("style", "clear: left;");

                            // The spacer goes right after the plain Field div that ends the run,
                            // and the run flag resets, so the next float run needs its own closing
                            // div.
                            node.ParentNode.InsertAfter(tmpNode, node);

                            isCalendarDisplayUnder = false;
                        }
                    }
                }

                //
                // <div>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//div[@id]");
                // Only divs with an id become Panels. The generated code finds sections, rows and
                // hidden parents through Panels.
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // The Panel keeps its id, so generated code can reach it by name.
                        node.Name = "asp:Panel";
                        node.SetAttributeValue("runat", "server");

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }
                    }
                }

                //
                // <table>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//table[@class='FieldValueInputGridview']");
                // The grid pass runs before the input, textarea and select passes. Controls moved
                // into EditItemTemplate are still raw input/select/textarea elements here and are
                // converted by those later passes, which are document-wide. The select pass
                // recognises them by the "edititemtemplate" parent.
                string gridViewHeaderStyleCssClass = null;
                string gridViewFooterStyleCssClass = null;
                // Reused scratch variable for class attributes in the grid, section title and
                // header/footer passes.
                HtmlAttribute styleAttr;
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        bool hasRequiredAttribute = false;
                        node.Name = "asp:GridView";
                        node.SetAttributeValue("runat", "server");
                        // Column generation is off because each column is declared explicitly as a
                        // TemplateField built from a body cell.
                        node.SetAttributeValue("AutoGenerateColumns", "false");

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // ToolTip
                        if (node.Attributes.Contains("title"))
                        {
                            if (isMultiLang)
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "ToolTip", node.Id + "_Tooltip", node.Attributes["title"].Value, "title", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                            }
                            else
                            {
                                if (node.Attributes.Contains("title"))
                                {
                                    node.SetAttributeValue("ToolTip", node.Attributes["title"].Value);
                                    node.Attributes["title"].Remove();
                                }
                            }
                        }

                        // Events
                        node.SetAttributeValue("OnRowDataBound", "GridView_RowDataBound");

                        HtmlNode gridViewColumnsNode = htmlDoc.CreateElement("Columns");
                        int currentColumnIndex = 0;
                        // Every td in every tbody row yields one column, in document order.
                        HtmlNodeCollection trNodes = node.SelectNodes("tbody/tr/td");
                        if (trNodes != null)
                        {
                            foreach (HtmlNode trNode in trNodes)
                            {
                                if (trNode.Name.Equals("td"))
                                {
                                    currentColumnIndex++;

                                    // The column's data field is the id of the cell's first child
                                    // node.
                                    string trNodeIdOriginal = trNode.ChildNodes[0].Id;
                                    HtmlNode gridViewsTemplateFieldNode = htmlDoc.CreateElement("asp:TemplateField");

                                    // HEADER
                                    gridViewHeaderStyleCssClass = null;
                                    string headerStyle = null;
                                    // Column positions are 1-based to match XPath indexing. The
                                    // nth body cell pairs with the nth header th and footer td.
                                    HtmlNode headerCellNode = node.SelectSingleNode("thead/tr/th[" + currentColumnIndex.ToString() + "]");
                                    if (headerCellNode != null)
                                    {
                                        HtmlNode gridViewsTemplateFieldHeaderNode = htmlDoc.CreateElement("HeaderTemplate");
                                        // The label pass has already run, so the copied header
                                        // markup holds asp:Label elements with their Text or
                                        // resource expressions.
                                        gridViewsTemplateFieldHeaderNode.InnerHtml = headerCellNode.InnerHtml;
                                        gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldHeaderNode);

                                        if (headerCellNode.Attributes.Contains("class"))
                                        {
                                            gridViewHeaderStyleCssClass = headerCellNode.Attributes["class"].Value;
                                        }

                                        if (headerCellNode.Attributes.Contains("style"))
                                        {
                                            headerStyle = headerCellNode.Attributes["style"].Value;
                                        }

                                        if (!string.IsNullOrEmpty(gridViewHeaderStyleCssClass) || !string.IsNullOrEmpty(headerStyle))
                                        {
                                            HtmlNode gridViewsTemplateFieldStyleNode = htmlDoc.CreateElement("HeaderStyle");
                                            if (!string.IsNullOrEmpty(gridViewHeaderStyleCssClass))
                                            {
                                                gridViewsTemplateFieldStyleNode.SetAttributeValue("CssClass", gridViewHeaderStyleCssClass);
                                            }
                                            if (!string.IsNullOrEmpty(headerStyle))
                                            {
                                                // DIV
                                                if (headerStyle.IndexOf("text-align", StringComparison.Ordinal) > -1)
                                                {
                                                    foreach (string str in headerStyle.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                                    {
                                                        if (str.IndexOf("text-align", StringComparison.Ordinal) > -1)
                                                        {
                                                            // text-align has no GridView style property mapping,
                                                            // so it is carried by a div wrapped around the
                                                            // template content. For example, "text-align:
                                                            // center" gives <div style="text-align:center">.
                                                            gridViewsTemplateFieldHeaderNode.InnerHtml = "<div style=\"text-align:" + str.Split(':')[1].Trim() + "\">" + gridViewsTemplateFieldHeaderNode.InnerHtml + "</div>";
                                                        }
                                                    }
                                                }

                                                // text-align maps to no style property, so only the
                                                // wrapper div carries the alignment. Width, colours
                                                // and borders become HeaderStyle attributes.
                                                SetGridviewCellStyleProperties(gridViewsTemplateFieldStyleNode, headerStyle);
                                            }

                                            gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldStyleNode);
                                        }
                                    }

                                    // FOOTER
                                    gridViewFooterStyleCssClass = null;
                                    string footerStyle = null;
                                    HtmlNode footerCellNode = node.SelectSingleNode("tfoot/tr/td[" + currentColumnIndex.ToString() + "]");
                                    if (footerCellNode != null)
                                    {
                                        HtmlNode gridViewsTemplateFieldFooterNode = htmlDoc.CreateElement("FooterTemplate");
                                        // Footer labels were converted by the label pass, so their
                                        // caption is in the text attribute that the formula check
                                        // below reads.
                                        gridViewsTemplateFieldFooterNode.InnerHtml = footerCellNode.InnerHtml;
                                        gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldFooterNode);

                                        // Adds the wfgexpressionref attribute with data binding expressions: <% Eval("COLUMN_NAME") %>
                                        if (gridViewsTemplateFieldFooterNode.HasChildNodes && gridViewsTemplateFieldFooterNode.ChildNodes[0].Attributes.Contains("text"))
                                        {
                                            // A footer label whose text starts with "=" is a
                                            // formula. The grid gets GridView_DataBound to compute
                                            // it. When the formula names no column ("=SUM"),
                                            // wfgexpressionref is set to this column's body
                                            // control id so the generated handler can build
                                            // "SUM(<id>)".
                                            string sum = gridViewsTemplateFieldFooterNode.ChildNodes[0].Attributes["text"].Value;
                                            if (sum.StartsWith("="))
                                            {
                                                // Adds the OnDataBound event handler
                                                node.SetAttributeValue("OnDataBound", "GridView_DataBound");

                                                // A formula that already contains a parenthesis
                                                // names its own column, so no reference is added.
                                                if (!sum.Contains("("))
                                                {
                                                    if (!gridViewsTemplateFieldFooterNode.ChildNodes[0].Attributes.Contains("wfgexpressionref"))
                                                    {
                                                        gridViewsTemplateFieldFooterNode.ChildNodes[0].Attributes.Add("wfgexpressionref", trNodeIdOriginal);
                                                    }
                                                    else
                                                    {
                                                        gridViewsTemplateFieldFooterNode.ChildNodes[0].Attributes["wfgexpressionref"].Value = trNodeIdOriginal;
                                                    }
                                                }
                                            }
                                        }

                                        if (footerCellNode.Attributes.Contains("class"))
                                        {
                                            gridViewFooterStyleCssClass = footerCellNode.Attributes["class"].Value;
                                        }

                                        if (footerCellNode.Attributes.Contains("style"))
                                        {
                                            footerStyle = footerCellNode.Attributes["style"].Value;
                                        }

                                        if (!string.IsNullOrEmpty(gridViewFooterStyleCssClass) || !string.IsNullOrEmpty(footerStyle))
                                        {
                                            HtmlNode gridViewsTemplateFieldStyleNode = htmlDoc.CreateElement("FooterStyle");
                                            if (!string.IsNullOrEmpty(gridViewFooterStyleCssClass))
                                            {
                                                gridViewsTemplateFieldStyleNode.SetAttributeValue("CssClass", gridViewFooterStyleCssClass);
                                            }
                                            if (!string.IsNullOrEmpty(footerStyle))
                                            {
                                                // DIV
                                                if (footerStyle.IndexOf("text-align", StringComparison.Ordinal) > -1)
                                                {
                                                    foreach (string str in footerStyle.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                                    {
                                                        if (str.IndexOf("text-align", StringComparison.Ordinal) > -1)
                                                        {
                                                            gridViewsTemplateFieldFooterNode.InnerHtml = "<div style=\"text-align:" + str.Split(':')[1].Trim() + "\">" + gridViewsTemplateFieldFooterNode.InnerHtml + "</div>";
                                                        }
                                                    }
                                                }

                                                // Footer styles map the same way as header styles:
                                                // text-align through a wrapper div, the rest through
                                                // FooterStyle properties.
                                                SetGridviewCellStyleProperties(gridViewsTemplateFieldStyleNode, footerStyle);
                                            }

                                            gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldStyleNode);
                                        }
                                    }


                                    //
                                    // <input>, <select>, <span> and <textarea>
                                    //
                                    bool hasInputContainExpression = false;
                                    HtmlNode controlNode;
                                    if (trNode.Element("select") != null)
                                    {
                                        controlNode = trNode.Element("select");
                                        if (controlNode.Attributes["multiple"] == null)
                                        {
                                            // The control id is the data column name in every Bind
                                            // and Eval here, so an edit control's id must match a
                                            // column of the grid's data.
                                            controlNode.SetAttributeValue("SelectedValue", "<%# Bind('" + controlNode.Id + "') %>");
                                        }
                                    }
                                    else if (trNode.Element("input") != null || trNode.Element("textarea") != null)
                                    {
                                        // When a cell holds both a textarea and an input, the
                                        // textarea is used.
                                        controlNode = trNode.Element((trNode.Element("textarea") != null ? "textarea" : "input"));
                                        // Check if input is an expression
                                        if (controlNode.Attributes.Contains("value") && controlNode.Attributes["value"].Value.StartsWith("="))
                                        {
                                            // An input whose value starts with "=" is a computed
                                            // column. It becomes a label, and the item template
                                            // evaluates the expression per row through the
                                            // generated Compute method.
                                            hasInputContainExpression = true;
                                            // Renamed now, the control no longer matches the later
                                            // input pass. Its value attribute is kept until the
                                            // Compute binding below reads it.
                                            controlNode.Name = "asp:Label";
                                            controlNode.SetAttributeValue("runat", "server");
                                        }
                                        else
                                        {
                                            // Bind uses single quotes so the expression can sit
                                            // inside the double-quoted Text attribute.
                                            controlNode.SetAttributeValue("Text", "<%# Bind('" + controlNode.Id + "') %>");
                                        }
                                    }
                                    else if (trNode.Element("span") != null)
                                    {
                                        // A span cell becomes a bound label. It is no longer a
                                        // span, so the span pass skips it.
                                        controlNode = trNode.Element("span");
                                        controlNode.SetAttributeValue("Text", "<%# Bind('" + controlNode.Id + "') %>");
                                        controlNode.Name = "asp:Label";
                                        controlNode.SetAttributeValue("runat", "server");
                                    }
                                    else
                                    {
                                        // A cell with no recognised control gets an empty input,
                                        // which the later input pass turns into a TextBox.
                                        controlNode = htmlDoc.CreateElement("input");
                                    }



                                    // CssClass
                                    string treatedStyle = "";
                                    if (controlNode != null)
                                    {
                                        styleAttr = controlNode.Attributes["class"];
                                        if (styleAttr != null)
                                        {
                                            // The control's class moves to CssClass, as in the
                                            // other passes.
                                            controlNode.SetAttributeValue("CssClass", styleAttr.Value);
                                            controlNode.Attributes.Remove(styleAttr);
                                        }



                                        // Width attr
                                        if (controlNode.Attributes["style"] != null)
                                        {
                                            if (!string.IsNullOrEmpty(controlNode.Attributes["style"].Value))
                                            {
                                                // A width declaration moves to the TemplateField as
                                                // ControlStyle-Width (auto and inherit are dropped).
                                                // The other declarations stay on the control and are
                                                // copied to the item label. For example,
                                                // "width:120px;color:red" gives
                                                // ControlStyle-Width="120px" and style="color:red;".
                                                // A declaration with more than one colon is dropped
                                                // entirely.
                                                foreach (string st in controlNode.Attributes["style"].Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                                {
                                                    if (!string.IsNullOrEmpty(st) && st.Contains(":") && st.Split(':').Length == 2)
                                                    {
                                                        string styleName = st.Split(':')[0];
                                                        string styleValue = st.Split(':')[1];
                                                        if (!string.IsNullOrEmpty(styleName))
                                                        {
                                                            if (styleName.Trim().Equals("width", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                if (!string.IsNullOrEmpty(styleValue) && styleValue.Trim().ToLower() != "auto" && styleValue.Trim().ToLower() != "inherit")
                                                                {
                                                                    gridViewsTemplateFieldNode.SetAttributeValue("ControlStyle-Width", styleValue.Trim());
                                                                }
                                                            }
                                                            else
                                                            {
                                                                treatedStyle = treatedStyle + st + ";";
                                                            }
                                                        }
                                                    }
                                                }
                                                // The original style is always removed. Only the
                                                // kept declarations are written back, with double
                                                // quotes turned into single quotes.
                                                controlNode.Attributes["style"].Remove();
                                                if (!string.IsNullOrEmpty(treatedStyle))
                                                {
                                                    controlNode.SetAttributeValue("style", treatedStyle.Replace("\"", "'"));
                                                }
                                            }
                                        }

                                        // Required attribute
                                        if (isAjaxEnabled)
                                        {
                                            // With AJAX, a grid holding a date input is added once
                                            // to the full-postback list. It is the grid itself
                                            // that is added, not the input.
                                            if (!hasRequiredAttribute)
                                            {
                                                if (controlNode.Attributes["fielddatatype"] != null)
                                                {
                                                    if (controlNode.Attributes["fielddatatype"].Value == "DateTime")
                                                    {
                                                        if (controlNode.Name == "input")
                                                        {
                                                            calendarRefs.Add(node);
                                                            hasRequiredAttribute = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // BODY: Edit template
                                    HtmlNode gridViewsTemplateFieldEditNode = htmlDoc.CreateElement("EditItemTemplate");
                                    // The edit template holds the control itself. The item
                                    // template below gets a separate read-only label bound to the
                                    // same column.
                                    gridViewsTemplateFieldEditNode.AppendChild(controlNode);
                                    gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldEditNode);

                                    // ITEM (Label control)
                                    HtmlNode gridViewsTemplateFieldItemNode = htmlDoc.CreateElement("ItemTemplate");
                                    HtmlNode gridViewsTemplateFieldItemLabelControlNode = htmlDoc.CreateElement("asp:Label");

                                    StringBuilder bindingText = new StringBuilder();
                                    // The item label reuses the edit control's id. The item and
                                    // edit templates are never both instantiated for the same row.
                                    gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("ID", controlNode.Id);
                                    gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("runat", "server");

                                    if (hasInputContainExpression)
                                    {
                                        // For example, value "=PRICE*QTY" on TOTAL gives <%#
                                        // Compute((System.Data.DataRowView) Container.DataItem,
                                        // "TOTAL", "PRICE*QTY") %>, since Substring(1) drops the
                                        // leading "=".
                                        bindingText.Append("<%# Compute((System.Data.DataRowView) Container.DataItem, \"" + controlNode.Id + "\", \"");
                                        bindingText.Append(controlNode.Attributes["value"].Value.Substring(1));
                                        controlNode.Attributes.Remove("value");
                                        bindingText.Append("\") %>");
                                    }
                                    else
                                    {
                                        // A plain column shows the bound value through Eval,
                                        // read-only.
                                        bindingText.Append("<%# Eval(\"" + controlNode.Id + "\") %>");
                                    }

                                    gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("Text", bindingText.ToString());
                                    // The binding text contains double quotes, so this attribute
                                    // is written with single quotes.
                                    gridViewsTemplateFieldItemLabelControlNode.Attributes["Text"].QuoteType = AttributeValueQuote.SingleQuote;
                                    if (controlNode.Attributes.Contains("fielddatatype"))
                                    {
                                        // FieldDataType and FieldFormat on the row controls are
                                        // what the generated GridView_DataBound reads to format
                                        // footer totals.
                                        gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("fielddatatype", controlNode.Attributes["fielddatatype"].Value);
                                    }
                                    if (controlNode.Attributes.Contains("fieldformat"))
                                    {
                                        gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("fieldformat", controlNode.Attributes["fieldformat"].Value);
                                    }
                                    if (controlNode.Attributes.Contains("timezoneconversion"))
                                    {
                                        // The item label also copies timezoneconversion, so both
                                        // templates carry the same conversion setting.
                                        gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("timezoneconversion", controlNode.Attributes["timezoneconversion"].Value);
                                    }
                                    if (treatedStyle != string.Empty)
                                    {
                                        // The item label gets the same non-width inline style as
                                        // the edit control.
                                        gridViewsTemplateFieldItemLabelControlNode.Attributes.Add("style", treatedStyle.Replace("\"", "'"));
                                    }

                                    gridViewsTemplateFieldItemNode.AppendChild(gridViewsTemplateFieldItemLabelControlNode);
                                    gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldItemNode);

                                    //
                                    // Item style; inherits from the <tr> class
                                    //
                                    if (trNode.Attributes.Contains("class"))
                                    {
                                        // trNode is a td cell, so the item style takes that cell's
                                        // class.
                                        string gridViewCellCssClassName = trNode.Attributes["class"].Value;
                                        HtmlNode gridViewsTemplateFieldItemStyleNode = htmlDoc.CreateElement("ItemStyle");
                                        gridViewsTemplateFieldItemStyleNode.SetAttributeValue("CssClass", gridViewCellCssClassName);
                                        gridViewsTemplateFieldNode.AppendChild(gridViewsTemplateFieldItemStyleNode);
                                    }

                                    gridViewColumnsNode.AppendChild(gridViewsTemplateFieldNode);
                                    NewLine(htmlDoc, gridViewColumnsNode);
                                }
                            }
                        }

                        // All cells have been copied into templates, so the HTML table sections
                        // are removed and only the Columns element remains.
                        if (node.Element("tbody") != null)
                        {
                            node.Element("tbody").Remove();
                        }
                        if (node.Element("tfoot") != null)
                        {
                            node.Element("tfoot").Remove();
                        }
                        if (node.Element("thead") != null)
                        {
                            node.Element("thead").Remove();
                        }

                        //
                        // Command field
                        //
                        HtmlNode gridViewCommandButtonNode = htmlDoc.CreateElement("asp:CommandField");
                        // After the column loop these hold the last column's header and footer
                        // classes, and the command column reuses them.
                        gridViewCommandButtonNode.SetAttributeValue("HeaderStyle-CssClass", gridViewHeaderStyleCssClass);
                        gridViewCommandButtonNode.SetAttributeValue("FooterStyle-CssClass", gridViewFooterStyleCssClass);
                        gridViewCommandButtonNode.SetAttributeValue("ItemStyle-CssClass", "FieldValueInputGridviewCommandFieldCell");
                        gridViewCommandButtonNode.SetAttributeValue("ControlStyle-CssClass", "FieldValueInputGridviewCommandFieldInput");
                        // Commands are rendered as push buttons styled by the two fixed command
                        // classes.
                        gridViewCommandButtonNode.SetAttributeValue("ButtonType", "Button");
                        // The edit, update and delete buttons do not trigger page validation.
                        gridViewCommandButtonNode.SetAttributeValue("CausesValidation", "False");
                        gridViewCommandButtonNode.SetAttributeValue("InsertVisible", "False");

                        // UpdateText
                        if (node.Attributes.Contains("UpdateText"))
                        {
                            // An empty button text attribute is only removed, so the command field
                            // keeps its default caption.
                            if (!string.IsNullOrEmpty(node.Attributes["UpdateText"].Value))
                            {
                                if (isMultiLang)
                                {
                                    // The key is "<gridId>_UpdateText". The resource expression
                                    // goes on the command field, while its translations are read
                                    // from the grid element's updatetext-* attributes. Those and
                                    // the base attribute are then removed from the grid.
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, gridViewCommandButtonNode, "UpdateText", node.Attributes["id"].Value + "_UpdateText", node.Attributes["UpdateText"].Value, "UpdateText", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "updatetext", false);
                                }
                                else
                                {
                                    gridViewCommandButtonNode.SetAttributeValue("UpdateText", node.Attributes["UpdateText"].Value);
                                }
                            }
                            else
                            {
                                node.Attributes["UpdateText"].Remove();
                            }
                        }
                        // EditText
                        if (node.Attributes.Contains("EditText"))
                        {
                            if (!string.IsNullOrEmpty(node.Attributes["EditText"].Value))
                            {
                                if (isMultiLang)
                                {
                                    // Same scheme as the update text, with key
                                    // "<gridId>_EditText".
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, gridViewCommandButtonNode, "EditText", node.Attributes["id"].Value + "_EditText", node.Attributes["EditText"].Value, "EditText", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "edittext", false);
                                }
                                else
                                {
                                    gridViewCommandButtonNode.SetAttributeValue("EditText", node.Attributes["EditText"].Value);
                                }
                            }
                            else
                            {
                                node.Attributes["EditText"].Remove();
                            }
                        }
                        // DeleteText
                        if (node.Attributes.Contains("DeleteText"))
                        {
                            if (!string.IsNullOrEmpty(node.Attributes["DeleteText"].Value))
                            {
                                if (isMultiLang)
                                {
                                    // Same scheme, with key "<gridId>_DeleteText".
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, gridViewCommandButtonNode, "DeleteText", node.Attributes["id"].Value + "_DeleteText", node.Attributes["DeleteText"].Value, "DeleteText", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "deletetext", false);
                                }
                                else
                                {
                                    gridViewCommandButtonNode.SetAttributeValue("DeleteText", node.Attributes["DeleteText"].Value);
                                }
                            }
                            else
                            {
                                node.Attributes["DeleteText"].Remove();
                            }
                        }
                        // CancelText
                        if (node.Attributes.Contains("CancelText"))
                        {
                            if (!string.IsNullOrEmpty(node.Attributes["CancelText"].Value))
                            {
                                if (isMultiLang)
                                {
                                    // Same scheme, with key "<gridId>_CancelText".
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, gridViewCommandButtonNode, "CancelText", node.Attributes["id"].Value + "_CancelText", node.Attributes["CancelText"].Value, "CancelText", node);
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "canceltext", false);
                                }
                                else
                                {
                                    gridViewCommandButtonNode.SetAttributeValue("CancelText", node.Attributes["CancelText"].Value);
                                }
                            }
                            else
                            {
                                node.Attributes["CancelText"].Remove();
                            }
                        }

                        //
                        // Show Buttons
                        //
                        if (node.Attributes.Contains("showeditbutton"))
                        {
                            // The edit and delete buttons are shown when the attribute is missing
                            // or empty.
                            gridViewCommandButtonNode.SetAttributeValue("ShowEditButton", string.IsNullOrEmpty(node.Attributes["showeditbutton"].Value) ? "True" : node.Attributes["showeditbutton"].Value);
                            node.Attributes["showeditbutton"].Remove();
                        }
                        else
                        {
                            gridViewCommandButtonNode.SetAttributeValue("ShowEditButton", "True");
                        }
                        if (node.Attributes.Contains("showdeletebutton"))
                        {
                            gridViewCommandButtonNode.SetAttributeValue("ShowDeleteButton", string.IsNullOrEmpty(node.Attributes["showdeletebutton"].Value) ? "True" : node.Attributes["showdeletebutton"].Value);
                            node.Attributes["showdeletebutton"].Remove();
                        }
                        else
                        {
                            gridViewCommandButtonNode.SetAttributeValue("ShowDeleteButton", "True");
                        }

                        // The command column is always added last, after every template column.
                        gridViewColumnsNode.AppendChild(gridViewCommandButtonNode);
                        NewLine(htmlDoc, gridViewColumnsNode);

                        // Columns
                        node.AppendChild(gridViewColumnsNode);
                        NewLine(htmlDoc, node);

                    }
                }

                //
                // SectionHeaderTitle
                //
                HtmlNodeCollection labelNodes = htmlDoc.DocumentNode.SelectNodes("//span[@class='SectionHeaderTitle']");
                // Untitled section headers get "SectionHeaderTitle_<n>", where n counts all
                // section titles in document order. For example, the third title becomes
                // SectionHeaderTitle_2.
                if (labelNodes != null)
                {
                    int labelCount = 0;
                    foreach (HtmlNode labelNode in labelNodes)
                    {
                        if (string.IsNullOrEmpty(labelNode.Id))
                        {
                            string labelNodeId = "SectionHeaderTitle_" + labelCount.ToString();
                            labelNode.SetAttributeValue("Id", labelNodeId);
                        }

                        // Class name
                        styleAttr = labelNode.Attributes["class"];
                        if (styleAttr != null)
                        {
                            labelNode.SetAttributeValue("CssClass", styleAttr.Value);
                            labelNode.Attributes.Remove(styleAttr);
                        }

                        // Section titles become Label server controls. Their inner HTML stays as
                        // content unless multi-language replaces it with a resource expression.
                        labelNode.Name = "asp:Label";
                        labelNode.SetAttributeValue("runat", "server");

                        // Multi-lang
                        if (isMultiLang)
                        {
                            string contentAttrValue = !string.IsNullOrEmpty(labelNode.InnerHtml) ? labelNode.InnerHtml : (labelNode.Attributes["text"] != null ? labelNode.Attributes["text"].Value : string.Empty);
                            // The key is "<id>_Text", including for the generated
                            // SectionHeaderTitle_<n> ids.
                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, labelNode, "Text", labelNode.Id + "_Text", contentAttrValue, "text", labelNode);
                            RemoveHmtlNodeResourceAttributes(labelNode.Attributes, "text", true);
                        }

                        labelCount++;
                    }
                }

                //
                // <span>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//span[@id]");
                // Spans already renamed by earlier passes no longer match "//span".
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // Each span with an id becomes a Label and keeps its inner HTML as
                        // content.
                        node.Name = "asp:Label";
                        node.SetAttributeValue("runat", "server");

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // Databind
                        if (node.Attributes.Contains("connectionname") || node.Attributes.Contains("connectionstring"))
                        {
                            // A span with a connection becomes a data-bound label with its own
                            // SqlDataSource. Its design-time content is discarded.
                            SetSqlDataSource(htmlDoc, node);
                            node.Name = "wfg:WorkflowDataBoundLabel";
                            node.InnerHtml = string.Empty;
                        }
                    }
                }



                //
                // <input>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//input");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // An input with no type attribute keeps type empty, falls to the default
                        // branch and becomes a TextBox.
                        string type = "";
                        if (node.Attributes.Contains("Type"))
                        {
                            type = node.Attributes["Type"].Value;
                        }

                        // ToolTip
                        if (node.Attributes.Contains("Title"))
                        {
                            // Title and title name the same attribute, because lookups ignore
                            // case. In multi-language mode, the tooltip and its title-*
                            // translations become a resource expression under "<id>_Tooltip".
                            if (isMultiLang)
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Id + "_Tooltip", node.Attributes["Title"].Value, "title", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                            }
                            else if (node.Attributes.Contains("title"))
                            {
                                node.SetAttributeValue("ToolTip", node.Attributes["title"].Value);
                                node.Attributes["title"].Remove();
                            }
                        }

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // The type value is matched as written, so only lower-case type names
                        // reach the named cases. Any other value becomes a TextBox.
                        switch (type)
                        {
                            // Button control
                            case "button":
                                node.Name = "asp:Button";
                                // This is the same attribute that was read as Type above.
                                node.Attributes["type"].Remove();
                                if (node.Attributes.Contains("Value"))
                                {
                                    if (isMultiLang)
                                    {
                                        // The button caption comes from value. Its translations
                                        // are the value-* attributes, under key "<id>_Text".
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Id + "_Text", node.Attributes["Value"].Value, "Value", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "value", false);
                                    }
                                    else
                                    {
                                        if (node.Attributes.Contains("Value"))
                                        {
                                            node.SetAttributeValue("Text", node.Attributes["Value"].Value);
                                            node.Attributes["Value"].Remove();
                                        }
                                    }
                                }
                                break;

                            // Hidden control
                            case "hidden":
                                // The hidden field keeps its value attribute and stays a server
                                // control that can be read in code.
                                node.Name = "asp:TextBox";
                                node.Attributes["type"].Remove();
                                // A hidden input becomes a server TextBox that is not rendered.
                                node.SetAttributeValue("visible", "false");
                                break;

                            // RadioButton/CheckBox controls
                            case "radio":
                            case "checkbox":
                                // A radio or checkbox becomes a list item when its table is
                                // flagged aslist, when other elements share its name, or when a
                                // list with the group's name as id already exists. That list would
                                // have been created for an earlier member of the same group.
                                HtmlNodeCollection radios = htmlDoc.DocumentNode.SelectNodes("//*[@name='" + node.Attributes["name"].Value + "']");
                                // A list already built for this group is recognised as an element
                                // whose tag starts with asp and whose id equals the group name.
                                HtmlNode control = htmlDoc.DocumentNode.SelectSingleNode("//*[starts-with(name(),'asp') and @id='" + node.Attributes["name"].Value + "']");

                                HtmlNode table = GetTable(node);
                                bool asList = false;
                                if (table.Attributes.Contains("aslist"))
                                {
                                    // Convert.ToBoolean accepts only True or False, in any case.
                                    // Any other value throws, and the outer catch then turns the
                                    // page into the error page. The attribute is removed once
                                    // read, so later members of the group rely on the group size
                                    // or the existing list.
                                    asList = Convert.ToBoolean(table.Attributes["aslist"].Value);
                                    table.Attributes["aslist"].Remove();
                                }

                                if (asList || (radios.Count > 1 || control != null))
                                {
                                    HtmlNode listItem = htmlDoc.CreateElement("asp:ListItem");
                                    if (node.Attributes.Contains("Value"))
                                    {
                                        // Contains("Value") and ["value"] refer to the same
                                        // attribute, so the item value is the button's value.
                                        listItem.SetAttributeValue("Value", node.Attributes["value"].Value);
                                    }
                                    if (node.Attributes.Contains("Checked"))
                                    {
                                        // A checked button becomes the selected item.
                                        listItem.SetAttributeValue("Selected", "True");
                                    }

                                    // This lookup relies on the label pass having already turned
                                    // "for" into AssociatedControlID. The parser stores attribute
                                    // names in lower case, hence @associatedcontrolid. The label's
                                    // caption becomes the item text and the label itself is
                                    // dropped.
                                    HtmlNode label = htmlDoc.DocumentNode.SelectSingleNode("//*[@associatedcontrolid='" + node.Id + "']");
                                    if (label != null)
                                    {
                                        // The label's text attribute holds the caption set by the
                                        // label pass, or a resource expression in multi-language
                                        // mode.
                                        listItem.SetAttributeValue("Text", label.Attributes["text"].Value);
                                        label.Remove();
                                    }

                                    // The first member of a group builds the list. It takes the
                                    // table's attributes except id, class and title, then the
                                    // button's own attributes, and its id is set to the group
                                    // name. Later members only add their ListItem to it.
                                    if (control == null)
                                    {
                                        // The switch only reaches here for radio or checkbox, so a
                                        // checkbox group builds a CheckBoxList.
                                        control = htmlDoc.CreateElement(node.Attributes["Type"].Value == "radio" ? "asp:RadioButtonList" : "asp:CheckBoxList");
                                        // remove all table attributes
                                        foreach (HtmlAttribute attr in table.Attributes)
                                        {
                                            if (!attr.Name.Equals("id") && !attr.Name.Equals("class") &&
                                                !attr.Name.Equals("title"))
                                            {
                                                control.SetAttributeValue(attr.Name, attr.Value);
                                            }

                                            if (attr.Name.Equals("title"))
                                            {
                                                if (isMultiLang)
                                                {
                                                    // The list tooltip's key is "<tableId>_Tooltip",
                                                    // with translations read from the table's title-*
                                                    // attributes.
                                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, control, "Tooltip", table.Id + "_Tooltip", attr.Value, "title", table);
                                                }
                                                else
                                                {
                                                    control.SetAttributeValue("ToolTip", attr.Value);
                                                }
                                            }
                                        }

                                        // With isBorder false and isColor true, only a color
                                        // declaration moves to ForeColor. Every other declaration
                                        // stays in the inline style.
                                        SetInputRequiredStylePropertyForBackup(control, false, true);
                                        // Drops title and any title-* copies taken from the table,
                                        // since the tooltip was already handled.
                                        RemoveHmtlNodeResourceAttributes(control.Attributes, "title", false);

                                        // fill the control
                                        foreach (HtmlAttribute attr in node.Attributes)
                                        {
                                            // The button's attributes overwrite table attributes
                                            // of the same name. value, type, name and checked are
                                            // stripped again below because they belong to single
                                            // items.
                                            control.SetAttributeValue(attr.Name, attr.Value);
                                        }

                                        // The id is the group name, which is how the lookup above
                                        // finds this list for the next group member.
                                        control.SetAttributeValue("Id", node.Attributes["name"].Value);
                                        control.SetAttributeValue("runat", "server");
                                        if (table.Attributes.Contains("class"))
                                        {
                                            control.SetAttributeValue("CssClass", table.Attributes["class"].Value);
                                        }
                                        // RepeatDirection is Vertical when the table has more than
                                        // one row, otherwise Horizontal. For example, a 3x1 table
                                        // of radios renders vertically.
                                        control.SetAttributeValue("RepeatDirection", (table.SelectNodes(".//tr").Count > 1 ? "Vertical" : "Horizontal"));
                                        if (control.Attributes.Contains("Value"))
                                        {
                                            control.Attributes["Value"].Remove();
                                        }
                                        if (control.Attributes.Contains("Type"))
                                        {
                                            control.Attributes["Type"].Remove();
                                        }
                                        if (control.Attributes.Contains("Name"))
                                        {
                                            control.Attributes["Name"].Remove();
                                        }
                                        if (control.Attributes.Contains("Checked"))
                                        {
                                            control.Attributes["Checked"].Remove();
                                        }

                                        // The list becomes the last child of the table's parent,
                                        // placed after the table.
                                        table.ParentNode.AppendChild(control);
                                    }
                                    // Each group member adds exactly one ListItem, in document
                                    // order.
                                    control.AppendChild(listItem);

                                    // A group with a single member (aslist forced) drops its
                                    // source table. For larger groups only the button's cell is
                                    // removed, without its contents, so the table empties row by
                                    // row.
                                    if (radios.Count == 1)
                                    {
                                        table.Remove();
                                    }

                                    if (node.ParentNode.Name == "td")
                                    {
                                        node.ParentNode.ParentNode.RemoveChild(node.ParentNode, false);
                                    }
                                }
                                else
                                {
                                    // A lone radio or checkbox takes over the table's behavioural
                                    // attributes (all but id, class, title* and style*). Those
                                    // attributes are then removed from the table.
                                    ArrayList removedAttrs = new ArrayList();

                                    foreach (HtmlAttribute attr in table.Attributes)
                                    {
                                        if (!attr.Name.Equals("id") && !attr.Name.Equals("class") &&
                                            !attr.Name.StartsWith("title") && !attr.Name.StartsWith("style"))
                                        {
                                            node.SetAttributeValue(attr.Name, attr.Value);
                                            removedAttrs.Add(attr);
                                        }
                                    }
                                    if (node.Attributes["Type"].Value == "radio" || node.Attributes["Type"].Value == "checkbox")
                                    {
                                        if (table.Attributes.Contains("title"))
                                        {
                                            if (isMultiLang)
                                            {
                                                // The key is "<tableId>_Tooltip". The resource
                                                // expression goes on the button, and the table's
                                                // title attributes are removed.
                                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", table.Attributes["id"].Value + "_Tooltip", table.Attributes["title"].Value, "title", table);
                                                RemoveHmtlNodeResourceAttributes(table.Attributes, "title", false);
                                            }
                                            else
                                            {
                                                node.SetAttributeValue("ToolTip", table.Attributes["title"].Value);
                                                table.Attributes["title"].Remove();
                                            }
                                        }
                                    }
                                    // remove all dupplicated attributes in the span element
                                    foreach (HtmlAttribute attr in removedAttrs)
                                    {
                                        // Removal is deferred to this loop because the table's
                                        // attribute collection was being enumerated above.
                                        table.Attributes[attr.Name].Remove();
                                    }
                                    if (table.Attributes.Contains("Id"))
                                    {
                                        table.Attributes["Id"].Remove();
                                    }

                                    node.Name = node.Attributes["Type"].Value == "radio" ? "asp:RadioButton" : "asp:CheckBox";
                                    node.Attributes["Type"].Remove();
                                    if (node.Attributes.Contains("Value"))
                                    {
                                        // A lone button's value becomes its Text caption. A
                                        // matching label found below replaces it.
                                        node.SetAttributeValue("Text", node.Attributes["Value"].Value);
                                        node.Attributes["Value"].Remove();
                                    }
                                    if (node.Attributes.Contains("Checked"))
                                    {
                                        // Checked is written as True whatever value it had in the
                                        // source.
                                        node.SetAttributeValue("Checked", "True");
                                    }

                                    // Label
                                    {
                                        HtmlNode label = htmlDoc.DocumentNode.SelectSingleNode("//*[@associatedcontrolid='" + node.Id + "']");
                                        if (label != null)
                                        {
                                            node.SetAttributeValue("Text", label.Attributes["text"].Value);
                                            label.Remove();
                                        }

                                        // The control takes the group name as its id, and the
                                        // table's id is removed above, so only the control carries
                                        // the field name.
                                        node.SetAttributeValue("Id", node.Attributes["name"].Value);

                                        // As for lists, only the text colour moves to ForeColor.
                                        SetInputRequiredStylePropertyForBackup(node, false, true);
                                    }
                                }
                                break;

                            // FileUpload control
                            case "file":
                                // Multi-file upload
                                if (node.Attributes.Contains("workflowfileupload") && node.Attributes["workflowfileupload"].Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The style sub-elements are appended as raw text nodes, so
                                    // they are written verbatim inside the upload control's
                                    // markup.
                                    node.Name = "wfg:WorkflowFileUpload";
                                    if (node.Attributes["controlsstyle"] != null && node.Attributes["controlsstyle"].Value.Equals("LinkButton"))
                                    {
                                        // LinkButton gives every action the Link class. Any other
                                        // or missing controlsstyle uses FileUploadButton for add,
                                        // delete and modify.
                                        node.AppendChild(htmlDoc.CreateTextNode("<SeparatorStyle CssClass=\"Link\" />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<AddStyle CssClass=\"Link\" />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<DeleteStyle CssClass=\"Link\" />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<ModifyStyle CssClass=\"Link\" />"));
                                    }
                                    else
                                    {
                                        node.AppendChild(htmlDoc.CreateTextNode("<SeparatorStyle />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<AddStyle CssClass=\"FileUploadButton\" />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<DeleteStyle CssClass=\"FileUploadButton\" />"));
                                        node.AppendChild(htmlDoc.CreateTextNode("<ModifyStyle CssClass=\"FileUploadButton\" />"));
                                    }
                                    node.AppendChild(htmlDoc.CreateTextNode("<UploadStyle />"));
                                    node.AppendChild(htmlDoc.CreateTextNode("<DownloadStyle CssClass=\"Link\" />"));
                                    node.AppendChild(htmlDoc.CreateTextNode("<FileSizeStyle CssClass=\"Link\" />"));
                                   
                                    node.Attributes["workflowfileupload"].Remove();

                                    // Multi-lang
                                    if (isMultiLang)
                                    {

                                        //
                                        // Add button
                                        //
                                        if (node.Attributes.Contains("addtext"))
                                        {
                                            // Keys are "<id>_AddText" and so on. Suffix-only
                                            // removal keeps the base attribute, which now holds
                                            // the resource expression that the upload control
                                            // reads.
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "addtext", node.Id + "_AddText", node.Attributes["addtext"].Value, "addtext", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "addtext", true);
                                        }

                                        //
                                        // Remove button
                                        //
                                        if (node.Attributes.Contains("deletetext"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "deletetext", node.Id + "_DeleteText", node.Attributes["deletetext"].Value, "deletetext", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "deletetext", true);
                                        }
                                        //
                                        // Update button
                                        //
                                        if (node.Attributes.Contains("updatetext"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "updatetext", node.Id + "_UpdateText", node.Attributes["updatetext"].Value, "updatetext", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "updatetext", true);
                                        }

                                        //
                                        // Overwrite button
                                        //
                                        if (node.Attributes.Contains("overwritetext"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "overwritetext", node.Id + "_OverwriteText", node.Attributes["overwritetext"].Value, "overwritetext", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "overwritetext", true);
                                        }

                                        //
                                        // Cancel button
                                        //
                                        if (node.Attributes.Contains("canceltext"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "canceltext", node.Id + "_CancelText", node.Attributes["canceltext"].Value, "canceltext", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "canceltext", true);
                                        }

                                        //
                                        // File size restriction error message
                                        //
                                        if (node.Attributes.Contains("sizerestrictionerrormessage"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "sizerestrictionerrormessage", node.Id + "_SizeRestrictionErrorMessage", node.Attributes["sizerestrictionerrormessage"].Value, "sizerestrictionerrormessage", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "sizerestrictionerrormessage", true);
                                        }

                                        //
                                        // File extension error message
                                        //
                                        if (node.Attributes.Contains("extensionrestrictionerrormessage"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "extensionrestrictionerrormessage", node.Id + "_ExtensionRestrictionErrorMessage", node.Attributes["extensionrestrictionerrormessage"].Value, "extensionrestrictionerrormessage", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "extensionrestrictionerrormessage", true);
                                        }

                                        //
                                        // Empty file error message
                                        //
                                        if (node.Attributes.Contains("emptyfileerrormessage"))
                                        {
                                            SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "emptyfileerrormessage", node.Id + "_EmptyFileErrorMessage", node.Attributes["emptyfileerrormessage"].Value, "emptyfileerrormessage", node);
                                            RemoveHmtlNodeResourceAttributes(node.Attributes, "emptyfileerrormessage", true);
                                        }
                                    }

                                    // With AJAX, multi-file uploads are registered for full
                                    // postbacks, which a file upload needs to post its file.
                                    if (isAjaxEnabled)
                                    {
                                        calendarRefs.Add(node);
                                    }
                                }
                                else
                                {
                                    // Any other file input becomes a standard FileUpload.
                                    node.Name = "asp:FileUpload";
                                }
                                node.Attributes["type"].Remove();
                                // With isBorder only, border colours move to server properties.
                                // Every other declaration, text colour included, stays inline.
                                SetInputRequiredStylePropertyForBackup(node, true, false);
                                break;

                            // HtmlSubmit control
                            case "submit":
                                // The submit button's id is forced so the AJAX registration and
                                // the generated code can find it by a fixed name.
                                node.Id = submitButtonId;
                                node.Name = "asp:Button";
                                node.Attributes["type"].Remove();
                                // Id and ID write the same attribute, because attribute names
                                // compare without case.
                                node.SetAttributeValue("ID", submitButtonId);
                                if (node.Attributes.Contains("Value"))
                                {
                                    if (isMultiLang)
                                    {
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Id + "_Text", node.Attributes["Value"].Value, "Value", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "value", false);
                                    }
                                    else
                                    {
                                        node.SetAttributeValue("Text", node.Attributes["Value"].Value);
                                        node.Attributes["Value"].Remove();
                                    }
                                }
                                break;

                            // Password control
                            case "password":
                                node.Name = "asp:TextBox";
                                // A password input becomes a TextBox in password mode.
                                node.SetAttributeValue("TextMode", "Password");
                                node.Attributes["type"].Remove();
                                SetInputRequiredStylePropertyForBackup(node, true, false);
                                break;

                            default:
                                node.Name = "asp:TextBox";
                                if (node.Attributes.Contains("type"))
                                {
                                    node.Attributes["type"].Remove();
                                }

                                // Only the exact value DateTime adds a calendar, because the
                                // comparison is case-sensitive.
                                if (node.Attributes.Contains("fielddatatype"))
                                {
                                    if (node.Attributes["fielddatatype"].Value == "DateTime")
                                    {
                                        HtmlAttribute dateFormat = node.Attributes["fieldformat"];
                                        // A DateTime field gets a calendar popup unless its format
                                        // is time-only ({0:t} or {0:T}).
                                        if (dateFormat == null || (!dateFormat.Value.Equals("{0:t}") && !dateFormat.Value.Equals("{0:T}")))
                                        {
                                            // AutoPostBack
                                            node.SetAttributeValue("autopostback", "true");
                                            HtmlNode cpNode = htmlDoc.CreateElement("ew:calendarpopup");
                                            // The popup copies its hidden value into the textbox
                                            // of a form named form1. In grid rows,
                                            // GridView_RowDataBound rewrites this handler with the
                                            // row's unique ids.
                                            cpNode.SetAttributeValue("onclientchange", "document.forms['form1']['" + node.Id + "'].value = document.forms['form1']['" + node.Id + "_CAL_hidden'].value;");
                                            cpNode.SetAttributeValue("imageurl", "../../App_Themes/Images/calendar_xs.png");
                                            cpNode.SetAttributeValue("controldisplay", "Image");
                                            // The "<id>_CAL" id is what GridView_RowDataBound and
                                            // the generated SetReadOnlyField rely on.
                                            cpNode.SetAttributeValue("Id", node.Id + "_CAL");
                                            cpNode.SetAttributeValue("runat", "server");
                                            // The popup goes at the end of the textbox's parent,
                                            // after the textbox and anything that follows it.
                                            node.ParentNode.AppendChild(cpNode);
                                        }
                                    }
                                }

                                // Multi-lang
                                if (isMultiLang)
                                {
                                    //
                                    // RegularExpressionErrorMessage
                                    //
                                    if (node.Attributes.Contains("regularexpressionerrormessage"))
                                    {
                                        // This multi-language step runs before the validator
                                        // passes further down. The error message attribute is kept
                                        // (suffix-only removal) but now holds a resource
                                        // expression, and the validator pass copies that
                                        // expression into ErrorMessage. Moving the validator
                                        // passes above this block would put the default-language
                                        // text into the validators instead.
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "regularexpressionerrormessage", node.Id + "_RegularExpressionErrorMessage", node.Attributes["regularexpressionerrormessage"].Value, "regularexpressionerrormessage", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "regularexpressionerrormessage", true);
                                    }

                                    //
                                    // RangeErrorMessage
                                    //
                                    if (node.Attributes.Contains("rangeerrormessage"))
                                    {
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "rangeerrormessage", node.Id + "_RangeErrorMessage", node.Attributes["rangeerrormessage"].Value, "rangeerrormessage", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "rangeerrormessage", true);
                                    }

                                    //
                                    // CustomErrorMessage
                                    //
                                    if (node.Attributes.Contains("customerrormessage"))
                                    {
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "customerrormessage", node.Id + "_CustomErrorMessage", node.Attributes["customerrormessage"].Value, "customerrormessage", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "customerrormessage", true);
                                    }

                                    //
                                    // CompareErrorMessage
                                    //
                                    if (node.Attributes.Contains("compareerrormessage"))
                                    {
                                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "compareerrormessage", node.Id + "_CompareErrorMessage", node.Attributes["compareerrormessage"].Value, "compareerrormessage", node);
                                        RemoveHmtlNodeResourceAttributes(node.Attributes, "compareerrormessage", true);
                                    }
                                }

                                // Only an input typed text moves its border styles. An input
                                // without a type keeps its inline style as is.
                                if (type.Equals("text"))
                                {
                                    SetInputRequiredStylePropertyForBackup(node, true, false);
                                }
                                break;
                        }

                        // An input without an id takes its name as id.
                        if (string.IsNullOrEmpty(node.Id))
                        {
                            if (node.Attributes.Contains("Name"))
                            {
                                node.SetAttributeValue("Id", node.Attributes["Name"].Value);
                            }
                        }

                        // Every input, including those moved into grid templates, becomes a server
                        // control.
                        node.SetAttributeValue("runat", "server");
                    }

                }

                //
                // <textarea>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//textarea");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        if (string.IsNullOrEmpty(node.Id))
                        {
                            if (node.Attributes.Contains("Name"))
                            {
                                // As with inputs, a textarea without an id takes its name as id.
                                node.SetAttributeValue("Id", node.Attributes["Name"].Value);
                            }
                        }

                        // Multi-lang
                        if (isMultiLang)
                        {
                            //
                            // ToolTip
                            //
                            if (node.Attributes.Contains("Title"))
                            {
                                // The tooltip key is "<id>_Tooltip". The error messages below keep
                                // their base attributes, now holding resource expressions, for the
                                // validator passes.
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "ToolTip", node.Id + "_Tooltip", node.Attributes["Title"].Value, "title", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                            }

                            //
                            // RegularExpressionErrorMessage
                            //
                            if (node.Attributes.Contains("regularexpressionerrormessage"))
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "regularexpressionerrormessage", node.Id + "_RegularExpressionErrorMessage", node.Attributes["regularexpressionerrormessage"].Value, "regularexpressionerrormessage", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "regularexpressionerrormessage", true);
                            }

                            //
                            // RangeErrorMessage
                            //
                            if (node.Attributes.Contains("rangeerrormessage"))
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "rangeerrormessage", node.Id + "_RangeErrorMessage", node.Attributes["rangeerrormessage"].Value, "rangeerrormessage", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "rangeerrormessage", true);
                            }

                            //
                            // CustomErrorMessage
                            //
                            if (node.Attributes.Contains("customerrormessage"))
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "customerrormessage", node.Id + "_CustomErrorMessage", node.Attributes["customerrormessage"].Value, "customerrormessage", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "customerrormessage", true);
                            }

                            //
                            // CompareErrorMessage
                            //
                            if (node.Attributes.Contains("compareerrormessage"))
                            {
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "compareerrormessage", node.Id + "_CompareErrorMessage", node.Attributes["compareerrormessage"].Value, "compareerrormessage", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "compareerrormessage", true);
                            }
                        }
                        else
                        { // ToolTip
                            if (node.Attributes.Contains("Title"))
                            {
                                node.SetAttributeValue("ToolTip", node.Attributes["Title"].Value);
                            }
                        }

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // A textarea becomes a multi-line TextBox.
                        node.Name = "asp:TextBox";
                        node.SetAttributeValue("runat", "server");
                        node.SetAttributeValue("TextMode", "MultiLine");
                        // Only border declarations move to server properties. The text colour
                        // stays inline.
                        SetInputRequiredStylePropertyForBackup(node, true, false);
                    }
                }

                //
                // <select>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//select");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        if (string.IsNullOrEmpty(node.Id))
                        {
                            if (node.Attributes.Contains("Name"))
                            {
                                // A select without an id takes its name as id. That id then names
                                // its data sources, resource keys and generated code.
                                node.SetAttributeValue("Id", node.Attributes["Name"].Value);
                            }
                        }

                        // ToolTip
                        if (node.Attributes.Contains("Title"))
                        {
                            if (isMultiLang)
                            {
                                // In multi-language mode the tooltip becomes a resource expression
                                // under "<id>_Tooltip".
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Id + "_Tooltip", node.Attributes["Title"].Value, "title", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "title", false);
                            }
                            else if (node.Attributes.Contains("Title"))
                            {
                                node.SetAttributeValue("ToolTip", node.Attributes["Title"].Value);
                            }
                        }

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // Multiple selection
                        if (node.Attributes.Contains("multiple"))
                        {
                            // A multiple select becomes a ListBox, and size maps to Rows. Any
                            // other select becomes a DropDownList.
                            node.SetAttributeValue("SelectionMode", "Multiple");
                            node.Attributes["multiple"].Remove();

                            // size: validate if exists
                            if (node.Attributes.Contains("size"))
                            {
                                node.SetAttributeValue("Rows", node.Attributes["size"].Value);
                                node.Attributes["size"].Remove();
                            }

                            node.Name = "asp:ListBox";
                        }
                        else
                        {
                            // A select without multiple becomes a DropDownList and keeps any size
                            // attribute as written.
                            node.Name = "asp:DropDownList";
                        }

                        node.SetAttributeValue("runat", "server");

                        // SharePoint list configuration
                        if (node.Attributes.Contains("SpsDataSource"))
                        {
                            // A data source containing ".asmx" loads the list through its web
                            // service; any other value loads it through the object model. Both run
                            // only on the first load. Their values are pasted into C# string
                            // literals as they are.
                            if (node.Attributes["SpsDataSource"].Value.Contains(".asmx"))
                            {
                                // Lists web service
                                codeBehind.PageLoad += Environment.NewLine + Environment.NewLine
                                                     + "        if (!IsPostBack){" + Environment.NewLine
                                                     + "            SharePointLists.Lists SPList = new SharePointLists.Lists();" + Environment.NewLine
                                                     + "            SPList.Url = \"" + node.Attributes["SpsDataSource"].Value + "\";" + Environment.NewLine;
                                // Explicit credentials are used only when both SpsUsername and
                                // SpsPassword are present. Otherwise the generated code uses the
                                // default credentials of the running code.
                                if (node.Attributes.Contains("SpsUsername") && node.Attributes.Contains("SpsPassword"))
                                {
                                    codeBehind.PageLoad += "            System.Net.NetworkCredential credential;" + Environment.NewLine
                                                         + "            credential = new System.Net.NetworkCredential(\"" + node.Attributes["SpsUsername"].Value + "\", \"" + node.Attributes["SpsPassword"].Value + "\");" + Environment.NewLine
                                                         + "            SPList.Credentials = credential;" + Environment.NewLine;
                                }
                                else
                                {
                                    codeBehind.PageLoad += "            SPList.Credentials = System.Net.CredentialCache.DefaultCredentials;" + Environment.NewLine;
                                }
                                // Field values come from row attributes named "ows_" plus the
                                // field name. For example, SpsDataTextField "Title" reads
                                // "ows_Title".
                                codeBehind.PageLoad += "            System.Xml.XmlNode nodeListItems = SPList.GetListItems(\"" + node.Attributes["SpsDataList"].Value + "\", null, null, null, null, null, null);" + Environment.NewLine
                                                     + "            foreach (System.Xml.XmlNode listItem in nodeListItems)" + Environment.NewLine
                                                     + "            {" + Environment.NewLine
                                                     + "                if (listItem.Name == \"rs:data\")" + Environment.NewLine
                                                     + "                {" + Environment.NewLine
                                                     + "                    for (int i = 0; i < listItem.ChildNodes.Count; i++)" + Environment.NewLine
                                                     + "                    {" + Environment.NewLine
                                                     + "                        if (listItem.ChildNodes[i].Name == \"z:row\")" + Environment.NewLine
                                                     + "                        {" + Environment.NewLine
                                                     + "                            " + node.Id + ".Items.Add(new ListItem(listItem.ChildNodes[i].Attributes[\"ows_" + node.Attributes["SpsDataTextField"].Value + "\"].Value, listItem.ChildNodes[i].Attributes[\"ows_" + node.Attributes["SpsDataValueField"].Value + "\"].Value));" + Environment.NewLine
                                                     + "                        }" + Environment.NewLine
                                                     + "                    }" + Environment.NewLine
                                                     + "                }" + Environment.NewLine
                                                     + "            }" + Environment.NewLine
                                                     + "        }" + Environment.NewLine;
                            }
                            else
                            {
                                // Object model
                                codeBehind.PageLoad += Environment.NewLine + Environment.NewLine
                                                     + "        if (!IsPostBack){            using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(\"" + node.Attributes["SpsDataSource"].Value + "\"))" + Environment.NewLine
                                                     + "            {" + Environment.NewLine
                                                     + "                using (Microsoft.SharePoint.SPWeb web = site.OpenWeb())" + Environment.NewLine
                                                     + "                {" + Environment.NewLine
                                                     + "                    web.AllowUnsafeUpdates = true;" + Environment.NewLine
                                                     + "                    Microsoft.SharePoint.SPList list = web.Lists[\"" + node.Attributes["SpsDataList"].Value + "\"];" + Environment.NewLine
                                                     + "                    " + node.Id + ".DataSource = list.Items.GetDataTable();" + Environment.NewLine
                                                     + "                    " + node.Id + ".DataValueField = \"" + node.Attributes["SpsDataValueField"].Value + "\";" + Environment.NewLine
                                                     + "                    " + node.Id + ".DataTextField = \"" + node.Attributes["SpsDataTextField"].Value + "\";" + Environment.NewLine
                                                     + "                    " + node.Id + ".DataBind();" + Environment.NewLine
                                                     + "                }" + Environment.NewLine
                                                     + "            }" + Environment.NewLine
                                                     + "        }" + Environment.NewLine;
                            }
                        }

                        // XML Configuration
                        if (node.Attributes.Contains("XmlDataSource"))
                        {
                            // The XML data source is placed after the list and linked as
                            // "<id>_XMLDATASOURCE".
                            HtmlNode xmlDataSourceNode = htmlDoc.CreateElement("asp:XmlDataSource");
                            xmlDataSourceNode.SetAttributeValue("Id", node.Id + "_XMLDATASOURCE");
                            xmlDataSourceNode.SetAttributeValue("runat", "server");
                            xmlDataSourceNode.SetAttributeValue("DataFile", node.Attributes["XmlDataSource"].Value);
                            node.Attributes["XmlDataSource"].Remove();

                            if (node.Attributes.Contains("xpath"))
                            {
                                // xpath and transformfile are optional and are moved onto the XML
                                // data source when present.
                                xmlDataSourceNode.SetAttributeValue("XPath", node.Attributes["xpath"].Value);
                                node.Attributes["xpath"].Remove();
                            }
                            if (node.Attributes.Contains("transformfile"))
                            {
                                xmlDataSourceNode.SetAttributeValue("TransformFile", node.Attributes["transformfile"].Value);
                                node.Attributes["transformfile"].Remove();
                            }

                            node.ParentNode.AppendChild(xmlDataSourceNode);
                            node.SetAttributeValue("DataSourceID", node.Id + "_XMLDATASOURCE");
                        }

                        // Global List Configuration
                        if (node.Attributes.Contains("GlobalListName"))
                        {
                            // A list inside a grid edit template gets no List_OnDataBound. That
                            // handler selects the item from the form's first data row by list ID,
                            // which has no meaning per grid row. Node names come back lower-cased,
                            // hence "edititemtemplate".
                            if (node.ParentNode != null && node.ParentNode.Name == "edititemtemplate")
                            {
                                SetGlobalListDataSource(htmlDoc, node, false);
                            }
                            else
                            {
                                SetGlobalListDataSource(htmlDoc, node);
                            }
                        }

                        // SQL Configuration
                        if (node.Attributes.Contains("connectionname") || node.Attributes.Contains("connectionstring"))
                        {
                            if (node.ParentNode != null && node.ParentNode.Name == "edititemtemplate")
                            {
                                SetSqlDataSource(htmlDoc, node, false);
                            }
                            else
                            {
                                SetSqlDataSource(htmlDoc, node);
                            }
                        }

                        // options
                        int optionCount = 0;
                        foreach (HtmlNode option in node.ChildNodes)
                        {
                            if (option.Name == "option")
                            {
                                optionCount++;
                                HtmlNode nextHtmlNode = option.NextSibling;
                                if (nextHtmlNode != null)
                                {
                                    // The option text is read from the following sibling because
                                    // the parser leaves option elements without children here, so
                                    // the caption follows them as a sibling node. Only the text up
                                    // to the first newline is kept. For example "One\n  " becomes
                                    // "One". If the newline is the first character, the whole text
                                    // is kept. The sibling is then emptied so the caption is not
                                    // written twice.
                                    option.InnerHtml = nextHtmlNode.InnerText.IndexOf("\n", StringComparison.Ordinal) > 0 ? nextHtmlNode.InnerText.Substring(0, nextHtmlNode.InnerText.IndexOf("\n", StringComparison.Ordinal)) : nextHtmlNode.InnerText;
                                    nextHtmlNode.InnerHtml = "";
                                }
                                // The option becomes a ListItem and keeps its value attribute as
                                // the item value.
                                option.Name = "asp:ListItem";

                                if (option.Attributes.Contains("selected"))
                                {
                                    // Selected is added and the original selected attribute stays
                                    // on the item as well.
                                    option.SetAttributeValue("Selected", "True");
                                }

                                // Multi-lang
                                if (isMultiLang)
                                {
                                    string contentAttrValue = !string.IsNullOrEmpty(option.InnerHtml) ? option.InnerHtml : (option.Attributes["text"] != null ? option.Attributes["text"].Value : string.Empty);
                                    // The resource key is "<selectId>_Option<n>_Text", where n is
                                    // 1-based among options. For example, the second option of
                                    // COUNTRY gives COUNTRY_Option2_Text.
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, option, "Text", node.Id + "_Option" + optionCount.ToString() + "_Text", contentAttrValue, "text", option);
                                    RemoveHmtlNodeResourceAttributes(option.Attributes, "text", true);
                                }
                            }
                        }

                        // For selects, only the text colour moves to ForeColor. Other declarations
                        // stay inline.
                        SetInputRequiredStylePropertyForBackup(node, false, true);
                    }
                }

                //
                // <a>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//a");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // Every link becomes a HyperLink server control, with or without an id.
                        node.Name = "asp:HyperLink";
                        node.SetAttributeValue("runat", "server");

                        // Link inner HTML becomes the Text attribute with &nbsp; and quotes
                        // normalised, and is then cleared.
                        if (!string.IsNullOrEmpty(node.InnerHtml))
                        {
                            if (node.InnerHtml.Contains("&nbsp;"))
                            {
                                node.InnerHtml = node.InnerHtml.Replace("&nbsp;", " ");
                            }
                            if (node.InnerHtml.Contains("\""))
                            {
                                node.InnerHtml = node.InnerHtml.Replace("\"", "&quot;");
                            }

                            node.SetAttributeValue("Text", node.InnerHtml);

                            if (isMultiLang)
                            {
                                //
                                // Text
                                //
                                SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Text", node.Id + "_Text", node.InnerHtml, "text", node);
                                RemoveHmtlNodeResourceAttributes(node.Attributes, "text", true);
                                //
                                // Tooltip
                                //
                                if (node.Attributes.Contains("title"))
                                {
                                    SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, node, "Tooltip", node.Id + "_Tooltip", node.Attributes["title"].Value, "title", node);
                                    // Suffix-only removal keeps the base title attribute, so in
                                    // multi-language mode the link keeps title next to the Tooltip
                                    // resource expression.
                                    RemoveHmtlNodeResourceAttributes(node.Attributes, "title", true);
                                }


                            }

                            node.InnerHtml = "";
                        }

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }

                        // Href
                        if (node.Attributes.Contains("href"))
                        {
                            // href becomes NavigateUrl.
                            node.SetAttributeValue("NavigateUrl", node.Attributes["href"].Value);
                            node.Attributes["href"].Remove();
                        }
                    }
                }

                //
                // <img>
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//img");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // Every img becomes an Image server control. src and alt become ImageUrl
                        // and AlternateText when present.
                        node.Name = "asp:Image";
                        node.SetAttributeValue("runat", "server");

                        // Class name
                        if (node.Attributes.Contains("class"))
                        {
                            node.SetAttributeValue("CssClass", node.Attributes["class"].Value);
                            node.Attributes["class"].Remove();
                        }
                        if (node.Attributes.Contains("src"))
                        {
                            node.SetAttributeValue("ImageUrl", node.Attributes["src"].Value);
                            node.Attributes["src"].Remove();
                        }
                        if (node.Attributes.Contains("alt"))
                        {
                            node.SetAttributeValue("AlternateText", node.Attributes["alt"].Value);
                            node.Attributes["alt"].Remove();
                        }
                    }
                }

                //
                // RegularExpressionValidator
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//*[@validationexpression]");
                // The validator passes run after every element has been renamed and given its
                // final id. ControlToValidate and the "rev"/"rv"/"compv"/"cv" ids are therefore
                // taken from the final server ids, and each validator is appended after the
                // converted control.
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // Each field with validationexpression gets its own validator. The helper
                        // strips the attributes it consumes.
                        AddRegularExpressionValidator(htmlDoc, node);
                    }
                }

                //
                // RangeValidator
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//*[@minimumvalue or @maximumvalue]");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // A field with only one bound still gets a range validator, with the other
                        // bound left unset.
                        AddRangeValidator(htmlDoc, node);
                    }
                }

                //
                // CompareValidator
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//*[@controltocompare or @valuetocompare]");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        // A field with either a control or a fixed value to compare gets one
                        // compare validator.
                        AddCompareValidator(htmlDoc, node);
                    }
                }

                //
                // CustomValidator
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//*[@onservervalidate]");
                if (nodes != null)
                {
                    foreach (HtmlNode node in nodes)
                    {
                        HtmlNode customValidatorCtrl = htmlDoc.CreateElement("asp:CustomValidator");
                        customValidatorCtrl.SetAttributeValue("Id", "cv" + node.Id);
                        customValidatorCtrl.SetAttributeValue("runat", "server");
                        customValidatorCtrl.SetAttributeValue("ControlToValidate", node.Id);


                        if (node.Attributes.Contains("onservervalidate"))
                        {
                            // OnServerValidate first gets the raw expression. It is overwritten
                            // below with the generated handler name, because attribute names
                            // compare without case.
                            customValidatorCtrl.SetAttributeValue("OnServerValidate", node.Attributes["onservervalidate"].Value);
                            // The decoded attribute text is pasted as a C# condition into a
                            // generated "<id>_ServerValidate" handler. On failure, the validator's
                            // message is shown once per request through a client alert, with
                            // apostrophes escaped for the JavaScript string.
                            codeBehind.Custom += Environment.NewLine + Environment.NewLine + "    protected void " + node.Id + "_ServerValidate(object sender, ServerValidateEventArgs e)" + Environment.NewLine + "    {" + Environment.NewLine + "        if(" + HttpUtility.HtmlDecode(node.Attributes["onservervalidate"].Value) + ")" + Environment.NewLine + "            e.IsValid = true;" + Environment.NewLine + "        else" + Environment.NewLine + "        {" + Environment.NewLine + "            e.IsValid = false;" + Environment.NewLine + "            if (!Page.IsClientScriptBlockRegistered(\"CustomValidation\"))" + Environment.NewLine + "            {" + Environment.NewLine + "                Page.RegisterClientScriptBlock(\"CustomValidation\", \"<script>alert('\" + ((System.Web.UI.WebControls.CustomValidator)sender).ErrorMessage.Replace(\"'\",\"\\\\'\") + \"');<\"+\"/script>\");" + Environment.NewLine + "            }" + Environment.NewLine + "        }" + Environment.NewLine + "    }" + Environment.NewLine;
                            node.Attributes["onservervalidate"].Remove();
                            customValidatorCtrl.SetAttributeValue("onservervalidate", node.Id + "_ServerValidate");
                        }
                        // validateemptytext is copied as written. When it is true, the condition
                        // also runs on empty fields.
                        if (node.Attributes.Contains("validateemptytext"))
                        {
                            customValidatorCtrl.SetAttributeValue("ValidateEmptyText", node.Attributes["validateemptytext"].Value);
                            node.Attributes["validateemptytext"].Remove();
                        }

                        if (node.Attributes.Contains("customerrormessage"))
                        {
                            customValidatorCtrl.SetAttributeValue("ErrorMessage", !string.IsNullOrEmpty(node.Attributes["customerrormessage"].Value) ? node.Attributes["customerrormessage"].Value.Replace("\"", "&quot;") : string.Empty);
                            node.Attributes["customerrormessage"].Remove();
                        }

                        customValidatorCtrl.SetAttributeValue("Display", "None");
                        customValidatorCtrl.SetAttributeValue("ValidationGroup", "WFGENPage");
                        customValidatorCtrl.SetAttributeValue("SetFocusOnError", "true");

                        // Like the other validators, the custom validator becomes the last child
                        // of the field's parent.
                        node.ParentNode.AppendChild(customValidatorCtrl);
                    }
                }



                //
                // Conditions
                //
                nodes = htmlDoc.DocumentNode.SelectNodes("//*[@requiredcondition or @readonlycondition or @hiddencondition]");
                if (nodes != null)
                {
                    // Node names come back lower-cased, so these entries are compared in lower
                    // case.
                    List<string> controlNamesRequiringLastPostbackOnHide = new List<string>() { "asp:checkbox", "asp:checkboxlist", "asp:radiobutton", "asp:listbox" };
                    foreach (HtmlNode node in nodes)
                    {
                        if (node.Attributes.Contains("hiddencondition"))
                        {
                            // Controls outside the listed types are first made visible in
                            // PreRender and only receive the real condition in PreRenderComplete.
                            // The listed types get their real hidden state already in PreRender.
                            string viewStateVarH = "SetHiddenField(" + node.Id + ", false);";
                            // The decoded condition is pasted as a C# expression, so it must
                            // compile in the generated page. For example, hiddencondition
                            // "AMOUNT.Text == &quot;&quot;" on NOTE gives SetHiddenField(NOTE,
                            // (AMOUNT.Text == ""));.
                            string viewStateVarH2 = "SetHiddenField(" + node.Id + ", (" + HttpUtility.HtmlDecode(node.Attributes["hiddencondition"].Value) + "));";

                            // Name is compared in lower case against the list, because the parser
                            // returns lower-case names.
                            if (node.Name != null && controlNamesRequiringLastPostbackOnHide.Contains(node.Name.ToLowerInvariant()))
                            {
                                codeBehind.PagePreRender += Environment.NewLine + "        " + viewStateVarH2 + Environment.NewLine;
                            }
                            else
                            {
                                codeBehind.PagePreRender += Environment.NewLine + "        " + viewStateVarH + Environment.NewLine;
                                codeBehind.PagePreRenderComplete += Environment.NewLine + "        " + viewStateVarH2 + Environment.NewLine;
                            }

                            // Set AutoPostBack
                            foreach (Match match in Regex.Matches(node.Attributes["hiddencondition"].Value, @"([\w]+)(\.)", RegexOptions.IgnoreCase))
                            {
                                // Each word followed by a dot in the condition is taken as a
                                // control id. For example, in "AMOUNT.Text == \"\"" AMOUNT gets
                                // AutoPostBack, so the condition is re-evaluated on change. Words
                                // that match no id, such as a namespace, are ignored, and an
                                // existing AutoPostBack is left as set.
                                HtmlNode ctrlId = htmlDoc.DocumentNode.SelectSingleNode("//*[@id='" + match.Groups[1].Value + "']");
                                if (ctrlId != null && !ctrlId.Attributes.Contains("AutoPostBack"))
                                {
                                    ctrlId.SetAttributeValue("AutoPostBack", "true");
                                }
                            }

                            // The condition attribute is removed once its code is generated, so it
                            // is not written onto the control.
                            node.Attributes["hiddencondition"].Remove();
                        }
                        if (node.Attributes.Contains("requiredcondition"))
                        {
                            // Required conditions run in PreRenderComplete, after the hidden and
                            // read-only states set in PreRender.
                            codeBehind.PagePreRenderComplete += "        SetRequiredField(" + node.Id + ", (" + HttpUtility.HtmlDecode(node.Attributes["requiredcondition"].Value) + "));" + Environment.NewLine;

                            // Set AutoPostBack
                            foreach (Match match in Regex.Matches(node.Attributes["requiredcondition"].Value, @"([\w]+)(\.)", RegexOptions.IgnoreCase))
                            {
                                HtmlNode ctrlId = htmlDoc.DocumentNode.SelectSingleNode("//*[@id='" + match.Groups[1].Value + "']");
                                if (ctrlId != null && !ctrlId.Attributes.Contains("AutoPostBack"))
                                {
                                    ctrlId.SetAttributeValue("AutoPostBack", "true");
                                }
                            }

                            node.Attributes["requiredcondition"].Remove();
                        }
                        if (node.Attributes.Contains("readonlycondition"))
                        {
                            // Read-only conditions run in PreRender. SetRequiredField checks
                            // Visible and Enabled and runs later, in PreRenderComplete.
                            codeBehind.PagePreRender += "        SetReadOnlyField(" + node.Id + ", (" + HttpUtility.HtmlDecode(node.Attributes["readonlycondition"].Value) + "));" + Environment.NewLine;

                            // Set AutoPostBack
                            foreach (Match match in Regex.Matches(node.Attributes["readonlycondition"].Value, @"([\w]+)(\.)", RegexOptions.IgnoreCase))
                            {
                                HtmlNode ctrlId = htmlDoc.DocumentNode.SelectSingleNode("//*[@id='" + match.Groups[1].Value + "']");
                                if (ctrlId != null && !ctrlId.Attributes.Contains("AutoPostBack"))
                                {
                                    ctrlId.SetAttributeValue("AutoPostBack", "true");
                                }
                            }

                            node.Attributes["readonlycondition"].Remove();
                        }
                    }
                }

                //
                // <div class="HeaderImage">
                //
                HtmlNode htmlNode1 = htmlDoc.DocumentNode.SelectSingleNode("//div[@class='HeaderImage']");
                if (htmlNode1 != null)
                {
                    htmlNode1.SetAttributeValue("runat", "server");
                    // Only a HeaderImage div without an id still matches here. One with an id
                    // became a Panel in the div pass and lost its class attribute.
                    htmlNode1.SetAttributeValue("id", "HeaderImage");
                }

                // <span class="HeaderTitleLabel">
                htmlNode1 = htmlDoc.DocumentNode.SelectSingleNode("//span[@class='HeaderTitleLabel']");
                // Only a header title span that had no id still matches here. One with an id was
                // renamed by the span pass and lost its class attribute there.
                if (htmlNode1 != null)
                {
                    htmlNode1.Name = "asp:Label";
                    htmlNode1.SetAttributeValue("runat", "server");
                    // With this fixed id, the multi-language key below is HeaderTitleLabel_Text.
                    // The caption pass skipped this span because it had no id.
                    htmlNode1.SetAttributeValue("id", "HeaderTitleLabel");
                    // Class name
                    styleAttr = htmlNode1.Attributes["class"];
                    if (styleAttr != null)
                    {
                        htmlNode1.SetAttributeValue("CssClass", styleAttr.Value);
                        htmlNode1.Attributes.Remove(styleAttr);
                    }

                    if (isMultiLang)
                    {
                        string contentAttrValue = !string.IsNullOrEmpty(htmlNode1.InnerHtml) ? htmlNode1.InnerHtml : (htmlNode1.Attributes["text"] != null ? htmlNode1.Attributes["text"].Value : string.Empty);
                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, htmlNode1, "Text", htmlNode1.Id + "_Text", contentAttrValue, "text", htmlNode1);
                        RemoveHmtlNodeResourceAttributes(htmlNode1.Attributes, "text", true);
                    }
                }

                // <div>
                htmlNode1 = htmlDoc.DocumentNode.SelectSingleNode("//div[@class='FooterImage']");
                if (htmlNode1 != null)
                {
                    htmlNode1.SetAttributeValue("runat", "server");
                    // As with the header image, only a FooterImage div without an id still
                    // matches.
                    htmlNode1.SetAttributeValue("id", "FooterImage");
                }

                // <span class="FooterTitleLabel">
                htmlNode1 = htmlDoc.DocumentNode.SelectSingleNode("//span[@class='FooterTitleLabel']");
                if (htmlNode1 != null)
                {
                    htmlNode1.Name = "asp:Label";
                    htmlNode1.SetAttributeValue("runat", "server");
                    // The fixed id gives the resource key FooterTitleLabel_Text.
                    htmlNode1.SetAttributeValue("id", "FooterTitleLabel");
                    // Class name
                    styleAttr = htmlNode1.Attributes["class"];
                    if (styleAttr != null)
                    {
                        htmlNode1.SetAttributeValue("CssClass", styleAttr.Value);
                        htmlNode1.Attributes.Remove(styleAttr);
                    }
                    if (isMultiLang)
                    {
                        string contentAttrValue = !string.IsNullOrEmpty(htmlNode1.InnerHtml) ? htmlNode1.InnerHtml : (htmlNode1.Attributes["text"] != null ? htmlNode1.Attributes["text"].Value : string.Empty);
                        SetHmtlNodeMultiLangAttributeValue(isMultiLang, ref resources, htmlNode1, "Text", htmlNode1.Id + "_Text", contentAttrValue, "text", htmlNode1);
                        RemoveHmtlNodeResourceAttributes(htmlNode1.Attributes, "text", true);
                    }
                }

                //
                // Resgister asynchronous controls
                //
                if (isAjaxEnabled)
                {
                    foreach (HtmlNode node in calendarRefs)
                    {
                        // Each collected control is registered for a full postback inside the
                        // UpdatePanel. These are grids with date columns and multi-file uploads; a
                        // file upload does not post its file in an asynchronous postback. The node
                        // must have an ID attribute by now.
                        codeBehind.PageLoad += Environment.NewLine + "        ScriptManager.GetCurrent(this).RegisterPostBackControl(" + node.Attributes["ID"].Value + ");";
                    }
                    // The submit button always has the id "submitButton" (forced in the input
                    // pass), so it can be registered by name here.
                    codeBehind.PageLoad += Environment.NewLine + "        ScriptManager.GetCurrent(this).RegisterPostBackControl(" + submitButtonId + ");" + Environment.NewLine;

                    //
                    // Save As Draft button
                    //
                    codeBehind.PageLoad += "        Control theSaveAsDraftButton = FindControl(\"saveAsDraftButton\");" + Environment.NewLine;
                    // The save-as-draft button is registered only if the page contains one with
                    // that id.
                    codeBehind.PageLoad += "        if(theSaveAsDraftButton != null) { ScriptManager.GetCurrent(this).RegisterPostBackControl(theSaveAsDraftButton); }";
                }
            }
            catch (Exception err)
            {
                // Any failure replaces the page with the error message, source and stack trace,
                // and that page is still returned and saved.
                htmlDoc.DocumentNode.InnerHtml = "<span>Error:</span><div>" + err.Message + "</div><span>Source:</span><div>" + err.Source + "</div><span>StackTrace:</span><div>" + err.StackTrace + "</div>";
            }

            // On failure, the returned document is the error page, while codeBehind and resources
            // keep whatever the passes added before the exception.
            return htmlDoc;
        }

        /// <summary>
        /// Adds lists global list datasource
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="htmlNode"></param>
        /// <param name="includeListOnDataBoundEvent"></param>
        private void SetGlobalListDataSource(HtmlDocument doc, HtmlNode htmlNode, bool includeListOnDataBoundEvent = true)
        {
            // The attribute check is case-insensitive, so a GlobalListName attribute passes it.
            // The source list must carry datavaluefield and datatextfield.
            if (!htmlNode.Attributes.Contains("globallistname"))
            {
                return;
            }

            // control the number of filter expressions
            bool hasFilterTwoParams = false;
            // specify if the filter doesn't require any value
            bool hasNoFilterValue = false;

            // Parameters are added in a fixed order: listname, columns, language and
            // convertAllColumnsToString, then the optional sort, filter column, comparison and
            // filter values.
            HtmlNode listDataSourceNode = doc.CreateElement("wfg:GlobalListDataSource");
            listDataSourceNode.SetAttributeValue("ID", htmlNode.Id + "_GLOBALLISTDATASOURCE");
            listDataSourceNode.SetAttributeValue("runat", "server");
            htmlNode.ParentNode.AppendChild(listDataSourceNode);

            // The data source is appended as a sibling after the list and linked through
            // DataSourceID "<id>_GLOBALLISTDATASOURCE".
            htmlNode.SetAttributeValue("DataSourceID", htmlNode.Id + "_GLOBALLISTDATASOURCE");
            if (includeListOnDataBoundEvent)
            {
                htmlNode.SetAttributeValue("OnDataBound", "List_OnDataBound");
            }

            if (htmlNode.Attributes.Contains("filteremptyvalue"))
            {
                // DisplayAllItems and RemoveAllItems still run the select when a parameter is
                // null. Only DisplayAllItems then returns every row.
                if (htmlNode.Attributes["filteremptyvalue"].Value == "DisplayAllItems" || htmlNode.Attributes["filteremptyvalue"].Value == "RemoveAllItems")
                {
                    listDataSourceNode.SetAttributeValue("CancelSelectOnNullParameter", "False");
                }
                if (htmlNode.Attributes["filteremptyvalue"].Value == "DisplayAllItems")
                {
                    listDataSourceNode.SetAttributeValue("ReturnAllRowsOnNullValue", "True");
                }
            }

            HtmlNode _tmpNode = doc.CreateElement("SelectParameters");
            listDataSourceNode.AppendChild(_tmpNode);

            HtmlNode parameterNode = doc.CreateElement("asp:Parameter");
            parameterNode.SetAttributeValue("Type", "String");
            parameterNode.SetAttributeValue("Name", "listname");
            // The global list name becomes the listname parameter and is removed from the list
            // element.
            parameterNode.SetAttributeValue("DefaultValue", htmlNode.Attributes["globallistname"].Value);
            _tmpNode.AppendChild(parameterNode);
            htmlNode.Attributes["globallistname"].Remove();

            // tablename + columns
            parameterNode = doc.CreateElement("asp:Parameter");
            parameterNode.SetAttributeValue("Type", "String");
            parameterNode.SetAttributeValue("Name", "columns");
            // Columns are passed as a quoted list, value column first. For example, ID and NAME
            // give "'ID', 'NAME'".
            parameterNode.SetAttributeValue("DefaultValue", "'" + htmlNode.Attributes["datavaluefield"].Value + "', '" + htmlNode.Attributes["datatextfield"].Value + "'");
            _tmpNode.AppendChild(parameterNode);

            // Set [USER_LANG] as language parameter
            parameterNode = doc.CreateElement("asp:Parameter");
            parameterNode.SetAttributeValue("Type", "String");
            parameterNode.SetAttributeValue("Name", "language");
            // "[USER_LANG]" is passed as a literal placeholder for the language.
            parameterNode.SetAttributeValue("DefaultValue", "[USER_LANG]");
            _tmpNode.AppendChild(parameterNode);

            parameterNode = doc.CreateElement("asp:Parameter");
            parameterNode.SetAttributeValue("Type", "Boolean");
            parameterNode.SetAttributeValue("Name", "convertAllColumnsToString");
            // convertAllColumnsToString is always True.
            parameterNode.SetAttributeValue("DefaultValue", "True");
            _tmpNode.AppendChild(parameterNode);

            // Sort field
            if (htmlNode.Attributes.Contains("sortfield"))
            {
                // An empty sortfield adds no parameter, but the attribute is still removed. The
                // sort, filter and comparison attributes below follow the same rule.
                if (!string.IsNullOrEmpty(htmlNode.Attributes["sortfield"].Value))
                {
                    parameterNode = doc.CreateElement("asp:Parameter");
                    parameterNode.SetAttributeValue("Type", "String");
                    parameterNode.SetAttributeValue("Name", "sortBy");
                    parameterNode.SetAttributeValue("DefaultValue", htmlNode.Attributes["sortfield"].Value);
                    _tmpNode.AppendChild(parameterNode);

                }

                htmlNode.Attributes["sortfield"].Remove();
            }

            // SortAscending
            if (htmlNode.Attributes.Contains("sortascending"))
            {
                if (!string.IsNullOrEmpty(htmlNode.Attributes["sortascending"].Value))
                {
                    parameterNode = doc.CreateElement("asp:Parameter");
                    parameterNode.SetAttributeValue("Type", "Boolean");
                    parameterNode.SetAttributeValue("Name", "sortAscending");
                    // sortascending is copied as written into a Boolean parameter, so it must read
                    // True or False.
                    parameterNode.SetAttributeValue("DefaultValue", htmlNode.Attributes["sortascending"].Value);
                    _tmpNode.AppendChild(parameterNode);
                }

                htmlNode.Attributes["sortascending"].Remove();
            }

            // Filter
            if (htmlNode.Attributes.Contains("filterfield"))
            {
                if (!string.IsNullOrEmpty(htmlNode.Attributes["filterfield"].Value))
                {
                    parameterNode = doc.CreateElement("asp:Parameter");
                    parameterNode.SetAttributeValue("Type", "String");
                    parameterNode.SetAttributeValue("Name", "filterColumnName");
                    parameterNode.SetAttributeValue("DefaultValue", htmlNode.Attributes["filterfield"].Value);
                    _tmpNode.AppendChild(parameterNode);
                }

                htmlNode.Attributes["filterfield"].Remove();
            }

            // Comparison operator
            if (htmlNode.Attributes.Contains("filtercomparisonoperator"))
            {
                if (!string.IsNullOrEmpty(htmlNode.Attributes["filtercomparisonoperator"].Value))
                {
                    hasNoFilterValue = htmlNode.Attributes["filtercomparisonoperator"].Value.Equals("IsNull", StringComparison.InvariantCultureIgnoreCase) ||
                                            htmlNode.Attributes["filtercomparisonoperator"].Value.Equals("IsNotNull", StringComparison.InvariantCultureIgnoreCase);
                    // The Between operator switches the filter to two numbered values.
                    hasFilterTwoParams = htmlNode.Attributes["filtercomparisonoperator"].Value.Equals("Between", StringComparison.InvariantCultureIgnoreCase);
                    parameterNode = doc.CreateElement("asp:Parameter");
                    parameterNode.SetAttributeValue("Type", "String");
                    parameterNode.SetAttributeValue("Name", "filterComparison");
                    // The operator name is passed as written, for example Between or IsNull.
                    parameterNode.SetAttributeValue("DefaultValue", htmlNode.Attributes["filtercomparisonoperator"].Value);
                    _tmpNode.AppendChild(parameterNode);
                }

                htmlNode.Attributes["filtercomparisonoperator"].Remove();
            }

            // IsNull and IsNotNull need no value, so a single empty filterValue is sent instead
            // and the filter field attributes are left unread. Between sends filterValue1 and
            // filterValue2; any other operator sends one filterValue.
            if (!hasNoFilterValue)
            {
                // Filter Value 1
                if (htmlNode.Attributes.Contains("filtervaluefield1"))
                {
                    if (!string.IsNullOrEmpty(htmlNode.Attributes["filtervaluefield1"].Value))
                    {
                        parameterNode = doc.CreateElement("asp:ControlParameter");
                        parameterNode.SetAttributeValue("Type", "String");
                        // For example, Between gives "filterValue1"; any other operator gives
                        // "filterValue".
                        parameterNode.SetAttributeValue("Name", "filterValue" + (hasFilterTwoParams ? "1" : string.Empty));
                        parameterNode.SetAttributeValue("ControlID", htmlNode.Attributes["filtervaluefield1"].Value);
                        // The filter control's tag name decides which property is read. By this
                        // point inputs and textareas are already asp:textbox etc. A select later
                        // in the document is still "select" and falls to SelectedValue.
                        HtmlNode _filterField1Node = doc.DocumentNode.SelectSingleNode("//*[@id='" + htmlNode.Attributes["filtervaluefield1"].Value + "']");
                        // A filter control that is not found still yields a ControlParameter, but
                        // it has no PropertyName, no AutoPostBack and no rebind reference.
                        if (_filterField1Node != null)
                        {
                            // AutoPostBack makes a change in the filter control post back, so the
                            // list selects again with the new value.
                            _filterField1Node.SetAttributeValue("autopostback", "True");
                            switch (_filterField1Node.Name)
                            {
                                case "asp:checkbox":
                                    parameterNode.SetAttributeValue("PropertyName", "Checked");
                                    break;
                                case "asp:label":
                                case "asp:textbox":
                                    parameterNode.SetAttributeValue("PropertyName", "Text");
                                    break;
                                default:
                                    // For example, a converted textbox is read through Text, a
                                    // checkbox through Checked, and a DropDownList through
                                    // SelectedValue.
                                    parameterNode.SetAttributeValue("PropertyName", "SelectedValue");
                                    break;
                            }
                            // Records child-list to parent-control so that List_OnDataBound can
                            // rebind this list when its parent list binds. Only the first parent
                            // per list is kept, and only when the parent exists in the page.
                            if (!listsDatabindChildParentReferences.ContainsKey(htmlNode.Id))
                            {
                                listsDatabindChildParentReferences.Add(htmlNode.Id, htmlNode.Attributes["filtervaluefield1"].Value);
                            }
                        }
                        if (htmlNode.Attributes.Contains("filterdefaultvalue1"))
                        {
                            // The default value is used when the control supplies no value. Quotes
                            // become &quot; for the attribute.
                            string filterValue1 = htmlNode.Attributes["filterdefaultvalue1"].Value;
                            if (!string.IsNullOrEmpty(filterValue1))
                            {
                                filterValue1 = filterValue1.Replace("\"", "&quot;");
                            }
                            parameterNode.SetAttributeValue("DefaultValue", filterValue1);
                            htmlNode.Attributes["filterdefaultvalue1"].Remove();
                        }

                        // ConvertEmptyStringToNull
                        if (htmlNode.Attributes.Contains("filteremptyvalue"))
                        {
                            // FilterOnEmptyValue keeps an empty string as a filter value instead
                            // of turning it into null.
                            if (htmlNode.Attributes["filteremptyvalue"].Value == "FilterOnEmptyValue")
                            {
                                parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                            }
                        }

                        _tmpNode.AppendChild(parameterNode);
                    }

                    // filtervaluefield1 is removed even when it is empty.
                    htmlNode.Attributes["filtervaluefield1"].Remove();
                }

                // Filter value 1: no control
                if (htmlNode.Attributes.Contains("filterdefaultvalue1"))
                {
                    // This step is reached only when no control parameter consumed
                    // filterdefaultvalue1 above. In that case the default becomes a plain
                    // parameter with the same name.
                    parameterNode = doc.CreateElement("asp:Parameter");
                    parameterNode.SetAttributeValue("Type", "String");
                    parameterNode.SetAttributeValue("Name", "filterValue" + (hasFilterTwoParams ? "1" : string.Empty));
                    string filterValue1 = htmlNode.Attributes["filterdefaultvalue1"].Value;
                    if (!string.IsNullOrEmpty(filterValue1))
                    {
                        filterValue1 = filterValue1.Replace("\"", "&quot;");
                    }
                    parameterNode.SetAttributeValue("DefaultValue", filterValue1);

                    // ConvertEmptyStringToNull
                    if (htmlNode.Attributes.Contains("filteremptyvalue"))
                    {
                        if (htmlNode.Attributes["filteremptyvalue"].Value == "FilterOnEmptyValue")
                        {
                            parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                        }
                    }

                    _tmpNode.AppendChild(parameterNode);
                    htmlNode.Attributes["filterdefaultvalue1"].Remove();
                }

                // Two parameters
                if (hasFilterTwoParams)
                {
                    // Filter Value 2
                    if (htmlNode.Attributes.Contains("filtervaluefield2"))
                    {
                        if (!string.IsNullOrEmpty(htmlNode.Attributes["filtervaluefield2"].Value))
                        {
                            parameterNode = doc.CreateElement("asp:ControlParameter");
                            parameterNode.SetAttributeValue("Type", "String");
                            parameterNode.SetAttributeValue("Name", "filterValue2");
                            parameterNode.SetAttributeValue("ControlID", htmlNode.Attributes["filtervaluefield2"].Value);
                            HtmlNode _filterField2Node = doc.DocumentNode.SelectSingleNode("//*[@id='" + htmlNode.Attributes["filtervaluefield2"].Value + "']");
                            if (_filterField2Node != null)
                            {
                                _filterField2Node.SetAttributeValue("autopostback", "True");
                                switch (_filterField2Node.Name)
                                {
                                    case "asp:checkbox":
                                        parameterNode.SetAttributeValue("PropertyName", "Checked");
                                        break;
                                    case "asp:label":
                                    case "asp:textbox":
                                        parameterNode.SetAttributeValue("PropertyName", "Text");
                                        break;
                                    default:
                                        parameterNode.SetAttributeValue("PropertyName", "SelectedValue");
                                        break;
                                }
                                if (!listsDatabindChildParentReferences.ContainsKey(htmlNode.Id))
                                {
                                    listsDatabindChildParentReferences.Add(htmlNode.Id, htmlNode.Attributes["filtervaluefield2"].Value);
                                }
                            }
                            if (htmlNode.Attributes.Contains("filterdefaultvalue2"))
                            {
                                string filterValue2 = htmlNode.Attributes["filterdefaultvalue2"].Value;
                                if (!string.IsNullOrEmpty(filterValue2))
                                {
                                    filterValue2 = filterValue2.Replace("\"", "&quot;");
                                }
                                parameterNode.SetAttributeValue("DefaultValue", filterValue2);
                                htmlNode.Attributes["filterdefaultvalue2"].Remove();
                            }

                            // ConvertEmptyStringToNull
                            if (htmlNode.Attributes.Contains("filteremptyvalue"))
                            {
                                if (htmlNode.Attributes["filteremptyvalue"].Value == "FilterOnEmptyValue")
                                {
                                    parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                                }
                            }

                            _tmpNode.AppendChild(parameterNode);
                        }

                        htmlNode.Attributes["filtervaluefield2"].Remove();
                    }

                    // Filter value 2: no control
                    if (htmlNode.Attributes.Contains("filterdefaultvalue2"))
                    {
                        parameterNode = doc.CreateElement("asp:Parameter");
                        parameterNode.SetAttributeValue("Type", "String");
                        parameterNode.SetAttributeValue("Name", "filterValue2");
                        string filterValue2 = htmlNode.Attributes["filterdefaultvalue2"].Value;
                        if (!string.IsNullOrEmpty(filterValue2))
                        {
                            filterValue2 = filterValue2.Replace("\"", "&quot;");
                        }
                        parameterNode.SetAttributeValue("DefaultValue", filterValue2);

                        // ConvertEmptyStringToNull
                        if (htmlNode.Attributes.Contains("filteremptyvalue"))
                        {
                            if (htmlNode.Attributes["filteremptyvalue"].Value == "FilterOnEmptyValue")
                            {
                                parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                            }
                        }

                        _tmpNode.AppendChild(parameterNode);
                        htmlNode.Attributes["filterdefaultvalue2"].Remove();
                    }
                }
            }
            else
            {
                parameterNode = doc.CreateElement("asp:Parameter");
                parameterNode.SetAttributeValue("Type", "String");
                parameterNode.SetAttributeValue("Name", "filterValue");
                parameterNode.SetAttributeValue("DefaultValue", string.Empty);
                parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                _tmpNode.AppendChild(parameterNode);
            }

            // Remove unknown attributes
            if (htmlNode.Attributes.Contains("filteremptyvalue"))
            {
                // filteremptyvalue is read by several steps above, so it is only removed at the
                // end.
                htmlNode.Attributes["filteremptyvalue"].Remove();
            }
        }
        
        /// <summary>
        /// Adds lists SQLDatasource
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="htmlNode"></param>
        /// <param name="includeListOnDataBoundEvent"></param>
        private void SetSqlDataSource(HtmlDocument doc, HtmlNode htmlNode, bool includeListOnDataBoundEvent = true)
        {
            // Either connectionname or connectionstring turns the control into a data-bound one.
            // Without them nothing is added.
            if (!htmlNode.Attributes.Contains("connectionname") && !htmlNode.Attributes.Contains("connectionstring"))
            {
                return;
            }

            HtmlNode sqlNode = doc.CreateElement("asp:SqlDataSource");
            // The data source id is "<id>_SQLDATASOURCE", the same value that DataSourceID on the
            // control receives below.
            sqlNode.SetAttributeValue("Id", htmlNode.Id + "_SQLDATASOURCE");
            sqlNode.SetAttributeValue("runat", "server");

            if (htmlNode.Attributes.Contains("connectionname"))
            {
                // A named connection reads both the connection string and the provider from
                // configuration. For example, "Main" gives "<%$ ConnectionStrings:Main %>" and
                // "<%$ ConnectionStrings:Main.ProviderName %>".
                sqlNode.SetAttributeValue("ConnectionString", "<%$ ConnectionStrings:" + htmlNode.Attributes["connectionname"].Value + " %>");
                sqlNode.SetAttributeValue("ProviderName", "<%$ ConnectionStrings:" + htmlNode.Attributes["connectionname"].Value + ".ProviderName %>");
                htmlNode.Attributes["connectionname"].Remove();
            }

            if (htmlNode.Attributes.Contains("connectionstring"))
            {
                // A literal connection string or provider name overrides the configured one
                // because it is applied afterwards.
                sqlNode.SetAttributeValue("ConnectionString", htmlNode.Attributes["connectionstring"].Value);
                htmlNode.Attributes["connectionstring"].Remove();
            }

            if (htmlNode.Attributes.Contains("providername"))
            {
                sqlNode.SetAttributeValue("ProviderName", htmlNode.Attributes["providername"].Value);
                htmlNode.Attributes["providername"].Remove();
            }

            if (htmlNode.Attributes.Contains("selectcommand"))
            {
                string selectCommand = htmlNode.Attributes["selectcommand"].Value;
                if (!string.IsNullOrEmpty(selectCommand))
                {
                    // The command is written into a double-quoted attribute, so its quotes become
                    // &quot;.
                    selectCommand = selectCommand.Replace("\"", "&quot;");
                }
                sqlNode.SetAttributeValue("SelectCommand", selectCommand);
                htmlNode.Attributes["selectcommand"].Remove();
            }

            // The data source is appended after the control within its parent, as for the other
            // data sources.
            htmlNode.ParentNode.AppendChild(sqlNode);

            htmlNode.SetAttributeValue("DataSourceID", htmlNode.Id + "_SQLDATASOURCE");
            if (includeListOnDataBoundEvent)
            {
                htmlNode.SetAttributeValue("OnDataBound", "List_OnDataBound");
            }

            // Unlike global lists, SQL lists have no DisplayAllItems option.
            if (htmlNode.Attributes.Contains("parameteremptyvalue"))
            {
                // RemoveAllItems still runs the select when a parameter is null.
                if (htmlNode.Attributes["parameteremptyvalue"].Value == "RemoveAllItems")
                {
                    sqlNode.SetAttributeValue("CancelSelectOnNullParameter", "False");
                }
            }

            // Parameters
            if (htmlNode.Attributes.Contains("parameterName"))
            {
                // An empty parameter name adds no SelectParameters element, but the parameter
                // attributes are still removed below.
                if (!string.IsNullOrEmpty(htmlNode.Attributes["parametername"].Value))
                {
                    HtmlNode selectParametersNode = doc.CreateElement("SelectParameters");
                    sqlNode.AppendChild(selectParametersNode);
                    HtmlNode parameterNode;
                    // With parameterControlID the value comes from another control. Without it,
                    // only the default value is used.
                    if (htmlNode.Attributes.Contains("parameterControlID"))
                    {
                        parameterNode = doc.CreateElement("asp:ControlParameter");
                        // Data source markup attributes compare without case, so lower-case
                        // controlid and propertyname are accepted.
                        parameterNode.SetAttributeValue("controlid", htmlNode.Attributes["parameterControlID"].Value);
                    }
                    else
                    {
                        parameterNode = doc.CreateElement("asp:Parameter");
                    }

                    parameterNode.SetAttributeValue("name", htmlNode.Attributes["parametername"].Value);
                    
                    if (htmlNode.Attributes.Contains("parameterDefaultValue"))
                    {
                        string defaultValue = htmlNode.Attributes["parameterDefaultValue"].Value;
                        if (!string.IsNullOrEmpty(defaultValue))
                        {
                            defaultValue = defaultValue.Replace("\"", "&quot;");
                        }
                        parameterNode.SetAttributeValue("DefaultValue", defaultValue);
                    }
                    
                    if (htmlNode.Attributes.Contains("parameterType"))
                    {
                        // parameterType is copied as written into Type, so it must name a TypeCode
                        // value such as Int32 or String.
                        parameterNode.SetAttributeValue("Type", htmlNode.Attributes["parameterType"].Value);
                    }

                    if (htmlNode.Attributes.Contains("parameterControlID"))
                    {
                        // The source control gets AutoPostBack so that changing it re-runs the
                        // select.
                        HtmlNode controlID = doc.DocumentNode.SelectSingleNode("//*[@id='" + htmlNode.Attributes["parameterControlID"].Value + "']");
                        if (controlID != null)
                        {
                            controlID.SetAttributeValue("AutoPostBack", "true");
                            string controlType = controlID.Attributes.Contains("type") ? controlID.Attributes["type"].Value : string.Empty;
                            // SetSqlDataSource is also called from the span pass, before inputs
                            // and textareas are converted. So the target may still be a raw input,
                            // span or textarea, and both raw and converted names are matched here.
                            switch (controlID.Name)
                            {
                                case "asp:checkbox":
                                case "asp:radiobutton":
                                // For example, a raw input of type text reads Text and a
                                // DropDownList reads SelectedValue. An input with no type falls to
                                // SelectedValue.
                                case "input" when (controlType == "checkbox" || controlType == "radio"):
                                    parameterNode.SetAttributeValue("propertyname", "Checked");
                                    break;
                                case "asp:label":
                                case "asp:textbox":
                                case "textarea":
                                case "span":
                                case "input" when (controlType == "text"):
                                    parameterNode.SetAttributeValue("propertyname", "Text");
                                    break;
                                default:
                                    parameterNode.SetAttributeValue("propertyname", "SelectedValue");
                                    break;
                            }
                            if (!listsDatabindChildParentReferences.ContainsKey(htmlNode.Id))
                            {
                                // The same child-to-parent record as for global lists, used by the
                                // generated List_OnDataBound.
                                listsDatabindChildParentReferences.Add(htmlNode.Id, htmlNode.Attributes["parameterControlID"].Value);
                            }
                        }
                    }

                    // ConvertEmptyStringToNull
                    if (htmlNode.Attributes.Contains("parameteremptyvalue"))
                    {
                        if (htmlNode.Attributes["parameteremptyvalue"].Value == "FilterOnEmptyValue")
                        {
                            parameterNode.SetAttributeValue("ConvertEmptyStringToNull", "False");
                        }
                    }

                    selectParametersNode.AppendChild(parameterNode);
                }
                // The parameter attributes are always stripped from the list so they are not
                // written onto the server control.
                htmlNode.Attributes["parametername"].Remove();
            }
            if (htmlNode.Attributes.Contains("parameterType"))
            {
                htmlNode.Attributes["parameterType"].Remove();
            }
            if (htmlNode.Attributes.Contains("parameterControlID"))
            {
                htmlNode.Attributes["parameterControlID"].Remove();
            }
            if (htmlNode.Attributes.Contains("parameterDefaultValue"))
            {
                htmlNode.Attributes["parameterDefaultValue"].Remove();
            }
            if (htmlNode.Attributes.Contains("parameteremptyvalue"))
            {
                htmlNode.Attributes["parameteremptyvalue"].Remove();
            }
        }


        /// <summary>
        /// Creates an aspx application to be stored on the server
        /// </summary>
        /// <param name="path">Path containing the directory of the aspx application</param>
        public void CreateApplication(string path)
        {
            string folderPath;
            // The base file name also names the page class "_Default" and the resource files.
            string filePath = "Default";
            // Unfilled fragments stay null. WriteLine(null) writes only a line break, so unused
            // sections add blank lines and nothing else.
            CodeBehind codeBehind = new CodeBehind();
            HtmlDocument aspx = new HtmlDocument();
            Dictionary<string, KeyedList> resources = new Dictionary<string, KeyedList>();
            // The language check runs on the raw form source before conversion.
            bool isMultiLang = IsMultiLanguageHtml();

            // With no form source nothing is written, not even the folder.
            if (string.IsNullOrEmpty(Html))
            {
                return;
            }
            // The folder is "<path>\<process name>\V<version>". For example, "C:\Forms" and
            // "Expense\V3" give "C:\Forms\Expense\V3".
            if (path.EndsWith(@"\"))
            {
                folderPath = path + Directory;
            }
            else
            {
                folderPath = path + @"\" + Directory;
            }
            // CreateDirectory also creates missing parent folders and does nothing when the folder
            // exists.
            System.IO.Directory.CreateDirectory(folderPath);

            try
            {
                // HtmlToAspx already catches errors inside its own try block, so this handler only
                // sees failures outside it.
                aspx = HtmlToAspx(Html, ref codeBehind, ref resources, isMultiLang);
            }
            catch (Exception err)
            {
                aspx.DocumentNode.InnerHtml = "<span>Error:</span><div>" + err.Message + "</div><span>Source:</span><div>" + err.Source + "</div><span>StackTrace:</span><div>" + err.StackTrace + "</div>";
            }

            // The page directive must be the first line. A second writer then appends the
            // converted document, which starts with any Register directives taken from the form.
            using (StreamWriter sw = new StreamWriter(folderPath + @"\" + filePath + ".aspx", false, System.Text.Encoding.UTF8))
            {
                // The page class is "_Default" with its code in Default.aspx.cs, matching the
                // code-behind written below.
                sw.WriteLine("<%@ Page Async=\"true\" Language=\"C#\" AutoEventWireup=\"true\" CodeFile=\"" + filePath + ".aspx.cs\" Inherits=\"_" + filePath + "\" MaintainScrollPositionOnPostback=\"true\" EnableEventValidation=\"false\" %>");
                // These register the ew and wfg tag prefixes used by calendar popups, file
                // uploads, data-bound labels and global list data sources.
                sw.WriteLine("<%@ Register Assembly=\"eWorld.UI\" Namespace=\"eWorld.UI\" TagPrefix=\"ew\" %>");
                sw.WriteLine("<%@ Register Assembly=\"DalviVio.My\" Namespace=\"DalviVio.My.Web.UI.WebControls\" TagPrefix=\"wfg\" %>");
                // The using block would also close the writer. Closing here ends the first write
                // before the append below opens the same file.
                sw.Close();
                sw.Dispose();
            }
            // Opened in append mode, so the converted document follows the directive lines.
            // Appending to a non-empty file, the writer adds no second byte order mark.
            using (StreamWriter sw = new StreamWriter(folderPath + @"\" + filePath + ".aspx", true, System.Text.Encoding.UTF8))
            {
                aspx.Save(sw);
                sw.Close();
                sw.Dispose();
            }

            // recreate app_LocalResources directory
            if (isMultiLang)
            {
                try
                {
                    // In multi-language mode any previous resource files are deleted first, so
                    // cultures that are no longer used leave no file behind.
                    foreach (string file in System.IO.Directory.GetFiles(folderPath + @"\app_localResources"))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception err)
                {
                    // The page has already been saved, so this error message only changes the
                    // document in memory.
                    aspx.DocumentNode.InnerHtml = "<span>Error:</span><div>" + err.Message + "</div><span>Source:</span><div>" + err.Source + "</div><span>StackTrace:</span><div>" + err.StackTrace + "</div>";
                }
                // On a first run the folder does not exist yet, so GetFiles above throws into the
                // catch, and the folder is then created here.
                System.IO.Directory.CreateDirectory(folderPath + @"\app_localResources");
            }

            // creates the  app_LocalResources related files
            string resourcesFolderPath = Path.GetFullPath(folderPath + @"\app_localResources");
            foreach (string cultureKey in resources.Keys)
            {
                string fileName;
                // The "Default" culture writes Default.aspx.resx. Any other culture key writes
                // Default.aspx.<culture>.resx, for example Default.aspx.fr-fr.resx.
                if (cultureKey == "Default")
                {
                    fileName = filePath + ".aspx.resx";
                }
                else
                {
                    fileName = filePath + ".aspx." + cultureKey + ".resx";
                }

                string resourceFilePath = Path.GetFullPath(Path.Combine(resourcesFolderPath, fileName));
                // A culture key whose file would land outside the resources folder, such as one
                // containing a path separator, is skipped.
                if (!string.Equals(Path.GetDirectoryName(resourceFilePath), resourcesFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                using (StreamWriter sw = new StreamWriter(resourceFilePath, false, System.Text.Encoding.UTF8))
                {
                    // The resheader entries form the standard resx header that the resource reader
                    // and writer types expect.
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    sw.WriteLine("<root>");
                    sw.WriteLine("<resheader name=\"resmimetype\">");
                    sw.WriteLine("<value>text/microsoft-resx</value>");
                    sw.WriteLine("</resheader>");
                    sw.WriteLine("<resheader name=\"version\">");
                    sw.WriteLine("<value>2.0</value>");
                    sw.WriteLine("</resheader>");
                    sw.WriteLine("<resheader name=\"reader\">");
                    sw.WriteLine("<value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>");
                    sw.WriteLine("</resheader>");
                    sw.WriteLine("<resheader name=\"writer\">");
                    sw.WriteLine("<value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>");
                    sw.WriteLine("</resheader>");
                    for (int i = 0; i < resources[cultureKey].Count; i++)
                    {
                        // Keys and values are read by the same index, so entry i of Keys pairs
                        // with entry i of Values.
                        string value = resources[cultureKey].Values[i].ToString();
                        // <, > and quotes in the value are escaped for the XML value element.
                        value = value.Replace("<", "&lt;").Replace("\"", "&quot;").Replace(">", "&gt;");
                        // Keys are written as they are into the name attribute. They are built
                        // from control ids and fixed suffixes.
                        sw.WriteLine("<data name=\"" + resources[cultureKey].Keys[i] + "\" xml:space=\"preserve\">");
                        sw.WriteLine("<value>" + value + "</value>");
                        sw.WriteLine("</data>");
                    }
                    sw.WriteLine("</root>");
                    sw.Close();
                    sw.Dispose();
                }
            }

            using (StreamWriter sw = new StreamWriter(folderPath + @"\" + filePath + ".aspx.cs", false, System.Text.Encoding.UTF8))
            {
                sw.WriteLine("using System;");
                sw.WriteLine("using System.Data;");
                sw.WriteLine("using System.IO;");
                sw.WriteLine("using System.Configuration;");
                sw.WriteLine("using System.Globalization;");
                sw.WriteLine("using System.Web;");
                sw.WriteLine("using System.Web.Security;");
                sw.WriteLine("using System.Web.UI;");
                sw.WriteLine("using System.Web.UI.WebControls;");
                sw.WriteLine("using System.Web.UI.WebControls.WebParts;");
                sw.WriteLine("using System.Web.UI.HtmlControls;");
                sw.WriteLine("using DalviVio.My.Web.UI.WebForms;");
                sw.WriteLine("using DalviVio.My.Web.UI.WebControls;");
                sw.WriteLine("");
                sw.WriteLine("public partial class _" + filePath + " : WorkflowPage");
                sw.WriteLine("{");
                sw.WriteLine();
                sw.WriteLine("    // Constructor");
                sw.WriteLine("    public _" + filePath + "() : base()");
                sw.WriteLine("    {");
                // IsSessionLess is set before the collected constructor fragments, so a fragment
                // could change it.
                sw.WriteLine("        this.IsSessionLess = true;");
                // Holds lines collected from the form metas, such as XML signing and client
                // optimization.
                sw.WriteLine(codeBehind.Constructor);
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    // PageLoad");
                sw.WriteLine("    protected void Page_Load(object sender, EventArgs e)");
                sw.WriteLine("    {");
                sw.WriteLine("");
                sw.WriteLine("        // If exist, use GlobalResources for error message raises by DalviVio.My");
                sw.WriteLine("");
                // Each message property is overwritten from the DalviVioMy global resources only
                // when that resource has a non-empty value.
                sw.WriteLine("        string RequiredFieldsErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"RequiredFieldsErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(RequiredFieldsErrorMessage))");
                sw.WriteLine("            this.RequiredFieldsErrorMessage = RequiredFieldsErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidNumberErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidNumberErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidNumberErrorMessage))");
                sw.WriteLine("            this.InvalidNumberErrorMessage = InvalidNumberErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidCurrencyErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidCurrencyErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidCurrencyErrorMessage))");
                sw.WriteLine("            this.InvalidCurrencyErrorMessage = InvalidCurrencyErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidDateErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidDateErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidDateErrorMessage))");
                sw.WriteLine("            this.InvalidDateErrorMessage = InvalidDateErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidTimeErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidTimeErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidTimeErrorMessage))");
                sw.WriteLine("            this.InvalidTimeErrorMessage = InvalidTimeErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string RequiredGridViewsErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"RequiredGridViewsErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(RequiredGridViewsErrorMessage))");
                sw.WriteLine("            this.RequiredGridViewsErrorMessage = RequiredGridViewsErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string RequiredColumnsInGridViewsErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"RequiredColumnsInGridViewsErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(RequiredColumnsInGridViewsErrorMessage))");
                sw.WriteLine("            this.RequiredColumnsInGridViewsErrorMessage = RequiredColumnsInGridViewsErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidCurrencyGridViewsErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidCurrencyGridViewsErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidCurrencyGridViewsErrorMessage))");
                sw.WriteLine("            this.InvalidCurrencyGridViewsErrorMessage = InvalidCurrencyGridViewsErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidDateGridViewErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidDateGridViewErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidDateGridViewErrorMessage))");
                sw.WriteLine("            this.InvalidDateGridViewErrorMessage = InvalidDateGridViewErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("        string InvalidNumberGridViewErrorMessage = (string)GetGlobalResourceObject(\"DalviVioMy\", \"InvalidNumberGridViewErrorMessage\");");
                sw.WriteLine("        if (!String.IsNullOrEmpty(InvalidNumberGridViewErrorMessage))");
                sw.WriteLine("            this.InvalidNumberGridViewErrorMessage = InvalidNumberGridViewErrorMessage;");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("        // Initialization");
                // The page must contain a FORM_DRAFT control. A normal load marks the form as not
                // a draft.
                sw.WriteLine("        this.FORM_DRAFT.Text = \"N\";");
                sw.WriteLine();
                sw.WriteLine("        // Inactive sections");
                // Top-level sections other than the current action's are given the inactive
                // section classes.
                sw.WriteLine("        foreach (Control ctrl in this.Form.Controls)");
                sw.WriteLine("        {");
                // Only divs with an id become Panels, so every top-level Panel seen here has an
                // ID.
                sw.WriteLine("            if (ctrl is Panel && !ctrl.ID.Equals(this.CurrentWorkflowActionName))");
                sw.WriteLine("            {");
                // Only Panels whose class is exactly Section, and their SectionHeader child
                // Panels, are switched to the inactive classes.
                sw.WriteLine("                if (((Panel)ctrl).CssClass == \"Section\")");
                sw.WriteLine("                {");
                sw.WriteLine("                    ((Panel)ctrl).CssClass = \"Section SectionInactive\";");
                sw.WriteLine("                }");
                sw.WriteLine("                foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (childCtrl is Panel)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        if (((Panel)childCtrl).CssClass == \"SectionHeader\")");
                sw.WriteLine("                        {");
                sw.WriteLine("                            ((Panel)childCtrl).CssClass = \"SectionHeader SectionHeaderInactive\";");
                sw.WriteLine("                        }");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                // Holds list loading code and postback control registrations collected during
                // conversion.
                sw.WriteLine(codeBehind.PageLoad);
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    /// <summary>");
                sw.WriteLine("    /// PreRender.");
                sw.WriteLine("    /// Code executed after DalviVio.My");
                sw.WriteLine("    /// </summary>");
                sw.WriteLine("    protected void Page_PreRender(object sender, EventArgs e)");
                sw.WriteLine("    {");
                // The summary uses group WFGENPage, the same as every generated validator, and
                // shows messages in a message box only.
                sw.WriteLine("        if (Page.FindControl(\"WFGENValidationSummary\") == null)");
                sw.WriteLine("        {");
                sw.WriteLine("            ValidationSummary validationSummary = new ValidationSummary();");
                sw.WriteLine("            validationSummary.ID = \"WFGENValidationSummary\";");
                sw.WriteLine("            validationSummary.DisplayMode = ValidationSummaryDisplayMode.BulletList;");
                sw.WriteLine("            validationSummary.ShowSummary = false;");
                sw.WriteLine("            validationSummary.ShowMessageBox = true;");
                sw.WriteLine("            validationSummary.HeaderText = \"\";");
                sw.WriteLine("            validationSummary.ValidationGroup = \"WFGENPage\";");
                sw.WriteLine("            Page.Form.Controls.Add(validationSummary);");
                sw.WriteLine("        }");
                // Holds hidden and read-only conditions, which run after the validation summary is
                // added.
                sw.WriteLine(codeBehind.PagePreRender);
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    /// <summary>");
                sw.WriteLine("    /// Page_PreRenderComplete.");
                sw.WriteLine("    /// Code executed after Page_PreRender");
                sw.WriteLine("    /// </summary>");
                sw.WriteLine("    protected void Page_PreRenderComplete(object sender, EventArgs e)");
                sw.WriteLine("    {");
                // Holds required conditions and the second step of hidden conditions.
                sw.WriteLine(codeBehind.PagePreRenderComplete);
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    /// <summary>");
                sw.WriteLine("    /// Form Archive");
                sw.WriteLine("    /// </summary>");
                // In the archive layout every top-level section is marked inactive, top-level
                // buttons are hidden, and calendar popups at any depth are hidden.
                sw.WriteLine("    protected override void ChangeFormArchiveLayout()");
                sw.WriteLine("    {");
                sw.WriteLine("        base.ChangeFormArchiveLayout();");
                sw.WriteLine();
                sw.WriteLine("        foreach (Control ctrl in this.Form.Controls)");
                sw.WriteLine("        {");
                sw.WriteLine("            // Inactive sections");
                sw.WriteLine("            if (ctrl is Panel)");
                sw.WriteLine("            {");
                sw.WriteLine("                if (((Panel)ctrl).CssClass == \"Section\")");
                sw.WriteLine("                {");
                sw.WriteLine("                    ((Panel)ctrl).CssClass = \"Section SectionInactive\";");
                sw.WriteLine("                }");
                sw.WriteLine("                foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("                {");
                sw.WriteLine("                   if (childCtrl is Panel)");
                sw.WriteLine("                   {");
                sw.WriteLine("                       if (((Panel)childCtrl).CssClass == \"SectionHeader\")");
                sw.WriteLine("                       {");
                sw.WriteLine("                           ((Panel)childCtrl).CssClass = \"SectionHeader SectionHeaderInactive\";");
                sw.WriteLine("                       }");
                sw.WriteLine("                   }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("            if (ctrl is Button)");
                sw.WriteLine("            {");
                sw.WriteLine("                ctrl.Visible = false;");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("        hideCalendar(this.Form.Controls);");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    // Save As Draft");
                sw.WriteLine("    protected void saveButton_Click(object sender, EventArgs e)");
                sw.WriteLine("    {");
                // Saving a draft hides the validators so the form can be submitted incomplete.
                sw.WriteLine("        this.FORM_DRAFT.Text = \"Y\";");
                sw.WriteLine("        ");
                sw.WriteLine("        // Removes all the validator controls");
                sw.WriteLine("        foreach (Control ctrl in this.Form.Controls)");
                sw.WriteLine("        {");
                sw.WriteLine("            if (ctrl is BaseValidator)");
                sw.WriteLine("            {");
                sw.WriteLine("                ctrl.Visible = false;");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("        ");
                sw.WriteLine("        SubmitToWorkflow(true);");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    /// <summary>");
                sw.WriteLine("    /// Hide calendars picture");
                sw.WriteLine("    /// </summary>");
                sw.WriteLine("    /// <param name=\"ctrl\">Control</param>");
                // Recurses through child controls, but does not descend into a calendar popup once
                // it is hidden.
                sw.WriteLine("    private void hideCalendar(ControlCollection ctrl)");
                sw.WriteLine("    {");
                sw.WriteLine("        foreach (Control c in ctrl)");
                sw.WriteLine("        {");
                sw.WriteLine("            if (c is eWorld.UI.CalendarPopup)");
                sw.WriteLine("            {");
                sw.WriteLine("                c.Visible = false;");
                sw.WriteLine("            }");
                sw.WriteLine("            else if (c.HasControls())");
                sw.WriteLine("            {");
                sw.WriteLine("                hideCalendar(c.Controls);");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void GridView_DataBound(object sender, EventArgs e)");
                sw.WriteLine("    {");
                // idx advances once per footer cell, so footer cell n is paired with gv.Columns[n]
                // and with DataTable column n.
                sw.WriteLine("        int idx = 0;");
                sw.WriteLine("        Label lbl;");
                sw.WriteLine("        string fieldDataType = null;");
                sw.WriteLine("        string fieldFormat = null;");
                sw.WriteLine("        decimal currencyValue = 0;");
                sw.WriteLine("        double numericValue = 0;");
                sw.WriteLine("        object computedResult = null;");
                sw.WriteLine("        string result = null;");
                sw.WriteLine("        string expression = null;");
                sw.WriteLine("        string filter = null;");
                sw.WriteLine("        string[] param = null;");
                sw.WriteLine("        GridView gv = (GridView)sender;");
                sw.WriteLine();
                sw.WriteLine("        if (gv.DataSource != null)");
                sw.WriteLine("        {");
                sw.WriteLine("            DataTable dt = gv.DataSource as DataTable;");
                // Only the footer row holds formulas, so a grid without one is left as is.
                sw.WriteLine("            if (gv.FooterRow == null)");
                sw.WriteLine("            {");
                sw.WriteLine("                return;");
                sw.WriteLine("            }");
                sw.WriteLine("            foreach (TableCell cell in gv.FooterRow.Cells)");
                sw.WriteLine("            {");
                sw.WriteLine("                if (cell.HasControls())");
                sw.WriteLine("                {");
                sw.WriteLine("                    foreach (Control ctrl in cell.Controls)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        if (ctrl is Label)");
                sw.WriteLine("                        {");
                sw.WriteLine("                            lbl = (Label)ctrl;");
                // Only footer labels whose text starts with "=" are computed. Other labels keep
                // their text.
                sw.WriteLine("                            if (lbl != null && lbl.Text.StartsWith(\"=\"))");
                sw.WriteLine("                            {");
                sw.WriteLine("                                try");
                sw.WriteLine("                                {");
                sw.WriteLine("                                    expression = null;");
                sw.WriteLine("                                    filter = null;");
                sw.WriteLine("                                    param = lbl.Text.Split(',');");
                sw.WriteLine("                                    expression = param[0].Substring(1);");
                sw.WriteLine("                                    if (param.Length >= 2)");
                sw.WriteLine("                                    {");
                sw.WriteLine("                                        filter = param[1];");
                sw.WriteLine("                                    }");
                sw.WriteLine("                                    if (!expression.Contains(\"(\"))");
                sw.WriteLine("                                    {");
                sw.WriteLine("                                        if (lbl.HasAttributes && !string.IsNullOrEmpty(lbl.Attributes[\"wfgexpressionref\"]))");
                sw.WriteLine("                                        {");
                sw.WriteLine("                                            expression = expression + \"(\" + lbl.Attributes[\"wfgexpressionref\"] + \")\";");
                sw.WriteLine("                                        }");
                sw.WriteLine("                                        else");
                sw.WriteLine("                                        {");
                // A footer formula without parentheses is applied to the column named by
                // wfgexpressionref, or else to the DataTable column at the same index. For
                // example, "=SUM" with ref AMOUNT computes "SUM(AMOUNT)". Text after the first
                // comma is passed as the row filter, as in "=SUM,QTY > 0".
                sw.WriteLine("                                            expression = expression + \"(\" + dt.Columns[idx].ColumnName + \")\";");
                sw.WriteLine("                                        }");
                sw.WriteLine("                                    }");
                sw.WriteLine();
                sw.WriteLine("                                    computedResult = dt.Compute(expression, filter);");
                sw.WriteLine("                                    result = computedResult.ToString();");
                sw.WriteLine();
                // The number formatting step applies only to Currency or Numeric columns whose
                // result parses.
                sw.WriteLine("                                    if (computedResult != DBNull.Value)");
                sw.WriteLine("                                    {");
                sw.WriteLine("                                        DataControlField field = gv.Columns[idx];");
                sw.WriteLine("                                        if (field is TemplateField)");
                sw.WriteLine("                                        {");
                sw.WriteLine("                                            foreach (GridViewRow row in gv.Rows)");
                sw.WriteLine("                                            {");
                sw.WriteLine("                                                if (row.RowType == DataControlRowType.DataRow)");
                sw.WriteLine("                                                {");
                sw.WriteLine("                                                    foreach (Control tmpCtrl in row.Cells[idx].Controls)");
                sw.WriteLine("                                                    {");
                sw.WriteLine("                                                        if (ctrl is ITextControl)");
                sw.WriteLine("                                                        {");
                sw.WriteLine("                                                            fieldDataType = ((WebControl)tmpCtrl).Attributes[\"FieldDataType\"];");
                sw.WriteLine("                                                            fieldFormat = ((WebControl)tmpCtrl).Attributes[\"FieldFormat\"];");
                sw.WriteLine("                                                            break;");
                sw.WriteLine("                                                        }");
                sw.WriteLine("                                                    }");
                sw.WriteLine("                                                }");
                sw.WriteLine("                                            }");
                sw.WriteLine("                                        }");
                sw.WriteLine();
                sw.WriteLine("                                        if ((fieldDataType.Equals(\"Currency\", StringComparison.OrdinalIgnoreCase) && Decimal.TryParse(result, out currencyValue)) || (fieldDataType.Equals(\"Numeric\", StringComparison.OrdinalIgnoreCase) && Double.TryParse(result, out numericValue)))");
                sw.WriteLine("                                        {");
                sw.WriteLine("                                            result = FormatAccordingToFieldDataType(fieldDataType, fieldFormat, computedResult);");
                sw.WriteLine("                                        }");
                sw.WriteLine("                                    ");
                sw.WriteLine("                                    }");
                // The label shows the raw result unless the Currency or Numeric formatting
                // applied.
                sw.WriteLine("                                    lbl.Text = result;");
                sw.WriteLine("                                }");
                sw.WriteLine("                                catch (Exception err)");
                sw.WriteLine("                                {");
                // A failing formula shows the error message and the expression in place of the
                // total.
                sw.WriteLine("                                    lbl.Text = \"<p><img src='../../App_Themes/Images/warning.gif' title='\" + err.StackTrace + \"' style='vertical-align:middle;'>\"");
                sw.WriteLine("                                             + err.Message + \"<br>with expression: \" + expression + \"</p>\";");
                sw.WriteLine("                                }");
                sw.WriteLine("                            }");
                sw.WriteLine("                        }");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("                idx++;");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void GridView_RowDataBound(object sender, GridViewRowEventArgs e)");
                sw.WriteLine("    {");
                sw.WriteLine("        string TextBoxId = null;");
                sw.WriteLine("        eWorld.UI.CalendarPopup eWorldCalendar = null;");
                sw.WriteLine();
                sw.WriteLine("        // If the grid view is on Edit mode");
                // Calendar ids are fixed only for rows in edit mode, alternate edit rows included.
                sw.WriteLine("        if (e.Row.RowState == DataControlRowState.Edit || (e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit)))");
                sw.WriteLine("        {");
                sw.WriteLine("            foreach (TableCell cell in e.Row.Cells)");
                sw.WriteLine("            {");
                sw.WriteLine("                if (cell.HasControls())");
                sw.WriteLine("                {");
                sw.WriteLine("                    foreach (Control ctrl in cell.Controls)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        // eWorld CalendarPopup");
                sw.WriteLine("                        if (ctrl.GetType().Name == \"CalendarPopup\")");
                sw.WriteLine("                        {");
                sw.WriteLine("                            TextBoxId = \"\";");
                sw.WriteLine("                            // Get the unique ID of the CalendarPopup (SECTION_GRIDVIEW_ctl0X_SECTION_GRIDVIEW_TEXTBOX_CAL)");
                sw.WriteLine("                            eWorldCalendar = (eWorld.UI.CalendarPopup)ctrl;");
                sw.WriteLine("                            // Get the unique ID of the textbox SECTION_GRIDVIEW_ctl0X_SECTION_GRIDVIEW_TEXTBOX associated to the CalendarPopup (remove the end _CAL)");
                // Inside a grid row the popup's unique ID carries the row's naming container
                // prefix. Dropping the last 4 characters ("_CAL") and mapping '$' to '_' gives the
                // client id of the edited textbox.
                sw.WriteLine("                            TextBoxId = eWorldCalendar.UniqueID.Substring(0, eWorldCalendar.UniqueID.Length - 4).Replace(\"$\", \"_\");");
                sw.WriteLine("                            // Update the OnClientChange property with the unique IDs");
                // For example, unique id GRID$ctl02$D_CAL gives textbox id GRID_ctl02_D and hidden
                // field GRID_ctl02_D_CAL_hidden.
                sw.WriteLine("                            eWorldCalendar.OnClientChange = \"document.forms[0]['\" + TextBoxId + \"'].value = document.forms[0].\" + eWorldCalendar.UniqueID.Replace(\"$\", \"_\") + \"_hidden.value;\";");
                sw.WriteLine("                        }");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected string Compute(System.Data.DataRowView row, string columnName, string expression)");
                sw.WriteLine("    {");
                // Setting Expression changes the whole DataTable column, and the value is then
                // read back from this row. This backs the "=" computed grid inputs.
                sw.WriteLine("      row.Row.Table.Columns[columnName].Expression = Convert.ToString(expression);");
                sw.WriteLine("      return Convert.ToString(row[columnName]);");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void List_OnDataBound(object sender, EventArgs e)");
                sw.WriteLine("    {");
                sw.WriteLine("        ListControl list = null;");
                sw.WriteLine("        ListItem li = null;");
                sw.WriteLine("        ");
                // Only DropDownList and ListBox senders are handled. Any other sender leaves list
                // null, and the handler does nothing.
                sw.WriteLine("        if (sender is DropDownList)");
                sw.WriteLine("        {");
                sw.WriteLine("            list = sender as DropDownList;");
                sw.WriteLine("        }");
                sw.WriteLine("        else if (sender is ListBox)");
                sw.WriteLine("        {");
                sw.WriteLine("            list = sender as ListBox;");
                sw.WriteLine("        }");
                sw.WriteLine("        ");
                sw.WriteLine("        if (list != null)");
                sw.WriteLine("        {");
                sw.WriteLine("            if (!Page.IsPostBack)");
                sw.WriteLine("            {");
                // On first load, the list selects the item whose value matches the form data for
                // the field of the same ID.
                sw.WriteLine("                li = list.Items.FindByValue(Convert.ToString(FormData.Tables[\"Table1\"].Rows[0][list.ID]));");
                sw.WriteLine("                ");
                // When no item has the stored value, the list keeps its current selection.
                sw.WriteLine("                if (li != null)");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (!li.Selected)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        // Note: DalviVio.My uses SelectedIndex. Using SelectedValue might cause exceptions ");
                sw.WriteLine("                        list.SelectedIndex = list.Items.IndexOf(li);");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                if (listsDatabindChildParentReferences.Count > 0)
                {
                    sw.WriteLine();
                    foreach (string ctrlId in listsDatabindChildParentReferences.Keys)
                    {
                        // Rebind code is emitted only for a parent that is itself a filtered list,
                        // that is, one that also appears as a key. For example, with COUNTRY
                        // filtering REGION, which filters CITY, binding REGION rebinds CITY.
                        if (listsDatabindChildParentReferences.ContainsKey(listsDatabindChildParentReferences[ctrlId]))
                        {
                            sw.WriteLine("            if (list.ID == \"" + listsDatabindChildParentReferences[ctrlId] + "\")");
                            sw.WriteLine("            {");
                            sw.WriteLine("                try");
                            sw.WriteLine("                {");
                            // The child list is found by id and bound again. Any exception from
                            // that rebind is swallowed.
                            sw.WriteLine("                    Control c = (Control) Page.FindControl(\"" + ctrlId + "\");");
                            sw.WriteLine("                    if (c != null)");
                            sw.WriteLine("                    {");
                            sw.WriteLine("                        c.DataBind();");
                            sw.WriteLine("                    }");
                            sw.WriteLine("                }");
                            sw.WriteLine("                catch");
                            sw.WriteLine("                {");
                            sw.WriteLine("                }");
                            sw.WriteLine("            }");
                            sw.WriteLine();
                        }
                    }
                }
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetRequiredField(WebControl ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        if(!IsPostBack)");
                sw.WriteLine("        {");
                // The control's original style is backed up on the first load so it can be
                // restored when the condition clears.
                sw.WriteLine("            this.FieldsHelper.BackupControlStyleProperties(ctrl,false);");
                sw.WriteLine("        }");
                sw.WriteLine();
                // Only a visible, enabled control is made required. Otherwise its required marking
                // is removed, or its backed-up style is restored.
                sw.WriteLine("        if (condition && ctrl.Visible && ctrl.Enabled)");
                sw.WriteLine("        {");
                sw.WriteLine("            this.FieldsHelper.RequiredMessage = RequiredFieldsErrorMessage;");
                sw.WriteLine("            this.FieldsHelper.RequiredBorderColor = RequiredFieldsBorderColor;");
                sw.WriteLine("            this.FieldsHelper.RequiredFieldsPattern = ctrl.ID;");
                sw.WriteLine("            this.FieldsHelper.RequiredFieldsExecute(true);");
                sw.WriteLine("        }");
                sw.WriteLine("        else");
                sw.WriteLine("        {");
                sw.WriteLine();
                sw.WriteLine("            if (ctrl is GridView)");
                sw.WriteLine("            {");
                sw.WriteLine("                ctrl.Attributes.Remove(\"Required\");");
                sw.WriteLine("            }");
                sw.WriteLine("            else if (ctrl is WorkflowFileUpload)");
                sw.WriteLine("            {");
                sw.WriteLine("                this.FieldsHelper.RestoreControlStyleProperties(((WorkflowFileUpload)ctrl).RequiredStyleWebControl);");
                sw.WriteLine("            }");
                sw.WriteLine("            else");
                sw.WriteLine("            {");
                sw.WriteLine("                this.FieldsHelper.RestoreControlStyleProperties(ctrl);");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetRequiredField(WorkflowFileUpload ctrl, bool condition)");
                sw.WriteLine("    {");
                // The file upload overload forwards to the WebControl overload, which restores the
                // style through RequiredStyleWebControl.
                sw.WriteLine("        SetRequiredField((WebControl)ctrl, condition);");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetRequiredField(UserControl ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        if (condition && ctrl.Visible)");
                sw.WriteLine("        {");
                sw.WriteLine("            this.FieldsHelper.RequiredMessage = RequiredFieldsErrorMessage;");
                sw.WriteLine("            this.FieldsHelper.RequiredBorderColor = RequiredFieldsBorderColor;");
                // For a user control, the pattern matches every child whose id starts with the
                // user control's id.
                sw.WriteLine("            this.FieldsHelper.RequiredFieldsPattern = ctrl.ID + \".*\";");
                sw.WriteLine("            this.FieldsHelper.RequiredFieldsExecute(true);");
                sw.WriteLine("        }");
                sw.WriteLine("        else");
                sw.WriteLine("        {");
                // When the condition is off, each child with an id is cleared through the
                // WebControl overload.
                sw.WriteLine("            foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("            {");
                sw.WriteLine("                if (!String.IsNullOrEmpty(childCtrl.ID))");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (childCtrl is WorkflowFileUpload || childCtrl is WebControl)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        SetRequiredField((WebControl)childCtrl, false);");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetRequiredField(Panel ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("        {");
                // Within a section Panel, only rows whose ids start with "<panel>_ROW_" are
                // visited, and in them only fields whose ids start with "<panel>_".
                sw.WriteLine("            if (childCtrl is Panel && !String.IsNullOrEmpty(childCtrl.ID) && childCtrl.ID.StartsWith(ctrl.ID + \"_ROW_\"))");
                sw.WriteLine("            {");
                sw.WriteLine("                foreach (Control grandChildCtrl in childCtrl.Controls)");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (!String.IsNullOrEmpty(grandChildCtrl.ID) && grandChildCtrl.ID.StartsWith(ctrl.ID + \"_\"))");
                sw.WriteLine("                    {");
                // Labels are skipped, so captions are never made required.
                sw.WriteLine("                        if (grandChildCtrl is WorkflowFileUpload || (grandChildCtrl is WebControl && !(grandChildCtrl is Label)))");
                sw.WriteLine("                        {");
                sw.WriteLine("                            SetRequiredField((WebControl)grandChildCtrl, condition);");
                sw.WriteLine("                        }");
                sw.WriteLine("                        else if (grandChildCtrl is UserControl)");
                sw.WriteLine("                        {");
                sw.WriteLine("                            SetRequiredField((UserControl)grandChildCtrl, condition);");
                sw.WriteLine("                        }");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetReadOnlyField(WebControl ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        if (condition)");
                sw.WriteLine("        {");
                // Grids are only disabled or enabled. Other controls go through FieldsHelper when
                // read-only and are reset directly when not.
                sw.WriteLine("            if (ctrl is GridView)");
                sw.WriteLine("            {");
                sw.WriteLine("                ctrl.Enabled = false;");
                sw.WriteLine("            }");
                sw.WriteLine("            else");
                sw.WriteLine("            {");
                sw.WriteLine("                this.FieldsHelper.ReadOnlyBorderColor = ReadOnlyFieldsBorderColor;");
                sw.WriteLine("                this.FieldsHelper.ReadOnlyFieldsPattern = ctrl.ID;");
                sw.WriteLine("                this.FieldsHelper.ReadOnlyFieldsExecute();");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("        else");
                sw.WriteLine("        {");
                sw.WriteLine("            if (ctrl is GridView)");
                sw.WriteLine("            {");
                sw.WriteLine("                ctrl.Enabled = true;");
                sw.WriteLine("            }");
                sw.WriteLine("            else");
                sw.WriteLine("            {");
                // ReadOnly is cleared through reflection, so any control type that has the
                // property is covered.
                sw.WriteLine("                Type type = ctrl.GetType();");
                sw.WriteLine("                System.Reflection.PropertyInfo piReadOnly = type.GetProperty(\"ReadOnly\");");
                sw.WriteLine("                if (piReadOnly != null)");
                sw.WriteLine("                {");
                sw.WriteLine("                    piReadOnly.SetValue(ctrl, false, null);");
                sw.WriteLine("                }");
                sw.WriteLine();
                sw.WriteLine("                ctrl.Enabled = true;");
                sw.WriteLine();
                sw.WriteLine("                if (ctrl is CheckBoxList)");
                sw.WriteLine("                {");
                sw.WriteLine("                    foreach (ListItem cbItem in ((CheckBoxList)ctrl).Items)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        cbItem.Enabled = true;");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("                else if (ctrl is TextBox)");
                sw.WriteLine("                {");
                // Re-enables the textbox's "<id>_CAL" calendar popup when there is one.
                sw.WriteLine("                    Control calendar = Page.FindControl(ctrl.ID + \"_CAL\");");
                sw.WriteLine("                    WebControl cal;");
                sw.WriteLine();
                sw.WriteLine("                    if (calendar != null && (cal = calendar as WebControl) != null)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        cal.Enabled = true;");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine();
                // Resets colours and border settings to their defaults when the control leaves
                // read-only mode.
                sw.WriteLine("                ctrl.ForeColor = System.Drawing.Color.Empty;");
                sw.WriteLine("                ctrl.BackColor = System.Drawing.Color.Empty;");
                sw.WriteLine("                ctrl.BorderColor = System.Drawing.Color.Empty;");
                sw.WriteLine("                ctrl.BorderStyle = BorderStyle.NotSet;");
                sw.WriteLine("                ctrl.BorderWidth = Unit.Empty;");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine();
                sw.WriteLine("        // Disable the associated FieldCaptionLabel of the field");
                // A caption labelled "<id>_LABEL" with class FieldCaptionLabel follows the field's
                // read-only state.
                sw.WriteLine("        Control fieldLabelCtrl = Page.FindControl(ctrl.ID + \"_LABEL\");");
                sw.WriteLine("        Label fieldLabel;");
                sw.WriteLine("        if ((fieldLabel = fieldLabelCtrl as Label) != null && fieldLabel.CssClass == \"FieldCaptionLabel\")");
                sw.WriteLine("        {");
                sw.WriteLine("            fieldLabel.Enabled = !condition;");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetReadOnlyField(UserControl ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        if (condition)");
                sw.WriteLine("        {");
                sw.WriteLine("            this.FieldsHelper.ReadOnlyBorderColor = ReadOnlyFieldsBorderColor;");
                sw.WriteLine("            this.FieldsHelper.ReadOnlyFieldsPattern = ctrl.ID + \".*\";");
                sw.WriteLine("            this.FieldsHelper.ReadOnlyFieldsExecute();");
                sw.WriteLine("        }");
                sw.WriteLine("        else");
                sw.WriteLine("        {");
                sw.WriteLine("            foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("            {");
                sw.WriteLine("                if (!String.IsNullOrEmpty(childCtrl.ID))");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (childCtrl is WebControl)");
                sw.WriteLine("                    {");
                sw.WriteLine("                        SetReadOnlyField((WebControl)childCtrl, condition);");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine();
                sw.WriteLine("        // Disable the associated FieldCaptionLabel of the field");
                sw.WriteLine("        Control fieldLabelCtrl = Page.FindControl(ctrl.ID + \"_LABEL\");");
                sw.WriteLine("        Label fieldLabel;");
                sw.WriteLine("        if ((fieldLabel = fieldLabelCtrl as Label) != null && fieldLabel.CssClass == \"FieldCaptionLabel\")");
                sw.WriteLine("        {");
                sw.WriteLine("            fieldLabel.Enabled = !condition;");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetReadOnlyField(Panel ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        foreach (Control childCtrl in ctrl.Controls)");
                sw.WriteLine("        {");
                sw.WriteLine("            if (childCtrl is Panel && !String.IsNullOrEmpty(childCtrl.ID) && childCtrl.ID.StartsWith(ctrl.ID + \"_ROW_\"))");
                sw.WriteLine("            {");
                sw.WriteLine("                foreach (Control grandChildCtrl in childCtrl.Controls)");
                sw.WriteLine("                {");
                sw.WriteLine("                    if (!String.IsNullOrEmpty(grandChildCtrl.ID) && grandChildCtrl.ID.StartsWith(ctrl.ID + \"_\"))");
                sw.WriteLine("                    {");
                // Caption labels are skipped here. SetReadOnlyField handles them through the
                // "<id>_LABEL" lookup.
                sw.WriteLine("                        if (grandChildCtrl is WebControl && ((WebControl)grandChildCtrl).CssClass != \"FieldCaptionLabel\")");
                sw.WriteLine("                        {");
                sw.WriteLine("                            SetReadOnlyField((WebControl)grandChildCtrl, condition);");
                sw.WriteLine("                        }");
                sw.WriteLine("                        else if (grandChildCtrl is UserControl)");
                sw.WriteLine("                        {");
                sw.WriteLine("                            SetReadOnlyField((UserControl)grandChildCtrl, condition);");
                sw.WriteLine("                        }");
                sw.WriteLine("                    }");
                sw.WriteLine("                }");
                sw.WriteLine("            }");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                sw.WriteLine("    protected void SetHiddenField(Control ctrl, bool condition)");
                sw.WriteLine("    {");
                sw.WriteLine("        if (ctrl is Panel)");
                sw.WriteLine("        {");
                // A Panel is hidden directly. Any other control hides its parent Panel below, or
                // nothing when the parent is not a Panel.
                sw.WriteLine("            ctrl.Visible = !condition;");
                sw.WriteLine("        }");
                // For a non-Panel control, its parent Panel is hidden instead, which hides the
                // whole field row.
                sw.WriteLine("        else if (ctrl.Parent != null && ctrl.Parent is Panel)");
                sw.WriteLine("        {");
                sw.WriteLine("            ctrl.Parent.Visible = !condition;");
                sw.WriteLine("        }");
                sw.WriteLine("    }");
                sw.WriteLine();
                // Adds the custom validation handlers from the validator pass, then closes the
                // class.
                sw.WriteLine(codeBehind.Custom);
                sw.WriteLine("}");
                sw.Close();
                sw.Dispose();
            }
        }


        /// <summary>
        /// Upates values in the database
        /// </summary>
        /// <param name="processId">Process ID</param>
        /// <param name="currentUserIdentity">Identity of the current user</param>
        public void UpdateProcessDate(int processId , WorkflowUserIdentity currentUserIdentity)
        {
            DbDataAdapter adapter = null;
            // The method joins a transaction that is already open. It opens, commits or rolls back
            // its own only when none is active.
            bool initialTransactionState = !myDataAccess.IsActiveTransaction;

            if (initialTransactionState)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string queryString = "SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
                Hashtable queryParameters = new Hashtable { { "@ID_PROCESS", processId } };
                DataSet ds = myDataAccess.ExecuteQuery(queryString, queryParameters, "WFPROCESS");
                if (ds.Tables[0].Rows.Count == 0)
                {
                    if (initialTransactionState)
                    {
                        myDataAccess.RollbackTransaction();
                    }
                    return; // should not happen; but prevents an exception to be thrown.
                }

                // The update date is stored in UTC, and the current user is recorded as the
                // updater.
                ds.Tables["WFPROCESS"].Rows[0]["DATE_UPDATE"] = DateTime.UtcNow;
                // A null identity throws here. The catch below then rolls back this method's own
                // transaction and rethrows.
                ds.Tables["WFPROCESS"].Rows[0]["ID_USER_UPDATE"] = currentUserIdentity.UserId;

                // The adapter is built from the same select, so the update targets the same
                // WFPROCESS row.
                adapter = myDataAccess.CreateAdapter(queryString, true);
                myDataAccess.ExecuteUpdates(adapter, ds, "WFPROCESS");

                if (initialTransactionState)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (initialTransactionState)
                {
                    myDataAccess.RollbackTransaction();
                }
                // After a rollback of its own transaction, the original exception is rethrown
                // unchanged.
                throw;
            }
            finally
            {
                if (adapter != null)
                {
                    // The adapter is disposed on every path once it has been created.
                    adapter.Dispose();
                }
            }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Loads the form source for processId through the caller's DataAccess, which this instance
        /// shares. Directory is computed even when settings is null.
        /// </summary>
        public ProcessFormManager(int processId, DataAccess parentDataAccess , Settings settings)
        {
            ProcessId = processId;
            myDataAccess = parentDataAccess;
            // Directory is read from the database first, so a process with no row leaves it null.
            Directory = GetDirectory();

            listsDatabindChildParentReferences = new SortedList<string, string>();

            // Without settings no form source is loaded, and Html stays null.
            if (settings == null) return;

            ProcessDataManager processDataManager = new ProcessDataManager(myDataAccess);
            WorkflowDataManager workflowDataManager = new WorkflowDataManager(settings , myDataAccess);

            // Get the HTML Form ID for the process
            int relDataId = processDataManager.GetRelDataId("FORM_HTML", ProcessId);

            // Get dataset ID of the form
            int dataSetId = processDataManager.GetDataSetDefaultId(relDataId, ProcessId);

            // If FileStore is not Database, read the file on the server
            if (!processDataManager.IsDataSetFileStoreInDatabase(dataSetId))
            {
                // Get the path of the file stored on the server of the form
                string filePath = workflowDataManager.GetWorkflowDataFilePath(dataSetId, true);
                // With no file path, or no file at that path, Html stays null.
                if (filePath == null) return;
                // If the file exists
                if (File.Exists(filePath))
                {
                    Html = File.ReadAllText(filePath, Encoding.UTF8);
                }
            }
            else // If FileStore is Database
            {
                if (!processDataManager.IsDataSetFileInDatabaseExists(dataSetId))
                {
                    return;
                }
                // Only VALUE_FILE_CONTENT is requested. A DBNull value leaves Html null.
                DataRow dataRow = workflowDataManager.GetWorkflowDataValue(dataSetId, new[] { "VALUE_FILE_CONTENT" });
                if (dataRow["VALUE_FILE_CONTENT"] != DBNull.Value)
                {
                    // Form content stored in the database is decoded as UTF-8, like the file case.
                    Html = new UTF8Encoding().GetString((byte[])dataRow["VALUE_FILE_CONTENT"]);
                }
            }
        }

        /// <summary>
        /// Constructor (without Attributes)
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="providerName"></param>
        /// <param name="connectionString"></param>
        public ProcessFormManager(int processId, string providerName, string connectionString, Settings settings)
        {
            ProcessId = processId;
            // This constructor owns a DataAccess built from the given provider and connection
            // string.
            myDataAccess = new DataAccess(providerName, connectionString);
            Directory = GetDirectory();

            listsDatabindChildParentReferences = new SortedList<string, string>();

            if (settings == null)
            {
                return;
            }

            // This ProcessDataManager is given the provider and connection string rather than
            // myDataAccess, while WorkflowDataManager shares myDataAccess.
            ProcessDataManager processDataManager = new ProcessDataManager(providerName, connectionString);
            WorkflowDataManager workflowDataManager = new WorkflowDataManager(settings, myDataAccess);

            // Get the HTML Form ID for the process
            int relDataId = processDataManager.GetRelDataId("FORM_HTML", ProcessId);

            // Get dataset ID of the form
            int dataSetId = processDataManager.GetDataSetDefaultId(relDataId, ProcessId);

            // If FileStore is not Database, read the file on the server
            if (!processDataManager.IsDataSetFileStoreInDatabase(dataSetId))
            {
                // Get the path of the file stored on the server of the form
                string filePath = workflowDataManager.GetWorkflowDataFilePath(dataSetId, true);
                if (filePath == null)
                {
                    return;
                }
                // If the file exists
                if (File.Exists(filePath))
                {
                    Html = File.ReadAllText(filePath, Encoding.UTF8);
                }
            }
            else // If FileStore is Database
            {
                if (!processDataManager.IsDataSetFileInDatabaseExists(dataSetId))
                {
                    return;
                }
                DataRow dataRow = workflowDataManager.GetWorkflowDataValue(dataSetId, new[] { "VALUE_FILE_CONTENT" });
                if (dataRow["VALUE_FILE_CONTENT"] != DBNull.Value)
                {
                    Html = new UTF8Encoding().GetString((byte[])dataRow["VALUE_FILE_CONTENT"]);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The raw form source. It is null when no form was found or settings was null.
        /// CreateApplication, GetFieldsDataSet and IsMultiLanguageHtml all read it.
        /// </summary>
        public string Html { get; set; }

        public int ProcessId { get; }

        /// <summary>
        /// The relative output folder "&lt;name&gt;\V&lt;version&gt;" from GetDirectory.
        /// CreateApplication appends it to the target path.
        /// </summary>
        public string Directory { get; set; }

        #endregion

        #region Static Method

        /// <summary>
        /// Encode HTML comments in '<script runat="server">' block
        /// </summary>
        /// <param name="html">Html</param>
        /// <returns>Html encoded</returns>
        public static string EncodeHtmlCommentsInScriptRunatServer(string html)
        {
            string script = GetScriptRunatServerContent(html);
            // Match.ToString() yields an empty string, never null, when there is no match. With no
            // server script, the Contains test below is what returns html unchanged.
            if (script == null)
            {
                return html;
            }
            // Any match ends with "-->" because the pattern requires it. Trimming the trailing '>'
            // leaves "--" at the end, so the outer comment terminator is not masked while every
            // "-->" inside the script is. For example "<!-- <script
            // runat=\"server\">a-->b</script> -->" keeps its final "--" + ">", and the inner one
            // becomes "[--&gt;]".
            string originalScript = script.TrimEnd(new[] { '>' });
            if (!script.Contains("-->"))
            {
                return html;
            }
            string encodedScript = originalScript.Replace("-->", "[--&gt;]");
            // Every occurrence of the trimmed script text in html is replaced.
            html = html.Replace(originalScript, encodedScript);

            return html;
        }

        /// <summary>
        /// Decode HTML comments in '<script runat="server">' block
        /// </summary>
        /// <param name="html">Html</param>
        /// <returns>Html decoded</returns>
        public static string DecodeHtmlCommentsInScriptRunatServer(string html)
        {
            // In HtmlToAspx this runs on the comment's inner HTML, where the block is found again
            // with the same pattern.
            string script = GetScriptRunatServerContent(html);
            if (script == null)
            {
                return html;
            }
            if (!script.Contains("[--&gt;]"))
            {
                return html;
            }
            // Every "[--&gt;]" becomes "-->", including any that appeared literally in the source
            // script.
            string decodedScript = script.Replace("[--&gt;]", "-->");
            html = html.Replace(script, decodedScript);

            return html;
        }

        /// <summary>
        /// Gets process directory name
        /// </summary>
        /// <returns></returns>
        private string GetDirectory()
        {
            string directory = null;
            string queryString = "SELECT NAME, VERSION FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            Hashtable queryParameters = new Hashtable { { "@ID_PROCESS", ProcessId } };
            DataSet ds = myDataAccess.ExecuteQuery(queryString, queryParameters, "WFPROCESS");
            if (ds != null && ds.Tables["WFPROCESS"].Rows.Count > 0)
            {
                // For example, NAME "Expense" and VERSION 3 give "Expense\V3". No row gives null.
                directory = ds.Tables["WFPROCESS"].Rows[0]["NAME"] + @"\V" + ds.Tables["WFPROCESS"].Rows[0]["VERSION"];
            }

            return directory;
        }

        /// <summary>
        /// Returns a CSS styleName as ASP property name
        /// </summary>
        /// <param name="styleName">CSS style name</param>
        /// <returns>ASP property name</returns>
        public static string GetPropertyFromCssStyleName(string styleName)
        {
            // Unknown names return an empty string, which callers treat as "no property". All
            // side-specific border names map onto the single border property.
            string propertyName = "";
            // ToLower makes the lookup ignore case, so "Background-Color" maps like
            // "background-color".
            switch (styleName.ToLower())
            {
                case "width":
                    propertyName = "Width";
                    break;
                case "height":
                    propertyName = "Height";
                    break;
                case "vertical-align":
                    propertyName = "VerticalAlign";
                    break;
                case "text-align ":
                    propertyName = ""; //"TextAlign" or "align" (not relevant)
                    break;
                case "background-color":
                    propertyName = "BackColor";
                    break;
                case "color":
                    propertyName = "ForeColor";
                    break;
                case "border-style":
                case "border-left-style":
                case "border-top-style":
                case "border-right-style":
                case "border-bottom-style":
                    propertyName = "BorderStyle";
                    break;
                case "border-color":
                case "border-left-color":
                case "border-top-color":
                case "border-right-color":
                case "border-bottom-color":
                    propertyName = "BorderColor";
                    break;
                case "border-width":
                case "border-left-width":
                case "border-top-width":
                case "border-right-width":
                case "border-bottom-width":
                    propertyName = "BorderWidth";
                    break;
            }
            return propertyName;
        }


        /// <summary>
        /// Gets a query dataset of all Fields of the HTML source
        /// </summary>
        /// <returns>Query dataset</returns>
        public DataSet GetFieldsDataSet()
        {
            DataSet fieldsDs = new DataSet();
            fieldsDs.Tables.Add();
            fieldsDs.Tables[0].Columns.Add("FIELD_NAME", typeof(string));
            fieldsDs.Tables[0].Columns.Add("FIELD_DATATYPE", typeof(string));
            fieldsDs.Tables[0].Columns.Add("FIELD_DESCRIPTION", typeof(string));
            fieldsDs.Tables[0].Columns.Add("FIELD_DEFAULT_VALUE", typeof(string));
            fieldsDs.Tables[0].Columns.Add("FIELD_DIRECTION", typeof(string));

            if (string.IsNullOrEmpty(Html))
            {
                return fieldsDs;
            }

            HtmlDocument htmlDoc = new HtmlDocument { OptionOutputOriginalCase = true };
            // The query below lists spans, textareas, selects and tables with ids, plus inputs
            // with ids other than checkboxes and radios. In XPath a != test on a missing attribute
            // is false, so an input with no type attribute is not listed.
            htmlDoc.LoadHtml(Html);

            // looks for all controls ids in the HTML Source
            HtmlNodeCollection htmlNodes = htmlDoc.DocumentNode.SelectNodes("//span[@id]| //input[@id and @type!='checkbox' and @type!='radio']| //textarea[@id]| //select[@id]| //table[@id]");
            if (htmlNodes == null)
            {
                return fieldsDs;
            }

            foreach (HtmlNode node in htmlNodes)
            {
                DataRow dr = fieldsDs.Tables[0].NewRow();
                // Attributes["Id"] finds the lower-case id attribute, because lookups ignore case.
                dr["FIELD_NAME"] = node.Attributes["Id"].Value;
                if (node.Attributes.Contains("title"))
                {
                    dr["FIELD_DESCRIPTION"] = node.Attributes["title"].Value;
                }
                else
                {
                    dr["FIELD_DESCRIPTION"] = "";
                }
                // Default value and direction are always empty strings in the returned rows.
                dr["FIELD_DEFAULT_VALUE"] = "";
                dr["FIELD_DIRECTION"] = "";

                if (node.Attributes.Contains("fielddatatype"))
                {
                    // date, datetime and time map to DATETIME; numeric and currency map to
                    // NUMERIC. Any other value, integer included, maps to TEXT.
                    switch (node.Attributes["fielddatatype"].Value.ToLower())
                    {
                        case "date":
                        case "datetime":
                        case "time":
                            dr["FIELD_DATATYPE"] = "DATETIME";
                            break;
                        case "numeric":
                        case "currency":
                            dr["FIELD_DATATYPE"] = "NUMERIC";
                            break;
                        default:
                            dr["FIELD_DATATYPE"] = "TEXT";
                            break;
                    }
                }
                else
                {
                    // Without fielddatatype, a file input or a workflowfileupload="true" element
                    // is FILE; anything else is TEXT.
                    if (node.Attributes.Contains("type") && node.Attributes["type"].Value.Equals("file"))
                    {
                        dr["FIELD_DATATYPE"] = "FILE";
                    }
                    else if (node.Attributes.Contains("WorkflowFileUpload") && node.Attributes["WorkflowFileUpload"].Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        dr["FIELD_DATATYPE"] = "FILE";
                    }
                    else
                    {
                        dr["FIELD_DATATYPE"] = "TEXT";
                    }
                }

                fieldsDs.Tables[0].Rows.Add(dr);
            }

            return fieldsDs;
        }

        public static string GetScriptRunatServerContent(string html)
        {
            // The greedy [\s\S]* spans from the first commented server script opening to the last
            // "</script> -->" in the page.
            Regex r = new Regex("(<!--)([\\s]*)<script runat=\"server\">([\\s\\S]*)</script>([\\s]*)(-->)");
            return r.Match(html).ToString();
        }

        /// <summary>
        /// Gets the comments with tips and hints about '<script runat="server"> block' usage
        /// </summary>
        /// <returns>The comments to show by default when creating a new form</returns>
        public static string GetDefaultScriptRunatServerComments()
        {
            // Returns fixed starter text. Each line is indented four spaces and commented out.
            return "    // Place here your ASP.NET procedures and global variables." + Environment.NewLine +
                   "    // It will be declared within a <script runat=\"server\"> block," + Environment.NewLine +
                   "    // and placed before the opening <html>." + Environment.NewLine +
                   "    // Do not include the <script runat=\"server\"> tag." + Environment.NewLine +
                   "    // Use the Control key + Space bar to show the keywords list. " + Environment.NewLine +
                   "    // ***********************************************************" + Environment.NewLine + Environment.NewLine +
                   "    // protected void Page_Load(object sender, EventArgs e)" + Environment.NewLine +
                   "    // {" + Environment.NewLine +
                   "    //     base.Page_Load(sender, e);" + Environment.NewLine +
                   "    // }" + Environment.NewLine + Environment.NewLine;
        }

        /// <summary>
        /// Gets the comments with tips and hints about 'Javascript coding' usage
        /// </summary>
        /// <returns>The comments to show by default when creating a new form</returns>
        public static string GetDefaultJavaScriptComments()
        {
            return "    // Place your JavaScript code here e.g. functions and global variables." + Environment.NewLine +
                   "    // It will be declared within a set of SCRIPT tags," + Environment.NewLine +
                   "    // and placed before the closing HEAD tag." + Environment.NewLine +
                   "    // Do not declare a SCRIPT tag in your code." + Environment.NewLine +
                   "    // Use the Control key + Space bar to show the keywords list. " + Environment.NewLine +
                   "    // ***********************************************************" + Environment.NewLine + Environment.NewLine;
        }

        /// <summary>
        /// Determines whether the HTML source contains multi-lang attributes
        /// </summary>
        /// <returns>True if contains multi-lang attributes</returns>
        public bool IsMultiLanguageHtml()
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            // Without a form source the method returns false and nothing is parsed.
            if (string.IsNullOrEmpty(Html))
            {
                return false;
            }
            htmlDoc.LoadHtml(Html);

            // Multi-language means at least one label, span, input or table has an attribute
            // starting with "text-", "title-" or "value-". For example, "text-fr-FR" qualifies.
            HtmlNodeCollection nodes = htmlDoc.DocumentNode.SelectNodes("//label | //span | //input | //table");
            if (nodes != null)
            {
                foreach(HtmlNode node in nodes)
                {
                    foreach (HtmlAttribute attr in node.Attributes)
                    {
                        // The first attribute with any of the three prefixes ends the scan.
                        if (attr.Name.StartsWith("text-"))
                        {
                            return true;
                        }
                        if (attr.Name.StartsWith("title-"))
                        {
                            return true;
                        }
                        if (attr.Name.StartsWith("value-"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes a newline
        /// </summary>
        private static void NewLine(HtmlDocument doc, HtmlNode htmlNode)
        {
            // Adds a line break text node so the generated markup stays readable.
            htmlNode.AppendChild(doc.CreateTextNode(Environment.NewLine));
        }

        /// <summary>
        /// Removes all the attributes starting with the "content-key" prefix
        /// </summary>
        /// <param name="attributes">Collection of HTML attributes</param>
        /// <param name="attributeName">Attribute name to filter on its (dashed) suffixes</param>
        /// <param name="removeAttributesWithSuffixOnly">"True" to remove all the starting by "attributeName-", "False" to remove attributes starting also by "title" as is</param>
        public void RemoveHmtlNodeResourceAttributes(HtmlAttributeCollection attributes, string attributeName, bool removeAttributesWithSuffixOnly)
        {
            List<string> attrToRemove = new List<string>();
            //
            // *TEXT locale removal
            //
            if (!removeAttributesWithSuffixOnly)
            {
                // With removeAttributesWithSuffixOnly false, the base attribute itself is removed
                // as well. Error messages pass true so the validator passes can still read them.
                attrToRemove.Add(attributeName);
            }

            foreach (HtmlAttribute attr in attributes)
            {
                if (!string.IsNullOrEmpty(attr.Name))
                {
                    // Matching is by containment, so for "text" an attribute such as "text-fr-fr"
                    // is removed.
                    if (attr.Name.Contains(attributeName + "-"))
                    {
                        attrToRemove.Add(attr.Name);
                    }
                }
            }
            // Removal happens after the scan because the collection cannot change while it is
            // enumerated.
            foreach (string toRemove in attrToRemove)
            {
                // Contains skips the base name when the element never had that attribute.
                if (attributes.Contains(toRemove))
                {
                    attributes[toRemove].Remove();
                }
            }
        }

        /// <summary>
        /// Sets the GridView style properties values according to the style attribute value
        /// </summary>
        /// <param name="gridviewStyleNode">GridView style node: <HeaderStyle>, <FooterStyle> or <ItemStyle></param>
        /// <param name="cssStyleAttribute">CSS Style</param>
        public static void SetGridviewCellStyleProperties(HtmlNode gridviewStyleNode, string cssStyleAttribute)
        {
            // Each declaration is split on its single colon. A declaration with more than one
            // colon, such as a url, is skipped.
            foreach (string str in cssStyleAttribute.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] splitStyle = str.Split(':');
                if (splitStyle.Length == 2)
                {
                    string styleName = splitStyle[0].Trim();
                    string styleValue = splitStyle[1].Trim();

                    // A border shorthand must list width, style and color in that order. For
                    // example, "1px solid rgb(0, 0, 0)" gives BorderWidth 1px, BorderStyle solid
                    // and BorderColor #000000.
                    if (styleName.Equals("border", StringComparison.OrdinalIgnoreCase) || styleName.Equals("border-left", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] _values;
                        string color;

                        int iWhereRGB = styleValue.IndexOf("rgb", StringComparison.Ordinal);

                        if (iWhereRGB > -1)
                        {
                            color = styleValue.Substring(iWhereRGB);
                            color = color.Substring(0, color.LastIndexOf(")", StringComparison.Ordinal));
                            // The rgb(...) part, closing parenthesis included, is cut out so the
                            // width and style remain as the first two words.
                            styleValue = styleValue.Remove(iWhereRGB, color.Length + 1).Trim();

                            string[] rgb = color.Remove(0, 4).Split(',');
                            // Each channel is written as two hex digits. For example, rgb(255, 0,
                            // 16) becomes #FF0010.
                            color = string.Format("#{0,2:X2}{1,2:X2}{2,2:X2}", int.Parse(rgb[0].Trim()), int.Parse(rgb[1].Trim()),
                                                             int.Parse(rgb[2].Trim()));
                            _values = styleValue.Split(' ');
                        }
                        else
                        {
                            _values = styleValue.Split(' ');
                            // Without rgb, the third word, if any, is the colour. For example,
                            // "2px dashed #CCC" gives #CCC.
                            color = _values.Length > 2 ? _values[2] : string.Empty;
                        }
                        // A value with fewer than two words, such as "none", sets no border
                        // properties.
                        if (_values.Length >= 2)
                        {
                            gridviewStyleNode.SetAttributeValue(GetPropertyFromCssStyleName("border-width"), _values[0]);
                            gridviewStyleNode.SetAttributeValue(GetPropertyFromCssStyleName("border-style"), _values[1]);
                            gridviewStyleNode.SetAttributeValue(GetPropertyFromCssStyleName("border-color"), color);
                        }
                    }
                    else
                    {
                        styleName = GetPropertyFromCssStyleName(styleName);
                        if (!string.IsNullOrEmpty(styleName))
                        {
                            // Converts rgb() color to its hexadecimal form
                            if (styleValue.StartsWith("rgb("))
                            {
                                // Drops the closing parenthesis and the "rgb(" prefix before
                                // splitting the channels.
                                string[] rgb = styleValue.Remove(styleValue.Length - 1, 1).Remove(0, 4).Split(',');
                                // For example, "rgb(0, 128, 255)" becomes "#0080FF".
                                styleValue = string.Format("#{0,2:X2}{1,2:X2}{2,2:X2}", int.Parse(rgb[0].Trim()), int.Parse(rgb[1].Trim()),
                                                            int.Parse(rgb[2].Trim()));
                            }
                            // Style names with no mapping were filtered out above, so only mapped
                            // properties are set.
                            gridviewStyleNode.SetAttributeValue(styleName, styleValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets cached CSS border-styles to restore it when required control is enabled
        /// </summary>
        /// <param name="inputNode">Input node</param>
        /// <param name="isBorder">Border</param>
        /// <param name="isColor">Color</param>
        public static void SetInputRequiredStylePropertyForBackup(HtmlNode inputNode, bool isBorder, bool isColor)
        {
            // Moves border and text colours from the inline style to server style properties,
            // which the generated FieldsHelper can back up and restore. Callers pass at least one
            // of the two flags as true.
            if (!inputNode.Attributes.Contains("style"))
            {
                return;
            }

            // Quotes inside the style become single quotes first, so the rebuilt value can be
            // written double-quoted.
            string[] styles = StandardizeStyleAttribute(inputNode.Attributes["style"]).Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            // rebuild style attribute
            string newStyle = "";
            foreach (string str in styles)
            {
                string[] splitStyle = str.Split(':');
                // A declaration with no colon or more than one, such as one holding a url, is
                // dropped from the rebuilt style.
                if (splitStyle.Length == 2)
                {
                    string styleName = splitStyle[0].Trim();
                    string styleValue = splitStyle[1].Trim();
                    
                    if (isBorder)
                    {
                        bool addToNewStyle = true;
                        if (styleName.Equals("border-color", StringComparison.OrdinalIgnoreCase) ||
                            styleName.Equals("border", StringComparison.OrdinalIgnoreCase) ||
                            styleName.Equals("border-left", StringComparison.OrdinalIgnoreCase) ||
                            styleName.Equals("border-left-color", StringComparison.OrdinalIgnoreCase))
                        {
                            string[] borderValue = null;
                            string borderColor = "";
                            int iWhereRGB = styleValue.IndexOf("rgb", StringComparison.Ordinal);
                            if (iWhereRGB > -1)
                            {
                                borderColor = styleValue.Substring(iWhereRGB);
                                borderColor = borderColor.Substring(0, borderColor.LastIndexOf(")", StringComparison.Ordinal));

                                // A border with an rgb() colour is split into width, style and hex
                                // colour, and is dropped from the inline style.
                                styleValue = styleValue.Remove(iWhereRGB, borderColor.Length + 1).Trim();

                                string[] rgb = borderColor.Remove(0, 4).Split(',');
                                borderColor = string.Format("#{0,2:X2}{1,2:X2}{2,2:X2}", int.Parse(rgb[0].Trim()), int.Parse(rgb[1].Trim()), int.Parse(rgb[2].Trim()));
                                borderValue = styleValue.Split(' ');
                                addToNewStyle = false;
                            }
                            else if (styleName.Equals("border-color", StringComparison.OrdinalIgnoreCase) ||
                            styleName.Equals("border-left-color", StringComparison.OrdinalIgnoreCase))
                            {
                                // A plain border-color value moves as it is, named colours
                                // included.
                                borderColor = styleValue;
                                addToNewStyle = false;
                            }
                            else if (styleValue.IndexOf("#", StringComparison.Ordinal) > -1)
                            {
                                // A border shorthand with a # colour is moved the same way. A
                                // named colour such as "1px solid red" stays in the inline style.
                                borderValue = styleValue.Split(' ');
                                borderColor = borderValue.Length > 2 ? borderValue[2] : string.Empty;
                                addToNewStyle = false;
                            }

                            // Width and style are the first two words of the remaining border
                            // value. For example, "1px solid rgb(0, 0, 0)" leaves "1px solid"
                            // after the colour is cut out.
                            if (borderValue != null && borderValue.Length >= 2)
                            {
                                inputNode.SetAttributeValue(GetPropertyFromCssStyleName("border-width"), borderValue[0]);
                                inputNode.SetAttributeValue(GetPropertyFromCssStyleName("border-style"), borderValue[1]);
                            }
                            if (!string.IsNullOrEmpty(borderColor))
                            {
                                inputNode.SetAttributeValue(GetPropertyFromCssStyleName("border-color"), borderColor);
                            }
                        }

                        if (addToNewStyle)
                        {
                            // The bottom, top and right border colours are dropped from the inline
                            // style.
                            if (!styleName.Equals("border-bottom-color", StringComparison.OrdinalIgnoreCase) && !styleName.Equals("border-top-color", StringComparison.OrdinalIgnoreCase) && !styleName.Equals("border-right-color", StringComparison.OrdinalIgnoreCase))
                            {
                                newStyle += styleName + ":" + styleValue + ";";
                            }
                        }
                    }
                    if (isColor)
                    {
                        if (styleName.Equals("color", StringComparison.OrdinalIgnoreCase))
                        {
                            string forecolor;
                            int iWhereRGB = styleValue.IndexOf("rgb", StringComparison.Ordinal);
                            if (iWhereRGB > -1)
                            {
                                forecolor = styleValue.Substring(iWhereRGB);
                                forecolor = forecolor.Substring(0, forecolor.LastIndexOf(")", StringComparison.Ordinal));
                                string[] rgb = forecolor.Remove(0, 4).Split(',');
                                forecolor = string.Format("#{0,2:X2}{1,2:X2}{2,2:X2}", int.Parse(rgb[0].Trim()), int.Parse(rgb[1].Trim()), int.Parse(rgb[2].Trim()));
                            }
                            else
                            {
                                forecolor = styleValue;
                            }

                            // The text colour becomes ForeColor, converted to hex when given as
                            // rgb().
                            inputNode.SetAttributeValue(GetPropertyFromCssStyleName("color"), forecolor);
                        }
                        else
                        {
                            // When only isColor is set, every declaration other than color stays
                            // in the inline style.
                            newStyle += styleName + ":" + styleValue + ";";
                        }
                    }
                }

                
            }
            // Add new style to the attribute
            inputNode.SetAttributeValue("style", newStyle);
        }

        /// <summary>
        /// Sets language (Tooltip, Text, Value, etc.) translations of form's HTML node into the specified Dictionary using the keyed convention for resources i.e "[nodeId]_[text|tooltip|value|...]"
        /// </summary>
        /// <param name="isMultiLang">Whether it's an online data resourced form or not</param>
        /// <param name="resources">Dictionnary of form's resources (default resources + all available translations)</param>
        /// <param name="node">Tag</param>
        /// <param name="contentAttribute">Main attribute for new node resource key management</param>
        /// <param name="id">Tag id</param>
        /// <param name="defaultValue">Default language Text value</param>
        /// <param name="translationAttribute">Translation attribute modifier (specified for when main translation attribute isn't the one which resources should be queried, such as Text where resources attributes are Text-fr-FR and value-en-US)</param>
        /// <param name="translationNode">Node to use as resources's keys and values source (defaults to node if null)</param>
        public void SetHmtlNodeMultiLangAttributeValue(bool isMultiLang, ref Dictionary<string, KeyedList> resources, HtmlNode node, string contentAttribute, string id, string defaultValue, string translationAttribute, HtmlNode translationNode)
        {
            // With no class key before the colon, the resource expression reads the page's local
            // resources. These are the app_localResources files that CreateApplication writes. For
            // example, id "NAME_Text" gives "<%$ Resources: NAME_Text %>".
            node.SetAttributeValue(contentAttribute, "<%$ Resources: " + id + " %>");
            // resources["Default"] must already exist. HtmlToAspx only adds it when isMultiLang is
            // true, so this method may only be called on multi-language conversions. The first
            // value stored for a key wins; later duplicates are ignored.
            if (!resources["Default"].Contains(id))
            {
                resources["Default"].Add(id, defaultValue);
            }
            if (translationNode == null)
            {
                translationNode = node;
            }
            if (string.IsNullOrEmpty(translationAttribute))
            {
                // An empty translationAttribute falls back to text, so the text-* attributes
                // supply the translations.
                translationAttribute = "text";
            }
            string translatedAttrName = translationAttribute + "-";
            foreach (HtmlAttribute attr in translationNode.Attributes)
            {
                if (attr.Name.ToLower().Contains(translatedAttrName.ToLower()))
                {
                    // The culture is the rest of the attribute name after
                    // "<translationAttribute>-". Attribute names come back lower-cased from the
                    // parser, so "text-fr-FR" yields "fr-fr", and that becomes the resx file
                    // suffix. A prefix with nothing after it, or an empty value, adds nothing.
                    string culture = attr.Name.Substring(translatedAttrName.Length);
                    // For example, with translationAttribute "title", an attribute "title-de-de"
                    // with value "Name" adds NAME_Tooltip = Name to resources["de-de"].
                    if (!string.IsNullOrEmpty(culture) && !string.IsNullOrEmpty(attr.Value))
                    {
                        if (!resources.ContainsKey(culture))
                        {
                            resources.Add(culture, new KeyedList());
                        }
                        if (!resources[culture].Contains(id))
                        {
                            resources[culture].Add(id, attr.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forces the specfied standard quote convention on the HTML attribute's value
        /// </summary>
        /// <param name="styleAttr">HTML's attribute to standardize</param>
        /// <returns>Standardized attribute</returns>
        public static HtmlAttribute StandardizeStyleAttribute(HtmlAttribute styleAttr)
        {
            // Double quotes and &quot; become single quotes, so the value can always be written
            // inside double quotes.
            styleAttr.Value = styleAttr.Value.Replace("&quot;", "'").Replace("\"", "'");
            // DoubleQuote makes HtmlAgilityPack write the standardised value inside double quotes.
            styleAttr.QuoteType = AttributeValueQuote.DoubleQuote;
            return styleAttr;
        }
        #endregion

        #endregion
    }
}
