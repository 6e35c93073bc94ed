/*
 * Handles every request to the administration pages: it checks the license edition and the
 * signed-in user, then reads the QUERY request parameter and hands the request to the page class
 * that handles that value, passing itself so those classes can write output, read parameters and
 * fetch labels. Page_Load runs its steps in a fixed order: license check, base page load,
 * settings, self-activation, access checks, language switch, last-visit cookie, and then dispatch.
 * The Settings property and the identity cast in CurrentUserIdentity are shared with the page
 * classes. The header helpers write the HTML header cells of list tables with optional sort links,
 * and SearchListAjax returns directory search results as JSON.
 */
using System;
using System.Web;
using System.Web.Configuration;
using Selnotec.My.Globalization;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using Newtonsoft.Json;
using System.Data;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Declare all controlls of the aspx page and treat the server code.
	/// </summary>
	public class PageController : AdministrationPageController
	{
		/// <summary>
		/// The base class gets the resource type, this assembly and the identity type. OnInit,
		/// further down, hooks Page_Load to the Load event, so no page logic runs from the
		/// constructor beyond LoadSettings.
		/// </summary>
		public PageController() : base(typeof(Resource), typeof(PageController).Assembly,typeof(WorkflowUserIdentity))
		{
			LoadSettings();
		}

		/// <summary>
		/// The body is empty, so the constructor does not set Settings. Settings is first given a
		/// value in Page_Load.
		/// </summary>
		private static void LoadSettings()
		{

		}

		/// <summary>
		/// Stays null until Page_Load passes the license and base page steps. A Free edition
		/// request returns before this is assigned, so code that reads it on such a request gets
		/// null.
		/// </summary>
		public Settings Settings { get; private set; }

		/// <summary>
		/// Hides the base property and casts the base currentUserIdentity field to
		/// WorkflowUserIdentity, so callers get the self-activation, role and language members used
		/// below. The cast throws InvalidCastException if the field holds an object of another
		/// type.
		/// </summary>
		public new WorkflowUserIdentity CurrentUserIdentity
		{
			get { return (WorkflowUserIdentity)currentUserIdentity; }
		}

		#region Constants
		// HTTP parameters, their values, page modes and form names the user pages use
		public const string QUERY = "QUERY";
		/// <summary>
		/// Its value matches the "USER_LIST" case in Page_Load, so links built with this constant
		/// open UserPages.ShowList.
		/// </summary>
		public const string QUERY_USER_LIST = "USER_LIST";
		public const string SHOWLIST = "SHOWLIST";
		public const string SORTBY = "SORTBY";
		public const string ORDER = "ORDER";
		public const string ABSOLUTE_PAGE = "ABSOLUTE_PAGE";
		public const string FILTER_FIELD = "FILTER_FIELD";
		public const string FILTER_VALUE = "FILTER_VALUE";
		public const string FILTER_DATATYPE = "FILTER_DATATYPE";
		public const string DATATYPE_TEXT = "TEXT";
		public const string FILTER_DIRECTORY = "FILTER_DIRECTORY";
		public const string FILTER_PROFILE = "FILTER_PROFILE";
		public const string FILTER_STATUS = "FILTER_STATUS";
		/// <summary>
		/// FILTER_STATUS_ALL and FILTER_LICENSE_TYPE_ALL have the same text, "ALL". Which filter a
		/// value belongs to depends only on the parameter name it is sent under.
		/// </summary>
		public const string FILTER_STATUS_ALL = "ALL";
		public const string FILTER_STATUS_ACTIVE_OR_INACTIVE = "ACTIVE_OR_INACTIVE";
		public const string FILTER_STATUS_ACTIVE = "ACTIVE";
		public const string FILTER_STATUS_INACTIVE = "INACTIVE";
		public const string FILTER_STATUS_ARCHIVE = "ARCHIVE";
		public const string FILTER_LICENSE_TYPE = "FILTER_LICENSE_TYPE";
		public const string FILTER_LICENSE_TYPE_ALL = "ALL";
		public const string FILTER_LICENSE_TYPE_REQUESTER = "REQUESTER";
		public const string FILTER_LICENSE_TYPE_USER = "USER";
		public const string ID_DIRECTORY = "ID_DIRECTORY";
		public const string ID_FOLDER = "ID_FOLDER";
		public const string ID_GROUP = "ID_GROUP";
		public const string ID_USER = "ID_USER";
		/// <summary>
		/// Matches the form id that the sort links in the ShowListCellHeader methods look up with
		/// document.getElementById('FORM_FILTER'), so a page with sortable headers needs a form
		/// with this id.
		/// </summary>
		public const string FORM_FILTER = "FORM_FILTER";
		public const string FORM_SAVE = "FORM_SAVE";
		public const string FORM_SELECTION = "FORM_SELECTION";
		public const string LIST = "LIST";
		public const string EDIT = "EDIT";
		public const string NEW = "NEW";
		#endregion

		#region Event Handler
		/// <summary>
		/// Wired to Load in InitializeComponent. Each step can end the request early by writing an
		/// error and returning, so a step only runs if all earlier checks passed.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			// A null LicenseProperties skips this Free edition block. The SAVE cases further down
			// treat null as not licensed and show the license error.
			if (LicenseProperties != null)
			{
				if (LicenseProperties.Edition == LicenseProperties.Editions.Free)
				{
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(
						GetLabel("LicenseErrorTitle"),
						GetLabel("LicenseFreeNoSupport"));
					// Returns before base.Page_Load, so on a Free edition the base page setup,
					// Settings and every later step are skipped and only the error is written.
					return;
				}
			}
			// Must run before the identity checks below, which read CurrentUserIdentity.
			base.Page_Load(sender, e);

			// Loading application settings.
			Settings = new Settings(WebConfigurationManager.OpenWebConfiguration("~"));

			// Self-activation applies only to a user who is inactive and has the SelfActivation
			// flag.
			if (!CurrentUserIdentity.Active && CurrentUserIdentity.SelfActivation)
			{
				// ActivationDate equal to DateTime.MinValue stands for a user who has never been
				// activated, so self-activation can happen only once. CanActivateUser must also
				// allow it for this user id.
				if (CurrentUserIdentity.ActivationDate.Equals(DateTime.MinValue) && CanActivateUser(CurrentUserIdentity.UserId))
				{
					//self activation 
					UserActivation();
					// Sends the browser back to the same URL so the page is requested again and
					// the checks below run on that new request. Response.Redirect with one
					// argument ends the current response, so the rest of this method does not run
					// here.
					Response.Redirect(Request.RawUrl);

				}

			}

			//Security on user admin pages
			if (!CurrentUserIdentity.IsIdentified
				|| !CurrentUserIdentity.Active
					|| CurrentUserIdentity.Archived)
			{
				// All three conditions are needed. An identified user who is inactive or archived
				// is refused here, even after a self-activation that did not happen on this
				// request.
				WriteErrorMessage(GetLabel("ErrorTitleSecurity"), GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			else
			{
				// Any one of the three roles is enough to reach the dispatcher. SearchListAjax
				// applies a stricter check of its own that leaves out global list managers.
				if (!(CurrentUserIdentity.IsAdministrator
					|| CurrentUserIdentity.IsProcessFolderManager
						|| CurrentUserIdentity.IsGlobalListManager))
				{
					// Same error as the identity check, so the user is not told which of the two
					// checks failed.
					WriteErrorMessage(GetLabel("ErrorTitleSecurity"), GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}
			}

			// redirect to the preferred language
			if (Request["QUERY"] != "USER_SAVE" && GetLanguagePrefParameter() != null)
			{
				// The preference is skipped on USER_SAVE requests, so saving a user form does not
				// also change the current user's language through this parameter.
				string langToSet = GetLanguagePrefParameter();
				// An unsupported culture name is ignored with no error, and the current UI culture
				// and stored preference stay as they were.
				if (CulturesHelper.IsCultureSupported(langToSet))
				{
					CurrentUserIdentity.PreferredLanguage = langToSet;
					SwitchUiCulture(langToSet);
				}
			}

			// stores the date last visit in a cookie
			if (Request.Cookies["WFGEN_DATELASTVISIT"] == null)
			{
				// The cookie expires with the browser session, so this block runs once per
				// session. The value is formatted with the "s" pattern (yyyy-MM-ddTHH:mm:ss), and
				// it is read from the identity before SetDateLastVisit is called on the next line.
				SetCookieWithSessionExpires(
					"WFGEN_DATELASTVISIT",
					currentUserIdentity.LastVisitDate.ToString("s"));

				// Called only when the cookie is missing, so a page load within the same session
				// does not update the last visit date again.
				SetDateLastVisit();
			}

			// No query? show context
			if (!String.IsNullOrEmpty(ScriptPath) && ScriptPath.EndsWith("/admin/default.aspx", StringComparison.InvariantCultureIgnoreCase))
			{
				// The admin default page serves the context itself, so no QUERY dispatch happens
				// there. The match ignores case, so "/Admin/Default.aspx" also returns here.
				return;
			}

			// A missing QUERY parameter gives null, which matches no case and falls to the default
			// bad query error at the end of the switch.
			switch (Request["QUERY"])
			{
				// NAVIGATION
				case "CONTEXT":
					NavigationPages.ShowContext(this);
					break;

				case "TOC":
					NavigationPages.ShowToc(this);
					break;

				case "WELCOME":
					NavigationPages.ShowHome(this);
					break;

				// PROCESS FOLDER CATEGORY
				case "CATEGORY_LIST":
					CategoryPages.ShowList(this);
					break;

				case "CATEGORY_FORM":
					CategoryPages.ShowForm(this);
					break;

				// Save actions are gated by license edition: the save runs only when
				// LicenseProperties is set and the edition is not Lite. The break inside the
				// nested if leaves the whole switch. A null license or the Lite edition falls
				// through to the license error below.
				case "CATEGORY_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							CategoryPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				// PROCESS APPLICATION
				case "APPLICATION_LIST":
					ApplicationPages.ShowList(this);
					break;

				case "APPLICATION_FORM":
					ApplicationPages.ShowForm(this);
					break;

				case "APPLICATION_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite ||
							LicenseProperties.Edition != LicenseProperties.Editions.Standard ||
							LicenseProperties.Edition != LicenseProperties.Editions.Enterprise)
						{
							ApplicationPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseStd007"));
					break;
				// Parameter list, proxy regeneration and parameter form actions have no edition
				// check, unlike APPLICATION_SAVE.
				case "APPLICATION_PARAMETERS_LIST":
					ApplicationPages.ShowParamListDialog(this);
					break;

				case "APPLICATION_REGENERATE_PROXY":
					ApplicationPages.RegenerateProxy(this);
					break;

				case "APPLICATION_PARAMETERS_FORM":
					ApplicationPages.ShowParamFormDialog(this);
					break;

				// PROCESS PARTICIPANT
				case "PARTICIPANT_LIST":
					ParticipantPages.ShowList(this);
					break;

				case "PARTICIPANT_FORM":
					ParticipantPages.ShowForm(this);
					break;

				// The braces only scope the case body. The break inside the if still leaves the
				// switch, and the save runs only when the edition is set and is not Lite.
				case "PARTICIPANT_SAVE":
					{
						if (LicenseProperties != null)
						{
							if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
							{
								ParticipantPages.Save(this);
								break;
							}
						}
						//Writing  a warning when an attempt is made to access a non authorized module
						WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
						break;
					}

				// The inline description save for participants is handled by
				// ProcessParticipantPages and has no edition check.
				case "PARTICIPANT_SAVE_INLINE":
					ProcessParticipantPages.SaveInlineDescription(this);
					break;

				case "PARTICIPANT_USER_LIST":
					ParticipantPages.SelectUser(this);
					break;

				case "PARTICIPANT_GROUP_LIST":
					ParticipantPages.SelectGroup(this);
					break;

				case "PARTICIPANT_DIRECTORY_LIST":
					ParticipantPages.SelectDirectory(this);
					break;

				case "PARTICIPANT_COORDINATOR_LIST":
					ParticipantPages.SelectCoordinator(this);
					break;

				// PROCESS DELEGATION
				case "DELEGATION_LIST":
					DelegationPages.ShowList(this);
					break;

				case "DELEGATION_FORM":
					DelegationPages.ShowForm(this);
					break;

				case "DELEGATION_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							DelegationPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "DELEGATION_USER_LIST":
					DelegationPages.UserSelect(this);
					break;

				// PROCESS FOLDER
				case "PROCESS_FOLDER_LIST":
					ProcessFolderPages.ShowList(this);
					break;

				case "PROCESS_FOLDER_FORM":
					ProcessFolderPages.ShowForm(this);
					break;

				// Same edition rule as the other gated saves: a license that is set and not Lite
				// is required.
				case "PROCESS_FOLDER_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessFolderPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				// PROCESS REPORT
				case "PROCESS_REPORT_LIST":
					ProcessReportPages.ShowList(this);
					break;

				// PROCESS
				case "PROCESS_LIST":
					ProcessPages.ShowList(this);
					break;

				case "PROCESS_DEFINITION_FORM":
					ProcessDefinitionPages.ShowForm(this);
					break;

				case "PROCESS_DEFINITION_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessDefinitionPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "PROCESS_CATEGORY_SELECT":
					ProcessDefinitionPages.ProcessCategorySelect(this);
					break;

				case "PROCESS_CATEGORY_FORM":
					ProcessDefinitionPages.ProcessCategoryForm(this);
					break;

				case "HELPER_TEXT_EDITOR":
					Helper.TextEditor(this);
					break;

				case "FOLDER_SELECT":
					ProcessDefinitionPages.ProcessFolderSelect(this);
					break;

				case "DELETE_PROCESS_TEST_FORM":
					ProcessDefinitionPages.DeleteProcessTestForm(this);
					break;

				case "PROCESS_EXPORT_XPDL":
					ProcessDefinitionPages.ExportXpdl(this);
					break;

				// Importing XPDL is gated like the saves, while exporting XPDL in the case above
				// is open on every edition that reached the switch.
				case "PROCESS_IMPORT_XPDL":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessDefinitionPages.ImportXpdl(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				// PROCESS DATA
				case "PROCESS_DATA_LIST":
					ProcessDataPages.ShowList(this);
					break;

				case "PROCESS_DATA_FORM":
					ProcessDataPages.ShowForm(this);
					break;

				case "PROCESS_DATA_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessDataPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "PROCESS_DATA_DOWNLOAD":
					ProcessDataPages.Download(this);
					break;

				case "PROCESS_DATA_PARTICIPANT":
					ProcessDataPages.ShowParticipantSelectForm(this);
					break;

				case "PROCESS_DATA_FIELD_SELECT":
					ProcessDataPages.ShowFieldSelectForm(this);
					break;

				case "PROCESS_DATA_REORDER":
					ProcessDataPages.ReorderProcessData(this);
					break;
				case "PROCESS_DATA_FILE_TEXT_EDITOR":
					ProcessDataPages.TextEditor(this);
					break;

				// PROCESS PARTICIPANTS
				case "PROCESS_PARTICIPANT_LIST":
					ProcessParticipantPages.ShowList(this);
					break;

				case "PROCESS_PARTICIPANT_FORM":
					ProcessParticipantPages.ShowForm(this);
					break;

				case "PROCESS_PARTICIPANT_SELECT":
					ProcessParticipantPages.ShowSelect(this);
					break;

				// Has no edition check, unlike PROCESS_DATA_SAVE and the other SAVE cases above.
				case "PROCESS_PARTICIPANT_SAVE":
					ProcessParticipantPages.Save(this);
					break;

				case "PROCESS_PARTICIPANT_USER_LIST":
					ProcessParticipantPages.SelectUser(this);
					break;

				case "PROCESS_PARTICIPANT_GROUP_LIST":
					ProcessParticipantPages.SelectGroup(this);
					break;

				case "PROCESS_PARTICIPANT_DIRECTORY_LIST":
					ProcessParticipantPages.SelectDirectory(this);
					break;

				case "PROCESS_PARTICIPANT_COORDINATOR_LIST":
					ProcessParticipantPages.SelectCoordinator(this);
					break;

				case "PROCESS_PARTICIPANT_REORDER":
					ProcessParticipantPages.ReorderProcessParticipants(this);
					break;

				case "SHOW_SUPERVISOR_SCOPE_QUERY_HELP":
					ProcessParticipantPages.SupervisorScopeQueryHelp(this);
					break;

				case "SHOW_SUPERVISOR_SCOPE_QUERY_TEST":
					ProcessParticipantPages.CheckSupervisorScopeQuery(this);
					break;

				// PROCESS FORM
				case "PROCESS_FORM_DESIGN":
					ProcessFormPages.ShowDesign(this);
					break;

				case "PROCESS_FORM_SOURCE":
					ProcessFormPages.ShowSource(this);
					break;

				case "PROCESS_FORM_ASPNET":
					ProcessFormPages.ShowAspNet(this);
					break;

                case "PROCESS_FORM_JS":
                    ProcessFormPages.ShowJavaScript(this);
                    break;

				case "PROCESS_FORM_GET_DEFAULT_TEMPLATE":
					// The helper returns the template text and this page writes it as the whole
					// answer, with no wrapping markup.
					Write(Helper.GetDefaultHtmlFormTemplateContent(this));
					break;

				// The form save and form tool cases below have no edition check.
				case "PROCESS_FORM_SAVE":
					ProcessFormPages.Save(this);
					break;

				case "PROCESS_FORM_SAVE_TOOL":
					ProcessFormPages.SaveAsTool(this);
					break;

				case "PROCESS_FORM_RENAME_TOOL":
					ProcessFormPages.RenameTool(this);
					break;

				case "PROCESS_FORM_DELETE_TOOL":
					ProcessFormPages.DeleteTool(this);
					break;

				case "PROCESS_FORM_CONTENT":
					ProcessFormPages.GetFormEditable(this);
					break;

				case "PROCESS_FORM_GET_ACTIVITY_ID":
					ProcessFormPages.GetActivityId(this);
					break;
				case "PROCESS_FORM_GET_ACTIVITY_PARAM":
					ProcessFormPages.GetActivityParam(this);
					break;
				case "PROCESS_FORM_IS_QUICK_APPROVAL_PARAM":
					ProcessFormPages.IsQuickApprovalParam(this);
					break;
				case "PROCESS_FORM_GET_ACTIVITY_APP_NAME":
					ProcessFormPages.GetActivityApplicationName(this);
					break;

				case "PROCESS_FORM_UPDATE_ACTIVITY_PARAM":
					ProcessFormPages.UpdateActivityParam(this);
					break;

				// PROCESS FORM WIZARD
				case "PROCESS_FORM_GET_MACRO_COL":
					ProcessFormPages.GetMacroCollection(this);
					break;

				case "PROCESS_FORM_GET_DATA_COL":
					ProcessFormPages.GetDataCollection(this);
					break;

				case "PROCESS_FORM_GET_DATA_OUT_COL":
					ProcessFormPages.GetDataOutCollection(this);
					break;

				// PROCESS WORKFLOW GRAPHICAL CANVAS
				// LIST
				case "PROCESS_WORKFLOW_LIST":
					ProcessWorkflowPages.ShowList(this);
					break;

				// Saving the workflow list requires a set, non-Lite license. The canvas save cases
				// that follow it do not.
				case "PROCESS_WORKFLOW_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.Save(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "SAVE_ACTIVITY_FROM_WORKFLOW":
					//Saving an Activity General from WorkflowGraphicalCanvas
					ProcessWorkflowPages.SaveActivityFromWorkFlow(this);
					break;

				case "PROCESS_WORKFLOW_SAVE_ACTIVITY_PARTICIPANT":
					ProcessWorkflowPages.SaveActivityParticipant(this);
					break;

				case "PROCESS_WORKFLOW_FORM_TYPES":
					ProcessWorkflowPages.ShowFormTypes(this);
					break;

				case "PROCESS_WORKFLOW_FORM":
					ProcessWorkflowPages.ShowForm(this);
					break;

				case "PROCESS_WORKFLOW_FORM_PARAM":
					ProcessWorkflowPages.ShowFormParam(this);
					break;

				case "PROCESS_WORKFLOW_FORM_PARAM_EDIT":
					ProcessWorkflowPages.ShowFormParamEdit(this);
					break;

				case "PROCESS_WORKFLOW_FORM_PARAM_FIELD_SELECT":
					ProcessWorkflowPages.ShowFormParamFieldSelectForm(this);
					break;

				// The field selection save is the only workflow form parameter action with an
				// edition check.
				case "PROCESS_WORKFLOW_FORM_PARAM_FIELD_SAVE":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.SaveFormParamFieldSelect(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "PROCESS_WORKFLOW_FORM_TRANSITION":
					ProcessWorkflowPages.ShowFormTransition(this);
					break;

				case "PROCESS_WORKFLOW_FORM_NOTIFY":
					ProcessWorkflowPages.ShowFormNotify(this);
					break;

				case "PROCESS_WORKFLOW_FORM_NOTIFY_SAVE":
					ProcessWorkflowPages.SaveFormNotify(this);
					break;

				case "PROCESS_WORKFLOW_FORM_CONDITION":
					ProcessWorkflowPages.ShowFormCondition(this);
					break;

				// PROCESS WORKFLOW TEXT EDITOR
				case "PROCESS_HELPER_TEXT_EDITOR":
					Helper.TextEditor(this);
					break;

				// HTML5 pages
				case "PROCESS_WORKFLOW_HTML5_FRAME":
					ProcessWorkflowPages.WfCanvas_ShowHtml5Frame(this);
					break;

				case "PROCESS_WORKFLOW_GRAPHICAL":
					ProcessWorkflowPages.WfCanvas_Show(this);
					break;

				case "PROCESS_WORKFLOW_DBLOOKUP":
					ProcessWorkflowPages.WfCanvas_FlashDBLookUp(this);
					break;

				// The XPDL canvas actions split into reads, which have no check, and writes. The
				// save, remove and update actions below require a set, non-Lite license.
				case "XPDL_SET_INTO_DB":
					//Upload the XPDL from the client to server.
					ProcessWorkflowPages.WfCanvas_SetXpdlIntoDB(this);
					break;

				case "XPDL_GET_FROM_DB":
					ProcessWorkflowPages.WfCanvas_GetXpdlFromDB(this);
					break;

				case "XPDL_LOAD":
					ProcessWorkflowPages.WfCanvas_LoadXpdl(this);
					break;

				case "XPDL_SAVEACTIVITY":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.WfCanvas_SaveActivity(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "XPDL_SAVETRANSITION":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.WfCanvas_SaveTransition(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "XPDL_SAVECONDITION":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.WfCanvas_SaveCondition(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "XPDL_REMOVECONDITION":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.WfCanvas_RemoveCondition(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;

				case "XPDL_UPDATEPROCESS":
					if (LicenseProperties != null)
					{
						if (LicenseProperties.Edition != LicenseProperties.Editions.Lite)
						{
							ProcessWorkflowPages.WfCanvas_UpdateProcess(this);
							break;
						}
					}
					//Writing  a warning when an attempt is made to access a non authorized module
					WriteErrorMessage(GetLabel("LicenseErrorTitle"), GetLabel("LicenseArc001"));
					break;


				// The xml request parameter is HTML-encoded before it is written back, so the
				// browser shows it as text instead of parsing it as markup.
				case "SHOW_XML":
					Write(HttpUtility.HtmlEncode(Request["xml"]));
					break;

				// REPORT PAGES
				case "USER_REPORT":
					UserReportPages.ShowReport(this);
					break;

				// REPORT OLD PAGES

				case "ACTIVITY":
					// The old report queries redirect to the non-admin show page. The script path
					// is lowercased and "/admin/show.aspx" is replaced, so "/Wf/Admin/Show.aspx"
					// becomes "/wf/show.aspx?QUERY=STATISTICS". A path without that segment is
					// kept, only lowercased.
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=STATISTICS");
					break;

				case "ACTIVITY_REPORTS":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=ACTIVITY_REPORTS");
					break;

				case "ACTIVITY_REAL_TIME_REPORTS":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=ACTIVITY_REAL_TIME_REPORTS");
					break;

				case "ACTIVITY_BY_PROCESS_REPORTS":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=ACTIVITY_BY_PROCESS_REPORTS");
					break;

				case "DATA":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=DATA");
					break;

				case "DATA_LIST":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=DATA_LIST");
					break;

				case "DATA_SELECT":
					Response.Redirect(ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "?QUERY=DATA_SELECT");
					break;

				// OLD REPORT PAGES
				case "MY_LINKS":
					// Despite the section heading, this case shows the custom menu instead of
					// redirecting.
					NavigationPages.ShowCustomMenu(this);
					break;

				//GLOBAL LIST
				case "GLOBAL_LIST":
					ListPages.ShowList(this);
					break;

				case "GLOBAL_LIST_FETCH_ALL_LISTS":
					// The jsonObject parameter is passed on as raw text, and ListPages does the
					// parsing.
					ListPages.FetchAllLists(this, GetHttpParameter("jsonObject"));
					break;

				case "GLOBAL_LIST_FETCH_LIST":
					// A listID that is missing or not a whole number throws an ArgumentException
					// here, before ListPages is called.
					int listIDOfList;
					if(!int.TryParse(GetHttpParameter("listID"),out listIDOfList))
					{
						throw new ArgumentException("Can't parse list ID into a number.");
					}
					ListPages.FetchList(this, listIDOfList);
					break;

				case "GLOBAL_LIST_SAVE":
					ListPages.Save(this, GetHttpParameter("jsonObject"));
					break;

				case "GLOBAL_LIST_DELETE":
					int listIDOfDelete;
					if (!int.TryParse(GetHttpParameter("listID"), out listIDOfDelete))
					{
						throw new ArgumentException("Can't parse list ID into a number.");
					}
					ListPages.Delete(this, listIDOfDelete);
					break;

				case "GLOBAL_LIST_DUPLICATE":
					int listIDOfDuplicate;
					if (!int.TryParse(GetHttpParameter("listID"), out listIDOfDuplicate))
					{
						throw new ArgumentException("Can't parse list ID into a number.");
					}
					ListPages.Duplicate(this, listIDOfDuplicate);
					break;

				case "GLOBAL_LIST_FETCH_DATABIND_ITEMS":
					ListPages.FetchDataBindItems(this, GetHttpParameter("jsonObject"));
					break;

				case "GLOBAL_LIST_IMPORT_FILE":
					int listIDOfimportfile;
					if (!int.TryParse(GetHttpParameter("listID"), out listIDOfimportfile))
					{
						throw new ArgumentException("Can't parse list ID into a number.");
					}
					ListPages.ImportFromFile(this, listIDOfimportfile);
					break;

				case "GLOBAL_LIST_IMPORT_TEXT":
					int listIDOfImportText;
					if (!int.TryParse(GetHttpParameter("listID"), out listIDOfImportText))
					{
						throw new ArgumentException("Can't parse list ID into a number.");
					}
					ListPages.ImportFromText(this, listIDOfImportText, GetHttpParameter("input"));
					break;

				case "GLOBAL_LIST_EXPORT_ITEMS_CSV":
					// Int32.Parse throws its own format or null exceptions on a bad listID,
					// instead of the ArgumentException the list cases above raise.
					ListPages.ExportItemsToCsv(this, Int32.Parse(GetHttpParameter("listID")));
					break;

				case "GLOBAL_LIST_EXPORT_LIST_XML":
					ListPages.ExportListToXml(this, Int32.Parse(GetHttpParameter("listID")));
					break;

				// DIRECTORY
				case "DIRECTORY_HOME":
					DirectoryPages.ShowHome(this);
					break;

				case "DIRECTORY_LIST":
					DirectoryPages.ShowList(this);
					break;

				case "DIRECTORY_SYNCHRO_HIST":
					SynchronizationPages.ShowListHistoryLogs(this);
					break;

				case "DELETE_LOGS":
					SynchronizationPages.DeleteLogsFiles(this);
					break;

				case "DIRECTORY_FORM":
					DirectoryPages.ShowForm(this);
					break;

				case "EDIT_ACTIONS":
					SynchronizationPages.ShowDirectoryLogFileActions(this);
					break;

				// Directory, mapping, group and user saves have no edition check.
				case "DIRECTORY_SAVE":
					DirectoryPages.Save(this);
					break;

				case "DIRECTORY_SYNCHRONIZE":
					SynchronizationPages.ShowOutput(this);
					break;

				// MAPPING
				case "MAPPING_USER_FORM":
					DirectoryMappingPages.ShowUserForm(this);
					break;

				case "MAPPING_GROUP_FORM":
					DirectoryMappingPages.ShowGroupForm(this);
					break;

				case "MAPPING_SAVE":
					DirectoryMappingPages.Save(this);
					break;

				// GROUP
				case "GROUP_LIST":
					GroupPages.ShowList(this);
					break;

				case "GROUP_FORM":
					GroupPages.ShowForm(this);
					break;

				case "GROUP_SAVE":
					GroupPages.Save(this);
					break;

				case "GROUP_USERS":
					GroupPages.UserSelect(this);
					break;

				case "SHOW_VIRTUAL_GROUP_QUERY":
					GroupPages.ShowVirtualGroupQuery(this);
					break;

				case "SHOW_QUERY_HELP":
					GroupPages.QueryHelp(this);
					break;

				case "VIRTUAL_GROUP_MEMBERS":
					GroupPages.ShowVirtualGroupMembers(this);
					break;

				// USER
				case "USER_LIST":
					UserPages.ShowList(this);
					break;

				case "USER_FORM":
					UserPages.ShowForm(this);
					break;

				case "USERS_GROUP":
					UserPages.GroupSelect(this);
					break;

				case "USER_SAVE":
					UserPages.Save(this);
					break;

				case "CHOOSE_USER":
					UserPages.ChooseUser(this);
					break;

				case "USER_REPLACE":
					UserPages.ReplaceUsers(this);
					break;

				case "SAVE_USER_SETTINGS":
					NavigationPages.SaveUserSettings(this);
					break;

				// AJAX PAGES
				case "SEARCH_USERS_LIST":
					// The type string picks the search in SearchListAjax. Only "USERS" and
					// "GROUPS" are passed from here.
					SearchListAjax(this, "USERS");
					break;

				case "SEARCH_GROUPS_LIST":
					SearchListAjax(this, "GROUPS");
					break;

				default:
					// Reached for an unknown or missing QUERY value.
					WriteErrorMessage(GetLabel("ErrorTitleRedirection"), GetLabel("ErrorDescriptionBadQuery"));
					break;
			}
		}
		#endregion

		#region Server-code Methods

		/// <summary>
		/// Write a cell title without orderBy and sortBy parameters
		/// Sortable will be false, using CellHeader as CSS class
		/// </summary>
		public void ShowListCellHeader(string name, string label, string width, string type)
		{
			// Passing null for orderBy and sortBy makes the cell unsortable in the six-argument
			// overload. The type argument still chooses the CSS class suffix there.
			ShowListCellHeader(name, label, width, null, null, type);
		}

		/// <summary>
		/// Write a cell title with orderBy and sortBy parameters
		/// Sortable will be true, using Cell as CSS class		
		/// </summary>
		public void ShowListCellHeader(string name, string label, string width, string orderBy, string sortBy)
		{
			// Always uses the "Text" type, so a sortable cell gets the class
			// ClickableCellHeaderText.
			ShowListCellHeader(name, label, width, orderBy, sortBy, "Text");
		}

		/// <summary>
		/// Write a table cell header
		/// </summary>
		public void ShowListCellHeader(string name, string label, string width, string orderBy, string sortBy, string type)
		{
			// Type sets the CSS class suffix. Null or empty becomes "Text", and "CellHeader"
			// becomes empty. For example, type "Number" gives CellHeaderNumber, and type
			// "CellHeader" gives plain CellHeader.
			if (String.IsNullOrEmpty(type))
			{
				type = "Text";
			}
			else if (type == "CellHeader")
			{
				type = "";
			}

			// A cell becomes a sort link only when both orderBy and sortBy are given. If either is
			// null, a plain label is written.
			if (orderBy != null && sortBy != null)
			{
				// Sortable
				Write("<td class=\"ClickableCellHeader" + type + "\"");

				if (!String.IsNullOrEmpty(width))
				{
					Write("style=\"width:" + width + ";\"");
				}
				// The link calls the page script sortBy with the column name and the SORTBY and
				// ORDER fields of the FORM_FILTER form. The page must supply that function and
				// form. Name and label are written as they are, with no encoding.
				Write("><a class=\"Link\" href=\"javascript:sortBy('" + name + "',document.getElementById('FORM_FILTER').SORTBY,document.getElementById('FORM_FILTER').ORDER,document.getElementById('FORM_FILTER'));\">" + label + "</a>", false);
				// Only the column that is sorted now shows the arrow. Its image name comes from
				// the lowercased orderBy, so "ASC" loads sort_asc.svg from ImagesFolderPath.
				if (sortBy == name)
				{
					Write("<img class=\"SortImage\" width=\"12\" height=\"7\" src=\"" + ImagesFolderPath + "sort_" + orderBy.ToLower() + ".svg\" ALT=\"sort_" + orderBy.ToLower() + "\" align=\"middle\">", false);
				}
				Write("</td>");
			}
			else
			{
				// Unsortable
				Write("<td class=\"CellHeader" + type + "\"");

				if (!String.IsNullOrEmpty(width))
				{
					Write("style=\"width:" + width + ";\"");
				}

				Write("><span class=\"Label\">" + label + "</span></td>");
			}
		}


		/// <summary>
		/// Rewrite a table cell header and background-color attribute to #fff
		/// </summary>
		public void ShowListCellHeaderNoBackground(
			string name,
			string label,
			string width)
		{
			// Always unsortable with the "Text" type, so the cell class is CellHeaderText.
			ShowListCellHeaderNoBackground(name, label, width, null, null, "Text");
		}

		/// <summary>
		/// Rewrite a table cell header and background-color attribute to #fff
		/// </summary>
		public void ShowListCellHeaderNoBackground(
			string name,
			string label,
			string width,
			string type)
		{
			// Unsortable, and the given type still goes through the same suffix rule as
			// ShowListCellHeader.
			ShowListCellHeaderNoBackground(name, label, width, null, null, type);
		}

		/// <summary>
		/// Rewrite a table cell header and background-color attribute to #fff
		/// </summary>
		public void ShowListCellHeaderNoBackground(
			string name,
			string label,
			string width,
			string orderBy,
			string sortBy,
			string type)
		{
			// The same type rule as ShowListCellHeader: empty means "Text", and "CellHeader" means
			// no suffix.
			if (String.IsNullOrEmpty(type))
			{
				type = "Text";
			}
			else if (type == "CellHeader")
			{
				type = "";
			}

			// Unlike ShowListCellHeader, the style attribute is always opened here, because the
			// white background has to be added even when no width is given.
			if (orderBy != null && sortBy != null)
			{
				// Sortable
				Write("<td class=\"ClickableCellHeader" + type + "\" style=\"", true);

				if (!String.IsNullOrEmpty(width))
				{
					Write("width:" + width + ";", true);
				}

				// Closes the style attribute that was opened above. The width, if any, is written
				// before the background color.
				Write("background-color: #fff;\"><a class=\"Link\" href=\"javascript:sortBy('" + name + "',document.getElementById('FORM_FILTER').SORTBY,document.getElementById('FORM_FILTER').ORDER,document.getElementById('FORM_FILTER'));\">" + label + "</a>", false);
				// The arrow follows the same rule as in ShowListCellHeader: only on the sorted
				// column, and the name comes from the lowercased orderBy.
				if (sortBy == name)
				{
					Write("<img class=\"SortImage\" width=\"12\" height=\"7\" src=\"" + ImagesFolderPath + "sort_" + orderBy.ToLower() + ".svg\" ALT=\"sort_" + orderBy.ToLower() + "\" align=\"middle\">", false);
				}
				Write("</td>");
			}
			else
			{
				// Unsortable
				Write("<td class=\"CellHeader" + type + "\" style=\"", true);

				if (!String.IsNullOrEmpty(width))
				{
					Write("width:" + width + ";", true);
				}
				// Ends the style attribute opened above, then writes the plain label.
				Write("background-color: #fff;\"><span class=\"Label\">" + label + "</span></td>");
			}
		}

		/// <summary>
		/// Write a home list table cell header
		/// </summary>
		public void ShowListCellHeaderHome(string name, string label, string width, string orderBy, string sortBy, string type)
		{
			// Uses th elements instead of td, with the same type suffix rule as the other header
			// writers.
			if (String.IsNullOrEmpty(type))
			{
				type = "Text";
			}
			else if (type == "CellHeader")
			{
				type = "";
			}

			if (orderBy != null && sortBy != null)
			{
				// Sortable
				Write("<th class=\"ClickableCellHeader" + type + "\"");

				if (!String.IsNullOrEmpty(width))
				{
					Write("style=\"width:" + width + ";\"");
				}

				// The label and its sort link are written twice: once in an InvisibleLabel span
				// and once in a div. The page styles pick which copy is shown.
				Write("><span class=\"InvisibleLabel\"><a class=\"Link\" href=\"javascript:sortBy('" + name + "',document.getElementById('FORM_FILTER').SORTBY,document.getElementById('FORM_FILTER').ORDER,document.getElementById('FORM_FILTER'));\">" + label + "</a>");
				// Both copies get the arrow image, and each one only on the sorted column.
				if (sortBy == name)
				{
					Write("<img class=\"SortImage\" width=\"12\" height=\"7\" src=\"" + ImagesFolderPath + "sort_" + orderBy.ToLower() + ".svg\" ALT=\"sort_" + orderBy.ToLower() + "\" align=\"middle\">", false);
				}
				Write("</span><div><a class=\"Link\" href=\"javascript:sortBy('" + name + "',document.getElementById('FORM_FILTER').SORTBY,document.getElementById('FORM_FILTER').ORDER,document.getElementById('FORM_FILTER'));\">" + label + "</a>", false);
				if (sortBy == name)
				{
					Write("<img class=\"SortImage\" width=\"12\" height=\"7\" src=\"" + ImagesFolderPath + "sort_" + orderBy.ToLower() + ".svg\" ALT=\"sort_" + orderBy.ToLower() + "\" align=\"middle\">", false);
				}
				Write("</div></th>");
			}
			else
			{
				// Unsortable
				Write("<th class=\"CellHeader" + type + "\"");

				if (!String.IsNullOrEmpty(width))
				{
					Write("style=\"width:" + width + ";\"");
				}

				// The unsortable form also writes the label twice, in the InvisibleLabel span and
				// again inside a div.
				Write("><span class=\"InvisibleLabel\">" + label + "</span><div><span class=\"Label\">" + label + "</span></div></th>");
			}
		}

		/// <summary>
		/// Serializes nDataSet as JSON and writes it to client
		/// </summary>
		public static void SearchListAjax(PageController pageController, string type)
		{
			// Stricter than Page_Load: only administrators and process folder managers may search.
			// A global list manager who passed Page_Load gets the access error here.
			if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager)
			{
				// Writing  a warning when an attempt is made to access a non authorized module
				// write error message
				pageController.WriteErrorMessage(
					pageController.GetLabel("ErrorTitleSecurity"),
					pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			DataSet nDataSet = null;
			// The filter defaults to an empty string and the directory id to -1 when the
			// parameters are missing. The manager receives these values as they are.
			string filterValue = pageController.GetHttpParameter("FILTER_VALUE", "");
			int idDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
			// A new manager is built for each call from the page's database provider name and
			// connection string.
			DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// no need to filter on PROCESSFOLDER_ID since a user list is linked only to
			// one folder
			switch (type)
			{
				case "USERS":
					// Only the user search passes the ACTIVE and ARCHIVE request parameters, each
					// defaulting to an empty string.
					nDataSet = directoriesManager.GetUsersSearch(filterValue, idDirectory, pageController.GetHttpParameter("ACTIVE", "")
					, pageController.GetHttpParameter("ARCHIVE", ""));
					break;

				case "GROUPS":
					nDataSet = directoriesManager.GetGroupsSearch(filterValue, idDirectory);
					break;

			}

			// With any type other than the two cases above, nDataSet stays null and the client
			// gets the JSON text null. Otherwise the whole DataSet, with its tables, is serialized
			// by Json.NET.
			pageController.Write(Newtonsoft.Json.JsonConvert.SerializeObject(nDataSet));
		}
		#endregion

		#region Web Form Designer generated code

		/// <summary>
		/// Required method for designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// Attaches Page_Load before base.OnInit runs, so the handler is in place before the
			// Load event fires.
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Load += new EventHandler(Page_Load);
		}
		#endregion
	}
}
