/*
 * Appends a time-stamped error line to a log file, creating the folder and the file first, and
 * falls back to a default log under the application's base directory.
 */
using System;
using System.IO;

namespace GarvaLor
{
    public class LogHelper
    {
        public LogHelper() { }

        public static void WriteLog(string strLogContent, string strLogPath = "")
        {

            if (strLogPath == "")
            {
                // An empty path selects ErrorLog\Error.log under the base directory.
                strLogPath = AppDomain.CurrentDomain.BaseDirectory + "ErrorLog\\Error.log";
            }

            //判断文件除去文件名剩余部分是否存在
            
            string strFolder = strLogPath.Remove(strLogPath.LastIndexOf('\\'));
            if (!Directory.Exists(strFolder))
                Directory.CreateDirectory(strFolder);

            // 显式创建文件，再追加内容，避免日志丢失
            if (!File.Exists(strLogPath))
                File.Create(strLogPath).Dispose();

            // Each entry is the local time in the full date and time pattern, then Error:, the
            // text and CRLF, encoded with Encoding.Default.
            string szLogText = DateTime.Now.ToString("F") + " Error:" + strLogContent + "\r\n";
            byte[] bytesLogTemp = System.Text.Encoding.Default.GetBytes(szLogText);

            try
            {
                using (FileStream fileStream = new FileStream(strLogPath, FileMode.Append))
                {
                    fileStream.Write(bytesLogTemp, 0, bytesLogTemp.Length);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
            catch (Exception erro)
            {
                // A failure on a custom path is logged once to the default log; a failure on the
                // default log itself is dropped, which stops the recursion.
                if (strLogPath != AppDomain.CurrentDomain.BaseDirectory + "ErrorLog\\Error.log")
                    WriteLog(erro.Message, "");
            }
        }
    }
}
