using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Xml;

namespace Selnotec.My.Globalization
{
    /// <summary>
    /// A time zone users can choose, known by its number (stored in USERS.ID_TIMEZONE and the time zone settings):
    /// the Windows time zone index, except that 0 stands for none (the first zone is 1) and 9, the default of
    /// new users, is Mountain Time. Conversions use the system's time zone rules.
    /// </summary>
    public class TimeZoneInformation
    {
        #region Fields

        // Number, system (IANA) zone id, English name.
        private static readonly object[,] zoneTable =
        {
            { 1, "Etc/GMT+12", "International Date Line West" },
            { 2, "Pacific/Honolulu", "Hawaii" },
            { 3, "America/Anchorage", "Alaska" },
            { 4, "America/Los_Angeles", "Pacific Time (US & Canada)" },
            { 9, "America/Denver", "Mountain Time (US & Canada)" },
            { 15, "America/Phoenix", "Arizona" },
            { 20, "America/Chicago", "Central Time (US & Canada)" },
            { 25, "America/Regina", "Saskatchewan" },
            { 30, "America/Mexico_City", "Guadalajara, Mexico City, Monterrey" },
            { 33, "America/Guatemala", "Central America" },
            { 35, "America/New_York", "Eastern Time (US & Canada)" },
            { 40, "America/Indiana/Indianapolis", "Indiana (East)" },
            { 45, "America/Bogota", "Bogota, Lima, Quito" },
            { 50, "America/Halifax", "Atlantic Time (Canada)" },
            { 55, "America/La_Paz", "Georgetown, La Paz, San Juan" },
            { 56, "America/Santiago", "Santiago" },
            { 60, "America/St_Johns", "Newfoundland" },
            { 65, "America/Sao_Paulo", "Brasilia" },
            { 70, "America/Cayenne", "Cayenne, Fortaleza" },
            { 73, "America/Godthab", "Greenland" },
            { 75, "Atlantic/South_Georgia", "Mid-Atlantic" },
            { 80, "Atlantic/Azores", "Azores" },
            { 83, "Atlantic/Cape_Verde", "Cape Verde Is." },
            { 85, "Europe/London", "Dublin, Edinburgh, Lisbon, London" },
            { 90, "Atlantic/Reykjavik", "Monrovia, Reykjavik" },
            { 95, "Europe/Budapest", "Belgrade, Bratislava, Budapest, Ljubljana, Prague" },
            { 100, "Europe/Warsaw", "Sarajevo, Skopje, Warsaw, Zagreb" },
            { 105, "Europe/Paris", "Brussels, Copenhagen, Madrid, Paris" },
            { 110, "Europe/Berlin", "Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna" },
            { 113, "Africa/Lagos", "West Central Africa" },
            { 115, "Europe/Bucharest", "Bucharest" },
            { 120, "Africa/Cairo", "Cairo" },
            { 125, "Europe/Helsinki", "Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius" },
            { 130, "Europe/Athens", "Athens" },
            { 135, "Asia/Jerusalem", "Jerusalem" },
            { 140, "Africa/Johannesburg", "Harare, Pretoria" },
            { 145, "Europe/Moscow", "Moscow, St. Petersburg" },
            { 150, "Asia/Riyadh", "Kuwait, Riyadh" },
            { 155, "Africa/Nairobi", "Nairobi" },
            { 158, "Asia/Baghdad", "Baghdad" },
            { 160, "Asia/Tehran", "Tehran" },
            { 165, "Asia/Dubai", "Abu Dhabi, Muscat" },
            { 170, "Asia/Yerevan", "Yerevan" },
            { 175, "Asia/Kabul", "Kabul" },
            { 180, "Asia/Yekaterinburg", "Ekaterinburg" },
            { 185, "Asia/Karachi", "Islamabad, Karachi" },
            { 190, "Asia/Kolkata", "Chennai, Kolkata, Mumbai, New Delhi" },
            { 193, "Asia/Kathmandu", "Kathmandu" },
            { 195, "Asia/Dhaka", "Dhaka" },
            { 200, "Asia/Colombo", "Sri Jayawardenepura" },
            { 201, "Asia/Novosibirsk", "Novosibirsk" },
            { 203, "Asia/Yangon", "Yangon (Rangoon)" },
            { 205, "Asia/Bangkok", "Bangkok, Hanoi, Jakarta" },
            { 207, "Asia/Krasnoyarsk", "Krasnoyarsk" },
            { 210, "Asia/Shanghai", "Beijing, Chongqing, Hong Kong, Urumqi" },
            { 215, "Asia/Singapore", "Kuala Lumpur, Singapore" },
            { 220, "Asia/Taipei", "Taipei" },
            { 225, "Australia/Perth", "Perth" },
            { 227, "Asia/Irkutsk", "Irkutsk" },
            { 230, "Asia/Seoul", "Seoul" },
            { 235, "Asia/Tokyo", "Osaka, Sapporo, Tokyo" },
            { 240, "Asia/Yakutsk", "Yakutsk" },
            { 245, "Australia/Darwin", "Darwin" },
            { 250, "Australia/Adelaide", "Adelaide" },
            { 255, "Australia/Sydney", "Canberra, Melbourne, Sydney" },
            { 260, "Australia/Brisbane", "Brisbane" },
            { 265, "Australia/Hobart", "Hobart" },
            { 270, "Asia/Vladivostok", "Vladivostok" },
            { 275, "Pacific/Guam", "Guam, Port Moresby" },
            { 280, "Pacific/Guadalcanal", "Solomon Is., New Caledonia" },
            { 285, "Pacific/Fiji", "Fiji" },
            { 290, "Pacific/Auckland", "Auckland, Wellington" },
            { 300, "Pacific/Tongatapu", "Nuku'alofa" }
        };

