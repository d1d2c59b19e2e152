/*
 * Shows four editable grids backed by DataTables from DbHelper: a title table and an info table
 * for users, and the same pair for PCs. Each title table's rows are copied into a TitleInfor
 * object that is the DataContext of the matching info grid, holding five header strings with
 * change notifications. Edits follow a BeginningEdit then CellEditEnding pair that keeps the old
 * text in a field, writes committed changes through DbHelper.UpdateTable and raises
 * OnUserPCInforChanged; a successful title edit also reloads the titles so the headers follow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GarvaLor;

namespace PageCtrl
{
    public class TitleInfor : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when a handler is attached.
        /// </summary>
        protected virtual internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// These defaults stay in place until the title tables are read, and also when a title
        /// query returns no rows.
        /// </summary>
        public TitleInfor()
        {
            Title1 = "INFO1";
            Title2 = "INFO2";
            Title3 = "INFO3";
            Title4 = "INFO4";
            Title5 = "INFO5";
        }

        /// <summary>
        /// Each setter notifies even if the value is unchanged.
        /// </summary>
        public String Title1
        {
            get { return m_title1; }
            set { m_title1 = value; OnPropertyChanged("Title1"); }
        }

        public String Title2
        {
            get { return m_title2; }
            set { m_title2 = value; OnPropertyChanged("Title2"); }
        }

        public String Title3
        {
            get { return m_title3; }
            set { m_title3 = value; OnPropertyChanged("Title3"); }
        }

        public String Title4
        {
            get { return m_title4; }
            set { m_title4 = value; OnPropertyChanged("Title4"); }
        }

        public String Title5
        {
            get { return m_title5; }
            set { m_title5 = value; OnPropertyChanged("Title5"); }
        }

        private String m_title1;
        private String m_title2;
        private String m_title3;
        private String m_title4;
        private String m_title5;
    }

    /// <summary>
    /// 用户模块和PC模块的控件
    /// </summary>
    public partial class PageItem_UserPcInfo : PageControl, IPageBase
    {
        /// <summary>
        /// Raised after every committed and successfully saved title or info edit.
        /// </summary>
        public event UserPCInforChanged OnUserPCInforChanged;
        public PageItem_UserPcInfo(System.Windows.ResourceDictionary langDict, bool bIsViewer) : base(langDict)
        {
            InitializeComponent();

            m_langDic = langDict;

            // Both TitleInfor objects must exist before InitTitleTable, which writes the loaded
            // titles into them.
            m_userTitleInfor = new TitleInfor();
            m_pcTitleInfor = new TitleInfor();

            // Passing true binds the title grids to the loaded tables; later calls pass false and
            // only refresh headers.
            InitTitleTable(true);
            InitInformationTabel();

            dgrd_userInfo.DataContext = m_userTitleInfor;
            dgrd_pcInfo.DataContext = m_pcTitleInfor;

            // Viewer mode makes all four grids read-only.
            SetDataGridEditable(bIsViewer);
        }

        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, Color> proColorDic = null)
        {
 
        }

        public PageItemSettings PageSetting { get => null; set { } }
        
        #region private method
        /// <summary>
        /// Shared by both title grids: BeginningEdit stores the cell's text, and CellEditEnding
        /// compares against it.
        /// </summary>
        string m_szOldTitle = "";

        private void Title_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            m_szOldTitle = (e.Column.GetCellContent(e.Row) as TextBlock).Text;
        }
        
        private void Title_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dataRowFirst = (sender as DataGrid).SelectedItem as DataRowView;
            string szId = dataRowFirst.Row.ItemArray[0].ToString(); // ItemArray[0]是TID/InfoID

            var szNew = (e.EditingElement as TextBox).Text;
            // An empty title is refused and the old text put back; this check runs before the
            // cancel check.
            if (string.IsNullOrEmpty(szNew))
            {
                (e.EditingElement as TextBox).Text = m_szOldTitle;
                return;
            }

            if (m_szOldTitle == szNew)
            {
                // 新旧文本相同，则不更新
                return;
            }

            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }

            // The sender decides which table is written, so these handlers serve both the user and
            // the PC title grids.
            eUpdateType updateType = sender == dgrd_userTitle ? eUpdateType.UPDATE_USER_TITLE : eUpdateType.UPDATE_PC_TITLE;
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.UpdateTable(szId, szNew, updateType, ""))
            {
                MessageBox.Show(m_langDic["更新标题失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Titles are queried again so the info grid headers pick up the new name; false keeps
            // the title grids' current ItemsSource.
            InitTitleTable(false);
            OnUserPCInforChanged.Invoke();
        }

        private void InforTable_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            m_szOldInfor = (e.Column.GetCellContent(e.Row) as TextBlock).Text;
        }

        private void InforTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dataRowFirst = (sender as DataGrid).SelectedItem as DataRowView;
            // The column name comes from the column's position in the Columns collection: editing
            // the column at index 2 sends "INFO2".
            string szColumnHeader = "INFO" + (sender as DataGrid).Columns.IndexOf(e.Column);
            var szNew = (e.EditingElement as TextBox).Text;
            string szId = dataRowFirst.Row.ItemArray[0].ToString(); // ItemArray[0]是TID/InfoID

            // Unlike titles, an empty value is accepted here.
            if (szNew == m_szOldInfor)
            {
                // 新旧文本相同，则不更新
                return;
            };

            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }

            eUpdateType updateType = sender == dgrd_userInfo ? eUpdateType.UPDATE_USER_INFO : eUpdateType.UPDATE_PC_INFO;
            // The argument order differs from the title update: column name first, and the row id
            // last.
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.UpdateTable(szColumnHeader, szNew, updateType, szId))
            {
                MessageBox.Show(m_langDic["更新信息失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            OnUserPCInforChanged.Invoke();
        }

        private void InitTitleTable(bool bSetItemSource)
        {
            System.Data.DataTable dataTableUser;
            // A failed query shows a message and returns at once, so a failed user title query
            // also skips the PC titles and every header refresh.
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.QueryDataByQueryType(out dataTableUser,
                ENUM_QueryType.QueryCustomUserTitle, ProductOem.kInvalid, "", "", ""))
            {
                MessageBox.Show(m_langDic["查询用户标题失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            System.Data.DataTable dataTablePC;
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.QueryDataByQueryType(out dataTablePC,
                ENUM_QueryType.QueryCustomPcTitle, ProductOem.kInvalid, "", "", ""))
            {
                MessageBox.Show(m_langDic["查询PC标题失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Only the first call binds the title grids; later calls just refresh headers from the
            // fresh query.
            if (bSetItemSource)
            {
                dgrd_userTitle.ItemsSource = dataTableUser.DefaultView;
                dgrd_pcTitle.ItemsSource = dataTablePC.DefaultView;
            }

            RefreshInformationTablesTitle(dataTableUser, m_userTitleInfor);
            RefreshInformationTablesTitle(dataTablePC, m_pcTitleInfor);
        }

        private void InitInformationTabel()
        {
            System.Data.DataTable dt;
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.QueryDataByQueryType(out dt,
                ENUM_QueryType.QueryUserInfo, ProductOem.kInvalid, "", "", ""))
            {
                MessageBox.Show(m_langDic["查询用户信息失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // 更新User Info
            dgrd_userInfo.ItemsSource = dt.DefaultView;

            // dt is reused; if the PC query fails, the user grid stays bound to the earlier
            // result.
            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.QueryDataByQueryType(out dt,
                ENUM_QueryType.QueryPCInfo, ProductOem.kInvalid, "", "", ""))
            {
                MessageBox.Show(m_langDic["查询PC信息失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // 更新PC Info
            dgrd_pcInfo.ItemsSource = dt.DefaultView;
        }

        /// <summary>
        /// Copies field 1 of row i into the i-th public property of titleTarget, so rows
        /// ("1","Name") and ("2","Dept") set Title1 to Name and Title2 to Dept. It relies on
        /// GetProperties listing Title1 to Title5 in order, and it needs at least five rows, since
        /// Rows[i] is read for every property.
        /// </summary>
        private void RefreshInformationTablesTitle(DataTable dtTitle, TitleInfor titleTarget)
        {
            if (dtTitle == null || dtTitle.Rows.Count == 0)
            {
                return;
            }

            if (titleTarget == null)
            {
                titleTarget = new TitleInfor();
            }

            var propertyInforArray = titleTarget.GetType().GetProperties();
            for (int i = 0; i < propertyInforArray.Count(); ++i)
            {
                // 更新标题名称
                propertyInforArray[i].SetValue(titleTarget, dtTitle.Rows[i][1].ToString(), null);
            }
        }

        private void SetDataGridEditable(bool isViewer)
        {
            dgrd_userTitle.IsReadOnly = isViewer;
            dgrd_pcTitle.IsReadOnly = isViewer;
            dgrd_userInfo.IsReadOnly = isViewer;
            dgrd_pcInfo.IsReadOnly = isViewer;
        }
        #endregion
        /// <summary>
        /// Holds the pre-edit text for both info grids between their BeginningEdit and
        /// CellEditEnding.
        /// </summary>
        string m_szOldInfor = "";
        /// <summary>
        /// Header holders for the user and PC info grids, filled by InitTitleTable.
        /// </summary>
        private TitleInfor m_userTitleInfor;
        private TitleInfor m_pcTitleInfor;
        private System.Windows.ResourceDictionary m_langDic;

    }
}
