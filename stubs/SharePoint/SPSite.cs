// Stand-in for SharePoint's object model (SPSite, SPWeb, SPList and its items), holding only what
// generated web forms call to fill a list control: open the site's web, take a list by name and
// read its items as a DataTable. The items come from App_Data/SharePointLists.xml
// (SharePointListsFile); the site URL is not used.
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace Microsoft.SharePoint
{
	public class SPSite : IDisposable
	{
		/// <summary>The URL names the site only; every site reads the same lists file.</summary>
		public SPSite(string requestUrl)
		{
		}

		public SPWeb OpenWeb()
		{
			return new SPWeb();
		}

		public void Dispose()
		{
		}
	}

	public class SPWeb : IDisposable
	{
		public bool AllowUnsafeUpdates { get; set; }

		public SPListCollection Lists { get; } = new SPListCollection();

		public void Dispose()
		{
		}
	}

	public class SPListCollection
	{
		/// <summary>The list of that name; an ArgumentException when the file has none.</summary>
		public SPList this[string strListName]
		{
			get { return new SPList(strListName); }
		}
	}

	public class SPList
	{
		internal SPList(string name)
		{
			Items = new SPListItemCollection(SharePointListsFile.GetRows(name));
		}

		public SPListItemCollection Items { get; }
	}

	public class SPListItemCollection
	{
		private readonly List<XmlAttributeCollection> rows;

		internal SPListItemCollection(List<XmlAttributeCollection> listRows)
		{
			rows = listRows;
		}

		/// <summary>
		/// One row per item and one text column per field that any item has, in the order first met.
		/// </summary>
		public DataTable GetDataTable()
		{
			var table = new DataTable();
			foreach (XmlAttributeCollection fields in rows)
			{
				foreach (XmlAttribute field in fields)
				{
					if (!table.Columns.Contains(field.Name))
					{
						table.Columns.Add(field.Name, typeof(string));
					}
				}
			}
			foreach (XmlAttributeCollection fields in rows)
			{
				DataRow row = table.NewRow();
				foreach (XmlAttribute field in fields)
				{
					row[field.Name] = field.Value;
				}
				table.Rows.Add(row);
			}
			return table;
		}
	}
}
