/*
 * Reads the administration and directory settings from appSettings and renders the page-number
 * strip for administration lists. Each constructor runs the base constructor, then LoadSettings,
 * then switches the UI culture if one interface language is configured, so the settings are filled
 * before a derived page runs. CountPages turns a row count into a page count using
 * AdministrationListPageSize. Paging takes that total and the current page and writes links in
 * blocks of AdministrationListPageCount pages. Each link carries the query text, encoded by
 * EncodeQueryArgument.
 */
using System;
using System.Configuration;
 
 
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using Selnotec.Security;

namespace Selnotec.Web.UI
{
    public abstract class AdministrationPageController : AbstractPageController
    {
        #region "Public properties"

        public String AdministrationDefaultProcessView { get; private set; } = "GRAPH";
        public String AdministrationDisplayName { get; private set; }

        /// <summary>
        /// Number of page links Paging shows per block; 10 when the setting is missing or not an
        /// integer.
        /// </summary>
        public int AdministrationListPageCount { get; private set; }
        /// <summary>
        /// Rows per list page used by CountPages; 100 when the setting is missing or not an
        /// integer.
        /// </summary>
        public int AdministrationListPageSize { get; private set; }
        public int AdministrationMaxMapToUsers { get; private set; } = 50;
        public int AdministrationProcessQuickListSize { get; private set; }

        public bool AdministrationRestrictNamesToAnsi { get; private set; }

        public int AdministrationTruncateValue { get; private set; }
        public string AdministrationUniqueLanguage { get; private set; }

        public int AdministrationMaxHelpTextSize { get; set; }
        public string AdministrationDefaultConditionLanguage { get; private set; } = "JS";
        public int PortalDefaultProcessDataColumnSize { get; private set; } = 150;

        public int DirectoryNameMaxLength { get; private set; }
        public int DirectoryNewUserDefaultProfile { get; private set; } = 2;
        public int DirectoryNewUserDefaultTimezone { get; private set; } = 9;
        public int DirectorySynchronizationQueryPageSize { get; private set; } = 1000;
        public int DirectorySynchronizationTimeOut { get; private set; } = 10800;
        public int DirectorySynchronizationHistoryLogs { get; private set; } = 31;
        public int DirectorySynchronizationMaxUserDeletionCount { get; private set; }
        public bool DirectorySynchronizationWarningLogs { get; private set; } = true;
        public bool DirectorySynchronizationDetailedLogs { get; private set; }
        public bool DirectorySynchronizationDeleteTempFiles { get; private set; } = true;
        public bool DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly { get; private set; }
        public string DirectoryNewUserDefaultLanguage { get; private set; }
        public string DirectorySynchronizationTextGroupPrefix { get; private set; }
        public string DirectorySynchronizationLogFilesPath { get; private set; }
        public string DirectorySynchronizationTextUserPrefix { get; private set; }
        /// <summary>
        /// LoadSettings appends this to ApplicationDataPath; because it ends with a backslash, the
        /// log folder path does too.
        /// </summary>
        private const string DirectoryLogFilesPath = "\\LogFiles\\Dir\\Synchro\\";

        #endregion

        #region "Constructors"

        /// <summary>
        /// Passes false as the base constructor's third argument, the flag the checkLicense
        /// overload takes from its caller. LoadSettings must run before the language test because
        /// it is what fills AdministrationUniqueLanguage.
        /// </summary>
        protected AdministrationPageController(Type resourceSourceType, Assembly assembly) : base(resourceSourceType, assembly, false)
        {
            this.LoadSettings();

            if (!string.IsNullOrEmpty(AdministrationUniqueLanguage))
                this.UseGlobalResources = this.SwitchUiCulture(AdministrationUniqueLanguage);
        }

        /// <summary>
        /// Same sequence as the first constructor, except that the caller chooses the base
        /// constructor's license-check flag.
        /// </summary>
        protected AdministrationPageController(Type resourceSourceType, Assembly assembly, bool checkLicense) : base(resourceSourceType, assembly, checkLicense)
        {
            LoadSettings();
            if (!String.IsNullOrEmpty(AdministrationUniqueLanguage))
                this.UseGlobalResources = this.SwitchUiCulture(AdministrationUniqueLanguage);
        }

