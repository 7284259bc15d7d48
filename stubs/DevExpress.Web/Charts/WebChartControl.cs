// Stand-in for the DevExpress chart types (DevExpress.XtraCharts) and the ASP.NET chart control
// (DevExpress.XtraCharts.Web.WebChartControl), written from the suite's caller (040 PivotItem).
// Plain: the chart holds its settings (view type, legend, palette, size, data source ID), saves and
// loads them as XML, raises its CustomCallback, and renders an empty box of its size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace DevExpress.XtraCharts
{
    public enum ViewType
    {
        Bar, StackedBar, FullStackedBar, SideBySideStackedBar, Point, Bubble, Line, StepLine, Spline,
        ScatterLine, Area, StackedArea, FullStackedArea, SplineArea, Pie, Doughnut, Funnel
    }

    public class SeriesBase
    {
        public ViewType View { get; private set; } = ViewType.Bar;

        public bool ShowInLegend { get; set; } = true;

        public void ChangeView(ViewType viewType)
        {
            View = viewType;
        }
    }

    public class SeriesViewTemplate : SeriesBase
    {
    }

    public class Series : SeriesBase
    {
        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class PaletteEntry
    {
        public PaletteEntry(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class Palette
    {
        private readonly List<PaletteEntry> entries;

        public Palette(string name, params Color[] colors)
        {
            Name = name;
            entries = colors.Select(c => new PaletteEntry(c)).ToList();
        }

        public string Name { get; }

        public int Count
        {
            get { return entries.Count; }
        }

        public PaletteEntry this[int index]
        {
            get { return entries[index]; }
        }
    }

    /// <summary>The chart's named colour palettes.</summary>
    public class PaletteRepository
    {
        private readonly List<Palette> palettes = new List<Palette>
        {
            new Palette("Default", Color.SteelBlue, Color.DarkOrange, Color.ForestGreen, Color.Firebrick, Color.MediumPurple),
            new Palette("Grayscale", Color.Black, Color.DimGray, Color.Gray, Color.DarkGray, Color.Silver),
            new Palette("Warm", Color.DarkRed, Color.OrangeRed, Color.Orange, Color.Gold, Color.Khaki),
            new Palette("Cool", Color.Navy, Color.RoyalBlue, Color.DeepSkyBlue, Color.Teal, Color.MediumAquamarine)
        };

        public string[] PaletteNames
        {
            get { return palettes.Select(p => p.Name).ToArray(); }
        }

        public Palette this[string name]
        {
            get { return palettes.FirstOrDefault(p => p.Name == name); }
        }
    }

    public abstract class AxisBase
    {
    }

    public class AxisX : AxisBase
    {
    }

    public class AxisY : AxisBase
    {
    }

    public class AxisLabelItem
    {
        public AxisLabelItem(AxisBase axis, string text)
        {
            Axis = axis;
            Text = text;
        }

        public AxisBase Axis { get; }

        public string Text { get; set; }

        public bool Antialiasing { get; set; }
    }

    public class CustomDrawAxisLabelEventArgs : EventArgs
    {
        public CustomDrawAxisLabelEventArgs(AxisLabelItem item)
        {
            Item = item;
        }

        public AxisLabelItem Item { get; }
    }

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public CustomDrawSeriesPointEventArgs(Series series, string labelText)
        {
            Series = series;
            LabelText = labelText;
        }

        public Series Series { get; }

        public string LabelText { get; set; }
    }

    public delegate void CustomDrawAxisLabelEventHandler(object sender, CustomDrawAxisLabelEventArgs e);

    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);
}

namespace DevExpress.XtraCharts.Web
{
    public class CustomCallbackEventArgs : EventArgs
    {
        public CustomCallbackEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; }
    }

    public delegate void CustomCallbackEventHandler(object sender, CustomCallbackEventArgs e);

    public class WebChartControl : DevExpress.Web.ASPxWebControl
    {
        public WebChartControl()
        {
            SeriesTemplate = new SeriesViewTemplate();
            PaletteRepository = new PaletteRepository();
            PaletteName = "Default";
            Width = 600;
            Height = 400;
        }

        public SeriesViewTemplate SeriesTemplate { get; }

        public PaletteRepository PaletteRepository { get; }

        public string PaletteName { get; set; }

        /// <summary>The ID of the control (e.g. a pivot grid) whose data the chart shows.</summary>
        public string DataSourceID { get; set; }

        /// <summary>Raised by a client PerformCallback(parameter) on the chart.</summary>
        public event CustomCallbackEventHandler CustomCallback;

        public event CustomDrawAxisLabelEventHandler CustomDrawAxisLabel;

        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;

        protected override void RaiseCallback(string parameter)
        {
            CustomCallback?.Invoke(this, new CustomCallbackEventArgs(parameter));
        }

        /// <summary>Writes the chart's settings as XML.</summary>
        public void SaveToStream(Stream stream)
        {
            new XElement("Chart",
                new XAttribute("View", SeriesTemplate.View),
                new XAttribute("ShowInLegend", SeriesTemplate.ShowInLegend),
                new XAttribute("Palette", PaletteName ?? string.Empty),
                new XAttribute("Width", Width.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new XAttribute("Height", Height.ToString(System.Globalization.CultureInfo.InvariantCulture))).Save(stream);
        }

        public void LoadFromStream(Stream stream)
        {
            var chart = XElement.Load(stream);
            SeriesTemplate.ChangeView((ViewType)Enum.Parse(typeof(ViewType), (string)chart.Attribute("View")));
            SeriesTemplate.ShowInLegend = (bool)chart.Attribute("ShowInLegend");
            PaletteName = (string)chart.Attribute("Palette");
            Width = Unit.Parse((string)chart.Attribute("Width"), System.Globalization.CultureInfo.InvariantCulture);
            Height = Unit.Parse((string)chart.Attribute("Height"), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
