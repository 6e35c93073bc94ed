/*
 * Saves process participant changes posted from the administration pages and writes the response
 * page. SaveInlineDescription changes only a participant's name and description, and writes
 * nothing on success. Save first checks the CSRF token. It then picks one path from the HTTP
 * parameters: multi-deletion, single deletion or update. After that it writes an HTML page that
 * carries the request state in a hidden form and tells the parent window's canvas and dialogs what
 * changed. Both methods reject non-administrators unless they manage the folder that owns the
 * process.
 */
namespace Selnotec.Workflow.Web.UI.Administration 
{ 
  using System; 
  using System.Data;
  using System.Web;
  using System.Configuration;
  using Selnotec.Directories;
  using Selnotec.Workflow; 
  using Selnotec.Workflow.Processes.Design; 
  using Selnotec.Workflow.Web.UI; 
  using Selnotec.Web.UI; 
  using Selnotec.My.Text;
  using Selnotec.My.Convertion;

  public partial class ProcessParticipantPages
  {
	  /// <summary>
	  /// Finds the participant by PARTICIPANT_NAME within ID_PROCESS, so the name must match an
	  /// existing participant of that process. The first row of the WFPARTICIPANT table is taken as
	  /// that participant.
	  /// </summary>
	  public static void SaveInlineDescription(PageController pageController)
		{
			// get http parameters
			int idFolder					= pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int idProcess					= pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			String participantName			= pageController.GetHttpParameter("PARTICIPANT_NAME", String.Empty);
			String description				= pageController.GetHttpParameter("DESCRIPTION", String.Empty);
			//control of incoming administrative parameters
			if ( !pageController.CurrentUserIdentity.IsAdministrator )
			{
				// The owning folder is looked up from idProcess, not taken from ID_FOLDER. A
				// non-administrator passes only if they are a process folder manager and also a
				// member of that folder's manager group.
				if ( !pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(idProcess)))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}
			}
		      
