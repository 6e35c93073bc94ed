/*
 * Renders the participants section of a process report as HTML written through the page
 * controller. The participant list is loaded once. For each participant, its process settings and
 * its associations are then loaded, and a collapsible block is emitted: a link table plus a detail
 * table of caption/value rows. The thread-static link and table ids are set from the running
 * counters just before each block is written. The counters are advanced only after the block is
 * complete, so each participant's link and table get ids that no earlier block on this thread
 * used.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessReportPages
  {
    /// <summary>
    /// One per request thread. It is overwritten for each participant just before
    /// that participant's HTML is written.
    /// </summary>
    [ThreadStatic]
    private static string linkId = null;

    /// <summary>
    /// Id of the detail table for the participant being rendered, paired with linkId. It is
    /// assigned before any read in each iteration, so its value from an earlier request on the same
    /// thread never reaches the output.
    /// </summary>
    [ThreadStatic]
    private static string tableId = null;

    /// <summary>
    /// Writes the section title and then one block per participant of processId. A failure loading
    /// the participant list writes a localized error and stops before any markup. A failure loading
    /// one participant's associations is rethrown to the caller, after that participant's link and
    /// first detail rows have already been written.
    /// </summary>
    private static void Show_Participant(PageController pageController, int processId, ProcessReportsManager myProcessReportsManager)
    {
      // Declared outside the try so the enumeration and the final Dispose can use the result after
      // the guarded call.
      DataSet dataSet = null;
      // Built from the page controller's provider name and connection string. It is used only for
      // the per-participant settings lookup inside the loop, one database call per participant.
      ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      try
      {
        // Requests exactly these columns for the process, passing the current user's language code
        // along with them.
        dataSet = myProcessReportsManager.GetProcessParticipants(new string[]{
          "WFPARTICIPANT.ID_PARTICIPANT",
          "NAME",
          "DESCRIPTION",
          "GLOBAL_SCOPE",
          "ROLE_DESCRIPTION",
          "TYPE_DESCRIPTION"
        }, processId, pageController.CurrentUserIdentity.LanguageCode);
      }
      catch(Exception ex)
      {
        // On failure the user sees the generic unexpected-error message with the exception
        // attached, and the method returns before writing the title or any participant block.
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
        return;
      }

      // The title block is written once, ahead of all participant blocks, even when the process
      // has no participants.
      pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageParticipantTitle") + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      // Rows are visited in the default view's order. No sort or filter is set on the view here.
      IEnumerator enumerator = dataSet.Tables[0].DefaultView.GetEnumerator();

      while (enumerator.MoveNext())
      {
        DataRowView dataRowView = (DataRowView)enumerator.Current;
        // A null id becomes -1, and that value is then passed to the settings and association
        // lookups.
        int participantId = DataAccess.GetInt32FieldValue(dataRowView, "ID_PARTICIPANT", -1);
        string participantName = DataAccess.GetStringFieldValue(dataRowView, "NAME");
        string description = DataAccess.GetStringFieldValue(dataRowView, "DESCRIPTION");
        string globalScope = DataAccess.GetStringFieldValue(dataRowView, "GLOBAL_SCOPE");
        string roleDescription = DataAccess.GetStringFieldValue(dataRowView, "ROLE_DESCRIPTION");
        // The raw type code is not shown directly; it is appended to a label key at the Type row.
        string participantType = DataAccess.GetStringFieldValue(dataRowView, "ID_PARTICIPANT_TYPE");
        // Second lookup per participant for the settings that are not part of the list query. Only
        // the first row of the first table is read below.
        DataSet participantFromProcess = processParticipantsManager.GetParticipantFromProcess(participantId, processId, null);
        // Requires the settings result to have at least one row; with none, Rows[0] throws and the
        // remaining output for this request stops mid-block.
        string viewGraphics = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "VIEW_GRAPHICS");
        // A missing ACCESS_ALL_REQUESTS value defaults to "N", so only an explicit "Y" shows as
        // Yes.
        bool accessAllRequests = (DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "ACCESS_ALL_REQUESTS", "N") == "Y");
        string reassignAction = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "REASSIGN_ACTION");
        string cancelRequest = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "CANCEL_REQUEST");
        string viewStatistics = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "VIEW_STATISTICS");
        string dataSourceQuery = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "DATASOURCE_QUERY");
        string participantRole = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "ID_PARTICIPANT_ROLE");
        string commentsPermissions = DataAccess.GetStringFieldValue(participantFromProcess.Tables[0].Rows[0], "COMMENTS_PERMISSIONS");
        // Counter values become the element ids. For example, linkCounter 3 and tableCounter 3
        // give LINK_3 and TABLE_3, and both counters are advanced at the end of the iteration.
        linkId = "LINK_" + linkCounter.ToString();
        tableId = "TABLE_" + tableCounter.ToString();
        pageController.Write("<table class=\"ReportLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
        // The link id is both the anchor's id and the argument passed to the client-side
        // expandOrCollapse call. The participant name is HTML-encoded; the label texts in this
        // method are written unencoded.
        pageController.Write("<a class=\"Link\" id=\"" + linkId + "\" href=\"# " + linkId + "\"" + " onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.Server.HtmlEncode(participantName) + "</a>");
        pageController.Write("</span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // The detail table carries tableId, so each participant's rows sit in their own uniquely
        // identified table.
        pageController.Write("<table class=\"Table\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderDescription") + "</span></td>");
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(description) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderGlobal") + "</span></td>");
        // Only the exact value "Y" selects the global-scope label; null, "N" or any other value
        // shows the process-scope label.
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((!(globalScope == "Y")) ? pageController.GetLabel("ProcessParticipantFormBodyScopeProcess") : pageController.GetLabel("ProcessParticipantFormBodyScopeGlobal")) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderRole") + "</span></td>");
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(roleDescription) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderType") + "</span></td>");
        // The label key is built from the type code, so a code of 2 looks up
        // DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_2. A null code yields the bare prefix as the
        // key.
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.GetLabel("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_" + participantType) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        DataSet processParticipantsAssociations;

        try
        {
          // Returns one data set holding the USERS, GROUPS, DIRECTORY, USERS_COORDINATOR and
          // WFACTIVITY tables, which the rows below read by name.
          processParticipantsAssociations = myProcessReportsManager.GetProcessParticipantsAssociations(participantId, processId);
        }
        catch(Exception ex)
        {
          // Unlike the initial list load, this failure is not reported inline. It is wrapped with
          // the localized description and propagates out of the method.
          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
        }

        
        // Users are joined as "First Last"-style names separated by "; ". Rows without a last name
        // are skipped, even when a first name is present.
        enumerator = processParticipantsAssociations.Tables["USERS"].DefaultView.GetEnumerator();
        StringBuilder stringBuilder = new StringBuilder();

        while (enumerator.MoveNext())
        {
          DataRowView userRow = (DataRowView)enumerator.Current;
          string userFirstName = DataAccess.GetStringFieldValue(userRow, "FIRSTNAME");
          string userLastName = DataAccess.GetStringFieldValue(userRow, "LASTNAME");

          if (userLastName != null)
          {
            if (stringBuilder.Length != 0)
            {
              // Each formatted name is HTML-encoded before it is appended. This lets the joined
              // text be written as is, while the "; " separators stay literal.
              stringBuilder.Append("; " + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", (object)new string[] { userFirstName, userLastName })));
            }
            else
            {
              stringBuilder.Append(pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", (object)new string[] { userFirstName, userLastName })));
            }
          }
        }

        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantUsers") + "</span></td>");

        if (stringBuilder.Length != 0)
        {
          // The builder already holds encoded text, so it is written without a second encoding
          // pass.
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + stringBuilder + "</span></td>");
        }
        else
        {
          // An empty list gets a non-breaking space, so the cell still renders with content.
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // Groups are joined raw and encoded once as a whole at write time. Encoding the "; "
        // separators leaves them unchanged, so the result matches per-item encoding.
        enumerator = processParticipantsAssociations.Tables["GROUPS"].DefaultView.GetEnumerator();
        stringBuilder = new StringBuilder();

        while (enumerator.MoveNext())
        {
          string groupName = DataAccess.GetStringFieldValue((DataRowView)enumerator.Current, "GROUPNAME");

          if (groupName != null)
          {
            if (stringBuilder.Length != 0)
            {
              stringBuilder.Append("; " + groupName);
            }
            else
            {
              stringBuilder.Append(groupName);
            }
          }
        }

        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantGroups") + "</span></td>");

        if (stringBuilder.Length != 0)
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(stringBuilder.ToString()) + "</span></td>");
        }
        else
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // Directories follow the same pattern as groups: rows with a null DIRNAME are skipped,
        // names are joined with "; ", and the text is encoded once when written.
        enumerator = processParticipantsAssociations.Tables["DIRECTORY"].DefaultView.GetEnumerator();
        stringBuilder = new StringBuilder();

        while (enumerator.MoveNext())
        {
          string directoryName = DataAccess.GetStringFieldValue((DataRowView)enumerator.Current, "DIRNAME");

          if (directoryName != null)
          {
            if (stringBuilder.Length != 0)
            {
              stringBuilder.Append("; " + directoryName);
            }
            else
            {
              stringBuilder.Append(directoryName);
            }
          }
        }

        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantDirectories") + "</span></td>");

        if (stringBuilder.Length != 0)
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(stringBuilder.ToString()) + "</span></td>");
        }
        else
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // Coordinators are handled like users: names are formatted with the full-name pattern and
        // encoded per name, and rows without a last name are dropped.
        enumerator = processParticipantsAssociations.Tables["USERS_COORDINATOR"].DefaultView.GetEnumerator();
        stringBuilder = new StringBuilder();

        while (enumerator.MoveNext())
        {
          DataRowView coordinatorRow = (DataRowView)enumerator.Current;
          string coordinatorFirstName = DataAccess.GetStringFieldValue(coordinatorRow, "FIRSTNAME");
          string coordinatorLastName = DataAccess.GetStringFieldValue(coordinatorRow, "LASTNAME");

          if (coordinatorLastName != null)
          {
            if (stringBuilder.Length != 0)
            {
              stringBuilder.Append("; " + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", (object)new string[] { coordinatorFirstName, coordinatorLastName })));
            }
            else
            {
              stringBuilder.Append(pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", (object)new string[] { coordinatorFirstName, coordinatorLastName })));
            }
          }
        }

        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCoordinators") + "</span></td>");

        if (stringBuilder.Length != 0)
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + stringBuilder + "</span></td>");
        }
        else
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderViewGraphics") + "</span></td>");
        // The double negation reduces to viewGraphics == "Y". Any other value, including null,
        // shows No.
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((!(viewGraphics != "Y")) ? pageController.GetLabel("ProcessReportPageInformationYes") : pageController.GetLabel("ProcessReportPageInformationNo")) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderAccessAllRequest") + "</span></td>");
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((!accessAllRequests) ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderPermissionType") + "</span></td>");
        pageController.Write("<td class=\"TableCellValue\">", false);
        // Builds the permission list from three independent "Y" flags in a fixed order. For
        // example, reassign "Y", cancel "N" and statistics "Y" give "Reassign; Statistics" in
        // their localized forms.
        stringBuilder = new StringBuilder();

        if (reassignAction == "Y")
        {
          if (stringBuilder.Length != 0)
          {
            stringBuilder.Append("; " + pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderReassignAction"));
          }
          else
          {
            stringBuilder.Append(pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderReassignAction"));
          }
        }

        if (cancelRequest == "Y")
        {
          if (stringBuilder.Length != 0)
          {
            stringBuilder.Append("; " + pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderCancelRequest"));
          }
          else
          {
            stringBuilder.Append(pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderCancelRequest"));
          }
        }

        if (viewStatistics == "Y")
        {
          if (stringBuilder.Length != 0)
          {
            stringBuilder.Append("; " + pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderViewStatistics"));
          }
          else
          {
            stringBuilder.Append(pageController.GetLabel("ProcessReportPageParticipantSubCellHeaderViewStatistics"));
          }
        }

        // With no flag set, the span is written empty, with no non-breaking space, unlike the list
        // cells above.
        pageController.Write("<span class=\"Label\">" + stringBuilder + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderCommentsPermissionField") + "</span></td>");

        // A participant whose role code is exactly SUPERVISOR always shows read-write, whatever
        // COMMENTS_PERMISSIONS holds.
        if (participantRole == "SUPERVISOR")
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionReadWrite") + "</span></td>");
        }
        else
        {
          // For other roles, null or empty shows the no-permission label, "R" shows read-only, and
          // any other non-empty value shows read-write. For example, "W" or "X" both display as
          // read-write.
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((!string.IsNullOrEmpty(commentsPermissions)) ? ((!(commentsPermissions == "R")) ? pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionReadWrite") : pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionRead")) : pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionNull")) + "</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderSupervisorScopeQuery") + "</span></td>");
        // The stored data-source query text is shown encoded, so any markup characters in it
        // appear literally instead of being interpreted.
        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(dataSourceQuery) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // Activity names from the WFACTIVITY table are joined with "; ", and rows with a null NAME
        // are skipped.
        enumerator = processParticipantsAssociations.Tables["WFACTIVITY"].DefaultView.GetEnumerator();
        stringBuilder = new StringBuilder();

        while (enumerator.MoveNext())
        {
          string activityName = DataAccess.GetStringFieldValue((DataRowView)enumerator.Current, "NAME");

          if (activityName != null)
          {
            if (stringBuilder.Length != 0)
            {
              stringBuilder.Append("; " + activityName);
            }
            else
            {
              stringBuilder.Append(activityName);
            }
          }
        }

        // With no activity names collected, this is an empty string, so the cell below is written
        // with no text rather than a non-breaking space.
        string activityNames = stringBuilder.ToString();
        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
        pageController.Write("<td class=\"TableCellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageParticipantCellHeaderActions") + "</span></td>");

        if (activityNames != null)
        {
          pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(activityNames) + "</span></td>");
        }

        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // The per-participant association set is released here, once its last table has been read.
        processParticipantsAssociations.Dispose();
        // The counters advance only after the block is fully written, so the ids used for this
        // participant stay unique for the next iteration.
        linkCounter++;
        tableCounter++;
      }

      // The participant list is disposed only on normal completion; an exception thrown in the
      // loop skips this call.
      dataSet.Dispose();
    }
  }
}
