/*
 * Serves one view whose select reads a single named list through a type loaded by name at run
 * time, turns its items into a DataTable of texts in one language, then drops the rows failing one
 * column filter and returns a sorted DataView. The select parameters are refreshed after the
 * page's LoadComplete, and a change in their values makes the view raise its changed event so that
 * bound controls select again. Each select runs ReadList first, then the null-parameter check, the
 * filter and the sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Selnotec.My.Data;

namespace DalviVio.My.Web.UI.WebControls
{
    /// <summary>
    /// Data source of a list of a workflow page filled from a global list of the administration. Its
    /// select parameters are listname, columns, language ([USER_LANG] for the user's language),
    /// convertAllColumnsToString, sortBy, sortAscending, filterColumnName, filterComparison (a
    /// ComparisonOperators name) and filterValue, or filterValue1 and filterValue2 for Between.
    /// The lists are read through the design part's ListsManager, loaded from the site's bin at run
    /// time as that part depends on this assembly.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class GlobalListDataSource : DataSourceControl
    {
        private const string ListsManagerTypeName = "Selnotec.Workflow.Processes.Design.ListsManager, Selnotec.Workflow.Processes.Design";
        private View view;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ParameterCollection SelectParameters { get; } = new ParameterCollection();

        /// <summary>
        /// Selects nothing when a parameter is null (as a filter control left empty).
        /// </summary>
        public bool CancelSelectOnNullParameter { get; set; } = true;

        /// <summary>
        /// Selects every item when the filter value is null, instead of none.
        /// </summary>
        public bool ReturnAllRowsOnNullValue { get; set; }

        protected override DataSourceView GetView(string viewName)
        {
            // Created once and cached, so the Changed call wired in OnInit raises the event on the
            // same view the bound controls listen to; the view name is ignored.
            return view ?? (view = new View(this));
        }

        protected override ICollection GetViewNames()
        {
            return new[] { "DefaultView" };
        }

        /// <summary>
        /// The lists bound to it are bound again when a filter control changes.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Runs after load, when posted control values are in place; UpdateValues raises
            // ParametersChanged only when a value differs from the one it saw last.
            Page.LoadComplete += (sender, args) => SelectParameters.UpdateValues(Context, this);
            SelectParameters.ParametersChanged += (sender, args) => ((View)GetView(null)).Changed();
        }

        /// <summary>
        /// The items of the list as a table whose columns are the list's column titles, each value in
        /// the language (else its neutral language, else the first one).
        /// </summary>
        private static DataTable ReadList(string name, string language)
        {
            var main = ConfigurationManager.ConnectionStrings["MainDbSource"];
            // Type.GetType with throwOnError true throws when the type cannot be resolved, and the
            // members called on the instance are bound only at run time.
            dynamic manager = Activator.CreateInstance(Type.GetType(ListsManagerTypeName, true), main.ProviderName, main.ConnectionString);
            var search = new Dictionary<string, string> { { "filterColumn", "name" }, { "filterText", name }, { "filterDateFrom", "" }, { "filterDateTo", "" }, { "orderBy", "NAME" }, { "orderAsc", "true" } };
            var table = new DataTable();
            foreach (dynamic found in manager.FetchAllLists(search))
            {
                // The search result is checked again for an exact name, ignoring case, so only a
                // list with exactly that name is read.
                if (!string.Equals((string)found.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                dynamic list = manager.FetchListWithItemsOrDatabind((int)found.IdList);
                var columns = new List<string>();
                // columns keeps the header keys in the same order as the table's columns, so each
                // row array lines up with them; two headers with the same title make Columns.Add
                // throw DuplicateNameException.
                foreach (dynamic header in list.Header)
                {
                    columns.Add((string)header.Key);
                    table.Columns.Add((string)header.Value.Title);
                }
                // An item without an entry for a key gives null, stored as DBNull; a list without
                // data gives a table with columns and no rows.
                foreach (Dictionary<string, Dictionary<string, string>> item in list.Data ?? new List<Dictionary<string, Dictionary<string, string>>>())
                    table.Rows.Add(columns.Select(column => item.TryGetValue(column, out var texts) ? Text(texts, language) : null).ToArray<object>());
                break;
            }
            // Without a matching list the table has neither columns nor rows.
            return table;
        }

        private static string Text(Dictionary<string, string> texts, string language)
        {
            string neutral = language.Split('-')[0];
            // Picks an exact key first, then any key of the same neutral language, then any entry;
            // for the texts en-US "Yes" and fr-FR "Oui" and the language fr-CA, the neutral "fr"
            // matches fr-FR and gives "Oui". Empty texts give null.
            return texts.Where(t => t.Key.Equals(language, StringComparison.OrdinalIgnoreCase)).Concat(texts.Where(t => t.Key.Split('-')[0].Equals(neutral, StringComparison.OrdinalIgnoreCase))).Concat(texts)
                .Select(t => t.Value).FirstOrDefault();
        }

        /// <summary>
        /// Compares as numbers when both are, else as texts of the user's language ignoring case.
        /// </summary>
        private static int Compare(string a, string b)
        {
            // Parsed in invariant culture, so "9" and "10" compare as 9 < 10, where a text
            // comparison would put "10" first.
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                return x.CompareTo(y);
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool Matches(ComparisonOperators comparison, string value, string filterValue, string filterValue2)
        {
            // row[column] as string turns DBNull into null, so a missing value counts as empty for
            // IsNull and as "" for the other comparisons.
            value = value ?? string.Empty;
            switch (comparison)
            {
                case ComparisonOperators.IsNull: return value.Length == 0;
                case ComparisonOperators.IsNotNull: return value.Length > 0;
                case ComparisonOperators.DoesNotEqual: return Compare(value, filterValue) != 0;
                case ComparisonOperators.GreaterThan: return Compare(value, filterValue) > 0;
                case ComparisonOperators.GreaterThanOrEquals: return Compare(value, filterValue) >= 0;
                case ComparisonOperators.LowerThan: return Compare(value, filterValue) < 0;
                case ComparisonOperators.LowerThanOrEquals: return Compare(value, filterValue) <= 0;
                case ComparisonOperators.Contains: return value.IndexOf(filterValue, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case ComparisonOperators.BeginsWith: return value.StartsWith(filterValue, StringComparison.CurrentCultureIgnoreCase);
                case ComparisonOperators.EndsWith: return value.EndsWith(filterValue, StringComparison.CurrentCultureIgnoreCase);
                // Comma list, each entry trimmed: the value "b" matches "a, b".
                case ComparisonOperators.In: return filterValue.Split(',').Any(v => Compare(value, v.Trim()) == 0);
                case ComparisonOperators.NotIn: return filterValue.Split(',').All(v => Compare(value, v.Trim()) != 0);
                // Inclusive at both ends: 5 lies between 1 and 5.
                case ComparisonOperators.Between: return Compare(value, filterValue) >= 0 && Compare(value, filterValue2) <= 0;
                // Equals and any operator not listed above fall here.
                default: return Compare(value, filterValue) == 0;
            }
        }

        private sealed class View : DataSourceView
        {
            private readonly GlobalListDataSource owner;

            public View(GlobalListDataSource owner) : base(owner, "DefaultView")
            {
                this.owner = owner;
            }

            internal void Changed()
            {
                OnDataSourceViewChanged(EventArgs.Empty);
            }

            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                IOrderedDictionary values = owner.SelectParameters.GetValues(HttpContext.Current, owner);
                // Absent and null parameters both give null; other values are converted in
                // invariant culture.
                string Value(string name) => values.Contains(name) && values[name] != null ? Convert.ToString(values[name], CultureInfo.InvariantCulture) : null;
                // The language defaults to [USER_LANG], which becomes the current UI culture's
                // name, such as "de-CH".
                var table = ReadList(Value("listname"), (Value("language") ?? "[USER_LANG]").Replace("[USER_LANG]", CultureInfo.CurrentUICulture.Name));
                // Clone copies the columns without rows, so bound controls get an empty list.
                if (owner.CancelSelectOnNullParameter && values.Cast<DictionaryEntry>().Any(v => v.Value == null))
                    return new DataView(table.Clone());

                string column = Value("filterColumnName");
                // A missing comparison means Equals; an unparsable name leaves the enum's default
                // value.
                Enum.TryParse(Value("filterComparison") ?? "Equals", true, out ComparisonOperators comparison);
                // Outside Between, filterValue2 repeats filterValue, so the null check below
                // covers both values with one test.
                string filterValue = Value("filterValue") ?? Value("filterValue1"), filterValue2 = comparison == ComparisonOperators.Between ? Value("filterValue2") : filterValue;
                // IsNull and IsNotNull need no filter value, so they never count as lacking one.
                bool noValue = comparison != ComparisonOperators.IsNull && comparison != ComparisonOperators.IsNotNull && (filterValue == null || filterValue2 == null);
                // No filtering without a known column, or when a missing value should keep every
                // row; otherwise a missing value deletes every row. Select() returns a snapshot
                // array, so rows can be deleted while looping, and deleting a newly added row
                // removes it outright.
                if (!string.IsNullOrEmpty(column) && table.Columns.Contains(column) && !(noValue && owner.ReturnAllRowsOnNullValue))
                    foreach (DataRow row in table.Select())
                        if (noValue || !Matches(comparison, row[column] as string, filterValue, filterValue2))
                            row.Delete();
                string sortBy = Value("sortBy");
                // Ascending when sortAscending is absent or null.
                bool ascending = !values.Contains("sortAscending") || values["sortAscending"] == null || Convert.ToBoolean(values["sortAscending"], CultureInfo.InvariantCulture);
                // The column is bracketed so titles with spaces or punctuation still sort; an
                // unknown sortBy leaves the order of the list.
                return new DataView(table, null, !string.IsNullOrEmpty(sortBy) && table.Columns.Contains(sortBy) ? "[" + sortBy + "]" + (ascending ? " ASC" : " DESC") : null, DataViewRowState.CurrentRows);
            }
        }
    }
}
