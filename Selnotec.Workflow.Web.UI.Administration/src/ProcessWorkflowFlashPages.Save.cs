/*
 * Handles one post from the activity editor and decides among three outcomes: deleting several
 * activities from a comma-separated selection, deleting a single activity, or inserting, updating
 * or duplicating one WFACTIVITY row. Request parameters are read first, then one DataAccess is
 * built and shared by ProcessWorkflowsManager and ProcessesManager, and the MULTI_DEL_REQUEST,
 * DEL_REQUEST and ID_ACTIVITY values pick the database branch. Failure paths write an error
 * message, usually with a script that re-enables operations in the opener or the WFCANVASFLASH
 * parent, and return before any body or form is rendered. On success the method writes a hidden
 * redirect form carrying the sort, page and filter state plus an add, update or remove flag, and
 * then a script that notifies the opener or canvas and submits or closes the window.
 */
using System;
using System.Data;
using Microsoft.Security.Application;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Web.Services.WebService;
using Selnotec.Workflow.Web.UI.Editor;
using Selnotec.Workflow.Web.UI.UserControls;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessWorkflowFlashPages
	{
		/// <summary>
		/// The page header and a script asking the opener to block further operations are written
		/// before any branch runs. Every early return after that point therefore leaves the opener
		/// blocked unless that return writes its own userCanDoOperation('true') script.
		/// </summary>
		public static void Save(PageController pageController)
		{
			string orderBy					// Sort by column
			= null;
			string order						// Sort order
			= null;
			string view						// view mode
			= null;
			string activityName				// Activity name
			= null;
			string activityDescription		// Activity description
			= null;
			string assignType				// Activity assignText type
			= null;
			string executionType			// Activity execution type
			= null;
			string subprocess					// Subprocess
			= null;
			string durationUnit				// Duration unit
			= null;
			string overDueUnit				// Overdue unit
			= null;
			string activityType				// Activity type
			= null;
			string activityIconSize			// Icon size
			= null;
			string strHelp					// Help
			= null;
			string strHelpLink				// Help link
			= null;
			string strHelpMail				// Help mail
			= null;
			string participantName			// Participant name
			= null;
			string oldActivityName			// Old activity name
			= null;
			int idFolder					// Folder Id
			= 0;
			int idProcess					// Process Id
			= 0;
			int idActivity					// Activity Id
			= 0;
			int count						// Counter
			= 0;
			int version						// Process version
			= 1;
			int subprocessVersion			// Subprocess version
			= 0;
			int absolutePage				// Absolute page
			= 0;
			int idApplication				// ID_APPLICATION column value
			= 0;
			int idReldataLimit				// ID_RELDATA_LIMIT column value
			= 0;
			int idReldataAssign				// ID_RELDATA_ASSIGN column value
			= 0;
			int idParticipant				// ID_PARTICIPANT column value
			= 0;
			int copyNumber					// Copy number of a duplicated activity
			= 0;
			int overDueDurationValue		// Overdue duration
			= 0;
			int assignAcivityId				// ID_ACTIVITY_ASSIGN_AS column value
			= 0;
			int updatedActivityId			// Activity Id for duplication
			= 0;
			double activityLimit			// LIMIT column value
			= 0;
			bool addActivity				// New activity flag
			= false;
			bool activityInContext			// Activity modification flag
			= false;
			bool deleteActivity				// Activity deletion flag
			= false;
			bool deleteActivities			// Multi-Activities deletion flag
			= false;
			bool activityReadyOnly			// ReadOnly flag
			= false;
			bool closeWindow				// Close window flag
			= false;
			bool allActivityIcon			// All icon flag
			= false;
			bool activityTypeSetdefault		// Activity type set to default flag
			= false;
			bool activityTypeUseSLA			// Activity type use SLA flag
			= false;
			bool activityTypeSetNotifyDelay	// Activity type set notify delay to Y flag
			= false;
			bool isDurationWorkhour			// Use working calendars flag
			= false;
			bool completeAsync				// Complete activity asynchronously
			= false;
			bool isActivityVisible			// Show/Hide activity by process administrator
			= false;
			bool duplicateActivity			// Activity duplication
			= false;
			bool deletedFromFlash			// Activity deleted from flash flag
			= false;
			bool xpdlReOrderNeeded			// XPDL reorder needed flag
			= false;
			ProcessWorkflowsManager processWorkflowsManager		// ProcessWorkflowsManager class instance
			= null;
			ProcessesManager processesManager					// ProcessesManager class instance
			= null;
			FilterCriteriaCollection filters					// Filter criteria collection
			= null;
			DataSet processWorkflowData							// DataSet
			= null;
			DataSet secondProcessWorkflowData					// DataSet
			= null;
			DataRow processWorkflowDataRow						// First row of a DataTable
			= null;

			// get parameters
			view = pageController.GetHttpParameter("VIEW");
			// A value of -1 marks an id that was not posted. A negative ID_ACTIVITY later selects
			// the insert path, and a non-negative one selects update or delete.
			idFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			orderBy = pageController.GetHttpParameter("SORTBY", "PROCESS_NAME");
			order = pageController.GetHttpParameter("ORDER", "ASC");
			version = pageController.GetInt32HttpParameter("VERSION", 1);
			absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			// MULTI_DEL_REQUEST takes priority over DEL_REQUEST because the branch below tests
			// deleteActivities first. When both are "Y", only the multi-delete branch runs.
			deleteActivities = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N") == "Y";
			deleteActivity = pageController.GetHttpParameter("DEL_REQUEST", "N") == "Y";
			closeWindow = pageController.GetHttpParameter("CLOSE", "N") == "Y";
			duplicateActivity = pageController.GetHttpParameter("DUPLICATE_REQUEST", "N") == "Y";
			deletedFromFlash = pageController.GetHttpParameter("DELETE_FROM_FLASH", "N") == "Y";
			activityIconSize = pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", "large");
			// The flag is true only when the parameter equals "ON" in any letter case. A missing
			// parameter yields an empty string and so false.
			allActivityIcon = pageController.GetHttpParameter("ACTIVITY_ICON_ALL", string.Empty).ToUpper() == "ON";
			// get action
			view = pageController.GetHttpParameter("VIEW");

			// The editor fields are read only when the request is neither a multi-delete nor a
			// single delete from the GRAPH view. In those two cases the fields keep their initial
			// null, 0 or false values, so idParticipant stays 0 rather than -1, and the hidden
			// fields written later carry those defaults.
			if (!deleteActivities
				&& !(deleteActivity && view == "GRAPH"))
			{				
				// get parameters
				activityName = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty
    				: Helper.EncodeName(pageController.GetHttpParameter("NAME"), true, null, pageController.AdministrationRestrictNamesToAnsi);
				activityDescription = pageController.GetHttpParameter("DESCRIPTION");
				isDurationWorkhour = pageController.GetHttpParameter("DURATION_WORKHOUR", string.Empty).ToUpper() == "ON";
				assignAcivityId = pageController.GetInt32HttpParameter("ID_ACTIVITY_ASSIGN_AS", -1);
				idApplication = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
				activityType = pageController.GetHttpParameter("ID_ACTIVITY_TYPE");
				idReldataLimit = pageController.GetInt32HttpParameter("ID_RELDATA_LIMIT", -1);
				// LIMIT is read as an integer and widened to double. The -1 default later becomes
				// DBNull in the LIMIT column.
				activityLimit = pageController.GetInt32HttpParameter("LIMIT", -1);
				assignType = pageController.GetHttpParameter("ID_ASSIGN_TYPE", string.Empty);
				idReldataAssign = pageController.GetInt32HttpParameter("ID_RELDATA_ASSIGN", -1);
				idParticipant = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1); 
				subprocess = pageController.GetHttpParameter("SUBPROCESS", string.Empty);
				subprocessVersion = pageController.GetInt32HttpParameter("SUBPROCESS_VERSION", -1);
				durationUnit = pageController.GetHttpParameter("ID_DURATION_UNIT");
				overDueDurationValue = pageController.GetInt32HttpParameter("OVERDUE_DURATION", -1);
				overDueUnit = pageController.GetHttpParameter("OVERDUE_DURATION_UNIT");
				completeAsync = pageController.GetHttpParameter("COMPLETE_ASYNC", string.Empty).ToUpper() == "ON";
				isActivityVisible = pageController.GetHttpParameter("VISIBLE", string.Empty).ToUpper() == "ON";
				strHelp = pageController.Server.HtmlDecode(pageController.GetHttpParameter("HELP", string.Empty));
				strHelpLink = pageController.GetHttpParameter("HELP_LINK", string.Empty);
				strHelpMail = pageController.GetHttpParameter("HELP_MAIL", string.Empty);
				executionType = pageController.GetHttpParameter("ID_EXEC_TYPE");
				// This is a substring test on the assign type. For example, "PUSH_MANUAL" and any
				// value containing "PULL" give true, "PUSH_MANUAL_BYINITIATOR" is excluded by the
				// second test and gives false, and a value containing neither substring gives
				// false. The result sets the NOTIFY_ASSIGN_TODO default on a plain insert.
				activityTypeSetdefault = (assignType.IndexOf("PUSH_MANUAL") >= 0 || assignType.IndexOf("PULL") >= 0) && assignType != "PUSH_MANUAL_BYINITIATOR";
				// SLA use is switched on when either limit field was posted. For example, LIMIT=5
				// with no ID_RELDATA_LIMIT gives true, and that makes NOTIFY_DELAY default to "Y"
				// on a non-subflow insert.
				if (idReldataLimit >= 0 || activityLimit >= 0) { activityTypeUseSLA = true; } else { activityTypeUseSLA = false; }
			}

			// instantiate objects
			DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// Both managers receive the same DataAccess instance, so the subprocess lookup and the
			// activity writes go through one connection object.
			processWorkflowsManager = new ProcessWorkflowsManager(dataAccess);
			processesManager = new ProcessesManager(dataAccess);

			// add the activity in the flash editor
			addActivity = idActivity < 0;
			// Both flags are computed from the posted id before duplication resets idActivity to
			// -1. A duplicate request therefore keeps addActivity false and activityInContext
			// true.
			activityInContext = idActivity >= 0 && !deleteActivity;

			// prepare process filters
			filters = new FilterCriteriaCollection();
			// The collection is looked up by column name. The multi-delete loop rewrites the
			// ID_ACTIVITY value in place, and the update and duplicate paths load the current or
			// source row with these same two criteria.
			filters.Add(new FilterCriteria("ID_ACTIVITY", idActivity, ComparisonOperators.Equal));
			filters.Add(new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equal));

			// see if the process is read-only
			activityReadyOnly = processWorkflowsManager.IsProcessReadOnly(idProcess);

			// Load the HTML page header
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false, false, true, "HTML 5", false, true, true, "");
			// The call to userCanDoOperation('false') only runs when the opener defines
			// addNewActivity. It keeps the editor from starting another operation while this
			// request is handled.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("	if (window.opener != null) {");
			pageController.Write("		if (typeof(window.opener.addNewActivity) != 'undefined') {");
			pageController.Write("          window.opener.userCanDoOperation('false');");
			pageController.Write("		}");
			pageController.Write("	}");
			pageController.Write("</script>");
			pageController.Write("</head>");

			/* Delete the selected activity(ies) in the flash editor */
			if (deleteActivities)
			{
				try
				{
					// SELECTION is split on commas, and only entries that parse as Int32 are
					// processed. For example, "12,,abc,15" deletes activities 12 and 15, while the
					// empty entry and "abc" are skipped.
					foreach (string selection in pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(",")))
					{
						if (ConvertHelper.IsInt32(selection))
						{
							// Only the ID_ACTIVITY criterion changes per entry. ID_PROCESS stays
							// as posted, so every deletion is scoped to the same process.
							filters["ID_ACTIVITY"].Value = Convert.ToInt32(selection);
							// Each allowed entry is removed from the XPDL first and then from the
							// database. The first disallowed entry stops the loop, and later
							// entries in the selection are not touched.
							if (processWorkflowsManager.IsProcessWorkflowDeletionAllowed(filters))
							{
								// remove the activity from the XPDL file
                                ProcessWorkflowPages.DeleteFromXPDL(Convert.ToInt32(selection), idProcess, processWorkflowsManager);
								// and remove from the database
								processWorkflowsManager.DeleteProcessWorkflow(filters, pageController.EngineDataSetPath, pageController.CurrentUserIdentity);
							}
							else
							{
								// Activities already processed in earlier iterations stay
								// deleted, so the order is rebuilt before returning.
								processWorkflowsManager.ReOrderProcessWorkflow(idProcess);
								// The flag is passed to removeActivityState so the canvas learns
								// that display order was rebuilt after the partial deletion.
								xpdlReOrderNeeded = true;
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionCannotDeleteActivityAssignAsMethod"));
								pageController.Write("<script type=\"text/javascript\">");
								pageController.Write("if (parent!=null) {");
								pageController.Write("	if (typeof(parent.WFCANVASFLASH)!='undefined') {");
								pageController.Write("		parent.WFCANVASFLASH.setVariable('wfCanvas_strUserCanDoOperation','true');");
								pageController.Write("		parent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
								pageController.Write("		parent.WFCANVASFLASH.removeActivityState(" + (xpdlReOrderNeeded ? "true" : "false") + ");");
								pageController.Write("	}");
								pageController.Write("}");
								pageController.Write("if (window.opener != null) {");
								pageController.Write("	if (typeof(window.opener.addNewActivity) != 'undefined') {");
								pageController.Write("		window.opener.userCanDoOperation('true');");
								pageController.Write("	}");
								pageController.Write("}");
								pageController.Write("</script>");
								// Returning here skips the redirect form entirely. The script
								// above has already re-enabled both the canvas and the opener.
								return;
							}
						}
					}
					// Re-order activities
					processWorkflowsManager.ReOrderProcessWorkflow(idProcess);
					// Display order is rebuilt once, after all selected activities are deleted,
					// rather than once per entry.
					xpdlReOrderNeeded = true;
				}
				catch (Exception exception)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), exception);
					// After an exception, removeActivityState is told false, even though entries
					// processed before the failure may already be deleted.
					xpdlReOrderNeeded = false;
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("if (parent!=null) {");
					pageController.Write("	if (typeof(parent.WFCANVASFLASH)!='undefined') {");
					pageController.Write("		parent.WFCANVASFLASH.setVariable('wfCanvas_strUserCanDoOperation','true');");
					pageController.Write("		parent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
					pageController.Write("		parent.WFCANVASFLASH.removeActivityState(" + (xpdlReOrderNeeded ? "true" : "false") + ");");
					pageController.Write("	}");
					pageController.Write("}");
					pageController.Write("</script>");
					return;
				}
			}
			/* delete the activity from the flash editor */
			else if (deleteActivity)
			{
				// A count of zero means no row matches both the activity id and the process id.
				// The activity is reported as already deleted, and no script re-enables the
				// opener.
				if (processWorkflowsManager.CountProcessWorkflow(filters) == 0)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
					return;
				}

				// When deletion is not allowed and the request came from the canvas, only the
				// canvas state is restored and no error is shown. Any other caller gets the
				// not-allowed error message.
				if (!processWorkflowsManager.IsProcessWorkflowDeletionAllowed(filters))
				{
					// removing a deleted activity from flash editor
					if (deletedFromFlash)
					{
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("if (parent!=null) {");
						pageController.Write("	if (typeof(parent.WFCANVASFLASH)!='undefined') {");
						pageController.Write("      parent.WFCANVASFLASH.userCanDoOperation('true');");
						pageController.Write("		parent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
						pageController.Write("		parent.WFCANVASFLASH.removeActivityState(false);");
						pageController.Write("	}");
						pageController.Write("}");
						pageController.Write("</script>");
						return;
					}
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionCannotDeleteActivityAssignAsMethod"));
					return;
				}

				try
				{
					// remove from database
					processWorkflowsManager.DeleteProcessWorkflow(filters, pageController.EngineDataSetPath, pageController.CurrentUserIdentity);
					xpdlReOrderNeeded = true;
					// Re-order activities
					processWorkflowsManager.ReOrderProcessWorkflow(idProcess);
				}
				catch (Exception exception)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), exception);
					xpdlReOrderNeeded = false;
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("if (parent!=null) {");
					pageController.Write("	if (typeof(parent.WFCANVASFLASH)!='undefined') {");
					pageController.Write("		parent.WFCANVASFLASH.setVariable('wfCanvas_strUserCanDoOperation','true');");
					pageController.Write("		parent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
					pageController.Write("		parent.WFCANVASFLASH.removeActivityState(" + (xpdlReOrderNeeded ? "true" : "false") + ");");
					pageController.Write("	}");
					pageController.Write("}");
					pageController.Write("</script>");
					return;
				}
			}
			/* update or create the activity */
			else
			{
				try
				{
					// The subprocess must exist before a SUBFLOW activity is saved. The check is
					// skipped for read-only processes because that path never writes the
					// SUBPROCESS column.
					if (!activityReadyOnly && activityType == "SUBFLOW")
					{
						FilterCriteriaCollection processesfilters = new FilterCriteriaCollection();
						processesfilters.Add(new FilterCriteria("NAME", subprocess, ComparisonOperators.Equal));
						// A SUBPROCESS_VERSION of -1 means any version. The count then matches on
						// NAME alone, so one existing version of the subprocess is enough.
						if (subprocessVersion != -1)
						{
							processesfilters.Add(new FilterCriteria("VERSION", subprocessVersion, ComparisonOperators.Equal));
						}

						if (processesManager.CountProcesses(processesfilters) == 0)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), pageController.GetLabel("ProcessWorkflowSubProcessNotFound"));
							return;
						}
					}

					if (duplicateActivity )
					{
						// The source id is kept for the duplicate overload of
						// UpdateProcessWorkflow, and the name check below runs with -1 as for a
						// new activity. The filters still hold the source id, which is what loads
						// the source values further down.
						updatedActivityId = idActivity;
						idActivity = -1;
					}

					// A name clash rejects the request on insert or update. On duplication it is
					// expected, because the copy starts with its source's name, and it leads to a
					// renamed copy instead.
					if (processWorkflowsManager.ProcessWorkflowExists(idProcess, activityName, idActivity))
					{
						if (duplicateActivity)
						{
							// Search for unique name in the same process
                            for (copyNumber = 1; processWorkflowsManager.ProcessWorkflowExists(idProcess, "COPY" + copyNumber.ToString() + "_" + activityName, -1); copyNumber++) { }
					        // Add the string COPY#_ to the activity that is being duplicated
					        activityName = "COPY" + copyNumber.ToString() + "_" + activityName;
					        // The prefixed name must not exceed 64 characters. A long source name
					        // can pass the first check yet fail here once "COPYn_" is added.
					        if (activityName.Length > 64) 
					        {
					            //rollback transaction
					            processWorkflowsManager.RollBackTransaction();
							    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleActionNameLengthExceeds"), pageController.GetLabel("ErrorDescriptionActionNameLengthExceeds"));
							    return;
					        }
						}
						else
						{
							// The opener is notified from onbeforeunload, so the reset runs only
							// when this window unloads. addNewActivity('false') is emitted for
							// inserts only, while userCanDoOperation('true') is emitted for both
							// inserts and updates.
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueName")));
							pageController.Write("<script type=\"text/javascript\">");
							pageController.Write("  window.onbeforeunload = function () {");
							pageController.Write("	    if (window.opener != null) {");
							pageController.Write("		    if (typeof(window.opener.addNewActivity) != 'undefined') {");
                            if (addActivity)
                            {
							    pageController.Write("          window.opener.addNewActivity('false');");
                            }
							pageController.Write("		    }");
							pageController.Write("          window.opener.userCanDoOperation('true');");
							pageController.Write("	    }");
							pageController.Write("	}");
							pageController.Write("</script>");
							return;
						}
					}
					
					// see if this is an INSERT or UPDATE operation
					if (addActivity || duplicateActivity)
					{
						// instantiate a new DataSet from WFACTIVITY structure with one blank record
						processWorkflowData = processWorkflowsManager.GetEmptyProcessWorkflow();
						// The new row is created from the table schema but is not yet attached. It
						// is added to the table only after all columns are filled, further down.
						processWorkflowDataRow = processWorkflowData.Tables["WFACTIVITY"].NewRow();
					}
					else
					{
						// instantiate a new DataSet from WFACTIVITY structure with the current record
						processWorkflowData = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null, filters, false);
						// On update the filters must match a row. If none is found, Rows[0]
						// throws, and the catch below reports the failure as an SQL error.
						processWorkflowDataRow = processWorkflowData.Tables["WFACTIVITY"].Rows[0];
					}

					if (duplicateActivity)
					{
						// instantiate a new DataSet from WFACTIVITY structure with the sorce values
						secondProcessWorkflowData = processWorkflowsManager.GetProcessWorkflow(0, 0, null, null, filters, false);
						// Every source column is copied by name into the new row, including
						// NOTIFY_*, ID_PROCESS and ID_APPLICATION. The assignments that follow
						// then overwrite the id, the display order and the posted editor fields.
						for (count = 0; count < secondProcessWorkflowData.Tables["WFACTIVITY"].Columns.Count; count++)
						{
							processWorkflowDataRow[secondProcessWorkflowData.Tables["WFACTIVITY"].Columns[count].ColumnName] = secondProcessWorkflowData.Tables["WFACTIVITY"].Rows[0][secondProcessWorkflowData.Tables["WFACTIVITY"].Columns[count].ColumnName];
						}
						secondProcessWorkflowData.Dispose();
					}

					/* assignText parameters only in INSERT or Duplicate operations */
					if (addActivity || duplicateActivity)
					{
						// From here on, idActivity holds the new id. That id is used by
						// DeleteRequiredActivityParameters and sent back in the ID_ACTIVITY hidden
						// field.
						idActivity = processWorkflowsManager.GetNewProcessWorkflowIdentifier(idProcess);
						processWorkflowDataRow["ID_ACTIVITY"] = idActivity;
						processWorkflowDataRow["DISP_ORDER"] = processWorkflowsManager.GetNewProcessWorkflowDispOrder(idProcess);
					}

					if (addActivity)
					{
						processWorkflowDataRow["ID_PROCESS"] = idProcess;
						if (activityType == "SUBFLOW")
						{
							processWorkflowDataRow["NOTIFY_ASSIGN_TODO"] = "N";
							processWorkflowDataRow["NOTIFY_TODO"] = "N";
							processWorkflowDataRow["NOTIFY_DELAY"] = "N";
							processWorkflowDataRow["NOTIFY_CANCEL_ASSIGN"] = "N";
						}
						else
						{
							processWorkflowDataRow["NOTIFY_ASSIGN_TODO"] = activityTypeSetdefault ? "Y" : "N";
							processWorkflowDataRow["NOTIFY_TODO"] = "Y";
							processWorkflowDataRow["NOTIFY_DELAY"] = activityTypeUseSLA ? "Y" : "N";
							processWorkflowDataRow["NOTIFY_CANCEL_ASSIGN"] = "Y";
						}
					}

					// Only when the process is not read-only
					if (!activityReadyOnly)
					{
						// The old name is read before NAME is overwritten. On update it is the
						// stored name, and on duplicate it is the source's name. It feeds
						// OLD_ACTIVITYNAME and the opener calls. For read-only processes none of
						// the fields in this block change, and oldActivityName stays null.
						oldActivityName = DataAccess.GetStringFieldValue(processWorkflowDataRow["NAME"]);
						processWorkflowDataRow["NAME"] = activityName;
						processWorkflowDataRow["DESCRIPTION"] = activityDescription;
						processWorkflowDataRow["DURATION_WORKHOUR"] = isDurationWorkhour ? "Y" : "N";
						// An id of -1 clears both assign-as columns together. Any other id links
						// the activity to another activity within the same process.
						if (assignAcivityId == -1)
						{
							processWorkflowDataRow["ID_PROCESS_ASSIGN_AS"] = DBNull.Value;
							processWorkflowDataRow["ID_ACTIVITY_ASSIGN_AS"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["ID_PROCESS_ASSIGN_AS"] = idProcess;
							processWorkflowDataRow["ID_ACTIVITY_ASSIGN_AS"] = assignAcivityId;
						}

						if (idApplication == -1)
						{
							processWorkflowDataRow["ID_APPLICATION"] = DBNull.Value;
						}
						else
						{
							// When an existing application id differs from the posted one, the old
							// application's required parameters are removed before the new id is
							// stored. For example, stored 3 and posted 5 removes the parameters
							// for 3. Posted 3 with stored 3, or a DBNull stored value, removes
							// nothing.
							if (processWorkflowDataRow["ID_APPLICATION"] != DBNull.Value && Convert.ToInt32(processWorkflowDataRow["ID_APPLICATION"]) != idApplication)
							{
								// remove parameters used by the old application
								processWorkflowsManager.DeleteRequiredActivityParameters(idActivity, idProcess, Convert.ToInt32(processWorkflowDataRow["ID_APPLICATION"]), pageController.CurrentUserIdentity);
							}
							processWorkflowDataRow["ID_APPLICATION"] = idApplication;
						}

						processWorkflowDataRow["ID_ACTIVITY_TYPE"] = activityType;
						if (idReldataLimit == -1)
						{
							processWorkflowDataRow["ID_RELDATA_LIMIT"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["ID_RELDATA_LIMIT"] = idReldataLimit;
						}

						if (activityLimit == -1)
						{
							processWorkflowDataRow["LIMIT"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["LIMIT"] = activityLimit;
						}

						processWorkflowDataRow["ID_ASSIGN_TYPE"] = assignType;
						// ID_RELDATA_ASSIGN and ID_PROCESS_ASSIGN are always set or cleared as a
						// pair.
						if (idReldataAssign == -1)
						{
							processWorkflowDataRow["ID_RELDATA_ASSIGN"] = DBNull.Value;
							processWorkflowDataRow["ID_PROCESS_ASSIGN"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["ID_RELDATA_ASSIGN"] = idReldataAssign;
							processWorkflowDataRow["ID_PROCESS_ASSIGN"] = idProcess;
						}

						if (idParticipant == -1)
						{
							processWorkflowDataRow["ID_PARTICIPANT"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["ID_PARTICIPANT"] = idParticipant;
						}
						
						processWorkflowDataRow["ID_DURATION_UNIT"] = durationUnit;
						if (overDueDurationValue == -1)
						{
							processWorkflowDataRow["OVERDUE_DURATION"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["OVERDUE_DURATION"] = overDueDurationValue;
						}
						processWorkflowDataRow["OVERDUE_DURATION_UNIT"] = overDueUnit;

						// An empty SUBPROCESS clears all three subprocess columns, discarding any
						// posted ID_EXEC_TYPE. A named subprocess with version -1 stores DBNull
						// for the version.
						if (subprocess == string.Empty)
						{
							processWorkflowDataRow["SUBPROCESS"] = DBNull.Value;
							processWorkflowDataRow["ID_EXEC_TYPE"] = DBNull.Value;
							processWorkflowDataRow["SUBPROCESS_VERSION"] = DBNull.Value;
						}
						else
						{
							processWorkflowDataRow["SUBPROCESS"] = subprocess;
							processWorkflowDataRow["ID_EXEC_TYPE"] = executionType;
							if (subprocessVersion == -1)
							{
								processWorkflowDataRow["SUBPROCESS_VERSION"] = DBNull.Value;
							}
							else
							{
								processWorkflowDataRow["SUBPROCESS_VERSION"] = subprocessVersion;
							}
						}
					}

					// The fields from here on are written even when the process is read-only.
					// COMPLETE_ASYNC is stored as "Y" or DBNull and is never "N".
					if (completeAsync)
					{
						processWorkflowDataRow["COMPLETE_ASYNC"] = "Y";
					}
					else
					{
						processWorkflowDataRow["COMPLETE_ASYNC"] = DBNull.Value;
					}
					processWorkflowDataRow["VISIBLE"] = isActivityVisible ? "Y" : "N";
					processWorkflowDataRow["HELP"] = strHelp;
					processWorkflowDataRow["HELP_LINK"] = strHelpLink;
					processWorkflowDataRow["HELP_MAIL"] = strHelpMail;

					if (addActivity || duplicateActivity)
					{
						// Only new rows need attaching, because the row loaded on update already
						// belongs to the table.
						processWorkflowData.Tables["WFACTIVITY"].Rows.Add(processWorkflowDataRow);
					}
					if (duplicateActivity)
					{
						// The duplicate overload also receives the source activity id, while
						// inserts and updates use the plain overload.
						processWorkflowsManager.UpdateProcessWorkflow(processWorkflowData, updatedActivityId, pageController.CurrentUserIdentity);
					}
					else
					{
						processWorkflowsManager.UpdateProcessWorkflow(processWorkflowData, pageController.CurrentUserIdentity);
					}
				
					processWorkflowData.Dispose();
				}
				catch (Exception exception)
				{
					// This catch also covers the subprocess check, the name search and row
					// loading. Any of these failing ends with an SQL error message and re-enables
					// the opener.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), exception);
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("if (window.opener != null) {");
					pageController.Write("	if (typeof(window.opener.addNewActivity) != 'undefined') {");
					pageController.Write("		window.opener.userCanDoOperation('true');");
					pageController.Write("	}");
					pageController.Write("}");
					pageController.Write("</script>");
					return;
				}
			}

			if (!deleteActivity
				&& idParticipant != -1)
			{
				// The participant name is looked up only for the script sent to the opener. An
				// empty or null result is replaced by "SYSTEM" there.
				participantName = processWorkflowsManager.GetParticipantName(idParticipant);
			}

			// Start the HTML render
			pageController.Write("<body>");
			// The redirect form posts back to the same script path. Its QUERY field tells the next
			// request which page to build.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
			// Add redirection parameters
			pageController.RegisterHiddenField("QUERY", deleteActivities ? "PROCESS_WORKFLOW_LIST" : "PROCESS_WORKFLOW_FORM");
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			pageController.RegisterHiddenField("ACTIVITY_NAME", activityName);
			pageController.RegisterHiddenField("ID_PARTICIPANT", idParticipant);
			pageController.RegisterHiddenField("ID_ASSIGN_TYPE", assignType);
			pageController.RegisterHiddenField("ID_EXEC_TYPE", executionType);
			pageController.RegisterHiddenField("SUBPROCESS", subprocess);
			pageController.RegisterHiddenField("SUBPROCESS_VERSION", subprocessVersion);
			pageController.RegisterHiddenField("DESCRIPTION", activityDescription);
			pageController.RegisterHiddenField("ID_FOLDER", idFolder);
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("SORTBY", orderBy);
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", activityIconSize);
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			// update activity name in UPDATE operation
			if (deleteActivity)
			{
				// Exactly one of REMOVE_ACTIVITY, ADD_ACTIVITY or UPDATE_ACTIVITY is normally
				// sent. Duplicates are reported as additions. ID_ACTIVITY_TYPE and
				// OLD_ACTIVITYNAME are omitted on delete.
				pageController.RegisterHiddenField("REMOVE_ACTIVITY", "Y");
			}
			else
			{
				if (addActivity || duplicateActivity)
				{
					pageController.RegisterHiddenField("ADD_ACTIVITY", "Y");
				}
				else if (activityInContext && !duplicateActivity)
				{
					pageController.RegisterHiddenField("UPDATE_ACTIVITY", "Y");
					pageController.RegisterHiddenField("OLD_ACTIVITYNAME", oldActivityName);
				}
				pageController.RegisterHiddenField("ID_ACTIVITY_TYPE", activityType);
			}
			pageController.Write("</form>");

			// Redirection script
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("if (window.opener != null) {");
			// Unless the opener defines addNewTransitionFromDalviVio or the process is
			// read-only, the form posts to the XPDL save step instead of the form or list page.
			pageController.Write("	if ((typeof(window.opener.addNewTransitionFromDalviVio)=='undefined') && " + (activityReadyOnly ? "false" : "true") + ") {");
			// For example, a writable process opened from an editor without
			// addNewTransitionFromDalviVio posts to XPDL_SAVEACTIVITY. A read-only process emits
			// the literal condition false and falls to the form or list page.
			pageController.Write("		document.getElementById('FORM_REDIR').QUERY.value='XPDL_SAVEACTIVITY';");
			pageController.Write("	} else {");
			// The list page is chosen from the single-delete flag only. Any other case, including
			// a multi-delete, gets PROCESS_WORKFLOW_FORM here.
			pageController.Write("		document.getElementById('FORM_REDIR').QUERY.value='" + (deleteActivity ? "PROCESS_WORKFLOW_LIST" : "PROCESS_WORKFLOW_FORM") + "';");
			pageController.Write("	}");
			pageController.Write("}");
							
			// After a multi-delete the form is submitted directly, without any opener or canvas
			// notification from this part.
			if (!deleteActivities)				
			{
				if (!deleteActivity)				
				{
					pageController.Write("if (window.opener != null) {");
					if (!duplicateActivity)
					{
						pageController.Write("	if (typeof(window.opener.addNewActivity) != 'undefined') {");
						pageController.Write("		if (" + (activityReadyOnly ? "false" : "true") + ") {");
						// The activity is pushed to the opener's canvas with its old name, so an
						// update can replace it. For a read-only process the emitted condition is
						// false, and the call stays in the page but never runs. subprocessVersion
						// is written unencoded as an integer, and -1 appears when no version was
						// given.
						pageController.Write("			window.opener.addNewActivity('true','" + Encoder.JavaScriptEncode(activityName, false) + "','" + Encoder.JavaScriptEncode(participantName != null && participantName.Length > 0 ? participantName : "SYSTEM", false) + "','" + Encoder.JavaScriptEncode(oldActivityName, false) + "','" + Encoder.JavaScriptEncode(activityDescription, false) + "','" + Encoder.JavaScriptEncode(assignType, false) + "','" + Encoder.JavaScriptEncode(executionType, false) + "','" + Encoder.JavaScriptEncode(subprocess, false) + "','" + subprocessVersion.ToString() + "','" + Encoder.JavaScriptEncode(activityIconSize, false) + "','" + (allActivityIcon ? "true" : "false") + "','" + Encoder.JavaScriptEncode(processWorkflowsManager.GetActivityName(idProcess, assignAcivityId), false) + "');");
						pageController.Write("		}");
					}
					else
					{
						pageController.Write("	if (typeof(window.opener.duplicateActivity) != 'undefined') {");
						pageController.Write("		if (" + (activityReadyOnly ? "false" : "true") + ") {");
						// The duplicate call takes the same arguments as addNewActivity except the
						// icon size and the all-icons flag.
						pageController.Write("			window.opener.duplicateActivity('true','" + Encoder.JavaScriptEncode(activityName, false) + "','" + Encoder.JavaScriptEncode(participantName != null && participantName.Length > 0 ? participantName : "SYSTEM", false) + "','" + Encoder.JavaScriptEncode(oldActivityName, false) + "','" + Encoder.JavaScriptEncode(activityDescription, false) + "','" + Encoder.JavaScriptEncode(assignType, false) + "','" + Encoder.JavaScriptEncode(executionType, false) + "','" + Encoder.JavaScriptEncode(subprocess, false) + "','" + subprocessVersion.ToString() + "','" + Encoder.JavaScriptEncode(processWorkflowsManager.GetActivityName(idProcess, assignAcivityId), false) + "');");
						pageController.Write("      }");
					}
					pageController.Write("      window.opener.userCanDoOperation('false');");
					pageController.Write("		window.opener.wfCanvas_blnAddUpdateActivity();");
					pageController.Write("	}");
					pageController.Write("}");
					// The form is submitted only after the opener has been updated and told that a
					// save is in progress.
					pageController.Write("document.getElementById('FORM_REDIR').submit();");
				}

				// update the flash canvas in case of DELETE or CLOSE
				if (deleteActivity || closeWindow)
				{
					pageController.Write("if (parent!=null) {");
					pageController.Write("	if (typeof(parent.WFCANVASFLASH)!='undefined') {");
					pageController.Write("      parent.WFCANVASFLASH.userCanDoOperation('true');");
					pageController.Write("		parent.WFCANVASFLASH.wfCanvas_blnAddUpdateActivity();");
					pageController.Write("		parent.WFCANVASFLASH.removeActivityState(" + (xpdlReOrderNeeded ? "true" : "false") + ");");
					pageController.Write("	}");
					pageController.Write("}");

					pageController.Write("if (window.opener != null) {");
					pageController.Write("	if (typeof(window.opener.addNewActivity) != 'undefined') {");
					pageController.Write("      window.opener.userCanDoOperation('true');");
					pageController.Write("		window.opener.wfCanvas_blnAddUpdateActivity();");
					pageController.Write("	}");
					pageController.Write("}");

					pageController.Write("if (window.opener != null) {");
					pageController.Write("  if (typeof(window.opener.addNewActivity) == 'undefined') {");
					pageController.Write("	  if (window.opener.refreshPage != null) {");
					pageController.Write("      window.opener.refreshPage();");
					pageController.Write("    }");
					pageController.Write("  }");
					pageController.Write("}");
					
					if (deleteActivity)
					{
						// After a delete, removeActivityState tells the opener whether display
						// order was rebuilt. The form is submitted only when no WFCANVASFLASH
						// parent exists, and self.close() follows in every case.
						pageController.Write("if (window.opener != null) {");
						pageController.Write("	if (typeof(window.opener.addNewActivity) != 'undefined') {");
						pageController.Write("		window.opener.removeActivityState(" + (xpdlReOrderNeeded ? "true" : "false") + ")");
						pageController.Write("	}");
						pageController.Write("}");
						pageController.Write("if (parent != null) {");
						pageController.Write("  if (typeof(parent.WFCANVASFLASH) == 'undefined') {");
						pageController.Write("    document.getElementById('FORM_REDIR').submit();");
						pageController.Write("  }");
						pageController.Write("}");
					}
					pageController.Write("self.close();");
				}
			}
			else
			{
				pageController.Write("document.getElementById('FORM_REDIR').submit();");
			}
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
