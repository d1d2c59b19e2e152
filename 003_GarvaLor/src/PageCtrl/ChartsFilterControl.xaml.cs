/*
 * A WPF filter panel that turns chart filter settings into a GarvaLor.ChartFilter and back.
 * FilterStyle (or Init with a page and output-mode list) decides which setting rows and groups are
 * visible. ToFilterObject reads only the visible optional rows, and SynchroDataToCtrl writes stat
 * items only when their row is visible, so the style should be set before FilterObject is read or
 * assigned. The user and PC type combos are filled from DbHelper when the control is built.
 * Picking a type reloads its value combo, and the checkbox handlers enable or disable the inputs
 * that depend on them.
 */
using GarvaLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Markup;

namespace PageCtrl
{
    /// <summary>
    /// ChartsFilterControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartsFilterControl : UserControl
    {
        /// <summary>
        /// Holds the last filter passed to SynchroDataToCtrl, stored before its null check, so a
        /// null assignment also replaces it.
        /// </summary>
        private GarvaLor.ChartFilter m_filter = null;
        /// <summary>
        /// Backing field for FilterStyle; assigning the field directly skips the redraw that the
        /// property setter performs.
        /// </summary>
        protected GarvaLor.ProjectPage m_filterStyle;
        #region ctor

        /// <summary>
        /// Construction already queries the database through InitUserFilterData, after the checkbox
        /// handlers are wired.
        /// </summary>
        public ChartsFilterControl()
        {
            InitializeComponent();
            Init();
            InitUserFilterData();
        }

        /// <summary>
        /// 添加 检入/检出 条件检查框的监控事件
        /// </summary>
        protected void Init()
        {
            //添加 检入/检出 条件检查框的监控事件
            this.chk_scCondition.Click += new RoutedEventHandler(this.Rbtn_byDay_Click);
            // Each handler is also attached to Loaded so that enabled states match the XAML check
            // state when the control first appears, not only after a click.
            this.chk_scCondition.Loaded += new RoutedEventHandler(this.Rbtn_byDay_Click);
            //添加 “按周” 条件检查框的监控事件
            this.chk_week.Loaded += new RoutedEventHandler(this.Chk_week_Click);
            this.chk_week.Click += new RoutedEventHandler(this.Chk_week_Click);
            //添加 用户条件检查框的监控事件
            this.chk_userInformation.Loaded += new RoutedEventHandler(this.chk_userInformation_Click);
            this.chk_userInformation.Click += new RoutedEventHandler(this.chk_userInformation_Click);
            //添加 电脑条件检查框的监控事件
            this.chk_pcInformation.Loaded += new RoutedEventHandler(this.chk_pcInformation_Click);
            this.chk_pcInformation.Click += new RoutedEventHandler(this.chk_pcInformation_Click);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Output modes are loaded before the style is applied; the style setter then redraws the
        /// rows.
        /// </summary>
        public void Init(GarvaLor.ProjectPage pageName, string[] OutputModeStrList)
        {
            //初始化输出方式
            UpdateOutputModeControl(OutputModeStrList);
            //绘制界面
            FilterStyle = pageName;
        }

        /// <summary>
        /// 计算加载UI界面信息
        /// </summary>
        public void InitUserFilterData()
        {
            // Both type combos are cleared first so a repeated call does not append duplicate
            // entries.
            this.cmb_userInformation_type.Items.Clear();
            this.cmb_pcInformation_type.Items.Clear();

            //计算加载UI界面信息
            for (int Module = 0; Module < 2; Module++)
            {
                DataTable dTable;
                // Pass 0 fills the user type combo and pass 1 fills the PC type combo, each from
                // its own query type.
                ENUM_QueryType QueryType = Module == 0 ? ENUM_QueryType.QueryUserFilterType : ENUM_QueryType.QueryPCFilterType;
                ComboBox Cmb = Module == 0 ? this.cmb_userInformation_type : this.cmb_pcInformation_type;

                // Only the query type matters here; the OEM is kInvalid and the three string
                // arguments are empty.
                DbHelper.QueryDataByQueryType(out dTable, QueryType,
                                                                GarvaLor.ProductOem.kInvalid,
                                                                "", "", "");
                if (dTable.Rows.Count > 0)
                {
                    // Each column of the first row is one type name, and empty cells are skipped.
                    // An item's combo index matches its column index only while no earlier column
                    // is empty, and Type_SelectionChanged turns that combo index into an INFO
                    // name.
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        string strValue = dTable.Rows[0][j].ToString();
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            Cmb.Items.Add(strValue);
                            // Reset after every add, so the first added type stays selected.
                            Cmb.SelectedIndex = 0;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Reading builds a new ChartFilter from the current controls on every call, while
        /// assigning pushes the given filter into the controls.
        /// </summary>
        public GarvaLor.ChartFilter FilterObject
        {
            get
            {
                return this.ToFilterObject();
            }
            set
            {
                this.SynchroDataToCtrl(value);
            }
        }
        /// <summary>
        /// 获取或设置 筛选控制ui 
        /// </summary>
        public GarvaLor.ProjectPage FilterStyle
        {
            get { return m_filterStyle; }
            set
            {
                m_filterStyle = value;
                // Setting the style redraws immediately, so any change in row visibility affects
                // the next FilterObject read.
                this.DrawCtrlByStyle(value);//根据要求，绘制筛选窗体样式
            }
        }
        /// <summary>
        /// 更改输出方式下拉框内容
        /// </summary>
        /// <param name="strList"></param>
        public void UpdateOutputModeControl(string[] strList)
        {
            // A null list clears the output-mode combo instead of throwing.
            if (strList == null)
            {
                this.cmb_outputMode.ItemsSource = null;
                return;
            }
            // Keys are list positions. For example, ["A","B"] becomes {0:"A", 1:"B"}, and the
            // combo receives KeyValuePair items.
            Dictionary<Int32, string> source = new Dictionary<int, string>(strList.Length);
            for (int i = 0; i < strList.Length; i++)
            {
                source.Add(i, strList[i]);
            }
            this.cmb_outputMode.ItemsSource = source;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// 根据参数pageName的值确定筛选界面的样式
        /// </summary>
        /// <param name="style">eProjPage枚举类型数据</param>
        protected void DrawCtrlByStyle(GarvaLor.ProjectPage style)
        {
            // The three setting rows and both groups are reset before the switch, so a new style
            // does not keep rows or hidden groups from the previous one.
            this.Group_Setting.Visibility = Visibility.Visible;
            this.Group_UserFilter.Visibility = Visibility.Visible;
            // The user filter group goes back to column 2 because the version check below may have
            // moved it to column 1 for an earlier style.
            Grid.SetColumn(this.Group_UserFilter, 2);
            grd_statMethod.Visibility = Visibility.Collapsed;
            grd_usageTrend_statUnit.Visibility = Visibility.Collapsed;
            grd_outputMode.Visibility = Visibility.Collapsed;
            grd_UserUsageStatus_statItems.Visibility = Visibility.Visible;
            // Any style not listed here, including UserUsageStatus, keeps the reset state: both
            // groups are shown, and of the optional rows only stat items is visible.
            switch (style)
            {
                case ProjectPage.UsageTrend: //使用趋势分析
                    grd_statMethod.Visibility = Visibility.Visible;
                    grd_outputMode.Visibility = Visibility.Visible;
                    grd_usageTrend_statUnit.Visibility = Visibility.Visible;
                    break;
                case GarvaLor.ProjectPage.EfficencyAnalysis:
                    grd_outputMode.Visibility = Visibility.Visible;
                    break;
                case GarvaLor.ProjectPage.UsedTimeAnalysis:
                    grd_outputMode.Visibility = Visibility.Visible;
                    break;
                case GarvaLor.ProjectPage.UsageSummary:
                    this.Group_Setting.Visibility = Visibility.Collapsed;
                    this.Group_UserFilter.Visibility = Visibility.Collapsed;
                    break;
                case GarvaLor.ProjectPage.UserUsageStatus:
                    break;
            }
            // This runs after the switch and overrides it. At version 3 or below the stat items
            // row is hidden for every style, and UserUsageStatus also loses the settings group,
            // with the user filter shifted into column 1.
            if (PublicMethods.g_nProductVersion <= 3)
            {
                grd_UserUsageStatus_statItems.Visibility = Visibility.Collapsed;
                if (style == ProjectPage.UserUsageStatus)
                {
                    this.Group_Setting.Visibility = Visibility.Collapsed;
                    //调整界面
                    Grid.SetColumn(this.Group_UserFilter, 1);
                }
            }
        }

        protected void SynchroDataToCtrl(GarvaLor.ChartFilter filter)
        {
            this.m_filter = filter;
            if (filter == null)
            {
                return;
            }
            // A filter without a time unit leaves the radio buttons as they are. An unknown unit
            // value falls back to month.
            if (filter.StatUnits.HasValue)//时间单位:月/日/时
            {
                ChartFilter.eTimeUnits? value = filter.StatUnits;
                if (value != null)
                {
                    switch (value.GetValueOrDefault())
                    {
                        case ChartFilter.eTimeUnits.Month:
                            this.rbtn_statUnit_month.IsChecked = new bool?(true);
                            break;
                        case ChartFilter.eTimeUnits.Day:
                            this.rbtn_statUnit_day.IsChecked = new bool?(true);
                            break;
                        case ChartFilter.eTimeUnits.Hour:
                            this.rbtn_statUnit_hour.IsChecked = new bool?(true);
                            break;
                        default:
                            //不存在的情况就设置默认
                            this.rbtn_statUnit_month.IsChecked = new bool?(true);
                            break;
                    }
                }
            }
            // Start and end times are always copied, whatever the style.
            this.dtp_startTime.Value = new DateTime?(filter.StartTime);
            this.dtp_endTime.Value = new DateTime?(filter.EndTime);
            if (filter.StatMethod.HasValue)//统计方式:最大值/平均值 
            {
                ChartFilter.eStatMethod? nullable = filter.StatMethod;
                // Only Max checks the max box; any other method value checks the average box.
                if (nullable.GetValueOrDefault() == ChartFilter.eStatMethod.Max & nullable.HasValue)
                {
                    this.chk_maxValue.IsChecked = new bool?(true);
                }
                else
                {
                    this.chk_avgValue.IsChecked = new bool?(true);
                }
            }
            if (filter.StatItemFlags.HasValue)//统计项目
            {
                Int32 flags = filter.StatItemFlags.Value;
                var statItemsInFlags = GetEnumValuesFromFlagsEnum<ChartFilter.eStatItem>(flags);
                // Decoded items are applied only when the stat items row is visible, which depends
                // on the style and the version check.
                if (grd_UserUsageStatus_statItems.Visibility == Visibility.Visible)
                {
                    this.chk_UserUsageStatus_useCount.IsChecked = new bool?(statItemsInFlags.Contains(ChartFilter.eStatItem.使用数));
                    this.chk_UserUsageStatus_borrowCount.IsChecked = new bool?(statItemsInFlags.Contains(ChartFilter.eStatItem.借用数));
                    this.chk_UserUsageStatus_refuseCount.IsChecked = new bool?(statItemsInFlags.Contains(ChartFilter.eStatItem.拒绝数));
                }
            }
            // IsAllDay is stored inverted: an all-day filter unchecks the check-in/check-out
            // condition.
            if (filter.IsAllDay)// 检入/检出 条件
            {
                this.chk_scCondition.IsChecked = new bool?(false);
            }
            else
            {
                this.chk_scCondition.IsChecked = new bool?(true);
            }
            if (filter.SpecifiedTimeFrame != null)//定制筛选条件
            {
                // Only hours, minutes and seconds are kept, on date 0001-01-01. For example, ticks
                // worth 26 hours show as 02:00:00.
                TimeSpan StartTime = new TimeSpan(filter.SpecifiedTimeFrame.StartTimeTicks);
                TimeSpan EndTime = new TimeSpan(filter.SpecifiedTimeFrame.EndTimeTicks);
                //附给控件
                this.dtp_byTimeSpan_startTime.Value = new DateTime(1, 1, 1, StartTime.Hours, StartTime.Minutes, StartTime.Seconds);
                this.dtp_byTimeSpan_endTime.Value = new DateTime(1, 1, 1, EndTime.Hours, EndTime.Minutes, EndTime.Seconds);
            }
            // Setting IsChecked from code does not raise Click, so the handlers that enable the
            // day boxes, pickers and combos are not run by this method.
            if (filter.IsSpecifiedWeek)//是否按周统计
            {
                this.chk_week.IsChecked = new bool?(true);
                foreach (object child in grd_weekContainer.Children)
                {
                    // Expects every child of the week container to be a CheckBox; the Tag is the
                    // index into filter.Week.
                    CheckBox checkBox = child as CheckBox;
                    if (checkBox.Tag != null)
                    {
                        // Day boxes are updated only when the week condition is on; otherwise they
                        // keep their current state.
                        checkBox.IsChecked = new bool?(filter.Week[Convert.ToInt32(checkBox.Tag)]);
                    }
                }
            }
            else
            {
                this.chk_week.IsChecked = new bool?(false);
            }
            if (filter.IsSpecifiedUserinfo)//指定用户条件
            {
                this.chk_userInformation.IsChecked = new bool?(true);
                // The type is stored as the decimal text of a combo index, the same form that
                // ToFilterObject writes, for example "2" selects the third item.
                this.cmb_userInformation_type.SelectedIndex = Convert.ToInt32(filter.SpecifiedUserinfoType);
                this.cmb_userInformation_value.SelectedValue = filter.SpecifiedUserinfoValue;
            }
            else
            {
                this.chk_userInformation.IsChecked = new bool?(false);
            }
            if (filter.IsSpecifiedPCinfo)//指定电脑条件
            {
                this.chk_pcInformation.IsChecked = new bool?(true);
                this.cmb_pcInformation_type.SelectedIndex = Convert.ToInt32(filter.SpecifiedPCinfoType);
                this.cmb_pcInformation_value.SelectedValue = filter.SpecifiedPCinfoValue;
            }
            else
            {
                this.chk_pcInformation.IsChecked = new bool?(false);
            }
        }
        protected GarvaLor.ChartFilter ToFilterObject()
        {
            // Unlike SynchroDataToCtrl, this never reads m_filter; every call starts from a new
            // ChartFilter.
            GarvaLor.ChartFilter filter = new GarvaLor.ChartFilter();
            bool? isChecked;
            // When the unit row is hidden, StatUnits keeps whatever the new ChartFilter holds.
            // When neither month nor day is checked, hour is chosen.
            if (grd_usageTrend_statUnit.Visibility == Visibility.Visible)//时间单位:月/日/时
            {
                if (rbtn_statUnit_month.IsChecked == true)
                {
                    filter.StatUnits = new ChartFilter.eTimeUnits?(ChartFilter.eTimeUnits.Month);
                }
                else if (rbtn_statUnit_day.IsChecked == true)
                {
                    filter.StatUnits = new ChartFilter.eTimeUnits?(ChartFilter.eTimeUnits.Day);
                }
                else
                {
                    filter.StatUnits = new ChartFilter.eTimeUnits?(ChartFilter.eTimeUnits.Hour);
                }
            }
            // Both pickers must hold a value, because Nullable.Value throws
            // InvalidOperationException when it is empty.
            filter.StartTime = this.dtp_startTime.Value.Value;
            filter.EndTime = this.dtp_endTime.Value.Value;
            //统计方式:最大值/平均值 
            if (grd_statMethod.Visibility == Visibility.Visible)
            {
                if (this.chk_maxValue.IsChecked == true)
                {
                    filter.StatMethod = new ChartFilter.eStatMethod?(ChartFilter.eStatMethod.Max);
                }
                else
                {
                    filter.StatMethod = new ChartFilter.eStatMethod?(ChartFilter.eStatMethod.Avg);
                }
            }
            if (grd_UserUsageStatus_statItems.Visibility == Visibility.Visible)//统计项目
            {
                // Checked items are gathered as enum names, parsed back to values and ORed into
                // one flags integer; no checked item gives 0.
                List<string> statItems = new List<string>();
                isChecked = this.chk_UserUsageStatus_useCount.IsChecked;
                if (isChecked.GetValueOrDefault() == true & isChecked.HasValue)
                {
                    statItems.Add(ChartFilter.eStatItem.使用数.ToString());
                }
                isChecked = this.chk_UserUsageStatus_borrowCount.IsChecked;
                if (isChecked.GetValueOrDefault() == true & isChecked.HasValue)
                {
                    statItems.Add(ChartFilter.eStatItem.借用数.ToString());
                }
                isChecked = this.chk_UserUsageStatus_refuseCount.IsChecked;
                if (isChecked.GetValueOrDefault() == true & isChecked.HasValue)
                {
                    statItems.Add(ChartFilter.eStatItem.拒绝数.ToString());
                }
                if (statItems.Count <= 0)
                {
                    filter.StatItemFlags = new int?(0);
                }
                else
                {
                    var enumItems = GetEnumValuesFromStrArray<ChartFilter.eStatItem>(statItems).ToArray();
                    filter.StatItemFlags = new int?(GetFlagsEnumFromEnumValues(enumItems));
                }
            }
            isChecked = this.chk_scCondition.IsChecked;
            // The condition checkbox must not be in the indeterminate state, since a null
            // IsChecked makes Value throw. Checked means not all day.
            filter.IsAllDay = !isChecked.Value;//检入/检出时间
            // The time frame is always filled from the span pickers, even for an all-day filter;
            // TimeOfDay drops the date part.
            filter.SpecifiedTimeFrame = new TimeFrameOfDay(this.dtp_byTimeSpan_startTime.Value.Value.TimeOfDay, this.dtp_byTimeSpan_endTime.Value.Value.TimeOfDay);
            isChecked = this.chk_week.IsChecked;
            filter.IsSpecifiedWeek = isChecked.Value;//按周条件
            foreach (object child in this.grd_weekContainer.Children)
            {
                CheckBox checkBox = child as CheckBox;
                if (checkBox.Tag != null)
                {
                    // Every tagged day box is read, whether or not the week condition is checked.
                    filter.Week[Convert.ToInt32(checkBox.Tag)] = checkBox.IsChecked.Value;
                }
            }
            isChecked = this.chk_userInformation.IsChecked;
            filter.IsSpecifiedUserinfo = isChecked.Value;//用户条件
            // An unselected type gives null instead of "-1"; otherwise the index is written as
            // text, for example index 1 gives "1".
            filter.SpecifiedUserinfoType = this.cmb_userInformation_type.SelectedIndex == -1 ? null : string.Format("{0}", this.cmb_userInformation_type.SelectedIndex);
            // "Empty" is the last entry added by Type_SelectionChanged and is turned into an empty
            // string here.
            filter.SpecifiedUserinfoValue = this.cmb_userInformation_value.Text == "Empty" ? "" : this.cmb_userInformation_value.Text;
            // The user condition stays on only when its box is checked and a type is selected.
            filter.IsSpecifiedUserinfo = (filter.SpecifiedUserinfoType != null) && filter.IsSpecifiedUserinfo;
            isChecked = this.chk_pcInformation.IsChecked;
            filter.IsSpecifiedPCinfo = isChecked.Value;//电脑条件
            filter.SpecifiedPCinfoType = this.cmb_pcInformation_type.SelectedIndex == -1 ? null : string.Format("{0}", this.cmb_pcInformation_type.SelectedIndex);
            filter.SpecifiedPCinfoValue = this.cmb_pcInformation_value.Text == "Empty" ? "" : this.cmb_pcInformation_value.Text;
            // The same rule as the user condition: the PC condition needs both the checkbox and a
            // selected type.
            filter.IsSpecifiedPCinfo = (filter.SpecifiedPCinfoType != null) && filter.IsSpecifiedPCinfo;

            return filter;
        }

        #region enum & flags

        /// <summary>
        /// Yields each declared value that shares at least one bit with flags. With members 1, 2
        /// and 4 and flags 5, it yields 1 and 4. A member with value 0 is never yielded. Evaluation
        /// is lazy, so nothing runs until the result is enumerated.
        /// </summary>
        protected IEnumerable<T> GetEnumValuesFromFlagsEnum<T>(Int32 flags) where T : struct
        {
            foreach (T e in System.Enum.GetValues(typeof(T)))
            {
                if ((flags & Convert.ToInt32(e)) != 0)
                {
                    yield return e;
                }
            }
        }

        /// <summary>
        /// ORs the integer value of each item. For example, 1 and 4 give 5, and an empty sequence
        /// gives 0.
        /// </summary>
        protected Int32 GetFlagsEnumFromEnumValues<T>(IEnumerable<T> enumValues) where T : struct
        {
            Int32 num = 0;
            foreach (T e in enumValues)
            {
                num |= Convert.ToInt32(e);
            }
            return num;
        }

        /// <summary>
        /// Parses each string as a ChartFilter.eStatItem name and casts it to T. A name that does
        /// not parse throws ArgumentException when the sequence is enumerated, not when this method
        /// is called.
        /// </summary>
        protected IEnumerable<T> GetEnumValuesFromStrArray<T>(IEnumerable<string> strArray) where T : struct
        {
            foreach (string e in strArray)
            {
                yield return (T)Enum.Parse(typeof(ChartFilter.eStatItem), e);
            }
        }

        #endregion

        /// <summary>
        /// 输出格式选项改变
        /// </summary>
        /// <param name="action"></param>
        public void OutMode_SelectionChanged(Action<object, SelectionChangedEventArgs> action)
        {
            // Each call adds another subscription to the output-mode combo; nothing here removes
            // one.
            this.cmb_outputMode.SelectionChanged += new SelectionChangedEventHandler(action);
        }
        /// <summary>
        /// 添加 检入/检出 条件检查框的监控事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rbtn_byDay_Click(object sender, RoutedEventArgs e)
        {
            // The start and end time-span pickers and the "to" text are enabled only while the
            // check-in/check-out condition is checked.
            this.dtp_byTimeSpan_startTime.IsEnabled = (bool)chk_scCondition.IsChecked;
            this.dtp_byTimeSpan_endTime.IsEnabled = (bool)chk_scCondition.IsChecked;
            this.txb_to.IsEnabled = (bool)chk_scCondition.IsChecked;
        }

        /// <summary>
        /// 添加 “按周” 检入/检出 条件检查框的监控事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chk_week_Click(object sender, RoutedEventArgs e)
        {
            // All seven day boxes follow the week checkbox together.
            chk_monday.IsEnabled = (bool)chk_week.IsChecked;
            chk_tuesday.IsEnabled = (bool)chk_week.IsChecked;
            chk_wednesday.IsEnabled = (bool)chk_week.IsChecked;
            chk_thursday.IsEnabled = (bool)chk_week.IsChecked;
            chk_friday.IsEnabled = (bool)chk_week.IsChecked;
            chk_saturday.IsEnabled = (bool)chk_week.IsChecked;
            chk_sunday.IsEnabled = (bool)chk_week.IsChecked;
        }

        /// <summary>
        /// 添加 用户条件检查框的监控事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_userInformation_Click(object sender, RoutedEventArgs e)
        {
            // Both user combos follow their checkbox, so a type or value can be picked only while
            // the user condition is on.
            this.cmb_userInformation_type.IsEnabled = (bool)chk_userInformation.IsChecked;
            this.cmb_userInformation_value.IsEnabled = (bool)chk_userInformation.IsChecked;
        }

        /// <summary>
        /// 添加 电脑条件检查框的监控事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_pcInformation_Click(object sender, RoutedEventArgs e)
        {
            // Both PC combos follow their checkbox in the same way as the user combos.
            this.cmb_pcInformation_type.IsEnabled = (bool)chk_pcInformation.IsChecked;
            this.cmb_pcInformation_value.IsEnabled = (bool)chk_pcInformation.IsChecked;
        }

        private void Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No selection, or an empty item text, leaves the value combo unchanged.
            if ((sender as ComboBox).SelectedItem == null || string.IsNullOrEmpty((sender as ComboBox).SelectedItem.ToString()))
            {
                return;
            }
            DataTable dTable;
            int index = (sender as ComboBox).SelectedIndex;
            // The zero-based combo index becomes a one-based name: index 0 gives "INFO1".
            string InfoName = "INFO" + (index + 1);
            // The sender decides the query: the user type combo queries user values, and any other
            // sender queries PC values.
            ENUM_QueryType QueryType = sender == this.cmb_userInformation_type
                                                                ? ENUM_QueryType.QueryUserFilterValue
                                                                : ENUM_QueryType.QueryPCFilterValue;

            // A nonzero return is treated as failure, and the old values stay in place.
            if (DbHelper.QueryUserOrPCFilterValueData(out dTable, QueryType, InfoName) != 0)
            {
                return;
            }
            ComboBox Cmb = QueryType == ENUM_QueryType.QueryUserFilterValue
                                                ? this.cmb_userInformation_value
                                                : this.cmb_pcInformation_value;

            // The list is rebuilt from the first column of each row, and "Empty" is always
            // appended last. The list therefore has at least one item, and the first entry is
            // selected.
            Cmb.Items.Clear();
            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                Cmb.Items.Add(dTable.Rows[i][0].ToString());
            }
            Cmb.Items.Add("Empty");

            if (Cmb.Items.Count > 0)
            {
                Cmb.SelectedIndex = 0;
            }

            return;
        }

        private void Btn_current_Click(object sender, RoutedEventArgs e)
        {
            // The end time is set to the current minute with seconds zeroed, for example 14:37:52
            // becomes 14:37:00.
            this.dtp_endTime.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
        }

        /// <summary>
        /// 统计单元的选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_StatUnit_Common_Checked(object sender, RoutedEventArgs e)
        {
            //修改时间控件的格式
            if (sender == this.rbtn_statUnit_month)
            {
                // Month shows year and month only, day adds the day, and any other sender, such as
                // the hour button, gets a format with hours and minutes.
                this.dtp_startTime.CustomFormat = "yyyy-MM";
                this.dtp_endTime.CustomFormat = "yyyy-MM";
            }
            else if (sender == this.rbtn_statUnit_day)
            {
                this.dtp_startTime.CustomFormat = "yyyy-MM-dd";
                this.dtp_endTime.CustomFormat = "yyyy-MM-dd";
            }
            else
            {
                this.dtp_startTime.CustomFormat = "yyyy-MM-dd HH:mm";
                this.dtp_endTime.CustomFormat = "yyyy-MM-dd HH:mm";
            }
        }
        #endregion

    }
}
