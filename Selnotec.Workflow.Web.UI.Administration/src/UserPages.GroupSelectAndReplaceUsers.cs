/*
 * Two administration page handlers that write their HTML straight through the PageController and
 * stop early after writing an error message when the caller is not an administrator. GroupSelect
 * works in two modes: on a save request it rewrites the user's USERS_GROUPS rows from the posted
 * ITEM list and closes the parent dialog, and otherwise it renders a two-list dialog where groups
 * are moved between "available" and "selected". ReplaceUsers checks that two users share a
 * directory and that no groups are returned for the filter that blocks substitution. Only then
 * does it hand the work to WorkflowDirectoryUserManager.Replace; otherwise it writes an HTML error
 * list. Both close the parent window's $WFD_USERS_LVL2 dialog on success.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using Selnotec.My.Collections;
	using Selnotec.My.Convertion;
	using Selnotec.My.Data;
	using Selnotec.Security;
	using Selnotec.Workflow.Directories;
	using Selnotec.Workflow.Engine;
	using Selnotec.Workflow.Processes.Design;
	using Selnotec.Workflow.Processes.Runtime;
	using Selnotec.Web.UI;

	/// <summary>
	/// Static management form for the groups assigned to a specified user.
	/// </summary>
	public partial class UserPages
	{

		/// <summary>
		/// Group selection for a targeted user.
		/// </summary>
		/// <param name="pageController">Context of the use of the page factory</param>
		/// <remarks>
		/// <para>this method is called when an relationship against a particular user is defined.</para>
		/// </remarks>
		public static void GroupSelect(PageController pageController)
		{
			// Check if the current user privilege
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

			DataSet groupsFound = null;
			DataSet availableGroups, 
				selectedGroups;
            // A missing or non-numeric ID_USER or ID_DIRECTORY becomes -1, which is then used as
            // an ordinary key in the lookups below.
            int idUser = pageController.GetInt32HttpParameter("ID_USER", -1);
            int idDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
			// Save mode depends only on whether SAVE_REQUEST is present, not on its value; the
			// footer Save button fills it in before the form is submitted.
			bool save = (pageController.GetHttpParameter("SAVE_REQUEST") != null);
			string item = pageController.GetHttpParameter("ITEM");
			string item_value = pageController.GetHttpParameter("FILTER_VALUE");
			
			// ITEM carries the selected group IDs joined by commas, for example "3,7,12"; an
			// absent ITEM becomes "" and splits into a single empty entry.
			IEnumerator items = pageController.GetHttpParameter("ITEM", "").Split(',').GetEnumerator();
			DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            FilterCriteriaCollection filterCrit = new FilterCriteriaCollection();
            filterCrit.Add(new FilterCriteria("ID_DIRECTORY", idDirectory, ComparisonOperators.Equalto));
            // The available list is preloaded only when the directory holds fewer groups than
            // AdministrationMaxMapToUsers. For example, with a limit of 200, a directory with 150
            // groups is preloaded, but one with 250 starts empty and relies on the search box.
            bool maxSuperior = directoryManager.CountGroups(filterCrit) < pageController.AdministrationMaxMapToUsers;
      
            if (save)
			{
				try
				{
					// Loads the user's data set, including the USERS_GROUPS table that is edited
					// in place and written back as a whole.
					availableGroups = directoryManager.GetUser(idUser, new string[] { "*" }, true);
					// Each existing assignment is marked for deletion, so the saved result is
					// exactly the posted list. Re-adding a group the user already had shows up as
					// a delete plus an insert, not as no change.
					foreach (DataRow dtRow in availableGroups.Tables["USERS_GROUPS"].Rows)
					{
						dtRow.Delete();
					}

					// Insert the new attributions
					while(items.MoveNext())
					{
						// Only entries that pass the Int32 check become rows; other fragments of
						// the comma list are skipped without any error.
						if (ConvertHelper.IsInt32(items.Current))
						{
							DataRow drNewRow = availableGroups.Tables["USERS_GROUPS"].NewRow();
							drNewRow["ID_USER"] = idUser;
							drNewRow["ID_GROUP"] = Convert.ToInt32(items.Current);
							availableGroups.Tables["USERS_GROUPS"].Rows.Add(drNewRow);
						}
					}

                    // A non-negative NbAdministrators turns on the licence-aware update, with that
                    // number passed as the limit. When it returns false, only the licence error
                    // page is written and the dialog stays open. A negative value goes through the
                    // plain UpdateUser.
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (!directoryManager.UpdateUserWithAdminLicenseCheck(availableGroups, true, pageController.LicenseProperties.NbAdministrators))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr005"));
                            return;
                        }
                    }
                    else
                    {
                        directoryManager.UpdateUser(availableGroups);
                    }

                    // On success a minimal page is emitted whose only job is to close the parent
                    // dialog.
                    pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false, false, false, "HTML 5", true);
                    pageController.Write("<script>");
                    pageController.Write("window.parent.$WFD_USERS_LVL2.dialog('close')");
					pageController.Write("</script>");
					pageController.Write("</head>");
					pageController.Write("</body>");
					availableGroups.Dispose();
					return;
				}
				catch
				{
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
				}
			}

			try
			{
				// Loaded again outside save mode to confirm that the user exists before the dialog
				// is built.
				availableGroups = directoryManager.GetUser(idUser, new string[] { "*" }, false);
            }
			catch
			{
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                return;
			}

			// An empty USERS table means the ID did not match a user, and the page stops with the
			// record-not-exist message.
			if (availableGroups.Tables["USERS"].Rows.Count > 0)
			{
				string lastName = DataAccess.GetStringFieldValue(availableGroups.Tables["USERS"].Rows[0], "LASTNAME");
				string firstName = DataAccess.GetStringFieldValue(availableGroups.Tables["USERS"].Rows[0], "FIRSTNAME");
				string fullname = pageController.GetLabel
					(
						"FullNamePattern",
						new string[]
						{
							firstName,
							lastName.ToUpper()
						}
					);
				availableGroups.Dispose();
			}
			else
			{
                availableGroups.Dispose();
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                return;
            }

			// Both lists are sorted by group name in ascending order.
			KeyedList sortCrit = new KeyedList ();
			sortCrit.Add ("GROUPNAME", "ASC");

			try
			{
				// The shared criteria collection is cleared and rebuilt, because it is reused for
				// three different queries in this method.
				filterCrit.Clear();
				filterCrit.Add(new FilterCriteria("ID_DIRECTORY", idDirectory, ComparisonOperators.Equalto));
				if (maxSuperior)
				{
                    groupsFound = directoryManager.GetGroupsSearch(filterCrit, sortCrit);
				}

                filterCrit.Clear();
                // A posted ITEM (for example after a reload with a pending selection) fills the
                // right-hand list from those IDs through a StringInList match. Without it, the
                // list shows the groups the user currently belongs to.
                if (item != null)
				{
					filterCrit.Add(new FilterCriteria("ID_GROUP", item, ComparisonOperators.StringInList));
					selectedGroups = directoryManager.GetGroups(0, 0, new string[] { "ID_GROUP", "GROUPNAME" }, sortCrit, filterCrit);
				}
				else
				{
					filterCrit.Add(new FilterCriteria("ID_USER", idUser, ComparisonOperators.Equalto));
					selectedGroups = directoryManager.GetGroups(0, 0, new string[] { "ID_GROUP", "GROUPNAME" }, sortCrit, filterCrit);
				}
			}
			catch
			{
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                return;
			}

            pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false, false, false, "HTML 5", true);

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<script>");
			// The parent dialog's title is changed only if that dialog object exists in the parent
			// window.
			pageController.Write("if(window.parent.$WFD_USERS_LVL2 != null) { window.parent.$WFD_USERS_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("GroupSelectPageTitle") + "\"); }");
			pageController.Write("function init() {");
            // When the available list was not preloaded, the filter box gets focus and its text is
            // selected, so the user can type a search at once.
            if (!maxSuperior)
			{
				pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
				pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.select();");
			}
			pageController.Write("}");

			// Before saving, this copies every option of the right-hand ITEM list into the parent
			// document's group display. It clears that display first and then calls add_groups
			// once at the end.
			pageController.Write("function refrechOpener(){");
			pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.removeGroups();");
			pageController.Write("	for(var i = 0; i < document.all.ITEM.options.length; i++)");
			pageController.Write("  {");
			pageController.Write("		window.parent.$WFD_SHOW_FORM_USERS_DOC.addGroup(document.all.ITEM.options[i].value, document.all.ITEM.options[i].text);");
			pageController.Write("  }");
			pageController.Write("	window.parent.$WFD_SHOW_FORM_USERS_DOC.add_groups();");
			pageController.Write("}");
			pageController.Write("</script>");

			pageController.Write("</head>");

			pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init()\">");
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_ITEMS\" name=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedItems();\">", false);
            
            // The hidden fields carry the user, directory and query through the form submission,
            // so the save postback reaches this same method with the same context.
            pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY"));
			pageController.RegisterHiddenField("ID_USER", idUser);
			pageController.RegisterHiddenField("ID_DIRECTORY", idDirectory);
			pageController.RegisterHiddenField("FILTERED", "Y");
			// Left empty here; the Save button's onclick sets it to 'Y'.
			pageController.RegisterHiddenField("SAVE_REQUEST");

            pageController.Write("<table class=\"Header\" border=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellImage\">", false);
			pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "groups_l.svg\">" , false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Cell\">", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupSelectHeaderTitle"), false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

            pageController.Write("<script>");
            // Client-side search: posts the upper-cased filter text with QUERY=SEARCH_GROUPS_LIST
            // to this same script path. It expects JSON with a GROUPS array of ID_GROUP/GROUPNAME
            // objects, and replaces the whole available list with the result.
            pageController.Write("function groupSearch() {");
            pageController.Write("  var filterValue = $(\"#FILTER_VALUE\").val().toUpperCase();");
            pageController.Write("  var directoryId = $(\"#ID_DIRECTORY\").val();");
            pageController.Write("  $(\".SearchAjaxIndicator\").show();");
            pageController.Write("  $.ajax({");
            pageController.Write("      method: \"POST\",");
            pageController.Write("      url: \"" + pageController.ScriptPath + "\",");
            pageController.Write("      data: {");
            pageController.Write("          ID_DIRECTORY: directoryId,");
            pageController.Write("          QUERY: 'SEARCH_GROUPS_LIST',");
            pageController.Write("          FILTER_VALUE: filterValue");
            pageController.Write("      }");
            pageController.Write("  }).done(function(msg) {");
            pageController.Write("      $(\"#SelectAvailable\").html(\"\");");
            pageController.Write("      $(\".SearchAjaxIndicator\").hide();");
            pageController.Write("      var jsondata = JSON.parse(msg);");
            pageController.Write("      $.each(jsondata.GROUPS, function (i, item) {");
            pageController.Write("          $('#SelectAvailable').append($('<option>', { ");
            pageController.Write("              value: item.ID_GROUP,");
            pageController.Write("              text : item.GROUPNAME");
            pageController.Write("          }));");
            pageController.Write("       });");
            pageController.Write("  });");
            pageController.Write("  return false;");
            pageController.Write("}");
            pageController.Write("</script>");


            pageController.Write("<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
			// The previous filter text is echoed back HTML-encoded, so the value attribute cannot
			// be broken by quotes or markup in it.
			pageController.Write("<input class=\"InputText\" type=\"text\" name=\"FILTER_VALUE\" id=\"FILTER_VALUE\" value=\""+ pageController.Server.HtmlEncode(item_value) +"\"></input>", false);
			// Although this is a submit button, both handlers return groupSearch()'s false, so
			// clicking runs the AJAX search instead of posting the form.
			pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("UserSelectChooseUserButtonOk") + "\" onkeypress=\"if(event.keyCode == 13){ return groupSearch(); }\" onclick=\"return groupSearch();\">", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"Cell\">", false);
			pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");


            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\">");
			pageController.Write("<table cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row Title\">");
			pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
			pageController.Write("<span class=\"Label\">", false);
			pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormAvailable"), false);
			pageController.Write("</span>", false);
			pageController.Write("</td>");
			pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
			pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
			pageController.Write("<span class=\"Label\">", false);
			pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormSelected"), false);
			pageController.Write("</span>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");

			pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
			pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" id=\"LIST_ITEM\" name=\"LIST_ITEM\" ondblclick=\"addItem();\">");
			// Filled only when the directory was small enough to preload; otherwise groupsFound
			// stays null and the list waits for a search.
			if (groupsFound != null)
				pageController.BuildSelectOptions(groupsFound.Tables["GROUPS"], "ID_GROUP", "GROUPNAME", pageController.GetLabel("FullNamePattern"));
			pageController.Write("</select>");
			pageController.Write("</td>");

			pageController.Write("<td class=\"CellButtonTransfer\">", false);            
			pageController.Write("<div class=\"SwitchButtonsWrapperV\">", false);
			pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addItem();\" value=\"&gt;&gt;\" />&nbsp;", false);
			pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeItem();\" value=\"&lt;&lt;\" />", false);
			pageController.Write("</div>");
			pageController.Write("</td>");

			pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
			// This list is named ITEM, so its options are what reach the server as the
			// comma-separated ITEM parameter on save.
			pageController.Write("<select class=\"SelectSelected\" name=\"ITEM\" size=\"12\" multiple=\"multiple\" ondblclick=\"removeItem();\">");
			pageController.BuildSelectOptions(selectedGroups.Tables["GROUPS"], "ID_GROUP", "GROUPNAME", pageController.GetLabel("FullNamePattern"));
			pageController.Write("</select>");
			pageController.Write("</td>");

			pageController.Write("</tr>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</div>");

			pageController.Write("</div>");
			
			pageController.Write("</div>");

			// The data sets are released once their rows have been written out as options, since
			// nothing later in the page reads them.
			if (groupsFound != null)
				groupsFound.Dispose();

			selectedGroups.Dispose();

			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");

			pageController.Write("<td class=\"Cell\">", false);
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonClose") + "\" onclick=\"window.parent.$WFD_USERS_LVL2.dialog('close');\"></input>");
			// Order matters: SAVE_REQUEST is set first, then every right-hand option is selected
			// so all of them are posted, and the parent display is refreshed before the form
			// submits.
			pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonSave") + "\" onclick=\"document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';selectAll();refrechOpener();\"></input>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</form>");

			pageController.Write("</body>");
			pageController.Write("</html>");



		}			

		
		/// <summary>
		/// Users substitution.
		/// </summary>
		/// <param name="pageController">Context of the use of the page factory</param>
		public static void ReplaceUsers(PageController pageController)
		{
			// Check if the current user privilege
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ErrorTitleSecurity"),
                    pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

			// Collects an HTML fragment for the error message. C# string concatenation treats the
			// initial null as empty, so the first += yields just the appended text.
			string errors = null;



			DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			FilterCriteriaCollection filterCrit = new FilterCriteriaCollection();
			int idUser = pageController.GetInt32HttpParameter("ID_USER", -1);
			// INPUT_NAME is read as the numeric ID of the other user in the substitution,
			// defaulting to -1.
			int nameUserToReplace = pageController.GetInt32HttpParameter("INPUT_NAME", -1);

			filterCrit.Add(new FilterCriteria("ID_USER", idUser, ComparisonOperators.Equalto));
			// Any group returned for these two criteria blocks the substitution and is listed by
			// name in the error.
			filterCrit.Add(new FilterCriteria("REPLACE_USER", nameUserToReplace, ComparisonOperators.NotEqualto));

			DataSet groupsAux = directoryManager.GetGroups(0, 0, new string[] { "GROUPNAME" }, (KeyedList)null, filterCrit);
			// The directory of each user is read through its own data set; only the first
			// DIRECTORY row of each is used below.
			DataSet userDataSetGroup = directoryManager.GetDirectoryFromUser(idUser);
			DataSet replaceUserDataSetDirectory = directoryManager.GetDirectoryFromUser(nameUserToReplace);

			// This reads the first directory row for each user. A user without a directory row is
			// reported as an error.
			if (userDataSetGroup.Tables["DIRECTORY"].Rows.Count == 0 || replaceUserDataSetDirectory.Tables["DIRECTORY"].Rows.Count == 0)
			{
				replaceUserDataSetDirectory.Dispose();
				userDataSetGroup.Dispose();
				groupsAux.Dispose();
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
				return;
			}
			// If ID_DIRECTORY is null in the row, the value becomes -1.
			int idDirectoryUser = DataAccess.GetInt32FieldValue(userDataSetGroup.Tables["DIRECTORY"].Rows[0]["ID_DIRECTORY"], -1);
			int idDirectoryReplaceUser = DataAccess.GetInt32FieldValue(replaceUserDataSetDirectory.Tables["DIRECTORY"].Rows[0]["ID_DIRECTORY"], -1);
			string directoryName = DataAccess.GetStringFieldValue(userDataSetGroup.Tables["DIRECTORY"].Rows[0]["DIRNAME"]);


      replaceUserDataSetDirectory.Dispose();
			userDataSetGroup.Dispose();

			int NROW_GROUPDATA = groupsAux.Tables["GROUPS"].Rows.Count;

			// Substitution needs both users in the same directory and zero blocking groups. For
			// example, directories 4 and 4 with no groups leads to Replace; directories 4 and 7
			// leads to an error naming the first user's directory.
			bool diffCriteria = (idDirectoryUser != idDirectoryReplaceUser);
			bool blockingGroups = (NROW_GROUPDATA != 0);

			if ((!diffCriteria) && (!blockingGroups))
			{
				// Do user substitution
				WorkflowDirectoryUserManager wm = new WorkflowDirectoryUserManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
				// The current administrator's user ID is passed along with the two user IDs.
				wm.Replace(idUser, nameUserToReplace, pageController.CurrentUserIdentity.UserId);

			   pageController.GetLabel("UserConfirmationReplaceOk");
				pageController.Write("<script> window.parent.$WFD_USERS_LVL2.dialog('close');</script>");
			}
			else
			{
				// Errors
				if (diffCriteria)
				{
					// The directory name is the one read for ID_USER, not for the replacing user.
					errors += pageController.GetLabel("ErrorDirectoryNotValideForSubstitution");				
					errors += "<br><span style=\"font-weight:normal\">- " + directoryName + "</span>";
				}

				if (blockingGroups)
				{

					// A blank-line separator is added only when a directory error already precedes
					// the group error.
					errors += ((diffCriteria)?"<br><br>":"") + pageController.GetLabel("ErrorGroupNotValideForSubstitution");
					// Each blocking group is added on its own line under the group error heading.
					for (int i = 0; i < NROW_GROUPDATA; i++)
						errors += "<br><span class=\"SingleLine\">- " + DataAccess.GetFieldValue(groupsAux.Tables["GROUPS"].Rows[i]["GROUPNAME"]) + "</span>";	
				}
        // The accumulated HTML is passed as the description, together with two extra arguments
        // (null and false).
        pageController.WriteErrorMessage(
          pageController.GetLabel("ErrorTitleErrorDuringSubstitutionUser"),
          errors, null, false);
      }
			// Reached on both the success and the error path, so groupsAux is released either way.
			groupsAux.Dispose();
		}

	}
}
