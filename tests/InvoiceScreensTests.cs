using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using EZInvoice;
using Xunit;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>The invoice screen at check-out, and (with the main window) the invoice books, marketing and inquiries screens.</summary>
    public class InvoiceScreensTests
    {
        private static DataRow One(DataTable tbl)
        {
            return (DataRow)Assert.Single(tbl.Rows);
        }

        [Fact]
        public void CheckOut_InvoiceScreen_ShowsTheOrdersLines_AndSaveIssuesTheInvoiceThatTheReportsRead()
        {
            using (CTestDb db = Hotel())
            {
                int iLineId = Booking(db, 7, 101, -2, -1, 450);
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus, sAdds) VALUES (1, 7, " + iLineId + ", 5, 2, 50, 1, 'Dinner')");
                db.Exec("INSERT INTO TaxSettings (iItemId, iLineId, cVatPercent) VALUES (1, 1, 17)");
                db.Token.iLicenseType = (int)eLicenseType_t.Bronze;
                DialogResult eResult = DialogResult.None;
                WhenShown<frmInvoice>(frm =>
                {
                    Assert.Equal(2, ((DataTable)Ctl<DataGridView>(frm, "gvLines").DataSource).Rows.Count);
                    Assert.EndsWith("550.00", Ctl<Label>(frm, "lblTotal").Text);
                    Ctl<ComboBox>(frm, "cmbTender").SelectedItem = eTenderType_t.Card;
                    Ctl<Button>(frm, "btSave").PerformClick();
                    eResult = frm.DialogResult;
                });

                Assert.Equal(0, CResActions.btCheckOut(null, EZResMgr.eFlowType_t.interactive, db.Token, db.mdb, 1, 7, eOrderLineType_t.Res));

                Assert.Equal(DialogResult.OK, eResult);
                DataRow drInv = One(EZResMgr.CData.dsInvoiceRpt(db.Token, db.mdb, false, 1, 1, 0, "", "", 1, DateTime.Today, DateTime.Today, false, 0, 7, 0).Tables[0]);
                Assert.Equal(8001, drInv["iInvoiceId"]);
                Assert.Equal(550m, EZMisc.CMisc.ToDecimal(drInv["cTotal"]));
                Assert.Equal(79.91m, EZMisc.CMisc.ToDecimal(drInv["cVat"]));
                Assert.Equal("True", db.mdb.ExecuteScaler("SELECT bPaid FROM Orders WHERE iOrderId = 7"));
                // the tax records of the day: the document, its two lines and its card payment
                string sSQL = db.mdb.SQLQuery("OpenFrmt").Replace("@iInvoiceItemId", "1").Replace("@iHPIndex", "0")
                    .Replace("@dtStart", Day(0)).Replace("@dtEnd", Day(1));
                One(db.mdb.ds(sSQL.Split('~')[0]).Tables[0]);
                Assert.Equal(2, db.mdb.ds(sSQL.Split('~')[1]).Tables[0].Rows.Count);
                DataRow drTender = One(db.mdb.ds(sSQL.Split('~')[2]).Tables[0]);
                Assert.Equal(3, Convert.ToInt32(drTender["iTenderId"]));
                Assert.Equal(550m, EZMisc.CMisc.ToDecimal(drTender["cAmount"]));
            }
        }

        [Fact]
        public void InvoiceScreen_OfAnOrderWithNoLines_RefusesToSave()
        {
            using (CTestDb db = Hotel())
            using (frmInvoice frm = new frmInvoice(false, db.Token, db.mdb, 1, 99, EZResMgr.eAttribution_t.Corporate))
            {
                frm.Show();
                AnswerFirst();
                Ctl<Button>(frm, "btSave").PerformClick();
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);
                Assert.Equal(0, db.Count("InvoiceHeader"));
            }
        }
