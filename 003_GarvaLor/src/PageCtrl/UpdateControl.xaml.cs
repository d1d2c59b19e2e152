/*
 * Turns toolbar button clicks and checkbox toggles into events raised to the host, and exposes the
 * checkbox states and the visibility of controls as properties. The constructor hides the borrow
 * checkbox and disables export and print when g_nProductVersion is 3 or less. Update and export
 * raise their events with ExportType.None and an empty string. Print only opens a context menu,
 * and a menu item click picks a format and a filter string before OnPrint is raised. The three
 * checkboxes share one handler that routes by sender to the matching event, and each event is
 * raised only when it has a subscriber.
 */
using System.Windows;
using System.Windows.Controls;

namespace PageCtrl
{
    /// <summary>
    /// UpdateControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UpdateControl()
        {
            InitializeComponent();
            // With a value of 3 this branch runs and restricts the control; with 4 the XAML
            // defaults are left as they are.
            if (GarvaLor.PublicMethods.g_nProductVersion <= 3)
            {
                // Goes through the VisibilityBorrowed setter, so this collapses
                // chk_isShowBorrowAmounts.
                VisibilityBorrowed = Visibility.Collapsed;
                btn_export.IsEnabled = false;
                btn_print.IsEnabled = false;
            }
        }
        #region 公共级别方法

        #region 对象实例化

        /// <summary>
        /// 输出打印--3DView
        /// </summary>
        public event pfnUpdateCheckEvent OnCheck3DView;

        /// <summary>
        /// 输出打印--更新开关
        /// </summary>
        public event pfnUpdateCheckEvent OnCheckAutoUpdate;

        /// <summary>
        /// 输出打印--借用次数
        /// </summary>
        public event pfnUpdateCheckEvent OnCheckBorrowed;

        /// <summary>
        /// 点击更新
        /// </summary>
        public event pfnUpdateButtonEvent OnUpdate;

        /// <summary>
        /// 输出打印
        /// </summary>
        public event pfnUpdateButtonEvent OnPrint;

        /// <summary>
        /// 导出
        /// </summary>
        public event pfnUpdateButtonEvent OnExport;

        #endregion

        #region  界面点击控件事件
        private void Btn_update_Click(object sender, RoutedEventArgs e)
        {
            // Returning here also skips NetHelper.SendMessage, so that call only happens when
            // OnUpdate has a subscriber.
            if (null == OnUpdate)
            {
                return;
            }

            // Runs before OnUpdate is raised, so its effects are in place before the subscriber
            // runs.
            GarvaLor.NetHelper.SendMessage();
            OnUpdate(GarvaLor.PublicMethods.ExportType.None, "");
        }

