/*
 * Provides a localizable base page control, a static helper that walks WPF visual trees and
 * replaces strings with dictionary lookups, a serializable per-page settings holder, a user-usage
 * report page, and the row types its grids bind to. The base constructor hooks Loaded so a page is
 * translated once. A tab change queues translation of the newly selected tab's content on the
 * dispatcher. On the usage page, the update button calls UpdateUserUsage, which reloads data with
 * the current filter, refills both observable collections and rebuilds the per-product, per-day
 * dictionary. DisplayUsageData then shows that dictionary, and the product combo handler reuses it
 * without reloading.
 */
using GarvaLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PageCtrl
{
    public class PageControl : UserControl
    {
        /// <summary>
        /// Lookup table for UI text. It stays null when the parameterless constructor is used;
        /// Translate(string) then returns its input unchanged, and the tree walk returns at once.
        /// </summary>
        private ResourceDictionary m_langDict;

        public PageControl()
        {
        }

        /// <summary>
        /// Translation waits for Loaded because the tree walk ends at any node that reports zero
        /// visual children, and the tree is built by then.
        /// </summary>
        public PageControl(ResourceDictionary langDict)
        {
            m_langDict = langDict;
            Loaded += new RoutedEventHandler(WinLoaded);
        }

        /// <summary>
        /// Example: query rows A and B. With bIsFirstDefault true the combo holds [all products, A,
        /// B] and the aggregate entry is selected. With false it holds [A, B, all products] and A
        /// is selected, because index 0 is chosen either way.
        /// </summary>
        public void FillProductComboData(ComboBox cmbProduct, bool bIsFirstDefault = true)
        {
            // Cleared first so repeated calls do not duplicate entries, since UpdateOnMenuCheck
            // refills the combo each time.
            cmbProduct.Items.Clear();
            DataTable dataTables = new DataTable();
            DbHelper.QueryDataByQueryType(out dataTables, ENUM_QueryType.ProLicenceNotZero, ProductOem.kInvalid, "", "", "");
            for (int i = 0; i < dataTables.Rows.Count; i++)
            {
                cmbProduct.Items.Add(dataTables.Rows[i][0]);
            }
            if (bIsFirstDefault)
            {
                // DisplayUsageData treats index 0 as this aggregate entry, so this insertion
                // position is what it relies on.
                cmbProduct.Items.Insert(0, m_langDict["全部产品"]);
            }
            else
            {
                cmbProduct.Items.Insert(cmbProduct.Items.Count, m_langDict["全部产品"]);
            }
            cmbProduct.SelectedIndex = 0;
        }

        private void WinLoaded(object sender, RoutedEventArgs e)
        {
            this.Translate(m_langDict, true);
        }

        protected void OnTabChanged(object sender, RoutedEventArgs e)
        {
            // SelectionChanged is a routed event, so a ComboBox inside a tab bubbles up to this
            // TabControl handler. Those events are marked handled and ignored.
            if (e.Source.GetType() == typeof(ComboBox))
            {
                e.Handled = true;
                return;
            }
            TabControl tabCtrl = sender as TabControl;
            if (tabCtrl == null)
            {
                return;
            }
            // Queued on the dispatcher so the work runs after the current selection event
            // finishes, when the new tab is the selected item.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TabItem tabItem = tabCtrl.SelectedItem as TabItem;
                if (tabItem == null)
                {
                    return;
                }
                DependencyObject content = tabItem.Content as DependencyObject;
                // Layout is forced before translating because the walk only descends into visual
                // children that exist.
                if (tabItem.Content is DataGrid)
                {
                    (tabItem.Content as DataGrid).UpdateLayout();
                }
                if (tabItem.Name == "tbl_sumByDate")
                {
                    (tabItem.Content as Grid).Children[1].UpdateLayout();
                }
                if (tabItem.Name == "tbl_sumFailDetail")
                {
                    (tabItem.Content as Grid).Children[1].UpdateLayout();
                }
                if (content == null)
                {
                    return;
                }
                // bTopMost true records the content root, so revisiting the tab does not translate
                // already translated text a second time.
                content.Translate(m_langDict, true);
            }));
        }

        /// <summary>
        /// Returns its input when no dictionary is set; otherwise a missing key also yields the
        /// input text.
        /// </summary>
        public string Translate(string strToTrans)
        {
            if (m_langDict == null)
            {
                return strToTrans;
            }
            return m_langDict.Translate(strToTrans);
        }

        public void UpdateFilterData()
        {
            // The null-conditional call means nothing happens when no handler is subscribed.
            OnFilterDataChanged?.Invoke();
        }

        public event FilterDataChanged OnFilterDataChanged;

        public delegate void FilterDataChanged();
    }

    public static class LanguageDictExtension
    {
        /// <summary>
        /// A null content gives null. A key missing from the dictionary (the indexer returns null)
        /// gives content.ToString(), so untranslated text passes through. Example: a present key
        /// returns its mapped value, while an absent "X" returns "X".
        /// </summary>
        public static string Translate(this ResourceDictionary langDict, object content)
        {
            if (content == null)
            {
                return null;
            }

            var translated = langDict[content];
            if (translated == null)
            {
                return content.ToString();
            }
            return translated.ToString();
        }
        /// <summary>
        /// Depth-first recursion over visual children that replaces string headers, string content,
        /// context menu headers and combo item texts. Only the entry call passes bTopMost true,
        /// which records the root in s_dictLanguageLoaded; a later call with the same root returns
        /// immediately. Recursive calls pass false, so children are not recorded.
        /// </summary>
        public static void Translate(this DependencyObject obj, ResourceDictionary langDict, bool bTopMost = true)
        {
            if (langDict == null)
            {
                return;
            }
            if (VisualTreeHelper.GetChildrenCount(obj) <= 0)
            {
                return;
            }
            if (bTopMost)
            {
                if (s_dictLanguageLoaded.ContainsKey(obj))
                {
                    return;
                }
                s_dictLanguageLoaded[obj] = true;
            }
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // HeaderedContentControl derives from ContentControl and is tested first. For it
                // only the Header is translated, and its Content is left as it is.
                if (child is HeaderedContentControl)
                {
                    var headerControl = child as HeaderedContentControl;
                    if (headerControl.Header is string)
                    {
                        headerControl.Header = langDict.Translate(headerControl.Header) as string;
                    }
                }
                else if (child is ContentControl)
                {
                    var control = child as ContentControl;
                    if (control.Content is string)
                    {
                        control.Content = langDict.Translate(control.Content) as string;
                    }
                    if (control.ContextMenu != null)
                    {
                        // Each non-separator context menu entry has its Header replaced in place
                        // by its translation.
                        for (int j = 0; j < control.ContextMenu.Items.Count; j++)
                        {
                            if (control.ContextMenu.Items[j] is Separator)
                            {
                                continue;
                            }
                            (control.ContextMenu.Items[j] as MenuItem).Header = langDict.Translate((control.ContextMenu.Items[j] as MenuItem).Header) as string;
                        }
                    }
                }
                else if (child is ComboBox)
                {
                    var combo = child as ComboBox;
                    // Combos with these names are skipped, so their items stay as filled
                    // elsewhere. The product combos filled by FillProductComboData are among them.
                    if (combo.Name == "cmb_userInformation_type"
                        || combo.Name == "cmb_userInformation_value"
                        || combo.Name == "cmb_pcInformation_type"
                        || combo.Name == "cmb_pcInformation_value"
                        || combo.Name == "cmb_productCombo"
                        || combo.Name == "cmb_productCombo1"
                        )
                    { continue; }
                    // Items are read as int/string pairs, and the translated texts go into a new
                    // dictionary that is bound as ItemsSource. The earlier selection index is
                    // saved and restored because replacing ItemsSource resets the selection.
                    var nSelIndex = combo.SelectedIndex;
                    var dict = new Dictionary<int, string>();
                    foreach (KeyValuePair<int, string> item in combo.Items)
                    {
                        dict.Add(item.Key, langDict.Translate(item.Value));
                    }
                    combo.ItemsSource = dict;
                    combo.SelectedIndex = nSelIndex;
                }

                // Recursion continues into every child, including ones just translated, with
                // bTopMost false.
                Translate(child, langDict, false);
            }
        }
        /// <summary>
        /// Roots already translated, keyed by reference. No code here removes entries, so each root
        /// is translated at most once per process.
        /// </summary>
        private static Dictionary<DependencyObject, bool> s_dictLanguageLoaded = new Dictionary<DependencyObject, bool>();
    }
}
namespace PageCtrl
{
    [Serializable]
    public class PageItemSettings
    {
        /// <summary>
        /// Leaves every field at its default: FilterObj null, IsAutoUpdate false, IsShow3DView
        /// false and OutputForm 0. IsShow3DView therefore differs from the other constructor.
        /// </summary>
        public PageItemSettings()
        {
        }

