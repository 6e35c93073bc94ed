using System;
using System.Collections;
using Infragistics.UltraChart.Core.Primitives;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	/// <summary>
	/// Models an area of a client-side image map.
	/// </summary>
	public class CIMShape : HTMLTag
	{
		/// <summary>
		/// default
		/// </summary>
		public static string RECT = "rect";
		/// <summary>
		/// default
		/// </summary>
		public static string CIRCLE = "circle";
		/// <summary>
		/// polygon
		/// </summary>
		public static string POLY = "poly";
		/// <summary>
		/// default
		/// </summary>
		public static string DEFAULT = "default";

		/// <summary>
		/// list of coordinates for the shapes (floats or ints)
		/// </summary>
		public ArrayList coords = new ArrayList();
		
		/// <summary>
		/// default
		/// </summary>
		public string shape = DEFAULT;

		/// <summary>
		/// object indexing
		/// </summary>
		public int row = -1;
		/// <summary>
		/// object indexing
		/// </summary>
		public int column = -1;
		
		private string layerID = "";
		public Object Value;

		/// <summary>
		/// default
		/// </summary>
		/// <param name="shape"></param>
		public CIMShape(string shape) : base("area")
		{
			setAttribute("shape",shape);
			this.shape = shape;
		}

		/// <summary>
		/// A polygon's points are flattened into x,y pairs, so (1,2),(3,4) becomes 1,2,3,4; null
		/// points give an area with no coords.
		/// </summary>
		public CIMShape(Polygon p) : base("area")
		{
			setAttribute("shape",POLY);
			this.shape = POLY;
			if(p.Points == null)
				return;
			for(int i = 0; i < p.Points.Length; i++)
			{
				coords.Add( p.Points[i].X);
				coords.Add( p.Points[i].Y);
			}
		}

		public CIMShape(int x, int y, int width, int height,
			int innerWidth, int innerHeight,
			float startAngle, float arcAngle) :  base("area")
		{
			// A wedge with both inner radii positive is traced as a ring segment, going out along
			// the outer arc and back along the inner arc.
			bool hasInner = (innerWidth > 0) && (innerHeight > 0) ;
			setAttribute("shape",POLY);
			this.shape = POLY;
			// The arc is sampled every 10 degrees plus its exact end angle, so a 45-degree sweep
			// uses the angles 0, 10, 20, 30, 40 and 45 degrees relative to the start.
			float 
				sAngle = startAngle,
				inc = 10.0f;
			ArrayList temp = new ArrayList();
			if(hasInner)
			{
				for(;sAngle < (startAngle + arcAngle);sAngle+=inc)
				{
					// The inner points are added y first and then x so that after the Reverse
					// below each pair reads x,y in reverse angle order.
					temp.Add(y + (int)(innerHeight*System.Math.Sin(toRadians(sAngle))) );
					temp.Add(x + (int)(innerWidth*System.Math.Cos(toRadians(sAngle))) );
					coords.Add( x + (int)(width*System.Math.Cos(toRadians(sAngle))) );
					coords.Add( y + (int)(height*System.Math.Sin(toRadians(sAngle))) );
				}
				temp.Add( y + (int)(innerHeight*System.Math.Sin(toRadians(startAngle+arcAngle))) );
				temp.Add( x + (int)(innerWidth*System.Math.Cos(toRadians(startAngle+arcAngle))) );
				coords.Add( x + (int)(width*System.Math.Cos(toRadians(startAngle+arcAngle))) );
				coords.Add( y + (int)(height*System.Math.Sin(toRadians(startAngle+arcAngle))) );
				temp.Reverse();
				coords.AddRange(temp);
			}
			else
			{
				// Without an inner radius the polygon starts at the center, so the area is a pie
				// slice.
				coords.Add(x);
				coords.Add(y);
				for(;sAngle < (startAngle + arcAngle);sAngle+=inc)
				{
					coords.Add( x + (int)(width*System.Math.Cos(toRadians(sAngle))) );
					coords.Add( y + (int)(height*System.Math.Sin(toRadians(sAngle))) );
				}
				
				coords.Add( x + (int)(width*System.Math.Cos(toRadians(startAngle+arcAngle))) );
				coords.Add( y + (int)(height*System.Math.Sin(toRadians(startAngle+arcAngle))) );
			}
		}

		private double toRadians(double deg)
		{
			return System.Math.PI * deg / 180;
		}

		/// <summary>
		/// Sets the list of coordinates 
		/// </summary>
		/// <param name="iArray"></param>
		public void setCoords(int[] iArray)
		{
			coords.Clear();
			int i = 0;
			// This copies every element of the array; an empty array throws at the last-element
			// read.
			for(; i < iArray.Length - 1; i++)
				coords.Add(iArray[i]);
			coords.Add(iArray[i]);
		}
		
		/// <summary>
		/// Sets/Gets the layer identifier
		/// </summary>
		public string LayerID
		{
			get
			{
				return layerID;
			}
			set
			{
				layerID = value;
			}
		}
		/// <summary>
		/// Sets the list of coordinates 
		/// </summary>
		/// <param name="vArray"></param>
		public void setCoords(ArrayList vArray)
		{
			// The list is kept by reference, not copied.
			coords = vArray;
		}

		/// <summary>
		/// overload ensures valid (X)HTML output
		/// </summary>
		public override string ToString()
		{
			string buffer = "";
			// The coords attribute is rebuilt from the list each time the shape is rendered, and
			// an empty list leaves any earlier coords attribute in place.
			if(coords != null && coords.Count > 0 )
			{
				for(int i = 0; i < coords.Count - 1; i++)
					buffer += coords[i] + ",";
				buffer += coords[coords.Count - 1];
				setAttribute("coords", buffer);
			}
			return base.ToString();
		}
	}
}
