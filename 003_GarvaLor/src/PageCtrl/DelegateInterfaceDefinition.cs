using System.Collections.Generic;
using System.Windows.Controls;

namespace PageCtrl
{
    /// <summary>
    /// 用户PC信息更改回调事件声明
    /// </summary>
    public delegate void UserPCInforChanged();

    /// <summary>
    /// Views页面切换委托
    /// </summary>
    /// <param name="iTabIndex"></param>
    public delegate void MenuSwitch(int iTabIndex);
    /// <summary>
    /// 页面接口定义
    /// </summary>
    public interface IPageBase
    {
        /// <summary>
        /// 页面设置
        /// </summary>
        PageItemSettings PageSetting { get; set; }

        /// <summary>
        /// 菜单切换时，页面需要完成的工作
        /// </summary>
        /// <param name="uniformSettings"></param>
        /// <param name="proColorDic"></param>
        void UpdateOnMenuCheck(PageItemSettings uniformSettings, Dictionary<string, System.Drawing.Color> proColorDic = null);
    }

    /// <summary>
    /// 页面中选择用户、PC信息的控件接口定义
    /// </summary>
    public interface IUpdateControlBase
    {
        /// <summary>
        /// 初始化控件
        /// </summary>
        void InitializeUpdateControl();
    }

    /// <summary>
    /// eumnumner value define show unit
    /// </summary>
    public enum eShowUnit
    {
        /// <summary>
        /// xShowUnit-月
        /// </summary>
        Month = 0,
        /// <summary>
        /// xShowUnit-天
        /// </summary>
        Day = 1,
        /// <summary>
        /// xShowUnit-小时
        /// </summary>
        Hour = 2,
    }
    /// <summary>
    /// pfnUpdateButtonEvent
    /// </summary>
    public delegate void pfnUpdateButtonEvent(GarvaLor.PublicMethods.ExportType exportType = GarvaLor.PublicMethods.ExportType.None, string szFileFilter = "");
    /// <summary>
    /// pfnUpdateCheckEvent
    /// </summary>
    public delegate void pfnUpdateCheckEvent(bool bChecked); 
}
