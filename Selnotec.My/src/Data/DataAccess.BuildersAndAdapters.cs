using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using Selnotec.My.Collections;

namespace Selnotec.My.Data
{
    public partial class DataAccess
    {
        #region SQL builders
        /// <summary>
        /// Writes the applicable criteria as " keyword c1 AND c2 ...", each value as an
        /// @FILTER_&lt;NAME&gt; parameter added to the parameters; empty when none applies.
        /// </summary>
        public string BuildFilterCriterias(Hashtable parameters, FilterCriteriaCollection filterCriterias, string beginStatementWith)
        {
            StringBuilder result = new StringBuilder();
            if (filterCriterias == null)
            {
                return string.Empty;
            }

            foreach (FilterCriteria filterCriteria in filterCriterias)
            {
                result.Append(this.BuildFilterCriteria(parameters, filterCriteria, result.Length == 0 ? beginStatementWith : "AND"));
            }
            return result.ToString();
        }

        public string BuildFilterCriterias(Hashtable parameters, FilterCriteriaCollection filterCriterias)
        {
            return this.BuildFilterCriterias(parameters, filterCriterias, string.Empty);
        }

        /// <summary>
        /// Writes one criterion as " keyword field operator value "; empty when it has no name, or
        /// needs a value and has none.
        /// </summary>
        public string BuildFilterCriteria(Hashtable parameters, FilterCriteria filterCriteria, string beginStatementWith)
        {
            if (string.IsNullOrEmpty(filterCriteria.Name) || (filterCriteria.Value == null && filterCriteria.IsValueRequired))
            {
                return string.Empty;
            }

            string format = Enums.EnumsHelper.GetEnumLiteral(filterCriteria.ComparisonOperator);
            string parameterName = "@FILTER_" + filterCriteria.Name;
            string field = filterCriteria.SqlField;
            string condition;
            object value = filterCriteria.Value;

            switch (filterCriteria.ComparisonOperator)
            {
                case ComparisonOperators.IsNull:
                case ComparisonOperators.IsNotNull:
                    condition = string.Format(format, field);
                    break;
                case ComparisonOperators.Exists:
                    condition = string.Format(format, value);
                    break;
                case ComparisonOperators.RelatesTo:
                    condition = field + string.Format(format, value);
                    break;
                case ComparisonOperators.In:
                case ComparisonOperators.NotIn:
                case ComparisonOperators.Between:
                    if (value is string || !(value is IEnumerable))
                    {
                        condition = field + string.Format(format, filterCriteria.IsValueParametered ? AddParameter(parameters, parameterName, value) : value);
                        break;
                    }
                    ArrayList names = new ArrayList();
                    foreach (object item in (IEnumerable)value)
                    {
                        names.Add(AddParameter(parameters, parameterName + "_" + names.Count, item));
                    }
                    condition = field + (filterCriteria.ComparisonOperator == ComparisonOperators.Between
                        ? string.Format(format, names.ToArray())
                        : string.Format(format, names.Count == 0 ? "NULL" : string.Join(",", names.ToArray())));
                    break;
                case ComparisonOperators.Contains:
                    condition = field + string.Format(format, AddParameter(parameters, parameterName, "%" + value + "%"));
                    break;
                case ComparisonOperators.BeginsWith:
                    condition = field + string.Format(format, AddParameter(parameters, parameterName, value + "%"));
                    break;
                case ComparisonOperators.EndsWith:
                    condition = field + string.Format(format, AddParameter(parameters, parameterName, "%" + value));
                    break;
                default:
                    condition = field + string.Format(format, AddParameter(parameters, parameterName, value));
                    break;
            }
            return " " + beginStatementWith + " " + condition + " ";
        }

        public string BuildFilterCriteria(Hashtable parameters, FilterCriteria filterCriteria)
        {
            return this.BuildFilterCriteria(parameters, filterCriteria, string.Empty);
        }

        private static string AddParameter(Hashtable parameters, string name, object value)
        {
            parameters[name] = value;
            return name;
        }

        /// <summary>
        /// The column list of a SELECT (without the keyword): each key as it is, or "value AS key"
        /// where the value holds an SQL expression.
        /// </summary>
        public string BuildSelectStatement(IDictionary columns)
        {
            return JoinColumns(columns);
        }

        public string BuildSelectStatement(KeyedList columns)
        {
            return JoinColumns(columns);
        }

        public string BuildSelectStatement(string[] columns)
        {
            // No column list selects every column (DirectoriesManager.GetUser(id, null, …)).
            return columns == null ? "*" : string.Join(", ", columns);
        }

