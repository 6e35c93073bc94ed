/*
 * Serves every portal request from one page. Page_Load runs a fixed chain of checks: license
 * edition, user activation, permissions, report roles, edition limits, user-license limits, data
 * folder, preferred language and delegation. The first check that fails writes an error message
 * and returns. A request that passes is dispatched on its QUERY value to a static page class,
 * which receives this controller. The ShowListColHeader family writes table header cells whose
 * sort links call client-side functions, with values passed through EncodeJsAttributeValue.
 * GoToView turns a saved view into a form that submits itself, and
 * CheckIfUserHasAccessToDelegation sets DelegatedUserIdentity and IsDelegationMode before
 * dispatch.
 */
#region using
using System;
using System.Web;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using System.Web.Configuration;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
#endregion

namespace Selnotec.Workflow.Web.UI.Portal
{
	/// <summary>
	/// A controller for the portal pages.
	/// </summary>
	public class PageController : Selnotec.Web.UI.PortalPageController
	{
        /// <summary>
        /// Queries associated to Reports
        /// </summary>
        private readonly IList<string> reportsQueries = new List<string>() { "STATISTICS", "ACTIVITY_REPORTS", "ACTIVITY_REAL_TIME_REPORTS", "ACTIVITY_BY_PROCESS_REPORTS", "DATA", "DATA_LIST", "DATA_SELECT" };

        /// <summary>
        /// Creates a new instance of the PageController class.
        /// </summary>
        public PageController(): base(typeof(Resource), typeof(PageController).Assembly, typeof(WorkflowUserIdentity))
		{
            LoadSettings();
        }

        private static void LoadSettings()
        {
            // Nothing to load 
        }

        /// <summary>
        /// Gets the Settings
        /// </summary>
        /// <value>
        /// An instance of the Settings class which contains the global settings.
        /// </value>
        public Selnotec.Workflow.Engine.Settings Settings { get; private set; }

        /// <summary>
        /// Gets or sets a flag indicating if the current user is a delegatee.
        /// </summary>
        public bool IsDelegationMode { get; set; }

        /// <summary>
        /// Gets the current user identity.
        /// </summary>
        public WorkflowUserIdentity CurrentUserIdentity
        {
            get
            {
                // The value is the identity held by the base class, cast to WorkflowUserIdentity;
                // the constructor passes typeof(WorkflowUserIdentity) to the base. If the field
                // held any other identity type, the cast would throw InvalidCastException on every
                // access.
                return (WorkflowUserIdentity)this.currentUserIdentity;
            }
        }

        /// <summary>
        /// Gets or sets the delegated User Identity.
        /// </summary>
        public WorkflowDelegatedUserIdentity DelegatedUserIdentity { get; set; }

