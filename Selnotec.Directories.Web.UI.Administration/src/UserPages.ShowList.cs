/*
 * Renders the administration list of users as a paged, sortable HTML table. ShowList reads filter,
 * sort and paging values from the request and turns them into a FilterCriteriaCollection. It asks
 * DirectoriesManager first for a count and then for one page of rows, and it writes markup through
 * the PageController as it goes. A failure during validation or data access writes an error
 * message and returns at that point, so the response holds whatever was written before it. The
 * column headers and the row cells both depend on whether directoryId and directoryPrimitiveId are
 * both -1, and the hidden fields registered near the end hold the current keyword, sort, page and
 * directory values.
 */
namespace Selnotec.Directories.Web.UI.Administration
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Data;

    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.My.Text;
    using Selnotec.Web.UI;

    public partial class UserPages
    {
        /// <summary>
        /// Writes the whole page in one pass: the header and includes, the user form from
        /// RenderUserPage, then either an empty table shell or one page of rows, then the closing
        /// block. The search-field check returns before any header is written. Every later failure
        /// returns after part of the page has already been written, so the error message follows
        /// that partial output.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            int directoryCount;
            int pageCount;
            // tableWidthPercentage is set from AdministrationListPageSize and is passed to
            // GetUsers as the number of rows per page, whatever its name suggests.
            int tableWidthPercentage;
            int tableWidthPixel;
            int primitiveId;
            int directoryPrimitiveId;
            int userId;
            int currentIndex;
            int directoryId;
            int lastConnectorId;
            // rowIndex counts the rows written in the loop, starting at 0, and is spliced into
            // each row's markup. alternateLine starts false and flips before each row is written,
            // so the first row takes the true branch.
            int rowIndex = 0;
            int? defaultDirectoryId;
            string csrfToken;
            string identifier;
            string firstName;
            string lastName;
            string enabled;
            string privileged;
            string observed;
            string external;
            string sortField;
            string sortOrder;
            string searchForFieldIdentifier;
            string searchForKeyword;
            string userFilter;
            string userSearchMode;
            string pageMessage;
            bool alternateLine = false;
            IEnumerator pages;
            IEnumerator filterFields;
            DataRowView dataRowView;
            KeyedList filterFieldLabels;
            DataSet users;
            DirectoriesManager directoriesManager;
            FilterCriteriaCollection filterCriteriaCollection;

            // get the CSRF token
            csrfToken = pageController.GetDalviVioCsrfToken(true);

            // Integer request values fall back to -1 when absent. Further down, -1 (or, for some
            // of them, anything not above zero) means that no criterion is added for that value.
            userId = pageController.GetInt32HttpParameter(StringLookup.eb(978), -1);
            directoryPrimitiveId = pageController.GetInt32HttpParameter(StringLookup.eb(29), -1);
            lastConnectorId = pageController.GetInt32HttpParameter(StringLookup.eb(766), -1);
            pageController.GetInt32HttpParameter(StringLookup.eb(1720), -1);

            // get current page number
            currentIndex = pageController.GetInt32HttpParameter(StringLookup.eb(20), 1);

            // The default sort field is label eb(1359) formatted with the two field keys eb(1703)
            // and eb(1704). The first column header is built from this same expression, so a
            // request with no sort parameter starts sorted by that column.
            sortField = pageController.GetHttpParameter(StringLookup.eb(21), pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1703), StringLookup.eb(1704) }));
            sortOrder = pageController.GetHttpParameter(StringLookup.eb(23), StringLookup.eb(24));
            pageController.GetHttpParameter(StringLookup.eb(1736));
            // searchForFieldIdentifier defaults to eb(538), the key that selects the two-field
            // name search below. A keyword sent without a field therefore searches both name
            // fields.
            searchForFieldIdentifier = pageController.GetHttpParameter(StringLookup.eb(25), StringLookup.eb(538));
            searchForKeyword = pageController.GetHttpParameter(StringLookup.eb(27));
            pageController.GetHttpParameter(StringLookup.eb(28), StringLookup.eb(71));
            primitiveId = pageController.GetInt32HttpParameter(StringLookup.eb(1709), -1);
            // userFilter and userSearchMode both have defaults. userSearchMode keeps the value
            // sent in the request only when userFilter equals eb(979), as checked just after the
            // directory id is read.
            userFilter = pageController.GetHttpParameter(StringLookup.eb(1705), StringLookup.eb(1706));
            userSearchMode = pageController.GetHttpParameter(StringLookup.eb(1707), StringLookup.eb(1708));
            pageMessage = pageController.GetHttpParameter(StringLookup.eb(91));

            // number of lines displayed per page
            tableWidthPercentage = pageController.AdministrationListPageSize;
            tableWidthPixel = pageController.AdministrationListPageCount;

            // One manager serves the default-directory lookup, the count and the page queries.
            // DirectoryDeletionRulesFactory.Create is called with it and with the configured
            // assembly-qualified name before any of those calls run.
            directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            DirectoryDeletionRulesFactory.Create(directoriesManager, pageController.DirectoryDeletionRulesAssemblyQualifiedName);

            // list criteria
            filterCriteriaCollection = new FilterCriteriaCollection();

            // if the directory id is not set, use the default directory id
            defaultDirectoryId = directoriesManager.GetDefaultDirectoryId();

            // A request value overrides the default directory. With no request value and no
            // default directory, GetValueOrDefault(-1) gives -1, which adds no directory criterion
            // and selects the wider layout with one extra header and one extra cell per row.
            directoryId = pageController.GetInt32HttpParameter(StringLookup.eb(185), defaultDirectoryId.GetValueOrDefault(-1));

            // For any other userFilter value the search mode is reset to its default eb(1708), and
            // the value sent in the request is dropped. Both CountUsers and GetUsers receive this
            // mode, so the count and the page always use the same one.
            if (userFilter != StringLookup.eb(979))
            {
                userSearchMode = StringLookup.eb(1708);
            }

            // With the default field and a non-empty keyword, one FilterCriteria is added for each
            // of eb(538) and eb(540), the keys the row loop reads into lastName and firstName. The
            // keyword is uppercased and matched with Contains. An empty or null keyword adds no
            // text criterion in either branch.
            if (searchForFieldIdentifier == StringLookup.eb(538) && !string.IsNullOrEmpty(searchForKeyword))
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(538), searchForKeyword.ToUpper(), StringLookup.eb(1737), ComparisonOperators.Contains));
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(540), searchForKeyword.ToUpper(), StringLookup.eb(1738), ComparisonOperators.Contains));
            }
            else if (!string.IsNullOrEmpty(searchForKeyword))
            {
                // Allowed search fields are the ones BuildFilteredFields adds, plus the eb(599)
                // entry added here. The requested field must appear as a key in this list.
                KeyedList filterFieldIdentifiers = new KeyedList();

                BuildFilteredFields(pageController, filterFieldIdentifiers);
                filterFieldIdentifiers.Add(StringLookup.eb(599), pageController.GetLabel(StringLookup.eb(1520)));

                // An unknown field writes an error and returns before the HTML header, before any
                // table output and before the count query runs.
                if (!filterFieldIdentifiers.Contains(searchForFieldIdentifier))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(92)), pageController.GetLabel(StringLookup.eb(93), searchForFieldIdentifier));

                    return;
                }

                // Only a field that passed the check above reaches this criterion. Its third
                // argument is built by placing the identifier between eb(94) and eb(95).
                filterCriteriaCollection.Add(new FilterCriteria(searchForFieldIdentifier, searchForKeyword.ToUpper(), StringLookup.eb(94) + searchForFieldIdentifier + StringLookup.eb(95), ComparisonOperators.Contains));
            }

            // directoryPrimitiveId and lastConnectorId add a criterion only when they are above
            // zero, so 0 and negative values are ignored. directoryId and primitiveId below are
            // tested only against -1. For example, a directoryId of 0 adds an Equal-0 criterion,
            // while a lastConnectorId of 0 adds none.
            if (directoryPrimitiveId > 0)
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(29), directoryPrimitiveId, ComparisonOperators.Equal));
            }

            if (lastConnectorId > 0)
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(766), lastConnectorId, ComparisonOperators.Equal));
            }

            // directoryId and directoryPrimitiveId both filter on field key eb(29). When both are
            // set, the collection holds two Equal criteria on that key, each with its own value.
            if (directoryId != -1)
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(29), directoryId, ComparisonOperators.Equal));
            }

            if (primitiveId != -1)
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(1720), primitiveId, ComparisonOperators.Equal));
            }

            // userFilter maps to Equal criteria on two flag fields, eb(979) and eb(635), each
            // compared with eb(105) or eb(435). For example, a userFilter equal to eb(979) adds
            // eb(979) = eb(105) here. Provided it differs from eb(635) and eb(1708), it then falls
            // into the else below and also adds eb(635) = eb(435).
            if (userFilter == StringLookup.eb(979))
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(979), StringLookup.eb(105), ComparisonOperators.Equal));
            }

            if (userFilter == StringLookup.eb(1728))
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(979), StringLookup.eb(435), ComparisonOperators.Equal));
            }

            // Only eb(635) sets this flag to eb(105). Every other non-null value except the
            // default eb(1708) adds it as eb(435), so this criterion combines with whichever of
            // the two ifs above matched.
            if (userFilter == StringLookup.eb(635))
            {
                filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(635), StringLookup.eb(105), ComparisonOperators.Equal));
            }
            else
            {
                if (userFilter != StringLookup.eb(1708) && userFilter != null)
                {
                    filterCriteriaCollection.Add(new FilterCriteria(StringLookup.eb(635), StringLookup.eb(435), ComparisonOperators.Equal));
                }
            }

            // Output starts here. Any later failure leaves this header, and whatever was written
            // after it, in front of the error message.
            pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.eb(1575)), false, false, false, StringLookup.eb(99), true, true, true, "");

            // The extra include is written only when the edition is Enterprise and the app setting
            // eb(104) equals eb(105). Its path is built from JsCommonFolderPath.
            if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise && ConfigurationManager.AppSettings[StringLookup.eb(104)] == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(106) + pageController.JsCommonFolderPath + StringLookup.eb(107));
            }

            // The script include and the stylesheet include are written on every request that gets
            // this far, using JsCommonFolderPath and CssCommonFolderPath.
            pageController.Write(StringLookup.eb(100) + pageController.JsCommonFolderPath + StringLookup.eb(101));
            pageController.Write(StringLookup.eb(102) + pageController.CssCommonFolderPath + StringLookup.eb(103));

            pageController.Write(StringLookup.eb(239));
            pageController.Write(StringLookup.eb(1739));
            pageController.Write(StringLookup.eb(801));
            pageController.Write(StringLookup.eb(802));
            // The label eb(274) goes through FormatUnicodeStringToHexa before it is spliced into
            // the output, so it is written in that formatted form rather than as raw text. The
            // same handling recurs in the toolbar and in the closing block.
            pageController.Write(StringLookup.eb(803) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(274))) + StringLookup.eb(805));
            pageController.Write(StringLookup.eb(114));

            // A second block of the same shape follows. It uses a different opening string,
            // eb(1740) and eb(807), but the same label eb(274).
            pageController.Write(StringLookup.eb(1740));
            pageController.Write(StringLookup.eb(801));
            pageController.Write(StringLookup.eb(807));
            pageController.Write(StringLookup.eb(803) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(274))) + StringLookup.eb(805));
            pageController.Write(StringLookup.eb(114));

            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(137));
            try
            {
                // RenderUserPage writes the user form. The CSRF token hidden field is registered
                // only after that call succeeds, so a failure here returns without registering the
                // field.
                RenderUserPage(pageController, StringLookup.eb(33), true);
                pageController.RegisterHiddenField(StringLookup.eb(138), csrfToken);
            }
            catch (DirectoryAdministrationException directoryException)
            {
                // A DirectoryAdministrationException shows only its message. Any other exception
                // is also passed whole to WriteErrorMessage as its third argument.
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(139)), directoryException.Message);

                return;
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(139)), exception.Message, exception);

                return;
            }

            try
            {
                // The count receives the same criteria and search mode as the page query below.
                // Any failure here is reduced to the fixed label eb(40), and the exception is not
                // passed on.
                directoryCount = directoriesManager.CountUsers(filterCriteriaCollection, userSearchMode);
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));

                return;
            }

            // When no user matches, only an empty table shell is written: the toolbar, the
            // no-result label eb(1567), the license notice and the header row. No paging, no row
            // loop and none of the view-state hidden fields are written in this case.
            if (directoryCount == 0)
            {
                pageController.Write(StringLookup.eb(1741));
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(1742) + pageController.GetLabel(StringLookup.eb(1570)) + StringLookup.eb(145));
                pageController.Write(StringLookup.eb(1743) + pageController.GetLabel(StringLookup.eb(1571)) + StringLookup.eb(145));
                pageController.Write(StringLookup.eb(815));
                pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1567)) + StringLookup.eb(76));
                // The license notice is skipped for the WorkflowAnalytics1 edition and for trial
                // licenses. When NbAdministrators is zero or more, only the administrators license
                // is checked. Otherwise the requesters license is checked, and the full-users
                // license is checked only when the requesters check passes, so at most one message
                // is written. For example, NbAdministrators of -1 with a failed requesters check
                // writes label eb(819) only.
                if (pageController.LicenseProperties.Edition != LicenseProperties.Editions.WorkflowAnalytics1 && !pageController.LicenseProperties.IsTrial)
                {
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (pageController.IsAdministratorsLicenseFailed())
                        {
                            pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(818)) + StringLookup.eb(76));
                        }
                    }
                    else
                    {
                        if (pageController.IsRequestersLicenseFailed())
                        {
                            pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(819)) + StringLookup.eb(76));
                        }
                        else
                        {
                            if (pageController.IsFullUsersLicenseFailed())
                            {
                                pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(820)) + StringLookup.eb(76));
                            }
                        }
                    }
                }
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(65));

                // TABLE ***************************************************************************************************************************
                pageController.Write(StringLookup.eb(1744));
                pageController.Write(StringLookup.eb(72));
                pageController.Write(StringLookup.eb(1745));

                // The header branches here, the dynamic header branches and the row loop all test
                // that directoryId and directoryPrimitiveId are both -1. The first branch writes
                // twelve headers, including the extra eb(1750) column. The second branch writes
                // eleven. The row loop adds one extra cell under the same test, so these places
                // have to change together to keep the column counts equal.
                if (directoryId == -1 && directoryPrimitiveId == -1)
                {
                    pageController.ShowListCellHeader(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1703), StringLookup.eb(1704) }), pageController.GetLabel(StringLookup.eb(982), (object)new string[] { pageController.GetLabel(StringLookup.eb(1550)), pageController.GetLabel(StringLookup.eb(1552)) }), StringLookup.eb(1746), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1747), pageController.GetLabel(StringLookup.eb(1557)), StringLookup.eb(1746), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1748), pageController.GetLabel(StringLookup.eb(1555)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1749), pageController.GetLabel(StringLookup.eb(1556)), StringLookup.eb(1693), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1750), pageController.GetLabel(StringLookup.eb(1549)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1751), StringLookup.eb(1752) }), pageController.GetLabel(StringLookup.eb(1554)), StringLookup.eb(1694), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1753), pageController.GetLabel(StringLookup.eb(1548)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1754), pageController.GetLabel(StringLookup.eb(1546)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1755), pageController.GetLabel(StringLookup.eb(1551)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1756), pageController.GetLabel(StringLookup.eb(1545)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1757), pageController.GetLabel(StringLookup.eb(1547)), StringLookup.eb(831), sortOrder, sortField);
                    // The last header has no label, sort field or sort order, only the third
                    // argument eb(1758).
                    pageController.ShowListCellHeader((string)null, (string)null, StringLookup.eb(1758), (string)null, (string)null);
                }
                else
                {
                    // This layout passes different third arguments for the first two columns
                    // (eb(157) and eb(1759)) and for the manager column (eb(834)). It also leaves
                    // out the eb(1750) column.
                    pageController.ShowListCellHeader(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1703), StringLookup.eb(1704) }), pageController.GetLabel(StringLookup.eb(982), (object)new string[] { pageController.GetLabel(StringLookup.eb(1550)), pageController.GetLabel(StringLookup.eb(1552)) }), StringLookup.eb(157), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1747), pageController.GetLabel(StringLookup.eb(1557)), StringLookup.eb(1759), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1748), pageController.GetLabel(StringLookup.eb(1555)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1749), pageController.GetLabel(StringLookup.eb(1556)), StringLookup.eb(1693), sortOrder, sortField);
                    pageController.ShowListCellHeader(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1751), StringLookup.eb(1752) }), pageController.GetLabel(StringLookup.eb(1554)), StringLookup.eb(834), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1753), pageController.GetLabel(StringLookup.eb(1548)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1754), pageController.GetLabel(StringLookup.eb(1546)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1755), pageController.GetLabel(StringLookup.eb(1551)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1756), pageController.GetLabel(StringLookup.eb(1545)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader(StringLookup.eb(1757), pageController.GetLabel(StringLookup.eb(1547)), StringLookup.eb(831), sortOrder, sortField);
                    pageController.ShowListCellHeader((string)null, (string)null, StringLookup.eb(1758), (string)null, (string)null);
                }

                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(65));
            }
            else
            {
                // sortField may name several fields joined by the character eb(97). Each name
                // becomes a key in filterFieldLabels, all mapped to the one sortOrder, and this
                // list is the sort specification passed to GetUsers. For example, two names with
                // one separator give two entries, both with the same order.
                filterFieldLabels = new KeyedList();
                // Convert.ToChar needs eb(97) to be exactly one character. This call runs outside
                // the try below, so an exception here is not caught by that handler.
                filterFields = sortField.Split(Convert.ToChar(StringLookup.eb(97))).GetEnumerator();

                while (filterFields.MoveNext())
                {
                    filterFieldLabels.Add((string)filterFields.Current, sortOrder);
                }

                try
                {
                    // CountPages turns the total count into a page count. A requested page beyond
                    // it is clamped, so a request for page 7 when there are 3 pages shows page 3.
                    // Page values below 1 are passed on unchanged.
                    pageCount = pageController.CountPages(directoryCount);

                    if (pageCount < currentIndex)
                    {
                        currentIndex = pageCount;
                    }

                    // This call fetches one page. It receives the page number, the rows per page,
                    // the seventeen field keys to return, the sort list, the criteria and the
                    // search mode. The row loop reads its cell values from these keys in table
                    // eb(977).
                    users = directoriesManager.GetUsers(
                        currentIndex,
                        tableWidthPercentage,
                        new string[] { StringLookup.eb(978), StringLookup.eb(536), StringLookup.eb(538), StringLookup.eb(540), StringLookup.eb(979), StringLookup.eb(26), StringLookup.eb(635), StringLookup.eb(1760), StringLookup.eb(1761), StringLookup.eb(1225), StringLookup.eb(1752), StringLookup.eb(1751), StringLookup.eb(554), StringLookup.eb(556), StringLookup.eb(558), StringLookup.eb(572), StringLookup.eb(576) },
                        filterFieldLabels,
                        filterCriteriaCollection,
                        userSearchMode);

                    // fix page number if no results found
                    if (users.Tables[StringLookup.eb(977)].Rows.Count == 0 && currentIndex > 1)
                    {
                        // If rows disappeared between the count and the fetch, the last page can
                        // come back empty. In that case the code steps back one page and queries
                        // once more; for example, an empty page 4 leads to page 3. Page 1 is never
                        // retried, and a second empty result is used as it is.
                        currentIndex--;

                        users = directoriesManager.GetUsers(
                            currentIndex,
                            tableWidthPercentage,
                            new string[] { StringLookup.eb(978), StringLookup.eb(536), StringLookup.eb(538), StringLookup.eb(540), StringLookup.eb(979), StringLookup.eb(26), StringLookup.eb(635), StringLookup.eb(1760), StringLookup.eb(1761), StringLookup.eb(1225), StringLookup.eb(1752), StringLookup.eb(1751), StringLookup.eb(554), StringLookup.eb(556), StringLookup.eb(558), StringLookup.eb(572), StringLookup.eb(576) },
                            filterFieldLabels,
                            filterCriteriaCollection,
                            userSearchMode);
                    }
                }
                catch
                {
                    // A failure in the count, the page count or either fetch writes the same fixed
                    // error and returns. By then the header and the user form are already in the
                    // output.
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                    return;
                }

                // The toolbar for the non-empty list has three entries. Each is built from labels
                // passed through FormatUnicodeStringToHexa plus a plain visible label, and the
                // third entry carries two formatted labels.
                pageController.Write(StringLookup.eb(1741));
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(1742) + pageController.GetLabel(StringLookup.eb(1570)) + StringLookup.eb(145));
                pageController.Write(StringLookup.eb(1762) + pageController.GetLabel(StringLookup.eb(1571)) + StringLookup.eb(145));
                pageController.Write(StringLookup.eb(835));
                pageController.Write(StringLookup.eb(1763) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1409))) + StringLookup.eb(838) + pageController.GetLabel(StringLookup.eb(1564)) + StringLookup.eb(207));
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(835));
                pageController.Write(StringLookup.eb(1764) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1410))) + StringLookup.eb(838) + pageController.GetLabel(StringLookup.eb(1565)) + StringLookup.eb(207));
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(835));
                pageController.Write(StringLookup.eb(1765) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(167))) + StringLookup.eb(843) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(169))) + StringLookup.eb(838) + pageController.GetLabel(StringLookup.eb(1566)) + StringLookup.eb(207));
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(815));
                // GetCountedLabel receives the total from CountUsers, not the number of rows on
                // the current page.
                pageController.Write(StringLookup.eb(74) + pageController.GetCountedLabel(StringLookup.eb(1766), directoryCount) + StringLookup.eb(76));
                if (pageController.LicenseProperties.Edition != LicenseProperties.Editions.WorkflowAnalytics1 && !pageController.LicenseProperties.IsTrial)
                {
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (pageController.IsAdministratorsLicenseFailed())
                        {
                            pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(818)) + StringLookup.eb(76));
                        }
                    }
                    else
                    {
                        if (pageController.IsRequestersLicenseFailed())
                        {
                            pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(819)) + StringLookup.eb(76));
                        }
                        else
                        {
                            if (pageController.IsFullUsersLicenseFailed())
                            {
                                pageController.Write(StringLookup.eb(817) + pageController.GetLabel(StringLookup.eb(820)) + StringLookup.eb(76));
                            }
                        }
                    }
                }
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(846));
                // pageMessage comes from the request and is HTML-encoded between eb(175) and
                // eb(176) before it is written. When it is null or empty, eb(177) is written
                // instead. The images path follows in both cases.
                pageController.Write(StringLookup.eb(174) + (string.IsNullOrEmpty(pageMessage) ? StringLookup.eb(177) : StringLookup.eb(175) + pageController.Server.HtmlEncode(pageMessage) + StringLookup.eb(176)) + StringLookup.eb(178) + pageController.ImagesFolderPath + StringLookup.eb(179));
                pageController.Write(StringLookup.eb(56));

                // Paging controls are written only when there are at least two pages. With a
                // single page, the fixed string eb(847) is written instead.
                if (pageCount < 2)
                {
                    pageController.Write(StringLookup.eb(847));
                }
                else
                {
                    pageController.Paging(StringLookup.eb(1294), currentIndex, pageCount);
                }

                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(65));
                pageController.Write(StringLookup.eb(1767));
                pageController.Write(StringLookup.eb(821));
                pageController.Write(StringLookup.eb(186) + pageController.ScriptPath + StringLookup.eb(183), false);

                // These hidden fields hold the keyword, the search field, directoryId,
                // primitiveId, the sort field and order, the message, and currentIndex after any
                // clamping or step-back above. The values under eb(1768) and eb(1769) are copied
                // from the request unchanged. Three fields are registered with no value.
                pageController.RegisterHiddenField(StringLookup.eb(30), StringLookup.eb(1294));
                pageController.RegisterHiddenField(StringLookup.eb(187));
                pageController.RegisterHiddenField(StringLookup.eb(848));
                pageController.RegisterHiddenField(StringLookup.eb(849));
                pageController.RegisterHiddenField(StringLookup.eb(1768), pageController.GetHttpParameter(StringLookup.eb(1768)));
                pageController.RegisterHiddenField(StringLookup.eb(1769), pageController.GetHttpParameter(StringLookup.eb(1769)));
                pageController.RegisterHiddenField(StringLookup.eb(27), searchForKeyword);
                pageController.RegisterHiddenField(StringLookup.eb(25), searchForFieldIdentifier);
                pageController.RegisterHiddenField(StringLookup.eb(185), directoryId);
                pageController.RegisterHiddenField(StringLookup.eb(1709), primitiveId);
                pageController.RegisterHiddenField(StringLookup.eb(20), currentIndex);
                pageController.RegisterHiddenField(StringLookup.eb(21), sortField);
                pageController.RegisterHiddenField(StringLookup.eb(23), sortOrder);
                pageController.RegisterHiddenField(StringLookup.eb(91), pageMessage);

                pageController.Write(StringLookup.eb(850));
                pageController.Write(StringLookup.eb(136));

                // TABLE ***************************************************************************************************************************
                pageController.Write(StringLookup.eb(1770));
                pageController.Write(StringLookup.eb(190));
                pageController.Write(StringLookup.eb(72));
                pageController.Write(StringLookup.eb(191));
                pageController.Write(StringLookup.eb(192));
                pageController.Write(StringLookup.eb(193));
                pageController.Write(StringLookup.eb(1771));
                pageController.Write(StringLookup.eb(195));
                pageController.Write(StringLookup.eb(196));

                // Write the header of the table
                if (directoryId == -1 && directoryPrimitiveId == -1)
                {
                    // The header row is written again with the Dynamic variant, which takes an
                    // extra argument passed as null. Its two branches carry the same arguments as
                    // the branches in the empty-list case.
                    pageController.ShowListCellHeaderDynamic(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1703), StringLookup.eb(1704) }), pageController.GetLabel(StringLookup.eb(982), (object)new string[] { pageController.GetLabel(StringLookup.eb(1550)), pageController.GetLabel(StringLookup.eb(1552)) }), StringLookup.eb(1746), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1747), pageController.GetLabel(StringLookup.eb(1557)), StringLookup.eb(1746), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1748), pageController.GetLabel(StringLookup.eb(1555)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1749), pageController.GetLabel(StringLookup.eb(1556)), StringLookup.eb(1693), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1750), pageController.GetLabel(StringLookup.eb(1549)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1751), StringLookup.eb(1752) }), pageController.GetLabel(StringLookup.eb(1554)), StringLookup.eb(1694), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1753), pageController.GetLabel(StringLookup.eb(1548)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1754), pageController.GetLabel(StringLookup.eb(1546)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1755), pageController.GetLabel(StringLookup.eb(1551)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1756), pageController.GetLabel(StringLookup.eb(1545)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1757), pageController.GetLabel(StringLookup.eb(1547)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(null, null, StringLookup.eb(1758), null, null, null);
                }
                else
                {
                    pageController.ShowListCellHeaderDynamic(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1703), StringLookup.eb(1704) }), pageController.GetLabel(StringLookup.eb(982), (object)new string[] { pageController.GetLabel(StringLookup.eb(1550)), pageController.GetLabel(StringLookup.eb(1552)) }), StringLookup.eb(157), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1747), pageController.GetLabel(StringLookup.eb(1557)), StringLookup.eb(1759), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1748), pageController.GetLabel(StringLookup.eb(1555)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1749), pageController.GetLabel(StringLookup.eb(1556)), StringLookup.eb(1693), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(1751), StringLookup.eb(1752) }), pageController.GetLabel(StringLookup.eb(1554)), StringLookup.eb(834), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1753), pageController.GetLabel(StringLookup.eb(1548)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1754), pageController.GetLabel(StringLookup.eb(1546)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1755), pageController.GetLabel(StringLookup.eb(1551)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1756), pageController.GetLabel(StringLookup.eb(1545)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(StringLookup.eb(1757), pageController.GetLabel(StringLookup.eb(1547)), StringLookup.eb(831), sortOrder, sortField, null);
                    pageController.ShowListCellHeaderDynamic(null, null, StringLookup.eb(1758), null, null, null);
                }

                pageController.Write(StringLookup.eb(57));

                // Write the cells of the table
                pageController.Write(StringLookup.eb(197));
                pageController.Write(StringLookup.eb(198));

                // ********** START FOR EACH ROW
                pages = users.Tables[StringLookup.eb(977)].DefaultView.GetEnumerator();
                users.Dispose();
                // Rows come from the DefaultView of table eb(977). Each row writes its cells in a
                // fixed order, and rowIndex and alternateLine advance once per row.
                while (pages.MoveNext())
                {
                    dataRowView = (DataRowView)pages.Current;

                    // userId is overwritten with each row's id, falling back to -1 when the field
                    // yields none. The id is then spliced into the checkbox and into the name
                    // link.
                    userId = DataAccess.GetInt32FieldValue(dataRowView, StringLookup.eb(978), -1);
                    identifier = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(536));
                    lastName = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(538));
                    firstName = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(540));
                    enabled = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(979));
                    privileged = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(78));
                    // observed is shortened to 17 characters once here. Its cell below builds both
                    // the title and the visible text from this shortened value.
                    observed = StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(26)), 17);
                    external = DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(635));
                    // The flag flips before the row is written, so rows 0, 2, 4 and so on take
                    // eb(200) and rows 1, 3 and so on take eb(201).
                    alternateLine = !alternateLine;

                    pageController.Write(StringLookup.eb(199) + (!alternateLine ? StringLookup.eb(201) : StringLookup.eb(200)) + StringLookup.eb(202) + rowIndex + StringLookup.eb(203));

                    pageController.Write(StringLookup.eb(204), false);
                    // The checkbox markup embeds rowIndex and userId. Each row's control is
                    // therefore identified by its position and carries that user's id.
                    pageController.Write(StringLookup.eb(205) + rowIndex + StringLookup.eb(206) + userId + StringLookup.eb(207), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    // For the name cell, the full name is label eb(982) formatted with firstName
                    // and lastName. It is HTML-encoded in full after label eb(220), and again cut
                    // to 45 characters for display. userId is placed between eb(1772) and
                    // eb(1773).
                    pageController.Write(StringLookup.eb(219) + pageController.Server.HtmlEncode(pageController.GetLabel(StringLookup.eb(220))) + pageController.Server.HtmlEncode(pageController.GetLabel(StringLookup.eb(982), (object)new string[] { firstName, lastName })) + StringLookup.eb(1772) + userId + StringLookup.eb(1773) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(pageController.GetLabel(StringLookup.eb(982), (object)new string[] { firstName, lastName }), 45)) + StringLookup.eb(55), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    // Most text cells follow this shape: the full value HTML-encoded, then
                    // eb(183), then the value cut to 20 characters and encoded, then eb(76). The
                    // markup keeps the complete text while the visible part stays short.
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(identifier) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(identifier, 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    // The label key is eb(1722) with the row's privileged value appended, so each
                    // stored value selects its own label through GetLabel.
                    pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1722) + privileged) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    // If the row's eb(635) value equals eb(105), label eb(1562) is shown whatever
                    // the enabled flag says. Otherwise an enabled value of eb(105) gives eb(1560),
                    // and anything else, null included, gives eb(1563).
                    if (external != StringLookup.eb(105))
                    {
                        if (enabled == StringLookup.eb(105))
                        {
                            pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1560)) + StringLookup.eb(76), false);
                        }
                        else
                        {
                            pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1563)) + StringLookup.eb(76), false);
                        }
                    }
                    else
                    {
                        pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1562)) + StringLookup.eb(76), false);
                    }
                    pageController.Write(StringLookup.eb(56));

                    // This cell is written only in the layout where both directory ids are -1,
                    // which matches the extra header in that layout.
                    if (directoryId == -1 && directoryPrimitiveId == -1)
                    {
                        pageController.Write(StringLookup.eb(218), false);
                        pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(observed) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(observed, 20)) + StringLookup.eb(76), false);
                        pageController.Write(StringLookup.eb(56));
                    }

                    // managerIdentity stays null when field eb(1225) is null. Otherwise it is the
                    // name formatted from eb(1751) and eb(1752), followed by eb(1072), the
                    // eb(1225) value and eb(95). The cell below is written in both cases.
                    string managerIdentity = null;
                    if (DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(1225), (string)null) != null)
                    {
                        managerIdentity = pageController.GetLabel(StringLookup.eb(982), (object)new string[] { DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(1751)), DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(1752)) }) + StringLookup.eb(1072) + DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(1225)) + StringLookup.eb(95);
                    }

                    pageController.Write(StringLookup.eb(218), false);
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(managerIdentity) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(managerIdentity, 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    // The last five cells show fields eb(554), eb(556), eb(558), eb(572) and
                    // eb(576) with the same full-and-truncated pattern. Each value is read from
                    // the row twice, once for each part.
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(554))) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(554)), 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(556))) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(556)), 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(558))) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(558)), 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(572))) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(572)), 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));

                    pageController.Write(StringLookup.eb(218), false);
                    pageController.Write(StringLookup.eb(223) + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(576))) + StringLookup.eb(183) + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(dataRowView, StringLookup.eb(576)), 20)) + StringLookup.eb(76), false);
                    pageController.Write(StringLookup.eb(56));
                    pageController.Write(StringLookup.eb(231));

                    pageController.Write(StringLookup.eb(57));

                    // rowIndex is incremented only after the row is closed, so the first row used
                    // 0 for both its markup and its checkbox.
                    rowIndex = rowIndex + 1;
                }

                // END FOR EACH ROW
                pageController.Write(StringLookup.eb(232));
                // These writes close the rows and the table of the non-empty branch, before the
                // shared closing block.
                pageController.Write(StringLookup.eb(65));
                pageController.Write(StringLookup.eb(46));

                pageController.Write(StringLookup.eb(195));
                pageController.Write(StringLookup.eb(233));
            }

            // The closing block is written for both the empty and non-empty lists, but not on any
            // early-return path. It embeds ImagesFolderPath and five labels passed through
            // FormatUnicodeStringToHexa, followed by the final fixed strings.
            pageController.Write(StringLookup.eb(1774));
            pageController.Write(StringLookup.eb(683));
            pageController.Write(StringLookup.eb(236));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
            pageController.Write(StringLookup.eb(239));
            pageController.Write(StringLookup.eb(240) + pageController.ImagesFolderPath + StringLookup.eb(241));
            pageController.Write(StringLookup.eb(242));
            pageController.Write(StringLookup.eb(243) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(244))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(246) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(247))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(684) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(685))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(686) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(687))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(688) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(689))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(1775));
            pageController.Write(StringLookup.eb(691));
            pageController.Write(StringLookup.eb(248));
            pageController.Write(StringLookup.eb(1776));

            // end
            pageController.Write(StringLookup.eb(136));
        }
    }
}
