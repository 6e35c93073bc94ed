using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using Infragistics.UltraChart.Core;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Core.Util;
using Infragistics.UltraChart.Resources.Serialization;
using Infragistics.UltraChart.Shared.Styles;
namespace Infragistics.UltraChart.Resources.Appearance
{
	/// <summary>
	/// Instructs the ChartEngine to render a box annotation to indicate a focal point in the Chart
	/// </summary>
	public class BoxAnnotation : Annotation, IProvidePaintElement
	{

		#region Attributes and Properties

		private int _height;

		private int _width;

		private BorderAppearance _border;

		private string _text;

		private LabelStyle _textStyle;

		#region PE

		private PaintElement _pE;

		PaintElement IProvidePaintElement.PE
		{
			get { return this.PE; }
		}

		#endregion PE

		#endregion Attributes and Properties

		#region Constructors and Initialization

		public BoxAnnotation()
			: base()
		{
			// border
			this.Border = new BorderAppearance();

			// text style
			this.TextStyle = new LabelStyle();

			// background fill
			this.PE = new PaintElement();

			// set some defaults
			this.TextStyle.VerticalAlign = StringAlignment.Center;
			this.TextStyle.HorizontalAlign = StringAlignment.Center;

			// height is calculated off Text
			this.Height = -1;

			// width is calculated off Text
			this.Width = -1;
		}
		#endregion Constructors and Initialization

		/// <summary>
		/// A negative Height or Width means size from the text; 10% is added, so text 40x100 gives
		/// a 44x110 box.
		/// </summary>
		private Size GetBoxSize()
		{
			int height;
			int width;

			SizeF sz;
			if ( this.TextStyle != null )
				sz = Platform.GetStringSizePixels( this.Text, this.TextStyle.Font );
			else
				sz = Platform.GetStringSizePixels( this.Text, DefaultConstants.D_TextFont );

			// calculate height if the true

			if ( this.Height < 0 )
				height = (int)( sz.Height * 1.1 );
			else
				height = this.Height;

			// calculate width if the true
			if ( this.Width < 0 )
				width = (int)( sz.Width * 1.1 );
			else
				width = this.Width;

			return new Size( width, height );
		}

		public override void RenderAnnotation( SceneGraph scene, Primitive parent )
		{
			Point renderPoint = Annotation.GetRenderPointFromParent( parent );

			this.RenderAnnotation( scene, renderPoint );
		}

		public override void RenderAnnotation( SceneGraph scene, Point renderPoint )
		{
			if ( scene == null )
			{
				// trite error handling
				return;
			}

			Size size = this.GetBoxSize();

			// Centres the box on the render point.
			Point topLeft = new Point( renderPoint.X - size.Width / 2, renderPoint.Y - size.Height / 2 );
			Box box = new Box( new Rectangle( topLeft, size ) );

			// Records and suspends PE updates only when PE is set.
			bool bNoUpdate = this.PE != null && this.PE.GetNoUpdate();
			if ( this.PE != null )
				this.PE.SetNoUpdate( true );
			// Property changes of the PaintElement are not propagated while the box's
			// stroke and fill are set up here; the previous state is restored afterwards.
			if(this.PE!=null)
			{
				// The box shares this PaintElement rather than a copy, so the stroke and gradient
				// changes below are stored on this annotation's PE.
				box.PE= this.PE;
				if( this.Border != null )
				{
					box.PE.StrokeWidth = this.Border.Thickness;
				}
			}
			if ( this.Border != null )
			{
				box.PE.Stroke = this.Border.Color;
				// Stroke opacity comes from the border color's alpha.
				box.PE.StrokeOpacity = this.Border.Color.A;

				box.Roundness = this.Border.CornerRadius;

				if ( box.lineStyle == null )
				{
					box.lineStyle = ( new LineStyle() );
				}
				box.lineStyle.DrawStyle = this.Border.DrawStyle;
				if ( this.Border.Raised && box.PE!=null)
				{
					box.PE.FillGradientStyle = GradientStyle.Raise ;
					box.PE.ElementType = PaintElementType.Gradient;
				}
			}
			// Restores the earlier no-update state even if it was already true.
			if ( this.PE != null )
				this.PE.SetNoUpdate( bNoUpdate );

			// The text gets a clone of the style so the primitive's style is separate from this
			// annotation's.
			Text text = new Text( box.rect, this.Text, this.TextStyle != null ? this.TextStyle.Clone() : new LabelStyle() );

			if ( text.labelStyle == null )
			{
				text.labelStyle = new LabelStyle();
			}

			// Vertical left-facing text is rotated 90 degrees about the render point together with the box.
			if ( text.labelStyle.Orientation == TextOrientation.VerticalLeftFacing )
			{
				int rotationAngle = 90;
				Point renderPoint2 = renderPoint;
				Primitive[] primitives = new Primitive[]
				{
					box,
					text 
				};

				this.AddRotatedPrimitives( rotationAngle, renderPoint2, primitives, scene );
			}
			else if ( text.labelStyle.Orientation == TextOrientation.VerticalRightFacing )
			{
				int rotationAngle = -90;
				Point renderPoint2 = renderPoint;
				Primitive[] primitives = new Primitive[]
				{
					box,
					text 
				};

				this.AddRotatedPrimitives( rotationAngle, renderPoint2, primitives, scene );
			}
			else if ( text.labelStyle.Orientation == TextOrientation.Custom )
			{
				// Custom angles are negated so a positive RotationAngle turns counterclockwise.
				int rotationAngle = -text.labelStyle.RotationAngle; // CUSTOM ORIENTATION IS ROTATED COUNTERCLOCKWISE
				Point renderPoint2 = renderPoint;
				Primitive[] primitives = new Primitive[]
				{
					box,
					text 
				};

				this.AddRotatedPrimitives( rotationAngle, renderPoint2, primitives, scene );
			}
			else
			{
				// Any other orientation is added without rotation.
				scene.Add( box );
				scene.Add( text );
			}
		}

