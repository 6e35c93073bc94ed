/*
 * Base class for chart annotations that holds the chart component, a visibility flag and a
 * Location, and leaves rendering and cloning to subclasses. A collection hands the component in
 * through SetComponent, which pushes it down to the Location. Every property setter then calls
 * Invalidate, which clears the component's layer-level cache and does nothing while no component
 * is attached. GetRenderPointFromParent gives subclasses an anchor point computed from the
 * primitive an annotation is attached to.
 */
namespace Infragistics.UltraChart.Resources.Appearance
{
	using System;
	using Infragistics.UltraChart.Core.Primitives;
	using Infragistics.UltraChart.Core;
	using System.Web.UI;
	using System.Drawing;
	using System.ComponentModel;
	using Infragistics.UltraChart.Resources.Editor;
	using Infragistics.UltraChart.Shared.Styles;
	using Infragistics.UltraChart.Core.Util;
	using Infragistics.UltraChart.Resources.Serialization;

	[TypeConverter( typeof( ChartCollectionObjectConverter ) )]
	public abstract class Annotation : IAnnotation
	{
		#region Component Property Members and Methods


		private IChartComponent _component;

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual IChartComponent Component
		{
			get
			{
				return this._component;
			}
			set
			{
				this._component = value;
			}
		}

		/// <summary>
		/// Location must be non-null here; subclasses extend this to push the component to their
		/// own child objects.
		/// </summary>
		protected internal virtual void SetComponent( IChartComponent chartComponent )
		{
			this.Component = chartComponent;
			this.Location.SetComponent( chartComponent );
		}

		#endregion Component Property Members and Methods


		private bool _Visible = true;
		[DefaultValue( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[LocalizedDescription("SR_20062_2")]
		public virtual bool Visible
		{
			get
			{
				return this._Visible;
			}
			set
			{
				this._Visible = value;
				this.Invalidate();
			}
		}

		private Location _location;

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		[LocalizedDescription( "SR_295" )]
		public virtual Location Location
		{
			get
			{
				return this._location;
			}
			set
			{
				// A newly assigned Location picks up the current component; during construction
				// that is still null, so it is only filled in later by SetComponent.
				this._location = value;
				if ( value != null )
				{
					value.SetComponent( this.Component);
				}
				this.Invalidate();
			}
		}
		/// <summary>
		/// ShouldSerializeLocation and ResetLocation follow the designer's ShouldSerialize/Reset
		/// naming pattern for the Location property; this one needs a non-null Location.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool ShouldSerializeLocation()
		{
			return this.Location.ShouldSerialize();
		}
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetLocation()
		{
			this.Location = new Location();
		}

		public virtual void Invalidate()
		{
			if (this.Component != null)
				this.Component.Invalidate(CacheLevel.LayerLevelCache);
		}

		protected Annotation()
		{
			this.Location = new Location();
		}

		public abstract void RenderAnnotation( SceneGraph scene, Primitive parent );
		public abstract void RenderAnnotation( SceneGraph scene, Point renderPoint );

		public abstract Annotation Clone();

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public override string ToString()
		{
			return this.GetType().Name;
		}

		/// <summary>
		/// Returns (-1, -1) when the parent is null, of an unlisted type, or a polyline or polygon
		/// with no points. A Box gives its center, so a rectangle at (10, 20) sized 40 by 30 gives
		/// (30, 35); a DataPoint gives its point and a Polyline its first point.
		/// </summary>
		public static Point GetRenderPointFromParent( Primitive parent )
		{
			int x = -1, y = -1;

			if ( parent is Box )
			{
				Box box = (Box)parent;
				x = box.rect.Left + box.rect.Width / 2;
				y = box.rect.Top + box.rect.Height / 2;
			}
			else if ( parent is Ellipse )
			{
				Ellipse ellipse = (Ellipse)parent;
				x = ellipse.p1.X + ellipse.p2.X / 2;
				y = ellipse.p1.Y + ellipse.p2.Y / 2;
			}
			else if ( parent is DataPoint )
			{
				DataPoint dataPoint = (DataPoint)parent;
				x = dataPoint.point.X;
				y = dataPoint.point.Y;
			}
			else if ( parent is Polyline )
			{
				Polyline polyline = (Polyline)parent;
				if ( polyline.points != null && polyline.points.Length > 0 )
				{
					x = polyline.points[0].point.X;
					y = polyline.points[0].point.Y;
				}
			}
			else if ( parent is Polygon )
			{
				Polygon poly = (Polygon)parent;

				if ( poly.Points != null && poly.Points.Length > 0 )
				{
					// The polygon's anchor is the center of its bounding box: points (0,0), (10,4)
					// and (6,8) give (5, 4).
					int minX = int.MaxValue, maxX = int.MinValue,
						minY = int.MaxValue, maxY = int.MinValue;
					foreach ( Point point in poly.Points )
					{
						minX = Math.Min( minX, point.X );
						maxX = Math.Max( maxX, point.X );
						minY = Math.Min( minY, point.Y );
						maxY = Math.Max( maxY, point.Y );
					}
					x = ( minX + maxX ) / 2;
					y = ( minY + maxY ) / 2;
				}
			}
			else if ( parent is Wedge )
			{
				Wedge wedge = (Wedge)parent;
				// The wedge anchor lies half the radius out from the center along the middle
				// angle, which is truncated to whole degrees before conversion to radians.
				Point point = Geometry.AngularToCartesian(wedge.Center,
					wedge.Radius / 2,
					Geometry.DegreeToRadian( (int)( wedge.startAngle + wedge.angleSweep / 2.0f ) ) );
				x = point.X;
				y = point.Y;

			}
		  else if ( parent is Line )
			{
				Line line = (Line)parent;
				Point point = line.MidPoint;
				x = point.X;
				y = point.Y;
			}
		

			return new Point( x, y );
		}

		/// <summary>
		/// Both helpers only forward to the scene graph's matching method.
		/// </summary>
		protected void AddRotatedPrimitive( int rotationAngle, Point renderPoint, Primitive primitive,
			SceneGraph scene )
		{
			scene.AddRotatedPrimitive( rotationAngle, renderPoint, primitive );
		}

		protected void AddRotatedPrimitives( int rotationAngle, Point renderPoint, Primitive[] primitives,
			SceneGraph scene )
		{
			scene.AddRotatedPrimitives( rotationAngle, renderPoint, primitives );
		}
	}

}