        /// <summary>
        /// The about page gets no filter; every other page gets a ChartFilter built for that page.
        /// Defaults are no auto update, 3D view on and output form 0.
        /// </summary>
        public PageItemSettings(ProjectPage pageName)
        {
            if (pageName == ProjectPage.kAbout)
            {
                FilterObj = null;
            }
            else
            {
                FilterObj = new ChartFilter(pageName);
            }
            IsAutoUpdate = false;
            IsShow3DView = true;
            OutputForm = 0;
        }

        public ChartFilter FilterObj { get; set; }

        public bool IsAutoUpdate { get; set; }

        public bool IsShow3DView { get; set; }

        public int OutputForm { get; set; }
    }
}

namespace PageCtrl
{
    /// <summary>
    /// PageItem_UserUsageStatus.xaml 的交互逻辑
    /// </summary>
    public partial class PageItem_UserUsageStatus : PageControl, IPageBase, IUpdateControlBase
    {
        /// <summary>
        /// One row of the by-date summary: a product's request count and summed usage time on one
        /// date. No stays -1 until DisplayUsageData numbers the rows.
        /// </summary>
        private class UsageData
        {
            public UsageData()
            {
                No = -1;
                Product = "";
                Date = "";
                Request = 0;
                TotalUsedTime = new TimeSpan();
                TotalTimeString = "";
            }
            public int No { get; set; }
            public string Product { get; set; }
            public string Date { get; set; }
            public int Request { get; set; }
            public TimeSpan TotalUsedTime { get; set; }
            public string TotalTimeString { get; set; }
        }

