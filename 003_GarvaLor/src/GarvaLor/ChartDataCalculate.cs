/*
 * Holds the settings a chart page is built from and applies the filter's user and PC restrictions
 * to a usage timeline. A ChartFilter starts with defaults chosen by its ProjectPage and is then
 * adjusted through its properties. FilterTimeline either discards a timeline by nulling the
 * caller's reference or masks it with a merge line through Timeline.MergeBy. TimeFrameOfDay
 * carries a daily window whose TimeSpan values are written to XML as tick counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.SQLite;

using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace GarvaLor
{
    [Serializable]
    public class ChartFilter
    {
        /// <summary>
        /// Every nullable setting starts as null, so a filter built without a page selects no
        /// units, method, stat items or products. Week holds seven false entries, and IsAllDay is
        /// on.
        /// </summary>
        public ChartFilter()
        {
            StatUnits = null;
            StatMethod = null;
            StatItemFlags = null;

            SpecifiedProduct = null;
            EndTime = new DateTime();
            StartTime = new DateTime();


            IsAllDay = true;
            SpecifiedTimeFrame = null;


            IsSpecifiedWeek = false;
            Week = new bool[7];

            IsSpecifiedPCinfo = false;
            SpecifiedPCinfoType = String.Empty;
            SpecifiedPCinfoValue = String.Empty;

            IsSpecifiedUserinfo=false;
            SpecifiedUserinfoType=String.Empty;
            SpecifiedUserinfoValue=String.Empty;

        }

        /// <summary>
        /// 初始化Filter
        /// </summary>
        /// <param name="style"></param>
        public ChartFilter(ProjectPage style)
            : this()
        {
            // Only UsageTrend gets units and method defaults (per day, max). Four pages select the
            // 使用数 item, and only UserUsageStatus starts with an empty product list. UsageSummary
            // and Uniform keep the nulls from the parameterless constructor.
            Style = style;
            switch (style)
            {
                case ProjectPage.UsageTrend:
                    StatUnits = eTimeUnits.Day;
                    StatMethod = eStatMethod.Max;
                    StatItemFlags = (int)eStatItem.使用数;
                    break;
                case ProjectPage.EfficencyAnalysis:
                    StatItemFlags = (int)eStatItem.使用数;
                    break;
                case ProjectPage.UsedTimeAnalysis:
                    StatItemFlags = (int)eStatItem.使用数;
                    break;
                case ProjectPage.UserUsageStatus:
                    StatItemFlags = (int)eStatItem.使用数;
                    SpecifiedProduct = new List<KeyValuePair<String,Boolean>>();
                    break;
                case ProjectPage.UsageSummary:

                    break;
                case ProjectPage.Uniform:

                    break;
                default:
                    break;

            }


            // The default range runs from midnight on the first of the current month up to the
            // current local time.
            EndTime = DateTime.Now;
            StartTime = new DateTime(EndTime.Year,EndTime.Month,1,0,0,0);


            //for Default
            SpecifiedTimeFrame = new TimeFrameOfDay();
            // This 9:00–17:00 window is stored even though IsAllDay stays true from the
            // parameterless constructor.
            SpecifiedTimeFrame.StartTime = new TimeSpan(9, 0, 0);
            SpecifiedTimeFrame.EndTime = new TimeSpan(17, 0, 0);
        }

        /// <summary>
        /// The ref parameter carries the outcome back to the caller. While a restriction is on, a
        /// timeline whose UserId or PcId is missing from the matching ID list of fs comes back as
        /// null, and so does any timeline when that list is null. The user check runs first, and
        /// the first failure returns. A surviving timeline is merged in place with mergeLine.
        /// </summary>
        internal void FilterTimeline(ref Timeline timeline,Timeline mergeLine,FilterStruct fs)
        {
            if (IsSpecifiedUserinfo)
            { 
                if(fs.UserIDs != null)
                {
                    if(!fs.UserIDs.Contains(timeline.UserId))
                    { 
                        //不在这个程序集
                        timeline=null;
                        return;
                    }
                }
                else
                {
                    timeline=null;
                    return;
                }
            }
            if (IsSpecifiedPCinfo)
            {
                if (fs.PcIDs != null)
                {
                    if (!fs.PcIDs.Contains(timeline.PcId))
                    {
                        //不在这个程序集
                        timeline = null;
                        return;
                    }
                }
                else
                {
                    timeline = null;
                    return;
                }
            }
            timeline.MergeBy(mergeLine);
        }

        //索引
        [Serializable]
        public enum eTimeUnits
        {
            Month=0,Day,Hour
        }

        //状态
        [Serializable]
        public enum eStatMethod
        {
            Max=0,Avg
        }

        //筛选条件
        [Serializable]
        [Flags]//枚举的按位与
        public enum eStatItem
        {
            /// <summary>
            /// Each value is a distinct bit, so several items fit into StatItemFlags as one int;
            /// for example, 使用数 | 拒绝数 gives 5.
            /// </summary>
            使用数=1, 借用数=2, 拒绝数=4
        }

        public eTimeUnits? StatUnits { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Nullable<eStatMethod> StatMethod { get; set; }
        public Nullable<int> StatItemFlags { get; set; }


        #region 时间段
        //启用
        public bool IsAllDay { get; set; }

        //具体时间段
        public TimeFrameOfDay SpecifiedTimeFrame { get; set; }
        #endregion

        #region 一周中的那几天
        //启用
        public bool IsSpecifiedWeek { get; set; }

        //具体的一周的 
        public bool[] Week { get; set; }
        #endregion

        #region 用户信息
        //启用
        public bool IsSpecifiedUserinfo { get; set; }
        //类型 ID，姓名
        public String SpecifiedUserinfoType { get; set; }
        //具体的用户信息
        public String SpecifiedUserinfoValue { get; set; }
        #endregion

        #region PC信息
        //启用
        public bool IsSpecifiedPCinfo { get; set; }
        //类型 ID，计算机名
        public String SpecifiedPCinfoType { get; set; }
        //具体的PC信息
        public String SpecifiedPCinfoValue { get; set; }
        #endregion

        #region Product信息
        //具体的Product信息
        public List<KeyValuePair<String,Boolean>> SpecifiedProduct { get; set; }
        #endregion

        //返回的ProjectWindow的类别
        public ProjectPage Style { get; set; }
    }

    /// <summary>
    /// 只精确到分钟
    /// </summary>
    [Serializable]
    public class TimeFrameOfDay
    {
        public TimeFrameOfDay(TimeSpan startTime, TimeSpan endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }
        public TimeFrameOfDay()
        {
            StartTime = new TimeSpan();
            StartTime = new TimeSpan();
        }
        /// <summary>
        /// Both TimeSpan properties are hidden from XmlSerializer and round-trip through the
        /// tick-count properties below, which keep the StartTime and EndTime element names.
        /// </summary>
        [XmlIgnore]
        public TimeSpan StartTime { get; set; }
        [XmlIgnore]
        public TimeSpan EndTime { get; set; }

        [XmlElement("StartTime")]
        public long StartTimeTicks
        {
            get
            {
                return StartTime.Ticks;
            }
            set
            {
                // Rebuilding from ticks restores the exact value, finer than the minute precision
                // the class comment states.
                StartTime = new TimeSpan(value);
            }
        }
        [XmlElement("EndTime")]
        public long EndTimeTicks
        {
            get
            {
                return EndTime.Ticks;
            }
            set
            {
                EndTime = new TimeSpan(value);
            }
        }
    }
}
