/*
 * Base class for portal pages that loads portal and report settings from appSettings into
 * properties when a page controller is built, and renders list paging. Each constructor runs the
 * inherited setup, then LoadSettings, then switches the UI culture if a single portal language is
 * configured. The distributed-database flags combine an inherited enable switch with a bit mask,
 * so each page area can opt in separately. Paging and CountPages read the list page count and size
 * that LoadSettings sets and that callers may change later. Paging passes every link argument
 * through EncodeScriptArgument before putting it into markup.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Security.Principal;
using System.Web;

namespace Selnotec.Web.UI
{
    public abstract class PortalPageController : AbstractPageController
    {
        #region Fields

        /// <summary>
        /// Fallbacks that LoadSettings uses when the matching Reports chart setting is missing or
        /// empty.
        /// </summary>
        private const string TemplatePath = "\\templates\\reports\\Charts\\";
        private const string TemplateExtension = ".xml";
        private const string ChartUrl = "./chartrender.aspx";

        #endregion

        #region Public Fields

        public string PortalActivityOnClickAction { get; private set; }

        public string PortalActivityOnCloseAction { get; private set; }

        public bool PortalActivityOnCompleteRedirectToView { get; private set; }

        public bool PortalDisplayAssignedTeamAction { get; private set; }

        public bool PortalActivityCompleteInBackground { get; private set; }

        public string PortalCustomHeaderURL { get; private set; }

        /// <summary>
        /// The initializer matches the fallback that LoadSettings applies when the setting is
        /// missing or not an integer.
        /// </summary>
        public int PortalDefaultProcessDataColumnSize { get; private set; } = 150;

        public bool PortalDisplayCodeNames { get; private set; }

        public bool PortalReportAdvancedViewDefault { get; private set; }

        public bool PortalReportEnableQMA { get; private set; }

        public bool PortalEnableCallingCard { get; private set; } = true;

        public string PortalDisplayName { get; private set; }

        public bool PortalEnableDelegation { get; private set; }

        public bool PortalFilterProcessGroupByCategory { get; private set; }

        /// <summary>
        /// Unlike most properties here, the list page count and size have public setters, so
        /// callers can override the loaded values. Paging and CountPages read whatever value is
        /// current when they are called.
        /// </summary>
        public int PortalListPageCount { get; set; }

        public int PortalListPageSize { get; set; }

        public int PortalHomePageDisplayMode { get;private set; }

        public int PortalHomePageListSize { get;private set; }

        public int PortalMaxListSize { get;private set; }

        public int PortalMaxMapToUsers { get;private set; }

        public string PortalNewRequestGroupByCategory { get;private set; }

        public string PortalPortletXslUrl { get;private set; }

        public string PortalProcessStartAction { get;private set; }

        public bool PortalProcessStartConfirmation { get;private set; }

        public string PortalUniqueLanguage { get;private set; }

        public string RemoteLaunchTemporaryFilePath { get;private set; }

        public string PortalFrameSetHeight { get;private set; }

        public bool PortalHideRequestFormActionsBySomeoneElse { get;private set; }

        public bool PortalEnableComments { get;private set; }

        public int PortalDashboardAutoRefreshInterval { get;private set; }

        public int PortalCommentsRefreshFrequency { get;private set; }

        public int PortalCommentsPopUpWidth { get;private set; }

        public int PortalCommentsPopUpHeight { get;private set; }

        public string PortalCommentsSortBy { get;private set; }

        public string PortalCommentsSortOrder { get;private set; }

        public bool PortalCommentsExpandView { get;private set; }

        public int PortalCommentsListSize { get;private set; }

        public bool PortalQuickViewEnabled { get;private set; }

        public string PortalQuickViewDataName { get;private set; }

        public string PortalQuickViewDisplayOnMouseEvent { get;private set; }

        /// <summary>
        /// Starts true, and LoadSettings replaces it only when the setting is present and
        /// non-empty, so a missing setting leaves text detection on.
        /// </summary>
        public bool PortalTextDetection { get; private set; } = true;

        /// <summary>
        /// LoadSettings sets this to false only for an exact "N", so a missing setting keeps it
        /// true.
        /// </summary>
        public bool PortalEnableSearchResultAutoRedirect { get; private set; } = true;

        public bool PortalReportEnableCustomColumns { get; private set; }

        public bool PortalReportAllowUserToCreateCustomColumns { get; private set; }

        public bool PortalReportEnableCustomCharts { get; private set; }

        public bool PortalReportAllowUserToCreateCustomCharts { get; private set; }

        /// <summary>
        /// Also has a public setter, so it can be changed after LoadSettings has run.
        /// </summary>
        public bool PortalReportAdvancedViewPaging { get; set; }

        /// <summary>
        /// Not read from a setting: LoadSettings builds it from the inherited data path.
        /// </summary>
        public string EFormAspxApplicationFilesPath { get; private set; }

        public bool EFormAspxPreviousFilesCleanUp { get; private set; }

        public string ReportsExportFormat { get; private set; } = "CSV";

        public int ReportsTopProcessesNumber { get; private set; }

        public int ReportsTopParticipantsNumber { get; private set; }

        public int ReportsTopRequestersNumber { get; private set; }

        public int ReportsTopUsersNumber { get; private set; }

        public string ReportsChartTemplatePath { get; private set; }

        public string ReportsChartServiceUrl { get; private set; }

        public string ReportsChartTemplateExtension { get; private set; }

        /// <summary>
        /// Follows the same rule as PortalTextDetection: it stays true unless a non-empty setting
        /// other than "Y" is present.
        /// </summary>
        public bool ReportsTextDetection { get; private set; } = true;

        #region New Distributed DataBase Source Flags

		// The DistributedDataBaseSourceMode value is the bit mask adding up all the sources used for the distributed database source (1+2+4+8+16+32+64+128+256+512+1024+2048):
		// 1 for home,      
		// 2 new request,   
		// 4 views,         
		// 8 requests,      
		// 16 actions,      
		// 32 assignments,  
		// 64 team,         
		// 128 delegations, 
		// 256 search,      
		// 512 follow up,   
		// 1024 statistics, 
		// 2048 RSS Portlet

        public bool PortalEnableDistributedDatabaseSourceHome
        {
			// True only when the inherited enable switch is on and bit 1 is set in the inherited
			// mode mask. For example, a mask of 5 (1+4) turns on Home and Views and leaves every
			// other area off, and any mask is ignored while the switch is off.
			get 
			{
               return  (this.ApplicationEnableDistributedDatabaseSource == true) &&
                   ((this.ApplicationDistributedDatabaseSourceMode & 0x1) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceHome

        public bool PortalEnableDistributedDatabaseSourceNewRequest
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x2) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceNewRequest

        public bool PortalEnableDistributedDatabaseSourceViews
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x4) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceViews

        public bool PortalEnableDistributedDatabaseSourceRequests
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x8) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceRequests

        /// <summary>
        /// 0x10 is 16. The hex masks follow the same powers of two as the list above, so a mask of
        /// 0x14 (20 = 4+16) enables Views and Actions.
        /// </summary>
        public bool PortalEnableDistributedDatabaseSourceActions
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x10) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceActions

        public bool PortalEnableDistributedDatabaseSourceAssignments
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x20) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceAssignments

        public bool PortalEnableDistributedDatabaseSourceTeam
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x40) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceTeam

        public bool PortalEnableDistributedDatabaseSourceDelegations
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x80) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceDelegations

        public bool PortalEnableDistributedDatabaseSourceSearch
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x100) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceSearch

        public bool PortalEnableDistributedDatabaseSourceFollowUp
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x200) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceFollowUp

        public bool PortalEnableDistributedDatabaseSourceStatistics
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x400) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceStatistics

        /// <summary>
        /// 0x800 is 2048, the highest bit checked, so in a mask above 4095 the bits beyond 2048 are
        /// read by no property.
        /// </summary>
        public bool PortalEnableDistributedDatabaseSourceRssPortlet
        {
            get
            {
                return (this.ApplicationEnableDistributedDatabaseSource == true) &&
                    ((this.ApplicationDistributedDatabaseSourceMode & 0x800) > 0);
            }
        }//public bool PortalEnableDistributedDatabaseSourceRssPortlet

        #endregion



        #endregion

        #region Constructors

        /// <summary>
        /// Settings load after the base constructor has run, because LoadSettings reads the
        /// inherited data path. The culture switch comes last because it needs PortalUniqueLanguage
        /// from those settings. UseGlobalResources takes whatever SwitchUiCulture returns, and is
        /// left untouched when no single language is configured.
        /// </summary>
        protected PortalPageController(Type resourceSourceType, Assembly assembly) : base(resourceSourceType, assembly, true)
        {
            this.LoadSettings();
            if (!String.IsNullOrEmpty(this.PortalUniqueLanguage))
            {
                this.UseGlobalResources = this.SwitchUiCulture(this.PortalUniqueLanguage);
            }
        }

        /// <summary>
        /// Same sequence as the other constructor, with the identity type also passed to the base.
        /// </summary>
        protected PortalPageController(Type resourceSourceType,Assembly assembly,Type currentUserIdentityType) : base(resourceSourceType, assembly, currentUserIdentityType, true)
        {
            this.LoadSettings();
            if (!String.IsNullOrEmpty(this.PortalUniqueLanguage))
            {
                this.UseGlobalResources = this.SwitchUiCulture(this.PortalUniqueLanguage);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Overwrites every property it covers on each call. Flags are true only for an exact,
        /// case-sensitive "Y", so a missing key, "y" or "Yes" gives false. Integer settings fall
        /// back to the default shown when missing or unparseable, while any parsed value, zero or
        /// negative included, is kept. Plain string settings stay null when their key is absent.
        /// </summary>
        protected void LoadSettings()
        {
            // Shared out target for every TryParse below. Each call overwrites it, so it holds a
            // meaningful value only for the line that just parsed.
            int configValue;

            this.PortalActivityOnClickAction = ConfigurationManager.AppSettings["PortalActivityOnClickAction"];
            this.PortalActivityOnCloseAction = ConfigurationManager.AppSettings["PortalActivityOnCloseAction"];
            this.PortalActivityOnCompleteRedirectToView = ConfigurationManager.AppSettings["PortalActivityOnCompleteRedirectToView"] == "Y";
            this.PortalDisplayAssignedTeamAction = ConfigurationManager.AppSettings["PortalDisplayAssignedTeamAction"] == "Y";
			this.PortalActivityCompleteInBackground = ConfigurationManager.AppSettings["PortalActivityCompleteInBackground"] == "Y";
            this.PortalCustomHeaderURL = ConfigurationManager.AppSettings["PortalCustomHeaderURL"];
            this.PortalDefaultProcessDataColumnSize = !Int32.TryParse(ConfigurationManager.AppSettings["PortalDefaultProcessDataColumnSize"], out configValue) ? 150 : configValue;
            this.PortalDisplayCodeNames = ConfigurationManager.AppSettings["PortalDisplayCodeNames"] == "Y";
			this.PortalReportAdvancedViewDefault = ConfigurationManager.AppSettings["PortalReportAdvancedViewDefault"] == "Y";
            // The property and key names differ here: the key spells out QuickMassApproval.
            this.PortalReportEnableQMA = ConfigurationManager.AppSettings["PortalReportEnableQuickMassApproval"] == "Y";
            this.PortalEnableCallingCard = ConfigurationManager.AppSettings["PortalEnableCallingCard"] == "Y";
            this.PortalDisplayName = ConfigurationManager.AppSettings["PortalDisplayName"];
            this.PortalEnableDelegation = ConfigurationManager.AppSettings["PortalEnableDelegation"] == "Y";
            this.PortalFilterProcessGroupByCategory = ConfigurationManager.AppSettings["PortalFilterProcessGroupByCategory"] == "Y";
            this.PortalHomePageDisplayMode = !Int32.TryParse(ConfigurationManager.AppSettings["PortalHomePageDisplayMode"], out configValue) ? 0 : configValue;
            // Example: "50" gives 50, while a missing key or "abc" gives 200.
            this.PortalHomePageListSize = !Int32.TryParse(ConfigurationManager.AppSettings["PortalHomePageListSize"], out configValue) ? 200 : configValue;
            this.PortalListPageCount = !Int32.TryParse(ConfigurationManager.AppSettings["PortalListPageCount"], out configValue) ? 10 : configValue;
            this.PortalListPageSize = !Int32.TryParse(ConfigurationManager.AppSettings["PortalListPageSize"], out configValue) ? 10 : configValue;
            this.PortalMaxListSize = !Int32.TryParse(ConfigurationManager.AppSettings["PortalMaxListSize"], out configValue) ? 1000 : configValue;
            this.PortalMaxMapToUsers = !Int32.TryParse(ConfigurationManager.AppSettings["PortalMaxMapToUsers"], out configValue) ? 100 : configValue;
            this.PortalNewRequestGroupByCategory = ConfigurationManager.AppSettings["PortalNewRequestGroupByCategory"];
            this.PortalPortletXslUrl = ConfigurationManager.AppSettings["PortalPortletXslUrl"];
            this.PortalProcessStartAction = ConfigurationManager.AppSettings["PortalProcessStartAction"];
            this.PortalProcessStartConfirmation = ConfigurationManager.AppSettings["PortalProcessStartConfirmation"] == "Y";
            this.PortalUniqueLanguage = ConfigurationManager.AppSettings["PortalUniqueLanguage"];
            // The key starts with a lowercase letter, unlike the property name.
            this.RemoteLaunchTemporaryFilePath = ConfigurationManager.AppSettings["remoteLaunchTemporaryFilePath"];
            this.PortalFrameSetHeight = ConfigurationManager.AppSettings["PortalFrameSetHeight"];
            this.PortalHideRequestFormActionsBySomeoneElse = ConfigurationManager.AppSettings["PortalHideRequestFormActionsBySomeoneElse"]=="Y";
            this.PortalEnableComments = ConfigurationManager.AppSettings["PortalEnableComments"] == "Y";
            this.PortalDashboardAutoRefreshInterval = !Int32.TryParse(ConfigurationManager.AppSettings["PortalDashboardAutoRefreshInterval"], out configValue) ? 0 : configValue;
            this.PortalCommentsRefreshFrequency = !Int32.TryParse(ConfigurationManager.AppSettings["PortalCommentsRefreshFrequency"], out configValue) ? 300000 : configValue;
            this.PortalCommentsPopUpWidth = !Int32.TryParse(ConfigurationManager.AppSettings["PortalCommentsPopUpWidth"], out configValue) ? 380 : configValue;
            this.PortalCommentsPopUpHeight = !Int32.TryParse(ConfigurationManager.AppSettings["PortalCommentsPopUpHeight"], out configValue) ? 550 : configValue;
            // Empty and missing values both fall back to "DATE_POST". The key is read twice, once
            // to test it and once to assign it.
            this.PortalCommentsSortBy = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommentsSortBy"]) ? ConfigurationManager.AppSettings["PortalCommentsSortBy"] : "DATE_POST";
            this.PortalCommentsSortOrder = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommentsSortOrder"]) ? ConfigurationManager.AppSettings["PortalCommentsSortOrder"] : "ASC";
            this.PortalCommentsExpandView = ConfigurationManager.AppSettings["PortalCommentsExpandView"] == "Y";
            this.PortalCommentsListSize = !Int32.TryParse(ConfigurationManager.AppSettings["PortalCommentsListSize"], out configValue) ? 25 : configValue;
            this.PortalQuickViewEnabled = ConfigurationManager.AppSettings["PortalQuickViewEnabled"] == "Y";
            this.PortalQuickViewDataName = ConfigurationManager.AppSettings["PortalQuickViewDataName"];
            this.PortalQuickViewDisplayOnMouseEvent = ConfigurationManager.AppSettings["PortalQuickViewDisplayOnMouseEvent"];
			
			// Only a non-empty setting replaces the initializer's true. Once one is present, any
			// value other than "Y" turns detection off.
			if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalTextDetection"]))
				this.PortalTextDetection = ConfigurationManager.AppSettings["PortalTextDetection"] == "Y";

            // The test is inverted: only an exact "N" disables the redirect, so a missing key or
            // any other value gives true.
            this.PortalEnableSearchResultAutoRedirect = ConfigurationManager.AppSettings["PortalEnableSearchResultAutoRedirect"] != "N";

            this.PortalReportEnableCustomColumns = ConfigurationManager.AppSettings["PortalReportEnableCustomColumns"] == "Y";
            this.PortalReportAllowUserToCreateCustomColumns = ConfigurationManager.AppSettings["PortalReportAllowUserToCreateCustomColumns"] == "Y";
            
            this.PortalReportEnableCustomCharts = ConfigurationManager.AppSettings["PortalReportEnableCustomCharts"] == "Y";
            this.PortalReportAllowUserToCreateCustomCharts = ConfigurationManager.AppSettings["PortalReportAllowUserToCreateCustomCharts"] == "Y";

            this.PortalReportAdvancedViewPaging = ConfigurationManager.AppSettings["PortalReportAdvancedViewPaging"] == "Y";

            // Built from the inherited data path plus a fixed subfolder, not from a setting.
            this.EFormAspxApplicationFilesPath = this.ApplicationDataPath + "\\Files\\EFormAspx";
            this.EFormAspxPreviousFilesCleanUp = ConfigurationManager.AppSettings["EFormAspxPreviousFilesCleanUp"] == "Y";

            this.ReportsExportFormat = ConfigurationManager.AppSettings["ReportsExportFormat"];
            this.ReportsTopParticipantsNumber = !Int32.TryParse(ConfigurationManager.AppSettings["ReportsTopParticipantsNumber"], out configValue) ? 100 : configValue;
            this.ReportsTopRequestersNumber = !Int32.TryParse(ConfigurationManager.AppSettings["ReportsTopRequestersNumber"], out configValue) ? 100 : configValue;
            this.ReportsTopUsersNumber = !Int32.TryParse(ConfigurationManager.AppSettings["ReportsTopUsersNumber"], out configValue) ? 100 : configValue;
            this.ReportsTopProcessesNumber = !Int32.TryParse(ConfigurationManager.AppSettings["ReportsTopProcessesNumber"], out configValue) ? 100 : configValue;
            // Each chart setting falls back to its class constant when null or empty, so an empty
            // value in configuration behaves like a missing one.
            this.ReportsChartTemplatePath = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ReportsChartTemplatePath"]) ? ConfigurationManager.AppSettings["ReportsChartTemplatePath"] : PortalPageController.TemplatePath;
            this.ReportsChartTemplateExtension = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ReportsChartTemplateExtension"]) ? ConfigurationManager.AppSettings["ReportsChartTemplateExtension"] : PortalPageController.TemplateExtension;
            this.ReportsChartServiceUrl = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ReportsChartServiceUrl"]) ? ConfigurationManager.AppSettings["ReportsChartServiceUrl"] : PortalPageController.ChartUrl;

            // Uses the same presence check as PortalTextDetection, so the value stays true when
            // the key is absent or empty.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["ReportsTextDetection"]))
                this.ReportsTextDetection = ConfigurationManager.AppSettings["ReportsTextDetection"] == "Y";
        }

        /// <summary>
        /// Writes a paging cell that shows one set of PortalListPageCount page numbers containing
        /// currentPage, with &lt;&lt; and &gt;&gt; links to the neighbouring sets. Each link calls
        /// the client-side page function with the form element, the target page, the form's
        /// ABSOLUTE_PAGE field and the query.
        /// </summary>
        public void Paging(string query,int currentPage,int pagesNumber,string formId="FORM_FILTER")
        {
            int displayPagesBySet=this.PortalListPageCount;
            int rest;
            // Computes the 1-based set that holds currentPage, i.e. the ceiling of currentPage /
            // displayPagesBySet. The double quotient minus the integer quotient is zero only for
            // exact multiples. With 10 per set, page 20 gives 2.0 - 2 = 0, so set 2; page 13 gives
            // 1.3 - 1 = 0.3, so set 1 + 1 = 2.
            int currentSet=((double)currentPage/displayPagesBySet)-Math.DivRem(currentPage,displayPagesBySet,out rest)==0 ? Convert.ToInt32(Math.DivRem(currentPage,displayPagesBySet,out rest)) : Convert.ToInt32(Math.DivRem(currentPage,displayPagesBySet,out rest)+1);

            // Set 2 with 10 per set starts at 11 and ends at 20, or at pagesNumber when fewer
            // pages exist, for example 15.
            int startPage=(currentSet*displayPagesBySet)-(displayPagesBySet-1);
            int endPage=(currentSet*displayPagesBySet)<pagesNumber ? (currentSet*displayPagesBySet) : pagesNumber;

            // Both values are encoded before they are placed inside single-quoted JavaScript
            // within the double-quoted href attribute.
            formId=EncodeScriptArgument(formId);
            query=EncodeScriptArgument(query);

            this.Write("<td class=\"Paging\">",false);
            this.Write(String.Concat("<span class=\"Label\">",this.GetLabel("PagesListHeaderPaging")),false);
            this.Write("<span class=\"Label\">",false);

            // The << link targets the last page of the previous set, for example page 10 when the
            // set starts at 11. It is not written for the first set.
            if(startPage!=1)
            {
                this.Write("<a class=\"Link\" href=\"javascript:{page(document.getElementById('"+formId+"'),"+(startPage-1)+",document.getElementById('"+formId+"').ABSOLUTE_PAGE,'"+query+"');}\"><<</a>",false);
            }

            for(int page=startPage;page<=endPage;page++)
            {
                // The current page is written as plain text rather than as a link.
                if(page==currentPage)
                {
                    this.Write(String.Concat("<span class=\"Page\">",page.ToString(),"</span>"),false);
                }
                else
                {
                    this.Write("<a class=\"Link\" href=\"javascript:{page(document.getElementById('"+formId+"')," + page.ToString() + ",document.getElementById('" + formId + "').ABSOLUTE_PAGE,'" + query +"');}\">" + page.ToString() + "</a>",false);
                }
            }

            // The >> link targets the first page of the next set, for example 21 after a set
            // ending at 20. It is omitted when the set already reaches pagesNumber.
            if(endPage!=pagesNumber)
            {
                this.Write("<a class=\"Link\" href=\"javascript:{page(document.getElementById('"+formId+"'),"+(endPage+1)+",document.getElementById('"+formId+"').ABSOLUTE_PAGE,'"+query+"');}\">>></a>",false);
            }

            this.Write("</span></td>");
        }

        /// <summary>
        /// Rounds up to whole pages: 25 rows at 10 per page gives 3, and 0 rows gives 0. A null
        /// pageSize uses the current PortalListPageSize.
        /// </summary>
        public int CountPages(int numberOfRows,int? pageSize=null)
        {
            int pageSizeTmp=(int)(pageSize==null?this.PortalListPageSize:pageSize);

            return (int)Math.Ceiling((double)numberOfRows/(double)pageSizeTmp);
        }

        /// <summary>
        /// Encodes in the reverse of the order the browser reads a javascript: href. The browser
        /// HTML-decodes the attribute, then percent-decodes the URL, then parses the JavaScript
        /// string. So the value is first JavaScript-string-encoded, then its percent signs become
        /// %25 so they survive URL decoding, and finally the result is HTML-attribute-encoded.
        /// </summary>
        private static string EncodeScriptArgument(string value)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value).Replace("%","%25"));
        }
        #endregion
    }
}
