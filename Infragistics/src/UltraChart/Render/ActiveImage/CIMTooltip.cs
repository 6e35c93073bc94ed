/*
 * Turns a WebTooltipAppearance into a JavaScript snippet that copies colors, border, font and
 * sizing onto the style of a TOOLTIP element in the page. The appearance comes from the
 * constructor or setAppearance, and getStyle reads it afresh on each call, so setAppearance must
 * run before getStyle for a change to show.
 */
using System.Web.UI.WebControls;
using Infragistics.UltraChart.Resources.Appearance;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	using System.Drawing;

	public class CIMTooltip
	{
		/// <summary>
		/// Starts as a new default appearance, so getStyle works even when the parameterless
		/// constructor is used and setAppearance is never called.
		/// </summary>
		private WebTooltipAppearance appearance=new WebTooltipAppearance();

		public CIMTooltip()
		{
		}

		public CIMTooltip(WebTooltipAppearance app)
		{
			appearance=app;
		}

		/*
		 * To call this method before getStyle() method call.
		 * 
		 */
		public void setAppearance(WebTooltipAppearance app)
		{
			appearance=app;
		}

		/*
		 * Returns the Style of the Tooltip box attributes
		 * 
		 */
		public string getStyle()
		{
			string retVal="";
			string bgColor=ColorTranslator.ToHtml( (Color)appearance.BackColor);
			string fontColor=ColorTranslator.ToHtml((Color)appearance.FontColor);

			// The generated script touches the style only when both TOOLTIP and its style object
			// exist, and it sets every property inside a with block.
			retVal += "if (TOOLTIP != null)  if (TOOLTIP.style != null) with (TOOLTIP.style) {\n ";
			retVal += "\talign = \"left\";\n ";
			retVal += "\tborderBottomWidths = \""+ appearance.BorderThickness +","+ appearance.BorderThickness +","+ appearance.BorderThickness +"," + appearance.BorderThickness +"\";\n ";
			// Named colors are written by name; for other colors Color.Name holds eight ARGB hex
			// digits, and dropping the first two (the alpha) leaves an HTML #RRGGBB value.
			if(appearance.BorderColor.IsNamedColor)
				retVal += "\tborder = \"" + appearance.BorderColor.Name+" "+appearance.BorderThickness+"px outset\";\n ";
			else
			{
				string hexColor=appearance.BorderColor.Name;
				hexColor="#"+hexColor.Substring(2);
				retVal += "\tborder = \""+hexColor+" "+appearance.BorderThickness+"px outset\";\n ";
			}
			retVal += "\tbackgroundColor = \""+bgColor+"\";\n ";
			retVal += "\tcolor = \""+fontColor+"\";\n ";
			if(appearance.Font.Underline)
				retVal += " textDecorationUnderline = \""+appearance.Font.Underline+"\";\n ";
			else
				retVal += " textDecorationUnderline = \"\";\n ";
			if(appearance.Font.Strikeout )
				retVal += " textDecorationLineThrough = \""+appearance.Font.Strikeout+"\";\n ";
			else
				retVal += " textDecorationLineThrough = \"\";\n ";
			if(appearance.Font.Overline)
				retVal += " textDecorationOverline = \""+appearance.Font.Overline+"\";\n ";
			else
				retVal += " textDecorationOverline = \"\";\n ";
			if(appearance.Font.Italic)
				retVal += " fontStyle = \"italic\";\n ";
			else
				retVal += " fontStyle = \"\";\n ";
			if(appearance.Font.Bold)
				retVal += " fontWeight = \"bold\";\n ";
			else
				retVal += " fontWeight = \"\";\n ";

			
			
			retVal += " fontSize = \""+appearance.Font.Size +"\";\n "; 
			retVal += " fontFamily = \""+appearance.Font.Name.ToString() +"\";\n ";
			retVal += "\tmargins = \"1,1,1,1\";\n ";
			retVal += "\tpadding=\""+ appearance.Padding+"\";\n ";
			retVal += "\theight = \"auto\";\n ";
			retVal += "\twidth = \"auto\";\n ";

			retVal += "} \n "; 
			return retVal;
		}
	}

}
