/*
 * Copies a directory user's properties into a database row, reads typed values out of XML nodes by
 * XPath, and defines the text codes, table names and column names shared by the directory code.
 * MapToDataRow writes only the properties that are set, so a loaded row can be partly updated: a
 * null property leaves its column untouched, and for most optional text fields an empty string
 * clears the column to DBNull. Boolean values travel as the one-letter codes in LiteralConstants.
 * MapToDataRow writes those codes and GetNullableBoolValue reads them back, so both sides depend
 * on the same two values. The XML readers return null when an XPath selects nothing, which lets
 * callers tell a missing element from an empty one.
 */
using System;
using System.Data;

using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
    public partial class DirectoriesManager
    {
        /// <summary>
        /// Mapping of USERS, where user is the data object
        /// </summary>
        public partial class User
        {
            /// <summary>
            /// Writes each set property into userRow by column name. userRow must have a column for
            /// every property that is set, because assigning to an unknown column name throws.
            /// Calling this on a row loaded from the table changes only the fields this object
            /// carries.
            /// </summary>
            public void MapToDataRow(DataRow userRow)
            {
                if (directoryId.HasValue)
                {
                    // The directory id is written only when it has a value; there is no way to
                    // clear the column from here.
                    userRow["ID_DIRECTORY"] = directoryId;
                }
                // Last name, username, salt and password are copied as given, even when empty. The
                // optional fields below behave differently and turn an empty string into DBNull.
                if (LastName != null)
                {
                    userRow["LASTNAME"] = LastName;
                }
                if (FirstName != null)
                {
                    // An empty first name is stored as DBNull rather than as an empty string. A
                    // null first name leaves the column unchanged.
                    if (FirstName == String.Empty)
                    {
                        userRow["FIRSTNAME"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["FIRSTNAME"] = FirstName;
                    }
                }
                if (Username != null)
                {
                    userRow["USERNAME"] = Username;
                }

                if (salt != null)
                {
                    userRow["SALT"] = salt;
                }

                if (Password != null)
                {
                    userRow["PASSWORD"] = Password;
                }
                if (Email != null)
                {
                    if (Email == String.Empty)
                    {
                        userRow["EMAIL"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EMAIL"] = Email;
                    }
                }

                // Active is a nullable flag; when it is unset, ACTIVE is left as it was.
                if (Active != null)
                {
                    // The flag is stored as a text code, not as a boolean: true becomes
                    // LiteralConstants.True ("Y") and false becomes LiteralConstants.False ("N").
                    userRow["ACTIVE"] = (Active.Value ? LiteralConstants.True : LiteralConstants.False);
                }
                if (Synchronized.HasValue)
                {
                    // SYNCHRO uses the same Y/N text encoding as ACTIVE.
                    userRow["SYNCHRO"] = (Synchronized.Value ? LiteralConstants.True : LiteralConstants.False);
                }

                if (DefaultLanguage != null)
                {
                    // Both the marker "Def" and an empty string clear LANGUAGE to DBNull, while
                    // any other text, such as "fr", is stored as it is. The comparison is ordinal
                    // and case-sensitive, so "def" is stored literally.
                    if (DefaultLanguage == "Def" || (DefaultLanguage == String.Empty))
                    {
                        userRow["LANGUAGE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["LANGUAGE"] = DefaultLanguage;
                    }
                }
                
                if (DefaultTimeZoneId.HasValue)
                {
                    // A time zone id of zero or below is stored as 0, not as DBNull. For example,
                    // -1 (which GetNullableIntValue returns for a blank element) becomes 0, while
                    // 5 is stored as 5.
                    if (DefaultTimeZoneId > 0)
                    {
                        userRow["ID_TIMEZONE"] = DefaultTimeZoneId;
                    }
                    else
                    {
                        userRow["ID_TIMEZONE"] = 0;
                    }
                }

                if (ManagerId.HasValue)
                {
                    // Unlike the time zone, a manager id of zero or below clears the column to
                    // DBNull. For example, -1 gives DBNull and 12 stores 12.
                    if (ManagerId > 0)
                    {
                        userRow["ID_USER_MANAGER"] = ManagerId;
                    }
                    else
                    {
                        userRow["ID_USER_MANAGER"] = DBNull.Value;
                    }
                }
                // From here on, each optional text field follows one pattern: null skips the
                // column, an empty string writes DBNull, and any other text is stored unchanged. A
                // whitespace-only string is not treated as empty and is stored as given. Some
                // property names differ from their column names, for example Title maps to
                // PERSONALTITLE.
                if (Phone != null)
                {
                    if (Phone == String.Empty)
                    {
                        userRow["PHONE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["PHONE"] = Phone;
                    }
                }
                if (Mobile != null)
                {
                    if (Mobile == String.Empty)
                    {
                        userRow["MOBILE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["MOBILE"] = Mobile;
                    }
                }
                if (Pager != null)
                {
                    if (Pager == String.Empty)
                    {
                        userRow["PAGER"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["PAGER"] = Pager;
                    }
                }
                if (Fax != null)
                {
                    if (Fax == String.Empty)
                    {
                        userRow["FAX"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["FAX"] = Fax;
                    }
                }
                if (Office != null)
                {
                    if (Office == String.Empty)
                    {
                        userRow["OFFICE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["OFFICE"] = Office;
                    }
                }
                if (Department != null)
                {
                    if (Department == String.Empty)
                    {
                        userRow["DEPARTMENT"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["DEPARTMENT"] = Department;
                    }
                }
                if (Company != null)
                {
                    if (Company == String.Empty)
                    {
                        userRow["COMPANY"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["COMPANY"] = Company;
                    }
                }
                if (JobTitle != null)
                {
                    if (JobTitle == String.Empty)
                    {
                        userRow["JOBTITLE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["JOBTITLE"] = JobTitle;
                    }
                }
                if (Initials != null)
                {
                    if (Initials == String.Empty)
                    {
                        userRow["INITIALS"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["INITIALS"] = Initials;
                    }
                }
                if (Title != null)
                {
                    if (Title == String.Empty)
                    {
                        userRow["PERSONALTITLE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["PERSONALTITLE"] = Title;
                    }
                }
                if (EmployeeNumber != null)
                {
                    if (EmployeeNumber == String.Empty)
                    {
                        userRow["EMPLOYEENUMBER"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EMPLOYEENUMBER"] = EmployeeNumber;
                    }
                }
                if (EmployeeType != null)
                {
                    if (EmployeeType == String.Empty)
                    {
                        userRow["EMPLOYEETYPE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EMPLOYEETYPE"] = EmployeeType;
                    }
                }
                if (PostalAddress != null)
                {
                    if (PostalAddress == String.Empty)
                    {
                        userRow["POSTALADDRESS"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["POSTALADDRESS"] = PostalAddress;
                    }
                }
                if (PostalCode != null)
                {
                    if (PostalCode == String.Empty)
                    {
                        userRow["POSTALCODE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["POSTALCODE"] = PostalCode;
                    }
                }
                
                if (City != null)
                {
                    if (City == String.Empty)
                    {
                        userRow["CITY"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["CITY"] = City;
                    }
                }
                if (State != null)
                {
                    if (State == String.Empty)
                    {
                        userRow["STATE"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["STATE"] = State;
                    }
                }
                if (Country != null)
                {
                    if (Country == String.Empty)
                    {
                        userRow["COUNTRY"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["COUNTRY"] = Country;
                    }
                }
                // The LDAP path, distinguished name and common name go to the columns prefixed
                // ADS_.
                if (Ldap_ADsPath != null)
                {
                    if (Ldap_ADsPath == String.Empty)
                    {
                        userRow["ADS_PATH"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["ADS_PATH"] = Ldap_ADsPath;
                    }
                }
                if (DistinguishedName != null)
                {
                    if (DistinguishedName == String.Empty)
                    {
                        userRow["ADS_DN"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["ADS_DN"] = DistinguishedName;
                    }
                }
                if (CommonName != null)
                {
                    if (CommonName == String.Empty)
                    {
                        userRow["ADS_CN"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["ADS_CN"] = CommonName;
                    }
                }
                // The five extended attributes map one-to-one onto EXTATT_1 to EXTATT_5, with the
                // same empty-to-DBNull rule.
                if (ExtendedAttribute1 != null)
                {
                    if (ExtendedAttribute1 == String.Empty)
                    {
                        userRow["EXTATT_1"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EXTATT_1"] = ExtendedAttribute1;
                    }
                }
                if (ExtendedAttribute2 != null)
                {
                    if (ExtendedAttribute2 == String.Empty)
                    {
                        userRow["EXTATT_2"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EXTATT_2"] = ExtendedAttribute2;
                    }
                }
                if (ExtendedAttribute3 != null)
                {
                    if (ExtendedAttribute3 == String.Empty)
                    {
                        userRow["EXTATT_3"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EXTATT_3"] = ExtendedAttribute3;
                    }
                }
                if (ExtendedAttribute4 != null)
                {
                    if (ExtendedAttribute4 == String.Empty)
                    {
                        userRow["EXTATT_4"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EXTATT_4"] = ExtendedAttribute4;
                    }
                }
                if (ExtendedAttribute5 != null)
                {
                    if (ExtendedAttribute5 == String.Empty)
                    {
                        userRow["EXTATT_5"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["EXTATT_5"] = ExtendedAttribute5;
                    }
                }

                // SystemIdentifier is stored in the OBJECTSID column.
                if (SystemIdentifier != null)
                {
                    if (SystemIdentifier == String.Empty)
                    {
                        userRow["OBJECTSID"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["OBJECTSID"] = SystemIdentifier;
                    }
                }
                // The access token follows the same rule, so an empty token clears ACCESS_TOKEN
                // instead of storing an empty value.
                if (AccessToken != null)
                {
                    if (AccessToken == String.Empty)
                    {
                        userRow["ACCESS_TOKEN"] = DBNull.Value;
                    }
                    else
                    {
                        userRow["ACCESS_TOKEN"] = AccessToken;
                    }
                }
            }
        }

        /// <summary>
        /// Static helpers that turn an XmlDocument into text and read typed values from nodes by
        /// XPath. Each reader returns null when the XPath selects nothing.
        /// </summary>
        private static class XmlHelper
        {
            /// <summary>
            /// Serializes the whole document with indentation into memory and then reads it back as
            /// a string.
            /// </summary>
            public static string GetIndentedXmlString(System.Xml.XmlDocument documentXml)
            {
                System.IO.MemoryStream oTmpStream = new System.IO.MemoryStream();
                // The writer encodes the output as UTF-8 bytes in the memory stream. The
                // StreamReader below reads those bytes back with its default UTF-8 decoding.
                System.Xml.XmlTextWriter oTextWriter = new System.Xml.XmlTextWriter(oTmpStream, System.Text.Encoding.UTF8);
                oTextWriter.Formatting = System.Xml.Formatting.Indented;
                documentXml.Save(oTextWriter);
                // Flush moves the writer's buffered output into the stream; without it the string
                // could come back truncated or empty.
                oTextWriter.Flush();
                // After writing, the stream position is at the end, so it is rewound to the start;
                // otherwise ReadToEnd would return an empty string.
                oTmpStream.Position = 0;
                System.IO.StreamReader oStreamReader = new System.IO.StreamReader(oTmpStream);
                string sResult = oStreamReader.ReadToEnd();
                return sResult;
            }

            /// <summary>
            /// extract an xml node innertext value with the given xpath
            /// </summary>
            /// <param name="node"></param>
            /// <param name="xpath"></param>
            /// <returns></returns>
            public static string GetStringValue(System.Xml.XmlNode node, string xpath)
            {
                // When the XPath selects several nodes, SelectSingleNode takes the first one in
                // document order.
                var elem = node.SelectSingleNode(xpath);
                // Returns null for a missing node. Otherwise it returns InnerText, which joins the
                // text of all descendant nodes.
                return elem?.InnerText;
            }

            /// <summary>
            /// Reads an integer with three possible outcomes: null when no node matches, -1 when
            /// the node's text is empty or whitespace, and otherwise the parsed number. For
            /// example, &lt;ID&gt;&lt;/ID&gt; gives -1 and &lt;ID&gt;42&lt;/ID&gt; gives 42.
            /// </summary>
            public static int? GetNullableIntValue(System.Xml.XmlNode node, string xpath)
            {
                var elem = node.SelectSingleNode(xpath);
                if (elem == null)
                {
                    return null;
                }
                // int.Parse throws on text that is not an integer, such as "4.2" or "abc", and on
                // values outside the Int32 range, so malformed XML surfaces as an exception rather
                // than null. The blank test trims the text, but the parse receives the raw text;
                // int.Parse accepts surrounding whitespace.
                return elem.InnerText.Trim() == String.Empty ? -1 : int.Parse(elem.InnerText);
            }

            /// <summary>
            /// Reads a Y/N flag: null when no node matches, true for the True code and false for
            /// the False code.
            /// </summary>
            public static bool? GetNullableBoolValue(System.Xml.XmlNode node, string xpath)
            {
                var elem = node.SelectSingleNode(xpath);
                if (elem == null)
                {
                    return null;
                }

                // The check is exact and case-sensitive with no trimming, so "y", "Yes", " Y" and
                // an empty element all throw.
                if (elem.InnerText != LiteralConstants.True && elem.InnerText != LiteralConstants.False)
                {
                    throw new Exception($"Error when parsing the XML: {elem.Name} is invalid, set the value to either {LiteralConstants.True} or {LiteralConstants.False}.");
                }
                return elem.InnerText == LiteralConstants.True;
            }
        }
        /// <summary>
        /// The literal DirectoryConstants contains all the constants needed by various components of the Directory system to
        /// refer to objects uniquely.
        /// </summary>
        public static class LiteralConstants
        {
            public const string DirectoryDailySynchronization = "DAY";
            public const string DirectoryWeeklySynchronization = "WEEK";
            public const string DirectoryMonthlySynchronization = "MONTH";

            /// <summary>
            /// Directory deletion rules literal for deleted users archiving
            /// </summary>
            public const string DirectoryUserDeletionArchive = "ARCHIVE";

            /// <summary>
            /// Directory deletion rules literal for deleted users - disablement
            /// </summary>
            public const string DirectoryUserDeletionDisable = "DISABLE";

            /// <summary>
            /// Directory host type literal for the ADSI connector
            /// </summary>
            public const string DirectoryConnectorAds = "ADS";

            /// <summary>
            /// Directory host type literal for the LDAP connector
            /// </summary>
            public const string DirectoryConnectorLdap = "LDAP";

            /// <summary>
            /// Directory host type literal for the text connector
            /// </summary>
            public const string DirectoryConnectorText = "TEXT";

            /// <summary>
            /// Directory host type literal for the SCIM connector
            /// </summary>
            public const string DirectoryConnectorScim = "AZURE_SCIM_V2";
            
            /// <summary>
            /// Directory host type literal for the self connector
            /// </summary>
            public const string DirectoryConnectorSelfProvisioning = "SELF_PROVISIONING";
            /// <summary>
            /// Directory host type literal for the fake connector
            /// </summary>
            public const string DirectoryConnectorNone = "NONE";

            /// <summary>
            /// Directory field datatype for a source file separator: COMA 
            /// </summary>
            public const string DirectoryTextSeparatorComa = ",";

            /// <summary>
            /// Directory field datatype for a source file separator: SEMI COLUMN
            /// </summary>
            public const string DirectoryTextSeparatorSemiColumn = ";";

            /// <summary>
            /// Directory field datatype for a source file separator: TAB
            /// </summary>
            public const string DirectoryTextSeparatorTabulation = "TAB";

            /// <summary>
            /// Directory synchronization options constant for the Incremental sync mode
            /// </summary>
            public const string DirectorySynchronizationModeIncremental = "INCREMENTAL";

            /// <summary>
            /// Directory synchronization options constant for the Update sync mode
            /// </summary>
            public const string DirectorySynchronizationModeUpdate = "UPDATE";

            /// <summary>
            /// Directory synchronization options constant for the Mirror sync mode
            /// </summary>
            public const string DirectorySynchronizationModeMirror = "MIRROR";

            /// <summary>
            /// These are the one-letter codes for boolean columns. MapToDataRow writes them and
            /// GetNullableBoolValue accepts only these two, so changing either one breaks the round
            /// trip of existing data and XML.
            /// </summary>
            public const string True = "Y";
            public const string False = "N";
        }

        /// <summary>Names of the tables of the DataSets this class returns.</summary>
        public const string TABLE_USERS = "USERS";
        /// <summary>
        /// TABLE_DIRECTORIES and TableName.DIRECTORIES hold the same value, so the directories
        /// table can be named through either one.
        /// </summary>
        public const string TABLE_DIRECTORIES = "DIRECTORIES";
        public const string TABLE_PROFILES = "PROFILES";

        /// <summary>Names of the DataSet tables returned for directories.</summary>
        public static class TableName
        {
            public const string DIRECTORIES = "DIRECTORIES";
        }

        /// <summary>Columns of the DIRECTORY table, and the computed columns the directory queries add.</summary>
        public static class ColumnName
        {
            /// <summary>
            /// ALL is the SQL select-everything wildcard, not a real column name.
            /// </summary>
            public const string ALL = "*";
            public const string NB_USERS = "NB_USERS";
            public const string NB_GROUPS = "NB_GROUPS";
            public const string DIRECTORY_ID = "ID_DIRECTORY";
            public const string DIRECTORY_NAME = "DIRNAME";
            public const string DESCRIPTION = "DESCRIPTION";
            public const string DISPLAY_ORDER = "DISP_ORDER";
            public const string READ_ONLY = "READONLY";
            public const string AUTH = "AUTH";
            public const string DEFAULT_DIR = "DEFAULTDIR";
            public const string BUILT_IN = "BUILTIN";
            public const string TYPE = "TYPE";
            public const string TEXT_SEPARATOR = "TEXT_SEPARATOR";
            public const string ADS_PATH = "ADS_PATH";
            public const string LDAP_PATH = "LDAP_PATH";
            public const string FILE_PATH = "FILE_PATH";
            public const string LDAP_QUERY_USERS = "LDAP_QUERY_USERS";
            public const string LDAP_QUERY_GROUPS = "LDAP_QUERY_GROUPS";
            public const string DOMAIN_NAME = "DOMAIN_NAME";
            public const string DIRECTORY_USERNAME = "DIR_USERNAME";
            public const string DIRECTORY_PASSWORD = "DIR_PASSWORD";
            public const string SYNC_USERS = "SYNC_USERS";
            public const string SYNC_GROUPS = "SYNC_GROUPS";
            public const string SYNC_SUBTREE = "SYNC_SUBTREE";
            public const string SYNC_FIELD_USER = "SYNC_FIELD_USER";
            public const string SYNC_FIELD_GROUP = "SYNC_FIELD_GROUP";
            public const string PREFIX_USERNAME = "PREFIX_USERNAME";
            public const string PREFIX_GROUPNAME = "PREFIX_GROUPNAME";
            public const string MODE_USER = "MODE_USER";
            public const string MODE_GROUP = "MODE_GROUP";
            public const string SYNC_AUTO = "SYNC_AUTO";
            public const string FREQUENCY = "FREQUENCY";
            public const string NEW_USER_ACTIVE = "NEW_USER_ACTIVE";
            public const string NEW_USER_SELFACTIVATION = "NEW_USER_SELFACTIVATION";
            public const string USER_DELETION_MODE = "USER_DELETION_MODE";
            public const string FIELDS_MAPPING_USERS = "FIELDS_MAPPING_USERS";
            public const string FIELDS_MAPPING_GROUPS = "FIELDS_MAPPING_GROUPS";
            public const string TOKEN = "TOKEN";
        }

        /// <summary>Sort directions of the sort lists.</summary>
        public static class SortOrder
        {
            public const string ASCENDING = "ASC";
        }

        /// <summary>QUERY values of the directory screens.</summary>
        public static class QueryKey
        {
            public const string DIRECTORY_LIST = "DIRECTORY_LIST";
            public const string DIRECTORY_FORM = "DIRECTORY_FORM";
            public const string DIRECTORY_SAVE = "DIRECTORY_SAVE";
        }

        /// <summary>Values of the DIRECTORY.TYPE column.</summary>
        public static class DirectoryType
        {
            /// <summary>
            /// These alias the LiteralConstants connector codes, so the DIRECTORY.TYPE values and
            /// the connector type literals cannot drift apart.
            /// </summary>
            public const string AZURE_SCIM_V2 = LiteralConstants.DirectoryConnectorScim;
            public const string SELF_PROVISIONING = LiteralConstants.DirectoryConnectorSelfProvisioning;
        }
    }
}
