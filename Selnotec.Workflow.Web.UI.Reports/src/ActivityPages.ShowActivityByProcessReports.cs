/*
 * Renders a statistics report page on requests and actions for one process or for every process
 * the current user may see, over a chosen period, and only for users who are administrators,
 * process folder managers or process supervisors. ShowActivityByProcessReports reads the HTTP
 * parameters and turns the period into local display dates and UTC query bounds. It then works out
 * which processes and access conditions apply and builds one shared set of filter criteria. Every
 * count, average and data set comes from a single ByProcessReportManager called with the same
 * filter, range and access arguments. The HTML is written in page order: header and scripts,
 * hidden fields, request statistics, top requesters, action statistics, top participants, then
 * volume and duration tables by action category. The private helpers write the repeated row, cell,
 * column-header and chart-toolbar markup and format durations with localized unit labels.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Reports;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Web.UI.Reports
{
  public partial class ActivityPages
  {
    #region ShowActivityByProcessReports

    // very big function... display nb and duration of closed requests, running req, running overdues...
    public static void ShowActivityByProcessReports(PageController pageController)
    {
      // variables declaration
      string requesterAccount = null;
      string requesters = null;
      string requesterDisplayName = null;
      string filterByUser = null;
      string htmlRequirementDuration = null;
      string htmlLeadDuration = null;
      string periodHttpValue = null;
      string processSearchedName = null;
      string htmlPeriod = null;
      string htmlScript = null;
      string titlePage = "";
      string executionMode = "";
      string requesterStatus = "";
      string chartId = "";
      string processListInFolderHttpValue = null;
      string processListInCatHttpValue = null;
      string superUsersQuery = null;
      string htmlProcessDescription = null;
      string actionChart;

      bool leadTimeProcessExists = false;
      bool leadTimeActionExists = false;
      bool showRowInAlternate = false;
      bool shareInformation = false;

      // numbers
      int overdueRunningRequests = -1;
      // Every counter starts at -1, but both query blocks return on any exception, so the
      // rendering code only ever shows values that a query actually assigned.
      int closedRequestsWithOverdue = -1;
      int differentParticipants = -1;
      int runningActions = -1;
      int overdueActions = -1;
      int closedActions = -1;
      int closedActionsWithOverdue = -1;
      int toAssignActions = -1;
      int toDoActions = -1;
      int runningRequesters = -1;
      int runningRequests = -1;
      int runningRequestsWithOverdueActions = -1;
      int closedRequests = -1;
      int closedRequestsWithOverdueActions = -1;
      int rowIndex = -1;
      int processID = -1;
      int processIdHttpValue = -1;

      // durations
      long sinceTickTime = 0;
      // These tick values are used only when the period parameter carries offsets from the current
      // UTC time; the other period forms leave them at 0.
      long toTickTime = 0;
      double reqPerDay = -1;
      double avgDuration = -1;
      double avgLeadDuration = -1;

      string[] period = null;

      // dates
      DateTime beginDate = DateTime.MinValue;
      // sinceDate and toDate are local dates used for display, and beginDate and endDate are the
      // UTC bounds passed to every query; the period label later shows toDate minus one day, so
      // toDate is treated as the day after the last day shown.
      DateTime endDate = DateTime.MinValue;
      DateTime sinceDate = DateTime.MinValue;
      DateTime toDate = DateTime.MinValue;

      // filter
      FilterCriteriaCollection filterCriteria = null;
      StringCollection processIds = null;

      // dataSets
      DataTable dTProcessesFolder = null;
      DataTable dTProcessesCat = null;
      Hashtable foldersAccessToRead = null;
      Hashtable filterTable = null;
      DataSet dSRelevantData = null;
      DataSet dSRequesters = null;
      DataSet dSNbOfActionsByCategories = null;
      DataSet dSNbOfActionsByType = null;
      DataSet dSTopRequesters = null;
      DataSet dSTopParticipants = null;

      DataRow requester = null;
      DataRowView requesterRecord = null;
      IEnumerator requestersEnumerator = null;
      ByProcessReportManager rptManager = null;
      WorkflowsManager workflowManager = null;

      #region if unable to view
      // Anyone who is not an administrator, process folder manager or process supervisor gets an
      // error message, and nothing else is written to the page.
      if ( !((UserIdentity) pageController.CurrentUserIdentity ).IsAdministrator
        & !pageController.CurrentUserIdentity.IsProcessFolderManager
        & !pageController.CurrentUserIdentity.IsProcessSupervisor )
      {
        pageController.WriteErrorMessage( pageController.GetLabel( ResourceStrings.ea( 20 ) ),
          pageController.GetLabel( ResourceStrings.ea( 21 ) ) );
        return;
      }
      #endregion

      #region get HTTP parameters and compute error-prune ones
      // requesters stays empty unless a requester account is given and resolved; only a non-empty
      // value makes the action queries switch to a requester filter further down.
      requesters = string.Empty;
      requesterDisplayName = string.Empty;
      // The empty table is what every query receives unless the folder-manager branch below
      // replaces it with the one stored on the report parameter data set.
      filterTable = new Hashtable();

      periodHttpValue = pageController.GetHttpParameter( ResourceStrings.ea( 22 ), string.Empty );
      // The first pair of date parameters takes precedence; the second pair is read only when both
      // of the first are missing, so giving just one date of the first pair still stops the
      // fallback.
      beginDate = pageController.GetDateTimeHttpParameter( ResourceStrings.ea( 25 ), DateTime.MinValue );
      endDate = pageController.GetDateTimeHttpParameter( ResourceStrings.ea( 26 ), DateTime.MinValue );
      if ( beginDate == DateTime.MinValue && endDate == DateTime.MinValue )
      {
        beginDate = pageController.GetDateTimeHttpParameter( ResourceStrings.ea( 23 ), DateTime.MinValue );
        endDate = pageController.GetDateTimeHttpParameter( ResourceStrings.ea( 24 ), DateTime.MinValue );
      }

      processSearchedName = pageController.GetHttpParameter( ResourceStrings.ea( 27 ), string.Empty );
      // executionMode and requesterStatus both fall back to the same default value, and later code
      // compares against that value to mean that no filter applies.
      executionMode = pageController.GetHttpParameter( ResourceStrings.ea( 28 ), ResourceStrings.ea( 29 ) );
      requesterStatus = pageController.GetHttpParameter( ResourceStrings.ea( 30 ), ResourceStrings.ea( 29 ) );
      // processIdHttpValue is -1 when absent; it is used only to find the process name when no
      // name parameter was sent.
      processIdHttpValue = pageController.GetInt32HttpParameter( ResourceStrings.ea( 31 ), -1 );
      processListInFolderHttpValue = pageController.GetHttpParameter( ResourceStrings.ea( 32 ), ResourceStrings.ea( 33 ) );
      processListInCatHttpValue = pageController.GetHttpParameter( ResourceStrings.ea( 34 ), ResourceStrings.ea( 33 ) );
      // shareInformation chooses between the view-elements block and the fixed markup block, and
      // also decides whether the closing markup at the footer is written.
      shareInformation = Convert.ToBoolean( pageController.GetHttpParameter( ResourceStrings.ea( 332 ), false ) );
      // No default is given here; a null or empty account means the report is not narrowed to one
      // requester.
      requesterAccount = pageController.GetHttpParameter( ResourceStrings.ea( 570 ) );
      #endregion

      #region "Start date" + "End date" treatment
      // A period parameter overrides the explicit dates; with no period, the begin and end dates
      // read above are used as they are.
      if ( !String.IsNullOrEmpty( periodHttpValue ) )
      {
        // The prefix test ignores case, and both branches drop the first two characters before
        // splitting the remainder on ';'.
        if ( periodHttpValue.StartsWith( ResourceStrings.ea( 232 ), StringComparison.OrdinalIgnoreCase ) )
        {
          // period given as tick offsets from now
          periodHttpValue = periodHttpValue.Remove( 0, 2 );
          period = periodHttpValue.Split( ';' );
          // Both parts are signed tick offsets added to the current UTC time; for example, a
          // remainder of "-864000000000;0" puts sinceTickTime one day before now (864,000,000,000
          // ticks is 24 hours) and toTickTime at now.
          sinceTickTime = DateTime.UtcNow.Ticks + Convert.ToInt64( period[0] );
          toTickTime = DateTime.UtcNow.Ticks + Convert.ToInt64( period[1] );
          // Formatting the UTC instant as a local short date and parsing it back drops the time of
          // day, so the range starts and ends at local midnight.
          sinceDate = Convert.ToDateTime( pageController.FormatUtcToLocal( new DateTime( sinceTickTime ),
            pageController.DateTimeFormat.ShortDatePattern ) );
          toDate = Convert.ToDateTime( pageController.FormatUtcToLocal( new DateTime( toTickTime ),
            pageController.DateTimeFormat.ShortDatePattern ) );
          // The midnight-aligned local dates are then converted back to UTC, so the queries cover
          // whole local days.
          beginDate = pageController.GetUtcFromLocal( sinceDate );
          endDate = pageController.GetUtcFromLocal( toDate );
        }
        else
        {
          // period given as a month of the current year
          periodHttpValue = periodHttpValue.Remove( 0, 2 );
          period = periodHttpValue.Split( ';' );
          // Only the first part is used, as a month number in the current local year; for example,
          // a remainder of "3" gives sinceDate as the first of March of this year.
          sinceDate = new DateTime( Convert.ToDateTime( pageController.FormatUtcToLocal( DateTime.UtcNow,
            pageController.DateTimeFormat.ShortDatePattern ) ).Year, Convert.ToInt32( period[0] ), 1 );
          // The end is exclusive, being the first day of the next month, and AddMonths moves
          // December on to January of the following year.
          toDate = sinceDate.AddMonths( 1 );
          beginDate = pageController.GetUtcFromLocal( sinceDate );
          endDate = pageController.GetUtcFromLocal( toDate );
        }
      }
      else
      {
        // sinceDate keeps the begin date as given for display, while toDate is moved one day past
        // the end date to match the exclusive bound that the display code expects.
        sinceDate = beginDate;
        toDate = endDate.AddDays( 1 );
        beginDate = pageController.GetUtcFromLocal( new DateTime( beginDate.Year, beginDate.Month, beginDate.Day ) );
        // Both bounds are truncated to local midnight before conversion, and the end is moved to
        // the midnight after the chosen end day, so that whole last day is included in the range.
        endDate = pageController.GetUtcFromLocal( new DateTime( endDate.Year, endDate.Month, endDate.Day ).AddDays( 1 ) );
      }
      #endregion

      #region report managers
      // Enterprise and evaluation editions get the manager built from the lists of providers and
      // connection strings together with the distributed-statistics flag; every other edition, and
      // a missing license, uses the single default database.
      if ( pageController.LicenseProperties != null
        && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise
          || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Evaluation ) )
      {
        rptManager = new ByProcessReportManager( pageController.DatabaseProviderNames,
          pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics );
      }
      else
      {
        rptManager = new ByProcessReportManager( pageController.DatabaseProviderName,
          pageController.DatabaseConnectionString );
      }
      // The workflow manager is used only in the limited-supervisor branch, to list process ids
      // and build the super-user instance query.
      workflowManager = new WorkflowsManager( pageController.WorkflowProperties );
      #endregion

      #region get process list and rights
      try
      {
        // With only an id, the process name is looked up first, so that the name-based lookup
        // below also runs and resolves processID with the current execution mode.
        if ( String.IsNullOrEmpty( processSearchedName ) && processIdHttpValue != -1 )
        {
          processSearchedName = rptManager.GetProcessNameById( processIdHttpValue );
          if ( !pageController.PortalDisplayCodeNames )
          {
            htmlProcessDescription = rptManager.GetProcessDescriptionById( processIdHttpValue );
          }
        }

        if ( !String.IsNullOrEmpty( processSearchedName ) )
        {
          // processID stays -1 when no name was given or resolved, and -1 then flows into the row
          // filter and the filter criteria below.
          processID = rptManager.GetProcessIdByProcessName( processSearchedName, executionMode, false );

          // verify display name
          if ( !pageController.PortalDisplayCodeNames )
          {
            // This replaces any description fetched from the id above with the one for the process
            // resolved by name and execution mode.
            htmlProcessDescription = rptManager.GetProcessDescriptionById( processID );
          }
        }

        // Supervisors with limited rights get both a data-based condition and a SQL query
        // restricting process instances, and filterTable stays empty for them.
        if ( pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight )
        {
          // determine impossible conditions because of process supervision groups
          dSRelevantData = ReportLogger.BuildParameterDataSet( pageController, false );
          if ( dSRelevantData != null )
          {
            filterByUser = rptManager.GetConditionOnRelevantData( dSRelevantData, ResourceStrings.ea( 333 ) );
          }

          // The execution mode goes over as an integer unless it is still the default; for
          // example, "2" is passed as 2 and the default value as -1.
          List<int> processIdList = workflowManager.GetProcessIdList( -1, -1, processSearchedName,
            ( executionMode != ResourceStrings.ea( 29 ) ? Convert.ToInt32( executionMode ) : -1 ) );

          // superUsersQuery is passed unchanged to every report query below; the other branch sets
          // it to an empty string instead.
          superUsersQuery = workflowManager.GetSQLQueryProcessInstancesForSuperUsers(
            pageController.CurrentUserIdentity, ResourceStrings.ea( 333 ), processIdList );
        }
        else
        {
          // determine impossible conditions because of process folder manager rights
          dSRelevantData = ReportLogger.BuildReportParameterDataSet( pageController );
          if ( dSRelevantData != null )
          {
            filterByUser = rptManager.GetConditionOnRelevantData( dSRelevantData, ResourceStrings.ea( 333 ) );
            filterTable = (Hashtable) dSRelevantData.Tables[ResourceStrings.ea( 334 )].ExtendedProperties[ResourceStrings.ea( 335 )];
          }
          superUsersQuery = string.Empty;
        }

        // The branches run in a fixed order, so a user with several roles is treated by the first
        // role that matches: administrator, then folder manager, then supervisor.
        if ( ( (UserIdentity) pageController.CurrentUserIdentity ).IsAdministrator )
        {
          foldersAccessToRead = rptManager.GetAllFoldersForAdminUser();
          dTProcessesFolder = rptManager.GetProcessesInFolderOrCategory( processListInFolderHttpValue,
            processListInCatHttpValue, false, null, false, null, pageController.PortalDisplayCodeNames );
        }
        else if ( pageController.CurrentUserIdentity.IsProcessFolderManager )
        {
          // The folder ids the user manages are joined with the same separator that is later used
          // between requester ids, and then resolved to folders.
          foldersAccessToRead = rptManager.GetFoldersFromIds( StringsHelper.Join(
            ResourceStrings.ea( 36 ), pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys ) );

          dTProcessesFolder = rptManager.GetProcessesInFolderOrCategory( processListInFolderHttpValue,
            processListInCatHttpValue, false, null, true, foldersAccessToRead, pageController.PortalDisplayCodeNames );

          // A folder manager who is also a supervisor and has not picked a specific folder also
          // sees the processes they supervise, merged into the same table.
          if ( processListInFolderHttpValue == ResourceStrings.ea( 33 ) &&
              pageController.CurrentUserIdentity.IsProcessSupervisor )
          {
            dTProcessesCat = rptManager.GetProcessesInFolderOrCategory( ResourceStrings.ea( 33 ),
              processListInCatHttpValue, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor,
              false, null, pageController.PortalDisplayCodeNames );
            // Merge copies the category rows into the folder table, so the category table can be
            // disposed straight away.
            dTProcessesFolder.Merge( dTProcessesCat );
            dTProcessesCat.Dispose();
          }
        }
        else if ( pageController.CurrentUserIdentity.IsProcessSupervisor )
        {
          foldersAccessToRead = new Hashtable();
          dTProcessesFolder = rptManager.GetProcessesInFolderOrCategory( ResourceStrings.ea( 33 ),
            processListInCatHttpValue, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor,
            false, null, pageController.PortalDisplayCodeNames );
        }

        // A chosen execution mode narrows the visible processes to the resolved processID;
        // otherwise a searched name narrows them by name.
        if ( executionMode != ResourceStrings.ea( 29 ) )
          dTProcessesFolder.DefaultView.RowFilter = ResourceStrings.ea( 336 ) + processID.ToString();
        else if ( !String.IsNullOrEmpty( processSearchedName ) )
          dTProcessesFolder.DefaultView.RowFilter = ResourceStrings.ea( 259 ) + processSearchedName.Replace
            ( ResourceStrings.ea( 260 ), ResourceStrings.ea( 337 ) ) + ResourceStrings.ea( 260 );

        #region set filter for requester
        // The requester lookup uses the resolved processID, the status and the UTC range, so only
        // requesters active for those criteria are collected.
        if ( !String.IsNullOrEmpty( requesterAccount ) )
        {
          dSRequesters = rptManager.GetRequesters( processID, requesterAccount, requesterStatus,
            beginDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, superUsersQuery );

          if ( dSRequesters.Tables[ResourceStrings.ea( 571 )].Rows.Count == 0 )
          {
            requesters = ResourceStrings.ea( 267 ); // if not, there would not be any filter.
          }
          else
          {
            // Every matching requester id is appended with a trailing separator; for example, ids
            // 12 and 15 build "12", separator, "15", separator, and the trim below removes the
            // last character.
            requestersEnumerator = dSRequesters.Tables[ResourceStrings.ea( 571 )].DefaultView.GetEnumerator();

            while ( requestersEnumerator.MoveNext() )
            {
              requesterRecord = (DataRowView) requestersEnumerator.Current;
              requesters += DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 572 ), 0 ) + ResourceStrings.ea( 36 );
            }
            // The trim removes just one character, so it relies on the separator being one
            // character long.
            if ( !String.IsNullOrEmpty( requesters ) )
            {
              // remove last separator
              requesters = requesters.Substring( 0, requesters.Length - 1 );
            }
          }
        }
        #endregion
      }
      catch ( Exception exc )
      {
        // Any failure while resolving processes, rights or requesters stops here, before the page
        // header is written, so only the error message is sent.
        pageController.WriteErrorMessage( pageController.GetLabel( ResourceStrings.ea( 37 ) ),
          pageController.GetLabel( ResourceStrings.ea( 38 ) ), exc );
        return;
      }
      #endregion

      // filter formating
      filterCriteria = new FilterCriteriaCollection();
      // The process criterion is the single resolved id when an execution mode is chosen,
      // otherwise the list of ids still visible in the filtered view, and with an empty view a
      // criterion on -1 is added so the queries are never left without one.
      if ( executionMode != ResourceStrings.ea( 29 ) )
        filterCriteria.Add( new FilterCriteria( ResourceStrings.ea( 266 ), processID, ResourceStrings.ea( 338 ), ComparisonOperators.Equal ) );
      else if ( dTProcessesFolder.DefaultView.Count > 0 )
        filterCriteria.Add( new FilterCriteria( ResourceStrings.ea( 266 ),
          ReportLogger.JoinColumnValues( dTProcessesFolder.DefaultView.ToTable(), ResourceStrings.ea( 266 ) ),
          ResourceStrings.ea( 338 ), ComparisonOperators.InValueList ) );
      else
        filterCriteria.Add( new FilterCriteria( ResourceStrings.ea( 266 ), -1, ResourceStrings.ea( 338 ), ComparisonOperators.Equal ) );

      // filter on requester status
      if ( !requesterStatus.Equals( ResourceStrings.ea( 29 ), StringComparison.OrdinalIgnoreCase ) )
        filterCriteria.Add( new FilterCriteria( ResourceStrings.ea( 30 ), requesterStatus,
          ResourceStrings.ea( 339 ), ComparisonOperators.Equal ) );

      // processIds holds the distinct ids of the visible processes; only the category volume and
      // duration queries and the two lead-time checks use it, not the criteria built above.
      processIds = ReportLogger.GetDistinctColumnValues( dTProcessesFolder.DefaultView.ToTable(), ResourceStrings.ea( 266 ) );

      #region page header
      // The header and the script and chart-template references below must be written before any
      // report section, because the sections call the chart scripts registered here.
      pageController.BuildHtmlHeader( ResourceStrings.ea( 340 ),
        false, false, true, ResourceStrings.ea( 40 ), true, false, true, ResourceStrings.ea( 341 ) );

      pageController.Write( ResourceStrings.ea( 42 ) + pageController.JsFolderPath + ResourceStrings.ea( 342 ) );
      pageController.Write( ResourceStrings.ea( 343 ) );
      pageController.Write( ResourceStrings.ea( 344 ) );
      pageController.Write( ResourceStrings.ea( 57 ) );
      // The chart template path is written with one substring replaced, and the template extension
      // is written separately a few lines further down.
      pageController.Write( ResourceStrings.ea( 345 ) + pageController.ReportsChartTemplatePath.Replace(
        ResourceStrings.ea( 346 ), ResourceStrings.ea( 347 ) ) + ResourceStrings.ea( 300 ) );
      pageController.Write( ResourceStrings.ea( 61 ) );
      pageController.Write( ResourceStrings.ea( 348 ) );
      pageController.Write( ResourceStrings.ea( 57 ) );
      pageController.Write( ResourceStrings.ea( 345 ) + pageController.ReportsChartTemplateExtension + ResourceStrings.ea( 300 ) );
      pageController.Write( ResourceStrings.ea( 61 ) );

      // JavaScript functions
      actionChart = ResourceStrings.ea( 386 );
      // The action-chart script block is written once here and serves every chart toolbar in the
      // sections below.
      pageController.Write( actionChart );
      pageController.Write( ResourceStrings.ea( 133 ) );
      #endregion

      #region search information
      // The period comparisons see periodHttpValue after the two leading characters were removed,
      // so the values compared against are the trimmed forms.
      if ( periodHttpValue == ResourceStrings.ea( 573 ) )
      {
        htmlPeriod = pageController.GetLabel( ResourceStrings.ea( 164 ) );
      }
      else if ( periodHttpValue == ResourceStrings.ea( 574 ) )
      {
        htmlPeriod = sinceDate.ToShortDateString();
      }
      else
      {
        // toDate is exclusive, so the label shows the day before it as the last day of the range.
        htmlPeriod = pageController.GetLabel( ResourceStrings.ea( 575 ), (object) sinceDate.ToShortDateString() ) +
          ResourceStrings.ea( 391 ) +
          pageController.GetLabel( ResourceStrings.ea( 576 ), (object) toDate.AddDays( -1 ).ToShortDateString() );
      }

      // When requesters matched, the two name fields of the last row are formatted into a display
      // name and appended to the period label.
      if ( dSRequesters != null && dSRequesters.Tables[ResourceStrings.ea( 571 )].Rows.Count > 0 )
      {
        // Only the last row is used, so when several requester ids matched, the name of the last
        // one stands for all of them in the label.
        requester = dSRequesters.Tables[ResourceStrings.ea( 571 )].Rows[dSRequesters.Tables[ResourceStrings.ea( 571 )].Rows.Count - 1];
        requesterDisplayName = pageController.GetLabel( ResourceStrings.ea( 493 ), (object) new string[]
          { requester[ResourceStrings.ea( 316 )].ToString(), requester[ResourceStrings.ea( 317 )].ToString() } );
        htmlPeriod += pageController.GetLabel( ResourceStrings.ea( 577 ), (object) requesterDisplayName );
      }
      else if ( !String.IsNullOrEmpty( requesterAccount ) )
      {
        // An account was given but matched nobody, so a separate label is appended instead of a
        // name.
        htmlPeriod += pageController.GetLabel( ResourceStrings.ea( 578 ) );
      }

      if ( dSRequesters != null )
      {
        // The requester data set is no longer needed, because the id list was already built into
        // the requesters string.
        dSRequesters.Dispose();
      }

      // The title gets a process part only when the searched name differs from the default value
      // used for the folder and category list parameters.
      titlePage = pageController.GetLabel( ResourceStrings.ea( 680 ) );
      if ( processSearchedName != ResourceStrings.ea( 33 ) )
      {
        // With code names off, the description is cut to 70 characters; with them on, the raw
        // process name is shown in full.
        titlePage = titlePage + ResourceStrings.ea( 681 ) + ( pageController.PortalDisplayCodeNames ?
          processSearchedName : StringsHelper.Ellipses( htmlProcessDescription, 70 ) );
      }

      // The save-window scripts, the export form (carrying the title and period label) and the
      // chart service scripts are written before the report tables that use them.
      BuildSaveWindowScripts( pageController );
      ReportLogger.RenderExportForm( pageController, ResourceStrings.ea( 145 ), titlePage, htmlPeriod );
      ReportLogger.RenderChartServiceScripts( pageController );

      htmlScript = ResourceStrings.ea( 392 );
      pageController.Write( htmlScript );
      pageController.Write( ResourceStrings.ea( 428 ) + pageController.ScriptPath + ResourceStrings.ea( 170 ), false );
      #endregion

      #region hidden fields
      // These hidden fields echo the current parameters, so a resubmitted form rebuilds the same
      // report with the same process, mode, lists, requester and status.
      pageController.RegisterHiddenField( ResourceStrings.ea( 144 ), ResourceStrings.ea( 145 ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 409 ), string.Empty );
      pageController.RegisterHiddenField( ResourceStrings.ea( 27 ), processSearchedName );
      pageController.RegisterHiddenField( ResourceStrings.ea( 28 ), executionMode );
      pageController.RegisterHiddenField( ResourceStrings.ea( 32 ), processListInFolderHttpValue );
      pageController.RegisterHiddenField( ResourceStrings.ea( 34 ), processListInCatHttpValue );
      pageController.RegisterHiddenField( ResourceStrings.ea( 570 ), requesterAccount );
      // The period is re-read from the request here, because periodHttpValue has been trimmed and
      // would not round-trip.
      pageController.RegisterHiddenField( ResourceStrings.ea( 22 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 22 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 23 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 23 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 24 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 24 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 25 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 25 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 26 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 26 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 30 ), requesterStatus );
      pageController.RegisterHiddenField( ResourceStrings.ea( 31 ), processIdHttpValue );
      pageController.RegisterHiddenField( ResourceStrings.ea( 146 ), ResourceStrings.ea( 320 ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 396 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 396 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 397 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 397 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 398 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 398 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 399 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 399 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 400 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 400 ), string.Empty ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 35 ),
        pageController.GetHttpParameter( ResourceStrings.ea( 35 ), string.Empty ) );

      pageController.Write( ResourceStrings.ea( 290 ) );
      #endregion

      // Without sharing, view elements are built from a lowercased, rewritten script path and the
      // resolved processID; with sharing, a fixed block of markup is written instead.
      if ( !shareInformation )
      {
        pageController.BuildViewElements( pageController.ScriptPath.ToLower().Replace( ResourceStrings.ea( 402 ),
          ResourceStrings.ea( 403 ) ), ResourceStrings.ea( 404 ), processID );
      }
      else
      {
        pageController.Write( ResourceStrings.ea( 343 ) );
        pageController.Write( ResourceStrings.ea( 429 ) );
        pageController.Write( ResourceStrings.ea( 430 ) );
        pageController.Write( ResourceStrings.ea( 431 ) );
        pageController.Write( ResourceStrings.ea( 432 ) );
        pageController.Write( ResourceStrings.ea( 433 ) );
        pageController.Write( ResourceStrings.ea( 434 ) );
        pageController.Write( ResourceStrings.ea( 133 ) );
      }

      #region execute query
      // Every query receives the same criteria, relevant-data condition, filter table, UTC range,
      // limited-access flag and super-user query; only the criteria change partway through.
      try
      {
        bool limitedAccess = pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight;

        // These request-level counts and averages run before the requester criterion is swapped in
        // below, so they reflect the process and status filters only.
        runningRequesters = rptManager.CountNbOfDifferentRequester
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        runningRequests = rptManager.CountNbOfRunningRequest
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        overdueRunningRequests = rptManager.CountNbOfOverdueRequestInProgress
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        runningRequestsWithOverdueActions = rptManager.CountNbOfRunningRequestWithOverdueActions
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        closedRequests = rptManager.CountNbOfClosedRequests
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        closedRequestsWithOverdue = rptManager.CountNbOfClosedRequestsWithOverdue
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        closedRequestsWithOverdueActions = rptManager.CountNbOfClosedRequestsWithOverdueActions
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );

        avgDuration = rptManager.GetAverageOfRealizationDuration
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        avgLeadDuration = rptManager.GetAverageOfRealizationDurationExceptOverdue
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        reqPerDay = rptManager.CountNbOfRequestsPerDay
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );

        dSTopRequesters = rptManager.GetResultsForTopRequesters(
          filterCriteria, filterByUser, filterTable, beginDate, endDate,
          pageController.ReportsTopRequestersNumber, limitedAccess, superUsersQuery );

        // format durations
        htmlRequirementDuration = FormatActivityDuration( rptManager, pageController, avgDuration );
        // The two average durations are turned into display strings here, so the table rows below
        // can print them as text.
        htmlLeadDuration = FormatActivityDuration( rptManager, pageController, avgLeadDuration );

        // From this point the criteria hold the requester id list in place of the criterion
        // removed on the next line, so only the participant and action queries that follow are
        // narrowed to those requesters.
        if ( !String.IsNullOrEmpty( requesters ) )
        {
          // If no requester matched, requesters holds the value set in the lookup block rather
          // than being empty, so the action queries still receive a requester list instead of
          // running without one.
          filterCriteria.Remove( ResourceStrings.ea( 682 ) );
          filterCriteria.Add( new FilterCriteria( ResourceStrings.ea( 683 ), requesters,
            ComparisonOperators.InValueList ) );
        }

        // The participant and action counts, top participants and category tables all run with the
        // requester-narrowed criteria.
        differentParticipants = rptManager.GetNbOfDifferentParticipant
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        runningActions = rptManager.GetNbOfRunningAction
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        overdueActions = rptManager.GetNbOfOverdueAction
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        closedActions = rptManager.GetNbOfClosedAction
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        closedActionsWithOverdue = rptManager.GetNbOfClosedActionWithOverdue
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        toAssignActions = rptManager.GetNbOfActionToAssign
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );
        toDoActions = rptManager.GetNbOfActionToDo
          ( filterCriteria, filterByUser, filterTable, beginDate, endDate, limitedAccess, superUsersQuery );

        dSTopParticipants = rptManager.GetResultsForTopParticipants(
          filterCriteria, filterByUser, filterTable, beginDate, endDate,
          pageController.ReportsTopParticipantsNumber, limitedAccess, superUsersQuery );

        // The category queries also take processIds, so they are limited to the processes visible
        // in the filtered view.
        dSNbOfActionsByCategories = rptManager.GetResultsByActionVolume( filterCriteria,
          filterByUser, filterTable, beginDate, endDate, processIds, limitedAccess, superUsersQuery );
        dSNbOfActionsByType = rptManager.GetResultsByActionDuration( filterCriteria,
          filterByUser, filterTable, beginDate, endDate, processIds, limitedAccess, superUsersQuery );

        // These two flags only decide which overdue rows, chart series and lead-time columns are
        // shown; they do not change any query.
        leadTimeProcessExists = rptManager.ProcessWithLeadTimeExists( processIds );
        leadTimeActionExists = rptManager.ActionWithLeadTimeExists( processIds );
      }
      catch ( Exception exc )
      {
        // Unlike the first error path, this one runs after the header, scripts and hidden fields
        // were written, so the message appears inside a partly built page.
        pageController.WriteErrorMessage( pageController.GetLabel( ResourceStrings.ea( 37 ) ),
          pageController.GetLabel( ResourceStrings.ea( 38 ) ), exc );
        return;
      }
      #endregion

      #region requests statistics
      // Two headings open the request statistics before its rows.
      pageController.Write( ResourceStrings.ea( 435 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 436 ) + pageController.GetLabel( ResourceStrings.ea( 684 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      pageController.Write( ResourceStrings.ea( 438 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 685 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      // Each row toggles the shading flag just before it is written, so rows that are skipped when
      // no lead time exists do not break the alternation.
      showRowInAlternate = true;
      pageController.Write( ResourceStrings.ea( 441 ) );
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 590 ), runningRequesters );

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 591 ), runningRequests );

      // Overdue request rows appear only when at least one visible process defines a lead time.
      if ( leadTimeProcessExists )
      {
        showRowInAlternate = !showRowInAlternate;
        WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 592 ), overdueRunningRequests );
      }

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 593 ), runningRequestsWithOverdueActions );

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 594 ), closedRequests );

      if ( leadTimeProcessExists )
      {
        showRowInAlternate = !showRowInAlternate;
        WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 595 ), closedRequestsWithOverdue );
      }

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 596 ), closedRequestsWithOverdueActions );

      showRowInAlternate = !showRowInAlternate;
      // Durations are passed as the formatted strings, while counts are passed as numbers and
      // turned into text by the row helper.
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 597 ), htmlRequirementDuration );

      if ( leadTimeProcessExists )
      {
        showRowInAlternate = !showRowInAlternate;
        WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 598 ), htmlLeadDuration );
      }

      showRowInAlternate = !showRowInAlternate;
      // reqPerDay is a double, so it is written with the default number formatting of the current
      // culture.
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 599 ), reqPerDay );
      pageController.Write( ResourceStrings.ea( 285 ) );
      #endregion

      #region top requesters
      // The whole top requesters section, including its chart toolbar and hidden chart data, is
      // written only when the report returned rows.
      if ( dSTopRequesters.Tables.Contains( ResourceStrings.ea( 600 ) ) &&
        dSTopRequesters.Tables[ResourceStrings.ea( 600 )].Rows.Count != 0 )
      {
        chartId = ResourceStrings.ea( 686 );
        pageController.Write( ResourceStrings.ea( 438 ) );
        pageController.Write( ResourceStrings.ea( 140 ) );
        pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 687 ) ) + ResourceStrings.ea( 153 ) );
        // The toolbar offers two chart types, each written as a label and a title around a fixed
        // fragment, and is closed by the markup that follows.
        WriteActivityChartToolbarStart( pageController, chartId );
        pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 688 ) ) +
          ResourceStrings.ea( 468 ) + pageController.GetLabel( ResourceStrings.ea( 689 ) ) + ResourceStrings.ea( 161 ), false );
        pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 690 ) ) +
          ResourceStrings.ea( 607 ) + pageController.GetLabel( ResourceStrings.ea( 691 ) ) + ResourceStrings.ea( 161 ), false );
        pageController.Write( ResourceStrings.ea( 227 ), false );
        pageController.Write( ResourceStrings.ea( 238 ) );
        pageController.Write( ResourceStrings.ea( 239 ) );
        pageController.Write( ResourceStrings.ea( 285 ) );

        // chartId ties the table container to the toolbar links and to the hidden data field
        // rendered below.
        pageController.Write( ResourceStrings.ea( 479 ) + chartId + ResourceStrings.ea( 480 ) );
        pageController.Write( ResourceStrings.ea( 441 ) );
        pageController.Write( ResourceStrings.ea( 140 ) );
        // The first column uses the first-cell start tag and every other column the numeric-cell
        // tag; the same pairing is used in each detail table.
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 609 ), ResourceStrings.ea( 692 ) );
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 614 ) );
        pageController.Write( ResourceStrings.ea( 491 ) );
        pageController.Write( ResourceStrings.ea( 239 ) );

        // Shading restarts at false and is toggled before each row, so the first data row is
        // written with the alternate class.
        requestersEnumerator = dSTopRequesters.Tables[ResourceStrings.ea( 458 )].DefaultView.GetEnumerator();
        rowIndex = 0;
        showRowInAlternate = false;
        while ( requestersEnumerator.MoveNext() && rowIndex <= pageController.ReportsTopUsersNumber )
        {
          requesterRecord = (DataRowView) requestersEnumerator.Current;
          showRowInAlternate = !showRowInAlternate;
          pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
          pageController.Write( ResourceStrings.ea( 527 ), false );
          // The requester name is HTML-encoded before writing, and missing name fields fall back
          // to empty strings.
          pageController.Write( ResourceStrings.ea( 240 ) + pageController.Server.HtmlEncode( pageController.GetLabel(
            ResourceStrings.ea( 493 ), (object) new string[] {
              DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 316 ), "" ),
              DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 317 ), "" ) } ) ) +
            ResourceStrings.ea( 153 ) );
          pageController.Write( ResourceStrings.ea( 503 ), false );
          pageController.Write( ResourceStrings.ea( 240 ) +
            DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 616 ), 0 ) + ResourceStrings.ea( 693 ) );
          pageController.Write( ResourceStrings.ea( 506 ) );
          pageController.Write( ResourceStrings.ea( 239 ) );
        }
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );

        // rename columns for popups
        ReportLogger.SortTable( dSTopRequesters, ResourceStrings.ea( 458 ), ResourceStrings.ea( 616 ), ResourceStrings.ea( 401 ) );
        // The renames happen after the HTML rows were written, because those rows read the columns
        // by their original names; the chart popup data then carries localized column headers.
        dSTopRequesters.Tables[ResourceStrings.ea( 458 )].Columns[ResourceStrings.ea( 570 )].ColumnName =
          pageController.GetLabel( ResourceStrings.ea( 694 ) );
        dSTopRequesters.Tables[ResourceStrings.ea( 458 )].Columns[ResourceStrings.ea( 616 )].ColumnName =
          pageController.GetLabel( ResourceStrings.ea( 695 ) );
        // The sorted, relabelled data set is stored in a hidden field under chartId for the chart
        // scripts to read.
        ReportLogger.RenderDataSetHiddenField( pageController, chartId, dSTopRequesters );
      }
      // Flushing sends the request statistics and top requesters to the client before the action
      // sections are written.
      pageController.Response.Flush();
      // The data set is disposed whether or not the section was rendered.
      dSTopRequesters.Dispose();
      #endregion

      #region actions statistics
      // The action statistics section follows the same heading and row layout as the request
      // statistics.
      pageController.Write( ResourceStrings.ea( 532 ) );
      pageController.Write( ResourceStrings.ea( 435 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 436 ) + pageController.GetLabel( ResourceStrings.ea( 696 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      pageController.Write( ResourceStrings.ea( 697 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 685 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      // Shading restarts here, so this table alternates independently of the previous ones.
      showRowInAlternate = true;
      pageController.Write( ResourceStrings.ea( 441 ) );
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 698 ), differentParticipants );

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 699 ), runningActions );

      // Overdue action rows appear only when a visible process defines a lead time for an action.
      if ( leadTimeActionExists )
      {
        showRowInAlternate = !showRowInAlternate;
        WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 700 ), overdueActions );
      }

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 701 ), closedActions );

      if ( leadTimeActionExists )
      {
        showRowInAlternate = !showRowInAlternate;
        WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 702 ), closedActionsWithOverdue );
      }

      showRowInAlternate = !showRowInAlternate;
      WriteActivityCountRow( pageController, showRowInAlternate, ResourceStrings.ea( 703 ), toAssignActions );

      showRowInAlternate = !showRowInAlternate;
      // The to-do row is written inline with its own label and value cell markup rather than
      // through the count-row helper, and it also closes the table.
      pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
      pageController.Write( ResourceStrings.ea( 704 ) + pageController.GetLabel( ResourceStrings.ea( 705 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 706 ) + toDoActions + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 450 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );
      #endregion

      #region top participants
      // Top participants are rendered like the top requesters, but the data set goes into the
      // hidden field without sorting or renaming.
      if ( dSTopParticipants.Tables.Contains( ResourceStrings.ea( 600 ) ) &&
        dSTopParticipants.Tables[ResourceStrings.ea( 600 )].Rows.Count != 0 )
      {
        chartId = ResourceStrings.ea( 707 );
        pageController.Write( ResourceStrings.ea( 438 ) );
        pageController.Write( ResourceStrings.ea( 140 ) );
        pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 708 ) ) + ResourceStrings.ea( 153 ) );
        WriteActivityChartToolbarStart( pageController, chartId );
        pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 709 ) ) +
          ResourceStrings.ea( 468 ) + pageController.GetLabel( ResourceStrings.ea( 710 ) ) + ResourceStrings.ea( 161 ), false );
        pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 711 ) ) +
          ResourceStrings.ea( 607 ) + pageController.GetLabel( ResourceStrings.ea( 712 ) ) + ResourceStrings.ea( 161 ), false );
        pageController.Write( ResourceStrings.ea( 227 ), false );
        pageController.Write( ResourceStrings.ea( 238 ) );
        pageController.Write( ResourceStrings.ea( 239 ) );
        pageController.Write( ResourceStrings.ea( 285 ) );

        pageController.Write( ResourceStrings.ea( 479 ) + chartId + ResourceStrings.ea( 480 ) );
        pageController.Write( ResourceStrings.ea( 441 ) );
        pageController.Write( ResourceStrings.ea( 140 ) );
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 609 ), ResourceStrings.ea( 694 ) );
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 695 ) );
        pageController.Write( ResourceStrings.ea( 491 ) );
        pageController.Write( ResourceStrings.ea( 239 ) );

        requestersEnumerator = dSTopParticipants.Tables[ResourceStrings.ea( 458 )].DefaultView.GetEnumerator();
        showRowInAlternate = false;
        // rowIndex runs from 0 while the condition uses <=, so at most ReportsTopUsersNumber + 1
        // rows are written; for example, a setting of 10 allows indices 0 to 10, eleven rows.
        for ( rowIndex = 0; requestersEnumerator.MoveNext() && rowIndex <= pageController.ReportsTopUsersNumber; rowIndex++ )
        {
          requesterRecord = (DataRowView) requestersEnumerator.Current;
          showRowInAlternate = !showRowInAlternate;
          pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
          pageController.Write( ResourceStrings.ea( 527 ), false );
          pageController.Write( ResourceStrings.ea( 240 ) + pageController.Server.HtmlEncode( pageController.GetLabel(
            ResourceStrings.ea( 493 ), (object) new string[] {
              DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 316 ), "" ),
              DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 317 ), "" ) } ) ) +
            ResourceStrings.ea( 230 ), false );
          pageController.Write( ResourceStrings.ea( 238 ) );
          pageController.Write( ResourceStrings.ea( 503 ), false );
          pageController.Write( ResourceStrings.ea( 240 ) +
            DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 616 ), 0 ) + ResourceStrings.ea( 714 ), false );
          pageController.Write( ResourceStrings.ea( 238 ) );
          pageController.Write( ResourceStrings.ea( 506 ) );
          pageController.Write( ResourceStrings.ea( 239 ) );
        }
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );
        // The hidden chart data keeps the original column names and order for this table.
        ReportLogger.RenderDataSetHiddenField( pageController, chartId, dSTopParticipants );
      }
      dSTopParticipants.Dispose();
      #endregion

      #region by action category (volume)
      // The heading and table header of the volume section are written even when there is no data;
      // only the toolbar and data rows depend on results.
      chartId = ResourceStrings.ea( 715 );
      pageController.Write( ResourceStrings.ea( 438 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 716 ) ) + ResourceStrings.ea( 153 ) );

      if ( dSNbOfActionsByCategories.Tables.Contains( ResourceStrings.ea( 458 ) ) &&
        dSNbOfActionsByCategories.Tables[ResourceStrings.ea( 458 )].Rows.Count != 0 )
      {
        WriteActivityChartToolbarStart( pageController, chartId );
        pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 717 ) ) +
          ResourceStrings.ea( 468 ) + pageController.GetLabel( ResourceStrings.ea( 710 ) ) + ResourceStrings.ea( 161 ), false );
        // With lead times, six series are offered; without them, the four remaining series take
        // the first four of the same fixed second fragments in order.
        if ( leadTimeActionExists )
        {
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 718 ) ) +
            ResourceStrings.ea( 471 ) + pageController.GetLabel( ResourceStrings.ea( 719 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 720 ) ) +
            ResourceStrings.ea( 474 ) + pageController.GetLabel( ResourceStrings.ea( 721 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 722 ) ) +
            ResourceStrings.ea( 477 ) + pageController.GetLabel( ResourceStrings.ea( 723 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 724 ) ) +
            ResourceStrings.ea( 634 ) + pageController.GetLabel( ResourceStrings.ea( 725 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 726 ) ) +
            ResourceStrings.ea( 637 ) + pageController.GetLabel( ResourceStrings.ea( 727 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 728 ) ) +
            ResourceStrings.ea( 640 ) + pageController.GetLabel( ResourceStrings.ea( 729 ) ) + ResourceStrings.ea( 161 ), false );
        }
        else
        {
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 718 ) ) +
            ResourceStrings.ea( 471 ) + pageController.GetLabel( ResourceStrings.ea( 719 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 722 ) ) +
            ResourceStrings.ea( 474 ) + pageController.GetLabel( ResourceStrings.ea( 723 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 726 ) ) +
            ResourceStrings.ea( 477 ) + pageController.GetLabel( ResourceStrings.ea( 727 ) ) + ResourceStrings.ea( 161 ), false );
          pageController.Write( ResourceStrings.ea( 466 ) + pageController.GetLabel( ResourceStrings.ea( 728 ) ) +
            ResourceStrings.ea( 634 ) + pageController.GetLabel( ResourceStrings.ea( 729 ) ) + ResourceStrings.ea( 161 ), false );
        }
        pageController.Write( ResourceStrings.ea( 227 ), false );
        pageController.Write( ResourceStrings.ea( 238 ) );
      }
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      pageController.Write( ResourceStrings.ea( 479 ) + chartId + ResourceStrings.ea( 480 ) );
      pageController.Write( ResourceStrings.ea( 441 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      // The header order, with two columns that appear only with lead times, must match the cell
      // order written for each row and the columns kept in the chart data.
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 609 ), ResourceStrings.ea( 730 ) );
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 644 ) );
      if ( leadTimeActionExists )
      {
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 645 ) );
      }
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 647 ) );
      if ( leadTimeActionExists )
      {
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 648 ) );
      }
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 671 ) );
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 672 ) );
      pageController.Write( ResourceStrings.ea( 491 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );

      if ( dSNbOfActionsByCategories.Tables.Contains( ResourceStrings.ea( 458 ) ) &&
        dSNbOfActionsByCategories.Tables[ResourceStrings.ea( 458 )].Rows.Count != 0 )
      {
        requestersEnumerator = dSNbOfActionsByCategories.Tables[ResourceStrings.ea( 458 )].DefaultView.GetEnumerator();
        showRowInAlternate = false;
        while ( requestersEnumerator.MoveNext() )
        {
          requesterRecord = (DataRowView) requestersEnumerator.Current;
          showRowInAlternate = !showRowInAlternate;
          pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
          pageController.Write( ResourceStrings.ea( 527 ), false );
          pageController.Write( ResourceStrings.ea( 240 ) +
            DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 249 ), "" ) + ResourceStrings.ea( 153 ) );
          // Cells follow the header order; missing values are written as 0.
          WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 322 ), 0 ) );
          if ( leadTimeActionExists )
          {
            WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 487 ), 0 ) );
          }
          WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 489 ), 0 ) );
          if ( leadTimeActionExists )
          {
            WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 650 ), 0 ) );
          }
          WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 651 ), 0 ) );
          WriteActivityValueCell( pageController, DataAccess.GetInt32FieldValue( requesterRecord, ResourceStrings.ea( 652 ), 0 ) );
          pageController.Write( ResourceStrings.ea( 506 ) );
          pageController.Write( ResourceStrings.ea( 239 ) );
        }
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );

        // prepare columns for the chart data
        DataTable actionsByCategoryTable = dSNbOfActionsByCategories.Tables[0];
        // The three columns not shown in the table are dropped, and the shown ones are renamed to
        // the same labels as their headers, so the chart data matches the visible table.
        actionsByCategoryTable.Columns.Remove( ResourceStrings.ea( 492 ) );
        actionsByCategoryTable.Columns.Remove( ResourceStrings.ea( 508 ) );
        actionsByCategoryTable.Columns.Remove( ResourceStrings.ea( 509 ) );
        actionsByCategoryTable.Columns[ResourceStrings.ea( 249 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 730 ) );
        actionsByCategoryTable.Columns[ResourceStrings.ea( 322 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 644 ) );
        actionsByCategoryTable.Columns[ResourceStrings.ea( 489 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 647 ) );
        actionsByCategoryTable.Columns[ResourceStrings.ea( 651 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 671 ) );
        actionsByCategoryTable.Columns[ResourceStrings.ea( 652 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 672 ) );
        if ( leadTimeActionExists )
        {
          actionsByCategoryTable.Columns[ResourceStrings.ea( 487 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 645 ) );
          actionsByCategoryTable.Columns[ResourceStrings.ea( 650 )].ColumnName = pageController.GetLabel( ResourceStrings.ea( 648 ) );
        }
        else
        {
          // Without lead times the two lead-time columns are dropped as well, so the chart data
          // has exactly the columns shown in the table.
          actionsByCategoryTable.Columns.Remove( ResourceStrings.ea( 487 ) );
          actionsByCategoryTable.Columns.Remove( ResourceStrings.ea( 650 ) );
        }
        // The volume data goes into the hidden field under this section's chartId, after being
        // modified in place.
        ReportLogger.RenderDataSetHiddenField( pageController, chartId, dSNbOfActionsByCategories );
      }
      else
      {
        // With no rows, only the closing markup of the table and its container is written, leaving
        // the header row in place.
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );
      }
      dSNbOfActionsByCategories.Dispose();
      #endregion

      #region by action category (duration)
      // The duration section writes no toolbar and no hidden chart data, only the heading and the
      // table.
      chartId = ResourceStrings.ea( 731 );
      pageController.Write( ResourceStrings.ea( 438 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      pageController.Write( ResourceStrings.ea( 439 ) + pageController.GetLabel( ResourceStrings.ea( 732 ) ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
      pageController.Write( ResourceStrings.ea( 285 ) );

      pageController.Write( ResourceStrings.ea( 479 ) + chartId + ResourceStrings.ea( 480 ) );
      pageController.Write( ResourceStrings.ea( 441 ) );
      pageController.Write( ResourceStrings.ea( 140 ) );
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 609 ), ResourceStrings.ea( 730 ) );
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 676 ) );
      // The lead-time columns here must stay in step with the conditional cells written for each
      // row below.
      if ( leadTimeActionExists )
      {
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 677 ) );
      }
      WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 678 ) );
      if ( leadTimeActionExists )
      {
        WriteActivityColumnHeader( pageController, ResourceStrings.ea( 613 ), ResourceStrings.ea( 679 ) );
      }
      pageController.Write( ResourceStrings.ea( 491 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );

      if ( dSNbOfActionsByType.Tables.Contains( ResourceStrings.ea( 458 ) ) &&
        dSNbOfActionsByType.Tables[ResourceStrings.ea( 458 )].Rows.Count != 0 )
      {
        requestersEnumerator = dSNbOfActionsByType.Tables[ResourceStrings.ea( 458 )].DefaultView.GetEnumerator();
        showRowInAlternate = false;
        while ( requestersEnumerator.MoveNext() )
        {
          requesterRecord = (DataRowView) requestersEnumerator.Current;
          showRowInAlternate = !showRowInAlternate;
          pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
          pageController.Write( ResourceStrings.ea( 527 ), false );
          pageController.Write( ResourceStrings.ea( 240 ) +
            DataAccess.GetStringFieldValue( requesterRecord, ResourceStrings.ea( 249 ), "" ) + ResourceStrings.ea( 153 ) );
          // Each duration is read as a double, defaulting to 0, and formatted with the same
          // localized units as the request averages.
          WriteActivityValueCell( pageController, FormatActivityDuration( rptManager, pageController,
            DataAccess.GetDoubleFieldValue( requesterRecord, ResourceStrings.ea( 322 ), 0d ) ) );
          if ( leadTimeActionExists )
          {
            WriteActivityValueCell( pageController, FormatActivityDuration( rptManager, pageController,
              DataAccess.GetDoubleFieldValue( requesterRecord, ResourceStrings.ea( 487 ), 0d ) ) );
          }
          WriteActivityValueCell( pageController, FormatActivityDuration( rptManager, pageController,
            DataAccess.GetDoubleFieldValue( requesterRecord, ResourceStrings.ea( 489 ), 0d ) ) );
          if ( leadTimeActionExists )
          {
            WriteActivityValueCell( pageController, FormatActivityDuration( rptManager, pageController,
              DataAccess.GetDoubleFieldValue( requesterRecord, ResourceStrings.ea( 650 ), 0d ) ) );
          }
          pageController.Write( ResourceStrings.ea( 506 ) );
          pageController.Write( ResourceStrings.ea( 239 ) );
        }
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );
      }
      else
      {
        // The empty case closes the table the same way as the filled one, so the page structure is
        // the same either way.
        pageController.Write( ResourceStrings.ea( 285 ) );
        pageController.Write( ResourceStrings.ea( 507 ) );
      }
      #endregion

      #region page footer
      // The footer writes a script reference and repeats the view marker and process id hidden
      // fields with an empty field, separate from the ones written near the header.
      pageController.Write( ResourceStrings.ea( 426 ) + pageController.ScriptPath + ResourceStrings.ea( 427 ), false );
      pageController.RegisterHiddenField( ResourceStrings.ea( 144 ), ResourceStrings.ea( 145 ) );
      pageController.RegisterHiddenField( ResourceStrings.ea( 31 ), processIdHttpValue );
      pageController.RegisterHiddenField( ResourceStrings.ea( 393 ), "" );
      pageController.Write( ResourceStrings.ea( 290 ) );

      // The extra closing markup is written only in the view-elements mode, matching the block
      // opened for that mode earlier.
      if ( !shareInformation )
      {
        pageController.Write( ResourceStrings.ea( 569 ) );
      }

      // The duration data set is disposed only here, after its table has been written.
      dSNbOfActionsByType.Dispose();
      pageController.Write( ResourceStrings.ea( 294 ) );
      pageController.Write( ResourceStrings.ea( 295 ) );
      #endregion
    }
    #endregion

    #region helpers

    // opening tags of a table row, alternated or not
    private static string BuildActivityRowStartTag( bool showRowInAlternate )
    {
      // The chosen class is inserted three times into the opening markup; true selects the
      // alternate class.
      string rowClass = showRowInAlternate ? ResourceStrings.ea( 444 ) : ResourceStrings.ea( 443 );
      return ResourceStrings.ea( 442 ) + rowClass + ResourceStrings.ea( 587 ) + rowClass +
        ResourceStrings.ea( 588 ) + rowClass + ResourceStrings.ea( 589 );
    }

    // a statistics row: label and value
    private static void WriteActivityCountRow( PageController pageController, bool showRowInAlternate,
      string labelKey, object value )
    {
      // The value is concatenated as an object, so ints, doubles and preformatted duration strings
      // all go through their own ToString.
      pageController.Write( BuildActivityRowStartTag( showRowInAlternate ) );
      pageController.Write( ResourceStrings.ea( 445 ), false );
      pageController.Write( ResourceStrings.ea( 446 ) + pageController.GetLabel( labelKey ) + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 449 ), false );
      pageController.Write( ResourceStrings.ea( 240 ) + value + ResourceStrings.ea( 153 ) );
      pageController.Write( ResourceStrings.ea( 450 ) );
      pageController.Write( ResourceStrings.ea( 239 ) );
    }

    // a value cell of a detail table
    private static void WriteActivityValueCell( PageController pageController, object value )
    {
      // Writes a numeric-cell start and then the value, using the same text framing as the count
      // rows.
      pageController.Write( ResourceStrings.ea( 503 ), false );
      pageController.Write( ResourceStrings.ea( 240 ) + value + ResourceStrings.ea( 153 ) );
    }

    // a column header of a detail table
    private static void WriteActivityColumnHeader( PageController pageController, string cellStartTag, string labelKey )
    {
      // cellStartTag lets callers pick the first-column or numeric-column header style, and the
      // label key is localized before being written.
      pageController.Write( cellStartTag, false );
      pageController.Write( ResourceStrings.ea( 610 ) + pageController.GetLabel( labelKey ) + ResourceStrings.ea( 612 ) );
    }

    // beginning of the chart toolbar of a detail table
    private static void WriteActivityChartToolbarStart( PageController pageController, string chartId )
    {
      // chartId appears twice in the toolbar markup, so the toolbar controls the table container
      // written with the same id.
      pageController.Write( ResourceStrings.ea( 459 ), false );
      pageController.Write( ResourceStrings.ea( 240 ) + pageController.GetLabel( ResourceStrings.ea( 460 ) ) + ResourceStrings.ea( 230 ), false );
      pageController.Write( ResourceStrings.ea( 461 ) + chartId + ResourceStrings.ea( 462 ) + chartId + ResourceStrings.ea( 463 ), false );
      pageController.Write( ResourceStrings.ea( 464 ) + pageController.GetLabel( ResourceStrings.ea( 465 ) ) + ResourceStrings.ea( 161 ), false );
    }

    // format a duration with the localized abbreviations
    private static string FormatActivityDuration( ReportManager reportManager, PageController pageController, double duration )
    {
      // The manager does the conversion; this helper only supplies the six localized unit labels
      // it needs, in a fixed order.
      return reportManager.FormatDuration( duration,
        pageController.GetLabel( ResourceStrings.ea( 581 ) ),
        pageController.GetLabel( ResourceStrings.ea( 582 ) ),
        pageController.GetLabel( ResourceStrings.ea( 583 ) ),
        pageController.GetLabel( ResourceStrings.ea( 584 ) ),
        pageController.GetLabel( ResourceStrings.ea( 585 ) ),
        pageController.GetLabel( ResourceStrings.ea( 586 ) ) );
    }

    #endregion
  }
}
