/*
 * Runs the engine's periodic work as a Windows service. OnStart reads the settings once, then
 * starts seven System.Timers timers. Each timer hands its own list of WorkflowOperations.Operation
 * values to a shared runner method; one timer runs the temporary files cleanup instead. Four of
 * the timers fire first after three seconds, then stop themselves during each run and restart with
 * their configured interval, so the next run is scheduled only after the current one finishes. The
 * other three tick at a fixed interval from the start. Errors returned by the operations and
 * exceptions that escape them both go to the Windows Application event log under distinct event
 * IDs, through AddErrorsToEventLog and AddEventLogEntry.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Timers;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Win.Services.EngineService.RemoteApproval;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    public class EngineService : ServiceBase
    {
        /// <summary>
        /// First delay, in milliseconds, for the four timers that reschedule themselves; after
        /// their first run the interval is replaced by their configured frequency.
        /// </summary>
        private const double FirstTimerInterval = 3000;
        private const double TemporaryFilesCleanUpTimerInterval = 600000; //10min
        /// <summary>
        /// Longest message, in characters, that AddEventLogEntry writes; longer messages are cut to
        /// this length.
        /// </summary>
        private const int MaxLogEntryLength = 32667;
        /// <summary>
        /// Cap on the number of individual errors detailed in one event log entry; the header still
        /// reports the total count.
        /// </summary>
        private const int MaxErrorMessagesInLogEntry = 10;

        /// <summary>
        /// Event IDs written with each entry: the ...Error IDs mark errors returned by an
        /// operations run, the ...UnexpectedError IDs mark exceptions thrown out of the run itself.
        /// </summary>
        private enum EventLogIdentifier
        {
            WorkflowOperationError = 10,
            WorkflowOperationUnexpectedError = 11,
            TemporaryFilesOperationError = 20,
            TemporaryFilesOperationUnexpectedError = 21
        }

        /// <summary>
        /// Each timer below is created in the constructor, wired and started in OnStart, stopped in
        /// OnStop and disposed in Dispose.
        /// </summary>
        private readonly Timer workflowNotificationTimer;
        private readonly Timer workflowCancellationTimer;
        private readonly Timer workflowSynchroActionTimer;
        private readonly Timer workflowScheduledSystemActionTimer;
        private readonly Timer workflowTimeoutSystemActionTimer;
        private readonly Timer workflowCleanUpTimer;
        private readonly Timer temporaryFilesCleanUpTimer;
        /// <summary>
        /// Created and started at the end of OnStart with the same settings object the timers use;
        /// OnStop clears the reference.
        /// </summary>
        private RemoteApprovalController remoteApproval;

        /// <summary>
        /// Operations run by the notification timer; WorkflowOperations.ExecuteOperations runs them
        /// in its own fixed order, not in list order.
        /// </summary>
        private readonly List<WorkflowOperations.Operation> notificationOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.SendOverdueActionsNotifications,
                                                                                        WorkflowOperations.Operation.SendOverdueActionsAdditionalNotifications,
                                                                                        WorkflowOperations.Operation.SendPriorOverdueActionsNotifications
                                                                                    };

        /// <summary>
        /// Run by the cancellation timer, which reschedules itself after each run.
        /// </summary>
        private readonly List<WorkflowOperations.Operation> cancellationOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.CancelOverdueActionsWithException,
                                                                                        WorkflowOperations.Operation.CancelOverdueActionAssignments
                                                                                    };

        /// <summary>
        /// Run by the synchronization timer on a fixed interval.
        /// </summary>
        private readonly List<WorkflowOperations.Operation> synchroActionOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.CompleteSynchronizationActionsWithTimeLimit
                                                                                    };

        private readonly List<WorkflowOperations.Operation> scheduledSystemActionOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.RunScheduledSystemActions
                                                                                    };

        private readonly List<WorkflowOperations.Operation> timeoutSystemActionOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.CancelSystemActionsInTimeoutWithException
                                                                                    };

        /// <summary>
        /// Run by the cleanup timer, which reschedules itself like the notification and
        /// cancellation timers.
        /// </summary>
        private readonly List<WorkflowOperations.Operation> cleanUpOperations = new List<WorkflowOperations.Operation>
                                                                                    {
                                                                                        WorkflowOperations.Operation.DeleteInactiveDelegations,
                                                                                        WorkflowOperations.Operation.DeleteGhostRequests
                                                                                    };

        /// <summary>
        /// Only creates the timers; intervals and handlers are set in OnStart, so nothing runs
        /// until the service manager starts the service.
        /// </summary>
        public EngineService(string serviceName)
        {
            CanPauseAndContinue = false;
            ServiceName = serviceName;
            workflowNotificationTimer = new Timer();
            workflowCancellationTimer = new Timer();
            workflowSynchroActionTimer = new Timer();
            workflowScheduledSystemActionTimer = new Timer();
            workflowTimeoutSystemActionTimer = new Timer();
            workflowCleanUpTimer = new Timer();
            temporaryFilesCleanUpTimer = new Timer();
        }

        /// <summary>
        /// The settings are read once here and captured by every handler, so a changed frequency in
        /// the web.config takes effect only after a restart. Each run still reloads its operational
        /// settings from the WebConfigPath app setting. If GetSettings throws, the exception leaves
        /// OnStart before any timer is started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Settings settings = GetSettings();

            // Fires once after three seconds. The handler passes true, so
            // ExecuteWorkflowOperations stops this timer, runs, then sets the interval to the
            // notification frequency and restarts it. With a frequency of 60000, the next run
            // begins one minute after the previous one ends.
            workflowNotificationTimer.Interval = FirstTimerInterval;
            workflowNotificationTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceNotificationFrequency, (Timer)sender,
                    notificationOperations, true);
            };
            workflowNotificationTimer.Start();

            workflowCancellationTimer.Interval = FirstTimerInterval;
            workflowCancellationTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceCancellationFrequency, (Timer)sender,
                    cancellationOperations, true);
            };
            workflowCancellationTimer.Start();

            // This timer and the next two start directly with their configured frequency and are
            // never stopped by their handler. With the default AutoReset of System.Timers.Timer
            // they keep ticking while a run is in progress, so a slow run can overlap the next
            // one.
            workflowSynchroActionTimer.Interval = settings.EngineServiceSynchroActionFrequency;
            workflowSynchroActionTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceSynchroActionFrequency, (Timer)sender,
                    synchroActionOperations);
            };
            workflowSynchroActionTimer.Start();

            workflowScheduledSystemActionTimer.Interval = settings.EngineServiceScheduledSystemActionFrequency;
            workflowScheduledSystemActionTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceScheduledSystemActionFrequency, (Timer)sender,
                    scheduledSystemActionOperations);
            };
            workflowScheduledSystemActionTimer.Start();

            workflowTimeoutSystemActionTimer.Interval = settings.EngineServiceTimeoutSystemActionFrequency;
            workflowTimeoutSystemActionTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceTimeoutSystemActionFrequency, (Timer)sender,
                    timeoutSystemActionOperations);
            };
            workflowTimeoutSystemActionTimer.Start();

            // Reschedules itself like the notification timer, using the cleanup frequency.
            workflowCleanUpTimer.Interval = FirstTimerInterval;
            workflowCleanUpTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteWorkflowOperations(settings.EngineServiceCleanupFrequency, (Timer)sender, cleanUpOperations,
                    true);
            };
            workflowCleanUpTimer.Start();

            // Fires after three seconds, then every ten minutes measured from the end of each run.
            // ExecuteTemporaryFilesOperations stops and restarts this field directly rather than
            // the sender.
            temporaryFilesCleanUpTimer.Interval = FirstTimerInterval;
            temporaryFilesCleanUpTimer.Elapsed += (sender, eventArgs) =>
            {
                ExecuteTemporaryFilesOperations(TemporaryFilesCleanUpTimerInterval);
            };
            temporaryFilesCleanUpTimer.Start();

            // Started after all timers, with the settings object read above.
            remoteApproval = new RemoteApprovalController(settings);
            remoteApproval.Start();
        }

        /// <summary>
        /// Stop does not wait for a handler already running on a timer thread.
        /// </summary>
        protected override void OnStop()
        {
            workflowNotificationTimer.Stop();
            workflowCancellationTimer.Stop();
            workflowSynchroActionTimer.Stop();
            workflowScheduledSystemActionTimer.Stop();
            workflowTimeoutSystemActionTimer.Stop();
            workflowCleanUpTimer.Stop();
            temporaryFilesCleanUpTimer.Stop();

            remoteApproval = null;
        }

        /// <summary>
        /// Releases the seven timers on explicit disposal before the base ServiceBase cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                workflowNotificationTimer?.Dispose();
                workflowCancellationTimer?.Dispose();
                workflowSynchroActionTimer?.Dispose();
                workflowScheduledSystemActionTimer?.Dispose();
                workflowTimeoutSystemActionTimer?.Dispose();
                workflowCleanUpTimer?.Dispose();
                temporaryFilesCleanUpTimer?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Validates the WebConfigPath app setting before building Settings from it. An empty or
        /// missing value, a path that is not an existing file, and any exception from the Settings
        /// constructor all become a ConfigurationErrorsException; the last one carries only the
        /// inner message.
        /// </summary>
        private static Settings GetSettings()
        {
            var webConfigPath = ConfigurationManager.AppSettings["WebConfigPath"];

            if (string.IsNullOrEmpty(webConfigPath))
                throw new ConfigurationErrorsException(
                    "The web.config path in the app.config of the DalviVio Engine is empty.");
            if (!File.Exists(webConfigPath))
                throw new ConfigurationErrorsException("The web.config path doesn't exist.");

            Settings settings;
            try
            {
                settings = new Settings(webConfigPath);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException(
                    "The engine settings initialization failed with the error: " + ex.Message);
            }

            return settings;
        }

        /// <summary>
        /// Shared runner for the workflow timers. With isStopTimer true, the timer is stopped first
        /// and, in finally, given the new interval and restarted whatever the outcome, so a failing
        /// run still schedules the next one. The WebConfigPath app setting is read again on each
        /// run. Errors returned by the operations are logged under WorkflowOperationError. An
        /// exception thrown out of ExecuteOperations, such as a failed Settings load or an unknown
        /// impersonation user, is logged under WorkflowOperationUnexpectedError instead.
        /// </summary>
        private void ExecuteWorkflowOperations(double interval, Timer timer,
            List<WorkflowOperations.Operation> operations = null, bool isStopTimer = false)
        {
            if (isStopTimer)
                timer.Stop();

            try
            {
                AddErrorsToEventLog(
                    WorkflowOperations.ExecuteOperations(ConfigurationManager.AppSettings["WebConfigPath"], operations),
                    (int) EventLogIdentifier.WorkflowOperationError, "Workflow operations");
            }
            catch (Exception ex)
            {
                AddEventLogEntry(ServiceName, "Workflow operation error: " + ex.Message,
                    EventLogEntryType.Error, (int) EventLogIdentifier.WorkflowOperationUnexpectedError);
            }
            finally
            {
                // A full collection and a wait for pending finalizers run after every operations
                // run, before the timer is restarted.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (isStopTimer)
                {
                    timer.Interval = interval;
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Follows the same stop, run, log and restart cycle as ExecuteWorkflowOperations, but
        /// always acts on temporaryFilesCleanUpTimer and uses the temporary files event IDs.
        /// </summary>
        private void ExecuteTemporaryFilesOperations(double interval)
        {
            temporaryFilesCleanUpTimer.Stop();

            try
            {
                AddErrorsToEventLog(
                    TemporaryFilesOperations.ExecuteOperations(ConfigurationManager.AppSettings["WebConfigPath"]),
                    (int) EventLogIdentifier.TemporaryFilesOperationError, "Temporary files operations");
            }
            catch (Exception ex)
            {
                AddEventLogEntry(ServiceName, "Temporary files operation error: " + ex.Message,
                    EventLogEntryType.Error, (int) EventLogIdentifier.TemporaryFilesOperationUnexpectedError);
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();

                temporaryFilesCleanUpTimer.Interval = interval;
                temporaryFilesCleanUpTimer.Start();
            }
        }

        /// <summary>
        /// Writes under the service name as event source, which the installer registers on the
        /// Application log. An empty message throws before anything is written, so callers always
        /// prefix their text.
        /// </summary>
        private static void AddEventLogEntry(string serviceName, string message, EventLogEntryType logType,
            int eventId)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentException("The message cannot be null or empty.", "message");
            }

            // For example, a 40000-character message is written as its first 32667 characters.
            message = message.Length > MaxLogEntryLength ? message.Substring(0, MaxLogEntryLength) : message;

            try
            {
                // Only a Win32Exception is caught below; any other exception from writing
                // propagates to the caller.
                var log = new EventLog {Log = "Application", Source = serviceName};
                log.WriteEntry(message, logType, eventId);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                //If the application log is full, move this to the system log.
                if (ex.Message == "The event log file is full")
                {
                    // Only a Win32Exception whose message matches that exact text triggers the
                    // fallback; any other Win32Exception is dropped silently, and so is a failure
                    // of the fallback write.
                    try
                    {
                        var log = new EventLog {Log = "System", Source = serviceName};
                        // Writes a fixed notice with event ID 5 instead of the original message,
                        // which is not written anywhere.
                        log.WriteEntry(
                            "The service " + serviceName +
                            " tried to log into the application log when it was full. Please empty the application log and make sure the service " +
                            serviceName + " is running.", EventLogEntryType.Error, 5);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds one entry for a whole run, and a null or empty list writes nothing. With 12
        /// errors, the header reads that the subject completed with 12 error(s), followed by a
        /// First 10 errors line and the first ten errors. With 3 errors, only the header and the
        /// three errors appear.
        /// </summary>
        private void AddErrorsToEventLog(List<KeyValuePair<string, Exception>> errors, int eventId, string subject)
        {
            if (errors == null || errors.Count == 0)
            {
                return;
            }

            string logMessage = string.Format("{0} completed with {1} error(s).", subject, errors.Count);
            if (errors.Count > MaxErrorMessagesInLogEntry)
            {
                logMessage += string.Format("{0}First {1} errors:", Environment.NewLine,
                    MaxErrorMessagesInLogEntry);
            }

            int i = 1;
            foreach (var e in errors)
            {
                if (i > MaxErrorMessagesInLogEntry)
                {
                    break;
                }

                // Each error adds its key, message and stack trace, plus the inner exception's
                // stack trace when one exists; AddEventLogEntry then cuts the combined text if it
                // passes the length limit.
                logMessage += Environment.NewLine + e.Key + ": " + e.Value.Message + Environment.NewLine
                              + "StackTrace: " + e.Value.StackTrace +
                              (e.Value.InnerException != null
                                  ? Environment.NewLine + "InnerException.StackTrace: " +
                                    e.Value.InnerException.StackTrace
                                  : "");
                i++;
            }

            AddEventLogEntry(ServiceName, logMessage, EventLogEntryType.Error, eventId);
        }
    }
}
