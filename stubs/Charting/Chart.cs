// Stand-in for System.Windows.Forms.DataVisualization.Charting (Mono's own throws
// NotImplementedException on ChartAreas.Add): the members SmartBuy calls; binds the data source
// and draws the first series as a pie, with its labels and legend, in GDI+.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Only two chart types exist here, and OnPaint draws the first series as a pie whatever
    /// ChartType says, where the real Chart draws a Column series as bars.
    /// </summary>
    public enum SeriesChartType { Column, Pie }

    public class Area3DStyle { public bool Enable3D { get; set; } }

    public class ChartArea
    {
        public string Name { get; set; }
        public Area3DStyle Area3DStyle { get; } = new Area3DStyle();
    }

    public class Legend
    {
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class DataPoint
    {
        public string Label { get; set; }
        public double Value { get; set; }
    }

    public class Series
    {
        public string Name { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public SeriesChartType ChartType { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public List<DataPoint> Points { get; } = new List<DataPoint>();
    }

    public class Chart : Control, ISupportInitialize
    {
        static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.IndianRed, Color.MediumPurple, Color.Goldenrod };

        public Chart() { DoubleBuffered = true; }

        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public List<Legend> Legends { get; } = new List<Legend>();
        public List<Series> Series { get; } = new List<Series>();
        public object DataSource { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Reads XValueMember and YValueMembers of each item of the data source into the points.</summary>
        public void DataBind()
        {
            foreach (var series in Series)
            {
                series.Points.Clear();
                // Values are read only through reflected properties, so a DataTable source gives
                // empty labels and zero values, where the real Chart binds table columns.
                // YValueMembers is also one property name here, not the real comma-separated list.
                foreach (var item in (DataSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    series.Points.Add(new DataPoint
                    {
                        Label = Convert.ToString(item.GetType().GetProperty(series.XValueMember)?.GetValue(item)),
                        Value = Convert.ToDouble(item.GetType().GetProperty(series.YValueMembers)?.GetValue(item))
                    });
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var series = Series.FirstOrDefault();
            var total = series?.Points.Sum(p => p.Value) ?? 0;
            if (total <= 0) return;
            var size = Math.Min(Width - 220, Height) - 20;
            if (size <= 0) return;
            var pie = new Rectangle(10, 10, size, size);
            float start = -90;
            for (int i = 0; i < series.Points.Count; i++)
            {
                var point = series.Points[i];
                var sweep = (float)(point.Value / total * 360);
                using (var brush = new SolidBrush(Palette[i % Palette.Length])) e.Graphics.FillPie(brush, pie, start, sweep);
                if (series.IsValueShownAsLabel)
                {
                    var angle = (start + sweep / 2) * Math.PI / 180;
                    var at = new PointF((float)(pie.X + size / 2 + Math.Cos(angle) * size / 3), (float)(pie.Y + size / 2 + Math.Sin(angle) * size / 3));
                    e.Graphics.DrawString(point.Value.ToString(), Font, Brushes.Black, at);
                }
                if (Legends.FirstOrDefault()?.Enabled == true)
                {
                    using (var brush = new SolidBrush(Palette[i % Palette.Length])) e.Graphics.FillRectangle(brush, pie.Right + 20, 20 + i * 20, 12, 12);
                    e.Graphics.DrawString(point.Label, Font, Brushes.Black, pie.Right + 36, 18 + i * 20);
                }
                start += sweep;
            }
        }
    }
}
