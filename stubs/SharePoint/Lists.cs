// Stand-in for the proxy of SharePoint's Lists web service (Lists.asmx), holding only what
// generated web forms call to fill a list control. GetListItems answers in the web service's
// listitems layout: an rs:data element holding one z:row per item, with an "ows_" attribute per
// field. The items come from App_Data/SharePointLists.xml (Microsoft.SharePoint.SharePointListsFile);
// the service URL and credentials are kept but not used.
using System.Net;
using System.Xml;
using Microsoft.SharePoint;

namespace SharePointLists
{
	public class Lists
	{
		private const string RowsetNamespace = "urn:schemas-microsoft-com:rowset";
		private const string RowNamespace = "#RowsetSchema";

		public string Url { get; set; }

		public ICredentials Credentials { get; set; }

		/// <summary>
		/// Every item of the named list; the view, query, field, row limit, option and web
		/// arguments are not applied (the generated forms pass none).
		/// </summary>
		public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions, string webID)
		{
			var document = new XmlDocument();
			XmlElement listItems = document.CreateElement("listitems", "http://schemas.microsoft.com/sharepoint/soap/");
			listItems.SetAttribute("xmlns:rs", RowsetNamespace);
			listItems.SetAttribute("xmlns:z", RowNamespace);
			document.AppendChild(listItems);

			XmlElement data = document.CreateElement("rs", "data", RowsetNamespace);
			listItems.AppendChild(data);
			foreach (XmlAttributeCollection fields in SharePointListsFile.GetRows(listName))
			{
				XmlElement row = document.CreateElement("z", "row", RowNamespace);
				foreach (XmlAttribute field in fields)
				{
					row.SetAttribute("ows_" + field.Name, field.Value);
				}
				data.AppendChild(row);
			}
			data.SetAttribute("ItemCount", data.ChildNodes.Count.ToString());
			return listItems;
		}
	}
}
