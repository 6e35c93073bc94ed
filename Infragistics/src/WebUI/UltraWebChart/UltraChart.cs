/*
 * Renders the chart control into the page's HTML output. In design mode it writes designer markup
 * and stops. Otherwise it sizes the chart core, picks a scroll mode and crosshair support from
 * ChartType, and builds client event masks and listener script. It then draws along one of three
 * paths: SVG or Flash containers that write their own output and return early, or bitmap rendering
 * with or without scroll images. Bitmaps are saved to disk under a shared static lock or stored in
 * session with a per-render key, and a table of {$...} placeholders is substituted into resource
 * templates for the markup and script.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.UltraChart.Data;
using Infragistics.UltraChart.Render.ActiveImage;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Shared.Exceptions;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.WebUI.Shared;
using Infragistics.WebUI.Design;
using Infragistics.WebUI.Util.Serialization;


namespace Infragistics.WebUI.UltraWebChart {

	public partial class UltraChart : DataBoundControl, IChartComponent, IPostBackEventHandler, IGetClientSideEvents, IProvideDesignTimeHtml, ISupportPresetSerialization, IUltraLicensedComponent {

		protected override void Render(System.Web.UI.HtmlTextWriter output) {
			
			// Incremented on every call, including design-time renders, before any early return.
			RenderCount++;

			// if we're rendering at design time, we use a special method
			if (Page != null && Page.Site != null && Page.Site.DesignMode) {
				// Design mode returns here, so no image is drawn or stored and none of the
				// placeholder table is built.
				output.Write(GetDesignTimeHtml());
				return;
			}

			// check the rendering scenario since we special case different scenarios
			bool isSvg = deploymentScenario.RenderingType == RenderingType.Svg;		
			bool isFlash = deploymentScenario.RenderingType == RenderingType.Flash;


			// The core must know the pixel size before any DrawChart or DrawChartWeb call below,
			// since both draw into this size.
			chartCore.SetSize(WidthInPix, HeightInPix);
			// map for supporting variables that get substituted in string union
			Hashtable stringmap = new Hashtable();
			// for padding the primary unique id for client side use
			string clientID = UniqueID.Replace(":", "_");
			// Every {$id} in the templates becomes the client-side object name; for example a
			// UniqueID of "ctl00:Chart1" yields "ctl00_Chart1", which also prefixes the
			// AddListener calls and the Initialize function name.
			stringmap[ "{$id}" ] = clientID;
			
			// security key of the rendered images, generated anew for every rendering
			byte[] randomBytes = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(randomBytes);
			}
			// The remainder is 0..9899, so randomVal always falls in 100..9999; for example a
			// remainder of 4117 gives 4217 and the identifier "0x04217".
			int randomVal			= 100 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 9900);
			string UniqueIdentifier = "0x0" + randomVal.ToString();


			// --------------------------------------------------
			// make sure all the current props are set in utility classes
			// --------------------------------------------------

			// deal with notes about section508 properperties
			if (_Section508Compliant) {
				stringmap["{$AltAttribute}"] = Section508.ChartImage.AltAttribute;
				stringmap["{$DescriptionLinkTag}"] = Section508.ChartImage.DescriptionLinkTag;
				stringmap["{$LongDescAttribute}"] = Section508.ChartImage.LongDescAttribute;
				stringmap["{$TitleAttribute}"] = Section508.ChartImage.TitleAttribute;
				stringmap["{$crossAltV}"] = Section508.ChartMisc.CrossHairVerticalAltAttribute;
				stringmap["{$crossAltH}"] = Section508.ChartMisc.CrossHairHorizontalAltAttribute;
				stringmap["{$scrollImageAlt}"] = Section508.ChartImage.ScrollImageAltAttribute;
			} else {
				// The placeholders are set to empty strings rather than left out, because only
				// keys present in the table are replaced and absent ones would stay literally in
				// the output.
				stringmap["{$AltAttribute}"] = "";
				stringmap["{$DescriptionLinkTag}"] = "";
				stringmap["{$LongDescAttribute}"] = "";
				stringmap["{$TitleAttribute}"] = "";
				stringmap["{$crossAltV}"] = "";
				stringmap["{$crossAltH}"] = "";
				stringmap["{$scrollImageAlt}"] = "";
			}
			
			// Default of 3 (none) covers Composite and every chart type not named in the switch
			// below, since the switch has no default branch.
			this.chartCore.ScrollType = 3; // 3 indicates none
			switch ( this.ChartType ) {
				case ChartType.ColumnChart:
				case ChartType.AreaChart:
				case ChartType.LineChart:
				case ChartType.CandleChart:
				case ChartType.StackColumnChart:
				case ChartType.SplineChart:
				case ChartType.SplineAreaChart:
				case ChartType.ColumnLineChart:
				case ChartType.ScatterLineChart:
				case ChartType.StepLineChart:
				case ChartType.StepAreaChart:
				case ChartType.StackAreaChart:
				case ChartType.StackLineChart:
				case ChartType.StackSplineChart:
				case ChartType.StackSplineAreaChart:	
					this.chartCore.ScrollType = 0; // axis
					break;
				case ChartType.BarChart:
				case ChartType.StackBarChart:
				case ChartType.GanttChart:	
					this.chartCore.ScrollType = 1; // opposite axis
					break;
				case ChartType.PieChart:
				case ChartType.BubbleChart:
				case ChartType.ScatterChart:
				case ChartType.HeatMapChart:
				case ChartType.BarChart3D:
				case ChartType.ColumnChart3D:
				case ChartType.AreaChart3D:
				case ChartType.LineChart3D:
				case ChartType.HeatMapChart3D:
				case ChartType.PieChart3D:				
				case ChartType.Stack3DColumnChart:	
				case ChartType.Stack3DBarChart:	
				case ChartType.RadarChart:		
				case ChartType.DoughnutChart:	
				case ChartType.ProbabilityChart:			
					this.chartCore.ScrollType = 3; // 3 indicates none
					break;
			}
			// Crosshair support is switched off for the listed pie, 3D, radar and doughnut types;
			// the client flag later also requires the EnableCrossHair property.
			bool mEnableCrossHair = true;
			switch ( this.ChartType ) {
				case ChartType.PieChart:
				case ChartType.BarChart3D:
				case ChartType.ColumnChart3D:
				case ChartType.AreaChart3D:
				case ChartType.LineChart3D:
				case ChartType.HeatMapChart3D:
				case ChartType.PieChart3D:				
				case ChartType.Stack3DColumnChart:	
				case ChartType.Stack3DBarChart:	
				case ChartType.RadarChart:
				case ChartType.DoughnutChart:	
					mEnableCrossHair = false;
					break;
			}

			// placeholder markup used until a control template is chosen
			string control = "<!--  missing control template  -->";
			
			// deal with listener setup code for tooltips
			int higherEventMask = 0;
			int lowerEventMask = 0;
			int pvcEventMask = 0;

			// The map object is reused across renders, so its areas and listeners are cleared
			// before this render adds new ones.
			map.Clear();
			map.Listener.Clear();

			string chartListenerJSCode = "";

			// Tooltip bits go into the lower mask only when a tooltip format is set; click display
			// listens for click and out, move display for over and out.
			if( tooltipAppearance.Format != TooltipFormat.None ) 
			{
				if( tooltipAppearance.Display == TooltipDisplay.MouseClick )
				{
					lowerEventMask |= CIMEventDelegate.MOUSE_CLICKED;
					lowerEventMask |= CIMEventDelegate.MOUSE_OUT;
				}
				else if( tooltipAppearance.Display == TooltipDisplay.MouseMove )
				{
					lowerEventMask |= CIMEventDelegate.MOUSE_OVER;
					lowerEventMask |= CIMEventDelegate.MOUSE_OUT;
				}
			}

			// deal with listener setup code for WebEvents ... if the coder supplies
			//  js code then we are going to here connect the PVC listener here
			if ( webEventAppearance.ClientOnMouseClick.Length > 0 ) {
				higherEventMask |= CIMEventDelegate.MOUSE_CLICKED;
				chartListenerJSCode +=
					clientID + ".AddListener(\"click\", " + webEventAppearance.ClientOnMouseClick + ");\n";
			}
			if ( webEventAppearance.ClientOnMouseOver.Length > 0 ) {
				higherEventMask |= CIMEventDelegate.MOUSE_OVER;
				chartListenerJSCode +=
					clientID + ".AddListener(\"mouseover\", " + webEventAppearance.ClientOnMouseOver + ");\n";
			}
			if ( webEventAppearance.ClientOnMouseOut.Length > 0 ) {
				higherEventMask |= CIMEventDelegate.MOUSE_OUT;
				chartListenerJSCode +=
					clientID + ".AddListener(\"mouseout\", " + webEventAppearance.ClientOnMouseOut + ");\n";
			}
			if ( webEventAppearance.ClientOnDrilledDown.Length > 0 ) {
				higherEventMask |= CIMEventDelegate.DRILLED_DOWN;
				chartListenerJSCode +=
					clientID + ".AddListener(\"drilldown\", " + webEventAppearance.ClientOnDrilledDown + ");\n";
			}
			// The scroll, crosshair and tooltip listeners below add script but set no event mask
			// bits, unlike the mouse and drilldown handlers above.
			if( webEventAppearance.ClientOnChartScroll.Length > 0 ) {
				chartListenerJSCode +=
					clientID + ".AddListener(\"scroll\", " + webEventAppearance.ClientOnChartScroll + ");\n";
			}		
			if( webEventAppearance.ClientOnCrosshairMove.Length > 0 ) {
				chartListenerJSCode+=
					clientID + ".AddListener(\"crosshairmove\", " + webEventAppearance.ClientOnCrosshairMove + ");\n";
			}		
			if( webEventAppearance.ClientOnHideCrosshair.Length > 0 ) {
				chartListenerJSCode +=
					clientID + ".AddListener(\"hidecrosshair\", " + webEventAppearance.ClientOnHideCrosshair + ");\n";
			}	
			if( webEventAppearance.ClientOnHideTooltip.Length > 0 ) {
				chartListenerJSCode +=
					clientID + ".AddListener(\"hidetooltip\", " + webEventAppearance.ClientOnHideTooltip + ");\n";
			}	
			if( webEventAppearance.ClientOnShowCrosshair.Length > 0 ) {
				chartListenerJSCode +=
					clientID + ".AddListener(\"showcrosshair\", " + webEventAppearance.ClientOnShowCrosshair + ");\n";
			}	
			if( webEventAppearance.ClientOnShowTooltip.Length > 0 ) {
				chartListenerJSCode +=
					clientID + ".AddListener(\"showtooltip\", " + webEventAppearance.ClientOnShowTooltip + ");\n";
			}
			if ( Page != null ) {
				// Registers the control so the page routes postback events to it; requesting a
				// postback reference makes the page emit its postback script.
				Page.RegisterRequiresRaiseEvent(this);
				Page.GetPostBackEventReference(this);
			}
			
			// A server-side click or double-click subscriber adds its bit to the PVC mask; the
			// same test later sets {$enableServerEventJSbool}.
			if( ( mChartClicked != null ) && ( mChartClicked.GetInvocationList().Length > 0 ) ){
				pvcEventMask |= CIMEventDelegate.MOUSE_CLICKED; 
			}

			if( ( mDoubleClicked != null ) && ( mDoubleClicked.GetInvocationList().Length > 0 ) ){
				pvcEventMask |= CIMEventDelegate.MOUSE_DOUBLECLICKED; 
			}

			// ok go ahead and setup the PVC
			map.setEnginePrefix( clientID );
			// The three masks are OR-ed, so a bit requested by tooltips, client handlers or server
			// events is enabled once in the combined mask.
			map.setPVCEventMask( higherEventMask | lowerEventMask | pvcEventMask );
			map.ClientSide = true;		// always do client side listening
			map.ServerSide = false;		// never do server side listening ... pvc events cause post backs
			
			string filename = this.DeploymentScenario.FilePath;			
			
			// MapPath turns the virtual FilePath into a physical path; the shared static lock
			// keeps concurrent renders from updating the circular file names at the same time.
			if (deploymentScenario.Scenario == ImageDeploymentScenario.FileSystem) {
				// since we are using FileSystem, we need to generate circular file names
				if ( this.Page != null ) {
					lock (_LockableStaticObject) {
						deploymentScenario.UpdateCircularFilenames(this.Page.MapPath(filename));
					}
				} else if ( this.Context != null && this.Context.Server != null ) {
					lock (_LockableStaticObject) {
						deploymentScenario.UpdateCircularFilenames(this.Context.Server.MapPath(filename));
					}
				}
			}

			bool isDrawnByFirstPass = false;
			// The scroll-capable first pass runs only for scroll types 0 or 1, with the scrollbar
			// and script enabled; otherwise isDrawnByFirstPass stays false.
			if( chartCore.ScrollType < 3 && mEnableScrollBar && JavaScriptEnabled ) {
				isDrawnByFirstPass = chartCore.DrawChartWeb();
			}

			if (isSvg) {
				MemoryStream ms  = new MemoryStream();
				// SVG writes straight to output through the container; the method returns after
				// storing the stream, so the template and script steps below are skipped.
				svgContainer.CreateFile(ms, UniqueIdentifier, this, output, WidthInPix, HeightInPix, ClientSideEvents, this.Page);
				chartCore.DrawChart();
				renderCS.BackColor = Color.White;
				renderCS.SvgContainer = svgContainer;
				renderCS.RenderChart(chartCore.SceneGraph, WidthInPix, HeightInPix);
				svgContainer.CloseFile();

				if ( deploymentScenario.Scenario == ImageDeploymentScenario.Session ) {
					// In session mode the stream and its random key are stored under names derived
					// from UniqueID, so a later request can look up both by chart ID.
					Context.Session[UniqueID + "_BaseMS"] = ms;
					KeyIntoSession(UniqueIdentifier, UniqueID + "_BaseMS_SECU_KEY");
				}
				return;
			}
			if (isFlash) {
				MemoryStream ms = new MemoryStream();
				// Flash is passed only the client click handler, not the other client events.
				flashContainer.CreateFile(UniqueIdentifier, this, output, WidthInPix, HeightInPix, webEventAppearance.ClientOnMouseClick);
				chartCore.DrawChart();
				renderCS.BackColor = Color.White;
				renderCS.FlashContainer = flashContainer;
				renderCS.RenderChart(chartCore.SceneGraph, WidthInPix, HeightInPix);
				flashContainer.CloseFile(ms,this);

				if ( deploymentScenario.Scenario == ImageDeploymentScenario.Session ) {
					Context.Session[UniqueID + "_BaseMS"] = ms;
					KeyIntoSession(UniqueIdentifier, UniqueID + "_BaseMS_SECU_KEY");
				}
				return;
			}

			// Image Render
			bool scrollImagesRendered =
				(chartCore.ScrollType >= 3 || !mEnableScrollBar || !JavaScriptEnabled) ? false : isDrawnByFirstPass;
			
			if( scrollImagesRendered ) {	
											
				control = Infragistics.UltraChart.Resources.SR.GetString("SR_CONTROL_WITH_SCROLL_V20062"); 
				Bitmap mBase = null;
				Bitmap mIcon = null;
				Color parentBackColor;
				// An empty or transparent parent color falls back to white, because the base
				// bitmap is filled with this color.
				parentBackColor = GetParentBackColor();

				if ( parentBackColor == Color.Empty || parentBackColor == Color.Transparent )
					parentBackColor = Color.White;
				renderCS.BackColor = parentBackColor;

				renderCS.RenderChart(chartCore.BaseScene, WidthInPix, HeightInPix);
				mBase = renderCS.GetImage();

				// The scroll-area image uses the control's own BackColor, not the parent's, and is
				// sized by newWidth and newHeight from the first pass.
				renderCS.BackColor = BackColor;

				// render the icon part
				renderCS.RenderChart(chartCore.ScrollScene, chartCore.newWidth, chartCore.newHeight);
				mIcon = renderCS.GetImage();
				

				// ACTIVE IMAGE RENDER
				if ( RenderActiveImage ) {
					renderAI.RenderChart(chartCore.ScrollScene, map, chartCore.Is3D, Section508Compliant);
				}

				// construct the string variables to be consumed by the javascript object below
				Rectangle gBounds = chartCore.GridLayerBounds;  // base size
				// The expansions come from each axis pair; Inflate adds half to every side, so
				// deltaX 20 moves tBounds.X left by 10 and widens it by 20.
				int deltaX = GetScrollBarExpansion(Axis.X, Axis.X2);
				int deltaY = GetScrollBarExpansion(Axis.Y, Axis.Y2);

				Rectangle tBounds = chartCore.ScrollGridLayerBounds; // scroll size
				tBounds.Inflate(deltaX / 2, deltaY / 2);

				// x axis scrolling leaves out the line of a visible y axis
				if (ChartCore.ScrollType == 0 && Axis.Y.Visible) {
					gBounds.X = gBounds.X + this.Axis.Y.LineThickness;
					gBounds.Width = gBounds.Width - Axis.Y.LineThickness;
				}

				Rectangle tTitleBounds = chartCore.TitleLayerBounds;
				string gridRect = "new IGRectangle(" + gBounds.X + ", " + gBounds.Y + ", " + gBounds.Width + ", " + gBounds.Height + " )";
				string titleRect = "new IGRectangle(" + tTitleBounds.X + ", " + tTitleBounds.Y + ", " + tTitleBounds.Width + ", " + tTitleBounds.Height + " )";

				string BS = "";
				string gset = "";

				// BS spans the scroll region's start with the grid's visible extent, and gset is
				// the grid's own position; both use the title layer for the other dimension.
				switch (chartCore.ScrollType) { 
					case 0 : // x axis
						BS = "new IGRectangle(" + tBounds.X + ", " + tTitleBounds.Y + ", " + gBounds.Width + ", " + tTitleBounds.Height + " )";
						gset = "new IGRectangle(" + gBounds.X + ", " + tTitleBounds.Y + ", " + gBounds.Width + ", " + tTitleBounds.Height + " )";
						break;
					case 1 : // y axis
						BS = "new IGRectangle(" + tTitleBounds.X + "," + tBounds.Y + "," + tTitleBounds.Width + ", " + gBounds.Height + ")";
						gset = "new IGRectangle(" + tTitleBounds.X + "," + gBounds.Y + "," + tTitleBounds.Width + ", " + gBounds.Height + ")";
						break;
				}
				Rectangle tbBounds = gBounds;
				tbBounds.Inflate(deltaX / 2, deltaY / 2);

				// begin substitution
				stringmap[ "{$initValuesJSArray}" ] =
					"[" + gridRect + ", " +
					"new IGPoint(" + gBounds.X + "," + (gBounds.Y + gBounds.Height) + "), " +
					tbBounds.Width + ", " +
					Axis.X.ScrollScale.Width + ", " +
					BS + ", " + gset + "," +
					tBounds.X + "," + 
					(tBounds.X + tBounds.Width - gBounds.Width) + "," +
					"new IGPoint(" + (gBounds.X - Axis.Y.ScrollScale.Width) + "," + gBounds.Y + "), " +
					Axis.Y.ScrollScale.Width + ", " +
					tbBounds.Height + ", " +
					tBounds.Y + "," +
					(tBounds.Y + tBounds.Height - gBounds.Height) + "]";

				// render flags
				string renderFlags = "[";
				// Five booleans are followed by the title rectangle; the first two flags differ
				// between X scrolling (true, false) and Y scrolling (false, true).
				switch (chartCore.ScrollType) { 
					case 0 : // x axis
						renderFlags = renderFlags + "true, false, true, true, true";
						break;
					case 1 : // y axis
						renderFlags = renderFlags + "false, true, true, true, true";
						break;
					case 2 :
						renderFlags = renderFlags + "true, true, true, true, true";
						break;
				}
				stringmap[ "{$renderFlagJSArray}" ] = renderFlags + "," + titleRect + "]";

				switch (deploymentScenario.Scenario) { 
					case ImageDeploymentScenario.FileSystem:
						if ( this.Page != null || (this.Context != null && this.Context.Server != null) )
						{
							// ImageUrl is set even when nothing is saved, so the URL can point at
							// a file from an earlier render.
							ImageUrl = deploymentScenario.ImageURLResolved1;
							try{
								lock (_LockableStaticObject) {
									if ( mBase != null )
										mBase.Save(deploymentScenario.FilePathResolved1, 
											deploymentScenario.ImageType);
									if ( mIcon != null )
										mIcon.Save(deploymentScenario.FilePathResolved2, 
											deploymentScenario.ImageType);
								}
							}catch(Exception exception){
								throw new ImageStoreException( SR.GetString("SR_ImageStore"), exception);
							}
						}
						break;
					case ImageDeploymentScenario.Session:
						if(this.Context != null){
							if (mBase != null)
							{
								// The two bitmaps are stored under the _Base and _Scrl suffixes
								// that the pipe URLs for {$baseUrl} and {$scrollUrl} request
								// below.
								Context.Session[ UniqueID + "_Base" ] = mBase;
								KeyIntoSession( UniqueIdentifier, UniqueID + "_Base_SECU_KEY" ); // store secu key
							}
							if (mIcon != null)
							{
								Context.Session[ UniqueID + "_Scrl" ] = mIcon;
								KeyIntoSession( UniqueIdentifier, UniqueID + "_Scrl_SECU_KEY" ); // store secu key
							} 
						}
						// The KxRx query value carries the same random identifier stored in
						// session, so each render produces a different URL.
						ImageUrl = this.imagePipePageName + "?ChartID" + "=" + UniqueID + "&" +
							"KxRx" + "=" + UniqueIdentifier;
						break;
				} // switch image deployment option						
			} else {
				control = Infragistics.UltraChart.Resources.SR.GetString("SR_CONTROL_WITHOUT_SCROLL_V20062");
				// Without scroll images the full scene is drawn once into a single bitmap at the
				// control's pixel size.
				chartCore.DrawChart();

				Color mParentBackColor = GetParentBackColor();			

				if ( mParentBackColor == Color.Empty || mParentBackColor == Color.Transparent)
					mParentBackColor = Color.White;

				renderCS.BackColor = mParentBackColor;
				renderCS.RenderChart(chartCore.SceneGraph, WidthInPix, HeightInPix);
				
				// ACTIVE IMAGE RENDER
				if ( RenderActiveImage ) {
					renderAI.RenderChart(chartCore.SceneGraph, map, chartCore.Is3D, Section508Compliant);
				}
				Bitmap mImage = renderCS.GetImage();
				switch (deploymentScenario.Scenario) { 
					case ImageDeploymentScenario.FileSystem:
						if ( this.Page != null || (this.Context != null && this.Context.Server != null) )
						{
							ImageUrl = deploymentScenario.ImageURLResolved1;
							if (mImage != null){
								try {
									lock (_LockableStaticObject) {
										mImage.Save(deploymentScenario.FilePathResolved1, 
											deploymentScenario.ImageType);
									}
								}catch(Exception exception){
									throw new ImageStoreException( SR.GetString("SR_ImageStore"), exception );
								}
							}
						}
						break;
					case ImageDeploymentScenario.Session:
						if ( this.Context != null && mImage != null ) {
							this.Context.Session[ UniqueID + "_Base" ] = mImage;
							KeyIntoSession( UniqueIdentifier, UniqueID + "_Base_SECU_KEY" ); // store secu key
						} // if image deployment
						break;
				} // switch image deployment option						

				// init values (x, y, width, height) are of the form
				//   ([x start, y start, width, height], [ x start, y start, width, height])
				Rectangle pBounds, gBounds;
				// Composite charts use the whole control rectangle for both the grid and plot
				// bounds, for example (0, 0, 400, 300) for a 400 by 300 chart.
				if (ChartType == ChartType.Composite) {
					pBounds = new Rectangle(0, 0, WidthInPix, HeightInPix);
					gBounds = pBounds;
				} else {
					gBounds = chartCore.GridLayerBounds;
					pBounds = chartCore.TitleLayerBounds;
				}

				// [ part 1 (x, y, width, height) , part 2 (x, y, width, height) ] and flags
				stringmap[ "{$initValuesJSArray}" ] =
					"[" + "new IGRectangle(" + gBounds.X + ", " + gBounds.Y + ", " + gBounds.Width + ", " + gBounds.Height + " )" + "]";
				stringmap[ "{$renderFlagJSArray}" ] =
					"[false, false, false, true, false, " + 
						"new IGRectangle(" + pBounds.X + ", " + pBounds.Y + ", " + pBounds.Width + ", " + pBounds.Height + " )" + "]";                                        
			} // end single branch path for no scroll 

			new CIMTooltip();

			// build style string
			string styleString = "";
			// The style string is built before width and height are written into Style below, so
			// it holds them only if they were already present.
			foreach( string key in this.Style.Keys ) {
				styleString += key + ":" + Style[key] + "; ";
			}

			// deal with width height
			if (deploymentScenario.RenderingType == RenderingType.Image) {
				// deal with fact that htmlimages always use pixel measurements
				stringmap[ "{$width}" ] = Style["width"] = WidthInPix + "px";
				stringmap[ "{$height}" ] = Style["height"] = HeightInPix + "px";
			} else {
				// other formats may use anything, including %
				stringmap[ "{$width}" ] = Style["width"] = Width.ToString();
				stringmap[ "{$height}" ] = Style["height"] = Height.ToString();
			}

			// deal with sending over style, and map
			stringmap[ "{$style}" ] = styleString;

			if (RenderActiveImage) {
				// The map gets id and name attributes prefixed with RxActImg_ and the client ID,
				// so the markup and script can address it.
				map.setAttribute("id", "RxActImg_" + stringmap["{$id}"]);
				map.setAttribute("name", "RxActImg_" + stringmap["{$id}"]);
				stringmap[ "{$map}" ] = map.ToString();
			} else {
				stringmap[ "{$map}" ] = "";
			}

			// deal with cross hair
			stringmap[ "{$crossUrl}" ] = mChartImagesPath + "/1x1.GIF";
			if (CrossHairColor.IsNamedColor) {
				stringmap[ "{$crossBgColor}" ] = CrossHairColor.Name;
			} else {
				// For an unnamed color Name is the ARGB hex string, so "ff336699" loses its two
				// alpha digits and becomes "#336699".
				stringmap[ "{$crossBgColor}" ] = "#" + CrossHairColor.Name.Remove(0, 2);
			}

			// deal with the base url
			switch (deploymentScenario.Scenario) {
				case ImageDeploymentScenario.FileSystem:
					stringmap[ "{$baseUrl}" ] = deploymentScenario.ImageURLResolved1 + "?KxRx=" + UniqueIdentifier;
					stringmap[ "{$scrollUrl}" ] = deploymentScenario.ImageURLResolved2 + "?KxRx=" + UniqueIdentifier;
					break;
				case ImageDeploymentScenario.Session:
					stringmap[ "{$baseUrl}" ] = this.imagePipePageName + "?ChartID=" + UniqueID + "_Base&KxRx=" + UniqueIdentifier;
					stringmap[ "{$scrollUrl}" ] = this.imagePipePageName + "?ChartID=" + UniqueID + "_Scrl&KxRx=" + UniqueIdentifier;
					break;
			}

			// image url 
			stringmap[ "{$imageUrl}" ] = mChartImagesPath;

			// tooltip details 
			stringmap[ "{$tooltipData}" ] = GetLayerTooltipData();

			// event details
			stringmap[ "{$eventData}" ] = GetLayerEventData();

			// row and column counts 
			IChartData data = chartCore.GetCurrentDataRef();
			stringmap[ "{$rowCount}" ] = data.GetRowCount();
			stringmap[ "{$colCount}" ] = data.GetColumnCount();
				
			// tooltip style 
			CIMTooltip toolTip = new CIMTooltip(tooltipAppearance);
			stringmap[ "{$tooltipStyle}" ] = toolTip.getStyle();

			// other variables 
			stringmap[ "{$enableFadeJSbool}" ] = tooltipAppearance.EnableFadingEffect.ToString().ToLower();
			stringmap[ "{$tooltipDisplay}" ] = (int)tooltipAppearance.Display;
			stringmap[ "{$enableServerEventJSbool}" ] = ( ( mChartClicked != null && mChartClicked.GetInvocationList().Length > 0 ) || ( mDoubleClicked != null && mDoubleClicked.GetInvocationList().Length > 0 ) ).ToString().ToLower();
			stringmap[ "{$enableCrossHairJSbool}" ] = ( mEnableCrossHair && EnableCrossHair ).ToString().ToLower();
			stringmap[ "{$chartListenerJSCode}" ] = chartListenerJSCode;
			stringmap[ "{$UniqueID}" ] = UniqueID;
			// These two entries are complete script statements, not bare values, built on the
			// client ID.
			stringmap[ "{$Section508Compliant}" ] = stringmap[ "{$id}" ]+ ".Section508Compliant = " + _Section508Compliant.ToString().ToLower() + ";";
			stringmap[ "{$DEBUG}" ] = stringmap[ "{$id}" ] + ".DEBUG = false;";

			// deal with spoofing scrollbar
			if ( _ScrollBarImagesPrefix != null && _ScrollBarImagesPrefix.Length > 0 ) {
				// Both scrollbars, SB1 and SB2, take their images from the same prefix.
				stringmap[ "{$ScrollBarImagesPrefix}" ] = stringmap[ "{$id}" ] + ".SB1.UseImageFromId = \"" + _ScrollBarImagesPrefix + "\"; " + stringmap[ "{$id}" ] + ".SB2.UseImageFromId = \"" + _ScrollBarImagesPrefix + "\"; ";
			} else {
				stringmap[ "{$ScrollBarImagesPrefix}" ] = "";
			}

			// deal with different ways of showing tooltips and passing the format to the js
			stringmap[ "{$tooltipOverflow}" ] = tooltipAppearance.Overflow.ToString();

			// after all mappings exist, insert values into the string union
			string JavaScriptOpenString = "";
			string openingScript;
			// The opening script template is chosen to match the markup template picked earlier,
			// with or without scroll images.
			if ( scrollImagesRendered ) {
				openingScript = Infragistics.UltraChart.Resources.SR.GetString("SR_OPENING_SCRIPT_WITHSCROLL");
			} else {
				openingScript = Infragistics.UltraChart.Resources.SR.GetString("SR_OPENING_SCRIPT");
			}

			// Every table entry is replaced in whatever order the Hashtable enumerates, and values
			// are turned to text with ToString.
			foreach ( DictionaryEntry entry in stringmap ) {
				openingScript = openingScript.Replace( entry.Key.ToString(), entry.Value.ToString() );
			}
			JavaScriptOpenString += openingScript;
			string initCode = Infragistics.UltraChart.Resources.SR.GetString("SR_INITCODE_V20062");
			foreach ( DictionaryEntry entry in stringmap ) {
				initCode = initCode.Replace( entry.Key.ToString(), entry.Value.ToString() );
			}
			JavaScriptOpenString += initCode;

			// also deal with z-index for image tag
			int zIndex = (this.Style["Z-INDEX"] == null || this.Style["Z-INDEX"].Length == 0) ? 0 : Int32.Parse(this.Style["Z-INDEX"]);
			// Z0 to Z4 are added after the scripts have been substituted, so they take effect only
			// in the control markup; a Z-INDEX of 10 gives 10 through 14.
			for (int j = 0; j < 5; j++) {
				stringmap[ "{$Z" + j + "}" ] = (zIndex+j); // each div tag gets a fourth ( potential ) component included
			}
			
			foreach ( DictionaryEntry entry in stringmap ) {
				control = control.Replace( entry.Key.ToString(), entry.Value.ToString() );
			}
			
			if ( JavaScriptEnabled ) {
				bool isInsideOfCallBack = false;
				
				output.WriteLine( control );
				
				// The key is per client ID, so each chart on a page registers its startup script
				// once.
				string INIT_JS_KEY = clientID + "_INIT";

				// to avoid already init() error the function is only called once ( from open string )
				string JavaScriptOpenString1 = JavaScriptOpenString + "Initialize" + clientID + "();";
				
				JavaScriptOpenString = "<script type=\"text/javascript\">\n<!--\n" + JavaScriptOpenString1 + "\r\n// -->\n</script>\n";

				// During a callback, or without a page, the script is written inline because
				// startup registration would not reach the response.
				isInsideOfCallBack = Infragistics.WebUI.Shared.Util.ClientScript.IsInsideOfCallBack( this );
				
				if ( Page != null && 
					!isInsideOfCallBack ) 
				{
					if ( !Page.ClientScript.IsStartupScriptRegistered( INIT_JS_KEY ) ) {
						Page.ClientScript.RegisterStartupScript( typeof( UltraChart ), INIT_JS_KEY,  JavaScriptOpenString );
					}
				} else {
					output.Write( JavaScriptOpenString );
				}
			} else {

				// Without script only a plain img tag is written, using the style string and the
				// base image URL with no map or scrolling.
				output.WriteLine("<img style='" + styleString + "'" + "src='" + stringmap["{$baseUrl}"] + "'>");
			}
		}
	}
}
