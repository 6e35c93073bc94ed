/*
 * Builds, validates and stores directory users, and keeps their group memberships in step. User
 * data arrives as a flat Hashtable, as an XML definition inside that table, or as token claims
 * mapped through an XML field map that ConvertUserFieldsMapping parses, and each route ends in a
 * User object. The create path checks required fields, fills defaults from directory settings,
 * resolves group associations, and writes the USERS, USERS_PROFILE and USERS_GROUPS rows through a
 * single UpdateUser call. RemoveGroupsFromUser edits the user's loaded USERS_GROUPS table in
 * memory and persists it the same way. HasUserProfileChanges compares a token identity with a User
 * using the same field codes as the claim mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Xml;
using Selnotec.Security;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My;

namespace Selnotec.Workflow.Directories
{
	public partial class DirectoriesManager
	{
		/// <summary>
		/// Removes the user's membership in each named group. The user is found by id when userId
		/// is positive and otherwise by username, and if neither finds a row the method throws
		/// "User does not exist." Group names come from groupsDefinition and match only within the
		/// user's own directory. Deletions happen on the in-memory USERS_GROUPS table, so an
		/// exception thrown inside the loop leaves the stored memberships as they were.
		/// </summary>
		public void RemoveGroupsFromUser(string username, int userId, string groupsDefinition, bool ignoreMissingAssociations)
		{
			DataSet usersDataSet = null;
			// Captured before any work, so that when a caller already holds a transaction this
			// method joins it and leaves commit or rollback to that caller.
			bool shouldUseTransaction = !InnerDataAccess.IsActiveTransaction;

			if (userId > 0)
			{
				usersDataSet = GetUser(userId, null, true);
			}
			else if (username != null && username.Length > 0)
			{
				usersDataSet = GetUser(username, true);
			}

			if (usersDataSet != null && usersDataSet.Tables["USERS"].Rows.Count > 0)
			{
				// The stored row overrides the userId argument, so the key lookups below use the
				// stored id even when the user was found by name.
				userId = Convert.ToInt32(usersDataSet.Tables["USERS"].Rows[0]["ID_USER"]);
				int directoryId = Convert.ToInt32(usersDataSet.Tables["USERS"].Rows[0]["ID_DIRECTORY"]);
				GroupList groupList = new GroupList();
				groupList.LoadSimpleGroups(groupsDefinition);
				// Loads every group with the four listed columns. The composite key set on the
				// next line lets Rows.Find match each group by name and directory without a query
				// per group.
				DataSet groupsDataSet = GetGroups(0, 0, new string[]{"ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DATASOURCE_QUERY"}, null, null);
				// With the key on GROUPNAME plus ID_DIRECTORY, a group of the same name in another
				// directory never matches. For example, searching {"Sales", 3} ignores a "Sales"
				// row whose ID_DIRECTORY is 4.
				groupsDataSet.Tables["GROUPS"].PrimaryKey = new DataColumn[]{groupsDataSet.Tables["GROUPS"].Columns["GROUPNAME"], groupsDataSet.Tables["GROUPS"].Columns["ID_DIRECTORY"]};
				DataTable groupsTable = usersDataSet.Tables["USERS_GROUPS"];

				foreach (Group group in groupList.Groups)
				{
					object[] searchKey = new object[]{group.Name, directoryId};
					DataRow groupRow = groupsDataSet.Tables["GROUPS"].Rows.Find(searchKey);

					if (groupRow != null)
					{
						int groupId = Convert.ToInt32(groupRow["ID_GROUP"]);

						// An empty DATASOURCE_QUERY marks a group whose members are stored rows. A
						// non-empty one means membership comes from a query and cannot be edited
						// row by row.
						if (groupRow["DATASOURCE_QUERY"].ToString().Length == 0)
						{
							// The (ID_USER, ID_GROUP) key lets Rows.Find locate the association.
							// If the user is not in the group, Find returns null and nothing
							// happens, so removing a membership that does not exist is not an
							// error.
							groupsTable.PrimaryKey = new DataColumn[]{groupsTable.Columns["ID_USER"], groupsTable.Columns["ID_GROUP"]};
							DataRow existingRow = groupsTable.Rows.Find(new object[]{userId, groupId});
							// Delete only marks the row as deleted; the change reaches storage
							// when UpdateUser runs on the whole data set below.
							if (existingRow != null) existingRow.Delete();
						}
						else
						{
							throw new Exception("The selected group '" + groupRow["NAME"].ToString() + "' is a virtual group within which the user's association cannot be directly managed. Please update the group's query definition to exclude the current user.");
						}
					}
					else
					{
						// ignoreMissingAssociations covers only group names that do not exist in
						// the user's directory; it does not suppress the virtual-group error
						// above.
						if (!ignoreMissingAssociations) throw new Exception("The group '" + group.Name + "' does not exist.");
					}
				}

				try
				{
					// Begin, update and commit run only after every group has been checked, so a
					// validation error never opens a transaction.
					if (shouldUseTransaction) InnerDataAccess.BeginTransaction();
					UpdateUser(usersDataSet);
					if (shouldUseTransaction) InnerDataAccess.CommitTransaction();
				}
				catch
				{
					if (shouldUseTransaction) InnerDataAccess.RollbackTransaction();
					// Rolls back only a transaction this method opened, then rethrows the original
					// exception with its stack trace intact.
					throw;
				}
			}
			else
			{
				throw new Exception("User does not exist.");
			}
		}

		/// <summary>
		/// Builds a User from a flat property table keyed by fixed field names. Hashtable returns
		/// null for an absent key, so a field that is not supplied gets whatever its getter yields
		/// for null. Groups is always cleared, so users built here bring no group associations into
		/// the create path.
		/// </summary>
		public User CreateUserObjectFromHashTable(Hashtable userProperties)
		{
			User user = new User();
			
			user.Username = DataAccess.GetStringFieldValue(userProperties["UserName"]);
			user.LastName = DataAccess.GetStringFieldValue(userProperties["LastName"]);
			user.FirstName = DataAccess.GetStringFieldValue(userProperties["FirstName"]);
			user.Email = DataAccess.GetStringFieldValue(userProperties["Email"]);
			int? tempNullable = DataAccess.GetInt32FieldValue(userProperties["DirectoryId"], 0);
			// A DirectoryId of 0 becomes null, so "no directory" has a single form: 5 stays 5 and
			// 0 becomes null, and the create path then requires a DirectoryName instead.
			user.DirectoryId = tempNullable.GetValueOrDefault() == 0 && tempNullable.HasValue == true ? null : tempNullable;
			// Active is null when the key is absent or its value is null, which lets the create
			// path derive it from the directory settings. Otherwise Convert.ToBoolean accepts a
			// bool or a "true"/"false" string.
			user.Active = userProperties.Contains("Active") == true ? (userProperties["Active"] == null ? null : (bool?) Convert.ToBoolean(userProperties["Active"])) : null;
			user.Password = DataAccess.GetStringFieldValue(userProperties["Password"]);
			tempNullable = DataAccess.GetInt32FieldValue(userProperties["ProfileId"], 0);
			// Uses the same zero-to-null rule as DirectoryId, so a ProfileId of 0 with no
			// ProfileName lets the create path apply the directory's default profile.
			user.ProfileId = tempNullable.GetValueOrDefault() == 0 && tempNullable.HasValue == true ? null : tempNullable;
			user.ProfileName = DataAccess.GetStringFieldValue(userProperties["ProfileName"]);
			// Synchronized is left null when the key is absent or its value is null, so the
			// create path fills in its default of true for users built here.
			user.Synchronized = userProperties["Synchronized"] == null ? null : (bool?) Convert.ToBoolean(userProperties["Synchronized"]);
			user.DefaultLanguage = DataAccess.GetStringFieldValue(userProperties["DefaultLanguage"]);
			user.Language = DataAccess.GetStringFieldValue(userProperties["Language"]);

			// Time zones are assigned only when a value is supplied, so an absent key keeps the
			// User's own value rather than the getter's 0 fallback.
			if (userProperties["DefaultTimeZoneId"]!= null) {
				user.DefaultTimeZoneId = DataAccess.GetInt32FieldValue(userProperties["DefaultTimeZoneId"],0);
			}
			if (userProperties["TimeZoneId"] != null) {
				user.TimeZoneId = DataAccess.GetInt32FieldValue(userProperties["TimeZoneId"],0);
			}

			user.Groups = null;

			// ManagerId is set only when supplied, with -1 as the fallback passed to the getter.
			if (userProperties["ManagerId"] != null) 
			{
				user.ManagerId = DataAccess.GetInt32FieldValue(userProperties["ManagerId"],-1);
			}

			user.Phone = DataAccess.GetStringFieldValue(userProperties["Phone"]);
			user.Mobile = DataAccess.GetStringFieldValue(userProperties["Mobile"]);
			user.Fax = DataAccess.GetStringFieldValue(userProperties["Fax"]);
			user.Pager = DataAccess.GetStringFieldValue(userProperties["Pager"]);
			user.Office = DataAccess.GetStringFieldValue(userProperties["Office"]);
			user.Department = DataAccess.GetStringFieldValue(userProperties["Department"]);
			user.Company = DataAccess.GetStringFieldValue(userProperties["Company"]);
			user.JobTitle = DataAccess.GetStringFieldValue(userProperties["JobTitle"]);
			user.EmployeeType = DataAccess.GetStringFieldValue(userProperties["EmployeeType"]);
			user.EmployeeNumber = DataAccess.GetStringFieldValue(userProperties["EmployeeNumber"]);
			user.Initials = DataAccess.GetStringFieldValue(userProperties["Initials"]);
			user.Title = DataAccess.GetStringFieldValue(userProperties["Title"]);
			user.PostalAddress = DataAccess.GetStringFieldValue(userProperties["PostalAddress"]);
			user.PostalCode = DataAccess.GetStringFieldValue(userProperties["PostalCode"]);
			user.City = DataAccess.GetStringFieldValue(userProperties["City"]);
			user.State = DataAccess.GetStringFieldValue(userProperties["State"]);
			user.Country = DataAccess.GetStringFieldValue(userProperties["Country"]);
			user.Ldap_ADsPath = DataAccess.GetStringFieldValue(userProperties["LDAP_ADsPath"]);
			user.CommonName = DataAccess.GetStringFieldValue(userProperties["CommonName"]);
			user.DistinguishedName = DataAccess.GetStringFieldValue(userProperties["DistinguishedName"]);
			user.ExtendedAttribute1 = DataAccess.GetStringFieldValue(userProperties["ExtendedAttribute1"]);
			user.ExtendedAttribute2 = DataAccess.GetStringFieldValue(userProperties["ExtendedAttribute2"]);
			user.ExtendedAttribute3 = DataAccess.GetStringFieldValue(userProperties["ExtendedAttribute3"]);
			user.ExtendedAttribute4 = DataAccess.GetStringFieldValue(userProperties["ExtendedAttribute4"]);
			user.ExtendedAttribute5 = DataAccess.GetStringFieldValue(userProperties["ExtendedAttribute5"]);
			user.SystemIdentifier = DataAccess.GetStringFieldValue(userProperties["SystemIdentifier"]);
			user.AccessToken = DataAccess.GetStringFieldValue(userProperties["AccessToken"]);

			return user;
		}

		/// <summary>
		/// Builds a User from identity token claims. Each key of userFieldsMapping is a field code
		/// such as EMAIL, and its value is the name of the claim that holds that field. A code
		/// whose claim is absent leaves the field null, and codes not listed in the switch are
		/// ignored. For example, mapping {"EMAIL" → "mail"} with claims {"mail" → "x"} sets Email
		/// to "x".
		/// </summary>
		public static User CreateUserObjectWithTokenClaims(IDictionary<string, object> tokenClaims, Hashtable userFieldsMapping)
		{
			User user = new User();
			user.Groups = null;

			foreach (string claim in userFieldsMapping.Keys)
			{
				string userFieldsMappingKey = Convert.ToString(userFieldsMapping[claim]);
				if (tokenClaims.ContainsKey(userFieldsMappingKey))
				{
					// Convert.ToString turns a claim that is present with a null value into an
					// empty string rather than null, and turns a non-string claim value into its
					// string form.
					string userFieldsMappingValue = Convert.ToString(tokenClaims[userFieldsMappingKey]);
					switch (claim)
					{
						case "USERNAME":
							user.Username = userFieldsMappingValue;
							break;
						case "LASTNAME":
							user.LastName = userFieldsMappingValue;
							break;
						case "FIRSTNAME":
							user.FirstName = userFieldsMappingValue;
							break;
						case "EMAIL":
							user.Email = userFieldsMappingValue;
							break;
						case "PHONE":
							user.Phone = userFieldsMappingValue;
							break;
						case "MOBILE":
							user.Mobile = userFieldsMappingValue;
							break;
						case "PAGER":
							user.Pager = userFieldsMappingValue;
							break;
						case "FAX":
							user.Fax = userFieldsMappingValue;
							break;
						case "OFFICE":
							user.Office = userFieldsMappingValue;
							break;
						case "DEPARTMENT":
							user.Department = userFieldsMappingValue;
							break;
						case "COMPANY":
							user.Company = userFieldsMappingValue;
							break;
						case "JOBTITLE":
							user.JobTitle = userFieldsMappingValue;
							break;
						case "INITIALS":
							user.Initials = userFieldsMappingValue;
							break;
						case "PERSONALTITLE":
							user.Title = userFieldsMappingValue;
							break;
						case "EMPLOYEENUMBER":
							user.EmployeeNumber = userFieldsMappingValue;
							break;
						case "EMPLOYEETYPE":
							user.EmployeeType = userFieldsMappingValue;
							break;
						case "POSTALADDRESS":
							user.PostalAddress = userFieldsMappingValue;
							break;
						case "POSTALCODE":
							user.PostalCode = userFieldsMappingValue;
							break;
						case "CITY":
							user.City = userFieldsMappingValue;
							break;
						case "STATE":
							user.State = userFieldsMappingValue;
							break;
						case "COUNTRY":
							user.Country = userFieldsMappingValue;
							break;
						case "ADS_PATH":
							user.Ldap_ADsPath = userFieldsMappingValue;
							break;
						case "ADS_CN":
							user.CommonName = userFieldsMappingValue;
							break;
						case "ADS_DN":
							user.DistinguishedName = userFieldsMappingValue;
							break;
						case "EXTATT_1":
							user.ExtendedAttribute1 = userFieldsMappingValue;
							break;
						case "EXTATT_2":
							user.ExtendedAttribute2 = userFieldsMappingValue;
							break;
						case "EXTATT_3":
							user.ExtendedAttribute3 = userFieldsMappingValue;
							break;
						case "EXTATT_4":
							user.ExtendedAttribute4 = userFieldsMappingValue;
							break;
						case "EXTATT_5":
							user.ExtendedAttribute5 = userFieldsMappingValue;
							break;
						// MANAGER fills ManagerUsername, not ManagerId, so the manager arrives by
						// name on this route.
						case "MANAGER":
							user.ManagerUsername = userFieldsMappingValue;
							break;
						case "OBJECTSID":
							user.SystemIdentifier = userFieldsMappingValue;
							break;
					}
				}
			}

			return user;
		}
		/// <summary>
		/// Reports whether any mapped field differs between the token identity and the stored user.
		/// Only the field codes present in userFieldsMapping are checked, and the method returns
		/// true at the first difference. Comparisons use ordinal string inequality, so a change in
		/// letter case, or null against an empty string, counts as a change.
		/// </summary>
		public bool HasUserProfileChanges(UserIdentity userIdentity, User userToCompare, Hashtable userFieldsMapping)
		{
			bool hasChanges = false;
			// Each matching case reassigns hasChanges, and an unlisted code leaves it false,
			// because any earlier true would already have returned.
			foreach (string claim in userFieldsMapping.Keys)
			{
				switch (claim)
				{
					case "USERNAME":
						hasChanges = userIdentity.Username != userToCompare.Username;
						break;
						case "LASTNAME":
							hasChanges = userIdentity.Lastname != userToCompare.LastName;
							break;
						case "FIRSTNAME":
							hasChanges = userIdentity.Firstname != userToCompare.FirstName;
							break;
						case "EMAIL":
							hasChanges = userIdentity.Email != userToCompare.Email;
							break;
						case "PHONE":
							hasChanges = userIdentity.PhoneNumber != userToCompare.Phone;
							break;
						case "MOBILE":
							hasChanges = userIdentity.MobilePhoneNumber != userToCompare.Mobile;
							break;
						case "PAGER":
							hasChanges = userIdentity.Pager != userToCompare.Pager;
							break;
						case "FAX":
							hasChanges = userIdentity.Fax != userToCompare.Fax;
							break;
						case "OFFICE":
							hasChanges = userIdentity.Office != userToCompare.Office;
							break;
						case "DEPARTMENT":
							hasChanges = userIdentity.Department != userToCompare.Department;
							break;
						case "COMPANY":
							hasChanges = userIdentity.Company != userToCompare.Company;
							break;
						case "JOBTITLE":
							hasChanges = userIdentity.JobTitle != userToCompare.JobTitle;
							break;
						case "INITIALS":
							hasChanges = userIdentity.Initials != userToCompare.Initials;
							break;
						case "PERSONALTITLE":
							hasChanges = userIdentity.PersonalTitle != userToCompare.Title;
							break;
						case "EMPLOYEENUMBER":
							hasChanges = userIdentity.EmployeeNumber != userToCompare.EmployeeNumber;
							break;
						case "EMPLOYEETYPE":
							hasChanges = userIdentity.EmployeeType != userToCompare.EmployeeType;
							break;
						case "POSTALADDRESS":
							hasChanges = userIdentity.PostalAddress != userToCompare.PostalAddress;
							break;
						case "POSTALCODE":
							hasChanges = userIdentity.PostalCode != userToCompare.PostalCode;
							break;
						case "CITY":
							hasChanges = userIdentity.City != userToCompare.City;
							break;
						case "STATE":
							hasChanges = userIdentity.State != userToCompare.State;
							break;
						case "COUNTRY":
							hasChanges = userIdentity.Country != userToCompare.Country;
							break;
						case "ADS_PATH":
							hasChanges = userIdentity.AdsPath != userToCompare.Ldap_ADsPath;
							break;
						case "ADS_CN":
							hasChanges = userIdentity.AdsCn != userToCompare.CommonName;
							break;
						case "ADS_DN":
							hasChanges = userIdentity.AdsDn != userToCompare.DistinguishedName;
							break;
						case "EXTATT_1":
							// ExtendedAttributes is zero-based, so EXTATT_1 reads entry 0. The
							// array must hold at least as many entries as the highest EXTATT code
							// mapped, or the index throws.
							hasChanges = userIdentity.ExtendedAttributes[0] != userToCompare.ExtendedAttribute1;
							break;
						case "EXTATT_2":
							hasChanges = userIdentity.ExtendedAttributes[1] != userToCompare.ExtendedAttribute2;
							break;
						case "EXTATT_3":
							hasChanges = userIdentity.ExtendedAttributes[2] != userToCompare.ExtendedAttribute3;
							break;
						case "EXTATT_4":
							hasChanges = userIdentity.ExtendedAttributes[3] != userToCompare.ExtendedAttribute4;
							break;
						case "EXTATT_5":
							hasChanges = userIdentity.ExtendedAttributes[4] != userToCompare.ExtendedAttribute5;
							break;
						case "MANAGER":
							// The identity carries a manager id while the user carries a manager
							// name, so GetUsername turns the id into a name before comparing.
							hasChanges = GetUsername(userIdentity.ManagerUserId) != userToCompare.ManagerUsername;
							break;
						case "OBJECTSID":
							hasChanges = userIdentity.ObjectSid != userToCompare.SystemIdentifier;
							break;

				}
				if (hasChanges)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Parses an XML field map into a table from each field element's key attribute to its
		/// inner text, and returns an empty table for null or empty input. For example,
		/// &lt;map&gt;&lt;field key="EMAIL"&gt;mail&lt;/field&gt;&lt;/map&gt; gives {"EMAIL" →
		/// "mail"}, the form that CreateUserObjectWithTokenClaims and HasUserProfileChanges read.
		/// </summary>
		public static Hashtable ConvertUserFieldsMapping(string xmlUserFieldsMapping)
		{
			Hashtable fieldsMapping = new Hashtable();
			if (string.IsNullOrEmpty(xmlUserFieldsMapping))
			{
				return fieldsMapping;
			}
			XmlDocument userFieldsMappingDocument = new XmlDocument();
			// A null resolver stops the parser from fetching external DTDs or entities that the
			// input refers to.
			userFieldsMappingDocument.XmlResolver = null;
			userFieldsMappingDocument.LoadXml(xmlUserFieldsMapping);
			// GetElementsByTagName matches field elements at any depth, not only direct children
			// of the root.
			XmlNodeList fields = userFieldsMappingDocument.GetElementsByTagName("field");
			for (int fieldCounter = 0; fieldCounter < fields.Count; fieldCounter++)
			{
				// A field without a key attribute is stored under the empty string. Hashtable.Add
				// throws ArgumentException on a repeated key, so two fields with the same key, or
				// two with no key, make the whole parse fail.
				fieldsMapping.Add(fields[fieldCounter].Attributes["key"] != null ? fields[fieldCounter].Attributes["key"].Value : "", fields[fieldCounter].InnerText);
			}

			return fieldsMapping;
		}
		/// <summary>
		/// Picks the input format, then hands the User to the overload below. If the table contains
		/// "userDefinition", that entry must be non-null XML, and ignoreMissingAssociations is read
		/// from the table with false as the default. Otherwise the table is read as flat properties
		/// and missing associations are ignored. A null or empty table throws before any User is
		/// built.
		/// </summary>
		public int CreateUserWithBusinessLogic(Hashtable userProperties, int directoryNewUserDefaultProfileId, string directoryNewUserDefaultLanguage,
			int directoryNewUserDefaultTimeZoneId, int applicationSecurityMinimumPasswordLength, string applicationSecurityPasswordManagementMode)
		{
			bool ignoreMissingAssociations = false;
			User user;

			if (userProperties != null && userProperties.Count > 0)
			{
				if (userProperties.Contains("userDefinition"))
				{
					if (userProperties["userDefinition"] != null)
					{
						user = new User();
						user.LoadDefinitionFromXml(Convert.ToString(userProperties["userDefinition"]));
						if (userProperties.Contains("ignoreMissingAssociations"))
						{
							ignoreMissingAssociations = Convert.ToBoolean(userProperties["ignoreMissingAssociations"]);
						}
					}
					else
					{
						throw new Exception("The user definition is required and cannot be empty.");
					}
				}
				else
				{
					user = CreateUserObjectFromHashTable(userProperties);
					// Flat properties never carry groups, because CreateUserObjectFromHashTable
					// sets Groups to null, so on this route the flag has no association to act on.
					ignoreMissingAssociations = true;
				}
			}
			else
			{
				throw new Exception("User fields are not specified.");
			}

			return CreateUserWithBusinessLogic(user, ignoreMissingAssociations, directoryNewUserDefaultProfileId, directoryNewUserDefaultLanguage,
				directoryNewUserDefaultTimeZoneId, applicationSecurityMinimumPasswordLength, applicationSecurityPasswordManagementMode);
		}

		/// <summary>
		/// Validates the user, fills in defaults, resolves group associations, writes the user with
		/// its profile and memberships, and returns the new id. Checks run in this order: null
		/// user, ValidateAllProperties, username, uniqueness, last name, directory, password. The
		/// username and last-name checks here test only for null.
		/// </summary>
		public int CreateUserWithBusinessLogic(User user, bool ignoreMissingAssociations, int directoryNewUserDefaultProfileId, string directoryNewUserDefaultLanguage,
			int directoryNewUserDefaultTimeZoneId, int applicationSecurityMinimumPasswordLength, string applicationSecurityPasswordManagementMode)
		{
			if (user == null)
			{
				throw new Exception("User is not specified.");
			}
			else
			{
				user.ValidateAllProperties(this);
			}

			if (user.Username == null)
			{
				throw new Exception("The username is required and cannot be empty.");
			}
			else
			{
				if (UserExists(user.Username))
				{
					// Unlike the other errors, DuplicateNameException lets callers tell a taken
					// username apart from a validation failure.
					throw new DuplicateNameException("The username is already in use.");
				}
			}

			if (user.LastName == null)
			{
				throw new Exception("The last name is required and cannot be empty.");
			}

			// A directory is accepted by name or by a positive id; an id of 0 or less with no name
			// fails.
			if (string.IsNullOrEmpty(user.DirectoryName) && (user.DirectoryId == null || user.DirectoryId <= 0))
			{
				throw new Exception("The directory is required and cannot be empty.");
			}

			// DirectoryPasswordSkip must have a value here, because .Value on a null nullable
			// throws InvalidOperationException. When it is true, a user may be created without a
			// password.
			if ((!user.DirectoryPasswordSkip).Value && user.Password == null)
			{
				throw new Exception("The password is required.");
			}

			// The default profile applies only when neither id nor name is given; a ProfileName
			// alone leaves ProfileId untouched here.
			if (user.ProfileId == null && user.ProfileName == null)
			{
				user.ProfileId = directoryNewUserDefaultProfileId;
			}

			// When Active was not supplied, it is derived from the user's directory, looked up by
			// id if that is positive and otherwise by name.
			if (user.Active == null)
			{
				FilterCriteriaCollection criteria = new FilterCriteriaCollection();
				if (user.DirectoryId != null && user.DirectoryId > 0)
				{
					criteria.Add(new FilterCriteria("ID_DIRECTORY", user.DirectoryId, ComparisonOperators.Equal));
				}
				else if (!string.IsNullOrEmpty(user.DirectoryName))
				{
					criteria.Add(new FilterCriteria("DIRNAME", user.DirectoryName, ComparisonOperators.Equal));
				}
				else
				{
					throw new Exception("Invalid directory.");
				}
				using (DataSet directoriesDataSet = GetDirectories(0, 0, new string[]{"NEW_USER_ACTIVE", "TYPE"}, null, criteria))
				{
					if (directoriesDataSet.Tables["DIRECTORIES"].Rows.Count > 0)
					{
						// Active is true when the directory has no TYPE, has TYPE "NONE", or has
						// NEW_USER_ACTIVE "Y". For example, a TYPE other than "NONE" with
						// NEW_USER_ACTIVE "N" yields false.
						user.Active = directoriesDataSet.Tables["DIRECTORIES"].Rows[0]["TYPE"] == DBNull.Value || directoriesDataSet.Tables["DIRECTORIES"].Rows[0]["TYPE"].ToString() == "NONE" || directoriesDataSet.Tables["DIRECTORIES"].Rows[0]["NEW_USER_ACTIVE"].ToString() == "Y";
					}
					else
					{
						throw new Exception("The directory does not exist.");
					}
				}
			}

			if (user.Synchronized == null)
			{
				user.Synchronized = true;
			}

			// Both null and 0 count as unset for the time zone, whereas for DefaultLanguage below
			// only null brings in the default.
			if (user.DefaultTimeZoneId == null || user.DefaultTimeZoneId == 0)
			{
				user.DefaultTimeZoneId = directoryNewUserDefaultTimeZoneId;
			}

			if (user.DefaultLanguage == null)
			{
				user.DefaultLanguage = directoryNewUserDefaultLanguage;
			}

			DataSet usersDataSet = GetEmptyUser();

			// The id is taken before the group rows are built, because each USERS_GROUPS row
			// stores it as ID_USER.
			user.Id = GetNewUserIdentifier();
			DataRow userRow = usersDataSet.Tables["USERS"].NewRow();
			DataRow userProfileRow = usersDataSet.Tables["USERS_PROFILE"].NewRow();

			// Only a supplied password goes through ValidateAndEncryptPassword; a user in a
			// directory that skips passwords can reach this point with none.
			if (user.Password != null)
			{
				user.ValidateAndEncryptPassword(applicationSecurityMinimumPasswordLength, applicationSecurityPasswordManagementMode);
			}

			if (user.Groups != null && user.Groups.Length > 0)
			{
				// The first group decides the mode for the whole list. If it has an Id, every
				// group is treated by id, and a later group with no Id makes the (int) cast throw.
				// Otherwise every group is treated by name.
				if (user.Groups[0].Id != null)
				{
					int[] intGroupIds = new int[user.Groups.Length];

					for (int i = 0; i < user.Groups.Length; i++)
					{
						int intGroupId = (int) user.Groups[i].Id;
						// An id of zero or less stops creation before any row is written.
						if (intGroupId > 0)
						{
							intGroupIds[i] = intGroupId;
						}
						else
						{
							throw new Exception("Some group associations have an invalid id. The user was not created.");
						}
					}

					FilterCriteriaCollection criteria = new FilterCriteriaCollection();
					criteria.Add(new FilterCriteria("GROUP_IDS_IN", intGroupIds, ComparisonOperators.In));
					criteria.Add(new FilterCriteria("ID_DIRECTORY", user.DirectoryId, ComparisonOperators.Equal));
					// Requiring DATASOURCE_QUERY to be null excludes query-based groups, and the
					// directory filter excludes groups of other directories, so both kinds count
					// as missing.
					criteria.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNull));

					DataSet groupsDataSet = GetGroups(0, 0, new string[]{ "ID_GROUP" }, null, criteria);
					int numberOfGroups = groupsDataSet.Tables["GROUPS"].Rows.Count;
		
					// Comparing the number of rows found with the number requested detects unknown
					// ids, virtual groups and groups in other directories. For example, ids {3, 7}
					// where only 3 qualifies return one row: without the flag creation stops, and
					// with it only group 3 is linked.
					if (user.Groups != null && numberOfGroups != user.Groups.Length && ignoreMissingAssociations == false)
					{
						groupsDataSet.Dispose();
						throw new Exception("Some group associations could not be added. The user was not created.");
					}

					// Each qualifying group becomes one USERS_GROUPS row that points at the new
					// user's id.
					foreach (DataRow groupRow in groupsDataSet.Tables["GROUPS"].Rows)
					{
						DataRow usersGroupsRow = usersDataSet.Tables["USERS_GROUPS"].NewRow();
						usersGroupsRow["ID_USER"] = user.Id;
						usersGroupsRow["ID_GROUP"] = Convert.ToInt32(groupRow["ID_GROUP"]);
						usersDataSet.Tables["USERS_GROUPS"].Rows.Add(usersGroupsRow);
					}
				}
				else if (!string.IsNullOrEmpty(user.Groups[0].Name))
				{
					string[] strGroupIds = new string[user.Groups.Length];

					for (int i = 0; i < user.Groups.Length; i++)
					{
						// Each name must be non-empty. The query below then applies the same
						// directory and non-virtual filters as the id branch, matched by name.
						if (user.Groups[i].Name != string.Empty)
						{
							strGroupIds[i] = user.Groups[i].Name;
						}
						else
						{
							throw new Exception("Some group associations are missing a name. The user was not created.");
						}
					}

					FilterCriteriaCollection criteria = new FilterCriteriaCollection();
					criteria.Add(new FilterCriteria("GROUP_NAMES_IN", strGroupIds, ComparisonOperators.In));
					criteria.Add(new FilterCriteria("ID_DIRECTORY", user.DirectoryId, ComparisonOperators.Equal));
					criteria.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNull));

					DataSet groupsDataSet = GetGroups(0, 0, new string[]{"ID_GROUP"}, null, criteria);
					int numberOfGroups = groupsDataSet.Tables["GROUPS"].Rows.Count;
		
					// The same count check as the id branch, so an unknown or virtual group name
					// is handled the same way as a bad id.
					if (user.Groups != null && numberOfGroups != user.Groups.Length && ignoreMissingAssociations == false)
					{
						groupsDataSet.Dispose();
						throw new Exception("Some group associations could not be added. The user was not created.");
					}

					foreach (DataRow groupRow in groupsDataSet.Tables["GROUPS"].Rows)
					{
						DataRow usersGroupsRow = usersDataSet.Tables["USERS_GROUPS"].NewRow();
						usersGroupsRow["ID_USER"] = user.Id;
						usersGroupsRow["ID_GROUP"] = Convert.ToInt32(groupRow["ID_GROUP"]);
						usersDataSet.Tables["USERS_GROUPS"].Rows.Add(usersGroupsRow);
					}
				}
				else
				{
					// Reached when the first group has neither an Id nor a non-empty name.
					throw new Exception("Some group associations are missing an id or a name. The user was not created. All groups must have either an id or a name, the API does not support mixed ids and names.");
				}
			}

			// MapToDataRow copies the user's fields first. The id, UTC timestamps and three "N"
			// flags are set afterwards, so they take precedence over anything the mapping wrote.
			user.MapToDataRow(userRow);
			userRow["ID_USER"] = user.Id;
			userRow["DATE_CREATION"] = DateTime.UtcNow;
			userRow["DATE_UPDATE"] = DateTime.UtcNow;
			userRow["BUILTIN"] = "N";
			userRow["READONLY"] = "N";
			userRow["ARCHIVE"] = "N";

			userProfileRow["ID_USER"] = user.Id;
			userProfileRow["ID_PROFILE"] = user.ProfileId;
			usersDataSet.Tables["USERS"].Rows.Add(userRow);
			usersDataSet.Tables["USERS_PROFILE"].Rows.Add(userProfileRow);
			// One UpdateUser call persists the user, profile and group rows together from the same
			// data set.
			UpdateUser(usersDataSet);

			return (int) user.Id;
		}

		/// <summary>
		/// Mirrors the create overload for updates. An XML userDefinition can be overridden by
		/// top-level TimeZoneId and Language entries, while a flat table is mapped directly with
		/// missing associations ignored. A null or empty table throws before the User overload is
		/// called for the given username.
		/// </summary>
		public void UpdateUserWithBusinessLogic(string username, Hashtable userProperties, int applicationSecurityMinimumPasswordLength, string applicationSecurityPasswordManagementMode)
		{
			bool ignoreMissingAssociations = false;
			User user;

			if (userProperties != null && userProperties.Count > 0)
			{
				if (userProperties.Contains("userDefinition"))
				{
					if (userProperties["userDefinition"] != null)
					{
						user = new User();
						user.LoadDefinitionFromXml(Convert.ToString(userProperties["userDefinition"]));
						if (userProperties.Contains("ignoreMissingAssociations"))
						{
							ignoreMissingAssociations = Convert.ToBoolean(userProperties["ignoreMissingAssociations"]);
						}
						// These overrides apply only on the XML route; the flat route already
						// reads TimeZoneId and Language in CreateUserObjectFromHashTable.
						if (userProperties.Contains("TimeZoneId"))
						{
							user.TimeZoneId = DataAccess.GetInt32FieldValue(userProperties["TimeZoneId"],0);
						}
						if (userProperties.Contains("Language"))
						{
							user.Language = DataAccess.GetStringFieldValue(userProperties["Language"]);
						}
					}
					else
					{
						throw new Exception("The user definition is required and cannot be empty.");
					}
				}
				else
				{
					user = CreateUserObjectFromHashTable(userProperties);
					ignoreMissingAssociations = true;
				}
			}
			else
			{
				throw new Exception("There is no field to update.");
			}

			UpdateUserWithBusinessLogic(username, user, ignoreMissingAssociations, applicationSecurityMinimumPasswordLength, applicationSecurityPasswordManagementMode);
		}
	}
}
