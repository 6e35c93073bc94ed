/*
 * Renders the HTML of the directory administration's user card page for the modes NEW, MODIFY and
 * READ. RenderUserPage reads return-state, filter and selection parameters from the request, and
 * looks up the identity's name through DirectoriesManager when an identityId is given. It then
 * writes the head, a title and a posting form whose hidden fields carry the return state. The
 * form's selects are filled from the directories and profiles the manager returns and from fixed
 * access-tab and edit-mode choices.
 */
using System;
using System.Collections;
using System.Data;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Web.UI;

namespace Selnotec.Directories.Web.UI.Administration
{
	public partial class UserPages
	{
		/// <summary>
		/// Static, so one value is shared by every request in the process; RenderUserPage
		/// overwrites it with its mode on each call, before writing the form.
		/// </summary>
		internal static string PageMode;

		/// <summary>
		/// mode chooses the parent-frame script and the title block; when enabled is false, an
		/// extra fragment is added to the markup written just before the form.
		/// </summary>
		private static void RenderUserPage(PageController page, string mode, bool enabled)
		{
			int returnId;
			int directoryId;
			int selectedDirectoryId;
			int profileId;
			int? defaultDirectoryId;
			int identityId;
			string returnTab;
			string returnOrder;
			string returnSort;
			string filteredField;
			string accessTab;
			string editMode;
			string identityName = null;
			ArrayList arrayLists;
			DataSet dataSet = null;
			DirectoriesManager directoriesManager = null;
			KeyedList keyedList;
			FilterCriteriaCollection filterCriteriaCollection = null;
			DataRow item;
			// Each getter takes the parameter name and a fallback used when the request lacks it:
			// returnID falls back to 1, and the directory, profile and identity ids fall back to
			// -1, which later code tests as "not given".
			returnId = page.GetInt32HttpParameter("returnID", 1);
			returnTab = page.GetHttpParameter("returnTab", page.GetLabel("Web.Administration.Pages.UserList", new string[] { "Web.Administration.Pages.GeneralTabName", "Web.Administration.Pages.PasswordTabName" }));
			returnOrder = page.GetHttpParameter("returnOrder", "Name");
			returnSort = page.GetHttpParameter("returnSort", "Ascending");
			filteredField = page.GetHttpParameter("filteredField");
			page.GetHttpParameter("filteredValue");
			accessTab = page.GetHttpParameter("accessTab", StringLookup.eb(1706));
			editMode = page.GetHttpParameter("pEditMode", "Default");
			selectedDirectoryId = page.GetInt32HttpParameter(StringLookup.eb(29), -1);
			profileId = page.GetInt32HttpParameter("pGroup", -1);
			identityId = page.GetInt32HttpParameter("identityId", -1);
			directoriesManager = new DirectoriesManager(page.DatabaseProviderName, page.DatabaseConnectionString);
			keyedList = new KeyedList();
			// Edit mode is kept for only one access-tab value and any other tab resets it to
			// Default; the edit-mode select below is disabled under the same test.
			if (accessTab != StringLookup.eb(979))
			{
				editMode = "Default";
			}
			filterCriteriaCollection = new FilterCriteriaCollection();
			defaultDirectoryId = directoriesManager.GetDefaultDirectoryId();
			// Falls back to the manager's default directory, or to -1 when there is none, so -1
			// means neither the request nor the database named a directory.
			directoryId = page.GetInt32HttpParameter(StringLookup.eb(185), defaultDirectoryId.GetValueOrDefault(-1));
			// Tells the parent frame which content to show. Each mode writes its own call, unless
			// the posted __EVENTTARGET equals discardModifications; then NEW switches to content 0
			// and the other two write a lookup string instead. Any other mode writes nothing here.
			switch (mode)
			{
				case "NEW":
				{
					if (page.Request["__EVENTTARGET"] != "discardModifications")
					{
						page.Write("<script language=\"JavaScript\">parent.setContent(2);</script>");
						break;
					}
					else
					{
						page.Write("<script language=\"JavaScript\">parent.setContent(0);</script>");
						break;
					}
				}
				case "MODIFY":
				{
					if (page.Request["__EVENTTARGET"] != "discardModifications")
					{
						page.Write("<script language=\"JavaScript\">parent.setContent(3);</script>");
						break;
					}
					else
					{
						page.Write(StringLookup.eb(1711));
						break;
					}
				}
				case "READ":
				{
					if (page.Request["__EVENTTARGET"] != "discardModifications")
					{
						page.Write("<script language=\"JavaScript\">parent.setContent(6);</script>");
						break;
					}
					else
					{
						page.Write(StringLookup.eb(1713));
						break;
					}
				}
			}
			page.Write("\n  \n\t<html>\n\t  <head>\n      <META HTTP-EQUIV=\"Cache-Control\" CONTENT=\"no-cache\">\n");
			arrayLists = new ArrayList();
			// Entry 0 pairs the still-null name with a placeholder token; entry 1, added after the
			// lookup, is the HTML-encoded name that MODIFY uses as its title.
			arrayLists.Add(new string[] { identityName, "$name" });
			// Only a real identity id triggers a database lookup; with -1 the name stays null.
			if (identityId != -1)
			{
				try
				{
					// Restricts GetUsers to rows whose identityId equals the requested id, and
					// asks only for the identityName column.
					filterCriteriaCollection.Add(new FilterCriteria("identityId", identityId, ComparisonOperators.EQ));
					dataSet = directoriesManager.GetUsers(0, 0, new string[] { "identityName" }, null, filterCriteriaCollection);
					// The first row is read inside the try, so an empty result (which throws here)
					// and any query failure are both rethrown as the localized UserFindingError,
					// with the original exception as the inner one.
					item = dataSet.Tables["requesters"].Rows[0];
				}
				catch (Exception exception)
				{
					throw new Exception(page.GetLabel("Web.Administration.Messages.UserFindingError.1"), exception);
				}
				if (dataSet.Tables["requesters"].Rows.Count <= 0)
				{
					dataSet.Dispose();
					throw new DirectoryAdministrationException(page.GetLabel("Web.Administration.Messages.UnknownUserIdError"));
				}
				else
				{
					item = dataSet.Tables["requesters"].Rows[0];
				}
				identityName = DataAccess.GetStringFieldValue(item, "identityName");
			}
			arrayLists.Add(page.Server.HtmlEncode(identityName));
			page.Write(string.Concat("\t\t<script language=\"JavaScript\" src=\"", page.ScriptPath, "/Administration/UserPages.js\"></script>\n"), false);
			// Hidden fields registered with the page let a later post identify the event target
			// and the identity.
			page.RegisterHiddenField("__EVENTTARGET", "discardModifications");
			page.RegisterHiddenField(StringLookup.eb(45), identityId);
			page.Write(StringLookup.eb(46));
			string title = null;
			// NEW only sets its label as the title. MODIFY and READ first close the head and open
			// the body and navigation markup, then take the encoded user name and the detail label
			// respectively. Any other mode leaves title null, which Concat writes as an empty
			// span.
			if (mode == "NEW")
			{
				title = page.GetLabel("Web.Administration.Pages.TitleAdd1");
			}
			else if (mode == "MODIFY")
			{
				page.Write("\t\t</head>\n");
				page.Write("\t    <body leftmargin=\"0\" topmargin=\"0\" rightmargin=\"0\" bottommargin=\"0\" marginwidth=\"0\" marginheight=\"0\" class=\"NavigationListBackground\">\n", false);
				page.Write(string.Concat(StringLookup.eb(53), page.GetLabel(StringLookup.eb(1541)), StringLookup.eb(55)), false);
				page.Write(StringLookup.eb(56));
				page.Write(StringLookup.eb(57));
				title = arrayLists[1].ToString();
			}
			else if (mode == "READ")
			{
				page.Write("\t\t</head>\n");
				page.Write("\t    <body leftmargin=\"0\" topmargin=\"0\" rightmargin=\"0\" bottommargin=\"0\" marginwidth=\"0\" marginheight=\"0\" class=\"NavigationListBackground\">\n", false);
				page.Write(string.Concat(StringLookup.eb(58), page.GetLabel(StringLookup.eb(1541)), StringLookup.eb(55)), false);
				page.Write(StringLookup.eb(56));
				page.Write(StringLookup.eb(57));
				title = page.GetLabel("Web.Administration.Pages.TitleDetail1");
			}
			page.Write(StringLookup.eb(62));
			page.Write(string.Concat("<span class=\"WindowTitleText\">", title, "</span></td>\n\t\t        </tr>\n\t\t        <tr> \n\t\t          <td valign=\"top\"> \n"));
			if (mode == "MODIFY")
			{
				page.Write(string.Concat(StringLookup.eb(1715), page.GetLabel(StringLookup.eb(1572)), StringLookup.eb(946)));
			}
			page.Write(StringLookup.eb(57));
			page.Write(StringLookup.eb(65));
			UserPages.PageMode = mode;
			// A disabled page inserts the extra fragment between the two fixed pieces; an enabled
			// one inserts an empty string.
			page.Write(string.Concat(StringLookup.eb(66), (enabled ? "" : StringLookup.eb(67)), StringLookup.eb(1716)));
			// Posts back to UserCardPage under the script path, carrying the return tab, order and
			// id through hidden fields along with an integer request value copied with -1 as
			// fallback.
			page.Write(string.Concat("                    <form method=\"post\" name=\"frmUserCard\" action=\"", page.ScriptPath, "/Administration/UserCardPage\">\n"), false);
			page.RegisterHiddenField("__EVENTTARGET", "discardModifications");
			page.RegisterHiddenField(StringLookup.eb(70));
			page.RegisterHiddenField("returnTab", returnTab);
			page.RegisterHiddenField("returnOrder", returnOrder);
			page.RegisterHiddenField("returnID", returnId);
			page.RegisterHiddenField("filteredValue", StringLookup.eb(71));
			page.RegisterHiddenField("identityId");
			page.RegisterHiddenField(StringLookup.eb(766), page.GetInt32HttpParameter(StringLookup.eb(766), -1));
			page.Write("                      <table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"4\">\n");
			page.Write("                        <tr> \n", false);
			page.Write(string.Concat("                          <td align=\"right\" nowrap><span class=\"Label\">", page.GetLabel("Web.Administration.Pages.Directory"), " :</span></td>\n"), false);
			page.Write(StringLookup.eb(56));
			page.Write(StringLookup.eb(780), false);
			page.Write(StringLookup.eb(1718), false);
			// The leading default option is selected only when both directory ids are -1, for
			// example with no request value and no default directory; otherwise BuildSelectOptions
			// marks the matching directory.
			page.Write(string.Concat(StringLookup.eb(782), (directoryId == -1 && selectedDirectoryId == -1 ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1500)), "</option>\n"), false);
			dataSet = directoriesManager.GetDirectories(new string[] { StringLookup.eb(29), "pDirectoryDesc" });
			// An explicit selected directory wins over the fallback chain: with
			// selectedDirectoryId 5 and directoryId 2, directory 5 is marked.
			if (selectedDirectoryId != -1)
			{
				page.BuildSelectOptions(dataSet.Tables["Directories"], StringLookup.eb(29), "pDirectoryDesc", selectedDirectoryId);
			}
			else
			{
				page.BuildSelectOptions(dataSet.Tables["Directories"], StringLookup.eb(29), "pDirectoryDesc", directoryId);
			}
			page.Write("                            </select>\n", false);
			// The same DataSet variable serves each query and is disposed right after its select
			// has been written.
			dataSet.Dispose();
			page.Write(string.Concat("                          <td align=\"right\" nowrap><span class=\"Label\">", page.GetLabel("Web.Administration.Pages.Profile"), " :</span></td>\n"), false);
			page.Write(StringLookup.eb(1719), false);
			page.Write(string.Concat(StringLookup.eb(782), (profileId == -1 ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1500)), "</option>\n"), false);
			dataSet = directoriesManager.GetProfiles(new string[] { "profileId", "profileName" });
			// Each profile is keyed by its id, read with -1 as the fallback, and shown under the
			// label found by appending its name to a fixed prefix, so each profile's text comes
			// from the label lookup.
			foreach (DataRow row in dataSet.Tables["profiles"].Rows)
			{
				int int32FieldValue = DataAccess.GetInt32FieldValue(row["profileId"], -1);
				string stringFieldValue = DataAccess.GetStringFieldValue(row["profileName"]);
				keyedList.Add(int32FieldValue, page.GetLabel(string.Concat(StringLookup.eb(1722), stringFieldValue)));
			}
			// Sorted descending before the options are written; a profileId of -1 leaves only the
			// default option selected.
			keyedList.Sort(KeyedListSortOrder.Descending);
			page.BuildSelectOptions(keyedList, profileId);
			page.Write("                            </select>\n", false);
			dataSet.Dispose();
			page.Write(string.Concat("                          <td align=\"right\" nowrap><span class=\"Label\">", page.GetLabel("Web.Administration.Pages.AccessTab"), " :</span></td>\n"), false);
			// Choosing a tab updates accessTab on the client and sets pEditMode to Default for the
			// Default tab and to Basic for every other tab, so a post carries a matching pair.
			page.Write(string.Concat("                            <select name=\"list_accessTab\" class=\"List\" onChange=\"javascript:updateValue('accessTab', document.frmUserCard.list_accessTab[this.selectedIndex].value); updateValue('pEditMode', (document.frmUserCard.list_accessTab[this.selectedIndex].value == 'Default' ? 'Default' : 'Basic'))\">\n"), false);
			page.Write(string.Concat("                              <option value=\"Default\"", (accessTab == "Default" ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1500)), "</option>\n"), false);
			page.Write(string.Concat(StringLookup.eb(1725), (accessTab == StringLookup.eb(1706) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1561)), "</option>\n"), false);
			page.Write(string.Concat(StringLookup.eb(1726), (accessTab == StringLookup.eb(979) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1560)), "</option>\n"), false);
			page.Write(string.Concat(StringLookup.eb(1727), (accessTab == StringLookup.eb(1728) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1563)), "</option>\n"), false);
			page.Write(string.Concat(StringLookup.eb(1729), (accessTab == StringLookup.eb(635) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1562)), "</option>\n"), false);
			page.Write("                            </select>\n", false);
			// The edit-mode select is written only for a non-trial license whose requester count
			// is from 0 to 999,999; for example, a count of 500 shows it, while -1 or 1,000,000
			// hides it.
			if (!page.LicenseProperties.IsTrial && page.LicenseProperties.NbRequesters >= 0 && page.LicenseProperties.NbRequesters < 0xf4240)
			{
				page.Write(string.Concat("                          <td align=\"right\" nowrap><span class=\"Label\">", page.GetLabel("Web.Administration.Pages.EditMode"), " :</span></td>\n"), false);
				// Disabled under the same tab test that resets editMode near the top, so the
				// choice shown agrees with the value the server kept.
				page.Write(string.Concat("                            <select name=\"list_pEditMode\" class=\"List\" ", (accessTab != StringLookup.eb(979) ? "disabled" : ""), ">"), false);
				page.Write(string.Concat("                              <option value=\"Default\"", (editMode == "Default" ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1500)), "</option>\n"), false);
				page.Write(string.Concat(StringLookup.eb(1732), (editMode == StringLookup.eb(1733) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1558)), "</option>\n"), false);
				page.Write(string.Concat(StringLookup.eb(1734), (editMode == StringLookup.eb(1266) ? " selected" : ""), ">", page.GetLabel(StringLookup.eb(1559)), "</option>\n"), false);
				page.Write("                            </select>\n", false);
			}
			page.Write(StringLookup.eb(87));
			page.Write(StringLookup.eb(88));
			page.Write(StringLookup.eb(57));
			page.Write("                      <table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"4\">\n");
			page.Write("                        <tr> \n", false);
			page.Write(string.Concat("                          <td align=\"right\" nowrap><span class=\"Label\">", page.GetLabel("Web.Administration.Pages.FilteredField"), " :</span></td>\n"), false);
			page.Write(StringLookup.eb(56));
			page.Write(StringLookup.eb(780), false);
			// BuildFilteredFields is given the same keyed list; a membership entry is then
			// appended and the whole list is sorted descending before filteredField marks the
			// selected option.
			BuildFilteredFields(page, keyedList);
			keyedList.Add("memberOf", page.GetLabel("Web.Administration.Pages.MembershipField"));
			keyedList.Sort(KeyedListSortOrder.Descending);
			page.Write(StringLookup.eb(80), false);
			page.BuildSelectOptions(keyedList, filteredField);
			page.Write("                            </select>\n", false);
			// The posted filter value is HTML-encoded before being placed in the value attribute,
			// so quotes and angle brackets in it are written as entities.
			page.Write(string.Concat("                            <input class=\"TextBox\" type=\"text\" name=\"filteredValue\" size=\"24\"  maxlength=\"100\" value=\"", page.Server.HtmlEncode(page.GetHttpParameter("filteredValue")), "\">\n"), false);
			page.Write(string.Concat(StringLookup.eb(84), page.GetLabel("Web.Administration.Pages.FilteredValue"), StringLookup.eb(1735)), false);
			page.Write(StringLookup.eb(56));
			page.Write(StringLookup.eb(57));
			page.Write(StringLookup.eb(87));
			page.Write(StringLookup.eb(88));
			page.Write(StringLookup.eb(57));
			page.Write(StringLookup.eb(46));
			page.Write(StringLookup.eb(65));
		}
	}
}
