namespace Selnotec.My.Text {
	/// <summary>
	/// Regular expression helpers.
	/// </summary>
	public static class RegexHelper {
		#region Methodes
		/// <summary>
		/// A pattern matching any one character at which the given pattern does not start; followed by * it
		/// matches the text up to the next occurrence of the pattern.
		/// </summary>
		public static string NegatePattern(string pattern) {
			return "(?:(?!" + pattern + ")[\\s\\S])";
		}
		#endregion
	}
}
