/*
 * Handles a posted save request for one process participant. After checking the CSRF token and the
 * user's rights, it does exactly one of three things: deletes the participants in a posted
 * selection, deletes a single participant, or updates a participant's own fields and its settings
 * within the process. The request parameters pick the mode: MULTI_DEL_REQUEST=Y is checked first,
 * then DEL_REQUEST=Y, then an update whenever a participant identifier is known. On success it
 * writes a small HTML page whose script notifies the opening window and then either closes itself
 * or reposts a hidden form to the same script.
 */
using Selnotec.My;
using Selnotec.My.Convertion;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessParticipantFlashPages
	{
		/// <summary>
		/// Each failure writes an error message and returns. An error inside a branch therefore
		/// skips the body, the hidden form and the script.
		/// </summary>
		public static void Save(PageController pageController)
		{
			string sortBy = null;
			string ascOrDesc = null;
			string participantType = null;
			string description = null;
			string participantName = null;
			string view = null;
			string processParticipantName = null;
			string participantRole = null;
			string dataSourceQuery = null;
			string commentPermissions = null;
			string delRequest = null;
			string multiDelRequest = null;
			int folderId = 0;
			int processIdentifier = 0;
			int participantVersion = 1;
			int participantIdentifier = 0;
			int participantId = 0;
			int absolutePage = 0;
			bool viewGraphics = false;
			bool globalParticipant = false;
			bool reassignAction = false;
			bool cancelRequest = false;
			bool viewStatistics = false;
			bool updateRequest = false;
			bool isDeletionMulti = false;
			bool isDeletion = false;
			bool close = false;
			bool isOpenedFromCanvasFlash = false;
			bool restrictManagerToModifyGlobalPart = false;
			ProcessParticipantsManager processesParticipantMgr = null;
			DataSet dataSet = null;
			DataRow participantRow = null;
			DataRow processParticipantRow = null;
			IEnumerator enumerator = null;
			ProcessWorkflowsManager processesWorkflowMgr = null;
			WorkflowsManager workflowsMgr = null;
			// A missing or invalid token only produces the error message, and no parameter is
			// read. The token read below is later reposted in the hidden form, so the next page
			// passes this same check.
			if (!pageController.IsDalviVioCsrfTokenValid())
			{
				pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
			}
			else
			{
				string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken();
				// A value of -1 marks an identifier that was not posted. For the participant, -1
				// is what separates a new or unknown participant from an update.
				folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
				processIdentifier = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
				participantVersion = pageController.GetInt32HttpParameter("VERSION", 1);
				participantIdentifier = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
				participantName = pageController.GetHttpParameter("NAME", string.Empty);
				processParticipantName = pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty);
				view = pageController.GetHttpParameter("VIEW", string.Empty);
				description = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
				participantType = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);
				participantRole = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty);
				viewGraphics = (pageController.GetHttpParameter("VIEW_GRAPHICS", "N") == "Y");
				globalParticipant = (pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y");
				// The three supervisor rights are true only when the role is SUPERVISOR. For any
				// other role they stay false, even if the request posts Y.
				reassignAction = (pageController.GetHttpParameter("REASSIGN_ACTION") == "Y" && participantRole == "SUPERVISOR");
				cancelRequest = (pageController.GetHttpParameter("CANCEL_REQUEST") == "Y" && participantRole == "SUPERVISOR");
				viewStatistics = (pageController.GetHttpParameter("VIEW_STATISTICS") == "Y" && participantRole == "SUPERVISOR");
				// The fallback given to GetHttpParameter is RW for a supervisor and empty for
				// every other role.
				commentPermissions = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", (participantRole == "SUPERVISOR") ? "RW" : string.Empty);
				dataSourceQuery = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);
				multiDelRequest = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");
				delRequest = pageController.GetHttpParameter("DEL_REQUEST", string.Empty);
				absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
				sortBy = pageController.GetHttpParameter("SORTBY", "NAME");
				ascOrDesc = pageController.GetHttpParameter("ORDER", "ASC");
				close = (pageController.GetHttpParameter("CLOSE", "N") == "Y");
				// WINDOW_OPENER=CANVAS_FLASH switches the final script to call functions on the
				// opener. In that case the XPDL refresh is skipped after a single deletion or
				// update.
				isOpenedFromCanvasFlash = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH");
				// Access requires an administrator, or a process folder manager who is a member of
				// the managers of the folder that holds the process.
				if (!pageController.CurrentUserIdentity.IsAdministrator && (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(processIdentifier))))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				}
				else
				{
					processesParticipantMgr = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
					processesWorkflowMgr = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
					workflowsMgr = new WorkflowsManager(pageController.WorkflowProperties);
					processesParticipantMgr.IsProcessReadOnly(processIdentifier);
					// From the canvas, the participant may be identified by its name within the
					// process. The identifier found by that name replaces the posted
					// ID_PARTICIPANT.
					if (isOpenedFromCanvasFlash && !string.IsNullOrEmpty(processParticipantName))
					{
						participantIdentifier = processesParticipantMgr.GetProcessParticipantIdentifier(processIdentifier, processParticipantName);
					}
					isDeletionMulti = (multiDelRequest == "Y");
					isDeletion = (delRequest == "Y");
					// A known identifier counts as an update unless DEL_REQUEST is Y. If
					// MULTI_DEL_REQUEST is also Y, this flag can still be true, but the
					// multi-deletion branch wins because it is tested first.
					updateRequest = (participantIdentifier != -1 && !isDeletion);
					// The result is true only when the app setting is Y, the request marks the
					// participant as global, and the user is not an administrator. In that case
					// the shared participant row keeps its name, description and type unchanged.
					restrictManagerToModifyGlobalPart = (ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y" & globalParticipant && !pageController.CurrentUserIdentity.IsAdministrator);
					// The header is written before any branch runs, so error messages written by
					// the branches come after it.
					pageController.BuildHtmlHeader(pageController.GetLabel("ProcessParticipantPageTitle"), false, false, true, "HTML 5", false, true, true, "");
					if (isDeletionMulti)
					{
						// SELECTION holds comma-separated identifiers. For example, "12,abc,15"
						// deletes 12 and 15, and skips "abc" because it fails the Int32 check.
						enumerator = pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								if (!ConvertHelper.IsInt32(enumerator.Current))
								{
									continue;
								}
								participantId = Convert.ToInt32(enumerator.Current);
								// A global participant is only detached from this process. Any
								// other participant is deleted outright.
								if (processesParticipantMgr.IsGlobalParticipant(participantId))
								{
									// For a global participant, existence is checked as a link to
									// this process. A local one is checked by its identifier
									// alone.
									if (!processesParticipantMgr.ProcessParticipantExists(participantId, processIdentifier))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
										// The loop stops at the first failure. Participants
										// deleted earlier in the loop stay deleted, and the
										// reorder and XPDL refresh are not run.
										return;
									}
									if (!processesParticipantMgr.IsProcessParticipantDeletionAllowed(participantId, processIdentifier))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
										return;
									}
									processesParticipantMgr.DeleteParticipantFromProcess(participantId, processIdentifier, pageController.CurrentUserIdentity);
								}
								else
								{
									if (!processesParticipantMgr.ProcessParticipantExists(participantId))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
										return;
									}
									if (!processesParticipantMgr.IsProcessParticipantDeletionAllowed(participantId, processIdentifier))
									{
										pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
										return;
									}
									processesParticipantMgr.DeleteParticipant(participantId, processIdentifier, pageController.CurrentUserIdentity);
								}
							}
							// Ordering and the process XPDL are updated once, after all deletions
							// in the selection.
							processesParticipantMgr.ReOrderProcessParticipants(processIdentifier);
							processesWorkflowMgr.RefreshXpdlParticipants(processIdentifier, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl);
						}
						catch (Exception exception)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), exception);
							return;
						}
					}
					else if (isDeletion)
					{
						// This permission check sits outside the try, so an exception it throws is
						// not turned into the SQL error message below.
						if (!processesParticipantMgr.IsProcessParticipantDeletionAllowed(participantIdentifier, processIdentifier))
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
							return;
						}
						else
						{
							try
							{
								if (processesParticipantMgr.IsGlobalParticipant(participantIdentifier))
								{
									processesParticipantMgr.DeleteParticipantFromProcess(participantIdentifier, processIdentifier, pageController.CurrentUserIdentity);
								}
								else
								{
									processesParticipantMgr.DeleteParticipant(participantIdentifier, processIdentifier, pageController.CurrentUserIdentity);
								}
								processesParticipantMgr.ReOrderProcessParticipants(processIdentifier);
								// From the canvas, a deletion identified by participant name
								// returns without writing any body or script. A canvas deletion
								// without that name falls through to the script that calls
								// removeParticipantFromDalviVio.
								if (!isOpenedFromCanvasFlash)
								{
									processesWorkflowMgr.RefreshXpdlParticipants(processIdentifier, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl);
								}
								else if (!string.IsNullOrEmpty(processParticipantName))
								{
									return;
								}
							}
							catch (Exception exception)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), exception);
								return;
							}
						}
					}
					else if (updateRequest)
					{
						// The name is encoded before the checks and before saving, so uniqueness
						// is tested on the stored form. An empty name stays empty.
						participantName = ((!string.IsNullOrEmpty(participantName)) ? Helper.EncodeName(participantName, true, null, pageController.AdministrationRestrictNamesToAnsi) : string.Empty);
						try
						{
							// A global participant must exist under this name and identifier. A
							// local one must exist by identifier.
							if (updateRequest && ((globalParticipant && !processesParticipantMgr.ProcessParticipantExists(participantName, participantIdentifier)) || (!globalParticipant && !processesParticipantMgr.ProcessParticipantExists(participantIdentifier))))
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorParticipantValueStillUsed")));
								return;
							}
							// Uniqueness of the name within the process is enforced only for
							// participants that are not global.
							if (!processesParticipantMgr.IsProcessParticipantUnique(participantIdentifier, participantName, processIdentifier) && !globalParticipant)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
								return;
							}
							// An empty query skips validation and is stored as empty.
							if (!string.IsNullOrEmpty(dataSourceQuery) && !workflowsMgr.IsProcessSupervisorScopeQueryValid(dataSourceQuery))
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"));
								return;
							}
							// A process that is not read-only gets the full update. A read-only
							// process only has its comment permissions changed, in the else
							// branch.
							if (!processesParticipantMgr.IsProcessReadOnly(processIdentifier))
							{
								// The participant type decides which tables are loaded and the
								// last argument. ROLE asks for COORDINATORS and HUMAN asks for
								// GROUP_DIR, both including the mapping table. Any other type
								// omits WFPARTICIPANT_MAPTO.
								if (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "ROLE")
								{
									dataSet = processesParticipantMgr.GetParticipant(participantIdentifier, processIdentifier, null, new string[5]
									{
										"WFPROCESS_PARTICIPANT",
										"WFPARTICIPANT_MAPTO",
										"WFPROCESS",
										"WFACTIVITY",
										"WFPROCESS_RELDATA_RESTRICT"
									}, "COORDINATORS");
								}
								else if (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "HUMAN")
								{
									dataSet = processesParticipantMgr.GetParticipant(participantIdentifier, processIdentifier, null, new string[5]
									{
										"WFPROCESS_PARTICIPANT",
										"WFPARTICIPANT_MAPTO",
										"WFPROCESS",
										"WFACTIVITY",
										"WFPROCESS_RELDATA_RESTRICT"
									}, "GROUP_DIR");
								}
								else
								{
									dataSet = processesParticipantMgr.GetParticipant(participantIdentifier, processIdentifier, null, new string[4]
									{
										"WFPROCESS_PARTICIPANT",
										"WFPROCESS",
										"WFACTIVITY",
										"WFPROCESS_RELDATA_RESTRICT"
									}, null);
								}
								// The code reads the first row of each table, so the participant
								// and its process link are expected to be present in the data set.
								participantRow = dataSet.Tables["WFPARTICIPANT"].Rows[0];
								processParticipantRow = dataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
								if (!restrictManagerToModifyGlobalPart)
								{
									participantRow["NAME"] = participantName;
									participantRow["DESCRIPTION"] = description;
									participantRow["ID_PARTICIPANT_TYPE"] = participantType;
								}
								processParticipantRow["ID_PARTICIPANT_ROLE"] = participantRole;
								processParticipantRow["VIEW_GRAPHICS"] = (viewGraphics ? "Y" : "N");
								processParticipantRow["REASSIGN_ACTION"] = (reassignAction ? "Y" : "N");
								processParticipantRow["CANCEL_REQUEST"] = (cancelRequest ? "Y" : "N");
								processParticipantRow["VIEW_STATISTICS"] = (viewStatistics ? "Y" : "N");
								// Each granted right adds its SupervisorRights value exactly once.
								// For example, reassign plus statistics gives ReassignAction +
								// ViewStatistic, and no rights gives 0.
								processParticipantRow["SUPERVISOR_ACCESSRIGHTS"] = ((reassignAction ? (int)SupervisorRights.ReassignAction : 0) + (cancelRequest ? (int)SupervisorRights.CancelRequest : 0) + (viewStatistics ? (int)SupervisorRights.ViewStatistic : 0));
								processParticipantRow["DATASOURCE_QUERY"] = dataSourceQuery;
								processParticipantRow["COMMENTS_PERMISSIONS"] = commentPermissions;
								// A role participant with coordinators, or a human participant
								// with groups or directories, has its loaded mapping rows marked
								// for deletion.
								if ((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "ROLE" && processesParticipantMgr.CountCoordinatorsFromParticipant(participantIdentifier) > 0) || (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "HUMAN" && (processesParticipantMgr.CountGroupsFromParticipant(participantIdentifier) > 0 || processesParticipantMgr.CountDirectoriesFromParticipant(participantIdentifier) > 0)))
								{
									foreach (DataRow row in dataSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
									{
										row.Delete();
									}
								}
								// When the manager allows the type change, every activity in the
								// data set is reset to automatic human push. Its assignment
								// process and relevant data are cleared.
								if (processesParticipantMgr.IsUpdateAssignTypeAllowed(participantIdentifier, processIdentifier, participantType) && dataSet.Tables["WFACTIVITY"].Rows.Count > 0)
								{
									foreach (DataRow activityRow in dataSet.Tables["WFACTIVITY"].Rows)
									{
										activityRow["ID_ASSIGN_TYPE"] = "PUSH_AUTO_HUMAN";
										activityRow["ID_PROCESS_ASSIGN"] = null;
										activityRow["ID_RELDATA_ASSIGN"] = null;
									}
								}
								// The supervisor role drops all relevant-data restrictions of this
								// participant in the process.
								if (participantRole == "SUPERVISOR" && dataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
								{
									foreach (DataRow restrictionRow in dataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
									{
										restrictionRow.Delete();
									}
								}
								// This single call saves the edited rows and the rows marked for
								// deletion in the data set.
								processesParticipantMgr.UpdateParticipant(participantIdentifier, dataSet, pageController.CurrentUserIdentity, false);
								if (!isOpenedFromCanvasFlash)
								{
									processesWorkflowMgr.RefreshXpdlParticipants(processIdentifier, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl);
								}
								dataSet.Dispose();
							}
							else
							{
								// For a read-only process, only the process link is loaded. It is
								// saved, and the XPDL refreshed, only when the posted comment
								// permissions differ from the stored value.
								dataSet = processesParticipantMgr.GetParticipant(participantIdentifier, processIdentifier, null, new string[2]
								{
									"WFPROCESS_PARTICIPANT",
									"WFPROCESS"
								}, null);
								processParticipantRow = dataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
								if (processParticipantRow["COMMENTS_PERMISSIONS"].ToString() != commentPermissions)
								{
									processParticipantRow["COMMENTS_PERMISSIONS"] = commentPermissions;
									processesParticipantMgr.UpdateParticipant(participantIdentifier, dataSet, pageController.CurrentUserIdentity, false);
									if (!isOpenedFromCanvasFlash)
									{
										processesWorkflowMgr.RefreshXpdlParticipants(processIdentifier, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl);
									}
								}
								dataSet.Dispose();
							}
						}
						catch (Exception exception)
						{
							// The data set is still null if the failure came before
							// GetParticipant. That is why it is disposed only when it exists.
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), exception);
							if (dataSet != null)
							{
								dataSet.Dispose();
							}
							return;
						}
					}
					pageController.Write("<body>");
					pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
					// After a multi-deletion the form reposts to the participant list. In every
					// other case it reposts to the participant form.
					pageController.RegisterHiddenField("QUERY", isDeletionMulti ? "PROCESS_PARTICIPANT_LIST" : "PROCESS_PARTICIPANT_FORM");
					pageController.RegisterHiddenField("ID_PARTICIPANT", participantIdentifier);
					pageController.RegisterHiddenField("ID_FOLDER", folderId);
					pageController.RegisterHiddenField("ID_PROCESS", processIdentifier);
					pageController.RegisterHiddenField("VERSION", participantVersion);
					pageController.RegisterHiddenField("SORTBY", sortBy);
					pageController.RegisterHiddenField("ORDER", ascOrDesc);
					pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
					pageController.RegisterHiddenField("VIEW", view);
					pageController.RegisterHiddenField("WINDOW_OPENER", isOpenedFromCanvasFlash ? "CANVAS_FLASH" : string.Empty);
					pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
					pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
					pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
					pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
					pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
					pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
					pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
					pageController.Write("</form>");
					pageController.Write("<script type=\"text/javascript\">");
					// String arguments are hex-encoded through FormatUnicodeStringToHexa before
					// being placed inside the single-quoted JavaScript literals. The opener
					// functions are called only if they exist.
					if (isOpenedFromCanvasFlash)
					{
						if (updateRequest)
						{
							pageController.Write("if(typeof(window.opener)!='undefined'){");
							pageController.Write("  if(typeof(window.opener.updateParticipant)!='undefined'){");
							// The last argument tells the canvas whether the window is about to
							// close because CLOSE=Y was posted.
							pageController.Write("    window.opener.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(participantName) + "', '" + StringsHelper.FormatUnicodeStringToHexa(description) + "', '" + StringsHelper.FormatUnicodeStringToHexa(participantRole) + "', '" + StringsHelper.FormatUnicodeStringToHexa(participantType) + "', " + (close ? "'true'" : "'false'") + ");");
							pageController.Write("  }");
							pageController.Write("}");
						}
						else if (isDeletion)
						{
							pageController.Write("if(typeof(window.opener)!='undefined'){");
							pageController.Write("  if(typeof(window.opener.removeParticipantFromDalviVio)!='undefined'){");
							// The name passed here is the posted NAME value, unencoded, since the
							// encoding step runs only on updates.
							pageController.Write("    window.opener.removeParticipantFromDalviVio('" + StringsHelper.FormatUnicodeStringToHexa(participantName) + "', 'true');");
							pageController.Write("  }");
							pageController.Write("}");
						}
					}
					else if (!isDeletionMulti)
					{
						// Outside the canvas, the opener reloads after a single deletion or an
						// update. After a multi-deletion, the page reposts to the list instead.
						pageController.Write("window.opener.refreshPage();");
					}
					// A single deletion or CLOSE=Y closes the window. Otherwise the hidden form
					// submits itself, which includes every multi-deletion.
					if (isDeletion | close)
					{
						pageController.Write("self.close();");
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
	}
}
