using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using Selnotec.My.Data;
using Selnotec.My.Collections;

namespace Selnotec.Workflow.Directories
{
    public partial class DirectoriesManager
    {
        #region Properties
        
        public DataAccess InnerDataAccess { get; }
        
        #endregion
        
        public DirectoriesManager(string providerName, string connectionString)
        {
            InnerDataAccess = new DataAccess(providerName, connectionString);
        }
        
        public DirectoriesManager(DataAccess dataAccess)
        {
            InnerDataAccess = dataAccess;
        }
        
        #region General
        
        private static string GetDalviVioVersion()
        {
            FileVersionInfo wfgenVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Only major, minor and build are used, e.g. "7.12.3". The revision part is dropped.
            return wfgenVersionInfo.FileMajorPart + "." + wfgenVersionInfo.FileMinorPart + "." + wfgenVersionInfo.FileBuildPart;
        }
        
        #endregion
        
        #region Directory
        
        /// <summary>Returns a new empty Directory as a DataSet.</summary>
        public DataSet GetEmptyDirectory()
        {
            return GetEmptyDirectory(null);
        }

        /// <summary>Returns a new empty Directory as a DataSet.</summary>
        /// <param name="columns">The list of columns to be included in the returned DataSet.</param>
        public DataSet GetEmptyDirectory(string[] columns)
        {
            // ID -1 is used to fetch the table's columns with no data row. This relies on no
            // directory having ID -1.
            return GetDirectory(-1, columns);
        }

        /// <summary>Gets a DataSet containing all directories.</summary>
        /// <param name="selectedColumns">A list of the columns returned.</param>
        public DataSet GetDirectories(string[] selectedColumns)
        {
            return GetDirectories(0, 0, selectedColumns, null, null);
        }
        
        /// <summary>Gets a DataSet containing a paginated subset of directories.</summary>
        /// <param name="pageNumber">Number of the page to return. If you enter -1, a single row is returned.</param>
        /// <param name="pageSize">Number of rows per page. If you enter 0, all rows are returned.</param>
        public DataSet GetDirectories(int pageNumber, int pageSize)
        {
            return GetDirectories(pageNumber, pageSize, null, null);
        }

        /// <summary>Gets a DataSet containing a sorted and filtered subset of directories.</summary>
        /// <param name="pageNumber">Number of the page to return. If you enter -1, a single row is returned.</param>
        /// <param name="pageSize">Number of rows per page. If you enter 0, all rows are returned.</param>
        /// <param name="sortColumns">A KeyedList object defining on which fields to apply the sort.</param>
        /// <param name="filterCriteria">A FilterCriteriaCollection object defining which values to match to specific fields.</param>
        public DataSet GetDirectories(int pageNumber, int pageSize, KeyedList sortColumns, FilterCriteriaCollection filterCriteria)
        {
            return GetDirectories(pageNumber, pageSize, null, sortColumns, filterCriteria);
        }

        /// <summary>Gets a DataSet containing a sorted and filtered subset of directories.</summary>
        /// <param name="pageNumber">Number of the page to return. If you enter -1, a single row is returned.</param>
        /// <param name="pageSize">Number of rows per page. If you enter 0, all rows are returned.</param>
        /// <param name="selectedColumns">A list of the columns returned.</param>
        /// <param name="sortColumns">A KeyedList object defining on which fields to apply the sort.</param>
        /// <param name="filterCriteria">A FilterCriteriaCollection object defining which values to match to specific fields.</param>
        public DataSet GetDirectories(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria)
        {
            string colList;

            Hashtable parameters = new Hashtable();
            Hashtable columns = new Hashtable();

            if (selectedColumns == null)
            {
                colList = "DIRECTORY.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columns.Add("DIRECTORY.*", null);
                            break;

                        case "NB_USERS":
                            columns.Add(column, "(SELECT COUNT(USERS.ID_USER) FROM USERS WHERE USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        case "NB_GROUPS":
                            columns.Add(column, "(SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        default:
                            columns.Add(column, null);
                            break;
                    }
                }
                colList = InnerDataAccess.BuildSelectStatement(columns);
            }

            string queryString = "SELECT " + colList + " FROM DIRECTORY";
            FilterCriteria typeFilter = null;

            // Compare TYPE with the NullOrNone value
            if (filterCriteria != null && filterCriteria.Contains("TYPE") && (filterCriteria["TYPE"].Value).ToString() == "NullOrNone")
            {
                typeFilter = filterCriteria["TYPE"];
                filterCriteria.Remove("TYPE");
            }

            queryString += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteria, " WHERE ");

