#region Using directives

using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Resources.Serialization;
using Infragistics.UltraChart.Shared;
using Infragistics.UltraChart.Data.Series;

#endregion // Using directives

namespace Infragistics.UltraChart.Resources.Appearance
{
	/// <summary>
	/// ColumnLineChartAppearance is combo chart type that contains both the column chart properties 
	/// and line chart properties
	/// </summary>
	public class ColumnLineChartAppearance : ChartTypeAppearance
	{
		#region Private members

		/// <summary>
		/// The combo chart owns four independent sub-appearances; every one is created in the
		/// constructor and re-created by its setter on null, so these fields are never null after
		/// construction.
		/// </summary>
		private ColumnChartAppearance		columnAppearance;
		private LineChartAppearance		    lineAppearance;
        private DataAppearance              dataAppearanceColumn;
        private DataAppearance              dataAppearanceLine;
		#endregion // Private members

		#region Constructor

		/// <summary>
		/// Constructor for ColumnLineChartApperance
		/// </summary>
		public ColumnLineChartAppearance() : this(null)
		{
		}

		/// <summary>
		/// Constructor for ColumnLineChartApperance
		/// </summary>
		/// <param name="component">IChartComponent</param>
		public ColumnLineChartAppearance(IChartComponent component) : base(component)
		{
			// SeriesSpacing is forced to 0 with updates suppressed, so building the default does
			// not fire a change notification to a component that may still be null or half-built.
			// The prior no-update state is restored rather than set to false, so an outer
			// suppression is kept.
			this.columnAppearance = new ColumnChartAppearance( component);
			bool saveUpdateState = this.columnAppearance.GetNoUpdate();
			this.columnAppearance.SetNoUpdate( true );
			this.columnAppearance.SeriesSpacing = 0;
			this.columnAppearance.SetNoUpdate( saveUpdateState );
			// The line and data appearances keep their own defaults; only the column part differs
			// from a standalone chart.
			this.lineAppearance = new LineChartAppearance( component);
            this.dataAppearanceColumn = new DataAppearance(component);
            this.dataAppearanceLine = new DataAppearance(component);
		}

		#endregion // Constructor

		#region Public Properties

		#region Line

