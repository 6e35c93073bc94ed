/*
 * Writes debug text to a fixed file on the local disk. Each call opens and closes the file, so
 * every line is on disk as soon as the call returns. Passing null to the string overload starts
 * the file over; the other overloads append a hashtable's entries or a regular expression's
 * matches and groups.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace Selnotec.Workflow.Directories
{
	/// <summary>
	/// Description résumée de Helper.
	/// </summary>
	public class Helper
	{
        /// <summary>
        /// Debug
        /// </summary>
        /// <param name="strToWrite">Debug</param>
        public static void Debug(string strToWrite)
        {
            string strPath = @"C:\temp\debug.txt";
            StreamWriter oStreamWriter;
            // A null message truncates the file and writes a timestamp header, formatted in the
            // current culture, instead of a message.
            if (strToWrite == null)
            {
                // reset
                oStreamWriter = new StreamWriter(strPath, false, Encoding.UTF8);
                oStreamWriter.WriteLine("DebugFile reset on : " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                // continue
                oStreamWriter = new StreamWriter(strPath, true, Encoding.UTF8);
                oStreamWriter.WriteLine(strToWrite);
            }
            oStreamWriter.Flush();
            oStreamWriter.Close();
        }

        public static void Debug(Hashtable hashtable)
        {
            // Each entry goes through Debug(string), so the file is reopened for every key. Keys
            // come out in the hashtable's own unordered enumeration order.
            foreach (object oValue in hashtable.Keys)
            {
                Debug("Key:" + oValue + " Value:" + hashtable[oValue]);
            }
        }

        public static void Debug(Regex oRegExp, string expression)
        {
            int iNumber;
            string strPath = @"C:\temp\Debug.txt";
            StreamWriter oStreamWriter = new StreamWriter(strPath, true, Encoding.UTF8);
            oStreamWriter.WriteLine("");
            oStreamWriter.WriteLine("Pattern : " + oRegExp);
            MatchCollection oMatches = oRegExp.Matches(expression);
            oStreamWriter.WriteLine("Match count : " + oMatches.Count);
            iNumber = 0;
            foreach (Match oMatch in oMatches)
            {
                oStreamWriter.WriteLine("  Match[" + iNumber++ + "] Value : " + oMatch.Value);
                oStreamWriter.WriteLine("  Group count : " + oMatch.Groups.Count);
                int iGroupNumber = 0;
                // The groups include group 0, which is the whole match, so the group count is at
                // least one even for a pattern with no parentheses.
                foreach (Group oMatchGroup in oMatch.Groups)
                {
                    oStreamWriter.WriteLine("    Group[" + iGroupNumber++ + "] value : " + oMatchGroup.Value);
                }
            }

            oStreamWriter.WriteLine("");
            oStreamWriter.Flush();
            oStreamWriter.Close();
        }
    }
}
