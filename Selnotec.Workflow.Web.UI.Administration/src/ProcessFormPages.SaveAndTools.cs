/*
 * Manages reusable HTML snippet files ("tools") and saves process form HTML for admin page
 * requests. The tool methods resolve a .txt file under the user-language forms template path, in
 * Custom/sections or Custom/fields, and delete, rename or write it, with every name checked by
 * CombineToolFilePath. Save merges the posted content from one editor (DESIGN, SOURCE, ASPNET or
 * JS referer) into the stored FORM_HTML document and writes it back. It then syncs action
 * parameters after a design save, rebuilds the ASP.NET application for the process and updates the
 * process date. Each method first requires the caller to hold an admin or manager role, and
 * otherwise writes an error message and returns.
 */
using Selnotec.My.Data;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using HtmlAgilityPack;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessFormPages
    {
        /// <summary>
        /// Deletes one tool file named by the TYPE and NAME request parameters. Callers with
        /// neither the administrator nor the process-folder-manager role get the security error
        /// page and nothing is touched.
        /// </summary>
        public static void DeleteTool(PageController pageController) {
            string toolType = pageController.GetHttpParameter("TYPE", String.Empty);
            string name = pageController.GetHttpParameter("NAME", String.Empty);
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            string formsTemplatePath = Helper.GetFormsTemplatePathWithUserLanguage(pageController);
            // For a TYPE other than Section or Field the path stays the template folder itself,
            // and File.Exists returns false for a directory, so the request ends in the "does not
            // exists" exception.
            switch (toolType) {
                case "Section":
                    formsTemplatePath = CombineToolFilePath(formsTemplatePath + "/Custom/sections/", name);
                    break;
                case "Field":
                    formsTemplatePath = CombineToolFilePath(formsTemplatePath + "/Custom/fields/", name);
                    break;
            }

            // A missing file is reported by throwing rather than through WriteErrorMessage, so the
            // caller's exception handling decides what the client sees.
            if (File.Exists(formsTemplatePath)) {
                File.Delete(formsTemplatePath);
            } else {
                throw new Exception("File does not exists: " + formsTemplatePath);
            }
        }

        /// <summary>
        /// Renames a tool file from OLD_NAME to NEW_NAME inside the same Section or Field folder.
        /// Both names go through CombineToolFilePath, so either one can fail the containment check
        /// before any file is touched.
        /// </summary>
        public static void RenameTool(PageController pageController) {
            string formsTemplatePathOld = null;
            string formsTemplatePathNew = null;
            string toolType = pageController.GetHttpParameter("TYPE", String.Empty);
            string nameOld = pageController.GetHttpParameter("OLD_NAME", String.Empty);
            string nameNew = pageController.GetHttpParameter("NEW_NAME", String.Empty);
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            string formTemplatePath = Helper.GetFormsTemplatePathWithUserLanguage(pageController);
            switch (toolType) {
                case "Section":
                    formsTemplatePathOld = CombineToolFilePath(formTemplatePath + "/Custom/sections/", nameOld);
                    formsTemplatePathNew = CombineToolFilePath(formTemplatePath + "/Custom/sections/", nameNew);
                    break;
                case "Field":
                    formsTemplatePathOld = CombineToolFilePath(formTemplatePath + "/Custom/fields/", nameOld);
                    formsTemplatePathNew = CombineToolFilePath(formTemplatePath + "/Custom/fields/", nameNew);
                    break;
            }
            // With an unrecognized TYPE both paths stay null, File.Exists(null) returns false, and
            // the method throws with an empty path in the message.
            if (File.Exists(formsTemplatePathOld)) {
                // Any failure of the rename, whatever its cause, is turned into the "currently in
                // use" message and the original exception is not kept.
                try {
                    Selnotec.Workflow.Processes.Design.Helper.RenameFile(formsTemplatePathOld, formsTemplatePathNew);
                } catch {
                    throw new Exception("Unable to rename the tool '" + nameOld + "' because it is currently in use by the system.");
                }
            } else {
                throw new Exception("File does not exists: " + formsTemplatePathOld);
            }
        }

        /// <summary>
        /// Writes HTML_CONTENT as a tool file and answers with the file name actually used. When
        /// NEW is "Y", the default, an existing name gets a numeric suffix. Any other value
        /// overwrites the file of that name.
        /// </summary>
        public static void SaveAsTool(PageController pageController) {
            bool found = false;
            int count = 0;
            string fileName;
            string path;
            bool isNew = pageController.GetHttpParameter("NEW", "Y").Equals("Y");
            string toolType = pageController.GetHttpParameter("TYPE", String.Empty);
            string name = pageController.GetHttpParameter("NAME", String.Empty);
            string content = pageController.GetHttpParameter("HTML_CONTENT", String.Empty);
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // An unrecognized TYPE leaves the path without a trailing separator, so the file path
            // later built from it resolves beside the folder rather than inside it, and
            // CombineToolFilePath throws.
            path = Helper.GetFormsTemplatePathWithUserLanguage(pageController);
            switch (toolType) {
                case "Section":
                    path += "/Custom/sections/";
                    break;
                case "Field":
                    path += "/Custom/fields/";
                    break;
            }

            if (path == null) {
                return;
            }
            // The Custom/sections or Custom/fields folder is created on first use, so the
            // existence checks below and the write can rely on it.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            // Finds a free name by trying "name-1", "name-2" and so on, up to "name-1000". For
            // example, if "Header.txt" and "Header-1.txt" exist, the loop stops at count 2 and
            // saves "Header-2.txt".
            if (isNew) {
                fileName = name;
                if (File.Exists(path + fileName + ".txt")) {
                    while (!found && (++count <= 1000)) {
                        fileName = name + "-" + count;
                        if (!File.Exists(path + fileName + ".txt")) {
                            found = true;
                        }
                    }
                }
            } else {
                fileName = name;
            }

            // The name is checked only here, so a rejected name throws after the folder may
            // already have been created.
            File.WriteAllText(CombineToolFilePath(path, fileName), content, Encoding.UTF8);
            // The chosen name, which may include the suffix, is returned to the client so it can
            // refer to the saved tool.
            pageController.Write(fileName, true);
        }

        /// <summary>
        /// Builds "&lt;folder&gt;&lt;name&gt;.txt" and returns it only when the full path stays
        /// inside the folder. The folder is expected to end with a separator, as the callers'
        /// "/Custom/.../" suffixes do.
        /// </summary>
        private static string CombineToolFilePath(string folder, string name) {
            // For example, folder "C:\t\en/Custom/fields/" and name "Price" give
            // "C:\t\en/Custom/fields/Price.txt", which resolves inside the folder and is returned
            // unchanged.
            string filePath = folder + name + ".txt";
            string folderFullPath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // A trailing separator is added so a sibling folder that shares the prefix, such as
            // "fields2", cannot pass the StartsWith test for "fields".
            if (!folderFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !folderFullPath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
                folderFullPath += Path.DirectorySeparatorChar;
            }
            // A name like "../sections/Top" resolves to the sections folder, which does not start
            // with the fields folder path, so the call throws. The comparison ignores case.
            if (!Path.GetFullPath(filePath).StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase)) {
                throw new Exception("Invalid tool name: " + name);
            }
            return filePath;
        }

        /// <summary>
        /// Save form content with the received information from the request. During the process, the HTML DOM is modified on the fly
        /// to reference external resources like JQuery, etc. 
        /// </summary>
        /// <param name="pageController">HTTP Page controller</param>
        public static void Save(PageController pageController) {
            // A missing ID_PROCESS gives -1, which is then used in the role check and every
            // process lookup below.
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string referer = pageController.GetHttpParameter("REFERER", String.Empty);
            string htmlDesignContent = pageController.GetHttpParameter("HTML_DESIGN_CONTENT", String.Empty);
            // The design content is cleaned before the permission check, so this work is done even
            // for callers who are then refused.
            htmlDesignContent = CleanForm(pageController, htmlDesignContent, true);
            string htmlAspNetContent = pageController.GetHttpParameter("HTML_ASPNET_CONTENT", String.Empty);
            string htmlJavaScriptContent = pageController.GetHttpParameter("HTML_JS_CONTENT", String.Empty);
            string htmlSourceContent = pageController.GetHttpParameter("HTML_SOURCE_CONTENT", String.Empty);
            string htmlAlreadySaved = null;
            // Saving a form needs the administrator role or process-manager membership for this
            // particular process, unlike the tool methods, which accept a process-folder manager.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess)) {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            DataAccess da = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessDefinitionsManager pdm = new ProcessDefinitionsManager(da);

            // Get current HTML in database
            HtmlDocument htmlCurrentDocument = new HtmlDocument();
            // The working document comes from the posted source only when the source editor sent
            // non-empty text. Every other case, including an empty source post, starts from the
            // FORM_HTML already stored for the process.
            if (referer.Equals("SOURCE") && (!String.IsNullOrEmpty(htmlSourceContent))) {
                // Replace all 'start html comments' with a special keyword since HTML Agility pack doesn't handle comments well inside <script> tags  
                htmlSourceContent = ProcessFormManager.EncodeHtmlCommentsInScriptRunatServer(htmlSourceContent);
                htmlSourceContent = CleanForm(pageController, htmlSourceContent, false);
                htmlCurrentDocument.LoadHtml(htmlSourceContent);
            } else {
                htmlAlreadySaved = pdm.GetProcessDataFile(idProcess, "FORM_HTML", pageController.Settings);
                if ((!String.IsNullOrEmpty(htmlAlreadySaved))) {
                    // Replace all 'start html comments' with a special keyword since HTML Agility pack doesn't handle comments well inside <script> tags  
                    htmlAlreadySaved = ProcessFormManager.EncodeHtmlCommentsInScriptRunatServer(htmlAlreadySaved);
                    htmlCurrentDocument.LoadHtml(htmlAlreadySaved);
                }
            }

            // Test if user is trying to modify the Runat-Server section when
            // it is not authorized to do so
            bool forbiddenRunatServerAccess = false;
            // The flag is read from the document as loaded, before any design content is merged,
            // so it reflects the stored form or the posted source.
            HtmlNode metaNode = htmlCurrentDocument.DocumentNode.SelectSingleNode("//meta[@name='formOptionsEnableServerSideCodeEdit']");
            if (metaNode != null) {
                forbiddenRunatServerAccess = metaNode.Attributes["content"].Value == "Y";
            }
            // When that document's meta content is "Y", saves coming from the server-code editor
            // or the JavaScript editor are refused with an execution error and nothing is written.
            if (forbiddenRunatServerAccess) {
                if (referer.Equals("ASPNET") || referer.Equals("JS")) {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"),
                        pageController.GetLabel("ErrorDescriptionSaveOperationScriptEditorNotAuthorized"));
                    return;
                }
            }

            HtmlNode htmlNode;
            // The design editor sends only the markup inside <html>, so the whole html element
            // content is replaced. The text outside it, such as the commented server-script block,
            // is kept.
            if (referer.Equals("DESIGN")) {
                // In Design mode, we update the <htmltag> with the new content
                HtmlNode htmlTag = htmlCurrentDocument.DocumentNode.SelectSingleNode("/html");
                if (htmlTag == null) {
                    htmlTag = htmlCurrentDocument.CreateElement("html");
                    htmlCurrentDocument.DocumentNode.PrependChild(htmlTag);
                }
                htmlTag.InnerHtml = Environment.NewLine + htmlDesignContent + Environment.NewLine;

                // check that the meta tag exists
                bool authorizedRunatServerAccess = false;
                // Read again after the merge, so the check below also covers a design post that
                // has just turned the option on.
                metaNode = htmlCurrentDocument.DocumentNode.SelectSingleNode("//meta[@name='formOptionsEnableServerSideCodeEdit']");
                if (metaNode != null) {
                    authorizedRunatServerAccess = metaNode.Attributes["content"].Value == "Y";
                }

                // When the option is set in the old or the new markup, user code from the
                // generated runtime page is carried back into the design document. This keeps
                // edits made to the runtime page from being lost on the next generation.
                if (forbiddenRunatServerAccess || authorizedRunatServerAccess) {
                    bool foundJavaScriptModificationAtRuntime = false;
                    bool foundServerSideModificationAtRuntime = false;
                    string javaScriptDevelopmentCode = null;
                    string serverSideDevelopmentCode = null;

                    // Check for any modification that would have be done by the form editor itself(forbiddenRunatServerAccess == true)
                    // In this cas, we check the runtime version (asp.net project generated). If the JavaScript HTML element or the
                    // Runat = "server" element has been modified, keep these codes
                    DataSet ds = pdm.GetProcess(new string[] { "NAME", "VERSION" }, idProcess, String.Empty);
                    if (ds.Tables[0].Rows.Count > 0) {
                        string processName = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], "NAME", String.Empty);
                        int processVersion = DataAccess.GetInt32FieldValue(ds.Tables[0].Rows[0], "VERSION", -1);
                        // The runtime page sits at <mapped WebformsHomePath>/<process
                        // NAME>/V<VERSION>/<WebformsDefaultFilename>. If it is absent, both
                        // development-code strings stay null.
                        string runtimePageFile = String.Format("{0}/{1}/V{2}/{3}", pageController.Server.MapPath(WebformsHomePath), processName,
                            processVersion, WebformsDefaultFilename);
                        if (File.Exists(runtimePageFile)) {
                            using (FileStream runtimePageFileStream = File.OpenRead(runtimePageFile)) {
                                HtmlDocument runtimeHtml = new HtmlDocument();
                                runtimeHtml.Load(runtimePageFileStream, Encoding.UTF8);

                                //Check for modification made to the jquerydesigntime code
                                htmlNode = runtimeHtml.DocumentNode.SelectSingleNode("//head");
                                if (htmlNode != null) {
                                    HtmlNode jsDesigntimeNode = htmlNode.SelectSingleNode("script[@jseditor]");
                                    if (jsDesigntimeNode != null) {
                                        foundJavaScriptModificationAtRuntime = true;
                                        javaScriptDevelopmentCode = jsDesigntimeNode.InnerHtml;
                                        // Code marked "//@designtime" is stored as text/javascript
                                        // and anything else as text/plain. A trailing newline is
                                        // ensured so the closing </script> starts on its own line.
                                        string jsCodeContentType = javaScriptDevelopmentCode.Contains("//@designtime") ? "text/javascript" : "text/plain";
                                        javaScriptDevelopmentCode = ((!javaScriptDevelopmentCode.EndsWith(Environment.NewLine)) && (!javaScriptDevelopmentCode.EndsWith("\n")))
                                            ? javaScriptDevelopmentCode + Environment.NewLine : javaScriptDevelopmentCode;
                                        javaScriptDevelopmentCode = ("<script type=\"" + jsCodeContentType + "\" charset=\"utf-8\" " +
                                            "wfgclass=\"user-defined\" jseditor=\"true\">" + javaScriptDevelopmentCode + "</script>");
                                    } else {
                                        // A runtime page whose head has no jseditor script yields
                                        // a text/plain script holding only the default comments.
                                        javaScriptDevelopmentCode = "<script type=\"text/plain\" charset=\"utf-8\" wfgclass=\"user-defined\" jseditor=\"true\">" +
                                            Environment.NewLine + ProcessFormManager.GetDefaultJavaScriptComments() + "</script>" + Environment.NewLine;
                                        }
                                    }

                                // Check for modification made to the Runat Server 
                                htmlNode = runtimeHtml.DocumentNode.SelectSingleNode("script[@runat='server']");
                                if (htmlNode != null) {
                                    foundServerSideModificationAtRuntime = true;
                                    // Server code is kept inside an HTML comment as "<!-- <script
                                    // runat="server">...</script> -->", the same shape that
                                    // GetScriptRunatServerContent matches and the ASPNET branch
                                    // writes.
                                    serverSideDevelopmentCode = "<!-- " + Environment.NewLine + "<script runat=\"server\">" +
                                        htmlNode.InnerHtml + "</script>" + Environment.NewLine + " -->";
                                } else {
                                    serverSideDevelopmentCode = "<!-- " + Environment.NewLine + "<script runat=\"server\">" +
                                        Environment.NewLine + ProcessFormManager.GetDefaultScriptRunatServerComments() + "</script>" +
                                        Environment.NewLine + " -->" + Environment.NewLine;
                                    }
                                }
                            }
                        }
                    // Update the Design HTML code with any additional script from a "Runtime analyze"
                    htmlNode = htmlCurrentDocument.DocumentNode.SelectSingleNode("//head");
                    if (htmlNode != null) {
                        bool foundJavaScriptModicationsFromProvider = false;
                        // The design document's jseditor script is replaced only when the runtime
                        // page supplied one. When the design document has none, the runtime or
                        // default script is inserted.
                        HtmlNode jsDesigntimeNode = htmlNode.SelectSingleNode("script[@jseditor]");
                        if (jsDesigntimeNode != null) {
                            if (foundJavaScriptModificationAtRuntime) {
                                jsDesigntimeNode.Remove();
                                foundJavaScriptModicationsFromProvider = true;
                            }
                        } else {
                            foundJavaScriptModicationsFromProvider = true;
                        }

                        if (foundJavaScriptModicationsFromProvider) {
                            // Preserve modifications done by the server while the form was editing
                            HtmlNode htmlElem = htmlNode.SelectSingleNode("style[not(@wfgclass)]");
                            if (htmlElem != null) {
                                // The script goes in as a text node holding raw markup, placed
                                // before the first style element that has no wfgclass attribute,
                                // or at the end of the head.
                                htmlNode.InsertBefore(htmlCurrentDocument.CreateTextNode(javaScriptDevelopmentCode), htmlElem);
                            } else {
                                htmlNode.AppendChild(htmlCurrentDocument.CreateTextNode(javaScriptDevelopmentCode));
                            }
                        }
                    }
                    // Update Runat-Server comments to add runtime modification code if needed
                    string serverSideMatch = ProcessFormManager.GetScriptRunatServerContent(htmlCurrentDocument.DocumentNode.InnerHtml);
                    // An existing server block is swapped for the runtime one only when the
                    // runtime page had server code. When there is no block at all, the runtime or
                    // default block is placed before the html element.
                    if (!String.IsNullOrEmpty(serverSideMatch)) {
                        if (foundServerSideModificationAtRuntime) {
                            htmlCurrentDocument.DocumentNode.InnerHtml = htmlCurrentDocument.DocumentNode.InnerHtml.Replace(serverSideMatch, serverSideDevelopmentCode);
                        }
                    } else {
                        htmlCurrentDocument.DocumentNode.InsertBefore(htmlCurrentDocument.CreateTextNode(serverSideDevelopmentCode),
                            htmlCurrentDocument.DocumentNode.SelectSingleNode("/html"));
                    }
                }

                // This meta lists button handler names that the designer asks to have created. It
                // is removed whether or not it has a content attribute, so the stubs are requested
                // only once.
                htmlNode = htmlCurrentDocument.DocumentNode.SelectSingleNode("//meta[@name='ButtonInputsClickEventsToAdd']");
                if (htmlNode != null) {
                    string[] buttonNames = null;
                    // @name = item1, item2, item3, item4
                    if (htmlNode.Attributes["content"] != null) {
                        // The entries are split on commas without trimming. Each entry is used
                        // unchanged as the method name, so "btnOk_Click,btnCancel_Click" gives two
                        // empty handlers with exactly those names.
                        buttonNames = htmlNode.Attributes["content"].Value.Split(',');
                    }
                    htmlNode.Remove();
                    if (buttonNames != null) {
                        // Generated code will look like this:
                        // protected void item1_Click(object sender, EventArgs e) {
                        //
                        // }
                        //
                        // protected void item2_Click(object sender, EventArgs e) {
                        //
                        // }

                        string eventCodeGenerated = "";
                        foreach (string buttonName in buttonNames) {
                            eventCodeGenerated = eventCodeGenerated + Environment.NewLine +
                                "    protected void " + buttonName + "(object sender, EventArgs e) {" + Environment.NewLine +
                                "        " + Environment.NewLine + "    }" + Environment.NewLine;
                        }

                        string serverSideMatch = ProcessFormManager.GetScriptRunatServerContent(htmlCurrentDocument.DocumentNode.InnerHtml);
                        // With no server block yet, a new commented block holding the default
                        // comments followed by the stubs is placed before the html element.
                        if (String.IsNullOrEmpty(serverSideMatch)) {
                            string serverSideDevelopmentCode = "<!-- " + Environment.NewLine + "<script runat=\"server\">" +
                                ProcessFormManager.GetDefaultScriptRunatServerComments() + eventCodeGenerated +
                                "</script>" + Environment.NewLine + " -->" + Environment.NewLine;
                            HtmlNode newHtmlNode = htmlCurrentDocument.CreateTextNode(serverSideDevelopmentCode);
                            htmlCurrentDocument.DocumentNode.InsertBefore(newHtmlNode, htmlCurrentDocument.DocumentNode.SelectSingleNode("/html"));
                        } else {
                            // The stubs are spliced in just before the "</script>" that is
                            // followed only by whitespace and "-->". If that pattern is absent,
                            // Match.Index is 0 and the stubs land at the start of the block text.
                            Regex regex = new Regex(@"</script>([\s]*)(-->)");
                            int index = regex.Match(serverSideMatch).Index;
                            string codeBeforeClose = serverSideMatch.Substring(0, index);
                            string codeFromClose = serverSideMatch.Substring(index);
                            string updatedServerCode = codeBeforeClose + eventCodeGenerated + codeFromClose;
                            // Replace works on the serialized text, so every identical copy of the
                            // block is updated, and the document is re-parsed from the result.
                            htmlCurrentDocument.DocumentNode.InnerHtml = htmlCurrentDocument.DocumentNode.InnerHtml.Replace(serverSideMatch, updatedServerCode);
                        } 
                    }
                }
            } else if (referer.Equals("ASPNET")) {
                // Parse current html already saved and look for the runatserver section
                // if it exist, we update it, if it does not then we prepend new comments
                string runatScriptContent = ProcessFormManager.GetScriptRunatServerContent(htmlAlreadySaved);
                if (String.IsNullOrEmpty(runatScriptContent)) {
                    runatScriptContent = "<!-- " + Environment.NewLine + "<script runat=\"server\">" + Environment.NewLine +
                        "</script>" + Environment.NewLine + " -->" + Environment.NewLine;
                    // The empty block is inserted as text so that the Replace further down finds
                    // it and swaps in the posted code.
                    HtmlNode htmlNodeRunatScriptComments = htmlCurrentDocument.CreateTextNode();
                    htmlCurrentDocument.DocumentNode.InsertBefore(htmlNodeRunatScriptComments,
                        htmlCurrentDocument.DocumentNode.SelectSingleNode("/html"));
                    htmlNodeRunatScriptComments.InnerHtml = runatScriptContent;
                }
                string scriptCode = "<!-- " + Environment.NewLine + "<script runat=\"server\">" +
                    htmlAspNetContent + "</script>" + Environment.NewLine + " -->";

                // This fix a missing header problem (metadata to calculate Web path coming from the WFE)
                SetJQueryRuntimeMetaPath(pageController, htmlCurrentDocument);
                // When we update the 'Runat-Server' settings, we don't do any validation on the HTML code
                htmlAlreadySaved = htmlCurrentDocument.DocumentNode.InnerHtml;
                // Replace script content with the new script generated
                htmlAlreadySaved = htmlAlreadySaved.Replace(runatScriptContent, scriptCode);
            } else if (referer.Equals("JS")) {
                HtmlNode htmlNodeHead = htmlCurrentDocument.DocumentNode.SelectSingleNode("//head");
                if (htmlNodeHead != null) {
                    string jsCodeContentType = htmlJavaScriptContent.Contains("//@designtime") ? "text/javascript" : "text/plain";
                    htmlJavaScriptContent = ((!htmlJavaScriptContent.EndsWith(Environment.NewLine)) &&
                        (!htmlJavaScriptContent.EndsWith("\n"))) ? htmlJavaScriptContent + Environment.NewLine : htmlJavaScriptContent;
                    HtmlNode firstStyleNode;
                    // Only the user-defined jseditor script is replaced. Other scripts in the head
                    // stay. Without a head element the JavaScript post changes nothing, but the
                    // form is still saved.
                    htmlNode = htmlNodeHead.SelectSingleNode("script[@wfgclass='user-defined'][@jseditor]");
                    if (htmlNode != null) {
                        htmlNode.Remove();
                    }
                    htmlNode = htmlCurrentDocument.CreateTextNode("<script type=\"" + jsCodeContentType + "\" charset=\"utf-8\" " +
                        "wfgclass=\"user-defined\" jseditor=\"true\">" + htmlJavaScriptContent + "</script>");
                    firstStyleNode = htmlNodeHead.SelectSingleNode("style[not(@wfgclass)]");
                    if (firstStyleNode != null) {
                        htmlNodeHead.InsertBefore(htmlNode, firstStyleNode);
                    } else {
                        htmlNodeHead.AppendChild(htmlNode);
                    }
                }
                htmlAlreadySaved = htmlCurrentDocument.DocumentNode.InnerHtml;
            }

            // Save HTML_FORM
            if (referer.Equals("DESIGN") || referer.Equals("SOURCE")) {
                // This fix a missing header problem (metadata to calculate Web path coming from the WFE)
                SetJQueryRuntimeMetaPath(pageController, htmlCurrentDocument);
                // restore all comments previously discarded to prevent HTML Agility pack to remove them
                htmlAlreadySaved = ProcessFormManager.DecodeHtmlCommentsInScriptRunatServer(htmlCurrentDocument.DocumentNode.InnerHtml);
            }

            // Save HTML Content
            Helper.CreateProcessData(pageController, idProcess, "FORM_HTML", "Form", "FILE", true, false, htmlAlreadySaved, "text/html", "HTML Form", "html");

            // Only design saves can add or remove fields, so only they resync the action
            // parameters with the form's fields.
            if (referer.Equals("DESIGN")) {
                // Just for saving the html we must synchronize the actionparams with the fields available in the html
                SyncActionParamWithForm(pageController);
            }

            // Create the asp.net application containing this form
            ProcessFormManager pfm = new ProcessFormManager(idProcess, da, pageController.Settings);
            // The application is generated from the FORM_HTML just stored, so it must follow the
            // save above. Its output is the runtime page that later design saves read back.
            pfm.CreateApplication(pageController.Server.MapPath(WebformsHomePath));

            // Update X_PROCESS_DATE to track it has been changed
            pfm.UpdateProcessDate(idProcess, pageController.CurrentUserIdentity);
        }
    }
}
