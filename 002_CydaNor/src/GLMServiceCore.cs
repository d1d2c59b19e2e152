/*
 * Runs the license-log analysis on background threads. Start2Watch loads the XML settings from
 * GLM_Server.env.ConfigFile and checks that the watched directory exists, then starts a first pass
 * over setting.LogPath. ProcessMethod is called when the log file changes size. It waits for the
 * pass held in m_thd to end, then starts the next pass, which also resets the refresh timer.
 * ProcessMethod therefore expects Start2Watch to have created m_thd first.
 */
using System;
using GarvaLor;
using System.IO;
using System.Threading;

namespace CydaNor
{
    public class GLMServiceCore
    {
        const string m_strXMLNotFound = "XML setting file not found";
        const string m_strDeserializeFailed = "Deserialize XML setting file failed";
        const string m_strWatchedDirectoryNotFound = "Log file not found";
        
        static string m_strErrorLogPath = AppDomain.CurrentDomain.BaseDirectory + @"ErrorLog\Error.log";

        /// <summary>
        /// Holds the latest analysis thread; each call that starts a pass replaces it.
        /// </summary>
        private static Thread m_thd = null;
    
        public static void Start2Watch()
        {
            GLMServiceSettings setting = null; 

            if (!File.Exists(GLM_Server.env.ConfigFile))
            {
                LogHelper.WriteLog(m_strXMLNotFound + "," + GLM_Server.env.ConfigFile);
                return;
            }
            else
                setting = XmlHelper.Xml2Object(GLM_Server.env.ConfigFile, typeof(GLMServiceSettings)) as GLMServiceSettings;

            if (setting == null)
            {
                LogHelper.WriteLog(m_strDeserializeFailed);
                return;
            }

            if (!Directory.Exists(setting.WatchedDirectory))
            {
                LogHelper.WriteLog(m_strWatchedDirectoryNotFound);
                return ;
            }

            m_thd = new Thread(delegate()
            {
                LogHelper.WriteLog("FileSystemWathcer AnalyseLog on service starting");
                LogAnalyseHelper.AnalyseData(setting.LogPath);
            });

            // A background thread does not keep the process alive, so a pass still running does
            // not hold up the service's exit.
            m_thd.IsBackground = true;
            m_thd.Start();
        }

        public static void ProcessMethod(string FullPath)
        {
            // Polls once a second until the previous pass has stopped, so two passes do not read
            // the log and update the saved offset at the same time; the calling timer thread
            // blocks meanwhile.
            while(true)
            {
                if(m_thd.ThreadState == ThreadState.Stopped || m_thd.ThreadState == ThreadState.Aborted)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            m_thd = new Thread(delegate()
            {
                LogHelper.WriteLog("FileSystemWathcer AnalyseLog");
                RefreshExplorer.ResetTimer();
                LogAnalyseHelper.AnalyseData(FullPath);
            });
            m_thd.IsBackground = true;
            m_thd.Start();
        }
    }
}
