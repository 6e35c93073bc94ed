namespace Selnotec.Workflow.Web.UI.Administration
{
	#region http parameters, queries and special values

	/// <summary>
	/// Names of the HTTP parameters the administration pages read and post back.
	/// </summary>
	internal static class HttpParameters
	{
		/// <summary>
		/// These values are the literal field names the browser posts. Renaming one means changing
		/// every form, hidden field and script that sends it. DelegationPages writes the same names
		/// as string literals, so an edit here does not reach it.
		/// </summary>
		public const string ABSOLUTE_PAGE = "ABSOLUTE_PAGE";
		public const string ACTION = "ACTION";
		public const string FILTER_FIELD = "FILTER_FIELD";
		public const string FILTER_STATUS = "FILTER_STATUS";
		public const string FILTER_VALUE = "FILTER_VALUE";
		public const string FROMLIST = "FROMLIST";
		public const string FULL_SCREEN = "FULL_SCREEN";
		public const string ID_FOLDER = "ID_FOLDER";
		public const string ID_PARTICIPANT = "ID_PARTICIPANT";
		public const string ID_PROCESS = "ID_PROCESS";
		public const string MULTI_DEL_REQUEST = "MULTI_DEL_REQUEST";
		public const string ORDER = "ORDER";
		public const string P = "P";
		public const string PARENT_PAGE = "PARENT_PAGE";
		public const string PARENT2_PAGE = "PARENT2_PAGE";
		public const string PROCESS_FILTER_FIELD = "PROCESS_FILTER_FIELD";
		public const string PROCESS_FILTER_VALUE = "PROCESS_FILTER_VALUE";
		public const string QUERY = "QUERY";
		public const string REFRESH_XPDL_INTO_DB = "REFRESH_XPDL_INTO_DB";
		public const string SELECTION_ROW_ID = "SELECTION_ROW_ID";
		public const string SORTBY = "SORTBY";
		public const string VERSION = "VERSION";
		public const string VIEW = "VIEW";
		/// <summary>
		/// Must equal the hidden field name the pages register next to the anti-forgery token;
		/// DelegationPages registers it under this exact literal.
		/// </summary>
		public const string WFGEN_CSRF_TOKEN = "WFGEN_CSRF_TOKEN";
	}

	/// <summary>
	/// QUERY values dispatched by the PageController (START by the portal page).
	/// </summary>
	internal static class Queries
	{
		/// <summary>
		/// Compared with the posted QUERY value as exact strings, so a value that matches no entry
		/// reaches no page.
		/// </summary>
		public const string PARTICIPANT_LIST = "PARTICIPANT_LIST";
		public const string PROCESS_PARTICIPANT_FORM = "PROCESS_PARTICIPANT_FORM";
		public const string PROCESS_PARTICIPANT_LIST = "PROCESS_PARTICIPANT_LIST";
		public const string PROCESS_PARTICIPANT_SELECT = "PROCESS_PARTICIPANT_SELECT";
		public const string PROCESS_WORKFLOW_LIST = "PROCESS_WORKFLOW_LIST";
		public const string START = "START";
	}

	/// <summary>
	/// Flag values are compared as exact, case-sensitive strings, so a lowercase flag does not
	/// match. DelegationPages tests the same literals directly.
	/// </summary>
	internal static class SpecialValues
	{
		public const string LIST = "LIST";
		public const string Y = "Y";
		public const string N = "N";
	}

	/// <summary>
	/// ASC is also the ORDER the delegation pages fall back to when none is posted.
	/// </summary>
	internal static class Sql
	{
		public const string SQL_ORDER_ASC = "ASC";
	}

	/// <summary>
	/// Tables and columns of the process participant pages.
	/// </summary>
	internal static class DB
	{
		/// <summary>
		/// Each constant is a column of the table its class is named after. ID_PARTICIPANT and
		/// ID_PROCESS recur because the link table uses the same column names as the tables it
		/// joins.
		/// </summary>
		internal static class WFPARTICIPANT
		{
			public const string TABLE_NAME = "WFPARTICIPANT";
			public const string ID_PARTICIPANT = "ID_PARTICIPANT";
			public const string NAME = "NAME";
			public const string DESCRIPTION = "DESCRIPTION";
		}

		internal static class WFPROCESS
		{
			public const string ID_PROCESS = "ID_PROCESS";
		}

		internal static class WFPROCESS_PARTICIPANT
		{
			public const string ID_PROCESS = "ID_PROCESS";
			public const string ID_PARTICIPANT = "ID_PARTICIPANT";
			public const string ID_PARTICIPANT_ROLE = "ID_PARTICIPANT_ROLE";
			public const string DISP_ORDER = "DISP_ORDER";
		}
	}

	/// <summary>
	/// Resource keys read through constants.
	/// </summary>
	internal static class Labels
	{
		public const string ADMINISTRATION_ERROR_TITLE = "AdministrationErrorTitle";
		public const string ERROR_DESCRIPTION_EXECUTION = "ErrorDescriptionExecution";
		public const string ERROR_DESCRIPTION_UNAUTHORIZED_ACCESS = "ErrorDescriptionUnauthorizedAccess";
		public const string ERROR_DESCRIPTION_UNEXPECTED_ERROR = "ErrorDescriptionUnexpectedError";
		public const string ERROR_TITLE_EXECUTION = "ErrorTitleExecution";
		public const string ERROR_TITLE_SECURITY = "ErrorTitleSecurity";
		public const string ERROR_TITLE_UNEXPECTED_ERROR = "ErrorTitleUnexpectedError";
		public const string JAVASCRIPT_PROMPT_CONFIRM_DELETION = "JavaScriptPromptConfirmDeletion";
		public const string PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_DESCRIPTION = "ProcessParticipantListBodyCellHeaderDescription";
		public const string PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_DISP_ORDER = "ProcessParticipantListBodyCellHeaderDispOrder";
		public const string PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_NAME = "ProcessParticipantListBodyCellHeaderName";
		public const string PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_ROLE = "ProcessParticipantListBodyCellHeaderRole";
		public const string PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_USERS = "ProcessParticipantListBodyCellHeaderUsers";
		public const string PROCESS_PARTICIPANT_LIST_HEADER_ADD = "ProcessParticipantListHeaderAdd";
		public const string PROCESS_PARTICIPANT_LIST_HEADER_DELETE = "ProcessParticipantListHeaderDelete";
		public const string PROCESS_PARTICIPANT_LIST_HEADER_PROCESS_PARTICIPANTS_FOUND = "ProcessParticipantListHeaderProcessParticipantsFound";
		public const string PROCESS_PARTICIPANT_PAGE_TITLE = "ProcessParticipantPageTitle";
		public const string PROCESS_WORKFLOW_DESIGN_TITLE_DIALOG_CONFIRM_DELETION = "ProcessWorkflowDesignTitleDialogConfirmDeletion";
		public const string TOOLTIP_DOWN_ARROW = "TooltipDownArrow";
		public const string TOOLTIP_EDIT = "TooltipEdit";
		public const string TOOLTIP_UP_ARROW = "TooltipUpArrow";
	}

	#endregion

	#region process folder pages

	/// <summary>
	/// Columns of the process folder pages (WFFOLDER, WFFOLDER_PERM and the computed ones).
	/// </summary>
	internal static class Consts
	{
		/// <summary>
		/// -1 is the value used for a missing identifier, the same default the pages give id
		/// parameters that are absent.
		/// </summary>
		public const int NO_UID = -1;
		public const string FIELD_ID_FOLDER = "ID_FOLDER";
		public const string FIELD_NAME = "NAME";
		public const string FIELD_DESCRIPTION = "DESCRIPTION";
		public const string FIELD_NB_PROCESSES = "NB_PROCESSES";
		public const string FIELD_ID_MANAGER = "ID_MANAGER";
		public const string FIELD_ID_PARTICIPANT = "ID_PARTICIPANT";
		public const string FIELD_ID_PERM_TYPE = "ID_PERM_TYPE";
	}

	/// <summary>
	/// Parameter names, form names, page modes and QUERY values of the process folder pages.
	/// </summary>
	internal static class STATIC
	{
		/// <summary>
		/// Several values repeat those of HttpParameters. Both sets name the same posted fields, so
		/// they must change together.
		/// </summary>
		public const string QUERY = "QUERY";
		public const string SORTBY = "SORTBY";
		public const string ORDER = "ORDER";
		public const string FILTER_FIELD = "FILTER_FIELD";
		public const string FILTER_VALUE = "FILTER_VALUE";
		public const string ID_FOLDER = "ID_FOLDER";
		public const string CHILD_PAGE = "CHILD_PAGE";
		public const string SELECTION = "SELECTION";
		public const string SELECTION_ALL = "SELECTION_ALL";
		public const string FORM_SELECTION = "FORM_SELECTION";
		public const string DEL_REQUEST = "DEL_REQUEST";
		public const string MULTI_DEL_REQUEST = "MULTI_DEL_REQUEST";
		public const string LIST = "LIST";
		public const string EDIT = "EDIT";
		public const string NEW = "NEW";
		public const string PROCESS_FOLDER_LIST = "PROCESS_FOLDER_LIST";
		public const string PROCESS_FOLDER_FORM = "PROCESS_FOLDER_FORM";
		public const string PROCESS_FOLDER_SAVE = "PROCESS_FOLDER_SAVE";
		public const string PROCESS_LIST = "PROCESS_LIST";
	}

	#endregion

	#region process workflow pages

	/// <summary>
	/// Columns of the workflow DataSets.
	/// </summary>
	internal static class FieldName
	{
		public const string IdActivity = "ID_ACTIVITY";
		public const string IdConditionType = "ID_CONDITION_TYPE";
		public const string IdExceptionType = "ID_EXCEPTION_TYPE";
		public const string IdRelData = "ID_RELDATA";
	}

	/// <summary>
	/// Table names of the workflow DataSets.
	/// </summary>
	internal static class TableName
	{
		/// <summary>
		/// DataSet tables are looked up by these names, so each value must match the table name the
		/// data layer fills.
		/// </summary>
		public const string WfActivity = "WFACTIVITY";
		public const string WfActivityNotify = "WFACTIVITY_NOTIFY";
		public const string WfProcessRelData = "WFPROCESS_RELDATA";
		public const string WfProcessTransition = "WFPROCESS_TRANSITION";
		public const string WfRelData = "WFRELDATA";
	}

	/// <summary>
	/// Parameter names and page modes shared by the activity dialogs.
	/// </summary>
	internal static class CommonRoutines
	{
		public const string QUERY = "QUERY";
		public const string ID_PROCESS = "ID_PROCESS";
		public const string ID_ACTIVITY = "ID_ACTIVITY";
		public const string PARENT_PAGE = "PARENT_PAGE";
		public const string PARENT2_PAGE = "PARENT2_PAGE";
		public const string VIEW = "VIEW";
		public const string WINDOW_OPENER = "WINDOW_OPENER";
		public const string ACTIVITY_ICON_SIZE = "ACTIVITY_ICON_SIZE";

		/// <summary>
		/// Page modes travel as parameter values, so these strings must match what the dialogs
		/// compare against.
		/// </summary>
		internal static class Mode
		{
			public const string ADD = "ADD";
			public const string ADDINFO = "ADDINFO";
			public const string EDIT = "EDIT";
		}
	}

	#endregion
}
