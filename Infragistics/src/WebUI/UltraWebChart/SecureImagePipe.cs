/*
 * Serves chart images kept in session state back to the browser on a request of its own. The
 * ChartID query value names the session entry, and the KxRx value must match the key stored under
 * that name plus "_SECU_KEY" before the content is sent. Ids ending in "MS" are written as stored
 * SVG bytes, or as a small "Access Denied!" SVG when the check fails. Other ids are read as a
 * Bitmap and encoded in the configured format, with a shared error bitmap as the fallback. In
 * design mode Render writes only a placeholder table.
 */
using System;
using System.ComponentModel;
using Infragistics.UltraChart.Resources;
using System.Drawing.Imaging;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Xml;
using Infragistics.UltraChart.Shared.Styles;

namespace Infragistics.WebUI.UltraWebChart
{
	/// <summary>
	/// Control that provides support for Infragistics security module when using the DeferredSecureStreaming property of a Chart control.
	/// </summary>
	[
	ToolboxBitmap(typeof(SecureImagePipe)),
	LocalizedDescription("LD_SecureImagePipe"),
    Designer(typeof(SecureImageDesigner))
	]
	public class SecureImagePipe : System.Web.UI.Control
	{
        /// <summary>
        /// The ImageType setter and ResetImageType keep this in step with supportedImageType;
        /// StreamTheImage encodes with this value.
        /// </summary>
        private ImageFormat imgType = ImageFormat.Png;
        private SupportedImageType supportedImageType = SupportedImageType.Png;

        /// <summary>
        /// Static, so every instance shares one 100 by 100 error bitmap, which CreateErrorImage
        /// draws once.
        /// </summary>
        static Bitmap ErrorImage = new Bitmap(100, 100);
        /// <summary>
        /// Set after the first drawing so that later constructors skip redrawing the shared bitmap.
        /// </summary>
        static bool ImageCreated = false;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SecureImagePipe()
        {
            CreateErrorImage();
        }

