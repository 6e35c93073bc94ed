/*
 * Loads delimited text files into DataSet tables: users with a user-to-manager table, groups, and
 * user-group relationship rows. LoadUsers and LoadGroups each turn a map of dataset column to file
 * header name into a lowercase header-to-column lookup and pass it to LoadDataSetFromCsvFile. That
 * method reads the header, splits each later line on delimiters outside double quotes, converts
 * each mapped value by column and adds one row per line. Hex objectSid values become SID strings
 * through Win32 calls, and rows the table rejects are skipped without error.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;



namespace Selnotec.Directories.Synchronization.Connectors
{
    /// <summary>
    /// Holds no state; every member is static and each load opens and closes its own reader.
    /// </summary>
    public class TextConnector
    {
        #region Interop

        /// <summary>
        /// Turns a binary SID into its string form; the string it returns must be released with
        /// LocalFree.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal extern static bool ConvertSidToStringSid(IntPtr sid, out IntPtr pStringSid);

        [DllImport("kernel32.dll", SetLastError = true)]
        private extern static IntPtr LocalFree(IntPtr hMem);

        #endregion

        /// <summary>
        /// Fills two tables of the same DataSet in order: the groups file first, then the
        /// relationships file. syncFieldGroup and syncFieldUser must be keys of groupFields and
        /// userFields, or the lookups below yield null and ToString throws.
        /// </summary>
        public static void LoadGroups(string syncFieldUser
                             , string syncFieldGroup
                             , string fieldDelimiter
                             , string groupsFilePathName
                             , string usersGroupsFilePathName
                             , string tableIdentifier
                             , string relationshipsTableIdentifier
                             , string usersSyncFieldPrefix
                             , string groupsSyncFieldPrefix
                             , string syncUsersPrefix
                             , string syncGroupsPrefix
                             , DataSet groupDataSet
                             , Hashtable groupFields
                             , Hashtable userFields)
        {
            #region Local variables
            Hashtable mappingGroups = new Hashtable();
            #endregion

            #region Load Groups
            foreach (string k in groupFields.Keys)
            {
                 // Header names are lowercased before lookup, so keys are stored lowercase; Add
                 // throws if two columns map to the same header name, ignoring case.
                 mappingGroups.Add(groupFields[k].ToString().ToLower(), k) ;
            }
            LoadDataSetFromCsvFile(groupsFilePathName, fieldDelimiter, tableIdentifier, null, syncUsersPrefix, syncGroupsPrefix, groupDataSet, mappingGroups, null, null, null, null);
            #endregion

            #region Load Users-Groups Relationships

            // sets the key with the prefix used or not 
            mappingGroups.Clear();
            // Example: prefix "G_" and groupFields["GROUPNAME"] = "cn" give header key "g_cn"
            // mapped to column "G_GROUPNAME". Only these two headers are loaded from the
            // relationships file.
            mappingGroups[groupsSyncFieldPrefix.ToLower() + groupFields[syncFieldGroup].ToString().ToLower()] = groupsSyncFieldPrefix + syncFieldGroup;
            mappingGroups[usersSyncFieldPrefix.ToLower() + userFields[syncFieldUser].ToString().ToLower()] = usersSyncFieldPrefix + syncFieldUser;
            // Passing the sync fields and prefixes lets the prefixed name columns receive the user
            // and group prefix values.
            LoadDataSetFromCsvFile(usersGroupsFilePathName, fieldDelimiter, relationshipsTableIdentifier, null, syncUsersPrefix, syncGroupsPrefix, groupDataSet, mappingGroups, syncFieldUser,  syncFieldGroup, usersSyncFieldPrefix, groupsSyncFieldPrefix );
            #endregion
        }

        public static void LoadUsers(
            string fieldDelimiter
            , string usersFilePathName
            , string tableIdentifier
            , string hierarchyTableName
            , string syncUsersPrefix            
            , string syncFieldUser
            , DataSet userDataSet
            , Hashtable userFields)
        {
            #region Local variables
            Hashtable mappingUsers = new Hashtable();
            #endregion

            #region Prepare User Columns Mapping
            foreach (string k in userFields.Keys)
            {
                mappingUsers.Add(userFields[k].ToString().ToLower(), k);
            }
            #endregion

            #region Load Users and HierarchyUsers
            // Passing the hierarchy table makes every added row with a USERNAME also add a
            // USERNAME/MANAGER row there; the null group prefix adds nothing to GROUPNAME values.
            LoadDataSetFromCsvFile(usersFilePathName, fieldDelimiter,  tableIdentifier, hierarchyTableName, syncUsersPrefix, null, userDataSet, mappingUsers, null, null, null, null);
            #endregion
        }

        /// <summary>
        /// Reads a file and loads a dataset that matches the file format
        /// </summary>
        /// <param name="filePathName">The file pathname to read</param>
        /// <param name="fieldDelimiter">the file field delimiter</param>
        /// <param name="tableIdentifier">the dataset table identifier</param>
        /// <param name="hierarchyTableName">if the hierarchy is present then this is the hierarchy table inside the dataset</param>
        /// <param name="userPrefixValue">prefix that must be prepended to the USERNAME column</param>
        /// <param name="groupPrefixValue">prefix that must be prepended to the GROUPNAME column</param>
        /// <param name="csvDataSet">the dataset to load</param>
        /// <param name="columnMapping">a hashtable that has the fieldname inside the file as key and the datacolumn name inside the dataset</param>
        /// <param name="syncFieldUser">the field used to synchronize the user</param>
        /// <param name="syncFieldGroup">the field used to synchronize the group</param>
        /// <param name="usersSyncFieldPrefix">the prefix used in case the user sycn field is in other table</param>
        /// <param name="groupsSyncFieldPrefix">the prefix used in case the group sycn field is in other table</param>
        private static void LoadDataSetFromCsvFile(
                                    string filePathName,
                                    string fieldDelimiter,
                                    string tableIdentifier,
                                    string hierarchyTableName,
                                    string userPrefixValue,
                                    string groupPrefixValue,
                                    DataSet csvDataSet,
                                    Hashtable columnMapping,
                                    string syncFieldUser,
                                    string syncFieldGroup, string usersSyncFieldPrefix, string groupsSyncFieldPrefix
                                   )
        {       
            #region Local variables
            string username = null;
            string manager = null;
            // The header is split on each character of fieldDelimiter, while data lines are split
            // on the whole string through the regex; both agree only for a one-character
            // delimiter.
            char[] delimiters = fieldDelimiter.ToCharArray();  //Append all the delimiters to avoid problems when spliting
            string delimiterQuotes = "\"";
            StreamReader sr = new StreamReader(filePathName);
            // Matches the delimiter only when an even number of quotes follows it to the end of
            // the line, meaning it lies outside quotes. With ",", the line a,"b,c",d yields a,
            // "b,c" and d.
            Regex r = new Regex(Regex.Escape(fieldDelimiter) + "(?=([^" + delimiterQuotes + "]*" + delimiterQuotes + "[^" + delimiterQuotes + "]*" + delimiterQuotes + ")*(?![^" + delimiterQuotes + "]*" + delimiterQuotes + "))");

            DataColumnCollection dcs = csvDataSet.Tables[tableIdentifier].Columns;

            //Read the file header and use it to set the fields order to be loaded
            string fileFieldNames = sr.ReadLine();

            // An empty file closes the reader before throwing; a file with only a header loads no
            // rows.
            if (fileFieldNames == null)
            {
                sr.Close();
                sr.Dispose();
                throw new InvalidOperationException("The file content is empty.");
            }

            // Header splitting ignores quotes, so a delimiter inside a quoted header name still
            // splits it.
            string[] fieldNames = fileFieldNames.Replace("\"", "").Split(delimiters);
            #endregion

            try
            {
                string csvFileLine;
                while ((csvFileLine = sr.ReadLine()) != null)
                {
                    string separator = "\u0008";
                    // Matched delimiters become a backspace character, so splitting on it cuts
                    // only at them, provided no value holds a backspace.
                    string[] fields = r.Replace(csvFileLine, separator).Split(separator.ToCharArray());
                    DataRow row = csvDataSet.Tables[tableIdentifier].NewRow();
                    for (int col = 0; col < fields.Length; col++)
                    {
                        // Fields match header names by position. A line with more fields than the
                        // header throws IndexOutOfRangeException; a shorter line leaves the
                        // remaining columns at their defaults.
                        string fieldName = fieldNames[col].ToLower();
                        // Convert.ToString of a missing key gives an empty string, so unmapped
                        // file columns are skipped.
                        string columnName = System.Convert.ToString(columnMapping[fieldName]);
                        // If the column name is mapped in the columnMapping hashtable load the row
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            // MaxLength is -1 for unlimited columns, hence the later check for >
                            // 0. MANAGER is not looked up among the table's columns; its value
                            // only feeds the hierarchy row.
                            int columnMaxLength = (columnName != "MANAGER") ? csvDataSet.Tables[tableIdentifier].Columns[columnName].MaxLength : 0;
                            string value = fields[col].Replace("\"", "");

                            if (fieldName.Equals("objectsid", StringComparison.OrdinalIgnoreCase))
                            {
                                #region Convert SID byte to SID string

                                value = value.ToUpper();
                                // Uppercasing first lets a lowercase leading x match too; values
                                // without the leading X are kept as they are. A failed conversion
                                // gives null, which is later stored as DBNull.
                                if (!string.IsNullOrEmpty(value) && value.StartsWith("X"))
                                {
                                    // convert SID hex value from AD to binary before convert to SID string
                                    value = ConvertSidToString(ConvertSidHexStringToByte(value));
                                } 
                                #endregion
                            }

                            if (columnName != "MANAGER")
                            {
                                if ((csvDataSet.Tables[tableIdentifier].Columns[columnName].DataType == System.Type.GetType("System.Int32"))
                                    || (csvDataSet.Tables[tableIdentifier].Columns[columnName].DataType == System.Type.GetType("System.Decimal")))
                                {
                                    int intValForValue;
                                    // Empty or unparsable text stores -1, and Decimal columns take
                                    // only whole numbers ("1.5" gives -1). The continue skips the
                                    // USERNAME and MANAGER capture for this field.
                                    row[columnName] = (int.TryParse(value, out intValForValue)) ? intValForValue : -1;

                                    continue;
                                }
                            }

                            if (columnName != "MANAGER")
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // Name values get the prefix and are never truncated to
                                    // MaxLength.
                                    if (columnName == "USERNAME" || ((syncFieldUser == "USERNAME") && (columnName == (usersSyncFieldPrefix + syncFieldUser))))
                                    {
                                        row[columnName] = userPrefixValue + value;
                                    }
                                    else if (columnName == "GROUPNAME" || ((syncFieldGroup == "GROUPNAME") && (columnName == (groupsSyncFieldPrefix + syncFieldGroup))))
                                    {
                                        row[columnName] = groupPrefixValue + value;
                                    }
                                    else
                                    {
                                        // For example, MaxLength 5 turns "abcdefg" into "abcde".
                                        if ((columnMaxLength > 0) && (value.Length > columnMaxLength))
                                        {
                                            value = value.Substring(0, columnMaxLength); ;
                                        }
                                        row[columnName] = value;
                                    }
                                }
                                else
                                    row[columnName] = System.DBNull.Value;
                            } // If


                            //Verify if it is mapped to the users hierarchy and save the corresponding manager
                            manager = ((columnName == "MANAGER") && manager == null) ? value : manager;
                            // Only the first USERNAME and MANAGER on a line are kept, and the
                            // username is kept without the prefix.
                            username = ((columnName == "USERNAME") && username == null) ? value : username;
                        }
                    } // For each column

                    // Rows that cannot be added, such as duplicate users, are skipped.
                    try
                    {
                        // Rows.Add throws on a constraint violation, which the empty catch
                        // swallows, so the hierarchy row is only added once the main row is
                        // accepted. If the hierarchy row fails, the main row stays.
                        csvDataSet.Tables[tableIdentifier].Rows.Add(row);

                        //Add the Relationship between the user and its manager
                        if (hierarchyTableName != (string)null
                            && !string.IsNullOrEmpty(username))
                        {
                            row = csvDataSet.Tables[hierarchyTableName].NewRow();
                            // The prefix is applied here because the captured username is
                            // unprefixed.
                            row["USERNAME"] = (!string.IsNullOrEmpty(userPrefixValue) ? userPrefixValue : "") + username;
                            row["MANAGER"] = manager;
                            csvDataSet.Tables[hierarchyTableName].Rows.Add(row);
                        }
                    }
                    catch
                    {
                    }

                    // Reset per line so one user's values never carry into the next row.
                    username = null;
                    manager = null;
                } // While  
            }
            catch
            {
                // The reader is closed on any failure, then the same exception is rethrown.
                sr.Close();
                throw;
            }
            sr.Close();
        }

        /// <summary>
        /// Copies the SID bytes into unmanaged memory for the Win32 call and returns null if the
        /// conversion fails.
        /// </summary>
        private static string ConvertSidToString(byte[] byteObjectId)
        {
            string strObjectId = null;

            IntPtr ptrSID = Marshal.AllocHGlobal(byteObjectId.Length);
            Marshal.Copy(byteObjectId, 0, ptrSID, byteObjectId.Length);
            IntPtr ptrString;
            if (ConvertSidToStringSid(ptrSID, out ptrString))
            {
                strObjectId = Marshal.PtrToStringAuto(ptrString);
                // The string buffer belongs to the caller of ConvertSidToStringSid and must be
                // released with LocalFree.
                LocalFree(ptrString);
            }
            // The copied SID buffer is freed whether or not the conversion succeeded.
            Marshal.FreeHGlobal(ptrSID);

            return strObjectId;
        }

        private static byte[] ConvertSidHexStringToByte(string fieldValue)
        {

            // The array is sized before X and quotes are removed, so it ends with unused zero
            // bytes. For example, "X'0102'" has length 7, which gives 3 bytes, and only 2 are
            // filled from "0102".
            byte[] B = new byte[fieldValue.Length / 2];

            fieldValue = fieldValue.Replace("X", "");
            fieldValue = fieldValue.Replace("'", "");

            for (int i = 0; i < fieldValue.Length / 2; i += 1)
            {
                string H = fieldValue.Substring(i * 2, 2);
                // Non-hex pairs make Convert.ToByte throw FormatException, which the caller's
                // catch rethrows. An odd trailing digit is ignored.
                B[i] = Convert.ToByte(H, 16);
            }
            return B;

        }

    }
}
