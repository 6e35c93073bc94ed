/*
 * Handles one request from the process canvas page. It reads activity names and operation flags
 * from HTTP parameters and resolves names to ID_ACTIVITY values within ID_PROCESS through
 * ProcessWorkflowsManager. For transition updates and condition additions it changes
 * WFPROCESS_TRANSITION rows itself. For the other operations it writes a page whose hidden
 * FORM_FILTER form is submitted by script to the next query with the resolved identifiers;
 * transition removal also deletes rows during that output. The flags computed at the start drive
 * both phases, and datasets fetched in the first phase are read and disposed in the second, so
 * both phases must test the same flags.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Selnotec.Workflow;
using Selnotec.Web.UI;

using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Globalization;

using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowPages
    {
        /// <summary>
        /// All input comes from pageController's HTTP parameters and all output goes back through
        /// it. ID_PROCESS scopes every lookup by activity name, so the same name in another process
        /// is never matched.
        /// </summary>
        public static void WfCanvas_FlashDBLookUp(PageController pageController)
        {
            #region "Initializations"

            // -1 means "not found or not looked up". Later branches test for -1 to pick an IS NULL
            // filter on ID_ACTIVITY_TO or to decide that a new transition row is needed.
            int newIdActivityTo = -1;
            int idActivityTo = -1;
            int idActivityFrom = -1;
            int idTransition = -1;
            int idEventTransition = -1;

            // These datasets carry lookup results from the data phase to the presentation phase.
            // dsResult is shared by the bAddShape and bTransitionEvent lookups, which can't both
            // run: bAddShape needs ADD_CONDITION empty and bTransitionEvent needs it set.
            DataSet dsActivity = null;
            DataSet dsTransition = null;
            DataSet dsActivityFrom = null;
            DataSet dsActivityTo = null;
            DataSet dsResult = null;
            FilterCriteriaCollection filter;

            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS");
            string name = pageController.GetHttpParameter("NAME_ACTIVITY");
            string actionFromName = pageController.GetHttpParameter("NAME_ACTIVITY_FROM");
            string actionToName = pageController.GetHttpParameter("NAME_ACTIVITY_TO");
            string oldActionFromName = pageController.GetHttpParameter("NAME_OLDACTIVITYFROM");
            string oldActionToName = pageController.GetHttpParameter("NAME_OLDACTIVITYTO");
            string newActionFromName = pageController.GetHttpParameter("NAME_NEWACTIVITY_FROM");
            string newActionToName = pageController.GetHttpParameter("NAME_NEWACTIVITY_TO");
            string windowOpener = pageController.GetHttpParameter("WINDOW_OPENER");
            // Only the exact value "Y" sets the flag; a missing parameter falls back to "N". The
            // value is only echoed back as the DELETE_FROM_FLASH hidden field.
            bool bDeleteFromFlash = pageController.GetHttpParameter("DELETE_FROM_FLASH", "N") == "Y";
            // Defaults to "large" and is only passed on as a hidden field.
            string iconSize = pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", "large");

            // True for an activity name with no source name and none of the six listed flags.
            // Example: NAME_ACTIVITY=Approve alone gives true; adding UPDATE_ACTIVITY=1 gives
            // false. It leads to a lookup of that activity and, if it exists, a
            // PROCESS_WORKFLOW_SAVE submission with DEL_REQUEST=Y.
            bool bAddShape = ((!String.IsNullOrEmpty(name)) &&
                              (String.IsNullOrEmpty(actionFromName)) &&
                              (pageController.GetHttpParameter("ADD_CONDITION", string.Empty).Equals(string.Empty)) &&
                              (pageController.GetHttpParameter("UPDATE_TRANSITION", string.Empty).Equals(string.Empty)) &&
                              (pageController.GetHttpParameter("UPDATE_ACTIVITY", string.Empty).Equals(string.Empty)) &&
                              (pageController.GetHttpParameter("ADD_COMMENT", string.Empty).Equals(string.Empty)) &&
                              (pageController.GetHttpParameter("REMOVE_COMMENT", string.Empty).Equals(string.Empty)) &&
                              (pageController.GetHttpParameter("UPDATE_COMMENT", string.Empty).Equals(string.Empty)));

            // Any source activity name counts as a new transition unless a condition, removal,
            // condition-transition or transition update flag is set.
            bool bAddTransition = ((!String.IsNullOrEmpty(actionFromName)) &&
                                   (pageController.GetHttpParameter("ADD_CONDITION", string.Empty).Equals(string.Empty)) &&
                                   (pageController.GetHttpParameter("UPDATE_TRANSITION", string.Empty).Equals(string.Empty)) &&
                                   (pageController.GetHttpParameter("REMOVE_TRANSITION", string.Empty).Equals(string.Empty)) &&
                                   (pageController.GetHttpParameter("ADD_TRANSITIONCONDITION", string.Empty).Equals(string.Empty)));

            // Each flag is true for any non-empty value of its parameter. bTransitionEvent reads
            // ADD_CONDITION, while bAddCondition reads ADD_TRANSITIONCONDITION. bAddTransition is
            // false whenever bRemoveTransition, bAddCondition, bUpdateTransition or
            // bTransitionEvent is true.
            bool bRemoveTransition = (!pageController.GetHttpParameter("REMOVE_TRANSITION", string.Empty).Equals(string.Empty));
            bool bAddCondition = (!pageController.GetHttpParameter("ADD_TRANSITIONCONDITION", string.Empty).Equals(string.Empty));
            bool bUpdateActivity = (!pageController.GetHttpParameter("UPDATE_ACTIVITY", string.Empty).Equals(string.Empty));
            bool bUpdateTransition = (!pageController.GetHttpParameter("UPDATE_TRANSITION", string.Empty).Equals(string.Empty));
            bool bTransitionEvent = (!pageController.GetHttpParameter("ADD_CONDITION", string.Empty).Equals(string.Empty));

            // One manager, built from the page's provider name and connection string, serves every
            // lookup, update and delete in this method.
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            
            #endregion

            #region "Bussiness logic"

            // Covers every lookup and write except transition removal. Removal runs later, during
            // output, with its own handler and error labels.
            try
            {
                if (bUpdateActivity)
                {
                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", name));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    // Matches on NAME and ID_PROCESS together and passes ID_ACTIVITY as the only
                    // requested field. The first row's ID_ACTIVITY is used only later, as the
                    // ID_ACTIVITY hidden field for PROCESS_WORKFLOW_FORM.
                    dsActivity = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                }
                #region "Add new activity"

                if (bAddShape)
                {
                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", name));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    // An empty result is allowed here. In that case the output phase writes no
                    // PROCESS_WORKFLOW_SAVE submission.
                    dsResult = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                }

                #endregion

                #region "Add new transition"
               
                // Both endpoints are resolved by name. The target may match no rows; later this
                // becomes NEW_VALUE=END or an IS NULL filter on ID_ACTIVITY_TO.
                if (bAddTransition || bTransitionEvent)
                {
                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", actionFromName));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsActivityFrom = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);

                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", actionToName));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsActivityTo = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                }

                // Runs only when the request did not name a transition. It finds the transition
                // between the two resolved activities so that the condition form receives its
                // ID_TRANSITION.
                if (bTransitionEvent && pageController.GetHttpParameter("ID_TRANSITION", string.Empty).Equals(string.Empty))
                {
                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("ID_ACTIVITY_FROM", DataAccess.GetInt32FieldValue(dsActivityFrom.Tables[0].Rows[0], "ID_ACTIVITY", -1)));
                    // A target name matching no activity means a transition with no target.
                    // Example: actionToName empty or unknown gives ID_ACTIVITY_TO IS NULL.
                    filter.Add(dsActivityTo.Tables[0].Rows.Count > 0 ? new FilterCriteria("ID_ACTIVITY_TO", DataAccess.GetInt32FieldValue(dsActivityTo.Tables[0].Rows[0], "ID_ACTIVITY", -1))
                                                                     : new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsResult = processWorkflowsManager.GetProcessTransitions(new string[] { "ID_TRANSITION" }, null, filter);
                    // Takes the first matching transition. A null field gives -1, which is then
                    // registered as ID_TRANSITION.
                    idEventTransition = DataAccess.GetInt32FieldValue(dsResult.Tables[0].Rows[0], "ID_TRANSITION", -1);
                }
                #endregion

                #region "Update transition"

                // Moves an existing transition to new endpoints. The transition is found by
                // ID_TRANSITION plus its old source and target names, and new ones are resolved by
                // name.
                if (bUpdateTransition)
                {
                    // "_END" as the old target means the transition had no target. Clearing it
                    // keeps idActivityTo at -1 and makes the filter below use ID_ACTIVITY_TO IS
                    // NULL.
                    if (oldActionToName == "_END")
                    {
                        oldActionToName = string.Empty;
                    }

                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", newActionFromName));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsActivityFrom = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                    idActivityFrom = DataAccess.GetInt32FieldValue(dsActivityFrom.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                    dsActivityFrom.Dispose();

                    // An empty new target leaves newIdActivityTo at -1, and the rows below get
                    // DBNull in both target columns.
                    if (!string.IsNullOrEmpty(newActionToName))
                    {
                        // Reuses the source lookup filter and replaces only the NAME value, so the
                        // ID_PROCESS criterion still applies; the same holds at the next two
                        // lookups.
                        filter["NAME"].Value = newActionToName;
                        dsActivityTo = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                        newIdActivityTo = DataAccess.GetInt32FieldValue(dsActivityTo.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                        dsActivityTo.Dispose();
                    }

                    filter["NAME"].Value = oldActionFromName;
                    DataSet dsOldActionFrom = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                    int OldIdActivityFrom = DataAccess.GetInt32FieldValue(dsOldActionFrom.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                    dsOldActionFrom.Dispose();

                    if (!string.IsNullOrEmpty(oldActionToName))
                    {
                        filter["NAME"].Value = oldActionToName;
                        DataSet dsOldActionTo = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                        idActivityTo = DataAccess.GetInt32FieldValue(dsOldActionTo.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                        dsOldActionTo.Dispose();
                    }

                    // A new filter is built on transition columns: old target (or IS NULL), old
                    // source, ID_TRANSITION (-1 if absent) and ID_PROCESS. A row changes only if
                    // its stored endpoints still match the old names.
                    filter = new FilterCriteriaCollection();
                    filter.Add(!string.IsNullOrEmpty(oldActionToName) ? new FilterCriteria("ID_ACTIVITY_TO", idActivityTo)
                                                                      : new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));
                    filter.Add(new FilterCriteria("ID_ACTIVITY_FROM", OldIdActivityFrom));
                    filter.Add(new FilterCriteria("ID_TRANSITION", pageController.GetInt32HttpParameter("ID_TRANSITION", -1)));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsTransition = processWorkflowsManager.GetProcessTransitions(null, null, filter);

                    // With no matching row nothing is saved, but the two script lines below are
                    // still written.
                    if (dsTransition.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow transitionRow in dsTransition.Tables[0].Rows)
                        {
                            if (!string.IsNullOrEmpty(newActionToName))
                            {
                                // ID_PROCESS_TO is set with ID_ACTIVITY_TO and cleared with it, so
                                // the two target columns stay both set or both null.
                                transitionRow["ID_ACTIVITY_TO"] = newIdActivityTo;
                                transitionRow["ID_PROCESS_TO"] = idProcess;
                            }
                            else
                            {
                                transitionRow["ID_ACTIVITY_TO"] = DBNull.Value;
                                transitionRow["ID_PROCESS_TO"] = DBNull.Value;
                            }
                            transitionRow["ID_ACTIVITY_FROM"] = idActivityFrom;
                            transitionRow["ID_PROCESS_FROM"] = idProcess;
                        }

                        //Update the process
                        processWorkflowsManager.UpdateProcessTransition(dsTransition, pageController.CurrentUserIdentity);
                    }

                    // Written inside the try, before the page header, whether or not a row
                    // changed. They call the parent frame's WFCANVASFLASH object.
                    pageController.Write("<SCRIPT>parent.WFCANVASFLASH.userCanDoOperation('true');</SCRIPT>");
                    pageController.Write("<SCRIPT>parent.WFCANVASFLASH.hideCursor('false');</SCRIPT>");
                }
                #endregion

                #region "Add condition"
                // Finds or creates a transition with no condition between the two named
                // activities. Its id goes to the condition form as ID_TRANSITION.
                if (bAddCondition)
                {
                    filter = new FilterCriteriaCollection();
                    filter.Add(new FilterCriteria("NAME", actionFromName));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsActivityFrom = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                    idActivityFrom = DataAccess.GetInt32FieldValue(dsActivityFrom.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                    dsActivityFrom.Dispose();

                    filter["NAME"].Value = actionToName;
                    dsActivityTo = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                    // A target name matching no activity gives -1, which selects the IS NULL
                    // target filter below.
                    if (dsActivityTo.Tables[0].Rows.Count > 0)
                    {
                        idActivityTo = DataAccess.GetInt32FieldValue(dsActivityTo.Tables[0].Rows[0], "ID_ACTIVITY", -1);
                    }
                    else
                    {
                        idActivityTo = -1;
                    }
                    dsActivityTo.Dispose();

                    filter = new FilterCriteriaCollection();
                    filter.Add(!idActivityTo.Equals(-1) ? new FilterCriteria("ID_ACTIVITY_TO", idActivityTo) : new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));
                    filter.Add(new FilterCriteria("ID_ACTIVITY_FROM", idActivityFrom));
                    filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                    dsTransition = processWorkflowsManager.GetProcessTransitions(null, null, filter);

                    // A transition without a condition has empty CONDITION, ID_CONDITION_TYPE and
                    // ID_EXCEPTION_TYPE. Rows with any of these set are passed over.
                    foreach (DataRow transitionRow in dsTransition.Tables["WFPROCESS_TRANSITION"].Rows)
                    {
                        if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(transitionRow, "CONDITION")) &&
                            string.IsNullOrEmpty(DataAccess.GetStringFieldValue(transitionRow, "ID_CONDITION_TYPE")) &&
                            string.IsNullOrEmpty(DataAccess.GetStringFieldValue(transitionRow, "ID_EXCEPTION_TYPE")))
                        {
                            idTransition = DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION", -1);
                            //We take the first row with non-conditions
                            break;
                        }
                    }

                    // Still -1 when no transition exists or when every existing one carries a
                    // condition or exception. Example: A to B has only a conditional transition,
                    // so a new row with a fresh id is added and saved.
                    if (idTransition.Equals(-1))
                    {
                        DataRow transitionRow = dsTransition.Tables["WFPROCESS_TRANSITION"].NewRow();
                        transitionRow["ID_PROCESS"] = idProcess;
                        // The new id comes from the manager for this process. It is read back into
                        // idTransition so the hidden field matches the stored row.
                        transitionRow["ID_TRANSITION"] = processWorkflowsManager.GetNewProcessTransitionIdentifier(idProcess);
                        idTransition = DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION", -1);
                        
                        //Always create a transition, since exception, multiple conditions and cycles are allowed.
                        if (idActivityTo != -1)
                        {
                            transitionRow["ID_ACTIVITY_TO"] = idActivityTo;
                            transitionRow["ID_PROCESS_TO"] = idProcess;
                        }
                        else
                        {
                            transitionRow["ID_ACTIVITY_TO"] = DBNull.Value;
                            transitionRow["ID_PROCESS_TO"] = DBNull.Value;
                        }

                        transitionRow["ID_ACTIVITY_FROM"] = idActivityFrom;
                        transitionRow["ID_PROCESS_FROM"] = idProcess;
                        // The new row is added to the same dataset that was fetched, and that
                        // whole dataset is passed to UpdateProcessTransition.
                        dsTransition.Tables["WFPROCESS_TRANSITION"].Rows.Add(transitionRow);

                        //Update the process
                        processWorkflowsManager.UpdateProcessTransition(dsTransition, pageController.CurrentUserIdentity);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Returning here writes no page header, form or closing tags, so no follow-up
                // submission happens after a failure.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            #endregion

            #region "Presentation logic"

            // The form posts back to ScriptPath. Each flag branch below adds its own hidden fields
            // and a script that sets QUERY (and sometimes VIEW) and submits.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"));
            pageController.Write("<body>");
            pageController.Write(@"<form style=""margin:0px"" id=""FORM_FILTER"" action=""" + pageController.ScriptPath + @""" method=""POST"">", false);
            // QUERY, ID_CONDITION_TYPE, both captions and VIEW start empty. The branch scripts
            // fill them in just before submitting.
            pageController.RegisterHiddenField("QUERY", string.Empty);
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            pageController.RegisterHiddenField("ID_CONDITION_TYPE", string.Empty);
            pageController.RegisterHiddenField("ACTION_FROM_CAPTION", string.Empty);
            pageController.RegisterHiddenField("ACTION_TO_CAPTION", string.Empty);
            pageController.RegisterHiddenField("VIEW", string.Empty);
            pageController.RegisterHiddenField("WINDOW_OPENER", windowOpener);
            pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", iconSize);
            pageController.RegisterHiddenField("PARTICIPANT_NAME", pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty));
            if (bUpdateActivity)
            {
                // Uses the first activity matched in the data phase and reopens
                // PROCESS_WORKFLOW_FORM in the GRAPH view.
                pageController.RegisterHiddenField("ID_ACTIVITY", DataAccess.GetInt32FieldValue(dsActivity.Tables[0].Rows[0], "ID_ACTIVITY", -1));
                pageController.Write(@"</form>");
                pageController.Write(@"<SCRIPT>document.getElementById('FORM_FILTER').QUERY.value='PROCESS_WORKFLOW_FORM';document.getElementById('FORM_FILTER').VIEW.value='GRAPH';document.getElementById('FORM_FILTER').submit();</SCRIPT>");
                dsActivity.Dispose();
            }
            if (bAddShape)
            {
                // Submits only when an activity with that name exists, sending its id with
                // DEL_REQUEST=Y and the echoed DELETE_FROM_FLASH. Otherwise the page ends with no
                // submission.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    pageController.RegisterHiddenField("DEL_REQUEST", "Y");
                    pageController.RegisterHiddenField("ID_ACTIVITY", DataAccess.GetInt32FieldValue(dsResult.Tables[0].Rows[0], "ID_ACTIVITY", -1));
                    pageController.RegisterHiddenField("DELETE_FROM_FLASH", bDeleteFromFlash ? "Y" : "N");
                    pageController.Write(@"</form>");
                    pageController.Write(@"<SCRIPT>document.getElementById('FORM_FILTER').QUERY.value='PROCESS_WORKFLOW_SAVE';document.getElementById('FORM_FILTER').VIEW.value='GRAPH';document.getElementById('FORM_FILTER').submit();</SCRIPT>");
                }

                // Disposed here; the bTransitionEvent branch, which also fills dsResult, can't run
                // in the same request.
                dsResult.Dispose();                
            }
            if (bAddTransition)
            {
                // The source activity's id becomes ID_ACTIVITY for
                // PROCESS_WORKFLOW_FORM_TRANSITION, together with ADDNEW_REQUEST=Y and CLOSE=Y.
                pageController.RegisterHiddenField("ID_ACTIVITY", DataAccess.GetInt32FieldValue(dsActivityFrom.Tables[0].Rows[0], "ID_ACTIVITY", -1));
                pageController.RegisterHiddenField("ADDNEW_REQUEST", "Y");
                pageController.RegisterHiddenField("CLOSE", "Y");
                // A target name matching no activity sends NEW_VALUE=END; otherwise NEW_VALUE is
                // the target's ID_ACTIVITY.
                if (dsActivityTo.Tables[0].Rows.Count == 0)
                {
                    pageController.RegisterHiddenField("NEW_VALUE", "END");
                }
                else
                {
                    pageController.RegisterHiddenField("NEW_VALUE", DataAccess.GetInt32FieldValue(dsActivityTo.Tables[0].Rows[0], "ID_ACTIVITY", -1));
                }
                pageController.Write(@"<SCRIPT>document.getElementById('FORM_FILTER').QUERY.value='PROCESS_WORKFLOW_FORM_TRANSITION';document.getElementById('FORM_FILTER').submit();</SCRIPT>");
            }
            if (bTransitionEvent)
            {
                // When the request already carried ID_TRANSITION, no field is registered here.
                // Only the id found in the data phase is added.
                if (pageController.GetHttpParameter("ID_TRANSITION", string.Empty).Length == 0)
                {
                    pageController.RegisterHiddenField("ID_TRANSITION", idEventTransition);
                }
                pageController.Write(@"<SCRIPT>");
                pageController.Write(@"document.getElementById('FORM_FILTER').QUERY.value='PROCESS_WORKFLOW_FORM_CONDITION';");
                // JavaScriptStringEncode escapes the name before it goes into a single-quoted
                // script literal, so a name such as O'Brien becomes O\'Brien and can't end the
                // string early.
                pageController.Write(@"document.getElementById('FORM_FILTER').ACTION_FROM_CAPTION.value='" + HttpUtility.JavaScriptStringEncode(actionFromName) + @"';");
                pageController.Write(@"document.getElementById('FORM_FILTER').ACTION_TO_CAPTION.value='" + HttpUtility.JavaScriptStringEncode(actionToName) + @"';");
                pageController.Write(@"document.getElementById('FORM_FILTER').ID_CONDITION_TYPE.value='CONDITION';");
                pageController.Write(@"document.getElementById('FORM_FILTER').submit();");
                pageController.Write(@"</SCRIPT>");
            }
            if (bAddCondition)
            {
                // The transition found or created in the data phase, so the condition form edits
                // that transition.
                pageController.RegisterHiddenField("ID_TRANSITION", idTransition);
                pageController.Write(@"<SCRIPT>");
                pageController.Write(@"document.getElementById('FORM_FILTER').QUERY.value='PROCESS_WORKFLOW_FORM_CONDITION';");
                pageController.Write(@"document.getElementById('FORM_FILTER').ACTION_FROM_CAPTION.value='" + HttpUtility.JavaScriptStringEncode(actionFromName) + @"';");
                pageController.Write(@"document.getElementById('FORM_FILTER').ACTION_TO_CAPTION.value='" + HttpUtility.JavaScriptStringEncode(actionToName) + @"';");
                pageController.Write(@"document.getElementById('FORM_FILTER').ID_CONDITION_TYPE.value='CONDITION';");
                pageController.Write(@"document.getElementById('FORM_FILTER').submit();");
                pageController.Write(@"</SCRIPT>");
            }
            // Removal happens after the other branches' output, in its own try. Its failures give
            // a deletion-specific message instead of the generic one.
            if (bRemoveTransition)
            {
                try
                {
                    #region "Removing transitions"

                    // Without ID_TRANSITION, every transition between the two named activities is
                    // removed. Otherwise the parameter is taken as a comma-separated list of ids.
                    if (pageController.GetHttpParameter("ID_TRANSITION", string.Empty).Equals(string.Empty))
                    {
                        filter = new FilterCriteriaCollection(); 
                        filter.Add(new FilterCriteria("NAME", actionFromName));
                        filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                        dsActivity = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                        
                        // A missing source activity gives -1, which is still used as the
                        // ID_ACTIVITY_FROM filter value.
                        if (dsActivity.Tables["WFACTIVITY"].Rows.Count > 0)
                        {
                            idActivityFrom = DataAccess.GetInt32FieldValue(dsActivity.Tables["WFACTIVITY"].Rows[0], "ID_ACTIVITY", -1);
                        }
                        else
                        {
                            idActivityFrom = -1;
                        }
                        dsActivity.Dispose();

                        filter["NAME"].Value = actionToName;
                        dsActivityTo = processWorkflowsManager.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY" }, null, filter, false);
                        
                        if (dsActivityTo.Tables["WFACTIVITY"].Rows.Count > 0)
                        {
                            idActivityTo = DataAccess.GetInt32FieldValue(dsActivityTo.Tables["WFACTIVITY"].Rows[0], "ID_ACTIVITY", -1);
                        }
                        else
                        {
                            idActivityTo = -1;
                        }
                        dsActivityTo.Dispose();

                        filter = new FilterCriteriaCollection();
                        filter.Add(idActivityTo != -1 ? new FilterCriteria("ID_ACTIVITY_TO", idActivityTo) : new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));
                        filter.Add(new FilterCriteria("ID_ACTIVITY_FROM", idActivityFrom));
                        filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                        dsTransition = processWorkflowsManager.GetProcessTransitions(null, null, filter);

                        // One filter is reused for every row, with only its ID_TRANSITION value
                        // replaced before each check and delete.
                        filter = new FilterCriteriaCollection();
                        filter.Add(new FilterCriteria("ID_TRANSITION", -1));
                        filter.Add(new FilterCriteria("ID_PROCESS", idProcess));
                        foreach (DataRow transitionRow in dsTransition.Tables[0].Rows)
                        {
                            filter["ID_TRANSITION"].Value =
                                DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION", -1);

                            //if the transition can be deleted, do so.
                            //Otherwise, don't remove any more transitions.
                            if (processWorkflowsManager.IsProcessTransitionDeletionAllowed(filter))
                            {
                                processWorkflowsManager.DeleteProcessTransition(filter, pageController.CurrentUserIdentity);
                            }
                            else
                            {
                                // Returning here also skips the WFCANVASFLASH script lines and the
                                // closing body and html tags.
                                pageController.WriteErrorMessage(
                                    pageController.GetLabel("ErrorTitleDeletionNotAllowed"),
                                    pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                                return;
                            }
                        }
                    }
                    else
                    {
                        filter = new FilterCriteriaCollection();
                        filter.Add(new FilterCriteria("ID_TRANSITION", -1));
                        filter.Add(new FilterCriteria("ID_PROCESS", idProcess));

                        // Example: "12,,x,15" splits into four entries; only 12 and 15 pass
                        // IsInt32 and are processed, and the rest are skipped without a message.
                        string[] transitionKeys = pageController.GetHttpParameter("ID_TRANSITION").Split
                            (Convert.ToChar(","));
                        foreach (string key in transitionKeys)
                        {
                            if (ConvertHelper.IsInt32(key))
                            {
                                filter["ID_TRANSITION"].Value = Convert.ToInt32(key);

                                //if the transition can be deleted, do so.
                                //Otherwise, don't remove any more transitions.
                                if (processWorkflowsManager.IsProcessTransitionDeletionAllowed(filter))
                                {
                                    processWorkflowsManager.DeleteProcessTransition(filter, pageController.CurrentUserIdentity);
                                }
                                else
                                {
                                    pageController.WriteErrorMessage(
                                        pageController.GetLabel("ErrorTitleDeletionNotAllowed"),
                                        pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Returns without the closing script and tags, as the refusal branches do.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), ex);
                    return;
                }
                
                // The same two parent-frame calls as after a transition update, written only when
                // every deletion went through.
                pageController.Write(@"<SCRIPT>parent.WFCANVASFLASH.userCanDoOperation('true');</SCRIPT>");
                pageController.Write(@"<SCRIPT>parent.WFCANVASFLASH.hideCursor('false');</SCRIPT>");
            }
            // Reached by every path that did not return early, closing the page opened by
            // BuildHtmlHeader.
            pageController.Write(@"</body>");
            pageController.Write(@"</html>");

            #endregion
        }
    }
}
