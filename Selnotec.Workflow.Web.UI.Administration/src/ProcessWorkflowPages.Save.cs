/*
 * Handles the posts from the workflow designer's activity dialog and activity list. Depending on
 * the request flags, it deletes several activities, deletes one, or adds, updates or duplicates
 * one WFACTIVITY row through ProcessWorkflowsManager. Request parameters are read first, and the
 * form fields only when the request is neither a multi-delete nor a delete posted from the GRAPH
 * view. Refusals and failures write an error and return early. On success the method writes a
 * hidden FORM_REDIR form carrying the navigation state, plus a script that notifies the parent
 * designer window ($WFD or WFCANVASFLASH) and then either resubmits that form or closes the
 * dialog.
 */
using System;
using System.Data;
using System.Text;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Text;
using Selnotec.My.Convertion;
using Selnotec.Workflow.Engine;
using ProcessesManager = Selnotec.Workflow.Processes.Design.ProcessesManager;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessWorkflowPages
  {
    #region Action : Save
    /// <summary>
    /// Runs the whole request in one pass: read parameters, run one branch, write the response
    /// page. The HTML header is written before any branch runs. Every early return after that point
    /// leaves out the body, the FORM_REDIR form, the notification script and the closing tags.
    /// </summary>
    public static void Save(PageController pageController)
    {
      // These defaults (null, 0, false) stay in place whenever the form block below is skipped,
      // and they still reach the hidden fields and the script written at the end of the page.
      string activityName = null;
      string description = null;
      string idActivityType = null;
      string idAssignType = null;
      string idDurationUnit = null;
      string idOverdueUnit = null;
      string help = null;
      string helpLink = null;
      string helpMail = null;
      string idExecType = null;
      string oldActivityName = null;
      string participantName = null;
      string subProcess = null;

      int idActivityAssignAs = 0;
      int idApplication = 0;
      int idRelDataLimit = 0;
      int idRelDataAssign = 0;
      int idParticipant = 0;
      int limit = 0;
      int overdueDuration = 0;
      int subProcessVersion = 0;
      int idProcess = 0;
      int idFolder = 0;
      int version = 0;
      int idOriginActivity = 0;
      int idActivityBlock = 0;

      bool durationWorkHour = false;
      bool skipFirstDelay = false;
      bool directLoopHistory = false;
      bool completeAsync = false;
      bool visible = false;
      bool splitEve = false;
      bool saveOk = false;
      bool isLimit = false;
      bool saveMailSetting = false;

      // VIEW identifies the posting screen. "GRAPH" skips reading the form fields on a delete, and
      // "LIST" makes a single delete also call DeleteFromXpdl.
      string action = pageController.GetHttpParameter("VIEW");
      int pageNo = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
      string sortedBy = pageController.GetHttpParameter("SORTBY", "PROCESS_NAME");
      string order = pageController.GetHttpParameter("ORDER", "ASC");
      // The branches are tested in the order multi-delete, delete, save, so MULTI_DEL_REQUEST=Y
      // wins over DEL_REQUEST. The deleteRequest flag is still consulted later when the page is
      // rendered.
      bool multiDeleteRequest = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N") == "Y";
      bool deleteRequest = pageController.GetHttpParameter("DEL_REQUEST", "N") == "Y";
      bool closeRequest = pageController.GetHttpParameter("CLOSE", "N") == "Y";
      // A duplicate request goes through the save branch but copies the activity named by
      // ID_ACTIVITY into a new row instead of editing it.
      bool duplicateRequest = pageController.GetHttpParameter("DUPLICATE_REQUEST", "N") == "Y";
      //We need to check whether some parameters are not undefined
      //(for example, come from the toolbar)
      idFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
      // A value of -1 marks an absent identifier. When ID_ACTIVITY is missing, mustAdd becomes
      // true further down.
      idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
      int idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
      version = pageController.GetInt32HttpParameter("VERSION", 1);
      // Matters only when a single delete is refused: the refusal is then sent to the canvas as a
      // script instead of being shown as an error page.
      bool deleteFromFlash = pageController.GetHttpParameter("DELETE_FROM_FLASH", "N") == "Y";
      string activityIconSize = pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", "large");
      // Checkbox parameters arrive as "ON" when ticked; the upper-cased comparison also accepts
      // "on".
      bool activityIconAll = pageController.GetHttpParameter("ACTIVITY_ICON_ALL", string.Empty).ToUpper() == "ON";
      
      if (!multiDeleteRequest)
      {
        // The form fields are read unless this is a delete coming from the GRAPH view, which posts
        // no form values to read.
        if (deleteRequest == false || action != "GRAPH")
        {
          // A missing or empty NAME gives an empty name. Otherwise the name goes through
          // Helper.EncodeName together with the administration setting that restricts names to
          // ANSI.
          activityName = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME"), true, null, pageController.AdministrationRestrictNamesToAnsi);
          description = pageController.GetHttpParameter("DESCRIPTION");
          durationWorkHour = pageController.GetHttpParameter("DURATION_WORKHOUR", string.Empty).ToUpper() == "ON";
          // For the integer fields below, -1 is the "not given" marker. The save branch turns it
          // into DBNull when it writes the row.
          idActivityAssignAs = pageController.GetInt32HttpParameter("ID_ACTIVITY_ASSIGN_AS", -1);
          idApplication = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
          idActivityType = pageController.GetHttpParameter("ID_ACTIVITY_TYPE");
          // The empty default keeps the IndexOf calls in saveMailSetting from running on null.
          idAssignType = pageController.GetHttpParameter("ID_ASSIGN_TYPE", string.Empty);
          idDurationUnit = pageController.GetHttpParameter("ID_DURATION_UNIT");
          idRelDataLimit = pageController.GetInt32HttpParameter("ID_RELDATA_LIMIT", -1);
          limit = pageController.GetInt32HttpParameter("LIMIT", -1);
          idRelDataAssign = pageController.GetInt32HttpParameter("ID_RELDATA_ASSIGN", -1);
          idParticipant = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
          // An empty SUBPROCESS makes the save clear SUBPROCESS, ID_EXEC_TYPE and
          // SUBPROCESS_VERSION together.
          subProcess = pageController.GetHttpParameter("SUBPROCESS", string.Empty);
          subProcessVersion = pageController.GetInt32HttpParameter("SUBPROCESS_VERSION", -1);
          overdueDuration = pageController.GetInt32HttpParameter("OVERDUE_DURATION", -1);
          idOverdueUnit = pageController.GetHttpParameter("OVERDUE_DURATION_UNIT");      
          idExecType = pageController.GetHttpParameter("ID_EXEC_TYPE");
          completeAsync = pageController.GetHttpParameter("COMPLETE_ASYNC", string.Empty).ToUpper() == "ON";
          skipFirstDelay = pageController.GetHttpParameter("SKIP_FIRST_DELAY", string.Empty).ToUpper() == "ON";
          directLoopHistory = pageController.GetHttpParameter("DIRECT_LOOP_HISTORY", string.Empty).ToUpper() == "ON";
          splitEve = pageController.GetHttpParameter("SPLIT", string.Empty).ToUpper() == "ON";
          idActivityBlock = pageController.GetInt32HttpParameter("ID_ACTIVITY_BLOCK", -1);
          
          // VISIBLE, like the other checkboxes, becomes false when it is absent from the post.
          visible = pageController.GetHttpParameter("VISIBLE", string.Empty).ToUpper() == "ON";
          help = ((PageController)pageController).Server.HtmlDecode(pageController.GetHttpParameter("HELP", string.Empty)); // Nous autorisons l'utilisation des balisesHTML dans le champs d'aide pour la mise en forme. Le navigateur se charge alors de faire l'encodage en Html interprétable par le client.
          helpLink = pageController.GetHttpParameter("HELP_LINK", string.Empty);
          helpMail = pageController.GetHttpParameter("HELP_MAIL", string.Empty);
          // True for any assign type that contains "PUSH_MANUAL" or "PULL", except exactly
          // "PUSH_MANUAL_BYINITIATOR". Only a newly added activity uses it, to default
          // NOTIFY_ASSIGN_TODO.
          saveMailSetting = (idAssignType.IndexOf("PUSH_MANUAL", StringComparison.Ordinal) >= 0 || idAssignType.IndexOf("PULL", StringComparison.Ordinal) >= 0) && idAssignType != "PUSH_MANUAL_BYINITIATOR";
          // Example: LIMIT=3 without ID_RELDATA_LIMIT gives true, and both at -1 gives false. Only
          // a newly added activity uses it, to default NOTIFY_DELAY.
          isLimit = (idRelDataLimit >= 0 || limit >= 0) ? true : false;
        }
      }
      // One DataAccess is shared by both managers, so their calls run over the same provider and
      // connection string.
      DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName,
        pageController.DatabaseConnectionString);
      ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(dataAccess);
      ProcessesManager processesManager = new ProcessesManager(dataAccess);
      // Both flags come from the identifier as posted, before a duplicate resets idActivity to -1,
      // so duplicates carry their own flag through the code. A multi-delete without ID_ACTIVITY
      // also ends up with mustAdd true.
      bool mustAdd = idActivity < 0;
      bool mustUpdate = (idActivity >= 0 && deleteRequest == false);
      // This filter is built once with the posted identifier and reused for the delete checks, for
      // loading the row to update and for reading the duplicate's source row. The multi-delete
      // loop overwrites its ID_ACTIVITY value for each item.
      FilterCriteriaCollection processWorkflowFilterCriterias = new FilterCriteriaCollection();
      processWorkflowFilterCriterias.Add(new FilterCriteria("ID_ACTIVITY", idActivity,
        ComparisonOperators.Equals));
      processWorkflowFilterCriterias.Add(new FilterCriteria("ID_PROCESS", idProcess,
        ComparisonOperators.Equals));

      // Read once. It gates the subflow check, the writing of the core activity fields, and the
      // designer calls in the final script.
      bool procReadOnly = processWorkflowsManager.IsProcessReadOnly(idProcess);

      // The header script tells the designer that no user operation is allowed while this page
      // works. The delete and close script near the end passes 'true' again.
      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false, false, true, "HTML 5", false, true, true, "");
      ((PageController)pageController).Write("<script src=\"" + ((PageController)pageController).JsCommonFolderPath + "dialog.js?v=" + ((PageController)pageController).Version + "\" type=\"text/javascript\"></script>");
      ((PageController)pageController).Write("<script type=\"text/javascript\">");
      ((PageController)pageController).Write("  var win_wfd = null;");
      ((PageController)pageController).Write("  if(window.parent != null) { win_wfd = window.parent.$WFD;} ");
      ((PageController)pageController).Write("\tif (win_wfd != null) {");
      ((PageController)pageController).Write("\t\tif (typeof(win_wfd.addNewActivity) != 'undefined') {");
      ((PageController)pageController).Write("          win_wfd.userCanDoOperation('false');");
      ((PageController)pageController).Write("\t\t}");
      ((PageController)pageController).Write("\t}");
      ((PageController)pageController).Write("</script>");

      ((PageController)pageController).Write("</head>");

      // For this branch, the final script only resubmits FORM_REDIR, with QUERY set to
      // PROCESS_WORKFLOW_LIST.
      if (multiDeleteRequest)
      {
        try
        {
          // SELECTION is a comma-separated list of identifiers, and entries that are not integers
          // are skipped. Deletion stops at the first activity that others reference through
          // "assign as". Activities already deleted in the loop stay deleted, so the order is
          // rebuilt before that stop.
          string[] arrActivityId = pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(","));
          foreach (string strActivityId in arrActivityId)
          {
            if (ConvertHelper.IsInt32(strActivityId))
            {
              int iActivityId = Convert.ToInt32(strActivityId);
              // Reuses the shared filter by changing its ID_ACTIVITY value, so each permission
              // check and delete targets the current item.
              processWorkflowFilterCriterias["ID_ACTIVITY"].Value = iActivityId;
              if (processWorkflowsManager.IsProcessWorkflowDeletionAllowed(processWorkflowFilterCriterias))
              {

                // The XPDL entry is removed before the database row is deleted, once for each
                // allowed activity.
                DeleteFromXpdl(iActivityId, idProcess, processWorkflowsManager);
                processWorkflowsManager.DeleteProcessWorkflow(processWorkflowFilterCriterias,
                  pageController.Settings, pageController.CurrentUserIdentity);
              }
              else
              {
                // Builds the error text from the locked activity's name and the names of every
                // activity whose ID_PROCESS_ASSIGN_AS and ID_ACTIVITY_ASSIGN_AS point at it.
                string lockedActivityName = processWorkflowsManager.GetActivityName(idProcess, iActivityId);
                FilterCriteriaCollection fltDependencies = new FilterCriteriaCollection();
                fltDependencies.Add(new FilterCriteria("ID_PROCESS_ASSIGN_AS", idProcess, ComparisonOperators.Equals));
                fltDependencies.Add(new FilterCriteria("ID_ACTIVITY_ASSIGN_AS", iActivityId, ComparisonOperators.Equals));
                DataSet oProcessWorkflowDs = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null, fltDependencies, false);
                string depNames = string.Empty;
                // Joins the names with ", ". For example, rows named Approve and Check give
                // "Approve, Check", and no rows leave the string empty.
                foreach (DataRow row in oProcessWorkflowDs.Tables[0].Rows)
                  depNames += (depNames == string.Empty ? DataAccess.GetStringFieldValue(row, "NAME") : ", " +
                    DataAccess.GetStringFieldValue(row, "NAME"));

                processWorkflowsManager.ReOrderProcessWorkflow(idProcess);
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"),
                  pageController.GetLabel("ErrorDescriptionCannotDeleteActivityAssignAsMethod",
                  new string[] { lockedActivityName, depNames }));
                // Leaves without writing the body or the redirect form, so only the header and the
                // error message reach the browser.
                return;
              }
            }
          }

          // Runs once after the loop, so the display order is rebuilt a single time for the whole
          // batch.
          processWorkflowsManager.ReOrderProcessWorkflow(idProcess);

          saveOk = true;

        }
        catch (Exception e)
        {
          // On any exception saveOk is false, and the script lets the canvas accept operations
          // again and reports removeActivityState(false).
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"),
              pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), e);

          saveOk = false;
          ((PageController)pageController).Write("<script type=\"text/javascript\">");
          ((PageController)pageController).Write("if (parent!=null) {");
          ((PageController)pageController).Write("\tif (typeof(parent.WFCANVASFLASH)!='undefined') {");
          ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.setVariable('wfCanvas_strUserCanDoOperation','true');");
          ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
          ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.removeActivityState(" + (saveOk ? "true" : "false") + ");");
          ((PageController)pageController).Write("\t}");
          ((PageController)pageController).Write("}");
          ((PageController)pageController).Write("</script>");
          return;
        }
      }
      else if (deleteRequest)
      {

        // No matching row means the activity is already gone, which is reported as such instead of
        // as a failure.
        if (processWorkflowsManager.CountProcessWorkflow(processWorkflowFilterCriterias) == 0)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"),
            pageController.GetLabel("ErrorDescriptionDeleted"));
          return;
        }

        // Deletion is refused when the manager reports that the activity cannot be deleted; the
        // dependent activities are then listed by their assign-as reference.
        if (!processWorkflowsManager.IsProcessWorkflowDeletionAllowed(processWorkflowFilterCriterias))
        {

          string lockedActivityName = processWorkflowsManager.GetActivityName(idProcess, idActivity);
          FilterCriteriaCollection fltDependencies = new FilterCriteriaCollection();
          fltDependencies.Add(new FilterCriteria("ID_PROCESS_ASSIGN_AS", idProcess, ComparisonOperators.Equals));
          fltDependencies.Add(new FilterCriteria("ID_ACTIVITY_ASSIGN_AS", idActivity, ComparisonOperators.Equals));
          DataSet oProcessWorkflowDs = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null, fltDependencies, false);
          string depNames = string.Empty;
          foreach (DataRow row in oProcessWorkflowDs.Tables[0].Rows)
            depNames += (depNames == string.Empty ? DataAccess.GetStringFieldValue(row, "NAME") : ", " +
              DataAccess.GetStringFieldValue(row, "NAME"));

          // The label is passed through StringsHelper.FormatUnicodeStringToHexa before it is
          // embedded in the single-quoted JavaScript argument of removeActivityState.
          if (deleteFromFlash)
          {
            ((PageController)pageController).Write("<script type=\"text/javascript\">");
            ((PageController)pageController).Write("if (parent!=null) {");
            ((PageController)pageController).Write("\tif (typeof(parent.WFCANVASFLASH)!='undefined') {");
            ((PageController)pageController).Write("      parent.WFCANVASFLASH.userCanDoOperation('true');");
            ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
            ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.removeActivityState(false, '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorDescriptionCannotDeleteActivityAssignAsMethod",
              new string[] { lockedActivityName, depNames })) + "');");
            ((PageController)pageController).Write("\t}");
            ((PageController)pageController).Write("}");
            ((PageController)pageController).Write("</script>");
            return;
          }
          else
          {
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"),
              pageController.GetLabel("ErrorDescriptionCannotDeleteActivityAssignAsMethod",
              new string[] { lockedActivityName, depNames }));
            return;
          }
        }
        else
        {
          try
          {
            // Only a delete posted from the LIST view removes the XPDL entry here; a delete from
            // the GRAPH view skips DeleteFromXpdl.
            if (action == "LIST")
            {
              DeleteFromXpdl(idActivity, idProcess, processWorkflowsManager);
            }
            // saveOk is set before the reorder, so a failure in ReOrderProcessWorkflow still sends
            // control to the catch block, which sets it back to false.
            processWorkflowsManager.DeleteProcessWorkflow(processWorkflowFilterCriterias,
              pageController.Settings, pageController.CurrentUserIdentity);
            saveOk = true;

            processWorkflowsManager.ReOrderProcessWorkflow(idProcess);
          }
          catch (Exception e)
          {
            // Same error reporting as the multi-delete failure: an error page, plus a script that
            // unblocks the canvas and reports the removal as failed.
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
              pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
            saveOk = false;
            ((PageController)pageController).Write("<script type=\"text/javascript\">");
            ((PageController)pageController).Write("if (parent!=null) {");
            ((PageController)pageController).Write("\tif (typeof(parent.WFCANVASFLASH)!='undefined') {");
            ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.setVariable('wfCanvas_strUserCanDoOperation','true');");
            ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
            ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.removeActivityState(" + (saveOk ? "true" : "false") + ");");
            ((PageController)pageController).Write("\t}");
            ((PageController)pageController).Write("}");
            ((PageController)pageController).Write("</script>");
            return;
          }
        }
      }
      else
      {
        try
        {
          DataSet dataSet;
          DataRow dataRow;

          // A subflow activity must name an existing process. This check is skipped for read-only
          // processes, whose core fields are not written anyway.
          if (procReadOnly == false && idActivityType == "SUBFLOW")
          {
            FilterCriteriaCollection subProcessCollection = new FilterCriteriaCollection();
            subProcessCollection.Add(new FilterCriteria("NAME", subProcess, ComparisonOperators.Equals));
            // With no version given, any process with that name passes. With a version, the name
            // and version must match together.
            if (subProcessVersion != -1)
            {
              subProcessCollection.Add(new FilterCriteria("VERSION", subProcessVersion, ComparisonOperators.Equals));
            }
            if (processesManager.CountProcesses(subProcessCollection) == 0)
            {
              // The closeActionDialog argument follows mustAdd, so the dialog's close script can
              // tell a new activity from an edited one.
              pageController.WriteErrorMessage(
                pageController.GetLabel("AdministrationErrorTitle"),
                pageController.GetLabel("ProcessWorkflowSubProcessNotFound"),
                true,
                "closeActionDialog(" + (mustAdd ? "true" : "false") + ")");
              return;
            }
          }

          // The source identifier is kept in idOriginActivity, and idActivity becomes -1 so that
          // the name check and the later identifier assignment treat the copy as new.
          if (duplicateRequest)
          {
            idOriginActivity = idActivity;
            idActivity = -1;
          }

          // Checks the posted name against the process's activities, passing the current
          // identifier, or -1 for an add or duplicate.
          if (processWorkflowsManager.ProcessWorkflowExists(idProcess, activityName, idActivity))
          {
            if (duplicateRequest)
            {
              // Finds the first free prefix. Example: if "COPY1_Review" exists and "COPY2_Review"
              // does not, the copy is named "COPY2_Review". A duplicate whose name is not taken
              // keeps it unchanged.
              int counter = 1;
              while (processWorkflowsManager.ProcessWorkflowExists(idProcess, "COPY" + counter.ToString() + "_" + activityName, -1))
                counter++;
              activityName = "COPY" + counter.ToString() + "_" + activityName;
              // A prefixed name longer than 64 characters is rejected, not truncated.
              if (activityName.Length > 64)
              {
                // The manager is asked to roll back its transaction before the length error is
                // written.
                processWorkflowsManager.RollBackTransaction();
                pageController.WriteErrorMessage(
                  pageController.GetLabel("ErrorTitleActionNameLengthExceeds"),
                  pageController.GetLabel("ErrorDescriptionActionNameLengthExceeds"));
                return;
              }
            }
            else
            {
              // Outside duplication, a taken name is an error, and the dialog is closed with the
              // add or edit flag.
              pageController.WriteErrorMessage(
                ((PageController)pageController).GetLabel("ErrorTitleNotUniqueRecord"),
                ((PageController)pageController).GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueName")),
                true,
                "closeActionDialog(" + (mustAdd ? "true" : "false") + ")");
              return;
            }
          }

          // New and duplicated activities start from an empty WFACTIVITY row. An update loads the
          // existing row, and if no row matches, Rows[0] throws and the catch below reports an
          // unexpected error.
          if (mustAdd || duplicateRequest)
          {
            dataSet = processWorkflowsManager.GetEmptyProcessWorkflow();
            dataRow = dataSet.Tables["WFACTIVITY"].NewRow();
          }
          else
          {
            dataSet = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null,
              processWorkflowFilterCriterias, false);
            dataRow = dataSet.Tables["WFACTIVITY"].Rows[0];
          }

          if (duplicateRequest)
          {
            // The shared filter still holds the source identifier, so this call loads the activity
            // being copied even though idActivity is now -1.
            DataSet oldProcessWorkflowDs = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null,
              processWorkflowFilterCriterias, false);
            // Every column is copied, including ID_ACTIVITY and DISP_ORDER. That is why this copy
            // must run before the block below replaces those two columns.
            for (int i = 0; i < oldProcessWorkflowDs.Tables["WFACTIVITY"].Columns.Count; i++)
            {
              dataRow[oldProcessWorkflowDs.Tables["WFACTIVITY"].Columns[i].ColumnName] = oldProcessWorkflowDs.Tables["WFACTIVITY"].Rows[0][oldProcessWorkflowDs.Tables["WFACTIVITY"].Columns[i].ColumnName];
            }
            oldProcessWorkflowDs.Dispose();
          }

          if (mustAdd || duplicateRequest)
          {
            // The copy or the new activity gets a fresh identifier and the next display order.
            // Later steps, such as DeleteRequiredActivityParameters, use this new idActivity.
            idActivity = processWorkflowsManager.GetNewProcessWorkflowIdentifier(idProcess);
            dataRow["ID_ACTIVITY"] = idActivity;
            dataRow["DISP_ORDER"] = processWorkflowsManager.GetNewProcessWorkflowDispOrder(idProcess);
          }

          // Notification defaults apply only to a brand-new activity. A duplicate keeps the
          // NOTIFY_* values copied from its source.
          if (mustAdd)
          {
            dataRow["ID_PROCESS"] = idProcess;
            // Subflows and automatic system assignment get every notification switched off.
            if (idActivityType == "SUBFLOW" || idAssignType == "PUSH_AUTO_SYSTEM")
            {
              dataRow["NOTIFY_ASSIGN_TODO"] = "N";
              dataRow["NOTIFY_TODO"] = "N";
              dataRow["NOTIFY_DELAY"] = "N";
              dataRow["NOTIFY_CANCEL_ASSIGN"] = "N";
            }
            else
            {
              if (saveMailSetting)
              {
                dataRow["NOTIFY_ASSIGN_TODO"] = "Y";
              }
              else
              {
                dataRow["NOTIFY_ASSIGN_TODO"] = "N";
              }
              // For other activities, NOTIFY_TODO and NOTIFY_CANCEL_ASSIGN are always on, while
              // assign and delay notifications depend on saveMailSetting and isLimit.
              dataRow["NOTIFY_TODO"] = "Y";
              if (isLimit)
              {
                dataRow["NOTIFY_DELAY"] = "Y";
              }
              else
              {
                dataRow["NOTIFY_DELAY"] = "N";
              }
              dataRow["NOTIFY_CANCEL_ASSIGN"] = "Y";
            }
          }

          // For a read-only process none of the core fields below are written, and oldActivityName
          // stays null.
          if (procReadOnly == false)
          {
            // The previous name is captured before NAME is overwritten and is sent back in
            // OLD_ACTIVITYNAME and in the designer call. For a new row it is read from the empty
            // row.
            oldActivityName = DataAccess.GetStringFieldValue(dataRow["NAME"]);

            dataRow["NAME"] = activityName;
            dataRow["DESCRIPTION"] = description;

            dataRow["DURATION_WORKHOUR"] = durationWorkHour ? "Y" : "N";

            // The assign-as reference is always stored as a pair (process and activity), or
            // cleared as a pair.
            if (idActivityAssignAs == -1)
            {
              dataRow["ID_PROCESS_ASSIGN_AS"] = DBNull.Value;
              dataRow["ID_ACTIVITY_ASSIGN_AS"] = DBNull.Value;
            }
            else
            {
              dataRow["ID_PROCESS_ASSIGN_AS"] = idProcess;
              dataRow["ID_ACTIVITY_ASSIGN_AS"] = idActivityAssignAs;
            }

            if (idApplication == -1)
            {
              dataRow["ID_APPLICATION"] = DBNull.Value;
            }
            else
            {
              // When the stored application differs from the posted one, the required parameters
              // of the old application are deleted before the new identifier replaces it.
              if (dataRow["ID_APPLICATION"] != DBNull.Value && Convert.ToInt32(dataRow["ID_APPLICATION"]) != idApplication)
                processWorkflowsManager.DeleteRequiredActivityParameters(idActivity, idProcess, Convert.ToInt32(dataRow["ID_APPLICATION"]), pageController.CurrentUserIdentity);

              dataRow["ID_APPLICATION"] = idApplication;
            }

            dataRow["ID_ACTIVITY_TYPE"] = idActivityType;

            // The -1 sentinels for ID_RELDATA_LIMIT, LIMIT, ID_PARTICIPANT and OVERDUE_DURATION
            // become DBNull instead of being stored as -1.
            if (idRelDataLimit == -1)
            {
              dataRow["ID_RELDATA_LIMIT"] = DBNull.Value;
            }
            else
            {
              dataRow["ID_RELDATA_LIMIT"] = idRelDataLimit;
            }

            if (limit == -1)
            {
              dataRow["LIMIT"] = DBNull.Value;
            }
            else
            {
              dataRow["LIMIT"] = limit;
            }

            dataRow["ID_ASSIGN_TYPE"] = idAssignType;

            // ID_RELDATA_ASSIGN and ID_PROCESS_ASSIGN are set or cleared together, with the
            // process taken from the current one.
            if (idRelDataAssign == -1)
            {
              dataRow["ID_RELDATA_ASSIGN"] = DBNull.Value;
              dataRow["ID_PROCESS_ASSIGN"] = DBNull.Value;
            }
            else
            {
              dataRow["ID_RELDATA_ASSIGN"] = idRelDataAssign;
              dataRow["ID_PROCESS_ASSIGN"] = idProcess;
            }

            if (idParticipant == -1)
            {
              dataRow["ID_PARTICIPANT"] = DBNull.Value;
            }
            else
            {
              dataRow["ID_PARTICIPANT"] = idParticipant;
            }

            dataRow["ID_DURATION_UNIT"] = idDurationUnit;

            if (overdueDuration == -1)
            {
              dataRow["OVERDUE_DURATION"] = DBNull.Value;
            }
            else
            {
              dataRow["OVERDUE_DURATION"] = overdueDuration;
            }

            dataRow["OVERDUE_DURATION_UNIT"] = idOverdueUnit;

            // Without a subprocess, the execution type and version are cleared as well, whatever
            // ID_EXEC_TYPE was posted.
            if (subProcess == string.Empty)
            {
              dataRow["SUBPROCESS"] = DBNull.Value;
              dataRow["ID_EXEC_TYPE"] = DBNull.Value;
              dataRow["SUBPROCESS_VERSION"] = DBNull.Value;
            }
            else
            {
              dataRow["SUBPROCESS"] = subProcess;
              dataRow["ID_EXEC_TYPE"] = idExecType;
              if (subProcessVersion == -1)
              {
                dataRow["SUBPROCESS_VERSION"] = DBNull.Value;
              }
              else
              {
                dataRow["SUBPROCESS_VERSION"] = subProcessVersion;
              }
            }
          }

          // The settings from here to the help fields are written even for read-only processes.
          // COMPLETE_ASYNC is stored as "Y" or DBNull, never as "N".
          if (completeAsync)
          {
            dataRow["COMPLETE_ASYNC"] = "Y";
          }
          else
          {
            dataRow["COMPLETE_ASYNC"] = DBNull.Value;
          }

          // SKIP_FIRST_DELAY is stored only for APPLICATION activities assigned with
          // PUSH_AUTO_SYSTEM, and is null for every other combination.
          if (idActivityType == "APPLICATION" && idAssignType == "PUSH_AUTO_SYSTEM")
          {
            dataRow["SKIP_FIRST_DELAY"] = skipFirstDelay ? "Y" : "N";
          }
          else
          {
            dataRow["SKIP_FIRST_DELAY"] = DBNull.Value;
          }

          // Enregistrement du paramètre DIRECT_LOOP_HISTORY si l'activité est type application, manuel ou route EVENEMENT (et SPLIT coché)
          if (idActivityType == "APPLICATION" ||
            idActivityType == "MANUAL" ||
            (idActivityType == "ROUTE" && splitEve))
            dataRow["DIRECT_LOOP_HISTORY"] = directLoopHistory ? "Y" : "N";
          else
            dataRow["DIRECT_LOOP_HISTORY"] = DBNull.Value;

          // Gestion de la coordination pour le type d'activité ROUTE
          if (idActivityType == "ROUTE")
          {
            // SPLIT and ID_ACTIVITY_BLOCK have meaning only for ROUTE and are cleared for every
            // other activity type.
            dataRow["SPLIT"] = splitEve ? "Y" : "N";

            if (idActivityBlock != -1)
              dataRow["ID_ACTIVITY_BLOCK"] = idActivityBlock;
            else
              dataRow["ID_ACTIVITY_BLOCK"] = DBNull.Value;
          }
          else
          {
            dataRow["SPLIT"] = DBNull.Value;
            dataRow["ID_ACTIVITY_BLOCK"] = DBNull.Value;
          }

          // Visibility and help values are stored exactly as read. HELP keeps the HTML-decoded
          // text from the form.
          dataRow["VISIBLE"] = visible ? "Y" : "N";
          dataRow["HELP"] = help;
          dataRow["HELP_LINK"] = helpLink;
          dataRow["HELP_MAIL"] = helpMail;

          // Only a new row has to be attached to the table. A loaded row already belongs to it, so
          // adding it again would fail.
          if (mustAdd || duplicateRequest)
            dataSet.Tables["WFACTIVITY"].Rows.Add(dataRow);

          // A duplicate passes the source identifier to the manager along with the dataset; a
          // plain add or update uses the overload without it.
          if (duplicateRequest)
          {
            processWorkflowsManager.UpdateProcessWorkflow(dataSet, idOriginActivity, pageController.CurrentUserIdentity);
          }
          else
            processWorkflowsManager.UpdateProcessWorkflow(dataSet, pageController.CurrentUserIdentity);

          dataSet.Dispose();
        }
        catch (Exception e)
        {
          // A failed save writes only the error page, with no script to the canvas, and returns.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
            pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
          return;
        }
      }

      // The participant name is looked up only for a save with a participant. The designer call
      // uses "SYSTEM" when it stays empty.
      if (deleteRequest == false && idParticipant != -1)
        participantName = processWorkflowsManager.GetParticipantName(idParticipant);

      ((PageController)pageController).Write("<body>");
      ((PageController)pageController).Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + ((PageController)pageController).ScriptPath + "\">", false);

      ((PageController)pageController).RegisterHiddenField("QUERY", (multiDeleteRequest ? "PROCESS_WORKFLOW_LIST" : "PROCESS_WORKFLOW_FORM"));
      ((PageController)pageController).RegisterHiddenField("ID_ACTIVITY", idActivity);
      ((PageController)pageController).RegisterHiddenField("ACTIVITY_NAME", activityName);
      ((PageController)pageController).RegisterHiddenField("ID_PARTICIPANT", idParticipant);
      ((PageController)pageController).RegisterHiddenField("ID_ASSIGN_TYPE", idAssignType);
      ((PageController)pageController).RegisterHiddenField("ID_EXEC_TYPE", idExecType);
      ((PageController)pageController).RegisterHiddenField("SUBPROCESS", subProcess);
      ((PageController)pageController).RegisterHiddenField("SUBPROCESS_VERSION", subProcessVersion);
      ((PageController)pageController).RegisterHiddenField("DESCRIPTION", description);
      ((PageController)pageController).RegisterHiddenField("ID_FOLDER", idFolder);
      ((PageController)pageController).RegisterHiddenField("ID_PROCESS", idProcess);
      ((PageController)pageController).RegisterHiddenField("VERSION", version);
      ((PageController)pageController).RegisterHiddenField("SORTBY", sortedBy);
      ((PageController)pageController).RegisterHiddenField("ORDER", order);
      ((PageController)pageController).RegisterHiddenField("ABSOLUTE_PAGE", pageNo);
      ((PageController)pageController).RegisterHiddenField("VIEW", action);

      ((PageController)pageController).RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
      ((PageController)pageController).RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      ((PageController)pageController).RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      ((PageController)pageController).RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      ((PageController)pageController).RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      ((PageController)pageController).RegisterHiddenField("ACTIVITY_ICON_SIZE", activityIconSize);
      ((PageController)pageController).RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
      ((PageController)pageController).RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));

      // The redirect form records the outcome with REMOVE_ACTIVITY, ADD_ACTIVITY or
      // UPDATE_ACTIVITY. Only a delete leaves out ID_ACTIVITY_TYPE.
      if (deleteRequest)
      {
        ((PageController)pageController).RegisterHiddenField("REMOVE_ACTIVITY", "Y");
      }
      else
      {
        // A duplicate is reported as an add. An update also carries OLD_ACTIVITYNAME so that a
        // rename can be matched with the previous name.
        if (mustAdd || duplicateRequest)
        {
          ((PageController)pageController).RegisterHiddenField("ADD_ACTIVITY", "Y");
        }
        else if (mustUpdate && !duplicateRequest)
        {
          ((PageController)pageController).RegisterHiddenField("UPDATE_ACTIVITY", "Y");
          ((PageController)pageController).RegisterHiddenField("OLD_ACTIVITYNAME", oldActivityName);
        }

        ((PageController)pageController).RegisterHiddenField("ID_ACTIVITY_TYPE", idActivityType);
      }
      ((PageController)pageController).RegisterHiddenField("SPLIT", splitEve ? "Y" : "N");
      ((PageController)pageController).Write("</form>");

      ((PageController)pageController).Write("<script type=\"text/javascript\">");
      // Appel des méthodes permettant de mettre à jour le modèle
      ((PageController)pageController).Write("if (win_wfd != null) {");
      ((PageController)pageController).Write("\tif ((typeof(win_wfd.addNewTransitionFromDalviVio)=='undefined') && " + ((procReadOnly) ? "false" : "true") + ") {");
      ((PageController)pageController).Write("\t\tdocument.getElementById('FORM_REDIR').QUERY.value='XPDL_SAVEACTIVITY';");
      ((PageController)pageController).Write("\t} else {");
      ((PageController)pageController).Write("\t\tdocument.getElementById('FORM_REDIR').QUERY.value='" + (deleteRequest ? "PROCESS_WORKFLOW_LIST" : "PROCESS_WORKFLOW_FORM") + "';");
      ((PageController)pageController).Write("\t}");
      ((PageController)pageController).Write("}");

      // Before this point the script has set QUERY to XPDL_SAVEACTIVITY when the designer window
      // exists, lacks addNewTransitionFromDalviVio and the process is not read-only. A save
      // notifies the designer and resubmits the form; delete and close close the dialog instead; a
      // multi-delete only resubmits.
      if (multiDeleteRequest == false)
      {
        if (!deleteRequest)
        {
          ((PageController)pageController).Write("if (win_wfd != null) {");
          // Each string argument is JavaScript-encoded before it goes into a single-quoted
          // literal, and subProcessVersion is written as a plain number. For read-only processes
          // the call is wrapped in if(false), so it never runs.
          if (!duplicateRequest)
          {
            ((PageController)pageController).Write("\tif (typeof(win_wfd.addNewActivity) != 'undefined') {");
            ((PageController)pageController).Write("\t\tif (" + ((procReadOnly) ? "false" : "true") + ") {");
            ((PageController)pageController).Write("\t\t\twin_wfd.addNewActivity('true','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(activityName, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(!string.IsNullOrEmpty(participantName) ? participantName : "SYSTEM", false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(oldActivityName, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(description, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(idAssignType, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(idExecType, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(subProcess, false) + "','" + subProcessVersion.ToString() + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(activityIconSize, false) + "','" + (activityIconAll ? "true" : "false") + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(processWorkflowsManager.GetActivityName(idProcess, idActivityAssignAs), false) + "', " + (splitEve ? "true" : "false") + ");");
            ((PageController)pageController).Write("\t\t}");
          }
          else
          {
            ((PageController)pageController).Write("\tif (typeof(win_wfd.duplicateActivity) != 'undefined') {");
            ((PageController)pageController).Write("\t\tif (" + ((procReadOnly) ? "false" : "true") + ") {");
            ((PageController)pageController).Write("\t\t\twin_wfd.duplicateActivity('true','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(activityName, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(!string.IsNullOrEmpty(participantName) ? participantName : "SYSTEM", false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(oldActivityName, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(description, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(idAssignType, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(idExecType, false) + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(subProcess, false) + "','" + subProcessVersion.ToString() + "','" + Microsoft.Security.Application.Encoder.JavaScriptEncode(processWorkflowsManager.GetActivityName(idProcess, idActivityAssignAs), false) + "', " + (splitEve ? "true" : "false") + ");");
            ((PageController)pageController).Write("      }");
          }
          ((PageController)pageController).Write("      win_wfd.userCanDoOperation('false');");
          ((PageController)pageController).Write("\t\twin_wfd.wfCanvas_blnAddUpdateActivity();");
          ((PageController)pageController).Write("\t}");
          ((PageController)pageController).Write("}");

          ((PageController)pageController).Write("document.getElementById('FORM_REDIR').submit();");
        }
        // Delete and close do not submit FORM_REDIR. They unblock the canvas and designer, report
        // saveOk to removeActivityState, refresh the popup page or list document, and close the
        // $WFD_ACTIVITY dialog after replacing its beforeClose and close handlers with empty ones.
        if (deleteRequest || closeRequest)
        {
          ((PageController)pageController).Write("if (parent!=null) {");
          ((PageController)pageController).Write("\tif (typeof(parent.WFCANVASFLASH)!='undefined') {");
          ((PageController)pageController).Write("      parent.WFCANVASFLASH.userCanDoOperation('true');");
          ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
          ((PageController)pageController).Write("\t\tparent.WFCANVASFLASH.removeActivityState(" + (saveOk ? "true" : "false") + ");");
          ((PageController)pageController).Write("\t}");
          ((PageController)pageController).Write("}");
          ((PageController)pageController).Write("if (win_wfd != null) {");
          ((PageController)pageController).Write("\tif (typeof(win_wfd.addNewActivity) != 'undefined') {");
          ((PageController)pageController).Write("      win_wfd.userCanDoOperation('true');");
          ((PageController)pageController).Write("\t\twin_wfd.wfCanvas_blnAddUpdateActivity();");
          ((PageController)pageController).Write("\t}");
          ((PageController)pageController).Write("}");

          // Popup action page
          ((PageController)pageController).Write("if (win_wfd != null) {");
          ((PageController)pageController).Write("  if (typeof(win_wfd.addNewActivity) == 'undefined') {");
          ((PageController)pageController).Write("\t  if (win_wfd.refreshPage != null) {");
          ((PageController)pageController).Write("      win_wfd.refreshPage();");
          ((PageController)pageController).Write("    }");
          ((PageController)pageController).Write("  }");
          ((PageController)pageController).Write("}");
          // Popup action list only
          if (deleteRequest)
          {
            ((PageController)pageController).Write("if (win_wfd != null) {");
            ((PageController)pageController).Write("\tif (typeof(win_wfd.addNewActivity) != 'undefined') {");
            ((PageController)pageController).Write("\t\twin_wfd.removeActivityState(" + (saveOk ? "true" : "false") + ")");
            ((PageController)pageController).Write("\t}");
            ((PageController)pageController).Write("}");

            ((PageController)pageController).Write("if (parent != null) {");
            ((PageController)pageController).Write("  if (typeof(parent.WFCANVASFLASH) == 'undefined') {");
            ((PageController)pageController).Write("      if(window.parent.$WFD_SHOW_LIST_DOC != null) { ");
            ((PageController)pageController).Write("          window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit();");
            ((PageController)pageController).Write("      }");
            ((PageController)pageController).Write("  }");
            ((PageController)pageController).Write("}");
          }
          ((PageController)pageController).Write("if(window.parent.$WFD_ACTIVITY !== undefined) {  window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} });  window.parent.$WFD_ACTIVITY.dialog({ close : function(){} });  window.parent.$WFD_ACTIVITY.dialog('close'); }");

          // Closing also refreshes the list document through its FORM_REFRESH form when that
          // document is present.
          if (closeRequest)
          {
            ((PageController)pageController).Write("if(window.parent.$WFD_SHOW_LIST_DOC != null) { window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit(); }");
          }

        }
      }
      else
      {
        ((PageController)pageController).Write("document.getElementById('FORM_REDIR').submit();");
      }

      // Marks the parent designer's data as changed for every add, duplicate, delete or update.
      // Because mustAdd follows the posted ID_ACTIVITY, a multi-delete without one also sets it.
      if (mustAdd || duplicateRequest || deleteRequest || mustUpdate)
      {
        ((PageController)pageController).Write("window.parent.$WFD_DATA_CHANGED = true; ");
      }

      ((PageController)pageController).Write("</script>");
      ((PageController)pageController).Write("</body>");
      ((PageController)pageController).Write("</html>");
    }
    #endregion
  }
}
