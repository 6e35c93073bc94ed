using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My;

namespace Selnotec.Workflow.Directories
{
  /// <summary>
  /// Groups management
  /// </summary>
  public partial class DirectoriesManager
  {
    #region Public Methods
    /// <summary>
    /// Retrieves a data set containing the group's details.
    /// </summary>
    /// <param name="groupId">Identifier of the group to retrieve.</param>
    /// <param name="selectedColumns">Array of columns to be selected by the query. If null, all columns are selected.</param>
    /// <param name="includeRelations">Specifies if all "relationship columns" should be retrieved along with the group.</param>
    public DataSet GetGroup(int groupId, string[] selectedColumns, bool includeRelations, bool includeUsers)
    {
      string sqlColumns;
      Hashtable sqlParameters = new Hashtable();

      if (selectedColumns == null)
        sqlColumns = "GROUPS.*";
      else
      {
        Hashtable additionnalSqlColumns = new Hashtable();

        foreach (string column in selectedColumns)
        {
          switch (column)
          {
            case "*":
              additionnalSqlColumns.Add("GROUPS.*", null);
              break;
            case "DESCRIPTION":
              additionnalSqlColumns.Add("GROUPS.DESCRIPTION", null);
              break;
            case "ID_DIRECTORY":
              additionnalSqlColumns.Add("GROUPS.ID_DIRECTORY", null);
              break;
            case "READONLY":
              additionnalSqlColumns.Add("GROUPS.READONLY", null);
              break;
            case "DIRNAME":
              additionnalSqlColumns.Add("DIRECTORY.DIRNAME", null);
              break;
            case "NB_USERS":
              additionnalSqlColumns.Add(column, "(SELECT COUNT(USERS_GROUPS.ID_USER) FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=GROUPS.ID_GROUP)");
              break;
            default:
              additionnalSqlColumns.Add(column, null);
              break;
          }
        }

        sqlColumns = this.InnerDataAccess.BuildSelectStatement(additionnalSqlColumns);
      }

      string groupQuery = "SELECT " + sqlColumns + " FROM GROUPS,DIRECTORY WHERE GROUPS.ID_GROUP=@ID_GROUP AND GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY";
      sqlParameters.Add("@ID_GROUP", groupId);
      DataSet dataSet = this.InnerDataAccess.ExecuteQuery(groupQuery, sqlParameters, "GROUPS");

      if (includeRelations)
      {
        groupQuery = "SELECT USERS_GROUPS.ID_USER, USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=@ID_GROUP";

        this.InnerDataAccess.FillTableFromQuery(groupQuery, sqlParameters, dataSet, "USERS_GROUPS");
      }

      if (includeUsers)
      {
        groupQuery = "SELECT USERS.ID_USER, USERS.USERNAME FROM USERS_GROUPS INNER JOIN USERS ON USERS_GROUPS.ID_USER = USERS.ID_USER WHERE USERS_GROUPS.ID_GROUP=@ID_GROUP";
        this.InnerDataAccess.FillTableFromQuery(groupQuery, sqlParameters, dataSet, "USERS");
      }

      return dataSet;
    }