        private static string JoinColumns(IEnumerable columns)
        {
            StringBuilder result = new StringBuilder();
            foreach (DictionaryEntry column in columns)
            {
                result.Append(result.Length == 0 ? string.Empty : ", ");
                result.Append(column.Value == null ? column.Key : column.Value + " AS " + column.Key);
            }
            return result.ToString();
        }

        /// <summary>
        /// " ORDER BY c1 ASC, c2 DESC" from the columns and their directions; empty with no column.
        /// </summary>
        public string BuildOrderByStatement(KeyedList sortColumns)
        {
            if (sortColumns == null || sortColumns.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();
            foreach (DictionaryEntry column in sortColumns)
            {
                result.Append(result.Length == 0 ? " ORDER BY " : ", ");
                result.Append((column.Key + " " + column.Value).TrimEnd());
            }
            return result.ToString();
        }
        #endregion

        #region Adapters and updates
        /// <summary>
        /// An adapter on the SELECT (its @NAME markers bound with no value); with the command
        /// builder, its INSERT, UPDATE and DELETE commands are written from the SELECT's table and
        /// key when the updates run.
        /// </summary>
        public DbDataAdapter CreateAdapter(string selectSql, bool useCommandBuilder)
        {
            return this.CreateAdapter(selectSql, GetMarkers(selectSql), useCommandBuilder);
        }

        public DbDataAdapter CreateAdapter(string selectSql, Hashtable parameters, bool useCommandBuilder)
        {
            DbDataAdapter adapter = this.factory.CreateDataAdapter();
            adapter.SelectCommand = this.NewCommand(selectSql, parameters, CommandType.Text);
            if (useCommandBuilder)
            {
                DbCommandBuilder commandBuilder = this.factory.CreateCommandBuilder();
                commandBuilder.ConflictOption = ConflictOption.OverwriteChanges;
                commandBuilder.DataAdapter = adapter;
            }
            return adapter;
        }

        /// <summary>
        /// An adapter with the given statements, each @COL taking the row's COL value (the
        /// original value for the DELETE); a null statement leaves that change kind out.
        /// </summary>
        public DbDataAdapter CreateAdapter(string insertSql, string updateSql, string deleteSql)
        {
            DbDataAdapter adapter = this.factory.CreateDataAdapter();
            adapter.InsertCommand = this.NewRowCommand(insertSql, DataRowVersion.Current);
            adapter.UpdateCommand = this.NewRowCommand(updateSql, DataRowVersion.Current);
            adapter.DeleteCommand = this.NewRowCommand(deleteSql, DataRowVersion.Original);
            return adapter;
        }

        public DbDataAdapter CreateInsertAdapter(string insertSql)
        {
            return this.CreateAdapter(insertSql, null, null);
        }

        public DbDataAdapter CreateUpdateAdapter(string updateSql)
        {
            return this.CreateAdapter(null, updateSql, null);
        }

        public DbDataAdapter CreateDeleteAdapter(string deleteSql)
        {
            return this.CreateAdapter(null, null, deleteSql);
        }

        private DbCommand NewRowCommand(string sql, DataRowVersion sourceVersion)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }
            DbCommand command = this.CreateCommand();
            command.CommandText = this.BindParameters(command, sql, GetMarkers(sql), sourceVersion);
            return command;
        }

