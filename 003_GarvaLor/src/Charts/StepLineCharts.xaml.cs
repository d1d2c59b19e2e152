/*
 * Draws each series as a step line: time runs across the chart and count runs up to a given
 * maximum, into a GDI+ bitmap that is shown in a WPF image. SetData stores the series and the
 * maximum, gives each key a colour and a legend entry, and asks for a redraw. OnRender sizes the
 * bitmap from the panels, locks its back buffer and passes the area inside the margins to DoDraw.
 * DoDraw draws the rulers and axes, then one step line per key, which can be given a 3D top face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Charts {
    /// <summary>
    /// Before SetData runs, m_data is the default value: Data is null and MaxCount is 0, and DoDraw
    /// then draws only the empty axes.
    /// </summary>
    public struct StepLineChartsData {
        public Dictionary<string, List<CLineData>> Data { get; set; }
        public int MaxCount { get; set; }
    }

    /// <summary>
    /// StepLineCharts.xaml 的交互逻辑: each product's running count over time as a step line,
    /// time across and count up to the highest owned licence count.
    /// </summary>
    public partial class StepLineCharts : UserControl {
        /// <summary>
        /// The left margin of 50 leaves room for the right-aligned count labels. The bottom margin
        /// of 40 leaves room for the time labels drawn 8 px below the plot.
        /// </summary>
        protected System.Windows.Thickness m_chartMargin = new System.Windows.Thickness(50, 20, 20, 40);
        protected System.Drawing.Font m_font = new System.Drawing.Font("Arial", 8);
        protected System.Drawing.Brush m_strBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
        protected System.Drawing.Pen m_dashlinePen = new System.Drawing.Pen(System.Drawing.Color.Gray) {
            DashStyle = System.Drawing.Drawing2D.DashStyle.Dash
        };
        protected StepLineChartsData m_data;
        /// <summary>
        /// Maps each key of m_data.Data to its line colour. InitLegendAndDataColor fills it, and
        /// DoDraw looks it up for every series.
        /// </summary>
        protected Dictionary<string, System.Drawing.Color> m_colors = new Dictionary<string, System.Drawing.Color>();
        protected bool m_is3D;

        public StepLineCharts() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only stores the flag. Callers follow it with UpdateView (or SetData) so the change is
        /// redrawn.
        /// </summary>
        public void Set3DShow(bool is3D) {
            this.m_is3D = is3D;
        }

        public void UpdateView() {
            this.InvalidateVisual();
        }

        public void SetData(Dictionary<string, List<CLineData>> data, int maxValue) {
            this.m_data = new StepLineChartsData { Data = data, MaxCount = maxValue };
            this.InitLegendAndDataColor();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Both maps are cleared even when Data is null, so null data also empties the legend.
        /// Colours come from the queue one per key, in the dictionary's enumeration order, so the
        /// legend and the lines match.
        /// </summary>
        private void InitLegendAndDataColor() {
            this.m_colors.Clear();
            this.legend.Items.Clear();
            if (this.m_data.Data == null)
                return;
            int queue = ColorUtil.CreateColorQueue(ColorStyle.Fresh);
            foreach (string name in this.m_data.Data.Keys) {
                System.Drawing.Color color = ColorUtil.GetNextColor(queue);
                this.m_colors[name] = color;
                TextBlock item = new TextBlock();
                item.Text = name;
                item.Foreground = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
                this.legend.Items.Add(item);
            }
            ColorUtil.DisposeColorQueue(queue);
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            // Width comes from leftPanel but height comes from the whole grid. A zero size, for
            // example before layout, skips drawing.
            int width = (int)this.leftPanel.ActualWidth;
            int height = (int)this.grid.ActualHeight;
            if (width < 1 || height < 1)
                return;
            displayImage.Width = width;
            displayImage.Height = height;
            // A new bitmap is made on every render. Bgr24 has the same byte layout as GDI+'s
            // Format24bppRgb, so both views read the same pixels.
            WriteableBitmap canvasBmp = new WriteableBitmap(width, height, 72, 72, PixelFormats.Bgr24, null);
            displayImage.Source = canvasBmp;
            // GDI+ draws straight into the WriteableBitmap's back buffer, as the other charts do.
            canvasBmp.Lock();
            using (System.Drawing.Bitmap png = new System.Drawing.Bitmap(width, height, canvasBmp.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, canvasBmp.BackBuffer))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(png)) {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.Clear(System.Drawing.Color.White);
                this.DoDraw(graphics, new System.Drawing.RectangleF(
                    (float)m_chartMargin.Left, (float)m_chartMargin.Top,
                    (float)(width - m_chartMargin.Left - m_chartMargin.Right),
                    (float)(height - m_chartMargin.Top - m_chartMargin.Bottom)));
            }
            // Marking the whole area dirty before Unlock makes WPF copy the new back-buffer
            // contents to the screen.
            canvasBmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
            canvasBmp.Unlock();
        }

        protected void DoDraw(System.Drawing.Graphics graphics, System.Drawing.RectangleF rectChart) {
            // All points of all series are flattened so that they share one time window.
            List<CLineData> points = this.m_data.Data == null ? new List<CLineData>() : this.m_data.Data.Values.SelectMany(v => v).ToList();
            // Clamping to 1 keeps toY from dividing by zero when no licence count is known.
            int maxCount = Math.Max(this.m_data.MaxCount, 1);
            DateTime timeStart = points.Count > 0 ? points.Min(p => p.m_time) : DateTime.Now.AddHours(-1);
            DateTime timeEnd = points.Count > 0 ? points.Max(p => p.m_time) : DateTime.Now;
            // With no points the window is the last hour. If all points share one time, the window
            // is stretched to an hour, so `ticks` is never zero in toX.
            if (timeEnd <= timeStart)
                timeEnd = timeStart.AddHours(1);
            double ticks = (timeEnd - timeStart).Ticks;
            Func<DateTime, float> toX = t => rectChart.Left + (float)((t - timeStart).Ticks / ticks * rectChart.Width);
            // Example: with maxCount 50 and a plot from y 20 to y 220, n = 25 maps to 220 −
            // 25/50·200 = 120.
            Func<int, float> toY = n => rectChart.Bottom - (float)n / maxCount * rectChart.Height;

            // Count rulers: about ten steps up to the maximum.
            int step = Math.Max(1, maxCount / 10);
            System.Drawing.StringFormat rightAlign = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Far, LineAlignment = System.Drawing.StringAlignment.Center };
            // Example: maxCount 50 gives step 5 and rulers 0, 5, …, 50. maxCount 7 gives step 1. A
            // maximum that is not a multiple of the step gets no top ruler.
            for (int n = 0; n <= maxCount; n += step) {
                graphics.DrawLine(m_dashlinePen, rectChart.Left, toY(n), rectChart.Right, toY(n));
                graphics.DrawString(n.ToString(), m_font, m_strBrush, rectChart.Left - 5, toY(n), rightAlign);
            }
            // Time rulers: five labels across.
            System.Drawing.StringFormat center = new System.Drawing.StringFormat { Alignment = System.Drawing.StringAlignment.Center };
            // i runs 0..4, so labels fall at the start, the quarters and the end of the window.
            for (int i = 0; i <= 4; i++) {
                DateTime t = timeStart.AddTicks((long)(ticks * i / 4));
                graphics.DrawString(t.ToString("MM-dd HH:mm"), m_font, m_strBrush, toX(t), rectChart.Bottom + 8, center);
            }
            System.Drawing.Pen penAxis = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
            graphics.DrawLine(penAxis, rectChart.Left - 1, rectChart.Top, rectChart.Left - 1, rectChart.Bottom);
            graphics.DrawLine(penAxis, rectChart.Left - 1, rectChart.Bottom, rectChart.Right, rectChart.Bottom);

            if (this.m_data.Data == null)
                return;
            foreach (KeyValuePair<string, List<CLineData>> pair in this.m_data.Data) {
                if (pair.Value.Count == 0)
                    continue;
                // Each count holds until the next change; the last one holds to the chart's end.
                List<System.Drawing.PointF> line = new List<System.Drawing.PointF>();
                // Each point after the first adds a horizontal point at the new time and the
                // previous height, then the vertical jump. Example: (t0, 3) and (t1, 5) give (x0,
                // y3), (x1, y3), (x1, y5).
                for (int i = 0; i < pair.Value.Count; i++) {
                    float y = toY(pair.Value[i].m_nCount);
                    if (i > 0)
                        line.Add(new System.Drawing.PointF(toX(pair.Value[i].m_time), line[line.Count - 1].Y));
                    line.Add(new System.Drawing.PointF(toX(pair.Value[i].m_time), y));
                }
                line.Add(new System.Drawing.PointF(rectChart.Right, line[line.Count - 1].Y));
                // Every key has an entry here because InitLegendAndDataColor ran on the same
                // dictionary in SetData.
                System.Drawing.Color color = this.m_colors[pair.Key];
                // The face is filled before the 2 px line is drawn, so the line stays on top of
                // it.
                if (this.m_is3D)
                    Draw3DElement(graphics, line, color);
                graphics.DrawLines(new System.Drawing.Pen(color, 2), line.ToArray());
            }
        }

        /// <summary>
        /// The line's top face: each segment is drawn back in depth at 60% of its colour's
        /// luminance, as the column chart draws its bars' top faces.
        /// </summary>
        private void Draw3DElement(System.Drawing.Graphics graphics, List<System.Drawing.PointF> line, System.Drawing.Color color) {
            // The face of each segment is offset 8 px right and 8 px up, and the polygon joins
            // each end of the segment to its shifted copy.
            const float depth = 8f;
            HSL hsl = ColorUtil.RGB2HSL(color);
            hsl.Luminance = hsl.Luminance * 0.6;
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(ColorUtil.HSL2RGB(hsl));
            for (int i = 1; i < line.Count; i++) {
                System.Drawing.PointF p1 = line[i - 1], p2 = line[i];
                graphics.FillPolygon(brush, new[] { p1, p2,
                    new System.Drawing.PointF(p2.X + depth, p2.Y - depth), new System.Drawing.PointF(p1.X + depth, p1.Y - depth) });
            }
        }
    }
}
