/*
 * A WPF control that renders a pie chart with GDI+ into a WriteableBitmap's back buffer on every
 * OnRender, next to a legend list and a popup that follows the mouse. SetData filters the PieData
 * list, turns it into parallel arrays of values, colours, names and prompt texts, and rebuilds the
 * legend. DoDraw combines those arrays with the margin, shadow, edge and highlight settings to
 * build a fresh PieChart3D each time. Mouse moves hit-test that chart object, store the slice
 * index in m_highlightedIndex for the next render, and fill the popup with that slice's prompt.
 * Most setters store a value and call InvalidateVisual; SliceAlpha and ColorStyle rerun SetData
 * instead, because colours are assigned there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using DColor = System.Drawing.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Charts
{
    /// <summary>
    /// PieCharts.xaml 的交互逻辑
    /// </summary>
    public partial class PieCharts : ChartControl, IDisposable,IChartsBase
    {
        #region 变量定义

        /// <summary>
        /// Bound to the legend's ItemsSource in Init, so clearing or adding TextBlocks here updates
        /// the visible legend directly.
        /// </summary>
        private ObservableCollection<TextBlock> m_legends = new ObservableCollection<TextBlock>();
        

        #region 字段赋值
        private ColorStyle m_colorStyle;
        private int m_alpha;

        /// <summary>
        /// Its three Runs receive the three lines of a slice's prompt (name, value, percentage) on
        /// each mouse move.
        /// </summary>
        protected TextBlock m_popupText;
        #endregion

        #region mydemo
        private List<PieData> m_data;
        private PieChart3D m_pieChart;
        private float m_leftMargin;
        private float m_topMargin;
        private float m_rightMargin;
        private float m_bottomMargin;
        private bool m_fitChart;
        private decimal[] m_values;
        private DColor[] m_colors;
        /// <summary>
        /// Passed unchanged to every new PieChart3D built in DoDraw.
        /// </summary>
        private float[] m_relativeSliceDisplacements = new float[1];
        private float m_sliceRelativeHeight;
        private String[] m_texts;
        private String[] m_toolTipTexts;
        private float m_initialAngle;
        private ShadowStyle m_shadowStyle = ShadowStyle.GradualShadow;
        private Popup m_popup;
        private bool m_disposed;
        private EdgeColorType m_edgeColorType = EdgeColorType.SystemColor;
        private float m_edgeLineWidth = 1;
        /// <summary>
        /// -1 means no slice is highlighted; the mouse handlers set it and DoDraw hands it to the
        /// chart.
        /// </summary>
        private int m_highlightedIndex = -1;
        private float m_legendWidth;
        private double m_LegendFontSize = 12;
        private bool m_isDrawLeader = true;

        #endregion
        #endregion

        /// <summary>
        /// Init must run before Preset, because Preset's PopupTextPadding and PropupTextBackground
        /// setters write to m_popupText, which Init creates.
        /// </summary>
        public PieCharts()
        {
            InitializeComponent();
            Init();
            Preset();

        }

        private void Init()
        {

            #region popup
            m_popupText = new TextBlock
            {
                TextAlignment = TextAlignment.Center,
                Background = new SolidColorBrush(Color.FromRgb(255,255,255)),
            };

            Run Run1 = new Run
            {
                FontSize=14
            };
            Run Run2 = new Run
            {
                FontSize=12
            };
            Run Run3 = new Run
            {
                FontSize=12
            };

            InlineCollection inlines = m_popupText.Inlines;
            inlines.Add(Run1);
            inlines.Add(Run2);
            inlines.Add(Run3);

            // Placing the popup at the mouse while StaysOpen is set lets the mouse handlers move
            // it simply by closing and reopening it.
            m_popup = new Popup
            {
                StaysOpen = true,
                AllowsTransparency = true,
                FlowDirection = FlowDirection.LeftToRight,
                PopupAnimation = PopupAnimation.None,
                Placement = PlacementMode.Mouse,
                Child = m_popupText,
                IsOpen = false,
            };
            #endregion
            
            legend.ItemsSource = m_legends;
        }

        /// <summary>
        /// The margins set here match IsDrawLeader's leader layout. SliceAlpha and ColorStyle call
        /// SetData, which returns at once while no data is set, but their values are kept for the
        /// next SetData. Since m_alpha starts at 0, every slice would be fully transparent without
        /// this preset.
        /// </summary>
        public void Preset()
        {
            LeftMargin = 120;
            RightMargin = 120;
            TopMargin = 100;
            BottomMargin = 100;
            SliceRelativeHeight = 0;
            SliceAlpha = 255;
            EdgeColorType = EdgeColorType.SurfaceColor;
            ColorStyle = ColorStyle.Custom;
            ShadowStyle = ShadowStyle.UniformShadow;
            FontSize = 8;
            FitChart = false;

            PopupTextPadding = new Thickness(10);
            PropupTextBackground = Color.FromArgb(200, 255, 255, 255);
            LegendWidth = 200;
            LegenVerMargin = 40;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #region Properties

        /// <summary>
        /// Assigning runs SetData, which removes entries with non-positive values from the very
        /// list assigned, so the getter returns that filtered list.
        /// </summary>
        public List<PieData> Data
        {
            get { return m_data; }
            set { SetData(value); }
        }

        /// <summary>
        /// Leader text around the pie needs wide margins (120 at the sides, 100 at top and bottom);
        /// without leaders the pie gets 40 and 60, so it grows when leaders are off.
        /// </summary>
        public bool IsDrawLeader
        {
            get { return m_isDrawLeader; }
            set
            {
                m_isDrawLeader = value;
                if (m_isDrawLeader)
                {
                    LeftMargin = 120;
                    RightMargin = 120;
                    TopMargin = 100;
                    BottomMargin = 100;
                }
                else
                {
                    LeftMargin = 40;
                    RightMargin = 40;
                    TopMargin = 60;
                    BottomMargin = 60;
                }
                InvalidateVisual();
            }
        }

        public float LeftMargin
        {
            set
            {
                m_leftMargin = value;
                InvalidateVisual();
            }
        }

        public float RightMargin
        {
            set
            {
                m_rightMargin = value;
                InvalidateVisual();
            }
        }

        public float TopMargin
        {
            set
            {
                m_topMargin = value;
                InvalidateVisual();
            }
        }

        public float BottomMargin
        {
            set
            {
                m_bottomMargin = value;
                InvalidateVisual();
            }
        }

        public Thickness PopupTextPadding
        {
            get
            {
                return m_popupText.Padding;
            }
            set
            {
                m_popupText.Padding = value;
            }
        }

        public float LegendWidth{ set { m_legendWidth = value; } }

        /// <summary>
        /// Sets the same value as the legend's top and bottom margin and zero on the sides; the
        /// getter reads back only the top.
        /// </summary>
        public double LegenVerMargin
        {
            get { return legend.Margin.Top; }
            set
            {
                legend.Margin = new Thickness(0, value, 0, value);
            }
        }

        public float[] SliceRelativeDisplacements
        {
            set
            {
                m_relativeSliceDisplacements = value;
                InvalidateVisual();
            }
        }

        public float SliceRelativeHeight
        {
            get { return m_sliceRelativeHeight; }
            set
            {
                m_sliceRelativeHeight = value;
                InvalidateVisual();
            }
        }

        public float InitialAngle
        {
            set
            {
                m_initialAngle = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The alpha is applied to every slice colour inside SetData, so a new value recolours
        /// slices and legend once data exists.
        /// </summary>
        public int SliceAlpha
        {
            get { return m_alpha; }
            set
            {
                m_alpha = value;
                SetData(m_data);
            }
        }

        /// <summary>
        /// The colour style selects the colour queue in SetData, so changing it recolours the
        /// slices and the legend together.
        /// </summary>
        public ColorStyle ColorStyle
        {
            get { return m_colorStyle; }
            set
            {
                m_colorStyle = value;
                SetData(m_data);
            }
        }

        public EdgeColorType EdgeColorType
        {
            set
            {
                m_edgeColorType = value;
                InvalidateVisual();
            }
        }

        public float EdgeLineWidth
        {
            set
            {
                m_edgeLineWidth = value;
                InvalidateVisual();
            }
        }

        public Color PropupTextBackground
        {
            set
            {
                m_popupText.Background = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Read only when CreateLegend builds the legend, so a new size shows after the next
        /// SetData.
        /// </summary>
        public double LegendFontSize
        {
            get
            {
                return m_LegendFontSize;
            }
            set
            {
                m_LegendFontSize = value;
            }
        }

        public ShadowStyle ShadowStyle
        {
            set
            {
                m_shadowStyle = value;
                InvalidateVisual();
            }
        }

        public bool FitChart
        {
            set
            {
                m_fitChart = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// True when any value is non-zero; OnRender uses it to choose between DoDraw and
        /// DrawEmpty. SetData keeps only positive values, so a list that was filtered down to
        /// nothing leaves an empty array and the empty drawing.
        /// </summary>
        private bool HasAnyValue
        {
            get
            {
                if (m_values == null)
                    return false;
                foreach (Decimal value in m_values)
                {
                    if (value != Decimal.Zero)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Non-null values are cast to List&lt;PieData&gt;, which throws InvalidCastException for
        /// any other type. An empty list changes nothing, and null clears the legend and values so
        /// the next render shows the empty state. The getter always returns null.
        /// </summary>
        public object DataObj
        {
            get { return null; }
            set {
                if(value!=null)
                {
                    var list = (List<PieData>)value;
                    if (list.Count > 0)
                    {
                        this.Data = list;
                        this.legend.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    m_legends.Clear();
                    this.legend.Visibility = System.Windows.Visibility.Hidden;
                    m_values = null;
                }
            }
        }

        /// <summary>
        /// 3D is inferred from a positive slice height; setting true uses a height of 0.1, and
        /// false flattens the pie.
        /// </summary>
        public bool Is3D
        {
            get
            {
                return SliceRelativeHeight > 0;
            }
            set
            {
                SliceRelativeHeight = value ? 0.1f : 0f;
            }
        }

        #endregion

        /// <summary>
        /// The fill starts at -1,-1 and spans one pixel more each way, so it covers the bitmap from
        /// its top-left pixel out to its far edges.
        /// </summary>
        private void DrawBackground(Graphics graphics)
        {
            Rectangle rectClient;
            GetClientRect(out rectClient);
            var rect = new RectangleF(-1, -1, rectClient.Width + 1, rectClient.Height + 1);
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(DColor.White))
                graphics.FillRectangle(brush, rect);
        }

        /// <summary>
        /// Offset by the control's Margin and narrowed by the legend width; OnRender sizes the
        /// bitmap from its Width and Height.
        /// </summary>
        private void GetClientRect(out Rectangle rectClient)
        {
            rectClient = new System.Drawing.Rectangle((int)this.Margin.Left, (int)this.Margin.Top, (int)(ActualWidth- m_legendWidth), (int)ActualHeight);
        }

        protected void DoDraw(System.Drawing.Graphics graphics)
        {
            if (m_values == null || m_values.Length == 0)
                return;

            Rectangle rectClient;
            GetClientRect(out rectClient);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Example: a 600 by 400 client area with the leader margins 120/120/100/100 leaves a
            // 360 by 200 pie area placed at (120,100).
            double pieDrawWidth = rectClient.Width - m_leftMargin - m_rightMargin;
            double pieDrawHeight = rectClient.Height - m_topMargin - m_bottomMargin;

            // With leader margins, a client area narrower than 240 or lower than 200 leaves only
            // the white background.
            if (pieDrawWidth <= 0 || pieDrawHeight <= 0)
                return;

            // A new PieChart3D is built on every draw from the current arrays. The previous one is
            // disposed first, and the new one is kept for hit-testing in the mouse handlers.
            if (m_pieChart != null)
                m_pieChart.Dispose();
            // Without colours, the chart is built through the constructor that takes none.
            if (m_colors!=null && m_colors.Length != 0)
                m_pieChart= new PieChart3D(m_leftMargin, m_topMargin, (float)pieDrawWidth, (float)pieDrawHeight,m_values, m_colors,m_sliceRelativeHeight, m_texts);
            else
                m_pieChart = new PieChart3D(m_leftMargin, m_topMargin, (float)pieDrawWidth, (float)pieDrawHeight, m_values, m_sliceRelativeHeight, m_texts);

            m_pieChart.ClientRect = rectClient;
            m_pieChart.FitToBoundingRectangle = m_fitChart;
            m_pieChart.InitialAngle = m_initialAngle;


            m_pieChart.SliceRelativeDisplacements = m_relativeSliceDisplacements;
            m_pieChart.EdgeColorType = m_edgeColorType;
            m_pieChart.EdgeLineWidth = m_edgeLineWidth;
            m_pieChart.ShadowStyle = m_shadowStyle;
            m_pieChart.HighlightedIndex = m_highlightedIndex;
            m_pieChart.IsDrawText = m_isDrawLeader;

            // Slices are drawn before the texts are placed, so the labels appear on top of the
            // pie.
            m_pieChart.Draw(graphics);
            //此处为字体赋值渲染，没有赋值渲染，默认字体很小
            m_pieChart.Font = this.m_font;
            m_pieChart.ForeColor = DColor.Black;
            m_pieChart.PlaceTexts(graphics);
        }

        protected void SetData(List<PieData> dataList)
        {
            // A null list leaves the previous data and drawing as they were.
            if (dataList == null)
                return;

            m_data = dataList;
            double total = 0;

            // Slices with a zero or negative value are removed in place from the caller's list;
            // i-- keeps the loop on the element that moved into the freed slot. total sums the
            // remaining values for the percentages.
            for(int i = 0; i < m_data.Count; i++)
            {
                if(m_data[i].Value<= 0)
                {
                    m_data.RemoveAt(i--);
                    continue;
                }
                total += m_data[i].Value;
            }

            // Counted after the removals, so every array matches the filtered list.
            int count = dataList.Count;
            decimal[] values = new decimal[count];
            DColor[] color = new DColor[count];
            String[] text = new string[count];
            String[] toolTips = new string[count];
            // Each call opens its own colour queue, so colours are handed out from the start of
            // the style's sequence in list order; the queue is released after the loop.
            int colorQueueIndex = ColorUtil.CreateColorQueue(m_colorStyle);
            for (int i = 0; i < m_data.Count;i++)
            {
                PieData data = m_data[i];
                data.Color = DColor.FromArgb(m_alpha, ColorUtil.GetNextColor(colorQueueIndex));
                // If the last slice drew the same colour as the first, the next colour is taken
                // instead, so the two neighbours where the pie closes differ.
                if (i == m_data.Count - 1 && color[0].Equals(data.Color))
                {
                    data.Color = DColor.FromArgb(m_alpha, ColorUtil.GetNextColor(colorQueueIndex));
                }
                values[i] = (decimal)data.Value;
                // Example: values 1, 2 and 1 give a total of 4 and percentages of 25, 50 and 25; a
                // value of 1 out of 3 gives 33.33.
                data.PCT = Math.Round((double)values[i] / total * 100, 2);
                // The three lines of this prompt fill the popup's three Runs in
                // UserControl_MouseMove.
                data.Prompt = string.Format("{0}\n{1}\n{2}%", data.BlockName, data.Value, data.PCT);
                text[i] = data.BlockName;
                color[i] = data.Color;
                toolTips[i] = data.Prompt;
            }
            ColorUtil.DisposeColorQueue(colorQueueIndex);
            // The arrays are replaced together only after all of them are filled, and the legend
            // is rebuilt before the redraw is requested.
            m_values = values;
            m_colors = color;
            m_texts = text;
            m_toolTipTexts = toolTips;
            CreateLegend();
            InvalidateVisual();
        }

        protected void CreateLegend()
        {
            m_legends.Clear();
            for (int index = 0; index < m_data.Count; index++)
            {
                PieData pieData = m_data[index];
                var tb = new TextBlock();
                var inlines = tb.Inlines;
                // Converts the System.Drawing slice colour, alpha included, into a WPF brush, so
                // each legend name shows in its slice colour.
                System.Windows.Media.Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(pieData.Color.A, pieData.Color.R, pieData.Color.G, pieData.Color.B));
                Run run = new Run(pieData.BlockName + "  ")
                {
                    Foreground = brush,
                    FontSize = m_LegendFontSize
                };
                inlines.Add(run);
                m_legends.Add(tb);
            }
        }

        /// <summary>
        /// m_disposed makes repeated calls do nothing; only the PieChart3D is released.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing && m_pieChart != null)
                {
                    m_pieChart.Dispose();
                }

                m_disposed = true;
            }
        }

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            base.OnRender(dc);

            Rectangle rectClient;
            GetClientRect(out rectClient);
            if (rectClient.Width <= 0 || rectClient.Height <= 0)
                return;
            displayImage.Width = rectClient.Width;
            displayImage.Height = rectClient.Height;

            // A fresh bitmap is created at client size on each render. Bgr24 matches the byte
            // order of the 24-bit GDI+ format, so the Bitmap built over BackBuffer with the same
            // stride lets GDI+ draw straight into the WPF bitmap's pixels.
            var bitmap = new WriteableBitmap(rectClient.Width, rectClient.Height, 72, 72, System.Windows.Media.PixelFormats.Bgr24, null);
            displayImage.Source = bitmap;
            // The back buffer stays locked while GDI+ writes into it, until Unlock after the dirty
            // rectangle is added.
            bitmap.Lock();
            var memBitmap = new Bitmap(rectClient.Width, rectClient.Height, bitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, bitmap.BackBuffer);

            System.Drawing.Graphics graphics = Graphics.FromImage(memBitmap);
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            DrawBackground(graphics);
            if (HasAnyValue)
            {
                DoDraw(graphics);
            }
            else
            {
                DrawEmpty(graphics);
            }

            graphics.Flush();


            // The Graphics and the wrapping Bitmap are released before Unlock; the drawn pixels
            // stay in the WriteableBitmap's buffer.
            graphics.Dispose();
            memBitmap.Dispose();
            // The dirty rectangle is in bitmap coordinates, so it starts at 0,0 whatever the Margin.
            bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, rectClient.Width, rectClient.Height));
            bitmap.Unlock();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Closing before reopening makes the popup move to the current mouse position.
            m_popup.IsOpen = false;
            m_popup.IsOpen = true;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_popup.IsOpen = false;
            // Clearing the highlight and invalidating redraws the pie with no slice marked.
            m_highlightedIndex = -1;
            UpdateLayout();
            InvalidateVisual();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_pieChart != null && m_values !=null && m_values.Length != 0)
            {
                // The position relative to this control is what the chart's hit test receives.
                Point p = Mouse.GetPosition(this);

                int itemIndex = m_pieChart.FindPieSliceUnderPoint(new PointF((float)p.X,(float)p.Y));
                // The chart is redrawn only when the slice under the cursor changes. -1 is treated
                // as no slice.
                if (itemIndex != m_highlightedIndex)
                {
                    m_highlightedIndex = itemIndex;
                    UpdateLayout();
                    InvalidateVisual();
                }
                if (m_highlightedIndex != -1)
                {
                    // Splitting the prompt gives its name, value and percentage lines; every Run
                    // except the last gets a trailing newline, so the popup shows them on separate
                    // lines.
                    var ss = m_toolTipTexts[m_highlightedIndex].Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var inlines = m_popupText.Inlines;
                    // The Runs are copied into an array first, and their texts are then set by
                    // position.
                    Run[] runs = new Run[inlines.Count()];
                    int index = 0;
                    foreach (Run run in inlines)
                    {
                        runs[index++] = run;
                    }
                    for (index = 0; index < runs.Length; index++)
                    {
                        if (index == runs.Length - 1)
                        {
                            runs[index].Text = ss[index];
                            continue;
                        }
                        runs[index].Text = ss[index] + "\n";
                    }
                    m_popup.IsOpen = false;
                    m_popup.IsOpen = true;
                }
                else
                {
                    m_popup.IsOpen = false;
                }
            }
        }
    }
}