        private static TimeZoneInformation[] timeZones;

        private readonly TimeZoneInfo systemTimeZone;

        #endregion

        #region Constructors

        private TimeZoneInformation(int identifier, TimeZoneInfo systemTimeZone, string name)
        {
            this.Identifier = identifier;
            this.systemTimeZone = systemTimeZone;
            TimeSpan offset = systemTimeZone.BaseUtcOffset;
            this.DisplayName = string.Format(CultureInfo.InvariantCulture, "(UTC{0}{1:hh\\:mm}) {2}", offset < TimeSpan.Zero ? "-" : "+", offset.Duration(), name);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The zone's number.
        /// </summary>
        public int Identifier { get; private set; }

        /// <summary>
        /// The standard offset from UTC and the places, e.g. "(UTC-05:00) Eastern Time (US &amp; Canada)".
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The zone as a Win32 TIME_ZONE_INFORMATION: biases in minutes to add to local time to get UTC, and the
        /// yearly daylight saving rule in force this year.
        /// </summary>
        public TimeZoneStructure NativeStructure
        {
            get
            {
                TimeZoneStructure structure = new TimeZoneStructure();
                structure.Bias = -(int)this.systemTimeZone.BaseUtcOffset.TotalMinutes;
                structure.StandardName = this.systemTimeZone.StandardName;
                structure.DaylightName = this.systemTimeZone.DaylightName;
                int year = DateTime.UtcNow.Year;
                foreach (TimeZoneInfo.AdjustmentRule rule in this.systemTimeZone.GetAdjustmentRules())
                {
                    // Some systems give one rule per daylight saving period (and rules without daylight
                    // saving in between), others one rule for many years: either way the rule of this year
                    // with daylight saving is taken.
                    if (rule.DateStart.Year <= year && rule.DateEnd.Year >= year && rule.DaylightDelta != TimeSpan.Zero)
                    {
                        structure.DaylightBias = -(int)rule.DaylightDelta.TotalMinutes;
                        structure.DaylightDate = ToSystemTime(rule.DaylightTransitionStart);
                        structure.StandardDate = ToSystemTime(rule.DaylightTransitionEnd);
                    }
                }
                return structure;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts a UTC date and time to the time of this zone.
        /// </summary>
        public DateTime ToLocalTime(DateTime utcDateTime)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), this.systemTimeZone);
        }

        /// <summary>
        /// Converts a date and time of this zone to UTC. A time skipped when clocks go forward is read as the
        /// hour after.
        /// </summary>
        public DateTime ToUtcTime(DateTime localDateTime)
        {
            DateTime local = DateTime.SpecifyKind(localDateTime, DateTimeKind.Unspecified);
            if (this.systemTimeZone.IsInvalidTime(local))
            {
                local = local.AddHours(1);
            }
            return TimeZoneInfo.ConvertTimeToUtc(local, this.systemTimeZone);
        }

        /// <summary>
        /// True when daylight saving time is in force in this zone at the given UTC date and time.
        /// </summary>
        public bool IsDaylightSavingTime(DateTime utcDateTime)
        {
            return this.systemTimeZone.IsDaylightSavingTime(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc));
        }

        public static DateTime ToLocalTime(TimeZoneInformation timeZone, DateTime utcDateTime)
        {
            return timeZone.ToLocalTime(utcDateTime);
        }

        public static DateTime ToUtcTime(TimeZoneInformation timeZone, DateTime localDateTime)
        {
            return timeZone.ToUtcTime(localDateTime);
        }

        /// <summary>
        /// The zones known on this system, as offered to users (ordered by display name).
        /// </summary>
        public static TimeZoneInformation[] GetTimeZones()
        {
            return GetTimeZones(true);
        }

