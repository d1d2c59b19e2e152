/*
 * Drives LogAnalyseHelper.AnalyseData over a growing log and checks the LM_LOG rows it writes,
 * along with the read position and last day it keeps in LOG_LOG. Each Analyse call appends lines
 * and runs one pass, so the tests with several calls check that a pass resumes where the previous
 * one stopped. One test instead checks that BaseTable reads typed properties back from a table it
 * creates.
 */
using System.IO;
using Xunit;

namespace LicenseManager.Tests
{
    [Collection("DbHelper")]
    public class LogAnalyseTests : System.IDisposable
    {
        private const string Start = " 9:00:00 (lmgrd) FlexNet Licensing (v11.16.2.0 build 242433 x64_n6) started on lmhost (IBM PC) (12/13/2026)";
        private readonly LogDatabase m_db = new LogDatabase();

        public void Dispose() { m_db.Dispose(); }

        private string[][] Events()
        {
            // Columns come back as text in this order: event, counter, product, user, comment,
            // time, so the tests index them 0 to 5.
            return m_db.Rows("SELECT EVENT, COUNTER, PRODUCTNAME, USERPC, COMMENT, LOGTIME FROM LM_LOG ORDER BY LOGKEY").ToArray();
        }

        [Fact]
        public void LogLinesBecomeLmLogRowsAndTheReadPositionIsKept()
        {
            m_db.Analyse(Start,
                " 9:00:05 (gstarlms) TIMESTAMP 12/13/2026",
                " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1",
                " 9:20:00 (gstarlms) IN: \"RENVEVEL1_2024_x\" alice@pc1");

            string[][] rows = Events();
            Assert.Equal(new[] { "Start", "TIMESTAMP", "Out", "In" }, System.Array.ConvertAll(rows, r => r[0]));
            Assert.Equal(new[] { "1", "DalveraCAD PRO", "alice@pc1" }, new[] { rows[2][1], rows[2][2], rows[2][3] });
            Assert.Equal("-1", rows[3][1]);
            Assert.StartsWith("2026-12-13 09:10:00", rows[2][5]);
            // LINES holds the number of bytes read so far, which after this pass equals the whole
            // file's length.
            Assert.Equal(new FileInfo(m_db.LogPath).Length.ToString(), m_db.Rows("SELECT LINES FROM LOG_LOG")[0][0]);
        }

        /// <summary>
        /// Its columns have short, long, bool and nullable types, so the test can check that each
        /// is read back as its own type.
        /// </summary>
        public class TypedRow : GarvaLor.BaseTable
        {
            public short NOTICE { get; set; }
            public long SIZE { get; set; }
            public bool ENABLED { get; set; }
            public int? LOGKEY { get; set; }
            public System.DateTime? LOGTIME { get; set; }
        }

        [Fact]
        public void ARowIsReadBackAsItsPropertiesTypes()
        {
            // SIZE lies beyond Int32's range, so the test checks that a long comes back whole;
            // LOGTIME is left null.
            TypedRow row = new TypedRow { NOTICE = 1, SIZE = 5000000000L, ENABLED = true, LOGKEY = 7 };
            m_db.Rows(row.GetCreateTableStr("TYPEDROW"));
            m_db.Rows(row.GetInsertRecordStr("TYPEDROW"));

            TypedRow read = new TypedRow();
            Assert.Equal(GarvaLor.ErrorStatus.eOk, read.SelectSingleLineData(GarvaLor.DbHelper.DbPath, "TYPEDROW", 1));
            // Each value must come back boxed as its property's type, so the 1 must be a short and
            // the 7 an int.
            Assert.Equal(new object[] { (short)1, 5000000000L, true, 7, null }, new object[] { read.NOTICE, read.SIZE, read.ENABLED, read.LOGKEY, read.LOGTIME });
        }

