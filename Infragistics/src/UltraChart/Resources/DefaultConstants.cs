/*
 * Holds the default values for chart settings, grouped by area: data handling, axes, titles,
 * legends, tooltips, individual chart types, the 3D view and the tags used in label formats.
 * Numbers, flags, enums and strings are const, so their values are copied into any assembly that
 * reads them when it is compiled, and changing one takes effect there only after a rebuild. Fonts,
 * colors, sizes and label and line styles are static readonly and are built by the class's static
 * initializer before any of them is first read. Several readonly fields are built from earlier
 * ones (the title and pie label fonts reuse one font object), so the order of declarations
 * matters. The format strings embed tags whose names match the ENV_ constants near the end.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;


namespace Infragistics.UltraChart.Resources
{
	/// <summary>
	/// Class that stores the Default Settings for Charts
	/// </summary>
	public class DefaultConstants
	{
		#region General Default Constants

		/// <summary>
		/// The TimeSpan constructor takes hours, minutes and seconds, so this is one minute (60
		/// seconds). It is static readonly because a TimeSpan cannot be a const.
		/// </summary>
		public static readonly System.TimeSpan DefTimeValue                 = new TimeSpan(0, 1, 0);
		public const    bool                   DefSwapRowsAndColumns        = false;
		public const    LocationType           DefMarginType                = LocationType.Percentage;

		#region Polar Chart
		/// <summary>
		/// Polar X and Y columns are 1 and 2, the same numbers the scatter defaults use, while the
		/// bubble defaults start their columns at 0.
		/// </summary>
		public const int  D_PolarColumnX                           = 1;
		public const int  D_PolarColumnY                           = 2;
		public const bool DefFillArea                              = false;
		public const bool DefFreeStandingAxis                      = false;
		public const AngleUnit DefAngleUnit                        = AngleUnit.Degrees;
		public const bool DefConnectWithLines                      = true;
		#endregion

		#region Accessibility
		public const string DefAltFormatString                     = "";
		public const string DefDescriptionLinkUrl                  = "";
		public const string DefTitleFormatString                   = "";
		public const string DefLongDescUrl                         = "";
		public const string DefAltText                             = "";
		public const bool   DefSection508Compliant                 = false;
		public const SupportedImageType DefImageType               = SupportedImageType.Png;
		#endregion

		#region Data Handling
		public const StackStyle   D_StackStyle                     = StackStyle.Normal;
		public const NullHandling D_NullHandler                    = NullHandling.Zero;
		public const bool         D_EnableFadingEffect             = false;
		public const RulerGenre   D_DateRulerGenre                 = RulerGenre.Continuous;
		public const int          D_RandomSeed                     = 74517;
		#endregion

		#region Client Scripts
		public const string D_JavaScriptFileName4                  = "";
		/// <summary>
		/// The script file constants below repeat this directory text literally rather than being
		/// built from this field, so editing the directory alone leaves those paths unchanged.
		/// </summary>
		public const string D_JavaScriptDirectory                  = "/ig_common/20063/scripts/";
		public const string D_JavaScriptFileNameBrowser            = "/ig_common/20063/scripts/ig_webchart_browser.js";
		public const string D_JavaScriptFileNameWindowViewer       = "/ig_common/20063/scripts/ig_webchart_windowviewer.js";
		public const string D_JavaScriptFileNameCrosshair          = "/ig_common/20063/scripts/ig_webchart_crosshair.js";
		public const string D_JavaScriptFileNameScrollbar          = "/ig_common/20063/scripts/ig_webchart_scrollbar.js";
		public const bool   D_JavaScriptEnabled                    = true;
		#endregion
		
		#region Error Constants
		/// <summary>
		/// Font(string, float) measures the size in points, so this is a 14-point font. It is a
		/// separate instance from the demo disclaimer font, although it has the same family and
		/// size.
		/// </summary>
		public static readonly Font D_ChartErrorFont = new Font("Microsoft Sans Serif" , 14f);
		#endregion

		#region Chart Size 
		/// <summary>
		/// 400 by 300 gives a 4:3 ratio. Size is a struct, so each read returns a copy, and a
		/// caller cannot change the stored default through it.
		/// </summary>
		public static readonly Size D_ChartSize = new System.Drawing.Size(400, 300);
		public static readonly Color D_BorderColor = Color.Black;
		#endregion

		#region Demo Disclaimer Settings - Default Constants
		/// <summary>
		/// The integer 14 converts to the float size parameter. This font must stay declared before
		/// the label style below, which captures it.
		/// </summary>
		public static readonly Font D_DemoDisclaimerFont   = new System.Drawing.Font("Microsoft Sans Serif", 14);

		
		
		/// <summary>
		/// Static fields are initialized in declaration order, so this must follow
		/// D_DemoDisclaimerFont; placed above it, the style would receive a null font. Of its three
		/// flags only the third is true, unlike the axis label styles, where all three are false.
		/// </summary>
		public static readonly LabelStyle D_DemoDisclaimerLabelStyle = new LabelStyle(
			D_DemoDisclaimerFont, 
			System.Drawing.Color.Black, 
			false,
			false,
			true,
			StringAlignment.Center,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);
		#endregion
        #region Text Labels

		#region UltraWebChart Text Styles       


		/// <summary>
		/// One Font object is shared through D_TitleFont and D_PieChartLabelStyleFont, which both
		/// point to it. Disposing it through any of those names makes it unusable for all of them.
		/// </summary>
		public static readonly System.Drawing.Font D_TextFont              = new System.Drawing.Font("Microsoft Sans Serif", 7.8f);
      
		/// <summary>
		/// Also captured by the owners label style in the Gantt region, which must therefore be
		/// declared after this field.
		/// </summary>
		public static readonly System.Drawing.Font D_LabelFont             = new System.Drawing.Font("Microsoft Sans Serif", 7.8f);

   
		/// <summary>
		/// Color is a struct, so D_TitleFontColor, D_LegendTextColor and the pie label style each
		/// take a copy of this value when they are initialized. A later change to this line reaches
		/// them only because they read it during that initialization.
		/// </summary>
		public static readonly System.Drawing.Color D_TextColor            = Color.Black;

 
		#endregion

		#endregion
        #region Title Layer                 

		public const    bool       DefShowLabels = false;

		
		
		public static readonly Color      D_TitleLayerBackgroundColor = Color.White;

		/// <summary>
		/// Reuses the D_TextFont instance rather than building a new one, so it must be declared
		/// after that field. Otherwise it would read null.
		/// </summary>
		public static readonly Font       D_TitleFont                 = D_TextFont;

        /// <summary>
        /// A separate instance with the same family and 7.8 size as D_TextFont, so it can be
        /// changed here without affecting the title or pie label fonts.
        /// </summary>
        public static readonly Font D_TitleFontFooter = new Font("Microsoft Sans Serif", 7.8f);

        /// <summary>
        /// Copies D_TextColor at initialization. If it were moved above that field it would get the
        /// default Color value, which is Color.Empty, instead of black.
        /// </summary>
        public static readonly Color      D_TitleFontColor            = D_TextColor;
    
		/// <summary>
		/// Five on each of the four sides. The legend margins hold the same numbers but are a
		/// separate object.
		/// </summary>
		public static readonly Margins    D_TitleMargins              = new Margins(5,5,5,5);
        #endregion
        #region Color Model

        /// <summary>
        /// Start and end colors of a two-color pair, with DarkGoldenrod at one end and Navy at the
        /// other.
        /// </summary>
        public static readonly Color D_ColorStart = System.Drawing.Color.DarkGoldenrod;
        
        public static readonly Color D_ColorEnd = System.Drawing.Color.Navy;
        #endregion
        #region Legend Layer

        public static readonly Font D_LegendTextFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8f);
        
        /// <summary>
        /// Like the title font color, this copies D_TextColor at initialization and depends on
        /// being declared after it.
        /// </summary>
        public static readonly Color D_LegendTextColor = D_TextColor;
        
        public static readonly Color D_LegendBackgroundColor = Color.FloralWhite;

        public static readonly Color D_LegendBorderColor = Color.Navy;
        
        public static readonly Margins D_LegendMargins = new Margins(5,5,5,5);
        #endregion

		#region Axis Constants          

		#region Default Axis Display Properties
 
		/// <summary>
		/// Declared static readonly rather than const, so the value is read at run time and is not
		/// embedded into other assemblies when they compile.
		/// </summary>
		public static readonly int D_AxisDrawStyle = 1311238;
		
        /// <summary>
        /// A solid line with no cap anchor at either end. The major and minor grid line styles
        /// below use dotted lines and are two separate instances built with identical arguments.
        /// </summary>
        public static readonly LineStyle D_AxisLineStyle = new LineStyle(LineCapStyle.NoAnchor, LineCapStyle.NoAnchor, LineDrawStyle.Solid);
        
        public static readonly Color D_AxisMinorGridLineColor = Color.LightGray;
        
        public static readonly Color D_AxisMajorGridLineColor = Color.Gainsboro;
        
        public static readonly LineStyle D_AxisMajorGridLineStyle = new LineStyle(LineCapStyle.NoAnchor, LineCapStyle.NoAnchor, LineDrawStyle.Dot);

        
        public static readonly LineStyle D_AxisMinorGridLineStyle = new LineStyle(LineCapStyle.NoAnchor, LineCapStyle.NoAnchor, LineDrawStyle.Dot);

       
        /// <summary>
        /// The strip line start and end colors are the same, and both are separate fields, so
        /// either can be changed alone.
        /// </summary>
        public static readonly Color D_StripLineStartColor = Color.Cornsilk;
        
        public static readonly Color D_StripLineEndColor = Color.Cornsilk;
        
        public static readonly Color D_StripLineStroke = Color.Transparent;

        
        #endregion

		#region Default Axis Label Styles       

		/// <summary>
        /// The default font for axis labels (the number of the axis)
		/// </summary>
        
        public static readonly Font D_AxisLabelFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8f);

		// Index 0
		/// <summary>
		/// Default X Axis Label Appearance
		/// </summary>
       
        public static readonly LabelStyle D_AxisXLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.VerticalLeftFacing
			);

		/// <summary>
		/// Default Label Group Style for X axis
		/// </summary>
       
        public static readonly LabelStyle D_AxisXGroupLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);
		// Index 2 
		/// <summary>
		/// Default X2 Axis Label Appearance
		/// </summary>
       
        public static readonly LabelStyle D_AxisX2LabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.VerticalLeftFacing
			);

		/// <summary>
		/// Default Label Group Style for X2 axis
		/// </summary>
       
        public static readonly LabelStyle D_AxisX2GroupLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);


			
		//Index 4
		/// <summary>
		/// Default Y Axis Label Appearance
		/// </summary>
       
        public static readonly LabelStyle D_AxisYLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Far,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);
			

		#region for scrollbar
            /// <summary>
            /// A const string can be null. Calling a string method directly on this value throws
            /// NullReferenceException, and comparing it with an empty string gives false.
            /// </summary>
            public const string DefScrollBarImagesPrefix      = null;
			public const bool   DefEnableLabelFlipping        = true;
			/// <summary>
			/// The flipping angles are symmetric about 90: 90 − 35 = 55 and 145 − 90 = 55.
			/// </summary>
			public const int    DefLabelFlippingStartAngle    = 35;
			public const int    DefLabelFlippingEndAngle      = 145;
		#endregion


		// Index 5
		/// <summary>
		/// Default Label Group Style for Y axis
		/// </summary>
        public static readonly LabelStyle D_AxisYGroupLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Far,
			StringAlignment.Center,
			TextOrientation.VerticalLeftFacing
			);
		// Index 6
		/// <summary>
		/// Default Y2 Axis Label Appearance
		/// </summary>
        public static readonly LabelStyle D_AxisY2LabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);

		/// <summary>
		/// Default Label Group Style for Y2 axis
		/// </summary>
        public static readonly LabelStyle D_AxisY2GroupLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.VerticalLeftFacing
			);
		//Index 8
		/// <summary>
		/// Default Z Axis Label Appearance
		/// </summary>
        public static readonly LabelStyle D_AxisZLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.Horizontal
			);
		/// <summary>
		/// Default Label Group Style for Z axis
		/// </summary>
        public static readonly LabelStyle D_AxisZGroupLabelStyle = 
			new LabelStyle(
			D_AxisLabelFont, 
			Color.Black,
			false,
			false,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.VerticalLeftFacing
			);
		#endregion


		#region Default Axis Values
		
            
            public const bool                D_AxisVisible                = true;
			public const int                 D_AxisThickness              = 2;
            /// <summary>
            /// The default extent of 80 lies within the maximum of 500 on the next line. A new
            /// default should stay at or below it.
            /// </summary>
            public const int                 D_AxisExtent                 = 80;
            public const int                 D_AxisExtentMax              = 500;
            public const bool                D_AxisMajorGridLineVisible   = true;
            public const bool                D_AxisMinorGridLineVisible   = false;
            public const bool                D_StripLineVisibility        = false;
            /// <summary>
            /// As a byte it ranges from 0 to 255. 125 is about 49% of 255.
            /// </summary>
            public const byte                D_StripLineStrokeOpacity     = 125;
            public const int                 D_StripLineStrokeWidth       = 2;
            public const int                 D_StripLineInterval          = 2;
            public const GradientStyle       D_StripLineGradient          = GradientStyle.None;
            /// <summary>
            /// Each tag is TagStart, a name, optionally FormatSeperater and a format part, then
            /// TagEnd. Here the name is DATA_VALUE and the format part is 00.##.
            /// </summary>
            public const string              D_AxisLabelFormat            = "<DATA_VALUE:00.##>";
            public const string              D_SeriesLabelFormat          = "<SERIES_LABEL>";
            /// <summary>
            /// These two tags carry no format part, so they have no separator.
            /// </summary>
            public const string              D_ZeroLabelFormat            = "<DATA_VALUE>";
            public const string              D_ValueLabelFormat           = "<DATA_VALUE>";
            public const string              D_AxisLabelFormatData        = "<DATA_VALUE:00.##>";
            public const string              D_AxisLabelFormatItem        = "<ITEM_LABEL>";
            /// <summary>
            /// Literal text can sit between tags. Here the item label is followed by a space and
            /// the data value in parentheses.
            /// </summary>
            public const string              D_AxisLabelFormatItemData    = "<ITEM_LABEL> (<DATA_VALUE:00.##>)";
            public const string              D_AxisLabelFormatSeries      = "<SERIES_LABEL>";
            public const AxisItemLabelFormat D_AxisLabelItemFormat        = AxisItemLabelFormat.Custom;
            public const AxisSeriesLabelFormat D_AxisLabelSeriesFormat    = AxisSeriesLabelFormat.Custom;
            /// <summary>
            /// Holds the same text as D_AxisLabelFormat and D_AxisLabelFormatData. The three are
            /// independent constants, so editing one does not change the others.
            /// </summary>
            public const string              D_AxisLabelFormatLinear      = "<DATA_VALUE:00.##>"; 
            public const string              D_AxisLabelFormatSet         = "<ITEM_LABEL>";
            public const bool                D_AxisLabelVisible           = true;
		#endregion
		
		#endregion

    #region Chart Type Settings Constants
		#region Line Settings Constants             

		/// <summary>
		/// Generic line defaults: thickness 1, no cap anchors and no midpoint anchors. The line
		/// chart and area chart groups below override these with heavier lines and diamond anchors.
		/// </summary>
		public const int  D_LineLineThickness       = 1;
        public const LineCapStyle D_LineStartStyle = LineCapStyle.NoAnchor;
        public const LineCapStyle D_LineEndStyle = LineCapStyle.NoAnchor;
		public const LineDrawStyle D_LineDrawStyle  = LineDrawStyle.Solid;
		public const bool D_LineMidPointAnchors     = false;
		/// <summary>
		/// The default thickness of 1 lies within this maximum of 100.
		/// </summary>
		public const int  D_LineLineThicknessMax    = 100;
		#endregion
		
		#region LineChart Constants
		
        /// <summary>
        /// The line chart uses thickness 3 and the area chart uses 2. Both use diamond anchors at
        /// each end and turn midpoint anchors on.
        /// </summary>
        public const int D_LineChartLineThickness   = 3;
        public const LineCapStyle D_LineChartStartStyle = LineCapStyle.DiamondAnchor;
        public const LineCapStyle D_LineChartEndStyle = LineCapStyle.DiamondAnchor;
        public const LineDrawStyle D_LineChartDrawStyle = LineDrawStyle.Solid;
        public const bool D_LineChartMidPointAnchors = true;

        public const bool D_LineChartHightLightLines = false;

		#endregion
        #region AreaChart Constants

        public const int D_AreaChartLineThickness = 2;
        public const LineCapStyle D_AreaChartStartStyle = LineCapStyle.DiamondAnchor;
        public const LineCapStyle D_AreaChartEndStyle = LineCapStyle.DiamondAnchor;
        public const LineDrawStyle D_AreaChartDrawStyle = LineDrawStyle.Solid;
        public const bool D_AreaChartMidPointAnchors = true;
		#endregion
        #region PointChart Constants

        public const SymbolIcon D_ScatterChartSymbolIcon = SymbolIcon.Random;

        public const SymbolIcon3D D_PointChart3DSymbolIcon = SymbolIcon3D.Sphere;

        /// <summary>
        /// Stored as a char, not a string, so it holds exactly one character.
        /// </summary>
        public const char D_ScatterChartSymbol = 'A';

        /// <summary>
        /// Another separate 7.8-point font instance, independent of D_TextFont and the legend and
        /// axis label fonts.
        /// </summary>
        public static readonly Font D_ScatterChartSymbolFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8f);

        public const SymbolIconSize D_ScatterChartSymbolIconSize = SymbolIconSize.Auto;

        public const int D_ScatterChartColumnX = 1;

        public const int D_ScatterChartColumnY = 2;

        /// <summary>
        /// The group-by column is 0 while the flag that enables it is false.
        /// </summary>
        public const bool D_ScatterChartUseGroupByColumn = false;

        public const int D_ScatterChartGroupByColumn = 0;

        public const bool D_ScatterChartConnectWithLines = false;
		#endregion
        #region BubbleChart Constants

        /// <summary>
        /// The bubble X, Y, Z and R columns are 0, 1, 2 and 3, so no two share an index.
        /// </summary>
        public const int D_BubbleChartColumnX = 0;

        public const int D_BubbleChartColumnY = 1;

        public const int D_BubbleChartColumnZ = 2;

        /// <summary>
        /// -1 lies outside any 0-based column index, unlike the bubble columns around it. The pie
        /// data column and the row labels column also use -1.
        /// </summary>
        public const int D_BubbleChartColorCueColumn = -1;

        public const int D_BubbleChartColumnR = 3;

        public const ChartSortType D_BubbleChartSortByRadius = ChartSortType.None;

        public const BubbleShape D_BubbleDefaultBubbleShape = BubbleShape.Circle;
		#endregion
        #region BarColumn Constants

        /// <summary>
        /// The defaults of 0 and 1 lie within the maximum of 20 set for each spacing.
        /// </summary>
        public const int D_BarColumnInterSpacing = 0;
        public const int D_BarColumnSeriesSpacing = 1;
   
        public const int D_BarColumnInterSpacingMax = 20;
        public const int D_BarColumnSeriesSpacingMax = 20;
		#endregion
        #region PieChart Constants

        public const bool DefPieLabelVisible = true;

        #region Layout Constants
        public const int PieRadiusFactor = 90;
        #endregion

        public const int D_PieChartDataColIndex = -1;

        public const int D_PieChartStartAngle = 0;

        public const int D_PieChartBreakDistancePercentage = 10;

        public const bool D_PieChartBreakAllSlices = false;

        public const bool D_PieChartBreakAlternatingSlices = false;

        /// <summary>
        /// A double, so fractional percentages such as 2.5 can be stored. The int percent constants
        /// nearby cannot hold them.
        /// </summary>
        public const double D_PieChartOthersCategoryPercent = 3.0;

        public const string D_PieChartOthersCategoryText = "Others";

        public const bool D_PieChartBreakOthersSlice = false;

        public const int D_PieChartLeaderLineThickness = 1;

        public const bool D_PieChartLeaderLines = true;


        /// <summary>
        /// The same Font instance as D_TextFont and D_TitleFont, so it must come after D_TextFont.
        /// A change made through the object is seen through all three names.
        /// </summary>
        public static readonly Font D_PieChartLabelStyleFont = D_TextFont;
 
        /// <summary>
        /// Must follow D_PieChartLabelStyleFont and D_TextColor, because static initializers run in
        /// declaration order. The second flag is true here, while the axis label styles leave all
        /// three false.
        /// </summary>
        public static readonly LabelStyle D_PieChartLabelStyle = new LabelStyle(
			D_PieChartLabelStyleFont, 
			D_TextColor, 
			false,
			true,
			false,
			StringAlignment.Near,
			StringAlignment.Center,
			TextOrientation.Horizontal); 
 
        /// <summary>
        /// A flat start cap, an arrow anchor at the end and a dotted line. The moving average line
        /// style is built with the same arguments but is a separate instance.
        /// </summary>
        public static readonly LineStyle D_PieChartLineStyle           = new LineStyle(LineCapStyle.Flat, LineCapStyle.ArrowAnchor, LineDrawStyle.Dot);
 
        public static readonly Color D_PieChartLabelBorderColor        = Color.Black;
        
        public static readonly Color D_PieChartLabelFillColor          = Color.Transparent;
  
		
		/// <summary>
		/// A border thickness of 0 goes with the transparent fill above.
		/// </summary>
		public const int      D_PieChartLabelBorderThickness    = 0;
 
        public const LineDrawStyle D_PieChartLabelBorderDrawStyle = LineDrawStyle.Solid;
  
        /// <summary>
        /// The % sign sits after TagEnd, so it is literal text after the formatted percent.
        /// </summary>
        public const string D_PieChartLabelPercentValue           = "<PERCENT_VALUE:#0.00>%";

        public const string D_PieChartLabelDataValue              = "<DATA_VALUE:#0.00>";
   
        public const string D_PieChartLabelItemLabel              = "<ITEM_LABEL>";
    
        /// <summary>
        /// Const strings joined with + are combined at compile time into "&lt;ITEM_LABEL&gt;", a
        /// newline character, then "&lt;PERCENT_VALUE:#0.00&gt;%". This puts the label and the
        /// percent on separate lines.
        /// </summary>
        public const string D_PieChartLabelLabelandPercent        = "<ITEM_LABEL>" +
			"\n" + "<PERCENT_VALUE:#0.00>%";

        public const PieLabelFormat D_PieChartLabelFormat         = PieLabelFormat.Custom;

        #region 5.2 Doughnut Reinstate - Piechart for the work
		public const int D_PieThickness = 20;
        #endregion
        #endregion
        #region HeatMapChart Constants

        public const HeatMapRenderQuality D_HeatMapRenderQuality = HeatMapRenderQuality.LowQuality;
		#endregion
		#endregion

		#region 4.2 Additional Range Constants For Tooltips
		/// <summary>
		/// Auto mouse move is on by default, and auto mouse click is off.
		/// </summary>
		public const bool D_TooltipAutoMouseClick                 = false;
		public const TooltipOverflow D_TooltipOverflow            = TooltipOverflow.None;
		public const bool D_TooltipAutoMouseMove                  = true;


		public const TooltipStyle D_TooltipFormat                 = TooltipStyle.DataValue;
		public const string D_TooltipFormatData                   = "<DATA_VALUE:00.##>";
		/// <summary>
		/// Combined at compile time into "&lt;ITEM_LABEL&gt;: &lt;DATA_VALUE:00.##&gt;", with a
		/// colon and a space between the two tags.
		/// </summary>
		public const string D_TooltipFormatLabelPlusData          = "<ITEM_LABEL>" + ": " +
																	"<DATA_VALUE:00.##>";
		/// <summary>
		/// Combined at compile time into "&lt;DATA_ROW&gt;,&lt;DATA_COLUMN&gt;:
		/// &lt;DATA_VALUE:00.##&gt;". There is no space after the comma, and there is a colon and a
		/// space before the value.
		/// </summary>
		public const string D_TooltipFormatRowColumnPlusData      = "<DATA_ROW>" + ","
																	+ "<DATA_COLUMN>" + ": " +
			 "<DATA_VALUE:00.##>";

		public static readonly Color D_TooltipBackColor           = Color.AntiqueWhite;
		#endregion

        #region 4.2 Additional Tooltip Range Color Constants
		public static readonly Color D_TooltipHighlightFillColor     = Color.Yellow;

		public static readonly Color D_TooltipHighlightOutlineColor  = Color.Black;

		public const bool D_TooltipHighlightData = true;
		#endregion

		#region 4.2 Additional Range Constants for BackImageFitStyle in UltraChart Background Element
		public const ImageFitStyle D_BackImageFitStyle = ImageFitStyle.StretchedFit;
		#endregion

        #region 4.2 ADK New Constants

        public const SupportedImageType D_PipedImageType = SupportedImageType.Png;
		public const bool               D_PipedImageNoCache = true;


		/// <summary>
		/// The three grid planes share the color Cornsilk, but they are separate fields, so each
		/// plane can be given its own default.
		/// </summary>
		public static readonly Color D_Grid3DXYPlaneColor = Color.Cornsilk;

		public static readonly Color D_Grid3DXZPlaneColor = Color.Cornsilk;

		public static readonly Color D_Grid3DYZPlaneColor = Color.Cornsilk;

		/// <summary>
		/// 175 of a possible 255 is about 69%.
		/// </summary>
		public const byte D_Grid3DPlaneAlphaValue = 175;
		#endregion

		#region Chart Range Constants for BoxChart Element
		/// <summary>
		/// Positive ranges default to white and negative ranges to black.
		/// </summary>
		public static readonly Color D_CandlePositiveRangeColor   = Color.White;

        public static readonly Color D_CandleNegativeRangeColor   = Color.Black;

        public static readonly Color D_CandleVolumeBarColor       = Color.Beige;

        public static readonly Color D_CandleLineColor            = Color.Blue;

        public const  int D_CandleLineThickness                   = 1;

        public const  bool D_CandleShowVolume                     = false;

        public const  bool D_CandleOpenClose                      = true;

        public const  bool D_CandleHighLow                        = true;

        public const  int D_CandleSkipN                           = 1;

        /// <summary>
        /// The format part MM-dd-yy gives a two-digit month, a two-digit day and a two-digit year,
        /// separated by dashes.
        /// </summary>
        public const  string D_CandleAxisLabelDateFormatItem      = "<ITEM_LABEL:MM-dd-yy>";
		#endregion

		#region Chart Range Constants for Moving Average Element
		/// <summary>
		/// With N of 1, an N-point average of each value is that value itself.
		/// </summary>
		public const int D_MovingAverageNPointAvg                 = 1;

        public static readonly Color D_MovingAverageColor         = Color.Chocolate;
        public static readonly LineStyle D_MovingAverageLineStyle = new LineStyle(LineCapStyle.Flat, LineCapStyle.ArrowAnchor, LineDrawStyle.Dot);
		
		public const HingeColumnType D_MovingAverageHingeColumn   = HingeColumnType.Close;
		
		public const int D_MovingAverageLineThickness             = 1;
		#endregion

		#region Constants for Strongly Typed Label Format String Generator
		/// <summary>
		/// These three characters frame every format string in this class. For example,
		/// "&lt;DATA_VALUE:00.##&gt;" opens with TagStart, separates the name from the format part
		/// with FormatSeperater and closes with TagEnd.
		/// </summary>
		public const char TagStart = '<';
		public const char TagEnd = '>';
		public const char FormatSeperater = ':';
		#endregion

        #region 5.2 3D Defaults
		/// <summary>
		/// Rotations about X, Y and Z are 144, 12 and 0.
		/// </summary>
		public const float D_View3DXrot = 144.0f;
        public const float D_View3DYrot = 12.0f;
        public const float D_View3DZrot = 0.0f;

        /// <summary>
        /// The scale of 65 is thirteen steps of the 5.0 delta below.
        /// </summary>
        public const float D_View3DScale = 65.0f;

        public const float D_View3DPerspective = 50.0f;

        public const float D_View3DScaleDelta = 5.0f;
        #endregion

        #region 5.2 TickMark Adjustement (for compatibility with previous versions)

        public const AxisTickStyle D_AxisTickStyle                = AxisTickStyle.Percentage;

        /// <summary>
        /// The tick style defaults to Percentage and the percentage is 10.0. The interval stays at
        /// 0.0.
        /// </summary>
        public const double D_AxisTickDistanceDefaultPercentage   = 10.0;

        public const double D_AxisTickInterval                    = 0.0;
		#endregion

        #region 5.2 MeshChart Constants

        /// <summary>
        /// Radar fill is off, while grid lines and midpoints are on.
        /// </summary>
        public const bool D_RadarColorFill = false;

        public const bool D_RadarShowGridLine = true;

        public const int D_RadarDataLineThickness = 1;

        public const LineDrawStyle D_RadarDataLineStyle = LineDrawStyle.Solid;

        public const LineCapStyle D_RadarDataLineEndStyle = LineCapStyle.NoAnchor;

        public const bool D_RadarMidPoints = true;

        public static readonly Color D_RadarGridColor = Color.Black;

        public static readonly Color D_RadarRadialAxisColor = Color.Black;

        public static readonly Color D_RadarFontColor = Color.Black;
        #endregion

        #region 5.2 DoughnutChart Constants

        public const int D_DoughnutChartInnerRadius = 50;
        #endregion
        #region 5.2 SplineChart Constants

        /// <summary>
        /// The f suffix makes the literal a float, so 0.3 is stored with float precision.
        /// </summary>
        public const float D_SplineChartSplineTension = .3f;
        #endregion


		#region Variable Margins

		public const int D_ChartTextPositionFromRadius   = 50;

		/// <summary>
		/// The margin maximum is 100, and the text position from radius default is 50.
		/// </summary>
		public const int D_MarginsMax                    = 100;

		#endregion


		#region XML Optimization

		public const bool D_DataUseRowLabels                     = false;
		/// <summary>
		/// -1 again lies outside any 0-based column index. The column index maximum below is 255.
		/// </summary>
		public const int D_DataRowLabelsColumn                   = -1;
		public const bool D_DataSwapRowsAndColumns               = false;
		public const bool D_DataZeroAligned                      = false;
		public const int  D_ColumnIndexMax                       = 255;
		public const string D_DataMember                         = "";
		#endregion

		#region Titles Layer

		/// <summary>
		/// The top title is 33 high and the other three sides are 26. All four lie within
		/// D_TitleExtentMax of 500.
		/// </summary>
		public const int  D_TopTitleHeight                          = 33;
		public const int  D_LeftTitleWidth                          = 26;
		public const int  D_RightTitleWidth                         = 26;
		public const int  D_BottomTitleHeight                       = 26;
		public const int  D_TitleExtentMax                          = 500;

		public const int  D_BorderThickness                         = 1;
		public const int  D_CornerRadius                            = 0;
		public const int  D_CornerRadiusLegend                      = 0;
		public const bool D_BorderRaised                            = false;

		/// <summary>
		/// Only the top and bottom titles are visible by default.
		/// </summary>
		public const bool D_TopTitleVisible                         = true;
		public const bool D_LeftTitleVisible                        = false;
		public const bool D_RightTitleVisible                       = false;
		public const bool D_BottomTitleVisible                      = true;

		/// <summary>
		/// Each side title has its own orientation. The top and bottom are horizontal, the left
		/// faces left and the right faces right.
		/// </summary>
		public const TextOrientation D_TopTitleOrientation          = TextOrientation.Horizontal;
		public const TextOrientation D_LeftTitleOrientation         = TextOrientation.VerticalLeftFacing;
		public const TextOrientation D_RightTitleOrientation        = TextOrientation.VerticalRightFacing;
		public const TextOrientation D_BottomTitleOrientation       = TextOrientation.Horizontal;

		public const LineDrawStyle D_BorderDrawStyle                = LineDrawStyle.Solid;
		public const TextOrientation D_TextOrientation              = TextOrientation.Horizontal;
		public const bool D_TextWrapText                            = false;
		public const StringAlignment D_TextHorizontalAlign          = StringAlignment.Near;
		public const StringAlignment D_TextVerticalAlign            = StringAlignment.Center;
		/// <summary>
		/// ContentAlignment comes from System.Drawing and is a separate enum from the
		/// StringAlignment values used for the horizontal and vertical text alignment above.
		/// </summary>
		public const ContentAlignment D_TitleTextAlignment          = ContentAlignment.MiddleLeft;
		public const bool D_TextClipText                            = true;
		public const bool D_TextFontSizeBestFit                     = false;
		public const int D_TextRotationAngle                        = 0;

		#endregion

        #region Color Model

		public const ColorModels  D_ColorModel                      = ColorModels.PureRandom;
		public const ColorScaling D_ColorScaling                    = ColorScaling.None;
		public const bool         D_ColorGrayscale                  = false;
		/// <summary>
		/// A constant expression evaluated at compile time: 255 × 0.59 is about 150.45, and the
		/// cast to byte drops the fraction, giving 150.
		/// </summary>
		public const byte         D_ColorAlpha                      = (byte)((float)255*.59f);
		#endregion

        #region Chart Types

        #region ChartType Generic Default

        public const ChartType D_ChartType                          = ChartType.ColumnChart;

        #endregion

		#endregion

        #region Chart Types Legend Layer Constants

        /// <summary>
        /// The legend format holds only the item label tag, with no format part.
        /// </summary>
        public const string D_LegendFormatString                    = "<ITEM_LABEL>";
		
		public const int D_LegendBorderThickness                    = 1;

		public const bool D_LegendVisible                           = false;

		/// <summary>
		/// The legend span is 25 percent, and the legend is hidden by default.
		/// </summary>
		public const int D_LegendSpanPercent                        = 25;

		public const LegendLocation D_LegendLocation                = LegendLocation.Right;

		public const LineDrawStyle D_LegendDrawStyle                = LineDrawStyle.Solid;

		public const bool D_LegendFontSizeBestFit                   = false;
		#endregion


		#region Html5 image pipe

		public const string D_ImagePipeName                         = "ImagePipe.aspx";
		#endregion

		#region Environment variables
        /// <summary>
        /// Each ENV_ value equals its constant name without the ENV_ prefix. Six of them appear as
        /// tag names in the format strings above: ITEM_LABEL, DATA_VALUE, SERIES_LABEL,
        /// PERCENT_VALUE, DATA_ROW and DATA_COLUMN.
        /// </summary>
        public const string ENV_ITEM_LABEL = "ITEM_LABEL";

		public const string ENV_LABEL_RENDER_LOCATION = "LABEL_RENDER_LOCATION";

		public const string ENV_ITEM_NUMBER = "ITEM_NUMBER";

        public const string ENV_DATA_VALUE = "DATA_VALUE";

		public const string ENV_DATA_VALUE2 = "DATA_VALUE2";

        public const string ENV_DATA_VALUE_LEFT = "DATA_VALUE_LEFT";

        public const string ENV_DATA_VALUE_RIGHT = "DATA_VALUE_RIGHT";

        public const string ENV_DATA_VALUE_TOPLEFT = "DATA_VALUE_TOPLEFT";

        public const string ENV_DATA_VALUE_BOTTOMLEFT = "DATA_VALUE_BOTTOMLEFT";

        public const string ENV_DATA_VALUE_INNERLEFT = "DATA_VALUE_INNERLEFT";

        public const string ENV_DATA_VALUE_INNERRIGHT = "DATA_VALUE_INNERRIGHT";

        public const string ENV_DATA_VALUE_OUTERLEFT = "DATA_VALUE_OUTERLEFT";

        public const string ENV_DATA_VALUE_OUTERRIGHT = "DATA_VALUE_OUTERRIGHT";

        public const string ENV_DATA_VALUE_TOPRIGHT = "DATA_VALUE_TOPRIGHT";

        public const string ENV_DATA_VALUE_BOTTOMRIGHT = "DATA_VALUE_BOTTOMRIGHT";

        public const string ENV_DATA_VALUE_X = "DATA_VALUE_X";

        public const string ENV_DATA_VALUE_Y = "DATA_VALUE_Y";

        public const string ENV_DATA_VALUE_RADIUS = "DATA_VALUE_RADIUS";

        public const string ENV_DATA_VALUE_ACCUMULATED_ELEMENT = "DATA_VALUE_ACCUMULATED_ELEMENT";

        public const string ENV_PERCENT_VALUE = "PERCENT_VALUE";

        public const string ENV_SERIES_LABEL = "SERIES_LABEL";

		public const string ENV_TODAY_DATE = "TODAY_DATE";

		public const string ENV_TODAY_DATETIME = "TODAY_DATETIME";

		public const string ENV_DATA_ROW = "DATA_ROW";

		public const string ENV_DATA_COLUMN = "DATA_COLUMN";

		#endregion

        #region 6.1 Gantt Chart

        /// <summary>
        /// Size 7, smaller than the 7.8 used by the other text fonts, and not used by the label
        /// style below.
        /// </summary>
        public static readonly Font D_ChartTextFont                         = new Font("Arial", 7);

        /// <summary>
        /// Built from D_LabelFont and D_TextColor, so it depends on both being declared earlier. It
        /// is centered both horizontally and vertically.
        /// </summary>
        public static readonly LabelStyle D_GanttChartOwnersLabelStyle      = new LabelStyle(D_LabelFont, D_TextColor, false, false, false, StringAlignment.Center, 
                                                                                                                                        StringAlignment.Center, TextOrientation.Horizontal);

        #endregion
		#endregion
	}
}