    /// <summary>
    /// Retrieves the list of all groups.
    /// </summary>
    /// <param name="pageNumber">Specifies the page of matching records to retrieve. Use 0 to retrieve all records.</param>
    /// <param name="pageSize">Specifies the size of a page of matching records. Use 0 to disable paging.</param>
    /// <param name="sortColumns">List of columns to use to sort records, in order of sort priority. If null, default sort is used.</param>
    /// <param name="filterCriteriaCollection">Filter criteria for retrieved records. If null, no filter.</param>
    public DataSet GetGroups(int pageNumber, int pageSize, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
    {
      return this.GetGroups(pageNumber, pageSize, null, sortColumns, filterCriteriaCollection);
    }

    /// <summary>
    /// Retrieves the list of all groups.
    /// </summary>
    /// <param name="pageNumber">Specifies the page of matching records to retrieve. Use 0 to retrieve all records.</param>
    /// <param name="pageSize">Specifies the size of a page of matching records. Use 0 to disable paging.</param>
    /// <param name="selectedColumns">Array of columns to be selected by the query. If null, all columns are selected.</param>
    /// <param name="sortColumns">List of columns to use to sort records, in order of sort priority. If null, default sort is used.</param>
    /// <param name="filterCriteriaCollection">Filter criteria for retrieved records. If null, no filter.</param>
    public DataSet GetGroups(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
    {
      DataSet dataSet = new DataSet();
      this.FillGroups(dataSet, "GROUPS", pageNumber, pageSize, selectedColumns, sortColumns, filterCriteriaCollection);
      return dataSet;
    }

    public DataSet GetGroupsUsedInParticipant(int directoryId)
    {
      Hashtable sql_params = new Hashtable { { "@ID_DIRECTORY", directoryId } };
      string groupQuery = "SELECT DISTINCT GROUPS.ID_GROUP, GROUPS.GROUPNAME, GROUPS.DESCRIPTION, GROUPS.OBJECTSID FROM GROUPS, WFPARTICIPANT_MAPTO " +
                          "WHERE GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP   AND WFPARTICIPANT_MAPTO.MAPTO='GROUPS'   AND GROUPS.ID_DIRECTORY=@ID_DIRECTORY";

      return this.InnerDataAccess.ExecuteQuery(groupQuery, sql_params, "GROUPS");
    }

    /// <summary>
    /// Fills the provided data set's specified table from the full list of all groups matching the provided filter criteria.
    /// </summary>
    /// <param name="dataSet">The dataset to be filled.</param>
    /// <param name="tableIdentifier">Name of the table to fill.</param>
    /// <param name="pageNumber">Specifies the page of matching records to retrieve. Use 0 to retrieve all records.</param>
    /// <param name="pageSize">Specifies the size of a page of matching records. Use 0 to disable paging.</param>
    /// <param name="selectedColumns">Array of columns to be selected by the query. If null, all columns are selected.</param>
    /// <param name="sortColumns">List of columns to use to sort records, in order of sort priority. If null, default sort is used.</param>
    /// <param name="filterCriteriaCollection">Filter criteria for retrieved records. If null, no filter.</param>
    public void FillGroups(DataSet dataSet, string tableIdentifier, int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
    {
      string sqlColumns;
      bool addUserConstraint = false;
      bool addReplaceUserConstraint = false;
      Hashtable sqlParameters = new Hashtable();
      if (filterCriteriaCollection != null)
      {
        addUserConstraint = filterCriteriaCollection.Contains("ID_USER");
        addReplaceUserConstraint = filterCriteriaCollection.Contains("REPLACE_USER");
      }
      if (selectedColumns == null)
        sqlColumns = "GROUPS.*";
      else
      {
        Hashtable additionnalSqlColumns = new Hashtable();

        foreach (string column in selectedColumns)
        {
          switch (column)
          {
            case "*":
              additionnalSqlColumns.Add("GROUPS.*", null);
              break;
            case "DESCRIPTION":
              additionnalSqlColumns.Add("GROUPS.DESCRIPTION", null);
              break;
            case "ID_DIRECTORY":
              additionnalSqlColumns.Add("GROUPS.ID_DIRECTORY", null);
              break;
            case "ID_GROUP":
              additionnalSqlColumns.Add("GROUPS.ID_GROUP", null);
              break;
            case "DIRNAME":
              additionnalSqlColumns.Add("DIRECTORY.DIRNAME", null);
              break;
            case "NB_USERS":
              additionnalSqlColumns.Add(column, "(SELECT COUNT(USERS_GROUPS.ID_USER) FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=GROUPS.ID_GROUP)");
              break;
            default:
              additionnalSqlColumns.Add(column, null);
              break;
          }
        }

        sqlColumns = this.InnerDataAccess.BuildSelectStatement(additionnalSqlColumns);
      }

      string groupsQuery = "SELECT " + sqlColumns + " FROM GROUPS,DIRECTORY" + (addUserConstraint ? ",USERS_GROUPS" : "") + " WHERE DIRECTORY.ID_DIRECTORY=GROUPS.ID_DIRECTORY" + (addUserConstraint ? " AND USERS_GROUPS.ID_GROUP=GROUPS.ID_GROUP" : "");
      if (addReplaceUserConstraint)
      {
        sqlParameters.Add("@ID_USER1", filterCriteriaCollection["REPLACE_USER"].Value);
        sqlParameters.Add("@ID_USER2", filterCriteriaCollection["ID_USER"].Value);
        groupsQuery += " AND GROUPS.ID_GROUP NOT IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER1) AND USERS_GROUPS.ID_USER = @ID_USER2";
      }

      // Do not use the directories filter criterias in the SQL
      // Unless they are explicitely added by the single method usage
      FilterCriteria groupIds = null;
      if (filterCriteriaCollection != null)
      {
        if (filterCriteriaCollection.Contains("DESCRIPTION"))
          filterCriteriaCollection["DESCRIPTION"].SqlField = "UPPER(GROUPS.DESCRIPTION)";

        if (filterCriteriaCollection.Contains("ID_DIRECTORY"))
          filterCriteriaCollection["ID_DIRECTORY"].SqlField = "UPPER(GROUPS.ID_DIRECTORY)";

        if (filterCriteriaCollection.Contains("ADS_PATH"))
          filterCriteriaCollection["ADS_PATH"].SqlField = "UPPER(GROUPS.ADS_PATH)";

        if (filterCriteriaCollection.Contains("GROUP_NAMES_IN"))
        {
          FilterCriteria fc = filterCriteriaCollection["GROUP_NAMES_IN"];
          if (((string[])fc.Value).Length > 0)
          {
            int i = 0;
            string paramName = "";

            foreach (string username in ((string[])fc.Value))
            {
              paramName += "@GROUP" + i.ToString() + ",";
              sqlParameters.Add("@GROUP" + i.ToString(), username);
              i++;
            }

            fc.Value = paramName.TrimEnd(new char[] { ',' });
          }
          fc.SqlField = "UPPER(GROUPS.GROUPNAME)";
        }
        if (filterCriteriaCollection.Contains("GROUP_IDS_IN"))
        {
          FilterCriteria fc = filterCriteriaCollection["GROUP_IDS_IN"];
          if (((int[])fc.Value).Length > 0)
          {
            string paramName = "";

            foreach (int id in ((int[])fc.Value))
              paramName += id.ToString() + ",";

            filterCriteriaCollection["GROUP_IDS_IN"].Value = paramName.TrimEnd(new char[] { ',' });
          }
          fc.SqlField = "GROUPS.ID_GROUP";
        }
        if (filterCriteriaCollection.Contains("GROUP_IDS"))
        {
          groupIds = filterCriteriaCollection["GROUP_IDS"];
          filterCriteriaCollection.Remove("GROUP_IDS");
        }
        if (!addReplaceUserConstraint)
          groupsQuery += this.InnerDataAccess.BuildFilterCriterias(sqlParameters, filterCriteriaCollection, "AND");
      }
      if (groupIds != null)
      {
        int[] lsIds = (int[])groupIds.Value;
        groupsQuery += " AND GROUPS.ID_GROUP IN (" + String.Join(",", new List<int>(lsIds).ConvertAll(i => i.ToString()).ToArray()) + ")";
        filterCriteriaCollection.Add(groupIds);
      }

      if (sortColumns != null)
        groupsQuery += this.InnerDataAccess.BuildOrderByStatement(sortColumns);

      this.InnerDataAccess.FillTableFromQuery(groupsQuery, sqlParameters, dataSet, tableIdentifier, pageNumber, pageSize);
    }
    /// <summary>
    /// Retrieves the users and their relationships which apply to the specified virtual group definition.
    /// </summary>
    /// <param name="directoryId">Identifier of the directory in which the resulting relationships are to be applied.</param>
    /// <param name="groupId">Identifier of the virtual group for which these relationships are to be retrieved.</param>
    /// <param name="userId">Identifier of the optionnal user for which these relationships are to be retrieved.</param>
    /// <param name="dataSourceQuery">The secure virtual group data source query used to compute the group's relationships.</param>
    public DataSet GetVirtualGroupRelationships(int directoryId, int groupId, int? userId, string dataSourceQuery)
    {
      Hashtable sqlParameters = new Hashtable();
      dataSourceQuery = this.PrepareVirtualGroupQuery(dataSourceQuery, sqlParameters, directoryId);

      // Below, we force the value of ID_GROUP to be the virtual group's identifier
      // in order to simplify UpdateDataSet calculations
      string groupQuery = " SELECT DISTINCT USERS.ID_USER AS ID_USER, " + groupId.ToString() + " AS ID_GROUP FROM USERS " +
                          "WHERE USERS.ID_DIRECTORY=@ID_DIRECTORY AND USERS.ARCHIVE!='Y' AND " +
                          DataAccess.EscapeNationalLiterals(dataSourceQuery, this.InnerDataAccess.ProviderDbms) +
                          (userId.HasValue ? " AND USERS.ID_USER=@ID_USER" : "");

      sqlParameters.Add("@ID_DIRECTORY", directoryId);
      if (userId.HasValue)
        sqlParameters.Add("@ID_USER", userId.Value);

      return this.InnerDataAccess.ExecuteQuery(groupQuery, sqlParameters, "USERS_GROUPS");
    }

    /// <summary>
    /// Executes a virtual group's underlying query which returns a list of users.
    /// Updates the group's relationships according to the results.
    /// </summary>
    /// <param name="directoryId">Identifier of the directory in which the resulting relationships are to be applied.</param>
    /// <param name="groupId">Identifier of the virtual group for which the relationships are to be updated.</param>
    /// <param name="dataSourceQuery">The secure virtual group data source query used to compute the group's relationships.</param>
    public void UpdateVirtualGroup(int directoryId, int groupId, string dataSourceQuery)
    {
      Hashtable sqlParameters = new Hashtable { { "@ID_GROUP", groupId } };
      bool transactionCreated = !this.InnerDataAccess.IsActiveTransaction;

      try
      {
        if (transactionCreated) this.InnerDataAccess.BeginTransaction();
        this.InnerDataAccess.ExecuteNonQuery("DELETE FROM USERS_GROUPS WHERE ID_GROUP=@ID_GROUP", sqlParameters);

        using (DataSet dataSet = this.GetVirtualGroupRelationships(directoryId, groupId, null, dataSourceQuery))
        {
          string groupRelationshipsUpdateQuery = "SELECT USERS_GROUPS.* FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=@ID_GROUP";
          DbDataAdapter groupRelationshipsAdapter = this.InnerDataAccess.CreateAdapter(groupRelationshipsUpdateQuery, sqlParameters, true);

          foreach (DataRow row in dataSet.Tables["USERS_GROUPS"].Rows)
            row.SetAdded();

          this.InnerDataAccess.ExecuteUpdates(groupRelationshipsAdapter, dataSet, "USERS_GROUPS");
        }
        if (transactionCreated) this.InnerDataAccess.CommitTransaction();
      }
      catch (Exception ex)
      {
        if (transactionCreated) this.InnerDataAccess.RollbackTransaction();
        throw new VirtualGroupException("An error occurred during virtual group update: " + ex.Message);
      }
    }

    /// <summary>
    /// Executes a virtual group's underlying query which returns the user if he should be included in the group.
    /// Updates the group's relationships according to the result.
    /// </summary>
    /// <param name="directoryId">Identifier of the directory in which the resulting relationships are to be applied.</param>
    /// <param name="groupId">Identifier of the virtual group for which the relationships are to be updated.</param>
    /// <param name="userId">Identifier of the users that should be checked for eventual membership.</param>
    /// <param name="dataSourceQuery">The secure virtual group data source query used to compute the group's relationship for this user.</param>
    public string UpdateVirtualGroupByUser(int directoryId, int groupId, int userId, string dataSourceQuery)
    {
      Hashtable sqlParameters = new Hashtable { { "@ID_GROUP", groupId }, { "@ID_USER", userId } };

      try
      {
        bool isMemberOf = DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar("SELECT COUNT(*) FROM USERS_GROUPS WHERE ID_GROUP=@ID_GROUP AND ID_USER=@ID_USER", sqlParameters), 0) > 0;

        using (DataSet dataSet = this.GetVirtualGroupRelationships(directoryId, groupId, userId, dataSourceQuery))
        {
          if (dataSet.Tables["USERS_GROUPS"].Rows.Count > 0)
          {
            if (isMemberOf)
              return null;

            this.InnerDataAccess.ExecuteNonQuery("INSERT INTO USERS_GROUPS (ID_USER, ID_GROUP) VALUES (@ID_USER, @ID_GROUP)", sqlParameters);

            return "ADD";
          }
          else
          {
            if (isMemberOf)
            {
              this.InnerDataAccess.ExecuteNonQuery("DELETE FROM USERS_GROUPS WHERE ID_GROUP=@ID_GROUP AND ID_USER=@ID_USER", sqlParameters);
              return "DELETE";
            }

            return null;
          }
        }
      }
      catch (Exception ex)
      {
        throw new VirtualGroupException("An error occurred during virtual group update: " + ex.Message);
      }
    }

    // Réalise le "COUNT" des utilisateurs dans le groupe.
    public int CountGroupUsers(int groupId)
    {
      string totalQuery = "SELECT COUNT(USERS_GROUPS.ID_USER) FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP = @ID_GROUP";
      Hashtable selectparams = new Hashtable() { { "@ID_GROUP", groupId } };
      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(totalQuery, selectparams), 0);
    }

    /// <summary>
    /// Updates the group information on the basis of an update data set containing a newly provided GROUPS table.
    /// </summary>
    /// <param name="updatedData">Updated data set.</param>
    public void UpdateGroup(DataSet updatedData)
    {
      KeyedList adapters = new KeyedList();

      string groupQuery = "SELECT GROUPS.* FROM GROUPS WHERE GROUPS.ID_GROUP=@ID_GROUP";
      adapters.Add("GROUPS", this.InnerDataAccess.CreateAdapter(groupQuery, true));
      if (updatedData.Tables.Contains("USERS_GROUPS"))
      {
        groupQuery = "SELECT USERS_GROUPS.* FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=@ID_GROUP";
        adapters.Add("USERS_GROUPS", this.InnerDataAccess.CreateAdapter(groupQuery, true));
      }


      this.InnerDataAccess.ExecuteUpdates(adapters, updatedData, false);

      // Once the updates have been commited, update the virtual group
      foreach (DataRow row in updatedData.Tables["GROUPS"].Rows)
      {
        if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "DATASOURCE_QUERY")))
          this.UpdateVirtualGroup(DataAccess.GetInt32FieldValue(row, "ID_DIRECTORY", -1),
                                  DataAccess.GetInt32FieldValue(row, "ID_GROUP", -1),
                                  DataAccess.GetStringFieldValue(row, "DATASOURCE_QUERY"));
      }

