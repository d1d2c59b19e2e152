/*
 * Turns usage data from DbHelper into the shapes that data grids and charts bind to. UpdateData
 * must run first: it stores the timelines for a ChartFilter, and that filter, in static state. The
 * ConvertDataTo methods read that state and return null while no filtered timelines are held.
 * FillDataGridData instead queries the database on every call and binds a DataTable to the grid it
 * is given. Several chart methods group the filtered timelines by product or by user@pc, ask
 * DbHelper for the products whose licence count is nonzero, and throw when that lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using Charts;
namespace GarvaLor
{
    /// <summary>
    /// All state lives in static members, so each UpdateData call replaces the data that every
    /// chart method sees.
    /// </summary>
    static class DataFactory
    {
        ///<summary>
        /// The following static members are to make
        /// charts' demos more easily.
        ///</summary>

        private const string m_strGetDataFailed = "Query data failed";
        private static List<Timeline> DataSource { get; set; }
        /// <summary>
        /// Timelines returned as the filtered set by GetUsageTimeData; every ConvertDataTo method
        /// that reads it treats null or empty as no data.
        /// </summary>
        private static List<Timeline> DataSourceFiltered { get; set; }
        /// <summary>
        /// Filter from the last UpdateData call; the step-chart methods take the time range and
        /// units from it, and they reach it only after DataSourceFiltered has been checked.
        /// </summary>
        private static ChartFilter m_filter;

        /// <summary>
        /// Replaces both timeline lists and the filter in one call, so the filtered data and the
        /// filter that produced it stay matched.
        /// </summary>
        public static void UpdateData(ChartFilter filter)
        {
            List<Timeline> allData, filterONZ;
            DbHelper.GetUsageTimeData(filter, out allData, out filterONZ);
            DataSource = allData;
            DataSourceFiltered = filterONZ;
            m_filter = filter;
        }

        /// <summary>
        /// When true, the trend and pie outputs drop products that are absent from the
        /// nonzero-licence list; the classify chart filters by that list whatever this value is.
        /// </summary>
        public static bool OnlyShowLicenceNonzero { get; set; }


        /// <summary>
        /// Binds one query result to dg according to eQueryType. Only ProUsingStatus,
        /// ProUsingDetails and the enum's default value are handled, and any other type leaves the
        /// grid unchanged. When a query fails, a message box is shown and the grid keeps its
        /// previous ItemsSource. eGp is passed on only in the default-value branch.
        /// </summary>
        public static void FillDataGridData(ENUM_QueryType eQueryType, DataGrid dg, ProductOem eGp = ProductOem.kInvalid)
        {
            DataTable dtLastTime = new DataTable();
            if (eQueryType == ENUM_QueryType.ProUsingStatus)
            {
                DataTable dtAll;
                // dtAll lists the products with a nonzero licence count and is the table finally
                // shown; the usage-status rows are merged into it.
                if (DbHelper.QueryDataByQueryType(out dtAll, ENUM_QueryType.ProLicenceNotZero) == ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                DataTable dtData;
                // When the usage-status query fails, the row count of the log table decides
                // between showing an empty table and reporting the failure.
                if (DbHelper.QueryDataByQueryType(out dtData, ENUM_QueryType.ProUsingStatus) == ErrorStatus.eInvalidData)
                {
                    if (DbHelper.QueryDataByQueryType(out dtData, ENUM_QueryType.QueryLM_LOGDataCount) == ErrorStatus.eInvalidData)
                    {
                        MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The count query returns a single cell holding the number of log rows; zero
                    // means no usage has been logged yet, so the licence table is shown without
                    // status values.
                    if (Convert.ToInt32(dtData.Rows[0][0]) == 0)
                    {
                        //说明该表本就是空表
                        dg.ItemsSource = dtAll.DefaultView;
                        return;
                    }
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Copies column 1 of each status row into every licence row whose column 0 matches
                // as text. Licence rows without a match keep their own column 1, and when dtData
                // repeats a key the last match wins.
                for (int j = 0; j < dtData.Rows.Count; j++)
                {
                    for (int i = 0; i < dtAll.Rows.Count; i++)
                    {
                        if (dtData.Rows[j][0].ToString() == dtAll.Rows[i][0].ToString())
                        {
                            dtAll.Rows[i][1] = dtData.Rows[j][1].ToString();
                        }
                    }
                }

                dg.ItemsSource = dtAll.DefaultView;
                return;
            }
            else if (eQueryType == ENUM_QueryType.ProUsingDetails)
            {
                DataTable dtLast, dtAll;
                //首次查询所有使用人
                if (DbHelper.QueryDataByQueryType(out dtAll, ENUM_QueryType.ProUsingDetails) == ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (dtAll.Rows.Count == 0)
                {
                    dg.ItemsSource = dtAll.DefaultView;
                    return;
                }

                // For each user row, column 0 holds the product name and column 1 the user id;
                // columns 3 and 4 receive the last log time and the time elapsed since then. A row
                // whose lookup fails or returns nothing keeps its original values.
                for (int j = 0; j < dtAll.Rows.Count; j++)
                {
                    string strProdName = dtAll.Rows[j][0].ToString();
                    string strUserId = dtAll.Rows[j][1].ToString();

                    //查询其使用状态
                    if (DbHelper.QueryDataByQueryType(out dtLast, ENUM_QueryType.QueryLastLogtime, ProductOem.kInvalid, strProdName, strUserId) == ErrorStatus.eInvalidData)
                        continue;

                    //并且获取距离当前的时间
                    //以当前时间计算

                    if (dtLast.Rows.Count == 0)
                        continue;

                    DateTime lasttime;
                    // A user whose time cannot be parsed is skipped; the other users are filled.
                    if (!DateTime.TryParse(dtLast.Rows[0][0].ToString(), out lasttime))
                        continue;
                    // Elapsed time is measured against the local clock at the moment of the call,
                    // so a log time later than now yields a negative span.
                    TimeSpan ts = DateTime.Now - lasttime;


                    dtAll.Rows[j][3] = lasttime.ToString();
                    dtAll.Rows[j][4] = PublicMethods.TimeSpanToString(ts);
                }
                dg.ItemsSource = dtAll.DefaultView;
                return;
            }




            // Only the default value of ENUM_QueryType reaches the database here, and eGp narrows
            // that query.
            if (eQueryType == default(ENUM_QueryType))
            {
                if (DbHelper.QueryDataByQueryType(out dtLastTime, eQueryType, eGp) == ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                dg.ItemsSource = dtLastTime.DefaultView;
            }
        }
        #region convert data to charts' demos begin
        /// <summary>
        /// 当前使用情况
        /// </summary>
        /// <returns></returns>
        public static List<CLineChartLine> ConvertDataTo_CurrentUsage_StepCharts()
        {
            return null;
        }
        /// <summary>
        /// 使用趋势，步进折线图中的数据结构体
        /// </summary>
        /// <returns></returns>
        public static List<StepLineChartsData> ConvertDataTo_UsageTrend_StepCharts()
        {
            // Builds a single StepLineChartsData whose dictionary maps each product name to its
            // sampled usage points, then fills gaps in it through FillMissingData.
            if (DataSourceFiltered == null || DataSourceFiltered.Count <= 0)
                return null;

            ErrorStatus status;
            List<string> listNotZeroLicenceProduct;
            if ((status = DbHelper.GetProductNameForLicenceNonzero(out listNotZeroLicenceProduct)) != ErrorStatus.eOk)    //获取license不为0的产品名
                throw new Exception(status.ToString());
            if (listNotZeroLicenceProduct.Count <= 0)    //license不为0的产品名0个
                return null;

            List<Timeline> sampleSumUsageTimeDataSourceForProduct = new List<Timeline>();       //使用趋势：获取总使用时长列表
            // Merges the timelines of all users and PCs of one product into one line. The first
            // timeline of a product is deep-copied so that MergeBy never alters
            // DataSourceFiltered. Its user and PC ids are cleared because the merged line covers
            // everyone.
            for (int i = 0; i < DataSourceFiltered.Count; i++)
            {
                Timeline timeline = sampleSumUsageTimeDataSourceForProduct.Find((x) => x.ProductName == DataSourceFiltered[i].ProductName);
                if (timeline == null)	//新一个产品且第一次添加
                {
                    Timeline item = ExtendMethod.DeepCopy<Timeline>(DataSourceFiltered[i]);
                    item.UserId = "";
                    item.PcId = "";
                    sampleSumUsageTimeDataSourceForProduct.Add(item);
                }
                else	//已有该产品，仅修改总和
                {
                    timeline.MergeBy(DataSourceFiltered[i]);
                }
            }

            List<string> nodeNameList = null;
            // Date labels are built only for month and day units; for hour units nodeNameList
            // stays null.
            if (m_filter.StatUnits == ChartFilter.eTimeUnits.Month || m_filter.StatUnits == ChartFilter.eTimeUnits.Day)
            {
                int iMonthCount = -1;
                nodeNameList = new List<string>();
                if (m_filter.StatUnits == ChartFilter.eTimeUnits.Month)
                {
                    // Counts calendar month boundaries and ignores days: 2024-01-20 to 2024-04-05
                    // gives 0*12 + 4 - 1 = 3, so the labels are 2024-01-20, 2024-02-20 and
                    // 2024-03-20.
                    iMonthCount = (m_filter.EndTime.Year - m_filter.StartTime.Year) * 12 + m_filter.EndTime.Month - m_filter.StartTime.Month;
                }
                else
                {
                    // The day count is the rounded length of the range, so 9.6 days gives 10
                    // labels; a range that ends before it starts gives a negative count and no
                    // labels.
                    iMonthCount = (int)Math.Round((m_filter.EndTime - m_filter.StartTime).TotalDays, 0);
                }
                for (int i = 0; i < iMonthCount; i++)
                {
                    if (m_filter.StatUnits == ChartFilter.eTimeUnits.Month)
                    {
                        nodeNameList.Add(m_filter.StartTime.AddMonths(i).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        nodeNameList.Add(m_filter.StartTime.AddDays(i).ToString("yyyy-MM-dd"));
                    }
                }
            }
            List<Timeline> sampleSumUsageTimeDataSource = new List<Timeline>(); //使用趋势：采样后的总使用时长列表
            foreach (Timeline iTimeline in sampleSumUsageTimeDataSourceForProduct)
            {
                // Each product is sampled on its own: its nodes are fed into a fresh
                // SamplingDataStruct for the filter's units, and a null result means the product
                // has no data in the range.
                SamplingDataStruct sds = new SamplingDataStruct(m_filter.StatUnits);
                iTimeline.NodeList.ForEach((node) =>
                {
                    string strKey = node.Time.ToString("yyyy-MM-dd");
                    sds.AddDataToSamplingDic(node.Time, node.Sum, m_filter.StatUnits);
                });//用于采样
                Timeline newTimeline = sds.CreateNewTimelineBySampling(m_filter, iTimeline.ProductName, nodeNameList);
                if (newTimeline == null)
                {
                    //此时说明请求的表内无数据
                    continue;
                }

                // Drops the node dated 2500-01-01 if sampling produced one. It then closes the
                // line with a zero-valued node one day after EndTime, before Normalize runs.
                newTimeline.NodeList.Remove(newTimeline.NodeList.Find((node)=>node.Time== new DateTime(2500,1,1)));
                newTimeline.NodeList.Add(new Node(m_filter.EndTime.AddDays(1), 0, Node.NodeType.kNormal));
                newTimeline.Normalize();
                sampleSumUsageTimeDataSource.Add(newTimeline);              
            }


            List<StepLineChartsData> totalData = new List<StepLineChartsData>();   //步进折线图数据
            StepLineChartsData slData = new StepLineChartsData();
            slData.Data = new Dictionary<string, List<CLineData>>();

            //以下为获取使用趋势图的数据列表
            for (int i = 0; i < sampleSumUsageTimeDataSource.Count; i++)
            {
                // Products are unique at this point because of the merge above, so Dictionary.Add
                // cannot meet a repeated key.
                if (OnlyShowLicenceNonzero && !listNotZeroLicenceProduct.Contains(sampleSumUsageTimeDataSource[i].ProductName))
                    continue;

                List<CLineData> clDataList = new List<CLineData>();
                sampleSumUsageTimeDataSource[i].NodeList.ForEach((node) =>
                {
                    clDataList.Add(new CLineData(node.Time, node.Sum));
                });

                slData.Data.Add(sampleSumUsageTimeDataSource[i].ProductName, clDataList);
            }

            // MaxCount is the largest value in column 2 of the nonzero-licence table, or -1 when
            // that table has no rows.
            int iMaxCount = -1;     //License Count的最大值
            DataTable dtLicences;
            DbHelper.QueryDataByQueryType(out dtLicences, ENUM_QueryType.ProLicenceNotZero);
            for (int i = 0; i < dtLicences.Rows.Count; i++)
            {
                iMaxCount = Math.Max(iMaxCount, Convert.ToInt32(dtLicences.Rows[i][2]));    //节点的CountNum
            }
            slData.MaxCount = iMaxCount;

            totalData.Add(slData);

            // FillMissingData edits the lists inside totalData in place, and its return value is
            // the same list.
            FillMissingData(ref totalData);
            return totalData;
        }

        /// <summary>
        /// Completes every product series in the first StepLineChartsData with a point at each step
        /// of the filter range. The expected times are one unit before the start, then iMonthCount
        /// units from the start truncated to the day, or to the hour for hour units. Each missing
        /// time gets a placeholder count of -1, and after sorting by time each placeholder takes
        /// the count of the point before it. Points that already exist at other times stay in the
        /// series.
        /// </summary>
        private static List<StepLineChartsData> FillMissingData(ref List<StepLineChartsData> targetDataList)
        {
            List<DateTime> start2EndDateList = null;
            int iMonthCount = -1;

            start2EndDateList = new List<DateTime>();

            DateTime tTargetTime;
            if (m_filter.StatUnits == ChartFilter.eTimeUnits.Month)
            {
                iMonthCount = (m_filter.EndTime.Year - m_filter.StartTime.Year) * 12 + m_filter.EndTime.Month - m_filter.StartTime.Month;
            }
            else if (m_filter.StatUnits == ChartFilter.eTimeUnits.Day)
            {
                // Example for day units: a start of 2024-03-05 14:00 and an end of 2024-03-08
                // 00:00 span 2.42 days, which rounds to 2, so the expected times are 03-04, 03-05
                // and 03-06.
                iMonthCount = (int)Math.Round((m_filter.EndTime - m_filter.StartTime).TotalDays, 0);
            }
            else
            {
                // Any unit other than month or day counts hours, but the switch below adds the
                // preceding point only for the three named units.
                iMonthCount = (int)Math.Round((m_filter.EndTime - m_filter.StartTime).TotalHours, 0);
            }
            if (m_filter.StatUnits == ChartFilter.eTimeUnits.Hour)
                tTargetTime = new DateTime(m_filter.StartTime.Year, m_filter.StartTime.Month, m_filter.StartTime.Day, m_filter.StartTime.Hour, 0, 0);
            else
                tTargetTime = new DateTime(m_filter.StartTime.Year, m_filter.StartTime.Month, m_filter.StartTime.Day, 0, 0, 0);

            //添加[开始时间-1]到集合中
            switch (m_filter.StatUnits)
            {
                case ChartFilter.eTimeUnits.Month:
                    {
                        start2EndDateList.Add(tTargetTime.AddMonths(-1));
                        break;
                    }
                case ChartFilter.eTimeUnits.Day:
                    {
                        start2EndDateList.Add(tTargetTime.AddDays(-1));
                        break;
                    }
                case ChartFilter.eTimeUnits.Hour:
                    {
                        start2EndDateList.Add(tTargetTime.AddHours(-1));
                        break;
                    }
            }
            for (int i = 0; i < iMonthCount; i++)
            {
                if (m_filter.StatUnits == ChartFilter.eTimeUnits.Month)
                {
                    start2EndDateList.Add(tTargetTime.AddMonths(i));
                }
                else if (m_filter.StatUnits == ChartFilter.eTimeUnits.Day)
                {
                    start2EndDateList.Add(tTargetTime.AddDays(i));
                }
                else
                {
                    start2EndDateList.Add(tTargetTime.AddHours(i));
                }
            }

            int iIndex = 0;
            // Only targetDataList[0] is processed; iIndex walks the keys of its dictionary, one
            // product series at a time.
            while (iIndex < targetDataList[0].Data.Count)
            {
                for (int j = 0; j < start2EndDateList.Count; j++)
                {
                    CLineData targetItem;
                    //使用Linq，获取目标时间点的CLineData
                    targetItem = targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]].Where((x) => x.m_time == start2EndDateList[j]).FirstOrDefault();

                    if (targetItem.m_time.Year == 1)    //注意如果是default(DateTime) 则获得的是0001-1-1 0:00:00
                    {
                        targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]].Add(new Charts.CLineData(start2EndDateList[j], -1));
                    }
                }
                //升序
                targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]] = targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]].OrderBy(x => x.m_time).ToList();

                // Carry-forward runs left to right over the sorted list, so a run of gaps copies
                // the value just written into it: counts -1, 4, -1, -1 become -1, 4, 4, 4. A
                // placeholder at index 0 reads itself and keeps -1.
                for (int i = 0; i < targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]].Count; i++)
                {
                    if (targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]][i].m_nCount == -1)     //转为已知的CLineData
                    {
                        targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]][i] = new Charts.CLineData(targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]][i].m_time,
                 targetDataList[0].Data[targetDataList[0].Data.Keys.ToList()[iIndex]][i - 1 < 0 ? 0 : i - 1].m_nCount);
                    }
                }

                iIndex++;
            }

            return targetDataList;
        }

        /// <summary>
        /// 使用趋势：列表层面的数据结构体
        /// </summary>
        /// <returns></returns>
        public static List<CLineChartLine> ConvertDataTo_UsageTrend_ColumnCharts()
        {
            return null;
        }

        /// <summary>
        /// 使用效率分析：饼图层面 堆叠
        /// </summary>
        /// <returns></returns>
        public static List<DataItem> ConvertDataTo_EfficencyAnalysis_HorColumnCharts_All()
        {
            // Puts every user@pc pie slice into one DataItem named "0", then rescales each slice
            // to a percentage of the total from GetSumValue: values 3 and 1 become 75 and 25. A
            // zero total leaves the values as they are.
            List<PieData> pieDataSource = ConvertDataTo_EfficencyAnalysis_PieCharts();
            if (pieDataSource == null || pieDataSource.Count <= 0)
                return null;

            DataItem di = new DataItem() { ItemName = "0" };
            List<DataItem> diList = new List<DataItem>();
            diList.Add(di);

            List<DataBlock> dbList = di.Value;
            dbList.AddRange(pieDataSource);

            //处理百分比
            double dSum = di.GetSumValue();
            if (dSum > 0)
            {
                dbList.ForEach((block) =>
                {
                    block.Value = block.Value / dSum * 100;
                });
            }

            return diList;
        }
        /// <summary>
        /// 使用效率分析：饼图层面
        /// </summary>
        /// <returns></returns>
        public static List<PieData> ConvertDataTo_EfficencyAnalysis_PieCharts()
        {
            // Sums the usage time per user@pc across all products in DataSourceFiltered. The
            // nonzero-licence lookup runs even when OnlyShowLicenceNonzero is false, and an empty
            // lookup result returns null either way.
            if (DataSourceFiltered == null || DataSourceFiltered.Count <= 0)
                return null;

            ErrorStatus status;
            List<string> listNotZeroLicenceProduct;
            if ((status = DbHelper.GetProductNameForLicenceNonzero(out listNotZeroLicenceProduct)) != ErrorStatus.eOk)    //获取license不为0的产品名
                throw new Exception(status.ToString());
            if (listNotZeroLicenceProduct.Count <= 0)    //license不为0的产品名0个
                return null;

            List<PieData> pieDataList = new List<PieData>();
            for (int i = 0; i < DataSourceFiltered.Count; i++)
            {
                if (OnlyShowLicenceNonzero && !listNotZeroLicenceProduct.Contains(DataSourceFiltered[i].ProductName))
                    continue;

                string strName = string.Format("{0}@{1}", DataSourceFiltered[i].UserId, DataSourceFiltered[i].PcId);
                DataBlock blk = pieDataList.Find((data) => data.BlockName.Equals(strName));
                if (blk == null)
                {
                    pieDataList.Add(new PieData(strName, DataSourceFiltered[i].GetUsageTime()));
                }
                else
                {
                    blk.Value += DataSourceFiltered[i].GetUsageTime();
                }
            }

            pieDataList.ForEach((data) =>
            {
                // Rounding to two decimals happens only after summing, so no rounding error builds
                // up across timelines.
                data.Value = Math.Round(data.Value, 2);
            });

            return pieDataList;
        }

        /// <summary>
        /// 使用效率分析：柱状图列表 对比
        /// </summary>
        /// <returns></returns>
        public static List<DataItem> ConvertDataTo_EfficencyAnalysis_HorColumnCharts_Classify()
        {
            // Builds one DataItem per nonzero-licence product, in the order DbHelper returned
            // them, each holding a block for every user@pc that used that product.
            if (DataSourceFiltered == null || DataSourceFiltered.Count <= 0)
                return null;

            ErrorStatus status;
            List<string> listNotZeroLicenceProduct;
            if ((status = DbHelper.GetProductNameForLicenceNonzero(out listNotZeroLicenceProduct)) != ErrorStatus.eOk)    //获取license不为0的产品名
                throw new Exception(status.ToString());
            if (listNotZeroLicenceProduct.Count <= 0)    //license不为0的产品名0个
                return null;

            List<DataItem> retData = new List<DataItem>(listNotZeroLicenceProduct.Count);
            listNotZeroLicenceProduct.ForEach((name) =>
            {
                retData.Add(new DataItem(name));
            });

            for (int i = 0; i < DataSourceFiltered.Count; i++)
            {
                Timeline tl = DataSourceFiltered[i];
                // Timelines of other products are skipped, so the Find below always locates an
                // item created above.
                if (listNotZeroLicenceProduct.Contains(tl.ProductName))
                {
                    DataItem di = retData.Find((item) => item.ItemName.Equals(tl.ProductName));
                    string name = string.Format("{0}@{1}", tl.UserId, tl.PcId);
                    di.AddBlock(name, tl.GetUsageTime());
                }
            }

            //处理百分比
            retData.ForEach((item) =>
            {
                // Each product's blocks become percentages of that product's own total from
                // GetSumValue; a product with no usage keeps zero values.
                double dSum = item.GetSumValue();
                if (dSum > 0)
                {
                    item.Value.ForEach((block) =>
                    {
                        block.Value = block.Value / dSum * 100;
                    });
                }
            });

            return retData;
        }

        /// <summary>
        /// 使用时长分析：柱状图列表 平铺
        /// </summary>
        /// <returns></returns>
        public static List<DataItem> ConvertDataTo_UsedTimeAnalysis_HorColumnCharts_Juxt()
        {
            // Builds one DataItem per user@pc. A new item starts with a zero block for every
            // nonzero-licence product, then the timeline's usage is added under its product name.
            // No empty-list check is made here, so with no such products the items start without
            // blocks.
            if (DataSourceFiltered == null || DataSourceFiltered.Count <= 0)
                return null;

            ErrorStatus status;
            List<string> listNotZeroLicenceProduct;
            if ((status = DbHelper.GetProductNameForLicenceNonzero(out listNotZeroLicenceProduct)) != ErrorStatus.eOk)    //获取license不为0的产品名
                throw new Exception(status.ToString());

            List<DataItem> retData = new List<DataItem>();
            for (int i = 0; i < DataSourceFiltered.Count; i++)
            {
                Timeline tl = DataSourceFiltered[i];
                string name = string.Format("{0}@{1}", tl.UserId, tl.PcId);
                DataItem di = retData.Find((item) => item.ItemName.Equals(name));
                if (di == null)
                {
                    DataBlock[] dbs = new DataBlock[listNotZeroLicenceProduct.Count];
                    for (int j = 0; j < dbs.Length; j++)
                    {
                        dbs[j] = new DataBlock(listNotZeroLicenceProduct[j], 0, true);
                    }
                    DataItem item = new DataItem(name, dbs);
                    item.AddBlock(tl.ProductName, tl.GetUsageTime());
                    retData.Add(item);
                }
                else
                {
                    di.AddBlock(tl.ProductName, tl.GetUsageTime());
                }
            }

            return retData;
        }

        /// <summary>
        /// 使用时长分析：柱状图列表 堆叠
        /// </summary>
        /// <returns></returns>
        public static List<DataItem> ConvertDataTo_UsedTimeAnalysis_HorColumnCharts_Stack()
        {
            // The stacked view gets exactly the same data as the side-by-side view.
            return ConvertDataTo_UsedTimeAnalysis_HorColumnCharts_Juxt();
        }



        /// <summary>
        /// 用户使用情况：“全部”
        /// </summary>
        /// <returns></returns>
        public static List<PageCtrl.DataAll> ConvertDataTo_UserUsageStatus_TableAll()
        {
            // Turns each timeline into usage sessions for a table. A session opens at a normal
            // node with a positive Sum and closes at the next normal node whose Sum is zero or
            // less; nodes of other types are ignored. Example: normal nodes with sums 0, 2, 3, 0
            // at t0 to t3 give one row from t1 to t3, with a usage time of t3 - t1.
            if (DataSourceFiltered == null || DataSourceFiltered.Count <= 0)
                return null;

            List<PageCtrl.DataAll> retData = new List<PageCtrl.DataAll>();
            for (int i = 0; i < DataSourceFiltered.Count; i++)
            {
                Timeline tl = DataSourceFiltered[i];
                if (tl == null)
                    continue;
                List<Node> nl = tl.NodeList;
                if (nl == null || nl.Count <= 0)
                    continue;

                DateTime? usageStarttime = null;
                foreach (Node item in nl)
                {
                    if (item.Type != Node.NodeType.kNormal)
                        continue;

                    if (usageStarttime != null)
                    {
                        if (item.Sum <= 0)
                        {
                            PageCtrl.DataAll dataAll = new PageCtrl.DataAll()
                            {
                                ProductName = tl.ProductName,
                                User_PC = tl.UserId + "@" + tl.PcId,
                                StartTime = usageStarttime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                EndTime = item.Time.ToString("yyyy-MM-dd HH:mm:ss")
                            };
                            dataAll.UsageTime = PublicMethods.TimeSpanToString(item.Time - usageStarttime.Value);
                            retData.Add(dataAll);
                            usageStarttime = null;
                        }
                    }
                    else
                    {
                        if (item.Sum > 0)
                        {
                            usageStarttime = item.Time;
                        }
                    }
                }

                // A session still open after the last node gets a row with no end time and no
                // usage time, and its start time uses the default DateTime format.
                if (usageStarttime != null)
                {
                    PageCtrl.DataAll dataAll = new PageCtrl.DataAll()
                    {
                        ProductName = tl.ProductName,
                        User_PC = tl.UserId + "@" + tl.PcId,
                        StartTime = usageStarttime.Value.ToString(),
                        EndTime = null
                    };
                    retData.Add(dataAll);
                    usageStarttime = null;
                }
            }

            return retData;
        }
        /// <summary>
        /// 用户使用情况：“分组”
        /// </summary>
        /// <returns></returns>
        public static List<PageCtrl.DataTrendBase> ConvertDataTo_UserUsageStatus_TableTrend(PageCtrl.eShowUnit unit)
        {
            return null;
        }

        #endregion convert data to charts' demos end

    }

    /// <summary>
    /// XML form of an update record with the root element UpdateInfo; XmlSerializer needs the
    /// public parameterless constructor below.
    /// </summary>
    [Serializable(), XmlRoot("UpdateInfo")]
    public class DataSyncStruct
    {
        /// <summary>
        /// Starts with every list empty rather than null, and with LogKey set to "0".
        /// </summary>
        public DataSyncStruct()
        {
            IsNeedToUpdate = false;
            LogKey = "0";
            UpdateLOG_LOG = "";
            UpdateUserTitle = "";
            UpdatePcTitle = "";
            UpdateProdcutList = new List<ProductDetail>();
            InsertPCInfoList = new List<string>();
            InsertUserInfoList = new List<string>();
            InsertLM_LOGList = new List<string>();
        }

        [XmlElement("IsNeedToUpdate")]
        public Boolean IsNeedToUpdate { set; get; }


        [XmlElement("LogKey")]
        public string LogKey { set; get; }


        [XmlElement("UpdateLOG_LOG")]
        public string UpdateLOG_LOG { set; get; }


        /// <summary>
        /// Some element names differ from the property names, and the XmlElement names are the ones
        /// written to the XML. On a list, XmlElement writes one element per item with no wrapping
        /// element.
        /// </summary>
        [XmlElement("UpdateProductList")]
        public List<ProductDetail> UpdateProdcutList { set; get; }

        [XmlElement("UpdatePCInfo")]
        public List<string> InsertPCInfoList { set; get; }

        [XmlElement("UpdateUserInfo")]
        public List<string> InsertUserInfoList { set; get; }

        [XmlElement("UpdateUserTitle")]
        public string UpdateUserTitle { set; get; }

        [XmlElement("UpdatePcTitle")]
        public string UpdatePcTitle { set; get; }

        [XmlElement("InsertLM_LOG")]
        public List<string> InsertLM_LOGList { set; get; }
    }

    struct FilterStruct
    {
        public List<string> UserIDs { get; set; }
        public List<string> PcIDs { get; set; }
    }
}
