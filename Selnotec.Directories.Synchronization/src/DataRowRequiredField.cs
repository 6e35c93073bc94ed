/*
 * Immutable value pairing a column name with the message to report for it and with whether that
 * problem counts as fatal.
 */
namespace Selnotec.Directories.Synchronization;

public readonly struct DataRowRequiredField
{
    public string ColumnName { get; }

    public string ErrorMessage { get; }

    public bool FatalError { get; }

    public DataRowRequiredField(string columnName, string errorMessage, bool fatalError)
    {
        ColumnName = columnName;
        ErrorMessage = errorMessage;
        FatalError = fatalError;
    }
}
