using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MidaLia.Tests
{
    public class BoardsTests
    {
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        /// <summary>The cells of a board's row (a Table element) that hold a booking.</summary>
        private static XElement[] Booked(XElement Row)
        {
            return Row.Descendants("Hour").Where(h => (string)h.Element("bIsEmpty") == "0").ToArray();
        }

        private static void Rooms(CTestDb db)
        {
            db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sDesc) VALUES (1, 10, 'Suite')");
            foreach (int iRoom in new[] { 101, 102, 103 })
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, " + iRoom + ", '" + iRoom + "')");
        }

        [Fact]
        public void DayUseBoard_PlacesTheDaysGuestsInTheirRoomsAndHours()
        {
            using (CTestDb db = new CTestDb())
            {
                Rooms(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen'), (1, 3, 'Noa Bar')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus) VALUES (1, 1, 1, 1), (1, 2, 2, 1), (1, 3, 3, 0)");
                // a day use 12:00-16:00 in 101; a stay that checks out of 102 at 11:00; a cancelled order in 103
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus, sCheckInTime, sCheckOutTime) VALUES (1, 1, 10, 101, '2026-03-10', '2026-03-09', 1, '12:00', '16:00')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus) VALUES (1, 2, 10, 102, '2026-03-08', '2026-03-09', 1)");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus) VALUES (1, 3, 10, 103, '2026-03-10', '2026-03-09', 1)");

                CDayUseBoard oBoard = new CDayUseBoard(db.Token, db.mdb);
                oBoard.dtDate = D;
                XElement[] aRows = XDocument.Parse(oBoard.sXml()).Root.Elements("Table").ToArray();

                Assert.Equal(3, aRows.Length);
                XElement[] aDayUse = Booked(aRows[0]);
                Assert.Single(aDayUse);
                Assert.Equal("12", (string)aDayUse[0].Element("iHour"));
                Assert.Equal("4", (string)aDayUse[0].Element("iColspan"));
                Assert.Equal("Dana Levi", (string)aDayUse[0].Element("sClientName"));
                Assert.Equal("1", (string)aDayUse[0].Element("bDayUse"));
                XElement[] aCheckOut = Booked(aRows[1]);
                Assert.Single(aCheckOut);
                Assert.Equal("10", (string)aCheckOut[0].Element("iHour"));
                Assert.Equal("2", (string)aCheckOut[0].Element("iOrderId"));
                Assert.Empty(Booked(aRows[2]));
                Assert.Equal(2, aRows.SelectMany(Booked).Select(h => (string)h.Element("iOrderId")).Distinct().Count());
            }
        }

        [Fact]
        public void WorkersSchedulerBoard_ShowsTheWorkersActiveShiftsByDayAndHour()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 1, 5, 1, '2026-03-10 12:00:00', '2026-03-10 15:00:00')");
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 2, 5, 1, '2026-03-11 10:00:00', '2026-03-11 12:00:00')");
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 3, 5, 0, '2026-03-11 16:00:00', '2026-03-11 18:00:00')");
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 4, 6, 1, '2026-03-10 17:00:00', '2026-03-10 19:00:00')");

                CWorkersSchedulerBoard oBoard = new CWorkersSchedulerBoard(db.Token, db.mdb);
                oBoard.dtStart = D;
                oBoard.dtEnd = D.AddDays(1);
                oBoard.iWorkerItemId = 1;
                oBoard.iWorkerId = 5;
                XElement[] aDays = XDocument.Parse(oBoard.sXml()).Root.Elements("Table").ToArray();

                Assert.Equal(2, aDays.Length);
                Assert.Equal(new[] { "12", "13", "14" }, Booked(aDays[0]).Select(h => (string)h.Element("iHour")).ToArray());
                Assert.All(Booked(aDays[0]), h => Assert.Equal("1", (string)h.Element("iLineId")));
                Assert.Equal(new[] { "10", "11" }, Booked(aDays[1]).Select(h => (string)h.Element("iHour")).ToArray());
            }
        }

        [Fact]
        public void CWorkerSchudelerLine_AddsAShiftWithTheNextNumber_AndCancelsIt()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 7, 5, 1, '2026-03-10 12:00:00', '2026-03-10 15:00:00')");
                CWorkerSchudelerLine oLine = new CWorkerSchudelerLine { _mdb = db.mdb, iItemId = 1, iWorkerId = 6, dtStart = D.AddHours(9), dtEnd = D.AddHours(13) };
                Assert.True(oLine.InsUpd());
                Assert.Equal(8, oLine.iLineId);
                oLine.bActive = false;
                Assert.True(oLine.InsUpd());
                Assert.Equal(0, db.mdb.ExecuteIntScalar("SELECT bActive FROM WorkersScheduler WHERE iLineId = 8"));
                Assert.Equal(13, db.mdb.ExecuteIntScalar("SELECT datediff(hh, '2026-03-10', dtEnd) FROM WorkersScheduler WHERE iLineId = 8"));
            }
        }

        [Fact]
        public void DayUseBoard_ForADayWithNoBookings_IsEmpty()
        {
            using (CTestDb db = new CTestDb())
            {
                Rooms(db);
                CDayUseBoard oBoard = new CDayUseBoard(db.Token, db.mdb);
                oBoard.dtDate = D;
                XElement[] aRows = XDocument.Parse(oBoard.sXml()).Root.Elements("Table").ToArray();
                Assert.Equal(3, aRows.Length);
                Assert.All(aRows, r => Assert.Equal(10, r.Elements("Hour").Count()));
                Assert.Empty(aRows.SelectMany(Booked));
            }
        }
    }
}