        /// <summary>
        /// Bound once in Init. Updates clear and refill the same instances so the grid bindings
        /// keep working.
        /// </summary>
        private ObservableCollection<DataBase> m_dataAll = new ObservableCollection<DataBase>();
        private ObservableCollection<DataBase> m_dataTrend = new ObservableCollection<DataBase>();
        /// <summary>
        /// Rebuilt by GetUsageDataDic on each update and read by DisplayUsageData on every combo
        /// change. It is null before the first update, and DisplayUsageData handles that case.
        /// </summary>
        private Dictionary<string, List<UsageData>> m_usageDataDic;
        private ResourceDictionary m_langDic;
        /// <summary>
        /// Chooses both the trend columns and the trend data conversion. It keeps the enum default
        /// until ShowUnit is set.
        /// </summary>
        private eShowUnit m_showUnit;

        public PageItem_UserUsageStatus(ResourceDictionary langDict) : base(langDict)
        {
            // InitializeComponent must run first because Init and the update hooks use named XAML
            // elements. With a product version of 4 or lower, the trend tab is hidden.
            InitializeComponent();
            Init();
            InitializeUpdateControl();
            Preset();

            if (PublicMethods.g_nProductVersion <= 4)
            {
                tabCtrl_trend.Visibility = Visibility.Collapsed;
            }

            OnFilterDataChanged += PageItem_UserUsageStatus_OnFilterDataChanged;
        }

