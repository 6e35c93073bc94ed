/*
 * Acts as the design-time designer for the chart control. It renders the design-surface HTML,
 * gives a new chart a version and default preset and opens the setup wizard, and keeps scroll-bar
 * JPEG images in an images folder in step with property edits. GetPresentPath finds that folder by
 * joining the active document's path with ChartImagesPath, and every image method uses it.
 * OnComponentChanged handles path, ID and image-related property changes by prompting the user,
 * renaming files and regenerating images. Dialogs and helpers come from a separate design
 * assembly, loaded through proxy objects that are given its full assembly name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Reflection;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Resources.Editor;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Data;
using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebChart
{
	public class UltraWebChartDesigner : DataBoundControlDesigner
	{       
		#region Reference

        /// <summary>
        /// Replaced with a new proxy on every ShowChartWizard call.
        /// </summary>
        private ChartWizardProxy ChartWiz = null;        
        /// <summary>
        /// Cached images folder returned by GetPresentPath, recomputed while dirtyPath is set or
        /// the cache is null.
        /// </summary>
        private string PresentImagePath = null;
        /// <summary>
        /// Starts true so the first GetPresentPath call computes the path; OnComponentChanged sets
        /// it again when ChartImagesPath changes.
        /// </summary>
        private bool dirtyPath = true;
        private bool checkedWebConfig = false;        
        
        private ChartDesignerMessageBoxProxy _MessageBoxProxy = null;
        private DesignHelperProxy helper = null;
        /// <summary>
        /// Set only after both tag prefixes register, so a failed attempt is retried on the next
        /// render.
        /// </summary>
        private bool referencesAdded = false;
        private DesignerActionListCollection _ActionLists = null;
        /// <summary>
        /// Property display names that cause OnComponentChanged to regenerate the image files;
        /// filled in the constructor.
        /// </summary>
        private ArrayList triggerProps = new ArrayList();
		#endregion

		#region Constructor and static variable declarations

        public UltraWebChartDesigner()
        {
            // properties whose change requires the image files to be set up again
            triggerProps.AddRange(new string[] 
            {
                "CrossHairColor",
                "ChartImagesPath",
                "EnableScrollBar",
                "EnableCrossHair",
                "ScrollBarImage",
                "ID"
            });
        }

		#endregion		

		#region Properties
		#endregion

		#region Method Implementation

		#region Overriden Base Methods		

        /// <summary>
        /// Static, so the five-second wizard throttle applies across all chart designers in the
        /// process, not per instance.
        /// </summary>
        private static DateTime _LastWizard = DateTime.MinValue;
        private static DateTime LastWizard
        {
            get { return UltraWebChartDesigner._LastWizard; }
            set { UltraWebChartDesigner._LastWizard = value; }
        }

        /// <summary>
        /// The host's rendering path, so tag prefix registration is attempted.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            return GetDesignTimeHtml(true);
        }

		/// <summary>
		/// Sets up a chart that has no version yet, optionally registers tag prefixes, then asks
		/// the chart for its HTML and turns any exception into the error placeholder.
		/// </summary>
		public string GetDesignTimeHtml(bool calledFromVSDesigner)
		{
            string source = "design time html not generated.";

            UltraChart chart = (UltraChart)this.Component;


            if (chart != null)
            {
                // An empty Version marks a freshly dropped chart: it is stamped with "6.3" here,
                // so this setup runs once per chart.
                if (chart.Version == null || chart.Version.Length == 0)
                {
                    chart.Version = "6.3";

                	// The preset is applied only when the design assembly loaded without error;
                	// otherwise the chart keeps its current settings.
                	DefaultPresetProxy preset = new DefaultPresetProxy("Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb");

                    if (preset != null && !preset.Error)
                    {
                        preset.LoadDefaultPreset(chart);
                    }

                    
                    // Example: if a wizard opened at 10:00:00 and another new chart renders at
                    // 10:00:03, that chart gets no wizard; one rendering at 10:00:06 does.
                    if (LastWizard < System.DateTime.Now.AddSeconds(-5))
                    {
                        LastWizard = System.DateTime.Now;
                        this.ShowChartWizard(true);
                    }   
                }
            }
            
            // Callers outside the host designer skip prefix registration; failures are ignored so
            // rendering still goes on.
            if (calledFromVSDesigner)
            {
                try
                {
                    AddRegisterTagAndPrefix();
                }
                catch (Exception)
                {
                    //if design can't resolve a prefix, ignore the problem
                }
            }

            // On success, the placeholder text set above is replaced by the chart's own HTML.
            try
            {                
                source = chart.GetDesignTimeHtml();
                return source;
            }
            catch (Exception e)
            {
                return GetErrorDesignTimeHtml(e);
            }
		}

        /// <summary>
        /// Builds a red error paragraph from the resource text and the exception message, then
        /// wraps it in the base placeholder markup.
        /// </summary>
        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // The replacement swaps the two-character text backslash-n, not real newline
            // characters, for HTML line breaks.
            string msg = "<p style=\"color:red\" >" + SR.GetString("ChartErrorMsg_DesignTimeHTML") + ".</p>" +
                "<p style=\"font-size:smaller\" >" + e.Message.Replace("\\n", "<br>");
            
            // The help link is written as both the href and the visible text, even when HelpLink
            // is empty.
            msg += string.Format("<br><a href=\"{0}\" >{0}</a>", e.HelpLink);

            // if we have inner exception detail, show it.
            if (e.InnerException != null)
                msg += "<br><span style='background:yellow'>" + e.InnerException.Message + "</span>";

            return this.CreatePlaceHolderDesignTimeHtml(msg);
        }

        /// <summary>
        /// Registers tag prefixes for the two placeholder types so markup for the appearance and
        /// data namespaces resolves in the page.
        /// </summary>
        private void AddRegisterTagAndPrefix()
        {
            // Skips the work once both registrations have succeeded for this designer.
            if (referencesAdded)
                return;

            WebFormsReferenceManager referenceManager = RootDesigner.ReferenceManager;
            if (referenceManager != null)
            {
                try
                {
                    referenceManager.RegisterTagPrefix(typeof(Infragistics.UltraChart.Resources.Appearance._PlaceHolder));
                    referenceManager.RegisterTagPrefix(typeof(Infragistics.UltraChart.Data._PlaceHolder));
                    // Reached only if neither call threw, so a partial failure leaves the flag
                    // false.
                    referencesAdded = true;
                }
                catch (NotSupportedException)
                {
                    // A host that does not support registration leaves the flag false; the caller
                    // also swallows any other exception.
                    return;
                }
            }
        }

		/// <summary>
		/// Base initialization must run first, because RootDesigner and Component depend on it.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
            WebFormsReferenceManager referenceManager = RootDesigner.ReferenceManager;

            if (referenceManager != null)
            {
                try
                {
                    // Registers prefixes for the annotation and Gantt series types; hosts that
                    // throw NotSupportedException are ignored.
                    referenceManager.RegisterTagPrefix(typeof(Annotation));
                    referenceManager.RegisterTagPrefix(typeof(GanttSeries));
                }
                catch (NotSupportedException)
                {
                }
            }
            
			// setup the image directory
            SetupDirectories(component);
		}

		#endregion

		#region Image Functionality Related

        /// <summary>
        /// Renames every .jpg in the images folder by replacing oldId anywhere in its name, e.g.
        /// "Chart1_SB1_x.jpg" becomes "Sales_SB1_x.jpg" when the ID goes from Chart1 to Sales. Any
        /// IO error stops the loop silently.
        /// </summary>
        internal void ChangeImageFilenames( string oldId, string newId )
        {
            string currPath = GetPresentPath();
            try
            {
                DirectoryInfo doc = new DirectoryInfo( currPath );
                FileInfo[] files = doc.GetFiles( "*.jpg" );
                foreach ( FileInfo f in files )
                {
                    // Keeps each file in its own directory; only the name changes.
                    f.MoveTo( System.IO.Path.Combine( f.DirectoryName, f.Name.Replace( oldId, newId ) ) );
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ensures the images folder exists, then writes scroll-bar images when the chart's
        /// EnableScrollBar property is true.
        /// </summary>
        private void SetupDirectories(IComponent component)
        {           
            // ensure path
            CreateImagesPath();

            // we need all the scroll bar images.
            bool sbenabled = (bool)((IChartComponent)component).GetProperty("EnableScrollBar");
            bool crosshairEnabled = (bool)((IChartComponent)component).GetProperty("EnableCrossHair");

            
            Infragistics.UltraChart.Core.Primitives.ScrollBar sb = new Infragistics.UltraChart.Core.Primitives.ScrollBar(false);
            ASkin sbskin = Infragistics.UltraChart.Core.Primitives.ScrollBar.sbskin;
            
            UltraChart chart = (UltraChart)this.Component;
            
            

            // The skin comes from a static field on ScrollBar; when it is null no images are
            // written, even with the scroll bar enabled.
            if (sbskin != null)
            {
            	// we need all the scroll bar images.
                if (sbenabled == true)
                {
                    CreateSBImageFiles(sbskin, chart.ID); // create the Image of the ScrollBar            
                }
            }
        }

		

		/// <summary>
		/// Linear search of the installed GDI+ encoders by exact MIME type; returns null when none
		/// match.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			
			for(j = 0; j < encoders.Length; j++)
			{
				if(encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}

		/// <summary>
		/// Writes each skin element twice, as {chartID}_SB1_{key}.jpg and {chartID}_SB2_{key}.jpg
		/// in the images folder, at JPEG quality 90.
		/// </summary>
		private void CreateSBImageFiles(ASkin skin, string chartID)
		{
		    string currPath = GetPresentPath();

            // Method Specific Variables
            EncoderParameters encoderParameters = new EncoderParameters();
			ImageCodecInfo CodecInfo;
		    
            // to store the encoder parameters to be used while saving the JPG image
			// with a quality value of 90
			encoderParameters.Param = new EncoderParameter[] 
            {
                new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L),
                new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, 0L) // No Compression
            };

			// get the Codec (JPG in this case) for image encoding
			CodecInfo = GetEncoderInfo("image/jpeg");

			// save the images to files in the images path
			try
			{
				// Keys and Elements are read as parallel arrays: key i names the image of element
				// i.
				string[] keys = skin.Keys;
				if (keys != null && keys.Length > 0)
				{
					for (int i = 0; i < keys.Length;i++)
					{
						if (keys[i] != null)
						{
							// Example: chart ID "Chart1" with key "up" gives Chart1_SB1_up.jpg and
							// Chart1_SB2_up.jpg. Any save failure ends the loop and is swallowed.
							skin.Elements[i].Image.Save(currPath + "\\" + chartID + "_SB1_" + keys[i] + ".jpg", CodecInfo , encoderParameters);
							skin.Elements[i].Image.Save(currPath + "\\" + chartID + "_SB2_" + keys[i] + ".jpg", CodecInfo, encoderParameters);
						}
					}
				}
			}	
			catch (Exception)
			{
			}		
		}

		/// <summary>
		/// Writes a one-pixel GIF named 1x1.GIF in the chart's crosshair colour into the images
		/// folder.
		/// </summary>
		private void Create1x1Image()
		{
            string currPath = GetPresentPath();
			UltraChart chart = (UltraChart)this.Component;
			Bitmap b = new Bitmap(1,1);
			// The single pixel carries CrossHairColor.
			b.SetPixel(0,0,chart.CrossHairColor);
		    b.Save(currPath + "\\1x1.GIF" , ImageFormat.Gif);
			b.Dispose();
		}

        private void Remove1x1Image()
        {
            string currPath = GetPresentPath();

            if (Directory.Exists(currPath))
            {
                if (File.Exists(System.IO.Path.Combine(currPath,"1x1.GIF")))
                {
                }
            }            
        }

        /// <summary>
        /// Creates the folder returned by GetPresentPath, including missing parent folders, if it
        /// is not already there.
        /// </summary>
        private void CreateImagesPath()
        {
            string currPath = GetPresentPath();

            if (!Directory.Exists(currPath))
            {
                Directory.CreateDirectory(currPath);
            }
        }

		#endregion

		#region Events

        /// <summary>
        /// Created lazily from the design assembly on first use and reused afterwards.
        /// </summary>
        private ChartDesignerMessageBoxProxy MessageBoxProxy
        {
            get
            {
                if (_MessageBoxProxy == null)
                {
                    _MessageBoxProxy = new ChartDesignerMessageBoxProxy("Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb");
                }

                return _MessageBoxProxy;
            }
        }

		/// <summary>
		/// Handles three kinds of change in order: an images path change with user prompts, an ID
		/// change that renames image files, and trigger properties that regenerate images. The base
		/// handler always runs last.
		/// </summary>
		public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			// Without a member name nothing can be matched, so only the base handler runs.
			if (ce == null || ce.Member == null)
			{
				base.OnComponentChanged(sender, ce);
				return;
			}

			UltraChart chart = (UltraChart)this.Component;
			// Properties are matched by display name, not by descriptor identity.
			if (ce.Member.DisplayName.Equals("ChartImagesPath"))
			{
                if (ce.NewValue != null && !ce.NewValue.ToString().Equals(ce.OldValue))
                {
                    // Marks the cached path stale so the CreateImagesPath call below resolves
                    // against the new ChartImagesPath.
                    this.dirtyPath = true;

                    string root = this.getActiveDocumentPath(chart);

                    string question = SR.GetString("SR_2038");
                    question = question.Replace("{$old}", ce.OldValue.ToString());
                    question = question.Replace("{$new}", ce.NewValue.ToString());

                    // The question text has its {$old} and {$new} placeholders filled from the old
                    // and new property values.
                    bool userWantsToMoveFiles = this.MessageBoxProxy.MessageBoxYesNo(question,  SR.GetString("SR_2039"));         
					root = string.Concat(root,"\\", ce.NewValue);
					
					if (userWantsToMoveFiles)
                    {
						// The new folder is checked under the active document's path; declining to
						// create it puts the old path back.
						if (!Directory.Exists(root))
						{
							bool newFolder = this.MessageBoxProxy.MessageBoxYesNo(SR.GetString("SR_2040"),  SR.GetString("SR_2039"));
						    if (newFolder)
						    {
						        this.CreateImagesPath();
						    }
						    else
						    {
						        // Assigning the property fires another change notification with
						        // the values swapped.
						        chart.ChartImagesPath = ce.OldValue.ToString();
						    }
						}     
                    }
                    else
                    {
                        // Answering no to the first question restores the previous images path.
                        chart.ChartImagesPath = ce.OldValue.ToString();
                    }                    
                }
			}

            // Renaming runs before the trigger-property step, so the ID entry in triggerProps then
            // writes images under the new ID.
            if (ce.Member.DisplayName.Equals("ID"))
            {
                if (ce.OldValue is string && ce.NewValue is string && ce.OldValue != ce.NewValue)
                {
                    this.ChangeImageFilenames(ce.OldValue as string, ce.NewValue as string);
                }
            }

            // A ChartImagesPath change also matches here, so images are regenerated into whichever
            // path stands after the prompts.
            if (this.triggerProps.Contains(ce.Member.DisplayName))
            {
                SetupDirectories(chart);
            }

			// Runs after the designer's own handling, on every path through this method that has a
			// member.
			base.OnComponentChanged(sender, ce);
		}

        /// <summary>
        /// Returns the active document's path joined with ChartImagesPath by a backslash, e.g.
        /// "C:\site" and "images" give "C:\site\images".
        /// </summary>
        private string GetPresentPath()
        {
            // Recomputes while dirtyPath is true or nothing is cached, and stores the result.
            if (this.dirtyPath || this.PresentImagePath == null)
            {
                UltraChart chart = (UltraChart)this.Component;

                string root = this.getActiveDocumentPath(chart);

                root = root + "\\" + chart.ChartImagesPath;

                this.PresentImagePath = root;
            }

            return this.PresentImagePath;
        }

		/// <summary>
        /// Queries the shell and returns the file name of the active document.
        /// </summary>
        /// <returns>The active document.</returns>
        private string getActiveDocumentPath(object obj)
        {
            // COM class id used to find the shell type whose service exposes the active document.
            Guid VSSID_SolutionEventsClass = new Guid("04a72314-32e9-48e2-9b87-a63603454f3e");

            // Get the type which represents the Visual Studio shell.
            Type SVsUISHellOpenDocumentType = Type.GetTypeFromCLSID(VSSID_SolutionEventsClass, false);

            // Declare a variable into which to return our path name.
            object pathName = null;

            // If the type can't be resolved, pathName stays null and the current directory is
            // returned.
            if (SVsUISHellOpenDocumentType != null)
            {
                // Get the shell's service provider.
                object srIServiceProvider = GetService(SVsUISHellOpenDocumentType);

                // Falls back to the chart's own site when the designer's service lookup returns
                // nothing.
                if (srIServiceProvider == null)
                {
                    WebControl webControl = null;
                    if (obj is UltraChart)
                        webControl = (UltraChart)obj;

                    if (webControl != null)
                        srIServiceProvider = webControl.Site.GetService(SVsUISHellOpenDocumentType);
                }

                // Both ActiveDocument and its Path are read through late-bound reflection, so no
                // compile-time reference to the shell types is needed.
                if (srIServiceProvider != null)
                {
                    // Retrieve the value of the ActiveDocument property of the service provider.
                    object activeDocument = SVsUISHellOpenDocumentType.InvokeMember("ActiveDocument", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, srIServiceProvider, new object[0]);

                    if (activeDocument != null)
                    {
                        // Retrieve the value of the Path property of the first result.
                        pathName = activeDocument.GetType().InvokeMember("Path", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, activeDocument, new object[0]);
                    }
                }
            }

            // Ensure that the return value is of the correct type.
            if (pathName is String && ((String)pathName).Length > 0)
            {
                // Only a non-empty string path is used.
                return (String)pathName;
            }
            else
            {
                // Any other result, including a missing shell or document, falls back to the
                // process working directory.
                return System.IO.Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Removes from the property grid each property whose name matches the ToString of an entry
        /// in the chart's component info list, then lets the base filter run.
        /// </summary>
        protected override void PostFilterProperties(System.Collections.IDictionary properties)
        {
            // Remove the UltraWebChart properties from the Intellisense properties
            // done to prevent casting problems when one accesses the property grid
            ArrayList at = (ArrayList)((IChartComponent)this.Component).GetComponentInfo();
            // A null list leaves all properties in place.
            if (at != null)
            {
                foreach (object obj in at)
                {
                    if (properties.Contains(obj.ToString()))
                    {
                        properties.Remove(obj.ToString());
                    }
                }
            }
            base.PostFilterProperties(properties);
        }

		/// <summary>
		/// Launches the Quick Design dialog
		/// </summary>
		/// <param name="o">The instance requesting the Quick Design dialog</param>
		/// <param name="e">Event Arguments</param>
		public void QuickDesign(object o, EventArgs e)
		{		
		    // Declared outside the try so the finally block can dispose it.
		    ChartDesignerDialogProxy qs = null;
            try
            {
                string dllName = "Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb";
                // The dialog is built through the constructor that takes the chart, this designer
                // and the resource string, in that order.
                Type[] constructorsArgumentTypes = new Type[] { typeof(UltraChart), typeof(ControlDesigner), typeof(string) };
                object[] constructorArguments = new object[] { this.Component as UltraChart, this, SR.GetString("KW_Chart") };
                qs = new ChartDesignerDialogProxy(dllName, constructorsArgumentTypes, constructorArguments);

                if (qs != null && !qs.Error)
                {
                    // Resolved by name at run time, so the call still works where the Windows
                    // Forms design assembly can't be found; in that case the dialog opens
                    // directly.
                    Type t = System.Type.GetType("System.Windows.Forms.Design.IUIService", false, false);

                    if (t != null)
                    {
                        object service = this.GetService(t);

                        if (service != null)
                        {
                            // Showing the dialog through the host's UI service lets the host own
                            // it; otherwise it is shown directly.
                            t.InvokeMember("ShowDialog", BindingFlags.InvokeMethod, null, service, new object[] { qs.Instance });
                        }
                        else
                        {
                            qs.ShowDialog();
                        }

                    }
                    else
                    {
                        qs.ShowDialog();
                        
                    }
                }
                else
                {
                    // Reports the proxy's load error through the resource message.
                    MessageBoxProxy.MessageBoxShow(String.Format(SR.GetString("Message_5959"), qs.Message), "");
                }
            }
            finally
            {
                // Disposed only after a successful load; a failed proxy is just dropped.
                if (qs != null && !qs.Error)
                {
                    qs.Dispose();
                }

                qs = null;
            }            
		}

		/// <summary>
		/// Shows the chart wizard dialog box
		/// </summary>
		/// <param name="outOfBox">Whether the wizard is shown for a newly created chart</param>
		internal void ShowChartWizard(bool outOfBox)
		{
            // A new proxy is loaded on every call, replacing any earlier one in ChartWiz.
            ChartWiz = new ChartWizardProxy("Pelvalio.WebUI.UltraChart.v6.3.Design, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb");
            if (ChartWiz != null && !ChartWiz.Error)
            {
                ChartWiz.ShowDialog((IChartComponent)this.Component, outOfBox);
                
            }
            else
            {
                // Load errors are reported only when the user asked for the wizard; the automatic
                // first-drop wizard fails silently.
                if (!outOfBox)
                { 
                    this.MessageBoxProxy.MessageBoxShow( String.Format(SR.GetString("Message_4949"), ChartWiz.Message) , "");
                }
            }        				
		}

		/// <summary>
		/// Event handler which launches the chart wizard
		/// </summary>
		/// <param name="o">Instance requesting the wizard</param>
		/// <param name="e">Event Arguments</param>
		public void VerbChartWiz(object o, EventArgs e)
		{
			// false marks this as a user-invoked wizard, so load errors are shown.
			this.ShowChartWizard(false);
		}

		#endregion

		#region Verbs

		/// <summary>
		/// Builds a fresh collection on each read: the base verbs, then wizard, quick design, image
		/// re-creation and about, in that order.
		/// </summary>
		public override System.ComponentModel.Design.DesignerVerbCollection Verbs
		{
			get
			{								
                DesignerVerbCollection verbCollection = new DesignerVerbCollection();
                verbCollection.AddRange(base.Verbs);
                
				// Designer Verbs
				verbCollection.Add(new DesignerVerb(SR.GetString("Verb_ChartWizard") , new EventHandler(this.VerbChartWiz)));
				verbCollection.Add(new DesignerVerb(SR.GetString("Verb_QuickDesign"), new EventHandler(this.QuickDesign) ));

                // The integration helper is created once, the first time verbs are read, and is
                // used later by OnEnableIntellisenseClick.
                if (helper == null)
                {
                    System.Web.UI.Design.IWebFormReferenceManager referenceManager = this.GetService(typeof(System.Web.UI.Design.IWebFormReferenceManager)) as System.Web.UI.Design.IWebFormReferenceManager;
                    
                    helper = new DesignHelperProxy("Pelvalio.WebUI.Design.v6.3, Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb", 
                        "Infragistics.WebUI.Design.DesignerHelper", "GetIntegrationHelper",
                        new Type[] { typeof(System.Web.UI.Design.ControlDesigner), typeof(System.Web.UI.Design.IWebFormReferenceManager) }, 
                        new object[] { this, referenceManager });
                }                

				// Lets the user regenerate image files on demand through ReCreateImages.
				verbCollection.Add(new DesignerVerb(SR.GetString("Verb_ImageCreate"), new EventHandler(ReCreateImages)));

                verbCollection.Add(new DesignerVerb(SR.GetString("SR_ABOUT"), new EventHandler(ShowAboutBox)));

                return verbCollection;
			}
		}

        /// <summary>
        /// Opens the about dialog only when the component implements the licensed-component
        /// interface, and disposes it after it closes.
        /// </summary>
        private void ShowAboutBox(object sender, EventArgs e)
        {
            IUltraLicensedComponent ulc = this.Component as IUltraLicensedComponent;

            if (ulc != null)
            {
                AboutDialog ab = new AboutDialog(ulc);
                ab.ShowDialog();
                ab.Dispose();
            }
        }

        /// <summary>
        /// Toggles the sender verb's check mark and adds or removes the XML namespace tag to match
        /// the new state. A helper that is missing or failed to load produces a message instead.
        /// </summary>
        public void OnEnableIntellisenseClick(object sender, EventArgs e)
        {
            if (helper != null && !helper.Error)
            {
                // Cast to DesignerVerb instead of MenuItem, which doesn't work in Visual Studio
                DesignerVerb designerVerb = null;

                if ((designerVerb = sender as DesignerVerb) != null)
                {
                    // The check mark flips first, so Checked now holds the state the user asked
                    // for.
                    designerVerb.Checked = !designerVerb.Checked;

                    if ( designerVerb.Checked )
                    {
                        helper.AddXMLNSTag();
                    }
                    else
                    {
                        helper.RemoveXMLNSTag();
                    }
                }
            }
            else
            {
                MessageBoxProxy.MessageBoxShow(String.Format(SR.GetString("Message_6060"), helper.Message), "");
            }
        }

		/// <summary>
		/// Regenerates the scroll-bar images, first offering to create the images folder if it is
		/// missing.
		/// </summary>
		public void ReCreateImages(object o, EventArgs e)
		{		   
			UltraChart chart = (UltraChart)this.Component;
            string root = this.getActiveDocumentPath(chart);

			// This path is joined with a forward slash, while GetPresentPath, which
			// CreateImagesPath uses, joins with a backslash.
			root = root + "/" + chart.ChartImagesPath;
			if (!Directory.Exists(root))
			{
				// Declining stops here without writing any images.
				bool newFolder = this.MessageBoxProxy.MessageBoxYesNo(SR.GetString("SR_2040"),  SR.GetString("SR_2039"));
				if (newFolder)
				{
					this.CreateImagesPath();
				}
				else
				{
					return;
				}
			}
			// Recreates the folder if needed and rewrites the images from the current chart
			// settings.
			this.SetupDirectories(chart);			
		}

		#endregion

		#region Designer Action Lists

		/// <summary>
		/// Built once and cached: the chart's own action list comes first, then every base action
		/// list is appended.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get 
			{
			    if (this._ActionLists == null)
			    {
                    // This list needs to contain all the previous ActionLists so they can still appear when 
                    // this ActionList is added. If this is not done, then all the built in ActionList items 
                    // for a data bound control will no longer be accessible.
                    this._ActionLists = new DesignerActionListCollection(new DesignerActionList[] 
					{
						new UltraChartDesignerActionList(this.Component)					                            					
					});

                    // Base lists are copied into the cache only on first access.
                    foreach (DesignerActionList actionList in base.ActionLists)
                        this._ActionLists.Add(actionList);
			    }

                return this._ActionLists;
			}
		}

        /// <summary>
        /// Returning false tells the data-bound base designer to leave out its data source picker
        /// action list.
        /// </summary>
        protected override bool UseDataSourcePickerActionList
        {
            get { return false; }        }

		#endregion

		#endregion

	}
}
