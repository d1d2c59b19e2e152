/*
 * Hosts a set of charts as tabs whose headers are collapsed, so which chart shows is chosen only
 * by setting the selected index from outside. Each added chart is stored twice at the same
 * position: its ChartsCtrl in m_chartsCtrlList and its wrapping TabItem in m_itemSource, which is
 * the tab control's items source. Init fills both from a sequence, UpdateData pulls fresh data
 * into every chart that has a data method, and the name array lists the charts in tab order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace PageCtrl
{
    /// <summary>
    /// Interaction logic for ChartsManager.xaml
    /// </summary>
    public partial class ChartsManager : UserControl
    {
        /// <summary>
        /// Kept in step with m_itemSource: entry i describes the chart shown by tab i, and every
        /// add, remove and clear changes both lists together.
        /// </summary>
        protected List<ChartsCtrl> m_chartsCtrlList;

        protected ObservableCollection<TabItem> m_itemSource;

        public ChartsManager()
        {
            InitializeComponent();

            Init();
        }

        protected void Init()
        {
            m_chartsCtrlList = new List<ChartsCtrl>();
            m_itemSource = new ObservableCollection<TabItem>();

            // Binding the observable collection makes later adds and removes show up in the tab
            // control without resetting ItemsSource.
            tbl_container.ItemsSource = m_itemSource;
        }

        /// <summary>
        /// 初始化图表管理控件
        /// </summary>
        /// <param name="chartsCtrls">图表控制数组</param>
        public void Init(IEnumerable<ChartsCtrl> chartsCtrls)
        {
            // Previous charts are always dropped first, so a null or empty sequence leaves the
            // manager with no tabs.
            ClearCharts();

            if (chartsCtrls == null || chartsCtrls.Count() <= 0)
                return;

            foreach (ChartsCtrl item in chartsCtrls)
            {
                AddCharts(item);
            }

            // Selects the first chart; this line is reached only when at least one chart was
            // added.
            tbl_container.SelectedIndex = 0;
        }
        
        /// <summary>
        /// 更新数据（有绑定的数据才会更新）
        /// </summary>
        public void UpdateData()
        {
            if (m_chartsCtrlList == null || m_chartsCtrlList.Count <= 0)
                return;

            for (int iIndex = 0; iIndex < m_chartsCtrlList.Count; iIndex++)
            {
                ChartsCtrl chartsCtrl = m_chartsCtrlList[iIndex];

                // Charts without a data method keep their current DataObj.
                if (chartsCtrl.GetDataMethod == null)
                    continue;

                // The method runs on every UpdateData call, so it must return the data for the
                // current filter state.
                chartsCtrl.ChartsObject.DataObj = chartsCtrl.GetDataMethod();
            }
        }
        /// <summary>
        /// 添加图表
        /// </summary>
        /// <param name="chartsCtrl">图表控制对象</param>
        public void AddCharts(ChartsCtrl chartsCtrl)
        {
            m_chartsCtrlList.Add(chartsCtrl);
            // A null ChartsObject still gets a tab with an empty Grid, so both lists keep the same
            // length and indexes.
            Grid grid = new Grid();
            if (chartsCtrl.ChartsObject != null)
                grid.Children.Add(chartsCtrl.ChartsObject as UserControl);
            // Collapsed hides the tab header; the content still shows when the tab is selected by
            // index.
            TabItem tabItem = new TabItem
            {
                Visibility = Visibility.Collapsed,
                Content = grid,
            };

            m_itemSource.Add(tabItem);
        }
        
        /// <summary>
        /// 删除图表
        /// </summary>
        /// <param name="name">图表名称</param>
        public void RemoveCharts(string name)
        {
            // Only the first chart with the given name is removed; no match leaves everything
            // unchanged.
            int iIndex = m_chartsCtrlList.FindIndex(chartsName => chartsName.Name.Equals(name));

            if (iIndex == -1)
                return;

            m_chartsCtrlList.RemoveAt(iIndex);
            // The same index is valid here because both lists are kept in step.
            m_itemSource.RemoveAt(iIndex);
        }

        /// <summary>
        /// 清除所有图表
        /// </summary>
        public void ClearCharts()
        {
            m_chartsCtrlList.Clear();
            m_itemSource.Clear();
        }
        
        /// <summary>
        /// 获取所有图表的名字
        /// </summary>
        /// <returns>图表名字数组</returns>
        public String[] GetChartsNameArray()
        {
            string[] strNames = new string[m_chartsCtrlList.Count];

            for (int i = 0; i < m_chartsCtrlList.Count; i++)
            {
                // Names come out in insertion order, which is also tab order, so index i of the
                // array selects tab i.
                strNames[i] = m_chartsCtrlList[i].Name;
            }

            return strNames;
        }
        
        /// <summary>
        /// 通过图表名选择显示图表
        /// </summary>
        /// <param name="index">示图图表在列表中的index</param>
        public void SelectChartsByIndex(int index)
        {
            tbl_container.SelectedIndex = index;
        }
    }

    /// <summary>
    /// Pairs a display name with a chart object and an optional function that produces that chart's
    /// data.
    /// </summary>
    public struct ChartsCtrl
    {
        public string Name { get; set; }

        public Charts.IChartsBase ChartsObject { get; set; }
       
        public Func<object> GetDataMethod { get; set; }

        public ChartsCtrl(string name, Charts.IChartsBase charts, Func<object> getDataMethod)
        {
            this.Name = name;
            this.ChartsObject = charts;
            this.GetDataMethod = getDataMethod;
        }
    }
}
