/*
 * Turns new lines of a license-server log into LM_LOG records. AnalyseData loads the saved read
 * state through DbHelper: the byte offset LINES, the current day LASTDAY and the last time of day
 * REPLTIME. ReadLogData then returns only the complete, time-stamped lines written since that
 * offset. Each line is sorted by keyword into a server start, exit, timestamp, check-out or
 * check-in record. Log lines carry only a time of day, so the day is tracked in m_logLog and moves
 * on when the clock wraps past midnight or when a start or TIMESTAMP line supplies a date. The
 * state is written back after each day change and at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using GarvaLor;

namespace CydaNor
{
    public class LogAnalyseHelper
    {
        /// <summary>
        /// Gives the console session id, which ShowServiceMessage uses as the target session for
        /// its message box.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Win32 call that shows a message box in the given session.
        /// </summary>
        [DllImport(@"wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSSendMessage(
            IntPtr hServer,
            Int32 SessionId,
            String pTitle,
            Int32 TitleLength,
            String pMessage,
            Int32 MessageLength,
            Int32 Style,
            Int32 Timeout,
            out Int32 pResponse,
            bool bWait);


        /// <summary>
        /// Selects how GetDate cleans the date word before parsing it.
        /// </summary>
        private enum ENUM_TimeType
        {
            ServerStartTime = 0,
            TimeStamp
        }

        /// <summary>
        /// A zero handle stands for the local server in the terminal-services API.
        /// </summary>
        static IntPtr m_handle = IntPtr.Zero;

        /// <summary>
        /// Used only when the log file is missing; other failures go to the default log.
        /// </summary>
        static string m_errorLogPath = AppDomain.CurrentDomain.BaseDirectory + @"\ErrorLog\Error.log";

        /// <summary>
        /// Read state of the current pass, replaced at the start of each AnalyseData call and
        /// filled from the LOG_LOG table.
        /// </summary>
        static LOG_LOG m_logLog;

        /// <summary>
        /// Accepts lines that start with a 24-hour time, H:MM:SS or HH:MM:SS with hours 0 to 23:
        /// "9:05:07 (lmgrd) ..." and "23:59:59 ..." match, "24:00:00" does not.
        /// </summary>
        const string m_strTimeFilterReg = "^(([0-9]|[0-1][0-9]|(2[0-3])):([0-5][0-9]):([0-5][0-9])).*";

        const string m_strLogFileNotFound = "Log file not found";
        const string m_strReadLogFileFailed = "GLMService:Read log file failed";
        const string m_strQueryLOG_LOGError = "Query data from table LOG_LOG failed";
        const string m_strUpdateLOG_LOGFailed = "Update LOG_LOG data failed";

        const string m_strGetHeadDateTimeError = "Try parse HeadTime failed";
        const string m_strGetStartDateError = "Get start date from log file failed";
        const string m_strGetTimeStampError = "Get TIMESTAMP failed";
        const string m_strUnknowUser = "Get winuser&pcname failed";
        const string m_strInsertServerStartFailed = "Insert SERVER_STRAT_ON flag into LM_LOG failed";
        const string m_strInsertServerExitFailed = "Insert EXIT_DUE_TO flag into LM_LOG failed";
        const string m_strInsertTimeStampFailed = "Insert TIMESTAMP flag into LM_LOG failed";
        const string m_strInsertRecords2LM_LOGFailed = "Insert records into LM_LOG failed";
        const string m_strGetLastETypeFailed = "Get last ETYPE from LM_LOG failed";
        const string m_strAutoRecoverLicenseFaild = "Auto recover license failed";
        
        //关键字
        const string m_SERVER_START_ON = "(lmgrd) FlexNet Licensing";
        const string m_SERVER_START_ON2 = "started on";
        const string m_EXITING_DUE_TO = "EXITING DUE TO SIGNAL";
        const string m_TIMESTAMP = "TIMESTAMP";
        /// <summary>
        /// IN lines that also contain this marker are not stored as check-ins.
        /// </summary>
        const string m_SHUTDOWN = "(SHUTDOWN)";
        const string m_OUT = "(gstarlms) OUT:";
        const string m_IN = "(gstarlms) IN:";

        #region 方法
        /// <summary>
        /// Runs one pass over the log at strLogPath on the worker thread started by GLMServiceCore;
        /// when ReadLogData yields no lines, it returns before any save.
        /// </summary>
        public static void AnalyseData(string strLogPath)
        {
            #region InitLogData
            //清空上一轮数据
            m_logLog = new LOG_LOG();

            List<LM_LOG_Writer> allRecords = new List<LM_LOG_Writer>();

            // A failed query ends the pass before the log is opened, so the read position stays
            // where it was.
            ErrorStatus eQueryResult = DbHelper.SelectDataByLOG(out m_logLog);

            if (eQueryResult != ErrorStatus.eOk)
            {
                LogHelper.WriteLog(m_strQueryLOG_LOGError);
                return;
            }
            #endregion

            List<string> strLog = ReadLogData(strLogPath,m_logLog);
            if (strLog.Count == 0)
                return;

            foreach (string strRecord in strLog)
            {
                #region GetData&SplitData
                 // The time is everything before the first space, e.g. "9:05:07" from "9:05:07
                 // (lmgrd) ...". TryParse attaches the current date to it, so only TimeOfDay is
                 // used below.
                 string strHeadTime = strRecord.Substring(0, strRecord.IndexOf(' '));

                DateTime dtHeadTime;
                if (!DateTime.TryParse(strHeadTime, out dtHeadTime))
                {
                    LogHelper.WriteLog(m_strGetHeadDateTimeError + " (" + strHeadTime + ")");
                    continue;
                }
                #endregion

                #region UpdateDateTime
                // new DateTime() has year 1, so day tracking is skipped while LASTDAY still holds
                // the default value, until a start or TIMESTAMP line sets a real day.
                if (m_logLog.LASTDAY.Year != new DateTime().Year)//防止首次运行
                {
                    if (dtHeadTime.TimeOfDay != m_logLog.REPLTIME)
                    {
                        // A later time only moves REPLTIME forward. An earlier one means the clock
                        // passed midnight: REPLTIME 23:59:50 and a line at 0:00:05 move LASTDAY on
                        // by one day and set REPLTIME to 00:00:05.
                        if (dtHeadTime.TimeOfDay > m_logLog.REPLTIME)
                            m_logLog.REPLTIME = dtHeadTime.TimeOfDay;
                        else if (dtHeadTime.TimeOfDay < m_logLog.REPLTIME)
                        {
                            m_logLog.LASTDAY = new SysDate(m_logLog.LASTDAY.AddDays(1));
                            m_logLog.REPLTIME = dtHeadTime.TimeOfDay;
                        }

                        // Saved at once, so the new day is kept even if a later step in this pass
                        // fails.
                        ErrorStatus eUpdateResult = DbHelper.UpdateLogDataToLOG(GetLog_Log_Writer(m_logLog));
                        if (eUpdateResult != ErrorStatus.eOk)
                            LogHelper.WriteLog(m_strUpdateLOG_LOGFailed + "(" + eUpdateResult.ToString() + ")");
                    }
                }
                #endregion

                #region SpecialRecords(EXITING && ServerStart && Timestamp)
                // The branches are tried in this order and only the first match is used; lines
                // that match none still count toward the day tracking above.
                if (strRecord.Contains(m_SERVER_START_ON) && strRecord.Contains(m_SERVER_START_ON2))
                {
                    DateTime dtLicenseServerOn;
                    // The start line's last word, with its parentheses removed, replaces LASTDAY
                    // outright.
                    if (GetDate(strRecord, ENUM_TimeType.ServerStartTime, out dtLicenseServerOn))
                    {
                        m_logLog.LASTDAY = new SysDate(dtLicenseServerOn);

                        //保存
                        ErrorStatus eUpdateResult = DbHelper.UpdateLogDataToLOG(GetLog_Log_Writer(m_logLog));
                        if (eUpdateResult != ErrorStatus.eOk)
                            LogHelper.WriteLog(m_strUpdateLOG_LOGFailed + " (SERVER_START_ON:" + eUpdateResult.ToString() + ")");

                        //判断数据库最后一条数据是否为“EXITING_DUE_TO”
                        EventType eLastEvent;
                        // eNoReadData means LM_LOG has no rows; any other failure skips this line,
                        // so its Start record is not written.
                        ErrorStatus eResult = DbHelper.SelectLastETypeByLM(out eLastEvent);
                        if (eResult != ErrorStatus.eOk && eResult != ErrorStatus.eNoReadData)
                        {
                            LogHelper.WriteLog(m_strGetLastETypeFailed + " (" + eResult.ToString() + ")");
                            continue;
                        }

                        //没有签出记录，表格为空，不需要自动签入
                        if (eLastEvent != EventType.Exit && eResult != ErrorStatus.eNoReadData)
                        {
                            ErrorStatus eCheckInResult = DbHelper.AutoCheckIn(dtHeadTime);
                            if (eCheckInResult != ErrorStatus.eOk)
                                LogHelper.WriteLog(m_strInsertServerStartFailed + " (" + eCheckInResult.ToString() + ")");
                        }

                        ErrorStatus eInsert = DbHelper.InsertLogDataToLM(new List<LM_LOG_Writer> { GetRecordsDataWriter(strRecord, EventType.Start, dtHeadTime) });
                        if (eInsert != ErrorStatus.eOk)
                            LogHelper.WriteLog(m_strInsertServerStartFailed + " (" + eInsert.ToString() + ")");
                    }
                }
                else if (strRecord.Contains(m_EXITING_DUE_TO))
                {
                    // An exit line calls AutoCheckIn at the exit time first, then stores the Exit
                    // event.
                    ErrorStatus eCheckInResult = DbHelper.AutoCheckIn(dtHeadTime);
                    if (eCheckInResult != ErrorStatus.eOk)
                        LogHelper.WriteLog(m_strInsertServerStartFailed + " (" + eCheckInResult.ToString() + ")");

                    ErrorStatus eResult = DbHelper.InsertLogDataToLM(new List<LM_LOG_Writer> { GetRecordsDataWriter(strRecord, EventType.Exit, dtHeadTime) });
                    if (eResult != ErrorStatus.eOk)
                        LogHelper.WriteLog(m_strInsertServerExitFailed + " (" + eResult.ToString() + ")");
                }
                else if (strRecord.Contains(m_TIMESTAMP))
                {
                    DateTime dtTimeStamp;
                    if (GetDate(strRecord, ENUM_TimeType.TimeStamp, out dtTimeStamp))
                    {
                        // Compares the TIMESTAMP date's short-date string with LASTDAY's string;
                        // when they differ, the day and REPLTIME are reset from this line and
                        // saved.
                        if (dtTimeStamp.ToShortDateString() != m_logLog.LASTDAY.ToString())
                        {
                            m_logLog.LASTDAY = new SysDate(dtTimeStamp);
                            m_logLog.REPLTIME = dtHeadTime.TimeOfDay;

                            //保存工作编辑
                            ErrorStatus eUpdateResult = DbHelper.UpdateLogDataToLOG(GetLog_Log_Writer(m_logLog));
                            if (eUpdateResult != ErrorStatus.eOk)
                                LogHelper.WriteLog(m_strUpdateLOG_LOGFailed + "(" + eUpdateResult.ToString() + ")");
                        }

                        ErrorStatus eResult = DbHelper.InsertLogDataToLM(new List<LM_LOG_Writer> { GetRecordsDataWriter(strRecord, EventType.TIMESTAMP, dtHeadTime) });
                        if (eResult != ErrorStatus.eOk)
                            LogHelper.WriteLog(m_strInsertTimeStampFailed + " (" + eResult.ToString() + ")");
                    }
                }
                #endregion

                #region Other(CheckOut&CheckIn)
                else if (strRecord.Contains(m_OUT))
                {
                    // Check-out records carry the product, user and machine that
                    // GetRecordsDataWriter parses from the line.
                    ErrorStatus eResult = DbHelper.InsertLogDataToLM(new List<LM_LOG_Writer> { GetRecordsDataWriter(strRecord, EventType.Out, dtHeadTime) });
                    if (eResult != ErrorStatus.eOk)
                        LogHelper.WriteLog(m_strInsertRecords2LM_LOGFailed + " (" + eResult.ToString() + ")");
                }
                else if (strRecord.Contains(m_IN) && !strRecord.Contains(m_SHUTDOWN))
                {
                    // IN lines containing (SHUTDOWN) fall through every branch and are not stored.
                    ErrorStatus eResult = DbHelper.InsertLogDataToLM(new List<LM_LOG_Writer> { GetRecordsDataWriter(strRecord, EventType.In, dtHeadTime) });
                    if (eResult != ErrorStatus.eOk)
                        LogHelper.WriteLog(m_strInsertRecords2LM_LOGFailed + " (" + eResult.ToString() + ")");
                }
                #endregion
            }

            // Final save of offset, day and time so the next pass resumes from here; a failure is
            // only logged.
            ErrorStatus eSaveResult = DbHelper.UpdateLogDataToLOG(GetLog_Log_Writer(m_logLog));

            if (eSaveResult != ErrorStatus.eOk)
                LogHelper.WriteLog(m_strUpdateLOG_LOGFailed + "(" + eSaveResult.ToString() + ")");
        }     

        /// <summary>
        /// Builds one LM_LOG row; other events get an empty product and UNKNOW user and machine.
        /// For In and Out, a line ending in OUT: "ABC" user@host gives product ABC, the text
        /// between the first and last double quote. The text starting two characters after the last
        /// quote is "user@host", which splits into user "user" and machine "host".
        /// </summary>
        private static LM_LOG_Writer GetRecordsDataWriter(string strData, EventType eType, DateTime dtHeadTime)
        {
            string strUser = "UNKNOW";
            string strPcName = "UNKNOW";
            string strProductCode = "";

            //获取由Datetime和Event确定的数据
            if (eType == EventType.In || eType == EventType.Out)
            {
                strProductCode = strData.Substring(strData.IndexOf('\"') + 1, strData.LastIndexOf('\"') - strData.IndexOf('\"') - 1);
                string strTmp = strData.Substring(strData.LastIndexOf('\"') + 2).TrimEnd(new char[] { '\n' });

                string[] strUsers = strTmp.Split(new char[] { '@' });

                // Anything but exactly one '@' keeps the UNKNOW values and logs the text.
                if (strUsers.Length == 2)
                {
                    strUser = strUsers[0];
                    strPcName = strUsers[1];
                }
                else
                    LogHelper.WriteLog(m_strUnknowUser + " (" + strTmp + ")");
            }

            // Only the line's time of day goes into the row; the day lives in the LOG_LOG state.
            return new LM_LOG_Writer{TimeOfDay = dtHeadTime.TimeOfDay, Event = eType,ProductCode = strProductCode, UserID = strUser, PcID = strPcName};
        }

        /// <summary>
        /// 获取从服务器上获取的时间
        /// </summary>
        /// <param name="strData">包含时间的行</param>
        /// <param name="eType">类型</param>
        private static bool GetDate(string strData, ENUM_TimeType eType, out DateTime dtDate)
        {
            // Default value when parsing fails; callers use the date only when true is returned.
            dtDate = new DateTime();

            // The date is the last space-separated word of the line; for a server start, "(" and
            // ")" are stripped from it first.
            string[] strDate = strData.Split(new char[] { ' ' });
            string strVal;
            if (eType == ENUM_TimeType.ServerStartTime)
                strVal = strDate[strDate.Length - 1].Replace("(", "").Replace(")", "");
            else
                strVal = strDate[strDate.Length - 1];

            // A failed parse is logged with the word and returns false, so the caller skips that
            // line's special handling.
            if (DateTime.TryParse(strVal, out dtDate))
                return true;
            else
            {
                if (eType == ENUM_TimeType.ServerStartTime)
                    LogHelper.WriteLog(m_strGetStartDateError + " (" + strVal + ")");
                else
                    LogHelper.WriteLog(m_strGetTimeStampError + " (" + strVal + ")");
            }

            return false;
        }

        /// <summary>
        /// 读取新增的日志数据
        /// </summary>
        private static List<string> ReadLogData(string strLogPath,LOG_LOG logData)
        {
            // Stays empty when the file is missing or reading fails, which makes AnalyseData
            // return early.
            List<string> strContent = new List<string>();

            if (!File.Exists(strLogPath))
            {
                LogHelper.WriteLog(m_strLogFileNotFound, m_errorLogPath);
                return strContent;
            }

            try
            {
                //共享访问
                FileStream logFile = new FileStream(strLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // LINES is a byte offset. When it exceeds the file's length, the file is shorter
                // than the saved position, for example after being replaced, so reading restarts
                // from byte 0.
                if (logData.LINES > logFile.Length)
                    logData.LINES = 0;

                logFile.Seek(logData.LINES, SeekOrigin.Begin);

                // Only whole lines are read: what follows the last line break (a line the server
                // is still writing) stays for the next pass.
                byte[] newData = new byte[logFile.Length - logData.LINES];
                // Read may return fewer bytes than asked, so the buffer is cut to the count
                // actually read.
                Array.Resize(ref newData, logFile.Read(newData, 0, newData.Length));
                // For example, 25 new bytes with the last '\n' at index 19 give 20 bytes to parse,
                // and the offset advances by 20. With no '\n' at all, the count is 0, nothing is
                // parsed and the offset stays.
                int iWholeLines = Array.LastIndexOf(newData, (byte)'\n') + 1;

                using (StreamReader reader = new StreamReader(new MemoryStream(newData, 0, iWholeLines)))
                {
                    Regex timeReg = new Regex(m_strTimeFilterReg);

                    while (reader.Peek() >= 0)
                    {
                        // Leading spaces and tabs are dropped before the time check, and the
                        // trimmed line is what AnalyseData parses.
                        string strTemp = reader.ReadLine().TrimStart(new char[] { ' ', '\t' });

                        if (!string.IsNullOrEmpty(strTemp) && timeReg.IsMatch(strTemp))
                        {
                            strContent.Add(strTemp);
                        }
                    }

                    // The offset advances by bytes parsed, not by lines. Convert.ToInt32 throws
                    // OverflowException if the sum exceeds Int32.MaxValue, and the catch below
                    // logs it.
                    logData.LINES = Convert.ToInt32(logData.LINES + (long)iWholeLines);

                }

                logFile.Close();
                logFile.Dispose();
                
            }
            catch (Exception ex)
            {
                // Each exception is logged; only the first one after OnStart also shows a message
                // box, because the flag is cleared once it is shown.
                LogHelper.WriteLog(m_strReadLogFileFailed + " (" + ex.Message + ")");
                
                if (GLM_Server.b_CanShowErrorDialog)
                {
                    ShowServiceMessage(m_strReadLogFileFailed, "Error");
                    GLM_Server.b_CanShowErrorDialog = false;
                }
            }

            return strContent;
        }

        /// <summary>
        /// Copies the three state fields into the writer type that DbHelper saves.
        /// </summary>
        private static LOG_LOG_Writer GetLog_Log_Writer(LOG_LOG logLog)
        {
            return new LOG_LOG_Writer
            {               
                Lines = logLog.LINES,
                LastDay = logLog.LASTDAY,
                ReplTime = logLog.REPLTIME
            };
        }

        /// <summary>
        /// 向窗口发消息
        /// </summary>
        /// <param name="strMsg">消息</param>
        /// <param name="strTitle">标题</param>
        private static void ShowServiceMessage(string strMsg, string strTitle)
        {
            // Style 0 is an OK-only message box; with bWait false the call returns without waiting
            // for a click, and the response is not read.
            int response = 0;
            WTSSendMessage(m_handle, WTSGetActiveConsoleSessionId(), strTitle, strTitle.Length, strMsg, strMsg.Length, 0, 0, out response, false);
        }
        #endregion
    }
}
