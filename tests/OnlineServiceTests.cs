/*
 * Runs replication between stations of a property through the maker's online service. A station
 * sends its rows with ReplByLocal, ReplByLocal_OtherTables, CBackOnline or CReplByLocal2, and
 * another station of the same number pulls them with CDoRepl or CReplicator. Each test uses its
 * own property number: the service holds one store for the process while every station has a
 * database of its own, so one test's data does not show at another's stations. Further tests cover
 * the app mode after sending, the monthly totals check and its repair, the paid mark, moving a
 * line through the service, and requests the service refuses.
 */
using System;
using System.Data;
using System.IO;
using EZCommon;
using EZdb;
using EZMisc;
using MidaLia.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// Replication with the maker's online service (its stand-in, one store for the whole process: each test
    /// works on a property number of its own).
    /// </summary>
    public class OnlineServiceTests
    {
        /// <summary>
        /// Taken once for the class, so every send window and booking date in the tests rests on
        /// the same day.
        /// </summary>
        private static readonly DateTime _dtToday = DateTime.Today;

        /// <summary>A station of property iItemId: a fresh database, its token naming that property.</summary>
        private static CTestDb Station(short iItemId)
        {
            CTestDb db = new CTestDb();
            db.Token.iItemId = iItemId;
            db.Token.iParentItemId = iItemId;
            db.Token.iInvoiceItemId = iItemId;
            // AddItem registers the property with the token, so GetItem(iItemId) finds it for the
            // integrity check.
            db.Token.AddItem(new CItem { iItemId = iItemId, iParentItemId = iItemId, iInvoiceItemId = iItemId });
            return db;
        }

        /// <summary>A client, an order of 600 and its reservation line made today at the station.</summary>
        private static void Book(CTestDb db, short iItemId, DateTime dtStart)
        {
            // The client, order and line are all stamped with the current time. This places them
            // inside the window from yesterday to tomorrow that ReplByLocal sends.
            string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1, dtCreated) VALUES (" + iItemId + ", 5, 'Dana Levi', '050-1234567', '" + sNow + "')");
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice, dtCreated, dtUpdate, dtRepl) VALUES (" + iItemId + ", 12, 5, '"
                + dtStart.ToString("yyyy-MM-dd") + "', 600, '" + sNow + "', '" + sNow + "', '" + sNow + "')");
            // The line's dtEnd is three days after its start. For a start ten days ahead, the
            // receiving station must show an end thirteen days ahead.
            db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice, iLineStatus, iClientId, dtCreated, dtUpdate, dtRepl) VALUES ("
                + iItemId + ", 30, 12, 2, 4, '" + dtStart.ToString("yyyy-MM-dd") + "', '" + dtStart.AddDays(3).ToString("yyyy-MM-dd") + "', 2, 600, 1, 5, '" + sNow + "', '" + sNow + "', '" + sNow + "')");
        }

        private static bool ReplByLocal(CTestDb db)
        {
            // Sends the rows stamped between yesterday and tomorrow and returns whether sending
            // succeeded.
            return CReplByLocal.ReplByLocal(db.Token, db.mdb, _dtToday.AddDays(-1), _dtToday.AddDays(1));
        }

        [Fact]
        public void Replication_SendsAStationsNewClientsOrdersAndReservations_AndAnEmptyStationOfThePropertyGetsThem()
        {
            using (CTestDb dbA = Station(71))
            using (CTestDb dbB = Station(71))
            using (CTestDb dbOther = Station(171))
            {
                Book(dbA, 71, _dtToday.AddDays(10));
                Assert.True(ReplByLocal(dbA));
                // A successful send leaves the token in on-line mode.
                Assert.Equal(AppMode.OnLine, dbA.Token.eAppMode);

                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));
                Assert.Equal("Dana Levi", dbB.mdb.ExecuteScaler("SELECT sFullName FROM Clients WHERE iItemId = 71 AND iClientId = 5"));
                DataRow drOrder = dbB.mdb.ds("SELECT * FROM Orders WHERE iItemId = 71").Tables[0].Rows[0];
                Assert.Equal(12, drOrder["iOrderId"]);
                Assert.Equal(5, drOrder["iClientId"]);
                Assert.Equal(600m, drOrder["cPrice"]);
                DataRow drRes = dbB.mdb.ds("SELECT * FROM Reservations WHERE iItemId = 71").Tables[0].Rows[0];
                Assert.Equal(30, drRes["iLineId"]);
                Assert.Equal(12, drRes["iOrderId"]);
                Assert.Equal(_dtToday.AddDays(13), drRes["dtEnd"]);
                Assert.True(dbB.mdb.GetdtParam(71, "dtLastRepl") > _dtToday);

                // a station of another property gets none of them
                Assert.True(CDoRepl.ReplOnDiferentThread(dbOther.Token));
                Assert.Equal(0, dbOther.Count("Orders"));
                Assert.Equal(0, dbOther.Count("Clients"));
            }
        }

        [Fact]
        public void Replication_SendsAnInvoiceMadeOffLine_WithItsLinesAndTenders_AndTheOtherStationGetsThem()
        {
            using (CTestDb dbA = Station(78))
            using (CTestDb dbB = Station(78))
            {
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                dbA.Exec("INSERT INTO Items (iItemId, iParentItemId, sName, iInvoiceItemId) VALUES (78, 78, 'Sea Inn', 78)");
                dbA.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iInvoiceType, iResItemId, iClientId, iOrderId, cAmount, cVat, dtCreated, dtRepl) VALUES (78, 8001, 0, 78, 5, 12, 702, 102, '"
                    + sNow + "', '" + sNow + "')");
                // The key is set by the database, so it is read back here to tie the lines and the
                // tender to the header.
                int iKey = dbA.mdb.ExecuteIntScalar("SELECT max(iInvoiceInternalKey) FROM InvoiceHeader");
                dbA.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iIndex, sDesc, cAmount, cPrice, iQty) VALUES (78, " + iKey + ", 0, 'Room 4, 3 nights', 600, 600, 1)");
                dbA.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iIndex, sDesc, cAmount, cPrice, iQty) VALUES (78, " + iKey + ", 1, 'VAT', 102, 102, 1)");
                dbA.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iIndex, iTenderId, cAmount) VALUES (78, " + iKey + ", 0, 1, 702)");

                Assert.True(ReplByLocal(dbA));
                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));
                DataRow drInv = dbB.mdb.ds("SELECT * FROM InvoiceHeader WHERE iItemId = 78").Tables[0].Rows[0];
                Assert.Equal(8001, drInv["iInvoiceId"]);
                Assert.Equal(702m, drInv["cAmount"]);
                // Station B's key is read from its own row, as it need not equal A's.
                string sKeyB = drInv["iInvoiceInternalKey"].ToString();
                Assert.Equal("Room 4, 3 nights", dbB.mdb.ExecuteScaler("SELECT sDesc FROM InvoiceLines WHERE iItemId = 78 AND iInvoiceInternalKey = " + sKeyB + " AND iIndex = 0"));
                Assert.Equal(2, dbB.mdb.ExecuteIntScalar("SELECT count(*) FROM InvoiceLines WHERE iItemId = 78 AND iInvoiceInternalKey = " + sKeyB));
                Assert.Equal("702", dbB.mdb.ExecuteScaler("SELECT cAmount FROM InvoiceTender WHERE iItemId = 78 AND iInvoiceInternalKey = " + sKeyB));

                // where item 222 is there, the keys of item 8547's invoices move once, not again at each run
                dbA.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (222, 222, 'Lake Inn')");
                dbA.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceId, iInvoiceType) VALUES (8547, 11785, 500, 2)");
                // Two sends in a row. The key check below shows that the second leaves the key
                // where the first put it.
                Assert.True(ReplByLocal(dbA));
                Assert.True(ReplByLocal(dbA));
                // 11785 becomes 11870 after both runs: one shift of 85, not two.
                Assert.Equal(11870, dbA.mdb.ExecuteIntScalar("SELECT iInvoiceInternalKey FROM InvoiceHeader WHERE iItemId = 8547"));
            }
        }

        [Fact]
        public void ReplByLocal_OtherTables_SendsThePropertysListsAndSettings_AndTheOtherStationGetsThem()
        {
            using (CTestDb dbA = Station(79))
            using (CTestDb dbB = Station(79))
            {
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Each row is stamped with the current time so that it falls within the window
                // sent from yesterday on.
                dbA.Exec("INSERT INTO tblJoins (iItemId, iJoinType, iLeftId, iRightId, bActive, dtRepl) VALUES (79, 5, 12, 8001, 1, '" + sNow + "')");
                dbA.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, iExtraType, sDesc, iDebitType, cPrice, cChildPrice, cCost, cPropertyOwnerPercent, dtRepl) VALUES (79, 3, 0, 'Breakfast', 1, 45, 25, 12, 30, '" + sNow + "')");
                dbA.Exec("INSERT INTO Currencies (iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol, dtRepl) VALUES (79, 11, 'EUR', 'Europe', 'E', '" + sNow + "')");

                // Sends the property's lists and settings changed since yesterday, outside orders
                // and invoices.
                Assert.True(CReplByLocal.ReplByLocal_OtherTables(dbA.Token, dbA.mdb, _dtToday.AddDays(-1)));
                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));
                Assert.Equal(1, dbB.mdb.ExecuteIntScalar("SELECT count(*) FROM tblJoins WHERE iItemId = 79 AND iJoinType = 5 AND iLeftId = 12 AND iRightId = 8001"));
                Assert.Equal("Breakfast", dbB.mdb.ExecuteScaler("SELECT sDesc FROM ItemExtrasPriceList WHERE iItemId = 79 AND iExtraId = 3"));
                // Prices come back through ExecuteScaler as text, without decimals.
                Assert.Equal("25", dbB.mdb.ExecuteScaler("SELECT cChildPrice FROM ItemExtrasPriceList WHERE iItemId = 79 AND iExtraId = 3"));
                Assert.Equal("12", dbB.mdb.ExecuteScaler("SELECT cCost FROM ItemExtrasPriceList WHERE iItemId = 79 AND iExtraId = 3"));
                Assert.Equal("30", dbB.mdb.ExecuteScaler("SELECT cPropertyOwnerPercent FROM ItemExtrasPriceList WHERE iItemId = 79 AND iExtraId = 3"));
                Assert.Equal("EUR", dbB.mdb.ExecuteScaler("SELECT sShortDesc FROM Currencies WHERE iItemId = 79 AND iCurrencyId = 11"));
            }
        }

        [Fact]
        public void Replication_OfALaterChange_UpdatesTheRowTheOtherStationHolds_AndBringsNothingWhenNothingChanged()
        {
            using (CTestDb dbA = Station(72))
            using (CTestDb dbB = Station(72))
            {
                Book(dbA, 72, _dtToday.AddDays(10));
                Assert.True(ReplByLocal(dbA));
                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));

                // Both the price and dtRepl change. The new dtRepl is what places the change
                // inside the next send's window.
                dbA.Exec("UPDATE Orders SET cPrice = 750, dtRepl = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE iItemId = 72 AND iOrderId = 12");
                Assert.True(ReplByLocal(dbA));
                System.Threading.Thread.Sleep(1100); // dtLastRepl is kept to the second: the next one starts after the change
                CReplicator oRepl = new CReplicator(dbB.Token);
                // A CReplicator run lets the test read bNeedRepl, which is true when the run
                // brought rows. The order row is updated in place, so the count stays at one.
                oRepl.Replicate();
                Assert.True(oRepl.bStatus);
                Assert.True(oRepl.bNeedRepl);
                Assert.Equal(1, dbB.Count("Orders"));
                Assert.Equal("750", dbB.mdb.ExecuteScaler("SELECT cPrice FROM Orders WHERE iItemId = 72 AND iOrderId = 12"));

                // A second run right after finds nothing new: bNeedRepl is false while bStatus
                // stays true.
                oRepl.Replicate();
                Assert.True(oRepl.bStatus);
                Assert.False(oRepl.bNeedRepl);
            }
        }

        [Fact]
        public void ReplByLocal_Fails_AndTheStationGoesOffLine_WhenATableItSendsCannotBeRead()
        {
            using (CTestDb db = Station(73))
            {
                Book(db, 73, _dtToday.AddDays(10));
                // With a table the send reads dropped, ReplByLocal fails and the token switches to
                // off-line mode.
                db.Exec("DROP TABLE ActivitiesTypes");
                Assert.False(ReplByLocal(db));
                Assert.Equal(AppMode.OffLine, db.Token.eAppMode);
            }
        }

        [Fact]
        public void IntegrityCheck_ComparesTheMonthsLocalTotalsWithTheServices_AndReportsTheDifference()
        {
            using (CTestDb db = Station(74))
            {
                // The booking starts on the second day of the current month, so its order counts
                // in this month's totals.
                DateTime dtFirst = new DateTime(_dtToday.Year, _dtToday.Month, 1);
                Book(db, 74, dtFirst.AddDays(1));
                Assert.True(ReplByLocal(db));
                CIntegrityCheck oCheck = new CIntegrityCheck(db.Token, db.mdb, db.Token.GetItem(74));
                // Check stores the service's total for the month, 600, in the type 1 row of
                // IntegrityCheck keyed by the month's first day.
                Assert.True(oCheck.Check());
                Assert.Equal("600", db.mdb.ExecuteScaler("SELECT cServer FROM IntegrityCheck WHERE iItemId = 74 AND iType = 1 AND dtDate = '" + dtFirst.ToString("yyyy-MM-dd") + "'"));

                // the order's price changes here only: the month's order total differs from the service's
                db.Exec("UPDATE Orders SET cPrice = 650 WHERE iItemId = 74 AND iOrderId = 12");
                // Check logs a mismatch to ErrLog.txt in the default data directory. The length
                // before the call is kept so that only text written by this check is searched.
                string sLogPath = CLogger.GetDefaultDataDir() + "ErrLog.txt";
                int iLogLength = File.Exists(sLogPath) ? File.ReadAllText(sLogPath).Length : 0;
                Assert.False(oCheck.Check());
                string sLog = File.ReadAllText(sLogPath).Substring(iLogLength);
                // The logged line carries the month's first day and the local total, 650, which no
                // longer matches the 600 the service holds.
                Assert.Contains("Err!: iItemId: 74, Date: " + dtFirst.ToString("yyyy-MM-dd") + ", cRes_Local: 650", sLog);
            }
        }

        [Fact]
        public void BackOnline_SendsTheClientsOfTheExtrasChangedWhileOffLine_AndAnotherStationGetsThem()
        {
            using (CTestDb dbA = Station(76))
            using (CTestDb dbB = Station(76))
            {
                // An hour back is passed as the time the station went off line. The client and
                // order are older than that; only the extra was changed after it.
                DateTime dtForceOffLine = DateTime.Now.AddHours(-1);
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                dbA.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, dtCreated) VALUES (76, 8, 'Noa Cohen', '" + dtForceOffLine.AddDays(-3).ToString("yyyy-MM-dd") + "')");
                dbA.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, dtUpdate) VALUES (76, 20, 8, '" + _dtToday.ToString("yyyy-MM-dd") + "', '" + dtForceOffLine.AddDays(-3).ToString("yyyy-MM-dd") + "')");
                dbA.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty, cPrice, iLineStatus, dtUpdate) VALUES (76, 20, 3, 1, 40, 1, '" + sNow + "')");

                // The client reaches the service even though only its order's extra changed while
                // off line.
                Assert.True(new CBackOnline(dbA.Token, dbA.mdb, new CWebService(dbA.Token)).Action(dtForceOffLine));
                // Station B pulls only the Clients table, for changes since yesterday.
                Assert.True(CDoRepl.ReplOneTbl_OnDiferentThread(dbB.Token, "Clients", _dtToday.AddDays(-1)));
                Assert.Equal("Noa Cohen", dbB.mdb.ExecuteScaler("SELECT sFullName FROM Clients WHERE iItemId = 76 AND iClientId = 8"));
            }
        }

        [Fact]
        public void ReplByLocal2_SendsAnOrderMadeOffLine_AndTheStationTakesTheServicesNumbers()
        {
            using (CTestDb db = Station(77))
            {
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // All three rows carry bForceOffLine and a current dtRepl, marking them as made
                // off line after the hour-back time passed below.
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, bForceOffLine, dtRepl) VALUES (77, 5, 'Dana Levi', 1, '" + sNow + "')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice, bForceOffLine, dtRepl) VALUES (77, 12, 5, '" + _dtToday.ToString("yyyy-MM-dd") + "', 600, 1, '" + sNow + "')");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice, iLineStatus, iClientId, sRemark, bForceOffLine, dtRepl) VALUES (77, 30, 12, 2, 4, '"
                    + _dtToday.ToString("yyyy-MM-dd") + "', '" + _dtToday.AddDays(2).ToString("yyyy-MM-dd") + "', 2, 600, 1, 5, 'sea view', 1, '" + sNow + "')");

                // Sends the rows made off line since an hour ago and leaves the token in on-line
                // mode.
                CReplByLocal2 oRepl = new CReplByLocal2(db.Token, db.mdb, DateTime.Now.AddHours(-1));
                Assert.True(oRepl.ReplByLocal_Create_Upd_Orders());
                Assert.Equal(AppMode.OnLine, db.Token.eAppMode);

                // the next replication brings the order as the service numbered it; the station's own numbers are gone
                Assert.True(CDoRepl.ReplOnDiferentThread(db.Token));
                // The service numbered the client 1, replacing the station's 5; order 12 likewise
                // comes back as 1, and its line points to order 1.
                Assert.Equal("1", db.mdb.ExecuteScaler("SELECT iClientId FROM Clients WHERE iItemId = 77 AND sFullName = 'Dana Levi'"));
                DataTable tblOrders = db.mdb.ds("SELECT * FROM Orders WHERE iItemId = 77").Tables[0];
                Assert.Equal(1, tblOrders.Rows.Count);
                Assert.Equal(1, tblOrders.Rows[0]["iOrderId"]);
                Assert.Equal(1, tblOrders.Rows[0]["iClientId"]);
                DataTable tblLines = db.mdb.ds("SELECT * FROM Reservations WHERE iItemId = 77").Tables[0];
                Assert.Equal(1, tblLines.Rows.Count);
                Assert.Equal(1, tblLines.Rows[0]["iOrderId"]);
                // The remark comes back as '1030;sea view', with the text sent following the
                // semicolon.
                Assert.Equal("1030;sea view", tblLines.Rows[0]["sRemark"]);
            }
        }

        [Fact]
        public void IntegrityCheck_TryFix_BringsBackFromTheServiceTheRowsTheStationLost()
        {
            using (CTestDb db = Station(80))
            {
                Book(db, 80, _dtToday.AddDays(5));
                Assert.True(ReplByLocal(db));
                db.Exec("DELETE FROM Reservations WHERE iItemId = 80");
                // The line is deleted and the order price spoiled here only, while the service
                // still holds both as sent.
                db.Exec("UPDATE Orders SET cPrice = 1 WHERE iItemId = 80");

                Assert.True(new CIntegrityCheck(db.Token, db.mdb, db.Token.GetItem(80)).TryFix());
                Assert.Equal(30, db.mdb.ExecuteIntScalar("SELECT iLineId FROM Reservations WHERE iItemId = 80 AND iOrderId = 12"));
                Assert.Equal("600", db.mdb.ExecuteScaler("SELECT cPrice FROM Orders WHERE iItemId = 80 AND iOrderId = 12"));
            }
        }

        [Fact]
        public void RefreshPaidMark_MarksPaidTheOrdersWhoseInvoicesCoverThem_Only()
        {
            using (CTestDb db = Station(81))
            {
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sStart = _dtToday.ToString("yyyy-MM-dd"), sEnd = _dtToday.AddDays(2).ToString("yyyy-MM-dd");
                foreach (int iOrderId in new[] { 12, 13 })
                {
                    db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (81, " + iOrderId + ", 5, '" + sStart + "', 600)");
                    db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, cPrice, iLineStatus) VALUES (81, " + iOrderId + ", 2, 4, '" + sStart + "', '" + sEnd + "', 600, 1)");
                }
                // The invoice for order 12 totals 600, matching the order, while the one for order
                // 13 totals only 100 against 600.
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iResItemId, iOrderId, cTotal, dtCreated) VALUES (81, 81, 12, 600, '" + sNow + "')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iResItemId, iOrderId, cTotal, dtCreated) VALUES (81, 81, 13, 100, '" + sNow + "')");

                // Called with null as its third argument, it returns true after setting bPaid on
                // the orders.
                Assert.True(MyClasses.CMisc.Refresh_Paid_Mark(db.Token, db.mdb, null));
                // The bit column is read back as the text "True" or "False".
                Assert.Equal("True", db.mdb.ExecuteScaler("SELECT bPaid FROM Orders WHERE iItemId = 81 AND iOrderId = 12"));
                Assert.Equal("False", db.mdb.ExecuteScaler("SELECT bPaid FROM Orders WHERE iItemId = 81 AND iOrderId = 13"));
            }
        }

        [Fact]
        public void ALineMovedThroughTheService_ReachesTheOtherStationsByReplication()
        {
            using (CTestDb dbA = Station(82))
            using (CTestDb dbB = Station(82))
            {
                Book(dbA, 82, _dtToday.AddDays(3));
                Assert.True(ReplByLocal(dbA));
                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));
                new CReplicator(dbA.Token).Replicate();

                // as a client station moves a line (CResActions): through the service, then it replicates
                Assert.Equal(30, new CWebService(dbA.Token).MoveRoom_ByLineId2(82, 1, 30, 2, 7, _dtToday.AddDays(3), _dtToday.AddDays(6), false));
                Assert.True(CDoRepl.ReplOnDiferentThread(dbB.Token));
                Assert.Equal("7", dbB.mdb.ExecuteScaler("SELECT iRoomId FROM Reservations WHERE iItemId = 82 AND iLineId = 30"));
            }
        }

        [Fact]
        public void TheService_RefusesSignInAndEveryLicenceRequest()
        {
            using (CTestDb db = Station(75))
            {
                // Sign-in, the licence query and both licence tables all come back null for the
                // code, desk and password given here.
                CWebService Service = new CWebService(db.Token);
                Assert.Null(Service.dsClientDetails("code", "desk", "pwd"));
                Assert.Null(Service.dsClientLicense("code", "desk", "pwd"));
                Assert.Null(Service.dstblRepl("dtLicense", "01/01/2001", db.Token.iVer));
                Assert.Null(Service.dstblRepl("ItemLicense", "01/01/2001", db.Token.iVer));
            }
        }
    }
}
