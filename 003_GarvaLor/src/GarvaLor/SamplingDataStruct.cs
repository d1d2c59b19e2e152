/*
 * Collects timed readings into grids of per-slot maximums, one row per date key, and reduces them
 * to a Timeline. Each AddDataToSamplingDic call picks the grid for its unit, adds a row of -1
 * slots for a new key, and keeps the larger of the slot value and the reading.
 * FillMissingSamplingSpan then copies the previous reading, kept in m_lastSamplingInfo, into the
 * slots skipped since it. CreateNewTimelineBySampling reads the grids: for Day and Month it pads
 * listed dates that got no reading, then turns each row, or each hour for Hour, into one node
 * holding the average or maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarvaLor
{
    public class SamplingDataStruct
    {
        /// <summary>
        /// Keyed by yyyy-MM-dd; each value is 24 hour rows of 12 five-minute slots, where -1 marks
        /// a slot that neither a reading nor a gap fill has reached.
        /// </summary>
        public Dictionary<string, List<List<double>>> SamplingDicByHour { get; set; }

        /// <summary>
        /// Keyed by yyyy-MM-dd; each value holds 24 slots, indexed by the reading's hour.
        /// </summary>
        public Dictionary<string, List<double>> SamplingDicByDay { get; set; }

        /// <summary>
        /// Keyed by yyyy-MM; each value holds one slot per day of that month, indexed by day minus
        /// one, so a reading on the 15th lands in slot 14.
        /// </summary>
        public Dictionary<string, List<double>> SamplingDicByMonth { get; set; }

        /// <summary>
        /// Position and value of the previous reading; it starts with an empty key, which tells
        /// FillMissingSamplingSpan that there is nothing to fill from yet.
        /// </summary>
        private SamplingInfo m_lastSamplingInfo;

        /// <summary>
        /// Only the grid for the given unit is created, so a later call with another unit meets a
        /// null dictionary; a null unit creates all three.
        /// </summary>
        public SamplingDataStruct(ChartFilter.eTimeUnits? eUnit)
        {
            switch (eUnit)
            {
                case ChartFilter.eTimeUnits.Hour:
                    {
                        SamplingDicByHour = new Dictionary<string, List<List<double>>>();
                        break;
                    }
                case ChartFilter.eTimeUnits.Day:
                    {
                        SamplingDicByDay = new Dictionary<string, List<double>>();
                        break;
                    }
                case ChartFilter.eTimeUnits.Month:
                    {
                        SamplingDicByMonth = new Dictionary<string, List<double>>();
                        break;
                    }
                default:
                    {
                        SamplingDicByHour = new Dictionary<string, List<List<double>>>();
                        SamplingDicByDay = new Dictionary<string, List<double>>();
                        SamplingDicByMonth = new Dictionary<string, List<double>>();
                        break;
                    }
            }

            m_lastSamplingInfo = new SamplingInfo();
        }

        /// <summary>
        /// A null unit matches no case and the reading is dropped. The grid for eUnit must exist,
        /// meaning the constructor got the same unit or null.
        /// </summary>
        public void AddDataToSamplingDic(DateTime dtDate, double dSum, ChartFilter.eTimeUnits? eUnit)
        {
            switch (eUnit)
            {
                case ChartFilter.eTimeUnits.Month:
                case ChartFilter.eTimeUnits.Day:
                    {
                        string szDicKey, szDate;
                        Dictionary<string, List<double>> curDic;

                        curDic = eUnit == ChartFilter.eTimeUnits.Month ? SamplingDicByMonth : SamplingDicByDay;
                        // For Month the key is built from the first of the month and then cut at
                        // the last '-', so a yyyy-MM-dd string becomes yyyy-MM and every day of a
                        // month shares one row.
                        szDicKey = eUnit == ChartFilter.eTimeUnits.Month ? new DateTime(dtDate.Year, dtDate.Month, 1).ToString("yyyy-MM-dd") : dtDate.ToString("yyyy-MM-dd");
                        szDicKey = eUnit == ChartFilter.eTimeUnits.Month ? szDicKey.Remove(szDicKey.LastIndexOf('-')) : szDicKey;
                        if (!curDic.Keys.Contains(szDicKey))
                        {
                            List<double> value;

                            // The full date, not the shortened key, is passed, so a Month row gets
                            // as many slots as the reading's month has days, such as 30 for April.
                            szDate = dtDate.ToString("yyyy-MM-dd");
                            CreateSamplingTimeSpanList<List<double>>(eUnit, out value, szDate);
                            curDic.Add(szDicKey, value);
                        }

                        // Month slots are days and Day slots are hours: a reading at 14:20 on the
                        // 9th goes to slot 8 of its month row, or to slot 14 of its day row.
                        int iKey = 0;
                        if (eUnit == ChartFilter.eTimeUnits.Month)
                        {
                            iKey = dtDate.Day - 1;
                        }
                        else
                        {
                            iKey = dtDate.Hour;
                        }

                        // Several readings in one slot leave their largest value; a slot still at
                        // -1 takes the reading unless it is below -1.
                        double dMax = curDic[szDicKey][iKey];
                        dMax = Math.Max(dMax, dSum);
                        curDic[szDicKey][iKey] = dMax;

                        // The gap fill runs after the slot is set and writes only slots strictly
                        // between the previous reading and this one, so this slot keeps its
                        // maximum.
                        SamplingInfo nowInfo = new SamplingInfo(szDicKey, iKey, dSum);
                        FillMissingSamplingSpan(eUnit, m_lastSamplingInfo, nowInfo);
                        m_lastSamplingInfo = new SamplingInfo(szDicKey, iKey, dSum);

                        break;
                    }
                case ChartFilter.eTimeUnits.Hour:
                    {
                        string szDate;

                        szDate = dtDate.ToString("yyyy-MM-dd");

                        // Hour rows are keyed by the full date; a new row holds 24 hours of 12
                        // slots, all -1.
                        if (!SamplingDicByHour.Keys.Contains(szDate))
                        {
                            List<List<double>> tempList;
                            CreateSamplingTimeSpanList<List<List<double>>>(eUnit, out tempList);
                            SamplingDicByHour.Add(szDate, tempList);
                        }

                        // Twelve five-minute slots per hour: minute 37 gives 37 / 5 = 7, the slot
                        // for minutes 35 to 39.
                        int iKeyOfMinute = dtDate.Minute / 5;

                        double dMax = Math.Max(SamplingDicByHour[szDate][dtDate.Hour][iKeyOfMinute], dSum);
                        SamplingDicByHour[szDate][dtDate.Hour][iKeyOfMinute] = dMax;

                        SamplingInfo nowInfo = new SamplingInfo(szDate, dtDate.Hour, dSum, dtDate.Minute / 5);
                        FillMissingSamplingSpan(eUnit, m_lastSamplingInfo, nowInfo);
                        m_lastSamplingInfo = new SamplingInfo(szDate, dtDate.Hour, dSum, dtDate.Minute / 5);

                        break;
                    }
            }
        }

        /// <summary>
        /// Builds an empty row for one key with every slot at -1. T must be
        /// List&lt;List&lt;double&gt;&gt; for Hour and List&lt;double&gt; for Day or Month, since
        /// any other T comes back null from the as cast even though true is returned. Month needs
        /// szDate to hold a date Convert.ToDateTime can parse. Only an unmatched unit, such as
        /// null, returns false with a default tList.
        /// </summary>
        private bool CreateSamplingTimeSpanList<T>(ChartFilter.eTimeUnits? eUnit, out T tList, string szDate = "") where T : class, new()
        {
            bool bRes = false;
            List<List<double>> tempList = new List<List<double>>();
            List<double> tempList1 = new List<double>();
            List<double> tempList3 = new List<double>();

            switch (eUnit)
            {
                case ChartFilter.eTimeUnits.Hour:
                    {
                        for (int i = 0; i < 24; i++)
                        {
                            List<double> temp = new List<double>();
                            for (int j = 0; j < 12; j++)
                            {
                                temp.Add(-1);
                            }
                            tempList.Add(temp);
                        }

                        tList = tempList as T;
                        bRes = true;

                        break;
                    }
                case ChartFilter.eTimeUnits.Day:
                    {
                        for (int i = 0; i < 24; i++)
                        {
                            tempList1.Add(-1);
                        }

                        tList = tempList1 as T;
                        bRes = true;

                        break;
                    }
                case ChartFilter.eTimeUnits.Month:
                    {
                        // Month length comes from the month of szDate, so any day of the month
                        // gives the same count; February of a year divisible by 4 but not by 100
                        // gives 29 slots.
                        DateTime dtDate = Convert.ToDateTime(szDate);
                        int iMaxDay = GetMaxDayOfMonth(dtDate);
                        for (int i = 0; i < iMaxDay; i++)
                        {
                            tempList3.Add(-1);
                        }

                        tList = tempList3 as T;
                        bRes = true;

                        break;
                    }
                default:
                    {
                        tList = default(T);
                        break;
                    }
            }

            return bRes;
        }

        /// <summary>
        /// For Day and Month it first adds rows for dates in start2EndDateList that got no reading,
        /// and it replaces the grid property with a copy sorted by key. Any failure, such as a
        /// missing key or an unparsable date string, is logged with its message and stack trace and
        /// returns null.
        /// </summary>
        public Timeline CreateNewTimelineBySampling(ChartFilter filter, string szProductName, List<string> start2EndDateList)
        {
            try
            {
                Timeline res;

                if (filter.StatUnits == ChartFilter.eTimeUnits.Month || filter.StatUnits == ChartFilter.eTimeUnits.Day)
                {
                    Dictionary<string, List<double>> curDic;
                    curDic = filter.StatUnits == ChartFilter.eTimeUnits.Month ? SamplingDicByMonth : SamplingDicByDay;

                    // Entries must use the yyyy-MM-dd form to match Day keys; for Month each entry
                    // is cut to yyyy-MM, so a month that already has a row is skipped.
                    for (int i = 0; i < start2EndDateList.Count; i++)
                    {
                        string tempDate = filter.StatUnits == ChartFilter.eTimeUnits.Month ? start2EndDateList[i].Remove(start2EndDateList[i].LastIndexOf('-')) : start2EndDateList[i];

                        string szLastDate = "";

                        if (!curDic.ContainsKey(tempDate))
                        {
                            List<double> tempList;

                            if (filter.StatUnits == ChartFilter.eTimeUnits.Month)
                            {
                                this.CreateSamplingTimeSpanList(filter.StatUnits, out tempList, start2EndDateList[i]);
                            }
                            else
                            {
                                this.CreateSamplingTimeSpanList(filter.StatUnits, out tempList);
                            }

                            // A new row takes the last slot of the previous listed date's row, so
                            // a day without readings carries on the final value of the day before:
                            // a previous row ending in 42 fills every slot with 42. The first
                            // listed date gets 0. The previous row exists because the earlier pass
                            // found it or added it.
                            int lastTempCount = -1;
                            if (i - 1 >= 0)
                            {
                                szLastDate = filter.StatUnits == ChartFilter.eTimeUnits.Month ? start2EndDateList[i - 1].Remove(start2EndDateList[i].LastIndexOf('-')) : start2EndDateList[i - 1];

                                lastTempCount = curDic[szLastDate].Count;
                            }

                            double dMax = i == 0 ? 0 : curDic[szLastDate][lastTempCount - 1];
                            for (int j = 0; j < tempList.Count; j++)
                            {
                                tempList[j] = dMax;
                            }

                            curDic.Add(tempDate, tempList);

                            // Rebuilding from the entries sorted by key fills the new dictionary
                            // in ascending key order, which for yyyy-MM-dd and yyyy-MM strings is
                            // date order. curDic now refers to a new dictionary, which is why it
                            // is written back to the property after the loop.
                            curDic = curDic.OrderBy(item => item.Key).ToDictionary(x => x.Key, x => x.Value);
                        }
                    }

                    if(filter.StatUnits == ChartFilter.eTimeUnits.Month)
                    {
                        SamplingDicByMonth = curDic;
                    }
                    else
                    {
                        SamplingDicByDay = curDic;
                    }
                }

                res = new Timeline("", "", szProductName);

                switch (filter.StatUnits)
                {
                    case ChartFilter.eTimeUnits.Month:
                    case ChartFilter.eTimeUnits.Day:
                        {
                            double dDaySpan;
                            Dictionary<string, List<double>> curDic;

                            curDic = filter.StatUnits == ChartFilter.eTimeUnits.Month ? SamplingDicByMonth : SamplingDicByDay;

                            foreach (string szDate in curDic.Keys)
                            {
                                double dSum = 0;

                                // dDaySpan is the divisor for Avg. A whole day with no chosen
                                // weekdays divides by the row length: 24 for Day, or the month's
                                // day count for Month.
                                if (filter.IsAllDay && !filter.IsSpecifiedWeek)
                                {
                                    dDaySpan = curDic[szDate].Count;
                                }
                                else
                                {
                                    // Without IsAllDay, Month still divides by its day count,
                                    // while Day divides by the frame length in hours, rounded: a
                                    // frame from 08:00 to 17:00 gives 9, and only slots 8 to 16
                                    // are read below.
                                    TimeSpan ts = filter.SpecifiedTimeFrame.EndTime - filter.SpecifiedTimeFrame.StartTime;

                                    if (!filter.IsAllDay)
                                    {
                                        dDaySpan = filter.StatUnits == ChartFilter.eTimeUnits.Month ? curDic[szDate].Count : Math.Round(ts.TotalHours, 0);
                                    }
                                    else
                                    {
                                        if (filter.IsSpecifiedWeek)
                                        {
                                            // Week entries equal to true are the chosen days. A
                                            // Month row divides its day count by the chosen share
                                            // of the week, so 31 days with 5 days chosen gives 31
                                            // / (5 / 7) = 43.4; a Day row divides by 24.
                                            double dWeekCount = filter.Week.Where(week => week == true).Count();
                                            dDaySpan = filter.StatUnits == ChartFilter.eTimeUnits.Month ? curDic[szDate].Count / (dWeekCount / 7) : curDic[szDate].Count;
                                        }
                                        else
                                        {
                                            int iWeekCount;
                                            iWeekCount = filter.Week.Where(week => week == true).Count();
                                            dDaySpan = filter.StatUnits == ChartFilter.eTimeUnits.Month ? curDic[szDate].Count / (iWeekCount / 7) : Math.Round(ts.TotalHours, 0);
                                        }
                                    }
                                }

                                DateTime dtDate = Convert.ToDateTime(szDate);
                                // For a day in a limited time frame only the frame's hours are
                                // taken, the same hours that dDaySpan counts.
                                foreach (double val in filter.StatUnits == ChartFilter.eTimeUnits.Day && !filter.IsAllDay ? curDic[szDate].Skip(filter.SpecifiedTimeFrame.StartTime.Hours).Take((int)dDaySpan) : curDic[szDate])
                                {
                                    if (filter.StatMethod == ChartFilter.eStatMethod.Avg)
                                    {
                                        // A slot still at -1 has no reading and counts as 0.
                                        dSum += Math.Max(val, 0);
                                    }
                                    else
                                    {
                                        // Max starts from 0, so a row whose slots are all -1
                                        // yields 0.
                                        dSum = Math.Max(dSum, val);
                                    }
                                }

                                // A zero sum is not divided, so a divisor of 0 is never reached
                                // for an all-zero list.
                                if (filter.StatMethod == ChartFilter.eStatMethod.Avg && dSum != 0)
                                {
                                    // Avg divides the clamped total by dDaySpan, so a 24-slot day
                                    // totalling 120 gives 5.
                                    dSum /= dDaySpan;
                                }

                                Node node;
                                // Month rows are placed at midnight on the first of their month
                                // and Day rows at midnight of their date, each carrying dSum as
                                // its Sum.
                                if (filter.StatUnits == ChartFilter.eTimeUnits.Month)
                                {
                                    node = new Node(new DateTime(dtDate.Year, dtDate.Month, 1, 0, 0, 0), 0, Node.NodeType.kNormal);
                                }
                                else
                                {
                                    node = new Node(new DateTime(dtDate.Year, dtDate.Month, dtDate.Day, 0, 0, 0), 0, Node.NodeType.kNormal);
                                }
                                node.Sum = dSum;
                                res.AddNode(node, Node.AddType.kSum);
                            }
                            break;
                        }
                    case ChartFilter.eTimeUnits.Hour:
                        {
                            // Avg divides by the 12 five-minute slots of the hour: an hour with 6
                            // slots of 10 and the rest at -1 averages 60 / 12 = 5.
                            double dHourSpan = 12;
                            // Hour rows are not padded from start2EndDateList, so only dates that
                            // got a reading produce nodes, 24 per date.
                            foreach (string szDate in SamplingDicByHour.Keys)
                            {
                                for (int i = 0; i < SamplingDicByHour[szDate].Count; i++)
                                {
                                    DateTime dtDate = Convert.ToDateTime(szDate);
                                    double dSum = 0;
                                    foreach (double val in SamplingDicByHour[szDate][i])
                                    {
                                        if (filter.StatMethod == ChartFilter.eStatMethod.Avg)
                                        {
                                            dSum += Math.Max(val, 0);
                                        }
                                        else
                                        {
                                            dSum = Math.Max(dSum, val);
                                        }
                                    }

                                    if (filter.StatMethod == ChartFilter.eStatMethod.Avg && dSum != 0)
                                    {
                                        dSum /= dHourSpan;
                                    }

                                    // The row index i is the hour, so node times run from 00:00 to
                                    // 23:00 of the date.
                                    Node node = new Node(new DateTime(dtDate.Year, dtDate.Month, dtDate.Day, i, 0, 0), 0, Node.NodeType.kNormal);
                                    node.Sum = dSum;
                                    res.AddNode(node, Node.AddType.kSum);
                                }
                            }
                            break;
                        }
                }

                return res;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\r\n*************** Exception **********************\r\n");
                sb.Append("Message:" + ex.Message + "\r\n");
                sb.Append("StackTrace:" + ex.StackTrace + "\r\n");
                sb.Append("********************** End *************************\r\n");
                LogHelper.WriteLog(sb.ToString(), "");

                return null;
            }
        }

        /// <summary>
        /// Copies the previous reading's value into the slots strictly between the previous
        /// position and the current one, across rows when the key changed. Gaps are only filled
        /// forward: a current position earlier in the same row leaves every loop range empty and
        /// writes nothing.
        /// </summary>
        private void FillMissingSamplingSpan(ChartFilter.eTimeUnits? eUnit, SamplingInfo lastInfo, SamplingInfo nowInfo)
        {
            // The default SamplingInfo has an empty key, so the first reading has nothing to fill
            // from.
            if (string.IsNullOrEmpty(lastInfo.DicKey))
            {
                return;
            }

            // For Day and Month both IndexOfMinute values are -1, so only key and index decide
            // whether this is the same slot.
            if (lastInfo.DicKey == nowInfo.DicKey && lastInfo.Index == nowInfo.Index && lastInfo.IndexOfMinute == nowInfo.IndexOfMinute)
            {
                return;
            }

            switch (eUnit)
            {
                case ChartFilter.eTimeUnits.Month:
                case ChartFilter.eTimeUnits.Day:
                    {
                        Dictionary<string, List<double>> curDic;
                        curDic = eUnit == ChartFilter.eTimeUnits.Month ? SamplingDicByMonth : SamplingDicByDay;
                        if (lastInfo.DicKey == nowInfo.DicKey)
                        {
                            // A previous reading at hour 3 and a current one at hour 7 fill slots
                            // 4, 5 and 6 with the previous value.
                            for (int i = lastInfo.Index + 1; i < nowInfo.Index; i++)
                            {
                                curDic[lastInfo.DicKey][i] = lastInfo.LastSum;
                            }
                        }
                        else
                        {
                            // When the key changed, the previous row is filled after its slot, the
                            // current row before its slot, and whole rows lying between.
                            for (int i = lastInfo.Index + 1; i < curDic[lastInfo.DicKey].Count; i++)
                            {
                                curDic[lastInfo.DicKey][i] = lastInfo.LastSum;
                            }

                            for (int i = nowInfo.Index - 1; i >= 0; i--)
                            {
                                curDic[nowInfo.DicKey][i] = lastInfo.LastSum;
                            }

                            // Rows between are those between the two keys in the dictionary's
                            // enumeration order; dates that never got a reading have no row here
                            // and are padded later by CreateNewTimelineBySampling.
                            List<string> keys = curDic.Keys.ToList();
                            int minKeyIdx = keys.IndexOf(lastInfo.DicKey);
                            int maxKeyIndex = keys.IndexOf(nowInfo.DicKey);

                            for (int i = minKeyIdx + 1; i < maxKeyIndex; i++)
                            {
                                for (int j = 0; j < curDic[keys[i]].Count; j++)
                                {
                                    curDic[keys[i]][j] = lastInfo.LastSum;
                                }
                            }
                        }


                        break;
                    }
                case ChartFilter.eTimeUnits.Hour:
                    {
                        if (lastInfo.DicKey == nowInfo.DicKey)
                        {
                            if (lastInfo.Index == nowInfo.Index)
                            {
                                // Within the same hour this loop runs once, filling the minute
                                // slots between, so slots 2 and 7 fill 3 to 6.
                                for (int i = lastInfo.Index; i <= nowInfo.Index; i++)
                                {
                                    for (int j = lastInfo.IndexOfMinute + 1; j < nowInfo.IndexOfMinute; j++)
                                    {
                                        SamplingDicByHour[lastInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                            }
                            else
                            {
                                // Across hours of one day, going from hour 3 slot 10 to hour 5
                                // slot 2 fills hour 3 slot 11, hour 5 slots 1 and 0, and all of
                                // hour 4.
                                for (int i = lastInfo.IndexOfMinute + 1; i < 12; i++)
                                {
                                    SamplingDicByHour[lastInfo.DicKey][lastInfo.Index][i] = lastInfo.LastSum;
                                }

                                for (int i = nowInfo.IndexOfMinute - 1; i >= 0; i--)
                                {
                                    SamplingDicByHour[nowInfo.DicKey][nowInfo.Index][i] = lastInfo.LastSum;
                                }

                                for (int i = lastInfo.Index + 1; i < nowInfo.Index; i++)
                                {
                                    for (int j = 0; j < 12; j++)
                                    {
                                        SamplingDicByHour[lastInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On a new date the previous day is filled from just after its slot to
                            // the end of hour 23, the current day from hour 0 up to just before
                            // its slot, and every full day whose key lies between the two.
                            for (int i = lastInfo.Index; i < 24; i++)
                            {
                                if (i == lastInfo.Index)
                                {
                                    for (int j = lastInfo.IndexOfMinute + 1; j < 12; j++)
                                    {
                                        SamplingDicByHour[lastInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < 12; j++)
                                    {
                                        SamplingDicByHour[lastInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                            }

                            for (int i = nowInfo.Index; i >= 0; i--)
                            {
                                if (i == nowInfo.Index)
                                {
                                    for (int j = nowInfo.IndexOfMinute - 1; j >= 0; j--)
                                    {
                                        SamplingDicByHour[nowInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < 12; j++)
                                    {
                                        SamplingDicByHour[nowInfo.DicKey][i][j] = lastInfo.LastSum;
                                    }
                                }
                            }

                            List<string> keys = SamplingDicByHour.Keys.ToList();
                            int minKeyIdx = keys.IndexOf(lastInfo.DicKey);
                            int maxKeyIndex = keys.IndexOf(nowInfo.DicKey);

                            for (int i = minKeyIdx + 1; i < maxKeyIndex; i++)
                            {
                                for (int j = 0; j < 24; j++)
                                {
                                    for (int k = 0; k < 12; k++)
                                    {
                                        SamplingDicByHour[keys[i]][j][k] = lastInfo.LastSum;
                                    }
                                }
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Gregorian month length: February has 29 days in years divisible by 400, or by 4 but not
        /// by 100, so a year ending in 00 that is not a multiple of 400 gets 28.
        /// </summary>
        private int GetMaxDayOfMonth(DateTime dtDate)
        {
            if (dtDate.Month == 2)
            {
                if (dtDate.Year % 400 == 0 || (dtDate.Year % 4 == 0 && dtDate.Year % 100 != 0))
                {
                    return 29;
                }
                else
                {
                    return 28;
                }
            }
            else
            {
                switch (dtDate.Month)
                {
                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        return 30;
                    default:
                        return 31;
                }
            }
        }

        /// <summary>
        /// DicKey is the row key, Index the hour for Hour and Day or the day minus one for Month,
        /// IndexOfMinute the five-minute slot for Hour and -1 otherwise, and LastSum the reading's
        /// own value rather than the slot maximum.
        /// </summary>
        public class SamplingInfo
        {
            public string DicKey { get; set; }

            public int Index { get; set; }

            public int IndexOfMinute { get; set; }

            public double LastSum { get; set; }

            /// <summary>
            /// An empty key and -1 positions mark that no reading has been recorded yet.
            /// </summary>
            public SamplingInfo()
            {
                DicKey = "";
                Index = -1;
                IndexOfMinute = -1;
                LastSum = -1;
            }

            public SamplingInfo(string szKey, int iIndex, double dSum, int iIndexH = -1)
            {
                DicKey = szKey;
                Index = iIndex;
                IndexOfMinute = iIndexH;
                LastSum = dSum;
            }
        }

        public class FilterInfo
        {
            public string StartTime { get; set; }

            public string EndTime { get; set; }
        }
        
    }
}
