/*
 * Builds the scene for 3D bar charts, either as grouped bars or as stacked bars. FillSceneGraph
 * picks the path from Stacked. Each path reads appearances from the component and works out a
 * value range from smart scaling, a custom axis range or a fixed 0 to 100 for complete stacks. It
 * then sizes a Scene3D inside outerBounds and has SetSceneElements add gridlines, strip lines and
 * axis labels. Next it gives each drawable cell to a BarChart3D, and finally passes that object's
 * fill and outline primitives to PreparePathPrimitives. ValidateDataForChart and
 * GetDataInvalidMessage both branch on Stacked, so the check and its message stay matched.
 */
namespace Infragistics.UltraChart.Core.Layers
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using Infragistics.UltraChart.Core.Primitives;
	using Infragistics.UltraChart.Resources;
	using Infragistics.UltraChart.Resources.Appearance;
	using Infragistics.UltraChart.Shared.Styles;
	using Infragistics.UltraChart.Data.Series;
	using Infragistics.UltraChart.Core.Util;


	public class Bar3DLayer : ChartLayer3D
	{
		/// <summary>
		/// Only CylinderBar and CylinderStackBar change rendering, by setting the cones flag in
		/// both fill paths; any other value leaves cones false.
		/// </summary>
		private Bar3DChartType barType;

		public Bar3DLayer(IChartComponent component, ChartCore core) : base(component, core) {}

		internal Bar3DChartType Bar3DChartType
		{
			get
			{
				return this.barType;
			}
			set
			{
				this.barType=value;
			}
		}

		public override Infragistics.UltraChart.Resources.Appearance.ChartAppearance GetAppearance() 
		{
			return component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Bar3D);
		}
		
		/// <summary>
		/// Base validation runs first; after it, only stacked charts get the extra check. Data that
		/// crosses zero, for example min -3 and max 5, is marked invalid, while all-negative or
		/// all-positive data passes.
		/// </summary>
		protected override void ValidateDataForChart()
		{
			base.ValidateDataForChart();
			BarChart3DAppearance ba = (BarChart3DAppearance)component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Bar3D);
			double minY = data.GetDataMin();
			double maxY = data.GetDataMax();

			if (!this.Stacked) return;
			if (minY < 0 && maxY > 0)
			{
				this.dataIsValid=false;
			}

		}

		/// <summary>
		/// Picks the stacked message whenever Stacked is set, matching the extra rule that
		/// ValidateDataForChart applies only to stacked charts.
		/// </summary>
		public override string GetDataInvalidMessage() 
		{
			BarChart3DAppearance ba = (BarChart3DAppearance)component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Bar3D);
			if (Stacked)
				return SR.GetString("SR_1034");
			return SR.GetString("SR_1008");
		}

		/// <summary>
		/// Both paths build their own Scene3D and BarChart3D from scratch, so one call fully fills
		/// the scene for the current Stacked setting.
		/// </summary>
		public override void FillSceneGraph(SceneGraph scene)
		{
			if (Stacked)
				FillSceneGraphStackedNew(scene);
			else
				FillSceneGraphNew(scene);
		}

		private void FillSceneGraphStackedNew(SceneGraph scene)
		{	
			BarChart3DAppearance ca = (BarChart3DAppearance)this.GetAppearance();
			DataAppearance da = (DataAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Data);
			StackAppearance sa = (StackAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Stack);
			ColorAppearance colorApp = (ColorAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Color);

            bool showClientSideEvents = false;

            // The "as" cast gives null on a host that is not this web control, and such hosts
            // leave client events off.
            Infragistics.WebUI.UltraWebChart.UltraChart ctl = ChartComponent as Infragistics.WebUI.UltraWebChart.UltraChart;
            // Client click events are enabled only for a Flash rendering with a non-empty
            // ClientOnMouseClick handler. The flag is passed to BarChart3D below.
            if (ctl != null && ctl.DeploymentScenario.RenderingType == Infragistics.UltraChart.Shared.Styles.RenderingType.Flash && ctl.ClientSideEvents.ClientOnMouseClick != "")
            {
                showClientSideEvents = true;
            }

			AxisAppearance xApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisX);
			AxisAppearance yApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisY);
			AxisAppearance zApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisZ);

			// These two variables contain the values of the minimum and maximum value
			// that the component must display, so that it spans a round number of intervals.
			// They contain the bounding values.
			double dataMin = 0.0, dataMax = 0.0;
			// This one is the size of each interval in units of data.
			double tickInterval = 1.0;

			// FindStackMinMax sets dataMin and dataMax by reference before any of the range
			// adjustments below.
			FindStackMinMax(ref dataMin, ref dataMax);

			// For complete stacks, bound the chart between 0 and 100 percent.
			bool percentsStacks = sa.StackStyle == Infragistics.UltraChart.Shared.Styles.StackStyle.Complete;

			// Smart scaling applies only to stacks that are not complete. Otherwise the interval
			// is fixed at 20, so a complete stack gets ticks at 0, 20, 40, 60, 80 and 100.
			if (xApp.TickmarkStyle == Infragistics.UltraChart.Shared.Styles.AxisTickStyle.Smart && !percentsStacks)
				AxisSmartScale(ref dataMin, ref dataMax, out tickInterval);
			else tickInterval = 20.0;

			// A custom range replaces the computed one only when RangeMin < RangeMax; an equal or
			// reversed range is ignored.
			if (xApp.RangeType == Infragistics.UltraChart.Shared.Styles.AxisRangeType.Custom
				&& xApp.RangeMin < xApp.RangeMax)
			{
				dataMin = xApp.RangeMin;
				dataMax = xApp.RangeMax;
			}

			// This runs last, so complete stacks stay at 0 to 100 even when a custom axis range is
			// set.
			if (percentsStacks)
			{
				dataMin = 0;
				dataMax = 100;
			}

			double ba = (double)da.MinValue;
			double bb = (double)da.MaxValue;
			bool useMinSet = da.UseMinMax;	
	
			int seriesCount = this.data.GetRowCount();
			int groupCount = this.data.GetColumnCount();

			ChartGridAppearance ag = this.ChartComponent.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Axis) as ChartGridAppearance;
			Color bc_bg = ag.BackColor;

			View3DAppearance view = (View3DAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.View3D);
			// View scale is a percent reduced by a further 0.9. With outer bounds 0,0,500,400 and
			// Scale 100, scale is 0.9 and bounds become X 25, Y -20+20=0, width 450, height 360.
			// This centres the area horizontally and lifts it by 5% of the height.
			float scale = view.Scale / 100.0F * 0.9F;
			RectangleF bounds = new RectangleF(
				this.outerBounds.X + this.outerBounds.Width * (1.0F - scale) / 2,
				this.outerBounds.Y - this.outerBounds.Height * 0.05F + this.outerBounds.Height * (1.0F - scale) / 2,
				this.outerBounds.Width * scale,
				this.outerBounds.Height * scale);

			// Depth is one series' share of the height. The value range and a 0..seriesCount by
			// 0..1 extent are passed, so every stack sits in the same single depth slot.
			Scene3D scene3D = new Scene3D(bounds, bounds.Height / seriesCount,
				5.0F, dataMin, dataMax, 0, seriesCount, 0, 1,
				bc_bg);

			// Elements of the scene : axes, gridlines and labels
			this.SetSceneElements(scene3D, dataMin, dataMax, tickInterval, true, xApp, yApp, zApp, this);

			bool cones = false;
			if (this.barType == Bar3DChartType.CylinderBar || this.barType == Bar3DChartType.CylinderStackBar)
				cones = true;

			// Bar width shrinks as BarSpacing grows: spacing 0 gives 0.4, 10 gives about 0.267,
			// and 20 gives 0.2. It is measured against the one-unit slots that bars are centred
			// in.
			double barWidth = 0.4 / (1 + (float)ca.BarSpacing / 20);

			// Rotations are turned from degrees into radians, with X offset by 120 degrees, so an
			// XRotation of 120 becomes 0. The true flag and percentsStacks mark this as a stacked
			// build.
			BarChart3D bc = new BarChart3D(scene3D, (view.XRotation - 120) / 180 * (float)Math.PI, view.YRotation / 180 * (float)Math.PI, view.ZRotation / 180 * (float)Math.PI, (int)view.Perspective, barWidth, barWidth, view.EdgeSize, cones, true, percentsStacks, dataMin, dataMax,showClientSideEvents, view.Outline);
			SeriesCollection seriesCollection = this.data as SeriesCollection;

			// Create the bars
			for (int s = 0; s < seriesCount; s++)
			{
				// Running top of the current stack. It is reset for each series because one stack
				// is one row s summed across its columns i.
				double nextCorner = 0.0;	
				ISeries series = null;
				if(seriesCollection != null && seriesCollection.Count > s)
					series = seriesCollection[s];
				for (int i = 0; i < groupCount; i++)
				{
					object dataValue = null;
					double barValue = 0.0;
					// A cell is only drawn and added to the running total when GetData returns
					// false.
					if (!GetData(s, i, ref dataValue, ref barValue))
					{
						nextCorner += barValue;
						Color c1, c2;
						this.GetColors(out c1, out c2, this.ChartColorModel, s, i, barValue, colorApp, dataValue, data, false, false);
						// && binds tighter than ||. A segment is added when its running top lies
						// in range and its value is nonzero, or always for complete stacks. With
						// range 0..100 and segments 60 then 50, the top reaches 110 and the second
						// segment is dropped.
						if (nextCorner >= dataMin && nextCorner <= dataMax && barValue != 0 || percentsStacks)
						{
							// s + 0.5 centres the segment in its series slot, and 0.5 centres it
							// in the single depth slot.
							bc.Add(s, i, s + 0.5, 0.5, barValue, c1, c2, dataValue as IDataPoint, series);
						}
					}				
				}
			}
			// Initialize must run after every Add and before primitives are requested from bc.
			bc.Initialize();

			ArrayList fillPrims = bc.GetFillPrimitives(view.Light, cones);
			// The outline primitives are each ribbons that walk over the edges of the floating bar
			ArrayList outlinePrims = bc.GetOutlinePrimitives();

			// Axis labels go into the scene before PreparePathPrimitives hands it the bar
			// primitives.
			scene3D.AddLabels(bounds, scene);

			ChartType type = ChartType.Stack3DBarChart;
			if (cones)
				type = ChartType.CylinderStackBarChart3D;

			PreparePathPrimitives(outlinePrims, fillPrims, colorApp, scene, view, type);
		}

		/// <summary>
		/// Starts from the raw data min and max, with no stack totals and no percent mode. Rows are
		/// series and columns are groups.
		/// </summary>
		private void FillSceneGraphNew(SceneGraph scene)
		{
			DataAppearance da = (DataAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Data);
			View3DAppearance vApp = (View3DAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.View3D);
			BarChart3DAppearance ca = (BarChart3DAppearance)this.GetAppearance();
			
			ColorAppearance colorApp = (ColorAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Color);

			AxisAppearance xApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisX);
			AxisAppearance yApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisY);
			AxisAppearance zApp = (AxisAppearance)this.component.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.AxisZ);

			int seriesCount = this.data.GetRowCount();
			int groupCount = this.data.GetColumnCount();

			double dataMin = data.GetDataMin();
			double dataMax = data.GetDataMax();

			double dataValue;

			// Stays 0 unless smart scaling runs. SetSceneElements uses this interval only under
			// Smart ticks and otherwise derives one from TickmarkPercentage.
			double tickInterval = 0;
			object point=null;

			if (xApp.TickmarkStyle == Infragistics.UltraChart.Shared.Styles.AxisTickStyle.Smart)
				AxisSmartScale(ref dataMin, ref dataMax, out tickInterval);

			if (xApp.RangeType == Infragistics.UltraChart.Shared.Styles.AxisRangeType.Custom
				&& xApp.RangeMin < xApp.RangeMax)
			{
				dataMin = xApp.RangeMin;
				dataMax = xApp.RangeMax;
			}
	
			ChartGridAppearance ag = this.ChartComponent.GetChartAppearance(Infragistics.UltraChart.Resources.Appearance.ChartAppearanceTypes.Axis) as ChartGridAppearance;
			Color bc_bg = ag.BackColor;

			float scale = vApp.Scale / 100.0F * 0.9F;

			RectangleF bounds = new RectangleF(
				this.outerBounds.X + this.outerBounds.Width * (1.0F - scale) / 2,
				this.outerBounds.Y - this.outerBounds.Height * 0.05F + this.outerBounds.Height * (1.0F - scale) / 2,
				this.outerBounds.Width * scale,
				this.outerBounds.Height * scale);

			// Both branches overwrite this so that a group's height equals a series' depth. Height
			// 360 with 4 series and 2 groups shrinks the height to 180, moves Y down by 90 and
			// sets depth to 360. With 2 series and 4 groups the height stays 360 and depth becomes
			// 180, so each cell is 90 by 90.
			float overall_depth=bounds.Width;
			if (seriesCount > groupCount)
			{
				bounds.Y += (bounds.Height - bounds.Height / seriesCount * groupCount) / 2;
				bounds.Height = bounds.Height / seriesCount * groupCount;
				overall_depth = bounds.Height * seriesCount / groupCount;
			}
			else
			{
				overall_depth = bounds.Height * seriesCount / groupCount;
			}

			// Groups span 0..groupCount on one axis and series span 0..seriesCount on the other,
			// so every cell is one unit wide.
			Scene3D scene3D = new Scene3D(bounds, overall_depth,
				5.0F, dataMin, dataMax, 0, groupCount, 0, seriesCount, bc_bg);

			// Elements of the scene : axes, gridlines and labels
			this.SetSceneElements(scene3D, dataMin, dataMax, tickInterval, false, xApp, yApp, zApp, this);

			bool cones = false;
			if (this.barType == Bar3DChartType.CylinderBar || this.barType == Bar3DChartType.CylinderStackBar)
				cones = true;

			double barWidth = 0.4 / (1 + (float)ca.BarSpacing / 20);

			// The false flags build plain grouped bars, with no stacking, no percent mode and no
			// client events.
			BarChart3D bc = new BarChart3D(scene3D, (vApp.XRotation - 120) / 180 * (float)Math.PI, vApp.YRotation / 180 * (float)Math.PI, vApp.ZRotation / 180 * (float)Math.PI, (int)vApp.Perspective, barWidth, barWidth, vApp.EdgeSize, cones,false,false,dataMin,dataMax,false,vApp.Outline);
			SeriesCollection seriesCollection = this.data as SeriesCollection;
			
			// Create the bars
			for (int i = 0; i < groupCount; i++)
			{
				// Reset for each group so a point from the previous cell cannot be reused when
				// GetData leaves it unset.
				point=null;
				for (int s = 0; s < seriesCount; s++)
				{					
					dataValue = 0;
					ISeries series = null;
					if(seriesCollection != null && seriesCollection.Count > s)
						series = seriesCollection[s];
					if (!this.GetData(s, i, ref point, ref dataValue))
					{
						IDataPoint dp=point as IDataPoint;
						
						Color c1, c2;
						this.GetColors(out c1, out c2,this.ChartColorModel, s, i, dataValue, colorApp, point,data, false, false);
						
						// In-range values are drawn as they are. A value above the maximum is
						// clamped only when dataMax > 0, and one below the minimum only when
						// dataMin < 0. With range 0..100, a value of 130 is drawn at 100; with
						// range 10..100, a value of 5 is dropped.
						if (dataValue >= dataMin && dataValue <= dataMax)
						{
							// i + 0.5 and s + 0.5 centre the bar in its group cell and series
							// cell.
							bc.Add(s, i, i + 0.5, s + 0.5, dataValue, c1, c2,dp,series);
						}
						else if(dataMax>0 && dataValue>dataMax)
						{
							//Always show the Data Point - even if the data is out of range ..
							//in other words, if the value is above the axis maximum,
							//clamp it to the maximum so the Data Point is still displayed.
							dataValue=dataMax;
							bc.Add(s, i, i + 0.5, s + 0.5, dataValue, c1, c2,dp,series);

						}
						else if (dataMin<0 && dataValue < dataMin)
						{
							//Same reasoning as above..but this time in the other direction.
							dataValue=dataMin;
							bc.Add(s, i, i + 0.5, s + 0.5, dataValue, c1, c2,dp,series);
						
						}
					}				
				}
			}
			// Same order as the stacked path: Initialize first, then fill and outline primitives.
			bc.Initialize();
			ArrayList fillPrims = bc.GetFillPrimitives(vApp.Light, cones);

			// The outline primitives are each ribbons that walk over the edges of the floating bar
			ArrayList outlinePrims = bc.GetOutlinePrimitives();

			scene3D.AddLabels(bounds, scene);

			ChartType type = ChartType.BarChart3D;
			if (cones)
				type = ChartType.CylinderBarChart3D;

			PreparePathPrimitives(outlinePrims, fillPrims, colorApp, scene, vApp, type);
		}

		/// <summary>
		/// This method will place several primitives into the given SceneGraph object.
		/// Specifically, it will place the axes and their labels, axis captions, 
		/// density lines, chart captions (but not chart legends) into the SceneGraph
		/// object.  This method is intended to be used by the chart types
		/// that use the Scene3D specific charting engine.
		/// </summary>
		internal void SetSceneElements(Scene3D scene3D, double dataMin, double dataMax, double interval,
			bool stacked, AxisAppearance xApp, AxisAppearance yApp, AxisAppearance zApp, ChartLayer3D chartLayer)
		{
			// Widening only this local copy keeps the ranges and intervals below non-empty; for
			// example, 5..5 becomes 5..6.
			if (dataMin == dataMax) dataMax = dataMin + 1.0;

			int groupCount, seriesCount;
			// Stacked charts put series rows on Y. Unstacked charts put columns on Y and rows on
			// Z, which matches FillSceneGraphNew placing group i and series s.
			if (stacked)
			{
				groupCount = chartLayer.GetData().GetColumnCount();
				seriesCount = chartLayer.GetData().GetRowCount();
			}
			else
			{
				seriesCount = chartLayer.GetData().GetColumnCount();
				groupCount = chartLayer.GetData().GetRowCount();
			}

			// Label gridlines
			if (yApp.MajorGridLines.Visible)
			{
				// One more gridline than slots, so lines at 0..n bound each slot while labels sit
				// at the slot centres i + 0.5.
				for (int i = 0; i <= seriesCount; i++) 
				{
					Color c = Color.FromArgb(Convert.ToInt32(yApp.MajorGridLines.AlphaLevel), yApp.MajorGridLines.Color);
					scene3D.AddGridline(Axis3DNew.Y, i, c, 
						Column3DLayer.GetDashStyle(yApp.MajorGridLines.DrawStyle), yApp.MajorGridLines.Thickness);
				}
			}
			
			// Labels on Y axis
            if ((yApp.Labels.Visible) && (yApp.Visible)) 
			{
                for (int i = 0; i < seriesCount; i++) 
				{ 
					object dataValueLabel;
					if (stacked)
						dataValueLabel = chartLayer.GetData().GetRowLabel(i);
					else dataValueLabel = chartLayer.GetData().GetColumnLabel(i);

					String formatString = yApp.Labels.ItemFormatString;     
					// The Environment keys are set before replaceKeywords so tokens in the format
					// string resolve for this label. DATA_VALUE is the slot index, not a data
					// value.
					chartLayer.ChartCore.Environment["ITEM_LABEL"] = dataValueLabel;
					chartLayer.ChartCore.Environment["DATA_VALUE"]=(double)i;
					chartLayer.ChartCore.Environment["LABEL_RENDER_LOCATION"]=LabelRenderLocation.Axis;
					String formattedLabel = LabelFormatter.replaceKeywords(chartLayer.ChartCore.Environment, formatString);
					// With an empty format string the raw label is used; a label that is not a
					// string becomes null through as.
					if (formatString == "") formattedLabel = dataValueLabel as String;   
					
					LabelStyle ts = yApp.Labels.LabelStyle.Copy(); 
					Text label = new Text(new Rectangle(0, 0, 0, 0), 
						formattedLabel, ts);

					label.Path = "Grid.Y";
					scene3D.AddLabel(Axis3DNew.Y, true, i + 0.5, label);
				}
			}

			// Label ticks on X axis
			double tickMarkInterval = (dataMax - dataMin) * xApp.TickmarkPercentage / 100;
			if (xApp.TickmarkStyle == Infragistics.UltraChart.Shared.Styles.AxisTickStyle.Smart)
				tickMarkInterval = interval;

			// Draw the major gridlines along the x axis
			if (xApp.MajorGridLines.Visible)
			{
				double i = dataMin;
				// Gridlines go at dataMin, dataMin + interval and so on, while the sum stays at or
				// below dataMax.
				while ( i <= dataMax )
				{
					Color c = Color.FromArgb(Convert.ToInt32(xApp.MajorGridLines.AlphaLevel), xApp.MajorGridLines.Color);
					scene3D.AddGridline(Axis3DNew.X, i, c, 
						Column3DLayer.GetDashStyle(xApp.MajorGridLines.DrawStyle), xApp.MajorGridLines.Thickness);
					i += tickMarkInterval;
				}
			}

            if (xApp.StripLines.Visible)
            {
                // Each strip is one tick wide and strips step by Interval ticks. The bound keeps
                // the last strip inside the range: with range 0..100, tick 20 and Interval 2,
                // strips start at 0, 40 and 80. A transparent fill adds nothing.
                for (double i = dataMin; i <= dataMax - tickMarkInterval; i += tickMarkInterval * xApp.StripLines.Interval)
                {
                    Color c = Color.FromArgb((int)xApp.StripLines.PE.FillOpacity, xApp.StripLines.PE.Fill);
                    if (xApp.StripLines.PE.Fill != Color.Transparent)
                        scene3D.AddStripline(Axis3DNew.X, i, tickMarkInterval, c);

                }
            }
			// Labels on X axis tick estimates
            if ((xApp.Labels.Visible) && (xApp.Visible)) 
			{
                // The half-tick overshoot lets a final label land exactly on dataMax when the
                // range is not a whole number of ticks. With range 0..90 and tick 20, labels fall
                // at 0, 20, 40, 60 and 80, then 100 is clamped to 90, and the next step to 110
                // ends the loop.
                for (double i = dataMin; i <= dataMax + tickMarkInterval / 2; 
					i += tickMarkInterval) 
				{ 
					if (i > dataMax) i = dataMax;
					String itemLabel = i.ToString();
					String formatString = xApp.Labels.ItemFormatString;     
					chartLayer.ChartCore.Environment["ITEM_LABEL"] = itemLabel;
					chartLayer.ChartCore.Environment["DATA_VALUE"]=i;
					chartLayer.ChartCore.Environment["LABEL_RENDER_LOCATION"]=LabelRenderLocation.Axis;
					String formattedLabel = LabelFormatter.replaceKeywords(chartLayer.ChartCore.Environment, formatString); 
					LabelStyle ts = xApp.Labels.LabelStyle.Copy(); 
					Text labelText = new Text(new Rectangle(0, 0, 0, 0), 
						formattedLabel, ts);
					labelText.Path = "Grid.X";
					Color c = Color.FromArgb(Convert.ToInt32(xApp.MajorGridLines.AlphaLevel), xApp.MajorGridLines.Color);

					scene3D.AddLabel(Axis3DNew.X, true, i, labelText);
				}
			}

			// Z gridlines and labels exist only for unstacked charts, because the stacked scene
			// has a single depth slot. These gridlines are added without checking
			// MajorGridLines.Visible.
			if (!stacked)
			{
				// Label gridlines
				for (int i = 0; i <= groupCount; i++) 
				{
					Color c = Color.FromArgb(Convert.ToInt32(zApp.MajorGridLines.AlphaLevel), zApp.MajorGridLines.Color);
					scene3D.AddGridline(Axis3DNew.Z, i, c, 
						Column3DLayer.GetDashStyle(zApp.MajorGridLines.DrawStyle), zApp.MajorGridLines.Thickness);
				}

				// Labels on Z axis
				if ((zApp.Labels.Visible)&& zApp.Visible) {
					for (int i = 0; i < groupCount; i++) {
						object dataValueLabel = chartLayer.GetData().GetRowLabel(i);
						String formatString = zApp.Labels.ItemFormatString;     
						// Row labels fill both SERIES_LABEL and ITEM_LABEL, so either keyword in
						// the Z format string gives the same text.
						chartLayer.ChartCore.Environment["SERIES_LABEL"]=chartLayer.ChartCore.Environment["ITEM_LABEL"]=dataValueLabel;
						chartLayer.ChartCore.Environment["DATA_VALUE"]=(double)i;
						chartLayer.ChartCore.Environment["LABEL_RENDER_LOCATION"]=LabelRenderLocation.Axis;
						String formattedLabel = LabelFormatter.replaceKeywords(chartLayer.ChartCore.Environment, formatString);
						if (formatString == "") formattedLabel = dataValueLabel as String;   
						LabelStyle ts = zApp.Labels.LabelStyle.Copy(); 
						Text label = new Text(new Rectangle(0, 0, 0, 0), 
							formattedLabel, ts);
						label.Path = "Grid.Z";
						scene3D.AddLabel(Axis3DNew.Z, true, i + 0.5, label);
					}
				}
			}
		}
	}

}
