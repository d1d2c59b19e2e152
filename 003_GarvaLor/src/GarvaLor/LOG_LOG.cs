/*
 * Row type for LOG_LOG, with a writer struct that carries the same data without the key. ToWriter
 * drops LOGKEY and SetData(writer, logKey) takes it back, so a round trip through the writer needs
 * the key supplied separately.
 */
using System;

namespace GarvaLor
{
    public class LOG_LOG : BaseTable
    {
        public void SetData(int lines, int logKey, SysDate lastDay, TimeSpan replTime)
        {
            LINES = lines;
            LOGKEY = logKey;
            LASTDAY = lastDay;
            REPLTIME = replTime;
        }

        public void SetData(LOG_LOG_Writer writer, int logKey)
        {
            LINES = writer.Lines;
            LOGKEY = logKey;
            LASTDAY = writer.LastDay;
            REPLTIME = writer.ReplTime;
        }

        public int LINES { get; set; }
        public int LOGKEY { get; set; }
        /// <summary>
        /// Through BaseTable, LASTDAY is stored as quoted short-date text and REPLTIME as quoted
        /// TimeSpan text, both in TEXT columns.
        /// </summary>
        public SysDate LASTDAY { get; set; }
        public TimeSpan REPLTIME { get; set; }

        public LOG_LOG_Writer ToWriter()
        {
            return new LOG_LOG_Writer(LINES, LASTDAY, REPLTIME);
        }
    }

    public struct LOG_LOG_Writer
    {
        public int Lines;
        public SysDate LastDay;
        public TimeSpan ReplTime;

        public LOG_LOG_Writer(int lines, SysDate lastDay, TimeSpan replTime)
        {
            Lines = lines;
            LastDay = lastDay;
            ReplTime = replTime;
        }
    }
}