        /// <summary>
        /// Handles the Page.Load event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void Page_Load(Object sender, EventArgs e)
		{
            // The license is read once into a local and reused by the edition checks below. The
            // EDITION_WFGENEN_FREE check runs before base.Page_Load, so such a request gets only
            // the license error and the base handler never runs. When no license is loaded, this
            // check and the later edition limits are skipped.
            LicenseProperties licenseProperties = this.LicenseProperties;
            if (licenseProperties != null && licenseProperties.Edition == LicenseProperties.Editions.EDITION_WFGENEN_FREE)
            {
                this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseFreeNoSupport"));
                return;
            }
            // The base handler runs before any check that reads CurrentUserIdentity. Settings is
            // assigned only after this point, so requests stopped by the free-edition check leave
            // it unset.
            base.Page_Load(sender, e);
            // Fetch all web.config settings this config
            Configuration configuration = WebConfigurationManager.OpenWebConfiguration("~");

            // Settings is rebuilt on every request that gets this far, from the web.config at the
            // application root ("~").
            this.Settings = new Selnotec.Workflow.Engine.Settings(configuration);

            // activate the user
            if (!this.CurrentUserIdentity.Active && this.CurrentUserIdentity.SelfActivation)
            {
                // Self-activation happens only for an inactive user whose ActivationDate still
                // equals DateTime.MinValue and for whom CanActivateUser allows it. A user with any
                // recorded activation date is not re-activated here and is blocked by the
                // permission check below.
                if (this.CurrentUserIdentity.ActivationDate.Equals(DateTime.MinValue) && this.CanActivateUser(this.CurrentUserIdentity.UserId))
                {
                    // UserActivation runs first, then Response.Redirect reloads the same RawUrl.
                    // Redirect ends the current response, so the activated user starts over
                    // through the whole chain of checks.
                    this.UserActivation();
                    this.Response.Redirect(this.Request.RawUrl);
                }
            }

			// check permissions
			if (!this.CurrentUserIdentity.IsIdentified || !this.CurrentUserIdentity.Active || this.CurrentUserIdentity.Archived)
			{
				// Three states block a user: not identified, inactive (which includes a
				// self-activation that was refused above) or archived. Any one of them gives the
				// unauthorized-access message.
				this.WriteErrorMessage(this.GetLabel("ErrorTitleSecurity"), this.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

            // The Request indexer searches the query string, form, cookies and server variables,
            // in that order. A missing QUERY is null. Null matches no entry of reportsQueries and
            // reaches the default case of the switch below.
            var querry = Request["QUERY"];

            // Check user type for Reports query
            if (reportsQueries.Contains(querry) && !this.CurrentUserIdentity.IsAdministrator && !this.CurrentUserIdentity.IsProcessFolderManager && !this.CurrentUserIdentity.IsProcessSupervisor)
            {
                // Each query in reportsQueries needs one of three roles: administrator, process
                // folder manager or process supervisor. Holding any one of them passes this check.
                // Every other query skips the role check.
                this.WriteErrorMessage(this.GetLabel("ErrorTitleSecurity"), this.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Edition constrait
            if (this.LicenseProperties != null)
            {
                // Only EDITION_TWO_LICENSE and EDITION_ONE are capped. More than 150 active users
                // fails first; for example 151 gives LicenseOne001. Otherwise more than one active
                // process fails; for example 2 gives LicenseOne002. Exactly 150 users and 1
                // process pass.
                if (licenseProperties.Edition == LicenseProperties.Editions.EDITION_TWO_LICENSE || licenseProperties.Edition == LicenseProperties.Editions.EDITION_ONE)
                {
                    if (this.CountActiveUsers() > 150)
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseOne001"));
                        return;
                    }
                    else if (this.CountActiveProcess() > 1)
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseOne002"));
                        return;
                    }
                }

            }

            // Every edition other than EDITION_ENTERPRISE has its user licenses checked, but only
            // for the four queries listed next. Every other query skips these checks. A null
            // license skips them too.
            if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ENTERPRISE)
            {
                if (querry == "PROCESS_START" || querry == "PROCESS_START_REMOTE" || querry == "ADVANCED_SEARCH_LIST" || querry == "MANAGE_INSTANCE_LIST")
                {
                    // Edition Distributed Constrait = administrators license
                    if (licenseProperties.NbAdministrators >= 0)
                    {
                        // A non-negative NbAdministrators, including 0, selects the administrators
                        // check and nothing else. A negative value runs the requesters check and
                        // then the full-users check instead. The first check that fails writes its
                        // own message (LicenseUsr003, LicenseUsr002 or LicenseUsr001) and stops
                        // the request.
                        if (this.IsAdministratorsLicenseFailed())
                        {
                            this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseUsr003"));
                            return;
                        }
                    }
                    else
                    {
                        // Edition Distributed Constrait = requesters license
                        if (this.IsRequestersLicenseFailed())
                        {
                            this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseUsr002"));
                            return;
                        }

                        // Edition Distributed Constrait = full users license
                        if (this.IsFullUsersLicenseFailed())
                        {
                            this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseUsr001"));
                            return;
                        }
                    }
                }
            }

            // Documents folder
            if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_DEVELOPMENT && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE && licenseProperties.Edition != LicenseProperties.Editions.EDITION_DOCFLOW && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ENTERPRISE && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationDataPath"]))
            {
                // A non-empty ApplicationDataPath app setting is refused with LicenseAdv001 unless
                // the edition is EDITION_DEVELOPMENT, EDITION_ARCHIVE, EDITION_DOCFLOW or
                // EDITION_ENTERPRISE. A missing or empty setting never triggers this.
                this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseAdv001"));
                return;
            }

            // Update User Preffered Language
            if (this.GetLanguagePrefParameter() != null)
            {
                // The language is applied only when CulturesHelper reports it supported. It is
                // then stored as the identity's PreferredLanguage and passed to SwitchUiCulture.
                // An unsupported value is ignored without any message.
                string selectedLanguage = this.GetLanguagePrefParameter();
                if (Selnotec.My.Globalization.CulturesHelper.IsCultureSupported(selectedLanguage))
                {
                    this.CurrentUserIdentity.PreferredLanguage = selectedLanguage;
                    this.SwitchUiCulture(selectedLanguage);
                }
            }

            try
            {
                // Delegation checks report failure by throwing an exception whose message is a
                // localized label. Any exception raised here, including one from data access, is
                // shown under the security title. The return then skips the cookie and the
                // dispatch.
                this.CheckIfUserHasAccessToDelegation();
            }
            catch (Exception ex)
            {
                this.WriteErrorMessage(this.GetLabel("ErrorTitleSecurity"), ex.Message);
                return;
            }

            // The cookie is written only when the request lacks it, so it is set once per browser
            // session. Its value is the identity's LastVisitDate in the sortable "s" pattern
            // (yyyy-MM-ddTHH:mm:ss), read before SetDateLastVisit is called.
            if (this.Request.Cookies["WFGEN_DATELASTVISIT"] == null)
            {
                this.SetCookieWithSessionExpires("WFGEN_DATELASTVISIT", this.currentUserIdentity.LastVisitDate.ToString("s"));
                this.SetDateLastVisit();
            }
            // Switch queries

            switch (querry)
            {
                #region DATASET_FILE

                // Each case passes this controller to a static helper and then breaks. Nothing
                // more is written by Page_Load after the helper returns.
                case "DATASET_FILE_DOWNLOAD":
                    Helper.Download(this);
                    break;
                #endregion

                #region DOWNLOAD_WORKFLOW_DATA_FILE

                case "DOWNLOAD_DATA_FILE":

                    Helper.DownloadDataFile(this);
                    break;

                #endregion

                #region document

                case "DOWNLOAD":
                    Helper.DownloadFile(this);
                    break;

                #endregion

                #region PROCESS_WORKFLOW_CONTEXT_START

                // Several actions repeat a check against EDITION_ARCHIVE inside their case. Unlike
                // the edition checks before the switch, these also refuse when licenseProperties
                // is null, because the null test and the edition test must both pass. A refusal
                // writes LicenseArc001.
                case "START":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        PortalPages.ShowContextStart(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region PROCESS_WORKFLOW_CONTEXT

                case "CONTEXT":
                    PortalPages.ShowContext(this);
                    break;

                #endregion

                #region HEADER

                case "HEADER":
                    PortalPages.ShowHeader(this);
                    break;

                #endregion

                #region FOOTER

                case "FOOTER":
                    PortalPages.ShowFooter(this);
                    break;

                #endregion

                #region WELCOME

                case "WELCOME":
                    PortalPages.ShowWelcome(this);
                    break;

                #endregion

                #region DELEGATE_LIST

                case "DELEGATE_LIST":
                    DelegationsPages.ShowList(this);
                    break;

                #endregion

                #region SHOW_CALLING_CARD

                case "SHOW_CALLING_CARD":
                    DelegationsPages.ShowCallingCard(this);
                    break;

                #endregion

                #region DELEGATE_CHOOSE

                case "DELEGATE_CHOOSE":
                    DelegationsPages.ShowDelegateeSelection(this);
                    break;

                #endregion

                #region DELEGATE_SAVE

                case "DELEGATE_SAVE":
                    // Saving a delegation follows the same archive rule as START, so with no
                    // license loaded it is refused as well.
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        DelegationsPages.Save(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region SHOW_RSS

                // RSS is refused with LicenseStd002 for EDITION_STANDART and EDITION_TWO_LICENSE,
                // and also when no license is loaded.
                case "SHOW_RSS":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_STANDART && licenseProperties.Edition != LicenseProperties.Editions.EDITION_TWO_LICENSE)
                    {
                        RssPages.ShowRss(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseStd002"));
                    }
                    break;

                #endregion

                #region ADVANCED_SEARCH_FORM

                case "ADVANCED_SEARCH_FORM":
                    AdvancedSearchPages.ShowAdvancedSearchForm(this);
                    break;

                #endregion

                #region ADVANCED_SEARCH_LIST

                // ADVANCED_SEARCH_LIST is one of the four queries that passed the user-license
                // checks before the switch, so it needs no edition test here.
                case "ADVANCED_SEARCH_LIST":
                    AdvancedSearchPages.ShowAdvancedSearchList(this);
                    break;

                #endregion

                #region SHOW_WIN_HELP

                case "SHOW_WIN_HELP":
                    Helper.ShowWinHelp(this);
                    break;

                #endregion

                #region MANAGE_INSTANCE_FORM

                case "MANAGE_INSTANCE_FORM":
                    ManageInstancePages.ShowManageInstanceForm(this);
                    break;

                #endregion

                #region MANAGE_INSTANCE_LIST

                case "MANAGE_INSTANCE_LIST":
                    ManageInstancePages.ShowManageInstanceList(this);
                    break;

                #endregion

                #region EXPORT_GRID_TO_FILE

                case "EXPORT_GRID_TO_FILE":
                    AdvancedViewHelper.ExportGrid(this);
                    break;

                #endregion

                #region PROCESS_WORKFLOW_GRAPHICAL_ON_THE_FLY_PARAMETRIZED_WITH_DB

                case "WFCANVAS_PROCESS_INSTANCE":
                    ViewGraphicPages.WfCanvasProcessInstance(this);
                    break;

                #endregion

                #region PROCESS_WORKFLOW_GRAPHICAL_ON_THE_FLY_PARAMETRIZED_WITH_XPDL

                case "XPDL_GET_FROM_DB":
                    ViewGraphicPages.WfCanvas_GetXpdlFromDB(this);
                    break;

                #endregion

                #region PROCESS_WORKFLOW_GRAPHICAL_REQUEST

                case "PROCESS_WORKFLOW_GRAPHICAL_REQUEST":
                    ViewGraphicPages.WfCanvas_ShowRequest(this);
                    break;

                #endregion

                #region PROCESS_WORKFLOW_GRAPHICAL

                case "PROCESS_WORKFLOW_GRAPHICAL":
                    ViewGraphicPages.WfCanvas_Show(this);
                    break;

                #endregion

                #region REMOVE_FAVORITE_FROM_DB

                case "REMOVE_FAVORITE_FROM_DB":
                    FavoritePages.RemoveFavorite(this);
                    break;

                    #endregion

                #region INSERT_FAVORITE_INTO_DB

                case "INSERT_FAVORITE_INTO_DB":
                    FavoritePages.InsertFavorite(this);
                    break;

                    #endregion

                #region PROCESS_LIST

                case "PROCESS_LIST":
                    NewRequestPages.ShowProcessList(this);
                    break;

                #endregion

                #region PROCESS_START

                // PROCESS_START has already passed the user-license checks above. Here the archive
                // edition, or a missing license, is still refused with LicenseArc001.
                case "PROCESS_START":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        ProcessPages.ProcessStart(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region PROCESS_START_REMOTE

                case "PROCESS_START_REMOTE":
                    // A remote start also refuses EDITION_TWO_LICENSE and EDITION_STANDART. All
                    // three refusals share LicenseStd003, so an archive license sees that message
                    // here instead of LicenseArc001.
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE && licenseProperties.Edition != LicenseProperties.Editions.EDITION_TWO_LICENSE && licenseProperties.Edition != LicenseProperties.Editions.EDITION_STANDART)
                    {
                        ProcessPages.ProcessStartRemote(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseStd003"));
                    }
                    break;

                #endregion

                #region PROCESS_INSTANCE_CANCEL

                case "PROCESS_INSTANCE_CANCEL":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        RequestFollowUpPages.ProcessInstanceCancelOrDelete(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region PROCESS_INSTANCE_FORM

                case "PROCESS_INSTANCE_FORM":
                    RequestFollowUpPages.ProcessInstanceForm(this);
                    break;

                #endregion

                #region PROCESS_INSTANCE_REQUESTED_LIST

                case "PROCESS_INSTANCE_REQUESTED_LIST":
                    RequestsListPages.ShowList(this);
                    break;

                #endregion

                #region PROCESS_INSTANCE_DATA

                case "PROCESS_INSTANCE_DATA":
                    RequestFollowUpPages.ProcessInstanceData(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_FORM

                case "ACTIVITY_INSTANCE_FORM":
                    ActionFollowUpPages.ActivityInstanceForm(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_ACTION

                case "ACTIVITY_INSTANCE_ACTION":
                    ActionFollowUpPages.ActivityInstanceRun(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_RESTART

                case "ACTIVITY_INSTANCE_RESTART":
                    ActionFollowUpPages.ActivityInstanceRestart(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_ASSIGNED_ME_LIST

                case "ACTIVITY_INSTANCE_LIST":
                    ActionsListPages.ShowList(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_TEAM

                case "ACTIVITY_INSTANCE_TEAM_LIST":
                    TeamListPages.ShowList(this);
                    break;

                #endregion

                #region ACTIVITY_INSTANCE_ASSIGN

                case "ACTIVITY_INSTANCE_ASSIGN_LIST":
                    AssignmentListPages.ShowList(this);
                    break;

                #endregion

                #region CHECK_AUTO_ACTIVITIES_TIMEOUT

                // CHECK_AUTO_ACTIVITIES_TIMEOUT follows the same archive rule as the other actions
                // that change instances, and a missing license also refuses it.
                case "CHECK_AUTO_ACTIVITIES_TIMEOUT":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        Helper.CheckSystemActivitiesTimeout(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region APPLICATION_START

                case "APPLICATION_START":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        ApplicationPages.ApplicationStart(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region APPLICATION_COMPLETE

                case "APPLICATION_COMPLETE":
                    if (licenseProperties != null && licenseProperties.Edition != LicenseProperties.Editions.EDITION_ARCHIVE)
                    {
                        ApplicationPages.ApplicationComplete(this);
                    }
                    else
                    {
                        this.WriteErrorMessage(this.GetLabel("LicenseErrorTitle"), this.GetLabel("LicenseArc001"));
                    }
                    break;

                #endregion

                #region CUSTOM_VIEWS_LIST

                case "CUSTOM_VIEWS_LIST":
                    ViewsListPages.ShowList(this);
                    break;

                #endregion

                #region CUSTOM_VIEWS_CREATE

                case "VIEW_FORM":
                    ViewsListPages.ShowForm(this);
                    break;

                #endregion

                #region CUSTOM_VIEWS_SAVE

                case "VIEW_SAVE":
                    ViewsListPages.Save(this);
                    break;

                #endregion

                #region SEARCH_VIEWS_SAVE

                case "SEARCH_VIEW_SAVE":
                    AdvancedViewHelper.Save(this);
                    break;

                #endregion

                #region CUSTOM_VIEWS_DELETE

                case "VIEW_DELETE":
                    ViewsListPages.Delete(this);
                    break;

                #endregion

                #region GOTO_VIEW

                // _GOTO_VIEW is the only case handled by a method of this class. GoToView ends the
                // response on every path where it returns normally.
                case "_GOTO_VIEW":
                    this.GoToView();
                    break;

                #endregion

                #region HOME_POPUP_SAVE

                case "HOME_POPUP_SAVE":
                    PortalPages.SaveHomePopup(this);
                    break;

                #endregion

                #region HOME_POPUP_LOAD

                case "HOME_POPUP_LOAD":
                    PortalPages.LoadHomePopup(this);
                    break;

                #endregion

                #region SAVE_HOME_POPUP_AS_VIEW

                case "SAVE_HOME_POPUP_AS_VIEW":
                    PortalPages.SaveHomePopupAsView(this);
                    break;

                #endregion

                #region UPDATE_HOME_POPUP_AS_VIEW

                case "UPDATE_HOME_POPUP_AS_VIEW":
                    PortalPages.UpdateHomePopupAsView(this);
                    break;

                #endregion

                #region EXPORT_VIEW

                case "EXPORT_VIEW":
                    ViewsListPages.ExportViewToXml(this);
                    break;

                #endregion

                #region IMPORT_VIEW

                case "IMPORT_VIEW":
                    ViewsListPages.ImportView(this);
                    break;

                #endregion

                #region COMMENTS_LIST

                case "SHOW_COMMENTS_LIST":
                    CommentsPages.ShowList(this);
                    break;

                #endregion

                #region SAVE_COMMENT

                case "SAVE_COMMENT":
                    CommentsPages.Save(this);
                    break;

                #endregion

                #region REMOVE_COMMENT

                case "DELETE_COMMENT":
                    CommentsPages.Delete(this);
                    break;
                #endregion
                #region REFRESH_COMMENTS_LIST

                case "REFRESH_COMMENTS_LIST":
                    CommentsPages.RefreshList(this);
                    break;

                #endregion

                #region SHOW_COMMENTS_RSS

                case "SHOW_COMMENTS_RSS":
                    CommentsPages.ShowRss(this);
                    break;

                #endregion

                #region SHOW_COMMENTS_LIST_WELCOME

                case "SHOW_COMMENTS_LIST_WELCOME":
                    CommentsPages.ShowListWelcome(this, false);
                    break;

                #endregion

                #region REFRESH_COMMENTS_LIST_WELCOME

                case "REFRESH_COMMENTS_LIST_WELCOME":
                    CommentsPages.RefreshListWelcome(this);
                    break;

                #endregion

                #region SHOW_COMMENTS_RSS_WELCOME

                case "SHOW_COMMENTS_RSS_WELCOME":
                    CommentsPages.ShowRssWelcome(this);
                    break;

                #endregion

                #region BACK_URL_SUBMIT

                case "BACKURL_SUBMIT":
                    PortalPages.ShowBackUrlSubmit(this);
                    break;

                #endregion

                #region BACK_URL_CANCEL

                case "BACKURL_CANCEL":
                    PortalPages.ShowBackUrlCancel(this);
                    break;

                #endregion

                #region SESSION_REFRESH_SUCCESS

                case "SESSION_REFRESH_SUCCESS":
                    PortalPages.ShowSessionRefreshSuccess(this);
                    break;

                #endregion

                #region SAVE_USER_PREF

                case "SAVE_USER_PREF":
                    UserPreferencePages.Save(this);
                    break;

                #endregion

                #region DELETE_USER_PREF

                case "DELETE_USER_PREF":
                    UserPreferencePages.Delete(this);
                    break;

                #endregion

                #region EFORMASPX_DO_FORM

                case "EFORMASPX_DO_FORM":
                    EFormAspxPages.DoForm(this);
                    break;

                #endregion

                #region SAVE_USER_SETTINGS

                case "SAVE_USER_SETTINGS":
                    PortalPages.SaveUserSettings(this);
                    break;

                #endregion

                #region STATISTICS

                // These seven report cases are reached only by users holding one of the roles
                // checked against reportsQueries before the switch.
                case "STATISTICS":
                    ActivityPages.ShowForm(this);
                    break;

                #endregion

                #region ACTIVITY_REPORTS

                case "ACTIVITY_REPORTS":
                    ActivityPages.ShowActivityReports(this);
                    break;

                #endregion

                #region ACTIVITY_REAL_TIME_REPORTS

                case "ACTIVITY_REAL_TIME_REPORTS":
                    ActivityPages.ShowActivityRealTimeReports(this);
                    break;

                #endregion

                #region ACTIVITY_BY_PROCESS_REPORTS

                case "ACTIVITY_BY_PROCESS_REPORTS":
                    ActivityPages.ShowActivityByProcessReports(this);
                    break;

                #endregion

                #region DATA

                case "DATA":
                    // Data report
                    DataReportPages.ShowForm(this);
                    break;

                #endregion

                #region DATA_LIST

                case "DATA_LIST":
                    DataReportPages.ShowList(this);
                    break;

                #endregion

                #region DATA_SELECT

                case "DATA_SELECT":
                    DataReportPages.DisplayDataSelectionWindow(this);
                    break;

                #endregion

                #region Query undefined

                // An unknown QUERY value, or a null one, reaches this case and gets the
                // undefined-query message.
                default:
                    this.WriteErrorMessage(this.GetLabel("ErrorTitleUndefinedQuery"), this.GetLabel("ErrorDescriptionUndefinedQuery"));
                    break;

                #endregion
            }
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="align">The text alignement of this column.</param>
        public void ShowListColHeader(string name, string label, string width, string align)
        {
            // The align argument fills the type slot, and orderBy and sortBy are null. This always
            // gives a non-sortable cell whose class is "CellHeader" plus align; for example, align
            // "Right" gives class CellHeaderRight.
            ShowListColHeader(name, label, width, null, null, align);
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="orderBy">The sort order for this column.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        /// <param name="type">The input type</param>
        public void ShowListColHeader(string name, string label, string width, string orderBy, string sortBy, string type)
        {
            // This overload adds a null onMouseOverStyle, which leaves out the mouseover and
            // mouseout cursor handlers in the full overload.
            ShowListColHeader(name, label, width, orderBy, sortBy, type, null);
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="orderBy">The sort order for this column.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        /// <param name="type">The input type</param>
        /// <param name="onMouseOverStyle">The cursor style when the mouse is over the column header.</param>
        public void ShowListColHeader(string name, string label, string width, string orderBy, string sortBy, string type, string onMouseOverStyle)
        {
            // A sortable link is written only when both orderBy and sortBy are non-null. If either
            // is null, the cell holds a plain label span.
            if (orderBy != null && sortBy != null)
            {
                // name is used twice: as the id, with commas replaced by underscores ("A,B"
                // becomes "A_B"), and as the first argument to sortBy, passed through
                // EncodeJsAttributeValue. The cell is left open so that the sort icon can follow
                // it.
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"ClickableCellHeader" + HttpUtility.HtmlAttributeEncode(type) + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + " nowrap><a class=\"Link\" href=\"javascript:sortBy('" + EncodeJsAttributeValue(name) + "',document.getElementById('FORM_FILTER').SORTBY,document.getElementById('FORM_FILTER').ORDER,document.getElementById('FORM_FILTER'));\">" + label + "</a>", false);
      
                if (sortBy == name)
                {
                    // The icon appears only on the column currently sorted, where sortBy equals
                    // name exactly. An orderBy of "desc" in any case gives sort_desc.svg; any
                    // other value, such as "ASC" or an empty string, gives sort_asc.svg.
                    this.Write("<img class=\"SortIcon\" src=\"" + this.ImagesFolderPath + "sort_" + (orderBy.ToLower() == "desc" ? "desc" : "asc") + ".svg\">", false);
                }

                // This closes the cell opened above, whether or not the icon was written.
                this.Write("</td>");
            }
            else
            {
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"CellHeader" + HttpUtility.HtmlAttributeEncode(type) + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + "><span class=\"Label\">" + label + "</span></td>");
            }
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="datatype">The data type of the column.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="orderBy">The sort order for this column.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        public void ShowListColHeaderData(string name, string datatype, string label, string width, string orderBy, string sortBy)
        {
            ShowListColHeaderData(name, datatype, label, width, orderBy, sortBy, null);
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="datatype">The data type of the column.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="orderBy">The sort order for this column.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        /// <param name="onMouseOverStyle">The cursor style when the mouse is over the column header.</param>
        public void ShowListColHeaderData(string name, string datatype, string label, string width, string orderBy, string sortBy, string onMouseOverStyle)
        {
            // resizeLabel starts as the full label and stays that way when no width is given.
            string dataTypeClass = null;
            string resizeLabel = label;
            // Four datatype values map to CSS class suffixes. Any other value, including null,
            // leaves dataTypeClass null. Concatenation writes null as nothing, so the class is
            // plain "CellHeader" or "ClickableCellHeader".
            switch (datatype)
            {
                case "TEXT":
                    dataTypeClass = "Text";
                    break;
                case "FILE":
                    dataTypeClass = "File";
                    break;
                case "NUMERIC":
                    dataTypeClass = "Numeric";
                    break;
                case "DATETIME":
                    dataTypeClass = "Date";
                    break;
            }

            if (!string.IsNullOrEmpty(width))
            {
                // Convert.ToInt32 throws FormatException if width is not numeric. A width below 24
                // passes 3 to Ellipses; otherwise the length passed is the width divided by 6 with
                // integer division. For example, width "120" passes 20 and width "18" passes 3.
                resizeLabel = Convert.ToInt32(width) < 24
                    ? StringsHelper.Ellipses(label, 3)
                    : StringsHelper.Ellipses(label, Convert.ToInt32(width) / 6);
            }
            if (orderBy != null && sortBy != null)
            {
                // Unlike ShowListColHeader, width gets a "px" unit here, so it is expected as a
                // bare number such as "120". The full label goes HTML-encoded into title, while
                // the link text is the shortened resizeLabel. sortByData receives both the column
                // name and the datatype.
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"ClickableCellHeader" + dataTypeClass + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "px\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + " nowrap><a class=\"Link\" href=\"javascript:sortByData('" + EncodeJsAttributeValue(name) + "','" + EncodeJsAttributeValue(datatype) + "');\" title=\"" + this.Server.HtmlEncode(label) + "\" >" + (string.IsNullOrEmpty(resizeLabel) ? string.Empty : this.Server.HtmlEncode(resizeLabel)) + "</a>", false);
                if (sortBy == name)
                {
                    // The icon follows the same rule as in ShowListColHeader: "desc" in any case
                    // gives sort_desc.svg and any other value gives sort_asc.svg.
                    this.Write("<img class=\"SortIcon\" src=\"" + this.ImagesFolderPath + "sort_" + (orderBy.ToLower() == "desc" ? "desc" : "asc") + ".svg\">", false);
                }
                this.Write("</td>");

            }
            else
            {
                // In the non-sortable cell, the span shows the shortened resizeLabel and its title
                // keeps the full label, both HTML-encoded.
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"CellHeader" + dataTypeClass + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "px\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + " nowrap><span class=\"Label\" title=\"" + this.Server.HtmlEncode(label) + "\">" + this.Server.HtmlEncode(resizeLabel) + "</span></td>");
            }
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header in the Statistics Activity page.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="label">The column label.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        /// <param name="nextOrderBy">The sort order for this column.</param>
        /// <param name="width">The column width.</param>
        /// <param name="type">The input type</param>
        /// <param name="reportType">The report type.</param>
        public void ShowListColHeaderStatisticsActivity(string name, string label, string sortBy, string nextOrderBy, string width, string type, string reportType)
        {
            // The link passes nextOrderBy as "DESC" when it equals "desc" in any case, and as
            // "ASC" for any other value.
            if (nextOrderBy != null && sortBy != null)
            {
                // reportType picks the client function that the link calls. The four cases differ
                // only in that function name.
                switch (reportType)
                {
                    case "BYREQUESTER":
                        this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\" width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\">" +
                            "<a class=\"Link\" href=\"javascript:requesterSortBy('" + EncodeJsAttributeValue(name) + "','" +
                            (nextOrderBy.ToUpper() == "DESC" ? "DESC" : "ASC") + "');\">" +
                            label +
                            "</a>",
                            false);
                        break;
                    case "BYPROCESSREQUEST":
                        this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\" width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\">" +
                            "<a class=\"Link\" href=\"javascript:processSortBy('" + EncodeJsAttributeValue(name) + "','" +
                            (nextOrderBy.ToUpper() == "DESC" ? "DESC" : "ASC") + "');\">" +
                            label +
                            "</a>",
                            false);
                        break;
                    case "BYPARTICIPANT":
                        this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\" width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\">" +
                            "<a class=\"Link\" href=\"javascript:participantSortBy('" + EncodeJsAttributeValue(name) + "','" +
                            (nextOrderBy.ToUpper() == "DESC" ? "DESC" : "ASC") + "');\">" +
                            label +
                            "</a>",
                            false);
                        break;
                    case "BYPROCESSACTION":
                        this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\" width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\">" +
                                "<a class=\"Link\" href=\"javascript:actionsByProcessSortBy('" + EncodeJsAttributeValue(name) + "','" +
                                (nextOrderBy.ToUpper() == "DESC" ? "DESC" : "ASC") + "');\">" +
                                label +
                                "</a>",
                                false);
                        break;
                    default:
                        break;
                }
                if (sortBy == name)
                {
                    // The icon is the opposite of nextOrderBy. For example, a nextOrderBy of
                    // "DESC" shows sort_asc.svg, and "ASC" shows sort_desc.svg.
                    this.Write("<img class=\"SortIcon\" src=\"" + this.ImagesFolderPath + "sort_" + (nextOrderBy.ToLower() == "desc" ? "asc" : "desc") + ".svg\">", false);
                }
                this.Write("</td>");
            }
            else
            {
                // Without both sortBy and nextOrderBy, a plain label cell is written, with type
                // used directly as the class and no prefix.
                this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\" width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\"><span class=\"Label\">" + label + "</span></td>");
            }
        }

        /// <summary>
        /// Writes outgoing HTML to display a column header in the Statistics Data page.
        /// </summary>
        /// <param name="name">The column name.</param>
        /// <param name="label">The column label.</param>
        /// <param name="width">The column width.</param>
        /// <param name="orderBy">The sort order for this column.</param>
        /// <param name="sortBy">The column that sorts the list</param>
        /// <param name="type">The input type</param>
        /// <param name="onMouseOverStyle">The cursor style when the mouse is over the column header.</param>
        public void ShowListColHeaderStatisticsData(string name, string label, string width, string orderBy, string sortBy, string type, string onMouseOverStyle)
        {
            if (orderBy != null && sortBy != null)
            {
                // This is like ShowListColHeader, but type is the whole class with no prefix, the
                // cell has no nowrap, and sortBy is handed the form's REQUESTSORTBY and
                // REQUESTORDERBY fields instead of SORTBY and ORDER.
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + "><a class=\"Link\" href=\"javascript:sortBy('" + EncodeJsAttributeValue(name) + "',document.getElementById('FORM_FILTER').REQUESTSORTBY,document.getElementById('FORM_FILTER').REQUESTORDERBY,document.getElementById('FORM_FILTER'));\">" + label + "</a>", false);

                if (sortBy == name)
                {
                    // The same icon rule applies: "desc" in any case shows sort_desc.svg, and
                    // anything else shows sort_asc.svg.
                    this.Write("<img class=\"SortIcon\" src=\"" + this.ImagesFolderPath + "sort_" + (orderBy.ToLower() == "desc" ? "desc" : "asc") + ".svg\">", false);
                }

                this.Write("</td>");
            }
            else
            {
                this.Write("<td" + (!string.IsNullOrEmpty(name) ? " id=\"" + HttpUtility.HtmlAttributeEncode(name.Replace(',', '_')) + "\"" : string.Empty) + " class=\"" + HttpUtility.HtmlAttributeEncode(type) + "\"" + " width=\"" + HttpUtility.HtmlAttributeEncode(width) + "\"" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " onmouseover=\"$(this).css('cursor', '" + EncodeJsAttributeValue(onMouseOverStyle) + "');\" onmouseout=\"$(this).css('cursor', 'default');\"" : string.Empty) + "><span class=\"Label\">" + label + "</span></td>");
            }
        }

        /// <summary>
        /// Encodes a value for a JavaScript string literal placed inside an HTML attribute.
        /// </summary>
        /// <param name="value">The value to encode.</param>
        /// <returns>The encoded value.</returns>
        private static string EncodeJsAttributeValue(string value)
        {
            // JavaScript escaping runs first and HTML attribute encoding second. The browser
            // decodes the attribute before it runs the script, so the script then sees the
            // JavaScript-escaped string. For example, a quote inside name cannot close the '...'
            // literal or the attribute.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			// InitializeComponent subscribes Page_Load to Load before base.OnInit runs, so the
			// handler is attached before the page raises Load.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Go To View from the Home page
		/// </summary>
		public void GoToView()
		{
			// listDefinitions stays null for the WELCOME view, which never reads it. For any other
			// view it holds the deserialized saved definitions.
			KeyedList listDefinitions = null; // all parameters, filters, actions and UI details

            // Get id_user
            int idUser = !string.IsNullOrEmpty(this.GetHttpParameter("ID_USER")) ? Convert.ToInt32(this.GetHttpParameter("ID_USER")) : this.currentUserIdentity.UserId;

            // Get the GO TO user view parameters
            int numView = 0; // num view
			bool embed = false; // embed mode
			bool popup = false; // popup mode
			// Missing parameters keep their defaults: view number 0, embed and popup false, and
			// ID_USER falls back to the current user's id. Non-empty values must parse: NUM_VIEW
			// and ID_USER as integers, and EMBED and POPUP as "true" or "false" in any case.
			// Otherwise Convert throws FormatException.
			if (!string.IsNullOrEmpty(this.GetHttpParameter("NUM_VIEW")))
			{
				numView = Convert.ToInt32(this.GetHttpParameter("NUM_VIEW"));
			}
			if (!string.IsNullOrEmpty(this.GetHttpParameter("EMBED")))
			{
				embed = Convert.ToBoolean(this.GetHttpParameter("EMBED"));
			}
			if (!string.IsNullOrEmpty(this.GetHttpParameter("POPUP")))
			{
				popup = Convert.ToBoolean(this.GetHttpParameter("POPUP"));
			}
			// QRY picks the branch. "WELCOME" posts the welcome query. Any other value, including
			// the empty default, deserializes and posts the saved view.
			string view = this.GetHttpParameter("QRY", string.Empty);

			// Get Definitions from DB or Application Static variable
			ViewsListManager viewManager = new ViewsListManager(this.DatabaseProviderName, this.DatabaseConnectionString);

			DataSet dsViews;
			try
			{				
				// GetViewInformation receives both the view's owner and the caller's id, roles and
				// participants. Any exception it raises is reported as unauthorized access, and
				// the response is ended.
				dsViews = viewManager.GetViewInformation(idUser, numView, this.CurrentUserIdentity.UserId, this.CurrentUserIdentity.IsAdministrator, this.CurrentUserIdentity.IsProcessFolderManager, this.CurrentUserIdentity.IsProcessSupervisor, this.CurrentUserIdentity.Participants);
			}
			catch
			{
                this.WriteErrorMessage(this.GetLabel("ErrorTitleSecurity"), this.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				this.Response.End();
				return;
			}

			// Check the view exist
			if (dsViews.Tables["USERS_VIEWS"].Rows.Count == 0)
			{
				// An empty USERS_VIEWS table means no view matched. In popup mode, a script also
				// hides the element with id loading-indicator-wrapper beside this frame in the
				// parent window.
				this.WriteErrorMessage(this.GetLabel("ViewsListPagesNotExistsTitle"), this.GetLabel("ViewsListPagesNotExistsMessage"));
				if (popup)
				{
					this.Write("<script>");
					this.Write("window.parent.$(\"#\"+window.frameElement.id).parent().find(\"#loading-indicator-wrapper\").hide();");
					this.Write("</script>");
				}
				this.Response.End();
				return;
			}

			// Get the Serialized table
			string serializedTable = DataAccess.GetStringFieldValue(dsViews.Tables["USERS_VIEWS"].Rows[0], "VALUE");
			// The VALUE column of the first row holds a KeyedList serialized as XML. Only views
			// other than WELCOME deserialize it. Malformed XML makes XmlSerializer throw
			// InvalidOperationException.
			if (view != "WELCOME")
			{
				// create a keyedlist with the data from the serialized table
				StringReader sr = new StringReader(serializedTable);
				XmlSerializer deserializer = new XmlSerializer(typeof(KeyedList));
				listDefinitions = (KeyedList)deserializer.Deserialize(sr);
			}

			// Go to View
			this.Write(@"<html>");
			// The page submits itself on load: a POST form to ScriptPath carrying the hidden
			// fields below. This reopens the view through a normal request to this controller.
			this.Write(@"<body onload=""document.forms[0].submit();"">");
			this.WriteFormat(@"<form action=""{0}"" method=""POST"">", this.ScriptPath);

			// Query
			if (view == "WELCOME")
			{
				// The WELCOME branch posts only QUERY and VIEW_POPUP_ID, which carries the view
				// number.
				this.RegisterHiddenField("QUERY", view);
				this.RegisterHiddenField("VIEW_POPUP_ID", numView);
			}
			else
			{
				this.RegisterHiddenField("CURRENT_NUM_VIEW", numView);
				this.RegisterHiddenField("CURRENT_VIEW_USER_ID", idUser);
				// The stored EMBED_MODE and POPUP_MODE entries are removed, so the fields posted
				// for them hold this request's values. For example, a view saved with EMBED_MODE
				// true and opened with EMBED=false posts false.
				if (listDefinitions.Contains("EMBED_MODE"))
				{
					listDefinitions.Remove("EMBED_MODE");
				}
				this.RegisterHiddenField("EMBED_MODE", embed);
				if (listDefinitions.Contains("POPUP_MODE"))
				{
					listDefinitions.Remove("POPUP_MODE");
				}
				this.RegisterHiddenField("POPUP_MODE", popup);
				// IS_VIEW_SAVED is added as "Y" only when the saved definitions lack it. When they
				// contain it, the stored value is posted with the other definitions.
				if (!listDefinitions.Contains("IS_VIEW_SAVED"))
				{
					this.RegisterHiddenField("IS_VIEW_SAVED", "Y");
				}
				// The remaining saved definitions are posted after the fields written above.
				this.RegisterHiddenFields(listDefinitions);
			}
			this.Write(@"</form>");
			this.Write(@"</body>");
			this.Write(@"</html>");
			// The response is ended so that nothing after the form's closing html tag reaches the
			// browser.
			this.Response.End();			
		}

	    private void CheckIfUserHasAccessToDelegation()
	    {
            // Check if there is a definition of Delegation
            int userId = this.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            // A missing ID_USER_DELEGATOR yields the default of -1. The method then returns at
            // once, and the request stays in normal mode.
            if (userId == -1)
                return;

            // One DataAccess serves both the delegated identity and the process-name lookup below.
            // A delegator who grants the current user no participants raises
            // ErrorDescriptionNoDelegation.
            DataAccess dataAccess = new DataAccess(this.DatabaseProviderName, this.DatabaseConnectionString);

            // Instantiate The WorkflowDelegatedUserIdentity
            this.DelegatedUserIdentity = new WorkflowDelegatedUserIdentity(userId, this.CurrentUserIdentity.UserId, dataAccess);

            // Check if the selected delegator gives to the current user some delegations
            if (this.DelegatedUserIdentity.Participants.Count == 0)
                throw new Exception(this.GetLabel("ErrorDescriptionNoDelegation"));

            // Check if the user has delegations on the Selected Process
            int processId = this.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            // A process id of 0 or less, including the -1 default, skips the check. A positive id
            // must appear in DelegatedUserIdentity.Processes. FILTER_PROCESSID is checked here,
            // then PROCESS below.
            if (processId > 0 && !this.DelegatedUserIdentity.Processes.Contains(processId))
                throw new Exception(this.GetLabel("ErrorDescriptionNoDelegationForProcess"));

            // Check if the user has delegations on the Selected Process
            processId = this.GetInt32HttpParameter("PROCESS", -1);
            // PROCESS follows the same rule: an id of 0 or less is ignored, and a positive id must
            // be among the delegated processes.
            if (processId > 0 && !this.DelegatedUserIdentity.Processes.Contains(processId))
                throw new Exception(this.GetLabel("ErrorDescriptionNoDelegationForProcess"));

            // Check if the user has delegations on the Selected Process
            string process = this.GetHttpParameter("FILTER_PROCESS", string.Empty);
            if (!String.IsNullOrEmpty(process))
            {
                ManageInstancesManager manager = new ManageInstancesManager(dataAccess);
                // FILTER_PROCESS is a process name, resolved to an id using
                // FILTER_PROCESS_VERSION, which defaults to "ALL". A result of 0 or less skips the
                // delegation check.
                processId = manager.GetProcessIdByProcessName(process, this.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL"), true);
                if (processId > 0 && !this.DelegatedUserIdentity.Processes.Contains(processId))
                    throw new Exception(this.GetLabel("ErrorDescriptionNoDelegationForProcess"));
            }


            // This line is reached only after every check passes. Any failure throws before it, so
            // IsDelegationMode stays false, and Page_Load shows the exception message.
            this.IsDelegationMode = true;
        }
    }
}
