/*
 * Static page handlers for administering process participants, each reading its inputs from the
 * PageController request and writing its output back through it. One handler builds a
 * separator-joined list of the users, groups, directories or coordinators linked to a participant.
 * Another moves a participant within a process's display order, after checking the caller's rights
 * and that the process is not read-only. The other two render a help page for supervisor scope
 * queries and validate such a query on request. The methods share no state: each builds its own
 * manager from the controller's provider name and connection string.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.Web.UI;
    using Selnotec.Workflow.Processes.Design;
    using System;
    using System.Collections;
    using System.Data;

    public partial class ProcessParticipantPages
    {
        /// <summary>
        /// Returns the display names of everything of category cat linked to participantId, joined
        /// by separator. Each row is formatted into a name, names are counted in a Hashtable, and
        /// each distinct name is then written out as many times as it was counted. For two rows
        /// giving "A (a1)" and one giving "B (b1)", with separator ", ", the result holds "A (a1)"
        /// twice and "B (b1)" once, with copies of a name side by side. The order of distinct names
        /// follows the Hashtable's key enumeration, not the row order of the query.
        /// </summary>
        public static string GetParticipantAssociationString(ProcessParticipantsManager myProcessParticipantsManager, int participantId, string cat, string separator, PageController pageController)
        {
            // Holds each row's formatted name during counting, and is reused afterwards as the
            // accumulator for the joined result.
            string patternName = null;
            DataSet participantAssociated = null;
            IEnumerator participantEnumerator = null;

            // Maps each formatted name to the number of rows that produced it.
            Hashtable hashNames = new Hashtable();

            var filterCriteria = new FilterCriteriaCollection();

            switch (cat)
            {
                // Plain users are the participant's user links with COORDINATOR "N"; the
                // COORDINATORS case runs the same query with "Y", so each user link falls into at
                // most one of the two lists.
                case "USERS":
                    filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId));
                    filterCriteria.Add(new FilterCriteria("COORDINATOR", "N"));
                    participantAssociated = myProcessParticipantsManager.GetUsers(new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME", "ID_PARTICIPANT" }, null, filterCriteria);
                    // Enumerating the table's DefaultView yields DataRowView items, which the loop
                    // below casts and reads by column name.
                    participantEnumerator = participantAssociated.Tables["USERS"].DefaultView.GetEnumerator();
                    break;
                case "GROUPS":
                    filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId));
                    participantAssociated = myProcessParticipantsManager.GetGroups(new string[] { "ID_GROUP", "GROUPNAME", "DIRNAME", "ID_PARTICIPANT" }, null, filterCriteria);
                    participantEnumerator = participantAssociated.Tables["GROUPS"].DefaultView.GetEnumerator();
                    break;
                case "DIRECTORIES":
                    filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId));
                    participantAssociated = myProcessParticipantsManager.GetDirectories(new string[] { "ID_DIRECTORY", "DIRNAME", "ID_PARTICIPANT" }, null, filterCriteria);
                    // The directories query is read from a table named "DIRECTORY", not
                    // "DIRECTORIES" like the category value.
                    participantEnumerator = participantAssociated.Tables["DIRECTORY"].DefaultView.GetEnumerator();
                    break;
                case "COORDINATORS":
                    filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId));
                    filterCriteria.Add(new FilterCriteria("COORDINATOR", "Y"));
                    participantAssociated = myProcessParticipantsManager.GetUsers(new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME", "ID_PARTICIPANT" }, null, filterCriteria);
                    participantEnumerator = participantAssociated.Tables["USERS"].DefaultView.GetEnumerator();
                    break;
            }

            while (participantEnumerator.MoveNext())
            {
                DataRowView currentView = (DataRowView)participantEnumerator.Current;
                // The formatting depends on cat again because each category returns different
                // columns: users get a localized full-name pattern plus the username in
                // parentheses, groups get the group name plus its directory name, directories get
                // the bare name.
                switch (cat)
                {
                    case "USERS":
                    case "COORDINATORS":
                        patternName = pageController.GetLabel("FullNamePattern", new string[] { DataAccess.GetStringFieldValue(currentView, "FIRSTNAME"), DataAccess.GetStringFieldValue(currentView, "LASTNAME") }) + " (" + DataAccess.GetStringFieldValue(currentView, "USERNAME") + ")";
                        break;
                    case "GROUPS":
                        patternName = (string)(DataAccess.GetFieldValue(currentView, "GROUPNAME")) + " (" + DataAccess.GetStringFieldValue(currentView, "DIRNAME") + ")";
                        break;
                    case "DIRECTORIES":
                        patternName = (string)DataAccess.GetFieldValue(currentView, "DIRNAME");
                        break;
                }

                // First occurrence of a name stores a count of 1; later occurrences increment it,
                // so duplicate names are kept rather than collapsed.
                if (!hashNames.Contains(patternName))
                {
                    hashNames.Add(patternName, 1);
                }
                else
                {
                    hashNames[patternName] = Convert.ToInt32(hashNames[patternName]) + 1;
                }
            }

            // The DataSet is disposed only once the enumeration has finished, because the
            // enumerator reads from its table's view.
            participantAssociated?.Dispose();
            // Reset so the join below starts empty; without it the last row's name would be
            // prefixed to the result.
            patternName = null;

            foreach (string key in hashNames.Keys)
            {
                // Repeats the name count times, each copy followed by the separator, so the string
                // always ends with one trailing separator.
                for (int i = 0; i < Convert.ToInt32(hashNames[key]); i++)
                {
                    patternName = patternName + key + separator;
                }
            }

            // patternName stays null only when the query returned no rows, and that case returns
            // an empty string.
            if (patternName != null)
            {
                // Cuts the last two characters off the joined string; with separator ", " the
                // accumulated "A, B, " becomes "A, B".
                return patternName.Remove(patternName.Length - 2);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Moves one process participant up or down in the display order. All inputs come from the
        /// request: process, current DISP_ORDER, number of positions (default 1) and ACTION.
        /// </summary>
        public static void ReorderProcessParticipants(PageController pageController)
        {
            // ID_PROCESS and DISP_ORDER fall back to -1 when absent, and NB_POSITION falls back to
            // a one-position move.
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int dispOrder = pageController.GetInt32HttpParameter("DISP_ORDER", -1);
            int step = pageController.GetInt32HttpParameter("NB_POSITION", 1);
            string cmd = pageController.GetHttpParameter("ACTION");

            // Administrators may always reorder. Anyone else must be a process folder manager and
            // also a manager of the folder that holds the process; otherwise an error is written
            // and nothing changes.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(processId)))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }
            // This manager is created only after the rights check has passed, so denied requests
            // touch nothing beyond the folder lookup.
            var processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // A read-only process returns silently, with no error written and no order changed.
            if (processParticipantsManager.IsProcessReadOnly(processId))
            {
                return;
            }

            var filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_PROCESS", processId));

            // The same ascending DISP_ORDER sort and process filter are used both to load the rows
            // and for the move itself, so the positions the move works on match the loaded rows.
            var sortCriteria = new KeyedList { { "DISP_ORDER", "ASC" } };
            DataSet procPartDS = processParticipantsManager.GetParticipantsFromProcess(0, 0, new string[] { "ID_PROCESS", "ID_PARTICIPANT", "DISP_ORDER" }, sortCriteria, filterCriteria);

            // ACTION "INCREASE" moves the row down the list; any other value, including a missing
            // one, moves it up. The row is identified by its current DISP_ORDER and moved by step
            // positions.
            processParticipantsManager.MoveProcessParticipantsDisplayOrder(dispOrder, (cmd == "INCREASE") ? RowMoveAction.MoveDown : RowMoveAction.MoveUp, sortCriteria, filterCriteria, procPartDS, step);

            // The loaded DataSet is disposed once the move call returns.
            procPartDS.Dispose();
        }

        /// <summary>
        /// Renders a standalone help dialog page in two parts: the user fields a supervisor scope
        /// query can use, then the macros it accepts. Field and macro names are written as fixed
        /// text, and only their descriptions and the headers come from localized labels.
        /// </summary>
        public static void SupervisorScopeQueryHelp(PageController pageController)
        {
            pageController.BuildHtmlHeader(pageController.GetLabel("SupervisorScopeQueryHelpPageTitle"), false, false, true, "HTML 5", false, true, true, "");
            pageController.Write("<script type=\"text/javascript\">");
            // When the parent window exposes $WFD_PARTICIPANT_LVL2, its dialog title is set to the
            // same localized page title.
            pageController.Write("  if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("SupervisorScopeQueryHelpPageTitle") + "\"); } ");
            pageController.Write("</script>");

            pageController.Write("<body class=\"AdminDialogPage QueryHelp\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

            // The header table holds only the two column captions; the rows sit in the following
            // ContentBody table.
            pageController.Write("<table class=\"ContentHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpMacrosPanelHeaderAvailableFields") + "</span></td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpMacrosPanelHeaderDefinition") + "</span></td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentBody\"  cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%\">");
            pageController.Write("<tr class=\"Row\">");
            // Each row pairs a fixed field name with its localized description; the field list
            // runs from LASTNAME through COUNTRY.
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">LASTNAME</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyLastName") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">FIRSTNAME</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyFirstName") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMAIL</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyEmail") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PHONE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyTelephone") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">MOBILE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyMobile") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PAGER</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyPager") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">FAX</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyFax") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">OFFICE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyOffice") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">DEPARTMENT</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyDepartment") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">COMPANY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyCompany") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">JOBTITLE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyJobTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PERSONALTITLE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyPersonalTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMPLOYEENUMBER</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyEmployeeNumber") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMPLOYEETYPE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyEmployeeType") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">POSTALADDRESS</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyPostalAddress") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">POSTALCODE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyZipCode") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">CITY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyCity") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">STATE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyState") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">COUNTRY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyCountry") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");


            // Second header, with a top margin to separate the macros section from the fields
            // section above.
            pageController.Write("<table class=\"ContentHeader\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;margin-top:25px;\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpMacrosPanelHeaderAvailableMacros") + "</span></td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpMacrosPanelHeaderDefinition") + "</span></td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentBody\"  cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%\">");
            pageController.Write("<tr class=\"Row\">");
            // Macro syntax is written literally with its braces and argument placeholder, such as
            // {ISMEMBER(groupname)}, followed by the localized meaning.
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">{ISMEMBER(groupname)}</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyIsGroupMember") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">{ISMANAGER(username)}</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyIsManager") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">{ISSTAFFMEMBER(username)}</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("SupervisorScopeQueryHelpFormBodyIsStaffMember") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");


            // Closes the page's remaining markup after the macros table, ending with the div, body
            // and html closing tags.
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");

            pageController.Write("</div>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Validates a supervisor scope query sent in the request and reports the outcome as an
        /// alert. The CSRF token check runs first, so an invalid token writes only a security
        /// alert, before any parameter is read or any header is built.
        /// </summary>
        public static void CheckSupervisorScopeQuery(PageController pageController)
        {
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteAlert("Security CSRF Detection: The DalviVio CSRF token is missing or invalid!");
                return;
            }

            // Read with an empty-string default, so a missing parameter takes the same path as an
            // empty one below.
            string dataSourceQuery = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);

            // The header and the dialog.js script reference are written before the empty-query
            // check, so even an empty request gets a page with the script loaded.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFormDesignPageTitle"), false, true, true, "HTML 5", false, true, true, "");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            // An empty query ends the response with no alert and no validation.
            if (string.IsNullOrEmpty(dataSourceQuery))
            {
                return;
            }

            pageController.Write("<script type=\"text/javascript\">");
            // The alert override call is emitted only when the grandparent window has
            // $WFD_PARTICIPANT; otherwise the alert written below is output without it.
            pageController.Write("  if(window.parent.parent.$WFD_PARTICIPANT != null) { overideAlertWithJQueryDialog(); } ");
            pageController.Write("</script>");

            ParticipantsManager participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The query text is handed to the participants manager for validation; either way one
            // alert is written, using a localized message with an error or message dialog title.
            if (!participantsManager.IsProcessSupervisorScopeQueryValid(dataSourceQuery))
            {
                pageController.WriteAlert(pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"), pageController.GetLabel("ProcessWorkflowDesignTitleDialogError"));
            }
            else
            {
                pageController.WriteAlert(pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertValidDataSourceQuery"), pageController.GetLabel("ProcessWorkflowDesignTitleDialogMessage"));
            }
        }

        /// <summary>
        /// Supervisor rights as distinct powers of two, so they can be combined bitwise:
        /// ReassignAction with ViewStatistic gives 1 | 4 = 5, and testing a combined value with
        /// &amp; 2 checks for CancelRequest.
        /// </summary>
        private enum SupervisorRights
        {
            ReassignAction = 1,
            CancelRequest = 2,
            ViewStatistic = 4,
        }
    }
}
