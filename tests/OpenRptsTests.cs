#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using EZResMgr;
using MidaLia.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The reports that the main window's menus and events hand to COpenRpts.OpenRpt, behind the licence check: each opens the
    /// report screen with the rows that its method computes, through its XSL sheet (sHtml). Compiled with the main window.
    /// </summary>
    public class OpenRptsTests
    {
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        /// <summary>Form1 behind the licence check on the test's database; fnOpen opens a report from it as the program does (a menu's
        /// COpenRpts.OpenRpt or an event of Form1Ext); the HTML of the report screen that opened.</summary>
        private static string Report(CTestDb db, Action<Form1, CSettings> fnOpen)
        {
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            int iOpen = Application.OpenForms.OfType<frmSimpleHtml>().Count();
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
                fnOpen(frmMain, oSettings);
            Assert.Equal(iOpen + 1, Application.OpenForms.OfType<frmSimpleHtml>().Count());
            using (frmSimpleHtml frm = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                return System.Text.RegularExpressions.Regex.Replace(frm.sHtml, ">\\s+<", "><");
        }

        private static string Report(CTestDb db, string sRpt)
        {
            return Report(db, (frmMain, s) => COpenRpts.OpenRpt(s, sRpt, D, D));
        }

        private static string Event(CTestDb db, string sDesc, string sParam)
        {
            return Report(db, (frmMain, s) => Form1Ext.GeneralEvent_Event(frmMain, s, db.Token, db.mdb, sDesc, sParam));
        }

        /// <summary>The rows (class="Line") of a report's HTML.</summary>
        internal static int Lines(string sHtml)
        {
            return sHtml.Split(new[] { "class=\"Line\"" }, StringSplitOptions.None).Length - 1;
        }

        private static void Station(CTestDb db)
        {
            BoardsTests.Station(db);
            db.Token.CashRipo = new EZdb.CCashRipo(db.Token, db.mdb, db.Token.eLang);   // as CSettings.Init makes it
        }

        /// <summary>Dana's order 1 (room 101, 2 nights from D at 500, a cancelled extra and a paid invoice of 200) and Avi's order 2
        /// (room 102, a night from D at 300), and Eli's cancelled order 3.</summary>
        internal static void Orders(CTestDb db)
        {
            Station(db);
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
            db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 10, 'Double', 2)");
            db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, 101, '101'), (1, 10, 102, '102')");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen'), (1, 3, 'Eli Bar')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtCreated, dtStart, dtEnd, cPrice) VALUES (1, 1, 1, 1, '2026-03-01', '2026-03-10', '2026-03-11', 500), " +
                "(1, 2, 2, 1, '2026-03-01', '2026-03-10', '2026-03-10', 300), (1, 3, 3, 0, '2026-03-01', '2026-03-10', '2026-03-10', 900)");
            db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, iStatus, dtStart, dtEnd, iAdults, cPrice) VALUES (1, 1, 1, 10, 101, 1, '2026-03-10', '2026-03-11', 2, 500), " +
                "(1, 2, 2, 10, 102, 1, '2026-03-10', '2026-03-10', 1, 300), (1, 3, 3, 10, 102, 0, '2026-03-10', '2026-03-10', 2, 900)");
            db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iOrderId, dtDate, cTotal) VALUES (1, 7, 1, '2026-03-10', 200)");
        }

        [Fact]
        public void OrdersReports_ShowTheOrdersAndLinesOfThePeriod_OrTheOrderThatTheEventNames()
        {
            using (CTestDb db = new CTestDb())
            {
                Orders(db);
                string sBills = Report(db, "Bills");
                Assert.Equal(2, Lines(sBills));
                Assert.Contains("<td>Dana Levi</td><td>500</td><td>0</td><td>200</td>", sBills);
                Assert.DoesNotContain("Eli Bar", sBills);
                Assert.Contains("<td>2</td><td>3</td><td>800</td>", Report(db, "MonthStatistics"));
                string sOrders = Report(db, "OrdersByDtStart");
                Assert.Equal(2, Lines(sOrders));
                Assert.DoesNotContain("Eli Bar", sOrders);
                Assert.Contains("Dana Levi", Report(db, "RoomingList"));
                // kremmer: room 101's income in March
                Assert.Contains("<td>Double - 101</td><td>0</td><td>0</td><td>500</td>", Report(db, "kremmer"));

                // the order that the board's event names, with its room type
                string sSummary = Event(db, "btRptResSummary", "x;2;2");
                Assert.Contains("2 - Avi Cohen", sSummary);
                Assert.DoesNotContain("Dana Levi", sSummary);
                Assert.Equal(1, Lines(Event(db, "btMoreExceptionalOrders", "x;1;1;0")));
                // check-in labels of the day
                string sLabels = Event(db, "btCheckInLabels", "x;0;2026-03-10");
                Assert.Contains("Dana Levi", sLabels);
                Assert.Contains("Avi Cohen", sLabels);
            }
        }

        [Fact]
        public void ExtrasReports_SumTheExtrasSold_TheDrillDownOnlyTheDepartmentsExtraAndTheExceptionsTheCancelledOnes()
        {
            using (CTestDb db = new CTestDb())
            {
                Orders(db);
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, iDeptId, iSubDeptId, cPrice) VALUES (1, 30, 'Wine', 4, 41, 80), (1, 31, 'Cake', 4, 42, 20)");
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus) VALUES (1, 1, 1, 30, 2, 80, 1), (1, 1, 1, 31, 1, 20, 1), (1, 2, 2, 31, 3, 20, 2)");

                string sItem = Event(db, "btDrillDown_RestStatItem", "x;4;30;2026-03-10;2026-03-10");
                Assert.Equal(1, Lines(sItem));
                Assert.Contains("<td>Wine</td><td>2</td><td>80</td>", sItem);
                Assert.Equal(1, Lines(Event(db, "btDrillDown_RestStatSubDept", "x;4;42;2026-03-10;2026-03-10")));
                string sExceptions = Event(db, "RestRptExceptions", "");
                Assert.Equal(0, Lines(sExceptions));
                Assert.Contains("<td>Cake</td><td>3</td>", Report(db, (f, s) => COpenRpts.OpenRpt(s, "RestRptExceptions", D, D)));
                string sServices = Report(db, "RptServices");
                Assert.Contains("<td>Wine</td><td>30</td><td>160</td><td>2</td>", sServices);
                Assert.Contains("<td>Cake</td><td>31</td><td>20</td><td>1</td>", sServices);
                // the services report's drill-down into an extra: its orders
                Assert.Contains("<td>Wine</td>", Event(db, "btMoreRptServices", "x;30;0;2026-03-10;2026-03-10"));
            }
        }

        [Fact]
        public void ActivitiesAndMarketingReports_ShowTheGroupsTiming_TheWorkersOfTheKind_AndTheInquiries()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, DateTime.Today);
                Assert.Contains("Dana Levi", Event(db, "btPrintGroupTiming", "x;1"));
                string sWorkers = Event(db, "RptServiceWorkers", "1");
                Assert.Contains("<td>5</td><td>Rina</td><td>1</td><td>1</td><td>1</td>", sWorkers);
                Assert.Equal(2, Lines(sWorkers));
                Assert.Equal(0, Lines(Event(db, "RptServiceWorkers", "2")));

                db.Exec("INSERT INTO MarketingHeader (iItemId, iLineId, iAdvertiserId, iClientId, iMarketingStatus, sDesc) VALUES (1, 1, 7, 1, 255, 'Wedding'), (1, 2, 8, 2, 1, 'Trip')");
                db.Exec("INSERT INTO MarketingLines (iItemId, iLineId, iHeaderLineId, iStatus, iNextStatus, dtStatus) VALUES (1, 1, 1, 255, 3, '2026-03-10'), (1, 2, 2, 1, 0, '2026-03-10')");
                Assert.Equal(2, Lines(Report(db, "LMS")));
                string sCampaign = Event(db, "btMoreMarketingMgr", "x;1;255;7;2026-03-01;2026-03-31");
                Assert.Equal(1, Lines(sCampaign));
                Assert.Contains("Wedding", sCampaign);
                // the inquiries closed in the period, by their reason
                db.Exec("INSERT INTO tblStatus (iStatusId, sTblName, sDesc) VALUES (3, 'MarketingLines.Reasons', 'Too dear')");
                Assert.Contains("<td>Too dear</td><td>1</td><td>3</td>", Event(db, "btClosedInquiries", "x;1;2026-03-01;2026-03-31"));
            }
        }

        [Fact]
        public void EveryMenuReport_OnAPeriodWithNoData_OpensEmpty()
        {
            using (CTestDb db = new CTestDb())
            {
                Station(db);
                string sErrLog = EZMisc.CLogger.GetDefaultDataDir() + "ErrLog.txt";
                int iErrLog = System.IO.File.Exists(sErrLog) ? System.IO.File.ReadAllText(sErrLog).Length : 0;
                foreach (string sRpt in new[] { "ActionsInquiriesToNextStatus", "AptMng", "Bills", "CashRegRibbon", "DailyServices", "EZCredit", "LMS", "MonthStatistics",
                    "RestRptExceptions", "RoomingList", "RptActivities_GroupTiming", "RptExtraOrders", "RptMarketingLines", "RptResLines_AsIs", "RptResSummary",
                    "RptServiceWorkers", "RptServices", "btDrillDown_RestStatItem", "btDrillDown_RestStatSubDept", "kremmer", "dinningRoom", "DailyDinningRoom", "kitchen",
                    "CanceledOrders", "OrdersByDtCreated", "OrdersByDtStart", "Agents", "MailsLog", "Cleanings", "CleaningsTotals", "Nationality", "CheckInLabes", "Coupons", "RptOffLineToOnLine" })
                    Assert.Equal(0, Lines(Report(db, sRpt)));
                Assert.DoesNotContain("COpenRpts", System.IO.File.Exists(sErrLog) ? System.IO.File.ReadAllText(sErrLog).Substring(iErrLog) : "");
            }
        }
    }
}
#endif
