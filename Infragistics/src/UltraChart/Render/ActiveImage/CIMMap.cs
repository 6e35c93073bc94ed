/*
 * Holds the areas of an HTML image map and renders them as markup, together with listener scripts.
 * Areas are added as CIMShape children. When client-side output is on, ToString writes the
 * listener scripts and sets the map's onmousemove attribute. It also sets each area's event
 * attributes, as chosen by the event mask, to a guarded call of one function named from the engine
 * prefix, passing event, element, row, column, event name and layer id. The area list is then
 * reversed in place and written as a map tag.
 */
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Data;
using System;
using System.Collections;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	/// <summary>
	/// Mutable model of a client-side map 
	/// </summary>
	public class CIMMap : HTMLTag
	{
		#region Private Members

		IChartData data = null;
		Hashtable environ = null;
		/// <summary>
		/// Prefix of the function that the generated handlers call; with the default "ulc" the name
		/// is "ulc_pRcEv".
		/// </summary>
		string m_eventEnginePrefix = "ulc";				           
		ScriptLanguage m_callbackLang;

		/// <summary>
		/// Parameter names in order. ToString uses them for every listener's signature and matches
		/// them by prefix to decide what each area passes.
		/// </summary>
		string[] m_arguments = {"this_ref","row","column","event_name"};

        bool m_serverSide = false; // not used at moment

		/// <summary>
		/// When false, listener scripts are not written, but each listener's guarded call is still
		/// added to the dispatcher code.
		/// </summary>
		bool m_generateListenerCode = true;

		/// <summary>
		/// When false, ToString writes only the reversed map tag and its areas, with no scripts or
		/// event attributes.
		/// </summary>
		bool m_clientSide = true;

		/// <summary>
		/// Master event engine event bitmask (initialized to MOUSE_CLICKED)
		/// </summary>
		int m_eventMask = CIMEventDelegate.MOUSE_CLICKED;

		#endregion

		#region Public Members
		/// <summary>
		/// List of client-side engine event listeners
		/// </summary>
		public ArrayList Listener = new ArrayList();

		/// <summary>
		/// Added to the end of the callback function's code
		/// </summary>
		public string CodeTrail = "";

		/// <summary>
		/// Added to the callback's script
		/// before the function declaration inside the script tag
		/// </summary>
		public string DeclSpec = "";

		#endregion

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CIMMap() : base("map")
		{
		}
		/// <summary>
		/// Sets the data source for this map
		/// </summary>
		/// <param name="dat">IChartData</param>
		public void setData(IChartData dat)
		{
			data = dat;
		}

		/// <summary>
		/// Sets the ChartCore Environment
		/// </summary>
		/// <param name="environment">Hashtable of Environment</param>
		public void setEnvironment(Hashtable environment)
		{
			this.environ = environment;
		}

		/// <summary>
		/// Sets the prefix for detection of event listeners
		/// </summary>
		/// <param name="pre">The default value is "ulc"</param>
		public void setEnginePrefix(string pre)
		{
			m_eventEnginePrefix = pre;
		}

		/// <summary>
		/// Gets the prefix for detection of event listeners
		/// </summary>
		public string getEnginePrefix()
		{
			return m_eventEnginePrefix;
		}

		/// <summary>
		/// Sets the language of 
		/// the client-side callback parse function
		/// </summary>
		/// <param name="l">The callback language</param>
		public void setClientSideCallbackLanguage(ScriptLanguage l)
		{
			m_callbackLang = l;
		}

		/// <summary>
		/// Gets the language of 
		/// the client-side callback parse function
		/// </summary>
		public ScriptLanguage getClientSideCallbackLanguage()
		{
			return m_callbackLang;
		}

		/// <summary>
		/// Sets/Gets whether to generate listener code
		/// </summary>
		public bool GenerateListenerCode
		{
			get
			{
				return m_generateListenerCode;
			}

			set
			{
				m_generateListenerCode = value;
			}

		}

		/// <summary>
		/// Sets/Gets whether to generate client side event handling
		/// </summary>
		public bool ClientSide
		{
			get
			{
				return m_clientSide;
			}
			set
			{
				m_clientSide = value;
			}

		}

		/// <summary>
		/// Sets client or server or both events
		/// </summary>
		public bool ServerSide
		{
			get
			{
				return m_serverSide;
			}
			set
			{
				m_serverSide = value;
			}

		}

		/// <summary>
		/// Sets the event bitmask to determine when to send to
		/// the button push interface reserved for remote callbacks
		/// </summary>
		/// <param name="evtM">Event Mask</param>
		public void setPVCEventMask(int evtM)
		{
			// ToString tests these bits: 4 adds onclick, 16 ondblclick, 1 onmouseover and 2
			// onmouseout. A mask of 5, for example, gives onmouseover and onclick. The
			// DRILLED_DOWN bit is not tested there.
			m_eventMask = evtM;
		}

		/// <summary>
		/// Gets the event bitmask
		/// </summary>
		public int getPVCEventMask()
		{
			return m_eventMask;
		}

		/// <summary>
		/// Overloads base to render the entire CIMMap instance.
		/// </summary>
		public override string ToString()
		{
			string buffer = "";
			// Its Name is the function every generated handler calls; its Code collects one
			// guarded call per listener, followed by CodeTrail.
			CIMEventDelegate cimEvent = 
				new CIMEventDelegate(
				this.m_eventEnginePrefix + "_pRcEv",
				m_callbackLang);
			// The array setter joins the names with commas, giving
			// "this_ref,row,column,event_name"; argumentString below is built the same way.
			cimEvent.Arguments = m_arguments;
			cimEvent.DeclSpec = DeclSpec;

			ScriptConstants sc = new ScriptConstants(m_callbackLang);

			string argumentString = "";
			for (int i = 0; i < m_arguments.Length - 1; i++)
				argumentString += m_arguments[i] + ",";
			argumentString += m_arguments[m_arguments.Length - 1];

			// A null Listener list or ClientSide set to false skips all script and attribute
			// generation.
			if (this.Listener != null && m_clientSide)
			{
				if (m_callbackLang == ScriptLanguage.VBScript)
					buffer += "\n<SCRIPT LANGUAGE=\"VBScript\">\n</SCRIPT>\n";

				// add any listenable events

				Hashtable langTable = new Hashtable();

				// Null entries in Listener are skipped.
				for (int i = 0; i < this.Listener.Count; i++)
				{
					CIMEventDelegate cimEv = (CIMEventDelegate)(this.Listener[i]);
					if (cimEv != null)
					{
						CIMEventDelegate ev = cimEv;
						if (langTable[ev.Language] != null)
							((ArrayList)langTable[ev.Language]).Add(ev);
						else
						{
							ArrayList arr = new ArrayList();
							arr.Add(ev);
							langTable[ev.Language] = arr;
						}
						if (m_generateListenerCode)
						{
							// Each listener's Arguments is overwritten with the map's names, so
							// its emitted signature matches the argument list of the call built
							// below. The typeof guard on that call lets a page leave a listener
							// function undefined without a script error.
							cimEv.Arguments = m_arguments;
							buffer = buffer + "\n" + cimEv.ToString() + "\n";
						}

						 // in param: this_ref, row, column, event_name
						cimEvent.Code +=
							"\n" +
							"if(typeof(" +
							cimEv.Name + ")!='undefined')" +
							sc.getFuncCall(cimEv.Name, argumentString);

					}
				}
				// CodeTrail runs after all listener calls. The map's own onmousemove passes only
				// the event and the map element.
				cimEvent.Code += this.CodeTrail;

				// set default formatter event
				this.setAttribute(
					"onmousemove",
					"if(typeof(" +
					cimEvent.Name +
					")!='undefined')" +
					sc.getFuncCall(cimEvent.Name, "event, this"));

			    // For each area, the argument text starts with "event, " and gains one value per
			    // parameter whose lowercased name starts with a known word, so "RowIndex" counts
			    // as row. For row 2, column 3 and the default names it becomes "event,
			    // this,2,3,PVCMOUSE_EVENT" once the trailing comma is trimmed.
			    for (int nCol = Count - 1; nCol >= 0; nCol--)
			    {
			        CIMShape shape = (CIMShape)this[nCol];
			        string p = "event, ";
			        for (int fc = 0; fc < this.m_arguments.Length; fc++)
			        {
			            if (this.m_arguments[fc].ToLower().IndexOf("this_ref") == 0)
			                p += "this,";
			            if (this.m_arguments[fc].ToLower().IndexOf("row") == 0)
			                p += shape.row + ",";
			            if (this.m_arguments[fc].ToLower().IndexOf("column") == 0)
			                p += shape.column + ",";
			            if (this.m_arguments[fc].ToLower().IndexOf("event_name") == 0)
			                p += "PVCMOUSE_EVENT,";
			        }

			        p = p.TrimEnd(',');
			        // Gantt time entries get their index appended, so layer "L1" with
			        // TIME_ENTRY_INDEX 4 becomes "L1-4"; areas without that tag keep the plain
			        // layer id.
			        string layerID = shape.LayerID;
			        if (shape.Value is Core.Primitives.Primitive)
			        {
			            Core.Primitives.Primitive prim = (Core.Primitives.Primitive) shape.Value;
			            if (prim.Chart == Infragistics.UltraChart.Shared.Styles.ChartType.GanttChart)
			            {
			                if (prim.Tags != null && prim.Tags.ContainsKey("TIME_ENTRY_INDEX"))
			                {
			                    layerID += "-" + prim.Tags["TIME_ENTRY_INDEX"].ToString();
			                }
			            }
			        }

			        // Pareto data points get a "P" suffix and Pareto boxes a "B" suffix, so the
			        // two kinds of shape in one layer report different ids.
			        if (shape.Value is Infragistics.UltraChart.Core.Primitives.DataPoint)
			        {
			            if (((Infragistics.UltraChart.Core.Primitives.DataPoint)shape.Value).Chart ==
			                Infragistics.UltraChart.Shared.Styles.ChartType.ParetoChart)
			            {
			                layerID = layerID + "P";
			            }
			        }
			            else if (shape.Value is Infragistics.UltraChart.Core.Primitives.Box &&
			                     ((Infragistics.UltraChart.Core.Primitives.Box) shape.Value).Chart ==
			                     Infragistics.UltraChart.Shared.Styles.ChartType.ParetoChart)
			        {
			            layerID = layerID + "B";
			        }

			        // The placeholder is replaced by the quoted event name, keeping any text from
			        // the next comma on. The default arguments give "event,
			        // this,2,3,'MOUSE_CLICKED'", and the layer id is then added as a final quoted
			        // argument, such as ,'L1'.
			        if ((this.m_eventMask & CIMEventDelegate.MOUSE_CLICKED) > 0)
			        {
			            int seeker = -1;
			            string str = p;
			            if ((seeker = str.IndexOf("PVCMOUSE_EVENT")) > -1)
			            {
			                // sign is -1 when the placeholder is the last argument, which leaves
			                // the right half empty.
			                int sign = str.IndexOf(',', seeker);
			                string lhalf = str.Substring(0, seeker);
			                string rhalf = ((sign > 0) ? str.Substring(sign) : "");
			                str = lhalf + "'MOUSE_CLICKED'" + rhalf;
			            }

			            str = str.TrimEnd(',');

			            shape.setAttribute(
			                "onclick",
			                "if(typeof(" +
			                cimEvent.Name +
			                ")!='undefined')" +
			                sc.getFuncCall(cimEvent.Name, str + ",'" + layerID + "'"));
			        }
			        // Uses the same substitution as the click handler, for bit 16.
			        if ((this.m_eventMask & CIMEventDelegate.MOUSE_DOUBLECLICKED) > 0)
			        {
			            int seeker = -1;
			            string str = p;
			            if ((seeker = str.IndexOf("PVCMOUSE_EVENT")) > -1)
			            {
			                int sign = str.IndexOf(',', seeker);
			                string lhalf = str.Substring(0, seeker);
			                string rhalf = ((sign > 0) ? str.Substring(sign) : "");
			                str = lhalf + "'MOUSE_DOUBLECLICKED'" + rhalf;
			            }
			            str = str.TrimEnd(',');

			            shape.setAttribute(
			                "ondblclick",
			                "if(typeof(" +
			                cimEvent.Name +
			                ")!='undefined')" +
			                sc.getFuncCall(cimEvent.Name, str + ",'" + layerID + "'"));
			        }
			        // Uses the same substitution, for bit 1.
			        if ((this.m_eventMask & CIMEventDelegate.MOUSE_OVER) > 0)
			        {
			            int seeker = -1;
			            string str = p;
			            if ((seeker = str.IndexOf("PVCMOUSE_EVENT")) > -1)
			            {
			                int sign = str.IndexOf(',', seeker);
			                string lhalf = str.Substring(0, seeker);
			                string rhalf = ((sign > 0) ? str.Substring(sign) : "");
			                str = lhalf + "'MOUSE_OVER'" + rhalf;
			            }

			            str = str.TrimEnd(',');

			            shape.setAttribute(
			                "onmouseover",
			                "if(typeof(" + cimEvent.Name + ")!='undefined')" +
			                 sc.getFuncCall(cimEvent.Name, str + ",'" + layerID + "'"));
			        }

			        // Uses the same substitution, for bit 2.
			        if ((this.m_eventMask & CIMEventDelegate.MOUSE_OUT) > 0)
			        {
			            int seeker = -1;
			            string str = p;
			            if ((seeker = str.IndexOf("PVCMOUSE_EVENT")) > -1)
			            {
			                int sign = str.IndexOf(',', seeker);
			                string lhalf = str.Substring(0, seeker);
			                string rhalf = ((sign > 0) ? str.Substring(sign) : "");
			                str = lhalf + "'MOUSE_OUT'" + rhalf;
			            }

			            str = str.TrimEnd(',');

			            shape.setAttribute(
			                "onmouseout",
			                "if(typeof(" +
			                cimEvent.Name + 
			                ")!='undefined')" +
			                sc.getFuncCall(cimEvent.Name, str + ",'" + layerID + "'"));
			        }
			    }
			}

			// Areas were added in scene order. In an HTML map the first area that contains the
			// pointer receives it, so reversing puts the last-added shapes first. The list is
			// changed in place, so a second ToString emits the opposite order.
			this.Reverse();

			// The output is the listener scripts followed by the map tag. Each child area writes
			// its coords attribute when it is rendered.
			buffer += base.ToString();

			return buffer;
		}
	}

    /// <summary>
    /// Orders shapes by the numeric value of their source primitive's Value text. Text that does
    /// not parse counts as 0, because TryParse sets 0 on failure, and shapes without a primitive
    /// Value compare equal. Values "12.5" and "3", for example, give 1.
    /// </summary>
    internal sealed class CIMShapeComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            CIMShape left = x as CIMShape;
            CIMShape right = y as CIMShape;
            if (left != null && right != null)
            {
                Primitive leftPrim = left.Value as Primitive;
                Primitive rightPrim = right.Value as Primitive;
                if (leftPrim != null && rightPrim != null)
                {
                    double leftValue = 0;
                    double rightValue = 0;
                    Double.TryParse(leftPrim.Value.ToString(), System.Globalization.NumberStyles.Any,
                                    null, out leftValue);
                    Double.TryParse(rightPrim.Value.ToString(), System.Globalization.NumberStyles.Any,
                                    null, out rightValue);
                    if (leftValue < rightValue) return -1;
                    else
                        if (leftValue == rightValue) return 0;
                        else
                            if (leftValue > rightValue) return 1;
                }
            }
            return 0;
        }   
    }
}