            if (typeFilter != null)
            {
                // A non-empty collection means the builder has already written a WHERE clause, so
                // the TYPE test must be joined with AND. Otherwise this is the first condition and
                // the clause has to start with WHERE.
                if (filterCriteria.Count > 0)
                {
                    queryString += " AND (TYPE = 'NONE' OR TYPE IS NULL)";
                }
                else
                {
                    queryString += " WHERE TYPE = 'NONE' OR TYPE IS NULL";
                }
                // The removed TYPE filter goes back into the caller's collection, so the caller
                // sees its filters unchanged after the call. It may sit at a different position
                // than before.
                filterCriteria.Add(typeFilter);
            }

            if (sortColumns != null)
            {
                queryString += InnerDataAccess.BuildOrderByStatement(sortColumns);
            }
            return InnerDataAccess.ExecuteQuery(queryString, parameters, "DIRECTORIES", pageNumber, pageSize);
        }

        /// <summary>Gets a DataSet containing a directory.</summary>
        /// <param name="directoryId">The ID of the directory.</param>
        public DataSet GetDirectory(int directoryId)
        {
            return GetDirectory(directoryId, null);
        }

        /// <summary>Gets a DataSet containing a directory.</summary>
        /// <param name="directoryId">The ID of the directory.</param>
        /// <param name="selectedColumns">A list of the columns returned.</param>
        public DataSet GetDirectory(int directoryId, string[] selectedColumns)
        {
            string colList;

            Hashtable parameters = new Hashtable();
            Hashtable columns = new Hashtable();

            parameters.Add("@ID_DIRECTORY", directoryId);

            if (selectedColumns == null)
            {
                colList = "DIRECTORY.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columns.Add("DIRECTORY.*", null);
                            break;

                        case "NB_USERS":
                            columns.Add(column, "(SELECT COUNT(ID_USER) FROM USERS WHERE USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        case "NB_GROUPS":
                            columns.Add(column, "(SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        default:
                            columns.Add(column, null);
                            break;
                    }
                }
                colList = InnerDataAccess.BuildSelectStatement(columns);
            }

            string queryString = "SELECT " + colList + " FROM DIRECTORY WHERE ID_DIRECTORY=@ID_DIRECTORY";
            return InnerDataAccess.ExecuteQuery(queryString, parameters, "DIRECTORIES");
        }

        /// <summary>Gets the ID of a directory.</summary>
        /// <param name="directoryName">The name of a directory.</param>
        public int GetDirectoryId(string directoryName)
        {
            Hashtable parameters = new Hashtable {{"@DIRNAME", directoryName}};

            string queryString = "SELECT ID_DIRECTORY FROM DIRECTORY WHERE DIRNAME = @DIRNAME";
            object result = InnerDataAccess.ExecuteScalar(queryString, parameters);
            // ExecuteScalar gives null when no directory has that name, and that maps to -1, the
            // same "none" value the other methods here use.
            return Convert.ToInt32(result ?? -1);
        }

        /// <summary>Updates the DIRECTORY table.</summary>
        /// <param name="updatedData">The DataSet containing the new values.</param>
        public void UpdateDirectory(DataSet updatedData)
        {
            // The adapter's command is built from this single-row select. The rows actually
            // written come from the DIRECTORIES table of the given DataSet.
            string queryString = "SELECT DIRECTORY.* FROM DIRECTORY WHERE ID_DIRECTORY=@ID_DIRECTORY";
            DbDataAdapter dataAdapter = InnerDataAccess.CreateAdapter(queryString, true);
            InnerDataAccess.ExecuteUpdates(dataAdapter, updatedData, "DIRECTORIES");
            dataAdapter.Dispose();
        }

