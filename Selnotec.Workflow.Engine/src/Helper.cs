/*
 * Static helpers for the workflow engine. They format process values for display and build script
 * literals and SQL date filters. AddWorkerDay computes due dates that count only working hours and
 * days, using DateTimesHelper.IsDateOff and TimeZoneInformation. The DataSet methods move step
 * rows between a "Workflow" table and a rowset-style "RecordSet" XML in both directions;
 * ConvertDataSetToRecordSet must call its private writers in a fixed order on one XmlTextWriter.
 * The rest write debug dumps to fixed text files, with DEBUG_FLOWS as shared state, delete
 * date-named folders, and append to daily log files with retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Data;
using DalviVio.My;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.DateTimes;
using Selnotec.Workflow.Security;
using Selnotec.My.Text;
using Selnotec.My.Globalization;
namespace Selnotec.Workflow.Engine
{
	/// <summary>
	/// Apart from the empty constructor, every member is static, so a Helper instance holds no
	/// state of its own.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The quoted T and Z are literal text, so the output has no fraction of a second and no
		/// offset. The trailing Z is written whatever the Kind of the formatted value is.
		/// </summary>
		internal const string m_ALTERNATE_XML_FORMAT_DATETIME = "yyyy-MM-dd'T'HH:mm:ss'Z'";

		/// <summary>
		/// Flow names that DEBUGONCE has already written. The list is static, so all callers in the
		/// process share it. DEBUGONCE creates it on first use, and DEBUG() replaces it with an
		/// empty list, which lets every flow be written once more.
		/// </summary>
		internal static System.Collections.ArrayList DEBUG_FLOWS;

		public Helper()
		{
		}
        public static string GetBaseURLFromString(string url)
        {
            Regex oRegExp = null;
            oRegExp = new Regex("(?<baseUrlWithPort>(?<baseUrl>(.+?))(:\\d{2,5}|$))/", RegexOptions.IgnoreCase);
            if (!oRegExp.IsMatch(url))
            {
                return url;
            }
            else
            {
                // The named group baseUrlWithPort keeps the port.
                return oRegExp.Match(url).Groups["baseUrlWithPort"].Value;
            }
        }
        /// <summary>
        /// Builds an &lt;error-info&gt; fragment for e and nests the fragment of each inner
        /// exception inside &lt;inner&gt;, one level of recursion per InnerException. The caller id
        /// gains ".Inner" per level, so "Save" becomes "Save.Inner" and then "Save.Inner.Inner".
        /// Values are inserted with string.Format as they are, without XML escaping.
        /// </summary>
        public static string GetXmlErrorDescription(string callerId, Exception e)
        {
            string innerDescription = null;
            innerDescription = string.Empty;
            if (e.InnerException != null)
            {
                // Recursion ends at the first exception whose InnerException is null. That level
                // leaves <inner> empty.
                innerDescription = GetXmlErrorDescription(callerId + ".Inner", e.InnerException);
            }
            return string.Format("\r\n<error-info>\r\n<src>{0}</src>\r\n<msg>{1}</msg>\r\n<type>{2}</type>\r\n<stk>{3}</stk>\r\n<inner>{4}</inner>\r\n<cid>{5}</cid>\r\n</error-info>\r\n", new object[]
                {
                    e.Source,
                    e.Message,
                    e.GetBaseException().GetType().ToString(),
                    e.StackTrace,
                    innerDescription,
                    callerId
                });
        }
        /// <summary>
        /// Picks a language in this order: a non-empty portal language, then the user's own
        /// language, then the engine default. currentUserIdentity is dereferenced only when the
        /// portal language is null or empty, so it may be null only when a portal language is
        /// given.
        /// </summary>
        public static string GetUserDisplayLanguage(
            string portalUniqueLanguage,
            string engineNotificationDefaultLanguage,
            WorkflowUserIdentity currentUserIdentity)
        {
            if (!string.IsNullOrEmpty(portalUniqueLanguage))
            {
                return portalUniqueLanguage;
            }
            if (!string.IsNullOrEmpty(currentUserIdentity.Language))
            {
                return currentUserIdentity.Language;
            }
            return engineNotificationDefaultLanguage;
        }
        public static string GetUserFullName(WorkflowUserIdentity userIdentity)
        {
            // String concatenation treats a null part as empty, so a missing first name yields a
            // leading space before the last name.
            return userIdentity.Firstname + " " + userIdentity.Lastname;
        }
        public static string GetUserLanguage(WorkflowUserIdentity userIdentity)
        {
            return userIdentity.Language;
        }
        public static string GetUserLanguageCode(WorkflowUserIdentity userIdentity)
        {
            return userIdentity.LanguageCode;
        }
        /// <summary>
        /// Formats with the "N" pattern of the given culture and drops the decimals when they are
        /// exactly "00". In en-US, 1234.0 gives "1,234.00", the text after the last '.' is "00",
        /// and "1,234" is returned; 1234.5 gives "1,234.50" and is returned as is.
        /// </summary>
        public static string StripNumberDecimal(CultureInfo cultureInfo, double number)
        {
            string strValue = null;
            strValue = number.ToString("N", cultureInfo.NumberFormat);
            // LastIndexOf finds the last separator, so group separators earlier in the string do
            // not affect the test. If the separator is absent, the index is -1 and the whole
            // string is compared with "00".
            if (strValue.Substring(strValue.LastIndexOf(cultureInfo.NumberFormat.NumberDecimalSeparator) + 1).Equals("00"))
            {
                return strValue.Substring(0, strValue.LastIndexOf(cultureInfo.NumberFormat.NumberDecimalSeparator));
            }
            return strValue;
        }
        public static string DisplayProcessDataText(bool textDetection, string value)
        {
            string csURL = "(?<url>((www\\.)?https?://|www\\.)\\S+)";
            string csMail = "(?<mail>[\\w\\.-]+@[\\w-]+\\.[\\w\\.-]+)";
            string returnValue = string.Empty;
            // When detection is off, the value is returned unencoded, so any HTML in it reaches
            // the page as markup.
            if (textDetection)
            {
                // Encoding comes first, so the regexes run on the encoded text and the href values
                // are the encoded forms.
                string encodedValue = HttpUtility.HtmlEncode(value);
                // URLs are tested before e-mail addresses, so a value that holds both gets only
                // its URLs linked. Each matched part is replaced by an anchor whose href is the
                // match but whose text is the whole encoded value, not just the match.
                if (Regex.IsMatch(encodedValue, csURL))
                {
                    returnValue = Regex.Replace(encodedValue, csURL, "<a href=\"${url}\" target=\"_blank\">" + encodedValue + "</a>");
                }
                else if (Regex.IsMatch(encodedValue, csMail))
                {
                    returnValue = Regex.Replace(encodedValue, csMail, "<a href=\"mailto:${mail}\">" + encodedValue + "</a>");
                }
                else
                {
                    returnValue = encodedValue;
                }
            }
            else
            {
                returnValue = value;
            }
            return returnValue;
        }
        /// <summary>
        /// Formats a number with a composite format string such as "{0:N2}". An empty format gives
        /// value.ToString() in the current culture. Any exception, such as an invalid format or an
        /// unknown culture name from CreateSpecificCulture, also falls back to value.ToString().
        /// </summary>
        public static string DisplayProcessDataNumeric(
            double value, string formatString, int precision, string formatCulture)
        {
            string valueStr = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(formatString))
                {
                    if (precision > 0)
                    {
                        // This is a plain text substitution: with precision 3, every "N00" in the
                        // format becomes "3N00". A precision of zero or less leaves the format
                        // untouched.
                        formatString = formatString.Replace("N00", precision.ToString() + "N00");
                    }
                    if (!string.IsNullOrEmpty(formatCulture))
                    {
                        valueStr = string.Format(CultureInfo.CreateSpecificCulture(formatCulture), formatString, value);
                    }
                    else
                    {
                        valueStr = string.Format(formatString, value);
                    }
                }
                else
                {
                    valueStr = value.ToString();
                }
            }
            catch
            {
                valueStr = value.ToString();
            }
            return valueStr;
        }
        /// <summary>
        /// Returns an empty string for DateTime.MinValue, which serves as the "no value" marker.
        /// Otherwise it shifts the value into the given time zone and formats it. Without a format
        /// string it uses "{0:g}", the culture's short date and short time.
        /// </summary>
        public static string DisplayProcessDataDateTime(
            DateTime value, string formatString, string formatCulture, int formatTimeZone)
        {
            string valueStr = string.Empty;
            if (value != DateTime.MinValue)
            {
                // Adjust Datetime depending on language timeZone 
                if (formatTimeZone > 0)
                {
                    // Only a positive zone id triggers the shift; zero or a negative id leaves the
                    // value as given. This call is outside the try block, so an exception from the
                    // zone lookup reaches the caller.
                    value = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(formatTimeZone), value);
                }
                // Format Datetime
                try
                {
                    if (!string.IsNullOrEmpty(formatCulture))
                    {
                        valueStr = string.Format(
                            CultureInfo.CreateSpecificCulture(formatCulture), 
                                string.IsNullOrEmpty(formatString) ? "{0:g}" : formatString, value);
                    }
                    else
                    {
                        valueStr = string.Format(
                            string.IsNullOrEmpty(formatString) ? "{0:g}" : formatString, value);
                    }
                }
                catch
                {
                    // The fallback is the culture-independent sortable pattern,
                    // yyyy-MM-ddTHH:mm:ss, of the possibly shifted value.
                    valueStr = value.ToString("s");
                }
            }
            return valueStr;
        }
        /// <summary>
        /// Only the exact string "1" selects "null"; any other value, including null, gives
        /// "undefined".
        /// </summary>
        public static string GetScriptMacroNull(string scriptLanguage)
        {
            if (scriptLanguage == "1")
            {
                return "null";
            }
            else
            {
                return "undefined";
            }
        }
        /// <summary>
        /// The two branches differ in the month and milliseconds arguments. For "1" the month is
        /// passed as 1 to 12 with no milliseconds. Otherwise the month is decremented to 0 to 11,
        /// as the JavaScript Date constructor expects, and milliseconds are appended. For month 3,
        /// 14:05:09.250 the second branch gives "new Date(y,2,d,14,5,9,250)". No part is
        /// zero-padded.
        /// </summary>
        public static string GetScriptMacroDateTime(DateTime dateTimeValue, string scriptLanguage)
        {
            if (scriptLanguage == "1")
            {
                return "new Date(" + dateTimeValue.Year.ToString() + "," + dateTimeValue.Month.ToString() + "," + dateTimeValue.Day.ToString() + "," + dateTimeValue.Hour.ToString() + "," + dateTimeValue.Minute.ToString() + "," + dateTimeValue.Second.ToString() + ")";
            }
            else
            {
                return "new Date(" + dateTimeValue.Year.ToString() + "," + (dateTimeValue.Month - 1).ToString() + "," + dateTimeValue.Day.ToString() + "," + dateTimeValue.Hour.ToString() + "," + dateTimeValue.Minute.ToString() + "," + dateTimeValue.Second.ToString() + "," + dateTimeValue.Millisecond + ")";
            }
        }
        public static string GetScriptMacroText(string stringValue, string scriptLanguage)
        {
            if (scriptLanguage == "1")
            {
                // Newlines are replaced with a string concatenation that refers to a script
                // variable named newLine, so the target script must define it. Only
                // Environment.NewLine is replaced; a lone line-feed on a system where NewLine is
                // CRLF is left as it is.
                return "\"" + stringValue.Replace("\"", "\"+\"").Replace(Environment.NewLine, "\"+newLine+\"") + "\"";
            }
            else
            {
                // The escaping is done by StringsHelper.FormatUnicodeStringToHexa, and its result
                // is placed between double quotes.
                return "\"" + StringsHelper.FormatUnicodeStringToHexa(stringValue) + "\"";
            }
        }
        /// <summary>
        /// Returns a SQL fragment that starts with a space and with beginStatementWith, such as
        /// "AND" or "WHERE", so it can be appended to an existing query. isDateDueExceeded selects
        /// "&gt; " and false selects "&lt; ". Every comparison is against the row's DueDate column
        /// under columnPrefix.
        /// </summary>
        public static string GetDueDateConditionQuery(
            string providerName, bool isDateDueExceeded, string state,
            string columnPrefix, string beginStatementWith)
        {
            string sqlQuery = null;
            if (!string.IsNullOrEmpty(state))
            {
                // The state test is case-insensitive. "open" compares DueDate with the current UTC
                // time as a literal from SQLDateFormat. Any other non-empty state compares it with
                // the same row's SuspendedDate.
                if (state.ToLower() == "open")
                {
                    sqlQuery = " " + beginStatementWith + " " + columnPrefix + ".[DueDate] " + (isDateDueExceeded ? "> " : "< ") + Helper.SQLDateFormat(providerName, DateTime.UtcNow) + "";
                }
                else
                {
                    sqlQuery = " " + beginStatementWith + " " + columnPrefix + ".[DueDate] " + (isDateDueExceeded ? "> " : "< ") + columnPrefix + ".[SuspendedDate]";
                }
            }
            else
            {
                // A null or empty state combines both cases with OR. Rows with no SuspendedDate
                // are compared with now, and suspended rows with their SuspendedDate. The
                // parentheses opened here are closed by "))" at the end.
                sqlQuery = " " + beginStatementWith + " ((" + columnPrefix + ".[SuspendedDate] IS NULL AND " + columnPrefix + ".[DueDate] " + (isDateDueExceeded ? "> " : "< ") + Helper.SQLDateFormat(providerName, DateTime.UtcNow);
                sqlQuery += ") OR (";
                sqlQuery += columnPrefix + ".[SuspendedDate] IS NOT NULL AND " + columnPrefix + ".[DueDate] " + (isDateDueExceeded ? "> " : "< ") + columnPrefix + ".[SuspendedDate]";
                sqlQuery += "))";
            }
            return sqlQuery;
        }
        /// <summary>
        /// Computes a due date that advances only through working time. The start is first moved
        /// into the working window, then years or months are added, or working days are counted, or
        /// working seconds are consumed. Days off come from StringToDayOfWeek and
        /// DateTimesHelper.IsDateOff, and the result is converted back to UTC. unitPattern is
        /// compared case-sensitively; any other unit only applies the start and end adjustments.
        /// </summary>
        public static DateTime AddWorkerDay(
            int  engineTimeZone,
            string language,
            string unitPattern,
            int interval,
            DateTime valStart,
            TimeSpan engineWorkHourStart,
            TimeSpan engineWorkHourEnd,
            string workflowDaysOffDefaultPath,
            string[] tabSpecialDaysOff,
            string daysOffCountryCode,
            string[] pTabWeekDaysOff)
        {
            DateTime startDate;
            DateTime dueDate = valStart;
            DayOfWeek[] daysOff;
            double remainingDays = 0.0;
            double remainingSeconds = 0.0;
            // transforme tableau de string date en tableau de DayOfWeek
            daysOff = StringToDayOfWeek(pTabWeekDaysOff);
            // Adjust StartDate with WorkflowTimeZone reference
            if (engineTimeZone > 0)
            {
                // A positive engineTimeZone converts through the configured zone. Otherwise the
                // server's local zone is used, and the result is converted back the same way
                // before it is returned.
                startDate = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(engineTimeZone), valStart);
            }
            else
            {
                startDate = valStart.ToLocalTime();
            }
            // Adjust StartDate beginning
            if (DateTimesHelper.IsDateOff(
                workflowDaysOffDefaultPath,
                "daysoff_" + daysOffCountryCode,
                language, startDate, tabSpecialDaysOff, daysOff))
            {
                // Adjust Date beginning
                startDate = new DateTime(
                    startDate.Year, startDate.Month, startDate.Day,
                    engineWorkHourStart.Hours, engineWorkHourStart.Minutes, engineWorkHourStart.Seconds);
                // A start on a day off is reset to the start of the working day and moved to the
                // next day. The loop below then skips any further days off.
                startDate = startDate.AddDays(1);
            }
            else
            {
                // A start before opening hours is moved to opening time on the same day.
                if (startDate.TimeOfDay < engineWorkHourStart)
                {
                    startDate = new DateTime(
                        startDate.Year, startDate.Month, startDate.Day,
                        engineWorkHourStart.Hours, engineWorkHourStart.Minutes, engineWorkHourStart.Seconds);
                }
                // A start at or after closing time moves to opening time on the next day. For
                // example, with hours 09:00 to 18:00, a start at 18:30 becomes 09:00 the following
                // day.
                if (startDate.TimeOfDay >= engineWorkHourEnd)
                {
                    // Adjust Date beginning
                    startDate = new DateTime(
                        startDate.Year, startDate.Month, startDate.Day,
                        engineWorkHourStart.Hours, engineWorkHourStart.Minutes, engineWorkHourStart.Seconds);
                    startDate = startDate.AddDays(1);
                }
            }
            // While starting date is OFF
            while (DateTimesHelper.IsDateOff(
                workflowDaysOffDefaultPath,
                "daysoff_" + daysOffCountryCode,
                language, startDate, tabSpecialDaysOff, daysOff))
            {
                startDate = startDate.AddDays(1);
            }
            // The due date starts from the adjusted start. The year and month branches keep its
            // time of day and can land on a day off; the final loop corrects that.
            dueDate = startDate;
            // Add years or months
            if (unitPattern.Equals("year"))
            {
                dueDate = dueDate.AddYears(interval);
            }
            else if (unitPattern.Equals("month"))
            {
                dueDate = dueDate.AddMonths(interval);
            }
            // Add working days
            if (unitPattern.Equals("day"))
            {
                // A day counts only if it is not off, and the date advances one day on each pass
                // either way. With weekends off and interval 1, Friday 10:00 counts Friday and
                // yields Saturday 10:00, which the final loop moves to Monday 10:00. An interval
                // of zero or less adds nothing.
                remainingDays = interval;
                while (remainingDays > 0)
                {
                    if (!DateTimesHelper.IsDateOff(
                        workflowDaysOffDefaultPath,
                        "daysoff_" + daysOffCountryCode,
                        language, dueDate, tabSpecialDaysOff, daysOff))
                    {
                        remainingDays--;
                    }
                    dueDate = dueDate.AddDays(1);
                }
            }
            // Add working time
            if (unitPattern.Equals("hour") || unitPattern.Equals("minute") || unitPattern.Equals("second"))
            {
                if (unitPattern.Equals("hour"))
                {
                    // Hours and minutes are converted to seconds so that one loop can consume
                    // working time across days.
                    remainingSeconds = interval * 3600;
                }
                else if (unitPattern.Equals("minute"))
                {
                    remainingSeconds = interval * 60;
                }
                else if (unitPattern.Equals("second"))
                {
                    remainingSeconds = interval;
                }
                while (remainingSeconds > 0)
                {
                    if (!DateTimesHelper.IsDateOff(
                        workflowDaysOffDefaultPath,
                        "daysoff_" + daysOffCountryCode,
                        language, dueDate, tabSpecialDaysOff, daysOff))
                    {
                        // If the remaining time fits strictly before closing, it is added and the
                        // loop ends. With hours 09:00 to 18:00, 2 hours from Friday 17:00 consumes
                        // 3600 s, jumps to Saturday 09:00, skips the weekend and ends Monday
                        // 10:00. Exactly 1 hour from 17:00 does not fit strictly, so it ends at
                        // 09:00 the next working day, not at 18:00.
                        if (remainingSeconds < engineWorkHourEnd.TotalSeconds - dueDate.TimeOfDay.TotalSeconds)
                        {
                            dueDate = dueDate.AddSeconds(remainingSeconds);
                            remainingSeconds = 0;
                        }
                        else
                        {
                            // Continue at the beginning of next day
                            remainingSeconds -= engineWorkHourEnd.TotalSeconds - dueDate.TimeOfDay.TotalSeconds;
                            // The rest of today's window has been subtracted, so the count
                            // continues from opening time on the next day.
                            dueDate = new DateTime(
                                dueDate.Year, dueDate.Month, dueDate.Day,
                                engineWorkHourStart.Hours, engineWorkHourStart.Minutes, engineWorkHourStart.Seconds);
                            dueDate = dueDate.AddDays(1);
                        }
                    }
                    else
                    {
                        // Days off consume no time. Only the date advances, and the time of day is
                        // kept.
                        dueDate = dueDate.AddDays(1);
                    }
                }
            }
            // While due date is OFF
            while (DateTimesHelper.IsDateOff(
                workflowDaysOffDefaultPath,
                "daysoff_" + daysOffCountryCode,
                language, dueDate, tabSpecialDaysOff, daysOff))
            {
                // This loop makes the returned date always fall on a working day, whatever unit
                // was used.
                dueDate = dueDate.AddDays(1);
            }
            // Convert to UTC
            if (engineTimeZone > 0)
            {
                dueDate = TimeZoneInformation.ToUtcTime(TimeZoneInformation.GetTimeZone(engineTimeZone), dueDate);
            }
            else
            {
                dueDate = dueDate.ToUniversalTime();
            }
            return dueDate;
        }
        /// <summary>
        /// Builds a SQL date literal from the fields of date without zero-padding. A provider
        /// string containing "SQLOLEDB" (case-sensitive) gets convert(datetime, 'y-m-d h:m:s',
        /// 120). Any other provider gets the #y/m/d h:m:s# literal form. No time zone conversion is
        /// done here.
        /// </summary>
        public static string SQLDateFormat(
            string provider, DateTime date)
        {
            if (provider.IndexOf("SQLOLEDB") != -1)
            {
                return string.Format("convert(datetime, '{0}-{1}-{2} {3}:{4}:{5}', 120)",
                    new object[]
                    {
                        date.Year.ToString(), date.Month.ToString(), date.Day.ToString(),
                        date.Hour.ToString(), date.Minute.ToString(), date.Second.ToString()
                    }
                    );
            }
            else
            {
                return string.Format("#{0}/{1}/{2} {3}:{4}:{5}#",
                   new object[]
                    {
                        date.Year.ToString(), date.Month.ToString(), date.Day.ToString(),
                        date.Hour.ToString(), date.Minute.ToString(), date.Second.ToString()
                    }
                    );
            }
        }
        /// <summary>
        /// Matching is case-sensitive and lowercase only. An unknown name, such as the empty entry
        /// of a trailing comma, is skipped.
        /// </summary>
        public static DayOfWeek[] StringToDayOfWeek(string[] pTabWeekDaysOff)
        {
            // The array is sized for every input entry and trimmed at the end to the entries that
            // were recognised.
            DayOfWeek[] daysOff = new DayOfWeek[pTabWeekDaysOff.Length];
            int i = 0;
            foreach (string pWeekDayOff in pTabWeekDaysOff)
            {
                switch (pWeekDayOff)
                {
                    case "sunday":
                        daysOff[i] = DayOfWeek.Sunday;
                        break;
                    case "monday":
                        daysOff[i] = DayOfWeek.Monday;
                        break;
                    case "tuesday":
                        daysOff[i] = DayOfWeek.Tuesday;
                        break;
                    case "wednesday":
                        daysOff[i] = DayOfWeek.Wednesday;
                        break;
                    case "thursday":
                        daysOff[i] = DayOfWeek.Thursday;
                        break;
                    case "friday":
                        daysOff[i] = DayOfWeek.Friday;
                        break;
                    case "saturday":
                        daysOff[i] = DayOfWeek.Saturday;
                        break;
                    default:
                        // For an unknown name, the decrement cancels the increment below, so the
                        // next valid name overwrites this slot. For {"saturday", "", "sunday"} the
                        // result is [Saturday, Sunday]. Duplicates are kept.
                        i--;
                        break;
                }
                i++;
            }
            // i now equals the number of recognised names, so the array loses its unused tail.
            Array.Resize(ref daysOff, i);
            return daysOff;
        }
        public static string FormatXsDateTime(
            System.DateTime dateValue)
        {
            // The value is formatted as given; it is not converted to UTC, so callers must pass a
            // UTC time for the trailing Z to be true.
            return dateValue.ToString(m_ALTERNATE_XML_FORMAT_DATETIME);
        }
        public static DateTime DateAdd(
            string interval, int number, DateTime date)
        {
            // Interval names are matched case-insensitively. A quarter is three months and a week
            // seven days. Any other name throws.
            string intervalLower = interval.ToLower();
            switch (intervalLower)
            {
                case "year":
                    date = date.AddYears(number);
                    break;
                case "quarter":
                    date = date.AddMonths(number * 3);
                    break;
                case "month":
                    date = date.AddMonths(number);
                    break;
                case "day":
                    date = date.AddDays(number);
                    break;
                case "week":
                    date = date.AddDays(number * 7);
                    break;
                case "hour":
                    date = date.AddHours(number);
                    break;
                case "minute":
                    date = date.AddMinutes(number);
                    break;
                case "second":
                    date = date.AddSeconds(number);
                    break;
                default:
                    throw new Exception("Unrecognized interval");
            }
            return date;
        }
        public static DateTime DateAdd(
            string interval, string number, DateTime date)
        {
            // Convert.ToInt32 parses with the current culture, and a null string gives 0.
            return Helper.DateAdd(interval, Convert.ToInt32(number), date);
        }
        public static DateTime DateAdd(
            string interval, string number, string date)
        {
            // Convert.ToDateTime parses with the current culture, and a null string gives
            // DateTime.MinValue.
            return Helper.DateAdd(interval, Convert.ToInt32(number), Convert.ToDateTime(date));
        }
        public static DateTime DateAdd(
            string interval, int number, string date)
        {
            return Helper.DateAdd(interval, number, Convert.ToDateTime(date));
        }
        public static string GetThisWeekInterval(DateTime date)
        {
            // Builds a regex prefix from the day-of-week number, Sunday being 0, and its
            // complement to 6. Monday (1) gives "^(?:1|5" and Wednesday gives "^(?:3|3". The
            // returned text has no closing parenthesis, so the caller must supply it.
            return "^(?:" + ((int)date.DayOfWeek).ToString() + "|" + (6 - (int)date.DayOfWeek).ToString();
        }
        /// <summary>
        /// Writes the first table of the DataSet as rowset XML in four steps on one writer. The
        /// first opens a DATA root with its namespaces. The second writes the schema, which also
        /// switches the table's columns to attribute mapping. The third transforms the data into a
        /// stream, which depends on that mapping. The fourth copies the rows and closes the root.
        /// The input DataSet must also contain a "Workflow" table.
        /// </summary>
        public static string ConvertDataSetToRecordSet(DataSet dataSetToConvert)
        {
            MemoryStream memorystream = null;
            XmlTextWriter writer = null;
            MemoryStream builtStream = new MemoryStream();
            writer = new XmlTextWriter(builtStream, Encoding.UTF8);
            memorystream = new MemoryStream();
            XmlWriteDocumentBegining(writer);
            // Must run before XmlWriteData(DataSet). XmlWriteSchemaColumn sets each column's
            // ColumnMapping to Attribute, which changes how the data is serialised for the
            // transform.
            XmlWriteSchema(dataSetToConvert, "", writer);
            memorystream = XmlWriteData(dataSetToConvert);
            XmlWriteData(writer, memorystream, dataSetToConvert);
            writer.Flush();
            // The whole document is read back from the start of the buffer after the flush. The
            // writer is closed only after that read.
            builtStream.Position = 0;
            string strXml = new StreamReader(builtStream).ReadToEnd();
            writer.Close();
            return strXml;
        }
        /// <summary>
        /// Copies every row of the "Workflow" table, column by column, into a new DataSet with a
        /// single "RecordSet" table of the same thirteen columns. Every source row must have all
        /// thirteen columns. Date columns here keep the default DateTimeMode.
        /// </summary>
        public static DataSet ConvertDataSetSchemaFromWorkflowToRecordSet(DataSet dataSetToConvert)
        {
            DataSet dataSetToReturn = null;
            DataRow newDataRow = null;
            dataSetToReturn = new DataSet();
            //Create RecordSet Table Schema in Dataset
            dataSetToReturn.Tables.Add("RecordSet");
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepType", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepName", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepStatus", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepNumber", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepInstance", typeof(double));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepDateStarted", typeof(DateTime));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("StepDueDate", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("ActionTaken", typeof(double));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("Direction", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("UserID", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("GroupName", typeof(string));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("Closed", typeof(DateTime));
            dataSetToReturn.Tables["RecordSet"].Columns.Add("Comment", typeof(string));

            foreach (DataRow currentRow in dataSetToConvert.Tables["Workflow"].Rows)
            {
                newDataRow = dataSetToReturn.Tables["RecordSet"].NewRow();
                newDataRow["StepType"] = currentRow["StepType"];
                newDataRow["StepName"] = currentRow["StepName"];
                newDataRow["StepStatus"] = currentRow["StepStatus"];
                newDataRow["StepNumber"] = currentRow["StepNumber"];
                newDataRow["StepInstance"] = currentRow["StepInstance"];
                newDataRow["StepDateStarted"] = currentRow["StepDateStarted"];
                newDataRow["StepDueDate"] = currentRow["StepDueDate"];
                newDataRow["ActionTaken"] = currentRow["ActionTaken"];
                newDataRow["Direction"] = currentRow["Direction"];
                newDataRow["UserID"] = currentRow["UserID"];
                newDataRow["GroupName"] = currentRow["GroupName"];
                newDataRow["Closed"] = currentRow["Closed"];
                newDataRow["Comment"] = currentRow["Comment"];
                dataSetToReturn.Tables["RecordSet"].Rows.Add(newDataRow);
            }
            return dataSetToReturn;
        }
        /// <summary>
        /// The reverse copy, from "RecordSet" rows into a new "Workflow" table. StepDateStarted and
        /// Closed are set to Utc mode so that their values are treated and serialised as UTC.
        /// </summary>
        public static DataSet ConvertDataSetSchemaFromRecordSetToWorkflow(DataSet dataSetToConvert)
        {
            DataSet dataSetToReturn = null;
            DataRow newDataRow = null;
            dataSetToReturn = new DataSet();
            //Create Workflow Table Schema in Dataset
            dataSetToReturn.Tables.Add("Workflow");
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepType", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepName", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepStatus", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepNumber", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepInstance", typeof(double));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepDateStarted", typeof(DateTime));
            dataSetToReturn.Tables["Workflow"].Columns.Add("StepDueDate", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("ActionTaken", typeof(double));
            dataSetToReturn.Tables["Workflow"].Columns.Add("Direction", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("UserID", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("GroupName", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns.Add("Closed", typeof(DateTime));
            dataSetToReturn.Tables["Workflow"].Columns.Add("Comment", typeof(string));
            dataSetToReturn.Tables["Workflow"].Columns["StepDateStarted"].DateTimeMode = System.Data.DataSetDateTime.Utc;
            dataSetToReturn.Tables["Workflow"].Columns["Closed"].DateTimeMode = System.Data.DataSetDateTime.Utc;
            foreach (DataRow currentRow in dataSetToConvert.Tables["RecordSet"].Rows)
            {
                newDataRow = dataSetToReturn.Tables["Workflow"].NewRow();
                newDataRow["StepType"] = currentRow["StepType"];
                newDataRow["StepName"] = currentRow["StepName"];
                newDataRow["StepStatus"] = currentRow["StepStatus"];
                newDataRow["StepNumber"] = currentRow["StepNumber"];
                newDataRow["StepInstance"] = currentRow["StepInstance"];
                newDataRow["StepDateStarted"] = currentRow["StepDateStarted"];
                newDataRow["StepDueDate"] = currentRow["StepDueDate"];
                newDataRow["ActionTaken"] = currentRow["ActionTaken"];
                newDataRow["Direction"] = currentRow["Direction"];
                newDataRow["UserID"] = currentRow["UserID"];
                newDataRow["GroupName"] = currentRow["GroupName"];
                newDataRow["Closed"] = currentRow["Closed"];
                newDataRow["Comment"] = currentRow["Comment"];
                dataSetToReturn.Tables["Workflow"].Rows.Add(newDataRow);
            }
            return dataSetToReturn;
        }
        /// <summary>
        /// Parses rowset XML and fills a RecordSet-schema DataSet. A parse error is rethrown with
        /// an empty message, and the details stay in the inner exception.
        /// </summary>
        public static DataSet ConvertRecordSetToDataSet(string recordSetToConvert)
        {
            XmlDocument xmlDocument = null;
            xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.LoadXml(recordSetToConvert);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Empty, ex);
            }
            return Helper.GetDataSetFromXml(xmlDocument);
        }
        /// <summary>
        /// Picks the reader by content. Text containing the rowset namespace "Selnotec:SQLRoot" is
        /// parsed as a RecordSet and reshaped into the Workflow schema. Anything else is read by
        /// ReadXml into an empty Workflow-plus-Temp schema. In both branches any failure is
        /// replaced by a message about the table adapter mode, and the original exception is not
        /// attached.
        /// </summary>
        public static DataSet ConvertXmlContextToDataSet(string workflowContext)
        {
            XmlNodeReader xmlDocumentReader = null;
            DataSet returnDataSet = null;

            if (workflowContext.Contains("Selnotec:SQLRoot"))
            {
                //From RecordSet Workflow Mode
                try
                {
                    returnDataSet = ConvertRecordSetToDataSet(workflowContext);
                    returnDataSet = ConvertDataSetSchemaFromRecordSetToWorkflow(returnDataSet);
                }
                catch (Exception)
                {
                    throw new Exception("You try to read a Recordset Workflow (RetrieveRecordSet).\n Check the Table Adapter Workflow mode.");
                }
            }
            else
            {
                //From Workflow Workflow Mode
                try
                {
                    returnDataSet = GetEmptyDataSetWorkflowSchema();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(workflowContext);
                    xmlDocumentReader = new XmlNodeReader(xmlDoc);
                    returnDataSet.ReadXml(xmlDocumentReader);
                } catch (Exception)
                {
                    throw new Exception("You try to read a Workflow Workflow (Retrieve).\n Check the Table Adapter Workflow mode.");
                }
            }
            return returnDataSet;
        }
        /// <summary>
        /// Reads each Selnotec:SQLRow child of the document element into one row of an empty
        /// RecordSet table. Values are taken from attributes whose names equal the column names, in
        /// column order. A missing attribute leaves that slot null. Conversion of the text to the
        /// column types is done by DataTable when the row is added, and any failure is wrapped with
        /// an empty message.
        /// </summary>
        public static DataSet GetDataSetFromXml(
            XmlDocument xmlDocument)
        {
            int columnCount = 0;
            object[] fieldValues = null;
            XmlNamespaceManager xmlNamespace = null;
            DataSet returnDataSet = null;
            returnDataSet = Helper.GetEmptyDataSetRecordSetSchema();
            try
            {
                //Populate DataSet
                xmlNamespace = new XmlNamespaceManager(xmlDocument.NameTable);
                // The prefix must be registered on the manager for the XPath below to resolve;
                // only elements in exactly this namespace URI are selected.
                xmlNamespace.AddNamespace("Selnotec", "Selnotec:SQLRoot");
                foreach (XmlNode nodeItem in xmlDocument.DocumentElement.SelectNodes("Selnotec:SQLRow", xmlNamespace))
                {
                    fieldValues = new object[returnDataSet.Tables["RecordSet"].Columns.Count];
                    columnCount = 0;
                    foreach (DataColumn myDataColumn in returnDataSet.Tables["RecordSet"].Columns)
                    {
                        if (nodeItem.Attributes[myDataColumn.ColumnName] != null)
                        {
                            if (myDataColumn.ColumnName == "StepInstance")
                            {
                                // StepInstance is a double column, so its "." is replaced with the
                                // current culture's decimal separator before the DataTable
                                // converts it. Under a comma culture, "2.5" becomes "2,5" and
                                // parses as 2.5 rather than failing or reading as 25.
                                fieldValues[columnCount] = nodeItem.Attributes[myDataColumn.ColumnName].Value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                            }
                            else
                            {
                                fieldValues[columnCount] = nodeItem.Attributes[myDataColumn.ColumnName].Value;
                            }
                        }
                        columnCount += 1;
                    }
                    returnDataSet.Tables["RecordSet"].Rows.Add(fieldValues);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
            return returnDataSet;
        }
        /// <summary>
        /// Builds the empty schema that ReadXml fills for workflow-mode contexts. The "Workflow"
        /// table has the same thirteen step columns as the other schemas, with StepDateStarted and
        /// Closed in Utc mode. A second "Temp" table has eight columns whose names are wrapped in
        /// underscores.
        /// </summary>
        public static DataSet GetEmptyDataSetWorkflowSchema()
        {
            DataSet returnDataSet = new DataSet();
            // Workflow
            returnDataSet.Tables.Add("Workflow");
            returnDataSet.Tables["Workflow"].Columns.Add("StepType", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("StepName", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("StepStatus", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("StepNumber", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("StepInstance", typeof(double));
            returnDataSet.Tables["Workflow"].Columns.Add("StepDateStarted", typeof(DateTime));
            returnDataSet.Tables["Workflow"].Columns.Add("StepDueDate", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("ActionTaken", typeof(double));
            returnDataSet.Tables["Workflow"].Columns.Add("Direction", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("UserID", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("GroupName", typeof(string));
            returnDataSet.Tables["Workflow"].Columns.Add("Closed", typeof(DateTime));
            returnDataSet.Tables["Workflow"].Columns.Add("Comment", typeof(string));
            returnDataSet.Tables["Workflow"].Columns["StepDateStarted"].DateTimeMode = System.Data.DataSetDateTime.Utc;
            returnDataSet.Tables["Workflow"].Columns["Closed"].DateTimeMode = System.Data.DataSetDateTime.Utc;
            // Temp
            returnDataSet.Tables.Add("Temp");
            returnDataSet.Tables["Temp"].Columns.Add("_Criteria_", typeof(string));
            returnDataSet.Tables["Temp"].Columns.Add("_PageSize_", typeof(double));
            returnDataSet.Tables["Temp"].Columns.Add("_PageNumber_", typeof(double));
            returnDataSet.Tables["Temp"].Columns.Add("_by_", typeof(string));
            returnDataSet.Tables["Temp"].Columns.Add("_Type_", typeof(string));
            returnDataSet.Tables["Temp"].Columns.Add("_Modifier_", typeof(string));
            returnDataSet.Tables["Temp"].Columns.Add("_SortType_", typeof(string));
            returnDataSet.Tables["Temp"].Columns.Add("_SortOn_", typeof(string));
            return returnDataSet;
        }
        /// <summary>
        /// The RecordSet schema that GetDataSetFromXml fills. Its column order fixes the order of
        /// the values in each row array.
        /// </summary>
        public static DataSet GetEmptyDataSetRecordSetSchema()
        {
            DataSet returnDataSet = new DataSet();
            //Create RecordSet Table Schema in Dataset
            returnDataSet.Tables.Add("RecordSet");
            returnDataSet.Tables["RecordSet"].Columns.Add("StepType", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepName", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepStatus", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepNumber", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepInstance", typeof(double));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepDateStarted", typeof(DateTime));
            returnDataSet.Tables["RecordSet"].Columns.Add("StepDueDate", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("ActionTaken", typeof(double));
            returnDataSet.Tables["RecordSet"].Columns.Add("Direction", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("UserID", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("GroupName", typeof(string));
            returnDataSet.Tables["RecordSet"].Columns.Add("Closed", typeof(DateTime));
            returnDataSet.Tables["RecordSet"].Columns.Add("Comment", typeof(string));
            return returnDataSet;
        }
        /// <summary>
        /// Opens the DATA root element and declares the xsi, xsd, Selnotec and z prefixes on it.
        /// The element is left open; the final WriteEndElement in XmlWriteData(writer, …) closes
        /// it.
        /// </summary>
        private static void XmlWriteDocumentBegining(XmlTextWriter writer)
        {
            writer.WriteStartElement("", "DATA", "");
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("xmlns", "Selnotec", null, "Selnotec:SQLRoot");
            writer.WriteAttributeString("xmlns", "z", null, "#RowsetSchema");
            writer.Flush();
        }
        /// <summary>
        /// Writes an s:Schema with id RowsetSchema holding one s:ElementType named "row" and an
        /// AttributeType entry per column. Both elements are closed with full end tags before the
        /// data is written.
        /// </summary>
        private static void XmlWriteSchema(DataSet dataset, string rootElementValue, XmlTextWriter writer)
        {
            writer.WriteStartElement("s", "Schema", "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("id", "RowsetSchema");
            writer.WriteStartElement("s", "ElementType", "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("name", "", "row");
            writer.WriteAttributeString("content", "", "empty");
            writer.WriteAttributeString("Selnotec", "RootValue", "Selnotec:SQLRoot", "true");
            XmlWriteSchemaColumn(dataset, rootElementValue, writer);
            writer.WriteFullEndElement();
            writer.WriteFullEndElement();
            writer.Flush();
        }
        private static void XmlWriteSchemaColumn(DataSet dataset, string rootElementValue, XmlTextWriter writer)
        {
            // Attribute numbers start at 1 and follow the column order of the first table.
            int count = 0;
            count = 1;
            foreach (DataColumn myDataColumn in dataset.Tables[0].Columns)
            {
                // This changes the caller's DataSet: from here on the column serialises as an XML
                // attribute, which XmlWriteData(DataSet) relies on.
                myDataColumn.ColumnMapping = MappingType.Attribute;
                writer.WriteStartElement("s", "AttributeType", "http://www.w3.org/2001/XMLSchema");
                writer.WriteAttributeString("name", "", myDataColumn.ToString());
                writer.WriteAttributeString("Selnotec", "number", "Selnotec:SQLRoot", count.ToString(CultureInfo.CurrentCulture));
                writer.WriteAttributeString("Selnotec", "nullable", "Selnotec:SQLRoot", "true");
                writer.WriteAttributeString("Selnotec", "rootValue", "Selnotec:SQLRoot", rootElementValue);
                writer.WriteAttributeString("Selnotec", "baseTableName", "Selnotec:SQLRoot", myDataColumn.Table.TableName.ToString());
                writer.WriteAttributeString("Selnotec", "columnUnique", "Selnotec:SQLRoot", myDataColumn.Unique.ToString());
                writer.WriteAttributeString("Selnotec", "columnAutoIncrement", "Selnotec:SQLRoot", myDataColumn.AutoIncrement.ToString());
                writer.WriteStartElement("s", "datatype", "http://www.w3.org/2001/XMLSchema");
                // The type name comes from ConvertWorkflowToRecordSetDataType; for example, a
                // System.Double column is written as "float".
                writer.WriteAttributeString("dt", "type", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", ConvertWorkflowToRecordSetDataType(myDataColumn.DataType.ToString()));
                // DataColumn.MaxLength is -1 when no limit is set, so unlimited columns are
                // written as "-1".
                writer.WriteAttributeString("dt", "maxLength", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", myDataColumn.MaxLength.ToString());
                writer.WriteAttributeString("Selnotec", "nullable", "Selnotec:SQLRoot", myDataColumn.AllowDBNull.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                count += 1;
            }
        }
        /// <summary>
        /// Maps four CLR type names to rowset type names. Any other type, such as System.Boolean,
        /// maps to an empty string.
        /// </summary>
        private static string ConvertWorkflowToRecordSetDataType(string fromDataType)
        {
            switch (fromDataType)
            {
                case "System.String":
                    return "string";
                case "System.DateTime":
                    return "dateTime.tz";
                case "System.Double":
                    return "float";
                case "System.Int32":
                    return "int";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Serialises the DataSet without schema, runs it through the XSLT stored in the resource
        /// class, and returns the output in a new stream. The first table's name is passed to the
        /// stylesheet as the RootName parameter. The returned stream is left positioned at its end.
        /// </summary>
        private static MemoryStream XmlWriteData(DataSet oldDataset)
        {
            MemoryStream oldStream = null;
            MemoryStream newStream = null;
            XmlReader reader = null;
            XsltArgumentList args = null;
            XPathNavigator nav = null;
            oldStream = new MemoryStream();
            newStream = new MemoryStream();
            XslTransform xslt = new XslTransform();
            args = new XsltArgumentList();
            // The buffer must be rewound after writing, or the XPathDocument below would read
            // nothing.
            oldDataset.WriteXml(oldStream, System.Data.XmlWriteMode.IgnoreSchema);
            oldStream.Position = 0;
            reader = new XmlTextReader(new StringReader(DalviVio.My.Resources.Xslt.TansformWorkflowSchema2RecordSetSchema));
            xslt.Load(reader);
            XPathDocument doc = new XPathDocument(new XmlTextReader(oldStream));
            nav = doc.CreateNavigator();
            args.AddParam("RootName", "", oldDataset.Tables[0].TableName);
            xslt.Transform(nav, args, newStream);
            return newStream;
        }
        /// <summary>
        /// Copies the transformed XML into writer. Schema is copied whole, each REC becomes z:row
        /// with its attributes, and ROOT or SQLRow becomes Selnotec:SQLRow. Any other node is
        /// dropped.
        /// </summary>
        private static void XmlWriteData(XmlTextWriter writer, MemoryStream newStream, DataSet olddataset)
        {
            XmlTextReader xmlStreamReader = null;
            // The stream comes back from the transform positioned at its end, so it is rewound
            // before reading.
            newStream.Position = 0;
            xmlStreamReader = new XmlTextReader(newStream);
            // MoveToContent skips the XML declaration and any leading whitespace, so the loop
            // starts on the first element.
            xmlStreamReader.MoveToContent();
            do
            {
                if (xmlStreamReader.Name == "Schema")
                {
                    // WriteNode copies the whole Schema subtree and advances the reader past it.
                    writer.WriteNode(xmlStreamReader, false);
                    writer.Flush();
                }
                else if (xmlStreamReader.Name == "REC" && xmlStreamReader.NodeType == XmlNodeType.Element)
                {
                    writer.WriteStartElement("z", "row", "#RowsetSchema");
                    while (xmlStreamReader.MoveToNextAttribute())
                    {
                        writer.WriteStartAttribute(xmlStreamReader.Name);
                        // Each attribute name must be a column of the "Workflow" table. DateTime
                        // values are rewritten in the sortable "s" pattern, which carries no
                        // offset.
                        if (olddataset.Tables["Workflow"].Columns[xmlStreamReader.Name].DataType == typeof(System.DateTime))
                        {
                            writer.WriteValue(Convert.ToDateTime(xmlStreamReader.Value).ToString("s"));
                        }
                        else
                        {
                            writer.WriteValue(xmlStreamReader.Value);
                        }
                        writer.WriteEndAttribute();
                    }
                    writer.Flush();
                }
                else if (xmlStreamReader.Name == "REC" && xmlStreamReader.NodeType == XmlNodeType.EndElement)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                }
                else if (xmlStreamReader.Name == "ROOT" && xmlStreamReader.NodeType == XmlNodeType.Element)
                {
                    writer.WriteStartElement("Selnotec", "SQLRow", "Selnotec:SQLRoot");
                }
                else if (xmlStreamReader.Name == "ROOT" && xmlStreamReader.NodeType == XmlNodeType.EndElement)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                }
                else if (xmlStreamReader.Name == "Selnotec:SQLRow" && xmlStreamReader.NodeType == XmlNodeType.Element)
                {
                    writer.WriteStartElement("Selnotec", "SQLRow", "Selnotec:SQLRoot");
                }
                else if (xmlStreamReader.Name == "Selnotec:SQLRow" && xmlStreamReader.NodeType == XmlNodeType.EndElement)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                }
                // The reader advances one node per pass, and the loop stops when it reaches end of
                // file.
                xmlStreamReader.Read();
            } while (xmlStreamReader.ReadState != ReadState.EndOfFile);
            // Closes the DATA root element opened by XmlWriteDocumentBegining.
            writer.WriteEndElement();
            writer.Flush();
        }
        /// <summary>
        /// Starts a new debug session: the flow list is cleared and the debug file is overwritten
        /// with a single UTC timestamp line.
        /// </summary>
        public static void DEBUG()
        {
            DEBUG_FLOWS = new System.Collections.ArrayList();
            StreamWriter myFileStream = new StreamWriter("c:\\debug.txt", false, Encoding.UTF8);
            myFileStream.WriteLine("Date : " + DateTime.UtcNow.ToString("o"));
            myFileStream.Flush();
            myFileStream.Close();
        }
        /// <summary>
        /// Writes flowName to the debug file only the first time it is seen since the last DEBUG()
        /// call. Names are compared with the list's default equality.
        /// </summary>
        public static void DEBUGONCE(string flowName)
        {
            if (DEBUG_FLOWS == null)
            {
                DEBUG_FLOWS = new System.Collections.ArrayList();
            }
            if (!DEBUG_FLOWS.Contains(flowName))
            {
                DEBUG_FLOWS.Add(flowName);
                DEBUG(flowName);
            }
        }
        /// <summary>
        /// A null argument truncates the file and writes a timestamp header. Any other string is
        /// appended as one line. Each call opens and closes the file.
        /// </summary>
        public static void DEBUG(string strToWrite)
        {
            StreamWriter myFileStream;
            if (strToWrite == null)
            {
                myFileStream = new StreamWriter("c:\\debug.txt", false, Encoding.UTF8);
                myFileStream.WriteLine("Date : " + DateTime.UtcNow.ToString("o"));
            }
            else
            {
                myFileStream = new StreamWriter("c:\\debug.txt", true, Encoding.UTF8);
                myFileStream.WriteLine(strToWrite);
            }
            myFileStream.Flush();
            myFileStream.Close();
            myFileStream = null;
        }
        public static void DEBUG(Hashtable hashtable)
        {
            foreach (object key in hashtable.Keys)
            {
                // Each entry makes a separate append call. The text already ends with a newline
                // and WriteLine adds another, so entries are separated by blank lines.
                DEBUG("     \"" + key.ToString() + "\"=\"" + hashtable[key].ToString() + "\"" + Environment.NewLine);
            }
        }
        public static void DEBUG(KeyedList keyedList)
        {
            foreach (object key in keyedList.Keys)
            {
                DEBUG("     \"" + key.ToString() + "\"=\"" + keyedList[key].ToString() + "\"" + Environment.NewLine);
            }
        }
        public static void DEBUG(List<string> listString)
        {
            foreach (string stringItem in listString)
            {
                DEBUG("     \"" + stringItem + "\"" + Environment.NewLine);
            }
        }
        /// <summary>
        /// Appends the pattern, the number of matches, and each match with all of its groups. Group
        /// 0 is always the whole match.
        /// </summary>
        public static void DEBUG(Regex oRegExp, string expression)
        {
            StreamWriter myFileStream = new StreamWriter("c:\\debug.txt", true, Encoding.UTF8);
            myFileStream.WriteLine("");
            myFileStream.WriteLine("Regex Evaluated : " + oRegExp.ToString());
            MatchCollection oRegExpT = oRegExp.Matches(expression);
            myFileStream.WriteLine("Matches found : " + oRegExpT.Count);
            int i = 0;
            foreach (Match oRegMatchT in oRegExpT)
            {
                myFileStream.WriteLine("   Match : " + i++ + ": " + oRegMatchT.Value);
                myFileStream.WriteLine("      Groups : " + oRegMatchT.Groups.Count);
                int j = 0;
                foreach (Group oRegGroupT in oRegMatchT.Groups)
                {
                    myFileStream.WriteLine("         Group :" + j++ + ": " + oRegGroupT.Value);
                }
            }
            myFileStream.WriteLine("");
            myFileStream.Flush();
            myFileStream.Close();
            myFileStream = null;
        }
        public static void DEBUG(Match match)
        {
            StreamWriter myFileStream = new StreamWriter("c:\\debug.txt", true, Encoding.UTF8);
            myFileStream.WriteLine("");
            myFileStream.WriteLine("Match : " + match.Value);
            myFileStream.WriteLine("      Groups : " + match.Groups.Count);
            int j = 0;
            foreach (Group oRegGroupT in match.Groups)
            {
                myFileStream.WriteLine("         Group :" + j++ + ": " + oRegGroupT.Value);
            }
            myFileStream.WriteLine("");
            myFileStream.Flush();
            myFileStream.Close();
            myFileStream = null;
        }
        public static void DEBUG(System.Data.DataSet dataSet)
        {
            DEBUG(dataSet, false);
        }
        /// <summary>
        /// Writes to a separate data file. append chooses between adding to it (header
        /// "&gt;&gt;&gt;") and overwriting it (header "---"). Each table is written as its name and
        /// row count, then its column names, then each row with one value per line.
        /// </summary>
        public static void DEBUG(System.Data.DataSet dataSet, bool append)
        {
            StreamWriter myFileStream = new StreamWriter("c:\\debug-data.txt", append, Encoding.UTF8);
            if (append)
            {
                myFileStream.WriteLine(">>> " + DateTime.UtcNow.ToString("o") + " >>> ");
            }
            else
            {
                myFileStream.WriteLine("--- " + DateTime.UtcNow.ToString("o") + " >>> ");
            }
            foreach (DataTable myDataTable in dataSet.Tables)
            {
                myFileStream.WriteLine("TABLE [" + myDataTable.TableName + "] " + myDataTable.Rows.Count + " ROWS");
                foreach (DataColumn myDataColumn in myDataTable.Columns)
                {
                    myFileStream.WriteLine("[ " + myDataColumn.ColumnName + "]");
                }
                myFileStream.WriteLine("---");
                foreach (DataRow myDataRow in myDataTable.Rows)
                {
                    myFileStream.WriteLine("[");
                    for (int j = 0; j < myDataTable.Columns.Count; j++)
                    {
                        myFileStream.WriteLine("[ " + myDataRow[j].ToString() + "]");
                    }
                    myFileStream.WriteLine("---");
                }
                myFileStream.WriteLine("___");
            }
            myFileStream.Flush();
            myFileStream.Close();
            myFileStream = null;
        }
        /// <summary>
        /// A rootPath starting with a backslash is treated as an application path and mapped by the
        /// server; any other path is used as it is. The cutoff is the day before date, split into
        /// year, month and day for a three-level folder tree.
        /// </summary>
        public static void DeleteOldFiles(System.Web.HttpServerUtility server, string rootPath, DateTime date)
        {
            string rootPathToDelete = rootPath.StartsWith(@"\") ? server.MapPath(rootPath) : rootPath;
            DateTime yesterday = date.AddDays(-1);
            // With three levels, year folders numbered below yesterday's year are removed whole.
            // The folder equal to it is searched at the month level, and then its matching month
            // folder at the day level, where only lower day numbers are removed. Yesterday's own
            // day folder is kept.
            DeleteOldFolders(rootPathToDelete, new int[3] { yesterday.Year, yesterday.Month, yesterday.Day }, 3);
        }
        public static void DeleteOldFolders(string folderPath, int[] comparativeValues, int nbLevelsToDelete)
        {
            int i = 0;
            int currentYearMonthDayValue = 0;
            int comparativeValueAtCurrentLevel = 0;
            System.IO.DirectoryInfo[] dirs = null;

            // Recursive function braking
            if (nbLevelsToDelete == 0 || !System.IO.Directory.Exists(folderPath))
            {
                // Reaching zero levels ends the recursion, and a missing folder is ignored.
                return;
            }

            // Extract parent element of comparativeValues according to nbLevelsToDelete
            comparativeValueAtCurrentLevel = comparativeValues[comparativeValues.Length - nbLevelsToDelete];

            // Delete directories
            System.IO.DirectoryInfo foldToDelete = new System.IO.DirectoryInfo(folderPath);
            // Only direct subfolders are inspected. Names that do not parse as integers, such as
            // "logs", are skipped; "07" parses as 7.
            dirs = foldToDelete.GetDirectories();
            // for each directory
            for (i = 0; i < dirs.Length; i++)
            {
                // you can get a value from the name
                if (Int32.TryParse(dirs[i].Name, out currentYearMonthDayValue))
                {
                    // Lower numbers are deleted with all their contents, and a failed delete is
                    // ignored. An equal number recurses one level deeper with the next part of the
                    // date. Higher numbers are kept.
                    if (currentYearMonthDayValue < comparativeValueAtCurrentLevel)
                    {
                        // Delete all
                        try
                        {
                            dirs[i].Delete(true);
                        }
                        catch
                        {
                            //Impossible to delete
                        }
                    }
                    else if (currentYearMonthDayValue == comparativeValueAtCurrentLevel)
                    {
                        // Delete only same date : depth level management
                        DeleteOldFolders(folderPath + @"\" + dirs[i].Name, comparativeValues, nbLevelsToDelete - 1);
                    }
                }
            }
        }
        /// <summary>
        /// If the file exists, each token of four digits between '#' signs is compared with value.
        /// On the first difference, every token in the text is replaced with value between '#'
        /// signs and the file is rewritten. The loop walks the matches of the text as first read.
        /// </summary>
        public static void AdobeUF(string filePathName, string value)
        {
            System.IO.FileInfo f = new FileInfo(filePathName);
            Regex r = null;
            string text = null;
            if (f.Exists)
            {
                using (StreamReader sr = f.OpenText())
                {
                    text = sr.ReadToEnd();
                }
                r = new Regex("(?<id>\\#(\\d{4})\\#)", RegexOptions.IgnoreCase);
                foreach (Match m in r.Matches(text))
                {
                    if (m.Value != value)
                    {
                        text = r.Replace(text, "#" + value + "#");
                        File.WriteAllText(filePathName, text);
                    }
                }
            }
        }
        public static byte[] AdobeUF(byte[] content, string value)
        {
            Regex r = null;
            string text = null;
            // The bytes are decoded and re-encoded with Encoding.Default, the same code page both
            // ways, and the tokens are replaced as in the file overload.
            text = System.Text.Encoding.Default.GetString(content);
            r = new Regex("(?<id>\\#(\\d{4})\\#)", RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.MatchCollection matches = r.Matches(text);
            foreach (Match m in matches)
            {
                if (m.Value != value)
                {
                    text = r.Replace(text, "#" + value + "#");
                }
            }
            return Encoding.Default.GetBytes(text);
        }
        /// <summary>
        /// Appends a UTC-timestamped line to a file named after the current UTC date in folderPath,
        /// creating the folder if needed. Any exception, such as a file held by another writer,
        /// triggers an immediate retry with no pause. After ten failures the message is dropped
        /// without error.
        /// </summary>
        public static void WriteLog(string folderPath, string message)
        {
            // Multi threatability tentatives management
            int i = 0;
            int n = 10;
            // The post-increment means the loop body runs at most n times.
            while (i++ < n)
            {
                try
                {
                    // Build a file by day
                    FileInfo f = new FileInfo(folderPath + @"\" + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd") + ".log");
                    // Creating an existing directory does nothing, so this is safe to repeat on
                    // every call.
                    f.Directory.Create();
                    File.AppendAllText(f.FullName, DateTime.UtcNow.ToString("o") + " " + message + Environment.NewLine, System.Text.Encoding.UTF8);
                }
                catch
                {
                    // No log written => try me again
                    continue;
                }
                // Log written => don't try more
                break;
            }
        }
        public static string ConvertIntToString(int i)
        {
            // The result uses the current culture's number format.
            return i.ToString();
        }
    }
}
