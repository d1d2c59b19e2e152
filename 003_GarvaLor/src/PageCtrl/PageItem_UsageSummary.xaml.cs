/*
 * Shows usage summaries in four grids, and all four are refilled whenever the update control
 * fires. Each refresh queries the database with the filter control's current settings. The
 * per-user and per-product tables are merged with their denied-request counts, user counts and
 * usage times summed from DataFactory. The two failure views are grouped into per-product
 * dictionaries, padded with one entry for every day in the filter range and cached in fields. The
 * two product combo boxes redraw only from those cached dictionaries, so switching product runs no
 * new query until the next update.
 */
using GarvaLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static GarvaLor.PublicMethods;
using static PageCtrl.PageItem_UsageSummary;

namespace PageCtrl
{
    /// <summary>
    /// PageItem_UsageSummary.xaml 的互動邏輯
    /// </summary>
    public partial class PageItem_UsageSummary : PageControl, IPageBase, IUpdateControlBase
    {
        #region private_member

        /// <summary>
        /// Set only by the two-argument constructor and passed to ExportGridData on print, so it is
        /// null when the page was built with the language-only constructor.
        /// </summary>
        private ResourceDictionary m_langDic = null;
        /// <summary>
        /// Failure-analysis entries grouped by the query's fourth column, one list per key, padded
        /// to every filter day and sorted by date; rebuilt on each update and read by DisplayData
        /// whenever cmb_productCombo changes.
        /// </summary>
        private Dictionary<string, List<FailedData>> m_failedDataDic = null;
        /// <summary>
        /// Failure-detail rows grouped by product (first query column), padded with placeholder
        /// rows for days without failures; rebuilt on each update and read by
        /// DisplayFailDetailData.
        /// </summary>
        private Dictionary<string, List<FailedDetailData>> m_failedDetailDataDic = null;

        #endregion private_member

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PageItem_UsageSummary" /> class.
        /// </summary>
        /// <param name="langDic">The lang dic.</param>
        public PageItem_UsageSummary(ResourceDictionary langDic) : base(langDic)
        {
            //Initial setting
            InitializeComponent();
            // Hooks the update and print events once per instance, so pages built with either
            // constructor get them.
            InitializeUpdateControl();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageItem_UsageSummary" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="langDic">The lang dic.</param>
        public PageItem_UsageSummary(PageItemSettings settings, ResourceDictionary langDic) : this(langDic)
        {
            // Runs after the chained constructor, so the filter control already exists when its
            // FilterObject is replaced.
            PageSetting = settings;

            //language dic
            m_langDic = langDic;
            // Only cmb_productCombo is filled here; cmb_productCombo1 is first filled by
            // UpdateOnMenuCheck.
            FillProductComboData(this.cmb_productCombo, true);
        }

        #endregion Constructor

        #region Public member(property)

        /// <summary>
        /// Gets or sets the page setting.
        /// </summary>
        /// <value>
        /// The page setting.
        /// </value>
        public PageItemSettings PageSetting
        {
            // Builds a fresh settings object on each read, carrying only the filter; changing the
            // returned object does not reach the control until it is assigned back.
            get
            {
                var settings = new PageItemSettings
                {
                    FilterObj = ctrl_Filter.FilterObject
                };

                return settings;
            }
            // Copies only FilterObj from the given settings, which must not be null.
            set => ctrl_Filter.FilterObject = value.FilterObj;
        }

        #endregion Public member(property)

        #region Public member(function)

        /// <summary>
        /// Initializes the update control.
        /// </summary>
        public void InitializeUpdateControl()
        {
            // The export type and file filter are ignored for updates; every update re-queries all
            // four tabs.
            ctrl_Update.OnUpdate += (eType, szFileFilter) => { Update(); };
            ctrl_Update.OnPrint += (eType, szFileFilter) =>
            {
                // Tab 0 exports grid index 0 and every other tab exports grid index 1.
                if (tbl_grid.SelectedIndex == 0)
                    ExportGridData(GetDataGrid(tbl_grid, 0), eType, szFileFilter, m_langDic);
                else
                    ExportGridData(GetDataGrid(tbl_grid, 1), eType, szFileFilter, m_langDic);
            };
        }

        /// <summary>
        /// Updates the on menu check.
        /// </summary>
        /// <param name="uniformSettings">The uniform settings.</param>
        /// <param name="proColorDic">The pro color dic.</param>
        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, Color> proColorDic = null)
        {
            //update productCombo data
            FillProductComboData(this.cmb_productCombo, false);
            // DisplayData treats the last item of cmb_productCombo as the all-products choice,
            // while DisplayFailDetailData treats index 0 of cmb_productCombo1 that way.
            FillProductComboData(this.cmb_productCombo1, true);

            // Without uniform settings the filter is left unchanged.
            if (uniformSettings != null)
            {
                // The getter returns a copy, so the merged filter must be written back to the
                // control for the change to take effect.
                var setting = PageSetting;
                PublicMethods.SetFilterWithUniform(setting, uniformSettings);

                ctrl_Filter.FilterObject = setting.FilterObj;
            }
        }

