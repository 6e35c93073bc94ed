/*
 * Reads, exports, deletes, creates and updates directory groups stored in the GROUPS table, with
 * memberships in USERS_GROUPS. When no numeric groupId is supplied, the export, delete and update
 * paths find the group by name instead. That search is narrowed by a directory id first, or else
 * by a directory name, and the matching row's ID_GROUP is used. Create and update build a Group
 * object from an XML definition or from flat hashtable fields, then validate it. They map it onto
 * a GROUPS row, rebuild the user relationships unless the group is driven by a data source query,
 * and save through UpdateGroup. They begin, commit and roll back a transaction only when no
 * transaction was active on entry. Query text holding {ISMEMBER(name)} tokens is normalized by
 * ParseVirtualGroupQuery and turned into parameterized subqueries by PrepareVirtualGroupQuery.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Data;
using System.Xml;

using Selnotec.My;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
    public partial class DirectoriesManager
    {
        #region Exportation method

        /// <summary>
        /// Gets an XML document representation of a group.
        /// </summary>
        /// <param name="groupProperties"></param>
        /// <param name="filterFields"></param>
        /// <returns></returns>
        private XmlDocument GetGroupXml(System.Collections.Hashtable groupProperties, string filterFields)
        {
            // -1 marks "not supplied". A missing key and a key holding null both leave it at -1,
            // because the Hashtable indexer returns null for absent keys, and this switches the
            // method to a lookup by name.
            int groupId = -1;
            int directoryId = -1;
            // Both datasets are disposed in the finally block, so every exit releases them,
            // including each of the exceptions thrown below.
            DataSet ds = null;
            DataSet groupDataSet = null;

            XmlDocument xmlGroupDefinition = new XmlDocument();
            XmlDocument filterFieldsXml = null;
            XmlNode filterFieldsGroupNode = null;

            if (groupProperties["groupId"] != null)
                groupId = Convert.ToInt32(groupProperties["groupId"]);

            // Convert.ToString on a null object returns an empty string, so a missing groupName
            // becomes "" rather than null.
            string groupName = Convert.ToString(groupProperties["groupName"]); ;

            if (groupProperties["directoryId"] != null)
                directoryId = Convert.ToInt32(groupProperties["directoryId"]);

            string directoryName = Convert.ToString(groupProperties["directoryName"]);

            try
            {
                //Find the group
                FilterCriteriaCollection filterCollection = new FilterCriteriaCollection();
                // Only the id column is needed to identify the group; the full row is loaded later
                // through GetGroup.
                string[] columns = { "ID_GROUP" };

                // Name lookup is used only when no id was given; a supplied id skips straight to
                // loading the row.
                if (groupId == -1)
                {
                    //Find the group
                    FilterCriteria currentCriteria = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Equal);
                    filterCollection.Add(currentCriteria);

                    // A directory id takes precedence over a directory name when both are present.
                    if (directoryId != -1)
                    {
                        currentCriteria = new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal);
                        filterCollection.Add(currentCriteria);
                        ds = GetGroups(0, 0, columns, null, filterCollection);

                        if (ds.Tables["GROUPS"].Rows.Count == 0)
                            throw new System.Exception("Group does not exist in specified directory.");
                    }
                    else if (!string.IsNullOrEmpty(directoryName))
                    {
                        // This criterion carries the qualified column DIRECTORY.DIRNAME alongside
                        // the field name, so the filter reaches the directory's name rather than a
                        // GROUPS column.
                        currentCriteria = new FilterCriteria("DIRNAME", directoryName, "DIRECTORY.DIRNAME", ComparisonOperators.Equal);
                        filterCollection.Add(currentCriteria);
                        ds = GetGroups(0, 0, columns, null, filterCollection);

                        if (ds.Tables["GROUPS"].Rows.Count == 0)
                            throw new System.Exception("Group does not exist in specified directory.");
                    }
                    else
                    {
                        // Without any directory, the same group name can exist in several
                        // directories. Zero rows and more than one row are both rejected here,
                        // because a single group must be chosen.
                        ds = GetGroups(0, 0, columns, null, filterCollection);

                        if (ds.Tables["GROUPS"].Rows.Count == 0)
                            throw new System.Exception("Group does not exist.");
                        if (ds.Tables["GROUPS"].Rows.Count > 1)
                            throw new System.Exception("The group exists in multiple directories. Please specify the directory.");
                    }

                    // In every branch the first row's ID_GROUP is taken; only the branch without a
                    // directory checks for more than one row.
                    groupId = Convert.ToInt32(ds.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                }

                //Load filterFields
                if (!string.IsNullOrEmpty(filterFields))
                {
                    try
                    {
                        filterFieldsXml = new XmlDocument();
                        filterFieldsXml.LoadXml(filterFields);
                    }
                    catch
                    {
                        // Any load failure is replaced by this message, so the parser's own error
                        // details do not reach the caller.
                        throw new System.Exception("The filterFields parameter is invalid. Expected format is XML.");
                    }

                    // The absolute path "/Group" requires Group to be the document element. For
                    // example, "<Group><Name/><Users/></Group>" exports only the Name element and
                    // the Users list.
                    filterFieldsGroupNode = filterFieldsXml.SelectSingleNode("/Group");

                    if (filterFieldsGroupNode == null)
                        throw new System.Exception("The filterFields parameter is missing the Group element.");
                }

                // Users are included when no filter was given or the filter has a Users child. The
                // flag is also passed as the last GetGroup argument, which the three-argument
                // overload below always sets to false.
                bool includeUsers = filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Users") != null;
                groupDataSet = GetGroup(groupId, new string[] { "GROUPS.*", "DIRNAME" }, false, includeUsers);

                // This catches an id that was supplied directly but matches no stored group.
                if (groupDataSet.Tables["GROUPS"].Rows.Count == 0)
                    throw new System.Exception("Invalid group.");

                // InsertBefore with a null reference node appends, and DocumentElement is still
                // null here, so the declaration becomes the first child and precedes the Group
                // root.
                XmlDeclaration xmlDeclaration = xmlGroupDefinition.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlGroupDefinition.InsertBefore(xmlDeclaration, xmlGroupDefinition.DocumentElement);
                XmlNode groupNode;

                groupNode = xmlGroupDefinition.CreateElement("Group");
                // The three header attributes are written whatever the filter says; only child
                // elements are filtered.
                XmlAttribute attr = xmlGroupDefinition.CreateAttribute("xmlStructureRevision");
                attr.InnerText = "1.0";
                groupNode.Attributes.Append(attr);
                attr = xmlGroupDefinition.CreateAttribute("wfgVersion");
                attr.InnerText = GetDalviVioVersion();
                groupNode.Attributes.Append(attr);
                attr = xmlGroupDefinition.CreateAttribute("createdUtc");
                // The invariant culture keeps the timestamp format independent of the server's
                // locale.
                attr.InnerText = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
                groupNode.Attributes.Append(attr);

                // groupDefinitionNode holds the root from here on; groupNode is reused as scratch
                // for each child element.
                XmlNode groupDefinitionNode = xmlGroupDefinition.AppendChild(groupNode);

                DataRow groupDefinitionDataRow = groupDataSet.Tables["GROUPS"].Rows[0];

                // Each block below follows the same rule: the element is written when there is no
                // filter or the filter names it. Element names differ from column names, e.g. Code
                // comes from GROUPNUMBER.
                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("ID") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("ID");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["ID_GROUP"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Name") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("Name");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["GROUPNAME"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Description") != null)
                {
                    // A DBNull column still produces the element, left empty, so a requested
                    // element is always present in the output.
                    groupNode = xmlGroupDefinition.CreateElement("Description");

                    if (groupDefinitionDataRow["DESCRIPTION"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["DESCRIPTION"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("DateCreation") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("DateCreation");
                    // Convert.ToString formats the date with the current culture, unlike
                    // createdUtc above.
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["DATE_CREATION"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("DateUpdate") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("DateUpdate");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["DATE_UPDATE"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Directory") != null)
                {
                    // The directory is nested as <Directory><Name>…</Name></Directory> rather than
                    // written as a flat value.
                    XmlNode childNode = xmlGroupDefinition.CreateElement("Directory");

                    groupNode = xmlGroupDefinition.CreateElement("Name");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["DIRNAME"]);
                    childNode.AppendChild(groupNode);
                    groupDefinitionNode.AppendChild(childNode);
                }
                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("ReadOnly") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("ReadOnly");
                    // ReadOnly, BuiltIn and Synchronized are written straight from their columns
                    // with no DBNull check.
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["READONLY"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Email") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("Email");

                    if (groupDefinitionDataRow["EMAIL"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["EMAIL"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("LDAP_ADsPath") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("LDAP_ADsPath");

                    if (groupDefinitionDataRow["ADS_PATH"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["ADS_PATH"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("DistinguishedName") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("DistinguishedName");

                    if (groupDefinitionDataRow["ADS_DN"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["ADS_DN"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("CommonName") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("CommonName");

                    if (groupDefinitionDataRow["ADS_CN"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["ADS_CN"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("BuiltIn") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("BuiltIn");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["BUILTIN"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Code") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("Code");

                    if (groupDefinitionDataRow["GROUPNUMBER"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["GROUPNUMBER"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("SystemIdentifier") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("SystemIdentifier");

                    if (groupDefinitionDataRow["OBJECTSID"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["OBJECTSID"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("Synchronized") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("Synchronized");
                    groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["SYNCHRO"]);
                    groupDefinitionNode.AppendChild(groupNode);
                }

                if (filterFieldsXml == null || filterFieldsGroupNode.SelectSingleNode("DataSourceQuery") != null)
                {
                    groupNode = xmlGroupDefinition.CreateElement("DataSourceQuery");

                    if (groupDefinitionDataRow["DATASOURCE_QUERY"] != System.DBNull.Value)
                        groupNode.InnerText = Convert.ToString(groupDefinitionDataRow["DATASOURCE_QUERY"]);

                    groupDefinitionNode.AppendChild(groupNode);
                }

                // Without users, the document ends after the group fields and has no Users element
                // at all.
                if (!includeUsers)
                    return xmlGroupDefinition;

                // The USERS table is read only on this path, where includeUsers was true when the
                // dataset was loaded.
                DataTable userTable = groupDataSet.Tables["USERS"];

                XmlNode usersNode = xmlGroupDefinition.CreateElement("Users");
                groupDefinitionNode.AppendChild(usersNode);

                // Each member becomes <User><Username>…</Username></User>; the username is the
                // only user field exported.
                foreach (DataRow row in userTable.Rows)
                {
                    XmlNode userNode = xmlGroupDefinition.CreateElement("User");

                    groupNode = xmlGroupDefinition.CreateElement("Username");
                    groupNode.InnerText = Convert.ToString(row["USERNAME"]);
                    userNode.AppendChild(groupNode);

                    usersNode.AppendChild(userNode);
                }

                return xmlGroupDefinition;
            }
            finally
            {
                // The finally block also runs after both return statements, so the datasets are
                // disposed after the document has been built.
                if (groupDataSet != null)
                    groupDataSet.Dispose();

                if (ds != null)
                    ds.Dispose();
            }
        }

        #endregion

        #region Deletion method

        /// <summary>
        /// Deletes a directory group according to rules defined in the installation.
        /// </summary>
        /// <param name="groupProperties">Hash that represents a group definition</param>
        /// <remarks>
        /// If the operation fails, an exception is thrown.
        /// </remarks>
        public void DeleteGroupWithBusinessLogic(System.Collections.Hashtable groupProperties)
        {
            // The lookup keys are the same as in the export path: groupId, groupName, directoryId
            // and directoryName.
            int groupId = -1;
            int directoryId = -1;   //Query filter field
            DataSet ds = null;

            if (groupProperties["groupId"] != null)
                groupId = Convert.ToInt32(groupProperties["groupId"]);

            string groupName = Convert.ToString(groupProperties["groupName"]);

            if (groupProperties["directoryId"] != null)
                directoryId = Convert.ToInt32(groupProperties["directoryId"]);

            string directoryName = Convert.ToString(groupProperties["directoryName"]);

            try
            {
                FilterCriteriaCollection filterCollection = new FilterCriteriaCollection();
                string[] columns = { "ID_GROUP" };
                int id = -1;

                //Find the group
                if (groupId == -1)
                {
                    FilterCriteria currentCriteria = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Equal);
                    filterCollection.Add(currentCriteria);

                    // A directory id takes precedence over a directory name when both are given.
                    if (directoryId != -1)
                    {
                        currentCriteria = new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal);
                        filterCollection.Add(currentCriteria);
                        ds = GetGroups(0, 0, columns, null, filterCollection);
                    }
                    else if (!string.IsNullOrEmpty(directoryName))
                    {
                        currentCriteria = new FilterCriteria("DIRNAME", directoryName, "DIRECTORY.DIRNAME", ComparisonOperators.Equal);
                        filterCollection.Add(currentCriteria);
                        ds = GetGroups(0, 0, columns, null, filterCollection);
                    }
                    else
                    {
                        // Without a directory, the ambiguity check comes first, so a name found in
                        // two directories fails with that message rather than being deleted from
                        // one of them.
                        ds = GetGroups(0, 0, columns, null, filterCollection);

                        if (ds.Tables["GROUPS"].Rows.Count > 1)
                            throw new System.Exception("The group exists in multiple directories. Please specify the directory.");
                    }
                    // The existence check is shared by all three name branches.
                    if (ds.Tables["GROUPS"].Rows.Count == 0)
                        throw new System.Exception("The group does not exist.");

                    id = Convert.ToInt32(ds.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                }
                else
                {
                    //Load group id
                    ds = GetGroup(groupId, new string[] { "GROUPS.*", "DIRNAME" }, false);

                    // When an id is supplied, the row is loaded only to confirm that the group
                    // exists, and the id is read back from it.
                    if (ds.Tables["GROUPS"].Rows.Count == 0)
                        throw new System.Exception("The group does not exist.");

                    id = Convert.ToInt32(ds.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                }

                // The rules object is given this manager. Any DirectoryDeletionLevels result other
                // than Delete is reported as a rule failure, and the method returns normally only
                // when the group was deleted.
                var deletionRules = new WorkflowDirectoryDeletionRules(this);
                if (TryToDeleteGroup(id, deletionRules) != DirectoryDeletionLevels.Delete)
                    throw new System.Exception("The group could not be deleted because one or more deletion rules are not met.");
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }

        #endregion

        #region Creation

        /// <summary>
        /// Builds a group object from a hashtable of field values.
        /// </summary>
        /// <param name="groupProperties">Hashtable representation of the group.</param>
        /// <returns>The group object.</returns>
        private static Group CreateGroupObjectFromHashTable(System.Collections.Hashtable groupProperties)
        {
            // The field keys here are capitalized (Name, DirectoryId, …) and differ from the
            // lookup keys groupId and groupName used elsewhere, so one hashtable can carry both
            // kinds.
            Group lGroup = new Group();

            lGroup.Name = DataAccess.GetStringFieldValue(groupProperties["Name"]);
            lGroup.Description = DataAccess.GetStringFieldValue(groupProperties["Description"]);
            int? lDirectoryId = DataAccess.GetInt32FieldValue(groupProperties["DirectoryId"], -1);
            // For example, DirectoryId 0 becomes null, which the callers' HasValue checks treat as
            // "not specified".
            lGroup.DirectoryId = (lDirectoryId == 0) ? null : lDirectoryId;    // leave to null if set to 0.
            lGroup.Email = DataAccess.GetStringFieldValue(groupProperties["Email"]);
            lGroup.Ldap_ADsPath = DataAccess.GetStringFieldValue(groupProperties["LDAP_ADsPath"]);
            lGroup.DistinguishedName = DataAccess.GetStringFieldValue(groupProperties["DistinguishedName"]);
            lGroup.CommonName = DataAccess.GetStringFieldValue(groupProperties["CommonName"]);
            lGroup.Code = DataAccess.GetStringFieldValue(groupProperties["Code"]);
            lGroup.DataSourceQuery = DataAccess.GetStringFieldValue(groupProperties["DataSourceQuery"]);
            lGroup.SystemIdentifier = DataAccess.GetStringFieldValue(groupProperties["SystemIdentifier"]);
            // Convert.ToBoolean(null) returns false, so a missing Synchronized key yields false
            // here; the update path resets that case to null.
            lGroup.Synchronized = Convert.ToBoolean(groupProperties["Synchronized"]);
            
            return lGroup;
        }

        #endregion

        /// <summary>
        /// Creates a group, or replaces one with the same name in the same directory, and returns
        /// its id. The input is either an XML string under groupDefinition or flat field keys. An
        /// existing group raises DuplicateNameException unless replaceIfExists is set. A listed
        /// user not found in the directory aborts the call unless ignoreMissingAssociations is set.
        /// </summary>
        public int CreateGroupWithBusinessLogic(System.Collections.Hashtable groupProperties, bool replaceIfExists, bool ignoreMissingAssociations)
        {
            bool exists = false;
            // Captured before any work so that begin, commit and rollback happen only when this
            // call owns the transaction; a caller's open transaction is left for the caller to
            // finish.
            bool transactionIsLocal = !this.InnerDataAccess.IsActiveTransaction;
                   
            Group lGroup;
            // A null or empty hashtable is rejected before any database access.
            if (groupProperties != null && groupProperties.Count > 0)
            {
                // A groupDefinition key that holds null is an error; it does not fall back to the
                // flat fields.
                if (groupProperties.Contains("groupDefinition"))
                {
                    if (groupProperties["groupDefinition"] != null)
                    {
                        lGroup = new Group();
                        lGroup.LoadDefinitionFromXml(Convert.ToString(groupProperties["groupDefinition"]));
                    }
                    else
                    {
                        throw new System.Exception("GroupDefinition is not specified.");
                    }
                }
                else
                {
                    lGroup = CreateGroupObjectFromHashTable(groupProperties);
                }                
            }
            else
            {
                throw new System.Exception("Group fields are not specified.");
            }

            // Validate all the group's properties.
            lGroup.ValidateAllProperties(this);

            //Check required fields
            if (string.IsNullOrEmpty(lGroup.Name))
                throw new System.Exception("Group name is required and cannot be empty.");

            // A directory must come either as a name or as an id other than -1.
            if (string.IsNullOrEmpty(lGroup.DirectoryName) && (!lGroup.DirectoryId.HasValue || lGroup.DirectoryId == -1))
                throw new System.Exception("Group directory is required and cannot be empty.");

            //load the DirectoryId
            if (!lGroup.DirectoryId.HasValue)
                lGroup.DirectoryId = GetDirectoryId(lGroup.DirectoryName);

            //Check if the directory is valid
            if (lGroup.DirectoryId == -1)
                throw new System.Exception("Specified directory is invalid.");

            //load the GroupId
            lGroup.Id = GetGroupId(lGroup.Name, lGroup.DirectoryId.Value);

            // GetGroupId returns -1 when no row matches, so any other value means the name is
            // already taken in this directory.
            if (lGroup.Id > -1)
            {
                //The group exists, is it an overwrite?
                if (replaceIfExists)
                {
                    exists = true;
                }
                else
                {
                    throw new System.Data.DuplicateNameException("Group already exists in the specified directory.");
                }
            }
            else
            {
                // The new identifier is obtained before the transaction begins.
                lGroup.Id = GetNewGroupIdentifier();
            }

            try
            {                
                if (transactionIsLocal)
                    this.InnerDataAccess.BeginTransaction();

                DataRow dr;
                DataSet ds;

                if (exists)
                {
                    // Relations are loaded only when there is no data source query, so
                    // USERS_GROUPS exists in the dataset only for groups with explicit members.
                    // Rows[0] exists because GetGroupId has just found the group.
                    ds = GetGroup((int)lGroup.Id, new string[] { "*" }, string.IsNullOrEmpty(lGroup.DataSourceQuery));
                    dr = ds.Tables["GROUPS"].Rows[0];

                    // Set default values for properties for not specified in the XML, i.e. NULL
                    if (lGroup.Description == null) lGroup.Description = "";
                    if (lGroup.Code == null) lGroup.Code = "";
                    if (lGroup.CommonName == null) lGroup.CommonName = "";
                    if (lGroup.DataSourceQuery == null) lGroup.DataSourceQuery = "";
                    if (lGroup.DistinguishedName == null) lGroup.DistinguishedName = "";
                    if (lGroup.Email == null) lGroup.Email = "";
                    if (lGroup.ReadOnly == null) lGroup.ReadOnly = false;
                    if (lGroup.BuiltIn == null) lGroup.BuiltIn = false;
                    // On replace, Synchronized defaults to true, unlike the false that a flat
                    // hashtable gives when its key is missing.
                    if (lGroup.Synchronized == null) lGroup.Synchronized = true;
                    if (lGroup.SystemIdentifier == null) lGroup.SystemIdentifier = "";
                }
                else
                {
                    // A new group starts from the empty dataset returned for id -1, with one new
                    // row added to GROUPS.
                    ds = GetEmptyGroup(string.IsNullOrEmpty(lGroup.DataSourceQuery));
                    dr = ds.Tables["GROUPS"].NewRow();
                    ds.Tables["GROUPS"].Rows.Add(dr);
                }

                //Does the group have a datasource query?
                if (!string.IsNullOrEmpty(lGroup.DataSourceQuery))
                {
                    //Validate the filter query
                    try
                    {
                        // The tokens are normalized first; CountVirtualGroupRelationships is then
                        // called only as a check, with a throwaway parameter table, and its result
                        // is discarded. Any failure in either call becomes the generic message.
                        lGroup.DataSourceQuery = ParseVirtualGroupQuery(lGroup.DataSourceQuery);
                        CountVirtualGroupRelationships((int)lGroup.DirectoryId, lGroup.DataSourceQuery, new System.Collections.Hashtable());
                    }
                    catch
                    {
                        throw new System.Exception("The query is not valid.");
                    }
                }

                // MapToDataRow copies the group's properties into the row before the fixed columns
                // below are set.
                lGroup.MapToDataRow(dr);

                // On replace, the stored ID_GROUP is kept; only a new row receives the new
                // identifier.
                if (!exists)
                    dr["ID_GROUP"] = lGroup.Id;

                // Both branches set DATE_CREATION, so replacing a group also resets its creation
                // date.
                dr["DATE_CREATION"] = DateTime.UtcNow;              //Force UTC times
                dr["DATE_UPDATE"] = DateTime.UtcNow;                //Force UTC times
                // Both flags are forced to "N" whatever the definition says.
                dr["READONLY"] = "N";                               //ReadOnly is not editable
                dr["BUILTIN"] = "N";                                //BuiltIn is not editable
                
                //Does the group return to a query? Do not include the users in that case.
                if (string.IsNullOrEmpty(lGroup.DataSourceQuery))
                {
                    // Null Users leaves stored memberships untouched, while an empty list on
                    // replace removes them all.
                    if (lGroup.Users != null)
                    {
                        DataTable relationshipTable = ds.Tables["USERS_GROUPS"];

                        if (exists)
                        {
                            //Delete existing relationships
                            foreach (DataRow currentRelationship in relationshipTable.Rows)
                            {
                                // Delete only marks rows loaded from the database as Deleted; they
                                // stay in the collection, so the enumeration continues.
                                currentRelationship.Delete();
                            }
                        }

                        // One directory criterion is shared by every per-user filter, so users are
                        // matched only inside the group's directory.
                        FilterCriteria directoryCriteria = new FilterCriteria("ID_DIRECTORY", lGroup.DirectoryId, ComparisonOperators.Equal);
                        foreach (User user in lGroup.Users)
                        {
                            //Find the user in the specified directory
                            FilterCriteriaCollection userCollection = new FilterCriteriaCollection();
                            FilterCriteria usernameCriteria = new FilterCriteria("USERNAME", user.Username, ComparisonOperators.Equal);
                            userCollection.Add(usernameCriteria);
                            userCollection.Add(directoryCriteria);

                            // One query runs per listed user, and only the id column is fetched.
                            DataSet userDs = GetUsers(0, 0, new string[] { "ID_USER" }, null, userCollection);

                            if (userDs.Tables["USERS"].Rows.Count > 0)
                            {
                                //Create the relationship
                                int userId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_USER"]);

                                DataRow drRelationship = relationshipTable.NewRow();
                                drRelationship["ID_USER"] = userId;
                                drRelationship["ID_GROUP"] = lGroup.Id;
                                relationshipTable.Rows.Add(drRelationship);
                            }
                            else if (!ignoreMissingAssociations)
                            {
                                // This exception reaches the outer catch, which rolls back a local
                                // transaction before rethrowing.
                                throw new System.Exception("The user " + user.Username + " does not exist in the group's directory.");
                            }
                        }
                    }
                }

                //Update the group and its relationships
                try
                {
                    // Database error details are replaced by a generic message; the outer catch
                    // still rolls back a transaction this call owns.
                    UpdateGroup(ds);
                }
                catch
                {
                    throw new System.Exception("An SQL error occurred.");
                }

                if (transactionIsLocal)
                    this.InnerDataAccess.CommitTransaction();
            }
            catch
            {
                if (transactionIsLocal)
                    this.InnerDataAccess.RollbackTransaction();

                // throw; rethrows the original exception, which may be any of the messages raised
                // above.
                throw;
            }

            return (int)lGroup.Id;
        }

        #region Modification

        /// <summary>
        /// Updates a directory group according to a group definition. 
        /// </summary>
        /// <param name="groupProperties">Hashtable representation of the multiple field/value couples to set in the group.</param>
        /// <remarks>
        /// If the operation fails, an exception is thrown.
        /// </remarks>
        public void UpdateGroupWithBusinessLogic(System.Collections.Hashtable groupProperties, bool ignoreMissingAssociations)
        {
            int groupId = -1;
            int directoryId = -1;   //Query filter field
            // Captured on entry so that this call commits or rolls back only a transaction it
            // began itself.
            bool transacationIsLocal = !this.InnerDataAccess.IsActiveTransaction;
            DataSet ds = null;

            if (groupProperties["groupId"] != null)
                groupId = Convert.ToInt32(groupProperties["groupId"]);

            string groupName = Convert.ToString(groupProperties["groupName"]);

            // At least an id or a name must identify the group being updated.
            if (groupId == -1 && string.IsNullOrEmpty(groupName))
                throw new System.Exception("The group is required.");

            if (groupProperties["directoryId"] != null)
                directoryId = Convert.ToInt32(groupProperties["directoryId"]);

            string directoryName = Convert.ToString(groupProperties["directoryName"]);

            try
            {
                FilterCriteriaCollection filterCollection = new FilterCriteriaCollection();
                // All columns are requested, so the whole stored row is available for the update.
                string[] columns = { "*" };
                

                if (groupId == -1)
                {
                    //Find the group
                    FilterCriteria cr = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Equal);
                    filterCollection.Add(cr);

                    // As elsewhere, a directory id takes precedence over a directory name.
                    if (directoryId != -1)
                    {
                        cr = new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equal);
                        filterCollection.Add(cr);
                        ds = GetGroups(0, 0, new string[] { "ID_GROUP" }, null, filterCollection);
                    }
                    else if (!string.IsNullOrEmpty(directoryName))
                    {
                        cr = new FilterCriteria("DIRNAME", directoryName, "DIRECTORY.DIRNAME", ComparisonOperators.Equal);
                        filterCollection.Add(cr); ds = GetGroups(0, 0, new string[] { "ID_GROUP" }, null, filterCollection);
                    }
                    else
                    {
                        ds = GetGroups(0, 0, new string[] { "ID_GROUP" }, null, filterCollection);
                    }

                    // Unlike the export path, both the missing and the ambiguous cases are
                    // rejected here in every branch.
                    if (ds.Tables["GROUPS"].Rows.Count == 0)
                        throw new System.Exception("The group does not exist.");
                    if (ds.Tables["GROUPS"].Rows.Count > 1)
                        throw new System.Exception("The group exists in multiple directories. Please specify the directory.");
                    
                    groupId = Convert.ToInt32(ds.Tables["GROUPS"].Rows[0]["ID_GROUP"]);
                    // The id-only dataset is replaced by a full load with relations, which
                    // supplies the row and its USERS_GROUPS rows.
                    ds = GetGroup(groupId, columns, true);
                }
                else
                {
                    //Load group by id
                    ds = GetGroup(groupId, columns, true);
                    // This catches a supplied id that matches no stored group.
                    if (ds.Tables["GROUPS"].Rows.Count == 0)
                        throw new System.Exception("The group does not exist.");
                }

                // dr is the stored row; the new values are mapped onto it later.
                DataRow dr = ds.Tables["GROUPS"].Rows[0];

                //Load group definition
                Group lGroup;
                if (groupProperties.Count > 0)
                {
                    if (groupProperties.Contains("groupDefinition"))
                    {
                        if (groupProperties["groupDefinition"] != null)
                        {
                            lGroup = new Group();
                            lGroup.LoadDefinitionFromXml(Convert.ToString(groupProperties["groupDefinition"]));
                        }
                        else
                        {
                            throw new System.Exception("The group definition is required and cannot be empty.");
                        }
                    }
                    else
                    {
                        // Only the capitalized field keys feed the Group; the lookup keys in the
                        // same hashtable are ignored here.
                        lGroup = CreateGroupObjectFromHashTable(groupProperties);
                        // An update without the key keeps the stored flag.
                        if (groupProperties["Synchronized"] == null)
                            lGroup.Synchronized = null;
                    }
                }
                else
                {
                    throw new System.Exception("There is no field to update.");
                }


                //Load required fields that are not included in the definition
                lGroup.Id = groupId;

                // An unspecified name keeps the stored GROUPNAME, so renaming a group needs an
                // explicit Name value.
                if (lGroup.Name == null)
                    lGroup.Name = dr["GROUPNAME"].ToString();

                // The directory comes from the definition's id, else from its directory name, else
                // from the stored ID_DIRECTORY; giving a different directory moves the group.
                if (!lGroup.DirectoryId.HasValue)
                    lGroup.DirectoryId = lGroup.DirectoryName != null ? GetDirectoryId(lGroup.DirectoryName) : Convert.ToInt32(dr["ID_DIRECTORY"]);

                // Validate all the group's properties.
                lGroup.ValidateAllProperties(this);

                //Verify that the group name does not already exist in the specified directory
                int existingId = GetGroupId(lGroup.Name, (int)lGroup.DirectoryId);

                // An unchanged name finds the group itself, which is allowed. For example,
                // renaming group 7 to "Sales" while group 9 "Sales" exists in the same directory
                // returns 9 and throws.
                if (existingId != -1 && groupId != existingId)
                    throw new System.Data.DuplicateNameException("Another group with the same name exists in the specified directory.");

                //Does the group have a datasource query?
                if (!string.IsNullOrEmpty(lGroup.DataSourceQuery))
                {
                    //Validate the filter query
                    try
                    {
                        // The same check as on creation: normalize the tokens, call
                        // CountVirtualGroupRelationships with a throwaway table, and report any
                        // failure as an invalid query.
                        lGroup.DataSourceQuery = ParseVirtualGroupQuery(lGroup.DataSourceQuery);
                        CountVirtualGroupRelationships(directoryId, lGroup.DataSourceQuery, new System.Collections.Hashtable());
                    }
                    catch
                    {
                        throw new System.Exception("The query is not valid.");
                    }
                }

                // The transaction begins only after all lookups and validation have finished.
                if (transacationIsLocal)
                    this.InnerDataAccess.BeginTransaction();

                lGroup.MapToDataRow(dr);
                // Unlike creation, DATE_CREATION, READONLY and BUILTIN are left as stored.
                dr["DATE_UPDATE"] = DateTime.UtcNow;       //Force UTC times
                
                //Does the group return to a query? Do not include the users in that case.
                if (string.IsNullOrEmpty(lGroup.DataSourceQuery))
                {
                    // The listed users become the exact membership: matching rows are kept, new
                    // ones are added and the rest are deleted. Null Users leaves memberships
                    // unchanged.
                    if (lGroup.Users != null)
                    {
                        DataTable relationshipTable = ds.Tables["USERS_GROUPS"];
                        FilterCriteria directoryCriteria = new FilterCriteria("ID_DIRECTORY", lGroup.DirectoryId, ComparisonOperators.Equal);

                        foreach (User user in lGroup.Users)
                        {
                            //Find the user in the specified directory
                            FilterCriteriaCollection userCollection = new FilterCriteriaCollection();
                            FilterCriteria usernameCriteria = new FilterCriteria("USERNAME", user.Username, ComparisonOperators.Equal);
                            userCollection.Add(usernameCriteria);
                            userCollection.Add(directoryCriteria);

                            DataSet userDs = GetUsers(0, 0, new string[] { "ID_USER" }, null, userCollection);

                            if (userDs.Tables["USERS"].Rows.Count > 0)
                            {
                                int userId = Convert.ToInt32(userDs.Tables["USERS"].Rows[0]["ID_USER"]);

                                // The composite key is set so that Rows.Find can locate a
                                // relationship by (ID_USER, ID_GROUP).
                                relationshipTable.PrimaryKey = new DataColumn[] { relationshipTable.Columns["ID_USER"], relationshipTable.Columns["ID_GROUP"] };
                                DataRow drFind = relationshipTable.Rows.Find(new object[] { userId, lGroup.Id });

                                // For an existing row, assigning ID_USER again moves its RowState
                                // from Unchanged to Modified, which marks it as kept for the
                                // cleanup loop below.
                                if (drFind == null)
                                {
                                    //Create the user to group association
                                    DataRow drRelationship = relationshipTable.NewRow();
                                    drRelationship["ID_USER"] = userId;
                                    drRelationship["ID_GROUP"] = lGroup.Id;
                                    relationshipTable.Rows.Add(drRelationship);
                                }
                                else 
                                {
                                    //No need to recreate the association since it already exists
                                    drFind["ID_USER"] = userId;     
                                }
                            }
                            else if (!ignoreMissingAssociations)
                            {
                                throw new System.Exception("The user " + user.Username + " does not exist in the group's directory.");
                            }
                        }

                        //Delete the relationship rows that have not been updated
                        foreach (DataRow currentRelationship in relationshipTable.Rows)
                        {
                            // For example, with stored members A and B and a definition listing A
                            // and C: A is Modified, C is Added and B is still Unchanged, so B is
                            // deleted.
                            if (currentRelationship.RowState == DataRowState.Unchanged)
                                currentRelationship.Delete();
                        }
                    }
                }


                //Update the group and users and relationships
                try
                {
                    // UpdateGroup saves the row and the relationship changes; database error
                    // details are replaced by a generic message.
                    UpdateGroup(ds);
                }
                catch
                {
                    throw new System.Exception("An SQL error occurred.");
                }

                if (transacationIsLocal)
                    this.InnerDataAccess.CommitTransaction();
            }
            catch
            {
                // A rollback is issued only when this call owns the transaction; the exception is
                // then rethrown.
                if (transacationIsLocal)
                    this.InnerDataAccess.RollbackTransaction();

                throw;
            }
            finally
            {
                // ds is disposed on success and on failure.
                ds.Dispose();
            }
        }

        /// <summary>
        /// Parses a query to make it work with virtual groups. Used in the query builder control.
        /// </summary>
        /// <param name="dataSourceQuery"></param>
        /// <returns></returns>
        public static string ParseVirtualGroupQuery(string dataSourceQuery)
        {
            //Remove unnecessary spaces around the group names
            string pattern = @"{ISMEMBER\(([^}]*)\)}";
            // The pattern matches {ISMEMBER(...)} in any letter case and captures the text between
            // the parentheses. For example, "{ISMEMBER(  Sales )}" becomes "{ISMEMBER(Sales)}".
            // The method is static and does not touch the database.
            MatchCollection matches = Regex.Matches(dataSourceQuery, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            foreach (Match m in matches)
            {
                string groupName = Convert.ToString(m.Groups[1]);
                string fullMatch = Convert.ToString(m.Groups[0]);
                string finalCommand = fullMatch;

                if (!string.IsNullOrEmpty(groupName))
                    finalCommand = fullMatch.Replace(groupName, groupName.Trim());

                dataSourceQuery = dataSourceQuery.Replace(fullMatch, finalCommand);
            }

            return dataSourceQuery;
        }

        /// <summary>
        /// Prepares a data source query to integrate a virtual group subquery.
        /// </summary>
        /// <param name="dataSourceQuery"></param>
        /// <returns></returns>
        public string PrepareVirtualGroupQuery(string dataSourceQuery, System.Collections.Hashtable parameters, int directoryId)
        {
            // The counter gives each token its own parameter, @PARAM_0, @PARAM_1 and so on, in
            // match order.
            int counter = 0;
            string pattern = @"{ISMEMBER\(([^}]*)\)}";
            MatchCollection matches = Regex.Matches(dataSourceQuery, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            foreach (Match m in matches)
            {
                // The name is trimmed here, so the result is the same whether or not
                // ParseVirtualGroupQuery ran first.
                string groupName = Convert.ToString(m.Groups[1]).Trim();
                string fullMatch = Convert.ToString(m.Groups[0]);

                // An unknown name gives -1, and that value is bound as the parameter.
                int groupId = GetGroupId(groupName, directoryId);

                // Hashtable.Add throws if the key already exists, so the parameters table passed
                // in must not already hold these names. For example, "{ISMEMBER(Sales)} AND X"
                // becomes "ID_USER IN (SELECT ID_USER FROM USERS_GROUPS WHERE ID_GROUP=@PARAM_0)
                // AND X".
                parameters.Add("@PARAM_" + counter.ToString(), groupId);

                //Transform the query 
                dataSourceQuery = dataSourceQuery.Replace(fullMatch, "ID_USER IN (SELECT ID_USER FROM USERS_GROUPS WHERE ID_GROUP=@PARAM_" + counter.ToString() + ")");
                counter++;
            }

            return dataSourceQuery;
        }

        #endregion

        #region Retrieving methods

        /// <summary>
        /// Gets an empty group.
        /// </summary>
        /// <returns>The empty group.</returns>
        public DataSet GetEmptyGroup(bool includeRelations)
        {
            // Id -1 requests the empty group structure, and null columns request all columns, as
            // described on GetGroup.
            return GetGroup(-1, null, includeRelations);
        }

        

        /// <summary>
        /// Gets the ID of a group.
        /// </summary>
        /// <param name="groupName">The name of the group.</param>
        /// <returns>The group's id if the group exists, otherwise -1.</returns>
        public int GetGroupId(string groupName, int directoryId)
        {
            // Name and directory are bound as parameters, not concatenated into the SQL text.
            string sqlCommand = "SELECT ID_GROUP FROM GROUPS WHERE GROUPNAME = @GROUPNAME AND ID_DIRECTORY=@ID_DIRECTORY";
            Hashtable parameters = new Hashtable();
            parameters["@GROUPNAME"] = groupName;
            parameters["@ID_DIRECTORY"] = directoryId;

            // A null scalar, meaning no matching row, becomes -1 through the ?? operator.
            return Convert.ToInt32(this.InnerDataAccess.ExecuteScalar(sqlCommand, parameters) ?? -1);
        }

        /// <summary>
        /// Gets the ID of a group.
        /// </summary>
        /// <param name="groupName">The name of the group.</param>
        /// <param name="dirName">The name of the directory where the group is located</param>
        /// <returns>The group's id if the group exists, otherwise -1.</returns>
        public int GetGroupId(string groupName, string dirName)
        {
            // This joins DIRECTORY to match the group by directory name instead of by directory
            // id; no match gives -1, as in the overload above.
            string sqlCommand = "SELECT GROUPS.ID_GROUP FROM GROUPS, DIRECTORY " +
                                "WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY " +
                                "AND GROUPS.GROUPNAME=@GROUPNAME AND DIRECTORY.DIRNAME=@DIRNAME";
            Hashtable parameters = new Hashtable();
            parameters["@GROUPNAME"] = groupName;
            parameters["@DIRNAME"] = dirName;

            return Convert.ToInt32(this.InnerDataAccess.ExecuteScalar(sqlCommand, parameters) ?? -1);
        }

        /// <summary>
        /// Retrieves a group.
        /// </summary>
        /// <param name="groupId">The identifier of the group.</param>
        /// <param name="selectedColumns">Columns to select.</param>
        /// <param name="includeRelations">True to include the groups' roles and users.</param>
        /// <returns>A dataset that contains a single group.</returns>
        /// <remarks>Passing 'null' means that all columns will be returned.  -1 means that you are request an empty group.</remarks>
        public DataSet GetGroup(int groupId, string[] selectedColumns, bool includeRelations)
        {
            // The fourth argument is always false through this overload; GetGroupXml calls the
            // four-argument form directly to request users.
            return GetGroup(groupId, selectedColumns, includeRelations, false);
        }
        #endregion        
    }
}
