/* InfoTable */

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GarvaLor;

namespace PageCtrl
{
    /// <summary>
    /// 标题列数据类型
    /// </summary>
    public class TableTitleData
    {
        public TableTitleData(string title)
        {
            Title = title;
        }
        public string Title { get; set; }
    }


    /// <summary>
    /// 内容列数据类型
    /// </summary>
    public class TableInfoData
    {
        public TableInfoData()
        {
        }
        /// <summary>
        /// Name and Info1 through Info5 are matched by string binding paths in InitTableInfoCol, so
        /// renaming a property leaves its column empty instead of failing to compile.
        /// </summary>
        public string Name { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string Info4 { get; set; }
        public string Info5 { get; set; }
    }

    /// <summary>
    /// InfoTable.xaml 的交互逻辑
    /// </summary>
    public partial class InfoTable : UserControl
    {

        public InfoTable()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// 初始化TableTitleData和TableInfoData
        /// </summary>
        internal void Init(TableNames titleTableName, TableNames infoTableName)
        {
            // 创建列表
            m_dataTitle = new ObservableCollection<TableTitleData>();
            // Both collections must exist before the column methods run, since those methods hand
            // them to the grids as ItemsSource and read m_dataTitle.Count.
            m_dataInfo = new ObservableCollection<TableInfoData>();

            m_titleTableName = titleTableName;
            m_infoTableName = infoTableName;
            // 初始化标题列
            InitTableTitleCol();
            // Titles are loaded here, between the two column methods, because InitTableInfoCol
            // picks its columns from m_dataTitle.Count; with these calls swapped the collection
            // would still be empty and the five default INFO columns would always be built.
            UpdateTableTitleData();
            // 初始化内容列
            InitTableInfoCol();
        }

        /// <summary>
        /// 初始化标题列
        /// </summary>
        public void InitTableTitleCol()
        {
            // 根据数据绑定内容
            DataGridTextColumn datagridTextColumnTitle = new DataGridTextColumn();
            datagridTextColumnTitle.Header = "标题列表";
            datagridTextColumnTitle.Binding = new System.Windows.Data.Binding("Title");
            // 设置列宽Width="100"
            datagridTextColumnTitle.Width = 100;
            // Columns are appended to the grid, not replaced, so each call of this method adds
            // another title column.
            dataGrd_title.Columns.Add(datagridTextColumnTitle);

            // The grid watches this ObservableCollection, so the Clear and Add calls in
            // UpdateTableTitleData show up without setting ItemsSource again.
            dataGrd_title.ItemsSource = m_dataTitle;
        }

        /// <summary>
        /// 初始化内容列数据
        /// </summary>
        public void InitTableInfoCol()
        {
            // Name列
            DataGridTextColumn datagridTextColumnName = new DataGridTextColumn();
            datagridTextColumnName.Header = "名称";
            datagridTextColumnName.Binding = new System.Windows.Data.Binding("Name");

            // The Name column always comes first, whatever the title rows hold.
            dataGrd_info.Columns.Add(datagridTextColumnName);
            // No titles means the title query either failed or returned an empty list; in both
            // cases five fixed INFO1 to INFO5 headers are used.
            if (m_dataTitle.Count <= 0)
            {
                // 默认五列Info，绑定info1、info2、info3、info4、info5
                // INFO1 列
                DataGridTextColumn datagridTextColumnInfo1 = new DataGridTextColumn();
                datagridTextColumnInfo1.Header = "INFO1";
                datagridTextColumnInfo1.Binding = new System.Windows.Data.Binding("Info1");
                dataGrd_info.Columns.Add(datagridTextColumnInfo1);

                // INFO2 列
                DataGridTextColumn datagridTextColumnInfo2 = new DataGridTextColumn();
                datagridTextColumnInfo2.Header = "INFO2";
                datagridTextColumnInfo2.Binding = new System.Windows.Data.Binding("Info2");
                dataGrd_info.Columns.Add(datagridTextColumnInfo2);

                // INFO3 列
                DataGridTextColumn datagridTextColumnInfo3 = new DataGridTextColumn();
                datagridTextColumnInfo3.Header = "INFO3";
                datagridTextColumnInfo3.Binding = new System.Windows.Data.Binding("Info3");
                dataGrd_info.Columns.Add(datagridTextColumnInfo3);

                // INFO4 列
                DataGridTextColumn datagridTextColumnInfo4 = new DataGridTextColumn();
                datagridTextColumnInfo4.Header = "INFO4";
                datagridTextColumnInfo4.Binding = new System.Windows.Data.Binding("Info4");
                dataGrd_info.Columns.Add(datagridTextColumnInfo4);

                // INFO5 列
                DataGridTextColumn datagridTextColumnInfo5 = new DataGridTextColumn();
                datagridTextColumnInfo5.Header = "INFO5";
                datagridTextColumnInfo5.Binding = new System.Windows.Data.Binding("Info5");
                dataGrd_info.Columns.Add(datagridTextColumnInfo5);
            }
            else
            {
                // Info列根据标题列数量生成，绑定Info1、Info2、Info3、Info4、Info5
                for (int i = 0; i < m_dataTitle.Count; i++)
                {
                    DataGridTextColumn datagridTextColumnInfo = new DataGridTextColumn();
                    datagridTextColumnInfo.Header = m_dataTitle[i].Title;
                    // Title i is paired with property Info(i+1); for titles ["Price", "Qty"] this
                    // builds a column headed Price bound to Info1 and one headed Qty bound to
                    // Info2.
                    datagridTextColumnInfo.Binding = new System.Windows.Data.Binding("Info" + (i + 1));
                    dataGrd_info.Columns.Add(datagridTextColumnInfo);
                }
            }


            // As with the title grid, the info grid tracks later changes to m_dataInfo directly.
            dataGrd_info.ItemsSource = m_dataInfo;
        }

        /// <summary>
        /// 刷新tabl的标题列数据，要在InitTableInfoCol 之前执行
        /// </summary>
        public void UpdateTableTitleData()
        {
            List<string> titleList;

            // When the title query does not return kOK, the method leaves m_dataTitle untouched,
            // so any titles loaded earlier stay shown.
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.GetTitle(m_titleTableName, out titleList))
            {
                return;
            }

            // Existing rows are cleared before refilling so a repeated call replaces the title
            // list rather than adding duplicates.
            if (m_dataTitle.Count > 0)
            {
                m_dataTitle.Clear();
            }

            // Titles are added in the order DbHelper returns them, and that order decides which
            // Info property each info column binds to.
            for (int i = 0; i < titleList.Count; i++)
            {
                m_dataTitle.Add(new TableTitleData(titleList[i]));
            }
        }

        public void UpdateTableInfoData()
        {
        }


        /// <summary>
        /// m_dataTitle is shared: it feeds the title grid and also sets the count and headers of
        /// the info columns.
        /// </summary>
        private ObservableCollection<TableTitleData> m_dataTitle;
        private ObservableCollection<TableInfoData> m_dataInfo;
        private TableNames m_titleTableName; 
        private TableNames m_infoTableName;
    }
}
