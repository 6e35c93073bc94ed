/*
 * Works out which jQuery, jQuery UI and jQuery UI theme files a form page should load, and writes
 * those paths into meta tags in the page head. SetJQueryRuntimeMetaPath reads an opt-in tag, then
 * a list of version entries, and sends each entry to one of three resolvers. Each resolver maps a
 * version to a file under the controller's common folder. An unknown version, a file missing on
 * disk or a failed path lookup falls back to the newest bundled file.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml.XPath;
using System.Resources;
using Selnotec.Web.UI;
using HtmlAgilityPack;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessFormPages
    {
		#region Helper Methods for UpdateRuntimeMetaFormDoc
		/// <summary>
		/// Only "1.7.2" and "1.10.2" are recognised; any other string, including an empty one,
		/// selects 3.5.1.
		/// </summary>
		private static string GetJQueryApiPath(PageController pageController, string jQueryFileName)
		{
			string jQueryApiPath;

			switch (jQueryFileName)
			{
				case "1.7.2":
					jQueryApiPath = pageController.JsCommonFolderPath + "jquery-1.7.2.min.js";
					break;
				case "1.10.2":
					jQueryApiPath = pageController.JsCommonFolderPath + "jquery-1.10.2.min.js";
					break;
				default:
					jQueryApiPath = pageController.JsCommonFolderPath + "jquery-3.5.1.min.js";
					break;

			}

			// Looks up the physical file through Server.MapPath. A missing file or an
			// HttpException both fall back to 3.5.1, so every outcome is a path under
			// JsCommonFolderPath.
			try
			{
				if (!File.Exists(HttpContext.Current.Server.MapPath(jQueryApiPath)))
				{
					jQueryApiPath = pageController.JsCommonFolderPath + "jquery-3.5.1.min.js";
				}
			}
			catch (HttpException)
			{
				jQueryApiPath = pageController.JsCommonFolderPath + "jquery-3.5.1.min.js";
			}
			return jQueryApiPath;

		}
		/// <summary>
		/// Follows the same pattern for jQuery UI: "1.8.20" and "1.10.3" map to their own files,
		/// while any other version or a file missing on disk resolves to 1.12.1.
		/// </summary>
		private static string GetJQueryUiApiVersionPath(PageController pageController, string jQueryUiFileName)
		{
			string jQueryUiApiPath;
			switch (jQueryUiFileName)
			{
				case "1.8.20":
					jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.8.20.min.js";
					break;
				case "1.10.3":
					jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.10.3.min.js";
					break;
				default:
					jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.12.1.min.js";
					break;

			}

			try
			{
				if (!File.Exists(HttpContext.Current.Server.MapPath(jQueryUiApiPath)))
				{
					jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.12.1.min.js";
				}
			}
			catch (HttpException)
			{
				jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.12.1.min.js";
			}
			return jQueryUiApiPath;

		}

		/// <summary>
		/// Resolves the smoothness theme under CssCommonFolderPath. Version 1.8.20 uses the
		/// unminified jquery-ui.css, the others use jquery-ui.min.css, and unknown or missing files
		/// fall back to 1.12.1.
		/// </summary>
		private static string GetJQueryUiCssVersionPath(PageController pageController, string jQueryUiCssFileName)
		{
			string jQueryUiCssPath;
			switch (jQueryUiCssFileName)
			{
				case "1.8.20":
					jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.8.20/jquery-ui.css";
					break;
				case "1.10.3":
					jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.10.3/jquery-ui.min.css";
					break;
				default:
					jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.12.1/jquery-ui.min.css";
					break;

			}

			try
			{
				if (!File.Exists(HttpContext.Current.Server.MapPath(jQueryUiCssPath)))
				{
					jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.12.1/jquery-ui.min.css";
				}
			}
			catch (HttpException)
			{
				jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.12.1/jquery-ui.min.css";
			}
			return jQueryUiCssPath;			
		}

		private static void SetJQueryRuntimeMetaPath(PageController pageController, HtmlDocument doc)
		{
			// Do we need a jQuery reference ?
			HtmlNode jQueryNode = doc.DocumentNode.SelectSingleNode("//meta[@name='formWebReferencesIncludeJQuery']");
			// Only a content value of exactly "Y" opts in; a missing tag or any other value leaves
			// the document unchanged.
			if (jQueryNode == null || jQueryNode.Attributes["content"].Value != "Y")
			{
				return;
			}

			string jQueryApiPath = "";
			string jQueryUiApiPath = "";
			string jQueryUiCssPath = "";

			// Yes, we need a jQuery reference.  Which version of jQuery 
			HtmlNode jQueryVersionNode = doc.DocumentNode.SelectSingleNode("//meta[@name='formWebReferencesIncludeJQueryVersion']");
			// With no version tag, all three paths take the newest bundled files without checking
			// the disk.
			if (jQueryVersionNode == null)
			{
				jQueryApiPath = pageController.JsCommonFolderPath + "jquery-3.5.1.min.js";
				jQueryUiApiPath = pageController.JsCommonFolderPath + "jquery-ui-1.12.1.min.js";
				jQueryUiCssPath = pageController.CssCommonFolderPath + "smoothness/1.12.1/jquery-ui.min.css";
			}
			else
			{
				// The content is a semicolon-separated list such as
				// "jQuery:1.10.2;jQueryUI:1.10.3". Each prefix is cut off by its length (7, 9 or
				// 12), so "jQuery:1.10.2" passes "1.10.2". A kind missing from the list keeps an
				// empty path, which is still written below.
				string[] jQueryVersions = jQueryVersionNode.Attributes["content"].Value.Split(';');

				foreach (string jQueryVersion in jQueryVersions)
				{
					// "jQueryUI:" entries fail this test because their eighth character is "U",
					// not ":", so the order of the tests is harmless. Entries with no known prefix
					// are skipped.
					if (jQueryVersion.StartsWith("jQuery:"))
					{
						jQueryApiPath = GetJQueryApiPath(pageController, jQueryVersion.Substring(7));

					}
					else if (jQueryVersion.StartsWith("jQueryUI:"))
					{
						jQueryUiApiPath = GetJQueryUiApiVersionPath(pageController, jQueryVersion.Substring(9));

					}
					else if (jQueryVersion.StartsWith("jQueryUICss:"))
					{
						jQueryUiCssPath = GetJQueryUiCssVersionPath(pageController, jQueryVersion.Substring(12));

					}
				}

			}

			// We need to set runtime meta path to
			HtmlNode headNode = doc.DocumentNode.SelectSingleNode("//head");
			// If there is no head element, nothing is written, even though the paths were
			// resolved.
			if (headNode == null)
			{
				return;
			}

			// Each of the three tags is reused if found; otherwise it is created, named and
			// prepended to the head. Its content is then overwritten with the resolved path.
			HtmlNode pathMetaTag = headNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryApiPath']");
			if (pathMetaTag == null)
			{
				pathMetaTag = doc.CreateElement("meta");
				pathMetaTag.SetAttributeValue("name", "formWebReferencesJQueryApiPath");
				headNode.PrependChild(pathMetaTag);
			}
			pathMetaTag.SetAttributeValue("content", jQueryApiPath);

			pathMetaTag = headNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryUiApiPath']");
			if (pathMetaTag == null)
			{
				pathMetaTag = doc.CreateElement("meta");
				pathMetaTag.SetAttributeValue("name", "formWebReferencesJQueryUiApiPath");
				headNode.PrependChild(pathMetaTag);
			}
			pathMetaTag.SetAttributeValue("content", jQueryUiApiPath);

			pathMetaTag = headNode.SelectSingleNode("//meta[@name='formWebReferencesJQueryUiCssPath']");
			if (pathMetaTag == null)
			{
				pathMetaTag = doc.CreateElement("meta");
				pathMetaTag.SetAttributeValue("name", "formWebReferencesJQueryUiCssPath");
				headNode.PrependChild(pathMetaTag);
			}
			pathMetaTag.SetAttributeValue("content", jQueryUiCssPath);
		}
		#endregion
	}
}