      foreach (DbDataAdapter adapter in adapters.Values)
        adapter.Dispose();
    }

    /// <summary>
    /// Tries to update the group administrator and rollbacks if there is not enough active user.
    /// </summary>
    /// <param name="updatedData"></param>
    /// <param name="checkAdminLicense"></param>
    /// <returns></returns>
    public bool UpdateGroupWithAdminLicenseCheck(DataSet updatedData, bool checkAdminLicense, Int32 nbAdministrators)
    {
      KeyedList adapters = null;

      bool transactionCreated = !this.InnerDataAccess.IsActiveTransaction;
      if (transactionCreated)
        this.InnerDataAccess.BeginTransaction();
      try
      {
        adapters = new KeyedList();
        string groupQuery = "SELECT GROUPS.* FROM GROUPS WHERE GROUPS.ID_GROUP=@ID_GROUP";
        adapters.Add("GROUPS", this.InnerDataAccess.CreateAdapter(groupQuery, true));
        if (updatedData.Tables.Contains("USERS_GROUPS"))
        {
          groupQuery = "SELECT USERS_GROUPS.* FROM USERS_GROUPS WHERE USERS_GROUPS.ID_GROUP=@ID_GROUP";
          adapters.Add("USERS_GROUPS", this.InnerDataAccess.CreateAdapter(groupQuery, true));
        }

        this.InnerDataAccess.ExecuteUpdates(adapters, updatedData, false);

        // Once the updates have been commited, update the virtual group
        foreach (DataRow row in updatedData.Tables["GROUPS"].Rows)
        {
          if (!String.IsNullOrEmpty(DataAccess.GetStringFieldValue(row, "DATASOURCE_QUERY")))
          {
            this.UpdateVirtualGroup(DataAccess.GetInt32FieldValue(row, "ID_DIRECTORY", -1),
                                    DataAccess.GetInt32FieldValue(row, "ID_GROUP", -1),
                                    DataAccess.GetStringFieldValue(row, "DATASOURCE_QUERY"));
          }
        }

        if (checkAdminLicense)
          if (CountActiveAdministrators() > nbAdministrators)
          {
            if (transactionCreated)
            {
              this.InnerDataAccess.RollbackTransaction();
              return false;
            }
          }

        if (transactionCreated) this.InnerDataAccess.CommitTransaction();
        return true;
      }
      catch
      {
        if (transactionCreated) this.InnerDataAccess.RollbackTransaction();
        throw;
      }
      finally
      {
        if (adapters != null)
          foreach (DbDataAdapter adapter in adapters.Values) adapter.Dispose();
      }
    }

    /// <summary>
    /// Counts the groups matching the provided filter criteria.
    /// </summary>
    /// <param name="filterCriteriaCollection">Filter criteria for counted records. If null, no filter.</param>
    /// <returns>The number of matching groups.</returns>
    public int CountGroups(FilterCriteriaCollection filterCriteriaCollection)
    {
      bool addUserConstraint = false;
      Hashtable sqlParameters = new Hashtable();
      if (filterCriteriaCollection != null)
        addUserConstraint = filterCriteriaCollection.Contains("ID_USER");

      string selectQuery = "SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS" + (addUserConstraint ? ",USERS_GROUPS" : "");

      selectQuery += this.InnerDataAccess.BuildFilterCriterias(sqlParameters, filterCriteriaCollection, " WHERE ");
      selectQuery += addUserConstraint ? " AND USERS_GROUPS.ID_GROUP=GROUPS.ID_GROUP" : "";

      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(selectQuery, sqlParameters), 0);
    }

    /// <summary>
    /// Determines whether a group already exists.
    /// </summary>
    /// <param name="groupName"> Group name.</param>
    /// <param name="directoryId">The directiry identifier.</param>
    /// <returns>True of false</returns>
    public bool GroupExists(string groupName, int directoryId)
    {
      string selectQuery = "SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS WHERE GROUPS.GROUPNAME = @GROUPNAME AND GROUPS.ID_DIRECTORY = @ID_DIRECTORY";
      Hashtable selectparams = new Hashtable() { { "@GROUPNAME", groupName }, { "@ID_DIRECTORY", directoryId } };
      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(selectQuery, selectparams), 0) != 0;
    }

    public bool GroupExists(string groupName, int groupId, int directoryId)
    {
      string selectQuery = "SELECT COUNT(GROUPS.ID_GROUP) FROM GROUPS WHERE GROUPS.GROUPNAME=@GROUPNAME AND GROUPS.ID_GROUP <> @ID_GROUP AND GROUPS.ID_DIRECTORY = @ID_DIRECTORY";
      Hashtable selectparams = new Hashtable() { { "@GROUPNAME", groupName }, { "@ID_GROUP", groupId }, { "@ID_DIRECTORY", directoryId } };
      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(selectQuery, selectparams), 0) == 0;
    }

    /// <summary>
    /// Gets a new group identifier.
    /// </summary>
    /// <returns></returns>
    public int GetNewGroupIdentifier()
    {
      string selectQuery = "SELECT MAX(GROUPS.ID_GROUP) FROM GROUPS";
      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(selectQuery), 0) + 1;
    }

    /// <summary>
    /// Deletes a group on the basis of its identifier.
    /// </summary>
    /// <param name="groupId"></param>
    private void DeleteGroup(int groupId)
    {
      string groupQuery = "DELETE FROM GROUPS WHERE GROUPS.ID_GROUP=@ID_GROUP";
      DbDataAdapter adapter = this.InnerDataAccess.CreateDeleteAdapter(groupQuery);

      DataSet dataSet = this.GetGroup(groupId, new string[] { "ID_GROUP" }, false);
      if (dataSet.Tables["GROUPS"].Rows.Count > 0)
        dataSet.Tables["GROUPS"].Rows[0].Delete();

      this.InnerDataAccess.ExecuteUpdates(adapter, dataSet, "GROUPS");

      dataSet.Dispose();
      adapter.Dispose();
    }

    /// <summary>
    /// Deletes all relationships of a user for all his groups.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    public void DeleteRelationShips(int userId)
    {
      this.DeleteRelationShips(userId, true);
    }

    /// <summary>
    /// Deletes all relationships of a user.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="removeVirtualGroups">Specifies if virtual should be removed or not.</param>
    public void DeleteRelationShips(int userId, bool removeVirtualGroups)
    {
      Hashtable sqlParameters = new Hashtable { { "@ID_USER", userId } };

      if (removeVirtualGroups)
        this.InnerDataAccess.ExecuteNonQuery("DELETE FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER", sqlParameters);
      else
        this.InnerDataAccess.ExecuteNonQuery("DELETE FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP IN (SELECT GROUPS.ID_GROUP FROM GROUPS WHERE GROUPS.DATASOURCE_QUERY IS NULL)", sqlParameters);
    }


    /// <summary>
    /// Counts the relationships that apply to the specified virtual group definition.
    /// </summary>
    /// <param name="directoryId">Identifier of the parent directory of the users to count.</param>
    /// <param name="dataSourceQuery">The secure virtual group data source query used to compute the group's relationships.</param>
    /// <param name="parameters">Parameters of the passed query.</param>
    public int CountVirtualGroupRelationships(int directoryId, string dataSourceQuery, Hashtable parameters)
    {
      dataSourceQuery = this.PrepareVirtualGroupQuery(dataSourceQuery, parameters, directoryId);

      string groupQuery = " SELECT COUNT(DISTINCT USERS.ID_USER) FROM USERS WHERE USERS.ID_DIRECTORY = @ID_DIRECTORY AND USERS.ARCHIVE != 'Y' AND " +
                          DataAccess.EscapeNationalLiterals(dataSourceQuery, this.InnerDataAccess.ProviderDbms);

      parameters.Add("@ID_DIRECTORY", directoryId);

      return DataAccess.GetInt32FieldValue(this.InnerDataAccess.ExecuteScalar(groupQuery, parameters), 0);
    }

    /// <summary>
    /// Checks whether the provided query is secure for a virtual group's data source query.
    /// </summary>
    /// <param name="dataSourceQuery"></param>
    public static bool IsVirtualGroupQueryValid(string dataSourceQuery)
    {
      return !dataSourceQuery.Contains(";") && !dataSourceQuery.Contains("--") && !dataSourceQuery.Contains("({") && !dataSourceQuery.Contains("/*");
    }

    /// <summary>
    /// Adds the specified user to a list of groups using the username (name in the user's native directory only)
    /// and a string describing the groups.
    /// </summary>
    /// <param name="userId">Id of the user to use.</param>
    /// <param name="userProperties">Hashtable containing a comma-separated list of group IDs under the key "groupIds".</param>
    /// <param name="ignoreMissingAssociations">Specifies whether associations missing in the directory should cause an exception.</param>
    public void AddGroupsToUser(int userId, Hashtable userProperties, bool ignoreMissingAssociations)
    {
      DataSet userDs = null;

      if (userProperties == null || userProperties.Count == 0)
        throw new Exception("User fields are not specified.");

      bool transactionCreated = !this.InnerDataAccess.IsActiveTransaction;

      if (userId > 0)
      {
        userDs = this.GetUser(userId, null, true);
      }

      if (userDs != null && userDs.Tables["USERS"].Rows.Count > 0)
      {
        userId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_USER"]);
        int directoryId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_DIRECTORY"]);

        GroupList groupList = new GroupList();
        groupList.LoadSimpleGroups(userProperties);

        FilterCriteriaCollection groupFilter = new FilterCriteriaCollection();
        groupFilter.Add(new FilterCriteria("GROUP_IDS", (int[])userProperties["groupIds"], ComparisonOperators.In));
        groupFilter.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal));

        DataSet groupsDs = this.GetGroups(0, 0, new[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DATASOURCE_QUERY" }, null, groupFilter);

        groupsDs.Tables["GROUPS"].PrimaryKey = new DataColumn[] { groupsDs.Tables["GROUPS"].Columns["ID_GROUP"] };

        DataTable relationships = userDs.Tables["USERS_GROUPS"];
        relationships.PrimaryKey = new DataColumn[] { relationships.Columns["ID_USER"], relationships.Columns["ID_GROUP"] };

        foreach (Group groupToModify in groupList.Groups)
        {
          object[] groupPrimaryKey = { groupToModify.Id ?? throw new InvalidOperationException() };

          DataRow groupRow = groupsDs.Tables["GROUPS"].Rows.Find(groupPrimaryKey);

          if (groupRow != null)
          {
            int groupId = Convert.ToInt32(groupRow["ID_GROUP"]);

            // The normal relationship update procedure doesn't apply to virtual groups
            if (string.IsNullOrEmpty(groupRow["DATASOURCE_QUERY"].ToString()))
            {
              object[] relationshipPrimaryKey = { userId, groupId };

              if (relationships.Rows.Find(relationshipPrimaryKey) == null)
              {
                DataRow relationshipRow = relationships.NewRow();

                relationshipRow["ID_USER"] = userId;
                relationshipRow["ID_GROUP"] = groupId;

                relationships.Rows.Add(relationshipRow);
              }
            }
            else
              throw new Exception("The selected group '" + groupRow["GROUPNAME"] + "' is a virtual group within which the user's association cannot be directly managed. " +
                                  "Please update the group's query definition to include the current user.");
          }
          else if (!ignoreMissingAssociations)
            throw new Exception("The group ID '" + groupToModify.Id + "' does not exist or is not in the same directory as the user.");

        }

        // Update user
        try
        {
          if (transactionCreated)
            this.InnerDataAccess.BeginTransaction();

          this.UpdateUser(userDs);

          if (transactionCreated)
            this.InnerDataAccess.CommitTransaction();
        }
        catch
        {
          if (transactionCreated)
            this.InnerDataAccess.RollbackTransaction();

          throw;
        }

      }
      else
      {
        throw new Exception("User does not exist.");
      }
    }

    /// <summary>
    /// Adds the specified user to a list of groups using the username (name in the user's native directory only)
    /// and a string describing the groups.
    /// </summary>
    /// <param name="username">Name of the user to update in his native directory.</param>
    /// <param name="userId">Id of the user to use. Has priority over the username.</param>
    /// <param name="groupsDefinition">List of groups to which to add the user.</param>
    /// <param name="ignoreMissingAssociations">Specifies whether associations missing in the directory should cause an exception.</param>
    public void AddGroupsToUser(string username, int userId, string groupsDefinition, bool ignoreMissingAssociations)
    {
      DataSet userDs = null;
      bool transactionCreated = !this.InnerDataAccess.IsActiveTransaction;

      if (userId > 0)
      {
        userDs = this.GetUser(userId, null, true);
      }
      else if (!string.IsNullOrEmpty(username))
      {
        userDs = this.GetUser(username, true);
      }

      if (userDs != null && userDs.Tables["USERS"].Rows.Count > 0)
      {
        userId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_USER"]);
        int directoryId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_DIRECTORY"]);

        GroupList groupList = new GroupList();
        groupList.LoadSimpleGroups(groupsDefinition);

        DataSet groupsDs = this.GetGroups(0, 0, new[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DATASOURCE_QUERY" }, null, null);

        groupsDs.Tables["GROUPS"].PrimaryKey = new DataColumn[] { groupsDs.Tables["GROUPS"].Columns["GROUPNAME"], groupsDs.Tables["GROUPS"].Columns["ID_DIRECTORY"] };

        DataTable relationships = userDs.Tables["USERS_GROUPS"];
        relationships.PrimaryKey = new DataColumn[] { relationships.Columns["ID_USER"], relationships.Columns["ID_GROUP"] };

        foreach (Group groupToModify in groupList.Groups)
        {
          object[] groupPrimaryKey = { groupToModify.Name, directoryId };

          DataRow groupRow = groupsDs.Tables["GROUPS"].Rows.Find(groupPrimaryKey);

          if (groupRow != null)
          {
            int groupId = Convert.ToInt32(groupRow["ID_GROUP"]);

            // The normal relationship update procedure doesn't apply to virtual groups
            if (string.IsNullOrEmpty(groupRow["DATASOURCE_QUERY"].ToString()))
            {
              object[] relationshipPrimaryKey = { userId, groupId };

              if (relationships.Rows.Find(relationshipPrimaryKey) == null)
              {
                DataRow relationshipRow = relationships.NewRow();

                relationshipRow["ID_USER"] = userId;
                relationshipRow["ID_GROUP"] = groupId;

                relationships.Rows.Add(relationshipRow);
              }
            }
            else
              throw new Exception("The selected group '" + groupRow["GROUPNAME"] + "' is a virtual group within which the user's association cannot be directly managed. " +
                                  "Please update the group's query definition to include the current user.");
          }
          else if (!ignoreMissingAssociations)
            throw new Exception("The group name '" + groupToModify.Name + "' does not exist or is not in the same directory as the user.");

        }

        // Update user

        try
        {
          if (transactionCreated)
            this.InnerDataAccess.BeginTransaction();

          this.UpdateUser(userDs);

          if (transactionCreated)
            this.InnerDataAccess.CommitTransaction();
        }
        catch
        {
          if (transactionCreated)
            this.InnerDataAccess.RollbackTransaction();

          throw;
        }
      }
      else
      {
        throw new Exception("User does not exist.");
      }
    }

    /// <summary>
    /// Removes the specified user to a list of groups using the username (name in the user's native directory only)
    /// and a string describing the groups.
    /// </summary>
    /// <param name="userId">Id of the user to use.</param>
    /// <param name="userProperties">Hashtable containing a comma-separated list of group IDs under the key "groupIds".</param>
    /// <param name="ignoreMissingAssociations">Specifies whether associations missing in the directory should cause an exception.</param>
    public void RemoveGroupsFromUser(int userId, Hashtable userProperties, bool ignoreMissingAssociations)
    {
      DataSet userDs = null;
      bool transactionCreated = !this.InnerDataAccess.IsActiveTransaction;

      if (userProperties == null || userProperties.Count == 0)
        throw new Exception("User fields are not specified.");

      if (userId > 0)
      {
        userDs = this.GetUser(userId, null, true);
      }

      if (userDs != null && userDs.Tables["USERS"].Rows.Count > 0)
      {
        userId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_USER"]);
        int directoryId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_DIRECTORY"]);

        GroupList groupList = new GroupList();
        groupList.LoadSimpleGroups(userProperties);

        DataSet groupsDs = this.GetGroups(0, 0, new[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DATASOURCE_QUERY" }, null, null);

        groupsDs.Tables["GROUPS"].PrimaryKey = new DataColumn[] { groupsDs.Tables["GROUPS"].Columns["ID_GROUP"], groupsDs.Tables["GROUPS"].Columns["ID_DIRECTORY"] };

        DataTable relationships = userDs.Tables["USERS_GROUPS"];

        foreach (Group groupToModify in groupList.Groups)
        {
          object[] groupPrimaryKey = { groupToModify.Id, directoryId };

          DataRow groupRow = groupsDs.Tables["GROUPS"].Rows.Find(groupPrimaryKey);

          if (groupRow != null)
          {
            int groupId = Convert.ToInt32(groupRow["ID_GROUP"]);

            // The normal relationship update procedure doesn't apply to virtual groups
            if (string.IsNullOrEmpty(groupRow["DATASOURCE_QUERY"].ToString()))
            {
              relationships.PrimaryKey = new DataColumn[] { relationships.Columns["ID_USER"], relationships.Columns["ID_GROUP"] };
              object[] relationshipPrimaryKey = { userId, groupId };

              relationships.Rows.Find(relationshipPrimaryKey)?.Delete();
            }
            else
              throw new Exception("The selected group '" + groupRow["GROUPNAME"] + "' is a virtual group within which the user's association cannot be directly managed. " +
                                  "Please update the group's query definition to exclude the current user.");
          }
          else
          {
            if (!ignoreMissingAssociations)
              throw new Exception("The group ID '" + groupToModify.Id + "' does not exist or is not in the same directory as the user.");
          }
        }

        // Update user
        try
        {
          if (transactionCreated)
            this.InnerDataAccess.BeginTransaction();

          this.UpdateUser(userDs);

          if (transactionCreated)
            this.InnerDataAccess.CommitTransaction();
        }
        catch
        {
          if (transactionCreated)
            this.InnerDataAccess.RollbackTransaction();

          throw;
        }
      }
      else
      {
        throw new Exception("User does not exist.");
      }
    }
    #endregion
  }
}
