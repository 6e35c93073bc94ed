/*
 * Renders the administration page that lists globally scoped participants, writing all HTML and
 * script through the page controller. ShowList reads the sort, paging and filter parameters and
 * stops at once for non-administrators. It then counts the matching participants with
 * ParticipantsManager and writes one of two bodies: an empty, header-only list, or a form with one
 * row per participant. Each row gets a checkbox, enabled only when deletion is allowed, plus an
 * edit link, a shortened description, a utilization total and a user count. Deleting posts
 * FORM_SELECTION back as PARTICIPANT_SAVE after a confirmation that uses the dialog set up by the
 * trailing script.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ParticipantPages
	{
		/// <summary>
		/// Writes the whole response for the participant list. On any failure it writes an error
		/// message and returns, so the HTML already written (from the header onwards) stays in the
		/// output.
		/// </summary>
		public static void ShowList(PageController pageController)
		{
			// participantsCount chooses between the empty and the populated branch.
			// selectableParticipantsCount counts rows with an enabled checkbox, so the select-all
			// box can be disabled when it stays at zero.
			int participantsCount = 0;
            int selectableParticipantsCount = 0;
            // row is the zero-based index used in each row id ("line0", "line1", ...) and passed
            // to enableDeleteButton. isShadowRow flips before every row, so the first row is
            // AltRow, the second Row, and so on.
            int row = 0;
            bool isShadowRow = false;

			// The token is created here but only registered as the WFGEN_CSRF_TOKEN hidden field
			// once ShowHeader has succeeded.
			string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken(createDalviVioCsrfToken: true);

            // The defaults are: sort by NAME ascending, page 1, filter on the NAME column with an
            // empty value.
            string sortBy = pageController.GetHttpParameter("SORTBY", "NAME");
            string order = pageController.GetHttpParameter("ORDER", "ASC");
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string filterField = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);

            // The filter field is used as a column name, so only plain identifiers are accepted.
            if (!Regex.IsMatch(filterField ?? string.Empty, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                filterField = "NAME";
            }

            // First, check if the user is an administrator.
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
                // Non-administrators get only this error; no page header or list is written.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			// The same criteria collection feeds both the count and the fetch, so the counter
			// shown agrees with the rows listed.
			ParticipantsManager participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
			// With a value, the criterion compares UPPER(column) to the upper-cased value using
			// LIKE, which makes it case-insensitive: a filter of "ab" on NAME becomes UPPER(NAME)
			// LIKE "AB". With a null value, a LIKE criterion with a null value is added instead.
			filterCriteriaCollection.Add(filterValue != null ? new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.LIKE) : new FilterCriteria(filterField, null, ComparisonOperators.LIKE));
			// Only participants whose GLOBAL_SCOPE column equals "Y" are counted or listed.
			filterCriteriaCollection.Add(new FilterCriteria("GLOBAL_SCOPE", "Y", ComparisonOperators.Equal));

			pageController.BuildHtmlHeader(pageController.GetLabel("ParticipantPageTitle"), false, false, false, "HTML 5", true, true, true, "");

            // The version is appended as a query string, so a new Version gives the dialog script
            // and stylesheet new URLs.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			pageController.Write("<script type=\"text/javascript\">");
            
			// The function switches the form's hidden QUERY from PARTICIPANT_LIST to
			// PARTICIPANT_SAVE and sets MULTI_DEL_REQUEST to Y. It then submits through
			// submitFormJQuery with a confirmation message and title. Both labels go through
			// FormatUnicodeStringToHexa before being placed inside the single-quoted literals.
			pageController.Write("function deleteSelectedParticipants()");
			pageController.Write("{");
			pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'PARTICIPANT_SAVE';");
			pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
			pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
			pageController.Write("}");

			pageController.Write("</script>");
			pageController.Write("</head>");

			// Write the page header (the main title bar).
			try
			{
				// write the page header.
				ShowHeader(pageController, "LIST", true);
				pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
			}
			catch (AdministrationException ex)
			{
                // An AdministrationException shows only its message; the general case below also
                // passes the exception object to WriteErrorMessage.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message);
				return;
			}
			catch (Exception e)
			{
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
				return;
			}
			// Getting data to show : 
			try
			{
				// If counting fails, the page ends with an execution error before any list markup
				// is written.
				participantsCount = participantsManager.CountParticipants(filterCriteriaCollection);
			}
			catch (Exception ex)
			{
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), ex);
				return;
			}
			// With no matches the page omits the delete button and the form, disables the
			// select-all box, and writes only the column headers.
			if (participantsCount == 0)
			{
				// Write the Menu with a "Refresh List" button with a counter : 0 participant found
				pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">"); // BEGIN MENU TABLE
				pageController.Write("<tr class=\"Row\">");
                // The new-participant button posts FORM_FILTER with QUERY set to PARTICIPANT_FORM
                // and ID_PARTICIPANT set to -1.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='PARTICIPANT_FORM';document.getElementById('FORM_FILTER').ID_PARTICIPANT.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ParticipantMenuNewParticipant") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='PARTICIPANT_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ParticipantMenuRefreshParticipantsList") + "\"/></td>");
				// The counter uses the label ending in _0 directly rather than GetCountedLabel.
				pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetLabel("ParticipantListHeaderParticipantsFound_0") + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>"); // END MENU TABLE
                pageController.Write("<section>");
                pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
				pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr>");
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\" />");
                pageController.Write("</div>");
                pageController.Write("</th>");
                // NAME and DESCRIPTION receive the current order and sort key, while UTILIZATION
                // and USERS receive null for both, plus the Numeric style.
                pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("ParticipantListBodyCellHeaderName"), "350px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("ParticipantListBodyCellHeaderDescription"), "350px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("UTILIZATION", pageController.GetLabel("ParticipantListBodyCellHeaderUtilization"), "100px", null, null, "Numeric");
                pageController.ShowListCellHeaderHome("USERS", pageController.GetLabel("ParticipantListBodyCellHeaderUsers"), "100px", null, null, "Numeric");
				pageController.Write("</tr>");
				pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</section>");
            }
			else // we found some participants, let's write the list
			{
				// Write the menu bar :
				pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">"); // BEGIN MENU TABLE
				pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='PARTICIPANT_FORM';document.getElementById('FORM_FILTER').ID_PARTICIPANT.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ParticipantMenuNewParticipant") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='PARTICIPANT_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ParticipantMenuRefreshParticipantsList") + "\"/></td>");
				// Get the participants :
				KeyedList sortList = new KeyedList();
				// The sort list holds a single entry, mapping the column sortBy to the direction
				// order (for example NAME to ASC).
				sortList.Add(sortBy, order); // put the 2 sorting keys in the sorting list
				DataSet participants;
				try
				{
					// NB_UTIL_PROCESS and FOLDER_PERM are requested so they can be summed into
					// each row's utilization count.
					participants = participantsManager.GetParticipants(0, 0, new string[] { "ID_PARTICIPANT", "NAME", "DESCRIPTION", "NB_UTIL_PROCESS", "FOLDER_PERM" }, sortList, filterCriteriaCollection);
				}
				catch (Exception ex)
				{
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}
                // The delete button is written disabled and only after the fetch has succeeded;
                // the row checkboxes call enableDeleteButton to change its state.
                pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" id=\"listDeleteBtn\" disabled=\"disabled\" onclick=\"deleteSelectedParticipants()\" value=\"" + pageController.GetLabel("ParticipantListHeaderDelete") + "\"/></td>");
				// GetCountedLabel chooses the counter text from participantsCount.
				pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("ParticipantListHeaderParticipantsFound", participantsCount) + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>"); // END MENU TABLE
                pageController.Write("<section>");

                pageController.Write("<div id=\"participantList\" class=\"DynamicListWrapper\">");
                
                // The form posts back to ScriptPath. The hidden fields registered next carry the
                // query, filter, page and sort state, so a post re-renders the same view.
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", "PARTICIPANT_LIST");
				pageController.RegisterHiddenField("FILTER_FIELD", filterField);						// to ensure a proper display after a form submit
				pageController.RegisterHiddenField("FILTER_VALUE", filterValue);						// some useful parameters are registered
				pageController.RegisterHiddenField("MULTI_DEL_REQUEST", string.Empty);                  // used for the multi delete request
				pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
				pageController.RegisterHiddenField("SORTBY", sortBy);
				pageController.RegisterHiddenField("ORDER", order);
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">"); // BEGIN DATA LIST
                pageController.Write("<thead>");                
				// Write cell header line :
				pageController.Write("<tr>");
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
				pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\">");
                pageController.Write("</div>");
                pageController.Write("</th>");
                pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("ParticipantListBodyCellHeaderName"), "350px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("ParticipantListBodyCellHeaderDescription"), "350px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("UTILIZATION", pageController.GetLabel("ParticipantListBodyCellHeaderUtilization"), "100px", null, null, "Numeric");
                pageController.ShowListCellHeaderHome("USERS", pageController.GetLabel("ParticipantListBodyCellHeaderUsers"), "100px", null, null, "Numeric");
				pageController.Write("</tr>");
                pageController.Write("</thead>");
                pageController.Write("<tbody>"); //BEGIN DATA LIST                
				// Rows are enumerated from the default view of the first table in the order it
				// returns them.
				IEnumerator enumerator = participants.Tables[0].DefaultView.GetEnumerator();
				while (enumerator.MoveNext())
				{
					DataRowView drv = (DataRowView)enumerator.Current;
					// A missing id reads as -1, and missing counts read as 0.
					int participantId = DataAccess.GetInt32FieldValue(drv, "ID_PARTICIPANT", -1);
					string participantName = DataAccess.GetStringFieldValue(drv, "NAME");
					string participantDescription = DataAccess.GetStringFieldValue(drv, "DESCRIPTION");
					// Utilization is the sum of process uses and folder permissions: for example,
					// 3 processes and 2 folder permissions display as 5.
					int utilizationCount = DataAccess.GetInt32FieldValue(drv, "NB_UTIL_PROCESS", 0) + DataAccess.GetInt32FieldValue(drv, "FOLDER_PERM", 0);
					int userCount = participantsManager.CountUsersFromParticipant(participantId);
					isShadowRow = isShadowRow ? false : true;
					pageController.Write("<tr class=\"" + (isShadowRow ? "AltRow" : "Row") + "\" id=\"line" + row.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                    pageController.Write("<td class=\"CellCheckBox\">", false);
					// Only deletable participants get an enabled checkbox. Its value is the
					// participant id, which is what the SELECTION field posts.
					if (participantsManager.IsParticipantDeletionAllowed(participantId))
					{
						selectableParticipantsCount++;
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + row.ToString() + ")\" value=\"" + participantId.ToString() + "\">", false);
					}
					else
					{
                        // A non-deletable row gets a disabled checkbox with no value or onclick,
                        // so it cannot be selected.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
					}
					pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText\">", false);
                    // The name is HTML-encoded both in the tooltip and in the link text. The link
                    // passes the id to edit() together with FORM_FILTER and its ID_PARTICIPANT
                    // field.
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(participantName) + "\" href=\"javascript:{edit('PARTICIPANT_FORM'," + participantId.ToString() + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_PARTICIPANT)}\">" + pageController.Server.HtmlEncode(participantName) + "</a>", false);
					pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText\">", false);
                    // The visible description is cut by Ellipses to 40, while the full encoded
                    // description stays in the title tooltip.
                    pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(participantDescription) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(participantDescription, 40)) + "</span>", false);
					pageController.Write("</td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    pageController.Write("<span class=\"Label\">" + utilizationCount.ToString() + "&nbsp;</span>", false);
					pageController.Write("</td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // A participant with zero users is shown with WarningLabel instead of Label.
                    pageController.Write("<span " + (userCount != 0 ? "class=\"Label\"" : "class=\"WarningLabel\"") + ">" + userCount.ToString() + "&nbsp;</span>", false);
					pageController.Write("</td>");
					// An extra empty cell ends each row after the five cells that match the header
					// columns.
					pageController.Write("<td>&nbsp;</td>");                    
					pageController.Write("</tr>");
					row++;
				}
				// The DataSet is disposed once every row has been written.
				participants.Dispose();
                pageController.Write("</tbody>");
                pageController.Write("</table>"); // END DATA LIST				
                pageController.Write("</form>");
                pageController.Write("</div>");
                pageController.Write("</section>");

                // When no row was deletable, this script disables select-all; it is written after
                // the form so the element already exists.
                if (selectableParticipantsCount == 0)
				{
					pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("  document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
					pageController.Write("</script>");
				}
			}

            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");
            pageController.Write("<script type=\"text/javascript\">");
            // These values are written as page globals. LabelsPopup holds the OK and Cancel
            // labels, hex-encoded and keyed by label name.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			pageController.Write("</script>");
            
		}
	}
}
