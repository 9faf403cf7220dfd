#if MAINWINDOW
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The boards that the main window opens, each opened by Form1 behind the licence check on the bookings of BoardsTests: each
    /// shows its board's XML through its XSL sheet (sHtml, as Mono's WebBrowser shows nothing) or its grid, and routes its page's clicks.
    /// Compiled with the main window (-p:MainWindow=true).
    /// </summary>
    public class BoardScreensTests
    {
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        /// <summary>Form1 behind the licence check (kept till next year) on the test's database; fnOpen opens a screen from it as the program
        /// does, fnTest is run on the screen named sName that Form1 then finds open. Both are disposed after.</summary>
        internal static void OnMainWindow<T>(CTestDb db, string sName, Action<Form1, CSettings> fnOpen, Action<T> fnTest) where T : Form
        {
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            Form1 frmMain = new Form1(oSettings, new frmPre(oSettings));
            try
            {
                fnOpen(frmMain, oSettings);
                using (T frm = (T)frmMain.IsFormOpen(sName))
                    fnTest(frm);
            }
            finally { frmMain.Dispose(); }
        }

        /// <summary>A click on the item sItem of the main window's actions menu.</summary>
        internal static void Menu(Form1 frmMain, string sItem)
        {
            ((ToolStripMenuItem)((MenuStrip)frmMain.Controls.Find("menuStrip1", true)[0]).Items["actionsToolStripMenuItem"]).DropDownItems[sItem].PerformClick();
        }

        private static XElement Cell(string sHtml, string sId)
        {
            return XDocument.Parse(sHtml).Root.Descendants("td").SingleOrDefault(td => (string)td.Attribute("id") == sId);
        }

        internal static DataTable Grid(Form frm, string sName)
        {
            return (DataTable)((DataGridView)frm.Controls.Find(sName, true)[0]).DataSource;
        }

        [Fact]
        public void ActivitiesBoardScreen_ShowsTheDaysBookings_OpensTheClickedOne_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, D);
                string sEvent = null;
                db.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => sEvent = sDesc + " " + sParam;
                OnMainWindow<ActivitiesBoard>(db, "ActivitiesBoard", (frmMain, s) => frmMain.bt_Click("ActivitiesBoard"), frm =>
                {
                    frm.dtDate = D;
                    XElement xCell = Cell(frm.sHtml, "Cell_1_1_0");
                    Assert.Contains("Dana Levi", (string)xCell);
                    Assert.Equal("2", (string)xCell.Attribute("colspan"));
                    Assert.Null(Cell(frm.sHtml, "Cell_1_3_0"));

                    Assert.Equal("window.external.ShowOrder(1, 1)", (string)xCell.Attribute("onclick"));
                    frm.ShowOrder(1, 1);
                    Assert.Equal("btShowReservationForm 1;1;0", sEvent);

                    db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart, iNights) VALUES (1, 3, 2, 1, '2026-03-10', 1)");
                    db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 4, 3, 30, 1, 1)");
                    db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty) VALUES (1, 4, 0, 1, 2, '2026-03-10 18:00:00', '2026-03-10 19:00:00', 1)");
                    frm.RefreshDisplay();
                    Assert.Contains("Avi Cohen", (string)Cell(frm.sHtml, "Cell_1_4_0"));
                });
            }
        }

        [Fact]
        public void WorkersBoardScreen_ShowsEachWorkersActivities_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, D);
                OnMainWindow<MidaLia.Forms.WorkersBoard>(db, "WorkersBoard",
                    (frmMain, s) => Form1Ext.GeneralEvent_Event(frmMain, s, db.Token, db.mdb, "btWorkersBoard", "1;2026-03-10;false"), frm =>
                {
                    Assert.Contains("Massage, Dana Levi (1)", (string)Cell(frm.sHtml, "Cell_1_1_0"));
                    Assert.Contains("Jacuzzi", (string)Cell(frm.sHtml, "Cell_1_2_0"));

                    db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 4, 1, 30, 1, 1)");
                    db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 4, 0, 1, 1, '2026-03-10 18:00:00', '2026-03-10 19:00:00', 1, 5)");
                    frm.RefreshDisplay();
                    Assert.Contains("Massage, Dana Levi (1)", (string)Cell(frm.sHtml, "Cell_1_4_0"));
                });
            }
        }

        [Fact]
        public void DayUseBoardScreen_ShowsTheDaysGuestsInTheirRooms_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Rooms(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus) VALUES (1, 1, 1, 1), (1, 2, 2, 1)");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus, sCheckInTime, sCheckOutTime) VALUES (1, 1, 1, 10, 101, '2026-03-10', '2026-03-09', 1, '12:00', '16:00')");
                OnMainWindow<DayUseBoard>(db, "DayUseBoard", (frmMain, s) => frmMain.bt_Click("DayUseBoard"), frm =>
                {
                    frm.dtDate = D;
                    XElement[] aRooms = XDocument.Parse(frm.sHtml).Root.Descendants("tr").Where(tr => ((string)tr.Attribute("id") ?? "").StartsWith("Room_")).ToArray();
                    Assert.Equal(3, aRooms.Length);
                    XElement xCell = aRooms[0].Elements("td").Single(td => (string)td.Attribute("class") == "DayUse");
                    Assert.Contains("Dana Levi", (string)xCell);
                    Assert.Equal("4", (string)xCell.Attribute("colspan"));

                    db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus, sCheckInTime, sCheckOutTime) VALUES (1, 2, 2, 10, 103, '2026-03-10', '2026-03-09', 1, '10:00', '12:00')");
                    frm.RefreshDisplay();
                    Assert.Contains("Avi Cohen", (string)XDocument.Parse(frm.sHtml).Root.Descendants("tr").Single(tr => (string)tr.Attribute("id") == "Room_1_103"));
                });
            }
        }

        [Fact]
        public void AttractionsBoardScreen_ShowsTheDaysOrdersWithTheirTickets_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Attractions(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 3, 'Noa Bar')");
                OnMainWindow<AttractionsBoard>(db, "AttractionsBoard", (frmMain, s) => frmMain.bt_Click("AttractionsBoard"), frm =>
                {
                    frm.dtDate = D;
                    XElement[] aRows = XDocument.Parse(frm.sHtml).Root.Descendants("tr").ToArray();
                    XElement xOrder = aRows.Single(tr => (string)tr.Attribute("class") == "Order");
                    Assert.Equal("Order_1_1", (string)xOrder.Attribute("id"));
                    Assert.Contains("Dana Levi", (string)xOrder);
                    Assert.Equal(new[] { "Pool", "Sauna", "Massage", "Massage" }, aRows.Where(tr => (string)tr.Attribute("class") == "Extra").Select(tr => (string)tr.Elements("td").ElementAt(1)).ToArray());

                    db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart) VALUES (1, 3, 3, 1, '2026-03-10')");
                    db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus, dtValue, sTiming) VALUES (1, 5, 3, 50, 1, 1, '2026-03-10', '11:00')");
                    frm.RefreshDisplay();
                    Assert.Contains("Noa Bar", (string)XDocument.Parse(frm.sHtml).Root.Descendants("tr").Single(tr => (string)tr.Attribute("id") == "Order_1_3"));
                });
            }
        }

        [Fact]
        public void WorkersSchedulerBoardScreen_ShowsTheWorkersShifts_AndAClickAddsOrCancelsOne()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName) VALUES (1, 5, 'Rina'), (1, 6, 'Tal')");
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 1, 5, 1, '2026-03-10 12:00:00', '2026-03-10 15:00:00')");
                OnMainWindow<WorkersSchedulerBoard>(db, "WorkersSchedulerBoard", (frmMain, s) => Menu(frmMain, "workereSchedulerBoardToolStripMenuItem"), frm =>
                {
                    frm.dtDate = D;
                    frm.iWorkerId = 5;
                    Func<string[]> Shifts = () => XDocument.Parse(frm.sHtml).Root.Descendants("td").Where(td => (string)td.Attribute("class") == "Shift")
                        .Select(td => (string)td.Attribute("onclick")).ToArray();
                    Assert.Equal(new[] { "window.external.HourClick(0, 12, 1)", "window.external.HourClick(0, 13, 1)", "window.external.HourClick(0, 14, 1)" }, Shifts());

                    frm.HourClick(1, 10, 0);
                    Assert.Equal("window.external.HourClick(1, 10, 2)", Shifts().Last());
                    frm.HourClick(0, 12, 1);
                    Assert.Equal(new[] { "window.external.HourClick(1, 10, 2)" }, Shifts());
                });
            }
        }

        [Fact]
        public void AirPortBoardScreen_ShowsThePoolsWaitingLateAndInUse_AndAClickReturnsAResource()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.AirPort(db, DateTime.Now);
                OnMainWindow<MidaLia.Forms.ActvAirPortBoard>(db, "ActvAirPortBoard", (frmMain, s) => frmMain.bt_Click("ActvAirPortBoard"), frm =>
                {
                    frm.RefreshDisplay();
                    XElement xBoard = XDocument.Parse(frm.sHtml).Root;
                    Func<string, XElement> Row = sId => xBoard.Descendants("tr").SingleOrDefault(tr => (string)tr.Attribute("id") == sId);
                    Assert.Contains("Noa Bar (3)", (string)Row("Waiting_1_3_0"));
                    Assert.Contains("Avi Cohen (2)", (string)Row("Late_12"));
                    Assert.Equal("window.external.ReturnResource(3, 12)", (string)Row("Late_12").Attribute("onclick"));

                    frm.ReturnResource(3, 12);
                    Assert.Contains("12;1;1;3;0;0", db.mdb.GetParamLong(1, "sResourcesPool"));
                    xBoard = XDocument.Parse(frm.sHtml).Root;
                    Assert.Null(Row("Late_12"));
                    Assert.NotNull(Row("InUse_11"));
                });
            }
        }

        [Fact]
        public void PlanningAndCheckInOutBoards_ShowTodaysActiveReservationLines_DeparturesTheDayAfterTheirLastNight()
        {
            using (CTestDb db = new CTestDb())
            {
                DateTime dtToday = DateTime.Today;
                BoardsTests.Rooms(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen'), (1, 3, 'Noa Bar'), (1, 4, 'Gil Ron')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus, iClientId, iStatus) VALUES "
                    + "(1, 1, 10, 101, '" + dtToday.ToString("yyyy-MM-dd") + "', '" + dtToday.AddDays(2).ToString("yyyy-MM-dd") + "', 1, 1, 1), "
                    + "(1, 2, 10, 102, '" + dtToday.AddDays(-2).ToString("yyyy-MM-dd") + "', '" + dtToday.ToString("yyyy-MM-dd") + "', 1, 2, 1), "
                    + "(1, 3, 10, 103, '" + dtToday.AddDays(-3).ToString("yyyy-MM-dd") + "', '" + dtToday.AddDays(-1).ToString("yyyy-MM-dd") + "', 1, 3, 1), "
                    + "(1, 4, 10, 103, '" + dtToday.ToString("yyyy-MM-dd") + "', '" + dtToday.AddDays(1).ToString("yyyy-MM-dd") + "', 1, 4, 0)");   // cancelled
                Func<DataTable, string[]> Names = tbl => tbl.Rows.Cast<DataRow>().Select(dr => dr["sFullName"].ToString()).ToArray();
                OnMainWindow<MidaLia.Forms.PlanningBoard>(db, "PlanningBoard", (frmMain, s) => frmMain.bt_Click("PlanningBoard"), frm =>
                {
                    frm.RefreshDisplay();   // its Load: an MDI child of a main window not shown is not loaded
                    Assert.Equal(new[] { "Dana Levi", "Avi Cohen" }, Names(Grid(frm, "gvPlan")));
                });
                OnMainWindow<EZResMgr.Forms.CheckInOutBoard>(db, "CheckInOutBoard", (frmMain, s) => Menu(frmMain, "checkInOutBoardToolStripMenuItem"), frm =>
                {
                    Assert.Equal(new[] { "Dana Levi" }, Names(Grid(frm, "gvCheckIn")));
                    Assert.Equal(new[] { "Noa Bar" }, Names(Grid(frm, "gvCheckOut")));
                });
            }
        }
    }
}
#endif
