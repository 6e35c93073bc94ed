/*
 * Appends one-line entries to a log file named for the current UTC date when the configured level
 * allows them, retrying a failed write before raising an error.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Selnotec.My.Logs;

namespace Selnotec.Workflow.Applications.SendHttpPost
{
    internal class LogHelper
    {
        private string logFilesPath;
        private int logLevel;

        public LogHelper(string logFilesPath, int logLevel)
        {
            this.logFilesPath = logFilesPath;
            this.logLevel = logLevel;
        }

        public void WriteLog(string newLogEntry, int logEntryLevel)
        {
            var logFile = string.Empty;
            var now = DateTime.Now.ToUniversalTime();
            var numOfTries = 0;

            // Level 0 turns logging off; with level 1 an entry of level 1 is written and one of
            // level 2 is dropped.
            if (logLevel > 0 && logLevel >= logEntryLevel)
            {
                try
                {
                    now = DateTime.Now.ToUniversalTime();
                    // Named yyyy-MM-dd.log from the UTC date, so a new file starts each UTC day.
                    logFile = logFilesPath + "\\" + string.Format("{0}-{1}-{2}.log", now.Year.ToString("D4"),
                                  now.Month.ToString("D2"), now.Day.ToString("D2"));
                    if (!File.Exists(logFile)) {
                        // Closing at once frees the handle for the write below.
                        File.CreateText(logFile).Close();
                    }
                } catch(Exception ex)
                {
                    throw new Exception("SendHttpPost Error: Error while opening log file: "+ex.Message);
                }

                while (numOfTries < 10)
                {
                    try
                    {
                        // Line breaks are removed to keep the entry on one line. A failed write is
                        // retried after 10 ms, and the tenth failure throws.
                        LogsHelper.LogFile.WriteLogEntry(logFile, " " + Regex.Replace(newLogEntry,"\n|\r",string.Empty));
                        break;
                    }
                    catch (Exception ex)
                    {
                        //retry 
                        numOfTries++;
                        Thread.Sleep(10);
                        if (numOfTries == 10) throw new Exception("SendHttpPost Error: Error while opening log file: " + ex.Message);
                        continue;
                    }
                }
            }
        }
    }
}
