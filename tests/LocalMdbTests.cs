/*
 * Exercises queries and reports of the local database against rows seeded for property 1. It
 * covers the greeting list for birthday SMS, client search by part of a name, the nightly vacancy
 * map, client lookups that miss, the daily report, the integrity check and the extras report.
 * NewDb gives each test a fresh CTestDb holding item 1 in both the Items table and the token's
 * item list. GreetingQuery prepares the SQL text that dsGetClientsForGreetings runs. Reports that
 * return XML are loaded into an XmlDocument and read by XPath through Texts.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    public class LocalMdbTests
    {
        /// <summary>A property (1) with its own clients: the test's database.</summary>
        private static CTestDb NewDb()
        {
            CTestDb db = new CTestDb();
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
            // The token's entry names item 1 as its own parent, invoice item and mail item, so any
            // of those links resolved through the token lands on the same property.
            db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iRealParentItemId = 1, iInvoiceItemId = 1, iMailItemId = 1 });
            return db;
        }

        /// <summary>The ClientSMSList part that CGreetings sends for eMailType, with its placeholders filled as it fills them.</summary>
        private static string GreetingQuery(CTestDb db, eMailType_t eMailType, DateTime dtDate, bool bMail, bool bSMS)
        {
            // The placeholders are replaced as plain text, with the date written as yyyy-MM-dd and
            // the start time with hours and minutes added. The resulting SQL therefore carries
            // literal values rather than parameters.
            string sSQL = db.mdb.SQLQuery("ClientSMSList").Replace("@bHeadOffice", "0").Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"))
                .Replace("@iItemId", "1").Replace("@dtStartAct", dtDate.ToString("yyyy-MM-dd HH:mm"));
            // The query text holds sections separated by '~', and the section for a mail type is
            // at index type + 1; a type with value 0 picks the second section. The mail and SMS
            // flags are filled in that section only, as 1 or 0.
            return sSQL.Split('~')[(int)eMailType + 1].Replace("@bUseMail", bMail ? "1" : "0").Replace("@bUseSMS", bSMS ? "1" : "0");
        }

        [Fact]
        public void BirthdaySMSList_HoldsExactlyTodaysBirthdays_WithAMobileNumber_AndNotAgainOnceSent()
        {
            using (CTestDb db = NewDb())
            {
                DateTime dtToday = new DateTime(2026, 3, 5);
                db.Exec("INSERT INTO Clients (iItemId, sFullName, dtBirth, sTel1, sTel2) VALUES (1, 'Dana Levi', '1980-03-05', '03-5551234', '052-1234567')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, dtBirth, sTel1) VALUES (1, 'Avi Cohen', '1975-03-06', '0541234567')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, dtBirth, sTel1, bBlackList) VALUES (1, 'Rina Blocked', '1990-03-05', '0501234567', 1)");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, dtBirth, sTel1) VALUES (1, 'Moshe Land', '2000-03-05', '03-5550000')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, dtBirth, sTel1) VALUES (2, 'Other Hotel', '1980-03-05', '0501111111')");

                // Of the five clients, three are left out: the one born a day later, the
                // blacklisted one and the one of property 2. Two rows remain. The flags passed
                // here match those written into the query.
                DataSet ds = CLocalMdb.dsGetClientsForGreetings(db.mdb, 1, eMailType_t.Birthday, GreetingQuery(db, eMailType_t.Birthday, dtToday, false, true), false, true);

                // Only one of the two rows has bShowSMS set. Its sTel is the client's second phone
                // rather than the first, while the other row stays in the list without the SMS
                // mark.
                DataRow[] adrSMS = ds.Tables[0].Select("bShowSMS = 1");
                Assert.Equal(2, ds.Tables[0].Rows.Count);
                Assert.Single(adrSMS);
                Assert.Equal("Dana Levi", adrSMS[0]["sFullName"]);
                Assert.Equal("052-1234567", adrSMS[0]["sTel"]);

                // bUpdateSMSSent records the send for the rows of the view. The same query for the
                // same day then returns no rows, so a client is not listed again once sent.
                Assert.True(CLocalMdb.bUpdateSMSSent(db.mdb, 1, ds.Tables[0].DefaultView, eMailType_t.Birthday));
                ds = CLocalMdb.dsGetClientsForGreetings(db.mdb, 1, eMailType_t.Birthday, GreetingQuery(db, eMailType_t.Birthday, dtToday, false, true), false, true);
                Assert.Equal(0, ds.Tables[0].Rows.Count);
            }
        }
    
        [Fact]
        public void ClientList_ByPartOfAName_FindsThoseClientsOfTheProperty_ByName()
        {
            using (CTestDb db = NewDb())
            {
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1) VALUES (1, 'Dana Levinson', '050-1')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1) VALUES (1, 'Avi Levi', '050-2')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1) VALUES (1, 'Moshe Cohen', '050-3')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1, bActive) VALUES (1, 'Old Levi', '050-4', 0)");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1) VALUES (2, 'Other Levi', '050-5')");

                // The search matches part of the name regardless of case. It skips the inactive
                // client and the client of property 2, and returns the rows in name order.
                DataSet ds = db.mdb.dsClientList(1, "levi");

                Assert.Equal(new[] { "Avi Levi", "Dana Levinson" }, ds.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sFullName"].ToString()).ToArray());
                // No client's name contains this text, so nothing is found even though every phone
                // number holds 50.
                Assert.Equal(0, db.mdb.dsClientList(1, "50%").Tables[0].Rows.Count);
            }
        }

        [Fact]
        public void VacancyMap_CountsTheBookedRoomsOfEachNightOfThePeriod()
        {
            using (CTestDb db = NewDb())
            {
                // The Double type has three rooms. Those three are what each night's vacancy is
                // counted down from.
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 10, 'Double', 3)");
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 20, 'Suite', 1)");
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, 101, '101'), (1, 10, 102, '102'), (1, 10, 103, '103')");
                // dtEnd is the last night of a line
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd) VALUES (1, 1, 10, 101, '2026-03-01', '2026-03-03')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd) VALUES (1, 2, 10, 102, '2026-03-02', '2026-03-02')");
                // Status 2 keeps this line out of the count, as the fourth night's full vacancy
                // shows.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iStatus) VALUES (1, 3, 10, 103, '2026-03-01', '2026-03-04', 2)");
                // Room 0 still takes a room of the type on its night.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd) VALUES (1, 4, 10, 0, '2026-03-03', '2026-03-03')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd) VALUES (1, 5, 10, 103, '2026-02-20', '2026-02-28')");

                CVacancyMap oMap = new CVacancyMap();
                oMap.Init(db.mdb, 1, 0);
                // The period covers four nights: the last day given is not one of them.
                Assert.True(oMap.Fill(new DateTime(2026, 3, 1), new DateTime(2026, 3, 5)));
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(oMap.sXML("Vacancy"));

                // iVacancy is the rooms left of the three. Night one: 3 - 1 = 2. Night two: 3 - 2
                // = 1, with rooms 101 and 102 taken. Night three: 3 - 2 = 1, with 101 and the
                // room-0 line. Night four: 3. The status-2 line and the line of the month before
                // take none.
                Assert.Equal(new[] { "2", "1", "1", "3" }, xml.SelectNodes("//SubItem[iSubItemId=10]/Month/Day/iVacancy").Cast<XmlNode>().Select(x => x.InnerText).ToArray());
                // each room type has its month of its own
                Assert.Equal(2, xml.SelectNodes("//SubItem/Month").Count);
            }
        }

        [Fact]
        public void UnknownClient_GivesAnEmptyNameAndTheDefaultLanguage_AsTheReportsExpect()
        {
            using (CTestDb db = NewDb())
            {
                db.Exec("INSERT INTO Clients (iItemId, sFullName, iLang) VALUES (1, 'Dana Levi', 1)");
                Assert.Equal("Dana Levi", db.mdb.sClientName(1, 1));
                // The language comes back as a short.
                Assert.Equal((short)1, db.mdb.iClientLang(1, 1));

                // A missing client gives an empty name rather than an error, and the overload
                // taking the token's item gives the same.
                Assert.Equal("", db.mdb.sClientName(1, 999));
                Assert.Equal("", db.mdb.sClientName(db.Token.GetItem(1), 999));
                // The language of a missing client is 0, and its email address is empty.
                Assert.Equal((short)0, db.mdb.iClientLang(1, 999));
                Assert.Equal("", db.mdb.sEmailAdd(1, 999));
            }
        }
    
        [Fact]
        public void DailyReport_ListsTheDaysArrivals_Departures_Stays_AndFreeRooms()
        {
            using (CTestDb db = NewDb())
            {
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 10, 'Double', 3)");
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, 101, '101'), (1, 10, 102, '102'), (1, 10, 103, '103')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1) VALUES (1, 'Dana Levi', '050-1'), (1, 'Avi Cohen', '050-2'), (1, 'Rina Stay', '050-3')");
                // Orders are given no id here. The clients and orders take ids 1 to 3 in insert
                // order, which the reservation lines below rely on.
                db.Exec("INSERT INTO Orders (iItemId, iClientId, dtStart) VALUES (1, 1, '2026-03-05'), (1, 2, '2026-03-03'), (1, 3, '2026-03-04')");
                // dtEnd is the last night: order 2 leaves on the 5th, order 3 stays on
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, iLineStatus) VALUES (1, 1, 10, 101, '2026-03-05', '2026-03-06', 2, 1)");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, iLineStatus) VALUES (1, 2, 10, 102, '2026-03-03', '2026-03-04', 1, 1)");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, iLineStatus) VALUES (1, 3, 10, 103, '2026-03-04', '2026-03-07', 1, 1)");

                XmlDocument xml = new XmlDocument();
                // For the report day: order 1 starts that day (check-in); order 2's last night was
                // the night before (check-out); order 3 spans the day (on stay). Of the three
                // rooms only 102 is free, named as type and room.
                xml.LoadXml(CLocalMdb.xmlDailyReport(db.Token, db.mdb, false, 1, new DateTime(2026, 3, 5)));

                Assert.Equal(new[] { "Dana Levi" }, Texts(xml, "/root/CheckIn/Table/sClientFullName"));
                Assert.Equal(new[] { "Avi Cohen" }, Texts(xml, "/root/CheckOut/Table/sClientFullName"));
                Assert.Equal(new[] { "Rina Stay" }, Texts(xml, "/root/OnStay/Table/sFullName"));
                Assert.Equal(new[] { "Double - 102" }, Texts(xml, "/root/FreeRooms/FreeRoom/sRoomName"));

                // a line that was taken out (iLineStatus 0) holds its room no more
                db.Exec("UPDATE Reservations SET iLineStatus = 0 WHERE iRoomId = 101");
                // With the line of room 101 at status 0, that room is listed as free beside 102.
                xml.LoadXml(CLocalMdb.xmlDailyReport(db.Token, db.mdb, false, 1, new DateTime(2026, 3, 5)));
                Assert.Equal(new[] { "Double - 101", "Double - 102" }, Texts(xml, "/root/FreeRooms/FreeRoom/sRoomName"));
            }
        }

        [Fact]
        public void DailyReport_ShowsEachNoticeOfTheDayOnce_AnOrdersWithItsRoom_AnotherWithItsTime()
        {
            using (CTestDb db = NewDb())
            {
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName, iQty) VALUES (1, 10, 'Double', 1)");
                db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, 101, '101')");
                // Order 7's line covers the report day, so its notice can take the line's room
                // name.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd) VALUES (1, 7, 10, 101, '2026-03-04', '2026-03-06')");
                db.Exec("INSERT INTO Notices (iItemId, iOrderId, sNotice, dtDate) VALUES (1, 7, 'Flowers in the room', '2026-03-05')");
                db.Exec("INSERT INTO Notices (iItemId, iOrderId, sNotice, dtDate, sTime, bJumping) VALUES (1, 0, 'Call the plumber', '2026-03-05', '10:30', 1)");
                db.Exec("INSERT INTO Notices (iItemId, iOrderId, sNotice, dtDate) VALUES (1, 0, 'Yesterday', '2026-03-04')");

                XmlDocument xml = new XmlDocument();
                // Only the report day's notices appear, each once, in the order inserted. The
                // order's notice shows the room of order 7's line; the notice with no order shows
                // its time instead. The day-earlier notice is left out.
                xml.LoadXml(CLocalMdb.xmlDailyReport(db.Token, db.mdb, false, 1, new DateTime(2026, 3, 5)));

                Assert.Equal(new[] { "Flowers in the room", "Call the plumber" }, Texts(xml, "/root/Notices/Notice/sText"));
                Assert.Equal(new[] { "101" }, Texts(xml, "/root/Notices/Notice/sRoomName"));
                Assert.Equal(new[] { "10:30" }, Texts(xml, "/root/Notices/Notice/sTime"));
            }
        }

        [Fact]
        public void CheckIntegrity_FindsARoomHeldTwiceOnANight_AndALineWithoutItsOrder()
        {
            using (CTestDb db = NewDb())
            {
                db.Exec("INSERT INTO Orders (iItemId, iClientId, dtStart) VALUES (1, 1, '2026-03-01'), (1, 2, '2026-03-03')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iRoomId, dtStart, dtEnd) VALUES (1, 1, 101, '2026-03-01', '2026-03-02')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iRoomId, dtStart, dtEnd) VALUES (1, 2, 101, '2026-03-03', '2026-03-04')");
                // The two lines of room 101 meet at the third night but do not overlap, since
                // dtEnd is the last night, so no fault is found.
                Assert.Equal(0, db.mdb.CheckIntegrity(db.Token));

                db.Exec("UPDATE Reservations SET dtStart = '2026-03-02' WHERE iOrderId = 2");
                // Starting order 2 a night earlier puts both lines on room 101 that night. The
                // full check then returns 2, and the fast check answers true.
                Assert.Equal(2, db.mdb.CheckIntegrity(db.Token));
                Assert.True(db.mdb.CheckIntegrity_Fast(db.Token));

                db.Exec("UPDATE Reservations SET iRoomId = 102 WHERE iOrderId = 2");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iRoomId, dtStart, dtEnd) VALUES (1, 9, 103, '2026-03-01', '2026-03-02')");
                // After the overlap is gone, a line whose order does not exist remains. The fast
                // check returns false, while CheckIntegrity still returns 2.
                Assert.False(db.mdb.CheckIntegrity_Fast(db.Token));
                Assert.Equal(2, db.mdb.CheckIntegrity(db.Token));
            }
        }

        [Fact]
        public void ExtrasList_SumsTheOrdersExtrasAndTheCashRegistersSales_WithTheirNames()
        {
            using (CTestDb db = NewDb())
            {
                // The extras report reads cash-register sales through the token's CashRipo, so one
                // is built on this database before the call.
                db.Token.CashRipo = new EZdb.CCashRipo(db.Token, db.mdb, db.Token.eLang);
                db.Exec("INSERT INTO ExtrasDepartments (iItemId, iDeptId, sDesc) VALUES (1, 1, 'Food')");
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, cPrice, sDesc, iDeptId, cCost) VALUES (1, 5, 30, 'Breakfast', 1, 10)");
                db.Exec("INSERT INTO Orders (iItemId, iClientId, dtStart) VALUES (1, 1, '2026-03-05'), (1, 1, '2026-03-06')");
                // Three order extras at 30 each: 2 units and 1 unit fall inside the period, and
                // the 4 units come after its end.
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty, cPrice, dtValue) VALUES (1, 1, 5, 2, 30, '2026-03-06'), (1, 2, 5, 1, 30, '2026-03-07'), (1, 2, 5, 4, 30, '2026-04-02')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, dtDate, bCashReg) VALUES (1, 1, '2026-03-06', 1)");
                // A register invoice line of 3 units. Its reference type 2 and item key 5 tie it
                // to extra 5.
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, cPrice, iRefType, iItemInternalKey, iQty) VALUES (1, 1, 90, 2, 5, 3)");

                // Both sources are taken for the period. The orders row sums 2 + 1 = 3 units and 3
                // × 30 = 90; the cash row gives the invoice line's 3 units. ExtraId and DeptId
                // hold names rather than ids.
                DataSet ds = CLocalMdb.dsRptExtrasList_AllColumns(db.Token, db.mdb, CLocalMdb.eDataSource_t.Both, false, 1, "", "Extras", new DateTime(2026, 3, 1), new DateTime(2026, 4, 1));

                DataRow drOrders = ds.Tables[0].Select("Orders1_CashRegister2 = 1")[0], drCash = ds.Tables[0].Select("Orders1_CashRegister2 = 2")[0];
                Assert.Equal(3, Convert.ToInt32(drOrders["iQty"]));
                Assert.Equal(90m, Convert.ToDecimal(drOrders["cPrice"]));
                Assert.Equal("Breakfast", drOrders["ExtraId"]);
                Assert.Equal("Food", drOrders["DeptId"]);
                Assert.Equal(3, Convert.ToInt32(drCash["iQty"]));
                Assert.Equal("Breakfast", drCash["ExtraId"]);
            }
        }

        /// <summary>
        /// Returns the inner text of each node the XPath selects, in document order; the array is
        /// empty when nothing matches.
        /// </summary>
        private static string[] Texts(XmlDocument xml, string sPath)
        {
            return xml.SelectNodes(sPath).Cast<XmlNode>().Select(x => x.InnerText).ToArray();
        }
    }
}