		/// <summary>
		/// This is a read/write property that determines or sets the height of the box. NOTE: if this 
		/// property is not set(a value of -1), then the height of the box will be calclated on text block size, 
		/// which will be the height of the box.
		/// </summary>
		[LocalizedDescription( "SR_296" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[NotifyParentProperty( true )]
		public int Height
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// This is a read/write property that determines or sets the width of the box. NOTE: if this 
		/// property is not set(a value of -1), then the width of the box will be calclated on text block size, 
		/// which will be the width of the box. 
		/// </summary>
		[LocalizedDescription( "SR_297" )]
		[NotifyParentProperty( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[PersistenceMode( PersistenceMode.Attribute )]
		public int Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// A read/write BorderAppearance property which determines the border appearance of the box.
		/// </summary>
		[LocalizedDescription( "SR_298" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		public BorderAppearance Border
		{
			get
			{
				return this._border;
			}
			set
			{
				this._border = value;
				if ( value != null )
				{
					value.SetComponent( this.Component );
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// A read/write Color property that determines the color of the box.
		/// </summary>
		[LocalizedDescription( "SR_299" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Color FillColor
		{
			get
			{
				if ( this.PE != null )
					return this.PE.Fill;
				return Color.Empty;
			}
			set
			{
				// Setting a fill when PE is null creates a new PaintElement.
				if ( this.PE == null )
					this.PE = new PaintElement( value );
				else
					this.PE.Fill = value;
			}
		}

		/// <summary>
		/// A read/write string property that determines the text the box contains.
		/// </summary>
		[LocalizedDescription( "SR_300" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[PersistenceMode( PersistenceMode.Attribute )]
		[NotifyParentProperty( true )]
		public string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// A read/write LabelStyle property that determines the style of the label.
		/// </summary>
		[LocalizedDescription( "SR_301" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		[NotifyParentProperty( true )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		public LabelStyle TextStyle
		{
			get
			{
				return this._textStyle;
			}
			set
			{
				this._textStyle = value;
				if ( value != null )
				{
					value.SetComponent( this.Component );
				}
				this.Invalidate();
			}
		}

		#region PE

		/// <summary>
		/// Property: PE
		/// 
		/// Purpose: Provides access to the PaintElement that controls how 
		/// the background of the box displays
		/// </summary>
		[LocalizedDescription( "SR_302" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[TypeConverter( typeof( PaintElementConverter ) )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[NotifyParentProperty( true )]
		public PaintElement PE
		{
			get
			{
				return this._pE;
			}
			set
			{
				this._pE = value;
				if ( value != null )
				{
					value.SetComponent( this.Component );
				}
				this.Invalidate();
			}
		}

		#endregion PE

		#region Clone

		public override Annotation Clone()
		{
			// Starts from a fresh instance, so any null Border, TextStyle, Location or PE keeps
			// the new instance's default rather than null.
			BoxAnnotation copy = new BoxAnnotation();

			// copy the attributes.
			if ( this.Border != null )
				copy.Border = this.Border.Clone();
			copy.Text = this.Text;
			if ( this.TextStyle != null )
				copy.TextStyle = this.TextStyle.Clone();
			copy.Height = this.Height;
			if ( this.Location != null )
				copy.Location = this.Location.Clone();
			if ( this.PE != null )
				copy.PE = this.PE.Clone();
			copy.Width = this.Width;

			return copy;
		}

		#endregion Clone

		/// <summary>
		/// Throws if Border has been set to null.
		/// </summary>
		protected internal override void SetComponent( IChartComponent chartComponent )
		{
			base.SetComponent( chartComponent );

			if ( this.PE != null )
				this.PE.SetComponent( chartComponent );
			if ( this.TextStyle != null )
				this.TextStyle.SetComponent( chartComponent );
			this.Border.SetComponent( chartComponent );
		}
	}
}
