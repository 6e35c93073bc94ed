/*
 * Reads groups, memberships, users and manager links from an LDAP directory through
 * System.DirectoryServices and writes them as rows into DataSet tables the caller supplies.
 * LoadGroups and LoadUsers both split a query of the form <root>;filter;attributes;scope with
 * ParseLdapQuery, choose bind flags from the credentials and the root's port, run one paged
 * search, and map each result through a Hashtable whose keys are column names and whose values are
 * LDAP attribute names. Failures on a single object do not stop the run: they are gathered into
 * keyed Hashtables returned through the errors out parameter. Failures of the bind or of the
 * search itself are rethrown after disposal. Binary objectSid values are turned into text through
 * the native ConvertSidToStringSid call.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using Selnotec.My.Collections;

namespace Selnotec.Directories.Synchronization.Connectors;

/// <summary>
/// All members are static and the class holds no state, so calls may come in any order; each load
/// opens and disposes its own root entry, searcher and result collection.
/// </summary>
public class LdapConnector
{
    #region DllImport

    /// <summary>
    /// Win32 call that writes the textual S-1-... form of the binary SID at sid into pStringSid and
    /// returns false on failure, leaving the string unset.
    /// </summary>
    [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool ConvertSidToStringSid(
        IntPtr sid,
        [MarshalAs(UnmanagedType.LPTStr)] ref string pStringSid);
    #endregion

    /// <summary>
    /// Used for string columns whose MaxLength is -1, which is how DataColumn marks no limit, so
    /// such values are still cut to 255 characters.
    /// </summary>
    private const int StringFieldMaxSize = 255;

    #region Load groups & memberships
    /// <summary>
    /// Fills tableIdentifier with one row per group found and relationshipsTableIdentifier with one
    /// row per member that can be resolved; on return, errors holds GroupErrors, GroupWarnings and
    /// MemberErrors. groupFields must map syncFieldGroup, and userFields must map syncFieldUser and
    /// LASTNAME.
    /// </summary>
    public static void LoadGroups(string ldapQuery, string ldapQueryUser, string ldapUsername, string ldapPassword
        , string syncFieldUser, string syncFieldGroup, string syncFieldUserPrefix, string syncFieldGroupPrefix
        , string prefixSyncUser, string prefixSyncGroup, DataSet groupDataSet, string tableIdentifier , string relationshipsTableIdentifier
        , Hashtable groupFields, Hashtable userFields, int pageSize, bool isSyncGroupMembersUsedInParticipantOnly
        , List<string> listGroupsUsedInParticipant, out Hashtable errors)
    {
        errors = new Hashtable();

        var queryResultSet = new Hashtable();
        var groupWarnings = new Hashtable();
        var memberErrors = new Hashtable();

        var colGroupFields = groupFields ;

        // LDAP attribute that identifies the group in association rows; with no mapping for
        // syncFieldGroup this line throws NullReferenceException before any search starts.
        var sSyncFieldGroup = groupFields[syncFieldGroup].ToString();
        string objSId = null;
        // The SID column is converted from bytes only when OBJECTSID is mapped to the objectSid
        // attribute (compared without case); otherwise it is read like any other attribute.
        var hasObjSid = groupFields.ContainsKey("OBJECTSID") && groupFields["OBJECTSID"].ToString().Equals("objectSid", StringComparison.OrdinalIgnoreCase);
        var hParams = ParseLdapQuery(ldapQuery);

        var ldapRootPath = (string)hParams["ROOT"];
        var ldapRootPathPrefix = (string)hParams["ROOT_PREFIX"];
        var ldapFilter = (string)hParams["FILTER"];
        var ldapAttributes = (string[])hParams["ATTRIBUTS"];
        var ldapScope = (string)hParams["SCOPE"];

        AuthenticationTypes authTypes;
        if (string.IsNullOrEmpty(ldapUsername))
        {
            authTypes = AuthenticationTypes.Anonymous;

            ldapUsername = string.Empty;
            ldapPassword = string.Empty;
        }
        else
        {
            if (!ldapRootPathPrefix.EndsWith(":636/", StringComparison.OrdinalIgnoreCase))
                authTypes =
                    AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing;
            else
                authTypes = AuthenticationTypes.Secure | AuthenticationTypes.Encryption;
        }

        // An empty scope part searches one level below the root; otherwise the text is parsed
        // without case, so subtree becomes SearchScope.Subtree, and an unknown name throws
        // ArgumentException.
        var scope = string.IsNullOrEmpty(ldapScope)
            ? SearchScope.OneLevel
            : (SearchScope)Enum.Parse(typeof(SearchScope), ldapScope, true);

        // If the constructor fails, the exception is rethrown; the searcher and results do not
        // exist yet, so there is nothing else to dispose.
        DirectoryEntry dirEntry = null;
        try
        {
            dirEntry = new DirectoryEntry(ldapRootPath, ldapUsername, ldapPassword, authTypes);
        }
        catch
        {
            dirEntry?.Dispose();
            throw;
        }

        // A PageSize above zero makes the search paged, so the server's per-query size limit does
        // not cut the results short; CacheResults false stops the results from being cached on the
        // client.
        var dirSearcher = new DirectorySearcher(dirEntry, ldapFilter, ldapAttributes, scope)
        {
            SizeLimit = 1000000000,
            PageSize = pageSize,
            CacheResults = false
        };
        //Important to delete result collections
        var searchResults = dirSearcher.FindAll();
        // Everything after FindAll runs inside this try, so the result collection, the root entry
        // and the searcher are disposed on both paths. The errors entries are added only when the
        // loop completes, because any failure here is rethrown.
        try
        {
            DirectoryEntry entry;
            foreach (SearchResult result in searchResults)
            {
                var isValidObject = true;

                try
                {
                    entry = result.GetDirectoryEntry();
                }
                catch (Exception exception)
                {
                    // The entry has no usable name at this point, so the message is stored under a
                    // fresh GUID key, regenerated until it is unused, so that no error overwrites
                    // another.
                    string key;
                    do
                    {
                        key = Guid.NewGuid().ToString();
                    } while (queryResultSet.ContainsKey(key));

                    queryResultSet.Add(key, exception.Message);
                    continue;
                }

                // Each key of colGroupFields is used as a column name of the group table; a key
                // with no matching column throws out of LoadGroups, since this loop is outside the
                // inner try.
                var row = groupDataSet.Tables[tableIdentifier].NewRow();
                foreach (string field in colGroupFields.Keys)
                {
                    // A group without the mapped SID attribute is marked invalid, so its row is
                    // never added and its members are never read.
                    if ((field == "OBJECTSID") & hasObjSid) {
                        if (entry.Properties.Contains((string)colGroupFields["OBJECTSID"]))
                        {
                            objSId = ConvertSidToString(entry.Properties[(string)colGroupFields["OBJECTSID"]].Value
                                as byte[]);
                            row[field] = objSId;
                        }
                        else
                        {
                            isValidObject = false;
                        }
                        continue;
                    }

                    // A missing attribute reads as null and becomes an empty string here, and the
                    // else branch below then stores it as null.
                    var fieldValue = entry.Properties[(string)colGroupFields[field]].Value?.ToString() ?? "";

                    //If the attribut value is not null
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        // The group name gets the prefix first, so the prefixed name is truncated
                        // like any other value when it passes the column limit.
                        if (field == "GROUPNAME")
                        {
                            fieldValue = prefixSyncGroup + fieldValue;
                        }
                        // Example: a three-character prefix on a 260-character name gives 263
                        // characters, which are cut to 255 with one warning kept per entry name
                        // and field.
                        var maxLength = groupDataSet.Tables[tableIdentifier].Columns[field].MaxLength;
                        if (maxLength == -1)
                            maxLength = StringFieldMaxSize;
                        if (maxLength > 0 &&
                            fieldValue.Length > maxLength)
                        {
                            fieldValue = fieldValue.Substring(0, maxLength);

                            if (!groupWarnings.ContainsKey(entry.Name + ";" + field))
                            {
                                groupWarnings.Add(
                                    entry.Name + ";" + field,
                                    entry.Name + " : Group has a " + field +
                                    " value longer than " + maxLength +
                                    " characters limit. The value will be truncated!");
                            }
                        }
                    }
                    else
                    {
                        // If the attribut value is null, use DBNull.Value
                        fieldValue = null;
                    }

                    row[field] = fieldValue;
                }

                // The row is added first, inside this try, so a failure of Rows.Add such as a
                // constraint violation is logged as a group error and that group's members are
                // then skipped.
                if (isValidObject)
                {
                    try
                    {
                        groupDataSet.Tables[tableIdentifier].Rows.Add(row);

                        string syncFieldGroupValue;
                        // For objectSid the sync value is the SID string computed in the field
                        // loop above; for any other attribute it is the raw value cast to string,
                        // which throws for a non-string value and lands in the group error
                        // handler.
                        if (sSyncFieldGroup.Equals("objectSid", StringComparison.OrdinalIgnoreCase)) {
                            syncFieldGroupValue = objSId;
                        } else {
                            syncFieldGroupValue = (string) entry.Properties[sSyncFieldGroup].Value;
                        }

                        // When the participant-only option is set, memberships are read only for
                        // groups whose sync value appears in listGroupsUsedInParticipant; the
                        // group row itself is kept either way.
                        if (!isSyncGroupMembersUsedInParticipantOnly || listGroupsUsedInParticipant.Contains(syncFieldGroupValue)) {
                            var count = entry.Properties["member"].Count;
                            if (count > 0) {

                                // Below 1500 values the member attribute already on the entry is
                                // used directly. Larger groups go through ranged retrieval, where
                                // the server hands out the attribute in slices, and 1500 is the
                                // slice size requested each time.
                                if (count < 1500) {
                                    for (var i = 0; i < count; i++) {
                                        string dnMember = entry.Properties["member"][i].ToString();
                                        CreateUserGroupAssociation(groupDataSet, dnMember, syncFieldGroup,
                                            syncFieldGroupPrefix, prefixSyncGroup, syncFieldGroupValue,
                                            relationshipsTableIdentifier, userFields, syncFieldUser, prefixSyncUser,
                                            syncFieldUserPrefix, ldapRootPathPrefix, ldapUsername, ldapPassword,
                                            authTypes, entry, memberErrors);
                                    }
                                }
                                else {
                                    // Searcher rooted at the group entry itself; on each pass it
                                    // loads only the one ranged member attribute.
                                    var orgSearcher = new DirectorySearcher(entry) { Filter = "(objectClass=*)" };

                                    try {
                                        var min = (uint)0;
                                        var max = min + 1499; // Get 1500 users

                                        var bReachEnd = false;
                                        var bFinishIteration = false;

                                        // Slices are requested as member;range=min-max in steps of
                                        // 1500. When the exact requested name is missing from the
                                        // result, because the server names the last slice with an
                                        // open end, bReachEnd switches to member;range=min-* while
                                        // min stays put. Example with 3200 members: 0-1499, then
                                        // 1500-2999, then 3000-4499 is missing, then 3000-* is
                                        // read and the loop ends. A second missing reply also ends
                                        // the loop.
                                        do {
                                            var directoryParam =
                                                bReachEnd == false
                                                    ? string.Format("member;range={0}-{1}", min, max)
                                                    : string.Format("member;range={0}-*", min);

                                            // Clearing first keeps exactly one name in
                                            // PropertiesToLoad, the same name that is looked up in
                                            // the result below.
                                            orgSearcher.PropertiesToLoad.Clear();
                                            orgSearcher.PropertiesToLoad.Add(directoryParam);

                                            //here we know there will be only one result
                                            var oSResult = orgSearcher.FindOne();
                                            if (oSResult.Properties.Contains(directoryParam)) {
                                                foreach (var member in oSResult.Properties[directoryParam]) {
                                                    var dnMember = member.ToString();
                                                    CreateUserGroupAssociation(groupDataSet, dnMember, syncFieldGroup,
                                                        syncFieldGroupPrefix, prefixSyncGroup, syncFieldGroupValue,
                                                        relationshipsTableIdentifier, userFields, syncFieldUser, prefixSyncUser,
                                                        syncFieldUserPrefix, ldapRootPathPrefix, ldapUsername, ldapPassword,
                                                        authTypes, entry, memberErrors);
                                                }

                                                if (bReachEnd)
                                                    bFinishIteration = true;
                                            }
                                            else {
                                                if (!bReachEnd)
                                                    bReachEnd = true;
                                                else
                                                    bFinishIteration = true;
                                            }

                                            if (!bReachEnd) {
                                                min = max + 1;
                                                max = min + 1499;
                                            }
                                        } while (!bFinishIteration);
                                    }
                                    catch (Exception exception) {
                                        // Any failure while reading ranges, including a null
                                        // result from FindOne, is kept once per group under
                                        // name;member. Associations already added for that group
                                        // stay in the table.
                                        if (!memberErrors.ContainsKey(entry.Name + ";member"))
                                            memberErrors.Add(entry.Name + ";member", entry.Name + " : " + exception.Message);
                                    }
                                    finally{
                                        orgSearcher.Dispose();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Only the first failure for each group name is kept.
                        if (!queryResultSet.ContainsKey(entry.Name + ";group"))
                            queryResultSet.Add(entry.Name + ";group", entry.Name + " : " + exception.Message);
                    }
                }
            }


            // The three tables are grouped under fixed names for the caller.
            errors.Add("GroupErrors", queryResultSet);
            errors.Add("GroupWarnings", groupWarnings);
            errors.Add("MemberErrors", memberErrors);
            searchResults?.Dispose();
            dirEntry?.Dispose();
            dirSearcher?.Dispose();
        }
        catch
        {
            searchResults?.Dispose();
            dirEntry?.Dispose();
            dirSearcher?.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Adds one association row linking the group's sync value to the member's user sync value. The
    /// member is read through its own DirectoryEntry, built from the root prefix and its DN with
    /// the caller's credentials and bind flags. Failures are stored in memberErrors under
    /// groupName;memberDN, so one message is kept per member and group.
    /// </summary>
    private static void CreateUserGroupAssociation(DataSet groupDataSet, string dnMember, string syncFieldGroup, string syncFieldGroupPrefix, string prefixSyncGroup, string groupSyncFieldValue,
            string relationshipsTableIdentifier, Hashtable userFields, string syncFieldUser, string prefixSyncUser, string syncFieldUserPrefix, string ldapRootPathPrefix, string ldapUsername, string ldapPassword, AuthenticationTypes authTypes, DirectoryEntry dirEntry, Hashtable memberErrors) {
        // These two lookups sit outside the try blocks, so a missing syncFieldUser or LASTNAME
        // mapping throws back to LoadGroups. There it is recorded as a group error on the direct
        // path or as a member error on the ranged path, and the remaining members of that group
        // are skipped.
        var ldapSyncFieldUser = userFields[syncFieldUser].ToString();
        var ldapLastNameFieldUser = userFields["LASTNAME"].ToString();

        try {
            if (!string.IsNullOrEmpty(dnMember)) {
                // A slash inside a DN is escaped so that the ADSI path built below does not read
                // it as the separator after the server part; for example CN=A/B,OU=x becomes
                // CN=A\/B,OU=x.
                dnMember = dnMember.Replace("/", @"\/");
            }

            try {
                var deMember = new DirectoryEntry(ldapRootPathPrefix + dnMember, ldapUsername,
                    ldapPassword, authTypes);

                var associationRow =
                    groupDataSet.Tables[relationshipsTableIdentifier].NewRow();

                // The group key column is named syncFieldGroupPrefix + syncFieldGroup. The group
                // prefix is added only for GROUPNAME, which matches the prefixed GROUPNAME written
                // into the group table, so both values compare equal.
                if (syncFieldGroup == "GROUPNAME") {
                    associationRow[syncFieldGroupPrefix + syncFieldGroup] =
                        prefixSyncGroup + groupSyncFieldValue;
                }
                else {
                    associationRow[syncFieldGroupPrefix + syncFieldGroup] = groupSyncFieldValue;
                }

                string syncFieldUserValue;
                // As for groups, an objectSid sync field is converted from bytes to its string
                // form; a member without a SID gives a null array, and the conversion then throws,
                // which is caught below.
                if (ldapSyncFieldUser.Equals("objectSid", StringComparison.OrdinalIgnoreCase))
                {
                    syncFieldUserValue = ConvertSidToString(deMember.Properties[ldapSyncFieldUser].Value
                                                            as byte[]);
                }
                else
                {
                    syncFieldUserValue = (string) deMember.Properties[ldapSyncFieldUser].Value;
                }

                // A member with no sync value or no last name is dropped without a row and without
                // an error.
                if (string.IsNullOrEmpty(syncFieldUserValue) ||
                    string.IsNullOrEmpty(
                        (string) deMember.Properties[ldapLastNameFieldUser].Value))
                    return;

                // Likewise, the user prefix goes only on USERNAME, matching the prefixed USERNAME
                // that LoadUsers writes.
                if (syncFieldUser == "USERNAME") {
                    associationRow[syncFieldUserPrefix + syncFieldUser] =
                        prefixSyncUser + syncFieldUserValue;
                }
                else {
                    associationRow[syncFieldUserPrefix + syncFieldUser] = syncFieldUserValue;
                }

                groupDataSet.Tables[relationshipsTableIdentifier].Rows.Add(associationRow);
            }
            catch (Exception exception) {
                if (!memberErrors.ContainsKey(dirEntry.Name + ";" + dnMember))
                    memberErrors.Add(dirEntry.Name + ";" + dnMember,
                        dnMember + " : " + exception.Message);
            }

        }
        catch { }
    }
    #endregion

    #region Load users

    /// <summary>
    /// Fills tableIdentifier with one row per user. When a MANAGER mapping exists, it also fills
    /// hierarchyTableIdentifier with one USERNAME and MANAGER row per user. errors receives
    /// UserErrors, UserWarnings and ManagerErrors. Binding, scope, paging and disposal work as in
    /// LoadGroups.
    /// </summary>
    public static void LoadUsers(string ldapQuery, string ldapUsername, string ldapPassword , string syncFieldUser
        , string prefixSyncUser , DataSet userDataSet, string tableIdentifier ,string hierarchyTableIdentifier
        , Hashtable userFields, int pageSize, out Hashtable errors)
    {
        string prefixValue = null;
        errors = new Hashtable();

        var queryResultSet = new Hashtable();
        var userWarnings = new Hashtable();
        var managerErrors = new Hashtable();

        // Same test as in LoadGroups; on a Hashtable, Contains and ContainsKey both check keys.
        var objSIdExist = userFields.Contains("OBJECTSID") && userFields["OBJECTSID"].ToString().Equals("objectSid", StringComparison.OrdinalIgnoreCase);

        // The column types decide below whether an attribute is parsed as a number.
        var columns = userDataSet.Tables[tableIdentifier].Columns;

        var hParams = ParseLdapQuery(ldapQuery);

        var ldapRootPath = (string)hParams["ROOT"];
        var ldapRootPathPrefix = (string)hParams["ROOT_PREFIX"];
        var ldapFilter = (string)hParams["FILTER"];
        var ldapAttributes = (string[])hParams["ATTRIBUTS"];
        var ldapScope = (string)hParams["SCOPE"];

        AuthenticationTypes authTypes;
        if (string.IsNullOrEmpty(ldapUsername))
        {
            authTypes = AuthenticationTypes.Anonymous;

            ldapUsername = string.Empty;
            ldapPassword = string.Empty;
        }
        else
        {
            if (!ldapRootPathPrefix.EndsWith(":636/", StringComparison.OrdinalIgnoreCase))
                authTypes = AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing;
            else
                authTypes = AuthenticationTypes.Secure | AuthenticationTypes.Encryption;
        }

        var scope = string.IsNullOrEmpty(ldapScope) ? SearchScope.OneLevel : (SearchScope)Enum.Parse(typeof(SearchScope), ldapScope, true);

        DirectoryEntry dirEntry = null;
        try
        {
            dirEntry = new DirectoryEntry(ldapRootPath, ldapUsername, ldapPassword, authTypes);
        }
        catch
        {
            dirEntry?.Dispose();
            throw;
        }

        var dirSearcher = new DirectorySearcher(dirEntry, ldapFilter, ldapAttributes, scope)
        {
            SizeLimit = 1000000000,
            PageSize = pageSize,
            CacheResults = false };

        //Important to delete result collections
        var searchResults = dirSearcher.FindAll();

        try
        {
            DirectoryEntry entry;
            foreach (SearchResult result in searchResults)
            {
                try
                {
                    entry = result.GetDirectoryEntry();
                }
                catch(Exception exception)
                {
                    string key;
                    do
                    {
                        key = Guid.NewGuid().ToString();
                    } while (queryResultSet.ContainsKey(key));

                    queryResultSet.Add(key, exception.Message);
                    continue;
                }

                // specific part : the objectClass Computer must be out of the sync

                try
                {
                    // Users whose last objectClass value is computer, compared in upper case, are
                    // skipped. The cast needs a multi-valued objectClass: a single value or none
                    // throws, and the entry is then logged once under name;objectClass and
                    // skipped.
                    object[] objClasses = (object[])entry.Properties["objectClass"].Value;
                    if (objClasses[objClasses.Length - 1].ToString().ToUpperInvariant() == "COMPUTER")
                    {
                        continue;
                    }
                }
                catch(Exception exception)
                {
                    if (!queryResultSet.ContainsKey(entry.Name + ";objectClass"))
                    {
                        queryResultSet.Add(entry.Name + ";objectClass", entry.Name + " : " + exception.Message);
                    }

                    continue;
                }

                // end specific part

                var row = userDataSet.Tables[tableIdentifier].NewRow();
                object objSId;

                foreach (string field in userFields.Keys)
                {
                    // A SID attribute that is missing or renders as empty gives DBNull; otherwise
                    // the bytes are converted to their S-1-... string.
                    if (field == "OBJECTSID" && objSIdExist)
                    {
                        //OBJECTSID in SQL must be a string while in Active Directory it is a byte[]
                        var sid = entry.Properties[(string)userFields["OBJECTSID"]].Value as byte[];
                        if (string.IsNullOrEmpty(entry.Properties[(string) userFields["OBJECTSID"]].Value?.ToString()))
                        {
                            row[field] = DBNull.Value;
                        }
                        else
                        {
                            objSId = ConvertSidToString(sid);
                            row[field] = objSId;    
                        }
                    }
                    else
                    {
                        // MANAGER holds a DN rather than a column value and is resolved after this
                        // loop.
                        if (field == "MANAGER") continue;

                        var fieldValue = entry.Properties[(string)userFields[field]].Value?.ToString() ?? "";

                        // Int32 and Decimal columns both receive an int: 42 stays 42, while empty
                        // or non-integer text such as 4.5 gives -1.
                        if ((columns[field].DataType == Type.GetType("System.Int32")) || (columns[field].DataType == Type.GetType("System.Decimal")))
                        {
                            row[field] = int.TryParse(fieldValue, out var code) ? code : -1;
                        }
                        else
                        {
                            // USERNAME gets the prefix and is stored without the length check that
                            // other string columns get; the prefixed value is kept for the
                            // hierarchy row.
                            if (field == "USERNAME")
                            {
                                row[field] = (prefixSyncUser + fieldValue);
                                prefixValue = (string)row[field];
                            }
                            else
                            {
                                // Same rule as for groups: -1 means 255, and a longer value is
                                // cut, with one warning kept per entry name and field.
                                var maxlength = userDataSet.Tables[tableIdentifier].Columns[field].MaxLength;
                                if (maxlength == -1) maxlength = StringFieldMaxSize;
                                if (maxlength > 0 && fieldValue.Length > maxlength)
                                {
                                    fieldValue = fieldValue.Substring(0, maxlength);

                                        if (!userWarnings.ContainsKey(entry.Name + ";" + field))
                                            userWarnings.Add(entry.Name + ";" + field, entry.Name + " : User has a " + field + " value longer than " + maxlength + " characters limit. The value will be truncated!");
                                }
                                row[field] = fieldValue;                                    
                            }
                        }
                    }
                }
                if (userFields.ContainsKey("MANAGER"))
                {
                    string managerId = null;
                    string managerSId = null;
                    // The manager DN is bound as its own DirectoryEntry under the root prefix,
                    // with slashes escaped. The manager's USERNAME-mapped attribute and SID are
                    // then read from that entry.
                    var managerDn = (string)entry.Properties[userFields["MANAGER"].ToString()].Value;
                    if (!string.IsNullOrEmpty(managerDn))
                    {
                        try
                        {
                            var managersEntry = new DirectoryEntry(ldapRootPathPrefix + Regex.Replace(managerDn, @"/", @"\/"), ldapUsername,
                                ldapPassword, authTypes);
                            managerId = (string)managersEntry.Properties[userFields["USERNAME"].ToString()].Value;

                            if (!string.IsNullOrEmpty(managersEntry.Properties[(string) userFields["OBJECTSID"]].Value?.ToString()))
                            {
                                managerSId = ConvertSidToString(
                                    managersEntry.Properties[(string) userFields["OBJECTSID"]].Value as byte[]);
                            }

                            managersEntry.Dispose();
                        }
                        catch(Exception exception)
                        {
                            // A failure leaves managerId and managerSId null and records one error
                            // per user and manager DN; the hierarchy row below is still written.
                            if (!managerErrors.ContainsKey(entry.Name + ";" + managerDn))
                            {
                                managerErrors.Add(entry.Name + ";" + managerDn, managerDn + " : " + exception.Message);
                            }
                        }
                    }

                    // A hierarchy row is written whenever a prefixed user name is known. MANAGER
                    // is null when the user has no manager or the manager could not be read, and
                    // MANAGER_OBJECTSID is set only when a SID was found.
                    if (!string.IsNullOrEmpty(prefixValue))
                    {
                        var managerRow = userDataSet.Tables[hierarchyTableIdentifier].NewRow();
                        managerRow["USERNAME"] = prefixValue;
                        managerRow["MANAGER"] = managerId;

                        if (!string.IsNullOrEmpty(managerSId))
                        {
                            managerRow["MANAGER_OBJECTSID"] = managerSId;
                        }

                        userDataSet.Tables[hierarchyTableIdentifier].Rows.Add(managerRow);
                    }
                }
                userDataSet.Tables[tableIdentifier].Rows.Add(row);

                entry.Dispose();
            }

            errors.Add("UserErrors", queryResultSet);
            errors.Add("UserWarnings", userWarnings);
            errors.Add("ManagerErrors", managerErrors);

            searchResults?.Dispose();
            dirSearcher?.Dispose();
            dirEntry?.Dispose();

        }
        catch
        {
            searchResults?.Dispose();
            dirSearcher?.Dispose();
            dirEntry?.Dispose();
            throw;
        }
    }
    #endregion

    // Returns a KeyedList with the LDAP Attributes from the LDAP query.
    public static KeyedList GetLdapAttributes(string ldapQuery)
    {
        var attributes = new KeyedList();
        ldapQuery += !ldapQuery.EndsWith(";") ? ";" : "";

        try
        {
            // The third semicolon-separated part holds comma-separated attribute names. A query
            // with fewer parts throws IndexOutOfRangeException, which is swallowed below, so an
            // empty list comes back. Example: <r>;(f);cn, mail;subtree gives cn and mail, trimmed,
            // each used as both key and value.
            var lAttributes = ldapQuery.Split(';')[2].Split(',');
            foreach (var attribute in lAttributes)
            {
                var sAttribute = attribute.Trim();
                if (!string.IsNullOrEmpty(sAttribute))
                    attributes.Add(sAttribute, sAttribute);
            }
        }

        catch
        {
        }

        attributes.Sort(KeyedListSortOrder.None);
        return attributes;
    }

    // Returns a string properly formatted LDAP query.
    public static string FormatLdapQuery(string ldapQuery)
    {
        // The first part gets < and > only where they are missing; the opening check looks only at
        // its first character. The other parts are copied unchanged and a trailing semicolon is
        // ensured. Example: DC=x;(objectClass=user);cn becomes
        // <DC=x>;(objectClass=user);cn;subtree.
        var queryParts = ldapQuery.Split(';');
        var result = (queryParts[0].IndexOf("<", 0, 1, StringComparison.Ordinal) >= 0 ? "" : "<")
            + queryParts[0]
            + (queryParts[0].EndsWith(">") ? "" : ">");

        for (var i = 1; i < queryParts.Length; i++)
        {
            result += ";" + queryParts[i];
        }
        result += result.EndsWith(";") ? "" : ";";
        // A non-empty fourth part means the scope is already there: for example "<r>;f;a" or
        // "<r>;f;a;" gets "subtree" added.
        result += queryParts.Length < 4 || queryParts[3].Length == 0 ? "subtree" : "";
        return result;
    }

    #region LDAP Query Handling
    //Private methods
    private static Hashtable ParseLdapQuery(string ldapQuery)
    {
        string[] attributes = null;
        var separator = " ,";
        var result = new Hashtable();
        var pattern = new Regex(@"\<([^;]*)\>;([^;]*);([^;]*);(.*)");
        var prefix = new Regex(@"(.*\/\/.*\/)");
        var groups = pattern.Match(ldapQuery).Groups;

        var items = new string[groups.Count];
        string value;

        // items[i] receives the last capture of group i; the attributes, filter and root are then
        // read from items by group number.
        for (var i = 0; i < groups.Count; i++)
        {
            var captures = groups[i].Captures;
            var count = captures.Count;
            for (var j = 0; j < count; j++)
            {
                items[i] = captures[j].ToString();
            }
        }

        value = items[3];

        for (var i = 0; i < 10; i++)
        {
            attributes = value.Split(separator.ToCharArray(), i);
        }

        result["ROOT"] = items[1];
        result["ROOT"] = ReplaceCi(Convert.ToString(result["ROOT"]), "ldap://", "LDAP://");
        result["FILTER"] = items[2];
        // SCOPE is everything after the third semicolon, so subtree; yields subtree.
        result["SCOPE"] = items[4].Replace(";", "");
        result["ATTRIBUTS"] = attributes;
        result["ROOT_PREFIX"] = prefix.Match(Convert.ToString(result["ROOT"])).Value;

        if (string.IsNullOrEmpty(Convert.ToString(result["ROOT_PREFIX"])))
        {
            result["ROOT_PREFIX"] = result["ROOT"] + @"/";
        }

        return result;
    }

    /// <summary>
    /// The native call reads the SID through a pointer, so the bytes are copied into unmanaged
    /// memory for the call and freed afterwards. If the call fails, stringSid stays null and null
    /// is returned; a null array throws at .Length.
    /// </summary>
    private static string ConvertSidToString(byte[] byteObjectId)
    {
        string stringSid = null;

        var ptrSid = Marshal.AllocHGlobal(byteObjectId.Length);
        Marshal.Copy(byteObjectId, 0, ptrSid, byteObjectId.Length);

        ConvertSidToStringSid(ptrSid, ref stringSid);

        Marshal.FreeHGlobal(ptrSid);

        return stringSid;
    }

    public static string ReplaceCi(string input, string oldValue, string newValue)
    {
        var insensitiveValueReplace = new Regex(oldValue, RegexOptions.IgnoreCase | RegexOptions.Multiline);

        return insensitiveValueReplace.Replace(input, newValue);
    }
    #endregion
}