        /// <summary>
        /// 出现 4种到出格式选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_print_Click(object sender, RoutedEventArgs e)
        {
            // Opening the menu lets the user choose a format; the choice is resolved later from
            // the clicked item's Name.
            btn_print.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// 不同格式导出事件的分发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemExport_Click(object sender, RoutedEventArgs e)
        {
            if (null == OnPrint)
            {
                return;
            }
            GarvaLor.PublicMethods.ExportType ie = GarvaLor.PublicMethods.ExportType.None;
            // The switch keys on the item's Name, so renaming a menu item in XAML sends its clicks
            // to the default branch.
            string strFormat = (sender as MenuItem).Name;
            string exportOutPath = "";
            // Only three names are mapped; any other leaves ExportType.None and an empty string,
            // which are still passed to OnPrint. For example, mItem_ExportXml gives ExportType.XML
            // and "XML|*.xml".
            switch (strFormat)
            {
                case "mItem_ExportExcel":
                    ie = GarvaLor.PublicMethods.ExportType.Excel;
                    // The value is a label and a wildcard pattern joined by a bar, not a file
                    // path.
                    exportOutPath = "Excel|*.xls";
                    break;
                case "mItem_ExportXml":
                    ie = GarvaLor.PublicMethods.ExportType.XML;
                    exportOutPath = "XML|*.xml";
                    break;
                case "mItem_ExportText":
                    ie = GarvaLor.PublicMethods.ExportType.Text;
                    exportOutPath = "Text|*.txt";
                    break;
                default:
                    break;
            }
            OnPrint(ie, exportOutPath);
        }
        private void Btn_export_Click(object sender, RoutedEventArgs e)
        {
            if (null == OnExport)
            {
                return;
            }
            // Raised with the same arguments as OnUpdate, so a subscriber cannot tell a format
            // from them.
            OnExport(GarvaLor.PublicMethods.ExportType.None, "");
        }

        /// <summary>
        /// Shared by the three checkboxes, and it tells them apart by comparing references.
        /// </summary>
        private void Chk_Checked_CommonProcess(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (null == chk)
            {
                return;
            }
            // An indeterminate checkbox has a null IsChecked, and no event is raised for it.
            if (false == chk.IsChecked.HasValue)
            {
                return;
            }
            // bFlag holds the current state: true when checked, false when unchecked.
            bool bFlag = chk.IsChecked.Value;
            // A sender that is not one of the three named checkboxes falls through every branch
            // and raises nothing.
            if (sender == chk_isShow3DView)
            {
                if (null == OnCheck3DView)
                {
                    return;
                }
                OnCheck3DView(bFlag);
            }
            else if (sender == chk_isAutoUpdate)
            {
                if (null == OnCheckAutoUpdate)
                {
                    return;
                }
                OnCheckAutoUpdate(bFlag);
            }
            else if (sender == chk_isShowBorrowAmounts)
            {
                if (null == OnCheckBorrowed)
                {
                    return;
                }
                OnCheckBorrowed(bFlag);
            }
        }
        #endregion


        #endregion

        #region get set方法
        /// <summary>
        /// 获取或设置-"3DView"是否选中
        /// </summary>
        public bool Is3DView
        {
            get
            {
                // If the checkbox is indeterminate, IsChecked has no value and reading Value
                // throws InvalidOperationException; the same holds for the two getters below.
                return chk_isShow3DView.IsChecked.Value;
            }
            set
            {
                chk_isShow3DView.IsChecked = value;
            }
        }

        /// <summary>
        /// 获取或设置-"自动更新"是否选中
        /// </summary>
        public bool IsAutoUpdate
        {
            get
            {
                return chk_isAutoUpdate.IsChecked.Value;
            }
            set
            {
                chk_isAutoUpdate.IsChecked = value;
            }
        }

        /// <summary>
        /// 获取或设置-"借用"是否选中
        /// </summary>
        public bool IsBorrowed
        {
            get
            {
                return chk_isShowBorrowAmounts.IsChecked.Value;
            }
            set
            {
                chk_isShowBorrowAmounts.IsChecked = value;
            }
        }

        /// <summary>
        /// 获取或设置-"3DView"显示状态
        /// </summary>
        public Visibility Visibility3DView
        {
            set
            {
                chk_isShow3DView.Visibility = value;
            }
            get
            {
                return chk_isShow3DView.Visibility;
            }
        }

        /// <summary>
        /// 获取或设置-"自动更新"显示状态
        /// </summary>
        public Visibility VisibilityAutoUpdate
        {
            set
            {
                chk_isAutoUpdate.Visibility = value;
            }
            get
            {
                return chk_isAutoUpdate.Visibility;
            }
        }

        /// <summary>
        /// 获取或设置-"单次借用/借用点数"显示状态
        /// </summary>
        public Visibility VisibilityBorrowed
        {
            set
            {
                // A host can make the checkbox visible again after the constructor collapsed it.
                chk_isShowBorrowAmounts.Visibility = value;
            }
            get
            {
                return chk_isShowBorrowAmounts.Visibility;
            }
        }

        /// <summary>
        /// 获取或设置-"输出打印"显示状态
        /// </summary>
        public Visibility VisibilityPrint
        {
            set
            {
                btn_print.Visibility = value;
            }
            get
            {
                return btn_print.Visibility;
            }
        }

        /// <summary>
        /// 获取或设置-"导出"显示状态
        /// </summary>
        public Visibility VisibilityExport
        {
            set
            {
                // Only Visibility changes here, so export stays disabled after the constructor's
                // version check even when this shows the button; the same holds for print.
                btn_export.Visibility = value;
            }
            get
            {
                return btn_export.Visibility;
            }
        }
        #endregion

    }
}
