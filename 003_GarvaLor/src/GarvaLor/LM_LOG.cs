/*
 * Row type for the LM_LOG table, plus a struct carrying one event as it is received. SetData
 * combines the event's time of day with a given day into LOGTIME. The property setters keep
 * derived columns in step: LOGTIME fills L_YEAR to L_WEEK, TIMEOFDAY fills L_HOUR to L_SECOND and
 * EVENT fills COUNTER, so setting a source property overwrites its derived columns.
 */
using System;

namespace GarvaLor
{
    //接受客户端发送来的数据，用到的结构体
    public struct LM_LOG_Writer
    {
        public TimeSpan TimeOfDay;
        public EventType Event;
        public string ProductCode;
        public string UserID;
        public string PcID;

        public LM_LOG_Writer(TimeSpan timeOfDay, EventType eve, string proCode, string userID, string pcID)
        {
            TimeOfDay = timeOfDay;
            Event = eve;
            ProductCode = proCode;
            UserID = userID;
            PcID = pcID;
        }
    }


    class LM_LOG : BaseTable
    {

        public void SetData(TimeSpan timeOfDay, EventType eve, string productCode, string userID, string pcID, DateTime lastDay, string productName, string comment)
        {
            // Clearing LOGKEY makes GetInsertRecordStr write NULL into the auto-increment key
            // column.
            LOGKEY = null;
            // Uses only lastDay's date and timeOfDay's hours, minutes and seconds: a timeOfDay of
            // 1.02:03:04 gives 02:03:04 on lastDay's date, with days and milliseconds dropped.
            LOGTIME = new DateTime(lastDay.Year, lastDay.Month, lastDay.Day, timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
            TIMEOFDAY = timeOfDay;
            EVENT = eve;
            PRODUCTCODE = productCode;
            PRODUCTNAME = productName;
            USERID = userID;
            PCID = pcID;
            // USERPC is null only when both parts are null; with one null part that side is empty,
            // so userID u and pcID null give u@.
            USERPC = (userID == null && PCID == null) ? null : userID + "@" + pcID;
            COMMENT = comment;
        }

        public void SetData(LM_LOG_Writer lmLogWriter, DateTime lastDay, string productName, string comment)
        {
            SetData(lmLogWriter.TimeOfDay, lmLogWriter.Event, lmLogWriter.ProductCode, lmLogWriter.UserID, lmLogWriter.PcID, lastDay, productName, comment);
        }

        #region 属性

        /// <summary>
        /// Together with int? mapping to INTEGER, this makes the column INTEGER NOT NULL PRIMARY
        /// KEY AUTOINCREMENT.
        /// </summary>
        [KeyAttribute(true, true, false)]
        public int? LOGKEY { get; set; }

        private DateTime m_logTime;
        public DateTime? LOGTIME
        {
            // The getter never returns null, whatever was assigned.
            get { return m_logTime; }
            set
            {
                m_logTime = (DateTime)value;
                L_YEAR = m_logTime.Year;
                L_MONTH = m_logTime.Month;
                L_DAY = m_logTime.Day;
                // DayOfWeek counts from Sunday as 0 to Saturday as 6.
                L_WEEK = (int)m_logTime.DayOfWeek;
            }
        }

        public int L_YEAR { get; set; }
        public int L_MONTH { get; set; }
        public int L_DAY { get; set; }
        public int L_WEEK { get; set; } //实际上就是 LOGTIME.DayOfWeek

        private TimeSpan m_timeSpan;
        public TimeSpan? TIMEOFDAY
        {
            get { return m_timeSpan; }
            set
            {
                m_timeSpan = (TimeSpan)value;
                // Hours excludes whole days, so a 26-hour span gives L_HOUR 2.
                L_HOUR = m_timeSpan.Hours;
                L_MINUTE = m_timeSpan.Minutes;
                L_SECOND = m_timeSpan.Seconds;
            }
        }

        public int L_HOUR { get; set; }
        public int L_MINUTE { get; set; }
        public int L_SECOND { get; set; }

        private EventType m_event;
        public EventType EVENT { get { return m_event; }
            set
            {
                m_event = value;
                // In stores -1, Out stores 1 and every other event stores 0.
                if (m_event == EventType.In)
                    COUNTER = -1;
                else if (m_event == EventType.Out)
                    COUNTER = 1;
                else
                    COUNTER = 0;
            }
        }
        public int COUNTER { get; set; }
        public string PRODUCTCODE { get; set; }
        public string PRODUCTNAME { get; set; }
        public string USERPC { get; set; }
        public string USERID { get; set; }
        public string PCID { get; set; }
        public string COMMENT { get; set; }
        #endregion

    }


}
