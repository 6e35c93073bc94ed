/*
 * Represents one synchronization log line and converts it to and from a tab-separated text holding
 * the date, message, color and the error and warning flags as Y or N. Constructors parse that
 * text, treat unparsable text as a red error message stamped with the current universal time, or
 * set fields directly; the object type is stored as its enum literal. Type, Action, Bold and
 * DisplayDate are not part of the text, so a round trip through ToString keeps only the first five
 * fields.
 */
using System.Text.RegularExpressions;
using Selnotec.My.DateTimes;
using Selnotec.My.Enums;

namespace Selnotec.Directories.Synchronization;

public class SynchronizationRowLog
{
    public string XsdDate { get; set; }

    public string Message { get; set; }

    public string Color { get; set; }

    public string Type { get; set; }

    public string Action { get; set; }

    public bool Error { get; set; }

    public bool Warning { get; set; }

    public bool Bold { get; set; }

    public bool DisplayDate { get; set; } = true;

    public SynchronizationRowLog()
    {
    }

    public SynchronizationRowLog(string tabSerializedLog,
        SynchronizationManager.ObjectTypes type)
    {
        // The check is unanchored, so any text with at least four tabs is parsed; t[3] and t[4]
        // count as set only when they are exactly Y. Example: d\tm\tred\tN\tY gives Error false
        // and Warning true.
        if (IsSerializedRowLog(tabSerializedLog))
        {
            var t = tabSerializedLog.Split('\t');

            XsdDate = t[0];
            Message = t[1];
            Color = t[2];
            Type = EnumsHelper.GetEnumLiteral(type);
            Error = t[3] == "Y";
            Warning = t[4] == "Y";
        }
        else
        {
            XsdDate = DateTimesHelper.UniversalXsdNow;
            Message = tabSerializedLog;
            Color = "red";
            Type = EnumsHelper.GetEnumLiteral(type);
            Error = true;
        }
    }

    public SynchronizationRowLog(string xsdDate, string message, string color, bool error,
        SynchronizationManager.ObjectTypes type)
    {
        XsdDate = xsdDate;
        Message = message;
        Color = color;
        Type = EnumsHelper.GetEnumLiteral(type);
        Error = error;
    }

    public SynchronizationRowLog(string message, string color, bool error, bool bold,
        SynchronizationManager.ObjectTypes type)
    {
        XsdDate = DateTimesHelper.UniversalXsdNow;
        Message = message;
        Color = color;
        Type = EnumsHelper.GetEnumLiteral(type);
        Error = error;
        Bold = bold;
    }

    public SynchronizationRowLog(string message, string color, bool error, bool bold)
        : this(message, color, error, bold,
            SynchronizationManager.ObjectTypes.None)
    {
    }

    public override string ToString()
    {
        var serializedRow = XsdDate + "\t" + Message + "\t" + Color + "\t" +
                            (Error ? "Y" : "N") + "\t" + (Warning ? "Y" : "N");

        return serializedRow;
    }

    public static bool IsSerializedRowLog(string input)
    {
        return Regex.IsMatch(input, @"[^\t]*\t[^\t]*\t[^\t]*\t[^\t]*\t.*");
    }
}