        /// <summary>Updates the DIRECTORY table.</summary>
        /// <param name="updatedData">The DataSet containing the new values.</param>
        /// <param name="directoriesIdList">A list of directory IDs.</param>
        /// <param name="selectedColumns">A list of the columns returned.</param>
        public void UpdateDirectory(DataSet updatedData, string directoriesIdList, string[] selectedColumns)
        {
            string colList;
            Hashtable columns = new Hashtable();

            if (selectedColumns == null)
            {
                colList = "DIRECTORY.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columns.Add("DIRECTORY.*", null);
                            break;

                        case "NB_USERS":
                            columns.Add(column, "(SELECT COUNT(ID_USER) FROM USERS WHERE USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        case "NB_GROUPS":
                            columns.Add(column, "(SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY)");
                            break;

                        default:
                            columns.Add(column, null);
                            break;
                    }
                }
                colList = InnerDataAccess.BuildSelectStatement(columns);
            }

            // Only integer identifiers are kept in the list
            string safeIdList = String.Join(",", (directoriesIdList ?? String.Empty).Split(',').Where(id => Int32.TryParse(id, out _)).Select(id => id.Trim()));

            string queryString = "SELECT " + colList + " FROM DIRECTORY WHERE ID_DIRECTORY IN (" + safeIdList + ")";
            DbDataAdapter dataAdapter = InnerDataAccess.CreateAdapter(queryString, true);
            InnerDataAccess.ExecuteUpdates(dataAdapter, updatedData, "DIRECTORIES");
            dataAdapter.Dispose();
        }

        /// <summary>Gets the ID of the default directory.</summary>
        public int? GetDefaultDirectoryId()
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("DEFAULTDIR", "Y", ComparisonOperators.Equal));

            // Page 0 with size 0 returns every row that matches DEFAULTDIR = 'Y'.
            DataSet dirDs = GetDirectories(0, 0, new[] {"ID_DIRECTORY"}, null, filterCriteria);
            if (dirDs.Tables["DIRECTORIES"].Rows.Count > 0)
            {
                // The first matching row wins. A null ID reads as -1.
                return DataAccess.GetInt32FieldValue(dirDs.Tables["DIRECTORIES"].Rows[0]["ID_DIRECTORY"], -1);
            }
            return null;
        }

        /// <summary>Updates a single field in the DIRECTORY table.</summary>
        /// <param name="directoryId">The directory Id.</param>
        /// <param name="fieldName">The name of the field to update.</param>
        /// <param name="fieldValue">The new value for the field.</param>
        public void UpdateDirectoryField(int directoryId, string fieldName, string fieldValue)
        {
            // The field name is concatenated into the UPDATE statement and used as the parameter
            // name. Only letters, digits and underscores are allowed, and it must not start with a
            // digit. Null is checked as an empty string, which fails the pattern and throws.
            if (!Regex.IsMatch(fieldName ?? String.Empty, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                throw new ArgumentException("Invalid field name.", nameof(fieldName));
            }

            Hashtable parameters = new Hashtable { { "@" + fieldName , fieldValue}, { "@ID_DIRECTORY", directoryId } };
            // The value always travels as a parameter named after the field, e.g.
            // DISP_ORDER=@DISP_ORDER.
            string commandText = " UPDATE DIRECTORY SET " + fieldName + "=@" + fieldName + " WHERE ID_DIRECTORY = @ID_DIRECTORY";
            InnerDataAccess.ExecuteNonQuery(commandText, parameters);
        }

        /// <summary>Counts the users and groups associated with a Directory.</summary>
        /// <param name="directoryId">The ID of the Directory.</param>
        public int CountDirectoryMembers(int directoryId)
        {
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal));
            // Users and groups are counted separately and summed. For example, 4 users and 2
            // groups return 6.
            int userCount = CountUsers(filterCriteria);

            // The collection is cleared and the same criterion is added again, so the group count
            // does not get the user filter.
            filterCriteria.Clear();
            filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal));
            int groupCount = CountGroups(filterCriteria);

            return userCount + groupCount;
        }

        /// <summary>Sets a given Directory as the default directory. The operation also resets the previous default directory.</summary>
        /// <param name="directoryId">The identifier of a Directory.</param>
        public void SetDefaultDirectory(int directoryId)
        {
            // One parameter table serves both statements. Only @DEFAULTDIR changes between them.
            Hashtable parameters = new Hashtable {{"@ID_DIRECTORY", directoryId}, {"@DEFAULTDIR", "N"}};

            // Every directory is reset to "N" first, so at most one row is left with "Y" after the
            // second update.
            InnerDataAccess.ExecuteNonQuery("UPDATE DIRECTORY SET DEFAULTDIR=@DEFAULTDIR", parameters);

            parameters["@DEFAULTDIR"] = "Y";
            // If the ID matches no row, no directory is left as the default.
            InnerDataAccess.ExecuteNonQuery("UPDATE DIRECTORY SET DEFAULTDIR=@DEFAULTDIR WHERE ID_DIRECTORY=@ID_DIRECTORY", parameters);
        }

        /// <summary>Changes the movement order of the Directory</summary>
        /// <param name="identifier">Identifies the matter to be relocated. This allows you to know what Directory to handle.</param>
        /// <param name="moveAction">Specifies the way to move the Directory: Absolute, Up, First, etc.</param>
        /// <param name="sortColumns">List of columns and style of sorting. This will identifies the order of the elements</param>
        public void MoveDirectoryDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns)
        {
            try
            {
                InnerDataAccess.MoveRow(identifier, moveAction, "DISP_ORDER", new [] { "ID_DIRECTORY" }, "DIRECTORY", sortColumns);
            }
            catch (Exception e)
            {
                // The original exception's message is appended to the new message. Its type and
                // stack trace are not kept.
                throw new Exception("Known Bug on myDataAccess.MoveRow." + e.Message);
            }
        }

        /// <summary>Gets the row count of the DIRECTORIES table.</summary>
        public int CountDirectories(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string commandText = "SELECT COUNT(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY";
            FilterCriteria typeFilter = null;

            // Compare TYPE with the NullOrNone value
            if (filterCriteria != null && filterCriteria.Contains("TYPE") && (filterCriteria["TYPE"].Value).ToString() == "NullOrNone")
            {
                typeFilter = filterCriteria["TYPE"];
                filterCriteria.Remove("TYPE");
            }

            commandText += InnerDataAccess.BuildFilterCriterias(parameters, filterCriteria, " WHERE ");

            // With no special TYPE filter the count runs on the builder's clause as is, and the
            // collection was never changed.
            if (typeFilter == null)
            {
                return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText, parameters), 0);
            }

            // A remaining filter means WHERE is already present, so the TYPE test is joined with
            // AND.
            if (filterCriteria.Count > 0)
            {
                commandText += " AND (TYPE = 'NONE' OR TYPE IS NULL)";
            }
            else
            {
                commandText += " WHERE TYPE = 'NONE' OR TYPE IS NULL";
            }
            // The TYPE filter is put back so the caller's collection holds the same criteria as
            // before the call.
            filterCriteria.Add(typeFilter);

            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText, parameters), 0);
        }

        /// <summary>Checks existance of a Directory</summary>
        /// <param name="dirName">The name of the directory</param>
        public bool DirectoryExists(string dirName)
        {
            Hashtable parameters = new Hashtable();

            string commandText = @"SELECT COUNT(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY WHERE DIRECTORY.DIRNAME=@DIRNAME";
            parameters.Add("@DIRNAME", dirName);

            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText, parameters), 0) != 0;
        }

        /// <summary>Checks existence of a Directory</summary>
        /// <param name="dirName">The name of the directory</param>
        /// <param name="directoryId">The identifier of the directory to exclude</param>
        public bool DirectoryExists(string dirName, int directoryId)
        {
            string commandText = @"SELECT COUNT(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY WHERE DIRECTORY.DIRNAME=@DIRNAME AND DIRECTORY.ID_DIRECTORY <> @ID_DIRECTORY";
            Hashtable parameters = new Hashtable {{"@DIRNAME", dirName}, {"@ID_DIRECTORY", directoryId}};

            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText, parameters), 0) == 0;
        }

        /// <summary>Gets the next identifier for a new Directory</summary>
        public int GetNewDirectoryIdentifier()
        {
            string commandText = "SELECT MAX(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY";
            // MAX over an empty table gives no value. With the default of 0 passed here, the first
            // ID is 1. Two callers running this at the same moment get the same number.
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText), 0) + 1;
        }

        /// <summary>Deletes a Directory from the DIRECTORY table.</summary>
        /// <param name="directoryId">Identifies the Directory to be deleted. A data adpater will be created to delete the specified Directory.</param>
        private void DeleteDirectory(int directoryId)
        {
            string queryString = "DELETE FROM DIRECTORY WHERE DIRECTORY.ID_DIRECTORY=@ID_DIRECTORY";
            DbDataAdapter dataAdapter = InnerDataAccess.CreateDeleteAdapter(queryString);

            // The row is loaded first and marked deleted, so the delete adapter issues the DELETE
            // through ExecuteUpdates. If no row exists, nothing is marked and no DELETE runs.
            DataSet directorySet = GetDirectory(directoryId, new[] {"ID_DIRECTORY"});

            if (directorySet.Tables["DIRECTORIES"].Rows.Count > 0)
            {
                directorySet.Tables["DIRECTORIES"].Rows[0].Delete();
            }

            InnerDataAccess.ExecuteUpdates(dataAdapter, directorySet, "DIRECTORIES");
            directorySet.Dispose();
            dataAdapter.Dispose();
        }

        /// <summary>Reorder the setting values of directories</summary>
        public void ReOrderDirectories()
        {
            // Reorder setting with respect to the display order
            KeyedList sortColumns = new KeyedList {{ "DISP_ORDER", "ASC" }};
            // Display order values are rewritten following the current DISP_ORDER ascending sort,
            // keyed by ID_DIRECTORY.
            InnerDataAccess.ReOrderColumn("DISP_ORDER", new[] { "ID_DIRECTORY" }, "DIRECTORY", null, sortColumns);
        }

        /// <summary>Gets the setting for the next display order of a new directory </summary>
        public int GetNewDirectoryDisplayOrder()
        {
            string commandText = "SELECT MAX(DIRECTORY.DISP_ORDER) FROM DIRECTORY";
            // Same rule as the ID: an empty table yields display order 1, and otherwise the
            // current maximum plus 1.
            return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(commandText), 0) + 1;
        }

        /// <summary>Adds members to a group</summary>
        /// <param name="groupProperties">The hash-table containing the group properties, the key is the property name, the value contains the property value</param>
        /// <param name="usersDefinition">The definition of the users to add into the group</param>
        /// <param name="ignoreMissingAssociations">Whether unknown users are skipped instead of raising an error</param>
        public void AddUsersToGroup(Hashtable groupProperties, string usersDefinition, bool ignoreMissingAssociations)
        {
            int groupId = -1;
            int directoryId = -1;
            // True only when no transaction is open yet. In that case this method begins, commits
            // or rolls back its own. Otherwise the write joins the caller's transaction and the
            // caller decides the outcome.
            bool activeTransaction = !(InnerDataAccess.IsActiveTransaction);

            if (groupProperties == null || groupProperties.Count == 0)
            {
                throw new Exception("Group fields are not specified.");
            }

            // -1 marks "not given" for both the group and the directory ID.
            if (groupProperties["groupId"] != null)
            {
                groupId = Convert.ToInt32(groupProperties["groupId"]);
            }

            string groupName = Convert.ToString(groupProperties["groupName"]);

            // A group must be named either by ID or by name. A missing name reads as an empty
            // string through Convert.ToString.
            if (groupId == -1 && String.IsNullOrEmpty(groupName))
            {
                throw new Exception("The group is required.");
            }

            if (groupProperties["directoryId"] != null)
            {
                directoryId = Convert.ToInt32(groupProperties["directoryId"]);
            }

            string directoryName = Convert.ToString(groupProperties["directoryName"]);
            DataSet groupDs;

            // The group is found in this order: ID, then name plus directory ID, then name plus
            // directory name, then name alone.
            if (groupId != -1)
            {
                groupDs = GetGroup(groupId, null, true);
            }
            else if (directoryId != -1)
            {
                groupId = GetGroupId(groupName, directoryId);
                groupDs = GetGroup(groupId, null, true);
            }
            else if (!String.IsNullOrEmpty(directoryName))
            {
                groupId = GetGroupId(groupName, directoryName);
                groupDs = GetGroup(groupId, null, true);
            }
            else
            {                
                var groupFilterCriteria = new FilterCriteriaCollection();
                string[] columns = { "ID_GROUP" };
                var groupCriteria = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Equal);
                groupFilterCriteria.Add(groupCriteria);
                groupDs = GetGroups(0, 0, columns, null, groupFilterCriteria);

                // A bare name must be unique across directories. Two or more matches throw rather
                // than pick one.
                if (groupDs.Tables["GROUPS"].Rows.Count > 1)
                {
                    throw new Exception("The group exists in multiple directories. Please specify the directory.");
                }
                if (groupDs.Tables["GROUPS"].Rows.Count > 0)
                {
                    groupId = Convert.ToInt32(groupDs.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                    groupDs = GetGroup(groupId, null, true);
                }
            }

            // An unknown ID or name ends here with "Invalid group."
            if (groupDs == null || groupDs.Tables["GROUPS"].Rows.Count == 0)
            {
                throw new Exception("Invalid group.");
            }

            DataRow groupRow = groupDs.Tables["GROUPS"].Rows[0];

            // A group with a data source query gets its members from that query, so its
            // associations are refused here.
            if (!String.IsNullOrEmpty(groupRow["DATASOURCE_QUERY"].ToString()))
            {
                throw new Exception("The selected group '" + groupRow["NAME"] + "' is a virtual group within which the user's association cannot be directly managed. Please update the group's query definition to include the current user.");
            }

            // The IDs are read back from the stored row, so the user lookup below uses the group's
            // real directory even when the caller gave a name.
            groupId = Convert.ToInt32(groupRow["ID_GROUP"]);
            directoryId = Convert.ToInt32(groupRow["ID_DIRECTORY"]);

            var users = new UserList();

            #region Associate users to group

            // We query only non-archived users (where ARCHIVE <> 'Y')
            var filterCriteria = new FilterCriteriaCollection();
            // Only users in the group's directory who are not archived can be associated.
            var criteria = new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal);
            filterCriteria.Add(criteria);
            criteria = new FilterCriteria("ARCHIVE", "Y", ComparisonOperators.NotEqual);
            filterCriteria.Add(criteria);

            // Importing user IDs?
            if (groupProperties["userIds"] != null && usersDefinition == null)
            {
                users.LoadSimpleUsers(groupProperties);

                // Query the corresponding user table to get user IDs
                criteria = new FilterCriteria("USER_IDS", (int[]) groupProperties["userIds"], ComparisonOperators.In);
                filterCriteria.Add(criteria);

                DataSet userDs = GetUsers(0, 0, new[] { "ID_USER", "USERNAME" }, null, filterCriteria);
                // A primary key is set so Rows.Find can look users up by ID.
                userDs.Tables["USERS"].PrimaryKey = new [] { userDs.Tables["USERS"].Columns["ID_USER"] };

                DataTable usersGroups = groupDs.Tables["USERS_GROUPS"];
                // The composite key on (ID_USER, ID_GROUP) lets an existing association be found
                // and not added twice.
                usersGroups.PrimaryKey = new[] { usersGroups.Columns["ID_USER"], usersGroups.Columns["ID_GROUP"] };

                foreach (var user in users.Users)
                {
                    var key = user.Id;
                    // A loaded user without an ID throws InvalidOperationException.
                    DataRow userRow = userDs.Tables["USERS"].Rows.Find(key ?? throw new System.InvalidOperationException());
                    if (userRow != null)
                    {
                        // Check if the association already exists
                        var userId = Convert.ToInt32(userRow["ID_USER"]);
                        object[] findKeys = {userId, groupId};
                        DataRow associationRow = usersGroups.Rows.Find(findKeys);
                        // Existing associations are left as they are, so repeating a user or
                        // running the call again adds nothing.
                        if (associationRow == null)
                        {
                            DataRow newAssociationRow = usersGroups.NewRow();
                            newAssociationRow["ID_USER"] = userId;
                            newAssociationRow["ID_GROUP"] = groupId;

                            usersGroups.Rows.Add(newAssociationRow);
                        }
                    }
                    else if (!ignoreMissingAssociations)
                    {
                        throw new Exception("The user ID '" + user.Id + "' does not exist or is not in the same directory as the group.");
                    }
                }
            }
            else
            {
                users.LoadSimpleUsers(usersDefinition);

                DataSet userDs = GetUsers(0, 0, new[] { "ID_USER", "USERNAME" }, null, filterCriteria);
                // Here users are keyed by USERNAME. Two rows with the same username in the
                // directory make setting the key throw.
                userDs.Tables["USERS"].PrimaryKey = new [] { userDs.Tables["USERS"].Columns["USERNAME"] };

                DataTable usersGroups = groupDs.Tables["USERS_GROUPS"];
                usersGroups.PrimaryKey = new[] { usersGroups.Columns["ID_USER"], usersGroups.Columns["ID_GROUP"] };

                foreach (var user in users.Users)
                {
                    var key = user.Username;
                    DataRow userRow = userDs.Tables["USERS"].Rows.Find(key);
                    if (userRow != null)
                    {
                        // Check if the association already exists
                        var userId = Convert.ToInt32(userRow["ID_USER"]);
                        object[] findKeys = {userId, groupId};
                        DataRow associationRow = usersGroups.Rows.Find(findKeys);
                        if (associationRow == null)
                        {
                            DataRow newAssociationRow = usersGroups.NewRow();
                            newAssociationRow["ID_USER"] = userId;
                            newAssociationRow["ID_GROUP"] = groupId;

                            usersGroups.Rows.Add(newAssociationRow);
                        }
                    }
                    else if (!ignoreMissingAssociations)
                    {
                        throw new Exception("The user " + user.Username + " does not exist.");
                    }
                }
            }

            #endregion

            // All new association rows stay in memory until UpdateGroup writes them in one pass.
            try
            {
                if (activeTransaction)
                {
                    InnerDataAccess.BeginTransaction();
                }
                UpdateGroup(groupDs);
                if (activeTransaction)
                {
                    InnerDataAccess.CommitTransaction();
                }
            }
            catch
            {
                // The rollback runs only when this method opened the transaction. The exception is
                // always rethrown.
                if (activeTransaction)
                {
                    InnerDataAccess.RollbackTransaction();
                }
                throw;
            }
        }

        /// <summary>Removes members from a group</summary>
        /// <param name="groupProperties">The hash-table containing the group properties, the key is the property name, the value contains the property value</param>
        /// <param name="usersDefinition">The definition of the users to remove from the group</param>
        /// <param name="ignoreMissingAssociations">Whether missing associations are skipped instead of raising an error</param>
        public void RemoveUsersFromGroup(Hashtable groupProperties, string usersDefinition, bool ignoreMissingAssociations)
        {
            int groupId = -1;
            int directoryId = -1;
            bool activeTransaction = !(InnerDataAccess.IsActiveTransaction);
            DataSet groupDs = null;

            if (groupProperties == null || groupProperties.Count == 0)
            {
                throw new Exception("Group fields are not specified.");
            }

            if (groupProperties["groupId"] != null)
            {
                groupId = Convert.ToInt32(groupProperties["groupId"]);
            }

            string groupName = Convert.ToString(groupProperties["groupName"]);

            if (groupId == -1 && String.IsNullOrEmpty(groupName))
            {
                throw new Exception("The group is required.");
            }

            if (groupProperties["directoryId"] != null)
            {
                directoryId = Convert.ToInt32(groupProperties["directoryId"]);
            }

            string directoryName = Convert.ToString(groupProperties["directoryName"]);

            // The finally block disposes the group DataSet on every path once it has been loaded.
            try
            {
                if (groupId != -1)
                {
                    groupDs = GetGroup(groupId, null, true);
                }
                else if (directoryId != -1)
                {
                    groupId = GetGroupId(groupName, directoryId);
                    groupDs = GetGroup(groupId, null, true);
                }
                else if (!String.IsNullOrEmpty(directoryName))
                {
                    groupId = GetGroupId(groupName, directoryName);
                    groupDs = GetGroup(groupId, null, true);
                }
                else
                {
                    var filterCriteria = new FilterCriteriaCollection();
                    var criteria = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Equal);
                    filterCriteria.Add(criteria);
                    groupDs = GetGroups(0, 0, new[] { "ID_GROUP" }, null, filterCriteria);

                    // As when adding users, a bare group name that matches in several directories
                    // throws.
                    if (groupDs.Tables["GROUPS"].Rows.Count > 1)
                    {
                        throw new Exception("The group exists in multiple directories. Please specify the directory.");
                    }
                    if (groupDs.Tables["GROUPS"].Rows.Count > 0)
                    {
                        groupId = Convert.ToInt32(groupDs.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                        groupDs = GetGroup(groupId, null, true);
                    }
                }

                // The group must exist before any association is touched.
                if (groupDs.Tables["GROUPS"].Rows.Count == 0)
                {
                    throw new Exception("Invalid group.");
                }

                DataRow groupRow = groupDs.Tables["GROUPS"].Rows[0];

                // Virtual groups are refused because their members come from their query.
                if (!String.IsNullOrEmpty(groupRow["DATASOURCE_QUERY"].ToString()))
                {
                    throw new Exception("The selected group '" + groupRow["NAME"] + "' is a virtual group within which the user's association cannot be directly managed. Please update the group's query definition to exclude the current user.");
                }

                groupId = Convert.ToInt32(groupRow["ID_GROUP"]);
                directoryId = Convert.ToInt32(groupRow["ID_DIRECTORY"]);

                #region Remove users from group

                var users = new UserList();

                // Importing user IDs?
                if (groupProperties["userIds"] != null && usersDefinition == null)
                {
                    users.LoadSimpleUsers(groupProperties);

                    // The ID path looks the association up directly by (user ID, group ID) without
                    // reading USERS. An ID that is not linked to the group counts as missing.
                    DataTable usersGroupsTable = groupDs.Tables["USERS_GROUPS"];
                    usersGroupsTable.PrimaryKey = new[] { usersGroupsTable.Columns["ID_USER"], usersGroupsTable.Columns["ID_GROUP"] };

                    foreach (var user in users.Users)
                    {
                        DataRow association = usersGroupsTable.Rows.Find(new object[] { user.Id, groupId });

                        if (association != null)
                        {
                            // Delete only marks the row. The DELETE is sent when UpdateGroup runs.
                            association.Delete();
                        }
                        else if (!ignoreMissingAssociations)
                        {
                            throw (new Exception("The user ID '" + user.Id + "' does not exist or is not in the same directory as the group."));
                        }
                    }
                }
                else
                {
                    users.LoadSimpleUsers(usersDefinition);

                    // Usernames are looked up in the group's directory only. This path does not
                    // filter archived users.
                    var filterCriteria = new FilterCriteriaCollection();

                    var criteria = new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal);
                    filterCriteria.Add(criteria);

                    DataSet usersDs = GetUsers(0, 0, new[] { "ID_USER", "USERNAME" }, null, filterCriteria);
                    usersDs.Tables["USERS"].PrimaryKey = new [] { usersDs.Tables["USERS"].Columns["USERNAME"] };

                    DataTable usersGroupsTable = groupDs.Tables["USERS_GROUPS"];
                    usersGroupsTable.PrimaryKey = new[] { usersGroupsTable.Columns["ID_USER"], usersGroupsTable.Columns["ID_GROUP"] };

                    foreach (var user in users.Users)
                    {
                        var key = user.Username;
                        DataRow userRow = usersDs.Tables["USERS"].Rows.Find(key);
                        // A username not found in the directory is passed over without an error,
                        // whatever the ignore flag says. Only a found user who is not in the group
                        // can throw.
                        if (userRow != null)
                        {
                            var userId = Convert.ToInt32(userRow["ID_USER"]);

                            DataRow association = usersGroupsTable.Rows.Find(new object[] { userId, groupId });
                            if (association != null)
                            {
                                association.Delete();
                            }
                            else if (!ignoreMissingAssociations)
                            {
                                throw (new Exception("The username '" + user.Username + "' does not exist or is not in the same directory as the group."));
                            }
                        }
                    }
                }

                #endregion

                // Marked deletions are written in one UpdateGroup call, inside a transaction only
                // when none was already open.
                try
                {
                    if (activeTransaction)
                    {
                        InnerDataAccess.BeginTransaction();
                    }
                    UpdateGroup(groupDs);
                    if (activeTransaction)
                    {
                        InnerDataAccess.CommitTransaction();
                    }
                }
                catch
                {
                    if (activeTransaction)
                    {
                        InnerDataAccess.RollbackTransaction();
                    }
                    throw;
                }
            }
            finally
            {
                groupDs.Dispose();
            }
        }

        /// <summary>Gets a wrapped group XML document using the specified fields to retrieve the group/user memberships (Directory| Group | username)</summary>
        /// <param name="groupProperties"> The hash-table containing the group properties</param>
        /// <param name="filterFields">The list of fields to use to retrieve the users</param>
        public string GetGroupXmlWrapper(Hashtable groupProperties, string filterFields)
        {
            // The group XML is built by GetGroupXml and returned as an indented string.
            return XmlHelper.GetIndentedXmlString(GetGroupXml(groupProperties, filterFields));
        }

        #endregion
    }
}
