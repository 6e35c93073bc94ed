/*
 * Turns a rendered chart scene into the clickable areas of a client-side image map. RenderChart
 * walks the scene's primitives in order. Graphics contexts update a clip rectangle held in this
 * instance. Each primitive with the Activation capability yields one or more CIMShape areas (rect,
 * circle or poly), which are added to the given CIMMap and tagged with row, column, layer id and
 * the source primitive. When Section 508 output is requested, title, longdesc and alt attributes
 * are filled from the 508 appearance templates, after keyword substitution against the core's
 * Environment and attribute encoding.
 */
using Infragistics.UltraChart.Core;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Core.Util;
using Infragistics.UltraChart.Resources.Appearance;
using System;
using System.Collections;
using System.Drawing;

namespace Infragistics.UltraChart.Render.ActiveImage
{
	/// <summary>
	/// Provides rendering methods to activate the ultrachart control
	/// </summary>
	public class ActiveImageRender
	{

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="component">Chart Component</param>
		/// <param name="core">Chart Core</param>
		public ActiveImageRender(Resources.IChartComponent component,
			Infragistics.UltraChart.Core.ChartCore core)
		{
			// The component supplies the Section 508 appearance templates and the core supplies
			// the Environment table used for keyword substitution; RenderChart uses both.
			this._Component = component;
			this._Core = core;
		}

		/// <summary>
		/// Draws onto a graphics context
		/// </summary>
		/// <param name="gc">Graphics Context</param>
		public void Draw(Core.Primitives.GraphicsContext gc)
		{
			// A context that asks for a reset turns clipping off, but the bounds check below can
			// turn it back on, so a context that both resets and carries non-empty bounds ends up
			// clipping to those bounds.
			if (gc.GetResetClip( ))
				useClip = false;

			Rectangle r = gc.GetClipBounds( );
			// Zero or negative width or height leaves the previous clip state unchanged. The clip
			// persists in the fields across primitives and across RenderChart calls on this
			// instance until another context changes it.
			if (r.Width > 0 && r.Height > 0)
			{
				clipRect = r;
				useClip = true;
			}
		}

