/*
 * Registers the service with the Windows service control manager at install time. It runs as
 * LocalSystem and starts automatically. Its name comes from the ServiceName app setting in the
 * executable's own config file, falling back to a built-in default when the key is absent.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Configuration;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    [RunInstaller(true)]
    public class EngineServiceInstaller : Installer
    {
        private const string DefaultServiceName = "DalviVioEngineService";

        private readonly ServiceInstaller serviceInstaller;
        private readonly ServiceProcessInstaller serviceProcessInstaller;

        public EngineServiceInstaller()
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetAssembly(typeof(EngineServiceInstaller)).Location);
            serviceInstaller = new ServiceInstaller();
            serviceProcessInstaller = new ServiceProcessInstaller();

            // Only a missing key falls back to the default; the resulting name is also used in the
            // display name and as the event source.
            serviceInstaller.ServiceName = config.AppSettings.Settings["ServiceName"]?.Value ?? DefaultServiceName;
            serviceInstaller.DisplayName = "DalviVio Engine (" + serviceInstaller.ServiceName + ")";
            serviceInstaller.Description = "DalviVio Engine Service";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            Installers.Add(serviceInstaller);
            Installers.Add(serviceProcessInstaller);

            // The source is deleted if present and then created on the Application log, so after
            // this constructor it is always registered there under the service name.
            if (EventLog.SourceExists(serviceInstaller.ServiceName))
            {
                EventLog.DeleteEventSource(serviceInstaller.ServiceName);
            }
            if (!EventLog.SourceExists(serviceInstaller.ServiceName))
            {
                EventLog.CreateEventSource(serviceInstaller.ServiceName, "Application");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            serviceInstaller.Dispose();
            serviceProcessInstaller.Dispose();
        }
    }
}
