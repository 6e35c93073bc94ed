// Stand-in for the vendor's web chart control (Infragistics UltraWebChart), which cannot be had
// here. It holds only the members the chart page (Selnotec.Web.UI.Charting) calls and is a plain
// renderer: SaveTo writes an image of the chart's size with its background and top title; it
// draws no series, so ChartDrawItem is never raised. Templates address it with the tag prefix "igchart".
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Events;
using Infragistics.UltraChart.Shared.Styles;

[assembly: TagPrefix("Infragistics.WebUI.UltraWebChart", "igchart")]

namespace Infragistics.WebUI.UltraWebChart
{
	/// <summary>
	/// Chart control bound to a data source and saved as an image.
	/// </summary>
	public class UltraChart : DataBoundControl
	{
		private const int DefaultWidth = 400;
		private const int DefaultHeight = 300;

		public ColorAppearance ColorModel { get; } = new ColorAppearance();

		public TitleAppearance TitleTop { get; } = new TitleAppearance();

		public ChartType ChartType { get; set; }

		public PieChartAppearance PieChart { get; } = new PieChartAppearance();

		public PieChartAppearance PieChart3D { get; } = new PieChartAppearance();

		public event ChartDrawItemEventHandler ChartDrawItem;

		/// <summary>
		/// Writes the chart to a file in the given format, at the control's width and height in
		/// pixels (400 x 300 when unset): its background colour (white when unset) and its top
		/// title, centred.
		/// </summary>
		public void SaveTo(string path, ImageFormat format)
		{
			int width = this.Width.IsEmpty ? DefaultWidth : (int)this.Width.Value;
			int height = this.Height.IsEmpty ? DefaultHeight : (int)this.Height.Value;
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(this.BackColor.IsEmpty ? Color.White : this.BackColor);
					if (!string.IsNullOrEmpty(this.TitleTop.Text))
					{
						using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
						using (StringFormat centred = new StringFormat { Alignment = StringAlignment.Center })
						{
							graphics.DrawString(this.TitleTop.Text, font, Brushes.Black, new RectangleF(0, 0, width, height), centred);
						}
					}
				}
				using (var file = new System.IO.FileStream(path, System.IO.FileMode.Create)) bitmap.Save(file, format);
			}
		}
	}
}

namespace Infragistics.WebUI
{
	/// <summary>
	/// Which part of a template's properties is applied.
	/// </summary>
	public enum PresetType
	{
		Behavior,
		Preset,
		Appearance,
		Default
	}
}

namespace Infragistics.UltraChart.Shared.Styles
{
	/// <summary>
	/// Kind of chart. ColumnChart is the default.
	/// </summary>
	public enum ChartType
	{
		ColumnChart,
		PieChart,
		PieChart3D
	}

	/// <summary>
	/// How the chart picks its colours.
	/// </summary>
	public enum ColorModels
	{
		CustomSkin
	}
}

namespace Infragistics.UltraChart.Resources.Appearance
{
	using System.Collections.Generic;
	using Infragistics.UltraChart.Shared.Styles;

	/// <summary>
	/// Fill of a drawn chart item.
	/// </summary>
	public class PaintElement
	{
		public Color Fill { get; set; }
	}

	/// <summary>
	/// Colour model of the chart and its skin.
	/// </summary>
	public class ColorAppearance
	{
		public ColorModels ModelStyle { get; set; }

		public SkinAppearance Skin { get; } = new SkinAppearance();
	}

	/// <summary>
	/// The paint elements a custom skin cycles through.
	/// </summary>
	public class SkinAppearance
	{
		public List<PaintElement> PEs { get; } = new List<PaintElement>();
	}

	public class TitleAppearance
	{
		public string Text { get; set; }
	}

	/// <summary>
	/// Pie settings: the data column that gives the slices, and the percentage at or below which
	/// slices go into the "others" category.
	/// </summary>
	public class PieChartAppearance
	{
		public int ColumnIndex { get; set; }

		public double OthersCategoryPercent { get; set; }
	}
}

namespace Infragistics.UltraChart.Shared.Events
{
	using Infragistics.UltraChart.Resources.Appearance;

	public delegate void ChartDrawItemEventHandler(object sender, ChartDrawItemEventArgs e);

	/// <summary>
	/// Raised for each item drawn, so its paint can be changed.
	/// </summary>
	public class ChartDrawItemEventArgs : EventArgs
	{
		public Primitive Primitive { get; internal set; }
	}

	/// <summary>
	/// A drawn item: the data value it shows and its paint.
	/// </summary>
	public class Primitive
	{
		public object Value { get; set; }

		public PaintElement PE { get; set; }
	}
}
