using System;

namespace Selnotec.My.Globalization
{
    /// <summary>
    /// Same fields, order and types as the Win32 SYSTEMTIME structure. In a time zone's StandardDate and
    /// DaylightDate, Month 0 means the zone has no daylight saving time, Year 0 means a yearly rule, and
    /// Day is then the week of the month (1 to 5, 5 meaning the last) on which DayOfWeek falls.
    /// </summary>
    public struct SystemTime
    {
        public Int16 Year;
        public Int16 Month;
        public Int16 DayOfWeek;
        public Int16 Day;
        public Int16 Hour;
        public Int16 Minute;
        public Int16 Second;
        public Int16 Milliseconds;
    }
}
