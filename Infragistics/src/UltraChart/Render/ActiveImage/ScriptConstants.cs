/*
 * Supplies the script-block, function and statement syntax for JavaScript or VBScript snippets,
 * chosen by the Language property. It also offers a case-insensitive check for tags that get no
 * end tag.
 */
using System;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	public class ScriptConstants
	{
		/// <summary>
		/// Entries come in pairs, one per language, and the getters index a pair by adding the
		/// language's integer value; for example, a value of 1 makes getFuncOpen read entries 3 and
		/// 5.
		/// </summary>
		private static string[] constants= {"JavaScript", "VBScript","function ","Sub "," {", "", "} // end function",
											"End Sub 'end function", ";", "", "//", "'"};
		private static string[] tags= {"<script type=\"text/", "</script>"};
		public static string[] excludeEndTags = {"AREA"};
		private ScriptLanguage language;


		/// <summary>
		/// A null k throws, since it is upper-cased before comparing.
		/// </summary>
		public static bool excludeEndTag(string k)
		{
			bool retVal = false;
			for (int i=0;i<excludeEndTags.Length;i++)
			{
				if (k.ToUpper().Equals(excludeEndTags[i]))
				{
					retVal=true;
                    break;
				}
			}
			return retVal;
		}

		public ScriptConstants()
		{
			language = ScriptLanguage.JavaScript;
		}

		public ScriptConstants(ScriptLanguage lang)
		{
			language = lang;
		}

		public ScriptLanguage Language
		{
			get {return this.language;}
			set {language=value;}
		}

		public String getName()
		{
			return constants[((int)language)];
		}

		public String getTagBegin()
		{
			return tags[0]+constants[ ((int)language) ] + "\">";
		}

		public String getTagEnd()
		{
			return tags[1];
		}

		public String getFuncOpen(String name, String args)
		{
			return constants[2+((int)language)]+name+"("+args+")"+constants[4+((int)language)];
		}

		public String getFuncCall(String name, String args)
		{
			return language == ScriptLanguage.JavaScript
				? name+"("+args+");"
				: name+" "+args+" ";
		}

		public String getFuncClose()
		{
			return constants[6+((int)language)];
		}

		public String getStmtTerm()
		{
			return constants[8+((int)language)];
		}

		public String getCommnentChar()
		{
			return constants[10+((int)language)];
		}

	}
}
