/*
 * Converts numeric data values into pixel positions along one chart axis and draws that axis's
 * ticks, gridlines and labels into a scene graph. Two ranges are kept in step: the full data range
 * (_Minimum to _Maximum) and a zoom window inside it (m_WindowMinimum to m_WindowMaximum). Setting
 * the full range rebuilds the window from the current scale and scroll values, and setting a
 * window edge recomputes scale and scroll from the window. Map sends a value through a
 * normal-probability, logarithmic or linear transform. FillSceneGraph refreshes the window, then
 * hands off to the log, stacked or plain routine. Each of those steps from the window minimum by a
 * fixed increment and passes the labels it collects to ApplyLayoutBehaviors.
 */
using System;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;

namespace Infragistics.UltraChart.Core.Layers
{
	/// <summary>
	/// Summary for NumericAxis.
	/// </summary>
	public class NumericAxis : Axis
	{
        /// <summary>
        /// When set, Map sends values through gaussionmap instead of the log or linear mapping, and
        /// FillSceneGraphNonStacked places ticks at the fixed probabilities in normalizedTicks,
        /// provided the tick style is Smart.
        /// </summary>
        internal bool NormalDistribution
        {
            get { return _NormalDistribution; }
            set { _NormalDistribution = value; }
        }

        /// <summary>
        /// The getter returns the stored double boxed as an object. The setter accepts a boxed
        /// double, int, long or float. Any other runtime type, such as decimal or string, leaves
        /// _Minimum unchanged, but the window is still recomputed.
        /// </summary>
        public override object Minimum
        {
            get
            {
                return _Minimum;
            }
            set
            {
                // The four type tests are independent, and at most one can match, because a boxed
                // value has exactly one runtime type.
                if (value is double) _Minimum = (double)value;
                if (value is int) _Minimum = (int)value;
                if (value is long) _Minimum = (long)value;
                if (value is float) _Minimum = (float)value;
                
                // Moves the window so it keeps the same relative place inside the new total range.
                // Example: total 0..100, scale 0.5, scroll 0 gives window 0..50. After Minimum =
                // 20 the window becomes 20 + 0 = 20 to 20 + 0.5 * 80 = 60.
                CorrectWindowMinMax();
            }
        }

        /// <summary>
        /// Same conversion rules as Minimum: a boxed double, int, long or float replaces _Maximum,
        /// and any other type is ignored before the window is rebuilt.
        /// </summary>
        public override object Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                if (value is double) _Maximum = (double)value;
                if (value is int) _Maximum = (int)value;
                if (value is long) _Maximum = (long)value;
                if (value is float) _Maximum = (float)value;
                
