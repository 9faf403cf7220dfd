using System;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZResMgr.Forms;
using Xunit;

namespace MidaLia.Tests
{
    public class ReservationTests
    {
        private static readonly DateTime dtToday = DateTime.Today;

        internal static string Day(int iDays)
        {
            return dtToday.AddDays(iDays).ToString("yyyy-MM-dd");
        }

        /// <summary>A property (item 1) with rooms 101 and 102 (102 in rooms group 2) of type 10 and room 201 of type 20, a cleaning on the departure day, and a server station.</summary>
        internal static CTestDb Hotel()
        {
            CTestDb db = new CTestDb();
            db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
            db.Token.eAppMode = AppMode.Server;
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
            db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sDesc, iQty) VALUES (1, 10, 'Double', 2)");
            db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sDesc, iQty) VALUES (1, 20, 'Suite', 1)");
            db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 10, 101, '101')");
            db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName, iRoomsGroup) VALUES (1, 10, 102, '102', 2)");
            db.Exec("INSERT INTO tblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) VALUES (1, 20, 201, '201')");
            db.Exec("INSERT INTO CleanTypes (iCleanId, sDesc, bCheckOut) VALUES (1, 'Departure', 1)");
            return db;
        }

        /// <summary>Order iOrderId with its line 1 in room iRoomId, nights iFirst to iLast days from today; answers the line's iLineId.</summary>
        internal static int Booking(CTestDb db, int iOrderId, short iRoomId, int iFirst, int iLast, decimal cPrice)
        {
            db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (1, " + iOrderId + ", 1, '" + Day(iFirst) + "', " + cPrice + ")");
            db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iResLineId, iLineStatus, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice) VALUES (1, " + iOrderId + ", 1, 1, 10, " + iRoomId +
                ", '" + Day(iFirst) + "', '" + Day(iLast) + "', 2, " + cPrice + ")");
            return db.mdb.ExecuteIntScalar("SELECT max(iLineId) FROM Reservations");
        }

        /// <summary>When a screen of type T opens (the program's own ShowDialog), does what a user would do on it.</summary>
        internal static void WhenShown<T>(Action<T> fnUser, string sName = null) where T : Form
        {
            Timer tm = new Timer();
            tm.Interval = 50;
            tm.Tick += delegate
            {
                foreach (Form frm in Application.OpenForms)
                    if (frm is T && frm.Visible && (sName == null || frm.Name == sName))
                    {
                        tm.Stop();
                        tm.Dispose();
                        fnUser((T)frm);
                        return;
                    }
            };
            tm.Start();
        }

        internal static TCtl Ctl<TCtl>(Form frm, string sName) where TCtl : Control
        {
            return (TCtl)frm.Controls.Find(sName, true)[0];
        }

        private static void PickRoom(short iRoomId)
        {
            WhenShown<CheckIn_SelectRoom>(frm =>
            {
                ListBox lst = Ctl<ListBox>(frm, "lstRooms");
                foreach (CheckIn_SelectRoom.CRoomLine oLine in lst.Items)
                    if (oLine.iRoomId == iRoomId)
                        lst.SelectedItem = oLine;
                Ctl<Button>(frm, "btOK").PerformClick();
            });
        }

        /// <summary>Takes the first button of the next message box (OK, Yes).</summary>
        internal static void AnswerFirst()
        {
            WhenShown<Form>(frm => Ctl<Button>(frm, "bt1").PerformClick(), "frmMsg");
        }

        private static DataTable Lines(CTestDb db, int iOrderId)
        {
            return db.mdb.ds("SELECT iLineId, iRoomId, dtStart, dtEnd, cPrice, iRoomStatus, iResLineId FROM Reservations WHERE iOrderId = " + iOrderId + " AND iLineStatus = 1 ORDER BY dtStart").Tables[0];
        }

        private static bool BlockRoom(CTestDb db, int iOrderId, short iResLineId, int iLineId)
        {
            short iNewRoomId;
            int iSplitLineId;
            return CResActions.btBlockRoom(db.Token, db.mdb, 1, iOrderId, iResLineId, iLineId, eOrderLineType_t.Res, out iNewRoomId, out iSplitLineId);
        }

        [Fact]
        public void BlockRoom_MovesTheLineToAFreeRoom_AndPlansItsCleaning()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 1, 3, 450);
                PickRoom(102);

                Assert.True(BlockRoom(db, 7, 1, iLineId));

                DataTable dtLines = Lines(db, 7);
                Assert.Equal(1, dtLines.Rows.Count);
                Assert.Equal((short)102, dtLines.Rows[0]["iRoomId"]);
                Assert.Equal(dtToday.AddDays(1), dtLines.Rows[0]["dtStart"]);
                Assert.Equal(dtToday.AddDays(3), dtLines.Rows[0]["dtEnd"]);
                Assert.Equal(450m, dtLines.Rows[0]["cPrice"]);
                Assert.Equal(dtToday.AddDays(4), db.mdb.ds("SELECT dtDate FROM Cleanings WHERE iRoomId = 102 AND iReservationsLineId = " + iLineId).Tables[0].Rows[0]["dtDate"]);
            }
        }

        [Fact]
        public void BlockRoom_IsRefusedOntoARoomHeldOnOneOfTheNights()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 1, 3, 450);
                Booking(db, 8, 102, 3, 5, 300);
                PickRoom(102);

                Assert.False(BlockRoom(db, 7, 1, iLineId));

                Assert.Equal((short)101, Lines(db, 7).Rows[0]["iRoomId"]);
                Assert.Equal(0, db.Count("Cleanings"));
            }
        }

        [Fact]
        public void BlockRoom_OfAStayUnderWay_SplitsItAtToday_AndMovingBackMergesIt()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, -2, 1, 400);
                db.Exec("UPDATE Reservations SET iRoomStatus = " + (int)eRoomReceptionStatus_t.CHECKIN + " WHERE iLineId = " + iLineId);
                PickRoom(201);

                Assert.True(BlockRoom(db, 7, 1, iLineId));

                // the nights before today stay in 101, those from today go to 201 with the guests still checked in
                DataTable dtLines = Lines(db, 7);
                Assert.Equal(2, dtLines.Rows.Count);
                Assert.Equal((short)101, dtLines.Rows[0]["iRoomId"]);
                Assert.Equal(dtToday.AddDays(-2), dtLines.Rows[0]["dtStart"]);
                Assert.Equal(dtToday.AddDays(-1), dtLines.Rows[0]["dtEnd"]);
                Assert.Equal(200m, dtLines.Rows[0]["cPrice"]);
                Assert.Equal((short)201, dtLines.Rows[1]["iRoomId"]);
                Assert.Equal(dtToday, dtLines.Rows[1]["dtStart"]);
                Assert.Equal(dtToday.AddDays(1), dtLines.Rows[1]["dtEnd"]);
                Assert.Equal(200m, dtLines.Rows[1]["cPrice"]);
                Assert.Equal((short)eRoomReceptionStatus_t.CHECKIN, dtLines.Rows[1]["iRoomStatus"]);

                int iNewLineId = Convert.ToInt32(dtLines.Rows[1]["iLineId"]);
                PickRoom(101);
                Assert.True(BlockRoom(db, 7, Convert.ToInt16(dtLines.Rows[1]["iResLineId"]), iNewLineId));

                dtLines = Lines(db, 7);
                Assert.Equal(1, dtLines.Rows.Count);
                Assert.Equal((short)101, dtLines.Rows[0]["iRoomId"]);
                Assert.Equal(dtToday.AddDays(-2), dtLines.Rows[0]["dtStart"]);
                Assert.Equal(dtToday.AddDays(1), dtLines.Rows[0]["dtEnd"]);
                Assert.Equal(400m, dtLines.Rows[0]["cPrice"]);
            }
        }

        [Fact]
        public void BlockRoom_OfAStayUnderWayInNoRoom_PutsAllItsNightsInTheRoom()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 0, -2, 1, 400);
                PickRoom(101);

                Assert.True(BlockRoom(db, 7, 1, iLineId));

                DataTable dtLines = Lines(db, 7);
                Assert.Equal(1, dtLines.Rows.Count);
                Assert.Equal((short)101, dtLines.Rows[0]["iRoomId"]);
                Assert.Equal(dtToday.AddDays(-2), dtLines.Rows[0]["dtStart"]);
                Assert.Equal(dtToday.AddDays(1), dtLines.Rows[0]["dtEnd"]);
            }
        }

        [Fact]
        public void BlockRoom_ToNoRoom_TakesTheLineOutOfItsRoom_WithItsCleanings()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 1, 3, 450);
                new EZResMgr.CSchedCleaningLines(db.mdb).SchedAutoRoomCleanings(1, iLineId);
                Assert.Equal(1, db.Count("Cleanings"));
                PickRoom(0);
                AnswerFirst();

                Assert.True(BlockRoom(db, 7, 1, iLineId));

                Assert.Equal((short)0, Lines(db, 7).Rows[0]["iRoomId"]);
                Assert.Equal(0, db.Count("Cleanings"));
            }
        }

        [Fact]
        public void BlockRoom_OfADayUse_MovesItOnlyToARoomFreeThatDay()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 0, -1, 90);
                Booking(db, 8, 102, -1, 0, 300);
                PickRoom(102);
                Assert.False(BlockRoom(db, 7, 1, iLineId));
                Assert.Equal((short)101, Lines(db, 7).Rows[0]["iRoomId"]);

                PickRoom(201);
                Assert.True(BlockRoom(db, 7, 1, iLineId));
                DataRow dr = Lines(db, 7).Rows[0];
                Assert.Equal((short)201, dr["iRoomId"]);
                Assert.Equal(dtToday, dr["dtStart"]);
                Assert.Equal(dtToday.AddDays(-1), dr["dtEnd"]);
            }
        }

        [Fact]
        public void BlockRoom_OnAClientStation_MovesTheLineThroughTheService_AndRefusesAHeldRoom()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 1, 3, 450);
                Booking(db, 8, 201, 1, 3, 300);
                db.Exec("UPDATE Reservations SET dtUpdate = getdate()");
                EZdb.CWebService.lstResLines.Clear();
                new EZdb.CReplicator(db.Token).Replicate();
                db.Token.eAppMode = AppMode.Client;

                PickRoom(102);
                Assert.True(BlockRoom(db, 7, 1, iLineId));
                Assert.Equal((short)102, Lines(db, 7).Rows[0]["iRoomId"]);

                PickRoom(201);
                AnswerFirst();
                Assert.False(BlockRoom(db, 7, 1, iLineId));
                Assert.Equal((short)102, Lines(db, 7).Rows[0]["iRoomId"]);
            }
        }

        [Fact]
        public void CancelReservation_CancelsTheOrderWithItsReason_ButNotForAUserWhoMayNotCancel()
        {
            using (CTestDb db = Hotel())
            {
                Booking(db, 7, 101, 1, 3, 450);
                db.Token.eUserPermission = eUserPermission_t.NoCancel;
                AnswerFirst();

                Assert.False(CResActions.btCancelReservation(db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));
                Assert.Equal(1, db.mdb.iResStatus(1, 7, eOrderLineType_t.Res));

                db.Token.eUserPermission = eUserPermission_t.Clerk;
                WhenShown<Remark>(frm =>
                {
                    Ctl<TextBox>(frm, "txtRemark").Text = "Flight cancelled";
                    Ctl<Button>(frm, "btOK").PerformClick();
                });

                Assert.True(CResActions.btCancelReservation(db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));
                Assert.Equal(0, db.mdb.iResStatus(1, 7, eOrderLineType_t.Res));
                Assert.Equal(0, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iOrderId = 7 AND iStatus = 1"));
                Assert.Equal("Flight cancelled", db.mdb.ExecuteScaler("SELECT sRemark FROM tblRemarks WHERE iRefType = " + (int)etblTextRefType_t.CancellationReason + " AND iRefId = 7"));
            }
        }

        [Fact]
        public void CheckOut_MarksTheInvoicesWithTenderLines_AndAsksForTheOrderScreen()
        {
            using (CTestDb db = Hotel())
            {
                Booking(db, 7, 101, -2, -1, 450);
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iOrderId, dtDate, cTotal, bHasTenderLines) VALUES (1, 8001, 7, '" + Day(0) + "', 450, 0)");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iOrderId, dtDate, cTotal, bHasTenderLines) VALUES (1, 8002, 7, '" + Day(0) + "', 100, 1)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, cAmount) VALUES (1, 1, 450)");
                string sEvent = null;
                db.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => sEvent = sDesc + ":" + sParam;

                Assert.Equal(0, CResActions.btCheckOut(null, EZResMgr.eFlowType_t.interactive, db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));

                Assert.Equal("btShowReservationForm:1;7;0;-1", sEvent);
                Assert.Equal("True", db.mdb.ExecuteScaler("SELECT bHasTenderLines FROM InvoiceHeader WHERE iInvoiceId = 8001"));
                Assert.Equal("False", db.mdb.ExecuteScaler("SELECT bHasTenderLines FROM InvoiceHeader WHERE iInvoiceId = 8002"));
            }
        }

        [Fact]
        public void CheckOut_OfAnOrderFlaggedNotToCheckOut_OnlyTellsTheUser()
        {
            using (CTestDb db = Hotel())
            {
                Booking(db, 7, 101, -2, -1, 450);
                db.Exec("UPDATE Orders SET iFlag = 16 WHERE iOrderId = 7");
                string sEvent = null;
                db.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => sEvent = sDesc;
                AnswerFirst();

                Assert.Equal(0, CResActions.btCheckOut(null, EZResMgr.eFlowType_t.interactive, db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));
                Assert.Null(sEvent);
            }
        }

        [Fact]
        public void CheckOut_WithAnOpenCoupon_TakesTheCouponIn_ThenOpensTheInvoiceOfTheOrder()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, -2, -1, 450);
                Booking(db, 8, 102, -2, -1, 300);
                db.Exec("UPDATE Reservations SET bCoupon = 1 WHERE iOrderId IN (7, 8)");
                db.Token.iLicenseType = (int)eLicenseType_t.Bronze;
                int iInvoiceOrderLine = 0;
                WhenShown<CouponRecieving>(frm =>
                {
                    CheckedListBox lst = Ctl<CheckedListBox>(frm, "lstLines");
                    Assert.Equal(1, lst.Items.Count);
                    lst.SetItemChecked(0, true);
                    Ctl<Button>(frm, "btOK").PerformClick();
                    WhenShown<EZInvoice.frmInvoice>(frmInv => { iInvoiceOrderLine = frmInv.iReservationsLineId; frmInv.Close(); });
                });

                Assert.Equal(0, CResActions.btCheckOut(null, EZResMgr.eFlowType_t.interactive, db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));

                Assert.Equal(-1, iInvoiceOrderLine);
                Assert.Equal("True", db.mdb.ExecuteScaler("SELECT bCouponRecieved FROM Reservations WHERE iLineId = " + iLineId));
                Assert.Equal("False", db.mdb.ExecuteScaler("SELECT bCouponRecieved FROM Reservations WHERE iOrderId = 8"));
            }
        }

        [Fact]
        public void AddExtras_AddsTheCashRegisterLinesToTheReservationLine_NetOfVatForAClientWhoPaysNone()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 0, 2, 450);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, bNoVat) VALUES (1, 1, 'Dana Levi', 1)");
                db.Exec("INSERT INTO TaxSettings (iItemId, iLineId, cVatPercent) VALUES (1, 1, 17)");
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, cPrice) VALUES (1, 5, 'Dinner', 117)");
                WhenShown<CashRegister>(frm =>
                {
                    Ctl<ListBox>(frm, "lstExtras").SelectedIndex = 0;
                    Ctl<NumericUpDown>(frm, "numQty").Value = 2;
                    Ctl<Button>(frm, "btAdd").PerformClick();
                    Ctl<Button>(frm, "btOK").PerformClick();
                });

                Assert.True(CResActions.btAddExtras(null, EZResMgr.eFlowType_t.eFront, db.Token, db.mdb, 1, 7, eOrderLineType_t.Res, iLineId));

                DataRow dr = db.mdb.ds("SELECT iExtraId, iQty, cPrice, iReservationLineId, iLineStatus FROM Adds WHERE iOrderId = 7").Tables[0].Rows[0];
                Assert.Equal((short)5, dr["iExtraId"]);
                Assert.Equal((short)2, dr["iQty"]);
                Assert.Equal(100m, dr["cPrice"]);
                Assert.Equal(iLineId, dr["iReservationLineId"]);
            }
        }