        private void PageItem_UserUsageStatus_OnFilterDataChanged()
        {
            if (ctrl_filter != null)
            {
                ctrl_filter.InitUserFilterData();
            }
        }

        /// <summary>
        /// Chains to the other constructor so ctrl_filter exists before the PageSetting setter
        /// writes to it.
        /// </summary>
        public PageItem_UserUsageStatus(PageItemSettings settings, ResourceDictionary langDict) : this(langDict)
        {
            PageSetting = settings;
            this.m_langDic = langDict;
        }

        public void InitializeUpdateControl()
        {
            // Update reloads the data, and Print exports the grid returned by GetDataGrid for
            // index 1 of tbl_container.
            ctrl_Update.OnUpdate += new pfnUpdateButtonEvent((PublicMethods.ExportType eType, string szFileFilter) =>
            {
                UpdateUserUsage();
            });
            ctrl_Update.OnPrint += new pfnUpdateButtonEvent((PublicMethods.ExportType eType, string szFileFilter) =>
            {
                PublicMethods.ExportGridData(PublicMethods.GetDataGrid(tbl_container, 1), eType, szFileFilter, m_langDic);
            });
            ctrl_Update.OnExport += new pfnUpdateButtonEvent((PublicMethods.ExportType eType, string szFileFilter) =>
            {
                MessageBox.Show("Export");
            });
        }

        public void Init()
        {
            table_All.ItemsSource = m_dataAll;
            table_Trend.ItemsSource = m_dataTrend;
            InitTable_All();
            InitTable_Trend(m_showUnit);
        }

        public void Preset()
        {
        }

        public void UpdateUserUsage()
        {
            // Order matters here. The filter data is refreshed first because both conversions read
            // what it loaded. GetUsageDataDic must then finish before DisplayUsageData reads
            // m_usageDataDic.
            DataFactory.UpdateData(ctrl_filter.FilterObject);
            m_dataAll.Clear();
            m_dataTrend.Clear();
            var listAll = DataFactory.ConvertDataTo_UserUsageStatus_TableAll();
            var listTrend = DataFactory.ConvertDataTo_UserUsageStatus_TableTrend(m_showUnit);
            GetUsageDataDic(listAll, out m_usageDataDic);
            DisplayUsageData();
            listAll?.ForEach(data => { m_dataAll.Add(data); });
            listTrend?.ForEach(data => { m_dataTrend.Add(data); });
        }

        /// <summary>
        /// Refills the product combo. When uniform settings are given, it reads the current filter,
        /// merges them in through PublicMethods and writes the filter back to ctrl_filter.
        /// </summary>
        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, System.Drawing.Color> proColorDic = null)
        {
            FillProductComboData(cmb_productCombo);
            if (uniformSettings != null)
            {
                PageItemSettings setting = this.PageSetting;
                PublicMethods.SetFilterWithUniform(setting, uniformSettings);
                ctrl_filter.FilterObject = setting.FilterObj;
            }
        }

        /// <summary>
        /// The getter builds new settings that hold only the current filter, so the other fields
        /// take their parameterless defaults. The setter copies only FilterObj, so a null value is
        /// not accepted.
        /// </summary>
        public PageItemSettings PageSetting
        {
            get
            {
                return new PageItemSettings()
                {
                    FilterObj = this.ctrl_filter.FilterObject
                };
            }
            set
            {
                ctrl_filter.FilterObject = value.FilterObj;
            }
        }

        public eShowUnit ShowUnit
        {
            get
            {
                return m_showUnit;
            }
            // Rebuilds the trend columns at once. Rows already shown keep the old shape until the
            // next update.
            set
            {
                m_showUnit = value;
                InitTable_Trend(m_showUnit);
            }
        }

