using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Globalization;
using Selnotec.My.Logs;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace Selnotec.Workflow.Engine
{
    public partial class NotificationsManager
    {
        /// <summary>
        /// Gets the identifier for the process data that represents the request text
        /// and the value of the current request text.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <param name="relevantDataId">The relevant data identifier to read.</param>
        /// <returns>The request text processs data value.</returns>
        /// <exception cref="InvalidOperationException">The request data does not exist.</exception>
        private DataRow GetRequestTextDataValue(int processInstanceId, int relevantDataId)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetRequestTextDataValue), new() {
                new KeyValuePair<string, object>(nameof(processInstanceId), (processInstanceId)),
                new KeyValuePair<string, object>(nameof(relevantDataId), (relevantDataId))
            });
            traceMethod.TraceEnter();
            const string DataSQLQuery = "SELECT PIR.ID_DATASET,R.ID_DATATYPE,DSV.VALUE_TEXT " +
                " FROM WFPROCESS_INST_RELDATA PIR,WFDATASET_VALUE DSV,WFRELDATA R " +
                " WHERE PIR.ID_DATASET=DSV.ID_DATASET " +
                "   AND PIR.ID_RELDATA=R.ID_RELDATA " +
                "   AND DSV.NUM_VALUE=1 " +
                "   AND PIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                "   AND PIR.ID_RELDATA=@ID_RELDATA";

            var dataParameters = new System.Collections.Hashtable() {
                { "@ID_PROCESS_INST", processInstanceId },
                { "@ID_RELDATA", relevantDataId }
            };
            DataSet dsData = myDataAccess.ExecuteQuery(DataSQLQuery, dataParameters, "DATA");

            // If the data are null or incomplete, we throw an exception.
            if (dsData.Tables[0].Rows.Count == 0)
            {
                dsData.Dispose();
                var ex = new InvalidOperationException("The request data does not exist.");
                traceMethod.TraceThrow(ex);
                throw ex;
            }

            DataRow result = dsData.Tables[0].Rows[0];
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Retrieves the request with its requester.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <returns>Returns the row of the request with its requester.</returns>
        /// <exception cref="InvalidOperationException">The request does not exist.</exception>
        private DataRow GetRequestWithRequester(int processInstanceId)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetRequestWithRequester),
                                               new() { new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId) });
            traceMethod.TraceEnter();
            string processQuery = "SELECT PI.NAME,PI.DESCRIPTION,"
                                + "PI.ID_USER_REQUESTER,"
                                + "P.ID_PROCESS,"
                                + "P.NOTIFY_COMPLETE,"
                                + "PP.ID_PARTICIPANT,"
                                + "P.NAME AS PROCESS_NAME"
                                + "   FROM WFPROCESS_INST PI,WFPROCESS P,WFPROCESS_PARTICIPANT PP"
                                + "   WHERE PI.ID_PROCESS=P.ID_PROCESS"
                                + "       AND PI.ID_PROCESS_INST=@ID_PROCESS_INST"
                                + "       AND PP.ID_PARTICIPANT_ROLE='REQUESTER'"
                                + "       AND P.ID_PROCESS=PP.ID_PROCESS";
            var processParameters = new System.Collections.Hashtable() { { "@ID_PROCESS_INST", processInstanceId } };
            DataSet dsProcess = myDataAccess.ExecuteQuery(processQuery, processParameters, "WFPROCESS_INST");
            // The query joins the process participants with the REQUESTER role, so a process with
            // no requester participant is reported as a missing request. If there are several
            // requester participants, only the first row is returned.
            if (dsProcess.Tables[0].Rows.Count == 0)
            {
                dsProcess.Dispose();
                var ex = new InvalidOperationException("The request does not exist.");
                traceMethod.TraceThrow(ex);
                throw ex;
            }

            DataRow result = dsProcess.Tables[0].Rows[0];
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Gets the notification language for a user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>The notification language.</returns>
        private string GetUserLanguage(WorkflowUserIdentity user)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetUserLanguage), new() {
                new KeyValuePair<string, object>(nameof(user), user)});
            traceMethod.TraceEnter();
            // A portal-wide language overrides every user's own language.
            if (!string.IsNullOrEmpty(settings.PortalUniqueLanguage))
            {
                traceMethod.TraceReturnValue(settings.PortalUniqueLanguage);
                return settings.PortalUniqueLanguage;
            }

            // An empty user language falls back to the engine default notification language.
            string result = !string.IsNullOrEmpty(user.Language) ? user.Language : settings.EngineNotificationDefaultLanguage;
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Writes a log a file.
        /// </summary>
        /// <param name="folderPath">The file path.</param>
        /// <param name="message">The message to write.</param>
        private static void WriteLog(string folderPath, string message)
        {
            // The file name is the current UTC date, so there is one file per UTC day. For
            // example, "2024-03-05.log" is the name for any time that day in UTC, which can differ
            // from the local day.
            string logFileName = string.Format("{0:yyyy-MM-dd}.log", DateTime.UtcNow);
            LogsHelper.LogFile.WriteLogEntry($"{folderPath}\\{logFileName}", message, true);
        }

        /// <summary>
        /// Writes a email notification log.
        /// </summary>
        /// <param name="logLevel">The log level (info or error).</param>
        /// <param name="notificationType">The notification type.</param>
        /// <param name="senderEmail">The sender email.</param>
        /// <param name="senderName">The sender name.</param>
        /// <param name="recipientEmail">The recipient email.</param>
        /// <param name="recipientName">The recipient name.</param>
        /// <param name="recipientId">The recipient id.</param>
        /// <param name="delegatorId">The delegator id.</param>
        /// <param name="message">The message</param>
        /// <param name="threadIndex">The thread Index (if known).</param>
        /// <param name="exception">The exception message if an error occurred while sending the notification email.</param>
        private void WriteEmailNotificationLog(string logLevel, string notificationType, string senderEmail, string senderName,
                                               string recipientEmail, string recipientName, int? recipientId, int? delegatorId,
                                               MailMessage message, string threadIndex, Exception exception)
        {
            TraceMethod traceMethod = GetTrace(nameof(WriteEmailNotificationLog), new() {
                new KeyValuePair<string, object>(nameof(logLevel), logLevel),
                new KeyValuePair<string, object>(nameof(notificationType), notificationType),
                new KeyValuePair<string, object>(nameof(senderEmail), senderEmail),
                new KeyValuePair<string, object>(nameof(senderName), senderName),
                new KeyValuePair<string, object>(nameof(recipientEmail), recipientEmail),
                new KeyValuePair<string, object>(nameof(recipientName), recipientName),
                new KeyValuePair<string, object>(nameof(recipientId), recipientId),
                new KeyValuePair<string, object>(nameof(delegatorId), delegatorId),
                new KeyValuePair<string, object>(nameof(message), message),
                new KeyValuePair<string, object>(nameof(threadIndex), threadIndex),
                new KeyValuePair<string, object>(nameof(exception), exception)
            });
            traceMethod.TraceEnter();
            // Level 0 writes nothing. Level 1 writes only "error" entries. Any other value,
            // including 2 and above, writes every entry.
            switch (settings.EngineNotificationLogLevel)
            {
                case 0:
                    traceMethod.TraceReturn("Notification log is disabled");
                    return;
                case 1:
                    if (logLevel != "error")
                    {
                        traceMethod.TraceReturn("Notification info log is disabled");
                        return;
                    }

                    break;
            }

            // One line per email with 11 fields, each followed by ';'. The fields are not escaped,
            // so a ';' inside a name or subject shifts the columns for anyone who parses the file.
            // A null exception gives an empty last field.
            WriteLog(settings.EngineNotificationsLogFilesPath, string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};",
                                                                             logLevel,
                                                                             notificationType,
                                                                             senderEmail,
                                                                             senderName,
                                                                             recipientEmail,
                                                                             recipientName,
                                                                             recipientId,
                                                                             delegatorId,
                                                                             threadIndex,
                                                                             message.Subject,
                                                                             exception != null ? exception.Message : ""));
            traceMethod.TraceReturn();
        }

        /// <summary>
        /// Write a push notification log.
        /// </summary>
        /// <param name="logLevel">The log level (info or error).</param>
        /// <param name="notificationType">The notification type.</param>
        /// <param name="recipientName">The recipient name.</param>
        /// <param name="recipientId">The recipient id.</param>
        /// <param name="delegatorId">The delegator id.</param>
        /// <param name="title">The message title.</param>
        /// <param name="message">The message</param>
        /// <param name="exception">The exception message if an error occurred while sending the notification email.</param>
        private void WritePushNotificationLog(string logLevel, string notificationType,
                                              string recipientName, int? recipientId, int? delegatorId,
                                              string title, string message, Exception exception)
        {
            TraceMethod traceMethod = GetTrace(nameof(WritePushNotificationLog), new() {
                new KeyValuePair<string, object>(nameof(logLevel), logLevel),
                new KeyValuePair<string, object>(nameof(notificationType), notificationType),
                new KeyValuePair<string, object>(nameof(recipientName), recipientName),
                new KeyValuePair<string, object>(nameof(recipientId), recipientId),
                new KeyValuePair<string, object>(nameof(delegatorId), delegatorId),
                new KeyValuePair<string, object>(nameof(title), title),
                new KeyValuePair<string, object>(nameof(message), message),
                new KeyValuePair<string, object>(nameof(exception), exception)
            });
            traceMethod.TraceEnter();
            // Same level rules as the email log: 0 writes nothing, 1 writes only errors, any other
            // value writes everything.
            switch (settings.EngineNotificationLogLevel)
            {
                case 0:
                    traceMethod.TraceReturn("Notification log is disabled");
                    return;
                case 1:
                    if (logLevel != "error")
                    {
                        traceMethod.TraceReturn("Notification info log is disabled");
                        return;
                    }

                    break;
            }

            // One line per push notification with 8 fields, each followed by ';'.
            WriteLog(settings.EngineNotificationsLogFilesPath, string.Format("{0};{1};{2};{3};{4};{5};{6};{7};",
                                                                             logLevel,
                                                                             notificationType,
                                                                             recipientName,
                                                                             recipientId,
                                                                             delegatorId,
                                                                             title,
                                                                             message,
                                                                             exception != null ? exception.Message : ""));
            traceMethod.TraceReturn();
        }

        /// <summary>
        /// Gets the notification template path
        /// </summary>
        /// <param name="templateName">The template path.</param>
        /// <param name="language">The notification language</param>
        private string GetNotificationTemplatePath(string templateName, string language)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetNotificationTemplatePath), new() {
                new KeyValuePair<string, object>(nameof(templateName), templateName),
                new KeyValuePair<string, object>(nameof(language), language)
            });
            traceMethod.TraceEnter();
            string directory;
            // Only the part before the first '-' picks the folder, so "fr-CA" and "fr-FR" share
            // the "FR" folder. A null language falls to "EN"; an empty string does not match any
            // case and goes to the default branch.
            switch (language?.Split('-')[0])
            {
                case "fr":
                    directory = "FR";
                    break;
                case "en":
                case null:
                    directory = "EN";
                    break;
                default:
                    // For other languages the folder under the template root is tried first, then
                    // the folder of the engine default language, then "EN". The folder name keeps
                    // the case of the language code, so "de-DE" looks for a "de" folder.
                    if (Directory.Exists(settings.EngineNotificationEmailTemplatePath + "\\" + language.Split('-')[0]))
                    {
                        directory = language.Split('-')[0];
                    }
                    else if (Directory.Exists(settings.EngineNotificationEmailTemplatePath + "\\" + settings.EngineNotificationDefaultLanguage.Split('-')[0]))
                    {
                        directory = settings.EngineNotificationDefaultLanguage.Split('-')[0];
                    }
                    else
                    {
                        directory = "EN";
                    }

                    break;
            }

            // The template file is always "<root>\<folder>\<templateName>.txt", for example
            // "C:\Templates\FR\NewRequest.txt" for templateName "NewRequest" and language "fr-CA".
            // Whether the file exists is not checked here.
            string result = settings.EngineNotificationEmailTemplatePath + "\\" + directory + "\\" + templateName + ".txt";
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Gets the notification template from dataset value
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier</param>
        /// <param name="relevantDataId">The dataset identifier</param>
        /// <param name="templateContent">
        /// The content of the notification
        /// Null if the template is stored in a file
        /// </param>
        /// <param name="templatePath">
        /// The path of the file containing the notification template
        /// Null if the template is stored in a database value
        /// </param>
        private void GetNotificationTemplateFromRelevantData(int processInstanceId, int relevantDataId, out string templateContent, out string templatePath)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetNotificationTemplateFromRelevantData), new() {
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(relevantDataId), relevantDataId),
                new KeyValuePair<string, object>(nameof(templateContent), null),
                new KeyValuePair<string, object>(nameof(templatePath), null)
            });
            traceMethod.TraceEnter();
            templateContent = null;
            templatePath = null;
            string sqlQuery = "SELECT PIR.ID_DATASET,D.ID_DATATYPE,D.STOREINDB,DSV.VALUE_TEXT,DSV.VALUE_FILE_CONTENT " +
                              "FROM WFPROCESS_INST_RELDATA PIR,WFDATASET D,WFDATASET_VALUE DSV " +
                              "WHERE PIR.ID_DATASET=DSV.ID_DATASET " +
                              "  AND PIR.ID_DATASET=D.ID_DATASET " +
                              "  AND D.ID_DATASET=DSV.ID_DATASET " +
                              "  AND DSV.NUM_VALUE=1 " +
                              "  AND PIR.ID_PROCESS_INST=@ID_PROCESS_INST " +
                              "  AND PIR.ID_RELDATA=@ID_RELDATA";
            var parameters = new System.Collections.Hashtable()
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_RELDATA", Convert.ToInt32(relevantDataId) }
                };
            DataSet dataset = myDataAccess.ExecuteQuery(sqlQuery, parameters, "DATA");
            // Missing data is not an error here. Both outputs stay null and the caller has to
            // handle the case where there is no template.
            if (dataset.Tables["DATA"].Rows.Count == 0)
            {
                dataset.Dispose();
                traceMethod.TraceReturn("No process data found");
                return;
            }

            // -1 is the fallback when ID_DATASET is NULL, and it is treated as "no value".
            int datasetId = DataAccess.GetInt32FieldValue(dataset.Tables["DATA"].Rows[0], "ID_DATASET", -1);
            if (datasetId == -1)
            {
                dataset.Dispose();
                traceMethod.TraceReturn("No data value associated to the process data");
                return;
            }

            string dataType = DataAccess.GetStringFieldValue(dataset.Tables["DATA"].Rows[0], "ID_DATATYPE", string.Empty);
            if (string.IsNullOrEmpty(dataType))
            {
                dataset.Dispose();
                traceMethod.TraceReturn("No data type associated to the process data");
                return;
            }

            // A TEXT dataset holds the template itself, so its text is returned and no path is
            // set.
            if (dataType == "TEXT")
            {
                templateContent = DataAccess.GetStringFieldValue(dataset.Tables["DATA"].Rows[0], "VALUE_TEXT");
                dataset.Dispose();
                traceMethod.TraceReturn("The template content is stored in a text value");
                return;
            }

            // When STOREINDB is missing, it is read as "N", so the template is looked up in the
            // file system.
            var storeInDB = DataAccess.GetStringFieldValue(dataset.Tables["DATA"].Rows[0], "STOREINDB", "N");
            // Only a file stored in the file system gives a path. In every other case templatePath
            // stays null.
            if (storeInDB == "N")
            {
                // Get Full path from a file value stored in the file system.
                templatePath = this.WorkflowDataManager.GetWorkflowDataFilePath(datasetId, false);
                dataset.Dispose();
                traceMethod.TraceReturn("The template content is stored in a file value in the file system");
                return;
            }

            // Otherwise the file is stored in the database, get the file name and content from the table.
            if (dataset.Tables["DATA"].Rows[0]["VALUE_FILE_CONTENT"] != DBNull.Value)
            {
                // The stored bytes are decoded as UTF-8. A file in another encoding would show
                // wrong characters for non-ASCII text.
                templateContent = Encoding.UTF8.GetString((byte[])dataset.Tables["DATA"].Rows[0]["VALUE_FILE_CONTENT"]);
            }

            dataset.Dispose();
            traceMethod.TraceReturn();
        }

        /// <summary>
        /// Gets the string value from a portal data to use in the macro to replace.
        /// If textDetection is true then if the string is a URL or an email, a link
        /// will be create from the string value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="textDetection">
        /// True to enable URL or email detection and create a link
        /// from the string value.
        /// </param>
        private string GetProcessDataDisplayValue(string value, bool textDetection)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetProcessDataDisplayValue), new() {
                new KeyValuePair<string, object>(nameof(value), value),
                new KeyValuePair<string, object>(nameof(textDetection), textDetection)
            });
            traceMethod.TraceEnter();
            // Without text detection the value is returned unchanged and is not HTML-encoded.
            if (!textDetection)
            {
                traceMethod.TraceReturnValue(value);
                return value;
            }

            const string UrlRegex = @"(^[a-zA-Z]+://[\S]*$)";
            // The domain must end in a top-level part of 2 to 4 letters, so an address whose last
            // part is longer is left as plain text.
            const string MailRegex = @"(^[a-zA-Z0-9._%+-]+@(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,4}$)";
            string result;
            // The URL pattern is anchored at both ends, so only a value that is entirely one URL
            // with no whitespace becomes a link. Text that only contains a URL stays as plain
            // text.
            if (Regex.IsMatch(value, UrlRegex))
            {
                // The href and the link text are HTML-encoded, so characters such as quotes or
                // angle brackets in the value cannot break out of the attribute or the element.
                result = Regex.Replace(value, UrlRegex, m => "<a class=\"LinkDownload\" target=\"_blank\" href=\"" + WebUtility.HtmlEncode(m.Groups[1].Value) + "\">" + WebUtility.HtmlEncode(value) + "</a>");
            }
            else if (Regex.IsMatch(value, MailRegex))
            {
                result = Regex.Replace(value, MailRegex, m => "<a class=\"LinkDownload\" href=\"mailto:" + WebUtility.HtmlEncode(m.Groups[1].Value) + "\">" + WebUtility.HtmlEncode(value) + "</a>");
            }
            else
            {
                result = value;
            }

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Gets a string value from a process data possibily formatted.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string to use to output the value.</param>
        /// <param name="precision">
        /// The number of decimals to display, putted into formatString parameter.
        /// </param>
        /// <param name="formatCulture">The culture format.</param>
        /// <exception cref="ArgumentException">The culture format is required</exception>
        private string GetProcessDataDisplayValue(double value, string formatString, int precision, string formatCulture)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetProcessDataDisplayValue), new() {
                new KeyValuePair<string, object>(nameof(value), value),
                new KeyValuePair<string, object>(nameof(formatString), formatString),
                new KeyValuePair<string, object>(nameof(precision), precision),
                new KeyValuePair<string, object>(nameof(formatCulture), formatCulture)
            });
            traceMethod.TraceEnter();

            // No need to to something if the culture is missing, it means
            // the method is called in an invalid way.
            if (string.IsNullOrEmpty(formatCulture))
            {
                var ex = new ArgumentException("The culture format is required", nameof(formatCulture));
                traceMethod.TraceThrow(ex);
                throw ex;
            }

            string result;
            try
            {
                if (!string.IsNullOrEmpty(formatString))
                {
                    if (precision > 0)
                    {
                        // Each closing brace gets the precision inserted before it, so "{0:N}"
                        // with precision 2 becomes "{0:N2}". Every "}" in the format string is
                        // changed, so a format with several placeholders or a literal brace is
                        // changed as well.
                        formatString = formatString.Replace("}", precision + "}");
                    }

                    // formatCulture was checked as non-empty above, so only the culture-specific
                    // branch is reached here.
                    result = !string.IsNullOrEmpty(formatCulture) ?
                               string.Format(CultureInfo.CreateSpecificCulture(formatCulture), formatString, value) :
                               string.Format(formatString, value);
                }
                else
                {
                    result = value.ToString(CultureInfo.CreateSpecificCulture(formatCulture));
                }
            }
            catch (Exception ex)
            {
                traceMethod.TraceCatch(ex);
                // On a bad format string or an unknown culture name, the value is shown in the
                // current thread culture and not in the requested one, and no exception reaches
                // the caller.
                result = value.ToString(CultureInfo.CurrentCulture);
            }

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Gets the string value for a <see cref="System.DateTime"/>.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="formatString">The format string.</param>
        /// <param name="formatCulture">The culture format.</param>
        /// <param name="formatTimeZone">The time zone format.</param>
        private string GetProcessDataDisplayValue(DateTime value, string formatString, string formatCulture, int formatTimeZone)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetProcessDataDisplayValue), new() {
                new KeyValuePair<string, object>(nameof(value), value),
                new KeyValuePair<string, object>(nameof(formatString), formatString),
                new KeyValuePair<string, object>(nameof(formatCulture), formatCulture),
                new KeyValuePair<string, object>(nameof(formatTimeZone), formatTimeZone)
            });
            traceMethod.TraceEnter();
            string result = string.Empty;
            // DateTime.MinValue stands for "no date" and is shown as an empty string instead of a
            // formatted year-one date.
            if (value == DateTime.MinValue)
            {
                traceMethod.TraceReturnValue(result);
                return result;
            }

            // A time zone identifier of zero or less means the value is formatted as is, with no
            // conversion.
            if (formatTimeZone > 0)
            {
                value = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(formatTimeZone), value);
            }

            try
            {
                // With no format string, "{0:g}" is used, the short date and short time pattern of
                // the chosen culture. For example, in "fr-FR" this gives "25/12/2024 14:30".
                result = !string.IsNullOrEmpty(formatCulture) ?
                           string.Format(CultureInfo.CreateSpecificCulture(formatCulture), string.IsNullOrEmpty(formatString) ? "{0:g}" : formatString, value) :
                           string.Format(string.IsNullOrEmpty(formatString) ? "{0:g}" : formatString, value);
            }
            catch
            {
                // Any formatting failure falls back to the "g" pattern in the current thread
                // culture.
                result = value.ToString("g");
            }

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Gets a collection of macros values.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <param name="activityInstanceId">The activity instance identifier.</param>
        /// <param name="downloadACopyLabel">The download a copy label.</param>
        /// <param name="preFilledList">The pre filled list of macros.</param>
        /// <param name="recipient">The email recipient.</param>
        private Hashtable GetTemplateMacroValues(int processInstanceId,
                                                 int activityInstanceId,
                                                 string downloadACopyLabel,
                                                 Hashtable preFilledList,
                                                 WorkflowUserIdentity recipient)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetTemplateMacroValues), new() {
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
                new KeyValuePair<string, object>(nameof(downloadACopyLabel), downloadACopyLabel),
                new KeyValuePair<string, object>(nameof(preFilledList), preFilledList),
                new KeyValuePair<string, object>(nameof(recipient), recipient)
            });
            traceMethod.TraceEnter();
            // Forwards with XML content, superuser mode and UTC date formatting all turned off.
            Hashtable result = GetTemplateMacroValues(processInstanceId, activityInstanceId, downloadACopyLabel, preFilledList, recipient,
                                                      false, false, false);
            traceMethod.TraceReturn();
            return result;
        }

        /// <summary>
        /// Gets a collection of macros values.
        /// </summary>
        /// <param name="processInstanceId">The process instance identifier.</param>
        /// <param name="activityInstanceId">The activity instance identifier.</param>
        /// <param name="downloadACopyLabel">The download a copy label.</param>
        /// <param name="preFilledList">The pre filled list of macros.</param>
        /// <param name="recipient">The email recipient.</param>
        /// <param name="isXmlContent">True to specify that the template content is in XML format.</param>
        /// <param name="isSuperUserMode">
        /// True to specify that the template execution must be done in superuser mode i.e. only process initiator
        /// and requester information will be accessible.
        /// </param>
        /// <param name="isDateTimeUtcFormat">True to specify that the date/time must be provided in UTC format.</param>
        private Hashtable GetTemplateMacroValues(
            int processInstanceId,
            int activityInstanceId,
            string downloadACopyLabel,
            Hashtable preFilledList,
            WorkflowUserIdentity recipient,
            bool isXmlContent,
            bool isSuperUserMode,
            bool isDateTimeUtcFormat)
        {
            TraceMethod traceMethod = GetTrace(nameof(GetTemplateMacroValues), new() {
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
                new KeyValuePair<string, object>(nameof(downloadACopyLabel), downloadACopyLabel),
                new KeyValuePair<string, object>(nameof(preFilledList), preFilledList),
                new KeyValuePair<string, object>(nameof(recipient), recipient),
                new KeyValuePair<string, object>(nameof(isXmlContent), isXmlContent),
                new KeyValuePair<string, object>(nameof(isSuperUserMode), isSuperUserMode),
                new KeyValuePair<string, object>(nameof(isDateTimeUtcFormat), isDateTimeUtcFormat)
            });
            traceMethod.TraceEnter();
            // The isXmlContent, isSuperUserMode and isDateTimeUtcFormat values given to this
            // overload are forwarded, with no activity instance data and an empty list.
            Hashtable result = GetTemplateMacroValues(processInstanceId, activityInstanceId, downloadACopyLabel, preFilledList, recipient,
                                                      false, isXmlContent, isSuperUserMode, isDateTimeUtcFormat, new List<string>());
            traceMethod.TraceReturn();
            return result;
        }
    }
}
