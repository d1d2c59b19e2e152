/*
 * Declares enumerations shared across the application: the seven report pages, the kind of
 * database object, and four table update kinds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Charts;

namespace GarvaLor
{
    // <summary>
    /// 项目页面枚举
    /// </summary>
    [Serializable]
    public enum ProjectPage
    {
        /// <summary>
        /// Explicit values 0 to 6 fix each page's number, and ApplicationSettings creates one
        /// settings object per member.
        /// </summary>
        CurrentUsage = 0,               // 当前使用状况
        UsageTrend = 1,                 // 使用趋势
        EfficencyAnalysis = 2,          // 使用效率分析
        UsedTimeAnalysis = 3,           // 使用时间分析
        UserUsageStatus = 4,            // 用户使用状况
        UsageSummary = 5,               // 使用状况简表
        Uniform = 6                     // 生成统一报表
    }

    // <summary>
    // Database TableType
    // </summary>
    internal enum TableType
    {
        Table,
        View
    }

    public enum eUpdateType
    {
        /// <summary>
        /// Values 0 to 3 are set explicitly, so reordering the members does not change their
        /// numbers.
        /// </summary>
        UpdateUserTitleTable = 0,
        UpdatePcTitleTable = 1,
        UpdateUserInfoTable = 2,
        UpdatePcInfoTable = 3,
    }
}