                // Example: total 0..100, scale 0.5, scroll 1 gives window 50..100. After Maximum =
                // 200 the window becomes 0 + 1 * 0.5 * 200 = 100 to 100 + 0.5 * 200 = 200, so it
                // stays pinned to the upper end.
                CorrectWindowMinMax();
            }
        }

        /// <summary>
        /// Setting the window minimum does not move the window maximum. Instead, scale and scroll
        /// are recomputed from the new pair, so a later change to the total range keeps this window
        /// in proportion.
        /// </summary>
        public override object WindowMinimum
        {
            get 
            {
                return m_WindowMinimum;
            }
            set 
            {
                if (value is double) m_WindowMinimum = (double)value;
                if (value is int) m_WindowMinimum = (int)value;
                if (value is long) m_WindowMinimum = (long)value;
                if (value is float) m_WindowMinimum = (float)value;
                
                // Example: total 0..100, window maximum 60, new minimum 20. Scale becomes 40 / 100
                // = 0.4 and scroll becomes 20 / (0.6 * 100), about 0.333.
                CorrectScrollScale();
            }
        }
        /// <summary>
        /// Mirrors WindowMinimum. The maximum is stored, and scale and scroll are then derived from
        /// both window edges.
        /// </summary>
        public override object WindowMaximum
        {
            get 
            {
                return m_WindowMaximum;
            }
            set 
            {
                if (value is double) m_WindowMaximum = (double)value;
                if (value is int) m_WindowMaximum = (int)value;
                if (value is long) m_WindowMaximum = (long)value;
                if (value is float) m_WindowMaximum = (float)value;
                // When both window edges are set one after the other, the first recomputation uses
                // the other edge's old value. Only the second call reflects the final window.
                CorrectScrollScale();
            }
        }
        /// <summary>
        /// Step between ticks in data units, shared by the percentage and count helpers below.
        /// </summary>
        public override object WindowInterval
        {
            get 
            {
                return m_WindowInterval;
            }
            set 
            { 
                if (value is double) m_WindowInterval = (double)value;
                if (value is int) m_WindowInterval = (int)value;
                if (value is long) m_WindowInterval = (long)value;
                if (value is float) m_WindowInterval = (float)value;
                // Caps the interval at the current window width. Example: window 10..30 with a
                // requested interval of 50 stores 20. Only this setter caps it. The percentage
                // setters and the IntervalCount methods write the field directly.
                if(m_WindowInterval > (double)WindowRange) m_WindowInterval = (double)WindowRange;
            }
        }
        /// <summary>
        /// Width of the zoom window in data units, boxed as a double. Callers cast it back with
        /// (double).
        /// </summary>
        public override object WindowRange
        {
            get 
            {
                return (double)(m_WindowMaximum-m_WindowMinimum);
            }
        }
        /// <summary>
        /// Width of the full data range. It is the denominator for scale, scroll and most
        /// percentage conversions.
        /// </summary>
        public override object TotalRange
        {
            get 
            {
                return (double)(_Maximum-_Minimum);
            }
        }
        
        /// <summary>
        /// Expresses the interval as a percentage of the window width. Example: interval 5 over a
        /// window 50 wide reads 10. A zero-width window gives an infinite or NaN result from double
        /// division rather than an exception.
        /// </summary>
        public override double IntervalPercentageWindow
        {	
            get 
            
            {
                return ((double)m_WindowInterval*100.0/(double)(WindowRange));
            }
            set 
        
            {
                // Inverse of the getter: 10 percent of a 50-wide window stores an interval of 5,
                // without the cap applied by WindowInterval.
                m_WindowInterval = ((double)value*((double)WindowRange)/100.0);
            }
        }

        /// <summary>
        /// Same percentage conversion, measured against the full data range instead of the window.
        /// </summary>
        public override double IntervalPercentageTotal
        {
            get 
        
            {
                return ((double)m_WindowInterval*100.0/(double)(TotalRange));
            }
            set 
        
            {
                m_WindowInterval = ((double)value*((double)TotalRange)/100.0);
            }
        }

        /// <summary>
        /// Splits the window into n equal intervals. Example: window 0..50 with n = 5 stores 10.
        /// Passing 0 stores infinity, since the division is done in doubles.
        /// </summary>
        public override void IntervalCountWindow(int n)
        {
            m_WindowInterval = ((double)WindowRange/(double)n);	
        }

        /// <summary>
        /// Splits the full range into n equal intervals. Example: total 0..200 with n = 4 stores
        /// 50.
        /// </summary>
        public override void IntervalCountTotal(int n)
        {
            m_WindowInterval = ((double)TotalRange/(double)n);
        }

        /// <summary>
        /// Scales the total range by the ratio of one item's width to the available width. Example:
        /// total range 100, item width 20, total width 400 gives an interval of 5. The value goes
        /// through the WindowInterval setter, so it is capped at the window width.
        /// </summary>
        public override void IntervalFit(double totalWidth, double itemWidth)
        {
            WindowInterval =(object) ((double)TotalRange*(double)itemWidth/(double)totalWidth);
        }
        /// <summary>
        /// Derives scale (window width over total width) and scroll (where the window sits within
        /// the room it can move in) from the current window and total range. CorrectWindowMinMax
        /// performs the reverse calculation.
        /// </summary>
        private void CorrectScrollScale()
        {
            m_Scale = (double)((double)WindowRange/(double)TotalRange);
            // A scale of exactly 1 means the window fills the whole range. The room to move, (1 -
            // scale) * total, is then zero, so scroll is forced to 0 instead of being divided by
            // zero.
            if(m_Scale == 1)
            {
                m_Scroll = 0;
                return;
            }
            else
            {
                // Example: total 0..100, window 25..75. Scale is 0.5 and scroll is 25 / (0.5 *
                // 100) = 0.5, which means centred. A total range of zero makes scale infinite or
                // NaN, and this line then carries that value into scroll.
                m_Scroll = ((double)(m_WindowMinimum - _Minimum))/((double)((1- m_Scale)*(double)TotalRange));
            }
            return;
        }

        /// <summary>
        /// Rebuilds the window edges from scale, scroll and the total range. It runs after every
        /// total-range change and at the start of each FillSceneGraph, so mapping always uses a
        /// window consistent with the latest range.
        /// </summary>
        protected override void CorrectWindowMinMax()
        {
            // Example: scroll 0.5, scale 0.5, total 0..100 gives a window minimum of 0 + 0.5 * 0.5
            // * 100 = 25.
            m_WindowMinimum = _Minimum+((double)(m_Scroll*(1-m_Scale)*(double)(TotalRange)));
            // Continuing the example, the maximum is 25 + 0.5 * 100 = 75, which round-trips the
            // 25..75 window from CorrectScrollScale.
            m_WindowMaximum = m_WindowMinimum+((double)(m_Scale)*(double)(TotalRange));
        }

        /// <summary>
        /// Maps a data value to a pixel on a normal-probability scale. The value is turned into a
        /// fraction of the window width and read as a cumulative probability. gaussion turns that
        /// fraction into a position from 0 to 1, which is scaled back to data units and handed to
        /// linear. Example: Minimum 0, window 0..100, x = 50 gives 0.5, gaussion returns 0.5, and
        /// linear receives 50.
        /// </summary>
        internal double gaussionmap(double x)
        {
            x -= (double)Minimum; // shift from the minimum
            x /= (double)WindowRange; // normalize
            // gaussion reads the normalized value as a cumulative probability and returns its
            // z-score, rescaled from [-4, 4] to [0, 1].
            x = gaussion(x);
            // gaussian-normalized ranger from 0 to 1
            x *= (double)WindowRange;
            // From here on the value takes the same linear pixel mapping used by plain numeric
            // axes.
            return linear(x);
        }

        /// <summary>
        /// Inverse lookup on the cumulative table: it finds where x falls among the table's
        /// ascending entries and interpolates the z-score there. Input at or below the first entry
        /// returns 0, and input above the last entry returns 1.
        /// </summary>
        internal double gaussion(double x)
        {
            int i = 0;
            // Linear scan that stops at the first entry at least as large as x. Because the table
            // ascends, i ends up just above x, and i equals the table length when x exceeds every
            // entry.
            for (; i < _NormalizedValue.Length; ++i)
            {
                if (x <= _NormalizedValue[i]) break;
            }

            double val = 0;
            
            // Interpolation needs both neighbours, i - 1 and i, so the first and past-the-end
            // positions are handled by the early returns below.
            if (i > 0 && i < _NormalizedValue.Length)
            {
                // Fraction of the way from entry i - 1 to entry i. Example: x exactly equal to the
                // table's 0.5 entry gives a delta of 1.
                double delta = (x - _NormalizedValue[i - 1]) / (_NormalizedValue[i] - _NormalizedValue[i - 1]);
                // Converts the position back to a z-score: -4 plus 0.005 for every step before i -
                // 1, plus delta of one more step. For the 0.5 entry this gives 0.
                val = 0.005 * (i - 1) - 4 + (delta) * 0.005;
            }

            // x at or below the first entry, including negative input, maps to the bottom of the
            // scale.
            if (i == 0) return 0;
            // The scan ran past the end, so x is beyond the last tabulated probability and maps to
            // the top of the scale.
            if (i > _NormalizedValue.Length-1) return 1;

            // Shifts and scales the z-score from [-4, 4] to [0, 1]: -4 gives 0, 0 gives 0.5 and 4
            // gives 1.
            return (val + 4) / 8;
        }

        public override double Map (object d_i)
        {           
            double di;
           
            if (d_i is IConvertible) 
                di = Convert.ToDouble(d_i);
            else if (!double.TryParse(d_i.ToString(), System.Globalization.NumberStyles.Any, null, out di))
                return double.NaN;

            double result = m_WindowMinimum;

            // The probability mapping takes precedence, so an axis with NormalDistribution set
            // ignores RulerType.
            if(_NormalDistribution)
            {
                // gaussion distribution is determined by
                // the total range of the data, and the zoom
                // window is the only thing that scaled it
                result = gaussionmap(di);
            }
            else if(RulerType == NumericAxisType.Logarithmic)
            {
                // logmap throws on zero and uses the magnitude of negative values. Its exponent
                // bounds come from FillSceneGraphLog.
                result = logmap(di);
            }
            else
            {
                // Plain numeric axes map linearly from the window to the pixel range.
                result = linear(di);
            }
            return result;
        }
        /// <summary>
        /// Returns the data value, as a boxed double, for a pixel coordinate. It has no probability
        /// branch, so for a NormalDistribution axis it returns the linear inverse.
        /// </summary>
        public override object MapInverse(double d_i)
        {
            
            object result;
            if(RulerType == NumericAxisType.Logarithmic)
            {
                result = logmapInverse(d_i);
            }
            else
            {
                result = linearInverse(d_i);
            }
            return result;
        }
        /// <summary>
        /// Linear map from window to pixels. Example: MapMinimum 50, MapRange 400, window 0..100,
        /// value 25 gives 50 + 400 * 25 / 100 = 150. Values outside the window map outside the
        /// pixel range rather than being clamped.
        /// </summary>
        private double linear(double d_i)
        {
            return MapMinimum +
                (((MapRange) * (d_i - m_WindowMinimum)) / (double)WindowRange);
        }
        /// <summary>
        /// Exact inverse of linear. With the same numbers, pixel 150 gives 0 + (150 - 50) * 100 /
        /// 400 = 25.
        /// </summary>
        private double linearInverse(double m_i)
        {
            return m_WindowMinimum + ((m_i-MapMinimum) * (double)WindowRange)/(MapRange)  ;
        }

        /// <summary>
        /// Turns a pixel into an exponent between Exponent_min and Exponent_min + Exponent_Range,
        /// then raises LogBase to it. Example: base 10, Exponent_min 0, Exponent_Range 3,
        /// MapMinimum 0, MapRange 300, pixel 200 gives exponent 2, which is 100.
        /// </summary>
        private double logmapInverse(double m_i)
        {
            double lvalue = ((m_i-MapMinimum) * Exponent_Range ) / (MapRange) + Exponent_min;
            return Math.Pow(LogBase,lvalue);
        }

        /// <summary>
        /// Maps a value by its logarithm in LogBase, placing the exponent proportionally between
        /// Exponent_min and Exponent_min + Exponent_Range. With the numbers above, 100 has exponent
        /// 2 and maps to 0 + 300 * 2 / 3 = 200.
        /// </summary>
        private double logmap(double d_i)
        {
            // Zero has no logarithm, so mapping it throws an exception with a localized message
            // instead of returning a pixel.
            if (d_i == 0) 
                throw new Exception(Resources.SR.GetString("Exception_invalid_data_for_log"));
                
            double lvalue;
            // An input of 1 gets exponent 0 directly, whatever the base.
            if (d_i == 1) 
                lvalue = 0;
            else 
                lvalue = Math.Log( Math.Abs(d_i), LogBase);
            return MapMinimum + MapRange * ((lvalue - Exponent_min) / (Exponent_Range));
        }

        public override bool ItemVisible(object d_i)
        {
            double tmp = Convert.ToDouble(d_i);
            return ( tmp  >= m_WindowMinimum && tmp <= m_WindowMaximum );
        }


        // Mapping Members
        
        internal bool dataPoint = true;
        private bool integral = true;

        // Number Members
        // _Maximum, _Minimum track the total data range,
        // m_WindowMaximum, m_WindowMinimum track the current window

        private double m_WindowInterval;
        /// <summary>
        /// Lower edge of the zoom window. CorrectWindowMinMax and the WindowMinimum setter keep it
        /// consistent with scale and scroll.
        /// </summary>
        private double m_WindowMinimum;
        /// <summary>
        /// Upper edge of the zoom window, kept in step in the same way.
        /// </summary>
        private double m_WindowMaximum;
        private double _Minimum;
        private double _Maximum;
        /// <summary>
        /// Chooses between an item-labelling axis and a numeric axis. It sets the default label
        /// format, how GetDataIncrement spaces ticks, where ITEM_LABEL text comes from, and whether
        /// zero alignment applies.
        /// </summary>
        private LinearAxisType axisType;

        // Constructors
        public NumericAxis(Resources.IChartComponent component, ChartCore core, Shared.Styles.AxisNumber axisNumber, LinearAxisType axisType)
            : base(component, core, axisNumber)
        {
            // Stored before the label format is picked, because that choice depends on it.
            this.axisType = axisType;

            // Item-labelling axes show the label text for each row or column. All other axis types
            // show the data value through the numeric pattern below.
            if (this.axisType == LinearAxisType.ItemRowLabeling || this.axisType == LinearAxisType.ItemColumnLabeling)
            {
                itemLabelFormat = "<ITEM_LABEL>";
            }
            else
            {
                itemLabelFormat = "<DATA_VALUE:00.##>";
            }

            // In CorrectWindowMinMax's terms, a scale of 1 and a scroll of 0 give a window equal
            // to the whole data range: no zoom and no offset.
            Scale = 1;
            Scroll = 0;

        }

        // Methods
        public void FillSceneGraphNonStacked(SceneGraph scene)
        {
            // Without an appearance the method returns before drawing anything and before label
            // layout.
            Resources.Appearance.AxisAppearance appearance = (Resources.Appearance.AxisAppearance)GetAppearance();
            if (appearance == null)
                return;

            // The as-cast leaves pc null when the component returns an appearance of another type.
            pc = component.GetChartAppearance(Resources.Appearance.ChartAppearanceTypes.Probability) as Resources.Appearance.ProbabilityChartAppearance;

            // Collects the value and text primitive of each visible label, for
            // ApplyLayoutBehaviors at the end of the method.
            Resources.Appearance.AxisLabelInfoCollection axisLabels = new Resources.Appearance.AxisLabelInfoCollection();

            // Bit 2 of drawingStyle gates all tick and label generation. When it is clear, only
            // the label layout at the end runs, with an empty collection.
            if ((drawingStyle & 2) > 0)
            {
                // Spacing between major ticks in data units, as chosen by GetDataIncrement.
                double di = GetDataIncrement();

                // A zero or negative increment would keep the stepping loops below from advancing,
                // so the method returns here, which also skips label layout.
                if (di < double.Epsilon)
                {
                    return;
                }
                // Extra distance added to the first tick so that ticks line up with zero.
                double offset = 0;

                // zero alignment
                if (((TwoDGridLayer)ChartCore.GetGridLayer()).zeroAlign && axisType == LinearAxisType.Numeric && _Minimum * _Maximum < 0)
                {
                    // Only for numeric axes whose range crosses zero. Example: total -25..75,
                    // increment 10 gives offset 25 % 10 = 5. With the window starting at -25, the
                    // first tick is -20, and the ticks land on 0.
                    offset = Math.Abs(_Minimum) % di;
                }

                // Major ticks start at the window minimum, not the total minimum, so a zoomed axis
                // labels only what is in view.
                double increment_major = (double)WindowMinimum + offset;
                // Minor ticks sit halfway between major ticks.
                double increment_minor = increment_major + di / 2;
                // The loops stop a quarter step past the window maximum, so a tick that should
                // land exactly on the maximum is not lost to rounding error.
                double epsilon = Math.Abs(di / 4);
                // Position of the tick in the sequence. It selects entries in labelArray and the
                // data's row or column labels.
                int itemNum = 0;

                // Probability axes with Smart tick style place ticks at fixed cumulative
                // probabilities instead of evenly spaced values.
                if (_NormalDistribution && appearance.TickmarkStyle == AxisTickStyle.Smart)
                {
                    if ((drawingStyle & DrawTicks) > 0)
                    {
                        Primitives.PrimitiveCollection labels = new Primitives.PrimitiveCollection();
                        // Each entry of normalizedTicks is a probability strictly between 0 and 1.
                        foreach (double realValue in normalizedTicks)
                        {
                            double realValueInt = (double)realValue;
                            // The tick value is recomputed from each probability. Example:
                            // probability 0.25 with a window 200 wide gives 50, which Map then
                            // places with gaussionmap.
                            increment_major = realValueInt * (double)WindowRange;
                            Point p = startPoint;

                            // The tick keeps the axis's starting x, and its y comes from the
                            // probability mapping.
                            Point p2 = new Point(p.X, (int)Map(increment_major));

                            // Values outside the window get no tick, but itemNum still advances,
                            // so labels keep their indexes.
                            if(ItemVisible(increment_major))
                                DrawTickVertical(itemNum, scene, p2, p2, increment_major, increment_minor, labels, axisLabels);
                            increment_major += di;
                            increment_minor += di;
                            itemNum++;
                        }

                        // In composite charts, labels on each axis are lined up at a common x so
                        // they form a column.
                        if (ChartCore.ChartType == Shared.Styles.ChartType.Composite)
                        {
                            // Start value that any measured width replaces. If every slot is null,
                            // no position is ever applied.
                            double maxWidth = double.MinValue;
                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    maxWidth = Math.Max(maxWidth, (int)Util.Platform.GetLabelSizePixels(l.GetTextString(), l.labelStyle).Width);
                                }
                            }
                            double nx;
                            if (axisNumber == Shared.Styles.AxisNumber.Y_Axis)
                            {
                                Point p = startPoint;
                                // Y-axis labels are pushed left by the widest label's width so
                                // they end near the axis. Other axes start the labels at the axis
                                // x. LabelDx is applied in both cases.
                                nx = (int)(p.X - maxWidth + LabelDx);
                            }
                            else
                            {
                                Point p = startPoint;
                                nx = (int)(p.X + LabelDx);
                            }

                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    // Only the x position changes. Each label keeps its own y,
                                    // width and height.
                                    l.bounds = new Rectangle((int)nx, l.bounds.Y, l.bounds.Width, l.bounds.Height);
                                }
                            }
                        }

                        // Labels are left out of the scroll-bar scene, but their layout entries in
                        // axisLabels are still kept.
                        if (scene != ChartCore.ScrollScene) scene.AddRange((Primitives.Text[])labels.ToArray(typeof(Primitives.Text)));
                    }
                }
                else
                {
                    // The DrawLabel bit selects the horizontal layout, where each step's position
                    // runs along x at the axis's y.
                    if ((drawingStyle & DrawLabel) > 0)
                    {
                        Primitives.PrimitiveCollection labels = new Primitives.PrimitiveCollection();
                        itemNum = 0;

                        // Steps by the increment until just past the window maximum. The
                        // quarter-step epsilon includes a final tick at the edge.
                        while (increment_major < (double)WindowMaximum + epsilon)
                        {
                            // Minor and major positions share the axis y. Only x comes from Map.
                            Point p = new Point((int)Map(increment_minor), startPoint.Y);
                            Point p2 = new Point((int)Map(increment_major), startPoint.Y);

                            // DrawFlip moves the ticks up by the axis span, to the other side of
                            // the plot.
                            if ((drawingStyle & DrawFlip) > 0)
                            {
                                p.Y -= axisSpan;
                                p2.Y -= axisSpan;
                            }

                            // Draws this step's ticks, gridlines and label. Labels are returned
                            // through the labels and axisLabels collections rather than added to
                            // the scene.
                            DrawTickHorizontal(itemNum, scene, p, p2, increment_major, increment_minor, labels, axisLabels);
                            increment_major += di;
                            increment_minor += di;
                            itemNum++;
                        }
                        // Composite charts line up horizontal-axis labels on a common row, based
                        // on the tallest label.
                        if (ChartCore.ChartType == Shared.Styles.ChartType.Composite)
                        {
                            double maxHeight = double.MinValue;
                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    maxHeight = Math.Max(maxHeight, (int)Util.Platform.GetLabelSizePixels(l.GetTextString(), l.labelStyle).Height);
                                }
                            }

                            double ny;
                            if (axisNumber == Shared.Styles.AxisNumber.X_Axis)
                            {
                                // X-axis labels sit below the axis line. The other horizontal axis
                                // places them above it, moved up by the tallest label's height.
                                ny = startPoint.Y + LabelDy + lineThickness;
                            }
                            else
                            {
                                ny = startPoint.Y - maxHeight + LabelDy + lineThickness;
                            }

                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    // Only the y position changes, so each label keeps its own
                                    // horizontal position.
                                    l.bounds = new Rectangle(l.bounds.X, (int)ny, l.bounds.Width, l.bounds.Height);
                                }
                            }
                        }


                        // As in the vertical branch, the scroll-bar scene gets no labels.
                        if (scene != ChartCore.ScrollScene) 
                            scene.AddRange((Primitives.Text[])labels.ToArray(typeof(Primitives.Text)));

                    }
                    // The DrawTicks bit selects the vertical layout: x is fixed at the axis and y
                    // comes from Map.
                    if ((drawingStyle & DrawTicks) > 0)
                    {
                        Primitives.PrimitiveCollection labels = new Primitives.PrimitiveCollection();

                        while (increment_major < (double)WindowMaximum + epsilon)
                        {
                            // The minor point is used for the minor tick and gridline, and the
                            // major point for the major tick, gridline and label.
                            Point p1 = new Point(
                                (int)(startPoint.X
                                ), (int)Map(increment_minor));

                            Point p2 = new Point(
                                (int)(startPoint.X
                                ), (int)Map(increment_major));

                            // Draws this step's ticks, gridlines and label in vertical form.
                            DrawTickVertical(itemNum, scene, p1, p2, increment_major, increment_minor, labels, axisLabels);
                            increment_major += di;
                            increment_minor += di;
                            itemNum++;
                        }

                        // Same column alignment as the probability branch: Y-axis labels are
                        // pushed left by the widest width, other axes start at the axis x.
                        if (ChartCore.ChartType == Shared.Styles.ChartType.Composite)
                        {
                            double maxWidth = double.MinValue;
                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    maxWidth = Math.Max(maxWidth, (int)Util.Platform.GetLabelSizePixels(l.GetTextString(), l.labelStyle).Width);
                                }
                            }

                            double nx;
                            if (axisNumber == Shared.Styles.AxisNumber.Y_Axis)
                            {
                                nx = startPoint.X - maxWidth + LabelDx;
                            }
                            else
                            {
                                nx = startPoint.X + LabelDx;
                            }

                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != null)
                                {
                                    Primitives.Text l = (Primitives.Text)labels[i];
                                    l.bounds = new Rectangle((int)nx, l.bounds.Y, l.bounds.Width, l.bounds.Height);
                                }
                            }
                        }


                        if (scene != ChartCore.ScrollScene) scene.AddRange((Primitives.Text[])labels.ToArray(typeof(Primitives.Text)));
                    }
                }
            }


            // Room is reserved for a scroll bar when the scroll scale is visible or when this pass
            // is drawing the scroll-bar scene itself.
            int scrollY;
            if (appearance.ScrollScale.Visible || scene == ChartCore.ScrollScene)
            {
                scrollY = GetScrollbarSpan(appearance);
            }
            else
            {
                scrollY = 0;
            }
            // Hands the collected labels to the shared layout behaviours, inside label bounds
            // reduced by the scroll-bar span.
            ApplyLayoutBehaviors(GetLabelBounds(scrollY), appearance, axisLabels, null);
	

        }
        

        /// <summary>
        /// Draws one step of a horizontal axis: a minor tick at p_i_min, a major tick at p_i_maj,
        /// optional minor and major gridlines across the plot, and a label for the major value.
        /// Ticks and gridlines go straight into the scene. The label goes into majorLabels, plus
        /// itemLabels for layout.
        /// </summary>
        private void DrawTickHorizontal(int itemNum, SceneGraph scene, Point p_i_min, Point p_i_maj, double increment_major, double increment_minor, Primitives.PrimitiveCollection majorLabels, Resources.Appearance.AxisLabelInfoCollection itemLabels)
        {
            // Minor Tick
            if ((drawingStyle & DrawMinorTicks) > 0
                && increment_minor <= _Maximum)
            {
                // Minor ticks are vertical segments reaching minorTickWidth above and below the
                // axis point, so their total length is twice that width.
                Point p1 = new Point(p_i_min.X, p_i_min.Y - minorTickWidth);
                Point p2 = new Point(p_i_min.X, p_i_min.Y + minorTickWidth);

                UltraChart.Core.Primitives.Line l_minor = new Infragistics.UltraChart.Core.Primitives.Line(p1, p2);
                l_minor.Path = Path;
                scene.Add(l_minor);
            }
            // Major Tick
            if ((drawingStyle & DrawMajorTicks) > 0)
            {
                // Same shape as the minor tick, with majorTickWidth as the half-length.
                Point p1 = new Point(p_i_maj.X, p_i_maj.Y - majorTickWidth);
                Point p2 = new Point(p_i_maj.X, p_i_maj.Y + majorTickWidth);

                UltraChart.Core.Primitives.Line l_maj = new Infragistics.UltraChart.Core.Primitives.Line(p1, p2);
                l_maj.Path = Path;
                scene.Add(l_maj);
            }

            // Gridlines for minor
            if ((drawingStyle & DrawMinorGridLines) > 0
                && increment_minor <= _Maximum
                && Core.ChartType != Shared.Styles.ChartType.RadarChart)
            {
                // The gridline spans the plot between span_1 and span_2 at the minor tick's x.
                Point p1 = new Point(p_i_min.X, span_1);
                Point p2 = new Point(p_i_min.X, span_2);

                UltraChart.Core.Primitives.Line l = new Infragistics.UltraChart.Core.Primitives.Line(p1, p2);
                l.lineStyle = minorGridLineStyle;
                Color c = minorGridLineColor;
                // The stroke opacity comes from the colour's alpha channel, so a partly
                // transparent colour also gives a partly transparent line.
                l.PE.Stroke = c;
                l.PE.StrokeOpacity = c.A;
                l.PE.StrokeWidth = minorGridLineThickness;
                l.Path = Path;
                scene.Add(l);
            }

            // Gridlines for major
            if ((drawingStyle & DrawMajorGridLines) > 0 
                && Core.ChartType != Shared.Styles.ChartType.RadarChart)
            {
                Point p1 = new Point(p_i_maj.X, span_1);                
                Point p2 = new Point(p_i_maj.X, span_2);

                // GetGridline applies the major gridline style, colour and thickness.
                scene.Add(GetGridline(p1, p2, true));
            }

            // Major Label
            if ((drawingStyle & DrawTickLabels) > 0)
            {
                // The chart environment is shared state. replaceKeywords reads these keys when it
                // expands itemLabelFormat, so they must be set before the Text is built.
                ChartCore.Environment["DATA_VALUE"] = increment_major;
                // Label text sources in priority order: an explicit labelArray entry for this
                // index, then the data's row or column label for item axes, and otherwise null, so
                // a value from an earlier step is not reused.
                if (labelArray != null && labelArray.Length > itemNum)
                {
                    ChartCore.Environment["ITEM_LABEL"] = labelArray[itemNum];
                }
                else if (axisType == LinearAxisType.ItemRowLabeling)
                {
                    ChartCore.Environment["ITEM_LABEL"] = data.GetRowLabel(itemNum);
                }
                else if (axisType == LinearAxisType.ItemColumnLabeling)
                {
                    ChartCore.Environment["ITEM_LABEL"] = data.GetColumnLabel(itemNum);
                }
                else
                {
                    ChartCore.Environment["ITEM_LABEL"] = null;
                }

                ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;

                // Values outside the window get ticks and gridlines but no label.
                if (ItemVisible(increment_major))
                {

                    Primitives.Text t = null;

                    // X-axis labels are moved up by the line thickness and the other horizontal
                    // axis down by it. Vertical axes take their y from Map.
                    switch (axisNumber)
                    {
                        case UltraChart.Shared.Styles.AxisNumber.X_Axis:
                            t = new Primitives.Text(
                                new Point((int)Map(increment_major) + LabelDx, p_i_maj.Y + LabelDy - lineThickness),
                                Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                MajorLabelStyle);
                            break;
                        case UltraChart.Shared.Styles.AxisNumber.X2_Axis:
                            t = new Primitives.Text(
                                new Point((int)Map(increment_major) + LabelDx, p_i_maj.Y + LabelDy + lineThickness),
                                Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                MajorLabelStyle);
                            break;
                        case UltraChart.Shared.Styles.AxisNumber.Y_Axis:
                        case UltraChart.Shared.Styles.AxisNumber.Y2_Axis:
                            t = new Primitives.Text(
                                new Point(p_i_maj.X + LabelDx, (int)Map(increment_major) + LabelDy),
                                Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                MajorLabelStyle);
                            break;
                    }
                    // The label goes to majorLabels, not the scene, so the caller can realign it
                    // before adding it.
                    t.Path = Path;
                    majorLabels.Add(t);
                    Resources.Appearance.AxisLabelInfo labelItem = new Resources.Appearance.AxisLabelInfo();
                    labelItem.ValueToMap = increment_major;
                    labelItem.TextPrimitive = t;
                    if (ItemVisible(labelItem.ValueToMap))
                    {
                        itemLabels.Add(labelItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one gridline with the major gridline style, colour, alpha-based opacity and
        /// thickness. It is shared by the non-stacked tick helpers.
        /// </summary>
        private UltraChart.Core.Primitives.Line GetGridline(Point p1, Point p2, bool major)
        {
            UltraChart.Core.Primitives.Line g = new Infragistics.UltraChart.Core.Primitives.Line(p1, p2);
            g.lineStyle = majorGridLineStyle;
            g.PE.Stroke = majorGridLineColor;
            g.PE.StrokeOpacity = majorGridLineColor.A;
            g.PE.StrokeWidth = majorGridLineThickness;
            g.Path = Path;
            return g;
        }

        /// <summary>
        /// Vertical counterpart of DrawTickHorizontal: ticks are horizontal segments at the axis x,
        /// and gridlines run across the plot at the tick's y.
        /// </summary>
        private void DrawTickVertical(int itemNum, SceneGraph scene, Point p_i_min, Point p_i_maj, double increment_major, double increment_minor, Primitives.PrimitiveCollection majorLabels, Resources.Appearance.AxisLabelInfoCollection itemLabels)
        {
            // Minor Tick
            if ((drawingStyle & DrawMinorTicks) > 0 
                && increment_minor <= _Maximum)
            {
            
                // Minor ticks reach minorTickWidth to each side of the axis.
                Point p1 = new Point(p_i_min.X - minorTickWidth, p_i_min.Y);
                Point p2 = new Point(p_i_min.X + minorTickWidth, p_i_min.Y);

                UltraChart.Core.Primitives.Line l_minor = new UltraChart.Core.Primitives.Line(p1, p2);
                l_minor.Path = Path;
                scene.Add(l_minor);
            }
            // Major Tick
            if ((drawingStyle & DrawMajorTicks) > 0)
            {
                Point p1 = new Point(p_i_maj.X - majorTickWidth, p_i_maj.Y);
                Point p2 = new Point(p_i_maj.X + majorTickWidth, p_i_maj.Y);

                UltraChart.Core.Primitives.Line l_maj = new Infragistics.UltraChart.Core.Primitives.Line(p1, p2);
                l_maj.Path = Path;
                scene.Add(l_maj);
            }

            // Gridlines for minor
            if ((drawingStyle & DrawMinorGridLines) > 0
                && increment_minor <= _Maximum)
            {
                // The minor gridline runs from span_1 to span_2 at the minor tick's y.
                Point p1 = new Point(span_1,  p_i_min.Y);                
                Point p2 = new Point(span_2, p_i_min.Y);

                UltraChart.Core.Primitives.Line l = new UltraChart.Core.Primitives.Line(p1, p2);
                l.lineStyle = this.minorGridLineStyle;
                Color c = minorGridLineColor;
                l.PE.Stroke = c;
                l.PE.StrokeOpacity = c.A;
                l.PE.StrokeWidth = minorGridLineThickness;
                l.Path = Path;
                scene.Add(l);
            }

            // Strict test, in screen coordinates where y grows downward: the major point must lie
            // between the axis start (bottom) and end (top). Gridlines exactly on either end are
            // therefore left out.
            bool withinBounds = p_i_maj.Y < startPoint.Y && p_i_maj.Y > endPoint.Y;

            // Gridlines for major
            if ((drawingStyle & DrawMajorGridLines) > 0)
            {
                // Only major gridlines use this bounds test. Minor gridlines are checked against
                // the total maximum instead.
                if (withinBounds)
                {
                    Point p1 = new Point(span_1, p_i_maj.Y);
                    Point p2 = new Point(span_2, p_i_maj.Y);

                    scene.Add(GetGridline(p1, p2, true));
                }
            }


            // Major Label
            if ((drawingStyle & DrawTickLabels) > 0 )
            {
                // Sets the same environment keys as the horizontal helper, in the same priority
                // order, before the label text is expanded.
                ChartCore.Environment["DATA_VALUE"] = increment_major;
                if (labelArray != null && labelArray.Length > itemNum)
                {
                    ChartCore.Environment["ITEM_LABEL"] = labelArray[itemNum];
                }
                else if (axisType == LinearAxisType.ItemRowLabeling)
                {
                    
                    ChartCore.Environment["ITEM_LABEL"] = data.GetRowLabel(itemNum);
                }
                else if (axisType == LinearAxisType.ItemColumnLabeling)
                {
                    ChartCore.Environment["ITEM_LABEL"] = data.GetColumnLabel(itemNum);
                }
                else
                {
                    ChartCore.Environment["ITEM_LABEL"] = null;
                }

                ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;

                // Tolerance of the window width divided by 1e16, close to double precision.
                // Example: a width of 100 gives 1e-14, so a tick that misses an edge only through
                // rounding still gets its label.
                double fuzz = Math.Abs(m_WindowMaximum - m_WindowMinimum) / 1.0E+16;

                // An inclusive window test widened by the tolerance, used instead of ItemVisible.
                if ((m_WindowMinimum - fuzz <= increment_major) && (m_WindowMaximum + fuzz >= increment_major))
                {
                    Primitives.Text t = null;

                    switch (axisNumber)
                    {
                        case UltraChart.Shared.Styles.AxisNumber.X_Axis:
                        case UltraChart.Shared.Styles.AxisNumber.X2_Axis:
                            t = new Primitives.Text(
                                new Point((int)Map(increment_major) + LabelDx, p_i_maj.Y + LabelDy),
                                Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                MajorLabelStyle);
                            break;
                        case UltraChart.Shared.Styles.AxisNumber.Y_Axis:
                        case UltraChart.Shared.Styles.AxisNumber.Y2_Axis:
                            t = new Primitives.Text(
                                new Point(p_i_maj.X + LabelDx, (int)Map(increment_major) + LabelDy),
                                Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                MajorLabelStyle);
                            break;
                    }
                    t.Path = Path;
                    majorLabels.Add(t);
                    Resources.Appearance.AxisLabelInfo labelItem = new Resources.Appearance.AxisLabelInfo();
                    labelItem.ValueToMap = increment_major;
                    labelItem.TextPrimitive = t;
                    // Every label that passes the window test is recorded for layout.
                    itemLabels.Add(labelItem);
                }
            }
        }

        /// <summary>
        /// Radar charts keep their start and end points as they are. Every other chart type
        /// recomputes them before drawing.
        /// </summary>
        public override void FillSceneGraph(SceneGraph scene)
        {
            FillSceneGraph(scene, !(ChartCore.ChartType == Shared.Styles.ChartType.RadarChart));
        }

        /// <summary>
        /// Order matters: start and end points, then the base drawing, then the label style, then a
        /// window refresh from scale and scroll. Only after that are tick values computed.
        /// </summary>
        public void FillSceneGraph(SceneGraph scene, bool setStartAndEndPoints)
        {
            Resources.Appearance.AxisAppearance appearance = (Resources.Appearance.AxisAppearance)GetAppearance();
            if (appearance == null) return;

            if (appearance.Visible)
            {

                if (setStartAndEndPoints) SetStartAndEndPoints();
                base.FillSceneGraph(scene);
                // Taken from the appearance on every pass, so style changes between renders are
                // picked up.
                MajorLabelStyle = appearance.Labels.LabelStyle.Clone();
                // Rebuilds the window from the current total range and scale and scroll, so a
                // range set since the last pass is reflected before mapping.
                CorrectWindowMinMax();

                // Logarithmic axes take precedence over stacking. Only non-log axes can use the
                // stacked routine.
                if (appearance.NumericAxisType == UltraChart.Shared.Styles.NumericAxisType.Logarithmic)
                {
                    FillSceneGraphLog(scene, appearance);
                }
                else if (stackIt)
                {
                    FillSceneGraphStacked(scene);
                }
                else
                {
                    FillSceneGraphNonStacked(scene);
                }
            }
            else
            {
                // A hidden axis still copies its range settings, so a custom range is applied
                // below even though nothing is drawn.
                RangeType = appearance.RangeType;
                RangeMin = appearance.RangeMin;
                RangeMax = appearance.RangeMax;
            }

            // The Minimum and Maximum setters rebuild the window here, after this pass's drawing,
            // so the custom range takes effect on later mapping and the next pass.
            if(RangeType == Infragistics.UltraChart.Shared.Styles.AxisRangeType.Custom)
            {
                Minimum = RangeMin;
                Maximum = RangeMax;
            }

            // The axis line is drawn after the ticks, unless its drawing is delayed. It is never
            // drawn into the scroll-bar scene.
            if (appearance.Visible && !delayAxisLineRender && scene != ChartCore.ScrollScene)
            {
                RenderAxisLine(scene, axisLineStart, axisLineEnd);
            }


        }
        /// <summary>
        /// Returns the spacing between major ticks in data units. Item axes use one step per row or
        /// column. Otherwise it uses, in order: a percentage of the range, an explicit tick
        /// interval, or a tenth of the range.
        /// </summary>
        private double GetDataIncrement()
        {
            int delta;

            if (axisType == LinearAxisType.ItemRowLabeling)
            {
                // item axis
                delta = data.GetRowCount() - 1;
                // Example: 5 rows over a total range of 0..4 gives 4 / 4 = 1. A single row divides
                // by zero and gives infinity or NaN from double division.
                return Math.Abs((double)TotalRange) / delta;
            }
            else if (axisType == LinearAxisType.ItemColumnLabeling)
            {
                // item axis
                delta = data.GetColumnCount() - 1;
                // Same spacing rule as for rows, counting columns instead.
                return Math.Abs((double)TotalRange) / delta;
            }
            else if ((drawingStyle & DrawIncrementPercentage) > 0)
            {
                // Example: a tick percentage of 20 over a range 50 wide gives 10.
                return tickPercentage * Math.Abs((double)TotalRange) / 100;
            }
            else if(tickInterval != 0)
            {
                // An explicit interval is used as given. A negative one makes the callers return
                // early through their epsilon check.
                return tickInterval;
            }

            // Default of ten steps across the range. Example: total 0..200 gives 20.
            return Math.Abs((double)TotalRange) * 0.1;
        }

        /// <summary>
        /// Draws ticks, gridlines and labels for stacked charts. It follows the same stepping
        /// scheme as the non-stacked routine, but draws each primitive inline and adds labels
        /// straight to the scene.
        /// </summary>
        public void FillSceneGraphStacked(SceneGraph scene)
        {
            // A complete stack is shown as percentages, so the range is forced to 0..100, or to
            // -100..0 when the data's maximum or minimum is negative.
            if (stackStyle == Infragistics.UltraChart.Shared.Styles.StackStyle.Complete)
            {
                if (data.GetDataMax() >= 0 && data.GetDataMin() >= 0)
                {
                    // These go through the Minimum and Maximum setters, which rebuild the window
                    // before tick values are computed below.
                    Minimum = (double)0;
                    Maximum = (double)100;
                }
                else
                {
                    Minimum = (double)-100;
                    Maximum = (double)0;
                }
            }
            Resources.Appearance.AxisAppearance appearance = (Resources.Appearance.AxisAppearance)GetAppearance();
            if (appearance == null)
                return;
            Resources.Appearance.AxisLabelInfoCollection axisLabels = new Resources.Appearance.AxisLabelInfoCollection();
            // As in the non-stacked routine, bit 2 gates all drawing, and a tiny or negative
            // increment ends the method early.
            if ((drawingStyle & 2) > 0)
            {
                double di = GetDataIncrement();

                if (di < double.Epsilon)
                {
                    return;
                }

                double offset = 0;

                // zero alignment
                if (((TwoDGridLayer)ChartCore.GetGridLayer()).zeroAlign && axisType == LinearAxisType.Numeric && _Minimum * _Maximum < 0)
                {
                    // Zero alignment works as in the non-stacked routine: the remainder of |min|
                    // by the increment moves the ticks so they hit zero.
                    offset = Math.Abs(_Minimum) % di;
                }

                double increment_major = (double)WindowMinimum + offset;
                double increment_minor = increment_major + di / 2;
                double epsilon = Math.Abs(di / 4);
                int itemNum = 0;
                // Horizontal layout: each step's x comes from Map and its y is the axis start,
                // moved by the axis span when DrawFlip is set.
                if ((drawingStyle & DrawLabel) > 0)
                {
                    #region labels
                    itemNum = 0;
                    while (increment_major < (double)WindowMaximum + epsilon)
                    {
                        Point p1 = new Point((int)Map(increment_minor), startPoint.Y);
                        Point p2 = new Point((int)Map(increment_major), startPoint.Y);
                        // Flip the sides of the ticks
                        if ((drawingStyle & DrawFlip) > 0)
                        {
                            p1.Y -= axisSpan;
                            p2.Y -= axisSpan;
                        }
                        // Minor Tick
                        if ((drawingStyle & DrawMinorTicks) > 0
                            && increment_minor <= _Maximum)
                        {
                            Point p1m = new Point(p1.X, p1.Y - minorTickWidth);
                            Point p2m = new Point(p1.X, p1.Y + minorTickWidth);

                            UltraChart.Core.Primitives.Line l_minor = new Infragistics.UltraChart.Core.Primitives.Line(p1m, p2m);
                            l_minor.Path = Path;
                            scene.Add(l_minor);
                        }
                        // Major Tick
                        if ((drawingStyle & DrawMajorTicks) > 0)
                        {
                            Point p1M = new Point(p2.X, p2.Y - majorTickWidth);
                            Point p2M = new Point(p2.X, p2.Y + majorTickWidth);

                            UltraChart.Core.Primitives.Line l_maj = new Infragistics.UltraChart.Core.Primitives.Line(p1M, p2M);
                            l_maj.Path = Path;
                            scene.Add(l_maj);
                        }

                        // Gridlines for minor
                        if ((drawingStyle & DrawMinorGridLines) > 0
                            && increment_minor <= _Maximum)
                        {
                            Point p1n = (new Point(p1.X, span_1));
                            Point p2n = (new Point(p1.X, span_2));

                            UltraChart.Core.Primitives.Line l = new Infragistics.UltraChart.Core.Primitives.Line(p1n, p2n);
                            l.lineStyle = this.minorGridLineStyle;
                            Color c = minorGridLineColor;
                            l.PE.Stroke = c;
                            l.PE.StrokeOpacity = c.A;
                            l.PE.StrokeWidth = minorGridLineThickness;
                            l.Path = Path;
                            scene.Add(l);
                        }

                        // Gridlines for major
                        if ((drawingStyle & DrawMajorGridLines) > 0)
                        {
                            // The default gridline span is span_2 to span_1. The branches below
                            // replace it with the perpendicular axis's line ends, so major
                            // gridlines match that axis's extent.
                            int start = span_2;
                            int end = span_1;

                            // Bar charts read the Y axis as a set-label axis. The casts throw
                            // InvalidCastException if the grid layer holds another axis type.
                            if (Core.ChartType == Shared.Styles.ChartType.BarChart
                                || Core.ChartType == Shared.Styles.ChartType.StackBarChart)
                            {
                                SetLabelAxis yAxis = (SetLabelAxis)((TwoDGridLayer)Core.GetGridLayer()).Y;
                                start = yAxis.axisLineStart.Y;
                                end = yAxis.axisLineEnd.Y;
                            }
                            else if (Core.ChartType == Shared.Styles.ChartType.ProbabilityChart
                                || Core.ChartType == Shared.Styles.ChartType.ScatterChart
                                || Core.ChartType == Shared.Styles.ChartType.BubbleChart
                                || Core.ChartType == Shared.Styles.ChartType.HeatMapChart)
                            {
                                // For these chart types both axes are numeric. The X axis reads
                                // the Y axis's line ends, and any other axis reads the X axis's
                                // line ends.
                                if (axisNumber == Shared.Styles.AxisNumber.X_Axis)
                                {
                                    NumericAxis yAxis = (NumericAxis)((TwoDGridLayer)Core.GetGridLayer()).Y;
                                    start = yAxis.axisLineStart.Y;
                                    end = yAxis.axisLineEnd.Y;
                                }
                                else
                                {
                                    NumericAxis xAxis = (NumericAxis)((TwoDGridLayer)Core.GetGridLayer()).X;
                                    start = xAxis.axisLineStart.Y;
                                    end = xAxis.axisLineEnd.Y;
                                }
                            }
                            else
                            {
                                // All remaining chart types also read the Y axis as a set-label
                                // axis.
                                SetLabelAxis yAxis = (SetLabelAxis)((TwoDGridLayer)Core.GetGridLayer()).Y;
                                start = yAxis.axisLineStart.Y;
                                end = yAxis.axisLineEnd.Y;
                            }

                            Point p1m = (new Point(p2.X, end));
                            Point p2m = (new Point(p2.X, start));

                            UltraChart.Core.Primitives.Line l = new Infragistics.UltraChart.Core.Primitives.Line(p1m, p2m);
                            l.lineStyle = majorGridLineStyle;
                            l.PE.Stroke = majorGridLineColor;
                            l.PE.StrokeOpacity = majorGridLineColor.A;
                            l.PE.StrokeWidth = majorGridLineThickness;
                            l.Path = Path;
                            scene.Add(l);
                        }

                        // Major Label
                        if ((drawingStyle & DrawTickLabels) > 0)
                        {
                            // Environment keys for label expansion, set before the Text is built.
                            ChartCore.Environment["DATA_VALUE"] = increment_major;
                            if (labelArray != null && labelArray.Length > itemNum)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = labelArray[itemNum];
                            }
                            else if (axisType == LinearAxisType.ItemRowLabeling)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = data.GetRowLabel(itemNum);
                            }
                            else if (axisType == LinearAxisType.ItemColumnLabeling)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = data.GetColumnLabel(itemNum);
                            }
                            ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;

                            if (ItemVisible(increment_major))
                            {
                                Primitives.Text t = null;
                                if (axisNumber == UltraChart.Shared.Styles.AxisNumber.X_Axis || axisNumber == UltraChart.Shared.Styles.AxisNumber.X2_Axis)
                                {
                                    t = new Primitives.Text(
                                        new Point((int)Map(increment_major) + LabelDx, p2.Y + LabelDy),
                                        Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                        MajorLabelStyle);
                                }
                                else if (axisNumber == UltraChart.Shared.Styles.AxisNumber.Y_Axis || axisNumber == UltraChart.Shared.Styles.AxisNumber.Y2_Axis)
                                {
                                    t = new Primitives.Text(
                                        new Point(p2.X + LabelDx, (int)Map(increment_major) + LabelDy),
                                        Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                        MajorLabelStyle);
                                }
                                if (MajorLabelStyle.Orientation != Infragistics.UltraChart.Shared.Styles.TextOrientation.Horizontal)
                                {
                                    // Labels that are not horizontal are centred vertically.
                                    t.labelStyle.VerticalAlign = StringAlignment.Center;
                                }
                                t.labelStyle = MajorLabelStyle;
                                t.Path = Path;
                                // Labels are added straight to the scene, including the scroll-bar
                                // scene, unlike the non-stacked routine, which collects them
                                // first.
                                scene.Add(t);
                                Resources.Appearance.AxisLabelInfo labelItem = new Resources.Appearance.AxisLabelInfo();
                                labelItem.ValueToMap = increment_major;
                                labelItem.TextPrimitive = t;
                                if (ItemVisible(labelItem.ValueToMap))
                                {
                                    axisLabels.Add(labelItem);
                                }

                            }
                        }
                        // Advances both tick values and the label index by one step.
                        increment_major += di;
                        increment_minor += di;
                        itemNum++;
                    }
                    #endregion
                }
                // Vertical layout: x is fixed at the axis start, and y comes from Map for the
                // minor and major values.
                if ((drawingStyle & DrawTicks) > 0)
                {
                    #region ticks
                    while (increment_major < (double)WindowMaximum + epsilon)
                    {
                        Point p1 = new Point(
                            (int)(startPoint.X
                            ), (int)Map(increment_minor));
                        Point p2 = new Point(
                            (int)(startPoint.X
                            ), (int)Map(increment_major));

                        // Minor Tick
                        if ((drawingStyle & DrawMinorTicks) > 0
                            && increment_minor <= _Maximum)
                        {
                            Point p1m = new Point(p1.X - minorTickWidth, p1.Y);
                            Point p2m = new Point(p1.X + minorTickWidth, p1.Y);

                            UltraChart.Core.Primitives.Line l_minor = new Infragistics.UltraChart.Core.Primitives.Line(p1m, p2m);
                            l_minor.Path = Path;
                            scene.Add(l_minor);
                        }
                        // Major Tick
                        if ((drawingStyle & DrawMajorTicks) > 0)
                        {
                            Point p1M = new Point(p2.X - majorTickWidth, p2.Y);
                            Point p2M = new Point(p2.X + majorTickWidth, p2.Y);

                            UltraChart.Core.Primitives.Line l_maj = new Infragistics.UltraChart.Core.Primitives.Line(p1M, p2M);
                            l_maj.Path = Path;
                            scene.Add(l_maj);
                        }

                        // Gridlines for minor
                        if ((drawingStyle & DrawMinorGridLines) > 0
                            && increment_minor <= _Maximum)
                        {
                            Point p1n = new Point(span_1, p1.Y);
                            Point p2n = new Point(span_2, p1.Y);

                            UltraChart.Core.Primitives.Line l = new Infragistics.UltraChart.Core.Primitives.Line(p1n, p2n);
                            l.lineStyle = minorGridLineStyle;
                            l.PE.Stroke = minorGridLineColor;
                            l.PE.StrokeOpacity = minorGridLineColor.A;
                            l.PE.StrokeWidth = minorGridLineThickness;
                            l.Path = Path;
                            scene.Add(l);
                        }

                        // Gridlines for major
                        if ((drawingStyle & DrawMajorGridLines) > 0)
                        {
                            // Major gridlines here run from span_1 to span_2. Only the horizontal
                            // layout reads the perpendicular axis.
                            Point p1m = new Point(span_1, p2.Y);
                            Point p2m = new Point(span_2, p2.Y);

                            UltraChart.Core.Primitives.Line l = new Infragistics.UltraChart.Core.Primitives.Line(p1m, p2m);
                            l.lineStyle = majorGridLineStyle;
                            l.PE.Stroke = majorGridLineColor;
                            l.PE.StrokeOpacity = majorGridLineColor.A;
                            l.PE.StrokeWidth = majorGridLineThickness;
                            l.Path = Path;
                            scene.Add(l);
                        }

                        // Major Label
                        if ((drawingStyle & DrawTickLabels) > 0)
                        {
                            ChartCore.Environment["DATA_VALUE"] = increment_major;
                            if (labelArray != null && labelArray.Length > itemNum)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = labelArray[itemNum];
                            }
                            else if (axisType == LinearAxisType.ItemRowLabeling)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = data.GetRowLabel(itemNum);
                            }
                            else if (axisType == LinearAxisType.ItemColumnLabeling)
                            {
                                ChartCore.Environment["ITEM_LABEL"] = data.GetColumnLabel(itemNum);
                            }
                            ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;

                            // Labels are made only for values inside the window. They are added to
                            // the scene and recorded for layout.
                            if (ItemVisible(increment_major))
                            {
                                Primitives.Text t = null;

                                switch (axisNumber)
                                {
                                    case UltraChart.Shared.Styles.AxisNumber.X_Axis:
                                    case UltraChart.Shared.Styles.AxisNumber.X2_Axis:
                                        t = new Primitives.Text(
                                            new Point((int)Map(increment_major) + LabelDx, p2.Y + LabelDy),
                                            Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                            MajorLabelStyle);
                                        break;
                                    case UltraChart.Shared.Styles.AxisNumber.Y_Axis:
                                    case UltraChart.Shared.Styles.AxisNumber.Y2_Axis:
                                        t = new Primitives.Text(new Point(p2.X + LabelDx,
                                            (int)Map(increment_major) + LabelDy),
                                            Infragistics.UltraChart.Core.Util.LabelFormatter.replaceKeywords(Core.Environment, itemLabelFormat),
                                            MajorLabelStyle);
                                        break;
                                }

                                t.Path = Path;
                                scene.Add(t);
                                Resources.Appearance.AxisLabelInfo labelItem = new Resources.Appearance.AxisLabelInfo();
                                labelItem.ValueToMap = increment_major;
                                labelItem.TextPrimitive = t;
                                if (ItemVisible(labelItem.ValueToMap))
                                {
                                    axisLabels.Add(labelItem);
                                }
                            }
                        }
                        increment_major += di;
                        increment_minor += di;
                        itemNum++;
                    }
                    #endregion
                }
            }

            // Same scroll-bar reservation and label layout as the non-stacked routine.
            int scrollY;
            if (appearance.ScrollScale.Visible || scene == ChartCore.ScrollScene)
            {
                scrollY = GetScrollbarSpan(appearance);
            }
            else
            {
                scrollY = 0;
            }
            ApplyLayoutBehaviors(GetLabelBounds(scrollY), appearance, axisLabels, null);
            
        }
		
        /// <summary>
        /// Draws a logarithmic axis. It reads major and minor label formats from itemLabelFormat,
        /// works out the exponent step between major ticks from the tick style, steps geometrically
        /// across the window, and adds minor ticks between majors. All primitives are collected in
        /// tickGfx and added to the scene together.
        /// </summary>
        public void FillSceneGraphLog(SceneGraph scene, Resources.Appearance.AxisAppearance axisApp)
        {
            // Logarithms need positive bounds, so a range touching zero or below draws nothing and
            // skips label layout.
            if ((double)Maximum <= 0 || (double)Minimum <= 0)
            {
                return;
            }
            // The pre-decrement in the loop test allows at most 9999 major ticks. The minor budget
            // of 999 is shared by all major steps.
            int majorTickMarkCount = 10000; // stop drawing to prevent hangs
            int minorTickMarkCount = 1000;  // stop drawing to prevent hangs
            string majorInterval = "";      // default format for major font
            string minorInterval = "";      // default format for minor

            // Takes the text inside atmajor( ... ), stopping at the first closing parenthesis.
            // Example: "atmajor(<DATA_VALUE>)" yields "<DATA_VALUE>".
            System.Text.RegularExpressions.Match mmi = System.Text.RegularExpressions.Regex.Match(itemLabelFormat, "atmajor\\((.+?)\\)");
            if (mmi.Success)
                majorInterval = mmi.Groups[1].Value;

            // Reads atminor( ... ) the same way for minor tick labels.
            System.Text.RegularExpressions.Match msi = System.Text.RegularExpressions.Regex.Match(itemLabelFormat, "atminor\\((.+?)\\)");
            if (msi.Success)
                minorInterval = msi.Groups[1].Value;

            // Without either marker, the whole format applies to major ticks and minor ticks keep
            // an empty format.
            if (mmi.Success == false && msi.Success == false)
                majorInterval = itemLabelFormat;

            minorInterval = minorInterval.Trim();
            majorInterval = majorInterval.Trim();


            double ticks_per_cycle = axisApp.LogBase;
            // Also sets the LogBase property, which logmap and logmapInverse read.
            double logBase = LogBase = axisApp.LogBase;

            if (ticks_per_cycle < 0)
            {
                // Only negative values are rejected. A base of 0 or 1 passes this check.
                throw new Exception("invalid ticks_per_cycle");
            }

            // don't crash with log(0)
            double min = Math.Log(Math.Max(_Minimum, double.Epsilon), LogBase);
            // Example: base 10 over a total range of 1..1000 gives exponents 0 and 3, so there are
            // 3 cycles.
            double max = Math.Log(Math.Max(_Maximum, double.Epsilon), LogBase);
            double total_cycles = max - min;

            double window_min = (double)WindowMinimum;
            double window_max = (double)WindowMaximum;

            // The window edges are clamped to positive values, so the exponent bounds below stay
            // finite.
            if (window_min <= 0)
            {
                window_min = double.Epsilon;
            }

            if (window_max <= 0)
            {
                // A window maximum at or below zero becomes a tiny value just above the clamped
                // minimum.
                window_max = window_min + LogBase * double.Epsilon;
            }

            // These exponent bounds are what logmap and logmapInverse scale between.
            Exponent_min = Math.Log(window_min, LogBase);
            Exponent_max = Math.Log(window_max, LogBase);

            double current = window_min;
            double complete = 100;
            // complete is the exponent step between major ticks. Smart uses a tenth of the total
            // cycles (0.3 for 1..1000 in base 10). DataInterval uses the tick interval directly,
            // so 1 means each major tick is LogBase times the previous one. Percentage takes that
            // share of the cycles. Any other style keeps 100.
            switch (axisApp.TickmarkStyle)
            {
                case Infragistics.UltraChart.Shared.Styles.AxisTickStyle.Smart:
                    complete = total_cycles / 10;
                    break;
                case Infragistics.UltraChart.Shared.Styles.AxisTickStyle.DataInterval:
                    complete = axisApp.TickmarkInterval;
                    break;
                case Infragistics.UltraChart.Shared.Styles.AxisTickStyle.Percentage:
                    complete = (total_cycles) * axisApp.TickmarkPercentage / 100;
                    break;
            }

            current = window_min;
            // Multiplier between consecutive major ticks. Example: base 10 with a step of 1 gives
            // 10, and with 0.3 gives about 1.995.
            double incremental = Math.Pow(LogBase, complete);
            Primitives.PrimitiveCollection tickGfx = new Primitives.PrimitiveCollection();
            Resources.Appearance.AxisLabelInfoCollection axisLabels = new Resources.Appearance.AxisLabelInfoCollection();

            // A step of zero or less would never advance, so no ticks are drawn and only layout
            // runs.
            if (complete > 0)
            {
                while (current <= window_max && (--majorTickMarkCount) > 0)
                {
                    // Environment keys read when the label formats are expanded for this major
                    // tick.
                    ChartCore.Environment["LOG_BASE"] = logBase;
                    ChartCore.Environment["DATA_VALUE"] = current;
                    ChartCore.Environment["LOG_VALUE"] = Math.Log(current, LogBase);
                    ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;
                    MajorLineAt(tickGfx, current, minorInterval, majorInterval);

                    Resources.Appearance.AxisLabelInfo labelItem = new Resources.Appearance.AxisLabelInfo();
                    labelItem.ValueToMap = current;
                    // The last primitive added is taken as the label when it is a Text. Otherwise
                    // the layout entry has no text primitive.
                    if (tickGfx.Count > 0) labelItem.TextPrimitive = tickGfx[tickGfx.Count - 1] as Primitives.Text;
                    axisLabels.Add(labelItem);

                    double currentSave = current;
                    // Major ticks advance geometrically by the multiplier, not by adding a
                    // constant step.
                    current *= incremental;
                    // Minor spacing is the gap to the next major tick divided by LogBase. Example:
                    // base 10 with majors at 10 and 100 gives a spacing of 9.
                    double dist = (current - currentSave) / LogBase;
                    double nextTick = (currentSave + dist);
                    // The inner loop pushes nextTick past current, so this outer test fails on the
                    // next check.
                    while (nextTick + dist <= current && minorTickMarkCount > 0)
                    {
                        if (dist > 0)
                        {
                            while (nextTick <= current && (--minorTickMarkCount) > 0)
                            {
                                nextTick += dist;
                                ChartCore.Environment["LOG_BASE"] = logBase;
                                ChartCore.Environment["DATA_VALUE"] = nextTick;
                                ChartCore.Environment["LOG_VALUE"] = Math.Log(nextTick, LogBase);
                                ChartCore.Environment["LABEL_RENDER_LOCATION"] = Shared.Styles.LabelRenderLocation.Axis;
                                MinorLineAt(tickGfx, nextTick, minorInterval, majorInterval);
                            }
                        }
                    }
                }
            }
            // Composite charts realign the text primitives in tickGfx. Y-axis labels get a common
            // x and X-axis labels a common y. Other axes keep their positions.
            if (ChartCore.ChartType == Shared.Styles.ChartType.Composite)
            {
                double maxWidth = double.MinValue;
                double maxHeight = double.MinValue;
                for (int i = 0; i < tickGfx.Count; i++)
                {
                    if (tickGfx[i] != null && tickGfx[i] is Primitives.Text)
                    {
                        Primitives.Text l = (Primitives.Text)tickGfx[i];
                        System.Drawing.SizeF size = Util.Platform.GetLabelSizePixels(l.GetTextString(), l.labelStyle);
                        maxWidth = Math.Max(maxWidth, (int)size.Width);
                        maxHeight = Math.Max(maxHeight, (int)size.Height);
                    }
                }
                // NaN means leave this coordinate unchanged. It stays NaN for whichever direction
                // the axis does not realign.
                double nx = double.NaN;
                double ny = double.NaN;
                if (axisNumber == Shared.Styles.AxisNumber.Y_Axis)
                {
                    nx = (int)(startPoint.X - maxWidth + LabelDx);
                }
                else if(axisNumber == UltraChart.Shared.Styles.AxisNumber.X_Axis)
                {
                    // Vertically rotated X labels with Near alignment sit just below the axis
                    // line. Every other case places them one tallest-label height below the axis
                    // start.
                    switch (MajorLabelStyle.Orientation)
                    {
                        case TextOrientation.VerticalLeftFacing:
                        case TextOrientation.VerticalRightFacing:
                            switch (MajorLabelStyle.HorizontalAlign)
                            {
                                case StringAlignment.Near:
                                    ny = (int)(startPoint.Y + LabelDy + lineThickness+1);
                                    break;
                                case StringAlignment.Center:
                                default:
                                    ny = (int)(startPoint.Y + maxHeight + LabelDy);
                                    break;
                            }
                            break;
                        default:
                            ny = (int)(startPoint.Y + maxHeight + LabelDy);
                            break;
                    }
                }

                for (int i = 0; i < tickGfx.Count; i++)
                {
                    if (tickGfx[i] != null && tickGfx[i] is Primitives.Text)
                    {
                        Primitives.Text l = (Primitives.Text)tickGfx[i];
                        int x = (double.IsNaN(nx)) ? l.bounds.X : (int)nx;
                        int y = (double.IsNaN(ny)) ? l.bounds.Y : (int)ny;
                        l.bounds = new Rectangle(x, y, l.bounds.Width, l.bounds.Height);
                    }
                }

            }

            // All ticks, gridlines and labels are added in one call, including into the scroll-bar
            // scene.
            scene.AddRange((Primitives.Primitive[])tickGfx.ToArray(typeof(Primitives.Primitive)));

            int scrollY;
            if (axisApp.ScrollScale.Visible || scene == ChartCore.ScrollScene)
            {
                scrollY = GetScrollbarSpan(axisApp);
            }
            else
            {
                scrollY = 0;
            }
            // Lays out the labels recorded at each major tick, inside label bounds reduced by any
            // scroll-bar span.
            ApplyLayoutBehaviors(GetLabelBounds(scrollY), axisApp, axisLabels, null);
        }

        public bool Integral
        {
            get { return integral; }
            set { integral = value; }
        }

        /// <summary>
        /// Finds the integer exponent that brackets x in the given base. For x above 1 it is the
        /// smallest k with base^k &gt;= x, and for x below 1 the largest k with base^k &lt;= x.
        /// Example: base 10 gives 3 for x = 250 and -2 for x = 0.05.
        /// </summary>
        private int CalculateIntegral(double logBase, double x)
        {
            if (x == 1) return 0;
            // Powers of 1 or 0 do not grow past x, so those bases return 0 instead of entering a
            // search that would not end.
            if (logBase == 1) return 0;
            if (logBase == 0) return 0;

            int exponent = 0;
            if (x < 1)
            {
                // Steps the exponent down until base^exponent falls to x or below it.
                while (x < Math.Pow(logBase, exponent))
                {
                    exponent--;
                }
            }
            else
            {
                // Steps the exponent up until base^exponent reaches x or exceeds it.
                while (x > Math.Pow(logBase, exponent))
                {
                    exponent++;
                }
            }
            return exponent;
        }

        // Normalized Ticks
        private static double[] normalizedTicks = new double[] { 0.00001, 0.0001, 0.001, 0.01, 0.025, 0.05, 0.1,
			0.25, 0.5, 0.75, 0.9, 0.95, 0.975, 0.99, 0.999, 0.9999, 0.99999 };

        /// <summary>
        /// Backing field for NormalDistribution. Map and FillSceneGraphNonStacked read it directly.
        /// </summary>
        private bool _NormalDistribution;

        /// <summary>
        /// Probability chart appearance, fetched again on every non-stacked fill. It is null when
        /// the component returns an appearance of another type.
        /// </summary>
        private Resources.Appearance.ProbabilityChartAppearance pc;

        // Standard normal cumulative distribution values
        // from -4 to 4 in steps of 0.005
        private static double[] _NormalizedValue = new double[]{ 
   3.16712e-05, 3.23471e-05, 3.30366e-05, 3.37401e-05, 3.44576e-05, 3.51896e-05, 3.59363e-05, 3.6698e-05,
   3.74749e-05, 3.82673e-05, 3.90756e-05, 3.99e-05, 4.07408e-05, 4.15983e-05, 4.24729e-05, 4.33649e-05,
   4.42745e-05, 4.52021e-05, 4.61481e-05, 4.71127e-05, 4.80963e-05, 4.90994e-05, 5.01221e-05, 5.11649e-05,
   5.22282e-05, 5.33123e-05, 5.44177e-05, 5.55446e-05, 5.66935e-05, 5.78648e-05, 5.90589e-05, 6.02762e-05,
   6.15172e-05, 6.27821e-05, 6.40716e-05, 6.5386e-05, 6.67258e-05, 6.80915e-05, 6.94834e-05, 7.09021e-05,
   7.2348e-05, 7.38217e-05, 7.53236e-05, 7.68543e-05, 7.84142e-05, 8.00038e-05, 8.16238e-05, 8.32745e-05,
   8.49567e-05, 8.66707e-05, 8.84173e-05, 9.01969e-05, 9.20101e-05, 9.38576e-05, 9.57399e-05, 9.76576e-05,
   9.96114e-05, 0.0001016018, 0.0001036296, 0.0001056954, 0.0001077997, 0.0001099434, 0.000112127, 0.0001143513,
   0.000116617, 0.0001189247, 0.0001212752, 0.0001236693, 0.0001261076, 0.000128591, 0.0001311202, 0.0001336959,
   0.000136319, 0.0001389903, 0.0001417106, 0.0001444807, 0.0001473015, 0.0001501738, 0.0001530985, 0.0001560765,
   0.0001591086, 0.0001621958, 0.000165339, 0.0001685391, 0.0001717971, 0.0001751139, 0.0001784906, 0.0001819281,
   0.0001854274, 0.0001889895, 0.0001926156, 0.0001963065, 0.0002000635, 0.0002038876, 0.0002077798, 0.0002117414,
   0.0002157734, 0.000219877, 0.0002240533, 0.0002283036, 0.0002326291, 0.0002370309, 0.0002415103, 0.0002460685,
   0.0002507069, 0.0002554267, 0.0002602292, 0.0002651157, 0.0002700877, 0.0002751464, 0.0002802933, 0.0002855297,
   0.0002908571, 0.0002962769, 0.0003017906, 0.0003073997, 0.0003131057, 0.0003189101, 0.0003248144, 0.0003308203,
   0.0003369293, 0.000343143, 0.0003494631, 0.0003558913, 0.0003624291, 0.0003690785, 0.0003758409, 0.0003827183,
   0.0003897124, 0.0003968249, 0.0004040578, 0.0004114129, 0.0004188919, 0.000426497, 0.0004342299, 0.0004420927,
   0.0004500872, 0.0004582156, 0.0004664799, 0.000474882, 0.0004834241, 0.0004921084, 0.0005009369, 0.0005099119,
   0.0005190354, 0.0005283099, 0.0005377374, 0.0005473204, 0.0005570611, 0.0005669618, 0.000577025, 0.0005872531,
   0.0005976485, 0.0006082137, 0.0006189511, 0.0006298633, 0.000640953, 0.0006522226, 0.0006636749, 0.0006753124,
   0.0006871379, 0.0006991542, 0.000711364, 0.00072377, 0.0007363753, 0.0007491825, 0.0007621947, 0.0007754148,
   0.0007888457, 0.0008024905, 0.0008163523, 0.0008304341, 0.0008447392, 0.0008592706, 0.0008740315, 0.0008890253,
   0.0009042552, 0.0009197245, 0.0009354367, 0.0009513951, 0.0009676032, 0.0009840645, 0.0010007825, 0.0010177608,
   0.001035003, 0.0010525128, 0.0010702939, 0.00108835, 0.001106685, 0.0011253026, 0.0011442068, 0.0011634015,
   0.0011828907, 0.0012026784, 0.0012227687, 0.0012431656, 0.0012638734, 0.0012848963, 0.0013062384, 0.0013279042,
   0.001349898, 0.0013722242, 0.0013948872, 0.0014178916, 0.0014412419, 0.0014649427, 0.0014889987, 0.0015134146,
   0.0015381952, 0.0015633453, 0.0015888696, 0.0016147733, 0.0016410612, 0.0016677384, 0.00169481, 0.0017222811,
   0.0017501569, 0.0017784427, 0.0018071438, 0.0018362655, 0.0018658133, 0.0018957927, 0.0019262091, 0.0019570683,
   0.0019883759, 0.0020201375, 0.002052359, 0.0020850462, 0.002118205, 0.0021518414, 0.0021859615, 0.0022205712,
   0.0022556767, 0.0022912843, 0.0023274002, 0.0023640308, 0.0024011825, 0.0024388617, 0.002477075, 0.002515829,
   0.0025551303, 0.0025949858, 0.0026354021, 0.0026763862, 0.0027179449, 0.0027600854, 0.0028028146, 0.0028461398,
   0.0028900681, 0.0029346068, 0.0029797632, 0.0030255449, 0.0030719592, 0.0031190138, 0.0031667163, 0.0032150744,
   0.0032640958, 0.0033137885, 0.0033641604, 0.0034152195, 0.0034669738, 0.0035194316, 0.003572601, 0.0036264903,
   0.003681108, 0.0037364625, 0.0037925623, 0.0038494161, 0.0039070326, 0.0039654204, 0.0040245885, 0.0040845459,
   0.0041453014, 0.0042068642, 0.0042692434, 0.0043324484, 0.0043964883, 0.0044613728, 0.0045271111, 0.004593713,
   0.004661188, 0.0047295459, 0.0047987966, 0.0048689499, 0.0049400158, 0.0050120043, 0.0050849257, 0.0051587903,
   0.0052336082, 0.0053093899, 0.005386146, 0.0054638869, 0.0055426234, 0.0056223663, 0.0057031263, 0.0057849145,
   0.0058677417, 0.0059516192, 0.0060365581, 0.0061225697, 0.0062096653, 0.0062978565, 0.0063871548, 0.0064775717,
   0.0065691191, 0.0066618088, 0.0067556526, 0.0068506626, 0.0069468508, 0.0070442294, 0.0071428107, 0.0072426071,
   0.007343631, 0.0074458949, 0.0075494114, 0.0076541934, 0.0077602536, 0.0078676048, 0.0079762603, 0.0080862329,
   0.0081975359, 0.0083101826, 0.0084241864, 0.0085395607, 0.008656319, 0.0087744751, 0.0088940426, 0.0090150355,
   0.0091374675, 0.0092613528, 0.0093867055, 0.0095135398, 0.0096418699, 0.0097717104, 0.0099030756, 0.0100359801,
   0.0101704387, 0.010306466, 0.0104440771, 0.0105832867, 0.01072411, 0.0108665621, 0.0110106583, 0.0111564139,
   0.0113038442, 0.0114529649, 0.0116037915, 0.0117563398, 0.0119106254, 0.0120666644, 0.0122244727, 0.0123840663,
   0.0125454614, 0.0127086744, 0.0128737214, 0.0130406191, 0.0132093838, 0.0133800323, 0.0135525811, 0.0137270473,
   0.0139034475, 0.0140817989, 0.0142621184, 0.0144444233, 0.0146287308, 0.0148150582, 0.015003423, 0.0151938426,
   0.0153863348, 0.0155809171, 0.0157776074, 0.0159764235, 0.0161773834, 0.0163805051, 0.0165858067, 0.0167933064,
   0.0170030226, 0.0172149737, 0.0174291779, 0.017645654, 0.0178644206, 0.0180854962, 0.0183088999, 0.0185346503,
   0.0187627664, 0.0189932674, 0.0192261722, 0.0194615001, 0.0196992704, 0.0199395024, 0.0201822154, 0.0204274291,
   0.0206751629, 0.0209254365, 0.0211782696, 0.0214336821, 0.0216916938, 0.0219523245, 0.0222155944, 0.0224815235,
   0.0227501319, 0.0230214399, 0.0232954678, 0.0235722357, 0.0238517643, 0.024134074, 0.0244191853, 0.0247071188,
   0.0249978951, 0.0252915351, 0.0255880595, 0.0258874892, 0.0261898449, 0.0264951478, 0.0268034189, 0.0271146791,
   0.0274289497, 0.0277462518, 0.0280666067, 0.0283900356, 0.0287165598, 0.0290462008, 0.02937898, 0.0297149189,
   0.030054039, 0.0303963618, 0.0307419089, 0.0310907021, 0.031442763, 0.0317981133, 0.0321567748, 0.0325187693,
   0.0328841187, 0.0332528447, 0.0336249694, 0.0340005147, 0.0343795024, 0.0347619547, 0.0351478936, 0.035537341,
   0.0359303191, 0.03632685, 0.0367269557, 0.0371306584, 0.0375379803, 0.0379489436, 0.0383635704, 0.0387818829,
   0.0392039033, 0.0396296539, 0.0400591569, 0.0404924345, 0.040929509, 0.0413704026, 0.0418151376, 0.0422637363,
   0.0427162208, 0.0431726135, 0.0436329365, 0.0440972122, 0.0445654628, 0.0450377104, 0.0455139773, 0.0459942858,
   0.0464786579, 0.0469671158, 0.0474596818, 0.0479563779, 0.0484572263, 0.048962249, 0.049471468, 0.0499849055,
   0.0505025835, 0.0510245238, 0.0515507485, 0.0520812794, 0.0526161385, 0.0531553474, 0.0536989281, 0.0542469023,
   0.0547992917, 0.0553561179, 0.0559174025, 0.0564831671, 0.0570534332, 0.0576282223, 0.0582075556, 0.0587914547,
   0.0593799406, 0.0599730347, 0.060570758, 0.0611731317, 0.0617801767, 0.062391914, 0.0630083645, 0.0636295488,
   0.0642554878, 0.0648862021, 0.0655217121, 0.0661620384, 0.0668072013, 0.0674572211, 0.068112118, 0.0687719121,
   0.0694366233, 0.0701062717, 0.070780877, 0.0714604589, 0.072145037, 0.0728346307, 0.0735292596, 0.0742289428,
   0.0749336995, 0.0756435488, 0.0763585095, 0.0770786006, 0.0778038405, 0.078534248, 0.0792698415, 0.0800106391,
   0.0807566592, 0.0815079198, 0.0822644387, 0.0830262337, 0.0837933224, 0.0845657224, 0.0853434508, 0.086126525,
   0.0869149619, 0.0877087785, 0.0885079914, 0.0893126173, 0.0901226725, 0.0909381732, 0.0917591357, 0.0925855757,
   0.093417509, 0.0942549512, 0.0950979178, 0.0959464239, 0.0968004846, 0.0976601147, 0.098525329, 0.099396142,
   0.100272568, 0.101154621, 0.1020423151, 0.1029356639, 0.1038346811, 0.10473938, 0.1056497737, 0.1065658751,
   0.1074876971, 0.1084152521, 0.1093485524, 0.1102876103, 0.1112324374, 0.1121830457, 0.1131394464, 0.1141016509,
   0.1150696702, 0.1160435151, 0.117023196, 0.1180087235, 0.1190001075, 0.1199973579, 0.1210004844, 0.1220094964,
   0.1230244031, 0.1240452132, 0.1250719356, 0.1261045787, 0.1271431506, 0.1281876592, 0.1292381122, 0.1302945171,
   0.131356881, 0.1324252109, 0.1334995132, 0.1345797946, 0.1356660609, 0.1367583182, 0.137856572, 0.1389608276,
   0.1400710901, 0.1411873642, 0.1423096544, 0.1434379649, 0.1445722997, 0.1457126624, 0.1468590564, 0.1480114848,
   0.1491699503, 0.1503344556, 0.1515050028, 0.1526815938, 0.1538642304, 0.1550529138, 0.156247645, 0.1574484249,
   0.1586552539, 0.1598681322, 0.1610870595, 0.1623120355, 0.1635430593, 0.16478013, 0.1660232461, 0.1672724059,
   0.1685276075, 0.1697888485, 0.1710561263, 0.172329438, 0.1736087803, 0.1748941497, 0.1761855422, 0.1774829537,
   0.1787863796, 0.1800958151, 0.1814112549, 0.1827326936, 0.1840601253, 0.185393544, 0.186732943, 0.1880783157,
   0.1894296548, 0.1907869529, 0.1921502021, 0.1935193944, 0.1948945213, 0.1962755739, 0.1976625431, 0.1990554195,
   0.2004541933, 0.2018588542, 0.2032693918, 0.2046857953, 0.2061080536, 0.207536155, 0.2089700879, 0.2104098399,
   0.2118553986, 0.2133067511, 0.2147638842, 0.2162267843, 0.2176954376, 0.2191698298, 0.2206499463, 0.2221357723,
   0.2236272924, 0.2251244911, 0.2266273524, 0.2281358599, 0.2296499972, 0.2311697471, 0.2326950923, 0.2342260152,
   0.2357624978, 0.2373045216, 0.2388520681, 0.2404051181, 0.2419636522, 0.2435276508, 0.2450970937, 0.2466719605,
   0.2482522305, 0.2498378825, 0.2514288951, 0.2530252465, 0.2546269147, 0.256233877, 0.2578461108, 0.2594635929,
   0.2610862997, 0.2627142075, 0.2643472921, 0.265985529, 0.2676288935, 0.2692773602, 0.2709309038, 0.2725894983,
   0.2742531178, 0.2759217355, 0.2775953248, 0.2792738584, 0.2809573089, 0.2826456485, 0.284338849, 0.2860368821,
   0.2877397188, 0.2894473302, 0.2911596868, 0.2928767588, 0.2945985162, 0.2963249286, 0.2980559654, 0.2997915955,
   0.3015317875, 0.30327651, 0.3050257309, 0.306779418, 0.3085375387, 0.3103000603, 0.3120669494, 0.3138381728,
   0.3156136965, 0.3173934866, 0.3191775088, 0.3209657283, 0.3227581103, 0.3245546194, 0.3263552203, 0.3281598771,
   0.3299685537, 0.3317812137, 0.3335978206, 0.3354183374, 0.3372427268, 0.3390709516, 0.3409029738, 0.3427387555,
   0.3445782584, 0.346421444, 0.3482682735, 0.3501187078, 0.3519727076, 0.3538302333, 0.3556912452, 0.3575557031,
   0.3594235668, 0.3612947956, 0.3631693488, 0.3650471854, 0.366928264, 0.3688125431, 0.3706999811, 0.3725905358,
   0.3744841653, 0.3763808269, 0.3782804782, 0.3801830762, 0.3820885778, 0.3839969399, 0.3859081188, 0.387822071,
   0.3897387524, 0.3916581192, 0.3935801268, 0.3955047309, 0.3974318868, 0.3993615496, 0.4012936743, 0.4032282157,
   0.4051651283, 0.4071043666, 0.4090458849, 0.4109896371, 0.4129355774, 0.4148836593, 0.4168338365, 0.4187860625,
   0.4207402906, 0.4226964738, 0.4246545653, 0.4266145178, 0.4285762841, 0.4305398168, 0.4325050683, 0.434471991,
   0.4364405371, 0.4384106587, 0.4403823076, 0.4423554359, 0.4443299952, 0.4463059372, 0.4482832133, 0.4502617752,
   0.452241574, 0.454222561, 0.4562046875, 0.4581879044, 0.4601721627, 0.4621574135, 0.4641436074, 0.4661306954,
   0.468118628, 0.4701073559, 0.4720968298, 0.4740870001, 0.4760778173, 0.4780692319, 0.4800611942, 0.4820536545,
   0.4840465631, 0.4860398704, 0.4880335266, 0.4900274818, 0.4920216863, 0.4940160902, 0.4960106437, 0.4980052969,
   0.5, 0.5019947031, 0.5039893563, 0.5059839098, 0.5079783137, 0.5099725182, 0.5119664734, 0.5139601296,
   0.5159534369, 0.5179463455, 0.5199388058, 0.5219307681, 0.5239221827, 0.5259129999, 0.5279031702, 0.5298926441,
   0.531881372, 0.5338693046, 0.5358563926, 0.5378425865, 0.5398278373, 0.5418120956, 0.5437953125, 0.545777439,
   0.547758426, 0.5497382248, 0.5517167867, 0.5536940628, 0.5556700048, 0.5576445641, 0.5596176924, 0.5615893413,
   0.5635594629, 0.565528009, 0.5674949317, 0.5694601832, 0.5714237159, 0.5733854822, 0.5753454347, 0.5773035262,
   0.5792597094, 0.5812139375, 0.5831661635, 0.5851163407, 0.5870644226, 0.5890103629, 0.5909541151, 0.5928956334,
   0.5948348717, 0.5967717843, 0.5987063257, 0.6006384504, 0.6025681132, 0.6044952691, 0.6064198732, 0.6083418808,
   0.6102612476, 0.612177929, 0.6140918812, 0.6160030601, 0.6179114222, 0.6198169238, 0.6217195218, 0.6236191731,
   0.6255158347, 0.6274094642, 0.6293000189, 0.6311874569, 0.633071736, 0.6349528146, 0.6368306512, 0.6387052044,
   0.6405764332, 0.6424442969, 0.6443087548, 0.6461697667, 0.6480272924, 0.6498812922, 0.6517317265, 0.653578556,
   0.6554217416, 0.6572612445, 0.6590970262, 0.6609290484, 0.6627572732, 0.6645816626, 0.6664021794, 0.6682187863,
   0.6700314463, 0.6718401229, 0.6736447797, 0.6754453806, 0.6772418897, 0.6790342717, 0.6808224912, 0.6826065134,
   0.6843863035, 0.6861618272, 0.6879330506, 0.6896999397, 0.6914624613, 0.693220582, 0.6949742691, 0.69672349,
   0.6984682125, 0.7002084045, 0.7019440346, 0.7036750714, 0.7054014838, 0.7071232412, 0.7088403132, 0.7105526698,
   0.7122602812, 0.7139631179, 0.715661151, 0.7173543515, 0.7190426911, 0.7207261416, 0.7224046752, 0.7240782645,
   0.7257468822, 0.7274105017, 0.7290690962, 0.7307226398, 0.7323711065, 0.734014471, 0.7356527079, 0.7372857925,
   0.7389137003, 0.7405364071, 0.7421538892, 0.743766123, 0.7453730853, 0.7469747535, 0.7485711049, 0.7501621175,
   0.7517477695, 0.7533280395, 0.7549029063, 0.7564723492, 0.7580363478, 0.7595948819, 0.7611479319, 0.7626954784,
   0.7642375022, 0.7657739848, 0.7673049077, 0.7688302529, 0.7703500028, 0.7718641401, 0.7733726476, 0.7748755089,
   0.7763727076, 0.7778642277, 0.7793500537, 0.7808301702, 0.7823045624, 0.7837732157, 0.7852361158, 0.7866932489,
   0.7881446014, 0.7895901601, 0.7910299121, 0.792463845, 0.7938919464, 0.7953142047, 0.7967306082, 0.7981411458,
   0.7995458067, 0.8009445805, 0.8023374569, 0.8037244261, 0.8051054787, 0.8064806056, 0.8078497979, 0.8092130471,
   0.8105703452, 0.8119216843, 0.813267057, 0.814606456, 0.8159398747, 0.8172673064, 0.8185887451, 0.8199041849,
   0.8212136204, 0.8225170463, 0.8238144578, 0.8251058503, 0.8263912197, 0.827670562, 0.8289438737, 0.8302111515,
   0.8314723925, 0.8327275941, 0.8339767539, 0.83521987, 0.8364569407, 0.8376879645, 0.8389129405, 0.8401318678,
   0.8413447461, 0.8425515751, 0.843752355, 0.8449470862, 0.8461357696, 0.8473184062, 0.8484949972, 0.8496655444,
   0.8508300497, 0.8519885152, 0.8531409436, 0.8542873376, 0.8554277003, 0.8565620351, 0.8576903456, 0.8588126358,
   0.8599289099, 0.8610391724, 0.862143428, 0.8632416818, 0.8643339391, 0.8654202054, 0.8665004868, 0.8675747891,
   0.868643119, 0.8697054829, 0.8707618878, 0.8718123408, 0.8728568494, 0.8738954213, 0.8749280644, 0.8759547868,
   0.8769755969, 0.8779905036, 0.8789995156, 0.8800026421, 0.8809998925, 0.8819912765, 0.882976804, 0.8839564849,
   0.8849303298, 0.8858983491, 0.8868605536, 0.8878169543, 0.8887675626, 0.8897123897, 0.8906514476, 0.8915847479,
   0.8925123029, 0.8934341249, 0.8943502263, 0.89526062, 0.8961653189, 0.8970643361, 0.8979576849, 0.898845379,
   0.899727432, 0.900603858, 0.901474671, 0.9023398853, 0.9031995154, 0.9040535761, 0.9049020822, 0.9057450488,
   0.906582491, 0.9074144243, 0.9082408643, 0.9090618268, 0.9098773275, 0.9106873827, 0.9114920086, 0.9122912215,
   0.9130850381, 0.913873475, 0.9146565492, 0.9154342776, 0.9162066776, 0.9169737663, 0.9177355613, 0.9184920802,
   0.9192433408, 0.9199893609, 0.9207301585, 0.921465752, 0.9221961595, 0.9229213994, 0.9236414905, 0.9243564512,
   0.9250663005, 0.9257710572, 0.9264707404, 0.9271653693, 0.927854963, 0.9285395411, 0.929219123, 0.9298937283,
   0.9305633767, 0.9312280879, 0.931887882, 0.9325427789, 0.9331927987, 0.9338379616, 0.9344782879, 0.9351137979,
   0.9357445122, 0.9363704512, 0.9369916355, 0.937608086, 0.9382198233, 0.9388268683, 0.939429242, 0.9400269653,
   0.9406200594, 0.9412085453, 0.9417924444, 0.9423717777, 0.9429465668, 0.9435168329, 0.9440825975, 0.9446438821,
   0.9452007083, 0.9457530977, 0.9463010719, 0.9468446526, 0.9473838615, 0.9479187206, 0.9484492515, 0.9489754762,
   0.9494974165, 0.9500150945, 0.950528532, 0.951037751, 0.9515427737, 0.9520436221, 0.9525403182, 0.9530328842,
   0.9535213421, 0.9540057142, 0.9544860227, 0.9549622896, 0.9554345372, 0.9559027878, 0.9563670635, 0.9568273865,
   0.9572837792, 0.9577362637, 0.9581848624, 0.9586295974, 0.959070491, 0.9595075655, 0.9599408431, 0.9603703461,
   0.9607960967, 0.9612181171, 0.9616364296, 0.9620510564, 0.9624620197, 0.9628693416, 0.9632730443, 0.96367315,
   0.9640696809, 0.964462659, 0.9648521064, 0.9652380453, 0.9656204976, 0.9659994853, 0.9663750306, 0.9667471553,
   0.9671158813, 0.9674812307, 0.9678432252, 0.9682018867, 0.968557237, 0.9689092979, 0.9692580911, 0.9696036382,
   0.969945961, 0.9702850811, 0.97062102, 0.9709537992, 0.9712834402, 0.9716099644, 0.9719333933, 0.9722537482,
   0.9725710503, 0.9728853209, 0.9731965811, 0.9735048522, 0.9738101551, 0.9741125108, 0.9744119405, 0.9747084649,
   0.9750021049, 0.9752928812, 0.9755808147, 0.975865926, 0.9761482357, 0.9764277643, 0.9767045322, 0.9769785601,
   0.9772498681, 0.9775184765, 0.9777844056, 0.9780476755, 0.9783083062, 0.9785663179, 0.9788217304, 0.9790745635,
   0.9793248371, 0.9795725709, 0.9798177846, 0.9800604976, 0.9803007296, 0.9805384999, 0.9807738278, 0.9810067326,
   0.9812372336, 0.9814653497, 0.9816911001, 0.9819145038, 0.9821355794, 0.982354346, 0.9825708221, 0.9827850263,
   0.9829969774, 0.9832066936, 0.9834141933, 0.9836194949, 0.9838226166, 0.9840235765, 0.9842223926, 0.9844190829,
   0.9846136652, 0.9848061574, 0.984996577, 0.9851849418, 0.9853712692, 0.9855555767, 0.9857378816, 0.9859182011,
   0.9860965525, 0.9862729527, 0.9864474189, 0.9866199677, 0.9867906162, 0.9869593809, 0.9871262786, 0.9872913256,
   0.9874545386, 0.9876159337, 0.9877755273, 0.9879333356, 0.9880893746, 0.9882436602, 0.9883962085, 0.9885470351,
   0.9886961558, 0.9888435861, 0.9889893417, 0.9891334379, 0.98927589, 0.9894167133, 0.9895559229, 0.989693534,
   0.9898295613, 0.9899640199, 0.9900969244, 0.9902282896, 0.9903581301, 0.9904864602, 0.9906132945, 0.9907386472,
   0.9908625325, 0.9909849645, 0.9911059574, 0.9912255249, 0.991343681, 0.9914604393, 0.9915758136, 0.9916898174,
   0.9918024641, 0.9919137671, 0.9920237397, 0.9921323952, 0.9922397464, 0.9923458066, 0.9924505886, 0.9925541051,
   0.992656369, 0.9927573929, 0.9928571893, 0.9929557706, 0.9930531492, 0.9931493374, 0.9932443474, 0.9933381912,
   0.9934308809, 0.9935224283, 0.9936128452, 0.9937021435, 0.9937903347, 0.9938774303, 0.9939634419, 0.9940483808,
   0.9941322583, 0.9942150855, 0.9942968737, 0.9943776337, 0.9944573766, 0.9945361131, 0.994613854, 0.9946906101,
   0.9947663918, 0.9948412097, 0.9949150743, 0.9949879957, 0.9950599842, 0.9951310501, 0.9952012034, 0.9952704541,
   0.995338812, 0.995406287, 0.9954728889, 0.9955386272, 0.9956035117, 0.9956675516, 0.9957307566, 0.9957931358,
   0.9958546986, 0.9959154541, 0.9959754115, 0.9960345796, 0.9960929674, 0.9961505839, 0.9962074377, 0.9962635375,
   0.996318892, 0.9963735097, 0.996427399, 0.9964805684, 0.9965330262, 0.9965847805, 0.9966358396, 0.9966862115,
   0.9967359042, 0.9967849256, 0.9968332837, 0.9968809862, 0.9969280408, 0.9969744551, 0.9970202368, 0.9970653932,
   0.9971099319, 0.9971538602, 0.9971971854, 0.9972399146, 0.9972820551, 0.9973236138, 0.9973645979, 0.9974050142,
   0.9974448697, 0.997484171, 0.997522925, 0.9975611383, 0.9975988175, 0.9976359692, 0.9976725998, 0.9977087157,
   0.9977443233, 0.9977794288, 0.9978140385, 0.9978481586, 0.997881795, 0.9979149538, 0.997947641, 0.9979798625,
   0.9980116241, 0.9980429317, 0.9980737909, 0.9981042073, 0.9981341867, 0.9981637345, 0.9981928562, 0.9982215573,
   0.9982498431, 0.9982777189, 0.99830519, 0.9983322616, 0.9983589388, 0.9983852267, 0.9984111304, 0.9984366547,
   0.9984618048, 0.9984865854, 0.9985110013, 0.9985350573, 0.9985587581, 0.9985821084, 0.9986051128, 0.9986277758,
   0.998650102, 0.9986720958, 0.9986937616, 0.9987151037, 0.9987361266, 0.9987568344, 0.9987772313, 0.9987973216,
   0.9988171093, 0.9988365985, 0.9988557932, 0.9988746974, 0.998893315, 0.99891165, 0.9989297061, 0.9989474872,
   0.998964997, 0.9989822392, 0.9989992175, 0.9990159355, 0.9990323968, 0.9990486049, 0.9990645633, 0.9990802755,
   0.9990957448, 0.9991109747, 0.9991259685, 0.9991407294, 0.9991552608, 0.9991695659, 0.9991836477, 0.9991975095,
   0.9992111543, 0.9992245852, 0.9992378053, 0.9992508175, 0.9992636247, 0.99927623, 0.999288636, 0.9993008458,
   0.9993128621, 0.9993246876, 0.9993363251, 0.9993477774, 0.999359047, 0.9993701367, 0.9993810489, 0.9993917863,
   0.9994023515, 0.9994127469, 0.999422975, 0.9994330382, 0.9994429389, 0.9994526796, 0.9994622626, 0.9994716901,
   0.9994809646, 0.9994900881, 0.9994990631, 0.9995078916, 0.9995165759, 0.999525118, 0.9995335201, 0.9995417844,
   0.9995499128, 0.9995579073, 0.9995657701, 0.999573503, 0.9995811081, 0.9995885871, 0.9995959422, 0.9996031751,
   0.9996102876, 0.9996172817, 0.9996241591, 0.9996309215, 0.9996375709, 0.9996441087, 0.9996505369, 0.999656857,
   0.9996630707, 0.9996691797, 0.9996751856, 0.9996810899, 0.9996868943, 0.9996926003, 0.9996982094, 0.9997037231,
   0.9997091429, 0.9997144703, 0.9997197067, 0.9997248536, 0.9997299123, 0.9997348843, 0.9997397708, 0.9997445733,
   0.9997492931, 0.9997539315, 0.9997584897, 0.9997629691, 0.9997673709, 0.9997716964, 0.9997759467, 0.999780123,
   0.9997842266, 0.9997882586, 0.9997922202, 0.9997961124, 0.9997999365, 0.9998036935, 0.9998073844, 0.9998110105,
   0.9998145726, 0.9998180719, 0.9998215094, 0.9998248861, 0.9998282029, 0.9998314609, 0.999834661, 0.9998378042,
   0.9998408914, 0.9998439235, 0.9998469015, 0.9998498262, 0.9998526985, 0.9998555193, 0.9998582894, 0.9998610097,
   0.999863681, 0.9998663041, 0.9998688798, 0.999871409, 0.9998738924, 0.9998763307, 0.9998787248, 0.9998810753,
   0.999883383, 0.9998856487, 0.999887873, 0.9998900566, 0.9998922003, 0.9998943046, 0.9998963704, 0.9998983982,
   0.9999003886, 0.9999023424, 0.9999042601, 0.9999061424, 0.9999079899, 0.9999098031, 0.9999115827, 0.9999133293,
   0.9999150433, 0.9999167255, 0.9999183762, 0.9999199962, 0.9999215858, 0.9999231457, 0.9999246764, 0.9999261783,
   0.999927652, 0.9999290979, 0.9999305166, 0.9999319085, 0.9999332742, 0.999934614, 0.9999359284, 0.9999372179,
   0.9999384828, 0.9999397238, 0.9999409411, 0.9999421352, 0.9999433065, 0.9999444554, 0.9999455823, 0.9999466877,
   0.9999477718, 0.9999488351, 0.9999498779, 0.9999509006, 0.9999519037, 0.9999528873, 0.9999538519, 0.9999547979,
   0.9999557255, 0.9999566351, 0.9999575271, 0.9999584017, 0.9999592592, 0.9999601, 0.9999609244, 0.9999617327,
   0.9999625251, 0.999963302, 0.9999640637, 0.9999648104, 0.9999655424, 0.9999662599, 0.9999669634, 0.9999676529,
   0.9999683288 };
    }
}
