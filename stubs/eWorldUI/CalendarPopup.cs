// Stand-in for the calendar popup control of the assembly eWorld.UI, which no registry serves. The
// designer's generated web forms put one after each date field (tag prefix "ew") and copy its hidden
// value into the field when it changes. It holds only the members those forms use and is a plain
// control: no calendar is drawn; clicking its image asks for the date in a prompt, puts the answer in
// the hidden input "<ClientID>_hidden" and runs OnClientChange.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eWorld.UI
{
	/// <summary>
	/// Date picker shown as an image next to a date field.
	/// </summary>
	public class CalendarPopup : WebControl
	{
		/// <summary>
		/// Script run after a date is picked.
		/// </summary>
		public string OnClientChange
		{
			get { return (string)ViewState["OnClientChange"] ?? string.Empty; }
			set { ViewState["OnClientChange"] = value; }
		}

		public string ImageUrl
		{
			get { return (string)ViewState["ImageUrl"] ?? string.Empty; }
			set { ViewState["ImageUrl"] = value; }
		}

		/// <summary>
		/// How the control shows: the forms use "Image".
		/// </summary>
		public string ControlDisplay
		{
			get { return (string)ViewState["ControlDisplay"] ?? "Image"; }
			set { ViewState["ControlDisplay"] = value; }
		}

		/// <summary>
		/// Name of the hidden input: the unique id with "_" for "$" (as the forms' grid rows name it), and "_hidden".
		/// </summary>
		private string HiddenName => UniqueID.Replace('$', '_') + "_hidden";

		protected override void Render(HtmlTextWriter writer)
		{
			string hidden = ClientID + "_hidden";
			writer.Write("<input type=\"hidden\" id=\"" + hidden + "\" name=\"" + HiddenName + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Page?.Request.Form[HiddenName] ?? string.Empty) + "\" />");
			writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ImageUrl));
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
			if (IsEnabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "var d = prompt('', document.getElementById('" + hidden + "').value); if (d != null) { document.getElementById('"
					+ hidden + "').value = d; " + OnClientChange + " }");
			AddAttributesToRender(writer);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
		}
	}
}
