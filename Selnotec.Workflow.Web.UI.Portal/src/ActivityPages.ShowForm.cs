/*
 * Renders the activity statistics filter page as one complete HTML document, written directly
 * through the page controller. ShowForm first turns away any user who is not an administrator,
 * process folder manager or process supervisor. It then reads the posted filter values and,
 * through a ScoreboardManager, loads the folders, processes, categories, versions and relevant
 * data that the caller's role may see. Only after all loading succeeds does it write the page
 * head, inline JavaScript that resets and resubmits the FORM_FILTER form when a selector changes,
 * the filter form itself, and a closing script that creates three jQuery dialogs. A loading
 * failure therefore produces only an error message and no partial form.
 */
using System;
using System.Data;
using System.Collections;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using System.Collections.Generic;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Web.UI;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Selnotec.Workflow.Web.UI.Portal
{
	public partial class ActivityPages
	{
		/// <summary>
		/// Builds the page in two phases: all database reads happen inside the try block, and HTML
		/// output starts afterwards. The local variables filled in the first phase drive which rows
		/// and options the second phase renders.
		/// </summary>
		public static void ShowForm(PageController pageController)
		{
			// These stay null until the role branches below fill them. The authorization check
			// guarantees that one of those three branches runs, so on a successful load
			// htUserFolders and dtProcesses are set before the rendering phase reads them.
			Hashtable htUserFolders = null;
			DataTable dtProcesses = null;
			DataSet relevantDataSet = null;

            // The token is fetched before the authorization check but is only emitted later, as
            // the WFGEN_CSRF_TOKEN hidden field.
            string tokenValue = pageController.GetDalviVioCsrfToken(true);

            // Only these three roles may open the page; any other identity gets the security error
            // and nothing else is written.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage((pageController.GetLabel("ErrorTitleSecurity")), (pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")));
                return;
            }

			// The defaults act as "not chosen" markers: DateTime.MinValue for dates (rendered as
			// empty boxes), "--" for folder and category, "ALL" for version and test mode, and -1
			// for the incoming process id.
			string period = pageController.GetHttpParameter("PERIOD", string.Empty);
			DateTime dateStart = pageController.GetDateTimeHttpParameter("DATE_START", DateTime.MinValue);
			DateTime dateClose = pageController.GetDateTimeHttpParameter("DATE_CLOSE", DateTime.MinValue);
			string dateStartIso = pageController.GetHttpParameter("DATE_START_ISO", string.Empty);
			string dateCloseIso = pageController.GetHttpParameter("DATE_CLOSE_ISO", string.Empty);
			string filterProcess = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
			string filterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
			string test = pageController.GetHttpParameter("TEST", "ALL");
			// A value other than -1 means the request came with a fixed process. In that case the
			// folder, category and process selectors are not rendered at all.
			int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1); //in comming process Id
			string filterFolder = pageController.GetHttpParameter("FILTER_FOLDER", "--");
			string filterCategory = pageController.GetHttpParameter("FILTER_CATEGORY", "--");
			string delRow = pageController.GetHttpParameter("DELROW", string.Empty);
			// Every occurrence of "--" is removed, so the placeholder value posted by an "all"
			// choice becomes an empty string, which the rest of the method treats as no process
			// selected.
			filterProcess = filterProcess.Replace("--", string.Empty);

			// Option lists for the folder, category and version selects, each keyed by the option
			// value and holding the display text.
			KeyedList optionsFolder = new KeyedList();
			KeyedList optionsCategory = new KeyedList();
			KeyedList optionsProcessVersion = new KeyedList();
			ReportManager dtContainer;
            // For the OEM_Substitution and ProfessionalEdition licences, the manager gets the
            // plural provider and connection lists together with the distributed-statistics flag.
            // Every other case, including a null LicenseProperties, uses the single provider and
            // connection string.
            if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.OEM_Substitution || pageController.LicenseProperties.Edition == LicenseProperties.Editions.ProfessionalEdition)) //OEM for substitution mode
                dtContainer = new ScoreboardManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
            else
                dtContainer = new ScoreboardManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// Only the data loading is guarded here. An exception writes the unexpected-error
			// message with the exception and returns before any part of the page has been emitted.
			try
			{
				//If process ID is not -1, it must be a navigation inside the portal from a scoreboard page, a specific instance for example.
				if (filterProcessId != -1)
				{
                    // An incoming process id takes priority over any FILTER_PROCESS value: the
                    // name is looked up again from the id and replaces it.
                    filterProcess = dtContainer.GetProcessNameById(filterProcessId);
				}

				//When the filter process parameter has a value, we neet to set the new relevant data section for the right combination: process ID/version.
				if (!string.IsNullOrEmpty(filterProcess))
				{
					// The process name and the requested version (default "ALL") resolve to one
					// process id, whose relevant data is loaded for the data section. Without a
					// process name, relevantDataSet stays null unless the common-data branch
					// further down fills it.
					int intNumProcess = dtContainer.GetProcessIdByProcessName(filterProcess, filterProcessVersion, false);                    
					relevantDataSet = dtContainer.GetRelevantData(intNumProcess);               
				}

				if (pageController.CurrentUserIdentity.IsAdministrator)
				{
					// Administrators see every folder, and their process list is limited only by
					// the selected folder and category, with no supervisor list and no folder
					// restriction.
					htUserFolders = dtContainer.GetAllFoldersForAdminUser();

					//Getting the processes from folder (caution of the default process folder which correspond to the supervisor case).
					dtProcesses = dtContainer.GetProcessesInFolderOrCategory(filterFolder, filterCategory, false, null, false,  null, pageController.PortalDisplayCodeNames);
				}
				else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
				{
					// A folder manager's folders are the ids of ProcessFoldersAsManager joined
					// with commas. The process query then also passes htUserFolders, so only
					// processes in those folders come back.
					htUserFolders = dtContainer.GetFoldersFromIds (StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys));
					dtProcesses = dtContainer.GetProcessesInFolderOrCategory(filterFolder, filterCategory, false, null, true, htUserFolders, pageController.PortalDisplayCodeNames);
					// Processes a manager supervises directly are added only when the "all
					// folders" choice is active. A specific folder selection shows just that
					// folder's processes.
					if (filterFolder == "--")
					{
						//Also including the owned processes (directly) by the supervisor user.
                        if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                        {
						    DataTable dtBySupervisor = dtContainer.GetProcessesInFolderOrCategory("--", filterCategory, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
						    // The supervisor rows are merged into the manager's table, and the
						    // temporary table is disposed once merged.
						    dtProcesses.Merge(dtBySupervisor);
						    dtBySupervisor.Dispose();
					    }
                    }
				}
                else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                {
                    // A pure supervisor has no folders, so the empty hashtable leaves the folder
                    // select with only its "all" entry. Processes come solely from
                    // ProcessesAsSupervisor, with the folder forced to "--".
                    htUserFolders = new Hashtable();
                    dtProcesses = dtContainer.GetProcessesInFolderOrCategory("--", filterCategory, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
                }
			}
			catch (Exception e)
			{
				// The exception is handed to WriteErrorMessage together with the generic labels,
				// and the page stops here.
				pageController.WriteErrorMessage((pageController.GetLabel("ErrorTitleUnexpectedError")), (pageController.GetLabel("ErrorDescriptionUnexpectedError")), e);
				return;
			}

			// Opens the document. The head stays open so the dialog assets, meta tags and inline
			// script below go inside it until the explicit </head> further down.
			pageController.BuildHtmlHeader((pageController.GetLabel("HomeHeaderTitle")), false, true, true, "HTML 5", true, false,true,"statsactivityform");
            //Needed library for the multiple dialogs
            pageController.Write("<script src=\"" + (pageController.JsCommonFolderPath) + "dialog.js?v=" + (pageController.Version) + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + (pageController.CssCommonFolderPath) + "dialog.css?v=" + (pageController.Version) + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			// Zero-duration Page-Enter and Page-Exit transitions.
			pageController.Write("<meta HTTP-EQUIV=\"Page-Enter\" CONTENT=\"blendtrans(duration=0)\">");
			pageController.Write("<meta HTTP-EQUIV=\"Page-Exit\" CONTENT=\"revealtrans(duration=0, transition=0)\">");
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("var localStrings = new Array();");
            // Every label embedded in generated script passes through FormatUnicodeStringToHexa
            // rather than being written raw into the quoted literal.
            pageController.Write("localStrings[\"PortalPagesFormFilterValidationValueMustNumeric\"] = '" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationValueMustNumeric"))) + "';");
			// Page-level script globals, declared before wfg_app.js is loaded further down.
			pageController.Write("var nbRelevantData = 0;");

			pageController.Write("var delRow = '';");
			pageController.Write("var delCount = 0;");
			//Year, Month drop downs
			pageController.Write("function onPeriodChange()");
			pageController.Write(	"{");
			pageController.Write("  document.getElementById('FORM_FILTER').DATE_START.value='';");
			pageController.Write("  document.getElementById('FORM_FILTER').DATE_CLOSE.value='';");
            pageController.Write("  showOrHideCommonProcessDataSection();");
			pageController.Write(	"}");
            // Acts only when the FILTER_PROCESS select exists and is set to all processes. In that
            // case the rows holding a td.CellCaptionAlignTop cell are shown for the REALTIME
            // period and hidden for any other, matching the server-side rendering of the common
            // data row. With a specific process selected, the section is left as rendered.
            pageController.Write("function showOrHideCommonProcessDataSection() {");
            pageController.Write("  if ($(\"select[name='FILTER_PROCESS']\").length > 0) {");
            pageController.Write("    if ($(\"select[name='FILTER_PROCESS']\").val() == '') {");
            pageController.Write("      if ($(\"select[name='PERIOD']\").val() == 'REALTIME') {");
            pageController.Write("        $(\"td.CellCaptionAlignTop\").parent().show();");
            pageController.Write("      }");
            pageController.Write("      else {");
            pageController.Write("        $(\"td.CellCaptionAlignTop\").parent().hide();");
            pageController.Write("      }");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("}");

			// Blanks the process selector so the next submit means "all processes".
			pageController.Write("function clearProcess()");
			pageController.Write("{");
			pageController.Write("\tdocument.getElementById('FORM_FILTER').FILTER_PROCESS.value='';");
			pageController.Write("}");

			// Resets the folder selector to its "--" (all folders) value.
			pageController.Write("function clearFolder()");
			pageController.Write("{");
			pageController.Write("\tdocument.getElementById('FORM_FILTER').FILTER_FOLDER.value='--';");
			pageController.Write("}");

			pageController.Write("function clearFilterForm()");
			pageController.Write("{");
			// The folder field is reset only when no process id came in, because only then is the
			// FILTER_FOLDER select rendered and present to assign.
			if (filterProcessId == -1) pageController.Write("\tdocument.getElementById('FORM_FILTER').FILTER_FOLDER.value='--';");
			pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
			pageController.Write("}");


			// Changing folder or category invalidates the chosen process. The script resets the
			// process to all and the version to ALL and resubmits, so the server rebuilds the
			// process list for the new folder or category.
			pageController.Write("function onFolderOrCategoryChange()");
			pageController.Write("{");
			pageController.Write("  document.getElementById('FORM_FILTER').QUERY.value='STATISTICS';");
			pageController.Write("\tdocument.getElementById('FORM_FILTER').FILTER_PROCESS.value='';");
			pageController.Write("\tdocument.getElementById('FORM_FILTER').FILTER_PROCESS_VERSION.value='ALL';");
			pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
			pageController.Write("\tdocument.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");



			// A new process resets the version to ALL, because the old version may not exist for
			// it. REFRESH_DATA is set to 'Y' before resubmitting.
			pageController.Write("function onProcessChange()");
			pageController.Write("{");
			pageController.Write("  document.getElementById('FORM_FILTER').QUERY.value='STATISTICS';");
			pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESS_VERSION.value='ALL';");
			pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
            pageController.Write("  document.getElementById('FORM_FILTER').REFRESH_DATA.value='Y';");
			pageController.Write("  document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");

			// A version change keeps the current process and only flags a data refresh and a new
			// process query.
			pageController.Write("function onProcessVersionChange()");
			pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_FILTER').REFRESH_DATA.value='Y';");
			pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
			pageController.Write("  document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");

			// Navigates to a process by id: FILTER_PROCESSID is set and FILTER_PROCESS is cleared,
			// so on the server the name is resolved from the id.
			pageController.Write("function refreshFilter(sFilteredProcess,lngUserDelegated)");
			pageController.Write("{");
			pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESSID.value=sFilteredProcess;");
			pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESS.value='';");
			pageController.Write("  document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");



			// isValidPeriod returns false after an alert in four cases. First, PERIOD is empty and
			// either date is missing. Second, exactly one date is filled while PERIOD is '--'.
			// Third, the close date is earlier than the start date according to getNumericalDate.
			// Fourth, both dates are empty while PERIOD is '--'. Example: a separator option
			// (value '') with DATE_START filled and DATE_CLOSE empty fails the first test with the
			// "select period" message.
			pageController.Write("function isValidPeriod()");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_FILTER').PERIOD.value=='' && (document.getElementById('FORM_FILTER').DATE_START.value=='' || document.getElementById('FORM_FILTER').DATE_CLOSE.value==''))");
			pageController.Write("  {");
			pageController.Write("          alert( ");
			pageController.Write("              \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorSelectPeriod"))) + "\" , ");
			pageController.Write("              \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError"))) + "\"  ");
			pageController.Write("          );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("\telse");
			pageController.Write("  {");
			pageController.Write("      if (((document.getElementById('FORM_FILTER').DATE_START.value!=''&& ");
			pageController.Write("    \t    document.getElementById('FORM_FILTER').DATE_CLOSE.value=='')||(document.getElementById('FORM_FILTER').DATE_CLOSE.value!=''&& ");
			pageController.Write("    \t    document.getElementById('FORM_FILTER').DATE_START.value==''))&& document.getElementById('FORM_FILTER').PERIOD.value=='--')");
			pageController.Write("      {");
			pageController.Write("              alert( ");
			pageController.Write("                  \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorFillBothDateFields"))) + "\" , ");
			pageController.Write("                  \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError"))) + "\"  ");
			pageController.Write("              );");
			pageController.Write("    \t\treturn false;");
			pageController.Write("      }");
			pageController.Write("\t\telse");
			pageController.Write("      {");
			// Both dates are converted with getNumericalDate, which is defined outside this
			// method, before comparing, so the order check does not depend on string order.
			pageController.Write("          if(getNumericalDate(document.getElementById('FORM_FILTER').DATE_CLOSE.value)<getNumericalDate(document.getElementById('FORM_FILTER').DATE_START.value))");
			pageController.Write("          {");
			pageController.Write("                  alert( ");
			pageController.Write("                      \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorDateFromLower"))) + "\" , ");
			pageController.Write("                      \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError"))) + "\"  ");
			pageController.Write("                  );");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("         \telse");
			pageController.Write("          {");
			pageController.Write("              if ((document.getElementById('FORM_FILTER').DATE_START.value==''&& ");
			pageController.Write("\t \t\t\t\tdocument.getElementById('FORM_FILTER').DATE_CLOSE.value=='')&& document.getElementById('FORM_FILTER').PERIOD.value=='--')");
			pageController.Write("              {");
			pageController.Write("                  alert( ");
			pageController.Write("                      \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorSelectPeriod"))) + "\" , ");
			pageController.Write("                      \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError"))) + "\"  ");
			pageController.Write("                  );");
			pageController.Write("                  return false;");
			pageController.Write("              }");
			pageController.Write("\t\t\t}");
			pageController.Write("\t\t}");
			pageController.Write("      return true;");
			pageController.Write("  }");
			pageController.Write("}");

			// When a start date is typed while a period is still selected, the period is
			// unselected so the explicit range wins, and the data section visibility is
			// re-evaluated.
			pageController.Write("function clearPeriod(){");
			pageController.Write("  if((document.getElementById('FORM_FILTER').DATE_START.value != '') && (document.getElementById('FORM_FILTER').PERIOD.value != ''))");
			pageController.Write("  {");
			pageController.Write("      unselectPeriod('FORM_FILTER','PERIOD');");
            pageController.Write("      showOrHideCommonProcessDataSection();");
			pageController.Write("  }");
			pageController.Write("}");

			pageController.Write("</script>");
			// wfg_app.js is loaded after the inline script, with the version appended to the URL
			// as in the other asset links.
			pageController.Write("<script type=\"text/javascript\" src=\"" + (pageController.JsFolderPath) + "wfg_app.js?v=" + (pageController.Version) + "\"></script>");
			pageController.Write("</head>");
			// Writes the shared portal header with the "ACTIVITY" page identifier.
			Helper.BuildHeader(pageController, "ACTIVITY");
			
            // Registers the CSRF token fetched at the start as a hidden field so it is sent back
            // with the form.
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", tokenValue);

			pageController.Write("<table class=\"ContentSearchEngine\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// The form posts back to the same script. onsubmit first runs jQuery validation and,
			// only if that passes, returns the result of submitActivityForm.
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + (pageController.ScriptPath) + "\" method=\"post\" onsubmit=\"javascript:if ($(this).valid()){return submitActivityForm();}else{return false}\">", false);
			// Default hidden values for a fresh submit. The selector scripts above overwrite
			// QUERY, NEWPROCESS and REFRESH_DATA before calling submit.
			pageController.RegisterHiddenField("QUERY", "STATISTICS");
			pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
			// The incoming process id is echoed back, so a page opened for one process stays fixed
			// to it across resubmits.
			pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
			pageController.RegisterHiddenField("REFRESH_DATA", string.Empty);
			// DELROW is round-tripped unchanged from the request.
			pageController.RegisterHiddenField("DELROW", delRow);

			pageController.Write("<table class=\"SearchForm\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellCaption\">", false);
			pageController.Write("<span class=\"Label\" >" + (pageController.GetLabel("GeneralFormHeaderPeriod")) + "</span></td>");
			//Y - M SELECTORS
			pageController.Write("<td class=\"CellValue\">", false);
			// Each option is marked selected only when the posted PERIOD string equals its value
			// exactly. The option values are opaque strings posted as they stand.
			pageController.Write("<select name=\"PERIOD\" class=\"Select\" onchange=\"onPeriodChange();\">", false);
			pageController.Write("<option "+(period.Equals("REALTIME")? "selected":string.Empty)+" value =\"REALTIME\">"+(pageController.GetLabel("ActivityRealTimeSelectOption"))+"</option>", false);
			pageController.Write("<option "+(period.Equals("d,0;864000000000")? "selected":string.Empty)+" value=\"d,0;864000000000\">"+(pageController.GetLabel("GeneralFormHeaderToday"))+"</option>", false);
			pageController.Write("<option "+(period.Equals("d,-864000000000;0")? "selected":string.Empty)+" value=\"d,-864000000000;0\">"+(pageController.GetLabel("GeneralFormHeaderYesterday"))+"</option>", false);
			// Helper.GetThisWeekInterval is called twice, once for the comparison and once for the
			// value. Both calls must yield the same string for the posted week to be reselected.
			pageController.Write("<option "+(period.Equals(Helper.GetThisWeekInterval(pageController))? "selected=\"selected\"":string.Empty)+" value=\""+(Helper.GetThisWeekInterval(pageController))+"\">"+(pageController.GetLabel("GeneralFormHeaderThisWeek"))+"</option>", false);
			// The current-month option is built from DateTime.UtcNow.Month. For example, in March
			// its value is "m,3", which equals the March option's value below.
			pageController.Write("<option "+(period.Equals("m,"+DateTime.UtcNow.Month)? "selected":string.Empty)+" value=\"m,"+DateTime.UtcNow.Month+"\">"+(pageController.GetLabel("GeneralFormHeaderCurrentMonth"))+"</option>", false);
			// Separator entries carry an empty value. Choosing one posts PERIOD as '', which
			// isValidPeriod treats as no period.
			pageController.Write("<option value =\"\">------------------------</option>", false);
			pageController.Write("<option " + (period.Equals("d,-5184000000000;864000000000")   ? "selected" : string.Empty) + " value=\"d,-5184000000000;864000000000\">" + (pageController.GetLabel("GeneralFormHeaderLast7Days")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("d,-12096000000000;864000000000")  ? "selected" : string.Empty) + " value=\"d,-12096000000000;864000000000\">" + (pageController.GetLabel("GeneralFormHeaderLast15Days")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("d,-25056000000000;864000000000")  ? "selected" : string.Empty) + " value=\"d,-25056000000000;864000000000\">" + (pageController.GetLabel("GeneralFormHeaderLast30Days")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("d,-50976000000000;864000000000")  ? "selected" : string.Empty) + " value=\"d,-50976000000000;864000000000\">" + (pageController.GetLabel("GeneralFormHeaderLast60Days")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("d,-76896000000000;864000000000")  ? "selected" : string.Empty) + " value=\"d,-76896000000000;864000000000\">" + (pageController.GetLabel("GeneralFormHeaderLast90Days")) + "</option>", false);
			pageController.Write("<option value =\"\">------------------------</option>", false);
			pageController.Write("<option " + (period.Equals("m,1")  ? "selected" : string.Empty) + " value=\"m,1\">" + (pageController.GetLabel("GeneralFormHeaderJanuary")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,2")  ? "selected" : string.Empty) + " value=\"m,2\">" + (pageController.GetLabel("GeneralFormHeaderFebruary")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,3")  ? "selected" : string.Empty) + " value=\"m,3\">" + (pageController.GetLabel("GeneralFormHeaderMarch")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,4")  ? "selected" : string.Empty) + " value=\"m,4\">" + (pageController.GetLabel("GeneralFormHeaderApril")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,5")  ? "selected" : string.Empty) + " value=\"m,5\">" + (pageController.GetLabel("GeneralFormHeaderMay")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,6")  ? "selected" : string.Empty) + " value=\"m,6\">" + (pageController.GetLabel("GeneralFormHeaderJune")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,7")  ? "selected" : string.Empty) + " value=\"m,7\">" + (pageController.GetLabel("GeneralFormHeaderJuly")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,8")  ? "selected" : string.Empty) + " value=\"m,8\">" + (pageController.GetLabel("GeneralFormHeaderAugust")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,9")  ? "selected" : string.Empty) + " value=\"m,9\">" + (pageController.GetLabel("GeneralFormHeaderSeptember")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,10") ? "selected" : string.Empty) + " value=\"m,10\">" + (pageController.GetLabel("GeneralFormHeaderOctober")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,11") ? "selected" : string.Empty) + " value=\"m,11\">" + (pageController.GetLabel("GeneralFormHeaderNovember")) + "</option>", false);
			pageController.Write("<option " + (period.Equals("m,12") ? "selected" : string.Empty) + " value=\"m,12\">" + (pageController.GetLabel("GeneralFormHeaderDecember")) + "</option>", false);
			pageController.Write("</select>", false);
			pageController.Write("<span class=\"Label\">&nbsp;" + (pageController.GetLabel("FilterFormCaptionFilterFrom")) + "</span>", false);
			// A MinValue date renders as an empty box; any other date uses the "d" short date
			// pattern of the current culture. Editing either box unselects the preset period.
			pageController.Write("&nbsp;<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"DATE_START\" name=\"DATE_START\" value=\"" + (dateStart == DateTime.MinValue? "": dateStart.ToString("d")) + "\" onChange=\"unselectPeriod('FORM_FILTER','PERIOD'); showOrHideCommonProcessDataSection();\" onBlur=\"\" >", false);
			pageController.Write("&nbsp;<span class=\"Label\">&nbsp;" + (pageController.GetLabel("FilterFormCaptionFilterTo")) + "</span>", false);
			pageController.Write("&nbsp;<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"DATE_CLOSE\" name=\"DATE_CLOSE\" value=\"" + (dateClose == DateTime.MinValue? "": dateClose.ToString("d")) + "\" onChange=\"unselectPeriod('FORM_FILTER','PERIOD'); showOrHideCommonProcessDataSection();\" onBlur=\"\">", false);
			//END Y-M SELECTORS
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// The ISO forms of both dates are round-tripped as hidden fields next to the displayed
			// dates.
			pageController.RegisterHiddenField("DATE_START_ISO", dateStartIso);
			pageController.RegisterHiddenField("DATE_CLOSE_ISO", dateCloseIso);
			// The folder, category and process selectors exist only when no process id was passed.
			// Otherwise the process is fixed through the hidden FILTER_PROCESS field below.
			if (filterProcessId == -1)
			{
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellCaption\">", false);
				pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionFolder")) + "</span></td>");
				// Affichage des dossiers de l'utilisateur courant
				optionsFolder.Add("--","0");
				// Each folder key is converted with Convert.ToInt32 both to build the option and
				// to index htUserFolders. A Hashtable lookup with a boxed int matches only Int32
				// keys, so the folders must be stored under Int32 keys for their names to be
				// found.
				IEnumerator enumFoldersKeys = htUserFolders.Keys.GetEnumerator();
				while (enumFoldersKeys.MoveNext())
				{
					optionsFolder.Add(Convert.ToInt32(enumFoldersKeys.Current),htUserFolders[Convert.ToInt32(enumFoldersKeys.Current)]);
				}

				optionsFolder.Sort(KeyedListSortOrder.Descending);
				// The "all" entry sorts after the folder ids, so it is moved back to the top.
				optionsFolder.Remove("--");
				// The placeholder value "0" only kept the "--" key in the list during sorting. The
				// reinserted first entry carries the localized "all" label instead.
				optionsFolder.Insert(0, "--", pageController.GetLabel("ActivityFolderAllSelectOption"));
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<select class=\"Select\" name=\"FILTER_FOLDER\" onChange=\"onFolderOrCategoryChange();\">", false);
				// BuildSelectOptions writes the options with filterFolder as the selected value.
				pageController.BuildSelectOptions(optionsFolder, filterFolder);
				pageController.Write("</select>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");

				//Getting the process catgories
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellCaption\">", false);
				pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionCategory")) + "</span></td>");
				// Category options come from the WFCATEGORY table, keyed by ID_CATEGORY and
				// showing NAME or DESCRIPTION depending on PortalDisplayCodeNames.
				DataSet categotDataSet = dtContainer.GetCategories();
				foreach (DataRow dr in categotDataSet.Tables["WFCATEGORY"].Rows)
				{
					optionsCategory.Add(Convert.ToInt32(dr["ID_CATEGORY"]),(pageController.PortalDisplayCodeNames ? Convert.ToString(dr["NAME"]) : Convert.ToString(dr["DESCRIPTION"])));
				}
				categotDataSet.Dispose();
				optionsCategory.Sort(KeyedListSortOrder.Descending);
				// With no categories, the "all" entry is appended instead of inserted at position
				// 0. Either way it ends up first.
				if (optionsCategory.Count > 0)
					optionsCategory.Insert(0, "--", pageController.GetLabel("ActivityFolderAllSelectOption"));
				else
					optionsCategory.Add("--", pageController.GetLabel("ActivityFolderAllSelectOption"));
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<select class=\"Select\" name=\"FILTER_CATEGORY\" style=\"width: 300px;\" onChange=\"onFolderOrCategoryChange();\">", false);
				pageController.BuildSelectOptions(optionsCategory, filterCategory);
				pageController.Write("</select>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");

				// Affichage des process dans le dossiers sélectionné pour l'utilisateur
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellCaption\">", false);
				pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionProcess")) + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS\" style=\"width: 300px;\" onChange=\"onProcessChange();\">", false);
				pageController.Write("<option value=''>" + (pageController.GetLabel("FilterFormValueAll")) + "</option>", false);
				// One option is written per distinct NAME in dtProcesses. The posted process is
				// matched case-insensitively to restore the selection.
				foreach (string currentName in Helper.SelectUniqueValue(dtProcesses, "NAME", ""))
				{
					pageController.Write("<option value='" + currentName + "' ", false);
					pageController.Write(filterProcess.Equals(currentName, StringComparison.OrdinalIgnoreCase) ? "selected >" : ">", false);
					// Without code names, the label is the HTML-encoded value in column 2 of the
					// first row with that name, shortened by Ellipses to 100. Single quotes are
					// doubled for the DataTable.Select expression; for example, O'Neil becomes
					// NAME='O''Neil'.
					pageController.Write(pageController.PortalDisplayCodeNames ? currentName : pageController.Server.HtmlEncode(StringsHelper.Ellipses(dtProcesses.Select("NAME='" + currentName.Replace("'", "''") + "'")[0][2].ToString(), 100)), false); //note: at index 2, we should have the full name
					pageController.Write("</option>", false);
				}
				pageController.Write("</select>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");


			}
            
            // With a fixed process id there is no process select, so the resolved name is posted
            // back through a hidden field instead.
            if (filterProcessId != -1)
            {
                pageController.RegisterHiddenField("FILTER_PROCESS", filterProcess);
            }
			// Affichage des versions du process
			pageController.Write("<tr class=\"Row\"" + ((string.IsNullOrEmpty(filterProcess))?" style=\"display:none\"":"") + ">");
			pageController.Write("<td class=\"CellCaption\">", false);
			pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionVersion")) + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The version select is always written, only hidden when no process is chosen. This
			// keeps FILTER_PROCESS_VERSION present for the scripts that assign it.
			pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_VERSION\" onChange=\"onProcessVersionChange();\">", false);
			pageController.Write("<option value=\"ALL\">" + (pageController.GetLabel("FilterFormValueAll")), false);
			if (!string.IsNullOrEmpty(filterProcess))
			{
				// Versions are looked up by process name, limited to the ID_PROCESS values of
				// dtProcesses joined together. An empty join is replaced by "-1", so the id list
				// passed is never empty.
				DataSet dsVersions = dtContainer.GetProcessVersionsFromName(filterProcess, string.IsNullOrEmpty(Helper.Join(dtProcesses, "ID_PROCESS"))? "-1" :  Helper.Join(dtProcesses, "ID_PROCESS"), false);
				foreach (DataRow drVersions in dsVersions.Tables["Versions"].Rows)
				{
					// Several rows can share a version number, so each version is added only once.
					// For example, version 3 becomes key "3" with label "V3".
					if (!optionsProcessVersion.Contains(drVersions["VERSION"].ToString()))
						optionsProcessVersion.Add(drVersions["VERSION"].ToString(),"V" + drVersions["VERSION"]);
				}
				dsVersions.Dispose();
				optionsProcessVersion.Sort(KeyedListSortOrder.Ascending);
				pageController.BuildSelectOptions(optionsProcessVersion, filterProcessVersion); //adding version
			}
			pageController.Write("</select>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellCaption\">", false);
			pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionMode")) + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			//Test & real case select
			pageController.Write("<select name=\"TEST\" id=\"TEST\" class=\"Select\">", false);
			// Test mode filter: "ALL", "Y" for test runs, "N" for real runs. Unknown posted values
			// leave no option marked selected.
			pageController.Write("<option " + ((test == "ALL")   ? "selected=\"selected\"" : string.Empty) + " value=\"ALL\">" + (pageController.GetLabel("FilterFormValueAll")) + " </option>", false);
			pageController.Write("<option " + ((test == "Y")     ? "selected=\"selected\"" : string.Empty) + " value=\"Y\">"   + (pageController.GetLabel("FilterFormValueTest")) + " </option>", false);
			pageController.Write("<option " + ((test == "N")     ? "selected=\"selected\"" : string.Empty) + " value=\"N\">"   + (pageController.GetLabel("FilterFormValueReal")) + "</option>", false);
			pageController.Write("</select>");
			pageController.Write("</td>");
			pageController.Write("</tr>");

			//Common optional data section (applied only when real time is selected)
			if (!string.IsNullOrEmpty(filterProcess))
			{
				// With a process chosen, its relevant data section is always rendered visible,
				// built from the data set loaded for that process and version.
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellCaptionAlignTop\" valign=\"top\" height:50px;>", false);
				pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionData")) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellValue\">");
					Helper.BuildDataRelevantSection(pageController, relevantDataSet);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}
            else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]))
            {
                // The PortalCommonProcessDataNameList setting is split on commas, with empty
                // entries dropped, and each name trimmed and added only once. For example, " a,
                // b,,a " yields a and b.
                List<string> commonProcessDataNameNames = new List<string>();
                foreach (string name in  ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!commonProcessDataNameNames.Contains(name.Trim()))
                    { 
                        commonProcessDataNameNames.Add(name.Trim());
                    }
                }
                // The common data list replaces the still-null relevantDataSet. The row is written
                // only when its first table has at least one row.
                relevantDataSet = dtContainer.GetCommonProcessDataListForSearch(commonProcessDataNameNames);
                if (relevantDataSet.Tables[0].Rows.Count > 0)
                {
                    // Hidden unless the period is REALTIME, the same rule
                    // showOrHideCommonProcessDataSection applies on the client.
                    pageController.Write("<tr class=\"Row\"" + (period != "REALTIME" ? " style=\"display: none;\"" : string.Empty) + ">");
                    pageController.Write("<td class=\"CellCaptionAlignTop\" valign=\"top\" height:50px;>", false);
                    pageController.Write("<span class=\"Label\">" + (pageController.GetLabel("FilterFormCaptionData")) + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">");
                    Helper.BuildDataRelevantSection(pageController, relevantDataSet);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                }
            }

			//End common optionnal data section
			pageController.Write("</table>");

			// Affichage du lancement de la recherche
			pageController.Write("<table class=\"SearchButton\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// The submit button goes through the form's onsubmit validation before anything is
			// posted.
			pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + (pageController.GetLabel("StatisticsLaunchReport")) + "\" />", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
            // Empty containers that the closing script turns into jQuery dialogs.
            pageController.Write("<div id=\"WFD_ACTIVITY_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
			pageController.Write("</body>");
			pageController.Write("</html>");

            // This script follows the three dialog divs, so they exist when dialog() is called on
            // them.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + (pageController.ImagesFolderPath) + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            // The LabelsPopup keys differ from the resource label names they are filled from, so
            // each key/label pair has to be kept together when either side is renamed.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel"))) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK"))) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK"))) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes"))) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + (StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo"))) + "\";");
            // autoOpen false creates the dialogs closed. Their handles are kept in page-level
            // globals.
            pageController.Write("  $WFD_ACTIVITY_LVL2 = $(\"#WFD_ACTIVITY_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            // Exposes the current window under the $WFD_SHOW_FORM_USERS_DOC global name.
            pageController.Write("  $WFD_SHOW_FORM_USERS_DOC = window;");
            pageController.Write("</script>");
		}
	}
}
