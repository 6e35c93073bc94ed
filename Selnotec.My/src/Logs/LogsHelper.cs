using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Selnotec.My.Logs {
	/// <summary>
	/// Writes application log files.
	/// </summary>
	public static class LogsHelper {
		#region Enums
		/// <summary>
		/// Log levels, from none (0, the default) to everything. A configured level writes the entries of its
		/// own level and below; several names stand for the same level.
		/// </summary>
		public enum LogLevel {
			None = 0,
			NONE = None,
			Error = 1,
			ErrorsOnly = Error,
			Errors = Error,
			Low = Error,
			Information = 2,
			INFO = Information,
			Informative = Information,
			Debug = 3,
			DEBUG = Debug,
			VerboseError = Debug,
			Debugging = Debug,
			All = 4,
			Maximum = All
		}
		#endregion

		#region Classes
		/// <summary>
		/// Appends timestamped lines to a log file.
		/// </summary>
		public static class LogFile {
			/// <summary>
			/// Appends the text to the file, on its own line after the UTC date and time and a ";".
			/// </summary>
			public static void WriteLogEntry(string filePath, string text) {
				WriteLogEntry(filePath, text, false);
			}

			/// <summary>
			/// Appends the text to the file, first creating the file's folder when createDirectory is true.
			/// </summary>
			public static void WriteLogEntry(string filePath, string text, bool createDirectory) {
				if (createDirectory) {
					string folder = Path.GetDirectoryName(filePath);
					if (!string.IsNullOrEmpty(folder)) {
						Directory.CreateDirectory(folder);
					}
				}
				string line = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + ";" + text + Environment.NewLine;
				File.AppendAllText(filePath, line, Encoding.UTF8);
			}

			/// <summary>
			/// Appends the text when logging is on (currentLogLevel above None) and the entry's level is not above it.
			/// </summary>
			public static void WriteLogEntry(string filePath, string text, LogLevel currentLogLevel, LogLevel messageLogLevel) {
				if (currentLogLevel > LogLevel.None && messageLogLevel <= currentLogLevel) {
					WriteLogEntry(filePath, text, true);
				}
			}
		}
		#endregion
	}
}
