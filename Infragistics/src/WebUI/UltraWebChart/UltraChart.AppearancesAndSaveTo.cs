/*
 * This part of the UltraChart control exposes per-chart-type appearance settings and writes the
 * chart to a stream. Five appearance properties read and write slots of the chartTypeAppearance
 * array, indexed by ChartType values. Each setter swaps null for a fresh default appearance,
 * attaches the object to this chart and invalidates the layer-level cache. The SaveTo overloads
 * first run a select when the data source needs it, then draw through chartCore and render through
 * renderCS. For the image overload, the requested size is applied temporarily and then replaced
 * with the control's own size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Web.Caching;
using System.Web.UI.WebControls;

using Infragistics.UltraChart.Shared;
using Infragistics.UltraChart.Shared.Events;
using Infragistics.UltraChart.Shared.Serializer;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Core;
using Infragistics.UltraChart.Core.Graphics;
using Infragistics.UltraChart.Core.Render;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Core.Layers;
using Infragistics.UltraChart.Shared.Styles.Palettes;
using Infragistics.UltraChart.Render;
using Infragistics.UltraChart.Data.Serialization;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Layout.Appearance;
using Infragistics.UltraChart.Data;
using Infragistics.WebUI.Design;
using System.Web.UI.Design;
using Infragistics.WebUI.Util.Serialization;
using Infragistics.WebUI.UltraWebChart.Design;
using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebChart
{
    public partial class UltraChart : DataBoundControl
        , IChartComponent
        // Implement IPostBackEventHandler so we could fire postback events.
        //
        , IPostBackEventHandler
        , IGetClientSideEvents
        , IProvideDesignTimeHtml
        // Allows persisting the control's uninitialized state in the serialized ViewState.
        //
        , ISupportPresetSerialization
        , IUltraLicensedComponent
    {
        #region New Control

		#region Appearances

		#region FunnelChart Property
		/// <summary>
		/// The getter casts the ChartType.FunnelChart slot of chartTypeAppearance, so it throws
		/// InvalidCastException if that slot holds another appearance type.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty),
		TypeConverter(typeof(ExpandableObjectConverter)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		LocalizedDescription("SR_20062_47")]
		public Infragistics.UltraChart.Resources.Appearance.FunnelChartAppearance FunnelChart
		{
			get
			{
				return (Infragistics.UltraChart.Resources.Appearance.FunnelChartAppearance)chartTypeAppearance[ (int)ChartType.FunnelChart ];
			}
			set
			{
				// Assigning null stores a new default appearance for this chart instead of
				// clearing the slot, so the getter does not return null after a set.
				if ( null == value )
					value = new Infragistics.UltraChart.Resources.Appearance.FunnelChartAppearance( this );

				chartTypeAppearance[ (int)ChartType.FunnelChart ] = value;
				// SetComponent is called on whatever now sits in the slot, including an object the
				// caller built, to attach it to this chart. The Invalidate call that follows asks
				// for rebuilding at layer-cache level.
				chartTypeAppearance[ (int)ChartType.FunnelChart ].SetComponent( this );
				((IChartComponent)this).Invalidate( CacheLevel.LayerLevelCache );
			}
		}

        /// <summary>
        /// Designers and serializers find this method by the ShouldSerialize&lt;Property&gt; naming
        /// convention; the answer comes entirely from the appearance object.
        /// </summary>
        [
		EditorBrowsable( EditorBrowsableState.Never )
		]
        protected virtual bool ShouldSerializeFunnelChart()
        {
            return this.FunnelChart.ShouldSerialize();
        }

		/// <summary>
		/// Found by the Reset&lt;Property&gt; naming convention; it resets the existing appearance
		/// in place rather than replacing the slot.
		/// </summary>
		[
		EditorBrowsable( EditorBrowsableState.Never )
		]
        public virtual void ResetFunnelChart()
        {
            this.FunnelChart.Reset();
        }

		#endregion FunnelChart Property
		#region FunnelChart3D Property

		/// <summary>
		/// Same pattern as FunnelChart, using the ChartType.FunnelChart3D slot and
		/// Funnel3DAppearance.
		/// </summary>
		[
		TypeConverter( typeof( ExpandableObjectConverter ) ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		LocalizedDescription("SR_20062_48"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )
		]
		public Funnel3DAppearance FunnelChart3D
		{
			get
			{
				return (Funnel3DAppearance)chartTypeAppearance[ (int)ChartType.FunnelChart3D ];
			}
			set
			{
                if (null == value)
                    value = new Funnel3DAppearance(this);

				chartTypeAppearance[ (int)ChartType.FunnelChart3D ] = value;
				chartTypeAppearance[ (int)ChartType.FunnelChart3D ].SetComponent(this);

                ((IChartComponent)this).Invalidate(CacheLevel.LayerLevelCache);
			}
		}

		[
		EditorBrowsable( EditorBrowsableState.Never )
		]
        protected virtual bool ShouldSerializeFunnelChart3D()
        {
            return this.FunnelChart3D.ShouldSerialize();
        }

		[
		EditorBrowsable( EditorBrowsableState.Never )
		]
        public virtual void ResetFunnelChart3D()
        {
            this.FunnelChart3D.Reset();
        }

		#endregion FunnelChart3D Property
		#region PyramidChart Property

		/// <summary>
		/// Same pattern as FunnelChart, using the ChartType.PyramidChart slot and
		/// PyramidChartAppearance.
		/// </summary>
		[
        PersistenceMode(PersistenceMode.InnerProperty),
		TypeConverter(typeof(ExpandableObjectConverter)),
		LocalizedDescription("SR_20062_49"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )
		]
		public PyramidChartAppearance PyramidChart
		{
			get
			{
				return (PyramidChartAppearance)chartTypeAppearance[ (int)ChartType.PyramidChart ];
			}
			set
			{
                if (null == value)
                    value = new PyramidChartAppearance(this);

				chartTypeAppearance[ (int)ChartType.PyramidChart ] = value;
				chartTypeAppearance[ (int)ChartType.PyramidChart ].SetComponent( this );

				((IChartComponent)this).Invalidate( CacheLevel.LayerLevelCache );
			}
		}

		[
        EditorBrowsable(EditorBrowsableState.Never)
		]
        protected virtual bool ShouldSerializePyramidChart()
        {
            return this.PyramidChart.ShouldSerialize();
        }

		[
        EditorBrowsable(EditorBrowsableState.Never)
		]
        public virtual void ResetPyramidChart()
        {
            this.PyramidChart.Reset();
        }

		#endregion PyramidChart Property
		#region PyramidChart3D Property

		/// <summary>
		/// Same pattern as FunnelChart, using the ChartType.PyramidChart3D slot and
		/// Pyramid3DAppearance.
		/// </summary>
		[
        PersistenceMode(PersistenceMode.InnerProperty),
		TypeConverter(typeof(ExpandableObjectConverter)),
		LocalizedDescription("SR_20062_50"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )
		]
		public Pyramid3DAppearance PyramidChart3D
		{
			get
			{
				return (Pyramid3DAppearance)chartTypeAppearance[ (int)ChartType.PyramidChart3D ];
			}
			set
			{
                if (null == value)
                    value = new Pyramid3DAppearance(this);

				chartTypeAppearance[ (int)ChartType.PyramidChart3D ] = value;
				chartTypeAppearance[ (int)ChartType.PyramidChart3D ].SetComponent(this);

				((IChartComponent)this).Invalidate( CacheLevel.LayerLevelCache );
			}
		}

        [
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        protected virtual bool ShouldSerializePyramidChart3D()
        {
            return this.PyramidChart3D.ShouldSerialize();
        }

        [
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public virtual void ResetPyramidChart3D()
        {
            this.PyramidChart3D.Reset();
        }

		#endregion PyramidChart3D Property
		#region ConeChart3D Property

		/// <summary>
		/// Same pattern as FunnelChart, using the ChartType.ConeChart3D slot and Cone3DAppearance.
		/// </summary>
		[
        PersistenceMode(PersistenceMode.InnerProperty),
		TypeConverter(typeof(ExpandableObjectConverter)),
		LocalizedDescription("SR_20062_51"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )
		]
		public Cone3DAppearance ConeChart3D
		{
			get
			{
				return (Cone3DAppearance)chartTypeAppearance[ (int)ChartType.ConeChart3D ];
			}
			set
			{
                if (null == value)
                    value = new Cone3DAppearance(this);

				chartTypeAppearance[ (int)ChartType.ConeChart3D ] = value;
				chartTypeAppearance[ (int)ChartType.ConeChart3D ].SetComponent(this);

				((IChartComponent)this).Invalidate( CacheLevel.LayerLevelCache );
			}
		}

        [
        EditorBrowsable( EditorBrowsableState.Never )
        ]
        protected virtual bool ShouldSerializeConeChart3D()
        {
            return this.ConeChart3D.ShouldSerialize();
        }

        [
		EditorBrowsable( EditorBrowsableState.Never )
        ]
        public virtual void ResetConeChart3D()
        {
            this.ConeChart3D.Reset();
        }

		#endregion ConeChart3D Property

		#endregion Appearances

		#region SaveTo

		/// <summary>
		/// Saves the chart's image to a stream in the specified image format, size and resolution.
		/// </summary>
		public virtual void SaveTo( Stream stream, ImageFormat format, 
			Size imageSize, SizeF resolution )
		{
            // && binds tighter than ||. A DataSourceControl data source therefore triggers
            // PerformSelect even when RequiresDataBinding is false, while a DataSourceID binding
            // triggers it only when RequiresDataBinding is true.
            if ( RequiresDataBinding 
                && IsBoundUsingDataSourceID
                // If the data source is a data source control, then perform select to fill in the data.
                //
                || this.DataSource is DataSourceControl )
				PerformSelect();

            // The core is laid out at the requested size, not the control's. For example,
            // exporting a 400x300 control with imageSize 1200x800 draws the layout at 1200x800.
            this.chartCore.SetSize(imageSize.Width, imageSize.Height);
			this.chartCore.DrawChart();
			// The requested resolution is applied only here, at rasterization; the scene graph
			// itself depends only on the size set above.
			this.renderCS.RenderChart(this.chartCore.SceneGraph, imageSize, resolution);
			this.renderCS.GetImage().Save(stream, format);
			// This puts the core back to the control's own pixel size for later renders. If
			// drawing, rendering or Save throws, this line is skipped and the export size stays in
			// effect.
			this.chartCore.SetSize(WidthInPix, HeightInPix);
		}

        /// <summary>
        /// This reports the deployment scenario's rendering type, not the renderingType argument of
        /// a SaveTo call.
        /// </summary>
        RenderingType IChartComponent.RenderingType
        {	
            get { return this.DeploymentScenario.RenderingType; }
        }

		/// <summary>
		/// Saves the chart's image to a stream in the specified rendering type.
		/// </summary>
        public virtual void SaveTo(Stream stream, RenderingType renderingType)
        {
            // If the data source is a data source control, then perform select to fill in the data.
            //
            if (this.RequiresDataBinding && this.IsBoundUsingDataSourceID || this.DataSource is DataSourceControl)
                PerformSelect();


			// The Dirty flag is captured before drawing and written back after the switch. After a
			// normal return, SaveTo leaves the flag as it found it, whatever the drawing did to
			// it.
			bool currentDirtyState = chartCore.Dirty;
            switch ( renderingType )
            {
                case RenderingType.Flash:
            
                    // The container is attached to the shared renderCS and removed afterwards.
                    // Locking on renderCS stops two concurrent exports on the same control from
                    // swapping containers mid-render.
                    lock ( this.renderCS )
                    {
                        this.chartCore.DrawChart();
                        this.renderCS.FlashContainer = new FlashContainer();
                        // This path sizes the output from WidthInPix and HeightInPix, not a
                        // caller-supplied size. The stream is handed over only at CloseFile here,
                        // while the SVG path gives it to CreateFile.
                        this.renderCS.FlashContainer.CreateFile( null, 
							this, null, 
                            WidthInPix, HeightInPix, null);
                        this.renderCS.RenderChart(this.chartCore.SceneGraph, WidthInPix, HeightInPix );
                        this.renderCS.FlashContainer.CloseFile( stream, this, false );
                        // This detaches the container so renderCS no longer refers to it once the
                        // export is done.
                        this.renderCS.FlashContainer = null;
                    }
                    break;

                case RenderingType.Svg:

                    lock ( this.renderCS )
                    {
                        this.chartCore.DrawChart();
                        // The SVG export writes straight into the stream passed to CreateFile, and
                        // CloseFile needs no stream.
                        this.renderCS.SvgContainer = new SvgContainer();
                        this.renderCS.SvgContainer.CreateFile( stream, null, this, 
							null, WidthInPix, HeightInPix, null, null  );
                        this.renderCS.RenderChart(this.chartCore.SceneGraph, WidthInPix, HeightInPix);
                        this.renderCS.SvgContainer.CloseFile(false);
                        this.renderCS.SvgContainer = null;
                    }
                    break;

                // Any renderingType other than Flash or Svg falls through to the Image case. That
                // case passes ImageFormat.Bmp to another SaveTo overload, outside the renderCS
                // lock.
                default:
                case RenderingType.Image:
                    
                    this.SaveTo(stream, ImageFormat.Bmp);
                    break;
            }
            // Restores the flag captured before the switch. An exception inside any case skips
            // this and leaves Dirty as the drawing left it.
            chartCore.Dirty = currentDirtyState;
        }
		#endregion SaveTo

        /// <summary>
        /// Gets or sets the SmoothingMode that the control will use to anti-alias charting lines and edges.
        /// </summary>
        [
		DefaultValue( SmoothingMode.AntiAlias )
		]
        public virtual SmoothingMode SmoothingMode
        {
            get
            {
                return this._SmoothingMode;
            }
            // Every assignment invalidates layers, even when the value is unchanged.
            set
            {
                this._SmoothingMode = value;
                this.InvalidateLayers();
            }
        }

        #endregion New Control

        #region Infragistics Source Cleanup (Static Members)

        /// <summary>
        /// Static, so a single Random instance is shared by every UltraChart instance in the
        /// application domain.
        /// </summary>
        private static Random randomizer = new Random();

        /// <summary>
        /// Static, so any lock taken on this object is held across all UltraChart instances rather
        /// than per control.
        /// </summary>
        private static object _LockableStaticObject = new object();

        #endregion //Infragistics Source Cleanup (Static Members)	
    }
}
