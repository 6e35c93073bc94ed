using System;
using System.Collections;
using System.Text;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	/// <summary>
	/// Mutable, ArrayList representation of an (X)HTML tag object with attributes and nested items
	/// </summary>
	public class HTMLTag : ArrayList
	{

		/// <summary>
		/// Constructs this instance of HTMLtag
		/// </summary>
		public HTMLTag()
		{
			attrib = new Hashtable();
		}

		/// <summary>
		/// Constructs this instance of HTMLtag
		/// </summary>
		/// <param name="name">
		/// The string name representing this tag (e.g."img")
		/// </param>
		public HTMLTag(string name)
		{
			this.attrib = new Hashtable();
			tagName = name;
		}

		/// <summary>
		/// Constructs this instance of HTMLtag
		/// </summary>
		/// <param name="elements">
		/// The ArrayList of HTMLTag objects and other nested objects - 
		/// into the list this HTMLTag
		/// </param>
		public HTMLTag(ArrayList elements)
		{
			this.attrib = new Hashtable();
			for (int i = 0; i < elements.Count; i++)
				Add(elements[i]);
		}

		/// <summary>
		/// Constructs this instance of HTMLtag
		/// </summary>
		/// <param name="atrs">
		/// The attributes (name-value pairs) to assign to this tag-instance
		/// </param>
		public HTMLTag(Hashtable atrs)
		{
			// The supplied table is used as it is, not copied, so later changes to either one are
			// seen by both.
			this.attrib = atrs;
		}

		/// <summary>
		/// Constructs this instance of HTMLtag
		/// </summary>
		/// <param name="name">
		/// The string name representing this tag (e.g."img")
		/// </param>
		/// <param name="atrs">
		/// The attributes to assign to this tag
		/// </param>
		/// <param name="elements">
		/// The ArrayList of HTMLTag objects and other nested objects - 
		/// into the list this HTMLTag
		/// </param>
		public HTMLTag(string name, Hashtable atrs, ArrayList elements)
		{
			// The new table is replaced right away by the atrs argument; a null atrs means
			// ToString writes no attributes and no children.
			this.attrib = new Hashtable();
			tagName = name;
			this.attrib = atrs;
			for (int i = 0; i < elements.Count; i++)
				Add(elements[i]);
		}

		/// <summary>
		/// Forms valid (X)HTML
		/// </summary>
		public override string ToString()
		{
            StringBuilder buffer = new StringBuilder( );
            buffer.Append("<");
            buffer.Append(this.tagName);
            
			 // tag name emitted here
            if ( this.attrib != null )
            {
				// Hashtable order is unspecified, so attribute order in the output can differ
				// between runs.
				IDictionaryEnumerator e = this.attrib.GetEnumerator();        
				object name = null;        
        
				while ( e.MoveNext( ) ) 					
				{
					name = e.Key;
                    buffer.Append(  
                        " " 
                        + name 
                        + "=\"" 
                        + e.Value 
                        + "\"");			
				}

				// A tag with no children closes itself, as in <area ... />.
				if (this.Count == 0)
                    buffer.Append(
                        " /");

                buffer.Append(">\n");

                // Children are rendered only when the attribute table is not null.
                for ( int i = 0; i < this.Count; i++ )
                {
                    // The depth is static and shared by all instances, so nesting indentation
                    // comes from this increment and decrement around each child, and the class is
                    // not safe for concurrent rendering.
                    ++depth;
                    
                    int tabCount = 0;
                    for (; 
                             tabCount < depth ; 
                             tabCount++)
                        buffer.Append(
                            "\t");

                    buffer.Append(
                        this[i].ToString());
                
                    --depth;
                }
            }
			
            int tabCount2 = 0;
            for ( ; 
                tabCount2 < (depth - 1);
                tabCount2++)
                buffer.Append("\t");

            // The closing tag is written only when there are children and the tag name is not on
            // the excluded list.
            if (!ScriptConstants.excludeEndTag(tagName) && 
                this.Count > 0)
			{
                buffer.Append( 
                    "</" 
                    + this.tagName 
                    + ">\n");
			}

            return buffer.ToString( );
		}

		/// <summary>
		/// Gets the name of this tag
		/// </summary>
		/// <returns>name</returns>
		public string getName()
		{
			return tagName;
		}

		/// <summary>
		/// Sets the name of this tag
		/// </summary>
		/// <param name="name">the name of this tag</param>
		public void setName(string name)
		{
			tagName = name;
		}

		/// <summary>
		/// Removes the attribute from the attribute list
		/// </summary>
		/// <param name="name">Name of attribute to remove</param>
		public void removeAttribute(object name)
		{			
			attrib.Remove(name);
		}

		/// <summary>
		/// Sets an attribute value for the given attribute in the list
		/// </summary>
		/// <param name="name">Name of attribute</param>
		/// <param name="value">Value of attribute</param>
		public void setAttribute(object name, object value)
		{
			attrib[name] = value;
		}

		/// <summary>
		/// Gets the attribute value for the given attribute name
		/// </summary>
		/// <param name="name">Name of Attribute</param>
		/// <returns>Value of attribute or null</returns>
		public object getAttribute(object name)
		{
			return attrib[name];
		}

		/// <summary>
		/// Assigns attribute name-value pairs to this tag
		/// </summary>
		/// <param name="attribs">
		/// List of name-value pairs, where the name 
		/// is even-indexed, and the value is odd-indexed
		/// </param>
		public void setAttributes(string[] attribs)
		{
			// Stepping by two pairs names with values; an odd trailing name is ignored, and
			// Hashtable.Add throws on a duplicate name.
			for (int i = 0; i < attribs.Length - 1; i+=2)
				attrib.Add(attribs[i], attribs[i+1]);
		}

		/// <summary>
		/// Assigns key-pair values to this tag directly
		/// </summary>
		/// <param name="attribs">Hastable of key-name pair attributes</param>
		public void setAttributes(Hashtable attribs)
		{
			// The table is kept by reference, not copied.
			attrib = attribs;
		}

		/// <summary>
		/// Gets a Hashtable of basic attributes
		/// </summary>
		/// <returns>Hashtable of basic attributes</returns>
		public Hashtable getAttributes()
		{
			return attrib;
		}

		/// <summary>
		/// Clears this list of basic attributes
		/// </summary>
		public void clearAttributes()
		{
			attrib.Clear();
		}

		/// <summary>
		/// Clears the ArrayList of nested HTMLTag objects and other objects
		/// </summary>
		public override void Clear()
		{
			base.Clear ();
		}

		// Default name
		private const string TAGNAME_DEFAULT = "pvtag";
		// Models attributes
		private Hashtable attrib;
		// Tag name 
		private string tagName = TAGNAME_DEFAULT;
		// Tabulation depth
		static int depth = 0;
	}
}
