namespace Selnotec.Workflow.Web.UI.Portal {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Resources;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    internal partial class Resource {
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à document.Form.&lt;#=GetUniqueID()#&gt;.submit();.
        /// </summary>
        internal static string GroupSelectMainPanelBodyFormSelected {
            get {
                // This value is script source rather than display text. A translation that changes
                // its syntax or the template expression breaks the form submission wherever the
                // string is emitted.
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Participant:.
        /// </summary>
        internal static string GroupSelectMainPanelParticipant {
            get {
                // The key string must match the .resx entry exactly. Renaming the property does
                // not rename the key, and GetString returns null for a key that no culture in the
                // fallback chain defines.
                return ResourceManager.GetString("GroupSelectMainPanelParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Portal Group Select.
        /// </summary>
        internal static string GroupSelectPageTitle {
            get {
                return ResourceManager.GetString("GroupSelectPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logout.
        /// </summary>
        internal static string HeaderPortalLogout {
            get {
                return ResourceManager.GetString("HeaderPortalLogout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Teams follow up.
        /// </summary>
        internal static string HeaderPortalMenuActionFollowUpToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuActionFollowUpToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ACTIONS.
        /// </summary>
        internal static string HeaderPortalMenuActions {
            get {
                return ResourceManager.GetString("HeaderPortalMenuActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ADMIN.
        /// </summary>
        internal static string HeaderPortalMenuAdmin {
            get {
                return ResourceManager.GetString("HeaderPortalMenuAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À FAIRE.
        /// </summary>
        internal static string HeaderPortalMenuAssignments {
            get {
                return ResourceManager.GetString("HeaderPortalMenuAssignments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à COMMENTAIRES.
        /// </summary>
        internal static string HeaderPortalMenuComments {
            get {
                return ResourceManager.GetString("HeaderPortalMenuComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Process comments.
        /// </summary>
        internal static string HeaderPortalMenuCommentsToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuCommentsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DÉLÉGATION.
        /// </summary>
        internal static string HeaderPortalMenuDelegations {
            get {
                return ResourceManager.GetString("HeaderPortalMenuDelegations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SUIVIS.
        /// </summary>
        internal static string HeaderPortalMenuFollowUp {
            get {
                return ResourceManager.GetString("HeaderPortalMenuFollowUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SUIVI GRAPHIQUE.
        /// </summary>
        internal static string HeaderPortalMenuGraphicFollowUp {
            get {
                return ResourceManager.GetString("HeaderPortalMenuGraphicFollowUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Graphic visualization of the processes tracking.
        /// </summary>
        internal static string HeaderPortalMenuGraphicFollowUpToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuGraphicFollowUpToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AIDE.
        /// </summary>
        internal static string HeaderPortalMenuHelp {
            get {
                return ResourceManager.GetString("HeaderPortalMenuHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Detailed help for each Portal operation.
        /// </summary>
        internal static string HeaderPortalMenuHelpToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuHelpToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ACCUEIL.
        /// </summary>
        internal static string HeaderPortalMenuHome {
            get {
                return ResourceManager.GetString("HeaderPortalMenuHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Homepage with overview of the last requests launched and the Portal menu.
        /// </summary>
        internal static string HeaderPortalMenuHomeToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuHomeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New requests.
        /// </summary>
        internal static string HeaderPortalMenuNewRequest {
            get {
                return ResourceManager.GetString("HeaderPortalMenuNewRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Request data.
        /// </summary>
        internal static string HeaderPortalMenuRequestData {
            get {
                return ResourceManager.GetString("HeaderPortalMenuRequestData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Management of request datas.
        /// </summary>
        internal static string HeaderPortalMenuRequestDataToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuRequestDataToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Requests follow Up.
        /// </summary>
        internal static string HeaderPortalMenuRequestFollowUpToolTip {
            get {
                return ResourceManager.GetString("HeaderPortalMenuRequestFollowUpToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à REQUÊTES.
        /// </summary>
        internal static string HeaderPortalMenuRequests {
            get {
                return ResourceManager.GetString("HeaderPortalMenuRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RECHERCHE RAPIDE.
        /// </summary>
        internal static string HeaderPortalMenuSearch {
            get {
                return ResourceManager.GetString("HeaderPortalMenuSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à STATISTIQUES.
        /// </summary>
        internal static string HeaderPortalMenuStatistics {
            get {
                return ResourceManager.GetString("HeaderPortalMenuStatistics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ÉQUIPE.
        /// </summary>
        internal static string HeaderPortalMenuTeam {
            get {
                return ResourceManager.GetString("HeaderPortalMenuTeam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VUES.
        /// </summary>
        internal static string HeaderPortalMenuViews {
            get {
                return ResourceManager.GetString("HeaderPortalMenuViews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à FILTRE:.
        /// </summary>
        internal static string HeaderPortalProcessFilterTitle {
            get {
                return ResourceManager.GetString("HeaderPortalProcessFilterTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;Tous les processus&gt;.
        /// </summary>
        internal static string HeaderPortalProcessSelectDefault {
            get {
                // The neutral value includes angle brackets. If it is written into markup without
                // HTML encoding, the browser reads it as a tag and hides it.
                return ResourceManager.GetString("HeaderPortalProcessSelectDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;Autres&gt;.
        /// </summary>
        internal static string HeaderPortalProcessSelectOthers {
            get {
                // The neutral value also includes angle brackets, so it needs HTML encoding
                // wherever it is written into markup.
                return ResourceManager.GetString("HeaderPortalProcessSelectOthers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Numéro de requête.
        /// </summary>
        internal static string HeaderPortalQuickSearchTypeOptionRequestNumber {
            get {
                return ResourceManager.GetString("HeaderPortalQuickSearchTypeOptionRequestNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TYPE:.
        /// </summary>
        internal static string HeaderPortalQuickSearchTypeTitle {
            get {
                return ResourceManager.GetString("HeaderPortalQuickSearchTypeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VALEUR:.
        /// </summary>
        internal static string HeaderPortalQuickSearchValueTitle {
            get {
                return ResourceManager.GetString("HeaderPortalQuickSearchValueTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Workflow Portal.
        /// </summary>
        internal static string HeaderPortalTitleWorkflowPortal {
            get {
                return ResourceManager.GetString("HeaderPortalTitleWorkflowPortal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateur:.
        /// </summary>
        internal static string HeaderPortalUser {
            get {
                return ResourceManager.GetString("HeaderPortalUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Request.
        /// </summary>
        internal static string HelperAddRSSChannelCategoryRequest {
            get {
                return ResourceManager.GetString("HelperAddRSSChannelCategoryRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}d left ({1} pending days).
        /// </summary>
        internal static string HelperDisplayActivityDateLimitDays {
            get {
                // Composite format with two items: {0} is the days left and {1} the pending days.
                // For example, Format(value, 3, 7) gives "3d left (7 pending days)" in the neutral
                // text. A translation must keep both items, or String.Format throws
                // FormatException when an index is missing from the arguments.
                return ResourceManager.GetString("HelperDisplayActivityDateLimitDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}d overdue ({1} late days).
        /// </summary>
        internal static string HelperDisplayActivityDateLimitDaysPastDue {
            get {
                // Same two-item shape as the days-left text, but for the overdue case.
                // Format(value, 2, 2) gives "2d overdue (2 late days)". Keep {0} and {1} in every
                // culture.
                return ResourceManager.GetString("HelperDisplayActivityDateLimitDaysPastDue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}d left..
        /// </summary>
        internal static string HelperDisplayActivityDateLimitRemaining {
            get {
                // Takes only {0}. Passing extra arguments is harmless, but a translation that adds
                // {1} would throw when only one argument is supplied.
                return ResourceManager.GetString("HelperDisplayActivityDateLimitRemaining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible d&apos;obtenir le nom et (ou) la quantité de données du recordset..
        /// </summary>
        internal static string HelperDownloadCreateFileStreamErrorMissingDatanameOrParamName {
            get {
                return ResourceManager.GetString("HelperDownloadCreateFileStreamErrorMissingDatanameOrParamName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The file has not been found!.
        /// </summary>
        internal static string HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound {
            get {
                return ResourceManager.GetString("HelperDownloadCreateFileStreamErrorTheFileHasNotBeenFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An error was detected!.
        /// </summary>
        internal static string HelperDownloadCreateFileStreamErrorTitleError {
            get {
                return ResourceManager.GetString("HelperDownloadCreateFileStreamErrorTitleError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancelled.
        /// </summary>
        internal static string HelperGetStateInfosClosedCancelled {
            get {
                return ResourceManager.GetString("HelperGetStateInfosClosedCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Completed.
        /// </summary>
        internal static string HelperGetStateInfosClosedCompleted {
            get {
                return ResourceManager.GetString("HelperGetStateInfosClosedCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Not started.
        /// </summary>
        internal static string HelperGetStateInfosNotStarted {
            get {
                return ResourceManager.GetString("HelperGetStateInfosNotStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à In progress.
        /// </summary>
        internal static string HelperGetStateInfosOpen {
            get {
                return ResourceManager.GetString("HelperGetStateInfosOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Overdue.
        /// </summary>
        internal static string HelperGetStateInfosOpenTimedOut {
            get {
                return ResourceManager.GetString("HelperGetStateInfosOpenTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionTeamToDo {
            get {
                // The neutral text is only an ellipsis. Every HelperSyndicGetRecordset* entry
                // below has the same neutral value, so two different keys can render identically
                // until a culture supplies distinct text.
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionTeamToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToAffect {
            get {
                // The neutral value is an ellipsis, as for the other HelperSyndicGetRecordset*
                // keys. A missing culture entry falls back to it rather than to null.
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToAffect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToAffectOverdue {
            get {
                // The overdue variant pairs with HelperSyndicGetRecordsetActionToAffect. The two
                // keys are separate, so each culture must translate both.
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToAffectOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToDo {
            get {
                // The neutral value is an ellipsis. Its overdue counterpart is
                // HelperSyndicGetRecordsetActionToDoOverdue.
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToDoOverdue {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToDoOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToFollow {
            get {
                // The neutral value is an ellipsis. Its overdue counterpart is
                // HelperSyndicGetRecordsetActionToFollowOverdue.
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToFollow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetActionToFollowOverdue {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetActionToFollowOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetOngoingRequests {
            get {
                // The neutral value is an ellipsis. Its overdue counterpart is
                // HelperSyndicGetRecordsetOngoingRequestsOverdue.
                return ResourceManager.GetString("HelperSyndicGetRecordsetOngoingRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetOngoingRequestsOverdue {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetOngoingRequestsOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetOverdueActionTeamToDo {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetOverdueActionTeamToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetRequestClosed {
            get {
                // The neutral value is an ellipsis. Its overdue counterpart is
                // HelperSyndicGetRecordsetRequestClosedOverdue.
                return ResourceManager.GetString("HelperSyndicGetRecordsetRequestClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetRequestClosedOverdue {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetRequestClosedOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetRequestToFollow {
            get {
                // The neutral value is an ellipsis. Its overdue counterpart is
                // HelperSyndicGetRecordsetRequestToFollowOverdue.
                return ResourceManager.GetString("HelperSyndicGetRecordsetRequestToFollow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ...
        /// </summary>
        internal static string HelperSyndicGetRecordsetRequestToFollowOverdue {
            get {
                return ResourceManager.GetString("HelperSyndicGetRecordsetRequestToFollowOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clickable link.
        /// </summary>
        internal static string HelperWinHelpClickLink {
            get {
                return ResourceManager.GetString("HelperWinHelpClickLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Close.
        /// </summary>
        internal static string HelperWinHelpClose {
            get {
                return ResourceManager.GetString("HelperWinHelpClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Email.
        /// </summary>
        internal static string HelperWinHelpEmail {
            get {
                return ResourceManager.GetString("HelperWinHelpEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Graphical.
        /// </summary>
        internal static string HelperWinHelpGraphical {
            get {
                return ResourceManager.GetString("HelperWinHelpGraphical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Help.
        /// </summary>
        internal static string HelperWinHelpHelp {
            get {
                return ResourceManager.GetString("HelperWinHelpHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Link.
        /// </summary>
        internal static string HelperWinHelpLink {
            get {
                return ResourceManager.GetString("HelperWinHelpLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Test mode.
        /// </summary>
        internal static string HelperWinHelpTestMode {
            get {
                return ResourceManager.GetString("HelperWinHelpTestMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enlarge fonts.
        /// </summary>
        internal static string HelperWinHelpZoomIn {
            get {
                return ResourceManager.GetString("HelperWinHelpZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reduce fonts.
        /// </summary>
        internal static string HelperWinHelpZoomOut {
            get {
                return ResourceManager.GetString("HelperWinHelpZoomOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion of each process state: In progress, Completed, Cancelled, Deleted.
        /// </summary>
        internal static string HomeByProcessDescription {
            get {
                return ResourceManager.GetString("HomeByProcessDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Management of processes.
        /// </summary>
        internal static string HomeByProcessTitle {
            get {
                return ResourceManager.GetString("HomeByProcessTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatic remote control disabled.
        /// </summary>
        internal static string HomeDashboardHeaderIconAutoRefreshDisabledDD {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconAutoRefreshDisabledDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable auto refresh.
        /// </summary>
        internal static string HomeDashboardHeaderIconAutoRefreshDisabledNAV {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconAutoRefreshDisabledNAV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatic remote control disabled.
        /// </summary>
        internal static string HomeDashboardHeaderIconAutoRefreshDisabledQA {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconAutoRefreshDisabledQA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Close [Process]....
        /// </summary>
        internal static string HomeDashboardHeaderIconClose {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Disable auto refresh.
        /// </summary>
        internal static string HomeDashboardHeaderIconDisableAutoRefresh {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconDisableAutoRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable auto refresh.
        /// </summary>
        internal static string HomeDashboardHeaderIconEnableAutoRefresh {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconEnableAutoRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fullscreen.
        /// </summary>
        internal static string HomeDashboardHeaderIconFullscreen {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconFullscreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refresh.
        /// </summary>
        internal static string HomeDashboardHeaderIconRefresh {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Manual remote control disabled.
        /// </summary>
        internal static string HomeDashboardHeaderIconRefreshDisabledDD {
            get {
                return ResourceManager.GetString("HomeDashboardHeaderIconRefreshDisabledDD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion of request datas.
        /// </summary>
        internal static string HomeDataDescription {
            get {
                return ResourceManager.GetString("HomeDataDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Request data.
        /// </summary>
        internal static string HomeDataTitle {
            get {
                return ResourceManager.GetString("HomeDataTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Management wit the search, show, delete functions.
        /// </summary>
        internal static string HomeGeneralDescription {
            get {
                return ResourceManager.GetString("HomeGeneralDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à General page.
        /// </summary>
        internal static string HomeGeneralTitle {
            get {
                return ResourceManager.GetString("HomeGeneralTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à view and manage different types of Reports.
        /// </summary>
        internal static string HomeHeaderExtraTitle {
            get {
                return ResourceManager.GetString("HomeHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dashboard (previously &quot;Statistics&quot;)allows you to visualize and monitor key figures.
        /// </summary>
        internal static string HomeHeaderTitle {
            get {
                return ResourceManager.GetString("HomeHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Welcometo Portal.
        /// </summary>
        internal static string HomePageTitle {
            get {
                return ResourceManager.GetString("HomePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want to move this file to the archive?.
        /// </summary>
        internal static string HomePortalArchiveSiteRedirectFileConfirmMessage {
            get {
                return ResourceManager.GetString("HomePortalArchiveSiteRedirectFileConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want to move this request to the archive?.
        /// </summary>
        internal static string HomePortalArchiveSiteRedirectRequestConfirmMessage {
            get {
                return ResourceManager.GetString("HomePortalArchiveSiteRedirectRequestConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Favorites.
        /// </summary>
        internal static string HomePortalListFavoriteDescription {
            get {
                return ResourceManager.GetString("HomePortalListFavoriteDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Favorites.
        /// </summary>
        internal static string HomePortalListFavorites {
            get {
                return ResourceManager.GetString("HomePortalListFavorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Go to ($0).
        /// </summary>
        internal static string HomePortalListGoToView {
            get {
                return ResourceManager.GetString("HomePortalListGoToView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Proceed.
        /// </summary>
        internal static string HomePortalListLaunchNewRequest {
            get {
                return ResourceManager.GetString("HomePortalListLaunchNewRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show Help.
        /// </summary>
        internal static string HomePortalListLinkShowHelp {
            get {
                return ResourceManager.GetString("HomePortalListLinkShowHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New requests.
        /// </summary>
        internal static string HomePortalListNewRequest {
            get {
                return ResourceManager.GetString("HomePortalListNewRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please select a new request to proceed.
        /// </summary>
        internal static string HomePortalListSelectNewRequestToLaunch {
            get {
                return ResourceManager.GetString("HomePortalListSelectNewRequestToLaunch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want to run this request?.
        /// </summary>
        internal static string HomePortalRunProcessConfirmMessage {
            get {
                return ResourceManager.GetString("HomePortalRunProcessConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Save Dashboard as a view.
        /// </summary>
        internal static string HomePortalSaveHomeAsView {
            get {
                return ResourceManager.GetString("HomePortalSaveHomeAsView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à at.
        /// </summary>
        internal static string HomePortalSubTitleAt {
            get {
                return ResourceManager.GetString("HomePortalSubTitleAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are connected with a developer license, please note that you have some limitations :.
        /// </summary>
        internal static string HomePortalSubTitleDeveloperLicense {
            get {
                return ResourceManager.GetString("HomePortalSubTitleDeveloperLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You remain connected for
        ///                     .
        /// </summary>
        internal static string HomePortalSubTitleText1 {
            get {
                // The neutral text ends with a line break and padding spaces taken from the
                // resource file. Anything concatenated after it, such as the remaining minutes and
                // HomePortalSubTitleText2, inherits that whitespace.
                return ResourceManager.GetString("HomePortalSubTitleText1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à minutes.
        /// </summary>
        internal static string HomePortalSubTitleText2 {
            get {
                return ResourceManager.GetString("HomePortalSubTitleText2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are connected in trial  mode until the .
        /// </summary>
        internal static string HomePortalSubTitleTrialPeriod {
            get {
                // The neutral text ends with a trailing space ahead of the date that follows.
                // Trimming it in a translation would join the words to the date.
                return ResourceManager.GetString("HomePortalSubTitleTrialPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à  Your last visit was on.
        /// </summary>
        internal static string HomePortalSubTitleYourLastVisit {
            get {
                // The neutral text begins with a space so that it can follow preceding text
                // directly. Keep that leading space when editing.
                return ResourceManager.GetString("HomePortalSubTitleYourLastVisit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Welcome.
        /// </summary>
        internal static string HomePortalTitleWelcome {
            get {
                return ResourceManager.GetString("HomePortalTitleWelcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion of reports.
        /// </summary>
        internal static string HomeReportsDescription {
            get {
                return ResourceManager.GetString("HomeReportsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reports.
        /// </summary>
        internal static string HomeReportsTitle {
            get {
                return ResourceManager.GetString("HomeReportsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancel.
        /// </summary>
        internal static string HomeViewCancel {
            get {
                return ResourceManager.GetString("HomeViewCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        internal static string HomeViewDesc {
            get {
                return ResourceManager.GetString("HomeViewDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show Home for this view.
        /// </summary>
        internal static string HomeViewDisplayHome {
            get {
                return ResourceManager.GetString("HomeViewDisplayHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name.
        /// </summary>
        internal static string HomeViewName {
            get {
                return ResourceManager.GetString("HomeViewName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Save.
        /// </summary>
        internal static string HomeViewSaveButton {
            get {
                return ResourceManager.GetString("HomeViewSaveButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as default for this view or create new.
        /// </summary>
        internal static string HomeViewSetAsDefault {
            get {
                return ResourceManager.GetString("HomeViewSetAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import impossible since the process is not loaded.
        /// </summary>
        internal static string ImportViewErrorNonExistingProcess {
            get {
                return ResourceManager.GetString("ImportViewErrorNonExistingProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select a CSV or XML type file!.
        /// </summary>
        internal static string ImportViewFileProblem {
            get {
                // The neutral texts of this message and ImportViewFileRequiredError name the
                // accepted import formats as CSV and XML. Keep them in step with the formats the
                // import code accepts.
                return ResourceManager.GetString("ImportViewFileProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select the data file .CSV or .XML.
        /// </summary>
        internal static string ImportViewFileRequiredError {
            get {
                return ResourceManager.GetString("ImportViewFileRequiredError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imp.
        /// </summary>
        internal static string ImportViewImportButtonLabel {
            get {
                return ResourceManager.GetString("ImportViewImportButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import error!.
        /// </summary>
        internal static string ImportViewImportProblem {
            get {
                return ResourceManager.GetString("ImportViewImportProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Loading...
        /// </summary>
        internal static string ImportViewLoadingLabel {
            get {
                return ResourceManager.GetString("ImportViewLoadingLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import completed successfully!.
        /// </summary>
        internal static string ImportViewSuccess {
            get {
                return ResourceManager.GetString("ImportViewSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please check the destination folder for warning messages..
        /// </summary>
        internal static string ImportViewSuccessErrorParticipant {
            get {
                return ResourceManager.GetString("ImportViewSuccessErrorParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select the data .XML file!.
        /// </summary>
        internal static string ImportViewXmlFileRequiredError {
            get {
                // The neutral text of this message names XML only, unlike the CSV-or-XML messages
                // above.
                return ResourceManager.GetString("ImportViewXmlFileRequiredError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid license!.
        /// </summary>
        internal static string InvalidLicence {
            get {
                return ResourceManager.GetString("InvalidLicence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want to delete this request?.
        /// </summary>
        internal static string JavaScriptPromptConfirmDeletion {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Advanced pack license enable.
        /// </summary>
        internal static string LicenseAdv001 {
            get {
                return ResourceManager.GetString("LicenseAdv001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archive plugin license enable.
        /// </summary>
        internal static string LicenseArc001 {
            get {
                return ResourceManager.GetString("LicenseArc001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A last update is necessary. Please check your licences.
        /// </summary>
        internal static string LicenseErrorDescription {
            get {
                return ResourceManager.GetString("LicenseErrorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Important: Storage or security services are not working. All service might stop working incorrectly.
        /// </summary>
        internal static string LicenseErrorDescriptionDetail {
            get {
                return ResourceManager.GetString("LicenseErrorDescriptionDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You license need an update or is invalid!.
        /// </summary>
        internal static string LicenseErrorTitle {
            get {
                return ResourceManager.GetString("LicenseErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Free version: no license
        ///No support
        ///Limited to 2 users.
        /// </summary>
        internal static string LicenseFreeNoSupport {
            get {
                // The value spans several lines, separated by the line breaks stored in the
                // resource. Rendering it in HTML collapses those breaks unless the caller converts
                // them.
                return ResourceManager.GetString("LicenseFreeNoSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Designer license enable.
        /// </summary>
        internal static string LicenseOne001 {
            get {
                return ResourceManager.GetString("LicenseOne001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Business Rules license enable.
        /// </summary>
        internal static string LicenseOne002 {
            get {
                return ResourceManager.GetString("LicenseOne002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid operation.
        /// </summary>
        internal static string LicenseOperationInvalid {
            get {
                return ResourceManager.GetString("LicenseOperationInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Standard license enable.
        /// </summary>
        internal static string LicenseStd001 {
            get {
                return ResourceManager.GetString("LicenseStd001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Granted usage.
        /// </summary>
        internal static string LicenseStd002 {
            get {
                return ResourceManager.GetString("LicenseStd002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à License expiry on :.
        /// </summary>
        internal static string LicenseStd003 {
            get {
                return ResourceManager.GetString("LicenseStd003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Warning: License expired.
        /// </summary>
        internal static string LicenseStd004 {
            get {
                return ResourceManager.GetString("LicenseStd004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A support upgrade license is required.
        /// </summary>
        internal static string LicenseStd005 {
            get {
                return ResourceManager.GetString("LicenseStd005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Warning: Usage limit expired.
        /// </summary>
        internal static string LicenseStd006 {
            get {
                return ResourceManager.GetString("LicenseStd006", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From {0}, you do not have usages granted in your license.
        /// </summary>
        internal static string LicenseStd007 {
            get {
                // Takes {0}, which is the date from which no usage is granted. A translation must
                // keep the placeholder.
                return ResourceManager.GetString("LicenseStd007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User account {0} use granted.
        /// </summary>
        internal static string LicenseUsr001 {
            get {
                // Takes {0}, which is the user account. A translation must keep the placeholder.
                return ResourceManager.GetString("LicenseUsr001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Usage for an indeterminate number of user accounts.
        /// </summary>
        internal static string LicenseUsr002 {
            get {
                return ResourceManager.GetString("LicenseUsr002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} user account(s) use granted.
        /// </summary>
        internal static string LicenseUsr003 {
            get {
                // Takes {0}, which is the number of accounts. For example, Format(value, 25) gives
                // "25 user account(s) use granted".
                return ResourceManager.GetString("LicenseUsr003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à projectManage_InstanceList.
        /// </summary>
        internal static string MANAGE_INSTANCE_LIST {
            get {
                // The neutral value reads as an identifier rather than as prose. Changing it in a
                // culture changes whatever the caller uses it for.
                return ResourceManager.GetString("MANAGE_INSTANCE_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New research.
        /// </summary>
        internal static string ManageInstancePagesListManageInstanceNewSearch {
            get {
                return ResourceManager.GetString("ManageInstancePagesListManageInstanceNewSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Follow Up &lt;&lt; Request &gt;&gt;.
        /// </summary>
        internal static string ManageInstancePagesShowManageInstanceFormFollowUp {
            get {
                // The neutral value contains "<<" and ">>", which need HTML encoding when written
                // into markup.
                return ResourceManager.GetString("ManageInstancePagesShowManageInstanceFormFollowUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No request found.
        /// </summary>
        internal static string NewRequestListPagesShowListRequestsFound_0 {
            get {
                // This is one of three count variants: _0 for zero, _1 for one and _N for more.
                // Only _N has a placeholder, so the caller has to pick the key by count.
                return ResourceManager.GetString("NewRequestListPagesShowListRequestsFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1 request found.
        /// </summary>
        internal static string NewRequestListPagesShowListRequestsFound_1 {
            get {
                return ResourceManager.GetString("NewRequestListPagesShowListRequestsFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} requests found.
        /// </summary>
        internal static string NewRequestListPagesShowListRequestsFound_N {
            get {
                // Takes {0}, which is the count. For example, Format(value, 12) gives "12 requests
                // found". Use it only for counts not covered by _0 and _1.
                return ResourceManager.GetString("NewRequestListPagesShowListRequestsFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page.
        /// </summary>
        internal static string PagesListHeaderPaging {
            get {
                return ResourceManager.GetString("PagesListHeaderPaging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions.
        /// </summary>
        internal static string PagesPortalMenuActions {
            get {
                return ResourceManager.GetString("PagesPortalMenuActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Team.
        /// </summary>
        internal static string PagesPortalMenuTeam {
            get {
                return ResourceManager.GetString("PagesPortalMenuTeam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Portal.
        /// </summary>
        internal static string PageTitle {
            get {
                return ResourceManager.GetString("PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do a research.
        /// </summary>
        internal static string PortalDelegationHeaderTitleButtonSearch {
            get {
                return ResourceManager.GetString("PortalDelegationHeaderTitleButtonSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All participants.
        /// </summary>
        internal static string PortalDelegationListAllParticipants {
            get {
                return ResourceManager.GetString("PortalDelegationListAllParticipants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All processes.
        /// </summary>
        internal static string PortalDelegationListAllProcesses {
            get {
                return ResourceManager.GetString("PortalDelegationListAllProcesses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Start date must less or equals to end date..
        /// </summary>
        internal static string PortalDelegationListBeginEndError {
            get {
                // This message describes the rule that the start date is on or before the end
                // date, so an equal start and end date is accepted.
                return ResourceManager.GetString("PortalDelegationListBeginEndError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Return.
        /// </summary>
        internal static string PortalDelegationListCancel {
            get {
                return ResourceManager.GetString("PortalDelegationListCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Data format.
        /// </summary>
        internal static string PortalDelegationListDataFormatError {
            get {
                return ResourceManager.GetString("PortalDelegationListDataFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No delegation found.
        /// </summary>
        internal static string PortalDelegationListDelegationFound_0 {
            get {
                // This is a zero/one/many set like the request counts. Only _N carries {0}.
                return ResourceManager.GetString("PortalDelegationListDelegationFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1 delegation found.
        /// </summary>
        internal static string PortalDelegationListDelegationFound_1 {
            get {
                return ResourceManager.GetString("PortalDelegationListDelegationFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} delegations found.
        /// </summary>
        internal static string PortalDelegationListDelegationFound_N {
            get {
                // Takes {0}, which is the count. For example, Format(value, 4) gives "4
                // delegations found".
                return ResourceManager.GetString("PortalDelegationListDelegationFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delete.
        /// </summary>
        internal static string PortalDelegationListDelete {
            get {
                return ResourceManager.GetString("PortalDelegationListDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want to delete this delegation?.
        /// </summary>
        internal static string PortalDelegationListDeleteConfirmMessage {
            get {
                return ResourceManager.GetString("PortalDelegationListDeleteConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delete.
        /// </summary>
        internal static string PortalDelegationListDeleteConfirmTitle {
            get {
                return ResourceManager.GetString("PortalDelegationListDeleteConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Start.
        /// </summary>
        internal static string PortalDelegationListHeaderBegin {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delegate.
        /// </summary>
        internal static string PortalDelegationListHeaderDelegate {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderDelegate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à End.
        /// </summary>
        internal static string PortalDelegationListHeaderEnd {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Participant.
        /// </summary>
        internal static string PortalDelegationListHeaderParticipant {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Process.
        /// </summary>
        internal static string PortalDelegationListHeaderProcess {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delegations.
        /// </summary>
        internal static string PortalDelegationListHeaderTitle {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Current delegations.
        /// </summary>
        internal static string PortalDelegationListHeaderTitleActiveDelegation {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitleActiveDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Category :.
        /// </summary>
        internal static string PortalDelegationListHeaderTitleCategoryFilter {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitleCategoryFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Any.
        /// </summary>
        internal static string PortalDelegationListHeaderTitleCategoryFilterAll {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitleCategoryFilterAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Processes :.
        /// </summary>
        internal static string PortalDelegationListHeaderTitleProcessFilter {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitleProcessFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Any.
        /// </summary>
        internal static string PortalDelegationListHeaderTitleProcessFilterAll {
            get {
                return ResourceManager.GetString("PortalDelegationListHeaderTitleProcessFilterAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New delegation.
        /// </summary>
        internal static string PortalDelegationListNewDelegation {
            get {
                return ResourceManager.GetString("PortalDelegationListNewDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No delegate.
        /// </summary>
        internal static string PortalDelegationListNoDelegate {
            get {
                return ResourceManager.GetString("PortalDelegationListNoDelegate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notification.
        /// </summary>
        internal static string PortalDelegationListNotification {
            get {
                return ResourceManager.GetString("PortalDelegationListNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you sure you want  to notify delegate of this delegation?.
        /// </summary>
        internal static string PortalDelegationListNotifyConfirmMessage {
            get {
                return ResourceManager.GetString("PortalDelegationListNotifyConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delegate notification.
        /// </summary>
        internal static string PortalDelegationListNotifyConfirmTitle {
            get {
                return ResourceManager.GetString("PortalDelegationListNotifyConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Start and end date both required.
        /// </summary>
        internal static string PortalDelegationListNullPeriodError {
            get {
                // This message describes the rule that neither bound of the delegation period may
                // be empty.
                return ResourceManager.GetString("PortalDelegationListNullPeriodError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refresh.
        /// </summary>
        internal static string PortalDelegationListRefresh {
            get {
                return ResourceManager.GetString("PortalDelegationListRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove delegate.
        /// </summary>
        internal static string PortalDelegationListRemoveDelegate {
            get {
                return ResourceManager.GetString("PortalDelegationListRemoveDelegate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Search a user.
        /// </summary>
        internal static string PortalDelegationListSearchUser {
            get {
                return ResourceManager.GetString("PortalDelegationListSearchUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show calling card.
        /// </summary>
        internal static string PortalDelegationListShowCallingCard {
            get {
                return ResourceManager.GetString("PortalDelegationListShowCallingCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à To define.
        /// </summary>
        internal static string PortalDelegationListToDefine {
            get {
                return ResourceManager.GetString("PortalDelegationListToDefine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error!.
        /// </summary>
        internal static string PortalErrorTitle {
            get {
                return ResourceManager.GetString("PortalErrorTitle", resourceCulture);
            }
        }
    }
}
