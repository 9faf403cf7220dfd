#if MAINWINDOW
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The main window's reservations, reception and restaurant screens, each opened by Form1.bt_Click behind the licence check on
    /// the hotel of ReservationTests: each shows its rows in its grids and hands its line to the main window's own paths.
    /// </summary>
    public class MainScreensTests
    {
        private static string[] Col(DataTable tbl, string sCol)
        {
            return tbl.Rows.Cast<DataRow>().Select(dr => dr[sCol].ToString()).ToArray();
        }

        /// <summary>Form1 opens the screen sId (bt_Click) and hands on the events of the program's bus as its Load does (a main window not shown is not loaded).</summary>
        private static void Open(Form1 frmMain, CSettings oSettings, string sId)
        {
            oSettings.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => Form1Ext.GeneralEvent_Event(frmMain, oSettings, oSettings.Token, oSettings.mdb, sDesc, sParam);
            frmMain.bt_Click(sId);
        }

        /// <summary>The row iRow of the grid sGrid is made current (the screen's buttons act on it; a screen not shown takes no click).</summary>
        private static void Select(Form frm, string sGrid, int iRow)
        {
            DataGridView gv = (DataGridView)frm.Controls.Find(sGrid, true)[0];
            gv.CurrentCell = gv.Rows[iRow].Cells[1];
        }

        [Fact]
        public void ReservationsScreen_ListsTheMonthsLines_OpensTheOrderOfOne_AndRefreshShowsANewOne()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                ReservationTests.Booking(db, 7, 101, 1, 3, 450);
                ReservationTests.Booking(db, 8, 102, 40, 41, 300);
                BoardScreensTests.OnMainWindow<frmReservations>(db, "frmReservations", (frmMain, s) => Open(frmMain, s, "frmReservations"), frm =>
                {
                    DataTable tbl = BoardScreensTests.Grid(frm, "gvReservations");
                    Assert.Equal(new[] { "7" }, Col(tbl, "iOrderId"));
                    Assert.Equal(new[] { "Dana Levi" }, Col(tbl, "sClientFullName"));

                    Select(frm, "gvReservations", 0);
                    frm.OpenOrder();
                    using (EZResMgr.frmOrder frmOrder = Application.OpenForms.OfType<EZResMgr.frmOrder>().Single())
                    {
                        Assert.Equal(7, frmOrder.iOrderId);
                        Assert.Equal(3, frmOrder.iNights);
                    }

                    ReservationTests.Booking(db, 9, 201, 2, 2, 200);
                    frm.RefreshDisplay();
                    Assert.Equal(new[] { "7", "9" }, Col(BoardScreensTests.Grid(frm, "gvReservations"), "iOrderId"));
                });
            }
        }

        [Fact]
        public void ReceptionScreen_ShowsTheDaysArrivalsDeparturesAndStays_AndChecksAnArrivalIn()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                int iLineId = ReservationTests.Booking(db, 7, 101, 0, 1, 450);
                ReservationTests.Booking(db, 8, 102, -2, -1, 300);
                ReservationTests.Booking(db, 9, 201, -1, 1, 200);
                BoardScreensTests.OnMainWindow<Reception>(db, "Reception", (frmMain, s) => Open(frmMain, s, "Reception"), frm =>
                {
                    Assert.Equal(new[] { "7" }, Col(BoardScreensTests.Grid(frm, "gvCheckIn"), "iOrderId"));
                    Assert.Equal(new[] { "Dana Levi" }, Col(BoardScreensTests.Grid(frm, "gvCheckIn"), "sClientFullName"));
                    Assert.Equal(new[] { "8" }, Col(BoardScreensTests.Grid(frm, "gvCheckOut"), "iOrderId"));
                    Assert.Equal(new[] { "9" }, Col(BoardScreensTests.Grid(frm, "gvOnStay"), "iOrderId"));

                    ReservationTests.WhenShown<EZResMgr.frmEdtClient>(frmClient =>
                    {
                        frmClient.DialogResult = DialogResult.Cancel;
                        ReservationTests.WhenShown<EZResMgr.frmOrder>(frmOrder => ((Button)frmOrder.AcceptButton).PerformClick());
                    });
                    Select(frm, "gvCheckIn", 0);
                    frm.CheckIn();

                    Assert.Equal(((int)eRoomReceptionStatus_t.CHECKIN).ToString(), Col(BoardScreensTests.Grid(frm, "gvCheckIn"), "iCheckInOut").Single());
                    Assert.Equal((int)eRoomReceptionStatus_t.CHECKIN, db.mdb.ExecuteIntScalar("SELECT iRoomStatus FROM Reservations WHERE iLineId = " + iLineId));
                    System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                    xml.LoadXml(CLocalMdb.xmlDailyReport(db.Token, db.mdb, false, 1, DateTime.Today));
                    Assert.Equal(((int)eRoomReceptionStatus_t.CHECKIN).ToString(), xml.SelectSingleNode("/root/CheckIn/Table/iCheckInOut").InnerText);
                });
            }
        }

        /// <summary>The report screens (frmSimpleHtml) that opened since: their HTML, and they are closed.</summary>
        private static string[] Closed_Html()
        {
            EZResMgr.frmSimpleHtml[] afrm = Application.OpenForms.OfType<EZResMgr.frmSimpleHtml>().ToArray();
            foreach (Form frm in afrm) frm.Close();
            return afrm.Select(frm => frm.sHtml).ToArray();
        }

        [Fact]
        public void ReservationsScreen_CancelsTheOrderOfALine_NotForAUserWhoMayNot_ShowsItAmongTheCancelled_RevivesIt_AndShowsItsFormWithWhatIsPaid()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                ReservationTests.Booking(db, 7, 101, 1, 3, 450);
                db.Exec("UPDATE Orders SET bPaid = 1");
                BoardScreensTests.OnMainWindow<frmReservations>(db, "frmReservations", (frmMain, s) => Open(frmMain, s, "frmReservations"), frm =>
                {
                    string sMsg = null;
                    ReservationTests.WhenShown<Form>(frmMsg => { sMsg = frmMsg.Controls.OfType<Label>().Single().Text; ReservationTests.Ctl<Button>(frmMsg, "bt1").PerformClick(); }, "frmMsg");
                    Select(frm, "gvReservations", 0);
                    frm.OnOrder("btCancelReservation");
                    Assert.Equal("Access denied", sMsg);
                    Assert.Equal(1, db.mdb.iResStatus(1, 7, eOrderLineType_t.Res));

                    db.Token.eUserPermission = eUserPermission_t.Clerk;
                    ReservationTests.WhenShown<EZResMgr.Forms.Remark>(frmRemark => ReservationTests.Ctl<Button>(frmRemark, "btOK").PerformClick());
                    Select(frm, "gvReservations", 0);
                    frm.OnOrder("btCancelReservation");

                    Assert.Equal(0, db.mdb.iResStatus(1, 7, eOrderLineType_t.Res));
                    Assert.Equal(0, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iOrderId = 7 AND iStatus = 1"));
                    Assert.Contains("(cancelled)", Closed_Html().Single());
                    Assert.Empty(Col(BoardScreensTests.Grid(frm, "gvReservations"), "iOrderId"));
                    ReservationTests.Ctl<CheckBox>(frm, "chkCancelled").Checked = true;
                    Assert.Equal(new[] { "7" }, Col(BoardScreensTests.Grid(frm, "gvReservations"), "iOrderId"));

                    ReservationTests.AnswerFirst();
                    Select(frm, "gvReservations", 0);
                    frm.OnOrder("btRevivedReservation");

                    Assert.Equal(1, db.mdb.iResStatus(1, 7, eOrderLineType_t.Res));
                    Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iOrderId = 7 AND iStatus = 1"));
                    Assert.Empty(Col(BoardScreensTests.Grid(frm, "gvReservations"), "iOrderId"));
                    ReservationTests.Ctl<CheckBox>(frm, "chkCancelled").Checked = false;
                    Select(frm, "gvReservations", 0);
                    frm.OnOrder("btShowReservationForm_WithShowPaid");
                    string sHtml = Closed_Html().Single();
                    Assert.Contains("Dana Levi", sHtml);
                    Assert.Matches(@"Paid</td>\s*<td>450", sHtml);
                });
            }
        }

        [Fact]
        public void ReceptionScreen_ChecksTheSelectedLinesOfAnOrderOutTogether_AndPrintsTheArrivalsCards()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                int iLineId = ReservationTests.Booking(db, 7, 101, -2, -1, 450);
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iResLineId, iLineStatus, iSubItemId, iRoomId, dtStart, dtEnd, cPrice) VALUES (1, 7, 2, 1, 10, 102, '" + ReservationTests.Day(-2) + "', '" + ReservationTests.Day(-1) + "', 300)");
                ReservationTests.Booking(db, 8, 201, 0, 1, 200);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 2, 'Avi Cohen')");
                db.Exec("UPDATE Orders SET iClientId = 2 WHERE iOrderId = 8");
                db.Token.eUserPermission = eUserPermission_t.Clerk;
                db.Token.iLicenseType = (int)eLicenseType_t.Bronze;
                BoardScreensTests.OnMainWindow<Reception>(db, "Reception", (frmMain, s) => Open(frmMain, s, "Reception"), frm =>
                {
                    int[] aiLines = null;
                    ReservationTests.WhenShown<EZInvoice.frmInvoice>(frmInv => { aiLines = frmInv.lstReservationLines.lst.ToArray(); frmInv.Close(); });
                    Select(frm, "gvCheckOut", 0);
                    ReservationTests.Ctl<DataGridView>(frm, "gvCheckOut").Rows[1].Selected = true;
                    frm.CheckOut_MultiLine();
                    Assert.Equal(new[] { iLineId, iLineId + 1 }, aiLines.OrderBy(i => i));

                    string sHtml = null;
                    ReservationTests.WhenShown<EZResMgr.frmSimpleHtml>(frmCard => { sHtml = frmCard.sHtml; frmCard.Close(); });
                    frm.PrintAll_GuestRegCard();
                    Assert.Contains("Avi Cohen", sHtml);
                });
            }
        }

        [Fact]
        public void RestaurantScreen_ShowsTheTablesStatus_AndKeepsAChangedOne()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO RestaurantTblsStatus (iItemId, iTableId, sValue) VALUES (1, 1, 'free'), (1, 2, 'taken'), (2, 1, 'other')");
                BoardScreensTests.OnMainWindow<EZResMgr.Forms.Restaurant>(db, "Restaurant", (frmMain, s) => frmMain.bt_Click("Restaurant"), frm =>
                {
                    DataTable tbl = BoardScreensTests.Grid(frm, "gvTables");
                    Assert.Equal(new[] { "free", "taken" }, Col(tbl, "sValue"));

                    tbl.Rows[0]["sValue"] = "taken";
                    frm.Save();
                    Assert.Equal("taken", db.mdb.ExecuteScaler("SELECT sValue FROM RestaurantTblsStatus WHERE iItemId = 1 AND iTableId = 1"));
                    Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM RestaurantTblsStatus WHERE iItemId = 1 AND iTableId = 1 AND dtRepl IS NOT NULL"));
                    Assert.Equal(new[] { "taken", "taken" }, Col(BoardScreensTests.Grid(frm, "gvTables"), "sValue"));
                });
            }
        }
    }
}
#endif