        /// <summary>
        /// Passes a user identity type and true to the base constructor, then loads settings and
        /// applies the unique language like the other constructors.
        /// </summary>
        protected AdministrationPageController(Type resourceSourceType, Assembly assembly, Type currentUserIdentityType) :
            base(resourceSourceType, assembly, currentUserIdentityType, true)
        {
            LoadSettings();
            if (!String.IsNullOrEmpty(AdministrationUniqueLanguage))
                this.UseGlobalResources = this.SwitchUiCulture(AdministrationUniqueLanguage);
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// AppSettings returns null for a missing key, so string settings stay null. Integer
        /// settings take the fallback in the false branch of each conditional.
        /// </summary>
        protected void LoadSettings()
        {
            AdministrationDefaultProcessView = ConfigurationManager.AppSettings["AdministrationDefaultProcessView"];
            AdministrationDisplayName = ConfigurationManager.AppSettings["AdministrationDisplayName"];


            int tempInt;

            // TryParse fails on null, empty or non-numeric text, so a missing key or "abc" gives
            // 10, while "0" or "-5" parses and is kept as is.
            AdministrationListPageCount = !int.TryParse(ConfigurationManager.AppSettings["AdministrationListPageCount"], out tempInt) ? 10 : tempInt;
            AdministrationListPageSize = !int.TryParse(ConfigurationManager.AppSettings["AdministrationListPageSize"], out tempInt) ? 100 : tempInt;
            AdministrationMaxMapToUsers = !int.TryParse(ConfigurationManager.AppSettings["AdministrationMaxMapToUsers"], out tempInt) ? 100 : tempInt;
            AdministrationProcessQuickListSize = !int.TryParse(ConfigurationManager.AppSettings["AdministrationProcessQuickListSize"], out tempInt) ? 0 : tempInt;
            // A flag is true only for the exact, case-sensitive text "Y"; "y", "Yes" or a missing
            // key gives false. The directory synchronization flags below follow the same rule.
            AdministrationRestrictNamesToAnsi = ConfigurationManager.AppSettings["AdministrationRestrictNamesToAnsi"] == "Y";
            AdministrationTruncateValue = !int.TryParse(ConfigurationManager.AppSettings["AdministrationTruncateValue"], out tempInt) ? 30 : tempInt;
            AdministrationUniqueLanguage = ConfigurationManager.AppSettings["AdministrationUniqueLanguage"];
            AdministrationMaxHelpTextSize = !int.TryParse(ConfigurationManager.AppSettings["AdministrationMaxHelpTextSize"], out tempInt) ? 10000 : tempInt;

            // Only exactly "JS" or "VBS" is accepted. An empty, missing or other value such as
            // "js" leaves the property as it is, which is "JS" on a new instance.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["AdministrationDefaultConditionLanguage"]))
            {
                if ((ConfigurationManager.AppSettings["AdministrationDefaultConditionLanguage"] ==
                     "JS")
                    || (ConfigurationManager.AppSettings["AdministrationDefaultConditionLanguage"] ==
                        "VBS"))
                {
                    AdministrationDefaultConditionLanguage =
                        ConfigurationManager.AppSettings["AdministrationDefaultConditionLanguage"];
                }
            }

            PortalDefaultProcessDataColumnSize = !int.TryParse(ConfigurationManager.AppSettings["PortalDefaultProcessDataColumnSize"], out tempInt) ? 150 : tempInt;



            DirectoryNameMaxLength = !int.TryParse(ConfigurationManager.AppSettings["DirectoryNameMaxLength"], out tempInt) ? 30 : tempInt;
            DirectoryNewUserDefaultProfile = !int.TryParse(ConfigurationManager.AppSettings["DirectoryNewUserDefaultProfile"], out tempInt) ? 2 : tempInt;
            DirectoryNewUserDefaultTimezone = !int.TryParse(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"], out tempInt) ? 9 : tempInt;

            DirectorySynchronizationQueryPageSize = !int.TryParse(ConfigurationManager.AppSettings["DirectorySynchronizationQueryPageSize"], out tempInt) ? 1000 : tempInt;
            DirectorySynchronizationTimeOut = !int.TryParse(ConfigurationManager.AppSettings["DirectorySynchronizationTimeOut"], out tempInt) ? 10800 : tempInt;
            DirectorySynchronizationHistoryLogs = !int.TryParse(ConfigurationManager.AppSettings["DirectorySynchronizationHistoryLogs"], out tempInt) ? 31 : tempInt;
            DirectorySynchronizationMaxUserDeletionCount = !int.TryParse(ConfigurationManager.AppSettings["DirectorySynchronizationMaxUserDeletionCount"], out tempInt) ? 0 : tempInt;
            DirectoryNewUserDefaultLanguage = ConfigurationManager.AppSettings["DirectoryNewUserDefaultLanguage"];
            DirectorySynchronizationTextGroupPrefix = ConfigurationManager.AppSettings["DirectorySynchronizationTextGroupPrefix"];
            // This path comes from ApplicationDataPath, not from a setting: a data path X gives
            // X\LogFiles\Dir\Synchro\.
            DirectorySynchronizationLogFilesPath = this.ApplicationDataPath + DirectoryLogFilesPath;
            DirectorySynchronizationWarningLogs = ConfigurationManager.AppSettings["DirectorySynchronizationWarningLogs"] == "Y";
            DirectorySynchronizationDetailedLogs = ConfigurationManager.AppSettings["DirectorySynchronizationDetailedLogs"] == "Y";
            DirectorySynchronizationDeleteTempFiles = ConfigurationManager.AppSettings["DirectorySynchronizationDeleteTempFiles"] == "Y";
            DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly = ConfigurationManager.AppSettings["DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly"] == "Y";
            DirectorySynchronizationTextUserPrefix = ConfigurationManager.AppSettings["DirectorySynchronizationTextUserPrefix"];
        }

        #endregion

        #region "Page methods"

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        #endregion

        #region "Render methods"

        /// <summary>
        /// Writes one table cell of links for the block that holds currentPage, plus "&lt;&lt;" and
        /// "&gt;&gt;" links to the pages just outside the block. pagesNumber is the total, such as
        /// the result of CountPages.
        /// </summary>
        public void Paging(string query, int currentPage, int pagesNumber)
        {
            int PageCount = AdministrationListPageCount;
            string queryArgument = EncodeQueryArgument(query);

            // p is the 1-based block number, the ceiling of currentPage / PageCount. Math.DivRem
            // gives the integer quotient, and one is added when the exact division leaves a
            // fraction. With PageCount 10, page 23 gives 2.3 - 2 = 0.3, so p = 3, and page 20
            // gives 2.0 - 2 = 0, so p = 2. A PageCount of 0 makes Math.DivRem throw.
            int p = Convert.ToDouble(currentPage / Convert.ToDouble(PageCount) - (int)Math.DivRem(currentPage, PageCount, out _)) == 0 ? Convert.ToInt32(Math.DivRem(currentPage, PageCount, out _)) : Convert.ToInt32(Math.DivRem(currentPage, PageCount, out _) + 1);
            // First page of the block: with p = 3 and PageCount 10, f = 30 - 9 = 21.
            int f = (p * PageCount) - (PageCount - 1);
            // Last page of the block, capped at the total: with p = 3 and 25 pages, l is 25 rather
            // than 30.
            int l = (p * PageCount) < pagesNumber ? (p * PageCount) : pagesNumber;

            Write("<td class=\"Paging\">", false);
            Write("<span class=\"Label\">", false);

            // Every block except the first gets a "<<" link to page f - 1, the last page of the
            // previous block (20 in the example).
            if (f != 1)
            {
                Write("&nbsp;<a class=\"Link\" href=\"javascript:{page(document.getElementById('FORM_FILTER')," + (f - 1).ToString() + ",document.getElementById('FORM_FILTER').ABSOLUTE_PAGE,'" + queryArgument + "');}\"><<</a>", false);
            }

            for (int i = f; i <= l; i++)
            {
                if (i == currentPage)
                {
                    Write("&nbsp;<span class=\"Link CurrentPage\">" + i.ToString() + "</span>", false);
                }
                else
                {
                    // Each link calls the client-side page function with the FORM_FILTER form, the
                    // target page, that form's ABSOLUTE_PAGE element and the encoded query.
                    Write("&nbsp;<a class=\"Link\" href=\"javascript:{page(document.getElementById('FORM_FILTER')," + i.ToString() + ",document.getElementById('FORM_FILTER').ABSOLUTE_PAGE,'" + queryArgument + "');}\">" + i.ToString() + "</a>", false);
                }
            }

            // The ">>" link to page l + 1 is left out once the block reaches the last page; with
            // 25 pages and l = 25 there is none.
            if (l != pagesNumber)
            {
                Write("&nbsp;<a class=\"Link\" href=\"javascript:{page(document.getElementById('FORM_FILTER')," + (l + 1).ToString() + ",document.getElementById('FORM_FILTER').ABSOLUTE_PAGE,'" + queryArgument + "');}\">>></a>", false);
            }

            Write("</span></td>");
        }

        /// <summary>
        /// Ceiling of rows over page size: 250 rows at 100 per page give 3 pages, 200 give 2 and 0
        /// rows give 0.
        /// </summary>
        public int CountPages(int numberOfRows)
        {
            return (int)Math.Ceiling((double)numberOfRows / (double)AdministrationListPageSize);
        }

        private static string EncodeQueryArgument(string query)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(query).Replace("%", "\\u0025"));
        }

        #endregion
    }
}
