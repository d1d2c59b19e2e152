/*
 * Draws a horizontal bar chart with GDI+ into a WriteableBitmap's back buffer on each WPF render,
 * with a checkbox legend beside it. Assigning Data copies the rows, sizes the per-row position
 * array and rebuilds legend colors. OnRender then clears the background and, unless there is no
 * data, draws the axes, Y rulers, X rulers and bars in that order. DrawYRulers fills the row
 * positions and bar height, and DrawXRulers the maximum value, that DrawItem reads. Left drag and
 * the wheel scroll rows through OffsetY, right drag resizes bars through ScaleY, and a double
 * click calls Preset; each ends with InvalidateVisual so the next render recomputes the layout.
 */
using GarvaLor;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;

namespace Charts {
    /// <summary>
    /// HorColumnCharts.xaml 的交互逻辑
    /// </summary>
    public partial class HorColumnCharts : ChartControl, IChartsBase {
        /// <summary>
        /// Set only when the matching button goes down inside the chart and cleared on release;
        /// recordMousePos is replaced on every drag step, so each move applies only the distance
        /// since the previous one.
        /// </summary>
        protected bool isMouseRightDown, isMouseLeftDown;
        protected Point recordMousePos;
        protected bool m_is3D;
        /// <summary>
        /// Replaced by Preset in the constructor with 150, 40, 10, 40.
        /// </summary>
        protected System.Windows.Thickness m_chartMargin = new System.Windows.Thickness(130, 80, 10, 100);
        protected ChartStyle m_chartStyle;
        protected ColorStyle m_colorStyle = ColorStyle.Fresh;
        /// <summary>
        /// Private copy of the rows made by the Data setter; null when no data is set.
        /// </summary>
        protected List<DataItem> m_data;
        protected ObservableCollection<CheckBox> m_legends;

        /// <summary>
        /// Fetched again on each legend rebuild; maps block names to the text shown in the legend
        /// and back.
        /// </summary>
        private GarvaLor.ProductInfo m_proInfo;

        protected System.Drawing.Pen m_penBlackDash = new System.Drawing.Pen(System.Drawing.Color.FromArgb(64, 64, 64));
        protected System.Drawing.Pen m_penBlack = new System.Drawing.Pen(System.Drawing.Color.FromArgb(0, 0, 0));
        //规格线
        protected System.Drawing.Pen m_dashlinePen = new System.Drawing.Pen(System.Drawing.Color.Gray) {
            DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
            DashOffset = 100
        };
        /// <summary>
        /// Largest row value under the current style, set during DrawXRulers and used by DrawItem
        /// as the value that fills the whole chart width.
        /// </summary>
        protected double m_maxXRulerValue;
        /// <summary>
        /// Bar height as a fraction of chart height; ScaleY keeps it between the Min and Max
        /// fields, and the Min depends on ChartStyle.
        /// </summary>
        protected double m_itemHeightRatio = 0.125;
        protected double m_itemHeightRatioMax = 0.3;
        protected double m_itemHeightRatioMin = 0.01;
        /// <summary>
        /// Pixel bar height and the gap of half a bar between rows, recomputed by each DrawYRulers.
        /// </summary>
        protected double m_itemHeight;
        protected double m_itemInterval;
        /// <summary>
        /// Scroll state as fractions of chart height measured from its top: where the first row
        /// starts, the value to reset to (a third of the height ratio in 3D, else 0), and where the
        /// last bar ended at the latest render; an end beyond 1 means rows overflow the bottom.
        /// </summary>
        protected double m_itemStartPosYRatio;
        protected double m_itemStartPosYRatioDefault;
        protected double m_itemEndPosYRatio;
        protected double m_itemStartPosY;
        /// <summary>
        /// Center Y in pixels of each row, one entry per data item, written by DrawYRulers and read
        /// by DrawItem.
        /// </summary>
        protected double[] m_recordItemPosY;

        /// <summary>
        /// InitializeComponent must run first because Init binds the legend control it creates.
        /// Preset then sets margins, switches to 3D and picks the style, and columnWidth fixes the
        /// right panel width in pixels.
        /// </summary>
        public HorColumnCharts(double columnWidth = 200) {
            this.InitializeComponent();
            this.Init();
            this.Preset();
            this.rightPanel.Width = new GridLength(columnWidth, GridUnitType.Pixel);
        }

