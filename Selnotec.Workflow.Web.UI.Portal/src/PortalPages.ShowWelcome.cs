/*
 * Renders the portal home page as one HTML document, written in order through the PageController,
 * either for the signed-in user or, in delegation mode, for the delegating user. It first works
 * out whose identity it acts for, that user's role flags and comma-joined process id lists. It
 * then picks an optional process filter and loads the process data definitions that the lists show
 * as extra columns. Next it writes the header, hidden forms, favorites, new requests and views.
 * The personal lists follow, then search, manager follow-up, custom and comments sections, and a
 * closing script block. The lists share htProcessDataPosition, dvProcessesData,
 * _ConditionalCellsScript and _IsAlternatedCell, so each list must fill and reset them before the
 * next one uses them. Any failed data call writes an error message and returns at once, so the
 * page output ends at that point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public partial class PortalPages
    {
        /// <summary>
        /// Single entry point for the home page. pageController supplies the request parameters,
        /// the identities, portal settings, labels and the output writer. Every section below
        /// writes straight into the response, so the order of the calls in this method is the order
        /// of the HTML.
        /// </summary>
        public static void ShowWelcome(PageController pageController)
        {
            // The underscore-prefixed locals are scratch values reused by every section. Each list
            // overwrites them for every row, so a value only holds for the current row and must
            // not be read after a section has finished.
            string _CategoryName = null;
            string _PName = null;
            string _PDesc = null;
            string _PNameComplete;
            string _PDescComplete;
            string _ANameComplete;
            string _ADescComplete;
            string _RowClass;
            string _PdIDType;
            string _PdValue;
            // Collects jQuery colorbox bindings for FILE-type data columns while one list builds
            // its header. It is written inside a document-ready block after that list's table,
            // then cleared, so each list emits only the bindings for its own rel prefix.
            string _ConditionalCellsScript = string.Empty;
            string formatString;
            string formatCulture;
            string _PdName;
            string _PdDesc;
            int _PdWidth;
            int formatPrecision;
            int formatTimeZone;
            int iRequestCount;
            int iRequestCountPastDue;
            int iActionToDoCount;
            int iActionToDoCountPastDue;
            int _IDNewProcess;
            int _IDProcessInst;
            int _IDActivityInst;
            int _IDApplication;
            int _RowUtmIndex;
            int _RowIndex;
            bool _IsTest;
            // Drives row shading. A false value gives an empty class suffix and a true value gives
            // "Alternate", so the first row of a list is plain, the second is CellTextAlternate,
            // and so on. Sections reset it to false so that each list starts unshaded.
            bool _IsAlternatedCell = false;
            bool bIsFiltered;
            // Set only on unfiltered pages when the PortalCommonProcessDataNameList app setting is
            // non-empty. Together with bIsFiltered it decides whether the lists add process data
            // columns and fetch request data.
            bool bAreCommonProcessDataFound = false;
            double _PdNumericValue;
            DateTime _DateStart;
            DateTime _DateEnd;
            DateTime _PdDateTimeValue;
            DataSet dsProcesses = null;
            DataSet dsProcessDataList = null;
            // Raw request data fetched for the rows one list shows. dsRequestProcessData is the
            // per-request table that Helper.GetClientRequestsData builds from it, and the lists
            // look up their data cells in that table.
            DataSet dsProcessDataFilterList = null;
            DataSet dsRequestProcessData = null;
            DataSet dsDetailProcesses;
            // View over the merged request data, sorted on PROCESS_INST so that Find can return
            // the row for a request id. Each list rebuilds it from its own rows.
            DataView dvRequestProcessData = null;
            // View over the process data definitions, sorted by NAME. Find on a data name returns
            // the row index that is stored in htProcessDataPosition and later used to read type,
            // format and width.
            DataView dvProcessesData = null;
            DataView dvProcesses = null;
            // Maps each data name that may be shown to its row index in dvProcessesData. -1 means
            // the name has not been found yet or does not exist. Each list's header loop fills in
            // the indexes and its row loop reads them, so headers and cells are written for the
            // same names.
            Dictionary<string, int> htProcessDataPosition = null;

            // Receives the query parameters returned together with an EXISTS subquery. This path
            // is used when a list has more rows than the configured limit and cannot be filtered
            // by an id list.
            Hashtable hash;

            // Fetched once for the whole page. The same token goes to the generated client
            // functions and to the WFGEN_CSRF_TOKEN hidden field, so that posts made from either
            // can send it back.
            string csrfToken = pageController.GetDalviVioCsrfToken(true);


            // -1 means no process filter. The same -1 is also passed to the manager as the "all
            // processes" id string, e.g. iIDProcess.ToString() gives "-1".
            int iIDProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int iIDUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            // Compared with "Y" exactly, so a missing parameter or any other value leaves the
            // to-do list unexpanded.
            bool bIsExpandTodo = (pageController.GetHttpParameter("TODO_EXPAND", "N") == "Y");
            // True when FILTER_PROCESSID is missing or empty, meaning no filter was chosen on this
            // request. Only in that case may a user with a single available process be switched to
            // it automatically.
            bool bIsRefreshed = (pageController.GetHttpParameter("FILTER_PROCESSID", string.Empty) == string.Empty);

            // Both values are only passed on: LISTS_EXPAND goes to the client functions, and a
            // positive VIEW_POPUP_ID selects a saved home view popup further down.
            string sListsToExpand = pageController.GetHttpParameter("LISTS_EXPAND", string.Empty);
            int iIdPopupView = pageController.GetInt32HttpParameter("VIEW_POPUP_ID", -1);

            // bIsCategoryHeader makes grouped request rows start hidden. bIsCategoryEmptyHeader is
            // set once a category pass finds no rows; it is never cleared, so no later row writes
            // a category header.
            bool bIsCategoryHeader = false, bIsCategoryEmptyHeader = false;
            // Makes sure the plain column header row of the new request list is written at most
            // once, above the first process row.
            bool bIsFirstRequestPass = true;
            // Holds the last category name for which a header row was written. Its start value
            // makes the first grouped row write a header, unless a category happens to have
            // exactly this name.
            string _CategoryCollapse = "$FIRST$";
            // "Y" and "C" both group new request rows by category. "C" also starts every category
            // collapsed (see bIsCategoryHeader). Any other value gives one flat list.
            bool bGroupRequestByCategory = pageController.PortalNewRequestGroupByCategory == "Y" || pageController.PortalNewRequestGroupByCategory == "C";
            // With the APP_LAUNCH click action, action links that have an application get the
            // launch tooltip, and the flag is also handed to the client functions.
            bool bLaunchProcessAction = pageController.PortalActivityOnClickAction == "APP_LAUNCH";

            // Enterprise and Network editions build the manager over the full lists of provider
            // names and connection strings, plus the distributed home setting. Every other
            // edition, and a missing license, use the single default connection.
            PortalsManager WFApplicationHomeManage;
            if (null != pageController.LicenseProperties)
            {
                if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise)
                || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Network))
                {
                    WFApplicationHomeManage = new PortalsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome);
                }
                else
                {
                    WFApplicationHomeManage = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                }
            }
            else
            {
                WFApplicationHomeManage = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // The favorites and request-data helpers always use the single default connection,
            // even when the home manager spans several databases.
            FavoritesManager favoritesManager = new FavoritesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            Selnotec.Workflow.Processes.Runtime.Helper helpManager = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            bool bIsUserAdministrator;
            bool bIsUserFolderManager;
            bool bIsUserProcessSupervisor;

            // In delegation mode the role flags come from the delegating user's identity. It is
            // cast to WorkflowUserIdentity to read the folder manager and supervisor flags, so the
            // page reflects what that user may do.
            if (!pageController.IsDelegationMode)
            {
                bIsUserAdministrator = pageController.CurrentUserIdentity.IsAdministrator;
                bIsUserFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
                bIsUserProcessSupervisor = pageController.CurrentUserIdentity.IsProcessSupervisor;
            }
            else
            {
                bIsUserAdministrator = pageController.DelegatedUserIdentity.IsAdministrator;
                bIsUserFolderManager = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsProcessFolderManager;
                bIsUserProcessSupervisor = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsProcessSupervisor;
            }

            // Combined role flag. It widens the header process list and, outside delegation,
            // unlocks the request and action follow-up sections.
            bool bIsUserAdministratorOrManager = bIsUserAdministrator || bIsUserFolderManager || bIsUserProcessSupervisor;

            WFApplicationHomeManage.IsCoordinator(pageController.CurrentUserIdentity.UserId, -1);

            string sRequesterProcessList;
            string sParticipantProcessList;

            // Joins the process ids of each role dictionary into a comma list such as "12,15,40".
            // An empty dictionary gives "-1", so the value passed on is never an empty string.
            if (!pageController.IsDelegationMode)
            {
                sParticipantProcessList = pageController.CurrentUserIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessesAsParticipant.Keys) : "-1";
                sRequesterProcessList = pageController.CurrentUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessesAsRequester.Keys) : "-1";
            }
            else
            {
                sParticipantProcessList = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsParticipant.Keys) : "-1";
                sRequesterProcessList = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequester.Keys) : "-1";
            }

            // Writes the document head. The positional flags go unchanged to BuildHtmlHeader,
            // which gives them their meaning. The stylesheets and scripts below are added inside
            // that head, which is only closed after the client functions.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "home");
            // Each asset URL ends with ?v= and the controller's Version, so a new version changes
            // the URL and browsers fetch the file again instead of using a cached copy.
            pageController.Write(@"<link rel=""stylesheet"" href=""" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.base.css?v=" + pageController.Version + @""" type=""text/css"" />");
            pageController.Write(@"<link rel=""stylesheet"" href=""" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.ui-smoothness.css?v=" + pageController.Version + @""" type=""text/css"" />");
            pageController.Write(@"<link rel=""stylesheet"" href=""" + pageController.CssFolderPath + "fixedDialog.css?v=" + pageController.Version + @""" type=""text/css"" />");
            pageController.Write(@"<link rel=""stylesheet""" + "href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + @"""  type=""text/css"" />");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxcore.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxbuttons.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxwindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "home.savewindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            // Writes the page's client functions, parameterized with the launch mode, filter,
            // delegator, expansion state and token. It must come before </head> so that the body's
            // onload init() and the inline handlers below can call them.
            AddJavascriptFunctions(pageController, bLaunchProcessAction, iIDProcess, iIDUserDelegator, bIsExpandTodo, sListsToExpand, csrfToken);
            pageController.Write("</head>");

            // The HomePortal class scopes the page styles. init() runs on load, after the whole
            // document, including the trailing script block, has been parsed.
            pageController.Write(@"<body class=""HomePortal"" onload=""init()"">");

            // The token is registered before the refresh function and the forms are written.
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

            // We need to send these two informations to the main page to update the navigation tabs and the filter combo box.
            string sJavascriptToUpdateTheRefreshPage = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;" +
                                                       "document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserDelegated;";

            // Hands the function signature, form id, WFGEN_MAIN target, the parameter tables and
            // the update script to Helper.CreateJsRefreshFunction. The update script uses the
            // function's own argument names, so renaming sFilteredProcess or lngUserDelegated in
            // one place requires the same change in the other.
            Hashtable htOtherParameters = new Hashtable(2) { { "FILTER_PROCESSID", "" }, { "ID_USER_DELEGATOR", "" } };
            Hashtable htParametersToBeCopied = new Hashtable(2) { { "LISTS_EXPAND", "" }, { "VERTICAL_SCROLL", "" } };
            Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserDelegated)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", htParametersToBeCopied, sJavascriptToUpdateTheRefreshPage, htParametersToBeCopied, htOtherParameters);

            try
            {
                // Loads the processes the user can pick as a filter. Here only its row count and
                // first ID_PROCESS are used, and the set is disposed right after.
                dsProcesses = WFApplicationHomeManage.GetHeaderProcesses(sParticipantProcessList, bIsUserAdministratorOrManager, pageController.PortalFilterProcessGroupByCategory, pageController.PortalDisplayCodeNames);

                // Auto-filter: when no filter was requested and exactly one process is offered,
                // that process becomes the filter. For example, a user whose only process is 42
                // lands directly on process 42's view.
                if (bIsRefreshed && dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows.Count == 1)
                {
                    iIDProcess = DataAccess.GetInt32FieldValue(dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows[0], "ID_PROCESS");
                }

                // From here on bIsFiltered chooses between the single-process layout, which drops
                // the process column, and the all-processes layout.
                bIsFiltered = (iIDProcess != -1);
                dsProcesses.Dispose();
            }
            catch (Exception ex)
            {
                // The null-conditional dispose covers a failure before GetHeaderProcesses
                // returned. The error message is written and the method stops before any body
                // content.
                dsProcesses?.Dispose();
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            // dsHead is reused for up to three queries in turn, and each result is disposed before
            // the variable is reassigned.
            DataSet dsHead;

            if (bIsFiltered)
            {
                try
                {
                    // Fetches only NAME and DESCRIPTION of the filtered process for the title.
                    // When no row comes back both stay null and the title shows empty encoded
                    // text.
                    dsHead = WFApplicationHomeManage.GetProcessById(iIDProcess, new string[] { "NAME", "DESCRIPTION" });
                    if (dsHead.Tables["WFPROCESS"].Rows.Count > 0)
                    {
                        _PName = DataAccess.GetStringFieldValue(dsHead.Tables["WFPROCESS"].Rows[0], "NAME", string.Empty);
                        _PDesc = DataAccess.GetStringFieldValue(dsHead.Tables["WFPROCESS"].Rows[0], "DESCRIPTION", string.Empty);
                    }
                    dsHead.Dispose();

                    // il faut les dataset WFPROCESS avec pour filtre le process id et status=ACTIVE
                    FilterCriteriaCollection fColl = new FilterCriteriaCollection();
                    // Finds the newest ACTIVE version of the filtered process: status equal to
                    // ACTIVE, ordered by VERSION descending, first row's ID_PROCESS. For example,
                    // with version 4 in TEST and version 3 ACTIVE, version 3 is chosen.
                    fColl.Add(new FilterCriteria("ID_PROCESS_STATUS", "ACTIVE", ComparisonOperators.Equal));
                    KeyedList klOrder = new KeyedList { { "VERSION", "DESC" } };
                    dsHead = WFApplicationHomeManage.GetProcesses(iIDProcess, new[] { "ID_PROCESS" }, klOrder, fColl);
                    if (dsHead.Tables["WFPROCESS"].Rows.Count > 0)
                    {
                        _IDNewProcess = DataAccess.GetInt32FieldValue(dsHead.Tables["WFPROCESS"].Rows[0], "ID_PROCESS");
                    }
                    else
                    {
                        _IDNewProcess = -1;
                    }
                    dsHead.Dispose();

                    // No active version: the status criterion is removed and the same query runs
                    // again, so the newest version of any status is used. If that also returns
                    // nothing, _IDNewProcess stays -1.
                    if (_IDNewProcess == -1)
                    {
                        fColl.Remove("ID_PROCESS_STATUS");

                        dsHead = WFApplicationHomeManage.GetProcesses(iIDProcess, new[] { "ID_PROCESS" }, klOrder, fColl);
                        if (dsHead.Tables["WFPROCESS"].Rows.Count > 0)
                        {
                            _IDNewProcess = DataAccess.GetInt32FieldValue(dsHead.Tables["WFPROCESS"].Rows[0], "ID_PROCESS");
                        }
                        else
                        {
                            _IDNewProcess = -1;
                        }
                        dsHead.Dispose();
                    }

                    // The data definitions come from the version chosen above, so the extra
                    // columns follow that version's data list.
                    dsProcessDataList = WFApplicationHomeManage.GetProcessDataList(_IDNewProcess);
                    htProcessDataPosition = new Dictionary<string, int>();

                    // On cache les donnes de processus pour l'utilisateur courant
                    foreach (DataRow dr in dsProcessDataList.Tables[0].Rows)
                    {
                        // Checks data access against the acting identity. Rows the user may not
                        // see are marked deleted and never become columns. Visible names are added
                        // once with index -1 until a list header looks them up.
                        if (pageController.IsDelegationMode ? !((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessDataAccess(_IDNewProcess, DataAccess.GetInt32FieldValue(dr, "ID_RELDATA")) : !pageController.CurrentUserIdentity.HasProcessDataAccess(_IDNewProcess, DataAccess.GetInt32FieldValue(dr, "ID_RELDATA")))
                        {
                            dr.Delete();
                        }
                        else if (!htProcessDataPosition.ContainsKey(DataAccess.GetStringFieldValue(dr, "NAME")))
                        {
                            htProcessDataPosition.Add(DataAccess.GetStringFieldValue(dr, "NAME"), -1);
                        }
                    }

                    // AcceptChanges turns the marked rows into actual removals. After that, the
                    // sorted view and the indexes taken from it only cover data the user may see.
                    if (dsProcessDataList.HasChanges())
                    {
                        dsProcessDataList.Tables[0].AcceptChanges();
                    }

                    dvProcessesData = dsProcessDataList.Tables[0].DefaultView;
                    // The NAME sort is required by dvProcessesData.Find in every list header.
                    // Without it Find would throw instead of returning an index.
                    dvProcessesData.Sort = "NAME ASC";
                }
                catch (Exception ex)
                {
                    // A failure while resolving the version or the data list stops the page here
                    // with the generic error message.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
            }
            else
            {
                // Unfiltered pages show only the data names listed in the
                // PortalCommonProcessDataNameList app setting. A missing or empty setting means no
                // extra columns.
                bAreCommonProcessDataFound = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]);

                if (bAreCommonProcessDataFound)
                {
                    htProcessDataPosition = new Dictionary<string, int>();
                    // Splits the setting on commas, drops empty entries and trims each name,
                    // keeping only the first occurrence. For example, " A, B,,A" gives the keys A
                    // and B.
                    foreach (string sCommonDataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!htProcessDataPosition.ContainsKey(sCommonDataName.Trim()))
                        {
                            htProcessDataPosition.Add(sCommonDataName.Trim(), -1);
                        }
                    }

                    // Loads the definitions for those names across processes. Unlike the filtered
                    // branch, this branch does not check access per data item.
                    dsProcessDataList = WFApplicationHomeManage.GetCommonProcessDataList(new List<string>(htProcessDataPosition.Keys));
                    dvProcessesData = dsProcessDataList.Tables[0].DefaultView;
                    dvProcessesData.Sort = "NAME ASC";
                }
            }

            // Opens the page information table. The hidden forms and the popup fields below are
            // written before it is closed.
            pageController.Write(@"<table class=""Information"" width=""100%"" cellpadding=""0"" cellspacing=""0"" border=""0"">");

            if (bIsFiltered)
            {
                // Filtered title: with code names on, the process NAME is the main title and the
                // description, shortened to 150, is the subtitle; with code names off the two
                // swap. Both are HTML-encoded before output.
                pageController.Write(@"<tr class=""Row""><td class=""Title"" colspan=""2""><span class=""Label"">" + pageController.Server.HtmlEncode(pageController.PortalDisplayCodeNames ? _PName : StringsHelper.Ellipses(_PDesc, 150)) + "</span></td></tr>");
                pageController.Write(@"<tr class=""Row"">");
                pageController.Write(@"<td class=""SubTitleText""><span class=""Label"">", false);
                // The help link for the filtered process is written inside the subtitle span,
                // ahead of the subtitle text.
                Helper.WinHelp(pageController, iIDProcess, -1, iIDUserDelegator, iIDProcess);
                pageController.Write(pageController.PortalDisplayCodeNames ? pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDesc, 150)) : pageController.Server.HtmlEncode(_PName));
                pageController.Write(@"</span></td>");
                pageController.Write(@"<td class=""SubTitle"""">");
                // Reads the WFGEN_DATELASTVISIT cookie, parses it with Convert.ToDateTime and
                // formats it twice through FormatUtcToLocal: once with the long date pattern and
                // once with the short time pattern, joined by the "at" label.
                pageController.Write(@"<span class=""Label"">" + pageController.GetLabel("HomePortalSubTitleYourLastVisit") + pageController.FormatUtcToLocal(Convert.ToDateTime(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value), pageController.DateTimeFormat.LongDatePattern) + " " + pageController.GetLabel("HomePortalSubTitleAt") + " " + pageController.FormatUtcToLocal(Convert.ToDateTime(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value), pageController.DateTimeFormat.ShortTimePattern) + "</span>");
                pageController.Write(@"</td>");
                pageController.Write(@"</tr>");
            }
            else
            {
                pageController.Write(@"<tr class=""Row"">");
                pageController.Write(@"<td class=""SubTitle"">");
                // Unfiltered header: the same last-visit line, followed by a link that toggles the
                // save-home-as-view window defined in home.savewindow.js.
                pageController.Write(@"<span class=""Label"">" + pageController.GetLabel("HomePortalSubTitleYourLastVisit") + pageController.FormatUtcToLocal(Convert.ToDateTime(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value), pageController.DateTimeFormat.LongDatePattern) + " " + pageController.GetLabel("HomePortalSubTitleAt") + " " + pageController.FormatUtcToLocal(Convert.ToDateTime(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value), pageController.DateTimeFormat.ShortTimePattern) + "</span>");
                pageController.Write(@"<a id=""saveHomeAsViewButton"" class=""Link"" href=""javascript:saveHomeViewWindow.toggleWindow()"">" + pageController.GetLabel("HomePortalSaveHomeAsView") + "</a>");
                pageController.Write(@"</td>");
                pageController.Write(@"</tr>");
            }

            // A positive VIEW_POPUP_ID loads that saved popup for the current user and exposes its
            // VALUE, DESCRIPTION and PORTAL flag ("Y" becomes "true", anything else "false") as
            // hidden fields. If no row comes back, nothing is registered.
            if (iIdPopupView > 0)
            {
                DataRow dataRowDefaultHomePopup = WFApplicationHomeManage.GetHomePopupValue(iIdPopupView, pageController.CurrentUserIdentity.UserId);

                if (dataRowDefaultHomePopup != null)
                {
                    pageController.RegisterHiddenField("VIEW_POPUP", DataAccess.GetStringFieldValue(dataRowDefaultHomePopup, "VALUE", string.Empty));
                    pageController.RegisterHiddenField("VIEW_POPUP_TITLE", DataAccess.GetStringFieldValue(dataRowDefaultHomePopup, "DESCRIPTION", string.Empty));
                    pageController.RegisterHiddenField("VIEW_POPUP_SHOW_LIST", DataAccess.GetStringFieldValue(dataRowDefaultHomePopup, "PORTAL", string.Empty) == "Y" ? "true" : "false");
                }
            }
            else
            {
                // Without a requested view, the user's default home popup value is registered
                // under a different field name, HOME_POPUP_VALUE.
                pageController.RegisterHiddenField("HOME_POPUP_VALUE", WFApplicationHomeManage.GetDefaultHomePopup(pageController.CurrentUserIdentity.UserId));
            }

            // FORMULAIRE DESTINE A LA CREATION DE LISTE
            pageController.Write(@"<form method=""POST""  id=""FORM_ACTIVITY"" action=""" + pageController.ScriptPath + @""">");
            // FORM_ACTIVITY is the shared post form for this page. Its empty fields are filled by
            // client script before submit; the search and follow-up sections below, for example,
            // set QUERY, TYPE and ID_STATE on it.
            pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
            pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
            pageController.RegisterHiddenField("TYPE", string.Empty);
            pageController.RegisterHiddenField("ID_STATE", "open");
            // The filter and delegator values are carried on every form, so the page reached by
            // the post keeps the same process and delegation context.
            pageController.RegisterHiddenField("FILTER_PROCESSID", iIDProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", iIDUserDelegator);
            pageController.RegisterHiddenField("TEST", "All");
            pageController.RegisterHiddenField("SORT_BY", string.Empty);
            pageController.RegisterHiddenField("SORT_ORDER", string.Empty);
            pageController.RegisterHiddenField("EXPAND_COMMENTS", string.Empty);
            pageController.RegisterHiddenField("QUERY_FROM", string.Empty);
            pageController.Write("</form>");

            // FORMULAIRE DESTINE AUX PJS
            pageController.Write(@"<form method=""POST""  id=""FORM_DOWNLOAD"" action=""" + pageController.ScriptPath + @""" target=""WFGEN_SECURED_DOWNLOAD_FRAME"">");
            // The download form posts to the WFGEN_SECURED_DOWNLOAD_FRAME target rather than the
            // page itself. NO_CHARSET and NO_REDIRECTION are fixed to Y and ATTACHMENT to N, while
            // the ids stay empty until client code sets them.
            pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
            pageController.RegisterHiddenField("ID_DATASET", string.Empty);
            pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
            pageController.RegisterHiddenField("NO_CHARSET", "Y");
            pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
            pageController.RegisterHiddenField("FILTER_PROCESSID", iIDProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", iIDUserDelegator);
            pageController.RegisterHiddenField("ATTACHMENT", "N");
            pageController.Write("</form>");

            // FORMULAIRE DESTINE A LA SUPRESSION DES FANTOMES
            pageController.Write(@"<form method=""POST""  id=""FORM_GHOSTS_DELETE"" action=""" + pageController.ScriptPath + @""" target=""WFGEN_BOTTOM"">");
            // Posts to the WFGEN_BOTTOM target with DELETE_GHOST_REQUEST set to Y. The user id
            // comes from the signed-in identity even in delegation mode.
            pageController.RegisterHiddenField("QUERY", "BOTTOM");
            pageController.RegisterHiddenField("ID_USER", pageController.CurrentUserIdentity.UserId);
            pageController.RegisterHiddenField("DELETE_GHOST_REQUEST", "Y");
            pageController.RegisterHiddenField("FILTER_PROCESSID", iIDProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", iIDUserDelegator);
            pageController.Write("</form>");

            // Closes the information table after the three forms.
            pageController.Write("</table>");

            if (pageController.PortalQuickViewEnabled)
            {
                // The quick view state fields exist only when quick view is enabled.
                // QV_REFRESH_PAGE and QV_EDIT_MODE start at "N", and the others start empty for
                // the client quick-view code to fill.
                pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
                pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
                pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
                pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
            }

            // DISPLAY FAVORITE MENU SECTION
            int user = pageController.CurrentUserIdentity.UserId;
            // Favorites are written before new requests. The same user id is later embedded in the
            // favorite star handlers of each new request row.
            AddFavoriteSection(pageController, iIDProcess, favoritesManager, user, iIDUserDelegator);

            // DISPLAY NEW REQUEST SECTION
            if (null != pageController.LicenseProperties)
            {
                // The new request section needs a license and is skipped for the Portal edition.
                if (pageController.LicenseProperties.Edition != LicenseProperties.Editions.Portal)
                {
                    try
                    {
                        // Loads launchable processes from the requester id list. Administrators
                        // and folder managers get the wider set, while supervisors do not. A
                        // filter limits the result to that process, and bGroupRequestByCategory
                        // asks for category columns.
                        dsProcesses = WFApplicationHomeManage.GetProcesses(bIsUserAdministrator || bIsUserFolderManager, true, sRequesterProcessList, bGroupRequestByCategory, iIDProcess.ToString(), "-1", pageController.PortalDisplayCodeNames);

                        // No launchable process means no new request section at all, neither
                        // header nor hidden list.
                        if (dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows.Count > 0)
                        {
                            pageController.Write(@"<table id=""NewRequestsList"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" width=""100%"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"">");

                            // A single process under an active filter gets runProcess links with
                            // that process id on the title and filler cells. The icon still opens
                            // the PROCESS_LIST layer. Any other case opens the layer from every
                            // cell.
                            if (dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows.Count == 1 && iIDProcess != -1)
                            {
                                pageController.Write(@"<tr class=""Row"">");
                                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "home_request_new_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_LIST',false);""></td>");
                                pageController.Write(@"<td class=""Cell"" style=""cursor:pointer"" onclick=""javascript:{runProcess(" + DataAccess.GetInt32FieldValue(dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows[0], "ID_PROCESS") + @");}""><span class=""Title"">" + pageController.GetLabel("HomePortalListNewRequest") +
                                @"</span><br>");
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("HomePortalListLaunchNewRequest") + @"</span></td>");
                                pageController.Write(@"<td width=""100%"" style=""cursor:pointer"" onclick=""javascript:{runProcess(" + DataAccess.GetInt32FieldValue(dsProcesses.Tables["WFPROCESS_CATEGORY"].Rows[0], "ID_PROCESS") + @");}""></td>");
                                pageController.Write(@"</tr>");
                            }
                            else
                            {
                                pageController.Write(@"<tr class=""Row"">");
                                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "home_request_new_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_LIST',false);""></td>");
                                pageController.Write(@"<td class=""Cell"" style=""cursor:pointer"" onclick=""showLayer('PROCESS_LIST',false);""><span class=""Title"">" + pageController.GetLabel("HomePortalListNewRequest") +
                                @"</span><br>");
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("HomePortalListSelectNewRequestToLaunch") + @"</span></td>");
                                pageController.Write(@"<td width=""100%"" style=""cursor:pointer"" onclick=""showLayer('PROCESS_LIST',false);""></td>");
                                pageController.Write(@"</tr>");
                            }

                            pageController.Write("</table>");
                            // The process list starts hidden and is shown through
                            // showLayer('PROCESS_LIST'). The shift cell indents it under the
                            // section header.
                            pageController.Write(@"<table id=""PROCESS_LIST"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                            pageController.Write(@"<tr>");
                            pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");

                            // EN FONCTION DES PREFERENCES
                            pageController.Write(bGroupRequestByCategory ? @"<table class=""TableContent"" width=""100%"" cellspacing=""0"" cellpadding=""0"" id=""divCategory"" >" : @"<table class=""TableContent"" width=""100%"" cellspacing=""0"" cellpadding=""0"" id=""divCategory"" name=""divCategory"">");

                            // Grouped mode makes two passes over one view: first rows with a
                            // non-empty category name, then rows whose category name is NULL,
                            // since NULL fails the <>'' test. Ungrouped mode makes a single pass
                            // with an empty filter, which shows every row.
                            foreach (string sRowfilter in bGroupRequestByCategory ? "PROCESS_CATEGORY_NAME<>'',PROCESS_CATEGORY_NAME IS NULL".Split(',') : new[] { string.Empty })
                            {
                                // DefaultView returns the same view object on each pass, so
                                // assigning RowFilter replaces the previous pass's filter.
                                dvProcesses = dsProcesses.Tables["WFPROCESS_CATEGORY"].DefaultView;
                                if (bGroupRequestByCategory)
                                {
                                    dvProcesses.RowFilter = sRowfilter;
                                    // A pass with no rows sets bIsCategoryEmptyHeader, which is
                                    // never cleared. For example, if no process has a category,
                                    // the uncategorized rows get the plain column header instead
                                    // of a category header.
                                    if (dvProcesses.Count == 0)
                                    {
                                        bIsCategoryEmptyHeader = true;
                                    }
                                }

                                foreach (DataRowView dr in dvProcesses)
                                {
                                    // _IDNewProcess is reused for each listed process. The version
                                    // picked earlier is no longer needed because its data
                                    // definitions are already loaded.
                                    _IDNewProcess = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS");
                                    _PNameComplete = DataAccess.GetStringFieldValue(dr, "NAME");
                                    _PDescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                    string _PStatus = DataAccess.GetStringFieldValue(dr, "ID_PROCESS_STATUS");
                                    int _PVersion = DataAccess.GetInt32FieldValue(dr, "VERSION");
                                    // One favorites lookup per listed process; the star written
                                    // later depends on it.
                                    bool bIsFavorite = favoritesManager.IsFavoriteProcess(_IDNewProcess, user);
                                    // The current shading is taken before the flag is flipped, so
                                    // this row and the next differ.
                                    _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                    _IsAlternatedCell = !_IsAlternatedCell;
                                    if (bGroupRequestByCategory && !bIsCategoryEmptyHeader)
                                    {
                                        // A missing category name or code falls back to the
                                        // HeaderPortalProcessSelectOthers label. The name builds
                                        // the element ids, while the code is the HTML-encoded text
                                        // shown in the header.
                                        _CategoryName = DataAccess.GetStringFieldValue(dr, "PROCESS_CATEGORY_NAME", pageController.GetLabel("HeaderPortalProcessSelectOthers"));
                                        string sCategory = DataAccess.GetStringFieldValue(dr, "PROCESS_CATEGORY", pageController.GetLabel("HeaderPortalProcessSelectOthers"));
                                        // A category header row is written only when the name
                                        // differs from the previous row's. Its click calls
                                        // collapseCategory with ids built from the category name,
                                        // e.g. tabCategoryHR and divCategoryHR.
                                        if (_CategoryCollapse != _CategoryName)
                                        {
                                            // In "C" mode the rows under each header start with
                                            // display:none until the header is clicked. In "Y"
                                            // mode they are visible.
                                            bIsCategoryHeader = pageController.PortalNewRequestGroupByCategory == "C";
                                            pageController.Write(@"<tr class=""CategoryHeader"" onmouseover=""this.className='CategoryHeaderHighLight'"" onmouseout=""this.className='CategoryHeader'"" onClick=""collapseCategory('tabCategory" + _CategoryName + "','divCategory" + _CategoryName + "');\">");
                                            pageController.Write(@"<td class=""Category"" " + (pageController.PortalDisplayCodeNames ? "colspan=\"2\"" : string.Empty) + " id=\"tabCategory" + _CategoryName + "\" name=\"tabCategory" + _CategoryName + "\">" + pageController.Server.HtmlEncode(sCategory) + "</td>");
                                            pageController.Write("</tr>");
                                        }
                                        _CategoryCollapse = _CategoryName;
                                    }
                                    else if (bIsFirstRequestPass)
                                    {
                                        pageController.Write(@"<tr class=""Row"">");
                                        if (pageController.PortalDisplayCodeNames)
                                        {
                                            // The process-name column exists only with code names
                                            // on, and its header width matches the 220px name
                                            // cells below.
                                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:220px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesNewRequestColHeaderProcess") + @"</span></td>");
                                        }
                                        pageController.Write(@"<td class=""CellHeaderText"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesNewRequestColHeaderDescription") + @"</span></td>");
                                        pageController.Write(@"</tr>");
                                    }
                                    // Cleared after the first row in every mode, so the plain
                                    // header row can only appear above the first row.
                                    bIsFirstRequestPass = false;

                                    if (bGroupRequestByCategory)
                                    {
                                        // The row id and name are divCategory plus the category
                                        // name, so collapseCategory can address all rows of one
                                        // category. Several rows share the same id.
                                        pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"" style=""" + (bIsCategoryHeader ? "display:none;" : string.Empty) + @""" id=""divCategory" + _CategoryName + "\" name=\"" + "divCategory" + _CategoryName + @""">");
                                    }
                                    else
                                    {
                                        pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"" id=""divCategory"" name=""divCategory"">");
                                    }
                                    // The first cell uses class CellText or CellTextAlternate.
                                    // With code names on it is fixed at 220px and keeps 4px
                                    // padding.
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" style=""" + (pageController.PortalDisplayCodeNames ? "width:220px;" : string.Empty) + @"padding:4px;"" nowrap><span class=""Label"">", false);

                                    if (pageController.PortalQuickViewEnabled)
                                    {
                                        // Quick-view icon: PROCESS_START for this process, with
                                        // BACKURL_SUBMIT pointing at DOWNLOAD_DATA_FILE for the
                                        // configured quick-view data name and an empty
                                        // ID_PROCESS_INST, targeted at QUICK_VIEW_NEWREQ. rel
                                        // QV_NEWREQ and rev carry the process id for client
                                        // script, and TEST processes get the test icon.
                                        pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + @"?QUERY=PROCESS_START&ID_PROCESS=" + Convert.ToString(_IDNewProcess) + (pageController.IsDelegationMode ? @"&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + @"&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + @"?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) +
                                        (pageController.IsDelegationMode ? @"&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + @"&ID_PROCESS_INST=") + @"&BACKTARGET_SUBMIT=QUICK_VIEW_NEWREQ"" rel=""QV_NEWREQ"" rev=""" + _IDNewProcess + @"""><img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_PStatus == "TEST" ? "processtestnew_s.svg" + @""">" : "processnew_s.svg" + @""">") + "</a>", false);
                                        // With quick view on, the icon stays a separate link. The
                                        // text link opened here runs runProcess with the process
                                        // id.
                                        pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("HomePortalListLaunchNewRequest") + @""" href=""javascript:{runProcess(" + _IDNewProcess + ");}\">", false);
                                    }
                                    else
                                    {
                                        // Without quick view, one runProcess link wraps both the
                                        // status icon and the text that follows.
                                        pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("HomePortalListLaunchNewRequest") + @""" href=""javascript:{runProcess(" + _IDNewProcess + ");}\">", false);
                                        pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_PStatus == "TEST" ? "processtestnew_s.svg" + @""">" : "processnew_s.svg" + @""">"), true);
                                    }

                                    // Code-name mode puts the name, shortened to 70, in this cell
                                    // and starts a second cell whose tooltip is the full encoded
                                    // description.
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PNameComplete, 70)), false);
                                        pageController.Write("</a>", false);
                                        pageController.Write(@"</span></td>", false);
                                        pageController.Write(@"<td class=""CellText" + _RowClass + @""" style=""padding:4px;""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">", false);
                                    }
                                    else
                                    {
                                        // Without code names the link text is the description
                                        // shortened to 150 followed by the version, e.g. "Leave
                                        // request (v3)", and the link closes here.
                                        pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 150)) + "&nbsp;(v" + _PVersion + ")</a>&nbsp;", false);
                                    }

                                    // Help link for each listed process, passing the row's process
                                    // id and the page filter.
                                    Helper.WinHelp(pageController, _IDNewProcess, -1, iIDUserDelegator, iIDProcess);

                                    // Only ACTIVE processes get a favorite star. An empty star
                                    // calls insertFavoriteInDatabase and a filled star calls
                                    // removeFavoriteFromDatabase, both with the user id and the
                                    // process id. TEST and other statuses get no star.
                                    if (_PStatus == "ACTIVE")
                                    {
                                        if (!bIsFavorite)
                                        {
                                            pageController.Write(@"<img class=""Icon IconFavorite"" title=""" + pageController.GetLabel("AddFavoriteToolTip") + @"""id=""" + "NewRequest_" + _IDNewProcess + @""" src=""" + pageController.ImagesFolderPath + @"favorites_empty.svg"" onclick=""javascript:insertFavoriteInDatabase(getElementById('NewRequest_" + _IDNewProcess + @"'),false, " + user + ", " + _IDNewProcess + @",null,null, true)"">", false);
                                        }
                                        else
                                        {
                                            pageController.Write(@"<img class=""Icon IconFavoriteSelected"" title=""" + pageController.GetLabel("RemoveFavoriteToolTip") + @"""id=""" + "NewRequest_" + _IDNewProcess + @""" src=""" + pageController.ImagesFolderPath + @"favorites.svg"" onclick=""javascript:removeFavoriteFromDatabase(getElementById('MyFavorite_Process_" + _IDNewProcess + @"'),false, " + user + ", " + _IDNewProcess + @",null,null, true)"">", false);
                                        }
                                    }

                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        // In code-name mode the description, shortened to 100,
                                        // follows the help link and star in the second cell.
                                        pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 100)), false);
                                    }
                                    pageController.Write(@"</span></td>");
                                    pageController.Write("</tr>");
                                }
                            }

                            pageController.Write("</table>");
                            pageController.Write(@"</td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }

                        // Disposes the process set and its view whether or not any rows were
                        // found. The shading is then reset so the next list starts unshaded.
                        dsProcesses?.Dispose();
                        dvProcesses?.Dispose();

                        _IsAlternatedCell = false;
                    }
                    catch (Exception ex)
                    {
                        // A failure in this section stops the page with the generic error message.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }
                }
            }

            // DISPLAY VIEW SECTION
            AddViewsSection(pageController, iIDProcess, favoritesManager, user);

            // DISPLAY MY REQUESTS CURRENTLY IN PROGRESS SECTION
            if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.MyCurrentRequests))
            {
                // With the MyCurrentRequests bit set in PortalHomePageDisplayMode, the section
                // shows only a header: no count query, no list, and showLayer always gets true.
                // Without the bit, counts are queried and the list may be written.
                pageController.Write("<table id=\"RequestsInProgress\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_current_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST',true);""></td>");
                // The label's last two characters are cut off because no count follows it here, so
                // the label must be at least two characters long.
                pageController.Write(@"<td class=""Cell"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST',true);"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesCurrentRequestTitleMyCurrentRequests").Substring(0, pageController.GetLabel("PortalPagesCurrentRequestTitleMyCurrentRequests").Length - 2) + @"</span><br>");
                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesCurrentRequestTitleDescription") + @"</span></td>");
                pageController.Write(@"<td width=""100%"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST',true);"" style=""cursor:pointer""></td>");
                pageController.Write(@"</tr>");
                pageController.Write(@"</table>");
            }
            else
            {
                try
                {
                    // Counts the open requests of the acting user. The last argument false counts
                    // all of them; the call below passes true to count past-due ones. In
                    // delegation the delegating identity's UserId and DelegatedUserId are passed,
                    // otherwise the current user id twice.
                    iRequestCount = WFApplicationHomeManage.CountProcessInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, false);
                }
                catch (Exception ex)
                {
                    // The data definitions are disposed before the error is written, because the
                    // method returns here.
                    dsProcessDataList?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
                // With no requests, nothing at all is written for this section.
                if (iRequestCount > 0)
                {
                    try
                    {
                        iRequestCountPastDue = WFApplicationHomeManage.CountProcessInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, true);
                    }
                    catch (Exception ex)
                    {
                        dsProcessDataList?.Dispose();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }

                    pageController.Write(@"<table id=""RequestsInProgress"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");
                    // showLayer gets false when the list is written here, because the count is
                    // below PortalHomePageListSize, and true when it is not. With a list size of
                    // 20, for example, 15 requests give false and 25 give true.
                    pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_current_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST'," + (iRequestCount < pageController.PortalHomePageListSize ? "false" : "true") + @");""></td>");
                    // Title: label and count alone when nothing is past due. When some are past
                    // due, the total is followed by a warning span; e.g. 7 with 2 past due gives 7
                    // then "Including 2 past due". When all are past due, only the warning with
                    // that number is shown.
                    pageController.Write(@"<td class=""Cell"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST'," + (iRequestCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesCurrentRequestTitleMyCurrentRequests") + (iRequestCountPastDue > 0 ? (iRequestCountPastDue < iRequestCount ? iRequestCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iRequestCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle"">" + iRequestCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iRequestCount + "</span>") + @"<br>");
                    pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesCurrentRequestTitleDescription") + @"</span></td>");
                    pageController.Write(@"<td width=""100%"" onclick=""showLayer('PROCESS_INSTANCE_REQUESTED_LIST'," + (iRequestCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""></td>");
                    pageController.Write(@"</tr>");
                    pageController.Write(@"</table>");

                    // The hidden list container opens its inner table and header row here. Both
                    // are closed after the fetch block, whether or not rows were written.
                    pageController.Write(@"<table id=""PROCESS_INSTANCE_REQUESTED_LIST"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                    pageController.Write(@"<tr>");
                    pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");
                    pageController.Write(@"<table class=""TableContent"" cellspacing=""0"" cellpadding=""0"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");

                    // Rows are fetched and written only when the count is below the list size.
                    // Otherwise the table holds just an empty header row.
                    if (iRequestCount < pageController.PortalHomePageListSize)
                    {
                        try
                        {
                            // Fetches the acting user's open requests with the same identity
                            // arguments as the counts. The PROCESS_INST table feeds the view
                            // iterated below.
                            dsProcesses = WFApplicationHomeManage.GetProcessInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId);
                            dvProcesses = dsProcesses.Tables["PROCESS_INST"].DefaultView;

                            // Request-number column with a fixed width. The process column and the
                            // "launched" date follow only when no filter is active; with a filter
                            // the same date column gets the creation-date label.
                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:75px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesCurrentRequestColHeaderRequestNo") + @"</span></td>");
                            // dans le cas d un filtre sur un process on ne rajoute pas la colonne process
                            if (iIDProcess == -1)
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:260px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesCurrentRequestColHeaderProcess") + @"</span></td>");

                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesCurrentRequestColHeaderLaunched") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesCurrentRequestColHeaderCreationDate") + @"</span></td>");
                            }

                            // The time limit column always appears on unfiltered pages. On
                            // filtered pages it appears only if at least one request has a
                            // DATE_LIMIT, since a missing value reads as DateTime.MinValue.
                            bool bLimit = false;

                            if (iIDProcess != -1)
                            {
                                foreach (DataRow drow in dsProcesses.Tables["PROCESS_INST"].Rows)
                                {
                                    if (DataAccess.GetDateTimeFieldValue(drow, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue)
                                    {
                                        bLimit = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bLimit = true;
                            }

                            if (bLimit)
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesCurrentRequestColHeaderTimeLimit") + @"</span></td>");
                            }

                            // Extra data columns are added only when definitions exist for this
                            // page, either from the filtered process or from the common names
                            // setting.
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Iterates over a copy of the keys because the loop writes the
                                // found row index back into the dictionary. Names not in the view
                                // keep -1 and get neither a header nor cells.
                                foreach (string sPdName in new List<string>(htProcessDataPosition.Keys))
                                {
                                    _RowIndex = dvProcessesData.Find(sPdName);
                                    if (_RowIndex != -1)
                                    {
                                        htProcessDataPosition[sPdName] = _RowIndex;

                                        _PdName = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "NAME");
                                        _PdDesc = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "DESCRIPTION", string.Empty);
                                        _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                        // Header width falls back to 150 when DISP_SIZE is empty.
                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", 150);
                                        // Writes the data column header from the definition's
                                        // name, type, description and width.
                                        pageController.ShowListColHeaderData(_PdName, _PdIDType, _PdDesc, _PdWidth.ToString(), null, null);

                                        // Gestion des liens vers les donnes  visualiser
                                        if (pageController.PortalQuickViewEnabled)
                                        {
                                            // For FILE data with quick view on, appends a colorbox
                                            // binding for links whose rel is QV_REQ_ plus the data
                                            // name. The box is an 85% by 95% iframe whose
                                            // "current" text is the data description plus a label,
                                            // passed through FormatUnicodeStringToHexa.
                                            if (_PdIDType == "FILE")
                                            {
                                                _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_REQ_" + _PdName + @"']"").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(_PdDesc + pageController.GetLabel("QuickViewDataCurrent")) + @"'});" + "\n";

                                                // In MOUSEENTER mode the binding also clicks the
                                                // link on hover, so the box opens without a click.
                                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                                {
                                                    _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_REQ_" + _PdName + @"']"").mouseenter(function(){ $(this).click(); });" + "\n";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Trailing filler header. Every row ends with a matching empty cell.
                            pageController.Write(@"<td class=""CellHeaderText"">&nbsp;</td>");
                            pageController.Write("</tr>");

                            // dans le cas d un filtre pour qu il restraigne les donnes
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Above ApplicationSqlInFilterMaxItems rows (1000 when the setting
                                // is missing or not an integer), data is loaded through an EXISTS
                                // subquery built from this list's own SQL, with its parameters in
                                // hash. At or below the limit it is loaded by an explicit
                                // ID_PROCESS_INST list. E.g. 1200 requests with no setting take
                                // the EXISTS path.
                                if (dsProcesses.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                                {
                                    string wfQb = WFApplicationHomeManage.GetSQLQueryForRequestIdOfMyRequestsInProgress(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, out hash);
                                    FilterCriteriaCollection _Filter = new FilterCriteriaCollection { new FilterCriteria("EXISTS_PROCESS_DATA", wfQb, ComparisonOperators.Exists) };
                                    dsProcessDataFilterList = helpManager.GetRequestData(_Filter, hash, null, null);
                                }
                                else
                                {
                                    // Builds the id list from the ID_PROCESS_INST column of the
                                    // fetched requests.
                                    dsProcessDataFilterList = helpManager.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dsProcesses.Tables[0], "ID_PROCESS_INST"));
                                }

                                // Merges the fetched values with the data definitions and this
                                // list's rows. The QV_REQ_ prefix is the same one used in the
                                // colorbox selectors built above.
                                dsRequestProcessData = Helper.GetClientRequestsData(pageController, dsProcessDataFilterList, dsProcessDataList, dsProcesses, false, "QV_REQ_");
                                dvRequestProcessData = dsRequestProcessData.Tables[0].DefaultView;
                                // The PROCESS_INST sort is required by the Find call in the row
                                // loop.
                                dvRequestProcessData.Sort = "PROCESS_INST ASC";
                            }

                            // One table row per request, in the order the manager returned them.
                            foreach (DataRowView dr in dvProcesses)
                            {
                                _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                _IsAlternatedCell = !_IsAlternatedCell;
                                // A missing DATE_LIMIT or DATE_OPEN reads as DateTime.MinValue,
                                // and the date cells below test for that value.
                                _IDProcessInst = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST");
                                _PNameComplete = DataAccess.GetStringFieldValue(dr, "PNAME");
                                _PDescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                _DateStart = DataAccess.GetDateTimeFieldValue(dr, "DATE_OPEN");
                                _DateEnd = DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT");
                                // TEST must be exactly "Y" to show the test icon.
                                _IsTest = DataAccess.GetStringFieldValue(dr, "TEST") == "Y";

                                pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"">");
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap><span class=""Label"">", false);

                                if (pageController.PortalQuickViewEnabled)
                                {
                                    // Quick-view icon: opens DOWNLOAD_DATA_FILE for this request
                                    // with rel QV_REQ and rev set to the request id. The hidden
                                    // field QV_REQ_<id>_PDESC holds the description shortened to
                                    // 50 for the quick-view box.
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(_IDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_REQ\" rev=\"" + Convert.ToString(_IDProcessInst) + "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_REQ_" + _IDProcessInst + "_PDESC", StringsHelper.Ellipses(_PDescComplete, 50));
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesCurrentRequestTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                }
                                else
                                {
                                    // Without quick view, the editProcess link wraps both the
                                    // status icon and the request number.
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesCurrentRequestTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                    pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg" + @""">" : "process_s.svg" + @""">"), false);
                                }

                                // The request number is the link text and closes whichever
                                // editProcess link was opened.
                                pageController.Write(Convert.ToString(_IDProcessInst) + "</a>", false);
                                pageController.Write(@"</span></td>");

                                // SI ON EST DANS LE CAS D UN FILTRE ON EST A L INTERIEUR D'UN WORKFLOW DONC ON RETIRE LA COLONNE PROCESS
                                if (iIDProcess == -1)
                                {
                                    // The process cell shows the encoded name in code-name mode,
                                    // or else the description shortened to 50 with the full
                                    // description as its tooltip.
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap>", false);
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(_PNameComplete) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 50)) + "</span>", false);
                                    }
                                    pageController.Write(@"</td>");
                                }

                                pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);
                                // Open date shown in local time with the short date and short time
                                // patterns.
                                pageController.Write(@"<span class=""Label"">" + pageController.FormatUtcToLocal(_DateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
                                pageController.Write(@"</td>");

                                if (bLimit)
                                {
                                    pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);
                                    // The limit is drawn only when both the limit and the open
                                    // date are set; otherwise the cell holds a non-breaking space.
                                    if ((_DateEnd != DateTime.MinValue) && (_DateStart != DateTime.MinValue))
                                    {
                                        Helper.DisplayDateLimit(pageController, _DateEnd, _DateStart, false);
                                    }
                                    else
                                    {
                                        pageController.Write("&nbsp;", false);
                                    }
                                    pageController.Write("</td>");
                                }

                                // Data cells are written only when the merged data has a row for
                                // this request. When it has none, no data cells are written for
                                // that row.
                                if ((bIsFiltered || bAreCommonProcessDataFound) && dvRequestProcessData != null && dvRequestProcessData.Count > 0)
                                {
                                    _RowUtmIndex = dvRequestProcessData.Find(_IDProcessInst);
                                    if (_RowUtmIndex != -1)
                                    {
                                        if (htProcessDataPosition != null)
                                        {
                                            // Walks the same keys as the header loop and skips -1
                                            // entries, so each value lands under the header
                                            // written for that name.
                                            foreach (string sPdName in htProcessDataPosition.Keys)
                                            {
                                                _RowIndex = htProcessDataPosition[sPdName];
                                                if (_RowIndex != -1)
                                                {
                                                    _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                                    // Format string, culture, precision and time zone
                                                    // come from the definition, with 0 used when
                                                    // precision or time zone is empty.
                                                    formatString = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_STRING");
                                                    formatCulture = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_CULTURE");
                                                    formatPrecision = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_PRECISION", 0);
                                                    formatTimeZone = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_TIMEZONE", 0);

                                                    // An empty or missing value gives a blank cell,
                                                    // whatever the data type.
                                                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName)))
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("NUMERIC"))
                                                    {
                                                        // A value that does not parse as double gives a
                                                        // blank numeric cell instead of an error.
                                                        if (double.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdNumericValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">" + Helper.DisplayProcessDataNumeric(pageController, _PdNumericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else if (_PdIDType.Equals("TEXT"))
                                                    {
                                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                        // Turns DISP_SIZE into a text budget: below 24 gives
                                                        // 3, otherwise one fifth, e.g. 150 gives 30 and 20
                                                        // gives 3. A missing DISP_SIZE uses
                                                        // PortalDefaultProcessDataColumnSize.
                                                        _PdWidth = _PdWidth < 24 ? 3 : _PdWidth /= 5;
                                                        _PdValue = DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty);
                                                        // The full value goes into the encoded tooltip. The
                                                        // cell shows DisplayProcessDataText's output for the
                                                        // computed budget.
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PdValue) + @""">" + Helper.DisplayProcessDataText(pageController, _PdValue, _PdWidth) + "</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("DATETIME"))
                                                    {
                                                        // The value is parsed with the thread's current
                                                        // culture. Text that does not parse gives a blank
                                                        // date cell.
                                                        if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdDateTimeValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""", false);
                                                            // The tooltip shows the formatted value, a newline
                                                            // and a zone name: FORMAT_TIMEZONE's zone when it is
                                                            // positive, otherwise the user's current zone.
                                                            pageController.Write(@" title=""" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + (formatTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + @""">", false);
                                                            pageController.Write(@"<span class=""Label"">" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other type, FILE included, writes the value
                                                        // from the merged table.
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">" + DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName) + "</span></td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Trailing filler cell matching the filler header.
                                pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                pageController.Write("</tr>");
                            }

                            // The list's data sets and views are disposed only after all rows have
                            // been written.
                            dsRequestProcessData?.Dispose();
                            dsProcesses?.Dispose();
                            dsProcessDataFilterList?.Dispose();
                            dvProcesses?.Dispose();
                            dvRequestProcessData?.Dispose();
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    // Closes the inner table and the hidden container. These tags are written
                    // whether or not rows were fetched.
                    pageController.Write("</table>");
                    pageController.Write(@"</td>");
                    pageController.Write(@"</tr>");
                    pageController.Write("</table>");

                    // The collected bindings run on document ready, after the links they select
                    // exist. The buffer is then cleared so the next list starts empty.
                    if (!string.IsNullOrEmpty(_ConditionalCellsScript))
                    {
                        pageController.Write(@"<script type=""text/javascript"">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(_ConditionalCellsScript, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                        _ConditionalCellsScript = string.Empty;
                    }
                }

                // Resets shading even when no rows were written.
                _IsAlternatedCell = false;
            }

            // DISPLAY MY TO DO LIST SECTION
            if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.MyActionsToDo))
            {
                // Same layout as the requests section. With the MyActionsToDo bit set, only a
                // header without a count is shown and the layer always opens with true.
                pageController.Write("<table id=\"ActionToDo\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_todo_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST', true);""></td>");
                pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST',true);"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesActionToDoTitleMyActionToDo").Substring(0, pageController.GetLabel("PortalPagesActionToDoTitleMyActionToDo").Length - 2) + @"</span><br>");
                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesActionToDoTitleDescription") + @"</span></td>");
                pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST',true);"" style=""cursor:pointer""></td>");
                pageController.Write(@"</tr>");
                pageController.Write(@"</table>");
            }
            else
            {
                try
                {
                    // Counts the open actions of the acting identity. The call below passes true
                    // to count only the past-due ones.
                    iActionToDoCount = WFApplicationHomeManage.CountActionsToDo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, false);
                }
                catch (Exception ex)
                {
                    dsProcessDataList?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
                // With no actions nothing is written for this section.
                if (iActionToDoCount > 0)
                {
                    try
                    {
                        iActionToDoCountPastDue = WFApplicationHomeManage.CountActionsToDo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, true);
                    }
                    catch (Exception ex)
                    {
                        dsProcessDataList?.Dispose();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }

                    pageController.Write(@"<table id=""ActionToDo"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");
                    // The same list-size rule as the requests section decides the showLayer
                    // argument for the icon, title and filler cells.
                    pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_todo_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");""></td>");
                    // Same title rule as for requests. When every action is past due, the warning
                    // span starts with a space before the number.
                    pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesActionToDoTitleMyActionToDo") + (iActionToDoCountPastDue > 0 ? (iActionToDoCountPastDue < iActionToDoCount ? iActionToDoCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle""> " + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iActionToDoCount + "</span>") + @"<br>");
                    pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesActionToDoTitleDescription") + @"</span></td>");
                    pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""></td>");
                    pageController.Write(@"</tr>");
                    pageController.Write(@"</table>");

                    pageController.Write(@"<table id=""ACTIVITY_INSTANCE_LIST"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                    pageController.Write(@"<tr>");
                    pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");
                    pageController.Write(@"<table class=""TableContent"" cellspacing=""0"" cellpadding=""0"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");

                    // Actions are fetched and written only when their count is below
                    // PortalHomePageListSize.
                    if (iActionToDoCount < pageController.PortalHomePageListSize)
                    {
                        try
                        {
                            // The ACTION_TODO table holds one row per open activity, with process
                            // instance, activity instance and application ids.
                            dsDetailProcesses = WFApplicationHomeManage.GetActionTodoDataSet(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId);
                            dvProcesses = dsDetailProcesses.Tables["ACTION_TODO"].DefaultView;

                            // The action column is always present. The process column is added in
                            // front of it only when no filter is active, and the creation date
                            // column follows either way.
                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:75px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderRequestNo") + @"</span></td>");
                            if (iIDProcess == -1)
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:260px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderProcess") + @"</span></td>");
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderAction") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderAction") + @"</span></td>");
                            }

                            // Same time-limit rule as for requests: always shown on unfiltered
                            // pages, and on filtered pages only if some action has a DATE_LIMIT.
                            bool bLimit = false;

                            if (iIDProcess != -1)
                            {
                                foreach (DataRow drow in dsDetailProcesses.Tables["ACTION_TODO"].Rows)
                                {
                                    if (DataAccess.GetDateTimeFieldValue(drow, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue)
                                    {
                                        bLimit = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bLimit = true;
                            }

                            pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderCreationDate") + @"</span></td>");

                            if (bLimit)
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToDoColHeaderTimeLimit") + @"</span></td>");
                            }

                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Refills the data name indexes for this list. The dictionary is
                                // shared, so the indexes found here overwrite those from the
                                // previous section.
                                foreach (string sPdName in new List<string>(htProcessDataPosition.Keys))
                                {
                                    _RowIndex = dvProcessesData.Find(sPdName);
                                    if (_RowIndex != -1)
                                    {
                                        htProcessDataPosition[sPdName] = _RowIndex;
                                        _PdName = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "NAME");
                                        _PdDesc = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "DESCRIPTION", string.Empty);
                                        _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                        // This list falls back to
                                        // PortalDefaultProcessDataColumnSize for the header width.
                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                        pageController.ShowListColHeaderData(_PdName, _PdIDType, _PdDesc, _PdWidth.ToString(), null, null);

                                        // Gestion des liens vers les donnes  visualiser
                                        if (pageController.PortalQuickViewEnabled)
                                        {
                                            if (_PdIDType == "FILE")
                                            {
                                                // Bindings for this list select rel values with the
                                                // QV_ACT_ prefix.
                                                _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_ACT_" + _PdName + @"']"").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(_PdDesc + pageController.GetLabel("QuickViewDataCurrent")) + @"'});" + "\n";

                                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                                {
                                                    _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_ACT_" + _PdName + @"']"").mouseenter(function(){ $(this).click(); });" + "\n";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
                            pageController.Write("</tr>");

                            // dans le cas d un filtre pour qu il restraigne les donnes
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Same row limit as for requests. Above it, the EXISTS subquery
                                // comes from the actions-to-do SQL.
                                if (dsDetailProcesses.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                                {
                                    string wfQb = WFApplicationHomeManage.GetSQLQueryForRequestIdOfMyActionsTodo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, out hash);
                                    FilterCriteriaCollection _Filter = new FilterCriteriaCollection { new FilterCriteria("EXISTS_PROCESS_DATA", wfQb, ComparisonOperators.Exists) };
                                    dsProcessDataFilterList = helpManager.GetRequestData(_Filter, hash, null, null);
                                }
                                else
                                {
                                    dsProcessDataFilterList = helpManager.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dsDetailProcesses.Tables[0], "ID_PROCESS_INST"));
                                }

                                // QV_ACT_ ties the merged data to this list's quick-view bindings.
                                dsRequestProcessData = Helper.GetClientRequestsData(pageController, dsProcessDataFilterList, dsProcessDataList, dsDetailProcesses, false, "QV_ACT_");
                                dvRequestProcessData = dsRequestProcessData.Tables[0].DefaultView;
                                dvRequestProcessData.Sort = "PROCESS_INST ASC";
                            }

                            // Each row is one action. The process instance id is both the row's
                            // display number and its lookup key into the merged data.
                            foreach (DataRowView dr in dvProcesses)
                            {
                                _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                _IsAlternatedCell = !_IsAlternatedCell;
                                _IDProcessInst = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST");
                                _IDActivityInst = DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST");
                                // ID_APPLICATION is -1 when the activity has no application. That
                                // value shapes the runActivity call and the tooltip below.
                                _IDApplication = DataAccess.GetInt32FieldValue(dr, "ID_APPLICATION");
                                _PNameComplete = DataAccess.GetStringFieldValue(dr, "PNAME");
                                _PDescComplete = DataAccess.GetStringFieldValue(dr, "PDESCRIPTION");
                                _ANameComplete = DataAccess.GetStringFieldValue(dr, "NAME");
                                _ADescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                _DateStart = DataAccess.GetDateTimeFieldValue(dr, "DATE_OPEN");
                                _DateEnd = DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT");
                                _IsTest = DataAccess.GetStringFieldValue(dr, "TEST") == "Y";
                                pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"">");
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap><span class=""Label"">", false);

                                if (pageController.PortalQuickViewEnabled)
                                {
                                    // The quick-view rev joins the process instance, activity
                                    // instance and application ids, e.g. "105_7_-1". The hidden
                                    // PDESC, ADESC and DONE fields use that same key after the
                                    // QV_ACT_ prefix, with DONE starting at "N".
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(_IDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_ACT\" rev=\"" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_ACT_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "PDESC", StringsHelper.Ellipses(_PDescComplete, 50));
                                    pageController.RegisterHiddenField("QV_ACT_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "ADESC", StringsHelper.Ellipses(_ADescComplete, 50));
                                    pageController.RegisterHiddenField("QV_ACT_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "DONE", "N");
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesActionToDoToolTipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                }
                                else
                                {
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesActionToDoToolTipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                    pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg" + @""">" : "process_s.svg" + @""">"), false);
                                }

                                // The process instance id is the link text of the editProcess
                                // link.
                                pageController.Write(Convert.ToString(_IDProcessInst) + "</a>", false);
                                pageController.Write(@"</span></td>");

                                // Without a filter, the process cell shows the name or the
                                // shortened description, by the same rule as for requests.
                                if (iIDProcess == -1) // dans le cas d'un filtre on retire la colonne process
                                {
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap>", false);
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(_PNameComplete) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 50)) + "</span>", false);
                                    }
                                    pageController.Write(@"</td>");
                                }

                                pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">", false);
                                // The activity icon opens the action's follow form through
                                // editActivity with the process and activity instance ids.
                                pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesActionToDoToolTipActionFollowForm") + @""" href=""javascript:{editActivity(" + _IDProcessInst + "," + _IDActivityInst + @")}""><img class=""Icon"" src=""" + pageController.ImagesFolderPath + @"activity_s.svg""></a>", false);
                                // runActivity gets the application id as a third argument only
                                // when it is not -1. The launch tooltip requires an application
                                // and APP_LAUNCH. The text is the action name in code-name mode,
                                // otherwise "<activity instance>-<description>", e.g. "7-Approve",
                                // shortened to 50.
                                pageController.Write(@"<a class=""Link"" title=""" + (_IDApplication != -1 && bLaunchProcessAction ? pageController.GetLabel("PortalPagesActionToDoToolTipLaunchAction") : pageController.GetLabel("PortalPagesActionToDoToolTipActionFollowForm")) + @""" href=""javascript:{runActivity(" + _IDProcessInst + "," + _IDActivityInst + (_IDApplication == -1 ? string.Empty : "," + _IDApplication) + @")}"">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(pageController.PortalDisplayCodeNames ? _ANameComplete : _IDActivityInst + "-" + _ADescComplete, 50)) + "</a>", false);

                                pageController.Write(@"</span></td>");
                                pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">" + pageController.FormatUtcToLocal(_DateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
                                pageController.Write(@"</td>");

                                if (bLimit)
                                {
                                    pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);

                                    if ((_DateEnd != DateTime.MinValue) && (_DateStart != DateTime.MinValue))
                                    {
                                        // Unlike the requests list, the limit here is drawn with
                                        // the last argument set to true.
                                        Helper.DisplayDateLimit(pageController, _DateEnd, _DateStart, true);
                                    }
                                    else
                                    {
                                        pageController.Write("&nbsp;", false);
                                    }
                                    pageController.Write("</td>");
                                }

                                if ((bIsFiltered || bAreCommonProcessDataFound) && dvRequestProcessData != null && dvRequestProcessData.Count > 0)
                                {
                                    _RowUtmIndex = dvRequestProcessData.Find(_IDProcessInst);
                                    // A single condition requires both a merged data row and the
                                    // name index before any data cells are written.
                                    if (_RowUtmIndex != -1 && htProcessDataPosition != null)
                                    {
                                        foreach (string sPdName in htProcessDataPosition.Keys)
                                        {
                                            _RowIndex = htProcessDataPosition[sPdName];
                                            if (_RowIndex != -1)
                                            {
                                                _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                                formatString = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_STRING");
                                                formatCulture = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_CULTURE");
                                                formatPrecision = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_PRECISION", 0);
                                                formatTimeZone = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_TIMEZONE", 0);

                                                if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName)))
                                                {
                                                    pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                }
                                                else if (_PdIDType.Equals("NUMERIC"))
                                                {
                                                    if (double.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdNumericValue))
                                                    {
                                                        pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">" + Helper.DisplayProcessDataNumeric(pageController, _PdNumericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                                                    }
                                                    else
                                                    {
                                                        pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                }
                                                else if (_PdIDType.Equals("TEXT"))
                                                {
                                                    // Same text budget as before: DISP_SIZE under 24
                                                    // gives 3, otherwise DISP_SIZE divided by 5.
                                                    _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                    _PdWidth = _PdWidth < 24 ? 3 : _PdWidth /= 5;
                                                    _PdValue = DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty);
                                                    pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PdValue) + @""">" + Helper.DisplayProcessDataText(pageController, _PdValue, _PdWidth) + "</span></td>");
                                                }
                                                else if (_PdIDType.Equals("DATETIME"))
                                                {
                                                    if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdDateTimeValue))
                                                    {
                                                        pageController.Write(@"<td class=""CellDate" + _RowClass + @"""", false);
                                                        // Same tooltip rule: the formatted value, then
                                                        // FORMAT_TIMEZONE's zone name when positive, or the
                                                        // user's zone.
                                                        pageController.Write(@" title=""" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + (formatTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + @""">", false);
                                                        pageController.Write(@"<span class=""Label"">" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + "</span></td>");
                                                    }
                                                    else
                                                    {
                                                        pageController.Write(@"<td class=""CellDate" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                }
                                                else
                                                {
                                                    pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">" + DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName) + "</span></td>");
                                                }
                                            }
                                        }
                                    }
                                }

                                // The row ends with an empty filler cell under the filler header.
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">&nbsp;</span>", false);
                                pageController.Write(@"</td>");
                                pageController.Write("</tr>");
                            }
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    pageController.Write("</table>");
                    pageController.Write(@"</td>");
                    pageController.Write(@"</tr>");
                    pageController.Write("</table>");

                    // Emits and clears this list's QV_ACT_ bindings.
                    if (!string.IsNullOrEmpty(_ConditionalCellsScript))
                    {
                        pageController.Write(@"<script type=""text/javascript"">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(_ConditionalCellsScript, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                        _ConditionalCellsScript = string.Empty;
                    }
                }

                // Shading is reset before the team list.
                _IsAlternatedCell = false;
            }


            // DISPLAY MY TEAM ACTION TO DO LIST SECTION
            if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.TeamToDoList))
            {
                // With the TeamToDoList bit set, only a header without a count is shown.
                pageController.Write("<table id=\"TeamActionToDo\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_team_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST',true);""></td>");
                pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST',true);"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesTeamActionToDoTitleTeamToDoList").Substring(0, pageController.GetLabel("PortalPagesTeamActionToDoTitleTeamToDoList").Length - 2) + @"</span><br>");
                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesTeamActionToDoTitleDescription") + @"</span></td>");
                pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST',true);"" style=""cursor:pointer""></td>");
                pageController.Write(@"</tr>");
                pageController.Write(@"</table>");
            }
            else
            {
                try
                {
                    // Team counts also take the acting identity's directory id and the
                    // PortalDisplayAssignedTeamAction setting, which is passed on to the manager.
                    iActionToDoCount = WFApplicationHomeManage.CountTeamActionToDo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.DirectoryId : pageController.CurrentUserIdentity.DirectoryId, false, pageController.PortalDisplayAssignedTeamAction);
                }
                catch (Exception ex)
                {
                    dsProcessDataList?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
                // With no team actions nothing is written for this section.
                if (iActionToDoCount > 0)
                {
                    try
                    {
                        iActionToDoCountPastDue = WFApplicationHomeManage.CountTeamActionToDo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.DirectoryId : pageController.CurrentUserIdentity.DirectoryId, true, pageController.PortalDisplayAssignedTeamAction);
                    }
                    catch (Exception ex)
                    {
                        dsProcessDataList?.Dispose();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }

                    pageController.Write(@"<table id=""TeamActionToDo"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");
                    pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_team_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");""></td>");
                    // Same count and past-due title rule as for actions to do.
                    pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesTeamActionToDoTitleTeamToDoList") + (iActionToDoCountPastDue > 0 ? (iActionToDoCountPastDue < iActionToDoCount ? iActionToDoCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle""> " + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iActionToDoCount + "</span>") + @"<br>");
                    pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesTeamActionToDoTitleDescription") + @"</span></td>");
                    pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_TEAM_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""></td>");
                    pageController.Write(@"</tr>");
                    pageController.Write(@"</table>");

                    pageController.Write(@"<table id=""ACTIVITY_INSTANCE_TEAM_LIST"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                    pageController.Write(@"<tr>");
                    pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");
                    pageController.Write(@"<table class=""TableContent"" cellspacing=""0"" cellpadding=""0""  width=""100%"" border=""0"">");
                    pageController.Write(@"<tr class=""Row"">");

                    // Team actions are fetched only when their count is below the list size.
                    if (iActionToDoCount < pageController.PortalHomePageListSize)
                    {
                        try
                        {
                            // The TEAM_ACTION_TODO table takes the same directory id and
                            // assigned-action setting as the counts, so the list matches the
                            // number in the title.
                            dsDetailProcesses = WFApplicationHomeManage.GetTeamActionsToDoDataSet(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.DirectoryId : pageController.CurrentUserIdentity.DirectoryId, pageController.PortalDisplayAssignedTeamAction);
                            dvProcesses = dsDetailProcesses.Tables["TEAM_ACTION_TODO"].DefaultView;

                            // Same column layout as actions to do: number, process only when
                            // unfiltered, action, then creation date.
                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:75px"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderRequestNo") + @"</span></td>");

                            // dans le cas d un filtre sur un process on ne rajoute pas la colonne process
                            if (iIDProcess == -1)
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:260px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderProcess") + @"</span></td>");
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderAction") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderAction") + @"</span></td>");
                            }

                            pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderCreationDate") + @"</span></td>");

                            // Time limit column: always on unfiltered pages, and on filtered pages
                            // only when some team action has a DATE_LIMIT.
                            bool bLimit = false;

                            if (iIDProcess != -1)
                            {
                                foreach (DataRow drow in dsDetailProcesses.Tables["TEAM_ACTION_TODO"].Rows)
                                {
                                    if (DataAccess.GetDateTimeFieldValue(drow, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue)
                                    {
                                        bLimit = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bLimit = true;
                            }

                            if (bLimit)
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesTeamActionToDoColHeaderTimeLimit") + @"</span></td>");
                            }

                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Looks up the data name indexes again for this list, writing over
                                // those left by earlier lists.
                                foreach (string sPdName in new List<string>(htProcessDataPosition.Keys))
                                {
                                    _RowIndex = dvProcessesData.Find(sPdName);
                                    if (_RowIndex != -1)
                                    {
                                        htProcessDataPosition[sPdName] = _RowIndex;
                                        _PdName = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "NAME");
                                        _PdDesc = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "DESCRIPTION", string.Empty);
                                        _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                        pageController.ShowListColHeaderData(_PdName, _PdIDType, _PdDesc, _PdWidth.ToString(), null, null);

                                        // Gestion des liens vers les donnes  visualiser
                                        if (pageController.PortalQuickViewEnabled)
                                        {
                                            if (_PdIDType == "FILE")
                                            {
                                                // Team list bindings select the QV_TEAM_ prefix.
                                                _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_TEAM_" + _PdName + @"']"").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(_PdDesc + pageController.GetLabel("QuickViewDataCurrent")) + @"'});" + "\n";

                                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                                {
                                                    _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_TEAM_" + _PdName + @"']"").mouseenter(function(){ $(this).click(); });" + "\n";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
                            pageController.Write(@"</tr>");

                            // dans le cas d un filtre pour qu il restraigne les donnes
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Above the row limit, the EXISTS subquery for team actions also
                                // needs the directory id and the assigned-action setting.
                                if (dsDetailProcesses.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                                {
                                    string wfQb = WFApplicationHomeManage.GetSQLQueryForRequestIdOfMyTeamActionsTodo(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.DirectoryId : pageController.CurrentUserIdentity.DirectoryId, out hash, pageController.PortalDisplayAssignedTeamAction);
                                    FilterCriteriaCollection _Filter = new FilterCriteriaCollection { new FilterCriteria("EXISTS_PROCESS_DATA", wfQb, ComparisonOperators.Exists) };
                                    dsProcessDataFilterList = helpManager.GetRequestData(_Filter, hash, null, null);
                                }
                                else
                                {
                                    dsProcessDataFilterList = helpManager.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dsDetailProcesses.Tables[0], "ID_PROCESS_INST"));
                                }

                                // QV_TEAM_ ties the merged data to this list's bindings.
                                dsRequestProcessData = Helper.GetClientRequestsData(pageController, dsProcessDataFilterList, dsProcessDataList, dsDetailProcesses, false, "QV_TEAM_");
                                dvRequestProcessData = dsRequestProcessData.Tables[0].DefaultView;
                                dvRequestProcessData.Sort = "PROCESS_INST ASC";
                            }

                            foreach (DataRowView dr in dvProcesses)
                            {
                                _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                _IsAlternatedCell = !_IsAlternatedCell;
                                _IDProcessInst = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST");
                                _IDActivityInst = DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST");
                                _IDApplication = DataAccess.GetInt32FieldValue(dr, "ID_APPLICATION");

                                _PNameComplete = DataAccess.GetStringFieldValue(dr, "PNAME");
                                _PDescComplete = DataAccess.GetStringFieldValue(dr, "PDESCRIPTION");
                                _ANameComplete = DataAccess.GetStringFieldValue(dr, "NAME");
                                _ADescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                _DateStart = DataAccess.GetDateTimeFieldValue(dr, "DATE_OPEN");
                                _DateEnd = DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT");
                                _IsTest = DataAccess.GetStringFieldValue(dr, "TEST") == "Y";
                                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap><span class=""Label"">", false);

                                if (pageController.PortalQuickViewEnabled)
                                {
                                    // The rev and hidden-field keys follow the same "<process
                                    // instance>_<activity instance>_<application>" pattern, here
                                    // with the QV_TEAM_ prefix.
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(_IDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_TEAM\" rev=\"" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_TEAM_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "PDESC", StringsHelper.Ellipses(_PDescComplete, 50));
                                    pageController.RegisterHiddenField("QV_TEAM_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "ADESC", StringsHelper.Ellipses(_ADescComplete, 50));
                                    pageController.RegisterHiddenField("QV_TEAM_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "DONE", "N");
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesTeamActionToDoTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                }
                                else
                                {
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesTeamActionToDoTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                    pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg" + @""">" : "process_s.svg" + @""">"), false);
                                }

                                pageController.Write(Convert.ToString(_IDProcessInst) + "</a>", false);
                                pageController.Write(@"</span></td>");

                                // SI ON EST DANS LE CAS D UN FILTRE ON EST A L INTERIEUR D'UN WORKFLOW DONC ON RETIRE LA COLONNE PROCESS
                                if (iIDProcess == -1)
                                {
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap>", false);
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(_PNameComplete) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 50)) + "</span>", false);
                                    }

                                    pageController.Write(@"</td>");
                                }

                                pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">", false);
                                pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesTeamActionToDoTooltipActionFollowForm") + @""" href=""javascript:{editActivity(" + _IDProcessInst + "," + _IDActivityInst + @")}""><img class=""Icon"" src=""" + pageController.ImagesFolderPath + @"activity_s.svg""></a>", false);
                                // Team action links always use the launch tooltip, whatever the
                                // click action setting. The application id is appended to
                                // runActivity only when it is not -1.
                                pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesTeamActionToDoTooltipLaunchAction") + @""" href=""javascript:{runActivity(" + _IDProcessInst + "," + _IDActivityInst + (_IDApplication == -1 ? string.Empty : "," + _IDApplication) + @")}"">", false);
                                // The link text is the action name in code-name mode, otherwise
                                // "<activity instance>-<description>", shortened to 50 and
                                // HTML-encoded.
                                pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(pageController.PortalDisplayCodeNames ? _ANameComplete : _IDActivityInst + "-" + _ADescComplete, 50)) + "</a>", false);
                                pageController.Write(@"</span></td>");
                                pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">" + pageController.FormatUtcToLocal(_DateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
                                pageController.Write(@"</td>");

                                if (bLimit)
                                {
                                    pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);

                                    if ((_DateEnd != DateTime.MinValue) && (_DateStart != DateTime.MinValue))
                                    {
                                        // Team limits are drawn with the last argument set to
                                        // true, as for personal actions.
                                        Helper.DisplayDateLimit(pageController, _DateEnd, _DateStart, true);
                                    }
                                    else
                                    {
                                        pageController.Write("&nbsp;", false);
                                    }
                                    pageController.Write("</td>");
                                }

                                if ((bIsFiltered || bAreCommonProcessDataFound) && dvRequestProcessData != null && dvRequestProcessData.Count > 0)
                                {
                                    // The row loop finds this team action's process instance in
                                    // the merged data sorted by PROCESS_INST.
                                    _RowUtmIndex = dvRequestProcessData.Find(_IDProcessInst);

                                    if (_RowUtmIndex != -1)
                                    {
                                        if (htProcessDataPosition != null)
                                        {
                                            foreach (string sPdName in htProcessDataPosition.Keys)
                                            {
                                                _RowIndex = htProcessDataPosition[sPdName];
                                                if (_RowIndex != -1)
                                                {
                                                    _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                                    formatString = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_STRING");
                                                    formatCulture = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_CULTURE");
                                                    formatPrecision = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_PRECISION", 0);
                                                    formatTimeZone = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_TIMEZONE", 0);

                                                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName)))
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("NUMERIC"))
                                                    {
                                                        if (double.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdNumericValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">" + Helper.DisplayProcessDataNumeric(pageController, _PdNumericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else if (_PdIDType.Equals("TEXT"))
                                                    {
                                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                        // Character budget for team text data: under 24
                                                        // gives 3, otherwise one fifth of DISP_SIZE.
                                                        _PdWidth = _PdWidth < 24 ? 3 : _PdWidth /= 5;
                                                        _PdValue = DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty);
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PdValue) + @""">" + Helper.DisplayProcessDataText(pageController, _PdValue, _PdWidth) + "</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("DATETIME"))
                                                    {
                                                        if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdDateTimeValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""", false);
                                                            pageController.Write(@" title=""" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + (formatTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + @""">", false);
                                                            pageController.Write(@"<span class=""Label"">" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">" + DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName) + "</span></td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                pageController.Write(@"<td class=""CellText" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">&nbsp;</span>", false);
                                pageController.Write(@"</td>");
                                pageController.Write("</tr>");
                            }
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    pageController.Write("</table>");
                    pageController.Write(@"</td>");
                    pageController.Write(@"</tr>");
                    pageController.Write("</table>");

                    // Emits and clears the QV_TEAM_ bindings after the team table.
                    if (!string.IsNullOrEmpty(_ConditionalCellsScript))
                    {
                        pageController.Write(@"<script type=""text/javascript"">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(_ConditionalCellsScript, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                        _ConditionalCellsScript = string.Empty;
                    }
                }

                _IsAlternatedCell = false;
            }

            // AFFICHAGE MY ASSIGN TO LIST
            if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.ActionsToAssignToAPerson))
            {
                // With the ActionsToAssignToAPerson bit set, only a header without a count is
                // shown.
                pageController.Write("<table id=\"ActionToAssign\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_toassign_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST',true);""></td>");
                pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST',true);"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesActionToAssignTitleAssignToAPerson").Substring(0, pageController.GetLabel("PortalPagesActionToAssignTitleAssignToAPerson").Length - 2) + @"</span><br>");
                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesActionToAssignTitleDescription") + @"</span></td>");
                pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST',true);"" style=""cursor:pointer""></td>");
                pageController.Write(@"</tr>");
                pageController.Write(@"</table>");
            }
            else
            {
                try
                {
                    // The coordinator check runs inline for the acting user, DelegatedUserId in
                    // delegation, with -1 as the second argument. Its result and the participant
                    // process list decide which unassigned actions are counted.
                    iActionToDoCount = WFApplicationHomeManage.CountActionToAssign(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", WFApplicationHomeManage.IsCoordinator(pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, -1), pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, sParticipantProcessList, false);
                }
                catch (Exception ex)
                {
                    dsProcessDataList?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
                // With nothing to assign the section is omitted.
                if (iActionToDoCount > 0)
                {
                    try
                    {
                        iActionToDoCountPastDue = WFApplicationHomeManage.CountActionToAssign(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", WFApplicationHomeManage.IsCoordinator(pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, -1), pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, sParticipantProcessList, true);
                    }
                    catch (Exception ex)
                    {
                        dsProcessDataList?.Dispose();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }

                    pageController.Write(@"<table id=""ActionToAssign"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");
                    pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_toassign_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");""></td>");
                    // Same count and past-due title rule as for the other action lists.
                    pageController.Write(@"<td class=""Cell"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesActionToAssignTitleAssignToAPerson") + (iActionToDoCountPastDue > 0 ? (iActionToDoCountPastDue < iActionToDoCount ? iActionToDoCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle""> " + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iActionToDoCount + "</span>") + @"<br>");
                    pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesActionToAssignTitleDescription") + @"</span></td>");
                    pageController.Write(@"<td width=""100%"" onclick=""showLayer('ACTIVITY_INSTANCE_ASSIGN_LIST'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""></td>");
                    pageController.Write(@"</tr>");
                    pageController.Write(@"</table>");

                    pageController.Write(@"<table id=""ACTIVITY_INSTANCE_ASSIGN_LIST"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                    pageController.Write(@"<tr>");
                    pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");
                    pageController.Write(@"<table class=""TableContent"" cellspacing=""0"" cellpadding=""0"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");

                    // Assignable actions are listed only when their count is below the list size.
                    if (iActionToDoCount < pageController.PortalHomePageListSize)
                    {
                        try
                        {
                            // Builds the ACTIONS_ASSIGN table with the same coordinator result,
                            // user id and participant list as the counts. The last argument is
                            // false here.
                            dsDetailProcesses = WFApplicationHomeManage.GetActionsToAssignDataSet(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", WFApplicationHomeManage.IsCoordinator(pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, -1), pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, sParticipantProcessList, false);
                            dvProcesses = dsDetailProcesses.Tables["ACTIONS_ASSIGN"].DefaultView;

                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:75px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderRequestNo") + @"</span></td>");

                            // dans le cas d un filtre sur un process on ne rajoute pas la colonne process
                            if (iIDProcess == -1)
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:260px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderProcess") + @"</span></td>");
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderAction") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderAction") + @"</span></td>");
                            }

                            pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderCreationDate") + @"</span></td>");

                            // Same time-limit column rule as the other lists.
                            bool bLimit = false;

                            if (iIDProcess != -1)
                            {
                                foreach (DataRow drow in dsDetailProcesses.Tables["ACTIONS_ASSIGN"].Rows)
                                {
                                    if (DataAccess.GetDateTimeFieldValue(drow, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue)
                                    {
                                        bLimit = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bLimit = true;
                            }

                            if (bLimit)
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesActionToAssignColHeaderTimeLimit") + @"</span></td>");
                            }

                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // The data name indexes are refreshed again for the assignment
                                // list.
                                foreach (string sPdName in new List<string>(htProcessDataPosition.Keys))
                                {
                                    _RowIndex = dvProcessesData.Find(sPdName);
                                    if (_RowIndex != -1)
                                    {
                                        htProcessDataPosition[sPdName] = _RowIndex;
                                        _PdName = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "NAME");
                                        _PdDesc = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "DESCRIPTION", string.Empty);
                                        _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                        pageController.ShowListColHeaderData(_PdName, _PdIDType, _PdDesc, _PdWidth.ToString(), null, null);

                                        // Gestion des liens vers les donnes  visualiser
                                        if (pageController.PortalQuickViewEnabled)
                                        {
                                            if (_PdIDType == "FILE")
                                            {
                                                // Assignment bindings select the QV_ASSIGN_ prefix.
                                                _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_ASSIGN_" + _PdName + @"']"").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(_PdDesc + pageController.GetLabel("QuickViewDataCurrent")) + @"'});" + "\n";

                                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                                {
                                                    _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_ASSIGN_" + _PdName + @"']"").mouseenter(function(){ $(this).click(); });" + "\n";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
                            pageController.Write(@"</tr>");

                            // dans le cas d un filtre pour qu il restraigne les donnes
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Above the row limit, the EXISTS subquery for assignments repeats
                                // the coordinator check and the participant list.
                                if (dsDetailProcesses.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                                {
                                    string wfQb = WFApplicationHomeManage.GetSQLQueryForRequestIdOfMyActionsToAssign(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", WFApplicationHomeManage.IsCoordinator(pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, -1), pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, sParticipantProcessList, out hash);
                                    FilterCriteriaCollection _Filter = new FilterCriteriaCollection { new FilterCriteria("EXISTS_PROCESS_DATA", wfQb, ComparisonOperators.Exists) };
                                    dsProcessDataFilterList = helpManager.GetRequestData(_Filter, hash, null, null);
                                }
                                else
                                {
                                    dsProcessDataFilterList = helpManager.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dsDetailProcesses.Tables[0], "ID_PROCESS_INST"));

                                }

                                // QV_ASSIGN_ ties the merged data to this list's bindings.
                                dsRequestProcessData = Helper.GetClientRequestsData(pageController, dsProcessDataFilterList, dsProcessDataList, dsDetailProcesses, false, "QV_ASSIGN_");
                                dvRequestProcessData = dsRequestProcessData.Tables[0].DefaultView;
                                dvRequestProcessData.Sort = "PROCESS_INST ASC";
                            }

                            foreach (DataRowView dr in dvProcesses)
                            {
                                _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                _IsAlternatedCell = !_IsAlternatedCell;
                                _IDProcessInst = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST");
                                _IDActivityInst = DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST");
                                _IDApplication = DataAccess.GetInt32FieldValue(dr, "ID_APPLICATION");

                                _PNameComplete = DataAccess.GetStringFieldValue(dr, "PNAME");
                                _PDescComplete = DataAccess.GetStringFieldValue(dr, "PDESCRIPTION");
                                // Assignment rows carry the activity name in ACTIVITY_NAME rather
                                // than NAME.
                                _ANameComplete = DataAccess.GetStringFieldValue(dr, "ACTIVITY_NAME");
                                _ADescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                _DateStart = DataAccess.GetDateTimeFieldValue(dr, "DATE_OPEN");
                                _DateEnd = DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT");
                                _IsTest = DataAccess.GetStringFieldValue(dr, "TEST") == "Y";
                                pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"">");
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap><span class=""Label"">", false);

                                if (pageController.PortalQuickViewEnabled)
                                {
                                    // The rev and hidden-field keys follow the same three-id
                                    // pattern with the QV_ASSIGN_ prefix, and DONE starts at "N".
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(_IDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_ASSIGN\" rev=\"" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_ASSIGN_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "PDESC", StringsHelper.Ellipses(_PDescComplete, 50));
                                    pageController.RegisterHiddenField("QV_ASSIGN_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "ADESC", StringsHelper.Ellipses(_ADescComplete, 50));
                                    pageController.RegisterHiddenField("QV_ASSIGN_" + _IDProcessInst + "_" + _IDActivityInst + "_" + _IDApplication + "_" + "DONE", "N");
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("Process follow form") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                }
                                else
                                {
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("Process follow form") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                    pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg" + @""">" : "process_s.svg" + @""">"), false);
                                }

                                pageController.Write(Convert.ToString(_IDProcessInst) + "</a>", false);
                                pageController.Write(@"</span></td>");

                                // SI ON EST DANS LE CAS D UN FILTRE ON EST A L INTERIEUR D'UN WORKFLOW DONC ON RETIRE LA COLONNE PROCESS
                                if (iIDProcess == -1)
                                {
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap>", false);
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(_PNameComplete) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 50)) + "</span>", false);
                                    }

                                    pageController.Write(@"</td>");
                                }

                                pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">", false);
                                // Assignment rows have a single link: editActivity wraps both the
                                // activity icon and the action text. No runActivity link is
                                // written.
                                pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesActionToAssignTooltipActionFollowForm") + @""" href=""javascript:{editActivity(" + _IDProcessInst + "," + _IDActivityInst + @")}""><img class=""Icon"" src=""" + pageController.ImagesFolderPath + @"activity_s.svg"">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(pageController.PortalDisplayCodeNames ? _ANameComplete : _IDActivityInst + "-" + _ADescComplete, 50)) + "</a>", false);

                                pageController.Write(@"</span></td>");
                                pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);

                                pageController.Write(@"<span class=""Label"">" + pageController.FormatUtcToLocal(_DateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);

                                pageController.Write(@"</td>");

                                if (bLimit)
                                {
                                    pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);

                                    if ((_DateEnd != DateTime.MinValue) && (_DateStart != DateTime.MinValue))
                                    {
                                        // Assignment limits are drawn with the last argument set
                                        // to true.
                                        Helper.DisplayDateLimit(pageController, _DateEnd, _DateStart, true);
                                    }
                                    else
                                    {
                                        pageController.Write("&nbsp;", false);
                                    }
                                    pageController.Write("</td>");
                                }

                                if ((bIsFiltered || bAreCommonProcessDataFound) && dvRequestProcessData != null && dvRequestProcessData.Count > 0)
                                {
                                    _RowUtmIndex = dvRequestProcessData.Find(_IDProcessInst);
                                    if (_RowUtmIndex != -1)
                                    {
                                        if (htProcessDataPosition != null)
                                        {
                                            foreach (string sPdName in htProcessDataPosition.Keys)
                                            {
                                                _RowIndex = htProcessDataPosition[sPdName];
                                                if (_RowIndex != -1)
                                                {
                                                    _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                                    formatString = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_STRING");
                                                    formatCulture = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_CULTURE");
                                                    formatPrecision = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_PRECISION", 0);
                                                    formatTimeZone = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_TIMEZONE", 0);

                                                    // Blank values give an empty text cell before any
                                                    // type test.
                                                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName)))
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("NUMERIC"))
                                                    {
                                                        if (double.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdNumericValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">" + Helper.DisplayProcessDataNumeric(pageController, _PdNumericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else if (_PdIDType.Equals("TEXT"))
                                                    {
                                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                        // Text budget: under 24 gives 3, otherwise one fifth
                                                        // of DISP_SIZE.
                                                        _PdWidth = _PdWidth < 24 ? 3 : _PdWidth /= 5;
                                                        _PdValue = DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty);
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PdValue) + @""">" + Helper.DisplayProcessDataText(pageController, _PdValue, _PdWidth) + "</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("DATETIME"))
                                                    {
                                                        if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdDateTimeValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""", false);
                                                            pageController.Write(@" title=""" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + (formatTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + @""">", false);
                                                            pageController.Write(@"<span class=""Label"">" + Helper.DisplayProcessDataDateTime(pageController, _PdDateTimeValue, formatString, formatCulture, formatTimeZone) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">" + DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName) + "</span></td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }


                                pageController.Write(@"<td class=""CellText" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">&nbsp;</span>", false);
                                pageController.Write(@"</td>");
                                pageController.Write("</tr>");
                            }
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    pageController.Write("</table>");
                    pageController.Write(@"</td>");
                    pageController.Write(@"</tr>");
                    pageController.Write("</table>");

                    // Emits and clears the QV_ASSIGN_ bindings.
                    if (!string.IsNullOrEmpty(_ConditionalCellsScript))
                    {
                        pageController.Write(@"<script type=""text/javascript"">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(_ConditionalCellsScript, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                        _ConditionalCellsScript = string.Empty;
                    }
                }

                _IsAlternatedCell = false;
            }

            // AFFICHAGE CLOSED SINCE LAST VISIT
            if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.MyRequestsClosedSinceMyLastVisit))
            {
                // With the MyRequestsClosedSinceMyLastVisit bit set, only a header without a count
                // is shown.
                pageController.Write("<table id=\"RequestsClosed\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_closed_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT',true);""></td>");
                pageController.Write(@"<td class=""Cell"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT',true);"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTitleClosedSinceLastVisit").Substring(0, pageController.GetLabel("PortalPagesLastVisitClosedRequestTitleClosedSinceLastVisit").Length - 2) + @"</span><br>");
                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTitleDescription") + @"</span></td>");
                pageController.Write(@"<td width=""100%"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT',true);"" style=""cursor:pointer""></td>");
                pageController.Write(@"</tr>");
                pageController.Write(@"</table>");
            }
            else
            {
                try
                {
                    // Counts requests closed since the acting identity's LastVisitDate. This
                    // section has no past-due count.
                    iActionToDoCount = WFApplicationHomeManage.CountLastVisitRequest(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.LastVisitDate : pageController.CurrentUserIdentity.LastVisitDate, false);

                }
                catch (Exception ex)
                {
                    dsProcessDataList?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    return;
                }
                if (iActionToDoCount > 0)
                {
                    pageController.Write(@"<table id=""RequestsClosed"" class=""TableContentHeader"" cellspacing=""0"" cellpadding=""0"" onmouseover=""this.className='TableContentHeaderHighLight'"" onmouseout=""this.className='TableContentHeader'"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");
                    pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_closed_l.svg" + @""" style=""cursor:pointer"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");""></td>");
                    // The title is simply the label followed by the count, without a past-due
                    // split.
                    pageController.Write(@"<td class=""Cell"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTitleClosedSinceLastVisit") + iActionToDoCount + @"</span><br>", false);
                    pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTitleDescription") + @"</span></td>", false);
                    pageController.Write(@"<td width=""100%"" onclick=""showLayer('PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT'," + (iActionToDoCount < pageController.PortalHomePageListSize ? "false" : "true") + @");"" style=""cursor:pointer""></td>");
                    pageController.Write(@"</tr>");
                    pageController.Write(@"</table>");

                    pageController.Write(@"<table id=""PROCESS_INSTANCE_CLOSED_SINCE_LAST_VISIT"" style=""display:none"" width=""100%"" cellspacing=""0"" cellpadding=""0"">");
                    pageController.Write(@"<tr>");
                    pageController.Write(@"<td class=""TableContentShift"" nowrap>&nbsp;</td><td>");
                    pageController.Write(@"<table class=""TableContent"" cellspacing=""0"" cellpadding=""0"" width=""100%"">");
                    pageController.Write(@"<tr class=""Row"">");

                    // Closed requests are listed only when their count is below the list size.
                    if (iActionToDoCount < pageController.PortalHomePageListSize)
                    {
                        try
                        {
                            // The LAST_VISIT table holds the closed requests with their open,
                            // limit and close dates.
                            dsProcesses = WFApplicationHomeManage.GetLastVisitRequestDataSet(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.LastVisitDate : pageController.CurrentUserIdentity.LastVisitDate);
                            dvProcesses = dsProcesses.Tables["LAST_VISIT"].DefaultView;

                            pageController.Write(@"<td class=""CellHeaderText"" style=""width:75px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestColHeaderRequestNo") + @"</span></td>");
                            // Without a filter, the process column is added, plus a description
                            // column when code names are on.
                            if (iIDProcess == -1)
                            {
                                pageController.Write(@"<td class=""CellHeaderText"" style=""width:260px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestColHeaderProcess") + @"</span></td>");
                                if (pageController.PortalDisplayCodeNames)
                                {
                                    pageController.Write(@"<td class=""CellHeaderText"" style=""width:300px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestColHeaderDescription") + @"</span></td>");
                                }
                            }

                            pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestColHeaderCreationDate") + @"</span></td>");

                            // Same time-limit rule; on filtered pages the column appears only if a
                            // closed request had a DATE_LIMIT.
                            bool bLimit = false;

                            if (iIDProcess != -1)
                            {
                                foreach (DataRow drow in dsProcesses.Tables["LAST_VISIT"].Rows)
                                {
                                    if (DataAccess.GetDateTimeFieldValue(drow, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue)
                                    {
                                        bLimit = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bLimit = true;
                            }

                            if (bLimit)
                            {
                                pageController.Write(@"<td class=""CellHeaderDate"" style=""width:125px;"" nowrap><span class=""Label"">" + pageController.GetLabel("PortalPagesLastVisitClosedRequestColHeaderTimeLimit") + @"</span></td>");
                            }

                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // The data name indexes are refreshed for the closed list.
                                foreach (string sPdName in new List<string>(htProcessDataPosition.Keys))
                                {
                                    _RowIndex = dvProcessesData.Find(sPdName);
                                    if (_RowIndex != -1)
                                    {
                                        htProcessDataPosition[sPdName] = _RowIndex;
                                        _PdName = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "NAME");
                                        _PdDesc = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "DESCRIPTION", string.Empty);
                                        _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                        pageController.ShowListColHeaderData(_PdName, _PdIDType, _PdDesc, _PdWidth.ToString(), null, null);

                                        // Gestion des liens vers les donnes  visualiser
                                        if (pageController.PortalQuickViewEnabled)
                                        {
                                            if (_PdIDType == "FILE")
                                            {
                                                // Closed-list bindings select the QV_REQ_CLOSED_
                                                // prefix.
                                                _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_REQ_CLOSED_" + _PdName + @"']"").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(_PdDesc + pageController.GetLabel("QuickViewDataCurrent")) + @"'});" + "\n";

                                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                                {
                                                    _ConditionalCellsScript = _ConditionalCellsScript + @"$(""a[rel='QV_REQ_CLOSED_" + _PdName + @"']"").mouseenter(function(){ $(this).click(); });" + "\n";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
                            pageController.Write(@"</tr>");

                            // dans le cas d un filtre pour qu il restraigne les donnes
                            if (bIsFiltered || bAreCommonProcessDataFound)
                            {
                                // Above the row limit, the EXISTS subquery for closed requests
                                // also takes the last visit date.
                                if (dsProcesses.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                                {
                                    string wfQb = WFApplicationHomeManage.GetSQLQueryForRequestIdOfMyRequestsClosedSinceLastVisit(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).DelegatedUserId : pageController.CurrentUserIdentity.UserId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.LastVisitDate : pageController.CurrentUserIdentity.LastVisitDate, out hash);
                                    FilterCriteriaCollection _Filter = new FilterCriteriaCollection { new FilterCriteria("EXISTS_PROCESS_DATA", wfQb, ComparisonOperators.Exists) };
                                    dsProcessDataFilterList = helpManager.GetRequestData(_Filter, hash, null, null);
                                }
                                else
                                {
                                    dsProcessDataFilterList = helpManager.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dsProcesses.Tables[0], "ID_PROCESS_INST"));
                                }

                                // QV_REQ_CLOSED_ ties the merged data to this list's bindings.
                                dsRequestProcessData = Helper.GetClientRequestsData(pageController, dsProcessDataFilterList, dsProcessDataList, dsProcesses, false, "QV_REQ_CLOSED_");
                                dvRequestProcessData = dsRequestProcessData.Tables[0].DefaultView;
                                dvRequestProcessData.Sort = "PROCESS_INST ASC";
                            }
                            foreach (DataRowView dr in dvProcesses)
                            {
                                _RowClass = _IsAlternatedCell ? "Alternate" : string.Empty;
                                _IsAlternatedCell = !_IsAlternatedCell;
                                _IDProcessInst = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST");
                                _PNameComplete = DataAccess.GetStringFieldValue(dr, "PNAME");
                                _PDescComplete = DataAccess.GetStringFieldValue(dr, "DESCRIPTION");
                                _DateStart = DataAccess.GetDateTimeFieldValue(dr, "DATE_OPEN");
                                _DateEnd = DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT");
                                // The close date is only used for the elapsed-time cell and reads
                                // as DateTime.MinValue when missing.
                                DateTime dtCloseDate = DataAccess.GetDateTimeFieldValue(dr, "DATE_CLOSE");
                                _IsTest = DataAccess.GetStringFieldValue(dr, "TEST") == "Y";
                                pageController.Write(@"<tr class=""Row"" onmouseover=""this.className='RowHighLight'"" onmouseout=""this.className='Row'"">");
                                pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap><span class=""Label"">", false);

                                if (pageController.PortalQuickViewEnabled)
                                {
                                    // The quick-view rev is the request id alone, and the hidden
                                    // field QV_REQ_CLOSED_<id>_PDESC holds the shortened
                                    // description.
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(_IDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_REQ_CLOSED\" rev=\"" + Convert.ToString(_IDProcessInst) + "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_REQ_CLOSED_" + _IDProcessInst + "_PDESC", StringsHelper.Ellipses(_PDescComplete, 50));
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                }
                                else
                                {
                                    pageController.Write(@"<a class=""Link"" title=""" + pageController.GetLabel("PortalPagesLastVisitClosedRequestTooltipProcessFollowForm") + @""" href=""javascript:{editProcess(" + _IDProcessInst + @")}"">", false);
                                    pageController.Write(@"<img class=""Icon"" src=""" + pageController.ImagesFolderPath + (_IsTest ? "processtest_s.svg" + @""">" : "process_s.svg" + @""">"), false);
                                }

                                pageController.Write(Convert.ToString(_IDProcessInst) + "</a>", false);
                                pageController.Write(@"</span></td>");

                                // SI ON EST DANS LE CAS D UN FILTRE ON EST A L INTERIEUR D'UN WORKFLOW DONC ON RETIRE LA COLONNE PROCESS
                                if (iIDProcess == -1)
                                {
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""" nowrap>", false);
                                    if (pageController.PortalDisplayCodeNames)
                                    {
                                        pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(_PNameComplete) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PDescComplete) + @""">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 50)) + "</span>", false);
                                    }

                                    pageController.Write(@"</td>");
                                }

                                // The extra description cell, shortened to 70, matches the
                                // description header written only for unfiltered code-name pages.
                                if ((iIDProcess == -1) && pageController.PortalDisplayCodeNames)
                                {
                                    pageController.Write(@"<td class=""CellText" + _RowClass + @""">", false);
                                    pageController.Write(@"<span class=""Label"">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(_PDescComplete, 70)) + "</span>", false);
                                    pageController.Write(@"</td>");
                                }

                                pageController.Write(@"<td class=""CellDate" + _RowClass + @""" >", false);

                                pageController.Write(@"<span class=""Label"">" + pageController.FormatUtcToLocal(_DateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);

                                pageController.Write(@"</td>");

                                if (bLimit)
                                {
                                    pageController.Write(@"<td class=""CellDate" + _RowClass + @""">", false);

                                    // With both the limit and the open date set, elapsed time from
                                    // open to close is shown against the limit only when a close
                                    // date exists; without one the cell stays empty. A missing
                                    // limit or open date writes a non-breaking space.
                                    if (_DateEnd != DateTime.MinValue && _DateStart != DateTime.MinValue)
                                    {
                                        if (dtCloseDate != DateTime.MinValue)
                                        {
                                            Helper.DisplayElapsedTime(pageController, _DateStart, dtCloseDate, _DateEnd);
                                        }
                                    }
                                    else
                                    {
                                        pageController.Write("&nbsp;", false);
                                    }
                                    pageController.Write("</td>");
                                }

                                if ((bIsFiltered || bAreCommonProcessDataFound) && dvRequestProcessData != null && dvRequestProcessData.Count > 0)
                                {
                                    _RowUtmIndex = dvRequestProcessData.Find(_IDProcessInst);
                                    if (_RowUtmIndex != -1)
                                    {
                                        if (htProcessDataPosition != null)
                                        {
                                            foreach (string sPdName in htProcessDataPosition.Keys)
                                            {
                                                _RowIndex = htProcessDataPosition[sPdName];
                                                if (_RowIndex != -1)
                                                {
                                                    _PdIDType = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "ID_DATATYPE");
                                                    formatString = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_STRING");
                                                    formatCulture = DataAccess.GetStringFieldValue(dvProcessesData[_RowIndex], "FORMAT_CULTURE");
                                                    formatPrecision = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_PRECISION", 0);
                                                    formatTimeZone = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "FORMAT_TIMEZONE", 0);

                                                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName)))
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("NUMERIC"))
                                                    {
                                                        if (double.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out _PdNumericValue))
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">" + Helper.DisplayProcessDataNumeric(pageController, _PdNumericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellNumeric" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else if (_PdIDType.Equals("TEXT"))
                                                    {
                                                        _PdWidth = DataAccess.GetInt32FieldValue(dvProcessesData[_RowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                        _PdWidth = _PdWidth < 24 ? 3 : _PdWidth /= 5;
                                                        _PdValue = DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty);
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"" title=""" + pageController.Server.HtmlEncode(_PdValue) + @""">" + Helper.DisplayProcessDataText(pageController, _PdValue, _PdWidth) + "</span></td>");
                                                    }
                                                    else if (_PdIDType.Equals("DATETIME"))
                                                    {
                                                        // Uses a local DateTime for the parsed value.
                                                        // Unparsable text gives a blank date cell.
                                                        if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName, string.Empty), out DateTime dt))
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""", false);
                                                            pageController.Write(@" title=""" + Helper.DisplayProcessDataDateTime(pageController, dt, formatString, formatCulture, formatTimeZone) + (formatTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + @""">", false);
                                                            pageController.Write(@"<span class=""Label"">" + Helper.DisplayProcessDataDateTime(pageController, dt, formatString, formatCulture, formatTimeZone) + "</span></td>");
                                                        }
                                                        else
                                                        {
                                                            pageController.Write(@"<td class=""CellDate" + _RowClass + @"""><span class=""Label"">&nbsp;</span></td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pageController.Write(@"<td class=""CellText" + _RowClass + @"""><span class=""Label"">" + DataAccess.GetStringFieldValue(dvRequestProcessData[_RowUtmIndex], sPdName) + "</span></td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                pageController.Write(@"<td class=""CellText" + _RowClass + @""">", false);
                                pageController.Write(@"<span class=""Label"">&nbsp;</span>", false);
                                pageController.Write(@"</td>");
                                pageController.Write("</tr>");
                            }
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    pageController.Write("</table>");
                    pageController.Write(@"</td>");
                    pageController.Write(@"</tr>");
                    pageController.Write("</table>");

                    // Emits this list's bindings on document ready.
                    if (!string.IsNullOrEmpty(_ConditionalCellsScript))
                    {
                        pageController.Write(@"<script type=""text/javascript"">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(_ConditionalCellsScript, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                    }
                }
            }

            // DISPLAY SEARCH SECTION
            pageController.Write("<table id=\"Search\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
            pageController.Write(@"<tr class=""Row"">");
            // The icon, title and filler cells all run the same inline script: it clears the
            // instance, activity and type fields of FORM_ACTIVITY, sets QUERY to
            // ADVANCED_SEARCH_FORM and submits the form.
            pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "search_l.svg" + @""" style=""cursor:pointer"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').TYPE.value='';document.getElementById('FORM_ACTIVITY').QUERY.value='ADVANCED_SEARCH_FORM';document.getElementById('FORM_ACTIVITY').submit();""></td>");
            pageController.Write(@"<td class=""Cell"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').TYPE.value='';document.getElementById('FORM_ACTIVITY').QUERY.value='ADVANCED_SEARCH_FORM';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesSearchTitleSearch") + @"</span><br>");
            pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesSearchTitleDescription") + @"</span></td>");
            pageController.Write(@"<td width=""100%"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').TYPE.value='';document.getElementById('FORM_ACTIVITY').QUERY.value='ADVANCED_SEARCH_FORM';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""></td>");
            pageController.Write(@"</tr>");
            pageController.Write(@"</table>");

            // AFFICHAGE PROCESS TO FOLLOW IN PROGRESS
            if (!pageController.IsDelegationMode)
            {
                // The follow-up sections appear only outside delegation and only for
                // administrators, folder managers or supervisors. They always use the signed-in
                // identity.
                if (bIsUserAdministratorOrManager)
                {
                    // MANAGER ONLY OR ADMINISTRATOR
                    if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.FollowUpOfTheCurrentRequests))
                    {
                        pageController.Write("<table id=\"RequestsFollowUp\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                        pageController.Write("<tr class=\"Row\">");
                        // Clicking submits FORM_ACTIVITY with ID_STATE open, TYPE 1 and QUERY
                        // MANAGE_INSTANCE_LIST. No list is written on this page.
                        pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_followup_search_l.svg" + @""" style=""cursor:pointer"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();""></td>");
                        pageController.Write(@"<td class=""Cell"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleCurrentRequest").Substring(0, pageController.GetLabel("PortalPagesFollowUpRequestTitleCurrentRequest").Length - 2) + @"</span><br>");

                        // Administrators get their own description label. Folder managers and
                        // supervisors get the manager label.
                        if (bIsUserAdministrator)
                        {
                            pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleDescriptionAdministrator") + @"</span></td>");
                        }
                        else
                        {
                            pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleDescriptionManager") + @"</span></td>");
                        }

                        pageController.Write(@"<td width=""100%"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""></td>");
                        pageController.Write("</tr>");
                        pageController.Write("</table>");
                    }
                    else
                    {
                        try
                        {
                            // Counts the open requests under follow-up, passing the current
                            // identity and the controller settings. IsDelegationMode is always
                            // false at this point.
                            iActionToDoCount = WFApplicationHomeManage.CountFollowUpProcessInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.UserId, false, pageController.CurrentUserIdentity, pageController.Settings);
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                        // With nothing to follow up the request follow-up header is omitted.
                        // Otherwise it shows the same total and past-due title as the lists.
                        if (iActionToDoCount > 0)
                        {
                            try
                            {
                                iActionToDoCountPastDue = WFApplicationHomeManage.CountFollowUpProcessInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.UserId, true, pageController.CurrentUserIdentity, pageController.Settings);
                            }
                            catch (Exception ex)
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                                return;
                            }
                            pageController.Write("<table id=\"RequestsFollowUp\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "request_followup_search_l.svg" + @""" style=""cursor:pointer"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();""></td>");
                            // The title uses the same past-due split as the lists, but clicking
                            // opens the management list rather than a layer.
                            pageController.Write(@"<td class=""Cell"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleCurrentRequest") + (iActionToDoCountPastDue > 0 ? (iActionToDoCountPastDue < iActionToDoCount ? iActionToDoCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle""> " + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iActionToDoCount + "</span>") + @"<br>");
                            if (bIsUserAdministrator)
                            {
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleDescriptionAdministrator") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpRequestTitleDescriptionManager") + @"</span></td>");
                            }

                            pageController.Write(@"<td width=""100%"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=1;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""></td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }
                    }

                    // AFFICHAGE MY ASSIGN TO FOLLOW-UP
                    if (0 != (pageController.PortalHomePageDisplayMode & (int)HomePageDisplayModeList.FollowUpOfTheCurrentActions))
                    {
                        pageController.Write("<table id=\"ActionsFollowUp\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                        pageController.Write("<tr class=\"Row\">");
                        // Action follow-up submits the same form with TYPE 2 instead of 1.
                        pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_followup_l.svg" + @""" style=""cursor:pointer"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();""></td>");
                        pageController.Write(@"<td class=""Cell"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleCurrentAction").Substring(0, pageController.GetLabel("PortalPagesFollowUpActionTitleCurrentAction").Length - 2) + @"</span><br>");

                        if (bIsUserAdministrator)
                        {
                            pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleDescriptionAdministrator") + @"</span></td>");
                        }
                        else
                        {
                            pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleDescriptionManager") + @"</span></td>");
                        }

                        pageController.Write(@"<td width=""100%"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""></td>");
                        pageController.Write("</tr>");
                        pageController.Write("</table>");
                    }
                    else
                    {
                        try
                        {
                            // Counts the open actions under follow-up, with the same identity and
                            // settings arguments as the request count.
                            iActionToDoCount = WFApplicationHomeManage.CountFollowUpActionInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.UserId, false, pageController.CurrentUserIdentity, pageController.Settings);
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                        // With no open actions under follow-up this header is omitted.
                        if (iActionToDoCount > 0)
                        {
                            try
                            {
                                iActionToDoCountPastDue = WFApplicationHomeManage.CountFollowUpActionInstances(pageController.IsDelegationMode, iIDProcess.ToString(), "-1", pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.UserId, true, pageController.CurrentUserIdentity, pageController.Settings);
                            }
                            catch (Exception ex)
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                                return;
                            }
                            pageController.Write("<table id=\"ActionsFollowUp\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write(@"<td class=""Cell"" rowspan=""2""><img class=""Image"" src=""" + pageController.ImagesFolderPath + "action_followup_l.svg" + @""" style=""cursor:pointer"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();""></td>");
                            // Same total and past-due title rule, here for actions under
                            // follow-up.
                            pageController.Write(@"<td class=""Cell"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""><span class=""Title"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleCurrentAction") + (iActionToDoCountPastDue > 0 ? (iActionToDoCountPastDue < iActionToDoCount ? iActionToDoCount + @"</span><span class=""WarningTitle"">" + pageController.GetLabel("PortalPagesTitleIncluding") + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>" : @"</span><span class=""WarningTitle""> " + iActionToDoCountPastDue + pageController.GetLabel("PortalPagesTitlePastDue") + "</span>") : iActionToDoCount + "</span>") + @"<br>");
                            if (bIsUserAdministrator)
                            {
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleDescriptionAdministrator") + @"</span></td>");
                            }
                            else
                            {
                                pageController.Write(@"<span class=""TitleDescription"">" + pageController.GetLabel("PortalPagesFollowUpActionTitleDescriptionManager") + @"</span></td>");
                            }

                            pageController.Write(@"<td width=""100%"" onclick=""document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value='';document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value='';document.getElementById('FORM_ACTIVITY').ID_STATE.value='open';document.getElementById('FORM_ACTIVITY').TYPE.value=2;document.getElementById('FORM_ACTIVITY').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_ACTIVITY').submit();"" style=""cursor:pointer""></td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }
                    }
                }
            }

            // DISPLAY CUSTOM SECTION
            AddCustomSection(pageController);

            // DISPLAY COMMENTS SECTION
            if (pageController.PortalEnableComments)
            {
                // The comments list is written only when PortalEnableComments is on.
                CommentsPages.ShowListWelcome(pageController, true);
            }

            // Begin - Secure File download part
            pageController.Write(@"<iframe style=""display:none;"" name=""WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME"" src=""about:blank""></iframe>");
            // End - Secure File download part

            pageController.Write(@"<div id=""WFD_ALERT"" style=""display: none;"" ></div>");
            // Both dialog divs start hidden and become jQuery UI dialogs in the closing script.
            pageController.Write(@"<div id=""WFD_CONFIRM"" style=""display: none;"" ></div>");

            // The document is closed before the script block. The script that follows needs the
            // WFD_ALERT and WFD_CONFIRM divs to exist when it runs.
            pageController.Write("</body>");
            pageController.Write("</html>");

            pageController.Write("<script type=\"text/javascript\">");
            // Global image path for the client code, taken from the controller's ImagesFolderPath.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

            pageController.Write("  var LabelsPopup = new Array();");
            // The keys on the left are the names the dialog code looks up. Their values come from
            // the ProcessDialog and Favorites labels, each passed through
            // FormatUnicodeStringToHexa before it goes into the string literal.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessDialogTitleError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\";");
            pageController.Write("  LabelsPopup[\"FavoritesErrorOnAdding\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnAdding")) + "\";");
            pageController.Write("  LabelsPopup[\"FavoritesErrorOnRemoving\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnRemoving")) + "\";");

            // Creates both dialogs with autoOpen false, so they stay closed until client code
            // opens them for alerts, confirmations or favorite errors.
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");

            pageController.Write("</script>");

        }
    }
}
