/*
 * Loads, filters, exports, imports and saves global lists, each kept as one WFLIST row plus
 * WFLIST_ITEMS rows keyed by list, display order and language. Reads go from SQL through
 * ExtractWflistFromDataSet into a WfgList, whose Header maps col1..colN to a title and type and
 * whose Data holds rows of column to language to value text. Writes go the other way:
 * SaveList(WfgList) fills the DataSet from GetListOrCreateNew, and SaveList(DataSet) writes the
 * list row, then deletes and re-inserts the items, inside a transaction it opens only when none is
 * active. Data-bound lists keep only connection settings and a select command, and
 * DbProviderFactories runs that command on demand after AcceptOnlySelectCommand has checked it.
 * The shared state is the one DataAccess, a lazily loaded map of named connections, and the time
 * zone and format settings used to render update dates.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Web;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.FileIO;
using System.Configuration;

using Newtonsoft.Json;

using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.My.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Every instance works through the single DataAccess given to or built by its constructor, so
    /// callers that share a DataAccess also share its open transaction.
    /// </summary>
    public class ListsManager
    {
        #region " Private variables and constants"

        /// <summary>
        /// All queries, fills, adapter updates and transaction calls in this class go through this
        /// object; the two constructors that take a DataAccess reuse the caller's instance instead
        /// of opening a new one.
        /// </summary>
        private readonly DataAccess myDataAccess;
        /// <summary>
        /// This is the number of FIELDn_NAME/FIELDn_TYPE pairs on WFLIST and
        /// FIELDn_TEXT/NUMERIC/DATE columns on WFLIST_ITEMS. The loops in ExtractWflistFromDataSet
        /// and both SaveList overloads run from 1 to this value, and a list that is not data-bound
        /// and has more headers than this is rejected on save.
        /// </summary>
        private readonly int maxNumColumns = 20;
        /// <summary>
        /// When it is set, FormatDateToString converts DATE_UPDATE into this zone before
        /// formatting. Init clears it, so dates are shown as stored until SetCurrentUserTimeZone is
        /// called.
        /// </summary>
        private TimeZoneInformation currentUserTimeZone;
        // Provider names match conversion
        private readonly Dictionary<string, string> providerNames = new Dictionary<string, string>() {
            {"SYSTEM_DATA_SQLCLIENT", "System.Data.SqlClient"},
            {"SYSTEM_DATA_OLEDB", "System.Data.OleDb"},
            {"SYSTEM_DATA_ODBC", "System.Data.Odbc"},
            {"SYSTEM_DATA_ORACLECLIENT", "System.Data.OracleClient"},
            {"ORACLE_DATAACCESS_CLIENT", "Oracle.DataAccess.Client"}
        };

        /// <summary>
        /// Maps a connection name to a two-element list: index 0 is the provider invariant name and
        /// index 1 the connection string. Null means not loaded yet; the named-connection paths
        /// then fill it from ConfigurationManager on first use, while the two extended constructors
        /// fill it from their arguments instead.
        /// </summary>
        private Dictionary<string, List<string>> connectionDataCollection;

        /// <summary>
        /// Identifiers carried by BusinessRuleException. FetchListWithItemsOrDatabind stores the
        /// member name as the list's ErrorMessage, so renaming a member changes the text callers
        /// see.
        /// </summary>
        public enum BusinessRules
        {
            CantExportADatabindListInCsvFormat,
            CouldNotLoadProviderNameOrConnectionString,
            CommandDoesNotContainsSelect,
            ListContainsAForbiddenCharacter,
            ListNameNeedToBeUnique,
            NoSemicolonAreAllowed,
            /// <summary>
            /// SaveList throws this rule when a list that is not data-bound has more headers than
            /// maxNumColumns, which is 20.
            /// </summary>
            OnlyTenColumnsAllowed,
            OrderByIsNotAllowedInCommand,
            CantConvertValueToNumeric,
            CantConvertValueToDate,
            NoTwoColumnsWithSameNameAllowed,
            OnlyAdministratorCanCreateANewList,
            OnlyAdministratorCanPerformThisTask,
            OnlyAdministratorCanSaveADataBoundList,
            OnlyAdministratorCanSaveAListName,
            OnlyAdministratorCanSaveAListParticipant,
            OnlyAdministratorCanReplaceADataBoundList,
        }

        /// <summary>
        /// Exception tagged with a BusinessRules value, so callers can identify the broken rule
        /// without parsing the message text.
        /// </summary>
        [Serializable()]
        public class BusinessRuleException : Exception
        {
            private BusinessRules myRule;

            public BusinessRules Rule
            {
                get { return myRule; }
                set { myRule = value; }
            }

            /// <summary>
            /// Message-less form; the base Exception supplies its default message.
            /// </summary>
            public BusinessRuleException(BusinessRules pRule)
            {
                Rule = pRule;
            }

            /// <summary>
            /// SaveList uses this form for numeric and date conversion failures, putting the column
            /// and row numbers in the message.
            /// </summary>
            public BusinessRuleException(BusinessRules pRule, String pMessage) : base(pMessage)
            {
                Rule = pRule;
            }

            /// <summary>
            /// Returns the enum member name, for example
            /// CouldNotLoadProviderNameOrConnectionString; FetchListWithItemsOrDatabind copies this
            /// string into ErrorMessage.
            /// </summary>
            public string GetRuleIdentifier()
            {
                return Rule.ToString();
            }
        }

        #endregion

        #region " Public properties "

        /// <summary>
        /// Standard or custom DateTime format string that FormatDateToString applies to DATE_UPDATE
        /// whenever a list row is turned into a WfgList.
        /// </summary>
        public string DateFormatPattern { get; set; }

        /// <summary>
        /// Resolves the zone once from its id, so later fetches show DATE_UPDATE in that zone.
        /// ImportGlobalListWrapper calls it with the importing user's zone just before saving,
        /// which makes the returned list show its date in that zone.
        /// </summary>
        public void SetCurrentUserTimeZone(int timeZoneId)
        {
            currentUserTimeZone = TimeZoneInformation.GetTimeZone(timeZoneId);
        }

        /// <summary>
        /// Composite format where {0} is the first name and {1} the last name of the last updater.
        /// With the default "{0} {1}", first name A and last name B give "A B".
        /// </summary>
        public string NameFormatPattern { get; set; }

        /// <summary>
        /// Builds the ORDER BY for sorting on NAME_USER_UPDATE, where {0} is the first-name term
        /// and {1} the last-name term. The default gives "users.FIRSTNAME ASC,users.LASTNAME ASC",
        /// so the list is sorted by first name and then by last name.
        /// </summary>
        public string NameFormatOrderPattern { get; set; }

        /// <summary>
        /// Base name that GetNextUniqueListName() starts from when a new list has no name; a
        /// numbered suffix is appended when the name is already taken.
        /// </summary>
        public string DefaultNewListName { get; set; }

        #endregion

        #region " Public methods "

        /// <summary>
        /// Builds a private DataAccess. connectionDataCollection stays null here and is loaded from
        /// the application configuration the first time a named data-bind connection is looked up.
        /// </summary>
        public ListsManager(string providerName, string connectionString)
        {
            this.myDataAccess = new DataAccess(providerName, connectionString);
            this.Init();
        }

        /// <summary>
        /// Shares the caller's DataAccess, so SaveList joins any transaction that is already open
        /// on it instead of starting its own.
        /// </summary>
        public ListsManager(DataAccess parentDataAccess)
        {
            this.myDataAccess = parentDataAccess;
            this.Init();
        }

        /// <summary>
        /// Prefills the named connections from two KeyedLists that share the connection name as
        /// key: connectionStrings gives the string, and providerNames, looked up with the same key,
        /// gives the provider.
        /// </summary>
        public ListsManager(DataAccess parentDataAccess, KeyedList connectionStrings, KeyedList providerNames)
        {
            this.myDataAccess = parentDataAccess;
            this.Init();

            // This assignment comes after Init, which resets the field to null; calling Init
            // afterwards would throw away the prefilled map.
            this.connectionDataCollection = new Dictionary<string, List<string>>();

            foreach (DictionaryEntry dico in connectionStrings)
            {
                string provider = providerNames[dico.Key].ToString();
                string strConn = dico.Value.ToString();

                // Index 0 holds the provider and index 1 the connection string, the layout that
                // ConnectToDataBase(name, command) reads.
                var list = new List<string> { provider, strConn };
                this.connectionDataCollection.Add(dico.Key.ToString(), list);
            }
        }

        /// <summary>
        /// Same as the string constructor, but the named connections come from the given settings
        /// instead of the application configuration.
        /// </summary>
        public ListsManager(string providerName, string connectionString, Dictionary<string, ConnectionStringSettings> connectionStrings)
        {
            this.myDataAccess = new DataAccess(providerName, connectionString);
            this.Init();

            this.connectionDataCollection = new Dictionary<string, List<string>>();

            // Entries are keyed by each ConnectionStringSettings.Name, not by the dictionary key,
            // so two settings with the same Name make Add throw.
            foreach (ConnectionStringSettings dico in connectionStrings.Values)
                this.connectionDataCollection.Add(dico.Name, new List<string> { dico.ProviderName, dico.ConnectionString });
        }

        /// <summary>
        /// Sets every configurable default; each constructor calls it before doing its own setup,
        /// so anything assigned before the call would be overwritten.
        /// </summary>
        private void Init()
        {
            this.DateFormatPattern = "g";  // From Microsoft help: General date/time pattern (short time).
            this.NameFormatPattern = "{0} {1}";
            this.NameFormatOrderPattern = "{0},{1}";
            // Null time zone means DATE_UPDATE is formatted as stored, which is UTC because the
            // save paths write DateTime.UtcNow.
            this.currentUserTimeZone = null;
            // Null marks the named-connection map as not loaded, so the first named lookup fills
            // it from ConfigurationManager.
            this.connectionDataCollection = null;
            this.DefaultNewListName = "My new list";
        }

        /// <summary>
        /// Manager ids of 0 turn off the participant restriction, so every list matching the filter
        /// is returned.
        /// </summary>
        public List<WfgList> FetchAllLists(Dictionary<string, string> searchOptions)
        {
            return this.FetchAllLists(searchOptions, 0, 0);
        }

        /// <summary>
        /// searchOptions must contain filterColumn, filterText, filterDateFrom, filterDateTo,
        /// orderBy and orderAsc. A missing key throws KeyNotFoundException, and an orderAsc that is
        /// not "true" or "false" makes bool.Parse throw. The empty column array selects the full
        /// column set, including the data-bind settings.
        /// </summary>
        public List<WfgList> FetchAllLists(Dictionary<string, string> searchOptions, int managerUserId, int managerUserDirectoryId)
        {
            DataSet listDataSet = this.FetchAllLists(
                searchOptions["filterColumn"],
                searchOptions["filterText"],
                searchOptions["filterDateFrom"],
                searchOptions["filterDateTo"],
                searchOptions["orderBy"],
                bool.Parse(searchOptions["orderAsc"]),
                new string[] { },
                managerUserId,
                managerUserDirectoryId);
            // Each row becomes a header-only WfgList whose Data is empty; items are not loaded
            // here.
            var fetchLists = new List<WfgList>();

            foreach (DataRow row in listDataSet.Tables[0].Rows)
            {
                fetchLists.Add(this.ExtractWflistFromDataSet(row));
            }
            return fetchLists;
        }

        /// <summary>
        /// Builds the SELECT from BuildFetchListSelect, appends a WHERE clause for the chosen
        /// filter column, an optional participant restriction and an ORDER BY, then runs it with
        /// the parameters collected in hashtable. The where variable records whether the next
        /// condition has to start with WHERE or AND.
        /// </summary>
        private DataSet FetchAllLists(string filterColumn, string filterText, String filterDateFrom, String filterDateTo, 
                                        string orderBy, bool orderAsc, String[] columnsToFetch, int managerUserId = 0, int managerUserDirectoryId = 0)
        {
            var hashtable = new Hashtable();
            // An empty column array uses the full fixed column set with the data-bind settings;
            // otherwise only the given columns are selected.
            var sql = columnsToFetch.Length == 0 ? this.BuildFetchListSelect(true) : this.BuildFetchListSelect(columnsToFetch);
            string where = " WHERE";
            string filterCriteria = "";

            // An unknown filterColumn leaves filterCriteria empty, so no filter condition is
            // built.
            switch (filterColumn)
            {
                case "name":
                    // The criterion is built on a placeholder column and then renamed to
                    // wflist.NAME. The name has to be qualified because the joined wfparticipant
                    // table also has a NAME column. Replace matches only when the placeholder has
                    // a space on each side in the generated text.
                    var filterName = new FilterCriteria("NAME_LIST", filterText, ComparisonOperators.Contains);
                    filterCriteria = myDataAccess.BuildFilterCriteria(hashtable, filterName, where);
                    filterCriteria = filterCriteria.Replace(" NAME_LIST ", " wflist.NAME ");
                    break;
                case "participant":
                    // Same placeholder technique, renamed to the participant's name column.
                    var filterNameParticipant = new FilterCriteria("NAME_PARTICIPANT", filterText, ComparisonOperators.Contains);
                    filterCriteria = myDataAccess.BuildFilterCriteria(hashtable, filterNameParticipant, where);
                    filterCriteria = filterCriteria.Replace(" NAME_PARTICIPANT ", " wfparticipant.NAME ");
                    break;
                case "update_date":
                    DateTime fromDateUpdate;
                    // An unparsable date, or one not after 1900-01-01, is ignored and leaves that
                    // bound open. Once the lower bound is added, where switches to AND so that the
                    // upper bound continues the same clause.
                    if (DateTime.TryParse(filterDateFrom, out fromDateUpdate) && fromDateUpdate > new DateTime(1900, 1, 1))
                    {
                        // The two bounds use different placeholder names, and both are rewritten
                        // to wflist.DATE_UPDATE after the criteria are built.
                        var filterFromDateUpdate = new FilterCriteria("FROM_DATE_UPDATE", fromDateUpdate, ComparisonOperators.GreaterThanOrEqual);
                        filterCriteria += myDataAccess.BuildFilterCriteria(hashtable, filterFromDateUpdate, where);
                        where = " AND ";
                    }
                    DateTime toDateUpdate;
                    if (DateTime.TryParse(filterDateTo, out toDateUpdate) && toDateUpdate > new DateTime(1900, 1, 1))
                    {
                        var filterToDateUpdate = new FilterCriteria("TO_DATE_UPDATE", toDateUpdate, ComparisonOperators.LessThanOrEqual);
                        filterCriteria += myDataAccess.BuildFilterCriteria(hashtable, filterToDateUpdate, where);
                    }
                    filterCriteria = filterCriteria.Replace(" FROM_DATE_UPDATE", " wflist.DATE_UPDATE");
                    filterCriteria = filterCriteria.Replace(" TO_DATE_UPDATE", " wflist.DATE_UPDATE");
                    break;
                case "update_by":
                    // The text may match either the first name or the last name. Both criteria are
                    // built without a prefix and wrapped in one parenthesised OR group, giving for
                    // example WHERE (FIRSTNAME … OR LASTNAME …).
                    var filterFirstName = new FilterCriteria("FIRSTNAME", filterText, ComparisonOperators.Contains);
                    var filterLastName = new FilterCriteria("LASTNAME", filterText, ComparisonOperators.Contains);
                    filterCriteria = where + " (" + myDataAccess.BuildFilterCriteria(hashtable, filterFirstName);
                    filterCriteria += " OR ";
                    filterCriteria += myDataAccess.BuildFilterCriteria(hashtable, filterLastName) + ")";
                    break;
            }

            // The filter SQL is appended only when some filter input is non-empty, and where then
            // becomes AND so the participant restriction joins the filter.
            if (filterText != "" || filterDateFrom != "" || filterDateTo != "")
            {
                sql += filterCriteria;
                where = " AND ";
            }
            else
            {
                where = " WHERE ";
            }

            // Both ids must be positive for the restriction to apply. It keeps lists whose
            // participant is a global participant mapped to the user directly, through the user's
            // directory, or through one of the user's groups.
            if (managerUserId > 0 && managerUserDirectoryId > 0)
            {
                var innerSqlQuery = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO, WFPARTICIPANT " +
                            "WHERE (ID_USER=@ID_USER OR ID_DIRECTORY=@ID_DIRECTORY " +
                            " OR ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)) " +
                            "and WFPARTICIPANT.GLOBAL_SCOPE='Y'";
                // @ID_USER appears twice in the inner query but is added once; both places bind
                // the same value.
                hashtable.Add("@ID_USER", managerUserId);
                hashtable.Add("@ID_DIRECTORY", managerUserDirectoryId);
                sql += where + " wfparticipant.ID_PARTICIPANT IN (" + innerSqlQuery + ") ";
            }

            // An orderBy value outside the cases below adds no ORDER BY, so rows come back in
            // whatever order the database returns them.
            string order = orderAsc ? "ASC" : "DESC";
            switch (orderBy)
            {
                // Sorting by updater sorts on both first and last name in the same direction, in
                // the order set by NameFormatOrderPattern.
                case "NAME_USER_UPDATE":
                    object[] args = { "users.FIRSTNAME " + order, "users.LASTNAME " + order };
                    sql += " ORDER BY " + string.Format(this.NameFormatOrderPattern, args);
                    break;

                case "NAME":
                case "DATE_UPDATE":
                case "NAME_PARTICIPANT":
                    // The short sort keys are mapped to table-qualified columns because wflist and
                    // wfparticipant both have a NAME column.
                    var sorts = new KeyedList();
                    switch (orderBy)
                    {
                        case "NAME":
                            orderBy = "wflist.NAME";
                            break;

                        case "DATE_UPDATE":
                            orderBy = "wflist.DATE_UPDATE";
                            break;

                        case "NAME_PARTICIPANT":
                            orderBy = "wfparticipant.NAME";
                            break;
                    }

                    sorts.Add(orderBy, order);
                    sql += myDataAccess.BuildOrderByStatement(sorts);
                    break;
            }

            // The result table is named wflist, and callers read it as Tables[0].
            return myDataAccess.ExecuteQuery(sql, hashtable, "wflist");
        }

        /// <summary>
        /// Fetches every list, unfiltered, with only the id, name, mode and field columns. For
        /// data-bound lists the headers are rebuilt from FIELDS_ALL_NAME as col1..colN, all typed
        /// text.
        /// </summary>
        public List<WfgList> FetchAllListsWithNameAndHeaders(string orderBy, bool orderAsc)
        {
            // Participant, updater and connection columns are left out, so
            // ExtractWflistFromDataSet falls back to its defaults for them: empty strings, -1 for
            // ids and an empty date.
            string[] columns = {
                "wflist.ID_LIST",
                "wflist.NAME",
                "CONNECTION_MODE",
                "FIELD1_NAME",
                "FIELD1_TYPE",
                "FIELD2_NAME",
                "FIELD2_TYPE",
                "FIELD3_NAME",
                "FIELD3_TYPE",
                "FIELD4_NAME",
                "FIELD4_TYPE",
                "FIELD5_NAME",
                "FIELD5_TYPE",
                "FIELD6_NAME",
                "FIELD6_TYPE",
                "FIELD7_NAME",
                "FIELD7_TYPE",
                "FIELD8_NAME",
                "FIELD8_TYPE",
                "FIELD9_NAME",
                "FIELD9_TYPE",
                "FIELD10_NAME",
                "FIELD10_TYPE",
                "FIELDS_ALL_NAME",
                "FIELD11_NAME",
                "FIELD11_TYPE",
                "FIELD12_NAME",
                "FIELD12_TYPE",
                "FIELD13_NAME",
                "FIELD13_TYPE",
                "FIELD14_NAME",
                "FIELD14_TYPE",
                "FIELD15_NAME",
                "FIELD15_TYPE",
                "FIELD16_NAME",
                "FIELD16_TYPE",
                "FIELD17_NAME",
                "FIELD17_TYPE",
                "FIELD18_NAME",
                "FIELD18_TYPE",
                "FIELD19_NAME",
                "FIELD19_TYPE",
                "FIELD20_NAME",
                "FIELD20_TYPE"
            };
            // Empty filter strings add no WHERE clause; orderBy goes through the same mapping as
            // the paged search.
            DataSet listDataSet = this.FetchAllLists("", "", "", "", orderBy, orderAsc, columns);
            var fetchLists = new List<WfgList>();

            foreach (DataRow row in listDataSet.Tables[0].Rows)
            {
                var list = this.ExtractWflistFromDataSet(row);

                if (list.IsListDataBound())
                {
                    // Header is replaced with a fresh dictionary; if FIELDS_ALL_NAME is empty or
                    // has no line, the data-bound list ends up with no headers.
                    list.Header = new Dictionary<string, WfgList.HeaderInfo>();
                    // FIELDS_ALL_NAME holds one CSV line of quoted titles as SaveList writes it,
                    // for example "Code","Label", which parses to [Code, Label] in
                    // fieldsAllName[0].
                    var fieldsAllName = ConvertCsvToStringArray(row["FIELDS_ALL_NAME"].ToString());
                    if (fieldsAllName.Count > 0)
                    {
                        int i = 1;
                        foreach (string iHead in fieldsAllName[0])
                        {
                            // Keys are assigned by position (col1, col2, …), the same keys
                            // FetchDataBindItems gives the cells of each data row.
                            list.AddNewHeader("col" + i.ToString(), iHead, "text");
                            i++;
                        }
                    }
                }
                fetchLists.Add(list);
            }
            return fetchLists;
        }

        public string FetchAllListsWithNameAndHeadersToJson()
        {
            // Default sort is by list name, ascending.
            return this.FetchAllListsWithNameAndHeadersToJson("NAME", true);
        }

        public string FetchAllListsWithNameAndHeadersToJson(string orderBy, bool orderAsc)
        {
            // Json.NET serializes each list with its Header and Data dictionaries as nested JSON
            // objects.
            string jsonString = JsonConvert.SerializeObject(this.FetchAllListsWithNameAndHeaders(orderBy, orderAsc));

            return jsonString;
        }

        /// <summary>
        /// Static lists are returned with their stored items. For data-bound lists, Header and Data
        /// are replaced by the result of a live query. Failures are not thrown: a rule violation
        /// puts the rule name in ErrorMessage, any other error puts a fixed marker there, and the
        /// list keeps its stored headers and empty Data.
        /// </summary>
        public WfgList FetchListWithItemsOrDatabind(int listId)
        {
            // Loads with the current thread culture, so numeric and date values are formatted for
            // that culture.
            WfgList list = this.FetchListWithItemsOnly(listId);

            if (!list.IsListDataBound())
                return list;

            try
            {
                WfgList fetchedItems = this.FetchDataBindItems(list);
                list.Header = fetchedItems.Header;
                list.Data = fetchedItems.Data;
            }
            catch (ListsManager.BusinessRuleException ex)
            {
                list.ErrorMessage = ex.GetRuleIdentifier();
            }
            catch (Exception)
            {
                list.ErrorMessage = "[CouldNotLoadDatabindItemsException]";
            }

            return list;
        }

        public WfgList FetchListWithItemsOnly(int listId)
        {
            return FetchListWithItemsOnly(listId, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Rebuilds Data as a dense grid. There is one row for each display order from 1 up to the
        /// highest DISP_ORDER, each row has col1..colN where N is the header count, and each cell
        /// is a language-to-value map filled from the WFLIST_ITEMS rows.
        /// </summary>
        public WfgList FetchListWithItemsOnly(int listId, CultureInfo culture)
        {
            DataSet listDataSet = this.FetchListWithItemsFromDataBase(listId);
            // Rows[0] throws IndexOutOfRangeException when no list has this id.
            WfgList list = this.ExtractWflistFromDataSet(listDataSet.Tables["wflist"].Rows[0]);

            // Data-bound lists return here with empty Data; their values come from
            // FetchDataBindItems instead.
            if (list.IsListDataBound())
                return list;

            int nFields = list.Header.Count;
            // maxItem is the highest DISP_ORDER, not the number of item rows. Display orders 1 and
            // 3 give three Data rows, and the second one has only empty cells.
            int maxItem = 0;

            foreach (Object item in listDataSet.Tables["wflist_items"].Rows)
            {
                int itemOrder = int.Parse(((DataRow)item)["DISP_ORDER"].ToString());

                if (itemOrder > maxItem)
                    maxItem = itemOrder;
            }

            list.Data = new List<Dictionary<string, Dictionary<string, string>>>();

            for (int i = 1; i <= maxItem; i++)
            { // each row

                var row = new Dictionary<string, Dictionary<string, string>>();
                
                for (int j = 1; j <= nFields; j++)
                { // each col
                    row.Add("col" + j.ToString(), new Dictionary<string, string>());
                }
                list.Data.Add(row);
            }

            // Each WFLIST_ITEMS row is one language version of one list row. DISP_ORDER minus one
            // selects the Data row, so DISP_ORDER 1 fills Data[0].
            foreach (DataRow item in listDataSet.Tables["wflist_items"].Rows)
            {
                int row = int.Parse(item["DISP_ORDER"].ToString()) - 1;

                for (int j = 1; j <= nFields; j++)
                { // each col
                    string val = "";

                    // The column's declared type chooses which of the three typed FIELDn columns
                    // holds the value; a null cell or an unknown type gives an empty string.
                    switch (list.Header["col" + j.ToString()].Type.ToUpper())
                    {
                        case "TEXT":
                            if (item["FIELD" + j.ToString() + "_TEXT"] != System.DBNull.Value)
                            {
                                val = item["FIELD" + j.ToString() + "_TEXT"].ToString();
                            }
                            break;

                        case "NUMERIC":
                            if (item["FIELD" + j.ToString() + "_NUMERIC"] != System.DBNull.Value)
                            {
                                // The cast requires the column to come back as double. Formatting
                                // uses the culture, so 1234.5 becomes "1234.5" with
                                // InvariantCulture and "1234,5" with fr-CA.
                                val = ((double)item["FIELD" + j.ToString() + "_NUMERIC"]).ToString(culture.NumberFormat);
                            }
                            break;

                        case "DATE":
                            if (item["FIELD" + j.ToString() + "_DATE"] != System.DBNull.Value)
                            {
                                // Only the culture's short date pattern is used, so any time part
                                // is dropped; with InvariantCulture the pattern is MM/dd/yyyy.
                                val = ((DateTime)item["FIELD" + j.ToString() + "_DATE"]).ToString(culture.DateTimeFormat.ShortDatePattern, culture);
                            }
                            break;
                    }
                    // The primary key on ID_LIST, DISP_ORDER and LANGUAGE keeps each language
                    // unique within a display order, so this Add does not receive the same
                    // language twice for one cell.
                    list.Data[row]["col" + j.ToString()].Add(item["LANGUAGE"].ToString(), val);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the metadata and headers only; Data stays empty whatever the mode.
        /// </summary>
        public WfgList FetchListWithoutItems(int listId)
        {
            DataSet listDataSet = this.FetchListWithoutItemsFromDataBase(listId);
            return this.ExtractWflistFromDataSet(listDataSet.Tables["wflist"].Rows[0]);
        }

        /// <summary>
        /// Fills the wflist_items table that FetchListWithoutItemsFromDataBase created empty.
        /// </summary>
        private DataSet FetchListWithItemsFromDataBase(int listId)
        {
            DataSet listDataSet = this.FetchListWithoutItemsFromDataBase(listId);
            return this.FetchItemsFromDatabase(listDataSet);
        }

        /// <summary>
        /// Returns a DataSet holding the list row, or no rows if the id is unknown, plus a
        /// wflist_items table with the item schema and the key on ID_LIST, DISP_ORDER and LANGUAGE.
        /// Callers add or find item rows in it and then hand it to SaveList(DataSet). The item
        /// schema is loaded through a query on ID_LIST = -1.
        /// </summary>
        private DataSet FetchListWithoutItemsFromDataBase(int listId)
        {
            var sql = this.BuildFetchListSelect(true);
            sql += " where ID_LIST = @ID_LIST";
            var hashtable = new Hashtable { { "@ID_LIST", listId } };
            // The full column set is used, so the list row carries every column that the save
            // paths read or write.
            DataSet listDataSet = myDataAccess.ExecuteQuery(sql, hashtable, "wflist");

            // Add items table
            myDataAccess.FillTableFromQuery("select * from WFLIST_ITEMS where ID_LIST = -1", hashtable, listDataSet, "wflist_items");

            // Set Fields keys
            listDataSet.Tables["WFLIST_ITEMS"].PrimaryKey = new DataColumn[]{listDataSet.Tables["WFLIST_ITEMS"].Columns["ID_LIST"]
                                                                            , listDataSet.Tables["WFLIST_ITEMS"].Columns["DISP_ORDER"]
                                                                            , listDataSet.Tables["WFLIST_ITEMS"].Columns["LANGUAGE"] };
           
            // Later lookups such as Tables["WFLIST_ITEMS"] find wflist_items because DataSet table
            // names match case-insensitively when no table with the exact case exists.
            return listDataSet;
        }

        /// <summary>
        /// Uses the id of the first list row, so the DataSet must already hold that row. Rows are
        /// filled in DISP_ORDER order, and the key is set again once they are loaded.
        /// </summary>
        private DataSet FetchItemsFromDatabase(DataSet datasetList)
        {
            int id_list = int.Parse(datasetList.Tables["wflist"].Rows[0]["ID_LIST"].ToString());
            string sql = "select * from WFLIST_ITEMS where ID_LIST = @ID_LIST order by DISP_ORDER asc";
            var hashtable = new Hashtable { { "@ID_LIST", id_list } };
            myDataAccess.FillTableFromQuery(sql, hashtable, datasetList, "wflist_items");

            // Set Fields keys
            datasetList.Tables["WFLIST_ITEMS"].PrimaryKey = new DataColumn[]{datasetList.Tables["WFLIST_ITEMS"].Columns["ID_LIST"]
                                                                            , datasetList.Tables["WFLIST_ITEMS"].Columns["DISP_ORDER"]
                                                                            , datasetList.Tables["WFLIST_ITEMS"].Columns["LANGUAGE"] };
            return datasetList;
        }

        /// <summary>
        /// COUNT(*) is read with a default of 0, so an empty scalar counts as no list.
        /// </summary>
        private bool ListExists(int listId)
        {
            var query = @"SELECT COUNT(*) FROM WFLIST WHERE ID_LIST=@ID_LIST";
            var parameters = new Hashtable { { "@ID_LIST", listId } };
            return DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, parameters), 0) != 0;
        }

        /// <summary>
        /// Reads listId, listName, filterFields and currentUserIdentity from the hashtable, and
        /// only administrators get past the check. Items are loaded with InvariantCulture, so
        /// numbers and dates in the XML do not depend on the server culture. Returns the XML under
        /// listDefinition and the list name under listName.
        /// </summary>
        public Hashtable ExportGlobalListWrapper(Hashtable listProperties)
        {
            // A missing listId converts to 0, not -1, so the name lookup below runs only when -1
            // is passed explicitly.
            int listToExportId = Convert.ToInt32(listProperties["listId"]);
            string listToExportName = Convert.ToString(listProperties["listName"]);
            string sFilterFields = Convert.ToString(listProperties["filterFields"]);
            var appVerInfo = Helper.GetAppVerInfo();
            // Version written into the XML root as major.minor.build.
            string wfgenVersion = appVerInfo["majorVersion"] + "." + appVerInfo["minorVersion"] + "." + appVerInfo["wfgBuild"];
            Hashtable returnValues = new Hashtable();
            
            // Check user.
            if (!((WorkflowUserIdentity)listProperties["currentUserIdentity"]).IsAdministrator)
                throw new Exception("Security error: User does not have the required privileges.");
                        
            if (listToExportId == -1 && !String.IsNullOrEmpty(listToExportName)) // in case the list id was not set
            {
                // GetListIdFromName returns -1 when no list has that exact name.
                listToExportId = GetListIdFromName(listToExportName);
                
                if (listToExportId == -1)
                    throw new Exception("The list does not exist.");
            }

            // An id that names no list makes FetchListWithItemsOnly throw at Rows[0].
            WfgList list = FetchListWithItemsOnly(listToExportId, CultureInfo.InvariantCulture);
            returnValues["listDefinition"] = ExportListToXml(list, wfgenVersion, sFilterFields);
            returnValues["listName"] = list.Name;

            return returnValues;
        }

        /// <summary>
        /// The name must match as stored, because the value is compared without UPPER, unlike
        /// GetGlobalListIdentifierFromName. A null scalar (no row) becomes -1.
        /// </summary>
        private int GetListIdFromName(string listName)
        {
            string query = @"select ID_LIST from WFLIST where NAME = @NAME";
            var parameters = new Hashtable { { "@NAME", listName } };
            return Convert.ToInt32(myDataAccess.ExecuteScalar(query, parameters) ?? -1);
        }

        /// <summary>
        /// Exports every section: name, participant and content.
        /// </summary>
        public string ExportListToXml(WfgList listToExport, string wfgenVersion)
        {
            return ExportListToXml(listToExport, wfgenVersion, null);
        }

        /// <summary>
        /// Builds the XML by string concatenation. Text values go through HtmlEncode, which also
        /// escapes the XML special characters such as &lt;, &gt; and &amp;. When filterFields is
        /// given, it is an XML document whose /GlobalList children pick the sections to write
        /// (Name, ParticipantName, Content, each in either capitalisation), so
        /// &lt;GlobalList&gt;&lt;Name/&gt;&lt;/GlobalList&gt; exports the name only.
        /// </summary>
        public string ExportListToXml(WfgList listToExport, string wfgenVersion, string filterFields)
        {
            bool exportName = true;
            bool exportParticipant = true;
            bool exportContent = true;

            // A filter string that is not valid XML makes LoadXml throw XmlException.
            if (! String.IsNullOrEmpty(filterFields))
            {
                XmlDocument xFilter = new XmlDocument();
                xFilter.LoadXml(filterFields);

                if (xFilter.SelectSingleNode("/GlobalList/Name | /GlobalList/name") == null)
                    exportName = false;

                if (xFilter.SelectSingleNode("/GlobalList/ParticipantName | /GlobalList/participantName") == null)
                    exportParticipant = false;
                
                if (xFilter.SelectSingleNode("/GlobalList/Content | /GlobalList/content") == null)
                    exportContent = false;

            }

            string content = "";
            content += @"<?xml version=""1.0"" encoding=""UTF-8""?>" + "\n";
            // The timestamp is formatted with the server culture; it sits inside an XML comment
            // and ExtractListFromXml never reads it.
            content += @"<!-- File exported on " + System.DateTime.UtcNow.ToString() + " GMT -->" + "\n";
            // ExtractListFromXml does not read xmlStructureRevision or wfgVersion; they only
            // describe where the file came from.
            content += @"<GlobalList xmlStructureRevision=""1.1"" wfgVersion=""" + wfgenVersion + @""">" + "\n";

            if (exportName)
                content += @"  <Name>" + HttpUtility.HtmlEncode(listToExport.Name) + @"</Name>" + "\n";

            if (exportParticipant)
                content += @"  <ParticipantName>" + HttpUtility.HtmlEncode(listToExport.ParticipantName) + "</ParticipantName>" + "\n";
            
            if (exportContent)
            {
                // Content always holds a Databind element, and ExtractListFromXml reads its
                // DatabindConnectionMode attribute back.
                content += @"  <Content>
    <Databind DatabindConnectionMode=""" + listToExport.DataBindConnectionMode + @""">
";
                // Only the select and string modes carry connection details; any other mode writes
                // an empty Databind element.
                switch (listToExport.DataBindConnectionMode)
                {
                    case "select":
                        content += @"      <DatabindConnectionName>" + HttpUtility.HtmlEncode(listToExport.DataBindConnectionName) + @"</DatabindConnectionName>
      <DatabindSelectCommand>" + HttpUtility.HtmlEncode(listToExport.DataBindSelectCommand) + @"</DatabindSelectCommand>
";
                        break;

                    case "string":
                        content += @"      <DatabindConnectionString>" + HttpUtility.HtmlEncode(listToExport.DataBindConnectionString) + @"</DatabindConnectionString>
      <DatabindProviderName>" + HttpUtility.HtmlEncode(listToExport.DataBindProviderName) + @"</DatabindProviderName>
      <DatabindSelectCommand>" + HttpUtility.HtmlEncode(listToExport.DataBindSelectCommand) + @"</DatabindSelectCommand>
";
                        break;
                }

                content += @"    </Databind>
";

                // Headers and Items are written only for mode none, so a list in any other mode is
                // exported without items.
                if (listToExport.DataBindConnectionMode == "none")
                {
                    content += @"    <Headers>
 ";
                    foreach (KeyValuePair<string, WfgList.HeaderInfo> info in listToExport.Header)
                    {
                        // The Name attribute holds the column key such as col1, Type holds the
                        // stored type, and the title is the element text.
                        content += @"      <Header Name=""" + info.Key + @""" Type=""" + info.Value.Type + @""">" + HttpUtility.HtmlEncode(info.Value.Title) + @"</Header>
";
                    }
                    content += @"    </Headers>
";
                    content += @"    <Items>
";
                    // Each Data row becomes an Item, each column a Column element, and each
                    // language key, including default, a Value element.
                    foreach (Dictionary<string, Dictionary<string, string>> row in listToExport.Data)
                    {
                        content += @"      <Item>
";
                        foreach (KeyValuePair<string, Dictionary<string, string>> col in row)
                        {
                            content += @"        <Column Name=""" + col.Key + @""">
";
                            foreach (KeyValuePair<string, string> lang in col.Value)
                            {
                                content += @"          <Value Lang=""" + lang.Key + @""">" + HttpUtility.HtmlEncode(lang.Value) + @"</Value>
";
                            }
                            content += @"        </Column>
";
                        }
                        content += @"      </Item>
";
                    }
                    content += @"    </Items>
";
                }
                content += @"  </Content>
";
            }// END if exportContent
            content += @"</GlobalList>
";
            
            return content;
        }

        /// <summary>
        /// Produces CSV with titles on the first line, types on the second, then one line per row.
        /// Each column contributes its default value plus one extra CSV column for every
        /// non-default language found anywhere in that column, named Title_lang. For example, col1
        /// "Label" with fr and en values gives the headers "Label","Label_fr","Label_en".
        /// ExtractListFromCsv reads this layout back.
        /// </summary>
        public string ExportItemsToCsv(int listId)
        {

            // InvariantCulture keeps the numbers and dates in the export independent of the server
            // culture.
            WfgList list = this.FetchListWithItemsOnly(listId, CultureInfo.InvariantCulture);

            if (list.IsListDataBound() == true)
                throw new BusinessRuleException(BusinessRules.CantExportADatabindListInCsvFormat);

            // Convert Data to a dictionnary of columns containing a list of languages

            Dictionary<string, List<string>> aHead = new Dictionary<string, List<string>>();
            string sHead;
            string sTypeHead;
            string sCsv;

            // Init Columns
            foreach (KeyValuePair<string, WfgList.HeaderInfo> head in list.Header)
            {
                // Every header gets an entry; its language list stays empty when none of its
                // values have other languages.
                aHead.Add(head.Key, new List<string>());
            }

            // Populate header list of language
            foreach (Dictionary<string, Dictionary<string, string>> row in list.Data)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> col in row)
                {
                    foreach (KeyValuePair<string, string> lang in col.Value)
                    {
                        // default is always written as the field's first CSV column, so only the
                        // other languages are collected, each once.
                        if ((lang.Key != "default") && !aHead[col.Key].Contains(lang.Key))
                        {
                            aHead[col.Key].Add(lang.Key);
                        }
                    }
                }
            }

            // Init Header
            sHead = "";
            sTypeHead = "";

            foreach (KeyValuePair<string, List<string>> Ahead in aHead)
            {
                WfgList.HeaderInfo info = list.Header[Ahead.Key];
                // Each field starts with its plain title and type, and its language columns
                // follow.
                sHead += ("\"" + info.Title + "\",");
                sTypeHead += ("\"" + info.Type + "\",");
                foreach (String lang in Ahead.Value)
                {
                    // Language columns append _lang to the title, for example Label_fr-CA; the
                    // regexes in ExtractListFromCsv remove that suffix again to recover the
                    // language key.
                    sHead += ("\"" + info.Title + "_" + lang + "" + "\",");
                    sTypeHead += ("\"" + info.Type + "\",");
                }
            }

            // TrimEnd(null) strips trailing white space, then the last comma is removed before the
            // newline.
            sHead = sHead.TrimEnd(null).TrimEnd(',') + "\n";
            sTypeHead = sTypeHead.TrimEnd(null).TrimEnd(',') + "\n";

            sCsv = sHead + sTypeHead;

            foreach (Dictionary<string, Dictionary<string, string>> row in list.Data)
            {
                string val;

                foreach (KeyValuePair<string, List<string>> Ahead in aHead)
                {
                    // Quotes inside values are doubled as CSV requires, so say "hi" becomes "say
                    // ""hi""". The default value is read for every column.
                    val = row[Ahead.Key]["default"].Replace("\"", "\"\"");
                    sCsv += ("\"" + val + "\",");
                    foreach (string lang in Ahead.Value)
                    {
                        // A language missing from this row still writes "", so every row keeps as
                        // many columns as the header line.
                        if (row[Ahead.Key].ContainsKey(lang))
                        {
                            val = row[Ahead.Key][lang].Replace("\"", "\"\"");
                            sCsv += ("\"" + val + "\",");
                        }
                        else
                        {
                            sCsv += "\"\",";
                        }
                    }
                }
                // Removes the trailing comma; lines end with \n only.
                sCsv = sCsv.TrimEnd(' ').TrimEnd(',');
                sCsv += "\n";
            }
            return sCsv;
        }

        /// <summary>
        /// Parses CSV in the ExportItemsToCsv layout into a list in mode none. If every value on
        /// the second line is TEXT, NUMERIC or DATE in any case, that line gives the types and data
        /// starts on the third line; otherwise every column is TEXT and data starts on the second
        /// line. Headers ending in _xx or _xx-XX are language versions of the latest base column,
        /// not new columns.
        /// </summary>
        public WfgList ExtractListFromCsv(string csv)
        {
            // null throws ArgumentNullException and "" throws ArgumentException before any
            // parsing.
            switch (csv)
            {
                case null:
                    throw new System.ArgumentNullException();
                case "":
                    throw new System.ArgumentException();
            }

            WfgList WfgListFromCsv = new WfgList();

            // Connection mode
            WfgListFromCsv.DataBindConnectionMode = "none";

            //extract csv info
            List<string[]> parsedData = ConvertCsvToStringArray(csv);
            List<string> firstRow = parsedData.Count > 0 ? new List<string>(parsedData[0]) : new List<string>();
            List<string> secondRow = parsedData.Count > 1 ? new List<string>(parsedData[1]) : new List<string>();

            // A type line needs at least two lines. With a single header line, secondRow is empty,
            // first_line_item stays 2, which is past the end, and the list gets headers but no
            // rows.
            bool liste_type_header = parsedData.Count > 1;

            int first_line_item = 2;
            // A single non-type value anywhere on the second line turns it into data: "TEXT","abc"
            // switches types off and data starts at index 1.
            foreach (string item in secondRow)
            {
                switch (item.ToUpper())
                {
                    case "TEXT":
                    case "NUMERIC":
                    case "DATE":
                        break;
                    default:
                        liste_type_header = false;
                        first_line_item = 1;
                        break;
                }
            }

            List<Dictionary<string, string>> HeadersInfos = new List<Dictionary<string, string>>();

            WfgListFromCsv.Header = new Dictionary<string, WfgList.HeaderInfo>();

            int i = 0;
            foreach (string header in firstRow)
            {
                // Base columns get the language key default.
                string headerLang = "default";
                string headerNoLang = HttpUtility.HtmlDecode(header);

                // Regex : _fr-CA or _en-US or _es-ES for example
                Match langRegexp = Regex.Match(headerNoLang, @"_[a-z]{2}\-[A-Z]{2}$");

                // Regex : _fr or _en or _es for example
                Match langRegexp2 = Regex.Match(headerNoLang, @"_[a-z]{2}$");

                // For _fr-CA, the last five characters become the language and the title loses
                // six, the underscore included: "Label_fr-CA" gives language fr-CA and title
                // Label. The two-letter form works the same way with 2 and 3.
                if (langRegexp.Success)
                {
                    headerLang = headerNoLang.Substring(headerNoLang.Length - 5);
                    headerNoLang = headerNoLang.Substring(0, headerNoLang.Length - 6);
                }
                else if (langRegexp2.Success)
                {
                    headerLang = headerNoLang.Substring(headerNoLang.Length - 2);
                    headerNoLang = headerNoLang.Substring(0, headerNoLang.Length - 3);
                }
                else
                { //not a lang header -> create a new header
                    // i counts base columns only, so a language column reuses the colID of the
                    // latest base column before it; a language column that comes before every base
                    // column gets col0.
                    i++;
                    // The type comes from the second line at the position of the first header
                    // equal to this one. Headers Code,Label with types NUMERIC,TEXT give col1
                    // NUMERIC and col2 TEXT; without a type line every column is TEXT.
                    string type = liste_type_header ? secondRow[firstRow.IndexOf(header)] : "TEXT";
                    WfgListFromCsv.AddNewHeader("col" + i.ToString(), headerNoLang, type);
                }

                // One entry per CSV column, in order, so the data pass can map each position to
                // its colID and language.
                Dictionary<string, string> headerInfo = new Dictionary<string, string> { { "colID", "col" + i.ToString() }, 
                                                                                          { "colName", headerNoLang }, 
                                                                                          { "colLang", headerLang } };
                HeadersInfos.Add(headerInfo);
            }

            // Data

            WfgListFromCsv.Data = new List<Dictionary<string, Dictionary<string, string>>>();
            
            for (var i_row = first_line_item ; i_row < parsedData.Count ; i_row ++)
            {
                var newItem = new Dictionary<string, Dictionary<string, string>>();
                var row = parsedData[i_row];

                int row_index = 0;
                // Values are matched to headers by position, so a data line must not have more
                // fields than the header line, or HeadersInfos[row_index] throws.
                foreach (string val in row)
                {
                    string colId = HeadersInfos[row_index]["colID"];
                    string colLang = HeadersInfos[row_index]["colLang"];

                    if (!newItem.ContainsKey(colId))
                        newItem.Add(colId, new Dictionary<string, string>());

                    // Values are HTML-decoded like the headers, so &amp; in the file becomes &.
                    // The same colID and language twice in one row makes Add throw.
                    newItem[colId].Add(colLang, HttpUtility.HtmlDecode(val));
                    row_index++;
                }
                WfgListFromCsv.Data.Add(newItem);
            }
            return WfgListFromCsv;
        }

        /// <summary>
        /// Uses TextFieldParser with a comma delimiter and quoted fields, where a doubled quote
        /// inside a field is a literal quote: "a ""b""",c gives [a "b", c]. Blank lines produce no
        /// entry.
        /// </summary>
        private static List<string[]> ConvertCsvToStringArray(string csv)
        {
            // Parse CSV string into a List of String Array
            using (var parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(new StringReader(csv)))
            {
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                // Spaces at the start and end of fields are kept.
                parser.TrimWhiteSpace = false;

                var parsedData = new List<string[]>();

                while (!parser.EndOfData)
                {
                    parsedData.Add(parser.ReadFields());
                }

                return parsedData;
            }
        }

        /// <summary>
        /// Imports an XML definition for administrators and picks the target id from listId,
        /// listName and the name inside the XML. With replaceIfExists true, an existing list is
        /// overwritten, or a new one is created when nothing matches. Otherwise a list with a
        /// matching name makes the import fail, and a given id is refused. The list is then parsed,
        /// renamed when listName is given, its data-bound headers are fetched live, and it is saved
        /// with InvariantCulture.
        /// </summary>
        public WfgList ImportGlobalListWrapper(Hashtable listProperties, string method)
        {
            string listName = Convert.ToString(listProperties["listName"]);
            string listDefinition; 
            // A missing listId converts to 0, and the checks below treat 0 as a given id;
            // name-based matching needs a negative id.
            int listId = Convert.ToInt32(listProperties["listId"]);
            // A missing or null entry leaves this null, which is handled like false.
            var replaceIfExists = (bool?)listProperties["replaceIfExists"];
            var currentUserId = (WorkflowUserIdentity)listProperties["currentUserIdentity"];

            // Check user.
            if (!currentUserId.IsAdministrator)
                throw new Exception("Security error: User does not have the required privileges.");
            
            // Only a null definition is rejected here; an empty string fails later in LoadXml or
            // ExtractListFromXml.
            if (listProperties["listDefinition"] != null)
            {
                listDefinition = Convert.ToString(listProperties["listDefinition"]);
            }
            else
            {
                throw new Exception("List definition is required and cannot be empty or invalid.");
            }

            if (replaceIfExists == true)
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(listDefinition);

                // Name taken from the XML; null when the document has no Name element.
                string renameListName = tempDoc.SelectSingleNode("/GlobalList/name | /GlobalList/Name")?.InnerText;

                // With a negative id, the list is matched by listName, or by the XML name when
                // listName is empty. A lookup result of -1 means no match, and ExtractListFromXml
                // then treats the list as new.
                if (listId < 0) // listId not passed as a parameter by the user
                {   // in this case we only need to check based on list name (if it was provided)
                    listId = GetListIdFromName(String.IsNullOrEmpty(listName) ? renameListName : listName);
                } 
                else
                {   // if the ID was provided
                    // A given id must exist, and the chosen name may belong only to that same list
                    // or to no list. When the check passes, listName is replaced by the XML name,
                    // which is then applied to the saved list.
                    if (ListExists(listId))
                    { // and the target importing list already exists
                        int newNameListId = GetListIdFromName(String.IsNullOrEmpty(listName) ? renameListName : listName);

                        // we check to see if there's a list with the same name that doesn't have the same listID
                        if (newNameListId == listId || newNameListId == -1)
                        {
                            listName = renameListName;
                        }
                        else
                        {
                            throw new Exception("The list name provided is already in use by another list.");
                        }
                    }
                    else
                    { // if a list ID is provided for a non existing list
                        throw new Exception("The list id does not exist.");
                    }
                }
            }
            else
            {
                // Without replace, any list that matches by name blocks the import and a given id
                // is refused, so this path only creates new lists.
                if (listId < 0) // listId not passed as a parameter to the user
                {
                    if (! String.IsNullOrEmpty(listName))
                    {
                        // we use the listName to search if it already exists, do an import if it doesn't
                        listId = GetListIdFromName(listName);
                    }
                    else
                    {
                        // we use the list's name to search for a list with the same name, do an import if it doesn't
                        XmlDocument tempDoc = new XmlDocument();
                        tempDoc.LoadXml(listDefinition);

                        listId = GetListIdFromName(tempDoc.SelectSingleNode("/GlobalList/name | /GlobalList/Name")?.InnerText);
                    }

                    if (listId != -1)
                        throw new Exception("The list already exists in the target environment.");

                }
                else
                { // if a list ID is provided without the Replace parameter set to true, we throw an exception
                    throw new Exception("Cannot replace a list through the list ID when the parameter ReplaceIfExists is not set to true.");
                }
            }

            // With id -1, ExtractListFromXml gives the list a unique name derived from the XML
            // name with the " - import" suffix; with a known id, Name is left null there.
            WfgList list = this.ExtractListFromXml(listDefinition, listId);

            // A null Name reaches SaveList, which then keeps the stored name because
            // DecideBetweenTwoValues falls back to the row.
            if (!string.IsNullOrEmpty(listName))
                list.Name = listName;

            // -1 makes SaveList create a new row through GetListOrCreateNew; a positive id updates
            // that list.
            list.IdList = listId;

            // Data-bound lists keep only their headers. A failing connection or a command refused
            // by AcceptOnlySelectCommand throws here, before anything is saved.
            if (list.IsListDataBound())
            {
                WfgList availableListData = this.FetchDataBindItems(list);
                list.Header = availableListData.Header;
            }

            this.SetCurrentUserTimeZone(currentUserId.TimeZoneId);
            list.LastUpdateUserId = currentUserId.UserId;
            // InvariantCulture matches ExportGlobalListWrapper, so exported numbers and dates
            // parse back to the same values.
            return this.SaveList(list, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses XML in the ExportListToXml layout, matching each element and attribute in either
        /// PascalCase or camelCase. With listId -1, the name comes from the XML, with " - import"
        /// appended only when that name is taken. Headers and items are read only when the mode is
        /// neither select nor string, and a participant name, when present, must name a global
        /// participant.
        /// </summary>
        public WfgList ExtractListFromXml(string sXml, int listId)
        {
            switch (sXml)
            {
                case "":
                    throw new System.ArgumentException();
                case null:
                    throw new System.ArgumentNullException();
            }

            WfgList WfgListFromXml = new WfgList();
            WfgListFromXml.Header = new Dictionary<string, WfgList.HeaderInfo>();
            WfgListFromXml.Data = new List<Dictionary<string, Dictionary<string, string>>>();

            // PreserveWhitespace keeps leading and trailing spaces inside values, so item text
            // round-trips exactly; the indentation nodes do no harm because everything is selected
            // by XPath.
            XmlDocument listDocument = new XmlDocument() { PreserveWhitespace = true };
            listDocument.LoadXml(sXml);

            // Set the list name if the list Id is not set (the data will be provided by the XML file)
            if (listId == -1)
                WfgListFromXml.Name = this.GetNextUniqueListName(listDocument.SelectSingleNode("/GlobalList/name | /GlobalList/Name")?.InnerText, " - import");

            // Set databind connection mode
            XmlNode dataBindConnectionModeNode = listDocument.SelectSingleNode("/GlobalList/content/databind | /GlobalList/Content/Databind");
            // The mode stays unset when there is no Databind element. The attribute is read as
            // DatabindConnectionMode, then as dataBindConnectionMode, and reading .Value throws
            // when neither exists.
            if (dataBindConnectionModeNode?.Attributes != null)
                WfgListFromXml.DataBindConnectionMode = dataBindConnectionModeNode.Attributes["DatabindConnectionMode"] != null ? 
                                    dataBindConnectionModeNode.Attributes["DatabindConnectionMode"].Value : 
                                    dataBindConnectionModeNode.Attributes["dataBindConnectionMode"].Value;

            // Getting the participant Id from name
            WfgListFromXml.ParticipantName = listDocument.SelectSingleNode("/GlobalList/ParticipantName | /GlobalList/participantName")?.InnerText;

            if (!string.IsNullOrEmpty(WfgListFromXml.ParticipantName))
            { 
                var participantsManager = new ParticipantsManager(this.myDataAccess);
                WfgListFromXml.ParticipantId = participantsManager.GetGlobalParticipantIdFromName(WfgListFromXml.ParticipantName);
                // A result of -1 means no global participant has that name.
                if (WfgListFromXml.ParticipantId == -1)
                    throw new Exception("Global participant not found.");
            }

            // Set headers depending if the dataConnectionMode is set or not.
            switch (WfgListFromXml.DataBindConnectionMode)
            {
                // Only the connection settings are read here; the callers fetch the headers live
                // through FetchDataBindItems.
                case "select":
                    WfgListFromXml.DataBindConnectionName = listDocument.SelectSingleNode("/GlobalList/content/databind/dataBindConnectionName | /GlobalList/Content/Databind/DatabindConnectionName")?.InnerText;
                    WfgListFromXml.DataBindSelectCommand = listDocument.SelectSingleNode("/GlobalList/content/databind/dataBindSelectCommand | /GlobalList/Content/Databind/DatabindSelectCommand")?.InnerText;
                    break;

                case "string":
                    WfgListFromXml.DataBindConnectionString = listDocument.SelectSingleNode("/GlobalList/content/databind/dataBindConnectionString | /GlobalList/Content/Databind/DatabindConnectionString")?.InnerText;
                    WfgListFromXml.DataBindProviderName = listDocument.SelectSingleNode("/GlobalList/content/databind/dataBindProviderName | /GlobalList/Content/Databind/DatabindProviderName")?.InnerText;                    
                    WfgListFromXml.DataBindSelectCommand = listDocument.SelectSingleNode("/GlobalList/content/databind/dataBindSelectCommand | /GlobalList/Content/Databind/DatabindSelectCommand")?.InnerText;
                    break;

                // Covers none, an unset mode and any other value: static headers and items are
                // read.
                default:
                    var headerNodes = listDocument.SelectNodes("/GlobalList/content/headers/header | /GlobalList/Content/Headers/Header");

                    if (headerNodes != null)
                    {
                        foreach (XmlNode header in headerNodes)
                        {
                            // The Name attribute is the column key, such as col1; a header without
                            // Name or Type attributes fails when .Value is read.
                            XmlAttribute headerNameAttribute = header.Attributes["Name"] ?? header.Attributes["name"];
                            XmlAttribute headerTypeAttribute = header.Attributes["Type"] ?? header.Attributes["type"];

                            // Headers
                            WfgListFromXml.AddNewHeader(headerNameAttribute.Value, header.InnerText, headerTypeAttribute.Value);
                        }
                    }

                    // Data
                    var itemNodes = listDocument.SelectNodes("/GlobalList/content/items/item | /GlobalList/Content/Items/Item");

                    if (itemNodes != null)
                    {
                        foreach (XmlNode item in itemNodes)
                        {
                            var newItem = new Dictionary<string, Dictionary<string, string>>();

                            // Relative XPath, so only the direct Column children of this Item are
                            // selected.
                            var itemColumns = item.SelectNodes("Column | column");

                            foreach (XmlNode col in itemColumns)
                            {
                                var itemVals = col.SelectNodes("Value | value");
                                var newItemVals = new Dictionary<string, string>();

                                if (itemVals != null)
                                {
                                    foreach (XmlNode val in itemVals)
                                    {
                                        if (val.Attributes != null)
                                        {
                                            // Each Value's Lang attribute becomes the language
                                            // key, such as default or fr; the same Lang twice in
                                            // one column makes Add throw.
                                            XmlAttribute valueLangAttribute = val.Attributes["Lang"] ?? val.Attributes["lang"];
                                            newItemVals.Add(valueLangAttribute.Value, val.InnerText);
                                        }
                                    }
                                }

                                // The column key comes from Name or name. SaveList later assigns
                                // values to FIELDn by each column's position in the row, not by
                                // this key.
                                newItem.Add(col.Attributes?["Name"] != null ? col.Attributes["Name"].Value : col.Attributes["name"].Value, newItemVals);
                            }

                            WfgListFromXml.Data.Add(newItem);
                        }
                    }
                    break;
            }

            return WfgListFromXml;
        }

        /// <summary>
        /// Runs the list's select command, either through a named configured connection (mode
        /// select) or through an inline connection string and provider (mode string). The first
        /// result table becomes headers col1..colN, all typed text and titled with the result's
        /// column names, and rows with one default value per cell. Any other mode runs nothing and
        /// returns a new WfgList whose Header and Data are not set here.
        /// </summary>
        public WfgList FetchDataBindItems(WfgList wflist)
        {
            WfgList returnWfgList = new WfgList();
            DataSet returnDataSet = new DataSet();

            switch (wflist.DataBindConnectionMode)
            {
                case "select":
                    returnDataSet = this.ConnectToDataBase(wflist.DataBindConnectionName, wflist.DataBindSelectCommand);
                    break;

                case "string":
                    returnDataSet = ConnectToDataBase(wflist.DataBindConnectionString, wflist.DataBindProviderName, wflist.DataBindSelectCommand);
                    break;
            }

            // Only the first result table is used.
            if (returnDataSet.Tables.Count > 0 && returnDataSet.Tables[0] != null)
            {
                returnWfgList.Header = new Dictionary<string, WfgList.HeaderInfo>();
                returnWfgList.Data = new List<Dictionary<string, Dictionary<string, string>>>();

                int i = 1;
                foreach (DataColumn col in returnDataSet.Tables[0].Columns)
                {
                    // Every column is typed text, whatever its database type.
                    returnWfgList.AddNewHeader("col" + i.ToString(), col.ColumnName, "text");
                    i++;
                }

                foreach (DataRow row in returnDataSet.Tables[0].Rows)
                {
                    var item = new Dictionary<string, Dictionary<string, string>>();
                    int j = 1;
                    foreach (object itemVal in row.ItemArray)
                    {
                        // Values become text through ToString(): DBNull gives "", and numbers and
                        // dates use the current culture.
                        var itemCol = new Dictionary<string, string> { { "default", itemVal.ToString() } };
                        item.Add("col" + j.ToString(), itemCol);
                        j++;
                    }
                    returnWfgList.Data.Add(item);
                }
            }

            return returnWfgList;
        }

        /// <summary>
        /// Resolves the name through connectionDataCollection, loading it from the configuration on
        /// first use. Any lookup failure becomes CouldNotLoadProviderNameOrConnectionString, but
        /// errors from running the query itself are not wrapped.
        /// </summary>
        private DataSet ConnectToDataBase(string connectionName, string selectCommand)
        {
            string providerName;
            string connectionString;

            try
            {
                // Loaded only once; later calls reuse the same map.
                if (this.connectionDataCollection == null) // first query : init
                    InitConnectionDataCollection();

                providerName = this.connectionDataCollection[connectionName][0];
                connectionString = this.connectionDataCollection[connectionName][1];
            }
            catch
            {
                // This bare catch also turns an unknown name, or a null name
                // (ArgumentNullException from the dictionary), into this rule.
                throw new BusinessRuleException(BusinessRules.CouldNotLoadProviderNameOrConnectionString);
            }

            return ConnectToDataBase(connectionString, providerName, selectCommand);
        }

        /// <summary>
        /// Copies every configured connection string into the map as name to provider and
        /// connection string.
        /// </summary>
        private void InitConnectionDataCollection()
        {
            connectionDataCollection = new Dictionary<string, List<string>>();

            foreach (ConnectionStringSettings connStringSetting in ConfigurationManager.ConnectionStrings)
            {
                var list = new List<string> { connStringSetting.ProviderName, connStringSetting.ConnectionString };
                connectionDataCollection.Add(connStringSetting.Name, list);
            }
        }

        /// <summary>
        /// Creates the connection, command and adapter from the provider factory and runs the
        /// command. The command is checked by AcceptOnlySelectCommand before anything is executed.
        /// GetFactory throws if providerName is not a registered invariant name.
        /// </summary>
        private static DataSet ConnectToDataBase(string connectionString, string providerName, string selectCommand)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);

            DbConnection conn = factory.CreateConnection();
            if (conn == null)
                throw new Exception("Unable to create a DbConnection from DbProviderFactory.");
            
            conn.ConnectionString = connectionString;

            // Check select command syntax

            AcceptOnlySelectCommand(selectCommand);
            
            DbCommand myCommand = factory.CreateCommand();
            if (myCommand == null)
                throw new Exception("Unable to create a DbCommand from DbProviderFactory.");
            
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandTimeout = 21600; // 6 hours
            myCommand.CommandText = selectCommand;
            myCommand.Connection = conn;

            DbDataAdapter adap = factory.CreateDataAdapter();
            if (adap == null)
                throw new Exception("Unable to create a DbDataAdapter from DbProviderFactory.");
            
            adap.SelectCommand = myCommand;

            var returnDataSet = new DataSet();
            // Fill opens the closed connection for the query and closes it again afterwards.
            adap.Fill(returnDataSet);

            return returnDataSet;
        }

        /// <summary>
        /// Throws an exception if the given string does not start with SELECT, contains a semicolon or an ORDER BY clause.
        /// </summary>
        /// <param name="command"></param>
        public static void AcceptOnlySelectCommand(string command)
        {
            // Brackets, braces, parentheses and quotes are removed before the checks, so "(SELECT
            // a FROM t)" counts as starting with SELECT, and a semicolon inside a quoted literal
            // still makes the command fail.
            command=command.Trim();
            command = command.Replace("(","");
            command = command.Replace(")", "");
            command = command.Replace("\"", "");
            command = command.Replace("'", "");
            command = command.Replace("[", "");
            command = command.Replace("]", "");
            command = command.Replace("{", "");
            command = command.Replace("}", "");
            // Upper-casing makes the checks case-insensitive, so select and Order By are matched
            // as well.
            command = command.ToUpper();

            // SELECT must be followed by a space, so a tab or newline right after the keyword
            // fails this check.
            if (!command.StartsWith("SELECT "))
            {
                throw new BusinessRuleException(BusinessRules.CommandDoesNotContainsSelect);
            }

            if (command.Contains(";"))
            {
                throw new BusinessRuleException(BusinessRules.NoSemicolonAreAllowed);
            }

            if (command.Contains("ORDER BY"))
            {
                throw new BusinessRuleException(BusinessRules.OrderByIsNotAllowedInCommand);
            }
        }
    
        /// <summary>
        /// Returns a JSON array of objects with NAME and ID_PARTICIPANT, both as strings, for the
        /// global participants sorted by name.
        /// </summary>
        public string GetParticipants()
        {
            var participants = new List<Dictionary<string, string>>();
            var query = "select ID_PARTICIPANT, NAME from WFPARTICIPANT where GLOBAL_SCOPE = 'Y' order by NAME asc";
            
            var partipantsDataSet = myDataAccess.ExecuteQuery(query, "WFPARTICIPANT");

            foreach (DataRow row in partipantsDataSet.Tables[0].Rows)
            {
                var participant = new Dictionary<string, string>
                    {
                        { "NAME", row["NAME"].ToString() },
                        { "ID_PARTICIPANT", row["ID_PARTICIPANT"].ToString() }
                    };
                participants.Add(participant);
            }

            string jsonString = JsonConvert.SerializeObject(participants);

            return jsonString;
        }

        public string GetNextUniqueListName()
        {
            // Starts from DefaultNewListName: if "My new list" is taken, the result is "My new
            // list 1".
            return GetNextUniqueListName(this.DefaultNewListName);
        }

        public string GetNextUniqueListName(string currentName)
        {
            return GetNextUniqueListName(currentName, "");
        }

        /// <summary>
        /// Finds stored names equal to currentName or starting with currentName + suffix + space,
        /// strips the base name and the suffix from each, and keeps the largest number left. No
        /// match returns currentName unchanged; otherwise the result is base + suffix + " " + (max
        /// + 1). With "Sales" taken the result is "Sales 1"; with "Sales" and "Sales 3" taken it is
        /// "Sales 4".
        /// </summary>
        public string GetNextUniqueListName(string currentName, string suffixName)
        {
            var hashtable = new Hashtable
                {
                    { "@NAME_POURCENT", currentName + suffixName + " %" },
                    { "@NAME", currentName },
                    { "@SUFFIXNAME", suffixName }
                };

            var query = "select NAME as SUFFIX from WFLIST where NAME = @NAME" 
                        + " or NAME like @NAME_POURCENT";

            DataSet listDependencies = myDataAccess.ExecuteQuery(query, hashtable, "WFLIST");
            // -1 means no matching row. An exact match parses to 0, so it still forces a numbered
            // suffix.
            int nb = -1;
            
            foreach (DataRow item in listDependencies.Tables[0].Rows)
            {
                string ListSuffixName = item["SUFFIX"].ToString().Replace(currentName, "");

                if (suffixName != "")
                    ListSuffixName = ListSuffixName.Replace(suffixName, "");

                ListSuffixName = ListSuffixName.Trim();
                int suffixNum;
                // TryParse leaves 0 when parsing fails, so a name such as "Sales 2b" counts as 0.
                int.TryParse(ListSuffixName, out suffixNum);

                if (suffixNum > nb)
                    nb = suffixNum;
            }

            if (nb <= -1)
                return currentName;

            nb++;
            return currentName + suffixName + " " + nb;
        }

        #endregion

        #region " Private methods "
        
        /// <summary>
        /// Maps one WFLIST row, possibly with joined participant and user columns, to a WfgList
        /// without items. Missing columns fall back to "" for strings, -1 for ints and "" for the
        /// date. Headers come from FIELDS_ALL_NAME for data-bound lists that have it; otherwise
        /// from each non-empty FIELDn_NAME among the twenty, keeping the index n and upper-casing
        /// the type.
        /// </summary>
        private WfgList ExtractWflistFromDataSet(DataRow row)
        {
            WfgList returnWfgList = new WfgList
                    {
                        IdList = int.Parse(row["ID_LIST"].ToString()),
                        Name = row["NAME"].ToString(),
                        ParticipantName = ReturnValueOrDefault(row, "NAME_PARTICIPANT"),
                        ParticipantId = ReturnIntOrDefault(row, "ID_PARTICIPANT"),
                        LastUpdateUserId = ReturnIntOrDefault(row, "ID_USER_UPDATE"),
                        NbItems = ReturnIntOrDefault(row, "NB_ITEMS"),
                        DataBindConnectionMode = ReturnValueOrDefault(row, "CONNECTION_MODE"),
                        DataBindConnectionName = ReturnValueOrDefault(row, "CONNECTION_NAME"),
                        DataBindConnectionString = ReturnValueOrDefault(row, "CONNECTION_STRING"),
                        DataBindProviderName = ReturnValueOrDefault(row, "PROVIDER_NAME"),
                        DataBindSelectCommand = ReturnValueOrDefault(row, "SELECT_COMMAND")
                    };

            // With both names missing, the default pattern produces a single space.
            object[] args = { ReturnValueOrDefault(row, "FIRSTNAME"), ReturnValueOrDefault(row, "LASTNAME") };
            returnWfgList.LastUpdateUserName = string.Format(this.NameFormatPattern, args);
            // DATE_UPDATE becomes text in the user's zone and DateFormatPattern; SaveList reloads
            // through this method, so the lists it returns carry the formatted date.
            returnWfgList.DateUpdate = this.ReturnDateOrDefault(row, "DATE_UPDATE");
            returnWfgList.Header = new Dictionary<string, WfgList.HeaderInfo>();

            if (returnWfgList.IsListDataBound() && !string.IsNullOrEmpty(row["FIELDS_ALL_NAME"].ToString()))
            {
                var fieldsAllName = ConvertCsvToStringArray(row["FIELDS_ALL_NAME"].ToString());
                if (fieldsAllName.Count > 0)
                {
                    int i = 1;
                    foreach (string header in fieldsAllName[0])
                    {
                        returnWfgList.AddNewHeader("col" + i.ToString(), header, "text");
                        i++;
                    }
                }
            }
            else
            {
                // Gaps are kept: with only FIELD1 and FIELD3 set, the header keys are col1 and
                // col3.
                for (int i = 1; i <= maxNumColumns; i++)
                {
                    if (ReturnValueOrDefault(row, "FIELD" + i.ToString() + "_NAME") != "")
                    {
                        returnWfgList.AddNewHeader("col" + i.ToString(), ReturnValueOrDefault(row, "FIELD" + i.ToString() + "_NAME"), ReturnValueOrDefault(row, "FIELD" + i.ToString() + "_TYPE").ToUpper());
                    }
                }
            }

            returnWfgList.Data = new List<Dictionary<string, Dictionary<string, string>>>();

            return returnWfgList;
        }

        /// <summary>
        /// Converts through the chosen zone when one is set, and otherwise formats the value as
        /// stored. The save paths write DATE_UPDATE as UtcNow, so without a zone the time shown is
        /// UTC.
        /// </summary>
        private string FormatDateToString(DateTime datetime)
        {
            if (this.currentUserTimeZone != null)
            {
                return this.currentUserTimeZone.ToLocalTime(datetime).ToString(this.DateFormatPattern);
            }

            return datetime.ToString(this.DateFormatPattern);
        }

        /// <summary>
        /// Loads the list by id and, when it is absent, adds a new row with the next id, a unique
        /// name and mode notdefine. SaveList then overwrites the name and mode from the WfgList, so
        /// the generated name and notdefine survive only when those values are null.
        /// </summary>
        private DataSet GetListOrCreateNew(WfgList wflist)
        {
            var listDataSet = this.FetchListWithoutItemsFromDataBase(wflist.IdList);
            // Create list if not exists
            if (listDataSet.Tables["wflist"].Rows.Count < 1)
            { //Creating new list

                var newList = listDataSet.Tables["wflist"].NewRow();
                
                // The id is max + 1 as read at this moment, inside the transaction that SaveList
                // opened before calling this method.
                newList["ID_LIST"] = this.GetNextGlobalListId();

                // Set list name

                if (wflist.Name == null)
                {
                    newList["NAME"] = this.GetNextUniqueListName();
                }
                else
                {
                    newList["NAME"] = this.GetNextUniqueListName(wflist.Name);
                }

                newList["CONNECTION_MODE"] = "notdefine";

                listDataSet.Tables["wflist"].Rows.Add(newList);
            }

            return listDataSet;
        }

        private int GetNextGlobalListId()
        {
            // max(ID_LIST)+1 as read at the moment of the call; 1 for the first list.
            var query = @"SELECT max(id_list)+1 FROM wflist";
            return DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query), 1);
        }

        /// <summary>
        /// Both column sets put two columns, ID_LIST and NAME, in their first string. The false set
        /// leaves out FIELDS_ALL_NAME and the four connection settings.
        /// </summary>
        private string BuildFetchListSelect(bool getDataBindInforation)
        {
            string[] columns;

            if (getDataBindInforation)
            {
                columns = new[]{"wflist.ID_LIST, wflist.NAME",
                "wfparticipant.NAME as NAME_PARTICIPANT",
                "wfparticipant.ID_PARTICIPANT as ID_PARTICIPANT",
                "wflist.DATE_UPDATE",
                "users.username as NAME_USER_UPDATE",
                "users.firstname as FIRSTNAME",
                "users.lastname as LASTNAME",
                "users.ID_USER as ID_USER_UPDATE",
                "NB_ITEMS",
                "FIELD1_NAME",
                "FIELD1_TYPE",
                "FIELD2_NAME",
                "FIELD2_TYPE",
                "FIELD3_NAME",
                "FIELD3_TYPE",
                "FIELD4_NAME",
                "FIELD4_TYPE",
                "FIELD5_NAME",
                "FIELD5_TYPE",
                "FIELD6_NAME",
                "FIELD6_TYPE",
                "FIELD7_NAME",
                "FIELD7_TYPE",
                "FIELD8_NAME",
                "FIELD8_TYPE",
                "FIELD9_NAME",
                "FIELD9_TYPE",
                "FIELD10_NAME",
                "FIELD10_TYPE",
                "FIELDS_ALL_NAME",
                "CONNECTION_MODE",
                "CONNECTION_NAME",
                "CONNECTION_STRING",
                "PROVIDER_NAME",
                "SELECT_COMMAND",
                "FIELD11_NAME",
                "FIELD11_TYPE",
                "FIELD12_NAME",
                "FIELD12_TYPE",
                "FIELD13_NAME",
                "FIELD13_TYPE",
                "FIELD14_NAME",
                "FIELD14_TYPE",
                "FIELD15_NAME",
                "FIELD15_TYPE",
                "FIELD16_NAME",
                "FIELD16_TYPE",
                "FIELD17_NAME",
                "FIELD17_TYPE",
                "FIELD18_NAME",
                "FIELD18_TYPE",
                "FIELD19_NAME",
                "FIELD19_TYPE",
                "FIELD20_NAME",
                "FIELD20_TYPE" };
            }
            else
            {
                columns = new[] {"wflist.ID_LIST, wflist.NAME",
                "wfparticipant.NAME as NAME_PARTICIPANT",
                "wfparticipant.ID_PARTICIPANT as ID_PARTICIPANT",
                "wflist.DATE_UPDATE",
                "users.username as NAME_USER_UPDATE",
                "users.firstname as FIRSTNAME",
                "users.lastname as LASTNAME",
                "users.ID_USER as ID_USER_UPDATE",
                "NB_ITEMS",
                "FIELD1_NAME",
                "FIELD1_TYPE",
                "FIELD2_NAME",
                "FIELD2_TYPE",
                "FIELD3_NAME",
                "FIELD3_TYPE",
                "FIELD4_NAME",
                "FIELD4_TYPE",
                "FIELD5_NAME",
                "FIELD5_TYPE",
                "FIELD6_NAME",
                "FIELD6_TYPE",
                "FIELD7_NAME",
                "FIELD7_TYPE",
                "FIELD8_NAME",
                "FIELD8_TYPE",
                "FIELD9_NAME",
                "FIELD9_TYPE",
                "FIELD10_NAME",
                "FIELD10_TYPE",
                "CONNECTION_MODE",
                "FIELD11_NAME",
                "FIELD11_TYPE",
                "FIELD12_NAME",
                "FIELD12_TYPE",
                "FIELD13_NAME",
                "FIELD13_TYPE",
                "FIELD14_NAME",
                "FIELD14_TYPE",
                "FIELD15_NAME",
                "FIELD15_TYPE",
                "FIELD16_NAME",
                "FIELD16_TYPE",
                "FIELD17_NAME",
                "FIELD17_TYPE",
                "FIELD18_NAME",
                "FIELD18_TYPE",
                "FIELD19_NAME",
                "FIELD19_TYPE",
                "FIELD20_NAME",
                "FIELD20_TYPE" };
            }

            return this.BuildFetchListSelect(columns);
        }

        /// <summary>
        /// LEFT OUTER JOINs on participant and updating user, so lists without either still come
        /// back, with nulls in those columns.
        /// </summary>
        private string BuildFetchListSelect(string[] sColumns)
        {
            string sql = "SELECT " + myDataAccess.BuildSelectStatement(sColumns) + " FROM wflist";
            sql += " LEFT OUTER JOIN wfparticipant ON wfparticipant.ID_PARTICIPANT = wflist.ID_PARTICIPANT";
            sql += " LEFT OUTER JOIN users ON users.ID_USER = wflist.ID_USER_UPDATE";
            return sql;
        }

        /// <summary>
        /// 0 means unset and returns value2 as text; any other value returns value1's text, so (5,
        /// 3) gives "5" and (0, 3) gives "3".
        /// </summary>
        private static string DecideBetweenTwoValues(int value1, object value2)
        {
            if (value1 != 0)
            {
                return DecideBetweenTwoValues(value1.ToString(), value2);
            }

            return value2.ToString();
        }

        /// <summary>
        /// Null means unset, but an empty string is kept. A DBNull value2 gives "".
        /// </summary>
        private static string DecideBetweenTwoValues(string value1, object value2)
        {
            return value1 ?? value2.ToString();
        }
        
        /// <summary>
        /// Returns "" for a missing column, where the indexer throws, and for DBNull.
        /// </summary>
        private static string ReturnValueOrDefault(DataRow row, string column)
        {
            try
            {
                return row[column].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns -1 for a missing column, a DBNull value or text that is not an integer.
        /// </summary>
        private static int ReturnIntOrDefault(DataRow row, string column)
        {
            try
            {
                return int.Parse(row[column].ToString());
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// The cast fails for DBNull or a missing column, and "" is returned.
        /// </summary>
        private string ReturnDateOrDefault(DataRow row, string column)
        {
            try
            {
                return this.FormatDateToString((DateTime)row[column]);
            }
            catch
            {
                return "";
            }
        }
        
        /// <summary>
        /// Resolves the list by id, which must exist, or by name without regard to case. It then
        /// checks that the user is an administrator or a manager of that list, and fetches the
        /// single row with the requested columns through GetGlobalLists. A missing list raises
        /// ArgumentException.
        /// </summary>
        public DataRow GetGlobalList(int? globalListId
                                            , string globalListName
                                            , WorkflowUserIdentity currentUserIdentity
                                            , string[] selectedColumns)
        {
            int? globalListIdentifier;

            // ***  Check global list identifier
            if (globalListId.HasValue)
            {
                int listIdentifier = globalListId.Value;

                if (!this.ListExists(listIdentifier))
                {
                    throw new ArgumentException("The global list does not exist.");
                }

                globalListIdentifier = globalListId.Value;
            }
            else
            {
                // The name lookup ignores case; a null result means no such list.
                globalListIdentifier = this.GetGlobalListIdentifierFromName(globalListName);

                if (!globalListIdentifier.HasValue)
                {
                    throw new ArgumentException("The global list does not exist.");
                }
           
            }

            // ***  Check user

            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfGlobalListManager(globalListIdentifier.Value))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the global list.");
            }

            var filterCriteriaCollection = new FilterCriteriaCollection();
            // GetGlobalLists also applies its own manager restriction; if that yields zero rows,
            // the not-exists error below is raised.
            filterCriteriaCollection.Add(new FilterCriteria("ID_LIST", globalListIdentifier, ComparisonOperators.Equal));

            DataSet dataSetGlobalList = this.GetGlobalLists(0, // The page number should be 0 to fetch all data.
                                            0, // The page size should be 0 to fetch all data.
                                            selectedColumns,
                                            null, // The sort columns
                                            filterCriteriaCollection,
                                            currentUserIdentity);

            if (dataSetGlobalList.Tables[0].Rows.Count == 0)
            {
                throw new ArgumentException("The global list does not exist.");
            }

            return dataSetGlobalList.Tables[0].Rows[0];
        }

        /// <summary>
        /// Administrators see every list, and global list managers only lists whose participant is
        /// mapped to them; anyone else gets UnauthorizedAccessException. A null selectedColumns
        /// selects WFLIST.*, and "*" is rewritten to WFLIST.*. Filters come first under WHERE, then
        /// the manager restriction, joined with AND or WHERE as needed.
        /// </summary>
        public DataSet GetGlobalLists(int pageNumber
                                                , int pageSize
                                                , String[] selectedColumns
                                                , KeyedList sortColumns
                                                , FilterCriteriaCollection filterCriteriaCollection
                                                , WorkflowUserIdentity currentUserIdentity)
        {
            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsGlobalListManager)
            {
                throw new UnauthorizedAccessException("Unauthorized access to global lists.");
            }

            Hashtable parameters = new Hashtable();

            // *** Create the SQL statement including only the requested columns
            Hashtable selectColumns = new Hashtable();
            string sqlSelectFields;

            if (selectedColumns == null)
            {
                sqlSelectFields = "WFLIST.*";
            }
            else
            {
                // Columns are Hashtable keys, so listing the same column twice makes Add throw.
                foreach (string i_Column in selectedColumns)
                {
                    if (i_Column == "*")
                    {
                        selectColumns.Add("WFLIST.*", null);
                    }
                    else
                    {
                        selectColumns.Add(i_Column, null);
                    }
                }

                sqlSelectFields = myDataAccess.BuildSelectStatement(selectColumns);
            }

            var sqlQuery = "SELECT " +  sqlSelectFields + " FROM WFLIST";

            // Only managers who are not administrators need the participant join, because the
            // restriction below filters on WFPARTICIPANT.ID_PARTICIPANT.
            bool condition = !currentUserIdentity.IsAdministrator && currentUserIdentity.IsGlobalListManager;

            if (condition)
            {
                sqlQuery += " LEFT OUTER JOIN WFPARTICIPANT ON WFPARTICIPANT.ID_PARTICIPANT = WFLIST.ID_PARTICIPANT";
            }

            bool hasFilter = false;
            if (filterCriteriaCollection != null && filterCriteriaCollection.Count > 0)
            {
                sqlQuery = sqlQuery + myDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");
                
                hasFilter = true;
            }

            if (!currentUserIdentity.IsAdministrator && currentUserIdentity.IsGlobalListManager)
            {
                // The user is not administrator so he can only consult global lists he is a manager of.
                // The condition clause restricts the result list in the SQL query to the mapping global
                // participants.
                var innerSqlQuery = @"SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO, WFPARTICIPANT "
                    + " WHERE (ID_USER=@ID_USER OR ID_DIRECTORY=@ID_DIRECTORY OR ID_GROUP IN "
                    + "(SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)) AND WFPARTICIPANT.GLOBAL_SCOPE='Y'";

                parameters.Add("@ID_USER", currentUserIdentity.UserId);
                parameters.Add("@ID_DIRECTORY", currentUserIdentity.DirectoryId);

                // hasFilter tells whether the restriction continues an existing WHERE or starts
                // one.
                sqlQuery = sqlQuery + (hasFilter ? " AND " : " WHERE ") + " WFPARTICIPANT.ID_PARTICIPANT IN (" + innerSqlQuery + ") ";
            }

            if (sortColumns != null)
            {
                sqlQuery = sqlQuery + myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFLIST", pageNumber, pageSize);
        }

        /// <summary>
        /// Both sides are upper-cased, so "sales" finds "Sales". Returns null when the scalar has
        /// no value.
        /// </summary>
        private int? GetGlobalListIdentifierFromName(string name)
        {
            var query = "SELECT ID_LIST FROM WFLIST WHERE UPPER(NAME) = @NAME";
            var parameters = new Hashtable { { "@NAME", name?.ToUpper() } };

            object oResult = DataAccess.GetFieldValue(myDataAccess.ExecuteScalar(query, parameters));

            return oResult == null ? (int?)null : Convert.ToInt32(oResult);
        }

        /// <summary>
        /// Reverse lookup: System.Data.SqlClient gives SYSTEM_DATA_SQLCLIENT. An unknown value
        /// gives null, because FirstOrDefault returns a default pair whose Key is null.
        /// </summary>
        public String GetProviderNameValue(string providerId)
        {
            return providerNames.FirstOrDefault(x => x.Value == providerId).Key;
        }


        #endregion

        /// <summary>
        /// A null id creates a fresh list; a non-null id duplicates that list, its row and items,
        /// under a new id.
        /// </summary>
        public int CreateGlobalList(Hashtable inputFields,
                                            WorkflowUserIdentity currentUserIdentity,
                                            int? globalListId)
        {
            return this.CreateOrUpdateGlobalList(inputFields, currentUserIdentity, globalListId);
        }

        /// <summary>
        /// The flags select one of three modes: update, duplication (an id is given without update)
        /// or creation. The input keys name, managerId, connectionName, connectionString,
        /// providerName and selectCommand each override the stored value only when present; absent
        /// keys keep the stored value except in create mode. Data-bind settings are checked by
        /// running the command, and the method returns the list id.
        /// </summary>
        private int CreateOrUpdateGlobalList(Hashtable inputFields,
                                            WorkflowUserIdentity currentUserIdentity,
                                            int? globalListId,
                                            bool isUpdateMode = false)

        {
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Global list creation or update not authorized.");
            }

            DataSet dataSetGlobalList;
            DataRow newListRow;
            DataRow originalWfListRow = null;
            DataRow listItemRow = null;

            bool isDuplicationMode = !isUpdateMode && globalListId != null;
            bool isCreateMode = !isUpdateMode && !isDuplicationMode;

            // ***  Check global list identifier
            if (globalListId != null && !isCreateMode && !ListExists((int)globalListId))
            {
                // For duplication and update, the source list must exist.
                throw new ArgumentException("The global list does not exist.");
            }

            // *** Get values corresponding to the global list ID
            string globalListName = null;
            int? participantId = null;
            int nbItems = 0;
            string connectionName = null;
            string connectionString = null;
            string providerName = null;
            string selectCommand = null;

            // *** Get values corresponding to the global list ID is an existing global list
            if (!isCreateMode)
            {
                // Items are loaded as well, because duplication re-inserts them under the new id.
                dataSetGlobalList = this.FetchListWithItemsFromDataBase((int)globalListId); 
                originalWfListRow = dataSetGlobalList.Tables["WFLIST"].Rows[0];

                if (dataSetGlobalList.Tables["WFLIST_ITEMS"].Rows.Count > 0)
                {
                    // Serves only as a marker that the list has items; Tables[1] is the
                    // wflist_items table.
                    listItemRow = dataSetGlobalList.Tables[1].Rows[0];
                }

                globalListName = DataAccess.GetStringFieldValue(originalWfListRow, "NAME");
                participantId = DataAccess.GetNullableInt32FieldValue(originalWfListRow, "ID_PARTICIPANT");
                nbItems = DataAccess.GetInt32FieldValue(originalWfListRow, "NB_ITEMS", 0);
                connectionName = DataAccess.GetStringFieldValue(originalWfListRow, "CONNECTION_NAME");
                connectionString = DataAccess.GetStringFieldValue(originalWfListRow, "CONNECTION_STRING");
                providerName = DataAccess.GetStringFieldValue(originalWfListRow, "PROVIDER_NAME");
                selectCommand = DataAccess.GetStringFieldValue(originalWfListRow, "SELECT_COMMAND");
            }
            else // A list is created from scratch
            {
                // ***  Fetch a data set without items (new list)
                int invalidListId = -1;
                // Gives an empty WFLIST table and the item schema, so the new row can be added.
                dataSetGlobalList = this.FetchListWithoutItemsFromDataBase(invalidListId);
            }

            if (!isUpdateMode)
            {   // Duplication or creation
                // ***  Create a row
                newListRow = dataSetGlobalList.Tables["WFLIST"].NewRow();
                
                // ***  Set identifier
                globalListId = this.GetNextGlobalListId();
                // Duplication also takes a fresh id; globalListId now holds the new id, which is
                // what the method returns.
                newListRow["ID_LIST"] = globalListId;
            }
            else
            { // An existing list is updated
                // An update edits the fetched row in place, so the adapter writes it as a modified
                // row.
                newListRow = originalWfListRow;
            }

            // ***  Set name
            if (inputFields.Contains("name"))
            {
                var name = (string)inputFields["name"];

                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException("A global list name is required.");
                }

                // The lookup ignores case. Creation fails on any match, while duplication and
                // update fail only when the new name differs from the current one, so an update
                // that keeps its name passes and a creation with an existing name throws.
                var listIdentifierFromName = this.GetGlobalListIdentifierFromName(name);
                bool globalListIdFromNameExists = (listIdentifierFromName == null) ? false : true;

                // Throw an exception when creating / duplicating a list with a name that already exists
                // Throw an exception when updating a list using a name that already exists
                if ((isCreateMode && globalListIdFromNameExists) || (!isCreateMode && (globalListName != name) && globalListIdFromNameExists))
                {
                    throw new ArgumentException("The global list name already exists.");
                }
                newListRow["NAME"] = name;
            }
            else if (!isUpdateMode)
            {
                // Without a name, duplicating "Sales" gives "Sales - copy 1" (or "Sales - copy 2"
                // if that exists), because the source name itself counts as a match; creation gets
                // the next default name.
                newListRow["NAME"] = isDuplicationMode ? this.GetNextUniqueListName(globalListName, " - copy") : this.GetNextUniqueListName();
            }

            // ***  Replace participant
            if (inputFields.Contains("managerId"))
            {
                // Positive ids must belong to global participants; zero, a negative value or null
                // clears the manager.
                int? managerId = (int?)inputFields["managerId"];

                if (managerId > 0)
                {
                    var participantManager = new ProcessParticipantsManager(myDataAccess);

                    if (!participantManager.IsGlobalParticipant((int)managerId))
                    {
                        throw new ArgumentException("The global list manager participant does not exist.");
                    }

                    newListRow["ID_PARTICIPANT"] = (int)managerId;
                }
                else
                {
                    newListRow["ID_PARTICIPANT"] = DBNull.Value;
                }
            }
            else if (!isCreateMode)
            {
                // Duplication and update keep the stored manager; creation leaves it unset.
                if (participantId != null)
                    newListRow["ID_PARTICIPANT"] = participantId;
            }

            // ***  Update date and user
            newListRow["DATE_UPDATE"] = DateTime.UtcNow;
            newListRow["ID_USER_UPDATE"] = currentUserIdentity.UserId;

            // ***  Checking for databind connection presence in input fields and database
            string inputConnectionName = null;
            string inputConnectionString = null;
            string inputProviderName = null;
            string inputSelectCommand = null;

            bool isDataBindConnectionPresent = false;

            // Each key that is present counts as a change to the data-bind settings; absent keys
            // fall back to the stored values except in create mode.
            if (inputFields.Contains("connectionName"))
            {
                inputConnectionName = (string)inputFields["connectionName"];
                isDataBindConnectionPresent = true;
            }
            else if (!isCreateMode)
            {
                inputConnectionName = connectionName;
            }

            if (inputFields.Contains("connectionString"))
            {
                inputConnectionString = (string)inputFields["connectionString"];
                isDataBindConnectionPresent = true;
            }
            else if (!isCreateMode)
            {
                inputConnectionString = connectionString;
            }

            // A non-empty providerName must be a key of providerNames, such as
            // SYSTEM_DATA_SQLCLIENT, and is translated to its invariant name. An empty one clears
            // the provider without counting as a change.
            if (inputFields.Contains("providerName") && !string.IsNullOrEmpty((string)inputFields["providerName"]))
            {
                if (!providerNames.TryGetValue((string)inputFields["providerName"], out inputProviderName))
                {
                    throw new ArgumentException("The given provider name is invalid.");
                }

                isDataBindConnectionPresent = true;
            }
            else if (inputFields.Contains("providerName") && string.IsNullOrEmpty((string)inputFields["providerName"]))
            {
                inputProviderName = string.Empty;
            }
            else if (!isCreateMode)
            {
                inputProviderName = providerName;
            }

            if (inputFields.Contains("selectCommand"))
            {
                inputSelectCommand = (string)inputFields["selectCommand"];
                isDataBindConnectionPresent = true;
            }
            else if (!isCreateMode)
            {
                inputSelectCommand = selectCommand;
            }

            // ***  Database connection validity deduced from database connection settings
            bool isConnectedUsingConnectionName = !String.IsNullOrEmpty(inputConnectionName) &&
                                                    !String.IsNullOrEmpty(inputSelectCommand) &&
                                                    String.IsNullOrEmpty(inputConnectionString) &&
                                                    String.IsNullOrEmpty(inputProviderName);

            // Exactly one connection style must be filled in, together with a command. A name
            // mixed with a connection string or provider matches neither, so no databind is
            // configured, and on create or duplicate the list then gets mode none.
            bool isConnectedUsingConnectionStringAndProviderName = !String.IsNullOrEmpty(inputConnectionString) &&
                                                                    !String.IsNullOrEmpty(inputSelectCommand) &&
                                                                    !String.IsNullOrEmpty(inputProviderName) &&
                                                                    String.IsNullOrEmpty(inputConnectionName);

            // ***  Check if items exist when setting a connection
            if (isUpdateMode && listItemRow != null && (isConnectedUsingConnectionName || isConnectedUsingConnectionStringAndProviderName))
            {
                // This check applies to updates only.
                throw new Exception("The databind connection cannot be added because the global list already contains existing items.");
            }

            // ***  Connect to the database if connection settings are present
            if (isDataBindConnectionPresent)
            {
                // The command is run once as a test and its result is discarded. Any failure,
                // including an unknown connection name or a command refused by
                // AcceptOnlySelectCommand, becomes one generic ArgumentException.
                try
                {
                    if (isConnectedUsingConnectionName)
                    {
                        // ***  Get the connection name in specific fields
                        if (this.connectionDataCollection == null)
                            InitConnectionDataCollection();

                        // An unknown name throws KeyNotFoundException here, which the catch below
                        // turns into ArgumentException.
                        inputProviderName = this.connectionDataCollection[inputConnectionName][0];
                        // The named connection's provider and string are only used to run the
                        // test. Only the name and the command are stored, with mode "select".
                        inputConnectionString = this.connectionDataCollection[inputConnectionName][1];

                        ConnectToDataBase(inputConnectionString, inputProviderName, inputSelectCommand);
                    }
                    else if (isConnectedUsingConnectionStringAndProviderName)
                    {
                        ConnectToDataBase(inputConnectionString, inputProviderName, inputSelectCommand);
                    }
                }
                catch
                {
                    throw new ArgumentException("The databind connection is invalid.");
                }
            }

            // Set databind connection settings
            if (isConnectedUsingConnectionName)
            {
                // On update, the row is rewritten only when the name or the command changed, so
                // identical input leaves the data-bind columns as they are.
                if (!isUpdateMode || inputConnectionName != connectionName || inputSelectCommand != selectCommand)
                {
                    newListRow["CONNECTION_NAME"] = inputConnectionName;
                    newListRow["SELECT_COMMAND"] = inputSelectCommand;
                    newListRow["CONNECTION_MODE"] = "select";
                    newListRow["PROVIDER_NAME"] = "";
                    newListRow["CONNECTION_STRING"] = "";
                }
            }
            else if (isConnectedUsingConnectionStringAndProviderName)
            {
                if (!isUpdateMode || inputConnectionString != connectionString || inputProviderName != providerName || inputSelectCommand != selectCommand)
                {
                    newListRow["CONNECTION_NAME"] = "";
                    newListRow["CONNECTION_STRING"] = inputConnectionString;
                    newListRow["SELECT_COMMAND"] = inputSelectCommand;
                    newListRow["CONNECTION_MODE"] = "string";
                    newListRow["PROVIDER_NAME"] = inputProviderName;
                }
            }
            else if (!isUpdateMode || (isDataBindConnectionPresent && String.IsNullOrEmpty(inputConnectionName) && String.IsNullOrEmpty(inputConnectionString) && String.IsNullOrEmpty(inputProviderName) && String.IsNullOrEmpty(inputSelectCommand)))
            { //Configuring no databind connection
                // Creation and duplication end up here when no complete connection results. An
                // update ends up here only when a data-bind key was given and all four resolved
                // settings are empty.
                newListRow["CONNECTION_MODE"] = "none";
                newListRow["CONNECTION_STRING"] = "";
                newListRow["SELECT_COMMAND"] = "";
                newListRow["CONNECTION_NAME"] = "";
                newListRow["PROVIDER_NAME"] = "";
            }

            // ***  Reset nb item for a new list
            if (isCreateMode)
            {
                newListRow["NB_ITEMS"] = 0;
            }
            else
            {
                // Duplication copies the source count together with its items; an update keeps the
                // stored count.
                newListRow["NB_ITEMS"] = nbItems;
            }

            // ***  Create a new row with new values in database
            if (!isUpdateMode)
            {   
                if (isDuplicationMode)
                {
                    // The fetched source row is removed from the table, not marked deleted, so the
                    // adapter inserts only the copy and leaves the original alone.
                    dataSetGlobalList.Tables["WFLIST"].Rows.Remove(originalWfListRow);
                }
                dataSetGlobalList.Tables["WFLIST"].Rows.Add(newListRow);
                if (listItemRow != null)
                {
                    foreach (DataRow itemRow in dataSetGlobalList.Tables["WFLIST_ITEMS"].Rows)
                    {
                        // SetAdded turns the fetched item rows into inserts, and ID_LIST is
                        // switched to the new id so they attach to the copy.
                        itemRow.SetAdded();
                        itemRow["ID_LIST"] = globalListId;
                    }
                }
            }

            // ***  Save list in the database
            this.SaveList(dataSetGlobalList);

            // ***  Return the global created or modified identifier
            return ((int)globalListId);
        }

        /// <summary>
        /// Administrators only. The XML comes from xmlDefinitionUrl, a file URI, or from
        /// xmlDefinitionContent, Base64 of UTF-8 text.
        /// </summary>
        public int CreateGlobalListFromXmlDefinition(Hashtable inputFields,
                                                            WorkflowUserIdentity currentUserIdentity)
        {
            return this.CreateOrUpdateGlobalListFromXmlDefinition(inputFields, currentUserIdentity);
        }

        /// <summary>
        /// Gets the XML text from a local file URI or from Base64 content, parses it with
        /// ExtractListFromXml, checks any data-bind connection by running its command, and saves
        /// through SaveList with InvariantCulture. Managers of the list may update it, but only
        /// administrators may create one, and a non-administrator cannot change the list's manager
        /// participant.
        /// </summary>
        private int CreateOrUpdateGlobalListFromXmlDefinition(Hashtable inputFields,
                                                            WorkflowUserIdentity currentUserIdentity,
                                                            int? globalListId = null,
                                                            bool isUpdateMode = false)
        {
            // && binds tighter than ||, so this reads as (update and neither administrator nor
            // manager) or (create and not administrator).
            if (isUpdateMode && !currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfGlobalListManager((int)globalListId) || !isUpdateMode && !currentUserIdentity.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Global list creation or update not authorized.");
            }

            string xmlDefinition = null;

            // *** Extract the XML definition

            // From an XML definition URL
            if (inputFields.Contains("xmlDefinitionUrl"))
            {
                // xmlDefinitionUrl wins whenever the key is present, even with an empty value, and
                // in that case xmlDefinitionContent is not read and the definition-required error
                // follows.
                string inputXmlFileUrl = (string)inputFields["xmlDefinitionUrl"];

                if (!String.IsNullOrEmpty(inputXmlFileUrl))
                {
                    Uri inputUri;
                    try
                    {
                        // A relative path or a malformed string fails the Uri constructor and is
                        // rethrown as ArgumentException.
                        inputUri = new Uri(inputXmlFileUrl);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException("The file URI scheme is invalid. " + ex.Message);
                    }
                    
                    if (inputUri.IsFile)
                    {
                        if (!System.IO.File.Exists(inputUri.LocalPath))
                        {
                            throw new System.IO.FileNotFoundException("The specified file does not exist.");
                        }

                        // Read as UTF-8; StreamReader still honours a byte order mark if the file
                        // has one.
                        using (StreamReader streamReader = new StreamReader(inputUri.LocalPath, Encoding.UTF8))
                        {
                            xmlDefinition = streamReader.ReadToEnd();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("The specified file URI scheme is not supported.");
                    }
                }
            }
            // From the XML definition content
            else if (inputFields.Contains("xmlDefinitionContent"))
            {
                string inputXmlFileContent = (string)inputFields["xmlDefinitionContent"];
                
                if (!String.IsNullOrEmpty(inputXmlFileContent))
                {
                    byte[] inputXmlFileContentBytes;
                    try
                    {
                        inputXmlFileContentBytes = Convert.FromBase64String(inputXmlFileContent);
                    }
                    catch
                    {
                        throw new ArgumentException("The file content in Base64 is invalid.");
                    }

                    // The decoded bytes are treated as UTF-8 text.
                    xmlDefinition = Encoding.UTF8.GetString(inputXmlFileContentBytes);
                }
            }

            if (String.IsNullOrEmpty(xmlDefinition))
            {
                throw new ArgumentException("An XML definition is required.");
            }

            // *** Extract the global list corresponding to the given XML definition
            int listId = isUpdateMode ? (int)globalListId : -1;
            // For creation, -1 makes ExtractListFromXml derive a unique " - import" name from the
            // XML; for an update, Name stays null, so SaveList keeps the stored name.
            WfgList wfgListExtracted = this.ExtractListFromXml(xmlDefinition, listId);
            // -1 makes SaveList create a new row; the update id targets the existing row.
            wfgListExtracted.IdList = listId;  
            
            if (isUpdateMode)
            {
                // Checks existence and access again; only the participant column is read.
                DataRow originGlobalListRow = this.GetGlobalList((int)globalListId, null, currentUserIdentity, new string [] {"WFLIST.ID_PARTICIPANT"});

                if (!currentUserIdentity.IsAdministrator)
                {
                    int? originGlobalListParticipantId = DataAccess.GetNullableInt32FieldValue(originGlobalListRow, "ID_PARTICIPANT");

                    // A non-administrator may neither set a different manager nor clear an
                    // existing one: a positive participant different from the stored one, or -1
                    // while a manager is stored, is refused. With a stored 7, an XML naming
                    // participant 9 is refused.
                    if ((wfgListExtracted.ParticipantId > 0 && (wfgListExtracted.ParticipantId != originGlobalListParticipantId)) || (wfgListExtracted.ParticipantId == -1 && originGlobalListParticipantId > 0))
                    {
                            throw new UnauthorizedAccessException("Only administrators can update a global list manager.");
                    }
                }
            }

            // *** Check the databind connection

            try
            {
                // The command is run once and its result discarded; any failure becomes
                // ArgumentException.
                switch (wfgListExtracted.DataBindConnectionMode)
                {
                    case "select":

                        if (this.connectionDataCollection == null)
                            InitConnectionDataCollection();

                        string providerName = this.connectionDataCollection[wfgListExtracted.DataBindConnectionName][0];

                        ConnectToDataBase(this.connectionDataCollection[wfgListExtracted.DataBindConnectionName][1],
                                                              providerName,
                                                              wfgListExtracted.DataBindSelectCommand);
                        break;

                    case "string":

                        ConnectToDataBase(wfgListExtracted.DataBindConnectionString,
                                                 wfgListExtracted.DataBindProviderName,
                                                 wfgListExtracted.DataBindSelectCommand);
                        break;
                }
            }
            catch
            {
                throw new ArgumentException("The databind connection is invalid.");
            }

            // *** Set the last update user and save the extracted list from XML
            wfgListExtracted.LastUpdateUserId = currentUserIdentity.UserId;

            // SaveList reads the list back after saving, so IdList holds the allocated id when
            // creating.
            WfgList wfgListSaved = this.SaveList(wfgListExtracted, CultureInfo.InvariantCulture);

            // *** Return the saved global list id when creating a global list
            return !isUpdateMode ? wfgListSaved.IdList : (int)globalListId;
        }

        /// <summary>
        /// Administrators only. Existence is checked first, so an unknown id raises
        /// ArgumentException instead of doing nothing.
        /// </summary>
        public void DeleteGlobalList(int globalListId, WorkflowUserIdentity currentUserIdentity)
        {

            if (!currentUserIdentity.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Global list deletion not authorized.");
            }

            // ***  Check global list identifier
            if (!this.ListExists(globalListId))
            {
                throw new ArgumentException("The global list does not exist.");
            }
            
            this.DeleteList(globalListId);
        }

        /// <summary>
        /// No permission or existence check; an unknown id deletes nothing.
        /// </summary>
        public void DeleteList(int listId)
        {
            var parameter = new Hashtable { { "@ID_LIST", listId } };

            // Delete the list: cascade delete to the items table by DB
            string deleteQuery = "DELETE FROM wflist WHERE id_list = @ID_LIST";
            this.myDataAccess.ExecuteQuery(deleteQuery, parameter, "wflist");
        }

            /// <summary>
            /// Save the list overriding the values in the database
            /// </summary>
            /// <param name="jsonObject"></param>
            /// <returns>return the saved list, the method fetch the list before return because there can me some slight differences from the requested save</returns>
        public string SaveList(string jsonObject)
        {
            WfgList wList;
            try
            {
                // Malformed JSON is reported as ListContainsAForbiddenCharacter; other Json.NET
                // errors, such as a JSON shape that does not fit WfgList, are passed through
                // unchanged.
                wList = JsonConvert.DeserializeObject<WfgList>(jsonObject);
            }
            catch (JsonReaderException)
            {
                throw new BusinessRuleException(BusinessRules.ListContainsAForbiddenCharacter);
            }
            
            // Uses the current culture, so numeric and date strings in the JSON must follow the
            // server thread's culture.
            wList = SaveList(wList);

            string jsonString = JsonConvert.SerializeObject(wList);

            return jsonString;
        }

        public WfgList SaveList(WfgList wList )
        {
            // Parses item values with the current thread culture.
            return SaveList(wList, false, CultureInfo.CurrentCulture);
        }
        
        public WfgList SaveList(WfgList wList, CultureInfo culture)
        {
            return SaveList(wList, false, culture);
        }

        /// <summary>
        /// Inside one transaction, which it opens only if none is active: loads or creates the
        /// WFLIST row, copies the name, participant, updater and data-bind settings from wList
        /// where they are set, writes the header columns, and rebuilds WFLIST_ITEMS from Data for
        /// static lists. It then saves through SaveList(DataSet) and reloads the list, so the
        /// caller gets the stored form. keepNameFromDb is false in every call shown here.
        /// </summary>
        private WfgList SaveList(WfgList wList, bool keepNameFromDb, CultureInfo culture)
        {
            // The limit applies only to lists that are not data-bound; data-bound titles are kept
            // only in FIELDS_ALL_NAME.
            if (wList.Header != null && wList.Header.Count > maxNumColumns && !wList.IsListDataBound() )
            {
                throw new BusinessRuleException(BusinessRules.OnlyTenColumnsAllowed);
            }

            // An outer transaction is joined rather than nested; commit and rollback below happen
            // only when this call opened the transaction.
            bool activeTransaction = myDataAccess.IsActiveTransaction;

            if (!activeTransaction)
                myDataAccess.BeginTransaction();

            try
            {
                DataSet fetchedDataSetList = this.GetListOrCreateNew(wList);

                DataRow wListfetchedRow = fetchedDataSetList.Tables["WFLIST"].Rows[0];

                // A negative id marks a new list; NB_ITEMS is reset here and counted again below.
                if (wList.IdList < 0) // on save if it's a "new" list from the client side, reset the counter
                {
                    wListfetchedRow["NB_ITEMS"] = 0;
                }

                // wList.IdList takes the row's id, which for a new list is the one allocated in
                // GetListOrCreateNew; the item rows below use it as ID_LIST.
                wList.IdList = int.Parse(wListfetchedRow["ID_LIST"].ToString());

                // Set list name

                if (!keepNameFromDb)
                {
                    // A null name keeps the stored one. An empty string overwrites it and then
                    // fails the empty-name check in SaveList(DataSet).
                    wListfetchedRow["NAME"] = DecideBetweenTwoValues(wList.Name, wListfetchedRow["NAME"]);
                }
                else
                {
                    wList.Name = wListfetchedRow["NAME"].ToString();
                }

                // Set participant

                if (wList.ParticipantId == -1)
                    wListfetchedRow["ID_PARTICIPANT"] = DBNull.Value;
                else if (wList.ParticipantId > 0)
                    wListfetchedRow["ID_PARTICIPANT"] = int.Parse(DecideBetweenTwoValues(wList.ParticipantId, wListfetchedRow["ID_PARTICIPANT"]));

                // Set last update user

                if (wList.LastUpdateUserId > 0)
                    wListfetchedRow["ID_USER_UPDATE"] = wList.LastUpdateUserId;

                // Set connection mode

                wListfetchedRow["CONNECTION_MODE"] = DecideBetweenTwoValues(wList.DataBindConnectionMode, wListfetchedRow["CONNECTION_MODE"]);

                // Above this switch, a ParticipantId of -1 clears the participant, a positive one
                // sets it and 0 keeps it; the mode is wList's, or the stored one when wList's is
                // null. The mode then decides which settings survive: none or an empty mode clears
                // all four, select keeps the name and command, string keeps the connection string,
                // provider and command, and anything else, such as notdefine, copies each setting
                // from wList when it is non-null.
                switch (wListfetchedRow["CONNECTION_MODE"].ToString())
                {
                    case "none":
                    case "":
                        wListfetchedRow["CONNECTION_NAME"] = "";
                        wListfetchedRow["CONNECTION_STRING"] = "";
                        wListfetchedRow["PROVIDER_NAME"] = "";
                        wListfetchedRow["SELECT_COMMAND"] = "";
                        break;
                    case "select":
                        wListfetchedRow["CONNECTION_NAME"] = DecideBetweenTwoValues(wList.DataBindConnectionName, wListfetchedRow["CONNECTION_NAME"]);
                        wListfetchedRow["CONNECTION_STRING"] = "";
                        wListfetchedRow["PROVIDER_NAME"] = "";
                        wListfetchedRow["SELECT_COMMAND"] = DecideBetweenTwoValues(wList.DataBindSelectCommand, wListfetchedRow["SELECT_COMMAND"]);
                        break;
                    case "string":
                        wListfetchedRow["CONNECTION_NAME"] = "";
                        wListfetchedRow["CONNECTION_STRING"] = DecideBetweenTwoValues(wList.DataBindConnectionString, wListfetchedRow["CONNECTION_STRING"]);
                        wListfetchedRow["PROVIDER_NAME"] = DecideBetweenTwoValues(wList.DataBindProviderName, wListfetchedRow["PROVIDER_NAME"]);
                        wListfetchedRow["SELECT_COMMAND"] = DecideBetweenTwoValues(wList.DataBindSelectCommand, wListfetchedRow["SELECT_COMMAND"]);
                        break;
                    default:
                        wListfetchedRow["CONNECTION_NAME"] = DecideBetweenTwoValues(wList.DataBindConnectionName, wListfetchedRow["CONNECTION_NAME"]);
                        wListfetchedRow["CONNECTION_STRING"] = DecideBetweenTwoValues(wList.DataBindConnectionString, wListfetchedRow["CONNECTION_STRING"]);
                        wListfetchedRow["PROVIDER_NAME"] = DecideBetweenTwoValues(wList.DataBindProviderName, wListfetchedRow["PROVIDER_NAME"]);
                        wListfetchedRow["SELECT_COMMAND"] = DecideBetweenTwoValues(wList.DataBindSelectCommand, wListfetchedRow["SELECT_COMMAND"]);
                        break;
                }

                // A null Header leaves the field columns and FIELDS_ALL_NAME as stored.
                if (wList.Header != null)
                {
                    string allColumnsName = "";

                    foreach (KeyValuePair<string, WfgList.HeaderInfo> iCol in wList.Header)
                    {
                        allColumnsName += "\"" + iCol.Value.Title + "\",";
                    }

                    // FIELDS_ALL_NAME becomes one CSV line of quoted titles in header order, such
                    // as "Code","Label", which ConvertCsvToStringArray reads back.
                    wListfetchedRow["FIELDS_ALL_NAME"] = allColumnsName.TrimEnd(',');

                    // Static lists write each FIELDn pair from header key coln and set the pair to
                    // null when that key is missing; data-bound lists set all twenty pairs to
                    // null.
                    for (int i = 1; i <= maxNumColumns; i++)
                    {
                        if (!wList.IsListDataBound())
                        {
                            WfgList.HeaderInfo inf;
                            if (wList.Header.TryGetValue("col" + i.ToString(), out inf))
                            {
                                wListfetchedRow["FIELD" + i.ToString() + "_NAME"] = inf.Title;
                                wListfetchedRow["FIELD" + i.ToString() + "_TYPE"] = inf.Type.ToUpper();
                            }
                            else
                            {
                                wListfetchedRow["FIELD" + i.ToString() + "_NAME"] = DBNull.Value;
                                wListfetchedRow["FIELD" + i.ToString() + "_TYPE"] = DBNull.Value;
                            }
                        }
                        else
                        {
                            wListfetchedRow["FIELD" + i.ToString() + "_NAME"] = DBNull.Value;
                            wListfetchedRow["FIELD" + i.ToString() + "_TYPE"] = DBNull.Value;
                        }
                    }
                }

                // For a data-bound list neither branch runs, so the empty item table from
                // GetListOrCreateNew stays and SaveList(DataSet) deletes any stored items.
                if (!wList.IsListDataBound() && wList.Data != null)
                {
                    // NB_ITEMS counts rows, not item records: three rows in two languages each
                    // give 3.
                    wList.NbItems = wList.Data.Count;
                    wListfetchedRow["NB_ITEMS"] = wList.NbItems;
                    //Clear the item table
                    fetchedDataSetList.Tables["WFLIST_ITEMS"].Rows.Clear();

                    // Display order starts at 1 and follows the order of Data, so the rows are
                    // renumbered 1..n on every save.
                    int iLigne = 1;
                    foreach (Dictionary<string, Dictionary<string, string>> i_Row in wList.Data)
                    {
                        // Key buffer for Rows.Find, in the table's primary key order: ID_LIST,
                        // DISP_ORDER, LANGUAGE.
                        var keys = new object[] { wList.IdList, "", "" }; // ID_LIST, DISP_ORDER, LANGUAGE
                        int iCol = 1;

                        // Columns are taken by their position in the row, not by key: the first
                        // value goes to FIELD1 and the second to FIELD2 whatever their keys, and
                        // each takes its type from header col at that position.
                        foreach (var val in i_Row.Values)
                        {
                            keys[1] = iLigne;

                            foreach (var lang in val)
                            {
                                keys[2] = lang.Key;
                                // Find returns the row already created for this display order and
                                // language by an earlier column, so each language ends up as a
                                // single item row holding all its columns.
                                DataRow rowListItem = fetchedDataSetList.Tables["WFLIST_ITEMS"].Rows.Find(keys);

                                // Empty non-default translations are skipped and create no row;
                                // the default value is always stored, even when empty.
                                if (lang.Key != "default" && lang.Value == "")
                                {
                                    continue;
                                }

                                if (rowListItem == null)
                                {
                                    rowListItem = fetchedDataSetList.Tables["WFLIST_ITEMS"].NewRow();
                                    rowListItem["ID_LIST"] = wList.IdList;
                                    rowListItem["DISP_ORDER"] = iLigne;
                                    rowListItem["LANGUAGE"] = lang.Key;
                                    fetchedDataSetList.Tables["WFLIST_ITEMS"].Rows.Add(rowListItem);
                                }

                                WfgList.HeaderInfo inf;
                                // Rows must not have more columns than Header has col keys,
                                // because an extra column gets no type and the switch below fails.
                                wList.Header.TryGetValue("col" + iCol.ToString(), out inf);

                                // Only the cell that matches the column type gets a value; the
                                // other two stay null.
                                rowListItem["FIELD" + iCol.ToString() + "_TEXT"] = DBNull.Value;
                                rowListItem["FIELD" + iCol.ToString() + "_NUMERIC"] = DBNull.Value;
                                rowListItem["FIELD" + iCol.ToString() + "_DATE"] = DBNull.Value;

                                // The trimmed copy drives the emptiness check and the numeric and
                                // date parsing, while text keeps its original spacing.
                                string itemVal = lang.Value.Trim();

                                switch (inf.Type.ToUpper())
                                {
                                    case "TEXT":
                                        rowListItem["FIELD" + iCol.ToString() + "_TEXT"] = lang.Value;  
                                        break;
                                    case "NUMERIC":
                                        // Empty or whitespace-only values stay null instead of
                                        // failing.
                                        if (itemVal != "")
                                        {
                                            try
                                            {
                                                // Parsed with the given culture, so one and a half
                                                // is written "1.5" under InvariantCulture and "1,5"
                                                // under fr-CA.
                                                rowListItem["FIELD" + iCol.ToString() + "_NUMERIC"] = double.Parse(itemVal, culture.NumberFormat);
                                            }
                                            catch (FormatException)
                                            {
                                                string ex = "[FormatError] CantConvertValueToNumeric (Row, Col)=(" + iCol.ToString() + "," + iLigne.ToString() + ")";
                                                throw new BusinessRuleException(BusinessRules.CantConvertValueToNumeric, ex);
                                            }
                                        }
                                        break;
                                    case "DATE":
                                        if (itemVal != "")
                                        {
                                            try
                                            {
                                                // Parsed with the culture's date format; a time part
                                                // is accepted and stored.
                                                rowListItem["FIELD" + iCol.ToString() + "_DATE"] = DateTime.Parse(itemVal, culture.DateTimeFormat);
                                            }
                                            catch (FormatException)
                                            {
                                                string ex = "[FormatError] CantConvertValueToDate (Row, Col)=(" + iCol.ToString() + "," + iLigne.ToString() + ")";
                                                throw new BusinessRuleException(BusinessRules.CantConvertValueToDate, ex);
                                            }
                                        }
                                        break;
                                } //end of the switch bracket

                            }// End Foreach lang.Value
                            iCol++;
                        } // End Foreach Values
                        iLigne++;
                    } // End of row
                }
                else if (!wList.IsListDataBound())
                {
                    // No data provided: keep the items stored for this list
                    fetchedDataSetList.Tables.Remove("WFLIST_ITEMS");
                }
                // Writes the list row, then replaces the stored items whenever the DataSet still
                // has an item table.
                this.SaveList(fetchedDataSetList);

                // Reloads so the returned WfgList shows what was stored: the allocated id, the
                // formatted DATE_UPDATE and the upper-cased types. Data comes back empty.
                DataSet dataSetTemp = this.FetchListWithItemsFromDataBase(wList.IdList);
                wList = this.ExtractWflistFromDataSet(dataSetTemp.Tables["wflist"].Rows[0]);

                // Commits only when this call opened the transaction.
                if (!activeTransaction)
                    myDataAccess.CommitTransaction();

                return  wList;
                        
            }
            catch
            {
                // Rolls back only a transaction opened here; an outer one is left for its owner to
                // end.
                if (!activeTransaction)
                    myDataAccess.RollbackTransaction();

                throw;
            }
        }

        /// <summary>
        /// Persists a DataSet shaped like the one from FetchListWithoutItemsFromDataBase. Row 0 of
        /// WFLIST must have a non-empty name and no two equal non-null FIELDn_NAME values; it is
        /// stamped with UtcNow and written through an adapter. When the DataSet has a WFLIST_ITEMS
        /// table, every stored item of the list is deleted and the table's rows are written
        /// afterwards.
        /// </summary>
        public DataSet SaveList(DataSet dataSetList)
        {
            bool activeTransaction = myDataAccess.IsActiveTransaction;
            try
            {
                if (!activeTransaction)
                    myDataAccess.BeginTransaction();

                DataRow newList = dataSetList.Tables["WFLIST"].Rows[0];

                if (newList["NAME"].ToString() == "")
                {
                    throw new ArgumentException("EmptyListNameException");
                }

                // Check if there's two colomns with the same name
                for (int i = 1; i <= maxNumColumns - 1; i++)
                {
                    // Every pair among FIELD1..FIELD20 is compared by exact text, so "Code" and
                    // "code" may coexist.
                    if (newList["FIELD" + i.ToString() + "_NAME"] != DBNull.Value)
                    {
                        for (int j = i + 1; j <= maxNumColumns; j++)
                        {
                            if ((newList["FIELD" + j.ToString() + "_NAME"] != DBNull.Value) && (newList["FIELD" + i.ToString() + "_NAME"].ToString() == newList["FIELD" + j.ToString() + "_NAME"].ToString()))
                            {
                                throw new ArgumentException("TwoColumnsWithSameName");
                            }
                        }
                    }
                }

                // Set modified date
                newList["DATE_UPDATE"] = System.DateTime.UtcNow;

                // Save the list
                var queryFetchSelect = "SELECT wflist.* FROM wflist WHERE id_list = @ID_LIST";

                try
                {
                    // A SqlClient error whose message names UNIQUE_NAME becomes
                    // ListNameNeedToBeUnique; other errors, and errors from other providers, are
                    // rethrown unchanged.
                    myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(queryFetchSelect, true), dataSetList, "wflist");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (ex.Message.Contains("UNIQUE_NAME"))
                    {
                        throw new BusinessRuleException(BusinessRules.ListNameNeedToBeUnique);                        
                    }
                    throw;
                }

                // Refresh list's items wflist_items
                if (dataSetList.Tables.Contains("WFLIST_ITEMS"))
                {
                    // Items are replaced as a whole: the stored rows are deleted first, and then
                    // the table's pending rows are written.
                    var hashtable = new Hashtable { { "@ID_LIST", int.Parse(newList["ID_LIST"].ToString()) } };
                    
                    string queryDelete = "DELETE FROM wflist_items WHERE id_list = @ID_LIST";
                    
                    var queryFetchSelectItems = "SELECT * FROM wflist_items WHERE id_list = @ID_LIST";

                    this.myDataAccess.ExecuteQuery(queryDelete, hashtable, "wflist_items");
                    myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(queryFetchSelectItems, true), dataSetList, "wflist_items");
                }

                if (!activeTransaction)
                    myDataAccess.CommitTransaction();
            }
            catch
            {
                if (!activeTransaction)
                    myDataAccess.RollbackTransaction();

                throw;
            }

            return dataSetList;
        }

        /// <summary>
        /// Update path of the XML import; managers of the list may call it as well as
        /// administrators.
        /// </summary>
        public int UpdateGlobalListFromXmlDefinition(Hashtable inputFields,
                                                    WorkflowUserIdentity currentUserIdentity,
                                                    int globalListId)
        {
            return this.CreateOrUpdateGlobalListFromXmlDefinition(inputFields, currentUserIdentity, globalListId, true);
        }

        /// <summary>
        /// Update path of CreateOrUpdateGlobalList; administrators only, and input keys that are
        /// absent keep the stored values.
        /// </summary>
        public int UpdateGlobalList(Hashtable inputFields,
                                            WorkflowUserIdentity currentUserIdentity,
                                            int globalListId)
        {
            return this.CreateOrUpdateGlobalList(inputFields, currentUserIdentity, globalListId, true);
        }
    }
}
