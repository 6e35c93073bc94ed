/*
 * Entry point with two modes. Started without arguments, it hands an EngineService to the service
 * control manager. With any argument, it runs every workflow operation and the temporary files
 * cleanup once in the console and reports errors through the process exit code. Both modes take
 * the service name and the default web.config path from the app settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceProcess;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    static class Program
    {
        private static string serviceName = "DalviVioEngineService";

        public static void Main(string[] args)
        {
            // An empty or missing ServiceName setting keeps the default, which matches the
            // installer's default name.
            serviceName = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ServiceName"])
                ? ConfigurationManager.AppSettings["ServiceName"] : serviceName;

            // Any argument at all selects console mode; /c is accepted but not required, and
            // unrecognized arguments are ignored.
            if (args == null || args.Length == 0)
            {
                //Run From Service Manager
                ServiceBase.Run(new ServiceBase[] { new EngineService(serviceName) });
                return;
            }

            //Run From Console
            MainInConsoleMode(args);
        }

        /// <summary>
        /// Parses switches in order. Help prints usage and returns without running anything. A /p
        /// or /path switch without a colon, or one naming a file that does not exist, sets exit
        /// code 1 and returns. A later /p replaces an earlier one.
        /// </summary>
        private static void MainInConsoleMode(IEnumerable<string> args)
        {
            string webConfigFilePath = null;
            foreach (string arg in args)
            {
                // Switches are matched in lowercase; the path taken from /p keeps its case, since
                // file paths are case-sensitive on Linux.
                string argLower = arg.ToLower();
                if (argLower == "/c" || argLower == "/console")
                {
                    continue;
                }

                if (argLower == "/h" || argLower == "/help" || argLower == "/?")
                {
                    Console.WriteLine(
                        "To execute in console mode, the /c or /console parameter must be specified.");
                    Console.WriteLine("---------------------------------------------------------------------------" +
                                      Environment.NewLine);
                    Console.WriteLine("The following parameters are optional for the console execution:");
                    Console.WriteLine("/p:location or /path:location    Location of the web.config file.");
                    Console.WriteLine("/h or /help or /?                Show this help.");
                    return;
                }

                // Any switch beginning with /p matches here, so the first test already covers
                // /path.
                if (argLower.StartsWith("/p") || argLower.StartsWith("/path"))
                {
                    if (!argLower.Contains(":"))
                    {
                        Console.WriteLine(
                            "The \"/p\" parameter must be followed by the \":\" character and the path of the web.config to use.");
                        Environment.ExitCode = 1;
                        return;
                    }

                    // Only the text after the first ':' is used. For "/p:C:\site\web.config" that
                    // gives "C:\site\web.config".
                    webConfigFilePath = arg.Substring(arg.IndexOf(":", StringComparison.Ordinal) + 1);
                    if (!File.Exists(webConfigFilePath))
                    {
                        Console.WriteLine("The web.config path specified is not valid.");
                        Environment.ExitCode = 1;
                        return;
                    }
                }
            }

            Console.WriteLine("Engine service started in console mode.");

            // Without /p, the WebConfigPath app setting is used as given; its existence is not
            // checked here, so a bad value surfaces as an error from the operations themselves.
            if (String.IsNullOrEmpty(webConfigFilePath))
            {
                webConfigFilePath = ConfigurationManager.AppSettings["WebConfigPath"];
                Console.WriteLine("The web.config path is " + webConfigFilePath);
            }

            // Both runs always happen in this order, each with its own error reporting, so a
            // failure in the first does not skip the second.
            ExecuteOperationsInConsoleMode(webConfigFilePath, typeof(WorkflowOperations));
            ExecuteOperationsInConsoleMode(webConfigFilePath, typeof(TemporaryFilesOperations));
        }

        /// <summary>
        /// Any type other than WorkflowOperations is treated as the temporary files operations. The
        /// workflow call passes no operation list, so all workflow operations run. Returned errors
        /// are printed numbered from 1 and set exit code 1. Any exception also sets exit code 1 and
        /// is reported with only its message.
        /// </summary>
        private static void ExecuteOperationsInConsoleMode(string webConfigFilePath, Type operationsType)
        {
            string operationType = string.Empty;
            try
            {
                operationType = operationsType == typeof(WorkflowOperations) ? "Workflow operations" : "Temporary files operations";
                Console.WriteLine("Start " + operationType + ".");
                var errors = operationsType == typeof(WorkflowOperations)
                    ? WorkflowOperations.ExecuteOperations(webConfigFilePath)
                    : TemporaryFilesOperations.ExecuteOperations(webConfigFilePath);

                if (errors.Count == 0)
                    Console.WriteLine(operationType + " completed with success.");
                else
                {
                    Console.WriteLine($"{operationType} completed with {errors.Count} error(s):");

                    int i = 0;
                    foreach (var error in errors)
                        Console.WriteLine($"({++i}) {error.Key}: {error.Value.Message}");

                    Environment.ExitCode = 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(operationType + " unexpected error: " + ex.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