#if MAINWINDOW
        [Fact]
        public void InvoiceBooks_FromTheMainWindow_ShowTheInvoices_FindByNumberClientOrDate_AndRefuseAnEmptySearch()
        {
            using (CTestDb db = Hotel())
            {
                db.Token.iInvoiceItemId = 1;
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iClientId, dtCreated, cAmount, cVat) VALUES (1, 8001, 1, '" + Day(0) + "', 100, 17)");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iClientId, dtCreated, cAmount, cVat) VALUES (1, 8002, 2, '" + Day(-3) + "', 200, 34)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iIndex, sDesc, cPrice) VALUES (1, 1, 1, 'Room 101', 117)");
                BoardScreensTests.OnMainWindow<frmInvoiceBooks>(db, "frmInvoices", (frmMain, s) => frmMain.bt_Click("frmInvoices"), frm =>
                {
                    Assert.Equal(2, BoardScreensTests.Grid(frm, "gvInvoices").Rows.Count);
                    Assert.Equal("Room 101", BoardScreensTests.Grid(frm, "gvLines").Rows[0]["sDesc"]);
                    frm.Find("8002");
                    Assert.Equal(2, One(BoardScreensTests.Grid(frm, "gvInvoices"))["iClientId"]);
                    frm.Find("Dana");
                    Assert.Equal(8001, One(BoardScreensTests.Grid(frm, "gvInvoices"))["iInvoiceId"]);
                    frm.Find(DateTime.Today.AddDays(-3).ToShortDateString());
                    Assert.Equal(8002, One(BoardScreensTests.Grid(frm, "gvInvoices"))["iInvoiceId"]);
                    AnswerFirst();
                    frm.Find("");
                    Assert.Equal(8002, One(BoardScreensTests.Grid(frm, "gvInvoices"))["iInvoiceId"]);
                });
            }
        }

        [Fact]
        public void Marketing_FromTheMainWindow_ShowsTheClientsCase_AndKeepsALineAdded()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO MarketingHeader (iItemId, iLineId, iClientId, sDesc) VALUES (1, 1, 5, 'Wedding')");
                db.Exec("INSERT INTO MarketingHeader (iItemId, iLineId, iClientId, sDesc) VALUES (1, 2, 6, 'Seminar')");
                db.Exec("INSERT INTO MarketingLines (iItemId, iLineId, iHeaderLineId, sSummary, dtStatus) VALUES (1, 1, 1, 'Called', '" + Day(-1) + "')");
                WhenShown<EZResMgr.Forms.Marketing>(frm =>
                {
                    Assert.Equal("Wedding", One(BoardScreensTests.Grid(frm, "gvHeaders"))["sDesc"]);
                    Assert.Equal("Called", One(BoardScreensTests.Grid(frm, "gvLines"))["sSummary"]);
                    Ctl<TextBox>(frm, "txtSummary").Text = "Sent the offer";
                    Ctl<Button>(frm, "btAdd").PerformClick();
                    Assert.Equal(2, BoardScreensTests.Grid(frm, "gvLines").Rows.Count);
                    frm.Close();
                });

                Raise(db, "btMoreMarketingLines", "0;1;0;5");

                Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT iHeaderLineId FROM MarketingLines WHERE sSummary = 'Sent the offer'"));
            }
        }

        [Fact]
        public void Inquiries_FromTheMainWindow_MoveTheChosenOneToItsNextStatus_ThenCloseIt()
        {
            using (CTestDb db = Hotel())
            {
                db.Token.lstItems[0].iLicenseType = (int)eLicenseSet.eInquiries;
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 5, 'Dana Levi')");
                db.Exec("INSERT INTO tblStatus (iItemId, sTblName, iStatusId, sDesc) VALUES (1, 'MarketingLines', 1, 'Offer sent')");
                db.Exec("INSERT INTO MarketingHeader (iItemId, iLineId, iClientId, sDesc, iMarketingStatus) VALUES (1, 1, 5, 'Wedding', 0)");
                BoardScreensTests.OnMainWindow<EZResMgr.Forms.Inquiries>(db, "Inquiries", (frmMain, s) => frmMain.bt_Click("Inquiries"), frm =>
                {
                    Assert.Equal("Dana Levi", One(BoardScreensTests.Grid(frm, "gvInquiries"))["sFullName"]);
                    frm.NextStatus();
                    Assert.Equal("Offer sent", One(BoardScreensTests.Grid(frm, "gvInquiries"))["sStatus"]);
                    DataRow drUpdate = One(BoardScreensTests.Grid(frm, "gvUpdates"));
                    Assert.Equal("Offer sent", drUpdate["sStatus"]);
                    frm.NextStatus();
                    Assert.Empty(BoardScreensTests.Grid(frm, "gvInquiries").Rows);
                });
                Assert.Equal(255, db.mdb.ExecuteIntScalar("SELECT iMarketingStatus FROM MarketingHeader WHERE iLineId = 1"));
                Assert.Equal(2, db.Count("MarketingLines"));
            }
        }

        /// <summary>The invoice of order iOrderId (a night in room 101 at cPrice), issued at check-out.</summary>
        private static void Issue(CTestDb db, int iOrderId, decimal cPrice)
        {
            db.Token.iInvoiceItemId = 1;
            Booking(db, iOrderId, 101, -2, -1, cPrice);
            using (frmInvoice frm = new frmInvoice(false, db.Token, db.mdb, 1, iOrderId, EZResMgr.eAttribution_t.Corporate))
            {
                frm.Show();
                Ctl<Button>(frm, "btSave").PerformClick();
            }
        }

        /// <summary>Saves the invoice screen that fnOpen opened (Show), as a user would.</summary>
        private static void SaveShown(Action fnOpen)
        {
            fnOpen();
            frmInvoice frm = Application.OpenForms.OfType<frmInvoice>().Single();
            Ctl<Button>(frm, "btSave").PerformClick();
            Assert.Equal(DialogResult.OK, frm.DialogResult);
        }

        /// <summary>The invoice books from the main window, with the bus joined to Form1Ext as Form1_Load joins them.</summary>
        private static void OpenBooks(Form1 frmMain, CSettings s)
        {
            s.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => Form1Ext.GeneralEvent_Event(frmMain, s, s.Token, s.mdb, sDesc, sParam);
            frmMain.bt_Click("frmInvoices");
        }

        [Fact]
        public void InvoiceBooks_PrintTheChosenInvoiceOnTheSlipPrinter()
        {
            using (CTestDb db = Hotel())
            {
                Issue(db, 7, 450);
                db.mdb.SetParam("bPosPrinter", true.ToString());
                db.mdb.SetParam("sPosPrinter", "demo");
                db.Token.PrintSettings = new CPrintSettings();
                db.Token.PrintSettings.Init(db.mdb);
                BoardScreensTests.OnMainWindow<frmInvoiceBooks>(db, "frmInvoices", OpenBooks, frm => frm.Act("btPrintInvoice", true));
                string sSlip = File.ReadAllText(Path.Combine(db.sDataDir, "PosPrinter.txt"));
                Assert.Contains("8001", sSlip);
                Assert.Contains("Room 101 1 450.00", sSlip);
            }
        }

        [Fact]
        public void InvoiceBooks_CreditTheChosenInvoice_AndRefuseCancellingAJoinToALimitedUser()
        {
            using (CTestDb db = Hotel())
            {
                Issue(db, 7, 450);
                string sMsg = null;
                BoardScreensTests.OnMainWindow<frmInvoiceBooks>(db, "frmInvoices", OpenBooks, frm =>
                {
                    SaveShown(() => frm.Act("MakeCreditInvoice", false));
                    db.Token.eUserPermission = eUserPermission_t.eHeadReceptionLimited;
                    WhenShown<Form>(frmMsg => { sMsg = frmMsg.Controls[0].Text; Ctl<Button>(frmMsg, "bt1").PerformClick(); }, "frmMsg");
                    frm.Act("btDelJoin", false);
                });
                DataRow drCredit = One(db.mdb.ds("SELECT * FROM InvoiceHeader WHERE iInvoiceType = 3").Tables[0]);
                Assert.Equal(6001, drCredit["iInvoiceId"]);
                Assert.Equal(-450m, EZMisc.CMisc.ToDecimal(drCredit["cTotal"]));
                Assert.Equal(-450m, EZMisc.CMisc.ToDecimal(db.mdb.ExecuteScaler("SELECT cPrice FROM InvoiceLines WHERE iInvoiceInternalKey = " + drCredit["iInvoiceInternalKey"])));
                Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT iBaseInvInternalKey FROM InvoiceJoin WHERE iLineStatus = 1 AND iInvInternalKey = " + drCredit["iInvoiceInternalKey"]));
                Assert.Equal("False", db.mdb.ExecuteScaler("SELECT bPaid FROM Orders WHERE iOrderId = 7"));
                string sSQL = db.mdb.SQLQuery("OpenFrmt").Replace("@iInvoiceItemId", "1").Replace("@iHPIndex", "0").Replace("@dtStart", Day(0)).Replace("@dtEnd", Day(1));
                Assert.Equal(2, db.mdb.ds(sSQL.Split('~')[0]).Tables[0].Rows.Count);
                Assert.Equal("Access denied", sMsg);
            }
        }

        [Fact]
        public void InvoiceOfTheWholeOrder_ShowsItsLinePaidAmongTheDepartures_AndACreditInvoiceShowsItUnpaidAgain()
        {
            using (CTestDb db = Hotel())
            {
                Issue(db, 7, 450);
                Assert.Equal(true, One(db.mdb.dsDailyRpt_CheckOutList(false, 1, 0, DateTime.Today).Tables[0])["bPaid"]);
                BoardScreensTests.OnMainWindow<frmInvoiceBooks>(db, "frmInvoices", OpenBooks, frm => SaveShown(() => frm.Act("MakeCreditInvoice", false)));
                Assert.Equal(false, One(db.mdb.dsDailyRpt_CheckOutList(false, 1, 0, DateTime.Today).Tables[0])["bPaid"]);
            }
        }

        [Fact]
        public void InvoiceScreen_ItsOtherModes_InvoiceCoupons_AnOwnersMonth_AnAgentsOrder_AndAServiceInvoice()
        {
            using (CTestDb db = Hotel())
            {
                Issue(db, 7, 450);
                db.Token.iLicenseType = (int)eLicenseType_t.eLicenseInvoice;
                db.Exec("UPDATE InvoiceHeader SET iInvoiceType = 5");
                db.Exec("INSERT INTO CouponLines (iItemId, sCouponNo, cValue) VALUES (1, 'C-17', 100)");
                WhenShown<frmInvoice>(frm => Ctl<Button>(frm, "btSave").PerformClick());
                Raise(db, "btCoupons_CreateInvoice", "1^1;2");
                SaveShown(() => Raise(db, "btMonthlyPropertyOwner_CreateInvoice", "1^7^1^300^May~1^8^2^200^Cleaning;5"));
                Booking(db, 9, 102, -3, -1, 800);
                db.Exec("INSERT INTO Agents (iItemId, iAgentId, iClientId) VALUES (1, 4, 6)");
                db.Exec("UPDATE Orders SET iAgentId = 4 WHERE iOrderId = 9");
                SaveShown(() => Raise(db, "btCheckOut_Agent", "1;9"));
                SaveShown(() => Raise(db, "MakeInvoiceByServiceInvoice", "1;1"));
                Assert.Equal(new[] { "2 100", "5 500", "6 800", "1 450" }, db.mdb.ds("SELECT iClientId, cTotal FROM InvoiceHeader WHERE iInvoiceType = 0 ORDER BY iInvoiceInternalKey").Tables[0]
                    .Rows.Cast<DataRow>().Select(dr => dr["iClientId"] + " " + EZMisc.CMisc.ToDecimal(dr["cTotal"]).ToString("0")).ToArray());
                Assert.Equal("Coupon C-17", db.mdb.ExecuteScaler("SELECT sDesc FROM InvoiceLines WHERE iInvoiceInternalKey = 2"));
            }
        }
#endif
    }
}