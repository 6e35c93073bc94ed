/*
 * Holds the group and user definitions that DirectoriesManager works with, plus a private list of
 * minimal users. Definitions are filled from XML or by constructors. They are then validated
 * through DirectoriesManager lookups, which also fill in a missing id from a name or a name from
 * an id. Groups are finally copied into a DataRow. A null property means "not supplied":
 * validation skips it, and MapToDataRow leaves its column untouched, while an empty string is
 * written as DBNull. For users, ValidateDirectory must run before ValidateAndEncryptPassword
 * because it sets DirectoryPasswordSkip, which the directory setters clear again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Security;

namespace Selnotec.Workflow.Directories
{
    public partial class DirectoriesManager
    {
        #region Group

        public partial class Group
        {
            /// <summary>
            /// Sets only the name and the directory name. DirectoryId stays null until
            /// ValidateDirectory looks it up by name, and MapToDataRow writes ID_DIRECTORY only
            /// once it has a value.
            /// </summary>
            public Group(string groupName, string dirName)
            {
                this.Name = groupName;
                this.DirectoryName = dirName;
            }
            #region LoadDefinitionFromXml

            /// <summary>
            /// Parses the text and hands the root Group element to the node overload. Any parse
            /// error is replaced by a generic exception with a fixed message, so the parser's own
            /// message and position are not passed on.
            /// </summary>
            public void LoadDefinitionFromXml(string xml)
            {
                XmlDocument document;
                try
                {
                    document = new XmlDocument();
                    document.LoadXml(xml);
                }
                catch
                {
                    throw new Exception("The group definition is invalid. Expected format is XML.");
                }
                // This is an absolute path, so a document whose root is not Group yields null
                // here, and the node overload turns that into an exception.
                XmlNode nodeGroup = document.SelectSingleNode("/Group");
                LoadDefinitionFromXml(nodeGroup);
            }

            /// <summary>
            /// Overwrites every scalar property from the matching child element of the given node.
            /// Directory name and id come from a nested Directory element and keep their earlier
            /// values when that element is absent.
            /// </summary>
            public void LoadDefinitionFromXml(XmlNode nodeGroup)
            {
                if (nodeGroup == null)
                {
                    throw new Exception("The user definition is missing the Group element.");
                }
                this.Id = XmlHelper.GetNullableIntValue(nodeGroup, "ID");
                this.Name = XmlHelper.GetStringValue(nodeGroup, "Name");
                XmlNode nodeDirectory = nodeGroup.SelectSingleNode("Directory");
                if (nodeDirectory != null)
                {
                    this.DirectoryName = XmlHelper.GetStringValue(nodeDirectory, "Name");
                    this.DirectoryId = XmlHelper.GetNullableIntValue(nodeDirectory, "ID");
                }
                this.Description = XmlHelper.GetStringValue(nodeGroup, "Description");
                this.ReadOnly = XmlHelper.GetNullableBoolValue(nodeGroup, "ReadOnly");
                this.Email = XmlHelper.GetStringValue(nodeGroup, "Email");
                this.Ldap_ADsPath = XmlHelper.GetStringValue(nodeGroup, "LDAP_ADsPath");
                this.DistinguishedName = XmlHelper.GetStringValue(nodeGroup, "DistinguishedName");
                this.CommonName = XmlHelper.GetStringValue(nodeGroup, "CommonName");
                this.BuiltIn = XmlHelper.GetNullableBoolValue(nodeGroup, "BuiltIn");
                this.Code = XmlHelper.GetStringValue(nodeGroup, "Code");
                this.SystemIdentifier = XmlHelper.GetStringValue(nodeGroup, "SystemIdentifier");
                this.Synchronized = XmlHelper.GetNullableBoolValue(nodeGroup, "Synchronized");
                this.DataSourceQuery = XmlHelper.GetStringValue(nodeGroup, "DataSourceQuery");
                // Users is replaced only when at least one Users/User element exists; with none,
                // Users keeps whatever it held before. Each member carries only ID and Username,
                // so its other properties stay unset.
                XmlNodeList nodeUsers = nodeGroup.SelectNodes("Users/User");
                if ((nodeUsers != null) && (nodeUsers.Count > 0))
                {
                    // The array is sized from the node count and filled in document order through
                    // the running index.
                    this.Users = new User[nodeUsers.Count];
                    int i = 0;
                    foreach (XmlNode nodeUser in nodeUsers)
                    {
                        User user = new User();
                        user.Id = XmlHelper.GetNullableIntValue(nodeUser, "ID");
                        user.Username = XmlHelper.GetStringValue(nodeUser, "Username");
                        this.Users[i] = user;
                        i++;
                    }
                }
            }

            #endregion

            #region MapToDataRow

            /// <summary>
            /// Copies the group into a table row with a three-way rule for text columns: null
            /// leaves the column unchanged, an empty string writes DBNull, and any other value is
            /// written as is. For example, Description null keeps the stored description, "" clears
            /// it and "Sales" stores "Sales". Id, ReadOnly, BuiltIn and Users are not mapped. The
            /// row must have every column that receives a value, since the DataRow indexer throws
            /// for an unknown column name.
            /// </summary>
            public void MapToDataRow(DataRow row)
            {
                // When only a directory name was given, DirectoryId is filled by
                // ValidateDirectory, so validating first lets this column be set.
                if (this.DirectoryId.HasValue)
                {
                    row["ID_DIRECTORY"] = this.DirectoryId;
                }
                // Unlike the other text fields, an empty name is written as an empty string rather
                // than DBNull. ValidateAllProperties rejects a blank name beforehand.
                if (this.Name != null)
                {
                    row["GROUPNAME"] = this.Name;
                }
                if (this.Description != null)
                {
                    if (this.Description == string.Empty)
                    {
                        row["DESCRIPTION"] = DBNull.Value;
                    }
                    else
                    {
                        row["DESCRIPTION"] = this.Description;
                    }
                }
                if (this.Email != null)
                {
                    if (this.Email == string.Empty)
                    {
                        row["EMAIL"] = DBNull.Value;
                    }
                    else
                    {
                        row["EMAIL"] = this.Email;
                    }
                }
                if (this.Ldap_ADsPath != null)
                {
                    if (this.Ldap_ADsPath == string.Empty)
                    {
                        row["ADS_PATH"] = DBNull.Value;
                    }
                    else
                    {
                        row["ADS_PATH"] = this.Ldap_ADsPath;
                    }
                }
                if (this.DistinguishedName != null)
                {
                    if (this.DistinguishedName == string.Empty)
                    {
                        row["ADS_DN"] = DBNull.Value;
                    }
                    else
                    {
                        row["ADS_DN"] = this.DistinguishedName;
                    }
                }
                if (this.CommonName != null)
                {
                    if (this.CommonName == string.Empty)
                    {
                        row["ADS_CN"] = DBNull.Value;
                    }
                    else
                    {
                        row["ADS_CN"] = this.CommonName;
                    }
                }
                if (this.Code != null)
                {
                    if (this.Code == string.Empty)
                    {
                        row["GROUPNUMBER"] = DBNull.Value;
                    }
                    else
                    {
                        row["GROUPNUMBER"] = this.Code;
                    }
                }
                if (this.SystemIdentifier != null)
                {
                    if (this.SystemIdentifier == string.Empty)
                    {
                        row["OBJECTSID"] = DBNull.Value;
                    }
                    else
                    {
                        row["OBJECTSID"] = this.SystemIdentifier;
                    }
                }
                if (this.Synchronized.HasValue)
                {
                    // The nullable flag is stored as "Y" or "N"; a null Synchronized leaves the
                    // column unchanged.
                    row["SYNCHRO"] = (this.Synchronized.Value ? "Y" : "N");
                }
                if (this.DataSourceQuery != null)
                {
                    if (this.DataSourceQuery == string.Empty)
                    {
                        row["DATASOURCE_QUERY"] = DBNull.Value;
                    }
                    else
                    {
                        row["DATASOURCE_QUERY"] = this.DataSourceQuery;
                    }
                }
            }

            #endregion

            #region Fields

            public int? Id { get; set; }

            public string Name { get; set; }

            public string DirectoryName { get; set; }

            public int? DirectoryId { get; set; }

            public string Description { get; set; }

            public bool? ReadOnly { get; set; }

            public string Email { get; set; }

            public string Ldap_ADsPath { get; set; }

            public string DistinguishedName { get; set; }

            public string CommonName { get; set; }

            public bool? BuiltIn { get; set; }

            public string Code { get; set; }

            public string SystemIdentifier { get; set; }

            public bool? Synchronized { get; set; }

            /// <summary>
            /// Checked by ValidateDataSourceQuery only when non-empty, and written to
            /// DATASOURCE_QUERY with the same null and empty rule as the other text fields.
            /// </summary>
            public string DataSourceQuery { get; set; }

            /// <summary>
            /// Members loaded from XML carry only Id and Username.
            /// </summary>
            public User[] Users { get; set; }

            #endregion

            #region ValidateAllProperties

            /// <summary>
            /// Runs only the checks whose property was supplied. Null skips a check, and for Email
            /// and DataSourceQuery so does an empty string. ValidateDirectory may fill in the
            /// missing directory id or name, so this should run before MapToDataRow. Example:
            /// DirectoryName "" with DirectoryId null still calls ValidateDirectory, which throws
            /// "Invalid directory."
            /// </summary>
            public void ValidateAllProperties(DirectoriesManager dirMan)
            {
                if (this.Name != null)
                {
                    this.ValidateName();
                }
                if (!string.IsNullOrEmpty(this.Email))
                {
                    this.ValidateEmail();
                }
                if ((this.DirectoryName != null) || this.DirectoryId.HasValue)
                {
                    this.ValidateDirectory(dirMan);
                }
                if (!string.IsNullOrEmpty(this.DataSourceQuery))
                {
                    this.ValidateDataSourceQuery();
                }
            }

            #endregion

            #region ValidateName

            /// <summary>
            /// Called only with a non-null Name. A name of only whitespace, such as "   ", trims to
            /// empty and is rejected; the stored name itself is not trimmed.
            /// </summary>
            public void ValidateName()
            {
                if (this.Name.Trim() == string.Empty)
                {
                    throw new Exception("Group name cannot be empty.");
                }
            }

            #endregion

            #region ValidateEmail

            public void ValidateEmail()
            {
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");
                if (!rx.IsMatch(this.Email))
                {
                    throw new Exception("Invalid email.");
                }
            }

            #endregion

            #region ValidateDirectory

            /// <summary>
            /// A positive DirectoryId takes precedence: the directory is looked up by id, and
            /// DirectoryName is overwritten with the stored name. Otherwise a non-empty name is
            /// looked up, and DirectoryId is set from the first matching row. An id of 0 or below
            /// with no name, or a lookup with no rows, throws. Example: DirectoryId 0 with
            /// DirectoryName "Main" ignores the 0 and replaces it with Main's id.
            /// </summary>
            public void ValidateDirectory(DirectoriesManager dirMan)
            {
                if ((this.DirectoryId.HasValue) && (this.DirectoryId > 0))
                {
                    FilterCriteriaCollection fccDirectories = new FilterCriteriaCollection();
                    fccDirectories.Add(new FilterCriteria("ID_DIRECTORY", this.DirectoryId, ComparisonOperators.Equal));
                    using (DataSet dsDirectories = dirMan.GetDirectories(0, 0, new string[] { "DIRNAME", "AUTH" }, null, fccDirectories))
                    {
                        if (dsDirectories.Tables["DIRECTORIES"].Rows.Count > 0)
                        {
                            this.DirectoryName = dsDirectories.Tables["DIRECTORIES"].Rows[0]["DIRNAME"].ToString();
                        }
                        else
                        {
                            throw new Exception("Directory does not exist.");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.DirectoryName))
                {
                    FilterCriteriaCollection fccDirectories = new FilterCriteriaCollection();
                    fccDirectories.Add(new FilterCriteria("DIRNAME", this.DirectoryName, ComparisonOperators.Equal));
                    using (DataSet dsDirectories = dirMan.GetDirectories(0, 0, new string[] { "ID_DIRECTORY", "AUTH" }, null, fccDirectories))
                    {
                        if (dsDirectories.Tables["DIRECTORIES"].Rows.Count > 0)
                        {
                            // The id is read through its text form, so the column value must print
                            // as an integer or int.Parse throws.
                            this.DirectoryId = int.Parse(dsDirectories.Tables["DIRECTORIES"].Rows[0]["ID_DIRECTORY"].ToString());
                        }
                        else
                        {
                            throw new Exception("Directory does not exist.");
                        }
                    }
                }
                else
                {
                    throw new Exception("Invalid directory.");
                }
            }

            #endregion

            #region ValidateDataSourceQuery

            public void ValidateDataSourceQuery()
            {
                // The query text is judged by IsVirtualGroupQueryValid, and a false result becomes
                // an exception.
                if (!IsVirtualGroupQueryValid(this.DataSourceQuery))
                {
                    throw new Exception("The data source query is invalid.");
                }
            }
            #endregion

        }

        #endregion

        #region UserList

        /// <summary>
        /// Builds a list of User objects that carry only a username or only an id, taken from an
        /// XML Users document or from a property table. Each load replaces Users with a new list,
        /// dropping the results of earlier loads.
        /// </summary>
        private class UserList
        {
            /// <summary>
            /// Each /Users/User element yields one User built from its Username child; other
            /// children are ignored. Parse errors are replaced by a generic exception with a fixed
            /// message.
            /// </summary>
            public void LoadSimpleUsers(string xmlDefinition)
            {
                this.Users = new List<User>();
                XmlDocument document = new XmlDocument();
                try
                {
                    document.LoadXml(xmlDefinition);
                }
                catch
                {
                    throw new Exception("The users definition is invalid. Expected format is XML.");
                }
                if (document.SelectNodes("/Users") == null)
                {
                    throw new Exception("The users definition is missing the Users element.");
                }
                XmlNodeList nodeUsers = document.SelectNodes("/Users/User");
                if (nodeUsers == null)
                {
                    throw new Exception("The users definition does not contain any users.");
                }
                foreach (XmlNode nodeUser in nodeUsers)
                {
                    this.Users.Add(new User(XmlHelper.GetStringValue(nodeUser, "./Username")));
                }
            }

            /// <summary>
            /// Reads the int[] stored under the "userIds" key, and a missing or null entry leaves
            /// Users empty. Example: an entry holding {3, 7} gives two users with Id 3 and Id 7. A
            /// value of any other type makes the cast throw InvalidCastException.
            /// </summary>
            public void LoadSimpleUsers(Hashtable groupUsersProperties)
            {
                this.Users = new List<User>();
                if (groupUsersProperties["userIds"] == null) return;
                foreach (int userId in (int[])groupUsersProperties["userIds"])
                {
                    this.Users.Add(new User(userId));
                }
            }

            /// <summary>
            /// Set only by the load methods, so it is null until one of them runs.
            /// </summary>
            public List<User> Users { get; private set; }
        }

        #endregion

        #region User

        public partial class User
        {
            /// <summary>
            /// Backing fields for the directory properties. LoadDefinitionFromXml and
            /// ValidateDirectory write them directly, bypassing the setters that clear
            /// DirectoryPasswordSkip.
            /// </summary>
            private int? directoryId;
            private string directoryName;
            /// <summary>
            /// Holds the salt created when a password is processed in the "OWH" or "OWH_FIPS" mode;
            /// the default mode leaves it unchanged.
            /// </summary>
            private string salt;

            public User() { }
            public User(string username)
            {
                this.Username = username;
            }
            public User(int id)
            {
                this.Id = id;
            }

            #region LoadDefinitionFromXml

            /// <summary>
            /// Loads a user basic definition from a string.
            /// Format is XML. Example:
            /// <User>
            ///    <ID>10</ID>
            ///    <Username>JUser</Username>
            /// </User>
            /// </summary>
            public void LoadDefinitionFromXml(string xmlDefinition)
            {
                // Fills the user in place, overwriting every scalar property from the matching
                // child element of the User root. Unlike the group loader, this method checks the
                // root element itself and has no node overload.
                XmlDocument document = new XmlDocument();
                try
                {
                    document.LoadXml(xmlDefinition);
                }
                catch
                {
                    throw new Exception("The user definition is invalid. Expected format is XML.");
                }
                XmlNode nodeUser = document.SelectSingleNode("/User");
                if (nodeUser == null)
                {
                    throw new Exception("The user definition is missing the User element.");
                }
                this.Id = XmlHelper.GetNullableIntValue(nodeUser, "ID");
                this.Username = XmlHelper.GetStringValue(nodeUser, "Username");
                this.LastName = XmlHelper.GetStringValue(nodeUser, "LastName");
                this.FirstName = XmlHelper.GetStringValue(nodeUser, "FirstName");
                this.Email = XmlHelper.GetStringValue(nodeUser, "Email");
                XmlNode nodeDirectory = nodeUser.SelectSingleNode("Directory");
                if (nodeDirectory != null)
                {
                    // Directory values go to the backing fields, so a DirectoryPasswordSkip
                    // computed earlier stays as it was until ValidateDirectory recomputes it.
                    this.directoryName = XmlHelper.GetStringValue(nodeDirectory, "Name");
                    this.directoryId = XmlHelper.GetNullableIntValue(nodeDirectory, "ID");
                }
                this.Active = XmlHelper.GetNullableBoolValue(nodeUser, "Active");
                // The password is read as given, and ValidateAndEncryptPassword later replaces it
                // with the processed value.
                this.Password = XmlHelper.GetStringValue(nodeUser, "Password");
                // Only the profile name is read from XML; ValidateProfile resolves ProfileId from
                // it.
                this.ProfileName = XmlHelper.GetStringValue(nodeUser, "Profile");
                this.Synchronized = XmlHelper.GetNullableBoolValue(nodeUser, "Synchronized");
                this.DefaultLanguage = XmlHelper.GetStringValue(nodeUser, "DefaultLanguage");
                this.DefaultTimeZoneId = XmlHelper.GetNullableIntValue(nodeUser, "DefaultTimeZoneId");
                // A Groups element means the group list was given explicitly. Groups is then
                // replaced by an array of its Group children, and an empty Groups element gives a
                // zero-length array. Without a Groups element, Groups keeps its earlier value.
                // Each group holds only ID and Name.
                XmlNodeList nodeGroupsContainer = nodeUser.SelectNodes("Groups");
                if (nodeGroupsContainer.Count > 0)
                {
                    XmlNodeList nodeGroups = nodeUser.SelectNodes("Groups/Group");
                    if (nodeGroups != null)
                    {
                        this.Groups = new Group[nodeGroups.Count];
                        int i = 0;
                        foreach (XmlNode nodeGroup in nodeGroups)
                        {
                            Group group = new Group();
                            group.Id = XmlHelper.GetNullableIntValue(nodeGroup, "ID");
                            group.Name = XmlHelper.GetStringValue(nodeGroup, "Name");
                            this.Groups[i] = group;
                            i++;
                        }
                    }
                    else
                    {
                        // user->groups are explicitly defined, but groups have been
                        // deleted (empty list)
                        this.Groups = new Group[0];
                    }
                }
                // The manager is read from a nested Manager element by relative path.
                // ValidateManager later resolves whichever value is present into both.
                this.ManagerId = XmlHelper.GetNullableIntValue(nodeUser, "Manager/ID");
                this.ManagerUsername = XmlHelper.GetStringValue(nodeUser, "Manager/Username");
                this.Phone = XmlHelper.GetStringValue(nodeUser, "Phone");
                this.Mobile = XmlHelper.GetStringValue(nodeUser, "Mobile");
                this.Fax = XmlHelper.GetStringValue(nodeUser, "Fax");
                this.Pager = XmlHelper.GetStringValue(nodeUser, "Pager");
                this.Office = XmlHelper.GetStringValue(nodeUser, "Office");
                this.Department = XmlHelper.GetStringValue(nodeUser, "Department");
                this.Company = XmlHelper.GetStringValue(nodeUser, "Company");
                this.JobTitle = XmlHelper.GetStringValue(nodeUser, "JobTitle");
                this.EmployeeType = XmlHelper.GetStringValue(nodeUser, "EmployeeType");
                this.Initials = XmlHelper.GetStringValue(nodeUser, "Initials");
                this.Title = XmlHelper.GetStringValue(nodeUser, "Title");
                this.EmployeeNumber = XmlHelper.GetStringValue(nodeUser, "EmployeeNumber");
                this.PostalAddress = XmlHelper.GetStringValue(nodeUser, "PostalAddress");
                this.PostalCode = XmlHelper.GetStringValue(nodeUser, "PostalCode");
                this.City = XmlHelper.GetStringValue(nodeUser, "City");
                this.State = XmlHelper.GetStringValue(nodeUser, "State");
                this.Country = XmlHelper.GetStringValue(nodeUser, "Country");
                this.Ldap_ADsPath = XmlHelper.GetStringValue(nodeUser, "LDAP_ADsPath");
                this.CommonName = XmlHelper.GetStringValue(nodeUser, "CommonName");
                this.DistinguishedName = XmlHelper.GetStringValue(nodeUser, "DistinguishedName");
                this.ExtendedAttribute1 = XmlHelper.GetStringValue(nodeUser, "ExtendedAttribute1");
                this.ExtendedAttribute2 = XmlHelper.GetStringValue(nodeUser, "ExtendedAttribute2");
                this.ExtendedAttribute3 = XmlHelper.GetStringValue(nodeUser, "ExtendedAttribute3");
                this.ExtendedAttribute4 = XmlHelper.GetStringValue(nodeUser, "ExtendedAttribute4");
                this.ExtendedAttribute5 = XmlHelper.GetStringValue(nodeUser, "ExtendedAttribute5");
                this.SystemIdentifier = XmlHelper.GetStringValue(nodeUser, "SystemIdentifier");
            }

            #endregion

            #region Public Properties

            public int? Id { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public string Username { get; set; }

            public string Email { get; set; }

            /// <summary>
            /// Changing the directory through this setter clears DirectoryPasswordSkip.
            /// ValidateAndEncryptPassword then refuses to run until ValidateDirectory has checked
            /// the new directory. Assigning the same value clears the flag too.
            /// </summary>
            public int? DirectoryId
            {
                get { return this.directoryId; }
                set
                {
                    this.DirectoryPasswordSkip = null;
                    this.directoryId = value;
                }
            }

            public string DirectoryName
            {
                get { return this.directoryName; }
                set
                {
                    this.DirectoryPasswordSkip = null;
                    this.directoryName = value;
                }
            }

            /// <summary>
            /// Null means not yet known. It is true when the validated directory's AUTH column
            /// holds anything other than "Y", and then no password may be supplied. Only
            /// ValidateDirectory sets it.
            /// </summary>
            public bool? DirectoryPasswordSkip { get; private set; }

            public bool? Active { get; set; }

            public string Password { get; set; }

            public int? ProfileId { get; set; }

            public string ProfileName { get; set; }

            public bool? Synchronized { get; set; }

            public string DefaultLanguage { get; set; }

            public string Language { get; set; }

            public int? DefaultTimeZoneId { get; set; }

            public int? TimeZoneId { get; set; }

            public Group[] Groups { get; set; }

            public int? ManagerId { get; set; }

            public string ManagerUsername { get; set; }

            public string Phone { get; set; }

            public string Mobile { get; set; }

            public string Fax { get; set; }

            public string Pager { get; set; }

            public string Office { get; set; }

            public string Department { get; set; }

            public string Company { get; set; }

            public string JobTitle { get; set; }

            public string EmployeeType { get; set; }

            public string Initials { get; set; }

            public string Title { get; set; }

            public string EmployeeNumber { get; set; }

            public string PostalAddress { get; set; }

            public string PostalCode { get; set; }

            public string City { get; set; }

            public string State { get; set; }

            public string Country { get; set; }

            public string Ldap_ADsPath { get; set; }

            public string CommonName { get; set; }

            public string DistinguishedName { get; set; }

            public string ExtendedAttribute1 { get; set; }

            public string ExtendedAttribute2 { get; set; }

            public string ExtendedAttribute3 { get; set; }

            public string ExtendedAttribute4 { get; set; }

            public string ExtendedAttribute5 { get; set; }

            public string SystemIdentifier { get; set; }

            public string AccessToken { get; set; }

            #endregion

            #region ValidateAllProperties

            /// <summary>
            /// Runs each check only for properties that were supplied: non-null, or non-empty in
            /// the case of Email. The directory, profile and manager checks also fill in the
            /// missing id or name from DirectoriesManager lookups. Passwords are not checked here.
            /// ValidateAndEncryptPassword is a separate call and needs the directory check, from
            /// this method or from ValidateDirectory directly, to have run first.
            /// </summary>
            public void ValidateAllProperties(DirectoriesManager dirMan)
            {
                if (this.Username != null)
                {
                    this.ValidateUsername();
                }
                if (this.LastName != null)
                {
                    this.ValidateLastName();
                }
                if (!string.IsNullOrEmpty(this.Email))
                {
                    this.ValidateEmail();
                }
                if ((this.directoryName != null) || this.directoryId.HasValue)
                {
                    this.ValidateDirectory(dirMan);
                }
                if (this.ProfileId.HasValue || (this.ProfileName != null))
                {
                    this.ValidateProfile(dirMan);
                }
                if (this.DefaultLanguage != null)
                {
                    this.ValidateDefaultLanguage();
                }
                if (this.DefaultTimeZoneId.HasValue)
                {
                    this.ValidateDefaultTimeZoneId();
                }
                if ((this.ManagerId.HasValue) || (this.ManagerUsername != null))
                {
                    this.ValidateManager(dirMan);
                }
            }

            #endregion

            #region ValidateLastName

            /// <summary>
            /// A last name of only whitespace is rejected; the stored value is not trimmed.
            /// </summary>
            public void ValidateLastName()
            {
                if (this.LastName.Trim() == string.Empty)
                {
                    throw new Exception("Last name cannot be empty.");
                }
            }

            #endregion

            #region ValidateUsername

            /// <summary>
            /// Rejects a blank username, and any colon anywhere in it, for example "dom:jdoe".
            /// </summary>
            public void ValidateUsername()
            {
                if (this.Username.Trim() == string.Empty)
                {
                    throw new Exception("Username cannot be empty.");
                }
                if (this.Username.Contains(":"))
                {
                    throw new Exception("The username cannot contain the character \" : \".");
                }
            }

            #endregion

            #region ValidateDirectory

            /// <summary>
            /// Uses the same id-then-name resolution as the group version, and also records from
            /// the directory's AUTH column whether passwords apply. AUTH "Y" gives
            /// DirectoryPasswordSkip false; any other value gives true. Example: DirectoryName
            /// "Main" whose row has AUTH "N" sets directoryId to Main's id and
            /// DirectoryPasswordSkip to true. An id of 0 or below with no name throws.
            /// </summary>
            public void ValidateDirectory(DirectoriesManager dirMan)
            {
                if (this.directoryId.HasValue && (this.directoryId > 0))
                {
                    FilterCriteriaCollection fccDirectories = new FilterCriteriaCollection();
                    fccDirectories.Add(new FilterCriteria("ID_DIRECTORY", this.directoryId, ComparisonOperators.Equal));
                    using (DataSet dsDirectories = dirMan.GetDirectories(0, 0, new string[] { "DIRNAME", "AUTH" }, null, fccDirectories))
                    {
                        if (dsDirectories.Tables["DIRECTORIES"].Rows.Count > 0)
                        {
                            this.directoryName = dsDirectories.Tables["DIRECTORIES"].Rows[0]["DIRNAME"].ToString();
                            this.DirectoryPasswordSkip = (dsDirectories.Tables["DIRECTORIES"].Rows[0]["AUTH"].ToString() != "Y");
                        }
                        else
                        {
                            throw new Exception("Directory does not exist.");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.directoryName))
                {
                    FilterCriteriaCollection fccDirectories = new FilterCriteriaCollection();
                    fccDirectories.Add(new FilterCriteria("DIRNAME", this.directoryName, ComparisonOperators.Equal));
                    using (DataSet dsDirectories = dirMan.GetDirectories(0, 0, new string[] { "ID_DIRECTORY", "AUTH" }, null, fccDirectories))
                    {
                        if (dsDirectories.Tables["DIRECTORIES"].Rows.Count > 0)
                        {
                            this.directoryId = int.Parse(dsDirectories.Tables["DIRECTORIES"].Rows[0]["ID_DIRECTORY"].ToString());
                            this.DirectoryPasswordSkip = (dsDirectories.Tables["DIRECTORIES"].Rows[0]["AUTH"].ToString() != "Y");
                        }
                        else
                        {
                            throw new Exception("Directory does not exist.");
                        }
                    }
                }
                else
                {
                    throw new Exception("Invalid directory.");
                }
            }

            #endregion

            #region ValidateAndEncryptPassword

            /// <summary>
            /// Checks the plain password and replaces it with the processed value, so it must run
            /// once per new password; a second call would process the stored result again. The
            /// checks run in this order: directory validated, no password for a directory that
            /// skips passwords, minimum length configured (a negative value means not configured),
            /// then the password length.
            /// </summary>
            public void ValidateAndEncryptPassword(int applicationSecurityMinimumPasswordLength,
                string applicationSecurityPasswordManagementMode)
            {
                if (!this.DirectoryPasswordSkip.HasValue)
                {
                    // The flag is known only after ValidateDirectory. A later change of
                    // DirectoryId or DirectoryName clears it and brings this exception back.
                    throw new Exception("You must validate the user directory before validating the password.");
                }
                if (this.DirectoryPasswordSkip.Value && (this.Password != null))
                {
                    // A directory whose AUTH is not "Y" accepts no password at all, not even an
                    // empty string.
                    throw new Exception("Passwords are not managed by the user directory.");
                }
                if (applicationSecurityMinimumPasswordLength < 0)
                {
                    throw new Exception("ApplicationSecurityMinimumPasswordLength is not configured.");
                }
                // A null or empty password always fails, even when the minimum is 0. Example with
                // a minimum of 8: "secret1" (7 characters) throws, while "secret12" is processed.
                if ((!string.IsNullOrEmpty(this.Password)) && (this.Password.Length >= applicationSecurityMinimumPasswordLength))
                {
                    if (string.IsNullOrEmpty(applicationSecurityPasswordManagementMode))
                    {
                        // The mode is checked only once a password of valid length is present.
                        throw new Exception("ApplicationSecurityPasswordManagementMode is not configured.");
                    }
                    // "OWH" and "OWH_FIPS" put a new salt from CreateSalt32Bytes in front of the
                    // password, pass the result to EncryptSHA256 or EncryptSHA256FIPS
                    // respectively, and keep the salt in the salt field. Any other non-empty mode
                    // passes the bare password to MD5Encrypt.
                    switch (applicationSecurityPasswordManagementMode)
                    {
                        case "OWH":
                            this.salt = CryptographyHelper.CreateSalt32Bytes();
                            this.Password = CryptographyHelper.EncryptSHA256(salt + this.Password);
                            break;
                        case "OWH_FIPS":
                            this.salt = CryptographyHelper.CreateSalt32Bytes();
                            this.Password = CryptographyHelper.EncryptSHA256FIPS(salt + this.Password);
                            break;
                        default:
                            this.Password = CryptographyHelper.MD5Encrypt(this.Password);
                            break;
                    }
                }
                else
                {
                    throw new Exception("Password must be a minimum of " + applicationSecurityMinimumPasswordLength.ToString() + " characters.");
                }
            }

            #endregion

            #region ValidateProfile

            /// <summary>
            /// A ProfileId takes precedence: a negative id is rejected; otherwise the profile is
            /// fetched and ProfileName is set from its DESCRIPTION. Without an id, a non-empty
            /// ProfileName is matched against DESCRIPTION, and ProfileId is set from the first row.
            /// An empty name with no id throws. Unlike the directory check, an id of 0 is looked up
            /// rather than skipped.
            /// </summary>
            public void ValidateProfile(DirectoriesManager dirMan)
            {
                if (this.ProfileId.HasValue)
                {
                    if (this.ProfileId < 0)
                    {
                        throw new Exception("Invalid profile.");
                    }
                    using (DataSet dsProfile = dirMan.GetProfile((int)this.ProfileId))
                    {
                        if (dsProfile.Tables["PROFILE"].Rows.Count > 0)
                        {
                            this.ProfileName = dsProfile.Tables["PROFILE"].Rows[0]["DESCRIPTION"].ToString();
                        }
                        else
                        {
                            throw new Exception("Invalid profile.");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.ProfileName))
                {
                    FilterCriteriaCollection fccProfiles = new FilterCriteriaCollection();
                    fccProfiles.Add(new FilterCriteria("DESCRIPTION", this.ProfileName, ComparisonOperators.Equal));
                    using (DataSet dsProfile = dirMan.GetProfiles(new string[] { "*" }, null, fccProfiles))
                    {
                        if (dsProfile.Tables["PROFILES"].Rows.Count > 0)
                        {
                            // The id is read through its text form, so int.Parse throws if the
                            // column does not print as an integer.
                            this.ProfileId = int.Parse(dsProfile.Tables["PROFILES"].Rows[0]["ID_PROFILE"].ToString());
                        }
                        else
                        {
                            throw new Exception("Invalid profile.");
                        }
                    }
                }
                else
                {
                    throw new Exception("Invalid profile.");
                }
            }

            #endregion

            #region ValidateEmail

            public void ValidateEmail()
            {
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");
                if (!rx.IsMatch(this.Email))
                {
                    throw new Exception("Invalid email.");
                }
            }

            #endregion

            #region ValidateDefaultLanguage

            public void ValidateDefaultLanguage()
            {
                // The trimmed value is stored back, so " fr-FR " becomes "fr-FR" before the check.
                // An empty result is accepted without a culture check, and any other value must be
                // supported by CulturesHelper.
                this.DefaultLanguage = this.DefaultLanguage.Trim();
                if ((this.DefaultLanguage != string.Empty) && (!CulturesHelper.IsCultureSupported(this.DefaultLanguage)))
                {
                    throw new Exception("Default language is invalid: \"" + this.DefaultLanguage + "\".");
                }
            }

            #endregion

            #region ValidateDefaultTimeZoneId

            public void ValidateDefaultTimeZoneId()
            {
                // The values -1 and 0 are accepted without a lookup, and any other id must resolve
                // through TimeZoneInformation.GetTimeZone; for example, 42 passes only if
                // GetTimeZone(42) returns a time zone. The null test matters only for direct
                // calls, since ValidateAllProperties calls this only when a value is set.
                if ((this.DefaultTimeZoneId == null) || ((this.DefaultTimeZoneId != -1) &&
                    (this.DefaultTimeZoneId != 0) && (TimeZoneInformation.GetTimeZone((int)this.DefaultTimeZoneId) == null)))
                {
                    throw new Exception("Default time zone id is invalid: \"" + this.DefaultTimeZoneId.ToString() + "\".");
                }
            }

            #endregion

            #region ValidateManager

            /// <summary>
            /// ManagerId takes precedence over ManagerUsername. An id of -1 clears the manager:
            /// ManagerUsername becomes empty and no lookup runs. A blank username does the reverse
            /// and sets ManagerId to -1. Ids below -1 are rejected. Otherwise the manager is looked
            /// up among users whose ARCHIVE is "N", and both ManagerId and ManagerUsername are
            /// overwritten from the first row returned.
            /// </summary>
            public void ValidateManager(DirectoriesManager dirMan)
            {
                FilterCriteriaCollection fccManagerUser = null;
                if (this.ManagerId.HasValue)
                {
                    if (this.ManagerId == -1)
                    {
                        this.ManagerUsername = string.Empty;
                        return;
                    }
                    if (this.ManagerId < -1)
                    {
                        throw new Exception("Invalid manager.");
                    }
                    fccManagerUser = new FilterCriteriaCollection();
                    fccManagerUser.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
                    fccManagerUser.Add(new FilterCriteria("ID_USER", this.ManagerId, ComparisonOperators.Equal));
                }
                else if (this.ManagerUsername != null)
                {
                    if (this.ManagerUsername.Trim() == string.Empty)
                    {
                        this.ManagerId = -1;
                        return;
                    }
                    fccManagerUser = new FilterCriteriaCollection();
                    fccManagerUser.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
                    fccManagerUser.Add(new FilterCriteria("USERNAME", this.ManagerUsername, ComparisonOperators.Equal));
                }
                // At most one filter set has been built here. Callers must supply an id or a
                // username, as ValidateAllProperties does; otherwise a null filter is passed.
                using (DataSet dsManager = dirMan.GetUsers(1, 1, new string[] { "ID_USER", "USERNAME" }, null, fccManagerUser))
                {
                    if (dsManager.Tables["USERS"].Rows.Count > 0)
                    {
                        // Both values come from the stored row, so a manager given by id gains its
                        // username and one given by name gains its id.
                        this.ManagerId = int.Parse(dsManager.Tables["USERS"].Rows[0]["ID_USER"].ToString());
                        this.ManagerUsername = dsManager.Tables["USERS"].Rows[0]["USERNAME"].ToString();
                    }
                    else
                    {
                        throw new Exception("Could not associate manager.");
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