        #endregion Public member(function)

        #region friend(property)
        //none

        #endregion friend(property)

        #region friend(function)
        //none

        #endregion friend(function)

        #region private function

        /// <summary>
        /// Updates this instance.
        /// </summary>
        private void Update()
        {
            //update each tabpage data
            DisplayDataBySummaryType(SummaryType.ByUser);
            // Each call runs its own queries against the same filter; none depends on the results
            // of another.
            DisplayDataBySummaryType(SummaryType.ByProduct);
            DisplayDataBySummaryType(SummaryType.FailDetail);
            DisplayDataBySummaryType(SummaryType.FailAnalysis);
        }

        /// <summary>
        /// Displays the data by summary type.
        /// </summary>
        /// <param name="sumyType">Type of the sumy.</param>
        private void DisplayDataBySummaryType(SummaryType sumyType)
        {
            DataTable dataTable_Sum = new DataTable();
            DataTable dataTable_Deny = new DataTable();
            // Filled only for ByProduct and stays empty otherwise, so the user-count loop below
            // runs only for product summaries.
            DataTable dataTable_Count = new DataTable();

            // Replaced by GetUsageTime for the two summary types; the failure types return before
            // it is read.
            var resultData = new Dictionary<string, TimeSpan>();
            string szFormat = "yyyy-MM-dd";
            List<string> startToEnd = new List<string>();
            // The span counts calendar days and the loop is inclusive, so both ends are listed: a
            // start at midnight and an end two days later, at any hour, give iTotalDate 2 and three
            // date strings. An end before the start leaves the list empty.
            int iTotalDate = (int)(ctrl_Filter.FilterObject.EndTime.Date - ctrl_Filter.FilterObject.StartTime.Date).TotalDays;

            //fill all date in the filter range
            for (int index = 0; index <= iTotalDate; index++)
            {
                // Days are added to the full start time, but only the yyyy-MM-dd part is kept,
                // matching the Date strings GetAllProductData writes and the first ten characters
                // of detail request times.
                startToEnd.Add((ctrl_Filter.FilterObject.StartTime.AddDays(index)).ToString(szFormat));
            }

            switch (sumyType)
            {
                case SummaryType.ByUser:
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryUsageSummaryByUserPro, out dataTable_Sum);
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryDeniedByUserPro, out dataTable_Deny);
                    // Keyed by user/PC plus product name, matching the concatenation of the first
                    // two columns used when usage times are written below.
                    resultData = GetUsageTime(true);
                    break;
                case SummaryType.ByProduct:
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryUsageSummaryByProduct, out dataTable_Sum);
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryDeniedByProduct, out dataTable_Deny);
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryUserCount, out dataTable_Count);
                    // Keyed by product name alone, matching the first column of the product
                    // summary.
                    resultData = GetUsageTime(false);
                    break;
                case SummaryType.FailDetail:
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryUsageFailDetails, out dataTable_Sum);

                    // An empty result clears the grid and the cached dictionary so the combo
                    // handler shows nothing stale; the out parameter has already been replaced by
                    // a new dictionary when the call returns.
                    if (dataTable_Sum.Rows.Count == 0 || !GetAllProductData<FailedDetailData>(true, dataTable_Sum, out m_failedDetailDataDic))
                    {
                        dtGrd_sumFailDetail.ItemsSource = null;
                        m_failedDetailDataDic?.Clear();
                        return;
                    }

                    // Padding before display gives each product a placeholder row for days with no
                    // failed request.
                    FillMissingData(m_failedDetailDataDic, startToEnd);
                    DisplayFailDetailData();
                    // The failure tabs return here and skip the merge steps below, which apply
                    // only to the summary tables.
                    return;
                case SummaryType.FailAnalysis:
                    DbHelper.QueryDataWithChartFilter(this.PageSetting.FilterObj, ENUM_QueryType.QueryUsageSummaryByDate, out dataTable_Sum);

                    // Rows whose second column is empty are skipped while grouping, so a non-empty
                    // table can still yield no keys and take this branch.
                    if (dataTable_Sum.Rows.Count == 0 || !GetAllProductData(false, dataTable_Sum, out m_failedDataDic))
                    {
                        dtGrd_sumByDate.ItemsSource = null;
                        m_failedDataDic?.Clear();
                        return;
                    }

                    // After padding, every key has one entry per filter day, in date order.
                    FillMissingData(m_failedDataDic, startToEnd);
                    DisplayData();
                    return;
                default:
                    break;
            }

            //fill in Deny Request and FailRate
            if (resultData == null || resultData.Keys.Count == 0)
            {
                // Reached when GetUsageTime found no usage records or returned null; the grid is
                // cleared even if the summary query returned rows.
                if (sumyType == SummaryType.ByUser)
                {
                    dtGrd_sumByUser.ItemsSource = null;
                    lbl_totalUser.Content = "";
                }
                else
                {
                    dtGrd_sumByProduct.ItemsSource = null;
                }
                return;
            }

            // The nested scan pairs each denied row with the summary rows sharing its key columns;
            // summary column 2 is read as the total request count, column 3 receives the denied
            // count and column 4 the fail rate.
            for (int i = 0; i < dataTable_Deny.Rows.Count; i++)
            {
                for (int j = 0; j < dataTable_Sum.Rows.Count; j++)
                {
                    if (sumyType == SummaryType.ByUser)
                    {
                        if (dataTable_Deny.Rows[i][0].ToString() != dataTable_Sum.Rows[j][0].ToString() ||
                            dataTable_Deny.Rows[i][1].ToString() != dataTable_Sum.Rows[j][1].ToString())
                            continue;

                        dataTable_Sum.Rows[j][3] = dataTable_Deny.Rows[i][2].ToString();
                        // Example: 3 denied of 12 requests gives 0.25, stored as "25%"; rounding
                        // keeps two decimals, so 1 of 3 shows "33.33%".
                        var failRate = (Convert.ToDouble(dataTable_Sum.Rows[j][3].ToString()) / Convert.ToDouble(dataTable_Sum.Rows[j][2].ToString()));
                        dataTable_Sum.Rows[j][4] = string.Format("{0}%", Math.Round(failRate * 100, 2));
                    }
                    else
                    {
                        // Product rows match on the first column only, and the denied count sits
                        // in the deny table's second column.
                        if (dataTable_Deny.Rows[i][0].ToString() != dataTable_Sum.Rows[j][0].ToString())
                            continue;

                        dataTable_Sum.Rows[j][3] = dataTable_Deny.Rows[i][1].ToString();
                        var failRate = (Convert.ToDouble(dataTable_Sum.Rows[j][3].ToString()) / Convert.ToDouble(dataTable_Sum.Rows[j][2].ToString()));
                        dataTable_Sum.Rows[j][4] = string.Format("{0}%", Math.Round(failRate * 100, 2));
                    }
                }
            }
            // The count table is filled only for ByProduct, so for ByUser this loop has no rows to
            // visit.
            for (int i = 0; i < dataTable_Count.Rows.Count; i++)
            {
                if (sumyType != SummaryType.ByProduct)
                    continue;

                for (int j = 0; j < dataTable_Sum.Rows.Count; j++)
                {
                    if (dataTable_Count.Rows[i][0].ToString() != dataTable_Sum.Rows[j][0].ToString())
                        continue;

                    // Overwrites the product row's second column with the number of users for that
                    // product.
                    dataTable_Sum.Rows[j][1] = dataTable_Count.Rows[i][1].ToString();
                }
            }

            //update usage time data
            for (int i = 0; i < dataTable_Sum.Rows.Count; i++)
            {
                // Must build the key exactly as GetUsageTime does: user/PC followed by product
                // name with no separator, or product name alone.
                var key = sumyType == SummaryType.ByUser
                    ? dataTable_Sum.Rows[i][0].ToString() +
                      dataTable_Sum.Rows[i][1].ToString()
                    : dataTable_Sum.Rows[i][0].ToString();

                // Rows without recorded usage keep whatever the query put in column 5.
                if (!resultData.Keys.Contains(key))
                    continue;

                dataTable_Sum.Rows[i][5] = TimeSpanToString(resultData[key]);
            }

            //binding data to grid
            if (sumyType == SummaryType.ByUser)
            {
                dtGrd_sumByUser.ItemsSource = dataTable_Sum.DefaultView;
                lbl_totalUser.Content = dataTable_Sum.Rows.Count;
            }
            else //ByProduct
                dtGrd_sumByProduct.ItemsSource = dataTable_Sum.DefaultView;
        }

        /// <summary>
        /// Gets the usage time.
        /// </summary>
        /// <param name="bSummaryByUser">if set to <c>true</c> [b summary by user].</param>
        /// <returns>key: user+ product; data: usage(TotalStartTime - TotalEndtime).</returns>
        private Dictionary<string, TimeSpan> GetUsageTime(bool bSummaryByUser)
        {
            // Reloads DataFactory with the current filter before converting, so the usage list
            // covers the same range as the grid queries.
            DataFactory.UpdateData(this.PageSetting.FilterObj);
            var userUsageStatus = DataFactory.ConvertDataTo_UserUsageStatus_TableAll();

            if (userUsageStatus == null)
            {
                return null;
            }

            var usageTimeDic = new Dictionary<string, TimeSpan>();
            userUsageStatus.ForEach(userInfo =>
            {
                // No separator is inserted, so keys compare as plain concatenations.
                var szKey = bSummaryByUser ? userInfo.User_PC + userInfo.ProductName : userInfo.ProductName;
                // Both times are parsed from their stored form; the difference is this record's
                // usage duration.
                var usageTime = Convert.ToDateTime(userInfo.EndTime) - Convert.ToDateTime(userInfo.StartTime);

                if (!usageTimeDic.Keys.Contains(szKey))
                {
                    usageTimeDic.Add(szKey, usageTime);
                }
                else
                {
                    var lastUsageTime = usageTimeDic[szKey];

                    // Adds component by component and lets the TimeSpan constructor carry
                    // overflow: 40 minutes plus 30 minutes gives 1 hour 10 minutes. Only days,
                    // hours, minutes and seconds enter the sum.
                    var newUsageTime = new TimeSpan(lastUsageTime.Days + usageTime.Days,
                                                    lastUsageTime.Hours + usageTime.Hours,
                                                    lastUsageTime.Minutes + usageTime.Minutes,
                                                    lastUsageTime.Seconds + usageTime.Seconds);

                    (usageTimeDic)[szKey] = newUsageTime;
                }
            });

            return usageTimeDic;
        }

        /// <summary>
        /// Gets all product and data.
        /// </summary>
        /// <param name="bGetFailDetail"></param>
        /// <param name="dtTable">The dt table.</param>
        /// <param name="objData">Type cannot be anonymous!</param>
        /// <returns></returns>
        private bool GetAllProductData<T>(bool bGetFailDetail, DataTable dtTable, out Dictionary<string, List<T>> objData)
            where T : class, new()
        {
            // The out dictionary is replaced before any row is read, so the caller's field loses
            // its old contents even when false is returned.
            objData = new Dictionary<string, List<T>>();
            string szFormat = "yyyy-MM-dd";

            for (int i = 0; i < dtTable.Rows.Count; i++)
            {
                // Detail rows are keyed by product (column 0); analysis rows by column 3, with
                // column 0 the date, column 1 the failing-user count and column 2 the total
                // requests.
                var szKey = bGetFailDetail ? dtTable.Rows[i][0].ToString() : dtTable.Rows[i][3].ToString();

                if (!objData.Keys.Contains(szKey))
                {
                    // The as T casts rely on the caller pairing the flag with the matching T: true
                    // with FailedDetailData, false with FailedData; a mismatch adds null entries.
                    if (bGetFailDetail)
                        objData.Add(szKey,
                            new List<T>()
                            {
                                    new FailedDetailData()
                                    {
                                    // No stays -1 until DisplayFailDetailData or UpdateDataListNo
                                    // numbers the rows.
                                    Product = dtTable.Rows[i][0].ToString(),
                                    PCID = dtTable.Rows[i][1].ToString(),
                                    UserID = dtTable.Rows[i][2].ToString(),
                                    RequestTime = dtTable.Rows[i][3].ToString(),
                                    No= -1
                                    } as T
                            });
                    else
                    {
                        // An empty failing-user column drops the row, and if it was the first for
                        // its key, the key is not created by it.
                        if (dtTable.Rows[i][1].ToString() != "")
                            objData.Add(szKey,
                                new List<T>()
                                {
                                    new FailedData()
                                    {
                                        // Normalizing to yyyy-MM-dd lets FillMissingData compare
                                        // dates as strings against the filter range.
                                        Date = Convert.ToDateTime(dtTable.Rows[i][0].ToString()).ToString(szFormat),
                                        FailUser = Convert.ToInt32(dtTable.Rows[i][1].ToString()),
                                        TotalRequest = Convert.ToInt32(dtTable.Rows[i][2].ToString())
                                    } as T
                                });
                    }
                }
                else
                {
                    if (bGetFailDetail)
                        objData[szKey]
                            .Add(new FailedDetailData()
                            {
                                Product = dtTable.Rows[i][0].ToString(),
                                PCID = dtTable.Rows[i][1].ToString(),
                                UserID = dtTable.Rows[i][2].ToString(),
                                RequestTime = dtTable.Rows[i][3].ToString(),
                                No= -1
                            } as T);
                    else
                        if (dtTable.Rows[i][1].ToString() != "")
                        objData[szKey]
                            .Add(new FailedData()
                            {
                                Date = Convert.ToDateTime(dtTable.Rows[i][0].ToString()).ToString(szFormat),
                                FailUser = Convert.ToInt32(dtTable.Rows[i][1].ToString()),
                                TotalRequest = Convert.ToInt32(dtTable.Rows[i][2].ToString())
                            } as T);
                }
            }

            // False when the table was empty or every row was skipped.
            return objData.Keys.Count != 0;
        }

        /// <summary>
        /// Fills the missing data.
        /// </summary>
        /// <param name="dataDic">The data dic.</param>
        /// <param name="startToEnd">The start to end.</param>
        private void FillMissingData<T>(Dictionary<string, List<T>> dataDic, List<string> startToEnd) where T : class
        {
            //case FailedData
            if (dataDic is Dictionary<string, List<FailedData>>)
            {
                // Keys are copied to a list first so the loop body can reassign dataDic[key]
                // without enumerating the dictionary itself.
                dataDic.Keys.ToList().ForEach(key =>
                {
                    //add new date data which sql has no this result
                    startToEnd.ForEach(date =>
                    {
                        // Example: in a three-day range, a key holding only the middle day gains
                        // zero entries for the first and last days; the list is then re-sorted by
                        // Date text, which for yyyy-MM-dd is chronological.
                        if ((dataDic[key] as List<FailedData>).Where(x => x.Date == date).FirstOrDefault() == null)
                        {
                            dataDic[key].Add(new FailedData()
                            {
                                Date = date,
                                FailUser = 0,
                                TotalRequest = 0,
                            } as T);
                        }
                    });

                    //sort list by Date and convert to List<T> return
                    dataDic[key] = (dataDic[key] as List<FailedData>).OrderBy(x => x.Date).Select(x => x as T).ToList();
                });
            }
            else //case FailedDetailData
            {
                dataDic.Keys.ToList().ForEach(key =>
                {
                    //add new date data which sql has no this result
                    startToEnd.ForEach(date =>
                    {
                        // The first ten characters of RequestTime must be the yyyy-MM-dd day; a
                        // shorter value makes Substring throw.
                        if ((dataDic[key] as List<FailedDetailData>).Where(x => x.RequestTime.Substring(0, 10) == date).FirstOrDefault() == null)
                        {
                            // Placeholders carry the key as product and the bare date as
                            // RequestTime; this branch appends them after the queried rows without
                            // reordering.
                            dataDic[key].Add(new FailedDetailData()
                            {
                                No= -1,
                                Product = key,
                                PCID = "",
                                UserID = "",
                                RequestTime = date
                            } as T);
                        }
                    });
                });
            }
        }

        //fai analysis item data structure
        private class FailedData
        {
            /// <summary>
            /// Day in yyyy-MM-dd form, compared as text for padding and sorting.
            /// </summary>
            public string Date { get; set; }

            public int FailUser { get; set; }

            public int TotalRequest { get; set; }
        }

        //fail detail item data structure
        private class FailedDetailData
        {
            /// <summary>
            /// Row number shown in the grid; -1 until numbered.
            /// </summary>
            public int No { get; set; }

            public string Product { get; set; }

            public string PCID { get; set; }

            public string UserID { get; set; }

            /// <summary>
            /// Full request timestamp for queried rows, or the bare date for placeholders.
            /// </summary>
            public string RequestTime { get; set; }
        }

        //Change tabpage to display selected data
        private void OnTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the product combo boxes inside the tabs; those
            // events are marked handled here so they do not reach the tab-change logic in the base
            // class.
            if(e.Source.GetType() == typeof(ComboBox))
            {
                e.Handled = true;
                return;
            }

            base.OnTabChanged(sender, e);
        }

        //when combo selected index changed, change data display
        private void Cmb_productCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while no item is selected; otherwise redraws from the cached dictionary
            // without a new query.
            if (cmb_productCombo.SelectedItem == null)
                return;

            DisplayData();
        }

        //when combo selected index changed, change data display
        private void Cmb_productCombo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_productCombo1.SelectedItem == null)
                return;

            // Redraws the fail-detail grid from m_failedDetailDataDic; no query is run.
            DisplayFailDetailData();
        }

        //add No Column data
        private void UpdateDataListNo(Dictionary<string, List<FailedDetailData>> dataDic)
        {
            //update "All" Data with No
            dataDic.Keys.ToList().ForEach(key =>
            {
                // Numbering restarts at 1 for each product list, in its current order, replacing
                // -1 on placeholders.
                int iIndex = 1;
                dataDic[key].ForEach(data =>
                {
                    data.No = iIndex; iIndex++;
                });
            });
        }
        //Update Data to gridview, summary type : FailAnal
        private void DisplayData()
        {
            // Also covers the case where the last update found no data.
            if (m_failedDataDic == null || m_failedDataDic.Keys.Count == 0)
            {
                dtGrd_sumByDate.ItemsSource = null;
                return;
            }

            //if select all , sort all key data with date
            if (cmb_productCombo.SelectedIndex == (cmb_productCombo.Items.Count - 1))
            {
                // The last combo item stands for all products; when the combo has no items,
                // SelectedIndex -1 equals Count - 1, so this branch is taken too. Merged entries
                // are ordered by date text, so entries of different keys for one day sit together.
                List<FailedData> allProduct = new List<FailedData>();

                m_failedDataDic.Keys.ToList()
                    .ForEach(key =>
                    {
                        allProduct.AddRange(m_failedDataDic[key]);
                    });

                allProduct = allProduct.OrderBy(x => x.Date).ToList();

                dtGrd_sumByDate.ItemsSource = allProduct;
            }
            else
            {
                // The selected item's text must match a dictionary key exactly; an unknown product
                // clears the grid.
                if (!m_failedDataDic.Keys.Contains(cmb_productCombo.SelectedItem.ToString()))
                    dtGrd_sumByDate.ItemsSource = null;
                else
                    dtGrd_sumByDate.ItemsSource = m_failedDataDic[cmb_productCombo.SelectedItem.ToString()];
            }
        }

        //Update Data to gridview, summary type : FailDetail
        private void DisplayFailDetailData()
        {
            if (m_failedDetailDataDic == null || m_failedDetailDataDic.Keys.Count == 0)
            {
                dtGrd_sumFailDetail.ItemsSource = null;
                return;
            }


            //if select all , sort all key data with date
            if (cmb_productCombo1.SelectedIndex == 0)
            {
                // Index 0 of this combo stands for all products.
                List<FailedDetailData> allProduct = new List<FailedDetailData>();

                int iIndex = 1;

                m_failedDetailDataDic.Keys.ToList()
                    .ForEach(key =>
                    {
                        allProduct.AddRange(m_failedDetailDataDic[key]);
                    });

                // Text order puts each placeholder's bare date before that day's full timestamps,
                // since a prefix sorts first.
                allProduct = allProduct.OrderBy(x => x.RequestTime).ToList();

                allProduct.ForEach(data =>
                {
                    // Numbers 1 to n across the merged list. These objects are shared with the
                    // per-product lists, so this overwrites the numbers UpdateDataListNo gave, and
                    // the reverse happens when a single product is chosen.
                    data.No = iIndex; iIndex++;
                });


                dtGrd_sumFailDetail.ItemsSource = allProduct;
            }
            else
            {
                // Renumbers every product list before binding, replacing the numbering from the
                // all-products view.
                UpdateDataListNo(m_failedDetailDataDic);

                if (!m_failedDetailDataDic.Keys.Contains(cmb_productCombo1.SelectedItem.ToString()))
                    dtGrd_sumFailDetail.ItemsSource = null;
                else
                    dtGrd_sumFailDetail.ItemsSource = m_failedDetailDataDic[cmb_productCombo1.SelectedItem.ToString()];
            }
        }
        #endregion private function

        /// <summary>
        /// Listed in the order Update calls them; only ByUser and ByProduct reach the merge code in
        /// DisplayDataBySummaryType.
        /// </summary>
        private enum SummaryType
        {
            ByUser=0,
            ByProduct=1,
            FailDetail=2,
            FailAnalysis=3
        }
    }
}
