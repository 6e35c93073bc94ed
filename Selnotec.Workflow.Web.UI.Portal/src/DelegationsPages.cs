/*
 * Renders and processes the portal pages where a user manages their own task delegations: a
 * filtered, sorted and paged list, a handler that saves, deletes or notifies, a user calling card
 * and a delegatee picker. ShowList writes the list page, calling ShowHeader for the filter form,
 * and adds hidden forms that post QUERY=DELEGATE_SAVE into the hidden DELEGATION_FRAME iframe.
 * Save handles those posts, then writes a self-submitting form that reloads the list in
 * WFGEN_MAIN. The list state (FILTER_PROCESSID, ID_CATEGORY, ID_PROCESS_PARAM, ACTIVE, SORTBY,
 * ORDER, ABSOLUTE_PAGE) travels through hidden fields on every round trip, and DelegationsManager
 * does all database work.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Portal
{
	/// <summary>
	/// Static page handlers with no fields; each method reads its own HTTP parameters through the
	/// PageController, builds its own DelegationsManager and writes HTML straight to the
	/// controller.
	/// </summary>
	internal class DelegationsPages
	{
		/// <summary>
		/// Handles one of three actions, chosen by parameters. NOTIFY_DELEGATE=Y sends a
		/// notification for one delegation and returns without a redirect. DELETE_DELEGATE=Y
		/// deletes each owned id in a comma-separated list. Otherwise it creates or updates the
		/// single delegation in ID_DELEGATE. After a delete or save it writes a page that posts the
		/// list state back to WFGEN_MAIN. Any error message replaces that redirect page, because
		/// each error path returns before it.
		/// </summary>
		public static void Save(PageController pageController)
		{
			// These filter, sort and page values are not used by the save logic itself; they are
			// only written back into the redirect form so the list comes back as it was.
			int intFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID");
			int intFilteredCategory = pageController.GetInt32HttpParameter("ID_CATEGORY");
			int intFilteredProcessParam = pageController.GetInt32HttpParameter("ID_PROCESS_PARAM");
			bool bolIsActiveOnly = pageController.GetHttpParameter("ACTIVE") == "Y";
			// The default sort column follows PortalDisplayCodeNames: PROCESS_NAME when it is
			// true, PROCESS_DESCRIPTION otherwise. ShowHeader and ShowList use the same default,
			// so the column a user sorted by survives a save.
			string strSortKey = pageController.GetHttpParameter("SORTBY", pageController.PortalDisplayCodeNames == true ? "PROCESS_NAME": "PROCESS_DESCRIPTION");
			string strOrderBy = pageController.GetHttpParameter("ORDER", "ASC");
			// Page numbering starts at 1, which is also the default when the parameter is absent.
			int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

			//Get the browser selection
			int? intID_PROCESS = pageController.GetNullableInt32HttpParameter("ID_PROCESS");
			// A null process or participant is stored as DBNull, and ShowList shows a null value
			// with the "all processes" or "all participants" label.
			int? intID_PARTICIPANT = pageController.GetNullableInt32HttpParameter("ID_PARTICIPANT");
			// The delegatee id is always stored as given, even on an update; the delegator is
			// never taken from the request.
			int intID_USER_DELEGATEE = pageController.GetInt32HttpParameter("ID_USER_DELEGATE");
			// Both dates are read through the UTC-aware parameter reader, so the stored values are
			// the ones ShowList later turns back to local time with FormatUtcToLocal.
			DateTime? datBEGIN_DATE = pageController.GetNullableUtcHttpParameter("BEGIN_DATE");
			DateTime? datEND_DATE = pageController.GetNullableUtcHttpParameter("END_DATE");
			// The end date is pushed to the last second of its day so the whole end day is
			// covered: a value parsed as 00:00:00 becomes 23:59:59 on the same day. The hours are
			// added to whatever time the parser returns.
			if (datEND_DATE.HasValue)
				datEND_DATE = datEND_DATE.Value.AddHours(23).AddMinutes(59).AddSeconds(59);

			// Both flags count only when the parameter is exactly "Y"; any other value, or no
			// value, means false.
			bool bolDeleteDelegate = pageController.GetHttpParameter("DELETE_DELEGATE") == "Y";
			bool bolNotifyDelegatee = pageController.GetHttpParameter("NOTIFY_DELEGATE") == "Y";

			// Defaults used when the matching branch below does not read ID_DELEGATE: an empty
			// list for a save, and -1 for a delete.
			string strID_DELEGATE_LIST = string.Empty;
			int intID_DELEGATE = -1;

			// ID_DELEGATE is read in two shapes: a comma-separated string of ids for a delete, a
			// single integer otherwise.
			if (bolDeleteDelegate)
			{
				strID_DELEGATE_LIST = pageController.GetHttpParameter("ID_DELEGATE", string.Empty);
			}
			else
			{
				intID_DELEGATE = pageController.GetInt32HttpParameter("ID_DELEGATE");
			}

			// Save always uses the single provider and connection string. ShowHeader,
			// ShowCallingCard and ShowDelegateeSelection instead choose the multi-database
			// constructor by license edition.
			DelegationsManager delegationsManager = new DelegationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// The notification branch is tested first, so it takes precedence over
			// DELETE_DELEGATE. In that case ID_DELEGATE was not read as an integer and is still
			// -1.
			if (bolNotifyDelegatee)
			{
				// Security: a userid cannot delegate if he is not the delegate owner
				if (!delegationsManager.IsDelegationOwner(intID_DELEGATE, pageController.CurrentUserIdentity.UserId))
				{
					//Do not show an error message, as we are in an IFRAME that will disappear as soon as the notification is done
					return;
				}

				// The notifications manager is built from the portal settings and the current
				// identity. Its third argument is null here.
				NotificationsManager notificationsManager = new NotificationsManager(pageController.Settings, pageController.CurrentUserIdentity, null);
				// The method returns right after sending, so no redirect page is written and the
				// list in the main frame is not reloaded.
				notificationsManager.SendDelegationNotification(intID_DELEGATE);
				return;
			}

			else if (bolDeleteDelegate)
			{
				// All deletions run in one try block. A failure on any id stops the loop, and
				// deletions already done stay done.
				try
				{
					//Test the existence of the delegate to be sure the delegate has not been already deleted
					foreach(string strDelegateId in strID_DELEGATE_LIST.Split(','))
					{
						// Each entry goes through int.Parse. Splitting an empty list gives one
						// empty entry, and any non-numeric entry throws FormatException, which the
						// catch below reports. Ids the current user does not own are skipped
						// silently.
						if (!delegationsManager.IsDelegationOwner(int.Parse(strDelegateId), pageController.CurrentUserIdentity.UserId))
						{
							//Do not show an error message, as we are in an IFRAME that will disapear as soon as the notification is done
							continue;
						}
						// The id is parsed a second time for the delete; the same text produced
						// the owner check above, so both calls use the same number.
						delegationsManager.DeleteDelegation(int.Parse(strDelegateId));
					}
				}
				catch (Exception e)
				{
					// The error is written with the exception and the method returns, so the list
					// reload below does not happen.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
					return;
				}
			}
			else
			{
				// The save path runs in order: uniqueness check, load, ownership or deleted check,
				// field assignment, then persist. Each check writes its own error and returns
				// before any row is changed.
				try
				{
					// Check if there is already a delegate defined for the same rule
					if (delegationsManager.IsDelegationExists(intID_DELEGATE, intID_PROCESS, intID_PARTICIPANT, pageController.CurrentUserIdentity.UserId, intID_USER_DELEGATEE, datBEGIN_DATE, datEND_DATE))
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionNotUniqueDelegation"));
						return;
					}

					// For a new delegation the id is -1. The code expects the WFDELEGATE table to
					// come back with no rows, so that NewRow can build a row with its schema.
					DataSet objDataSet = delegationsManager.GetDelegation(intID_DELEGATE);
					DataRow objDataRow;

					// One or more rows means an existing delegation, which may be edited only by
					// its owner.
					if (objDataSet.Tables["WFDELEGATE"].Rows.Count > 0)
					{
						//Check the rights of the user to change the delegate
						if (!delegationsManager.IsDelegationOwner(intID_DELEGATE, pageController.CurrentUserIdentity.UserId))
						{
							// Unlike the delete loop, an unauthorised update is reported to the
							// user, in the frame the form posted to.
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionDelegationUnauthorizedAccess"));
							return;
						}
						//Update the existing item
						objDataRow = objDataSet.Tables["WFDELEGATE"].Rows[0];
					}
					else
					{
						// With no row found, a positive id means the delegation existed when the
						// list was drawn but is gone now. An id of 0 or below means a new one is
						// being created.
						if (intID_DELEGATE > 0)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionDeleted"));
							return;
						}
						//Create a new item
						objDataRow = objDataSet.Tables["WFDELEGATE"].NewRow();
						// A new row gets its key from the manager before any other field is set.
						objDataRow["ID_DELEGATE"] = delegationsManager.GetNewDelegationIdentifier();
					}

					// The casts to object are needed because int? and DBNull have no common type
					// for the conditional operator. A missing value is written as DBNull.
					objDataRow["ID_PROCESS"] = (intID_PROCESS.HasValue ? (object) intID_PROCESS : DBNull.Value);
					objDataRow["ID_PARTICIPANT"] = (intID_PARTICIPANT.HasValue ? (object) intID_PARTICIPANT : DBNull.Value);
					// The owner is always the signed-in user, so a saved delegation can only
					// belong to the person saving it.
					objDataRow["ID_USER"] = pageController.CurrentUserIdentity.UserId;
					objDataRow["ID_USER_DELEGATE"] = intID_USER_DELEGATEE;
					objDataRow["DATE_BEGIN"] = (datBEGIN_DATE.HasValue ? (object) datBEGIN_DATE : DBNull.Value);
					objDataRow["DATE_END"] = (datEND_DATE.HasValue ? (object) datEND_DATE : DBNull.Value);

					// A new row from NewRow is not in the table until added. An existing row is
					// already there and was edited in place, so only the empty-table case adds.
					if (objDataSet.Tables["WFDELEGATE"].Rows.Count == 0)
					{
						//Add Row
						objDataSet.Tables["WFDELEGATE"].Rows.Add(objDataRow);
					}

					//To save modifications
					delegationsManager.CreateOrUpdateDelegation(objDataSet);
				}
				catch (Exception e)
				{
					// Any database or conversion failure during the save is reported with the
					// exception, and the redirect is skipped.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
					return;
				}
			}
			//Refresh without posting results
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);
			pageController.Write("<body>");
			// The form targets WFGEN_MAIN, so the post runs in the main window rather than in
			// DELEGATION_FRAME.
			pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
			pageController.RegisterHiddenField("QUERY", "DELEGATE_LIST");
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_CATEGORY", intFilteredCategory);
			pageController.RegisterHiddenField("ID_PROCESS_PARAM", intFilteredProcessParam);
			// ACTIVE is written back as "Y" or empty, matching the exact "Y" test used when it is
			// read.
			pageController.RegisterHiddenField("ACTIVE", (bolIsActiveOnly ? "Y" : string.Empty));
			pageController.RegisterHiddenField("SORTBY", strSortKey);
			pageController.RegisterHiddenField("ORDER", strOrderBy);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
			pageController.Write("</form>");
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  jQuery(function() {");
			// The form is submitted from the jQuery ready handler, after the page and the form are
			// in the DOM.
			pageController.Write("    document.getElementById('FORM_REDIR').submit();");
			pageController.Write("  });");
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Writes the page title and the FORM_FILTER form with its category, process and
		/// active-only controls. It is private and called only from ShowList, whose sortBy script
		/// and paging also submit this form.
		/// </summary>
		private static void ShowHeader(PageController pageController)
		{
			int intFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID");
			int intFilteredCategory = pageController.GetInt32HttpParameter("ID_CATEGORY");
			int intFilteredProcessParam = pageController.GetInt32HttpParameter("ID_PROCESS_PARAM");
			// ACTIVE wins when present; otherwise the DELEGATE_STATE parameter decides. Either
			// way, only the exact value "Y" turns the filter on.
			bool bolIsActiveOnly = pageController.GetHttpParameter("ACTIVE", pageController.GetHttpParameter("DELEGATE_STATE")) == "Y";
			string strSortKey = pageController.GetHttpParameter("SORTBY", pageController.PortalDisplayCodeNames == true ? "PROCESS_NAME": "PROCESS_DESCRIPTION");
			string strOrderBy = pageController.GetHttpParameter("ORDER", "ASC");
			int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

			//Title
			pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("PortalDelegationListHeaderTitle") + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			
			//Tools
			pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">");
			pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// The filter form posts back to the same script. The fields below are added inside the
			// row, before the filter cells.
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			
			// Only values without a visible control go into hidden fields here. ID_CATEGORY,
			// ID_PROCESS_PARAM and ACTIVE are posted by the select and checkbox below.
			pageController.RegisterHiddenField("QUERY", "DELEGATE_LIST");
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("SORTBY", strSortKey);
			pageController.RegisterHiddenField("ORDER", strOrderBy);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);

			DelegationsManager delegationsManager;
			// The Full and Unlimited editions get the multi-database manager, built with the
			// provider and connection string lists and the distributed-delegations flag. A null
			// license or any other edition falls back to the single database.
			if (pageController.LicenseProperties != null && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.Full || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Unlimited ) )
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceDelegations);
			else
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalDelegationListHeaderTitleCategoryFilter") + "</span></td>");
			//Categories
			pageController.Write("<td class=\"CellValue\">", false);
			pageController.Write("<select class=\"Select\" id=\"ID_CATEGORY\" name=\"ID_CATEGORY\" style=\"width: 300px;\">", false);
			// The empty "all" option is selected when the category filter is -1, which the code
			// treats as no category filter.
			pageController.Write("<option value=\"\" " + (intFilteredCategory == -1 ? " selected=\"selected\"" : string.Empty) + ">" + pageController.GetLabel("PortalDelegationListHeaderTitleCategoryFilterAll") + "</option>", false);
			// The same column, NAME or DESCRIPTION by PortalDisplayCodeNames, is used both to sort
			// the categories ascending and as the option text. ID_CATEGORY is the option value.
			pageController.BuildSelectOptions(delegationsManager.GetCategories(new KeyedList { { pageController.PortalDisplayCodeNames == true ? "NAME" : "DESCRIPTION", "ASC" } }).Tables[0], "ID_CATEGORY", pageController.PortalDisplayCodeNames == true ? "NAME" : "DESCRIPTION", intFilteredCategory);
			pageController.Write("</select>", false);
			pageController.Write("</td>");

			// The process dropdown appears only when no fixed FILTER_PROCESSID came in. A fixed
			// process is instead kept in the hidden field above, and ShowList gives it priority.
			if (intFilteredProcess == -1)
			{
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalDelegationListHeaderTitleProcessFilter") + "</span></td>");
				//Processes
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<select class=\"Select\" id=\"ID_PROCESS_PARAM\" name=\"ID_PROCESS_PARAM\" style=\"width: 300px;\">", false);
				pageController.Write("<option value=\"\" " + (intFilteredProcessParam == -1 ? " selected=\"selected\"" : string.Empty) + ">" + pageController.GetLabel("PortalDelegationListHeaderTitleProcessFilterAll") + "</option>", false);
				// Only processes whose ids are keys of the user's ProcessesAsParticipant are
				// offered. They are sorted by NAME or DESCRIPTION to match what is displayed.
				pageController.BuildSelectOptions(delegationsManager.GetProcesses(
						pageController.CurrentUserIdentity.ProcessesAsParticipant.Keys, new KeyedList {{ pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION", "ASC"}}
					).Tables[0], "ID_PROCESS", pageController.PortalDisplayCodeNames == true ? "NAME" : "DESCRIPTION", intFilteredProcessParam);
				pageController.Write("</select>", false);
				pageController.Write("</td>");
			}
			
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalDelegationListHeaderTitleActiveDelegation") + "</span></td>");
			// The checkbox value "Y" matches the exact test used when ACTIVE is read back. An
			// unchecked box posts nothing, so ACTIVE falls back to DELEGATE_STATE.
			pageController.Write("<td class=\"CellValue\"><input type=\"checkbox\" class=\"CheckBox\" id=\"ACTIVE\" name=\"ACTIVE\" " + (bolIsActiveOnly ? " checked=\"checked\"" : string.Empty) + " value=\"Y\"/></td>");
		//Refresh
			pageController.Write("<td class=\"CellValue\"><input type=\"submit\" id=\"SUBMIT_BTN\" class=\"Button\" value=\"" + pageController.GetLabel("PortalDelegationHeaderTitleButtonSearch") + "\"></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</td>");
			pageController.Write("</form>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
		}

		/// <summary>
		/// Writes the full list page in a fixed order. First the head, with client script data and
		/// a refresh function. Then the header filter form, the counted and paged delegation table,
		/// and the hidden iframe and forms that the client scripts use for choosing, saving and
		/// notifying. Every error inside the list part returns early, so the elements after it are
		/// written only when the list renders.
		/// </summary>
		public static void ShowList(PageController pageController)
		{
			// The token is fetched before any output and written as the hidden field
			// WFGEN_CSRF_TOKEN once the body has started.
			string sRequestVerificationToken = pageController.GetDalviVioCsrfToken(true);
  			int intFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID");
			int intFilteredCategory = pageController.GetInt32HttpParameter("ID_CATEGORY");
			int intFilteredProcessParam = pageController.GetInt32HttpParameter("ID_PROCESS_PARAM");
			bool bolIsActiveOnly = pageController.GetHttpParameter("ACTIVE", pageController.GetHttpParameter("DELEGATE_STATE")) == "Y";
			string strSortKey = pageController.GetHttpParameter("SORTBY", pageController.PortalDisplayCodeNames == true ? "PROCESS_NAME": "PROCESS_DESCRIPTION");
			string strOrderBy = pageController.GetHttpParameter("ORDER", "ASC");
			int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

			#region HTML Header

			// The last argument names the page "delegation"; the other positional flags are passed
			// exactly as the BuildHtmlHeader overload defines them.
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", false, false, true, "delegation");
			
			//Script for dialog box
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			//Script to load values in combo
			pageController.Write("<script type=\"text/javascript\">");
			// Every server value placed inside a double-quoted JavaScript string goes through
			// StringsHelper.FormatUnicodeStringToHexa first. The labels and participant data below
			// follow the same pattern.
			pageController.Write("  var imagesFolderPath = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.ImagesFolderPath) + "\";");
			pageController.Write("  var labels = new Array();");
			pageController.Write("  labels[\"PortalDelegationListAllProcesses\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListAllProcesses"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListAllParticipants\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListAllParticipants"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListSearchUser\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListSearchUser"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListCancel"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListToDefine\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListToDefine"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListDeleteConfirmTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListDeleteConfirmTitle"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListDeleteConfirmMessage\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListDeleteConfirmMessage"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListNotifyConfirmTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListNotifyConfirmTitle"))+"\";");
			pageController.Write("  labels[\"PortalDelegationListNotifyConfirmMessage\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalDelegationListNotifyConfirmMessage"))+"\";");
			// The LabelsPopup keys differ from the label names they are filled from; the client
			// script looks them up by these keys, so renaming a key means changing that lookup
			// too.
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
			
			// sortBy sets SORTBY and chooses ORDER. It becomes DESC only when the clicked column
			// is already the sort key and the current order is not DESC; otherwise it is ASC.
			// Example: sorted by PROCESS_NAME ASC, clicking PROCESS_NAME gives DESC, clicking it
			// again gives ASC, and clicking PARTICIPANT_NAME gives ASC. It uses the ORDER and
			// SORTBY hidden fields of ShowHeader's FORM_FILTER.
			pageController.Write("function sortBy(field){");
			pageController.Write("  document.getElementById('FORM_FILTER').SORTBY.value=field;");
			pageController.Write("  if ((document.getElementById('FORM_FILTER').ORDER.value=='DESC') || (field!='" + StringsHelper.FormatUnicodeStringToHexa(strSortKey) + "')) {");
			pageController.Write("\t  document.getElementById('FORM_FILTER').ORDER.value='ASC';");
			pageController.Write("  }else{");
			pageController.Write("\t  document.getElementById('FORM_FILTER').ORDER.value='DESC';");
			pageController.Write("  }");
			pageController.Write("  document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");

			// The list queries use the single-database manager, unlike ShowHeader which may use
			// the multi-database one for its dropdowns.
			DelegationsManager delegationsManager = new DelegationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			//Participants for the addition of new delegate
			string strParticipantsProcess = "var arrProcessParticipants = [";
			// -1 means no process has been opened yet. It decides whether a previous group must be
			// closed and whether the final closing brackets are needed.
			int intLastIDprocess = -1;
			// The sort list puts the process column first so that rows of one process come
			// together. The grouping merges only adjacent rows with the same process id.
			foreach (DataRow drParticipant in delegationsManager.GetDelegableProcessParticipants(pageController.CurrentUserIdentity.UserId, null, null, null, pageController.PortalDisplayCodeNames == true ? new KeyedList { { "PROCESS_NAME", "ASC" }, { "PARTICIPANT_NAME", "ASC" } } : new KeyedList { { "PROCESS_DESCRIPTION", "ASC" }, { "PARTICIPANT_DESCRIPTION", "ASC" } }).Tables[0].Rows)
			{
				int intID_PROCESS = DataAccess.GetInt32FieldValue(drParticipant, "ID_PROCESS");
				string strPROCESS_NAME = StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(drParticipant, "PROCESS_NAME"));
				string strPROCESS_DESCRIPTION = StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(drParticipant, "PROCESS_DESCRIPTION"));
				int intID_PARTICIPANT = DataAccess.GetInt32FieldValue(drParticipant, "ID_PARTICIPANT");
				string strNAME = StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(drParticipant, "PARTICIPANT_NAME"));
				string strDESCRIPTION = StringsHelper.FormatUnicodeStringToHexa(DataAccess.GetStringFieldValue(drParticipant, "PARTICIPANT_DESCRIPTION"));
				// A new process id starts a new object whose participants array opens with this
				// row's participant; a repeated id only appends a participant.
				if (intID_PROCESS != intLastIDprocess)
				{
					// Closes the previous process's participants array and object before the next
					// one opens.
					if(intLastIDprocess != -1)
					{
						strParticipantsProcess += "] }, ";
					}
					strParticipantsProcess += string.Format("{{ id: {0}, name: '{1}', description: '{2}', ", intID_PROCESS, strPROCESS_NAME, strPROCESS_DESCRIPTION);
					strParticipantsProcess += string.Format("participants: [ {{ id: {0}, name: '{1}', description: '{2}' }}", intID_PARTICIPANT, strNAME, strDESCRIPTION);
					intLastIDprocess = intID_PROCESS;
				}
				else
				{
					strParticipantsProcess += string.Format(", {{ id: {0}, name: '{1}', description: '{2}' }}", intID_PARTICIPANT, strNAME, strDESCRIPTION);
				}
			}
			// With no rows nothing was opened, so only "];" is added and the result is an empty
			// array.
			if(intLastIDprocess != -1)
				strParticipantsProcess += "] }";
			strParticipantsProcess += "];";
			pageController.Write(strParticipantsProcess);

			pageController.Write("</script>");
			pageController.Write("</head>");
			pageController.Write("<body class=\"Portal\">");
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", sRequestVerificationToken);

			//Refresh the list from filter and user delegated changes
			string strFollowingInstructions =
				"if (document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATE.value!=lngUserDelegated) {document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='WELCOME';}" +
				"document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;" +
				"document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATE.value=lngUserDelegated;" +
				"document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserDelegated;";
			// These four fields are handed to CreateJsRefreshFunction as resetParameters, each
			// with an empty value.
			Hashtable resetParameters = new Hashtable { { "FILTER_PROCESSID", string.Empty}, { "ID_USER_DELEGATE", string.Empty}, { "ID_USER_DELEGATOR", string.Empty}, { "ABSOLUTE_PAGE", string.Empty} };
			// refreshFilter is generated with the FORM_FILTER_REFRESH_PAGE form name and the
			// WFGEN_MAIN target, along with the instructions and resetParameters above.
			Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserDelegated)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, strFollowingInstructions, null, resetParameters);

			#endregion

			#region Header
			//Header
			ShowHeader(pageController);
			#endregion
		
			#region Body
			try
			{
				// A fixed FILTER_PROCESSID wins, then the dropdown's ID_PROCESS_PARAM, and -1 in
				// both gives null, meaning no process filter. Example: FILTER_PROCESSID=-1 and
				// ID_PROCESS_PARAM=7 filter on process 7.
				int? intFilteredProcessValue = intFilteredProcess == -1 ? (intFilteredProcessParam == -1 ? (int?) null : intFilteredProcessParam) : intFilteredProcess;
				int? intFilteredCategoryParam = intFilteredCategory == -1 ? (int?) null : intFilteredCategory;
				// The count comes first so the requested page can be checked against the real
				// number of pages before any rows are fetched.
				int intCount = delegationsManager.CountDelegations(pageController.CurrentUserIdentity.UserId, intFilteredCategoryParam, intFilteredProcessValue, bolIsActiveOnly);

				//Check the abosute page requested and calculate the absolute page to display
				int intPagesCount = pageController.CountPages(intCount);
				// An out-of-range page is clamped to the last page, or to 1 when there are no
				// results. Example: page 5 of 3 pages shows page 3. The script writes the
				// corrected page into both forms so the next submit does not ask for the missing
				// page again.
				if (intAbsolutePage > intPagesCount)
				{
					intAbsolutePage = intPagesCount == 0 ? 1 : intPagesCount;
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("  jQuery(function() {");
					pageController.Write(string.Format("    $('form#FORM_FILTER_REFRESH_PAGE')[0].ABSOLUTE_PAGE.value={0};", intAbsolutePage));
					pageController.Write(string.Format("    $('form#FORM_FILTER')[0].ABSOLUTE_PAGE.value={0};",intAbsolutePage));
					pageController.Write("  });");
					pageController.Write("</script>");
				}

				//Get the list of filtered delegations
				DataSet pagedDelegations = null;
				// With no results the fetch is skipped and pagedDelegations stays null, so the row
				// loop below is skipped and only the headers are drawn.
				if(intCount > 0)
					pagedDelegations = delegationsManager.GetDelegations(pageController.CurrentUserIdentity.UserId, intFilteredCategoryParam, intFilteredProcessValue, bolIsActiveOnly, new KeyedList { {strSortKey, strOrderBy} }, intAbsolutePage, pageController.PortalListPageSize);

				//List of delegations tools
				pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				// The counter label is picked by GetCountedLabel from the total count, not from
				// the number of rows on this page.
				pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("PortalDelegationListDelegationFound",intCount) + "</span></td>");
				//Tools: Add - Refresh - Delete
				pageController.Write("<td class=\"LinksMenu\">");
				pageController.Write("<span class=\"Label\" id=\"LINK_NEW\"><a class=\"Link\" href=\"javascript:void(0);\" onclick=\"newDelegation();\">" + pageController.GetLabel("PortalDelegationListNewDelegation") + "</a></span>");
				pageController.Write("<span class=\"Label\" id=\"LINK_REFRESH\"><a class=\"Link\" href=\"javascript:void(0);\" onclick=\"$('#FORM_FILTER')[0].submit();\">" + pageController.GetLabel("PortalDelegationListRefresh") + "</a></span>");
				// The delete link starts hidden. The row checkboxes call
				// toggleDelegationListDeleteLink when clicked.
				pageController.Write("<span class=\"Label\" id=\"LINK_DELETE\" style=\"display:none;\"><a class=\"Link\" href=\"javascript:void(0);\" onclick=\"deleteDelegations();\">" + pageController.GetLabel("PortalDelegationListDelete") + "</a></span>");
				pageController.Write("</td>");

				//Show the number of pages to navigate on this journal
				if (intPagesCount < 2)
					pageController.Write("<td class=\"Paging\">&nbsp;</td>");
				else
					pageController.Paging("DELEGATE_LIST", intAbsolutePage, intPagesCount, "FORM_FILTER");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				// FORM_DELEGATION has no action or target; it only groups the row checkboxes and
				// date inputs for the client script.
				pageController.Write("<form id=\"FORM_DELEGATION\">");
				pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				//All select
				pageController.Write("<td class=\"ClickableCellHeaderCheckbox\" width=\"25px\"><input type=\"checkbox\" class=\"CheckBox\" id=\"DELEGATION_CHECK_ALL\" onclick=\"toggleDelegationListAllRowsSelection(this);\"></td>");
				// Only process and participant headers get a sort key, named by
				// PortalDisplayCodeNames as in sortBy, so only those two columns are sortable.
				pageController.ShowListColHeader(pageController.PortalDisplayCodeNames == true ? "PROCESS_NAME": "PROCESS_DESCRIPTION", pageController.GetLabel("PortalDelegationListHeaderProcess"), "220px", strOrderBy, strSortKey, "Text");
				pageController.ShowListColHeader(pageController.PortalDisplayCodeNames == true ? "PARTICIPANT_NAME": "PARTICIPANT_DESCRIPTION", pageController.GetLabel("PortalDelegationListHeaderParticipant"), "220px", strOrderBy, strSortKey, "Text");
				pageController.ShowListColHeader(null, pageController.GetLabel("PortalDelegationListHeaderDelegate"), "190px", "Text");
				pageController.ShowListColHeader(null, pageController.GetLabel("PortalDelegationListHeaderBegin"), "118px", "Date");
				pageController.ShowListColHeader(null, pageController.GetLabel("PortalDelegationListHeaderEnd"), "118px", "Date");
				pageController.ShowListColHeader(null, "&nbsp;", null, null);
				pageController.Write("</tr>");

				// intRow is a 1-based counter that suffixes each row's element ids and hidden
				// fields, such as ID_DELEGATE1 and BEGIN_DATE1. The client calls
				// openDelegateeSelection and notifyDelegatee take this number, not the delegation
				// id.
				int intRow = 0;
				// The flag flips after every row, so the first row has the plain style and the
				// second the Alternate style.
				bool oddRow = false;
				if (pagedDelegations != null)
				{
					foreach (DataRow drDelegation in pagedDelegations.Tables[0].Rows)
					{
						//Delegation list line
						intRow++;
						//Hilighted lines
						int intID_DELEGATE = DataAccess.GetInt32FieldValue(drDelegation, "ID_DELEGATE");
						int? intID_PROCESS = DataAccess.GetNullableInt32FieldValue(drDelegation, "ID_PROCESS");
						string strPROCESS_NAME = DataAccess.GetStringFieldValue(drDelegation, "PROCESS_NAME", string.Empty);
						string strPROCESS_DESCRIPTION = DataAccess.GetStringFieldValue(drDelegation, "PROCESS_DESCRIPTION", string.Empty);
						int? intID_PARTICIPANT = DataAccess.GetNullableInt32FieldValue(drDelegation, "ID_PARTICIPANT");
						string strPARTICIPANT_NAME = DataAccess.GetStringFieldValue(drDelegation, "PARTICIPANT_NAME", string.Empty);
						string strPARTICIPANT_DESCRIPTION = DataAccess.GetStringFieldValue(drDelegation, "PARTICIPANT_DESCRIPTION", string.Empty);
						int intID_USER_DELEGATE = DataAccess.GetInt32FieldValue(drDelegation, "ID_USER_DELEGATE");
						string strDELEGATEE_FIRSTNAME = DataAccess.GetStringFieldValue(drDelegation, "DELEGATEE_FIRSTNAME", string.Empty);
						string strDELEGATEE_LASTNAME = DataAccess.GetStringFieldValue(drDelegation, "DELEGATEE_LASTNAME", string.Empty);
						// DateTime.MinValue marks a missing date and is drawn as an empty input
						// box.
						DateTime datBEGIN_DATE = DataAccess.GetDateTimeFieldValue(drDelegation, "DATE_BEGIN", DateTime.MinValue);
						DateTime datEND_DATE = DataAccess.GetDateTimeFieldValue(drDelegation, "DATE_END", DateTime.MinValue);
						string strTDClassMod = oddRow ? "Alternate" : string.Empty;
						oddRow = !oddRow;
						
						pageController.Write(string.Format("<tr class=\"ListRow\" id=\"line{0}\" onmouseover=\"handleOnMouseOverDelegationListRowStyle(this);\" onmouseout=\"handleOnMouseOutDelegationListRowStyle(this);\">", intRow));
						
						//Checkbox selection
						pageController.Write("<td class=\"CellCheckbox" + strTDClassMod + "\" style=\"width: 25px;\">", false);
						// Every checkbox shares the name DELEGATION_CHECK, and its value is the
						// delegation id, so the checked boxes together give the ids to delete.
						pageController.Write(string.Format("<input class=\"CheckBox\" type=\"checkbox\" id=\"DELEGATION_CHECK\" name=\"DELEGATION_CHECK\" onclick=\"toggleDelegationListDeleteLink(this);\" value=\"{0}\">", intID_DELEGATE), false);
						pageController.Write("</td>");

						//Process
						if (intID_PROCESS == null)
						{
							pageController.Write("<td class=\"CellText" + strTDClassMod + "\"><span class=\"Label\">" + pageController.GetLabel("PortalDelegationListAllProcesses") + "</span></td>");
						}
						else
						{
							// The title attribute holds the full, encoded description, while the
							// visible text is cut to 50 characters by Ellipses and then
							// HTML-encoded.
							pageController.Write("<td class=\"CellText" + strTDClassMod + "\" ><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strPROCESS_DESCRIPTION) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(pageController.PortalDisplayCodeNames == true ? strPROCESS_NAME : strPROCESS_DESCRIPTION, 50)) + "</span></td>");
						}

						//Participant
						if (intID_PARTICIPANT == null)
						{
							pageController.Write("<td class=\"CellText" + strTDClassMod + "\"><span class=\"Label\">" + pageController.GetLabel("PortalDelegationListAllParticipants") + "</span></td>");
						}
						else
						{
							pageController.Write("<td class=\"CellText" + strTDClassMod + "\" ><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strPARTICIPANT_DESCRIPTION) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses((pageController.PortalDisplayCodeNames == true ? strPARTICIPANT_NAME : strPARTICIPANT_DESCRIPTION), 50)) + "</span></td>");
						}

						//Delegate's name
						pageController.Write(string.Format("<td class=\"CellText{0}\"><span id=\"SPAN_DELEGATE{1}\">", strTDClassMod, intRow), false);
						// With calling cards enabled the delegatee's name opens
						// openDialogCallingCard with the user id; otherwise it is plain text.
						if (pageController.PortalEnableCallingCard)
							pageController.Write("<a href=\"javascript:void(0);\" onclick=\"openDialogCallingCard(" + intID_USER_DELEGATE.ToString() + ");\" class=\"CallingCardLink\" title=\"" + pageController.GetLabel("PortalDelegationListShowCallingCard") + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", strDELEGATEE_FIRSTNAME, strDELEGATEE_LASTNAME)) + "</a>", false);
						else
							pageController.Write("<span class=\"DisabledCallingCard\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", strDELEGATEE_FIRSTNAME, strDELEGATEE_LASTNAME)) + "</span>");

						//Search user and notification commands, except for the non repudiation edition
						if (pageController.LicenseProperties != null && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Non_Repudiation)
						{
							pageController.Write(string.Format("&nbsp;<a class=\"Link SelectDelegateLink\" href=\"javascript:void(0);\" onclick=\"openDelegateeSelection({0});\">", intRow) +
				 								"<img border='0' width='16' height='16' align='absmiddle' title=\"" + pageController.GetLabel("PortalDelegationListSearchUser") + "\" src=\"" + pageController.ImagesFolderPath + "search_s.svg\"></a>", false);

							pageController.Write(string.Format("&nbsp;<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"notifyDelegatee({0});\">", intRow) +
				 								"<img class=\"Icon Email\" border='0' width='16' height='16' align='absmiddle' title=\"" + pageController.GetLabel("PortalDelegationListNotification") + "\" src=\"" + pageController.ImagesFolderPath + "email.svg\"></a>");
						}
	
						pageController.Write("</span>", false);
						pageController.Write("</td>");

						// Each row's ids are stored in hidden fields with the row number as
						// suffix. A null process or participant is passed on as a nullable value.
						pageController.RegisterHiddenField("ID_DELEGATE" + intRow.ToString(), intID_DELEGATE);
						pageController.RegisterHiddenField("ID_PROCESS" + intRow.ToString(), intID_PROCESS);
						pageController.RegisterHiddenField("ID_PARTICIPANT" + intRow.ToString(), intID_PARTICIPANT);
						pageController.RegisterHiddenField("ID_USER_DELEGATE" + intRow.ToString(), intID_USER_DELEGATE);

						//Date begin
						pageController.Write("<td class=\"CellDate" + strTDClassMod + "\">", false);
						// Stored UTC dates are shown in local time with the short date pattern,
						// and the input allows at most 13 characters.
						pageController.Write("<input type=\"text\" class=\"InputText inputDate beginDate\" maxlength=\"13\" style=\"width:80px;\" id=\"BEGIN_DATE" + intRow.ToString() + "\" name=\"BEGIN_DATE" + intRow.ToString() + "\" value=\"" + ((datBEGIN_DATE != DateTime.MinValue) ? pageController.FormatUtcToLocal(datBEGIN_DATE, pageController.DateTimeFormat.ShortDatePattern) : string.Empty) + "\">", false);
						pageController.Write("</td>");

						//Date end
						pageController.Write("<td class=\"CellDate" + strTDClassMod + "\">", false);
						pageController.Write("<input type=\"text\" class=\"InputText inputDate endDate\" maxlength=\"13\" style=\"width:80px;\" id=\"END_DATE" + intRow.ToString() + "\" name=\"END_DATE" + intRow.ToString() + "\" value=\"" + ((datEND_DATE != DateTime.MinValue) ? pageController.FormatUtcToLocal(datEND_DATE, pageController.DateTimeFormat.ShortDatePattern) : "") + "\">", false);
						pageController.Write("</td>");

						pageController.Write("<td class=\"CellText" + strTDClassMod + "\">&nbsp;</td>");
						pageController.Write("</tr>");
					}
				}
				// The table and FORM_DELEGATION close after the loop, whether or not any rows were
				// written.
				pageController.Write("</table>");
				pageController.Write("</form>");

				//List of delegations tools
				pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				//Show the number of pages to navigate on this journal
				if (intPagesCount < 2)
					pageController.Write("<td class=\"Paging\"></td>");
				else
					pageController.Paging("DELEGATE_LIST", intAbsolutePage, intPagesCount, "FORM_FILTER");
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}
			catch (Exception e)
			{
				// An error here returns before the iframe, the hidden forms, the dialog divs and
				// the closing tags are written.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}
			#endregion

			//Inline frame to save the delegation
			pageController.Write("<iframe name=\"DELEGATION_FRAME\" id=\"DELEGATION_FRAME\" style=\"width:100%;height:0%;border:0px\" scrolling=\"no\" src=\"about:blank\"></iframe>");

			//Form to choose a new delegate
			pageController.Write("<form id=\"FORM_DELEGATE_CHOOSE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" target=\"ListWin\">", false);
			// FORM_DELEGATE_CHOOSE starts with empty fields and posts QUERY=DELEGATE_CHOOSE into a
			// window named ListWin.
			pageController.RegisterHiddenField("QUERY", "DELEGATE_CHOOSE");
			pageController.RegisterHiddenField("CTRL_NAME", string.Empty);
			pageController.RegisterHiddenField("SPAN_NAME_DELETE", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", string.Empty);
			pageController.RegisterHiddenField("CTRL_ID_DELEGATE", string.Empty);
			pageController.Write("</form>");

			//Form to save the delegation
			pageController.Write("<form id=\"FORM_DELEGATE_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" target=\"DELEGATION_FRAME\">", false);
			// FORM_DELEGATE_SAVE posts into DELEGATION_FRAME. Its fields are the ones Save reads,
			// and the filter fields carry the current list state so Save's redirect restores it.
			pageController.RegisterHiddenField("QUERY", "DELEGATE_SAVE");
			pageController.RegisterHiddenField("ID_DELEGATE", string.Empty);
			pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT", string.Empty);
			pageController.RegisterHiddenField("ID_USER_DELEGATE", string.Empty);
			pageController.RegisterHiddenField("BEGIN_DATE", string.Empty);
			pageController.RegisterHiddenField("END_DATE", string.Empty);
			pageController.RegisterHiddenField("DELETE_DELEGATE", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_CATEGORY", intFilteredCategory);
			pageController.RegisterHiddenField("ID_PROCESS_PARAM", intFilteredProcessParam);
			pageController.RegisterHiddenField("ACTIVE", (bolIsActiveOnly ? "Y" : string.Empty));
			pageController.RegisterHiddenField("SORTBY", strSortKey);
			pageController.RegisterHiddenField("ORDER", strOrderBy);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
			pageController.Write("</form>");

			//Form to notify the delegatee
			pageController.Write("<form id=\"FORM_NOTIFICATION\" method=\"post\" action=\"" + pageController.ScriptPath + "\" target=\"DELEGATION_FRAME\">", false);
			// The notification form reuses QUERY=DELEGATE_SAVE with NOTIFY_DELEGATE=Y, so Save
			// takes its notification branch, which writes no redirect.
			pageController.RegisterHiddenField("QUERY", "DELEGATE_SAVE");
			pageController.RegisterHiddenField("ID_DELEGATE", string.Empty);
			pageController.RegisterHiddenField("NOTIFY_DELEGATE", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
			pageController.RegisterHiddenField("ID_CATEGORY", intFilteredCategory);
			pageController.RegisterHiddenField("ID_PROCESS_PARAM", intFilteredProcessParam);
			pageController.RegisterHiddenField("ACTIVE", (bolIsActiveOnly ? "Y" : string.Empty));
			pageController.RegisterHiddenField("SORTBY", strSortKey);
			pageController.RegisterHiddenField("ORDER", strOrderBy);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
			pageController.Write("</form>");


			//DIV for the 2nd level of dialog boxes
			pageController.Write("<div id=\"WFD_DELEGATIONLIST_LVL2\" style=\"display: none;\"></div>");
			//Div for alert box
			pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\"></div>");
			//Div for confirm box
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\"></div>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Shows the contact details of the user in ID_USER. It writes an error instead when
		/// calling cards are disabled or no user row is found. With INLINE=Y only the name and
		/// details tables are written, without head, body or close button.
		/// </summary>
		public static void ShowCallingCard(PageController pageController)
		{
			int intID_USER = pageController.GetInt32HttpParameter("ID_USER");
			bool bolIsInline = (pageController.GetHttpParameter("INLINE") == "Y");
		
			//Check if Calling Cards are enabled
			if (!pageController.PortalEnableCallingCard)
			{
				// The setting is checked before any database access, so a disabled portal never
				// reads user data.
				pageController.WriteErrorMessage(pageController.GetLabel("ShowCallingCardErrorTitle"), pageController.GetLabel("ShowCallingCardErrorNoAccess"));
				return;
			}

			string strPageTitle = pageController.GetLabel("ShowCallingCardTitle");

			//Calling card values
			string strFIRSTNAME;
			string strLASTNAME;
			string strEMAIL;
			string strPHONE;
			string strMOBILE;
			string strFAX;
			string strJOBTITLE;
			string strOFFICE;
			string strDEPARTMENT;
			string strCOMPANY;
			string strPOSTALADDRESS;
			string strPOSTALCODE;
			string strCITY;
			string strCOUNTRY;
				
			DelegationsManager delegationsManager;
			// Same edition test as ShowHeader: Full or Unlimited reads through the multi-database
			// manager, and anything else, including a null license, uses the single database.
			if (pageController.LicenseProperties != null && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.Full || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Unlimited ) )
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceDelegations);
			else
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// Only these columns are requested, and they are read back from the USERS table by the
			// same names.
			DataSet pendingData = delegationsManager.GetUser(intID_USER, new string[] { "FIRSTNAME", "LASTNAME", "EMAIL", "PHONE", "MOBILE", "FAX", "JOBTITLE", "OFFICE", "DEPARTMENT", "COMPANY", "POSTALADDRESS", "POSTALCODE", "CITY", "COUNTRY" });
			// Only the first matching row is used; with none the card shows a not-found error and
			// stops.
			if (pendingData.Tables["USERS"].Rows.Count > 0)
			{
				DataRow drUser = pendingData.Tables["USERS"].Rows[0];
				strFIRSTNAME = DataAccess.GetStringFieldValue(drUser,"FIRSTNAME");
				strLASTNAME = DataAccess.GetStringFieldValue(drUser,"LASTNAME");
				strEMAIL = DataAccess.GetStringFieldValue(drUser, "EMAIL");
				strPHONE = DataAccess.GetStringFieldValue(drUser, "PHONE");
				strMOBILE = DataAccess.GetStringFieldValue(drUser, "MOBILE");
				strFAX = DataAccess.GetStringFieldValue(drUser, "FAX");
				strJOBTITLE = DataAccess.GetStringFieldValue(drUser, "JOBTITLE");
				strOFFICE = DataAccess.GetStringFieldValue(drUser, "OFFICE");
				strDEPARTMENT = DataAccess.GetStringFieldValue(drUser, "DEPARTMENT");
				strCOMPANY = DataAccess.GetStringFieldValue(drUser, "COMPANY");
				strPOSTALADDRESS = DataAccess.GetStringFieldValue(drUser, "POSTALADDRESS");
				strPOSTALCODE = DataAccess.GetStringFieldValue(drUser, "POSTALCODE");
				strCITY = DataAccess.GetStringFieldValue(drUser, "CITY");
				strCOUNTRY = DataAccess.GetStringFieldValue(drUser, "COUNTRY");
			}
			else
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ShowCallingCardErrorTitle"), pageController.GetLabel("ShowCallingCardErrorNotFound"));
				return;
			}

			if (!bolIsInline)
			{
				// In full-page mode the formatted full name is the page title; in inline mode no
				// head or body tag is written.
				pageController.BuildHtmlHeader(pageController.GetLabel("FullNamePattern", strFIRSTNAME, strLASTNAME), true);
				pageController.Write("<body class=\"CallingCard\">");
			}

			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", strFIRSTNAME, strLASTNAME)) + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			
			pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
			// The email is a mailto link, and an empty address gives an empty link text. The other
			// rows show a non-breaking space when empty.
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardEmail") + "</span></td><td class=\"Value\"><a class=\"Link\" href=\"mailto:" + pageController.Server.HtmlEncode(strEMAIL) + "\">" + ((string.IsNullOrEmpty(strEMAIL)) ? "" : pageController.Server.HtmlEncode(strEMAIL)) + "</a></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardPhone") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strPHONE)) ? "&nbsp;" : pageController.Server.HtmlEncode(strPHONE)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardMobile") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strMOBILE)) ? "&nbsp;" : pageController.Server.HtmlEncode(strMOBILE)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardFax") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strFAX)) ? "&nbsp;" : pageController.Server.HtmlEncode(strFAX)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardFunction") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strJOBTITLE)) ? "&nbsp;" : pageController.Server.HtmlEncode(strJOBTITLE)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardOffice") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strOFFICE)) ? "&nbsp;" : pageController.Server.HtmlEncode(strOFFICE)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardDpt") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strDEPARTMENT)) ? "&nbsp;" : pageController.Server.HtmlEncode(strDEPARTMENT)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardCompany") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strCOMPANY)) ? "&nbsp;" : pageController.Server.HtmlEncode(strCOMPANY)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardAddress") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strPOSTALADDRESS)) ? "&nbsp;" : pageController.Server.HtmlEncode(strPOSTALADDRESS)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardZip") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strPOSTALCODE)) ? "&nbsp;" : pageController.Server.HtmlEncode(strPOSTALCODE)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardCity") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strCITY)) ? "&nbsp;" : pageController.Server.HtmlEncode(strCITY)) + "</span></td></tr>");
			pageController.Write("<tr class=\"Row\"><td class=\"Caption\" width=\"95px\"><span class=\"Label\">" + pageController.GetLabel("ShowCallingCardCountry") + "</span></td><td class=\"Value\"><span class=\"Label\">" + ((string.IsNullOrEmpty(strCOUNTRY)) ? "&nbsp;" : pageController.Server.HtmlEncode(strCOUNTRY)) + "</span></td></tr>");
			pageController.Write("</table>");

			// Inline output ends after the details table, so the footer and the closing body and
			// html tags are not written.
			if (bolIsInline)
				return;

			pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// The Close button calls self.close() on the window showing the card.
			pageController.Write("<td class=\"Cell\"><input type=\"button\" class=\"Button\" value=\"" + pageController.GetLabel("ShowCallingCardClose") + "\" onclick=\"self.close();\"/></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Writes the user picker: a header, a filter box and a 14-line select list of users,
		/// followed by an OK button. It writes no head section of its own, but ends with the
		/// closing body and html tags.
		/// </summary>
		public static void ShowDelegateeSelection(PageController pageController) // choix du delegue
		{
			string strFilteredValue = pageController.GetHttpParameter("FILTER_VALUE", true);	

			pageController.Write("<table class=\"Header\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("DelegationUserSelectHeaderTitleUserSelect") + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			
			pageController.Write("<table class=\"Content\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td>");
			pageController.Write("<form id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\">", true);
			// QUERY keeps the incoming value, defaulting to DELEGATE_CHOOSE, so submitting the
			// filter form reloads the same picker.
			pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", "DELEGATE_CHOOSE"));

			pageController.Write("<table class=\"FormBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\">", false); 
			pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("DelegationUserSelectLabelFilter") + "</span>", false); 
			pageController.Write("</td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// The filter text is HTML-encoded before going back into the input, so a refined
			// search shows what was typed.
			pageController.Write("<input type=\"text\" id=\"refineShowDelegateValue\" class=\"InputTextCustomWidth\" style=\"width:225px;\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(strFilteredValue) + "\">", false);
			// This is a plain button, not a submit input, so clicking it does not submit the form
			// by itself.
			pageController.Write("<input type=\"button\" id=\"refineShowDelegate\" class=\"Button\" value=\"" + pageController.GetLabel("DelegationUserSelectSubmitButtonOk") + "\" ></input>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldValue\" colspan=\"2\">", false);
			pageController.Write("<select class=\"Select\" size=\"14\" id=\"SELECT_LIST\" name=\"SELECT_LIST\">", false);

			DelegationsManager delegationsManager;
			if (pageController.LicenseProperties != null && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.Full || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Unlimited ) )
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceDelegations);
			else
				delegationsManager = new DelegationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			try
			{
				string strSqlRestrict = null; // no SQL is taken from the request: the delegation list asks for no restriction
				bool bolSelectable;

				// With an empty filter, users are listed only when their count does not exceed
				// PortalMaxMapToUsers. Any filter text always lists matches. Example: a maximum of
				// 500 and 800 users with no filter leave the list empty until the user types a
				// filter.
				if (string.IsNullOrEmpty(strFilteredValue))
					bolSelectable = pageController.PortalMaxMapToUsers >= delegationsManager.CountUsers(strFilteredValue, strSqlRestrict, pageController.CurrentUserIdentity.UserId);
				else
					bolSelectable = true;

				if (bolSelectable)
				{
					// A user chosen earlier, posted as SELECT_LIST, is marked selected again when
					// the list redraws.
					int intID_USER_SELECTED = pageController.GetInt32HttpParameter("SELECT_LIST");

					// Write the result to the combobox
					foreach (DataRow drUser in delegationsManager.GetUsers(strFilteredValue, strSqlRestrict, pageController.CurrentUserIdentity.UserId).Tables[0].Rows)
					{
						int intID_USER = DataAccess.GetInt32FieldValue(drUser, "ID_USER");
						string strUSERNAME = DataAccess.GetStringFieldValue(drUser, "USERNAME");
						string strFIRSTNAME = DataAccess.GetStringFieldValue(drUser, "FIRSTNAME");
						string strLASTNAME = DataAccess.GetStringFieldValue(drUser, "LASTNAME");
						string strFULLNAME = pageController.GetLabel("FullNamePattern", strFIRSTNAME, strLASTNAME);

						// Each option carries the encoded first and last names as attributes, and
						// its text is the full name followed by the user name in parentheses.
						pageController.Write("<option value=\"" + intID_USER.ToString() + "\" firstname=\"" + pageController.Server.HtmlEncode(strFIRSTNAME) + "\" lastname=\"" + pageController.Server.HtmlEncode(strLASTNAME) + "\" " + ((intID_USER_SELECTED == intID_USER) ? " selected=\"selected\"" : string.Empty) + ">" + pageController.Server.HtmlEncode(strFULLNAME) + " (" + pageController.Server.HtmlEncode(strUSERNAME) + ")</option>", false);
					}
				}
			}
			catch (Exception e)
			{
				// On error the method returns, so the closing select, form and table tags and the
				// OK button are not written.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}
			pageController.Write("</select>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</form>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// The OK button is a plain button, so it does not submit FORM_FILTER.
			pageController.Write("<input id=\"delegateButton\" class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("DelegationUserSelectFooterButtonOk") + "\"></input>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
