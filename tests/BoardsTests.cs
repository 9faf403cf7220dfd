/*
 * Tests the boards' XML builders and in-memory lists against a test database. Fixtures insert rows
 * through CTestDb.Exec. Each test then builds a board or list for the fixed day D, or for a day
 * relative to today, and checks which cells or rows hold which bookings, by parsing the XML or
 * reading the DataView. Activities, AirPort and Attractions first call Station to give the token
 * its property and cache; Rooms and the workers scheduler tests write their rows straight away.
 * Each test makes its own CTestDb and disposes it at the end, so no rows carry over between tests.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MidaLia.Tests
{
    public class BoardsTests
    {
        /// <summary>
        /// Several fixtures and tests write '2026-03-10' as a literal, so those rows line up only
        /// with this day, not with the dtDay a fixture is given.
        /// </summary>
        private static readonly DateTime D = new DateTime(2026, 3, 10);

        /// <summary>The cells of a board's row (a Table element) that hold a booking.</summary>
        private static XElement[] Booked(XElement Row)
        {
            // A cell counts as booked only where its bIsEmpty child reads "0"; a cell with no
            // bIsEmpty gives null and is left out. Descendants reaches Hour cells at any depth, so
            // this works on a whole Table or on one QtyLine.
            return Row.Descendants("Hour").Where(h => (string)h.Element("bIsEmpty") == "0").ToArray();
        }

        /// <summary>The station as CSettings sets it up: its property in lstItems and the tables' cache on its database.</summary>
        internal static void Station(CTestDb db)
        {
            // Every fixture row uses iItemId 1, so the boards read this item.
            db.Token.lstItems.Add(new EZCommon.CItem { iItemId = 1, iParentItemId = 1 });
            db.Token.iLoginItemId = 1;
            // The cache is built over the same mdb the tests write to, so rows inserted after this
            // are still in the database it reads.
            db.Token.Cash = new EZBrain.Cash.CCash(new EZdb.CDBInterface(db.mdb));
        }

        /// <summary>Two activities (massage: 2 places, with a worker; jacuzzi: 1 place), a worker, and Dana's order of a massage 12:00-14:00
        /// with Rina and a jacuzzi 16:00-17:00 on D; a cancelled order's massage at 12:00.</summary>
        internal static void Activities(CTestDb db, DateTime dtDay)
        {
            Station(db);
            // Massage has iQty 2, which is why its row is expected to split into two QtyLine rows.
            db.Exec("INSERT INTO ActivitiesTypes (iItemId, iActivityId, sDesc, iQty, iSort, iType, iDeptId) VALUES (1, 1, 'Massage', 2, 1, 4, 3), (1, 2, 'Jacuzzi', 1, 2, 0, 3)");
            db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName, sColor, iWorkerType) VALUES (1, 5, 'Rina', 'blue', 1), (1, 6, 'Tal', 'green', 1)");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen')");
            // Order 2 has iStatus 0, the cancelled order; its massage below is expected to appear
            // on no board.
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart, iNights) VALUES (1, 1, 1, 1, '" + dtDay.ToString("yyyy-MM-dd") + "', 1), (1, 2, 2, 0, '" + dtDay.ToString("yyyy-MM-dd") + "', 1)");
            db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc) VALUES (1, 30, 'Spa')");
            db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 1, 1, 30, 1, 1), (1, 2, 1, 30, 1, 1), (1, 3, 2, 30, 1, 1)");
            // Massage 12:00-14:00 with Rina (worker 5, blue): two hours, so the board tests expect
            // one cell at hour 12 with colspan 2.
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 1, 0, 1, 1, '" + dtDay.ToString("yyyy-MM-dd") + " 12:00:00', '" + dtDay.ToString("yyyy-MM-dd") + " 14:00:00', 1, 5)");
            // Jacuzzi 16:00-17:00 with Tal (worker 6, green): one hour, so one cell at hour 16
            // with colspan 1.
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 2, 0, 1, 2, '" + dtDay.ToString("yyyy-MM-dd") + " 16:00:00', '" + dtDay.ToString("yyyy-MM-dd") + " 17:00:00', 1, 6)");
            // The cancelled order's massage at 12:00-13:00. It overlaps Dana's, so if it were
            // wrongly kept it would fill the massage row's second line.
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 3, 0, 1, 1, '" + dtDay.ToString("yyyy-MM-dd") + " 12:00:00', '" + dtDay.ToString("yyyy-MM-dd") + " 13:00:00', 1, 6)");
        }

        private static XElement ActivitiesBoardXml(CTestDb db, DateTime dtDate)
        {
            // Several tests share this helper so that they read the board through the same fixed
            // arguments and differ only in the day.
            CActivitiesBoard oBoard = new CActivitiesBoard(db.Token, db.mdb);
            oBoard.dtDate = dtDate;
            return XDocument.Parse(oBoard.sXml(-1, true, 27, false, 0, EZCommon.eActvBoardDisplay_t.Draft, false)).Root;
        }

        [Fact]
        public void ActivitiesBoard_PlacesEachBookedActivityInItsRowAndHours_WithItsWorker()
        {
            using (CTestDb db = new CTestDb())
            {
                Activities(db, D);
                XElement[] aRows = ActivitiesBoardXml(db, D).Elements("Table").ToArray();

                Assert.Equal(new[] { "Massage", "Jacuzzi" }, aRows.Select(r => (string)r.Element("sDesc")).ToArray());
                // Dana's massage is expected in the first of the two lines and nowhere else.
                XElement[] aMassage = aRows[0].Elements("QtyLine").ToArray();
                Assert.Equal(2, aMassage.Length);
                XElement[] aBooked = Booked(aMassage[0]);
                Assert.Single(aBooked);
                Assert.Equal("12", (string)aBooked[0].Element("iHour"));
                Assert.Equal("2", (string)aBooked[0].Element("iColspan"));
                Assert.Equal("1", (string)aBooked[0].Element("iOrderId"));
                Assert.Equal("Dana Levi", (string)aBooked[0].Element("sClientName"));
                Assert.Equal("blue", (string)aBooked[0].Element("sWorkerColor"));
                Assert.Contains("Rina", (string)aBooked[0].Element("sTitle"));
                // The second line stays empty because order 2's overlapping massage belongs to a
                // cancelled order.
                Assert.Empty(Booked(aMassage[1]));
                // Booked is called on the whole jacuzzi Table, so the test does not depend on how
                // many lines its one place is drawn in.
                XElement[] aJacuzzi = Booked(aRows[1]);
                Assert.Single(aJacuzzi);
                Assert.Equal("16", (string)aJacuzzi[0].Element("iHour"));
                Assert.Equal("1", (string)aJacuzzi[0].Element("iColspan"));
            }
        }

        [Fact]
        public void WorkersBoard_PlacesEachBookedActivityInItsWorkersRowAndHours_WithinTheirShifts()
        {
            using (CTestDb db = new CTestDb())
            {
                Activities(db, D);
                // Turns the shifts on, so hours outside a worker's WorkersScheduler rows are
                // expected to be marked not in use.
                db.mdb.SetParam(1, "bUseWorkersScheduler", true.ToString());
                // Rina's one shift on D, 10:00-15:00; Tal gets none.
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 1, 5, 1, '2026-03-10 10:00:00', '2026-03-10 15:00:00')");

                CWorkersBoard oBoard = new CWorkersBoard(db.Token, db.mdb);
                oBoard.dtDate = D;
                XElement[] aRows = XDocument.Parse(oBoard.sXml(-1, false, 27, false)).Root.Elements("Table").ToArray();

                Assert.Equal(new[] { "Rina", "Tal" }, aRows.Select(r => (string)r.Element("sName")).ToArray());
                // On the workers board a booked cell is told by an iItemId other than "0", not by
                // bIsEmpty.
                XElement[] aRina = aRows[0].Elements("Hour").Where(h => (string)h.Element("iItemId") != "0").ToArray();
                Assert.Single(aRina);
                Assert.Equal("12", (string)aRina[0].Element("iHour"));
                Assert.Equal("2", (string)aRina[0].Element("iColspan"));
                Assert.Equal("1", (string)aRina[0].Element("iOrderId"));
                Assert.Equal("Massage", (string)aRina[0].Element("sActivityDesc"));
                XElement[] aTal = aRows[1].Elements("Hour").Where(h => (string)h.Element("iItemId") != "0").ToArray();
                Assert.Single(aTal);
                Assert.Equal("16", (string)aTal[0].Element("iHour"));
                // Rina works 10:00-15:00 (5 hours, the massage's 2 in one cell); Tal has no shift
                Assert.Equal(new[] { "10", "11", "12", "14" }, aRows[0].Elements("Hour").Where(h => (string)h.Element("bNotInUse") == "0").Select(h => (string)h.Element("iHour")).ToArray());
                // Tal has no row in WorkersScheduler, so none of her hours may be in use.
                Assert.DoesNotContain(aRows[1].Elements("Hour"), h => (string)h.Element("bNotInUse") == "0");
            }
        }

        private static string SqlTime(DateTime dtWhen)
        {
            // The invariant culture keeps the separators and digits the same on any machine. The
            // seconds are written so that the minute offsets the fixtures use survive in the SQL
            // text.
            return dtWhen.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The pool activity 3 (jet skis 11, 12, 13; 11 and 12 sent out on lines 1 and 2): Dana's ski runs till in 30 minutes,
        /// Avi's was due back a minute ago, Noa waits for 2.</summary>
        internal static void AirPort(CTestDb db, DateTime dtNow)
        {
            Station(db);
            // Jet ski, activity 3, with three places and 30 minutes to a run.
            db.Exec("INSERT INTO ActivitiesTypes (iItemId, iActivityId, sDesc, iQty, iType, iDuration) VALUES (1, 3, 'Jet ski', 3, 8, 30)");
            // The three skis are ServiceWorkers rows 11, 12 and 13; the board reports them by
            // sName as sResourceDesc.
            db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName, iWorkerType, iTreats) VALUES (1, 11, 'Ski 1', 9, 3), (1, 12, 'Ski 2', 9, 3), (1, 13, 'Ski 3', 9, 3)");
            // The pool of activity 3 is kept as a parameter string with an entry for each of the
            // skis 11, 12 and 13. The board reads it, and ReturnResource in the screen tests
            // rewrites it.
            db.mdb.SetParamLong(1, "sResourcesPool", "3#11;1;0;2;1;0~12;1;1;2;2;0~13;1;2;0;0;0");
            // Links extra 40 to activity 3, so the order lines of extra 40 below belong to the jet
            // ski activity.
            db.Exec("INSERT INTO ActivitiesJoinExtras (iExtraItemId, iExtraId, iActivityItemId, iActivityId, bStatus) VALUES (1, 40, 1, 3, 1)");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi'), (1, 2, 'Avi Cohen'), (1, 3, 'Noa Bar')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart, iNights) VALUES (1, 1, 1, 1, '" + dtNow.ToString("yyyy-MM-dd") + "', 1), (1, 2, 2, 1, '" + dtNow.ToString("yyyy-MM-dd") + "', 1), (1, 3, 3, 1, '" + dtNow.ToString("yyyy-MM-dd") + "', 1)");
            db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 1, 1, 40, 1, 1), (1, 2, 2, 40, 1, 1), (1, 3, 3, 40, 2, 1)");
            // Dana's run started 30 minutes before dtNow and ends 30 minutes after it, so it is in
            // use but not late.
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 1, 0, 1, 3, '" + SqlTime(dtNow.AddMinutes(-30)) + "', '" + SqlTime(dtNow.AddMinutes(30)) + "', 1, 11)");
            // Avi's run ended a minute before dtNow, so it is expected among those late to return
            // and marked bLate in use.
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId) VALUES (1, 2, 0, 1, 3, '" + SqlTime(dtNow.AddMinutes(-10)) + "', '" + SqlTime(dtNow.AddMinutes(-1)) + "', 1, 12)");
        }

        [Fact]
        public void AirPortBoard_ListsTheActivitiesWaitingToStart_InUse_AndLateToReturn()
        {
            using (CTestDb db = new CTestDb())
            {
                DateTime dtNow = DateTime.Now;
                AirPort(db, dtNow);

                CActvAirPortBoard oBoard = new CActvAirPortBoard();
                Assert.True(oBoard.Init(db.Token, db.mdb, 0));
                Assert.True(oBoard.Fill(0, dtNow, 15, true));
                XElement xActivity = XDocument.Parse(oBoard.GetXml(EZCommon.eDisplayMode_t.Normal, EZCommon.eActvBoard_List_Mode_t.BOTH)).Root.Element("Activity");

                Assert.Equal("Jet ski", (string)xActivity.Element("sActivityDesc"));
                XElement[] aWaiting = xActivity.Elements("TableNode").ToArray();
                // Two waiting nodes, both order 3, one for each of the 2 skis Noa asked for.
                Assert.Equal(new[] { "3", "3" }, aWaiting.Select(x => (string)x.Element("iOrderId")).ToArray());
                Assert.Equal("Noa Bar", (string)aWaiting[0].Element("sClientName"));
                XElement[] aLate = xActivity.Element("LateToReturn").Elements("TableNode").ToArray();
                Assert.Single(aLate);
                Assert.Equal("2", (string)aLate[0].Element("iOrderId"));
                Assert.Equal("Ski 2", (string)aLate[0].Element("sResourceDesc"));
                Assert.Equal("Avi Cohen", (string)aLate[0].Element("sClientName"));
                XElement[] aInUse = xActivity.Element("CurrInUse").Elements("TableNode").ToArray();
                // Both skis sent out are listed in use, Ski 2 first, and Ski 2, which is also late
                // to return, carries bLate 1.
                Assert.Equal(new[] { "Ski 2", "Ski 1" }, aInUse.Select(x => (string)x.Element("sResourceDesc")).ToArray());
                Assert.Equal(new[] { "1", "0" }, aInUse.Select(x => (string)x.Element("bLate")).ToArray());
                // Dana's ski is expected back at dtNow plus 30 minutes, shown as HH:mm; with dtNow
                // at 14:50 that is "15:20".
                Assert.Equal(dtNow.AddMinutes(30).ToString("HH:mm"), (string)aInUse[1].Element("dtEstimateStart"));
            }
        }

        /// <summary>Tickets of D: Dana's order has 2 pool entries and 3 sauna entries (both of department 1, at 10:00) and a massage for 2
        /// in two sessions; a cancelled order has 4 pool entries.</summary>
        internal static void Attractions(CTestDb db)
        {
            Station(db);
            // Pool and Sauna have iExtraType 1 and bTiming 1; Massage has type 3, no timing, and
            // is linked to activity 1 on the next line.
            db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, iExtraType, bTiming) VALUES (1, 50, 'Pool', 1, 1), (1, 51, 'Sauna', 1, 1), (1, 52, 'Massage', 3, 0)");
            db.Exec("INSERT INTO ActivitiesJoinExtras (iExtraItemId, iExtraId, iActivityItemId, iActivityId, bStatus) VALUES (1, 52, 1, 1, 1)");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart) VALUES (1, 1, 1, 1, '2026-03-10'), (1, 2, 2, 0, '2026-03-10')");
            db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus, dtValue, sTiming) VALUES (1, 1, 1, 50, 2, 1, '2026-03-10', '10:00'), " +
                "(1, 2, 1, 51, 3, 1, '2026-03-10', '10:00'), (1, 3, 2, 50, 4, 1, '2026-03-10', '10:00'), (1, 4, 1, 52, 2, 1, '2026-03-10', '')");
            db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty) VALUES " +
                "(1, 4, 0, 1, 1, '2026-03-10 10:00:00', '2026-03-10 11:00:00', 1), (1, 4, 1, 1, 1, '2026-03-10 11:00:00', '2026-03-10 12:00:00', 1)");
        }

        [Fact]
        public void AttractionsBoard_CountsTheDaysPersonsOfEachOrder_ByDepartmentOrByItsLargestLine()
        {
            using (CTestDb db = new CTestDb())
            {
                Attractions(db);
                MidaLia.MyClasses.CAttravtionsBoard_InMemoryList oList = new MidaLia.MyClasses.CAttravtionsBoard_InMemoryList(db.Token, db.mdb, D);

                // In Count mode only order 1 is expected, with 5 persons: pool 2 plus sauna 3. The
                // cancelled order's 4 and the massage line's 2 are not added.
                System.Data.DataView dvCount = oList.dvOneDay(false, 1, D, 1, "", "", EZCommon.eAttrBoard_CalcPersonsToOrderBy_t.Count);
                Assert.Equal(new[] { 1 }, dvCount.Cast<System.Data.DataRowView>().Select(r => (int)r["iOrderId"]).ToArray());
                // iQty comes back as a short, so the expected value is cast to match the column's
                // type.
                Assert.Equal((short)5, dvCount[0]["iQty"]);
                System.Data.DataView dvMax = oList.dvOneDay(false, 1, D, 1, "", "", EZCommon.eAttrBoard_CalcPersonsToOrderBy_t.Max);
                // In Max mode the order counts its largest line: sauna 3 beats pool 2.
                Assert.Equal((short)3, dvMax[0]["iQty"]);
            }
        }

        [Fact]
        public void AttractionsBoard_ListsTheDaysTicketsAndActivitySessions()
        {
            using (CTestDb db = new CTestDb())
            {
                Attractions(db);
                MidaLia.MyClasses.CAttravtionsBoard_InMemoryList oList = new MidaLia.MyClasses.CAttravtionsBoard_InMemoryList(db.Token, db.mdb, D);

                // The tickets of D are expected as pool 2 and sauna 3, with the massage split into
                // its two sessions of 1 at hours 10 and 11. The cancelled order's pool line is
                // absent.
                System.Data.DataView dvExtras = oList.dvOneDay_ExtrasView(false, 1, D, -1, new System.Collections.Generic.Dictionary<short, short>());
                Assert.Equal(new[] { "50:2", "51:3", "52:1:10", "52:1:11" }, dvExtras.Cast<System.Data.DataRowView>()
                    .Select(r => r["iExtraId"] + ":" + r["iQty"] + ((int)r["iExtraId"] == 52 ? ":" + ((DateTime)r["dtStart"]).Hour : "")).ToArray());

                Assert.True(oList.Fill(true));
                System.Data.DataView dv = oList.dv(false, 1, D, D.AddDays(1), -1, "", "");
                // The keys are sorted as strings, so the order in which the view returns its rows
                // does not matter.
                Assert.Equal(new[] { "1:0", "2:0", "4:0", "4:1" }, dv.Cast<System.Data.DataRowView>().Select(r => r["iAddsLineId"] + ":" + r["iIndex"]).OrderBy(x => x).ToArray());
            }
        }

        [Fact]
        public void ActivitiesBoard_ForAMonth_CountsEachDaysOrdersAndPersons_AndTheQuotations()
        {
            using (CTestDb db = new CTestDb())
            {
                Activities(db, D);
                // Links extra 30 to the massage, so the Adds lines of extra 30 count as ordered
                // activities for the month's totals.
                db.Exec("INSERT INTO ActivitiesJoinExtras (iExtraItemId, iExtraId, iActivityItemId, iActivityId, bStatus) VALUES (1, 30, 1, 1, 1)");
                // Order 7 on 12 March has iLineType 1, and the test expects it counted among the
                // quotations (the _Q fields), not the orders.
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iLineType, iClientId, iStatus, dtStart, iNights) VALUES (1, 7, 1, 2, 1, '2026-03-12', 1)");
                db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iLineType, iExtraId, iQty, iLineStatus) VALUES (1, 9, 7, 1, 30, 3, 1)");

                CActivitiesBoard oBoard = new CActivitiesBoard(db.Token, db.mdb);
                oBoard.ePeriod = EZCommon.ePeriod_t.Month;
                oBoard.dtDate = D;
                // Weeks run whole, so days of the months around March appear too; only those with
                // bThisMonth "1" are kept.
                XElement[] aDays = XDocument.Parse(oBoard.sXml(-1, true, 27, false, 0, EZCommon.eActvBoardDisplay_t.Draft, false)).Root
                    .Elements("Week").Elements("Day").Where(d => (string)d.Element("bThisMonth") == "1").ToArray();

                // March has 31 days; the list is indexed from 0, so Value reads day n at n - 1.
                Assert.Equal(31, aDays.Length);
                Func<int, string, string> Value = (iDay, sName) => (string)aDays[iDay - 1].Element(sName);
                // On the 10th only Dana's order counts, with 1 person; the cancelled order 2 does
                // not count, and there is no quotation.
                Assert.Equal(new[] { "1", "1", "0" }, new[] { Value(10, "iOrdersCount"), Value(10, "iPersons"), Value(10, "iOrdersCount_Q") });
                // On the 12th the quotation is the only entry: 0 orders, 1 quotation of 3 persons.
                Assert.Equal(new[] { "0", "1", "3" }, new[] { Value(12, "iOrdersCount"), Value(12, "iOrdersCount_Q"), Value(12, "iPersons_Q") });
            }
        }

        [Fact]
        public void ActivitiesBoard_OfAWebAppStation_ReadsTheDayFromTheCache()
        {
            using (CTestDb db = new CTestDb())
            {
                // Tomorrow rather than D, so the day lies ahead of the replication time set below.
                DateTime dtDay = DateTime.Today.AddDays(1);
                Activities(db, dtDay);
                db.Token.eAppMode = EZCommon.AppMode.WebApp;
                // Sets the last replication time to now before the board is built, so that the day
                // is read from the cache.
                db.mdb.SetParam(1, "dtLastRepl", DateTime.Now);
                XElement[] aRows = ActivitiesBoardXml(db, dtDay).Elements("Table").ToArray();

                // The same bookings as the direct read are expected, and the cancelled order's
                // massage is still left out.
                Assert.Equal(new[] { "Massage 12 2 1 blue", "Jacuzzi 16 1 1 green" }, aRows.SelectMany(r => Booked(r).Select(h => (string)r.Element("sDesc") + " " +
                    (string)h.Element("iHour") + " " + (string)h.Element("iColspan") + " " + (string)h.Element("iOrderId") + " " + (string)h.Element("sWorkerColor"))).ToArray());
            }
        }

        [Fact]
        public void ActivitiesBoard_DayHeader_NamesTheHoliday_TheTopDepartments_AndTheDaysRemark()
        {
            using (CTestDb db = new CTestDb())
            {
                Station(db);
                // Purim covers 9-10 March, so it names D; Pesach falls in April and must not
                // appear.
                db.Exec("INSERT INTO Holidays (iItemId, sDesc, dtStart, dtEnd, bHoliday) VALUES (1, 'Purim', '2026-03-09', '2026-03-10', 1), (1, 'Pesach', '2026-04-01', '2026-04-08', 1)");
                // Massages (4) sits under Spa (3); only Spa, whose parent is -1, is expected as a
                // top department.
                db.Exec("INSERT INTO ExtrasDepartments (iItemId, iDeptId, sDesc, iParentDeptId) VALUES (1, 3, 'Spa', -1), (1, 4, 'Massages', 3)");
                // iRefId carries D as the number 20260310; char(10) puts a line break in the
                // remark, which the header is expected to split into two DayRemark lines.
                db.Exec("INSERT INTO tblRemarks (iItemId, iRefType, iRefId, sRemark) VALUES (1, 5, 20260310, 'Pool closed' || char(10) || 'Bring towels')");

                CActivitiesBoard oBoard = new CActivitiesBoard(db.Token, db.mdb);
                oBoard.dtDate = D;
                XElement xRoot = XDocument.Parse(oBoard.sXmlHeader(EZCommon.ePeriod_t.Day)).Root;

                Assert.Equal("Purim", (string)xRoot.Element("sHoliday"));
                Assert.Equal(new[] { "Spa" }, xRoot.Elements("Department").Select(d => (string)d.Element("sDesc")).ToArray());
                Assert.Equal(new[] { "Pool closed", "Bring towels" }, xRoot.Elements("DayRemark").Select(d => (string)d.Element("Line")).ToArray());
                Assert.Equal(10, xRoot.Elements("Hour").Count());
            }
        }

        [Fact]
        public void ActivitiesInMemoryList_LoadsTheActiveActivities_ThenTakesTheChangedOnes()
        {
            using (CTestDb db = new CTestDb())
            {
                DateTime dtDay = DateTime.Today;
                Activities(db, dtDay);
                // Marks every activity as replicated yesterday, so only rows changed after the
                // first Fill carry a newer dtRepl.
                db.Exec("UPDATE Activities SET dtRepl = '" + SqlTime(dtDay.AddDays(-1)) + "'");
                CActivitiesBoard_InMemoryList oList = new CActivitiesBoard_InMemoryList(db.Token, db.mdb);
                Func<string[]> Lines = () => oList.dv(false, 1, dtDay, dtDay.AddDays(1), -1, 0).Cast<System.Data.DataRowView>()
                    .Select(r => r["sActivityDesc"] + " " + ((DateTime)r["dtStart"]).Hour + " " + r["sWorkerName"]).OrderBy(x => x).ToArray();

                // The first Fill loads the active activities; the cancelled order's massage with
                // Tal at 12 is expected to be missing.
                Assert.True(oList.Fill(true));
                Assert.Equal(new[] { "Jacuzzi 16 Tal", "Massage 12 Rina" }, Lines());

                // Moves the jacuzzi to 17:00-18:00 and stamps dtRepl a minute after now, so the
                // second Fill is expected to take this row again.
                db.Exec("UPDATE Activities SET dtStart = '" + SqlTime(dtDay.AddHours(17)) + "', dtEnd = '" + SqlTime(dtDay.AddHours(18)) + "', dtRepl = '" + SqlTime(DateTime.Now.AddMinutes(1)) + "' WHERE iAddsLineId = 2");
                Assert.True(oList.Fill(true));
                // Only the changed row differs: the jacuzzi now starts at 17, and the massage
                // stays as loaded.
                Assert.Equal(new[] { "Jacuzzi 17 Tal", "Massage 12 Rina" }, Lines());
            }
        }

        [Fact]
        public void ActivitiesBoard_ListsTheOrderedActivitiesNotBookedYet()
        {
            using (CTestDb db = new CTestDb())
            {
                Activities(db, D);
                // Links extra 30 to the massage, so the order lines of extra 30 become activities
                // to book.
                db.Exec("INSERT INTO ActivitiesJoinExtras (iExtraItemId, iExtraId, iActivityItemId, iActivityId, bStatus) VALUES (1, 30, 1, 1, 1)");
                db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iExtraId, iQty, iLineStatus) VALUES (1, 5, 1, 30, 2, 1), (1, 6, 2, 30, 1, 1)");
                db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty) VALUES (1, 5, 0, 1, 1, '2026-03-10 18:00:00', '2026-03-10 19:00:00', 1)");

                // The lines not yet booked come as Table rows of a NewDataSet nested in the
                // board's root.
                XElement[] aNotBooked = ActivitiesBoardXml(db, D).Element("NewDataSet").Elements("Table").ToArray();

                Assert.Equal(new[] { "5 2 1 Dana Levi Spa" }, aNotBooked.Select(t => (string)t.Element("iAddsLineId") + " " + (string)t.Element("iQty") + " " +
                    (string)t.Element("iActivitiesQty") + " " + (string)t.Element("sClientName") + " " + (string)t.Element("sExtraDesc")).ToArray());
            }
        }

        [Fact]
        public void ActivitiesBoard_ForADayWithNoBookings_IsEmpty()
        {
            using (CTestDb db = new CTestDb())
            {
                Activities(db, D);
                // The day after D holds none of the fixture's bookings.
                XElement xRoot = ActivitiesBoardXml(db, D.AddDays(1));
                // Both activity rows still appear on an empty day, with no booked cell in either.
                Assert.Equal(2, xRoot.Elements("Table").Count());
                Assert.Empty(xRoot.Elements("Table").SelectMany(Booked));
            }
        }

        internal static void Rooms(CTestDb db)
        {
            // One room type, Suite (10), with rooms 101, 102 and 103, each named by its number.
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
                // A stay of 8-9 March whose dtEnd is its last night, so it leaves on D; the test
                // expects one booked cell at hour 10.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus) VALUES (1, 2, 10, 102, '2026-03-08', '2026-03-09', 1)");
                // A day-use row of the cancelled order 3 in room 103, expected to leave the room
                // empty.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus) VALUES (1, 3, 10, 103, '2026-03-10', '2026-03-09', 1)");

                CDayUseBoard oBoard = new CDayUseBoard(db.Token, db.mdb);
                oBoard.dtDate = D;
                XElement[] aRows = XDocument.Parse(oBoard.sXml()).Root.Elements("Table").ToArray();

                // One Table for each room, whether booked or not.
                Assert.Equal(3, aRows.Length);
                XElement[] aDayUse = Booked(aRows[0]);
                Assert.Single(aDayUse);
                Assert.Equal("12", (string)aDayUse[0].Element("iHour"));
                // The day use runs 12:00-16:00, four hours in one cell.
                Assert.Equal("4", (string)aDayUse[0].Element("iColspan"));
                Assert.Equal("Dana Levi", (string)aDayUse[0].Element("sClientName"));
                Assert.Equal("1", (string)aDayUse[0].Element("bDayUse"));
                XElement[] aCheckOut = Booked(aRows[1]);
                Assert.Single(aCheckOut);
                Assert.Equal("10", (string)aCheckOut[0].Element("iHour"));
                Assert.Equal("2", (string)aCheckOut[0].Element("iOrderId"));
                Assert.Empty(Booked(aRows[2]));
                // Only orders 1 and 2 appear over the whole board; order 3 is cancelled.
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
                // An inactive shift (bActive 0), expected to be left off.
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 3, 5, 0, '2026-03-11 16:00:00', '2026-03-11 18:00:00')");
                // Worker 6's shift, left off because the board is set to worker 5.
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 4, 6, 1, '2026-03-10 17:00:00', '2026-03-10 19:00:00')");

                CWorkersSchedulerBoard oBoard = new CWorkersSchedulerBoard(db.Token, db.mdb);
                // Two days, D and D + 1, so two Tables are expected.
                oBoard.dtStart = D;
                oBoard.dtEnd = D.AddDays(1);
                oBoard.iWorkerItemId = 1;
                oBoard.iWorkerId = 5;
                XElement[] aDays = XDocument.Parse(oBoard.sXml()).Root.Elements("Table").ToArray();

                Assert.Equal(2, aDays.Length);
                // Unlike the workers board, each hour of the 12:00-15:00 shift is its own cell
                // (12, 13, 14), and each carries its shift's iLineId.
                Assert.Equal(new[] { "12", "13", "14" }, Booked(aDays[0]).Select(h => (string)h.Element("iHour")).ToArray());
                Assert.All(Booked(aDays[0]), h => Assert.Equal("1", (string)h.Element("iLineId")));
                // On 11 March only the active 10:00-12:00 shift shows; the inactive 16:00-18:00
                // one does not.
                Assert.Equal(new[] { "10", "11" }, Booked(aDays[1]).Select(h => (string)h.Element("iHour")).ToArray());
            }
        }

        [Fact]
        public void CWorkerSchudelerLine_AddsAShiftWithTheNextNumber_AndCancelsIt()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 7, 5, 1, '2026-03-10 12:00:00', '2026-03-10 15:00:00')");
                // A 9:00-13:00 shift for worker 6 on D, with no iLineId set, so InsUpd inserts it.
                CWorkerSchudelerLine oLine = new CWorkerSchudelerLine { _mdb = db.mdb, iItemId = 1, iWorkerId = 6, dtStart = D.AddHours(9), dtEnd = D.AddHours(13) };
                Assert.True(oLine.InsUpd());
                Assert.Equal(8, oLine.iLineId);
                oLine.bActive = false;
                Assert.True(oLine.InsUpd());
                Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM WorkersScheduler WHERE iLineId = 8 AND bActive = 0"));
                // datediff in hours from midnight of D to dtEnd gives 13, so the end time of 13:00
                // was kept through the insert and the update.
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
                // An empty day still gives each of the three rooms its 10 Hour cells, none of them
                // booked.
                Assert.All(aRows, r => Assert.Equal(10, r.Elements("Hour").Count()));
                Assert.Empty(aRows.SelectMany(Booked));
            }
        }
    }
}