		/// <summary>
		/// Gets or sets the LineChartAppearance properties
		/// </summary>
		/// <remarks>These properties define the display and behvior characteristics of the Line.</remarks>
		[LocalizedDescription("Win_SR_17")]
		[LocalizedCategory("Win_SR_1")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LineChartAppearance Line
		{
			get 
			{ 
				return this.lineAppearance; 
			}
			set 
			{
				// Assigning null restores a fresh default instead of leaving a null field, which
				// ShouldSerialize and SetComponent rely on.
				if ( null == value )
					value = new LineChartAppearance( this.component );
				this.lineAppearance = value;
				// A supplied instance may have been built for another component or none, so it is
				// rebound to change notifications from this chart.
				this.lineAppearance.SetComponent( this.component );
				// UpdateAll is called after the swap so the chart redraws with the new object.
				this.UpdateAll( false, true );
			}
		}

		/// <summary>
		/// This method is called by serialization engine if PersistenceMode = ReflectionVisibility. If this method returns false serialization visibility is
		/// set to false. If this method returns true serialization visibility is set to be visible.
		/// </summary>
		/// <returns>True to serialize return value</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeLine( )
		{
			// set serialization to happen only if one of the properties values is not the default
			return ( this.lineAppearance.ShouldSerialize() );
		}

		/// <summary>
		/// Reset All
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetLine()
		{
			// Only these six line settings are reset; the instance is kept, so references held
			// elsewhere stay valid. This differs from ResetColumnData and ResetLineData, which
			// replace the object.
			this.lineAppearance.ResetDrawStyle();
			this.lineAppearance.ResetEndStyle();
			this.lineAppearance.ResetMidPointAnchors();
			this.lineAppearance.ResetNullHandling();
			this.lineAppearance.ResetStartStyle();
			this.lineAppearance.ResetThickness();
		}

		#endregion // Line

		#region Column
 
		/// <summary>
		/// Gets or sets the ColumnChartAppearance properties
		/// </summary>
		/// <remarks>These properties define the display and behavior characteristics of the Column.</remarks>
		[LocalizedDescription("Web_SR_21")]
		[LocalizedCategory("Win_SR_1")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColumnChartAppearance Column
		{
			get 
			{ 
				return this.columnAppearance; 
			}
			set 
			{
				// A null assignment must rebuild the same default as the constructor, including
				// SeriesSpacing 0 under suppressed updates. Otherwise a reset column would differ
				// from a newly created one.
				if ( null == value )
				{
					this.columnAppearance = new ColumnChartAppearance( this.component);
					bool saveUpdateState = this.columnAppearance.GetNoUpdate();
					this.columnAppearance.SetNoUpdate( true );
					this.columnAppearance.SeriesSpacing = 0;
					this.columnAppearance.SetNoUpdate( saveUpdateState );
				}
				else
				{
					this.columnAppearance = value;
					// Only a caller-supplied instance needs rebinding; the fresh default was
					// already built with this component.
					this.columnAppearance.SetComponent( this.component );
				}
				this.UpdateAll( false, true );
			}
		}
	
		/// <summary>
		/// This method is called by serialization engine if PersistenceMode = ReflectionVisibility. If this method returns false serialization visibility is
		/// set to false. If this method returns true serialization visibility is set to be visible.
		/// </summary>
		/// <returns>True to serialize return value</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeColumn( )
		{
			// set serialization to happen only if one of the properties values is not the default
			return ( this.columnAppearance.ShouldSerialize() );
		}

		/// <summary>
		/// Reset All
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColumn( )
		{
			// SeriesSpacing goes back to the column class's own default here, which is not
			// necessarily the 0 set by the constructor.
			this.columnAppearance.ResetColumnSpacing();
			this.columnAppearance.ResetNullHandling();
			this.columnAppearance.ResetSeriesSpacing();
		}

		#endregion // Column

		#region ColumnData

		/// <summary>
		/// Gets or sets the DataAppearance properties
		/// </summary>
		/// <remarks>These properties define the style of data elements.</remarks>
		[LocalizedDescription("Win_SR_13")]
		[LocalizedCategory("Win_SR_1")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataAppearance ColumnData
		{
			get 
			{ 
				// The cast is a no-op on a field already typed DataAppearance.
				return this.dataAppearanceColumn as DataAppearance; 
			}
			set 
			{
				if ( null == value )
					value = new DataAppearance( this.component );
				this.dataAppearanceColumn = value;
				this.dataAppearanceColumn.SetComponent( this.component );
				// The new data appearance is marked dirty so it is applied on the next render,
				// even when it equals the previous one.
				this.dataAppearanceColumn.SetDirty( true );
				this.UpdateAll( false, true );
			}
		}
	
		/// <summary>
		/// This method is called by serialization engine if PersistenceMode = ReflectionVisibility. If this method returns false serialization visibility is
		/// set to false. If this method returns true serialization visibility is set to be visible.
		/// </summary>
		/// <returns>True to serialize return value</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeColumnData( )
		{
			// set serialization to happen only if one of the properties values is not the default
			return ( this.dataAppearanceColumn.ShouldSerialize() );
		}

		/// <summary>
		/// Reset All
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColumnData()
		{
			// Reset goes through the setter with null, so the default object also gets rebound,
			// marked dirty and triggers an update.
			this.ColumnData = null;
		}

		#endregion // ColumnData

        #region LineData

        /// <summary>
        /// Gets or sets the DataAppearance properties
        /// </summary>
        /// <remarks>These properties define the style of data elements.</remarks>
        [LocalizedDescription("Win_SR_13")]
        [LocalizedCategory("Win_SR_1")]
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataAppearance LineData
        {
            get
            {
                return this.dataAppearanceLine as DataAppearance;
            }
            set
            {
                if (null == value)
                    value = new DataAppearance(this.component);
                this.dataAppearanceLine = value;
                this.dataAppearanceLine.SetComponent(this.component);
                // Same as ColumnData: forcing dirty makes the replacement take effect on the next
                // render.
                this.dataAppearanceLine.SetDirty(true);
                this.UpdateAll(false, true);
            }
        }

        /// <summary>
        /// This method is called by serialization engine if PersistenceMode = ReflectionVisibility. If this method returns false serialization visibility is
        /// set to false. If this method returns true serialization visibility is set to be visible.
        /// </summary>
        /// <returns>True to serialize return value</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeLineData()
        {
            // set serialization to happen only if one of the properties values is not the default
            return (this.dataAppearanceLine.ShouldSerialize());
        }

        /// <summary>
        /// Reset All
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetLineData()
        {
            // Like ResetColumnData, this replaces the object rather than resetting fields, so
            // external references to the old one stop affecting the chart.
            this.LineData = null;
        }

        #endregion // LineData

        #endregion // Public Properties

        #region Component
        /// <summary>
        /// Sets the component property for this object and any contained properties.
        /// </summary>
        /// <param name="component">Dereferenced Component this object is assocatiated with for change Change Notifications</param>
        public override void SetComponent(IChartComponent component)
        {
            // modify this object
            base.SetComponent(component);

            // modify this's contained properties
            if (this.Column != null)
                this.Column.SetComponent(component);
            // The null checks are defensive; the setters never leave these properties null.
            if (this.ColumnData != null)
                this.ColumnData.SetComponent(component);

            if (this.Line != null)
                this.Line.SetComponent(component);
            if (this.LineData != null)
                this.LineData.SetComponent(component);
        }

        #endregion	//	Component

        #region ShouldSerialize
        /// <summary>
        /// This method is called by serialization engine to determine if the component should serialize itself and its properties.  
        /// </summary>
        /// <returns>True to serialize component</returns>
        public override bool ShouldSerialize()
        {
            // Saving happens if any one of the four parts differs from its defaults; all four
            // fields are non-null by construction.
            return (this.columnAppearance.ShouldSerialize() ||
                    this.lineAppearance.ShouldSerialize() ||
                    this.dataAppearanceColumn.ShouldSerialize() ||
                    this.dataAppearanceLine.ShouldSerialize());
        }
        #endregion
    }
}