        /// <summary>
        /// Is3D is still false when the constructor calls this, so the start ratio is 0 until
        /// Preset turns 3D on.
        /// </summary>
        protected void Init() {
            this.m_legends = new ObservableCollection<CheckBox>();
            this.legend.ItemsSource = this.m_legends;

            this.m_itemHeightRatio = 0.125;
            if (this.Is3D) {
                this.m_itemStartPosYRatioDefault = this.m_itemHeightRatio / 3.0f;
            }
            else {
                this.m_itemStartPosYRatioDefault = 0.0f;
            }
            this.m_itemStartPosYRatio = this.m_itemStartPosYRatioDefault;
        }

        /// <summary>
        /// Inside a page item named UsedTimeAnalysis the style is left alone. Otherwise Stack
        /// becomes Juxtaposition and any other style becomes Stack, so repeated calls alternate the
        /// two. Setting Is3D also returns the scroll position to its default, but the bar height
        /// ratio is kept.
        /// </summary>
        protected void Preset() {
            this.ChartMargin = new Thickness(150, 40, 10, 40);
            this.Is3D = true;
            //图形菜单切换时专门另外设置Chart样式
            if (VisualTreeHelper.GetParent(this) != null && PublicMethods.FindVisualParent<PageCtrl.PageItem>(this).GetPageName() == ProjectPage.UsedTimeAnalysis) {
                return;
            }
            else {
                this.ChartStyle = this.ChartStyle == ChartStyle.Stack ? ChartStyle.Juxtaposition : ChartStyle.Stack;
            }
        }

        /// <summary>
        /// The getter hands out the internal list itself. A null value clears the rows and hides
        /// the legend, and drawing then shows the empty message.
        /// </summary>
        public IEnumerable<DataItem> Data {
            get { return this.m_data; }
            set {
                if (value != null) {
                    this.m_data = new List<DataItem>(value);
                    this.m_recordItemPosY = new double[this.m_data.Count];
                    this.InitLegendAndDataColor();
                }
                else {
                    this.m_data = null;
                    this.InitLegendAndDataColor();
                }
                this.InvalidateVisual();
            }
        }

        public double LegendWidth {
            get {
                return legend.Width;
            }
            set {
                legend.Width = value;
            }
        }

        /// <summary>
        /// Bars in Juxtaposition may not shrink below 2% of chart height, and in other styles 1%;
        /// the current height ratio is not re-clamped until the next ScaleY.
        /// </summary>
        public ChartStyle ChartStyle {
            get { return this.m_chartStyle; }
            set {
                this.m_chartStyle = value;
                this.m_itemHeightRatioMin = this.m_chartStyle == ChartStyle.Juxtaposition ? 0.02 : 0.01;
                this.InvalidateVisual();
            }
        }

