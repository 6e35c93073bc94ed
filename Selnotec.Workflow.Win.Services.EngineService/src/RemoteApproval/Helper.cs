/*
 * Writes UTC-dated log files under an application root and sends form-encoded strings by HTTP
 * POST. The three shorter WriteLog overloads fill in a minLogLevel of 0 and/or a null exception
 * and hand off to the five-argument overload. That overload opens or creates the day's file, picks
 * the text for the requested level, writes it if non-blank, and closes the file. PostString writes
 * a UTF-8 request body and returns the response text, or null when the request or response is not
 * an HttpWeb type.
 */
using System;
using System.Text;
using System.IO;
using EASendMail;
using DalviVio.My;
using System.Net;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    public class Helper
    {


      /// <summary>
      /// Concatenated straight onto appRootPath with no separator added, so the folder path is
      /// appRootPath followed by this text.
      /// </summary>
      private const string LogFileFolder = @"\LogFiles\RemoteApproval";

      /// <summary>
      /// The 'Z' is a literal, which matches because every value formatted with this pattern comes
      /// from DateTime.UtcNow.
      /// </summary>
      private const string Iso8601Pattern = "yyyy-MM-dd'T'HH:mm:ss'Z'";

      /// <summary>
      /// Writes a message with no exception and no level filter.
      /// </summary>
      public static void WriteLog(string appRootPath, string customMsg, Int32 logTraceLevel)
      {
         WriteLog(appRootPath, customMsg, logTraceLevel, 0, null);
      }

      /// <summary>
      /// Writes a message with no exception when minLogLevel passes the filter.
      /// </summary>
      public static void WriteLog(string appRootPath, string customMsg, Int32 logTraceLevel, Int32 minLogLevel)
      {
         WriteLog(appRootPath, customMsg, logTraceLevel, minLogLevel, null);
      }

      public static void WriteLog(string appRootPath, string customMsg, Int32 logTraceLevel, Exception exception)
      {
         // when no filter specified, call the method that accepts the filter parameter but set it to 0
         WriteLog(appRootPath, customMsg, logTraceLevel, 0, exception);
      }

      /// <summary>
      /// Writes to LOG file based on error levels. ERROR - 1. WARNING - 2. INFO - 3. DEBUG - 4 
      /// </summary>
      /// <param name="customMsg"></param>
      /// <param name="logTraceLevel"></param>
      public static void WriteLog(string appRootPath, string customMsg, Int32 logTraceLevel, Int32 minLogLevel, Exception exception)
      {
         string output = "";
         string exceptionMsg = string.Empty;
         string logDate = DateTime.UtcNow.ToString(Iso8601Pattern);

        #region Create Directory

        Directory.CreateDirectory(appRootPath + LogFileFolder);

        System.DateTime currentDT = System.DateTime.UtcNow;

        // One file per UTC day, with the year padded to four digits and the month and day to two,
        // so month 3 day 5 ends the name with "-03-05.log".
        string writePath = string.Format("{0}{1}\\{2:D4}-{3:D2}-{4:D2}.log",
          appRootPath,
          LogFileFolder,
          currentDT.Year,
          currentDT.Month,
          currentDT.Day);

        // The file is opened before the level filter, so a call that is filtered out still creates
        // the day's file, empty if nothing else was written.
        StreamWriter logFile = File.Exists(writePath) ? File.AppendText(writePath) : File.CreateText(writePath);

        #endregion

        // Set minLogLevel = 0 to log all events
        if ((minLogLevel == 0) || (minLogLevel <= logTraceLevel))
         {

            // Reached only when minLogLevel is 0 or not above logTraceLevel; for example
            // minLogLevel 3 admits levels 3 and 4 and skips 1 and 2.
            try
            {
               string errorOutput;
               string exceptionOutput = "";
               string warningOutput;
               string infoOutput;

               // The fallbacks apply only when customMsg is exactly empty; a null customMsg takes
               // the last branch.
               if ((customMsg == string.Empty) && exception != null)
               {
                  errorOutput = exception.Message;
               }
               else if ((customMsg == string.Empty) && (exception == null))
               {
                  errorOutput = "An unhandled error occurred.";
               }
               else
               {
                  errorOutput = customMsg + ";    " + Environment.NewLine + Environment.NewLine;
               }



               if (exception != null)
               {
                  exceptionMsg = exception.Message;
                  exceptionOutput = exceptionMsg + ";   " + Environment.NewLine + Environment.NewLine;
                  warningOutput = customMsg + Environment.NewLine + exceptionMsg + ";   " + Environment.NewLine + Environment.NewLine;
                  infoOutput = customMsg + Environment.NewLine + exceptionMsg + ";    " + exception.StackTrace + ";    " + exception.Source + ";    " + Environment.NewLine + Environment.NewLine;
               }
               else
               {
                  warningOutput = customMsg + ";    " + Environment.NewLine + Environment.NewLine;
                  infoOutput = customMsg + ";    " + Environment.NewLine + Environment.NewLine;
               }

               // Level 1 writes the error text, 2 only the exception message (empty when there is
               // no exception), 3 the message plus the exception message, and 4 adds the stack
               // trace and source. Level 0 and any unlisted value leave output empty.
               switch (logTraceLevel)
               {
                  case 1:
                     {
                        output = errorOutput;
                        break;
                     }
                  case 2:
                     {
                        output = exceptionOutput;
                        break;
                     }
                  case 3:
                     {
                        output = warningOutput;
                        break;
                     }
                  case 4:
                     {
                        output = infoOutput;
                        break;
                     }
                  case 0:
                     {
                        break;
                     }

               }

                // Whitespace-only output is dropped, so level 2 without an exception writes
                // nothing.
                if (!(string.IsNullOrEmpty(output.Trim())))
                {
                    logFile.WriteLine(Environment.NewLine + logDate + ";    " + output);
                }
            }
            catch (Exception oEx)
            {
               // Failures while building the entry are recorded in the same file rather than
               // thrown to the caller.
               logFile.WriteLine(logDate + ";    " + "Log Writer error;    " + oEx.Message + Environment.NewLine + logDate + ";    " + oEx.StackTrace);
            }
         }

         logFile.Close();

      }

        public static String PostString(string uri, string requestData)
        {
            // The as cast yields null when the URI scheme produces a request that is not an
            // HttpWebRequest.
            var httpRequest = WebRequest.Create(uri) as HttpWebRequest;

            if (httpRequest == null)
            {
                return null;
            }

            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";

            using (var stream = httpRequest.GetRequestStream())
            {
                // The body is sent exactly as given, so encoding form keys and values to match the
                // declared content type is left to the caller.
                var byteData = Encoding.UTF8.GetBytes(requestData);
                stream.Write(byteData, 0, byteData.Length);
                stream.Close();
            }

            // GetResponse throws a WebException for error status codes, so this null check covers
            // only a non-HTTP response type.
            var httpResponse = httpRequest.GetResponse() as HttpWebResponse;

            if (httpResponse == null)
            {
                return null;
            }

            using (var reader = new StreamReader(httpResponse.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }


    }
}
