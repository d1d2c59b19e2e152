/* PageItem_BasicSetting */

using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using GarvaLor;

namespace PageCtrl
{
    /// <summary>
    /// 基础设置控件
    /// </summary>
    public partial class PageItem_BasicSetting : PageControl, IPageBase
    {
        private System.Windows.ResourceDictionary m_langDic;
        private const string m_strUpdateProBaseInfoFailed = "Update product maximum node failed.";

        private ProductOem m_oem;
        /// <summary>
        /// Passing bIsViewer as true makes the product grid read-only, so no cell edits start and
        /// the edit handlers below do not run.
        /// </summary>
        public PageItem_BasicSetting(ProductOem oem, System.Windows.ResourceDictionary langDict, bool bIsViewer) : base(langDict)
        {
            InitializeComponent();

            m_oem = oem;
            grd_productInfo.IsReadOnly = bIsViewer;
            m_langDic = langDict;
        }

        public void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, Color> proColorDic = null)
        {
            // 更新产品信息列表
            DataFactory.FillDataGridData(ENUM_QueryType.ProLiceces, grd_productInfo, m_oem);
        }

        /// <summary>
        /// This page keeps no settings: the getter returns null and assigned values are discarded.
        /// </summary>
        public PageItemSettings PageSetting { get => null; set { } }

        #region private method
        /// <summary>
        /// These two fields carry state from BeginningEdit to CellEditEnding of the same cell edit.
        /// </summary>
        private string m_strOldValue = "";
        private int m_iColumnIndex = -1;
        private void Grd_productInfo_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The old text is read from the cell's TextBlock before editing swaps it for a
            // TextBox.
            m_strOldValue = (e.Column.GetCellContent(e.Row) as TextBlock).Text;
            // DisplayIndex is the column's on-screen position, and it is what
            // UpdateProductLicences receives as the column number.
            m_iColumnIndex = e.Column.DisplayIndex;
        }

        private void Grd_productInfo_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dataRowFirst = grd_productInfo.SelectedItem as DataRowView;
            // The product key is taken from the first field of the selected row.
            var m_szProduct = dataRowFirst.Row.ItemArray[0].ToString();

            var szNew = (e.EditingElement as TextBox).Text;
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[0-9]*$");
            // Only column 1 is limited to digits; "42" passes, "4a" reverts to the old text, and
            // because the pattern uses * an empty entry also passes.
            if (m_iColumnIndex == 1 && !reg.IsMatch(szNew)) 
            {
                (e.EditingElement as TextBox).Text = m_strOldValue;
                return;
            }

            if (szNew == m_strOldValue)
            {
                // 新旧文本相同，则不更新
                return;
            }

            // Cancelled edits stop here, after the digit check and the no-change check have
            // already run.
            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }

            if (LibPowerPro_License_ErrorCode.kOK != DbHelper.UpdateProductLicences(m_szProduct, szNew, m_iColumnIndex))
            {
                MessageBox.Show(m_langDic["更新授权节点最大数量失败！"].ToString(), m_langDic["提示"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }
        #endregion
    }
}
