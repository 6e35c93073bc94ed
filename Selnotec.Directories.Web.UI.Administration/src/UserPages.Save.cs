/*
 * Processes a posted user-administration form: it saves one user, deletes one user or unlocks one
 * user, or it deletes, activates or deactivates a posted list of users, and then writes a page
 * that carries the list state forward. Save reads every request parameter first and creates a
 * DirectoriesManager and the deletion rules. It builds the HTML header and then runs one of three
 * branches: bulk deletion, bulk activation or deactivation, or the single-user path keyed by id.
 * Failure paths write an error and return before the final output. Paths that succeed fall through
 * to the script, the hidden fields and an optional summary message.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.Security.UserIdentity;
using Selnotec.Web.UI;

namespace Selnotec.Directories.Web.UI.Administration
{
    #region UserPages

    public class UserPages
    {
        /// <summary>
        /// Request parameters, lookup strings and the manager are the only inputs. Return
        /// statements in the branches skip the whole closing output, so only a completed path
        /// registers hidden fields.
        /// </summary>
        public static void Save(PageController pageController)
        {
            int id = pageController.GetInt32HttpParameter(StringLookup.eb(978), -1);
            int profileID = pageController.GetInt32HttpParameter(StringLookup.eb(1720), -1);
            int organizationUnitID = pageController.GetInt32HttpParameter(StringLookup.eb(29), -1);
            int userGroupRelationshipId = pageController.GetInt32HttpParameter(StringLookup.eb(185), -1);

            string displayState = pageController.GetHttpParameter(StringLookup.eb(27));
            int pageIndex = pageController.GetInt32HttpParameter(StringLookup.eb(1709), -1);
            string sortExpression = pageController.GetHttpParameter(StringLookup.eb(25));

            pageController.GetInt32HttpParameter(StringLookup.eb(1863), -1);
            int expiresOn = pageController.GetInt32HttpParameter(StringLookup.eb(1777), -1);
            int departmentId = pageController.GetInt32HttpParameter(StringLookup.eb(1223), -1);
            int languageRegionFormatId = pageController.GetInt32HttpParameter(StringLookup.eb(1831), -1);

            pageController.GetHttpParameter(StringLookup.eb(21), pageController.GetLabel(StringLookup.eb(1359), (object)new string[] { StringLookup.eb(540), StringLookup.eb(538) }));
            pageController.GetHttpParameter(StringLookup.eb(23), StringLookup.eb(24));
            var userName = pageController.GetHttpParameter(StringLookup.eb(536));
            var firstName = pageController.GetHttpParameter(StringLookup.eb(538));
            var lastName = pageController.GetHttpParameter(StringLookup.eb(540));
            var prefix = pageController.GetHttpParameter(StringLookup.eb(564));
            var password = pageController.GetHttpParameter(StringLookup.eb(1218), String.Empty);

            var email = pageController.GetHttpParameter(StringLookup.eb(542));
            var active = pageController.GetHttpParameter(StringLookup.eb(979));
            var telePhone = pageController.GetHttpParameter(StringLookup.eb(544));
            var mobile = pageController.GetHttpParameter(StringLookup.eb(546));
            var position = pageController.GetHttpParameter(StringLookup.eb(550));
            var office = pageController.GetHttpParameter(StringLookup.eb(548));

            var businessAddress1 = pageController.GetHttpParameter(StringLookup.eb(552));
            var businessAddress2 = pageController.GetHttpParameter(StringLookup.eb(554));
            var businessAddress3 = pageController.GetHttpParameter(StringLookup.eb(556));
            var businessZipCode = pageController.GetHttpParameter(StringLookup.eb(558));
            var businessCity = pageController.GetHttpParameter(StringLookup.eb(560));
            string businessState = pageController.GetHttpParameter(StringLookup.eb(562));
            string businessCountry = pageController.GetHttpParameter(StringLookup.eb(566));

            var statut = pageController.GetHttpParameter(StringLookup.eb(568));
            var category = pageController.GetHttpParameter(StringLookup.eb(570));
            var grade = pageController.GetHttpParameter(StringLookup.eb(1948));
            var supplement = pageController.GetHttpParameter(StringLookup.eb(572));
            var extensionName = pageController.GetHttpParameter(StringLookup.eb(576));
            var personnelNumber = pageController.GetHttpParameter(StringLookup.eb(582));
            var startDate = pageController.GetHttpParameter(StringLookup.eb(578));
            var endDate = pageController.GetHttpParameter(StringLookup.eb(580));
            pageController.GetHttpParameter(StringLookup.eb(1736));

            var passwordMustBeChanged = pageController.GetHttpParameter(StringLookup.eb(902)) == StringLookup.eb(105);
            var notes = pageController.GetHttpParameter(StringLookup.eb(594));

            var language = pageController.GetHttpParameter(StringLookup.eb(1827));
            // The value is checked only when it is present. ToUpper makes the comparison with
            // lookup 1949 case-insensitive, so that value in any casing is not passed to
            // CheckLanguageRegionFormat.
            if (!String.IsNullOrEmpty(language) && (language.ToUpper() != StringLookup.eb(1949)))
                pageController.CheckLanguageRegionFormat(language);
            var region = pageController.GetHttpParameter(StringLookup.eb(1206));
            if (!String.IsNullOrEmpty(region) && (region.ToUpper() != StringLookup.eb(1949)))
                pageController.CheckLanguageRegionFormat(region);

            var deleteParameter = pageController.GetHttpParameter(StringLookup.eb(454), StringLookup.eb(435));
            var unlockParameter = pageController.GetHttpParameter(StringLookup.eb(1861), StringLookup.eb(435));

            var customProperty1 = pageController.GetHttpParameter(StringLookup.eb(1950));
            var customProperty2 = pageController.GetHttpParameter(StringLookup.eb(1951));
            var customProperty3 = pageController.GetHttpParameter(StringLookup.eb(1952));
            var customProperty4 = pageController.GetHttpParameter(StringLookup.eb(1953));
            var customProperty5 = pageController.GetHttpParameter(StringLookup.eb(1954));

            var deleteSelection = pageController.GetHttpParameter(StringLookup.eb(187), StringLookup.eb(435)) == StringLookup.eb(105);
            var activationSelection = pageController.GetHttpParameter(StringLookup.eb(848), StringLookup.eb(435)) == StringLookup.eb(105);
            var deactivationSelection = pageController.GetHttpParameter(StringLookup.eb(849), StringLookup.eb(435)) == StringLookup.eb(105);

            // Split on an empty string yields one empty element. Both bulk loops skip any element
            // that ConvertHelper.IsInt32 rejects. Only one branch consumes this enumerator.
            var userIDs = pageController.GetHttpParameter(StringLookup.eb(96), String.Empty).Split(',').GetEnumerator();

            var keepPassword = Convert.ToBoolean(pageController.GetHttpParameter(StringLookup.eb(1955), StringLookup.eb(105)) == StringLookup.eb(105));

            var filterCriteriaCollection = new FilterCriteriaCollection();

            var isNewUser = id < 0;
            var deleteUser = deleteParameter == StringLookup.eb(105);
            var unlockUser = unlockParameter == StringLookup.eb(105);
            var organizationUnitChanged = false;
            string message = null;

            var manager = new DirectoriesManager(
                pageController.DatabaseProviderName,
                pageController.DatabaseConnectionString);
            // The rules object is built from the configured assembly-qualified name. It decides
            // hard deletion for both delete paths and gates every deactivation.
            var directoryDeletionRules = DirectoryDeletionRulesFactory.Create(manager, pageController.DirectoryDeletionRulesAssemblyQualifiedName);

            // The header is written before any branch runs, so both the error returns and the
            // normal ending follow it.
            pageController.BuildHtmlHeader(
                pageController.GetLabel(StringLookup.eb(1575)),
                true,
                false,
                false,
                StringLookup.eb(99),
                true);

            if (deleteSelection)
            {
                try
                {
                    // This starts as null; C# string concatenation treats null as empty. Each id
                    // whose deletion reports HardDeletion is appended with the lookup-97
                    // separator. Ids ending at another deletion level add nothing and produce no
                    // message. Posted ids 3 and 8, both hard-deleted, give the list "3" then "8",
                    // each followed by the separator.
                    string deletedUserIds = null;
                    while (userIDs.MoveNext())
                    {
                        if (ConvertHelper.IsInt32(userIDs.Current))
                        {
                            var postedUserID = Convert.ToInt32(userIDs.Current);
                            if (manager.TryToDeleteUser(postedUserID, directoryDeletionRules) == DirectoryDeletionLevels.HardDeletion)
                            {
                                deletedUserIds += postedUserID + StringLookup.eb(97);
                            }
                        }
                    }
                    // The message is built only when at least one hard deletion happened.
                    if (!String.IsNullOrEmpty(deletedUserIds))
                    {
                        // Remove trailing comma
                        deletedUserIds = deletedUserIds.TrimEnd(',');
                        // The collected id string goes to GetUsers. The last-name and first-name
                        // columns of the returned rows are joined with the label-982 format into
                        // the confirmation text.
                        var dataSet = manager.GetUsers(deletedUserIds);
                        var userListInCancel = StringsHelper.Join(StringLookup.eb(980), dataSet.Tables[StringLookup.eb(977)].Rows, new string[] { StringLookup.eb(540), StringLookup.eb(538) }, pageController.GetLabel(StringLookup.eb(982)));
                        dataSet.Dispose();
                        message = pageController.GetLabel(StringLookup.eb(1609)) + StringLookup.eb(704) + userListInCancel;
                    }
                }
                catch
                {
                    // Any exception in the loop or in building the message ends the request with
                    // this error. Users already processed before the exception stay as
                    // TryToDeleteUser left them.
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(706)), pageController.GetLabel(StringLookup.eb(707)));
                    return;
                }
            }
            else if (activationSelection || deactivationSelection)
            {
                try
                {
                    // The table is keyed by user id and collects every user whose requested change
                    // was refused. The Contains checks before Add matter because Hashtable.Add
                    // throws on a duplicate key, and the same id can be posted twice.
                    var listOfUsersNotActivable = new Hashtable();
                    while (userIDs.MoveNext())
                    {
                        if (ConvertHelper.IsInt32(userIDs.Current))
                        {
                            var selectedUserId = Convert.ToInt32(userIDs.Current);
                            // An id with no user row is skipped silently and is not counted as
                            // refused.
                            var dataSet = manager.GetUser(selectedUserId);
                            if (dataSet.Tables[StringLookup.eb(977)].Rows.Count > 0)
                            {
                                if (activationSelection)
                                {
                                    if (dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(979)].ToString() != StringLookup.eb(105)
                                        && dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(405)].ToString() != StringLookup.eb(105)
                                        && dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(635)].ToString() != StringLookup.eb(105))
                                    {
                                        // Only users that CanActivateUser accepts are set to
                                        // lookup 105 and saved one at a time. A refused user is
                                        // recorded for the summary.
                                        if (pageController.CanActivateUser(selectedUserId))
                                        {
                                            dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(979)] = StringLookup.eb(105);
                                            manager.UpdateUser(dataSet);
                                        }
                                        else if (!listOfUsersNotActivable.Contains(selectedUserId))
                                            listOfUsersNotActivable.Add(selectedUserId, selectedUserId);
                                    }
                                }
                                else if (dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(979)].ToString() == StringLookup.eb(105))
                                {
                                    // Deactivation applies only to users that are currently
                                    // active. It is allowed only when the deletion rules permit
                                    // deleting that user, and refused users go into the same table
                                    // as refused activations.
                                    if (directoryDeletionRules.IsUserDeletionAllowed(selectedUserId))
                                    {
                                        dataSet.Tables[StringLookup.eb(977)].Rows[0][StringLookup.eb(979)] = StringLookup.eb(435);
                                        manager.UpdateUser(dataSet);
                                    }
                                    else if (!listOfUsersNotActivable.Contains(selectedUserId))
                                        listOfUsersNotActivable.Add(selectedUserId, selectedUserId);
                                }
                            }
                            // The per-user DataSet is disposed on every iteration, including when
                            // the id matched no rows.
                            dataSet.Dispose();
                        }
                    }

                    if (listOfUsersNotActivable.Count > 0)
                    {
                        DataSet dataSetInCancel;
                        if (listOfUsersNotActivable.Count > 15)
                        {
                            string notActivableUserIds = null;
                            var i = 0;
                            foreach (int key in listOfUsersNotActivable.Keys)
                            {
                                var userIdNotActivable = key;
                                notActivableUserIds += userIdNotActivable + StringLookup.eb(97);

                                // The counter is pre-incremented, so the loop stops right after
                                // the fifteenth id is appended.
                                if (++i >= 15)
                                    break;
                            }

                            // Remove trailing comma
                            notActivableUserIds = notActivableUserIds.TrimEnd(',');
                            dataSetInCancel = manager.GetUsers(notActivableUserIds);
                        }
                        else
                        {
                            // With 15 or fewer refusals, every key is joined with the lookup-97
                            // separator and all the names are fetched in one call.
                            dataSetInCancel = manager.GetUsers(StringsHelper.Join(StringLookup.eb(97), listOfUsersNotActivable.Keys));
                        }

                        // Each name is formatted from the last-name and first-name columns with
                        // lookup 981 placed before the label-982 format. The names are joined with
                        // lookup 980.
                        var userListInCancel = StringsHelper.Join(StringLookup.eb(980), dataSetInCancel.Tables[StringLookup.eb(977)].Rows, new string[] { StringLookup.eb(540), StringLookup.eb(538) }, StringLookup.eb(981) + pageController.GetLabel(StringLookup.eb(982)));
                        dataSetInCancel.Dispose();
                        // Label 984 is used for activation and label 983 for deactivation. Each is
                        // formatted with the full refusal count, not the number of names shown: 20
                        // refusals print "20" even though only 15 names follow.
                        message = (string.Format(activationSelection ? pageController.GetLabel(StringLookup.eb(984)) : pageController.GetLabel(StringLookup.eb(983)), listOfUsersNotActivable.Count.ToString())) + StringLookup.eb(980) + userListInCancel + (listOfUsersNotActivable.Count > 15 ? StringLookup.eb(985) : string.Empty);
                    }
                }

                catch
                {
                    // Users updated before the exception keep their new state. The error replaces
                    // the whole summary.
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(986)), pageController.GetLabel(StringLookup.eb(987)));
                    return;
                }
            }
            else
            {
                bool userExists;
                try
                {
                    // This checks whether the posted user name exists anywhere, without regard to
                    // id. The later checks depend on this result.
                    userExists = manager.UserExists(userName);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                    return;
                }

                // Creating a user whose name is already taken is refused. Both operands are plain
                // bools, so the non-short-circuit & gives the same result as &&.
                if (isNewUser & userExists)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1356)), pageController.GetLabel(StringLookup.eb(1349), StringLookup.eb(1956)));
                    return;
                }
                // Deleting a name that does not exist is refused before any profile or user data
                // is loaded.
                if (deleteUser && !userExists)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(710)), pageController.GetLabel(StringLookup.eb(42)));
                    return;
                }

                // For an edit, the two-argument UserExists check on the posted name and id must
                // succeed. Otherwise, the request ends with the label-1957 error.
                if (!deleteUser && !isNewUser)
                {
                    bool userNameMatchesId;
                    try
                    {
                        userNameMatchesId = manager.UserExists(userName, id);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                        return;
                    }
                    if (!userNameMatchesId)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(711)), pageController.GetLabel(StringLookup.eb(1957), StringLookup.eb(989)));
                        return;
                    }
                }


                // The profile is read for every single-user action, including delete and unlock.
                // Rows[0] is read without a row-count check and outside a try block, so the posted
                // profile id must refer to an existing profile.
                var dataSetTemp = manager.GetProfile(profileID);
                var emailDefault = DataAccess.GetStringFieldValue(dataSetTemp.Tables[StringLookup.eb(1958)].Rows[0][StringLookup.eb(1829)]);
                var directorySecurityLabel = DataAccess.GetStringFieldValue(dataSetTemp.Tables[StringLookup.eb(1958)].Rows[0][StringLookup.eb(1828)]);
                dataSetTemp.Dispose();

                if (deleteUser)
                {
                    try
                    {
                        // Only a hard deletion produces a confirmation message. Any other deletion
                        // level falls through to the normal output with no message.
                        if (manager.TryToDeleteUser(id, directoryDeletionRules) == DirectoryDeletionLevels.HardDeletion)
                        {

                            // The single-user path uses the same string-list form of GetUsers as
                            // the bulk path, with one id.
                            var dataSet = manager.GetUsers(id.ToString());
                            var userDescription = String.Format(pageController.GetLabel(StringLookup.eb(982)), DataAccess.GetStringFieldValue(dataSet.Tables[StringLookup.eb(977)].Rows[0], StringLookup.eb(540)),
                                DataAccess.GetStringFieldValue(dataSet.Tables[StringLookup.eb(977)].Rows[0], StringLookup.eb(538)));
                            dataSet.Dispose();
                            message = pageController.GetLabel(StringLookup.eb(1609)) + StringLookup.eb(704) + userDescription;
                        }
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                        return;
                    }
                }
                else
                {
                    if (unlockUser)
                    {
                        var dataSet = manager.GetUser(id, new string[] { StringLookup.eb(404) }, true);
                        var dataRow = dataSet.Tables[StringLookup.eb(977)].Rows[0];
                        dataRow[StringLookup.eb(1830)] = 0;
                        manager.UpdateUser(dataSet);
                        dataSet.Dispose();
                    }
                    else
                    {

                        // A user name containing lookup 714 is refused before any user data is
                        // loaded or changed.
                        if (!String.IsNullOrEmpty(userName) && userName.Contains(StringLookup.eb(714)))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1357)), pageController.GetLabel(StringLookup.eb(1351)));
                            return;
                        }

                        DataSet dataSet = null;
                        DataRow dataUserRow = null;
                        DataRow dataExtendedRow = null;

                        try
                        {
                            if (isNewUser)
                            {
                                dataSet = manager.GetEmptyUser();
                                dataUserRow = dataSet.Tables[StringLookup.eb(977)].NewRow();
                                dataExtendedRow = dataSet.Tables[StringLookup.eb(1959)].NewRow();

                                // License limits are checked only for a new user posted as active.
                                // When a limit is reached, the user is still created but saved
                                // inactive (lookup 435) rather than refused.
                                if (active == StringLookup.eb(105))
                                {

                                    // A negative NbRequesters skips the requester check. For
                                    // example, a limit of 5 with 5 active requesters gives 5 >= 5,
                                    // so the user is saved inactive.
                                    if (pageController.LicenseProperties.NbRequesters >= 0 && pageController.CountActiveRequesters() >= pageController.LicenseProperties.NbRequesters)
                                    {
                                        active = StringLookup.eb(435);
                                    }

                                    // When requesters are limited, they are subtracted from the
                                    // active-user count before the comparison with NbUsers. For
                                    // example, NbUsers 10 with 12 active users of whom 3 are
                                    // requesters gives 9, which keeps the user active; with no
                                    // requester limit, 12 >= 10 makes the user inactive.
                                    if (active == StringLookup.eb(105) && pageController.LicenseProperties.NbUsers >= 0)
                                    {
                                        int countActiveUsersExceptREquesters;
                                        if (pageController.LicenseProperties.NbRequesters >= 0)
                                            countActiveUsersExceptREquesters = pageController.CountActiveUsers() - pageController.CountActiveRequesters();
                                        else
                                            countActiveUsersExceptREquesters = pageController.CountActiveUsers();

                                        if (countActiveUsersExceptREquesters >= pageController.LicenseProperties.NbUsers)
                                        {
                                            active = StringLookup.eb(435);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The existing user is loaded with the same column list and flag
                                // as on the unlock path. Rows[0] of both tables is then edited in
                                // place.
                                dataSet = manager.GetUser(id, new string[] { StringLookup.eb(404) }, true);
                                dataUserRow = dataSet.Tables[StringLookup.eb(977)].Rows[0];
                                dataExtendedRow = dataSet.Tables[StringLookup.eb(1959)].Rows[0];

                                if (active == StringLookup.eb(105) && DataAccess.GetStringFieldValue(dataUserRow, StringLookup.eb(979)) != StringLookup.eb(105))
                                {
                                    if (pageController.LicenseProperties.NbAdministrators < 0 && !pageController.CanActivateUser(id))
                                    {
                                        active = StringLookup.eb(435);
                                    }
                                }
                                else if (active != StringLookup.eb(105) && DataAccess.GetStringFieldValue(dataUserRow, StringLookup.eb(979)) == StringLookup.eb(105) && !directoryDeletionRules.IsUserDeletionAllowed(id))
                                {
                                    // Deactivating an active user whose deletion the rules forbid
                                    // aborts the whole save. This differs from a refused
                                    // activation, which is only downgraded.
                                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1350)), pageController.GetLabel(StringLookup.eb(1350), StringLookup.eb(1956)));
                                    return;
                                }
                            }

                            if (isNewUser)
                            {
                                dataUserRow[StringLookup.eb(978)] = manager.GetNewUserIdentifier();

                                dataUserRow[StringLookup.eb(905)] = DateTime.Now.ToUniversalTime();
                                dataUserRow[StringLookup.eb(406)] = StringLookup.eb(435);
                                dataUserRow[StringLookup.eb(405)] = StringLookup.eb(435);
                                dataUserRow[StringLookup.eb(635)] = StringLookup.eb(435);

                                dataExtendedRow[StringLookup.eb(978)] = dataUserRow[StringLookup.eb(978)];
                            }
                        }
                        catch
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                            dataSet.Dispose();
                            return;
                        }

                        if (isNewUser)
                        {
                            dataUserRow[StringLookup.eb(29)] = organizationUnitID;
                        }
                        else
                        {
                            // A null stored value reads as -1. For example, a stored unit of 4
                            // with a posted unit of 7 sets organizationUnitChanged, so the
                            // relationships are removed after the save.
                            if (DataAccess.GetInt32FieldValue(dataUserRow[StringLookup.eb(29)], -1) != organizationUnitID)
                                organizationUnitChanged = true;

                            dataUserRow[StringLookup.eb(29)] = organizationUnitID;
                        }
                        // Every posted profile field overwrites its column, so a field missing
                        // from the form replaces the stored value with whatever GetHttpParameter
                        // returned.
                        dataUserRow[StringLookup.eb(1223)] = departmentId;
                        dataUserRow[StringLookup.eb(536)] = userName;
                        dataUserRow[StringLookup.eb(538)] = firstName;
                        dataUserRow[StringLookup.eb(540)] = lastName;
                        dataUserRow[StringLookup.eb(564)] = prefix;
                        dataUserRow[StringLookup.eb(542)] = email;
                        // This value may have been downgraded to lookup 435 by the license or
                        // CanActivateUser checks above.
                        dataUserRow[StringLookup.eb(979)] = active;
                        dataUserRow[StringLookup.eb(544)] = telePhone;
                        dataUserRow[StringLookup.eb(546)] = mobile;
                        dataUserRow[StringLookup.eb(550)] = position;
                        dataUserRow[StringLookup.eb(548)] = office;

                        dataUserRow[StringLookup.eb(552)] = businessAddress1;
                        dataUserRow[StringLookup.eb(554)] = businessAddress2;
                        dataUserRow[StringLookup.eb(556)] = businessAddress3;
                        dataUserRow[StringLookup.eb(558)] = businessZipCode;
                        dataUserRow[StringLookup.eb(560)] = businessCity;
                        dataUserRow[StringLookup.eb(562)] = businessState;
                        dataUserRow[StringLookup.eb(566)] = businessCountry;

                        dataUserRow[StringLookup.eb(568)] = statut;
                        dataUserRow[StringLookup.eb(570)] = category;
                        dataUserRow[StringLookup.eb(574)] = grade;
                        dataUserRow[StringLookup.eb(572)] = supplement;
                        dataUserRow[StringLookup.eb(576)] = extensionName;
                        dataUserRow[StringLookup.eb(582)] = personnelNumber;
                        dataUserRow[StringLookup.eb(578)] = startDate;
                        dataUserRow[StringLookup.eb(580)] = endDate;

                        dataUserRow[StringLookup.eb(902)] = passwordMustBeChanged ? StringLookup.eb(105) : StringLookup.eb(435);
                        dataUserRow[StringLookup.eb(594)] = notes;
                        dataUserRow[StringLookup.eb(1827)] = language == StringLookup.eb(1778) ? null : language;

                        dataUserRow[StringLookup.eb(906)] = DateTime.Now.ToUniversalTime();

                        dataUserRow[StringLookup.eb(584)] = customProperty1;
                        dataUserRow[StringLookup.eb(586)] = customProperty2;
                        dataUserRow[StringLookup.eb(588)] = customProperty3;
                        dataUserRow[StringLookup.eb(590)] = customProperty4;
                        dataUserRow[StringLookup.eb(592)] = customProperty5;
                        dataUserRow[StringLookup.eb(1829)] = emailDefault;
                        dataUserRow[StringLookup.eb(1828)] = directorySecurityLabel;

                        var directoryPasswordMinimumLength = pageController.ApplicationSecurityMinimumPasswordLength;

                        // When the password is kept, the password, salt and column 1830 are all
                        // left as stored.
                        if (!keepPassword)
                        {
                            // A short password ends the request with the label-1574 error, which
                            // receives the minimum length. For example, a minimum of 8 with the
                            // password "abc" (length 3) fails. The in-memory row changes above are
                            // never saved, because UpdateUser is not reached.
                            if (password.Length >= directoryPasswordMinimumLength)
                            {
                                {
                                    string salt = null;
                                    // Mode 1960 hashes the salt and password with SHA-256, and
                                    // mode 1962 uses the FIPS SHA-256 helper. Both generate a
                                    // fresh 32-byte salt, put it before the password and store it
                                    // in column 1961. Any other mode stores an MD5 value and
                                    // clears the salt to DBNull.
                                    if (pageController.ApplicationSecurityPasswordManagementMode == StringLookup.eb(1960))
                                    {
                                        salt = CryptographyHelper.CreateSalt32Bytes();
                                        dataUserRow[StringLookup.eb(1961)] = salt;
                                        dataUserRow[StringLookup.eb(1218)] = CryptographyHelper.EncryptSHA256(salt + password);
                                    }
                                    else if (pageController.ApplicationSecurityPasswordManagementMode == StringLookup.eb(1962))
                                    {
                                        salt = CryptographyHelper.CreateSalt32Bytes();
                                        dataUserRow[StringLookup.eb(1961)] = salt;
                                        dataUserRow[StringLookup.eb(1218)] = CryptographyHelper.EncryptSHA256FIPS(salt + password);
                                    }
                                    else
                                    {
                                        dataUserRow[StringLookup.eb(1961)] = DBNull.Value;
                                        dataUserRow[StringLookup.eb(1218)] = CryptographyHelper.MD5Encrypt(password);
                                    }
                                }

                                // Setting a new password resets column 1830 to 0, the same reset
                                // the unlock path applies.
                                dataUserRow[StringLookup.eb(1830)] = 0;
                            }
                            else
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1573)), pageController.GetLabel(StringLookup.eb(1574), directoryPasswordMinimumLength));
                                return;
                            }
                        }

                        if (expiresOn > 0)
                            dataUserRow[StringLookup.eb(1777)] = expiresOn;
                        else
                            dataUserRow[StringLookup.eb(1777)] = DBNull.Value;

                        dataExtendedRow[StringLookup.eb(1720)] = profileID;

                        if (isNewUser)
                        {
                            // Only new rows need adding, because rows loaded for an edit already
                            // belong to their tables.
                            dataSet.Tables[StringLookup.eb(977)].Rows.Add(dataUserRow);
                            dataSet.Tables[StringLookup.eb(1959)].Rows.Add(dataExtendedRow);
                        }

                        // The id is re-read from the row, so a new user's generated identifier is
                        // used for the relationships, the preferences and the hidden id field.
                        id = DataAccess.GetInt32FieldValue(dataUserRow, StringLookup.eb(978), -1);

                        try
                        {
                            // A non-negative NbAdministrators routes the save through
                            // UpdateUserWithAdminLicenseCheck. A false result means the limit
                            // refused the save, and the label-992 error is written. A negative
                            // limit saves without that check.
                            if (pageController.LicenseProperties.NbAdministrators >= 0)
                            {
                                if (!manager.UpdateUserWithAdminLicenseCheck(dataSet, true, pageController.LicenseProperties.NbAdministrators))
                                {
                                    pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(992)), pageController.GetLabel(StringLookup.eb(818)));
                                    return;
                                }
                            }
                            else
                                manager.UpdateUser(dataSet);

                            // Relationships are deleted only after the save succeeded, so a failed
                            // save leaves them in place.
                            if (organizationUnitChanged)
                                manager.DeleteRelationShips(id);
                        }
                        catch
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(141)), pageController.GetLabel(StringLookup.eb(40)));
                            dataSet.Dispose();
                            return;
                        }

                        // Preferences are assigned for the saved id through the collection's
                        // indexer. A missing language-region-format parameter is stored as the
                        // string "-1".
                        var preferences = new PreferencesCollection(manager.InnerDataAccess, id);

                        preferences[StringLookup.eb(1831)] = Convert.ToString(languageRegionFormatId);
                        preferences[StringLookup.eb(1206)] = region == StringLookup.eb(1778) ? null : region;
                        dataSet.Dispose();
                    }
                }
            }

            // This point is reached only when no branch returned early, so the script and hidden
            // fields follow a completed action.
            pageController.Write(StringLookup.eb(724));
            pageController.Write(StringLookup.eb(725) + pageController.ScriptPath + StringLookup.eb(183), false);

            // After a delete or any bulk action, field 30 gets lookup 1294 and the id field is
            // left empty. After a save or unlock, field 30 gets lookup 1295 and the id field holds
            // the saved user's id.
            pageController.RegisterHiddenField(StringLookup.eb(30), (deleteUser || deleteSelection || activationSelection || deactivationSelection) ? StringLookup.eb(1294) : StringLookup.eb(1295));
            pageController.RegisterHiddenField(StringLookup.eb(978), (deleteUser || deleteSelection || activationSelection || deactivationSelection) ? string.Empty : id.ToString());
            // These list-state parameters are echoed back unchanged, so the next page can restore
            // the paging, sorting and display state the user came from.
            pageController.RegisterHiddenField(StringLookup.eb(20), pageController.GetHttpParameter(StringLookup.eb(20)));
            pageController.RegisterHiddenField(StringLookup.eb(21), pageController.GetHttpParameter(StringLookup.eb(21)));
            pageController.RegisterHiddenField(StringLookup.eb(23), pageController.GetHttpParameter(StringLookup.eb(23)));

            pageController.RegisterHiddenField(StringLookup.eb(25), sortExpression);
            pageController.RegisterHiddenField(StringLookup.eb(1709), pageIndex);
            pageController.RegisterHiddenField(StringLookup.eb(28), pageController.GetHttpParameter(StringLookup.eb(28)));
            pageController.RegisterHiddenField(StringLookup.eb(185), userGroupRelationshipId);
            pageController.RegisterHiddenField(StringLookup.eb(27), displayState);
            pageController.RegisterHiddenField(StringLookup.eb(1768), pageController.GetHttpParameter(StringLookup.eb(1768)));
            pageController.RegisterHiddenField(StringLookup.eb(1769), pageController.GetHttpParameter(StringLookup.eb(1769)));

            // The message is null when nothing needs reporting. Otherwise, it holds the deletion
            // confirmation or the summary of refused users.
            pageController.RegisterHiddenField(StringLookup.eb(91), message);

            // The closing writes run in this fixed order after the hidden fields are registered.
            pageController.Write(StringLookup.eb(46));
            pageController.Write(StringLookup.eb(239));
            pageController.Write(StringLookup.eb(994));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
        }
    }

    #endregion UserPages
}
