/*
 * Passes workflow context data to an external ASPX web form and collects the results back through
 * a working folder on disk. ShowForm prepares a folder for one process and activity instance and
 * writes context.xml, session.xml, dataIN.xml and a copy named dataOUT.xml into it. It then writes
 * an HTML form that posts to the form template URL, with hidden fields that point back at that
 * folder. DoForm is reached later through the QUERY=EFORMASPX_DO_FORM link that ShowForm builds,
 * so ShowForm must have run for the folder first. DoForm reads the same three files back, copies
 * values from dataOUT.xml into the output parameters, saves result.xml and passes the resulting
 * XML to ApplicationPages.ApplicationComplete. On any failure, each method writes a labelled error
 * message and returns early.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using DalviVio.My.Data;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.IO;
using Selnotec.My.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Security;


namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds no state; both entry points are static and share data only through the files in the
    /// per-activity folder and through the PageController they are given.
    /// </summary>
    internal class EFormAspxPages
    {
        #region Constants

        /// <summary>
        /// Default location of the parameter row in form data. When it is in effect and no
        /// FORM_DATA file is given, ShowForm builds an empty NewDataSet/Table1 document instead of
        /// loading one.
        /// </summary>
        private const string DefaultParamsXPath = "NewDataSet/Table1";

        #endregion Constants


        #region Accessors

        /// <summary>
        /// Completes an activity after its web form has been filled in. It resolves the working
        /// folder from FOLDER_PATH and loads session.xml, dataOUT.xml and context.xml from it. It
        /// then writes form values into the context parameters and saves them as result.xml.
        /// Finally, it forwards the parameter XML and the session values to ApplicationComplete.
        /// </summary>
        public static void DoForm(PageController pageController)
        {
            // Missing or non-numeric instance ids fall back to 0 and are passed to
            // ApplicationComplete unchanged.
            var idProcessInst = pageController.GetInt32HttpParameter("WFGEN_ID_PROCESS_INST", 0);
            var idActivityInst = pageController.GetInt32HttpParameter("WFGEN_ID_ACTIVITY_INST", 0);

            string eFormPath;

            //Uncripted the folder name if necesary
            if (pageController.ApplicationSecurityEnableWebAppsSecureMode)
            {
                // When ApplicationSecurityEnableWebAppsSecureMode is on, FOLDER_PATH holds the
                // encoded relative name that ShowForm produced, such as "/Files/EFormAspx/x". It
                // is decoded with the same key, its slashes are turned into backslashes, and it is
                // appended to ApplicationDataPath, giving ApplicationDataPath +
                // "\Files\EFormAspx\x".
                eFormPath = CryptographyHelper.Decode(pageController.GetHttpParameter("FOLDER_PATH",
                                                                                      string.Empty),
                                                      pageController.
                                                          ApplicationSecurityEncryptionKey);
                eFormPath = pageController.ApplicationDataPath + eFormPath.Replace("/", "\\");
            }
            else
            {
                // Otherwise FOLDER_PATH is taken as sent, which is the folder path ShowForm
                // obtained from EFormAspxHelper.EFormPath and URL-encoded into the link.
                eFormPath = pageController.GetHttpParameter("FOLDER_PATH", string.Empty);
            }

            // On Windows, paths starting with "/" are virtual paths and are mapped to disk. Anything
            // else (and, elsewhere, a path starting with "/") is used as a physical path.
            var localPath = EFormAspxHelper.IsVirtualPath(eFormPath) ? pageController.MapPath(eFormPath) : eFormPath;

            // The containment check below runs only when EFormAspxApplicationFilesPath is
            // configured; with an empty setting, the resolved folder is used without it.
            var filesBasePath = pageController.EFormAspxApplicationFilesPath;

            if (!string.IsNullOrEmpty(filesBasePath))
            {
                // The base folder is mapped the same way as the form folder, so both sides of the
                // comparison are physical paths.
                var localBasePath = EFormAspxHelper.IsVirtualPath(filesBasePath) ? pageController.MapPath(filesBasePath) : filesBasePath;

                // A folder that resolves outside the files base path, for example through ".."
                // segments, is rejected before any file in it is read.
                if (!IsWithinFolder(localPath, localBasePath))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                     pageController.
                                                         GetLabel("ErrorDescriptionActionCompleteFailed"));
                    return;
                }
            }


            #region session.xml

            // session.xml is written by ShowForm, so a missing or malformed file means the folder
            // was not prepared by it. Any load error is reported and ends the request.
            var sessionDocument = new XmlDocument();

            try
            {
                sessionDocument.Load(localPath + "\\session.xml");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
                return;
            }
            // Initialized so that they are definitely assigned after the try block. All of them
            // are overwritten when the block succeeds.
            string sessionPath = null, sessionReplyTo = null, sessionLang = null, sessionEncType = null, 
                sessionParamsXPath = null, sessionProcessInstId = null, sessionUserDelegatorId = null, 
                backUrlSubmit = null, backTargetSubmit = null;
            // SelectSingleNode returns null for a missing element, and reading InnerText on it
            // raises NullReferenceException. All nine elements must therefore exist, even if
            // empty, or the whole session file is reported as not found. ShowForm writes each of
            // them.
            try
            {
                sessionPath = sessionDocument.SelectSingleNode("Session/Path").InnerText;
                sessionReplyTo = sessionDocument.SelectSingleNode("Session/ReplyTo").InnerText;
                sessionLang = sessionDocument.SelectSingleNode("Session/Lang").InnerText;
                sessionEncType = sessionDocument.SelectSingleNode("Session/EncType").InnerText;
                sessionParamsXPath = sessionDocument.SelectSingleNode("Session/ParamsXPath").InnerText;
                sessionProcessInstId = sessionDocument.SelectSingleNode("Session/FilterProcessId").InnerText;
                sessionUserDelegatorId = sessionDocument.SelectSingleNode("Session/IdUserDelegator").InnerText;
                backUrlSubmit = sessionDocument.SelectSingleNode("Session/BackUrlSubmit").InnerText;
                backTargetSubmit = sessionDocument.SelectSingleNode("Session/BackTargetSubmit").InnerText;
            }
            catch (NullReferenceException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     
								GetLabel(
"EFormAspxPagesDoFormSessionFileNotFound"), ex);
                
                return;
            }

            if (!String.IsNullOrEmpty(sessionReplyTo) && !sessionReplyTo.StartsWith("/"))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.GetLabel("EFormAspxPagesReplyToUrlInvalid"));
                return;
            }
            // Path holds the folder path that ShowForm recorded, and an empty value means the
            // session is incomplete.
            if (String.IsNullOrEmpty(sessionPath))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel("EFormAspxPagesDoFormSessionPathNotFound"));

                return;
            }

            #endregion session.xml


            #region dataOUT.xml

            // Kept in a variable because it is both loaded here and recorded below as the
            // FORM_DATA file reference.
            var dataOutPath = localPath + "\\dataOUT.xml";
            var dataOutDocument = new XmlDocument();

            try
            {
                dataOutDocument.Load(dataOutPath);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
                return;
            }

            #endregion dataOUT.xml


            #region context.xml

            // context.xml holds the parameter list that ShowForm received. Its names, types and
            // directions drive the copy loop below.
            var contextDocument = new XmlDocument();

            try
            {
                contextDocument.Load(localPath + "\\context.xml");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
                return;
            }

            var wfgCtxParams = new ContextParameters(contextDocument);

            // FORM_DATA is repointed at this folder's dataOUT.xml, so the completed activity
            // returns the edited data file rather than the original input. Its size comes from the
            // file on disk, and its modification time is set to the current UTC time.
            var dataFiles = (ContextFileReference)wfgCtxParams["FORM_DATA"].Value;

            if (dataFiles != null)
            {
                var file = new FileInfo(dataOutPath);

                dataFiles.Name = "dataOUT.xml";
                dataFiles.Path = dataOutPath;
                dataFiles.OriginalPath = dataOutPath;
                dataFiles.ContentType = "application/xml";
                dataFiles.Size = Convert.ToDouble(file.Length);
                dataFiles.DateLastModified = DateTime.UtcNow;
            }

            // Written back after the edits so the parameter collection holds the updated
            // reference.
            wfgCtxParams["FORM_DATA"].Value = dataFiles;

            // FORM_DATA has already been handled above, and input-only parameters keep the values
            // from context.xml. Every other parameter is filled from dataOUT.xml.
            foreach (ContextParameter item in wfgCtxParams)
            {
                if (item.Name == "FORM_DATA" || item.Direction == ContextParameter.Directions.InPut)
                {
                    continue;
                }

                // Lookups are tried in order: the name as an XPath from the document root, then
                // "NewDataSet" + name (this matches names that start with "/", so "/Table1/AMOUNT"
                // becomes "NewDataSet/Table1/AMOUNT"), then "NewDataSet/" + name.
                var variableNode = dataOutDocument.SelectSingleNode(item.Name) ??
                                   dataOutDocument.SelectSingleNode("NewDataSet" + item.Name) ??
                                   dataOutDocument.SelectSingleNode("NewDataSet/" + item.Name);

                if (variableNode == null)
                {
                    // As a last resort the name is looked up under the session's ParamsXPath. With
                    // "NewDataSet/Table1" and the name "AMOUNT", this gives
                    // "NewDataSet/Table1/AMOUNT".
                    variableNode = dataOutDocument.SelectSingleNode(sessionParamsXPath + "/" + item.Name);
                }

                // A parameter with no matching element reads as empty text. Strings therefore
                // become "", while numbers and dates become null below.
                var variableValue = variableNode !=null? variableNode.InnerText : string.Empty;
  
                // Strings take the element text exactly as found, including leading or trailing
                // whitespace.
                if (item.Type == typeof(string))
                {
                    item.Value = variableValue;
                    continue;
                }

                if (item.Type == typeof(double) || item.Type == typeof(double?))
                {
                    if (!string.IsNullOrEmpty(variableValue))
                    {
                        try
                        {
                            // Numbers are parsed with the invariant culture whatever the session
                            // language is, so "12.5" gives 12.5. This matches how ShowForm writes
                            // them out.
                            item.Value = Convert.ToDouble(variableValue, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (FormatException ex)
                        {
                            // The label's $$0 and $$1 placeholders receive the parameter name and
                            // the rejected text. Returning here leaves result.xml unwritten and
                            // the activity not completed.
                            pageController.
                                WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                  pageController.
                                                      GetLabel("EFormAspxPagesDoFormNumericFormatError").
                                                      Replace("$$0", item.Name).Replace("$$1", variableValue),
                                                  ex);
                            return;
                        }
                    }
                    else
                    {
                        item.Value = null;
                    }

                    continue;
                }

                if (item.Type == typeof(DateTime))
                {
                    if (!string.IsNullOrEmpty(variableValue))
                    {
                        try
                        {
                            // Dates are parsed in the culture named by the session's Lang. Text
                            // that carries "Z" or an offset, such as the "s" + "Z" format ShowForm
                            // writes, is converted to UTC. Text without a zone is kept as written
                            // with an unspecified kind.
                            item.Value = DateTime.Parse(variableValue,
                                                        new System.Globalization.CultureInfo(sessionLang),
                                                        System.Globalization.DateTimeStyles.AdjustToUniversal);
                        }
                        catch (FormatException ex)
                        {
                            // Only FormatException is handled here; the message again substitutes
                            // the parameter name and the raw text.
                            pageController.
                                WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                  pageController.
                                                      GetLabel("EFormAspxPagesDoFormDateFormatError").Replace(
                                                          "$$0", item.Name).Replace("$$1", variableValue), ex);
                            return;
                        }
                    }
                    else
                    {
                        item.Value = null;
                    }

                    continue;
                }

                // File parameters are updated in place, and their modification time is refreshed
                // even when the form left the element empty. Blank or whitespace-only text keeps
                // the existing reference unchanged apart from that timestamp.
                if (item.Type == typeof(ContextFileReference))
                {
                    var value = (ContextFileReference)item.Value;
                    value.DateLastModified = DateTime.UtcNow;

                    if (variableValue.Trim() != String.Empty)
                    {
                        // The element text is a file name relative to the working folder. ShowForm
                        // writes it that way when it copies input files in, so "scan.pdf" resolves
                        // to localPath + "\scan.pdf".
                        var filePath = localPath + "\\" + variableValue;

                        // The file is accepted only if it stays inside the working folder and
                        // exists. A value such as "..\other.pdf", or a file the form did not leave
                        // behind, clears every field of the reference and sets Size to 0.
                        if (IsWithinFolder(filePath, localPath) && File.Exists(filePath))
                        {
                            var file = new FileInfo(filePath);
                            value.Name = file.Name;
                            value.Size = Convert.ToDouble(file.Length);
                            value.ContentType = "application/octet-stream";
                            value.OriginalPath = filePath;
                            value.Path = filePath;
                        }
                        else
                        {
                            value.Name = null;
                            value.Size = 0;
                            value.ContentType = null;
                            value.OriginalPath = null;
                            value.Path = null;
                        }
                    }

                    item.Value = value;
                }
            }

            // Called once, after every value has been assigned and before the collection is saved.
            wfgCtxParams.Update();

            try
            {
                // result.xml sits next to the other session files. Completion is not attempted
                // when it cannot be written.
                wfgCtxParams.Save(localPath + "\\result.xml");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
                return;
            }

            #endregion context.xml
            

            // The session values saved by ShowForm are handed back together with the instance ids
            // from the query string. WFGEN_RESULT carries the parameter XML, taken before the
            // collection is disposed on the next line.
            var completeParams = new KeyedList
                                     {
                                         { "FILTER_PROCESSID", sessionProcessInstId },
                                         { "ID_USER_DELEGATOR", sessionUserDelegatorId },
                                         { "ID_PROCESS_INST", idProcessInst },
                                         { "ID_ACTIVITY_INST", idActivityInst },
                                         { "ID_APP_TYPE", string.Empty },
                                         { "BACKURL_SUBMIT", backUrlSubmit },
                                         { "BACKTARGET_SUBMIT", backTargetSubmit },
                                         { "ENCTYPE", sessionEncType },
                                         { "WFGEN_RESULT", wfgCtxParams.GetXml() }
                                     };

            wfgCtxParams.Dispose();

            // Control then passes to the shared completion logic, which receives everything it
            // needs in completeParams.
            ApplicationPages.ApplicationComplete(pageController, completeParams);
        }

        /// <summary>
        /// Starts a web form for an activity. It validates the workflow parameters and prepares a
        /// per-activity folder. It writes context.xml, session.xml and dataIN.xml there, with input
        /// parameter values merged into the form data, then copies dataIN.xml to dataOUT.xml. Last,
        /// it emits an HTML form aimed at FORM_URL whose hidden fields let the form write back to
        /// that folder and return through DoForm.
        /// </summary>
        public static void ShowForm(PageController pageController, KeyedList wfgParams)
        {
            string webPath;
            string formName = null;
            var defaultParams = false;
            XmlNode paramsNode;

            var idProcessInst = Convert.ToInt32(wfgParams["ID_PROCESS_INST"]);
            var idActivityInst = Convert.ToInt32(wfgParams["ID_ACTIVITY_INST"]);
            var replyTo = Convert.ToString(wfgParams["REPLY_TO"]);
            var encType = Convert.ToString(wfgParams["ENCTYPE"]);
            var lang = Convert.ToString(wfgParams["LANG"]);
            var timeZone = Convert.ToString(wfgParams["USER_TZ"]);
            var timeZoneInfo = Convert.ToString(wfgParams["USER_TZ_INFO"]);
            var wfgContext = Convert.ToString(wfgParams["WFGEN_CONTEXT"]);

            // The comparison is exact and case-sensitive. Only this encoding counts as an upload,
            // and that case is refused below, so only the WFGEN_CONTEXT string path continues.
            var formIsUploaded = encType == "multipart/form-data";

            var formParamsXPath = DefaultParamsXPath;

            // REPLY_TO must be empty or a path starting with "/". DoForm enforces the same rule on
            // the value saved in session.xml.
            if (!string.IsNullOrEmpty(replyTo) && !replyTo.StartsWith("/"))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.GetLabel("EFormAspxPagesReplyToUrlInvalid"));
                return;
            }

            ContextParameters wfgCtxParams;
            if (!formIsUploaded)
            {
                wfgCtxParams = new ContextParameters(wfgContext);
            }
            else
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel(
                                                         "EFormAspxPagesShowFormUploadNotImplemented"));
                return;
            }

            // form template URL
            if (!wfgCtxParams.Contains("FORM_URL"))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel(
                                                         "EFormAspxPagesShowFormFileTemplateNotFound"));
                return;
            }

            // This URL becomes the form's action attribute and is attribute-encoded when written
            // out.
            var formUrl = (string)wfgCtxParams["FORM_URL"].Value;

            if (string.IsNullOrEmpty(formUrl))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel("EFormAspxPagesShowFormFileTemplateNotSent"));
                return;
            }

            // form data file path
            if (!wfgCtxParams.Contains("FORM_DATA"))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel("EFormAspxPagesShowFormFileDataNotFound"));
                return;
            }

            // The data file path may be virtual or physical; a virtual path is mapped to disk
            // further down.
            var formInPath = ((ContextFileReference)wfgCtxParams["FORM_DATA"].Value).Path;

            // A PARAMS_XPATH parameter replaces the default location of the parameter row. It is
            // also stored in session.xml so DoForm uses the same location.
            if (wfgCtxParams.Contains("PARAMS_XPATH"))
            {
                formParamsXPath = (string)wfgCtxParams["PARAMS_XPATH"].Value;
            }

            // Without a data file, only the default XPath can be used, because only that shape can
            // be generated. For example, PARAMS_XPATH "Root/Data" with no FORM_DATA ends with an
            // error.
            if (string.IsNullOrEmpty(formInPath))
            {
                if (formParamsXPath.Equals(DefaultParamsXPath))
                {
                    defaultParams = true;
                }
                else
                {
                    pageController.
                        WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                          pageController.
                                              GetLabel("EFormAspxPagesParamsXPathWithoutFormData"));
                    return;
                }
            }


            // remove previous files if necesary
            if (pageController.EFormAspxPreviousFilesCleanUp)
            {
                // When EFormAspxPreviousFilesCleanUp is on, leftover temporary folders under the
                // files path are removed first, with the current UTC time passed as the reference.
                // A failure stops the start.
                try
                {
                    var path = pageController.EFormAspxApplicationFilesPath;
                    IOHelper.DeleteTemporalFolders(path, DateTime.UtcNow);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                     pageController.GetLabel("ErrorDescriptionActionStartFailed"),
                                                     ex);
                    return;
                }
            }

            // When ApplicationSecurityEnableWebAppsSecureMode is off, the folder for this process
            // and activity instance is computed and, if it exists, deleted with all its contents.
            // This keeps files from an earlier display of the same activity from being picked up
            // again. The step is skipped when the mode is on.
            if (!pageController.ApplicationSecurityEnableWebAppsSecureMode)
            {
                //Delete the directory 
                try
                {
                    webPath = EFormAspxHelper.EFormPath(pageController.Server, idProcessInst, idActivityInst, pageController.EFormAspxApplicationFilesPath, false);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                     pageController.
                                                         GetLabel("ErrorDescriptionActionStartFailed"), ex);
                    return;

                }

                //Convert file path 
                string file2Delete = EFormAspxHelper.IsVirtualPath(webPath) ? pageController.MapPath(webPath) : webPath;

                var directory2Delete = new DirectoryInfo(file2Delete);

                if (directory2Delete.Exists)
                {
                    try
                    {
                        directory2Delete.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                         pageController.
                                                             GetLabel("ErrorDescriptionActionStartFailed"), ex);
                        return;
                    }
                }
            }

            //Create the directory
            try
            {
                // This call also receives the ApplicationSecurityEnableWebAppsSecureMode setting.
                // The path it returns is the folder every file below is written into, and it is
                // recorded as Path in session.xml.
                webPath = EFormAspxHelper.EFormPath(pageController.Server, idProcessInst, idActivityInst, pageController.EFormAspxApplicationFilesPath, true, pageController.ApplicationSecurityEnableWebAppsSecureMode);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionStartFailed"), ex);
                return;
            }
            // Convert folder name into real path
            string localPath = EFormAspxHelper.IsVirtualPath(webPath) ? pageController.MapPath(webPath) : webPath;

            // convert path name into real path if necesary
            if (!String.IsNullOrEmpty(formInPath) && EFormAspxHelper.IsVirtualPath(formInPath))
            {
                // Mapping happens only for non-empty virtual paths, so an empty path stays empty
                // for the default-parameters case.
                formInPath = pageController.MapPath(formInPath);
            }

            // dataOUT.xml starts as a copy of dataIN.xml. The form is expected to write its
            // results there, and DoForm reads it back.
            var formOutPath = localPath + "\\dataOUT.xml";
            var formInPathTemp = localPath + "\\dataIN.xml";

            #region context.xml

            try
            {
                // The parameters are saved as received, before the loop below reads them, so
                // DoForm can later rebuild the same names, types and directions.
                wfgCtxParams.Save(localPath + "\\context.xml");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionStartFailed"), ex);
                return;
            }

            #endregion context.xml


            #region Session file

            // Every element DoForm reads from this document is appended here; removing one would
            // make DoForm report the session file as not found.
            var sessionDocument = new XmlDocument();
            var sessionNode = Helper.XmlCreateNode(sessionDocument, "Session", String.Empty, null);

            sessionDocument.AppendChild(sessionNode);
            // webPath still holds the folder path at this point. It is reassigned to the DoForm
            // URL only after session.xml is saved.
            Helper.XmlAppendNode(sessionDocument, sessionNode, "Path", webPath, null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "ReplyTo", replyTo, null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "Lang", lang, null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "EncType", encType, null);

            //Added to support user time zone
            Helper.XmlAppendNode(sessionDocument, sessionNode, "UserTimeZone", timeZone, null);
            // Appended empty so that, when USER_TZ_INFO parses as XML, its root element can be
            // imported under this element, which is sessionNode.LastChild at that moment. Text
            // that does not parse is ignored and leaves the element empty.
            Helper.XmlAppendNode(sessionDocument, sessionNode, "UserTimeZoneInfo", string.Empty, null);

            if (!string.IsNullOrEmpty(timeZoneInfo))
            {
                try
                {
                    var docUTZ = new XmlDocument();
                    docUTZ.LoadXml(timeZoneInfo);

                    if (docUTZ.DocumentElement != null)
                    {
                        sessionNode.LastChild.AppendChild(sessionDocument.ImportNode(docUTZ.DocumentElement, true));
                    }
                }
                catch
                {
                }
            }

            Helper.XmlAppendNode(sessionDocument, sessionNode, "ParamsXPath", formParamsXPath, null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "FilterProcessId",
                                 Convert.ToString(wfgParams["FILTER_PROCESSID"]), null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "IdUserDelegator",
                                 Convert.ToString(wfgParams["ID_USER_DELEGATOR"]), null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "BackUrlSubmit",
                                 Convert.ToString(wfgParams["BACKURL_SUBMIT"]), null);
            Helper.XmlAppendNode(sessionDocument, sessionNode, "BackTargetSubmit",
                                 Convert.ToString(wfgParams["BACKTARGET_SUBMIT"]), null);

            try
            {
                // A folder without session.xml cannot be completed by DoForm, so a save failure
                // stops the start here.
                sessionDocument.Save(localPath + "\\session.xml");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionStartFailed"), ex);
                return;
            }

            if (!pageController.ApplicationSecurityEnableWebAppsSecureMode)
            {
                // webPath is reused as the DoForm link: SCRIPT_NAME plus a query carrying the
                // URL-encoded folder path, both instance ids and the delegator id.
                webPath = pageController.Request.ServerVariables.Get("SCRIPT_NAME") +
                               "?QUERY=EFORMASPX_DO_FORM&FOLDER_PATH=" + HttpUtility.UrlEncode(webPath) +
                               "&WFGEN_ID_PROCESS_INST=" + idProcessInst.ToString() + "&WFGEN_ID_ACTIVITY_INST=" +
                               idActivityInst.ToString() + "&ID_USER_DELEGATOR=" +
                               Convert.ToString(wfgParams["ID_USER_DELEGATOR"]);
            }
            else
            {
                // In this mode the folder is sent as a relative name: everything from
                // "\Files\EFormAspx\" onward, with slashes turned forward. For example,
                // "D:\app\Files\EFormAspx\12_34" gives "/Files/EFormAspx/12_34". localPath must
                // contain that segment (matched without regard to case). DoForm rebuilds the
                // folder by prefixing ApplicationDataPath.
                formName = localPath.Substring(localPath.IndexOf("\\Files\\EFormAspx\\", StringComparison.InvariantCultureIgnoreCase)).Replace("\\", "/");
                webPath = pageController.Request.ServerVariables.Get("SCRIPT_NAME") +
                          "?QUERY=EFORMASPX_DO_FORM&FOLDER_PATH=" +
                          HttpUtility.UrlEncode(CryptographyHelper.Encode(formName, pageController.ApplicationSecurityEncryptionKey)) +
                          "&WFGEN_ID_PROCESS_INST=" + idProcessInst.ToString() + "&WFGEN_ID_ACTIVITY_INST=" +
                          idActivityInst.ToString() + "&ID_USER_DELEGATOR=" +
                          Convert.ToString(wfgParams["ID_USER_DELEGATOR"]);
            }


            #endregion

            #region dataIN.xml

            var formInDocument = new XmlDocument();

            if (!defaultParams)
            {
                try
                {
                    // The supplied data file must be well-formed XML. Its load errors are reported
                    // as invalid form data.
                    formInDocument.Load(formInPath);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                     pageController.
                                                         GetLabel("EFormAspxPagesInvalidFormData"), ex);
                    return;
                }
            }
            else
            {
                // Builds a utf-8 document of the form <NewDataSet><Table1/></NewDataSet>, with the
                // declaration inserted ahead of the root element, so the default XPath always
                // finds its node.
                var node = Helper.XmlCreateNode(formInDocument, "NewDataSet", String.Empty, null);
                formInDocument.AppendChild(node);
                Helper.XmlAppendNode(formInDocument, node, "Table1", String.Empty, null);

                var declaration = formInDocument.CreateXmlDeclaration("1.0", "utf-8", null);

                formInDocument.InsertBefore(declaration, node);
            }


            // Reached when PARAMS_XPATH was supplied as an empty string together with a data file.
            if (string.IsNullOrEmpty(formParamsXPath))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                 pageController.
                                                     GetLabel("EFormAspxPagesParamsXPathEmpty"));
                return;
            }

            // A custom XPath must be valid syntax and select an existing node in the supplied
            // data; otherwise the form is not shown.
            if (!formParamsXPath.Equals(DefaultParamsXPath))
            {
                try
                {
                    paramsNode = formInDocument.SelectSingleNode(formParamsXPath);
                }
                catch (Exception ex)
                {
                    pageController.
                        WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                          pageController.
                                              GetLabel("EFormAspxPagesParamsXPathInvalidXPath"),
                                          ex);
                    return;
                }

                if (paramsNode == null)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                     pageController.
                                                         GetLabel("EFormAspxPagesParamsXPathNotInFormData"));
                    return;
                }
            }
            else if (!defaultParams)
            {
                // The default XPath with a caller-supplied file requires that file to contain
                // NewDataSet/Table1. The generated skeleton always does, so it skips this check.
                paramsNode = formInDocument.SelectSingleNode(DefaultParamsXPath);

                if (paramsNode == null)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("EFormAspxPagesApplicationError"),
                                                     pageController.
                                                         GetLabel("EFormAspxPagesNoParamsXPathButCustomFormData"));
                    return;
                }
            }

            // Only values flowing into the form are written. The three control parameters and
            // output-only parameters are skipped.
            foreach (ContextParameter item in wfgCtxParams)
            {
                if (item.Name == "FORM_DATA" || item.Name == "FORM_URL"
                    || item.Name == "PARAMS_XPATH" || item.Direction == ContextParameter.Directions.OutPut)
                {
                    continue;
                }

                // Lookup order is the name from the root, then "NewDataSet/" + name, then
                // "NewDataSet" + name, then the parameter row. DoForm tries the two NewDataSet
                // forms in the opposite order.
                var variableNode = formInDocument.SelectSingleNode(item.Name) ??
                                   formInDocument.SelectSingleNode("NewDataSet/" + item.Name);

                if (variableNode == null)
                {
                    variableNode = formInDocument.SelectSingleNode("NewDataSet" + item.Name);
                }

                if (variableNode == null)
                {
                    variableNode = formInDocument.SelectSingleNode(formParamsXPath + "/" + item.Name);
                }

                // These can add elements to various paths in the Activity XML
                if (variableNode == null && !item.Name.Contains("/"))
                {
                    // A simple name not found anywhere gets a new empty element under the
                    // parameter row. Names containing "/" are not created and are skipped when
                    // missing.
                    var newNode = formInDocument.CreateNode(XmlNodeType.Element, item.Name, "");
                    formInDocument.SelectSingleNode(formParamsXPath).AppendChild(newNode);
                    variableNode = newNode;
                }

                if (variableNode != null)
                {
                    if (item.Type == typeof(string))
                    {
                        // A string with a value overwrites the element text. Without a value, the
                        // element is removed only when the EFormAspxAcceptEmptyInputTextParam app
                        // setting is exactly "Y"; otherwise it is left as found.
                        if (item.HasValue)
                        {
                            variableNode.InnerText = Convert.ToString(item.Value);
                        }
                        else if (System.Configuration.ConfigurationManager.AppSettings["EFormAspxAcceptEmptyInputTextParam"] == "Y")
                        {
                            variableNode.ParentNode.RemoveChild(variableNode);
                        }
                    }
                    else if (item.Type == typeof(double) || item.Type == typeof(double?))
                    {
                        if (item.HasValue)
                        {
                            // Numbers are written with the invariant culture, so 1234.5 becomes
                            // "1234.5", which DoForm parses back the same way. A null number
                            // removes the element.
                            variableNode.InnerText = ((System.Nullable<double>)item.Value).Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            variableNode.ParentNode.RemoveChild(variableNode);
                        }
                    }
                    else if (item.Type == typeof(DateTime))
                    {
                        if (item.HasValue)
                        {
                            // The value is formatted through its string form, re-parsed in the
                            // current culture and written as sortable "s" text with "Z" appended
                            // whatever its kind. A time of 14:30:05.7 is written as "…T14:30:05Z",
                            // dropping the fraction. A null date removes the element.
                            variableNode.InnerText = DateTime.Parse(item.Value.ToString()).ToString("s") + "Z";
                        }
                        else
                        {
                            variableNode.ParentNode.RemoveChild(variableNode);
                        }
                    }
                    else if (item.Type == typeof(ContextFileReference))
                    {
                        if (item.HasValue)
                        {
                            // The referenced file is copied into the working folder under its own
                            // name, after the last backslash, overwriting any file with that name.
                            // The element receives just that name, so "C:\store\scan.pdf" becomes
                            // "scan.pdf", which DoForm resolves against the folder. A reference
                            // without a path leaves the element unchanged.
                            var file = (ContextFileReference)item.Value;

                            if (!String.IsNullOrEmpty(file.Path))
                            {
                                try
                                {
                                    File.Copy(file.Path,
                                              localPath + "\\" +
                                              file.Path.Substring(file.Path.LastIndexOf('\\') + 1), true);
                                }
                                catch (Exception ex)
                                {
                                    pageController.WriteErrorMessage(
                                        pageController.GetLabel("ErrorTitleEFormAspx"),
                                        pageController.
                                            GetLabel("ErrorDescriptionActionStartFailed"), ex);
                                    return;
                                }

                                variableNode.InnerText = file.Path.Substring(file.Path.LastIndexOf('\\') + 1);
                            }
                        }
                    }
                }

            }

            // Released here because nothing below reads the parameters again.
            wfgCtxParams.Dispose();

            try
            {
                // dataIN.xml is saved first and then copied over dataOUT.xml. The old dataOUT.xml
                // is deleted beforehand because File.Copy without overwrite fails when the target
                // exists.
                formInDocument.Save(formInPathTemp);

                if (File.Exists(formOutPath))
                {
                    File.Delete(formOutPath);
                }

                File.Copy(formInPathTemp, formOutPath);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleEFormAspx"),
                                                 pageController.
                                                     GetLabel("ErrorDescriptionActionStartFailed"), ex);
                return;
            }

            #endregion dataIN.xml


            // The form is opened with FORM_URL as its action. The hidden fields are registered on
            // the controller, and the form is then closed.
            pageController.
                Write("<form method=\"post\" id=\"FORM_STARTAPP\" name=\"FORM_STARTAPP\" action=\"" +
                      HttpUtility.HtmlAttributeEncode(formUrl) + "\">");


            // WFGEN_REPLY_TO receives the DoForm link built above, not the REPLY_TO parameter.
            // When ApplicationSecurityEnableWebAppsSecureMode is off, the physical folder paths
            // are sent as they are.
            if (!pageController.ApplicationSecurityEnableWebAppsSecureMode)
            {
                pageController.RegisterHiddenField("WFGEN_INSTANCE_PATH", formOutPath);
                pageController.RegisterHiddenField("WFGEN_REPLY_TO", webPath);
                pageController.RegisterHiddenField("WFGEN_STORAGE_PATH", localPath);
                pageController.RegisterHiddenField("WFGEN_LANG", lang);
                pageController.RegisterHiddenField("WFGEN_USER_TZ", timeZone);
                pageController.RegisterHiddenField("WFGEN_USER_TZ_INFO", timeZoneInfo);
                pageController.RegisterHiddenField("WFGEN_PARAMS_XPATH", formParamsXPath);
            }
            else
            {
                // In this mode, the instance path, reply link, storage path and time zone details
                // are encoded with the application key. The language, time zone name and params
                // XPath are still sent as plain text.
                pageController.RegisterHiddenField("WFGEN_INSTANCE_PATH", CryptographyHelper.Encode(formName + "/dataOUT.xml", pageController.ApplicationSecurityEncryptionKey));
                pageController.RegisterHiddenField("WFGEN_REPLY_TO", CryptographyHelper.Encode(webPath, pageController.ApplicationSecurityEncryptionKey));
                pageController.RegisterHiddenField("WFGEN_STORAGE_PATH", CryptographyHelper.Encode(formName, pageController.ApplicationSecurityEncryptionKey));
                pageController.RegisterHiddenField("WFGEN_LANG", lang);
                pageController.RegisterHiddenField("WFGEN_USER_TZ", timeZone);
                pageController.RegisterHiddenField("WFGEN_USER_TZ_INFO", CryptographyHelper.Encode(timeZoneInfo, pageController.ApplicationSecurityEncryptionKey));
                pageController.RegisterHiddenField("WFGEN_PARAMS_XPATH", formParamsXPath);
            }

            pageController.Write("</form>");
        }

        /// <summary>
        /// Both paths are made absolute with Path.GetFullPath, which resolves ".." and relative
        /// segments. Trailing separators are trimmed and one separator is appended before a
        /// case-insensitive prefix test. With base "C:\a\b", the path "C:\a\b\x" passes and
        /// "C:\a\bc" fails, while the base itself counts as inside. Any exception while resolving,
        /// such as invalid characters, yields false.
        /// </summary>
        private static bool IsWithinFolder(string path, string baseFolder)
        {
            try
            {
                var fullBase = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Accessors
    }
}
