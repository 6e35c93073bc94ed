using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Selnotec.My.Collections;

namespace Selnotec.My.Globalization {
	/// <summary>
	/// Cultures offered to users, and culture-dependent names and patterns.
	/// </summary>
	public static class CulturesHelper {
		#region Enums
		/// <summary>
		/// Which name of a culture the lists give as value.
		/// </summary>
		public enum CultureLiteralName {
			/// <summary>English name, e.g. "French (France)".</summary>
			EnglishCultureName,
			/// <summary>Name in the culture's own language, e.g. "français (France)".</summary>
			NativeName,
			/// <summary>Native name starting with a capital, e.g. "Français (France)".</summary>
			Native,
			/// <summary>Native name of the language alone, starting with a capital, e.g. "Français".</summary>
			Neutral
		}
		#endregion

		#region Methodes
		/// <summary>
		/// True when the code names a specific culture (language and country) known to the system.
		/// </summary>
		public static bool IsCultureSupported(string cultureName) {
			if (string.IsNullOrEmpty(cultureName)) {
				return false;
			}
			try {
				CultureInfo culture = CultureInfo.GetCultureInfo(cultureName);
				return !culture.IsNeutralCulture && string.Equals(culture.Name, cultureName, StringComparison.OrdinalIgnoreCase);
			} catch (CultureNotFoundException) {
				return false;
			}
		}

		/// <summary>
		/// Every specific culture known to the system: code → English name, sorted by code.
		/// </summary>
		public static KeyedList GetSupportedCultures() {
			KeyedList cultures = new KeyedList();
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures)) {
				if (!string.IsNullOrEmpty(culture.Name) && !cultures.Contains(culture.Name)) {
					cultures.Add(culture.Name, culture.EnglishName);
				}
			}
			cultures.Sort(KeyedListSortOrder.KeyAscending);
			return cultures;
		}

		/// <summary>
		/// The cultures the product has resources for: the given ones first, then each culture whose resource
		/// file (Name.culture.resx) is in the folder, as code → the chosen name.
		/// </summary>
		public static KeyedList GetAvailableCultures(string resourcesPath, string[] defaultCultures, CultureLiteralName literalName) {
			List<string> names = new List<string>();
			if (Directory.Exists(resourcesPath)) {
				foreach (string file in Directory.GetFiles(resourcesPath, "*.resx")) {
					string[] parts = Path.GetFileNameWithoutExtension(file).Split('.');
					string name = parts.Length > 1 ? parts[parts.Length - 1] : null;
					if (IsCultureSupported(name) && !names.Contains(name)) {
						names.Add(name);
					}
				}
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);

			KeyedList cultures = new KeyedList();
			foreach (string name in defaultCultures ?? new string[0]) {
				if (!cultures.Contains(name)) {
					cultures.Add(name, GetLiteralName(CultureInfo.GetCultureInfo(name), literalName));
				}
			}
			foreach (string name in names) {
				if (!cultures.Contains(name)) {
					cultures.Add(name, GetLiteralName(CultureInfo.GetCultureInfo(name), literalName));
				}
			}
			return cultures;
		}

		/// <summary>
		/// The day names of the current culture, Sunday first: day number (0-6) → name.
		/// </summary>
		public static KeyedList GetDayNames() {
			KeyedList days = new KeyedList();
			string[] names = CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
			for (int i = 0; i < names.Length; i++) {
				days.Add(i, names[i]);
			}
			return days;
		}

		/// <summary>
		/// The twelve month names of the current culture: month number (1-12) → name.
		/// </summary>
		public static KeyedList GetMonthNames() {
			KeyedList months = new KeyedList();
			string[] names = CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;
			for (int i = 0; i < 12; i++) {
				months.Add(i + 1, names[i]);
			}
			return months;
		}

		/// <summary>
		/// The day, month and year parts of a date pattern, keyed "dd", "MM" and "yyyy" in the order they appear
		/// (a part absent from the pattern comes last); each value is true when the part is written in full
		/// (two-digit day or month, four-digit year).
		/// </summary>
		public static KeyedList GetDateComponentsInformationFromPattern(string pattern, string separator) {
			KeyedList items = new KeyedList();
			foreach (string part in (pattern ?? string.Empty).Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries)) {
				string token = part.Trim();
				if (token.StartsWith("d") && !items.Contains("dd")) {
					items.Add("dd", token.Length >= 2);
				} else if (token.StartsWith("M") && !items.Contains("MM")) {
					items.Add("MM", token.Length >= 2);
				} else if (token.StartsWith("y") && !items.Contains("yyyy")) {
					items.Add("yyyy", token.Length >= 4);
				}
			}
			foreach (string key in new string[] { "dd", "MM", "yyyy" }) {
				if (!items.Contains(key)) {
					items.Add(key, false);
				}
			}
			return items;
		}

		private static string GetLiteralName(CultureInfo culture, CultureLiteralName literalName) {
			switch (literalName) {
				case CultureLiteralName.EnglishCultureName:
					return culture.EnglishName;
				case CultureLiteralName.NativeName:
					return culture.NativeName;
				case CultureLiteralName.Neutral:
					return Capitalize(culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture.NativeName : culture.Parent.NativeName, culture);
				default:
					return Capitalize(culture.NativeName, culture);
			}
		}

		private static string Capitalize(string text, CultureInfo culture) {
			return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0], culture) + text.Substring(1);
		}
		#endregion
	}
}
