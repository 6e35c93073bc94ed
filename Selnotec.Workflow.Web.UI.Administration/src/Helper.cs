/*
 * Static helpers for the workflow administration pages. They load a culture-specific custom menu
 * and language-specific template files, build XML elements in the XPDL 1.0 namespace, normalise
 * names, escape text for script literals, join DataSet columns into one string, read and write
 * cookies, and write the markup and script of a text-editor page. Most methods get file paths,
 * localized labels, request parameters, the current identity and response writing from the
 * PageController they receive. CreateProcessData inserts or loads the WFRELDATA,
 * WFPROCESS_RELDATA, WFDATASET and WFDATASET_VALUE rows of a process data item through
 * ProcessDataManager and can write a file to disk. The class keeps no instance state; the template
 * path constants are its only shared values.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using System.Data;


namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Provides generic functions used by the administraion UI.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Get custom menu for a given user identity and a given culture.
        /// If there is a menu that matches the specified culture, this menu is returned.
        /// Else, the default menu is located.
        /// </summary>
        public static XmlDocument GetCustomMenuDocument(PageController pageController)
        {
            // retrieve the navigation menu depending on the current culture
            // first, check if a custom menu file exists for the specific culture
            String filePath = pageController.ApplicationDataPath + "/CustomMenus/admin." + 
                System.Threading.Thread.CurrentThread.CurrentUICulture.Name + ".xml";
            // The culture-specific file comes first. For UI culture fr-FR the path tried is
            // ApplicationDataPath + "/CustomMenus/admin.fr-FR.xml", and the generic admin.xml is
            // checked only when that file is absent.
            if (!File.Exists(filePath))
            {
                // the file does not exist, try to get the default file
                filePath = pageController.ApplicationDataPath + "/CustomMenus/admin.xml";
                // A null return, not an exception, means neither file exists, so callers must test
                // for null before using the document.
                if (!File.Exists(filePath)) 
                {
                    // no custom menu has been defined for this user
                    return null;
                }
            }

            // build the custom menu document
            XmlDocument docXml = new XmlDocument();
            // A load failure of any kind on an existing file, whether malformed XML or an I/O
            // error, is replaced by an AdministrationException carrying the localized label; the
            // original exception and its message are not kept.
            try
            {
                docXml.Load(filePath);
            }
            catch
            {
                throw (new AdministrationException(pageController.GetLabel("TocCustomMenuIncorrectXMLFormat")));
            }

            return docXml;
        }

        /// <summary>
        /// Adds a child element to a parent element
        /// </summary>
        public static XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, String elementName, String elementText, KeyedList attributeList)
        {
            // Passing null as the namespace makes CreateXmlElement use its XPDL 1.0 default, so
            // every element added here lands in that namespace. The node is appended as the last
            // child of parentNode and also returned, so callers can nest further elements under
            // it.
            XmlNode newNode = Helper.CreateXmlElement(documentXml, elementName, null, elementText, attributeList);
            parentNode.AppendChild(newNode);
            return newNode;
        }

        /// <summary>
        /// Create an XML element
        /// </summary>
        public static XmlElement CreateXmlElement(XmlDocument documentXml, String nodeName, String nodeNameSpace, String nodeText, KeyedList attributeList)
        {
            int i;

            // Only null is replaced by the XPDL 1.0 namespace string; any other value given by the
            // caller is used as it stands.
            if (nodeNameSpace == null)
                nodeNameSpace = "http://www.wfmc.org/2002/XPDL1.0";

            // create element
            XmlElement newElement = documentXml.CreateElement(nodeName, nodeNameSpace);

            // set text
            newElement.InnerText = nodeText == null ? String.Empty : nodeText;

            // create attributes
            if (attributeList == null)
                return newElement;

            // A null list and an empty list both end here, with only the name, namespace and text
            // set on the element.
            if (attributeList.Count <= 0)
                return newElement;

            // The keys are copied into an array so they can be read by index. Each value is looked
            // up by its key as a string and passed through Convert.ToString, so a null value
            // becomes an empty attribute value.
            Array attributeArray = attributeList.Keys.ToArray();
            for (i = 0; i < attributeList.Count; i++)
            {
                String attName      = Convert.ToString(attributeArray.GetValue(i));
                String attValue     = Convert.ToString(attributeList[attName]);

                // Attributes are created by name only, in no namespace, so they stay unqualified
                // even though their element is namespaced.
                CreateXmlAttribute(documentXml, newElement, attName, attValue, nodeNameSpace);
            }

            return newElement;
        }

        /// <summary>
        /// Create an XML element
        /// </summary>
        public static XmlElement CreateXmlAttribute(XmlDocument documentXml, XmlElement newElement, String attributeName, String attributeValue, String nodeNameSpace)
        {
            // CreateAttribute with a bare name gives an attribute in no namespace. The element,
            // not the attribute, is returned, so several calls can work on the same element one
            // after another.
            XmlAttribute newAttribute = documentXml.CreateAttribute(attributeName);
            // A null value is written as an empty string, so the attribute is always present once
            // this method runs.
            newAttribute.InnerText = attributeValue == null ? String.Empty : attributeValue;
            // XmlAttributeCollection.Append removes an attribute of the same name that is already
            // on the element, so the last value given for a name wins.
            newElement.Attributes.Append(newAttribute);
            return newElement;
        }

        /// <summary>
        /// Encode a PSM name
        /// </summary>
        public static String EncodeName(String textToEncode, Boolean upperCase, KeyedList allowedCharacters, Boolean administrationRestrictNamesToAnsi)
        {
            // administrationRestrictNamesToAnsi selects one of two encodings, and the optional
            // upper-casing runs after either one.
            String textEncoded = String.Empty;

            // Only the ten characters listed below are replaced with '_'; everything else,
            // accented letters included, passes through. For example "Prix / été" becomes
            // "Prix___été", and with upperCase it becomes "PRIX___ÉTÉ".
            if (!administrationRestrictNamesToAnsi) // ALLOW UTF-8   Replace forbidden character except 9 13 32 (space)
            {
                textEncoded = textToEncode.Replace((char)0x09, '_'); // \t
                textEncoded = textEncoded.Replace(' ', '_');
                textEncoded = textEncoded.Replace('\'', '_');
                textEncoded = textEncoded.Replace('"', '_');
                textEncoded = textEncoded.Replace('%', '_');
                textEncoded = textEncoded.Replace('/', '_');
                textEncoded = textEncoded.Replace('\\', '_');
                textEncoded = textEncoded.Replace('*', '_');
                textEncoded = textEncoded.Replace('<', '_');
                textEncoded = textEncoded.Replace('>', '_');
            }
            else // Keep only 0-9, A-Z, a-z and spaces
            {
                // The result is built one character at a time, and each input character adds
                // exactly one output character, either itself or '_', so the output is as long as
                // the input.
                for (Int32 i = 0; i < textToEncode.Length; i++)
                {
                    Int32 nCharCode = (Int32)Convert.ToChar(textToEncode.Substring(i, 1));
                    // Digits and ASCII letters skip the switch and go straight to the append at
                    // the end of the loop. Every other character is judged by the switch.
                    if ((nCharCode < 48) || (nCharCode > 57))       // check 0-9
                        if ((nCharCode < 65) || (nCharCode > 90))   // check A-Z
                            if ((nCharCode < 97) || (nCharCode > 122))  // check a-z
                                switch (nCharCode)
                                {
                                    case 45:   // '-'
                                    // break leaves only the switch, so '-' and '_' fall through to
                                    // the shared append and are kept unchanged.
                                    case 95:    // '_'
                                        break;
                                    default:
                                        // Any other character is kept only when
                                        // allowedCharacters.Contains reports its one-character
                                        // string. Otherwise, or when the list is null, it becomes
                                        // '_', so with a null list "Café 1!" encodes as "Caf__1_".
                                        // continue skips the shared append so nothing is added
                                        // twice.
                                        if (allowedCharacters != null)
                                            if (allowedCharacters.Contains(Convert.ToChar(nCharCode).ToString()))
                                            {
                                                textEncoded += Convert.ToChar(nCharCode).ToString();
                                                continue;
                                            }
                                            else
                                                textEncoded += "_";
                                        else
                                            textEncoded += "_";
                                        continue;
                                }
                    textEncoded += Convert.ToChar(nCharCode).ToString();
                }
            }

            // ToUpper uses the current culture and runs on the whole result, so it also changes
            // characters kept through allowedCharacters or left alone in UTF-8 mode.
            if (upperCase)
                textEncoded = textEncoded.ToUpper();

            return textEncoded;
        }

        /// <summary>
        /// Get the InnerText of a attribute
        /// </summary>
        public static String GetXmlAttributeInnerText(String attributeName, XmlNode xmlNode)
        {
            // The same empty string is returned for a null node, a node without attributes and a
            // missing attribute, so callers cannot tell a missing attribute from an empty one.
            String innerText = String.Empty;

            if (xmlNode == null)
                return innerText;
            
            if (xmlNode.Attributes.Count == 0)
                return innerText;

            // The lookup is by qualified name and is case-sensitive, so "Id" and "ID" are
            // different attributes.
            if (xmlNode.Attributes[attributeName] != null) 
                    innerText = xmlNode.Attributes[attributeName].InnerText;

            return innerText;
        }

        /// <summary>
        /// Replace unwanted character for JS
        /// </summary>
        public static String ReplaceJs(String text)
        {
            // Null and empty input both give an empty string, so the result can be placed directly
            // between script quotes.
            if (text == null || text.Length == 0)
            {
                text = String.Empty;
            }
            else
            {
                // Backslashes are doubled first. If this came later, it would also double the
                // backslashes added by the next replacements. Example: O'Brien "x" becomes
                // O\'Brien \"x\", and C:\t becomes C:\\t.
                text = text.Replace(@"\", @"\\");
                // \x0022 is the double-quote character, so each " becomes a backslash followed by
                // a quote.
                text = text.Replace("\"", "\\\x0022");
                text = text.Replace("'", @"\'");
                // Only CRLF pairs become the two characters backslash and n. A lone LF or CR is
                // left in the text.
                text = text.Replace("\r\n", @"\n");
            }
            return text;
        }

        /// <summary>
        /// Applies Concat function to a field of a DataSet
        /// </summary>
        public static String DataSetConcat(DataSet myDataSet, String fieldName, String filter, String prefix, String delimiter, String suffix, String defaultValue)
        {
            // Nothing done if the DataSet insn't valid
            if (myDataSet == null)
                return defaultValue;

            // Do concat
            DataView myDataView = myDataSet.Tables[0].DefaultView;
            // The filter is set on the table's shared DefaultView and stays set after the method
            // returns. With a null or empty filter, any RowFilter already on that view stays in
            // force.
            if (!String.IsNullOrEmpty(filter))
                myDataView.RowFilter = filter;

            String concatValue = String.Empty;
            System.Collections.IEnumerator myEnumerator = myDataView.GetEnumerator();

            // Each row the view exposes adds prefix + trimmed value + suffix + delimiter, with
            // String.Empty passed to GetStringFieldValue as the fallback. Rows "A " and "B" with
            // prefix "[", suffix "]" and delimiter ", " build "[A], [B], ".
            while (myEnumerator.MoveNext())
            {
                DataRowView rowView = (DataRowView)myEnumerator.Current;
                concatValue += prefix + DataAccess.GetStringFieldValue(rowView, fieldName, String.Empty).Trim() + suffix + delimiter;
            }
            // Only the one trailing delimiter is cut off, turning "[A], [B], " into "[A], [B]".
            if (!String.IsNullOrEmpty(concatValue))
                concatValue = concatValue.Substring(0, concatValue.Length - delimiter.Length);

            // Set default value if concat is emppty
            if (String.IsNullOrEmpty(concatValue))
                concatValue = defaultValue;
            // When no row passes the filter, concatValue stays empty and the defaultValue set
            // above is returned, the same result as for a null DataSet.
            return concatValue;
        }

        /// <summary>
        /// Writes a text-editing page: either a full HTML page or, with IS_DIALOG=Y, a fragment for
        /// a dialog that is already open. The output holds header rows, a textarea with id
        /// EDIT_TEXT filled from CONTENT, script functions and footer buttons. Every setting comes
        /// from request parameters. Through returnText, the edited text is handed to a function of
        /// the opener window or of parent.$WFD_SHOW_FORM_DOC.
        /// </summary>
        public static void TextEditor(PageController pageController)
        {
            // Without a LIMIT, -1 is written into the page. verifSize then skips the size
            // check, and the textarea gets maxlength="-1".
            Int32 maxlength = pageController.GetInt32HttpParameter("LIMIT", -1);
            // CONTENT, TITLE and SUBTITLE default to empty strings and are HTML-encoded where they
            // are written below.
            String textValue = pageController.GetHttpParameter("CONTENT", String.Empty);
            String textTitle = pageController.GetHttpParameter("TITLE", String.Empty);
            String textSubTitle = pageController.GetHttpParameter("SUBTITLE", String.Empty);
            // The flags are true only for the exact uppercase value "Y"; "y", "yes" or a missing
            // parameter all give false.
            Boolean required = pageController.GetHttpParameter("REQUIRED", "N") == "Y" ? true : false;
            Boolean isDialog = pageController.GetHttpParameter("IS_DIALOG", "N") == "Y" ? true : false;
            Boolean hideSaveBtn = pageController.GetHttpParameter("HIDE_SAVE_BTN", "N") == "Y" ? true : false;
            // FUNCTION_RET has two roles. The value fixEmailAddr selects the page title and drops
            // the header image, and the value also names the JavaScript callback after
            // GetReturnFunctionName has checked it.
            string functionRet = pageController.GetHttpParameter("FUNCTION_RET", String.Empty);

            // Check authorization
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager)
            {
                // Users who are neither administrators nor process folder managers get only this
                // error message; no part of the editor is written.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Execute the regular process first
            if (!isDialog)
            {
                // The HTML header is built only for a full page. In dialog mode the output goes
                // into a page that already has its head, so only the dialog script and stylesheet
                // below are added.
                pageController.BuildHtmlHeader(pageController.GetLabel(functionRet != "fixEmailAddr" ? "ProcessHelpTextSelectPageTitle" : "ProcessEditEmailAdressesTitle"), false, false, true, "HTML 5", false, true, true, "");
            }
            // The query string carries pageController.Version, so browsers fetch new copies of
            // dialog.js and dialog.css whenever it changes.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            // Add JS 
            pageController.Write("<script type=\"text/javascript\">");
            /*text in the title for each window*/
            pageController.Write("  if(typeof(parent.$WFD_HELP_TEXT_DIALOG) != 'undefined' && parent.$WFD_HELP_TEXT_DIALOG.dialog('isOpen')) { ");
            // When the help-text dialog is open, its close callback is replaced with an empty
            // function before the localized title is set.
            pageController.Write("      if(window.parent.$WFD_HELP_TEXT_DIALOG != null){ window.parent.$WFD_HELP_TEXT_DIALOG.dialog({ close : function(){ }}); } ");
            pageController.Write("      window.parent.$WFD_HELP_TEXT_DIALOG.dialog('option', 'title', \"" + pageController.GetLabel("ProcessHelpTextSelectPageTitle") + "\");");
            pageController.Write("  }");
            // The email-content dialog only gets its title. The branches exclude each other, so
            // the help-text dialog wins when both are open.
            pageController.Write("  else if( typeof(parent.$WFD_EMAIL_CONTENT) != 'undefined' && parent.$WFD_EMAIL_CONTENT.dialog('isOpen')) { ");
            pageController.Write("      window.parent.$WFD_EMAIL_CONTENT.dialog('option', 'title', \"" + pageController.GetLabel("ProcessEditEmailAdressesTitle") + "\");");
            pageController.Write("  }");

            /*Text treatment*/
            if (!isDialog)
            {
                /*verify the content region*/
                pageController.Write("function verif() {");
                // verif is written only for a full page, the only mode whose buttons call it. With
                // REQUIRED=Y, an empty textarea shows an alert, takes the focus back and returns
                // undefined, which the buttons treat as false.
                if (required)
                {
                    pageController.Write("\tif (document.getElementById('EDIT_TEXT').value=='') {");
                    pageController.Write("      alert( ");
                    pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessHelpTextSelectAlertRequired")) + "\", ");
                    pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                    pageController.Write("      );");
                    pageController.Write("\t\tdocument.getElementById('EDIT_TEXT').focus();");
                    pageController.Write("\t\treturn;");
                    pageController.Write("\t }");
                    pageController.Write("   else if(document.getElementById('EDIT_TEXT').value!= '')");
                    pageController.Write("   {");
                    pageController.Write("      var email = document.getElementById('EDIT_TEXT').value;");
                    pageController.Write("      email = trim(email);");
                    // trim and jsCheckEmail are called by name, so both must exist in the page's
                    // global scope when the buttons are clicked.
                    pageController.Write("      while (email.indexOf(',') != -1)");
                    pageController.Write("      {");
                    pageController.Write("          email = email.replace(',',';');");
                    pageController.Write("\t    }");
                    pageController.Write("      var emailsList = new Array(); ");
                    pageController.Write("\t\temailsList = email.split(';');");
                    pageController.Write("\t    for (i=0; i<emailsList.length; i++) {");
                    pageController.Write("      if(!jsCheckEmail(trim(emailsList[i]))) ");
                    pageController.Write("          {");
                    pageController.Write("              alert( ");
                    pageController.Write("                  \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelEmailAddressError")) + "\", ");
                    pageController.Write("                  \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                    pageController.Write("              );");
                    pageController.Write("              return false;");
                    pageController.Write("          }");
                    pageController.Write("      }");
                    pageController.Write("\t    return true;");
                    pageController.Write("   }");
                }
                else
                {
                    // Without REQUIRED=Y, any content, including an empty one, is accepted.
                    pageController.Write("\treturn true;");
                }
                pageController.Write("}");
            }
            /* Utility*/
            /*verify the maxlength of region*/
            pageController.Write("function verifSize(oText) {");
            // The limit is written into the script as a literal. With LIMIT=200 the test reads
            // "200 >= 0 && oText.value.length>200", and a 205-character text gets an alert and is
            // cut to its first 200 characters.
            pageController.Write("\tif (" + maxlength.ToString() + " >= 0 && oText.value.length>" + maxlength.ToString() + ") {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessHelpTextSelectAlertMaximumChars")) + "\", ");
            pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("      );");
            pageController.Write("\t\toText.value=oText.value.substring(0," + maxlength.ToString() + ");");
            pageController.Write("\t}");
            pageController.Write("}");
            if (!isDialog)
            {
                /*return the value in the parent window*/
                pageController.Write("function returnText() {");
                pageController.Write("\tif (window.opener != null) {");
                // The callback name is checked by GetReturnFunctionName before it is written into
                // the script. A popup calls it on window.opener; inside a dialog it is called on
                // parent.$WFD_SHOW_FORM_DOC as soon as either dialog variable is non-null.
                pageController.Write("\t  window.opener." + GetReturnFunctionName(functionRet) + "(document.getElementById('EDIT_TEXT').value);");
                pageController.Write("  }");
                pageController.Write("\telse if (parent.$WFD_HELP_TEXT_DIALOG != null || parent.$WFD_EMAIL_CONTENT != null ) {");
                pageController.Write("\t  window.parent.$WFD_SHOW_FORM_DOC." + GetReturnFunctionName(functionRet) + "(document.getElementById('EDIT_TEXT').value);");
                pageController.Write("  }");
                pageController.Write("}");
            }
            // enterKeyPress and the textarea's onKeyPress attribute both depend on CR not being
            // "Y". The two tests must stay identical, or the attribute would call a function that
            // was never written. Returning false blocks the Enter key, so the text stays on one
            // line.
            if (pageController.GetHttpParameter("CR", String.Empty) != "Y")
            {
                /* verify the carriage return*/
                pageController.Write("function enterKeyPress(oText, oKeyEvent) {");
                pageController.Write("  if (oKeyEvent.keyCode == 13) {");
                pageController.Write("      alert( ");
                pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelEmailAddressCarriageReturn")) + "\", ");
                pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("      );");
                pageController.Write("      return false;");
                pageController.Write("   }");
                pageController.Write("   else");
                pageController.Write("   {");
                pageController.Write("      return true;");
                pageController.Write("   }");
                pageController.Write("}");
            }

            // closeWindow closes a popup window, or else destroys whichever of the two jQuery UI
            // dialogs is open, checked in the same order as the title code above.
            pageController.Write("function closeWindow() {");
            pageController.Write("\tif (window.opener != null) {");
            pageController.Write("      window.close();");
            pageController.Write("  }");
            pageController.Write("  else if(typeof(parent.$WFD_HELP_TEXT_DIALOG) != 'undefined' && parent.$WFD_HELP_TEXT_DIALOG.dialog('isOpen')) { ");
            pageController.Write("      parent.$WFD_HELP_TEXT_DIALOG.dialog('destroy');");
            pageController.Write("  }");
            pageController.Write("  else if(typeof(parent.$WFD_EMAIL_CONTENT) != 'undefined' && parent.$WFD_EMAIL_CONTENT.dialog('isOpen')) { ");
            pageController.Write("      parent.$WFD_EMAIL_CONTENT.dialog('destroy'); ");
            pageController.Write("  }");
            pageController.Write("}");

            pageController.Write("</script>");

            // Dialog mode opens a div instead of closing head and opening body. The same flag
            // picks the matching closing tags at the end of the method.
            if (isDialog)
                pageController.Write("<div class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            else
            {
                // End HEAD
                pageController.Write("</head>");

                // Start Body
                pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\"  onLoad=\"document.getElementById('EDIT_TEXT').focus();\">");
            }


            // The header table with the title and the optional subtitle is written only for a full
            // page; dialogs show their title through the script above.
            if (!isDialog)
            {
                pageController.Write("<table class=\"Header\" cellpadding=\"0\" cellspacing=\"0\">");

                pageController.Write("<tr class=\"Row\">");
                // The question_l.gif image cell is left out when the editor serves fixEmailAddr.
                if (functionRet != "fixEmailAddr")
                {
                    pageController.Write("<td class=\"CellImage\">", false);

                    pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "question_l.gif\"/>", false);

                    pageController.Write("</td>");
                }
                pageController.Write("<td class=\"Cell\">", false);

                pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(textTitle) + "</span>", false);

                pageController.Write("</td>");
                pageController.Write("</tr>");

                // The subtitle row appears only when SUBTITLE is non-empty.
                if (!String.IsNullOrEmpty(textSubTitle))
                {
                    pageController.Write("<tr class=\"SubRow\">");

                    pageController.Write("<td class=\"Cell\">", false);

                    pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(textSubTitle) + "</span>", false);

                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
            }

            // Begin table
            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\">");
            pageController.Write("<table style=\"height:100%\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel WithSelectBox DynamicHeight\">", false);

            // Add Text Area
            pageController.Write("<div style=\"height:100%\">");
            // onKeyUp runs verifSize after every key release, so text over the limit is cut while
            // the user types.
            pageController.Write("<textarea class=\"InputTextMultiLineHelp\" id=\"EDIT_TEXT\" maxlength=\"" + maxlength.ToString() + "\"  " + (pageController.GetHttpParameter("CR", String.Empty) != "Y" ? "onKeyPress=\"return enterKeyPress(this, event);\"" : String.Empty) + " onKeyUp=\"verifSize(this);\">", false);
            // The content is trimmed before it is encoded, so whitespace at the start and end of
            // CONTENT never reaches the editor.
            pageController.Write(pageController.Server.HtmlEncode(textValue.Trim()), false);
            pageController.Write("</textarea>", false);
            pageController.Write("</div>");

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("</div>");//End ContentBodyNoBorder
            pageController.Write("</div>");//End DivContentBody
            pageController.Write("</div>");//End DivContentBodyWrapper


            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // In dialog mode the buttons are written without onclick handlers, and verif and
            // returnText are not written at all, so clicking them runs no code from this page.
            if (isDialog)
            {

                pageController.Write("<input class=\"Button\" type=\"button\" name=\"ADD\" value=\"" + pageController.GetLabel("ProcessHelpTextFooterButtonSave") + "\">", false);

                pageController.Write("<input class=\"Button\" type=\"button\" name=\"EXIT\" value=\"" + pageController.GetLabel("ProcessHelpTextFooterButtonSaveAndClose") + "\">", false);

            }
            else
            {
                // HIDE_SAVE_BTN=Y removes only the Save button; Save and Close is always written.
                // Both call returnText only when verif returns true, and only Save and Close then
                // calls closeWindow.
                if (!hideSaveBtn)
                {
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"ADD\" value=\"" + pageController.GetLabel("ProcessHelpTextFooterButtonSave") + "\" onClick=\"if(verif()){returnText();}\">", false);
                }

                pageController.Write("<input class=\"Button\" type=\"button\" name=\"EXIT\" value=\"" + pageController.GetLabel("ProcessHelpTextFooterButtonSaveAndClose") + "\" onclick=\"if(verif()){returnText(); closeWindow(); }\">", false);
            }

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // End
            if (isDialog)
            {
                // These closing tags match the div or the body opened under the same isDialog test
                // above.
                pageController.Write("</div>");
            }
            else
            {
                pageController.Write("</body>");
                pageController.Write("</html>");
            }
        }

        /// <summary>
        /// Accepts only a dotted chain of JavaScript identifiers made of letters, digits, '_' and
        /// '$' and not starting with a digit, such as "fixEmailAddr" or "editor.setText". Anything
        /// else, including null, empty, "a()" or "a;b", gives "fixText". \z anchors at the very
        /// end, so a trailing newline also fails.
        /// </summary>
        private static String GetReturnFunctionName(String functionName)
        {
            if (!String.IsNullOrEmpty(functionName) && Regex.IsMatch(functionName, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*\z"))
                return functionName;
            return "fixText";
        }

        /// <summary>
        /// Expiry is local time plus daysToExpire days, so a negative count dates the cookie in the
        /// past. The cookie is marked HttpOnly, which keeps page scripts from reading it, and it
        /// passes through WithSameSite with "Lax" before being added to the response.
        /// </summary>
        public static void SetCookie(PageController pageController, String cookieName, String cookieValue, Int32 daysToExpire)
        {
            HttpCookie currentCookie = new HttpCookie(cookieName, cookieValue) { Expires = DateTime.Now.AddDays(daysToExpire), HttpOnly = true }.WithSameSite("Lax");

            pageController.Response.Cookies.Add(currentCookie);
        }

        public static String GetCookie(PageController pageController, String cookieName)
        {
            // retrieve the cookie
            String cookieValue = String.Empty;

            // For a cookie missing from the request, the collection indexer returns null and
            // reading .Value throws. The empty catch turns this, and any other failure, into an
            // empty string, so an empty cookie value looks the same as a missing cookie.
            try
            {
                cookieValue = pageController.Request.Cookies[cookieName].Value;
            }
            catch
            {
            }

            return cookieValue;
        }

        /// <summary>
        /// Writes option elements for a select list from TABLE1 of the macro DataSet, limited to
        /// one DATATYPE when one is given. The option whose value equals valueText is marked as
        /// selected.
        /// </summary>
        public static void CreateMacroSet(DataSet dataSetMacro, String dataType, String valueText, String macroPrefix, PageController pageController)
        {
            if (dataSetMacro == null)
                return;

            DataView dvMacro = dataSetMacro.Tables["TABLE1"].DefaultView;
            // Single quotes are doubled because DataView filter expressions quote string literals
            // with them, so the type O'X filters on DATATYPE='O''X'. A null or empty dataType
            // clears the filter, so every row is listed.
            dvMacro.RowFilter = !String.IsNullOrEmpty(dataType) ? "DATATYPE='" + dataType.Replace("'", "''") + "'" : String.Empty;

            if (dvMacro.Count > 0)
            {
                // A blank option and a grey heading option labelled with macroPrefix come first,
                // but only when at least one row passes the filter.
                pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + macroPrefix + "</option>");
            }
            System.Collections.IEnumerator myEnumerator = dvMacro.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                DataRowView rowView = (DataRowView)myEnumerator.Current;
                // Each option's value is the row's CODE in angle brackets: CODE X gives the value
                // "<X>" and the text macroPrefix + "." + LABEL. An option is selected only when
                // valueText equals that bracketed code exactly.
                pageController.Write("<option datatype=\"" + DataAccess.GetStringFieldValue(rowView, "DATATYPE", String.Empty) + "\" " + (valueText == ("<" + DataAccess.GetStringFieldValue(rowView, "CODE", String.Empty) + ">") ? "selected" : String.Empty) + " value=\"<" + DataAccess.GetStringFieldValue(rowView, "CODE", String.Empty) + ">\">" + macroPrefix + "." + DataAccess.GetStringFieldValue(rowView, "LABEL", String.Empty) + "</option>");
            }
        }

        public static Hashtable GetImportXpdlLabels(PageController pageController)
        {
            // Maps each of twelve XPDL-import error label keys to its localized text, using the
            // same string as the table key and as the resource name. The texts are resolved once,
            // when this method is called.
            return new Hashtable()
            {
                { "ProcessXPDLManagerErrorTheApplication", pageController.GetLabel("ProcessXPDLManagerErrorTheApplication") }
                ,{ "ProcessXPDLManagerErrorUsedByTheProcessWasNotFound", pageController.GetLabel("ProcessXPDLManagerErrorUsedByTheProcessWasNotFound") }
                ,{ "ProcessXPDLManagerErrorInsertingDataErrorDetails", pageController.GetLabel("ProcessXPDLManagerErrorInsertingDataErrorDetails") }
                ,{ "ProcessXPDLManagerErrorInsertingDataSubprocess", pageController.GetLabel("ProcessXPDLManagerErrorInsertingDataSubprocess") }
                ,{ "ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable", pageController.GetLabel("ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable") }
                ,{ "ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess", pageController.GetLabel("ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess") }
                ,{ "ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction", pageController.GetLabel("ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction") }
                ,{ "ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity", pageController.GetLabel("ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity") }
                ,{ "ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification", pageController.GetLabel("ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification") }
                ,{ "ProcessXPDLManagerErrorXmlNotValidXPDL", pageController.GetLabel("ProcessXPDLManagerErrorXmlNotValidXPDL") }
                ,{ "ProcessXPDLManagerErrorVersionNumberTaken", pageController.GetLabel("ProcessXPDLManagerErrorVersionNumberTaken") }
                ,{ "ProcessXPDLManagerErrorGlobalParticipantsRights", pageController.GetLabel("ProcessXPDLManagerErrorGlobalParticipantsRights") }
            };
        }


        /// <summary>
        /// This sub will create a process data with the values provided
        /// </summary>
        /// <param name="pageController"></param>
        /// <param name="processId"></param>
        /// <param name="dataName"></param>
        /// <param name="dataDescription"></param>
        /// <param name="dataType"></param>
        /// <param name="dataReadonly"></param>
        /// <param name="dataVisibility"></param>
        /// <param name="dataSetValue"></param>
        public static void CreateProcessData(PageController pageController, Int32 processId, String dataName, String dataDescription, String dataType, Boolean dataReadonly, Boolean dataVisibility, String dataSetValue, String valueContentType, String valueDescription, String valueExtension)
        {
            // When dataName does not yet exist for processId, the data item is created; otherwise
            // the existing one is loaded. If dataSetValue is given, its single value row is then
            // set. Both paths end in the UpdateProcessData call after the switch.
            DataSet myDataSet;
            DataRow xpdlNewRowWFDATASET;
            // A new manager is built on each call from the page's provider name and connection
            // string.
            Selnotec.Workflow.Processes.Design.ProcessDataManager processDataManager = new Selnotec.Workflow.Processes.Design.ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Read once, this flag sets STOREINDB on a new WFDATASET row and decides where a FILE
            // value is stored, in both paths.
            bool processDataInDb = processDataManager.IsProcessRelDataStoreInDatabase(processId);

            // Existence is checked by name within the process; an existing name takes the update
            // path, so the name is never inserted twice.
            if (!processDataManager.ProcessDataExists(processId, dataName, -1))
            {
                // Insert a new process model data, so there is no dirty data in this case
                myDataSet = processDataManager.GetEmptyProcessData();

                // Init the value to be inserted
                DataRow xpdlNewRowWFRELDATA = myDataSet.Tables["WFRELDATA"].NewRow();
                DataRow xpdlNewRowWFPROCESS_RELDATA = myDataSet.Tables["WFPROCESS_RELDATA"].NewRow();
                xpdlNewRowWFDATASET = myDataSet.Tables["WFDATASET"].NewRow();

                // The new WFRELDATA id is read back from this row for WFPROCESS_RELDATA, so both
                // rows carry the same id.
                xpdlNewRowWFRELDATA["ID_RELDATA"] = processDataManager.GetNewProcessDataIdentifier();
                xpdlNewRowWFRELDATA["NAME"] = dataName;
                xpdlNewRowWFRELDATA["DESCRIPTION"] = dataDescription;
                xpdlNewRowWFRELDATA["ID_PROCESS"] = processId;
                xpdlNewRowWFRELDATA["ID_DATATYPE"] = dataType;
                xpdlNewRowWFRELDATA["FORMAT_STRING"] = DBNull.Value;
                xpdlNewRowWFRELDATA["FORMAT_CULTURE"] = DBNull.Value;
                xpdlNewRowWFRELDATA["FORMAT_PRECISION"] = DBNull.Value;
                xpdlNewRowWFRELDATA["FORMAT_TIMEZONE"] = DBNull.Value;

                xpdlNewRowWFPROCESS_RELDATA["ID_PROCESS"] = processId;
                xpdlNewRowWFPROCESS_RELDATA["ID_RELDATA"] = xpdlNewRowWFRELDATA["ID_RELDATA"];
                // The default dataset id comes from the WFDATASET.ID_DATASET counter and is copied
                // into the WFDATASET row below, which ties the process data to its default
                // dataset.
                xpdlNewRowWFPROCESS_RELDATA["ID_DATASET_DEFAULT"] = processDataManager.GetWfCounter("WFDATASET.ID_DATASET");
                xpdlNewRowWFPROCESS_RELDATA["DIRECTION"] = DBNull.Value;
                xpdlNewRowWFPROCESS_RELDATA["RESTRICT_ALL"] = "N";
                // New data gets its display order from GetNewProcessDataDispOrder and is hidden
                // from the home, list and search displays.
                xpdlNewRowWFPROCESS_RELDATA["DISP_ORDER"] = processDataManager.GetNewProcessDataDispOrder(processId);
                xpdlNewRowWFPROCESS_RELDATA["DISP_HOME"] = "N";
                xpdlNewRowWFPROCESS_RELDATA["DISP_LIST"] = "N";
                xpdlNewRowWFPROCESS_RELDATA["DISP_SEARCH"] = "N";
                xpdlNewRowWFPROCESS_RELDATA["DISP_SIZE"] = DBNull.Value;
                xpdlNewRowWFPROCESS_RELDATA["READ_ONLY"] = dataReadonly ? "Y" : "N";
                xpdlNewRowWFPROCESS_RELDATA["VISIBLE"] = dataVisibility ? "Y" : "N";

                xpdlNewRowWFDATASET["ID_DATASET"] = xpdlNewRowWFPROCESS_RELDATA["ID_DATASET_DEFAULT"];
                xpdlNewRowWFDATASET["ID_DATATYPE"] = dataType;
                // Timestamps are in UTC. For file values kept on disk, DATE_CREATION later selects
                // the folder the file is written to.
                xpdlNewRowWFDATASET["DATE_CREATION"] = DateTime.UtcNow;
                xpdlNewRowWFDATASET["DATE_UPDATE"] = DateTime.UtcNow;
                xpdlNewRowWFDATASET["RUNTIME"] = "N";
                xpdlNewRowWFDATASET["STOREINDB"] = processDataInDb ? "Y" : "N";

                // The rows are added only after every column is filled, and UpdateProcessData runs
                // on the new structure before any value is handled.
                myDataSet.Tables["WFRELDATA"].Rows.Add(xpdlNewRowWFRELDATA);
                myDataSet.Tables["WFPROCESS_RELDATA"].Rows.Add(xpdlNewRowWFPROCESS_RELDATA);
                myDataSet.Tables["WFDATASET"].Rows.Add(xpdlNewRowWFDATASET);

                processDataManager.UpdateProcessData(myDataSet);
            }
            else
            {
                // Modify process model data
                // First, select the reference of the process data in WFRELDATA
                int id_reldata = processDataManager.GetRelDataId(dataName, processId);

                // Select the data to be updated (WFRELDATA, WFPROCESS_RELDATA
                // and WFDATASET) as well as the WFDATASET_VALUE in the database
                myDataSet = processDataManager.GetProcessData(id_reldata);

                // Take the value of the data set that has to be updated (the master one)
                xpdlNewRowWFDATASET = myDataSet.Tables["WFDATASET"].Rows[0];
            }

            // A null dataSetValue leaves any stored value untouched; an empty string still writes
            // a value.
            if (dataSetValue != null)
            {
                // Init the value to be updated
                DataRow xpdlNewRowWFDATASET_VALUE = myDataSet.Tables["WFDATASET_VALUE"].Rows.Count == 0 ?
                  myDataSet.Tables["WFDATASET_VALUE"].NewRow() : myDataSet.Tables["WFDATASET_VALUE"].Rows[0];
                // The first existing value row is reused, or a new one is created. Either way it
                // belongs to the master dataset and is value number 1, so the data keeps a single
                // value.
                xpdlNewRowWFDATASET_VALUE["ID_DATASET"] = xpdlNewRowWFDATASET["ID_DATASET"];
                xpdlNewRowWFDATASET_VALUE["NUM_VALUE"] = 1;

                // Only TEXT and FILE store content. Any other dataType still gets the ID_DATASET
                // and NUM_VALUE row and a new DATE_UPDATE, but no value column is set.
                switch (dataType)
                {
                    case "TEXT":
                        xpdlNewRowWFDATASET_VALUE["VALUE_TEXT"] = dataSetValue;
                        break;
                    case "FILE":
                        // The file name is "<ID_DATASET>-1.<extension>": dataset 42 with extension
                        // txt gives "42-1.txt". valueExtension is used as given, so it must come
                        // without a leading dot.
                        string fileName = xpdlNewRowWFDATASET["ID_DATASET"] + "-1." + valueExtension;
                        xpdlNewRowWFDATASET_VALUE["VALUE_FILE_NAME"] = fileName;
                        xpdlNewRowWFDATASET_VALUE["VALUE_FILE_CONTENTTYPE"] = valueContentType;
                        xpdlNewRowWFDATASET_VALUE["VALUE_FILE_DESCRIPTION"] = valueDescription;
                        xpdlNewRowWFDATASET_VALUE["VALUE_FILE_DATELASTMODIFIED"] = DateTime.UtcNow;

                        if (processDataInDb)
                        {
                            // Database storage keeps the UTF-8 bytes and their count, so
                            // VALUE_FILE_SIZE is in bytes, not characters: "é" counts as 2.
                            xpdlNewRowWFDATASET_VALUE["VALUE_FILE_CONTENT"] = new System.Text.UTF8Encoding().GetBytes(dataSetValue);
                            xpdlNewRowWFDATASET_VALUE["VALUE_FILE_SIZE"] = new System.Text.UTF8Encoding().GetByteCount(dataSetValue);
                            xpdlNewRowWFDATASET_VALUE["VALUE_FILE_ORIGINALPATH"] = fileName;
                        }
                        else
                        {
                            // Otherwise the text is written as UTF-8 into the folder that
                            // CreateWorkflowDataFileFolder returns for the dataset's creation
                            // date, replacing any file of the same name.
                            string dataFilePhysicalPath = new WorkflowDataManager(pageController.Settings, null).
                                CreateWorkflowDataFileFolder(DataAccess.GetDateTimeFieldValue(xpdlNewRowWFDATASET, "DATE_CREATION", DateTime.UtcNow), false)
                                + "/" + fileName;
                            File.WriteAllText(dataFilePhysicalPath, dataSetValue, System.Text.Encoding.UTF8);
                            System.IO.FileInfo processDataFileInfo = new System.IO.FileInfo(dataFilePhysicalPath);
                            // The size is read back from disk, and Encoding.UTF8 writes a
                            // three-byte byte order mark, so it is three more than GetByteCount
                            // gives for the same text.
                            xpdlNewRowWFDATASET_VALUE["VALUE_FILE_SIZE"] = processDataFileInfo.Length;
                            xpdlNewRowWFDATASET_VALUE["VALUE_FILE_ORIGINALPATH"] = dataFilePhysicalPath;
                        }
                        break;
                    default:
                        break;
                }
                // Modify and insert or update the data value
                xpdlNewRowWFDATASET["DATE_UPDATE"] = DateTime.UtcNow;

                // NewRow does not attach the row to its table, so a newly created value row is
                // added here; a reused row is already in the table.
                if (myDataSet.Tables["WFDATASET_VALUE"].Rows.Count == 0)
                {
                    myDataSet.Tables["WFDATASET_VALUE"].Rows.Add(xpdlNewRowWFDATASET_VALUE);
                }
            }
            // This call runs in both paths. For new data it comes after the earlier
            // UpdateProcessData call at the end of the insert block.
            processDataManager.UpdateProcessData(myDataSet);

            // Free resources
            myDataSet.Dispose();
        }

        #region Process and form templates
        /// <summary>
        /// Appends the user's LanguageCode folder when it exists, otherwise the En folder, which is
        /// not itself checked. With ApplicationDataPath "/data" and code "Fr", form templates
        /// resolve to "/data/Templates/Forms/Fr", or to "/data/Templates/Forms/En" when that folder
        /// is absent. The result has no trailing slash.
        /// </summary>
        private static String BuildTemplatePathWithUserLanguage(PageController pageController, String relativePath)
        {
            String templatePath = pageController.ApplicationDataPath + relativePath + "/";

            if (System.IO.Directory.Exists(templatePath + pageController.CurrentUserIdentity.LanguageCode))
            {
                templatePath += pageController.CurrentUserIdentity.LanguageCode;
            }
            else
            {
                templatePath += TemplateDefaultLanguageCode;
            }
            return templatePath;
        }

        /// <summary>
        /// Take the directory path from the data user language code. If the directory doesn't exist, the directory that is with the English language code is returned.
        /// </summary>
        /// <param name="pageController"></param>
        public static String GetProcessesTemplatePathWithUserLanguage(PageController pageController)
        {
            // Uses the processes template root with the same language-folder fallback as the forms
            // root.
            return Helper.BuildTemplatePathWithUserLanguage(pageController, TemplateProcessesRelativePath);
        }

        /// <summary>
        /// Take the directory path from the data user language code. If the directory doesn't exist, the directory that is with the English language code is returned.
        /// </summary>
        /// <param name="pageController"></param>
        public static String GetFormsTemplatePathWithUserLanguage(PageController pageController)
        {
            // Uses the forms template root; GetDefaultHtmlFormTemplateContent builds its file path
            // on this result.
            return Helper.BuildTemplatePathWithUserLanguage(pageController, TemplateFormsRelativePath);
        }

        /// <summary>
        /// Take the content of the default HTML form template
        /// </summary>
        /// <param name="pageController"></param>
        public static String GetDefaultHtmlFormTemplateContent(PageController pageController)
        {
            // The path is <forms template folder>/Default/<label
            // ProcessFormDesignDefaultTemplateName>, so the file name itself is localized.
            // ReadAllText throws when the file is absent, since the En fallback applies only to
            // the folder.
            return System.IO.File.ReadAllText(Helper.GetFormsTemplatePathWithUserLanguage(pageController) + "/" + TemplateDefaultFolderName + "/" + pageController.GetLabel("ProcessFormDesignDefaultTemplateName"), Encoding.UTF8);
        }

        /// <summary>
        /// Public so that callers can build paths into the Default folder under either template
        /// root.
        /// </summary>
        public const string TemplateDefaultFolderName = "Default";
        private const string TemplateProcessesRelativePath = "/Templates/Processes";
        private const string TemplateFormsRelativePath = "/Templates/Forms";
        /// <summary>
        /// The folder used when the user's own language folder does not exist.
        /// </summary>
        private const string TemplateDefaultLanguageCode = "En";
        #endregion
        /// <summary>
        /// GetDropDownContentByLang
        /// This function takes the returned Keyed List from the given SP create a KeyedList using the given resource starter
        /// It then got to each row combine the resource with the ID in the row and add them into a KeyedList 
        /// </summary>
        /// <param name="pageController">Instantiating the page controller to access label</param>
        /// <param name="dataTableInfo">KeyedList returned from the store procedure of language list</param>
        /// <param name="idFieldName">The field name of the ID</param>
        /// <param name="descFieldName">The field name of the Description</param>
        /// <param name="resourceStart">Resourse key start of the element that need to be gotten</param>
        /// <returns>KeyedList</returns>
        public static KeyedList GetDropDownContentByLang(PageController pageController, DataTable dataTableInfo, string idFieldName, string descFieldName, string resourceStart)
        {
            // Builds a list from the table's rows, one entry per row, with the id as key and a
            // localized description as value.
            KeyedList contentList = new KeyedList();
            string id;
            string desc;
            //getting the rows returned
            foreach (DataRow row in dataTableInfo.Rows)
            {
                //Getting one row as string of ID and desc using DataAccess.dll
                id = DataAccess.GetStringFieldValue(row[idFieldName.Replace(" ", "_")]);
                // Only the id field name has its spaces replaced by underscores, so "LANG ID"
                // reads the column LANG_ID, while descFieldName must match exactly. The label key
                // is resourceStart + description: "Lang" + "French" looks up "LangFrench".
                desc = DataAccess.GetStringFieldValue(row[descFieldName]);

                //Add to Langlist with ID as key and first part of resources key + desc as value (value is used way later)
                contentList.Add(id, pageController.GetLabel(resourceStart + desc));
            }
            // A table without rows gives an empty list.
            return contentList;
        }

        /// <summary>
        /// This method returns HTTP content type for the specified file extension
        /// </summary>
        /// <param name="fileExtension">File's extension without dot (e.g. doc, zip, eps, pdf, etc.)</param>
        /// <param name="defaultContentType">Default content type - normally application/octet-stream</param>
        /// <returns></returns>
        /// <remarks>
        /// On no occasion should this method return a null reference, because if so, Response.Content property
        /// would not be set and no file would be downloaded
        /// </remarks>
        public static string GetFileContentType(String fileExtension, String defaultContentType)
        {
            //<<---Application
            switch (fileExtension.ToLower())
            {
                // The switch runs on the lower-cased extension, so "PDF" and "pdf" both map to
                // application/pdf. The extension must be given without a dot and must not be null,
                // since ToLower is called on it.
                case("evy"):
                    return "application/envoy";
                case("fif"):
                    return "application/fractals";
                case("spl"):
                    return "application/futuresplash";
                case("hta"):
                    return "application/hta";
                case("acx"):
                    return "application/internet-property-stream";
                case("hqx"):
                    return "application/mac-binhex40";
                case("doc"):
                    return "application/msword";
                case("dot"):
                    return "application/msword";
                // The literal "*" is its own case and maps to the generic binary type.
                case("*"):
                    return "application/octet-stream";
                case("bin"):
                    return "application/octet-stream";
                case("class"):
                    return "application/octet-stream";
                case("dms"):
                    return "application/octet-stream";
                case("exe"):
                    return "application/octet-stream";
                case ("lha"):
                    return "application/octet-stream";
                case("lzh"):
                    return "application/octet-stream";
                case("oda"):
                    return "application/oda";
                case("axs"):
                    return "application/olescript";
                case("pdf"):
                    return "application/pdf";
                case("fdf"):
                    return "application/vnd.fdf";
                case("prf"):
                    return "application/pics-rules";
                case("p10"):
                    return "application/pkcs10";
                case("crl"):
                    return "application/pkix-crl";
                case("ai"):
                    return "application/postscript";
                case ("eps"):
                    return "application/postscript";
                case("ps"):
                    return "application/postscript";
                case("rtf"):
                    return "application/rtf";
                case("setpay"):
                    return "application/set-payment-initiation";
                case ("setreg"):
                    return "application/set-registration-initiation";
                case ("xla"):
                    return "application/vnd.ms-excel";
                case ("xlc"):
                    return "application/vnd.ms-excel";
                case ("xlm"):
                    return "application/vnd.ms-excel";
                case ("xls"):
                    return "application/vnd.ms-excel";
                case ("xlt"):
                    return "application/vnd.ms-excel";
                case ("xlw"):
                    return "application/vnd.ms-excel";
                case ("msg"):
                    return "application/vnd.ms-outlook";
                case ("sst"):
                    return "application/vnd.ms-pkicertstore";
                case ("cat"):
                    return "application/vnd.ms-pkiseccat";
                case ("stl"):
                    return "application/vnd.ms-pkistl";
                case ("pot"):
                    return "application/vnd.ms-powerpoint";
                case ("pps"):
                    return "application/vnd.ms-powerpoint";
                case ("ppt"):
                    return "application/vnd.ms-powerpoint";
                case ("mpp"):
                    return "application/vnd.ms-project";
                case ("wcm"):
                    return "application/vnd.ms-works";
                case ("wdb"):
                    return "application/vnd.ms-works";
                case("wks"):
                    return "application/vnd.ms-works";
                case ("wps"):
                    return "application/vnd.ms-works";
                case ("hlp"):
                    return "application/winhlp";
                case ("bcpio"):
                    return "application/x-bcpio";
                case ("cdf"):
                    return "application/x-cdf";
                case ("z"):
                    return "application/x-compress";
                case ("tgz"):
                    return "application/x-compressed";
                case ("cpio"):
                    return "application/x-cpio";
                case ("csh"):
                    return "application/x-csh";
                case ("dcr"):
                    return "application/x-director";
                case ("dir"):
                    return "application/x-director";
                case ("dxr"):
                    return "application/x-director";
                case ("dvi"):
                    return "application/x-dvi";
                case ("gtar"):
                    return "application/x-gtar";
                case ("gz"):
                    return "application/x-gzip";
                case ("hdf"):
                    return "application/x-hdf";
                case ("ins"):
                    return "application/x-internet-signup";
                case ("isp"):
                    return "application/x-internet-signup";
                case ("iii"):
                    return "application/x-iphone";
                case ("js"):
                    return "application/x-javascript";
                case ("latex"):
                    return "application/x-latex";
                case ("mdb"):
                    return "application/x-msaccess";
                case ("crd"):
                    return "application/x-mscardfile";
                case ("clp"):
                    return "application/x-msclip";
                case ("dll"):
                    return "application/x-msdownload";
                case ("m13"):
                    return "application/x-msmediaview";
                case ("m14"):
                    return "application/x-msmediaview";
                case ("mvb"):
                    return "application/x-msmediaview";
                case ("wmf"):
                    return "application/x-msmetafile";
                case ("mny"):
                    return "application/x-msmoney";
                case ("pub"):
                    return "application/x-mspublisher";
                case ("scd"):
                    return "application/x-msschedule";
                case ("trm"):
                    return "application/x-msterminal";
                case ("wri"):
                    return "application/x-mswrite";
                case ("nc"):
                    return "application/x-netcdf";
                case ("pma"):
                    return "application/x-perfmon";
                case ("pmc"):
                    return "application/x-perfmon";
                case ("pml"):
                    return "application/x-perfmon";
                case ("pmr"):
                    return "application/x-perfmon";
                case ("pmw"):
                    return "application/x-perfmon";
                case ("p12"):
                    return "application/x-pkcs12";
                case ("pfx"):
                    return "application/x-pkcs12";
                case ("p7b"):
                    return "application/x-pkcs7-certificates";
                case ("spc"):
                    return "application/x-pkcs7-certificates";
                case ("p7r"):
                    return "application/x-pkcs7-certreqresp";
                case ("p7c"):
                    return "application/x-pkcs7-mime";
                case ("p7m"):
                    return "application/x-pkcs7-mime";
                case ("p7s"):
                    return "application/x-pkcs7-signature";
                case ("sh"):
                    return "application/x-sh";
                case ("shar"):
                    return "application/x-shar";
                case ("swf"):
                    return "application/x-shockwave-flash";
                case ("sit"):
                    return "application/x-stuffit";
                case ("sv4cpio"):
                    return "application/x-sv4cpio";
                case ("sv4crc"):
                    return "application/x-sv4crc";
                case ("tar"):
                    return "application/x-tar";
                case ("tcl"):
                    return "application/x-tcl";
                case ("tex"):
                    return "application/x-tex";
                case ("texi"):
                    return "application/x-texinfo";
                case ("texinfo"):
                    return "application/x-texinfo";
                case ("roff"):
                    return "application/x-troff";
                case ("t"):
                    return "application/x-troff";
                case ("tr"):
                    return "application/x-troff";
                case ("man"):
                    return "application/x-troff-man";
                case ("me"):
                    return "application/x-troff-me";
                case ("ms"):
                    return "application/x-troff-ms";
                case ("ustar"):
                    return "application/x-ustar";
                case ("src"):
                    return "application/x-wais-source";
                case ("cer"):
                    return "application/x-x509-ca-cert";
                case ("crt"):
                    return "application/x-x509-ca-cert";
                case ("der"):
                    return "application/x-x509-ca-cert";
                case ("pko"):
                    return "application/ynd.ms-pkipko";
                //--->>

                //<<---Application
                case ("zip"):
                    // zip is given the generic binary type, the same as bin and exe.
                    return "application/octet-stream";
                //--->>

                //<<---Audio
                case ("au"):
                    return "audio/basic";
                case ("snd"):
                    return "audio/basic";
                case ("mid"):
                    return "audio/mid";
                case ("rmi"):
                    return "audio/mid";
                case ("mp3"):
                    return "audio/mpeg";
                case ("aif"):
                    return "audio/x-aiff";
                case ("aifc"):
                    return "audio/x-aiff";
                case ("aiff"):
                    return "audio/x-aiff";
                case ("m3u"):
                    return "audio/x-mpegurl";
                case ("ra"):
                    return "audio/x-pn-realaudio";
                case ("ram"):
                    return "audio/x-pn-realaudio";
                case ("wav"):
                    return "audio/x-wav";
                //--->>

                //<<---Image
                case ("bmp"):
                    return "image/bmp";
                case ("cod"):
                    return "image/cis-cod";
                case ("gif"):
                    return "image/gif";
                case ("ief"):
                    return "image/ief";
                // jpe, jpeg and jpg all give image/jpeg, while jfif gets image/pipeg.
                case ("jpe"):
                    return "image/jpeg";
                case ("jpeg"):
                    return "image/jpeg";
                case ("jpg"):
                    return "image/jpeg";
                case ("jfif"):
                    return "image/pipeg";
                case ("svg"):
                    return "image/svg+xml";
                case ("tif"):
                    return "image/tiff";
                case ("tiff"):
                    return "image/tiff";
                case ("ras"):
                    return "image/x-cmu-raster";
                case ("cmx"):
                    return "image/x-cmx";
                case ("ico"):
                    return "image/x-icon";
                case ("pnm"):
                    return "image/x-portable-anymap";
                case ("pbm"):
                    return "image/x-portable-bitmap";
                case ("pgm"):
                    return "image/x-portable-graymap";
                case ("ppm"):
                    return "image/x-portable-pixmap";
                case ("rgb"):
                    return "image/x-rgb";
                case ("xbm"):
                    return "image/x-xbitmap";
                case ("xpm"):
                    return "image/x-xpixmap";
                case ("xwd"):
                    return "image/x-xwindowdump";
                //--->>

                //<<---Message
                case ("mht"):
                    // mht, mhtml and nws are all returned as message/rfc822.
                    return "message/rfc822";
                case ("mhtml"):
                    return "message/rfc822";
                case ("nws"):
                    return "message/rfc822";
                //--->>

                //<<---Text
                case ("css"):
                    return "text/css";
                // The extension "323" is matched as a plain string, like every other case.
                case ("323"):
                    return "text/h323";
                case ("htm"):
                    return "text/html";
                case ("html"):
                    return "text/html";
                case ("stm"):
                    return "text/html";
                case ("uls"):
                    return "text/iuls";
                case ("bas"):
                    return "text/plain";
                // bas, c and h are all served as text/plain.
                case ("c"):
                    return "text/plain";
                case ("h"):
                    return "text/plain";
                case ("txt"):
                    return "text/plain";
                case ("rtx"):
                    return "text/richtext";
                case ("sct"):
                    return "text/scriptlet";
                case ("tsv"):
                    return "text/tab-separated-values";
                case ("htt"):
                    return "text/webviewhtml";
                case ("htc"):
                    return "text/x-component";
                case ("etx"):
                    return "text/x-setext";
                case ("vcf"):
                    return "text/x-vcard";
                //--->>

                //<<---Video
                case ("mp2"):
                    return "video/mpeg";
                case ("mpa"):
                    return "video/mpeg";
                case ("mpe"):
                    return "video/mpeg";
                case ("mpeg"):
                    return "video/mpeg";
                case ("mpg"):
                    return "video/mpeg";
                case ("mpv2"):
                    return "video/mpeg";
                case ("mov"):
                    return "video/quicktime";
                case ("qt"):
                    return "video/quicktime";
                case ("lsf"):
                    return "video/x-la-asf";
                case ("lsx"):
                    return "video/x-la-asf";
                case ("asf"):
                    return "video/x-ms-asf";
                case ("asr"):
                    return "video/x-ms-asf";
                case ("asx"):
                    return "video/x-ms-asf";
                case ("avi"):
                    return "video/x-msvideo";
                case ("movie"):
                    return "video/x-sgi-movie";
                // These x-world cases sit in the video group but return x-world/x-vrml.
                case ("flr"):
                    return "x-world/x-vrml";
                case ("vrml"):
                    return "x-world/x-vrml";
                case ("wrl"):
                    return "x-world/x-vrml";
                case ("wrz"):
                    return "x-world/x-vrml";
                case ("xaf"):
                    return "x-world/x-vrml";
                case ("xof"):
                    return "x-world/x-vrml";
                //--->>
                //<<---Office 2007
                case ("accdb"):
                    // Each of the Office open XML and macro-enabled extensions has its own type;
                    // the Access formats share application/msaccess.
                    return "application/msaccess";
                case ("accde"):
                    return "application/msaccess";
                case ("accdt"):
                    return "application/msaccess";
                case ("docm"):
                    return "application/vnd.ms-word.document.macroEnabled.12";
                case ("docx"):
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ("dotm"):
                    return "application/vnd.ms-word.template.macroEnabled.12";
                case ("dotx"):
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
                case ("potm"):
                    return "application/vnd.ms-powerpoint.template.macroEnabled.12";
                case ("potx"):
                    return "application/vnd.openxmlformats-officedocument.presentationml.template";
                case ("ppam"):
                    return "application/vnd.ms-powerpoint.addin.macroEnabled.12";
                case ("ppsm"):
                    return "application/vnd.ms-powerpoint.slideshow.macroEnabled.12";
                case ("ppsx"):
                    return "application/vnd.openxmlformats-officedocument.presentationml.slideshow";
                case ("pptm"):
                    return "application/vnd.ms-powerpoint.presentation.macroEnabled.12";
                case ("pptx"):
                    return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case ("xlam"):
                    return "application/vnd.ms-excel.addin.macroEnabled.12";
                case ("xlsb"):
                    return "application/vnd.ms-excel.sheet.binary.macroEnabled.12";
                case ("xlsm"):
                    return "application/vnd.ms-excel.sheet.macroEnabled.12";
                case ("xlsx"):
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ("xltm"):
                    return "application/vnd.ms-excel.template.macroEnabled.12";
                case ("xltx"):
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.template";
                //--->>

                default:
                    // Any extension not listed, an empty one or one with a leading dot included,
                    // returns defaultContentType as passed in.
                    return defaultContentType;
            }
        }

        /// <summary>
        /// Check if a value is numeric
        /// </summary>
        public static Boolean IsNumeric(object expression)
        {
            Double dblValue;
            // Convert.ToString turns null into an empty string, which does not parse, so null is
            // not numeric. Parsing uses the current culture and accepts thousands separators,
            // exponents and surrounding spaces, so "1,000", "1e3" and " 12 " all return true under
            // en-US.
            return Double.TryParse(Convert.ToString(expression), out dblValue);
        }

        /// <summary>
        /// Check if a value is datetime
        /// </summary>
        public static Boolean IsDateTime(object expression)
        {
            DateTime dtValue;
            // Null becomes an empty string and returns false. Any other value is parsed as text
            // with the current culture, so the same string can pass under one culture and fail
            // under another.
            return DateTime.TryParse(Convert.ToString(expression), out dtValue);
        }

        /// <summary>
        /// Converts Stream to Byte Array
        /// </summary>
        public static byte[] StreamToByteArray(Stream stream, Int32 bufferLength)
        {
            // Zero or a negative length falls back to a 32768-byte starting buffer.
            if (bufferLength < 1)
                bufferLength = 32768;

            byte[] buffer = new byte[bufferLength];
            int totalBytesRead = 0;
            int read;

            // Reading starts at the stream's current position and fills the unused tail of the
            // buffer until Read returns 0. A short read only advances totalBytesRead.
            while ((read = stream.Read(buffer, totalBytesRead, buffer.Length - totalBytesRead)) > 0)
            {
                totalBytesRead += read;

                // When the buffer is exactly full, one extra byte is probed to tell the end of the
                // stream from more data. At the end, the full buffer is returned as it is, without
                // the final copy.
                if (totalBytesRead == buffer.Length)
                {
                    int nextByte = stream.ReadByte();
                    if (nextByte == -1)
                        return buffer;

                    // The buffer doubles and the probed byte goes to the next free index. With
                    // bufferLength 4 and a 5-byte stream, the first read fills 4 bytes, the probe
                    // gets byte 5, the buffer grows to 8 holding 5 bytes, the next read returns 0,
                    // and a 5-byte array is copied out.
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[totalBytesRead] = (byte)nextByte;
                    buffer = newBuffer;
                    totalBytesRead++;
                }
            }

            // The copy trims the buffer to the bytes actually read, so an empty stream gives a
            // zero-length array.
            byte[] actualData = new byte[totalBytesRead];
            Array.Copy(buffer, actualData, totalBytesRead);
            return actualData;
        }
    }
}
