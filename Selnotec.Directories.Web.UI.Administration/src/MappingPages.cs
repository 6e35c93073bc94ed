/*
 * Renders the administration pages that map directory attributes to user or group fields, and
 * stores the edited mapping. ShowUserForm and ShowGroupForm load one directory row by the request
 * parameter eb(444) and parse its stored mapping with GetFieldMapping. For the eb(447) type they
 * may also fetch an attribute list from LdapConnector. They then call ShowHeader and write one row
 * per field through BuildFieldLine. Both forms register the hidden fields eb(1211), eb(1212) and
 * eb(444), which Save reads back to pick the directory and the user or group column. All output is
 * streamed through pageController.Write, so the order of calls fixes the order of the markup.
 */
using System;
using System.Collections;
using System.Data;
using System.Security;
using System.Xml;

using Selnotec.My.Collections;
using Selnotec.My.Data;

using Selnotec.Directories;
using Selnotec.Directories.Synchronization;
using Selnotec.Directories.Synchronization.Connectors;

using Selnotec.Web.UI;

namespace Selnotec.Directories.Web.UI.Administration
{
    /// <summary>
    /// Holds no state: every method is static and works only on the PageController it is given, so
    /// pages can call any of them independently.
    /// </summary>
    public class MappingPages
    {
        /// <summary>
        /// Writes one field row. When useSelect is true, the row holds a select list built from
        /// ldapFields, with the currently mapped value passed as the selection. Otherwise the row
        /// holds an input that is prefilled with that value. In both modes the eb(1168) fragment is
        /// added when isActiveDirectory is true.
        /// </summary>
        static void BuildFieldLine(PageController pageController, string label, string key, 
            Hashtable mappingFields, KeyedList ldapFields, bool isActiveDirectory, bool useSelect)
        {
            // The opening fragments here and the closing eb(56) and eb(57) are the same in both
            // branches. Only the middle part differs between select and text mode.
            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(1097) + label + StringLookup.eb(64));
            pageController.Write(StringLookup.eb(1166));
            if (useSelect)
            {
                // The key is written into the control markup, so a posted value comes back under
                // the same key that Save later reads with GetHttpParameter.
                pageController.Write(StringLookup.eb(1167) + key + StringLookup.eb(176) + (isActiveDirectory ? StringLookup.eb(1168) : "") + StringLookup.eb(36));
                pageController.Write(StringLookup.eb(1169) + pageController.GetLabel(StringLookup.eb(1170)) + StringLookup.eb(785));
                // Hashtable returns null for a key that has no entry, so an unmapped field passes
                // null as the current value.
                pageController.BuildSelectOptions((IDictionary)ldapFields, mappingFields[key]);
                pageController.Write(StringLookup.eb(81));
            }
            else
            {
                // The mapped value is concatenated into the markup. A missing key gives null,
                // which concatenates as an empty string, so the box appears empty. Values from
                // GetFieldMapping are already HTML-encoded at this point.
                pageController.Write(StringLookup.eb(1171) + key + StringLookup.eb(1172) + mappingFields[key] + StringLookup.eb(176) + (isActiveDirectory ? StringLookup.eb(1168) : "") + StringLookup.eb(471));
            }
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
        }

        /// <summary>
        /// Turns a stored mapping string into a Hashtable of field key to HTML-encoded attribute
        /// name. Null or empty input yields either the built-in default mapping or an empty table.
        /// Otherwise the text is parsed as XML. Malformed XML or a duplicate key throws; both
        /// callers catch this and show the eb(1207)/eb(1208) error.
        /// </summary>
        static Hashtable GetFieldMapping(PageController pageController, string sourceFields, string mappingType, string fieldsKey)
        {
            string key = null;
            string value = null;
            Hashtable mapping = null;
            XmlDocument doc = null;
            XmlNodeList entries = null;

            mapping = new Hashtable();
            doc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external resources that the loaded
            // document refers to.
            doc.XmlResolver = null;
            if (String.IsNullOrEmpty(sourceFields))
            {
                // Defaults are loaded only when the caller's authentication type is eb(433), the
                // same value that sets isActiveDirectory in the forms. Both conditions must match:
                // eb(1173) with user fields or eb(1174) with group fields. Any other combination
                // returns the empty table.
                if (mappingType == StringLookup.eb(433))
                {
                    if (fieldsKey == StringLookup.eb(1173))
                        SynchronizationManager.LoadUserFieldsMapping(mapping);
                    else if (fieldsKey == StringLookup.eb(1174))
                        SynchronizationManager.LoadGroupFieldsMapping(mapping);
                }
                return mapping;
            }
            // GetElementsByTagName matches elements at any depth in document order, so nesting in
            // the stored string does not hide entries.
            doc.LoadXml(sourceFields);
            entries = doc.GetElementsByTagName(StringLookup.eb(1175));
            for (int index = 0; index < entries.Count; index++)
            {
                // An entry without the eb(1176) attribute gets the empty-string key. Because of
                // this, a second such entry collides on Add below.
                key = entries[index].Attributes[StringLookup.eb(1176)] != null ? entries[index].Attributes[StringLookup.eb(1176)].Value : "";
                // Inner text is read already unescaped and then HTML-encoded. For example, a
                // stored value whose text is a&b becomes a&amp;b in the table.
                value = pageController.Server.HtmlEncode(entries[index].InnerText);
                // Hashtable.Add throws ArgumentException on a repeated key. The exception
                // propagates to the caller instead of the later entry overwriting the earlier one.
                mapping.Add(key, value);
            }
            return mapping;
        }