        public System.Windows.Thickness ChartMargin {
            get { return this.m_chartMargin; }
            set {
                this.m_chartMargin = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Only requests a redraw: colors are picked in InitLegendAndDataColor, so a new style
        /// shows after the next Data assignment.
        /// </summary>
        public ColorStyle ColorStyle {
            get { return this.m_colorStyle; }
            set {
                this.m_colorStyle = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// 是否是3d斜视图
        /// </summary>
        public bool Is3D {
            get { return m_is3D; }
            // With the default height ratio 0.125 the 3D start default is about 0.0417 of chart
            // height; any scrolled position is discarded.
            set {
                m_is3D = value;
                if (this.m_is3D) {
                    this.m_itemStartPosYRatioDefault = this.m_itemHeightRatio / 3;
                }
                else {
                    this.m_itemStartPosYRatioDefault = 0;
                }
                this.m_itemStartPosYRatio = this.m_itemStartPosYRatioDefault;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// The setter casts to List&lt;DataItem&gt;, so any other type throws InvalidCastException
        /// while null clears the data; the getter always returns null.
        /// </summary>
        object IChartsBase.DataObj {
            set { this.Data = (List<DataItem>)value; }
            get { return null; }
        }

        /// <summary>
        /// A new bitmap sized to the client rect (left panel width by grid height) is made on every
        /// render. GDI+ draws straight into its back buffer, which is valid only between Lock and
        /// Unlock. The Graphics and Bitmap are therefore flushed and disposed before Unlock, and
        /// the dirty rect marks the whole image for WPF to show.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext dc) {
            base.OnRender(dc);

            //创建WriteableBitmap
            System.Drawing.RectangleF rectClient;
            this.GetClientRect(out rectClient);
            //设置image属性
            displayImage.Margin = new Thickness(rectClient.Left, 0, rectClient.Right, 0);
            displayImage.Width = rectClient.Width;
            displayImage.Height = rectClient.Height;
            WriteableBitmap canvasBmp = new WriteableBitmap((int)rectClient.Width, (int)rectClient.Height, 72, 72, PixelFormats.Bgr24, null);
            //显示图像
            displayImage.Source = canvasBmp;
            //绘制到WriteableBitmap
            canvasBmp.Lock();
            // The GDI+ bitmap is built over the WPF buffer and stride. GDI+ Format24bppRgb stores
            // bytes in blue, green, red order, which matches Bgr24.
            System.Drawing.Bitmap png = new System.Drawing.Bitmap((int)rectClient.Width, (int)rectClient.Height, canvasBmp.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, canvasBmp.BackBuffer);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(png);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            this.DrawBackground(graphics);
            this.DoDraw(graphics);
            graphics.Flush();
            graphics.Dispose();
            png.Dispose();
            canvasBmp.AddDirtyRect(new Int32Rect((int)rectClient.Left, (int)rectClient.Top, (int)rectClient.Width, (int)rectClient.Height));
            canvasBmp.Unlock();
        }

        /// <summary>
        /// Null or empty data draws only the empty message.
        /// </summary>
        protected void DoDraw(System.Drawing.Graphics graphics) {
            if (this.m_data == null || this.m_data.Count <= 0) {
                DrawEmpty(graphics);
                return;
            }
            this.DrawAxis(graphics);
            this.DrawYRulers(graphics);
            this.DrawXRulers(graphics);
            this.DrawItem(graphics);
        }

        /// <summary>
        /// Starts one pixel before the origin and adds one pixel to the size so the whole bitmap is
        /// covered.
        /// </summary>
        protected void DrawBackground(System.Drawing.Graphics graphics) {
            System.Drawing.RectangleF rectClient;
            this.GetClientRect(out rectClient);
            System.Drawing.RectangleF rectFillBackground = new System.Drawing.RectangleF(-1, -1, rectClient.Width + 1, rectClient.Height + 1);
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
                graphics.FillRectangle(brush, rectFillBackground);
        }

        /// <summary>
        /// Draws a 3 px left axis one pixel left of the chart rect and a bottom axis; p4 equals p2,
        /// so both lines meet at the bottom-left corner.
        /// </summary>
        protected void DrawAxis(System.Drawing.Graphics graphics) {
            System.Drawing.RectangleF rectChart;
            this.GetChartRect(out rectChart);

            System.Drawing.Pen penAxis = new System.Drawing.Pen(System.Drawing.Color.Black, 3);

            System.Drawing.Point p1 = new System.Drawing.Point((int)rectChart.Left - 1, (int)rectChart.Top);
            System.Drawing.Point p2 = new System.Drawing.Point((int)rectChart.Left - 1, (int)(rectChart.Top + rectChart.Height));
            System.Drawing.Point p3 = new System.Drawing.Point((int)(rectChart.Left + rectChart.Width), (int)(rectChart.Top + rectChart.Height));
            System.Drawing.Point p4 = p2;
            graphics.DrawLine(penAxis, p1, p2);
            graphics.DrawLine(penAxis, p3, p4);
            penAxis.Dispose();
        }

        /// <summary>
        /// Lays rows out top to bottom. Take a chart 400 px high, ratio 0.125 and start ratio
        /// 0.0417: bar height is 50 and gap 25. The first row then starts at top + 16.7 with its
        /// center at top + 41.7, and each later center is 75 px lower.
        /// </summary>
        protected void DrawYRulers(System.Drawing.Graphics graphics) {
            System.Drawing.RectangleF rectChart;
            this.GetChartRect(out rectChart);

            this.m_itemHeight = this.m_itemHeightRatio * rectChart.Height;
            this.m_itemStartPosY = this.m_itemStartPosYRatio * rectChart.Height + rectChart.Top;
            this.m_itemInterval = this.m_itemHeight / 2;

            double posY = this.m_itemStartPosY + this.m_itemHeight / 2;
            float posX1 = rectChart.Left;
            float posX2 = rectChart.Left + rectChart.Width;

            System.Drawing.StringFormat stringVertFormat = new System.Drawing.StringFormat() {
                Alignment = System.Drawing.StringAlignment.Far,
                LineAlignment = System.Drawing.StringAlignment.Center
            };

            for (int i = 0; i < this.m_data.Count; i++) {
                //设备图形不显示
                if (posY < rectChart.Top || posY > rectChart.Top + rectChart.Height) {
                    // A row whose center lies outside the chart gets no label or grid line, but
                    // its position is still recorded and advanced so later rows and DrawItem stay
                    // in step.
                    this.m_recordItemPosY[i] = posY;
                    posY += (this.m_itemHeight + this.m_itemInterval);
                    continue;
                }

                string strName = this.m_data[i].ItemName;
                System.Drawing.PointF pt = new System.Drawing.PointF(posX1 - 5, (float)posY);
                //设备名称文字
                graphics.DrawString(
                    strName,
                    this.m_font,
                    this.m_strBrush,
                    pt,
                    stringVertFormat
                );
                //规格
                graphics.DrawLine(this.m_dashlinePen, posX1, (float)posY, posX2, (float)posY);
                this.m_recordItemPosY[i] = posY;
                posY += (this.m_itemHeight + this.m_itemInterval);
            }

            // Bottom of the last bar as a fraction of chart height. With six rows in the example
            // the last center is top + 416.7, giving (416.7 + 25) / 400 ≈ 1.10, so OffsetY allows
            // scrolling. Last() needs at least one row, which DoDraw ensures.
            this.m_itemEndPosYRatio = ((this.m_recordItemPosY.Last() - rectChart.Top + this.m_itemHeight / 2) / rectChart.Height);
        }

        /// <summary>
        /// Tick labels count in units of one hundredth of the chart width, so they run from 0 to
        /// 100 whatever the data; m_maxXRulerValue is only computed here for DrawItem.
        /// </summary>
        protected void DrawXRulers(System.Drawing.Graphics graphics) {
            int[] values = { 1, 2, 5 };
            this.GetXRulerMaxValue(out this.m_maxXRulerValue);
            System.Drawing.RectangleF rectChart;
            this.GetChartRect(out rectChart);
            // A chart narrower than its margins has no ruler, and no step could ever exceed 60 px.
            if (rectChart.Width <= 0)
                return;
            double unitvalue = rectChart.Width / 100;
            int inc = 0;
            int i = 0;
            // Tries steps 1, 2, 5, then 10, 20, 50 and so on, keeping the first whose pixel width
            // exceeds 60. For width 500 the unit is 5 px: steps 1, 2, 5 and 10 give 5, 10, 25 and
            // 50 px. The step is therefore 20 at 100 px, with labels 0, 20, … 100.
            while (true) {
                if (i >= values.Length) {
                    for (int j = 0; j < values.Length; j++) {
                        values[j] *= 10;
                    }
                    i = 0;
                }
                inc = values[i];
                if (unitvalue * inc > 60)
                    break;
                i++;
            }

            float posX = rectChart.Left;
            float posX2 = rectChart.Left + rectChart.Width;
            float posY = rectChart.Top + rectChart.Height;

            //小标尺与大标尺之间的间隙
            float interval = (float)(inc * unitvalue / 4);
            int value = 0;
            // The 1 px tolerance lets the final tick at the right edge be drawn despite float
            // rounding.
            while (posX - posX2 <= 1) {
                graphics.DrawLine(this.m_penBlack, new System.Drawing.PointF(posX, posY), new System.Drawing.PointF(posX, posY + 6.5f));
                //画规格线
                graphics.DrawLine(m_dashlinePen, new System.Drawing.PointF(posX, posY), new System.Drawing.PointF(posX, rectChart.Top));

                System.Drawing.StringFormat stringVertFormat = new System.Drawing.StringFormat() {
                    Alignment = System.Drawing.StringAlignment.Center
                };
                graphics.DrawString(
                    value.ToString(),
                    this.m_font,
                    this.m_strBrush,
                    new System.Drawing.PointF(posX, posY + 10),
                    stringVertFormat
                );
                // Minor ticks are a quarter step apart, so at most three fall between major ticks,
                // and none is drawn past the right edge.
                float posX2_2 = posX + interval;
                for (int i2 = 0; i2 < 3; i2++) {
                    if (posX2_2 > posX2) {
                        break;
                    }
                    graphics.DrawLine(this.m_penBlackDash, new System.Drawing.PointF(posX2_2, posY), new System.Drawing.PointF(posX2_2, posY + 5));
                    posX2_2 = posX2_2 + interval;
                }
                posX = posX + (float)(inc * unitvalue);
                value = value + inc;
            }
        }

        /// <summary>
        /// A bar's value is the row sum for Stack, the row maximum for Juxtaposition, else 0. Its
        /// length is that value over m_maxXRulerValue times chart width: with a maximum of 200 and
        /// width 500, a row of 50 gets 125 px. HorColumnChartsItem draws it at the center Y
        /// recorded by DrawYRulers.
        /// </summary>
        protected void DrawItem(System.Drawing.Graphics graphics) {
            System.Drawing.RectangleF rectChart;
            this.GetChartRect(out rectChart);
            for (int i = 0; i < this.m_data.Count; i++) {
                double dbValue;
                if (this.m_chartStyle == ChartStyle.Stack) {
                    dbValue = this.m_data[i].GetSumValue();
                }
                else if (this.m_chartStyle == ChartStyle.Juxtaposition) {
                    dbValue = this.m_data[i].GetMaxValue();
                }
                else {
                    dbValue = 0;
                }
                // With every row at zero there is no scale, and each bar is drawn at zero length.
                double dbRealW = this.m_maxXRulerValue == 0 ? 0 : dbValue / this.m_maxXRulerValue * rectChart.Width;
                HorColumnChartsItem item = new HorColumnChartsItem(
                    graphics,
                    this.m_data[i],
                    this.m_recordItemPosY[i],
                    this.m_itemHeight,
                    dbRealW,
                    rectChart,
                    this.m_chartStyle,
                    this.m_is3D
                );
                item.DoDraw();
            }
        }

        /// <summary>
        /// The bitmap area: left panel width by grid height at the origin.
        /// </summary>
        private void GetClientRect(out System.Drawing.RectangleF rectClient) {
            rectClient = new System.Drawing.RectangleF(
                0,
                0,
                (float)this.leftPanel.ActualWidth,
                (float)this.grid.ActualHeight
            );
        }

        /// <summary>
        /// Client area minus ChartMargin; width or height goes to zero or below when the margins
        /// exceed the panel.
        /// </summary>
        private void GetChartRect(out System.Drawing.RectangleF rectChart) {
            rectChart = new System.Drawing.RectangleF(
                (float)this.ChartMargin.Left,
                (float)this.ChartMargin.Top,
                (float)(this.leftPanel.ActualWidth - this.ChartMargin.Left - this.ChartMargin.Right),
                (float)(this.grid.ActualHeight - this.ChartMargin.Top - this.ChartMargin.Bottom)
            );
        }


        /// <summary>
        /// Uses the same per-row value as DrawItem; starting from 0 means a maximum below 0 is
        /// never reported, and other styles give 0.
        /// </summary>
        private void GetXRulerMaxValue(out double maxValue) {
            double max = 0;
            if (this.m_chartStyle == ChartStyle.Juxtaposition) {
                for (int i = 0; i < this.m_data.Count(); i++) {
                    double dbValue = this.m_data[i].GetMaxValue();
                    if (dbValue > max) {
                        max = dbValue;
                    }
                }
            }
            else if (this.m_chartStyle == ChartStyle.Stack) {
                for (int i = 0; i < this.m_data.Count(); i++) {
                    double dbValue = this.m_data[i].GetSumValue();
                    if (dbValue > max) {
                        max = dbValue;
                    }
                }
            }
            else {
                maxValue = 0;
                return;
            }
            maxValue = max;
        }

        /// <summary>
        /// Block names are collected across all rows and sorted by the dictionary; the first row
        /// holding a name decides its initial checkbox state. Each name takes the next color from a
        /// queue made for the current ColorStyle. That color goes to the block of that name in
        /// every row, so one block keeps one color across bars.
        /// </summary>
        private void InitLegendAndDataColor() {
            this.m_legends.Clear();
            m_proInfo = GarvaLor.PublicMethods.GetProductInfo();
            if (this.m_data == null || this.m_data.Count <= 0) {
                this.legend.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            this.legend.Visibility = System.Windows.Visibility.Visible;

            //收集Block名字
            SortedDictionary<string, bool> blocknames = new SortedDictionary<string, bool>();
            foreach (var item in this.m_data) {
                foreach (var block in item.Value) {
                    if (!blocknames.ContainsKey(block.BlockName)) {
                        blocknames[block.BlockName] = block.IsEnable;
                    }
                }
            }

            //颜色队列
            int queue = ColorUtil.CreateColorQueue(this.m_colorStyle);

            foreach (KeyValuePair<string, bool> pair in blocknames) {
                var color = ColorUtil.GetNextColor(queue);
                //每个柱子Block都设置为相同的颜色
                this.m_data.ForEach(item => {
                    var block = item.GetBlockByName(pair.Key);
                    if (block == null)
                        return;
                    block.DrawColor = color;
                });
                //指标名字
                CheckBox check = new CheckBox();
                Color col = Color.FromRgb(color.R, color.G, color.B);
                check.Foreground = new SolidColorBrush(col);
                check.Checked += Check_Checked;
                check.Unchecked += Check_Unchecked;
                // Shows the ProductAttr of the first product whose name matches the block, or the
                // block name when there is no match or no product info.
                var content = m_proInfo?.ProductList.Where(x => x.ProductName == pair.Key).Select(x => x.ProductAttr).FirstOrDefault() ?? pair.Key;
                check.Content = content;
                // IsChecked is set after the handlers are attached. True raises Checked and
                // enables the block in every row. False raises nothing, because a new CheckBox is
                // already unchecked, so rows keep their own flags.
                check.IsChecked = pair.Value;
                this.m_legends.Add(check);
            }

            //回收队列
            ColorUtil.DisposeColorQueue(queue);
        }

        /// <summary>
        /// Tests the mouse position relative to this control against the chart rect.
        /// </summary>
        private bool IsMouseInChart() {
            System.Windows.Point canvasPoint = Mouse.GetPosition(this);
            System.Drawing.RectangleF rect;
            this.GetChartRect(out rect);
            return rect.Contains((float)canvasPoint.X, (float)canvasPoint.Y);
        }

        /// <summary>
        /// Moves the start ratio by offsetY over chart height, judged against the end ratio from
        /// the last render, and snaps rows that fit back to the default. Past either limit a move
        /// still goes through while the first row is above the top going down, or the last bar
        /// below the bottom going up. Otherwise a start beyond 0 resets to the default, and an end
        /// short of 1 shifts exactly to 1, aligning the last bar with the chart bottom.
        /// </summary>
        private void OffsetY(double offsetY) {
            System.Drawing.RectangleF rect;
            this.GetChartRect(out rect);
            double ratio = offsetY / rect.Height;
            if (this.m_itemEndPosYRatio - this.m_itemStartPosYRatio <= 1) {
                this.m_itemStartPosYRatio = this.m_itemStartPosYRatioDefault;
                return;
            }
            if (this.m_itemStartPosYRatio + ratio > this.m_itemStartPosYRatioDefault || this.m_itemEndPosYRatio + ratio < 1) {
                if (ratio > 0 && this.m_itemStartPosYRatio < -0.000001) {
                    this.m_itemStartPosYRatio += ratio;
                    return;
                }
                if (ratio < 0 && (this.m_itemEndPosYRatio - 1) > 0.000001) {
                    this.m_itemStartPosYRatio += ratio;
                    return;
                }
                if (this.m_itemStartPosYRatio + ratio > 0) {
                    this.m_itemStartPosYRatio = this.m_itemStartPosYRatioDefault;
                    return;
                }
                if (this.m_itemEndPosYRatio + ratio < 1) {
                    double needAdd = 1 - this.m_itemEndPosYRatio;
                    this.m_itemStartPosYRatio += needAdd;
                    return;
                }
            }
            else {
                this.m_itemStartPosYRatio = this.m_itemStartPosYRatio + ratio;
            }
        }

        /// <summary>
        /// Changes the bar height ratio by a tenth of the drag over chart height, clamped to the
        /// Min and Max fields, and scales the start ratio by the same factor. With height 400, a 40
        /// px downward drag adds 0.01, turning 0.125 into 0.135 and multiplying the start by 1.08.
        /// The default start is recomputed but not applied.
        /// </summary>
        private void ScaleY(double scaleY) {
            System.Drawing.RectangleF rect;
            this.GetChartRect(out rect);

            double ratio = scaleY / rect.Height;
            double beforeItemHeightRatio = this.m_itemHeightRatio;
            this.m_itemHeightRatio += ratio / 10;
            if (this.m_itemHeightRatio > this.m_itemHeightRatioMax) {
                this.m_itemHeightRatio = this.m_itemHeightRatioMax;
            }
            else if (this.m_itemHeightRatio < this.m_itemHeightRatioMin) {
                this.m_itemHeightRatio = this.m_itemHeightRatioMin;
            }

            double ratio2 = this.m_itemHeightRatio / beforeItemHeightRatio;
            this.m_itemStartPosYRatio = this.m_itemStartPosYRatio * ratio2;

            if (this.m_is3D) {
                this.m_itemStartPosYRatioDefault = this.m_itemHeightRatio / 3;
            }
            else {
                this.m_itemStartPosYRatioDefault = 0;
            }
        }

        private void UserControl_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) {
            if (!IsMouseInChart()) {
                return;
            }

            // Integer division: a wheel notch of 120 gives 30 px, so turning the wheel away moves
            // rows down.
            double offsetY = e.Delta / 4;
            OffsetY(offsetY);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Right drag wins when both buttons are held; the button-state checks stop a drag from
        /// continuing after a missed release.
        /// </summary>
        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            if (this.isMouseRightDown && e.RightButton == System.Windows.Input.MouseButtonState.Pressed) {
                System.Windows.Point mousePos = e.GetPosition(this);
                double offsetY = mousePos.Y - this.recordMousePos.Y;
                this.ScaleY(offsetY);
                recordMousePos = mousePos;
                this.InvalidateVisual();
                return;
            }
            if (this.isMouseLeftDown && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                System.Windows.Point mousePos = e.GetPosition(this);
                double offsetY = mousePos.Y - this.recordMousePos.Y;
                this.OffsetY(offsetY);
                recordMousePos = mousePos;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// A left double click inside the chart runs Preset, alternating the style and resetting
        /// the scroll.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left) {
                return;
            }
            if (!this.IsMouseInChart()) {
                return;
            }
            this.Preset();
            this.InvalidateVisual();
        }

        private void UserControl_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (!this.IsMouseInChart()) {
                return;
            }
            (sender as System.Windows.UIElement).CaptureMouse();
            // Capturing the mouse keeps move and release events coming while the pointer is
            // outside the control.
            this.isMouseRightDown = true;
            this.recordMousePos = e.GetPosition(this);
        }

        private void UserControl_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            (sender as System.Windows.UIElement).ReleaseMouseCapture();
            // Release always clears the flag, even for a press that began outside the chart.
            this.isMouseRightDown = false;
        }

        private void UserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (!this.IsMouseInChart()) {
                return;
            }
            (sender as System.Windows.UIElement).CaptureMouse();
            this.isMouseLeftDown = true;
            this.recordMousePos = e.GetPosition(this);
        }

        private void UserControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            (sender as System.Windows.UIElement).ReleaseMouseCapture();
            this.isMouseLeftDown = false;
        }

        /// <summary>
        /// Maps the legend text back to a block name through the product whose ProductAttr equals
        /// it, falling back to the text, and disables that block in every row.
        /// </summary>
        private void Check_Unchecked(object sender, RoutedEventArgs e) {
            CheckBox check = (CheckBox)sender;
            for (int i = 0; i < m_data.Count; i++) {
                var item = m_data[i];
                string blockName = m_proInfo?.ProductList.Where(pro => pro.ProductAttr == (string)check.Content).Select(pro => pro.ProductName).FirstOrDefault();
                blockName = blockName ?? (string)check.Content;
                item.SetBlockEnable(blockName, false);
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Uses the same lookup as Check_Unchecked but enables the block instead.
        /// </summary>
        private void Check_Checked(object sender, RoutedEventArgs e) {
            CheckBox check = (CheckBox)sender;
            for (int i = 0; i < m_data.Count; i++) {
                var item = m_data[i];
                string blockName = m_proInfo?.ProductList.Where(pro => pro.ProductAttr == (string)check.Content).Select(pro => pro.ProductName).FirstOrDefault();
                blockName = blockName ?? (string)check.Content;
                item.SetBlockEnable(blockName, true);
            }
            this.InvalidateVisual();
        }
    } //class
} //ns
