// Stand-in for the AntiXSS library's encoder (Microsoft.Security.Application.Encoder), which no
// registry serves. It holds only the members the product calls and hands the encoding on to
// System.Text.Encodings.Web: every character outside a small safe set is escaped. A null input
// encodes as an empty string.
using System.Text.Encodings.Web;

namespace Microsoft.Security.Application
{
	public static class Encoder
	{
		/// <summary>
		/// Encodes a string for use in HTML text or a quoted attribute value.
		/// </summary>
		public static string HtmlEncode(string input)
		{
			return HtmlEncoder.Default.Encode(input ?? string.Empty);
		}

		/// <summary>
		/// Encodes a string for use as a JavaScript string literal, in single quotes.
		/// </summary>
		public static string JavaScriptEncode(string input)
		{
			return JavaScriptEncode(input, true);
		}

		/// <summary>
		/// Encodes a string for use inside a JavaScript string literal; with emitQuotes the result
		/// is wrapped in single quotes.
		/// </summary>
		public static string JavaScriptEncode(string input, bool emitQuotes)
		{
			string encoded = JavaScriptEncoder.Default.Encode(input ?? string.Empty);
			return emitQuotes ? "'" + encoded + "'" : encoded;
		}
	}
}
