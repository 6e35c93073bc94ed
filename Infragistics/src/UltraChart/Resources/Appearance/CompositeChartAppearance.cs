#region Using directives

using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Resources;
using System.Web.UI;
using System.ComponentModel.Design;

using Infragistics.UltraChart.Data.Series;
using Infragistics.Shared;

#endregion Using directives

namespace Infragistics.UltraChart.Resources.Appearance
{
	/// <summary>
	/// CompositeChartAppearance is a chart type appearance that contains its own set of Series
	/// </summary>		
	[TypeConverter(typeof(ExpandableObjectConverter))] 	
	public class CompositeChartAppearance : ChartTypeAppearance 
	{
		#region Private Members

		/// <summary>
		/// All four collections are created once in the constructor and have no setters. Reset
		/// clears them in place, so references to them stay valid.
		/// </summary>
		private SeriesCollection		_Series;
		private Infragistics.UltraChart.Core.Layers.ChartLayerCollection _ChartLayers;
		private ChartAreaCollection		_ChartAreas;
		private CompositeLegendCollection _Legends;
	
		#endregion Private Members

		#region Constructor

		/// <summary>
		/// Class constructor for CompositeChartAppearance
		/// </summary>
		public CompositeChartAppearance() : this(null)
		{
			
		}

		/// <summary>
		/// Class constructor for CompositeChartAppearance
		/// </summary>
		public CompositeChartAppearance(IChartComponent chartComponent) : base(chartComponent)
		{
			// Every collection gets the same component, which may be null when the parameterless
			// constructor is used; SetComponent rebinds them later.
			this._Series = new SeriesCollection(chartComponent);
			this._ChartLayers = new Infragistics.UltraChart.Core.Layers.ChartLayerCollection(chartComponent);
			this._ChartAreas = new ChartAreaCollection(chartComponent);
			this._Legends = new Infragistics.UltraChart.Resources.Appearance.CompositeLegendCollection(chartComponent);
		}

		#endregion Constructor

		#region Public Methods

		#region Series

		/// <summary>
		/// Returns the series collection for this composite chart
		/// </summary>
		[LocalizedDescription("SR_20053_4")]
		[Editor("Infragistics.UltraChart.Resources.Editor.SeriesCollectionEditor, Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb", typeof(UITypeEditor))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series
		{
			get
			{
				return this._Series;
			}			
		}

		/// <summary>
		/// Determines if the Series collection should be saved
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeSeries()
		{
			// An empty collection counts as the default and is not saved. Clearing is therefore
			// the reset, and a cleared collection produces no markup.
			return this.Series.Count > 0;
		}

		/// <summary>
		/// Resets the Series set to default state. (Clears the collection). 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSeries()
		{
			this.Series.Clear();
		}

		#endregion Series

		#region SetComponent

		/// <summary>
		/// Sets the component for this object and all its series
		/// </summary>
		/// <param name="component">Chart component this series belongs to</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetComponent(IChartComponent component)
		{
			// The base is bound first, then each owned collection. All four must be rebound, or a
			// collection would keep notifying its previous component.
			base.SetComponent(component);

			this.Series.SetComponent(component);

			this.ChartLayers.SetComponent(component);

			this.ChartAreas.SetComponent(component);

			this.Legends.SetComponent(component);
		}

		#endregion SetComponent

		#region ChartLayers

		/// <summary>
		/// Returns the chart layer collection for this composite chart
		/// </summary>
		[LocalizedDescription("SR_20053_6")]
		[Editor("Infragistics.UltraChart.Resources.Editor.ChartLayerCollectionEditor, Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb", typeof(UITypeEditor))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Infragistics.UltraChart.Core.Layers.ChartLayerCollection ChartLayers
		{
			get
			{
				return this._ChartLayers;
			}			
		}

		/// <summary>
		/// Determines if the ChartLayers collection should be saved
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeChartLayers()
		{
			return this.ChartLayers.Count > 0;
		}

		/// <summary>
		/// Resets the ChartLayers set to default state. (Clears the collection). 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetChartLayers()
		{
			this.ChartLayers.Clear();
		}

		#endregion ChartLayers

		#region ChartAreas

		/// <summary>
		/// Returns the chart area collection for this composite chart
		/// </summary>
		[LocalizedDescription("SR_20053_7")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public ChartAreaCollection ChartAreas
		{
			get
			{
				return this._ChartAreas;
			}			
		}

		/// <summary>
		/// Determines if the ChartAreas collection should be saved
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeChartAreas()
		{
			return this.ChartAreas.Count > 0;
		}

		/// <summary>
		/// Resets the ChartAreas set to default state. (Clears the collection). 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetChartAreas()
		{
			this.ChartAreas.Clear();
		}
		#endregion ChartAreas

		#region Legends

		/// <summary>
		/// Returns the legend collection for this composite chart
		/// </summary>
		[LocalizedDescription("SR_20053_8")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public CompositeLegendCollection Legends
		{
			get
			{
				return this._Legends;	
			}			
		}

		/// <summary>
		/// Determines if the Legends collection should be saved
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeLegends()
		{
			return this.Legends.Count > 0;
		}

		/// <summary>
		/// Resets the Legends set to default state. (Clears the collection). 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetLegends()
		{
			this.Legends.Clear();
		}

		#endregion Legends

		#region ShouldSerialize

		/// <summary>
		/// This method is called by serialization engine to determine if the component should serialize itself and its properties.  
		/// </summary>
		/// <returns>True to serialize component</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerialize()
		{
			// An empty composite chart is not saved at all. Any non-empty collection is enough to
			// save the whole object.
			return this.ShouldSerializeChartAreas() ||
				this.ShouldSerializeChartLayers() ||
				this.ShouldSerializeLegends() ||
				this.ShouldSerializeSeries();
		}
		#endregion ShouldSerialize

		#endregion Public Methods
	}
}