		/// <summary>
		/// Renders the chart's shapes into a client-side image map to activate the chart
		/// </summary>
		/// <param name="scene">Generated scene</param>
		/// <param name="map">CIMMap</param>
		/// <param name="is3DChart">Indicates whether the chart is 3D or not</param>
		/// <param name="is508Compliant">Indicates whether to include 508 items or not</param>
		public void RenderChart(Core.SceneGraph scene,
			CIMMap map, bool is3DChart, bool is508Compliant)
		{
			if (scene == null)
				return;
			Primitive p;
			IEnumerator en = scene.GetEnumerator( );
			en.Reset( );
			Section508WebAppearance sa = (Section508WebAppearance)this._Component.GetChartAppearance(
				ChartAppearanceTypes.Section508);
			// Primitives are visited in scene order, so a graphics context affects clipping only
			// for the primitives after it.
			for (int i = 0; i < scene.Count; i++)
			{
				p = (Primitive)scene[i];
				if (p is Core.Primitives.GraphicsContext)
					Draw((Core.Primitives.GraphicsContext)p);
				// Only primitives whose Caps include the Activation bit produce areas; a graphics
				// context without it matters only for its effect on the clip.
				if (0 < (p.Caps & PrimitiveCaps.Activation))
				{
					// get descriptive information
					string title = sa.ChartItems.TitleFormatString;
					string desc = sa.ChartItems.LongDescUrl;
					string alt = sa.ChartItems.AltTextFormatString;

					// establish the context
					// for data substitution
					_Core.Environment["DATA_ROW"] = p.Row;
					_Core.Environment["DATA_COLUMN"] = p.Column;
					_Core.Environment["CHART"] = p.Chart;
					_Core.Environment["DATA_VALUE"] = p.Value;

					// The expanded text is attribute-encoded because HTMLTag writes every
					// attribute value between double quotes.
					title = EncodeAttribute(LabelFormatter.replaceKeywords(_Core.Environment, title));
					desc = EncodeAttribute(LabelFormatter.replaceKeywords(_Core.Environment, desc));
					alt = EncodeAttribute(LabelFormatter.replaceKeywords(_Core.Environment, alt));
					string layerid = p.Layer.LayerID;

					CIMShape shape;
					// Box and Ellipse exclude each other, but the Polygon test below starts a new
					// chain, so the Polygon, Path, Wedge, PointSet and Polyline cases are checked
					// independently of the first two.
					if (p is Box)
					{
						shape = new CIMShape(CIMShape.RECT);
						Box b = (Box)p;
						shape.LayerID = layerid;
						// The rect area takes left, top, right, bottom. A box at X=10, Y=20, 30
						// wide and 40 high gives 10,20,40,60; with a clip of (0,0,25,100) the
						// intersection is 10,20,15,40 and the coords become 10,20,25,60. Clipping
						// is applied in this branch only.
						Rectangle rect = b.rect;

						if (this.useClip)
							rect = Rectangle.Intersect(this.clipRect, rect);

						shape.setCoords(new int[]{
													 rect.X,
													 rect.Y,
													 rect.X + rect.Width, 
													 rect.Y + rect.Height 
												 });
						shape.row = b.Row;
						shape.column = b.Column;
						shape.Value = p;

						// Each of the three attributes is set only when its expanded text is
						// non-empty, so an empty template adds no attribute at all.
						if (is508Compliant)
						{
							if (title.Length > 0)
								shape.setAttribute("title", title);
							if (desc.Length > 0)
								shape.setAttribute("longdesc", desc);
							if (alt.Length > 0)
								shape.setAttribute("alt", alt);
						}
						map.Add(shape);
					}
					else if (p is Ellipse)
					{
						shape = new CIMShape(CIMShape.CIRCLE);
						Ellipse e = (Ellipse)p;
						shape.LayerID = layerid;
						shape.setCoords(new int[]{
													 e.p1.X + e.p2.X / 2,
													 e.p1.Y + e.p2.Y / 2,
													 e.p2.X / 2 
												 });
						shape.row = e.Row;
						shape.column = e.Column;
						shape.Value = p;

						if (is508Compliant)
						{
							if (title.Length > 0)
								shape.setAttribute("title", title);
							if (desc.Length > 0)
								shape.setAttribute("longdesc", desc);
							if (alt.Length > 0)
								shape.setAttribute("alt", alt);
						}
						map.Add(shape);
					}
					if (p is Polygon)
					{
						Polygon poly = (Polygon)p;
						// The poly constructor copies the polygon's points as x,y pairs; a polygon
						// with null Points gives an area with no coords.
						shape = new CIMShape(poly);
						shape.row = poly.Row;
						shape.LayerID = layerid;
						shape.column = poly.Column;
						shape.Value = p;

						if (is508Compliant)
						{
							if (title.Length > 0)
								shape.setAttribute("title", title);
							if (desc.Length > 0)
								shape.setAttribute("longdesc", desc);
							if (alt.Length > 0)
								shape.setAttribute("alt", alt);
						}
						map.Add(shape);
					}
					else if (p is Path)
					{

						Path path = (Path)p;

						// Paths without a Value are skipped. Otherwise the path points are
						// truncated toward zero, so (3.7, -1.2) becomes (3, -1), and are wrapped
						// in a temporary Polygon so the poly constructor can be reused.
						if (path.Value != null)
						{
							PointF[] arrPoints = (PointF[])path.GraphicsPath.PathPoints;
							Point[] arrIntPoints = new Point[arrPoints.Length];

							int index = 0;
							foreach (PointF pf in arrPoints)
							{
								arrIntPoints[index] = new Point((int)pf.X, (int)pf.Y);
								index++;
							}


							Polygon poly = new Polygon(arrIntPoints);
							poly.Row = p.Row;
							poly.Column = p.Column;
							poly.Value = p.Value;

							shape = new CIMShape(poly);
							shape.row = poly.Row;
							shape.LayerID = layerid;
							shape.column = poly.Column;
							shape.Value = p;

							if (is508Compliant)
							{
								if (title.Length > 0)
									shape.setAttribute("title", title);
								if (desc.Length > 0)
									shape.setAttribute("longdesc", desc);
								if (alt.Length > 0)
									shape.setAttribute("alt", alt);
							}
							map.Add(shape);
						}
					}
					else if (p is Core.Primitives.Wedge)
					{
						Core.Primitives.Wedge w = (Core.Primitives.Wedge)p;
						// The wedge becomes a poly that approximates its arc in 10-degree steps. A
						// positive inner radius produces a ring segment; otherwise the outline
						// starts at the center, giving a pie slice.
						shape = new CIMShape(
							w.Center.X, w.Center.Y,
							w.Radius, w.Radius,
							w.RadiusInner, w.RadiusInner,
							w.startAngle, w.angleSweep);
						shape.LayerID = layerid;
						shape.row = w.Row;
						shape.column = w.Column;
						shape.Value = p;

						if (is508Compliant)
						{
							if (title.Length > 0)
								shape.setAttribute("title", title);
							if (desc.Length > 0)
								shape.setAttribute("longdesc", desc);
							if (alt.Length > 0)
								shape.setAttribute("alt", alt);
						}
						map.Add(shape);
					}
					else if (p is PointSet)		
					{			
						// add sites from subscatter
						PointSet ps = (PointSet)p;	
						// Each non-null point with the Point capability becomes a circle centered
						// on the point with its hit-test radius, so one primitive can add many
						// areas; the shape's Value is the point, not the parent primitive.
						for (int j = 0; j < ps.points.GetLength(0); j++)
						{					
							if (ps.points[j] != null && 0 < (ps.points[j].Caps & PrimitiveCaps.Point))
							{						
								shape = new CIMShape(CIMShape.CIRCLE);
								shape.setCoords(new int[]{
															 ps.points[j].point.X,
															 ps.points[j].point.Y,
															 ps.points[j].hitTestRadius
														 });
								shape.LayerID = layerid;
								shape.row = ps.points[j].Row;
								shape.column = ps.points[j].Column;
								shape.Value = ps.points[j];

								if (is508Compliant)
								{
									if (title.Length > 0)
										shape.setAttribute("title", title);
									if (desc.Length > 0)
										shape.setAttribute("longdesc", desc);
									if (alt.Length > 0)
										shape.setAttribute("alt", alt);
								}
								map.Add(shape);
							}
						}
					}
					else if (p is Polyline)   
					{			
						// add points from normal scatter
						Core.Primitives.Polyline ln = (Core.Primitives.Polyline)p;
						// Gives the same per-point circles as the PointSet case, taken from the
						// polyline's points array.
						for (int j = 0; j < ln.points.Length; j++) 
						{					
							if (ln.points[j] != null && 
								(0 < (ln.points[j].Caps & PrimitiveCaps.Point)))
							{
								shape = new CIMShape(CIMShape.CIRCLE);
								shape.setCoords(new int[]{
															 ln.points[j].point.X,
															 ln.points[j].point.Y,
															 ln.points[j].hitTestRadius
														 });
								shape.row = ln.points[j].Row;
								shape.column = ln.points[j].Column;
								shape.Value = ln.points[j];
								shape.LayerID = layerid;

								if (is508Compliant)
								{
									if (title.Length > 0)
										shape.setAttribute("title", title);
									if (desc.Length > 0)
										shape.setAttribute("longdesc", desc);
									if (alt.Length > 0)
										shape.setAttribute("alt", alt);
								}
								map.Add(shape);
							}
						}
					}
					// A Polygon that also has DataPoints contributes a circle for each point with
					// the Point capability, in addition to its own poly area added above.
					if (p is Polygon)   
					{		
						// add points from area chart
						Polygon pp = (Polygon)p;
						if (pp.DataPoints != null)
						{
							for (int j = 0; j < pp.DataPoints.Length; j++) 
							{					
								if (0 < (pp.DataPoints[j].Caps & PrimitiveCaps.Point))
								{
									shape = new CIMShape(CIMShape.CIRCLE);
									shape.LayerID = layerid;
									shape.setCoords(new int[]{
																 pp.DataPoints[j].point.X,
																 pp.DataPoints[j].point.Y,
																 pp.DataPoints[j].hitTestRadius
															 });
									shape.row = pp.DataPoints[j].Row;
									shape.column = pp.DataPoints[j].Column;
									shape.Value = pp.DataPoints[j];

									if (is508Compliant)
									{
										if (title.Length > 0)
											shape.setAttribute("title", title);
										if (desc.Length > 0)
											shape.setAttribute("longdesc", desc);
										if (alt.Length > 0)
											shape.setAttribute("alt", alt);
									}
									map.Add(shape);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The ampersand is replaced first so the entities produced by the later replacements are
		/// not encoded again: a&lt;b becomes a&amp;lt;b rather than a&amp;amp;lt;b. Null is
		/// returned unchanged.
		/// </summary>
		private static string EncodeAttribute(string value)
		{
			if (value == null)
				return value;
			return value.Replace("&", "&amp;")
				.Replace("\"", "&quot;")
				.Replace("'", "&#39;")
				.Replace("<", "&lt;")
				.Replace(">", "&gt;");
		}

		#region Private Members
		private Resources.IChartComponent _Component = null;
		private Infragistics.UltraChart.Core.ChartCore _Core = null;

		/// <summary>
		/// Clip rectangle and flag, set by Draw and read in the Box branch of RenderChart.
		/// </summary>
		private Rectangle clipRect = new Rectangle();
		private bool useClip = false;
		#endregion
	}
}
