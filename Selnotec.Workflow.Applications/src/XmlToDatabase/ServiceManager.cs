#region Using Directives

using System.Collections;
using Selnotec.My.Data;

#endregion

namespace Selnotec.Workflow.Applications.XmlToDatabase
{
    /// <summary>
    /// Manages Database communications
    /// </summary>
    /// <remarks>Does not depend on any dalviVio.My.Data</remarks>
    public class ServiceManager
    {
        private readonly DataAccess dataAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager" /> class.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="connectionString">The connection string.</param>
        public ServiceManager(string providerName, string connectionString)
        {
            // The connection is opened and closed at once so that a bad provider or connection
            // string fails here instead of at the first query.
            this.dataAccess = new DataAccess(providerName, connectionString);
            var connection = this.dataAccess.CreateConnection();
            connection.Open();
            connection.Close();
        }

        /// <summary>
        /// Starts the transaction.
        /// </summary>
        public void StartTransaction()
        {
            this.dataAccess.BeginTransaction();
        }

        /// <summary>
        /// Commits the specified data access.
        /// </summary>
        public void Commit()
        {
            // Commit and RollBack do nothing when no transaction is active, so calling either one
            // twice is harmless.
            if (this.dataAccess.IsActiveTransaction)
            {
                this.dataAccess.CommitTransaction();
            }
        }

        /// <summary>
        /// Rollbacks the specified data access.
        /// </summary>
        public void RollBack()
        {
            if (this.dataAccess.IsActiveTransaction)
            {
                this.dataAccess.RollbackTransaction();
            }
        }

        /// <summary>
        /// Executes the SQL query on another provider connection.
        /// </summary>
        /// <param name="sqlQuery">The SQL query.</param>
        /// <param name="parameters">The values of the query's @NAME parameters.</param>
        public void ExecuteSqlQuery(string sqlQuery, Hashtable parameters)
        {
            this.dataAccess.ExecuteNonQuery(sqlQuery, parameters);
        }
    }
}
