/*
 * Exercises the program's reports against a test database: each test fills a CTestDb with a few
 * clients, orders, reservation lines or other rows, calls one report builder, and checks the XML
 * it returns by XPath. Some tests also run the XML through the report's XSL sheet via Html, which
 * drives frmSimpleHtml the way the report screen does, and then look for one cell or count the
 * line rows. Xml, Dec and Values parse the output. FillIncome and FillOwner set up data that two
 * tests each share. Each test opens its own CTestDb in a using block, which disposes it when the
 * test ends.
 */
using System;
using System.Linq;
using System.Xml;
using System.Data;
using System.IO;
using System.Windows.Forms;
using EZCommon;
using EZResMgr;
using MidaLia.MyClasses;
using Xunit;

// The move-in report opens its window: WinForms (libgdiplus) must not draw on two test threads at once
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidaLia.Tests
{
    /// <summary>
    /// Holds the report tests; they share no fields, only the static helpers and fill methods
    /// below.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// Parses report output; LoadXml throws on malformed XML, so any test that reads a report
        /// through this also fails if the report is not well-formed.
        /// </summary>
        private static XmlDocument Xml(string sXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sXml);
            return doc;
        }

        /// <summary>The report's HTML, as the report screen makes it with the sheet of XmlXsl.</summary>
        private static string Html(CTestDb db, string sXslFile, string sXml)
        {
            // The form is disposed when the using block ends, so its HTML is read out before that;
            // LoadHtml must return true or the test fails here.
            using (frmSimpleHtml frm = new frmSimpleHtml(db.Token))
            {
                // The sheet's path is resolved for the token's language, so the HTML comes from
                // the same XSL file the screen would pick.
                frm.sXslPath = EZMiscForms.XslFactory.XmlXslPath(db.Token, db.mdb, db.Token.eLang, sXslFile);
                frm.sXML = sXml;
                Assert.True(frm.LoadHtml(500, 360, db.mdb));
                return frm.sHtml;
            }
        }

        /// <summary>
        /// Reads the number at sPath under node; the invariant culture makes "12.5" parse the same
        /// on any machine, and a missing element throws and fails the test.
        /// </summary>
        private static decimal Dec(XmlNode node, string sPath)
        {
            return Convert.ToDecimal(node.SelectSingleNode(sPath).InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Two orders of property 1: order 1 (Dana) a line of 4 nights from 30/3 (to its last night 2/4) at 400 with 2 extras of 50 on it,
        /// order 2 (Eli, a coupon order) a line of 2 nights from 10/4 at 300, and a cancelled line in April.</summary>
        private static void FillIncome(CTestDb db)
        {
            // Lists item 1 in the token as its own parent and invoice item; the reports below are
            // asked for item 1.
            db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana'), (1, 2, 'Eli')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iCurrency, dtCreated) VALUES (1, 1, 1, 1, '2026-02-01')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iCurrency, bCoupon, dtCreated) VALUES (1, 2, 2, 1, 1, '2026-02-02')");
            db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, cPrice) VALUES (1, 1, 1, 1, 101, '2026-03-30', '2026-04-02', 400)");
            db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, cPrice) VALUES (1, 2, 2, 1, 102, '2026-04-10', '2026-04-11', 300)");
            db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, iStatus, dtStart, dtEnd, cPrice) VALUES (1, 3, 1, 1, 103, 0, '2026-04-05', '2026-04-05', 999)");
            db.Exec("INSERT INTO Adds (iItemId, iOrderId, iReservationLineId, iExtraId, iQty, cPrice) VALUES (1, 1, 1, 7, 2, 50)");
        }

        [Fact]
        public void IncomeDetailed_ChargesEachOrderForItsNightsInThePeriod()
        {
            using (CTestDb db = new CTestDb())
            {
                FillIncome(db);
                string sXml = CStatRpts.xmlIncome_Detailed_GroupByOrder(db.Token, false, db.mdb, 1, "Income", new DateTime(2026, 4, 1), new DateTime(2026, 5, 1), eLang_t.English);
                XmlDocument doc = Xml(sXml);
                // Splitting on the Line class gives one more piece than there are matches, so the
                // -1 counts the HTML rows: one per order.
                Assert.Equal(2, Html(db, "Table.xsl", sXml).Split(new[] { "class=\"Line\"" }, StringSplitOptions.None).Length - 1);

                XmlNodeList lst = doc.SelectNodes("/NewDataSet/Table");
                Assert.Equal(2, lst.Count);
                // order 1: 2 of its 4 nights fall in April - half its room price and half its extras
                Assert.Equal("1", lst[0].SelectSingleNode("iOrderId").InnerText);
                // 200 is 400 x 2 / 4; the extras, 2 x 50 = 100, give 100 x 2 / 4 = 50 the same
                // way.
                Assert.Equal(200m, Dec(lst[0], "cLina_NoCoupons"));
                Assert.Equal(50m, Dec(lst[0], "cExtras_NoCoupons"));
                Assert.Equal(2m, Dec(lst[0], "iNights"));
                // order 2, a coupon order: all of it, as coupons
                Assert.Equal(300m, Dec(lst[1], "cLina_CouponsOnly"));
                Assert.Equal(0m, Dec(lst[1], "cLina_NoCoupons"));
            }
        }

        [Fact]
        public void IncomeDetailed_ByFirstNight_TotalsEachOrderThatStartsInThePeriod()
        {
            using (CTestDb db = new CTestDb())
            {
                FillIncome(db);
                XmlDocument doc = Xml(CStatRpts.xmlIncome_Detailed_GroupByOrder_By(db.Token, RptIncomeDetailed_ByWhat_e.GroupByReservation, false, db.mdb, 1,
                    "Income", new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), eLang_t.English));

                // only order 1 starts in March; it counts whole: 400 + 2 x 50
                XmlNodeList lst = doc.SelectNodes("/NewDataSet/Table");
                Assert.Single(lst);
                Assert.Equal("1", lst[0].SelectSingleNode("iOrderId").InnerText);
                Assert.Equal(500m, Dec(lst[0], "cTotalIncome_LocalCurrency"));
            }
        }

        [Fact]
        public void IncomeDetailed_OfAnEmptyPeriod_HasNoLines()
        {
            using (CTestDb db = new CTestDb())
            {
                FillIncome(db);
                // January holds none of the data's nights, which begin 30/3; the report still
                // carries its name, with no Table rows.
                XmlDocument doc = Xml(CStatRpts.xmlIncome_Detailed(db.Token, false, db.mdb, 1, "Income", new DateTime(2026, 1, 1), new DateTime(2026, 2, 1), eLang_t.English));
                Assert.Equal("Income", doc.SelectSingleNode("/NewDataSet/sRptName").InnerText);
                Assert.Empty(doc.SelectNodes("/NewDataSet/Table").Cast<XmlNode>());
            }
        }
    
        [Fact]
        public void WorkersSchedule_GroupsTheShiftsByWorkerOrByDay_WithTheirHours()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO ServiceWorkers (iItemId, iWorkerId, sName) VALUES (1, 1, 'Avi'), (1, 2, 'Bella')");
                // Avi: 8:00-16:30 on 2/3 (8.5 h) and 8:00-12:00 on 3/3 (4 h); Bella: 14:00-22:00
                // on 2/3 (8 h) and a shift on 9/3, past the period.
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, dtStart, dtEnd) VALUES " +
                    "(1, 1, 1, '2026-03-02 08:00:00', '2026-03-02 16:30:00'), (1, 2, 1, '2026-03-03 08:00:00', '2026-03-03 12:00:00'), " +
                    "(1, 3, 2, '2026-03-02 14:00:00', '2026-03-02 22:00:00'), (1, 4, 2, '2026-03-09 08:00:00', '2026-03-09 12:00:00')");
                // A fifth shift, of Bella on 3/3, with bActive 0; the test expects it left out.
                db.Exec("INSERT INTO WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd) VALUES (1, 5, 2, 0, '2026-03-03 08:00:00', '2026-03-03 12:00:00')");

                // With the last argument true the output groups by worker (Attendant elements);
                // with false, below, it groups by day (dtDateNode elements).
                string sXml = CStatRpts.xmlRptWorkersScheduler(false, db.mdb, 1, "Shifts", new DateTime(2026, 3, 2), new DateTime(2026, 3, 8), eLang_t.English, true);
                XmlDocument doc = Xml(sXml);
                // the sheet totals each worker's hours
                Assert.Contains("<td>12.5</td>", Html(db, "WorkersScheduler.xsl", sXml));
                XmlNodeList lst = doc.SelectNodes("/root/Attendant");
                Assert.Equal(2, lst.Count);
                Assert.Equal("Avi", lst[0].SelectSingleNode("sAttendantName").InnerText);
                // Durations are in hours, in date order.
                Assert.Equal(new[] { 8.5m, 4m }, lst[0].SelectNodes("Table/iDuration").Cast<XmlNode>().Select(x => Dec(x, ".")).ToArray());
                // Bella's shift of the 9th is after the week, and her cancelled one is not shown
                Assert.Equal(new[] { 8m }, lst[1].SelectNodes("Table/iDuration").Cast<XmlNode>().Select(x => Dec(x, ".")).ToArray());

                // By day: 2/3 has Avi's and Bella's shifts, and 3/3 only Avi's since Bella's is
                // inactive, so two day nodes with 2 and 1 rows.
                doc = Xml(CStatRpts.xmlRptWorkersScheduler(false, db.mdb, 1, "Shifts", new DateTime(2026, 3, 2), new DateTime(2026, 3, 8), eLang_t.English, false));
                lst = doc.SelectNodes("/root/dtDateNode");
                Assert.Equal(2, lst.Count);
                Assert.Equal(2, lst[0].SelectNodes("Table").Count);
                // Within 2/3, Avi's shift is expected first.
                Assert.Equal("Avi", lst[0].SelectSingleNode("Table/sAttendantName").InnerText);
                Assert.Single(lst[1].SelectNodes("Table").Cast<XmlNode>());
            }
        }
    
        [Fact]
        public void Statistics_CountTheRoomNightsAndOutOfOrderNightsOfEachMonth()
        {
            using (CTestDb db = new CTestDb())
            {
                // Three rooms in all, 2 doubles and 1 suite, which is the iRoomsQty checked below.
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 1, 'Double', 2), (1, 2, 'Suite', 1)");
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 1, 101, '101'), (1, 1, 102, '102'), (1, 2, 201, '201')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId) VALUES (1, 1), (1, 2)");
                // Room 101: nights 30/1, 31/1 and 1/2; room 102: nights 10/2 to 12/2, 3 nights;
                // suite 201: one night on 1/2.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults) VALUES " +
                    "(1, 1, 1, 101, '2026-01-30', '2026-02-01', 2), (1, 2, 1, 102, '2026-02-10', '2026-02-12', 3), (1, 2, 2, 201, '2026-02-01', '2026-02-01', 2)");
                // A suite line with iStatus 0 across March, expected to count nothing.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, iStatus, dtStart, dtEnd) VALUES (1, 2, 2, 201, 0, '2026-03-01', '2026-03-08')");
                // Room 101 is out of order on 20/2 and 21/2, 2 days.
                db.Exec("INSERT INTO RoomMaintenance (iItemId, iRoomId, dtStart, dtEnd) VALUES (1, 101, '2026-02-20', '2026-02-21')");

                // The period covers the whole of 2026, so months 1 to 3 can all be read.
                XmlDocument doc = Xml(CStatRpts.xmlOccupancyRptGroupBy(false, db.mdb, 1, CStatRpts.eGroupBy_t.eBySubItemId, "Occupancy",
                    new DateTime(2026, 1, 1), new DateTime(2027, 1, 1), eLang_t.English));
                // Reads column sCol from the row of month iMonth under the given path, e.g. the
                // doubles' row for February.
                Func<string, int, string, decimal> Value = (sPath, iMonth, sCol) =>
                    Dec(doc.SelectSingleNode("/NewDataSet/Occupancy/" + sPath + "/Table[iMonth=" + iMonth.ToString() + "]"), sCol);

                Assert.Equal("3", doc.SelectSingleNode("/NewDataSet/iRoomsQty").InnerText);
                // the doubles: 2 nights of January, 1 + 3 of February, and 2 days out of order in February
                Assert.Equal(2m, Value("SubItem[iSubItemId=1]", 1, "iOccupation"));
                Assert.Equal(4m, Value("SubItem[iSubItemId=1]", 2, "iOccupation"));
                Assert.Equal(2m, Value("SubItem[iSubItemId=1]", 2, "iOOO"));
                // the suite's cancelled March line is not counted
                Assert.Equal(0m, Value("SubItem[iSubItemId=2]", 3, "iOccupation"));
                // February total: the doubles' 4 plus the suite's night of 1/2 = 5.
                Assert.Equal(5m, Value("Total", 2, "iOccupation"));
                // the guest-nights: 2 guests for 2 nights of January, then 2 for 1 night and 3 for 3 nights of February
                Assert.Equal(4m, Value("SubItem[iSubItemId=1]", 1, "iOverNights"));
                // 2 x 1 + 3 x 3 = 11.
                Assert.Equal(11m, Value("SubItem[iSubItemId=1]", 2, "iOverNights"));
                // The suite adds 2 guests for its one night: 11 + 2 = 13.
                Assert.Equal(13m, Value("Total", 2, "iOverNights"));
                // The sheet is expected to show a cell of 4 (2), which matches the doubles'
                // February nights and out-of-order days.
                Assert.Contains("<td>4 (2)</td>", Html(db, "Occupancy.xsl", doc.OuterXml));

                // 2025 has no reservations, so every month of the total is expected to read 0.
                doc = Xml(CStatRpts.xmlOccupancyRptGroupBy(false, db.mdb, 1, CStatRpts.eGroupBy_t.eBySubItemId, "Occupancy",
                    new DateTime(2025, 1, 1), new DateTime(2026, 1, 1), eLang_t.English));
                Assert.All(doc.SelectNodes("/NewDataSet/Occupancy/Total/Table/iOccupation").Cast<XmlNode>(), x => Assert.Equal("0", x.InnerText));
            }
        }
    
        /// <summary>
        /// Returns each column value of a report line, in document order.
        /// </summary>
        private static string[] Values(XmlNode line)
        {
            return line.SelectNodes("Col/sValue").Cast<XmlNode>().Select(x => x.InnerText).ToArray();
        }

        [Fact]
        public void RoomingList_ShowsTheChosenColumns_StrikesCancelledLines_AndKeepsOnlyRecentUpdates()
        {
            using (CTestDb db = new CTestDb())
            {
                // Stores the rooming list's column layout; it names sFullName and iRoomId, and two
                // header columns are expected below.
                db.mdb.SetParamLong(1, "RptRoomingList_Edt", "C;sFullName;20;0;~R;iRoomId;5;0;");
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana'), (1, 2, 'Eli'), (1, 3, 'Gal')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iClientId, iRoomId, iStatus, dtStart, dtEnd, dtUpdate) VALUES " +
                    "(1, 1, 2, 102, 1, '2026-03-12', '2026-03-14', '2026-03-09'), (1, 1, 1, 101, 1, '2026-03-11', '2026-03-14', '2026-03-08'), " +
                    "(1, 2, 3, 103, 0, '2026-03-13', '2026-03-14', '2026-03-09'), (1, 3, 3, 104, 1, '2026-03-10', '2026-03-14', '2026-02-01')");
                // idtUpdate is the days from each line's dtUpdate to 10/3: 1, 2, 1 and 37 in
                // insert order.
                DataSet ds = db.mdb.ds("SELECT datediff(d, R.dtUpdate, '2026-03-10') AS idtUpdate, R.iItemId, R.iStatus, R.dtStart, C.sFullName, R.iRoomId " +
                    "FROM Reservations R LEFT JOIN Clients C ON C.iClientId = R.iClientId");

                CXmlRptRoomingList_AllColumns rpt = new CXmlRptRoomingList_AllColumns();
                rpt.mdb = db.mdb;
                DataView dv = null;
                string sFilter = "", sSort = "";
                // The report is handed the query's DataSet directly, with one filter: idtUpdate
                // with the value 5.
                XmlDocument doc = Xml(rpt.sXml(db.Token, "RoomingList", "Rooming list", ds, null, ref dv, ref sFilter, ref sSort,
                    new bool[] { true }, new string[] { "idtUpdate" }, new string[] { "5" }, new bool[] { false }, false));

                // the line updated 37 days ago is left out; the others by their first night
                XmlNodeList lst = doc.SelectNodes("/NewDataSet/Section/Line");
                // 37 is over 5, so that line drops; the rest sort by dtStart: Dana 11/3, Eli 12/3,
                // Gal 13/3.
                Assert.Equal(3, lst.Count);
                // The third value is the line's idtUpdate: Dana's was updated 2 days before 10/3,
                // Eli's 1.
                Assert.Equal(new[] { "Dana", "101", "2" }, Values(lst[0]));
                Assert.Equal(new[] { "Eli", "102", "1" }, Values(lst[1]));
                Assert.Null(lst[1].SelectSingleNode("Style"));
                // Gal's line has iStatus 0 and is the one struck through.
                Assert.Equal("text-decoration: line-through", lst[2].SelectSingleNode("Style").InnerText);
                Assert.Equal(2, doc.SelectNodes("/NewDataSet/Section/Header/Col").Count);
            }
        }

        [Fact]
        public void ExtrasList_KeepsTheDepartmentAndItsSubDepartments_AndTotalsThem()
        {
            using (CTestDb db = new CTestDb())
            {
                // Sets the token's parent item to 1.
                db.Token.iParentItemId = 1;
                // Column layout: sDesc, iQty and cPrice.
                db.mdb.SetParamLong(1, "RptExtrasList_Edt", "E;sDesc;20;0;~A;iQty;5;0;~A;cPrice;10;0;");
                // Massage (3) sits under Spa (2); Spa and Bar have -1 as parent.
                db.Exec("INSERT INTO ExtrasDepartments (iItemId, iDeptId, iParentDeptId, sDesc) VALUES (1, 2, -1, 'Spa'), (1, 3, 2, 'Massage'), (1, 4, -1, 'Bar')");
                // ORDER BY 3 sorts by sDesc: Beer, Sauna, Shiatsu.
                DataSet ds = db.mdb.ds("SELECT 1 AS iItemId, 1 AS iStatus, 'Sauna' AS sDesc, 2 AS iDeptId, 0 AS iSubDeptId, 3 AS iQty, 90.0 AS cPrice " +
                    "UNION ALL SELECT 1, 1, 'Shiatsu', 2, 3, 1, 250.5 UNION ALL SELECT 1, 1, 'Beer', 4, 0, 6, 120.0 ORDER BY 3");

                CXmlRptExtrasList_AllColumns rpt = new CXmlRptExtrasList_AllColumns();
                rpt.mdb = db.mdb;
                DataView dv = null;
                string sFilter = "", sSort = "";
                // Filters iDeptId on 2, which is expected to keep Sauna and Shiatsu and drop Beer
                // of department 4.
                XmlDocument doc = Xml(rpt.sXml(db.Token, "ExtrasList", "Extras", ds, null, ref dv, ref sFilter, ref sSort,
                    new bool[] { true }, new string[] { "iDeptId" }, new string[] { "2" }, new bool[] { false }, false));

                // Every Line outside the Totals element, i.e. the data lines.
                XmlNodeList lst = doc.SelectNodes("//Line[not(parent::Totals)]");
                Assert.Equal(new[] { "Sauna", "Shiatsu" }, lst.Cast<XmlNode>().Select(x => Values(x)[0]).ToArray());
                // Totals: 3 + 1 = 4 and 90 + 250.5 = 340.5, formatted with N2 in the current
                // culture so the test holds on any machine; the description column stays blank.
                Assert.Equal(new[] { "", "4", (340.5m).ToString("N2") }, Values(doc.SelectSingleNode("//Totals/Line")));
            }
        }
    
        [Fact]
        public void MoveIn_ReadsTheExportedFile_AndTotalsEachAccount()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
                // The export folder goes under the test's data folder and is stored as
                // sHashExportDir, where the report is expected to find movein.prm and movein.doc.
                string sDir = Path.Combine(db.sDataDir, "Hash");
                Directory.CreateDirectory(sDir);
                db.mdb.SetParam(1, "sHashExportDir", sDir);
                // the fields' places, as the bookkeeping export writes them (amounts are "9.2")
                File.WriteAllLines(Path.Combine(sDir, "movein.prm"), new[] { "movein",
                    "1 3;code", "4 8;ref1", "9 13;ref2", "14 19;date", "20 21;x", "22 23;y", "24 26;currency", "27 36;details",
                    "37 44;debit1", "45 52;debit2", "53 60;credit1", "61 68;credit2",
                    "69 80;debit1 9.2", "81 92;debit2 9.2", "93 104;credit1 9.2", "105 116;credit2 9.2" });
                // Builds one 116-character fixed-width line to match the positions above: SH1
                // (1-3), ref padded with zeros to 5 (4-8), five zeros (9-13), date as ddMMyy
                // (14-19), four spaces (20-23), currency (24-26), details (27-36), four 8-wide
                // accounts of which only debit1 and credit1 are filled, then four 12-wide amounts.
                Func<string, string, string, string, decimal, string> Line = (sRef, sDate, sDebit, sCredit, cAmount) =>
                    "SH1" + sRef.PadLeft(5, '0') + "00000" + sDate + "    " + "NIS" + "Room".PadRight(10) + sDebit.PadRight(8) + "".PadRight(8) + sCredit.PadRight(8) + "".PadRight(8)
                    + cAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12) + "0".PadLeft(12)
                    + cAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12) + "0".PadLeft(12);
                // Two entries: 250 from 4000 against 1100 on 2/3, and 180.5 from 4000 against 1200
                // on 3/3.
                File.WriteAllLines(Path.Combine(sDir, "movein.doc"), new[] {
                    Line("123", "020326", "4000", "1100", 250m), Line("124", "030326", "4000", "1200", 180.5m) });

                // Run opens a frmSimpleHtml window instead of returning the XML, so the test picks
                // the form up from OpenForms.
                new CShowMoveIn(db.Token, db.mdb).Run();

                // Last takes the newest such form; finally disposes it, so it doesn't stay open
                // after a failed assertion.
                frmSimpleHtml frm = Application.OpenForms.OfType<frmSimpleHtml>().Last();
                try
                {
                    XmlDocument doc = Xml(frm.sXML);
                    XmlNodeList lst = doc.SelectNodes("/NewDataSet/Table");
                    Assert.Equal(2, lst.Count);
                    // The ref is written as 00123 and is expected back as 123.
                    Assert.Equal("123", lst[0].SelectSingleNode("sRef1").InnerText);
                    Assert.Equal(new DateTime(2026, 3, 2).ToShortDateString(), lst[0].SelectSingleNode("dtRef").InnerText);
                    // each account's total: debits less credits
                    Assert.Equal(new[] { "4000", "1100", "1200" }, doc.SelectNodes("/NewDataSet/Totals/Table/sAcc").Cast<XmlNode>().Select(x => x.InnerText.Trim()).ToArray());
                    // 4000 is debited 250 + 180.5 = 430.5; 1100 and 1200 are only credited, so
                    // they show -250 and -180.5.
                    Assert.Equal(new[] { 430.5m, -250m, -180.5m }, doc.SelectNodes("/NewDataSet/Totals/Table").Cast<XmlNode>().Select(x => Dec(x, "cAcc")).ToArray());
                    // its sheet shows the lines and the totals
                    Assert.Contains("<td>4000</td>", frm.sHtml);
                    Assert.Equal(2, frm.sHtml.Split(new[] { "class=\"Line\"" }, StringSplitOptions.None).Length - 1);
                }
                finally { frm.Dispose(); }
            }
        }
    
        /// <summary>Oren owns room 101 (70% to him); room 102 has no owner. In March each room has a line of 3 nights (1000, 500),
        /// and 101 an expense of 120; 101 has an April line too.</summary>
        private static void FillOwner(CTestDb db)
        {
                // Same token item as in FillIncome.
                db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana'), (1, 5, 'Oren the owner')");
                // Room 101 carries 70% and room 102 100%, but only 101 gets an owner row in
                // tblJoins.
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName, cPropertyOwnerPercent) VALUES (1, 1, 101, 'Sea view', 70), (1, 1, 102, 'Garden', 100)");
                // Links client 5 (Oren) to room 101.
                db.Exec("INSERT INTO tblJoins (iItemId, iJoinType, iLeftId, iRightId) VALUES (1, 8, 5, 101)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iCurrency) VALUES (1, 1, 1, 1), (1, 2, 1, 1), (1, 3, 1, 1)");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, cPrice) VALUES " +
                    "(1, 1, 1, 1, 101, '2026-03-05', '2026-03-07', 1000), (1, 2, 2, 1, 102, '2026-03-05', '2026-03-07', 500), (1, 3, 3, 1, 101, '2026-04-02', '2026-04-03', 800)");
                // The 120 expense on room 101 is dated 10/3.
                db.Exec("INSERT INTO tblExpenses (iItemId, iExpenseId, iSubItemId, iRoomId, dtDate, cAmount) VALUES (1, 1, 1, 101, '2026-03-10', 120)");
        }

        [Fact]
        public void PropertyOwner_GetsHisPercentOfHisRoomsLines_AndSeesTheirExpenses()
        {
            using (CTestDb db = new CTestDb())
            {
                FillOwner(db);

                // 5 is Oren's client id; the period is March.
                XmlDocument doc = Xml(CStatRpts.xmlIncome_Detailed_PropertyOwner2(db.Token, false, db.mdb, 1, "Owners", new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), eLang_t.English, 5, 0));

                // only his room's March line: 70% of 1000 to him, the rest is the management fee
                XmlNodeList lst = doc.SelectNodes("/NewDataSet/Table");
                Assert.Single(lst);
                Assert.Equal("1", lst[0].SelectSingleNode("iOrderId").InnerText);
                Assert.Equal(1000m, Dec(lst[0], "cLocalAmount"));
                Assert.Equal(700m, Dec(lst[0], "cPropertyOwner"));
                // 1000 - 700 = 300.
                Assert.Equal(300m, Dec(lst[0], "cManagementFee_ForRpt"));
                // The expense comes in its own TableExpenses element, not among the Table lines.
                Assert.Equal(120m, Dec(doc.SelectSingleNode("/NewDataSet/TableExpenses"), "cAmount"));

                // the owners' report by lines (CRptPropertyOwner): 70% of the March line of his room, and the room's expense (a line of no nights)
                MidaLia.MyClasses.CRptPropertyOwner rpt = new MidaLia.MyClasses.CRptPropertyOwner(db.Token, db.mdb);
                // Fill runs before ds() is read.
                Assert.True(rpt.Fill(new DateTime(2026, 3, 1), new DateTime(2026, 4, 1)));
                DataTable tbl = rpt.ds().Tables[0];
                // Single fails if more than one row has type 0, so room 102's line and the April
                // line are expected absent.
                Assert.Equal(700m, Convert.ToDecimal(tbl.Select("iLineType = 0").Single()["cPropertyOwner_0"]));
                Assert.Single(tbl.Select("iLineType = 2"));


                // May has no lines of room 101, so no Table rows.
                doc = Xml(CStatRpts.xmlIncome_Detailed_PropertyOwner2(db.Token, false, db.mdb, 1, "Owners", new DateTime(2026, 5, 1), new DateTime(2026, 6, 1), eLang_t.English, 5, 0));
                Assert.Empty(doc.SelectNodes("/NewDataSet/Table").Cast<XmlNode>());
            }
        }
    
        [Fact]
        public void Occupancy_ByMonthAndByWeekDay_CountsTheRoomsTakenOfTheRoomsThereAre()
        {
            using (CTestDb db = new CTestDb())
            {
                // Two doubles; the reservation gives no room id.
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 1, 'Double', 2)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId) VALUES (1, 1)");
                // Monday and Tuesday nights (Tuesday its last), 2 guests
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, dtStart, dtEnd, iAdults) VALUES (1, 1, 1, '2026-03-02', '2026-03-03', 2)");

                // 31 days of March x 2 rooms = 62 room nights; the line's 2 nights give 2 occupied
                // and 2 x 2 = 4 guest nights.
                XmlDocument doc = Xml(CStatRpts.xmlRptOcc(db.Token, false, db.mdb, 1, 0, "Occ", new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), eLang_t.English, CStatRpts.eGroupBy_t.Month));
                XmlNode month = doc.SelectSingleNode("/NewDataSet/Table[sMonth='2026-03']");
                Assert.Equal(62m, Dec(month, "iRooms"));
                Assert.Equal(2m, Dec(month, "iOccupied"));
                Assert.Equal(4m, Dec(month, "iGuests"));

                doc = Xml(CStatRpts.xmlRptOcc(db.Token, false, db.mdb, 1, 0, "Occ", new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), eLang_t.English, CStatRpts.eGroupBy_t.WeekDay));
                // The seven rows run from Sunday, so the 1s are Monday 2/3 and Tuesday 3/3;
                // Mondays 2, 9, 16, 23 and 30/3 give 5 x 2 = 10 room nights, of which 1 is taken.
                Assert.Equal(new[] { 0m, 1m, 1m, 0m, 0m, 0m, 0m }, doc.SelectNodes("/NewDataSet/Table/iOccupied").Cast<XmlNode>().Select(x => Dec(x, ".")).ToArray());
                // March 2026 has five Mondays: 1 of 10 rooms
                Assert.Equal(10m, Dec(doc.SelectSingleNode("/NewDataSet/Table[iWeekDay=1]"), "cOccPercent"));
            }
        }
    
        [Fact]
        public void Forecast_CountsEachDaysRoomsArrivalsDeparturesAndMeals()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
                db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 0, 'Hotel')");
                // Four doubles, so each room taken is 25% of a day's occupancy.
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 1, 'Double', 4)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId) VALUES (1, 1), (1, 2)");
                // order 1: two nights from Monday 2/3, half board, 2 adults and a child; order 2: one night on Tuesday, bed and breakfast, 2 adults
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, iChilds, iBoardBase) VALUES " +
                    "(1, 1, 1, 101, '2026-03-02', '2026-03-03', 2, 1, 11), (1, 2, 1, 102, '2026-03-03', '2026-03-03', 2, 0, 3)");
                // The remark's iRefId is 3/3 written as year, month, day, and the test expects it
                // under that day.
                db.Exec("INSERT INTO tblRemarks (iItemId, iRefType, iRefId, sRemark) VALUES (1, 3, 20260303, 'Wedding')");

                MidaLia.MyClasses.CRptForcast rpt = new MidaLia.MyClasses.CRptForcast(db.Token, db.mdb);
                // Days 2/3, 3/3 and 4/3; the end date 5/3 is not a column.
                Assert.True(rpt.Fill(1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 5)));
                string sXml = rpt.sXml();
                XmlDocument doc = Xml(sXml);
                Assert.Contains("Wedding", Html(db, "Lines.xsl", sXml));
                // Finds the row whose first column is sTitle and returns its day columns.
                Func<string, string[]> Days = sTitle => doc.SelectNodes("/root/Line[Col[1]/Value='" + sTitle + "']")[0]
                    .SelectNodes("Col[position() > 1]/Value").Cast<XmlNode>().Select(x => x.InnerText).ToArray();

                Assert.Equal(3, doc.SelectNodes("/root/Day").Count);
                // 2/3: 1 of 4 rooms; 3/3: 2 of 4; 4/3: none.
                Assert.Equal(new[] { "25.00%", "50.00%", "0.00%" }, Days("Occ"));
                // Beds count guests: order 1 has 2 + 1 = 3, and order 2 adds 2, so 5 on 3/3.
                Assert.Equal(new[] { "1 , 3", "2 , 5", "0 , 0" }, Days("Rooms , Beds"));
                // A dash stands for none.
                Assert.Equal(new[] { "1", "1", "-" }, Days("CheckIn"));
                // both leave on Wednesday, after their last night
                Assert.Equal(new[] { "-", "-", "2" }, Days("CheckOut"));
                // breakfast the mornings after a night, dinner the evenings of the half board nights
                Assert.Equal(new[] { "-", "3", "5" }, Days("Breakfast"));
                // Breakfast: order 1's 3 guests on 3/3 and 4/3, plus order 2's 2 on 4/3 = 5;
                // dinner: only order 1's 3, on 2/3 and 3/3.
                Assert.Equal(new[] { "3", "3", "-" }, Days("Dinner"));
                Assert.Equal(new[] { "-", "Wedding", "-" }, Days("Remark"));
            }
        }
    
        [Fact]
        public void PropertyOwnerStatement_TotalsEachRoomOfTheOwner_LessItsExpenses()
        {
            using (CTestDb db = new CTestDb())
            {
                FillOwner(db);
                // The report is made for item 1; Fill then takes March.
                MidaLia.MyClasses.CRptPropOwner_2 rpt = new MidaLia.MyClasses.CRptPropOwner_2(db.Token, false, db.mdb, 1);
                Assert.True(rpt.Fill(new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0));

                MidaLia.MyClasses.CXmlRptPropOwner3_GroupByRoom xml = new MidaLia.MyClasses.CXmlRptPropOwner3_GroupByRoom();
                xml.mdb = db.mdb;
                DataView dv = null;
                string sFilter = "", sSort = "";
                // Empty filter and sort arrays: no filtering.
                XmlDocument doc = Xml(xml.sXml(db.Token, "Owners", "Owners", rpt.ds(), null, ref dv, ref sFilter, ref sSort, new bool[0], new string[0], new string[0], new bool[0], false));

                // only Oren's room: its March rent, its expense, and his 70% of the rent less the expense
                XmlNode room = doc.SelectSingleNode("/NewDataSet/PropOwner[iPropOwnerId=5]/Table");
                Assert.Equal("101", room.SelectSingleNode("iRoomId").InnerText);
                Assert.Equal(1000m, Dec(room, "cRent"));
                Assert.Equal(-120m, Dec(room, "cExpense"));
                // 700, his 70% of 1000, less the 120 expense = 580.
                Assert.Equal(580m, Dec(room, "cPropertyOwner"));
                // Room 102 has no owner, so no PropOwner group for it.
                Assert.Single(doc.SelectNodes("/NewDataSet/PropOwner").Cast<XmlNode>());
                // all the lines are in one currency, so the owner's total is shown in it
                Assert.Equal(doc.SelectSingleNode("/NewDataSet/cTotal_0").InnerText, doc.SelectSingleNode("/NewDataSet/cTotal_ProperyOwner_1").InnerText);

                // two extras of his room's line, of which he gets half: one that the client hasn't paid, and one that he has
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, cPropertyOwnerPercent) VALUES (1, 7, 50)");
                db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus, bPaid, dtValue) VALUES " +
                    "(1, 1, 1, 1, 7, 2, 50, 1, 0, '2026-03-06'), (1, 2, 1, 1, 7, 1, 30, 1, 1, '2026-03-06')");
                // A new report whose Fill reads the newly added rows.
                rpt = new MidaLia.MyClasses.CRptPropOwner_2(db.Token, false, db.mdb, 1);
                Assert.True(rpt.Fill(new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0));
                // Rows of type 1 are the extras, sorted by cPaid_ByClient; the unpaid one is
                // expected first.
                Assert.Equal(new[] { false, true }, rpt.ds().Tables[0].Select("iLineType = 1", "cPaid_ByClient").Select(dr => (bool)dr["bPaidByClient"]).ToArray());
            }
        }
    }
}
