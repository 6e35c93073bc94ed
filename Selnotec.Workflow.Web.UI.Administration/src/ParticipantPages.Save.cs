/*
 * Saves participant changes from the administration pages and then sends the browser back to the
 * participant screens. Only administrators may proceed. A multi-delete request removes each
 * numeric id in a comma-separated selection. Any other request creates, updates or deletes one
 * participant through ParticipantsManager. Each error path writes a message and returns, so the
 * auto-submitting redirect form at the end is written only when no error occurred. ShowHeader
 * writes the body tag, a header table titled by page mode, and a filter form that posts back to
 * the participant list.
 */
using System;
using Selnotec.My.Collections;
using Selnotec.Workflow.Processes.Design;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using System.Data;
namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ParticipantPages
	{
		/// <summary>
		/// Reads all request values up front, validates the request against the current database
		/// state, applies the change, and ends by writing a hidden form. That form keeps the
		/// filter, sort and page values so the list or form view reopens as it was.
		/// </summary>
		public static void Save(Selnotec.Workflow.Web.UI.Administration.PageController pageController)
		{
			DataSet participantDataset=null;
			// The sign of the id picks the action: a negative id (the default -1) means creation,
			// and a positive id means update or deletion. An id of 0 counts as neither new nor
			// update.
			int idParticipant=pageController.GetInt32HttpParameter("ID_PARTICIPANT",-1);
			string filterField=pageController.GetHttpParameter("FILTER_FIELD","NAME");
			string filterValue=pageController.GetHttpParameter("FILTER_VALUE",String.Empty,true);
			int absolutePage=pageController.GetInt32HttpParameter("ABSOLUTE_PAGE",1);
			string orderBy=pageController.GetHttpParameter("SORTBY","NAME");
			string order=pageController.GetHttpParameter("ORDER","ASC");
			string name=pageController.GetHttpParameter("NAME",String.Empty);
			string description=pageController.GetHttpParameter("DESCRIPTION",String.Empty);
			string participantType=pageController.GetHttpParameter("ID_PARTICIPANT_TYPE",String.Empty);
			string deleteRequest=pageController.GetHttpParameter("DEL_REQUEST","N");
			string multiDeleteRequest=pageController.GetHttpParameter("MULTI_DEL_REQUEST","N");
			// The access check runs before the HTML header is built, so the error message is the
			// only output.
			if(!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"),pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			ParticipantsManager participantsManager=new ParticipantsManager(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);
			bool multipleDeletion=multiDeleteRequest=="Y";
			// Example: ID_PARTICIPANT=12 with DEL_REQUEST=Y gives deletion=true and update=false.
			// ID_PARTICIPANT=-1 gives newParticipant=true.
			bool newParticipant=idParticipant<0;	
			bool deletion=deleteRequest=="Y";
			bool update=idParticipant>0 && !deletion;
			// The header and dialog script are written before processing, so later error messages
			// appear inside this document.
			pageController.BuildHtmlHeader(pageController.GetLabel("ParticipantPageTitle"),true,false,false,"HTML 5",true,true,true);
			pageController.Write("<script src=\""+pageController.JsCommonFolderPath+"dialog.js?v="+ pageController.Version + "\" type=\"text/javascript\"></script>");
			if(multipleDeletion)
			{
				// Example: SELECTION "3,7,x" deletes 3 and 7, and "x" is skipped by the IsInt32
				// test. An empty SELECTION yields one empty entry, so nothing is deleted and the
				// browser returns to the list.
				string[] idsForDeletion=pageController.GetHttpParameter("SELECTION",string.Empty).Split(Convert.ToChar(","));
				foreach(string id in idsForDeletion)
				{
					if(ConvertHelper.IsInt32(id))
					{
						int idToDelete=Convert.ToInt32(id);
						try
						{
							// Each id is checked for existence and then for permission. The first
							// failure stops the loop, and deletions already made stay done.
							if(participantsManager.ParticipantExists(idToDelete))
							{
								if(participantsManager.IsParticipantDeletionAllowed(idToDelete))
								{
									participantsManager.DeleteParticipant(idToDelete);
								}
								else
								{
									pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"),pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
									return;
								}
							}
							else
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"),pageController.GetLabel("ErrorDescriptionDeleted"));
								return;
							}
						}
						catch(Exception ex)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"),pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"),ex);
							return;
						}
					}
				}
			}
			else
			{
				// The name is encoded before the uniqueness lookup, so the lookup compares the
				// same form that is later stored in NAME.
				name=String.IsNullOrEmpty(name) ? string.Empty : Helper.EncodeName(name,true,null,pageController.AdministrationRestrictNamesToAnsi);

				bool participantExists;
				try
				{
					participantExists=participantsManager.ParticipantExists(name);
				}
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
					return;
				}
				// Creating a participant whose encoded name already exists is refused.
				if(newParticipant && participantExists)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"),pageController.GetLabel("ErrorDescriptionNotUniqueRecord",new object[]{pageController.GetLabel("ErrorTitleNotUniqueParticipantName")}));
					return;
				}
				// A deletion must pass the permission check for the id. It must also pass the
				// existence check, which is based on the posted name and not the id.
				if(deletion && !participantsManager.IsParticipantDeletionAllowed(idParticipant))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"),pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
					return;
				}
				if(deletion && !participantExists)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"),pageController.GetLabel("ErrorDescriptionDeleted"));
					return;
				}
				if(update)
				{
					try
					{
						// When this name-and-id check returns false, the update is rejected with
						// the not-unique-name message.
						if(!participantsManager.ParticipantExists(name,idParticipant))
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"),pageController.GetLabel("ErrorDescriptionNotUniqueRecord",new object[]{pageController.GetLabel("ErrorTitleNotUniqueParticipantName")}));
							return;
						}
					}
					catch(Exception ex)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
						return;
					}
				}
				if(deletion)
				{
					try
					{
						participantsManager.DeleteParticipant(idParticipant);
					}
					catch(Exception ex)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
						return;
					}
				}
				else
				{
					try
					{
						DataRow participantRow;
						if(newParticipant)
						{
							// For creation, the row comes from an empty dataset's NewRow. It is
							// attached to the table only at the end, after its fields are filled.
							participantDataset=participantsManager.GetEmptyParticipant(true);
							participantRow=participantDataset.Tables["WFPARTICIPANT"].NewRow();
						}
						else
						{
							// The posted participant type decides which related data is loaded
							// with the participant. ROLE requests "COORDINATORS", HUMAN requests
							// "GROUP_DIR", and other types request none.
							if(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE",String.Empty)=="ROLE")
							{
								participantDataset=participantsManager.GetParticipant(idParticipant,new string[] {"*"},true,"COORDINATORS");
							}
							else if(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE",String.Empty)=="HUMAN")
							{
								participantDataset=participantsManager.GetParticipant(idParticipant,new string[] {"*"},true,"GROUP_DIR");
							}
							else
							{
								participantDataset=participantsManager.GetParticipant(idParticipant,new string[] {"*"},true,null);
							}
							// Rows[0] expects GetParticipant to return the participant's row.
							participantRow=participantDataset.Tables["WFPARTICIPANT"].Rows[0];
						}
						if(newParticipant)
						{
							// Only new rows get an identifier from the manager. Existing rows keep
							// their loaded ID_PARTICIPANT.
							participantRow["ID_PARTICIPANT"]=participantsManager.GetNewParticipantIdentifier();
						}
						participantRow["NAME"]=name;
						participantRow["DESCRIPTION"]=description;
						// GLOBAL_SCOPE is set to "Y" on every save, for new and existing
						// participants alike.
						participantRow["GLOBAL_SCOPE"]="Y";
						participantRow["ID_PARTICIPANT_TYPE"]=participantType;
						
						// When a ROLE still has coordinators, or a HUMAN still has groups or
						// directories, every WFPARTICIPANT_MAPTO row in the dataset is marked
						// deleted. UpdateParticipant then receives those deletions together with
						// the participant row.
						if(((participantType=="ROLE" && participantsManager.CountCoordinatorsFromParticipant(idParticipant)>0) || (participantType=="HUMAN" && (participantsManager.CountGroupsFromParticipant(idParticipant)>0 || participantsManager.CountDirectoriesFromParticipant(idParticipant)>0))))
						{
							foreach(DataRow dr in participantDataset.Tables["WFPARTICIPANT_MAPTO"].Rows)
							{
								dr.Delete();
							}
						}
						
						// The new row is added only now, so it enters the table with all fields
						// already set.
						if(newParticipant)
						{
							participantDataset.Tables["WFPARTICIPANT"].Rows.Add(participantRow);
						}
						// The id is re-read from the row so the redirect form carries a new
						// participant's generated identifier.
						idParticipant=participantRow.GetInt32FieldValue("ID_PARTICIPANT",-1);
						participantsManager.UpdateParticipant(participantDataset);
					}
					catch(Exception ex)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
						// On failure the dataset may still be null if loading itself threw, hence
						// the check before Dispose.
						if(participantDataset!=null)
						{
							participantDataset.Dispose();
						}
						return;
					}
					participantDataset.Dispose();
				}
			}
			pageController.Write("<body>");
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\""+pageController.ScriptPath+"\">",false);
			// After any deletion the browser goes back to the participant list. After a save it
			// returns to the form for the saved id.
			pageController.RegisterHiddenField("QUERY",(deletion || multipleDeletion)?"PARTICIPANT_LIST":"PARTICIPANT_FORM");
			pageController.RegisterHiddenField("FILTER_FIELD",filterField);
			pageController.RegisterHiddenField("FILTER_VALUE",filterValue);
			// The id is cleared after deletion so the list does not try to show a removed
			// participant.
			pageController.RegisterHiddenField("ID_PARTICIPANT",(deletion || multipleDeletion)?string.Empty:idParticipant.ToString());
			pageController.RegisterHiddenField("SORTBY",orderBy);
			pageController.RegisterHiddenField("ORDER",order);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE",absolutePage);
			pageController.Write("</form>");
			pageController.Write("<script>");
			// The script submits FORM_REDIR immediately, turning this response into a POST
			// redirect back to the administration script.
			pageController.Write("document.getElementById('FORM_REDIR').submit();");
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Opens the body and writes the header table and filter table, but does not close the
		/// body. The calling page must write the rest. pageMode is "LIST", "EDIT" or "NEW", and any
		/// other value leaves the title empty.
		/// </summary>
		private static void ShowHeader(Selnotec.Workflow.Web.UI.Administration.PageController pageController,string pageMode,bool showFilterFields)
		{
			string headerTitle=null;
			KeyedList fildIds;
			string idParticipantName=null;
			string filterValue=pageController.GetHttpParameter("FILTER_VALUE",String.Empty,true);
			string filterField=pageController.GetHttpParameter("FILTER_FIELD",String.Empty,true);
			string orderBy=pageController.GetHttpParameter("SORTBY","NAME");
			string order=pageController.GetHttpParameter("ORDER","ASC");
			int absolutePage=pageController.GetInt32HttpParameter("ABSOLUTE_PAGE",1);
			int idParticipant=pageController.GetInt32HttpParameter("ID_PARTICIPANT",-1);

			ParticipantsManager participantsManager=new ParticipantsManager(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);

			// List queries get an extra body id. The onload action depends on the mode: LIST
			// refreshes FORM_SELECTION, and other modes focus the NAME field of FORM_SAVE.
			if(pageController.Request["QUERY"]=="PARTICIPANT_LIST")
			{
				pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\""+(pageMode=="LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"")+">");
			}
			else
			{
				pageController.Write("<body class=\"AdminPage\""+(pageMode=="LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"")+">");
			}
			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
			// The participant name is loaded only when an id was posted. A load failure is
			// rethrown wrapped in a labelled exception rather than written as a page error.
			if(idParticipant!=-1)
			{
				DataSet HumanParticipantDataset;
				try
				{
					HumanParticipantDataset=participantsManager.GetParticipant(idParticipant,new string[] {"NAME"},true,null);
				}
				catch(Exception ex)
				{
					throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"),ex);
				}
				// Only the NAME column was requested, so the first table's first row holds the
				// name used as the EDIT title.
				idParticipantName=HumanParticipantDataset.Tables[0].Rows[0].GetStringFieldValue("NAME");
				HumanParticipantDataset.Dispose();
			}
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">",false);
			pageController.RegisterHiddenField("QUERY","PARTICIPANT_LIST");
			// FORM_PROCESS sends the participant id under the ID_FOLDER key back to the list
			// query.
			pageController.RegisterHiddenField("ID_FOLDER",idParticipant);
			pageController.Write("</form>");
			// EDIT and NEW add a locator row whose link submits FORM_FILTER, which returns to the
			// participant list. FORM_FILTER is written further down, and the links depend on it.
			switch(pageMode)
			{
				case "LIST":
					headerTitle=pageController.GetLabel("ParticipantHeaderTitleParticipantList");
					break;

				case "EDIT":
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"Locator\">",false);
					pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">"+pageController.GetLabel("ParticipantHeaderExtraTitle")+"</a><span class=\"Label\"></span>"+"<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\"></a>",false);
					pageController.Write("</td>");
					pageController.Write("</tr>");
					// The stored name is HTML-encoded before it is written as the title.
					headerTitle=pageController.Server.HtmlEncode(idParticipantName);
					break;

				case "NEW":
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"Locator\">",false);
					pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">"+pageController.GetLabel("ParticipantHeaderExtraTitle")+"</a>",false);
					pageController.Write("</td>");
					pageController.Write("</tr>");
					headerTitle=pageController.GetLabel("ParticipantHeaderTitleNewParticipant");
					break;
			}
			pageController.Write("<tr class=\"RowTitle\">");
			pageController.Write("<td class=\"Title\"><span class=\"Label\">"+headerTitle+"</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			// When filter fields are hidden, the table is still written with display:none so
			// FORM_FILTER exists for the locator links.
			pageController.Write("<table "+(showFilterFields ? "" : "style=\"display:none;\"")+" class=\"Filter\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">",false);
			pageController.RegisterHiddenField("QUERY","PARTICIPANT_LIST");
			pageController.RegisterHiddenField("SHOWLIST",String.Empty);
			pageController.RegisterHiddenField("SORTBY",orderBy);
			pageController.RegisterHiddenField("ORDER",order);
			// An empty ID_PARTICIPANT makes a filter submission leave the current participant
			// context.
			pageController.RegisterHiddenField("ID_PARTICIPANT",String.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE",absolutePage);

			//Filter
			pageController.Write("<tr>");
			pageController.Write("<td class=\"FormValue\" width=\"100%\">",false);
			pageController.Write("<span class=\"Label\">"+pageController.GetLabel("ParticipantFormHeaderFilterSearchOn")+"</span>",false);
			// The search field choices are NAME and DESCRIPTION. The posted filterField marks
			// which option is selected.
			fildIds=new KeyedList();
			fildIds.Add("NAME",pageController.GetLabel("ParticipantFormHeaderFilterName"));
			fildIds.Add("DESCRIPTION",pageController.GetLabel("ParticipantFormHeaderFilterDescription"));
			pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >",false);
			pageController.BuildSelectOptions(fildIds,filterField);
			pageController.Write("</select>",false);
			// The filter value is HTML-encoded so quotes or markup in it cannot break the
			// attribute.
			pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\""+pageController.Server.HtmlEncode(filterValue)+"\" />",false);
			// Only the OK button sets SHOWLIST to "Y". The locator links submit the same form with
			// SHOWLIST left empty.
			pageController.Write("<input class=\"Button\" type=\"submit\" value=\""+pageController.GetLabel("ParticipantFormHeaderFilterOkButton")+"\" onclick=\"document.getElementById('FORM_FILTER').SHOWLIST.value='Y'\" />",false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"ExtraLine\">");	
			pageController.Write("<td></td>");
			pageController.Write("</tr>");
			pageController.Write("</form>");
			pageController.Write("</table>");
		}
	}
}