#if MAINWINDOW
        /// <summary>An event of the program (sDesc, sParam) as the main window, behind the licence check, hands it on (Form1.GeneralEvent_GeneralEvent_Event).</summary>
        internal static void Raise(CTestDb db, string sDesc, string sParam)
        {
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
                Form1Ext.GeneralEvent_Event(frmMain, oSettings, db.Token, db.mdb, sDesc, sParam);
        }

        [Fact]
        public void NewReservation_OfAPropertyOwnersRoom_LandsInOrdersAndReservationsWithItsNightsAndPrice()
        {
            using (CTestDb db = Hotel())
            {
                WhenShown<EZResMgr.frmOrder>(frm =>
                {
                    frm.sClientName = "Dana Levi";
                    frm.iNights = 3;
                    frm.cPrice = 600;
                    ((Button)frm.AcceptButton).PerformClick();
                });

                Raise(db, "btEdtReservation_AptMng", "0;1;0;101;0");

                DataRow drOrder = db.mdb.ds("SELECT iOrderId, dtStart, dtEnd, iNights, cPrice FROM Orders").Tables[0].Rows[0];
                Assert.Equal(dtToday, drOrder["dtStart"]);
                Assert.Equal(dtToday.AddDays(2), drOrder["dtEnd"]);
                Assert.Equal((short)3, drOrder["iNights"]);
                Assert.Equal(600m, drOrder["cPrice"]);
                int iOrderId = Convert.ToInt32(drOrder["iOrderId"]);
                DataRow drLine = Lines(db, iOrderId).Rows[0];
                Assert.Equal((short)101, drLine["iRoomId"]);
                Assert.Equal(dtToday, drLine["dtStart"]);
                Assert.Equal(dtToday.AddDays(2), drLine["dtEnd"]);
                Assert.Equal(600m, drLine["cPrice"]);
                Assert.Equal("Dana Levi", db.mdb.ExecuteScaler("SELECT sFullName FROM Clients"));
                // the order is joined to the owner's room
                Assert.Equal(101, db.mdb.ExecuteIntScalar("SELECT iLeftId FROM tblJoins WHERE bActive = 1 AND iJoinType = " + (int)eJoinType_t.ePropertyOwnerRoom + " AND iRightId = " + iOrderId));
            }
        }

        [Fact]
        public void NewReservation_ForAClientPickedThroughTheClientSearch_IsUnderThatClient_AndAddsNoClient()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 5, 'Dana Levi'), (1, 6, 'Avi Cohen')");
                WhenShown<EZResMgr.frmOrder>(frm =>
                {
                    frm.sClientName = "dana";
                    WhenShown<EZResMgr.frmList>(frmFind =>
                    {
                        DataGridView gvList = Ctl<DataGridView>(frmFind, "gvList");
                        gvList.CurrentCell = gvList.Rows[0].Cells[0];
                        Ctl<Button>(frmFind, "btOK").PerformClick();
                    });
                    Ctl<Button>(frm, "btFindClient").PerformClick();
                    ((Button)frm.AcceptButton).PerformClick();
                });

                Raise(db, "btEdtReservation_AptMng", "0;1;0;101;0");

                Assert.Equal(5, db.mdb.ExecuteIntScalar("SELECT iClientId FROM Orders"));
                Assert.Equal(5, db.mdb.ExecuteIntScalar("SELECT iClientId FROM Reservations"));
                Assert.Equal(2, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Clients"));
            }
        }

        [Fact]
        public void CheckIn_FromTheMainWindow_ChecksTheLineInWithItsTime()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, 0, 1, 450);
                Booking(db, 8, 102, 0, 1, 300);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                WhenShown<EZResMgr.frmEdtClient>(frmClient =>
                {
                    frmClient.DialogResult = DialogResult.Cancel;
                    WhenShown<EZResMgr.frmOrder>(frm => ((Button)frm.AcceptButton).PerformClick());
                });

                Raise(db, "btCheckIn", "1;7;0;1");

                Assert.Equal((short)eRoomReceptionStatus_t.CHECKIN, Lines(db, 7).Rows[0]["iRoomStatus"]);
                Assert.NotEqual("", db.mdb.ExecuteScaler("SELECT sCheckInTime FROM Reservations WHERE iLineId = " + iLineId));
                Assert.Equal((short)0, Lines(db, 8).Rows[0]["iRoomStatus"]);
            }
        }