			// participants object 
			ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString); 
      
			int idParticipant								= processParticipantsManager.GetProcessParticipantIdentifier(idProcess, participantName);		
			DataSet dsParticipant                           = processParticipantsManager.GetParticipant(idParticipant, idProcess, null, new string[] {"WFPROCESS_PARTICIPANT", "WFPROCESS", "WFACTIVITY", "WFPROCESS_RELDATA_RESTRICT"}, null); 
			DataRow processParticipantRow                   = dsParticipant.Tables["WFPARTICIPANT"].Rows[0];
			// modifying the description	 
			processParticipantRow["NAME"]					= participantName;
			// NAME gets the same value that was used for the lookup, so the name does not change
			// here and only the description does.
			processParticipantRow["DESCRIPTION"]			= description;
			// saving the participant	
			processParticipantsManager.UpdateParticipant(idParticipant, dsParticipant, pageController.CurrentUserIdentity, false); 
			// The DataSet is disposed only after UpdateParticipant returns. If the update throws,
			// this line is not reached.
			dsParticipant.Dispose();
		}

    /// <summary>
    /// Chooses at most one data change. MULTI_DEL_REQUEST "Y" is tested before DEL_REQUEST "Y", and
    /// an update runs only when the participant id is not -1. When none of these apply, nothing is
    /// saved but the redirect page is still written.
    /// </summary>
    public static void Save(PageController pageController) 
    { 
      // used variables 
      System.Data.DataSet dsParticipant           = null; 

      // The token is checked before any other parameter is read and before the permission check.
      // On failure a fixed English message is written and nothing else happens.
      if(! pageController.IsDalviVioCsrfTokenValid()) {
        pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!"); 
        return;    
      } 
      // The current token is kept so it can be posted again as WFGEN_CSRF_TOKEN in the redirect
      // form, which lets the next request pass the same check.
      String wfGenCsrfToken = pageController.GetDalviVioCsrfToken(); 

      // get http parameters
      int idFolder					              = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
      int idProcess					              = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
      // VERSION, ABSOLUTE_PAGE, SORTBY, ORDER and VIEW are not used for saving. They are only
      // passed on through the redirect form.
      int version					                = pageController.GetInt32HttpParameter("VERSION", 1);
      int idParticipant				            = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
      String name					                = pageController.GetHttpParameter("NAME", String.Empty);
      // adding a support for the ParticipantName
      String processParticipantName               = pageController.GetHttpParameter("PARTICIPANT_NAME", String.Empty);
      String view					                = pageController.GetHttpParameter("VIEW", String.Empty);
      String description				            = pageController.GetHttpParameter("DESCRIPTION", String.Empty);
      String idParticipantType		          = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty);
      String idParticipantRole		          = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", String.Empty); 
      // Each of these flags is true only for the exact value "Y". Any other value, including a
      // lower-case "y", counts as "N".
      bool viewGraphics                       = (pageController.GetHttpParameter("VIEW_GRAPHICS", "N") == "Y");
      bool accessAllRequests                  = (pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", "N") == "Y");
      bool globalScope                        = (pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y");
      // Reassign, cancel and statistics rights are forced to false unless the posted role is
      // exactly "SUPERVISOR", whatever the request sent for them.
      bool reassignAction                     = ((pageController.GetHttpParameter("REASSIGN_ACTION") == "Y") && (idParticipantRole == "SUPERVISOR"));
      bool cancelRequest                      = ((pageController.GetHttpParameter("CANCEL_REQUEST") == "Y") && (idParticipantRole == "SUPERVISOR"));
      bool viewStatistics                     = ((pageController.GetHttpParameter("VIEW_STATISTICS") == "Y") && (idParticipantRole == "SUPERVISOR"));
      // The default applies only when COMMENTS_PERMISSIONS is absent: "RW" for supervisors and
      // empty for every other role.
      string commentsPermissions              = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", idParticipantRole == "SUPERVISOR" ? "RW" : string.Empty); 
      String supervisorScopeDataSourceQuery   = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true); 
      String multiDeletion			            = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N"); 
      String deletion				              = pageController.GetHttpParameter("DEL_REQUEST", string.Empty); 
      int absolutePage                        = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1); 
      String sortby                           = pageController.GetHttpParameter("SORTBY", "NAME"); 
      String order                            = pageController.GetHttpParameter("ORDER", "ASC"); 
      // CLOSE "Y" makes the page close the participant dialog and refresh the list, instead of
      // resubmitting the redirect form.
      bool mustCloseCurrentParticipantWindow  = (pageController.GetHttpParameter("CLOSE", "N") == "Y");
      // A classic canvas caller changes three things: how the participant id is resolved, whether
      // the XPDL is refreshed, and which canvas script is written.
      bool fromCanvasClassic                  = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH"); 
      //control of incoming administrative parameters
      if ( !pageController.CurrentUserIdentity.IsAdministrator )
      {
        // Same folder-manager rule as in SaveInlineDescription.
        if ( !pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(idProcess)))
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
          return;
        }
      }
      // accessing required business components 
      ProcessParticipantsManager processParticipantsManager    = new ProcessParticipantsManager (pageController.DatabaseProviderName, pageController.DatabaseConnectionString); 
      ProcessWorkflowsManager processWorkflowsManager          = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      processParticipantsManager.IsProcessReadOnly(idProcess); 		
      // if the windows was the classic fromCanvas 
      if (fromCanvasClassic && !String.IsNullOrEmpty(processParticipantName))
      {
        // For classic canvas callers the participant is found by name within the process, and that
        // result replaces the posted ID_PARTICIPANT.
        idParticipant = processParticipantsManager.GetProcessParticipantIdentifier(idProcess, processParticipantName);
      }
      // defining final booleans 
      bool isDeletionMulti	= multiDeletion == "Y"; 
      // isDeletionMulti is tested first in the branch chain below. A request with
      // MULTI_DEL_REQUEST "Y" therefore takes the multi-deletion path even when isUpdate is also
      // true.
      bool isDeletion		    = deletion	== "Y"; 
      bool isUpdate			    =	(idParticipant	!= -1) && (!isDeletion); 
      // True only when three things hold: the app setting is exactly "Y", the participant is
      // global (by the posted scope or by a database lookup), and the user is not an
      // administrator. In that case name, description and type are left as stored, but role and
      // permissions are still updated.
      bool restrictManagerToModifyGlobalPart	= ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y" && (globalScope || (idParticipant != -1 && processParticipantsManager.IsGlobalParticipant(idParticipant))) &&
                                              !pageController.CurrentUserIdentity.IsAdministrator;
      // -- H T M L -- 
      // header 
      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessParticipantPageTitle"), false, false, true, "HTML 5", false, true, true, "");
      // The header and the dialog stylesheet are written before any branch runs. Later error
      // messages and the redirect body follow them in the same response.
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");	      

      // if we have to delete elements 
      if (isDeletionMulti) 
      { 
        // SELECTION is a comma-separated id list, and entries that are not integers are skipped.
        // For example, "12,abc,15" processes 12 and then 15. The first failed check writes an
        // error and returns. Ids already deleted stay deleted, and the reorder and XPDL refresh
        // steps do not run.
        try
        {
          // insert all the identifier inside a string table 
          foreach (object strId in pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(","))) 
            if (ConvertHelper.IsInt32(strId)) 
            {
              // For a global participant, existence is checked against this process using both id
              // and process. For any other participant it is checked by id alone.
              int id = Convert.ToInt32(strId);
              // is participant a global participant
              if (processParticipantsManager.IsGlobalParticipant(id))
              {
                // if the participant does not exist anymore, then generate an error message
                if (!processParticipantsManager.ProcessParticipantExists(id, idProcess))
                {
                  pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                  return;
                }
                // ... and if it is not read only
                if (!processParticipantsManager.IsProcessParticipantDeletionAllowed(id, idProcess))
                { 
                  pageController.WriteErrorMessage( pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                  return;
                }
                // Global participants go through DeleteParticipantFromProcess and all others
                // through DeleteParticipant. The single-deletion branch uses the same split.
                processParticipantsManager.DeleteParticipantFromProcess (id, idProcess, pageController.CurrentUserIdentity); 
              } 
              else
              {
                // if the participant does not still exist 
                if (!processParticipantsManager.ProcessParticipantExists(id))  
                {
                  // Stops the whole batch at the first participant that no longer exists.
                  pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                  return;
                }
                if (!processParticipantsManager.IsProcessParticipantDeletionAllowed(id, idProcess))
                { 
                  pageController.WriteErrorMessage( pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                  return;
                }
                processParticipantsManager.DeleteParticipant (id, idProcess, pageController.CurrentUserIdentity); 
              }
            }
          // now reorder the participants
          processParticipantsManager.ReOrderProcessParticipants(idProcess);
          // and finally refresh the xpdl version
          processWorkflowsManager.RefreshXpdlParticipants(idProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings); 
        }
        // general exception handling 
        catch (System.Exception ex)
        {
          // Any exception in the loop, the reorder or the XPDL refresh ends the page with the
          // deletion error. Deletions done before the exception are not undone here.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), ex);
          return;
        }
      }
      else if (isDeletion)
      {
        // This permission check runs outside the try block, so an exception it throws is not
        // caught by the handler below.
        if (! processParticipantsManager.IsProcessParticipantDeletionAllowed(idParticipant, idProcess))
        { 
          pageController.WriteErrorMessage( pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
          return;
        }
        try
        {
          // if it is a global participant
          if (processParticipantsManager.IsGlobalParticipant(idParticipant))
          {
            // if it is a standard deletion, then only detach participants
            processParticipantsManager.DeleteParticipantFromProcess(idParticipant, idProcess, pageController.CurrentUserIdentity);
          }
          else	// if not, we have to delete all participant
            processParticipantsManager.DeleteParticipant (idParticipant, idProcess, pageController.CurrentUserIdentity); 
          // The reorder runs for every caller. Only the XPDL refresh depends on where the request
          // came from.
          processParticipantsManager.ReOrderProcessParticipants(idProcess);
          // if it is a classic window closure
          if (!fromCanvasClassic)
          {
            // refresh xpdl 
            processWorkflowsManager.RefreshXpdlParticipants(idProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings); 
          }
          else
          {
            // A classic canvas caller that sent a participant name gets no redirect body or script
            // at all. Without a name, it falls through to the redirect page.
            if (!String.IsNullOrEmpty(processParticipantName))
              return;
          }
        }
        // general error handling 
        catch (System.Exception ex) 
        { 
          // After an error the redirect page is not written, but changes made before the exception
          // are kept.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex); 
          return; 
        } 
      }
      else if (isUpdate)
      {
        // format name 
        name = string.IsNullOrEmpty(name) ? string.Empty : Helper.EncodeName(name, true, null, pageController.AdministrationRestrictNamesToAnsi); 
        // test if it is still unique in the given process or not 
        try 
        { 
          // Inside this branch isUpdate already holds, so this check always runs. Global scope
          // checks by both name and id; otherwise the check is by id alone.
          if (isUpdate)
          {
            // if update check if the row exists
            if (( globalScope && !processParticipantsManager.ProcessParticipantExists(name, idParticipant)) ||
                (!globalScope && !processParticipantsManager.ProcessParticipantExists(idParticipant)))
            {
              // The extra arguments make the error close the participant dialog through
              // closeParticipantDialog().
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), 
                pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorParticipantValueStillUsed")), true, "closeParticipantDialog()");
              return;
            }
          }
          // Uniqueness of the encoded name within the process is enforced only when the
          // participant is not global.
          if (!processParticipantsManager.IsProcessParticipantUnique(idParticipant, name, idProcess) && (! globalScope))
          { 
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), 
              pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), true, "closeParticipantDialog()");
            return; 
          }
          // validate the supervisor scope dat source query
          // creating an instance of the participants business compoenent
          var participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
          // validating the datasource query 
          if ( (!String.IsNullOrEmpty(supervisorScopeDataSourceQuery)) && 
               (!participantsManager.IsProcessSupervisorScopeQueryValid(supervisorScopeDataSourceQuery)))
          {
            // The supervisor scope query is validated only when one was posted. An empty query is
            // saved as empty without a check.
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"), true, "closeParticipantDialog()");
            return;
          }			
          // updating the participant itsefl if the process is not read only 
          if (!processParticipantsManager.IsProcessReadOnly(idProcess)) 
          { 
            // different get participant call if it is a role type 
            if (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "ROLE")
              dsParticipant = processParticipantsManager.GetParticipant(idParticipant, idProcess, null, new string[] {"WFPROCESS_PARTICIPANT", "WFPARTICIPANT_MAPTO", "WFPROCESS", "WFACTIVITY", "WFPROCESS_RELDATA_RESTRICT"}, "COORDINATORS");
            else if (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "HUMAN")
              dsParticipant = processParticipantsManager.GetParticipant(idParticipant, idProcess,    null, new string[] {"WFPROCESS_PARTICIPANT", "WFPARTICIPANT_MAPTO", "WFPROCESS", "WFACTIVITY", "WFPROCESS_RELDATA_RESTRICT"}, "GROUP_DIR");
            else
              dsParticipant = processParticipantsManager.GetParticipant(idParticipant, idProcess,    null, new string[] {"WFPROCESS_PARTICIPANT", "WFPROCESS", "WFACTIVITY", "WFPROCESS_RELDATA_RESTRICT"}, null); 
            // updating the different loaded tables 
            DataRow processParticipantRow               =	dsParticipant.Tables["WFPARTICIPANT"].Rows[0]; 
            // The posted type decides which related data is loaded. ROLE loads the mapping rows
            // with "COORDINATORS", HUMAN loads them with "GROUP_DIR", and any other type does not
            // load WFPARTICIPANT_MAPTO. Role and permissions go on this assignment row, while
            // name, description and type go on the WFPARTICIPANT row.
            DataRow processParticipantAssignementRow		= dsParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
            // update prohibited for the manager role if global participant or administrator
            if (!restrictManagerToModifyGlobalPart)
            {
              // updating the name 
              processParticipantRow["NAME"]               = name;
              // updating the description 
              processParticipantRow["DESCRIPTION"]        = description; 
              // updating the participant type 
              processParticipantRow["ID_PARTICIPANT_TYPE"]= idParticipantType; 
            }
            // updating the participant role 
            processParticipantAssignementRow["ID_PARTICIPANT_ROLE"] = idParticipantRole; 
            // update the permissions
            processParticipantAssignementRow["VIEW_GRAPHICS"]       = viewGraphics ? "Y" : "N"; 
            processParticipantAssignementRow["ACCESS_ALL_REQUESTS"] = accessAllRequests ? "Y" : "N";
            processParticipantAssignementRow["REASSIGN_ACTION"]     = reassignAction ? "Y" : "N";
            processParticipantAssignementRow["CANCEL_REQUEST"]      = cancelRequest ? "Y" : "N";
            processParticipantAssignementRow["VIEW_STATISTICS"]     = viewStatistics ? "Y" : "N";
            // The value is the sum of the SupervisorRights values for the rights that are set. For
            // example, reassign plus statistics gives ReassignAction + ViewStatistic. Because
            // those flags are false for non-supervisors, non-supervisors always get 0.
            processParticipantAssignementRow["SUPERVISOR_ACCESSRIGHTS"] = (reassignAction ? (int)SupervisorRights.ReassignAction : 0) + (cancelRequest ? (int)SupervisorRights.CancelRequest : 0) + (viewStatistics ? (int)SupervisorRights.ViewStatistic : 0);
            // updating the supervisor scope datasource query
            processParticipantAssignementRow["DATASOURCE_QUERY"]    = supervisorScopeDataSourceQuery; 
            // updating comments permissions 
            processParticipantAssignementRow["COMMENTS_PERMISSIONS"] = commentsPermissions;
            // if different from the orignal type 
            if (((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "ROLE") && (processParticipantsManager.CountCoordinatorsFromParticipant(idParticipant) > 0)) || 
              ((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "HUMAN") && (processParticipantsManager.CountGroupsFromParticipant(idParticipant)       > 0  || 
              processParticipantsManager.CountDirectoriesFromParticipant(idParticipant) > 0)))
            { 
              // Only ROLE and HUMAN load WFPARTICIPANT_MAPTO, and only those types can reach this
              // loop. Delete marks each row as Deleted in the DataSet, so the removal is applied
              // through UpdateParticipant.
              foreach (DataRow r in dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows) 
                r.Delete(); 
            } 
            // update the ASSIGN TYPE for the activities if the role participant is the only one assigned to an activity, otherwise this has not sen sens
            if (processParticipantsManager.IsUpdateAssignTypeAllowed(idParticipant, idProcess, idParticipantType) && (dsParticipant.Tables["WFACTIVITY"].Rows.Count > 0))
              foreach (DataRow activityRow in dsParticipant.Tables["WFACTIVITY"].Rows)
              {
                // When IsUpdateAssignTypeAllowed agrees, every loaded activity is switched to
                // PUSH_AUTO_HUMAN, and its process and relevant-data assignments are cleared.
                activityRow["ID_ASSIGN_TYPE"]     = "PUSH_AUTO_HUMAN";
                activityRow["ID_PROCESS_ASSIGN"]  = null;
                activityRow["ID_RELDATA_ASSIGN"]  = null;
              }
            // if it is a supervisor we do not want to have any restriction in the 
            if ((idParticipantRole == "SUPERVISOR") && (dsParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0))
            {
              // Supervisors keep no relevant-data restrictions. Every loaded restriction row is
              // marked Deleted before the save.
              foreach (DataRow r in dsParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
                r.Delete();	
            }     
            // saving the participant 
            processParticipantsManager.UpdateParticipant(idParticipant, dsParticipant, pageController.CurrentUserIdentity, false); 
            // Classic canvas callers skip the XPDL refresh. The canvas is updated through the
            // script written further down.
            if (!fromCanvasClassic)
            {
              // refresh xpdl 
              processWorkflowsManager.RefreshXpdlParticipants(idProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings); 
            }
            // On this success path the DataSet is disposed here. The catch block disposes it when
            // an exception occurs.
            dsParticipant.Dispose();
          } 
          // the process is read only 
          else
          { 
            // only allow to update permission for read only processes 
            dsParticipant = processParticipantsManager.GetParticipant(idParticipant, idProcess, null, new string[] {"WFPROCESS_PARTICIPANT", "WFPROCESS"}, null); 
            // updating the participant 
            DataRow processParticipantAssignementRow		= dsParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
            // update the permissions
            processParticipantAssignementRow["VIEW_GRAPHICS"]       = viewGraphics ? "Y" : "N"; 
            // For a read-only process only permissions, the scope query and comment permissions
            // are written. Name, description, type, role, mappings and activities are left
            // unchanged.
            processParticipantAssignementRow["ACCESS_ALL_REQUESTS"] = accessAllRequests ? "Y" : "N"; 
            processParticipantAssignementRow["REASSIGN_ACTION"]     = reassignAction ? "Y" : "N";
            processParticipantAssignementRow["CANCEL_REQUEST"]      = cancelRequest ? "Y" : "N";
            processParticipantAssignementRow["VIEW_STATISTICS"]     = viewStatistics ? "Y" : "N";
            // Same sum as in the editable branch, so the two branches store the same rights value
            // for the same input.
            processParticipantAssignementRow["SUPERVISOR_ACCESSRIGHTS"] = (reassignAction ? (int)SupervisorRights.ReassignAction : 0) + (cancelRequest ? (int)SupervisorRights.CancelRequest : 0) + (viewStatistics ? (int)SupervisorRights.ViewStatistic : 0);
            // updating the supervisor scope datasource query 
            processParticipantAssignementRow["DATASOURCE_QUERY"] = supervisorScopeDataSourceQuery; 
            // updating the comments permissions 
            processParticipantAssignementRow["COMMENTS_PERMISSIONS"] = commentsPermissions;
            // saving the modifications 
            processParticipantsManager.UpdateParticipant(idParticipant, dsParticipant, pageController.CurrentUserIdentity, false); 
            // The XPDL is refreshed under the same rule as in the editable branch.
            if (!fromCanvasClassic)
            {
              // refresh xpdl 
              processWorkflowsManager.RefreshXpdlParticipants(idProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings); 
            }
            // Disposed on success. The catch block handles the failure case.
            dsParticipant.Dispose();
          } 

        } 
        // general exception handling 
        catch (System.Exception ex) 
        { 
          // dsParticipant is still null if the error came before any GetParticipant call, so
          // disposal is guarded.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex); 
          if (dsParticipant != null)
            dsParticipant.Dispose();
          return; 
        } 
      } 
      // redirection 
      pageController.Write("<body>"); 
      // The form posts back to the same script, so submitting it reloads the participant pages
      // with the values carried below.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false); 
      // After a multi-deletion the page goes to the participant list; every other path goes back
      // to the participant form.
      pageController.RegisterHiddenField("QUERY",						          (isDeletionMulti ? "PROCESS_PARTICIPANT_LIST" : "PROCESS_PARTICIPANT_FORM")); 
      // This is the resolved id, which may have come from the name lookup. After a single deletion
      // it still holds the deleted id.
      pageController.RegisterHiddenField("ID_PARTICIPANT",		          idParticipant); 
      pageController.RegisterHiddenField("ID_FOLDER",				            idFolder); 
      pageController.RegisterHiddenField("ID_PROCESS",			            idProcess); 
      pageController.RegisterHiddenField("VERSION",				            version); 
      pageController.RegisterHiddenField("SORTBY",				            sortby); 
      pageController.RegisterHiddenField("ORDER",					            order); 
      pageController.RegisterHiddenField("ABSOLUTE_PAGE",			        absolutePage); 
      pageController.RegisterHiddenField("VIEW",					            view); 
      // The canvas marker is passed on only for classic canvas callers, so the next request keeps
      // the same canvas behaviour.
      pageController.RegisterHiddenField("WINDOW_OPENER",                   (fromCanvasClassic ? "CANVAS_FLASH" : String.Empty));
      // Filter and full-screen values are copied from the request unchanged, so the list keeps its
      // filtering.
      pageController.RegisterHiddenField("FILTER_STATUS",			          pageController.GetHttpParameter("FILTER_STATUS")); 
      pageController.RegisterHiddenField("FILTER_FIELD",			          pageController.GetHttpParameter("FILTER_FIELD")); 
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD",			  pageController.GetHttpParameter("PROCESS_FILTER_FIELD")); 
      pageController.RegisterHiddenField("FILTER_VALUE",			          pageController.GetHttpParameter("FILTER_VALUE")); 
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE",			  pageController.GetHttpParameter("PROCESS_FILTER_VALUE")); 
      pageController.RegisterHiddenField("FULL_SCREEN",					        pageController.GetHttpParameter("FULL_SCREEN")); 
      // The token kept at the start lets the resubmitted form pass the CSRF check again.
      pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN",                wfGenCsrfToken);

      pageController.Write("</form>"); 
      pageController.Write("<script type=\"text/javascript\">"); 
      // in both cases we have to refresh the current canvas if it is opened
      pageController.Write("  var win_wfd = null;"); 
      // win_wfd is the parent's $WFD object. The script checks its type before any canvas call.
      pageController.Write("  if(window.parent != undefined) { win_wfd = window.parent.$WFD; }"); 
      // first of all if destination window is the classic canvas
      if (fromCanvasClassic)
      {
        // if update refresh the row column treeView
        if (isUpdate)
        {
          // Only reached for classic canvas updates. Name, description, role and type are sent
          // hex-encoded by FormatUnicodeStringToHexa.
          pageController.Write("if(typeof(win_wfd)!='undefined'){"); 
          pageController.Write("  if(typeof(win_wfd.updateParticipant)!='undefined'){"); 
          // The name here is the encoded form produced by Helper.EncodeName. The last argument is
          // the string 'true' or 'false', depending on CLOSE.
          pageController.Write("    win_wfd.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(name) + "', '" + StringsHelper.FormatUnicodeStringToHexa(description) + "', '" + StringsHelper.FormatUnicodeStringToHexa(idParticipantRole) + "', '" + StringsHelper.FormatUnicodeStringToHexa(idParticipantType) + "', " + (mustCloseCurrentParticipantWindow ? "'true'" : "'false'") + ");");  
          pageController.Write("  }");    
          pageController.Write("}");    
        }
        // if delete 
        else if (isDeletion)
        {
          pageController.Write("if(typeof(win_wfd)!='undefined'){"); 
          pageController.Write("  if(typeof(win_wfd.removeParticipantFromDalviVio)!='undefined'){"); 
          // On deletion the name is the posted NAME parameter. The update branch did not run, so
          // it has not been encoded.
          pageController.Write("    win_wfd.removeParticipantFromDalviVio('" + StringsHelper.FormatUnicodeStringToHexa(name) + "', 'true');");
          pageController.Write("  }");    
          pageController.Write("}");    
        }
      }
      else
      {
      }
      // Every path that reaches this point sets the parent's changed-participants flag, including
      // the path where nothing was saved.
      pageController.Write("window.parent.$WFD_DATA_CHANGED_PART = true; "); 
      if (isDeletion || mustCloseCurrentParticipantWindow)
      {
        // The dialog's close handler is replaced with an empty function before the dialog is
        // closed. After that, the list document's FORM_REFRESH form is submitted if that document
        // is present.
        pageController.Write("if(window.parent.$WFD_PARTICIPANT != null) {  window.parent.$WFD_PARTICIPANT.dialog({ close : function(){ }}); window.parent.$WFD_PARTICIPANT.dialog('close'); }");
        pageController.Write("if(window.parent.$WFD_SHOW_LIST_PART_DOC != null) { window.parent.$WFD_SHOW_LIST_PART_DOC.getElementById('FORM_REFRESH').submit(); }");
      }
      else
      {
        // Otherwise the hidden redirect form is submitted, which reloads the list or the form as
        // chosen above.
        pageController.Write("document.getElementById('FORM_REDIR').submit();"); 
      }
      pageController.Write("</script>"); 
      pageController.Write("</body>");
      pageController.Write("</html>"); 
    } 
  } 
} 
