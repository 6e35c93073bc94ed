using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
	/// <summary>
	/// Gives access to the directories management functions.
	/// </summary>
	public partial class DirectoriesManager
	{
		/// <summary>
		/// Retrieves an XMLDocument in the format for users returned from GetUsers
		/// and GetUser.
		/// </summary>
		/// <param name='userProperties'> The user properties.</param>
		/// <param name='filterFields'>Name of the filter fields.</param>
		/// <returns></returns>
		/// <exception cref='Exception'>
		/// Represents errors that occur during application execution.
		/// </exception>
		private XmlDocument GetUserXml(Hashtable userProperties, string filterFields)
		{
			bool includeGroups = true;
			bool includeManager = true;
			DataSet dsUserData = null;
			XmlDocument xmlResponseDoc = new XmlDocument();
			XmlDocument xmlFilter = null;
			XmlNode xmlUserNode = null;

			// The numeric id takes precedence; the username is used only when the id is zero or
			// less.
			int testUserId = Convert.ToInt32(userProperties["userId"]);
			string testUsername = Convert.ToString(userProperties["username"]);

			// With no filter every field is written; with a filter only the child elements named
			// under the User element are written.
			if (!string.IsNullOrEmpty(filterFields)) {
				try {
					xmlFilter = new XmlDocument();
					xmlFilter.LoadXml(filterFields);
				} catch {
					throw new Exception("The filterFields parameter is invalid. Expected format is XML.");
				}
				
				xmlUserNode = xmlFilter.SelectSingleNode("/User");
				if (xmlUserNode == null) {
					throw new Exception("The filterFields parameter is missing the User element.");
				}
				// Groups and the manager are asked for from the database only when the filter
				// names them, which saves those lookups when they are not needed.
				includeGroups = (xmlUserNode.SelectSingleNode("Groups") != null);
				includeManager = (xmlUserNode.SelectSingleNode("Manager") != null);
			}

			try {
				if (testUserId > 0) {
					dsUserData = GetUserDefinitionData(testUserId, includeGroups, includeManager);
					// A user id that matches no row fails here rather than later when the first
					// row is read.
					if (dsUserData.Tables["USERS"].Rows.Count == 0) {
						throw new Exception("Invalid id.");
					}
				}
				else if (!string.IsNullOrEmpty(testUsername)) {
					dsUserData = GetUserDefinitionData(GetUserId(testUsername), includeGroups,
						includeManager);
					if (dsUserData.Tables["USERS"].Rows.Count == 0) {
						throw new Exception("Invalid username.");
					}
				}
				else {
					throw new Exception("Missing username or id.");
				}
				
				// The declaration is inserted before the document element, which is still null
				// here, so it becomes the first node of the document.
				XmlDeclaration xmlDeclaration = xmlResponseDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
				xmlResponseDoc.InsertBefore(xmlDeclaration, xmlResponseDoc.DocumentElement);
				
				XmlNode responseXml = xmlResponseDoc.CreateElement("User");
				XmlAttribute revisionAttribute = xmlResponseDoc.CreateAttribute("xmlStructureRevision");
				revisionAttribute.InnerText = "1.0";
				responseXml.Attributes.Append(revisionAttribute);
				
				revisionAttribute = xmlResponseDoc.CreateAttribute("wfgVersion");
				revisionAttribute.InnerText = GetDalviVioVersion();
				responseXml.Attributes.Append(revisionAttribute);

				revisionAttribute = xmlResponseDoc.CreateAttribute("createdUtc");
				// The invariant culture keeps the timestamp format the same whatever the server's
				// regional settings are.
				revisionAttribute.InnerText = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
				responseXml.Attributes.Append(revisionAttribute);

				XmlNode userXml = xmlResponseDoc.AppendChild(responseXml);

				DataRow drUserData = dsUserData.Tables["USERS"].Rows[0];
				// This assumes every user has a profile row; a user without one makes this index
				// throw.
				DataRow drProfileData = dsUserData.Tables["USERS_PROFILE"].Rows[0];
				
				// When a filter was given, xmlUserNode is its User element, so the presence of
				// each named child decides whether the field is written.
				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ID") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ID");
					fieldXml.InnerText = Convert.ToString(drUserData["ID_USER"]);
					userXml.AppendChild(fieldXml);
				}
						
				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Directory") != null) {
					XmlNode directoryXml = xmlResponseDoc.CreateElement("Directory");
					
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Name");
					fieldXml.InnerText = Convert.ToString(drUserData["DIRNAME"]);
					directoryXml.AppendChild(fieldXml);
					
					userXml.AppendChild(directoryXml);
				}
				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DateCreation") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DateCreation");
					fieldXml.InnerText = Convert.ToString(drUserData["DATE_CREATION"]);
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DateUpdate") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DateUpdate");
					fieldXml.InnerText = Convert.ToString(drUserData["DATE_UPDATE"]);
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("FirstName") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("FirstName");
					// A database null gives an empty element rather than no element, so consumers
					// always find the requested tag.
					if (drUserData["FIRSTNAME"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["FIRSTNAME"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("LastName") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("LastName");
					if (drUserData["LASTNAME"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["LASTNAME"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Username") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Username");
					fieldXml.InnerText = Convert.ToString(drUserData["USERNAME"]);
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Email") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Email");
					if (drUserData["EMAIL"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EMAIL"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Profile") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Profile");
					fieldXml.InnerText = Convert.ToString(drProfileData["DESCRIPTION"]);
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Active") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Active");
					if (drUserData["ACTIVE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ACTIVE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Synchronized") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Synchronized");
					if (drUserData["SYNCHRO"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["SYNCHRO"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DefaultLanguage") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DefaultLanguage");
					if (drUserData["LANGUAGE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["LANGUAGE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DefaultTimeZoneId") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DefaultTimeZoneId");
					if (drUserData["ID_TIMEZONE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ID_TIMEZONE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ReadOnly") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ReadOnly");
					if (drUserData["READONLY"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["READONLY"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("BuiltIn") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("BuiltIn");
					if (drUserData["BUILTIN"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["BUILTIN"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Phone") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Phone");
					if (drUserData["PHONE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["PHONE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Mobile") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Mobile");
					if (drUserData["MOBILE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["MOBILE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Fax") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Fax");
					if (drUserData["FAX"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["FAX"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Pager") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Pager");
					if (drUserData["PAGER"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["PAGER"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Office") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Office");
					if (drUserData["OFFICE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["OFFICE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Department") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Department");
					if (drUserData["DEPARTMENT"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["DEPARTMENT"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Company") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Company");
					if (drUserData["COMPANY"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["COMPANY"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("JobTitle") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("JobTitle");
					if (drUserData["JOBTITLE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["JOBTITLE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("EmployeeType") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("EmployeeType");
					if (drUserData["EMPLOYEETYPE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EMPLOYEETYPE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Initials") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Initials");
					if (drUserData["INITIALS"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["INITIALS"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Title") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Title");
					if (drUserData["PERSONALTITLE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["PERSONALTITLE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("EmployeeNumber") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("EmployeeNumber");
					if (drUserData["EMPLOYEENUMBER"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EMPLOYEENUMBER"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("PostalAddress") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("PostalAddress");
					if (drUserData["POSTALADDRESS"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["POSTALADDRESS"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("PostalCode") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("PostalCode");
					if (drUserData["POSTALCODE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["POSTALCODE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("City") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("City");
					if (drUserData["CITY"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["CITY"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("State") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("State");
					if (drUserData["STATE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["STATE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Country") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Country");
					if (drUserData["COUNTRY"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["COUNTRY"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("LDAP_ADsPath") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("LDAP_ADsPath");
					if (drUserData["ADS_PATH"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ADS_PATH"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("CommonName") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("CommonName");
					if (drUserData["ADS_CN"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ADS_CN"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DistinguishedName") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DistinguishedName");
					if (drUserData["ADS_DN"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ADS_DN"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("Archive") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("Archive");
					if (drUserData["ARCHIVE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["ARCHIVE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DateArchive") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DateArchive");
					if (drUserData["DATE_ARCHIVE"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["DATE_ARCHIVE"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DateLastVisit") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DateLastVisit");
					if (drUserData["DATE_LAST_VISIT"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["DATE_LAST_VISIT"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ExtendedAttribute1") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ExtendedAttribute1");
					if (drUserData["EXTATT_1"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EXTATT_1"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ExtendedAttribute2") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ExtendedAttribute2");
					if (drUserData["EXTATT_2"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EXTATT_2"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ExtendedAttribute3") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ExtendedAttribute3");
					if (drUserData["EXTATT_3"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EXTATT_3"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ExtendedAttribute4") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ExtendedAttribute4");
					if (drUserData["EXTATT_4"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EXTATT_4"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("ExtendedAttribute5") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("ExtendedAttribute5");
					if (drUserData["EXTATT_5"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["EXTATT_5"]);
					}
					userXml.AppendChild(fieldXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("SystemIdentifier") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("SystemIdentifier");
					if (drUserData["OBJECTSID"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["OBJECTSID"]);
					}
					userXml.AppendChild(fieldXml);
				}

				// The Manager element follows includeManager, which is true when there is no
				// filter and otherwise depends on the filter naming Manager.
				if (includeManager) {
					XmlNode managerXml = xmlResponseDoc.CreateElement("Manager");

					// A user without a manager still gets an empty Manager element.
					if (drUserData["ID_USER_MANAGER"] != DBNull.Value) {
						XmlNode fieldXml = xmlResponseDoc.CreateElement("Username");
						fieldXml.InnerText = Convert.ToString(drUserData["MANAGER_USERNAME"]);
						managerXml.AppendChild(fieldXml);
					}
					
					userXml.AppendChild(managerXml);
				}

				if (xmlFilter==null || xmlUserNode.SelectSingleNode("DateActivation") != null) {
					XmlNode fieldXml = xmlResponseDoc.CreateElement("DateActivation");
					if (drUserData["DATE_ACTIVATION"] != DBNull.Value) {
						fieldXml.InnerText = Convert.ToString(drUserData["DATE_ACTIVATION"]);
					}
					userXml.AppendChild(fieldXml);
				}

				// The Groups element is written even when the user belongs to no group, giving an
				// empty Groups element.
				if (includeGroups) {
					DataTable dtGroupData = dsUserData.Tables["USERS_GROUPS"];
					
					XmlNode groupsXml = xmlResponseDoc.CreateElement("Groups");
					userXml.AppendChild(groupsXml);

					if (dtGroupData.Rows.Count > 0) {
						foreach (DataRow drGroupData in dtGroupData.Rows) {
							XmlNode groupXml = xmlResponseDoc.CreateElement("Group");
							
							XmlNode fieldXml = xmlResponseDoc.CreateElement("Name");
							fieldXml.InnerText = Convert.ToString(drGroupData["GROUPNAME"]);
							groupXml.AppendChild(fieldXml);
							
							groupsXml.AppendChild(groupXml);
						}
					}
				}
			} finally {
				if (dsUserData != null) {
					dsUserData.Dispose();
				}
			}

			return xmlResponseDoc;
		}



		/// <summary>
		/// Retrieves information about profiles.
		/// </summary>
		/// <param name="columns">
		/// The database columns to be included in the result set.
		/// </param>
		/// <returns>A <see cref="DataSet"/> containing information about profiles from the
		/// workflow engine.</returns>
		public DataSet GetProfiles(string[] columns)
		{
			return GetProfiles(columns, null);
		}

		/// <summary>
		/// Retrieves information about profiles.
		/// </summary>
		/// <param name="columns">
		/// The database columns to be included in the result set.
		/// </param>
		/// <param name="sortColumns">
		/// The columns used to sort the result set.
		/// </param>
		/// <returns>A <see cref="DataSet"/> containing information about profiles.</returns>
		public DataSet GetProfiles(string[] columns, KeyedList sortColumns)
		{
			return GetProfiles(columns, sortColumns, null);
		}

		/// <summary>
		/// Retrieves information about profiles.
		/// </summary>
		/// <param name="columns">
		/// The database columns to be included in the result set.
		/// </param>
		/// <param name="sortColumns">
		/// The columns used to sort the result set.
		/// </param>
		/// <param name="filterCriteriaCollection">
		/// A ViewFilter or FilterCriterias containing SQL conditions.
		/// </param>
		/// <returns>A <see cref="DataSet"/> containing information about profiles.</returns>
		public DataSet GetProfiles(string[] columns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
		{
			DataSet profiles = new DataSet();
			Hashtable parameters = new Hashtable();

			// Columns, filter and sort are added in that order because WHERE must come before
			// ORDER BY; filter values go into parameters rather than into the text.
			string preparedQuery = "SELECT " + InnerDataAccess.BuildSelectStatement(columns) + " FROM PROFILE";

			if (filterCriteriaCollection != null) {
				preparedQuery += InnerDataAccess.BuildFilterCriterias(parameters,
					filterCriteriaCollection, " WHERE ");
			}

			if (sortColumns != null) {
				preparedQuery += InnerDataAccess.BuildOrderByStatement(sortColumns);
			}

			InnerDataAccess.FillTableFromQuery(preparedQuery, parameters, profiles, "PROFILES");

			return profiles;
		}



		/// <summary>
		/// Retrieves information about the given user profile from the database.
		/// </summary>
		/// <param name="profileId">Profile identifier.</param>
		/// <returns>A <see cref="DataSet"/> containing information about the specified
		/// profile.</returns>
		public DataSet GetProfile(int profileId)
		{
			Hashtable parameters = new Hashtable
			{
				{"@ID_PROFILE", profileId}
			};

			string preparedQuery = "SELECT * FROM PROFILE WHERE ID_PROFILE=@ID_PROFILE";

			return InnerDataAccess.ExecuteQuery(preparedQuery, parameters, "PROFILE");
		}



		/// <summary>
		/// Gets the id of the profile assigned to the given user.
		/// </summary>
		/// <param name="userId">Required user identifier.</param>
		/// <returns>The id of the profile assigned to the user.</returns>
		public int GetCurrentProfile(int userId)
		{
			Hashtable parameters = new Hashtable
			{
				{"@ID_USER", userId}
			};

			string preparedQuery = "SELECT PROFILE.ID_PROFILE FROM PROFILE,USERS,USERS_PROFILE " +
				"WHERE USERS.ID_USER=@ID_USER AND USERS_PROFILE.ID_USER=USERS.ID_USER " +
				"AND PROFILE.ID_PROFILE=USERS_PROFILE.ID_PROFILE";

			// A user without a profile gives no row, and the default 0 is returned.
			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery, parameters), 0);
		}



		#region Utility methods for DeleteWorkflowObject
		/// <summary>
		/// Deletes a user from the database.
		/// </summary>
		/// <param name="userId">The ID of the user to delete.</param>
		private void DeleteUser(int userId)
		{
			// The delete goes through an adapter and a DataSet row marked as deleted, so the
			// statement's @ID_USER is filled from the loaded row's ID_USER column.
			string deleteUserUpdateStatement = "DELETE FROM USERS WHERE ID_USER=@ID_USER";

			DbDataAdapter deleteAdapter = InnerDataAccess.CreateDeleteAdapter(deleteUserUpdateStatement);
			DataSet dsUserData = GetUser(userId, new[] { "ID_USER" }, false);

			// When the user does not exist no row is marked, and the update call finds nothing to
			// delete.
			if (dsUserData.Tables["USERS"].Rows.Count > 0) {
				dsUserData.Tables["USERS"].Rows[0].Delete();
			}

			InnerDataAccess.ExecuteUpdates(deleteAdapter, dsUserData, "USERS");

			dsUserData.Dispose();
			deleteAdapter.Dispose();
		}

		#endregion Utility methods for DeleteWorkflowObject

		#region Methods used for User edition

		#region Methods to load user information



		#endregion Methods to load user information

		#region Methods to CheckUsername

		/// <summary>
		/// Determines whether the given username exists or not.
		/// </summary>
		/// <param name="username">The username to check.</param>
		/// <returns><b>True</b> if the given username already exists, otherwise <b>false</b>.</returns>
		public bool UserExists(string username)
		{
			Hashtable parameters = new Hashtable
			{
				{"@USERNAME", username}
			};

			string preparedQuery = "SELECT COUNT(ID_USER) FROM USERS WHERE USERNAME=@USERNAME";

			// Any count above zero means the username exists; the comparison is exact as the
			// database collation decides it.
			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery, parameters), 0) != 0;
		}



		/// <summary>
		/// Determines whether the username is already used by another user or not.
		/// </summary>
		/// <param name="username">Username to check.</param>
		/// <param name="userId">
		/// The ID of the user currently using the username to test.
		/// </param>
		/// <returns>
		/// True if the username is <b>not used</b> by a different user,
		/// otherwise False.
		/// </returns>
		public bool IsUsernameAlreadyUsed(string username, int userId)
		{
			Hashtable parameters = new Hashtable
			{
				{"@USERNAME", username},
				{"@ID_USER", userId}
			};

			// The user's own row is excluded so a user keeping its current username is not
			// reported as a conflict.
			const string preparedQuery = "SELECT COUNT(ID_USER) FROM USERS WHERE USERNAME=@USERNAME AND ID_USER <> @ID_USER";

			// The result is true when no other user holds the name, which is the reverse of what
			// the method name suggests.
			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery, parameters), 0) == 0;
		}

		#endregion Methods to CheckUsername

		/// <summary>
		/// Gets the next user identifier, one above the highest existing one.
		/// </summary>
		/// <returns>The new user identifier.</returns>
		public int GetNewUserIdentifier()
		{
			string preparedQuery = "SELECT MAX(ID_USER) FROM USERS";

			// An empty USERS table gives a null maximum, which becomes 0, so the first identifier
			// is 1.
			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery), 0) + 1;
		}



		#region Methods to DeleteUser

		/// <summary>
		/// Determines whether the user can be deleted or not and deletes it depending on rules
		/// </summary>
		/// <param name="userId">The specified user's ID</param>
		/// <param name="myDirectoriesDeletionRules">The deletion rules used to define 
		/// the kind of deletion</param>
		/// <returns>The kind of deletion applied to the user.</returns>
		public DirectoryDeletionLevels TryToDeleteUser(int userId, IDirectoryDeletionRules myDirectoriesDeletionRules)
		{
			return TryToDeleteUser(userId, myDirectoriesDeletionRules, false);
		}

		/// <summary>
		/// Determines whether the user can be deleted or not and deletes it depending on 
		/// the supplied deletion rules. If disableInsteadOfArchive is true, the user is 
		/// disabled instead of being archived. In this case, SYNCHRO = 'N' for the User.
		/// </summary>
		/// <param name="userId">The specified user's ID</param>
		/// <param name="myDirectoriesDeletionRules">The deletion rules used to define 
		/// the kind of deletion</param>
		/// <param name="disableInsteadOfArchive">archived vs disable condition indicator.</param>
		/// <returns>The kind of deletion applied to the user.</returns>
		public DirectoryDeletionLevels TryToDeleteUser(
			int userId, IDirectoryDeletionRules myDirectoriesDeletionRules, bool disableInsteadOfArchive)
		{
			//Retrieves the kind of deletion it has to do
			DirectoryDeletionLevels deleteUserAction = myDirectoriesDeletionRules.GetUserDeleteAction(userId);

			// None means the rules allow no action, so the user is left untouched and None is
			// returned.
			if (deleteUserAction == DirectoryDeletionLevels.None) {
				return deleteUserAction;
			}

			switch (deleteUserAction) {
				case DirectoryDeletionLevels.Delete:
					DeleteUser(userId);
					break;
				case DirectoryDeletionLevels.Archive:
					if (disableInsteadOfArchive) {
						// Disable non-archived users instead of archiving them
						DisableUser(userId);
						// The user is read again after DisableUser so the SYNCHRO change is
						// applied to the row as it stands after disabling, and the update does not
						// overwrite that state with older values.
						DataSet dsUserData = GetUser(userId);
						if (dsUserData.Tables["USERS"].Rows.Count > 0) {
							// Set SYNCHRO to 'N' to prevent the user from being reactivated at next synchronization if the identity column is SYNCHRO
							dsUserData.Tables["USERS"].Rows[0]["SYNCHRO"] = "N";
						}
						UpdateUser(dsUserData);
						dsUserData.Dispose();
					}
					else
						ArchiveUser(userId);
					
					// Archived and disabled users both keep their USERS row, so their participant
					// mappings, delegations and manager links are cleared here; a deleted user
					// skips this step.
					OnAfterArchiveUser(userId);

					break;
				case DirectoryDeletionLevels.Disable:
					DisableUser(userId);
					OnAfterArchiveUser(userId);
					break;
			}
			// The action returned is the one chosen by the rules, so callers can tell whether the
			// user was deleted, archived or disabled.
			return deleteUserAction;
		}

		/// <summary>
		/// Removes the participant mappings, delegations and manager references
		/// of a user that was archived or disabled.
		/// </summary>
		/// <param name="userId">The specified user's ID</param>
		private void OnAfterArchiveUser(int userId)
		{
			Hashtable parameters = new Hashtable
			{
				{"@userId", userId}
			};

			// Mappings are removed first, then delegations in either direction, so the user is
			// neither a delegator nor a delegate afterwards.
			string preparedQuery = "DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_USER = @userId";
			InnerDataAccess.ExecuteNonQuery(preparedQuery, parameters);

			preparedQuery = "DELETE FROM WFDELEGATE WHERE ID_USER = @userId OR ID_USER_DELEGATE = @userId";
			InnerDataAccess.ExecuteNonQuery(preparedQuery, parameters);

			// Users managed by this user keep their rows but lose the manager reference, so no one
			// points to an archived or disabled manager.
			InnerDataAccess.ExecuteNonQuery("UPDATE USERS SET ID_USER_MANAGER=NULL WHERE ID_USER_MANAGER=@userId", parameters);
		}

		#endregion Methods to DeleteUser

		#region Methods to UpdateUser



		/// <summary>
		/// Updates the information about the user using the given updated data set.
		/// The updated informations should be in tables USERS, USERS_GROUPS and
		/// USERS_PROFILE.
		/// </summary>
		/// <param name="updatedData">A set containing the updated data to store in the database.</param>
		public void UpdateUser(DataSet updatedData)
		{
			// Creates a list to store the sql adapter needed to update the data tables.
			KeyedList adapters = new KeyedList();

			string preparedQuery = "SELECT USERS.* FROM USERS WHERE USERS.ID_USER=@ID_USER";
			// Each adapter is keyed by the table name it updates, so only tables present in the
			// DataSet get an adapter.
			adapters.Add("USERS", InnerDataAccess.CreateAdapter(preparedQuery, true));

			if (updatedData.Tables.Contains("USERS_PROFILE")) {
				preparedQuery = "SELECT USERS_PROFILE.* FROM USERS_PROFILE WHERE USERS_PROFILE.ID_PROFILE=@ID_PROFILE";
				adapters.Add("USERS_PROFILE", InnerDataAccess.CreateAdapter(preparedQuery, true));
			}

			if (updatedData.Tables.Contains("USERS_GROUPS")) {
				preparedQuery = "SELECT USERS_GROUPS.* FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER";
				adapters.Add("USERS_GROUPS", InnerDataAccess.CreateAdapter(preparedQuery, true));
			}

			// The two preference tables both map to USERS_PREFS; the NAME parameter tells which
			// preference row each one updates.
			if (updatedData.Tables.Contains("USERS_PREFS_ID_TIMEZONE_PREF")) {
				preparedQuery = "SELECT USERS_PREFS.* FROM USERS_PREFS " +
					"WHERE USERS_PREFS.ID_USER=@ID_USER AND USERS_PREFS.NAME=@NAME";
				adapters.Add("USERS_PREFS_ID_TIMEZONE_PREF",
					InnerDataAccess.CreateAdapter(preparedQuery, true));
			}

			if (updatedData.Tables.Contains("USERS_PREFS_LANGUAGE_PREF")) {
				preparedQuery = "SELECT USERS_PREFS.* FROM USERS_PREFS " +
					"WHERE USERS_PREFS.ID_USER=@ID_USER AND USERS_PREFS.NAME=@NAME";
				adapters.Add("USERS_PREFS_LANGUAGE_PREF",
					InnerDataAccess.CreateAdapter(preparedQuery, true));
			}

			// The adapters are disposed after the updates; an exception in the update call skips
			// this disposal.
			InnerDataAccess.ExecuteUpdates(adapters, updatedData, true);

			foreach (DbDataAdapter adapter in adapters.Values) {
				adapter.Dispose();
			}
		}



		/// <summary>
		/// Updates the information about the user using the given updated data set.
		/// The updated informations should be in tables USERS, USERS_GROUPS and
		/// USERS_PROFILE.
		/// </summary>
		/// <param name="updatedData">A set containing the updated data to store in the database.</param>
		/// <param name="checkAdminLicense">A flag to indicate if the license must be checked 
		/// or not in order to do a partial update.</param>
		/// <param name="nbAdministrators">The number of administrators allowed by the license.
		/// </param>
		/// <returns>
		/// True if the user was successfully updated; otherwise false.
		/// </returns>
		public bool UpdateUserWithAdminLicenseCheck(DataSet updatedData, bool checkAdminLicense, int nbAdministrators)
		{
			KeyedList adapters = null;
			// The transaction is owned here only when no caller already has one open; in that case
			// this method begins, commits and rolls it back, otherwise it leaves all three to the
			// caller.
			bool managedTransaction = !InnerDataAccess.IsActiveTransaction;

			if (managedTransaction) {
				InnerDataAccess.BeginTransaction();
			}

			try {
				// Creates a list to store the sql adapters needed to update the data tables.
				adapters = new KeyedList();

				string preparedQuery = "SELECT USERS.* FROM USERS WHERE USERS.ID_USER=@ID_USER";
				adapters.Add("USERS", InnerDataAccess.CreateAdapter(preparedQuery, true));

				if (updatedData.Tables.Contains("USERS_PROFILE")) {
					preparedQuery = "SELECT USERS_PROFILE.* FROM USERS_PROFILE WHERE USERS_PROFILE.ID_PROFILE=@ID_PROFILE";
					adapters.Add("USERS_PROFILE", InnerDataAccess.CreateAdapter(preparedQuery, true));
				}

				if (updatedData.Tables.Contains("USERS_GROUPS")) {
					preparedQuery = "SELECT USERS_GROUPS.* FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER";
					adapters.Add("USERS_GROUPS", InnerDataAccess.CreateAdapter(preparedQuery, true));
				}

				InnerDataAccess.ExecuteUpdates(adapters, updatedData);

				// The administrator count is taken after the updates are written, so it sees the
				// new state inside the same transaction; the rollback then undoes the write when
				// the result exceeds the allowed number, for example 4 active administrators
				// against a limit of 3.
				if (checkAdminLicense) {
					// test license limits on administrators
					int nbCurrentAdministrators = CountActiveAdministrators();
					if (nbCurrentAdministrators > nbAdministrators) {
						// The rollback and the false result happen only when this method owns the
						// transaction; otherwise execution falls through to the true result below.
						if (managedTransaction) {
							InnerDataAccess.RollbackTransaction();
							return false;
						}
					}
				}
				if (managedTransaction) {
					InnerDataAccess.CommitTransaction();
				}

				return true;
			} catch {
				if (managedTransaction) {
					InnerDataAccess.RollbackTransaction();
				}

				throw;
			} finally {
				// The adapters are disposed on every path, including the early false return and a
				// rethrown exception; the null check covers a failure before the list is created.
				if (adapters != null) {
					foreach (DbDataAdapter adapter in adapters.Values) {
						adapter.Dispose();
					}
				}
			}
		}
		#endregion Methods to UpdateUser

		
		#endregion Methods used for User edition

		#region Methods for directory connectors
		/// <summary>
		/// Determines whether a directory using the SCIM connector exists.
		/// </summary>
		/// <returns>True if such a directory exists, otherwise false.</returns>
		public bool IsDirectoryWithScimConnectorExists()
		{
			// Passing -1 disables the exclusion, so every directory is counted.
			return IsOtherDirectoryWithScimConnectorExists(-1);
		}

		/// <summary>
		/// Determines whether a directory other than the given one uses the SCIM connector.
		/// </summary>
		/// <param name="currentDirectoryId">The ID of the directory to exclude; zero or less
		/// to check all directories.</param>
		/// <returns>True if such a directory exists, otherwise false.</returns>
		public bool IsOtherDirectoryWithScimConnectorExists(int currentDirectoryId)
		{
			Hashtable parameters = new Hashtable();

			string preparedQuery = "SELECT COUNT(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY WHERE DIRECTORY.TYPE='AZURE_SCIM_V2'";

			// Only a positive id adds the exclusion, so zero or a negative value checks all
			// directories.
			if (currentDirectoryId > 0) {
				preparedQuery += " AND DIRECTORY.ID_DIRECTORY <> @ID_DIRECTORY";
				parameters.Add("@ID_DIRECTORY", currentDirectoryId);
			}

			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery, parameters), 0) != 0;
		}

		/// <summary>
		/// Determines whether a directory using the self-provisioning connector exists.
		/// </summary>
		/// <returns>True if such a directory exists, otherwise false.</returns>
		public bool IsDirectoryWithSelfProvisioningConnectorExists()
		{
			// Passing -1 disables the exclusion, so every directory is counted.
			return IsOtherDirectoryWithSelfProvisioningConnectorExists(-1);
		}

		/// <summary>
		/// Determines whether a directory other than the given one uses the self-provisioning connector.
		/// </summary>
		/// <param name="currentDirectoryId">The ID of the directory to exclude; zero or less
		/// to check all directories.</param>
		/// <returns>True if such a directory exists, otherwise false.</returns>
		public bool IsOtherDirectoryWithSelfProvisioningConnectorExists(int currentDirectoryId)
		{
			Hashtable parameters = new Hashtable();

			string preparedQuery = "SELECT COUNT(DIRECTORY.ID_DIRECTORY) FROM DIRECTORY WHERE DIRECTORY.TYPE='SELF_PROVISIONING'";

			// Only a positive id adds the exclusion, so zero or a negative value checks all
			// directories.
			if (currentDirectoryId > 0) {
				preparedQuery += " AND DIRECTORY.ID_DIRECTORY <> @ID_DIRECTORY";
				parameters.Add("@ID_DIRECTORY", currentDirectoryId);
			}

			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(preparedQuery, parameters), 0) != 0;
		}
		#endregion Methods for directory connectors

		#region Methods to delete groups and directories
		/// <summary>
		/// Determines whether the group can be deleted or not and deletes it depending on rules
		/// </summary>
		/// <param name="groupId">The specified group's ID</param>
		/// <param name="myDirectoriesDeletionRules">The deletion rules used to define 
		/// the kind of deletion</param>
		/// <returns>The kind of deletion applied to the group.</returns>
		public DirectoryDeletionLevels TryToDeleteGroup(int groupId, IDirectoryDeletionRules myDirectoriesDeletionRules)
		{
			DirectoryDeletionLevels deleteGroupAction = myDirectoriesDeletionRules.GetGroupDeleteAction(groupId);

			if (deleteGroupAction == DirectoryDeletionLevels.None) {
				return deleteGroupAction;
			}

			// Only Delete acts on a group; any other level other than None is returned without
			// changing the group.
			if (deleteGroupAction == DirectoryDeletionLevels.Delete) {
				DeleteGroup(groupId);
			}
			return deleteGroupAction;
		}

		/// <summary>
		/// Determines whether the directory can be deleted or not and deletes it depending on rules
		/// </summary>
		/// <param name="directoryId">The specified directory's ID</param>
		/// <param name="myDirectoriesDeletionRules">The deletion rules used to define 
		/// the kind of deletion</param>
		/// <returns>The kind of deletion applied to the directory.</returns>
		public DirectoryDeletionLevels TryToDeleteDirectory(int directoryId, IDirectoryDeletionRules myDirectoriesDeletionRules)
		{
			DirectoryDeletionLevels deleteDirectoryAction = myDirectoriesDeletionRules.GetDirectoryDeleteAction(directoryId);

			if (deleteDirectoryAction == DirectoryDeletionLevels.None) {
				return deleteDirectoryAction;
			}

			// Only Delete acts on a directory; any other level other than None is returned without
			// changing the directory.
			if (deleteDirectoryAction == DirectoryDeletionLevels.Delete) {
				DeleteDirectory(directoryId);
			}
			return deleteDirectoryAction;
		}
		#endregion Methods to delete groups and directories

		#region Methods for DirectoryDeleteRules
		/// <summary>
		/// The Directory Class
		/// </summary>
		public class Directory
		{
			#region Properties
			/// <summary>
			/// The name of the directory.
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// The id of the directory.
			/// </summary>
			public int? Id { get; set; }
			#endregion Properties
		}
		#endregion Methods for DirectoryDeleteRules

		#region Methods for XML validation



		#endregion Methods for XML validation

		#region Helper classes
		/// <summary>
		/// Class that contains a list of Group objects.
		/// </summary>
		private class GroupList
		{
			#region Properties
			public List<Group> Groups { get; private set; }
			#endregion Properties

			#region Methods related to XML processing
			/// <summary>
			/// Creates a list of simple Group objects from the given XML string.
			/// </summary>
			/// <param name="xmlDefinition">The definition of a list of groups in XML format.</param>
			/// <exception cref="Exception">
			/// <list type="bullet">
			/// <item>If the XML definition is invalid.</item>
			/// <item>If one of the group doesn't have a name.</item>
			/// </list>
			/// </exception>
			public void LoadSimpleGroups(string xmlDefinition)
			{
				// The list is replaced on every load, so groups from an earlier call are
				// discarded.
				Groups = new List<Group>();
				XmlDocument xmlDoc = new XmlDocument();
				//Validating the xml document.
				try {
					xmlDoc.LoadXml(xmlDefinition);
				} catch {
					throw new Exception("The groups definition is invalid. Expected format is XML.");
				}
				if (xmlDoc.SelectNodes("/Groups") == null) {
					throw new Exception("The groups definition is missing the Groups element.");
				}
				
				XmlNodeList groupsNodeList = xmlDoc.SelectNodes("/Groups/Group");
				if (groupsNodeList == null) {
					throw new Exception("The groups definition does not contain any groups.");
				}

				foreach (XmlNode groupXmlNode in groupsNodeList) {
					// Each group is built from its Name child, and its identifier is left unset.
					Groups.Add(new Group(XmlHelper.GetStringValue(groupXmlNode, "./Name")));
				}
			}

			/// <summary>
			/// Creates a list of simple Group objects from the group identifiers of the given user properties.
			/// </summary>
			/// <param name="userProperties">The user properties holding the group identifiers.</param>
			public void LoadSimpleGroups(Hashtable userProperties)
			{
				Groups = new List<Group>();

				// Without group identifiers the list stays empty rather than null.
				if (userProperties["groupIds"] == null) {
					return;
				}
				// The value must be an int array; any other type makes this cast throw.
				int[] groupIds = (int[])userProperties["groupIds"];
				foreach (var groupId in groupIds) {
					Groups.Add(new Group(groupId));
				}

			}
			#endregion Methods related to XML processing
		}

		/// <summary>
		/// Class that contains information about a user group.
		/// </summary>
		public partial class Group
		{
			#region Constructors
			/// <summary>
			/// Initializes a new instance of the <see cref="T:Selnotec.Workflow.Directories.DirectoriesManager.Group"/> class.
			/// </summary>
			public Group()
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="T:Selnotec.Workflow.Directories.DirectoriesManager.Group"/> class.
			/// </summary>
			/// <param name="groupName">Group name.</param>
			public Group(String groupName)
			{
				Name = groupName;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="T:Selnotec.Workflow.Directories.DirectoriesManager.Group"/> class.
			/// </summary>
			/// <param name="id">Group identifier.</param>
			public Group(int id)
			{
				// A group built from an identifier has no name until something else sets it.
				Id = id;
			}
			#endregion Constructors
		}
		#endregion Helper classes
	}
}
