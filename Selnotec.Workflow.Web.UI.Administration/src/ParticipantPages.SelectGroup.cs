/*
 * Builds and processes the administration dialog that assigns directory groups to a workflow
 * participant, as a single static handler on the shared page controller. Only administrators get
 * past the first check. A request without SAVE_REQUEST renders a two-list form: groups available
 * to pick on the left and groups already chosen on the right, plus a directory filter and an AJAX
 * group search against the same script. When the form posts back with SAVE_REQUEST set, the
 * participant row is inserted or updated and its group mappings are replaced by the posted ids.
 * After a successful save the page only emits a script that refreshes the parent page and closes
 * the dialog.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Configuration;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Web.Services;
namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Provides static methods that generate workflow map administration's pages for workflow participant entities.
	/// </summary>
	public partial class ParticipantPages
	{
        /// <summary>
        /// Generates the group selection form for a participant.
        /// </summary>
        /// <param name="pageController">Instance of the page controller that handles the currently invoked form.</param>
        public static void SelectGroup(PageController pageController)
        {
            // Always assigned inside the group-count try block before use, because the catch
            // branch returns.
            int count;
            // Set only when the request carried no participant id. It then decides insert versus
            // update on save and feeds the coordinator check behind the Save button.
            bool participantIdGenerated = false;

            DataSet groups = null;
            DataSet participantGroups = null;
            FilterCriteriaCollection filterCollection;

            // -1 is the marker for a participant that has not been stored yet.
            int participantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
            string participantType = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);
            // Any non-empty value selects the save branch. The rendered form leaves it empty, and
            // only the client function verifOpener sets it to 'Y'.
            bool saveRequest = pageController.GetHttpParameter("SAVE_REQUEST", string.Empty) != string.Empty;
            // Comma-separated group ids posted from the selected-groups list box, for example
            // "12,40,7".
            string groupItem = pageController.GetHttpParameter("GROUP_ITEM", string.Empty);
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            // Values of 0 or below, including the -1 default, mean no directory filter.
            int filterDirectoryId = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", -1);

            //security
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Non-administrators get an error page and nothing else is read from the database.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Both managers use the controller's provider name and connection string, so the
            // participant and directory queries run against the same database.
            ParticipantsManager participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            if (participantId == -1) // new participant
            {
                // A fresh identifier is taken on every request that arrives without
                // ID_PARTICIPANT, including the display request. The form re-posts the raw -1, so
                // the save request generates its own id again.
                participantId = participantsManager.GetNewParticipantIdentifier();
                participantIdGenerated = true;
            }

            //group quantity control
            try
            {
                filterCollection = new FilterCriteriaCollection();

                // The count uses the same directory filter as the later group search, so the size
                // limit applies to what would actually be listed.
                if (filterDirectoryId > 0)
                    filterCollection.Add(new FilterCriteria("ID_DIRECTORY", filterDirectoryId, ComparisonOperators.Equal));

                count = directoriesManager.CountGroups(filterCollection);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), ex);
                return;
            }

            // Strict comparison: with a limit of 500, a count of 499 preloads the available list
            // and a count of 500 does not. In that case the user must search through groupSearch
            // instead.
            bool allowQuery = count < pageController.AdministrationMaxMapToUsers;

            if (saveRequest)
            {
                // A missing or empty NAME gives an empty name; otherwise the posted name goes
                // through Helper.EncodeName with the controller's ANSI-restriction setting before
                // the uniqueness test and the save.
                string participantName = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi);
                DataRow participantRow;
                DataSet participantSet;

                if (participantIdGenerated)
                {
                    //Unique name control
                    bool sameName;

                    try
                    {
                        // The one-argument check covers every existing participant, because the
                        // new participant has no stored id to exclude.
                        sameName = participantsManager.ParticipantExists(participantName);
                    }
                    catch (Exception ex)
                    {
                        // Any failure of the existence query ends the request with an error page;
                        // no participant data has been touched yet.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), ex);
                        return;
                    }

                    // true here means another participant already uses the name.
                    if (sameName)
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                            pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName"))
                        );
                        return;
                    }

                    //Manage request
                    participantSet = participantsManager.GetEmptyParticipant(true);
                    // The new row is filled first and only added to the table further down, once
                    // its key and columns are set.
                    participantRow = participantSet.Tables["WFPARTICIPANT"].NewRow();
                }
                else
                {
                    //Unique name control
                    bool unique;
                    try
                    {
                        // The overload that also takes the participant id is read in the opposite
                        // sense from the one-argument call: a false result stops the save with the
                        // not-unique message.
                        unique = participantsManager.ParticipantExists(participantName, participantId);
                    }
                    catch (Exception ex)
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                            pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), ex
                        );
                        return;
                    }
                    if (!unique)
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                            pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName"))
                        );
                        return;
                    }

                    //Manage request
                    participantSet = participantsManager.GetParticipant(participantId, new string[] { "*" }, true, participantType == "ROLE" ? "COORD_GROUP" : "GROUPS");
                    participantRow = participantSet.Tables["WFPARTICIPANT"].Rows[0];
                }

                //current participant values
                try
                {
                    // For an existing participant this rewrites the key with the same value; for a
                    // new one it sets the freshly generated id.
                    participantRow["ID_PARTICIPANT"] = participantId;//primary key
                    participantRow["NAME"] = participantName;
                    participantRow["DESCRIPTION"] = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
                    // Saved participants from this form always get global scope.
                    participantRow["GLOBAL_SCOPE"] = "Y";
                    participantRow["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);

                    if (participantIdGenerated)
                    {
                        // Adding the row only for new participants makes it an insert; an existing
                        // row stays a modification of the loaded row.
                        participantSet.Tables["WFPARTICIPANT"].Rows.Add(participantRow);
                    }

                    //MapTo table content
                    IEnumerator ie = pageController.GetHttpParameter("GROUP_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();

                    // Every loaded mapping row is marked deleted, so the update replaces the
                    // participant's whole group list with the posted one rather than merging it.
                    foreach (DataRow row in participantSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        row.Delete();
                    }

                    // NUM_MAPTO values continue from the number returned for this participant. If
                    // it returns 3 and GROUP_ITEM is "5,9,x", group 5 gets 3, group 9 gets 4, and
                    // "x" is skipped.
                    int currentRowCount = participantsManager.GetMaptoNumber(participantId);
                    while (ie.MoveNext())
                    {
                        // Tokens that are not integers are ignored. An empty GROUP_ITEM splits
                        // into one empty token, so no mapping rows are added and the participant
                        // keeps no groups.
                        if (ConvertHelper.IsInt32(ie.Current))
                        {
                            DataRow row = participantSet.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                            row["ID_PARTICIPANT"] = participantId; // foreign key
                            row["NUM_MAPTO"] = currentRowCount; // unique key
                            // Every row written here maps to groups, with the coordinator flag
                            // off.
                            row["MAPTO"] = "GROUPS";
                            row["ID_GROUP"] = Convert.ToInt32(ie.Current);
                            row["COORDINATOR"] = "N";
                            participantSet.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(row);
                            currentRowCount++;
                        }
                    }

                    // Zero also takes the license-checked path, so a licence count of 0 is
                    // enforced, not treated as unlimited.
                    if (pageController.LicenseProperties.NbAdministrators >= 0) // limited number of administrators
                    {
                        // A false result ends the request with the licence error page, and none of
                        // the closing script is written.
                        if (!participantsManager.UpdateParticipantWithAdminLicenseCheck(participantSet, true, pageController.LicenseProperties.NbAdministrators))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr003"));
                            return;
                        }
                    }
                    else // unlimited use of administrators
                    {
                        participantsManager.UpdateParticipant(participantSet);
                    }

                    // The success page has no visible body. It retitles the parent dialog, asks
                    // the parent's participant form to refresh with the saved id, then closes the
                    // dialog.
                    pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false);

                    pageController.Write("<script>");
                    pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("GroupSelectPageTitle") + "\");");
                    pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + participantId.ToString() + ");");
                    pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                    pageController.Write("</script>");
                    pageController.Write("</head>");
                    pageController.Write("</body>");

                    // The DataSet is disposed on both the success path and the catch path, since
                    // every exit of this try goes through one of them.
                    participantSet.Dispose();
                }
                catch (Exception ex)
                {
                    // Failures while filling rows, saving or writing the response all land here
                    // and show the generic error page.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    participantSet.Dispose();
                }
            }
            else
            {
                // One ascending GROUPNAME sort is shared by the available-groups search and the
                // selected-groups query.
                KeyedList sort = new KeyedList();
                sort.Add("GROUPNAME", "ASC");

                string groupname;
                int id_group;

                try
                {
                    //Display
                    if (allowQuery)
                    {
                        filterCollection = new FilterCriteriaCollection();

                        if (filterDirectoryId > 0)
                            filterCollection.Add(new FilterCriteria("ID_DIRECTORY", filterDirectoryId, ComparisonOperators.Equal));

                        groups = directoriesManager.GetGroupsSearch(filterCollection, sort);
                    }

                    filterCollection = new FilterCriteriaCollection();
                    // A re-posted form, such as the coordinator dialog's submit, carries the ids
                    // currently in the selected list. Those ids rebuild the right-hand list
                    // instead of the stored mappings, so unsaved choices survive the round trip.
                    if (groupItem != string.Empty)
                    {
                        filterCollection.Add(new FilterCriteria("ID_GROUP", groupItem, ComparisonOperators.In));
                        participantGroups = participantsManager.GetGroups(new string[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DIRNAME" }, sort, filterCollection);
                    }
                    else
                    {
                        // Without posted ids, the right-hand list shows the groups stored for this
                        // participant id.
                        filterCollection.Add(new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Equal));
                        participantGroups = participantsManager.GetGroups(new string[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DIRNAME", "ID_PARTICIPANT" }, sort, filterCollection);
                    }
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    // Either DataSet may still be null when the failing call came before its
                    // assignment.
                    groups?.Dispose();
                    participantGroups?.Dispose();
                    return;
                }

                // The dialog page is emitted as HTML 5, and dialog.js and wfg_app.js are loaded
                // with a version query string.
                pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false, false, false, "HTML 5", false);

                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

                pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

                pageController.Write("<script>");
                // The dialog is retitled from inside the frame because the page runs in the
                // parent's second-level participant dialog.
                pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("GroupSelectPageTitle") + "\");");

                // After each move between the lists, the Save button is enabled or disabled again
                // through IsRecordable.
                pageController.Write("function addParticipantItem(){");
                pageController.Write("addItemToList('LIST_ITEM', 'GROUP_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");

                pageController.Write("function removeParticipantItem(){");
                pageController.Write("removeItemFromList('GROUP_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");

                // For ROLE and COORDINATOR participants, saving is allowed when associations are
                // already stored (NUMBER_ASSOCIATION above 0) or when the selected list has at
                // least one option. For example, a new role with an empty list keeps Save disabled
                // until a group is added.
                pageController.Write("function IsRecordable() {");
                pageController.Write("    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'ROLE' || document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )");
                pageController.Write("    {");
                pageController.Write("          if (document.getElementById('FORM_VARIABLE').NUMBER_ASSOCIATION.value > 0)");
                pageController.Write("          {");
                pageController.Write("              return true;");
                pageController.Write("          }");
                pageController.Write("          else");
                pageController.Write("          {");
                pageController.Write("              if (document.getElementById('FORM_ITEMS').GROUP_ITEM.options.length > 0)");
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

                // Save path: the parent form validates the participant's own fields first. On
                // success, all options of GROUP_ITEM are selected so that a multi-select posts
                // every chosen id, SAVE_REQUEST becomes 'Y', and the form is submitted. On failure
                // the dialog simply closes.
                pageController.Write("function verifOpener() {");
                pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
                pageController.Write("      selectAllListItem('GROUP_ITEM');");
                pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("  }");
                pageController.Write("  else");
                pageController.Write("  {");
                pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                pageController.Write("  }");
                pageController.Write("}");

                // Used instead of verifOpener for coordinator participants without coordinators.
                // Its alert call passes a message, a title and a callback, and both labels are
                // hex-formatted by StringsHelper before being embedded in JavaScript strings. The
                // callback resubmits the form with QUERY set to PARTICIPANT_COORDINATOR_LIST and
                // every selected group included.
                pageController.Write("function openCoordWin(){");
                pageController.Write("  alert( ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
                pageController.Write("      function() { ");
                pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_COORDINATOR_LIST';");
                pageController.Write("          selectAllListItem('GROUP_ITEM');");
                pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("      }");
                pageController.Write("  );");
                pageController.Write("}");

                // init moves focus to the search box only when the available list was not
                // preloaded, since searching is then the only way to fill it.
                pageController.Write("function init() {");
                if (!allowQuery)
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                pageController.Write("}");
                pageController.Write("</script>");
                pageController.Write("</head>");

                // The onload handler also sets the initial Save button state from IsRecordable,
                // before any list change.
                pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">");

                // FORM_VARIABLE is never submitted by this page. It only holds the values
                // IsRecordable reads: the participant type and the count of stored GROUPS
                // associations for the current id.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_VARIABLE\" name=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
                pageController.RegisterHiddenField("NUMBER_ASSOCIATION", participantsManager.CountAssociationFromParticipant(participantId, "GROUPS"));
                pageController.Write("</form>");
                // FORM_ITEMS posts back to this same script. Both the save request and the
                // coordinator request arrive here through it.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('GROUP_ITEM');\">", false);
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
                // The raw request value is written, not the generated id, so a new participant
                // keeps posting -1.
                pageController.RegisterHiddenField("ID_PARTICIPANT", pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1));
                pageController.RegisterHiddenField("NAME", pageController.GetHttpParameter("NAME", string.Empty));
                pageController.RegisterHiddenField("DESCRIPTION", pageController.GetHttpParameter("DESCRIPTION", string.Empty));
                pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
                // Left empty so that ordinary submits render the form again; only verifOpener
                // turns a post into a save.
                pageController.RegisterHiddenField("SAVE_REQUEST", string.Empty);
                pageController.RegisterHiddenField("FILTERED", "Y");
                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

                //Filter panel
                pageController.Write("<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // The directory drop-down starts a search on change only when the group count
                // allowed preloading; otherwise the search runs only from the OK button.
                pageController.Write(allowQuery
                        ? "<select style=\"width:200px; margin-left:0px;\" class=\"Select\" id=\"FILTER_DIRECTORY\" name=\"FILTER_DIRECTORY\" onchange=\"groupSearch();\">"
                        : "<select style=\"width:200px; margin-left:0px;\" class=\"Select\" id=\"FILTER_DIRECTORY\" name=\"FILTER_DIRECTORY\">"
                    , false);

                pageController.Write("<option value=\"\">" + pageController.GetLabel("UserSelectMainPanelBodyFormDirectory") + "</option>", false);
                // Directory options are loaded unfiltered, and the option matching the posted
                // FILTER_DIRECTORY value is preselected.
                pageController.BuildSelectOptions(participantsManager.GetDirectories(new string[] { "*" }, null, null).Tables[0], "ID_DIRECTORY", "DIRNAME", pageController.GetHttpParameter("FILTER_DIRECTORY", string.Empty));

                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");

                pageController.Write("<script>");
                // groupSearch posts the directory id, an upper-cased filter text and the
                // SEARCH_GROUPS_LIST query to this script. It expects JSON with a GROUPS array of
                // ID_GROUP and GROUPNAME items, and it replaces the whole available list with
                // them.
                pageController.Write("function groupSearch() {");
                pageController.Write("  var filterValue = $('#FILTER_VALUE').val().toUpperCase();");
                pageController.Write("  var directoryId = $('#FILTER_DIRECTORY').val();");
                pageController.Write("  $(\".SearchAjaxIndicator\").show();");
                pageController.Write("  $.ajax({");
                pageController.Write("      method: 'POST',");
                pageController.Write("      url: '" + pageController.ScriptPath + "',");
                pageController.Write("      data: {");
                pageController.Write("          ID_DIRECTORY: directoryId,");
                pageController.Write("          QUERY: 'SEARCH_GROUPS_LIST',");
                pageController.Write("          FILTER_VALUE: filterValue");
                pageController.Write("      }");
                pageController.Write("  }).done(function(msg) {");
                pageController.Write("      $('#SelectAvailable').html('');");
                pageController.Write("      $('.SearchAjaxIndicator').hide();");
                pageController.Write("      var jsondata = JSON.parse(msg);");
                pageController.Write("      $.each(jsondata.GROUPS, function (i, item) {");
                pageController.Write("          $('#SelectAvailable').append($('<option>', { ");
                pageController.Write("              value: item.ID_GROUP,");
                pageController.Write("              text : item.GROUPNAME");
                pageController.Write("          }));");
                pageController.Write("       });");
                pageController.Write("  });");
                // Returning false cancels the default submit of the OK button, so searching never
                // posts the form.
                pageController.Write("  return false;");
                pageController.Write("}");
                pageController.Write("</script>");
                pageController.Write("<tr class=\"RowSpacer\"><td></td></tr>");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // The echoed filter text is HTML-encoded because it comes straight from the
                // request.
                pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(filterValue) + "\"></input>", false);
                // Both the click handler and the Enter key handler return groupSearch's false,
                // which keeps the submit button from posting FILTER_VALUE through the form.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ParticipantFormHeaderFilterOkButton") + "\" onkeypress=\"if(event.keyCode == 13){ return groupSearch(); }\" onclick=\"return groupSearch();\">", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                //Content panel
                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight TwoFilter\" >");
                pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">", false);

                // Double-clicking an available group moves it to the selected list, the same as
                // the >> button.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addParticipantItem();\">", false);

                // Rows are written in the order of the sorted search result.
                if (groups != null)
                {
                    IEnumerator ie = groups.Tables["GROUPS"].DefaultView.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        DataRowView currentRowView = (DataRowView)ie.Current;
                        // A missing ID_GROUP becomes 0 in the option value.
                        id_group = DataAccess.GetInt32FieldValue(currentRowView, "ID_GROUP", 0);
                        groupname = DataAccess.GetStringFieldValue(currentRowView, "GROUPNAME");

                        // Group names are HTML-encoded; the ids are plain integers.
                        pageController.Write("<option value=\"" + id_group.ToString() + "\">" + pageController.Server.HtmlEncode(groupname) + "</option>", false);
                    }
                }

                pageController.Write("</select>", false);

                pageController.Write("</td>");
                pageController.Write("<td class=\"CellButtonTransfer\">", false);
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">", false);
                pageController.Write("<input class=\"SwitchButton\" name=\"RIGHT\" type=\"button\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\" />", false);
                pageController.Write("&nbsp;<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\" />", false);
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">");

                // Only this list's name, GROUP_ITEM, carries the chosen ids on submit, and only
                // for options selected at that moment.
                pageController.Write("<select class=\"SelectSelected DynamicHeight\" size=\"12\" multiple=\"multiple\" name=\"GROUP_ITEM\" ondblclick=\"removeParticipantItem();\">");

                // participantGroups is always assigned here, because the try block either sets it
                // in one of its branches or returns from the catch.
                IEnumerator participantIe = participantGroups.Tables["GROUPS"].DefaultView.GetEnumerator();
                while (participantIe.MoveNext())
                {
                    DataRowView currentRowView = (DataRowView)participantIe.Current;
                    id_group = DataAccess.GetInt32FieldValue(currentRowView, "ID_GROUP", 0);
                    groupname = DataAccess.GetStringFieldValue(currentRowView, "GROUPNAME");
                    string dirname = DataAccess.GetStringFieldValue(currentRowView, "DIRNAME");

                    // Selected entries show the directory name in parentheses after the group
                    // name, for example "Sales (Europe)", unlike the available list.
                    pageController.Write("<option value=\"" + id_group.ToString() + "\">" + pageController.Server.HtmlEncode(groupname) + " (" + pageController.Server.HtmlEncode(dirname) + ")</option>", false);
                }

                pageController.Write("</select>", false);

                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("</div>");

                //Ending div
                pageController.Write("</div>");
                pageController.Write("</div>");

                //Control panel
                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // Closing the dialog saves nothing.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonClose") + "\" onclick=\"" +
                    "  window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); " + "\"></input>"
                    );
                // Save runs openCoordWin when the posted type is COORDINATOR and the participant
                // is new or has no coordinators. Every other case, including an existing
                // coordinator with at least one coordinator, runs verifOpener.
                pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonSave") +
                    "\" onclick=\"" + (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "COORDINATOR" && (participantIdGenerated || participantsManager.CountCoordinatorsFromParticipant(participantId) == 0) ? "openCoordWin();" : "verifOpener();") + "\"></input>", false);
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
