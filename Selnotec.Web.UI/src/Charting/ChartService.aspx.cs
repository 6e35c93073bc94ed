/*
 * Renders chart images from posted XML data and serves the saved images back. A request without
 * DISP loads up to three templates from the application data folder and applies them in the order
 * master, typed master, chart. It then binds the data, applies pie-only preferences and saves a
 * PNG under a GUID name. The reply is an HTML page whose img points to ChartRender.aspx with DISP
 * set to that name, and a request with DISP streams the saved file. Settings come from request
 * parameters first, then template extended features, then appSettings.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Drawing.Imaging;
using System.Web.Configuration;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Shared.Events;
using ChartAppearanceType = Infragistics.UltraChart.Shared.Styles.ChartType;

namespace Selnotec.Web.UI.Charting
{
	public class ChartService : System.Web.UI.Page
	{
		private const int DownloadBufferSize = 2048;
		private const string ImagesPath = "\\files\\charts\\images\\";
		/// <summary>
		/// Index into the skin's paint elements of the next fill to hand out; it wraps back to 0 at
		/// the end of the list.
		/// </summary>
		private int boundIndex;
		private Infragistics.WebUI.UltraWebChart.UltraChart chart;
		/// <summary>
		/// Fills already handed out during this request, in order; only the last one is compared
		/// against.
		/// </summary>
		private ArrayList peBound;

		private string ApplicationDataPath
		{
			get
			{
				// When unset, ~/App_Data is used; a value starting with "/" is mapped as a virtual
				// path, and any other value is taken as a physical path.
				string path = WebConfigurationManager.AppSettings.Get("ApplicationDataPath");
				if (string.IsNullOrEmpty(path))
					return Server.MapPath("~/App_Data");
				if (!path.StartsWith("/"))
					return path;
				return Server.MapPath(path);
			}
		}

		private string ImageFilePath
		{
			get
			{
				// The folder is created on first access, so callers can list or write into it
				// straight away.
				if (!Directory.Exists(this.ApplicationDataPath + "\\files\\charts\\images\\"))
					Directory.CreateDirectory(this.ApplicationDataPath + "\\files\\charts\\images\\");
				return this.ApplicationDataPath + "\\files\\charts\\images\\";
			}
		}

		private bool AvoidColorCollision
		{
			get
			{
				// Unset means true; a value that bool.TryParse rejects leaves output false and
				// turns the feature off.
				bool output;
				string value = GetFeatureValue("ChartServiceAvoidColorCollision");
				if (!string.IsNullOrEmpty(value))
					bool.TryParse(value, out output);
				else
					output = true;
				return output;
			}
		}

		private int DeleteTemporaryFilesOlderThan
		{
			get
			{
				// Age in minutes, default 120; a non-numeric value makes Convert.ToInt32 throw.
				string value = GetFeatureValue("ChartServiceDeleteTemporaryFilesOlderThan");
				if (string.IsNullOrEmpty(value))
					return 120;
				return Convert.ToInt32(value);
			}
		}

		private int CheckTemporaryFolderSize
		{
			get
			{
				// File count in the image folder above which cleanup runs; default 200.
				string value = GetFeatureValue("ChartServiceCheckTemporaryFolderSize");
				if (string.IsNullOrEmpty(value))
					return 200;
				return Convert.ToInt32(value);
			}
		}

		private Infragistics.WebUI.UltraWebChart.UltraChart Chart
		{
			get
			{
				return this.chart ?? (this.chart = new Infragistics.WebUI.UltraWebChart.UltraChart());
			}
		}

		private int MaxSliceInPie
		{
			get
			{
				// Default 5; an unparseable value leaves 0, which ApplyServicePreferences treats
				// as off.
				int output;
				string value = GetFeatureValue("ChartServiceMaxSliceInPie");
				if (!string.IsNullOrEmpty(value))
					int.TryParse(value, out output);
				else
					output = 5;
				return output;
			}
		}

		private XmlDocument MasterTemplate { get; set; }

		private XmlDocument TypedMasterTemplate { get; set; }

		private XmlDocument ChartTemplate { get; set; }

		private PaintElement NextSkinPaintElement
		{
			get
			{
				if (this.Chart.ColorModel.ModelStyle != ColorModels.CustomSkin || this.Chart.ColorModel.Skin == null || this.Chart.ColorModel.Skin.PEs.Count <= 0)
					return null;
				// With skin fills Red, Blue, Red: calls give Red, Blue, Red, then index 0 is Red
				// again after a Red, so index 1 (Blue) is used instead and the index moves on to
				// 2.
				PaintElement output = this.Chart.ColorModel.Skin.PEs[this.boundIndex];
				if (this.Chart.ColorModel.Skin.PEs.Count > 2 && this.PaintElementBound.Count > 0)
				{
					// This avoids giving two adjacent slices the same fill. When the candidate
					// repeats the last fill name, the next skin entry is taken once instead.
					// With only two entries, the colors simply alternate.
					if (((PaintElement)this.PaintElementBound[this.PaintElementBound.Count - 1]).Fill.Name.Equals(output.Fill.Name, StringComparison.OrdinalIgnoreCase))
					{
						this.boundIndex = (this.boundIndex + 1) % this.Chart.ColorModel.Skin.PEs.Count;
						output = this.Chart.ColorModel.Skin.PEs[this.boundIndex];
					}
				}
				this.boundIndex++;
				if (this.boundIndex == this.Chart.ColorModel.Skin.PEs.Count)
					this.boundIndex = 0;
				this.PaintElementBound.Add(output);
				return output;
			}
		}

		private ArrayList PaintElementBound
		{
			get
			{
				return this.peBound ?? (this.peBound = new ArrayList());
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.Request.Params.Get("DISP")))
			{
				DownloadImage(this.Request.Params.Get("DISP"));
				return;
			}
			string dataString = this.Request.Params.Get("DATA");
			string chartTitle = this.Request.Params.Get("CHART_TITLE");
			string dataColumnIndex = this.Request.Params.Get("DATA_COLUMN_INDEX");
			string templateFullName = this.Request.Params.Get("TEMPLATE_PATH");
			string masterFullName = this.Request.Params.Get("TEMPLATE_PARENT1_PATH");
			string masterFullName2 = this.Request.Params.Get("TEMPLATE_PARENT2_PATH");
			// Cleanup runs before CreateChart loads any template, so its two settings come only
			// from request parameters or appSettings.
			this.RemoveTemporaryFiles();
			string imageFileName = this.CreateChart(dataString, masterFullName, masterFullName2, templateFullName, dataColumnIndex, chartTitle);
			this.Response.Write("<html>");
			this.Response.Write("<body>");
			// The image name is URL-encoded so it comes back intact in the DISP parameter.
			this.Response.Write("<img id=\"chart\" name=\"chart\" src=\"ChartRender.aspx?DISP=" + this.Server.UrlEncode(imageFileName) + "\">");
			this.Response.Write("</body>");
			this.Response.Write("</html>");
		}

		private void chart_ChartDrawItem(object sender, ChartDrawItemEventArgs e)
		{
			// Only primitives that carry a data value get a skin fill; the rest keep the fill they
			// were drawn with.
			if (e.Primitive.Value != null)
				e.Primitive.PE = this.NextSkinPaintElement;
		}

		private void RemoveTemporaryFiles()
		{
			DirectoryInfo dirInfo = new DirectoryInfo(this.ImageFilePath);
			FileInfo[] files = dirInfo.GetFiles();
			// Nothing is deleted until the folder holds more files than the threshold; past that,
			// only files older than the age limit go.
			if (files.Length <= this.CheckTemporaryFolderSize)
				return;
			foreach (FileInfo file in files)
			{
				// With the default of 120, a file last written 121 minutes ago is deleted and one
				// written 119 minutes ago is kept.
				if (DateTime.Compare(DateTime.UtcNow.AddMinutes(-this.DeleteTemporaryFilesOlderThan), file.LastWriteTimeUtc) > 0)
				{
					try
					{
						// A file that cannot be deleted is skipped and tried again on a later
						// request.
						file.Delete();
					}
					catch
					{
					}
				}
			}
		}

		private string CreateChart(string xmlData, string masterName, string masterName2, string templateName, string columnIndex, string chartTitle)
		{
			bool hasTemplate = false;
			if (string.IsNullOrEmpty(xmlData))
				throw new Exception("No data sent");
			DataTable dataTable = LoadDataTable(xmlData);
			this.MasterTemplate = this.LoadChartTemplate(masterName);
			this.TypedMasterTemplate = this.LoadChartTemplate(masterName2);
			this.ChartTemplate = this.LoadChartTemplate(templateName);
			// Each template is applied after the one before it, so settings in the chart template
			// are applied last.
			if (MasterTemplate != null)
			{
				Helper.ApplyTemplate(Chart, MasterTemplate, true);
				hasTemplate = true;
			}
			if (TypedMasterTemplate != null)
			{
				Helper.ApplyTemplate(Chart, TypedMasterTemplate, false);
				hasTemplate = true;
			}
			if (ChartTemplate != null)
			{
				Helper.ApplyTemplate(Chart, ChartTemplate, false);
				hasTemplate = true;
			}
			// At least one of the three templates must load, or the request fails.
			if (!hasTemplate)
				throw new Exception("No template sent");
			if (string.IsNullOrEmpty(columnIndex))
				columnIndex = "-1";
			this.Chart.TitleTop.Text = chartTitle;
			this.Chart.DataSource = dataTable;
			this.Chart.DataBind();
			// Preferences are applied after binding, and the draw handler they may add runs while
			// SaveTo renders the image.
			this.ApplyServicePreferences(dataTable, Convert.ToInt32(columnIndex));
			string imageFileName = Guid.NewGuid() + ".png";
			this.Chart.SaveTo(this.ImageFilePath + imageFileName, ImageFormat.Png);
			return imageFileName;
		}

		private void DownloadImage(string imageFileName)
		{
			// Path.GetFileName keeps only the last path part of DISP, so the file is looked up
			// directly in the image folder; FileMode.Open throws if it does not exist.
			FileStream iStream = new FileStream(this.ImageFilePath + Path.GetFileName(imageFileName), FileMode.Open);
			this.Response.Clear();
			this.Response.ContentType = "image/png";
			this.Response.AddHeader("Content-Disposition", "inline; filename=chart.png");
			byte[] buffer = new byte[DownloadBufferSize];
			int readBytes;
			while ((readBytes = iStream.Read(buffer, 0, DownloadBufferSize)) > 0)
			{
				this.Response.OutputStream.Write(buffer, 0, readBytes);
			}
			this.Response.OutputStream.Flush();
			iStream.Close();
			iStream.Dispose();
		}

		private void ApplyServicePreferences(DataTable dataTable, int columnIndex)
		{
			if (Chart.ChartType != ChartAppearanceType.PieChart && Chart.ChartType != ChartAppearanceType.PieChart3D)
				return;
			// Both pie appearances get the index, so it holds whichever pie type the templates
			// selected.
			this.Chart.PieChart.ColumnIndex = columnIndex;
			this.Chart.PieChart3D.ColumnIndex = columnIndex;
			// Fill rotation replaces the per-slice fills only when the color model is a custom
			// skin.
			if (this.Chart.ColorModel.ModelStyle == ColorModels.CustomSkin && this.AvoidColorCollision)
				this.Chart.ChartDrawItem += chart_ChartDrawItem;
			if (this.MaxSliceInPie > 0)
				this.ApplyMaxSliceInPie(dataTable);
		}

		private static DataTable LoadDataTable(string xmlData)
		{
			TextReader sReader = new StringReader(xmlData);
			DataSet dataSet = new DataSet();
			// The inline schema is read alone first: rows are read only into columns of plain types,
			// so the request cannot make the data set create objects of any other type.
			dataSet.ReadXmlSchema(new StringReader(xmlData));
			// Columns of type Object are rejected, apart from Guid, TimeSpan and byte[], before
			// any row is read.
			foreach (DataTable table in dataSet.Tables)
				foreach (DataColumn column in table.Columns)
					if (Type.GetTypeCode(column.DataType) == TypeCode.Object && column.DataType != typeof(Guid) && column.DataType != typeof(TimeSpan) && column.DataType != typeof(byte[]))
						throw new ArgumentException("Chart data column type not allowed: " + column.DataType);
			// Rows are read into the tables the schema already built, and any schema in the data
			// is ignored.
			dataSet.ReadXml(sReader, XmlReadMode.IgnoreSchema);
			// Only the first table is charted; if the schema defines none, the indexer throws.
			return dataSet.Tables[0];
		}

		private XmlDocument LoadChartTemplate(string templatePathFullName)
		{
			XmlDocument chartTemplate = null;
			if (!string.IsNullOrEmpty(templatePathFullName))
				chartTemplate = Helper.GetXmlDocument(this.Chart, this.ResolveApplicationDataFile(templatePathFullName));
			return chartTemplate;
		}

		private string ResolveApplicationDataFile(string relativeName)
		{
			string dataPath = this.ApplicationDataPath;
			// The trailing separator keeps a sibling folder such as App_Data2 from passing the
			// prefix check for App_Data.
			string basePath = Path.GetFullPath(dataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			// relativeName is appended with no separator, so template paths are expected to begin
			// with one. Backslashes are taken as separators wherever the system uses another.
			string fullPath = Path.GetFullPath((dataPath + relativeName).Replace('\\', Path.DirectorySeparatorChar));
			// With data path C:\App\App_Data, "\tpl\pie.xml" resolves inside it and is returned,
			// while "\..\web.config" resolves to C:\App\web.config and is rejected.
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Template path is outside the application data folder.");
			return fullPath;
		}

		private void ApplyMaxSliceInPie(DataTable dataTable)
		{
			const string expression = "SUM({0})";
			PieChartAppearance appearance = null;
			if (dataTable == null)
				return;
			// With the default of 5, a table of 6 rows is left alone and one of 7 or more is
			// processed.
			if (dataTable.Rows.Count <= this.MaxSliceInPie + 1)
				return;
			if (Chart.ChartType == Infragistics.UltraChart.Shared.Styles.ChartType.PieChart)
				appearance = Chart.PieChart;
			if (Chart.ChartType == Infragistics.UltraChart.Shared.Styles.ChartType.PieChart3D)
				appearance = Chart.PieChart3D;
			if (appearance != null && appearance.ColumnIndex == -1)
				return;
			string colName = "[" + dataTable.Columns[(appearance ?? this.Chart.PieChart).ColumnIndex].ColumnName + "]";
			// Sorting a copy leaves the table already bound to the chart untouched; row positions
			// below are in descending value order.
			var view = new DataView(dataTable) { Sort = colName + " DESC" };
			dataTable = view.ToTable();
			// SUM skips null cells; a zero total returns early, so the division below never
			// divides by zero.
			var total = Convert.ToDecimal(dataTable.Compute(string.Format(expression, colName), ""));
			if (total == 0)
				return;
			if (appearance == null)
				return;
			// Values 40, 20, 15, 10, 5, 4, 3, 3 give a total of 100; row 5 holds 4, so
			// OthersCategoryPercent becomes 4. A null cell counts as 0.
			var value = Convert.ToDecimal(dataTable.Rows[this.MaxSliceInPie].ItemArray.GetValue(appearance.ColumnIndex) == DBNull.Value ? 0 : Convert.ToDecimal(dataTable.Rows[this.MaxSliceInPie].ItemArray.GetValue(appearance.ColumnIndex))) / total * 100;
			appearance.OthersCategoryPercent = Convert.ToDouble(Math.Round(value, 2));
		}

		private string GetXmlSelnotecFeature(string name)
		{
			XmlNode node = null;
			if (ChartTemplate != null)
			{
				if (ChartTemplate.DocumentElement != null)
					node = ChartTemplate.DocumentElement["adv:ExtendedFeatures"];
				if ((node != null ? node[name] : null) != null && !string.IsNullOrEmpty(node[name].InnerText))
					return node[name].InnerText;
			}
			// The chart template is checked first, then the typed master, then the master; the
			// first non-empty value wins, and "" means none was found.
			if (TypedMasterTemplate != null)
			{
				if (TypedMasterTemplate.DocumentElement != null)
					node = TypedMasterTemplate.DocumentElement["adv:ExtendedFeatures"];
				if ((node != null ? node[name] : null) != null && !string.IsNullOrEmpty(node[name].InnerText))
					return node[name].InnerText;
			}
			if (MasterTemplate == null)
				return "";
			if (MasterTemplate.DocumentElement != null)
				node = MasterTemplate.DocumentElement["adv:ExtendedFeatures"];
			if ((node != null ? node[name] : null) != null && !string.IsNullOrEmpty(node[name].InnerText))
				return node[name].InnerText;
			return "";
		}

		private string GetFeatureValue(string name)
		{
			// A request parameter overrides a template feature, which overrides appSettings; the
			// result is null when appSettings also lacks the key.
			string value = this.Request.Params.Get(name);
			if (!string.IsNullOrEmpty(value))
				return value;
			value = GetXmlSelnotecFeature(name);
			if (!string.IsNullOrEmpty(value))
				return value;
			value = WebConfigurationManager.AppSettings.Get(name);
			return value;
		}
	}
}
