// Stand-in for the lists of a SharePoint site, which no server here can hold: they are read from
// the site's App_Data/SharePointLists.xml, one <list name="..."> element per list, one <row>
// element per item, one attribute per field (see that file). The site's URL plays no part: lists
// are chosen by name only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;

namespace Microsoft.SharePoint
{
	internal static class SharePointListsFile
	{
		/// <summary>
		/// The items of the named list, each as its field names and values in file order.
		/// </summary>
		public static List<XmlAttributeCollection> GetRows(string listName)
		{
			string path = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "SharePointLists.xml");
			var document = new XmlDocument();
			document.Load(path);

			foreach (XmlElement list in document.DocumentElement.SelectNodes("list"))
			{
				if (list.GetAttribute("name") == listName)
				{
					var rows = new List<XmlAttributeCollection>();
					foreach (XmlElement row in list.SelectNodes("row"))
					{
						rows.Add(row.Attributes);
					}
					return rows;
				}
			}
			throw new ArgumentException("List '" + listName + "' does not exist in " + path + ".");
		}
	}
}
