/*
 * Base class that keeps a data provider name and a connection string for subclasses to use.
 */
namespace Selnotec.Workflow.Directories
{
    public abstract class AbstractDirectoryApplication
    {
        protected string ConnectionString;
        protected string ProviderName;

        protected AbstractDirectoryApplication(string providerName, string connectionString)
        {
            ProviderName = providerName;
            ConnectionString = connectionString;
        }
    }
}
