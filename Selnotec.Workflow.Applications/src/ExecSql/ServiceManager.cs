using System.Data;
using System.Collections;
using Selnotec.My.Data;
using System.Data.Common;

namespace Selnotec.Workflow.Applications.ExecSql
{
    /// <summary>
    /// Abstraction of a database access
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Holds the provider, connection and transaction state for every call made through this
        /// instance, so a transaction started here covers only the statements run on the same
        /// instance.
        /// </summary>
        private readonly DataAccess dataAccess;

        /// <summary>
        /// Initializes the database connection
        /// </summary>
        /// <param name="providerName">The provider to be used</param>
        /// <param name="connectionString">Connection string</param>
        public ServiceManager(string providerName, string connectionString)
        {
            dataAccess = new DataAccess(providerName, connectionString);

            //Test connexion
            DbConnection currentSqlConnection = dataAccess.CreateConnection();
            // Opening and closing the connection right away makes a bad connection string or
            // provider fail in the constructor rather than at the first statement.
            currentSqlConnection.Open();
            currentSqlConnection.Close();
            //connection closing
        }

        /// <summary>
        /// Sets the query timeout
        /// </summary>
        /// <param name="commandTimeOut">The timeout in seconds</param>
        public void SetCommandTimeOut(int commandTimeOut)
        {
            // The value is in seconds and applies to every later command run through this
            // instance.
            dataAccess.CommandTimeout = commandTimeOut;
        }

        /// <summary>
        /// Starts a database transaction
        /// </summary>
        public void StartTransaction()
        {
            dataAccess.BeginTransaction();
        }

        /// <summary>
        /// Commits a database transaction previously started
        /// </summary>
        public void Commit()
        {
            // Commit and RollBack do nothing when no transaction is active, so calling either one
            // after the other, or without StartTransaction, does not throw.
            if(dataAccess.IsActiveTransaction)
            {
                dataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Rollbacks a database transaction previously started
        /// </summary>
        public void RollBack()
        {
            if (dataAccess.IsActiveTransaction)
            {
                dataAccess.RollbackTransaction();
            }
        }

        /// <summary>
        /// Execute SQL query
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        public void ExecuteSqlQuery(string sqlQuery)
        {
            // The Direct variants run the SQL without parameters; callers use them only when the
            // parameter table is empty.
            dataAccess.ExecuteNonQueryDirect(sqlQuery);
        }

        /// <summary>
        /// Execute SQL query with parameters
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        /// <param name="parameters">Parameters</param>
        public void ExecuteSqlQuery(string sqlQuery, Hashtable parameters)
        {
            dataAccess.ExecuteNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Execute SQL select query and returns the result
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        /// <param name="tableIdentifier">Nom de la table</param>
        public DataSet ExecuteSelectSqlQuery(string sqlQuery, string tableIdentifier = "TABLE")
        {
            // The result table is named "TABLE" by default, and that name appears in the JSON and
            // XML output built from the dataset.
            return dataAccess.ExecuteQuery(sqlQuery, tableIdentifier);
        }

        /// <summary>
        /// Execute SQL select query and returns the result
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        /// <param name="parameters">Dictionnary of parameters</param>
        /// <param name="tableIdentifier">Nom de la table</param>
        public DataSet ExecuteSelectSqlQuery(string sqlQuery, Hashtable parameters, string tableIdentifier = "TABLE")
        {
            return dataAccess.ExecuteQuery(sqlQuery, parameters, tableIdentifier);
        }

        /// <summary>
        /// Execute SQL procedure
        /// </summary>
        /// <param name="sqlQuery">SQL procedure name</param>
        public void ExecuteSqlProc(string sqlQuery)
        {
            dataAccess.ExecuteStoredProcedureDirect(sqlQuery);
        }

        /// <summary>
        /// Execute SQL query with parameters
        /// </summary>
        /// <param name="sqlQuery">SQL procedure name</param>
        /// <param name="parameters">Parameters</param>
        public void ExecuteSqlProc(string sqlQuery, Hashtable parameters)
        {
            // With parameters, the name in sqlQuery is called as a stored procedure, and every key
            // in the table must carry its "@" prefix.
            dataAccess.ExecuteStoredProcedure(sqlQuery, parameters);
        }

        /// <summary>
        /// Execute a SQL query that return a single value
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        /// <returns>The result of the query</returns>
        public object ExecuteScalar(string sqlQuery)
        {
            return dataAccess.ExecuteScalarDirect(sqlQuery);
        }

        /// <summary>
        /// Execute a SQL query that return a single value
        /// </summary>
        /// <param name="sqlQuery">SQL query</param>
        /// <param name="parameters">Parameters</param>
        /// <returns>The result of the query</returns>
        public object ExecuteScalar(string sqlQuery, Hashtable parameters)
        {
            // Returns the raw provider value, which may be DBNull or null; callers convert it
            // themselves.
            return dataAccess.ExecuteScalar(sqlQuery, parameters);
        }
    }
}