        [Fact]
        public void ASecondPassReadsOnlyWhatWasAppended()
        {
            m_db.Analyse(Start, " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1");
            // Had this pass reread the file, the start and first checkout would be stored again;
            // three rows show it began at the saved position.
            m_db.Analyse(" 9:20:00 (gstarlms) OUT: \"RENVEVEL2_2024_x\" bob@pc2");

            string[][] rows = Events();
            Assert.Equal(3, rows.Length);
            Assert.Equal("DalveraCAD STD", rows[2][2]);
        }

        [Fact]
        public void ALineEarlierThanTheLastTimeMovesToTheNextDay()
        {
            // The clock falls from 23:58:10 to 0:01:05, so the check-in is dated the following day
            // and LASTDAY moves forward with it.
            m_db.Analyse(Start.Replace(" 9:00:00", "23:58:00"),
                "23:58:10 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1",
                " 0:01:05 (gstarlms) IN: \"RENVEVEL1_2024_x\" alice@pc1");

            Assert.StartsWith("2026-12-13 23:58:10", Events()[1][5]);
            Assert.StartsWith("2026-12-14 00:01:05", Events()[2][5]);
            Assert.Equal("12/14/2026", m_db.Rows("SELECT LASTDAY FROM LOG_LOG")[0][0]);
        }

        [Fact]
        public void ALineStillBeingWrittenIsReadWhenItIsWhole()
        {
            m_db.Analyse(Start);
            // This checkout line is cut off mid-name and has no line end, and the pass that
            // follows must not store it.
            File.AppendAllText(m_db.LogPath, " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_20");
            CydaNor.LogAnalyseHelper.AnalyseData(m_db.LogPath);
            m_db.Analyse("24_x\" alice@pc1");

            string[][] rows = Events();
            Assert.Equal(new[] { "Start", "Out" }, System.Array.ConvertAll(rows, r => r[0]));
            Assert.Equal(new[] { "DalveraCAD PRO", "alice@pc1" }, new[] { rows[1][2], rows[1][3] });
        }

        [Theory]
        [InlineData("10:00:00 (lmgrd) EXITING DUE TO SIGNAL 15", "Exit")]
        [InlineData("10:00:00 (lmgrd) FlexNet Licensing (v11.16.2.0 build 242433 x64_n6) started on lmhost (IBM PC) (12/13/2026)", "Start")]
        public void AnExitOrARestartChecksInWhatIsCheckedOut(string line, string eventName)
        {
            m_db.Analyse(Start, " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1");
            // Before the Exit or new Start row, the pass adds an In row with counter -1 and
            // comment AutoCheckIn for alice's open checkout, which makes four rows.
            m_db.Analyse(line);

            string[][] rows = Events();
            Assert.Equal(4, rows.Length);
            Assert.Equal(new[] { "In", "-1", "DalveraCAD PRO", "alice@pc1", "AutoCheckIn" }, new[] { rows[2][0], rows[2][1], rows[2][2], rows[2][3], rows[2][4] });
            Assert.Equal(eventName, rows[3][0]);
        }

        [Theory]
        [InlineData(" 9:20:00 (gstarlms) IN: \"RENVEVEL1_2024_x\" alice@pc1  (SHUTDOWN)")]
        [InlineData(" 9:20:00 (gstarlms) OUT: \"OTHERCAD_2024\" alice@pc1")]
        public void AShutdownCheckInOrAnUnknownProductIsNotRecorded(string line)
        {
            // A check-in marked (SHUTDOWN), or a feature with no known product, adds no row after
            // the Start row.
            m_db.Analyse(Start, line);

            Assert.Single(Events());
        }

        [Fact]
        public void AUserFieldWithoutExactlyOneAtIsUnknown()
        {
            // Two @ signs make the user field invalid, so the fixed unknown marker is stored in
            // its place.
            m_db.Analyse(Start, " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1@lan");

            Assert.Equal("UNKNOW@UNKNOW", Events()[1][3]);
        }
    }
}
