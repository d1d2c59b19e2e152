/*
 * Watches the license log by its size. Start2Refresh loads the same XML settings as
 * GLMServiceCore, records the current length of LogPath and starts a 10-second timer. Each tick
 * compares the length with the last one seen and, on any change, calls
 * GLMServiceCore.ProcessMethod to analyse the new data. lLogFileLength and m_serSetting are shared
 * between setup and the timer thread, and StopRefreshing disposes the timer so no further ticks
 * are scheduled.
 */
using System;
using System.IO;
using GarvaLor;
using System.Timers;

namespace CydaNor
{
    public class RefreshExplorer
    {
        const string m_strXMLNotFound = "XML setting file not found";
        const string m_strDeserializeFailed = "Deserialize XML setting file failed";
        const string m_strWatchedDirectoryNotFound = "Log file not found";

        static string m_strErrorLogPath = AppDomain.CurrentDomain.BaseDirectory + @"ErrorLog\Error.log";

        private static Timer m_timer = null;
        /// <summary>
        /// -1 means the length is unknown, e.g. the file could not be read, so the next readable
        /// length counts as a change.
        /// </summary>
        private static long lLogFileLength = -1;

        private static GLMServiceSettings m_serSetting = null;
        
        public static void Start2Refresh()
        {
            if (!File.Exists(GLM_Server.env.ConfigFile))
            {
                LogHelper.WriteLog(m_strXMLNotFound + "," + GLM_Server.env.ConfigFile);
                return;
            }                
            else
                m_serSetting = XmlHelper.Xml2Object(GLM_Server.env.ConfigFile, typeof(GLMServiceSettings)) as GLMServiceSettings;

            if (m_serSetting == null)
            {
                LogHelper.WriteLog(m_strDeserializeFailed);
                return;
            }

            if (!Directory.Exists(m_serSetting.WatchedDirectory))
            {
                LogHelper.WriteLog(m_strWatchedDirectoryNotFound);
                return;
            }

            //设初始值 防止首次判输出日志文件修改信息
            try
            {
                // Starting from the current length keeps the first tick from repeating the pass
                // Start2Watch starts. If the file cannot be read, -1 makes the first readable
                // length trigger a pass.
                FileInfo info = new FileInfo(m_serSetting.LogPath);
                lLogFileLength = info.Length;                
            }
            catch(Exception ex)
            {
                lLogFileLength = -1;
            }

            LogHelper.WriteLog("Log file initialization: " + lLogFileLength.ToString());            

            // AutoReset is on by default, so Elapsed fires every 10 seconds on a thread-pool
            // thread until the timer is stopped.
            m_timer = new Timer(1000 * 10);

            m_timer.Elapsed += new ElapsedEventHandler(M_timer_Elapsed);

            m_timer.Start();
        }

        public static void StopRefreshing()
        {
            if(m_timer != null)
            {
                m_timer.Stop();
                m_timer.Enabled = false;
                m_timer.Dispose();
                m_timer = null;
            }
        }

        public static void ResetTimer()
        {
 	        // Setting Interval on a running timer restarts its count, so the next tick comes a
 	        // full 10 seconds after a pass begins.
 	        if(m_timer != null)
                m_timer.Interval = 1000 * 10;
        }

        static void M_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                FileInfo info = new FileInfo(m_serSetting.LogPath);
                
                // Any difference triggers a pass, shrinking included: 1000 to 1200 bytes starts
                // one, and ReadLogData then reads from the saved offset.
                if (lLogFileLength != info.Length)
                {
                    lLogFileLength = info.Length;
                    LogHelper.WriteLog("Log file size changed: " + lLogFileLength.ToString());
                    GLMServiceCore.ProcessMethod(m_serSetting.LogPath);                
                }                
            }
            catch(Exception ex)
            {
                // Only the first failure in a row is logged. After it the length is -1, so
                // repeated errors stay quiet until the file is readable again, and that length
                // then counts as a change.
                if (lLogFileLength >= 0)
                    LogHelper.WriteLog(ex.Message);

                lLogFileLength = -1;
            }

        }
    }
}
