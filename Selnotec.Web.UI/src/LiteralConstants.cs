/*
 * Fixed string codes used across the UI for yes/no flags, page modes, alignment, up/down
 * direction, on/off state and sort order.
 */
using System;

namespace Selnotec.Web.UI
{
    /// <summary>
    /// Class containing our Literal String Constant Classes.
    /// </summary>
    public static class LiteralConstants
    {
        /// <summary>
        /// Flags are stored as the letters "Y" and "N", not as boolean values.
        /// </summary>
        public const string True = "Y";
        public const string False = "N";

        public const string EditMode = "EDIT";
        public const string AddMode = "NEW";
        public const string ListMode = "LIST";

        public const string CenterAlign = "CenterAlign";
        public const string RightAlign = "RightAlign";

        public const string Increase = "INCREASE";
        public const string Decrease = "DECREASE";

        public const string On = "ON";
        public const string Off = "OFF";

        public const string Ascending = "ASC";
        public const string Descending = "DESC";
    }
}
