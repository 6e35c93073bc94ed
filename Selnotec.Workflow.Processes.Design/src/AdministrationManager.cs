/*
 * Each constructor sets dataAccess once: a new DataAccess from a provider and connection string,
 * the caller's own instance, or one chosen from two keyed lists.
 */
namespace Selnotec.Workflow.Processes.Design {
    public class AdministrationManager {
        internal Selnotec.My.Data.DataAccess dataAccess;

        public AdministrationManager(string providerName, string connectionString) {
            dataAccess = new Selnotec.My.Data.DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Shares the caller's object rather than creating a new one.
        /// </summary>
        public AdministrationManager(Selnotec.My.Data.DataAccess parentDataAccess) {
            dataAccess = parentDataAccess;
        }

        public AdministrationManager(Selnotec.My.Collections.KeyedList providerNames, Selnotec.My.Collections.KeyedList connectionStrings, bool useDistributedDatabaseSource) {
            // Pair 1 needs the flag and at least two connection strings; with one string or the
            // flag off, pair 0 is used.
            if (useDistributedDatabaseSource && connectionStrings.Count > 1) {
                dataAccess = new Selnotec.My.Data.DataAccess(System.Convert.ToString(providerNames[1]), System.Convert.ToString(connectionStrings[1]));
            } else {
                dataAccess = new Selnotec.My.Data.DataAccess(System.Convert.ToString(providerNames[0]), System.Convert.ToString(connectionStrings[0]));
            }
        }
    }
}
