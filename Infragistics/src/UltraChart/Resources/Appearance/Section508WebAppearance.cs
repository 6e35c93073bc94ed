/*
 * Groups three accessibility settings objects under one property: chart items, chart image and the
 * miscellaneous cross-hair texts. Each sub-object is created with the instance and persisted as
 * nested content. The ShouldSerializeX and ResetX methods here, and the combined ShouldSerialize
 * and Reset, delegate to each sub-object's own ShouldSerialize and Reset. ChartImage inherits the
 * chart-item fields but is a separate object from ChartItems, so its title, long-description and
 * alt values are independent of the ones in ChartItems.
 */
using System;
using Infragistics.UltraChart.Resources;
using System.Web.UI;
using System.ComponentModel;

namespace Infragistics.UltraChart.Resources.Appearance
{
	/// <summary>
	/// The Section508WebAppearance class makes it easy for users to add WCAG 1.0 Section 508 support.
	/// </summary>
    public class Section508WebAppearance : ChartAppearance
    {


        /// <summary>
        /// Created eagerly so the getter and the delegating methods below always have an object at
        /// first use; the setter accepts a replacement, and these methods then require it to be
        /// non-null.
        /// </summary>
        private Section508ChartItems _ChartItems = new Section508ChartItems();

        /// <summary>
        /// Content visibility with InnerProperty persistence writes the sub-object's own properties
        /// as a nested element, and ExpandableObjectConverter lets the property grid expand it.
        /// </summary>
        [LocalizedDescription("Web_SR_1048")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Section508ChartItems ChartItems
        {
            get
            {
                return _ChartItems;
            }
            set
            {
                _ChartItems = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeChartItems()
        {
            return _ChartItems.ShouldSerialize();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetChartItems()
        {
            ChartItems.Reset();
        }


        private Section508ChartImage _ChartImage = new Section508ChartImage();
        [LocalizedDescription("Web_SR_1049")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Section508ChartImage ChartImage
        {
            get
            {
                return _ChartImage;
            }
            set
            {
                _ChartImage = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeChartImage()
        {
            // The field is typed Section508ChartImage, so this reaches its hiding ShouldSerialize,
            // which also checks the inherited item fields.
            return _ChartImage.ShouldSerialize();
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetChartImage()
        {
            ChartImage.Reset();
        }
        
        private Section508ChartMisc _chartMisc = new Section508ChartMisc();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [LocalizedDescription("Web_SR_1050")]
        public Section508ChartMisc ChartMisc
        {
            get
            {
                return _chartMisc;
            }
            set
            {
                _chartMisc = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeChartMisc()
        {
            return ChartMisc.ShouldSerialize();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetChartMisc()
        {
            ChartMisc.Reset();
        }


        #region other functions

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerialize()
        {
            // True when any sub-object has something to persist; for example, only ChartMisc's
            // vertical cross-hair text being set still returns true.
            return (_ChartImage.ShouldSerialize() || _ChartItems.ShouldSerialize() || 
                ChartMisc.ShouldSerialize());
        }

        /// <summary>
        /// resets all the properties to defaults
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Reset()
        {
            // Each sub-object clears only its own strings; the image reset also clears the item
            // fields it inherits, and the separate ChartItems object is cleared by the next call.
            _ChartImage.Reset();
            _ChartItems.Reset();
            ChartMisc.Reset();
        }

        /// <summary>
        /// Gets the String representation (shown in PropertyGrid)
        /// </summary>
        /// <returns>String representation. for display purpose only</returns>
        public override string ToString()
        {
            return "Assistive Properties";
        }

        #endregion


	}
}
