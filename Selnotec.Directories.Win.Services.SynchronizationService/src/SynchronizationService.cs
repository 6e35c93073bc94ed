/*
 * Runs synchronization passes as a Windows service on a timer. The first pass starts 3 seconds
 * after the service starts, and each later pass starts 30 seconds after the previous one finishes.
 * Failures are written to the Application event log through the public static AddEventLogEntry.
 */
using Selnotec.Directories.Win.Services.SynchronizationService;

using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;

namespace Selnotec.Directories.Win.Services.SynchronizationService
{
    public class SynchronizationService : ServiceBase
    {
        /// <summary>
        /// Intervals are in milliseconds, as System.Timers.Timer expects.
        /// </summary>
        private const double FirstTimerInterval = 3000;
        private const double DefaultTimerInterval = 30000;
        /// <summary>
        /// Upper bound on logged message length: a 40000-character message keeps only its first
        /// 32667 characters.
        /// </summary>
        private const int MaxLogEntryLength = 32667;

        /// <summary>
        /// Numeric event ids written with log entries; this class writes only
        /// SynchronizationUnexpectedError.
        /// </summary>
        public enum EventLogIdentifier
        {
            SynchronizationSuccess = 1,
            SynchronizationError = 10,
            SynchronizationUnexpectedError = 11
        }

        private readonly Timer synchronizationTimer;

        public SynchronizationService(string serviceName)
        {
            this.CanPauseAndContinue = false;
            this.ServiceName = serviceName;

            this.synchronizationTimer = new Timer();
        }

        protected override void OnStart(string[] args)
        {
            this.synchronizationTimer.Interval = FirstTimerInterval;
            // Every tick passes the 30-second interval, so after the first pass the timer never
            // returns to 3 seconds.
            this.synchronizationTimer.Elapsed += (sender, eventArgs) => this.Synchronize(DefaultTimerInterval);
            this.synchronizationTimer.Start();
        }

        protected override void OnStop()
        {
            this.synchronizationTimer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.synchronizationTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stopping first keeps passes from overlapping when a run outlasts the interval. The
        /// finally block restarts the timer with the new interval whether the pass succeeded or
        /// threw.
        /// </summary>
        private void Synchronize(double interval)
        {
            this.synchronizationTimer.Stop();

            try
            {
                Synchronization.LaunchScheduledSynchronization(this.ServiceName, System.Configuration.ConfigurationManager.AppSettings["WebConfigPath"]);
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed so the service keeps running and tries
                // again on the next tick.
                AddEventLogEntry(this.ServiceName, $"Directory synchronization error: {exception.Message}", EventLogEntryType.Error, (int)EventLogIdentifier.SynchronizationUnexpectedError);
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();

                this.synchronizationTimer.Interval = interval;
                this.synchronizationTimer.Start();
            }
        }

        public static void AddEventLogEntry(string serviceName, string message, EventLogEntryType logType, int eventId)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentException("The message cannot be null or empty.", nameof(message));
            }

            message = message.Length > MaxLogEntryLength ? message.Substring(0, MaxLogEntryLength) : message;

            try
            {
                new EventLog { Log = "Application", Source = serviceName }.WriteEntry(message, logType, eventId);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                // A full log is recognised by exact comparison of the exception message text. Any
                // other Win32Exception is swallowed without logging, and other exception types
                // propagate.
                if (exception.Message == "The event log file is full")
                {
                    try
                    {
                        // The fallback notice goes to the System log with event id 5, and a
                        // failure there is ignored.
                        new EventLog { Log = "System", Source = serviceName }.WriteEntry("The service " + serviceName + " tried to log into the application log when it was full. Please empty the application log and make sure the service " + serviceName + " is running.", EventLogEntryType.Error, 5);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
