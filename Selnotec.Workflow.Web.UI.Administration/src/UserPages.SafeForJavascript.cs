using System;
using System.Web.SessionState;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class UserPages
    {
        /// <summary>
        /// Make the parameter safe to be unsed in javascript code
        /// Mostly used for ids. 
        /// Check with Regex the input
        /// </summary>
        /// <param name="unvalidatedCode"></param>
        /// <returns></returns>
        static private string IsSafeForJavascript(string unvalidatedCode)
        {
            if (unvalidatedCode == null)
                return null;
            // Use Regex on unvalidatedCode
            // www.regular-expressions.info/javascript.html
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_ ]*$");
            // The pattern is anchored at both ends, so a single other character rejects the whole
            // value; an empty string matches and is returned unchanged.
            if (!re.IsMatch(unvalidatedCode))
                {
                // A value that fails the check is never returned; callers get this exception
                // instead.
                throw new Exception("This value can't be render as it contains others characters than [a-zA-Z0-9_]. Value is \"" + unvalidatedCode + "\"");

                }

            return unvalidatedCode;
        }

        /// <summary>
        /// Make the parameter safe to be directly used in javascript code
        /// Mostly used for ids. 
        /// Remove special characters. 
        /// </summary>
        /// <param name="unsafeName"></param>
        /// <returns></returns>
        static private string NameIsSafe(string unsafeName)
        {
            string safeName = "";
            // Unlike IsSafeForJavascript, a null name gives an empty string rather than null.
            if (unsafeName == null)
                return safeName;
            
            // Each pass removes every occurrence of one character and adds nothing, so the order
            // of these calls does not change the result. Example: "a'(b);" becomes "ab".
            safeName = unsafeName.Replace("'", "");
            safeName = safeName.Replace(">", "");
            safeName = safeName.Replace("<", "");
            safeName = safeName.Replace("}", "");
            safeName = safeName.Replace("{", "");
            safeName = safeName.Replace("\"", "");
            safeName = safeName.Replace(";", "");
            safeName = safeName.Replace(")", "");
            safeName = safeName.Replace("(", "");
            safeName = System.Text.RegularExpressions.Regex.Replace(safeName, @"[\\`\p{Cc}\u2028\u2029]", "");
            
            return safeName;
        }
    }
}