        /// <summary>
        /// Writes the changes of the DataSet's table through the adapter, in the open transaction
        /// if any.
        /// </summary>
        public void ExecuteUpdates(DbDataAdapter adapter, DataSet dataSet, string tableName)
        {
            DbConnection connection = this.transactionConnection ?? this.CreateConnection();
            try
            {
                foreach (DbCommand command in new[] { adapter.SelectCommand, adapter.InsertCommand, adapter.UpdateCommand, adapter.DeleteCommand })
                {
                    this.Attach(command, connection);
                }
                adapter.Update(dataSet, tableName);
            }
            finally
            {
                if (connection != this.transactionConnection)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the changes of each DataSet table named by a key of the list, through the adapter
        /// that is its value; tables the DataSet lacks are skipped. With useTransaction, the
        /// updates run in one transaction, opened here when none is.
        /// </summary>
        public void ExecuteUpdates(KeyedList adapters, DataSet dataSet, bool useTransaction)
        {
            this.RunInTransaction(useTransaction, () =>
            {
                foreach (DictionaryEntry entry in adapters)
                {
                    if (dataSet.Tables.Contains((string)entry.Key))
                    {
                        this.ExecuteUpdates((DbDataAdapter)entry.Value, dataSet, (string)entry.Key);
                    }
                }
            });
        }

        /// <summary>
        /// Runs the work; with useTransaction, inside a transaction opened here when none is, and
        /// committed or rolled back here only when opened here.
        /// </summary>
        private void RunInTransaction(bool useTransaction, Action work)
        {
            bool ownTransaction = useTransaction && this.BeginTransaction();
            try
            {
                work();
                if (ownTransaction)
                {
                    this.CommitTransaction();
                }
            }
            catch
            {
                if (ownTransaction)
                {
                    this.RollbackTransaction();
                }
                throw;
            }
        }

        public void ExecuteUpdates(KeyedList adapters, DataSet dataSet)
        {
            this.ExecuteUpdates(adapters, dataSet, true);
        }
        #endregion

        #region Display order
        /// <summary>
        /// Numbers the order column from 1 following the rows of the DataSet's first table,
        /// each row found by its key columns.
        /// </summary>
        public void ReOrderColumn(string orderColumn, string[] keyColumns, string tableName, DataSet rows)
        {
            int order = 1;
            foreach (DataRow row in rows.Tables[0].Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    this.SetOrder(orderColumn, keyColumns, tableName, row, order++);
                }
            }
        }

        /// <summary>
        /// Numbers the order column from 1 over the table's rows that pass the filter, in the
        /// given sort.
        /// </summary>
        public void ReOrderColumn(string orderColumn, string[] keyColumns, string tableName, FilterCriteriaCollection filterCriterias, KeyedList sortColumns)
        {
            this.ReOrderColumn(orderColumn, keyColumns, tableName, this.SelectOrder(keyColumns, keyColumns, tableName, filterCriterias, sortColumns));
        }

        /// <summary>
        /// Swaps the order value of the row whose first key column holds the identifier with the
        /// row before it (Decrease) or after it (Increase) in the given sort, among the rows that
        /// pass the filter. With useTransaction, both writes run in one transaction, opened here
        /// when none is.
        /// </summary>
        public void MoveRow(int identifier, RowMoveAction moveAction, string orderColumn, string[] keyColumns, string tableName, FilterCriteriaCollection filterCriterias, KeyedList sortColumns, bool useTransaction)
        {
            string[] columns = new string[keyColumns.Length + 1];
            keyColumns.CopyTo(columns, 0);
            columns[keyColumns.Length] = orderColumn;

            this.RunInTransaction(useTransaction, () =>
            {
                DataRowCollection rows = this.SelectOrder(columns, keyColumns, tableName, filterCriterias, sortColumns).Tables[0].Rows;
                int index = 0;
                while (index < rows.Count && GetInt32FieldValue(rows[index], keyColumns[0]) != identifier)
                {
                    index++;
                }
                int other = moveAction == RowMoveAction.Decrease ? index - 1 : index + 1;
                if (index < rows.Count && other >= 0 && other < rows.Count)
                {
                    object order = rows[index][orderColumn];
                    this.SetOrder(orderColumn, keyColumns, tableName, rows[index], rows[other][orderColumn]);
                    this.SetOrder(orderColumn, keyColumns, tableName, rows[other], order);
                }
            });
        }

        public void MoveRow(int identifier, RowMoveAction moveAction, string orderColumn, string[] keyColumns, string tableName, KeyedList sortColumns)
        {
            this.MoveRow(identifier, moveAction, orderColumn, keyColumns, tableName, null, sortColumns, true);
        }

        private DataSet SelectOrder(string[] columns, string[] keyColumns, string tableName, FilterCriteriaCollection filterCriterias, KeyedList sortColumns)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT " + this.BuildSelectStatement(columns) + " FROM " + tableName
                + this.BuildFilterCriterias(parameters, filterCriterias, "WHERE") + this.BuildOrderByStatement(sortColumns);
            return this.ExecuteQuery(sql, parameters, tableName);
        }

        private void SetOrder(string orderColumn, string[] keyColumns, string tableName, DataRow row, object order)
        {
            Hashtable parameters = new Hashtable { { "@ORDER_VALUE", order } };
            StringBuilder sql = new StringBuilder("UPDATE " + tableName + " SET " + orderColumn + "=@ORDER_VALUE WHERE ");
            for (int i = 0; i < keyColumns.Length; i++)
            {
                sql.Append((i == 0 ? string.Empty : " AND ") + keyColumns[i] + "=@KEY_" + i);
                parameters.Add("@KEY_" + i, row[keyColumns[i]]);
            }
            this.ExecuteNonQuery(sql.ToString(), parameters);
        }
        #endregion
    }
}
