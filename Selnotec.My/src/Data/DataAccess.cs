using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Selnotec.My.Data
{
    /// <summary>
    /// Runs the product's SQL through the ADO.NET provider named at construction. Every call on one
    /// instance joins the transaction that instance has open, so the managers that share an
    /// instance share its transaction.
    /// </summary>
    public partial class DataAccess
    {
        /// <summary>
        /// The name of the table that receives the common error labels.
        /// </summary>
        public const string TableNameCommonErrors = "CommonErrors";

        /// <summary>
        /// An @NAME parameter marker in SQL text (not the @@ of system functions).
        /// </summary>
        private static readonly Regex ParameterMarker = new Regex(@"(?<!@)@\w+");

        private readonly DbProviderFactory factory;
        private DbConnection transactionConnection;
        private DbTransaction transaction;

        #region Constructors
        public DataAccess(string providerName, string connectionString)
        {
            this.ProviderName = providerName;
            this.ConnectionString = connectionString;
            this.ProviderDbms = GetDbms(providerName);
            this.DbmsNativeSql = new DbmsNativeSql(this.ProviderDbms);
            this.factory = DbProviderFactories.GetFactory(providerName);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The provider invariant name, as given to the constructor.
        /// </summary>
        public string ProviderName { get; }

        /// <summary>
        /// The SQL dialect of the provider.
        /// </summary>
        public Dbms ProviderDbms { get; }

        public string ConnectionString { get; }

        public DbmsNativeSql DbmsNativeSql { get; }

        /// <summary>
        /// The time in seconds every later command may run.
        /// </summary>
        public int CommandTimeout { get; set; } = 30;

        public bool IsActiveTransaction
        {
            get { return this.transaction != null; }
        }
        #endregion

        #region Transactions
        /// <summary>
        /// Opens the transaction of this instance; false when one is already open, which the caller
        /// then leaves to whoever opened it.
        /// </summary>
        public bool BeginTransaction()
        {
            return this.BeginTransaction(null);
        }

        public bool BeginTransaction(IsolationLevel isolationLevel)
        {
            return this.BeginTransaction((IsolationLevel?)isolationLevel);
        }

        private bool BeginTransaction(IsolationLevel? isolationLevel)
        {
            if (this.IsActiveTransaction)
            {
                return false;
            }

            DbConnection connection = this.CreateConnection();
            try
            {
                connection.Open();
                this.transaction = isolationLevel.HasValue ? connection.BeginTransaction(isolationLevel.Value) : connection.BeginTransaction();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            this.transactionConnection = connection;
            return true;
        }

        public void CommitTransaction()
        {
            this.EndTransaction(true);
        }

        public void RollbackTransaction()
        {
            this.EndTransaction(false);
        }

        /// <summary>
        /// Commits or rolls back the open transaction, if any, and releases its connection.
        /// </summary>
        private void EndTransaction(bool commit)
        {
            if (!this.IsActiveTransaction)
            {
                return;
            }

            try
            {
                if (commit)
                {
                    this.transaction.Commit();
                }
                else if (this.transaction.Connection != null)
                {
                    // A transaction the server already ended has no connection left to roll back.
                    this.transaction.Rollback();
                }
            }
            finally
            {
                this.transaction.Dispose();
                this.transactionConnection.Dispose();
                this.transaction = null;
                this.transactionConnection = null;
            }
        }
        #endregion

        #region Connections and commands
        /// <summary>
        /// A new, closed connection to the database.
        /// </summary>
        public DbConnection CreateConnection()
        {
            DbConnection connection = this.factory.CreateConnection();
            connection.ConnectionString = this.ConnectionString;
            return connection;
        }

        public static DbConnection NewConnection(string providerName, string connectionString)
        {
            DbConnection connection = DbProviderFactories.GetFactory(providerName).CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// A command on the transaction's connection, or on a new closed connection when no
        /// transaction is open.
        /// </summary>
        public DbCommand CreateCommand()
        {
            DbCommand command = this.factory.CreateCommand();
            command.CommandTimeout = this.CommandTimeout;
            this.Attach(command, this.transactionConnection ?? this.CreateConnection());
            return command;
        }

        /// <summary>
        /// A command ready to run the SQL with its parameters, on an open connection that
        /// <see cref="CloseCommandConnection"/> releases.
        /// </summary>
        public DbCommand GetCommandWithConnection(string sql, Hashtable parameters)
        {
            DbCommand command = this.NewCommand(sql, parameters, CommandType.Text);
            if (command.Connection.State != ConnectionState.Open)
            {
                command.Connection.Open();
            }
            return command;
        }

        /// <summary>
        /// Closes the command's connection unless it is the transaction's.
        /// </summary>
        public void CloseCommandConnection(DbCommand command)
        {
            if (command.Connection != null && command.Connection != this.transactionConnection)
            {
                command.Connection.Close();
            }
        }

        /// <summary>
        /// Opens the command's connection when needed and runs the command as a reader.
        /// </summary>
        /// <param name="programName">The calling program.</param>
        public async Task<DbDataReader> ExecuteReaderAsync(string programName, DbCommand command)
        {
            if (command.Connection.State != ConnectionState.Open)
            {
                await command.Connection.OpenAsync();
            }
            return await command.ExecuteReaderAsync();
        }

        /// <summary>
        /// Closes the reader and the command's connection, then disposes the command.
        /// </summary>
        public void Close(DbCommand command, DbDataReader reader)
        {
            if (reader != null)
            {
                reader.Close();
            }
            if (command != null)
            {
                this.CloseCommandConnection(command);
                command.Dispose();
            }
        }

        /// <summary>
        /// The name a parameter has in this command's SQL: @NAME, or :NAME for Oracle.
        /// </summary>
        public static string GetDbParameterName(DbCommand command, string name)
        {
            return (command.GetType().FullName.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) > -1 ? ":" : "@") + name;
        }

        public static void AddInParameters(DbCommand command, List<DbParameter> parameters)
        {
            foreach (DbParameter parameter in parameters)
            {
                parameter.Direction = ParameterDirection.Input;
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// The SQL dialect of a provider invariant name.
        /// </summary>
        internal static Dbms GetDbms(string providerName)
        {
            if (providerName.EndsWith("SqlClient", StringComparison.OrdinalIgnoreCase))
            {
                return Dbms.SqlServer;
            }
            if (providerName.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) > -1)
            {
                return Dbms.Oracle;
            }
            if (providerName.IndexOf("OleDb", StringComparison.OrdinalIgnoreCase) > -1 || providerName.IndexOf("Odbc", StringComparison.OrdinalIgnoreCase) > -1)
            {
                return Dbms.MsAccess;
            }
            return Dbms.SqlServer;
        }

        private void Attach(DbCommand command, DbConnection connection)
        {
            if (command != null)
            {
                command.Connection = connection;
                command.Transaction = connection == this.transactionConnection ? this.transaction : null;
            }
        }

        private DbCommand NewCommand(string sql, Hashtable parameters, CommandType commandType)
        {
            DbCommand command = this.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = this.BindParameters(command, sql, parameters, null);
            return command;
        }

        /// <summary>
        /// Adds the parameters to the command (keys with or without their @) and returns the SQL
        /// with its @NAME markers written as the provider wants them: unchanged, :NAME for Oracle,
        /// ? in marker order for OleDb and Odbc. With a source version, each parameter takes its
        /// value from the row column of its name.
        /// </summary>
        private string BindParameters(DbCommand command, string sql, Hashtable parameters, DataRowVersion? sourceVersion)
        {
            if (parameters == null)
            {
                return sql;
            }

            Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry entry in parameters)
            {
                string name = entry.Key.ToString();
                values[name.StartsWith("@") ? name.Substring(1) : name] = entry.Value;
            }

            bool positional = this.ProviderDbms == Dbms.MsAccess && command.CommandType == CommandType.Text;
            if (!positional)
            {
                foreach (DictionaryEntry entry in values)
                {
                    command.Parameters.Add(NewParameter(command, (string)entry.Key, entry.Value, sourceVersion));
                }
            }

            return ParameterMarker.Replace(sql, match =>
            {
                string name = match.Value.Substring(1);
                if (!values.ContainsKey(name))
                {
                    return match.Value;
                }
                if (positional)
                {
                    command.Parameters.Add(NewParameter(command, name, values[name], sourceVersion));
                    return "?";
                }
                return GetDbParameterName(command, name);
            });
        }

        private static DbParameter NewParameter(DbCommand command, string name, object value, DataRowVersion? sourceVersion)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = GetDbParameterName(command, name);
            if (sourceVersion.HasValue)
            {
                parameter.SourceColumn = name;
                parameter.SourceVersion = sourceVersion.Value;
            }
            else
            {
                parameter.Value = value ?? DBNull.Value;
            }
            return parameter;
        }

        /// <summary>
        /// Every @NAME marker of the SQL, with no value.
        /// </summary>
        private static Hashtable GetMarkers(string sql)
        {
            Hashtable markers = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in ParameterMarker.Matches(sql))
            {
                markers[match.Value] = DBNull.Value;
            }
            return markers;
        }

        /// <summary>
        /// Runs the command on its connection, opened for the call unless it is the transaction's.
        /// </summary>
        private T Run<T>(DbCommand command, Func<DbCommand, T> action)
        {
            try
            {
                if (command.Connection.State != ConnectionState.Open)
                {
                    command.Connection.Open();
                }
                return action(command);
            }
            finally
            {
                if (command.Connection != this.transactionConnection)
                {
                    command.Connection.Dispose();
                }
                command.Dispose();
            }
        }
        #endregion

        #region Queries
        /// <summary>
        /// Runs the query into a new DataSet whose table has the given name. The page number starts
        /// at 1; page 0 gives all rows.
        /// </summary>
        public DataSet ExecuteQuery(string sql, Hashtable parameters, string tableName, int pageNumber, int pageSize)
        {
            DataSet dataSet = new DataSet();
            this.FillTableFromQuery(sql, parameters, dataSet, tableName, pageNumber, pageSize);
            return dataSet;
        }

        public DataSet ExecuteQuery(string sql, Hashtable parameters, string tableName)
        {
            return this.ExecuteQuery(sql, parameters, tableName, 0, 0);
        }

        public DataSet ExecuteQuery(string sql, string tableName)
        {
            return this.ExecuteQuery(sql, null, tableName, 0, 0);
        }

        /// <summary>
        /// Runs SQL that carries its values as literals.
        /// </summary>
        public DataSet ExecuteQueryDirect(string sql, string tableName, int pageNumber, int pageSize)
        {
            return this.ExecuteQuery(sql, null, tableName, pageNumber, pageSize);
        }

        public DataSet ExecuteQueryDirect(string sql, string tableName)
        {
            return this.ExecuteQuery(sql, null, tableName, 0, 0);
        }

        /// <summary>
        /// Adds the query's rows to the table of the given name in the DataSet, creating it when
        /// needed.
        /// </summary>
        public void FillTableFromQuery(string sql, Hashtable parameters, DataSet dataSet, string tableName, int pageNumber, int pageSize)
        {
            this.Run(this.NewCommand(sql, parameters, CommandType.Text), command =>
            {
                DbDataAdapter adapter = this.factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                return pageNumber > 0 && pageSize > 0
                    ? adapter.Fill(dataSet, (pageNumber - 1) * pageSize, pageSize, tableName)
                    : adapter.Fill(dataSet, tableName);
            });
        }

        public void FillTableFromQuery(string sql, Hashtable parameters, DataSet dataSet, string tableName)
        {
            this.FillTableFromQuery(sql, parameters, dataSet, tableName, 0, 0);
        }

        /// <summary>
        /// Adds to the target the value of the key column of each row, as key and as value.
        /// </summary>
        public void FillHashtableFromQuery(Hashtable target, string sql, Hashtable parameters, string keyColumn)
        {
            foreach (DataRow row in this.ExecuteQuery(sql, parameters, keyColumn).Tables[0].Rows)
            {
                target[row[keyColumn]] = row[keyColumn];
            }
        }

        /// <summary>
        /// The first column of the first row, or the default when that is null or DBNull.
        /// </summary>
        public object ExecuteScalar(string sql, Hashtable parameters, object defaultValue)
        {
            object result = this.Run(this.NewCommand(sql, parameters, CommandType.Text), command => command.ExecuteScalar());
            return result == null || result is DBNull ? defaultValue : result;
        }

        public object ExecuteScalar(string sql, Hashtable parameters)
        {
            return this.ExecuteScalar(sql, parameters, null);
        }

        public object ExecuteScalar(string sql, object defaultValue)
        {
            return this.ExecuteScalar(sql, null, defaultValue);
        }

        public object ExecuteScalar(string sql)
        {
            return this.ExecuteScalar(sql, null, null);
        }

        public object ExecuteScalarDirect(string sql)
        {
            return this.ExecuteScalar(sql, null, null);
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public int ExecuteNonQuery(string sql, Hashtable parameters)
        {
            return this.Run(this.NewCommand(sql, parameters, CommandType.Text), command => command.ExecuteNonQuery());
        }

        public int ExecuteNonQueryDirect(string sql)
        {
            return this.ExecuteNonQuery(sql, null);
        }

        /// <summary>
        /// Calls the stored procedure of the given name with the parameters.
        /// </summary>
        public int ExecuteStoredProcedure(string procedureName, Hashtable parameters)
        {
            return this.Run(this.NewCommand(procedureName, parameters, CommandType.StoredProcedure), command => command.ExecuteNonQuery());
        }

        public int ExecuteStoredProcedureDirect(string procedureName)
        {
            return this.ExecuteStoredProcedure(procedureName, null);
        }
        #endregion
    }
}
