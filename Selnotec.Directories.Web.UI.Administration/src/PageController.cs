using System;
using System.Data;
using Selnotec.My;
using System.Web.UI;
using Selnotec.Web.UI;
using System.Configuration;
using Selnotec.Security;
using Selnotec.Directories;
using Newtonsoft.Json;

namespace Selnotec.Directories.Web.UI.Administration
{
    /// <summary xml:lang="en">
    /// The PageController class implements a built-in mechanism designed to plug-in the
    /// pages of this application into a self-sufficient structure. To take advantage of
    /// this preassembled software, the ASPX pages compiled in this assembly should inherit
    /// this class instead of the one provided by the ASP.NET framework.
    /// </summary>
    public class PageController
        : AdministrationPageController
    {
        #region Constante
        /// <summary>
        /// Appended directly to ApplicationDataPath, so it starts with a backslash and gives
        /// Windows-style paths.
        /// </summary>
        internal const string LogFilesPathSufix = "\\LogFiles\\Dir\\Synchro";
        #endregion

        #region Variables
        // configuration settings
        internal int directoryMaxMapToUsers;
        internal int directoryNameMaxLength;
        /// <summary>
        /// These initial values only last until InitializeConfiguration runs in the constructor,
        /// where most of them are overwritten from AppSettings.
        /// </summary>
        internal int directoryNewUserDefaultProfile = 2;
        internal int directoryNewUserDefaultTimezone = 9;
        internal int directorySynchronizationQueryPageSize = 1000;
        internal int directorySynchronizationTimeOut = 10800;
        internal int directoryTruncateValue = 50;
        internal int directorySynchronizationHistoryLogs = 31;
        internal int directorySynchronizationMaxUserDeletionCount;
        internal bool directorySynchronizationWarningLogs = true;
        internal bool directorySynchronizationDetailedLogs;
        internal bool directorySynchronizationDeleteTempFiles = true;
        internal bool _bDirectorySynchronizationSyncGroupMembersUsedInParticipantOnly;

        internal string directoryNewUserDefaultLanguage;
        internal string directorySynchronizationTextGroupPrefix;
        internal string directorySynchronizationLogFilesPath;
        internal string directorySynchronizationTextUserPrefix;
        internal string directoryApplicationAssemblyQualifiedName;
        internal string directoryDeletionRulesAssemblyQualifiedName;
        #endregion

        #region Contructeurs

        /// <summary xml:lang="en">
        /// Creates a new instance of the class.
        /// </summary>
        public PageController()
            : base(typeof(AdministrationResources), typeof(PageController).Assembly, true)
        {
            // Runs in the constructor, before OnInit and Load, so the settings are already read
            // when PageController_Load sets the script timeout.
            InitializeConfiguration();
        }
        #endregion

        #region Properties

        // configuration settings

        #region entiers
        /// <summary xml:lang="en">
        /// Gets the maximum number of companies that users can be mapped in a human resources system that provides multivalued employee attributes.
        /// </summary>
        public int DirectoryMaxMapToUsers
        {
            get { return directoryMaxMapToUsers; }
        }
        /// <summary xml:lang="en">
        /// Gets the maximum length of an directory name.
        /// </summary>
        public int DirectoryNameMaxLength
        {
            get { return directoryNameMaxLength; }
        }
        /// <summary xml:lang="en">
        /// Gets the default profile for synchronisation of new users.
        /// </summary>
        public int DirectoryNewUserDefaultProfile
        {
            get { return directoryNewUserDefaultProfile; }
        }
        /// <summary xml:lang="en">
        /// Gets the default timezone for synchronisation of new users.
        /// </summary>
        public int DirectoryNewUserDefaultTimezone
        {
            get { return directoryNewUserDefaultTimezone; }
        }
        /// <summary xml:lang="en">
        /// Gets the number of elements returned by the query in Active Directory.
        /// </summary>
        public int DirectorySynchronizationQueryPageSize
        {
            get { return directorySynchronizationQueryPageSize; }
        }
        /// <summary xml:lang="en">
        /// Gets the synchronisation time-out.
        /// </summary>
        public int DirectorySynchronizationTimeOut
        {
            get { return directorySynchronizationTimeOut; }
        }
        /// <summary xml:lang="en">
        /// Gets the maximum number of charaters stored in the export file.
        /// </summary>
        public int DirectoryTruncateValue
        {
            get { return directoryTruncateValue; }
        }
        /// <summary xml:lang="en">
        /// Gets the number of days the log files are stored.<para/>
        /// A value of -1 indicates no purging.
        /// </summary>
        public int DirectorySynchronizationHistoryLogs
        {
            get { return directorySynchronizationHistoryLogs; }
        }
        /// <summary xml:lang="en">
        /// Gets the number of users allowed to be deleted on a synchrnoisation.
        /// </summary>
        public int DirectorySynchronizationMaxUserDeletionCount
        {
            get { return directorySynchronizationMaxUserDeletionCount; }
        }
        #endregion

        #region Boolean
        /// <summary xml:lang="en">
        /// Gets a boolean value that indicates whether logs with warning tag are stored or not.
        /// </summary>
        public bool DirectorySynchronizationWarningLogs
        {
            get { return directorySynchronizationWarningLogs; }
        }
        /// <summary xml:lang="en">
        /// Gets a boolean value that indicates whether logs are stored in a detailed mode or not.
        /// Default is "<c>False</c>".
        /// </summary>
        public bool DirectorySynchronizationDetailedLogs
        {
            get { return directorySynchronizationDetailedLogs; }
        }
        /// <summary xml:lang="en">
        /// Deletes the synchronization temparory files or keeps them.
        /// </summary>
        public bool DirectorySynchronizationDeleteTempFiles
        {
            get { return directorySynchronizationDeleteTempFiles; }
        }
        /// <summary xml:lang="en">
        /// Synchronizes groups where a user participant is also and admninistator.
        /// </summary>
        public bool DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly
        {
            get { return _bDirectorySynchronizationSyncGroupMembersUsedInParticipantOnly; }
        }
        #endregion

        #region chaines de caractères
        /// <summary xml:lang="en">
        /// Gets default language for synchronisation of new users.
        /// </summary>
        public string DirectoryNewUserDefaultLanguage
        {
            get { return directoryNewUserDefaultLanguage; }
        }
        /// <summary xml:lang="en">
        /// Gets the prefix used to search object inside the Active Directory.
        /// </summary>
        public string DirectorySynchronizationTextGroupPrefix
        {
            get { return directorySynchronizationTextGroupPrefix; }
        }
        /// <summary xml:lang="en">
        /// Gets the path where log files are stored.<para/>
        /// This path is the <see cref="ApplicationDataPath"/> plus <see cref="LogFilesPathSufix"/>.
        /// </summary>
        public string DirectorySynchronizationLogFilesPath
        {
            get { return directorySynchronizationLogFilesPath; }
        }
        /// <summary xml:lang="en">
        /// Gets the prefix used to search user inside the Active Directory.
        /// </summary>
        public string DirectorySynchronizationTextUserPrefix
        {
            get { return directorySynchronizationTextUserPrefix; }
        }
        /// <summary>
        /// Gets the default application assembly qualified name.
        /// </summary>
        public string DirectoryApplicationAssemblyQualifiedName
        {
            get { return directoryApplicationAssemblyQualifiedName; }
        }
        /// <summary>
        /// Gets the default deletition rules assembly qualified name.
        /// </summary>
        public string DirectoryDeletionRulesAssemblyQualifiedName
        {
            get { return directoryDeletionRulesAssemblyQualifiedName; }
        }
        #endregion
        #endregion

        #region Methodes
        /// <summary>
        /// Initializes the configuration settings from the application settings.
        /// </summary>
        private void InitializeConfiguration()
        {
            // Convert.ToInt32 turns a missing key (null) into 0, so every default set on the
            // fields is replaced by 0 when the setting is absent. A value that is not a number
            // throws FormatException and fails page construction.
            directoryMaxMapToUsers = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryMaxMapToUsers"]);
            directoryNameMaxLength = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNameMaxLength"]);
            directoryNewUserDefaultProfile = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNewUserDefaultProfile"]);
            directoryNewUserDefaultTimezone = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"]);
            directorySynchronizationQueryPageSize = Convert.ToInt32(ConfigurationManager.AppSettings["DirectorySynchronizationQueryPageSize"]);
            directorySynchronizationTimeOut = Convert.ToInt32(ConfigurationManager.AppSettings["DirectorySynchronizationTimeOut"]);
            directoryTruncateValue = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryTruncateValue"]);
            directorySynchronizationHistoryLogs = Convert.ToInt32(ConfigurationManager.AppSettings["DirectorySynchronizationHistoryLogs"]);
            int _iDirectorySynchronizationMaxUserDeletionCount;
            // Unlike the settings above, this one keeps its previous value (0) when the key is
            // missing, empty or not an integer, instead of throwing.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DirectorySynchronizationMaxUserDeletionCount"]) && int.TryParse(ConfigurationManager.AppSettings["DirectorySynchronizationMaxUserDeletionCount"], out _iDirectorySynchronizationMaxUserDeletionCount))
            {
                directorySynchronizationMaxUserDeletionCount = _iDirectorySynchronizationMaxUserDeletionCount;
            }

            // These strings stay null when the key is missing; callers must handle null.
            directoryNewUserDefaultLanguage = ConfigurationManager.AppSettings["DirectoryNewUserDefaultLanguage"];
            directorySynchronizationTextGroupPrefix = ConfigurationManager.AppSettings["DirectorySynchronizationTextGroupPrefix"];
            // Not read from configuration: the log path is always the application data path with
            // the fixed LogFilesPathSufix appended, so it has no trailing separator.
            directorySynchronizationLogFilesPath = ApplicationDataPath + LogFilesPathSufix;
            // Only the exact string "1" enables these flags; "true", "True" or a missing key give
            // false, which overrides the true defaults of the warning-log and temp-file fields.
            directorySynchronizationWarningLogs = ConfigurationManager.AppSettings["DirectorySynchronizationWarningLogs"] == "1";
            directorySynchronizationDetailedLogs = ConfigurationManager.AppSettings["DirectorySynchronizationDetailedLogs"] == "1";
            directorySynchronizationDeleteTempFiles = ConfigurationManager.AppSettings["DirectorySynchronizationDeleteTempFiles"] == "1";
            _bDirectorySynchronizationSyncGroupMembersUsedInParticipantOnly = ConfigurationManager.AppSettings["DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly"] == "1";
            directorySynchronizationTextUserPrefix = ConfigurationManager.AppSettings["DirectorySynchronizationTextUserPrefix"];
            directoryApplicationAssemblyQualifiedName = ConfigurationManager.AppSettings["DirectoryApplicationAssemblyQualifiedName"];
            directoryDeletionRulesAssemblyQualifiedName = ConfigurationManager.AppSettings["DirectoryDeletionRulesAssemblyQualifiedName"];
        }
        /// <summary>
        /// Handles every request: it raises the server script timeout, lets only identified
        /// administrators through, and sends the "action" request parameter to the matching page
        /// handler.
        /// </summary>
        private void PageController_Load(object sender, EventArgs e)
        {
            // Any user who is not identified, or is identified but not an administrator, gets the
            // access-denied message and no handler runs.
            bool currentUserIsAdministrator = false;
            // set execution timeout for directory synchronization
            Server.ScriptTimeout = DirectorySynchronizationTimeOut;
            // verify execution rights
            if
                (
                    CurrentUserIdentity.IsIdentified
                &&
                    CurrentUserIdentity.IsAdministrator == true
                )
            {
                currentUserIsAdministrator = true;
            }
            if (currentUserIsAdministrator == true)
            {
                string sAction = Request[HttpParameters.Action];
                // Matched with case-sensitive string comparison; a missing parameter (null) or an
                // unknown value goes to the default branch.
                switch (sAction)
                {
                    case Actions.DisplayDirectoryHome:
                        DirectoryPages.ShowHome(this);
                        break;
                    case Actions.DisplayDirectoryList:
                        DirectoryPages.ShowList(this);
                        break;
                    case Actions.DisplayHistoryList:
                        SynchronizationPages.ShowListHistoryLogs(this);
                        break;
                    case Actions.DisplayHistoryLogFilesDeletion:
                        SynchronizationPages.DeleteLogsFiles(this);
                        break;
                    case Actions.DisplayDirectoryForm:
                        DirectoryPages.ShowForm(this);
                        break;
                    case Actions.DisplayHistoryLogFile:
                        SynchronizationPages.ShowDirectoryLogFileActions(this);
                        break;
                    case Actions.Save:
                        DirectoryPages.Save(this);
                        break;
                    case Actions.DisplaySynchronizationOutput:
                        SynchronizationPages.ShowOutput(this);
                        break;
                    case Actions.DisplayDirectoryMappingUserForm:
                        MappingPages.ShowUserForm(this);
                        break;
                    case Actions.DisplayDirectoryMappingGroupForm:
                        MappingPages.ShowGroupForm(this);
                        break;
                    case Actions.SaveMapping:
                        MappingPages.Save(this);
                        break;
                    case Actions.DisplayDirectoryGroupList:
                        GroupPages.ShowList(this);
                        break;
                    case Actions.DisplayDirectoryGroupForm:
                        GroupPages.ShowForm(this);
                        break;
                    case Actions.SaveGroup:
                        GroupPages.Save(this);
                        break;
                    case Actions.DirectoryUserSelect:
                        GroupPages.UserSelect(this);
                        break;
                    case Actions.DisplayDirectoryQueryForm:
                        GroupPages.ShowVirtualGroupQuery(this);
                        break;
                    case Actions.DirectoryQueryHelp:
                        GroupPages.QueryHelp(this);
                        break;
                    case Actions.DisplayDirectoryVirtualGroupMemberList:
                        GroupPages.ShowVirtualGroupMembers(this);
                        break;
                    case Actions.DisplayDirectoryUserList:
                        UserPages.ShowList(this);
                        break;
                    case Actions.DisplayDirectoryUserForm:
                        UserPages.ShowForm(this);
                        break;
                    case Actions.DirectoryGroupSelect:
                        UserPages.GroupSelect(this);
                        break;
                    case Actions.SaveUser:
                        UserPages.Save(this);
                        break;
                    case Actions.DirectoryUserChoice:
                        UserPages.ChooseUser(this);
                        break;
                    case Actions.DisplayDirectoryUserReplacement:
                        UserPages.ReplaceUsers(this);
                        break;
                    case Actions.DirectoryUserListByGroupAJAX:
                        // Both AJAX actions write a JSON body through the same helper; the string
                        // picks which search runs.
                        SearchListAJAX(this, "Users");
                        break;
                    case Actions.DirectoryGroupListByUserAJAX:
                        SearchListAJAX(this, "Groups");
                        break;
                    default:
                        // The action value is echoed back, so it is HTML-encoded before it is
                        // written into the error message.
                        WriteErrorMessage(GetLabel(AdministrationResources.MessageActionUndefinedTitle), GetLabel(AdministrationResources.MessageActionUndefinedMessage) + @": " + Server.HtmlEncode(Request[HttpParameters.Action]));
                        break;
                }// switch
            }// if
            else
            {
                WriteErrorMessage(GetLabel(AdministrationResources.MessageAccessDeniedTitle), GetLabel(AdministrationResources.MessageAccessDeniedMessage));
            }//else
        }
        /// <summary xml:lang="en">
        /// Displays the header of a cell in the list.
        /// </summary>
        /// <param name="name">Tagged value for the element defined by each identifier for copying and for the value saved in the post back.</param>
        /// <param name="label">Text displayed.</param>
        /// <param name="width">Pixel width of the cell. Can be null.</param>
        public void ShowListCellHeader(string name, string label, string width)
        {
            // Passing null for orderBy and sortBy gives a plain, non-clickable header.
            ShowListCellHeader(name, label, width, null, null);
        }
        /// <summary xml:lang="en">
        /// Displays the header of a cell in the list.
        /// </summary>
        /// <param name="name">Tagged value for the element defined by each identifier for copying and for the value saved in the post back.</param>
        /// <param name="label">Text displayed.</param>
        /// <param name="width">Pixel width of the cell. Can be null.</param>
        /// <param name="orderBy">Tagwhich the list is ordered.</param>
        /// <param name="sortBy">Tag which the list is sorted.</param>
        public void ShowListCellHeader(string name, string label, string width, string orderBy, string sortBy)
        {
            ShowListCellHeader(name, label, width, orderBy, sortBy, "th");
        }
        /// <summary xml:lang="en">
        /// Displays the header of a cell in the list.
        /// </summary>
        /// <param name="name">Tagged value for the element defined by each identifier for copying and for the value saved in the post back.</param>
        /// <param name="label">Text displayed.</param>
        /// <param name="width">Pixel width of the cell. Can be null.</param>
        /// <param name="type">Type of cell displayed. Cell can be null</param>
        public void ShowListCellHeader(string name, string label, string width, string type)
        {
            ShowListCellHeader(name, label, width, null, null, type);
        }
        /// <summary xml:lang="en">
        /// Displays the header of a cell in the list.
        /// </summary>
        /// <param name="name">Tagged value for the element defined by each identifier for copying and for the value saved in the post back.</param>
        /// <param name="label">Text displayed.</param>
        /// <param name="width">Pixel width of the cell. Can be null.</param>
        /// <param name="orderBy">Tagwhich the list is ordered.</param>
        /// <param name="sortBy">Tag which the list is sorted.</param>
        /// <param name="type">Type of cell displayed. Cell can be null</param>
        public void ShowListCellHeader(string name, string label, string width, string orderBy, string sortBy, string type)
        {
            // An empty or null type defaults to a table header; "div" is turned into an empty tag
            // name.
            if (string.IsNullOrEmpty(type))
            {
                type = "th";
            }
            else if (type == "div")
            {
                type = "";
            }
            // A sortable header needs both orderBy and sortBy; if only one is given, the header is
            // plain.
            if (orderBy != null && sortBy != null)
            {
                // name and label are written into HTML and a JavaScript string without encoding,
                // so callers must pass values that are already safe for markup. The click calls
                // the page's client-side orderBy function with the column name.
                Write("<" + type + " width=\"" + width + "\"><a href=\"#\" onclick=\"return orderBy('" + name + "');\">" + label + "</a>", false);

                // The sort arrow appears only on the column currently used for sorting. orderBy is
                // lower-cased to build the icon file name, for example "ASC" gives
                // ".../icons/XXXcursorasc.gif".
                if (sortBy == name)
                {
                    Write("&nbsp;<img src=\"" + ImagesFolderPath + "icons/XXXcursor" + orderBy.ToLower() + ".gif\" alt=\"" + orderBy.ToLower() + "\" />", false);
                }
                // The closing tag is always </th>, whatever the opening tag type was.
                Write("</th>");
            }
            else
            {
                Write("<" + type + " width=\"" + width + "\">" + label + "</th>");
            }
        }
        /// <summary xml:lang="en">
        /// Displays the header of a cell in the list.
        /// </summary>
        /// <param name="name">Tagged value for the element defined by each identifier for copying and for the value saved in the post back.</param>
        /// <param name="label">Text displayed.</param>
        /// <param name="width">Pixel width of the cell. Can be null.</param>
        /// <param name="orderBy">Tagwhich the list is ordered.</param>
        /// <param name="sortBy">Tag which the list is sorted.</param>
        /// <param name="type">Type of cell displayed. Cell can be null</param>
        public void ShowListCellHeaderDynamic(string name, string label, string width, string orderBy, string sortBy, string type)
        {
            // Same tag rules as ShowListCellHeader, but here the width attribute is left out when
            // width is empty, instead of being written as width="".
            if (string.IsNullOrEmpty(type))
            {
                type = "th";
            }
            else if (type == "div")
            {
                type = "";
            }
            if (orderBy != null && sortBy != null)
            {
                // Each header gets the fixed id "id_header", so several headers on one page share
                // that id.
                Write("<" + type + " id=\"id_header\"");
                if (!string.IsNullOrEmpty(width))
                {
                    Write(" width=\"" + width + "\"");
                }
                Write("><a href=\"#\" onclick=\"return orderBy('" + name + "');\">" + label + "</a>");

                if (sortBy == name)
                {
                    Write("&nbsp;<img src=\"" + ImagesFolderPath + "icons/XXXcursor" + orderBy.ToLower() + ".gif\" alt=\"" + orderBy.ToLower() + "\" />", false);
                }
                // A second, hidden copy of the link and arrow with id "id_real_link" is written
                // after the visible one; both copies must call orderBy with the same name.
                Write("<a href=\"#\" id=\"id_real_link\" style=\"display:none;\" onclick=\"return orderBy('" + name + "');\">" + label + "</a>", false);

                if (sortBy == name)
                {
                    Write("&nbsp;<img src=\"" + ImagesFolderPath + "icons/XXXcursor" + orderBy.ToLower() + ".gif\" alt=\"" + orderBy.ToLower() + "\" />", false);
                }

                Write("</th>");
            }
            else
            {
                Write("<" + type + " id=\"id_header\"");
                if (!string.IsNullOrEmpty(width))
                {
                    Write(" width=\"" + width + "\"");
                }
                // Even when the header is not sortable, both the visible and hidden anchors are
                // written so that the element ids stay the same in both cases.
                Write("><a href=\"#\">" + label + "</a><a href=\"#\" id=\"id_real_link\" style=\"display:none;\">" + label + "</a></th>");
            }
        }

        /// <summary xml:lang="en">
        /// Initializes this page instance.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object that contains the event data passed from the sender.</param>
        /// <remarks>
        /// The processing that takes place in this method is documented in the <see cref="Page"/> class.
        /// </remarks>
        protected override void OnInit(EventArgs e)
        {
            // The Load handler is attached before base.OnInit runs, so it is in place before the
            // page reaches its Load stage.
            InitializeComponent();
            base.OnInit(e);
        }
        /// <summary xml:lang="en">
        /// Initializes the <see cref="Page"/> instance defined in this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += PageController_Load;
        }

