using System.Resources;
using System.Globalization;
using System.Drawing;

namespace Infragistics.UltraChart.Resources
{
	/// <summary>
	/// Summary description for StringResources.
	/// </summary>
	internal sealed class SR
	{
		/// <summary>
		/// Single shared instance, created on first use by GetLoader.
		/// </summary>
		static SR loader;
		System.Resources.ResourceManager resources;

		SR() 
		{
			string resourceName="Infragistics.WebUI.UltraWebChart.ChartCore.Strings";
			resources = new ResourceManager(resourceName, this.GetType().Assembly);
		}

		/// <summary>
		/// Double-checked creation so only one ResourceManager is built even when several threads
		/// ask at once; the second null test inside the lock stops a thread that waited from
		/// building another.
		/// </summary>
		static SR GetLoader()
		{
			if (loader == null)
			{
				lock (typeof(SR))
				{
					if (loader == null)
						loader  = new SR();
				}
			}
			return loader;
		}

		/// <summary>
		/// Gets the String resource.
		/// </summary>
		/// <param name="name">The name of the string resource.</param>
		/// <returns></returns>
		public static string GetString(string name)
		{
			return GetString(null, name, null);
		}

		/// <summary>
		/// Gets the string resource.
		/// </summary>
		/// <param name="name">The name of the string resource.</param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static string GetString(string name, params object[] args)
		{
			return GetString(null, name, args);
		}

		/// <summary>
		/// Gets the string resource.
		/// </summary>
		/// <param name="culture">A CultureInfo specifying the language of the resource.</param>
		/// <param name="name">The name of the string resource.</param>
		/// <returns></returns>
		public static string GetString(CultureInfo culture, string name)
		{
			return GetString(culture, name, null);
		}

		/// <summary>
		/// Gets the string resource.
		/// </summary>
		/// <param name="culture"></param>
		/// <param name="name">The name of the string resource.</param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static string GetString(CultureInfo culture, string name, params object[] args)
		{
			SR sys = GetLoader();
			if (sys == null)
				return null;
			// A null culture lets the ResourceManager pick the current UI culture. A name with no
			// resource yields null.
			string res = sys.resources.GetString(name, culture);
			// Formatting runs only when arguments are given, so text holding literal braces passes
			// through unchanged when called without args.
			if (args!=null && args.Length > 0)
				res = string.Format(res, args);
			return res;
		}

        public static System.Drawing.Bitmap GetBitmap(string name)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            // The cast throws if the named resource exists but is not a Bitmap; a missing name
            // gives null.
            Bitmap res = (Bitmap) sys.resources.GetObject(name);
            return res;
        }

    }
}
