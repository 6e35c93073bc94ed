/*
 * Builds and runs SQL queries over the USERS table and its link tables (groups, profiles,
 * directories, preferences and process participants), with all database work going through
 * InnerDataAccess. FillUsers and CountUsers assemble a query string in stages. They append joined
 * tables to the FROM list and add the matching join conditions as CompareFields criteria to the
 * filter collection. They also point criterion SqlField values at table-qualified columns, then
 * let BuildFilterCriterias write the WHERE clause and fill a shared parameters Hashtable. Both
 * builders change a non-null filter collection passed to them, so the caller sees the added join
 * criteria afterward. The remaining methods run fixed parameterized queries and return a scalar or
 * a DataSet, filling its tables one query after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
    /// <summary>
    /// Table manipulation for 'directories' related stuff.
    /// </summary>
    public partial class DirectoriesManager
    {
        /// <summary>
        /// Fills the specified data set with the users matching the specified filter.
        /// </summary>
        public void FillUsers(DataSet dataSet, string tableIdentifier, int pageNumber, int pageSize
            , string[] selectedColumns, Selnotec.My.Collections.KeyedList sortColumns
            , Selnotec.My.Data.FilterCriteriaCollection filterCriteriaCollection, string filterLicenseType)
        {
            // Receives either the column list built from selectedColumns or all USERS columns, and
            // is placed right after SELECT DISTINCT.
            string selectStatement;
            // These flags decide which extra tables join the FROM list. The group join follows the
            // filter keys, while the profile and directory joins follow the requested columns.
            bool filterOnGroup = false;
            bool filterOnProfile = false;
            bool filterOnDirectory = false;
            // Collects the named values that the Build* helpers produce, and is passed with the
            // finished SQL to FillTableFromQuery.
            Hashtable parameters = new Hashtable();
            // A null filter becomes a local empty collection so the Contains calls below need no
            // null checks. Nothing added to it afterward reaches the caller.
            if (filterCriteriaCollection == null)
            {
                filterCriteriaCollection = new FilterCriteriaCollection();
            }
            // Only filter keys turn on the group join. Selecting the ID_GROUP column alone maps it
            // to USERS_GROUPS.ID_GROUP but does not add USERS_GROUPS to FROM.
            if (filterCriteriaCollection.Contains("ID_GROUP") || filterCriteriaCollection.Contains("GROUPNAME"))
                filterOnGroup = true;
            if (selectedColumns != null)
            {
                // Keys are column names or aliases and values are SQL expressions or null.
                // BuildSelectStatement turns this map into the column list. Hashtable.Add throws
                // ArgumentException on a duplicate key, so a column name repeated in
                // selectedColumns fails here.
                Hashtable userColumns = new Hashtable();
                foreach (string selectedColumn in selectedColumns)
                {
                    // Known plain columns are qualified with their table so they stay unambiguous
                    // once link tables join. Computed columns map to correlated subqueries under
                    // the requested name.
                    switch (selectedColumn)
                    {
                        case "*":
                            userColumns.Add("USERS.*", null);
                            break;
                        case "ID_USER":
                            userColumns.Add("USERS.ID_USER", null);
                            break;
                        case "ID_DIRECTORY":
                            userColumns.Add("USERS.ID_DIRECTORY", null);
                            break;
                        case "MANAGER":
                            // The three MANAGER columns read the manager's row through alias U1,
                            // correlated on USERS.ID_USER_MANAGER. A user with no manager gets
                            // NULL in these columns.
                            userColumns.Add(selectedColumn, "(SELECT USERNAME FROM USERS U1 WHERE U1.ID_USER = USERS.ID_USER_MANAGER)");
                            break;
                        case "MANAGER_FIRSTNAME":
                            userColumns.Add(selectedColumn, "(SELECT FIRSTNAME FROM USERS U1 WHERE U1.ID_USER = USERS.ID_USER_MANAGER)");
                            break;
                        case "MANAGER_LASTNAME":
                            userColumns.Add(selectedColumn, "(SELECT LASTNAME FROM USERS U1 WHERE U1.ID_USER = USERS.ID_USER_MANAGER)");
                            break;
                        case "ID_GROUP":
                            userColumns.Add("USERS_GROUPS.ID_GROUP", null);
                            break;
                        // This value lives in PROFILE, so selecting it sets the flag that joins
                        // PROFILE and USERS_PROFILE below.
                        case "PROFILE_DESCRIPTION":
                            userColumns.Add("PROFILE.DESCRIPTION", null);
                            filterOnProfile = true;
                            break;
                        // This value lives in DIRECTORY, so selecting it sets the flag that joins
                        // DIRECTORY below.
                        case "DIRNAME":
                            userColumns.Add("DIRECTORY.DIRNAME", null);
                            filterOnDirectory = true;
                            break;
                        // Counts every user whose last and first name equal this row's. For
                        // example, two rows for the same name pair each show 2.
                        case "NB_UTILIZATION":
                            userColumns.Add("NB_UTILIZATION", "(SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.LASTNAME=USERS.LASTNAME AND U.FIRSTNAME=USERS.FIRSTNAME)");
                            break;
                        case "NB_STAFF_MEMBERS":
                            // The subquery compares against the @ID_USER parameter, not the outer
                            // row, so its value comes from whatever the parameters table holds
                            // under that name when the query runs.
                            userColumns.Add(selectedColumn, "(SELECT COUNT(USERS.ID_USER) FROM USERS WHERE USERS.ID_USER_MANAGER=@ID_USER)");
                            break;
                        case "DISPLAY_NAME":
                            // The CASE counts users with the same first and last name, ignoring
                            // case. When the count is above 1, the username is appended in
                            // parentheses. For example, two users with last name "Smith" and first
                            // name "John" each show "Smith John (their username)", while a unique
                            // pair shows just "Smith John". Concatenate supplies the DBMS-specific
                            // string operator, and ISNULL turns a missing first name into an empty
                            // string.
                            userColumns.Add(selectedColumn, "(CASE WHEN ((SELECT COUNT(ID_USER) FROM USERS U1 WHERE UPPER(U1.FIRSTNAME) = UPPER(USERS.FIRSTNAME) AND UPPER(U1.LASTNAME) = UPPER(USERS.LASTNAME)) > 1) "
                                + " THEN LASTNAME " + InnerDataAccess.DbmsNativeSql.Concatenate + "' '" + InnerDataAccess.DbmsNativeSql.Concatenate + " ISNULL(FIRSTNAME,'') " + InnerDataAccess.DbmsNativeSql.Concatenate
                                + " ' (' " + InnerDataAccess.DbmsNativeSql.Concatenate + " USERNAME " + InnerDataAccess.DbmsNativeSql.Concatenate + "')' "
                                + "ELSE LASTNAME " + InnerDataAccess.DbmsNativeSql.Concatenate + "' '" + InnerDataAccess.DbmsNativeSql.Concatenate + " ISNULL(FIRSTNAME,'') END)");
                            break;
                        // Any other name passes through unqualified and unchanged as a column
                        // name.
                        default:
                            userColumns.Add(selectedColumn, null);
                            break;
                    }
                }
                selectStatement = InnerDataAccess.BuildSelectStatement(userColumns);
            }
            else
            {
                // With no column list, every USERS column is selected.
                selectStatement = "USERS.*";
            }
            // DISTINCT is needed because joining link tables yields one row per link. A user in
            // three groups would otherwise come back three times.
            string sqlQueryString = "SELECT DISTINCT " + selectStatement + " FROM USERS";
            if (filterOnGroup)
            {
                // An ID_GROUP filter joins USERS_GROUPS. The link criterion is added only when the
                // caller has not already supplied one under the same key.
                if (filterCriteriaCollection.Contains("ID_GROUP"))
                {
                    sqlQueryString += ", USERS_GROUPS";
                    if (!filterCriteriaCollection.Contains("RELATES_USERS_TO_USERS_GROUPS"))
                    {
                        // A CompareFields criterion compares two columns rather than binding a
                        // value, so it acts as the join condition inside the WHERE clause.
                        filterCriteriaCollection.Add(new FilterCriteria(
                            "RELATES_USERS_TO_USERS_GROUPS"
                            , "USERS_GROUPS.ID_USER"
                            , "USERS.ID_USER"
                            , ComparisonOperators.CompareFields));
                    }
                }
                if (filterCriteriaCollection.Contains("GROUPNAME"))
                {
                    // USERS_GROUPS is added here only when the ID_GROUP branch has not already
                    // added it, so the table appears once in FROM.
                    if (!filterCriteriaCollection.Contains("ID_GROUP"))
                    {
                        sqlQueryString += ", USERS_GROUPS";
                        if (!filterCriteriaCollection.Contains("RELATES_USERS_TO_USERS_GROUPS"))
                        {
                            filterCriteriaCollection.Add(new FilterCriteria(
                                "RELATES_USERS_TO_USERS_GROUPS"
                                , "USERS_GROUPS.ID_USER"
                                , "USERS.ID_USER"
                                , ComparisonOperators.CompareFields));
                        }
                    }
                    // GROUPS is reached through USERS_GROUPS, so a GROUPNAME filter needs both
                    // tables and both link criteria.
                    sqlQueryString += ", GROUPS";
                    if (!filterCriteriaCollection.Contains("RELATES_USERS_GROUPS_TO_GROUPS"))
                    {
                        filterCriteriaCollection.Add(new FilterCriteria(
                            "RELATES_USERS_GROUPS_TO_GROUPS"
                            , "GROUPS.ID_GROUP"
                            , "USERS_GROUPS.ID_GROUP"
                            , ComparisonOperators.CompareFields));
                    }
                }
            }
            if (filterOnProfile)
            {
                // Profiles are reached through the USERS_PROFILE link table. Each of the two join
                // criteria is added only if its key is missing.
                sqlQueryString += ",PROFILE,USERS_PROFILE";
                if (!filterCriteriaCollection.Contains("RELATES_USERS_TO_USERS_PROFILE"))
                {
                    filterCriteriaCollection.Add(new FilterCriteria(
                        "RELATES_USERS_TO_USERS_PROFILE"
                        , "USERS_PROFILE.ID_USER"
                        , "USERS.ID_USER"
                        , ComparisonOperators.CompareFields));
                }
                if (!filterCriteriaCollection.Contains("RELATES_USERS_PROFILE_TO_PROFILE"))
                {
                    filterCriteriaCollection.Add(new FilterCriteria(
                        "RELATES_USERS_PROFILE_TO_PROFILE"
                        , "PROFILE.ID_PROFILE"
                        , "USERS_PROFILE.ID_PROFILE"
                        , ComparisonOperators.CompareFields));
                }
            }
            if (filterOnDirectory)
            {
                // DIRECTORY joins directly on USERS.ID_DIRECTORY, so one join criterion is enough.
                sqlQueryString += ",DIRECTORY";
                if (!filterCriteriaCollection.Contains("RELATES_USERS_TO_DIRECTORY"))
                {
                    filterCriteriaCollection.Add(new FilterCriteria(
                        "RELATES_USERS_TO_DIRECTORY"
                        , "DIRECTORY.ID_DIRECTORY"
                        , "USERS.ID_DIRECTORY"
                        , ComparisonOperators.CompareFields));
                }
            }
            // The USER_IDS criterion is held aside because its value is an int array written as a
            // literal IN list rather than through the filter helpers.
            FilterCriteria filterCriteriaUsersId = null;
            // Caller keys name bare columns. These assignments point them at qualified columns so
            // they stay unambiguous once the joined tables share column names.
            if (filterCriteriaCollection.Contains("ID_DIRECTORY"))
                filterCriteriaCollection["ID_DIRECTORY"].SqlField = "USERS.ID_DIRECTORY";
            if (filterCriteriaCollection.Contains("ID_USER"))
                filterCriteriaCollection["ID_USER"].SqlField = "USERS.ID_USER";
            if (filterCriteriaCollection.Contains("ADS_PATH"))
                filterCriteriaCollection["ADS_PATH"].SqlField = "USERS.ADS_PATH";
            if (filterCriteriaCollection.Contains("ID_GROUP"))
                filterCriteriaCollection["ID_GROUP"].SqlField = "USERS_GROUPS.ID_GROUP";
            if (filterCriteriaCollection.Contains("GROUPNAME"))
                filterCriteriaCollection["GROUPNAME"].SqlField = "GROUPS.GROUPNAME";
            // Removing USER_IDS keeps BuildFilterCriterias from emitting it. It is added back
            // after the IN list is written.
            if (filterCriteriaCollection.Contains("USER_IDS"))
            {
                filterCriteriaUsersId = filterCriteriaCollection["USER_IDS"];
                filterCriteriaCollection.Remove("USER_IDS");
            }

            // When both names are given, they are taken out of the normal AND chain and emitted as
            // one parenthesised group joined by OR, each compared with LIKE on UPPER(column). A
            // user matching either name is then returned.
            if (filterCriteriaCollection.Contains("FIRSTNAME")
                && filterCriteriaCollection.Contains("LASTNAME"))
            {
                FilterCriteriaCollection filterNameCollection = new FilterCriteriaCollection();
                filterNameCollection.Add(new FilterCriteria("LASTNAME",
                    filterCriteriaCollection["LASTNAME"].Value, "UPPER(LASTNAME)", ComparisonOperators.Like));
                filterNameCollection.Add(new FilterCriteria("FIRSTNAME",
                    filterCriteriaCollection["FIRSTNAME"].Value, "UPPER(FIRSTNAME)", ComparisonOperators.Like));

                // The names are removed so the helper does not emit them a second time. This
                // method does not add them back, so a caller's collection no longer holds them
                // afterward.
                filterCriteriaCollection.Remove("LASTNAME");
                filterCriteriaCollection.Remove("FIRSTNAME");

                // When other criteria remain, the helper opens the WHERE clause and the name group
                // follows an AND. Otherwise WHERE is written directly before the group.
                if (filterCriteriaCollection.Count > 0)
                {
                    sqlQueryString += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");
                    sqlQueryString += " AND ";
                }
                else
                {
                    sqlQueryString += " WHERE ";
                }
                sqlQueryString += "(";
                // The first criterion gets no joining keyword and the second is prefixed with OR,
                // producing (lastname-test OR firstname-test).
                sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["LASTNAME"]);
                sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["FIRSTNAME"], "OR");
                sqlQueryString += ")";
            }
            else
            {
                sqlQueryString += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");
            }
            // The criterion's Value must be an int[]. Any other type makes the cast throw
            // InvalidCastException. For example, ids {3, 7} become " USERS.ID_USER IN (3,7)".
            if (filterCriteriaUsersId != null)
            {
                int[] ids = (int[])filterCriteriaUsersId.Value;

                // WHERE or AND is chosen from the count of criteria still in the collection at
                // this point.
                if (filterCriteriaCollection.Count == 0)
                {
                    sqlQueryString += " WHERE ";
                }
                else
                {
                    sqlQueryString += " AND ";
                }
                sqlQueryString += " USERS.ID_USER IN ("
                    + string.Join(",", (new List<int>(ids)).ToArray())
                    + ")";

                // Adding USER_IDS back leaves it in the caller's collection, now at the end.
                filterCriteriaCollection.Add(filterCriteriaUsersId);
            }
            // License type filter
            if (filterLicenseType != "ALL")
            {
                // Any value other than "ALL", including null, appends this clause. "USER" wraps it
                // in NOT ( ... ). Every other value keeps it as is: users who hold a REQUESTER
                // participant mapping (directly, through a group or through their directory) and
                // no mapping with any other role. For example, a user whose group is mapped only
                // as REQUESTER matches, but stops matching if also mapped directly to another
                // role.
                sqlQueryString += " AND";
                if (filterLicenseType == "USER")
                {
                    sqlQueryString += " NOT (";
                }

                // Users which are requester in one of the processes (directly, with group or directory)
                sqlQueryString += @" EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM
              WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                AND PP.ID_PARTICIPANT_ROLE = 'REQUESTER'
                AND (
                  (PM.MAPTO='USERS' AND PM.ID_USER=USERS.ID_USER)
                  OR
                  (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=USERS.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                  OR
                  (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=USERS.ID_DIRECTORY)
                )
  )
  AND NOT";
                // This second EXISTS follows the "AND NOT" that ends the first fragment, excluding
                // users who hold any non-requester role.
                sqlQueryString += @" EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM
                  WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                    AND PP.ID_PARTICIPANT_ROLE != 'REQUESTER'
                    AND (
                      (PM.MAPTO='USERS' AND PM.ID_USER=USERS.ID_USER)
                      OR
                      (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=USERS.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                      OR
                      (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=USERS.ID_DIRECTORY)
                    )
  )";
                // Closes the parenthesis opened after NOT, so the whole requester-only test is
                // negated together.
                if (filterLicenseType == "USER")
                {
                    sqlQueryString += ")";
                }
            }

            // ORDER BY is added only when sort columns are given, and it comes after every WHERE
            // part.
            if (sortColumns != null)
            {
                sqlQueryString += InnerDataAccess.BuildOrderByStatement(sortColumns);
            }
            // The finished SQL, its parameters and the paging values go to FillTableFromQuery,
            // which fills the table named by tableIdentifier in the caller's DataSet.
            InnerDataAccess.FillTableFromQuery(sqlQueryString, parameters, dataSet, tableIdentifier, pageNumber, pageSize);
        }


        /// <summary>
        /// Gets a count integer representing how many user match the specified filter.
        /// </summary>
        /// <param name="filterCriteriaCollection">The filter</param>
        /// <returns>The count integer</returns>
        public int CountUsers(FilterCriteriaCollection filterCriteriaCollection)
        {
            // Passing "ALL" skips the license clause, so this counts every user matching the
            // filter.
            return CountUsers(filterCriteriaCollection, "ALL");
        }

        /// <summary>
        /// Gets a count integer representing how many user match the specified filter.
        /// </summary>
        /// <param name="filterCriteriaCollection">The filter</param>
        /// <returns>The count integer</returns>
        public int CountUsers(FilterCriteriaCollection filterCriteriaCollection, string filterLicenseType)
        {
            FilterCriteria filterCriteriaUsersId = null;
            Hashtable parameters = new Hashtable();
            // Counting DISTINCT ids keeps group and profile joins from counting a user once per
            // link row.
            string sqlQueryString = "SELECT COUNT(DISTINCT USERS.ID_USER) FROM USERS";
            // With a null collection no filter SQL is built. The license branch below uses the
            // same null test to choose between WHERE and AND.
            if (filterCriteriaCollection != null)
            {
                if (filterCriteriaCollection.Contains("ID_DIRECTORY"))
                    filterCriteriaCollection["ID_DIRECTORY"].SqlField = "USERS.ID_DIRECTORY";
                // An ID_PROFILE filter joins USERS_PROFILE, adds the link criterion, and points
                // the profile id at the link table's column.
                if (filterCriteriaCollection.Contains("ID_PROFILE"))
                {
                    sqlQueryString += ", USERS_PROFILE";
                    filterCriteriaCollection.Add(new FilterCriteria("USERS_PROFILE.ID_USER"
                                , "USERS.ID_USER", ComparisonOperators.CompareFields));
                    filterCriteriaCollection["ID_PROFILE"].SqlField = "USERS_PROFILE.ID_PROFILE";
                }
                // Joins USERS_GROUPS for an ID_GROUP filter. The link criterion is added without
                // checking whether the key is already present.
                if (filterCriteriaCollection.Contains("ID_GROUP"))
                {
                    sqlQueryString += ", USERS_GROUPS";
                    filterCriteriaCollection.Add(new FilterCriteria("RELATES_USERS_TO_USERS_GROUPS"
                            , "USERS_GROUPS.ID_USER" , "USERS.ID_USER"
                            , ComparisonOperators.CompareFields));
                    filterCriteriaCollection["ID_GROUP"].SqlField = "USERS_GROUPS.ID_GROUP";
                }
                // GROUPNAME needs both USERS_GROUPS and GROUPS. USERS_GROUPS is added only if the
                // ID_GROUP branch did not already add it.
                if (filterCriteriaCollection.Contains("GROUPNAME"))
                {
                    if (!filterCriteriaCollection.Contains("ID_GROUP"))
                    {
                        sqlQueryString += ", USERS_GROUPS";
                        filterCriteriaCollection.Add(new FilterCriteria("RELATES_USERS_TO_USERS_GROUPS"
                                , "USERS_GROUPS.ID_USER" , "USERS.ID_USER"
                                , ComparisonOperators.CompareFields));
                    }
                    sqlQueryString += ", GROUPS";
                    filterCriteriaCollection.Add(new FilterCriteria("RELATES_USERS_GROUPS_TO_GROUPS"
                            , "GROUPS.ID_GROUP" , "USERS_GROUPS.ID_GROUP"
                            , ComparisonOperators.CompareFields));
                    filterCriteriaCollection["GROUPNAME"].SqlField = "GROUPS.GROUPNAME";
                }
                // USER_IDS is held aside for the literal IN list, as in FillUsers.
                if (filterCriteriaCollection.Contains("USER_IDS"))
                {
                    filterCriteriaUsersId = filterCriteriaCollection["USER_IDS"];
                    filterCriteriaCollection.Remove("USER_IDS");
                }
                // Both names together form one OR group, as in FillUsers. After the SQL is
                // written, they are added back as new UPPER/LIKE criteria, so the caller's
                // collection keeps both names.
                if (filterCriteriaCollection.Contains("FIRSTNAME")
                    && filterCriteriaCollection.Contains("LASTNAME"))
                {
                    FilterCriteriaCollection filterNameCollection = new FilterCriteriaCollection();
                    filterNameCollection.Add(new FilterCriteria("LASTNAME",
                        filterCriteriaCollection["LASTNAME"].Value, "UPPER(LASTNAME)", ComparisonOperators.Like));
                    filterNameCollection.Add(new FilterCriteria("FIRSTNAME",
                        filterCriteriaCollection["FIRSTNAME"].Value, "UPPER(FIRSTNAME)", ComparisonOperators.Like));

                    filterCriteriaCollection.Remove("LASTNAME");
                    filterCriteriaCollection.Remove("FIRSTNAME");

                    // With other criteria present, the helper writes WHERE and the name group
                    // follows AND. Otherwise the group opens the WHERE clause itself.
                    if (filterCriteriaCollection.Count > 0)
                    {
                        sqlQueryString += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");
                        sqlQueryString += " AND (";
                        sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["LASTNAME"]);
                        sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["FIRSTNAME"], "OR");
                        sqlQueryString += ")";
                    }
                    else
                    {
                        sqlQueryString += " WHERE (";
                        sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["LASTNAME"]);
                        sqlQueryString += InnerDataAccess.BuildFilterCriteria(parameters, filterNameCollection["FIRSTNAME"], "OR");
                        sqlQueryString += ")";
                    }
                    filterCriteriaCollection.Add(new FilterCriteria("LASTNAME", filterNameCollection["LASTNAME"].Value,
                        "UPPER(LASTNAME)", ComparisonOperators.Like));
                    filterCriteriaCollection.Add(new FilterCriteria("FIRSTNAME", filterNameCollection["FIRSTNAME"].Value,
                        "UPPER(FIRSTNAME)", ComparisonOperators.Like));
                }
                else
                {
                    sqlQueryString += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection
                        , "WHERE");
                }
                if (filterCriteriaUsersId != null)
                {
                    // The value must be an int[], or the cast throws. The ids are written as a
                    // literal comma-separated IN list and the criterion is then put back into the
                    // collection.
                    int[] ids = (int[])filterCriteriaUsersId.Value;

                    if (filterCriteriaCollection.Count == 0)
                    {
                        sqlQueryString += " WHERE ";
                    }
                    else
                    {
                        sqlQueryString += " AND ";
                    }
                    sqlQueryString += " USERS.ID_USER IN ("
                        + string.Join(",", (new List<int>(ids)).ToArray())
                        + ")";

                    filterCriteriaCollection.Add(filterCriteriaUsersId);
                }
            }
            // Filter by licence type
            if (filterLicenseType == "ALL")
            {
                // For "ALL" the count runs as built, with no license clause.
                return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
            }
            // License type filter
            if (filterCriteriaCollection != null)
            {
                sqlQueryString += " AND";
            }
            else
            {
                sqlQueryString += " WHERE";
            }

            // "USER" negates the requester-only test. Other values except "ALL" count only users
            // who are requesters and nothing else.
            if (filterLicenseType == "USER")
            {
                sqlQueryString += " NOT (";
            }

            // Users which are requester in one of the processes (directly, with group or directory)
            sqlQueryString += @" EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM
              WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                AND PP.ID_PARTICIPANT_ROLE = 'REQUESTER'
                AND (
                  (PM.MAPTO='USERS' AND PM.ID_USER=USERS.ID_USER)
                  OR
                  (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=USERS.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                  OR
                  (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=USERS.ID_DIRECTORY)
                )
  )
  AND NOT";
            sqlQueryString += @" EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM
                  WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                    AND PP.ID_PARTICIPANT_ROLE != 'REQUESTER'
                    AND (
                      (PM.MAPTO='USERS' AND PM.ID_USER=USERS.ID_USER)
                      OR
                      (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=USERS.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                      OR
                      (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=USERS.ID_DIRECTORY)
                    )
  )";
            // Closes the NOT group opened for "USER".
            if (filterLicenseType == "USER")
            {
                sqlQueryString += ")";
            }
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
        }

        /// <summary>
        /// Gets the number of users set as employees of the specified manager.
        /// </summary>
        /// <param name="userIdManager">An integer representing the manager user id.</param>
        /// <returns>An integer counting the number of found users</returns>
        public int CountUsers(int userIdManager)
        {
            // Only the manager id is bound.
            Hashtable parameters = new Hashtable
                                                           {
                                                               {"ID_USER", userIdManager}
                                                           };
            // Counts only direct reports, one level down. Users under those reports are not
            // included.
            string sqlQueryString = "SELECT COUNT(USERS.ID_USER) FROM USERS WHERE ID_USER_MANAGER = @ID_USER";
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
        }

        /// <summary>
        /// Gets the number of active Administrator users (either directly or via a group) in the USERS table.
        /// </summary>
        /// <returns>The number of active Administrator users</returns>
        public int CountActiveAdministrators()
        {
            // Counts users whose ACTIVE column equals the bound value and who either have a
            // USERS_PROFILE link to the bound profile id or are mapped (directly, through a group
            // or through their directory) to a participant that has a WFFOLDER_PERM row. Both
            // conditions sit in one OR on the row, so a user meeting both is counted once.
            string sqlQueryString = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ACTIVE=@ACTIVE"
                + "   AND ("
                + "     EXISTS (SELECT UP.ID_USER FROM USERS_PROFILE UP WHERE UP.ID_USER=U.ID_USER AND UP.ID_PROFILE=@ID_PROFILE)"
                + "     OR"
                + @"     EXISTS (SELECT FP.ID_PARTICIPANT FROM WFFOLDER_PERM FP, WFPARTICIPANT_MAPTO PM
               WHERE FP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                 AND (
                   (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER)
                   OR
                   (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                   OR
                   (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY)
                 )
     )"
                + "   )";
            Hashtable parameters = new Hashtable();
            // Only rows whose ACTIVE value equals "Y" pass. Any other value, including NULL, is
            // left out.
            parameters.Add("@ACTIVE", "Y");
            // The profile compared in the first EXISTS is fixed to the id bound here.
            parameters.Add("@ID_PROFILE", 1);
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
        }

        /// <summary>
        /// Gets the number of active users in the USERS table.
        /// </summary>
        /// <returns>The number of active users</returns>
        public int CountActiveUsers()
        {
            Hashtable parameters = new Hashtable();
            parameters.Add("@ACTIVE", "Y");

            // Counts USERS rows whose ACTIVE value equals the "Y" bound above.
            string sqlQueryString = "SELECT COUNT(USERS.ID_USER) FROM USERS WHERE USERS.ACTIVE=@ACTIVE";
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
        }

        /// <summary>
        /// Gets the number of active requester users in the USERS table.
        /// </summary>
        /// <returns>The number of active requesters</returns>
        public int CountActiveRequesters()
        {
            // Uses the same requester-only test as the license filter, limited to active users. A
            // user mapped as REQUESTER and also mapped to any other role is not counted.
            string sqlQueryString = "SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.ACTIVE=@ACTIVE"
                + "   AND EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM"
                + @"
  WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
    AND PP.ID_PARTICIPANT_ROLE = 'REQUESTER'
    AND (
      (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER)
      OR
      (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
      OR
      (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY)
    )
  )
  AND NOT EXISTS (SELECT PP.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM
                  WHERE PP.ID_PARTICIPANT=PM.ID_PARTICIPANT
                    AND PP.ID_PARTICIPANT_ROLE != 'REQUESTER'
                    AND (
                      (PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER)
                      OR
                      (PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP))
                      OR
                      (PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY)
                    )
  )";
            Hashtable parameters = new Hashtable();
            parameters.Add("@ACTIVE", "Y");
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, parameters), 0);
        }

        /// <summary>
        /// Gets the directory name and id the specified user user is internal to.
        /// </summary>
        /// <param name="userId">An integer representing the user id.</param>
        /// <returns>The directory name</returns>
        public DataSet GetDirectoryFromUser(int userId)
        {
            Hashtable parameters = new Hashtable();
            // Both conditions act as an inner join, so a missing user or a user with no matching
            // directory row yields an empty DIRECTORY table.
            string sqlQueryString = "SELECT DIRECTORY.ID_DIRECTORY,DIRECTORY.DIRNAME FROM USERS,DIRECTORY WHERE USERS.ID_USER=@ID_USER AND USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY";
            parameters.Add("@ID_USER", userId);
            return InnerDataAccess.ExecuteQuery(sqlQueryString, parameters, "DIRECTORY");
        }


        /// <summary>
        /// Gets information on the manager of the specified user
        /// </summary>
        /// <param name="userId">An integer representing the user id.</param>
        /// <returns>The information on the manager</returns>
        public DataSet GetManagerInformation(int userId)
        {
            Hashtable parameters = new Hashtable();
            // The outer WHERE picks the row whose id is the given user's ID_USER_MANAGER, so a
            // user without a manager yields an empty table. This NB_UTILIZATION ignores case and
            // treats NULL names as a single space, so two users both missing a first name still
            // count as sharing it.
            string sqlQueryString = "SELECT ID_USER, FIRSTNAME, LASTNAME, USERNAME, "
                              + "(SELECT COUNT(ID_USER) FROM USERS U1 "
                              + "WHERE UPPER(ISNULL(U1.FIRSTNAME,' ')) = UPPER(ISNULL(USERS.FIRSTNAME,' ')) AND UPPER(ISNULL(U1.LASTNAME,' ')) = UPPER(ISNULL(USERS.LASTNAME,' '))) "
                              + "AS NB_UTILIZATION FROM USERS "
                              + "WHERE ID_USER = (SELECT ID_USER_MANAGER FROM USERS WHERE ID_USER=@ID_USER)";
            parameters.Add("@ID_USER", userId);
            return InnerDataAccess.ExecuteQuery(sqlQueryString, parameters, "USERS");
        }

        /// <summary>
        /// Returns a data set containing a table with user information. Related objects (eg groups, profiles) are not included in results.
        /// </summary>
        /// <param name="userId">An integer representing the user id.</param>
        /// <returns>The user table containing information</returns>
        public DataSet GetUser(int userId)
        {
            // Delegates with no column list and no related tables.
            return GetUser(userId, null, false);
        }


        /// <summary>
        /// Returns a data set containing a table with user information, and optionally including
        /// its related objects (eg groups and profiles).
        /// </summary>
        /// <param name="userId">An integer representing the user id.</param>
        /// <param name="columns">String for selected columns. eg: "USERS.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME"</param>
        /// <param name="includeRelations">A boolean indicating whether to include related objects (eg groups and profiles) or not.</param>
        /// <returns>The user table containing information</returns>
        public DataSet GetUser(int userId, string[] columns, bool includeRelations)
        {
            Hashtable parameters = new Hashtable();
            // The columns array goes through BuildSelectStatement, and the single user is bound as
            // @ID_USER.
            string sqlQueryString = "SELECT " + InnerDataAccess.BuildSelectStatement(columns) + " FROM USERS WHERE ID_USER=@ID_USER";
            parameters.Add("@ID_USER", userId);

            DataSet resultDataSet = InnerDataAccess.ExecuteQuery(sqlQueryString, parameters, "USERS");
            // Without relations, the data set holds only the USERS table.
            if (includeRelations == false) return resultDataSet;

            // Append the groups of the user to the resulting data set
            sqlQueryString = "SELECT ID_USER,ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER";
            // The same @ID_USER binding is reused. Each query adds its own named table to the same
            // DataSet.
            InnerDataAccess.FillTableFromQuery(sqlQueryString, parameters, resultDataSet, "USERS_GROUPS");


            // Append the profiles of the user to the resulting data set
            sqlQueryString = "SELECT ID_USER,ID_PROFILE FROM USERS_PROFILE WHERE ID_USER=@ID_USER";
            InnerDataAccess.FillTableFromQuery(sqlQueryString, parameters, resultDataSet, "USERS_PROFILE");

            return resultDataSet;
        }


        /// <summary>
        /// Returns a data set containing a table with user information identified by her unique username, and optionally including
        /// its related objects (eg groups, profiles and preferences).
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="includeRelations">A boolean indicating whether to include related objects (eg groups, profiles and preferences) or not.</param>
        /// <returns>The user table containing information</returns>
        public DataSet GetUser(string username, bool includeRelations)
        {
            Hashtable parameters = new Hashtable();
            // All columns are selected and the user is found by username.
            string sqlQueryString = "SELECT " + InnerDataAccess.BuildSelectStatement(new string[] { "*" }) + " FROM USERS WHERE USERNAME=@USERNAME";
            parameters.Add("@USERNAME", username);

            DataSet resultDataSet = InnerDataAccess.ExecuteQuery(sqlQueryString, parameters, "USERS");
            // Fetch the related rows
            if (includeRelations == false) return resultDataSet;
            // When no user matches, the method returns before any relation table is added, so
            // callers cannot rely on USERS_GROUPS or the preference tables being present.
            if (resultDataSet.Tables["USERS"].Rows.Count == 0) return resultDataSet;

            // Only the first row's ID_USER is used. If several rows shared the username, the
            // related tables would describe that first row alone.
            int userId = Convert.ToInt32(resultDataSet.Tables["USERS"].Rows[0]["ID_USER"]);
            // @ID_USER is added next to the @USERNAME already in the table, and both are passed to
            // the group and profile queries.
            parameters.Add("@ID_USER", userId);

            // Append the groups of the user to the resulting data set
            sqlQueryString = "SELECT ID_USER,ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER";
            InnerDataAccess.FillTableFromQuery(sqlQueryString, parameters, resultDataSet, "USERS_GROUPS");


            // Append the profiles of the user to the resulting data set
            sqlQueryString = "SELECT ID_USER,ID_PROFILE FROM USERS_PROFILE WHERE ID_USER=@ID_USER";
            InnerDataAccess.FillTableFromQuery(sqlQueryString, parameters, resultDataSet, "USERS_PROFILE");

            // Add the user prefs for time_zone and language
            sqlQueryString = "SELECT ID_USER,NAME,VALUE FROM USERS_PREFS WHERE ID_USER=@ID_USER AND NAME=@NAME";
            // Each preference gets its own parameter table so the shared SQL text binds a
            // different @NAME. The rows land in two separate tables, one per preference name.
            Hashtable timeZoneParameters = new Hashtable
                                                       {
                                                           {"@ID_USER", userId},
                                                           {"@NAME", "ID_TIMEZONE_PREF"}
                                                       };
            InnerDataAccess.FillTableFromQuery(sqlQueryString, timeZoneParameters, resultDataSet, "USERS_PREFS_ID_TIMEZONE_PREF");
            sqlQueryString = "SELECT ID_USER,NAME,VALUE FROM USERS_PREFS WHERE ID_USER=@ID_USER AND NAME=@NAME";
            Hashtable languageParameters = new Hashtable
                                                       {
                                                           {"@ID_USER", userId},
                                                           {"@NAME", "LANGUAGE_PREF"}
                                                       };
            InnerDataAccess.FillTableFromQuery(sqlQueryString, languageParameters, resultDataSet, "USERS_PREFS_LANGUAGE_PREF");
            return resultDataSet;
        }


        /// <summary>
        /// Retrieves the user id for the specified username
        /// </summary>
        /// <param name="username">The username to fecth the id</param>
        /// <returns>The user id</returns>
        public int GetUserId(string username)
        {
            Hashtable htParameters = new Hashtable();
            string sqlQueryString = "SELECT ID_USER FROM USERS WHERE USERNAME=@USERNAME";
            htParameters.Add("@USERNAME", username);
            // When no row matches, ExecuteScalar returns null and the ?? turns it into -1. For
            // example, an unknown username returns -1.
            return Convert.ToInt32(InnerDataAccess.ExecuteScalar(sqlQueryString, htParameters) ?? -1);
        }

        /// <summary>
        /// Retrieves the Username for the specified UserId
        /// </summary>
        public string GetUsername(int userId)
        {
            Hashtable htParameters = new Hashtable
                                                     {
                                                         {"@ID_USER", userId}
                                                     };

            string sqlQueryString = "SELECT USERNAME FROM USERS WHERE ID_USER=@ID_USER";
            // Whatever ExecuteScalar returns, including nothing for an unknown id, is converted
            // through DataAccess.GetStringFieldValue.
            return DataAccess.GetStringFieldValue(InnerDataAccess.ExecuteScalar(sqlQueryString, htParameters));
        }

        /// <summary>
        /// Gets a data set containing a table with user information joined with the DIRECTORY table.
        /// If included, the related groups are appended to the resulting data set, the profiles always are.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="includeGroups">Indicates if the related groups should be appended.</param>
        /// <param name="includeManager">Indicates if the manager information should be appended.</param>
        /// <returns>The complete user definition data.</returns>
        private DataSet GetUserDefinitionData(int userId, bool includeGroups, bool includeManager)
        {
            Hashtable htParameters = new Hashtable
                                                     {
                                                         {"@ID_USER", userId}
                                                     };

            // The inner join on DIRECTORY means a user with no matching directory row returns no
            // USERS row. With includeManager, the LEFT JOIN keeps users who have no manager, with
            // MANAGER_USERNAME as NULL.
            string sqlQueryString = "SELECT U.*, D.DIRNAME" + (includeManager ? ", M.USERNAME AS MANAGER_USERNAME" : "") + " FROM USERS U INNER JOIN DIRECTORY D ON U.ID_DIRECTORY = D.ID_DIRECTORY";
            if (includeManager)
            {
                sqlQueryString += " LEFT JOIN USERS M ON U.ID_USER_MANAGER = M.ID_USER";
            }
            sqlQueryString += " WHERE U.ID_USER=@ID_USER";
            DataSet resultDataSet = InnerDataAccess.ExecuteQuery(sqlQueryString, htParameters, "USERS");

            // Groups are fetched only when the user row was found. Their rows carry GROUPNAME
            // joined from GROUPS.
            if (includeGroups && resultDataSet.Tables["USERS"].Rows.Count > 0)
            {
                sqlQueryString = "SELECT UG.ID_USER, UG.ID_GROUP, G.GROUPNAME FROM USERS_GROUPS UG INNER JOIN GROUPS G ON UG.ID_GROUP = G.ID_GROUP WHERE UG.ID_USER=@ID_USER";
                InnerDataAccess.FillTableFromQuery(sqlQueryString, htParameters, resultDataSet, "USERS_GROUPS");
            }

            // Append the profiles of the user to the resulting data set
            sqlQueryString = "SELECT UP.ID_USER, UP.ID_PROFILE, P.DESCRIPTION FROM USERS_PROFILE UP INNER JOIN PROFILE P ON UP.ID_PROFILE = P.ID_PROFILE WHERE UP.ID_USER=@ID_USER";
            // This query runs even when no user row was found, so a USERS_PROFILE table is always
            // added, empty in that case.
            InnerDataAccess.FillTableFromQuery(sqlQueryString, htParameters, resultDataSet, "USERS_PROFILE");

            return resultDataSet;
        }

        /// <summary>
        /// A function that returns an indented xml string.
        /// </summary>
        /// <param name="userProperties">A Hashtable containing the properties of the user.</param>
        /// <param name="filterFields">xml string.</param>
        /// <returns>An xml string.</returns>
        public string GetUserXmlWrapper(Hashtable userProperties, string filterFields)
        {
            // Passes the result of GetUserXml, built from the properties and filterFields, through
            // XmlHelper.GetIndentedXmlString and returns the indented string.
            return XmlHelper.GetIndentedXmlString(GetUserXml(userProperties, filterFields));
        }
    }
}
