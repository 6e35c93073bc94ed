using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Selnotec.My.Text {
	/// <summary>
	/// Text helpers, also callable as string extensions.
	/// </summary>
	public static class StringsHelper {
		#region Methodes
		/// <summary>
		/// Escapes a text for a JavaScript string literal (single or double quoted, also inside unescape()):
		/// every character other than an ASCII letter, digit or space is written as \uXXXX.
		/// </summary>
		public static string FormatUnicodeStringToHexa(this string text) {
			if (string.IsNullOrEmpty(text)) {
				return string.Empty;
			}

			StringBuilder result = new StringBuilder(text.Length * 2);
			foreach (char c in text) {
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == ' ') {
					result.Append(c);
				} else {
					result.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Cuts a text longer than maxLength characters so that, with the "..." appended, it is maxLength long.
		/// </summary>
		public static string Ellipses(this string text, int maxLength) {
			if (text == null || text.Length <= maxLength) {
				return text;
			}
			if (maxLength <= 3) {
				return text.Substring(0, Math.Max(maxLength, 0));
			}
			return text.Substring(0, maxLength - 3) + "...";
		}

		/// <summary>
		/// Joins the items of a collection, as text, with the separator.
		/// </summary>
		public static string Join(string separator, ICollection items) {
			List<string> texts = new List<string>();
			if (items != null) {
				foreach (object item in items) {
					texts.Add(Convert.ToString(item, CultureInfo.InvariantCulture));
				}
			}
			return string.Join(separator, texts.ToArray());
		}

		/// <summary>
		/// Joins the values of one column of the rows with the separator.
		/// </summary>
		public static string Join(string separator, DataRowCollection rows, string columnName) {
			return Join(separator, rows, new string[] { columnName }, "{0}");
		}

		/// <summary>
		/// Joins the rows with the separator, each row written by the format pattern whose {0}, {1}… are the given columns.
		/// </summary>
		public static string Join(string separator, DataRowCollection rows, string[] columnNames, string pattern) {
			List<string> texts = new List<string>();
			foreach (DataRow row in rows) {
				object[] values = new object[columnNames.Length];
				for (int i = 0; i < columnNames.Length; i++) {
					values[i] = row[columnNames[i]] == DBNull.Value ? string.Empty : row[columnNames[i]];
				}
				texts.Add(string.Format(pattern, values));
			}
			return string.Join(separator, texts.ToArray());
		}

		/// <summary>
		/// Turns a text into an identifier: accents removed, every character other than a letter, digit or
		/// underscore replaced by an underscore, cut to maxLength characters, and upper-cased when asked.
		/// </summary>
		public static string ConvertStringToLiteralIdentifier(string text, int maxLength, bool toUpperCase) {
			if (text == null) {
				return null;
			}

			StringBuilder result = new StringBuilder(text.Length);
			foreach (char c in text.Trim().Normalize(NormalizationForm.FormD)) {
				if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) {
					continue;
				}
				result.Append((c < 128 && char.IsLetterOrDigit(c)) || c == '_' ? c : '_');
			}

			string identifier = result.ToString();
			if (identifier.Length > maxLength) {
				identifier = identifier.Substring(0, maxLength);
			}
			return toUpperCase ? identifier.ToUpperInvariant() : identifier;
		}
		#endregion
	}
}
