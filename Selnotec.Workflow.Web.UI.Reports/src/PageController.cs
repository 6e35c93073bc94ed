/*
 * Reads reporting settings from the application configuration, checks that the signed-in user may
 * see reports, and sends each request to a report screen chosen by its "Action" parameter.
 * Page_Load runs first on every request: it fills the settings fields, builds the workflow
 * settings, runs the access checks and then hands this controller to the ActivityPages or
 * DataReportPages helpers. Those helpers read the settings through the public properties and draw
 * sortable table headers through the column-header methods. Settings are read again on each page
 * load, and the chart properties fill in a default the first time they find their field empty.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Selnotec.My;
using Selnotec.My.Web;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Reports
{
    /// <summary>
    /// Page controller for the reports area, passed as the context to the report page helpers so
    /// they can read settings and write HTML.
    /// </summary>
    public class PageController : PortalPageController
    {

        #region " PRIVATE CONSTANTS "

        /// <summary>
        /// Fallback folder for chart templates, used when "ReportsChartTemplatePath" is not
        /// configured.
        /// </summary>
        internal const string ChartsFolderPath = "\\templates\\reports\\Charts\\";
        internal const string ChartRenderPage = "chartrender.aspx";
        #endregion

        #region " PRIVATE MEMBERS "
        /// <summary>
        /// These fields are set by InitReportParameters on each Load, so they keep their initial
        /// values until the Load event has run.
        /// </summary>
        internal string ExportFormat = string.Empty;
        internal int TopRequestersCount;
        internal int TopParticipantsCount;
        internal int TopUsersCount;
        internal int TopProcessesCount;
        internal string ChartTemplatePath = "";
        internal string ChartTemplateExtension = "";
        internal string ChartServiceUrl = "";
        /// <summary>
        /// Stays true unless the "ReportsTextDetection" setting is present and not empty.
        /// </summary>
        internal bool TextDetectionEnabled = true;
        /// <summary>
        /// Assigned in Page_Load and stays null before then; read through WorkflowProperties.
        /// </summary>
        internal WorkflowsProperties WorkflowsSettings;
        #endregion

        #region " CONSTRUCTOR "

        /// <summary>
        /// Passes the ReportStrings resource type, its assembly and the WorkflowUserIdentity type
        /// to the portal base controller, which CurrentUserIdentity relies on when it casts the
        /// current identity.
        /// </summary>
        public PageController() : base(typeof(ReportStrings), typeof(ReportStrings).Assembly, typeof(WorkflowUserIdentity))
        {
        }

        #endregion

        #region " PRIVATE SUBS "

        /// <summary>
        /// Copies the reporting settings from appSettings into the fields; the string settings may
        /// come back null and are defaulted later by the matching properties.
        /// </summary>
        private void InitReportParameters()
        {
            ExportFormat = ConfigurationManager.AppSettings.Get("ReportsExportFormat");
            TopParticipantsCount = GetReportSettings("ReportsTopParticipantsNumber", 100);
            TopRequestersCount = GetReportSettings("ReportsTopRequestersNumber", 100);
            TopUsersCount = GetReportSettings("ReportsTopUsersNumber", 100);
            TopProcessesCount = GetReportSettings("ReportsTopProcessesNumber", 100);
            ChartTemplatePath = ConfigurationManager.AppSettings.Get("ReportsChartTemplatePath");
            ChartTemplateExtension = ConfigurationManager.AppSettings.Get("ReportsChartTemplateExtension");
            ChartServiceUrl = ConfigurationManager.AppSettings.Get("ReportsChartServiceUrl");
            // The value only replaces the default when the key is present and not empty, so a
            // missing key keeps detection on.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[("ReportsTextDetection")]))
            {
                // The comparison is exact and case-sensitive: "true" enables it, while "True", "1"
                // or any other text disables it.
                TextDetectionEnabled = (ConfigurationManager.AppSettings.Get("ReportsTextDetection") == ("true"));
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is missing or empty; for example, an absent
        /// "ReportsTopUsersNumber" yields 100.
        /// </summary>
        private int GetReportSettings(string setting, int defaultValue)
        {
            string res = "";
            res = ConfigurationManager.AppSettings.Get(setting);
            if (string.IsNullOrEmpty(res))
            {
                return defaultValue;
            }
            else
            {
                // A value that is not a valid integer makes Convert.ToInt32 throw a
                // FormatException, and one outside the int range throws an OverflowException,
                // rather than falling back to the default.
                return Convert.ToInt32(res);
            }
        }
        #endregion

        #region " Well-known PUBLIC PROPERTIES "
        public WorkflowsProperties WorkflowProperties
        {
            get
            {
                return WorkflowsSettings;
            }
        }
        #endregion

        /// <summary>
        /// Returns a specific HTTP request parameter value.
        /// </summary>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="defaultValue">The default value in case the parameter does not exist or has an inexpected format.</param>
        /// <returns>Parameter value.</returns>
        public DateTime GetDateTimeHttpParameter(string paramName, DateTime defaultValue)
        {
            // TryParse uses the current culture, and a missing parameter (null) simply fails the
            // parse, so both cases return defaultValue.
            DateTime res = DateTime.MinValue;
            if (!DateTime.TryParse(Request.Params.Get(paramName), out res))
            {
                res = defaultValue;
            }
            return res;
        }
        public string ReportsExportFormat
        {
            get
            {
                return ExportFormat;
            }
        }

        public int ReportsTopProcessesNumber
        {
            get
            {
                return TopProcessesCount;
            }
        }

        public int ReportsTopParticipantsNumber
        {
            get
            {
                return TopParticipantsCount;
            }
        }

        public int ReportsTopRequestersNumber
        {
            get
            {
                return TopRequestersCount;
            }
        }

        public int ReportsTopUsersNumber
        {
            get
            {
                return TopUsersCount;
            }
        }

        /// <summary>
        /// Returns the configured template folder, or ChartsFolderPath when none is set.
        /// </summary>
        public string ReportsChartTemplatePath
        {
            get
            {
                if (string.IsNullOrEmpty(ChartTemplatePath))
                {
                    // The default is written back into the field, so later reads in the same
                    // request skip this check.
                    ChartTemplatePath = ChartsFolderPath;
                }
                return ChartTemplatePath;
            }
        }

        /// <summary>
        /// Returns the configured chart service URL, or builds one from the application URL.
        /// </summary>
        public string ReportsChartServiceUrl
        {
            get
            {
                if (string.IsNullOrEmpty(ChartServiceUrl))
                {
                    // Adds a slash only when needed, so an application URL ending in "/app" or
                    // "/app/" both give "/app/chartrender.aspx".
                    ChartServiceUrl = ApplicationUrl + (ApplicationUrl.EndsWith("/") ? ChartRenderPage : "/" + ChartRenderPage);
                }
                return ChartServiceUrl;
            }
        }

        public string ReportsChartTemplateExtension
        {
            get
            {
                if (string.IsNullOrEmpty(ChartTemplateExtension))
                {
                    // Applied when no extension is configured, and stored in the field for later
                    // reads.
                    ChartTemplateExtension = ".jasper";
                }
                return ChartTemplateExtension;
            }
        }

        public bool ReportsTextDetection
        {
            get
            {
                return TextDetectionEnabled;
            }
        }

        public WorkflowUserIdentity CurrentUserIdentity
        {
            get
            {
                // This cast succeeds only if the base controller created a WorkflowUserIdentity,
                // which the type passed in the constructor sets up.
                return (WorkflowUserIdentity)currentUserIdentity;
            }
        }

        /// <summary>
        /// Runs on each request: it loads the settings, checks access, then dispatches on the
        /// "Action" parameter.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // Settings are read before any check, so even a denied request has its configured
            // values loaded.
            InitReportParameters();
            // Built before the access checks, so WorkflowProperties is set even when access is
            // refused.
            WorkflowsSettings = ReportLogger.BuildWorkflowsProperties(this, false);

            // The first gate refuses users who are not identified, are inactive or are archived,
            // writes an access-denied message and stops.
            if (!CurrentUserIdentity.IsIdentified || !CurrentUserIdentity.Active || CurrentUserIdentity.Archived)
            {
                WriteErrorMessage(GetLabel("Error"), GetLabel("ErrorAccessDenied"));
                return;
            }
            // The second gate allows only administrators, process folder managers or process
            // supervisors; any one of these roles is enough.
            if (!(CurrentUserIdentity.IsAdministrator || CurrentUserIdentity.IsProcessFolderManager || CurrentUserIdentity.IsProcessSupervisor))
            {
                WriteErrorMessage(GetLabel("Error"), GetLabel("ErrorAccessDenied"));
                return;
            }

            // The "Action" value is matched case-sensitively; a missing value (null) falls through
            // to the default branch.
            string page_mode = Request["Action"];
            switch (page_mode)
            {
                case "Show":
                    {
                        ActivityPages.ShowForm(this);
                        break;
                    }
                case "ShowActivityReports":
                    {
                        ActivityPages.ShowActivityReports(this);
                        break;
                    }
                case "ShowActivityRealTimeReports":
                    {
                        ActivityPages.ShowActivityRealTimeReports(this);
                        break;
                    }
                case "ShowActivityByProcessReports":
                    {
                        ActivityPages.ShowActivityByProcessReports(this);
                        break;
                    }
                case "ShowDataReport":
                    {
                        DataReportPages.ShowForm(this);
                        break;
                    }
                case "ListDataReports":
                    {
                        DataReportPages.ShowList(this);
                        break;
                    }
                case "DataReportsSelectData":
                    {
                        DataReportPages.DisplayDataSelectionWindow(this);
                        break;
                    }
                // Any action not listed above, including none at all, gives an "action undefined"
                // error instead of a page.
                default:
                    {
                        WriteErrorMessage(GetLabel("Error"), GetLabel("ErrorActionUndefined"));
                        break;
                    }
            }
        }

        /// <summary>
        /// Display the header for an ordered column with the specified label.
        /// </summary>
        /// <param name="name">Column name.</param>
        /// <param name="label">Column label.</param>
        /// <param name="width">Column width.</param>
        /// <param name="orderBy">The column sorting order.</param>
        /// <param name="sortBy">The sorted column name.</param>
        /// <param name="type">Column header's CSS type.</param>
        public new void ShowListColHeader(string name, string label, string width, string orderBy, string sortBy, string type)
        {
            // Calls the overload below with no mouse-over style, which leaves out the background
            // color.
            ShowListColHeader(name, label, width, orderBy, sortBy, type, null);
        }
        /// <summary>
        /// Displays the header for an ordered column with the specified label.
        /// </summary>
        /// <param name="name">Column name.</param>
        /// <param name="label">Column label.</param>
        /// <param name="width">Column width.</param>
        /// <param name="orderBy">The column sorting order.</param>
        /// <param name="sortBy">The sorted column name.</param>
        /// <param name="type">Column header's CSS type.</param>
        /// <param name="onMouseOverStyle">On Mouse over Style.</param>
        public new void ShowListColHeader(string name, string label, string width, string orderBy, string sortBy, string type, string onMouseOverStyle)
        {
            #region " Parameter Availability "
            // A header can only be sortable when both orderBy and sortBy are given; otherwise the
            // header is written as plain text below.
            if ((orderBy != null) && (sortBy != null))
            {
            #endregion
                // Commas in name become underscores in the element Id, so "a,b" gives Id "a_b";
                // the mouse-over script still receives the name unchanged.
                Write("    <th" + (!string.IsNullOrEmpty(name) ? " Id=\"" + name.Replace(',', '_') + "\"" : string.Empty) + " class=\"" + type + "\" style=\"WIDTH: " + width + ";" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " BACKGROUND-COLOR:" + onMouseOverStyle : string.Empty) + "\" onMouseOver=\"javascript:OnOrderedColumnHeaderMouseOver('" + name + "','" + onMouseOverStyle + "')\"" + ">" + label, false);

                // The arrow image appears only on the column whose name equals sortBy.
                if (sortBy == name)
                {
                    // The image shows the opposite of orderBy: "asc" in any letter case picks
                    // "descActive.gif", and any other value picks "ascActive.gif".
                    Write("        <img border=\"\" align=\"absmiddle\" src=\"" + ImagesFolderPath + "/action_pane/" + ((orderBy.ToLower() == "asc") ? "desc" : "asc") + "Active.gif\"/>", false);
                }
                Write("    </th>");
                #region " Parameter Availability "
            }
            else
            {
                // Used when sorting data is missing: the header has the same attributes but no
                // sort image.
                Write("    <th" + (!string.IsNullOrEmpty(name) ? " Id=\"" + name.Replace(',', '_') + "\"" : string.Empty) + " class=\"" + type + "\" style=\"WIDTH: " + width + ";" + (!string.IsNullOrEmpty(onMouseOverStyle) ? " BACKGROUND-COLOR:" + onMouseOverStyle : string.Empty) + "\" onMouseOver=\"javascript:OnOrderedColumnHeaderMouseOver('" + name + "','" + onMouseOverStyle + "')\"" + ">" + label + "</th>");
            }
            #endregion

        }

        /// <summary>
        /// Display the header for an ordered column with the specified label.
        /// </summary>
        /// <param name="name">Column name.</param>
        /// <param name="label">Column label.</param>
        /// <param name="sortBy">The sorted column name.</param>
        /// <param name="nextOrderBy">The column sorting order.</param>
        /// <param name="width">Column width.</param>
        /// <param name="type">Column header's CSS type.</param>
        ///<param name="reportType">Report Type.</param>
        public new void ShowListColHeaderActivity(string name, string label, string sortBy, string nextOrderBy, string width, string type, string reportType)
        {


            #region " Parameter Availability "

            // Both values are needed to build the click handler; if either is null, only a plain
            // header with a label is written.
            if ((nextOrderBy != null) && sortBy != null)
            {
                // reportType chooses the client script the click calls (GoOrderByP, GoOrderByPa,
                // GoOrderByR or GoOrderByU); each one receives the column name and "ASC" or
                // "DESC".
                if (reportType == "byProcess")
                {
                    Write("    <th" + " class=\"" + type + "\" style=\"WIDTH: " + width + ";\" onclick=\"GoOrderByP('" + name + "', '" + (nextOrderBy.ToUpper() == "ASC" ? "ASC" : "DESC") + "')\"" + @">" + label + "</th>", false);
                }
                else if (reportType == "byParticipant")
                {
                    Write("    <th" + " class=\"" + type + "\" style=\"WIDTH: " + width + ";\" onclick=\"GoOrderByPa('" + name + "', '" + (nextOrderBy.ToUpper() == "ASC" ? "ASC" : "DESC") + "')\"" + @">" + label + "</th>", false);
                }
                else if (reportType == "byRequester")
                {
                    Write("    <th" + " class=\"" + type + "\" style=\"WIDTH: " + width + ";\" onclick=\"GoOrderByR('" + name + "', '" + (nextOrderBy.ToUpper() == "ASC" ? "ASC" : "DESC") + "')\"" + @">" + label + "</th>", false);
                }
                else if (reportType == "byUser")
                {
                    Write("    <th" + " class=\"" + type + "\" style=\"WIDTH: " + width + ";\" onclick=\"GoOrderByU('" + name + "', '" + (nextOrderBy.ToUpper() == "ASC" ? "ASC" : "DESC") + "')\"" + @">" + label + "</th>", false);
                }
                // Only the column whose name equals sortBy gets the sort image.
                if (sortBy == name)
                {
                    // Unlike ShowListColHeader, the image here follows nextOrderBy directly: "asc"
                    // picks "ascActive.gif" and any other value picks "descActive.gif".
                    Write("        <img border=\"\" align=\"absmiddle\" src=\"" + ImagesFolderPath + "/action_pane/" + ((nextOrderBy.ToLower() == "asc") ? "asc" : "desc") + "Active.gif\"/>", false);
                }
                Write("    </th>");

            }
            else
            {
            #endregion

                // Plain header with a width and a label, but no click handler.
                Write("    <th" + " class=\"" + type + "\" style=\"WIDTH: " + width + ";\">" + label + "</th>");

                #region " Parameter Availability "
            }
            #endregion
        }

        /// <summary>
        /// Registers Page_Load before the base Init runs, so the handler is attached before the
        /// page reaches its Load stage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
    }
}
