using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Web.Services
{
    /// <summary>
    /// Contract for loading engine Settings from a config file and data path, and for checking a
    /// username against a named allow list in configuration.
    /// </summary>
    public abstract class AbstractWebServiceController
    {
        /// <summary>
        /// Loads the settings.
        /// </summary>
        /// <param name="applicationConfigFilePath">The application config file path.</param>
        /// <param name="applicationDataPath">The application data path.</param>
        public abstract Settings LoadSettings(string applicationConfigFilePath, string applicationDataPath);

        /// <summary>
        /// Determines whether [is allowed user] [the specified username].
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="configName">Name of the config.</param>
        /// <returns>
        /// 	<c>true</c> if [is allowed user] [the specified username]; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool IsAllowedUser(string username, string configName);
    }
}
