using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Selnotec.My.Convertion;
using Selnotec.My.Globalization;

namespace Selnotec.My.DateTimes {
	/// <summary>
	/// Date arithmetic, in calendar time or in working time.
	/// </summary>
	public static class DateTimesHelper {
		#region Fields
		/// <summary>
		/// Days off read from the country files, by file path and last write time.
		/// </summary>
		private static readonly Dictionary<string, HashSet<string>> daysOffFiles = new Dictionary<string, HashSet<string>>();
		#endregion

		#region Properties
		/// <summary>
		/// The current UTC date and time as an XML Schema dateTime, e.g. "2024-03-05T09:07:02.125Z".
		/// </summary>
		public static string UniversalXsdNow {
			get { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }
		}
		#endregion

		#region Methodes
		/// <summary>
		/// Adds a number of intervals to a date. The interval name is case-insensitive: year, quarter (3 months),
		/// month, week (7 days), day, hour, minute or second; any other name throws.
		/// </summary>
		public static DateTime DateAdd(string interval, int number, DateTime date) {
			switch ((interval ?? string.Empty).ToLowerInvariant()) {
				case "year":
					return date.AddYears(number);
				case "quarter":
					return date.AddMonths(number * 3);
				case "month":
					return date.AddMonths(number);
				case "week":
					return date.AddDays(number * 7);
				case "day":
					return date.AddDays(number);
				case "hour":
					return date.AddHours(number);
				case "minute":
					return date.AddMinutes(number);
				case "second":
					return date.AddSeconds(number);
				default:
					throw new ArgumentException("Unrecognized interval: " + interval, "interval");
			}
		}

		/// <summary>
		/// Adds an interval of working time to a UTC date and returns the UTC due date. Working time runs from
		/// workHourStart to workHourEnd in the engine time zone (the server's when the zone is 0 or less) on days
		/// that are not off: week days off (codes 1 = Sunday to 7 = Saturday), special days off ("d/M", every year)
		/// and the country's days off (file DaysOff.{country}.resx in resourcesPath). The start is first moved into
		/// working time; years and months are added as calendar time, days count working days, hours, minutes and
		/// seconds count working time; a due date on a day off moves to the next working day.
		/// </summary>
		public static DateTime AddWorkerDay(int engineTimeZone, string unit, int interval, DateTime startUtc,
			TimeSpan workHourStart, TimeSpan workHourEnd, string resourcesPath, string[] specialDaysOff,
			string countryDaysOff, string[] weekDaysOff) {
			DayOfWeek[] daysOff = ConvertHelper.ConvertDaysOfWeek(weekDaysOff);
			TimeZoneInformation timeZone = engineTimeZone > 0 ? TimeZoneInformation.GetTimeZone(engineTimeZone) : null;
			Func<DateTime, bool> isOff = d => IsDateOff(resourcesPath, "DaysOff", countryDaysOff, d, specialDaysOff, daysOff);
			Func<DateTime, DateTime> nextDayStart = d => d.Date.AddDays(1).Add(workHourStart);
			unit = (unit ?? string.Empty).ToLowerInvariant();

			DateTime date = timeZone != null ? timeZone.ToLocalTime(startUtc) : DateTime.SpecifyKind(startUtc, DateTimeKind.Utc).ToLocalTime();

			// Move the start into working time.
			if (isOff(date) || date.TimeOfDay >= workHourEnd) {
				date = nextDayStart(date);
			} else if (date.TimeOfDay < workHourStart) {
				date = date.Date.Add(workHourStart);
			}
			while (isOff(date)) {
				date = date.AddDays(1);
			}

			if (unit == "year") {
				date = date.AddYears(interval);
			} else if (unit == "month") {
				date = date.AddMonths(interval);
			} else if (unit == "day") {
				// Each working day passed counts one; days off are passed without counting.
				for (int remainingDays = interval; remainingDays > 0; date = date.AddDays(1)) {
					if (!isOff(date)) {
						remainingDays--;
					}
				}
			} else if (unit == "hour" || unit == "minute" || unit == "second") {
				double remainingSeconds = unit == "hour" ? interval * 3600d : unit == "minute" ? interval * 60d : interval;
				while (remainingSeconds > 0) {
					if (isOff(date)) {
						date = date.AddDays(1);
						continue;
					}
					double leftToday = (workHourEnd - date.TimeOfDay).TotalSeconds;
					if (remainingSeconds < leftToday) {
						date = date.AddSeconds(remainingSeconds);
						remainingSeconds = 0;
					} else {
						// What fills the rest of the day carries over to the start of the next one.
						remainingSeconds -= leftToday;
						date = nextDayStart(date);
					}
				}
			}

			while (isOff(date)) {
				date = date.AddDays(1);
			}

			return timeZone != null ? timeZone.ToUtcTime(date) : DateTime.SpecifyKind(date, DateTimeKind.Local).ToUniversalTime();
		}

		/// <summary>
		/// True when the date falls on a week day off, on a special day off ("d/M", every year) or on a day off
		/// listed in the file {fileName}.{cultureName}.resx of the folder, whose values are "d/M" (every year) or
		/// "yyyy-MM-dd" dates. A missing file lists no day.
		/// </summary>
		public static bool IsDateOff(string folderPath, string fileName, string cultureName, DateTime date,
			string[] specialDaysOff, DayOfWeek[] weekDaysOff) {
			if (weekDaysOff != null && Array.IndexOf(weekDaysOff, date.DayOfWeek) > -1) {
				return true;
			}

			string yearly = date.Day.ToString(CultureInfo.InvariantCulture) + "/" + date.Month.ToString(CultureInfo.InvariantCulture);
			if (specialDaysOff != null) {
				foreach (string specialDayOff in specialDaysOff) {
					if (SameYearlyDay(specialDayOff, yearly)) {
						return true;
					}
				}
			}

			HashSet<string> fileDaysOff = ReadDaysOffFile(Path.Combine(folderPath ?? string.Empty, fileName + "." + cultureName + ".resx"));
			return fileDaysOff.Contains(yearly) || fileDaysOff.Contains(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}

		private static bool SameYearlyDay(string dayOff, string yearly) {
			string[] parts = (dayOff ?? string.Empty).Trim().Split('/');
			int day, month;
			return parts.Length == 2 && int.TryParse(parts[0], out day) && int.TryParse(parts[1], out month)
				&& yearly == day.ToString(CultureInfo.InvariantCulture) + "/" + month.ToString(CultureInfo.InvariantCulture);
		}

		private static HashSet<string> ReadDaysOffFile(string path) {
			HashSet<string> daysOff = new HashSet<string>();
			if (!File.Exists(path)) {
				return daysOff;
			}

			string key = path + "|" + File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture);
			lock (daysOffFiles) {
				if (daysOffFiles.TryGetValue(key, out daysOff)) {
					return daysOff;
				}
				daysOff = new HashSet<string>();
				XmlDocument document = new XmlDocument();
				document.Load(path);
				foreach (XmlNode value in document.SelectNodes("/root/data/value")) {
					string text = value.InnerText.Trim();
					DateTime fullDate;
					if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fullDate)) {
						daysOff.Add(text);
					} else {
						string[] parts = text.Split('/');
						int day, month;
						if (parts.Length == 2 && int.TryParse(parts[0], out day) && int.TryParse(parts[1], out month)) {
							daysOff.Add(day.ToString(CultureInfo.InvariantCulture) + "/" + month.ToString(CultureInfo.InvariantCulture));
						}
					}
				}
				daysOffFiles[key] = daysOff;
			}
			return daysOff;
		}
		#endregion
	}
}
