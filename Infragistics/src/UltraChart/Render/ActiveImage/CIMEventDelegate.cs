namespace Infragistics.UltraChart.Render.ActiveImage
{
	/// <summary>
	/// Models a server language event listener as a parse function
	/// within the dynamic rendering context.
	/// </summary>
	/// <remarks>
	/// Only supporting one method per listen event may be 
	/// a restriction that may be overcome
	/// by implementing multiple-listenable events
	/// </remarks>
	public class CIMEventDelegate
	{

		/// <summary>
		/// Powers of two, so these values can be combined with OR into an event mask and tested
		/// with AND.
		/// </summary>
		public static readonly int MOUSE_OVER = 1;
		public static readonly int MOUSE_OUT = 2;
		public static readonly int MOUSE_CLICKED = 4;
		public static readonly int DRILLED_DOWN = 8;
		public static readonly int MOUSE_DOUBLECLICKED = 16;

		/// <summary>
		/// Constructs this instance of CIMEventDelegate
		/// </summary>
		public CIMEventDelegate()
		{
			// Only this constructor and the ones that take a language set the language; the
			// name-only constructor leaves it at the enum's default value.
			m_lang = ScriptLanguage.JavaScript;
		}

		/// <summary>
		/// Constructs this instance of CIMEventDelegate
		/// </summary>
		/// <param name="name">
		/// The string name representing this event.
		/// </param>
		public CIMEventDelegate(ScriptLanguage name)
		{
			m_lang = name;
		}

		/// <summary>
		/// Constructs this instance of CIMEventDelegate
		/// </summary>
		/// <param name="name">
		/// The string name representing this event.
		/// </param>
		public CIMEventDelegate(string name)
		{
			m_name = name;
		}

		/// <summary>
		/// Constructs this instance of CIMEventDelegate
		/// </summary>
		/// <param name="name">
		/// The string name representing this event.
		/// </param>
		/// <param name="language">
		/// Event language
		/// </param>
		public CIMEventDelegate(string name, ScriptLanguage language)
		{
			m_name = name;
			m_lang = language;
		}

		/// <summary>
		/// Sets/Gets the URL to a script file
		/// </summary>
		public string URL
		{

			get
			{
				return m_URL;
			}

			set
			{
				m_URL = value;
			}

		}

		/// <summary>
		/// Sets/Gets the function's argument as an array of strings
		/// </summary>
		/// <remarks>
		/// Outputs comma-delimited arguments
		/// </remarks>
		public object Arguments
		{
			get
			{
				return m_funcArgs;
			}
			set
			{

				// An array value is joined with commas, so {"a","b","c"} gives "a,b,c"; values of
				// any other type are ignored, and an empty array throws.
				if (value is string)
					m_funcArgs = (string)value;
				else if (value is string[])
				{
					m_funcArgs = ((string[])value)[0];
					for (int i = 1; i < ((string[])value).Length; i++)
						m_funcArgs += "," + ((string[])value)[i];
				}
			}
		}

		/// <summary>
		/// Sets/Gets the source text latent within the output buffer
		/// </summary>
		public string Code
		{
			get
			{
				return m_code;
			}
			set
			{
				m_code = value;
			}
		}

		/// <summary>
		/// Sets/Gets the language of the function for this event
		/// </summary>
		public ScriptLanguage Language
		{
			get
			{
				return m_lang;
			}
			set
			{
				m_lang = value;
			}
		}

		/// <summary>
		/// Sets/Gets the name of this function
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>
		/// Sets/Gets any special declarations prior to the function declaration
		/// </summary>
		public string DeclSpec
		{
			get
			{
				return m_decl;
			}

			set
			{
				m_decl = value;
			}

		}

		/// <summary>
		/// Overload prints the final output
		/// </summary>
		public override string ToString()
		{
			// The output is a script block framed by HTML comments that name the language and the
			// listener, with DeclSpec placed before the function.
			ScriptConstants sc = new ScriptConstants();
			sc.Language = m_lang;
			string buffer = "<!-- " + sc.getName() + " code for listener " + m_name + "  BEGIN -->\n";
			buffer += sc.getTagBegin() + "\n";
			buffer += m_decl + "\n\n";
			buffer += sc.getFuncOpen(m_name, m_funcArgs) + "\n";
			buffer += Code + "\n";
			buffer += sc.getFuncClose() + "\n";
			buffer += sc.getTagEnd() + "\n";
			buffer = buffer + "<!-- " + sc.getName() + " code for listener " + m_name + " END -->\n";

			return buffer;
		}

		private ScriptLanguage m_lang;
		private string m_URL = "";
		private string m_code = "";
		private string m_name = "";
		/// <summary>
		/// The default argument list matches the argument names that CIMMap passes to every
		/// listener.
		/// </summary>
		private string m_funcArgs = "this_ref, row, column, event_name";
		private string m_decl = "";
	}
}
