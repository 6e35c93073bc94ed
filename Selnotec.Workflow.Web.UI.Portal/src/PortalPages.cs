/*
 * Writes three blocks of the portal home page as raw HTML through a PageController: the user's
 * favorite processes and views, the portal views the current user can see, and entries from a
 * custom XML menu. The favorites and views methods each write a clickable header table whose cells
 * call the client showLayer function, followed by a layer table that starts hidden. The custom
 * menu method instead writes header tables whose clicks open a configured URL. Data comes from
 * FavoritesManager, ViewManager and Helper. Links call client functions such as runProcess,
 * goToView, loadHomeViews and the favorite insert and remove functions, passing numeric ids and
 * hex-encoded query strings. The two favorite-related methods share element ids: the remove icon
 * written by AddViewsSection looks up an id that AddFavoriteSection creates.
 */
using System;
using System.Data;
using System.Xml;
using System.Web.UI;
using System.Web.SessionState;
using System.Security.Cryptography;
using System.Xml.XPath;

using Selnotec.Web.UI;
using Selnotec.Web.UI.Views;
using Selnotec.Security;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Configuration;
using Selnotec.My.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Portal
{
	public partial class PortalPages
	{
		/// <summary>
		/// Writes the favorites block for favoriteUserId: a header, then a FAVORITE_LIST layer
		/// holding a processes table and a views table. delegatorUserId and filterProcessId are
		/// used only when calling Helper.WinHelp for each process row.
		/// </summary>
		public static void AddFavoriteSection(PageController pageController, int filterProcessId, FavoritesManager myFavoritesManager, int favoriteUserId, int delegatorUserId)
		{
			DataView dvFavoriteProcess;
			DataView dvFavoriteView;

			// The rows from the false call are read as processes (ID_PROCESS, VERSION,
			// ID_PROCESS_STATUS) and the rows from the true call as views (ID_USER, NUM_VIEW,
			// QUERY); both come from a table named FAVORITE.
			dvFavoriteProcess = myFavoritesManager.GetFavorites(favoriteUserId, false).Tables["FAVORITE"].DefaultView;
			dvFavoriteView = myFavoritesManager.GetFavorites(favoriteUserId, true).Tables["FAVORITE"].DefaultView;

			// When both lists are empty the block is still emitted, only with display:none, so
			// FavoriteList and the inner tables exist in the page either way.
			if (dvFavoriteProcess.Count == 0 && dvFavoriteView.Count == 0)
			{
                pageController.Write("<table id=\"FavoriteList\" class=\"TableContentHeader\" style=\"display:none;\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\">");
			}
			else
			{
                pageController.Write("<table id=\"FavoriteList\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\">");
			}

			pageController.Write("<tr class=\"Row\">");
            // The icon, title cell and filler cell all call showLayer('FAVORITE_LIST',false), so a
            // click anywhere on the header toggles the same layer.
            pageController.Write("<td class=\"Cell\" rowspan=\"2\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "favorites.svg\" style=\"cursor:pointer\" onclick=\"showLayer('FAVORITE_LIST',false);\"></td>");
			pageController.Write("<td class=\"Cell\" style=\"cursor:pointer\" onclick=\"showLayer('FAVORITE_LIST',false);\"><span class=\"Title\">" + pageController.GetLabel("HomePortalListFavorites") + "</span><br>");
			pageController.Write("<span class=\"TitleDescription\">" + pageController.GetLabel("HomePortalListFavoriteDescription") + "</span></td>");
			pageController.Write("<td width=\"100%\" style=\"cursor:pointer\" onclick=\"showLayer('FAVORITE_LIST',false);\"></td>");

			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("<table id=\"FAVORITE_LIST\" style=\"display:none\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"TableContentShift\" nowrap>&nbsp;</td><td>");
			pageController.Write("<div id=\"Tab\" >");
			pageController.Write("<table id=\"ProcessesTable\" class=\"TableContent\" style=\"margin-bottom:0px;\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
			// The header row keeps its ProcessesTableHeader id even when it is hidden because
			// there are no process favorites.
			pageController.Write((dvFavoriteProcess.Count == 0 ? "<tr class=\"Row\" style=\"display:none\" id=\"ProcessesTableHeader\" >" : "<tr class=\"Row\" id=\"ProcessesTableHeader\" >"));
            pageController.Write("<td class=\"CellHeaderText\" nowrap><span class=\"Label\">" + pageController.GetLabel("PortalPagesNewRequestColHeaderProcesses") + "</span></td>");
			pageController.Write("</tr>");

			// bGray is not reset before the views loop, so shading carries on from the process
			// rows; with three process rows, the first view row gets the "Alternate" cell class.
			bool bGray = false;

			foreach (DataRowView drvFavorite in dvFavoriteProcess)
			{
				string sBackgroundColor;
				int iIdProcess;
				string sDescription;
				string sStatus;
				int iVersion;

				sBackgroundColor = (bGray ? "Alternate" : String.Empty);
				bGray = !bGray;

				// A missing ID_PROCESS or VERSION falls back to -1, which is then written into the
				// links and shown as "(v-1)".
				iIdProcess = DataAccess.GetInt32FieldValue(drvFavorite, "ID_PROCESS", -1);
				sDescription = DataAccess.GetStringFieldValue(drvFavorite, "DESCRIPTION");
				// Only the exact value "TEST" selects the test-process icon, in both branches
				// below.
				sStatus = DataAccess.GetStringFieldValue(drvFavorite, "ID_PROCESS_STATUS");
				iVersion = DataAccess.GetInt32FieldValue(drvFavorite, "VERSION", -1);

				pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"CellText" + sBackgroundColor + "\" nowrap><span class=\"Label\">", false);

				// With quick view enabled, an extra icon link starts the process through
				// ScriptPath with QUERY=PROCESS_START and carries rel QV_FAV and rev set to the
				// process id. Without quick view, the icon sits inside the runProcess link.
				if (pageController.PortalQuickViewEnabled)
				{
					// BACKURL_SUBMIT holds a second URL, url-encoded as one value. That URL
					// requests DOWNLOAD_DATA_FILE for the configured quick-view data name and ends
					// with an empty ID_PROCESS_INST=. In delegation mode the delegated user's id
					// is added as ID_USER_DELEGATOR to both the outer and the inner URL.
					pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=PROCESS_START&ID_PROCESS=" + Convert.ToString(iIdProcess) +
                        (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : String.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" +
						((!String.IsNullOrEmpty(pageController.PortalQuickViewDataName)) ? pageController.PortalQuickViewDataName : String.Empty) +
						(pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : String.Empty) + 
						"&ID_PROCESS_INST=") + "&BACKTARGET_SUBMIT=QUICK_VIEW_NEWREQ\" rel=\"QV_FAV\" rev=\"" + iIdProcess.ToString() +
                        "\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + ((sStatus == "TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">") + "</a>", false);
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{runProcess(" + iIdProcess.ToString() + ");}\">",false);
				}
				else
				{
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{runProcess(" + iIdProcess.ToString() + ");}\">", false);
                    pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + ((sStatus == "TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">"), true);
				}
                // The description is cut to 150 characters with Ellipses before HTML encoding, so
                // the limit counts raw characters, not the entities produced.
                pageController.Write(pageController.Server.HtmlEncode(sDescription.Ellipses(150)) + "&nbsp;(v" + iVersion.ToString() + ")</a>&nbsp;", false);
                pageController.Write("</a>", false);

                pageController.Write("<span class=\"Label\">", false);
				Helper.WinHelp(pageController, iIdProcess, -1, delegatorUserId, filterProcessId);
                pageController.Write("</span>", false);
                // The id MyFavorite_Process_{processId} and the false flag passed to
                // removeFavoriteFromDatabase mark this icon as a process favorite; view icons pass
                // true and a null process id.
                pageController.Write("<img class=\"Icon IconFavorite\" title=\"" + pageController.GetLabel("RemoveFavoriteToolTip") + "\" id=\"MyFavorite_Process_" + iIdProcess.ToString() + 
                    "\" onclick=\"javascript:removeFavoriteFromDatabase(this,false," + favoriteUserId.ToString() + "," + iIdProcess.ToString() + ", null, null, true)\" src=\"" + pageController.ImagesFolderPath + "favorites.svg\">", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}

			pageController.Write("</table>");

			pageController.Write("<table class=\"TableContent\" id=\"ViewsTable\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
			// As with processes, the views header row keeps its ViewsTableHeader id when hidden
			// for an empty list.
			pageController.Write((dvFavoriteView.Count == 0 ? "<tr class=\"Row\" style=\"display:none\" id=\"ViewsTableHeader\" >" : "<tr class=\"Row\" id=\"ViewsTableHeader\" >"));
            pageController.Write("<td class=\"CellHeaderText\" nowrap><span class=\"Label\">" + pageController.GetLabel("PortalPagesNewRequestColHeaderViews") + "</span></td>");

			foreach (DataRowView drvFavorite in dvFavoriteView)
			{
				string sBackgroundColor;
                int iIdUser;
				int iNumView;
				string sDescription;
				string sQuery;

				sBackgroundColor = (bGray ? "Alternate" : String.Empty);
				bGray = !bGray;

				// Unlike the process rows, missing view ids fall back to Int32.MinValue and are
				// written out as -2147483648.
				iIdUser = DataAccess.GetInt32FieldValue(drvFavorite, "ID_USER", Int32.MinValue);
				iNumView = DataAccess.GetInt32FieldValue(drvFavorite, "NUM_VIEW", Int32.MinValue);
				sDescription = DataAccess.GetStringFieldValue(drvFavorite, "DESCRIPTION", String.Empty);
				sQuery = DataAccess.GetStringFieldValue(drvFavorite, "QUERY", String.Empty);

				pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"CellText" + sBackgroundColor + "\" nowrap><span class=\"Label\">", false);
				
                // The query is hex-encoded so that quotes or other characters in it cannot end the
                // JavaScript string literal; single quotes in the description become &#39; before
                // HTML encoding for the same reason.
                string viewAsPoup = "<a class=\"Link\" title=\"View as popup\" style=\"margin-right:5px\" href=\"javascript:{loadHomeViews('show.aspx'," + iIdUser.ToString() + "," + iNumView.ToString() + ",'" +
                    sQuery.FormatUnicodeStringToHexa() + "', '" + pageController.Server.HtmlEncode(sDescription.Replace("'", "&#39;")) + "');}\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "MyViews_s.svg\"></a>";
                pageController.Write(viewAsPoup,false);
                // Both links carry the same hex-encoded query; the popup link also passes the
                // description to loadHomeViews, while goToView receives no description.
                pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListGoToView") + "\" href=\"javascript:{goToView('show.aspx'," + iIdUser.ToString() + "," + iNumView.ToString() + ",'" + sQuery.FormatUnicodeStringToHexa() + "');}\">",false);
				pageController.Write(pageController.Server.HtmlEncode(sDescription),false);
                pageController.Write("</a>",false);
                // The id pattern MyFavorite_View_{numView}_{userId} is the one AddViewsSection
                // looks up when removing an already-favorite view.
                pageController.Write("<img class=\"Icon IconFavorite\" style=\"margin-left:5px\" title=\"" + pageController.GetLabel("RemoveFavoriteToolTip") + "\"id =\"MyFavorite_View_" + iNumView.ToString() + "_" + iIdUser.ToString() +
                       "\"  src=\"" + pageController.ImagesFolderPath + "favorites.svg\" onclick=\"javascript:removeFavoriteFromDatabase(this,true," + favoriteUserId.ToString() + ", null, " + iNumView.ToString() + "," + iIdUser.ToString() + ",true)\">",false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }

		/// <summary>
		/// Writes the list of portal views visible to the current user, each with a popup link, a
		/// go-to link and a favorite toggle. In delegation mode it returns before writing anything.
		/// </summary>
		public static void AddViewsSection(PageController pageController, int filterProcessId, FavoritesManager myFavoritesManager, Int32 favoriteUserId)
		{
			ViewManager viewManager;
			KeyedList kfSortOrder;
			FilterCriteriaCollection filterCriteria;
			DataSet dsViews;
			Int32 recCount;

			// in case of delegation mode - return to avoid any error
			if (pageController.IsDelegationMode)
				return;

			// Ultimate and Standard editions build the ViewManager from the lists of provider
			// names and connection strings plus the distributed-source flag. Any other edition, or
			// null license properties, uses the single provider and connection string.
			if (pageController.LicenseProperties != null)
			{
				if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Ultimate ||
					pageController.LicenseProperties.Edition == LicenseProperties.Editions.Standard)
					viewManager = new ViewManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome);
				else
					viewManager = new ViewManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			}
			else
				viewManager = new ViewManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			filterCriteria = new FilterCriteriaCollection();
			// Only views whose PORTAL field equals "Y" are requested.
			filterCriteria.Add(new FilterCriteria("PORTAL", "Y", ComparisonOperators.Equals));

			// A filterProcessId of -1 means no process filter is added.
			if (filterProcessId != -1)
			{
				string processes;

				processes = viewManager.GetProcessIdList(filterProcessId);
				if (!String.IsNullOrEmpty(processes))
				{
					// IndexOf returns -1 when there is no comma, so both "12,15" (index 2) and a
					// single "7" (index -1) use Contains; Equals is used only when the list starts
					// with a comma. An empty list adds the value "-1" with Equals.
					if (processes.IndexOf(",") != 0)
						filterCriteria.Add(new FilterCriteria("FILTER_ID_PROCESS", processes, ComparisonOperators.Contains));
					else
						filterCriteria.Add(new FilterCriteria("FILTER_ID_PROCESS", processes, ComparisonOperators.Equals));
				}
				else
					filterCriteria.Add(new FilterCriteria("FILTER_ID_PROCESS", "-1", ComparisonOperators.Equals));
			}

			kfSortOrder = new KeyedList();
			kfSortOrder.Add("DESCRIPTION", "ASC");

			// Requests four columns sorted by DESCRIPTION ascending, scoped to the current user's
			// id and directory id rather than a delegated user; the rows are read from
			// USERS_VIEWS.
			dsViews = viewManager.GetPortalViews(0, 0, new string[] { "ID_USER", "NUM_VIEW", "DESCRIPTION", "QUERY" }, 
				kfSortOrder, filterCriteria, ((UserIdentity)pageController.CurrentUserIdentity).UserId, ((UserIdentity)pageController.CurrentUserIdentity).DirectoryId);
			// recCount stays 0, so the showLayer flag written in the header is "true" only when
			// PortalHomePageListSize is zero or negative; with a list size of 10 it is "false".
			recCount = 0;

			bool bGray;

			// With no views the whole section, header included, is left out, unlike the favorites
			// block, which is written hidden.
			if (dsViews.Tables["USERS_VIEWS"].Rows.Count > 0)
			{
				pageController.Write("<table id=\"ViewsList\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");
				pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\" rowspan=\"2\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "MyViews_l.svg\" style=\"cursor:pointer\" onclick=\"showLayer('CUSTOM_VIEWS_LIST'," + (recCount < pageController.PortalHomePageListSize ? "false" : "true") + ");\"></td>");
				pageController.Write("<td class=\"Cell\" onclick=\"showLayer('CUSTOM_VIEWS_LIST'," + (recCount < pageController.PortalHomePageListSize ? "false" : "true") + ");\" style=\"cursor:pointer\"><span class=\"Title\">" + pageController.GetLabel("PortalPagesCustomViewsTitle") + "</span><br>");
				pageController.Write("<span class=\"TitleDescription\">" + pageController.GetLabel("PortalPagesCustomViewsTitleDescription") + "</span></td>");
				pageController.Write("<td width=\"100%\" onclick=\"showLayer('CUSTOM_VIEWS_LIST'," + (recCount < pageController.PortalHomePageListSize ? "false" : "true") + ");\" style=\"cursor:pointer\"></td>");
				pageController.Write("</tr>");

				pageController.Write("</table>");
				pageController.Write("<table id=\"CUSTOM_VIEWS_LIST\" style=\"display:none\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\">");

				pageController.Write("<tr>");
				pageController.Write("<td class=\"TableContentShift\" nowrap>&nbsp;</td><td>");
				pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
				pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\" style=\"width:335px;\" nowrap><span class=\"Label\">" + pageController.GetLabel("PortalPagesCustomViewsColHeaderViews") + "</span></td>");
				pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
				pageController.Write("</tr>");

				bGray = false;
				foreach (DataRow drView in dsViews.Tables["USERS_VIEWS"].Rows)
				{
					string sBackgroundColor;
					// This result chooses which favorite icon the row shows. Ids default to 0
					// here, and the same defaults are used in every link of the row.
					bool isFavoritePermission= myFavoritesManager.IsFavoriteView(DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0), DataAccess.GetInt32FieldValue(drView, "ID_USER", 0),favoriteUserId);

					sBackgroundColor = (bGray ? "Alternate" : String.Empty);
					bGray = !bGray;
					pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
					pageController.Write("<td class=\"CellText" + sBackgroundColor + "\" width=\"335px\"><span class=\"Label\">",false);
		
					// The popup description is cut to 70 characters after the quote escape, so a
					// trimmed "&#39;" may be cut in half; this is independent of the 150-character
					// limit used for processes.
					pageController.Write("<a class=\"Link\" title=\"View as popup\" href=\"javascript:{loadHomeViews('show.aspx'," + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + "," + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + ",'" + DataAccess.GetStringFieldValue(drView, "QUERY", String.Empty).FormatUnicodeStringToHexa() + "', '" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drView, "DESCRIPTION").Replace("'", "&#39;").Ellipses(70)) + "');}\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "MyViews_s.svg\"></a>",false);
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListGoToView") + "\" href=\"javascript:{goToView('show.aspx'," + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + "," + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + ",'" + DataAccess.GetStringFieldValue(drView, "QUERY", String.Empty).FormatUnicodeStringToHexa() + "');}\">",false);

					pageController.Write(pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drView, "DESCRIPTION").Ellipses(70)),false);
                    pageController.Write("</a>",false);

					// For a view that is not yet a favorite, the empty-star icon with id
					// MyView_{numView}_{userId} passes itself to insertFavoriteInDatabase.
					if (!isFavoritePermission)
					{
                        pageController.Write("<img class=\"Icon IconFavorite\" title=\"" + pageController.GetLabel("AddFavoriteToolTip") + "\"style=\"margin-left:5px;\" id=\"MyView_" + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "_" + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() +
                            "\" src=\"" + pageController.ImagesFolderPath + "favorites_empty.svg\" onclick=\"javascript:insertFavoriteInDatabase(getElementById('MyView_" + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "_" + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + "'),true," + favoriteUserId.ToString() + ", null, " + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "," + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + ",true)\">",false);
					}
					else
					{
                        // For a view that is already a favorite, the removal call looks up
                        // MyFavorite_View_{numView}_{userId}, the id AddFavoriteSection gives the
                        // matching favorite-view icon, rather than this icon's own MyView_ id.
                        pageController.Write("<img class=\"Icon IconFavoriteSelected\" title=\"" + pageController.GetLabel("RemoveFavoriteToolTip") + "\"style=\"margin-left:5px;\" id=\"MyView_" + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "_" + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() +
                           "\"  src=\"" + pageController.ImagesFolderPath + "favorites.svg\" onclick=\"javascript:removeFavoriteFromDatabase(getElementById('MyFavorite_View_" + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "_" + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() +
                           "'),true, " + favoriteUserId.ToString() + ",null ," + DataAccess.GetInt32FieldValue(drView, "NUM_VIEW", 0).ToString() + "," + DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + ", true)\">",false);
					}

					pageController.Write("</span></td>");
					pageController.Write("<td class=\"CellText" + sBackgroundColor + "\"><span class=\"Label\">&nbsp;</span></td>");

					pageController.Write("</tr>");
				}

				pageController.Write("</table>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("</table>");
			}
			// The DataSet is disposed after rendering, whether or not any rows were written.
			dsViews.Dispose();
		}

		/// <summary>
		/// Writes one clickable header table for each entry of the custom menu document whose
		/// profile attribute admits the current user.
		/// </summary>
		public static void AddCustomSection(PageController pageController)
		{
			XmlDocument xmlMenuDoc;

			// A PortalException while loading the document is written as an error message and ends
			// the section. A null document writes nothing.
			try
			{
				xmlMenuDoc = Helper.GetCustomMenuDocument(pageController);
			}
			catch (PortalException e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("PortalErrorTitle"), e.Message);
				return;
			}

			if (xmlMenuDoc == null)
				return;

			// Only direct menuItem children of the root element are read.
			foreach (XmlNode menuEntry in xmlMenuDoc.DocumentElement.SelectNodes("menuItem"))
			{
				bool showMenu;
				string profile;

				showMenu = false;
				profile = Helper.GetXmlAttributeInnerText("profile", menuEntry);

				// An empty or missing profile shows the entry to everyone, and so does "user".
				// "supervisor", "manager" and "admin" check the matching flag of the current
				// identity. The comparison ignores case through ToLower, and any other value hides
				// the entry.
				if (String.IsNullOrEmpty(profile))
					showMenu = true;
				else
				{
					switch (profile.ToLower())
					{
						case "user":
							showMenu = true;
							break;
						case "supervisor":
							showMenu = pageController.CurrentUserIdentity.IsProcessSupervisor;
							break;
						case "manager":
							showMenu = pageController.CurrentUserIdentity.IsProcessFolderManager;
							break;
						case "admin":
							showMenu = ((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator;
							break;
						default:
							break;
					}
				}

				if (showMenu)
				{
					string sMenuScript;
					string sValue;

					// this section displays a custom menu item
					pageController.Write("<table id=\"CustomMenuItem\" class=\"TableContentHeader\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHeaderHighLight'\" onmouseout=\"this.className='TableContentHeader'\" width=\"100%\">");

					pageController.Write("<tr class=\"Row\">");
					// Builds window.open('<url>', '<target>'), with the url passed through the
					// same hex encoding used for view queries.
					sMenuScript = "javascript:{window.open(";
					sValue = Helper.GetXmlAttributeInnerText("url", menuEntry);
					sMenuScript += "'" + sValue.FormatUnicodeStringToHexa() + "'";

					sValue = Helper.GetXmlAttributeInnerText("target", menuEntry);
					if (!String.IsNullOrEmpty(sValue))
					{
						// A target of "_new" in any case becomes "_blank", other targets are used
						// as given, and a missing target gives "_self".
						if (sValue.ToLower() == "_new")
							sValue = "_blank";

						sMenuScript += ", '" + sValue + "'";
					}
					else
						sMenuScript += ", '_self'";
					sMenuScript += ");}";

					sValue = Helper.GetXmlAttributeInnerText("icon", menuEntry);
					if (String.IsNullOrEmpty(sValue))
						sValue = pageController.ImagesFolderPath + "defaultcustomlink_l.svg";
					else
					{
						if (sValue.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
							sValue.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
						{
							// the value is an external image name/path
						}
						else
							sValue = pageController.ImagesFolderPath + sValue;
					}
                    // The same script is attached to the icon, the title cell and the filler cell,
                    // so a click anywhere in the row opens the link.
                    pageController.Write("<td class=\"Cell\" rowspan=\"2\"><img class=\"Image\" src=\"" + sValue + "\" onclick=\"" + sMenuScript + "\" style=\"cursor:pointer\"></td>");

					sValue = Helper.GetXmlAttributeInnerText("title", menuEntry);
					// An empty title or description is replaced by &nbsp;; otherwise the attribute
					// text is written as it is.
					if (String.IsNullOrEmpty(sValue))
						sValue = "&nbsp;";
					pageController.Write("<td class=\"Cell\" onclick=\"" + sMenuScript + "\" style=\"cursor:pointer\"><span class=\"Title\">" + sValue + "</span><br>");

					sValue = Helper.GetXmlAttributeInnerText("description", menuEntry);
					if (String.IsNullOrEmpty(sValue))
						sValue = "&nbsp;";
					pageController.Write("<span class=\"TitleDescription\">" + sValue + "</span></td>");
					pageController.Write("<td width=\"100%\" onclick=\"" + sMenuScript + "\" style=\"cursor:pointer\"></td>");
					pageController.Write("</tr>");

					pageController.Write("</table>");
				}
			}
		}
    }
}
