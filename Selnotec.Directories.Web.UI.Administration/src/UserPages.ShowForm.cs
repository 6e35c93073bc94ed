/*
 * ShowForm writes one HTML page that either creates a new directory user or edits an existing one;
 * the presence of the user id request parameter picks the mode. It reads the request parameters,
 * opens a DirectoriesManager on the controller's database settings, loads the directory list, and
 * writes the header and script markup. It then calls RenderUserPage to draw the surrounding page
 * before writing the form body. In edit mode it loads the user row, that user's directory,
 * preferences, profile, groups and manager; in create mode it takes the controller's new-user
 * defaults instead. Output goes strictly in call order through pageController.Write and
 * RegisterHiddenField, and each failed data load writes an error message and returns, leaving the
 * partial page as it stands.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;

using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using Selnotec.Security.UserIdentity;

namespace Selnotec.Directories.Web.UI.Administration
{
    public partial class UserPages
    {
        // "BEWARE" !! This method ShowForm() is very *MESSY* ! ;-) It merges multiple pages into one ! :o)

        public static void ShowForm(PageController pageController)
        {
            // Only assigned from the manager row further down, so with no manager it stays 0 and
            // the manager field takes the shorter branch of the greater-than-one test.
            int managerDirectoryId                  = 0;
            int directoryId                         = 0;
            // Holds three values in turn: the request parameter (default -1), the value from the
            // user row in edit mode, then the manager row's id when exactly one manager row is
            // found. Whatever is left at the end goes into the manager hidden field. For example,
            // a new user with no manager parameter and no manager row ends with -1.
            int managerId                           = 0;
            int profileId                           = 0;
            int timeZoneId                          = 0;
            int displayTimeZoneId                   = 0;
            // -1 is the sentinel for "no user": it sets isModification to false and is carried as
            // -1 into every user hidden field written for a new user.
            int userId                              = 0;
            int countUsers                          = 0;
            int requestedDirectoryId                = 0;
            // Nullable, but every assignment below gives it an int. It is only assigned and read
            // in create mode; edit mode uses directoryId from the user row instead.
            int? selectedDirectoryId                = 0;
            int listPageIndex                       = 0;
            // Stays 0 for a new user, so the lockout notice and the unlock button state that
            // compare it with the maximum never trigger in create mode unless that maximum is zero
            // or below.
            int loginAttempts                       = 0;

            // The user's text fields stay null in create mode. Each field write below checks
            // isModification and writes an empty string instead of encoding these values, so the
            // nulls never reach HtmlEncode.
            string userName                         = null;
            string password                         = null;
            string firstName                        = null;
            string lastName                         = null;
            string email                            = null;
            // The flags are strings, not booleans. Most tests compare them with
            // StringLookup.eb(105); the archive option and the administrator check compare with
            // StringLookup.eb(435) instead. In create mode they all stay null, so every such test
            // sees null.
            string activeFlag                       = null;
            string administratorFlag                = null;
            string synchronizedFlag                 = null;
            string protectedFlag                    = null;
            string archivedFlag                     = null;
            string jobTitle                         = null;
            string company                          = null;
            string department                       = null;
            string office                           = null;
            string phone                            = null;
            string mobilePhone                      = null;
            string fax                              = null;
            string pager                            = null;
            string homePhone                        = null;
            string postalAddress                    = null;
            string city                             = null;
            string state                            = null;
            string zipCode                          = null;
            string country                          = null;
            string employeeNumber                   = null;
            string employeeType                     = null;
            string customField1                     = null;
            string customField2                     = null;
            string customField3                     = null;
            string customField4                     = null;
            string customField5                     = null;
            string customField6                     = null;
            string customField7                     = null;
            string customField8                     = null;
            string customField9                     = null;
            string customField10                    = null;
            string culture                          = null;
            string userLanguage                     = null;
            string managerName                      = null;
            string managerUserName                  = null;
            string sortOrder                        = null;
            string sortField                        = null;
            string currentUserLanguage              = null;
            string listFilter                       = null;
            string listLetter                       = null;
            string csrfToken                        = null;

            // Set once from userId and then used to choose between the create and edit branches
            // throughout the method.
            bool   isModification                   = false;
            bool   hasManager                       = false;
            bool   directoryIsSynchronized          = false;
            // Edit mode reads this from the user row; create mode reads it from the directories
            // Hashtable or the first directory row. In both cases it drives only the extra
            // StringLookup.eb(1870) text on the password row.
            bool   directoryAllowsPasswords         = false;
            // True only in edit mode when the stored password is null or empty. It makes the
            // directory loop in the closing script run for an existing user as well as for a new
            // one.
            bool   hasNoPassword                    = false;

            // Declared without a value because both branches of the isModification test assign all
            // three dates before use, which C#'s definite-assignment rule requires.
            System.DateTime creationDate;
            System.DateTime modificationDate;
            System.DateTime archiveDate;
            // Nullable so that a user with no recorded logon skips the last-logon label entirely.
            DateTime? lastLogonDate                 = null;

            // Maps each directory id to the StringLookup.eb(407) column of that directory.
            // Hashtable.Add throws on a duplicate key, and that happens inside the try, so two
            // rows with the same id, or two unreadable ids that both fall back to -1, end in the
            // error message.
            Hashtable directories                   = null;

            // Reused for the user row, the user's directory, the profiles and the manager
            // information, one after another. Each use is disposed before the variable is loaded
            // again.
            DataSet dataSet                         = null;
            DataSet groupsDataSet                   = null;
            DataSet directoriesDataSet              = null;

            DataRow userDataRow                     = null;

            // Gets a single sort entry for the group query in edit mode.
            KeyedList groupSortOrder                = null;
            // Filled with profile id to resolved label pairs, then sorted and rendered as a select
            // list.
            KeyedList profiles                      = null;
            // The first entry, key 0, is added before the real time zones. Key 0 is therefore the
            // fallback selection when no display time zone preference exists.
            KeyedList timeZones                     = null;
            // Gets an extra entry inserted at index 0 under key StringLookup.eb(1778). The
            // language preference falls back to that same key, so a missing or empty preference
            // selects this entry.
            KeyedList availableCultures             = null;

            // One instance serves three queries: the user lookup, the group lookup and the
            // subordinate count. It is cleared before each later reuse so the conditions do not
            // pile up.
            FilterCriteriaCollection filterCriteria = null;

            DirectoriesManager directoriesManager   = null;

            Selnotec.My.Globalization.TimeZoneInformation[] timeZoneList  = null;

            PreferencesCollection userPreferences   = null;

            // Taken at the start but registered as a hidden field only after RenderUserPage
            // succeeds.
            csrfToken = pageController.GetDalviVioCsrfToken(true);

            // The integer parameters all default to -1, which the code below treats as "not
            // supplied".
            userId                  = pageController.GetInt32HttpParameter(StringLookup.eb(978), -1);
            // The sort parameters get defaults here and are handed back unchanged as hidden
            // fields, so the list state survives the round trip.
            sortOrder               = pageController.GetHttpParameter(StringLookup.eb(23), StringLookup.eb(24));
            sortField               = pageController.GetHttpParameter(StringLookup.eb(21), StringLookup.eb(538));
            managerId               = pageController.GetInt32HttpParameter(StringLookup.eb(1777), -1);
            requestedDirectoryId    = pageController.GetInt32HttpParameter(StringLookup.eb(185), -1);
            // The list filter, letter and page index are never used to query anything here. They
            // are only written back as hidden fields.
            listFilter              = pageController.GetHttpParameter(StringLookup.eb(27));
            listLetter              = pageController.GetHttpParameter(StringLookup.eb(25));
            listPageIndex           = pageController.GetInt32HttpParameter(StringLookup.eb(1709), -1);

            // Read from the logged-in administrator's preferences, not from the edited user's. It
            // picks one of two labels for the first-name row.
            currentUserLanguage     = pageController.CurrentUserIdentity.Preferences[StringLookup.eb(1206)];

            // A fresh manager per request, built from the controller's provider name and
            // connection string. Every query below goes through it.
            directoriesManager  = new DirectoriesManager(pageController.DatabaseProviderName, 
                                                         pageController.DatabaseConnectionString);

            // Runs before any query through directoriesManager, with the rule type named by the
            // controller's assembly-qualified name setting.
            DirectoryDeletionRulesFactory.Create(directoriesManager, 
                                                 pageController.DirectoryDeletionRulesAssemblyQualifiedName);

            // Constructed with userId even when it is -1. Its values are only read in the edit
            // branch.
            userPreferences = new PreferencesCollection(directoriesManager.InnerDataAccess, userId);

            filterCriteria = new FilterCriteriaCollection();

            // Fetched now but added to the timeZones list only when the time zone row is reached,
            // after the leading entry 0.
            timeZoneList = Selnotec.My.Globalization.TimeZoneInformation.GetTimeZones();

            timeZones = new KeyedList();

            groupSortOrder = new KeyedList();

            availableCultures = Selnotec.My.Globalization.CulturesHelper.GetSupportedCultures();

            // Uses the same label as the time zone entry 0 below, so both select lists open with
            // the same "no choice" text.
            availableCultures.Insert(0, StringLookup.eb(1778), pageController.GetLabel(StringLookup.eb(1480)));

            timeZones.Add(0, pageController.GetLabel(StringLookup.eb(1480)));

            profiles = new KeyedList();

            directories = new Hashtable();

            // Any supplied user id, including 0, counts as edit mode; only the -1 default means
            // create.
            isModification                  = (userId != -1);

            if (!isModification)
            {
                // Uses the requested directory if one was given, otherwise the manager's default.
                // For example, a request without a directory parameter and a default directory id
                // of 3 gives 3.
                selectedDirectoryId         = (requestedDirectoryId != -1) ? requestedDirectoryId : directoriesManager.GetDefaultDirectoryId();
            }

            // Retrieving the directories where users are stored

            try
            {
                // Asks for three columns: id, name and the column whose value is stored in the
                // directories Hashtable. All rows are read from the table keyed
                // StringLookup.eb(41).
                directoriesDataSet              = directoriesManager.GetDirectories(new string[] { StringLookup.eb(29), StringLookup.eb(26), StringLookup.eb(407) });

                for (int directoryIndex = 0; directoryIndex < directoriesDataSet.Tables[StringLookup.eb(41)].Rows.Count; directoryIndex++)
                {
                    // Id parsing falls back to -1, so a row with an unreadable id is stored under
                    // -1.
                    directories.Add(Selnotec.My.Data.DataAccess.GetInt32FieldValue(directoriesDataSet.Tables[StringLookup.eb(41)].Rows[directoryIndex][StringLookup.eb(29)], -1), 
                                    Selnotec.My.Data.DataAccess.GetStringFieldValue(directoriesDataSet.Tables[StringLookup.eb(41)].Rows[directoryIndex][StringLookup.eb(407)]));
                }
            }
            catch
            {
                // This failure occurs before BuildHtmlHeader, so the error message is written
                // without the page header. The dataset is disposed only if GetDirectories returned
                // one before the exception.
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)),
                                                 pageController.GetLabel(StringLookup.eb(40)));
                if (directoriesDataSet != null)
                {
                    directoriesDataSet.Dispose();
                }
                return;
            }

            // Header writing starts only after the directory list loaded, so every later early
            // return leaves a page with a header and partial content.
            pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.eb(1575)), 
                                           false, false, false, 
                                           StringLookup.eb(99), 
                                           true, 
                                           true, true, 
                                           StringLookup.eb(1779));

            // The common script and stylesheet references are built by wrapping the controller's
            // folder paths in fixed strings.
            pageController.Write(StringLookup.eb(100) + pageController.JsCommonFolderPath + StringLookup.eb(101));

            pageController.Write(StringLookup.eb(102) + pageController.CssCommonFolderPath + StringLookup.eb(103));

            // The extra script is written only when the licence edition is Enterprise and the
            // application setting read with key StringLookup.eb(104) equals StringLookup.eb(105).
            // Both conditions must hold.
            if ((pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.Enterprise) 
                && (System.Configuration.ConfigurationManager.AppSettings[StringLookup.eb(104)] == StringLookup.eb(105)))
            {
                pageController.Write(StringLookup.eb(106) + 
                                     pageController.JsCommonFolderPath + StringLookup.eb(107));
            }

            // The client script block starts here. Localised labels that go into it are handled
            // three ways: some are concatenated as returned, one is HTML-encoded, and the rest are
            // passed through StringsHelper.FormatUnicodeStringToHexa before being embedded.
            pageController.Write(StringLookup.eb(234));
            pageController.Write(StringLookup.eb(1780));
            pageController.Write(StringLookup.eb(252));
            pageController.Write(StringLookup.eb(1781) + pageController.GetLabel(StringLookup.eb(1472)) + StringLookup.eb(245));
            // The minimum password length setting goes into the label formatting here and is
            // written again as a raw number on the next line but one.
            pageController.Write(StringLookup.eb(1782) + pageController.GetLabel(StringLookup.eb(1574), pageController.ApplicationSecurityMinimumPasswordLength) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(867) + pageController.GetLabel(StringLookup.eb(1475)) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(1783) + HttpContext.Current.Server.HtmlEncode(pageController.GetLabel(StringLookup.eb(1351))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(1784) + pageController.ApplicationSecurityMinimumPasswordLength + StringLookup.eb(492));
            // This and the following groups repeat one pattern: a fixed opening, a label pair made
            // of a specific message and the shared StringLookup.eb(299) label, then fixed closing
            // pieces.
            pageController.Write(StringLookup.eb(1785));
            pageController.Write(StringLookup.eb(1786));
            pageController.Write(StringLookup.eb(1787));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1466))) + StringLookup.eb(125));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + StringLookup.eb(1788));
            pageController.Write(StringLookup.eb(283));
            pageController.Write(StringLookup.eb(1789));
            pageController.Write(StringLookup.eb(1790));
            pageController.Write(StringLookup.eb(1791));
            pageController.Write(StringLookup.eb(1792));
            pageController.Write(StringLookup.eb(1793));
            pageController.Write(StringLookup.eb(1794));
            pageController.Write(StringLookup.eb(1787));
            // Same pattern as the group above, with label StringLookup.eb(1467).
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1467))) + StringLookup.eb(125));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + StringLookup.eb(1788));
            pageController.Write(StringLookup.eb(283));
            pageController.Write(StringLookup.eb(1789));
            pageController.Write(StringLookup.eb(1790));
            pageController.Write(StringLookup.eb(1795));
            pageController.Write(StringLookup.eb(1787));
            // Same pattern again, with label StringLookup.eb(1462).
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1462))) + StringLookup.eb(125));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + StringLookup.eb(1788));
            pageController.Write(StringLookup.eb(283));
            pageController.Write(StringLookup.eb(1789));
            pageController.Write(StringLookup.eb(1790));
            pageController.Write(StringLookup.eb(1796));
            pageController.Write(StringLookup.eb(1792));
            pageController.Write(StringLookup.eb(1793));
            pageController.Write(StringLookup.eb(1794));
            pageController.Write(StringLookup.eb(1787));
            // Same pattern again, with label StringLookup.eb(1463).
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1463))) + StringLookup.eb(125));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + StringLookup.eb(1788));
            pageController.Write(StringLookup.eb(283));
            pageController.Write(StringLookup.eb(1789));
            pageController.Write(StringLookup.eb(1790));
            pageController.Write(StringLookup.eb(304));
            pageController.Write(StringLookup.eb(1797));
            pageController.Write(StringLookup.eb(1798));
            pageController.Write(StringLookup.eb(110));
            pageController.Write(StringLookup.eb(1799));
            // The one label in this part of the script that is concatenated without
            // StringsHelper.FormatUnicodeStringToHexa.
            pageController.Write(StringLookup.eb(1800) + pageController.GetLabel(StringLookup.eb(1460)) + StringLookup.eb(241));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(1801));
            pageController.Write(StringLookup.eb(1802));
            pageController.Write(StringLookup.eb(1803));
            pageController.Write(StringLookup.eb(1804));
            pageController.Write(StringLookup.eb(1805));
            pageController.Write(StringLookup.eb(1806));
            pageController.Write(StringLookup.eb(1807));
            pageController.Write(StringLookup.eb(1808));
            pageController.Write(StringLookup.eb(1809));
            pageController.Write(StringLookup.eb(1810));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(1811));
            pageController.Write(StringLookup.eb(1812));

            // Writes one entry per directory, holding its id and its StringLookup.eb(407) value.
            // Hashtable key order is not defined, so the entries need not follow the dataset's row
            // order. The same loop runs again in the closing script when creating a user or when
            // the user has no password.
            foreach (int directoryKey in directories.Keys)
            {
                pageController.Write(StringLookup.eb(1813) + directoryKey + StringLookup.eb(1814) + directories[directoryKey] + StringLookup.eb(241));
            }

            pageController.Write(StringLookup.eb(1815));
            pageController.Write(StringLookup.eb(1816));
            pageController.Write(StringLookup.eb(1817));
            pageController.Write(StringLookup.eb(1818));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(1819));
            pageController.Write(StringLookup.eb(1820));
            // Both labels are encoded and followed by the same StringLookup.eb(397) suffix.
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(167))) + StringLookup.eb(397));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(169))) + StringLookup.eb(397));
            pageController.Write(StringLookup.eb(1821));
            pageController.Write(StringLookup.eb(1822));
            pageController.Write(StringLookup.eb(1823));
            pageController.Write(StringLookup.eb(1824));
            pageController.Write(StringLookup.eb(132));
            pageController.Write(StringLookup.eb(1825));
            pageController.Write(StringLookup.eb(1826));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(137));

            try
            {
                // RenderUserPage gets StringLookup.eb(47) in edit mode and StringLookup.eb(48) in
                // create mode. A DirectoryAdministrationException shows only its message. Any
                // other exception is also passed as an object to WriteErrorMessage. Both return
                // before the form body is written.
                RenderUserPage(pageController, isModification ? StringLookup.eb(47) : StringLookup.eb(48), false);
                // Registered only after RenderUserPage returns normally, so an exception above
                // leaves the token out of the page.
                pageController.RegisterHiddenField(StringLookup.eb(138), csrfToken);
            }
            catch (DirectoryAdministrationException exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(139)), exception.Message);
                return;
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(139)), exception.Message, exception);
                return;
            }

            if (!isModification)
            {
                // Already -1 at this point, because isModification is false only when userId is
                // -1.
                userId       = -1;

                // All three dates are set to the current UTC time. For a new user the archive date
                // is shown only when archivedFlag equals StringLookup.eb(105), and archivedFlag is
                // null in create mode.
                creationDate                        = System.DateTime.Now.ToUniversalTime();
                modificationDate                    = System.DateTime.Now.ToUniversalTime();
                archiveDate                         = System.DateTime.Now.ToUniversalTime();

                // The new-user language, time zone and profile come from the controller's
                // directory defaults. The profile is fetched again from the same property when the
                // profile select is built.
                culture                             = pageController.DirectoryNewUserDefaultLanguage;

                timeZoneId                          = pageController.DirectoryNewUserDefaultTimezone;
                profileId                           = pageController.DirectoryNewUserDefaultProfile;

                if (selectedDirectoryId.HasValue)
                {
                    // Looks up the selected directory in the Hashtable built from the
                    // StringLookup.eb(407) column and compares that value with
                    // StringLookup.eb(105). Edit mode reads the same column name from the user
                    // row, so both modes test the same attribute.
                    directoryAllowsPasswords        = (directories[selectedDirectoryId.Value].ToString() == StringLookup.eb(105));
                }
                else
                {
                    // Falls back to the first directory row, with StringLookup.eb(435) as the
                    // default for a missing value.
                    directoryAllowsPasswords        = (Selnotec.My.Data.DataAccess.GetStringFieldValue(directoriesDataSet.Tables[StringLookup.eb(41)].Rows[0], 
                                                                                                       StringLookup.eb(407), 
                                                                                                       StringLookup.eb(435)) == StringLookup.eb(105));
                }
            }
            else
            {
                try
                {
                    // Filters on the key under which userId was read from the request, with an
                    // equality test against that id.
                    filterCriteria.Add(new FilterCriteria(StringLookup.eb(978), userId, ComparisonOperators.Equal));

                    // The requested column list adds the StringLookup.eb(407) column, which lets
                    // the passwords-allowed test read it straight from the user row.
                    dataSet                         = directoriesManager.GetUsers(0, 
                                                                                  0, 
                                                                                  new string[] { StringLookup.eb(404), 
                                                                                                 StringLookup.eb(26),
                                                                                                 StringLookup.eb(407) 
                                                                                               }, 
                                                                                  null, 
                                                                                  filterCriteria
                                                                                 );

                    // Only the first row is used. If no user matches, indexing the empty row
                    // collection throws inside the try, and the generic error message is written
                    // instead of the form.
                    userDataRow                     = dataSet.Tables[StringLookup.eb(977)].Rows[0];
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)),
                                                     pageController.GetLabel(StringLookup.eb(40)));
                    if (dataSet != null)
                    {
                        dataSet.Dispose();
                    }
                    return;
                }

                // Integer fields fall back to -1 when the column is null or unreadable, and the
                // string fields follow.
                directoryId                         = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow, StringLookup.eb(29), -1);
                managerId                           = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow, StringLookup.eb(1777), -1);
                timeZoneId                          = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow, StringLookup.eb(1223), -1);
                customField10                       = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(594));
                // Edit-mode counterpart of the create-mode test: the row's StringLookup.eb(407)
                // value compared with StringLookup.eb(105).
                directoryAllowsPasswords            = (Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(407)) == StringLookup.eb(105));

                firstName                           = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(538));
                lastName                            = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(540));
                userName                            = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(536));
                // The stored password value is read only to test for emptiness, for hasNoPassword
                // and the password label. It is never written into the page.
                password                            = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(1218));
                email                               = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(542));
                activeFlag                          = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(979));
                administratorFlag                   = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(902));
                synchronizedFlag                    = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(405));
                protectedFlag                       = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(406));
                jobTitle                            = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(544));
                company                             = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(546));
                office                              = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(550));
                department                          = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(548));
                phone                               = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(552));
                mobilePhone                         = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(554));
                fax                                 = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(556));
                pager                               = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(558));
                postalAddress                       = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(562));
                city                                = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(564));
                state                               = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(566));
                homePhone                           = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(560));
                zipCode                             = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(568));
                country                             = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(570));
                employeeNumber                      = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(572));
                employeeType                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(574));
                customField1                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(576));
                customField2                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(578));
                customField4                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(582));
                customField3                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(580));
                archivedFlag                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(635));
                customField5                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(584));
                customField6                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(586));
                customField7                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(588));
                customField8                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(590));
                customField9                        = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(592));
                culture                             = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(1827));

                // A missing attempt count counts as 0, which never triggers the lockout notice
                // while the configured maximum is above zero.
                loginAttempts                       = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow, StringLookup.eb(1830), 0);

                // Null and the empty string both count as no password.
                hasNoPassword                       = string.IsNullOrEmpty(password);

                // A missing or empty language preference becomes StringLookup.eb(1778), the key of
                // the entry inserted at the top of availableCultures. For example, a preference
                // stored as an empty string selects that first entry.
                if (userPreferences.Contains(StringLookup.eb(1206)))
                {
                    userLanguage                    = Selnotec.My.Data.DataAccess.GetStringFieldValue(userPreferences[StringLookup.eb(1206)]);
                    userLanguage                    = string.IsNullOrEmpty(userLanguage) ? StringLookup.eb(1778) : userLanguage;
                }
                else
                {
                    userLanguage                    = StringLookup.eb(1778);
                }

                // A missing preference gives 0, which matches the leading entry of the timeZones
                // list.
                if (userPreferences.Contains(StringLookup.eb(1831)))
                {
                    displayTimeZoneId               = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userPreferences[StringLookup.eb(1831)], 0);
                }
                else
                {
                    displayTimeZoneId               = 0;
                }

                // Null dates fall back to the current UTC time, so the header always has a
                // creation and a modification date to print.
                creationDate                        = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(userDataRow, StringLookup.eb(905), 
                                                                                                        System.DateTime.Now.ToUniversalTime());

                modificationDate                    = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(userDataRow, StringLookup.eb(906),
                                                                                                        System.DateTime.Now.ToUniversalTime());

                archiveDate                         = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(userDataRow, StringLookup.eb(1832),
                                                                                                        System.DateTime.Now.ToUniversalTime());

                // Kept nullable; there is no fallback, unlike the other dates.
                lastLogonDate                       = Selnotec.My.Data.DataAccess.GetNullableDateTimeFieldValue(userDataRow, StringLookup.eb(1833));
                // Disposed before dataSet is reassigned to the directory query just below.
                dataSet.Dispose();

                try
                {
                    dataSet                         = directoriesManager.GetDirectory(directoryId);

                    // Reads the StringLookup.eb(405) column of the first row of the first table,
                    // with StringLookup.eb(435) as the default. The user row's synchronizedFlag
                    // uses the same column name. This directory-level flag is used only to hide
                    // the password rows.
                    directoryIsSynchronized         = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataSet.Tables[0].Rows[0], 
                                                                                                      StringLookup.eb(405), 
                                                                                                      StringLookup.eb(435)) == StringLookup.eb(105);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)),
                                                     pageController.GetLabel(StringLookup.eb(40)));
                    return;
                }

                dataSet.Dispose();
            }

            pageController.Write(StringLookup.eb(436));
            pageController.Write(StringLookup.eb(51));

            if (isModification)
            {
                // In edit mode the header shows the user id, then the creation and modification
                // dates as short date strings, each joined by StringLookup.eb(908).
                pageController.Write(StringLookup.eb(437) + pageController.GetLabel(StringLookup.eb(1538), userId) + 
                                     StringLookup.eb(908) + pageController.GetLabel(StringLookup.eb(909), creationDate.ToShortDateString()) + 
                                     StringLookup.eb(908) + pageController.GetLabel(StringLookup.eb(910), modificationDate.ToShortDateString()));

                if (lastLogonDate.HasValue)
                {
                    pageController.Write(StringLookup.eb(908) + pageController.GetLabel(StringLookup.eb(1495), lastLogonDate.Value.ToShortDateString()));
                }

                // The notice appears only when the maximum is not 0 and the attempt count has
                // reached it. For example, with a maximum of 5 the notice shows at 5 or more
                // attempts; with a maximum of 0 it never shows.
                if (loginAttempts >= pageController.ApplicationSecurityMaxLoginAttempts && pageController.ApplicationSecurityMaxLoginAttempts != 0)
                {
                    pageController.Write(StringLookup.eb(908));
                    pageController.Write(StringLookup.eb(1834));
                    pageController.Write(pageController.GetLabel(StringLookup.eb(1496)));
                    pageController.Write(StringLookup.eb(76));
                }

                pageController.Write(StringLookup.eb(56));
            }
            else
            {
                // Create mode writes a single fixed fragment instead of the id and date details.
                pageController.Write(StringLookup.eb(439));
            }

            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));

            if (isModification)
            {
                // The edit-only section starts here. Each block writes a fixed opening with
                // pageController.ScriptPath, registers its hidden fields, then writes
                // StringLookup.eb(46). The blocks are written in sequence, so the hidden fields
                // for a block must be registered between its opening and its StringLookup.eb(46).
                pageController.Write(StringLookup.eb(1835) + pageController.ScriptPath + StringLookup.eb(1836), false);

                pageController.RegisterHiddenField(StringLookup.eb(30),             StringLookup.eb(1296));
                pageController.RegisterHiddenField(StringLookup.eb(978),            userId);
                pageController.RegisterHiddenField(StringLookup.eb(29),             directoryId);

                pageController.Write(StringLookup.eb(46));

                pageController.Write(StringLookup.eb(1837) + pageController.ScriptPath + StringLookup.eb(1838), false);

                // The longest block. Its fields include the directory id, the user id and a label
                // built from lastName then firstName with label StringLookup.eb(982), the same
                // label later used for the manager's name.
                pageController.RegisterHiddenField(StringLookup.eb(30),             StringLookup.eb(1298));
                pageController.RegisterHiddenField(StringLookup.eb(1839),           StringLookup.eb(1777));
                pageController.RegisterHiddenField(StringLookup.eb(1840),           StringLookup.eb(1295));
                pageController.RegisterHiddenField(StringLookup.eb(1841),           StringLookup.eb(1842));
                pageController.RegisterHiddenField(StringLookup.eb(29),             directoryId);
                pageController.RegisterHiddenField(StringLookup.eb(1843),           StringLookup.eb(105));
                pageController.RegisterHiddenField(StringLookup.eb(1844),           pageController.GetLabel(StringLookup.eb(1587)));
                pageController.RegisterHiddenField(StringLookup.eb(1845),           pageController.GetLabel(StringLookup.eb(1577)));
                pageController.RegisterHiddenField(StringLookup.eb(1846),           StringLookup.eb(105));
                pageController.RegisterHiddenField(StringLookup.eb(1847),           StringLookup.eb(435));
                pageController.RegisterHiddenField(StringLookup.eb(978),            userId);
                pageController.RegisterHiddenField(StringLookup.eb(1848),           StringLookup.eb(1849));
                pageController.RegisterHiddenField(StringLookup.eb(1850),           pageController.GetLabel(StringLookup.eb(982), (object)new string[] { lastName, firstName }));

                pageController.Write(StringLookup.eb(46));
            }

            // This block and the three after it are written in both modes. In create mode userId
            // and directoryId are still -1 and 0, so those values go into their hidden fields.
            pageController.Write(StringLookup.eb(1851) + pageController.ScriptPath + StringLookup.eb(1852), false);

            pageController.RegisterHiddenField(StringLookup.eb(30),                 StringLookup.eb(1298));
            pageController.RegisterHiddenField(StringLookup.eb(1839),               StringLookup.eb(1777));
            pageController.RegisterHiddenField(StringLookup.eb(1840),               StringLookup.eb(1853));
            pageController.RegisterHiddenField(StringLookup.eb(1843),               StringLookup.eb(105));
            pageController.RegisterHiddenField(StringLookup.eb(1844),               pageController.GetLabel(StringLookup.eb(1576)));
            pageController.RegisterHiddenField(StringLookup.eb(1845),               pageController.GetLabel(StringLookup.eb(1577)));
            pageController.RegisterHiddenField(StringLookup.eb(1846),               StringLookup.eb(105));
            pageController.RegisterHiddenField(StringLookup.eb(1847),               StringLookup.eb(435));
            pageController.RegisterHiddenField(StringLookup.eb(978),                userId);
            pageController.RegisterHiddenField(StringLookup.eb(29),                 directoryId);
            pageController.RegisterHiddenField(StringLookup.eb(1848));

            pageController.Write(StringLookup.eb(46));

            // The only block here whose opening uses pageController.ApplicationUrl instead of
            // ScriptPath. It carries just one action value and the user id.
            pageController.Write(StringLookup.eb(1854) + pageController.ApplicationUrl + StringLookup.eb(1855), false);

            pageController.RegisterHiddenField(StringLookup.eb(30),                 StringLookup.eb(1856));
            pageController.RegisterHiddenField(StringLookup.eb(978),                userId);

            pageController.Write(StringLookup.eb(46));

            pageController.Write(StringLookup.eb(1857) + pageController.ScriptPath + StringLookup.eb(1858), false);

            pageController.RegisterHiddenField(StringLookup.eb(30),                 StringLookup.eb(1298));
            pageController.RegisterHiddenField(StringLookup.eb(978),                userId);
            pageController.RegisterHiddenField(StringLookup.eb(1839),               StringLookup.eb(1777));
            pageController.RegisterHiddenField(StringLookup.eb(1840),               StringLookup.eb(1853));
            pageController.RegisterHiddenField(StringLookup.eb(1844),               pageController.GetLabel(StringLookup.eb(1580)));
            pageController.RegisterHiddenField(StringLookup.eb(1845),               pageController.GetLabel(StringLookup.eb(1581)));
            pageController.RegisterHiddenField(StringLookup.eb(1859),               StringLookup.eb(105));
            pageController.RegisterHiddenField(StringLookup.eb(1846),               StringLookup.eb(435));
            pageController.RegisterHiddenField(StringLookup.eb(1848));

            pageController.Write(StringLookup.eb(46));

            pageController.Write(StringLookup.eb(450) + pageController.ScriptPath + StringLookup.eb(1860), false);

            pageController.RegisterHiddenField(StringLookup.eb(30),                 StringLookup.eb(1297));
            pageController.RegisterHiddenField(StringLookup.eb(978),                userId);
            pageController.RegisterHiddenField(StringLookup.eb(454));
            pageController.RegisterHiddenField(StringLookup.eb(1861));
            pageController.RegisterHiddenField(StringLookup.eb(1862));
            pageController.RegisterHiddenField(StringLookup.eb(1863));
            // The list parameters read at the start are written back unchanged. The two fields
            // taken straight from the request are passed through as the request gave them,
            // possibly null.
            pageController.RegisterHiddenField(StringLookup.eb(185),                requestedDirectoryId);
            pageController.RegisterHiddenField(StringLookup.eb(27),                 listFilter);
            pageController.RegisterHiddenField(StringLookup.eb(25),                 listLetter);
            pageController.RegisterHiddenField(StringLookup.eb(1709),               listPageIndex);
            pageController.RegisterHiddenField(StringLookup.eb(1768),
                                               pageController.GetHttpParameter(StringLookup.eb(1768)));
            pageController.RegisterHiddenField(StringLookup.eb(1769),
                                               pageController.GetHttpParameter(StringLookup.eb(1769)));
            pageController.RegisterHiddenField(StringLookup.eb(1848));
            pageController.RegisterHiddenField(StringLookup.eb(21),                 sortField);
            pageController.RegisterHiddenField(StringLookup.eb(23),                 sortOrder);

            pageController.Write(StringLookup.eb(455));
            pageController.Write(StringLookup.eb(928));
            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(929)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1864), false);
            pageController.Write(StringLookup.eb(1865), false);

            directoriesDataSet.Dispose();

            // Edit mode preselects the user's stored directory. Create mode preselects the chosen
            // one, and GetValueOrDefault(-1) gives -1 if it were null.
            if (isModification)
            {
                pageController.BuildSelectOptions(directoriesDataSet.Tables[StringLookup.eb(41)], StringLookup.eb(29), StringLookup.eb(26), directoryId);
            }
            else
            {
                pageController.BuildSelectOptions(directoriesDataSet.Tables[StringLookup.eb(41)], StringLookup.eb(29), StringLookup.eb(26), selectedDirectoryId.GetValueOrDefault(-1));
            }

            pageController.Write(StringLookup.eb(1866), false);
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1216)) + StringLookup.eb(64));
            // The pattern shared by every text field: in edit mode the value is HTML-encoded, in
            // create mode an empty string is used, and StringLookup.eb(460) is appended when
            // synchronizedFlag equals StringLookup.eb(105).
            pageController.Write(StringLookup.eb(1867) + (isModification ? pageController.Server.HtmlEncode(userName) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(461));

            if (isModification)
            {
                // The loaded user name is registered as a separate hidden field, but only in edit
                // mode.
                pageController.RegisterHiddenField(StringLookup.eb(1868), userName);
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            // The password rows are written only when neither the user's nor the directory's
            // synchronized value equals StringLookup.eb(105). In create mode
            // directoryIsSynchronized is false, so new users always get them.
            // StringLookup.eb(1870) is added when the directory does not allow passwords.
            if (synchronizedFlag != StringLookup.eb(105) && !directoryIsSynchronized)
            {
                pageController.Write(StringLookup.eb(1869) + (directoryAllowsPasswords ? "" : StringLookup.eb(1870)) + StringLookup.eb(36));
                pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1217)) + StringLookup.eb(64));
                pageController.Write(StringLookup.eb(467), false);
                pageController.Write(StringLookup.eb(1871));

                // Picks one of two labels depending on whether a password is stored. A new user,
                // whose password stays null, always gets StringLookup.eb(1483).
                if ((password == null) || (password == ""))
                {
                    pageController.Write(pageController.GetLabel(StringLookup.eb(1483)));
                }
                else
                {
                    pageController.Write(pageController.GetLabel(StringLookup.eb(1471)));
                }

                pageController.Write(StringLookup.eb(55), false);
                pageController.Write(StringLookup.eb(1872), false);
                pageController.Write(StringLookup.eb(1873) + pageController.GetLabel(StringLookup.eb(1470)) + StringLookup.eb(55), false);
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(1874));
                pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1473)) + StringLookup.eb(64));
                pageController.Write(StringLookup.eb(467), false);
                pageController.Write(StringLookup.eb(1875), false);
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(1876), false);
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            // The label for this row depends on the administrator's own language, not on the user
            // being edited.
            pageController.Write(StringLookup.eb(457) + (currentUserLanguage == StringLookup.eb(1877) ? pageController.GetLabel(StringLookup.eb(1219)) 
                                                                                                      : pageController.GetLabel(StringLookup.eb(1476))) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1878) + (isModification ? pageController.Server.HtmlEncode(firstName) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            // The extra row appears only for a protected user, so create mode never writes it.
            if (protectedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(1879));
                pageController.Write(StringLookup.eb(930) + pageController.GetLabel(StringLookup.eb(1493)) + StringLookup.eb(64));
                pageController.Write(StringLookup.eb(57));
            }

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1220)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1880) + (isModification ? pageController.Server.HtmlEncode(lastName) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1221)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(948) + (isModification ? pageController.Server.HtmlEncode(email) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1479)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(467), false);

            try
            {
                // Profile loading is in a try. If either GetProfiles or GetCurrentProfile fails,
                // the generic error is written and the method returns partway through the form.
                dataSet                         = directoriesManager.GetProfiles(new string[] { StringLookup.eb(1720), StringLookup.eb(78) });

                if (isModification)
                {
                    profileId                   = directoriesManager.GetCurrentProfile(userId);
                }
                else
                {
                    profileId                   = pageController.DirectoryNewUserDefaultProfile;
                }
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), 
                                                 pageController.GetLabel(StringLookup.eb(40)));
                return;
            }

            // A profile id of -1 skips the profile list entirely.
            if (profileId != -1)
            {
                foreach (DataRow profilesDataRow in dataSet.Tables[StringLookup.eb(1721)].Rows)
                {
                    int profileIdentifier       = Selnotec.My.Data.DataAccess.GetInt32FieldValue(profilesDataRow[StringLookup.eb(1720)], -1);
                    string profileName          = Selnotec.My.Data.DataAccess.GetStringFieldValue(profilesDataRow[StringLookup.eb(78)]);

                    // Each label is looked up under StringLookup.eb(1722) followed by the stored
                    // profile name, so the select shows resolved label text. Sorting runs after
                    // that lookup, so ByValue orders by that text, not by id.
                    profiles.Add(profileIdentifier, 
                                 pageController.GetLabel(StringLookup.eb(1722) + profileName));
                }

                profiles.Sort(KeyedListSortOrder.ByValue);

                pageController.Write(StringLookup.eb(1881));
                pageController.BuildSelectOptions(profiles, profileId);
                pageController.Write(StringLookup.eb(81), false);

                dataSet.Dispose();
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            if (isModification)
            {
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1469)) + StringLookup.eb(64));
                // Edit only. The first fragment is chosen by comparing archivedFlag with
                // StringLookup.eb(435), not with StringLookup.eb(105).
                pageController.Write(StringLookup.eb(1882) + (archivedFlag == StringLookup.eb(435) ? StringLookup.eb(1884) : StringLookup.eb(1883)) + 
                                     StringLookup.eb(1885) + StringLookup.eb(55), false);
                pageController.Write(StringLookup.eb(1886), false);

                // Cleared before the user filter is added again for the group query, together with
                // a single sort on StringLookup.eb(599) using StringLookup.eb(24), the same value
                // as the default sort order.
                filterCriteria.Clear();

                groupSortOrder.Add(StringLookup.eb(599), StringLookup.eb(24));

                filterCriteria.Add(new FilterCriteria(StringLookup.eb(978), userId, ComparisonOperators.Equal));

                groupsDataSet                   = directoriesManager.GetGroups(0,
                                                                               0,
                                                                               new string[] { StringLookup.eb(766), StringLookup.eb(599), StringLookup.eb(978) },
                                                                               groupSortOrder,
                                                                               filterCriteria);

                // Reads the group table keyed StringLookup.eb(699), using StringLookup.eb(766) and
                // StringLookup.eb(599) as the two columns of the options.
                pageController.BuildSelectOptions(groupsDataSet.Tables[StringLookup.eb(699)], StringLookup.eb(766), StringLookup.eb(599), userId);

                pageController.Write(StringLookup.eb(81), false);

                groupsDataSet.Dispose();

                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
            }

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1490)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(467), false);
            pageController.Write(StringLookup.eb(1887), false);

            // The status options follow these rules: both of the first two get
            // StringLookup.eb(469) when the user is synchronized or archived. The first gets
            // StringLookup.eb(470) when active and not archived, and the second when not active
            // and not archived. An archived user gets StringLookup.eb(470) on neither, and a third
            // option is written with the archive date.
            if (synchronizedFlag == StringLookup.eb(105) || archivedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(469));
            }

            if (activeFlag == StringLookup.eb(105) && archivedFlag != StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(470));
            }

            pageController.Write(StringLookup.eb(1888) + pageController.GetLabel(StringLookup.eb(626)) + StringLookup.eb(76), false);
            pageController.Write(StringLookup.eb(1887), false);

            if (synchronizedFlag == StringLookup.eb(105) || archivedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(469));
            }

            // In create mode activeFlag and archivedFlag are both null, so this condition depends
            // only on how null compares with StringLookup.eb(105).
            if (activeFlag != StringLookup.eb(105) && archivedFlag != StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(470));
            }

            pageController.Write(StringLookup.eb(1889) + pageController.GetLabel(StringLookup.eb(629)) + StringLookup.eb(76), false);

            if (archivedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(1890), false);

                if (synchronizedFlag == StringLookup.eb(105))
                {
                    pageController.Write(StringLookup.eb(469));
                }

                pageController.Write(StringLookup.eb(1891) + pageController.GetLabel(StringLookup.eb(1489)) + StringLookup.eb(76), false);
                // The archive date is printed as a short date string through label
                // StringLookup.eb(1454), and only for an archived user.
                pageController.Write(StringLookup.eb(1673) + pageController.GetLabel(StringLookup.eb(1454), archiveDate.ToShortDateString()));
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1491)) + StringLookup.eb(64));
            // Unlike the other flag tests, this compares with StringLookup.eb(435) using "not
            // equal". Any value that differs from StringLookup.eb(435) writes
            // StringLookup.eb(470).
            pageController.Write(StringLookup.eb(968) + (administratorFlag != StringLookup.eb(435) ? StringLookup.eb(470) : "") + StringLookup.eb(461), false);
            pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1492)) + StringLookup.eb(76));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1474)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(467), false);
            pageController.Write(StringLookup.eb(1892) + (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(469) : "") + StringLookup.eb(36), false);

            // Edit mode preselects the culture from the user row; create mode uses the
            // controller's new-user default.
            pageController.BuildSelectOptions(availableCultures, culture);

            pageController.Write(StringLookup.eb(487));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1481)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(467), false);
            pageController.Write(StringLookup.eb(1893) + (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(469) : "") + StringLookup.eb(36), false);

            if (isModification)
            {
                // Create mode always selects the inserted StringLookup.eb(1778) entry; edit mode
                // selects the preference-derived value.
                pageController.BuildSelectOptions(availableCultures, userLanguage);
            }
            else
            {
                pageController.BuildSelectOptions(availableCultures, StringLookup.eb(1778));
            }

            pageController.Write(StringLookup.eb(487));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1222)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1894), false);

            if (synchronizedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(469));
            }

            // The real time zones are appended after the entry 0. The same list then feeds both
            // time zone selects below.
            foreach (Selnotec.My.Globalization.TimeZoneInformation timeZoneInformation in timeZoneList)
            {
                timeZones.Add(timeZoneInformation.Identifier, timeZoneInformation.DisplayName);
            }

            pageController.Write(StringLookup.eb(36), false);

            // A user row with no time zone gives -1, which matches no entry unless a time zone has
            // that identifier.
            pageController.BuildSelectOptions(timeZones, timeZoneId);

            pageController.Write(StringLookup.eb(487));
            pageController.Write(StringLookup.eb(57));

            // Registers StringLookup.eb(405) with StringLookup.eb(435) whatever the user's own
            // synchronizedFlag is.
            pageController.RegisterHiddenField(StringLookup.eb(405), StringLookup.eb(435));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1482)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1895), false);

            if (synchronizedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(469));
            }

            pageController.Write(StringLookup.eb(36), false);

            // Create mode always selects entry 0; edit mode selects the display preference, which
            // itself falls back to 0.
            if (isModification)
            {
                pageController.BuildSelectOptions(timeZones, displayTimeZoneId);
            }
            else
            {
                pageController.BuildSelectOptions(timeZones, 0);
            }

            pageController.Write(StringLookup.eb(487));
            pageController.Write(StringLookup.eb(57));

            pageController.RegisterHiddenField(StringLookup.eb(405), StringLookup.eb(435));

            pageController.Write(StringLookup.eb(72));
            pageController.Write(StringLookup.eb(1896), false);
            pageController.Write(StringLookup.eb(1897));
            pageController.Write(StringLookup.eb(1898));

            try
            {
                // Runs even in create mode with userId -1. Only a result with exactly one row
                // counts as a manager; zero or several rows give the StringLookup.eb(1461) label
                // and no manager.
                dataSet                             = directoriesManager.GetManagerInformation(userId);

                if (dataSet.Tables[StringLookup.eb(977)].Rows.Count == 1)
                {
                    userDataRow                     = dataSet.Tables[StringLookup.eb(977)].Rows[0];

                    managerDirectoryId              = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow, StringLookup.eb(1899), 0);
                    // Joins the manager's last name and first name with label
                    // StringLookup.eb(982), in the same order as the user's own name label above.
                    managerName                     = pageController.GetLabel(StringLookup.eb(982), 
                                                                              (object)new string[] { Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow[StringLookup.eb(540)]), 
                                                                                                     Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow[StringLookup.eb(538)]) });
                    managerUserName                 = Selnotec.My.Data.DataAccess.GetStringFieldValue(userDataRow, StringLookup.eb(536), "");
                    managerId                       = Selnotec.My.Data.DataAccess.GetInt32FieldValue(userDataRow[StringLookup.eb(978)], -1);

                    hasManager                      = true;
                }
                else
                {
                    managerName                     = pageController.GetLabel(StringLookup.eb(1461));
                    hasManager                      = false;
                }
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)),
                                                 pageController.GetLabel(StringLookup.eb(40)));
                return;
            }

            // Reached only when the try succeeded. Every failure inside it returns before this
            // point.
            dataSet.Dispose();

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1224)) + StringLookup.eb(64));

            // The user name is added only when managerDirectoryId is above 1. For example, 0 (no
            // manager) and 1 both write just the encoded name, while 2 also writes the encoded
            // manager user name.
            if (managerDirectoryId > 1)
            {
                pageController.Write(StringLookup.eb(1900) + pageController.Server.HtmlEncode(managerName) + StringLookup.eb(1072) + pageController.Server.HtmlEncode(managerUserName) + StringLookup.eb(1901), false);
            }
            else
            {
                pageController.Write(StringLookup.eb(1900) + pageController.Server.HtmlEncode(managerName) + StringLookup.eb(1902), false);
            }

            pageController.Write(StringLookup.eb(55));

            // The extra control and its image are written only when a single manager row was
            // found.
            if (hasManager)
            {
                pageController.Write(StringLookup.eb(1903) + pageController.GetLabel(StringLookup.eb(1477)) + StringLookup.eb(1904) + 
                                     pageController.ImagesFolderPath + StringLookup.eb(1905));
            }

            // Whatever managerId holds after the manager lookup is carried in the hidden field.
            // With no manager row it keeps the value from the user row or the request.
            pageController.RegisterHiddenField(StringLookup.eb(1777), managerId);

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            filterCriteria.Clear();
            // Counts users whose StringLookup.eb(1777) field equals this userId, the same key the
            // managerId parameter is read under. In create mode the count is taken for -1.
            filterCriteria.Add(new FilterCriteria(StringLookup.eb(1777), userId, ComparisonOperators.Equal));

            countUsers = directoriesManager.CountUsers(filterCriteria);

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1484)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(467), false);

            // Zero gets a fixed label. Any other count goes through GetCountedLabel with
            // StringLookup.eb(1907).
            if (countUsers == 0)
            {
                pageController.Write(StringLookup.eb(74) + pageController.GetLabel(StringLookup.eb(1485)) + StringLookup.eb(76), false);
            }
            else
            {
                pageController.Write(StringLookup.eb(1906) + pageController.GetCountedLabel(StringLookup.eb(1907), countUsers) + StringLookup.eb(55), false);
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1226)) + StringLookup.eb(64));
            // The remaining profile and address fields all follow the text-field pattern: encoded
            // in edit mode, empty in create mode, with StringLookup.eb(460) added for synchronized
            // users.
            pageController.Write(StringLookup.eb(1908) + (isModification ? pageController.Server.HtmlEncode(jobTitle) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1227)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1909) + (isModification ? pageController.Server.HtmlEncode(company) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1228)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1910) + (isModification ? pageController.Server.HtmlEncode(department) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1229)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1911) + (isModification ? pageController.Server.HtmlEncode(office) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1230)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1912) + (isModification ? pageController.Server.HtmlEncode(phone) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1231)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1913) + (isModification ? pageController.Server.HtmlEncode(mobilePhone) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1232)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1914) + (isModification ? pageController.Server.HtmlEncode(fax) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1233)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1915) + (isModification ? pageController.Server.HtmlEncode(pager) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1234)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1916) + (isModification ? pageController.Server.HtmlEncode(homePhone) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1235)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1917) + (isModification ? pageController.Server.HtmlEncode(postalAddress) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1236)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1918) + (isModification ? pageController.Server.HtmlEncode(city) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1237)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1919) + (isModification ? pageController.Server.HtmlEncode(state) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1238)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1920) + (isModification ? pageController.Server.HtmlEncode(zipCode) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1239)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1921) + (isModification ? pageController.Server.HtmlEncode(country) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1240)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1922) + (isModification ? pageController.Server.HtmlEncode(employeeNumber) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1241)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1923) + (isModification ? pageController.Server.HtmlEncode(employeeType) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1242)) + StringLookup.eb(64));
            // The ten custom fields use the same pattern; their prefixes come from StringLookup
            // entries that are not in sequence with the other field prefixes.
            pageController.Write(StringLookup.eb(1924) + (isModification ? pageController.Server.HtmlEncode(customField1) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1243)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(952) + (isModification ? pageController.Server.HtmlEncode(customField2) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1244)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(954) + (isModification ? pageController.Server.HtmlEncode(customField3) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1245)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1925) + (isModification ? pageController.Server.HtmlEncode(customField4) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1246)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1926) + (isModification ? pageController.Server.HtmlEncode(customField5) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1247)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1927) + (isModification ? pageController.Server.HtmlEncode(customField6) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1248)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1928) + (isModification ? pageController.Server.HtmlEncode(customField7) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1249)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1929) + (isModification ? pageController.Server.HtmlEncode(customField8) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1250)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1930) + (isModification ? pageController.Server.HtmlEncode(customField9) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(457) + pageController.GetLabel(StringLookup.eb(1251)) + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(959) + (isModification ? pageController.Server.HtmlEncode(customField10) : "") + StringLookup.eb(176) + 
                                 (synchronizedFlag == StringLookup.eb(105) ? StringLookup.eb(460) : "") + StringLookup.eb(465));
            pageController.Write(StringLookup.eb(57));

            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(659) + 200 + StringLookup.eb(95));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(661));
            pageController.Write(StringLookup.eb(72));
            pageController.Write(StringLookup.eb(662), false);

            // The buttons depend on mode and flags. A synchronized user gets only the
            // StringLookup.eb(1459) button. An edited user gets the archive pair unless archived,
            // the StringLookup.eb(678) button unless protected, and always the
            // StringLookup.eb(1537) button. Create mode gets only StringLookup.eb(681).
            if (synchronizedFlag == StringLookup.eb(105))
            {
                pageController.Write(StringLookup.eb(663) + pageController.GetLabel(StringLookup.eb(1459)) + StringLookup.eb(76), false);
            }
            else if (isModification)
            {
                if (archivedFlag != StringLookup.eb(105))
                {
                    pageController.Write(StringLookup.eb(665) + pageController.GetLabel(StringLookup.eb(972)) + StringLookup.eb(207), false);
                    pageController.Write(StringLookup.eb(1931) + pageController.GetLabel(StringLookup.eb(1494)) + StringLookup.eb(1932), false);
                }

                if (protectedFlag != StringLookup.eb(105))
                {
                    pageController.Write(StringLookup.eb(677) + pageController.GetLabel(StringLookup.eb(678)) + StringLookup.eb(1933), false);
                }

                // StringLookup.eb(1731) is added unless the maximum is above zero and the attempts
                // have reached it. For example, with a maximum of 3, 4 attempts leave it out and 1
                // attempt adds it; with a maximum of 0 it is always added.
                pageController.Write(StringLookup.eb(1934) + pageController.GetLabel(StringLookup.eb(1537)) + StringLookup.eb(1935) + 
                                     (loginAttempts >= pageController.ApplicationSecurityMaxLoginAttempts && pageController.ApplicationSecurityMaxLoginAttempts > 0 
                                        ? "" : StringLookup.eb(1731)) + 
                                     StringLookup.eb(471), false);
            }
            else
            {
                pageController.Write(StringLookup.eb(681) + pageController.GetLabel(StringLookup.eb(972)) + StringLookup.eb(207), false);
            }

            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(46));

            // The closing script embeds label triples joined with StringLookup.eb(168):
            // StringLookup.eb(1466) and eb(1467), then eb(1462) and eb(1463), each ending with the
            // shared StringLookup.eb(299) label.
            pageController.Write(StringLookup.eb(234));
            pageController.Write(StringLookup.eb(1936));
            pageController.Write(StringLookup.eb(110));
            pageController.Write(StringLookup.eb(1937) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1466))) + 
                                 StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1467))) + 
                                 StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + 
                                 StringLookup.eb(1938));
            pageController.Write(StringLookup.eb(258));
            pageController.Write(StringLookup.eb(284));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(1939) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1462))) + 
                                 StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1463))) + 
                                 StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + 
                                 StringLookup.eb(1938));
            pageController.Write(StringLookup.eb(258));
            pageController.Write(StringLookup.eb(284));
            pageController.Write(StringLookup.eb(135));

            // The directory entries and the StringLookup.eb(1464) and eb(1465) labels go into the
            // script only for a new user or for an existing user without a stored password.
            if (!isModification || hasNoPassword)
            {
                pageController.Write(StringLookup.eb(1812));

                foreach (int directoryKey in directories.Keys)
                {
                    pageController.Write(StringLookup.eb(1813) + directoryKey + StringLookup.eb(1814) + directories[directoryKey] + StringLookup.eb(241));
                }

                pageController.Write(StringLookup.eb(1940));
                pageController.Write(StringLookup.eb(258));
                pageController.Write(StringLookup.eb(1941) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1464))) + 
                                     StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(1465))) + 
                                     StringLookup.eb(168) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + 
                                     StringLookup.eb(1938));
                pageController.Write(StringLookup.eb(1942));
                pageController.Write(StringLookup.eb(1943));
                pageController.Write(StringLookup.eb(1944));
                pageController.Write(StringLookup.eb(135));
            }

            pageController.Write(StringLookup.eb(304));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(1945));
            pageController.Write(StringLookup.eb(683));
            pageController.Write(StringLookup.eb(236));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
            pageController.Write(StringLookup.eb(239));
            // The last script part builds an image reference from ImagesFolderPath and embeds five
            // encoded labels, each followed by StringLookup.eb(245).
            pageController.Write(StringLookup.eb(240) + pageController.ImagesFolderPath + StringLookup.eb(241));
            pageController.Write(StringLookup.eb(242));
            pageController.Write(StringLookup.eb(243) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(244))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(246) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(247))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(684) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(685))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(686) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(687))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(688) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(689))) + StringLookup.eb(245));
            pageController.Write(StringLookup.eb(1946));
            pageController.Write(StringLookup.eb(691));
            pageController.Write(StringLookup.eb(248));
            pageController.Write(StringLookup.eb(1947));
            pageController.Write(StringLookup.eb(136));
        }
    }
}
