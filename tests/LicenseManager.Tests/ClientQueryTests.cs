/*
 * Fills a fresh database with owned counts and real log-analysis passes, then reads it back
 * through the DbHelper queries the client makes: owned maxima, usage, per-user details, last
 * checkout time and the step chart. Each test gets a new LogDatabase, which points the static
 * DbHelper.DbPath at a new file, and the shared collection keeps such tests from running at once.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Charts;
using GarvaLor;
using Xunit;

namespace LicenseManager.Tests
{
    /// <summary>
    /// The DbHelper calls that the client's MainWindow makes, on a database filled through the
    /// service's log analysis.
    /// </summary>
    [Collection("DbHelper")]
    public class ClientQueryTests : System.IDisposable
    {
        private readonly LogDatabase m_db = new LogDatabase();

        public void Dispose() { m_db.Dispose(); }

        [Fact]
        public void OwnedCountsAndCurrentUsageAreReadBack()
        {
            Assert.Equal(ErrorStatus.eOk, DbHelper.UpdateProductLicences("DalveraCAD PRO", "3", 1));
            // alice@pc1 checks out at 9:10, bob@pc2 checks out at 9:20 and checks in at 9:30, so
            // one seat of the PRO edition stays in use.
            m_db.Analyse(" 9:00:00 (lmgrd) FlexNet Licensing (v11.16.2.0 build 242433 x64_n6) started on lmhost (IBM PC) (12/13/2026)",
                " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1",
                " 9:20:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" bob@pc2",
                " 9:30:00 (gstarlms) IN: \"RENVEVEL1_2024_x\" bob@pc2");

            DataTable dt;
            Assert.Equal(ErrorStatus.eOk, DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.ProLiceces, ProductOem.GCAD));
            Assert.Equal("3", dt.Select("ProductName = 'DalveraCAD PRO'")[0]["Maximum"].ToString());
            int licence;
            Assert.Equal(ErrorStatus.eOk, DbHelper.SelectProductLicences("DalveraCAD PRO", out licence));
            Assert.Equal(3, licence);

            // Using counts only open checkouts: two OUT lines minus one IN line gives 1.
            Assert.Equal(ErrorStatus.eOk, DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.ProUsingStatus));
            Assert.Equal("1", dt.Select("ProductName = 'DalveraCAD PRO'")[0]["Using"].ToString());

            // Only alice@pc1 still holds a seat, so exactly one details row is expected.
            Assert.Equal(ErrorStatus.eOk, DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.ProUsingDetails));
            Assert.Equal(new object[] { "alice@pc1", "DalveraCAD PRO", "Using" }, dt.Rows.Cast<DataRow>().Single().ItemArray.Take(3).ToArray());

            // The first cell is alice's checkout time, dated from the start line because the OUT
            // line carries only a clock time.
            Assert.Equal(ErrorStatus.eOk, DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.QueryLastLogtime, ProductOem.kInvalid, "alice@pc1", "DalveraCAD PRO"));
            Assert.StartsWith("2026-12-13 09:10:00", dt.Rows[0][0].ToString());

            Dictionary<string, List<CLineData>> chart;
            Assert.Equal(ErrorStatus.eOk, DbHelper.GetStepChartsData(ProductOem.GCAD, out chart));
            // The test expects one point per OUT or IN event, each holding the in-use count after
            // that event: 9:10 gives 1, 9:20 gives 2 and 9:30 gives 1, and the start line adds no
            // point.
            Assert.Equal(new[] { 1, 2, 1 }, chart["DalveraCAD PRO"].Select(p => p.m_nCount).ToArray());
            Assert.Equal(new System.DateTime(2026, 12, 13, 9, 20, 0), chart["DalveraCAD PRO"][1].m_time);
        }

        [Fact]
        public void EachProductShowsItsOwnCountAndTheChartOnlyTheEditionsProducts()
        {
            DbHelper.UpdateProductLicences("DalveraCAD PRO", "3", 1);
            DbHelper.UpdateProductLicences("DalveraCAD STD", "5", 1);
            DbHelper.UpdateProductLicences("QUAVIREL PRO", "7", 1);
            m_db.Analyse(" 9:00:00 (lmgrd) FlexNet Licensing (v11.16.2.0 build 242433 x64_n6) started on lmhost (IBM PC) (12/13/2026)",
                " 9:10:00 (gstarlms) OUT: \"RENVEVEL1_2024_x\" alice@pc1",
                " 9:20:00 (gstarlms) OUT: \"RENVEVEL2_2024_x\" bob@pc2");

            DataTable dt;
            // The STD edition shows its own Maximum of 5, not the PRO edition's 3, even though
            // both are in use.
            DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.ProUsingStatus);
            Assert.Equal("5", dt.Select("ProductName = 'DalveraCAD STD'")[0]["Maximum"].ToString());

            Dictionary<string, List<CLineData>> chart;
            DbHelper.GetStepChartsData(ProductOem.GCAD, out chart);
            // Only the two products that were checked out appear as keys; the product given 7 does
            // not appear.
            Assert.Equal(new[] { "DalveraCAD PRO", "DalveraCAD STD" }, chart.Keys.OrderBy(k => k).ToArray());
        }

        [Fact]
        public void AnOwnedCountForAnUnknownProductIsRefused()
        {
            Assert.Equal(ErrorStatus.eInvalidData, DbHelper.UpdateProductLicences("No Such Product", "3", 1));
        }

        [Fact]
        public void TheProductListHoldsOnlyTheEditionsGroup()
        {
            DataTable dt;
            DbHelper.QueryDataByQueryType(out dt, ENUM_QueryType.ProLiceces, ProductOem.GCAD);

            // On a database with no counts set, the group already holds exactly these three names;
            // they are sorted because row order is not asserted.
            Assert.Equal(new[] { "DalveraCAD Mechanical", "DalveraCAD PRO", "DalveraCAD STD" },
                dt.Rows.Cast<DataRow>().Select(r => r["ProductName"].ToString()).OrderBy(n => n).ToArray());
        }
    }
}
