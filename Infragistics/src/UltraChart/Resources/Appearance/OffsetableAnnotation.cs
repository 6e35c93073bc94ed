/*
 * Extends the annotation base with a second location, Offset, and an OffsetMode that defaults to
 * Automatic. Subclasses must supply four rendering overloads, one for each mix of a primitive or
 * an explicit point for the anchor and for the offset. SetComponent passes the chart component on
 * to Offset as well as Location, and every setter invalidates the chart.
 */
namespace Infragistics.UltraChart.Resources.Appearance
{
	using System.ComponentModel;
	using Infragistics.UltraChart.Resources.Editor;
	using System.Web.UI;
	using Infragistics.UltraChart.Core.Primitives;
	using Infragistics.UltraChart.Core;
	using System.Drawing;
	using Infragistics.UltraChart.Shared.Styles;
	using Infragistics.UltraChart.Resources.Serialization;

	public abstract class OffsetableAnnotation : Annotation
	{
		#region Attributes and Properties

		private Location _offset;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[BrowsableForOffsetMode(LocationOffsetMode.Manual)]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDescription("SR_328")]
		public Location Offset
		{
			get
			{
				return this._offset;
			}
			set
			{
				// Like Location, a new Offset picks up the current component, which is still null
				// while the constructor runs.
				this._offset = value;
				if ( value != null )
				{
					value.SetComponent( this.Component);
				}
				this.Invalidate();
			}
		}
		/// <summary>
		/// Offset must be non-null here; ResetOffset restores a fresh Location rather than null.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool ShouldSerializeOffset()
		{
			return this.Offset.ShouldSerialize();
		}
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetOffset()
		{
			this.Offset = new Location();
		}

		private Infragistics.UltraChart.Shared.Styles.LocationOffsetMode _offsetMode = Infragistics.UltraChart.Shared.Styles.LocationOffsetMode.Automatic;
		[DefaultValue( Infragistics.UltraChart.Shared.Styles.LocationOffsetMode.Automatic )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[LocalizedDescription("SR_329")]
		public Infragistics.UltraChart.Shared.Styles.LocationOffsetMode OffsetMode
		{
			get
			{
				return this._offsetMode;
			}
			set
			{
				this._offsetMode = value;
				this.Invalidate();
			}
		}
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool ShouldSerializeOffsetMode()
		{
			// The mode is persisted only when it differs from the Automatic default, matching the
			// DefaultValue attribute.
			return ! ( this.OffsetMode == Infragistics.UltraChart.Shared.Styles.LocationOffsetMode.Automatic );
		}
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetOffsetMode()
		{
			this.OffsetMode = Infragistics.UltraChart.Shared.Styles.LocationOffsetMode.Automatic;
		}

		#endregion Attributes and Properties

		#region Constructor and Misc Methods

		/// <summary>
		/// The base constructor has already created Location by the time Offset is created here.
		/// </summary>
		protected OffsetableAnnotation()
			: base()
		{
			this.Offset = new Location();
		}


		#endregion Constructor and Misc Methods

		#region Rendering

		public abstract void RenderAnnotation( SceneGraph scene, Primitive parent, Primitive offsetParent );
		public abstract void RenderAnnotation( SceneGraph scene, Primitive parent, Point offsetPoint );
		public abstract void RenderAnnotation( SceneGraph scene, Point renderPoint, Primitive offsetParent );
		public abstract void RenderAnnotation( SceneGraph scene, Point renderPoint, Point offsetPoint );

		#endregion Rendering

		/// <summary>
		/// Offset must be non-null, or this throws after the base has already updated the component
		/// and Location.
		/// </summary>
		protected internal override void SetComponent( IChartComponent chartComponent )
		{
			base.SetComponent( chartComponent );

			this.Offset.SetComponent( chartComponent );
		}
	}
}
