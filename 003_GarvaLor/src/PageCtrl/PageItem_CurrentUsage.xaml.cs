/*
 * Shows current product usage: an overview grid, a details grid and a step chart of each product's
 * usage trend. Refreshes come from a 30-second DispatcherTimer while auto-update is checked, from
 * the update button and from the menu. Update refills both grids, reads the trend points and
 * licence counts from DbHelper, and passes the converted series to the chart together with the
 * highest licence count. The page settings hold only the auto-update and 3D flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Charts;
using GarvaLor;

namespace PageCtrl
{
    /// <summary>
    /// PageItem_CurrentUsage.xaml 的交互逻辑
    /// </summary>
    public partial class PageItem_CurrentUsage : PageControl, IPageBase, IUpdateControlBase
    {
        DispatcherTimer m_timer;
        private Dictionary<string, Color> m_proColorDic = null;
        ResourceDictionary m_langDic;
        public PageItem_CurrentUsage(ResourceDictionary langDict) : base(langDict)
        {
            this.InitializeComponent();

            // The timer is created stopped; the auto-update checkbox handler below starts and
            // stops it.
            m_timer = new DispatcherTimer();
            m_timer.Interval = new System.TimeSpan(0, 0, 30);
            m_timer.Tick += M_timer_Tick;

            InitializeUpdateControl();
        }

        /// <summary>
        /// Chains to the constructor above so that ctrl_Update and its handlers exist before the
        /// flags are copied into it.
        /// </summary>
        public PageItem_CurrentUsage(PageItemSettings settings, ResourceDictionary langDict) : this(langDict)
        {
            PageSetting = settings;
            m_langDic = langDict;
        }

        #region UpdateControl Initializer
        public void InitializeUpdateControl()
        {
            ctrl_Update.OnCheckAutoUpdate += (bool bChecked) =>
            {
                if (bChecked)
                {
                    m_timer.Start();
                }
                else
                {
                    m_timer.Stop();
                }
            };

            // The 3D flag is applied and redrawn at once, without requerying data.
            ctrl_Update.OnCheck3DView += (bool bChecked) =>
            {
                sl_charts.Set3DShow(bChecked);
                sl_charts.UpdateView();
            };

            ctrl_Update.OnUpdate += (PublicMethods.ExportType eType, string szFileFilter) =>
            {
                Update();
            };

            ctrl_Update.OnPrint += (PublicMethods.ExportType eType, string szFileFilter) =>
            {
                PublicMethods.ExportGridData(grd_usingStatusDetails, eType, szFileFilter, m_langDic);
            };
        }
        #endregion

        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so Update can fill the grids directly.
        /// </summary>
        private void M_timer_Tick(object sender, EventArgs e)
        {
            Update();
        }

        #region IPageBase 成员
        public PageItemSettings PageSetting
        {
            set
            {
                ctrl_Update.IsAutoUpdate = value.IsAutoUpdate;
                ctrl_Update.Is3DView = value.IsShow3DView;
            }
            // Builds a new settings object on each read. FilterObj is always null here.
            get
            {
                PageItemSettings settings = new PageItemSettings();

                settings.FilterObj = null;
                settings.IsAutoUpdate = ctrl_Update.IsAutoUpdate;
                settings.IsShow3DView = ctrl_Update.Is3DView;

                return settings;
            }
        }

        public void Update()
        {
            DataFactory.FillDataGridData(ENUM_QueryType.ProUsingStatus, grd_usingStatusOverview, ProductOem.kInvalid);
            DataFactory.FillDataGridData(ENUM_QueryType.ProUsingDetails, grd_usingStatusDetails, ProductOem.kInvalid);

            // 刷新并填充Charts
            sl_charts.Set3DShow(ctrl_Update.Is3DView);

            List<ProUsageTrend> proTrendList;
            DbHelper.GetStepChartsData(out proTrendList);
            if (proTrendList == null)
            {
                // With no trend list the chart is given null data and a maximum of 0, and the
                // method returns before any licence lookups.
                sl_charts.SetData(null, 0, ref m_proColorDic, false);
                return;
            }

            // Dictionary.Add throws on a repeated key, so each product name in the trend list must
            // be unique.
            Dictionary<string, List<CLineData>> lineDataList = new Dictionary<string, List<CLineData>>(proTrendList.Count);

            int nMax = 0;
            foreach (ProUsageTrend proTrend in proTrendList)
            {
                string proName = proTrend.ProductName;
                // A product with no trend gets no line but is still counted toward the maximum
                // below.
                if (proTrend.Trend != null)
                {
                    List<TimeStamp_Counter> pts = proTrend.Trend;
                    if (pts != null)
                    {
                        List<CLineData> lds = new List<CLineData>();
                        for (int i = 0; i < pts.Count; i++)
                        {
                            lds.Add(new CLineData(pts[i].Time, pts[i].Counter));
                        }
                        lineDataList.Add(proName, lds);
                    }
                    else
                    {
                        lineDataList.Add(proName, null);
                    }
                }

                int tempCount;
                // The chart's upper bound is the largest licence count among the products.
                // Example: counts 10 and 25, with a third lookup failing, give nMax 25. A failed
                // lookup shows its status and leaves nMax unchanged.
                ErrorStatus eue = DbHelper.SelectProductLicences(proName, out tempCount);
                if (eue != ErrorStatus.kSuccessful)
                {
                    MessageBox.Show(eue.ToString());
                    continue;
                }
                if (tempCount > nMax)
                    nMax = tempCount;
            }
            // m_proColorDic is passed by reference, so the chart can replace the map that
            // GetProColorDic returns.
            sl_charts.SetData(lineDataList, nMax, ref m_proColorDic, true);
            
        }
        #endregion

        #region 提供外部接口
        /// <summary>
        /// Both arguments are ignored; a menu check only runs a full Update.
        /// </summary>
        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, Color> proColorDic = null)
        {
            Update();
        }

        /// <summary>
        /// Returns whatever m_proColorDic holds. It starts null and changes only through the ref
        /// arguments in Update.
        /// </summary>
        public Dictionary<string, Color> GetProColorDic()
        {
            return m_proColorDic;
        }
        #endregion

        private void Tab_usingDetailContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // e.Source == TabControl
            if (e.Source == tab_usingDetailContainer)
            {
                // SelectionChanged also bubbles up from selectors inside the tabs, hence the
                // source check. The refill of the details grid is queued on the dispatcher and
                // runs only when the second tab is selected.
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    if (tab_usingDetailContainer.SelectedIndex == 1)
                    {
                        DataFactory.FillDataGridData(ENUM_QueryType.ProUsingDetails, grd_usingStatusDetails, ProductOem.kInvalid);
                    }
                }));           
            }
            // OnTabChanged is called for every selection change, including those bubbled up from
            // inner controls.
            OnTabChanged(sender, e);
        }
    }
}
