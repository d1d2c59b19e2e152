/*
 * Runs a licence monitor window: a column of menu items switches tabs, and the tabs fill DataGrids
 * and a chart from DbHelper queries. At construction, InitializeMenu builds the menu items, a
 * 30-second refresh timer and the saved check box states, then picks the opening tab from the
 * licence table; UpdateUsingStatusData then fills both usage grids and the chart. FillDataGridData
 * is the one place that binds query results to grids, merging usage counts or elapsed times into
 * the product rows. Edits to the product grid pass from BeginningEdit, which records the old text
 * and the column, to CellEditEnding, which writes changed values back. On close the two check box
 * states are saved to the config XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

using GarvaLor;
using GarvaLor.MyControls;
using CommonHelper = GarvaLor;

namespace BelreRa
{
    /// <summary>
    /// Interaction logic for GLMClient.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string m_strGetDataFailed = "Query data failed";
        private const string m_strMenuNotFound = "Menu not found, please contact your dealer!";
        private const string m_strUpdateProBaseInfoFailed = "Update product maximum node failed.";
        private const string m_szSaveConfigFailed = "Save config XML file failed";
        
        /// <summary>
        /// Holds only the last menu item built in InitializeMenu; each item's click reaches
        /// M_menu_SendMenuIndex through its own SendMenuIndex subscription.
        /// </summary>
        private iMenu m_menu;
        /// <summary>
        /// Loaded from App.env.ConfigFile in InitializeMenu and written back in Window_Closing.
        /// </summary>
        private Settings m_setting;
        /// <summary>
        /// Built in InitializeMenu with a 30-second interval; it is started only by the auto-update
        /// box's Checked handler and stopped by its Unchecked handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timer = null;

        /// <summary>
        /// cell edit old value
        /// </summary>
        private string m_strOldValue = "";

        /// <summary>
        /// datagrid edit column index
        /// </summary>
        private int m_iColumnIndex = -1;

        /// <summary>
        /// MainWindow constructor
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // InitializeMenu must run first, since it loads m_setting and sets the 3D check box
            // that UpdateUsingStatusData reads.
            InitializeMenu();
            UpdateUsingStatusData();
            this.Title = App.env.OemFullName + " License Monitor";
        }

        /// <summary>
        /// Each tick refreshes both usage grids and the chart, the same work as the Update button.
        /// </summary>
        private void M_timer_Tick(object sender, EventArgs e)
        {
            UpdateUsingStatusData();
        }

        /// <summary>
        /// Shared by both check boxes: the auto-update box starts the timer, and any other sender
        /// re-reads the 3D box and redraws the chart.
        /// </summary>
        private void Chk_Checked_CommonProcess(object sender, RoutedEventArgs e)
        {
            if (sender == this.chk_tab0_isAutoUpdate)
                this.m_timer.Start();
            else
            {
                this.sl_charts.Set3DShow(this.chk_tab0_isShow3DView.IsChecked.Value);
                this.sl_charts.UpdateView();
            }              
        }

        /// <summary>
        /// Mirrors the Checked handler: the auto-update box stops the timer, and the 3D box redraws
        /// the chart from its current state.
        /// </summary>
        private void Chk_Unchecked_CommonProcess(object sender, RoutedEventArgs e)
        {
            if (sender == this.chk_tab0_isAutoUpdate)
            {
                this.m_timer.Stop();
            }
            else
            {
                this.sl_charts.Set3DShow(this.chk_tab0_isShow3DView.IsChecked.Value);
                this.sl_charts.UpdateView();
            }
        }
       
        private void Tab_usingDetailContainer_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from child selectors such as the DataGrids, so only
            // changes raised by the tab control itself go on.
            if (e.Source == tab_usingDetailContainer)
            {
                // BeginInvoke queues the fill on the dispatcher, so it runs after this selection
                // change has been handled rather than inside it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (tab_usingDetailContainer.SelectedIndex == 1) //time analysis
                            FillDataGridData(ENUM_QueryType.ProUsingDetails, this.grd_usingStatusDetails);
                    }));
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The check box states are copied into m_setting before serializing, so InitializeMenu
            // restores them on the next start.
            this.m_setting.IsAutoUpdate = this.chk_tab0_isAutoUpdate.IsChecked.Value;
            this.m_setting.BIsShow3DView = this.chk_tab0_isShow3DView.IsChecked.Value;

            // A failed save is only logged; the window still closes.
            if (!CommonHelper.XmlHelper.Object2Xml(App.env.ConfigFile, this.m_setting))
                CommonHelper.LogHelper.WriteLog(m_szSaveConfigFailed, "");
        }

        private void Btn_tab0_update_Click(object sender, RoutedEventArgs e)
        {
            UpdateUsingStatusData();
        }

        private void Btn_tab0_print_Click(object sender, RoutedEventArgs e)
        {
            // Prints the Current Usage tab as it is shown.
            System.Windows.Controls.PrintDialog dlg = new System.Windows.Controls.PrintDialog();
            if (dlg.ShowDialog() == true)
                dlg.PrintVisual((Visual)this.tab_content.SelectedContent, "Current Usage");
        }

        private void Grd_productInfo_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            // Only the Maximum and Comment columns are editable; an edit on any other column is
            // cancelled here.
            if (e.Column.Header.ToString() != "Maximum" &&
                e.Column.Header.ToString() != "Comment")
                e.Cancel = true;

            // The cell's text before editing is kept so CellEditEnding can compare against it or
            // put it back.
            m_strOldValue = ((System.Windows.Controls.TextBlock)
                e.Column.GetCellContent(e.Row)).Text;

            // DisplayIndex follows the column's on-screen position; CellEditEnding uses it both
            // for the digit check and as the column passed to UpdateProductLicences.
            m_iColumnIndex = e.Column.DisplayIndex;
        }

        private void Grd_productInfo_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // An edit cancelled with Escape keeps the old value and writes nothing.
            if (e.EditAction == System.Windows.Controls.DataGridEditAction.Cancel)
                return;

            // The first item of the selected row is the key passed as the first argument of
            // UpdateProductLicences.
            System.Data.DataRowView dr = this.grd_productInfo.SelectedItem as System.Data.DataRowView;
            string str = dr.Row.ItemArray[0].ToString();
            string strModifiedValue = ((System.Windows.Controls.TextBox)e.EditingElement).Text;

            // The pattern accepts digits only, and also the empty string: "25" and "" pass, while
            // "2a" or "-1" do not.
            System.Text.RegularExpressions.Regex regular = new System.Text.RegularExpressions.Regex("^[0-9]*$");
            // Only the column at display index 1 is checked; on a mismatch the editor text is set
            // back to the old value and nothing is written.
            if (m_iColumnIndex == 1)
                if (!regular.IsMatch(strModifiedValue))
                {
                    ((System.Windows.Controls.TextBox)e.EditingElement).Text = m_strOldValue;
                    return;
                }

            // Nothing is written when the text is unchanged; a failed write shows an error box.
            if (strModifiedValue != m_strOldValue)
            {
                CommonHelper.ErrorStatus status = CommonHelper.DbHelper.UpdateProductLicences(str, strModifiedValue, m_iColumnIndex);
                if (status != CommonHelper.ErrorStatus.eOk)
                    MessageBox.Show(m_strUpdateProBaseInfoFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void M_menu_SendMenuIndex(int iTabIndex)
        {
            // The index must be a valid tab position; for example, with seven tabs, indexes 0 to 6
            // pass.
            if ((this.tab_content.Items.Count - 1) >= iTabIndex)
            {
                this.tab_content.SelectedIndex = iTabIndex;
                // Index 0 reloads the product licence grid for the current OEM, index 1 refreshes
                // the usage grids and chart, and 2 to 6 only show a message; any larger valid
                // index just selects its tab.
                switch (iTabIndex)
                {
                    case 0:
                        {
                            FillDataGridData(ENUM_QueryType.ProLiceces, this.grd_productInfo, App.env.Oem);
                            break;
                        }
                    case 1:
                        {
                            UpdateUsingStatusData();
                            break;
                        }
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        MessageBox.Show("Not supported in current version");
                        break;

                }
            }
            else
                MessageBox.Show(m_strMenuNotFound, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        
        /// <summary>
        /// initial menu page
        /// </summary>
        private void InitializeMenu()
        {     
            // Keys are the menu captions and values the resource names of their icons.
            Dictionary<string, string> dicMenuInfo = GetMenuConent();
            List<string> listMenuContent = new List<string>(dicMenuInfo.Keys);
            // Each item gets its loop position i as the index it later reports to
            // M_menu_SendMenuIndex, which uses it as the tab index.
            for (int i = 0; i < dicMenuInfo.Keys.Count; i++)
            {
                string strMenuKey = dicMenuInfo[listMenuContent[i]];
                // The resource bitmap is saved as PNG into a memory stream, which
                // ImageSourceConverter turns into a WPF ImageSource for the menu item.
                Bitmap bmp = Properties.Resources.ResourceManager.GetObject(strMenuKey) as Bitmap;
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
                ImageSource imageSource = (ImageSource)imageSourceConverter.ConvertFrom(ms);

                m_menu = new iMenu(listMenuContent[i], i, imageSource);
                m_menu.SendMenuIndex += new MenuSwitch(M_menu_SendMenuIndex);
                m_menu.Margin = new Thickness(5.0d);
                this.skp_menuContainer.Children.Add(m_menu);

            }
            // The timer is built before the check boxes take their saved state, since
            // Chk_Checked_CommonProcess calls m_timer.Start when the auto-update box becomes
            // checked.
            m_timer = new System.Windows.Threading.DispatcherTimer();
            m_timer.Interval = new TimeSpan(0, 0, 30);
            m_timer.Tick += new EventHandler(M_timer_Tick);

            this.m_setting = CommonHelper.PublicMethods.GetConfigObject<Settings>(App.env.ConfigFile);
            this.chk_tab0_isAutoUpdate.IsChecked = this.m_setting.IsAutoUpdate;
            this.chk_tab0_isShow3DView.IsChecked = this.m_setting.BIsShow3DView;

            System.Data.DataTable dt;
            // The licence table for the current OEM decides the opening tab; if the query fails,
            // an error shows and tab 0 opens without the product grid being filled.
            CommonHelper.ErrorStatus status = CommonHelper.DbHelper.QueryDataByQueryType
                (out dt, ENUM_QueryType.ProLiceces, App.env.Oem);
            if (status != CommonHelper.ErrorStatus.eOk)
            {
                MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.tab_content.SelectedIndex = 0;
                return;
            }

            // Any row whose second column is not "0" opens tab 1 without filling the product grid;
            // for example, rows "0", "0", "5" open tab 1. Only when every row is "0", or there are
            // no rows, does tab 0 open with the licence list.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i][1].ToString() != "0")
                {
                    this.tab_content.SelectedIndex = 1;
                    return;
                }
            }
            this.tab_content.SelectedIndex = 0;
            this.FillDataGridData(ENUM_QueryType.ProLiceces, this.grd_productInfo, App.env.Oem);
        }

        /// <summary>
        /// fill DataGrid data by query type
        /// </summary>
        private void FillDataGridData(ENUM_QueryType eQueryType, System.Windows.Controls.DataGrid dg,
            CommonHelper.ProductOem eGp = CommonHelper.ProductOem.kInvalid)
        {
            // Only eInvalidData (a failed query) stops a fill; any other status still binds the result.
            System.Data.DataTable dt = new System.Data.DataTable();
            CommonHelper.ErrorStatus status = CommonHelper.ErrorStatus.eOk;
            // Each branch binds a different query result to dg; any other query type leaves dg
            // unchanged.
            if (eQueryType == ENUM_QueryType.ProLiceces)
            {
                status = CommonHelper.DbHelper.QueryDataByQueryType
                (out dt, eQueryType, eGp);
                if (status == CommonHelper.ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                dg.ItemsSource = dt.DefaultView;
            }
            else if (eQueryType == ENUM_QueryType.ProUsingStatus)
            {
                System.Data.DataTable dtProductInfo, dtUsingStatus;
                // The product rows come from the ProLicenceNotZero query with no OEM filter, and
                // the usage counts are merged into them below.
                status = CommonHelper.DbHelper.QueryDataByQueryType
                        (out dtProductInfo, ENUM_QueryType.ProLicenceNotZero, CommonHelper.ProductOem.kInvalid);
                if (status == CommonHelper.ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                status = CommonHelper.DbHelper.QueryDataByQueryType
                        (out dtUsingStatus, ENUM_QueryType.ProUsingStatus, CommonHelper.ProductOem.kInvalid);
                // If the usage overview query fails, a product count is tried; a count of zero
                // shows the product list with no usage merged, any other count reports the failure.
                if (status == CommonHelper.ErrorStatus.eInvalidData)
                {
                    status = CommonHelper.DbHelper.QueryDataByQueryType
                            (out dtUsingStatus, ENUM_QueryType.QueryLM_LOGDataCount, CommonHelper.ProductOem.kInvalid);
                    if (status == CommonHelper.ErrorStatus.eInvalidData)
                    {
                        MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // The first cell of the count result is read as an integer.
                    if (Convert.ToInt32(dtUsingStatus.Rows[0][0]) == 0)
                    {
                        dg.ItemsSource = dtProductInfo.DefaultView;
                        return;
                    }
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // For each usage row, every product row with the same first column gets its second
                // column overwritten by the usage value; for example, usage row ("A", 3) turns
                // product row ("A", 10) into ("A", "3"), while products with no usage row keep
                // their own value.
                for (int i = 0; i < dtUsingStatus.Rows.Count; i++)
                {
                    for (int j = 0; j < dtProductInfo.Rows.Count; j++)
                    {
                        if (dtUsingStatus.Rows[i][0].ToString() == dtProductInfo.Rows[j][0].ToString())
                            dtProductInfo.Rows[j][1] = dtUsingStatus.Rows[i][1].ToString();
                    }
                }
                dg.ItemsSource = dtProductInfo.DefaultView;
            }
            else if (eQueryType == ENUM_QueryType.ProUsingDetails)
            {
                System.Data.DataTable dtChildDateTime, dtProductInfo;
                status = CommonHelper.DbHelper.QueryDataByQueryType
                        (out dtProductInfo, ENUM_QueryType.ProUsingDetails, CommonHelper.ProductOem.kInvalid);
                if (status == CommonHelper.ErrorStatus.eInvalidData)
                {
                    MessageBox.Show(m_strGetDataFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Each product row's first two columns feed a QueryLastLogtime query; a row with a
                // failed or empty result is left as it is.
                for (int i = 0; i < dtProductInfo.Rows.Count; i++)
                {
                    string strid = dtProductInfo.Rows[i][0].ToString();
                    string strProductName = dtProductInfo.Rows[i][1].ToString();

                    status = CommonHelper.DbHelper.QueryDataByQueryType
                        (out dtChildDateTime, ENUM_QueryType.QueryLastLogtime, CommonHelper.ProductOem.kInvalid, strid, strProductName);
                    if (status == CommonHelper.ErrorStatus.eInvalidData || dtChildDateTime.Rows.Count == 0)
                        continue;

                    DateTime compare;
                    // Column 3 gets the raw time text and column 4 the time elapsed since then,
                    // built from the whole days, hours and minutes of the difference.
                    if (DateTime.TryParse(dtChildDateTime.Rows[0][0].ToString(), out compare))
                    {
                        TimeSpan ts = DateTime.Now - compare;
                        // Days appear only when positive; hours appear when positive, or as "0
                        // hours " when days are shown; a minute count of zero shows as 1. For
                        // example, 2 days 0 hours 5 minutes gives "2 days 0 hours 5 minutes", 3
                        // hours 0 minutes gives "3 hours 1 minutes", and 40 seconds gives "1
                        // minutes".
                        string srt_day = ts.Days > 0 ? ts.Days.ToString() + " days " : "";
                        string str_hour = ts.Hours > 0 ? ts.Hours.ToString() + " hours " : string.IsNullOrEmpty(srt_day) ? "" : "0 hours ";
                        string srt_minute = (ts.Minutes > 0 ? ts.Minutes.ToString() : "1") + " minutes";

                        dtProductInfo.Rows[i][3] = dtChildDateTime.Rows[0][0].ToString();
                        dtProductInfo.Rows[i][4] = srt_day + str_hour + srt_minute;
                    }
                    else
                    {
                        // A row with an unparsable start time gets no elapsed time; the loop
                        // goes on with the next product.
                        continue;
                    }
                }
                dg.ItemsSource = dtProductInfo.DefaultView;
            }
        }

        private void UpdateUsingStatusData()
        {
            FillDataGridData(ENUM_QueryType.ProUsingStatus, this.grd_usingStatusOverview);
            FillDataGridData(ENUM_QueryType.ProUsingDetails, this.grd_usingStatusDetails);

            // The 3D flag is applied before SetData, so the chart draws in the mode the check box
            // shows.
            this.sl_charts.Set3DShow(this.chk_tab0_isShow3DView.IsChecked.Value);
            int iMaxValue = 0;
            Dictionary<string, List<Charts.CLineData>> dicData;
            // Chart data is keyed by an ID; the largest licence value that SelectProductLicences
            // returns across the IDs becomes the chart's upper bound, for example 5, 12 and 8 give
            // 12.
            CommonHelper.DbHelper.GetStepChartsData(App.env.Oem, out dicData);
            CommonHelper.ErrorStatus status;
            int iNode = 0;
            foreach(KeyValuePair<string, List<Charts.CLineData>> kvp in dicData)
            {
                string strID = kvp.Key;
                status = CommonHelper.DbHelper.SelectProductLicences(strID, out iNode);
                // A failed lookup shows the status name and leaves that ID out of the maximum;
                // with no data, or with every lookup failing, the bound stays 0.
                if (status != CommonHelper.ErrorStatus.eOk)
                {
                    MessageBox.Show(status.ToString());
                    continue;
                }
                if (iNode > iMaxValue)
                    iMaxValue = iNode;
            } 

            this.sl_charts.SetData(dicData, iMaxValue);
        }

        /// <summary>
        /// menu caption and its icon resource key
        /// </summary>
        private Dictionary<string, string> GetMenuConent()
        {
            // Captions are the keys, so each must be unique; Add throws on a repeated caption.
            Dictionary<string, string> dicMenu = new Dictionary<string, string>();
            dicMenu.Add("Basic Setting", "settings_32px");
            dicMenu.Add("Current Usage", "info_32px");
            dicMenu.Add("Assigned Analysis", "count_32px");
            dicMenu.Add("Usage Analysis", "rate_32px");
            dicMenu.Add("Used Time Analysis", "time_32px");
            dicMenu.Add("User Information", "user_32px");
            dicMenu.Add("Register", "reg_32px");
            return dicMenu;
        }
    }
}