        /// <summary>
        /// The zones known on this system: ordered by display name when sortByDisplayName is true (as offered
        /// to users), else by identifier.
        /// </summary>
        public static TimeZoneInformation[] GetTimeZones(bool sortByDisplayName)
        {
            if (timeZones == null)
            {
                List<TimeZoneInformation> zones = new List<TimeZoneInformation>();
                for (int i = 0; i < zoneTable.GetLength(0); i++)
                {
                    try
                    {
                        zones.Add(new TimeZoneInformation((int)zoneTable[i, 0], TimeZoneInfo.FindSystemTimeZoneById((string)zoneTable[i, 1]), (string)zoneTable[i, 2]));
                    }
                    catch (TimeZoneNotFoundException)
                    {
                        // A zone missing from this system's time zone database is not offered.
                    }
                }
                timeZones = zones.ToArray();
            }

            TimeZoneInformation[] result = (TimeZoneInformation[])timeZones.Clone();
            if (sortByDisplayName)
            {
                // The display names start with the offset, so this orders west to east, as the table does.
                Array.Sort(result, (a, b) => a.systemTimeZone.BaseUtcOffset != b.systemTimeZone.BaseUtcOffset ? a.systemTimeZone.BaseUtcOffset.CompareTo(b.systemTimeZone.BaseUtcOffset) : string.CompareOrdinal(a.DisplayName, b.DisplayName));
            }
            return result;
        }

        /// <summary>
        /// The zone with the given identifier, or null.
        /// </summary>
        public static TimeZoneInformation GetTimeZone(int identifier)
        {
            foreach (TimeZoneInformation timeZone in GetTimeZones(false))
            {
                if (timeZone.Identifier == identifier)
                {
                    return timeZone;
                }
            }
            return null;
        }

        /// <summary>
        /// The zone of this server: the same system zone, else the first with the same offset and daylight
        /// saving, else the first with the same offset.
        /// </summary>
        public static TimeZoneInformation GetDefaultTimeZone()
        {
            TimeZoneInfo local = TimeZoneInfo.Local;
            TimeZoneInformation[] zones = GetTimeZones(false);
            TimeZoneInformation result = Array.Find(zones, z => z.systemTimeZone.Id == local.Id)
                ?? Array.Find(zones, z => z.systemTimeZone.BaseUtcOffset == local.BaseUtcOffset && z.systemTimeZone.SupportsDaylightSavingTime == local.SupportsDaylightSavingTime)
                ?? Array.Find(zones, z => z.systemTimeZone.BaseUtcOffset == local.BaseUtcOffset);
            return result ?? GetTimeZone(90);
        }

        /// <summary>
        /// The zone as a JSON object (Identifier, DisplayName, Bias, DaylightBias, StandardName, DaylightName,
        /// IsDaylightSavingTime now), or null for an unknown identifier.
        /// </summary>
        public static string GetTimeZoneJson(int identifier)
        {
            TimeZoneInformation timeZone = GetTimeZone(identifier);
            return timeZone == null ? null : new JavaScriptSerializer().Serialize(timeZone.GetDescription());
        }

        /// <summary>
        /// The same description as <see cref="GetTimeZoneJson"/>, as a TimeZone XML element.
        /// </summary>
        public static string GetTimeZoneXml(int identifier)
        {
            TimeZoneInformation timeZone = GetTimeZone(identifier);
            if (timeZone == null)
            {
                return null;
            }

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("TimeZone");
            document.AppendChild(root);
            foreach (KeyValuePair<string, object> item in timeZone.GetDescription())
            {
                XmlElement element = document.CreateElement(item.Key);
                element.InnerText = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
                root.AppendChild(element);
            }
            return document.OuterXml;
        }

        private Dictionary<string, object> GetDescription()
        {
            TimeZoneStructure structure = this.NativeStructure;
            return new Dictionary<string, object>
            {
                { "Identifier", this.Identifier },
                { "DisplayName", this.DisplayName },
                { "Bias", structure.Bias },
                { "DaylightBias", structure.DaylightBias },
                { "StandardName", structure.StandardName },
                { "DaylightName", structure.DaylightName },
                { "IsDaylightSavingTime", this.IsDaylightSavingTime(DateTime.UtcNow) }
            };
        }

        private static SystemTime ToSystemTime(TimeZoneInfo.TransitionTime transition)
        {
            SystemTime time = new SystemTime();
            time.Month = (short)transition.Month;
            time.Hour = (short)transition.TimeOfDay.Hour;
            time.Minute = (short)transition.TimeOfDay.Minute;
            if (transition.IsFixedDateRule)
            {
                time.Day = (short)transition.Day;
            }
            else
            {
                time.Day = (short)transition.Week;
                time.DayOfWeek = (short)transition.DayOfWeek;
            }
            return time;
        }

        #endregion
    }
}
