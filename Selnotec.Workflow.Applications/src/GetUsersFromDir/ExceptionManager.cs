/*
 * Encodes application errors as plain Exceptions whose message has the form
 * "type;queryNumber;text", and turns such messages back into user-facing text. The
 * BuildFormattedException overloads produce that format. IsApplicationException recognizes it by a
 * "51" prefix with the first semicolon at index 3. GetFormattedExceptionMessage reads the leading
 * code and either picks a resource string or strips the prefix. It throws on messages that lack a
 * numeric code followed by a semicolon.
 */
using System;
namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
    public class ExceptionManager
    {
        //generals error messages

        public const int Default = 510;
        public const int DefaultDirectoryUndefined = 511;
        public const int ReservedParameter = 512;
        public const int DirectoryNotExist = 513;
        public const int TooManyValues = 514;
        public const int TooManyRecords = 515;

        /// <summary>
        /// Error codes thrown by the service manager, one for each code above
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Each member is set from the constant with the same meaning, so casting a member to
            /// int gives the code the switch below matches. Default and TooManyRecords have no
            /// member here.
            /// </summary>
            MissingDefaultDirectory = DefaultDirectoryUndefined,
            Query = ReservedParameter,
            DirectoryNotExist = ExceptionManager.DirectoryNotExist,
            TooManyValues = ExceptionManager.TooManyValues
        }

        public static string GetFormattedExceptionMessage(Exception error)
        {
            string returnStr = error.Message;
            // For "513;2;x" the code is 513. A message without ';' gives IndexOf -1, and Substring
            // then throws; a non-numeric prefix makes Convert.ToInt32 throw.
            int type = Convert.ToInt32(returnStr.Substring(0, returnStr.IndexOf(";", StringComparison.Ordinal))); 
            switch (type)
            {
                 case ExceptionManager.Default:
                    // The two skips drop the type and query-number fields: "510;0;Disk full"
                    // becomes "0;Disk full" and then "Disk full".
                    returnStr = returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1); 
                    returnStr = returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1); 
                    break;
                case ExceptionManager.DefaultDirectoryUndefined:
                    returnStr = Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorDefaultDirectory;
                    break;
                case ExceptionManager.ReservedParameter:
                    returnStr = returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1); 
                    // returnStr is now "queryNumber;names". The test is true whenever a comma
                    // occurs, so a list such as "3;A,B" takes the plural wording and a single name
                    // takes the singular.
                    if (returnStr.IndexOf(",", StringComparison.Ordinal) + 2 > 1) { 
                        returnStr = Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorReservedParametersBegin_N + 
                                        " " + returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1) +
                                        " " + Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorReservedParametersEnd_N;
                    }
                    else {
                        returnStr = Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorReservedParametersBegin_1 +
                                        " " + returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1) +
                                        " " + Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorReservedParametersEnd_1;
                    }
                    break;
                case ExceptionManager.DirectoryNotExist:
                    returnStr = returnStr.Substring(returnStr.IndexOf(";", StringComparison.Ordinal) + 1);
                    // "513;2;x" becomes "2;x" and then "QUERY2_DIR " plus the resource text. This
                    // relies on the second semicolon, which BuildFormattedException always writes,
                    // even for a null message.
                    returnStr = "QUERY" + returnStr.Substring(0, returnStr.IndexOf(";", StringComparison.Ordinal)) + "_DIR " + Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorDirectoryNotExist;
                    break;
				case ExceptionManager.TooManyValues:
                    returnStr = Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorTooManyValues;
                    break;
				case ExceptionManager.TooManyRecords:
                    returnStr = Selnotec.Workflow.Applications.GetUsersFromDir.Resource.ErrorTooManyRecords;
                    break;
            }
            // Codes not handled by the switch, for example 516, return the raw message with its
            // prefix.
            return returnStr;
        }

        public static Exception BuildFormattedException(int exceptionType, int queryNumber, string exceptionMessage)
		{
		    // A null message concatenates as empty, so code 511 with query 0 yields "511;0;".
		    return new Exception(exceptionType + ";" + queryNumber + ";" + exceptionMessage);
        }

        public static Exception BuildFormattedException(int exceptionType, int queryNumber)
        {
            return ExceptionManager.BuildFormattedException(exceptionType, queryNumber, null);
        }

        public static Exception BuildFormattedException(string exceptionMessage)
        {
            return new Exception(ExceptionManager.Default + ";0;" + exceptionMessage);
        }

        public static Exception BuildFormattedException(int exceptionType)
        {
            return ExceptionManager.BuildFormattedException(exceptionType, 0, null);
        }

        public static bool IsApplicationException(Exception error)
        {
            // "513;2;x" passes; "5130;x" fails because its first semicolon is at index 4.
            return (error.Message.StartsWith("51") == true && error.Message.IndexOf(";", StringComparison.Ordinal) == 3);
        }
    }
}