        /// <summary>
        /// Writes the page head and the list of required fields, then two entries, one per mapping
        /// type. The mappingType argument picks which entry gets eb(1197) and which gets eb(1196).
        /// Each entry's active flag chooses between its own fragment (eb(1200) or eb(1204)) and
        /// eb(1199).
        /// </summary>
        public static void ShowHeader(PageController pageController, string mappingType, string[] requiredFields, bool activeUserMapping, bool activeGroupMapping)
        {
            KeyedList fields = null;

            fields = new KeyedList();
            // Only eb(1173) selects the user field list; any other mappingType falls through to
            // the group list.
            if (mappingType == StringLookup.eb(1173))
                UserPages.BuildFilteredFields(pageController, fields);
            else
                GroupPages.BuildFilteredFields(pageController, fields);

            pageController.BuildHtmlHeader(pageController.GetLabel(StringLookup.eb(1177)), false, false, false, StringLookup.eb(99), true);
            pageController.Write(StringLookup.eb(100) + pageController.JsCommonFolderPath + StringLookup.eb(101));
            pageController.Write(StringLookup.eb(102) + pageController.CssCommonFolderPath + StringLookup.eb(103));
            pageController.Write(StringLookup.eb(239));
            pageController.Write(StringLookup.eb(1178) + pageController.GetLabel(StringLookup.eb(1177)) + StringLookup.eb(1002));
            pageController.Write(StringLookup.eb(1179));
            pageController.Write(StringLookup.eb(110));
            // For each required field name, the loop looks up its display value in the filtered
            // list built above. That value is formatted into the eb(1183) label, and in the result
            // eb(1184) is replaced with eb(1185).
            for (int index = 0; index < requiredFields.Length; index++)
            {
                pageController.Write(StringLookup.eb(1180) + requiredFields[index] + StringLookup.eb(1181));
                pageController.Write(StringLookup.eb(1182) + string.Format(pageController.GetLabel(StringLookup.eb(1183)), fields[requiredFields[index]].ToString()).Replace(StringLookup.eb(1184), StringLookup.eb(1185)) + StringLookup.eb(843) + pageController.GetLabel(StringLookup.eb(1186)) + StringLookup.eb(805));
                pageController.Write(StringLookup.eb(1052));
                pageController.Write(StringLookup.eb(114));
            }
            pageController.Write(StringLookup.eb(1187));
            pageController.Write(StringLookup.eb(1188));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(1189));
            pageController.Write(StringLookup.eb(110));
            pageController.Write(StringLookup.eb(1190));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(137));
            pageController.Write(StringLookup.eb(1191));
            pageController.Write(StringLookup.eb(1192));
            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(1193));
            pageController.Write(StringLookup.eb(1194));
            pageController.Write(StringLookup.eb(51));
            // The user entry is marked with eb(1197) when mappingType is eb(1173); the group entry
            // on the next line uses eb(1174). Exactly one entry gets eb(1197) for the two types
            // the forms pass. The false argument is passed to Write for both entries.
            pageController.Write(StringLookup.eb(1195) + (mappingType == StringLookup.eb(1173) ? StringLookup.eb(1197) : StringLookup.eb(1196)) + StringLookup.eb(1198) + (activeUserMapping ? StringLookup.eb(1200) : StringLookup.eb(1199)) + StringLookup.eb(36) + pageController.GetLabel(StringLookup.eb(1201)) + StringLookup.eb(1202), false);
            pageController.Write(StringLookup.eb(1203) + (mappingType == StringLookup.eb(1174) ? StringLookup.eb(1197) : StringLookup.eb(1196)) + StringLookup.eb(1198) + (activeGroupMapping ? StringLookup.eb(1204) : StringLookup.eb(1199)) + StringLookup.eb(36) + pageController.GetLabel(StringLookup.eb(1205)) + StringLookup.eb(1202), false);
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
        }

        /// <summary>
        /// Builds the user mapping form for the directory named by the eb(444) parameter. The
        /// method reads the directory row, parses the user mapping, and decides between select and
        /// text mode. It then writes the header, the hidden fields and one line per user field. If
        /// the row cannot be read or the mapping cannot be parsed, it writes an error and returns
        /// before any form output.
        /// </summary>
        public static void ShowUserForm(PageController pageController)
        {
            int directoryId = 0;
            string mapping = null;
            string authenticationType = null;
            string path = null;
            string forestRootDn = null;
            string requiredFieldsKey = null;
            string[] requiredFields = null;
            bool isActiveDirectory = false;
            bool useSelect = false;
            DirectoriesManager directoriesManager = null;
            Hashtable fieldsMapping = null;
            KeyedList ldapFields = null;
            DataSet directory = null;
            
            // -1 is passed as the fallback value for the directory id. That id then goes to
            // GetDirectory and is echoed back in the hidden eb(444) field.
            directoryId = pageController.GetInt32HttpParameter(StringLookup.eb(444), -1);
            string requestType = pageController.CurrentUserIdentity.Preferences[StringLookup.eb(1206)];

            // Load mapping from database
            directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Any exception while reading the directory lands in the catch below. This includes a
            // result set with no rows, because Rows[0] then throws IndexOutOfRangeException. The
            // data set is disposed on both paths.
            try
            {
                directory = directoriesManager.GetDirectory(directoryId);
                DataRow row = directory.Tables[StringLookup.eb(41)].Rows[0];
                // The user form reads the mapping from column eb(718) and the required-fields key
                // from eb(420). The group form reads eb(719) and eb(421) instead; the other
                // columns are the same.
                mapping = DataAccess.GetStringFieldValue(row, StringLookup.eb(718));
                authenticationType = DataAccess.GetStringFieldValue(row, StringLookup.eb(409));
                path = DataAccess.GetStringFieldValue(row, StringLookup.eb(414));
                forestRootDn = DataAccess.GetStringFieldValue(row, StringLookup.eb(413));
                requiredFieldsKey = DataAccess.GetStringFieldValue(row, StringLookup.eb(420));
                isActiveDirectory = authenticationType == StringLookup.eb(433);
                directory.Dispose();
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(710)), pageController.GetLabel(StringLookup.eb(42)));
                if (directory != null)
                    directory.Dispose();
                return;
            }

            // A parse failure gets its own error labels, separate from the database error above.
            // This keeps an unreadable stored mapping distinguishable from a missing directory.
            try
            {
                fieldsMapping = GetFieldMapping(pageController, mapping, authenticationType, StringLookup.eb(1173));
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1207)), pageController.GetLabel(StringLookup.eb(1208)));
                return;
            }
            // An attribute list is requested only for the eb(447) type. For every other type
            // ldapFields stays null and useSelect stays false, so every line becomes a text box.
            // The user form builds the request from path, appending eb(492) only if path does not
            // already end with it. For example, "X" becomes "X" plus eb(492), while a path already
            // ending in eb(492) is used unchanged.
            if (authenticationType == StringLookup.eb(447))
            {
                ldapFields = (!String.IsNullOrEmpty(path) ? LdapConnector.GetLdapAttributes(path.EndsWith(StringLookup.eb(492)) ? path : path + StringLookup.eb(492)) : null);
                // The text box is used instead of the select when no attribute list came back,
                // when it is empty, or when it holds the eb(404) entry.
                useSelect = (ldapFields != null && ldapFields.Count > 0 && !ldapFields.Contains(StringLookup.eb(404)));
            }
            // The header gets activeUserMapping true. Its group flag reduces to "type is not
            // eb(447), or forestRootDn is non-empty". forestRootDn is the value the group form
            // needs for its own attribute request.
            requiredFields = SynchronizationManager.GetRequiredUserFields(requiredFieldsKey);

            // Write head
            ShowHeader(pageController, StringLookup.eb(1173), requiredFields, true, 
                (authenticationType != StringLookup.eb(447)) || 
                ((authenticationType == StringLookup.eb(447)) && !String.IsNullOrEmpty(forestRootDn))
                );
            // Write body
            pageController.Write(StringLookup.eb(1209) + pageController.ScriptPath + StringLookup.eb(183), false);
            // Save reads eb(1212) and treats only eb(977) as a user mapping, and it reads eb(444)
            // as the directory to update. These values must stay in step with Save. eb(1211)
            // starts empty here.
            pageController.RegisterHiddenField(StringLookup.eb(30), StringLookup.eb(1210));
            pageController.RegisterHiddenField(StringLookup.eb(1211), "");
            pageController.RegisterHiddenField(StringLookup.eb(1212), StringLookup.eb(977));
            pageController.RegisterHiddenField(StringLookup.eb(444), directoryId);
           
            pageController.Write(StringLookup.eb(1213));
            pageController.Write(StringLookup.eb(1214));
            pageController.Write(StringLookup.eb(1215));

            // Thirty-three user lines follow, and their order is the row order on the page. Four
            // of the keys (eb(540), eb(1218), eb(1223), eb(1225)) are also added explicitly in
            // Save. Removing one of them from the form means changing Save too, or Save will look
            // for a parameter the form no longer posts.
            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1216)), StringLookup.eb(536), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1217)), StringLookup.eb(1218),
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1219)), StringLookup.eb(538), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1220)), StringLookup.eb(540), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1221)), StringLookup.eb(542), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1222)), StringLookup.eb(1223), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1224)), StringLookup.eb(1225), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1226)), StringLookup.eb(544), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1227)), StringLookup.eb(546), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1228)), StringLookup.eb(548),
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1229)), StringLookup.eb(550),
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1230)), StringLookup.eb(552), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1231)), StringLookup.eb(554), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1232)), StringLookup.eb(556), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1233)), StringLookup.eb(558), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1234)), StringLookup.eb(560), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1235)), StringLookup.eb(562), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1236)), StringLookup.eb(564), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1237)), StringLookup.eb(566), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1238)), StringLookup.eb(568), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1239)), StringLookup.eb(570), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1240)), StringLookup.eb(572),
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1241)), StringLookup.eb(574), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1242)), StringLookup.eb(576), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1243)), StringLookup.eb(578), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1244)), StringLookup.eb(580), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1245)), StringLookup.eb(582), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1246)), StringLookup.eb(584), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1247)), StringLookup.eb(586), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1248)), StringLookup.eb(588), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1249)), StringLookup.eb(590), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1250)), StringLookup.eb(592), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(1251)), StringLookup.eb(594), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            // Closing fragments and the action area. The eb(460) fragment is added to two of the
            // action fragments only for the eb(433) type.
            pageController.Write(StringLookup.eb(46));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(1153));
            pageController.Write(StringLookup.eb(1154));
            pageController.Write(StringLookup.eb(1080) + pageController.GetLabel(StringLookup.eb(1252)) + StringLookup.eb(1253));
            pageController.Write(StringLookup.eb(1080) + pageController.GetLabel(StringLookup.eb(1254)) + StringLookup.eb(1255) + (isActiveDirectory ? StringLookup.eb(460) : "") + StringLookup.eb(1256));
            pageController.Write(StringLookup.eb(1257) + pageController.GetLabel(StringLookup.eb(1258)) + StringLookup.eb(1259) + (isActiveDirectory ? StringLookup.eb(460) : "") + StringLookup.eb(1256));
            pageController.Write(StringLookup.eb(473));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
        }

        /// <summary>
        /// Builds the group mapping form. It follows the same steps as ShowUserForm but uses the
        /// group columns eb(719) and eb(421), the group defaults key eb(1174), and eight field
        /// lines. Its hidden eb(1212) value is eb(699), which Save treats as a group mapping.
        /// </summary>
        public static void ShowGroupForm(PageController pageController)
        {
            int directoryId = 0;
            string mapping = null;
            string authenticationType = null;
            string path = null;
            string forestRootDn = null;
            string requiredFieldsKey = null;
            string[] requiredFields = null;
            bool isActiveDirectory = false;
            bool useSelect = false;
            DirectoriesManager directoriesManager = null;
            Hashtable fieldsMapping = null;
            KeyedList ldapFields = null;
            DataSet directory = null;

            directoryId = pageController.GetInt32HttpParameter(StringLookup.eb(444), -1);

            // Load mapping from database
            directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            try
            {
                directory = directoriesManager.GetDirectory(directoryId);
                DataRow row = directory.Tables[StringLookup.eb(41)].Rows[0];
                mapping = DataAccess.GetStringFieldValue(row, StringLookup.eb(719));
                authenticationType = DataAccess.GetStringFieldValue(row, StringLookup.eb(409));
                path = DataAccess.GetStringFieldValue(row, StringLookup.eb(414));
                forestRootDn = DataAccess.GetStringFieldValue(row, StringLookup.eb(413));
                requiredFieldsKey = DataAccess.GetStringFieldValue(row, StringLookup.eb(421));
                isActiveDirectory = authenticationType == StringLookup.eb(433);
                directory.Dispose();
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(710)), pageController.GetLabel(StringLookup.eb(42)));
                if (directory != null)
                    directory.Dispose();
                return;
            }

            try
            {
                fieldsMapping = GetFieldMapping(pageController, mapping, authenticationType, StringLookup.eb(1174));
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel(StringLookup.eb(1207)), pageController.GetLabel(StringLookup.eb(1208)));
                return;
            }
            // Unlike the user form, the attribute request here is built from forestRootDn, with
            // the same eb(492) suffix rule. The header's user flag is true unless the type is
            // eb(447) and path is empty.
            if (authenticationType == StringLookup.eb(447))
            {
                ldapFields = (!String.IsNullOrEmpty(forestRootDn) ? LdapConnector.GetLdapAttributes(forestRootDn.EndsWith(StringLookup.eb(492)) ? forestRootDn : forestRootDn + StringLookup.eb(492)) : null);
                useSelect = (ldapFields != null && ldapFields.Count > 0 && !ldapFields.Contains(StringLookup.eb(404)));
            }
            requiredFields = SynchronizationManager.GetRequiredGroupFields(requiredFieldsKey);

            // Write head
            ShowHeader(pageController, StringLookup.eb(1174), requiredFields, ((authenticationType != StringLookup.eb(447)) || ((authenticationType == StringLookup.eb(447)) && !String.IsNullOrEmpty(path))), true);
            // Write body
            pageController.Write(StringLookup.eb(1209) + pageController.ScriptPath + StringLookup.eb(183), false);
            pageController.RegisterHiddenField(StringLookup.eb(30), StringLookup.eb(1210));
            pageController.RegisterHiddenField(StringLookup.eb(1211), "");
            // eb(699) is any value other than eb(977), so Save takes the group branch for this
            // form.
            pageController.RegisterHiddenField(StringLookup.eb(1212), StringLookup.eb(699));
            pageController.RegisterHiddenField(StringLookup.eb(444), directoryId);

            pageController.Write(StringLookup.eb(1213));
            pageController.Write(StringLookup.eb(1095));
            pageController.Write(StringLookup.eb(1260));

            // The group form uses eb(542), eb(578), eb(580), eb(582) and eb(594), the same keys
            // the user form uses. Each mapping is stored in its own column, so these shared keys
            // do not clash.
            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(932)), StringLookup.eb(599), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(935)), StringLookup.eb(78), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(947)), StringLookup.eb(542), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(949)), StringLookup.eb(903), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(951)), StringLookup.eb(578), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(953)), StringLookup.eb(580), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(955)), StringLookup.eb(582), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            BuildFieldLine(pageController, pageController.GetLabel(StringLookup.eb(958)), StringLookup.eb(594), 
                fieldsMapping, ldapFields, isActiveDirectory, useSelect);

            // The closing fragments are written in a slightly different order than in the user
            // form (eb(46) comes after the eb(195) pair). They end with the same action area.
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(46));
            pageController.Write(StringLookup.eb(1153));
            pageController.Write(StringLookup.eb(1154));
            pageController.Write(StringLookup.eb(1080) + pageController.GetLabel(StringLookup.eb(1252)) + StringLookup.eb(1253));
            pageController.Write(StringLookup.eb(1080) + pageController.GetLabel(StringLookup.eb(1254)) + StringLookup.eb(1255) + (isActiveDirectory ? StringLookup.eb(460) : "") + StringLookup.eb(1256));
            pageController.Write(StringLookup.eb(1257) + pageController.GetLabel(StringLookup.eb(1258)) + StringLookup.eb(1259) + (isActiveDirectory ? StringLookup.eb(460) : "") + StringLookup.eb(1256));
            pageController.Write(StringLookup.eb(473));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
        }

        /// <summary>
        /// Stores the mapping posted by either form. The method reads the directory id and the two
        /// hidden flags. It builds the list of keys for user or group and concatenates every
        /// non-empty posted value into one string. That string is written to the directory's user
        /// or group mapping column. Finally it writes a confirmation page that posts back with the
        /// directory id.
        /// </summary>
        public static void Save(PageController pageController)
        {
            int directoryId = 0;
            string fieldValue = null;
            bool isUser = false;
            bool isShortMapping = false;
            KeyedList fields = null;
            DirectoriesManager directoriesManager = null;

            directoryId = pageController.GetInt32HttpParameter(StringLookup.eb(444), -1);
            // isUser is true only when eb(1212) equals eb(977). A missing or different value saves
            // a group mapping.
            isShortMapping = pageController.GetHttpParameter(StringLookup.eb(1211)) == StringLookup.eb(105);
            isUser = pageController.GetHttpParameter(StringLookup.eb(1212)) == StringLookup.eb(977);

            fields = new KeyedList();
            directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The key list comes from the same BuildFilteredFields used by ShowHeader. For users,
            // the four keys that the filtered list does not supply are added on top.
            if (isUser)
            {
                UserPages.BuildFilteredFields(pageController, fields);
                fields.Add(StringLookup.eb(540), StringLookup.eb(540));
                fields.Add(StringLookup.eb(1218), StringLookup.eb(1218));
                fields.Add(StringLookup.eb(1223), StringLookup.eb(1223));
                fields.Add(StringLookup.eb(1225), StringLookup.eb(1225));
            }
            else
                GroupPages.BuildFilteredFields(pageController, fields);
            foreach (string fieldName in fields.Keys)
                fields[fieldName] = pageController.GetHttpParameter(fieldName);
            // Build fields mapping string
            string fieldString = StringLookup.eb(722);
            // Each key is written only when its posted value is non-empty, so clearing a field
            // drops it from the stored string. When the form is shown again, the missing key gives
            // a null lookup and an empty text box. Key order follows the key list.
            foreach (string fieldName in fields.Keys)
            {
                fieldValue = pageController.GetHttpParameter(fieldName);
                // SecurityElement.Escape replaces <, >, &, quote and apostrophe with XML entities.
                // For example, a&b is stored as a&amp;b. GetFieldMapping reads it back as a&b via
                // InnerText and then HTML-encodes it again for display. The field name itself is
                // not escaped.
                fieldString += (!String.IsNullOrEmpty(fieldValue) ? StringLookup.eb(720) + fieldName + StringLookup.eb(183) + SecurityElement.Escape(fieldValue) + StringLookup.eb(721) : "");
            }
            // The column updated next is eb(1261) followed by eb(977) for users or eb(699) for
            // groups. This pairs the saved string with the column the matching form reads.
            fieldString += StringLookup.eb(723);

            // Update directory field
            directoriesManager.UpdateDirectoryField(directoryId, StringLookup.eb(1261) + (isUser ? StringLookup.eb(977) : StringLookup.eb(699)), fieldString);
            pageController.Write(StringLookup.eb(1262));
            pageController.Write(StringLookup.eb(724));
            pageController.Write(StringLookup.eb(1263) + pageController.ScriptPath + StringLookup.eb(183), false);
            // The eb(30) hidden field is built from eb(1264), then eb(1266) for users or eb(1265)
            // for groups, then eb(1267). The directory id is carried along in eb(444).
            pageController.RegisterHiddenField(StringLookup.eb(30), StringLookup.eb(1264) + (isUser ? StringLookup.eb(1266) : StringLookup.eb(1265)) + StringLookup.eb(1267));
            pageController.RegisterHiddenField(StringLookup.eb(444), directoryId);
            pageController.Write(StringLookup.eb(46));
            pageController.Write(StringLookup.eb(239));
            // The eb(1211) flag from the form picks between the two closing fragments: eb(1269)
            // when it equals eb(105), otherwise eb(1268).
            pageController.Write(isShortMapping ? StringLookup.eb(1269) : StringLookup.eb(1268));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
        }
    }
}