        /// <summary>
        /// Paints the shared bitmap with a white background, a 3-pixel red border and a red
        /// diagonal cross, then draws two resource strings in 14-point Arial at y 25 and y 50.
        /// </summary>
        private static void CreateErrorImage()
        {
            if (!ImageCreated)
            {
                Graphics g = Graphics.FromImage(ErrorImage);
                Pen errorPen = new Pen(Color.Red, 3);

                g.FillRectangle(new SolidBrush(Color.White), 0, 0, 99, 99);
                g.DrawRectangle(errorPen, 1, 1, 97, 97);
                g.DrawLine(errorPen, 0, 0, 100, 100);
                g.DrawLine(errorPen, 100, 0, 0, 100);
                Font font = new Font("Arial", 14);
                Brush brush = new SolidBrush(Color.DarkMagenta);
                
                // SR.GetString looks each name up through its resource manager with no explicit
                // culture, so the text follows the current UI culture.
                g.DrawString(SR.GetString("SR_MISSING_IMG_MSG_LINE_1"), font, brush, 10, 25);
                g.DrawString(SR.GetString("SR_MISSING_IMG_MSG_LINE_2"), font, brush, 10, 50);
                
                // Disposes only the Graphics; the bitmap stays alive because it is reused for
                // every failed request.
                g.Dispose();
                ImageCreated = true;
            }
        }

                
        /// <summary>
        /// Defaults to true, and ShouldSerializePragmaNoCache persists only a false value.
        /// </summary>
        private bool pragmaNoCache = true;

       
        /// <summary>
        /// Returns true only when the session value matches: a string must equal givenKey, and a
        /// string array must contain it. Null or any other type fails. For example, a session array
        /// of "k1" and "k2" with KxRx "k2" returns true.
        /// </summary>
        private bool CheckKey(string givenKey, object fromSession)
        {
            if (fromSession == null)
                return false;
            if (fromSession is string)
                return object.Equals(givenKey, fromSession);	// if run in a webfarm, key may be string.
            string[] fromSessionA = fromSession as string[];
            if (fromSessionA != null)
            {
                foreach (string element in fromSessionA)
                {
                    if (element == givenKey)
                        return true;	// Ok to return stuff.
                }
            }
            return false;	// Not ok to render stuff. Render error instead
        }
        /// <summary>
        /// Method that renders the image or design time html
        /// </summary>
        /// <param name="output">The HtmlTextWriter object that proivdes the rendering stream.</param>
        protected override void Render ( HtmlTextWriter output )
        {
            if (IsDesignMode())
            {
                // The placeholder shows the current format, for example image/png with the default
                // setting.
                output.WriteLine("<table cellspacing=5 border=1><tr><td bgcolor=yellow><b>" +
                    "Infragistics SecureImagePipe<sup>TM</sup></b>&nbsp;&nbsp;(image/" + this.imgType.ToString().ToLower() + ") </td></tr></table>");
            }
            else
            {
                // This code is connected to the WebChart
                //
                object retVal;
                string imgId = Context.Request.QueryString["ChartID"];
                string givenKey = Context.Request.QueryString["KxRx"];
                // Clears anything the page has already buffered so that only the image bytes reach
                // the client.
                Context.Response.Clear();
                if ( this.PragmaNoCache )
                    Context.Response.AddHeader("pragma", "no-cache");
                bool bHasAnything = false;
                // Ids ending in "MS" take the SVG path, which ends the response itself and returns
                // before the bitmap path runs.
                if (imgId !=null && imgId.EndsWith("MS"))
                {
                    Context.Response.ContentType = "image/svg+xml";
                    // The session entry for these ids must be a MemoryStream, because a value of
                    // another type makes this cast throw.
                    MemoryStream accuMem = ((MemoryStream)Context.Session[imgId]);
                    byte[] accumulated;
                    if ( accuMem != null &&
                        CheckKey(givenKey, Context.Session[imgId + "_SECU_KEY"]))
                    {
                        accumulated = accuMem.ToArray();
                        Context.Response.OutputStream.Write(accumulated,0, accumulated.Length);
                    }
                    else
                    {
                        
                        // Builds the replacement SVG in memory as a 50 by 50 document with one
                        // text element, then copies its bytes to the output.
                        accuMem = new MemoryStream();
                        XmlTextWriter xtw = new XmlTextWriter(accuMem, System.Text.Encoding.ASCII);
                        xtw.Formatting = Formatting.Indented;
                        xtw.WriteStartDocument();
                        xtw.WriteStartElement("svg");
                        xtw.WriteAttributeString("width", "50");
                        xtw.WriteAttributeString("height", "50");
                        xtw.WriteStartElement("text");
                        xtw.WriteAttributeString("x", "5");
                        xtw.WriteAttributeString("y", "25");
                        xtw.WriteString("Access Denied!");
                        xtw.WriteEndElement();
                        xtw.WriteEndElement();
                        xtw.WriteEndDocument();
                        xtw.Flush();
                        // Closing the writer also closes accuMem, but MemoryStream.ToArray still
                        // returns the written bytes after a close.
                        xtw.Close();
                        accumulated = accuMem.ToArray();
                        Context.Response.OutputStream.Write(accumulated,0, accumulated.Length);
                    }
                    // Response.End stops the rest of page processing once the SVG has been
                    // written.
                    Context.Response.End();
                    return;
                }
                else 
                    retVal = Context.Session[imgId];
                
                if (retVal != null && 
                    CheckKey( givenKey, Context.Session[imgId + "_SECU_KEY"])
                    )
                {
                    // The stored object must be a Bitmap, because any other type makes this cast
                    // throw.
                    Bitmap bmp = (Bitmap)retVal;
                    StreamTheImage(bmp);
                    bHasAnything = true;
                }

                // A missing session entry and a failed key check end up here alike, and both get
                // the shared error bitmap.
                if (!bHasAnything)
                {
                    StreamTheImage(ErrorImage);
                }

                // After the image bytes, the response is flushed and ended so that no page markup
                // follows them.
                Context.Response.Write("\r\n");
                Context.Response.Flush();
                Context.Response.End();
            }
        }
        
