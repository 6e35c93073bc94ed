using System;
using System.Text.RegularExpressions;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Checks of the advanced views (search grids saved as views).
    /// </summary>
    public static class AdvancedViewManager
    {
        private static readonly Regex IllegalChars = new Regex(@"[<>""&]|javascript:", RegexOptions.IgnoreCase);

        /// <summary>
        /// Refuses (ArgumentException) a view name holding markup or script characters, which the
        /// pages write into HTML and JavaScript.
        /// </summary>
        public static void CheckForIllegalCharsAgainstXss(string text)
        {
            if (!string.IsNullOrEmpty(text) && IllegalChars.IsMatch(text))
                throw new ArgumentException("The text holds characters that are not allowed.");
        }
    }
}
