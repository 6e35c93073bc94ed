/*
 * Holds the alt texts for the vertical and horizontal cross-hair images and renders each as an alt
 * attribute fragment. Both strings start null. ShouldSerialize and the attribute getters treat
 * null and "" as unset, and Reset writes "" to each. ShouldSerialize reports true when either
 * string is set.
 */
using System;
using Infragistics.UltraChart.Resources;
using System.ComponentModel;
using System.Web.UI;

namespace Infragistics.UltraChart.Resources.Appearance
{
    public class Section508ChartMisc :
           ChartAppearance
    {

        /// <summary>
        /// No initializer, so the value stays null until it is assigned or reset.
        /// </summary>
        private string _crossHairVerticalAltFormatString;
        [LocalizedDescription("Web_SR_1046")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [NotifyParentProperty(true)]
        public string CrossHairVerticalAltFormatString
        {
            get
            {
                return _crossHairVerticalAltFormatString;
            }
            set
            {
                _crossHairVerticalAltFormatString = value; ;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCrossHairVerticalAltFormatString()
        {
            // Null and "" both give false, so a new instance and a reset one persist nothing.
            return CrossHairVerticalAltFormatString != null && CrossHairVerticalAltFormatString.Length > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetCrossHairVerticalAltFormatString()
        {
            CrossHairVerticalAltFormatString = "";
        }

        private string _crossHairHorizontalAltFormatString;
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("Web_SR_1047")]
        public string CrossHairHorizontalAltFormatString
        {
            get
            {
                return _crossHairHorizontalAltFormatString;
            }
            set
            {
                _crossHairHorizontalAltFormatString = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCrossHairHorizontalAltFormatString()
        {
            return CrossHairHorizontalAltFormatString != null && CrossHairHorizontalAltFormatString.Length > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetCrossHairHorizontalAltFormatString()
        {
            CrossHairHorizontalAltFormatString = "";
        }

        /// <summary>
        /// Returns alt="..." and one trailing space with no leading space, so the caller separates
        /// it from the previous attribute; "Horizontal line" gives alt="Horizontal line" and a
        /// space, and an unset value gives "".
        /// </summary>
        internal string CrossHairHorizontalAltAttribute
        {
            get
            {
                return ((CrossHairHorizontalAltFormatString != null && CrossHairHorizontalAltFormatString.Length > 0) ?
                    "alt=\"" + CrossHairHorizontalAltFormatString + "\" " : "");
            }
        }

        /// <summary>
        /// Same format as CrossHairHorizontalAltAttribute, built from the vertical string.
        /// </summary>
        internal string CrossHairVerticalAltAttribute
        {
            get
            {
                return ((CrossHairVerticalAltFormatString != null && CrossHairVerticalAltFormatString.Length > 0) ?
                    "alt=\"" + CrossHairVerticalAltFormatString + "\" " : "");
            }
        }

        /// <summary>
        /// Resets all the properties to defaults.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Reset()
        {
            // Order does not matter, because each call only assigns "" to its own property.
            ResetCrossHairHorizontalAltFormatString();
            ResetCrossHairVerticalAltFormatString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerialize()
        {
            // For example, setting only the vertical string to "V" still makes the whole object
            // serialize.
            return (ShouldSerializeCrossHairHorizontalAltFormatString() || ShouldSerializeCrossHairVerticalAltFormatString());
        }


    }

}
