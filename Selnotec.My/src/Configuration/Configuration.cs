using System;
using System.Configuration;
using System.IO;
using System.Web.Configuration;
using System.Web.Hosting;

namespace Selnotec.My.Configuration
{
    /// <summary>
    /// Opens a web.config file from any path, even outside a running web application.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Opens the ASP .NET application configuration represented by the specified file.
        /// </summary>
        /// <param name="webConfigFilePath">The web configuration file path.</param>
        /// <returns>An ASP .NET configuration object.</returns>
        public static System.Configuration.Configuration GetWebConfiguration(string webConfigFilePath)
        {
            if(!File.Exists(webConfigFilePath))
                throw new ConfigurationErrorsException("The web configuration file path does not exist.");

            var fileInfo = new FileInfo(webConfigFilePath);
            var webConfigurationFileMap = new WebConfigurationFileMap();

            // The boolean marks the mapping as the application root, and the file name lets a
            // config file with a name other than web.config be read.
            var virtualDirectoryMapping = new VirtualDirectoryMapping(fileInfo.DirectoryName, true, fileInfo.Name);

            webConfigurationFileMap.VirtualDirectories.Add("/", virtualDirectoryMapping);

            // Outside IIS there is no site name, so the overload taking a site is used only when
            // hosted. Unhosted, the file is opened as a plain configuration file: Mono maps no web
            // configuration outside a hosted application (it returns machine.config). Hosting is
            // told by the ".appVPath" an ASP.NET host sets, as touching HostingEnvironment outside
            // a host makes Mono swap the process's own configuration (its appSettings) for System.Web's.
            // Hosted, Mono's mapped web configuration reads only web.config, so a file of another
            // name is opened as a plain configuration file as well.
            if (AppDomain.CurrentDomain.GetData(".appVPath") == null || !fileInfo.Name.Equals("web.config", StringComparison.OrdinalIgnoreCase))
                return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = fileInfo.FullName }, ConfigurationUserLevel.None);
            else
                return WebConfigurationManager.OpenMappedWebConfiguration(webConfigurationFileMap, "/", HostingEnvironment.SiteName);
        }
    }
}
