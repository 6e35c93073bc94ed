/*
 * Handles the administration dialog that links a process participant to directories, as one
 * request handler with two modes. Every request first passes the DalviVio CSRF token check and a
 * rights check, and then loads the participant managers. If SAVE_REQUEST is posted, the handler
 * validates the name and the scope query and writes the participant, its process link and its
 * directory mappings through one DataSet. It then emits script that updates the parent window and
 * closes the dialog. Otherwise it renders a two-list picker whose client script posts back to the
 * same handler with SAVE_REQUEST set.
 */
using System;
using System.Collections;
using System.Configuration;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessParticipantPages
	{
		/// <summary>
		/// Reads everything from the request held by pageController and writes either the
		/// save-result script, the picker page or an error message to the same response. Every
		/// failure path writes an error message and returns, so nothing else is written after it.
		/// </summary>
		public static void SelectDirectory(PageController pageController)
		{
			System.Data.DataSet objDataSet = null;
			System.Data.DataSet objParticipantDataSet = null;
			System.Data.DataTable objMapToTable;
			FilterCriteriaCollection objFilterCriteriaCollection = null;
			bool blnAddMode;
			int intIdParticipant;
			int intIdProcess;
			int intMapto;
			IEnumerator objEnumerator;
			KeyedList objSortList;

			// check csrf token
			if(!pageController.IsDalviVioCsrfTokenValid())
			{
				// DalviVio CSRF token missed or invalid
				pageController.WriteErrorMessage(
					"Security CSRF Detection",
					"The DalviVio CSRF token is missing or invalid!");
				// Returning here means no parameter is read and no database call is made.
				return;
			}

			// The token is read once and echoed into both forms as WFGEN_CSRF_TOKEN, so the next
			// post from the page passes the check above.
			string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken();

			//Retrieve the variables from the HTTP post
			intIdParticipant = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
			// A value of -1 for ID_PARTICIPANT marks a new participant (see the add-mode test
			// below). ID_PROCESS is also used to find the owning folder for the rights check.
			intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int intFolderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			string strProcessParticipantType = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);
			string strProcessParticipantRole = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty);
			// Save mode depends only on whether the parameter is present, not on its value.
			bool saveRequest = pageController.GetHttpParameter("SAVE_REQUEST") != null;
			string view = pageController.GetHttpParameter("VIEW", string.Empty);
			string dirIds = pageController.GetHttpParameter("DIR_ITEM", string.Empty);
			// The three supervisor rights count only when the role is SUPERVISOR. For example,
			// REASSIGN_ACTION=Y posted with role MEMBER gives false, and the row stores "N".
			bool supervisorReassign = pageController.GetHttpParameter("REASSIGN_ACTION") == "Y" && strProcessParticipantRole == "SUPERVISOR";
			bool supervisorCancel = pageController.GetHttpParameter("CANCEL_REQUEST") == "Y" && strProcessParticipantRole == "SUPERVISOR";
			bool supervisorStatistics = pageController.GetHttpParameter("VIEW_STATISTICS") == "Y" && strProcessParticipantRole == "SUPERVISOR";
			// Comment permissions default to "RW" for supervisors and to empty for every other
			// role when the field is not posted.
			string commentPermissions = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", strProcessParticipantRole == "SUPERVISOR" ? "RW" : string.Empty);
			// The scope query is validated only in save mode and only when it is non-empty.
			string strListQuery = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);
			// When the dialog was opened from the canvas, the save path notifies the canvas
			// through script instead of refreshing the XPDL participants.
			bool addFromCanvasFlash = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH");

			//Verifiy user identity rights (administrator or manager coordinates)
			bool restrict = (ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y");
			// GLOBAL_SCOPE is taken from the request, so it drives the uniqueness rules. The
			// restriction also looks at the stored participant's scope.
			bool globalScope = (pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y");

			// Administrator can manage all directories
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				// Verify process folder caller has manager coordinate
				if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(intIdProcess)))
				{
					// A non-administrator must be a process folder manager, and specifically a
					// manager of the folder that holds the posted process. Otherwise the request
					// stops before any other database work.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					// Administrators skip this whole block, so they are never blocked here.
					return;
				}
			}

			//Instanciate objects to be used
			ProcessParticipantsManager objProcessParticipantManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// This manager is used only after a save, to refresh the process's XPDL participants.
			ProcessWorkflowsManager objXpdlEngineManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// A new participant gets a fresh identifier before anything is validated, so the
			// uniqueness checks and mapping rows below use the real id.
			if (intIdParticipant == -1)
			{
				intIdParticipant = objProcessParticipantManager.GetNewParticipantIdentifier();
				blnAddMode = true;
			}
			else
			{
				// In edit mode the posted identifier is used as it is and must name an existing
				// participant for the load below.
				blnAddMode = false;
			}
			// The stored scope is looked up only when editing, with the restriction setting on,
			// for a non-administrator. Short-circuit evaluation skips the database call in every
			// other case.
			bool storedGlobalScope = !blnAddMode && restrict && !pageController.CurrentUserIdentity.IsAdministrator && objProcessParticipantManager.IsGlobalParticipant(intIdParticipant);
			// Final restriction rule: setting on, caller not an administrator, and either the
			// posted or the stored scope is global. Example: setting "Y", a folder manager,
			// GLOBAL_SCOPE=N posted for a participant stored as global → storedGlobalScope true →
			// restrict true.
			restrict = restrict && (globalScope || storedGlobalScope) && !pageController.CurrentUserIdentity.IsAdministrator;

			//If user has clicked on OK button of this form then update the database
			if (saveRequest)
			{
				// A restricted caller may view the picker (read-only) but any save is refused.
				if (restrict)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}

				// An absent or empty NAME gives an empty string, so the existence and uniqueness
				// checks below run against an empty name.
				string strEncodedName = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi);

				//Do Update or Add to the WFPARTICIPANT tables
				System.Data.DataRow objParticipantWorkflowRow;
				System.Data.DataRow objParticipantRow;

				// Both branches end with objParticipantDataSet, objParticipantRow and
				// objParticipantWorkflowRow set, and the shared row-filling code below relies on
				// all three.
				if (blnAddMode)
				{
					bool nameExists;
					try
					{
						// A lookup failure is reported with the "value still used" labels rather
						// than as an unexpected error.
						nameExists = objProcessParticipantManager.ProcessParticipantExists(strEncodedName);
					}
					catch (Exception e)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), e);
						return;
					}

					// A duplicate name blocks a new participant only when it is global. Local
					// names are checked per process further down.
					if (nameExists && globalScope)		//then ie name already exists
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionNameStillUsed", pageController.GetLabel("ErrorParticipantValueStillUsed")));
						return;
					}

					// The empty participant set supplies the table schemas. The new rows are
					// detached until they are added near the end of the row filling.
					objParticipantDataSet = objProcessParticipantManager.GetEmptyParticipant(intIdProcess, true);
					objParticipantRow = objParticipantDataSet.Tables["WFPARTICIPANT"].NewRow();
					objParticipantWorkflowRow = objParticipantDataSet.Tables["WFPROCESS_PARTICIPANT"].NewRow();
				}
				else
				{
					// Renaming is checked globally only for global participants. The identifier is
					// passed so the participant's own record can be told apart from others.
					if (globalScope)
					{
						try
						{
							bool res = objProcessParticipantManager.ProcessParticipantExists(strEncodedName, intIdParticipant);

							// A false result from this overload is treated as a name clash and
							// stops the save.
							if (!res)		// Not unique
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
								return;
							}
						}
						catch (Exception ex)
						{
							// Middle-tier error
							// build the message for upper tiers
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), ex);
							return;

						}
					}
					// Loads the participant with its mapping, process-link, delegate and
					// restriction tables. ROLE participants load their associations under
					// "COORD_DIR" and every other type under "DIRECTORIES".
					objParticipantDataSet      = objProcessParticipantManager.GetParticipant(intIdParticipant, 
														intIdProcess, 
														new string[] {"*"},
														new string[] {"WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFDELEGATE", "WFPROCESS_RELDATA_RESTRICT"}, 
														strProcessParticipantType == "ROLE" ? "COORD_DIR" : "DIRECTORIES");

					// The first rows are edited in place, so the DataSet tracks them as modified
					// rather than added. Both tables must contain a row for this identifier.
					objParticipantRow          = objParticipantDataSet.Tables["WFPARTICIPANT"].Rows[0];
					objParticipantWorkflowRow  = objParticipantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
				}

				// Veirfy if the name already exists in the DB ... check is for an inexistent participant, or an existent participant with a different id only)
				try 
				{
					// Runs for both add and edit. Only local participants are stopped by a
					// non-unique name within the process, because global names were checked above.
					bool res = objProcessParticipantManager.IsProcessParticipantUnique(intIdParticipant, strEncodedName, intIdProcess);

					if (!res && !globalScope)		//then roles different taht global cannot have the same name
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
						return;
					}
				}
				catch (Exception ex) 
				{
					// Middle-tier error
					// build the message for upper tiers
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), ex);
					return;

				}

				// If user scope has been specified, then check its validity
				if (!string.IsNullOrEmpty(strListQuery))
				{
					// The query is tested before any row is changed, so an invalid query leaves
					// the database untouched.
					if (!new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).IsProcessSupervisorScopeQueryValid(strListQuery))
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"));
						return;
					}
				}
				// Any exception from here to the update, including a failed column assignment, is
				// reported as unexpected and the DataSet is disposed.
				try 
				{
					objParticipantRow["ID_PARTICIPANT"]         = intIdParticipant;
					objParticipantRow["NAME"]                   = strEncodedName;
					objParticipantRow["DESCRIPTION"]            = pageController.GetHttpParameter("DESCRIPTION");
					objParticipantRow["GLOBAL_SCOPE"]           = pageController.GetHttpParameter("GLOBAL_SCOPE");
					// Global participants get no process identifier on the participant row. Their
					// link to this process comes only from the WFPROCESS_PARTICIPANT row.
					if (!globalScope)						//then it is a local one
					{
						objParticipantRow["ID_PROCESS"]         = intIdProcess;
					}
					objParticipantRow["ID_PARTICIPANT_TYPE"]    = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE");
					
					objParticipantWorkflowRow["ID_PROCESS"]		= intIdProcess;
					objParticipantWorkflowRow["ID_PARTICIPANT"] = intIdParticipant;
					objParticipantWorkflowRow["ID_PARTICIPANT_ROLE"]  = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE");
					objParticipantWorkflowRow["VIEW_GRAPHICS"]  = pageController.GetHttpParameter("VIEW_GRAPHICS");
					objParticipantWorkflowRow["ACCESS_ALL_REQUESTS"]  = pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", "N");
					objParticipantWorkflowRow["REASSIGN_ACTION"] = supervisorReassign ? "Y" : "N";
					objParticipantWorkflowRow["CANCEL_REQUEST"] = supervisorCancel ? "Y" : "N";
					objParticipantWorkflowRow["VIEW_STATISTICS"] = supervisorStatistics ? "Y" : "N";
					// The access-rights column sums the enum values of the granted rights. For
					// example, reassign plus statistics gives ReassignAction + ViewStatistic, and
					// no rights gives 0.
					objParticipantWorkflowRow["SUPERVISOR_ACCESSRIGHTS"] = (supervisorReassign ? (int)SupervisorRights.ReassignAction : 0) + (supervisorCancel ? (int)SupervisorRights.CancelRequest : 0) + (supervisorStatistics ? (int)SupervisorRights.ViewStatistic : 0);
					objParticipantWorkflowRow["COMMENTS_PERMISSIONS"]= commentPermissions;
					objParticipantWorkflowRow["DATASOURCE_QUERY"]= strListQuery;
					// Only a new link gets a display order. An existing link keeps the order it
					// already has.
					if(blnAddMode)
						objParticipantWorkflowRow["DISP_ORDER"]     = objProcessParticipantManager.GetNewProcessParticipantDispOrder(intIdProcess);

					// Rows built from NewRow must be added to their tables before the update, or
					// they would not be saved. Loaded rows already belong to their tables.
					if(blnAddMode)
					{
						objParticipantDataSet.Tables["WFPARTICIPANT"].Rows.Add(objParticipantRow);
						objParticipantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(objParticipantWorkflowRow);
					}					

					//Add the datasource directory items
					objEnumerator = pageController.GetHttpParameter("DIR_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
					// The directory mapping is replaced as a whole: every loaded mapping row is
					// marked for deletion, and new rows are built from the posted list.
					foreach (System.Data.DataRow rowMate in objParticipantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
					{
						rowMate.Delete();
					}
					// Mapping numbers start at the value returned for this participant and rise by
					// one per valid id.
					intMapto    = objProcessParticipantManager.GetMaptoNumber(intIdParticipant);
					while (objEnumerator.MoveNext())
					{
						// Non-integer tokens are skipped. An empty DIR_ITEM splits into one empty
						// token, so no mapping row is written. Example: "3,x,7" with a start of 5
						// gives directory 3 as NUM_MAPTO 5 and directory 7 as NUM_MAPTO 6.
						if (ConvertHelper.IsInt32(objEnumerator.Current)) 
						{
							objMapToTable = objParticipantDataSet.Tables["WFPARTICIPANT_MAPTO"];
							// objParticipantRow is reused for mapping rows, so after this loop it
							// no longer points at the WFPARTICIPANT row.
							objParticipantRow = objMapToTable.NewRow();

							objParticipantRow["ID_PARTICIPANT"] = intIdParticipant;
							objParticipantRow["NUM_MAPTO"]      = intMapto;
							objParticipantRow["MAPTO"]          = "DIRECTORY";
							objParticipantRow["ID_DIRECTORY"]   = Convert.ToInt32(objEnumerator.Current);
							objParticipantRow["COORDINATOR"]    = "N";

							objMapToTable.Rows.Add(objParticipantRow);
							intMapto++;
						}
					}

					// When an existing supervisor is saved, every loaded relational-data
					// restriction row is marked for deletion.
					if (!blnAddMode && strProcessParticipantRole == "SUPERVISOR" && objParticipantDataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
					{
						foreach (System.Data.DataRow item in objParticipantDataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
						{
							item.Delete();
						}
					}
					//Execute Add or Update
					objProcessParticipantManager.UpdateParticipant(intIdParticipant, objParticipantDataSet, pageController.CurrentUserIdentity, true);

					//Update the xpdl session
					if (!addFromCanvasFlash)
						objXpdlEngineManager.RefreshXpdlParticipants(intIdProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);

					//Write close back the form js
					pageController.BuildHtmlHeader(pageController.GetLabel("DirectorySelectPageTitle"), false, false, true, "HTML 5", false, true);
					// The rest of the save path only emits script that runs in the dialog frame
					// and acts on the parent window's designer objects.
					pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("var win_wfd = null;");
					pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
					// Flags the parent that participant data changed.
					pageController.Write("window.parent.$WFD_DATA_CHANGED_PART = true; ");
					pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("DirectorySelectPageTitle") + "\"); }");
					if(addFromCanvasFlash)
					{
						if(blnAddMode)
						{
							pageController.Write("if(typeof(win_wfd)!='undefined'){");
							pageController.Write("  if(typeof(win_wfd.addNewParticipant)!='undefined'){");
							// Each value passes through FormatUnicodeStringToHexa before it is
							// placed between single quotes in the generated call.
							pageController.Write("      win_wfd.addNewParticipant('" + StringsHelper.FormatUnicodeStringToHexa(strEncodedName) + "', " +
																"'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) + "', " +
																"'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) + "', " +
																"'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) + "', " +
																"'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("GLOBAL_SCOPE")) + "');");
							pageController.Write("  }");
							pageController.Write("}");
						}
						else
						{
							pageController.Write("if(typeof(win_wfd)!='undefined'){");
							pageController.Write("  if(typeof(win_wfd.updateParticipant)!='undefined'){");
							// The update call always passes 'false' as its last argument instead
							// of the posted GLOBAL_SCOPE.
							pageController.Write("      win_wfd.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(strEncodedName) + 
																"', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) +
																"', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) +
																"', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) +
																"', 'false');");
							pageController.Write("  }");
							pageController.Write("}");
						}
					}

					// The parent's participant form is refreshed with the identifier just saved,
					// which in add mode is the one generated at the start.
					pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + intIdParticipant.ToString() + ");");

					// The close handler is replaced with an empty function before the dialog
					// closes, so closing after a save runs none of the previous close handler's
					// code.
					pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null){ window.parent.$WFD_PARTICIPANT_LVL2.dialog({ close : function(){ }}); window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); }");
					pageController.Write("</script>");
					pageController.Write("</head>");
					pageController.Write("</body>");

					objParticipantDataSet.Dispose();
				} 
				catch (Exception e) 
				{
					// Errors here can come after some rows were changed in memory. Nothing is
					// persisted unless UpdateParticipant completed.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
					objParticipantDataSet.Dispose();
					return;
				}
			}
			//  Display the page to choose the directory
			else
			{


				//Create the parameters to be sent to the query	
				objSortList = new KeyedList();
				// Both the available and the selected lists are sorted by directory name
				// ascending.
				objSortList.Add("DIRNAME", "ASC");

				//Execute the getDirectory query to got all the directories
				try 
				{
					// The filter collection is still null here, so this query returns every
					// directory for the left list.
					objDataSet = objProcessParticipantManager.GetDirectories(new string[] {"ID_DIRECTORY", "DIRNAME"}, 
												objSortList, objFilterCriteriaCollection);
								 
					//Execute the getDirectory query to got all the assign directories
					objFilterCriteriaCollection = new FilterCriteriaCollection();
					// A posted DIR_ITEM list takes precedence over the stored mapping, so a
					// resubmitted page keeps the user's unsaved selection.
					if (dirIds != string.Empty) 
					{
						objFilterCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", dirIds,ComparisonOperators.In));
						objParticipantDataSet = objProcessParticipantManager.GetDirectories(new string[] {"ID_DIRECTORY", "DIRNAME"}, 
													objSortList, 
													objFilterCriteriaCollection);
					}
					else 
					{
						// Without a posted selection, the right list shows the directories stored
						// for this participant. For a new participant this is the freshly
						// generated identifier.
						objFilterCriteriaCollection.Add(new FilterCriteria("ID_PARTICIPANT", intIdParticipant));
						objParticipantDataSet = objProcessParticipantManager.GetDirectories(new string[] {"ID_DIRECTORY", "DIRNAME", "ID_PARTICIPANT"}, 
													objSortList,
													objFilterCriteriaCollection);
					}
				}
				catch (Exception e) 
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
					// Either DataSet may still be null depending on which query failed, hence the
					// separate checks.
					if (objDataSet != null) objDataSet.Dispose();
					if (objParticipantDataSet != null) objParticipantDataSet.Dispose();
					return;
				}

				//Begining of the HTML Writing
				pageController.BuildHtmlHeader(pageController.GetLabel("DirectorySelectPageTitle"), false, false, true, "HTML 5", false, true);
				//Write the java script functions
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("var win_wfd = null;");
				pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
				pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("DirectorySelectPageTitle") + "\"); }");

				//Write the function to remove and to add a dirItem
				pageController.Write("function addParticipantItem(){");
				pageController.Write("addItemToList('LIST_ITEM', 'DIR_ITEM');");
				pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
				pageController.Write("}");
				pageController.Write("function removeParticipantItem(){");
				pageController.Write("removeItemFromList('DIR_ITEM');");
				pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
				pageController.Write("}");
				// For ROLE and COORDINATOR types, recording is allowed when stored associations
				// exist or the selected list has options. For any other type the function returns
				// nothing, so the UPDATE button ends up disabled.
				pageController.Write("function IsRecordable() {");
				pageController.Write("    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'ROLE' || document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )");
				pageController.Write("    {");
				pageController.Write("          if (document.getElementById('FORM_VARIABLE').NUMBER_ASSOCIATION.value > 0)");
				pageController.Write("          {");
				pageController.Write("              return true;");
				pageController.Write("          }");
				pageController.Write("          else");
				pageController.Write("          {");
				pageController.Write("              if (document.getElementById('FORM_ITEMS').DIR_ITEM.options.length > 0)");
				pageController.Write("              {");
				pageController.Write("                 return true;");
				pageController.Write("              }");
				pageController.Write("              else");
				pageController.Write("              {");
				pageController.Write("                 return false;");
				pageController.Write("              }");
				pageController.Write("          }");
				pageController.Write("     }");
				pageController.Write("}");
				// The parent form validates its own participant fields first. On success, every
				// selected option is marked so the whole list posts as DIR_ITEM with SAVE_REQUEST
				// set to 'Y'; otherwise the dialog closes.
				pageController.Write("function verifOpener() {");
				pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
				pageController.Write("  {");
				pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
				pageController.Write("      selectAllListItem('DIR_ITEM');");
				pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
				pageController.Write("  }");
				pageController.Write("  else");
				pageController.Write("  {");
				pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
				pageController.Write("  }");
				pageController.Write("}");
				//Create a function to open Coordinator Window
				pageController.Write("function openCoordWin(){");
				pageController.Write("  alert( ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
				pageController.Write("      function() { ");
				pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_COORDINATOR_LIST';");
				pageController.Write("          selectAllListItem('DIR_ITEM');");
				pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
				pageController.Write("      }");
				pageController.Write("  );");
				pageController.Write("}");
				pageController.Write("function init() {");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</head>");
				// The restricted body has no onload handler because no UPDATE button is written
				// for restricted callers.
				pageController.Write(restrict ? "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">" :
											"<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">");


				// Write the Form
				pageController.Write("<form style=\"margin:0px\" id=\"FORM_VARIABLE\" name=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath+ "\">", false);
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
				pageController.RegisterHiddenField("NUMBER_ASSOCIATION", objProcessParticipantManager.CountAssociationFromParticipant(intIdParticipant, "DIRECTORIES"));
				pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
				pageController.Write("</form>");

				// This form posts back every field the save path reads, so the save request gets
				// the same name, role and flags the page was opened with.
				pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('DIR_ITEM');\">", false);
				pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
				// saveRequest is always false in this branch, so the originally posted identifier
				// is echoed. A new participant posts -1 again and gets a fresh identifier on save.
				pageController.RegisterHiddenField("ID_PARTICIPANT", saveRequest ? intIdParticipant : pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1));
				pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
				pageController.RegisterHiddenField("ID_FOLDER", intFolderId);
				pageController.RegisterHiddenField("VIEW", view);
				pageController.RegisterHiddenField("NAME", pageController.GetHttpParameter("NAME", string.Empty));
				pageController.RegisterHiddenField("DESCRIPTION", pageController.GetHttpParameter("DESCRIPTION", string.Empty));
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
				pageController.RegisterHiddenField("ID_PARTICIPANT_ROLE", pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty));
				pageController.RegisterHiddenField("VIEW_GRAPHICS", pageController.GetHttpParameter("VIEW_GRAPHICS", string.Empty));
				pageController.RegisterHiddenField("ACCESS_ALL_REQUESTS", pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", string.Empty));
				pageController.RegisterHiddenField("GLOBAL_SCOPE", pageController.GetHttpParameter("GLOBAL_SCOPE", string.Empty));
				pageController.RegisterHiddenField("REASSIGN_ACTION", pageController.GetHttpParameter("REASSIGN_ACTION", string.Empty));
				pageController.RegisterHiddenField("CANCEL_REQUEST", pageController.GetHttpParameter("CANCEL_REQUEST", string.Empty));
				pageController.RegisterHiddenField("VIEW_STATISTICS", pageController.GetHttpParameter("VIEW_STATISTICS", string.Empty));
				pageController.RegisterHiddenField("COMMENTS_PERMISSIONS", commentPermissions);
				pageController.RegisterHiddenField("DATASOURCE_QUERY", strListQuery);
				// SAVE_REQUEST is filled in with 'Y' by verifOpener just before submitting.
				pageController.RegisterHiddenField("SAVE_REQUEST", string.Empty);
				pageController.RegisterHiddenField("WINDOW_OPENER", addFromCanvasFlash ? "CANVAS_FLASH" : string.Empty);
				pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);


				//Write the body of the panel
				pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
				pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
				pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\" >");

				pageController.Write("<table cellpadding=\"0\" cellspacing=\"0\">");
				//Write the Title for the select boc
				pageController.Write("<tr class=\"Row Title\">");
				pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">", false);
				pageController.Write("<span class=\"Label\">", false);
				pageController.Write(pageController.GetLabel("DirectorySelectMainPanelBodyFormAvailable"), false);
				pageController.Write("</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">");
				pageController.Write("<span class=\"Label\">", false);
				pageController.Write(pageController.GetLabel("DirectorySelectMainPanelBodyFormSelected"), false);
				pageController.Write("</span>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");

				//Write the two select boxes
				pageController.Write("<tr class=\"Row\">");

				pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
				// For restricted callers the lists have no double-click handlers and the transfer
				// buttons are disabled, so the selection cannot change.
				pageController.Write("<select class=\"Select\" style=\"width:263px;\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\"" + (restrict ? string.Empty : " ondblclick=\"addParticipantItem();\"") + ">", false);
				// The left list offers every directory, including those already selected on the
				// right.
				pageController.BuildSelectOptions(objDataSet.Tables["DIRECTORY"], "ID_DIRECTORY", "DIRNAME", null);
				pageController.Write("</select>", false);
				pageController.Write("</td>");

				//Write the middle buttons
				pageController.Write("<td class=\"CellButtonTransfer\">", false);
				pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
				pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\"" + (restrict ? " disabled=\"disabled\"" : string.Empty) + "></input>&nbsp;", false);
				pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\"" + (restrict ? " disabled=\"disabled\"" : string.Empty) + "></input>", false);
				pageController.Write("</div>");
				pageController.Write("</td>");

				pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
				pageController.Write("<select class=\"Select\" style=\"word-wrap:break-word;width:263px;left:0;\" size=\"12\" multiple=\"multiple\" name=\"DIR_ITEM\"" + (restrict ? string.Empty : " ondblclick=\"removeParticipantItem();\"") + ">", false);
				//Write the participant items
				pageController.BuildSelectOptions(objParticipantDataSet.Tables["DIRECTORY"], "ID_DIRECTORY", "DIRNAME", null);
				pageController.Write("</select>", false);

				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				pageController.Write("</div>");
				pageController.Write("</div>");
				pageController.Write("</div>");

				//Write the footer
				pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				
				pageController.Write("<td class=\"Cell\">", false);
				
				pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("DirectorySelectFooterButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>", false);
				// Only unrestricted callers get a Save button.
				if (!restrict) 
				{
					// A COORDINATOR that is new or has no stored coordinators is routed through
					// openCoordWin; other cases save through verifOpener. The coordinator count is
					// queried only in edit mode, because of short-circuit evaluation.
					pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("DirectorySelectFooterButtonSave") + "\" onclick=\"" + ((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "COORDINATOR" && (blnAddMode || objProcessParticipantManager.CountCoordinatorsFromParticipant(intIdParticipant) == 0)) ? "openCoordWin();" : "verifOpener();") + "\"></input>", false);
				}
				
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
				pageController.Write("</form>");

				pageController.Write("</body>");
				pageController.Write("</html>");
			}
		}
	}
}
