#if MAINWINDOW
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The boards that the main window opens (ActivitiesBoard, AttractionsBoard, DayUseBoard, WorkersBoard, WorkersSchedulerBoard), on the
    /// bookings of BoardsTests: each shows its board's XML through its XSL sheet (sHtml, as Mono's WebBrowser shows nothing) and routes its
    /// page's clicks. Compiled with the main window (-p:MainWindow=true), whose CSettings they need.
    /// </summary>
    public class BoardScreensTests
    {
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        private static CSettings NewSettings(CTestDb db)
        {
            return new CSettings { Token = db.Token, mdb = db.mdb };
        }

        private static XElement Cell(string sHtml, string sId)
        {
            return XDocument.Parse(sHtml).Root.Descendants("td").SingleOrDefault(td => (string)td.Attribute("id") == sId);
        }

        [Fact]
        public void ActivitiesBoardScreen_ShowsTheDaysBookings_OpensTheClickedOne_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, D);
                string sEvent = null;
                db.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => sEvent = sDesc + " " + sParam;
                using (ActivitiesBoard frm = new ActivitiesBoard(NewSettings(db), db.mdb, null))
                {
                    frm.dtDate = D;
                    frm.RefreshDisplay();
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
                }
            }
        }

        [Fact]
        public void WorkersBoardScreen_ShowsEachWorkersActivities_AndRefreshShowsANewOne()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, D);
                using (MidaLia.Forms.WorkersBoard frm = new MidaLia.Forms.WorkersBoard(NewSettings(db), db.mdb, false))
                {
                    frm.dtDate = D;
                    frm.RefreshDisplay();
                    Assert.Contains("Massage, Dana Levi (1)", (string)Cell(frm.sHtml, "Cell_1_1_0"));
                    Assert.Contains("Jacuzzi", (string)Cell(frm.sHtml, "Cell_1_2_0"));

                    db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 4, 1, 30, 1, 1)");
                    db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 4, 0, 1, 1, '2026-03-10 18:00:00', '2026-03-10 19:00:00', 1, 5)");
                    frm.RefreshDisplay();
                    Assert.Contains("Massage, Dana Levi (1)", (string)Cell(frm.sHtml, "Cell_1_4_0"));
                }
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
                using (DayUseBoard frm = new DayUseBoard(NewSettings(db), db.mdb))
                {
                    frm.dtDate = D;
                    frm.RefreshDisplay();
                    XElement[] aRooms = XDocument.Parse(frm.sHtml).Root.Descendants("tr").Where(tr => ((string)tr.Attribute("id") ?? "").StartsWith("Room_")).ToArray();
                    Assert.Equal(3, aRooms.Length);
                    XElement xCell = aRooms[0].Elements("td").Single(td => (string)td.Attribute("class") == "DayUse");
                    Assert.Contains("Dana Levi", (string)xCell);
                    Assert.Equal("4", (string)xCell.Attribute("colspan"));

                    db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus, sCheckInTime, sCheckOutTime) VALUES (1, 2, 2, 10, 103, '2026-03-10', '2026-03-09', 1, '10:00', '12:00')");
                    frm.RefreshDisplay();
                    Assert.Contains("Avi Cohen", (string)XDocument.Parse(frm.sHtml).Root.Descendants("tr").Single(tr => (string)tr.Attribute("id") == "Room_1_103"));
                }
            }
        }

        [Fact]
        public void AttractionsBoardScreen_ShowsTheDaysOrdersWithTheirTickets()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Attractions(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                using (AttractionsBoard frm = new AttractionsBoard(NewSettings(db), db.Token, db.mdb))
                {
                    frm.dtDate = D;
                    frm.RefreshDisplay();
                    XElement[] aRows = XDocument.Parse(frm.sHtml).Root.Descendants("tr").ToArray();
                    XElement xOrder = aRows.Single(tr => (string)tr.Attribute("class") == "Order");
                    Assert.Equal("Order_1_1", (string)xOrder.Attribute("id"));
                    Assert.Contains("Dana Levi", (string)xOrder);
                    Assert.Equal(new[] { "Pool", "Sauna", "Massage", "Massage" }, aRows.Where(tr => (string)tr.Attribute("class") == "Extra").Select(tr => (string)tr.Elements("td").ElementAt(1)).ToArray());
                }
            }
        }

        [Fact]
        public void WorkersSchedulerBoardScreen_ShowsTheWorkersShifts_AndAClickAddsOrCancelsOne()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName) VALUES (1, 5, 'Rina'), (1, 6, 'Tal')");
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 1, 5, 1, '2026-03-10 12:00:00', '2026-03-10 15:00:00')");
                using (WorkersSchedulerBoard frm = new WorkersSchedulerBoard(NewSettings(db), db.mdb))
                {
                    frm.dtDate = D;
                    frm.iWorkerId = 5;
                    frm.RefreshDisplay();
                    Func<string[]> Shifts = () => XDocument.Parse(frm.sHtml).Root.Descendants("td").Where(td => (string)td.Attribute("class") == "Shift")
                        .Select(td => (string)td.Attribute("onclick")).ToArray();
                    Assert.Equal(new[] { "window.external.HourClick(0, 12, 1)", "window.external.HourClick(0, 13, 1)", "window.external.HourClick(0, 14, 1)" }, Shifts());

                    frm.HourClick(1, 10, 0);
                    Assert.Equal("window.external.HourClick(1, 10, 2)", Shifts().Last());
                    frm.HourClick(0, 12, 1);
                    Assert.Equal(new[] { "window.external.HourClick(1, 10, 2)" }, Shifts());
                }
            }
        }
    }
}
#endif