        private void StreamTheImage(Bitmap bmp)
        {
            // ImageFormat.ToString gives names such as "Png" or "Jpeg" for the built-in formats,
            // so the content type becomes image/png or image/jpeg.
            Context.Response.ContentType = "image/" + imgType.ToString().ToLower();

            Stream stream;

            /*
             * Need to do this to remove header info for the standard
             * image types supported by .NET, but not supported by Flash
             * and maybe other platforms, i.e. PNG, TIFF and Bitmap
             */
            if (imgType == ImageFormat.Png ||
                imgType == ImageFormat.Tiff ||
                imgType == ImageFormat.Bmp)
            {
                // PNG, TIFF and BMP are encoded into this buffer and copied afterwards; JPEG is
                // written straight to the response stream.
                stream = new MemoryStream();
            }
            else
            {
                stream = Context.Response.OutputStream;
            }

            bmp.Save(stream, this.imgType);

            if (stream is MemoryStream)
            {
                byte[] buf = ((MemoryStream)stream).ToArray();

                Context.Response.OutputStream.Write(buf, 0, buf.Length);
            }
        }

        /// <summary>
        /// Determines the image format that will be used by the control.
        /// </summary>
        [NotifyParentProperty(true)]
        [LocalizedCategory("Web_SR_0")]
        [LocalizedDescription("LD_1")]
        public SupportedImageType ImageType
        {
            get
            {
                return supportedImageType;
            }
            set
            {
                // The enum value is stored before the switch, so it changes even when no case
                // matches.
                supportedImageType = value;

                switch (supportedImageType)
                {
                    case SupportedImageType.Jpeg:
                        this.imgType = ImageFormat.Jpeg;
                        break;
                    case SupportedImageType.Bmp:
                        this.imgType = ImageFormat.Bmp;
                        break;
                    case SupportedImageType.Png:
                        this.imgType = ImageFormat.Png;
                        break;
                    case SupportedImageType.Tiff:
                        this.imgType = ImageFormat.Tiff;
                        break;
                    // A value with no case keeps the previous ImageFormat while supportedImageType
                    // holds the new value.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Returns true if non default value exists else false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeImageType()
        {
            // Png is the default, so only other values are persisted.
            return supportedImageType != SupportedImageType.Png;
        }
        /// <summary>
        /// Resets the property to it's default value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetImageType()
        {
            // Sets both fields directly instead of going through the setter, with the same result
            // as assigning Png.
            supportedImageType = SupportedImageType.Png;
            imgType = ImageFormat.Png;
        }

        /// <summary>
        /// Sets whether or not the response should be cached. Sets the "pragma" http response header property to "no-cache". Default is true.
        /// </summary>
        [
		LocalizedDescription("LD_2"),
		LocalizedCategory("Web_SR_0")
		]
		public bool PragmaNoCache
		{
			get
			{
				return pragmaNoCache;
			}
			set
			{
				pragmaNoCache = value;
			}
		}
		/// <summary>
        /// Returns true if non default value exists else false.
		/// </summary>
		protected bool ShouldSerializePragmaNoCache()
		{
			return pragmaNoCache != true;
		}

        /// <summary>
        /// Overridden only to attach a category; get and set pass straight through to the base.
        /// </summary>
        [LocalizedCategory("Web_SR_0")]
        public override string ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
            }
        }

        private bool IsDesignMode()
        {
            // A control without a site counts as not in design mode.
            return Site != null && Site.DesignMode;
        }

        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public override bool EnableViewState
        {
            get
            {
                // Always false. Only the getter is overridden, so assignments still reach the base
                // setter, but reads ignore them.
                return false;
            }
        }

        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public override bool Visible
        {
            get
            {
                // Same pattern as EnableViewState: reads always return true whatever was assigned.
                return true;
            }
        }
	}
}
