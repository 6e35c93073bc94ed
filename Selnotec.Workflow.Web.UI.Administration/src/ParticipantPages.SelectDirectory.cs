/*
 * Serves an administrator-only dialog page that edits which directories a participant maps to,
 * working in two modes chosen by the SAVE_REQUEST parameter. Without it, the page loads every
 * directory plus the currently selected ones and writes HTML with two multi-select lists, along
 * with client script that moves items between the lists and posts the form back. With SAVE_REQUEST
 * set, it checks the participant name, loads or creates the participant row, and replaces the
 * loaded mapping rows with DIRECTORY mappings built from the posted DIR_ITEM ids. It then saves
 * through ParticipantsManager, with an administrator-license check when the license sets a limit,
 * and writes script that refreshes the parent form and closes the dialog.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My;
using Selnotec.My.Convertion;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Security;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Contains methods that provide the standard pages for the participant module.
	/// </summary>
	public partial class ParticipantPages
	{
		/// <summary>
		/// Renders the HTML content for a page that enables a developer to add or remove directories to or from a user's mapTo.
		/// </summary>
		/// <param name="pageController">
		/// A <b>PageController</b> that contains information about the page for which HTML content is to be rendered.
		/// </param>
		/// <remarks>
		/// The page contains two select boxes: one containing available directories, the other containing
		/// selected directories. A user can transfer one or several directories from one list to the other
		/// using tow add/remove buttons. Changes are listed in a hidden field.
		/// <br></br><br></br><b>Note:</b> To use this method, you must include the following lines in the process form:
		/// <code>
		/// <b>&lt;@ Page Language="C#" Inherits="Selnotec.Workflow.Web.UI.Administration.PageController"  %&gt;</b><br></br>
		/// &lt;%<br></br>
		///     ParticipantPages.SelectDirectory(pageController);<br></br>
		/// %&gt;
		/// </code>
		/// </remarks>
		public static void SelectDirectory(PageController pageController)
		{
			// Becomes true only when no ID_PARTICIPANT was posted; it then chooses between adding
			// and editing a row and, on the display path, forces the coordinator prompt on the
			// Save button.
			bool isNewRecord = false;
			// -1 is the sentinel for a participant that does not exist yet.
			int idParticipant = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
			String participantType = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty);
			// Any non-empty value selects the save path; verifOpener sets it to 'Y' just before
			// submitting, while the rendered form registers it empty.
			bool doIsRecord = (pageController.GetHttpParameter("SAVE_REQUEST", String.Empty) != String.Empty);
			// Comma-separated directory ids posted back from the selected list; on the display
			// path a non-empty value takes precedence over the stored mappings.
			String selectedDir = pageController.GetHttpParameter("DIR_ITEM", String.Empty);

			// Check the Webspace authorization level for the current user
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				// Non-administrators get only an error page; nothing is read from or written to
				// the database.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			ParticipantsManager participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			if (idParticipant == -1)
			{
				// This runs on both paths, so on the display path the freshly reserved id is what
				// the stored-mapping filter and the association count look up.
				idParticipant = participantsManager.GetNewParticipantIdentifier();
				isNewRecord = true;
			}

			if (doIsRecord)
			{
				// The name goes through Helper.EncodeName only when present; an absent or empty
				// NAME becomes an empty string and still goes through the uniqueness check.
				String participantName = (String.IsNullOrEmpty(pageController.GetHttpParameter("NAME")))? String.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", String.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi);
				DataSet ds;
				DataRow dr;

				if (isNewRecord)
				{
					bool participantExists;
					try
					{
						// For a new participant, a true result means the name is already taken and
						// the save stops.
						participantExists = participantsManager.ParticipantExists(participantName);
					}
					catch (Exception ex2)
					{
						// A failure of the lookup itself is reported with the value-still-used
						// labels, not the uniqueness labels.
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), ex2);
						return;
					}
					if (participantExists)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
						return;
					}

					// The empty dataset supplies the table schemas so a new WFPARTICIPANT row can
					// be built and added below.
					ds = participantsManager.GetEmptyParticipant(true);
					dr = ds.Tables["WFPARTICIPANT"].NewRow();
				}
				else
				{
					bool participantExists;
					try
					{
						// For an existing participant the overload also receives the id; the save
						// continues only when it returns true, and false produces the
						// not-unique-name error.
						participantExists = participantsManager.ParticipantExists(participantName, idParticipant);
					}
					catch (Exception ex)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), ex);
						return;
					}
					if (!participantExists)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
						return;
					}
					// ROLE participants load their mapping table with "COORD_DIR", and every other
					// type uses "DIRECTORIES"; the WFPARTICIPANT_MAPTO rows loaded here are the
					// ones the save replaces, and Rows[0] expects the participant row to be
					// returned.
					ds = participantsManager.GetParticipant(idParticipant, new String[] { "*" }, true, ((participantType == "ROLE")? "COORD_DIR" : "DIRECTORIES"));
					dr = ds.Tables["WFPARTICIPANT"].Rows[0];
				}

				try
				{
					// Update participant
					dr["ID_PARTICIPANT"] = idParticipant;
					dr["NAME"] = participantName;
					dr["DESCRIPTION"] = pageController.GetHttpParameter("DESCRIPTION", String.Empty);
					// GLOBAL_SCOPE is always written as "Y" by this page, whatever it held before.
					dr["GLOBAL_SCOPE"] = "Y";
					dr["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty);
					if (isNewRecord)
					{
						// Only a new row must be added; an existing row is already in the table
						// and its edits are tracked in place.
						ds.Tables["WFPARTICIPANT"].Rows.Add(dr);
					}

					// Update participant Mapto
					IEnumerator enumerator = pageController.GetHttpParameter("DIR_ITEM", String.Empty).Split(System.Convert.ToChar(",")).GetEnumerator();

					// For rows loaded from the database, DataRow.Delete only marks them Deleted,
					// so the collection is not altered while it is enumerated and the saved
					// dataset carries them as deletions.
					foreach (DataRow drOldMapTo in ds.Tables["WFPARTICIPANT_MAPTO"].Rows)
					{
						 drOldMapTo.Delete();
					}
					// NUM_MAPTO starts at this number and rises by one for each accepted id; for
					// example, a start of 3 and DIR_ITEM "7,12" gives the rows (3, 7) and (4, 12).
					int num = participantsManager.GetMaptoNumber(idParticipant);

					while (enumerator.MoveNext())
					{
						if (ConvertHelper.IsInt32(enumerator.Current))
						{
							DataRow drMapTo = ds.Tables["WFPARTICIPANT_MAPTO"].NewRow();
							drMapTo["ID_PARTICIPANT"] = idParticipant;
							drMapTo["NUM_MAPTO"] = num;
							// Every row is a plain directory mapping with COORDINATOR "N",
							// whatever the participant type.
							drMapTo["MAPTO"] = "DIRECTORY";
							drMapTo["ID_DIRECTORY"] = System.Convert.ToInt32(enumerator.Current);
							drMapTo["COORDINATOR"] = "N";
							ds.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drMapTo);
							num++;
						}
					}

					// Check Webspace license administrators number
					if (pageController.LicenseProperties.NbAdministrators >= 0)
					{
						// A negative NbAdministrators skips the license check; otherwise a false
						// result from the checked update ends the request with the license error
						// and no closing script.
						if (!participantsManager.UpdateParticipantWithAdminLicenseCheck(ds, true, pageController.LicenseProperties.NbAdministrators))
						{
							pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr003"));
							return;
						}
					}
					else
					{
						participantsManager.UpdateParticipant(ds);
					}

					// close dialog box and refresh list
					pageController.BuildHtmlHeader(pageController.GetLabel("DirectorySelectPageTitle"), false);
					pageController.Write("<script>");
					pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("DirectorySelectPageTitle") + "\");");
					pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + idParticipant.ToString() + ");");
					pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
					pageController.Write("</script>");
					pageController.Write("</head>");
					pageController.Write("</body>");
					ds.Dispose();
				}
				catch (Exception ex1)
				{
					// Any exception while filling the rows or saving produces the generic error
					// page; the dataset is disposed on this path as well.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex1);
					ds.Dispose();
				}
			}
			else
			{
				// Both directory lists are sorted by DIRNAME in ascending order.
				KeyedList orderBy = new KeyedList();
				orderBy.Add("DIRNAME", "ASC");

				DataSet dsDirectoryOption;
				DataSet dsDirectorySelect;
				try
				{
					// The available list has no filter, so it holds every directory, including
					// those already selected.
					dsDirectoryOption = participantsManager.GetDirectories(new String[] { "ID_DIRECTORY", "DIRNAME" }, orderBy, null);
					FilterCriteriaCollection fltrCrit = new FilterCriteriaCollection();
					if (selectedDir != String.Empty)
					{
						// The raw comma-separated DIR_ITEM string is passed as the value of an In
						// comparison on ID_DIRECTORY.
						fltrCrit.Add(new FilterCriteria("ID_DIRECTORY", selectedDir, ComparisonOperators.In));
						dsDirectorySelect = participantsManager.GetDirectories(new String[] { "ID_DIRECTORY", "DIRNAME" }, orderBy, fltrCrit);
					}
					else
					{
						// Without a posted selection, the selected list comes from the directories
						// linked to this participant through ID_PARTICIPANT.
						fltrCrit.Add(new FilterCriteria("ID_PARTICIPANT", idParticipant, ComparisonOperators.Equals));
						dsDirectorySelect = participantsManager.GetDirectories(new String[] { "ID_DIRECTORY", "DIRNAME", "ID_PARTICIPANT" }, orderBy, fltrCrit);
					}
				}
				catch (Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}

				pageController.BuildHtmlHeader(pageController.GetLabel("DirectorySelectPageTitle"), false, false, false, "HTML 5", true, true, true, String.Empty);
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version  + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version  + "\" type=\"text/javascript\"></script>");  
				pageController.Write("<script>");
				pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("DirectorySelectPageTitle") + "\");");
				// After each move between the lists, the Save button is enabled or disabled from
				// IsRecordable.
				pageController.Write("function addParticipantItem(){");
				pageController.Write("addItemToList('LIST_ITEM', 'DIR_ITEM');");
				pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
				pageController.Write("}");
				pageController.Write("function removeParticipantItem(){");
				pageController.Write("removeItemFromList('DIR_ITEM');");
				pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
				pageController.Write("}");
            

				// ROLE and COORDINATOR participants need existing associations or at least one
				// selected item; other types always pass. For example, a ROLE with
				// NUMBER_ASSOCIATION 0 and an empty DIR_ITEM list gets a disabled Save button.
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
				pageController.Write("     return true;");
				pageController.Write("}");
            

				// Asks the parent form to validate the participant fields; on success it marks a
				// save request, selects every DIR_ITEM option so all of them are posted, and
				// submits; otherwise it only closes the dialog.
				pageController.Write("function verifOpener() {");
				pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
				pageController.Write("  {");
				pageController.Write("      document.FORM_ITEMS.SAVE_REQUEST.value='Y';");
				pageController.Write("      selectAllListItem('DIR_ITEM');");
				pageController.Write("      document.FORM_ITEMS.submit();");
				pageController.Write("  }");
				pageController.Write("  else");
				pageController.Write("  {");
				pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
				pageController.Write("  }");
				pageController.Write("}");
			  
				// Calls alert with hex-formatted message and title labels and a callback; the
				// callback submits with QUERY set to PARTICIPANT_COORDINATOR_LIST and SAVE_REQUEST
				// left empty, carrying the current selection along.
				pageController.Write("function openCoordWin(){");
				pageController.Write("  alert( ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
				pageController.Write("      function() { ");
				pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_COORDINATOR_LIST';");
				pageController.Write("          selectAllListItem('DIR_ITEM');");
				pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
				pageController.Write("      }");
				pageController.Write("  );");
				pageController.Write("}");
            

				pageController.Write("function init() {");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</head>");

				// Running IsRecordable on load sets the Save button state before the user changes
				// anything.
				pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">");

				// This form holds only the values that IsRecordable reads; nothing in the page
				// script submits it.
				pageController.Write("<form style=\"margin:0px\" id=\"FORM_VARIABLE\" name=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty));
				// The association count always uses "DIRECTORIES", even for ROLE participants,
				// whose save path loads "COORD_DIR".
				pageController.RegisterHiddenField("NUMBER_ASSOCIATION", participantsManager.CountAssociationFromParticipant(idParticipant, "DIRECTORIES"));
				pageController.Write("</form>");

				pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" name=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('DIR_ITEM');\">", false);
				pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", String.Empty));
				// Re-posts the original request value, so a new participant still posts -1 and the
				// save path reserves an id again.
				pageController.RegisterHiddenField("ID_PARTICIPANT", pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1));
				pageController.RegisterHiddenField("NAME", pageController.GetHttpParameter("NAME", String.Empty));
				pageController.RegisterHiddenField("DESCRIPTION", pageController.GetHttpParameter("DESCRIPTION", String.Empty));
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty));
				pageController.RegisterHiddenField("FILTERED", "Y");
				// Registered empty so that ordinary submits stay on the display path; only
				// verifOpener fills it.
				pageController.RegisterHiddenField("SAVE_REQUEST", String.Empty);


				pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
				pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
				pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\" >");
				pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row Title\">");
				pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">", false);
				pageController.Write("<span class=\"Label\">", false);
				pageController.Write(pageController.GetLabel("DirectorySelectMainPanelBodyFormAvailable"), false);
				pageController.Write("</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">");
				pageController.Write("<span class=\"Label\">", false);
				pageController.Write(pageController.GetLabel("DirectorySelectMainPanelBodyFormSelected"), false);
				pageController.Write("</span>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">", false);
				pageController.Write("<select class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addParticipantItem();\">", false);
				// Option values are ID_DIRECTORY and option texts are DIRNAME, the same pairing
				// used for the selected list.
				pageController.BuildSelectOptions(dsDirectoryOption.Tables["DIRECTORY"], "ID_DIRECTORY", "DIRNAME", String.Empty);
				pageController.Write("</select>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellButtonTransfer\">", false);
				pageController.Write("<div class=\"SwitchButtonsWrapperV\">", false);
				pageController.Write("<input class=\"SwitchButton\" name=\"RIGHT\" type=\"button\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\" />", false);
				pageController.Write("&nbsp;<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\" />", false);
				pageController.Write("</div>");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">", false);
				// The save path splits DIR_ITEM on commas, so the selected option values are
				// expected to arrive as one comma-separated string.
				pageController.Write("<select class=\"SelectSelected DynamicHeight\" size=\"12\" multiple=\"multiple\" name=\"DIR_ITEM\" ondblclick=\"removeParticipantItem();\">", false);
				pageController.BuildSelectOptions(dsDirectorySelect.Tables["DIRECTORY"], "ID_DIRECTORY", "DIRNAME", String.Empty);
				pageController.Write("</select>", false);

				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
				pageController.Write("</div>");
				pageController.Write("</div>");
				pageController.Write("</div>");
				pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"Cell\">", false);
				pageController.Write("<input class=\"Button\" type=\"button\" value=\""+ pageController.GetLabel("GroupSelectFooterButtonClose")  + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>");
				// A COORDINATOR participant that is new or has zero coordinators gets
				// openCoordWin; every other case, including an existing COORDINATOR with at least
				// one coordinator, gets verifOpener.
				pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonSave") + "\" onclick=\"" + ((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", String.Empty) == "COORDINATOR")? (isNewRecord || (participantsManager.CountCoordinatorsFromParticipant(idParticipant) == 0))? "openCoordWin();" : "verifOpener();" : "verifOpener();") + "\"></input>" , false);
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
