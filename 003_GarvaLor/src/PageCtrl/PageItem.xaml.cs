/*
 * Builds one analysis page: depending on the page style it creates a fixed set of charts, hands
 * them to the charts manager as tabs and gives their names to the filter control, whose
 * output-mode combo then picks the visible chart by the same index. The update control drives the
 * page: its update button makes UpdateChartsData refresh the shared data with the current filter,
 * let every chart pull its data, and, on the usage-trend page only, turn the selected chart's
 * per-product points into one row per time period. Those rows feed a date grid, narrowed by the
 * product combo, and a one-row statistics grid. PageSetting reads and writes the filter, 3D flag
 * and output mode as one settings object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace PageCtrl
{
    /// <summary>
    /// Interaction logic for PageItem.xaml
    /// </summary>
    public partial class PageItem : PageControl
    {
        /// <summary>
        /// 存储有序的列表数据，key为产品名
        /// </summary>
        private Dictionary<string, List<GarvaLor.ChartDataForList>> m_listDataDic;
        
        /// <summary>
        /// Language resources passed to the export routine when the date grid is printed.
        /// </summary>
        private ResourceDictionary m_langDic;
        /// <summary>
        /// Charts of this page in output-mode order; index i matches tab i in ctrl_Manager and
        /// entry i of the output-mode combo.
        /// </summary>
        protected List<ChartsCtrl> m_chartsCtrls;
        /// <summary>
        /// The page style, which chooses the charts and whether list data is built.
        /// </summary>
        protected GarvaLor.ProjectPage m_projectPage;

        /// <summary>
        /// Product colour map handed in by UpdateOnMenuCheck; it may be null.
        /// </summary>
        public Dictionary<string, System.Drawing.Color> ProColorDic { get; set; }

        public PageItem(ResourceDictionary langDict)
            : base(langDict)
        {
            InitializeComponent();
            // Init must run before either style method, since it creates m_chartsCtrls.
            Init();

            InitializeUpdateControl();

            // When the filter data changes, the filter control re-reads its user filter data.
            this.OnFilterDataChanged += PageItem_OnFilterDataChanged;
        }

        public PageItem(PageItemSettings settings, GarvaLor.ProjectPage pageName, ResourceDictionary langDict)
            : this(langDict)
        {
            // The first constructor has already run, so controls and the chart list exist. Order
            // matters: charts are built before the filter gets their names, and PageSetting is
            // applied last so its output mode indexes into those entries.
            m_projectPage = pageName;
            this.InitChartsManagerByStyle(pageName);
            this.InitChartsFilterByStyle(pageName);

            this.PageSetting = settings;

            m_langDic = langDict;
        }
        
        /// <summary>
        /// 初始化更新控件
        /// </summary>
        public void InitializeUpdateControl()
        {
            // Toggling 3D applies to every chart that has a chart object.
            ctrl_Update.OnCheck3DView += delegate(bool bChecked)
            {
                m_chartsCtrls.ForEach(
                    (cc) =>
                    {
                        if (cc.ChartsObject != null)
                            cc.ChartsObject.Is3D = bChecked;
                    }
                );
            };

            // The export type and file filter are not used here; only printing uses them.
            ctrl_Update.OnUpdate += delegate(GarvaLor.PublicMethods.ExportType eType,string szFileFilter)
            {
                UpdateChartsData();
            };

            ctrl_Update.OnPrint += delegate(GarvaLor.PublicMethods.ExportType eType,string szFileFilter)
            {
                // Exports whatever rows are currently bound to the date grid, so the printout
                // follows the product combo selection.
                GarvaLor.PublicMethods.ExportGridData(dtGrd_sumByDate, eType, szFileFilter, m_langDic);
            };
        }
        
        protected void Init()
        {
            m_chartsCtrls = new List<ChartsCtrl>();
            // Output-mode index i selects chart tab i; -1, meaning no selection, is ignored.
            ctrl_Filter.OutMode_SelectionChanged(
                   (obj, e) =>
                   {
                       ComboBox cmb = obj as ComboBox;
                       if (cmb.SelectedIndex == -1)
                           return;

                       ctrl_Manager.SelectChartsByIndex(cmb.SelectedIndex);
                   }
                );
        }
               
        /// <summary>
        /// 在显示后更新，每次显示都需要重新获取数据
        /// </summary>
        /// <param name="proColorDic">各产品颜色dictionary</param>
        /// <param name="uniformSettings">整个Dialog统一的Setting(起始时间，结束时间，产品，用户名等)</param>
        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, Color> proColorDic = null)
        {
            this.ProColorDic = proColorDic;
            // The product combo is refilled each time the page is shown.
            this.FillProductComboData(cmb_productCombo,true);

            //把Main 面板上的选项交给各Page以进行统一
            if (uniformSettings != null)
            {
                // The getter returns a snapshot from the controls; the dialog-wide options are
                // merged into it and only the merged filter is written back, so the 3D flag and
                // output mode stay as they are.
                PageItemSettings settings = this.PageSetting;
                GarvaLor.PublicMethods.SetFilterWithUniform(settings, uniformSettings);
                ctrl_Filter.FilterObject = settings.FilterObj;
            }
        }

        private void PageItem_OnFilterDataChanged()
        {
            // Guards against the event arriving while ctrl_Filter is not set.
            if (ctrl_Filter != null)
            {
                ctrl_Filter.InitUserFilterData();
            }
        }

        public PageItemSettings PageSetting
        {
            get 
            {
                // A new object is built on every read, so changing its properties does not touch
                // the controls; assign PageSetting to apply changes.
                return new PageItemSettings()
                {
                    FilterObj = ctrl_Filter.FilterObject,
                    IsShow3DView = ctrl_Update.Is3DView,
                    OutputForm = ctrl_Filter.cmb_outputMode.SelectedIndex
                };
            }
            set 
            {
                ctrl_Update.Is3DView = value.IsShow3DView;
                ctrl_Filter.FilterObject = value.FilterObj;
                // Setting the output-mode index also switches the shown chart through the
                // selection handler wired in Init.
                ctrl_Filter.cmb_outputMode.SelectedIndex = value.OutputForm;
            }
        }

        /// <summary>
        /// 根据页面风格初始化图表管理控件
        /// </summary>
        /// <param name="style">页面风格</param>
        public void InitChartsManagerByStyle(GarvaLor.ProjectPage style)
        {
            // The chart list is rebuilt from scratch; a style not handled below leaves it empty,
            // and ctrl_Manager.Init then shows no charts.
            m_chartsCtrls.Clear();

            switch (style)
            {
                case GarvaLor.ProjectPage.UsageTrend:

                    // Both usage-trend charts use the same data converter and differ only in line
                    // type.
                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "折线图",
                         new Charts.StepLineCharts(this,Charts.LineType.kTilting),
                         GarvaLor.DataFactory.ConvertDataTo_UsageTrend_StepCharts
                        )
                    );

                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "波形图",
                         new Charts.StepLineCharts(this, Charts.LineType.kHorz),
                         GarvaLor.DataFactory.ConvertDataTo_UsageTrend_StepCharts
                        )
                    );

                    // Only the usage-trend page shows the list tab and allows printing the date
                    // grid.
                    tblItem_list.Visibility = Visibility.Visible;
                    ctrl_Update.btn_print.IsEnabled = true;
                    break;
                case GarvaLor.ProjectPage.EfficencyAnalysis:
                    
                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "横条图(全部)",
                         new Charts.HorColumnCharts(200)
                         {
                             ChartStyle = Charts.ChartStyle.Stack
                         },
                         GarvaLor.DataFactory.ConvertDataTo_EfficencyAnalysis_HorColumnCharts_All
                        )
                    );

                    m_chartsCtrls.Add(
                       new ChartsCtrl(
                        "饼状图(全部)",
                        new Charts.PieCharts(),
                        GarvaLor.DataFactory.ConvertDataTo_EfficencyAnalysis_PieCharts
                       )
                    );

                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "横条图(按产品)",
                         new Charts.HorColumnCharts(200)
                         {
                             ChartStyle = Charts.ChartStyle.Stack
                         },
                         GarvaLor.DataFactory.ConvertDataTo_EfficencyAnalysis_HorColumnCharts_Classify
                        )
                    );

                    ctrl_Update.btn_print.IsEnabled = false;
                    break;
                case GarvaLor.ProjectPage.UsedTimeAnalysis:
                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "横条图(并列)",
                         new Charts.HorColumnCharts(100)
                         {
                             ChartStyle = Charts.ChartStyle.Juxtaposition
                         },
                         GarvaLor.DataFactory.ConvertDataTo_UsedTimeAnalysis_HorColumnCharts_Juxt
                        )
                    );
                    m_chartsCtrls.Add(
                        new ChartsCtrl(
                         "横条图(堆栈)",
                         new Charts.HorColumnCharts(100)
                         {
                             ChartStyle = Charts.ChartStyle.Stack
                         },
                         GarvaLor.DataFactory.ConvertDataTo_UsedTimeAnalysis_HorColumnCharts_Stack
                        )
                    );

                    ctrl_Update.btn_print.IsEnabled = false;
                    break;
            }

            // Tabs are created in list order, which fixes each chart's output-mode index.
            ctrl_Manager.Init(m_chartsCtrls);
        }

        /// <summary>
        /// 根据页面风格初始化过滤条件控件
        /// </summary>
        /// <param name="style">页面风格</param>
        public void InitChartsFilterByStyle(GarvaLor.ProjectPage style)
        {
            // Must run after InitChartsManagerByStyle, because the names come from the charts
            // already in the manager.
            ctrl_Filter.Init(style, ctrl_Manager.GetChartsNameArray());
        }

        /// <summary>
        /// 更新图表数据
        /// </summary>
        public void UpdateChartsData()
        {
            //更新这个先，以更新到图表（当过滤后的数据为空时，还是需要更新图表的）
            m_chartsCtrls.ForEach(
                  (cc) =>
                  {
                      if (cc.ChartsObject != null)
                          cc.ChartsObject.Is3D = ctrl_Update.Is3DView;
                  }
              );

            //更新数据
            GarvaLor.DataFactory.UpdateData(ctrl_Filter.FilterObject);
            
            // Each chart's data method runs after the shared data was refreshed for the current
            // filter, so the converters see the new data.
            ctrl_Manager.UpdateData();

            //只有使用趋势功能进行二叉显示（折线图，波形图），V1.103
            if (m_projectPage != GarvaLor.ProjectPage.UsageTrend) return;
                  
            foreach (ChartsCtrl itrCC in m_chartsCtrls)
            {
                if (itrCC.ChartsObject !=  null)
                {
                    // GetType compares the exact type, so only StepLineCharts itself, not a
                    // derived type, gets the axis range.
                    if (itrCC.ChartsObject.GetType() == typeof(Charts.StepLineCharts))
                    {
                        // The horizontal axis starts at the filter start and spans up to the
                        // filter end; a filter from one midnight to the third midnight after it
                        // gives a three-day span.
                        TimeSpan tSpan = this.PageSetting.FilterObj.EndTime - this.PageSetting.FilterObj.StartTime; 
                               
                        (itrCC.ChartsObject as Charts.StepLineCharts).SetHorizontalData(this.PageSetting.FilterObj.StartTime,tSpan);
                    }
                }
            }

            //获取折现图的数据
            if (m_chartsCtrls[ctrl_Filter.cmb_outputMode.SelectedIndex].ChartsObject == null
                || m_chartsCtrls[ctrl_Filter.cmb_outputMode.SelectedIndex].ChartsObject.DataObj == null)
            {
                // With no chart object or no data for the selected output mode, the list data is
                // set to null.
                m_listDataDic = null;
            }
            else
            {
                // DataObj must be a per-product dictionary of line points; any other type becomes
                // null through as, and the conversion then returns null.
                Dictionary<string, List<Charts.CLineData>> chartData = m_chartsCtrls[ctrl_Filter.cmb_outputMode.SelectedIndex].ChartsObject.DataObj as Dictionary<string, List<Charts.CLineData>>;

                //获取列表数据
                m_listDataDic = ConvertChartDataToListData(chartData);

                //显示列表数据         
                DisplayListData();
            }         
            
        }

        public GarvaLor.ProjectPage GetPageName()
        {
            return this.m_projectPage;
        }

        /// <summary>
        /// 把图标数据转换到列表数据
        /// </summary>
        private Dictionary<string, List<GarvaLor.ChartDataForList>> ConvertChartDataToListData(Dictionary<string, List<Charts.CLineData>> chartData)
        {
            // Produces one row per time period for each product, in period order: a point whose
            // time equals the period start supplies the usage, otherwise the last matched usage is
            // repeated.
            if (chartData == null)
                return null;

            //Kery为产品名
            Dictionary<string, List<GarvaLor.ChartDataForList>> listDataDic = new Dictionary<string, List<GarvaLor.ChartDataForList>>();


            // Period start times, each derived from the filter start plus a whole number of units.
            List<DateTime> start2EndDateList = new List<DateTime>();
            // Stays -1 for any other unit, so the loop below adds no periods.
            int iTotalElement = -1;
            bool bFillEmpty = true; //在该时间点上找不到依据的数据，进行空填充

            switch (ctrl_Filter.FilterObject.StatUnits)
            {
                case GarvaLor.ChartFilter.eTimeUnits.Month:
                    // Both end months count: a start in month 11 and an end in month 2 of the next
                    // year gives 1*12 + 2 - 11 + 1 = 4 periods.
                    iTotalElement = (ctrl_Filter.FilterObject.EndTime.Year - ctrl_Filter.FilterObject.StartTime.Year) * 12
                        + ctrl_Filter.FilterObject.EndTime.Month - ctrl_Filter.FilterObject.StartTime.Month + 1;
                    break;
                case GarvaLor.ChartFilter.eTimeUnits.Day:
                    // A span from one day's start to the third day's 23:59:59 is about 2.99999
                    // days, which rounds to 3 periods.
                    iTotalElement = (int)Math.Round((ctrl_Filter.FilterObject.EndTime - ctrl_Filter.FilterObject.StartTime).TotalDays, 0);
                    break;
                case GarvaLor.ChartFilter.eTimeUnits.Hour:
                    // Whole days are rounded before multiplying, so the same three-day span gives
                    // 3 * 24 = 72 hourly periods.
                    iTotalElement = (int)Math.Round((ctrl_Filter.FilterObject.EndTime - ctrl_Filter.FilterObject.StartTime).TotalDays, 0) * 24;
                    break;
                default:
                    break;
            }

            //从idx = 0开始有效 
            //每天的数据start为当天的0时0分0秒，end是当天23时59分59秒
            //如果用Add方法直接往参数上累加，得到的数据是错听的（会把原来的结尾秒也加上一天
            for (int i = 0; i < iTotalElement; i++)
            {
                switch (ctrl_Filter.FilterObject.StatUnits)
                {
                    case GarvaLor.ChartFilter.eTimeUnits.Month:
                        // AddMonths keeps the day and time of StartTime, clamping the day when a
                        // month is shorter.
                        start2EndDateList.Add(ctrl_Filter.FilterObject.StartTime.AddMonths(i));
                        break;
                    case GarvaLor.ChartFilter.eTimeUnits.Day:
                        start2EndDateList.Add(ctrl_Filter.FilterObject.StartTime.AddDays(i));
                        break;
                    case GarvaLor.ChartFilter.eTimeUnits.Hour:
                        start2EndDateList.Add(ctrl_Filter.FilterObject.StartTime.AddHours(i));
                        break;
                    default:
                        break;
                }

            }

            //如果时间总单位为零
            if (start2EndDateList.Count == 0)
            {
                // Only the month unit gets a single period when the list is empty; for day or hour
                // a span that rounds to zero days leaves no periods, and each product then gets an
                // empty row list.
                if (ctrl_Filter.FilterObject.StatUnits == GarvaLor.ChartFilter.eTimeUnits.Month)
                {
                    start2EndDateList.Add(ctrl_Filter.FilterObject.StartTime);
                }
            }
            
            //共享开始结束时间
            chartData.Keys.ToList().ForEach(
                (key) =>
                {
                    //用来存储指定产品的列表数据
                    List<GarvaLor.ChartDataForList> listDataList = new List<GarvaLor.ChartDataForList>();

                    //对每个时间点进行填充
                    double szLastUsage = 0;
                    // szLastUsage starts at 0, so periods before a product's first matched point
                    // show 0.
                    start2EndDateList.ForEach(date =>
                    {
                        // Each period is filled unless a point below matches it.
                        bFillEmpty = true;
                        // Only exact equality with a point's m_time counts, so a point not aligned
                        // to a period start never appears in the list.
                        for (int i = 0; i < chartData[key].Count; i++)
                        {
                            //找到起始时间和结束时间，填充该时间点上的数值
                            if (date == chartData[key][i].m_time)
                            {
                                GarvaLor.ChartDataForList ucdfl = new GarvaLor.ChartDataForList();

                                switch (ctrl_Filter.FilterObject.StatUnits)
                                {
                                    case GarvaLor.ChartFilter.eTimeUnits.Month:
                                        // Year-first, zero-padded date strings sort as text in
                                        // time order, which DisplayListData relies on.
                                        ucdfl.Date = date.ToString("yyyy-MM");
                                        break;
                                    case GarvaLor.ChartFilter.eTimeUnits.Day:
                                        ucdfl.Date = date.ToString("yyyy-MM-dd");
                                        break;
                                    case GarvaLor.ChartFilter.eTimeUnits.Hour:
                                        ucdfl.Date = date.ToString("yyyy-MM-dd HH:mm:ss");
                                        break;
                                    default:
                                        break;
                                }


                                ucdfl.Product = key;
                                // The row shows the value rounded to three decimals, while
                                // szLastUsage keeps the unrounded value for filling.
                                ucdfl.Usage = Math.Round(chartData[key][i].m_nCount, 3);

                                //用作空数据填充的依据
                                szLastUsage = chartData[key][i].m_nCount;

                                listDataList.Add(ucdfl);

                                bFillEmpty = false;
                                // The first matching point wins; later points with the same time
                                // are ignored.
                                break;
                            }
                            else
                            {
                                bFillEmpty = true;
                            }
                        }
                        // Fill example: points at periods 1 and 3 with usage 5 and 7 give the rows
                        // 0, 5, 5, 7 for periods 0 to 3.
                        if (bFillEmpty == true)
                        {
                            GarvaLor.ChartDataForList ucdfl = new GarvaLor.ChartDataForList();

                            switch (ctrl_Filter.FilterObject.StatUnits)
                            {
                                case GarvaLor.ChartFilter.eTimeUnits.Month:
                                    ucdfl.Date = date.ToString("yyyy-MM");
                                    break;
                                case GarvaLor.ChartFilter.eTimeUnits.Day:
                                    ucdfl.Date = date.ToString("yyyy-MM-dd");
                                    break;
                                case GarvaLor.ChartFilter.eTimeUnits.Hour:
                                    ucdfl.Date = date.ToString("yyyy-MM-dd HH:mm:ss");
                                    break;
                                default:
                                    break;
                            }

                            ucdfl.Product = key;
                            //了解量按照设计的样子的话都是有小数的
                            ucdfl.Usage = Math.Round(szLastUsage, 3);

                            listDataList.Add(ucdfl);
                        }

                    });
                    // Keys come from chartData, so each product is added once.
                    listDataDic.Add(key, listDataList);


                }
            );

            UpdateDataListNo(listDataDic);
            
            return listDataDic;
        }

        /// <summary>
        /// Numbers each product's rows from 1 in their current order, separately for each product.
        /// </summary>
        private void UpdateDataListNo(Dictionary<string, List<GarvaLor.ChartDataForList>> dataDic)
        {
            dataDic.Keys.ToList().ForEach(
                (key) =>
                {
                    int iIndex = 1;
                    dataDic[key].ForEach(
                        data =>
                        {
                            data.No = iIndex++;
                        }
                     );
                }
            );
        }
        /// <summary>
        /// Product combo index last shown in the list; lets the selection handler skip a repeat of
        /// it.
        /// </summary>
        private int m_lastIndex = -1;
        private void Cmb_productCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips an empty selection, a repeat of the product already shown, selection events
            // bubbling up from a TabControl, and any time before list data exists.
            if (cmb_productCombo.SelectedIndex == -1 ||
                cmb_productCombo.SelectedIndex == m_lastIndex ||
                e.Source.GetType() == typeof(TabControl) ||
                m_listDataDic == null
                ) return;

            DisplayListData();
        }

        private void DisplayListData()
        {
            // Recorded first, so choosing the same index again is ignored until a refresh calls
            // this method directly.
            m_lastIndex = cmb_productCombo.SelectedIndex;

            // Index 0 shows all products together: their rows are merged, ordered by date string
            // and numbered 1..n across all products.
            if (cmb_productCombo.SelectedIndex == 0)
            {
                List<GarvaLor.ChartDataForList> dataList = new List<GarvaLor.ChartDataForList>();

                m_listDataDic.Keys.ToList().ForEach(
                    (key) =>
                    {
                        dataList.AddRange(m_listDataDic[key]);
                    }
                 );

                // OrderBy is stable, so rows of the same period keep the order of the product
                // keys.
                dataList = dataList.OrderBy(x => x.Date).ToList();

                int iIndex = 1;
                dataList.ForEach(
                    data =>
                    {
                        data.No = iIndex++;
                    }
                );

                this.dtGrd_sumByDate.ItemsSource = dataList;
            }
            else
            {
                // Each product's rows are numbered from 1 again before a single product is shown.
                UpdateDataListNo(m_listDataDic);

                // A selected product with no list data clears both grids.
                if (!m_listDataDic.Keys.Contains(cmb_productCombo.SelectedItem))
                {
                    this.dtGrd_sumByDate.ItemsSource = null;
                    this.dtGrd_statistics.ItemsSource = null;
                    return;
                }
                this.dtGrd_sumByDate.ItemsSource = m_listDataDic[cmb_productCombo.SelectedItem.ToString()];
            }
            
            List<GarvaLor.ChartDataForList> itemList = this.dtGrd_sumByDate.ItemsSource as List<GarvaLor.ChartDataForList>;

            // A sorted copy: the first row is the minimum and the last row is the maximum. With no
            // rows there are no statistics.
            itemList = itemList.OrderBy(x => x.Usage).ToList();
            if (itemList.Count == 0)
            {
                this.dtGrd_statistics.ItemsSource = null;
                return;
            }

            // Statistics example: usages 2, 5 and 8 give total 15, maximum 8, minimum 2 and
            // average 5.
            double dTotal = 0;
            itemList.ForEach(data => { dTotal += data.Usage; });

            SummaryListData sumData = new SummaryListData();

            sumData.TotalUsage = dTotal;
            sumData.MaximumUsage = itemList[itemList.Count - 1].Usage;
            sumData.MinimumUsage = itemList[0].Usage;
            // Only the average is rounded here; the total sums row values that were already
            // rounded to three decimals.
            sumData.AverageUsage = Math.Round(dTotal / itemList.Count, 3);

            dtGrd_statistics.ItemsSource = new List<SummaryListData>() { sumData };
        }

        /// <summary>
        /// Row type for the statistics grid, which is given at most one row.
        /// </summary>
        private class SummaryListData
        {
            public double TotalUsage { get; set; }
            public double MaximumUsage { get; set; }
            public double MinimumUsage { get; set; }
            public double AverageUsage { get; set; }
        }

        /// <summary>
        /// Selection events bubble, so a combo box inside a tab also raises this event; such events
        /// are marked handled and not treated as a tab change.
        /// </summary>
        private void Tbl_dispaly_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //当前台选择控件触发显示Tab的切换时，直接返回
            if (e.Source.GetType() == typeof(ComboBox))
            {
                e.Handled = true;  
                return;
            }
            // Real tab changes are forwarded to the base page's handler.
            OnTabChanged(sender, e);
        }
    }
}