        private void InitTable_All()
        {
            ObservableCollection<DataGridColumn> columns = table_All.Columns;
            columns.Clear();
            // Each binding names a DataAll property.
            columns.Add(new DataGridTextColumn() { Header = "用户@PC", Binding = new Binding("User_PC") });
            columns.Add(new DataGridTextColumn() { Header = "产品", Binding = new Binding("ProductName") });
            columns.Add(new DataGridTextColumn() { Header = "状态", Binding = new Binding("Status") });
            columns.Add(new DataGridTextColumn() { Header = "开始时间", Binding = new Binding("StartTime") });
            columns.Add(new DataGridTextColumn() { Header = "结束时间", Binding = new Binding("EndTime") });
            columns.Add(new DataGridTextColumn() { Header = "使用时间", Binding = new Binding("UsageTime") });
        }

        /// <summary>
        /// Adds three fixed columns, then one column per property declared on the unit's row type.
        /// An unlisted unit gets only the three fixed columns.
        /// </summary>
        private void InitTable_Trend(eShowUnit unit)
        {
            ObservableCollection<DataGridColumn> columns = table_Trend.Columns;
            columns.Clear();
            columns.Add(new DataGridTextColumn() { Header = "用户@PC", Binding = new Binding("User_PC"), Width = 80 });
            columns.Add(new DataGridTextColumn() { Header = "产品", Binding = new Binding("ProductName"), Width = 100 });
            columns.Add(new DataGridTextColumn() { Header = "合计", Binding = new Binding("Total"), Width = 40 });
            switch (unit)
            {
                case eShowUnit.Month:
                    AddColByDataType(typeof(DataTrendMonth), columns);
                    break;
                case eShowUnit.Day:
                    AddColByDataType(typeof(DataTrendDay), columns);
                    break;
                case eShowUnit.Hour:
                    AddColByDataType(typeof(DataTrendHour), columns);
                    break;
            }
        }

        private void AddColByDataType(Type type, ObservableCollection<DataGridColumn> columns)
        {
            // DeclaredOnly keeps the inherited User_PC, ProductName and Total from being added
            // twice. The header is the text after the last underscore, so Day_15 gives "15" and
            // Month_3 gives "3".
            System.Reflection.PropertyInfo[] _time_propertieInfo = type.GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (System.Reflection.PropertyInfo item in _time_propertieInfo)
            {
                string bindStr = item.Name;
                string header = bindStr.Split('_').Last();
                columns.Add(new DataGridTextColumn() { Header = header, Binding = new Binding(bindStr), Width = 32 });
            }
        }

