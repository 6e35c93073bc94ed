using System;

namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
  /// <summary>
  /// Helper class to manage the GetUsersFromDir exceptions.
  /// </summary>
  public class ExceptionManager
  {
    /// <summary>
    /// The exception raised if no more specific value exists.
    /// </summary>
    public const int Default = 510;

    /// <summary>
    /// The exception raised if specific value "default directory undefined".
    /// </summary>
    public const int DefaultDirectoryUndefined = 511;

    /// <summary>
    /// The exception raised if specific value "reserved parameter".
    /// </summary>
    public const int ReservedParameter = 512;

    /// <summary>
    /// The exception raised if specific value "directory does not exist".
    /// </summary>
    public const int DirectoryNotExist = 513;

    /// <summary>
    /// The exception raised if specific value "too many files".
    /// </summary>
    public const int TooManyValues = 514;

    /// <summary>
    /// The exception raised if specific value "too many users".
    /// </summary>
    public const int TooManyRecords = 515;

    /// <summary>
    /// Gets a formatted "readable" message from a formatted exception.
    /// </summary>
    /// <param name="error">The error message.</param>
    /// <returns>The formatted message.</returns>
    public static string GetFormattedExceptionMessage(Exception error)
    {
      string message = null;

      message = error.Message;
      // Messages have the form "type#query#text" or "510#text". Without a "#", IndexOf gives -1
      // and Substring throws, and a non-numeric prefix throws FormatException, so only pass errors
      // for which IsApplicationException is true.
      switch (Convert.ToInt32(message.Substring(0, message.IndexOf("#"))))
      {
        case Default:
          // Removes the type code. For "510#2#text" the two steps leave "text".
          message = message.Substring(message.IndexOf("#") + 1);
          // Removes the query number. For "510#text" from the single-string overload, if the text
          // holds no further "#", IndexOf gives -1 and the text stays unchanged.
          message = message.Substring(message.IndexOf("#") + 1);
          break;
        case DefaultDirectoryUndefined:
          message = My.Resources.ResourcesApp.ErrorDefaultDirectoryUndefined;
          break;
        case ReservedParameter:
          message = message.Substring(message.IndexOf("#") + 1);
          // This is true when IndexOf finds a space (result >= 0), which selects the
          // "Starts"/"Ends" resources rather than "Start"/"End".
          if (message.IndexOf(" ") + 2 > 1)
          {
            message = My.Resources.ResourcesApp.ErrorReservedParameterStarts + "\"" + message.Substring(message.IndexOf("#") + 1) + "\"" + My.Resources.ResourcesApp.ErrorReservedParameterEnds;
          }
          else
          {
            message = My.Resources.ResourcesApp.ErrorReservedParameterStart + "\"" + message.Substring(message.IndexOf("#") + 1) + "\"" + My.Resources.ResourcesApp.ErrorReservedParameterEnd;
          }
          break;
        case DirectoryNotExist:
          // Leaves "query#text". The query number is then shown in brackets, for example "513#2#"
          // gives "[2] " followed by the resource text.
          message = message.Substring(message.IndexOf("#") + 1);
          message = "[" + message.Substring(0, message.IndexOf("#")) + "] " + My.Resources.ResourcesApp.ErrorDirectoryNotExist;
          break;
        case TooManyValues:
          message = My.Resources.ResourcesApp.ErrorTooManyFiles;
          break;
        case TooManyRecords:
          message = My.Resources.ResourcesApp.ErrorTooManyUsers;
          break;
      }

      // A code with no case here returns the raw message unchanged, prefixes included.
      return message;
    }

    /// <summary>
    /// Builds a formatted exception containing information about the query number in error.
    /// </summary>
    /// <param name="exceptionType">The type of the Exception.</param>
    /// <param name="queryNumber">The query number in error.</param>
    /// <param name="exceptionMessage">The initial exception.</param>
    /// <returns>The formatted exception.</returns>
    public static Exception BuildFormattedException(int exceptionType, int queryNumber, string exceptionMessage)
    {
      // A null message becomes empty, so the result always holds two "#". For example, (513, 2,
      // "x") gives "513#2#x".
      return new Exception(exceptionType + "#" + queryNumber + "#" + (exceptionMessage != null ? exceptionMessage : ""));
    }

    /// <summary>
    /// Builds a formatted exception.
    /// </summary>
    /// <param name="exceptionType">The type of the Exception.</param>
    /// <param name="queryNumber">The query number in error.</param>
    /// <returns>The formatted exception.</returns>
    public static Exception BuildFormattedException(int exceptionType, int queryNumber)
    {
      return BuildFormattedException(exceptionType, queryNumber, null);
    }
    
    /// <summary>
    /// Builds a formatted exception containing information about the default exception.
    /// </summary>
    /// <param name="exceptionMessage">The initial exception.</param>
    /// <returns>The formatted exception.</returns>
    public static Exception BuildFormattedException(string exceptionMessage)
    {
      // This form has only one "#", with no query number, and GetFormattedExceptionMessage handles
      // it in the Default case.
      return new Exception(Default + "#" + (exceptionMessage != null ? exceptionMessage : ""));
    }

    /// <summary>
    /// Builds a formatted exception.
    /// </summary>
    /// <param name="exceptionType">The type of the Exception.</param>
    /// <returns>The formatted exception.</returns>
    public static Exception BuildFormattedException(int exceptionType)
    {
      // A query number of 0 stands for "no specific query".
      return BuildFormattedException(exceptionType, 0);
    }

    /// <summary>
    /// Checks that an error is raised by the application (not by the system).
    /// </summary>
    /// <param name="error">The error.</param>
    /// <returns>Returns TRUE if the error is raised by the application (not by system).</returns>
    public static bool IsApplicationException(Exception error)
    {
      // Any code from 500 to 599 followed by "#" matches, because only the first digit and the "#"
      // position are checked.
      return error.Message.StartsWith("5") && error.Message.IndexOf("#") == 3;
    }

  }

}
