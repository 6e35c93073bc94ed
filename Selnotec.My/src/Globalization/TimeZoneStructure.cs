/*
 * Groups a time zone's bias values, its standard and daylight names, and their SystemTime dates as
 * public fields of one value type.
 */
using System;

namespace Selnotec.My.Globalization
{
    #region RegisterTimeZoneInfo

    public struct TimeZoneStructure
    {
        public Int32 Bias;
        public String StandardName;
        public SystemTime StandardDate;
        public Int32 StandardBias;
        public String DaylightName;
        public SystemTime DaylightDate;
        public Int32 DaylightBias;
    }

    #endregion
}
