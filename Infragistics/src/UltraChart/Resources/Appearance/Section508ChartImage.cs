/*
 * Holds accessibility text for the chart's main image and turns it into HTML fragments. It adds
 * three settings to the title, long-description and alt-text settings it inherits from
 * Section508ChartItems: an image alt string, a description link URL and a scroll-image alt string.
 * Each setting has a ShouldSerializeX and ResetX pair for the designer serializer, and the hiding
 * Reset and ShouldSerialize combine the base checks with these three. The internal attribute
 * getters and DescriptionLinkTag return either ready-to-append markup or "", so callers can
 * concatenate them without testing first.
 */
using System;
using Infragistics.UltraChart.Resources;
using System.ComponentModel;
using System.Web.UI;


namespace Infragistics.UltraChart.Resources.Appearance
{
    public class Section508ChartImage :
           Section508ChartItems
    {

        /// <summary>
        /// Starts as "", so a new instance reports nothing to serialize and AltAttribute yields "".
        /// </summary>
        private string _AltFormatString = "";
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("Web_SR_1041")]
        public string AltFormatString
        {
            get
            {
                return _AltFormatString;
            }
            set
            {
                _AltFormatString = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAltFormatString()
        {
            // Null and "" both count as unset, so a reset value and a null value serialize the
            // same way.
            return _AltFormatString != null && _AltFormatString.Length > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetAltFormatString()
        {
            AltFormatString = "";
        }

        private string _DescriptionLinkUrl = "";
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("Web_SR_1042")]
        public string DescriptionLinkUrl
        {
            get
            {
                return _DescriptionLinkUrl;
            }
            set
            {
                _DescriptionLinkUrl = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDescriptionLinkUrl()
        {
            return (_DescriptionLinkUrl != null && _DescriptionLinkUrl.Length > 0);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetDescriptionLinkUrl()
        {
            DescriptionLinkUrl = "";
        }


        /// <summary>
        /// Resets all the properties to defaults.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new void Reset()
        {
            // base.Reset clears the inherited title, long-description and alt-text values, and the
            // calls after it clear this class's own three. Because this method hides rather than
            // overrides, a caller holding a Section508ChartItems reference reaches only the base
            // version.
            base.Reset();
            ResetDescriptionLinkUrl();
            ResetAltFormatString();
            ResetScrollImageAltFormatString();
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool ShouldSerialize()
        {
            // True as soon as any inherited or own string is set; for example, setting only
            // DescriptionLinkUrl to "a.htm" makes the whole object serialize.
            return (base.ShouldSerialize() ||
                ShouldSerializeAltFormatString() ||
                ShouldSerializeDescriptionLinkUrl() ||
                ShouldSerializeScrollImageAltFormatString());
        }

        /// <summary>
        /// Gets the String representation (shown in PropertyGrid)
        /// </summary>
        /// <returns>String representation. for display purpose only</returns>
        public override string ToString()
        {
            return "508 attributes";
        }

        /// <summary>
        /// Has no initializer, so this field starts null rather than ""; ShouldSerialize and
        /// ScrollImageAltAttribute treat null and "" alike.
        /// </summary>
        private string _scrollImageAltFormatString;

        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("Web_SR_1043")]
        public string ScrollImageAltFormatString
        {
            get
            {
                return _scrollImageAltFormatString;
            }
            set
            {
                _scrollImageAltFormatString = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeScrollImageAltFormatString()
        {
            return ScrollImageAltFormatString != null && ScrollImageAltFormatString.Length > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetScrollImageAltFormatString()
        {
            ScrollImageAltFormatString = "";
        }

        internal string ScrollImageAltAttribute
        {
            get
            {
                // Unlike AltAttribute, the result has no leading space, so the caller supplies the
                // separator; "Scroll" gives alt="Scroll" followed by one space.
                return ((ScrollImageAltFormatString != null && ScrollImageAltFormatString.Length > 0) ?
                    "alt=\"" + ScrollImageAltFormatString + "\" " : "");
            }
        }

        /// <summary>
        /// Gets the markup for the Alt attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string AltAttribute
        {
            get
            {
                // For example, "Sales chart" yields a space, alt="Sales chart", and a space, ready
                // to sit between other attributes.
                return ((this._AltFormatString != null && this._AltFormatString.Length > 0) ?
                    " alt=\"" + this._AltFormatString + "\" " : "");
            }
        }


        /// <summary>
        /// Gets the HTML snippet for the description link, empty if not needed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string DescriptionLinkTag
        {
            get
            {
                // The URL is used both as href and as the visible link text, with a trailing
                // space; "desc.htm" gives <a href="desc.htm">desc.htm</a> and a space.
                return ( (DescriptionLinkUrl != null && DescriptionLinkUrl.Length > 0 ) ?
                    "<a href=\"" + DescriptionLinkUrl + "\">" + DescriptionLinkUrl + "</a> " :
                    "");
            }
        }

    }
}
