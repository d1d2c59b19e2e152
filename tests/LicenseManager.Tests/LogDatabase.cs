using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading;
using CydaNor;
using GarvaLor;

namespace LicenseManager.Tests
{
    /// <summary>
    /// A database made by DbHelper.Init at a temporary DbHelper.DbPath, and a license log that
    /// LogAnalyseHelper.AnalyseData reads as the service does.
    /// </summary>
    public class LogDatabase : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "lmtest_" + Guid.NewGuid().ToString("N"));

        public string LogPath { get { return Path.Combine(m_folder, "lmgrd.log"); } }

        public LogDatabase()
        {
            // The log's dates are read in the current culture, as the service account's would be.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            Directory.CreateDirectory(m_folder);
            DbHelper.DbPath = Path.Combine(m_folder, "LMDB.sqlite");
            DbHelper.Init();
            File.WriteAllText(LogPath, "");
        }

        /// <summary>Appends the lines to the log and runs one analysis pass.</summary>
        public void Analyse(params string[] lines)
        {
            File.AppendAllText(LogPath, string.Join("\n", lines) + "\n");
            LogAnalyseHelper.AnalyseData(LogPath);
        }

        /// <summary>Rows of a query, each as its columns' text.</summary>
        public List<string[]> Rows(string sql)
        {
            List<string[]> rows = new List<string[]>();
            using (SQLiteConnection conn = new SQLiteConnection("data source = " + DbHelper.DbPath))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string[] row = new string[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }
    }
}
