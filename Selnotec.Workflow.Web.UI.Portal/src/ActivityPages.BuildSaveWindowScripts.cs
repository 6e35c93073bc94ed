/*
 * Writes into the page head the stylesheets, scripts and inline JavaScript for a save-view window,
 * seeding it with the user's saved views, localized labels, the view being edited and the
 * participants it can be shared with. Request parameters pick the view and the process, and a
 * process name, when given, replaces the numeric process id. If loading the view throws, an
 * unauthorized-access message is written and the response ends before the script block is closed.
 * The method finishes by writing the closing head tag, so it has to run while the head is still
 * open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Xml.Serialization;
using Selnotec.Workflow;
using Selnotec.Workflow.Processes.Runtime;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public partial class ActivityPages
    {
        /// <summary>
        /// Builds the save window scripts.
        /// </summary>
        /// <param name="pageController">The page controller.</param>
        public static void BuildSaveWindowScripts(PageController pageController)
        {
            // Each numeric parameter defaults to -1 when absent, and -1 later means there is no
            // existing view to load.
            int viewToSave = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", -1);
            int viewUserId = pageController.GetInt32HttpParameter("CURRENT_VIEW_USER_ID", -1);
            int numProc = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string filterProcess = pageController.GetHttpParameter("FILTER_PROCESS", String.Empty);
            
            Selnotec.Workflow.Processes.Runtime.ManageInstancesManager manageInstancesManager = new Selnotec.Workflow.Processes.Runtime.ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // A non-empty FILTER_PROCESS name overrides FILTER_PROCESSID, so the id is looked up
            // from the name and version instead.
            if (!string.IsNullOrEmpty(filterProcess))
            {
                // The version defaults to "ALL", and the last argument passes whether the user is
                // an administrator or a process folder manager.
                String filterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
                numProc = manageInstancesManager.GetProcessIdByProcessName(filterProcess, filterProcessVersion, pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessFolderManager);
            }

            ViewsListManager viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Every asset URL carries the controller's Version in its query string, so a new
            // version produces new URLs.
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.base.css?v=" + pageController.Version + "\" type=\"text/css\" />");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.ui-smoothness.css?v=" + pageController.Version + "\" type=\"text/css\" />");

            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "fixedDialog.css?v=" + pageController.Version + "\" type=\"text/css\" />");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.validate.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxcore.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxbuttons.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxwindow.js?v=" + pageController.Version + "\"></script>");
            
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "advancedgrid.savewindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("  <script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "advancedgrid.savewindow.opener.js?v=" + pageController.Version + "\"></script>");
            // The Write calls that follow emit JavaScript statements until the script end tag
            // written near the end of the method.
            pageController.Write("  <script type=\"text/javascript\" />");

            pageController.Write("      var configs = {'isAllowToShareView' : true }; ");
            // The list depends on the current user id, directory id and administrator flag, and it
            // is serialized with the HtmlEncodeForInlineJson converter, like every JSON value
            // written here.
            pageController.Write("      var viewsOfUsers = " + JsonConvert.SerializeObject(viewsListManager.GetListOfSerializableViews(pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator), new HtmlEncodeForInlineJson()) + ";");

            // The keys are the names that the client script reads, and imagesFolderPath carries a
            // folder path rather than a label.
            Dictionary<string, string> label = new Dictionary<string, string>
                {
                    {"saveDone", pageController.GetLabel("StatisticsSaveDone")},
                    {"saveError", pageController.GetLabel("StatisticsSaveError")},

                    {"save", pageController.GetLabel("StatisticsColumnWindowSave")},
                    {"cancel", pageController.GetLabel("StatisticsColumnWindowCancel")},
                    {"saveLoading", pageController.GetLabel("StatisticsSaveLoading")},
                    {"createNewView", pageController.GetLabel("StatisticsSaveCreateNewView")},
                    {"viewName", pageController.GetLabel("StatisticsSaveViewName")},
                    {"saveActualView", pageController.GetLabel("StatisticsSaveSaveActualView")},
                    {"replaceExistingView", pageController.GetLabel("StatisticsSaveReplaceExistingView")},
                    {"viewLabel", pageController.GetLabel("StatisticsSaveView")},
                    {"selectAView", pageController.GetLabel("StatisticsSaveSelectAView")},
                    {"showLinkOnPortal", pageController.GetLabel("StatisticsSaveShowFormPortalText")},
                    {"shareThisViewWithParticipants", pageController.GetLabel("StatisticsSaveShareThisView")},
                    {"nameContainsIllegalChars", pageController.GetLabel("ReportingNameContainsIllegalChars")},
                    {"imagesFolderPath", pageController.ImagesFolderPath}
                };

            // The labels are nested under a 'default' key of the localization object.
            pageController.Write("      var localization = { 'default' :  " + JsonConvert.SerializeObject(label, new HtmlEncodeForInlineJson()) + "};");

            // These defaults describe a new, unsaved view with an empty name, no portal link, no
            // sharing and no participants.
            String viewName = "";
            bool isShowOnPortal = false;
            bool isShared = false;
            var participants = new List<int>();

            // This runs on every request, even when no view is loaded, and it uses numProc, which
            // stays -1 when neither process parameter is given.
            var shareWith = viewsListManager.GetParticipantsAvailableForSharing(numProc, manageInstancesManager);

            // Both ids are needed. With CURRENT_NUM_VIEW=5 and no CURRENT_VIEW_USER_ID, the block
            // is skipped and a blank view with Id 5 is still sent.
            if (viewToSave > -1 && viewUserId > -1)
            {
                DataSet dsView;
                try
                {
                    // The caller's user id, roles and participants are passed along with the view
                    // keys, and any exception from this call is treated as denied access.
                    dsView = viewsListManager.GetViewInformation(viewUserId, viewToSave, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.IsAdministrator, pageController.CurrentUserIdentity.IsProcessFolderManager, pageController.CurrentUserIdentity.IsProcessSupervisor, pageController.CurrentUserIdentity.Participants);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    // The request is ended here, and the return stops the method so that nothing
                    // more is written.
                    pageController.Response.End();
                    return;
                }

                // Only the first row is used. The flags match "Y" in any case, so "y" counts as
                // true and any other value, including an empty one, counts as false.
                if (dsView.Tables["USERS_VIEWS"].Rows.Count > 0)
                {
                    DataRow drView = dsView.Tables["USERS_VIEWS"].Rows[0];
                    viewName = drView["DESCRIPTION"].ToString();
                    isShowOnPortal = drView["PORTAL"].ToString().ToUpper() == "Y";
                    isShared = drView["SHARED"].ToString().ToUpper() == "Y";

                    // Each participant id is parsed with int.Parse, so a value that is not an
                    // integer throws here.
                    foreach (DataRow drParticipant in dsView.Tables["USERS_VIEWS_MAPTO"].Rows)
                        participants.Add(int.Parse(drParticipant["ID_PARTICIPANT"].ToString()));
                }
            }

            // Id keeps the requested view number even when no matching row was found.
            var currentView = new View()
            {
                Name = viewName,
                Id = viewToSave,
                IsShowOnPortal = isShowOnPortal,
                IsShared = isShared,
            };

            // The setup call is wrapped in a document-ready handler, so it runs only after the
            // page has loaded.
            pageController.Write("      $(document).ready(function() {");
            pageController.Write("          var currentView = " + JsonConvert.SerializeObject(currentView, new HtmlEncodeForInlineJson()) + ";");

            // The participants already mapped to the view and the participants available for
            // sharing are passed to the client as JSON arrays after the view fields.
            pageController.Write("          saveWindowOpener.setCurrentView(currentView.Id, currentView.name, currentView.isShowOnPortal, currentView.isShared, true, " + JsonConvert.SerializeObject(participants, new HtmlEncodeForInlineJson()) + ", " + JsonConvert.SerializeObject(shareWith, new HtmlEncodeForInlineJson()) + ");");
            pageController.Write("      });");
            pageController.Write("  </script>");

            // The closing head tag ends the head section that this method writes into.
            pageController.Write("</head>");
        }
    }
}