        private void Cmb_productCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-filters the cached dictionary, with no database reload.
            DisplayUsageData();
        }

        /// <summary>
        /// Groups rows by product, then by the first 10 characters of StartTime. For each group it
        /// counts requests and sums EndTime minus StartTime, then adds a zero-request row for each
        /// date in the filter range that has no data and sorts by date string. Example: product A
        /// has sessions on 1 Mar from 10:00 to 11:00 and from 14:00 to 14:30, and the range is 1–2
        /// Mar. The result for A is 1 Mar with 2 requests and 1:30, then 2 Mar with 0 requests.
        /// </summary>
        private void GetUsageDataDic(List<DataAll> dataList, out Dictionary<string, List<UsageData>> dataDic)
        {
            dataDic = new Dictionary<string, List<UsageData>>();
            Dictionary<string, List<UsageData>> dataDicTemp = new Dictionary<string, List<UsageData>>();
            var start2EndDateList = new List<string>();
            // Calendar days between the filter bounds; the loop below includes both ends.
            // Example: start 1 Mar 00:00, end 3 Mar 23:59 gives 2, so 1 to 3 Mar are listed.
            int nDateDays = (int)(ctrl_filter.FilterObject.EndTime.Date - ctrl_filter.FilterObject.StartTime.Date).TotalDays;
            for (int i = 0; i <= nDateDays; i++)
            {
                start2EndDateList.Add(ctrl_filter.FilterObject.StartTime.AddDays(i).ToString("yyyy-MM-dd"));
            }

            dataList.ForEach(data =>
            {
                var usageDatas = new List<UsageData>();
                // The first row seen for a product creates that product's list.
                if (!dataDicTemp.Keys.Contains(data.ProductName))
                {
                    var usageData = new UsageData();
                    usageData.Date = data.StartTime.Substring(0, 10);
                    usageData.Product = data.ProductName;
                    usageData.Request += 1;
                    usageData.TotalUsedTime = DateTime.Parse(data.EndTime) - DateTime.Parse(data.StartTime);
                    usageDatas.Add(usageData);
                    dataDicTemp.Add(data.ProductName, usageDatas);
                    return;
                }
                // Later rows add to the entry for the same day, or start a new entry for that day.
                UsageData temp = dataDicTemp[data.ProductName].Where(x => x.Date == data.StartTime.Substring(0, 10)).FirstOrDefault();
                if (temp == null)
                {
                    var usageData = new UsageData();
                    usageData.Date = data.StartTime.Substring(0, 10);
                    usageData.Product = data.ProductName;
                    usageData.Request += 1;
                    usageData.TotalUsedTime = DateTime.Parse(data.EndTime) - DateTime.Parse(data.StartTime);
                    dataDicTemp[data.ProductName].Add(usageData);
                    return;
                }
                temp.Request += 1;
                TimeSpan timeToAdd = DateTime.Parse(data.EndTime) - DateTime.Parse(data.StartTime);
                temp.TotalUsedTime += timeToAdd;
            });
            // Only products that occur in dataList get filler dates; a product with no rows gets
            // no entry at all.
            dataDicTemp.Keys.ToList().ForEach(key =>
            {
                start2EndDateList.ForEach(date =>
                {
                    UsageData temp = dataDicTemp[key].Where(x => x.Date == date).FirstOrDefault();
                    if (temp == null)
                    {
                        var data = new UsageData();
                        data.Date = date;
                        data.Product = key;
                        data.Request = 0;
                        dataDicTemp[key].Add(data);
                    }
                });
                // The ordering compares date strings, which matches calendar order for the
                // yyyy-MM-dd form used for the filler dates.
                dataDicTemp[key] = dataDicTemp[key].OrderBy(x => x.Date).ToList();
                dataDicTemp[key].ForEach(data =>
                {
                    // Zero-request rows pass TimeSpan(-1) to TimeSpanToString as a marker distinct
                    // from a real duration.
                    data.TotalTimeString = data.Request != 0 ? PublicMethods.TimeSpanToString(data.TotalUsedTime) : PublicMethods.TimeSpanToString(new TimeSpan(-1));
                });
            });
            dataDic = dataDicTemp;
        }

        private void DisplayUsageData()
        {
            // An empty dictionary clears the grid rather than showing stale rows.
            if (m_usageDataDic == null || m_usageDataDic.Keys.Count == 0)
            {
                dtGrd_sumByDate.ItemsSource = null;
                return;
            }
            // Index 0 is the all-products entry that FillProductComboData inserts first. Every
            // list is merged, sorted by date and numbered continuously. Example: A and B each have
            // 2 dates, so the merged view shows 4 rows numbered 1–4.
            if (cmb_productCombo.SelectedIndex == 0)
            {
                int iIndex = 1;
                List<UsageData> uDataList = new List<UsageData>();
                m_usageDataDic.Keys.ToList().ForEach(key =>
                {
                    uDataList.AddRange(m_usageDataDic[key]);
                });
                uDataList = uDataList.OrderBy(x => x.Date).ToList();
                uDataList.ForEach(data =>
                {
                    data.No = iIndex++;
                });
                dtGrd_sumByDate.ItemsSource = uDataList;
                return;
            }
            // The merged view writes No on the same row objects, so each list is renumbered from 1
            // before one product's list is shown. Picking B then shows rows numbered 1–2.
            UpdateDataListNo(m_usageDataDic);

            if (!m_usageDataDic.Keys.Contains(cmb_productCombo.SelectedItem))
            {
                dtGrd_sumByDate.ItemsSource = null;
                return;
            }

            dtGrd_sumByDate.ItemsSource = m_usageDataDic[cmb_productCombo.SelectedItem.ToString()];
        }

        private void UpdateDataListNo(Dictionary<string, List<UsageData>> dataDic)
        {
            dataDic.Keys.ToList().ForEach(key =>
            {
                int iIndex = 1;
                dataDic[key].ForEach(data =>
                {
                    data.No = iIndex++;
                });
            });
        }
    }
}

