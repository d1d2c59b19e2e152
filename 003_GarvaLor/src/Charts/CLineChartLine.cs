/*
 * Data types for one chart line: time-stamped counts, a name, a colour and an on/off flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing;

namespace Charts
{
    public struct CLineData
    {
        /// <summary>
        /// DateTime throws ArgumentOutOfRangeException for impossible parts, such as month 13.
        /// </summary>
        public CLineData(int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, int nCount)
        {
            m_time = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
            m_nCount = nCount;
        }

        public CLineData(DateTime time, int nCount)
        {
            m_time = time;
            m_nCount = nCount;
        }

        public DateTime m_time;
        public int m_nCount;
    }

    public class CLineChartLine
    {
        public CLineChartLine()
        {
            m_szName = String.Empty;
            // Default colour is opaque black.
            m_color = Color.FromArgb(255, 0, 0, 0);
            m_bEnable = true;
        }

        public string m_szName;
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns a list.
        /// </summary>
        public List<CLineData> m_vDatas;
        public Color m_color;             //线条颜色
        public bool m_bEnable;        //是否启用
    }
}
