/*
 * Generates the HTML pages of the directory administration area and applies the changes they post
 * back. ShowList, ShowForm and ShowHome write markup through the PageController, with nearly every
 * literal fragment, parameter name and column name taken from StringLookup by index. RenderHeader
 * supplies the header block that ShowList and ShowForm place above their own content. Save reads
 * the fields posted by ShowForm or by the list's deletion form and writes them through
 * DirectoriesManager. It then emits a form of hidden fields carrying the sort, search and paging
 * state and a result message for the next request. State passes between requests only through
 * request parameters and hidden fields, apart from the static IsEditable field that RenderHeader
 * overwrites.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Web;
using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.Directories;
using Selnotec.Directories.Synchronization;

namespace Selnotec.Directories.Web.UI.Administration {

	///<summary>
	///Provides the user interface pages used to manage directories.
	///</summary>
	public class DirectoryPages {

		/// <summary>
		/// Static, so one value is shared by every request in the application domain. RenderHeader
		/// overwrites it on each call with its isEditable argument: false from ShowList, and the
		/// connector rule computed in ShowForm from ShowForm.
		/// </summary>
		internal static bool IsEditable;

    ///<summary>
    ///Writes the header shared by the directory list and the directory form.
    ///</summary>
    private static void RenderHeader(PageController pageController, string action, bool isEditable, bool isExisting, bool isListPage) {
      int pageFirstElement = 0;
      int directoryId = 0;
      string sortField = null;
      string sortOrder = null;
      string searchField = null;
      string searchPattern = null;
      string title = null;
      string directoryLabel = null;
      KeyedList searchFields = null;
      ArrayList path = null;
      DataSet directory = null;
      DataRow dataRow = null;

      DirectoriesManager dManager = null;

      // Paging, sort and search state are read again from the request here rather than passed in,
      // with the same defaults ShowList uses. The hidden fields this header writes echo that state
      // back.
      pageFirstElement = pageController.GetInt32HttpParameter(StringLookup.Get(20), 1);
      sortField = pageController.GetHttpParameter(StringLookup.Get(21), StringLookup.Get(22));
      sortOrder = pageController.GetHttpParameter(StringLookup.Get(23), StringLookup.Get(24));
      searchField = pageController.GetHttpParameter(StringLookup.Get(25), StringLookup.Get(26));
      searchPattern = pageController.GetHttpParameter(StringLookup.Get(27));
      // -1 is the no-directory marker. It skips the database lookup below and is echoed unchanged
      // in the hidden field under lookup 45.
      directoryId = pageController.GetInt32HttpParameter(StringLookup.Get(29), -1);
      dManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      searchFields = new KeyedList();

      // The opening fragment depends only on whether the request parameter under lookup 30 equals
      // lookup 31. That is the same pair this header registers as hidden fields and that Save
      // sends back after a deletion. The middle fragment depends on whether action is the list
      // action, lookup 33.
      if (pageController.Request[StringLookup.Get(30)] == StringLookup.Get(31)) {
        pageController.Write(StringLookup.Get(32) + (action == StringLookup.Get(33) ? StringLookup.Get(35) : StringLookup.Get(34)) + StringLookup.Get(36));
      } else {
        pageController.Write(StringLookup.Get(37) + (action == StringLookup.Get(33) ? StringLookup.Get(35) : StringLookup.Get(34)) + StringLookup.Get(36));
      }

      pageController.Write(StringLookup.Get(38));

      // path[0] is built before the label is loaded, so its first element is null. path[1]
      // receives directoryLabel below and becomes the title in the existing-directory branch.
      path = new ArrayList();
      path.Add(new string[] { directoryLabel, StringLookup.Get(39) });
      if (directoryId != -1) {

        // A failing query is rethrown as a plain Exception carrying label 40, with the original as
        // inner exception. ShowList reports it through its general catch. ShowForm catches only
        // DirectoryAdministrationException, so there it propagates to the caller.
        try {
          directory = dManager.GetDirectory(directoryId, new string[] { StringLookup.Get(26) });
        } catch (Exception e) {
          throw new Exception(pageController.GetLabel(StringLookup.Get(40)), e);
        }

        // A query that succeeds but returns no row means the id is unknown. The DataSet is
        // disposed before throwing DirectoryAdministrationException, whose message is label 42;
        // both callers show that message as an error.
        if (directory.Tables[StringLookup.Get(41)].Rows.Count > 0) {
          dataRow = directory.Tables[StringLookup.Get(41)].Rows[0];
        } else {
          directory.Dispose();
          throw new DirectoryAdministrationException(pageController.GetLabel(StringLookup.Get(42)));
        }

        directoryLabel = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(26));

      }

      // With directoryId -1 this adds null. path always ends with exactly two entries, the pair
      // and the label.
      path.Add(directoryLabel);

      // First form: it posts lookup 31 under lookup 30 and the current directory id under lookup
      // 45.
      pageController.Write(StringLookup.Get(43) + pageController.ScriptPath + StringLookup.Get(44), false);
      pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(31));
      pageController.RegisterHiddenField(StringLookup.Get(45), directoryId);
      pageController.Write(StringLookup.Get(46));

      // The action string picks the breadcrumb block and the title. Lookup 33 (ShowList) uses
      // label 50. Lookup 47 (ShowForm, existing directory) adds a cell with label 54 and uses the
      // encoded directory label. Lookups 48 (new directory) and 49 use labels 59 and 61. Any other
      // value leaves title null.
      if (action == StringLookup.Get(33)) {
        title = pageController.GetLabel(StringLookup.Get(50));
      } else if (action == StringLookup.Get(47)) {
        pageController.Write(StringLookup.Get(51));
        pageController.Write(StringLookup.Get(52), false);
        pageController.Write(StringLookup.Get(53) + pageController.GetLabel(StringLookup.Get(54)) + StringLookup.Get(55), false);
        pageController.Write(StringLookup.Get(56));
        pageController.Write(StringLookup.Get(57));
        // Needs the label loaded above, so this branch expects a directoryId that was found.
        // HtmlEncode stops a label that contains markup characters from being written as markup.
        title = pageController.Server.HtmlEncode(path[1].ToString());
      } else if (action == StringLookup.Get(48)) {
        pageController.Write(StringLookup.Get(51));
        pageController.Write(StringLookup.Get(52), false);
        pageController.Write(StringLookup.Get(58) + pageController.GetLabel(StringLookup.Get(54)) + StringLookup.Get(55), false);
        pageController.Write(StringLookup.Get(56));
        pageController.Write(StringLookup.Get(57));
        title = pageController.GetLabel(StringLookup.Get(59));
      } else if (action == StringLookup.Get(49)) {
        pageController.Write(StringLookup.Get(51));
        pageController.Write(StringLookup.Get(52), false);
        pageController.Write(StringLookup.Get(60) + pageController.GetLabel(StringLookup.Get(54)) + StringLookup.Get(55), false);
        pageController.Write(StringLookup.Get(56));
        pageController.Write(StringLookup.Get(57));
        title = pageController.GetLabel(StringLookup.Get(61));
      }

      pageController.Write(StringLookup.Get(62));
      pageController.Write(StringLookup.Get(63) + title + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));

      IsEditable = isEditable;

      // Fragment 67 is inserted only when the header is not for the list page. That is the only
      // effect isListPage has.
      pageController.Write(StringLookup.Get(66) + (isListPage ? "" : StringLookup.Get(67)) + StringLookup.Get(68));
      // Second form: it carries the list state. It holds the lookup-31 marker, the sort field and
      // order, the first element index, an empty directory id, and lookup 71 under lookup 28.
      pageController.Write(StringLookup.Get(69) + pageController.ScriptPath + StringLookup.Get(44), false);
      pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(31));
      pageController.RegisterHiddenField(StringLookup.Get(70));
      pageController.RegisterHiddenField(StringLookup.Get(21), sortField);
      pageController.RegisterHiddenField(StringLookup.Get(23), sortOrder);
      pageController.RegisterHiddenField(StringLookup.Get(20), pageFirstElement);
      pageController.RegisterHiddenField(StringLookup.Get(29));
      pageController.RegisterHiddenField(StringLookup.Get(28), StringLookup.Get(71));

      // Every action except lookup 49 gets the search row. The row has a select of searchable
      // columns and a text box prefilled with the current pattern, HTML-encoded.
      if (action != StringLookup.Get(49)) {
        pageController.Write(StringLookup.Get(72));
        pageController.Write(StringLookup.Get(73), false);
        pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(75)) + StringLookup.Get(76), false);
        // Only columns 26 and 78 are offered. ShowList rejects any other searchField with an
        // error, so these two lists must match.
        searchFields.Add(StringLookup.Get(26), pageController.GetLabel(StringLookup.Get(77)));
        searchFields.Add(StringLookup.Get(78), pageController.GetLabel(StringLookup.Get(79)));
        // Sorting by value orders the options by their localized label text, so their order can
        // change with the language rather than with the order of the Add calls.
        searchFields.Sort(KeyedListSortOrder.ByValue);
        pageController.Write(StringLookup.Get(80), false);
        // The current searchField is passed as the selected key, so the select shows the column
        // used by the last search.
        pageController.BuildSelectOptions(searchFields, searchField);
        pageController.Write(StringLookup.Get(81), false);
        pageController.Write(StringLookup.Get(82) + pageController.Server.HtmlEncode(searchPattern) + StringLookup.Get(83), false);
        pageController.Write(StringLookup.Get(84) + pageController.GetLabel(StringLookup.Get(85)) + StringLookup.Get(86), false);
        pageController.Write(StringLookup.Get(56));
        pageController.Write(StringLookup.Get(57));
        pageController.Write(StringLookup.Get(87));
        pageController.Write(StringLookup.Get(88));
        pageController.Write(StringLookup.Get(57));
      }

      pageController.Write(StringLookup.Get(46));
      pageController.Write(StringLookup.Get(65));
    }
    
    ///<summary>
    ///Shows a page listing all known directories, with sorting, searching,
    ///display order changes and deletion.
    ///</summary>
    ///<seealso cref="DirectoryPages.ShowForm"/>
    public static void ShowList(PageController pageController) {
      int moveRowId = 0;
      int pageFirstElement = 0;
      int rowId = 0;
      int userCount = 0;
      int groupCount = 0;
      int totalElements = 0;
      int displayOrder = 0;
      int rowIndex = 0;
      string sortField = null;
      string sortOrder = null;
      string searchField = null;
      string searchPattern = null;
      string moveDirection = null;
      string directoryLabel = null;
      string directoryDescription = null;
      string message = null;
      bool alternateLine = false;
      bool deleteProtectionEnabled = false;
      int deletableCount = 0;
      KeyedList orderByList = null;
      DataSet directories = null;
      DirectoriesManager dManager = null;
      FilterCriteriaCollection filterCriteria = null;
      IDirectoryDeletionRules deletionRules = null;

      // Fetched before anything is written and registered as a hidden field right after the
      // header. ShowForm and ShowHome do the same.
      string csrfToken = pageController.GetDalviVioCsrfToken(true);

      // A move needs both moveRowId (lookup 89, default 0) and moveDirection (lookup 90). A value
      // of 0 or a missing direction skips the move step below.
      moveRowId = pageController.GetInt32HttpParameter(StringLookup.Get(89), 0);
      pageFirstElement = pageController.GetInt32HttpParameter(StringLookup.Get(20), 1);
      sortField = pageController.GetHttpParameter(StringLookup.Get(21), StringLookup.Get(22));
      sortOrder = pageController.GetHttpParameter(StringLookup.Get(23), StringLookup.Get(24));
      searchField = pageController.GetHttpParameter(StringLookup.Get(25), StringLookup.Get(26));
      searchPattern = pageController.GetHttpParameter(StringLookup.Get(27));
      moveDirection = pageController.GetHttpParameter(StringLookup.Get(90));
      // Arrives from the hidden field Save registers under lookup 91 and is shown HTML-encoded
      // above the table.
      message = pageController.GetHttpParameter(StringLookup.Get(91));
      dManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      // The rules object decides row by row whether deletion is allowed. It is consulted only when
      // app setting lookup 165 equals lookup 105.
      deletionRules = DirectoryDeletionRulesFactory.Create(dManager, pageController.DirectoryDeletionRulesAssemblyQualifiedName);

      // An empty or missing pattern leaves this collection empty when it is passed to
      // CountDirectories and GetDirectories.
      filterCriteria = new FilterCriteriaCollection();
      if (!string.IsNullOrEmpty(searchPattern)) {
        // searchField comes straight from the request, so it is checked against the two columns
        // the header offers before it goes into the filter expression. Any other value stops the
        // page with label 93, before any HTML header has been written.
        if (searchField != StringLookup.Get(26) && searchField != StringLookup.Get(78)) {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(92)), pageController.GetLabel(StringLookup.Get(93), searchField));
          return;
        }
        // The pattern is upper-cased. The field is wrapped between fragments 94 and 95 to build
        // the expression compared with Like.
        filterCriteria.Add(new FilterCriteria(searchField, searchPattern.ToUpper(), StringLookup.Get(94) + searchField + StringLookup.Get(95), ComparisonOperators.Like));
      }

      pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(98)), false, false, false, StringLookup.Get(99), true, true, true, "");
      pageController.Write(StringLookup.Get(100) + pageController.JsCommonFolderPath + StringLookup.Get(101));
      pageController.Write(StringLookup.Get(102) + pageController.CssCommonFolderPath + StringLookup.Get(103));

      // The extra script is included only for the Expert edition, and only when app setting lookup
      // 104 equals lookup 105. ShowForm applies the same rule.
      if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Expert && ConfigurationManager.AppSettings[StringLookup.Get(104)] == StringLookup.Get(105)) {
        pageController.Write(StringLookup.Get(106) + pageController.JsCommonFolderPath + StringLookup.Get(107));
      }

      pageController.Write(StringLookup.Get(108));
      pageController.Write(StringLookup.Get(109));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(111));
      pageController.Write(StringLookup.Get(112));
      pageController.Write(StringLookup.Get(113));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(115));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(116));
      pageController.Write(StringLookup.Get(112));
      pageController.Write(StringLookup.Get(113));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(117));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(118));
      pageController.Write(StringLookup.Get(119));
      pageController.Write(StringLookup.Get(120));
      pageController.Write(StringLookup.Get(121));
      pageController.Write(StringLookup.Get(122));
      // Labels placed among these fragments go through FormatUnicodeStringToHexa rather than
      // HtmlEncode, unlike the labels in the table markup.
      pageController.Write(StringLookup.Get(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(124))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(126))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(127));
      pageController.Write(StringLookup.Get(128));
      pageController.Write(StringLookup.Get(129));
      pageController.Write(StringLookup.Get(130));
      pageController.Write(StringLookup.Get(131));
      pageController.Write(StringLookup.Get(132));
      pageController.Write(StringLookup.Get(133));
      pageController.Write(StringLookup.Get(134));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(136));
      pageController.Write(StringLookup.Get(137));

      // The header runs its own database lookup and may throw. DirectoryAdministrationException is
      // reported with its message only, and any other exception with the exception attached. Both
      // cases stop the page.
      try {
        RenderHeader(pageController, StringLookup.Get(33), false, false, true);
        pageController.RegisterHiddenField(StringLookup.Get(138), csrfToken);
      } catch (DirectoryAdministrationException exception) {
        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(139)), exception.Message);
        return;
      } catch (Exception exception) {
        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(139)), exception.Message, exception);
        return;
      }

      // The move runs before counting and fetching, so the list rendered below already shows the
      // new order. The current sort field and order go to MoveDirectoryDisplayOrder with it.
      if (moveDirection != null && moveRowId != 0) {

        orderByList = new KeyedList();
        orderByList.Add(sortField, sortOrder);
        // Only the lookup-140 direction moves down. Any other non-null value, including an empty
        // one, moves up.
        if (moveDirection == StringLookup.Get(140)) {
          try {
            dManager.MoveDirectoryDisplayOrder(moveRowId, RowMoveAction.MoveDown, orderByList);
          } catch {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
            return;
          }
        } else {
          try {
            dManager.MoveDirectoryDisplayOrder(moveRowId, RowMoveAction.MoveUp, orderByList);
          } catch {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
            return;
          }
        }

      }

      // Every database failure on this page ends with the same two labels, 141 and 40, and returns
      // at once.
      try {
        totalElements = dManager.CountDirectories(filterCriteria);
      } catch {
        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
        return;
      }

      // With no rows, only the caption and the column headers are written, using the static
      // ShowListCellHeader. The list forms, the row loop and the delete controls are all skipped.
      if (totalElements == 0) {

        pageController.Write(StringLookup.Get(142));
        pageController.Write(StringLookup.Get(51));
        pageController.Write(StringLookup.Get(143) + pageController.GetLabel(StringLookup.Get(144)) + StringLookup.Get(145));
        pageController.Write(StringLookup.Get(146) + pageController.GetLabel(StringLookup.Get(147)) + StringLookup.Get(145));
        pageController.Write(StringLookup.Get(148) + pageController.GetLabel(StringLookup.Get(149)) + StringLookup.Get(64));
        pageController.Write(StringLookup.Get(150));
        pageController.Write(StringLookup.Get(57));
        pageController.Write(StringLookup.Get(65));
        pageController.Write(StringLookup.Get(151));
        pageController.Write(StringLookup.Get(72));
        pageController.Write(StringLookup.Get(152));
        // The display-order column, and later the move links, appear only when searchPattern is
        // null. An empty pattern adds no filter but still hides them.
        if (searchPattern == null) {
          pageController.ShowListCellHeader(StringLookup.Get(22), pageController.GetLabel(StringLookup.Get(153)), StringLookup.Get(154), sortOrder, sortField, StringLookup.Get(155));
        }
        pageController.ShowListCellHeader(StringLookup.Get(26), pageController.GetLabel(StringLookup.Get(156)), StringLookup.Get(157), sortOrder, sortField);
        pageController.ShowListCellHeader(StringLookup.Get(78), pageController.GetLabel(StringLookup.Get(158)), StringLookup.Get(159), sortOrder, sortField);
        pageController.ShowListCellHeader(StringLookup.Get(160), pageController.GetLabel(StringLookup.Get(161)), StringLookup.Get(162), sortOrder, sortField);
        pageController.ShowListCellHeader(StringLookup.Get(163), pageController.GetLabel(StringLookup.Get(164)), StringLookup.Get(162), sortOrder, sortField);
        pageController.Write(StringLookup.Get(57));
        pageController.Write(StringLookup.Get(65));

      } else {

        orderByList = new KeyedList();
        orderByList.Add(sortField, sortOrder);
        // Uses the same filter as the count and the current sort. The selected columns include 160
        // and 163, which each row reads as its user and group counts.
        try {
          directories = dManager.GetDirectories(0, 0, new string[] { StringLookup.Get(29), StringLookup.Get(26), StringLookup.Get(78), StringLookup.Get(22), StringLookup.Get(160), StringLookup.Get(163) }, orderByList, filterCriteria);
        } catch {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
          if (directories != null) {
            directories.Dispose();
          }
          return;
        }

        // Read once before the loop so every row follows the same protection setting. When it is
        // on, delete checkboxes appear only for rows the deletion rules allow.
        deleteProtectionEnabled = ConfigurationManager.AppSettings[StringLookup.Get(165)] == StringLookup.Get(105);

        pageController.Write(StringLookup.Get(142));
        pageController.Write(StringLookup.Get(51));
        pageController.Write(StringLookup.Get(143) + pageController.GetLabel(StringLookup.Get(144)) + StringLookup.Get(145));
        pageController.Write(StringLookup.Get(146) + pageController.GetLabel(StringLookup.Get(147)) + StringLookup.Get(145));
        pageController.Write(StringLookup.Get(166) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(167))) + StringLookup.Get(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(169))) + StringLookup.Get(170) + pageController.GetLabel(StringLookup.Get(171)) + StringLookup.Get(145));
        // The caption is built from the total returned by CountDirectories, not from the rows
        // read.
        pageController.Write(StringLookup.Get(148) + pageController.GetCountedLabel(StringLookup.Get(172), totalElements) + StringLookup.Get(64));
        pageController.Write(StringLookup.Get(173));
        // A non-empty message is HTML-encoded and wrapped in fragments 175 and 176. Otherwise
        // fragment 177 is written in its place.
        pageController.Write(StringLookup.Get(174) + (string.IsNullOrEmpty(message) ? StringLookup.Get(177) : StringLookup.Get(175) + pageController.Server.HtmlEncode(message) + StringLookup.Get(176)) + StringLookup.Get(178) + pageController.ImagesFolderPath + StringLookup.Get(179));
        pageController.Write(StringLookup.Get(56));
        pageController.Write(StringLookup.Get(57));
        pageController.Write(StringLookup.Get(65));
        pageController.Write(StringLookup.Get(180));
        pageController.Write(StringLookup.Get(181));
        // Three forms follow. The first holds the current sort plus empty fields for move
        // direction, directory id, first element and move row id. The second holds lookup 185. The
        // third holds the list-deletion field together with the search, paging and sort state.
        pageController.Write(StringLookup.Get(182) + pageController.ScriptPath + StringLookup.Get(183), false);
        pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(31));
        pageController.RegisterHiddenField(StringLookup.Get(21), sortField);
        pageController.RegisterHiddenField(StringLookup.Get(23), sortOrder);
        pageController.RegisterHiddenField(StringLookup.Get(90));
        pageController.RegisterHiddenField(StringLookup.Get(29));
        pageController.RegisterHiddenField(StringLookup.Get(20));
        pageController.RegisterHiddenField(StringLookup.Get(89));
        pageController.Write(StringLookup.Get(46));
        pageController.Write(StringLookup.Get(184) + pageController.ScriptPath + StringLookup.Get(183), false);
        pageController.RegisterHiddenField(StringLookup.Get(30));
        pageController.RegisterHiddenField(StringLookup.Get(185));
        pageController.Write(StringLookup.Get(46));
        pageController.Write(StringLookup.Get(186) + pageController.ScriptPath + StringLookup.Get(183), false);
        pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(31));
        // Registered empty. Save reads it with default lookup 435 and deletes the list selection
        // only when it equals lookup 105.
        pageController.RegisterHiddenField(StringLookup.Get(187));
        pageController.RegisterHiddenField(StringLookup.Get(27), searchPattern);
        pageController.RegisterHiddenField(StringLookup.Get(25), searchField);
        pageController.RegisterHiddenField(StringLookup.Get(20), pageFirstElement);
        pageController.RegisterHiddenField(StringLookup.Get(21), sortField);
        pageController.RegisterHiddenField(StringLookup.Get(23), sortOrder);
        pageController.Write(StringLookup.Get(188));
        pageController.Write(StringLookup.Get(136));
        pageController.Write(StringLookup.Get(189));
        pageController.Write(StringLookup.Get(190));
        pageController.Write(StringLookup.Get(72));
        pageController.Write(StringLookup.Get(191));
        pageController.Write(StringLookup.Get(192));
        pageController.Write(StringLookup.Get(193));
        pageController.Write(StringLookup.Get(194));
        pageController.Write(StringLookup.Get(195));
        pageController.Write(StringLookup.Get(196));

        if (searchPattern == null) {
          pageController.ShowListCellHeaderDynamic(StringLookup.Get(22), pageController.GetLabel(StringLookup.Get(153)), StringLookup.Get(154), sortOrder, sortField, StringLookup.Get(155));
        }
        pageController.ShowListCellHeaderDynamic(StringLookup.Get(26), pageController.GetLabel(StringLookup.Get(156)), StringLookup.Get(157), sortOrder, sortField, null);
        pageController.ShowListCellHeaderDynamic(StringLookup.Get(78), pageController.GetLabel(StringLookup.Get(158)), StringLookup.Get(159), sortOrder, sortField, null);
        pageController.ShowListCellHeaderDynamic(StringLookup.Get(160), pageController.GetLabel(StringLookup.Get(161)), StringLookup.Get(162), sortOrder, sortField, null);
        pageController.ShowListCellHeaderDynamic(StringLookup.Get(163), pageController.GetLabel(StringLookup.Get(164)), StringLookup.Get(162), sortOrder, sortField, null);

        pageController.Write(StringLookup.Get(57));
        pageController.Write(StringLookup.Get(197));
        pageController.Write(StringLookup.Get(198));

        // Rows come from the DefaultView of the table under lookup 41, in the order GetDirectories
        // returned them.
        foreach (DataRowView drv in directories.Tables[StringLookup.Get(41)].DefaultView) {

          // Missing values fall back to -1 for the id, 0 for both counts and 1 for the display
          // order.
          rowId = DataAccess.GetInt32FieldValue(drv, StringLookup.Get(29), -1);
          directoryLabel = DataAccess.GetStringFieldValue(drv, StringLookup.Get(26));
          directoryDescription = DataAccess.GetStringFieldValue(drv, StringLookup.Get(78));
          userCount = DataAccess.GetInt32FieldValue(drv, StringLookup.Get(160), 0);
          groupCount = DataAccess.GetInt32FieldValue(drv, StringLookup.Get(163), 0);
          displayOrder = DataAccess.GetInt32FieldValue(drv, StringLookup.Get(22), 1);

          // Toggled before use, so the first row (rowIndex 0) has alternateLine true and takes
          // fragment 200, the second takes 201, and so on in turn.
          alternateLine = !alternateLine;

          // rowIndex is zero-based and increases after each row; it numbers the row and its
          // checkbox. rowId is the database identifier.
          pageController.Write(StringLookup.Get(199) + (!alternateLine ? StringLookup.Get(201) : StringLookup.Get(200)) + StringLookup.Get(202) + rowIndex + StringLookup.Get(203));
          pageController.Write(StringLookup.Get(204), false);

          // With protection on, deletableCount counts the rows that received a checkbox, and
          // refused rows get fragment 208 instead. With protection off, every row gets a checkbox
          // and the count stays 0.
          if (deleteProtectionEnabled) {
            if (deletionRules.IsDirectoryDeletionAllowed(rowId)) {
              deletableCount++;
              pageController.Write(StringLookup.Get(205) + rowIndex + StringLookup.Get(206) + rowId + StringLookup.Get(207), false);
            } else {
              pageController.Write(StringLookup.Get(208), false);
            }
          } else {
            pageController.Write(StringLookup.Get(205) + rowIndex + StringLookup.Get(206) + rowId + StringLookup.Get(207), false);
          }

          pageController.Write(StringLookup.Get(56));

          if (searchPattern == null) {
            pageController.Write(StringLookup.Get(209), false);
            // Both move links carry the row id and its current display order. They are written
            // only when searchPattern is null, in line with the header column.
            pageController.Write(StringLookup.Get(210) + rowId + StringLookup.Get(97) + displayOrder + StringLookup.Get(211) + pageController.ImagesFolderPath + StringLookup.Get(212) + pageController.GetLabel(StringLookup.Get(213)) + StringLookup.Get(214));
            pageController.Write(StringLookup.Get(210) + rowId + StringLookup.Get(97) + displayOrder + StringLookup.Get(215) + pageController.ImagesFolderPath + StringLookup.Get(216) + pageController.GetLabel(StringLookup.Get(217)) + StringLookup.Get(214));
            pageController.Write(StringLookup.Get(56));
          }

          pageController.Write(StringLookup.Get(218), false);
          // The label is HTML-encoded both as link text and inside label 220, and rowId is placed
          // between fragments 221 and 222.
          pageController.Write(StringLookup.Get(219) + pageController.GetLabel(StringLookup.Get(220)) + pageController.Server.HtmlEncode(directoryLabel) + StringLookup.Get(221) + rowId + StringLookup.Get(222) + pageController.Server.HtmlEncode(directoryLabel) + StringLookup.Get(55), false);
          pageController.Write(StringLookup.Get(56));
          pageController.Write(StringLookup.Get(218), false);
          // The full description is written HTML-encoded once, and a copy shortened by Ellipses to
          // DirectoryTruncateValue is written HTML-encoded as well.
          pageController.Write(StringLookup.Get(223) + pageController.Server.HtmlEncode(directoryDescription) + StringLookup.Get(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(directoryDescription, pageController.DirectoryTruncateValue)) + StringLookup.Get(76), false);
          pageController.Write(StringLookup.Get(56));
          pageController.Write(StringLookup.Get(218), false);

          // A count above zero becomes a link built from the row id and the count, with label 224
          // formatted around the encoded directory name. Zero or a missing value writes plain
          // label 227 instead. Group counts below follow the same rule with labels 228 and 230.
          if (userCount > 0) {
            pageController.Write(StringLookup.Get(219) + pageController.GetLabel(StringLookup.Get(224), pageController.Server.HtmlEncode(directoryLabel)) + StringLookup.Get(225) + rowId + StringLookup.Get(226) + userCount + StringLookup.Get(55), false);
          } else {
            pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(227)) + StringLookup.Get(76), false);
          }

          pageController.Write(StringLookup.Get(56));
          pageController.Write(StringLookup.Get(218), false);

          if (groupCount > 0) {
            pageController.Write(StringLookup.Get(219) + pageController.GetLabel(StringLookup.Get(228), pageController.Server.HtmlEncode(directoryLabel)) + StringLookup.Get(229) + rowId + StringLookup.Get(226) + groupCount + StringLookup.Get(55), false);
          } else {
            pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(230)) + StringLookup.Get(76), false);
          }

          pageController.Write(StringLookup.Get(56));
          pageController.Write(StringLookup.Get(231));
          pageController.Write(StringLookup.Get(57));

          rowIndex++;
          
        }

        // Disposed only after the loop, which enumerates a view over this DataSet.
        directories.Dispose();
        
        pageController.Write(StringLookup.Get(232));
        pageController.Write(StringLookup.Get(65));
        pageController.Write(StringLookup.Get(46));
        pageController.Write(StringLookup.Get(195));
        pageController.Write(StringLookup.Get(233));

        // When protection is on and no row could be deleted, an extra block of fragments 234 and
        // 235 is written after the table.
        if (deleteProtectionEnabled && deletableCount == 0) {
          pageController.Write(StringLookup.Get(234));
          pageController.Write(StringLookup.Get(235));
          pageController.Write(StringLookup.Get(136));
        }

      }

      // These closing fragments, 236 to 248, are the same ones ShowForm writes at its end.
      pageController.Write(StringLookup.Get(236));
      pageController.Write(StringLookup.Get(237));
      pageController.Write(StringLookup.Get(238));
      pageController.Write(StringLookup.Get(239));
      pageController.Write(StringLookup.Get(240) + pageController.ImagesFolderPath + StringLookup.Get(241));
      pageController.Write(StringLookup.Get(242));
      pageController.Write(StringLookup.Get(243) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(244))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(246) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(247))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(248));
      pageController.Write(StringLookup.Get(136));

    }

    ///<summary>
    ///Shows the form used to create or modify a directory.
    ///</summary>
    public static void ShowForm(PageController pageController)
    {
      int directoryId = 0;
      int displayOrder = 0;
      int pageFirstElement = 0;
      string directoryLabel = null;
      string directoryDescription = null;
      string isLocked = null;
      string isDefault = null;
      string isLabelLocked = null;
      string isOptionEnabled = null;
      string sortField = null;
      string sortOrder = null;
      string connector = null;
      string mode = null;
      string server = null;
      string rootPath = null;
      string groupQuery = null;
      string userQuery = null;
      string loginId = null;
      string password = null;
      string autoSynchronize = null;
      string optionFlag = null;
      string loginAttribute = null;
      string groupNameAttribute = null;
      string userFilter = null;
      string groupFilter = null;
      string userDeletionAction = null;
      string groupDeletionAction = null;
      string expirationEnabled = null;
      string expirationAction = null;
      string isActive = null;
      string isExtended = null;
      string provisioningMode = null;
      string listState = null;
      string searchField = null;
      string searchPattern = null;
      string searchMode = null;
      string directoryUuid = null;
      bool directoryUpdate = false;
      bool isEditable = false;
      bool isExisting = false;
      bool scimDirectoryExists = false;

      DataSet directory = null;
      DataRow dataRow = null;

      DirectoriesManager dManager = null;
      IDirectoryDeletionRules deletionRules = null;
      KeyedList options = null;

      string csrfToken = pageController.GetDalviVioCsrfToken(true);

      // -1 marks a new directory. Any other value makes directoryUpdate true, and that row is
      // loaded further down.
      directoryId = pageController.GetInt32HttpParameter(StringLookup.Get(29), -1);
      displayOrder = pageController.GetInt32HttpParameter(StringLookup.Get(22), 0);
      pageFirstElement = pageController.GetInt32HttpParameter(StringLookup.Get(20), 1);
      // Unlike ShowList and RenderHeader, the sort field defaults to column 26 here. The value is
      // only echoed back in hidden fields.
      sortField = pageController.GetHttpParameter(StringLookup.Get(21), StringLookup.Get(26));
      sortOrder = pageController.GetHttpParameter(StringLookup.Get(23), StringLookup.Get(24));
      listState = pageController.GetHttpParameter(StringLookup.Get(249));
      searchField = pageController.GetHttpParameter(StringLookup.Get(25));
      searchPattern = pageController.GetHttpParameter(StringLookup.Get(27));
      searchMode = pageController.GetHttpParameter(StringLookup.Get(28));
      // For an existing directory, the stored value replaces this request value when the row is
      // loaded. For a new directory the request value is kept.
      directoryUuid = pageController.GetHttpParameter(StringLookup.Get(250));

      dManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      deletionRules = DirectoryDeletionRulesFactory.Create(dManager, pageController.DirectoryDeletionRulesAssemblyQualifiedName);

      directoryUpdate = !(directoryId == -1);
      options = new KeyedList();
      // Queried before the header and outside any try, so a failure here propagates. The result
      // decides whether connector lookup 475 is offered in the connector select.
      scimDirectoryExists = dManager.IsDirectoryWithScimConnectorExists();

      // Same header call as ShowList, except the last argument is lookup 251.
      pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(98)), false, false, false, StringLookup.Get(99), true, true, true, StringLookup.Get(251));
      pageController.Write(StringLookup.Get(100) + pageController.JsCommonFolderPath + StringLookup.Get(101));
      pageController.Write(StringLookup.Get(102) + pageController.CssCommonFolderPath + StringLookup.Get(103));

      if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Expert && ConfigurationManager.AppSettings[StringLookup.Get(104)] == StringLookup.Get(105)) {
        pageController.Write(StringLookup.Get(106) + pageController.JsCommonFolderPath + StringLookup.Get(107));
      }

      pageController.Write(StringLookup.Get(239));
      pageController.Write(StringLookup.Get(252));
      // Label 254 is encoded with HttpContext.Current.Server.HtmlEncode. Save uses the same label
      // when it rejects a user filter that contains fragment 714.
      pageController.Write(StringLookup.Get(253) + HttpContext.Current.Server.HtmlEncode(pageController.GetLabel(StringLookup.Get(254))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(255));
      pageController.Write(StringLookup.Get(256));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(257));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(259));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(260));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(261));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(262));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(263));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(264));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(265));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(266));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(267));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(268));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(269));
      pageController.Write(StringLookup.Get(270));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(271));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(273))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(274))) + StringLookup.Get(275));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(277));
      pageController.Write(StringLookup.Get(278));
      pageController.Write(StringLookup.Get(279));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(280));
      pageController.Write(StringLookup.Get(281));
      pageController.Write(StringLookup.Get(282));
      pageController.Write(StringLookup.Get(283));
      pageController.Write(StringLookup.Get(284));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(260));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(285));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(286))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(274))) + StringLookup.Get(275));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(280));
      pageController.Write(StringLookup.Get(281));
      pageController.Write(StringLookup.Get(279));
      pageController.Write(StringLookup.Get(287));
      pageController.Write(StringLookup.Get(288));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(289));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(290));
      pageController.Write(StringLookup.Get(270));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(271));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(273))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(274))) + StringLookup.Get(275));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(291));
      pageController.Write(StringLookup.Get(278));
      pageController.Write(StringLookup.Get(279));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(280));
      pageController.Write(StringLookup.Get(281));
      pageController.Write(StringLookup.Get(282));
      pageController.Write(StringLookup.Get(283));
      pageController.Write(StringLookup.Get(284));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(260));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(285));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(292))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(272) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(274))) + StringLookup.Get(275));
      pageController.Write(StringLookup.Get(276));
      pageController.Write(StringLookup.Get(280));
      pageController.Write(StringLookup.Get(281));
      pageController.Write(StringLookup.Get(279));
      pageController.Write(StringLookup.Get(287));
      pageController.Write(StringLookup.Get(288));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(293));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(294) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(295))) + StringLookup.Get(296) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(297))) + StringLookup.Get(298) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(299))) + StringLookup.Get(300));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(284));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(301) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(302))) + StringLookup.Get(296) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(303))) + StringLookup.Get(298) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(299))) + StringLookup.Get(300));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(284));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(304));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(305));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(306));
      pageController.Write(StringLookup.Get(307));
      pageController.Write(StringLookup.Get(308));
      pageController.Write(StringLookup.Get(309));
      pageController.Write(StringLookup.Get(310));
      pageController.Write(StringLookup.Get(311));
      pageController.Write(StringLookup.Get(312));
      pageController.Write(StringLookup.Get(313));
      pageController.Write(StringLookup.Get(314));
      pageController.Write(StringLookup.Get(315));
      pageController.Write(StringLookup.Get(316));
      pageController.Write(StringLookup.Get(317));
      pageController.Write(StringLookup.Get(318));
      pageController.Write(StringLookup.Get(319));
      pageController.Write(StringLookup.Get(320));
      pageController.Write(StringLookup.Get(321));
      pageController.Write(StringLookup.Get(322));
      pageController.Write(StringLookup.Get(323));
      pageController.Write(StringLookup.Get(324));

      // The blocks below differ by directoryUpdate. An existing directory gets fragments 325 to
      // 328 and the 330 to 335 set in three places. A new one gets 336 and 337 or 359 and 360
      // instead.
      if (directoryUpdate) {
        pageController.Write(StringLookup.Get(325));
        pageController.Write(StringLookup.Get(326));
        pageController.Write(StringLookup.Get(327));
        pageController.Write(StringLookup.Get(258));
        pageController.Write(StringLookup.Get(328));
        pageController.Write(StringLookup.Get(135));
      }

      pageController.Write(StringLookup.Get(329));
      pageController.Write(StringLookup.Get(258));

      if (directoryUpdate) {
        pageController.Write(StringLookup.Get(330));
        pageController.Write(StringLookup.Get(331));
        pageController.Write(StringLookup.Get(332));
        pageController.Write(StringLookup.Get(333));
        pageController.Write(StringLookup.Get(334));
        pageController.Write(StringLookup.Get(335));
      } else {
        pageController.Write(StringLookup.Get(336));
        pageController.Write(StringLookup.Get(337));
      }

      pageController.Write(StringLookup.Get(338));
      pageController.Write(StringLookup.Get(339));
      pageController.Write(StringLookup.Get(340));
      pageController.Write(StringLookup.Get(341));
      pageController.Write(StringLookup.Get(342));
      pageController.Write(StringLookup.Get(343));
      pageController.Write(StringLookup.Get(344));
      pageController.Write(StringLookup.Get(345));
      pageController.Write(StringLookup.Get(346));
      pageController.Write(StringLookup.Get(347));
      pageController.Write(StringLookup.Get(348));
      pageController.Write(StringLookup.Get(349));
      pageController.Write(StringLookup.Get(350));
      pageController.Write(StringLookup.Get(351));
      pageController.Write(StringLookup.Get(352));
      pageController.Write(StringLookup.Get(353));
      pageController.Write(StringLookup.Get(354));
      pageController.Write(StringLookup.Get(355));
      pageController.Write(StringLookup.Get(356));
      pageController.Write(StringLookup.Get(357));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(358));
      pageController.Write(StringLookup.Get(258));

      if (directoryUpdate) {
        pageController.Write(StringLookup.Get(330));
        pageController.Write(StringLookup.Get(331));
        pageController.Write(StringLookup.Get(332));
        pageController.Write(StringLookup.Get(333));
        pageController.Write(StringLookup.Get(334));
        pageController.Write(StringLookup.Get(335));
      } else {
        pageController.Write(StringLookup.Get(359));
        pageController.Write(StringLookup.Get(360));
      }

      pageController.Write(StringLookup.Get(338));
      pageController.Write(StringLookup.Get(361));
      pageController.Write(StringLookup.Get(343));
      pageController.Write(StringLookup.Get(344));
      pageController.Write(StringLookup.Get(345));
      pageController.Write(StringLookup.Get(346));
      pageController.Write(StringLookup.Get(347));
      pageController.Write(StringLookup.Get(348));
      pageController.Write(StringLookup.Get(349));
      pageController.Write(StringLookup.Get(350));
      pageController.Write(StringLookup.Get(351));
      pageController.Write(StringLookup.Get(352));
      pageController.Write(StringLookup.Get(362));
      pageController.Write(StringLookup.Get(363));
      pageController.Write(StringLookup.Get(364));
      pageController.Write(StringLookup.Get(357));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(365));
      pageController.Write(StringLookup.Get(258));

      if (directoryUpdate) {
        pageController.Write(StringLookup.Get(330));
        pageController.Write(StringLookup.Get(331));
        pageController.Write(StringLookup.Get(332));
        pageController.Write(StringLookup.Get(333));
        pageController.Write(StringLookup.Get(334));
        pageController.Write(StringLookup.Get(335));
      } else {
        pageController.Write(StringLookup.Get(359));
        pageController.Write(StringLookup.Get(360));
      }

      pageController.Write(StringLookup.Get(338));
      pageController.Write(StringLookup.Get(366));
      pageController.Write(StringLookup.Get(367));
      pageController.Write(StringLookup.Get(340));
      pageController.Write(StringLookup.Get(341));
      pageController.Write(StringLookup.Get(343));
      pageController.Write(StringLookup.Get(344));
      pageController.Write(StringLookup.Get(345));
      pageController.Write(StringLookup.Get(346));
      pageController.Write(StringLookup.Get(347));
      pageController.Write(StringLookup.Get(348));
      pageController.Write(StringLookup.Get(349));
      pageController.Write(StringLookup.Get(350));
      pageController.Write(StringLookup.Get(351));
      pageController.Write(StringLookup.Get(352));
      pageController.Write(StringLookup.Get(368));
      pageController.Write(StringLookup.Get(369));
      pageController.Write(StringLookup.Get(354));
      pageController.Write(StringLookup.Get(355));
      pageController.Write(StringLookup.Get(357));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(370));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(371));
      pageController.Write(StringLookup.Get(338));
      pageController.Write(StringLookup.Get(372));
      pageController.Write(StringLookup.Get(373));
      pageController.Write(StringLookup.Get(374));
      pageController.Write(StringLookup.Get(375));
      pageController.Write(StringLookup.Get(376));
      pageController.Write(StringLookup.Get(377));
      pageController.Write(StringLookup.Get(378));
      pageController.Write(StringLookup.Get(379));
      pageController.Write(StringLookup.Get(380));
      pageController.Write(StringLookup.Get(381));
      pageController.Write(StringLookup.Get(357));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(260));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(382));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(383));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(384));
      pageController.Write(StringLookup.Get(385));
      pageController.Write(StringLookup.Get(258));
      pageController.Write(StringLookup.Get(386));
      pageController.Write(StringLookup.Get(135));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(387));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(388));
      pageController.Write(StringLookup.Get(389));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(390));
      pageController.Write(StringLookup.Get(110));
      pageController.Write(StringLookup.Get(391));
      pageController.Write(StringLookup.Get(392));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(393));
      pageController.Write(StringLookup.Get(394));
      pageController.Write(StringLookup.Get(395) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(396))) + StringLookup.Get(125));
      pageController.Write(StringLookup.Get(395) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(169))) + StringLookup.Get(397));
      pageController.Write(StringLookup.Get(398));
      pageController.Write(StringLookup.Get(399));
      pageController.Write(StringLookup.Get(400));
      pageController.Write(StringLookup.Get(278));
      pageController.Write(StringLookup.Get(401));
      pageController.Write(StringLookup.Get(402));
      pageController.Write(StringLookup.Get(403));
      pageController.Write(StringLookup.Get(114));
      pageController.Write(StringLookup.Get(136));
      pageController.Write(StringLookup.Get(137));

      // The row is loaded only after all the static script above is written, so a load error
      // appears after that output.
      if (directoryUpdate) {

        try {
          // Columns 404, 163 and 160 are requested on top of the default set. A failure and an
          // empty result both dispose the DataSet and return. A missing row shows labels 139 and
          // 42, as RenderHeader does.
          directory = dManager.GetDirectory(directoryId, new string[] { StringLookup.Get(404), StringLookup.Get(163), StringLookup.Get(160) });
        } catch {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
          if (directory != null) {
            directory.Dispose();
          }
          return;
        }

        if (directory.Tables[StringLookup.Get(41)].Rows.Count > 0) {
          dataRow = directory.Tables[StringLookup.Get(41)].Rows[0];
        } else {
          directory.Dispose();
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(139)), pageController.GetLabel(StringLookup.Get(42)));
          return;
        }

        // Every field is read as a string except the display order, an int with default 0. The
        // stored password is read too, but it reaches the page only as a mask below.
        directoryDescription = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(78));
        directoryLabel = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(26));
        displayOrder = DataAccess.GetInt32FieldValue(dataRow, StringLookup.Get(22), 0);
        isLocked = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(405));
        isLabelLocked = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(406));
        isOptionEnabled = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(407));
        isDefault = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(408));
        connector = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(409));
        mode = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(410));
        server = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(411));
        rootPath = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(412));
        userQuery = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(413));
        groupQuery = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(414));
        loginId = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(415));
        password = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(416));
        autoSynchronize = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(418));
        optionFlag = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(419));
        loginAttribute = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(420));
        groupNameAttribute = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(421));
        userFilter = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(422));
        groupFilter = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(423));
        userDeletionAction = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(424));
        groupDeletionAction = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(425));
        expirationEnabled = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(426));
        expirationAction = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(427));
        isActive = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(428));
        isExtended = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(429));
        provisioningMode = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(430));
        // Replaces the identifier read from the request with the stored one.
        directoryUuid = DataAccess.GetStringFieldValue(dataRow, StringLookup.Get(431));
        // Disposed once the values are copied into locals; nothing below reads the DataSet.
        directory.Dispose();

        // && binds tighter than ||, so this is: (connector is not 432 and at least one of server,
        // rootPath, userQuery, groupQuery is non-empty) or connector is 71 or connector is 433.
        // Connector 432 with a server gives false, 447 with only groupQuery gives true, and 71
        // with everything empty gives true.
        isEditable = connector != StringLookup.Get(432) && (!string.IsNullOrEmpty(server) || !string.IsNullOrEmpty(rootPath) || !string.IsNullOrEmpty(userQuery) || !string.IsNullOrEmpty(groupQuery)) || connector == StringLookup.Get(71) || connector == StringLookup.Get(433);
        isExisting = true;

      } else {

        // New directories start with these defaults: both deletion actions lookup 434, option flag
        // and active lookup 105, expiration and extended lookup 435. isEditable stays false and
        // the connector fields stay null.
        directoryId = -1;
        userDeletionAction = StringLookup.Get(434);
        groupDeletionAction = StringLookup.Get(434);
        optionFlag = StringLookup.Get(105);
        expirationEnabled = StringLookup.Get(435);
        isActive = StringLookup.Get(105);
        isExtended = StringLookup.Get(435);

      }

      try {
        // Uses action 47 for an existing directory and 48 for a new one. Only
        // DirectoryAdministrationException is caught here, so the plain Exception that
        // RenderHeader throws on a query failure propagates.
        RenderHeader(pageController, directoryUpdate ? StringLookup.Get(47) : StringLookup.Get(48), isEditable, isExisting, false);
        pageController.RegisterHiddenField(StringLookup.Get(138), csrfToken);
      } catch (DirectoryAdministrationException exception) {
        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(139)), exception.Message);
        return;
      }

      pageController.Write(StringLookup.Get(436));
      pageController.Write(StringLookup.Get(51));

      if (directoryUpdate) {
        // For an existing directory the caption is label 438 formatted with the id.
        pageController.Write(StringLookup.Get(437) + pageController.GetLabel(StringLookup.Get(438), directoryId), false);
        pageController.Write(StringLookup.Get(56));
      } else {
        pageController.Write(StringLookup.Get(439));
      }

      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      // Three forms. The first posts lookup 442 under 30, the id under 444 and an empty 443. The
      // second posts the id and an action chosen from the connector. The third holds what Save
      // reads, such as the id under 29, the display order under 22 and the empty deletion field
      // under 454.
      pageController.Write(StringLookup.Get(440) + pageController.ScriptPath + StringLookup.Get(441), false);
      pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(442));
      pageController.RegisterHiddenField(StringLookup.Get(443));
      pageController.RegisterHiddenField(StringLookup.Get(444), directoryId);
      pageController.Write(StringLookup.Get(46));
      pageController.Write(StringLookup.Get(445) + pageController.ScriptPath + StringLookup.Get(446), false);
      pageController.RegisterHiddenField(StringLookup.Get(444), directoryId);

      // With connector 447, an empty groupQuery selects action 449 instead of 448. Every other
      // connector uses 448.
      if (connector == StringLookup.Get(447)) {
        pageController.RegisterHiddenField(StringLookup.Get(30), string.IsNullOrEmpty(groupQuery) ? StringLookup.Get(449) : StringLookup.Get(448));
      } else {
        pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(448));
      }

      pageController.Write(StringLookup.Get(46));
      pageController.Write(StringLookup.Get(450) + pageController.ScriptPath + StringLookup.Get(451), false);
      pageController.RegisterHiddenField(StringLookup.Get(30), StringLookup.Get(452));
      pageController.RegisterHiddenField(StringLookup.Get(29), directoryId);
      pageController.RegisterHiddenField(StringLookup.Get(22), displayOrder);
      pageController.RegisterHiddenField(StringLookup.Get(20), pageFirstElement);
      pageController.RegisterHiddenField(StringLookup.Get(453));
      pageController.RegisterHiddenField(StringLookup.Get(454));
      pageController.RegisterHiddenField(StringLookup.Get(249), listState);
      // The lock flags are echoed for an existing directory and forced to lookup 435 for a new
      // one. Save reads them back under the same names, 405 and 406, with default 435.
      pageController.RegisterHiddenField(StringLookup.Get(405), directoryUpdate ? isLocked : StringLookup.Get(435));
      pageController.RegisterHiddenField(StringLookup.Get(406), directoryUpdate ? isLabelLocked : StringLookup.Get(435));
      pageController.RegisterHiddenField(StringLookup.Get(25), searchField);
      pageController.RegisterHiddenField(StringLookup.Get(27), searchPattern);
      pageController.RegisterHiddenField(StringLookup.Get(28), searchMode);

      // When the label is locked, the label is also registered here under lookup 26, the name Save
      // reads it from, and its text input gets fragment 460.
      if (isLabelLocked == StringLookup.Get(105)) {
        pageController.RegisterHiddenField(StringLookup.Get(26), directoryLabel);
      }

      pageController.RegisterHiddenField(StringLookup.Get(21), sortField);
      pageController.RegisterHiddenField(StringLookup.Get(23), sortOrder);
      pageController.Write(StringLookup.Get(455));
      pageController.Write(StringLookup.Get(456));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(458)) + StringLookup.Get(64));
      // Fragment 460 is added when either lock flag equals lookup 105. The description and
      // connection inputs below add it only for isLocked.
      pageController.Write(StringLookup.Get(459) + (directoryUpdate ? pageController.Server.HtmlEncode(directoryLabel) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) || isLabelLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(461));

      if (directoryUpdate) {
        // For an existing directory the stored label is also kept under lookup 462.
        pageController.RegisterHiddenField(StringLookup.Get(462), directoryLabel);
      }

      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(463)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(464) + (directoryUpdate ? pageController.Server.HtmlEncode(directoryDescription) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(465));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(466)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467));
      // Checkboxes take fragment 469 when isLocked equals lookup 105, and fragment 470 when their
      // own stored value does.
      pageController.Write(StringLookup.Get(468) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(469) : "") + (isDefault == StringLookup.Get(105) ? StringLookup.Get(470) : "") + StringLookup.Get(471), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(472)) + StringLookup.Get(76));
      pageController.Write(StringLookup.Get(473));
      pageController.Write(StringLookup.Get(474) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(477)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467));
      pageController.Write(StringLookup.Get(478) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(469) : "") + (isOptionEnabled == StringLookup.Get(105) ? StringLookup.Get(470) : "") + StringLookup.Get(471), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(479)) + StringLookup.Get(76));
      pageController.Write(StringLookup.Get(473));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(480)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(481) + (isLabelLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(36), false);

      // The connector select always lists 432, 433, 447 and 71. Lookup 475 is added when no
      // directory uses it yet, or, since && binds tighter than ||, when this existing directory
      // already has it. Save enforces the same rule with IsOtherDirectoryWithScimConnectorExists.
      options.Add(StringLookup.Get(432), pageController.GetLabel(StringLookup.Get(482)));
      options.Add(StringLookup.Get(433), pageController.GetLabel(StringLookup.Get(483)));
      options.Add(StringLookup.Get(447), pageController.GetLabel(StringLookup.Get(484)));
      options.Add(StringLookup.Get(71), pageController.GetLabel(StringLookup.Get(485)));
      if (!scimDirectoryExists || directoryUpdate && connector == StringLookup.Get(475)) {
        options.Add(StringLookup.Get(475), pageController.GetLabel(StringLookup.Get(486)));
      }
      // The stored connector is preselected; for a new directory it is null.
      pageController.BuildSelectOptions(options, connector);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      // Each row below may get fragment 476 depending on the stored connector, decided once when
      // the page is built. This row gets it when connector is 432 or empty, and the next one when
      // connector is neither 71 nor empty.
      pageController.Write(StringLookup.Get(488) + (connector == StringLookup.Get(432) || string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(489) + (connector != StringLookup.Get(71) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(490)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(491));

      // options is reused for every select. Clear must come first, or the previous select's
      // entries would be offered again.
      options.Clear();
      options.Add(StringLookup.Get(492), pageController.GetLabel(StringLookup.Get(493)));
      options.Add(StringLookup.Get(494), pageController.GetLabel(StringLookup.Get(495)));
      options.Add(StringLookup.Get(97), pageController.GetLabel(StringLookup.Get(496)));
      pageController.BuildSelectOptions(options, mode);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      // Server row: fragment 476 unless connector is 433 or empty.
      pageController.Write(StringLookup.Get(497) + (connector != StringLookup.Get(433) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(498)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(499) + (directoryUpdate ? pageController.Server.HtmlEncode(server) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(465));
      pageController.Write(StringLookup.Get(57));
      // Group and user query rows: fragment 476 unless connector is 447 or empty. The stored
      // queries go HTML-encoded between fragments 471 and 504.
      pageController.Write(StringLookup.Get(500) + (connector != StringLookup.Get(447) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(501) + pageController.GetLabel(StringLookup.Get(502)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(503) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(471) + (directoryUpdate ? pageController.Server.HtmlEncode(groupQuery) : "") + StringLookup.Get(504));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(505) + (connector != StringLookup.Get(447) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(501) + pageController.GetLabel(StringLookup.Get(506)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(507) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(471) + (directoryUpdate ? pageController.Server.HtmlEncode(userQuery) : "") + StringLookup.Get(504));
      pageController.Write(StringLookup.Get(57));
      // Root path row: fragment 476 unless connector is 71 or empty.
      pageController.Write(StringLookup.Get(508) + (connector != StringLookup.Get(71) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(509)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(510) + (directoryUpdate ? pageController.Server.HtmlEncode(rootPath) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(465));
      pageController.Write(StringLookup.Get(57));
      // The ternary is inverted here, so the login row gets fragment 476 only when connector is 71
      // or 475. The password row follows the same rule.
      pageController.Write(StringLookup.Get(511) + (connector != StringLookup.Get(71) && connector != StringLookup.Get(475) ? "" : StringLookup.Get(476)) + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(512)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(513) + (directoryUpdate ? pageController.Server.HtmlEncode(loginId) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(465));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(514) + (connector != StringLookup.Get(71) && connector != StringLookup.Get(475) ? "" : StringLookup.Get(476)) + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(515)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467));
      pageController.Write(StringLookup.Get(516), false);

      // The password box is filled with a mask of the stored value, never the value itself. Mode
      // 517 uses the AES mask with the key. Otherwise an empty key gives the key-less MD5 mask and
      // a set key the keyed one. Save rebuilds the mask from the stored value and treats an equal
      // post as unchanged, so both methods must pick the mask the same way.
      if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == StringLookup.Get(517)) {
        pageController.Write(CryptographyHelper.CreateMaskAes(password, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '), false);
      } else if (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey)) {
        pageController.Write(CryptographyHelper.MD5CreateMask(password, ' '), false);
      } else {
        pageController.Write(CryptographyHelper.MD5CreateMask(password, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '), false);
      }

      pageController.Write(StringLookup.Get(518) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(461));
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      // Rows tied to connector 475 work the other way round: this row and those marked the same
      // way below get fragment 476 only when connector is 475.
      pageController.Write(StringLookup.Get(519) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(520)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467));
      pageController.Write(StringLookup.Get(521), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(522)) + StringLookup.Get(76), false);
      // A new directory always gets fragment 470 on the auto-synchronize box. An existing one gets
      // it only when its stored value equals lookup 105.
      pageController.Write(StringLookup.Get(523) + (directoryUpdate ? (autoSynchronize == StringLookup.Get(105) ? StringLookup.Get(470) : "") : StringLookup.Get(470)) + StringLookup.Get(524), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(525)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(526) + (connector != StringLookup.Get(433) && !string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(527));
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(528)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(529));
      pageController.Write(StringLookup.Get(530) + (optionFlag == StringLookup.Get(105) ? StringLookup.Get(470) : "") + StringLookup.Get(531), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(532)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(473));
      pageController.Write(StringLookup.Get(533) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(534)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(535));

      options.Clear();
      // Builds the login attribute list from 30 lookup pairs. option runs 536, 538, … 594, with
      // the key at option and its label at option + 1, so the last pair is 594 and 595. Another
      // pair would need the bound raised by 2, keeping keys on even indices.
      for (int option = 536; option <= 594; option += 2) {
        options.Add(StringLookup.Get(option), pageController.GetLabel(StringLookup.Get(option + 1)));
      }
      pageController.BuildSelectOptions(options, loginAttribute);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(596) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(597)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(598));

      options.Clear();
      options.Add(StringLookup.Get(599), pageController.GetLabel(StringLookup.Get(600)));
      options.Add(StringLookup.Get(78), pageController.GetLabel(StringLookup.Get(601)));
      // Key 594 is also the last key of the login attribute list above.
      options.Add(StringLookup.Get(594), pageController.GetLabel(StringLookup.Get(602)));
      pageController.BuildSelectOptions(options, groupNameAttribute);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(603) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(604)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(605) + (directoryUpdate ? pageController.Server.HtmlEncode(userFilter) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(471), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(606) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(607)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(608) + (directoryUpdate ? pageController.Server.HtmlEncode(groupFilter) : "") + StringLookup.Get(176) + (isLocked == StringLookup.Get(105) ? StringLookup.Get(460) : "") + StringLookup.Get(471), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(609) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(610)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467));
      pageController.Write(StringLookup.Get(611));

      options.Clear();
      options.Add(StringLookup.Get(612), pageController.GetLabel(StringLookup.Get(613)));
      options.Add(StringLookup.Get(614), pageController.GetLabel(StringLookup.Get(615)));
      options.Add(StringLookup.Get(434), pageController.GetLabel(StringLookup.Get(616)));
      pageController.BuildSelectOptions(options, userDeletionAction);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(617) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(618)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(619));

      options.Clear();
      options.Add(StringLookup.Get(612), pageController.GetLabel(StringLookup.Get(620)));
      options.Add(StringLookup.Get(614), pageController.GetLabel(StringLookup.Get(621)));
      options.Add(StringLookup.Get(434), pageController.GetLabel(StringLookup.Get(622)));
      pageController.BuildSelectOptions(options, groupDeletionAction);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(623)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      // The two radios are complementary: exactly one gets fragment 470. The first gets it when
      // isActive equals lookup 105, and the second otherwise, null included.
      pageController.Write(StringLookup.Get(624) + (isActive == StringLookup.Get(105) ? StringLookup.Get(470) : string.Empty) + StringLookup.Get(625) + pageController.GetLabel(StringLookup.Get(626)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(627) + (isActive != StringLookup.Get(105) ? StringLookup.Get(470) : string.Empty) + StringLookup.Get(628) + pageController.GetLabel(StringLookup.Get(629)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(630)) + StringLookup.Get(64));
      // The extended checkbox takes fragment 469 when isActive equals lookup 105, so unlike the
      // other checkboxes it follows isActive rather than isLocked.
      pageController.Write(StringLookup.Get(631) + (isActive == StringLookup.Get(105) ? StringLookup.Get(469) : "") + (isExtended == StringLookup.Get(105) ? StringLookup.Get(470) : "") + StringLookup.Get(471), false);
      pageController.Write(StringLookup.Get(473));
      pageController.Write(StringLookup.Get(632) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(633)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(634));

      options.Clear();
      options.Add(StringLookup.Get(635), pageController.GetLabel(StringLookup.Get(636)));
      options.Add(StringLookup.Get(637), pageController.GetLabel(StringLookup.Get(638)));
      pageController.BuildSelectOptions(options, provisioningMode);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(639) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(640)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      pageController.Write(StringLookup.Get(641));

      options.Clear();
      options.Add(StringLookup.Get(435), pageController.GetLabel(StringLookup.Get(642)));
      options.Add(StringLookup.Get(105), pageController.GetLabel(StringLookup.Get(643)));
      // Sorted by label, so the two expiration choices appear in the order of their localized
      // text.
      options.Sort(KeyedListSortOrder.ByValue);
      pageController.BuildSelectOptions(options, expirationEnabled);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(644) + (connector == StringLookup.Get(475) ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(645)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(467), false);
      // The expiration action select gets fragment 647 unless expirationEnabled equals lookup 105.
      // A new directory starts at 435, so it gets it.
      pageController.Write(StringLookup.Get(646) + (expirationEnabled != StringLookup.Get(105) ? StringLookup.Get(647) : "") + StringLookup.Get(36));

      options.Clear();
      options.Add(StringLookup.Get(648), pageController.GetLabel(StringLookup.Get(649)));
      options.Add(StringLookup.Get(650), pageController.GetLabel(StringLookup.Get(651)));
      options.Add(StringLookup.Get(652), pageController.GetLabel(StringLookup.Get(653)));
      pageController.BuildSelectOptions(options, expirationAction);

      pageController.Write(StringLookup.Get(487));
      pageController.Write(StringLookup.Get(57));
      // The identifier row gets fragment 476 except for an existing directory with connector 475.
      // Save stores an identifier only for that connector, generating one when none is posted.
      pageController.Write(StringLookup.Get(654) + (connector != StringLookup.Get(475) || !directoryUpdate ? StringLookup.Get(476) : "") + StringLookup.Get(183));
      pageController.Write(StringLookup.Get(457) + pageController.GetLabel(StringLookup.Get(655)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(656) + pageController.Server.HtmlEncode(directoryUuid) + StringLookup.Get(83), false);
      pageController.Write(StringLookup.Get(657) + pageController.GetLabel(StringLookup.Get(658)) + StringLookup.Get(55), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));

      if (directoryUpdate) {
        pageController.Write(StringLookup.Get(659) + 200 + StringLookup.Get(660));
      } else {
        pageController.Write(StringLookup.Get(659) + 200 + StringLookup.Get(95));
      }

      pageController.Write(StringLookup.Get(136));
      pageController.Write(StringLookup.Get(195));
      pageController.Write(StringLookup.Get(661));
      pageController.Write(StringLookup.Get(72));
      pageController.Write(StringLookup.Get(662), false);

      // Buttons. A locked directory gets only an element with label 664. An existing one gets a
      // button labelled 666, two buttons that take fragment 476 for connector 432, 475 or none,
      // one that takes 676 when not editable, and a delete control. A new one gets a single button
      // labelled 666.
      if (isLocked == StringLookup.Get(105)) {
        pageController.Write(StringLookup.Get(663) + pageController.GetLabel(StringLookup.Get(664)) + StringLookup.Get(76), false);
      } else if (directoryUpdate) {
        pageController.Write(StringLookup.Get(665) + pageController.GetLabel(StringLookup.Get(666)) + StringLookup.Get(83), false);
        pageController.Write(StringLookup.Get(667) + pageController.GetLabel(StringLookup.Get(668)) + StringLookup.Get(669) + (connector == StringLookup.Get(432) || connector == StringLookup.Get(475) || string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(207), false);
        pageController.Write(StringLookup.Get(670) + pageController.GetLabel(StringLookup.Get(671)) + StringLookup.Get(672) + (connector == StringLookup.Get(432) || connector == StringLookup.Get(475) || string.IsNullOrEmpty(connector) ? StringLookup.Get(476) : "") + StringLookup.Get(207), false);
        pageController.Write(StringLookup.Get(673) + pageController.GetLabel(StringLookup.Get(674)) + StringLookup.Get(675) + (isEditable ? "" : StringLookup.Get(676)) + StringLookup.Get(461), false);

        // Same protection rule as the list. With the setting on, the delete control uses fragment
        // 677 only if the rules allow deleting this id, and 680 otherwise.
        if (ConfigurationManager.AppSettings[StringLookup.Get(165)] == StringLookup.Get(105)) {
          if (deletionRules.IsDirectoryDeletionAllowed(directoryId)) {
            pageController.Write(StringLookup.Get(677) + pageController.GetLabel(StringLookup.Get(678)) + StringLookup.Get(679), false);
          } else {
            pageController.Write(StringLookup.Get(680) + pageController.GetLabel(StringLookup.Get(678)) + StringLookup.Get(83), false);
          }
        } else {
          pageController.Write(StringLookup.Get(677) + pageController.GetLabel(StringLookup.Get(678)) + StringLookup.Get(679), false);
        }
      } else {
        pageController.Write(StringLookup.Get(681) + pageController.GetLabel(StringLookup.Get(666)) + StringLookup.Get(83), false);
      }

      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(46));
      pageController.Write(StringLookup.Get(682));
      pageController.Write(StringLookup.Get(683));
      pageController.Write(StringLookup.Get(236));
      pageController.Write(StringLookup.Get(237));
      pageController.Write(StringLookup.Get(238));
      pageController.Write(StringLookup.Get(239));
      pageController.Write(StringLookup.Get(240) + pageController.ImagesFolderPath + StringLookup.Get(241));
      pageController.Write(StringLookup.Get(242));
      pageController.Write(StringLookup.Get(243) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(244))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(246) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(247))) + StringLookup.Get(245));
      // Beyond the closing shared with ShowList, the form adds three more hex-formatted labels,
      // 685, 687 and 689, and fragments 690 to 696.
      pageController.Write(StringLookup.Get(684) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(685))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(686) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(687))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(688) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.Get(689))) + StringLookup.Get(245));
      pageController.Write(StringLookup.Get(690));
      pageController.Write(StringLookup.Get(691));
      pageController.Write(StringLookup.Get(248));
      pageController.Write(StringLookup.Get(692));
      pageController.Write(StringLookup.Get(693));
      pageController.Write(StringLookup.Get(694));
      pageController.Write(StringLookup.Get(695));
      pageController.Write(StringLookup.Get(696));
      pageController.Write(StringLookup.Get(136));

    }


    ///<summary>
    ///Handles directory administration operations: deletion of the directories selected in the list,
    ///deletion of a single directory, or creation and modification of a directory from the form.
    ///</summary>
    public static void Save(PageController pageController) {
      int directoryId = 0;
      int displayOrder = 0;
      int rowId = 0;
      string directoryLabel = null;
      string directoryDescription = null;
      string isDefault = null;
      string isOptionEnabled = null;
      string isLocked = null;
      string isLabelLocked = null;
      string server = null;
      string connector = null;
      string mode = null;
      string groupQuery = null;
      string userQuery = null;
      string rootPath = null;
      string loginId = null;
      string password = null;
      string isSynchronized = null;
      string autoSynchronize = null;
      string optionFlag = null;
      string loginAttribute = null;
      string groupNameAttribute = null;
      string userFilter = null;
      string groupFilter = null;
      string userDeletionAction = null;
      string groupDeletionAction = null;
      string expirationEnabled = null;
      string expirationAction = null;
      string additionalSetting = null;
      string isActive = null;
      string isExtended = null;
      string provisioningMode = null;
      string mappingXml = null;
      string deletedIds = null;
      string deletedLabels = null;
      string message = null;
      string directoryUuid = null;
      bool isNew = false;
      bool isDeletion = false;
      bool isListDeletion = false;
      bool labelExists = false;
      bool labelAvailable = true;
      bool connectorChanged = false;
      bool scimDirectoryExists = false;

      DirectoriesManager dManager = null;
      DataSet directory = null;
      DataRow dataRow = null;
      Hashtable groupFieldMappings = null;
      Hashtable userFieldMappings = null;
      DataSet deletedDirectories = null;
      KeyedList orderByList = null;
      FilterCriteriaCollection filterCriteria = null;
      IDirectoryDeletionRules deletionRules = null;

      // Every field comes from the request. Flag fields default to lookup 435 when absent, except
      // isActive, which defaults to lookup 105.
      directoryId = pageController.GetInt32HttpParameter(StringLookup.Get(29), -1);
      displayOrder = pageController.GetInt32HttpParameter(StringLookup.Get(22), 0);
      directoryLabel = pageController.GetHttpParameter(StringLookup.Get(26));
      directoryDescription = pageController.GetHttpParameter(StringLookup.Get(78));
      isDefault = pageController.GetHttpParameter(StringLookup.Get(408), StringLookup.Get(435));
      isOptionEnabled = pageController.GetHttpParameter(StringLookup.Get(407), StringLookup.Get(435));
      isLocked = pageController.GetHttpParameter(StringLookup.Get(405), StringLookup.Get(435));
      isLabelLocked = pageController.GetHttpParameter(StringLookup.Get(406), StringLookup.Get(435));
      // ShowForm registers this field empty under lookup 454. A deletion happens only when it
      // equals lookup 105.
      string deleteRequested = pageController.GetHttpParameter(StringLookup.Get(454), StringLookup.Get(435));
      connector = pageController.GetHttpParameter(StringLookup.Get(698));
      mode = pageController.GetHttpParameter(StringLookup.Get(410));
      server = pageController.GetHttpParameter(StringLookup.Get(411));
      groupQuery = pageController.GetHttpParameter(StringLookup.Get(414));
      userQuery = pageController.GetHttpParameter(StringLookup.Get(413));
      rootPath = pageController.GetHttpParameter(StringLookup.Get(412));
      loginId = pageController.GetHttpParameter(StringLookup.Get(415));
      password = pageController.GetHttpParameter(StringLookup.Get(416));

      // Any connector other than 432 and 475, a missing one included, marks the directory as
      // synchronized and takes autoSynchronize from the request. Connectors 432 and 475 force both
      // to lookup 435.
      if (connector != StringLookup.Get(432) && connector != StringLookup.Get(475)) {
        isSynchronized = StringLookup.Get(105);
        autoSynchronize = pageController.GetHttpParameter(StringLookup.Get(699), StringLookup.Get(435));
      } else {
        isSynchronized = StringLookup.Get(435);
        autoSynchronize = StringLookup.Get(435);
      }

      optionFlag = pageController.GetHttpParameter(StringLookup.Get(700), StringLookup.Get(435));
      loginAttribute = pageController.GetHttpParameter(StringLookup.Get(420));
      groupNameAttribute = pageController.GetHttpParameter(StringLookup.Get(421));
      userFilter = pageController.GetHttpParameter(StringLookup.Get(422));
      groupFilter = pageController.GetHttpParameter(StringLookup.Get(423));
      userDeletionAction = pageController.GetHttpParameter(StringLookup.Get(701));
      groupDeletionAction = pageController.GetHttpParameter(StringLookup.Get(702));
      expirationEnabled = pageController.GetHttpParameter(StringLookup.Get(426), StringLookup.Get(435));
      expirationAction = pageController.GetHttpParameter(StringLookup.Get(427));
      additionalSetting = pageController.GetHttpParameter(StringLookup.Get(703));
      isActive = pageController.GetHttpParameter(StringLookup.Get(428), StringLookup.Get(105));
      isExtended = pageController.GetHttpParameter(StringLookup.Get(429), StringLookup.Get(435));
      provisioningMode = pageController.GetHttpParameter(StringLookup.Get(430));
      // Posted by the third list form under lookup 187, with default 435.
      string listDeleteRequested = pageController.GetHttpParameter(StringLookup.Get(187), StringLookup.Get(435));
      directoryUuid = pageController.GetHttpParameter(StringLookup.Get(250));

      dManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      deletionRules = DirectoryDeletionRulesFactory.Create(dManager, pageController.DirectoryDeletionRulesAssemblyQualifiedName);

      isListDeletion = listDeleteRequested == StringLookup.Get(105);
      // A negative id means create; ShowForm posts -1 for a new directory.
      isNew = directoryId < 0;
      isDeletion = deleteRequested == StringLookup.Get(105);

      groupFieldMappings = new Hashtable();
      userFieldMappings = new Hashtable();

      // The header is built before any check, so each error message below appears inside this
      // page.
      pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(98)), true, false, false, StringLookup.Get(99), true);

      // Three paths: list deletion, single deletion, or create and update. Each reaches the same
      // response form at the end unless an error returns early.
      if (isListDeletion) {

        try {
          // Ids arrive in one parameter, lookup 96, split on the character from lookup 97. Entries
          // that are not valid Int32 values are skipped, so pieces 4, x and 9 try to delete 4 and
          // 9 only.
          foreach (string id in pageController.GetHttpParameter(StringLookup.Get(96), "").Split(new char[] { Convert.ToChar(StringLookup.Get(97)) })) {

            if (ConvertHelper.IsInt32(id)) {
              rowId = Convert.ToInt32(id);
              // Only ids whose deletion returns DirectoryDeletionLevels.Light are collected for
              // the message. Other results add nothing to it.
              if (dManager.TryToDeleteDirectory(rowId, deletionRules) == DirectoryDeletionLevels.Light) {
                deletedIds = deletedIds + id + StringLookup.Get(97);
              }
            }

          }

          // deletedIds stays null when no id qualified, and then no message is built. Otherwise
          // trailing ',' characters are trimmed, and the ids feed an In filter that reads the
          // labels back sorted by column 26.
          if (!string.IsNullOrEmpty(deletedIds)) {
            deletedIds = deletedIds.TrimEnd(',');
            filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria(StringLookup.Get(29), deletedIds, ComparisonOperators.In));
            orderByList = new KeyedList() { { StringLookup.Get(26), StringLookup.Get(24) } };

            deletedDirectories = dManager.GetDirectories(0, 0, new string[] { StringLookup.Get(26) }, orderByList, filterCriteria);
            // The labels are joined with fragment 704 and appended to label 705. The response
            // registers the result as the message ShowList displays.
            deletedLabels = StringsHelper.Join(StringLookup.Get(704), deletedDirectories.Tables[StringLookup.Get(41)].Rows, StringLookup.Get(26));
            deletedDirectories.Dispose();

            message = pageController.GetLabel(StringLookup.Get(705)) + StringLookup.Get(704) + deletedLabels;
          }

          // Display orders are renumbered after every list deletion, whatever the results. Any
          // failure in this block shows labels 706 and 707.
          dManager.ReOrderDirectories();
        } catch {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(706)), pageController.GetLabel(StringLookup.Get(707)));
          return;
        }

      } else {

        // The posted label is normalized and limited to DirectoryNameMaxLength before every check,
        // so existence is tested on the same form of the label that is stored.
        directoryLabel = StringsHelper.ConvertStringToLiteralIdentifier(directoryLabel, pageController.DirectoryNameMaxLength, true);

        try {
          labelExists = dManager.DirectoryExists(directoryLabel);
        } catch {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
          return;
        }

        // Create fails with label 708 if the label is taken. A deletion fails with label 42 if the
        // label is unknown.
        if (isNew && labelExists) {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(708)), pageController.GetLabel(StringLookup.Get(709)));
          return;
        }

        if (isDeletion && !labelExists) {
          pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(710)), pageController.GetLabel(StringLookup.Get(42)));
          return;
        }

        // For an update the label must not belong to another directory. The second DirectoryExists
        // call also gets directoryId, and a false result is the error case with label 711. The
        // label is HTML-encoded for this call only.
        if (!isDeletion && !isNew) {
          try {
            labelAvailable = dManager.DirectoryExists(pageController.Server.HtmlEncode(directoryLabel), directoryId);
          } catch {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
            return;
          }

          if (!labelAvailable) {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(711)), pageController.GetLabel(StringLookup.Get(709)));
            return;
          }
        }

        // At most one directory may use connector 475. On a create or an update, another directory
        // already using it stops the save with label 713, matching the filter ShowForm applies to
        // its connector select.
        if (connector == StringLookup.Get(475)) {
          if (isNew || !isDeletion) {
            try {
              scimDirectoryExists = dManager.IsOtherDirectoryWithScimConnectorExists(directoryId);
            } catch {
              pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
              return;
            }

            if (scimDirectoryExists) {
              pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(712)), pageController.GetLabel(StringLookup.Get(713)));
              return;
            }
          }
        }

        // A single deletion that returns Light builds a message. Any other result renumbers the
        // display orders instead.
        if (isDeletion) {

          try {
            if (dManager.TryToDeleteDirectory(directoryId, deletionRules) == DirectoryDeletionLevels.Light) {
              message = pageController.GetLabel(StringLookup.Get(705)) + StringLookup.Get(704) + directoryLabel;
            } else {
              dManager.ReOrderDirectories();
            }
          } catch {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
            return;
          }

        } else {

          // A user filter containing fragment 714 is rejected before anything is written to the
          // database.
          if (!string.IsNullOrEmpty(userFilter) && userFilter.Contains(StringLookup.Get(714))) {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(715)), pageController.GetLabel(StringLookup.Get(254)));
            return;
          }

          // All reads and writes of the row share one catch. Any failure shows labels 141 and 40
          // and returns before the response form.
          try {

            // A new row comes from the empty DataSet's table and is added to it only at the end.
            // An existing row is the stored one, and its connector is compared with the posted
            // value to set connectorChanged.
            if (isNew) {
              directory = dManager.GetEmptyDirectory();
              dataRow = directory.Tables[StringLookup.Get(41)].NewRow();
            } else {
              directory = dManager.GetDirectory(directoryId);
              if (directory.Tables[StringLookup.Get(41)].Rows.Count > 0) {
                dataRow = directory.Tables[StringLookup.Get(41)].Rows[0];
                connectorChanged = connector != dataRow[StringLookup.Get(409)].ToString();
              } else {
                directory.Dispose();
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(710)), pageController.GetLabel(StringLookup.Get(42)));
                return;
              }
            }

            // New rows get their id and display order from the manager. Updates keep the display
            // order posted in the hidden field under lookup 22.
            if (isNew) {
              dataRow[StringLookup.Get(29)] = dManager.GetNewDirectoryIdentifier();
              dataRow[StringLookup.Get(22)] = dManager.GetNewDirectoryDisplayOrder();
            } else {
              dataRow[StringLookup.Get(22)] = displayOrder;
            }

            // A locked label is never overwritten, so the stored label stays even if a different
            // value is posted.
            if (isLabelLocked != StringLookup.Get(105)) {
              dataRow[StringLookup.Get(26)] = StringsHelper.ConvertStringToLiteralIdentifier(directoryLabel, pageController.DirectoryNameMaxLength, true);
            }

            dataRow[StringLookup.Get(78)] = directoryDescription;
            dataRow[StringLookup.Get(408)] = isDefault;
            dataRow[StringLookup.Get(407)] = isOptionEnabled;
            dataRow[StringLookup.Get(405)] = isLocked;
            dataRow[StringLookup.Get(406)] = isLabelLocked;
            // For connector 475, most connection settings are stored as null whatever was posted,
            // and the provisioning mode is forced to lookup 635.
            dataRow[StringLookup.Get(578)] = connector != StringLookup.Get(475) ? server : null;
            dataRow[StringLookup.Get(409)] = connector;
            dataRow[StringLookup.Get(410)] = connector != StringLookup.Get(475) ? mode : null;
            dataRow[StringLookup.Get(411)] = connector != StringLookup.Get(475) ? server : null;
            dataRow[StringLookup.Get(414)] = connector != StringLookup.Get(475) ? groupQuery : null;
            dataRow[StringLookup.Get(413)] = connector != StringLookup.Get(475) ? userQuery : null;
            dataRow[StringLookup.Get(412)] = connector != StringLookup.Get(475) ? rootPath : null;
            dataRow[StringLookup.Get(428)] = isActive;
            dataRow[StringLookup.Get(429)] = isExtended;
            dataRow[StringLookup.Get(430)] = connector != StringLookup.Get(475) ? provisioningMode : StringLookup.Get(635);
            dataRow[StringLookup.Get(716)] = connector != StringLookup.Get(475) ? additionalSetting : null;
            dataRow[StringLookup.Get(415)] = connector != StringLookup.Get(475) ? loginId : null;

            // Passwords are kept only for connectors 433 and 447. An empty post clears the column
            // with DBNull, and any other connector sets it to null.
            if (connector == StringLookup.Get(433) || connector == StringLookup.Get(447)) {
              if (!string.IsNullOrEmpty(password)) {

                // A post equal to the mask of the stored password, which is what ShowForm put in
                // the field, means unchanged, so the stored value stays. Mode 517 compares with
                // the AES mask and re-encrypts with AES. Mode 717 compares with the MD5 mask,
                // keyed or not by whether a key is set, and re-encrypts the same way. Any other
                // mode leaves the column untouched.
                if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == StringLookup.Get(517) && password != CryptographyHelper.CreateMaskAes(Convert.ToString(dataRow[StringLookup.Get(416)]), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' ')) {
                  dataRow[StringLookup.Get(416)] = CryptographyHelper.EncryptAes(password, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
                } else if (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode == StringLookup.Get(717)) {
                  if (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey)) {
                    if (password != CryptographyHelper.MD5CreateMask(Convert.ToString(dataRow[StringLookup.Get(416)]), ' ')) {
                      dataRow[StringLookup.Get(416)] = CryptographyHelper.MD5Encrypt(password);
                    }
                  } else if (password != CryptographyHelper.MD5CreateMask(Convert.ToString(dataRow[StringLookup.Get(416)]), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' ')) {
                    dataRow[StringLookup.Get(416)] = CryptographyHelper.MD5Encrypt(password, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
                  }
                }

              } else {
                dataRow[StringLookup.Get(416)] = DBNull.Value;
              }
            } else {
              dataRow[StringLookup.Get(416)] = null;
            }

            dataRow[StringLookup.Get(417)] = connector != StringLookup.Get(475) ? isSynchronized : null;
            dataRow[StringLookup.Get(418)] = connector != StringLookup.Get(475) ? autoSynchronize : null;
            dataRow[StringLookup.Get(419)] = connector != StringLookup.Get(475) ? optionFlag : null;
            dataRow[StringLookup.Get(420)] = connector != StringLookup.Get(475) ? loginAttribute : null;
            dataRow[StringLookup.Get(421)] = connector != StringLookup.Get(475) ? groupNameAttribute : null;
            dataRow[StringLookup.Get(422)] = connector != StringLookup.Get(475) ? userFilter : null;
            dataRow[StringLookup.Get(423)] = connector != StringLookup.Get(475) ? groupFilter : null;
            dataRow[StringLookup.Get(424)] = connector != StringLookup.Get(475) ? userDeletionAction : null;
            dataRow[StringLookup.Get(425)] = connector != StringLookup.Get(475) ? groupDeletionAction : null;
            dataRow[StringLookup.Get(426)] = connector != StringLookup.Get(475) ? expirationEnabled : null;
            dataRow[StringLookup.Get(427)] = connector != StringLookup.Get(475) ? expirationAction : null;

            // Connectors 433, 432 and 475 store no field mappings. For the others, the default
            // mappings are written only for a new directory or a changed connector, so an
            // unchanged connector keeps its stored mappings.
            if (connector == StringLookup.Get(433) || connector == StringLookup.Get(432) || connector == StringLookup.Get(475)) {
              dataRow[StringLookup.Get(718)] = null;
              dataRow[StringLookup.Get(719)] = null;
            } else if (connectorChanged | isNew) {

              // Each mapping becomes Get(720) + field + Get(183) + mapped value + Get(721), and
              // the list is wrapped in fragments 722 and 723. mappingXml starts null, and null
              // adds nothing to a concatenation, so an empty table yields just the wrapper.
              // Hashtable order is unspecified, so entry order can vary.
              SynchronizationManager.LoadGroupFieldsMapping(groupFieldMappings);
              SynchronizationManager.LoadUserFieldsMapping(userFieldMappings);

              foreach (string groupField in groupFieldMappings.Keys) {
                mappingXml = mappingXml + StringLookup.Get(720) + groupField + StringLookup.Get(183) + groupFieldMappings[groupField] + StringLookup.Get(721);
              }

              dataRow[StringLookup.Get(719)] = StringLookup.Get(722) + mappingXml + StringLookup.Get(723);

              // Reset so that the user mappings do not begin with the group entries.
              mappingXml = null;

              foreach (string userField in userFieldMappings.Keys) {
                mappingXml = mappingXml + StringLookup.Get(720) + userField + StringLookup.Get(183) + userFieldMappings[userField] + StringLookup.Get(721);
              }

              dataRow[StringLookup.Get(718)] = StringLookup.Get(722) + mappingXml + StringLookup.Get(723);
            }

            // Connector 475 keeps a posted identifier. Without one it gets Base64 of the UTF-8
            // text of a new Guid: the 36-character Guid string is 36 bytes, which encodes to 48
            // characters. Other connectors clear the column.
            if (connector == StringLookup.Get(475)) {
              if (string.IsNullOrEmpty(directoryUuid)) {
                dataRow[StringLookup.Get(431)] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
              } else {
                dataRow[StringLookup.Get(431)] = directoryUuid;
              }
            } else {
              dataRow[StringLookup.Get(431)] = null;
            }

            // A new row has to be added to the table before UpdateDirectory, or it would not be
            // part of the DataSet being saved.
            if (isNew) {
              directory.Tables[StringLookup.Get(41)].Rows.Add(dataRow);
            }

            // Read before saving so that the response can carry the id, new or existing.
            directoryId = DataAccess.GetInt32FieldValue(dataRow, StringLookup.Get(29), -1);
            dManager.UpdateDirectory(directory);

            // Making this directory the default is a separate call made after the save, using the
            // id now stored in the row.
            if (isDefault == StringLookup.Get(105)) {
              dManager.SetDefaultDirectory(Convert.ToInt32(dataRow[StringLookup.Get(29)]));
            }

          } catch {
            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.Get(141)), pageController.GetLabel(StringLookup.Get(40)));
            return;
          }

          directory.Dispose();

        }

      }

      // The response is a form of hidden fields aimed at ScriptPath. After a deletion it carries
      // lookup 31 under 30 and an empty id; otherwise action 726 and the saved id. Sort, paging,
      // search and list state are copied from this request, and message is the text ShowList
      // displays.
      pageController.Write(StringLookup.Get(724));
      pageController.Write(StringLookup.Get(725) + pageController.ScriptPath + StringLookup.Get(183), false);
      pageController.RegisterHiddenField(StringLookup.Get(30), isDeletion | isListDeletion ? StringLookup.Get(31) : StringLookup.Get(726));
      pageController.RegisterHiddenField(StringLookup.Get(29), isDeletion | isListDeletion ? string.Empty : directoryId.ToString());
      pageController.RegisterHiddenField(StringLookup.Get(21), pageController.GetHttpParameter(StringLookup.Get(21)));
      pageController.RegisterHiddenField(StringLookup.Get(23), pageController.GetHttpParameter(StringLookup.Get(23)));
      pageController.RegisterHiddenField(StringLookup.Get(20), pageController.GetHttpParameter(StringLookup.Get(20)));
      pageController.RegisterHiddenField(StringLookup.Get(25), pageController.GetHttpParameter(StringLookup.Get(25)));
      pageController.RegisterHiddenField(StringLookup.Get(27), pageController.GetHttpParameter(StringLookup.Get(27)));
      pageController.RegisterHiddenField(StringLookup.Get(28), pageController.GetHttpParameter(StringLookup.Get(28)));
      pageController.RegisterHiddenField(StringLookup.Get(249), pageController.GetHttpParameter(StringLookup.Get(249)));
      pageController.RegisterHiddenField(StringLookup.Get(91), message);
      pageController.Write(StringLookup.Get(46));
      pageController.Write(StringLookup.Get(108));
      pageController.Write(StringLookup.Get(727));
      pageController.Write(StringLookup.Get(136));
      pageController.Write(StringLookup.Get(237));
      pageController.Write(StringLookup.Get(238));
    }    
    
    ///<summary>
    ///Shows the administration home page.
    ///</summary>
    ///<seealso cref="DirectoryPages.ShowList"/>
    ///<seealso cref="DirectoryPages.ShowForm"/>
    ///<seealso cref="DirectoryPages.Save"/>
    public static void ShowHome(PageController pageController){

      // Fetched first and registered as a hidden field right after the opening fragment, as in the
      // other pages.
      string csrfToken = pageController.GetDalviVioCsrfToken(true);

      // Title label 728. The second argument is true, as in Save, and false in ShowList and
      // ShowForm.
      pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.Get(728)), true, false, false, StringLookup.Get(99), true, true, true, "");
      pageController.Write(StringLookup.Get(729));
      pageController.RegisterHiddenField(StringLookup.Get(138), csrfToken);
      pageController.Write(StringLookup.Get(730));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(731), false);
      pageController.Write(StringLookup.Get(74) + pageController.GetLabel(StringLookup.Get(732)) + StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(51));
      pageController.Write(StringLookup.Get(733), false);
      pageController.Write(StringLookup.Get(74), false);
      pageController.Write(pageController.GetLabel(StringLookup.Get(734)), false);
      pageController.Write(StringLookup.Get(76), false);
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(735));
      pageController.Write(StringLookup.Get(51));
      // Each home entry repeats one pattern: a container fragment, an image from ImagesFolderPath,
      // then a title and a description label. The last two entries close with fragment 64 and an
      // extra row end.
      pageController.Write(StringLookup.Get(736));
      pageController.Write(StringLookup.Get(737));
      pageController.Write(StringLookup.Get(738));
      pageController.Write(StringLookup.Get(739) + pageController.ImagesFolderPath + StringLookup.Get(740));
      pageController.Write(StringLookup.Get(741), false);
      pageController.Write(StringLookup.Get(742) + pageController.GetLabel(StringLookup.Get(743)) + StringLookup.Get(744), false);
      pageController.Write(StringLookup.Get(745) + pageController.GetLabel(StringLookup.Get(746)) + StringLookup.Get(747));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(748));
      pageController.Write(StringLookup.Get(738));
      pageController.Write(StringLookup.Get(739) + pageController.ImagesFolderPath + StringLookup.Get(749));
      pageController.Write(StringLookup.Get(741), false);
      pageController.Write(StringLookup.Get(742) + pageController.GetLabel(StringLookup.Get(750)) + StringLookup.Get(744), false);
      pageController.Write(StringLookup.Get(745) + pageController.GetLabel(StringLookup.Get(751)) + StringLookup.Get(747));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(752));
      pageController.Write(StringLookup.Get(738));
      pageController.Write(StringLookup.Get(739) + pageController.ImagesFolderPath + StringLookup.Get(753));
      pageController.Write(StringLookup.Get(741), false);
      pageController.Write(StringLookup.Get(742) + pageController.GetLabel(StringLookup.Get(754)) + StringLookup.Get(744), false);
      pageController.Write(StringLookup.Get(745) + pageController.GetLabel(StringLookup.Get(755)) + StringLookup.Get(747));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(756));
      pageController.Write(StringLookup.Get(738));
      pageController.Write(StringLookup.Get(739) + pageController.ImagesFolderPath + StringLookup.Get(757));
      pageController.Write(StringLookup.Get(741), false);
      pageController.Write(StringLookup.Get(742) + pageController.GetLabel(StringLookup.Get(758)) + StringLookup.Get(744), false);
      pageController.Write(StringLookup.Get(745) + pageController.GetLabel(StringLookup.Get(759)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(760));
      pageController.Write(StringLookup.Get(738));
      pageController.Write(StringLookup.Get(739) + pageController.ImagesFolderPath + StringLookup.Get(761));
      pageController.Write(StringLookup.Get(741), false);
      pageController.Write(StringLookup.Get(742) + pageController.GetLabel(StringLookup.Get(762)) + StringLookup.Get(744), false);
      pageController.Write(StringLookup.Get(745) + pageController.GetLabel(StringLookup.Get(763)) + StringLookup.Get(64));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(56));
      pageController.Write(StringLookup.Get(764));
      pageController.Write(StringLookup.Get(57));
      pageController.Write(StringLookup.Get(65));
      pageController.Write(StringLookup.Get(237));
      pageController.Write(StringLookup.Get(238));

    }
    
  }
}