namespace PageCtrl
{
    /// <summary>
    /// Base row with user@PC and product. GetTotal sums the public instance properties declared on
    /// the runtime type by casting each to int, which fits the trend rows whose declared properties
    /// are int counters. Total is declared on DataTrendBase, so it is not part of the sum. Example:
    /// a DataTrendMonth with Month_1 = 2 and Month_5 = 3 returns 5.
    /// </summary>
    internal class DataBase
    {
        protected DataBase() { }

        public string User_PC { get; set; }
        public string ProductName { get; set; }

        public int GetTotal()
        {
            var temp = this.GetType();
            var propertie = temp.GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            int sum = 0;
            for (int i = 0; i < propertie.Length; i++)
            {
                sum += (int)propertie[i].GetValue(this);
            }
            return sum;
        }
    }
}
namespace PageCtrl
{
    /// <summary>
    /// One usage session with times as strings. GetUsageDataDic parses them with DateTime.Parse and
    /// takes the first 10 characters as the date.
    /// </summary>
    internal class DataAll : DataBase
    {
        public string Status { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string UsageTime { get; set; }
    }
}
namespace PageCtrl
{
    /// <summary>
    /// Adds the bound Total column value; the protected constructor allows only derived rows.
    /// </summary>
    internal class DataTrendBase : DataBase
    {
        protected DataTrendBase() { }
        public int Total { get; set; }
    }
}
namespace PageCtrl
{
    /// <summary>
    /// Twelve monthly counters; AddColByDataType turns them into the headers "1" to "12".
    /// </summary>
    internal class DataTrendMonth : DataTrendBase
    {
        public int Month_1 { get; set; }
        public int Month_2 { get; set; }
        public int Month_3 { get; set; }
        public int Month_4 { get; set; }
        public int Month_5 { get; set; }
        public int Month_6 { get; set; }
        public int Month_7 { get; set; }
        public int Month_8 { get; set; }
        public int Month_9 { get; set; }
        public int Month_10 { get; set; }
        public int Month_11 { get; set; }
        public int Month_12 { get; set; }
    }
}
namespace PageCtrl
{
    /// <summary>
    /// Thirty-one daily counters, giving the columns "1" to "31" in the Day layout.
    /// </summary>
    internal class DataTrendDay : DataTrendBase
    {
        public int Day_1 { get; set; }
        public int Day_2 { get; set; }
        public int Day_3 { get; set; }
        public int Day_4 { get; set; }
        public int Day_5 { get; set; }
        public int Day_6 { get; set; }
        public int Day_7 { get; set; }
        public int Day_8 { get; set; }
        public int Day_9 { get; set; }
        public int Day_10 { get; set; }
        public int Day_11 { get; set; }
        public int Day_12 { get; set; }
        public int Day_13 { get; set; }
        public int Day_14 { get; set; }
        public int Day_15 { get; set; }
        public int Day_16 { get; set; }
        public int Day_17 { get; set; }
        public int Day_18 { get; set; }
        public int Day_19 { get; set; }
        public int Day_20 { get; set; }
        public int Day_21 { get; set; }
        public int Day_22 { get; set; }
        public int Day_23 { get; set; }
        public int Day_24 { get; set; }
        public int Day_25 { get; set; }
        public int Day_26 { get; set; }
        public int Day_27 { get; set; }
        public int Day_28 { get; set; }
        public int Day_29 { get; set; }
        public int Day_30 { get; set; }
        public int Day_31 { get; set; }
    }
}
