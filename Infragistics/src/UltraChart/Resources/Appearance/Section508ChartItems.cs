/*
 * Keeps three accessibility strings for chart elements: a title, a long-description URL and an alt
 * text. It renders each as an HTML attribute fragment, or as "" when the string is unset. Each
 * string has ShouldSerializeX and ResetX methods for the designer serializer, and Reset and
 * ShouldSerialize combine all three. Section508ChartImage derives from this class and hides those
 * two methods to add its own fields.
 */
using System;
using Infragistics.UltraChart.Resources;
using System.ComponentModel;
using System.Web.UI;

namespace Infragistics.UltraChart.Resources.Appearance
{
    public class Section508ChartItems
           : ChartAppearance
    {
        private string _TitleFormatString = "";

        [LocalizedDescription("Web_SR_1044")]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string TitleFormatString
        {
            get
            {
                return _TitleFormatString;
            }
            set
            {
                _TitleFormatString = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTitleFormatString()
        {
            // Null and "" both mean unset here.
            return (_TitleFormatString != null && _TitleFormatString.Length > 0);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetTitleFormatString()
        {
            this.TitleFormatString = "";
        }


        private string _LongDescUrl = "";
        [PersistenceMode(PersistenceMode.Attribute)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [NotifyParentProperty(true)]
        [LocalizedDescription("Web_SR_1045")]
        public string LongDescUrl
        {
            get
            {
                return _LongDescUrl;
            }
            set
            {
                _LongDescUrl = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLongDescUrl()
        {
            // Compares only against "", so a null value makes this return true, while
            // LongDescAttribute treats null as unset and emits nothing.
            return _LongDescUrl != "";
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetLongDescUrl()
        {
            LongDescUrl = "";
        }

        private string _altTextFormatString = "";
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("Web_SR_1041")]
        public string AltTextFormatString
        {
            get { return _altTextFormatString; }
            set { _altTextFormatString = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAltTextFormatString()
        {
            // Uses the same "" comparison as ShouldSerializeLongDescUrl, so a null value reports
            // true here too.
            return AltTextFormatString != "" ;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetAltTextFormatString()
        {
            AltTextFormatString = "";
        }

        /// <summary>
        /// Not virtual; Section508ChartImage hides it with its own Reset, which calls this one
        /// first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Reset()
        {
            ResetLongDescUrl();
            ResetTitleFormatString();
            ResetAltTextFormatString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerialize()
        {
            // True as soon as one of the three checks passes; Section508WebAppearance uses this
            // result to decide whether to persist its ChartItems content.
            return (ShouldSerializeLongDescUrl() || ShouldSerializeTitleFormatString() || 
                ShouldSerializeAltTextFormatString() );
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
        /// Gets the markup for the title attribute.
        /// Empty if there is no attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TitleAttribute
        {
            get
            {
                // Leading and trailing spaces let callers drop it between other attributes;
                // "Revenue" gives a space, title="Revenue", and a space.
                return ((this._TitleFormatString != null && this._TitleFormatString.Length > 0) ?
                    " title=\"" + this._TitleFormatString + "\" " : "");
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string LongDescAttribute
        {
            get
            {
                // Same pattern as TitleAttribute; "long.htm" gives a space, longdesc="long.htm",
                // and a space, while null or "" gives "".
                return ((this._LongDescUrl != null && this._LongDescUrl.Length > 0) ?
                    " longdesc=\"" + this._LongDescUrl + "\" " : "");
            }
        }

        /// <summary>
        /// gets the markup for the alt attribute
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string AltTextAttribute
        {
            get
            {
                // No leading space here, unlike TitleAttribute and LongDescAttribute, so the
                // caller provides the separator; "Pie chart" gives alt="Pie chart" plus one
                // trailing space.
                if (AltTextFormatString != null && AltTextFormatString.Length > 0)
                    return "alt=\"" + this.AltTextFormatString + "\" ";
                else
                    return ""; 
            }
        }


    }
}
