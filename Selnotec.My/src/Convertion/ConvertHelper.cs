  /*
   * Converts text into typed values that fall back to a default, maps day-number strings to
   * DayOfWeek values and reads a stream into a byte array. All methods are static and independent,
   * with no shared state or call order.
   */
  using System;
  using System.IO;
  using System.Globalization;

namespace Selnotec.My.Convertion {
	public class ConvertHelper {
		#region Methodes
		/// <summary>
		/// Returns true when Convert.ToInt32 accepts the value; any exception it throws, such as a
		/// format or overflow failure, gives false.
		/// </summary>
		public static bool IsInt32(object value) {
			try {
				Convert.ToInt32(value);
			} catch (Exception) {
				return false;
			}
			return true;
		}

		public static int Parse(string value, int defaultValue) {
			if (value == null) {
				return defaultValue;
			}

			int result;
			// TryParse reads with the current culture, and text it rejects falls through to the
			// default.
			if (int.TryParse(value, out result)) {
				return result;
			}

			return defaultValue;
		}

		public static double Parse(string value, double defaultValue) {
			if (value == null) {
				return defaultValue;
			}

			double result;
			if (double.TryParse(value, out result)) {
				return result;
			}

			return defaultValue;
		}

		public static bool Parse(string value, bool defaultValue) {
			if (value == null) {
				return defaultValue;
			}
			// Only "Y", in any case, means true; any other non-null text gives false, not the
			// default.
			return value.ToUpperInvariant() == "Y";
		}

		public static TimeSpan Parse(string value, TimeSpan defaultValue) {
			if (value == null) {
				return defaultValue;
			}

			// Text with a colon is read as a time span, such as "01:30"; text without one is a
			// number of hours in invariant culture, so "1.5" gives 1 h 30 min.
			if (value.Contains(":")) {
				TimeSpan result;
				if (TimeSpan.TryParse(value, out result)) {
					return result;
				}
				return defaultValue;
			}

			return TimeSpan.FromHours(double.Parse(value, CultureInfo.InvariantCulture));
		}

		public static DateTime Parse(string value, DateTime defaultValue) {
			if (value == null) {
				return defaultValue;
			}

			DateTime result;
			if (DateTime.TryParse(value, out result)) {
				return result;
			}

			return defaultValue;
		}

		/// <summary>
		/// Reads a value of any type from text (an enumeration by name or number, any other type through its
		/// type converter); null or unreadable text gives the default.
		/// </summary>
		public static T Parse<T>(string value, T defaultValue) {
			if (value == null) {
				return defaultValue;
			}

			try {
				if (typeof(T).IsEnum) {
					return (T)Enum.Parse(typeof(T), value, true);
				}
				return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value);
			} catch (Exception) {
				return defaultValue;
			}
		}

		public static DayOfWeek[] ConvertDaysOfWeek(string[] daysOfWeek) {
			// A null or empty array, or one holding a single empty string, gives null rather than
			// an empty array.
			if (daysOfWeek == null || daysOfWeek.Length == 0 || (daysOfWeek.Length == 1 && daysOfWeek[0] == String.Empty)) {
				return null;
			}

			DayOfWeek[] days = new DayOfWeek[daysOfWeek.Length];

			int j = 0;
			// j counts the kept days: an unknown entry steps j back so the next match overwrites
			// its slot, so {"2","x","7"} gives {Monday, Saturday} after the resize.
			for (int i = 0; i < daysOfWeek.Length; i++, j++) {
				switch(daysOfWeek[i]) {
					case "1":
						days[j] = DayOfWeek.Sunday;
						break;
					case "2":
						days[j] = DayOfWeek.Monday;
						break;
					case "3":
						days[j] = DayOfWeek.Tuesday;
						break;
					case "4":
						days[j] = DayOfWeek.Wednesday;
						break;
					case "5":
						days[j] = DayOfWeek.Thursday;
						break;
					case "6":
						days[j] = DayOfWeek.Friday;
						break;
					case "7":
						days[j] = DayOfWeek.Saturday;
						break;
					default:
						j--;
						break;
				}
			}

			Array.Resize(ref days, j);
			return days;
		}

		public static byte[] StreamToByteArray(Stream stream) {
			return StreamToByteArray(stream, 32768);
		}

		public static byte[] StreamToByteArray(Stream stream, int bufferLength) { 
			// buffer
			byte[] buffer = new byte[bufferLength];
			int totalBufferRead = 0;
			while (true) { 
				int bufferRead = stream.Read(buffer, totalBufferRead, buffer.Length - totalBufferRead); 
				if (bufferRead <= 0) {
					break; 
				}
				totalBufferRead += bufferRead;
				// A full buffer probes one more byte. At end of stream the full buffer is returned
				// as it is; otherwise the buffer doubles and keeps that byte, so length 4 with 5
				// bytes gives an 8-byte buffer holding 5.
				if (totalBufferRead == buffer.Length) { 
					int value = stream.ReadByte(); 
					if (value == -1) { 
						return buffer; 
					}
					byte[] newBuffer = new byte[buffer.Length * 2]; 
					Array.Copy(buffer, newBuffer, buffer.Length); 
					newBuffer[totalBufferRead] = (byte) value; 
					buffer = newBuffer; 
					totalBufferRead++; 
				}
			}

			// Trims the buffer down to the bytes actually read.
			byte[] byteArray = new byte[totalBufferRead];
			Array.Copy(buffer, byteArray, totalBufferRead);
			return byteArray;
		}
		#endregion
	}
}