#endif

        [Fact]
        public void Balagan_InnerHTML_TranslatesATemplate_ButNotOneWrittenInTheLanguage()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO Dictionary (sKey, iLang, sValue) VALUES ('Arrivals', 1, 'Check-ins of the day')");
                string sDir = db.sDataDir;
                System.IO.File.WriteAllText(sDir + "Board.htm", "<h1>[[Arrivals]]</h1>");
                System.IO.File.WriteAllText(sDir + "Board_1.htm", "<h1>[[Arrivals]]</h1>");

                Assert.Equal("<h1>Check-ins of the day</h1>", CBalagan.InnerHTML(db.mdb, db.Token, "Board.htm", eLang_t.English, sDir));
                Assert.Equal("<h1>[[Arrivals]]</h1>", CBalagan.InnerHTML(db.mdb, db.Token, "Board_1.htm", eLang_t.English, sDir));
            }
        }

        [Fact]
        public void Balagan_TranslateButtons_GivesTheButtonsCaptionsInHebrew()
        {
            string sHtml = "<input type='button' value='OK' id='btOK'><input type=\"text\" value=\"OK\">";
            Assert.Equal("<input type='button' value=\"אישור\" id='btOK'><input type=\"text\" value=\"OK\">", CBalagan.TranslateButtons(sHtml, eLang_t.Heb));
            Assert.Equal(sHtml, CBalagan.TranslateButtons(sHtml, eLang_t.English));
        }
    }
}