        /// <summary xml:lang="en">
        /// Gets the current user's ID.
        /// </summary>
        /// <returns>Current user's ID.</returns>
        public int getUserId()
        {

            // Reads the identity without checking IsIdentified; the result for an anonymous user
            // depends on CurrentUserIdentity.
            return CurrentUserIdentity.UserId;
        }

        /// <summary xml:lang="en">
        /// Lists groups or users for AJAX calls.
        /// </summary>
        /// <param name="pageController">Page Controller.</param>
        /// <param name="type">Type of list</param>
        public static void SearchListAJAX(PageController pageController, string type)
        {
            DataSet dsData = null;
            DirectoriesManager aclManager = null;
            String sType = "";
            // -1 is the value used when the Value request parameter is missing or not a valid
            // integer, and it is passed on to the search unchanged.
            int iValue = -1;
            sType = pageController.GetHttpParameter(HttpParameters.Type, "");
            iValue = pageController.GetInt32HttpParameter(HttpParameters.Value, -1);
            aclManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            if (type == "Users")
            {
                // User search also filters by the Directory and Language request parameters, which
                // default to empty strings; group search uses only the type and value.
                dsData = aclManager.GetUsersSearch(sType, iValue, pageController.GetHttpParameter(HttpParameters.Directory, ""), pageController.GetHttpParameter(HttpParameters.Language, ""));
            }
            else if (type == "Groups")
            {
                dsData = aclManager.GetGroupsSearch(sType, iValue);
            }
            // A DataSet is serialized by Json.NET as an object with one array of row objects per
            // table, using the table names as keys.
            pageController.Write(JsonConvert.SerializeObject(dsData));
        }
        #endregion
    }
}
