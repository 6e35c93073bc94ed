/*
 * Handles save requests from the graphical workflow designer. Most methods read request
 * parameters, load the process definition as XPDL XML through ProcessWorkflowsManager.GetXpdl,
 * edit its Activities or Transitions in the XPDL 1.0 namespace, and store the whole document again
 * with SetXpdl. The three save methods that edit XPDL then write a hidden-field form and a script
 * that submits it at once, so the browser moves on to a follow-up query that carries the request
 * state. WfCanvas_SaveActivity also calls into the parent window's $WFD object to refresh the
 * canvas, and can close the $WFD_ACTIVITY dialog. WfCanvas_RemoveCondition changes database
 * transition rows instead of XPDL and writes no response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// This class defines all processing functions associated with
    /// the Process and Workflow pages.
    /// </summary>
    public partial class ProcessWorkflowPages
    {
        /// <summary>
        /// ThreadStatic gives every thread its own separate value of this field, which starts as
        /// null on each thread.
        /// </summary>
        [ThreadStatic]
        private static string processStatusId;
        // Defines a constant margin (in pixels) at the bottom, so that we can avoid
        // the vertical scroll bar from appearing.
        private const int MarginBottom = 40;

        /// <summary>
        /// Save the activities of the active process
        /// </summary>
        /// <param name="pageController">The page controller object that handles such page-specific methods such as GetHttpParameter() and WriteErrorln().</param>
        public static void WfCanvas_SaveActivity(PageController pageController)
        {
            // A missing ID_PROCESS becomes -1, and that value is still passed to GetXpdl and
            // echoed in the redirect form.
            int Process_Id = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string Name = pageController.GetHttpParameter("ACTIVITY_NAME", string.Empty);
            string Participant_Id = pageController.GetHttpParameter("ID_PARTICIPANT", string.Empty);
            // The activity id is not used in the XML edit; it is only sent back in the redirect
            // form.
            int Activity_Id = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            string ActivityType_Id = pageController.GetHttpParameter("ID_ACTIVITY_TYPE", string.Empty);
            // Each flag is true only for the exact text "Y"; any other value, including "y" or an
            // empty string, counts as false.
            bool Add = (pageController.GetHttpParameter("ADD_ACTIVITY", "N") == "Y") ? true : false;
            bool Remove = (pageController.GetHttpParameter("REMOVE_ACTIVITY", "N") == "Y") ? true : false;
            bool Update = (pageController.GetHttpParameter("UPDATE_ACTIVITY", "N") == "Y") ? true : false;
            bool Close = (pageController.GetHttpParameter("CLOSE", "N") == "Y") ? true : false;
            string OldName = pageController.GetHttpParameter("OLD_ACTIVITYNAME", string.Empty);
            string Description = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
            string AssignType = pageController.GetHttpParameter("ID_ASSIGN_TYPE", string.Empty);
            string TabDisplay = pageController.GetHttpParameter("TAB_DISPLAY", string.Empty);
            string ExecType = pageController.GetHttpParameter("ID_EXEC_TYPE", string.Empty);
            string SubProcess = pageController.GetHttpParameter("SUBPROCESS", string.Empty);
            int SubProcess_Version = pageController.GetInt32HttpParameter("SUBPROCESS_VERSION", -1);
            string SortBy = pageController.GetHttpParameter("SORTBY", string.Empty);
            bool split = (pageController.GetHttpParameter("SPLIT", "N") == "Y") ? true : false;
            ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            XmlDocument doc = new XmlDocument();
            KeyedList keyedList = new KeyedList();
            XmlNamespaceManager myNamespaceMgr = new XmlNamespaceManager(doc.NameTable);
            // The "xp" prefix has to be registered because every XPDL element is in this
            // namespace; an unprefixed XPath step would only match elements with no namespace and
            // would find nothing.
            myNamespaceMgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // When no XPDL is stored (null or empty), all editing and the SetXpdl call are
            // skipped, but the redirect page below is still written.
            string sXml = manager.GetXpdl(Process_Id);
            if (!string.IsNullOrEmpty(sXml))
            {
                doc.LoadXml(sXml);
                XmlNode xNode = doc.DocumentElement;
                // Add, Remove and Update are separate flags, checked in that order. All of them
                // change the same in-memory document before the single save at the end.
                if (Add)
                {
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities", myNamespaceMgr);
                    // The activity's Id attribute is its name, so Name "Approve" gives <Activity
                    // Id="Approve">. Remove, Update and the From/To attributes of transitions all
                    // refer to activities by this name.
                    keyedList.Add("Id", Name);
                    XmlNode xActivity = Helper.AddXmlElement(doc, xNode, "Activity", string.Empty, keyedList);
                    // There are three kinds of new activity. ROUTE gets an empty Route element and
                    // the SYSTEM performer. Exec type SYNCHR or ASYNCHR becomes a subflow. Any
                    // other activity gets a Performer whose name is looked up from the participant
                    // id.
                    if (ActivityType_Id == "ROUTE")
                    {
                        Helper.AddXmlElement(doc, xActivity, "Route", null, null);
                        Helper.AddXmlElement(doc, xActivity, "Performer", "SYSTEM", null);
                    }
                    else if (ExecType.Equals("SYNCHR") || ExecType.Equals("ASYNCHR"))
                    {
                        // Participant_Id is overwritten here so that the script sent to the canvas
                        // reports SYSTEM as the participant of a subflow activity.
                        Participant_Id = "SYSTEM";
                        XmlNode xImplementation = Helper.AddXmlElement(doc, xActivity, "Implementation", string.Empty, null);
                        keyedList = new KeyedList();
                        keyedList.Add("Id", SubProcess);
                        keyedList.Add("Execution", ExecType);
                        // Version is written only when SUBPROCESS_VERSION was given, because -1 is
                        // the default. For example, SUBPROCESS "Billing", version 3 and SYNCHR
                        // produce SubFlow Id="Billing" Execution="SYNCHR" Version="3".
                        if (SubProcess_Version != -1)
                        {
                            keyedList.Add("Version", SubProcess_Version);
                        }
                        Helper.AddXmlElement(doc, xImplementation, "SubFlow", string.Empty, keyedList);
                    }
                    else
                    {
                        // ID_PARTICIPANT must parse as an integer here. An empty or non-numeric
                        // value makes Convert.ToInt32 throw a FormatException before anything is
                        // saved.
                        Helper.AddXmlElement(doc, xActivity, "Performer", manager.GetParticipantName(Convert.ToInt32(Participant_Id)), null);
                    }
                    // The description is HTML-encoded before it becomes element text, so "a<b" is
                    // stored as the text "a&lt;b".
                    Helper.AddXmlElement(doc, xActivity, "Description", (!string.IsNullOrEmpty(Description)) ? pageController.Server.HtmlEncode(Description) : string.Empty, null);
                    // xPos and yPos are created with empty values, and AssignType takes the
                    // request value; Update below only changes AssignType and Split.
                    XmlNode xExtObj = Helper.AddXmlElement(doc, xActivity, "ExtendedAttributes", string.Empty, null);
                    keyedList = new KeyedList();
                    keyedList.Add("Name", "xPos");
                    keyedList.Add("Value", string.Empty);
                    Helper.AddXmlElement(doc, xExtObj, "ExtendedAttribute", string.Empty, keyedList);
                    keyedList = new KeyedList();
                    keyedList.Add("Name", "yPos");
                    keyedList.Add("Value", string.Empty);
                    Helper.AddXmlElement(doc, xExtObj, "ExtendedAttribute", string.Empty, keyedList);
                    keyedList = new KeyedList();
                    keyedList.Add("Name", "AssignType");
                    keyedList.Add("Value", AssignType);
                    Helper.AddXmlElement(doc, xExtObj, "ExtendedAttribute", string.Empty, keyedList);
                    // Only ROUTE activities get a Split attribute, with the value "Y" or "N".
                    if (ActivityType_Id == "ROUTE")
                    {
                        keyedList = new KeyedList();
                        keyedList.Add("Name", "Split");
                        keyedList.Add("Value", (split) ? "Y" : "N");
                        Helper.AddXmlElement(doc, xExtObj, "ExtendedAttribute", string.Empty, keyedList);
                    }
                }

                // REMOVE ACTIVITY
                if (Remove)
                {
                    // The activity is found by its Id equal to Name and removed from Activities;
                    // after that, every transition that refers to the same name is removed too.
                    XmlNode node = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id='" + Name + "']", myNamespaceMgr);
                    xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities", myNamespaceMgr).RemoveChild(node);
                    // remove all references of activity in Transitions
                    xNode = doc.DocumentElement;
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", myNamespaceMgr);
                    bool remove = false;
                    // The transitions are copied into a list first, so that RemoveChild does not
                    // change the ChildNodes collection while it is being enumerated.
                    List<XmlNode> transitions = new List<XmlNode>();
                    foreach (XmlNode transition in xNode.ChildNodes)
                    {
                        transitions.Add(transition);
                    }
                    foreach (XmlNode transition in transitions)
                    {
                        foreach (XmlAttribute attribute in transition.Attributes)
                        {
                            if (attribute.Name.Equals("From") && attribute.Value.Equals(Name))
                            {
                                remove = true;
                            }
                            if (attribute.Name.Equals("To") && attribute.Value.Equals(Name))
                            {
                                remove = true;
                            }
                            // Once a From or To value matches, the transition is removed, the flag
                            // is reset and the attribute loop stops. For example, removing
                            // "Approve" drops both From="Review" To="Approve" and From="Approve"
                            // To="_END".
                            if (remove)
                            {
                                xNode.RemoveChild(transition);
                                remove = false;
                                break;
                            }
                        }
                    }
                }

                if (Update)
                {
                    // Update finds the activity by OldName and renames its Id to Name. If no
                    // activity has OldName, the activity changes are skipped, but transitions that
                    // refer to OldName are still renamed below.
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id='" + OldName + "']", myNamespaceMgr);
                    if (xNode != null)
                    {
                        foreach (XmlAttribute attribute in xNode.Attributes)
                        {
                            if (attribute.Name.Equals("Id") && attribute.Value.Equals(OldName))
                            {
                                attribute.Value = Name;
                                XmlNode child;
                                // Subflow and ROUTE activities keep their Performer element
                                // unchanged. Only Participant_Id is set to SYSTEM, and only for
                                // the canvas script.
                                if (ExecType.Equals("SYNCHR") || ExecType.Equals("ASYNCHR") || ActivityType_Id == "ROUTE")
                                {
                                    Participant_Id = "SYSTEM";
                                }
                                else
                                {
                                    // For other activities the Performer element is expected to
                                    // exist, and ID_PARTICIPANT must be numeric, as it must be for
                                    // Add.
                                    child = xNode.SelectSingleNode("xp:Performer", myNamespaceMgr);
                                    child.InnerText = manager.GetParticipantName(Convert.ToInt32(Participant_Id));
                                }
                                child = xNode.SelectSingleNode("xp:Description", myNamespaceMgr);
                                child.InnerText = !string.IsNullOrEmpty(Description) ? pageController.Server.HtmlEncode(Description) : string.Empty;
                                // AssignType is updated only when that ExtendedAttribute already
                                // exists; unlike Split below, it is not created when missing.
                                child = xNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AssignType']", myNamespaceMgr);
                                if (child != null)
                                {
                                    child.Attributes["Value"].Value = AssignType;
                                }
                                // For a ROUTE activity the Split value is changed in place, or a
                                // new Split attribute is appended under ExtendedAttributes if the
                                // activity has none.
                                if (ActivityType_Id == "ROUTE")
                                {
                                    child = xNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Split']", myNamespaceMgr);
                                    if (child != null)
                                    {
                                        child.Attributes["Value"].Value = (split) ? "Y" : "N";
                                    }
                                    else
                                    {
                                        keyedList = new KeyedList();
                                        keyedList.Add("Name", "Split");
                                        keyedList.Add("Value", (split) ? "Y" : "N");
                                        Helper.AddXmlElement(doc, xNode.SelectSingleNode("xp:ExtendedAttributes", myNamespaceMgr), "ExtendedAttribute", string.Empty, keyedList);
                                    }
                                }
                            }
                        }
                    }
                    // change all references of activity name in Transitions
                    xNode = doc.DocumentElement;
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", myNamespaceMgr);
                    // Every From or To equal to OldName is renamed. With OldName "Check" and Name
                    // "Verify", From="Check" To="_END" becomes From="Verify" To="_END".
                    foreach (XmlNode transition in xNode.ChildNodes)
                    {
                        foreach (XmlAttribute attribute in transition.Attributes)
                        {
                            if (attribute.Name.Equals("From") && attribute.Value.Equals(OldName))
                            {
                                attribute.Value = Name;
                            }
                            if (attribute.Name.Equals("To") && attribute.Value.Equals(OldName))
                            {
                                attribute.Value = Name;
                            }
                        }
                    }
                }
                // The whole edited document is written back in one call, after all requested edits
                // have been applied.
                manager.SetXpdl(Process_Id, doc.OuterXml);
            }

            // The response is a page whose form posts back to the same script with hidden fields;
            // the script written further down submits it at once.
            pageController.BuildHtmlHeader(string.Empty, true);
            pageController.Write(String.Format("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REDIR\" action=\"{0}\">", pageController.ScriptPath), false);
            // QUERY is set only for add, remove or update. Remove goes back to the process list;
            // add and update go to TAB_DISPLAY, or to PROCESS_WORKFLOW_FORM when that is empty.
            // With none of the three flags set, no QUERY field is sent.
            if ((Remove) || (Add) || (Update))
            {
                if (Remove)
                {
                    pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
                }
                else
                {
                    pageController.RegisterHiddenField("QUERY", TabDisplay != string.Empty ? TabDisplay : "PROCESS_WORKFLOW_FORM");
                }
            }
            pageController.RegisterHiddenField("SORTBY", SortBy);
            pageController.RegisterHiddenField("ID_PROCESS", Process_Id);
            pageController.RegisterHiddenField("ID_ACTIVITY", Activity_Id);
            pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var win_wfd = null;");
            // win_wfd is the parent window's $WFD object. The canvas call below is skipped when
            // that object or its addNewActivity function is missing.
            pageController.Write("  if(window.parent != undefined){ win_wfd =  window.parent.$WFD; }");

            if (!Remove)
            {
                pageController.Write("if(win_wfd!=null)");
                pageController.Write("{");
                pageController.Write("  if(win_wfd.addNewActivity!=null)");
                pageController.Write("  {");
                // Name, participant and old name are JavaScript-string-encoded because they are
                // placed inside single-quoted literals, so a quote in an activity name cannot end
                // the literal early.
                pageController.Write(String.Format("      win_wfd.addNewActivity('true','{0}','{1}','{2}',' ');", HttpUtility.JavaScriptStringEncode(Name), HttpUtility.JavaScriptStringEncode(Participant_Id), HttpUtility.JavaScriptStringEncode(OldName)));
                pageController.Write("  }");
                pageController.Write("}");
            }
            // The form is submitted before the dialog-closing code, and both run in the same
            // script block.
            pageController.Write("document.getElementById('FORM_REDIR').submit();");

            // With CLOSE=Y, the activity dialog is first given a close handler that empties its
            // contents, and is then closed.
            if (Close)
            {
                pageController.Write("  window.parent.$WFD_ACTIVITY.dialog({ close : function(){ ");
                pageController.Write("                                          $(this).empty();");
                pageController.Write("                                      } });");
                pageController.Write("  window.parent.$WFD_ACTIVITY.dialog('close'); ");
            }
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Save the transition of the active process
        /// </summary>
        /// <param name="pageController">The page controller object that handles such page-specific methods such as GetHttpParameter() and WriteErrorln().</param>
        public static void WfCanvas_SaveTransition(PageController pageController)
        {
            // This stays null when the transition goes to END, because no activity name has to be
            // looked up then.
            string activityToName = null;
            int Process_Id = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string Transition_Id = pageController.GetHttpParameter("ID_TRANSITION", string.Empty);
            string ActivityTo_Id_Del = pageController.GetHttpParameter("ID_ACTIVITY_TO_DEL", string.Empty);
            string ActivityFrom_Id_Del = pageController.GetHttpParameter("ID_ACTIVITY_FROM_DEL", string.Empty);
            string Activity_Id = pageController.GetHttpParameter("ID_ACTIVITY", string.Empty);
            string Activity_Value = pageController.GetHttpParameter("NEW_VALUE", string.Empty);
            // As in the activity save, only the exact value "Y" sets these request flags.
            bool AddNew_Request = (pageController.GetHttpParameter("ADDNEW_REQUEST", "N") == "Y") ? true : false;
            bool Delete_Request = (pageController.GetHttpParameter("DELETE_REQUEST", "N") == "Y") ? true : false;
            string SortBy = pageController.GetHttpParameter("SORTBY", string.Empty);

            ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            XmlDocument doc = new XmlDocument();
            FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
            KeyedList keyedList = new KeyedList();
            XmlNamespaceManager myNamespaceMgr = new XmlNamespaceManager(doc.NameTable);
            myNamespaceMgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
            // Transition_Id_Save holds the id that is actually used in the XML. The original
            // Transition_Id is echoed unchanged in the redirect form.
            string Transition_Id_Save = Transition_Id;

            string sXml = manager.GetXpdl(Process_Id);
            if (!string.IsNullOrEmpty(sXml))
            {
                doc.LoadXml(sXml);
                XmlNode xNode = doc.DocumentElement;
                if (AddNew_Request)
                {
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", myNamespaceMgr);
                    // When no ID_TRANSITION was sent, the manager supplies a new transition id for
                    // the process.
                    if (string.IsNullOrEmpty(Transition_Id_Save))
                    {
                        int transitionId = manager.GetNewProcessTransitionIdentifier(Process_Id);
                        Transition_Id_Save = transitionId.ToString();
                    }
                    // ID_ACTIVITY and NEW_VALUE hold numeric database ids, and they are turned
                    // into names because XPDL transitions refer to activities by name. For
                    // example, id 12 named "Review" with NEW_VALUE "END" and a new id 57 gives
                    // Transition Id="57" From="Review" To="_END".
                    string activityFromName = manager.GetActivityName(Process_Id, Convert.ToInt32(Activity_Id));
                    if (!Activity_Value.Equals("END"))
                    {
                        activityToName = manager.GetActivityName(Process_Id, Convert.ToInt32(Activity_Value));
                    }
                    keyedList.Add("Id", Transition_Id_Save);
                    keyedList.Add("From", activityFromName);
                    // The attributes are added in the order Id, From, To; the END lookup below
                    // reads From and To by those positions (1 and 2).
                    keyedList.Add("To", (Activity_Value.Equals("END")) ? "_END" : activityToName);
                    XmlNode xTransition = Helper.AddXmlElement(doc, xNode, "Transition", string.Empty, keyedList);

                    // insert any XmlNodes from End Activity
                    if (Activity_Value.Equals("END"))
                    {
                        // The loop looks for the first transition from the same activity to _END
                        // and copies deep clones of its children, such as a Condition, into the
                        // new transition. The new transition was appended last, so an older match
                        // is found first; if there is none, the new one matches itself and nothing
                        // is copied.
                        foreach (XmlNode transition in xNode.ChildNodes)
                        {
                            if (transition.Attributes[1].Value.Equals(activityFromName) && transition.Attributes[2].Value.Equals("_END"))
                            {
                                // The clones are collected before any are appended, so that
                                // appending never changes the ChildNodes collection being read.
                                List<XmlNode> Nodes = new List<XmlNode>();
                                foreach (XmlNode n in transition.ChildNodes)
                                {
                                    Nodes.Add(n.CloneNode(true));
                                }
                                foreach (XmlNode n in Nodes)
                                {
                                    xTransition.AppendChild(n);
                                }
                                break;
                            }
                        }
                    }
                }
                if (Delete_Request)
                {
                    xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", myNamespaceMgr);
                    // Without ID_TRANSITION, the id is read from the database by process,
                    // from-activity and to-activity. An empty ID_ACTIVITY_TO_DEL means a
                    // transition to the end, which is matched with a null ID_ACTIVITY_TO.
                    if (string.IsNullOrEmpty(Transition_Id_Save))
                    {
                        if (string.IsNullOrEmpty(ActivityTo_Id_Del))
                        {
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", Process_Id, ComparisonOperators.Equals));
                            filterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_FROM", Convert.ToInt32(ActivityFrom_Id_Del), ComparisonOperators.Equals));
                            filterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));
                        }
                        else
                        {
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", Process_Id, ComparisonOperators.Equals));
                            filterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_FROM", Convert.ToInt32(ActivityFrom_Id_Del), ComparisonOperators.Equals));
                            filterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_TO", Convert.ToInt32(ActivityTo_Id_Del), ComparisonOperators.Equals));
                        }
                        // A matching transition row must exist, because the first row of
                        // WFPROCESS_TRANSITION is read directly. If its ID_TRANSITION is empty,
                        // the id becomes -1.
                        int transitionId = DataAccess.GetInt32FieldValue(manager.GetProcessTransitions(new string[] { "ID_TRANSITION" }, null, filterCriteriaCollection).Tables["WFPROCESS_TRANSITION"].Rows[0], "ID_TRANSITION", -1);
                        Transition_Id_Save = transitionId.ToString();
                    }
                    // Every attribute value, not only Id, is compared with the id text. The inner
                    // break stops checking a transition once it has been removed.
                    foreach (XmlNode transition in xNode.ChildNodes)
                    {
                        foreach (XmlAttribute attribute in transition.Attributes)
                        {
                            if (attribute.Value.Equals(Transition_Id_Save))
                            {
                                xNode.RemoveChild(transition);
                                break;
                            }
                        }
                    }
                }
                // The document is stored again even when neither flag was set; in that case it is
                // unchanged.
                manager.SetXpdl(Process_Id, doc.OuterXml);
            }

            // The redirect goes to the transition form. The hidden fields mark whether a delete or
            // an add was just done, and the fields of the other request are cleared.
            pageController.Write(String.Format("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REDIR\" action=\"{0}\">", pageController.ScriptPath), false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_TRANSITION");
            pageController.RegisterHiddenField("ID_PROCESS", Process_Id);
            pageController.RegisterHiddenField("ID_ACTIVITY", Activity_Id);
            if (Delete_Request)
            {
                pageController.RegisterHiddenField("DELETE_REQUEST", "Y");
                pageController.RegisterHiddenField("ADDNEW_REQUEST", string.Empty);
                pageController.RegisterHiddenField("ID_ACTIVITY_TO_DEL", ActivityTo_Id_Del);
                pageController.RegisterHiddenField("ID_ACTIVITY_FROM_DEL", ActivityFrom_Id_Del);
                pageController.RegisterHiddenField("ID_TRANSITION", Transition_Id);
            }
            if (AddNew_Request)
            {
                pageController.RegisterHiddenField("DELETE_REQUEST", string.Empty);
                pageController.RegisterHiddenField("ADDNEW_REQUEST", "Y");
                pageController.RegisterHiddenField("ID_ACTIVITY_TO_DEL", string.Empty);
                pageController.RegisterHiddenField("ID_ACTIVITY_FROM_DEL", string.Empty);
                pageController.RegisterHiddenField("ID_TRANSITION", string.Empty);
            }
            // CLOSE and CONDITION are always sent empty, while NEW_VALUE is echoed, so the
            // transition form reopens on the same target.
            pageController.RegisterHiddenField("CLOSE", string.Empty);
            pageController.RegisterHiddenField("CONDITION", string.Empty);
            pageController.RegisterHiddenField("NEW_VALUE", Activity_Value);
            pageController.RegisterHiddenField("SORTBY", SortBy);
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Save the condition of the active process
        /// </summary>
        /// <param name="pageController">The page controller object that handles such page-specific methods such as GetHttpParameter() and WriteErrorln().</param>
        public static void WfCanvas_SaveCondition(PageController pageController)
        {
            int Process_Id = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int Transition_Id = pageController.GetInt32HttpParameter("ID_TRANSITION", -1);
            string Condition = pageController.GetHttpParameter("CONDITION", string.Empty);
            string Condition_Lang = pageController.GetHttpParameter("CONDITION_LANG", string.Empty);
            string Otherwise = pageController.GetHttpParameter("OTHERWISE", string.Empty);
            // Only the exact value "Y" sets these flags. Apart from the condition fields, they are
            // used only to be echoed back in the redirect form.
            bool Update = (pageController.GetHttpParameter("UPDATE", "N") == "Y") ? true : false;
            bool Close = (pageController.GetHttpParameter("CLOSE", "N") == "Y") ? true : false;
            int Activity_Id = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            string ConditionType_Id = pageController.GetHttpParameter("ID_CONDITION_TYPE", string.Empty);
            string ExceptionType_Id = pageController.GetHttpParameter("ID_EXCEPTION_TYPE", string.Empty);
            bool Delete = (pageController.GetHttpParameter("DELETE", "N") == "Y") ? true : false;
            bool notifyCondition = (pageController.GetHttpParameter("NOTIFY_CONDITION", "N") == "Y") ? true : false;
            bool syntax = (pageController.GetHttpParameter("SYNTAX", "N") == "Y") ? true : false;
            string SortBy = pageController.GetHttpParameter("SORTBY", string.Empty);
            ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            XmlDocument doc = new XmlDocument();
            XmlNamespaceManager myNamespaceMgr = new XmlNamespaceManager(doc.NameTable);
            myNamespaceMgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            string sXml = manager.GetXpdl(Process_Id);
            if (!string.IsNullOrEmpty(sXml))
            {
                doc.LoadXml(sXml);
                XmlNode xNode = doc.DocumentElement;
                xNode = xNode.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions", myNamespaceMgr);
                // For each transition that has an attribute equal to the id text, every existing
                // Condition child is removed and a single new Condition is added.
                foreach (XmlNode transition in xNode.ChildNodes)
                {
                    //Find Condition within Transition to assign the new value.
                    foreach (XmlAttribute attribute in transition.Attributes)
                    {
                        // The id is compared as text, so 57 is matched as "57", and the match can
                        // be on any attribute of the transition.
                        if (attribute.Value.Equals(Transition_Id.ToString()))
                        {
                            if (transition.HasChildNodes)
                            {
                                foreach (XmlNode child in transition.ChildNodes)
                                {
                                    if (child.Name.Equals("Condition"))
                                    {
                                        transition.RemoveChild(child);
                                    }
                                }
                            }
                            KeyedList keyedList = new KeyedList();
                            // A non-empty CONDITION gives either Type OTHERWISE with empty text,
                            // for the literal "<OTHERWISE>", or Type CONDITION with HTML-encoded
                            // text, so "x > 5" is stored as "x &gt; 5".
                            if (!string.IsNullOrEmpty(Condition))
                            {
                                keyedList.Add("Type", (Condition.Equals("<OTHERWISE>")) ? "OTHERWISE" : "CONDITION");
                                Helper.AddXmlElement(doc, transition, "Condition", (!Condition.Equals("<OTHERWISE>")) ? ((!string.IsNullOrEmpty(Condition)) ? pageController.Server.HtmlEncode(Condition) : string.Empty) : string.Empty, keyedList);
                            }
                            else
                            {
                                // An empty CONDITION gives an exception condition. Its text is
                                // DEFAULTEXCEPTION when ID_EXCEPTION_TYPE is empty, and otherwise
                                // the encoded exception type.
                                keyedList.Add("Type", "CONDITION");
                                if (!string.IsNullOrEmpty(Condition_Lang))
                                {
                                    // Lang is written only for the values VBS or JS; any other
                                    // language value is left out of the XML.
                                    if (Condition_Lang == "VBS" || Condition_Lang == "JS")
                                    {
                                        keyedList.Add("Lang", Condition_Lang);
                                    }
                                }
                                Helper.AddXmlElement(doc, transition, "Condition", (ExceptionType_Id == string.Empty) ? "DEFAULTEXCEPTION" : (!string.IsNullOrEmpty(ExceptionType_Id)) ? pageController.Server.HtmlEncode(ExceptionType_Id) : string.Empty, keyedList);
                            }
                        }
                    }
                }
                // The document is stored again even when no transition matched the id; in that
                // case it is unchanged.
                manager.SetXpdl(Process_Id, doc.OuterXml);
            }

            // Every input is echoed back together with SAVE=Y, so the condition form reopens
            // showing the state that was just saved.
            pageController.Write(String.Format("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REDIR\" action=\"{0}\">", pageController.ScriptPath), false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_CONDITION");
            pageController.RegisterHiddenField("ID_PROCESS", Process_Id);
            pageController.RegisterHiddenField("ID_ACTIVITY", Activity_Id);
            pageController.RegisterHiddenField("ID_TRANSITION", Transition_Id);
            pageController.RegisterHiddenField("SAVE", "Y");
            pageController.RegisterHiddenField("CLOSE", (Close) ? "Y" : "N");
            pageController.RegisterHiddenField("SYNTAX", (syntax) ? "Y" : "N");
            pageController.RegisterHiddenField("UPDATE", (Update) ? "Y" : "N");
            pageController.RegisterHiddenField("CONDITION", Condition);
            pageController.RegisterHiddenField("CONDITION_LANG", Condition_Lang);
            pageController.RegisterHiddenField("OTHERWISE", Otherwise);
            pageController.RegisterHiddenField("ID_CONDITION_TYPE", ConditionType_Id);
            pageController.RegisterHiddenField("ID_EXCEPTION_TYPE", ExceptionType_Id);
            pageController.RegisterHiddenField("DELETE", (Delete) ? "Y" : "N");
            pageController.RegisterHiddenField("NOTIFY_CONDITION", (notifyCondition) ? "Y" : "N");
            pageController.RegisterHiddenField("SORTBY", SortBy);
            pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Remove the condition of the active process
        /// </summary>
        /// <param name="pageController">The page controller object that handles such page-specific methods such as GetHttpParameter() and WriteErrorln().</param>
        public static void WfCanvas_RemoveCondition(PageController pageController)
        {
            int Process_Id = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int Transition_Id = pageController.GetInt32HttpParameter("ID_TRANSITION", -1);
            // CONDITION_LENGTH 1 clears the condition and keeps the transition. Any other value,
            // including the default 0, deletes the transition instead.
            int conditionLength = pageController.GetInt32HttpParameter("CONDITION_LENGTH", 0);
            ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", Process_Id, ComparisonOperators.Equals));
            filterCriteriaCollection.Add(new FilterCriteria("ID_TRANSITION", Transition_Id, ComparisonOperators.Equals));
            // This method works on rows of the WFPROCESS_TRANSITION table rather than on the XPDL
            // document, and it writes nothing to the response.
            DataSet dataSet = manager.GetProcessTransitions(null, null, filterCriteriaCollection);
            // When no row matches the process and transition id, nothing is changed.
            if (dataSet.Tables["WFPROCESS_TRANSITION"].Rows.Count > 0)
            {
                if (conditionLength == 1)
                {
                    DataRow row = dataSet.Tables["WFPROCESS_TRANSITION"].Rows[0];

                    // Only the first matching row is changed: its four condition columns are set
                    // to DBNull, and the dataset is saved under the current user's identity.
                    row["CONDITION"] = DBNull.Value;
                    row["ID_CONDITION_TYPE"] = DBNull.Value;
                    row["ID_EXCEPTION_TYPE"] = DBNull.Value;
                    row["CONDITION_LANG"] = DBNull.Value;

                    manager.UpdateProcessTransition(dataSet, pageController.CurrentUserIdentity);
                }
                else
                {
                    // The loaded rows are not needed for the delete, which is given the same
                    // process-and-transition filter instead.
                    dataSet.Dispose();
                    manager.DeleteProcessTransition(filterCriteriaCollection, pageController.CurrentUserIdentity);
                }
            }
        }
    }
}
