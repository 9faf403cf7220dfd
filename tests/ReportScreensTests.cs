#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EZCommon;
using EZResMgr;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The reports screen and the statistics screen of the main window, opened by Form1 behind the licence check on the
    /// reservation tests' hotel: Dana's order of 2 nights (10-11/3/2026) in room 101 at 600; the reports show what is computed from it.
    /// </summary>
    public class ReportScreensTests
    {
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        private static CTestDb Hotel()
        {
            CTestDb db = ReservationTests.Hotel();
            db.Token.eUserPermission = eUserPermission_t.Admin;
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtCreated, dtStart, dtEnd, iNights, cPrice) VALUES (1, 1, 1, '2026-03-01', '2026-03-10', '2026-03-11', 2, 600)");
            db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iResLineId, iLineStatus, iClientId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice) VALUES " +
                "(1, 1, 1, 1, 1, 10, 101, '2026-03-10', '2026-03-11', 2, 600)");
            return db;
        }

        private static void Period(Form frm, DateTime dtStart, DateTime dtEnd)
        {
            ((DateTimePicker)frm.Controls.Find("dtpStart", true)[0]).Value = dtStart;
            ((DateTimePicker)frm.Controls.Find("dtpEnd", true)[0]).Value = dtEnd;
        }

        /// <summary>The report sRpt chosen on the reports screen for dtStart..dtEnd and opened: the HTML of the report screen it shows, with room for it.</summary>
        private static string Open(frmReports frm, CTestDb db, string sRpt, DateTime dtStart, DateTime dtEnd)
        {
            ListBox lst = (ListBox)frm.Controls.Find("lstReports", true)[0];
            lst.SelectedIndex = lst.Items.IndexOf(db.mdb.Translate(sRpt, db.Token.eLang));
            Period(frm, dtStart, dtEnd);
            frm.OpenRpt();
            using (frmSimpleHtml frmRpt = Application.OpenForms.OfType<frmSimpleHtml>().Last())
            {
                Assert.True(frmRpt.ClientSize.Height > 200, frmRpt.WindowState + " " + frmRpt.ClientSize);
                return frmRpt.sHtml;
            }
        }

        private static int Lines(string sHtml)
        {
            return sHtml.Split(new[] { "class=\"Line\"" }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void ReportsScreen_OpensAStatisticsReportOfThePeriod_EmptyForAPeriodWithNoData()
        {
            using (CTestDb db = Hotel())
                BoardScreensTests.OnMainWindow<frmReports>(db, "frmReports", (frmMain, s) => frmMain.bt_Click("frmReports"), frm =>
                {
                    string sHtml = Open(frm, db, "xmlIncome_Detailed_GroupByOrder", D.AddDays(-9), D.AddDays(20));
                    Assert.Equal(1, Lines(sHtml));
                    Assert.Contains("<td>Dana Levi</td>", sHtml);
                    Assert.Contains("<td>600</td>", sHtml);
                    Assert.Equal(0, Lines(Open(frm, db, "xmlIncome_Detailed_GroupByOrder", D.AddDays(-60), D.AddDays(-30))));
                });
        }

        [Fact]
        public void ReportsScreen_OpensALocalDataSetReportThroughThePlainSheet()
        {
            using (CTestDb db = Hotel())
                BoardScreensTests.OnMainWindow<frmReports>(db, "frmReports", (frmMain, s) => frmMain.bt_Click("frmReports"), frm =>
                {
                    string sHtml = Open(frm, db, "dsRptRoomingList", D, D.AddDays(5));
                    Assert.Equal(1, Lines(sHtml));
                    Assert.Contains("<td>Dana Levi</td>", sHtml);
                    Assert.Contains("<td>101</td>", sHtml);
                    Assert.Equal(0, Lines(Open(frm, db, "dsRptRoomingList", D.AddDays(5), D.AddDays(9))));
                });
        }

        [Fact]
        public void ReportsScreen_OpensAMenusReportThroughCOpenRpts()
        {
            using (CTestDb db = Hotel())
                BoardScreensTests.OnMainWindow<frmReports>(db, "frmReports", (frmMain, s) => frmMain.bt_Click("frmReports"), frm =>
                {
                    string sHtml = Open(frm, db, "OrdersByDtStart", D, D.AddDays(5));
                    Assert.Equal(1, Lines(sHtml));
                    Assert.Contains("<td>Dana Levi</td>", sHtml);
                });
        }

        /// <summary>The cells of the Total rows of the screen's page: the occupancy's (room-nights), then the income's, by month (cell 0: the rooms).</summary>
        private static string[][] Totals(frmStatistics frm)
        {
            return XDocument.Parse("<Page>" + frm.sHtml + "</Page>").Descendants("tr").Where(tr => (string)tr.Attribute("class") == "Total")
                .Select(tr => tr.Elements("td").Select(td => td.Value.Trim()).ToArray()).ToArray();
        }

        [Fact]
        public void StatisticsScreen_ShowsThePeriodsOccupancyAndIncome_AndComputesThemAgainWhenShownAgain()
        {
            using (CTestDb db = Hotel())
                BoardScreensTests.OnMainWindow<frmStatistics>(db, "frmStatistics", (frmMain, s) =>
                {
                    frmMain.bt_Click("frmStatistics");
                    frmStatistics frm = (frmStatistics)frmMain.IsFormOpen("frmStatistics");
                    Period(frm, new DateTime(2026, 1, 1), new DateTime(2027, 1, 1));
                    string[][] asTotals = Totals(frm);
                    Assert.Equal(new[] { "3", "2", "0" }, new[] { asTotals[0][0], asTotals[0][3], asTotals[0][4] });
                    Assert.Equal(new[] { "600", "0" }, new[] { asTotals[1][3], asTotals[1][4] });
                    db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iResLineId, iLineStatus, iClientId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice) VALUES " +
                        "(1, 1, 2, 1, 1, 20, 201, '2026-04-01', '2026-04-02', 2, 1000)");
                    frmMain.bt_Click("frmStatistics");
                }, frm =>
                {
                    string[][] asTotals = Totals(frm);
                    Assert.Equal("2", asTotals[0][4]);
                    Assert.Equal("1000", asTotals[1][4]);
                });
        }
    }
}
#endif
