/*
 * Edits a process's stored XPDL workflow definition and writes the pages that print its canvas.
 * WfCanvas_SaveActivity reads request parameters and loads the XPDL through
 * ProcessWorkflowsManager. It then adds an Activity element, removes one together with its
 * transitions, or renames one and repoints its transitions, and writes the whole document back.
 * Afterwards it emits a self-submitting redirect form and a script that notifies the opener
 * window. ToXPathLiteral quotes activity names for the XPath predicates used by remove and update.
 * WfCanvas_PrintFlashFrame and WfCanvas_PrintFlash write HTML that frames or embeds a print movie,
 * passing it the process id, scale values and canvas size.
 */
using Selnotec.My.Collections;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowFlashPages
    {
        /// <summary>
        /// Builds an XPath 1.0 string literal, which has no escape sequence inside quotes. A value
        /// with no apostrophe goes in single quotes, e.g. Review becomes 'Review'. With an
        /// apostrophe but no double quote it goes in double quotes. With both it is split into a
        /// concat call: O'Neil "x" becomes concat('O',"'",'Neil "x"'). An empty value gives ''.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            // Each apostrophe closes the current single-quoted piece, inserts a double-quoted
            // apostrophe, and opens a new single-quoted piece.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Handles one save request from the canvas. The ADD_ACTIVITY, REMOVE_ACTIVITY and
        /// UPDATE_ACTIVITY flags are tested in that order against one loaded document, and the
        /// result is stored once with SetXpdl. The response is then written: hidden fields go into
        /// a redirect form that posts back to the same script, and a script calls back into the
        /// opener window before submitting that form.
        /// </summary>
        public static void WfCanvas_SaveActivity(PageController pageController)
        {
            string strActivityName = null;
            string strOldActivityName = null;
            string strIDAssignType = null;
            string strDescription = null;
            string strIDActivityType = null;
            string strXpdl = null;
            string strParticipant = null;
            string strTabDisplay = null;
            string strIdExecType = null;
            string strSubProcess = null;
            string strSortBy = null;
            int intIDProcess = 0;
            int intIDActivity = 0;
            int intSubProcessVersion = 0;
            bool blnAddActivity = false;
            bool blnRemoveActivity = false;
            bool blnUpdateActivity = false;
            bool blnClose = false;
            bool elementFound = false;

            // Attribute list passed to Helper.AddXmlElement. It is replaced with a new KeyedList
            // before each element, so attributes of one element are not carried into the next.
            KeyedList oPropertyList = null;


            // XML Nodes to use for modifying XML.
            XmlNode oActivity = null;
            XmlNode oItem = null;
            XmlNode oExtAttributes = null;

            // XML Document
            XmlDocument oXmlDoc = null;

            // XPDL Manager
            ProcessWorkflowsManager processWorkflowsManager = null;

            // Used to process the xpath selections
            XmlNamespaceManager manager;


            // Integer parameters default to -1 and text parameters to an empty string when absent.
            intIDProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            strActivityName = pageController.GetHttpParameter("ACTIVITY_NAME", string.Empty);
            strParticipant = pageController.GetHttpParameter("ID_PARTICIPANT", string.Empty);
            intIDActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            strIDActivityType = pageController.GetHttpParameter("ID_ACTIVITY_TYPE", string.Empty);
            // Only the exact value "Y" sets a flag; anything else, including "y", leaves it false.
            blnAddActivity = (pageController.GetHttpParameter("ADD_ACTIVITY", "N") == "Y");
            blnRemoveActivity = (pageController.GetHttpParameter("REMOVE_ACTIVITY", "N") == "Y");
            blnUpdateActivity = (pageController.GetHttpParameter("UPDATE_ACTIVITY", "N") == "Y");
            blnClose = (pageController.GetHttpParameter("CLOSE", "N") == "Y");
            strOldActivityName = pageController.GetHttpParameter("OLD_ACTIVITYNAME", string.Empty);
            strDescription = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
            strIDAssignType = pageController.GetHttpParameter("ID_ASSIGN_TYPE", string.Empty);
            strTabDisplay = pageController.GetHttpParameter("TAB_DISPLAY", string.Empty);
            strIdExecType = pageController.GetHttpParameter("ID_EXEC_TYPE", string.Empty);
            strSubProcess = pageController.GetHttpParameter("SUBPROCESS", string.Empty);
            // A SUBPROCESS_VERSION of -1, which is also the default, means no Version attribute is
            // written on the SubFlow element.
            intSubProcessVersion = pageController.GetInt32HttpParameter("SUBPROCESS_VERSION", -1);
            strSortBy = pageController.GetHttpParameter("SORTBY", string.Empty);

            processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);


            // Load the XML file
            oXmlDoc = new XmlDocument();
            oPropertyList = new KeyedList();

            // Every XPath below uses the xp prefix, because in XPath 1.0 an unprefixed step
            // matches only elements in no namespace, and XPDL elements live in this namespace.
            manager = new XmlNamespaceManager(oXmlDoc.NameTable);
            manager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // When the process has no stored XPDL, nothing is edited or saved, but the redirect
            // page below is still written.
            strXpdl = processWorkflowsManager.GetXpdl(intIDProcess);

            if (!string.IsNullOrEmpty(strXpdl))
            {
                oXmlDoc.LoadXml(strXpdl);

                //Node[1] is the document Xpdl node
                oItem = oXmlDoc.DocumentElement;

                //ADD ACTIVITY

                if (blnAddActivity)
                {
                    // The new Activity is appended under the first Activities element of the first
                    // WorkflowProcess. Its Id attribute is the activity name, and that name is
                    // what transitions refer to in From and To.
                    oItem = oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities", manager);
                    oPropertyList.Add("Id", strActivityName);
                    oActivity = Helper.AddXmlElement(oXmlDoc, oItem, "Activity", string.Empty, oPropertyList);

                    // Comparisons of the activity type and execution type are exact and
                    // case-sensitive.
                    if (strIDActivityType.Equals("ROUTE"))
                    {
                        // A route activity gets an empty Route element and a SYSTEM performer, and
                        // the submitted participant is ignored.
                        Helper.AddXmlElement(oXmlDoc, oActivity, "Route", null, null);
                        Helper.AddXmlElement(oXmlDoc, oActivity, "Performer", "SYSTEM", null);
                    }
                    else if (strIdExecType.Equals("SYNCHR") || strIdExecType.Equals("ASYNCHR"))
                    {
                        strParticipant = "SYSTEM";

                        oExtAttributes = Helper.AddXmlElement(oXmlDoc, oActivity, "Implementation", string.Empty, null);
                        oPropertyList = new KeyedList();
                        oPropertyList.Add("Id", strSubProcess);
                        oPropertyList.Add("Execution", strIdExecType);

                        if (intSubProcessVersion != -1)
                        {
                            oPropertyList.Add("Version", intSubProcessVersion);
                        }

                        // Gives Implementation a SubFlow child whose Id is the SUBPROCESS
                        // parameter and whose Execution is SYNCHR or ASYNCHR.
                        oExtAttributes = Helper.AddXmlElement(oXmlDoc, oExtAttributes, "SubFlow", string.Empty, oPropertyList);

                    }
                    else
                    {
                        // ID_PARTICIPANT is parsed as an integer id and stored as the
                        // participant's name. An empty or non-numeric value makes Convert.ToInt32
                        // throw FormatException, and then nothing is saved.
                        Helper.AddXmlElement(oXmlDoc, oActivity, "Performer", processWorkflowsManager.GetParticipantName(Convert.ToInt32(strParticipant)), null);
                    }

                    // The description is stored HTML-encoded, e.g. a < b is stored as the text a
                    // &lt; b, and an empty description stays empty.
                    Helper.AddXmlElement(oXmlDoc, oActivity, "Description", !string.IsNullOrEmpty(strDescription) ? pageController.Server.HtmlEncode(strDescription) : string.Empty, null);
                    oExtAttributes = Helper.AddXmlElement(oXmlDoc, oActivity, "ExtendedAttributes", string.Empty, null);

                    //the following extended attributes are needed by the wf canvas request    
                    oPropertyList = new KeyedList();
                    // xPos and yPos start with empty values. The update block below never changes
                    // them; it rewrites only AssignType.
                    oPropertyList.Add("Name", "xPos");
                    oPropertyList.Add("Value", string.Empty);
                    Helper.AddXmlElement(oXmlDoc, oExtAttributes, "ExtendedAttribute", string.Empty, oPropertyList);

                    oPropertyList = new KeyedList();
                    oPropertyList.Add("Name", "yPos");
                    oPropertyList.Add("Value", string.Empty);
                    Helper.AddXmlElement(oXmlDoc, oExtAttributes, "ExtendedAttribute", string.Empty, oPropertyList);

                    oPropertyList = new KeyedList();
                    oPropertyList.Add("Name", "AssignType");
                    oPropertyList.Add("Value", strIDAssignType);
                    Helper.AddXmlElement(oXmlDoc, oExtAttributes, "ExtendedAttribute", string.Empty, oPropertyList);

                }

                if (blnRemoveActivity)
                {
                    // The activity is found by its Id using the quoted name, so names containing
                    // quotes still form a valid predicate.
                    oActivity = oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(strActivityName) + "]", manager);
                    oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities", manager).RemoveChild(oActivity);

                    //remove transitions associated with an activity
                    oItem = oXmlDoc.DocumentElement;
                    // Once the activity is removed, every transition that starts or ends at it is
                    // dropped as well.
                    oItem = oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", manager);
                    elementFound = false;

                    // The child list is copied with ToList first, because XmlNodeList is live and
                    // removing nodes while enumerating it directly would skip siblings.
                    foreach (XmlNode oNode in oItem.ChildNodes.Cast<XmlNode>().ToList())
                    {
                        // A single From or To attribute equal to the removed name is enough to
                        // drop the node. The flag is cleared and the attribute loop is left at
                        // once, because the node is already gone. Removing B from A→B, B→C and C→D
                        // leaves only C→D.
                        foreach (XmlAttribute oAttr in oNode.Attributes)
                        {
                            if (oAttr.Name.Equals("From") && oAttr.Value.Equals(strActivityName))
                            {
                                elementFound = true;
                            }

                            if (oAttr.Name.Equals("To") && oAttr.Value.Equals(strActivityName))
                            {
                                elementFound = true;
                            }

                            if (elementFound)
                            {
                                oItem.RemoveChild(oNode);
                                elementFound = false;
                                break;
                            }
                        }
                    }
                }

                //UPDATE ACTIVITY
                if (blnUpdateActivity)
                {
                    // The activity is looked up by its old name, because the Id has not been
                    // renamed yet.
                    oItem = oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(strOldActivityName) + "]", manager);


                    // When no activity has the old name, the activity is left as it is, but the
                    // transition renaming below still runs.
                    if (oItem != null)
                    {
                        foreach (XmlAttribute oAttr in oItem.Attributes)
                        {
                            if (oAttr.Name.Equals("Id") && oAttr.Value.Equals(strOldActivityName))
                            {
                                // Renaming the Id attribute changes the name transitions must use;
                                // they are brought into line after this block.
                                oAttr.Value = strActivityName;

                                // Synchronous and asynchronous subflow activities are performed by
                                // SYSTEM and keep no Performer element, so only the participant
                                // value reported back to the opener is set. Route activities keep
                                // their SYSTEM performer. Other types look up the participant name
                                // from its numeric id.
                                if (strIdExecType.Equals("SYNCHR") || strIdExecType.Equals("ASYNCHR"))
                                {
                                    strParticipant = "SYSTEM";
                                }
                                else if (!strIDActivityType.Equals("ROUTE"))
                                {
                                    // Assumes an existing Performer element, which the add block
                                    // writes for non-subflow, non-route activities.
                                    oItem.SelectSingleNode("xp:Performer", manager).InnerText = processWorkflowsManager.GetParticipantName(Convert.ToInt32(strParticipant));
                                }

                                // Rewrites the existing Description element with the same HTML
                                // encoding used on add.
                                oItem.SelectSingleNode("xp:Description", manager).InnerText = !string.IsNullOrEmpty(strDescription) ? pageController.Server.HtmlEncode(strDescription) : string.Empty;

                                // Only the ExtendedAttribute whose Name is AssignType is changed;
                                // xPos and yPos keep their values.
                                foreach (XmlNode oXmlNode in oItem.SelectSingleNode("xp:ExtendedAttributes", manager).ChildNodes)
                                {
                                    foreach (XmlAttribute oAttribute in oXmlNode.Attributes)
                                    {
                                        if (oAttribute.Name.Equals("Name") && oAttribute.Value.Equals("AssignType"))
                                        {
                                            // This writes the Value attribute of the element whose
                                            // Name attribute is AssignType.
                                            oXmlNode.Attributes["Value"].Value = strIDAssignType;
                                        }
                                    }
                                }
                            }
                        }

                    }

                    //change all associated transitions 
                    oItem = oXmlDoc.DocumentElement;
                    // Repoints every transition end that used the old name. With B renamed to B2,
                    // A→B becomes A→B2, and a self-loop B→B has both ends changed.
                    oItem = oItem.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", manager);

                    foreach (XmlNode oXmlNode in oItem.ChildNodes)
                    {
                        foreach (XmlAttribute oAttr in oXmlNode.Attributes)
                        {
                            if (oAttr.Name.Equals("From") && oAttr.Value.Equals(strOldActivityName))
                            {
                                oAttr.Value = strActivityName;
                            }

                            if (oAttr.Name.Equals("To") && oAttr.Value.Equals(strOldActivityName))
                            {
                                oAttr.Value = strActivityName;
                            }
                        }
                    }

                }

                // The whole document is serialized and stored. If no action flag was set, the
                // loaded XPDL is stored back unchanged.
                processWorkflowsManager.SetXpdl(intIDProcess, oXmlDoc.OuterXml);

            }

            pageController.BuildHtmlHeader(string.Empty, true);
            //Construct the redirect form which needs to send some query
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
            // Removing sends the form to the process list; adding or updating sends it to
            // TAB_DISPLAY, or to the process form when that is empty. With no action flag set, no
            // QUERY field is written.
            if (blnRemoveActivity || blnAddActivity || blnUpdateActivity)
            {
                if (blnRemoveActivity)
                    pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
                else
                    pageController.RegisterHiddenField("QUERY", strTabDisplay != string.Empty ? strTabDisplay : "PROCESS_WORKFLOW_FORM");
            }
            // These fields carry the sort order, ids and view through the redirect, so the next
            // page keeps the same context.
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ID_PROCESS", intIDProcess);
            pageController.RegisterHiddenField("ID_ACTIVITY", intIDActivity);
            pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));

            pageController.Write("</form>");

            //Execute the redirect script
            pageController.Write("<script type=\"text/javascript\">");

            // Except after a removal, the opener's addNewActivity is called with 'true', the new
            // name, the participant, the old name and a single space. Each value is
            // JavaScript-string-encoded because it is placed inside a single-quoted literal.
            if (!blnRemoveActivity)
            {
                pageController.Write("if(window.opener!=null)");
                pageController.Write("{");
                pageController.Write("  if(window.opener.addNewActivity!=null)");
                pageController.Write("  {");
                pageController.Write("      window.opener.addNewActivity('true','" + HttpUtility.JavaScriptStringEncode(strActivityName) + "','" + HttpUtility.JavaScriptStringEncode(strParticipant) + "','" + HttpUtility.JavaScriptStringEncode(strOldActivityName) + "',' ');");
                pageController.Write("  }");
                pageController.Write("}");

            }

            // When the opener has no addNewActivity, refreshPage is called instead. After a
            // removal from an opener that does have addNewActivity, neither function is called.
            pageController.Write("if(window.opener!=null)");
            pageController.Write("{");
            pageController.Write("  if(window.opener.addNewActivity==null)");
            pageController.Write("  {");
            pageController.Write("      if(window.opener.refreshPage!=null)");
            pageController.Write("      {");
            pageController.Write("          window.opener.refreshPage();");
            pageController.Write("      }");
            pageController.Write("  }");
            pageController.Write("}");

            // The redirect form is submitted only after the opener has been notified.
            pageController.Write("document.getElementById('FORM_REDIR').submit();");

            // With CLOSE=Y, window.close follows the submit call in the same script.
            if (blnClose)
            {
                pageController.Write("window.close();");
            }
            pageController.Write("</script>");

            pageController.Write("</body>");
            pageController.Write("</html>");

        }

        /// <summary>
        /// Writes a page whose iframe loads this same script with the print query. The process id,
        /// fixed scale values and canvas size are passed on as request parameters.
        /// </summary>
        public static void WfCanvas_PrintFlashFrame(PageController pageController)
        {
            string strCanvasHeight = null;
            string strCanvasWidth = null;
            int intIDProcess = 0;
            int intXScale = 0;
            int intYScale = 0;
            int intRandomTimestamp = 0;

            intIDProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            strCanvasWidth = pageController.GetHttpParameter("CANVAS_WIDTH", string.Empty);
            strCanvasHeight = pageController.GetHttpParameter("CANVAS_HEIGHT", string.Empty);

            // Fixed values that are sent as XSCALE and YSCALE in the iframe URL.
            intXScale = 598;
            intYScale = 846;
            // Random.Next has an exclusive upper bound, so D ranges from 1000 to 9999. It changes
            // the request URL between requests, so a cached response to an earlier URL is not
            // matched.
            intRandomTimestamp = new Random().Next(1000, 10000);

            pageController.Write("<html>");
            pageController.Write("<head>");
            pageController.Write("<title>WfCanvas_Print_FrameSet</title>");
            pageController.Write("</head>");
            pageController.Write("<body>");
            pageController.Write("<table width=\"100%\" height=\"85%\"> ");
            pageController.Write("<tr>");
            pageController.Write("<td width=\"100%\" height=\"100%\">");
            pageController.Write("<center>");
            // The embedded export URL is not escaped, so its & separators make ID_PROCESS, XSCALE,
            // YSCALE, PRINT, CANVAS_WIDTH, CANVAS_HEIGHT and D top-level parameters of the iframe
            // request. XPDLPATH ends at the first &. The file name is the part of ScriptPath after
            // the last slash, e.g. /app/admin/page.aspx gives page.aspx. Only the canvas sizes
            // come from the request as text, so only they are URI-escaped.
            pageController.Write("<IFRAME ID=\"PRINTCLIP\" FRAMEBORDER=\"1\" width=\"640\" height=\"500\" SCROLLING=\"YES\" SRC=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_PRINT_FLASH&XPDLPATH=admin/" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf(Convert.ToChar("/")) + 1) + "?QUERY=PROCESS_EXPORT_XPDL&ID_PROCESS=" + intIDProcess + "&XSCALE=" + intXScale + "&YSCALE=" + intYScale + "&PRINT=YES&CANVAS_WIDTH=" + Uri.EscapeDataString(strCanvasWidth) + "&CANVAS_HEIGHT=" + Uri.EscapeDataString(strCanvasHeight) + "&D=" + intRandomTimestamp + "\"></IFRAME>");
            pageController.Write("</center>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</center>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Writes a page that embeds the print movie and, after load, passes it the XPDL URLs, the
        /// document size and the canvas size.
        /// </summary>
        public static void WfCanvas_PrintFlash(PageController pageController)
        {
            string strCanvasHeight = null;
            string strCanvasWidth = null;
            int intIDProcess = 0;
            int intXScale = 0;
            int intYScale = 0;
            int intRandomTimestamp = 0;

            intIDProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // XSCALE and YSCALE default to -1 when absent. They set the embedded object's size and
            // are also passed to initCanvas.
            intXScale = pageController.GetInt32HttpParameter("XSCALE", -1);
            intYScale = pageController.GetInt32HttpParameter("YSCALE", -1);
            strCanvasWidth = pageController.GetHttpParameter("CANVAS_WIDTH", string.Empty);
            strCanvasHeight = pageController.GetHttpParameter("CANVAS_HEIGHT", string.Empty);
            intRandomTimestamp = new Random().Next(1000, 10000);

            pageController.Write("<html>");
            pageController.Write("<head>");
            pageController.Write("<title>WfCanvas_Print</title>");
            pageController.Write("<script type=\"text/javascript\">");
            // The element is reached as document.wfCanvas, which matches the id of the object and
            // the NAME of the embed written below.
            pageController.Write("function setVariable(varName,value) {");
            pageController.Write("    window.document.wfCanvas.SetVariable(varName,value);");
            pageController.Write("}");

            pageController.Write("function initCanvas(scalewidth, scaleheight) {");
            // Gives the movie two URLs on this same script for the process. Only the second
            // carries the random D value.
            pageController.Write("    setVariable('wfCanvas_strxpdlPath','" + Helper.GetCurrentBaseUrl(pageController) + pageController.ScriptPath + "?QUERY=XPDL_LOAD&ID_PROCESS=" + intIDProcess + "');");
            pageController.Write("    setVariable('wfCanvas_strxpdl_wf','" + Helper.GetCurrentBaseUrl(pageController) + pageController.ScriptPath + "?QUERY=XPDL_GET_FROM_DB&ID_PROCESS=" + intIDProcess + "&D=" + intRandomTimestamp + "');");
            pageController.Write("    setVariable('wfCanvas_strReloadSchemaXML','true');");
            pageController.Write("    setVariable('intDocumentwidth',scalewidth);");
            pageController.Write("    setVariable('intDocumentheight',scaleheight);");
            // The canvas sizes come from the request as text, so they are JavaScript-encoded
            // before being placed in single-quoted literals.
            pageController.Write("    setVariable('intCanvasWidth', '" + HttpUtility.JavaScriptStringEncode(strCanvasWidth) + "');");
            pageController.Write("    setVariable('intCanvasHeight', '" + HttpUtility.JavaScriptStringEncode(strCanvasHeight) + "');");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            // initCanvas runs one second after load and receives the scale values as the document
            // width and height. The values are written into the call as bare integers.
            pageController.Write("<body onLoad=\"setTimeout('initCanvas(" + intXScale + " , " + intYScale + ")', 1000)\" bgcolor=\"#D4D0C8\">");
            pageController.Write("<script>");
            pageController.Write("document.write(\"<object classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000'\");");
            // ToUpper makes the comparison case-insensitive. The codebase attribute is written
            // only when the HTTPS server variable is not on.
            if (Convert.ToString(pageController.Request.ServerVariables["HTTPS"]).ToUpper() != "ON")
            {
                pageController.Write("document.write(\"codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,0,0'\");");
            }
            // The object size uses the same scale values given to initCanvas.
            pageController.Write(" document.write(\"WIDTH=" + intXScale + " HEIGHT= " + intYScale + " id='wfCanvas' ALIGN=''>\");");
            pageController.Write(" document.write(\"<param name='movie' VALUE='" + pageController.ApplicationFlashPath + "/wfPrintClip.swf'>\");");
            pageController.Write(" document.write(\"<param name='quality' VALUE='high'>\");");
            // BASE is the script's file name alone, taken the same way as in the print frame page.
            pageController.Write(" document.write(\"<PARAM NAME='BASE' VALUE='" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf(Convert.ToChar("/")) + 1) + "'>\");");
            pageController.Write(" document.write(\"<param name='scale' VALUE='noscale'>\");");
            pageController.Write(" document.write(\"<param name='bgcolor' VALUE='#FFFFFF'>\");");
            // The embed inside the object repeats the movie path, quality, scale, background and
            // size. It carries the NAME wfCanvas that setVariable looks up.
            pageController.Write(" document.write(\"<embed src='" + pageController.ApplicationFlashPath + "/wfPrintClip.swf' quality='high' scale='noscale' bgcolor='#FFFFFF'  WIDTH='" + intXScale + "' HEIGHT='" + intYScale + "'  NAME='wfCanvas' ALIGN='' Type='application/x-shockwave-flash'\");");
            pageController.Write(" document.write(\"<BASE='" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf(Convert.ToChar("/")) + 1) + "'></embed>\");");
            pageController.Write(" document.write(\"</object>\");");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
