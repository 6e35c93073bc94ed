/*
 * Runs directory synchronization either as a Windows service or as a one-off console run. With no
 * arguments it hands a SynchronizationService to the service control manager; otherwise it parses
 * switches and calls Synchronization.LaunchScheduledSynchronization directly. Both paths share the
 * static service name, which Main first overrides from the ServiceName app setting. Console
 * parsing stops at the first invalid switch or help request, and errors set the exit code to 1.
 * The installer class registers the service under the same configurable name, running as
 * LocalSystem with automatic start, and creates an Application event log source of that name.
 */
using Selnotec.Directories.Win.Services.SynchronizationService;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace Selnotec.Directories.Win.Services.SynchronizationService
{
    static class Program
    {
        /// <summary>
        /// Used when the ServiceName app setting is missing or empty. Main replaces it before
        /// either mode starts, and the installer falls back to the same literal.
        /// </summary>
        static string serviceName = "DalviVioDirSyncService";

        public static void Main(string[] args)
        {
            serviceName = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ServiceName"]) ? ConfigurationManager.AppSettings["ServiceName"] : serviceName;

            // Any argument at all, even one that is only /c, selects console mode.
            if (args == null || args.Length == 0)
            {
                ServiceBase.Run(new ServiceBase[]
                {
                    new SynchronizationService(serviceName)
                });
            }
            else
            {
                MainInConsoleMode(args);
            }
        }

        /// <summary>
        /// Parses switches in order, so a later /p or /d replaces an earlier one, then runs one
        /// synchronization pass synchronously. A parse error prints a message, sets
        /// Environment.ExitCode to 1 and returns before any synchronization.
        /// </summary>
        private static void MainInConsoleMode(IEnumerable<string> args)
        {
            string webConfigFilePath = null;
            bool isTestMode = false;
            bool silenceMode = false;
            List<string> directoriesToSynchronize = new List<string>();

            foreach (string argument in args)
            {
                // Switches are matched case-insensitively; directory names are taken from the
                // lowercased copy, paths as given.
                string argumentInLowercase = argument.ToLower();

                switch (argumentInLowercase)
                {
                    case "/t":
                    case "/test":
                        {
                            isTestMode = true;
                        }
                        break;
                    case "/s":
                    case "/silence":
                        {
                            silenceMode = true;
                        }
                        break;
                    case "/c":
                    case "/console":
                        // These switches are accepted only so they do not reach the
                        // invalid-parameter branch; console mode was already chosen by Main.
                        break;
                    case "/h":
                    case "/help":
                    case "/?":
                        {
                            // Show consoles usage.
                            Console.WriteLine($"To execute in console mode, the /c or /console parameter must be specified.");
                            Console.WriteLine($"---------------------------------------------------------------------------{Environment.NewLine}");
                            Console.WriteLine($"The following parameters are optional for the console execution:");
                            Console.WriteLine($"/p:location or /path:location    Location of the web.config file.");
                            Console.WriteLine($"/d:list or /directories:list     List of directories to synchronize. (, or ; for separator)");
                            Console.WriteLine($"/s or /silence                   No output will be generated in the console.");
                            Console.WriteLine($"/t or /test                      Synchronization will be launched in test mode.");
                            Console.WriteLine($"/h or /help or /?                Show this help.");
                        }
                        // Help ends the run without synchronizing and leaves the exit code
                        // unchanged.
                        return;
                    default:
                        {
                            // "/path" also starts with "/p", so the first test covers both
                            // spellings, and any other argument starting with "/p" is handled the
                            // same way.
                            if (argumentInLowercase.StartsWith("/p") || argumentInLowercase.StartsWith("/path"))
                            {
                                if (!argumentInLowercase.Contains(":"))
                                {
                                    Console.WriteLine(@"The ""/p"" parameter must be followed by the "":"" character and the path of the web.config to use.");
                                    Environment.ExitCode = 1;

                                    return;
                                }

                                // Keeps the text after the first colon, taken from the
                                // original-case argument, so "/p:C:\site\web.config" yields
                                // "C:\site\web.config".
                                webConfigFilePath = argument.Substring(argument.IndexOf(":", StringComparison.Ordinal) + 1);

                                // The path must name an existing file at parse time.
                                if (!File.Exists(webConfigFilePath))
                                {
                                    Console.WriteLine($"The web.config path specified is not valid.");
                                    Environment.ExitCode = 1;

                                    return;
                                }
                            }
                            else if (argumentInLowercase.StartsWith("/d") || argumentInLowercase.StartsWith("/directories"))
                            {
                                if (!argument.Contains(":"))
                                {
                                    Console.WriteLine(@"The ""/d"" parameter must be followed by the "":"" character and the list of directories to synchronize.");
                                    Environment.ExitCode = 1;

                                    return;
                                }

                                // For example, "/d:Sales;HR" becomes the list "sales", "hr". "/d:"
                                // alone gives a list holding one empty string.
                                directoriesToSynchronize = new List<string>(argumentInLowercase.Substring(argumentInLowercase.IndexOf(":", StringComparison.Ordinal) + 1).Split(',', ';'));
                            }
                            else
                            {
                                Console.WriteLine($"The parameter \"{argument}\" is not valid.");
                                Environment.ExitCode = 1;

                                return;
                            }
                        }
                        break;
                }
            }

            if (!silenceMode)
            {
                Console.WriteLine(@"Directory synchronization service started in console mode.");
            }

            // Use the current web.config
            if (string.IsNullOrEmpty(webConfigFilePath))
            {
                // Null if the WebConfigPath key is absent; it is passed on as is.
                webConfigFilePath = ConfigurationManager.AppSettings["WebConfigPath"];

                if (!silenceMode)
                {
                    Console.WriteLine($"The web.config path is {webConfigFilePath}");
                }
            }

            try
            {
                // Launch
                Synchronization.LaunchScheduledSynchronization(serviceName, webConfigFilePath, true, isTestMode, silenceMode, directoriesToSynchronize);
            }
            catch (Exception exception)
            {
                // Exceptions are printed even in silence mode and turn into exit code 1.
                Console.WriteLine($"Directory synchronization error: {exception.Message}");
                Environment.ExitCode = 1;
            }
        }
    }


    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil discover this class.
    /// </summary>
    [RunInstaller(true)]
    public class SynchronizationServiceInstaller : Installer
    {
        private const string DefaultServiceName = "DalviVioDirSyncService";
        private readonly ServiceInstaller serviceInstaller;
        private readonly ServiceProcessInstaller serviceProcessInstaller;

        public SynchronizationServiceInstaller()
        {
            // Opens the .config file beside this assembly rather than the hosting process's
            // config, which during installation belongs to the install tool.
            var configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetAssembly(typeof(SynchronizationServiceInstaller)).Location);

            this.serviceInstaller = new ServiceInstaller();
            this.serviceProcessInstaller = new ServiceProcessInstaller();

            this.serviceInstaller.ServiceName = configuration.AppSettings.Settings["ServiceName"]?.Value ?? DefaultServiceName;
            this.serviceInstaller.DisplayName = "DalviVio Directory Sync (" + this.serviceInstaller.ServiceName + ")";
            this.serviceInstaller.Description = "DalviVio Directory Synchronization Service";
            this.serviceInstaller.StartType = ServiceStartMode.Automatic;

            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            this.Installers.Add(this.serviceInstaller);
            this.Installers.Add(this.serviceProcessInstaller);

            // The source is removed and then created again so that it ends up registered in the
            // Application log under the current service name.
            if (System.Diagnostics.EventLog.SourceExists(this.serviceInstaller.ServiceName))
            {
                System.Diagnostics.EventLog.DeleteEventSource(this.serviceInstaller.ServiceName);
            }

            if (!System.Diagnostics.EventLog.SourceExists(this.serviceInstaller.ServiceName))
            {
                System.Diagnostics.EventLog.CreateEventSource(this.serviceInstaller.ServiceName, "Application");
            }
        }

        /// <summary>
        /// Base cleanup runs first. The two installer fields are disposed only on an explicit
        /// Dispose call, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            this.serviceInstaller.Dispose();
            this.serviceProcessInstaller.Dispose();
        }
    }
}
