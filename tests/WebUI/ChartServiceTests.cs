/*
 * Draws a chart in two requests. A form post of a DataSet's XML to chartrender.aspx returns a page
 * whose image tag carries a DISP value, and a GET of ChartRender.aspx with that value must return
 * PNG bytes.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace Selnotec.Tests.WebUI {
	[TestFixture]
	public class ChartServiceTests {
		[Test]
		public void PostedDataIsDrawnAndStreamedBackAsPng() {
			var site = new WebSite(config => config);
			try {
				var data = new DataSet("REPORT");
				DataTable table = data.Tables.Add("STATS");
				table.Columns.Add("PROCESS", typeof(string));
				table.Columns.Add("REQUESTS", typeof(int));
				table.Rows.Add("Expenses", 12);
				table.Rows.Add("Holidays", 5);
				table.Rows.Add("Purchases", 8);
				var xml = new StringWriter();
				// The schema is written along with the rows, so the column types travel with the
				// data.
				data.WriteXml(xml, XmlWriteMode.WriteSchema);

				WebSite.Response page = site.Post("chartrender.aspx", new Dictionary<string, string> {
					{ "DATA", xml.ToString() }, { "CHART_TITLE", "Requests" }, { "DATA_COLUMN_INDEX", "1" },
					{ "TEMPLATE_PATH", @"\templates\reports\Charts\Pie.xml" } });
				Match image = Regex.Match(page.Text, "<img id=\"chart\" name=\"chart\" src=\"ChartRender.aspx\\?DISP=([^\"]+)\">");
				Assert.That(image.Success, page.Text);

				WebSite.Response png = site.Get("ChartRender.aspx", "DISP=" + image.Groups[1].Value);
				Assert.That(png.ContentType, Does.StartWith("image/png"), png.Text);
				// Both the content type and the first eight bytes of the body are checked, so an
				// error page labelled as an image still fails.
				Assert.That(png.Body.Take(8), Is.EqualTo(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }));
			}
			finally {
				site.Delete();
			}
		}
	}
}
